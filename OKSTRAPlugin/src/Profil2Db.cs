/*
 * Builds or checks PostgreSQL tables for a data profile chosen in the host. FuehreAus takes the
 * profile and host window from the Parameter array, opens the connection, reads stored metadata
 * and lets the user choose encoding, spatial reference, dimension, geometry style and a log file
 * in a dialog. In build mode it confirms deletion, clears tables, stores metadata and creates a
 * table per qualifying profile object type through Okstra2Db. In check mode it compares the stored
 * object types, and the source and target classes of the relation table, with the profile and logs
 * those not allowed. Connection, cancel flag and object type list live in fields across these
 * steps, and finally always closes connection and progress.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;

using OKSTRAWerkzeug;
using Oklabi_NET;

using Npgsql;

namespace OKSTRAPlugin
{
    /// <summary>
    /// Plugin zum Aufbau einer Profildatenbank.
    /// Das OKSTRA-Datenmodell 1.3 lässt sich auf der Desktopdatenbank oder/und einer Datenbankinstanz des Postgresql-Datenbanksystems
    /// abbilden. Über Profile ist es möglich, einen selektierten Teil des gesamten Datenmodells abzubilden.
    /// </summary>
    public class Profil2Db : IPlugin
    {
        /// <summary>
        /// String des Standardencodings.
        /// </summary>
        private string ENCODING = "UTF8";

        /// <summary>
        /// Zu verwendendes Geodätische Bezugsystem der Tabellenspalten und Referenzierungssysteme.
        /// </summary>
        private int    SRS = 25832;

        /// <summary>
        /// Standard-Konstruktor.
        /// </summary>
        public Profil2Db()
        {
            Sichtbarkeit = true;
            Anzeige = false; // Nachfolgende DLL-Verarbeitung
        }

        /// <summary>
        /// Ausführungsmethode.
        /// Ziel ist das Anlegen und Bearbeiten von Metadaten und Datenbanktabellen in einer Datenbank gemäß des im Navigator 2021 gewählten Profils.
        /// </summary>
        /// <param name="bs">Zu verarbeitender Datenbestand</param>
        /// <param name="parms">Parameter aus Navigator.ini, erstes Element im Array ist die gewählte Operation, die folgenden können Auswahlen und Vorgabewerte für Dialoge sein.
        /// Ausgewertet wird derzeit nur die Operation. Dössibe löst die Initialisierung oder Pflege der Datenbank aus. </param>
        /// <param name="progress">Fortschrittsanzeige.</param>
        /// <param name="cancel">Abbruchsignal</param>
        /// <returns>Ergebnisse</returns>
        public ArrayList FuehreAus(Datenbestand bs, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
        {
            // Stays null on every path, so the caller never gets a result list. Outcomes are
            // reported only through message boxes and the log.
            ArrayList erg = null;

            // Datenbestand ist optional
            Datenbestand bestand = bs;
            // The type checks use exact GetType equality, so a subclass of Datenbestand in this
            // slot is not taken. Slot 2 is consulted only when no dataset was passed and slot 1
            // gave none.
            if (Parameter != null && Parameter.Length > 1 && Parameter[1] != null &&
                Parameter[1].GetType() == typeof(Oklabi_NET.Datenbestand))
            {
                bestand = (Oklabi_NET.Datenbestand)Parameter[1];
            }
            if (bestand == null && Parameter != null && Parameter.Length > 2 && Parameter[2] != null &&
                Parameter[2].GetType() == typeof(Oklabi_NET.Datenbestand))
            {
                bestand = (Oklabi_NET.Datenbestand)Parameter[2];
            }

            // Profil kann dabei sein, wenn durch Rückrufe des Navigators aufgerufen.
            Oklabi_NET.Profil p = null;
            // The profile must arrive in slot 3 of Parameter, because the parms strings carry only
            // the menu choice.
            if (Parameter != null && Parameter.Length > 3 && Parameter[3] != null &&
                Parameter[3].GetType() == typeof(Oklabi_NET.Profil))
            {
                p = (Oklabi_NET.Profil)Parameter[3];
            }

            // Ohne Profil kann das Plugin nicht funktionieren
            if (p == null)
            {
                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Kein Profil gewählt. Der Vorgang wird abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                return erg;
            }

            // Parameter für Aufruf des Hauptformulars
            OKSTRAWerkzeug.OKSTRAWerkzeug w = null;
            // Slot 4 is optional. Without it the dialog is built with a null tool and no wait
            // cursor is shown.
            if (Parameter != null && Parameter.Length > 4 && Parameter[4] != null &&
                Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug))
            {
                w = (OKSTRAWerkzeug.OKSTRAWerkzeug)Parameter[4];
            }

            // Declared outside the try so that the finally block can close the connection after
            // any early return.
            DBVerbindung verb = null;

            // Wahl der Bearbeitungsmodus
            bool RESET       = parms != null && parms.Length > 0 && parms[0].StartsWith("Tabellen für Profil erstellen"),    // Alle vorhandenen Daten löschen
                 NUR_PROFILE = RESET ? parms[0].Contains("(nur Profil-Eigenschaften)") : false;     // Nur Profil-Eigenschaften übernehmen

            // Every return from here on passes through finally, which resets the cursor, detaches
            // the log, closes the connection and closes the progress display.
            try
            {
                // Vorbereiten des Protokolls usw.
                Umgebung.Melde(-1, "Bereite Verbindung vor...", eMeldTyp.ZeigeStatus, eProtokollTyp.nurFenster);

                // Metadaten lesen
                verb = DBVerbindung.GibPGVerbindung;

                // VERBOSE is false and this class never assigns it, so the connection always gets
                // false here.
                verb.Verbose = VERBOSE;

                // On failure nothing in the database has been changed yet.
                if (!verb.PGÖffne(true))
                {
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Verbindung mit der Datenbank.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                    return erg;
                }

                if (progress != null)
                {
                    progress.Melde(0, eFortTyp.Normal);
                }

                metadata = new DBMetadaten();
                // ENCODING is passed by reference, so the stored metadata may replace the default
                // before versions and object types are read with it.
                metadata.Verbinde(verb, ref ENCODING);

                ArrayList versionen = metadata.gibVersionen(verb, verb.Zwischentabelle, ENCODING);

                // Zuerst auf das neue Format prüfen
                Oklabi_NET.Version vers = p.GibVersion();
                string vTxt = vers.GibText();
                bool hatZT = metadata.HatZwischentabelle;
                // Only in the old metadata format does the stored version list decide the outcome.
                // If any stored version has the same text as the profile's version, the relation
                // table counts as present. Every listed version is released with Vernichte right
                // after the comparison, so none of them may be used later.
                if (metadata.AltesFormat && versionen.Count > 0)
                {
                    IEnumerator ien = versionen.GetEnumerator();
                    while (ien.MoveNext())
                    {
                        Oklabi_NET.Version v = (Oklabi_NET.Version)ien.Current;
                        if (v.GibText() == vTxt)
                        {
                            hatZT = true;
                        }
                        v.Vernichte();
                    }
                }

                // Informationen für den Dialog, Metadaten in Zwischentabelle anlegen
                versionen = new ArrayList();
                // The list is rebuilt so that the dialog offers only the profile's version.
                versionen.Add(p.GibVersion());    // Profilversion ist bereits angemeldet...

                // RESET tells the dialog whether tables are to be built or only checked.
                DBAuswahl ausw = new DBAuswahl(verb.Beschreibung, RESET, w);

                // Express oder BLOB-Geometrie?
                ausw.ExpressGeometrie = false; // Standard ist BLOBS;

                ausw.SetzeVersionen(versionen);

                // Dimension aus letzter Bearbeitung
                ausw.Dimension = metadata.Dimension;

                ausw.Befülle(metadata);

                DialogResult res = ausw.ShowDialog();
                // Detaches the versions from the closed dialog. Its other settings are still read
                // below.
                ausw.SetzeVersionen(null);

                if (ausw.IstAbgebrochen)
                {
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die Tabellenerzeugung wird auf Wunsch des Benutzers abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                    return erg;
                }
                else
                {
                    // Metadaten vom Benutzer bestimmt
                    metadata.Dimension = ausw.Dimension;
                    // From here on, SRS and ENCODING hold the dialog's values rather than the
                    // initial field values, and Okstra2Db receives these values.
                    SRS = (int)ausw.GewähltesSRS;
                    ENCODING = ausw.GewählteKodierung;
                    // The local RESET, not this field, decides below between building and
                    // checking. The field combines the menu choice with the dialog's overwrite
                    // option.
                    this.RESET = RESET || ausw.Überschreiben;
                    // Cleared because the instance and its flag outlive a run. A cancel left over
                    // from an earlier run would otherwise be reported again when no cancel signal
                    // is passed.
                    CANCELLED = false;

                    // Protokolldatei?
                    if (ausw.Protokollieren)
                    {
                        String prot = ausw.Protokolldatei;
                        FileInfo fi = new FileInfo(prot);
                        if (fi.Exists)
                        {
                            DialogResult dres = OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die Protokolldatei existiert bereits. Wollen Sie die vorhandene Datei überschreiben?", "Protokoll überschreiben?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No);
                            // Declining to overwrite ends the whole run before any table is
                            // created or cleared.
                            if (dres == DialogResult.No)
                            {
                                return erg;
                            }
                        }
                        // The file is opened with append set to false, so an accepted existing
                        // file is replaced. On .NET Framework, Encoding.Default is the system's
                        // ANSI code page.
                        verb.Protokoll = new StreamWriter(prot, false, Encoding.Default);
                    }

                    // Angepasste Metadaten speichern, aber nur im "Neuaufbau"
                    if (!hatZT)
                    {
                        // The relation table is created only when none was found and tables are
                        // being built. In check mode a missing table is not created here.
                        if (RESET)
                        {
                            string tblDefinition = "", tblWarnung = "";
                            string dbDef = Okstra2Db.ErzeugeZwischentabellendefinition(metadata, vers, ENCODING, ref tblDefinition, ref tblWarnung);

                            dbDef = dbDef + "\n" + tblDefinition;
                            // A negative result is treated as failure and ends the run before any
                            // cleanup happens.
                            if (verb.PGDatenÄndern(dbDef) < 0)
                            {
                                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Anlegen der Zwischentabelle für die Relationen.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                                return erg;
                            }
                        }
                    }
                }

                Umgebung.Melde(-1, "Suche vorhandene Objektarten...", eMeldTyp.ZeigeStatus, eProtokollTyp.nurFenster);
                if (w != null)
                {
                    NavigatorForm.ZeigeWarteCursor(w, true);
                }
                // A version already stored in the database is kept. The profile's version is used
                // only when none is stored.
                if (metadata.OkstraVersion == null)
                {
                    metadata.OkstraVersion = vers;
                }
                string profilname = p.GibName();
                // A standard profile is recorded as its name, a space and its version text, so
                // different versions of it stay apart in metadata and log.
                if (p.IstStandardprofil())
                {
                    profilname = profilname + " " + p.GibVersion().GibText(true);
                }
                metadata.Profilname = profilname;
                
                // The old format reads object types from the relation table, while the newer one
                // reads them from stored metadata. The check loop below casts the keys to string
                // and allows null values.
                objektartListe = metadata.AltesFormat ? metadata.gibObjektarten(verb, vers, verb.Zwischentabelle, true, ENCODING) : metadata.GibObjektarten(ENCODING, false);

                // Objektartenliste aufnehmen und Zwischentabelle  schreiben
                Umgebung.Melde(-1, "Suche Objektarten im Profil...", eMeldTyp.ZeigeStatus, eProtokollTyp.nurFenster);

                // OBJEKTARTEN
                int anzObjektarten = RESET ? p.GibAnzahlObjektarten() : objektartListe.Count;
                // Example: 250 object types give 0.4 per type, so the cumulative percentage
                // reaches 100 after the last type. A count of zero is treated as one to avoid
                // dividing by zero.
                double inc = 100.0 / (anzObjektarten > 0 ? anzObjektarten : 1), prz = 0;

                if (progress != null)
                {
                    progress.Melde(0, eFortTyp.Normal);
                }

                // Tabellen erzeugen oder prüfen?
                if (RESET)
                {
                    // Datenbanktabellen anlegen

                    // Daten löschen?
                    if (OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Alle Daten in der Datenbank werden gelöscht. Wollen Sie die vorhandenen Daten löschen?", "Daten löschen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.No)
                    {
                        // Declining leaves the database as it was, apart from a relation table
                        // that may have been created above.
                        return erg;
                    }

                    Umgebung.Melde(-1, "Datenbank aufräumen...", eMeldTyp.ZeigeStatus, eProtokollTyp.nurFenster);
                    // verb is passed by reference, so cleanup may replace the connection object
                    // that finally later closes. A false result ends the run.
                    if (!Okstra2Db.BereinigeTabellen(ref verb, metadata, vers, objektartListe, progress, ENCODING))
                    {
                        return erg;
                    }
                    // Metadata is written only after cleanup has succeeded.
                    metadata.Schreibe(ENCODING); // neue Objektarten

                    // Datenbanktabellen anlegen
                    string profildateiname = "<ohne>";
                    // A standard profile has no file and logs "<ohne>". An existing file is logged
                    // by name only, a missing one with its full path, and a path that FileInfo
                    // rejects as "<Datei fehlt>".
                    if (!p.IstStandardprofil())
                    {
                        profildateiname = p.GibDateiname();
                        try
                        {
                            FileInfo pfi = new FileInfo(profildateiname);
                            if (pfi.Exists)
                            {
                                profildateiname = pfi.Name;
                            }
                        }
                        catch (Exception ex)
                        {
                            string f = ex.Message; // Einfach nur die Datei nehmen, sofern sie nicht fehlt
                            profildateiname = "<Datei fehlt>";
                        }
                    }
                    Umgebung.Melde(-1, "Beginne Erzeugung der Datenbanktabellen für Profil \"" + profilname + "\" (Datei " + profildateiname + ")", eMeldTyp.ZeigeStatus, eProtokollTyp.ausnahme);

                    // NUR_PROFILE is true only for the menu entry limited to profile properties.
                    // SRS and ENCODING are the values chosen in the dialog.
                    Okstra2Db o2d = new Okstra2Db(metadata, new SortedList(), p, NUR_PROFILE, true, ENCODING, SRS);
                    o2d.ExpressGeometrie = ausw.ExpressGeometrie;

                    // "Hauptschleife" - falls die Klassen bereits vorhanden sind, bleiben diese uneverändert
                    Enumerator enu = p.GibObjektarten();

                    string z = "Erzeuge Tabellen... ";
                    Umgebung.Melde(-1, z, eMeldTyp.ZeigeStatus, eProtokollTyp.nurFenster);
                    
                    while (enu.MoveNext())
                    {
                        // The cumulative percentage rises even for object types that are skipped
                        // below, so it still reaches 100.
                        prz += inc;

                        if (progress != null)
                        {
                            progress.Melde((int)prz, eFortTyp.inkrement);
                        }

                        if (cancel != null)
                        {
                            // The assignment stores the cancel signal in the field and tests it at
                            // once, so the report after the loop sees the same value.
                            if (CANCELLED = cancel.Empfange())
                            {
                                break;
                            }
                        }

                        Objektart o = (Objektart)enu.Current;
                        // Key tables, conceptual types and enumerations never get a table.
                        if (o.IstSchluesseltabelle() || o.IstKonzeptionell() || o.IstAufzaehlung())
                        {
                            continue;    // Ignorieren
                        }

                        // Geometry schema types and direct_position get tables only when Express
                        // geometry was chosen in the dialog. Otherwise BLOB geometry is used,
                        // which is the preset default.
                        if (o.GibSchemaname().IndexOf("Geometrieschema") >= 0 || o.GibName() == "direct_position")
                        {
                            if (!ausw.ExpressGeometrie)
                            {
                                continue;
                            }
                        }

                        // A failure stops the run. Tables created for earlier object types stay,
                        // and the cleanup done above is not undone.
                        if (!Okstra2Db.PrüfeObjektartTabelle(o2d, verb, o))
                        {
                            OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Anlegen der Tabelle für die Objektart " + o.GibName(), "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                            return erg;
                        }
                    }
                    // A cancelled build still logs the closing message below.
                    if (CANCELLED)
                    {
                        z = "Das Anlegen der Datenbanktabellen wurde abgebrochen.";
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(z, "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
                        Umgebung.Melde(-1, z, eMeldTyp.WARNUNG, eProtokollTyp.ausnahme);
                    }

                    Umgebung.Melde(-1, "Beende Erzeugung der Datenbanktabellen für Profil \"" + profilname + "\" (Datei " + profildateiname + ")", eMeldTyp.ZeigeStatus, eProtokollTyp.ausnahme);
                }
                else
                {
                    string indent = "   ";

                    // Hashmap der verbotenen Objektarten beim Vergleich mit der Datenbank
                    Hashtable verboten = new Hashtable();

                    // Alle vorhandenen Objektarten bewerten
                    Umgebung.Melde(-1, "Prüfe Objektarten in der Datenbank gegen das Profil", eMeldTyp.ZeigeStatus, eProtokollTyp.ausnahme);
                    // Walks the object types recorded in the database, not those of the profile.
                    // Each type that is not allowed is logged once under its list key.
                    IDictionaryEnumerator ien2 = objektartListe.GetEnumerator();
                    while (ien2.MoveNext())
                    {
                        prz = prz + inc;
                        if (progress != null)
                        {
                            progress.Melde((int)prz, eFortTyp.inkrement);
                        }

                        if (cancel != null)
                        {
                            if (CANCELLED = cancel.Empfange())
                            {
                                break;
                            }
                        }

                        Objektart o = (Objektart)ien2.Value;
                        // Null entries, allowed types and names already logged are skipped. The
                        // Hashtable serves as a set, and only its keys are ever read.
                        if (o == null || p.IstZugelassen(o) || verboten.ContainsKey((string)ien2.Key))
                        {
                            continue;
                        }

                        verboten.Add((string)ien2.Key, null);
                        Umgebung.Melde(-1, indent + "Objektart " + (string)ien2.Key + " ist nicht zugelassen", eMeldTyp.ZeigeStatus, eProtokollTyp.ausnahme);

                    }
                    if (CANCELLED)
                    {   // Abbruch
                        String z = "Die Überprüfung der Datenbanktabellen wurde abgebrochen.";
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(z, "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
                        Umgebung.Melde(-1, z, eMeldTyp.WARNUNG, eProtokollTyp.ausnahme);
                    }
                    else
                    {
                        // The relation table's name is the connection's base name plus a suffix
                        // taken from metadata and version, in the metadata's schema. It is queried
                        // only when the check was not cancelled.
                        string zwTab = metadata.GibTabelle(verb.Zwischentabelle + Okstra2Db.GibTabellensuffix(metadata, vers));

                        // Relationen "von-nach" auswerten
                        LiesVerboteneRelationen(verb, p, zwTab, "SOURCE", indent, ref verboten);
                        // Both columns share one set, so a class found in both, or already found
                        // in the pass above, is logged only once.
                        LiesVerboteneRelationen(verb, p, zwTab, "TARGET", indent, ref verboten);
                    }

                    // Zususmmenfassung
                    if (verboten.Count > 0)
                    {
                        // Shown only when something was found. A clean check gives no confirmation
                        // box.
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Es wurden Objektarten entdeckt, die im Profil nicht erlaubt sind. Bitte untersuchen Sie das Protokoll.", "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                    }
                }
            }
            catch (Exception ex)
            {
                // Library exceptions of type Ausnahme supply their own message text. Any other
                // exception shows its Message.
                string msgtxt = (OKSTRAWerkzeug.NavigatorObjekt.PrüfeTyp(ex, typeof(Oklabi_NET.Ausnahme))) ? (ex as Oklabi_NET.Ausnahme).GibMeldungstext() : ex.Message;
                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Zugriff auf die Datenbank. Die Meldung lautet:\n" + msgtxt, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
            }
            finally
            {
                // Runs after early returns as well, so the wait cursor is always switched back
                // off.
                if (w != null)
                {
                    NavigatorForm.ZeigeWarteCursor(w, false);
                }

                if (verb != null)
                {
                    // Detaches the log file before closing the connection. verb is null here only
                    // if the failure came before the connection was obtained.
                    verb.Protokoll = null;
                    verb.SchließePG();
                }
                verb = null;

                if (progress != null)
                {
                    // Closes the progress display and clears the status line, whether the run
                    // succeeded, was cancelled or failed.
                    progress.Melde(0, eFortTyp.Schließen);
                }
                Umgebung.Melde(-1, "", eMeldTyp.ZeigeStatus, eProtokollTyp.nurFenster);
            }

            return erg;
        }

        /// <summary>
        /// Nummer der Kategorie, wichtig für Untermenü.
        /// </summary>
        public String Kategorie
        {
            get { return "Datenbank";  }
        }

        /// <summary>
        /// [PluginDescription]
        /// </summary>
        public String Beschreibung
        {
            get { return "Profil"; }
        }

        /// <summary>
        /// [PluginGroup]
        /// </summary>
        public string Gruppe
        {
            get { return "Datenbank"; }
        }

        /// <summary>
        /// [PluginSubGroups]
        /// </summary>
        public string[] Untergruppen
        {
            get { return (new string[] { "Tabellen für Profil erstellen (alle Eigenschaften)", "Tabellen für Profil erstellen (nur Profil-Eigenschaften)", "vorhandene Tabellen gegen Profil prüfen" }); }
        }

        /// <summary>
        /// [PluginMultiMode]
        /// </summary>
        public bool Multibestand
        {
            get { return false; }
        }

        private bool anzeige = false;
        /// <summary>
        /// [PluginDisplay]
        /// </summary>
        public bool Anzeige
        {
            get { return anzeige; }
            set { anzeige = value; }
        }

        private bool sichtbarkeit = true;
        /// <summary>
        /// [PluginVisible]
        /// </summary>
        public bool Sichtbarkeit
        {
            get { return sichtbarkeit; }
            set { sichtbarkeit = value; }
        }

        private object[] parameter;
        /// <summary>
        /// [PluginPlugins]
        /// </summary>
        public object[] Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        private object[] ergebnis;
        /// <summary>
        /// [PluginPlugins]
        /// </summary>
        public object[] Ergebnis
        {
            get { return ergebnis; }
            set { ergebnis = value; }
        }

        /// <summary>
        /// Created anew in each run. It carries encoding, dimension, version, profile name and
        /// stored object types into Okstra2Db and the cleanup.
        /// </summary>
        private DBMetadaten metadata;

        /// <summary>
        /// Assigned in FuehreAus, while the mode decisions there read the local variable of the
        /// same name.
        /// </summary>
        private bool RESET = true;

        /// <summary>
        /// CANCELLED is written inside both loops and read right after them to choose the warning.
        /// </summary>
        private bool VERBOSE = false, CANCELLED = false;

        /// <summary>
        /// Filled in FuehreAus before either mode runs. Cleanup uses it in build mode, and the
        /// check loop walks it in check mode.
        /// </summary>
        private SortedList objektartListe;


        /// <summary>
        ///  Lesen aller verbotenen Objekt und Relationsarten.
        /// </summary>
        /// <param name="verb">Datenbankverbindung</param>
        /// <param name="profil">Zu prüfendes Profil</param>
        /// <param name="zwTab">Zwischentabelle</param>
        /// <param name="column">Spalte SOURCE, TARGET</param>
        /// <param name="indent">Eingezoogener Text für das Protokoll</param>
        /// <param name="verboten">Bereits gefundene, verbotene Objektarten</param>
        /// <returns>Verlaus</returns>
        private bool LiesVerboteneRelationen(DBVerbindung verb, Oklabi_NET.Profil profil, string zwTab, string column,
                                             string indent, ref Hashtable verboten)
        {
            if (profil == null)
            {
                // Without a profile nothing is read, and the result is false.
                return false;
            }

            Oklabi_NET.Version v = profil.GibVersion();
            // column and zwTab are placed into the statement as plain text, so they must be valid
            // identifiers. DISTINCT returns each class name only once per column.
            string s = "SELECT DISTINCT " + column + " FROM " + zwTab + ";";
            NpgsqlDataReader rdr = verb.PGDatenLesen(s, null);
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    try
                    {
                        // If reading the value or resolving the object type for the profile's
                        // version throws, the catch below drops that row and reading continues
                        // with the next one.
                        Objektart o = Objektart.Gib(rdr.GetString(0), v);
                        // Only configured types that the profile does not allow are recorded. The
                        // value stored here is false and null in the first pass, but only the keys
                        // are used.
                        if (o.IstKonfiguriert() && !profil.IstZugelassen(o))
                        {
                            string name = o.GibName();
                            // Names are keyed by GibName here, while the first pass used the keys
                            // of the object type list.
                            if (!verboten.ContainsKey(name))
                            {
                                verboten.Add(name, false);
                                Umgebung.Melde(-1, indent + "Objektart " + name + " ist nicht zugelassen", eMeldTyp.ZeigeStatus, eProtokollTyp.ausnahme);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string f = ex.Message;
                    }
                }
            }
            // The reader is closed after all rows. The result is true whenever a profile was
            // given, even if rows were skipped.
            rdr.Close();
            return true;
        }
    }
}
