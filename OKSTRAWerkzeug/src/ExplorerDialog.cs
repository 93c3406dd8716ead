/*
 * Provides a reusable explorer-style form with a tree on the left, a detail list with an optional
 * info box on the right, and a status strip holding two texts and a progress bar. Subclasses fill
 * the tree and list, override the empty hooks, and override the Editiere and Zeige actions. The
 * base handles selection on tree clicks, keeps the sort order for column clicks, summarises the
 * list selection and checks selection types. Long operations advance the progress bar through
 * Fortschritt, which repaints the whole dialog only every intervall steps, and FortschrittReset
 * clears the bar, both texts and the shared step counter.
 */
namespace OKSTRAWerkzeug {
  using System;
  using System.Drawing;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
	/// <summary>
	/// Allgemeines Explorer - Fenster für NavigatorForm Klassen
	/// </summary>
	public class ExplorerDialog : NavigatorForm {
		/// <summary>
		/// Backing field returned by DialogSchliesst.
		/// </summary>
		protected bool schliesst;

    /// <summary>
    /// Column indices in sort priority, the first being the primary column;
    /// ExplorerDialogRegisterColumnClick reads its first explorerDialogRegisterSpaltenzahl entries
    /// as ints, so it must be filled before a column click reaches that code.
    /// </summary>
    protected ArrayList explorerDialogRegisterSortierReihenfolge;
    /// <summary>
    /// Direction for the primary column; it flips when the same column is clicked again and resets
    /// to Ascending when another column becomes primary.
    /// </summary>
    protected SortOrder explorerDialogRegisterSortierOrdnung;

		#region Designervariable

    protected MenuItem explorerDialogDropMenüKopieren;
    protected MenuItem explorerDialogDropMenüVerschieben;
    protected MenuItem explorerDialogDropMenüTrenn1;
    protected MenuItem explorerDialogDropMenüAbbrechen;
    protected ContextMenu explorerDialogKontextMenü;
    protected System.Windows.Forms.Panel explorerDialogPanel1;
    protected System.Windows.Forms.RichTextBox explorerDialogInfoBox;
    protected System.Windows.Forms.Splitter explorerDialogSplitter2;
    protected System.Windows.Forms.ListView explorerDialogRegister;
    protected System.Windows.Forms.ColumnHeader explorerDialogSpalte1;
    protected System.Windows.Forms.Splitter explorerDialogSplitter1;
    protected System.Windows.Forms.TreeView explorerDialogBaum;
    protected System.Windows.Forms.Panel explorerDialogPanelOben;
    protected System.Windows.Forms.Panel explorerDialogPanelUnten;
    protected System.Windows.Forms.Panel explorerDialogPanelStatusLinks;
    protected System.Windows.Forms.Label explorerDialogStatusTextRechts;
    protected System.Windows.Forms.ProgressBar explorerDialogStatusFortschritt;
    protected System.Windows.Forms.Label explorerDialogStatusTextLinks;
    protected System.Windows.Forms.Panel explorerDialogPanelStatusRechts;
    protected System.Windows.Forms.Panel explorerDialogPanelStatusRechtsLinks;
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components;

		#endregion

    /// <summary>
    /// Steps counted since the last full FortschrittReset; Fortschritt compares it against
    /// intervall to decide when to redraw the whole dialog.
    /// </summary>
    public int auffrischung;

    /// <summary>
    /// Number of register columns (name and value): the upper bound for the clicked column index
    /// that ExplorerDialogRegisterColumnClick acts on, and the number of old sort entries it copies.
    /// </summary>
    protected readonly int explorerDialogRegisterSpaltenzahl = 2;

    #region Eigenschaften

		/// <summary>
		/// Falls true, wurde der Dialog mit Schließen beendet.
		/// </summary>
		public virtual bool DialogSchliesst {
			get {
				return schliesst;
      }
		}
    #endregion

    #region Konstruktoren
		/// <summary>
		/// Standardkonstruktor. Protokolliert Ereignisse standardmäßig.
		/// </summary>
		public ExplorerDialog() : this(true) { }

    /// <summary>
    /// Number of steps between full dialog refreshes; FortschrittAuffrischung never stores less
    /// than 5, so setting 2 stores 5.
    /// </summary>
    public int intervall = 500;

		/// <summary>
		/// Standardkonstruktor.
		/// </summary>
		/// <param name="speichernEreignis">Sind weitere Speicherungen von
    ///  Ereignissen vorzunehmen?</param>
		public ExplorerDialog(bool speichernEreignis) : base(speichernEreignis) {
			// The base constructor has already run at this point, so the base members
			// navigatorFormTip and hilfeAnbieter that InitializeComponent uses exist.
			InitializeComponent();
    }
    #endregion

    #region ExplorerDialog-Nachbehandlung
    /// <summary>
    /// Ändert das Layout, falls der Info-Bereich im Register nicht sichtbar ist.
    /// </summary>
    /// <param name="sichtbar">Ist der Bereich sichtbar?</param>
    protected void ExplorerDialogNachbehandlung(bool sichtbar) {
      // Removing the splitter and info box from the panel, instead of only hiding them, lets the
      // list take all the freed space once its Dock is Fill.
      if (!sichtbar) {
				this.explorerDialogPanel1.Controls.Remove(this.explorerDialogSplitter2);
        this.explorerDialogPanel1.Controls.Remove(this.explorerDialogInfoBox);
        this.explorerDialogRegister.Dock = DockStyle.Fill;
			}
		}
    #endregion

    #region Designerroutinen

		/// <summary>
		/// Benutzte Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Designer components are released only on an explicit Dispose and not on the
			// finalizer path; base.Dispose runs in both cases.
			if( disposing ) {
        if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.explorerDialogPanelOben = new System.Windows.Forms.Panel();
			this.explorerDialogPanel1 = new System.Windows.Forms.Panel();
			this.explorerDialogRegister = new System.Windows.Forms.ListView();
			this.explorerDialogSpalte1 = new System.Windows.Forms.ColumnHeader();
			this.explorerDialogKontextMenü = new System.Windows.Forms.ContextMenu();
			this.explorerDialogSplitter2 = new System.Windows.Forms.Splitter();
			this.explorerDialogInfoBox = new System.Windows.Forms.RichTextBox();
			this.explorerDialogSplitter1 = new System.Windows.Forms.Splitter();
			this.explorerDialogBaum = new System.Windows.Forms.TreeView();
			this.explorerDialogPanelUnten = new System.Windows.Forms.Panel();
			this.explorerDialogPanelStatusRechts = new System.Windows.Forms.Panel();
			this.explorerDialogStatusTextRechts = new System.Windows.Forms.Label();
			this.explorerDialogPanelStatusRechtsLinks = new System.Windows.Forms.Panel();
			this.explorerDialogStatusFortschritt = new System.Windows.Forms.ProgressBar();
			this.explorerDialogPanelStatusLinks = new System.Windows.Forms.Panel();
			this.explorerDialogStatusTextLinks = new System.Windows.Forms.Label();
			this.explorerDialogDropMenüKopieren = new System.Windows.Forms.MenuItem();
			this.explorerDialogDropMenüVerschieben = new System.Windows.Forms.MenuItem();
			this.explorerDialogDropMenüTrenn1 = new System.Windows.Forms.MenuItem();
			this.explorerDialogDropMenüAbbrechen = new System.Windows.Forms.MenuItem();
			this.explorerDialogPanelOben.SuspendLayout();
			this.explorerDialogPanel1.SuspendLayout();
			this.explorerDialogPanelUnten.SuspendLayout();
			this.explorerDialogPanelStatusRechts.SuspendLayout();
			this.explorerDialogPanelStatusRechtsLinks.SuspendLayout();
			this.explorerDialogPanelStatusLinks.SuspendLayout();
			this.SuspendLayout();
			// 
			// explorerDialogDropMenüKopieren
			// 
			this.explorerDialogDropMenüKopieren.Index = -1;
			this.explorerDialogDropMenüKopieren.Text = "";
			// 
			// explorerDialogDropMenüVerschieben
			// 
			this.explorerDialogDropMenüVerschieben.Index = -1;
			this.explorerDialogDropMenüVerschieben.Text = "";
			// 
			// explorerDialogDropMenüTrenn1
			// 
			this.explorerDialogDropMenüTrenn1.Index = -1;
			this.explorerDialogDropMenüTrenn1.Text = "";
			// 
			// explorerDialogDropMenüAbbrechen
			// 
			this.explorerDialogDropMenüAbbrechen.Index = -1;
			this.explorerDialogDropMenüAbbrechen.Text = "";
			// 
			// explorerDialogPanelOben
			// 
			this.explorerDialogPanelOben.Controls.Add(this.explorerDialogPanel1);
			this.explorerDialogPanelOben.Controls.Add(this.explorerDialogSplitter1);
			this.explorerDialogPanelOben.Controls.Add(this.explorerDialogBaum);
			this.explorerDialogPanelOben.Dock = System.Windows.Forms.DockStyle.Fill;
			this.explorerDialogPanelOben.Location = new System.Drawing.Point(6, 0);
			this.explorerDialogPanelOben.Name = "explorerDialogPanelOben";
			this.explorerDialogPanelOben.Size = new System.Drawing.Size(996, 552);
			this.explorerDialogPanelOben.TabIndex = 7;
			// 
			// explorerDialogPanel1
			// 
			this.explorerDialogPanel1.Controls.Add(this.explorerDialogRegister);
			this.explorerDialogPanel1.Controls.Add(this.explorerDialogSplitter2);
			this.explorerDialogPanel1.Controls.Add(this.explorerDialogInfoBox);
			this.explorerDialogPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.explorerDialogPanel1.Location = new System.Drawing.Point(190, 0);
			this.explorerDialogPanel1.Name = "explorerDialogPanel1";
			this.explorerDialogPanel1.Size = new System.Drawing.Size(806, 552);
			this.explorerDialogPanel1.TabIndex = 9;
			// 
			// explorerDialogRegister
			// 
			this.explorerDialogRegister.AllowColumnReorder = true;
			this.explorerDialogRegister.AllowDrop = true;
			this.explorerDialogRegister.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.explorerDialogSpalte1});
			this.explorerDialogRegister.ContextMenu = this.explorerDialogKontextMenü;
			this.explorerDialogRegister.Dock = System.Windows.Forms.DockStyle.Fill;
			this.explorerDialogRegister.FullRowSelect = true;
			this.explorerDialogRegister.HideSelection = false;
			this.explorerDialogRegister.LabelEdit = true;
			this.explorerDialogRegister.Location = new System.Drawing.Point(0, 0);
			this.explorerDialogRegister.Name = "explorerDialogRegister";
			this.explorerDialogRegister.Size = new System.Drawing.Size(806, 461);
			this.explorerDialogRegister.TabIndex = 1;
			this.explorerDialogRegister.Tag = "";
			this.navigatorFormTip.SetToolTip(this.explorerDialogRegister, "Werteliste");
			this.explorerDialogRegister.UseCompatibleStateImageBehavior = false;
			this.explorerDialogRegister.View = System.Windows.Forms.View.Details;
			// 
			// explorerDialogSpalte1
			// 
			this.explorerDialogSpalte1.Text = "Name";
			this.explorerDialogSpalte1.Width = 150;
			// 
			// explorerDialogSplitter2
			// 
			this.explorerDialogSplitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.explorerDialogSplitter2.Enabled = false;
			this.explorerDialogSplitter2.Location = new System.Drawing.Point(0, 461);
			this.explorerDialogSplitter2.Name = "explorerDialogSplitter2";
			this.explorerDialogSplitter2.Size = new System.Drawing.Size(806, 6);
			this.explorerDialogSplitter2.TabIndex = 2;
			this.explorerDialogSplitter2.TabStop = false;
			this.explorerDialogSplitter2.Visible = false;
			// 
			// explorerDialogInfoBox
			// 
			this.explorerDialogInfoBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.explorerDialogInfoBox.Enabled = false;
			this.explorerDialogInfoBox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.explorerDialogInfoBox.Location = new System.Drawing.Point(0, 467);
			this.explorerDialogInfoBox.Name = "explorerDialogInfoBox";
			this.explorerDialogInfoBox.ReadOnly = true;
			this.explorerDialogInfoBox.Size = new System.Drawing.Size(806, 85);
			this.explorerDialogInfoBox.TabIndex = 3;
			this.explorerDialogInfoBox.Text = "Kein Element ausgewählt...";
			this.explorerDialogInfoBox.Visible = false;
			// 
			// explorerDialogSplitter1
			// 
			this.explorerDialogSplitter1.Location = new System.Drawing.Point(184, 0);
			this.explorerDialogSplitter1.Name = "explorerDialogSplitter1";
			this.explorerDialogSplitter1.Size = new System.Drawing.Size(6, 552);
			this.explorerDialogSplitter1.TabIndex = 8;
			this.explorerDialogSplitter1.TabStop = false;
			// 
			// explorerDialogBaum
			// 
			this.explorerDialogBaum.AllowDrop = true;
			this.explorerDialogBaum.ContextMenu = this.explorerDialogKontextMenü;
			this.explorerDialogBaum.Dock = System.Windows.Forms.DockStyle.Left;
			this.explorerDialogBaum.HideSelection = false;
			this.explorerDialogBaum.LabelEdit = true;
			this.explorerDialogBaum.Location = new System.Drawing.Point(0, 0);
			this.explorerDialogBaum.Name = "explorerDialogBaum";
			this.explorerDialogBaum.PathSeparator = "/";
			this.explorerDialogBaum.Size = new System.Drawing.Size(184, 552);
			this.explorerDialogBaum.TabIndex = 7;
			this.explorerDialogBaum.Tag = "";
			this.explorerDialogBaum.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ExplorerDialogBaumMouseDown);
			// 
			// explorerDialogPanelUnten
			// 
			this.explorerDialogPanelUnten.Controls.Add(this.explorerDialogPanelStatusRechts);
			this.explorerDialogPanelUnten.Controls.Add(this.explorerDialogPanelStatusLinks);
			this.explorerDialogPanelUnten.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.explorerDialogPanelUnten.Location = new System.Drawing.Point(6, 552);
			this.explorerDialogPanelUnten.Name = "explorerDialogPanelUnten";
			this.explorerDialogPanelUnten.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.explorerDialogPanelUnten.Size = new System.Drawing.Size(996, 27);
			this.explorerDialogPanelUnten.TabIndex = 8;
			// 
			// explorerDialogPanelStatusRechts
			// 
			this.explorerDialogPanelStatusRechts.Controls.Add(this.explorerDialogStatusTextRechts);
			this.explorerDialogPanelStatusRechts.Controls.Add(this.explorerDialogPanelStatusRechtsLinks);
			this.explorerDialogPanelStatusRechts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.explorerDialogPanelStatusRechts.Location = new System.Drawing.Point(200, 8);
			this.explorerDialogPanelStatusRechts.Name = "explorerDialogPanelStatusRechts";
			this.explorerDialogPanelStatusRechts.Size = new System.Drawing.Size(796, 19);
			this.explorerDialogPanelStatusRechts.TabIndex = 1;
			// 
			// explorerDialogStatusTextRechts
			// 
			this.explorerDialogStatusTextRechts.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.explorerDialogStatusTextRechts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.explorerDialogStatusTextRechts.Location = new System.Drawing.Point(200, 0);
			this.explorerDialogStatusTextRechts.Name = "explorerDialogStatusTextRechts";
			this.explorerDialogStatusTextRechts.Size = new System.Drawing.Size(596, 19);
			this.explorerDialogStatusTextRechts.TabIndex = 1;
			this.explorerDialogStatusTextRechts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// explorerDialogPanelStatusRechtsLinks
			// 
			this.explorerDialogPanelStatusRechtsLinks.Controls.Add(this.explorerDialogStatusFortschritt);
			this.explorerDialogPanelStatusRechtsLinks.Dock = System.Windows.Forms.DockStyle.Left;
			this.explorerDialogPanelStatusRechtsLinks.Location = new System.Drawing.Point(0, 0);
			this.explorerDialogPanelStatusRechtsLinks.Name = "explorerDialogPanelStatusRechtsLinks";
			this.explorerDialogPanelStatusRechtsLinks.Padding = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.explorerDialogPanelStatusRechtsLinks.Size = new System.Drawing.Size(200, 19);
			this.explorerDialogPanelStatusRechtsLinks.TabIndex = 0;
			// 
			// explorerDialogStatusFortschritt
			// 
			this.explorerDialogStatusFortschritt.Dock = System.Windows.Forms.DockStyle.Fill;
			this.explorerDialogStatusFortschritt.Location = new System.Drawing.Point(0, 0);
			this.explorerDialogStatusFortschritt.Name = "explorerDialogStatusFortschritt";
			this.explorerDialogStatusFortschritt.Size = new System.Drawing.Size(192, 19);
			this.explorerDialogStatusFortschritt.Step = 1;
			this.explorerDialogStatusFortschritt.TabIndex = 0;
			// 
			// explorerDialogPanelStatusLinks
			// 
			this.explorerDialogPanelStatusLinks.Controls.Add(this.explorerDialogStatusTextLinks);
			this.explorerDialogPanelStatusLinks.Dock = System.Windows.Forms.DockStyle.Left;
			this.explorerDialogPanelStatusLinks.Location = new System.Drawing.Point(0, 8);
			this.explorerDialogPanelStatusLinks.Name = "explorerDialogPanelStatusLinks";
			this.explorerDialogPanelStatusLinks.Padding = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.explorerDialogPanelStatusLinks.Size = new System.Drawing.Size(200, 19);
			this.explorerDialogPanelStatusLinks.TabIndex = 0;
			// 
			// explorerDialogStatusTextLinks
			// 
			this.explorerDialogStatusTextLinks.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.explorerDialogStatusTextLinks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.explorerDialogStatusTextLinks.Location = new System.Drawing.Point(0, 0);
			this.explorerDialogStatusTextLinks.Name = "explorerDialogStatusTextLinks";
			this.explorerDialogStatusTextLinks.Size = new System.Drawing.Size(192, 19);
			this.explorerDialogStatusTextLinks.TabIndex = 0;
			this.explorerDialogStatusTextLinks.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ExplorerDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1008, 585);
			this.Controls.Add(this.explorerDialogPanelOben);
			this.Controls.Add(this.explorerDialogPanelUnten);
			this.HelpButton = true;
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.MinimumSize = new System.Drawing.Size(500, 300);
			this.Name = "ExplorerDialog";
			this.Padding = new System.Windows.Forms.Padding(6, 0, 6, 6);
			this.hilfeAnbieter.SetShowHelp(this, true);
			this.Text = "Explorer";
			this.explorerDialogPanelOben.ResumeLayout(false);
			this.explorerDialogPanel1.ResumeLayout(false);
			this.explorerDialogPanelUnten.ResumeLayout(false);
			this.explorerDialogPanelStatusRechts.ResumeLayout(false);
			this.explorerDialogPanelStatusRechtsLinks.ResumeLayout(false);
			this.explorerDialogPanelStatusLinks.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

    /// <summary>
    /// Calls base.Schließe directly, so any subclass override of Schließe is skipped on this path.
    /// </summary>
    protected virtual void SpeichereSchließe(object o, EventArgs a) {
      base.Schließe(o, a);
    }

    #region Buttons

    protected override void Schließe(object o, EventArgs a) {
      base.Schließe(o, a);
    }

    protected override void BrichAb(object o, EventArgs a) {
      base.BrichAb(o, a);
    }

    /// <summary>
    /// Opening falls through to Editiere, so a subclass that overrides only Editiere serves both
    /// actions.
    /// </summary>
    protected virtual void Öffne(object o, EventArgs a) {
      Editiere(o, a);
    }

    /// <summary>
    /// The default only reports an implementation error through Fehlermeldung.Implementierung,
    /// naming the concrete subclass; subclasses that offer editing must override it.
    /// </summary>
    protected virtual void Editiere(object o, EventArgs a) {
      Fehlermeldung.Implementierung("Die Methode \"Editiere\" in der wurde nicht " +
        "richtig implementiert für die Klasse " + this.GetType().Name);
    }

    protected virtual void Zeige(object o, EventArgs a) {
      Fehlermeldung.Implementierung("Die Methode \"Zeige\" in der wurde nicht " +
        "richtig implementiert für die Klasse " + this.GetType().Name);
    }

    /// <summary>
    /// The base selection helpers act on the list only, never on the tree.
    /// </summary>
    protected void MarkiereAlles(object sender, EventArgs e) {
      base.MarkiereAlles(this.explorerDialogRegister);
    }

    protected void KehreMarkierungUm(object sender, EventArgs e) {
      base.KehreMarkierungUm(this.explorerDialogRegister);
    }

    #endregion

    protected void ExplorerDialogBaumMouseDown(object sender, MouseEventArgs e) {
      // GetNodeAt takes the client coordinates from the event and returns null when the click hit
      // empty space.
      TreeNode knoten = ((TreeView)sender).GetNodeAt(e.X, e.Y);
      // A right click on a node selects it first, so the shared context menu acts on the node
      // under the mouse and not on the previous selection.
      if (knoten != null && e.Button == MouseButtons.Right) {
        explorerDialogBaum.SelectedNode = knoten;
      }
      else {
        // In every other case, including a right click on empty space, the selection follows the
        // click, so an empty-space click clears the selection and empties the list; with no nodes
        // at all nothing changes.
        if (explorerDialogBaum.Nodes.Count > 0) {
          explorerDialogBaum.SelectedNode = knoten;
          if (knoten == null) {
            explorerDialogRegister.Items.Clear();
          }
        }
      }
    }

    protected void ExplorerDialogBaumAfterCollapse(object sender, TreeViewEventArgs e) {
      // Image index 1 marks a collapsed node and index 2 an expanded one in the tree's image list.
      e.Node.ImageIndex = 1;
    }

    protected void ExplorerDialogBaumAfterExpand(object sender, TreeViewEventArgs e) {
      e.Node.ImageIndex = 2;
    }

    /// <summary>
    /// Empty hook for subclasses that fill the list when a node is selected.
    /// </summary>
    protected virtual void ExplorerDialogBaumAfterSelect(object sender, TreeViewEventArgs e) {
    }

    protected void ExplorerDialogRegisterSelectedIndexChanged(object sender, EventArgs e) {
      // Keeps the info box in step with the list selection.
      this.SchreibeRegisterInformation();
    }

    protected void ExplorerDialogRegisterColumnClick(object sender, ColumnClickEventArgs e) {
      int spalte = e.Column;
      // Only records the new order; sorting the items is left to the code that reads the two sort
      // fields.
      if (spalte <= explorerDialogRegisterSpaltenzahl) {
        // Clicking the current primary column only flips the direction and keeps the order.
        if (spalte == (int)explorerDialogRegisterSortierReihenfolge[0]) {
          explorerDialogRegisterSortierOrdnung =
            (explorerDialogRegisterSortierOrdnung == SortOrder.Ascending)
            ? SortOrder.Descending : SortOrder.Ascending;
          return;
        }
        // Builds the new order with the clicked column first and the others in their previous
        // order; for example, order 2,0,1 and a click on column 0 gives 0,2,1 with Ascending.
        ArrayList reihe = new ArrayList(explorerDialogRegisterSpaltenzahl);
        reihe.Add(spalte);
        for (int i = 0; i < explorerDialogRegisterSpaltenzahl; i++) {
          if ((int)explorerDialogRegisterSortierReihenfolge[i] != spalte) {
            reihe.Add(explorerDialogRegisterSortierReihenfolge[i]);
          }
        }
        explorerDialogRegisterSortierReihenfolge = reihe;
        explorerDialogRegisterSortierOrdnung = SortOrder.Ascending;
      }
    }

    /// <summary>
    /// Empty hook for subclasses that reload the list for a tree node.
    /// </summary>
    protected virtual void FrischeRegisterAuf(TreeNode knoten) { }

    protected void SchreibeRegisterInformation() {
      // Does nothing while the info box is not visible.
      if (explorerDialogInfoBox.Visible) {
        explorerDialogInfoBox.Clear();
        int auswahl = explorerDialogRegister.SelectedItems.Count;
        if (auswahl < 1) {
          explorerDialogInfoBox.AppendText("Kein Element ausgewählt...");
          return;
        }
        // When exactly one item is selected, the box stays empty here.
        if (auswahl > 1) {
          explorerDialogInfoBox.AppendText(auswahl.ToString() + " Elemente ausgewählt...");
        }
      }
    }

    /// <summary>
    /// Findet im Baum ein Element.
    /// </summary>
    /// <param name="obj">Mit diesem Element soll gesucht werden.</param>
    /// <returns>Null, wenn nichts gefunden wurde,
    /// sonst TreeNode mit Element.</returns>
    protected TreeNode FindeKnoten(object obj) {
      // Searches only the direct children of the selected node, not the whole tree, and returns
      // null when nothing is selected.
      TreeNode c = explorerDialogBaum.SelectedNode;
      if (c != null) {
        foreach (TreeNode k in c.Nodes) {
          // Tag is compared as object, so the comparison is by reference and an equal but distinct
          // object is not found.
          if (k.Tag == obj) {
            return k;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Prüft, ob alle Selektionen in der Registerkarte vom
    /// selben Typ sind.
    /// </summary>
    /// <returns>True, falls die Elemente, auf die die Selektionen
    /// in der Registerkarte zeigen, vom selben Typ sind,
    /// wobei auch KeinTag, d.h. null, als erlaubter Typ
    /// gezählt wird.</returns>
    protected bool PrüfeRegisterSelektionsTyp() {
      ListView.SelectedListViewItemCollection reihen = explorerDialogRegister.SelectedItems;
      int anzahl = reihen.Count;
      // With two or more items, every later tag must be null exactly when the first tag is null,
      // and otherwise of exactly the first tag's runtime type; an instance of a subclass counts as
      // different.
      if (anzahl > 1) {
        Type typ = reihen[0].Tag == null ? null : reihen[0].Tag.GetType();
        int i = 1;
        while (i < anzahl) {
          object o = reihen[i++].Tag;
          if (typ != (o == null ? null : o.GetType())) {
            return false;
          }
        }
        return true;
      }
      // No selection gives false, and a single item gives true whatever its tag.
      return anzahl == 1;
    }

		/// <summary>
		/// Zeigt Kommandozeilenhilfe.
		/// </summary>
		protected override void ÖffneInfo(object sender, EventArgs e) {
			base.ÖffneInfo(sender, e);
		}

    #region Fortschrittsanzeige

    /// <summary>
    /// Gibt an, um welchen Wert der Fortschrittsbalken bei
    /// einem Inkrement verändert wird.
    /// </summary>
    public int Fortschrittinkrement {
      get {
        return explorerDialogStatusFortschritt.Step;
      }
      set {
        explorerDialogStatusFortschritt.Step = value;
      }
    }

    /// <summary>
    /// Gibt an, bis zu welchem Wert der Fortschrittsbalken
    /// läuft, bevor er wieder auf 0 springt.
    /// </summary>
    public int Fortschrittmaximum {
      get {
        return explorerDialogStatusFortschritt.Maximum;
      }
      set {
        explorerDialogStatusFortschritt.Maximum = value;
      }
    }

    /// <summary>
    /// Gibt an, wieviele Fortschritte ablaufen müssen, bevor
    /// der Bildschirm neu aufgefrischt wird.
    /// </summary>
    public int FortschrittAuffrischung {
      get {
        return intervall;
      }
      set {
        intervall = Math.Max(value, 5);
      }
    }

    /// <summary>
    /// Die Fortschrittsanzeige wird um einen Schritt vorangebracht.
    /// </summary>
    public void Fortschritt() {
      // PerformStep advances the bar by Fortschrittinkrement.
      explorerDialogStatusFortschritt.PerformStep();
      // On every intervall-th call, for example the 500th and 1000th with the default of 500, the
      // method yields the thread and calls FrischeDialogAuf; all other calls repaint only the bar.
      if (++auffrischung % intervall == 0) {
        System.Threading.Thread.Sleep(0);
        FrischeDialogAuf(null);
      }
      else {
        explorerDialogStatusFortschritt.Refresh();
      }
    }

    /// <summary>
    /// Die Fortschrittsanzeige wird um die angegebene Anzahl
    /// von Schritten vorangebracht.
    /// </summary>
    public void Fortschritt(int step) {
      // Value must stay between the bar's Minimum and Maximum, because the ProgressBar throws
      // otherwise; a negative step moves the bar back.
      explorerDialogStatusFortschritt.Value = explorerDialogStatusFortschritt.Value + step;
      int auffrischung2 = auffrischung;
      // Steps are counted by absolute size, so backward steps also advance the refresh counter.
      auffrischung += Math.Abs(step);
      // Refreshes when the total crosses a multiple of intervall; for example, with intervall 500,
      // a counter of 480 and a step of 30 give quotients 0 and 1, so the dialog is repainted.
      if (auffrischung2 / intervall != auffrischung / intervall) {
        FrischeDialogAuf(null);
      }
      else {
        explorerDialogStatusFortschritt.Refresh();
      }
    }

    /// <summary>
    /// Zeigt am Statusrand einen Text an.
    /// </summary>
    /// <param name="text">Der anzuzeigende Text.</param>
    public void ZeigeStatustext(string text) {
      explorerDialogStatusTextLinks.Text = text;
      // Refresh repaints at once, so the text appears during long work on the UI thread.
      explorerDialogStatusTextLinks.Refresh();
    }

    /// <summary>
    /// Zeigt am Statusrand einen Text an.
    /// </summary>
    /// <param name="text">Der anzuzeigende Text.</param>
    public void ZeigeStatustext2(string text) {
      explorerDialogStatusTextRechts.Text = text;
      explorerDialogStatusTextRechts.Refresh();
    }

    /// <summary>
    /// Entfernt den Fortschrittsanzeiger und die Statusmeldung.
    /// </summary>
    public void FortschrittReset(bool bProgressOnly) {
      // The bar is zeroed in both modes; only a full reset also clears both texts and restarts the
      // refresh counter.
      explorerDialogStatusFortschritt.Value = 0;
      if (!bProgressOnly) {
        explorerDialogStatusFortschritt.Refresh();
        explorerDialogStatusTextLinks.Text = "";
        explorerDialogStatusTextLinks.Refresh();
        explorerDialogStatusTextRechts.Text = "";
        explorerDialogStatusTextRechts.Refresh();
        auffrischung = 0;
      }
		}

    #endregion
  }
}
