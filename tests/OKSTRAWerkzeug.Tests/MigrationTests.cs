/*
 * Migrates a loaded sample data set to another OKSTRA version through the menu, then writes it as
 * XML. It loads that file in a second window and compares object kinds, internal ids and
 * referenced values with the original. The migration log written beside the source file must
 * report the count of objects taken over.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Bearbeiten > Migrieren... > version.</summary>
    public class MigrationTests
    {
        private static string[] Objekte(Datenbestand b)
        {
            // Kind and InternId per object, sorted so the order of enumeration does not matter.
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
                // The click runs inside a Dialoge scope set to answer Yes.
                using (Dialoge d = new Dialoge().Antwort(DialogResult.Yes))
                    Hilfen.Menue(w, "Bearbeiten", "Migrieren...", "OKSTRA-1.015").PerformClick();
                Assert.Equal("OKSTRA-1.015", w.Bestand.GibVersion().GibText(true));
                DateiTests.Gib(w, "XML-Format...", aus);
                using (OKSTRAWerkzeug w2 = DateiTests.Geladen(aus))
                {
                    Assert.Equal("OKSTRA-1.015", w2.Bestand.GibVersion().GibText(true));
                    Assert.Equal(vorher, Objekte(w2.Bestand));
                    Fachobjekt abschnitt = w2.Bestand.GibEnumerator().Cast<Fachobjekt>().Single(fo => fo.GibObjektartname() == "Abschnitt");
                    // Following gehoert_zu_Strasse to the street and its class checks that
                    // references survive writing and reloading.
                    Assert.Equal("B 12 Ortsdurchfahrt", abschnitt.Gib("gehoert_zu_Strasse").Gib<Fachobjekt>().Gib("Bezeichnung").Gib<string>());
                    Assert.Equal("B", abschnitt.Gib("gehoert_zu_Strasse").Gib<Fachobjekt>().Gib("Strassenklasse").Gib<Fachobjekt>().Gib("Kennung").Gib<string>());
                }
            }
            // ChangeExtension with null drops the extension, so a.xml gives the log name
            // a-migrieren.log.
            Assert.Contains("Protokoll: Migration nach OKSTRA-1.015: 8 Objekte übernommen, 0 ohne Entsprechung",
                File.ReadAllLines(Path.ChangeExtension(datei, null) + "-migrieren.log"));
        }
    }
}
