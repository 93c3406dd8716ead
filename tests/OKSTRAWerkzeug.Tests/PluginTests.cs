/*
 * Drives each plug-in the way a user would: a menu click under Bearbeiten > Plugins..., with a
 * Dialoge queue answering the modal dialogs that click opens and recording the text of every
 * message box. Most tests load a sample file through DateiTests.Geladen, run one or more menu
 * entries and then inspect the window's data sets (Bestand, Fremdbestand, BestandListe), the
 * objects handed to the Navigator, files written to the temp folder or stored settings. Answers
 * must be queued in the order the plug-in opens its dialogs. Dialoge dismisses any dialog that
 * does not fit the head of the queue and keeps that answer waiting, so a wrong order makes
 * AlleBeantwortet fail.
 */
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
    /// <summary>The plug-ins from their entries in the main window's menus.</summary>
    public class PluginTests
    {
        /// <summary>Bearbeiten > Plugins... > Gruppe > Beschreibung [> Untergruppe].</summary>
        private static void Plugin(OKSTRAWerkzeug w, Dialoge d, params string[] pfad)
        {
            // PerformClick runs the plug-in synchronously; the modal dialogs it opens are answered
            // by the Dialoge timer while the click is still running.
            Hilfen.Menue(w, new[] { "Bearbeiten", "Plugins..." }.Concat(pfad).ToArray()).PerformClick();
            // After the click returns, every queued answer must have been used; the recorded
            // messages are put in the failure text to show where the plug-in went instead.
            Assert.True(d.AlleBeantwortet, "Dialoge offen; Meldungen: " + string.Join(" | ", d.Meldungen));
        }

        /// <summary>
        /// Runs a plug-in without any prepared answers, so each dialog it opens is cancelled or
        /// gets its default button, and returns the texts of all message boxes shown.
        /// </summary>
        private static List<string> Plugin(OKSTRAWerkzeug w, params string[] pfad)
        {
            using (Dialoge d = new Dialoge())
            {
                Plugin(w, d, pfad);
                // The list stays readable after the using block, because Dispose only stops and
                // disposes the timer.
                return d.Meldungen;
            }
        }

        /// <summary>The text box in the menu bar (search pattern, factor).</summary>
        private static void Muster(OKSTRAWerkzeug w, string text)
        {
            // The menu bar holds a single text box of this name; the search and factor plug-ins
            // read their input from it.
            w.MainMenuStrip.Items.OfType<ToolStripTextBox>().Single(t => t.Name == "patternToolStripTextBox").Text = text;
        }

        /// <summary>
        /// Filters the whole data set by object type name; the result is lazy and is evaluated
        /// again on each enumeration.
        /// </summary>
        private static IEnumerable<Fachobjekt> Objekte(Datenbestand b, string art)
        {
            return b.GibEnumerator().Cast<Fachobjekt>().Where(fo => fo.GibObjektartname() == art);
        }

        private static Fachobjekt Objekt(Datenbestand b, string id)
        {
            // Single fails the test when no object, or more than one, carries this InternId.
            return b.GibEnumerator().Cast<Fachobjekt>().Single(fo => fo.Gib("InternId").Gib<string>() == id);
        }

        [Fact]
        public void BkmKorrekturLegtEinenBlockJeStrasseAn()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // The message is checked through Contains, and its double space is part of the
                // expected text.
                List<string> meldungen = Plugin(w, "Korrekturen", "Betriebskilometer korrigieren", "Block defaultieren");
                Assert.Contains(meldungen, m => m.Contains("Korrektur der Blockzuordnung  für 2 (von 2) ausgeführt"));
                Fachobjekt block = Objekte(w.Bestand, "Block").Single();
                // The new block gets the number 00000000 and is linked to street S1; every
                // Betriebskilometer then points to that same block instance.
                Assert.Equal("00000000", block.Gib("Blocknummer").Gib<string>());
                Assert.Same(Objekt(w.Bestand, "S1"), block.Gib("auf_Strasse").Gib<Fachobjekt>());
                Assert.All(Objekte(w.Bestand, "Betriebskilometer"), k => Assert.Same(block, k.Gib("in_Block").Gib<Fachobjekt>()));
            }
        }

        [Fact]
        public void IDKorrekturUebernimmtDieInternIdBeiIdmvuDaten()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("idmvu-1.000.xml")))
            {
                List<string> meldungen = Plugin(w, "Korrekturen", "Kennung korrigieren", "ID erzeugen (nur für IDMVU-Daten)");
                // Only 3 of the 5 objects are corrected: MS-100 and MW-1 take their InternId as
                // ID, while MS-300 ends up with M3 and not with its InternId.
                Assert.Contains("Korrektur der ID für 3 (von 5) ausgeführt", meldungen);
                Assert.Equal("MS-100", Objekt(w.Bestand, "MS-100").Gib("ID").Gib<string>());
                Assert.Equal("MW-1", Objekt(w.Bestand, "MW-1").Gib("ID").Gib<string>());
                Assert.Equal("M3", Objekt(w.Bestand, "MS-300").Gib("ID").Gib<string>());
            }
        }

        /// <summary>The objects (InternId) that the plug-in handed to the Navigator; the Navigator is closed again.</summary>
        private static string[] ImNavigator()
        {
            // Sorted so the comparison does not depend on the order in which the plug-in handed
            // over the objects.
            string[] ids = Navigator.EditierteObjekte.Cast<Fachobjekt>().Select(f => f.Gib("InternId").Gib<string>()).OrderBy(x => x).ToArray();
            // Closes every open Navigator so the next plug-in run in the same test starts without
            // one.
            foreach (Navigator n in Application.OpenForms.OfType<Navigator>().ToList()) n.Close();
            return ids;
        }

        [Theory]
        [InlineData("Korrekt verortet", "O1")]
        [InlineData("nur bei Nullpunkt", "O3")]
        [InlineData("nicht verortet", "O4")]
        [InlineData("ohne Nullpunkt", "O5")]
        [InlineData("alle", "O1 O2 O3 O4 O5")]
        public void NullpunktorteNachVerortung(string untergruppe, string erwartet)
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // An empty list means that the search showed no message box at all; the hits are
                // checked through the Navigator instead.
                Assert.Empty(Plugin(w, "Suche", "Nullpunktorte finden", untergruppe));
                Assert.Equal(erwartet.Split(' '), ImNavigator());
            }
        }

        [Fact]
        public void ObjektsuchePositivUndNegativMitDemMusterDerSuchbox()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // With this pattern the positive search finds G1 and G2, and the negative search
                // finds the remaining G3.
                Muster(w, "^SH-08");
                Assert.Empty(Plugin(w, "Suche", "Objekt per Kennung finden", "positiv"));
                Assert.Equal(new[] { "G1", "G2" }, ImNavigator());
                Assert.Empty(Plugin(w, "Suche", "Objekt per Kennung finden", "negativ"));
                Assert.Equal(new[] { "G3" }, ImNavigator());
                // An opening bracket alone is a pattern the plug-in cannot use, and the error
                // message it reports names the pattern.
                Muster(w, "[");
                Assert.Contains(Plugin(w, "Suche", "Objekt per Kennung finden", "positiv"), m => m.StartsWith("Fehler bei Suche mit Muster ["));
            }
        }

        [Fact]
        public void IsybauNachbarVerknuepftObjekteUeberDenInformationstext()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // The file dialog of the ISYBAU loader gets the neighbouring network file; the
                // using statement stops the timer as soon as the plug-in returns.
                using (Dialoge d = new Dialoge().Datei(Hilfen.Testdatei("ISYBAU-netz.xml")))
                    Plugin(w, d, "Nachbarstandards", "ISYBAU", "laden");
                // All 3 foreign objects are loaded; two are linked to one object each through the
                // information text, and SCH_0816 is linked to none.
                Assert.Equal(3, w.Fremdbestand.GibAnzahl());
                Assert.Equal(new[] { "G1" }, Verknuepft(w.Fremdbestand.Suche("SCH_0815")));
                Assert.Equal(new[] { "G2" }, Verknuepft(w.Fremdbestand.Suche("HAL_0815_0816")));
                Assert.Empty(Verknuepft(w.Fremdbestand.Suche("SCH_0816")));
                // A file that does not exist is answered in the same way, and the plug-in reports
                // it in a message box instead of throwing.
                using (Dialoge d = new Dialoge().Datei(Hilfen.Testdatei("fehlt-ISYBAU.xml")))
                {
                    Plugin(w, d, "Nachbarstandards", "ISYBAU", "laden");
                    Assert.Contains(d.Meldungen, m => m.Contains("fehlt-ISYBAU.xml ist nicht verfügbar"));
                }
            }
        }

        /// <summary>The objects (InternId) linked with a foreign object.</summary>
        private static IEnumerable<string> Verknuepft(Fremdobjekt fo)
        {
            // The list of linked objects is a non-public field of Fremdobjekt, so it is read
            // through reflection.
            IEnumerable liste = (IEnumerable)typeof(Fremdobjekt).GetField("Verknuepft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fo);
            return liste.Cast<Fachobjekt>().Select(f => f.Gib("InternId").Gib<string>()).OrderBy(s => s);
        }

        [Fact]
        public void OkstraIdSetzenUndLoeschen()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // S1 already has an OKSTRA_ID before the run; the plug-in sets the other 17 of the
                // 18 and leaves S1's value unchanged.
                string s1 = Objekt(w.Bestand, "S1").Gib("OKSTRA_ID").Gib<string>();
                Assert.Contains("OKSTRA_ID für 17 Fachobjekte (von 18) gesetzt", Plugin(w, "Korrekturen", "OKSTRA_ID", "setzen"));
                Assert.Equal(s1, Objekt(w.Bestand, "S1").Gib("OKSTRA_ID").Gib<string>());
                // After setting, all 18 objects carry an OKSTRA_ID and no two of them share one.
                Assert.Equal(18, w.Bestand.GibEnumerator().Cast<Fachobjekt>().Select(fo => fo.Gib("OKSTRA_ID").Gib<string>()).Distinct().Count());
                // Deleting counts all 18 objects, including S1, and afterwards every OKSTRA_ID is
                // unset.
                Assert.Contains("OKSTRA_ID für 18 Fachobjekte (von 18) gelöscht", Plugin(w, "Korrekturen", "OKSTRA_ID", "löschen"));
                Assert.All(w.Bestand.GibEnumerator().Cast<Fachobjekt>(), fo => Assert.True(fo.Gib("OKSTRA_ID").IstUnbelegt()));
            }
        }

        [Fact]
        public void StationkorrekturMInKmKmInMUndFaktor()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // A function rather than a list, so each call reads the current Station values of
                // P1, P2 and P3 again.
                Func<double[]> stationen = () => new[] { "P1", "P2", "P3" }.Select(id => Objekt(w.Bestand, id).Gib("Station").Gib<double>()).ToArray();
                Assert.Contains(Plugin(w, "Korrekturen", "Stationierung korrigieren", "m -> km"), m => m.Contains(" für 3 (von 3) ausgeführt"));
                // m -> km divides by 1000: 850.25 becomes 0.85025 and 120 becomes 0.12, while 0
                // stays 0.
                Assert.Equal(new[] { 0, 0.85025, 0.12 }, stationen(), new Naehe());
                Plugin(w, "Korrekturen", "Stationierung korrigieren", "km -> m");
                Assert.Equal(new[] { 0, 850.25, 120 }, stationen(), new Naehe());
                // The factor is read from the menu text box with a decimal comma; 850.25 × 2.5 =
                // 2125.625 and 120 × 2.5 = 300.
                Muster(w, "2,5");
                Plugin(w, "Korrekturen", "Stationierung korrigieren", "Faktor");
                Assert.Equal(new[] { 0, 2125.625, 300 }, stationen(), new Naehe());
            }
        }

        /// <summary>
        /// Compares doubles with a tolerance of 1e-9, so results of the division and multiplication
        /// do not have to be exactly equal.
        /// </summary>
        private class Naehe : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-9; }
            /// <summary>
            /// A constant hash code keeps values that count as equal within the tolerance from ever
            /// getting different hash codes.
            /// </summary>
            public int GetHashCode(double d) { return 0; }
        }

        /// <summary>The data-set choice: every data set checked, then Weiter.</summary>
        private static Dialoge AlleBestaende(Dialoge d)
        {
            // Answers the data-set choice form: every entry in its list is checked, then Weiter is
            // clicked, which closes the form.
            return d.Formular<Bestandauswahl>(f =>
            {
                foreach (ListViewItem i in f.Controls.Find("listViewBestände", true).OfType<ListView>().Single().Items) i.Checked = true;
                f.Controls.Find("buttonWeiter", true).OfType<Button>().Single().PerformClick();
            });
        }

        [Fact]
        public void BestandverschmelzungVereinigtZweiGeladeneBestaende()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                Datenbestand erster = w.Bestand;
                // Queued in the order the merge plug-in opens its dialogs: first the question
                // answered with Yes, then the file dialog for the second sample file, then the
                // data-set choice.
                using (Dialoge d = AlleBestaende(new Dialoge().Antwort(DialogResult.Yes).Datei(Hilfen.Testdatei("plugins-2.017-b.xml"))))
                    Plugin(w, d, "Verschmelzung", "Datenbestände verschmelzen");
                // Loading the second file adds a second data set to the window; the merge writes
                // into the first one, which ends up with 23 objects, 2 of them streets.
                Assert.Equal(2, w.BestandListe.Count);
                Assert.Equal(23, erster.GibAnzahl());
                Assert.Equal(2, Objekte(erster, "Strasse").Count());
            }
            // Second case: a second file of an older OKSTRA version; the merge stops with a
            // message box about the different versions.
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            using (Dialoge d = AlleBestaende(new Dialoge().Antwort(DialogResult.Yes).Datei(Hilfen.Testdatei("okstra-1.015.cte"))))
            {
                Plugin(w, d, "Verschmelzung", "Datenbestände verschmelzen");
                Assert.Contains(d.Meldungen, m => m.StartsWith("Die gewählten Datenbestände besitzen verschiedene Versionen"));
            }
        }

        [Fact]
        public void BestandvergleichZeigtGleicheUndVerschiedeneObjekte()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // The result window stays open after the plug-in returns, because Dialoge only
                // answers forms that are modal.
                Form resultat = Vergleichsresultat(w, "plugins-2.017-b.xml");
                ListView liste = resultat.Controls.Find("listViewVergleich", true).OfType<ListView>().Single();
                // Each row is turned into its cell texts joined by ";", so rows can be compared as
                // plain strings.
                List<string> zeilen = liste.Items.Cast<ListViewItem>()
                    .Select(i => string.Join(";", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text))).ToList();
                Button weiter = resultat.Controls.Find("buttonWeiter", true).OfType<Button>().Single();
                // Records the row selected when the window opens, before Weiter is clicked twice.
                List<int> gewaehlt = new List<int> { liste.SelectedIndices.Cast<int>().Single() };
                for (int i = 0; i < 2; i++) { weiter.PerformClick(); gewaehlt.Add(liste.SelectedIndices.Cast<int>().Single()); }
                resultat.Close();
                // the first differing row alone is selected, and "Nächster Unterschied" goes on to the next ones
                Assert.Equal(new[] { 1, 3, 4 }, gewaehlt);
                // Row 0 is a heading for the object type with empty cells; row 1 holds the first
                // object that differs between the two data sets.
                Assert.Equal(new[] { "Objektart Abschnitt;;;", "712300100;1;1;(verschieden)" }, zeilen.Take(2));
                Assert.Contains(zeilen, z => z.Contains("|SH-0815|") && z.EndsWith(";1;1;(gleich)"));
                // An object found only in the second data set shows 0 and 1 and has no comparison
                // text.
                Assert.Contains(zeilen, z => z.Contains("|SH-0999|") && z.EndsWith(";0;1;"));
            }
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // Compares the sample file with itself, so no row differs.
                Form resultat = Vergleichsresultat(w, "plugins-2.017.xml");
                ListView liste = resultat.Controls.Find("listViewVergleich", true).OfType<ListView>().Single();
                resultat.Controls.Find("buttonWeiter", true).OfType<Button>().Single().PerformClick();
                int gewaehlt = liste.SelectedIndices.Cast<int>().Single();
                int letzte = liste.Items.Count - 1;
                resultat.Close();
                // with no difference after the selected row, "Nächster Unterschied" ends on the last row
                Assert.Equal(letzte, gewaehlt);
            }
            // As for the merge, a second file of another version is refused with a message box.
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            using (Dialoge d = AlleBestaende(new Dialoge().Antwort(DialogResult.Yes).Datei(Hilfen.Testdatei("okstra-1.015.cte"))))
            {
                Plugin(w, d, "Vergleiche", "Datenbestände vergleichen");
                Assert.Contains(d.Meldungen, m => m.StartsWith("Die gewählten Datenbestände besitzen verschiedene Versionen"));
            }
        }

        /// <summary>Vergleiche > Datenbestände vergleichen with the loaded data set and zweiteDatei, every object type; the result window it opens.</summary>
        private static Form Vergleichsresultat(OKSTRAWerkzeug w, string zweiteDatei)
        {
            // Five answers in order: the Yes question, the second file, all data sets, Weiter in
            // the object-type list (with every type, as in the summary) and a final Yes.
            using (Dialoge d = AlleBestaende(new Dialoge().Antwort(DialogResult.Yes).Datei(Hilfen.Testdatei(zweiteDatei)))
                .Formular<Objektartliste>(f => f.Controls.Find("buttonWeiter", true).OfType<Button>().Single().PerformClick())
                .Antwort(DialogResult.Yes))
                Plugin(w, d, "Vergleiche", "Datenbestände vergleichen");
            // Looked up by type name among the open forms; Single fails if the plug-in opened no
            // result window or more than one.
            return Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "Vergleichsresultat");
        }

        /// <summary>Einstellungen > Profile... > Standardprofil > version.</summary>
        private static void Standardprofil(OKSTRAWerkzeug w, string version)
        {
            // Selecting a default profile through the menu changes the window's chosen profile,
            // which the reduction plug-in checks.
            Hilfen.Menue(w, "Einstellungen", "Profile...", "Standardprofil", version).PerformClick();
        }

        [Fact]
        public void BestandreduzierungPrueftProfilUndVersion()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // Without a profile the plug-in refuses to run; with a 1.015 profile it refuses
                // because the versions differ; only with 2.017 does it run silently.
                Assert.Contains("Kein Profil gewählt. Der Vorgang wird abgebrochen.", Plugin(w, "Korrekturen", "Datenbestand", "mit Profil reduzieren"));
                Standardprofil(w, "OKSTRA-1.015");
                Assert.Contains(Plugin(w, "Korrekturen", "Datenbestand", "mit Profil reduzieren"), m => m.StartsWith("Datenbestand und Profil besitzen verschiedene Versionen"));
                Standardprofil(w, "OKSTRA-2.017");
                Assert.Empty(Plugin(w, "Korrekturen", "Datenbestand", "mit Profil reduzieren"));
                // The reduction with the standard 2.017 profile keeps all 18 objects of the sample
                // file.
                Assert.Equal(18, w.Bestand.GibAnzahl());
            }
        }

        [Fact]
        public void ProfilAusgabeSchreibtDasProfilAlsText()
        {
            // A unique file name in the temp folder, so runs do not read output from earlier runs.
            string datei = Path.Combine(Path.GetTempPath(), "okstra-test-" + Guid.NewGuid().ToString("N") + ".txt");
            // An empty window without data is enough, as the profile output only needs a chosen
            // profile.
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profildatei strassennetz.xml ...", "Strassennetz").PerformClick();
                using (Dialoge d = new Dialoge().Datei(datei))
                    Plugin(w, d, "Ausgabe", "Profil ausgeben", "Text (Text)");
            }
            // Read only after the window has been disposed, when the plug-in has finished writing.
            string text = File.ReadAllText(datei);
            // The text may start with a byte order mark, which is removed before the start is
            // compared.
            Assert.StartsWith("Profil: Strassennetz Version: OKSTRA-2.017", text.TrimStart('\uFEFF'));
            Assert.Contains("Objektart:     Betriebskilometer", text);
            Assert.Contains("Schlüsseltabelle: Strassenklasse", text);
            Assert.Contains("\"B\" \"Bundesstraße\"", text);
            Assert.Contains("Kilometer  (1 : 1) Datentyp Zahl", text);
            Assert.Contains("Strassennummer  (1 : 1) Datentyp Ganzzahl", text);
            Assert.Contains("Baudatum  (0 : 1) Datentyp DATUM", text);
        }

        /// <summary>The profile output with Ctrl+Shift held: FuehreAus then calls the plug-in's own exportiere, which writes the server configuration beside the profile file.</summary>
        [Fact]
        public void ProfilAusgabeSchreibtDieServerkonfiguration()
        {
            // ProfilTests provides the profile file; Einbinden returns the caption under which it
            // appears in the Profile... menu.
            string datei = ProfilTests.Profildatei("Netz S");
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge())
            {
                Hilfen.Menue(w, "Einstellungen", "Profile...", ProfilTests.Einbinden(w, datei, d), "Netz S").PerformClick();
                // The Tag of a plug-in's menu entry is its PluginDescription, whose Objekt is the
                // plug-in instance that the private method is called on.
                object plugin = ((OKSTRAPlugin.PluginDescription)Hilfen.Menue(w, "Bearbeiten", "Plugins...", "Ausgabe", "Profil ausgeben", "Text (Text)").Tag).Objekt;
                plugin.GetType().GetMethod("exportiere", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(plugin, new object[] { "", w.GewähltesProfil, false, true, new ArrayList() });
                // No message box was shown while the server configuration was written.
                Assert.Empty(d.Meldungen);
            }
            string ordner = Path.GetDirectoryName(datei);
            // Both generated files are written to the folder of the profile file; each listed
            // table, target and column must appear as one Table element.
            string mapping = File.ReadAllText(Path.Combine(ordner, "XtraSrvConfig_Mapping-gen.inc.xml"));
            foreach (string spalte in new[] { "strasse\" target=\"okstra:Strassennummer\" value=\"strassennummer", "strasse\" target=\"okstra:OKSTRA_ID\" value=\"okstra_id",
                "strassenpunkt\" target=\"okstra:Station\" value=\"station", "strassenpunkt\" target=\"okstra:Punktgeometrie\" value=\"punktgeometrie",
                "betriebskilometer\" target=\"okstra:gesperrt\" value=\"gesperrt", "betriebskilometer\" target=\"okstra:Baudatum\" value=\"baudatum" })
                Assert.Contains("<Table table_name=\"" + spalte + "\"/>", mapping);
            // Every listed object type appears as a PGISFeatureType in the generated geo-index
            // file.
            string geoindizes = File.ReadAllText(Path.Combine(ordner, "XtraSrvConfig_Geoindexes-gen.inc.xml"));
            foreach (string art in new[] { "Strassenpunkt", "Nullpunkt", "Abschnitt" })
                Assert.Contains("<PGISFeatureType>okstra:" + art + "</PGISFeatureType>", geoindizes);
        }

        /// <summary>The grid-file dialog: the given pair of systems, a file added through "Datei wählen...", then Schließen.</summary>
        private static void Gitterdatei(OKSTRAWerkzeug w, string quelle, string ziel, string datei, List<string> vorhanden)
        {
            // The grid-file form is opened by the menu click and handled first; the queued file
            // answer is then used by the file dialog that buttonWahl opens.
            using (Dialoge d = new Dialoge().Formular<NavigatorForm>(f =>
            {
                // Records the stored pairs shown before anything is changed, so the caller can see
                // what earlier runs saved.
                vorhanden.AddRange(f.Controls.Find("comboBoxExisting", true).OfType<ComboBox>().Single().Items.Cast<string>());
                f.Controls.Find("comboBoxQuelle", true).OfType<ComboBox>().Single().SelectedItem = quelle;
                f.Controls.Find("comboBoxZiel", true).OfType<ComboBox>().Single().SelectedItem = ziel;
                // the file dialog opens inside the click: answered after this handler has returned
                f.BeginInvoke(new Action(() =>
                {
                    f.Controls.Find("buttonWahl", true).OfType<Button>().Single().PerformClick();
                    f.Controls.Find("buttonSchließen", true).OfType<Button>().Single().PerformClick();
                }));
            }).Datei(datei))
            {
                // This entry is not under Plugins..., so the click is made directly and then
                // checked for unused answers, as Plugin does.
                Hilfen.Menue(w, "Einstellungen", "Koordinatensystem", "Gitterdatei...").PerformClick();
                Assert.True(d.AlleBeantwortet, "Dialoge offen; Meldungen: " + string.Join(" | ", d.Meldungen));
            }
        }

        [Fact]
        public void GitterdateienWerdenGespeichertUndWiederGelesen()
        {
            // A fresh temp folder holds the grid files, so their full paths are unique to this
            // run.
            string ordner = Path.Combine(Path.GetTempPath(), "okstra-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            string[] gitter = { Path.Combine(ordner, "BETA2007.gsb"), Path.Combine(ordner, "BWTA2017.gsb") };
            // The grid files are created empty so that the chosen paths point to existing files.
            foreach (string g in gitter) File.WriteAllText(g, "");
            // The texts of the two coordinate systems, as the form's combo boxes list them.
            string gk = Umgebung.GibTextZuWert(eAufzaehlungen.eKoordRefSys, (int)eKoordRefSys.DHDN_GK3);
            string utm = Umgebung.GibTextZuWert(eAufzaehlungen.eKoordRefSys, (int)eKoordRefSys.ETRS89_UTM32);
            List<string> vorhanden = new List<string>();
            try
            {
                using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                {
                    Gitterdatei(w, gk, utm, gitter[0], vorhanden);
                    Gitterdatei(w, gk, utm, gitter[1], vorhanden);
                    Gitterdatei(w, utm, gk, gitter[0], vorhanden);
                }
                // Each call adds the whole list of the existing-pairs box: the first call sees
                // only the blank entry, and the second also sees the pair the first call saved.
                Assert.Equal(new[] { " ", " ", gk + " : " + utm }, vorhanden.Take(3));
                // Pairs are joined with "&" and their fields with "@", and the files of one pair
                // with ","; the second file was added to the first pair, and the reverse direction
                // is a pair of its own.
                Assert.Equal("31467@25832@" + gitter[0] + "," + gitter[1] + "&25832@31467@" + gitter[0], Umgebung.GibEinstellung<string>(eEinstellung.Gitterdateien));
            }
            finally
            {
                // The setting is stored, so it is emptied even when an assertion fails, leaving
                // other tests unaffected.
                Umgebung.SetzeEinstellung(eEinstellung.Gitterdateien, "");
            }
        }

        private static IEnumerable<Control> Alle(Control c)
        {
            return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(Alle));
        }

        /// <summary>Wrong input that a plug-in checks for is reported in a message (antwort: "Nein" for the question to load more, or the file to choose).</summary>
        [Theory]
        [InlineData("", "Korrekturen>Datenbestand>mit Profil reduzieren", "", "", "Kein Bestand geladen.")]
        [InlineData("", "Vergleiche>Datenbestände vergleichen", "", "Nein", "Keine zwei Datenbestände zum Vergleich vorhanden.")]
        [InlineData("", "Verschmelzung>Datenbestände verschmelzen", "", "Nein", "Keine zwei Datenbestände für Verschmelzung vorhanden.")]
        [InlineData("", "Nachbarstandards>ISYBAU>laden", "", "", "Kein Datenbestand zur Verknüpfung mit Nachbarschema-Daten vorhanden.")]
        [InlineData("plugins-2.017.xml", "Nachbarstandards>ISYBAU>laden", "", "okstra-1.015.cte", "Fehler beim Laden der Daten.")]
        [InlineData("plugins-2.017.xml", "Korrekturen>Stationierung korrigieren>Faktor", "abc", "", "Fehler bei Faktorumwandlung abc")]
        [InlineData("plugins-2.017.xml", "Korrekturen>Stationierung korrigieren>Faktor", "-2", "", "Faktor -2 kann nicht verarbeitet werden")]
        [InlineData("idmvu-1.000.xml", "Korrekturen>OKSTRA_ID>setzen", "", "", "Plugin kann nur mit OKSTRA-Daten benutzt werden")]
        [InlineData("plugins-2.017.xml", "Korrekturen>Kennung korrigieren>ID erzeugen (nur für IDMVU-Daten)", "", "", "Die Korrektur der ID ist für OKSTRA-Daten nicht vorgesehen")]
        public void FalscheEingabeWirdGemeldet(string datei, string pfad, string muster, string antwort, string meldung)
        {
            // Cases with no file run on an empty window, where the plug-in should find no data
            // set.
            using (OKSTRAWerkzeug w = datei.Length > 0 ? DateiTests.Geladen(Hilfen.Testdatei(datei)) : Hilfen.Werkzeug())
            {
                // The object count before the run, 0 when nothing is loaded, to show afterwards
                // that the failed run changed no data.
                int anzahl = w.Bestand == null ? 0 : w.Bestand.GibAnzahl();
                // Always set, even to an empty text, so no pattern from the window's earlier state
                // reaches the plug-in.
                Muster(w, muster);
                // Created outside the using block because its answer depends on the test data: No
                // for the question about loading more data, or a file for the file dialog.
                Dialoge d = new Dialoge();
                if (antwort == "Nein") d.Antwort(DialogResult.No);
                else if (antwort.Length > 0) d.Datei(Hilfen.Testdatei(antwort));
                using (d)
                    Plugin(w, d, pfad.Split('>'));
                // StartsWith, as some messages go on with details after the expected text.
                Assert.Contains(d.Meldungen, m => m.StartsWith(meldung));
                Assert.Equal(anzahl, w.Bestand == null ? 0 : w.Bestand.GibAnzahl());
            }
        }

        [Fact]
        public void BestandreduzierungMitEinschraenkendemProfil()
        {
            using (OKSTRAWerkzeug w = DateiTests.Geladen(Hilfen.Testdatei("plugins-2.017.xml")))
            {
                // Choosing the Strassennetz profile from its profile file makes the reduction
                // remove the object types that profile does not contain.
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profildatei strassennetz.xml ...", "Strassennetz").PerformClick();
                Assert.Empty(Plugin(w, "Korrekturen", "Datenbestand", "mit Profil reduzieren"));
                Assert.Empty(Objekte(w.Bestand, "allgemeines_Punktobjekt"));
                // Removing the allgemeines_Punktobjekt objects and whatever else the profile
                // excludes brings the count from 18 down to 15.
                Assert.Equal(15, w.Bestand.GibAnzahl());
            }
        }
    }
}
