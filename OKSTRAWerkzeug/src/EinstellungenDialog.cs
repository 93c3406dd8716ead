/*
 * Fills a list view with every visible setting in two passes, editable ones first and read-only
 * ones after, and each row's Tag points to its Einstellung. ZeigeAn records each setting's current
 * value in WertVorher before showing the dialog. Aktualisiere compares the live value against that
 * record to grey, refill and bold the rows. Übernimm walks the rows and either commits changed
 * values through Setze or writes the recorded values back. A static event lets any sender announce
 * a changed setting, and each subscribed dialog redraws its rows in response. The bCleanup flag
 * makes the save and cancel paths run only once per showing, even though FormClosing also calls
 * the cancel handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OKSTRAWerkzeug {
  /// <summary> 
  /// Dialog zur Anzeige und ggf. Änderung der Umgegungsvariablen des Werkzeugs
  /// </summary>
  public class EinstellungenDialog : NavigatorForm {

    #region ClassVariables

    /// <summary>
    /// Carries the setting whose value changed to handlers of OnEinstellungGeändert.
    /// </summary>
    public class EinstellungGeändertEventArgs : EventArgs {
      private Einstellung geänderteEinstellung;
      public EinstellungGeändertEventArgs(Einstellung setting) {
        geänderteEinstellung = setting;
      }
      public Einstellung Setzung {
        get { return geänderteEinstellung; }
      }
    }
    public delegate void EinstellungGeändert(object sender, EinstellungGeändertEventArgs e);

    /// <summary>
    /// Static, so one raise reaches every dialog instance that subscribed in its constructor.
    /// </summary>
    public static event EinstellungGeändert OnEinstellungGeändert;
    /// <summary>
    /// With no subscribers the event is null, so the check keeps the raise from throwing.
    /// </summary>
    public static void SendeEinstellungEreignis(object o, Einstellung setting) {
      if (OnEinstellungGeändert != null) OnEinstellungGeändert(o, new EinstellungGeändertEventArgs(setting));
    }
    #endregion

    #region Attributes
    private OKSTRAWerkzeug tool = null;
    private EditierFeld editBox = null;
    /// <summary>
    /// True while a showing is still open; the first of save or cancel sets it false, so a later
    /// call through FormClosing does nothing.
    /// </summary>
    private bool bCleanup = true;
    #endregion

    public EinstellungenDialog(OKSTRAWerkzeug werkzeug)  {
      tool = werkzeug;
      InitializeComponent();
      Fülle();
      // Closes an open edit box whenever any NavigatorForm dialog reports activation.
      NavigatorForm.OnDialogAktiviert += new DialogAktiviert(SchließeEditierfeld);
      OnEinstellungGeändert += new EinstellungGeändert(RegistriereÄnderung);
    }

    #region DialogHandling
      /// <summary> 
      /// Belegung der Innlistbox
      /// </summary>
    public void Fülle() {
      listViewEinstellungen.Items.Clear();
      // Pass 1 adds only editable settings and pass 2 only read-only ones; for example, settings A
      // (read-only), B and C (read-only) give the rows B, A, C.
      for (int j = 1; j <= 2; j++) {
        foreach (Einstellung einstellung in Einstellung.Setzungen) {
          if (einstellung.Sichtbar) {
            bool bR = einstellung.Readonly;
            if (bR && j == 1) continue;
            if (!bR && j == 2) continue;
            // Read-only rows show an empty current-value cell, but the default column is always
            // filled.
            ListViewItem liv = new ListViewItem(new string[] {einstellung.Text, (bR) ? "" : einstellung.Wert, einstellung.Vorgabe});
            liv.Tag = einstellung;
            liv.ToolTipText = einstellung.ToolTip;
            listViewEinstellungen.Items.Add(liv);
            // Without this, the item's own style overrides the sub-item colours and the bold font
            // set later.
            liv.UseItemStyleForSubItems = false;
            if (liv.SubItems.Count > 0 && bR) {
              liv.SubItems[0].ForeColor = SystemColors.GrayText;
              for (int i = 1; i < liv.SubItems.Count; i++) {
                liv.SubItems[i].ForeColor = liv.SubItems[0].ForeColor;
                liv.SubItems[i].BackColor = liv.SubItems[0].BackColor;
              }
            }
          }
        }
      }
      // ZeigeAn resets this to false before the dialog is shown.
      Abgebrochen = true;
    }

    /// <summary>
    /// With bOpen true, each setting's current value is recorded as the reference for change
    /// detection. With false, the rows are only redrawn, so a row is bold exactly when its value
    /// differs from the one recorded at opening or at the last apply.
    /// </summary>
    public void Aktualisiere(bool bOpen) {
      foreach (ListViewItem liv in listViewEinstellungen.Items) {
        if (NavigatorObjekt.PrüfeTyp(liv.Tag, typeof(Einstellung))) {
          Einstellung einstellung = liv.Tag as Einstellung;
          if (bOpen) einstellung.WertVorher = einstellung.Setting;
          bool bR = einstellung.Readonly;
          if (liv.SubItems.Count > 0) {
            liv.SubItems[0].Text = einstellung.Text;
            liv.SubItems[0].ForeColor = (bR) ? SystemColors.GrayText : SystemColors.WindowText;
          }
          if (liv.SubItems.Count > 1) {
            liv.SubItems[1].Text = (bR) ? "" : einstellung.Wert;
            liv.SubItems[1].ForeColor = liv.SubItems[0].ForeColor;
            liv.SubItems[1].BackColor = liv.SubItems[0].BackColor;
            // object.Equals compares by value and accepts nulls; for example, a recorded 5 against
            // a current 5 gives Regular, and against 7 gives Bold.
            liv.SubItems[1].Font = new Font(liv.Font, (object.Equals(einstellung.Setting, einstellung.WertVorher)) ? FontStyle.Regular : FontStyle.Bold);
          } 
          if (liv.SubItems.Count > 2) {
            liv.SubItems[2].Text = einstellung.Vorgabe;
            liv.SubItems[2].ForeColor = liv.SubItems[0].ForeColor;
            liv.SubItems[2].BackColor = liv.SubItems[0].BackColor;
          }
        }
      }
    }
    public int AnzahlEinstellungen { get { return listViewEinstellungen.Items.Count;}  }

    /// <summary>
    /// The reference values are recorded before the flags are reset and the modal dialog starts.
    /// </summary>
    public void ZeigeAn() {
      Aktualisiere(true);
      Abgebrochen = false;
      Geschlossen = false;
      bCleanup = true;
      ShowDialog();
    }

    /// <summary>
    /// Closes the dialog through the save path, exactly as the save-and-close button does.
    /// </summary>
    public void Beende() {
      this.buttonSchliessen_Click(this, new EventArgs());
    }

    /// <summary>
    /// Only rows whose value differs from the recorded one are touched. Revert writes the recorded
    /// value back without calling Setze. Commit calls Setze and then refreshes the record, so the
    /// row no longer counts as changed.
    /// </summary>
    private void Übernimm(bool bRevert) {
      foreach (ListViewItem liv in listViewEinstellungen.Items) {
        if (NavigatorObjekt.PrüfeTyp(liv.Tag, typeof(Einstellung))) {
          Einstellung einstellung = liv.Tag as Einstellung;
          if (!object.Equals(einstellung.Setting, einstellung.WertVorher)) {
            if (bRevert) einstellung.Setting = einstellung.WertVorher;
            else {
              einstellung.Setze();
              einstellung.WertVorher = einstellung.Setting;
              // Two settings also require an immediate call into the tool once they are committed.
              if (tool != null) {
                // Spezialfälle
                if (einstellung.Setzung == Oklabi_NET.eEinstellung.LOG_Protokollieren) tool.SetzeProtokoll(true);
                else if (einstellung.Setzung == Oklabi_NET.eEinstellung.GUI_FensterauswahlZeigeInfofensterFlag) tool.ZeigeInfoBox();
              }
              // The Update flag is consumed here, and all rows are redrawn without taking a new
              // record.
              if (einstellung.Update) {
                einstellung.Update = false;
                Aktualisiere(false);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Save and close: commits the changes, then closes the dialog.
    /// </summary>
    private void buttonSchliessen_Click(object sender, EventArgs e) {
      if (bCleanup) {
        bCleanup = false;
        Übernimm(false);
        Abgebrochen = true;
        this.Schließe(sender, e);
      }
    }

    /// <summary>
    /// Apply keeps the dialog open; taking a new record afterwards removes the bold marks.
    /// </summary>
    private void buttonÜbernehmen_Click(object sender, EventArgs e) {
      Übernimm(false);
      this.Aktualisiere(true);
    }

    /// <summary>
    /// Cancel writes all recorded values back before closing.
    /// </summary>
    private void buttonAbbrechen_Click(object sender, EventArgs e) {
      if (bCleanup) {
        bCleanup = false;
        Übernimm(true);
        Abgebrochen = true;
        Schließe(sender, e);
      }
    }

    /// <summary>
    /// Closing from the window frame takes the cancel path; after save or cancel, bCleanup is
    /// already false, so nothing runs twice.
    /// </summary>
    private void EinstellungenDialog_FormClosing(object sender, FormClosingEventArgs e) {
      this.buttonAbbrechen_Click(sender, new EventArgs());
    }

#endregion

    /// <summary>
    /// Handles the static event by redrawing the rows. A failure is shown as an error box and is
    /// not passed back to the sender.
    /// </summary>
    private void RegistriereÄnderung(object o, EinstellungGeändertEventArgs e) {
      try {
        Aktualisiere(false);
      }
      catch (Exception ausn) {
        // For the library's Ausnahme type, its own message text is shown; for any other exception,
        // Message is shown.
        string info = (NavigatorObjekt.PrüfeTyp(ausn, typeof(Oklabi_NET.Ausnahme)) ? ((Oklabi_NET.Ausnahme)ausn).GibMeldungstext() : ausn.Message);
        OKSTRAWerkzeug.MessageBoxShow("Fehler bei Änderung der Einstellung " + e.Setzung.Text + " Meldung lautet:\n" + info,
          "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
      }
    }

    #region Events

    /// <summary> 
    /// Zeigt Wert im Editierfeld
    /// </summary>
    private void EditiereWert(object sender, System.EventArgs e){
      // Acts only when the list has focus and exactly one row is selected.
      if (listViewEinstellungen.Focused && listViewEinstellungen.SelectedItems.Count == 1) {
        ListViewItem listViewItem = listViewEinstellungen.SelectedItems[0];
        if (listViewItem != null && NavigatorObjekt.PrüfeTyp(listViewItem.Tag, typeof(Einstellung))) {
          listViewItem.EnsureVisible();
          Einstellung setting = (Einstellung)listViewItem.Tag;
          // Any previous edit box is closed first, so only one is open at a time.
          if (editBox != null) {
            editBox.Schließe();
            editBox = null;
          }
          if (!setting.Readonly) {
            // A setting with a Werte list always gets a dropdown, whatever its Typ, and a switch
            // one with "Ja"/"Nein". Numbers, text and file settings get a text field. Any other
            // type only shows an information message, and no edit box is opened.
            switch (setting.Werte != null ? Oklabi_NET.eTyp.STYP_Liste : setting.Typ) {
              case Oklabi_NET.eTyp.BOOLEAN:
              case Oklabi_NET.eTyp.STYP_Liste: editBox = new Klappbox();
                break;
              case Oklabi_NET.eTyp.INTEGER:
              case Oklabi_NET.eTyp.FLIESSKOMMAZAHL:
              case Oklabi_NET.eTyp.Text:
              case Oklabi_NET.eTyp.DATEI: editBox = new Textfeld();
                break;
              default: Fehlermeldung.Information("Wert kann nicht editiert werden.");
                break;
            }
            if (editBox != null) {
              editBox.Knoten = null;
              editBox.Feld = listViewItem;
              // Position 1 is the current-value column.
              editBox.Position = 1;
              editBox.Objekt = null;
              editBox.Attributschema = null;
              editBox.Setting = setting;
              editBox.IstLangtext = false;
              editBox.IstSchlüssel = false;
              editBox.Öffne(!setting.Readonly);
            }
          }
        }
      }
    }

    /// <summary>
    /// Activations sent by an EditierFeld or one of its subclasses leave the box open; the field is
    /// cleared only if Schließe reports success.
    /// </summary>
    private void SchließeEditierfeld(object sender, EventArgs e) {
      if (editBox != null) {
        Type t = sender.GetType();
        if (t != typeof(EditierFeld) && !t.IsSubclassOf(typeof(EditierFeld)))
          if (editBox.Schließe()) editBox = null;
      }
    }

    /// <summary>
    /// Sets the value to its default, updates the cell and calls Setze. The broadcast then makes
    /// every subscribed dialog redraw, which marks the row bold if the default differs from the
    /// recorded value.
    /// </summary>
    private void buttonVorgabe_Click(object sender, EventArgs e) {
      if (listViewEinstellungen.SelectedItems != null && listViewEinstellungen.SelectedItems.Count > 0) {
        ListViewItem listViewItem = listViewEinstellungen.SelectedItems[0];
        if (NavigatorObjekt.PrüfeTyp(listViewItem.Tag, typeof(Einstellung))) {
          Einstellung setting = listViewItem.Tag as Einstellung;
          setting.Setting = setting.Default;
          listViewItem.SubItems[1].Text = setting.Wert;
          setting.Setze();
          SendeEinstellungEreignis(sender, setting);
        }
      }
    }

    /// <summary>
    /// The reset-to-default button is enabled only while an editable setting is selected.
    /// </summary>
    private void listViewEinstellungen_SelectedIndexChanged(object sender, EventArgs e) {
      if (listViewEinstellungen.SelectedItems != null && listViewEinstellungen.SelectedItems.Count > 0) {
        ListViewItem listViewItem = listViewEinstellungen.SelectedItems[0];
        if (NavigatorObjekt.PrüfeTyp(listViewItem.Tag, typeof(Einstellung))) {
          Einstellung setting = listViewItem.Tag as Einstellung;
          buttonVorgabe.Enabled = !setting.Readonly;
        }
        else buttonVorgabe.Enabled = false;
      }
      else buttonVorgabe.Enabled = false;
    }

    #endregion

    #region Windows Form Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private System.Windows.Forms.Panel panelEinstellungenDialog;
    private System.Windows.Forms.Panel panelOben;
    private System.Windows.Forms.Panel panelKnöpfe;
    /// <summary>
    /// Its columns are name, current value and default, matching sub-item indexes 0 to 2 used
    /// above.
    /// </summary>
    private System.Windows.Forms.ListView listViewEinstellungen;
    private System.Windows.Forms.ColumnHeader einstellungName;
    private System.Windows.Forms.ColumnHeader einstellungWert;
    private System.Windows.Forms.ColumnHeader einstellungVorgabe;
    private System.Windows.Forms.Button buttonSchliessen;
    private System.Windows.Forms.Button buttonVorgabe;
    private System.Windows.Forms.Label labelWarnung;
    private System.Windows.Forms.Label labelInfo;
    private System.Windows.Forms.Button buttonAbbrechen;
    private System.Windows.Forms.Button buttonÜbernehmen;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.panelEinstellungenDialog = new System.Windows.Forms.Panel();
      this.panelOben = new System.Windows.Forms.Panel();
      this.listViewEinstellungen = new System.Windows.Forms.ListView();
      this.einstellungName = new System.Windows.Forms.ColumnHeader();
      this.einstellungWert = new System.Windows.Forms.ColumnHeader();
      this.einstellungVorgabe = new System.Windows.Forms.ColumnHeader();
      this.panelKnöpfe = new System.Windows.Forms.Panel();
      this.buttonAbbrechen = new System.Windows.Forms.Button();
      this.buttonÜbernehmen = new System.Windows.Forms.Button();
      this.labelWarnung = new System.Windows.Forms.Label();
      this.labelInfo = new System.Windows.Forms.Label();
      this.buttonVorgabe = new System.Windows.Forms.Button();
      this.buttonSchliessen = new System.Windows.Forms.Button();
      this.panelEinstellungenDialog.SuspendLayout();
      this.panelOben.SuspendLayout();
      this.panelKnöpfe.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelEinstellungenDialog
      // 
      this.panelEinstellungenDialog.Controls.Add(this.panelOben);
      this.panelEinstellungenDialog.Controls.Add(this.panelKnöpfe);
      this.panelEinstellungenDialog.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelEinstellungenDialog.Location = new System.Drawing.Point(0, 0);
      this.panelEinstellungenDialog.Name = "panelEinstellungenDialog";
      this.panelEinstellungenDialog.Size = new System.Drawing.Size(763, 526);
      this.panelEinstellungenDialog.TabIndex = 0;
      // 
      // panelOben
      // 
      this.panelOben.Controls.Add(this.listViewEinstellungen);
      this.panelOben.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelOben.Location = new System.Drawing.Point(0, 0);
      this.panelOben.Name = "panelOben";
      this.panelOben.Size = new System.Drawing.Size(763, 466);
      this.panelOben.TabIndex = 1;
      // 
      // listViewEinstellungen
      // 
      this.listViewEinstellungen.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.einstellungName,
            this.einstellungWert,
            this.einstellungVorgabe});
      this.listViewEinstellungen.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listViewEinstellungen.FullRowSelect = true;
      this.listViewEinstellungen.GridLines = true;
      this.listViewEinstellungen.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listViewEinstellungen.Location = new System.Drawing.Point(0, 0);
      this.listViewEinstellungen.MultiSelect = false;
      this.listViewEinstellungen.Name = "listViewEinstellungen";
      this.listViewEinstellungen.ShowItemToolTips = true;
      this.listViewEinstellungen.Size = new System.Drawing.Size(763, 466);
      this.listViewEinstellungen.TabIndex = 0;
      this.listViewEinstellungen.UseCompatibleStateImageBehavior = false;
      this.listViewEinstellungen.View = System.Windows.Forms.View.Details;
      this.listViewEinstellungen.SelectedIndexChanged += new System.EventHandler(this.listViewEinstellungen_SelectedIndexChanged);
      this.listViewEinstellungen.DoubleClick += new System.EventHandler(this.EditiereWert);
      // 
      // einstellungName
      // 
      this.einstellungName.Text = "Name";
      this.einstellungName.Width = 216;
      // 
      // einstellungWert
      // 
      this.einstellungWert.Text = "aktueller Wert";
      this.einstellungWert.Width = 254;
      // 
      // einstellungVorgabe
      // 
      this.einstellungVorgabe.Text = "Standardwert (Default)";
      this.einstellungVorgabe.Width = 260;
      // 
      // panelKnöpfe
      // 
      this.panelKnöpfe.Controls.Add(this.buttonAbbrechen);
      this.panelKnöpfe.Controls.Add(this.buttonÜbernehmen);
      this.panelKnöpfe.Controls.Add(this.labelWarnung);
      this.panelKnöpfe.Controls.Add(this.labelInfo);
      this.panelKnöpfe.Controls.Add(this.buttonVorgabe);
      this.panelKnöpfe.Controls.Add(this.buttonSchliessen);
      this.panelKnöpfe.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelKnöpfe.Location = new System.Drawing.Point(0, 466);
      this.panelKnöpfe.Name = "panelKnöpfe";
      this.panelKnöpfe.Size = new System.Drawing.Size(763, 60);
      this.panelKnöpfe.TabIndex = 0;
      // 
      // buttonAbbrechen
      // 
      this.buttonAbbrechen.Location = new System.Drawing.Point(247, 22);
      this.buttonAbbrechen.Name = "buttonAbbrechen";
      this.buttonAbbrechen.Size = new System.Drawing.Size(120, 36);
      this.buttonAbbrechen.TabIndex = 8;
      this.buttonAbbrechen.Text = "Abbrechen";
      this.navigatorFormTip.SetToolTip(this.buttonAbbrechen, "Schliesst den Dialog ohne zu speichern");
      this.buttonAbbrechen.UseVisualStyleBackColor = true;
      this.buttonAbbrechen.Click += new System.EventHandler(this.buttonAbbrechen_Click);
      // 
      // buttonÜbernehmen
      // 
      this.buttonÜbernehmen.Location = new System.Drawing.Point(125, 22);
      this.buttonÜbernehmen.Name = "buttonÜbernehmen";
      this.buttonÜbernehmen.Size = new System.Drawing.Size(120, 36);
      this.buttonÜbernehmen.TabIndex = 7;
      this.buttonÜbernehmen.Text = "Übernehmen";
      this.navigatorFormTip.SetToolTip(this.buttonÜbernehmen, "Übernimmt die Änderungen");
      this.buttonÜbernehmen.UseVisualStyleBackColor = true;
      this.buttonÜbernehmen.Click += new System.EventHandler(this.buttonÜbernehmen_Click);
      // 
      // labelWarnung
      // 
      this.labelWarnung.AutoSize = true;
      this.labelWarnung.Location = new System.Drawing.Point(164, 21);
      this.labelWarnung.Name = "labelWarnung";
      this.labelWarnung.Size = new System.Drawing.Size(11, 13);
      this.labelWarnung.TabIndex = 6;
      this.labelWarnung.Text = " ";
      // 
      // labelInfo
      // 
      this.labelInfo.AutoSize = true;
      this.labelInfo.Location = new System.Drawing.Point(3, 4);
      this.labelInfo.Name = "labelInfo";
      this.labelInfo.Size = new System.Drawing.Size(601, 13);
      this.labelInfo.TabIndex = 5;
      this.labelInfo.Text = "Grau hinterlegte Einträge sind zur Laufzeit nicht änderbar. Änderungen durch Doppe" +
    "lklick in Wertspalte.";
      // 
      // buttonVorgabe
      // 
      this.buttonVorgabe.Enabled = false;
      this.buttonVorgabe.Location = new System.Drawing.Point(369, 22);
      this.buttonVorgabe.Name = "buttonVorgabe";
      this.buttonVorgabe.Size = new System.Drawing.Size(120, 36);
      this.buttonVorgabe.TabIndex = 4;
      this.buttonVorgabe.Text = "Standardwert wiederherstellen";
      this.navigatorFormTip.SetToolTip(this.buttonVorgabe, "Setzt die Einstellung auf den Standardwert zurück");
      this.buttonVorgabe.UseVisualStyleBackColor = true;
      this.buttonVorgabe.Click += new System.EventHandler(this.buttonVorgabe_Click);
      // 
      // buttonSchliessen
      // 
      this.buttonSchliessen.Location = new System.Drawing.Point(3, 22);
      this.buttonSchliessen.Name = "buttonSchliessen";
      this.buttonSchliessen.Size = new System.Drawing.Size(120, 36);
      this.buttonSchliessen.TabIndex = 3;
      this.buttonSchliessen.Text = "Speichern && Schließen";
      this.navigatorFormTip.SetToolTip(this.buttonSchliessen, "Beendet den Dialog, speichert die Änderungen");
      this.buttonSchliessen.UseVisualStyleBackColor = true;
      this.buttonSchliessen.Click += new System.EventHandler(this.buttonSchliessen_Click);
      // 
      // EinstellungenDialog
      // 
      this.ClientSize = new System.Drawing.Size(763, 526);
      this.Controls.Add(this.panelEinstellungenDialog);
      this.MinimumSize = new System.Drawing.Size(771, 415);
      this.Name = "EinstellungenDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Umgebungseinstellungen";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EinstellungenDialog_FormClosing);
      this.panelEinstellungenDialog.ResumeLayout(false);
      this.panelOben.ResumeLayout(false);
      this.panelKnöpfe.ResumeLayout(false);
      this.panelKnöpfe.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
