/*
 * Runs Bearbeiten > Prüfen... on sample files and compares the log written beside each file, named
 * "<name>-pruefen.log". Kopie gives every sample a folder of its own so that path is predictable.
 * Anzeige puts a viewer script folder first on PATH and sets OKSTRA_ANZEIGE_LOG, so opening the
 * log is recorded instead of shown, and Angezeigt polls for that record. Dialoge answers are
 * queued in the order the prompts appear. MitProfilGeprueft groups the steps for a check with
 * profile handling turned on.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Check a data set (Bearbeiten > Prüfen...) into the log.</summary>
    public class PruefTests
    {
        /// <summary>
        /// Expected findings for the faulty sample, in log order. They fall on S1, P1, X1 and G1,
        /// which is why the summary reads "6 Fehler in 4 von 6".
        /// </summary>
        private static readonly string[] BefundeDerFehlerdatei =
        {
            "Objekt S1 (Strasse): Strassenklasse: Schlüsselwert 'X' ist kein Eintrag der Schlüsseltabelle Strassenklasse",
            "Objekt S1 (Strasse): Strassennummer: 0 liegt unter der Untergrenze 1",
            "Objekt S1 (Strasse): Zusatzbuchstabe: 'a' entspricht nicht dem Muster [A-Z]",
            "Objekt P1 (Strassenpunkt): Pflichtangabe Station fehlt",
            "Objekt X1 (Abschnitt_oder_Ast): Objektart Abschnitt_oder_Ast ist abstrakt und als Objekt nicht zugelassen",
            "Objekt G1 (allgemeines_Punktobjekt): fachliche_Bedeutung: Fachbedeutung '5555.0001' fehlt in der Fachbedeutungsliste 1.6 Bayern",
        };

        /// <summary>A sample file copied into a folder of its own (the jobs write their logs beside it).</summary>
        internal static string Kopie(string name)
        {
            string datei = DateiTests.Temp(name);
            // Copying keeps the logs out of the shared test data folder.
            File.Copy(Hilfen.Testdatei(name), datei);
            return datei;
        }

        /// <summary>The viewer stand-in of stubs/viewer on the PATH, recording into a new log whose path is returned.</summary>
        internal static string Anzeige()
        {
            // GetFullPath collapses the ".." so the prefix test below compares like with like.
            string viewer = Path.GetFullPath(Path.Combine(Hilfen.Programmverzeichnis, "..", "stubs", "viewer"));
            string pfad = Environment.GetEnvironmentVariable("PATH") ?? "";
            // Prepends only once, using ':' as the Unix PATH separator, so repeated calls do not
            // grow PATH.
            if (!pfad.StartsWith(viewer + ":")) Environment.SetEnvironmentVariable("PATH", viewer + ":" + pfad);
            string log = DateiTests.Temp("anzeige.log");
            // The variable tells the viewer script where to record its arguments. A fresh temp
            // path per call keeps earlier records out.
            Environment.SetEnvironmentVariable("OKSTRA_ANZEIGE_LOG", log);
            return log;
        }

        /// <summary>What the viewer was given, once it has written it (it runs as its own process).</summary>
        internal static string[] Angezeigt(string log)
        {
            // Waits at most 100 × 50 ms = 5 s. If the viewer never writes, the result is an empty
            // array and the caller's assertion reports it.
            for (int i = 0; i < 100 && !File.Exists(log); i++) System.Threading.Thread.Sleep(50);
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        /// <summary>
        /// "Fehler: " is 8 characters, so Substring(8) leaves only the finding text.
        /// </summary>
        private static string[] Fehler(string log) { return File.ReadAllLines(log).Where(z => z.StartsWith("Fehler: ")).Select(z => z.Substring(8)).ToArray(); }

        [Theory]
        [InlineData("okstra-2.017-fehler.xml", true)]
        [InlineData("okstra-2.017.xml", false)]
        public void PruefenNenntJedenFehlerImProtokoll(string name, bool fehlerhaft)
        {
            string datei = Kopie(name);
            string anzeige = Anzeige();
            using (OKSTRAWerkzeug w = DateiTests.Geladen(datei))
            using (Dialoge d = new Dialoge().Antwort(DialogResult.Yes))
                Hilfen.Menue(w, "Bearbeiten", "Prüfen...").PerformClick();
            // ChangeExtension with null removes ".xml", so okstra-2.017-fehler.xml gives
            // okstra-2.017-fehler-pruefen.log.
            string log = Path.ChangeExtension(datei, null) + "-pruefen.log";
            Assert.Equal(fehlerhaft ? BefundeDerFehlerdatei : new string[0], Fehler(log));
            // The clean sample has 8 objects and none with errors.
            Assert.Contains("Protokoll: Prüfung beendet: " + (fehlerhaft ? "6 Fehler in 4 von 6" : "0 Fehler in 0 von 8") + " Objekten", File.ReadAllLines(log));
            Assert.Equal(new[] { "xdg-open " + log }, Angezeigt(anzeige));
        }

        [Fact]
        public void OhneDatenWarnenPruefenGrafikUndStatistik()
        {
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge().Antwort(DialogResult.OK).Antwort(DialogResult.OK).Antwort(DialogResult.No))
            {
                Hilfen.Menue(w, "Bearbeiten", "Prüfen...").PerformClick();
                Hilfen.Menue(w, "Bearbeiten", "Grafisch darstellen...", "Datenbestand...").PerformClick();
                Hilfen.Menue(w, "Bearbeiten", "Statistik...", "Datenbestand...").PerformClick();
                Assert.Equal(new[] { "Es gibt keine Daten, die geprüft werden können.", "Es gibt keine Daten, die angezeigt werden können.",
                    "Es gibt keine Daten, für die eine Statistik gezeigt werden kann. Wollen Sie eine Datei laden?" }, d.Meldungen);
            }
        }

        /// <summary>
        /// With Profil verwenden and the profile chosen along the path in Einstellungen > Profile...: a
        /// copy of the sample file checked with Prüfen... > eintrag; the entries of Prüfen... and the log.
        /// </summary>
        private static string MitProfilGeprueft(string name, string eintrag, out string[] eintraege, params string[] profil)
        {
            string datei = Kopie(name);
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                // "Profil verwenden" is switched on before the profile is chosen, which makes the
                // check offer the profile choices read below.
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profil verwenden").PerformClick();
                // The fixed menu path is joined with the caller's profile path, e.g.
                // "Standardprofil", "OKSTRA-2.017".
                Hilfen.Menue(w, new[] { "Einstellungen", "Profile..." }.Concat(profil).ToArray()).PerformClick();
                DateiTests.Lade(w, datei);
                // The submenu texts are taken after loading and before running, so the caller can
                // check which check modes are offered.
                eintraege = Hilfen.Menue(w, "Bearbeiten", "Prüfen...").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                // No declines the prompt that, answered Yes in PruefenNenntJedenFehlerImProtokoll,
                // opens the log.
                using (Dialoge d = new Dialoge().Antwort(DialogResult.No))
                    Hilfen.Menue(w, "Bearbeiten", "Prüfen...", eintrag).PerformClick();
            }
            return Path.ChangeExtension(datei, null) + "-pruefen.log";
        }

        [Fact]
        public void PruefenMitProfilAusDemDatenbestand()
        {
            // The data set names its own profile, so the selected standard profile here is not
            // what the check uses.
            string log = MitProfilGeprueft("okstra-2.017-fehler.xml", "Prüfung mit Profil aus Datenbestand", out string[] eintraege, "Standardprofil", "OKSTRA-2.017");
            Assert.Equal(new[] { "Prüfung mit Profil aus Datenbestand", "Prüfung mit gewähltem Profil", "Prüfung ohne Profil" }, eintraege);
            // The log header names the data set version, object count, profile and
            // Fachbedeutungsliste actually used.
            Assert.Contains("Protokoll: Prüfung des Datenbestands OKSTRA-2.017 mit 6 Objekten, Profil Standardprofil OKSTRA-2.017, Fachbedeutungsliste 1.6 Bayern", File.ReadAllLines(log));
            Assert.Equal(BefundeDerFehlerdatei, Fehler(log));
        }

        [Fact]
        public void PruefenMitGewaehltemProfilMeldetNichtZugelasseneObjektart()
        {
            string log = MitProfilGeprueft("okstra-2.017.xml", "Prüfung mit gewähltem Profil", out string[] eintraege, "Profildatei strassennetz.xml ...", "Strassennetz");
            // The clean sample yields this single error only because the chosen profile excludes
            // the object type.
            Assert.Equal(new[] { "Objekt G1 (allgemeines_Punktobjekt): Objektart allgemeines_Punktobjekt ist im Profil Strassennetz nicht zugelassen" }, Fehler(log));
        }
    }
}
