/*
 * Exports the loaded sample to SQLite/SpatiaLite, creates empty tables for a profile, and loads
 * files back, checking each database with the sqlite3 shell rather than the tool. Netz copies the
 * sample as netz.xml into a folder of its own, so the optional SQL logs netz-write.sql and
 * netz-read.sql can be tested for presence there. Before each menu click, Dialoge receives the
 * target file and the answers to the prompts that follow. The expected table lists come from
 * Oklabi_NET's object types for version 2.17, plus Metadaten.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Load and export SQLite/SpatiaLite, tables for a profile.</summary>
    public class SqliteTests
    {
        /// <summary>What the sqlite3 shell prints for the statement, line by line.</summary>
        private static string[] Sqlite3(string datei, string sql)
        {
            // Path and SQL are each wrapped in double quotes, so the SQL passed here must not
            // contain double quotes itself.
            ProcessStartInfo si = new ProcessStartInfo("sqlite3", "\"" + datei + "\" \"" + sql + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(si))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child while this side waits.
                string aus = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // The shell prints one row per line with columns joined by '|', e.g. "S1|12|B".
                // Empty lines are dropped, so no rows gives an empty array.
                return aus.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>The sample data set loaded from a copy "netz.xml" in a folder of its own (the SQL logs go beside it).</summary>
        private static OKSTRAWerkzeug Netz(out string ordner)
        {
            string quelle = DateiTests.Temp("netz.xml");
            File.Copy(Hilfen.Testdatei("okstra-2.017.xml"), quelle);
            // The folder is passed back so callers can find the database and the SQL logs written
            // next to the source.
            ordner = Path.GetDirectoryName(quelle);
            return DateiTests.Geladen(quelle);
        }

        private static void LadeSqlite(OKSTRAWerkzeug w, string eintrag, string datei, Dialoge d)
        {
            // Queued before the click so the open dialog the command shows receives the file.
            d.Datei(datei);
            Hilfen.Menue(w, "Datei", "Daten laden", "SQLite...", eintrag).PerformClick();
        }

        [Theory]
        [InlineData("SpatiaLite-DB", false)]
        [InlineData("SpatiaLite-DB mit Protokoll", true)]
        public void AusgabeLaedtWiederMitGleichenObjekten(string eintrag, bool protokoll)
        {
            string ordner;
            using (OKSTRAWerkzeug w = Netz(out ordner))
            {
                string datei = Path.Combine(ordner, "netz.sqlite");
                // No answers the prompt that follows the export.
                using (new Dialoge().Datei(datei).Antwort(DialogResult.No))
                    Hilfen.Menue(w, "Datei", "Daten ausgeben...", "SQLite...", eintrag).PerformClick();
                Assert.Equal(new[] { "S1|12|B" }, Sqlite3(datei, "SELECT InternId, Strassennummer, Strassenklasse FROM Strasse"));
                using (OKSTRAWerkzeug w2 = Hilfen.Werkzeug())
                using (Dialoge d = new Dialoge())
                {
                    LadeSqlite(w2, eintrag, datei, d);
                    // On failure the collected messages appear in the assertion text, showing why
                    // loading failed.
                    Assert.True(w2.Bestand != null, "Meldungen: " + string.Join(" | ", d.Meldungen));
                    Assert.Equal("Version: OKSTRA-2.017, 8 Objekte", DateiTests.Feld(w2, "textBoxBestand"));
                    // Comparing the contents of both data sets checks that the round trip kept
                    // every object.
                    Assert.Equal(DateiTests.Inhalt(w.Bestand), DateiTests.Inhalt(w2.Bestand));
                    Assert.Equal(eKoordRefSys.ETRS89_UTM32, w2.Bestand.GibKoordRefSys());
                }
            }
            // Both logs carry the stem netz, and they exist only when the entry "mit Protokoll"
            // was used.
            string schreiben = Path.Combine(ordner, "netz-write.sql"), lesen = Path.Combine(ordner, "netz-read.sql");
            Assert.Equal(protokoll, File.Exists(schreiben));
            Assert.Equal(protokoll, File.Exists(lesen));
            if (protokoll)
            {
                Assert.Contains(File.ReadAllLines(schreiben), z => z.StartsWith("INSERT INTO \"Strasse\"") && z.Contains("'S1'"));
                Assert.Contains(File.ReadAllLines(lesen), z => z.StartsWith("SELECT * FROM \"Strasse\""));
            }
        }

        [Theory]
        [InlineData("Tabellen für Profil anlegen", false)]
        [InlineData("Tabellen für Profil anlegen mit Protokoll", true)]
        public void TabellenFuerDasGewaehlteProfil(string eintrag, bool protokoll)
        {
            string ordner, datei;
            using (OKSTRAWerkzeug w = Netz(out ordner))
            {
                // Tables are created for the chosen profile, here the full standard profile of
                // 2.017.
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Standardprofil", "OKSTRA-2.017").PerformClick();
                datei = Path.Combine(ordner, "tabellen.sqlite");
                using (new Dialoge().Datei(datei).Antwort(DialogResult.No))
                    Hilfen.Menue(w, "Bearbeiten", "SQLite...", eintrag).PerformClick();
            }
            // Version 2.17 matches the data set's OKSTRA-2.017, so the expected tables come from
            // the same schema.
            Oklabi_NET.Version v = Oklabi_NET.Version.Erzeuge(2, 17);
            // Only instantiable types get tables, plus Metadaten. Ordinal order matches SQLite's
            // default binary collation, so lower-case "allgemeines_Punktobjekt" sorts after the
            // capitalised names.
            string[] arten = Objektart.GibEnumerator(v).Cast<Objektart>().Where(oa => oa.IstInstanzierbar()).Select(oa => oa.GibName())
                .Concat(new[] { "Metadaten" }).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            Assert.Equal(arten, Sqlite3(datei, "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"));
            Assert.Equal(new[] { "InternId", "OKSTRA_ID", "hat_Nachfolger_hist_Objekt", "Informationstext", "Strassenklasse", "Strassennummer", "Zusatzbuchstabe", "Bezeichnung", "hat_Abschnitt_oder_Ast" },
                Sqlite3(datei, "SELECT name FROM pragma_table_info('Strasse')"));
            // The tables are created empty: the loaded objects are not written.
            Assert.Empty(Sqlite3(datei, "SELECT * FROM Strasse"));
            // The write log is named netz-write.sql even though the target is tabellen.sqlite.
            Assert.Equal(protokoll, File.Exists(Path.Combine(ordner, "netz-write.sql")));
        }

        [Theory]
        [InlineData("kein.sqlite", "kein SQLite")]
        [InlineData("netz.xml", "")]
        public void NichtLesbareQuelleWirdGemeldet(string name, string inhalt)
        {
            string datei = DateiTests.Temp(name);
            // Content starting with "CREATE" is run through sqlite3 to build a database. Otherwise
            // it is written as plain text, e.g. "kein SQLite", or an empty file named netz.xml.
            if (inhalt.StartsWith("CREATE")) Sqlite3(datei, inhalt); else File.WriteAllText(datei, inhalt);
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge())
            {
                LadeSqlite(w, "SpatiaLite-DB", datei, d);
                // A source that cannot be read leaves no data set loaded rather than a partial
                // one.
                Assert.Null(w.Bestand);
                Assert.Contains(d.Meldungen, m => m.Contains("konnte nicht interpretiert werden"));
            }
        }

        [Fact]
        public void UeberschriebeneDatenbankHaeltNurDieNeuenDatenMitIhremProfil()
        {
            string ordner;
            using (OKSTRAWerkzeug w = Netz(out ordner))
            {
                string datei = Path.Combine(ordner, "netz.sqlite");
                // First the profile tables are created in netz.sqlite. Then "Profil verwenden" is
                // switched on and the data set is exported over the same file.
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Standardprofil", "OKSTRA-2.017").PerformClick();
                using (new Dialoge().Datei(datei).Antwort(DialogResult.No))
                    Hilfen.Menue(w, "Bearbeiten", "SQLite...", "Tabellen für Profil anlegen").PerformClick();
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profil verwenden").PerformClick();
                // Yes answers the prompt about the existing file and No the one after the export.
                using (Dialoge d = new Dialoge().Datei(datei).Antwort(DialogResult.Yes).Antwort(DialogResult.No))
                {
                    Hilfen.Menue(w, "Datei", "Daten ausgeben...", "SQLite...", "SpatiaLite-DB").PerformClick();
                    Assert.DoesNotContain(d.Meldungen, m => m.StartsWith("Fehler beim Entladen"));
                }
                // Only the types present in the data plus Metadaten remain, so the empty tables
                // from the profile step were not kept.
                Assert.Equal(new[] { "Abschnitt", "Betriebskilometer", "Metadaten", "Nullpunkt", "Nullpunktort", "Strasse", "Strassenpunkt", "allgemeines_Punktobjekt" },
                    Sqlite3(datei, "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"));
                // Metadaten records the profile the export was made with.
                Assert.Equal(new[] { "Standardprofil OKSTRA-2.017" }, Sqlite3(datei, "SELECT Wert FROM Metadaten WHERE Name = 'profil'"));
            }
        }

        /// <summary>Tables for a profile that admits only the schema Strassennetz: exactly its types, without the properties it excludes.</summary>
        [Fact]
        public void TabellenFuerEinEinschraenkendesProfil()
        {
            string ordner, datei;
            using (OKSTRAWerkzeug w = Netz(out ordner))
            {
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profildatei strassennetz.xml ...", "Strassennetz").PerformClick();
                datei = Path.Combine(ordner, "strassennetz.sqlite");
                using (new Dialoge().Datei(datei).Antwort(DialogResult.No))
                    Hilfen.Menue(w, "Bearbeiten", "SQLite...", "Tabellen für Profil anlegen").PerformClick();
            }
            // Only instantiable types whose schema is Strassennetz, plus Metadaten, are expected.
            string[] arten = Objektart.GibEnumerator(Oklabi_NET.Version.Erzeuge(2, 17)).Cast<Objektart>().Where(oa => oa.IstInstanzierbar() && oa.GibSchemaname() == "Strassennetz")
                .Select(oa => oa.GibName()).Concat(new[] { "Metadaten" }).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            Assert.Equal(arten, Sqlite3(datei, "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"));
            // The profile also limits the columns: Strassenpunkt keeps only the properties it
            // admits.
            Assert.Equal(new[] { "InternId", "OKSTRA_ID", "hat_Nachfolger_hist_Objekt", "Informationstext", "Punktgeometrie", "Station", "Abstand_zur_Bestandsachse", "auf_Abschnitt_oder_Ast" },
                Sqlite3(datei, "SELECT name FROM pragma_table_info('Strassenpunkt')"));
        }
    }
}
