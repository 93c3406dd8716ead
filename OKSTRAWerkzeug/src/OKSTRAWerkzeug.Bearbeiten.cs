/*
 * Main window logic of the checking tool, built on NavigatorForm. The chosen catalogue of
 * technical meanings lives in a two-level menu of regions and their versions. A catalogue is
 * loaded on first use and cached in the menu item's Tag. Add-in calls, migration and SVG output
 * all work on the shared fields bestand1 and bestand2 and on the list bestandListe of Datenquelle
 * entries. Each of them registers a progress display and a cancel button with Umgebung before the
 * work and unregisters them afterwards. Several groups of check items act as option groups, which
 * their click handlers enforce by hand.
 */
using OKSTRAPlugin;
using Oklabi_NET;
using OklabiPruefNET;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace OKSTRAWerkzeug
{
    /// <summary>
    /// Einstiegsklasse für das Prüfwerkzeug.
    /// </summary>
    public partial class OKSTRAWerkzeug : NavigatorForm
    {
        /// <summary>
        /// Die vom Nutzer auszuwählende Fachbedeutungsliste.
        /// </summary>
		public Fachbedeutungsliste GewählteFBListe
		{
			// Walks every region submenu and returns the first checked entry whose Tag holds
			// either an unloaded FblVersion or an already loaded Fachbedeutungsliste.
			get 
			{ 
                // The outer level has one item per region; the inner level holds the versions
                // offered for that region.
                foreach (var bundesItem in fachbedeutungenToolStripMenuItem.DropDownItems)
                {
                    foreach (System.Windows.Forms.ToolStripMenuItem fblItem in ((System.Windows.Forms.ToolStripMenuItem)bundesItem).DropDownItems)
                    {
                        if(fblItem.Tag != null)
                        { 
                            // Only entries tagged with a version or a loaded list count; other
                            // tagged items are skipped even when checked.
                            if (fblItem.Tag is Oklabi_NET.FblVersion || fblItem.Tag is Oklabi_NET.Fachbedeutungsliste)
                            {
                                if (fblItem.Checked)
                                {
                                    // Lazy load: the first read of a checked but unloaded entry
                                    // creates the list from its version and stores it back in Tag,
                                    // so later reads return that same object without loading
                                    // again.
                                    if (fblItem.Tag is Oklabi_NET.FblVersion)
                                        fblItem.Tag = Oklabi_NET.Fachbedeutungsliste.Erzeuge(fblItem.Tag as Oklabi_NET.FblVersion);
                                    return fblItem.Tag as Oklabi_NET.Fachbedeutungsliste;
                                }
                            }
                        }
                    }
                }
                // With no checked entry in any region submenu no catalogue is chosen, and callers
                // get null.
                return null; 
            }
            set
            {
                // The version object is fetched only to read its text and region, and Vernichte is
                // called on it right away, so the matching below compares the read strings.
                Oklabi_NET.FblVersion fblVersion = value.GibFblVersion();
                string      Version = fblVersion.GibText();
                string      Bundesland = fblVersion.GibBundesland();
                fblVersion.Vernichte();
                // zuerst die anderen Bundesländer ausschalten
                foreach (var bundesItem in fachbedeutungenToolStripMenuItem.DropDownItems)
                {
                    // Records whether this region submenu got a checked entry, which decides
                    // whether its header is drawn bold after the inner loop.
                    bool bChecked = false;
                    foreach (var fblItem in ((System.Windows.Forms.ToolStripMenuItem)bundesItem).DropDownItems)
                    {
                        Oklabi_NET.FblVersion item_fblVersion = null;
                        bool bDelete = false;
                        // An entry tagged with a loaded list yields a version object made just for
                        // this comparison, so it is flagged for Vernichte at the end of the
                        // iteration. An entry tagged with an FblVersion is compared directly and
                        // kept, because the menu still holds it.
                        if (fblItem is System.Windows.Forms.ToolStripMenuItem
                        && (fblItem as System.Windows.Forms.ToolStripMenuItem).Tag is Oklabi_NET.Fachbedeutungsliste)
                        {
                            item_fblVersion = ((fblItem as System.Windows.Forms.ToolStripMenuItem).Tag as Oklabi_NET.Fachbedeutungsliste).GibFblVersion();
                            bDelete = true;
                        }
                        else if (fblItem is System.Windows.Forms.ToolStripMenuItem
                        && (fblItem as System.Windows.Forms.ToolStripMenuItem).Tag is Oklabi_NET.FblVersion)
                        {
                            item_fblVersion = (fblItem as System.Windows.Forms.ToolStripMenuItem).Tag as Oklabi_NET.FblVersion;
                        }
                        // Match rule: same version text, and either a major version above 1 or the
                        // same region. Example: choosing a list of major version 2 checks the
                        // entry with that text in every region submenu, while major version 1
                        // checks it only in the submenu of the matching region.
                        if (item_fblVersion != null
                        && item_fblVersion.GibText().Equals(Version)
                        && (item_fblVersion.GibHauptversion() > 1 || item_fblVersion.GibBundesland() == Bundesland))
                        {
                            (fblItem as System.Windows.Forms.ToolStripMenuItem).Checked = true;
                            bChecked = true;
                        }
                        else
                        {
                            (fblItem as System.Windows.Forms.ToolStripMenuItem).Checked = false;
                        }
                        (fblItem as System.Windows.Forms.ToolStripMenuItem).Font = new Font((bundesItem as System.Windows.Forms.ToolStripMenuItem).Font, FontStyle.Regular);
                        // Only the temporary version taken from a loaded list gets Vernichte; a
                        // version held in Tag stays for a later lazy load.
                        if (bDelete && item_fblVersion != null)
                            item_fblVersion.Vernichte();
                    }
                    (bundesItem as System.Windows.Forms.ToolStripMenuItem).Font = new Font((bundesItem as System.Windows.Forms.ToolStripMenuItem).Font, (bChecked ? FontStyle.Bold : FontStyle.Regular));
                }
            }
        }

        /// <summary>
        /// Gibt den Namen einer Fachbedeutungsliste formatiert zurück.
        /// </summary>
        /// <param name="fbl">Die Fachbedeutungsliste.</param>
        /// <returns>Der formatierte Name als Zeichenkette.</returns>
		private string GibFBListeCaption(Oklabi_NET.Fachbedeutungsliste fbl)
		{
			// A null list gives a fixed placeholder text instead of a version label.
			if (fbl == null)
				return "keine Auswahl getroffen";

            Oklabi_NET.FblVersion fblVersion = fbl.GibFblVersion();
            // Example: major 3, minor 1 and region "alle" give "Version 3.1 alle Bundesländer". An
            // empty region gives just "Version 3.1". Any other region is appended as it stands.
            string hl = "Version " + fblVersion.GibHauptversion().ToString() + "." + fblVersion.GibUnterversion().ToString();
            string bl = fblVersion.GibBundesland();
            // Vernichte is called once the three values are read; the caption uses only the read
            // values.
            fblVersion.Vernichte();
            if(bl.Length > 0)
			{
                hl += " " + bl;
                // Only the value "alle" is followed by the plural word, which makes a readable
                // label.
                if(bl == "alle")
                    hl += " Bundesländer";
			}
			return hl;
		}

        /// <summary>
        /// Eventhandler für den Klick auf einen FBL-Eintrag (für Menü und DropDown-Liste).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void WähleFBL(object sender, System.EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem item = null;
            if (sender is System.Windows.Forms.ToolStripMenuItem)
            {
                item = sender as System.Windows.Forms.ToolStripMenuItem;
                // Loading happens only on the first click of an entry. After success the Tag holds
                // the loaded list, and later clicks go straight to selection.
                if (item.Tag != null && item.Tag is Oklabi_NET.FblVersion)
                {
                    Oklabi_NET.FblVersion fblVersion = item.Tag as Oklabi_NET.FblVersion;
                    try
                    {
                        // Shows a progress message while loading; the finally block clears it
                        // whether loading succeeds or fails.
                        Umgebung.Melde(-1, "Lade Fachbedeutungsliste... " + fblVersion.GibText(),
                                            eMeldTyp.Information, eProtokollTyp.FORTSCHRITT);
                        // Replaces the version in Tag with the loaded list, which is the same
                        // cache the GewählteFBListe getter uses.
                        item.Tag = Fachbedeutungsliste.Erzeuge(fblVersion);
                    }
                    catch (Exception ex)
                    {
                        // Library exceptions of type Ausnahme carry their own message text; any
                        // other exception falls back to Message. On failure the Tag keeps the
                        // FblVersion, so a later click tries loading again.
                        string txt = NavigatorObjekt.PrüfeTyp(ex, typeof(Oklabi_NET.Ausnahme)) ? (ex as Oklabi_NET.Ausnahme).GibMeldungstext() : ex.Message;
                        Fehlermeldung.Warnung("Fehler beim Lesen der Fachbedeutungsliste " + fblVersion.GibText()
                        + ", Meldung: " + txt);
                    }
                    finally
                    {
                        Umgebung.Melde(-1, "",
                                        eMeldTyp.Information, eProtokollTyp.FORTSCHRITT);
                    }
                }
                // The choice goes through the GewählteFBListe setter, which sets the check marks
                // and the bold region headers across all submenus.
                if (item.Tag is Oklabi_NET.Fachbedeutungsliste)
                    this.GewählteFBListe = (Oklabi_NET.Fachbedeutungsliste)item.Tag;
            }
        }

        /// <summary>
        /// Eventhandler für den ohne Fachbedeutungsliste-Eintrag (für Menü und DropDown-Liste).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void OhneFBListe_Click(object sender, System.EventArgs e)
        {
            (sender as System.Windows.Forms.ToolStripMenuItem).Checked = !(sender as System.Windows.Forms.ToolStripMenuItem).Checked;
        }

        /// <summary>
        /// Eventhandler für den Fachbedeutungsliste-Fehler-unterdrücken-Eintrag (Pseudomenüeintrag).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void FbFehlerUnterdrücken_Click(object sender, System.EventArgs e)
        {
            // Plain toggle; the check mark itself is the stored option value.
            bekannteFehlerUnterdrückenToolStripMenuItem.Checked = !bekannteFehlerUnterdrückenToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Eventhandler für den Auswahl-FBVersion-aus-Datei-Eintrag (Pseudomenüeintrag).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void FBVersionAusDatei_Click(object sender, System.EventArgs e)
        {
            // Plain toggle; the check mark is the option value.
            fBAusDateiToolStripMenuItem.Checked = !fBAusDateiToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Eventhandler für den Eintrag Modus mehrerer Datenbestände umschalten.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void mehrereDatenbeständeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Toggling fires CheckedChanged, which shows or hides the dataset combo box.
            mehrereDatenbeständeToolStripMenuItem.Checked = !mehrereDatenbeständeToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Eventhandler für die Änderung des Datenbestands Mehrfachbereich.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void mehrereDatenbeständeToolStripMenuItem_CheckedChanged(object sender, System.EventArgs e)
        {
            // The combo box for switching datasets is visible only in multi-dataset mode.
            comboBoxBestände.Visible = mehrereDatenbeständeToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Ist gesetzt, wenn der Datenbestands-Mehrfachbereich aktiviert ist.
        /// Ist der Bereich nicht aktiviert, so wird der letzte Datenbestand überschrieben und nicht der erste.
        /// </summary>
        public bool MultiBestand
        {
            get
            {
                // MultiBestand wraps the menu check mark, so setting it from code also changes the
                // combo box visibility through CheckedChanged.
                return mehrereDatenbeständeToolStripMenuItem.Checked;
            }
            set
            {
                mehrereDatenbeständeToolStripMenuItem.Checked = value;
            }
        }

        /// <summary>
        /// Eventhandler für die Änderung des Datenbestands im Mehrfachbereich.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void comboBoxBestände_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Re-entrancy guard: switching the dataset and the DoEvents call below can raise this
            // handler again, and while the flag is set such nested calls return at once.
            if (bMovingDomain)
                return;
            bMovingDomain = true;
            int index = comboBoxBestände.SelectedIndex;
            // The index is checked against the list length, so a combo box entry with no matching
            // list entry is ignored.
            if (bestandListe != null && bestandListe.Count > index)
            {
                Datenquelle item = (Datenquelle)bestandListe[index];
                Oklabi_NET.Datenbestand selBestand = item.Bestand;
                // Reference comparison: nothing happens when the chosen entry already is the
                // active dataset.
                if ((object)selBestand != (object)bestand1)
                {
                    // Aus der Navigation gewählter Datenbestand (bestand1 = null), bestand1 passt nicht mehr
                    if (bestandFirst)
                    {
                        // When bestandFirst is set, the chosen entry moves to the front of the
                        // list. Example: list [A, B, C] and index 2 give [C, A, B].
                        bestandListe.RemoveAt(index);
                        bestandListe.Insert(0, item);
                    }
                    // bestand1 is cleared before the Bestand property is assigned, so bestand1 no
                    // longer holds the old dataset when the property takes the new one.
                    bestand1 = null;
                    Bestand = selBestand;
                }
            }
            // Lets pending UI events run while the guard is still set, so selection changes they
            // cause are ignored here.
            System.Windows.Forms.Application.DoEvents();
            bMovingDomain = false;
        }

        // Jetzt beginnen die Plugin-Aufrufe

        /// <summary>
        /// Eventhandler für die Plugin-Menüaufrufe.
        /// Es werden dabei alle Parameter an das Plugin übergeben und dessen Ergebnis anschließend ausgewertet.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void WählePlugin(object sender, System.EventArgs e)
        {   // Plugin aufrufen
            // Plugin menu entries carry their PluginDescription in Tag; other senders and untagged
            // items are ignored.
            System.Windows.Forms.ToolStripMenuItem selected = sender as System.Windows.Forms.ToolStripMenuItem;
            if (selected == null)
                return;
            PluginDescription item = (PluginDescription)selected.Tag;
            if (item == null)
                return;
            // alle Parameter an das Plugin übergeben
            Oklabi_NET.Datenbestand bestand = this.bestand1;
            // The local bestand may be replaced below by a default dataset, while the field
            // bestand1 stays as it is. Parameter slots are: 0 the search pattern text, 1 and 2 the
            // two dataset fields, 3 the profile, 4 this form, 5 the base name or an empty string.
            Oklabi_NET.Profil profil = this.GewähltesProfil;
            // 0 Suchmuster/Dateiname, 1 DB1, 2 DB2, 3 Profil, 4 Frm.Hauptfenster, 5 Dateiname
            item.Objekt.Parameter = new object[]  { this.patternToolStripTextBox.Text, this.bestand1, this.bestand2, profil, this, basename != null && basename.Length > 0 ? basename : ""};
            // Batch runs pass BatchFortschritt to the plugin instead, so the on-screen bar is set
            // up only in interactive mode.
            if (!IstBatch)
            {   // Fortschrittsbalken einstellen
                this.fortschritt = new Oklabi_NET.ProgressBar(this.progressBar1, this.labelProgress);
                // The bar runs from 0 to 100, matching the percent report that resets it to 0 in
                // the finally block.
                this.fortschritt.m_Progress.Minimum = 0;    // von 0 bis 100 %
                this.fortschritt.m_Progress.Maximum = 100;
                Oklabi_NET.Umgebung.Registriere(this.fortschritt);
            }
            // Abbruch-Button einstellen
            buttonStop.Enabled = true;
            // A cancel button is created for every run, batch or not, and registered with Umgebung
            // so the running work can see a stop request. The finally block unregisters it.
            cancel = new Oklabi_NET.CancelButton(this.buttonStop);
            Oklabi_NET.Umgebung.Registriere(this.cancel);
            try
            {   // wenn kein Datenbestand eingelesen ist, dann standardmäßig einen leeren
                // Datenbestand mit der zum Profil passenden Version erzeugen
                if (bestand == null && profil != null)
                {
                    // With no dataset loaded but a profile chosen, an empty standard dataset of
                    // the profile's version is used and written into Parameter slot 1, so the
                    // plugin sees it there too. With neither, the plugin gets null.
                    bestand = Oklabi_NET.Datenbestand.GibStandardbestand(profil.GibVersion());
                    item.Objekt.Parameter[1] = bestand;
                }
                // The menu text is passed as the command name; the returned list holds the files
                // handed to the navigator display below.
                System.Collections.ArrayList dateien = item.Objekt.FuehreAus(bestand, new string[] { selected.Text }, IstBatch ? BatchFortschritt : this.fortschritt, this.cancel);
                // das Ergebnis, soweit vorhanden, auswerten
                // Den Datenbestand in den Hauptfenster-Kontext mitnehmen
                if (item.Objekt.Ergebnis != null && item.Objekt.Ergebnis.Length > 0 && item.Objekt.Ergebnis[0] != null)
                {
                    Datenbestand erg = null;
                    Datenquelle q = null;
                    // Exact type comparison: a subclass of Datenbestand or Datenquelle is not
                    // recognised, and the result is then ignored.
                    if (item.Objekt.Ergebnis[0].GetType() == typeof(Oklabi_NET.Datenbestand))
                    {
                        erg = (Datenbestand)item.Objekt.Ergebnis[0];       // bestand1 => neue Liste und letzter Eintrag
                        // The slot is cleared, so the plugin's result array no longer refers to
                        // the dataset the window takes over.
                        item.Objekt.Ergebnis[0] = null;
                    }
                    else if (item.Objekt.Ergebnis[0].GetType() == typeof(Datenquelle))
                    {
                        erg = ((Datenquelle)item.Objekt.Ergebnis[0]).Bestand;
                        // A Datenquelle also carries a base name and a display name, which are
                        // used below for the dataset list.
                        q = (Datenquelle)item.Objekt.Ergebnis[0];       // bestand1, Basename und Name
                        item.Objekt.Ergebnis[0] = null;
                    }
                    if (erg != null)
                    {
                        // Single-dataset mode: the result replaces the active dataset, and the
                        // list gets one entry only if it did not exist yet.
                        if (!this.MultiBestand)
                        {   // immer nur einen Datenbestand zulassen => oberster der Bestand
                            Bestand = erg;
                            if (bestandListe == null)
                            {
                                bestandListe = new System.Collections.ArrayList();
                                // Without a Datenquelle the new entry gets an empty name.
                                bestandListe.Add(q != null ? q : new Datenquelle(bestand1, ""));
                            }
                        }
                        else
                        {   // mehr als einen Datenbestand zulassen => unten anfügen
                            // Multi-dataset mode: the previous active dataset is parked in
                            // bestand2 and bestand1 is cleared before the result becomes active.
                            // The parked dataset is appended to the list unless it is already
                            // there, and bestand2 ends as null.
                            bestand2 = bestand1;    // erhalten
                            bestand1 = null;
                            Bestand = erg;
                            if (bestandListe != null)
                            {
                                if (bestand2 != null)
                                {
                                    if (!Datenquelle.Contains(bestandListe, bestand2))
                                        bestandListe.Add(new Datenquelle(bestand2, ""));
                                    bestand2 = null;
                                }
                            }
                            else if (bestand2 != null)
                            {
                                bestandListe = new System.Collections.ArrayList();
                                bestandListe.Add(new Datenquelle(bestand2, ""));
                                bestand2 = null;
                            }
                            // If the result came as a Datenquelle, an existing list entry for the
                            // same dataset takes its name; otherwise the Datenquelle itself is
                            // appended.
                            if (q != null)
                            {
                                if (bestandListe == null)
                                    bestandListe = new System.Collections.ArrayList();
                                int ix = Datenquelle.IndexOf(bestandListe, erg);
                                if (0 <= ix && ix < bestandListe.Count)
                                {
                                    (bestandListe[ix] as Datenquelle).Name = q.Name;
                                }
                                else
                                {
                                    bestandListe.Add(q);
                                }
                            }
                        }
                        // Runs after every adopted result, so the dataset list and the active
                        // dataset stay in step.
                        PflegeBestandliste();
                    }
                }
                // das Ergebnis je nach Gefallen des Plugins anzeigen
                // ein Ergebnis, welches separat angezeigt wird, wird an der Rückgabe true erkannt
                if (item.Objekt.Anzeige)
                    befülleNavigator(sender, e, ((dateien == null) ? 0 : dateien.Count), ((dateien == null) ? new System.Collections.ArrayList().GetEnumerator() : dateien.GetEnumerator()));
            }
            finally
            {
                // Cleanup runs even when the plugin throws: the stop button is disabled, the
                // status box is reset, and the cancel signal and on-screen progress are
                // unregistered.
                buttonStop.Enabled = false;
                cancel = null;
                this.textBoxStatus.BackColor = System.Drawing.SystemColors.Control;
                this.textBoxStatus.Text = "";
                // The cast to Abbruchsignal selects the overload that removes the cancel
                // registration.
                Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Abbruchsignal)null);
                if (!IstBatch && this.fortschritt != null)
                {
                    // The bar is reset to 0 percent before it is dropped and unregistered.
                    this.fortschritt.Melde(0, Oklabi_NET.eFortTyp.Prozent);
                    this.fortschritt = null;
                    Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Fortschrittswaechter)null);
                }
            }
        }

        /// <summary>
        /// Eventhandler für den Schlüsseltabellenprüfen-Eintrag (Pseudomenüeintrag).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void schlüsseltabellenPrüfenToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Plain toggle; the check mark is the option value.
            schlüsseltabellenPrüfenToolStripMenuItem.Checked = !schlüsseltabellenPrüfenToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Eventhandler für den Immer-Melden-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void immerMeldenToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The three report modes act as an option group: checking one clears the other two.
            immerMeldenToolStripMenuItem.Checked = !immerMeldenToolStripMenuItem.Checked;
            if (immerMeldenToolStripMenuItem.Checked)
            {
                meldenWennPflichtangabeToolStripMenuItem.Checked = false;
                nichtMeldenToolStripMenuItem.Checked = false;
            }
            // If the click left none checked, the default "melden wenn Pflichtangabe" is checked
            // again. Example: clicking a checked "immer melden" unchecks it, and the default comes
            // back.
            if (!immerMeldenToolStripMenuItem.Checked && !meldenWennPflichtangabeToolStripMenuItem.Checked && !nichtMeldenToolStripMenuItem.Checked)
            {
                meldenWennPflichtangabeToolStripMenuItem.Checked = true;
            }
        }

        /// <summary>
        /// Eventhandler für den Melden-wenn-Pflicht-Eintrag (Standard).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void meldenWennPflichtangabeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Clicking the checked default unchecks it, then the test below turns it on again, so
            // the default can only be left by choosing another mode.
            meldenWennPflichtangabeToolStripMenuItem.Checked = !meldenWennPflichtangabeToolStripMenuItem.Checked;
            if (meldenWennPflichtangabeToolStripMenuItem.Checked)
            {
                immerMeldenToolStripMenuItem.Checked = false;
                nichtMeldenToolStripMenuItem.Checked = false;
            }
            if (!immerMeldenToolStripMenuItem.Checked && !meldenWennPflichtangabeToolStripMenuItem.Checked && !nichtMeldenToolStripMenuItem.Checked)
            {
                meldenWennPflichtangabeToolStripMenuItem.Checked = true;
            }
        }

        /// <summary>
        /// Eventhandler für den Nicht-Melden-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void nichtMeldenToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Same group rule as the other two report handlers: exclusive, with the default
            // restored when none is left.
            nichtMeldenToolStripMenuItem.Checked = !nichtMeldenToolStripMenuItem.Checked;
            if (nichtMeldenToolStripMenuItem.Checked)
            {
                immerMeldenToolStripMenuItem.Checked = false;
                meldenWennPflichtangabeToolStripMenuItem.Checked = false;
            }
            if (!immerMeldenToolStripMenuItem.Checked && !meldenWennPflichtangabeToolStripMenuItem.Checked && !nichtMeldenToolStripMenuItem.Checked)
            {
                meldenWennPflichtangabeToolStripMenuItem.Checked = true;
            }
        }

        /// <summary>
        /// Eventhandler für den Normiert-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void normiertToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Sort options: checking one clears the others, but there is no fallback, so all three
            // can end unchecked.
            normiertToolStripMenuItem.Checked = !normiertToolStripMenuItem.Checked;
            if (normiertToolStripMenuItem.Checked)
            {
                chronologischToolStripMenuItem.Checked = false;
                ohneSortierungToolStripMenuItem.Checked = false;
            }
        }

        /// <summary>
        /// Eventhandler für den Chronologisch-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void chronologischToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Same exclusive rule as the other sort options.
            chronologischToolStripMenuItem.Checked = !chronologischToolStripMenuItem.Checked;
            if (chronologischToolStripMenuItem.Checked)
            {
                normiertToolStripMenuItem.Checked = false;
                ohneSortierungToolStripMenuItem.Checked = false;
            }
        }

        /// <summary>
        /// Eventhandler für den Ohne-Sortierung-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void ohneSortierungToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Same exclusive rule as the other sort options.
            ohneSortierungToolStripMenuItem.Checked = !ohneSortierungToolStripMenuItem.Checked;
            if (ohneSortierungToolStripMenuItem.Checked)
            {
                normiertToolStripMenuItem.Checked = false;
                chronologischToolStripMenuItem.Checked = false;
            }
        }

        /// <summary>
        /// Eventhandler für den Standard-Browser-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void standardBrowserToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The other two viewer options are cleared on every click, also when this one is being
            // unchecked, so at most one is checked and possibly none.
            standardBrowserToolStripMenuItem.Checked = !standardBrowserToolStripMenuItem.Checked;
            internetExplorerToolStripMenuItem.Checked = false;
            imWerkzeugToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// Eventhandler für den den Internet-Explorer-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void internetExplorerToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Same rule as the other viewer options: at most one is checked.
            internetExplorerToolStripMenuItem.Checked = !internetExplorerToolStripMenuItem.Checked;
            imWerkzeugToolStripMenuItem.Checked = false;
            standardBrowserToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// Eventhandler für den Im-Werkzeug-Anzeige-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void imWerkzeugToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Same rule as the other viewer options: at most one is checked.
            imWerkzeugToolStripMenuItem.Checked = !imWerkzeugToolStripMenuItem.Checked;
            internetExplorerToolStripMenuItem.Checked = false;
            standardBrowserToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// Eventhandler für den SVG-Ansicht-Aktivieren-Eintrag (Pseudomenüeintrag).
        /// Die Methode erzeugt Grafik und bindet sie ein.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void datenbestandToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The choice of viewer further down uses bIE and bStd: either one opens the graphic in
            // a browser, otherwise the tool shows it itself.
            bool bIE = internetExplorerToolStripMenuItem.Checked;
            bool bWerkzeug = imWerkzeugToolStripMenuItem.Checked;
            bool bStd = standardBrowserToolStripMenuItem.Checked;
            bool bTopologienAlsOverlays = false;
            // Holding exactly Shift and Control while choosing the entry also writes a CSV file of
            // points next to the log.
            bool bProtokollierePunkte = System.Windows.Forms.Control.ModifierKeys == (System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control);
            Datenbestand bestandAnzeigen = null;
            string dateiname = datei;
            string basisname = basename;
            int total = 0;
            ArrayList bestände = null;
            // Multi-dataset mode with a non-empty list lets the user pick several datasets, drawn
            // together into one SVG; otherwise a single dataset is used.
            if (MultiBestand &&  bestandListe != null && bestandListe.Count > 0)
            {
                // Opens the selection dialog in display mode. Null or an empty selection leaves
                // total at 0, which stops the action below.
                ArrayList auswahl = WähleBestände(false, true, false);
                if (auswahl != null && auswahl.Count > 0)
                {
                    bestände = new ArrayList();
                    dateiname = "";
                    foreach (Datenquelle item in auswahl)
                    {
                        // The first chosen dataset becomes bestandAnzeigen, and total sums the
                        // object counts of all chosen datasets.
                        if (bestandAnzeigen == null)
                            bestandAnzeigen = item.Bestand;
                        total += item.Bestand.GibAnzahl();
                        bestände.Add(item.Bestand);
                        // The names are joined into the output name. Example: entries "A.xml" and
                        // "B Teil.cte" give dateiname "A_B_Teil", and basisname becomes the first
                        // entry's Basename plus "_B_Teil". The .xml or .cte suffix is cut from the
                        // original name, so its case is kept, while a name without such a suffix
                        // stays lower-cased.
                        string dn = item.Name.ToLower();
                        if (dn.EndsWith(".xml")||dn.EndsWith(".cte")) dn = item.Name.Substring(0, dn.Length - 4);
                        dn = dn.Replace(" ", "_");
                        if (dateiname.Length == 0)
                        {
                            basisname = item.Basename;
                            dateiname = dn;
                        }
                        else
                        {
                            basisname += ("_" + dn);
                            dateiname += ("_" + dn);
                        }
                    }
                }
            }
            else
            {
                // Single mode: if the dataset is in the list, its stored name and base name become
                // the defaults for the output.
                bestandAnzeigen = GibDatenbestand(false, false, false);
                if (bestandAnzeigen != null)
                {
                    total = bestandAnzeigen.GibAnzahl();
                    int ix = Datenquelle.IndexOf(bestandListe, bestandAnzeigen);
                    if (ix >= 0)
                    {   // Vorgabe des gewählten Datenbestands
                        Datenquelle q = (Datenquelle)bestandListe[ix];
                        dateiname = q.Name;
                        basisname = q.Basename;
                    }
                }
            }
            // An empty selection, or datasets with no objects, stop here with a warning.
            if (total == 0)
            {
                Fehlermeldung.Warnung("Es gibt keine Daten, die angezeigt werden können.");
                return;
            }
            // With no name yet, a save dialog is offered, prefilled with the loaded file name
            // minus a .xml or .cte suffix. basisname is reset so it is derived from the chosen
            // path below.
            if (dateiname == null || dateiname.Length == 0)
            {   // keinen Dateinamen gefunden; Vorgabe anhand des Dateinamens des letzten Bestands
                dateiname = datei.ToLower();
                if (dateiname.EndsWith(".xml") || dateiname.EndsWith(".cte")) dateiname = datei.Substring(0, datei.Length - 4);
                dateiname = WähleDateiAus(" (SVG-Format)", "SVG-Dateien (*.svg)|*.svg", dateiname, true);
                basisname = null;
            }
            // Cancelling the dialog ends the action.
            if (dateiname == null || dateiname.Length == 0)
            {
                Fehlermeldung.Warnung("Es wurde kein Speicherort für die SVG-Ausgabe bestimmt, Abbruch der Aktion.");
                return;
            }
            // Normalising the output name: the part after the last dot is replaced with .svg, and
            // a name with no dot, or only a leading one, gets .svg appended. Example: "x\A_B.xml"
            // becomes "x\A_B.svg", and "A_B_Teil" becomes "A_B_Teil.svg". A missing base name
            // becomes the path without its extension.
            FileInfo fi = new FileInfo(dateiname);
            if (fi.Extension.ToLower() != "svg")
            {
                int ix = fi.Name.LastIndexOf(".");
                if (ix > 0)
                    dateiname = fi.DirectoryName + "\\" + fi.Name.Substring(0, ix) + ".svg";
                else    // nanu, was soll denn das sein?
                    dateiname += ".svg";    // na gut
                if(basisname == null)
                    basisname = fi.DirectoryName + "\\" + (ix > 0 ? fi.Name.Substring(0, ix) : fi.Name);
            }
            KopierProtokollant protokoll = null;
            // The log names derive from the base name. Example: base "x\A" gives "x\A-zeigen.log"
            // and, with Shift+Control, "x\A-points.csv". The log writer is created only when a
            // base name exists.
            string s = (basisname != null && basisname.Length > 0 ? basisname : "");
            string protokolldatei = bProtokollierePunkte ? s + "-points.csv" : null;
            s += "-zeigen.log";
            bool showLog = false;
            try
            {
                if (basisname != null && basisname.Length > 0)
                {
                    protokoll = new KopierProtokollant(s);
                }
                // Progress is registered with Umgebung so that ErzeugeSVG can report through it;
                // the finally block resets and unregisters it.
                fortschritt = new Oklabi_NET.ProgressBar(this.progressBar1, this.labelProgress);
                Oklabi_NET.Umgebung.Registriere(this.fortschritt);
                Umgebung.Melde(-1, "Bereite Geometriedarstellung vor...",
                            eMeldTyp.Information, eProtokollTyp.FORTSCHRITT);
                // The list overload is used when several datasets were chosen. Both calls read
                // GewählteFBListe, which may trigger its lazy load.
                if (bestände != null)
                    OklabiPruefNET.OklabiPruef.ErzeugeSVG(bestände, this.GewählteFBListe, dateiname, this.proto, this.fortschritt, bTopologienAlsOverlays, protokolldatei);
                else
                    OklabiPruefNET.OklabiPruef.ErzeugeSVG(bestandAnzeigen, this.GewählteFBListe, dateiname, this.proto, this.fortschritt, bTopologienAlsOverlays, protokolldatei);
                Umgebung.Melde(-1, "",
                        eMeldTyp.Information, eProtokollTyp.FORTSCHRITT);
                // Browser viewers get DateiHalten set before the URL is handed on; the in-tool
                // view calls Zeige instead.
                Geometrieanzeige g = new Geometrieanzeige(dateiname);
                if (bIE | bStd)
                {
                    g.DateiHalten = true;
                    ZeigeDateiAn(g.URL, bStd ? "URL" : "URL-IE");
                }
                else
                {
                    g.Zeige();
                }
            }
            catch (Ausnahme fe)
            {
                // Only library Ausnahme errors are caught here: they are reported and mark the log
                // for display, while other exceptions pass on after the finally block.
                MessageBoxShow("Grafische Aufbereitung wurde mit Fehler beendet:\n" + fe.GibMeldungstext(),
                                "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
                showLog = true;
            }
            finally
            {
                // Progress cleanup runs in interactive mode only.
                if (!IstBatch && this.fortschritt != null)
                {
                    this.fortschritt.Melde(0, Oklabi_NET.eFortTyp.Prozent);
                    this.fortschritt = null;
                    Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Fortschrittswaechter)null);
                    Umgebung.Melde(-1, "",
                                    eMeldTyp.Information, eProtokollTyp.FORTSCHRITT);
                }
                // The log writer gets Vernichte in every case, before the log is opened below.
                if (protokoll != null)
                    protokoll.Vernichte();
            }
            // The log is opened only after a failed run, and only once the finally block is done
            // with its writer.
            if (showLog)
                ZeigeDateiAn(s, "Datei");
        }

        /// <summary>
        /// Eventhandler für den SVG-Datei-Anzeigen-Eintrag (Pseudomenüeintrag).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void sVGDateiToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Same viewer choice as for newly drawn graphics, but for an existing SVG file the
            // user picks.
            bool bIE = internetExplorerToolStripMenuItem.Checked;
            bool bWerkzeug = imWerkzeugToolStripMenuItem.Checked;
            bool bStd = standardBrowserToolStripMenuItem.Checked;
            string dateiname = datei;
            if (dateiname != null && dateiname.Length > 0)
            {
                // Prefill: the loaded file name with a .xml or .cte suffix removed. The suffix
                // test uses the lower-cased name, but the cut is taken from the original, so its
                // case is kept.
                dateiname = dateiname.ToLower();
                if (dateiname.EndsWith(".xml")||dateiname.EndsWith(".cte")) dateiname = datei.Substring(0, dateiname.Length - 4);
            }
            // Passes false where the SVG creation passes true. A null or empty result ends the
            // action with a warning.
            dateiname = WähleDateiAus(" (SVG-Format)", "SVG-Dateien (*.svg)|*.svg", dateiname, false);
            if (dateiname == null || dateiname.Length == 0)
            {
                Fehlermeldung.Warnung("Es wurde keine Datei ausgewählt, Abbruch der Aktion.");
                return;
            }
            Geometrieanzeige g = new Geometrieanzeige(dateiname);
            if (bIE | bStd)
            {
                g.DateiHalten = true;
                ZeigeDateiAn(g.URL, bStd ? "URL" : "URL-IE");
            }
            else
            {
                g.Zeige();
            }
        }

        /// <summary>
        /// Eventhandler für den PNG-Datei-Auswählen-Eintrag (Pseudomenüeintrag).
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void pNGDateiToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // One handler serves two entries: the sender picks the file filter, PNG images or log
            // files, and any other sender gets an empty filter.
            string fltr = object.Equals(sender, this.pNGDateiToolStripMenuItem) ? "PNG-Dateien (*.png)|*.png"
                : object.Equals(sender, this.protokolldateiWählenToolStripMenuItem) ? "Protokoll-Dateien (*.log)|*.log"
                : "";
            string dateiname = WähleDateiAus(fltr);
            if (dateiname == null || dateiname.Length == 0)
            {
                Fehlermeldung.Warnung("Es wurde keine Datei ausgewählt, Abbruch der Aktion.");
                return;
            }
            // The chosen file is shown in the "Datei" mode, as the drawing handler also uses for
            // its log.
            ZeigeDateiAn(dateiname, "Datei");
        }

        /// <summary>
        /// Eventhandler für die FB-Untermenüöffnung.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void fb_DropDownOpening(object sender, System.EventArgs e)
        {
            // nur wenn Datenbestand OKSTRA, ansonsten die Menüpunkte disablen
            string CMP_OKSTRA = "OKSTRA";
            // With no dataset loaded the model name defaults to "OKSTRA", so the items stay
            // enabled. For a loaded dataset of another data model, all items are disabled each
            // time the menu opens.
            string fachdatenmodell = bestand1 != null ? bestand1.GibVersion().GibFachdatenmodell().GibName() : CMP_OKSTRA;
            foreach (System.Windows.Forms.ToolStripMenuItem item in (sender as System.Windows.Forms.ToolStripMenuItem).DropDownItems)
            {
                // Object.Equals on two strings compares their values, not their references.
                item.Enabled = Object.Equals(fachdatenmodell, CMP_OKSTRA);
            }
        }

        /// <summary>
        /// Eventhandler für die Migrieren-Menüöffnung.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void migrieren_DropDownOpening(object sender, System.EventArgs e)
        {
            // Each migration target carries its Version in Tag, and only targets of the same data
            // model as the loaded dataset are enabled.
            string fachdatenmodellAktuell = bestand1 != null ? bestand1.GibVersion().GibFachdatenmodell().GibName() : null;
            foreach (System.Windows.Forms.ToolStripMenuItem item in (sender as System.Windows.Forms.ToolStripMenuItem).DropDownItems)
            {
                object nachtrag = item.Tag;
                // Entries without a Version tag get "?". With no dataset loaded the current name
                // is null, which never equals "?", so such entries are disabled then.
                string fachdatenmodell = (nachtrag is Oklabi_NET.Version) ? (nachtrag as Oklabi_NET.Version).GibFachdatenmodell().GibName() : "?";
                item.Enabled = Object.Equals(fachdatenmodellAktuell, fachdatenmodell);
            }
        }

        /// <summary>
        /// Schnittstelle zur migrierte-Aktion
        /// </summary>
        /// <param name="ziel">Zielversion.</param>
        /// <param name="fortschr">Fortschritt im Batchbetrieb.</param>
        public void migriereBatch(Oklabi_NET.Version ziel, Oklabi_NET.Fortschrittswaechter fortschr)
        {
            // Batch entry point: a throwaway menu item carries the target version in Tag, which is
            // the only thing migrieren_Click reads from its sender.
            ToolStripMenuItem sender = new ToolStripMenuItem("juhu");
            sender.Tag = ziel;
            // batchProgress is set only for the length of the call and reset in finally, even if
            // the migration throws.
            batchProgress = fortschr;
            try
            {
                migrieren_Click(sender, new EventArgs());
            }
            finally
            {
                batchProgress = null;
            }
        }

        /// <summary>
        /// Eventhandler für die Migrieren-Menüauswahl.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void migrieren_Click(object sender, System.EventArgs e)
        {
            // Stops a second migration while one runs. migrierend is set just before Migriere and
            // is cleared on failure or after the result is taken over.
            if (migrierend)
            {
                MessageBoxShow("Es läuft gerade eine Migration. Bitte warten Sie auf die Fertigstellung."
                    , "Meldung", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                return;
            }
            Oklabi_NET.Version ziel = (sender as System.Windows.Forms.ToolStripMenuItem).Tag as Oklabi_NET.Version;
            // The target is recorded as the chosen version before the checks. After the run it is
            // set back to the version of the active dataset.
            this.GewählteVersion = ziel;
            string v = (ziel != null ? ziel.GibText(true) : "?");
            if (bestand1 != null)
            {
                // Versions are compared by their full text from GibText(true); equal text means
                // there is nothing to migrate.
                if (object.Equals(bestand1.GibVersion().GibText(true), v))
                {
                    MessageBoxShow("Die Versionen sind identisch.", "Meldung", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                    return;
                }
            }
            else
            {
                MessageBoxShow("Es ist kein Bestand geladen.", "Meldung", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                return;
            }
            // Only interactive runs ask for confirmation; batch runs go straight on.
            if (!IstBatch && MessageBoxShow("Die Migration eines Datenbestandes kann länger dauern. Wollen Sie die Migration durchführen?"
                            , "Migration bestätigen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.Yes) == DialogResult.No)
                return;
            // An open navigator is closed before migrating, in interactive mode only.
            if (!IstBatch && Navigator.IstGeöffnet)
                Navigator.SchließeNavigator(true);
            // The target dataset is created empty in the target version, and Migriere fills it
            // from bestand1.
            bestand2 = Oklabi_NET.Datenbestand.Erzeuge(ziel);
            if (!IstBatch)
            {
                // Interactive runs show the form's progress bar; batch runs register
                // BatchFortschritt if it is set.
                fortschritt = new Oklabi_NET.ProgressBar(this.progressBar1, this.labelProgress);
                Oklabi_NET.Umgebung.Registriere(this.fortschritt);
            }
            else if (BatchFortschritt != null)
                Oklabi_NET.Umgebung.Registriere(BatchFortschritt);
            // The cancel button is registered for both modes.
            this.cancel = new Oklabi_NET.CancelButton(this.buttonStop);
            Oklabi_NET.Umgebung.Registriere(this.cancel);
            buttonStop.Enabled = true;
            // Lets the UI repaint the enabled stop button before the long call.
            System.Windows.Forms.Application.DoEvents();
            ZeigeWarteCursor(this, true);
            KopierProtokollant protokoll = null;
            // Log name example: base "x\A" gives "x\A-migrieren.log". The writer exists only in
            // interactive mode with a base name.
            string protokolldatei = (basename != null && basename.Length > 0 ? basename : "") + "-migrieren.log";
            try
            {
                if (!IstBatch && basename != null && basename.Length > 0)
                {
                    protokoll = new KopierProtokollant(protokolldatei);
                }
                // Set just before Migriere, it also marks success and is checked after the try
                // block.
                migrierend = true;
                bestand1.Migriere(bestand1, ziel, bestand2);
            }
            catch (Exception ex)
            {
                // On failure the partly filled target gets Vernichte. bestand2 and migrierend are
                // reset in an inner finally even if that cleanup throws, so the failed result is
                // not taken over below.
                string txt = Oklabi_NET.Ausnahme.GibAusnahmeText(ex);
                MessageBoxShow("Fehler bei Migration:\n" + txt, "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                try
                {
                    // The object count in the message is read before Vernichte.
                    Umgebung.Melde(-1, "Bereinige Datenbestand mit " + bestand2.GibAnzahl().ToString() + " Objekten...",
                                                        eMeldTyp.Information, eProtokollTyp.FORTSCHRITT);
                    bestand2.Vernichte();
                    Umgebung.Melde(-1, "",
                                    eMeldTyp.Information, eProtokollTyp.FORTSCHRITT);
                }
                finally
                {
                    bestand2 = null;
                    migrierend = false;
                }
            }
            finally
            {
                // The wait cursor and the log writer are finished in every case.
                ZeigeWarteCursor(this, false);
                if (protokoll != null)
                    protokoll.Vernichte();
            }
            // Cleanup of the status box, cancel signal and progress follows the try block; batch
            // runs only reset BatchFortschritt to 0 percent.
            this.cancel = null;
            this.textBoxStatus.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxStatus.Text = "";
            Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Abbruchsignal)null);
            if (!IstBatch)
            {
                if (this.fortschritt != null)
                {
                    this.fortschritt.Melde(0, Oklabi_NET.eFortTyp.Prozent);
                    this.fortschritt = null;
                    Oklabi_NET.Umgebung.Registriere((Oklabi_NET.Fortschrittswaechter)null);
                }
            }
            else if (BatchFortschritt != null)
                BatchFortschritt.Melde(0, Oklabi_NET.eFortTyp.Prozent);
            // If migrierend is still true, Migriere returned normally: the filled target becomes
            // the active dataset and the flag is cleared.
            if (migrierend)
            {
                this.Bestand = bestand2;
                bestand2 = null;
                migrierend = false;
            }
            // Afterwards the chosen version follows the active dataset, which is the migrated one
            // on success or the original one on failure.
            if (bestand1 != null)
                this.GewählteVersion = bestand1.GibVersion();
        }

        /// <summary>
        /// Öffnet den Dialog zur Auswahl von Datenbeständen für Anzeige, Vergleich etc.
        /// </summary>
        /// <param name="bCompare">Vergleich?</param>
        /// <param name="bShow">Anzeige?</param>
        /// <param name="bMerge">Zusammenführung?</param>
        /// <returns>Liste mit den gewählten Datenbeständen.</returns>
        public ArrayList WähleBestände(bool bCompare, bool bShow, bool bMerge)
        {
            // Public entry for other code: opens the same dialog as the menu entry with the given
            // mode flags and returns the chosen Datenquelle entries, or null.
            return bestandAuswählenToolStripMenuItem_Click(bestandAuswählenToolStripMenuItem, new System.EventArgs(), bCompare, bShow, bMerge);
        }
        
        /// <summary>
        /// Standardmethode für Eventhandler für den Datenbestandauswählen-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void bestandAuswählenToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The return value is discarded here, so from the menu only activating a dataset or
            // the warnings have an effect.
            bestandAuswählenToolStripMenuItem_Click(sender, e, false, false, false);
        }
        
        /// <summary>
        /// Eventhandler für den Datenbestandauswählen-Eintrag.
        /// </summary>
        /// <param name="sender">Quelle des Ereignisses.</param>
        /// <param name="e">Ereignisdaten.</param>
        /// <param name="bCompare">Vergleich?</param>
        /// <param name="bShow">Anzeige?</param>
        /// <param name="bMerge">Zusammenführung?</param>
        /// <returns>Liste mit den gewählten Datenbeständen.</returns>
        private ArrayList bestandAuswählenToolStripMenuItem_Click(object sender, System.EventArgs e, bool bCompare, bool bShow, bool bMerge)
        {
            // The dialog is created once and refilled with the current list and flags on later
            // calls.
            if (bsliste == null)
            {
                bsliste = new Bestandauswahl(bestandListe, bCompare, bShow, bMerge);
            }
            else
            {
                bsliste.Fülle(bestandListe, bCompare, bShow, bMerge);
            }
            bsliste.ZeigeAn();
            // A cancelled dialog returns null without any warning.
            if (!bsliste.Abgebrochen)
            {
                // Display outcome: any non-empty selection is returned, whatever the flags are.
                if (bsliste.Anzeigen)
                {   // mehr als einen angezeigt
                    ArrayList auswahl = bsliste.Auswahl;
                    if (auswahl != null && auswahl.Count > 0)
                    {
                        return auswahl;
                    }
                    else if (!bCompare)
                    {
                        // In compare mode an empty selection returns null silently; otherwise a
                        // warning is shown.
                        Fehlermeldung.Warnung("Wählen Sie bitte mindestens einen Datenbestand zur Anzeige aus.");
                    }
                }
                else if (bsliste.Wählen)
                {   // genau einen wählen, überschreibt den vorhandenen Bestand
                    // Activation needs exactly one entry. A different dataset replaces the active
                    // one through the Bestand property, with bestand1 cleared first as in the
                    // combo box handler, and nothing is returned.
                    ArrayList auswahl = bsliste.Auswahl;
                    if (auswahl != null && auswahl.Count == 1)
                    {
                        Datenbestand aktiv = bestand1;
                        Datenquelle ausgewählt = (Datenquelle)auswahl[0];
                        if (!object.Equals(ausgewählt.Bestand, aktiv))
                        {   // Aus der Navigation gewählter Datenbestand (bestand1 = null), bestand1 passt nicht mehr
                            bestand1 = null;
                            Bestand = ausgewählt.Bestand;
                        }
                    }
                    else if (!bCompare)
                    {
                        Fehlermeldung.Warnung("Wählen Sie bitte genau einen Datenbestand zur Aktivierung aus.");
                    }
                }
                else if (bsliste.Vergleichen || bsliste.Verschmelzen)
                {   // genau zwei vergleichen oder zusammenführen
                    // Compare or merge needs exactly two entries, and the pair is returned only
                    // when the call asked for comparing or merging.
                    ArrayList auswahl = bsliste.Auswahl;
                    if (auswahl != null && auswahl.Count == 2)
                    {
                        if (bCompare || bMerge)
                        {
                            return auswahl;
                        }
                    }
                    else
                    {
                        // With the wrong count the warning depends on the call's flag; with
                        // neither flag set, no warning is shown.
                        if (bCompare)
                        {
                            Fehlermeldung.Warnung("Wählen Sie bitte zwei Datenbestände mit derselben Version für den Vergleich aus.");
                        }
                        else if (bMerge)
                        {
                            Fehlermeldung.Warnung("Wählen Sie bitte zwei Datenbestände mit derselben Version für die Verschmelzung aus.");
                        }
                    }
                }
                else
                {
                    // Any other dialog outcome is reported as an operation that cannot be carried
                    // out.
                    Fehlermeldung.Warnung("Die gewünschte Bestand-Operation kann nicht ausgeführt werden.");
                }
            }
            // Every path that does not return a selection ends with null.
            return null;
        }
    }
}
