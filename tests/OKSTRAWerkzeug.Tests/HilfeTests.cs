/*
 * Checks the ? menu, the Info dialog, the "i" info panel and F1 help by what they hand to an
 * external viewer or show in their controls. The static constructor puts the viewer folder first
 * on PATH and names a log file through OKSTRA_ANZEIGE_LOG. Geoeffnet runs an action and polls that
 * log for the line appended after it. MitHilfeordner sets the documentation path around an action
 * and clears it afterwards, so help pages resolve to the program folder while a viewer call is
 * awaited.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>The ? menu (help, log, web, info) and the "i" info panel.</summary>
    public class HilfeTests
    {
        /// <summary>
        /// A new GUID per run, so lines from other runs are never read as this run's.
        /// </summary>
        private static readonly string viewerLog = Path.Combine(Path.GetTempPath(), "okstra-viewer-" + Guid.NewGuid().ToString("N") + ".log");

        /// <summary>The stand-in viewer (stubs/viewer/xdg-open) on PATH, as the start command puts it there.</summary>
        static HilfeTests()
        {
            // The viewer folder lies one level above the programs' folder, under stubs/viewer.
            string viewer = Path.GetFullPath(Path.Combine(Hilfen.Programmverzeichnis, "..", "stubs", "viewer"));
            // Prepended, so this folder's program is found before any other of the same name.
            Environment.SetEnvironmentVariable("PATH", viewer + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("OKSTRA_ANZEIGE_LOG", viewerLog);
        }

        /// <summary>What the viewer was given while the action ran.</summary>
        internal static string Geoeffnet(Action aktion)
        {
            // The log length before the action. Only lines past this offset count, so earlier
            // calls are skipped; a missing log counts as 0.
            long vorher = File.Exists(viewerLog) ? new FileInfo(viewerLog).Length : 0;
            aktion();
            // Polls up to 100 times with a 100 ms sleep, about ten seconds, because the viewer is
            // a separate process that writes the log later. DoEvents keeps the window's messages
            // moving meanwhile.
            for (int i = 0; i < 100; i++)
            {
                if (File.Exists(viewerLog) && new FileInfo(viewerLog).Length > vorher)
                    using (FileStream fs = new FileStream(viewerLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        fs.Seek(vorher, SeekOrigin.Begin);
                        string zeile = new StreamReader(fs).ReadLine();
                        // Everything after the first space is returned: "cmd /tmp/a.htm" gives
                        // "/tmp/a.htm". A line with no space comes back whole, since IndexOf gives
                        // -1.
                        if (zeile != null) return zeile.Substring(zeile.IndexOf(' ') + 1);
                    }
                Application.DoEvents();
                Thread.Sleep(100);
            }
            // null means nothing new was logged within the wait; callers assert on it.
            return null;
        }

        /// <summary>
        /// The help folder of the settings names the programs' folder (the tests run from the test
        /// host's folder, so the default, the folder of the started program, is not bin/).
        /// </summary>
        private static void MitHilfeordner(Action aktion)
        {
            // Cleared to empty in finally even if the action fails, so later tests see the default
            // folder.
            Umgebung.SetzeEinstellung(eEinstellung.Dokumentationspfad, Hilfen.Programmverzeichnis);
            try { aktion(); }
            finally { Umgebung.SetzeEinstellung(eEinstellung.Dokumentationspfad, ""); }
        }

        [Theory]
        [InlineData("Hilfe anzeigen...", "OKSTRAWerkzeug.htm")]
        [InlineData("Protokoll anzeigen...", "OKSTRA-Werkzeug.log")]
        [InlineData("Protokolldatei wählen...", "gewaehlt.log")]
        [InlineData("OKSTRA® im Web...", "www.okstra.de")]
        public void FragezeichenMenueZeigtImBetrachter(string eintrag, string erwartet)
        {
            // A fresh folder per run holds the file that the file dialog returns for
            // Protokolldatei wählen.
            string gewaehlt = Path.Combine(Path.GetTempPath(), "okstra-test-" + Guid.NewGuid().ToString("N"), "gewaehlt.log");
            Directory.CreateDirectory(Path.GetDirectoryName(gewaehlt));
            File.WriteAllText(gewaehlt, "Beginn des Protokolls.");
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge().Datei(gewaehlt))
            {
                string ort = null;
                // Geoeffnet runs inside MitHilfeordner, so the help folder is set while the click
                // happens.
                MitHilfeordner(() => ort = Geoeffnet(() => Hilfen.Menue(w, "?", eintrag).PerformClick()));
                Assert.True(ort != null, "Betrachter nicht gestartet; Meldungen: " + string.Join(" | ", d.Meldungen));
                Assert.Equal(erwartet, Path.GetFileName(ort));
                // Only the local page and logs are checked for existence; the web entry yields an
                // address.
                if (erwartet.EndsWith(".htm") || erwartet.EndsWith(".log"))
                    Assert.True(File.Exists(ort), ort);
            }
        }

        [Fact]
        public void InfoZeigtDieVersionenDerUmgebung()
        {
            string[] texte = null;
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (new Dialoge().Formular<NavigatorInfo>(f =>
            {
                // alle is declared before it is assigned, so the lambda can call itself to collect
                // every nested control.
                Func<Control, System.Collections.Generic.IEnumerable<Control>> alle = null;
                alle = c => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(alle(k)));
                texte = alle(f).OfType<TextBox>().Select(t => t.Text).ToArray();
                // Closing the form ends the modal Info dialog, so the test can continue after the
                // click.
                f.Close();
            }))
                Hilfen.Menue(w, "?", "Info...").PerformClick();
            // Null means the Info dialog never opened and the callback never ran.
            Assert.NotNull(texte);
            Assert.Contains("OKSTRA-Werkzeug", texte);
            Assert.Contains("Werkzeug-Version: " + Umgebung.GibOKLABIReleaseDatum(), texte);
            Assert.Contains("Erstellt am: " + Umgebung.GibEinstellung<string>(eEinstellung.Baudatum), texte);
            Assert.Contains("Oklabi-Version: " + Umgebung.GibOKLABIReleaseVersionURL(), texte);
            Assert.Contains("Bibliotheks-Version: " + Umgebung.GibOKLABIReleaseVersion(), texte);
            Assert.Contains("Schema-DB: " + Umgebung.GibSchemaDBVersion(), texte);
            Assert.Contains("Express-Schema: " + Umgebung.GibExpressVersion(), texte);
        }

        /// <summary>The setting "Infobox anzeigen" shows the "i" button; it lists the loaded data set.</summary>
        [Fact]
        public void InfoknopfZeigtDenGeladenenBestand()
        {
            // Turned on before the window is created so the button is visible, and turned off
            // again in finally.
            Umgebung.SetzeEinstellung(eEinstellung.Zeige_Textbotschaft, true);
            try
            {
                using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
                {
                    Button knopf = (Button)w.Controls.Find("buttonInfoDropOut", true).Single();
                    Assert.True(knopf.Visible);
                    knopf.PerformClick();
                    ListView liste = (ListView)w.Controls.Find("listViewInfoBox", true).Single();
                    // Each row is joined as name=value from its first two columns, e.g.
                    // Daten=okstra-2.017.xml.
                    string[] zeilen = liste.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "=" + i.SubItems[1].Text).ToArray();
                    Assert.Contains("Daten=okstra-2.017.xml", zeilen);
                    Assert.Contains("Lagesystem=ETRS89 / UTM Zone 32N", zeilen);
                }
            }
            finally { Umgebung.SetzeEinstellung(eEinstellung.Zeige_Textbotschaft, false); }
        }

        /// <summary>Help asked for in a dialog (F1) opens the program's help page.</summary>
        [Fact]
        public void KontexthilfeEinesDialogsZeigtDieHilfeseite()
        {
            string ort = null;
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                MitHilfeordner(() => EinstellungTests.Umgebungsdialog(w, d =>
                {
                    // OnHelpRequested is protected, so it is invoked by reflection on the dialog,
                    // raising HelpRequested as F1 would.
                    ort = Geoeffnet(() => typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(d, new object[] { new HelpEventArgs(Point.Empty) }));
                    // The dialog is closed directly, since no button is pressed.
                    d.Close();
                }));
            Assert.Equal(Path.Combine(Hilfen.Programmverzeichnis, "OKSTRAWerkzeug.htm"), ort);
        }
    }
}
