using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>T15, P1-P12: the plug-ins from their entries in the main window's menus.</summary>
    public class PluginTests
    {
        /// <summary>Bearbeiten > Plugins... > Gruppe > Beschreibung [> Untergruppe].</summary>
        private static void Plugin(OKSTRAWerkzeug w, Dialoge d, params string[] pfad)
        {
            Hilfen.Menue(w, new[] { "Bearbeiten", "Plugins..." }.Concat(pfad).ToArray()).PerformClick();
            Assert.True(d.AlleBeantwortet, "Dialoge offen; Meldungen: " + string.Join(" | ", d.Meldungen));
        }

        private static List<string> Plugin(OKSTRAWerkzeug w, params string[] pfad)
        {
            using (Dialoge d = new Dialoge())
            {
                Plugin(w, d, pfad);
                return d.Meldungen;
            }
        }

        /// <summary>The text box in the menu bar (search pattern, factor).</summary>
        private static void Muster(OKSTRAWerkzeug w, string text)
        {
            w.MainMenuStrip.Items.OfType<ToolStripTextBox>().Single(t => t.Name == "patternToolStripTextBox").Text = text;
        }

        private static IEnumerable<Fachobjekt> Objekte(Datenbestand b, string art)
        {
            return b.GibEnumerator().Cast<Fachobjekt>().Where(fo => fo.GibObjektartname() == art);
        }

        private static Fachobjekt Objekt(Datenbestand b, string id)
        {
            return b.GibEnumerator().Cast<Fachobjekt>().Single(fo => fo.Gib("InternId").Gib<string>() == id);
        }

        [Fact]
        public void BkmKorrekturLegtEinenBlockJeStrasseAn()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                List<string> meldungen = Plugin(w, "Korrekturen", "Betriebskilometer korrigieren", "Block defaultieren");
                Assert.Contains(meldungen, m => m.Contains("Korrektur der Blockzuordnung  für 2 (von 2) ausgeführt"));
                Fachobjekt block = Objekte(w.Bestand, "Block").Single();
                Assert.Equal("00000000", block.Gib("Blocknummer").Gib<string>());
                Assert.Same(Objekt(w.Bestand, "S1"), block.Gib("auf_Strasse").Gib<Fachobjekt>());
                Assert.All(Objekte(w.Bestand, "Betriebskilometer"), k => Assert.Same(block, k.Gib("in_Block").Gib<Fachobjekt>()));
            }
        }
    }
}
