/*
 * Loads a copy of a sample data set, changes its coordinate and height reference systems through
 * Bearbeiten menu entries, and checks the results. The checks cover the system reported by the
 * data set and by single geometries, and the coordinates those geometries hold. Geometrie finds
 * the first object of a kind and reads one of its geometry properties, and Punkte pulls the number
 * tuples out of that geometry's WKT. Waehle opens each drop-down on the way, clicks the entry
 * while a Yes answer is in place, and closes the drop-downs innermost first.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>
    /// Bearbeiten > Koordinatensystem... / Höhensystem.... The reference values
    /// are PROJ's (cs2cs 9.1.1) with the same published parameters, e.g. for DHDN
    /// "+ellps=bessel +towgs84=598.1,73.7,418.2,0.202,0.045,-2.455,6.7"; they agree to a millimetre.
    /// </summary>
    public class KoordinatenTests
    {
        private static Geometrie Geometrie(Datenbestand b, string art, string eigenschaft)
        {
            // First throws if no object of that kind exists; the property value is then read as a
            // Geometrie.
            return b.GibEnumerator().Cast<Fachobjekt>().First(fo => fo.GibObjektartname() == art).Gib(eigenschaft).Gib<Geometrie>();
        }

        /// <summary>The coordinate tuples of a geometry's WKT.</summary>
        private static double[][] Punkte(Geometrie g)
        {
            // A match starts at a digit, optionally after a minus, and runs to the next comma or
            // bracket, so "LINESTRING (1 2, 3 4)" gives "1 2" and "3 4". Each tuple is split at
            // spaces and parsed with the invariant culture, with a point as decimal separator.
            return System.Text.RegularExpressions.Regex.Matches(g.GibWKT(), @"-?\d[^,()]*").Cast<System.Text.RegularExpressions.Match>()
                .Select(m => m.Value.Trim().Split(' ').Select(z => double.Parse(z, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
        }

        /// <summary>
        /// The first tuple; for a point geometry it is the only one.
        /// </summary>
        private static double[] Punkt(Geometrie g) { return Punkte(g)[0]; }

        /// <summary>
        /// Clicks Bearbeiten > pfad with the drop-downs above it left open as a user leaves them
        /// (the exchange and removal entries are shown only while the Bearbeiten menu is open) and
        /// confirms.
        /// </summary>
        private static void Waehle(OKSTRAWerkzeug w, params string[] pfad)
        {
            string[] ganz = new[] { "Bearbeiten" }.Concat(pfad).ToArray();
            ToolStripItemCollection items = w.MainMenuStrip.Items;
            System.Collections.Generic.List<ToolStripMenuItem> offen = new System.Collections.Generic.List<ToolStripMenuItem>();
            // All captions but the last are opened and left open. offen is filled front-first, so
            // the innermost drop-down is hidden first afterwards.
            for (int i = 0; i < ganz.Length - 1; i++)
            {
                // Captions must match exactly here; Hilfen.Menue removes & characters, this loop
                // does not.
                ToolStripMenuItem m = items.OfType<ToolStripMenuItem>().Single(x => x.Text == ganz[i]);
                m.ShowDropDown();
                offen.Insert(0, m);
                items = m.DropDownItems;
            }
            ToolStripMenuItem eintrag = items.OfType<ToolStripMenuItem>().First(x => x.Text == ganz[ganz.Length - 1]);
            // Fails with the full path if the entry is hidden or disabled.
            Assert.True(eintrag.Visible && eintrag.Enabled, string.Join(" > ", ganz));
            // The click runs inside a Dialoge scope set to answer Yes.
            using (Dialoge d = new Dialoge().Antwort(DialogResult.Yes))
                eintrag.PerformClick();
            offen.ForEach(m => m.HideDropDown());
        }

        [Fact]
        public void TransformierenUndZurueck()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(PruefTests.Kopie("okstra-2.017.xml")))
            {
                Waehle(w, "Koordinatensystem...", "transformieren...", "DHDN / Gauß-Krüger Zone 4");
                Assert.Equal(eKoordRefSys.DHDN_GK4, w.Bestand.GibKoordRefSys());
                Geometrie p = Geometrie(w.Bestand, "allgemeines_Punktobjekt", "Punktgeometrie");
                Assert.Equal(eKoordRefSys.DHDN_GK4, p.GibKoordRefSys());
                // Tolerance 0.001, a millimetre in these metre coordinates.
                Assert.Equal(4469443.5088, Punkt(p)[0], 0.001);
                Assert.Equal(5333924.3894, Punkt(p)[1], 0.001);
                double[] ende = Punkte(Geometrie(w.Bestand, "Abschnitt", "Liniengeometrie"))[2];
                Assert.Equal(4470041.2219, ende[0], 0.001);
                Assert.Equal(5334111.2168, ende[1], 0.001);

                // Transforming back must return the point to its values in the source file, within
                // a millimetre.
                Waehle(w, "Koordinatensystem...", "transformieren...", "ETRS89 / UTM Zone 32N");
                p = Geometrie(w.Bestand, "allgemeines_Punktobjekt", "Punktgeometrie");
                Assert.Equal(eKoordRefSys.ETRS89_UTM32, p.GibKoordRefSys());
                Assert.Equal(692510, Punkt(p)[0], 0.001);
                Assert.Equal(5335390, Punkt(p)[1], 0.001);
            }
        }

        [Fact]
        public void InitialisierenAustauschenEntfernen()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(PruefTests.Kopie("okstra-2.017.xml")))
            {
                string wkt = Geometrie(w.Bestand, "Strassenpunkt", "Punktgeometrie").GibWKT();
                Waehle(w, "Koordinatensystem...", "entfernen...", "Koordinatensystem");
                // Single: after removal one entry is left in the entfernen drop-down.
                Assert.Single(Hilfen.Menue(w, "Bearbeiten", "Koordinatensystem...", "entfernen...").DropDownItems);
                Assert.Equal(eKoordRefSys.Unbekannt, w.Bestand.GibKoordRefSys());
                Assert.Equal(eKoordRefSys.Unbekannt, Geometrie(w.Bestand, "Strassenpunkt", "Punktgeometrie").GibKoordRefSys());

                Waehle(w, "Koordinatensystem...", "initialisieren...", "ETRS89 / UTM Zone 33N");
                // A second initialise is expected to change nothing; the system stays the first
                // one chosen.
                Waehle(w, "Koordinatensystem...", "initialisieren...", "DHDN / Gauß-Krüger Zone 3");
                Assert.Equal(eKoordRefSys.ETRS89_UTM33, w.Bestand.GibKoordRefSys());
                Assert.Equal(eKoordRefSys.ETRS89_UTM33, Geometrie(w.Bestand, "Strassenpunkt", "Punktgeometrie").GibKoordRefSys());

                Waehle(w, "Koordinatensystem...", "austauschen...", "DHDN / Gauß-Krüger Zone 3");
                Geometrie g = Geometrie(w.Bestand, "Strassenpunkt", "Punktgeometrie");
                Assert.Equal(eKoordRefSys.DHDN_GK3, g.GibKoordRefSys());
                // austauschen relabels the system but keeps the coordinates, so the WKT matches
                // the one read before removal.
                Assert.Equal(wkt, g.GibWKT());

                Waehle(w, "Höhensystem...", "initialisieren...", "DHHN2016");
                Assert.Equal(eKoordRefSys.DHHN2016, w.Bestand.GibHoehensystem());
                Assert.Equal(eKoordRefSys.DHHN2016, Geometrie(w.Bestand, "Abschnitt", "Liniengeometrie").GibHoehensystem());
                Waehle(w, "Höhensystem...", "entfernen...", "Höhensystem");
                Assert.Equal(eKoordRefSys.Unbekannt, w.Bestand.GibHoehensystem());
            }
        }
    }
}
