/*
 * Lets the user link grid files to pairs of supported coordinate reference systems, keeps those
 * links in the Oklabi environment settings, and, when Ctrl+Shift is held and a data set is given,
 * writes a coordinate comparison file. The constructor fills the source and target boxes with the
 * supported systems. FuehreAus takes the data set and the tool from Parameter, loads the stored
 * links with InitExisting and shows the form modally. All edits go through mapGrid, keyed "source
 * : target" and holding a comma-separated file list, and listViewGrid shows the list for the
 * current pair; the list buttons edit listViewGrid and updateGrid writes it back into mapGrid. The
 * inEvent flag stops the three combo box handlers from triggering each other, and Speichere writes
 * mapGrid back only when Geändert is set.
 */
using System;
using System.IO;
using System.Data.Sql;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using OKSTRAWerkzeug;
using Oklabi_NET;

namespace OKSTRAPlugin
{
    /// <summary>
    /// Dialog, der die Festlegung von Gitterdateien ermöglicht, welche Koordinatentransformationen
    /// zwischen verschiedenen Referenzsystemen beschreiben.
    /// </summary>
    public class Gitterdatei : NavigatorForm, IPlugin
    {
        /// <summary>interner Zustand zum Unterdrücken von Ereignisbearbeitung</summary>
        private bool inEvent = false;

        #region Implementierung von IPlugin

        /// <summary>interne Variable für Property Anzeige</summary>
        private bool anzeige;

        /// <summary>interne Variable für Property Parameter</summary>
        private object[] parameter;
        /// <summary>interne Variable für Property Ergebnis</summary>
        private object[] ergebnis;

        /// <summary>
        /// File chooser used by buttonWahl_Click; FuehreAus resets it on every call and sets it
        /// only from Parameter[4], so without that entry "Datei wählen..." does nothing.
        /// </summary>
        private OKSTRAWerkzeug.OKSTRAWerkzeug tool;

        /// <summary>interne Variable für Property Sichtbarkeit</summary>
        private bool sichtbarkeit = true;

        /// <summary>
        /// Kategorie des Plugins
        /// </summary>
        public string Kategorie { get { return "Gitterdatei"; } }
        /// <summary>
        /// FuehreAus opens the dialog only when the first call parameter equals exactly this text.
        /// </summary>
        public string Beschreibung { get { return "Gitterdatei..."; } }
        public string Gruppe { get { return "Koordinatentransformation"; } }
        /// <summary>
        /// The two subgroup names are only reported here; FuehreAus does not branch on them.
        /// </summary>
        public string[] Untergruppen { get { return new string[] { "festlegen", "transformieren" }; } }
        /// <summary>
        /// Auch bei mehreren geöffneten Datenbeständen,
        /// kann das Plugin immer nur auf einen Datenbestand angewandt werden
        /// </summary> 
        public bool Multibestand { get { return false; } }

        /// <summary>
        /// Schaltet das Anzeigen von Fenstern und Planzeichnungen an und aus
        /// </summary>
        public bool Anzeige
        {
            get
            {
                return anzeige;
            }
            set
            {
                anzeige = value;
            }
        }

        /// <summary>
        /// Ermöglicht das Einstellen von Sichtbarkeit und geometrischer Ausdehnung
        /// </summary>
        public bool Sichtbarkeit { get { return sichtbarkeit; } set { sichtbarkeit = value; } }

        /// <summary>
        /// Parameter zur Angabe von Grafikfenster und Darstellungssollbeschreibung
        /// </summary>
        public object[] Parameter { get { return parameter; } set { parameter = value; } }
        /// <summary>
        /// Ergebnis der Pluginausführung
        /// </summary>
        public object[] Ergebnis { get { return ergebnis; } set { ergebnis = value; } }

        #endregion

        /// <summary>
        /// Designer container; Dispose releases it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelOben;
        private System.Windows.Forms.Panel panelUnten;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonSchließen;
        private System.Windows.Forms.Button buttonWahl;
        private Panel panelLinks;
        private Label labelZiel;
        private Label labelQuelle;
        private Button buttonCancel;
        private Label labelExisting;
        private ComboBox comboBoxZiel;
        private ComboBox comboBoxQuelle;
        private ComboBox comboBoxExisting;
        /// <summary>
        /// Maps each display text of a supported reference system to its enum value; filled once by
        /// InitSrsAuswahl and used by Speichere to turn key texts back into numbers.
        /// </summary>
        private SortedDictionary<string, eKoordRefSys> mapSrs = new SortedDictionary<string, eKoordRefSys>();
        /// <summary>
        /// Working copy of all links: key is source text + pattern + target text, value is a
        /// comma-separated list of grid file entries; SortedDictionary keeps the keys ordered by
        /// text.
        /// </summary>
        private SortedDictionary<string, string> mapGrid = new SortedDictionary<string, string>();
        /// <summary>
        /// Separator between source and target text in mapGrid keys and comboBoxExisting items;
        /// keys are split again at its first occurrence, e.g. "A : B" gives "A" and "B".
        /// </summary>
        private string pattern = " : ";
        private Button buttonEntfernen;
        private ListView listViewGrid;
        private ColumnHeader columnHeader1;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public Gitterdatei()
        {
            // The controls must exist before InitSrsAuswahl fills the combo boxes.
            InitializeComponent();
            // Stored links are not loaded here; FuehreAus calls InitExisting each time before
            // showing the dialog.
            InitSrsAuswahl();
        }


        /// <summary>
        /// Richtet die bekannten Koordinatensysteme entsprechend den 
        /// vom Transformierer unterstützten ein.
        /// </summary>
        private void InitSrsAuswahl()
        {
            // Every value of the enumeration is tested; only those the transformer reports as
            // supported end up in the boxes.
            Array arr = System.Enum.GetValues(typeof(Oklabi_NET.eKoordRefSys));
            Oklabi_NET.Transformierer trans = Oklabi_NET.Umgebung.GibTransformierer();
            int i;
            // Index 0 is a blank entry meaning "nothing chosen"; the handlers test SelectedIndex >
            // 0 or Trim().Length > 0 to detect it.
            comboBoxQuelle.Items.Add(" ");
            comboBoxZiel.Items.Add(" ");
            for (i = 0; i < arr.Length; i++)
            {
                Oklabi_NET.eKoordRefSys eKrs = (Oklabi_NET.eKoordRefSys)arr.GetValue(i);
                // Several enum values can have the same display text; only the first one with a
                // given text is added, so mapSrs keeps that first value and mapSrs.Add never gets
                // a duplicate key.
                bool schon = false;
                if (trans.IstUnterstuetzt(eKrs))
                {
                    string txt = Oklabi_NET.Umgebung.GibTextZuWert(Oklabi_NET.eAufzaehlungen.eKoordRefSys, (int)eKrs);
                    // Checking only the source box suffices because the source box, the target box
                    // and mapSrs always receive the same texts together.
                    foreach (object o in comboBoxQuelle.Items)
                    {
                        if (Object.Equals(txt, o))
                        {
                            schon = true;
                            break;
                        }
                    }
                    if (!schon)
                    {
                        comboBoxQuelle.Items.Add(txt);
                        comboBoxZiel.Items.Add(txt);
                        mapSrs.Add(txt, eKrs);
                    }
                }
            }
        }

        /// <summary>
        /// Initialisiert die Auswahl der bereits vorhandenen Transformationen
        /// aus den Umgebungseinstellungen
        /// </summary>
        private void InitExisting()
        {
            // The setting is read as "&"-separated entries, each of which must split at "@" into
            // exactly three parts: source enum number, target enum number and the grid value.
            string sGrids = Oklabi_NET.Umgebung.GibEinstellung<string>(Oklabi_NET.eEinstellung.Gitterdateien);
            // Both the map and the list of known links are rebuilt from scratch, so edits not
            // saved in an earlier run of the dialog are dropped.
            mapGrid.Clear();
            comboBoxExisting.Items.Clear();
            // As in the other boxes, index 0 is a blank entry that selects no link.
            comboBoxExisting.Items.Add(" ");
            foreach (string sGrid in sGrids.Split("&".ToCharArray()))
            {
                string[] parts = sGrid.Split("@".ToCharArray());
                // Entries with fewer or more than three "@" parts are skipped without notice.
                if (parts.Length == 3)
                {
                    try
                    {
                        // The stored numbers are turned into the same display texts InitSrsAuswahl
                        // used, so the keys match the texts in the source and target boxes.
                        string sQuelle =
                            Oklabi_NET.Umgebung.GibTextZuWert(
                                Oklabi_NET.eAufzaehlungen.eKoordRefSys,
                                int.Parse(parts[0])
                            );
                        string sZiel =
                            Oklabi_NET.Umgebung.GibTextZuWert(
                                Oklabi_NET.eAufzaehlungen.eKoordRefSys,
                                int.Parse(parts[1])
                            );
                        comboBoxExisting.Items.Add(sQuelle + pattern + sZiel);
                        mapGrid.Add(sQuelle + pattern + sZiel, parts[2]);
                    }
                    catch (Exception e)
                    {
                        string txt = e.Message;
                    }
                }
            }
            // Selecting the blank entry fires comboBoxExisting_SelectedIndexChanged, which clears
            // the file list and resets both system boxes.
            comboBoxExisting.SelectedIndex = 0;
        }

        /// <summary>
        /// Reaktion auf Wählen einer neuen Datei.
        /// Es wird ein Datei-Öffnen-Dialog angezeigt, um die neue Datei in die Liste aufzunehmen
        /// </summary>
        /// <param name="sender">Eventsender (üblicherweise der Button)</param>
        /// <param name="e">zusätzliche Eventparameter</param>
        private void buttonWahl_Click(object sender, System.EventArgs e)
        {
            // Works only when both a source and a target system are chosen (not the blank entry at
            // index 0).
            if (((string)comboBoxQuelle.SelectedItem).Trim().Length > 0 && ((string)comboBoxZiel.SelectedItem).Trim().Length > 0)
            {
                if (tool != null)
                { 
                    string sFilter = "Gitterdateien (*.gsb)|*.gsb";
                    string fileDialogTitle = " (Gitterdatei)";
                    // An empty or null name means the file dialog was cancelled, and nothing
                    // changes.
                    string fileName = tool.WähleDateiAus(fileDialogTitle, sFilter, "", false);
                    if (fileName != null && fileName.Trim().Length > 0)
                    {
                        string sName = ((string)comboBoxQuelle.SelectedItem) + pattern + comboBoxZiel.SelectedItem;
                        if (mapGrid.ContainsKey(sName))
                        {
                            // A pair that already has files gets the new file appended, so it is
                            // used after the files listed before it.
                            mapGrid[sName] =
                                mapGrid[sName] +
                                "," +
                                fileName;
                        }
                        else
                        {
                            mapGrid.Add(sName, fileName);
                        }
                        try
                        {
                            // With inEvent set, the selection change below only refreshes the file
                            // list and does not reset or rewrite the source and target boxes.
                            inEvent = true;
                            if (!comboBoxExisting.Items.Contains(sName))
                            {
                                comboBoxExisting.Items.Add(sName);
                                // Selecting the new entry fires
                                // comboBoxExisting_SelectedIndexChanged, which fills listViewGrid
                                // from mapGrid, now including the new file.
                                comboBoxExisting.SelectedItem = sName;
                            }
                            else
                            {
                                // The entry is already selected, so no selection change would
                                // fire; the handler is called directly to show the extended list.
                                this.comboBoxExisting_SelectedIndexChanged(sender, e);
                            }
                        }
                        finally
                        {
                            inEvent = false;
                        }
                        // Rebuilds the mapGrid value from the list texts; these are the display
                        // names, which lack the standard grid path when a file lay below it.
                        updateGrid();
                        Geändert = true;
                    }
                }
            }
        }


        /// <summary>
        /// Reaktion auf Wählen eines Dateinamens
        /// Ein ausgewählter Dateiname wird aus der Auswahl entfernt
        /// </summary>
        /// <param name="sender">Ereignismelder</param>
        /// <param name="e">Ereignisparameter</param>
        private void buttonEntfernen_Click(object sender, EventArgs e)
        {
            if (
                ((string)comboBoxQuelle.SelectedItem).Trim().Length > 0
                && ((string)comboBoxZiel.SelectedItem).Trim().Length > 0
            )
            {
                // Each pass deselects and removes the first selected item until none is left;
                // removing the last file makes updateGrid drop the whole pair.
                while (listViewGrid.SelectedItems.Count > 0)
                {
                    ListViewItem lvItem = listViewGrid.SelectedItems[0];
                    lvItem.Selected = false;
                    listViewGrid.Items.Remove(lvItem);
                    Geändert = true;
                }
                updateGrid();
            }
        }

        /// <summary>
        /// Reaktion auf einen Klick auf "hoch".
        /// Der ausgewählte Dateiname wird in der Liste um eine Stelle nach oben gerückt.
        /// </summary>
        /// <param name="sender">Ereignismelder</param>
        /// <param name="e">Ereignisparameter</param>
        private void buttonUp_Click(object sender, EventArgs e)
        {
            // Moving needs exactly one selected item that is not already at the top.
            if (listViewGrid.SelectedItems.Count == 1)
            {
                ListViewItem lvItem = listViewGrid.SelectedItems[0];
                int selectedIndex = lvItem.Index;
                if (selectedIndex > 0)
                {
                    // The item is taken out and put back one place higher, e.g. index 2 moves to
                    // index 1; it is then reselected and the new order is written to mapGrid.
                    lvItem.Remove();
                    listViewGrid.Items.Insert(selectedIndex - 1, lvItem);
                    listViewGrid.Items[selectedIndex - 1].Selected = true;
                    updateGrid();
                    Geändert = true;
                }
            }
        }

        /// <summary>
        /// Reaktion auf einen Klick auf "runter".
        /// Der ausgewählte Dateiname wird in der Liste um eine Stelle nach unten gerückt.
        /// </summary>
        /// <param name="sender">Ereignismelder</param>
        /// <param name="e">Ereignisparameter</param>
        private void buttonDown_Click(object sender, System.EventArgs e)
        {
            if (listViewGrid.SelectedItems.Count == 1)
            {
                ListViewItem lvItem = listViewGrid.SelectedItems[0];
                int selectedIndex = lvItem.Index;
                // Example with 4 items: index 0 or 1 is reinserted at index+1 after removal; index
                // 2 is handled below by appending it at the end, and index 3, the last item, does
                // not move.
                if (selectedIndex < listViewGrid.Items.Count - 2)
                {
                    lvItem.Remove();
                    listViewGrid.Items.Insert(selectedIndex + 1, lvItem);
                    listViewGrid.Items[selectedIndex + 1].Selected = true;
                    updateGrid();
                    Geändert = true;
                }
                else
                {
                    // For the second-to-last item, removing it leaves it as the only one after the
                    // new last item, so it is appended at the end.
                    if (selectedIndex == listViewGrid.Items.Count - 2)
                    {
                        lvItem.Remove();
                        listViewGrid.Items.Add(lvItem);
                        listViewGrid.Items[listViewGrid.Items.Count - 1].Selected = true;
                        updateGrid();
                        Geändert = true;
                    } 
                }
            }
        }

        /// <summary>
        /// Aktualisiert den Zustand der Gitterdatei-Festlegung
        /// aufgrund aller verfügbaren Informationen
        /// </summary>
        private void updateGrid()
        {
            // Without a complete source/target pair there is no key, and mapGrid stays unchanged.
            if (
                ((string)comboBoxQuelle.SelectedItem).Trim().Length > 0
                && ((string)comboBoxZiel.SelectedItem).Trim().Length > 0
            )
            {
                string sName = ((string)comboBoxQuelle.SelectedItem) + pattern + comboBoxZiel.SelectedItem;
                if (listViewGrid.Items.Count > 0)
                {
                    string sGrid = "";
                    string sep = "";
                    // The list order becomes the order within the comma-separated value, e.g.
                    // items "a.gsb" and "b.gsb" give "a.gsb,b.gsb".
                    foreach (ListViewItem lvItem in listViewGrid.Items)
                    {
                        sGrid =
                            sGrid + 
                            sep +
                            lvItem.SubItems[0].Text;
                        sep = ",";
                    }
                    if (mapGrid.ContainsKey(sName))
                    {
                        mapGrid[sName] = sGrid;
                    }
                    else
                    {
                        mapGrid.Add(sName, sGrid);
                    }
                }
                else
                {
                    // An empty list removes the pair from mapGrid and from the known-links box, so
                    // Speichere no longer writes it.
                    if (mapGrid.ContainsKey(sName))
                    {
                        mapGrid.Remove(sName);
                    }
                    if (comboBoxExisting.Items.Contains(sName))
                    {
                        comboBoxExisting.Items.Remove(sName);
                    }
                    try
                    {
                        inEvent = true;
                        // With inEvent set, moving back to the blank entry clears the file list
                        // but leaves the chosen source and target systems alone.
                        comboBoxExisting.SelectedIndex = 0;
                    }
                    finally
                    {
                        inEvent = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reaktion bei Klick auf den Button "Abbrechen": es wird die Methode BrichAb() aufgerufen
        /// </summary>
        /// <param name="sender">Ereignissender</param>
        /// <param name="e">Ereignisparameter</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Geschlossen keeps the cancel path from running again once the form is closed.
            if (!Geschlossen)
            {
                BrichAb(sender, e);
            }
        }

        /// <summary>
        /// Reaktion bei Klick auf den Button "Schließen": es wird die Methode Schließe() aufgerufen
        /// </summary>
        /// <param name="sender">Ereignissender</param>
        /// <param name="e">Ereignisparameter</param>
        private void buttonSchließen_Click(object sender, EventArgs e)
        {
            // Same guard as for cancel; Schließe is the base-form close path, and the Speichere
            // override below hooks into it.
            if (!Geschlossen)
            {
                Schließe(sender, e);
            }
        }

        /// <summary>
        /// Reaktion auf ein Ändern der Auswahl im ersten Eingabefeld.
        /// In der Liste der verfügbaren Transformationen (unterer Bereich
        /// des Dialogs) wird der passende Eintrag markiert,
        /// falls bereits eine Transformation für die gewählte Kombination 
        /// aus Quell- und Zielkoordinatensystem existiert.
        /// </summary>
        /// <param name="sender">Ereignis-Sender: ComboBox-Objekt</param>
        /// <param name="e">Ereignis-Parameter</param>
        private void comboBoxQuelle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The combo boxes are only cross-updated for user changes; when another handler sets
            // this box with inEvent set, this part is skipped.
            if (!inEvent)
            {
                try
                {
                    inEvent = true;
                    // First the link selection goes back to blank, which empties the file list
                    // because this handler has inEvent set.
                    comboBoxExisting.SelectedIndex = 0;
                }
                finally
                {
                    inEvent = false;
                }
                // If the new source/target pair already has files, that link is selected and its
                // file list shown without resetting the system boxes.
                string sName = ((string)comboBoxQuelle.SelectedItem) + pattern + comboBoxZiel.SelectedItem;
                if (mapGrid.ContainsKey(sName))
                {
                    try
                    {
                        inEvent = true;
                        comboBoxExisting.SelectedItem = sName;
                    }
                    finally
                    {
                        inEvent = false;
                    }
                }
            }
            // Runs even when inEvent is set, so "Datei wählen..." reflects the current choice
            // whichever code path changed it.
            buttonWahl.Enabled = this.comboBoxQuelle.SelectedIndex > 0 && this.comboBoxZiel.SelectedIndex > 0;
        }

        /// <summary>
        /// Reaktion auf ein Ändern der Auswahl im zweiten Eingabefeld.
        /// In der Liste der verfügbaren Transformationen (unterer Bereich
        /// des Dialogs) wird der passende Eintrag markiert,
        /// falls bereits eine Transformation für die gewählte Kombination 
        /// aus Quell- und Zielkoordinatensystem existiert.
        /// </summary>
        /// <param name="sender">Ereignis-Sender: ComboBox-Objekt</param>
        /// <param name="e">Ereignis-Parameter</param>
        private void comboBoxZiel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Same logic as comboBoxQuelle_SelectedIndexChanged, triggered by changing the target
            // system.
            if (!inEvent)
            {
                try
                {
                    inEvent = true;
                    comboBoxExisting.SelectedIndex = 0;
                }
                finally
                {
                    inEvent = false;
                }
                string sName = ((string)comboBoxQuelle.SelectedItem) + pattern + comboBoxZiel.SelectedItem;
                if (mapGrid.ContainsKey(sName))
                {
                    try
                    {
                        inEvent = true;
                        comboBoxExisting.SelectedItem = sName;
                    }
                    finally
                    {
                        inEvent = false;
                    }
                }
            }
            // The file button is enabled only when both boxes hold a real system, not the blank
            // entry.
            buttonWahl.Enabled = this.comboBoxQuelle.SelectedIndex > 0 && this.comboBoxZiel.SelectedIndex > 0;
        }


        /// <summary>
        /// Reaktion auf Wahl eines existierenden Eintrags.
        /// Die noch verfügbaren Dateinamen mit gitterbasierten Transformationsvorschriften
        /// werden in der Liste angezeigt und die passenden Eintragsfelder gefüllt.
        /// </summary>
        /// <param name="sender">Ereignis-Sender: ComboBox-Objekt</param>
        /// <param name="e">Ereignis-Parameter</param>
        private void comboBoxExisting_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The list and the up/down buttons are reset on every call; the buttons get their
            // state back from listViewGrid_SelectedIndexChanged once an item is selected.
            listViewGrid.Items.Clear();
            buttonUp.Enabled = false;
            buttonDown.Enabled = false;
            // On a user choice the system boxes are cleared first, so a blank or unknown link
            // leaves no stale pair behind.
            if (!inEvent)
            {
                try
                {
                    inEvent = true;
                    comboBoxQuelle.SelectedIndex = 0;
                    comboBoxZiel.SelectedIndex = 0;
                }
                finally
                {
                    inEvent = false;
                }
            }
            // The blank entry is never a key in mapGrid, so selecting it leaves the list empty.
            string sName = comboBoxExisting.SelectedItem as string;
            if (mapGrid.ContainsKey(sName))
            {
                // The standard grid path, with a trailing backslash added when missing, is removed
                // from the start of each file path so the list shows shorter names, e.g. prefix
                // "C:\G" and path "C:\G\x.gsb" show as "x.gsb".
                string prefix = Oklabi_NET.Umgebung.GibEinstellung<string>(Oklabi_NET.eEinstellung.StandardPfadGitterdateien);
                if (!prefix.EndsWith("\\"))
                {
                    prefix += "\\";
                }
                foreach (string path in mapGrid[sName].Split(",".ToCharArray()))
                {
                    string name = path.StartsWith(prefix) ? path.Substring(prefix.Length) : path;
                    ListViewItem lvItem = new ListViewItem(new string[] { name } );
                    listViewGrid.Items.Add(lvItem);
                }
                // Only a user choice fills the system boxes from the key; when called with inEvent
                // set, those boxes are the source of the selection and stay as they are.
                if (!inEvent)
                {
                    // Keys are "source : target"; i > 0 makes sure there is a source text before
                    // the separator.
                    int i = sName.IndexOf(pattern);
                    if (i > 0)
                    {
                        try
                        {
                            inEvent = true;
                            comboBoxQuelle.SelectedItem = sName.Substring(0, i);
                            comboBoxZiel.SelectedItem = sName.Substring(i + pattern.Length);
                        }
                        finally
                        {
                            inEvent = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reaktion auf eine Änderung in der Dateinamensliste: je nach Zustand
        /// werden einzelne Knöpfe gesperrt bzw. freigegeben.
        /// </summary>
        /// <param name="sender">Ereignissender</param>
        /// <param name="e">Ereignisparameter</param>
        private void listViewGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove works on any selection; up needs a single item that is not first; down needs
            // a single item that is not last (index <= Count-2).
            buttonEntfernen.Enabled = listViewGrid.SelectedItems.Count > 0;
            buttonUp.Enabled =
                listViewGrid.SelectedItems.Count == 1
                && listViewGrid.SelectedItems[0].Index > 0;
            buttonDown.Enabled =
                listViewGrid.SelectedItems.Count == 1
                && listViewGrid.SelectedItems[0].Index <= listViewGrid.Items.Count - 2;
        }


        /// <summary>
        /// Speichert die Änderungen für die Gitterdateien in die Umgebungsvariable
        /// (als Liste von aneinandergeketteten Transformationsbeschreibungsobjekten)
        /// </summary>
        /// <param name="o">Ereignisquelle</param>
        /// <param name="a">Ereignisargument</param>
        protected override void Speichere(object o, EventArgs a)
        {
            // Without changes the stored setting is left as it is and only the base save runs.
            if (Geändert)
            {
                //Liste bisher vorhandener Gitterdateien entfernen
                Oklabi_NET.Umgebung.SetzeEinstellung<string>(Oklabi_NET.eEinstellung.Gitterdateien, "");
                // Each key is split back into its two texts and turned into enum numbers through
                // mapSrs, giving entries "sourceNumber@targetNumber@files" joined by "&", as
                // InitExisting reads them; a pair with a text missing from mapSrs is left out.
                string seps = "";
                string sep = "";
                foreach (KeyValuePair<string,string> pair in mapGrid)
                {
                    string sName = pair.Key;
                    string sGrid = pair.Value;
                    int i = sName.IndexOf(pattern);
                    if (i > 0)
                    {
                        string sQuelle = sName.Substring(0, i);
                        string sZiel = sName.Substring(i + pattern.Length);
                        if (mapSrs.ContainsKey(sQuelle) && mapSrs.ContainsKey(sZiel))
                        {
                            seps = seps + sep + ((int)mapSrs[sQuelle]).ToString() + "@" + ((int)mapSrs[sZiel]).ToString() + "@" + sGrid;
                            sep = "&";
                        }
                    }
                }
                Oklabi_NET.Umgebung.SetzeEinstellung<string>(Oklabi_NET.eEinstellung.Gitterdateien, seps);

            }
            // The base save runs whether or not the grid setting was written.
            base.Speichere(o, a);
        }

        /// <summary>
        /// Ausführen des Plugins für die Gitterdatei-Festlegung
        /// </summary>
        /// <param name="bestand">Datenbestand, auf den das Plugin angewandt wird</param>
        /// <param name="parms">Parameterliste, die zum Programmaufruf übergeben wurde</param>
        /// <param name="progress">Objekt zum Abfragen des Fortschritts des Programmablaufs (für lange Prozesse)</param>
        /// <param name="cancel">Objekt zum Abfragen, ob der Benutzer das Programm abbrechen will</param>
        /// <returns>eine Datenstruktur, die Pluginspezifisch Ausgabe enthält, die der aufrufenden Applikation
        /// bereitgestellt wird</returns>
        public ArrayList FuehreAus(Datenbestand bestand, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
        {
            // This local list shadows the field of the same name; it is always returned empty and
            // the Ergebnis property is not touched.
            ArrayList ergebnis = new ArrayList();
            string cmd = "";
            if (parms != null && parms.Length > 0)
            {
                cmd = parms[0];
            }   
            if (Parameter != null)
            {
                if (Parameter.Length > 1)
                {
                    // The exact runtime type is compared, so only a Datenbestand itself is
                    // accepted, not a subclass; a match here overrides the bestand argument.
                    if (Parameter[1] != null && Parameter[1].GetType() == typeof(Datenbestand))
                    {
                        bestand = (Datenbestand)Parameter[1];
                    }
                }
                // Parameter[2] is only a fallback when neither the argument nor Parameter[1] gave
                // a data set.
                if (bestand == null)
                {
                    if (Parameter.Length > 2)
                    {
                        if (Parameter[2] != null && Parameter[2].GetType() == typeof(Datenbestand))
                        {
                            bestand = (Datenbestand)Parameter[2];
                        }
                    }
                }
                tool = null;
                if (Parameter.Length > 4)
                {
                    if (Parameter[4] != null && Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug))
                    {
                        tool = (OKSTRAWerkzeug.OKSTRAWerkzeug)Parameter[4];
                    }
                }
            }
            // The dialog opens only for the command text matching Beschreibung; other commands can
            // still run the test below.
            if (cmd.Equals("Gitterdatei..."))
            {
                // Das eigene Plugin-Form soll als modaler Dialog angezeigt werden:
                this.Abgebrochen = false;
                // The state flags are reset and the stored links reloaded on every call, so the
                // same form can be shown again.
                this.Geschlossen = false;
                this.InitExisting();
                this.ShowDialog();
            }
            // Testfall: wenn Datenbestand angegeben ist und die Tastenkombination [Shift][Strg] gedrückt ist,
            // wird die Differenz zwischen auf verschiedene Wege bestimmten Rechtswerten in die Datei koord.list geschrieben
            if (
                Control.ModifierKeys == (Keys.Control | Keys.Shift)
                && bestand != null
            )
            {
                // "koord.list" is a relative path, so it is created in the current working
                // directory and overwritten each run.
                StreamWriter writer = new StreamWriter("koord.list", false, Encoding.Default);

                // Nine right-aligned columns of width 12: original X/Y, X/Y converted with the
                // grid, X/Y converted without it, their difference and the distance.
                string txt = String.Format("{0,12} {1,12} {2,12} {3,12} {4,12} {5,12} {6,12} {7,12} {8,12}", "X", "Y", "X (Grid)", "Y (Grid)", "X (ohne)", "Y (ohne)", "DX", "DY", "Abstand");
                writer.Write(txt); writer.WriteLine();
                try
                {
                    ProjTransformierer trans = new ProjTransformierer();
                    Oklabi_NET.Enumerator iter = bestand.GibEnumerator();
                    // Walks all objects of the data set; only objects of type
                    // "allgemeines_Punktobjekt" with a non-empty "Punktgeometrie" produce a line.
                    while (!iter.IstBeendet())
                    {
                        Oklabi_NET.Fachobjekt o = iter.GibObjekt<Oklabi_NET.Fachobjekt>();
                        if (o.GibObjektartname() == "allgemeines_Punktobjekt")
                        {
                            Oklabi_NET.AnyType a = o.Gib("Punktgeometrie");
                            if (!a.IstUnbelegt())
                            {
                                Oklabi_NET.GeoPunkt p = (Oklabi_NET.GeoPunkt)a.Gib<Oklabi_NET.Geometrie>();
                                // Two fresh coordinates are built from the same point, because
                                // Transformiere changes the given coordinate, and each one takes
                                // the same two steps to the same target.
                                Oklabi_NET.Koordinate k1 = Oklabi_NET.Koordinate.Erzeuge(p.X(), p.Y(), p.Z(), p.GibKoordRefSys(), p.GibHoehensystem());
                                trans.Transformiere(k1, Oklabi_NET.eKoordRefSys.Pulkovo_1942_83__3_degree_Gauss_Kruger_zone_4, false);
                                // The last argument is the only difference between the two paths:
                                // true here for the grid column, false for k2.
                                trans.Transformiere(k1, Oklabi_NET.eKoordRefSys.ETRS89_UTM_zone_32N, true);

                                Oklabi_NET.Koordinate k2 = Oklabi_NET.Koordinate.Erzeuge(p.X(), p.Y(), p.Z(), p.GibKoordRefSys(), p.GibHoehensystem());
                                trans.Transformiere(k2, Oklabi_NET.eKoordRefSys.Pulkovo_1942_83__3_degree_Gauss_Kruger_zone_4, false);
                                trans.Transformiere(k2, Oklabi_NET.eKoordRefSys.ETRS89_UTM_zone_32N, false);

                                double dx = k1.X() - k2.X();
                                double dy = k1.Y() - k2.Y();
                                // Horizontal distance between the two results, e.g. dx = 0.3 and
                                // dy = 0.4 give 0.5.
                                double abstand = Math.Sqrt(dx * dx + dy * dy);

                                // Coordinates are printed with three decimals, differences and
                                // distance with six.
                                txt = String.Format("{0,12:F3} {1,12:F3} {2,12:F3} {3,12:F3} {4,12:F3} {5,12:F3} {6,12:F6} {7,12:F6} {8,12:F6}",
                                    p.X(), p.Y(), k1.X(), k1.Y(), k2.X(), k2.Y(), dx, dy, abstand);
                                writer.Write(txt); writer.WriteLine();
                            }
                        }
                        iter.Weiter();
                    }
                }
                catch (Exception a)
                {
                    // Oklabi exceptions provide their own message text; any other exception uses
                    // Message. The error ends the whole test and keeps the lines written so far.
                    string meldung = (NavigatorObjekt.PrüfeTyp(a, typeof(Oklabi_NET.Ausnahme)) ? (a as Oklabi_NET.Ausnahme).GibMeldungstext() : a.Message);
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(
                        "Fehler beim Test einer Gitterdatei, Meldung lautet:\n" + meldung,
                        "Fehler",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        DialogResult.No
                    );

                }
                finally
                {
                    // The header is written before the try, and the file is closed here whether
                    // the loop finished or failed.
                    writer.Close();
                }
            }

            return ergebnis;
        }

        /// <summary>
        /// Optionale Freigabe von Resourcen
        /// </summary>
        /// <param name="disposing">true, wenn auch verwaltete Resourcen freigegeben werden sollen</param>
        protected override void Dispose(bool disposing)
        {
            // Managed parts are released only on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Von WinForms-Code-Generator benötigte Methode - den Inhalt 
        /// dieser Methode nicht mit dem Code-Editor ändern
        /// </summary>
        private void InitializeComponent()
        {
            this.panelOben = new System.Windows.Forms.Panel();
            this.listViewGrid = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.panelLinks = new System.Windows.Forms.Panel();
            this.comboBoxExisting = new System.Windows.Forms.ComboBox();
            this.comboBoxZiel = new System.Windows.Forms.ComboBox();
            this.comboBoxQuelle = new System.Windows.Forms.ComboBox();
            this.labelExisting = new System.Windows.Forms.Label();
            this.labelZiel = new System.Windows.Forms.Label();
            this.labelQuelle = new System.Windows.Forms.Label();
            this.panelUnten = new System.Windows.Forms.Panel();
            this.buttonEntfernen = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonSchließen = new System.Windows.Forms.Button();
            this.buttonWahl = new System.Windows.Forms.Button();
            this.panelOben.SuspendLayout();
            this.panelLinks.SuspendLayout();
            this.panelUnten.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOben
            // 
            this.panelOben.Controls.Add(this.listViewGrid);
            this.panelOben.Controls.Add(this.panelLinks);
            this.panelOben.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOben.Location = new System.Drawing.Point(0, 0);
            this.panelOben.Name = "panelOben";
            this.panelOben.Size = new System.Drawing.Size(584, 182);
            this.panelOben.TabIndex = 0;
            // 
            // listViewGrid
            // 
            this.listViewGrid.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewGrid.FullRowSelect = true;
            this.listViewGrid.GridLines = true;
            this.listViewGrid.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewGrid.Location = new System.Drawing.Point(184, 0);
            this.listViewGrid.MultiSelect = false;
            this.listViewGrid.Name = "listViewGrid";
            this.listViewGrid.Size = new System.Drawing.Size(400, 182);
            this.listViewGrid.TabIndex = 3;
            this.listViewGrid.UseCompatibleStateImageBehavior = false;
            this.listViewGrid.View = System.Windows.Forms.View.Details;
            this.listViewGrid.SelectedIndexChanged += new System.EventHandler(this.listViewGrid_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Gitterdatei";
            this.columnHeader1.Width = 380;
            // 
            // panelLinks
            // 
            this.panelLinks.Controls.Add(this.comboBoxExisting);
            this.panelLinks.Controls.Add(this.comboBoxZiel);
            this.panelLinks.Controls.Add(this.comboBoxQuelle);
            this.panelLinks.Controls.Add(this.labelExisting);
            this.panelLinks.Controls.Add(this.labelZiel);
            this.panelLinks.Controls.Add(this.labelQuelle);
            this.panelLinks.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLinks.Location = new System.Drawing.Point(0, 0);
            this.panelLinks.Name = "panelLinks";
            this.panelLinks.Size = new System.Drawing.Size(184, 182);
            this.panelLinks.TabIndex = 2;
            // 
            // comboBoxExisting
            // 
            this.comboBoxExisting.DropDownWidth = 400;
            this.comboBoxExisting.FormattingEnabled = true;
            this.comboBoxExisting.Location = new System.Drawing.Point(12, 99);
            this.comboBoxExisting.Name = "comboBoxExisting";
            this.comboBoxExisting.Size = new System.Drawing.Size(163, 21);
            this.comboBoxExisting.TabIndex = 9;
            this.comboBoxExisting.SelectedIndexChanged += new System.EventHandler(this.comboBoxExisting_SelectedIndexChanged);
            // 
            // comboBoxZiel
            // 
            this.comboBoxZiel.DropDownWidth = 250;
            this.comboBoxZiel.FormattingEnabled = true;
            this.comboBoxZiel.Location = new System.Drawing.Point(12, 59);
            this.comboBoxZiel.Name = "comboBoxZiel";
            this.comboBoxZiel.Size = new System.Drawing.Size(163, 21);
            this.comboBoxZiel.TabIndex = 8;
            this.comboBoxZiel.SelectedIndexChanged += new System.EventHandler(this.comboBoxZiel_SelectedIndexChanged);
            // 
            // comboBoxQuelle
            // 
            this.comboBoxQuelle.DropDownWidth = 250;
            this.comboBoxQuelle.FormattingEnabled = true;
            this.comboBoxQuelle.Location = new System.Drawing.Point(12, 21);
            this.comboBoxQuelle.Name = "comboBoxQuelle";
            this.comboBoxQuelle.Size = new System.Drawing.Size(163, 21);
            this.comboBoxQuelle.TabIndex = 7;
            this.comboBoxQuelle.SelectedIndexChanged += new System.EventHandler(this.comboBoxQuelle_SelectedIndexChanged);
            // 
            // labelExisting
            // 
            this.labelExisting.AutoSize = true;
            this.labelExisting.Location = new System.Drawing.Point(12, 83);
            this.labelExisting.Name = "labelExisting";
            this.labelExisting.Size = new System.Drawing.Size(140, 13);
            this.labelExisting.TabIndex = 5;
            this.labelExisting.Text = "Bekannte Festlegungen";
            // 
            // labelZiel
            // 
            this.labelZiel.AutoSize = true;
            this.labelZiel.Location = new System.Drawing.Point(11, 43);
            this.labelZiel.Name = "labelZiel";
            this.labelZiel.Size = new System.Drawing.Size(142, 13);
            this.labelZiel.TabIndex = 2;
            this.labelZiel.Text = "Koordinatensystem Ziel";
            // 
            // labelQuelle
            // 
            this.labelQuelle.AutoSize = true;
            this.labelQuelle.Location = new System.Drawing.Point(11, 5);
            this.labelQuelle.Name = "labelQuelle";
            this.labelQuelle.Size = new System.Drawing.Size(157, 13);
            this.labelQuelle.TabIndex = 1;
            this.labelQuelle.Text = "Koordinatensystem Quelle";
            // 
            // panelUnten
            // 
            this.panelUnten.Controls.Add(this.buttonEntfernen);
            this.panelUnten.Controls.Add(this.buttonCancel);
            this.panelUnten.Controls.Add(this.buttonDown);
            this.panelUnten.Controls.Add(this.buttonUp);
            this.panelUnten.Controls.Add(this.buttonSchließen);
            this.panelUnten.Controls.Add(this.buttonWahl);
            this.panelUnten.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelUnten.Location = new System.Drawing.Point(0, 135);
            this.panelUnten.Name = "panelUnten";
            this.panelUnten.Size = new System.Drawing.Size(584, 47);
            this.panelUnten.TabIndex = 1;
            // 
            // buttonEntfernen
            // 
            this.buttonEntfernen.Enabled = false;
            this.buttonEntfernen.Location = new System.Drawing.Point(180, 12);
            this.buttonEntfernen.Name = "buttonEntfernen";
            this.buttonEntfernen.Size = new System.Drawing.Size(110, 21);
            this.buttonEntfernen.TabIndex = 5;
            this.buttonEntfernen.Text = "Datei entfernen";
            this.buttonEntfernen.UseVisualStyleBackColor = true;
            this.buttonEntfernen.Click += new System.EventHandler(this.buttonEntfernen_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(370, 12);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 21);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonDown
            // 
            this.buttonDown.Enabled = false;
            this.buttonDown.Font = new System.Drawing.Font("Wingdings", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonDown.Location = new System.Drawing.Point(149, 12);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(31, 21);
            this.buttonDown.TabIndex = 3;
            this.buttonDown.Text = "â";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Enabled = false;
            this.buttonUp.Font = new System.Drawing.Font("Wingdings", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonUp.Location = new System.Drawing.Point(118, 12);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(31, 21);
            this.buttonUp.TabIndex = 2;
            this.buttonUp.Text = "á";
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // buttonSchließen
            // 
            this.buttonSchließen.Location = new System.Drawing.Point(290, 12);
            this.buttonSchließen.Name = "buttonSchließen";
            this.buttonSchließen.Size = new System.Drawing.Size(80, 21);
            this.buttonSchließen.TabIndex = 1;
            this.buttonSchließen.Text = "Schließen";
            this.buttonSchließen.UseVisualStyleBackColor = true;
            this.buttonSchließen.Click += new System.EventHandler(this.buttonSchließen_Click);
            // 
            // buttonWahl
            // 
            this.buttonWahl.Enabled = false;
            this.buttonWahl.Location = new System.Drawing.Point(8, 12);
            this.buttonWahl.Name = "buttonWahl";
            this.buttonWahl.Size = new System.Drawing.Size(110, 21);
            this.buttonWahl.TabIndex = 0;
            this.buttonWahl.Text = "Datei wählen...";
            this.buttonWahl.UseVisualStyleBackColor = true;
            this.buttonWahl.Click += new System.EventHandler(this.buttonWahl_Click);
            // 
            // Gitterdatei
            // 
            this.AcceptButton = this.buttonSchließen;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(584, 182);
            this.Controls.Add(this.panelUnten);
            this.Controls.Add(this.panelOben);
            this.MinimumSize = new System.Drawing.Size(600, 220);
            this.Name = "Gitterdatei";
            this.Text = "Gitterdatei auswählen";
            this.panelOben.ResumeLayout(false);
            this.panelLinks.ResumeLayout(false);
            this.panelLinks.PerformLayout();
            this.panelUnten.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
