/*
 * Runs the database menu entries of OKSTRAWerkzeug end to end against a live PostgreSQL server,
 * then checks what reached the database with psql. Each test opens a data file, queues answers on
 * a Dialoge instance and clicks a menu path through Klicke. The answers are used in order:
 * Verbindung fills the connection form (DBParameter), Auswahl the settings form (DBAuswahl), and
 * other steps answer file dialogs or message boxes. Each test writes into a fresh schema from
 * Schema. Assertions read the message-box texts collected by Dialoge, the log lines collected by
 * Mitschrift, and query results from Sql.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>
    /// The database plug-ins against the PostgreSQL server that .ci/run starts (127.0.0.1:5432,
    /// role okstra, password okstra, database okstra with PostGIS); each test works in a schema of its own.
    /// </summary>
    public class DatenbankTests
    {
        /// <summary>
        /// Both the filled-in forms and the psql checks use these values, so the plug-in writes to
        /// the same database the tests then query.
        /// </summary>
        internal const string Server = "127.0.0.1", Datenbank = "okstra", Benutzer = "okstra", Passwort = "okstra";

        /// <summary>
        /// "N" formats the GUID as 32 lowercase hex digits, so a result looks like
        /// test_3f2a9c0b41de: lowercase and starting with a letter. PostgreSQL therefore accepts it
        /// unquoted, which the queries below rely on when they write schema + ".strasse".
        /// </summary>
        internal static string Schema() { return "test_" + Guid.NewGuid().ToString("N").Substring(0, 12); }

        /// <summary>The result of a query through psql, one line per row, columns separated by "|".</summary>
        internal static string Sql(string sql)
        {
            // -t drops headers and footers, -A gives unaligned output with "|" between columns,
            // and -c runs the one command. The SQL sits inside double quotes, so a double quote
            // within it must be passed as \".
            ProcessStartInfo psi = new ProcessStartInfo("psql", "-h " + Server + " -U " + Benutzer + " -d " + Datenbank + " -tAc \"" + sql + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // Supplies the password through the environment, so psql needs no prompt.
            psi.EnvironmentVariables["PGPASSWORD"] = Passwort;
            using (Process p = Process.Start(psi))
            {
                // Error text is appended to the output, so a failing query shows its message in
                // the mismatch of the Assert.Equal that compares it.
                string aus = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                // Trim removes the final newline only; several rows stay separated by inner
                // newlines.
                return aus.Trim();
            }
        }

        /// <summary>The messages of the environment's log while a job runs.</summary>
        private sealed class Mitschrift : Protokollant, IDisposable
        {
            /// <summary>
            /// Melde adds under a lock, so concurrent reports are serialized; the tests read the
            /// list after the click has returned.
            /// </summary>
            internal readonly List<string> Zeilen = new List<string>();
            /// <summary>
            /// Registers this object for the Prozessdebugausgabe log type; Dispose hands null for
            /// the same type, which ties the capture to the using block.
            /// </summary>
            internal Mitschrift() { Umgebung.Registriere(this, eProtokollTyp.Prozessdebugausgabe); }
            /// <summary>
            /// Only the text is kept; number and type are dropped, so assertions match on text
            /// alone.
            /// </summary>
            public override void Melde(int nr, string text, eMeldTyp typ) { lock (Zeilen) Zeilen.Add(text); }
            public void Dispose() { Umgebung.Registriere(null, eProtokollTyp.Prozessdebugausgabe); }
        }

        /// <summary>
        /// Searches all nested controls; Single throws when the name matches no button or more than
        /// one, so a renamed control fails the test at once.
        /// </summary>
        private static void Klick(Form f, string name) { f.Controls.Find(name, true).OfType<Button>().Single().PerformClick(); }

        /// <summary>The connection dialog (DBParameter) filled with the server's settings, then "Verbinden".</summary>
        internal static Dialoge Verbindung(Dialoge d, string schema, string passwort = Passwort, string port = "5432")
        {
            // Queues a handler for the next form whose type name is DBParameter and returns the
            // same Dialoge for chaining. Auswahl(Verbindung(...)) thus queues the connection
            // before the settings, in the order the plug-in opens them.
            return d.Formular("DBParameter", f =>
            {
                // Pairs of control name and text; GetLength(0) gives the 6 pairs.
                string[,] felder = { { "textBoxServer", Server }, { "textBoxDatenbank", Datenbank }, { "textBoxSchema", schema },
                    { "textBoxPort", port }, { "textBoxBenutzer", Benutzer }, { "textBoxPasswort", passwort } };
                // Each name must find exactly one control, otherwise Single throws.
                for (int i = 0; i < felder.GetLength(0); i++) f.Controls.Find(felder[i, 0], true).Single().Text = felder[i, 1];
                Klick(f, "buttonVerbinden");
            });
        }

        /// <summary>The settings dialog (DBAuswahl): 2-D coordinates in the data's system (default UTM32 N), then "Wählen".</summary>
        internal static Dialoge Auswahl(Dialoge d, string srs = "UTM32 N")
        {
            // Queued after any earlier answers, so it is used only once those have been consumed.
            return d.Formular("DBAuswahl", f =>
            {
                f.Controls.Find("radioButton2D", true).OfType<RadioButton>().Single().Checked = true;
                f.Controls.Find("comboBoxSRS", true).OfType<ComboBox>().Single().SelectedItem = srs;
                Klick(f, "buttonSchliessen");
            });
        }

        /// <summary>
        /// Clicks a menu path, then requires every queued answer to have been used.
        /// </summary>
        private static void Klicke(OKSTRAWerkzeug w, Dialoge d, params string[] pfad)
        {
            // PerformClick runs the action synchronously; modal dialogs opened inside it are
            // answered by the Dialoge timer, which ticks in the dialog's own message loop.
            Hilfen.Menue(w, pfad).PerformClick();
            // An answer still queued means an expected dialog never appeared or came in another
            // order; the collected message texts are added to the failure to show what happened
            // instead.
            Assert.True(d.AlleBeantwortet, "Dialoge offen; Meldungen: " + string.Join(" | ", d.Meldungen));
        }

        /// <summary>Datei > Daten ausgeben... > Datenbank > entladen > in Datenbank, into the schema.</summary>
        internal static List<string> Entlade(OKSTRAWerkzeug w, string schema, string srs = "UTM32 N")
        {
            // The settings dialog follows the connection dialog when unloading; disposing stops
            // the answering timer after the click.
            using (Dialoge d = Auswahl(Verbindung(new Dialoge(), schema), srs))
            {
                Klicke(w, d, "Datei", "Daten ausgeben...", "Datenbank", "entladen", "in Datenbank");
                // An empty list means the job finished without showing any message box.
                return d.Meldungen;
            }
        }

        /// <summary>Datei > Daten laden > Datenbank > laden > in Bestand, from the schema.</summary>
        internal static List<string> Lade(OKSTRAWerkzeug w, string schema)
        {
            // Loading opens only the connection dialog, so no settings answer is queued.
            using (Dialoge d = Verbindung(new Dialoge(), schema))
            {
                Klicke(w, d, "Datei", "Daten laden", "Datenbank", "laden", "in Bestand");
                return d.Meldungen;
            }
        }

        /// <summary>
        /// Unloads twice into one schema; the single-row results below show that the second run
        /// replaced the rows instead of adding to them.
        /// </summary>
        [Fact]
        public void EntladenSchreibtObjekteWerteUndRelationen()
        {
            string schema = Schema();
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                Assert.Empty(Entlade(w, schema));
                // a second time: the tables are made anew
                Assert.Empty(Entlade(w, schema));
            }
            // psql joins the three columns with "|"; a duplicated row would add a second line and
            // fail the comparison.
            Assert.Equal("12|B 12 Ortsdurchfahrt|Strassenklasse.B", Sql("SELECT strassennummer, bezeichnung, strassenklasse FROM " + schema + ".strasse"));
            // The EWKT carries SRID 25832 (ETRS89 / UTM zone 32N), which matches the "UTM32 N"
            // chosen in Auswahl.
            Assert.Equal("SRID=25832;MULTIPOINT(692000 5335000)|0", Sql("SELECT st_asewkt(punktgeometrie), station FROM " + schema + ".strassenpunkt WHERE station = 0"));
            // zwischentab records relations by source table and role name.
            Assert.Equal("2", Sql("SELECT count(*) FROM " + schema + ".zwischentab WHERE source = 'abschnitt' AND role = 'hat_Strassenpunkt'"));
            Assert.Equal("OKSTRA-2.017", Sql("SELECT value FROM " + schema + ".metadaten WHERE key = 'version'"));
        }

        /// <summary>
        /// The same objects, values (several values of a property as well) and relations come back, in
        /// each data model; the database holds OKSTRA_ID in capitals.
        /// </summary>
        [Theory]
        [InlineData("okstra-2.017.xml", "UTM32 N")]
        [InlineData("plugins-2.017-b.xml", "UTM32 N")]
        [InlineData("idmvu-1.000.xml", "UTM32 N")]
        [InlineData("okstra-1.015.cte", "Gauss-Krüger 4 DHDN")]
        public void LadenBringtDenEntladenenBestandZurueck(string datei, string srs)
        {
            string schema = Schema();
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei(datei)))
            {
                List<string> vorher = DateiTests.Inhalt(w.Bestand);
                Assert.Empty(Entlade(w, schema, srs));
                // Clearing Bestand makes sure the compared content comes from the database and not
                // from the loaded file.
                w.Bestand = null;
                Assert.Empty(Lade(w, schema));
                // Assert.Equal on sequences compares element by element, so Inhalt must list the
                // rows in the same order before and after.
                Assert.Equal(vorher.Select(z => z.ToUpperInvariant()), DateiTests.Inhalt(w.Bestand).Select(z => z.ToUpperInvariant()));
            }
        }

        /// <summary>The connection and options come from a control file chosen in the file dialog; the settings dialog shows them.</summary>
        [Fact]
        public void EntladenMitSteuerdatei()
        {
            // The control file is named after the unique schema, so tests do not share a file in
            // the temp folder.
            string schema = Schema(), datei = Path.Combine(Path.GetTempPath(), schema + ".settings");
            File.WriteAllText(datei, "# Verbindung\nserver=" + Server + "\ndatenbank=" + Datenbank + "\nport=5432\nuser=" + Benutzer
                + "\npassword=" + Passwort + "\nschema=" + schema + "\ndimension=2\ncoordrefsys=25832\n");
            // Only a file answer and a settings answer are queued; the file supplies the
            // connection, so a connection dialog would be cancelled and Klicke would fail. The
            // settings handler only closes the form, so the values in effect come from the file.
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            using (Dialoge d = new Dialoge().Datei(datei).Formular("DBAuswahl", f => Klick(f, "buttonSchliessen")))
            {
                Klicke(w, d, "Datei", "Daten ausgeben...", "Datenbank", "entladen", "in Datenbank, Steuerdatei lesen");
                Assert.Empty(d.Meldungen);
            }
            // The result must be exactly one line, so the table holds a single row.
            Assert.Equal("SRID=25832;MULTIPOINT(692510 5335390)", Sql("SELECT st_asewkt(punktgeometrie) FROM " + schema + ".allgemeines_punktobjekt"));
        }

        /// <summary>Lines without "=" or value are reported and skipped; without the password the connection dialog asks for the connection.</summary>
        [Fact]
        public void SteuerdateiMitFehlerhaftenZeilen()
        {
            string schema = Schema(), datei = Path.Combine(Path.GetTempPath(), schema + ".settings");
            File.WriteAllText(datei, "server=" + Server + "\ndatenbank=" + Datenbank + "\nport=5432\nuser=" + Benutzer + "\nschema=" + schema + "\nohne Wert\nencoding=\n");
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            using (Mitschrift m = new Mitschrift())
            using (Dialoge d = Auswahl(Verbindung(new Dialoge().Datei(datei), schema)))
            {
                // No answer fits the problem message box, because the head of the queue is the
                // DBParameter handler, so Dialoge presses its first button. The missing password
                // then brings up the connection form, which Verbindung fills in.
                Klicke(w, d, "Datei", "Daten ausgeben...", "Datenbank", "entladen", "in Datenbank, Steuerdatei lesen");
                Assert.Equal(new[] { "Probleme bei Interpretation der Steuerdatei. Bitte prüfen Sie das Protokoll." }, d.Meldungen.ToArray(), StringComparer.Ordinal);
                Assert.Contains("Steuerdatei " + datei + ", Zeile 6 enthält kein Gleichheitszeichen.", m.Zeilen);
                Assert.Contains("Steuerdatei " + datei + ", Zeile 7 enthält leeren Wert.", m.Zeilen);
            }
            // Despite the skipped lines the data was written: strasse holds one row.
            Assert.Equal("1", Sql("SELECT count(*) FROM " + schema + ".strasse"));
        }

        /// <summary>With a profile of all schemas whose Strassenklasse leaves out K: only the profile's own properties leave out the entry K.</summary>
        [Theory]
        [InlineData("in Datenbank, Profil beachten", "A,B,K,L")]
        [InlineData("in Datenbank, nur mit Profil-Eigenschaften", "A,B,L")]
        public void EntladenMitProfil(string eintrag, string schluessel)
        {
            string schema = Schema(), profil = DateiTests.Temp(schema + ".xml");
            // Lists four packages and marks entry K of the Strassenklasse table with weg="1".
            File.WriteAllText(profil, "<profile><profil name=\"OhneK\" modellversion=\"2.017\" modell=\"OKSTRA\">"
                + string.Concat(new[] { "Allgemeine_Objekte", "Allgemeine_Geometrieobjekte", "Geometrieschema", "Strassennetz" }.Select(p => "<paket name=\"" + p + "\"/>"))
                + "<tabelle name=\"Strassenklasse\"><werte><wert kennung=\"K\" weg=\"1\"/></werte></tabelle></profil></profile>");
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                using (Dialoge d = new Dialoge())
                {
                    // No answers are queued, so the message box about the missing profile is
                    // closed with its first button.
                    Klicke(w, d, "Datei", "Daten ausgeben...", "Datenbank", "entladen", eintrag);
                    Assert.Equal(new[] { "Kein Profil ausgewählt. Der Vorgang wird abgebrochen." }, d.Meldungen.ToArray(), StringComparer.Ordinal);
                }
                using (Dialoge d = new Dialoge())
                    Hilfen.Menue(w, "Einstellungen", "Profile...", ProfilTests.Einbinden(w, profil, d), "OhneK").PerformClick();
                using (Dialoge d = Auswahl(Verbindung(new Dialoge(), schema)))
                {
                    Klicke(w, d, "Datei", "Daten ausgeben...", "Datenbank", "entladen", eintrag);
                    Assert.Empty(d.Meldungen);
                }
            }
            Assert.Equal("OhneK", Sql("SELECT value FROM " + schema + ".metadaten WHERE key = 'profilname'"));
            // Counts all relations from abschnitt, with no role filter, unlike the count of 2 in
            // the first test.
            Assert.Equal("3", Sql("SELECT count(*) FROM " + schema + ".zwischentab WHERE source = 'abschnitt'"));
            // string_agg sorts the keys, so the result can be compared with the sorted list from
            // InlineData.
            Assert.Equal(schluessel, Sql("SELECT string_agg(kennung, ',' ORDER BY kennung) FROM " + schema + ".strassenklasse"));
        }

        /// <summary>A schema name with capitals is kept as written (quoted); names PostgreSQL reserves or cannot take unquoted are refused.</summary>
        [Theory]
        [InlineData("Netz_", "")]
        [InlineData("1netz", "Name für neues Datenbankschema ist unzulässig: 1netz")]
        [InlineData("pg_netz", "Name für neues Datenbankschema ist reserviert: pg_netz")]
        public void SchemanamenNachDenRegelnPostgreSQLs(string schema, string fehler)
        {
            // The suffix keeps the mixed-case name unique per run; the capitals still force
            // quoting.
            if (schema == "Netz_") schema += Guid.NewGuid().ToString("N").Substring(0, 8);
            // For a refused name only the connection answer is queued, because the job stops
            // before the settings dialog.
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            using (Dialoge d = fehler.Length == 0 ? Auswahl(Verbindung(new Dialoge(), schema)) : Verbindung(new Dialoge(), schema))
            {
                Klicke(w, d, "Datei", "Daten ausgeben...", "Datenbank", "entladen", "in Datenbank");
                // In the success branch the C# literal \\\" gives \", which the psql argument
                // turns into a plain double quote around the schema, so PostgreSQL keeps the
                // capitals.
                if (fehler.Length > 0)
                    Assert.Equal(new[] { "Fehler beim Schreiben von Daten in die Datenbank. Die Meldung lautet:\n" + fehler }, d.Meldungen.ToArray(), StringComparer.Ordinal);
                else
                    Assert.Equal("1", Sql("SELECT count(*) FROM \\\"" + schema + "\\\".strasse"));
            }
        }

        /// <summary>A wrong password or a refused connection is reported in a message, and nothing is loaded or written.</summary>
        [Theory]
        [InlineData("Daten laden", "falsch", "5432", "28P01: password authentication failed")]
        [InlineData("Daten ausgeben...", "okstra", "1", "Connection refused")]
        public void VerbindungsfehlerWerdenGemeldet(string menue, string passwort, string port, string ursache)
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            using (Mitschrift m = new Mitschrift())
            using (Dialoge d = Verbindung(new Dialoge(), Schema(), passwort, port))
            {
                // Assert.Same at the end checks that the very same Bestand object is still in
                // place, not only an equal one.
                Datenbestand vorher = w.Bestand;
                // Loading uses "laden" > "in Bestand" and writing uses "entladen" > "in
                // Datenbank". Only the connection answer is queued, since a failed connection
                // never opens the settings dialog.
                Klicke(w, d, "Datei", menue, "Datenbank", menue == "Daten laden" ? "laden" : "entladen", menue == "Daten laden" ? "in Bestand" : "in Datenbank");
                Assert.Equal(new[] { "Fehler bei Verbindung mit der Datenbank." }, d.Meldungen.ToArray(), StringComparer.Ordinal);
                // The cause of the failure appears only in the log, not in the message box.
                Assert.Contains(m.Zeilen, z => z.Contains(ursache));
                Assert.Same(vorher, w.Bestand);
            }
        }

        /// <summary>Einstellungen > Profile... > Standardprofil > version.</summary>
        private static void Standardprofil(OKSTRAWerkzeug w, string version)
        {
            Hilfen.Menue(w, "Einstellungen", "Profile...", "Standardprofil", version).PerformClick();
        }

        /// <summary>Bearbeiten > Plugins... > Datenbank > Profil > entry, on the schema; making the tables, "Ja" to deleting the data.</summary>
        private static List<string> Profil(OKSTRAWerkzeug w, string eintrag, string schema)
        {
            using (Dialoge d = Auswahl(Verbindung(new Dialoge(), schema)))
            {
                // The Yes answer is queued after the connection and settings answers, so it is
                // used for the deletion question that follows them. Its text is still recorded in
                // Meldungen.
                if (eintrag.StartsWith("Tabellen")) d.Antwort(DialogResult.Yes);
                Klicke(w, d, "Bearbeiten", "Plugins...", "Datenbank", "Profil", eintrag);
                return d.Meldungen;
            }
        }

        [Theory]
        [InlineData("Tabellen für Profil erstellen (alle Eigenschaften)")]
        [InlineData("Tabellen für Profil erstellen (nur Profil-Eigenschaften)")]
        public void ProfilErstelltDieTabellen(string eintrag)
        {
            string schema = Schema();
            // No data is loaded, so the tables come from the profile alone.
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                Standardprofil(w, "OKSTRA-2.017");
                // The deletion question must be the only message box.
                Assert.Equal(new[] { "Alle Daten in der Datenbank werden gelöscht. Wollen Sie die vorhandenen Daten löschen?" }, Profil(w, eintrag, schema));
            }
            // The sorted list must contain every table in the schema, metadaten and zwischentab
            // included.
            Assert.Equal("abschnitt,abschnitt_oder_ast_symbol,allgemeines_flaechenobjekt,allgemeines_linienobjekt,allgemeines_punktobjekt,ast,betriebskilometer,"
                + "block,metadaten,nullpunkt,nullpunkt_symbol,nullpunktort,strasse,strassenelementpunkt,strassenklasse,strassenpunkt,widmung,zeitraum,zwischentab",
                Sql("SELECT string_agg(table_name, ',' ORDER BY table_name) FROM information_schema.tables WHERE table_schema = '" + schema + "'"));
            Assert.Equal("Standardprofil OKSTRA-2.017 OKSTRA-2.017", Sql("SELECT value FROM " + schema + ".metadaten WHERE key = 'profilname'"));
        }

        [Fact]
        public void ProfilPruefungMeldetNichtZugelasseneTabellen()
        {
            string schema = Schema();
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-1.015.cte")))
            using (Mitschrift m = new Mitschrift())
            {
                // Data of the 1.015 model is unloaded first; the 2.017 standard profile is then
                // set and checked against these tables.
                Assert.Empty(Entlade(w, schema, "Gauss-Krüger 4 DHDN"));
                Standardprofil(w, "OKSTRA-2.017");
                Assert.Equal(new[] { "Es wurden Objektarten entdeckt, die im Profil nicht erlaubt sind. Bitte untersuchen Sie das Protokoll." },
                    Profil(w, "vorhandene Tabellen gegen Profil prüfen", schema).ToArray(), StringComparer.Ordinal);
                // The log line starts with three spaces, so the Contains check matches it exactly.
                Assert.Contains("   Objektart strasse ist nicht zugelassen", m.Zeilen);
            }
        }
    }
}
