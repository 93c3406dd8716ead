using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;
using Version = Oklabi_NET.Version;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>T11: check a data set (Bearbeiten > Prüfen...) into the log; the rules of the check.</summary>
    public class PruefTests
    {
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
            File.Copy(Hilfen.Testdatei(name), datei);
            return datei;
        }

        /// <summary>The viewer stand-in of stubs/viewer on the PATH, recording into a new log whose path is returned.</summary>
        internal static string Anzeige()
        {
            string viewer = Path.GetFullPath(Path.Combine(Hilfen.Programmverzeichnis, "..", "stubs", "viewer"));
            string pfad = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!pfad.StartsWith(viewer + ":")) Environment.SetEnvironmentVariable("PATH", viewer + ":" + pfad);
            string log = DateiTests.Temp("anzeige.log");
            Environment.SetEnvironmentVariable("OKSTRA_ANZEIGE_LOG", log);
            return log;
        }

        /// <summary>What the viewer was given, once it has written it (it runs as its own process).</summary>
        internal static string[] Angezeigt(string log)
        {
            for (int i = 0; i < 100 && !File.Exists(log); i++) System.Threading.Thread.Sleep(50);
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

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
            string log = Path.ChangeExtension(datei, null) + "-pruefen.log";
            Assert.Equal(fehlerhaft ? BefundeDerFehlerdatei : new string[0], Fehler(log));
            Assert.Contains("Protokoll: Prüfung beendet: " + (fehlerhaft ? "6 Fehler in 4 von 6" : "0 Fehler in 0 von 8") + " Objekten", File.ReadAllLines(log));
            Assert.Equal(new[] { "xdg-open " + log }, Angezeigt(anzeige));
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
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profil verwenden").PerformClick();
                Hilfen.Menue(w, new[] { "Einstellungen", "Profile..." }.Concat(profil).ToArray()).PerformClick();
                DateiTests.Lade(w, datei);
                eintraege = Hilfen.Menue(w, "Bearbeiten", "Prüfen...").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                using (Dialoge d = new Dialoge().Antwort(DialogResult.No))
                    Hilfen.Menue(w, "Bearbeiten", "Prüfen...", eintrag).PerformClick();
            }
            return Path.ChangeExtension(datei, null) + "-pruefen.log";
        }

        [Fact]
        public void PruefenMitProfilAusDemDatenbestand()
        {
            string log = MitProfilGeprueft("okstra-2.017-fehler.xml", "Prüfung mit Profil aus Datenbestand", out string[] eintraege, "Standardprofil", "OKSTRA-2.017");
            Assert.Equal(new[] { "Prüfung mit Profil aus Datenbestand", "Prüfung mit gewähltem Profil", "Prüfung ohne Profil" }, eintraege);
            Assert.Contains("Protokoll: Prüfung des Datenbestands OKSTRA-2.017 mit 6 Objekten, Profil Standardprofil OKSTRA-2.017, Fachbedeutungsliste 1.6 Bayern", File.ReadAllLines(log));
            Assert.Equal(BefundeDerFehlerdatei, Fehler(log));
        }

        private static readonly Version v2017 = Version.Erzeuge(2, 17);

        private static Fachobjekt Neu(Datenbestand b, string art, params object[] namenUndWerte)
        {
            Fachobjekt fo = b.FuegeHinzu(Objektart.Gib(art, b.GibVersion()));
            for (int i = 0; i < namenUndWerte.Length; i += 2) fo.FuegeHinzu((string)namenUndWerte[i], AnyType.Erzeuge(namenUndWerte[i + 1]));
            return fo;
        }

        /// <summary>The findings of the check with the given list and flags, as the log holds them.</summary>
        private static string[] Befunde(Datenbestand b, Fachbedeutungsliste fbl = null, bool einmal = true, bool nurSchwerwiegende = false)
        {
            string log = DateiTests.Temp("regeln.log");
            DateiAusgabe aus = DateiAusgabe.Erzeuge(log);
            OklabiPruefNET.OklabiPruef.Pruefe(b, fbl, DateiProtokollant.Erzeuge(aus), null, einmal, nurSchwerwiegende, null);
            aus.Schliesse();
            return Fehler(log);
        }

        [Fact]
        public void RegelnFuerAnzahlWerttypZielUndVersion()
        {
            Datenbestand b = Datenbestand.Erzeuge(v2017);
            Fachobjekt ziel = Neu(b, "Strasse", "Strassenklasse", Objektart.Gib("Strassenklasse", v2017).GibEintrag("K"), "Strassennummer", 9);
            Neu(b, "Strasse", "Strassenklasse", Objektart.Gib("Strassenklasse", v2017).GibEintrag("B"), "Strassennummer", 7, "Strassennummer", 8,
                "Bezeichnung", 12, "hat_Abschnitt_oder_Ast", ziel);
            b.Verschiebe(Neu(Datenbestand.Erzeuge(Version.Erzeuge(1, 15)), "Strasse"));
            Assert.Equal(new[]
            {
                "Strassennummer: 2 Werte, höchstens 1 erlaubt",
                "Bezeichnung: Wert '12' vom Typ Ganzzahl passt nicht zum Typ ZEICHENKETTE",
                "hat_Abschnitt_oder_Ast: Ziel " + ziel.GibIdentifizierer() + " ist Strasse, verlangt ist Abschnitt_oder_Ast",
                "Objektart Strasse gehört zur Version OKSTRA-1.015, nicht zu OKSTRA-2.017",
            }, Befunde(b).Select(t => t.Substring(t.IndexOf("): ") + 3)));
        }

        [Theory]
        [InlineData(true, true, false, 2)]
        [InlineData(true, false, false, 3)]
        [InlineData(true, true, true, 1)]
        [InlineData(false, true, false, 1)]
        public void OptionenDerPruefung(bool schluesseltabellen, bool einmal, bool nurSchwerwiegende, int anzahl)
        {
            Datenbestand b = Datenbestand.Erzeuge(v2017);
            Fachobjekt x = Neu(b, "Strassenklasse", "Kennung", "X");
            Neu(b, "Strasse", "Strassenklasse", x, "Strassennummer", 1);
            Neu(b, "allgemeines_Punktobjekt", "fachliche_Bedeutung", "7777.0001");
            Neu(b, "allgemeines_Punktobjekt", "fachliche_Bedeutung", "7777.0001");
            Neu(b, "allgemeines_Punktobjekt", "fachliche_Bedeutung", "1000.0001");
            Umgebung.SetzeEinstellung(eEinstellung.Prüfe_Schlüsseltabellen, schluesseltabellen);
            try
            {
                Assert.Equal(anzahl, Befunde(b, Fachbedeutungsliste.Erzeuge(FblVersion.Erzeuge(1, 6, "Bayern")), einmal, nurSchwerwiegende).Length);
            }
            finally { Umgebung.SetzeEinstellung(eEinstellung.Prüfe_Schlüsseltabellen, true); }
        }

        [Fact]
        public void PruefenMitGewaehltemProfilMeldetNichtZugelasseneObjektart()
        {
            string log = MitProfilGeprueft("okstra-2.017.xml", "Prüfung mit gewähltem Profil", out string[] eintraege, "Profildatei strassennetz.xml ...", "Strassennetz");
            Assert.Equal(new[] { "Objekt G1 (allgemeines_Punktobjekt): Objektart allgemeines_Punktobjekt ist im Profil Strassennetz nicht zugelassen" }, Fehler(log));
        }
    }
}
