/*
 * Opens a data set and image files through the Grafisch darstellen entries of the main window,
 * then checks what the external viewer was given. Each test starts a record with
 * PruefTests.Anzeige, runs the menu entry, and reads back the single command with
 * PruefTests.Angezeigt. For SVG output, GezeigteSvg follows the wrapper page to the SVG file,
 * whose elements are then inspected. The constructor sets PruefprofilDatei to a file in the
 * program folder before each test, so the view files are found there.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Bearbeiten > Grafisch darstellen... (SVG of the data set, SVG and PNG files) in the viewer chosen.</summary>
    public class GrafikTests
    {
        /// <summary>
        /// Elements are looked up in the SVG namespace; unqualified names would match nothing in
        /// these documents.
        /// </summary>
        private static readonly XNamespace svg = "http://www.w3.org/2000/svg";
        /// <summary>
        /// The view is looked up in svg/ beside the programs (the test host runs elsewhere) or beside
        /// the file of the setting PruefprofilDatei, which here names a file beside the programs.
        /// </summary>
        public GrafikTests()
        {
            // Runs before every test, since xUnit creates a new instance of the class for each
            // test.
            Umgebung.SetzeEinstellung(eEinstellung.PruefprofilDatei, Path.Combine(Hilfen.Programmverzeichnis, "OKSTRA-Werkzeug.exe"));
        }

        /// <summary>The SVG file that the wrapper page at the address shows through pruefgeo.html.</summary>
        private static string GezeigteSvg(string adresse)
        {
            // Four slashes after file: are cut to three before the address is turned into a local
            // path.
            string seite = new Uri(adresse.Replace("file:////", "file:///")).LocalPath;
            // The wrapper page calls navigate('pruefgeo.html?name'). Group 1 is the name after the
            // question mark, an SVG file beside the page.
            string svgdatei = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(seite), @"navigate\('pruefgeo\.html\?([^']+)'\)").Groups[1].Value;
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(seite), "pruefgeo.html")));
            return Path.Combine(Path.GetDirectoryName(seite), svgdatei);
        }

        [Fact]
        public void DatenbestandAlsSvgMitPunktenUndLinienImBrowser()
        {
            string datei = PruefTests.Kopie("okstra-2.017.xml");
            string anzeige = PruefTests.Anzeige();
            using (OKSTRAWerkzeug w = DateiTests.Geladen(datei))
            using (Dialoge d = new Dialoge())
            {
                Hilfen.Menue(w, "Bearbeiten", "Grafisch darstellen...", "Datenbestand...").PerformClick();
                Assert.Empty(d.Meldungen);
            }
            string adresse = PruefTests.Angezeigt(anzeige).Single();
            Assert.StartsWith("xdg-open file:///", adresse);
            // The command is the viewer name, a space and the address; Substring(9) drops the nine
            // characters before the address.
            XElement wurzel = XDocument.Load(GezeigteSvg(adresse.Substring(9))).Root;
            // Circle centres are sorted as text. Two points lie at the same place, so the expected
            // list holds a duplicate.
            Assert.Equal(new[] { "692000 5335000", "692000 5335000", "692510 5335390" },
                wurzel.Descendants(svg + "circle").Select(c => c.Attribute("cx").Value + " " + c.Attribute("cy").Value).OrderBy(s => s));
            // Single: exactly one path is expected, whose d attribute runs M then L through the
            // three line points.
            Assert.Equal("M 692000 5335000 L 692500 5335400 L 693100 5335600", wurzel.Descendants(svg + "path").Single().Attribute("d").Value);
            Assert.Contains("allgemeines_Punktobjekt G1: Punktgeometrie (1000.0001 Leitpfosten)", wurzel.Descendants(svg + "title").Select(t => t.Value));
        }

        [Fact]
        public void SvgDateiImInternetExplorer()
        {
            string datei = DateiTests.Temp("eigene.svg");
            File.WriteAllText(datei, "<svg xmlns=\"http://www.w3.org/2000/svg\"><circle cx=\"1\" cy=\"2\" r=\"1\"/></svg>");
            string anzeige = PruefTests.Anzeige();
            Umgebung.SetzeEinstellung(eEinstellung.OWI_STARTEINSTELLUNGEN_NEBENGRAFIK, true);
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                Hilfen.Menue(w, "Einstellungen", "Grafische Anzeige", "Internet Explorer").PerformClick();
                using (Dialoge d = new Dialoge().Datei(datei))
                    Hilfen.Menue(w, "Bearbeiten", "Grafisch darstellen...", "SVG-Datei anzeigen...").PerformClick();
            }
            string adresse = PruefTests.Angezeigt(anzeige).Single();
            // Substring(7) drops the viewer name and its space, seven characters.
            Assert.StartsWith("msedge file:///", adresse);
            Assert.Contains("r=\"1\"", File.ReadAllText(GezeigteSvg(adresse.Substring(7))));
        }

        [Fact]
        public void PngDateiImBildbetrachter()
        {
            string datei = DateiTests.Temp("bild.png");
            // A 2x2 bitmap saved as PNG gives a real image file to pick in the file dialog.
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(2, 2)) b.Save(datei, System.Drawing.Imaging.ImageFormat.Png);
            string anzeige = PruefTests.Anzeige();
            Umgebung.SetzeEinstellung(eEinstellung.OWI_STARTEINSTELLUNGEN_NEBENGRAFIK, true);
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge().Datei(datei))
                Hilfen.Menue(w, "Bearbeiten", "Grafisch darstellen...", "PNG-Datei anzeigen...").PerformClick();
            // The PNG path is handed to the viewer as it is, with no wrapper page.
            Assert.Equal(new[] { "xdg-open " + datei }, PruefTests.Angezeigt(anzeige));
        }
    }
}
