/*
 * Implements the form's handlers for exporting, loading and checksum-checking datasets and for
 * showing or hiding menu items. Entladen_Click chooses an output format from the sender and the
 * menu checkmarks, then normalises the target file name. It builds an XML, CTE or SQLite output
 * converter and configures sorting, concordance, profile, progress and abort before unloading the
 * dataset or writing the tables of a profile. The loaders turn a dialog choice or a batch string
 * into a file name and a SQLite flag, then pass both to LadeDatei. Shared form fields such as
 * fortschritt, cancel, basename, batchProfil and batchProgress are set before the library calls
 * and reset in finally blocks. IstBatch suppresses dialogs and takes file names and profiles from
 * the caller.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
    /// <summary>
    /// Klasse für das OKSTRA-Werkzeug und das OKSTRA-Skript.
    /// </summary>
    public partial class OKSTRAWerkzeug : NavigatorForm
    {
        /// <summary>
        /// Reagiert auf eine Ausgabe.
        /// </summary>
        /// <param name="sender">Das Auslösende Ereignis.</param>
        /// <param name="e">Die Eventargumente.</param>
        /// <param name="daten">Der zu entladende Datenbestand.</param>
        /// <param name="profil">Profil, für das ohne Datenbestand die SQLite-Tabellen angelegt werden.</param>
        /// <param name="fortschr">Ansage des Fortschritts, sonst wird Statusmeldung benutzt.</param>
        /// <param name="exportFileName">Ansage des Zieldatei-Dateinamens.</param>
        /// <param name="dimension">Ansage der Ziel-Datendimension, -1 lässt sie unverändert.</param>
        private void Entladen_Click(object sender, EventArgs e, Datenbestand daten, Profil profil,
            System.Windows.Forms.ProgressBar fortschr, string exportFileName, int dimension)
        {
            // These are declared outside the try so the outer finally can release whatever was
            // created, even after an exception. For XML and CTE, ausgabe is the export file; for
            // SQLite, it is the optional SQL log.
            DateiAusgabe ausgabe = null;
            DateiAusgabe konkordanz = null;
            AusgabeKonverter akonv = null;
            // bSqlite records that the SQLite branch was taken. Later it decides whether akonv is
            // cast to SQLAusgabeKonverter, whether compression is skipped, and whether ausgabe is
            // closed before it is destroyed.
            bool bSqlite = false;
            // The SQL log is requested by holding exactly Shift+Ctrl, because the modifiers are
            // compared for equality and any extra key such as Alt disables it. It is also
            // requested by either of the two "mit Protokoll" menu entries.
            bool mitSqlProtokoll = (Control.ModifierKeys == (Keys.Shift | Keys.Control))
                || object.Equals(sender, unloadSpatiaLiteDBMitProtokoll)
                || object.Equals(sender, tabellenFürProfilAnlegenMitProtokoll);
            // The SQLite log branch may overwrite the basename field. The outer finally restores
            // this copy, so the change lasts only for this call.
            string baseNameHold = basename;

            try
            {
                // Without a dataset there is nothing to unload, and without a profile there are no
                // SQLite tables to create. If both are missing, the call ends before any dialog
                // opens.
                if (daten == null && profil == null)
                {
                    Fehlermeldung.Information("Es ist kein Datenbestand zum Entladen vorhanden!");
                    return;
                }

                // filter also acts as the format selector, because the export branches below test
                // whether it contains "xml", "cte" or "sqlite". ergaenzung becomes ".gz" when a
                // compressed variant is offered, and it is used only in the overwrite checks.
                string filter = "";
                string ergaenzung = "";

                // The explicit format items take precedence. For any other sender, a given profil
                // or the checked sQLiteUnload option forces SQLite. Only after that does the
                // generic "Ausgeben" item follow the format checkmarks and Komprimiere. Example:
                // "Ausgeben" with CTE checked and Komprimiere set yields the CTE and CTE.GZ filter
                // and ergaenzung ".gz".
                if (object.Equals(sender, xMLFormatToolStripMenuItem))
                {
                    filter = "XML-Dateien (*.xml)|*.xml";
                }
                else if (object.Equals(sender, komprimierenXMLToolStripMenuItem))
                {
                    filter = "XML-Dateien (*.xml)|*.xml|XML.GZ-Dateien (*.xml.gz)|*.xml.gz";
                    ergaenzung = ".gz";
                }
                else if (object.Equals(sender, cTEFormatToolStripMenuItem))
                {
                    filter = "CTE-Dateien (*.cte)|*.cte";
                }
                else if (object.Equals(sender, komprimierenCTEToolStripMenuItem))
                {
                    filter = "CTE-Dateien (*.cte)|*.cte|CTE.GZ-Dateien (*.cte.gz)|*.cte.gz";
                    ergaenzung = ".gz";
                }
                else if (profil != null || sQLiteUnload.Checked)
                {
                    // This SQLite branch also catches "Ausgeben" whenever sQLiteUnload is checked,
                    // so the XML and CTE checkmarks below are consulted only when SQLite is off.
                    filter = "SQLite-Dateien (*.db;*.sqlite)|*.db;*.sqlite|SQLite-Dateien (*.db)|*.db|SQLite-Dateien (*.sqlite)|*.sqlite";
                }
                else if (object.Equals(sender, ausgebenToolStripMenuItem))
                {
                    if (xMLFormatToolStripMenuItem.Checked)
                    {
                        filter = "XML-Dateien (*.xml)|*.xml";
                        if (Komprimiere)
                        {
                            filter += "|XML.GZ-Dateien (*.xml.gz)|*.xml.gz";
                            ergaenzung = ".gz";
                        }
                    }
                    else if (cTEFormatToolStripMenuItem.Checked)
                    {
                        filter = "CTE-Dateien (*.cte)|*.cte";
                        if (Komprimiere)
                        {
                            filter += "|CTE.GZ-Dateien (*.cte.gz)|*.cte.gz";
                            ergaenzung = ".gz";
                        }
                    }
                    else if (sQLiteUnload.Checked)
                    {
                        filter = "SQLite-Dateien (*.db;*.sqlite)|*.db;*.sqlite|SQLite-Dateien (*.db)|*.db|SQLite-Dateien (*.sqlite)|*.sqlite";
                    }
                }

                // An empty filter means no branch matched, for example an unknown sender with no
                // format checked. In that case nothing is created or exported.
                if (filter.Length == 0)
                {
                    Fehlermeldung.Information("Das Ausgabeformat kann nicht interpretiert werden, es findet kein Export statt.");
                    return;
                }

                // Bestimmen der Dateiendung.
                string dateiOhneEndung = datei.ToLower();
                // ... Eine Endung .gz wird zuerst abgeschnitten.
                if (dateiOhneEndung.EndsWith(".gz")) dateiOhneEndung = datei.Substring(0, datei.Length - 3);
                // ... Danach die Endung .xml bzw. .cte:
                if (dateiOhneEndung.ToLower().EndsWith(".xml") || dateiOhneEndung.ToLower().EndsWith(".cte")) dateiOhneEndung = datei.Substring(0, dateiOhneEndung.Length - 4);
                // Database suffixes are stripped as well, so the save dialog proposes a bare name.
                // Example: a dataset from "netz.xml.gz" loses ".gz" and then ".xml", and "netz" is
                // proposed.
                if (dateiOhneEndung.EndsWith(".db")) dateiOhneEndung = datei.Substring(0, dateiOhneEndung.Length - 3);
                if (dateiOhneEndung.EndsWith(".sqlite")) dateiOhneEndung = datei.Substring(0, dateiOhneEndung.Length - 7);

                // Dateiname zum Export.
                string fExport = exportFileName != null ? exportFileName
                    : WähleDateiAus(" (OKSTRA-Datei)", filter, dateiOhneEndung, true);

                // Cancelling the save dialog gives null or an empty name. In batch, exportFileName
                // is supplied and the dialog is never shown.
                if (fExport == null || fExport.Length == 0)
                {
                    Fehlermeldung.Information("Keine Datei ausgewählt, es findet kein Export statt.");
                    return;
                }

                // ... Name.cte.gz hat .gz, auch wenn .cte angekündigt ist.
                if (fExport.ToLower().EndsWith(".gz")) fExport = fExport.Substring(0, fExport.Length - 3);

                // Export zur XML.
                if (filter.ToLower().IndexOf("xml") >= 0)
                {
                    // Datasets older than version 1.7.0 only trigger this information. The XML
                    // export still goes ahead afterwards.
                    if (daten.GibVersion().IstKleiner(Oklabi_NET.Version.Erzeuge(1, 7, 0)))
                    {
                        Fehlermeldung.Information("Das Ausgabeformat XML wird erst ab OKSTRA-Version 1.007 unterstützt.");
                    }
                    // ... Erzwinge Name.xml (ggf. .gz) Extension:
                    if (fExport.ToLower().EndsWith(".cte")) fExport = fExport.Substring(0, fExport.Length - 4) + ".xml";
                    else if (Komprimiere && !fExport.ToLower().EndsWith(".xml")) fExport += ".xml";

                    // A trailing ".gz" was removed above and is appended again only after this
                    // check. The existence test therefore adds ergaenzung. Example: choosing
                    // "netz.xml.gz" with Komprimiere tests "netz.xml.gz" and later writes to the
                    // same name. In batch an existing file is overwritten without asking;
                    // interactively, No is the default button and aborts.
                    if (!IstBatch && File.Exists(fExport + ergaenzung)
                        && (MessageBoxShow("Wollen Sie die Datei überschreiben?", "Datei existiert",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.No))
                    {
                        return;
                    }

                    // ... Erzwinge Name.xml.gz (bei Komprimierung) Extension:
                    if (Komprimiere && !fExport.ToLower().EndsWith(".gz")) fExport += ".gz";

                    // The export file is created here but not opened, unlike the SQL log below.
                    // The XML converter receives it, and the outer finally destroys it.
                    ausgabe = DateiAusgabe.Erzeuge(fExport);
                    akonv = XMLAusgabeKonverter.Erzeuge(ausgabe);
                }
                // Export zur CTE.
                else if (filter.ToLower().IndexOf("cte") >= 0)
                {
                    // ... Erzwinge Name.cte (ggf. .gz) Extension:
                    if (fExport.ToLower().EndsWith(".xml")) fExport = fExport.Substring(0, fExport.Length - 4) + ".cte";
                    else if (Komprimiere && !fExport.ToLower().EndsWith(".cte")) fExport += ".cte";

                    // This is the same overwrite check as for XML. The compressed name is tested
                    // because ".gz" is appended only afterwards.
                    if (!IstBatch && File.Exists(fExport + ergaenzung)
                        && (MessageBoxShow("Wollen Sie die Datei überschreiben?", "Datei existiert",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.No))
                    {
                        return;
                    }

                    // ... Erzwinge Name.cte.gz (bei Komprimierung) Extension:
                    if (Komprimiere && !fExport.ToLower().EndsWith(".gz")) fExport += ".gz";

                    // As with XML, the CTE converter writes into ausgabe, which the outer finally
                    // destroys.
                    ausgabe = DateiAusgabe.Erzeuge(fExport);
                    akonv = CTEAusgabeKonverter.Erzeuge(ausgabe);
                }
                // Export zur SQLite.
                else if (filter.ToLower().IndexOf("sqlite") >= 0)
                {
                    // ergaenzung is always empty for SQLite filters, so the check looks at the
                    // chosen name itself.
                    if (!IstBatch && File.Exists(fExport + ergaenzung)
                        && (MessageBoxShow("Wollen Sie die Datei überschreiben?", "Datei existiert",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.No))
                    {
                        return;
                    }

                    // SpatialiteAusgabeKonverter takes the database path directly. In this branch
                    // ausgabe is used only for the optional SQL log.
                    bSqlite = true;
                    akonv = SpatialiteAusgabeKonverter.Erzeuge(fExport);
                    // Zusatzargument, um die Sorte an SQL-Protokoll auszuführen.
                    if (!IstBatch & mitSqlProtokoll)
                    {
                        // Basename kann auch null sein.
                        string local = "";
                        // Without a basename, the log is named after the database. Example:
                        // "C:\d\netz.db" gives basename "C:\d\netz" and the log
                        // "C:\d\netz-write.sql". Any other extension sets local to "sqlite", which
                        // gives "sqlite-write.sql" with no directory.
                        if ((basename == null) || (basename.Length == 0))
                        {
                            if (fExport.ToLower().EndsWith(".db"))
                            {
                                basename = fExport.Substring(0, fExport.Length - 3);
                            }
                            else if (fExport.ToLower().EndsWith(".sqlite"))
                            {
                                basename = fExport.Substring(0, fExport.Length - 7);
                            }
                            else  // da soll gar nicht hin geschrieben werden
                            {
                                local = "sqlite";
                            }
                        }
                        string logFile = (basename != null && basename.Length > 0 ? basename : local) + "-write.sql";
                        // If the log cannot be created or opened, a second attempt uses local plus
                        // "-write.sql" in the directory of the path returned by
                        // log.GibBeschreibung(). This attempt happens only when log exists.
                        try
                        {
                            ausgabe = DateiAusgabe.Erzeuge(logFile);
                            ausgabe.Oeffne();

                            Umgebung.Melde(-1, "Schreibe SQL-Protokoll: " + logFile, eMeldTyp.Protokoll);
                        }
                        catch (Exception es)
                        {
                            string msg = es.Message;
                            if (log != null)
                            {
                                Umgebung.Melde(-1, "Kann SQL-Protokoll nicht nutzen: " + logFile + " " + msg, eMeldTyp.Protokoll);
                                // Aus log-Dateinamen durch Ersetzung ableiten:
                                FileInfo fi = new FileInfo(log.GibBeschreibung());
                                logFile = fi.DirectoryName + "\\" + local + "-write.sql";
                                try
                                {
                                    ausgabe = DateiAusgabe.Erzeuge(logFile);
                                    ausgabe.Oeffne();

                                    Umgebung.Melde(-1, "Schreibe SQL-Protokoll: " + logFile, eMeldTyp.Protokoll);
                                }
                                catch (Exception ps)
                                {
                                    msg = ps.Message;
                                    // If the second attempt also fails, ausgabe is null. The
                                    // export then runs without a protocol, and the finally has
                                    // nothing to close.
                                    ausgabe = null;
                                    Umgebung.Melde(-1, "SQL-Protokoll nicht möglich: " + logFile + " " + msg, eMeldTyp.Protokoll);
                                }
                            }
                            else  // es gibt gar kein log, daher kann gar nichts nutzen
                            {
                                // Without a log, there is no fallback directory, so the SQL
                                // protocol is dropped and the export continues.
                                ausgabe = null;
                                Umgebung.Melde(-1, "SQL-Protokoll nicht möglich: " + logFile + " " + msg, eMeldTyp.Protokoll);
                            }
                        }

                        // Transfer-Protokoll anschalten.
                        if (ausgabe != null)
                        {
                            (akonv as SQLAusgabeKonverter).SetzeProtokoll(ausgabe);
                        }
                    }
                    else
                    {
                        // When no log is requested, ausgabe stays null. The outer finally then
                        // neither closes nor destroys anything for SQLite.
                        ausgabe = null;
                    }
                }

                // Ausgabe exportieren.
                if (akonv != null)
                {
                    // Sorting precedence runs from Normiere (SA2012 order, with an optional
                    // concordance), to Chronologisch (time order), to unsorted. The concordance
                    // question is asked only under Normiere.
                    if (Normiere)
                    {
                        // ... User darf Konkordanz anlegen.
                        if (MessageBoxShow("Wollen Sie eine Konkordanz erstellen?", "Konkordanz anlegen",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.Yes)
                        {
                            // The concordance file sits next to the export and never carries
                            // ".gz". Example: "netz.cte.gz" gives "netz.cte.konkordanz".
                            string fkon = (fExport.ToLower().EndsWith(".gz") ? fExport.Substring(0, fExport.Length - 3) : fExport) + ".konkordanz";
                            // The existing concordance is deleted only on Yes, before it is
                            // created and opened again.
                            if (File.Exists(fkon) && MessageBoxShow(
                                "Wollen Sie die vorhandene Konkordanz\n" + fkon + "\nüberschreiben?", "Datei existiert",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.Yes)
                            {
                                File.Delete(fkon);
                            }

                            konkordanz = DateiAusgabe.Erzeuge(fkon);
                            konkordanz.Oeffne();
                            // The opened concordance file is handed to the converter together with
                            // its three formatting strings. The outer finally destroys konkordanz
                            // after the export.
                            akonv.SetzeKonkordanz(konkordanz, ";", "\"", "#");
                        }
                        // SA2012 sorting is set whether or not the concordance was accepted.
                        akonv.SetzeSortierung(eSort.NachSA2012);
                    }
                    else if (Chronologisch)
                    {
                        akonv.SetzeSortierung(eSort.Zeitlich);
                    }
                    else
                    {
                        akonv.SetzeSortierung(eSort.Unsortiert);
                    }

                    // ... Das Profil des Datenbestands wird nach dem Export wiederhergestellt.
                    Profil gehalteneProfil = (daten != null) ? daten.GibProfil() : null;
                    // ... Beim Anlegen der SQLite-Tabellen eines Profils wird kein Profil gesetzt.
                    if (!bSqlite || (profil == null))
                    {
                        // Profile precedence runs from a given BatchProfil in batch, to the
                        // profile chosen in the menu, to clearing the profile and switching
                        // recognition off. The whole block is skipped when only the SQLite tables
                        // of profil are written.
                        if (IstBatch && (BatchProfil != null))
                        {
                            daten.SetzeProfil(BatchProfil);

                            // ... der Konverter ist normalerweise so eingestellt, als sei der Datenbestand
                            // ... von der Platte geladen, daher einmal kurz Erkennung zu- und einschalten.

                            if (daten.GibProfil() != null)
                                akonv.SetzeProfilerkennung(true);
                        }
                        else if (profilBeiEinUndAusgabeVerwendenToolStripMenuItem.Checked)
                        {
                            // GewähltesProfil may be null. The dataset then keeps its own profile,
                            // and recognition is enabled only if that profile is set.
                            Profil P = GewähltesProfil;
                            if (P != null)
                            {
                                daten.SetzeProfil(P);
                            }

                            // ... der Konverter ist normalerweise so eingestellt, als sei der Datenbestand
                            // ... von der Platte geladen, daher einmal kurz Erkennung zu- und einschalten.

                            if (daten.GibProfil() != null)
                                akonv.SetzeProfilerkennung(true);
                        }
                        else if (daten != null)
                        {
                            // The profile is cleared only for the duration of the export. The
                            // inner finally puts gehalteneProfil back.
                            daten.SetzeProfil(null);
                            akonv.SetzeProfilerkennung(false);
                        }
                    }
                    // Ggf. Fachbedeutungsliste ansagen.
                    Fachbedeutungsliste fbl = GewählteFBListe;
                    // The chosen Fachbedeutungsliste is attached to the dataset. For SQLite, its
                    // version is also given to the converter further down.
                    if (fbl != null && daten != null)
                    {
                        daten.SetzeFbl(fbl);
                    }

                    // The metadata records which front end wrote the file: the script in batch,
                    // the tool otherwise.
                    akonv.SetzeMetadaten(eMetadaten.Anwendungsprogramm, IstBatch ? "OKSTRA-Skript" : "OKSTRA-Werkzeug");

                    if (!IstBatch)
                    {
                        // A new ProgressBar wraps the form's bar and label and is registered
                        // globally. The inner finally clears its display, nulls the field and
                        // removes the registration.
                        fortschritt = new Oklabi_NET.ProgressBar(fortschr, labelProgress);
                        Umgebung.Registriere(fortschritt);
                        // ..... der SQL-Konverter hat einen zusätzlichen Fortschrittswächter, der notwendig wird,
                        // ..... wenn die ProgressBar umgedeutet wird (z.B. bei SQL-Ausgabe mit Tabellenzahl auf der Bar).
                        if (bSqlite)
                        {
                            (akonv as SQLAusgabeKonverter).SetzeFortschrittswaechter(fortschritt);
                        }
                    }
                    else if (BatchFortschritt != null)
                    {
                        // In batch, the caller's BatchFortschritt is registered instead. The inner
                        // finally only resets its display and does not unregister it.
                        Umgebung.Registriere(BatchFortschritt);
                        // ..... der SQL-Konverter hat einen zusätzlichen Fortschrittswächter, der notwendig wird,
                        // ..... wenn die ProgressBar umgedeutet wird (z.B. bei SQL-Ausgabe mit Tabellenzahl auf der Bar).
                        if (bSqlite)
                        {
                            (akonv as SQLAusgabeKonverter).SetzeFortschrittswaechter(BatchFortschritt);
                        }
                    }

                    // Der Abbruchbutton.
                    buttonStop.Enabled = true;
                    // The abort button is registered globally for every format. Only the SQL
                    // converter also receives it directly as its abort signal.
                    cancel = new CancelButton(buttonStop);
                    Umgebung.Registriere(cancel);
                    // Compression is an else branch, so it applies only to XML and CTE and never
                    // to SQLite.
                    if (bSqlite)
                    {
                        if (fbl != null)
                        {
                            akonv.SetzeFblVersion(fbl.GibFblVersion());
                        }
                        (akonv as SQLAusgabeKonverter).SetzeAbbruchsignal(cancel);
                    }
                    else if (Komprimiere)
                    {
                        akonv.Komprimiere(true);
                    }

                    // This inner try/finally restores the profile and resets the cursor, button
                    // and progress even if Entlade throws. The exception then reaches the outer
                    // catch.
                    try
                    {
                        ZeigeWarteCursor(this, true);
                        // ... Datendimension nur setzen, falls sie nicht -1 ist.
                        if (dimension != -1) akonv.SetzeDimension(dimension);

                        // A dataset takes precedence over profil. SchreibeTabellen runs only for
                        // SQLite when no dataset exists but a profile does.
                        if (daten != null)
                        {
                            akonv.Entlade(daten);   // Bestand entladen.
                        }
                        else if (bSqlite && profil != null)   // falls kein Bestand da ist ... aber immerhin Profil vorhanden.
                        {
                            (akonv as SQLAusgabeKonverter).SchreibeTabellen(profil);
                        }

                        // Setting akonv to null after Vernichte keeps the outer finally from
                        // destroying the converter a second time.
                        akonv.Vernichte();
                        akonv = null;
                    }
                    finally
                    {
                        // This restores the profile captured before the profile block, including
                        // null.
                        if (daten != null) daten.SetzeProfil(gehalteneProfil);

                        ZeigeWarteCursor(this, false);

                        buttonStop.Enabled = false;
                        // Clearing cancel, the status box and the global abort registration
                        // returns the form to its idle state.
                        if (cancel != null)
                        {
                            cancel = null;
                            textBoxStatus.BackColor = SystemColors.Control;
                            textBoxStatus.Text = "";
                            Umgebung.Registriere((Abbruchsignal)null);
                        }
                        if (!IstBatch)
                        {
                            if (fortschritt != null)
                            {
                                // Reporting 0 steps clears the bar before the watcher is
                                // unregistered.
                                fortschritt.Melde(0, eFortTyp.Schritte);  // Anzeige soll gelöscht werden.
                                fortschritt = null;
                                Umgebung.Registriere((Fortschrittswaechter)null);
                            }
                        }
                        else if (BatchFortschritt != null)
                        {
                            BatchFortschritt.Melde(0, eFortTyp.Schritte);  // Anzeige soll gelöscht werden.
                        }
                    }
                }
                else
                {
                    Fehlermeldung.Information("Das Ausgabeformat kann nicht interpretiert werden.");
                }
            }
            catch (Exception ea)
            {
                // Library exceptions of type Ausnahme supply their own message text, while others
                // use Message. Every error ends as a warning and is not rethrown.
                string msg = NavigatorObjekt.PrüfeTyp(ea, typeof(Ausnahme)) ? (ea as Ausnahme).GibMeldungstext() : ea.Message;
                Fehlermeldung.Warnung("Fehler beim Entladen eines Datenbestandes: " + msg);
            }
            finally
            {
                if (ausgabe != null)
                {
                    // Only the SQL log was opened in this method, so only it is closed before
                    // being destroyed. XML and CTE files are only destroyed.
                    if (bSqlite)
                    {
                        ausgabe.Schliesse();
                    }
                    ausgabe.Vernichte();
                }

                if (konkordanz != null)
                {
                    konkordanz.Vernichte();
                }

                if (akonv != null)
                {
                    akonv.Vernichte();
                }

                // ... Abschlussmeldung.
                Umgebung.Melde(-1, "", eMeldTyp.Protokoll, eProtokollTyp.Erfolg);

                // Restoring basename undoes the name derived for the SQL log, so the next export
                // starts from the previous value.
                basename = baseNameHold;
            }
        }

        /// <summary>
        /// Öffnet den Profileditor.
        /// </summary>
        /// <param name="sender">Der auslösende Button.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void openProfilEditor_Click(object sender, EventArgs e)
        {
            // The editor is launched only when this form is not itself the profile editor. It must
            // be "OKSTRA-Profileditor.exe" in the start directory, and if that file is missing
            // nothing happens.
            if (!IstProfilEditor)
            {
                string pfadOkw = AppDomain.CurrentDomain.BaseDirectory;
                if (!pfadOkw.EndsWith("\\")) pfadOkw += "\\";
                pfadOkw += "OKSTRA-Profileditor.exe";
                if (File.Exists(pfadOkw)) ZeigeDateiAn(pfadOkw, "Profileditor");
            }
        }

        /// <summary>
        /// Öffnet das Menü-Ansicht je nach Flag <see cref="kannOKSTRA">kannOKSTRA</see>.
        /// </summary>
        /// <param name="sender">Der auslösende Menücontrol.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void ansicht_DropDownOpening(object sender, EventArgs e)
        {
            // Visibility is recomputed every time the menu opens, so a change of kannOKSTRA takes
            // effect on the next opening.
            fachbedeutungenToolStripMenuItem.Visible = kannOKSTRA;
            fBAusDateiToolStripMenuItem.Visible = kannOKSTRA;
        }

        /// <summary>
        /// Öffnet das Menü-Ladeformate je nach Flag <see cref="kannOKSTRA">kannOKSTRA</see>.
        /// </summary>
        /// <param name="sender">Der auslösende Menücontrol.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void laden_DropDownOpening(object sender, EventArgs e)
        {
            // The WFS load entry is tied to kannOKSTRA and is recomputed on each opening.
            wFSToolStripMenuItem.Visible = kannOKSTRA;
        }

        /// <summary>
        /// Öffnet das Menü-Ausgabeformate je nach Flag <see cref="kannCTE">kannCTE</see>.
        /// </summary>
        /// <param name="sender">Der auslösende Menücontrol.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void entladen_DropDownOpening(object sender, EventArgs e)
        {
            // Abfrage z.B. beim Öffnen des Menüs "Ausgeben".
            if (kannCTE)
            {
                // CTE entries appear when the loaded bestand1 is OKSTRA with a major version below
                // 2. They also appear, with any dataset, when CteNurFuerOKSTRA_2 is off and
                // ExportCTEmit3DGraphPolygon is on, because && binds tighter than ||. Example: no
                // dataset, false and true gives visible; an OKSTRA 2 dataset with
                // CteNurFuerOKSTRA_2 on gives hidden.
                if ((bestand1 != null && bestand1.GibVersion().GibFachdatenmodell().GibName() == "OKSTRA" && bestand1.GibVersion().GibHauptversion() < 2)
                    || !Umgebung.GibEinstellung<bool>(eEinstellung.CteNurFuerOKSTRA_2) && Umgebung.GibEinstellung<bool>(eEinstellung.ExportCTEmit3DGraphPolygon))
                {
                    cTEFormatToolStripMenuItem.Visible = true;
                    komprimierenCTEToolStripMenuItem.Visible = true;
                }
                else
                {
                    cTEFormatToolStripMenuItem.Visible = false;
                    komprimierenCTEToolStripMenuItem.Visible = false;
                }
            }
            else
            {
                // ... Ohne CTE-Fähigkeit gibt es keinen CTE-Export:
                cTEFormatToolStripMenuItem.Visible = false;
                // Without kannCTE, both CTE entries are hidden regardless of the dataset or
                // settings.
                komprimierenCTEToolStripMenuItem.Visible = false;
            }
        }

        /// <summary>
        /// Lädt die OKSTRA-Datei und ist z.B. zur Batchsteuerung nutzbar.
        /// </summary>
        /// <param name="sender">Der auslösende Button.</param>
        /// <param name="fortschr">Ansage des Fortschritts, sonst wird Statusmeldung benutzt.</param>
        /// <param name="profil">Ggf. Profilansage für den Batch, sonst Benutzerwahl oder Ladeeinstellung.</param>
        public void LadeOkstraDatei(object sender, Fortschrittswaechter fortschr, Profil profil)
        {
            // This overload passes false for bSqlite, so SQLite is chosen only from a ".db" or
            // ".sqlite" file name.
            LadeOkstraDatei(sender, false, fortschr, profil);
        }

        /// <summary>
        /// Lädt die OKSTRA-Datei und ist z.B. zur Batchsteuerung nutzbar.
        /// </summary>
        /// <param name="sender">Der auslösende Button.</param>
        /// <param name="bSqlite">Ansage des Bestands als SQLite.</param>
        /// <param name="fortschr">Ansage des Fortschritts, sonst wird Statusmeldung benutzt.</param>
        /// <param name="profil">Ggf. Profilansage für den Batch, sonst Benutzerwahl oder Ladeeinstellung.</param>
        public void LadeOkstraDatei(object sender, bool bSqlite, Fortschrittswaechter fortschr, Profil profil)
        {
            // fLesen is the file handed to LadeDatei, and asSqlite tells LadeDatei to treat it as
            // a database.
            string fLesen = null;
            // ... Der Wunsch auf SQLite gilt auch für Dateibestände.
            bool asSqlite = false;

            // Im Batch wird die Datei im sender mitgeliefert.
            if (IstBatch && sender.GetType().Equals(typeof(string)))
            {
                // In batch the file name arrives as a string sender, and a ".db" or ".sqlite"
                // ending switches to SQLite. Any other sender, or interactive use, opens the
                // dialog instead.
                try
                {
                    fLesen = (string)sender;
                    if (bSqlite)
                    {
                        asSqlite = true;
                    }
                    else
                    {
                        if (fLesen.ToLower().EndsWith(".db") || fLesen.ToLower().EndsWith(".sqlite"))
                        {
                            asSqlite = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = e.Message;
                }
            }
            // Interaktiv wird die Datei im Öffnen-Dialog gewählt.
            else
            {
                // Nutzdatei-Dateitypen.
                string filter = "OKSTRA-Dateien (*.xml;*.cte)|*.xml;*.cte|XML-Dateien (*.xml;*.xml.gz)|*.xml;*.xml.gz|CTE-Dateien (*.cte;*.cte.gz)|*.cte;*.cte.gz|SQLite-Dateien (*.db;*.sqlite)|*.db;*.sqlite";

                // Dateinamen des Eingabedatenbestands holen.
                fLesen = WähleDateiAus(" (OKSTRA-Daten)", filter, "", false);
            }

            // With no name there is nothing to load, so the method reports this and returns
            // without touching the batch fields.
            if (fLesen == null || fLesen.Length == 0)
            {
                Fehlermeldung.Information("Keine Datei ausgewählt, Abbruch der Aktion.");
                return;
            }

            // Interactively, the database type is likewise recognised from the extension, because
            // the dialog filter mixes all formats.
            if (!IstBatch)
            {
                if (fLesen.ToLower().EndsWith(".db") || fLesen.ToLower().EndsWith(".sqlite"))   // das "*.gz"-Schema ist in diesem Fall auch nicht sinnvoll
                {
                    asSqlite = true;
                }
            }

            try
            {
                // In batch, the profile and progress watcher are handed to LadeDatei through the
                // fields batchProfil and batchProgress. Bestand is cleared first so a failed load
                // leaves no earlier dataset behind.
                if (IstBatch)
                {
                    batchProfil = profil;
                    batchProgress = fortschr;
                    Bestand = null;  // falls der kommende Ladevorgang scheitert
                }
                // Batch and dialog loads never insert into an existing dataset and never request
                // the SQL log. The asSqlite flag is the only format hint passed.
                LadeDatei(sender, new EventArgs(), false, fLesen, false, asSqlite, false);
            }
            finally
            {
                // The batch fields are reset even if LadeDatei throws, so later loads do not
                // inherit this profile or watcher.
                if (IstBatch)
                {
                    batchProfil = null;
                    batchProgress = null;
                }
            }
        }

        /// <summary>
        /// Führt den Prüfsummenvergleich für eine OKSTRA-Datei aus.
        /// </summary>
        /// <param name="sender">Der auslösende Button.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void checkFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Compressed files can be chosen explicitly, because the checksum is compared on XML
            // and CTE files in either form.
            string filter = "OKSTRA-Dateien (*.xml;*.cte)|*.xml;*.cte|XML-Dateien (*.xml)|*.xml|XML.GZ-Dateien (*.xml.gz)|*.xml.gz|CTE-Dateien (*.cte)|*.cte|CTE.GZ-Dateien (*.cte.gz)|*.cte.gz";
            string fCheck = WähleDateiAus(filter);

            if (fCheck == null || fCheck.Length == 0)
            {
                Fehlermeldung.Information("Keine Datei ausgewählt, Abbruch der Aktion.");
                return;
            }

            DateiEingabe eingabe = null;

            try
            {
                ZeigeWarteCursor(this, true);

                // eingabe is destroyed in the finally even when the comparison throws.
                eingabe = DateiEingabe.Erzeuge(fCheck);

                string vorhanden = "";
                string erzeugt = "";

                // Progress and abort are set up only interactively. The finally removes them under
                // the same condition.
                if (!IstBatch)
                {
                    fortschritt = new Oklabi_NET.ProgressBar(progressBar1, labelProgress);
                    Umgebung.Registriere(fortschritt);
                    buttonStop.Enabled = true;
                    cancel = new CancelButton(buttonStop);
                    Umgebung.Registriere(cancel);
                }

                // Prüfsummenvergleich ausführen.
                Umgebung.Melde(-1, "Bestimme Prüfsumme für Datei " + fCheck, eMeldTyp.Protokoll);
                // VergleichePruefsumme fills vorhanden with the checksum found in the file and
                // erzeugt with the computed one. A false result is either a user abort or a
                // mismatch.
                if (!eingabe.VergleichePruefsumme(ref vorhanden, ref erzeugt))
                {
                    // Der Vergleich ist gescheitert.
                    if (cancel != null && cancel.Empfange())
                    {
                        if (!IstBatch)
                        {
                            MessageBoxShow("Abbruch der Prüfsummenbildung durch den Benutzer.",
                                        "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                        }
                    }
                    else
                    {
                        // An empty vorhanden means the file carried no checksum, and the message
                        // then says so. Example: "Datei enthält: <keine Prüfsumme erkannt>".
                        string meldung = "Der Vergleich der Prüfsumme ist fehlgeschlagen.\n  Datei enthält: " 
                            + (vorhanden.Length > 0 ? vorhanden : "<keine Prüfsumme erkannt>")
                            + "\n  Prüfsumme ist: " + erzeugt;
                        if (!IstBatch)
                        {
                            MessageBoxShow(meldung, "Warnung",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
                        }
                        // Success and failure are also sent to Umgebung, so batch runs see the
                        // result without a dialog.
                        Umgebung.Melde(-1, meldung, eMeldTyp.Fehler);
                    }
                }
                else
                {
                    string meldung = "Der Prüfsummenvergleich war erfolgreich.\n  Prüfsumme ist: " + erzeugt;
                    if (!IstBatch)
                    {
                        MessageBoxShow(meldung, "Information",
                            MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                    }
                    Umgebung.Melde(-1, meldung, eMeldTyp.Protokoll);
                }
            }
            catch (Ausnahme es)
            {
                // Only Ausnahme is caught here. Other exceptions pass through after the finally
                // has restored the form.
                string meldung = "Fehler beim Prüfsummenvergleich. Meldung:\n" + Ausnahme.GibAusnahmeText(es);
                if (!IstBatch)
                {
                    MessageBoxShow(meldung, "Warnung",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
                }
                Umgebung.Melde(-1, meldung, eMeldTyp.Fehler);
            }
            finally
            {
                if (!IstBatch)
                {
                    buttonStop.Enabled = false;
                    if (cancel != null)
                    {
                        cancel = null;
                        textBoxStatus.BackColor = SystemColors.Control;
                        textBoxStatus.Text = "";
                        Umgebung.Registriere((Abbruchsignal)null);
                    }
                    if (fortschritt != null)
                    {
                        fortschritt.Melde(0, eFortTyp.Schritte);  // Anzeige soll gelöscht werden.
                        fortschritt = null;
                        Umgebung.Registriere((Fortschrittswaechter)null);
                    }
                }
                // The wait cursor is reset in batch as well, since it was set outside the IstBatch
                // check.
                ZeigeWarteCursor(this, false);
                if (eingabe != null) eingabe.Vernichte();
            }
        }

        /// <summary>
        /// Öffnet einen OKSTRA-Datenbestand. Unterscheidet XML- oder CTE-Dateiformat. Nutzt Klasse
        /// <see cref="NavigatorForm">NavigatorForm</see>.
        /// </summary>
        /// <param name="sender">Der auslösende Button.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void ÖffneDatei_Click(object sender, EventArgs e)
        {
            // The insert flag is set only for fürDateiToolStripMenuItem. SQLite is always false
            // here, so the file is read as XML or CTE, compressed or not.
            bool bEinfuege = object.Equals(sender, fürDateiToolStripMenuItem);

            string filter = "OKSTRA-Dateien (*.xml;*.cte)|*.xml;*.cte|XML-Dateien (*.xml)|*.xml|XML.GZ-Dateien (*.xml.gz)|*.xml.gz|CTE-Dateien (*.cte)|*.cte|CTE.GZ-Dateien (*.cte.gz)|*.cte.gz";
            string fLesen = WähleDateiAus(filter);

            if (fLesen == null || fLesen.Length == 0)
            {
                Fehlermeldung.Information("Keine Datei ausgewählt, Abbruch der Aktion.");
                return;
            }

            // Loading without the SQL log, and with the insert flag chosen above, is delegated to
            // LadeDatei.
            LadeDatei(sender, e, bEinfuege, fLesen, false, false, false);
        }

        /// <summary>
        /// Lädt einen Datenbestand aus einer SQLite-Datenbank. Nutzt Klasse
        /// <see cref="NavigatorForm">NavigatorForm</see>.
        /// </summary>
        /// <param name="sender">Der auslösende Button.</param>
        /// <param name="e">Die Eventargumente.</param>
        private void sQLiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Strg+Umschalt schaltet das Protokoll ein:
            bool mitSqlProtokoll = (Control.ModifierKeys == (Keys.Shift | Keys.Control))
                || object.Equals(sender, loadSpatiaLiteDBMitProtokoll);
            // Besides Shift+Ctrl, only loadSpatiaLiteDBMitProtokoll requests the log. The insert
            // flag comes from the same menu item as for file loads.
            bool bEinfuege = object.Equals(sender, fürDateiToolStripMenuItem);

            string filter = "SQLite-Dateien (*.db;*.sqlite)|*.db;*.sqlite|SQLite-Dateien (*.db)|*.db|SQLite-Dateien (*.sqlite)|*.sqlite";
            string fLesen = WähleDateiAus(filter);

            if (fLesen == null || fLesen.Length == 0)
            {
                Fehlermeldung.Information("Keine Datenbank-Datei ausgewählt, Abbruch der Aktion.");
                return;
            }

            // LadeDatei receives true for SQLite and mitSqlProtokoll as the log request.
            LadeDatei(sender, e, bEinfuege, fLesen, false, true, mitSqlProtokoll);
        }
    }
}
