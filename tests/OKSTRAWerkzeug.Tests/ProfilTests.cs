/*
 * Drives the tool's profile menus by clicking them and checks what a user would see: the profile
 * label, the chosen profile object, the menu entries and the messages collected by Dialoge.
 * Profildatei writes a renamed copy of the sample profile to a temp file. Einbinden hands that
 * file to Dialoge before clicking the menu, so the file dialog the menu opens receives it. Each
 * test opens its own tool window in a using block, and tests that change a global setting or open
 * the navigator restore them in finally. The editor-launch test reads the recorded command line
 * only after the window is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Profiles in OKSTRA-Werkzeug (Einstellungen > Profildatei einbinden..., Profile...; Bearbeiten > Profil editieren..., Profileditor...).</summary>
    public class ProfilTests
    {
        /// <summary>The sample profile of the stand-in's data (daten/profile), under a new file name and profile name.</summary>
        internal static string Profildatei(string name)
        {
            // A GUID file name keeps repeated runs apart, and the group caption Einbinden derives
            // from it is unique too.
            string datei = DateiTests.Temp(Guid.NewGuid().ToString("N") + ".xml");
            // The match includes the trailing space after the attribute, so name "Netz B" turns
            // name="Strassennetz"  into name="Netz B" . If the sample is spelled differently,
            // nothing is replaced and lookups by the new name find no entry.
            File.WriteAllText(datei, File.ReadAllText(Path.Combine(Hilfen.Programmverzeichnis, "daten", "profile", "strassennetz.xml")).Replace("name=\"Strassennetz\" ", "name=\"" + name + "\" "));
            return datei;
        }

        /// <summary>Einstellungen > Profildatei einbinden... with the file; the caption of its group in Einstellungen > Profile....</summary>
        internal static string Einbinden(OKSTRAWerkzeug w, string datei, Dialoge d)
        {
            // This must come before the click, because the menu command asks Dialoge for its file
            // while it runs.
            d.Datei(datei);
            Hilfen.Menue(w, "Einstellungen", "Profildatei einbinden...").PerformClick();
            // The caption follows the same pattern as the built-in group "Profildatei
            // strassennetz.xml ...", using only the file name and not the folder.
            return "Profildatei " + Path.GetFileName(datei) + " ...";
        }

        /// <summary>
        /// Returns only the direct children of the menu item, in menu order, so callers can check
        /// both position and content.
        /// </summary>
        private static string[] Eintraege(ToolStripMenuItem m) { return m.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray(); }

        private static string Profiltext(OKSTRAWerkzeug w) { return DateiTests.Feld(w, "textBoxProfil"); }

        [Fact]
        public void ProfildateiEinbindenUndProfilWaehlen()
        {
            string datei = Profildatei("Netz B");
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge())
            {
                string gruppe = Einbinden(w, datei, d);
                string[] eintraege = Eintraege(Hilfen.Menue(w, "Einstellungen", "Profile..."));
                // Filtering down to the two groups of interest checks their relative order: the
                // built-in group comes first and the newly bound file after it.
                Assert.Equal(new[] { "Profildatei strassennetz.xml ...", gruppe }, eintraege.Where(e => e.StartsWith("Profildatei strassennetz.xml") || e == gruppe));
                // The four fixed commands always close the list, whatever groups precede them.
                Assert.Equal(new[] { "Standardprofil", "Profil verwenden", "Profilauswahl aufheben", "Profile neu einlesen" }, eintraege.Skip(eintraege.Length - 4));
                // The menu path is group caption, then profile name, the same name Profildatei
                // wrote into the file.
                Hilfen.Menue(w, "Einstellungen", "Profile...", gruppe, "Netz B").PerformClick();
                Assert.Equal("Profil: Netz B", Profiltext(w));
                // The chosen profile keeps the file path exactly as it was passed to the dialog.
                Assert.Equal(datei, w.GewähltesProfil.GibDateiname());
                Assert.Empty(d.Meldungen);
            }
        }

        [Fact]
        public void StandardprofilWaehlenUndAuswahlAufheben()
        {
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Standardprofil", "OKSTRA-1.015").PerformClick();
                // For a standard profile the label repeats the version after the name.
                Assert.Equal("Profil: Standardprofil OKSTRA-1.015 OKSTRA-1.015", Profiltext(w));
                Assert.True(w.GewähltesProfil.IstStandardprofil());
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profilauswahl aufheben").PerformClick();
                // Clearing the choice empties the label and sets GewähltesProfil to null, not to a
                // blank profile.
                Assert.Equal("", Profiltext(w));
                Assert.Null(w.GewähltesProfil);
            }
        }

        [Fact]
        public void ProfileNeuEinlesen()
        {
            string datei = Profildatei("vorher");
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge())
            {
                string gruppe = Einbinden(w, datei, d);
                // The file is renamed on disk after it was bound. Without "Profile neu einlesen"
                // the group would still list "vorher".
                File.WriteAllText(datei, File.ReadAllText(datei).Replace("name=\"vorher\"", "name=\"nachher\""));
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profile neu einlesen").PerformClick();
                // The group lists only "nachher", so re-reading replaces entries rather than
                // adding them.
                Assert.Equal(new[] { "nachher" }, Eintraege(Hilfen.Menue(w, "Einstellungen", "Profile...", gruppe)));
            }
        }

        /// <summary>A file that is no profile file is reported when the profiles are read, once; the other profiles are listed.</summary>
        [Fact]
        public void KeineProfildateiWirdGemeldet()
        {
            string datei = DateiTests.Temp(Guid.NewGuid().ToString("N") + ".xml");
            // A well-formed data set root with no profile element, so it is read as XML but
            // rejected as a profile.
            File.WriteAllText(datei, "<Datenbestand version=\"OKSTRA-2.017\"/>");
            try
            {
                using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                using (Dialoge d = new Dialoge())
                {
                    Einbinden(w, datei, d);
                    Hilfen.Menue(w, "Einstellungen", "Profile...", "Profile neu einlesen").PerformClick();
                    // Single requires exactly one message, so all read errors are gathered into
                    // one report.
                    string text = d.Meldungen.Single();
                    Assert.StartsWith("Es gab Fehler beim Lesen des Profils: " + datei, text);
                    Assert.Contains("ist keine Profildatei (kein Element profile mit profil)", text);
                    Assert.EndsWith("Beim Lesen der Profile sind Fehler gemeldet worden. Bitte prüfen Sie auch das Protokoll.", text);
                    // The faulty file does not stop the built-in profiles from being listed.
                    Assert.Contains("Profildatei strassennetz.xml ...", Eintraege(Hilfen.Menue(w, "Einstellungen", "Profile...")));
                }
            }
            finally { File.Delete(datei); }
        }

        [Fact]
        public void ProfilImNavigatorEditieren()
        {
            // The setting is global, so finally resets it to false for later tests.
            Umgebung.SetzeEinstellung(eEinstellung.VerknüpfungProfilEditor, true);
            using (Dialoge d = new Dialoge())
            try
            {
                using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                {
                    // A profile must be chosen before "Profil editieren..." has something to open.
                    Hilfen.Menue(w, "Einstellungen", "Profile...", "Profildatei strassennetz.xml ...", "Strassennetz").PerformClick();
                    Hilfen.Menue(w, "Bearbeiten", "Profil editieren...").PerformClick();
                    // The navigator is reached statically rather than through the tool window, so
                    // it can outlive the window.
                    Navigator nav = Navigator.GibNavigator;
                    Assert.True(nav.Visible);
                    Assert.Equal("Profil Strassennetz (OKSTRA Version 2.017)", nav.Text);
                    Assert.Equal("Profil Strassennetz", Bedienung.Baum(nav).Nodes[0].Text);
                    // ProfilEditieren records that the navigator was opened for a profile, not for
                    // a data set.
                    Assert.True(nav.ProfilEditieren);
                }
            }
            finally
            {
                // Closes the navigator even when an assertion throws, since otherwise it would
                // survive into other tests.
                Navigator.SchließeNavigator(true);
                Umgebung.SetzeEinstellung(eEinstellung.VerknüpfungProfilEditor, false);
            }
        }

        [Fact]
        public void ProfileditorMitDemGewaehltenProfilStarten()
        {
            string datei = Profildatei("Netz C");
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge())
            {
                // Einbinden returns the group caption, which serves directly as the next step of
                // the menu path.
                Hilfen.Menue(w, "Einstellungen", "Profile...", Einbinden(w, datei, d), "Netz C").PerformClick();
                Hilfen.Menue(w, "Bearbeiten", "Profileditor...").PerformClick();
            }
            // Checked after the window is disposed. Prozesse.Beende returns the recorded command
            // line of the started editor: program, "Profileditor", "depending", then the file path
            // and profile name.
            Assert.Equal(new[] { "OKSTRA-Profileditor.exe", "Profileditor", "depending", "-profildatei", datei, "-profilname", "Netz C" },
                Prozesse.Beende("OKSTRA-Profileditor.exe"));
        }

        /// <summary>
        /// Started as OKSTRA-Profileditor or the tool starts it ("depending -profildatei F -profilname N", Tools.cs): the profile is
        /// chosen; a file of the profile folder, named by another path, is listed once.
        /// </summary>
        [Fact]
        public void AbhaengigGestartetMitProfil()
        {
            // The "daten/.." detour names the same file as the built-in profile folder by another
            // path. The final assertion shows it is listed once, not twice.
            string datei = Path.Combine(Hilfen.Programmverzeichnis, "daten", "..", "daten", "profile", "strassennetz.xml");
            // The window is built directly so IsDepending and the profile are set before Show
            // runs.
            OKSTRAWerkzeug w = new OKSTRAWerkzeug(false) { IsDepending = true, Profildatei = datei, Profilname = "Strassennetz" };
            using (w)
            using (Dialoge d = new Dialoge())
            {
                w.Show();
                // DoEvents lets the queued start-up handling run, so the profile has been applied
                // before the label is read.
                Application.DoEvents();
                Assert.Equal("Profil: Strassennetz", Profiltext(w));
                // A window started as a dependent of the editor hides the command that would start
                // the editor.
                Assert.False(Hilfen.Menue(w, "Bearbeiten", "Profileditor...").Available);
                Assert.Equal(new[] { "Strassennetz" }, Eintraege(Hilfen.Menue(w, "Einstellungen", "Profile...", "Profildatei strassennetz.xml ...")));
            }
        }
    }
}
