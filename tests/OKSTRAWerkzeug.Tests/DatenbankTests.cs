using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>
    /// P13-P15: the database plug-ins against the PostgreSQL server that .ci/run starts (127.0.0.1:5432,
    /// role okstra, password okstra, database okstra with PostGIS); each test works in a schema of its own.
    /// </summary>
    public class DatenbankTests
    {
        internal const string Server = "127.0.0.1", Datenbank = "okstra", Benutzer = "okstra", Passwort = "okstra";

        internal static string Schema() { return "test_" + Guid.NewGuid().ToString("N").Substring(0, 12); }

        /// <summary>The result of a query through psql, one line per row, columns separated by "|".</summary>
        internal static string Sql(string sql)
        {
            ProcessStartInfo psi = new ProcessStartInfo("psql", "-h " + Server + " -U " + Benutzer + " -d " + Datenbank + " -tAc \"" + sql + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["PGPASSWORD"] = Passwort;
            using (Process p = Process.Start(psi))
            {
                string aus = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                return aus.Trim();
            }
        }

        /// <summary>The messages of the environment's log while a job runs.</summary>
        private sealed class Mitschrift : Protokollant, IDisposable
        {
            internal readonly List<string> Zeilen = new List<string>();
            internal Mitschrift() { Umgebung.Registriere(this, eProtokollTyp.Prozessdebugausgabe); }
            public override void Melde(int nr, string text, eMeldTyp typ) { lock (Zeilen) Zeilen.Add(text); }
            public void Dispose() { Umgebung.Registriere(null, eProtokollTyp.Prozessdebugausgabe); }
        }

        private static void Klick(Form f, string name) { f.Controls.Find(name, true).OfType<Button>().Single().PerformClick(); }

        /// <summary>The connection dialog (DBParameter) filled with the server's settings, then "Verbinden".</summary>
        internal static Dialoge Verbindung(Dialoge d, string schema, string passwort = Passwort, string port = "5432")
        {
            return d.Formular<Form>(f =>
            {
                Assert.Equal("DBParameter", f.GetType().Name);
                string[,] felder = { { "textBoxServer", Server }, { "textBoxDatenbank", Datenbank }, { "textBoxSchema", schema },
                    { "textBoxPort", port }, { "textBoxBenutzer", Benutzer }, { "textBoxPasswort", passwort } };
                for (int i = 0; i < felder.GetLength(0); i++) f.Controls.Find(felder[i, 0], true).Single().Text = felder[i, 1];
                Klick(f, "buttonVerbinden");
            });
        }

        /// <summary>The settings dialog (DBAuswahl): 2-D coordinates in UTM32 N, then "Wählen".</summary>
        internal static Dialoge Auswahl(Dialoge d)
        {
            return d.Formular<Form>(f =>
            {
                Assert.Equal("DBAuswahl", f.GetType().Name);
                f.Controls.Find("radioButton2D", true).OfType<RadioButton>().Single().Checked = true;
                f.Controls.Find("comboBoxSRS", true).OfType<ComboBox>().Single().SelectedItem = "UTM32 N";
                Klick(f, "buttonSchliessen");
            });
        }

        private static void Klicke(OKSTRAWerkzeug w, Dialoge d, params string[] pfad)
        {
            Hilfen.Menue(w, pfad).PerformClick();
            Assert.True(d.AlleBeantwortet, "Dialoge offen; Meldungen: " + string.Join(" | ", d.Meldungen));
        }

        /// <summary>Datei > Daten ausgeben... > Datenbank > entladen > in Datenbank, into the schema.</summary>
        internal static List<string> Entlade(OKSTRAWerkzeug w, string schema)
        {
            using (Dialoge d = Auswahl(Verbindung(new Dialoge(), schema)))
            {
                Klicke(w, d, "Datei", "Daten ausgeben...", "Datenbank", "entladen", "in Datenbank");
                return d.Meldungen;
            }
        }

        /// <summary>Datei > Daten laden > Datenbank > laden > in Bestand, from the schema.</summary>
        internal static List<string> Lade(OKSTRAWerkzeug w, string schema)
        {
            using (Dialoge d = Verbindung(new Dialoge(), schema))
            {
                Klicke(w, d, "Datei", "Daten laden", "Datenbank", "laden", "in Bestand");
                return d.Meldungen;
            }
        }

        [Fact]
        public void EntladenSchreibtObjekteWerteUndRelationen()
        {
            string schema = Schema();
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
                Assert.Empty(Entlade(w, schema));
            Assert.Equal("12|B 12 Ortsdurchfahrt|Strassenklasse.B", Sql("SELECT strassennummer, bezeichnung, strassenklasse FROM " + schema + ".strasse"));
            Assert.Equal("SRID=25832;MULTIPOINT(692000 5335000)|0", Sql("SELECT st_asewkt(punktgeometrie), station FROM " + schema + ".strassenpunkt WHERE station = 0"));
            Assert.Equal("2", Sql("SELECT count(*) FROM " + schema + ".zwischentab WHERE source = 'abschnitt' AND role = 'hat_Strassenpunkt'"));
            Assert.Equal("OKSTRA-2.017", Sql("SELECT value FROM " + schema + ".metadaten WHERE key = 'version'"));
        }

        [Fact]
        public void LadenBringtDenEntladenenBestandZurueck()
        {
            string schema = Schema();
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                List<string> vorher = DateiTests.Inhalt(w.Bestand);
                Assert.Empty(Entlade(w, schema));
                w.Bestand = null;
                Assert.Empty(Lade(w, schema));
                Assert.Equal(vorher, DateiTests.Inhalt(w.Bestand));
            }
        }
    }
}
