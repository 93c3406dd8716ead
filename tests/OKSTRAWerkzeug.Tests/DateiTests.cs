/*
 * Drives the OKSTRAWerkzeug main form through its menus as a user would. Hilfen.Menue finds and
 * clicks menu items, while a Dialoge object, held in a using block around the click, supplies file
 * names, answers what opens during the click and collects the messages shown. Lade, Geladen and
 * Gib wrap the common load and export paths. Inhalt turns a data set into a sorted list of
 * strings, so two data sets are equal when they hold the same objects in any order. BatchTests
 * reuses Geladen and Inhalt to read the files its runs write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Load and export files, checksum, statistics, several data sets, stop.</summary>
    public class DateiTests
    {
        /// <summary>
        /// Searches the form's controls recursively by name; Single fails unless exactly one
        /// control has that name.
        /// </summary>
        internal static string Feld(Form f, string name) { return f.Controls.Find(name, true).Single().Text; }

        /// <summary>Datei > Daten laden > Datei... with the given file.</summary>
        internal static void Lade(OKSTRAWerkzeug w, string datei, Dialoge d = null)
        {
            // A using block accepts null, so when the caller passes its own Dialoge nothing is
            // created here, and the caller's object is left for the caller to dispose.
            using (Dialoge eigene = d == null ? new Dialoge() : null)
            {
                // Datei returns the Dialoge it was called on, so dd is either the caller's object
                // or the one made above.
                Dialoge dd = (d ?? eigene).Datei(datei);
                Hilfen.Menue(w, "Datei", "Daten laden", "Datei...").PerformClick();
                // A dialog left unanswered fails the test, listing the messages seen so far.
                Assert.True(dd.AlleBeantwortet, "Dialoge offen; Meldungen: " + string.Join(" | ", dd.Meldungen));
            }
        }

        internal static OKSTRAWerkzeug Geladen(string datei)
        {
            // The caller owns the returned tool and must dispose it, as the tests do with using.
            OKSTRAWerkzeug w = Hilfen.Werkzeug();
            Lade(w, datei);
            Assert.True(w.Bestand != null, "nichts geladen: " + datei);
            return w;
        }

        /// <summary>Datei > Daten ausgeben... > entry, into the given file (no concordance).</summary>
        internal static void Gib(OKSTRAWerkzeug w, string eintrag, string datei)
        {
            // Answering No declines the concordance. The Dialoge is disposed once the export click
            // returns.
            using (Dialoge d = new Dialoge().Datei(datei).Antwort(DialogResult.No))
                Hilfen.Menue(w, "Datei", "Daten ausgeben...", eintrag).PerformClick();
        }

        /// <summary>The content of a data set as text: per object its type and values, relations by target type and target values.</summary>
        internal static List<string> Inhalt(Datenbestand b)
        {
            // werte joins the text of each property that is set and is not a relation, in the
            // order the object type lists its properties. For the Strasse of the CTE file this
            // gives "2079,St 2079|Ortsumgehung".
            Func<Fachobjekt, string> werte = fo => string.Join(",", fo.GibObjektart().GibEigenschaften(true).Cast<Eigenschaft>()
                .Select(e => fo.Gib(e.GibName())).Where(a => !a.IstUnbelegt() && a.GibTyp() != eTyp.Assoziation).Select(a => a.GibText()));
            List<string> liste = new List<string>();
            Enumerator en = b.GibEnumerator();
            while (en.MoveNext())
            {
                Fachobjekt fo = (Fachobjekt)en.Current;
                // Related objects appear only by their type and values, so an entry does not
                // depend on which object instance a relation points to.
                StringBuilder sb = new StringBuilder(fo.GibObjektartname() + "{" + werte(fo));
                foreach (Eigenschaft e in fo.GibObjektart().GibEigenschaften(true))
                {
                    AnyType a = fo.Gib(e.GibName());
                    if (a.GibTyp() == eTyp.Assoziation)
                        sb.Append(";" + e.GibName() + "->" + string.Join("|", a.Gib<Fachobjekt, System.Collections.ArrayList>().Cast<Fachobjekt>()
                            .Select(z => z.GibObjektartname() + "(" + werte(z) + ")").OrderBy(s => s)));
                }
                liste.Add(sb.Append("}").ToString());
            }
            // Ordinal sorting makes the list independent of the order in which objects were read
            // or written, so Assert.Equal can compare two lists directly.
            liste.Sort(StringComparer.Ordinal);
            return liste;
        }

        internal static string Temp(string name)
        {
            // A new folder per call keeps the tests' files apart; only the path is returned, and
            // the file itself is not created.
            string ordner = Path.Combine(Path.GetTempPath(), "okstra-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            return Path.Combine(ordner, name);
        }

        private static bool IstGzip(string datei)
        {
            byte[] b = File.ReadAllBytes(datei);
            // A file must have more than two bytes and start with the gzip signature 0x1f 0x8b.
            return b.Length > 2 && b[0] == 0x1f && b[1] == 0x8b;
        }

        [Fact]
        public void XmlDateiLadenZeigtVersionUndAnzahl()
        {
            using (OKSTRAWerkzeug w = Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                // The status box reports the version and the object count of the loaded file.
                Assert.Equal("Version: OKSTRA-2.017, 8 Objekte", Feld(w, "textBoxBestand"));
                Fachobjekt strasse = w.Bestand.GibEnumerator().Cast<Fachobjekt>().Single(f => f.GibObjektartname() == "Strasse");
                // Strassenklasse holds a relation to a key object, whose Kennung gives the class
                // "B".
                Assert.Equal("B", strasse.Gib("Strassenklasse").Gib<Fachobjekt>().Gib("Kennung").Gib<string>());
                Assert.Equal(12, strasse.Gib("Strassennummer").Gib<int>());
                // Following hat_Abschnitt_oder_Ast and then zu_Strasse must lead to exactly one
                // object.
                Assert.Equal(1, strasse.Gib("hat_Abschnitt_oder_Ast").Gib<Fachobjekt>().Gib("zu_Strasse").GibAnzahl());
            }
        }

        [Fact]
        public void CteDateiLaden()
        {
            using (OKSTRAWerkzeug w = Geladen(Hilfen.Testdatei("okstra-1.015.cte")))
            {
                Assert.Equal("Version: OKSTRA-1.015, 3 Objekte", Feld(w, "textBoxBestand"));
                Assert.Contains(Inhalt(w.Bestand), s => s.StartsWith("Strasse{2079,St 2079|Ortsumgehung;"));
            }
        }

        [Fact]
        public void XmlAusZipArchivLaden()
        {
            string datei = Temp("archiv.xml.zip");
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(datei, System.IO.Compression.ZipArchiveMode.Create))
                System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, Hilfen.Testdatei("okstra-2.017.xml"), "okstra-2.017.xml");
            // The Archive setting is switched on before loading the zip file; the test does not
            // switch it off again.
            Umgebung.SetzeEinstellung<bool>(eEinstellung.Archive, true);
            using (OKSTRAWerkzeug w = Geladen(datei))
                Assert.Equal(8, w.Bestand.GibAnzahl());
        }

        [Fact]
        public void KeinDatenbestandWirdGemeldet()
        {
            string datei = Temp("kaputt.xml");
            File.WriteAllText(datei, "<html><body>kein Datenbestand</body></html>");
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge())
            {
                // Passing its own Dialoge keeps the messages available after Lade returns.
                Lade(w, datei, d);
                Assert.Null(w.Bestand);
                Assert.Contains(d.Meldungen, m => m.Contains("konnte nicht interpretiert werden"));
            }
        }

        [Theory]
        [InlineData("XML-Format...", "aus.xml", false)]
        [InlineData("XML Komprimiert...", "aus.xml.gz", true)]
        [InlineData("CTE-Format...", "aus.cte", false)]
        [InlineData("CTE Komprimiert...", "aus.cte.gz", true)]
        public void AusgabeLaedtWiederMitGleichenObjekten(string eintrag, string name, bool gzip)
        {
            string datei = Temp(name);
            using (OKSTRAWerkzeug w = Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                Gib(w, eintrag, datei);
                // Only the Komprimiert entries must produce gzip; the check reads the bytes, not
                // the file name.
                Assert.Equal(gzip, IstGzip(datei));
                using (OKSTRAWerkzeug w2 = Geladen(datei))
                    Assert.Equal(Inhalt(w.Bestand), Inhalt(w2.Bestand));
            }
        }

        [Theory]
        [InlineData("Normiert", "allgemeines_Punktobjekt,Abschnitt,Betriebskilometer,Nullpunkt,Nullpunktort,Strasse,Strassenpunkt,Strassenpunkt")]
        [InlineData("Chronologisch", "Strasse,Abschnitt,Strassenpunkt,Strassenpunkt,Nullpunkt,Nullpunktort,Betriebskilometer,allgemeines_Punktobjekt")]
        public void AusgabeFolgtDerSortierung(string sortierung, string reihenfolge)
        {
            string datei = Temp("sortiert.xml");
            using (OKSTRAWerkzeug w = Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                // The sorting setting is chosen before the export; the object types are then read
                // from the art attribute of each top-level Objekt element.
                Hilfen.Menue(w, "Einstellungen", "Ausgabe", sortierung).PerformClick();
                Gib(w, "XML-Format...", datei);
                string[] arten = System.Xml.Linq.XDocument.Load(datei).Root.Elements("Objekt").Select(o => (string)o.Attribute("art")).ToArray();
                string[] erwartet = reihenfolge.Split(',');
                // For Normiert the expected order is the listed names sorted ordinally. This puts
                // allgemeines_Punktobjekt last, because lowercase letters sort after uppercase
                // ones. Chronologisch keeps the listed order.
                if (sortierung == "Normiert") Array.Sort(erwartet, StringComparer.Ordinal);
                Assert.Equal(erwartet, arten);
            }
        }

        [Fact]
        public void PruefsummeErkenntUnveraenderteUndVeraenderteDatei()
        {
            string datei = Temp("summe.cte");
            using (OKSTRAWerkzeug w = Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                Gib(w, "CTE-Format...", datei);
                using (Dialoge d = new Dialoge().Datei(datei))
                {
                    Hilfen.Menue(w, "Datei", "Prüfsumme...", "Datei...").PerformClick();
                    Assert.Contains(d.Meldungen, m => m.StartsWith("Der Prüfsummenvergleich war erfolgreich"));
                }
                // Changing the street number from 12 to 13 alters one value after the first check
                // passed, so the same check must now fail.
                File.WriteAllText(datei, File.ReadAllText(datei).Replace("W Strassennummer 12", "W Strassennummer 13"));
                using (Dialoge d = new Dialoge().Datei(datei))
                {
                    Hilfen.Menue(w, "Datei", "Prüfsumme...", "Datei...").PerformClick();
                    Assert.Contains(d.Meldungen, m => m.StartsWith("Der Vergleich der Prüfsumme ist fehlgeschlagen"));
                }
            }
        }

        private static Dictionary<string, string> Zeilen(Form liste)
        {
            // Maps the first column, the object type, to the second, its count as text;
            // ToDictionary throws if a type appears twice.
            return liste.Controls.Find("listViewObjektarten", true).OfType<ListView>().Single().Items.Cast<ListViewItem>()
                .ToDictionary(i => i.SubItems[0].Text, i => i.SubItems[1].Text);
        }

        [Fact]
        public void StatistikEinerDateiOhneLaden()
        {
            Dictionary<string, string> zeilen = null;
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge().Datei(Hilfen.Testdatei("okstra-2.017.xml")).Formular<Objektartliste>(f => { zeilen = Zeilen(f); f.Close(); }))
            {
                Hilfen.Menue(w, "Bearbeiten", "Statistik...", "Datei...").PerformClick();
                // Statistics for a file read it without loading it, so no data set is set.
                Assert.Null(w.Bestand);
            }
            Assert.Equal("2", zeilen["Strassenpunkt"]);
            Assert.Equal("1", zeilen["Strasse"]);
            // The file's 8 objects fall into 7 types, because Strassenpunkt occurs twice.
            Assert.Equal(7, zeilen.Count);
        }

        [Fact]
        public void StatistikDesDatenbestandsGibtGewaehlteArtenZurueck()
        {
            Dictionary<string, string> zeilen = null;
            using (OKSTRAWerkzeug w = Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                using (Dialoge d = new Dialoge().Formular<Objektartliste>(f =>
                {
                    zeilen = Zeilen(f);
                    ListView lv = f.Controls.Find("listViewObjektarten", true).OfType<ListView>().Single();
                    // Only Strassenpunkt stays checked before Weiter is clicked, so the list's
                    // filter should select just that type.
                    foreach (ListViewItem i in lv.Items) i.Checked = i.Text == "Strassenpunkt";
                    f.Controls.Find("buttonWeiter", true).OfType<Button>().Single().PerformClick();
                }))
                    Hilfen.Menue(w, "Bearbeiten", "Statistik...", "Datenbestand...").PerformClick();
                Assert.Equal("2", zeilen["Strassenpunkt"]);
                // The chosen list is kept in the private field oaliste, read here by reflection;
                // its Filter must yield the 2 Strassenpunkt objects.
                Objektartliste liste = (Objektartliste)typeof(OKSTRAWerkzeug).GetField("oaliste", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(w);
                Assert.Equal(2, w.Bestand.GibEnumerator(liste.Filter).Cast<object>().Count());
            }
        }

        [Fact]
        public void MehrereDatenbestaendeAuswaehlenUndLeeren()
        {
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                Hilfen.Menue(w, "Einstellungen", "Mehrere Datenbestände").PerformClick();
                Lade(w, Hilfen.Testdatei("okstra-2.017.xml"));
                Lade(w, Hilfen.Testdatei("okstra-1.015.cte"));
                ComboBox bestaende = w.Controls.Find("comboBoxBestände", true).OfType<ComboBox>().Single();
                Assert.Equal(2, bestaende.Items.Count);
                // The data set loaded last becomes the current one.
                Assert.Equal("OKSTRA-1.015", w.Bestand.GibVersion().GibText(true));
                // Picking the 2.017 entry in the combo box switches the current data set.
                bestaende.SelectedIndex = bestaende.Items.IndexOf(bestaende.Items.Cast<object>().First(i => i.ToString().Contains("2.017")));
                Assert.Equal("OKSTRA-2.017", w.Bestand.GibVersion().GibText(true));
                using (Dialoge d = new Dialoge().Formular<Bestandauswahl>(f =>
                {
                    ListView lv = f.Controls.Find("listViewBestände", true).OfType<ListView>().Single();
                    // Only the 1.015 entry is checked in the selection form before Weiter, so that
                    // set becomes current again.
                    foreach (ListViewItem i in lv.Items) i.Checked = i.Text.Contains("1.015");
                    f.Controls.Find("buttonWeiter", true).OfType<Button>().Single().PerformClick();
                }))
                    Hilfen.Menue(w, "Bearbeiten", "Bestand auswählen...").PerformClick();
                Assert.Equal("OKSTRA-1.015", w.Bestand.GibVersion().GibText(true));
                Hilfen.Menue(w, "Bearbeiten", "Datenbestand leeren").PerformClick();
                // Emptying removes the current data set from the list, leaving one entry.
                Assert.Equal(1, bestaende.Items.Count);
            }
        }

        [Fact]
        public void StoppBrichtLadenAb()
        {
            string datei = Temp("gross.cte");
            // A CTE file of 100000 Strassenpunkt objects, so that loading lasts long enough for
            // the timer to fire.
            StringBuilder sb = new StringBuilder("K version=OKSTRA-2.017|krs=25832|hs=0\n");
            for (int i = 0; i < 100000; i++) sb.Append("O Strassenpunkt P" + i + "\nW Station " + i + "\n");
            File.WriteAllText(datei, sb.ToString());
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            using (Dialoge d = new Dialoge().Datei(datei).Antwort(DialogResult.Yes))
            {
                Button stopp = w.Controls.Find("buttonStop", true).OfType<Button>().Single();
                Timer t = new Timer { Interval = 1 };
                // The timer clicks stop once, as soon as the button is enabled, and stops itself
                // first so a later tick cannot click again. Ticks can only arrive while the load
                // lets the window process messages.
                t.Tick += (s, e) => { if (stopp.Enabled) { t.Stop(); stopp.PerformClick(); } };
                t.Start();
                Hilfen.Menue(w, "Datei", "Daten laden", "Datei...").PerformClick();
                t.Dispose();
                // After the stop no data set may remain; the messages and the button's state are
                // attached for diagnosis.
                Assert.True(w.Bestand == null, "Meldungen: " + string.Join(" | ", d.Meldungen) + " enabled=" + stopp.Enabled);
                Assert.Contains(d.Meldungen, m => m.Contains("Abbruch durch den Benutzer"));
            }
        }

        /// <summary>With Einstellungen > Profile... > Profil verwenden only what the chosen profile admits is written, under its name.</summary>
        [Fact]
        public void AusgabeMitProfilSchreibtNurWasEsZulaesst()
        {
            string datei = Temp("profil.xml");
            using (OKSTRAWerkzeug w = Geladen(Hilfen.Testdatei("okstra-2.017.xml")))
            {
                // The menu path picks profile Strassennetz from the file strassennetz.xml, and the
                // next click turns its use on.
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profildatei strassennetz.xml ...", "Strassennetz").PerformClick();
                Hilfen.Menue(w, "Einstellungen", "Profile...", "Profil verwenden").PerformClick();
                Gib(w, "XML-Format...", datei);
            }
            System.Xml.Linq.XElement wurzel = System.Xml.Linq.XDocument.Load(datei).Root;
            // The written root names the profile in its profil attribute.
            Assert.Equal("Strassennetz", (string)wurzel.Attribute("profil"));
            // Seven of the file's eight objects are written, in keeping with the batch check that
            // finds allgemeines_Punktobjekt not admitted by this profile.
            Assert.Equal(new[] { "A1", "K1", "N1", "O1", "P1", "P2", "S1" }, wurzel.Elements("Objekt").Select(o => (string)o.Attribute("id")).OrderBy(i => i));
        }
    }
}
