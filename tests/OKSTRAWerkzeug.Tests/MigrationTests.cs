using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;
using Version = Oklabi_NET.Version;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>T13: Bearbeiten > Migrieren... > version; the rules of the migration.</summary>
    public class MigrationTests
    {
        private static string[] Objekte(Datenbestand b)
        {
            return b.GibEnumerator().Cast<Fachobjekt>().Select(fo => fo.GibObjektartname() + " " + fo.Gib("InternId").Gib<string>()).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void MigrierterBestandLaedtWiederInDerAnderenVersion()
        {
            string datei = PruefTests.Kopie("okstra-2.017.xml");
            string aus = DateiTests.Temp("migriert.xml");
            using (OKSTRAWerkzeug w = DateiTests.Geladen(datei))
            {
                string[] vorher = Objekte(w.Bestand);
                using (Dialoge d = new Dialoge().Antwort(DialogResult.Yes))
                    Hilfen.Menue(w, "Bearbeiten", "Migrieren...", "OKSTRA-1.015").PerformClick();
                Assert.Equal("OKSTRA-1.015", w.Bestand.GibVersion().GibText(true));
                DateiTests.Gib(w, "XML-Format...", aus);
                using (OKSTRAWerkzeug w2 = DateiTests.Geladen(aus))
                {
                    Assert.Equal("OKSTRA-1.015", w2.Bestand.GibVersion().GibText(true));
                    Assert.Equal(vorher, Objekte(w2.Bestand));
                    Fachobjekt abschnitt = w2.Bestand.GibEnumerator().Cast<Fachobjekt>().Single(fo => fo.GibObjektartname() == "Abschnitt");
                    Assert.Equal("B 12 Ortsdurchfahrt", abschnitt.Gib("gehoert_zu_Strasse").Gib<Fachobjekt>().Gib("Bezeichnung").Gib<string>());
                    Assert.Equal("B", abschnitt.Gib("gehoert_zu_Strasse").Gib<Fachobjekt>().Gib("Strassenklasse").Gib<Fachobjekt>().Gib("Kennung").Gib<string>());
                }
            }
            Assert.Contains("Protokoll: Migration nach OKSTRA-1.015: 8 Objekte übernommen, 0 ohne Entsprechung",
                File.ReadAllLines(Path.ChangeExtension(datei, null) + "-migrieren.log"));
        }

        private static string[] Migriere(Datenbestand quelle, Version ziel, out Datenbestand ergebnis)
        {
            string log = DateiTests.Temp("migration.log");
            DateiAusgabe aus = DateiAusgabe.Erzeuge(log);
            Protokollant p = DateiProtokollant.Erzeuge(aus);
            Protokollant alt = Umgebung.Registriere(p, eProtokollTyp.nichts);
            try
            {
                ergebnis = Datenbestand.Erzeuge(ziel);
                quelle.Migriere(quelle, ziel, ergebnis);
            }
            finally
            {
                Umgebung.Registriere(alt, eProtokollTyp.nichts);
                aus.Schliesse();
            }
            return File.ReadAllLines(log);
        }

        [Fact]
        public void WasKeineEntsprechungHatWirdGemeldet()
        {
            Version v2017 = Version.Erzeuge(2, 17), v1015 = Version.Erzeuge(1, 15);
            Datenbestand b = Datenbestand.Erzeuge(v2017);
            Fachobjekt s = b.FuegeHinzu(Objektart.Gib("Strasse", v2017));
            s.Setze("OKSTRA_ID", AnyType.Erzeuge((object)"id-1"));
            s.Setze("Strassenklasse", AnyType.Erzeuge((object)Objektart.Gib("Strassenklasse", v2017).GibEintrag("K")));
            s.Setze("Strassennummer", AnyType.Erzeuge(5));
            b.FuegeHinzu(Objektart.Gib("Abschnitt", v2017)).Setze("zu_Strasse", AnyType.Erzeuge((object)s));

            Assert.Equal(new[] { "WARNUNG: Die Eigenschaft OKSTRA_ID der Objektart Strasse hat in OKSTRA-1.015 keine Entsprechung",
                "Protokoll: Migration nach OKSTRA-1.015: 2 Objekte übernommen, 0 ohne Entsprechung" }, Migriere(b, v1015, out Datenbestand alt));
            Fachobjekt s1015 = alt.GibEnumerator().Cast<Fachobjekt>().Single(fo => fo.GibObjektartname() == "Strasse");
            Assert.Same(Objektart.Gib("Strassenklasse", v1015).GibEintrag("K"), s1015.Gib("Strassenklasse").Gib<Fachobjekt>());
            Assert.Equal(5, s1015.Gib("Strassennummer").Gib<int>());
            Assert.Equal("Abschnitt", s1015.Gib("hat_Abschnitt_oder_Ast").Gib<Fachobjekt>().GibObjektartname());

            string[] idmvu = Migriere(b, Version.Erzeuge(1, 0, 0, Fachmodell.Gib("IDMVU")), out Datenbestand leer);
            Assert.Contains(idmvu, z => z.EndsWith("die Objektart Strasse hat in IDMVU-1.000 keine Entsprechung"));
            Assert.Equal(0, leer.GibAnzahl());
        }
    }
}
