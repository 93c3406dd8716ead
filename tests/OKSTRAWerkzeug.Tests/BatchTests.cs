/*
 * Drives the OKSTRA-Batch program end to end. Each test starts it as a mono process with a command
 * line, then checks the text it printed, the files or database tables it wrote, and, through
 * DateiTests, the objects those files hold. Lauf is the single way into the program. Ordner gives
 * each test its own empty temporary folder, and Inhalt reduces a file to the sorted object list
 * that DateiTests.Inhalt builds, so inputs and outputs are compared by content rather than by
 * bytes. The database tests take their connection values and schemas from DatenbankTests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>
    /// OKSTRA-Batch run as a user runs it, as a process under Mono (Batch keeps its jobs in
    /// static fields, so one run per process).
    /// </summary>
    public class BatchTests
    {
        /// <summary>Runs bin/OKSTRA-Batch.exe with the arguments; returns what it wrote.</summary>
        private static string Lauf(params string[] args)
        {
            // Each argument is wrapped in double quotes before joining, so a path containing
            // spaces still reaches the program as one argument. The executable is found relative
            // to the working directory set below.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "OKSTRA-Batch.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Hilfen.Programmverzeichnis,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process p = Process.Start(psi))
            {
                // Standard error is read asynchronously while standard output is read to its end.
                // Reading the two pipes one after the other can block once the unread pipe's
                // buffer fills and the child waits on it.
                System.Threading.Tasks.Task<string> fehler = p.StandardError.ReadToEndAsync();
                string ausgabe = p.StandardOutput.ReadToEnd();
                // A run may take at most 120000 ms, two minutes; a hung process fails the test
                // with this message instead of blocking the suite.
                Assert.True(p.WaitForExit(120000), "OKSTRA-Batch endet nicht");
                // Output and error text are joined, and backspace characters are removed, before
                // callers search the result with Contains.
                return (ausgabe + fehler.Result).Replace("\b", "");
            }
        }

        private static string Ordner()
        {
            // The "N" format writes the GUID as 32 hex digits without hyphens, so every call
            // yields a new folder name.
            string ordner = Path.Combine(Path.GetTempPath(), "okstra-batch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            return ordner;
        }

        /// <summary>The connection options for the test server's schema.</summary>
        private static string[] Datenbank(string schema)
        {
            // Option names and values alternate, so the array can be concatenated straight into a
            // command line after -import or -export.
            return new[] { "-host", DatenbankTests.Server, "-datenbank", DatenbankTests.Datenbank, "-schema", schema,
                "-username", DatenbankTests.Benutzer, "-passwort", DatenbankTests.Passwort };
        }

        private static List<string> Inhalt(string datei)
        {
            // The loaded tool is disposed as soon as its content list is built; the list holds
            // only strings, so it outlives the tool.
            using (OKSTRAWerkzeug w = DateiTests.Geladen(datei))
                return DateiTests.Inhalt(w.Bestand);
        }

        [Fact]
        public void ImportUndKomprimierterExport()
        {
            string aus = Path.Combine(Ordner(), "aus.xml");
            // With -komprimiert the exporter writes to the given name plus ".gz", which is why the
            // file read below is aus + ".gz" while the message names aus.
            string text = Lauf("-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-export", "-datei", aus, "-format", "xml", "-komprimiert");
            Assert.Contains("Export in die Datei " + aus + " als XML, komprimiert", text);
            byte[] b = File.ReadAllBytes(aus + ".gz");
            // The first two bytes 0x1f 0x8b are the gzip signature; the printed output is attached
            // so a failure shows what the program reported.
            Assert.True(b[0] == 0x1f && b[1] == 0x8b, "nicht gzip: " + text);
            Assert.Equal(Inhalt(Hilfen.Testdatei("okstra-2.017.xml")), Inhalt(aus + ".gz"));
        }

        [Fact]
        public void JobsLaufenInDerReihenfolgeDerKommandozeile()
        {
            string ordner = Ordner();
            string aus1 = Path.Combine(ordner, "aus1.xml"), aus2 = Path.Combine(ordner, "aus2.cte");
            // Two import and export pairs share one command line. Each export must write the data
            // set of the import just before it, so each output is compared with its own input.
            Lauf("-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-export", "-datei", aus1, "-format", "xml",
                "-import", "-datei", Hilfen.Testdatei("okstra-1.015.cte"), "-export", "-datei", aus2, "-format", "cte");
            Assert.StartsWith("#CTE", File.ReadAllText(aus2));
            Assert.Equal(Inhalt(Hilfen.Testdatei("okstra-2.017.xml")), Inhalt(aus1));
            Assert.Equal(Inhalt(Hilfen.Testdatei("okstra-1.015.cte")), Inhalt(aus2));
        }

        [Fact]
        public void ProtokollDesLaufsUndEinesJobs()
        {
            string ordner = Ordner();
            string lauf = Path.Combine(ordner, "lauf.log"), job = Path.Combine(ordner, "job.log");
            // The -protokoll before the first job names the log of the whole run; the one after
            // the export options names the log of that job alone.
            Lauf("-protokoll", lauf, "-import", "-datei", Hilfen.Testdatei("okstra-1.015.cte"),
                "-export", "-datei", Path.Combine(ordner, "aus.xml"), "-format", "xml", "-protokoll", job);
            string l = File.ReadAllText(lauf), j = File.ReadAllText(job);
            Assert.Contains("Import der Datei " + Hilfen.Testdatei("okstra-1.015.cte"), l);
            Assert.Contains("Export in die Datei", l);
            Assert.Contains("3 Objekte geschrieben", l);
            Assert.Contains("3 Objekte geschrieben", j);
            // The job log must carry the export's count but no loading message, which tells the
            // two logs apart.
            Assert.DoesNotContain("Lade Datenbestand", j);
        }

        [Fact]
        public void SqliteExportUndImport()
        {
            string ordner = Ordner();
            string db = Path.Combine(ordner, "netz.sqlite"), aus = Path.Combine(ordner, "aus.xml");
            // These are two separate processes, since Batch keeps its jobs in static fields: the
            // first writes a SQLite file, the second reads it and writes XML.
            Lauf("-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-export", "-datei", db, "-format", "sqlite");
            Lauf("-import", "-datei", db, "-export", "-datei", aus, "-format", "xml");
            Assert.Equal(Inhalt(Hilfen.Testdatei("okstra-2.017.xml")), Inhalt(aus));
        }

        [Fact]
        public void PruefungNenntDieFehlerDerDaten()
        {
            string log = Path.Combine(Ordner(), "pruef.log");
            // -fblversion picks the list that Fachbedeutung values are checked against; the
            // findings are asserted in the log file written by -protokoll.
            Lauf("-protokoll", log, "-import", "-datei", Hilfen.Testdatei("okstra-2.017-fehler.xml"), "-check", "-fblversion", "1.6 Bayern");
            string text = File.ReadAllText(log);
            Assert.Contains("Schlüsselwert 'X' ist kein Eintrag der Schlüsseltabelle Strassenklasse", text);
            Assert.Contains("Fachbedeutung '5555.0001' fehlt in der Fachbedeutungsliste 1.6 Bayern", text);
            // The summary counts errors and the objects that carry them: 6 errors spread over 4 of
            // the 6 objects.
            Assert.Contains("Prüfung beendet: 6 Fehler in 4 von 6 Objekten", text);
        }

        [Theory]
        [InlineData("m_2_km", "0.85025")]
        [InlineData("km_2_m", "850250")]
        public void KorrekturSkaliertDieStationen(string korrektur, string station)
        {
            string aus = Path.Combine(Ordner(), "aus.xml");
            // -korrektur sits between import and export, so it changes the loaded stations before
            // they are written.
            Lauf("-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-korrektur", korrektur, "-export", "-datei", aus, "-format", "xml");
            string[] stationen = System.Xml.Linq.XDocument.Load(aus).Root.Descendants("Eigenschaft")
                .Where(e => (string)e.Attribute("name") == "Station").Select(e => e.Value).ToArray();
            // The two expected prefixes differ by a factor of 1,000,000, as dividing and
            // multiplying the same value by 1000 would: 850.25 / 1000 = 0.85025 and 850.25 × 1000
            // = 850250. StartsWith lets further digits follow.
            Assert.Contains(stationen, s => s.StartsWith(station));
        }

        [Fact]
        public void MigrationTraegtDieAndereVersion()
        {
            string aus = Path.Combine(Ordner(), "alt.cte");
            // -migriere converts the loaded data to OKSTRA-1.015 before the CTE export; reloading
            // the file shows the version written and that all 8 objects remain.
            Lauf("-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-migriere", "OKSTRA-1.015", "-export", "-datei", aus, "-format", "cte");
            using (OKSTRAWerkzeug w = DateiTests.Geladen(aus))
            {
                Assert.Equal("OKSTRA-1.015", w.Bestand.GibVersion().GibText(true));
                Assert.Equal(8, w.Bestand.GibAnzahl());
            }
        }

        /// <summary>Options match by any prefix in any case, the first in Batch's order winning: -p is -protokoll, -u -unkomprimiert.</summary>
        [Fact]
        public void OptionenGeltenAbgekuerzt()
        {
            string ordner = Ordner();
            string aus = Path.Combine(ordner, "aus.cte"), log = Path.Combine(ordner, "lauf.log");
            // Here -I is -import, -d and -D are -datei, -Exp is -export, and -f is -format with
            // the value CTE in capitals. -u makes the export uncompressed, so the file begins with
            // "#CTE".
            Lauf("-P", log, "-I", "-d", Hilfen.Testdatei("okstra-2.017.xml"), "-Exp", "-D", aus, "-f", "CTE", "-u");
            Assert.StartsWith("#CTE", File.ReadAllText(aus));
            Assert.Contains("Export in die Datei " + aus + " als CTE", File.ReadAllText(log));
        }

        /// <summary>An abbreviated -generisch asks for generic geometry columns as the whole option does.</summary>
        [Fact]
        public void GeometrieoptionGiltAbgekuerzt()
        {
            string schema = DatenbankTests.Schema();
            // geometry_columns is the PostGIS catalogue of geometry columns. The type GEOMETRY,
            // rather than a specific type such as the MULTIPOINT stored in the other database
            // test, shows the abbreviated option took effect.
            Lauf(new[] { "-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-export" }.Concat(Datenbank(schema)).Concat(new[] { "-dimension", "2", "-dbsrs", "UTM32N", "-gen" }).ToArray());
            Assert.Equal("GEOMETRY", DatenbankTests.Sql("SELECT type FROM geometry_columns WHERE f_table_schema = '" + schema + "' AND f_table_name = 'allgemeines_punktobjekt'"));
        }

        /// <summary>Errors of the command line and of the jobs' checks are reported and nothing runs.</summary>
        [Theory]
        [InlineData("-import -datei IN -falsch", "Operation \"-falsch\" unbekannt")]
        [InlineData("-import -datei", "Es fehlt ein Argument an Position 2")]
        [InlineData("-datei IN -import", "Dateiname angegeben, Operation unbekannt.")]
        [InlineData("-import -datei IN -export -datei AUS -format pdf", "Datenformat unbekannt: pdf")]
        [InlineData("-import -datei fehlt.xml -export -datei AUS -format xml", "Datei nicht gefunden: fehlt.xml")]
        [InlineData("-import -datei IN -export -datei AUS", "Datenformat für die Ausgabe in AUS fehlt")]
        [InlineData("-import -export -datei AUS -format xml", "Operation \"Import\": Art der Daten zur Operation unbekannt")]
        [InlineData("-import -datei IN -check -datei AUS", "Operation \"Check\": ist nicht angeschlossen")]
        [InlineData("-import -host localhost -username u -passwort p", "Name der Datenbank fehlt (-datenbank).")]
        [InlineData("-import -datei IN -profildatei fehlt.xml -profilname P", "Profil-Datei nicht gefunden: fehlt.xml")]
        public void FehlerVerhindernJedeAktion(string kommandozeile, string meldung)
        {
            string aus = Path.Combine(Ordner(), "aus.xml");
            // The replacement is case-sensitive, so only the uppercase tokens IN and AUS are
            // swapped for the input file and the output path, in both the command line and the
            // expected message. Lowercase words such as -import are untouched.
            Func<string, string> ersetze = s => s.Replace("IN", Hilfen.Testdatei("okstra-2.017.xml")).Replace("AUS", aus);
            // Splitting on single spaces gives one argument per word, so the case "-import -datei"
            // ends with the file option missing its value.
            string text = Lauf(ersetze(kommandozeile).Split(' '));
            Assert.Contains(ersetze(meldung), text);
            // Every case must both report its error and announce that nothing runs, and no output
            // file may appear.
            Assert.Contains("es erfolgt keine Aktion", text);
            Assert.DoesNotContain("Operation durchgeführt", text);
            Assert.False(File.Exists(aus));
        }

        /// <summary>A data set written to PostgreSQL by one run is read back by the next.</summary>
        [Fact]
        public void ExportInDieDatenbankUndImportDaraus()
        {
            string schema = DatenbankTests.Schema(), aus = Path.Combine(Ordner(), "aus.xml");
            string[] db = Datenbank(schema);
            string text = Lauf(new[] { "-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-export" }.Concat(db).Concat(new[] { "-dimension", "2", "-dbsrs", "UTM32N" }).ToArray());
            Assert.Contains("Export in die Datenbank okstra auf 127.0.0.1:5432, Schema " + schema, text);
            // With -dbsrs UTM32N the geometry is expected under SRID 25832; st_asewkt returns the
            // geometry with its SRID as text.
            Assert.Equal("SRID=25832;MULTIPOINT(692510 5335390)", DatenbankTests.Sql("SELECT st_asewkt(punktgeometrie) FROM " + schema + ".allgemeines_punktobjekt"));
            // A second run imports from the same schema and writes XML, which must hold the same
            // objects as the original file.
            Lauf(new[] { "-import" }.Concat(db).Concat(new[] { "-export", "-datei", aus, "-format", "xml" }).ToArray());
            Assert.Equal(Inhalt(Hilfen.Testdatei("okstra-2.017.xml")), Inhalt(aus));
        }

        /// <summary>A job that fails stops the run; the jobs after it do not run.</summary>
        [Theory]
        [InlineData("-export -datei AUS1 -format xml -import -datei IN -export -datei AUS2 -format xml", "Operation 1 von 3", "kein Datenbestand geladen")]
        [InlineData("-import -datei IN -import -datei KAPUTT -export -datei AUS2 -format xml", "Operation 2 von 3", "Die Daten werden nicht geladen")]
        [InlineData("-import -host 127.0.0.1 -datenbank okstra -username okstra -passwort falsch -export -datei AUS2 -format xml", "Operation 1 von 2", "Fehler bei Verbindung mit der Datenbank.")]
        public void ErsterFehlschlagBeendetDenLauf(string kommandozeile, string operation, string grund)
        {
            string ordner = Ordner();
            string kaputt = Path.Combine(ordner, "kaputt.xml");
            // A well-formed HTML file that is not an OKSTRA data set serves as the input that
            // fails to load in the second case.
            File.WriteAllText(kaputt, "<html><body>kein Datenbestand</body></html>");
            // KAPUTT, IN and AUS are replaced in that order. AUS becomes the path "aus" in the
            // folder, so AUS1 and AUS2 turn into aus1 and aus2.
            string text = Lauf(kommandozeile.Replace("KAPUTT", kaputt).Replace("IN", Hilfen.Testdatei("okstra-2.017.xml"))
                .Replace("AUS", Path.Combine(ordner, "aus")).Split(' '));
            Assert.Contains(grund, text);
            // The message counts jobs by position. In the first case the export with nothing
            // loaded is job 1 of 3; in the third case the failed connection is job 1 of 2.
            Assert.Contains("Es gab Fehler bei der Ausführung der " + operation + ", die weitere Bearbeitung wird abgebrochen", text);
            // aus2 is the last job's output in every case; its absence shows that the jobs after
            // the failure did not run.
            Assert.False(File.Exists(Path.Combine(ordner, "aus2")));
        }

        [Fact]
        public void PruefungMitProfil()
        {
            // The profile file is taken from the program folder's daten/profile directory, not
            // from the test data.
            string profil = Path.Combine(Hilfen.Programmverzeichnis, "daten", "profile", "strassennetz.xml");
            string text = Lauf("-import", "-datei", Hilfen.Testdatei("okstra-2.017.xml"), "-check", "-profildatei", profil, "-profilname", "Strassennetz");
            Assert.Contains("Prüfung des Datenbestands mit Profil Strassennetz (" + profil + ")", text);
            // allgemeines_Punktobjekt is in the input but not admitted by the profile, so the
            // check must name it.
            Assert.Contains("Objektart allgemeines_Punktobjekt ist im Profil Strassennetz nicht zugelassen", text);
        }
    }
}
