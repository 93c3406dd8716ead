/*
 * Shows a modal checklist of data sources, one row per Datenquelle with its name and version text,
 * and an operation that is one of choose, compare, show or merge. Fülle fills the list and sets
 * the operation. ZeigeAn resets the state flags and opens the dialog, and the caller then reads
 * Liste or Auswahl together with the operation properties. Only the Weiter button clears the
 * cancelled state for good; Abbrechen and any other close leave it set, so Liste then comes back
 * empty. While boxes are ticked, the hint label says whether the current selection fits the
 * operation.
 */
using Oklabi_NET;
using System;
using System.Windows.Forms;

namespace OKSTRAWerkzeug
{
  public class Bestandauswahl : NavigatorForm
  {
    private System.ComponentModel.IContainer components;
    private Panel panelBestandauswahl;
    private Panel panelOben;
    private Panel panelKnöpfe;
    private Button buttonAlle;
    private Button buttonWeiter;
    private Button buttonNichts;
    private ListView listViewBestände;
    private ColumnHeader bsName;
    private ColumnHeader bsDaten;
    private Button buttonAbbrechen;
    private GroupBox groupBoxOperation;
    private RadioButton radioButtonVergleich;
    private Label labelHinweis;
    private RadioButton radioButtonWahl;
    private RadioButton radioButtonShow;
    private RadioButton radioButtonMerge;
    /// <summary>
    /// Copy of bCompare from Fülle, used to push the operation back to compare if Wahl gets
    /// checked.
    /// </summary>
    private bool vergleich;
    /// <summary>
    /// Set only by Weiter; FormClosing reads it to tell a confirmed close from a cancelled one.
    /// </summary>
    private bool bWeiter;

    public Bestandauswahl (System.Collections.ArrayList liste, bool bCompare, bool bShow, bool bMerge)
    {
      this.InitializeComponent ();
      this.Fülle (liste, bCompare, bShow, bMerge);
    }

    /// <summary>
    /// The operation is chosen in the order show, compare, merge, then choose; for example, bShow
    /// and bCompare both true selects show. Refilling clears all rows first.
    /// </summary>
    public void Fülle (System.Collections.ArrayList liste, bool bCompare, bool bShow, bool bMerge)
    {
      this.vergleich = bCompare;
      if (bShow)
      {
        this.radioButtonShow.Checked = true;
      }
      else if (this.vergleich)
      {
        this.radioButtonVergleich.Checked = true;
      }
      else if (bMerge)
      {
        this.radioButtonMerge.Checked = true;
      }
      else
      {
        this.radioButtonWahl.Checked = true;
      }

      this.listViewBestände.Items.Clear ();
      if (liste != null)
      {
        // Only the first Datenquelle added starts ticked, and entries of other types get no row.
        // Ticking fires ItemChecked, so the hint label already reflects the initial selection.
        bool flag = true;
        System.Collections.IEnumerator enumerator = liste.GetEnumerator ();
        while (enumerator.MoveNext ())
        {
          if (NavigatorObjekt.PrüfeTyp (enumerator.Current, typeof (Datenquelle)))
          {
            Datenquelle current = (Datenquelle) enumerator.Current;
            this.listViewBestände.Items.Add (new ListViewItem (new string[]
            {
              current.Name,
              current.Version
            }));
            this.listViewBestände.Items[this.listViewBestände.Items.Count - 1].Checked = flag;
            // The row keeps its Datenquelle in Tag, which Liste and Auswahl hand back.
            this.listViewBestände.Items[this.listViewBestände.Items.Count - 1].Tag = current;
            flag = false;
          }
        }
      }

      // Starts as cancelled, so Liste is empty unless the dialog is shown and confirmed with
      // Weiter.
      this.Abgebrochen = true;
    }

    public int AnzahlBestände => this.listViewBestände.Items.Count;

    /// <summary>
    /// Returns the checked sources as a new list, or an empty one when cancelled or when there are
    /// no rows.
    /// </summary>
    public System.Collections.ArrayList Liste
    {
      get
      {
        System.Collections.ArrayList liste = new System.Collections.ArrayList ();
        if (!this.Abgebrochen && this.listViewBestände.Items.Count > 0)
        {
          foreach (ListViewItem listViewItem in this.listViewBestände.Items)
          {
            if (listViewItem.Checked)
            {
              liste.Add ((Datenquelle) listViewItem.Tag);
            }
          }
        }

        return liste;
      }
    }

    public bool Wählen => this.radioButtonWahl.Checked;

    public bool Vergleichen => this.radioButtonVergleich.Checked;

    public bool Anzeigen => this.radioButtonShow.Checked;

    public bool Verschmelzen => this.radioButtonMerge.Checked;

    /// <summary>
    /// Unlike Liste this ignores the cancelled state, which lets ItemChecked inspect the ticks
    /// while the dialog is still open.
    /// </summary>
    public System.Collections.ArrayList Auswahl
    {
      get
      {
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList ();
        foreach (ListViewItem checkedItem in this.listViewBestände.CheckedItems)
        {
          if (checkedItem.Checked)
          {
            arrayList.Add (checkedItem.Tag);
          }
        }

        return arrayList;
      }
    }

    /// <summary>
    /// The flags are reset before ShowDialog, which blocks until the form closes.
    /// </summary>
    public void ZeigeAn ()
    {
      this.Abgebrochen = false;
      this.Geschlossen = false;
      this.bWeiter = false;
      this.ShowDialog ();
    }

    /// <summary>
    /// Both flags are set before closing so that FormClosing does not mark the dialog as cancelled.
    /// </summary>
    private void buttonWeiter_Click (object sender, EventArgs e)
    {
      this.Abgebrochen = false;
      this.bWeiter = true;
      this.Schließe (sender, e);
    }

    private void buttonNichts_Click (object sender, EventArgs e)
    {
      foreach (ListViewItem listViewItem in this.listViewBestände.Items)
      {
        listViewItem.Checked = false;
      }
    }

    private void buttonAlle_Click (object sender, EventArgs e)
    {
      foreach (ListViewItem listViewItem in this.listViewBestände.Items)
      {
        listViewItem.Checked = true;
      }
    }

    /// <summary>
    /// The Geschlossen check keeps Schließe from running again once the form is already closed.
    /// </summary>
    private void buttonAbbrechen_Click (object sender, EventArgs e)
    {
      this.Abgebrochen = true;
      this.bWeiter = false;
      if (this.Geschlossen)
      {
        return;
      }

      this.Schließe (sender, e);
    }

    /// <summary>
    /// Any close not started by Weiter, such as the window's close box, is treated as a cancel.
    /// </summary>
    private void Bestandauswahl_FormClosing (object sender, FormClosingEventArgs e)
    {
      if (!this.bWeiter)
      {
        this.Abgebrochen = true;
      }

      if (this.Geschlossen)
      {
        return;
      }

      this.Schließe (sender, e);
    }

    private void radioButtonVergleich_CheckedChanged (object sender, EventArgs e)
    {
      if (!this.radioButtonVergleich.Checked)
      {
        return;
      }

      this.labelHinweis.Text = "Zwei Datenbestände für Vergleich auswählen...";
    }

    private void radioButtonMerge_CheckedChanged (object sender, EventArgs e)
    {
      if (!this.radioButtonMerge.Checked)
      {
        return;
      }

      this.labelHinweis.Text = "Zwei Datenbestände für Verschmelzung auswählen...";
    }

    private void radioButtonWahl_CheckedChanged (object sender, EventArgs e)
    {
      if (!this.radioButtonWahl.Checked)
      {
        return;
      }

      // In compare mode, checking Wahl is undone by switching back to Vergleich, whose handler
      // then sets the hint.
      if (this.vergleich)
      {
        this.radioButtonVergleich.Checked = true;
      }
      else
      {
        this.labelHinweis.Text = "Datenbestand auswählen...";
      }
    }

    /// <summary>
    /// Only the hint text changes and no row is ever unticked, so Weiter still accepts a selection
    /// the hint warns about. In choose mode more than one tick asks for a single source. In compare
    /// or merge mode, exactly two ticks are tested for matching model and version, and more than
    /// two asks for at most two. Show mode leaves the hint alone.
    /// </summary>
    private void listViewBestände_ItemChecked (object sender, ItemCheckedEventArgs e)
    {
      if (this.Wählen)
      {
        if (this.listViewBestände.CheckedItems.Count > 1)
        {
          this.labelHinweis.Text = "Einzelnen Datenbestand auswählen...";
        }
        else
        {
          this.labelHinweis.Text = "Datenbestand auswählen...";
        }
      }
      else
      {
        if (!this.Vergleichen && !this.Verschmelzen)
          return;
        // Holds the first checked source's version so that the second pass of the loop can compare
        // against it.
        Oklabi_NET.Version version = (Oklabi_NET.Version) null;
        int checkedItemCount = this.listViewBestände.CheckedItems.Count;
        if (checkedItemCount <= 1)
        {
          this.labelHinweis.Text = "Datenbestand auswählen...";
        }
        else if (checkedItemCount == 2)
        {
          foreach (Datenquelle auswahl in this.Auswahl)
          {
            if (version == null)
            {
              version = auswahl.Bestand.GibVersion ();
            }
            else
            {
              Oklabi_NET.Version version1 = auswahl.Bestand.GibVersion ();
              // The data model name is compared before the version text. For example, the same
              // model with different version texts gives the same-version hint, and a full match
              // gives the plain two-source hint.
              if (version.GibFachdatenmodell ().GibName () != version1.GibFachdatenmodell ().GibName ())
                this.labelHinweis.Text = "Zwei Datenbestände mit gleichem Fachdatenmodell auswählen...";
              else if (version.GibText (true) != version1.GibText (true))
                this.labelHinweis.Text = "Zwei Datenbestände mit derselben Version auswählen...";
              else
                this.labelHinweis.Text = "Zwei Datenbestände auswählen...";
            }
          }
        }
        else
        {
          this.labelHinweis.Text = "Maximal zwei Datenbestände auswählen...";
        }
      }
    }

    protected override void Dispose (bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose ();
      base.Dispose (disposing);
    }

    /// <summary>
    /// The four operation radio buttons are created disabled, so the operation comes from Fülle
    /// rather than from the user; radioButtonShow has no CheckedChanged handler.
    /// </summary>
    private void InitializeComponent()
    {
            this.panelBestandauswahl = new System.Windows.Forms.Panel();
            this.panelOben = new System.Windows.Forms.Panel();
            this.listViewBestände = new System.Windows.Forms.ListView();
            this.bsName = new System.Windows.Forms.ColumnHeader();
            this.bsDaten = new System.Windows.Forms.ColumnHeader();
            this.panelKnöpfe = new System.Windows.Forms.Panel();
            this.labelHinweis = new System.Windows.Forms.Label();
            this.groupBoxOperation = new System.Windows.Forms.GroupBox();
            this.radioButtonMerge = new System.Windows.Forms.RadioButton();
            this.radioButtonShow = new System.Windows.Forms.RadioButton();
            this.radioButtonWahl = new System.Windows.Forms.RadioButton();
            this.radioButtonVergleich = new System.Windows.Forms.RadioButton();
            this.buttonAbbrechen = new System.Windows.Forms.Button();
            this.buttonWeiter = new System.Windows.Forms.Button();
            this.buttonNichts = new System.Windows.Forms.Button();
            this.buttonAlle = new System.Windows.Forms.Button();
            this.panelBestandauswahl.SuspendLayout();
            this.panelOben.SuspendLayout();
            this.panelKnöpfe.SuspendLayout();
            this.groupBoxOperation.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBestandauswahl
            // 
            this.panelBestandauswahl.Controls.Add(this.panelOben);
            this.panelBestandauswahl.Controls.Add(this.panelKnöpfe);
            this.panelBestandauswahl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBestandauswahl.Location = new System.Drawing.Point(0, 0);
            this.panelBestandauswahl.Name = "panelBestandauswahl";
            this.panelBestandauswahl.Size = new System.Drawing.Size(479, 287);
            this.panelBestandauswahl.TabIndex = 0;
            // 
            // panelOben
            // 
            this.panelOben.Controls.Add(this.listViewBestände);
            this.panelOben.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOben.Location = new System.Drawing.Point(0, 0);
            this.panelOben.Name = "panelOben";
            this.panelOben.Size = new System.Drawing.Size(479, 222);
            this.panelOben.TabIndex = 1;
            // 
            // listViewBestände
            // 
            this.listViewBestände.CheckBoxes = true;
            this.listViewBestände.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.bsName,
            this.bsDaten});
            this.listViewBestände.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewBestände.FullRowSelect = true;
            this.listViewBestände.GridLines = true;
            this.listViewBestände.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewBestände.Location = new System.Drawing.Point(0, 0);
            this.listViewBestände.MultiSelect = false;
            this.listViewBestände.Name = "listViewBestände";
            this.listViewBestände.Size = new System.Drawing.Size(479, 222);
            this.listViewBestände.TabIndex = 0;
            this.navigatorFormTip.SetToolTip(this.listViewBestände, "Liste der Datenbestände");
            this.listViewBestände.UseCompatibleStateImageBehavior = false;
            this.listViewBestände.View = System.Windows.Forms.View.Details;
            this.listViewBestände.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewBestände_ItemChecked);
            // 
            // bsName
            // 
            this.bsName.Text = "Quelle";
            this.bsName.Width = 208;
            // 
            // bsDaten
            // 
            this.bsDaten.Text = "Daten";
            this.bsDaten.Width = 263;
            // 
            // panelKnöpfe
            // 
            this.panelKnöpfe.Controls.Add(this.labelHinweis);
            this.panelKnöpfe.Controls.Add(this.groupBoxOperation);
            this.panelKnöpfe.Controls.Add(this.buttonAbbrechen);
            this.panelKnöpfe.Controls.Add(this.buttonWeiter);
            this.panelKnöpfe.Controls.Add(this.buttonNichts);
            this.panelKnöpfe.Controls.Add(this.buttonAlle);
            this.panelKnöpfe.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelKnöpfe.Location = new System.Drawing.Point(0, 222);
            this.panelKnöpfe.Name = "panelKnöpfe";
            this.panelKnöpfe.Size = new System.Drawing.Size(479, 65);
            this.panelKnöpfe.TabIndex = 0;
            // 
            // labelHinweis
            // 
            this.labelHinweis.AutoSize = true;
            this.labelHinweis.Location = new System.Drawing.Point(6, 3);
            this.labelHinweis.Name = "labelHinweis";
            this.labelHinweis.Size = new System.Drawing.Size(162, 13);
            this.labelHinweis.TabIndex = 5;
            this.labelHinweis.Text = "Datenbestand auswählen...";
            // 
            // groupBoxOperation
            // 
            this.groupBoxOperation.Controls.Add(this.radioButtonMerge);
            this.groupBoxOperation.Controls.Add(this.radioButtonShow);
            this.groupBoxOperation.Controls.Add(this.radioButtonWahl);
            this.groupBoxOperation.Controls.Add(this.radioButtonVergleich);
            this.groupBoxOperation.Location = new System.Drawing.Point(261, 2);
            this.groupBoxOperation.Name = "groupBoxOperation";
            this.groupBoxOperation.Size = new System.Drawing.Size(214, 56);
            this.groupBoxOperation.TabIndex = 4;
            this.groupBoxOperation.TabStop = false;
            this.groupBoxOperation.Text = "Operation";
            // 
            // radioButtonMerge
            // 
            this.radioButtonMerge.AutoSize = true;
            this.radioButtonMerge.Enabled = false;
            this.radioButtonMerge.Location = new System.Drawing.Point(101, 36);
            this.radioButtonMerge.Name = "radioButtonMerge";
            this.radioButtonMerge.Size = new System.Drawing.Size(104, 17);
            this.radioButtonMerge.TabIndex = 3;
            this.radioButtonMerge.TabStop = true;
            this.radioButtonMerge.Text = "Verschmelzen";
            this.navigatorFormTip.SetToolTip(this.radioButtonMerge, "Verschmelzung von zwei Datenbeständen");
            this.radioButtonMerge.UseVisualStyleBackColor = true;
            this.radioButtonMerge.CheckedChanged += new System.EventHandler(this.radioButtonMerge_CheckedChanged);
            // 
            // radioButtonShow
            // 
            this.radioButtonShow.AutoSize = true;
            this.radioButtonShow.Enabled = false;
            this.radioButtonShow.Location = new System.Drawing.Point(101, 15);
            this.radioButtonShow.Name = "radioButtonShow";
            this.radioButtonShow.Size = new System.Drawing.Size(70, 17);
            this.radioButtonShow.TabIndex = 2;
            this.radioButtonShow.TabStop = true;
            this.radioButtonShow.Text = "Anzeige";
            this.radioButtonShow.UseVisualStyleBackColor = true;
            // 
            // radioButtonWahl
            // 
            this.radioButtonWahl.AutoSize = true;
            this.radioButtonWahl.Checked = true;
            this.radioButtonWahl.Enabled = false;
            this.radioButtonWahl.Location = new System.Drawing.Point(6, 36);
            this.radioButtonWahl.Name = "radioButtonWahl";
            this.radioButtonWahl.Size = new System.Drawing.Size(52, 17);
            this.radioButtonWahl.TabIndex = 1;
            this.radioButtonWahl.TabStop = true;
            this.radioButtonWahl.Text = "Wahl";
            this.navigatorFormTip.SetToolTip(this.radioButtonWahl, "Aktivierung eines Datenbestandes");
            this.radioButtonWahl.UseVisualStyleBackColor = true;
            this.radioButtonWahl.CheckedChanged += new System.EventHandler(this.radioButtonWahl_CheckedChanged);
            // 
            // radioButtonVergleich
            // 
            this.radioButtonVergleich.AutoSize = true;
            this.radioButtonVergleich.Enabled = false;
            this.radioButtonVergleich.Location = new System.Drawing.Point(6, 15);
            this.radioButtonVergleich.Name = "radioButtonVergleich";
            this.radioButtonVergleich.Size = new System.Drawing.Size(77, 17);
            this.radioButtonVergleich.TabIndex = 0;
            this.radioButtonVergleich.Text = "Vergleich";
            this.navigatorFormTip.SetToolTip(this.radioButtonVergleich, "Vergleich von zwei Datenbeständen");
            this.radioButtonVergleich.UseVisualStyleBackColor = true;
            this.radioButtonVergleich.CheckedChanged += new System.EventHandler(this.radioButtonVergleich_CheckedChanged);
            // 
            // buttonAbbrechen
            // 
            this.buttonAbbrechen.Location = new System.Drawing.Point(196, 24);
            this.buttonAbbrechen.Name = "buttonAbbrechen";
            this.buttonAbbrechen.Size = new System.Drawing.Size(62, 36);
            this.buttonAbbrechen.TabIndex = 3;
            this.buttonAbbrechen.Text = "Abbruch";
            this.navigatorFormTip.SetToolTip(this.buttonAbbrechen, "Dialog ohne weitere Aktion beenden");
            this.buttonAbbrechen.UseVisualStyleBackColor = true;
            this.buttonAbbrechen.Click += new System.EventHandler(this.buttonAbbrechen_Click);
            // 
            // buttonWeiter
            // 
            this.buttonWeiter.Location = new System.Drawing.Point(132, 24);
            this.buttonWeiter.Name = "buttonWeiter";
            this.buttonWeiter.Size = new System.Drawing.Size(60, 36);
            this.buttonWeiter.TabIndex = 2;
            this.buttonWeiter.Text = "Weiter";
            this.navigatorFormTip.SetToolTip(this.buttonWeiter, "Gewählte Operation ausführen");
            this.buttonWeiter.UseVisualStyleBackColor = true;
            this.buttonWeiter.Click += new System.EventHandler(this.buttonWeiter_Click);
            // 
            // buttonNichts
            // 
            this.buttonNichts.Location = new System.Drawing.Point(68, 24);
            this.buttonNichts.Name = "buttonNichts";
            this.buttonNichts.Size = new System.Drawing.Size(60, 36);
            this.buttonNichts.TabIndex = 1;
            this.buttonNichts.Text = "Nichts wählen";
            this.navigatorFormTip.SetToolTip(this.buttonNichts, "Alle Merkierungen entfernen");
            this.buttonNichts.UseVisualStyleBackColor = true;
            this.buttonNichts.Click += new System.EventHandler(this.buttonNichts_Click);
            // 
            // buttonAlle
            // 
            this.buttonAlle.Location = new System.Drawing.Point(4, 24);
            this.buttonAlle.Name = "buttonAlle";
            this.hilfeAnbieter.SetShowHelp(this.buttonAlle, false);
            this.buttonAlle.Size = new System.Drawing.Size(60, 36);
            this.buttonAlle.TabIndex = 0;
            this.buttonAlle.Text = "Alle wählen";
            this.navigatorFormTip.SetToolTip(this.buttonAlle, "Alle Datenbestände markieren");
            this.buttonAlle.UseVisualStyleBackColor = true;
            this.buttonAlle.Click += new System.EventHandler(this.buttonAlle_Click);
            // 
            // Bestandauswahl
            // 
            this.ClientSize = new System.Drawing.Size(479, 287);
            this.Controls.Add(this.panelBestandauswahl);
            this.MinimumSize = new System.Drawing.Size(487, 321);
            this.Name = "Bestandauswahl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Bestandsliste";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Bestandauswahl_FormClosing);
            this.panelBestandauswahl.ResumeLayout(false);
            this.panelOben.ResumeLayout(false);
            this.panelKnöpfe.ResumeLayout(false);
            this.panelKnöpfe.PerformLayout();
            this.groupBoxOperation.ResumeLayout(false);
            this.groupBoxOperation.PerformLayout();
            this.ResumeLayout(false);

    }
  }
}
