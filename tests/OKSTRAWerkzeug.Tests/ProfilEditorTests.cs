/*
 * These tests cover the tool started in profile editor mode, and the file also holds the helpers
 * both test classes use. Bedienung drives the Navigator's tree, list, context menus and in-place
 * editors. Prozesse finds a started program through /proc and ends it, and X11 lists the shown
 * top-level windows and sets the active window through libX11. The constructor shows the main
 * window, makes it the active window through X11 and then polls with Warte until the Navigator is
 * open. Each test opens a profile from the menu, edits it, and often saves it and opens it again
 * to check what was written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>
    /// OKSTRA-Profileditor. Its main window opens the Navigator as profile editor when it
    /// becomes the active window, which a window manager does on start; the tests do that part of
    /// the window manager (X11.Aktiviere).
    /// </summary>
    public class ProfilEditorTests : IDisposable
    {
        private readonly Dialoge d = new Dialoge();
        private readonly OKSTRAWerkzeug w;
        /// <summary>
        /// Set once in the constructor, after Warte has confirmed that the Navigator is open.
        /// </summary>
        private readonly Navigator nav;

        public ProfilEditorTests()
        {
            // Built with true; the start test checks that this gives a Navigator titled
            // OKSTRA-Profileditor.
            w = new OKSTRAWerkzeug(true);
            w.Show();
            // Pumps messages so the window exists before it is made the active window.
            Application.DoEvents();
            // Makes the shown window the active window through the X11 root property.
            X11.Aktiviere(w.Handle);
            Warte(() => Navigator.IstGeöffnet, "Navigator nicht geöffnet");
            nav = Navigator.GibNavigator;
        }

        public void Dispose()
        {
            Navigator.SchließeNavigator(true);
            w.Dispose();
            d.Dispose();
        }

        internal static void Warte(Func<bool> bedingung, string fehler)
        {
            // Polls up to 300 times, pumping messages and sleeping 20 ms each time, so about 6
            // seconds plus pumping time.
            for (int i = 0; i < 300 && !bedingung(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            // The condition is checked once more, so the assertion reports the state after the
            // last wait.
            Assert.True(bedingung(), fehler);
        }

        private TreeView Baum { get { return Bedienung.Baum(nav); } }
        private ListView Liste { get { return Bedienung.Liste(nav); } }
        private TreeNode Waehle(params string[] pfad) { return Bedienung.Waehle(nav, pfad); }
        private string Wert(string zeile) { return Bedienung.Wert(nav, zeile); }
        private string[] Zeilen() { return Liste.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }
        /// <summary>
        /// The left status field of the Navigator.
        /// </summary>
        private string Status() { return DateiTests.Feld(nav, "explorerDialogStatusTextLinks"); }

        /// <summary>Datei > Öffnen... (the first time: it becomes Datei > Profile...) > Profildatei datei ... > name.</summary>
        private void Oeffne(string datei, string name)
        {
            // The entry is only looked up, not clicked; the summary says this first look-up turns
            // Öffnen... into Profile..., which the next line then walks.
            if (Hilfen.Menue(nav, "Datei").DropDownItems[0].Text == "Öffnen...") Hilfen.Menue(nav, "Datei", "Öffnen...");
            // The file's submenu is named after the file, and the profile name is the last step.
            Hilfen.Menue(nav, "Datei", "Profile...", "Profildatei " + datei + " ...", name).PerformClick();
            Application.DoEvents();
        }

        private void Oeffne() { Oeffne("strassennetz.xml", "Strassennetz"); }

        /// <summary>Double-click on the row, the value in the editor, Enter.</summary>
        private void Editiere(string zeile, string wert)
        {
            EditierFeld editor = Bedienung.Editiere<EditierFeld>(nav, zeile);
            // The editor has either a text box or a combo box; First takes the text box when both
            // kinds are found.
            Control feld = editor.Controls.Find("textBox1", true).Concat(editor.Controls.Find("comboBox1", true)).First();
            // A drop-down list does not accept free text, so the value must be selected as an
            // item.
            if (feld is ComboBox cb && cb.DropDownStyle == ComboBoxStyle.DropDownList) cb.SelectedItem = wert; else feld.Text = wert;
            Bedienung.Uebernimm(editor);
        }

        /// <summary>Datei > Speichern... into a new file, Datei öffnen... of that file and Öffnen... of its profile as read from it.</summary>
        private void SpeichernUndWiederOeffnen()
        {
            // A fresh name for each call, which the last line reuses to find the file's submenu.
            string name = Guid.NewGuid().ToString("N") + ".xml";
            string datei = DateiTests.Temp(name);
            // A file answer is queued before each of the two clicks, because each one raises a
            // file dialog.
            d.Datei(datei);
            Hilfen.Menue(nav, "Datei", "Speichern...").PerformClick();
            Assert.True(File.Exists(datei), "nicht gespeichert; Meldungen: " + string.Join(" | ", d.Meldungen));
            d.Datei(datei);
            Hilfen.Menue(nav, "Datei", "Datei öffnen...").PerformClick();
            // After a file is opened, the tree stays empty until a profile is chosen from it.
            Assert.Empty(Baum.Nodes);
            Oeffne(name, "Strassennetz");
        }

        /// <summary>
        /// Profile tree nodes carry their ProfilEntry in Tag, and the tests read Wert and Diagnose
        /// from it.
        /// </summary>
        private static ProfilEintrag Eintrag(TreeNode n) { return (ProfilEintrag)n.Tag; }

        [Fact]
        public void StartZeigtDenNavigatorAlsProfileditor()
        {
            Assert.True(nav.Visible);
            Assert.Equal("OKSTRA-Profileditor", nav.Text);
            Assert.False(w.ShowInTaskbar);
            Assert.True(Hilfen.Menue(nav, "Bearbeiten", "Prüfe") != null);
        }

        [Fact]
        public void KommandozeileOeffnetDasProfil()
        {
            string datei = DateiTests.Temp("netz.xml");
            // Copies the profile to a temporary file, so the started program opens a copy.
            File.Copy(Path.Combine(Hilfen.Programmverzeichnis, "daten", "profile", "strassennetz.xml"), datei);
            // Windows shown before the start are recorded, so the new main window can be told
            // apart from them.
            List<IntPtr> vorher = X11.Fenster().Select(f => f.Key).ToList();
            ProcessStartInfo si = new ProcessStartInfo("mono", "OKSTRA-Profileditor.exe Profileditor depending -profildatei \"" + datei + "\" -profilname Strassennetz")
            { UseShellExecute = false, WorkingDirectory = Hilfen.Programmverzeichnis };
            using (Process p = Process.Start(si))
                try
                {
                    IntPtr haupt = IntPtr.Zero;
                    // The lambda assigns haupt as a side effect, so the handle found is available
                    // once Warte returns.
                    Warte(() => (haupt = X11.Fenster().FirstOrDefault(f => f.Value == "OKSTRA-Werkzeug" && !vorher.Contains(f.Key)).Key) != IntPtr.Zero, "kein Hauptfenster gezeigt");
                    // The started program waits to become the active window, as the class summary
                    // describes, so the test activates it.
                    X11.Aktiviere(haupt);
                    Warte(() => X11.Fenster().Any(f => f.Value == "Profil Strassennetz (OKSTRA Version 2.017)"), "Profil nicht geöffnet: " + string.Join(", ", X11.Fenster().Select(f => f.Value)));
                }
                finally { p.Kill(); }
        }

        [Fact]
        public void ProfilAusDerListeOeffnen()
        {
            Oeffne();
            Assert.Equal("Profil Strassennetz (OKSTRA Version 2.017)", nav.Text);
            Assert.Equal(new[] { "Profil Strassennetz", "Fachbedeutungen", "Koordinatenreferenzsystem", "Schema Allgemeine_Geometrieobjekte", "Schema Allgemeine_Objekte", "Schema Geometrieschema", "Schema Strassennetz" },
                Baum.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Wert is 0 for Geometrieschema and 1 for Strassennetz in this profile.
            Assert.Equal(new object[] { 0, 1 }, new[] { "Schema Geometrieschema", "Schema Strassennetz" }.Select(s => Eintrag(Waehle(s)).Wert));
            Waehle("Koordinatenreferenzsystem");
            // The reference system node lists a single system in its list.
            Assert.Equal(new[] { "ETRS89 / UTM Zone 32N" }, Zeilen());
        }

        [Fact]
        public void AndereProfildateiOeffnen()
        {
            string datei = ProfilTests.Profildatei("Netz E");
            d.Datei(datei);
            Hilfen.Menue(nav, "Datei", "Datei öffnen...").PerformClick();
            // The file is found in the submenu by its file name alone.
            Oeffne(Path.GetFileName(datei), "Netz E");
            Assert.Equal("Profil Netz E (OKSTRA Version 2.017)", nav.Text);
        }

        /// <summary>Switched on and off in the editor, saved, and the profile read by OKSTRA-Werkzeug admits what was switched on.</summary>
        [Fact]
        public void SchemaObjektartUndSchluesselwertUmschaltenSpeichernUndImWerkzeugLesen()
        {
            Oeffne();
            Waehle("Schema Geometrieschema");
            // Toggles a whole schema, then one object type, then one key entry, before the profile
            // is saved.
            Bedienung.Kontext(Baum, "Schema umschalten");
            Waehle("Schema Strassennetz", "Block");
            Bedienung.Kontext(Baum, "Objektart umschalten");
            Waehle("Schema Strassennetz", "Strassenklasse", "Strassenklasse.K");
            Bedienung.Kontext(Baum, "Schlüsseleintrag umschalten");
            string datei = DateiTests.Temp(Guid.NewGuid().ToString("N") + ".xml");
            d.Datei(datei);
            Hilfen.Menue(nav, "Datei", "Speichern...").PerformClick();
            using (OKSTRAWerkzeug t = Hilfen.Werkzeug())
            {
                // Einbinden returns the menu text under which the saved file appears in a fresh
                // tool.
                Hilfen.Menue(t, "Einstellungen", "Profile...", ProfilTests.Einbinden(t, datei, d), "Strassennetz").PerformClick();
                Oklabi_NET.Profil p = t.GewähltesProfil;
                Oklabi_NET.Version v = p.GibVersion();
                Assert.True(p.IstZugelassen(Oklabi_NET.Objektart.Gib("Punkt", v)));
                Assert.False(p.IstZugelassen(Oklabi_NET.Objektart.Gib("Block", v)));
                Assert.True(p.IstZugelassen(Oklabi_NET.Objektart.Gib("Strasse", v)));
                // K, which was toggled, is no longer among the allowed Strassenklasse keys.
                Assert.Equal(new object[] { "A", "B", "L" }, p.GibKennungen(Oklabi_NET.Objektart.Gib("Strassenklasse", v)).Gib<string, System.Collections.ArrayList>().Cast<object>());
            }
        }

        [Theory]
        [InlineData("Strasse", "Strasse:Bezeichnung", "Minimale Kardinalität", "1", "1 (statt 0)")]
        [InlineData("Strasse", "Strasse:Bezeichnung", "maximale Länge", "40", "40 (statt 80)")]
        [InlineData("Strasse", "Strasse:Zusatzbuchstabe", "Muster", "[A-F]", "[A-F]")]
        [InlineData("Strasse", "Strasse:Strassennummer", "Wert Obergrenze", "999", "999")]
        [InlineData("Strasse", "Strasse:Strassennummer", "Untergrenze ausgeschlossen", "Ja", "Ja")]
        [InlineData("Strassenpunkt", "Punktobjekt_Modell:dargestellt_von_Punkt", "Verweistyp", "nur per Fachkennung (symbolisch)", "nur per Fachkennung (symbolisch)")]
        public void EinschraenkungEditierenUndWiederLesen(string art, string eigenschaft, string zeile, string eingabe, string gelesen)
        {
            Oeffne();
            Waehle("Schema Strassennetz", art, eigenschaft);
            Editiere(zeile, eingabe);
            // StartsWith is used because the value shown can carry more text after the input, as
            // in 40 (statt 80).
            Assert.StartsWith(eingabe, Wert(zeile));
            SpeichernUndWiederOeffnen();
            Waehle("Schema Strassennetz", art, eigenschaft);
            // After the profile has been saved and opened again, the value is compared with the
            // expected text in full.
            Assert.Equal(gelesen, Wert(zeile));
        }

        [Fact]
        public void KoordinatensystemeUndFachbedeutungenDesProfils()
        {
            Oeffne();
            Waehle("Koordinatenreferenzsystem");
            // Adds a reference system, and the next two steps remove the one that was already
            // there.
            Bedienung.Kontext(Baum, "Koordinatenreferenzsystem...", "ETRS89 / UTM Zone 33N");
            Bedienung.Zeile(nav, "ETRS89 / UTM Zone 32N");
            Bedienung.Kontext(Liste, "Koordinatenreferenzsystem entfernen");
            Waehle("Fachbedeutungen");
            Bedienung.Kontext(Baum, "Fachbedeutungen...", "Bayern", "Version 1.5");
            Bedienung.Kontext(Baum, "Fachbedeutungen...", "Bayern", "Version 1.6");
            Bedienung.Zeile(nav, "1.5");
            // Of the two added versions, only 1.5 is removed again.
            Bedienung.Kontext(Liste, "Fachbedeutungsliste entfernen");
            SpeichernUndWiederOeffnen();
            Waehle("Koordinatenreferenzsystem");
            Assert.Equal(new[] { "ETRS89 / UTM Zone 33N" }, Zeilen());
            Waehle("Fachbedeutungen");
            Assert.Equal(new[] { "1.6" }, Zeilen());
        }

        [Theory]
        [InlineData("Schlüsseltabellen ergänzen", "Schema Strassennetz", "Strassenklasse")]
        [InlineData("Datentypen ergänzen", "Schema Allgemeine_Objekte", "Zeitraum")]
        public void FehlendeSchluesseltabellenUndDatentypenErgaenzen(string eintrag, string schema, string art)
        {
            Oeffne();
            TreeNode knoten = Waehle(schema, art);
            // Makes sure the entry starts at 0; Equals compares the boxed Wert with 1.
            if (Equals(Eintrag(knoten).Wert, 1)) Bedienung.Kontext(Baum, "Objektart umschalten");
            Assert.Equal(0, Eintrag(knoten).Wert);
            Hilfen.Menue(nav, "Bearbeiten", eintrag).PerformClick();
            // Completing the missing tables or types sets the entry back to 1.
            Assert.Equal(1, Eintrag(knoten).Wert);
            // The node then takes the tree's default text colour again.
            Assert.Equal(Baum.ForeColor, knoten.ForeColor);
        }

        [Fact]
        public void PruefenUndDieBefundeDurchgehen()
        {
            Oeffne();
            Waehle("Schema Strassennetz", "Strassenklasse");
            Bedienung.Kontext(Baum, "Objektart umschalten");
            string[] erwartet = { "Schema Strassennetz/Strasse/Strasse:Strassenklasse", "Schema Strassennetz/Widmung/Widmung:Gueltigkeit" };
            // Each step clicks a Bearbeiten entry and returns the path of the node that gets
            // selected.
            Func<string, string> schritt = e =>
            {
                Hilfen.Menue(nav, "Bearbeiten", e).PerformClick();
                return Baum.SelectedNode.FullPath;
            };
            Assert.Equal(erwartet[0], schritt("Prüfe"));
            // After the check, the status line reports two findings.
            Assert.Equal("Zu prüfen: 2 Positionen", Status());
            Assert.Equal("Pflichtrelation, Partner-Objektart ist nicht erlaubt", Eintrag(Baum.SelectedNode).Diagnose);
            // Going forward twice wraps from the second finding back to the first, and Zum Anfang
            // returns to the first finding.
            Assert.Equal(new[] { erwartet[1], erwartet[0], erwartet[1], erwartet[0] },
                new[] { "Nächste Position", "Nächste Position", "Vorherige Position", "Zum Anfang" }.Select(schritt));
        }

        [Fact]
        public void WerkzeugAusDemEditorStarten()
        {
            Oeffne();
            // The started tool gets the current profile file and name as its arguments, which
            // Beende collects and returns.
            Hilfen.Menue(nav, "Bearbeiten", "Werkzeug öffnen...").PerformClick();
            string profil = Path.Combine(Hilfen.Programmverzeichnis, "daten", "profile", "strassennetz.xml");
            Assert.Equal(new[] { "OKSTRA-Werkzeug.exe", "Werkzeug", "depending", "-profildatei", profil, "-profilname", "Strassennetz" },
                Prozesse.Beende("OKSTRA-Werkzeug.exe"));
        }

        [Fact]
        public void HilfeProtokollUndInfo()
        {
            string anzeige = PruefTests.Anzeige();
            string info = null;
            // The info dialog's handler reads the heading and closes the dialog, so that the click
            // returns.
            d.Formular<NavigatorInfo>(f => { info = DateiTests.Feld(f, "textBoxÜberschrift1"); f.Close(); });
            Hilfen.Menue(nav, "Hilfe", "Hilfe anzeigen...").PerformClick();
            Hilfen.Menue(nav, "Hilfe", "Protokoll anzeigen...").PerformClick();
            Hilfen.Menue(nav, "Hilfe", "Info...").PerformClick();
            Assert.Equal("OKSTRA-Profileditor", info);
            // Help and log are both shown; they appear in click order, first the help page and
            // then the log.
            Warte(() => PruefTests.Angezeigt(anzeige).Length == 2, "nicht angezeigt");
            string[] angezeigt = PruefTests.Angezeigt(anzeige);
            Assert.EndsWith("/dok/Profileditor.htm", angezeigt[0]);
            Assert.EndsWith("/pe_OKSTRA-Werkzeug.log", angezeigt[1]);
        }

        [Fact]
        public void AnsichtUmschalten()
        {
            Oeffne();
            Hilfen.Menue(nav, "Ansicht", "Herkunft anzeigen").PerformClick();
            // while a profile is edited, the program hides the entries for not admitted elements
            Assert.False(Hilfen.Menue(nav, "Ansicht", "Nicht erlaubte Elemente im Baum anzeigen").Available);
            Assert.Equal(new[] { "Profil Strassennetz", "Fachbedeutungen", "Koordinatenreferenzsystem", "Schema Allgemeine_Geometrieobjekte", "Schema Allgemeine_Objekte",
                "Schema Geometrieschema", "Schema Strassennetz" }, Baum.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // The path reaches a property node, and its text is the plain name.
            Assert.Equal("Strassennummer", Waehle("Schema Strassennetz", "Strasse", "Strassennummer").Text);
        }
    }

    /// <summary>Drives the Navigator as a user does: tree nodes, list rows, context menus, in-place editors.</summary>
    internal static class Bedienung
    {
        /// <summary>
        /// Includes non-public members, so the protected OnPopup and OnDoubleClick can be invoked
        /// through reflection.
        /// </summary>
        private const BindingFlags Alle = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// The controls are found by name anywhere in the Navigator; Single fails unless exactly
        /// one matches.
        /// </summary>
        internal static TreeView Baum(Navigator nav) { return (TreeView)nav.Controls.Find("explorerDialogBaum", true).Single(); }
        internal static ListView Liste(Navigator nav) { return (ListView)nav.Controls.Find("explorerDialogRegister", true).Single(); }

        /// <summary>Selects the tree nodes along the path; each step is the start of a node's text.</summary>
        internal static TreeNode Waehle(Navigator nav, params string[] pfad)
        {
            TreeNodeCollection knoten = Baum(nav).Nodes;
            TreeNode n = null;
            foreach (string text in pfad)
            {
                // The first node whose text starts with the step is taken, so a shorter step can
                // match several nodes.
                n = knoten.Cast<TreeNode>().FirstOrDefault(k => k.Text.StartsWith(text));
                Assert.True(n != null, "Knoten fehlt: " + text + " in " + string.Join(", ", knoten.Cast<TreeNode>().Select(k => k.Text)));
                Baum(nav).SelectedNode = n;
                // Pumps messages after each selection, so the node's children are filled before
                // the next step looks at them.
                Application.DoEvents();
                knoten = n.Nodes;
            }
            // Returns the last node of the path, or null for an empty path.
            return n;
        }

        /// <summary>Selects the list row whose name ends with the text and gives the list the focus.</summary>
        internal static ListViewItem Zeile(Navigator nav, string name)
        {
            ListView liste = Liste(nav);
            ListViewItem z = liste.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text.EndsWith(name));
            Assert.True(z != null, "Zeile fehlt: " + name + " in " + string.Join(", ", liste.Items.Cast<ListViewItem>().Select(i => i.Text)));
            // Clears any earlier selection, so only this row is selected.
            liste.SelectedItems.Clear();
            z.Selected = true;
            Fokus(liste);
            return z;
        }

        internal static void Fokus(Control c)
        {
            c.Focus();
            Application.DoEvents();
            // Fails the test when the focus did not arrive, because later menu actions depend on
            // the focused control.
            Assert.True(c.Focused, c.Name + " hat keinen Fokus");
        }

        /// <summary>
        /// Raises the Popup event through the protected OnPopup, so that handlers can set up the
        /// items without the menu being shown.
        /// </summary>
        internal static void Oeffne(Menu m) { m.GetType().GetMethod("OnPopup", Alle).Invoke(m, new object[] { EventArgs.Empty }); }

        /// <summary>Opens the context menu on the control (which gets the focus) and clicks the entry along the path.</summary>
        internal static void Kontext(Control c, params string[] pfad)
        {
            Fokus(c);
            Menu m = c.ContextMenu;
            // Popup is raised first, so items that its handlers show or hide are already in place
            // when entries are looked up.
            Oeffne(m);
            foreach (string text in pfad)
            {
                // Only visible items count, both for the match and for the failure message.
                MenuItem mi = m.MenuItems.Cast<MenuItem>().FirstOrDefault(i => i.Visible && i.Text == text);
                Assert.True(mi != null, "Kontextmenüeintrag fehlt: " + text + " in " + string.Join(", ", m.MenuItems.Cast<MenuItem>().Where(i => i.Visible).Select(i => i.Text)));
                // A parent item has its Popup raised and becomes the menu searched in the next
                // step; any other item is clicked.
                if (mi.IsParent) { Oeffne(mi); m = mi; }
                else mi.PerformClick();
            }
            Application.DoEvents();
        }

        internal static void Doppelklick(Navigator nav, string name)
        {
            Zeile(nav, name);
            ListView liste = Liste(nav);
            // The double-click is raised through OnDoubleClick on the list with the selected row.
            liste.GetType().GetMethod("OnDoubleClick", Alle).Invoke(liste, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>Double-clicks the list row with the name: the editor opens over its value.</summary>
        internal static T Editiere<T>(Navigator nav, string name) where T : EditierFeld
        {
            Doppelklick(nav, name);
            // Only visible forms of the type count; SingleOrDefault throws if more than one is
            // visible.
            T editor = Application.OpenForms.OfType<T>().SingleOrDefault(f => f.Visible);
            Assert.True(editor != null, typeof(T).Name + " nicht geöffnet");
            return editor;
        }

        internal static T Feld<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true).Single(); }

        /// <summary>Enter in the editor: the value is taken over.</summary>
        internal static void Uebernimm(EditierFeld editor)
        {
            // Presses the editor's accept button, and the pumped messages let the value reach the
            // list.
            Feld<Button>(editor, "AcceptEF").PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Column 1 of the row holds the value; Single fails unless exactly one row name ends with
        /// the name.
        /// </summary>
        internal static string Wert(Navigator nav, string name) { return Liste(nav).Items.Cast<ListViewItem>().Single(i => i.Text.EndsWith(name)).SubItems[1].Text; }
    }

    /// <summary>Programs that the program under test starts: found by their command line, ended by their id.</summary>
    internal static class Prozesse
    {
        /// <summary>Waits for the process running the program file, ends it and returns its arguments (the program by its file name).</summary>
        internal static string[] Beende(string programm)
        {
            int id = 0;
            string[] argumente = null;
            ProfilEditorTests.Warte(() =>
            {
                // Each numeric directory in /proc is a process; the test's own process is skipped.
                foreach (string ordner in Directory.GetDirectories("/proc"))
                    if (int.TryParse(Path.GetFileName(ordner), out id) && id != Process.GetCurrentProcess().Id)
                        try
                        {
                            // cmdline separates arguments by NUL characters and ends with one, so
                            // the trailing NUL is trimmed before splitting.
                            argumente = File.ReadAllText(Path.Combine(ordner, "cmdline")).TrimEnd('\0').Split('\0');
                            // The program argument must lie in the program directory; for a
                            // command line such as mono, then the program path, then its
                            // arguments, the index is 1.
                            int i = Array.FindIndex(argumente, a => a.EndsWith("/" + programm) && a.StartsWith(Hilfen.Programmverzeichnis));
                            // Drops what comes before the program, such as the runtime, and stops
                            // the wait with id still holding this process's id.
                            if (i >= 0) { argumente = argumente.Skip(i).ToArray(); return true; }
                        }
                        catch (IOException) { }
                return false;
            }, programm + " nicht gestartet");
            // Ends the found process, so it does not outlive the test.
            using (Process p = Process.GetProcessById(id)) p.Kill();
            // Keeps only the file name of the program path, so the result does not depend on the
            // directory.
            argumente[0] = Path.GetFileName(argumente[0]);
            return argumente;
        }
    }

    /// <summary>What a window manager does for the tests: the shown top-level windows and their names, and making one the active window (_NET_ACTIVE_WINDOW of the root window).</summary>
    internal static class X11
    {
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool nurVorhandene);
        [DllImport("libX11.so.6")] private static extern int XChangeProperty(IntPtr display, IntPtr fenster, IntPtr eigenschaft, IntPtr typ, int format, int modus, ref IntPtr daten, int anzahl);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr fenster, out IntPtr wurzel, out IntPtr eltern, out IntPtr kinder, out int anzahl);
        [DllImport("libX11.so.6")] private static extern int XFetchName(IntPtr display, IntPtr fenster, out IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XFree(IntPtr daten);
        [DllImport("libX11.so.6")] private static extern int XGetWindowAttributes(IntPtr display, IntPtr fenster, out Attribute attribute);

        /// <summary>
        /// Mirrors Xlib's XWindowAttributes field by field; its C long and pointer fields are
        /// IntPtr-sized on 64-bit Linux.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Attribute
        {
            internal int X, Y, Breite, Hoehe, Rand, Tiefe;
            internal IntPtr Visual, Wurzel;
            internal int Klasse, BitGravity, WinGravity, BackingStore;
            internal IntPtr BackingPlanes, BackingPixel;
            internal int SaveUnder;
            internal IntPtr Colormap;
            /// <summary>
            /// MapState 2 is IsViewable in X11.
            /// </summary>
            internal int MapInstalled, MapState;
            internal IntPtr AllEventMasks, YourEventMask, DoNotPropagateMask;
            internal int OverrideRedirect;
            internal IntPtr Screen;
        }
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        internal static void Aktiviere(IntPtr fenster)
        {
            // A null name opens the display given by the DISPLAY environment variable.
            IntPtr d = XOpenDisplay(IntPtr.Zero);
            // Writes the window into the root window's _NET_ACTIVE_WINDOW property: type 33 is the
            // predefined WINDOW atom, format 32 holds one item, and mode 0 replaces the old value.
            XChangeProperty(d, XDefaultRootWindow(d), XInternAtom(d, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, ref fenster, 1);
            XCloseDisplay(d);
        }

        internal static List<KeyValuePair<IntPtr, string>> Fenster()
        {
            List<KeyValuePair<IntPtr, string>> liste = new List<KeyValuePair<IntPtr, string>>();
            IntPtr d = XOpenDisplay(IntPtr.Zero);
            // Lists the root window's direct children, which are the top-level windows.
            XQueryTree(d, XDefaultRootWindow(d), out IntPtr w, out IntPtr e, out IntPtr kinder, out int n);
            for (int i = 0; i < n; i++)
            {
                IntPtr f = Marshal.ReadIntPtr(kinder, i * IntPtr.Size);
                // Keeps only viewable windows that have a name.
                if (XGetWindowAttributes(d, f, out Attribute a) != 0 && a.MapState == 2 && XFetchName(d, f, out IntPtr name) != 0 && name != IntPtr.Zero)
                {
                    liste.Add(new KeyValuePair<IntPtr, string>(f, Marshal.PtrToStringAnsi(name)));
                    // Xlib allocates the fetched name, and it is freed after being copied into a
                    // .NET string.
                    XFree(name);
                }
            }
            // The child array from XQueryTree is freed once all the handles have been read.
            if (kinder != IntPtr.Zero) XFree(kinder);
            XCloseDisplay(d);
            return liste;
        }
    }
}
