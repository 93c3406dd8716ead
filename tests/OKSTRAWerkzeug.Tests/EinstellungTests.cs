/*
 * Drives the Umgebung settings dialog and the option entries of the Einstellungen menu through a
 * main window, then checks what is shown, what is stored, and what a fresh application domain
 * reads back. Umgebungsdialog clicks the menu entry and hands the opened dialog to a test's
 * handler. Inside it, Bearbeite opens a row's editor, enters a value and accepts it, and Knopf
 * presses one of the dialog's buttons. NachNeustart reads a setting in a new AppDomain, so the
 * value comes from the settings file and not from this domain's memory. Tests that change stored
 * settings put them back to their defaults in finally through Zuruecksetzen.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Oklabi_NET;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Einstellungen > Umgebung... (EinstellungenDialog) and the settings the Einstellungen menu keeps.</summary>
    public class EinstellungTests
    {
        /// <summary>
        /// Binding flags that reach protected members of Control by reflection, used to raise
        /// OnDoubleClick on the list without a real mouse double-click.
        /// </summary>
        private const BindingFlags Alle = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>Einstellungen > Umgebung...; the handler works in the open dialog (and closes it with one of its buttons).</summary>
        internal static void Umgebungsdialog(OKSTRAWerkzeug w, Action<EinstellungenDialog> handler)
        {
            // The handler runs inside the modal dialog. An exception there is captured, and the
            // dialog is closed so the modal loop ends. The exception is then rethrown after the
            // click with its original stack trace.
            ExceptionDispatchInfo fehler = null;
            using (Dialoge d = new Dialoge().Formular<EinstellungenDialog>(f =>
            {
                // Message boxes that the dialog opens meanwhile get their first button.
                try { using (new Dialoge()) handler(f); }
                catch (Exception ex) { fehler = ExceptionDispatchInfo.Capture(ex); f.Close(); }
            }))
            {
                Hilfen.Menue(w, "Einstellungen", "Umgebung...").PerformClick();
                // The rethrow comes before the check below, so a failing assertion in the handler
                // is reported as itself and not as a dialog that never opened.
                if (fehler != null) fehler.Throw();
                // Fails when the dialog did not appear. The collected Meldungen are joined with "
                // | " into the message to show what came up instead.
                Assert.True(d.AlleBeantwortet, "Umgebungsdialog nicht geöffnet; Meldungen: " + string.Join(" | ", d.Meldungen));
            }
        }

        /// <summary>
        /// Find searches nested containers too. Single throws unless exactly one control of that
        /// name exists in the dialog.
        /// </summary>
        private static ListView Liste(EinstellungenDialog d) { return (ListView)d.Controls.Find("listViewEinstellungen", true).Single(); }

        private static ListViewItem Zeile(EinstellungenDialog d, eEinstellung e)
        {
            // Each row carries its Einstellung in Tag. Single requires exactly one row for the
            // given setting.
            return Liste(d).Items.Cast<ListViewItem>().Single(i => ((Einstellung)i.Tag).Setzung == e);
        }

        /// <summary>Double-click into the row's value column, put the text into the editor that opens, Enter.</summary>
        private static void Bearbeite(EinstellungenDialog d, eEinstellung e, string text)
        {
            ListView liste = Liste(d);
            ListViewItem zeile = Zeile(d, e);
            // The list gets focus and only the target row is selected, so the double-click acts on
            // that row.
            liste.Focus();
            liste.SelectedItems.Clear();
            zeile.Selected = true;
            // OnDoubleClick is protected on Control, so it is invoked by reflection. This raises
            // the list's DoubleClick event as a user's double-click would.
            typeof(Control).GetMethod("OnDoubleClick", Alle).Invoke(liste, new object[] { EventArgs.Empty });
            // Single over the visible EditierFeld forms fails if none or more than one editor is
            // shown.
            EditierFeld feld = Application.OpenForms.OfType<EditierFeld>().Single(f => f.Visible);
            // Settings with a choice list show a ComboBox and take the text as the selected item.
            // All other settings get it typed into their single TextBox.
            ComboBox klappe = feld.Controls.OfType<ComboBox>().SingleOrDefault();
            if (klappe != null) klappe.SelectedItem = text;
            else feld.Controls.OfType<TextBox>().Single().Text = text;
            ((Button)feld.Controls.Find("AcceptEF", true).Single()).PerformClick();
        }

        /// <summary>
        /// Presses a named button of the dialog, such as buttonSchliessen, buttonÜbernehmen,
        /// buttonVorgabe or buttonAbbrechen.
        /// </summary>
        private static void Knopf(EinstellungenDialog d, string name) { ((Button)d.Controls.Find(name, true).Single()).PerformClick(); }

        /// <summary>Reads a setting in an application domain of its own, where the library starts anew.</summary>
        public sealed class Neustart : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the other domain. Deriving from MarshalByRefObject makes the call cross
            /// the domain boundary, and the string result is marshalled back.
            /// </summary>
            public string Gib(eEinstellung e) { return Umgebung.GibEinstellung<string>(e); }
        }

        /// <summary>The value a newly started program reads from the settings file.</summary>
        private static string NachNeustart(eEinstellung e)
        {
            // The new domain reuses this domain's setup so it finds the same assemblies. Its
            // static library state starts fresh, so values are read from the settings file.
            AppDomain neu = AppDomain.CreateDomain("Neustart", null, AppDomain.CurrentDomain.SetupInformation);
            // Unload sits in finally, so the domain is removed even when the read throws.
            try { return ((Neustart)neu.CreateInstanceAndUnwrap(typeof(Neustart).Assembly.FullName, typeof(Neustart).FullName)).Gib(e); }
            finally { AppDomain.Unload(neu); }
        }

        /// <summary>Puts the settings a test changed back to the values the list started with.</summary>
        private static void Zuruecksetzen(params eEinstellung[] geaendert)
        {
            // Only settings listed in geaendert are touched; an empty list changes nothing.
            foreach (Einstellung s in Einstellung.Setzungen.Where(s => geaendert.Contains(s.Setzung)))
            {
                // Setting and WertVorher both get Default before Setze writes it.
                s.Setting = s.Default;
                s.WertVorher = s.Default;
                s.Setze();
            }
        }

        [Fact]
        public void GespeicherteEinstellungIstNachNeustartDa()
        {
            try
            {
                string angezeigt = null;
                using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                    Umgebungsdialog(w, d =>
                    {
                        Bearbeite(d, eEinstellung.CTE_Zeilenlänge, "120");
                        // SubItems[1] is the value column the user sees.
                        angezeigt = Zeile(d, eEinstellung.CTE_Zeilenlänge).SubItems[1].Text;
                        Knopf(d, "buttonSchliessen");
                    });
                Assert.Equal("120", angezeigt);
                Assert.Equal("120", NachNeustart(eEinstellung.CTE_Zeilenlänge));
                // A new Einstellung reads the value once more in this domain. This is a third
                // view, beside the row and the fresh domain.
                Assert.Equal("120", new Einstellung(eEinstellung.CTE_Zeilenlänge).Wert);
            }
            finally { Zuruecksetzen(eEinstellung.CTE_Zeilenlänge); }
        }

        /// <summary>Each kind of setting through its editor; text that is not of the setting's type is not taken.</summary>
        [Theory]
        [InlineData(eEinstellung.CTE_Zeilenlänge, "abc", "80")]
        [InlineData(eEinstellung.Koordinatengenauigkeit, "0,005", "0.005")]
        [InlineData(eEinstellung.Korrigiere_Fachkennungen, "Ja", "true")]
        [InlineData(eEinstellung.URN_Präfix, "urn:test:", "urn:test:")]
        [InlineData(eEinstellung.XML_Kodierung, "Windows-1252", "Windows-1252")]
        public void WertWirdNachSeinemTypUebernommen(eEinstellung e, string eingabe, string gespeichert)
        {
            // The expected stored strings for each row: "abc" is refused for the numeric line
            // length, which keeps 80. "0,005" is stored with a point as 0.005. "Ja" becomes true.
            // Text settings keep the input as typed.
            try
            {
                using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                    Umgebungsdialog(w, d =>
                    {
                        Bearbeite(d, e, eingabe);
                        Knopf(d, "buttonSchliessen");
                    });
                Assert.Equal(gespeichert, NachNeustart(e));
            }
            finally { Zuruecksetzen(e); }
        }

        [Fact]
        public void ThreadAnzahlHaeltDasMaximumUndStandardwertSetztZurueck()
        {
            try
            {
                string angezeigt = null, gespeichert = null, zurueck = null;
                using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                    Umgebungsdialog(w, d =>
                    {
                        Bearbeite(d, eEinstellung.Thread_Anzahl, "64");
                        // buttonÜbernehmen stores the value while the dialog stays open, so the
                        // fresh domain below can read it before closing.
                        Knopf(d, "buttonÜbernehmen");
                        angezeigt = Zeile(d, eEinstellung.Thread_Anzahl).SubItems[1].Text;
                        gespeichert = NachNeustart(eEinstellung.Thread_Anzahl);
                        // buttonVorgabe puts the setting back to its default, and the next read
                        // checks that this default was stored.
                        Knopf(d, "buttonVorgabe");
                        zurueck = NachNeustart(eEinstellung.Thread_Anzahl);
                        Knopf(d, "buttonSchliessen");
                    });
                // The three values are joined so one failure shows all of them. Entering 64 is
                // expected to be shown and stored as 8, and buttonVorgabe to store 1.
                Assert.Equal("8 8 1", angezeigt + " " + gespeichert + " " + zurueck);
            }
            finally { Zuruecksetzen(eEinstellung.Thread_Anzahl); }
        }

        [Fact]
        public void AbbrechenVerwirftDieAenderung()
        {
            string wert = null;
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                Umgebungsdialog(w, d =>
                {
                    Bearbeite(d, eEinstellung.CTE_Zeilenlänge, "99");
                    // After buttonAbbrechen the row's Einstellung is read directly. Its Wert must
                    // be back at 80, and the fresh domain must not see 99.
                    Knopf(d, "buttonAbbrechen");
                    wert = ((Einstellung)Zeile(d, eEinstellung.CTE_Zeilenlänge).Tag).Wert;
                });
            Assert.Equal("80", wert);
            Assert.Equal("80", NachNeustart(eEinstellung.CTE_Zeilenlänge));
        }

        /// <summary>Option groups of the Einstellungen menu: after the clicks, which entries of the group are checked.</summary>
        [Theory]
        [InlineData("Ausgabe", "", "Normiert|Chronologisch", "Chronologisch")]
        [InlineData("Ausgabe", "", "Normiert|Normiert", "")]
        [InlineData("Prüfung", "Fehlende Referenzen in XML...", "Immer melden|Immer melden", "Melden wenn Pflichtangabe")]
        [InlineData("Prüfung", "Fehlende Referenzen in XML...", "Nicht melden", "Nicht melden")]
        [InlineData("Grafische Anzeige", "", "Standard-Browser|Internet Explorer", "Internet Explorer")]
        public void OptionsgruppeBehaeltEineWahl(string menue, string untermenue, string klicks, string gewaehlt)
        {
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                // An empty untermenue means the options sit directly under the group, e.g.
                // Einstellungen > Ausgabe > Normiert.
                string[] pfad = untermenue.Length == 0 ? new[] { "Einstellungen", menue } : new[] { "Einstellungen", menue, untermenue };
                // Clicks are separated by |. "Normiert|Normiert" clicks the same entry twice and
                // expects nothing checked. "Immer melden" twice expects "Melden wenn
                // Pflichtangabe" checked.
                foreach (string k in klicks.Split('|'))
                    Hilfen.Menue(w, pfad.Concat(new[] { k }).ToArray()).PerformClick();
                ToolStripMenuItem gruppe = Hilfen.Menue(w, pfad);
                // The captions of the checked entries joined by |; an empty string means none is
                // checked.
                Assert.Equal(gewaehlt, string.Join("|", gruppe.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Checked).Select(i => i.Text)));
            }
        }

        /// <summary>Einstellungen > Navigator: the block size box takes a number, a negative one as -1, and keeps the last value for other text.</summary>
        [Theory]
        [InlineData("40", 40)]
        [InlineData("-7", -1)]
        [InlineData("viele", 25)]
        public void BlockgroesseWirdGeprueft(string eingabe, int blockung)
        {
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                // The Navigator menu holds one ToolStripTextBox; Single fails otherwise.
                ToolStripTextBox box = Hilfen.Menue(w, "Einstellungen", "Navigator").DropDownItems.OfType<ToolStripTextBox>().Single();
                // The number is typed together with its trailing text. A negative number is
                // expected as -1. Text that is not a number keeps 25, the value of a new window.
                // The box text is rewritten as value plus text.
                box.Text = eingabe + " weitere Elemente zeigen";
                Assert.Equal(blockung, w.Blockungsfaktor);
                Assert.Equal(blockung + " weitere Elemente zeigen", box.Text);
            }
        }

        [Fact]
        public void FachbedeutungslisteUndKoordinatensystemBleibenGewaehlt()
        {
            // Switched on before the window is created and off again in finally. The coordinate
            // system caption clicked below ends in a code in brackets.
            Umgebung.SetzeEinstellung(eEinstellung.Zeige_EPSG_Code, true);
            try
            {
                using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
                {
                    ToolStripMenuItem bayern = Hilfen.Menue(w, "Einstellungen", "Fachbedeutungen", "Bayern");
                    // Versions are matched by their FblVersion tag, not their caption; First takes
                    // the one whose text is 1.5.
                    bayern.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Tag is FblVersion && ((FblVersion)i.Tag).GibText() == "1.5").PerformClick();
                    Assert.Equal("Bayern 1.5", w.GewählteFBListe.GibFblVersion().GibBundesland() + " " + w.GewählteFBListe.GibFblVersion().GibText());

                    Hilfen.Menue(w, "Einstellungen", "Koordinatensystem", "Koordinatenreferenzsystem...", "ETRS89 / UTM Zone 32N (25832)").PerformClick();
                    Assert.Equal(eKoordRefSys.ETRS89_UTM32, w.GewähltesKoordinatensystem);
                    // Choosing a fixed system must leave Aus Eingabedaten unchecked.
                    Assert.False(Hilfen.Menue(w, "Einstellungen", "Koordinatensystem", "Aus Eingabedaten").Checked);
                }
            }
            finally { Umgebung.SetzeEinstellung(eEinstellung.Zeige_EPSG_Code, false); }
        }
    }
}
