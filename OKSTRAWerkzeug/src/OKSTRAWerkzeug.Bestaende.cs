/*
 * Connects the main form's menu commands to the loaded road and traffic data sets. It swaps,
 * disposes and lists data sets, fills the navigator with the objects of a set, opens profiles for
 * viewing or editing, and runs the check of a set against a profile into a log file. The Bestand
 * and BestandListe setters are the only places that replace data sets: they dispose the old set,
 * show progress if no progress display is registered, and rebuild the combo box through
 * PflegeBestandliste. GibDatenbestand picks the set each action works on, falling back to a
 * standard or newly created set for the version checked in the migration menu. Long operations
 * register their cancel signal and progress watcher with Oklabi_NET.Umgebung and unregister them
 * in finally blocks.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Oklabi_NET_Forms;

namespace OKSTRAWerkzeug
{
  public partial class OKSTRAWerkzeug: NavigatorForm
  {
    /// <summary>
    /// Drops the current data set and refuses while a migration runs. Bestand = null takes the set
    /// out of bestandListe and disposes it, so the first entry left in the list, if it is a
    /// Datenquelle, becomes current again.
    /// </summary>
    private void datenbestandLeerenToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (migrierend)
      {
        MessageBoxShow("Es läuft gerade eine Migration. Bitte warten Sie auf die Fertigstellung.", "Meldung", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, DialogResult.No);
        return;
      }
      if (this.bestand1 != null)
      {
        // Closes an open navigator first so it is not left showing objects of the set that Bestand
        // = null then disposes.
        if (Navigator.IstGeöffnet)
          Navigator.SchließeNavigator(true);
        Bestand = null;
        if (bestandListe != null && bestandListe.Count > 0 && NavigatorObjekt.PrüfeTyp(bestandListe[0], typeof(Datenquelle)))
          Bestand = ((Datenquelle)bestandListe[0]).Bestand;
      }
    }
    /// <summary>
    /// Gives the version text of the current set, or "" when no set is loaded or it has no version;
    /// the Version object from GibVersion is released with Vernichte once its text has been read.
    /// </summary>
    private string BestandVersion
    { // zeigt die Version an
      get
      {
        Oklabi_NET.Version version = (bestand1 != null) ? bestand1.GibVersion() : null;
        string version_text = "";
        if (version != null)
        {
          version_text = version.GibText(true);
          version.Vernichte();
        }
        return version_text;
      }
    }
    /// <summary>
    /// The getter returns the Tag of the first checked item in the migration drop-down and, as a
    /// side effect, writes that version's text (or "") into the version text box, so every read
    /// refreshes the box.
    /// </summary>
    public Oklabi_NET.Version GewählteVersion
    { // Version, die in der Versionsauwahlliste markiert ist
      get
      {
        Oklabi_NET.Version version = null;
        foreach (ToolStripMenuItem item in migrierenToolStripMenuItem.DropDownItems)
          if (item.Checked)
          {
            version = (Oklabi_NET.Version)(item.Tag);
            break;
          }

        this.versionToolStripTextBox.Text = version != null ? version.GibText(true) : "";
        return version;
      }
      // Sets only the check marks: an item is checked when its text equals the new version's text,
      // and "?" stands for null. Independently, the item matching the loaded set's version is made
      // bold, so the chosen and the loaded version can differ and both stay visible.
      set
      { // nur in DropDown hervorheben
        string      new_version = (value == null) ? "?" : value.GibText(true);
        string just_old_version = this.BestandVersion;
        foreach (ToolStripMenuItem item in migrierenToolStripMenuItem.DropDownItems)
        {
          item.Checked = item.Text == new_version;
          item.Font = new System.Drawing.Font(item.Font, (FontStyle)(Object.Equals(just_old_version, item.Text) ? FontStyle.Bold : FontStyle.Regular));
        }
        this.versionToolStripTextBox.Text = new_version;
      }
    }
    /// <summary>
    /// Resolves the data set, building or refilling the object-type list and creating an empty set
    /// for the chosen version when none is loaded. It then lets the user pick object types and
    /// returns if they cancel. The list's filter narrows the enumerator; a null filter enumerates
    /// every object.
    /// </summary>
    private void navigierenToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Oklabi_NET.Datenbestand bestand = GibDatenbestand(true, false, true);

      if (oaliste != null)
      {
        oaliste.ZeigeAn();

        if (oaliste.Abgebrochen)
          return;
      }
      
      System.Collections.IEnumerator bestand_enumer = null;
      if (bestand != null)
      {
        // Filter für zu zeigende Objektarten ermitteln
        Oklabi_NET.Objektartfilter filter = oaliste != null ? oaliste.Filter : null;
        bestand_enumer = filter == null ? bestand.GibEnumerator() : bestand.GibEnumerator(filter);
      }
      // The total object count sizes the progress range; with no set, the navigator gets 0 and a
      // null enumerator and opens empty.
      befülleNavigator(sender, e, bestand == null ? 0 : bestand.GibAnzahl(), bestand_enumer);
    }
    /// <summary>
    /// Opens the shared navigator on the chosen profile read-only, hiding implicit attributes and
    /// showing empty relations in the tree. These display setters may already rebuild open
    /// navigators before Öffne runs.
    /// </summary>
    private void profilZeigenToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Navigator nav = Navigator.GibNavigator;
      nav.Tool = this;
      nav.ProfilEditieren = false;
      Oklabi_NET.Profil profil = GewähltesProfil;
      ZeigeImplizit = false;
      ZeigeLeereRelationenBaum = true;
      nav.Öffne(profil);
    }
    /// <summary>
    /// Like profilZeigenToolStripMenuItem_Click but in edit mode, and it also turns on empty
    /// entries in the list editor.
    /// </summary>
    private void profilEditierenToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Navigator nav = Navigator.GibNavigator;
      nav.Tool = this;
      nav.ProfilEditieren = true;
      Oklabi_NET.Profil profil = GewähltesProfil;
      ZeigeImplizit = false;
      ZeigeLeereEinträgeListe = true;
      ZeigeLeereRelationenBaum = true;
      nav.Öffne(profil);
    }
    /// <summary>
    /// Streams the objects of a data set into the shared navigator instance and then opens it.
    /// Progress and cancel handling is registered globally for the duration of the loop and always
    /// reset in finally, even when an Ausnahme ends the loop early.
    /// </summary>
    void befülleNavigator(Object sender, EventArgs e, int anzahlObjekte, System.Collections.IEnumerator bestand_enumer)
    {
      // alle Ereignisse abarbeiten
      Application.DoEvents();

      ZeigeWarteCursor(this, true); // sanduhr an

      try
      { // Navigator aufbereiten
        // Fortschrittsanzeige vorbereiten
        abbruch = false;
        buttonStop.Enabled = true;
        progressBar1.Value = 0;

        // The cancel signal is bound to buttonStop; cancel is cleared and unregistered in finally,
        // and the progress watcher is unregistered there only outside batch mode.
        cancel = new Oklabi_NET.CancelButton(buttonStop);
        Oklabi_NET.Umgebung.Registriere(cancel);
        fortschritt = new Oklabi_NET.ProgressBar(progressBar1, this.labelProgress);
        Oklabi_NET.Umgebung.Registriere(fortschritt);
        // Starts at -1 because the bar is at 0, so the first step flips the direction to +1.
        int richtung = -1;
        
        // Fortschrittsanzeige setzen
        int datei_noch_groß = anzahlObjekte;
        int art_max         = (this.oaliste != null ? this.oaliste.AnzahlObjektarten : 0);
        // With no object-type list or zero types, the divisor is 1 and the quotient becomes the
        // full object count.
        if (art_max <= 0)
          art_max = 1;
        // Range = objects per object type, rounded, at least 10 and never above the object count.
        // Example: 1000 objects over 4 types gives 250; 30 objects over 8 types gives 4 (3.75 +
        // 0.5 truncated), raised to 10; 5 objects gives min(10, 5) = 5.
        int quotient   = (int)(0.5 + (double)datei_noch_groß / (double)art_max);
        int stepLimit = quotient;

        if (stepLimit < 10)
          stepLimit = 10;

        Navigator nav = Navigator.GibNavigator;
        nav.Tool = this;
        nav.Fortschrittmaximum   = Math.Min(stepLimit, datei_noch_groß);
        nav.Fortschrittinkrement = 1;
        nav.FortschrittReset(true);
        progressBar1.Maximum = nav.Fortschrittmaximum;

        if (bestand_enumer != null)
        { // Objektbestand vorhanden

          bool neue_fokus_art = false;
          // Runs until the enumerator is exhausted or abbruch becomes true; elements that are not
          // a Fachobjekt are not shown but still advance the progress bar.
          while (!this.abbruch && bestand_enumer.MoveNext())
          {
            if (NavigatorObjekt.PrüfeTyp(bestand_enumer.Current, typeof(Oklabi_NET.Fachobjekt)))
            {
              Oklabi_NET.Fachobjekt child = (Oklabi_NET.Fachobjekt)bestand_enumer.Current;
              nav.StelleObjektDar(child, true, neue_fokus_art);
              neue_fokus_art = false;
            }

            // Makes the bar bounce between 0 and the maximum, because the object count can exceed
            // the range. With maximum 10 the values go 1 up to 10, back down to 0, then up again.
            if (progressBar1.Value >= Math.Min(stepLimit, datei_noch_groß) || progressBar1.Value == 0)
              richtung = -richtung; // Richtung wechseln
            progressBar1.Value += richtung;
            nav.Fortschritt(richtung);
          }
          nav.FortschrittReset(true);
          nav.Version = GewählteVersion;
          nav.SetzeNamen(filepart);
          nav.Öffne();
          Navigator.ErzeugeNeu();
        }
        else
        { // kein gefüllter Datenbestand gegeben
          nav.Version = GewählteVersion;
          nav.SetzeNamen(filepart);
          // Without an enumerator the navigator opens on an empty object array, so the window
          // still appears.
          nav.Öffne(new Oklabi_NET.Fachobjekt[0]);
        }	
      }
      catch (Oklabi_NET.Ausnahme ex)
      {
        ex.GibMeldungstext();
      }
      finally
      { // Fortschrittsanzeige zurücksetzen
        // Restores the cursor, stop button and status box and unregisters the cancel signal.
        // Interactively the progress watcher is told ENDE and unregistered; in batch mode only
        // BatchFortschritt is told ENDE and stays registered.
        ZeigeWarteCursor(this, false); // sanduhr weg
        buttonStop.Enabled = false;
        progressBar1.Value = 0;

        cancel = null;
        textBoxStatus.BackColor = System.Drawing.SystemColors.Control;
        textBoxStatus.Text      = "";
        Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Abbruchsignal)null);
        if (!IstBatch)
        {
          if (fortschritt != null)
          {
            fortschritt.Melde(0, Oklabi_NET.eFortTyp.ENDE);
            fortschritt = null;
            Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Fortschrittswaechter)null);
          }
        }
        else if (BatchFortschritt != null)
          BatchFortschritt.Melde(0, Oklabi_NET.eFortTyp.ENDE);
      }
    }
    /// <summary>
    /// The data-set entry offers to load a file when no objects are loaded and shows the
    /// object-type list only when data exists afterwards; the file entry goes straight to the
    /// file-open handler.
    /// </summary>
    void statistikToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (sender.Equals(fürDatenbestandToolStripMenuItem))
      {
        Oklabi_NET.Datenbestand bestand = GibDatenbestand(true, false, false);

        if (bestand == null || bestand.GibAnzahl() == 0)
        {
          if (MessageBoxShow("Es gibt keine Daten, für die eine Statistik gezeigt werden kann. Wollen Sie eine Datei laden?", "Bitte bestätigen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, DialogResult.No) == DialogResult.Yes)
          {
            ÖffneDatei_Click(sender, e);
            // Resolves again after loading so oaliste is filled from the new set; with melden set,
            // a set that is still empty gives a warning instead of a list.
            bestand = GibDatenbestand(true, true, false);
          }
        }

        if (bestand != null && bestand.GibAnzahl() != 0 && oaliste != null)
          oaliste.ZeigeAn();
      }
      else if (sender.Equals(fürDateiToolStripMenuItem))
        ÖffneDatei_Click(sender, e);
    }
    /// <summary>
    /// Runs the check without a click. It puts the profile into the menu item's Tag and optionally
    /// replaces the selected Fachbedeutungsliste, then calls the click handler. Tag, list and
    /// batchProgress are restored in finally, even when the check throws.
    /// </summary>
    public void prüfeBatch (Oklabi_NET.Profil prof, Oklabi_NET.Fachbedeutungsliste fbl, Oklabi_NET.Fortschrittswaechter fortschr)
    {
      object old_key = prüfenToolStripMenuItem.Tag;
      Oklabi_NET.Fachbedeutungsliste old_fbl = GewählteFBListe;
      try
      {
        batchProgress                = fortschr;
        prüfenToolStripMenuItem.Tag  = prof;
        if (fbl != null)
          GewählteFBListe = fbl;
        prüfenToolStripMenuItem_Click(prüfenToolStripMenuItem, new EventArgs());
      }
      finally
      {
        prüfenToolStripMenuItem.Tag = old_key;
        if (fbl != null)
          GewählteFBListe = old_fbl;
        batchProgress = null;
      }
    }
    /// <summary>
    /// Checks the whole data set against the profile held in the menu item's Tag. A null profile
    /// skips the version comparison. The set's own profile is swapped for the check and restored in
    /// finally.
    /// </summary>
    private void prüfenToolStripMenuItem_Click(object sender, EventArgs e)
    { // gesamter Datenbestand - nicht Ausschnitt - gegen Modell prüfen nachdem Datei geladen wurde
      Application.DoEvents(); // Redraw ausführen

      // Only Ctrl+Shift with no other modifier counts as exhaustive, and only exhaustive runs can
      // write the points CSV.
      bool erschöpfend = Control.ModifierKeys == (Keys.Control | Keys.Shift);
      Oklabi_NET.Profil profil = (Oklabi_NET.Profil)((ToolStripMenuItem)sender).Tag;
      Oklabi_NET.Datenbestand bestand = GibDatenbestand(false, false, false);
      if (bestand == null || bestand.GibAnzahl() == 0)
      {
        Fehlermeldung.Warnung("Es gibt keine Daten, die geprüft werden können.");
	      return;
      }
      // A version mismatch returns before the profile is swapped, so nothing needs restoring.
      if (profil != null && bestand.GibVersion().GibText(true) != profil.GibVersion().GibText(true))
      {
        Fehlermeldung.Warnung("Profil-Version ist verschieden von Datenbestand-Version. Es wird keine Prüfung durchgeführt.");
				return;
			}

      Oklabi_NET.Profil ursprungsprofil = bestand.GibProfil();
      bestand.SetzeProfil(profil);

      bool nur_schwerwiegende = ohneToolStripMenuItem.Checked;
      bool bekannte_fehler_unterdrücken = bekannteFehlerUnterdrückenToolStripMenuItem.Checked;

      KopierProtokollant kopierer = null;
      string point_datei = null;

      // Builds the log base name. In batch mode it is basename; interactively it is "datei" in the
      // folder of an existing log file, otherwise a bare relative "datei". Example: basename
      // "C:\d\netz" gives "C:\d\netz-pruefen.log" and "C:\d\netz-points.csv"; an existing log
      // "C:\logs\run.log" gives "C:\logs\datei-pruefen.log".
      string datei = null;
      if (this.basename != null && this.basename.Length > 0) // aufgrund Batch-Ausführung
        datei = this.basename;
      else
      { // aufgrund Einzel-Ausführung
        if (this.log != null)
        {
          FileInfo fi = new FileInfo(this.log.GibBeschreibung());
          if (fi.Exists)
          {
            datei = fi.Directory.FullName; // nur noch Ordner vorhanden
            if (!datei.EndsWith("\\"))
              datei += "\\";
            datei += "datei";
          }
        }

        if (datei == null) // immer noch keine Information vorhanden
          datei = "datei";
      }

      // Without both exhaustive mode and the PRUEFEN_CSV_AUSGEBEN setting, point_datei stays null
      // when passed to Pruefe.
      if (erschöpfend && Oklabi_NET.Umgebung.GibEinstellung<bool>(Oklabi_NET.eEinstellung.PRUEFEN_CSV_AUSGEBEN))
        point_datei = datei + "-points.csv";

      datei += "-pruefen.log";

      try
      {
        ZeigeWarteCursor(this, true); // sanduhr an

        // Outside batch mode the log path goes to a KopierProtokollant, which finally releases
        // with Vernichte.
        if (!IstBatch)
          kopierer = new KopierProtokollant(datei); // mit Kopierfunktion

        if (!IstBatch)
        {
          fortschritt = new Oklabi_NET.ProgressBar(progressBar1, labelProgress);
          Oklabi_NET.Umgebung.Registriere(fortschritt);
        }
        else if (BatchFortschritt != null)
          Oklabi_NET.Umgebung.Registriere(BatchFortschritt);

        // The same message goes out as TEXT and as ZWISCHENSATZ; finally clears the ZWISCHENSATZ
        // line with an empty message.
        Oklabi_NET.Umgebung.Melde(-1, "Prüfe Datenbestand " + basename + "...", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.TEXT);
        Oklabi_NET.Umgebung.Melde(-1, "Prüfe Datenbestand " + basename + "...", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
        Oklabi_NET.Umgebung.SetzeEinstellung(Oklabi_NET.eEinstellung.Prüfe_Schlüsseltabellen, SchlüsseltabellenPrüfen);
        // Pruefe gets the progress watcher of the current mode, the two menu flags and the
        // optional points file.
        OklabiPruefNET.OklabiPruef.Pruefe(bestand, GewählteFBListe,
          proto, IstBatch ? BatchFortschritt : fortschritt,
          bekannte_fehler_unterdrücken, nur_schwerwiegende, point_datei);

        // The log is offered only interactively; after an Ausnahme it is opened without asking,
        // and in batch mode ZeigeDateiAn does nothing.
        if (!IstBatch && MessageBoxShow("Die Prüfung ist abgeschlossen. Wollen Sie das Protokoll ansehen?", "Meldung", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, DialogResult.No) == DialogResult.Yes)
          ZeigeDateiAn(datei, "Datei");
      }
      catch (Oklabi_NET.Ausnahme ex)
      {
        MessageBoxShow("Prüfung wurde mit Fehler beendet:\n" + ex.GibMeldungstext(), "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
        ZeigeDateiAn(datei, "Datei");
      }
      finally
      {
        bestand.SetzeProfil(ursprungsprofil);
        ZeigeWarteCursor(this, false); // sanduhr weg

        if (!IstBatch)
        {
          if (fortschritt != null)
          {
            fortschritt.Melde(0, Oklabi_NET.eFortTyp.ENDE);
            fortschritt = null;
            Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Fortschrittswaechter)null);
          }
        }
        else if (BatchFortschritt != null)
          BatchFortschritt.Melde(0, Oklabi_NET.eFortTyp.ENDE);

        Oklabi_NET.Umgebung.Melde(-1, "", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
        if (kopierer != null)
          kopierer.Vernichte();
      }
    }
    /// <summary>
    /// The settings dialog is created on first use and reused afterwards.
    /// </summary>
    void umgebungToolStripMenuItem_Click(object sender, EventArgs e)
    { // Umgebung-Parameter
      if (this.settings == null)
        this.settings = new EinstellungenDialog(this);
      this.settings.ZeigeAn();
    }
    /// <summary>
    /// Writes the number followed by knotenCaption; the parsing handlers below strip that caption
    /// again before int.Parse.
    /// </summary>
    void ZeigeKnoten(int size)
    {
      toolStripBlockTextBox.Text = size.ToString() + " " + knotenCaption;
    }
    /// <summary>
    /// Reads the block size from the text box. A negative value is stored as -1, text that does not
    /// parse leaves blockung unchanged, and the box is always rewritten in normal form. Example:
    /// "-7" plus caption stores -1.
    /// </summary>
    void PrüfeBlockgröße(object sender, System.EventArgs e)
    {
      try
      {
        int neue_blockung = int.Parse(toolStripBlockTextBox.Text.Replace(knotenCaption, "").Trim());
        if (neue_blockung < 0)
          neue_blockung = -1;
        blockung = neue_blockung;

      }
      catch (Exception ex)
      {
        string text = ex.Message; // ignorieren
      }
      ZeigeKnoten(blockung);
    }

    /// <summary>
    /// Unlike PrüfeBlockgröße, text that does not parse resets blockung to 25, and negative numbers
    /// are kept as typed.
    /// </summary>
    void SetzeBlockgröße(object sender, System.EventArgs e)
    {
      try
      {
        blockung = int.Parse(toolStripBlockTextBox.Text.Replace(knotenCaption, "").Trim());
      }
      catch (Exception ex)
      {
        string text = ex.Message; // ignorieren
        blockung = 25;
      }
      ZeigeKnoten(blockung);
    }

    /// <summary>
    /// Same as SetzeBlockgröße: text that does not parse gives 25.
    /// </summary>
    void ÜbernimmBlockgröße(object sender, System.EventArgs e)
    {
      try
      {
        blockung = int.Parse(toolStripBlockTextBox.Text.Replace(knotenCaption, "").Trim());
      }
      catch (Exception ex)
      {
        string text = ex.Message; // ignorieren
        blockung = 25;
      }
      ZeigeKnoten(blockung);
    }
    /// <summary>
    /// Scans the whole message text on every change. The if/else chain flags only the first
    /// matching category, in the order validation, profile, loading. Flags are only ever set here,
    /// never cleared.
    /// </summary>
    private void textBoxMeldungen_TextChanged(object sender, EventArgs e)
    { // Schalter auf Fehler setzen
      if (textBoxMeldungen.Text.IndexOf("Es gab Fehler bei der Validierung") >= 0)
        this.schemaFehlerGemeldet = true;
      else 
        if (textBoxMeldungen.Text.IndexOf("Es gab Fehler beim Lesen des Profils") >= 0 ||
          textBoxMeldungen.Text.IndexOf("Es gab Fehler bei der Prüfung gegen das Profil") >= 0)
        this.profilFehlerGemeldet = true;
      else
      if (textBoxMeldungen.Text.IndexOf("Es gab Fehler beim Laden der Daten") >= 0)
        this.ladeFehlerGemeldet = true;
    }
    /// <summary>
    /// True once any of the three flags has been set by textBoxMeldungen_TextChanged.
    /// </summary>
    public bool FehlerGemeldet
    {
      get { return schemaFehlerGemeldet || profilFehlerGemeldet || ladeFehlerGemeldet; }
    }
    public bool IstProfilEditor
    { // Profileditor oder Profilanzeige im Navigator
      get { return istProfilEditor; }
    }
    /// <summary>
    /// Reads the static istBatch, so all instances see the same mode.
    /// </summary>
    public static bool IstBatch
    {
      get
      {
        return istBatch;
      }
    }
    /// <summary>
    /// Reads the SICHBAR_INFOBOX setting when called, so the panel follows a changed setting only
    /// after another call.
    /// </summary>
    public void ZeigeInfoBox()
    { // Box mit Infos oben anhaken
      this.panelInfoBoxOben.Visible = Oklabi_NET.Umgebung.GibEinstellung<bool>(Oklabi_NET.eEinstellung.SICHBAR_INFOBOX);
    }
    public EintragGewählt ProfilCallback
    { // Callbackobjekt für Wertelisten
      get { return this.profil_choice; }
      set { this.profil_choice = value; }
    }
    public bool Komprimiere
    { // Ausgabe komprimiert
      // Output counts as compressed when either XML or CTE compression is checked.
      get { return komprimierenXMLToolStripMenuItem.Checked || komprimierenCTEToolStripMenuItem.Checked; }
    }
    public bool Normiere
    {
      get { return normiertToolStripMenuItem.Checked; }
    }
    public bool Chronologisch
    {
      get { return chronologischToolStripMenuItem.Checked; }
    }
    public bool OhneSortierung
    {
      get { return ohneSortierungToolStripMenuItem.Checked; }
    }
    public bool ZeigeHerkunft
    {
      get { return herkunftAnzeigenToolStripMenuItem.Checked; }
      set
      {
        // old_value holds whether the value changes. Open navigators are rebuilt only for a real
        // change while refreshing is allowed; the same pattern applies to the display setters
        // below.
        bool old_value = !(herkunftAnzeigenToolStripMenuItem.Checked == value); // anderer Wert als bisher?
        herkunftAnzeigenToolStripMenuItem.Checked = value; // neuen Wert setzen
        if (bRefreshNavigator && old_value && Navigator.IstGeöffnet) // geänderter Wert bei geöffneten Navigatoren?
        {
          Navigator.ErzeugeNeu();
        }
      }
    }
    public bool ZeigeImplizit
    { // auch implizite Attribute/Relationen im Navigator berücksichtigen
      get { return impliziteAttributeToolStripMenuItem.Checked; }
      set
      {
        bool old_value = !(impliziteAttributeToolStripMenuItem.Checked == value); // anderer Wert als bisher?
        impliziteAttributeToolStripMenuItem.Checked = value; // neuen Wert setzen
        if (bRefreshNavigator && old_value && Navigator.IstGeöffnet) // geänderter Wert bei geöffneten Navigatoren?
        {
          Navigator.ErzeugeNeu();
        }
      }
    }
    public bool ZeigeInverse
    { // inverse Relationen im Navigator anzeigen
      get { return inverseRelationenAnzeigenToolStripMenuItem.Checked; }
      set
      {
        bool old_value = !(inverseRelationenAnzeigenToolStripMenuItem.Checked == value); // anderer Wert als bisher?
        inverseRelationenAnzeigenToolStripMenuItem.Checked = value; // neuen Wert setzen
        if (bRefreshNavigator && old_value && Navigator.IstGeöffnet) // geänderter Wert bei geöffneten Navigatoren?
        {
          Navigator.ErzeugeNeu();
        }
      }
    }
    public bool ZeigeRekursive
    { // Einstellung zum rekursiven Verfolgen von Relationen
      get { return relationenRekursivVerfolgenToolStripMenuItem.Checked; }
    }
    public bool ZeigeLeereRelationenBaum
    { // leere Relationen in Relationenbaum anzeigen
      get { return leereRelationenImBaumZeigenToolStripMenuItem.Checked; }
      set
      {
        bool old_value = !(leereRelationenImBaumZeigenToolStripMenuItem.Checked == value); // anderer Wert als bisher?
        leereRelationenImBaumZeigenToolStripMenuItem.Checked = value; // neuen Wert setzen
        if (bRefreshNavigator && old_value && Navigator.IstGeöffnet) // geänderter Wert bei geöffneten Navigatoren?
        {
          Navigator.ErzeugeNeu();
        }
      }
    }
    public bool ZeigeLeereEinträgeListe
    { // leere Relationen, Attribute im Listeneditor anzeigen
      get { return leereRelationenInListeZeigenToolStripMenuItem.Checked; }
      set
      {
        bool old_value = !(leereRelationenInListeZeigenToolStripMenuItem.Checked == value); // anderer Wert als bisher?
        leereRelationenInListeZeigenToolStripMenuItem.Checked = value; // neuen Wert setzen
        if (bRefreshNavigator && old_value && Navigator.IstGeöffnet) // geänderter Wert bei geöffneten Navigatoren?
        {
          Navigator.ErzeugeNeu();
        }
      }
    }
    /// <summary>
    /// Write-only: true suppresses navigator rebuilds in the display setters until it is set back
    /// to false, and changes made meanwhile do not trigger a later rebuild.
    /// </summary>
    public bool UnterdrückeNeuaufbau
    { // globales Navigator-Pflegen ggf. deaktivieren, um schnell mehrfache Änderungen vorzunehmen
      set
      {
        bRefreshNavigator = !value;
      }
    }
    public bool ZeigeFehler
    {
      get { return fehlerMarkierenToolStripMenuItem.Checked; }
    }
    public bool UnterdrückeBekannteFehler
    {
      get { return bekannteFehlerUnterdrückenToolStripMenuItem.Checked; }
    }
    public bool FBVersionAusDatei
    {
      get { return fBAusDateiToolStripMenuItem.Checked; }
    }
    public bool SchlüsseltabellenPrüfen
    {
      get{ return schlüsseltabellenPrüfenToolStripMenuItem.Checked; }
    }
    /// <summary>
    /// Replacing the foreign data set with a different object, including null, disposes the old one
    /// first. Assigning the same object keeps it, and disposal errors are swallowed, so the field
    /// is always assigned.
    /// </summary>
    public Oklabi_NET.Fremddatenbestand Fremdbestand
    {
      get { return fremdbestand; }
      set
      {
        if (fremdbestand != null && !this.fremdbestand.Equals(value))
        {
          try
          { // Datenbestand löschen
            Oklabi_NET.Umgebung.Melde(-1, "Bereinige Fremddatenbestand mit " + fremdbestand.GibAnzahl().ToString() + " Objekten...", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
            fremdbestand.Vernichte();
            Oklabi_NET.Umgebung.Melde(-1, "", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
          }
          catch (Exception ex)
          {
            string text = ex.Message; // ignorieren
          }
        }
        fremdbestand = value;
      }
    }
    /// <summary>
    /// Replacing the current set removes the old one from bestandListe and disposes it. Then it
    /// updates textBoxBestand with version and object count and rebuilds the combo box.
    /// </summary>
    public Oklabi_NET.Datenbestand Bestand
    { // Datenbestand neu belegen beim Initialisieren oder Laden
      get { return this.bestand1; }
      set
      {
        if (bestand1 != null && !bestand1.Equals(value))
        {
          bool localwaitcursor = false;
          try
          { // Datenbestand löschen
            Oklabi_NET.Umgebung.Melde(-1, "Bereinige Datenbestand mit " + bestand1.GibAnzahl().ToString() + " Objekten...", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
            // A progress display is created only when none exists; localwaitcursor marks it as
            // owned here, so only that one is unregistered, while an existing watcher just
            // receives ENDE.
            if (!IstBatch && fortschritt == null) // noch keine Fortschrittsanzeige vorhanden?
            {
              localwaitcursor = true;
              fortschritt     = new Oklabi_NET.ProgressBar(progressBar1, this.labelProgress);
              Oklabi_NET.Umgebung.Registriere(fortschritt);
            }
            Datenquelle.Remove(this.bestandListe, bestand1);
            // Interactively, after the form has closed, the set is only removed from the list, not
            // disposed.
            if (!this.Geschlossen || IstBatch)
              bestand1.Vernichte();
          }
          catch (Exception ex)
          {
            string text = ex.Message; // ignorieren
          }
          finally
          {
            if (!IstBatch)
            {
              if (fortschritt != null)
              {
                fortschritt.Melde(0, Oklabi_NET.eFortTyp.ENDE);
                if (localwaitcursor)
                {
                  fortschritt = null;
                  Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Fortschrittswaechter)null);
                }
              }
            }
            else if (BatchFortschritt != null)
              BatchFortschritt.Melde(0, Oklabi_NET.eFortTyp.ENDE);

            Oklabi_NET.Umgebung.Melde(-1, "", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
          }
        }
        bestand1 = value;
        if (bestand1 != null)
        {
          this.textBoxBestand.Text = "Version: " + BestandVersion + ", " + bestand1.GibAnzahl().ToString() + " Objekte";
          comboBoxBestände.Items.Add(this.textBoxBestand.Text);
        }
        else
          this.textBoxBestand.Text = "keine Daten geladen";
        PflegeBestandliste();
      }
    }
    /// <summary>
    /// Replacing the list disposes every set in the old list. The current set goes through Bestand
    /// = null so its list removal and display handling also run. Errors are swallowed.
    /// </summary>
    public System.Collections.ArrayList BestandListe
    {
      get { return bestandListe; }
      set
      {
        if (bestandListe != null && !bestandListe.Equals(value))
        {
          try
          {
            foreach (Object obj in bestandListe.ToArray())
            {
              Oklabi_NET.Datenbestand best = null;
              if (NavigatorObjekt.PrüfeTyp(obj, typeof(Datenquelle)))
                best = ((Datenquelle)obj).Bestand;
              else if (NavigatorObjekt.PrüfeTyp(obj, typeof(Oklabi_NET.Datenbestand)))
                best = (Oklabi_NET.Datenbestand)obj;
              if (best != null)
              {
                if (Object.ReferenceEquals(bestand1, best))
                  Bestand = null;
                else
                {
                  // Datenbestand löschen
                  Oklabi_NET.Umgebung.Melde(-1, "Bereinige Datenbestand mit " + best.GibAnzahl().ToString() + " Objekten...", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
                  best.Vernichte();
                  Oklabi_NET.Umgebung.Melde(-1, "", Oklabi_NET.eMeldTyp.SEKUNDAER, Oklabi_NET.eProtokollTyp.ZWISCHENSATZ);
                }
              }
            }
          }
          catch (Exception ex)
          {
            string text = ex.Message; // ignorieren
          }
        }
        bestandListe = null;
        // Builds the new list. Datenquelle entries are kept, bare Datenbestand objects are wrapped
        // with the current filepart and basename, and other objects are dropped. The first kept
        // entry becomes Bestand. An empty list leaves Bestand as the disposal above left it.
        if (value != null)
        {
          ArrayList newBestandListe = new ArrayList();
          foreach (Object obj in value)
          {
            if (NavigatorObjekt.PrüfeTyp(obj, typeof(Datenquelle)))
            {
              newBestandListe.Add(obj);
              if (newBestandListe.Count == 1) // erste in Liste wird aktuell angezeigt
                Bestand = ((Datenquelle)obj).Bestand;
            }
            else if (NavigatorObjekt.PrüfeTyp(obj, typeof(Oklabi_NET.Datenbestand)))
            { // Datenbestand wird als Datenquelle in Liste aufgenommen
              newBestandListe.Add(new Datenquelle((Oklabi_NET.Datenbestand)obj, filepart, basename));
              if (newBestandListe.Count == 1) // erste in Liste wird aktuell angezeigt
                Bestand = (Oklabi_NET.Datenbestand)obj;
            }
          }
          bestandListe = newBestandListe;
        }
        PflegeBestandliste();
      }
    }
    /// <summary>
    /// Rebuilds the combo box and marks the current set with "--&gt; ". With bestandFirst, the
    /// current set is shown first and moved to index 0 of bestandListe, or wrapped and inserted
    /// there when absent. Otherwise the list order is kept and a current set missing from the list
    /// is shown first.
    /// </summary>
    void PflegeBestandliste()
    {
      string hervorhebung = "--> ";
      comboBoxBestände.Items.Clear();
      if (bestand1 != null)
      {
        int bestands_nr     = Datenquelle.IndexOf(this.bestandListe, bestand1);
        // Label: the Datenquelle's Beschriftung when the set is in the list, otherwise version
        // text and object count.
        string bestand_text = bestands_nr < 0 ? "Version: " + bestand1.GibVersion().GibText(true) + ", " + bestand1.GibAnzahl().ToString() + " Objekte" : ((Datenquelle)this.bestandListe[bestands_nr]).Beschriftung;
        if (bestandFirst || bestandListe == null || !Datenquelle.Contains(this.bestandListe, bestand1))
          comboBoxBestände.Items.Add(hervorhebung + bestand_text);
      }
      if (this.bestandListe != null)
      {
        foreach (Object obj in this.bestandListe)
        {
          if (NavigatorObjekt.PrüfeTyp(obj, typeof(Datenquelle)))
          {
            bool hervorgehobener_bestand = Object.Equals(((Datenquelle)obj).Bestand, bestand1);
            if (!bestandFirst || !hervorgehobener_bestand)
            {
              string bestand_text = (hervorgehobener_bestand ? hervorhebung : "") + ((Datenquelle)obj).Beschriftung;
              comboBoxBestände.Items.Add(bestand_text);
            }
          }
        }
        if (bestandFirst && bestand1 != null)
          if (Datenquelle.Contains(bestandListe, bestand1))
          {
            int bestand_index = Datenquelle.IndexOf(this.bestandListe, bestand1);
            if (bestand_index != 0)
            {
              Datenquelle obj = (Datenquelle)this.bestandListe[bestand_index];
              bestandListe.Remove(obj);
              bestandListe.Insert(0, obj);
            }
          }
          else
            bestandListe.Insert(0, new Datenquelle(bestand1, filepart, basename));
      }
      else if (bestand1 != null) // neuer Bestand
      {
        // A current set with no list starts a new one-entry list, after the combo box already
        // shows it.
        bestandListe = new ArrayList();
        bestandListe.Add(new Datenquelle(bestand1, filepart, basename));
      }
    }
    public string XMLReferenzenMelden
    {
      get
      {
        // "immer" wins when its item is checked, "nicht" applies only when nichtMelden is checked,
        // and "mandatorisch" otherwise.
        return immerMeldenToolStripMenuItem.Checked ? "immer" : !nichtMeldenToolStripMenuItem.Checked ? "mandatorisch" : "nicht";
      }
    }
    public int Blockungsfaktor
    {
      get { return blockung; }
    }
    public System.Collections.SortedList Versionen
    {
      get { return listeVersionen; }
    }
    /// <summary>
    /// filepart is the name without its folder. The suffix is matched against the lower-cased name,
    /// so it must be given in lower case, but is cut from the original name. Example:
    /// "C:\D\Netz.XML" with ".xml" gives basename "C:\D\Netz" and datei "C:\D\Netz.xml". If
    /// FileInfo throws, filepart and basename become "" and datei becomes the name.
    /// </summary>
    public void SetzeInfo(string name, string suffix)
    { // Ermittle Dateiname, Basename nach Suffix aus übergebenem Namen
      try
      {
        FileInfo fi = new FileInfo(name);
        filepart    = fi.Name;
        basename    = name.ToLower().EndsWith(suffix) ? name.Substring(0, name.Length - suffix.Length) : name;
        datei       = basename + ".xml";
      }
      catch (Exception ex)
      {
        string text = ex.Message; // ignorieren
        filepart = ""; basename = ""; datei = name;
      }
    }
    private string WähleDateiAus(string filter)
    {
      return WähleDateiAus("", filter, null, false);
    }
    /// <summary>
    /// In batch mode it returns null without a dialog; cancelling also returns null. The filter
    /// always gains an all-files entry, e.g. "XML (*.xml)|*.xml" becomes "XML (*.xml)|*.xml|Alle
    /// Dateien (*.*)|*.*". Open mode accepts names that do not exist, and save mode does not ask
    /// before overwriting.
    /// </summary>
    public string WähleDateiAus(string headline, string filter, string vorgabe, bool save)
    { // Dateidialog im Laden- oder Speichern-Modus anzeigen
      if (!IstBatch)
      {
        FileDialog dlg = null;
        if (save)
          dlg = new SaveFileDialog();
        else
          dlg = new OpenFileDialog();
        dlg.AddExtension   = true;
        dlg.CheckFileExists = false;
        dlg.CheckPathExists = true;
        if (!save)
          ((OpenFileDialog)dlg).Multiselect = false;
        dlg.Title = (!save ? "Dateiauswahl" : "Speichern unter") + headline;
        dlg.Filter = filter + (filter.Length > 0 ? "|" : "") + "Alle Dateien (*.*)|*.*";
        dlg.FilterIndex = 0;
        dlg.RestoreDirectory = true;
        dlg.ValidateNames    = true;      
        if (save)
        {
          (dlg as SaveFileDialog).OverwritePrompt = false;
        }
        if (vorgabe != null)
          dlg.FileName = vorgabe;

        string auswahl = null;
        if (dlg.ShowDialog(this) == DialogResult.OK)
          auswahl = dlg.FileName;
        return auswahl;
      }

      return null;
    }
    /// <summary>
    /// what picks the viewer. "URL" and "URL-IE" skip the existence check, "URL-IE" opens in
    /// msedge, and "TEXT" uses notepad. "Werkzeug" and "Profileditor" start the file as a program
    /// with arguments such as: Profileditor depending -profildatei "p.xml" -profilname "P".
    /// Everything else goes through the shell (on Linux: xdg-open). Slashes become the system's path
    /// separator, and any exception turns into a warning.
    /// </summary>
    public void ZeigeDateiAn(string filename, string what)
    { // bei Batch keine Ausgabe über anzuzeigende Dateien
      if (!IstBatch)
      {
        if (what.Equals("URL") || what.Equals("URL-IE") || File.Exists(filename))
        {
          bool bGeöffnet = false;
          try
          {
            filename = Path.DirectorySeparatorChar == '\\' ? filename.Replace("/", "\\") : filename.Replace("\\", "/");
            if (what.Equals("URL-IE"))
              Process.Start("msedge", filename);
            else
              if (what.Equals("TEXT"))
                Process.Start("notepad", filename);
              else if (what.Equals("Werkzeug") || what.Equals("Profileditor"))
              {
                // aktuelles Profil in EXE mitnehmen
                string args = what + " depending";
                Oklabi_NET.Profil prof = this.GewähltesProfil;
                if (prof != null)
                  args += " -profildatei \"" + prof.GibDateiname() + "\" -profilname \"" + prof.GibName() + "\"";
                Process.Start(filename, args);
              }
              else if (Path.DirectorySeparatorChar == '/') // Mono's shell execute does not reach the desktop's opener
                Process.Start("xdg-open", "\"" + filename + "\"");
              else
                new Process { StartInfo = { FileName = filename, UseShellExecute = true } }.Start();
            bGeöffnet = true;
          }
          catch
          {
          }
          if (!bGeöffnet) 
            Fehlermeldung.Warnung("Bei dem Versuch, die Ressource vom Typ \"" + what + "\" am Ort " + filename + " anzuzeigen, ist ein Fehler aufgetreten.");
        }
        else
          Fehlermeldung.Warnung("Die Ressource vom Typ \"" + what + "\" am Ort " + filename + " existiert nicht.");
      }
    }
    /// <summary>
    /// Resolves the set without building the object-type list and without creating a new set.
    /// </summary>
    private Oklabi_NET.Profil GibBestandProfil()
    { // Profil aus dem GewählterBestand holen
      return GibDatenbestand(false, false, false).GibProfil();
    }
    /// <summary>
    /// Picks the set to work on. A loaded set always wins and supplies the version. Otherwise, with
    /// a chosen version, it takes the standard set, or with anlegen creates one and makes it
    /// current through Bestand. With neither, the result is null.
    /// </summary>
    private Oklabi_NET.Datenbestand GibDatenbestand(bool liste, bool melden, bool anlegen)
    {
      Oklabi_NET.Datenbestand bestand = null;

      Oklabi_NET.Version version = GewählteVersion;
      bool neu = false;

      if (bestand1 == null)
      { // Standardbestand nehmen oder neuen Bestand anlegen
        if (version != null)
          if (!anlegen) // nur bei Bedarf
            bestand = Oklabi_NET.Datenbestand.GibStandardbestand(version);
          else
          {
            Bestand = Oklabi_NET.Datenbestand.Erzeuge(version);
            bestand = Bestand;
            neu     = true;
          }
      }
      else
      {  // bestand1 gesetzt
        bestand = bestand1;
        version = bestand.GibVersion();
      }
      // liste refills or creates oaliste from the set; a freshly created set gets no list, and
      // with melden an empty or missing set gives a warning instead.
      if (liste)
      {
        if (melden && (bestand == null || bestand.GibAnzahl() == 0))
          Fehlermeldung.Warnung("Es gibt keine Daten, für die eine Übersicht gezeigt werden kann.");
        else
          if (!neu) // neu angelegter Bestand braucht keine Liste
          {
          if (this.oaliste == null)
            this.oaliste = new Objektartliste(bestand); // Datenbestand wird vorausgesetzt
          else
            this.oaliste.Fülle(bestand);
          }
      }
      return bestand;
    }
    /// <summary>
    /// Exposes the form's progress bar to other code.
    /// </summary>
    public System.Windows.Forms.ProgressBar Fortschritt
    {
      get { return this.progressBar1; }
    }
  }
}
