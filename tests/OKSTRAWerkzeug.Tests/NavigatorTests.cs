/*
 * These tests drive the Navigator over a data set that the constructor loads from a test file into
 * a fresh tool. Each test opens the Navigator through the menu with Oeffne, then acts on its tree
 * and list through the Bedienung helpers. Most tests then export with Ausgegeben and read the file
 * into a second tool, so the assertions check what was written and not only what the list shows.
 * Any dialog an action raises is answered by the shared Dialoge instance, and an answer has to be
 * queued before the click that raises that dialog. Dispose closes the Navigator first, then the
 * tool, then the dialog answerer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>The Navigator on a loaded data set (Bearbeiten > Navigieren...).</summary>
    public class NavigatorTests : IDisposable
    {
        /// <summary>Answers the dialogs of the whole test: those queued, and any other one (cancelled), so a broken job fails instead of waiting.</summary>
        private readonly Dialoge d = new Dialoge();
        /// <summary>
        /// The tool under test, holding the data set loaded in the constructor.
        /// </summary>
        private readonly OKSTRAWerkzeug w;
        /// <summary>
        /// Set only by Oeffne and null until then, so Baum, Liste and the other forwarders work
        /// only after a test has called Oeffne.
        /// </summary>
        private Navigator nav;

        public NavigatorTests()
        {
            w = Hilfen.Werkzeug();
            // The Dialoge instance answers any dialog raised while the file is loaded.
            DateiTests.Lade(w, Hilfen.Testdatei("okstra-2.017.xml"), d);
        }

        public void Dispose()
        {
            // The Navigator is reached through static members rather than through this instance,
            // so it is closed explicitly before the tool that opened it is disposed.
            Navigator.SchließeNavigator(true);
            w.Dispose();
            // Disposed last, after everything that could still raise a dialog has been torn down.
            d.Dispose();
        }

        /// <summary>
        /// Looked up again on every access through Bedienung, by control name inside the current
        /// Navigator.
        /// </summary>
        private TreeView Baum { get { return Bedienung.Baum(nav); } }
        private ListView Liste { get { return Bedienung.Liste(nav); } }

        /// <summary>Bearbeiten > Navigieren..., all preselected object types.</summary>
        private void Oeffne()
        {
            // Queued before the menu click because the object type list opens during that click;
            // the handler presses buttonWeiter and so keeps the preselected types.
            d.Formular<Objektartliste>(f => ((Button)f.Controls.Find("buttonWeiter", true).Single()).PerformClick());
            Hilfen.Menue(w, "Bearbeiten", "Navigieren...").PerformClick();
            nav = Navigator.GibNavigator;
            // Pumps pending messages so the tree is filled before the test selects nodes.
            Application.DoEvents();
        }

        /// <summary>
        /// These forwarders bind the Bedienung helpers to this test's Navigator, so the test bodies
        /// read as a sequence of user steps.
        /// </summary>
        private TreeNode Waehle(params string[] pfad) { return Bedienung.Waehle(nav, pfad); }
        private ListViewItem Zeile(string name) { return Bedienung.Zeile(nav, name); }
        private static void Fokus(Control c) { Bedienung.Fokus(c); }
        private static void Oeffne(Menu m) { Bedienung.Oeffne(m); }
        private void Kontext(Control c, params string[] pfad) { Bedienung.Kontext(c, pfad); }
        private void Doppelklick(string name) { Bedienung.Doppelklick(nav, name); }
        private T Editiere<T>(string name) where T : EditierFeld { return Bedienung.Editiere<T>(nav, name); }
        private static T Feld<T>(Form f, string name) where T : Control { return Bedienung.Feld<T>(f, name); }
        private static void Uebernimm(EditierFeld editor) { Bedienung.Uebernimm(editor); }
        private string Wert(string name) { return Bedienung.Wert(nav, name); }

        /// <summary>The next export goes into the file, without a concordance (asked only for the sorted output).</summary>
        private void Ziel(string datei)
        {
            // The file answer is queued first because the save dialog comes before the concordance
            // question.
            d.Datei(datei);
            // The question is asked only when the tool normalises its output; answering No skips
            // the concordance.
            if (w.Normiere) d.Antwort(DialogResult.No);
        }

        /// <summary>Datei > Daten ausgeben... > XML-Format... and the file read back.</summary>
        private Datenbestand Ausgegeben()
        {
            // Always the same temporary name, so each export overwrites the previous one.
            string datei = DateiTests.Temp("navigator.xml");
            Ziel(datei);
            // Ziel must be queued before this click, because the click raises the file dialog and
            // the question.
            Hilfen.Menue(w, "Datei", "Daten ausgeben...", "XML-Format...").PerformClick();
            // A separate tool reads the written file, so the assertions see the exported state
            // rather than the in-memory data of w.
            using (OKSTRAWerkzeug w2 = Hilfen.Werkzeug())
            {
                DateiTests.Lade(w2, datei, d);
                return w2.Bestand;
            }
        }

        /// <summary>
        /// Single throws when no object, or more than one object, carries the InternId, which fails
        /// the test.
        /// </summary>
        private static Fachobjekt Objekt(Datenbestand b, string id) { return b.GibEnumerator().Cast<Fachobjekt>().Single(f => f.Gib("InternId").Gib<string>() == id); }
        private static List<Fachobjekt> Objekte(Datenbestand b, string art) { return b.GibEnumerator().Cast<Fachobjekt>().Where(f => f.GibObjektartname() == art).ToList(); }
        /// <summary>
        /// The partner ids are sorted, so assertions do not depend on the order in which the
        /// relation holds its partners.
        /// </summary>
        private static string[] Partner(Fachobjekt fo, string eig) { return fo.Gib(eig).Gib<Fachobjekt, System.Collections.ArrayList>().Cast<Fachobjekt>().Select(f => f.Gib("InternId").Gib<string>()).OrderBy(s => s).ToArray(); }

        [Fact]
        public void BaumUndListeMitAnzeigeoptionenUndBlockgroesse()
        {
            // Switches on the origin display, and the next line sets the block size text to 3 so
            // that the root shows only 3 objects at first.
            Hilfen.Menue(w, "Einstellungen", "Navigator", "Herkunft anzeigen").PerformClick();
            ((ToolStripTextBox)Hilfen.Menue(w, "Einstellungen", "Navigator").DropDownItems.Cast<ToolStripItem>().Single(i => i is ToolStripTextBox)).Text = "3 weitere Elemente zeigen";
            Oeffne();
            // With a block size of 3, the root shows three objects followed by the continuation
            // node.
            Assert.Equal(new[] { "Strasse:S1", "Abschnitt:A1", "Strassenpunkt:P1", "... weitere Fachbjekte folgen" }, Baum.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Selecting the continuation node loads the next block of objects into the tree.
            Waehle("... weitere Fachbjekte folgen");
            // The tree then holds 7 root nodes, with P2 at index 3, which comes right after the
            // first three objects.
            Assert.Equal(7, Baum.Nodes.Count);
            Assert.Equal("Strassenpunkt:P2", Baum.Nodes[3].Text);
            Waehle("Strasse:S1");
            Assert.Equal("12", Wert("Strassennummer"));
            // A relation row shows the number of partners and their type instead of the partners
            // themselves.
            Assert.Equal("1 Fachobjekt: Abschnitt_oder_Ast", Wert("hat_Abschnitt_oder_Ast"));
            Assert.Equal("Strassennummer", Zeile("Strassennummer").Text);
            // Selecting the relation node under S1 fills the list with its partner objects.
            Waehle("Strasse:S1", "hat_Abschnitt_oder_Ast");
            Assert.Equal(new[] { "Abschnitt:A1" }, Liste.Items.Cast<ListViewItem>().Select(i => i.Text));
            // Key table entries appear as nodes beneath the property node, and their rows show the
            // long text.
            Waehle("Strasse:S1", "Strassenklasse", "Strassenklasse.B");
            Assert.Equal("Bundesstraße", Wert("Langtext"));
        }

        [Fact]
        public void WertImTextfeldAendernUndAusgeben()
        {
            Oeffne();
            Waehle("Strasse:S1");
            // Opens the text editor by double-clicking the row; Editiere fails if no visible
            // Textfeld appears.
            Textfeld editor = Editiere<Textfeld>("Bezeichnung");
            Feld<TextBox>(editor, "textBox1").Text = "B 12 Umgehung";
            // Uebernimm presses the editor's accept button, which writes the value back to the
            // object.
            Uebernimm(editor);
            Assert.Equal("B 12 Umgehung", Wert("Bezeichnung"));
            Assert.Equal("B 12 Umgehung", Objekt(Ausgegeben(), "S1").Gib("Bezeichnung").Gib<string>());
        }

        [Fact]
        public void DatumImDatumfeldAendern()
        {
            Oeffne();
            Waehle("Betriebskilometer:K1");
            Datumfeld editor = Editiere<Datumfeld>("Baudatum");
            Feld<DateTimePicker>(editor, "dateTimePicker1").Value = new DateTime(2021, 3, 2);
            Uebernimm(editor);
            // The date is written back in year-month-day form.
            Assert.Equal("2021-03-02", Objekt(Ausgegeben(), "K1").Gib("Baudatum").GibText());
        }

        [Fact]
        public void WertZuruecksetzen()
        {
            Oeffne();
            Waehle("Strasse:S1");
            // Selects the row and focuses the list, so that the context menu acts on this row.
            Zeile("Bezeichnung");
            Kontext(Liste, "Setze zurück");
            // EndsWith is used because a row text can have something in front of the property
            // name.
            Assert.DoesNotContain(Liste.Items.Cast<ListViewItem>(), i => i.Text.EndsWith("Bezeichnung"));
            // After a reset the property is unset in the export, not set to an empty value.
            Assert.True(Objekt(Ausgegeben(), "S1").Gib("Bezeichnung").IstUnbelegt());
        }

        [Fact]
        public void RelationspartnerEntfernen()
        {
            Oeffne();
            // The relation node under A1 lists P1 and P2 as partners.
            Waehle("Abschnitt:A1", "Abschnitt_oder_Ast:hat_Strassenpunkt");
            Zeile("Strassenpunkt:P2");
            Kontext(Liste, "Lösche Relation");
            Assert.Equal(new[] { "Strassenpunkt:P1" }, Liste.Items.Cast<ListViewItem>().Select(i => i.Text));
            Datenbestand b = Ausgegeben();
            Assert.Equal(new[] { "P1" }, Partner(Objekt(b, "A1"), "hat_Strassenpunkt"));
            // Both sides of the relation are checked: P2 no longer points back to A1.
            Assert.Empty(Partner(Objekt(b, "P2"), "auf_Abschnitt_oder_Ast"));
        }

        /// <summary>The object is deleted at its root node, or at a node below another object while it also stands at the root.</summary>
        [Theory]
        [InlineData("Strassenpunkt:P2")]
        [InlineData("Abschnitt:A1/Abschnitt_oder_Ast:hat_Strassenpunkt/Strassenpunkt:P2")]
        public void ObjektLoeschen(string pfad)
        {
            Oeffne();
            // Each path part is one tree step, so the nested case deletes P2 at a node below A1.
            Waehle(pfad.Split('/'));
            Kontext(Baum, "Lösche Objekt");
            // In both cases P2 disappears from the root level, even when it was deleted at a
            // nested node.
            Assert.DoesNotContain(Baum.Nodes.Cast<TreeNode>(), n => n.Text == "Strassenpunkt:P2");
            Waehle("Betriebskilometer:K1");
            // Deleting the object also removes the relation that K1 had to it.
            Assert.DoesNotContain(Liste.Items.Cast<ListViewItem>(), i => i.Text.EndsWith("bei_Strassenpunkt"));
            Datenbestand b = Ausgegeben();
            Assert.Equal(new[] { "P1" }, Objekte(b, "Strassenpunkt").Select(f => f.Gib("InternId").Gib<string>()));
            Assert.Equal(new[] { "P1" }, Partner(Objekt(b, "A1"), "hat_Strassenpunkt"));
            Assert.Empty(Partner(Objekt(b, "K1"), "bei_Strassenpunkt"));
        }

        [Fact]
        public void ZumVerwiesenenObjektGehen()
        {
            Oeffne();
            // The path goes from A1 to its street and back to A1; at this nested node the Tag is
            // only the id string, as the next line asserts.
            TreeNode wieder = Waehle("Abschnitt:A1", "Abschnitt_oder_Ast:zu_Strasse", "Strasse:S1", "Strasse:hat_Abschnitt_oder_Ast", "Abschnitt:A1");
            Assert.Equal("A1", wieder.Tag);
            // Gehe dorthin selects a different node, and that node's Tag is the Fachobjekt itself.
            Kontext(Baum, "Gehe dorthin");
            Assert.NotSame(wieder, Baum.SelectedNode);
            Assert.Equal("A1", ((Fachobjekt)Baum.SelectedNode.Tag).Gib("InternId").Gib<string>());
        }

        [Fact]
        public void MarkierenUndMarkierungEntfernen()
        {
            Oeffne();
            TreeNode s1 = Waehle("Strasse:S1");
            Kontext(Baum, "Markiere");
            // A marked node is shown with a light blue background.
            Assert.Equal(Color.LightBlue, s1.BackColor);
            Assert.Equal("1 Fachobjekt markiert...", DateiTests.Feld(nav, "explorerDialogStatusTextRechts"));
            Kontext(Baum, "Entferne Markierung");
            Assert.Equal(SystemColors.Window, s1.BackColor);
            // Kontext asserts that the entry is visible, so this call shows that Markiere is
            // offered again after the mark has been removed.
            Kontext(Baum, "Markiere");
        }

        [Fact]
        public void MarkierteObjekteEntladen()
        {
            Oeffne();
            Waehle("Betriebskilometer:K1");
            Kontext(Baum, "Markiere");
            Waehle("Strasse:S1");
            Kontext(Baum, "Markiere");
            string datei = DateiTests.Temp("markiert.xml");
            Ziel(datei);
            // Unloading is started from the Navigator's own menu, and Ziel answers its file
            // dialog.
            Hilfen.Menue(nav, "Datei", "entladen").PerformClick();
            XElement[] objekte = XDocument.Load(datei).Root.Elements("Objekt").ToArray();
            // Besides the two marked objects, the file also holds A1 and P2.
            Assert.Equal(new[] { "Abschnitt:A1", "Betriebskilometer:K1", "Strasse:S1", "Strassenpunkt:P2" },
                objekte.Select(o => o.Attribute("art").Value + ":" + o.Attribute("id").Value).OrderBy(t => t));
            // The key value is written as a key attribute on the property element.
            Assert.Equal("B", objekte.Single(o => o.Attribute("id").Value == "S1").Elements().Single(e => e.Attribute("name").Value == "Strassenklasse").Attribute("schluessel").Value);
            // The loaded data set still counts 8 objects after the objects have been unloaded.
            Assert.Equal(8, w.Bestand.GibAnzahl());
        }

        [Fact]
        public void MarkierungenEntleeren()
        {
            Oeffne();
            TreeNode s1 = Waehle("Strasse:S1");
            Kontext(Baum, "Markiere");
            Waehle("Nullpunkt:N1");
            Kontext(Baum, "Markiere");
            Assert.Equal("2 Fachobjekte markiert...", DateiTests.Feld(nav, "explorerDialogStatusTextRechts"));
            // Emptying clears every mark at once, which the colour of S1 and the renewed Markiere
            // entry confirm.
            Hilfen.Menue(nav, "Datei", "entleeren").PerformClick();
            Assert.Equal(SystemColors.Window, s1.BackColor);
            Waehle("Strasse:S1");
            Kontext(Baum, "Markiere");
        }

        [Fact]
        public void NavigatorSchliessen()
        {
            Oeffne();
            Hilfen.Menue(nav, "Datei", "Schließen").PerformClick();
            Application.DoEvents();
            // After Schließen the static flag reports that no Navigator is open, and the form is
            // hidden.
            Assert.False(Navigator.IstGeöffnet);
            Assert.False(nav.Visible);
        }

        /// <summary>The coordinate dialog gets these pairs (Rechtswert, Hochwert) and Schliessen.</summary>
        private void Koordinaten(params string[] werte)
        {
            // Queued before the context menu click that opens the coordinate dialog.
            d.Formular<KoordinatenEingabe>(f =>
            {
                DataGridView tabelle = Feld<DataGridView>(f, "dataGridView1");
                for (int i = 0; i < werte.Length; i++)
                {
                    // Values fill the rows pairwise: index i goes to row i / 2 and column i % 2,
                    // so with six values the value at index 3 goes to row 1, column 1, the
                    // Hochwert of the second point.
                    tabelle.CurrentCell = tabelle.Rows[i / 2].Cells[i % 2];
                    // Editing goes through the editing control and ends with EndEdit, so each
                    // value is committed to its cell as a typed value would be.
                    tabelle.BeginEdit(true);
                    tabelle.EditingControl.Text = werte[i];
                    tabelle.NotifyCurrentCellDirty(true);
                    tabelle.EndEdit();
                }
                Feld<Button>(f, "buttonSchliessen").PerformClick();
            });
        }

        /// <summary>The objects reached from fo along the relations, one step per name.</summary>
        private static List<Fachobjekt> Ueber(Fachobjekt fo, params string[] relationen)
        {
            // The list starts with fo alone, and each relation name replaces it with all partners
            // reached in one step; a step that reaches nothing leaves an empty list.
            List<Fachobjekt> liste = new List<Fachobjekt> { fo };
            foreach (string r in relationen)
                liste = liste.SelectMany(f => f.Gib(r).Gib<Fachobjekt, System.Collections.ArrayList>().Cast<Fachobjekt>()).ToList();
            return liste;
        }

        /// <summary>The object of the type that the Navigator created: written under its identifier, not a source key.</summary>
        private static Fachobjekt Neues(Datenbestand b, string art) { return Objekte(b, art).Single(f => f.Gib("InternId").Gib<string>().All(char.IsDigit)); }

        [Fact]
        public void NeuerPunkt()
        {
            Oeffne();
            // Clears the selection before Neu is used.
            Baum.SelectedNode = null;
            // The decimal comma in 693000,5 is read back as 693000.5 in the export.
            Koordinaten("693000,5", "5335500");
            Kontext(Baum, "Neu", "Punkt", "allgemeines_Punktobjekt");
            Assert.StartsWith("allgemeines_Punktobjekt:", Baum.SelectedNode.Text);
            Fachobjekt punkt = Neues(Ausgegeben(), "allgemeines_Punktobjekt");
            Assert.Equal(new[] { "Liste[693000.5,5335500]" }, Ueber(punkt, "dargestellt_von_Punkt", "hat_Lage").Select(p => p.Gib("Koordinate").GibText()));
        }

        [Fact]
        public void NeueLinie()
        {
            Oeffne();
            Baum.SelectedNode = null;
            // Three points give two line elements: from (0,0) to (3,4) and from (3,4) to (6,4).
            Koordinaten("0", "0", "3", "4", "6", "4");
            Kontext(Baum, "Neu", "Linie", "allgemeines_Linienobjekt");
            Fachobjekt linie = Neues(Ausgegeben(), "allgemeines_Linienobjekt");
            List<Fachobjekt> elemente = Ueber(linie, "dargestellt_von_Linie", "besteht_aus_Linienelementen");
            // Each element is written as its start coordinate and end coordinate; sorting the
            // pairs makes the check independent of element order.
            Assert.Equal(new[] { "Liste[0,0]|Liste[3,4]", "Liste[3,4]|Liste[6,4]" }, elemente.Select(e => Ueber(e, "beginnt_bei_Punkt", "hat_Lage").Single().Gib("Koordinate").GibText()
                + "|" + Ueber(e, "endet_bei_Punkt", "hat_Lage").Single().Gib("Koordinate").GibText()).OrderBy(t => t));
        }

        [Fact]
        public void MarkiertesObjektPerRelationVerknuepfen()
        {
            // Shows empty rows, so the unset relation row hat_Nachfolger_hist_Objekt exists and
            // can be selected.
            Hilfen.Menue(w, "Einstellungen", "Navigator", "Leere Einträge in Liste zeigen").PerformClick();
            Oeffne();
            Waehle("Nullpunkt:N1");
            Kontext(Baum, "Markiere");
            Waehle("Strasse:S1");
            Zeile("hat_Nachfolger_hist_Objekt");
            // The context menu path leads through submenus to the marked object N1.
            Kontext(Liste, "Neu", "Relation", "Markierte Objekte...", "N1");
            Assert.Equal("1 Fachobjekt: OKSTRA_Objekt", Wert("hat_Nachfolger_hist_Objekt"));
            Assert.Equal(new[] { "N1" }, Partner(Objekt(Ausgegeben(), "S1"), "hat_Nachfolger_hist_Objekt"));
        }

        /// <summary>Neu > Fläche (meant for Ctrl+Shift; Mono shows a menu item's children with it): its click creates the sample area.</summary>
        private void NeueFlaeche()
        {
            // The steps mirror Kontext: focus the tree, raise the menu's Popup handlers, then find
            // the entries by their text.
            Baum.SelectedNode = null;
            Fokus(Baum);
            Oeffne(Baum.ContextMenu);
            MenuItem neu = Baum.ContextMenu.MenuItems.Cast<MenuItem>().Single(i => i.Text == "Neu");
            MenuItem flaeche = neu.MenuItems.Cast<MenuItem>().Single(i => i.Text == "Fläche");
            // Fläche is clicked directly, although it is also the parent of the menu it shows.
            flaeche.PerformClick();
            // Lets the creation finish before the caller reads the selected node.
            Application.DoEvents();
        }

        [Fact]
        public void NeueFlaecheMitStrgUmschalt()
        {
            Oeffne();
            NeueFlaeche();
            Assert.StartsWith("allgemeines_Flaechenobjekt:", Baum.SelectedNode.Text);
            Fachobjekt flaeche = Neues(Ausgegeben(), "allgemeines_Flaechenobjekt");
            Assert.Equal("99999.9999", flaeche.Gib("fachliche_Bedeutung").GibText());
            Assert.Equal(new[] { "0 einschließende Linie", "1 ausschließende Linie" }, Ueber(flaeche, "Flaechengeometrie", "beschrieben_durch_Linien", "bei_Linienfunktion")
                .Select(f => f.Gib("Kennung").GibText() + " " + f.Gib("Langtext").GibText()).OrderBy(t => t));
        }

        [Theory]
        [InlineData("Kennung", "0", "1")]
        [InlineData("Langtext", "einschließende Linie", "ausschließende Linie")]
        public void SchluesselwertUndListenwertInDerKlappbox(string eigenschaft, string wert1, string wert2)
        {
            Oeffne();
            NeueFlaeche();
            // Waehle matches each step by prefix, so steps that end in ":" or "." match nodes
            // whose ids are not known in advance.
            TreeNode knoten = Waehle("allgemeines_Flaechenobjekt:", "Flaechenobjekt_Modell:Flaechengeometrie", "Flaechenelement:", "Flaechenelement:beschrieben_durch_Linien",
                "Linie_Flaechenelement:", "Linie_Flaechenelement:bei_Linienfunktion", "Linienfunktion.");
            // Chooses whichever of the two values is not current, so that the change can be seen.
            string wahl = Wert(eigenschaft) == wert1 ? wert2 : wert1;
            Klappbox editor = Editiere<Klappbox>(eigenschaft);
            ComboBox auswahl = Feld<ComboBox>(editor, "comboBox1");
            // The combo box lists the values in quotes, which the selection must match.
            Assert.Equal(new[] { "\"" + wert1 + "\"", "\"" + wert2 + "\"" }, auswahl.Items.Cast<string>());
            auswahl.SelectedItem = "\"" + wahl + "\"";
            Uebernimm(editor);
            // The new object's id is taken from the node's Tag, because it was assigned at
            // creation.
            Assert.Equal(wahl, Objekt(Ausgegeben(), ((Fachobjekt)knoten.Tag).GibIdentifizierer().ToString()).Gib(eigenschaft).GibText());
        }

        [Theory]
        [InlineData("Strasse:S1", "Strassennummer", "dreizehn", "12")]
        [InlineData("Strassenpunkt:P2", "Station", "zwölf", "850.25")]
        [InlineData("Strassenpunkt:P2", "Station", "12,5", "12.5")]
        [InlineData("Strasse:S1", "Bezeichnung", "\"Ring\"", "Ring")]
        public void TextfeldWandeltDenWertNachDemTypDerEigenschaft(string knoten, string eigenschaft, string eingabe, string gespeichert)
        {
            Oeffne();
            Waehle(knoten);
            Textfeld editor = Editiere<Textfeld>(eigenschaft);
            Feld<TextBox>(editor, "textBox1").Text = eingabe;
            Uebernimm(editor);
            Assert.Equal(gespeichert, Wert(eigenschaft));
            // The id is the part after the colon, so "Strasse:S1" gives "S1".
            Assert.Equal(gespeichert, Objekt(Ausgegeben(), knoten.Substring(knoten.IndexOf(':') + 1)).Gib(eigenschaft).GibText());
        }

        [Fact]
        public void SchluesseleintragDesModellsBleibtUnveraendert()
        {
            Oeffne();
            Waehle("Strasse:S1", "Strasse:Strassenklasse", "Strassenklasse.B");
            Klappbox editor = Editiere<Klappbox>("Langtext");
            Feld<ComboBox>(editor, "comboBox1").Text = "Bundesautobahn";
            Uebernimm(editor);
            // The model's key entry rejects the change with an error message.
            Assert.Contains(d.Meldungen, m => m.StartsWith("Fehler bei Änderung der Eigenschaft Langtext"));
            // Selecting S1 and then the key node again reloads the list from the model, which
            // still holds the old long text.
            Waehle("Strasse:S1");
            Waehle("Strasse:S1", "Strasse:Strassenklasse", "Strassenklasse.B");
            Assert.Equal("Bundesstraße", Wert("Langtext"));
        }

        [Fact]
        public void GeometrieHatKeinenEditor()
        {
            Oeffne();
            Waehle("Strassenpunkt:P1");
            Doppelklick("Punktgeometrie");
            // A double-click on a geometry row only reports the message and opens no editor.
            Assert.Equal(new[] { "Wert kann nicht editiert werden." }, d.Meldungen);
            Assert.Empty(Application.OpenForms.OfType<EditierFeld>());
        }
    }
}
