/*
 * Non-modal dialog that lists compare results as rows of object, counts in both sources and
 * verdict, and steps through the rows flagged as differences. The caller adds rows with Fülle,
 * whose Tag keeps either the object kind or a bool difference flag, and then calls ZeigeAn, which
 * resets the NavigatorForm flags and shows the form. The next-difference button walks the Tag
 * values onward from the current selection, and closing by button or by window both mark the
 * dialog as cancelled through Schließe.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using OKSTRAWerkzeug;
using Oklabi_NET;

namespace OKSTRAPlugin
{
	/// <summary>
	/// Dialogfenster zum Darstellen des Vergleichsresultats im Vergleichs-Plugin
	/// </summary>
	public class Vergleichsresultat :  OKSTRAWerkzeug.NavigatorForm
	{
		/// <summary>
		/// Abbrechen-Knopf zum Dialog
		/// </summary>
		private System.Windows.Forms.Button buttonAbbrechen;
		private System.Windows.Forms.Panel panelKnöpfe;
		private System.Windows.Forms.Panel panelOben;
		private System.Windows.Forms.Label labelHinweis;
		private System.Windows.Forms.Button buttonWeiter;
		private System.Windows.Forms.ColumnHeader objDescr;
		private System.Windows.Forms.ColumnHeader srcLeft;
		private System.Windows.Forms.ColumnHeader srcRite;
		private System.Windows.Forms.ListView listViewVergleich;
		private System.Windows.Forms.ColumnHeader compared;
		private System.Windows.Forms.Panel panelVergleichsresultat;
		/// <summary>
		/// No code here sets it to false, so it stays true: every marked row added by Fülle takes
		/// the selection, and with MultiSelect off the last one keeps it.
		/// </summary>
		private bool bFirstDiff = true;
		/// <summary>
		/// Default-Konstruktor für die Klasse Vergleichsresultat (per designer generiert)
		/// </summary>
		public Vergleichsresultat()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Dialogfenster-ListView mit der Resultat-Zeile befüllen
		/// </summary>
		/// <param name="obj">das Objekt, das geprüft wird</param>
		/// <param name="anz1">Anzahl des Objekts im 1. Datenbestand</param>
		/// <param name="anz2">Anzahl des Objekts im 2. Datenbestand</param>
		/// <param name="diag">Das Ergebnis des Vergleichs</param>
		/// <param name="bMark">Wähle diesen, falls das Ergebnisobjekt eines ist, das man markieren möchte</param>
		/// <param name="oa">die zugehörige Objektart (ggf. null)</param>
		public void Fülle( string obj, string anz1, string anz2, string diag, bool bMark, Objektart oa )
		{
			// neue Zeile beschaffen
			ListViewItem item = new ListViewItem( new string[] { obj, anz1, anz2, diag } );

			// ist wichtig zum Henkeln der Zeilenkolorierung
			item.UseItemStyleForSubItems = false;
			// Zeilenkolorierung
			if( item.SubItems.Count > 0 )
			{
				// Sonderfall: ein OA liegt vor ...
				if( bMark || null != oa )
				{
					// 1. Spalte ist Ausgangspunkt für die anderen Spalten...
					if( null != oa )
					{
						// Rows with an object kind are bold in normal text colour, marked rows
						// without one are grey, and all other rows keep the default style; the
						// remaining columns copy the colours of the first.
						item.SubItems[0].ForeColor = SystemColors.ControlText;
						item.SubItems[0].Font = new Font( item.Font, FontStyle.Bold );
					}
					else
					{
						item.SubItems[0].ForeColor = SystemColors.GrayText;
					}

					// die Folgespalten übernehmen die Farben der 1. Spalte
					for( int i = 1; i < item.SubItems.Count; i++ )
					{
						// gleiche Vordergrundfarbe wie die 1. Spalte
						item.SubItems[i].ForeColor = item.SubItems[0].ForeColor;
						// gleiche Hintergrundfarbe wie die 1. Spalte
						item.SubItems[i].BackColor = item.SubItems[0].BackColor;
					}
				}	// end if mit Markierung
			}	// end Zeilenkolorierung

			// Objektart bzw. Unterschiedsmerker als Tag hinterlegen
			if( null != oa )
			{
				// ein möglicher Ansatz der Resultat-Verknüpfung
				item.Tag = oa;
			}
			else
			{
				// true bedeutet Unterschied
				item.Tag = bMark;
			}

			// der listView wird die neue Zeile hinzugefügt
			this.listViewVergleich.Items.Add( item );
			
			// Markieren-Erfordernis
			if( bFirstDiff & bMark )
			{
				item.Selected = true;
				bFirstDiff = false;
			}
			// Fülle leaves Abgebrochen true, so ZeigeAn must be called after the last Fülle to
			// clear it.
			this.Abgebrochen = true;
		}	// end methode Fülle

		/// <summary>
		/// setzt die Flags aus der Klasse NavigatorForm zurück, markiert ggf. einen Eintrag und zeigt den Dialog an
		/// </summary>
		public void ZeigeAn()
		{
			this.Abgebrochen = false;
			this.Geschlossen = false;

			// ggf. ersten markieren
			if( bFirstDiff && 1 < this.listViewVergleich.Items.Count )
			{
				// When Fülle selected no differing row, the second one is selected on display
				// (with at least two rows).
				this.listViewVergleich.Items[1].Selected = true;
			}

			Show();
		}

		/// <summary>
		/// alle Unterschieds-Einträge außer letztem iterieren und entsprechend nach Differenzen absuchen
		/// </summary>
		private void buttonWeiter_Click( object sender, System.EventArgs e )
		{
			// dann gleich die Markierung abräumen (nur eine Markierung im Fenster)
			int nIndex = 0;
			// The search starts at the row after the selected one (the last row stays), or at row 0
			// when nothing is selected, and that selection is cleared first.
			if( null != this.listViewVergleich.SelectedIndices && 0 < this.listViewVergleich.SelectedIndices.Count )
			{
				nIndex = this.listViewVergleich.SelectedIndices[0];
			}

			if( this.listViewVergleich.Items.Count > nIndex && this.listViewVergleich.Items[nIndex].Selected)
			{
				this.listViewVergleich.Items[nIndex].Selected = false;
				if( nIndex < this.listViewVergleich.Items.Count - 1 )
					nIndex++;
			}

			// The loop stops at the first row whose Tag is the bool true; if none comes first,
			// nIndex ends at the last row and that row is selected. Example: with 5 rows, row 1
			// selected and only rows 1 and 2 flagged, row 2 is checked and selected.
			for( ; nIndex < this.listViewVergleich.Items.Count - 1; nIndex++ )
			{
				// falls als Unterschiedsmerker gefüllt
				if( NavigatorObjekt.PrüfeTyp( this.listViewVergleich.Items[nIndex].Tag, typeof( System.Boolean ) ) && 
					(bool)this.listViewVergleich.Items[nIndex].Tag )
				{
					// diese Zeile wollten wir jetzt sehen
					break;
				}
			}
			// Eintrag sichtbar machen...
			this.listViewVergleich.Items[nIndex].EnsureVisible();

			// und markieren...
			this.listViewVergleich.Items[nIndex].Selected = true;
		}

		/// <summary>
		/// Schließen-Knopf: Dialog als abgebrochen markieren und schließen
		/// </summary>
		private void buttonAbbrechen_Click( object sender, System.EventArgs e )
		{
			this.Abgebrochen = true;
			Schließe( sender, e );
		}

		/// <summary>
		/// Event-Handler für das FormClosing-Ereignis; verhält sich wie der Schließen-Knopf
		/// </summary>
		private void Vergleichsresultat_FormClosing( object sender, System.Windows.Forms.FormClosingEventArgs e )
		{
			// Closing the window by any route marks the dialog cancelled, the same as the
			// Schließen button.
			buttonAbbrechen_Click( sender, new System.EventArgs() );
		}

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Benötigte Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode muß nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelVergleichsresultat = new System.Windows.Forms.Panel();
			this.panelOben = new System.Windows.Forms.Panel();
			this.listViewVergleich = new System.Windows.Forms.ListView();
			this.objDescr = new System.Windows.Forms.ColumnHeader();
			this.srcLeft = new System.Windows.Forms.ColumnHeader();
			this.srcRite = new System.Windows.Forms.ColumnHeader();
			this.compared = new System.Windows.Forms.ColumnHeader();
			this.panelKnöpfe = new System.Windows.Forms.Panel();
			this.labelHinweis = new System.Windows.Forms.Label();
			this.buttonAbbrechen = new System.Windows.Forms.Button();
			this.buttonWeiter = new System.Windows.Forms.Button();
			this.panelVergleichsresultat.SuspendLayout();
			this.panelOben.SuspendLayout();
			this.panelKnöpfe.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelVergleichsresultat
			// 
			this.panelVergleichsresultat.Controls.Add(this.panelOben);
			this.panelVergleichsresultat.Controls.Add(this.panelKnöpfe);
			this.panelVergleichsresultat.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelVergleichsresultat.Location = new System.Drawing.Point(0, 0);
			this.panelVergleichsresultat.Name = "panelVergleichsresultat";
			this.panelVergleichsresultat.Size = new System.Drawing.Size(616, 467);
			this.panelVergleichsresultat.TabIndex = 0;
			// 
			// panelOben
			// 
			this.panelOben.Controls.Add(this.listViewVergleich);
			this.panelOben.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelOben.Location = new System.Drawing.Point(0, 0);
			this.panelOben.Name = "panelOben";
			this.panelOben.Size = new System.Drawing.Size(616, 402);
			this.panelOben.TabIndex = 1;
			// 
			// listViewVergleich
			// 
			this.listViewVergleich.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.objDescr,
            this.srcLeft,
            this.srcRite,
            this.compared});
			this.listViewVergleich.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewVergleich.FullRowSelect = true;
			this.listViewVergleich.GridLines = true;
			this.listViewVergleich.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewVergleich.Location = new System.Drawing.Point(0, 0);
			this.listViewVergleich.MultiSelect = false;
			this.listViewVergleich.Name = "listViewVergleich";
			this.listViewVergleich.Size = new System.Drawing.Size(616, 402);
			this.listViewVergleich.TabIndex = 0;
			this.navigatorFormTip.SetToolTip(this.listViewVergleich, "Liste der Datenbestände");
			this.listViewVergleich.UseCompatibleStateImageBehavior = false;
			this.listViewVergleich.View = System.Windows.Forms.View.Details;
			// 
			// objDescr
			// 
			this.objDescr.Text = "Fachobjekt";
			this.objDescr.Width = 144;
			// 
			// srcLeft
			// 
			this.srcLeft.Text = "1. Quelle";
			this.srcLeft.Width = 87;
			// 
			// srcRite
			// 
			this.srcRite.Text = "2. Quelle";
			this.srcRite.Width = 87;
			// 
			// compared
			// 
			this.compared.Text = "Vergleich";
			this.compared.Width = 154;
			// 
			// panelKnöpfe
			// 
			this.panelKnöpfe.Controls.Add(this.labelHinweis);
			this.panelKnöpfe.Controls.Add(this.buttonAbbrechen);
			this.panelKnöpfe.Controls.Add(this.buttonWeiter);
			this.panelKnöpfe.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelKnöpfe.Location = new System.Drawing.Point(0, 402);
			this.panelKnöpfe.Name = "panelKnöpfe";
			this.panelKnöpfe.Size = new System.Drawing.Size(616, 65);
			this.panelKnöpfe.TabIndex = 0;
			// 
			// labelHinweis
			// 
			this.labelHinweis.AutoSize = true;
			this.labelHinweis.Location = new System.Drawing.Point(6, 3);
			this.labelHinweis.Name = "labelHinweis";
			this.labelHinweis.Size = new System.Drawing.Size(271, 13);
			this.labelHinweis.TabIndex = 5;
			this.labelHinweis.Text = "Resultat des Vergleichs zweier Datenbestände";
			// 
			// buttonAbbrechen
			// 
			this.buttonAbbrechen.Location = new System.Drawing.Point(98, 22);
			this.buttonAbbrechen.Name = "buttonAbbrechen";
			this.buttonAbbrechen.Size = new System.Drawing.Size(73, 36);
			this.buttonAbbrechen.TabIndex = 3;
			this.buttonAbbrechen.Text = "Schließen";
			this.navigatorFormTip.SetToolTip(this.buttonAbbrechen, "Dialog beenden");
			this.buttonAbbrechen.UseVisualStyleBackColor = true;
			this.buttonAbbrechen.Click += new System.EventHandler(this.buttonAbbrechen_Click);
			// 
			// buttonWeiter
			// 
			this.buttonWeiter.Location = new System.Drawing.Point(9, 22);
			this.buttonWeiter.Name = "buttonWeiter";
			this.buttonWeiter.Size = new System.Drawing.Size(85, 36);
			this.buttonWeiter.TabIndex = 2;
			this.buttonWeiter.Text = "Nächster Unterschied";
			this.navigatorFormTip.SetToolTip(this.buttonWeiter, "Zum nächsten Unterschied");
			this.buttonWeiter.UseVisualStyleBackColor = true;
			this.buttonWeiter.Click += new System.EventHandler(this.buttonWeiter_Click);
			// 
			// Vergleichsresultat
			// 
			this.ClientSize = new System.Drawing.Size(616, 467);
			this.Controls.Add(this.panelVergleichsresultat);
			this.MinimumSize = new System.Drawing.Size(487, 321);
			this.Name = "Vergleichsresultat";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Vergleichsresultat";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Vergleichsresultat_FormClosing);
			this.panelVergleichsresultat.ResumeLayout(false);
			this.panelOben.ResumeLayout(false);
			this.panelKnöpfe.ResumeLayout(false);
			this.panelKnöpfe.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
