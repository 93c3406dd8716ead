/*
 * Lets the user edit a data-object tree: add or remove domain meaning versions (FblVersion) in the
 * view profile, mark objects, build point and line objects from entered coordinates, link objects
 * through relation properties, and create an area object. The profile side keeps two things in
 * step: the ArrayList held by the ProfilEintrag of the tree section node, and the child nodes
 * shown under that section. Menu handlers pass their data through MenuItem.Tag: the popup methods
 * fill context menus with type names or marked objects, and the click handlers read those tags
 * back along with target data stored on the parent menu. Marked objects live in markiertItems,
 * which markiere_Click fills, meldeStatus reports and neueRelationPopup offers as link targets.
 * Every creation path ends by handing the new object to the tree through Öffne or FügeObjektHinzu.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Oklabi_NET;
using Version = Oklabi_NET.Version;

namespace OKSTRAWerkzeug
{
    public partial class Navigator : ExplorerDialog
    {
        #region public Eigenschaften und Methoden der Klasse

        #region  public static void fbv_Add(object sender, EventArgs e)
        /// <summary>
        /// Dient der Aufnahme einer Fachbedeutung in das akutelle Navigatorprofil
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        public static void fbv_Add(object sender, EventArgs e)
        {
            // Static handler, so it works on the navigator that GibNavigator returns rather than
            // on this; if there is none, nothing happens.
            var n = Navigator.GibNavigator;
            if (n == null)
            {
                return;
            }

            FblVersion fblv = null;
            // The clicked MenuItem must carry the FblVersion in its Tag; any other sender or tag
            // leaves fblv null and ends the call.
            if (sender is MenuItem && NavigatorObjekt.PrüfeTyp((sender as MenuItem).Tag, typeof(FblVersion)))
            {
                fblv = (FblVersion)(sender as MenuItem).Tag;
            }

            if (fblv == null)
            {
                return; // sollte eigentlich nicht passieren
            }

            // Suche nach dem Knoten der Fachbedeutungen
            TreeNode profil = null;
            // Only top-level nodes are scanned; the first one whose text equals the section
            // caption becomes the profile node, and the loop stops right after it.
            foreach (TreeNode node in n.explorerDialogBaum.Nodes)
            {
                if (node.Text == "Fachbedeutungen")
                {
                    profil = node;
                    var hauptversion = fblv.GibHauptversion();
                    var unterversion = fblv.GibUnterversion();
                    var bundesland = fblv.GibBundesland();
                    // Duplicates are found by value, not by reference: a version counts as present
                    // when main version, sub version and Bundesland all match an existing child
                    // entry, and in that case the method returns before anything is changed.
                    foreach (TreeNode fbvNode in node.Nodes)
                    {
                        if (NavigatorObjekt.PrüfeTyp(fbvNode.Tag, typeof(ProfilEintrag)))
                        {
                            var pe = (ProfilEintrag)fbvNode.Tag;
                            if (NavigatorObjekt.PrüfeTyp(pe.Eintrag, typeof(FblVersion)))
                            {
                                var fblv2 = (FblVersion)pe.Eintrag;
                                // Example: if the profile already shows main version 2, sub
                                // version 1 with the same Bundesland, adding another FblVersion
                                // object with those three values does nothing.
                                if (fblv2.GibHauptversion() == hauptversion && fblv2.GibUnterversion() == unterversion && fblv2.GibBundesland() == bundesland)
                                { // FblVersion schon im Profil enthalten
                                    return;
                                }
                            }
                        }
                    }
                }

                // The break sits outside the text check, so it fires only once the section node
                // has been found and its children checked.
                if (profil != null)
                {
                    break;
                }
            }

            // Without a section node there is nowhere to store or show the version, so the profile
            // stays unchanged.
            if (profil == null)
            {
                return; // wird sich kaum ergeben
            }

            // Berücksichtigen auch im Profil abspeichern
            n.profilGeändert = true;
            // The change flag is set at this point even if the list update below is skipped
            // because the section tag is not a FblVersion list. Only a ProfilEintrag of kind
            // FblVersion that wraps an ArrayList is treated as the stored list of versions.
            if (NavigatorObjekt.PrüfeTyp(profil.Tag, typeof(ProfilEintrag)))
            {
                var pe = (ProfilEintrag)profil.Tag;
                if (NavigatorObjekt.PrüfeTyp(pe.Eintrag, typeof(ArrayList)))
                {
                    if (pe.Typ == EintragArt.FblVersion)
                    {
                        var liste = (ArrayList)pe.Eintrag;
                        // Suche nach vorhandenem Eintrag
                        var hauptversion = fblv.GibHauptversion();
                        var unterversion = fblv.GibUnterversion();
                        var bundesland = fblv.GibBundesland();
                        // The list is checked a second time on its own, because it can hold
                        // versions that have no tree node when bShowSrsFbvNodes is off; appending
                        // only when no match exists keeps the list free of value duplicates.
                        var newEntry = true;
                        var oListEnum = liste.GetEnumerator();
                        while (oListEnum.MoveNext())
                        {
                            var fblv2 = (FblVersion)oListEnum.Current;
                            if (fblv2.GibHauptversion() == hauptversion && fblv2.GibUnterversion() == unterversion && fblv2.GibBundesland() == bundesland)
                            {
                                newEntry = false;
                                break;
                            }
                        }

                        if (newEntry)
                        {
                            liste.Add(fblv);
                        }
                    }
                }
            }

            // A tree node is added only when version nodes are shown; its Tag wraps the version in
            // a ProfilEintrag of kind FblVersion so that fbv_Remove and the selection handlers can
            // find it again.
            if (n.bShowSrsFbvNodes)
            {
                // Knoten im Baum erzeugen
                var fblvNode = new TreeNode(fblv.GibText())
                {
                    Tag = new ProfilEintrag(fblv, EintragArt.FblVersion)
                };
                profil.Nodes.Add(fblvNode);
            }

            // ggf. Bildanzeige im Register und im Baum anpassen
            n.FrischeRegisterAuf(profil);
        }
        #endregion

        #region private void fbv_Remove(object sender, EventArgs e)
        /// <summary>
        /// Dient der Löschung einer Fachbedeutungen im den Navigator, bzw. in das akutelle Navigatorprofil
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void fbv_Remove(object sender, EventArgs e)
        {
            if (!NavigatorObjekt.PrüfeTyp(sender, typeof(MenuItem)))
            {
                return;
            }

            // profile_node starts as the selected node and is moved to its parent only in the tree
            // case below, so in the register case the selected tree node itself must be the
            // section node whose Tag holds the list.
            var baum_selectedNode = this.explorerDialogBaum.SelectedNode;
            var profile_node = baum_selectedNode;

            FblVersion fblv;
            // Liste aller selected Einträge im FBV Baum suchen
            var removeList = new ArrayList();
            // leaveBlock records that the removal came from the tree, which decides at the end
            // whether one node is taken out of the tree or the register is refreshed.
            var leaveBlock = false;
            // With the tree focused, only the selected node is considered, and at most one version
            // is collected; otherwise every selected register item that wraps a FblVersion is
            // collected.
            if (this.explorerDialogBaum.Focused)
            {
                if (NavigatorObjekt.PrüfeTyp(baum_selectedNode.Tag, typeof(ProfilEintrag)))
                {
                    var pe = (ProfilEintrag)baum_selectedNode.Tag;
                    if (pe.Typ == EintragArt.FblVersion)
                    {
                        if (NavigatorObjekt.PrüfeTyp(pe.Eintrag, typeof(FblVersion)))
                        {
                            fblv = (FblVersion)pe.Eintrag;
                            removeList.Add(fblv);
                        }
                    }
                }

                // The selected version node sits under the section node, so its parent is where
                // the stored list lives.
                profile_node = baum_selectedNode.Parent;
                leaveBlock = true;
            }
            else
            {
                foreach (ListViewItem item in this.explorerDialogRegister.SelectedItems)
                {
                    if (NavigatorObjekt.PrüfeTyp(item.Tag, typeof(ProfilEintrag)))
                    {
                        var pe = (ProfilEintrag)item.Tag;
                        if (pe.Typ == EintragArt.FblVersion)
                        {
                            if (NavigatorObjekt.PrüfeTyp(pe.Eintrag, typeof(FblVersion)))
                            {
                                fblv = (FblVersion)pe.Eintrag;
                                removeList.Add(fblv);
                            }
                        }
                    }
                }
            }

            // Each collected version is matched by main version, sub version and Bundesland
            // against the stored list, so every value-equal entry is removed, not just the same
            // object.
            var oRemEnum = removeList.GetEnumerator();
            while (oRemEnum.MoveNext())
            { // geht durch alle markierten FBVs
                fblv = (FblVersion)oRemEnum.Current;

                // ggf. den Eintrag im Profilbaum löschen
                var hauptversion = fblv.GibHauptversion();
                var unterversion = fblv.GibUnterversion();
                var bundesland = fblv.GibBundesland();
                // Matches are first gathered into namen_remove and deleted in a second loop,
                // because changing an ArrayList while its enumerator is running makes the next
                // MoveNext throw an InvalidOperationException.
                var namen_remove = new ArrayList();
                // If the parent tag is not the FblVersion list, the loop collects nothing and the
                // stored profile is left as it was.
                if (NavigatorObjekt.PrüfeTyp(profile_node.Tag, typeof(ProfilEintrag)))
                {
                    var pe = (ProfilEintrag)profile_node.Tag;

                    // FblVersion im Profilbaum suchen
                    if (NavigatorObjekt.PrüfeTyp(pe.Eintrag, typeof(ArrayList)) && pe.Typ == EintragArt.FblVersion)
                    {
                        var liste = pe.Eintrag as ArrayList;
                        var oListEnum = liste.GetEnumerator();
                        while (oListEnum.MoveNext())
                        {
                            var fblv2 = (FblVersion)oListEnum.Current;
                            if (fblv2.GibHauptversion() == hauptversion && fblv2.GibUnterversion() == unterversion && fblv2.GibBundesland() == bundesland)
                            {
                                namen_remove.Add(fblv2);
                            }
                        }

                        oListEnum = namen_remove.GetEnumerator();
                        while (oListEnum.MoveNext())
                        {
                            var o = oListEnum.Current; // wird dann entfernt aus der Liste
                            liste.Remove(o); // Enumerator kapiert Löschung nicht
                        }
                    }
                }
            }

            // The profile is flagged as changed even when no list entry matched.
            this.profilGeändert = true;

            // ggf. den Eintrag im Navigatorbaum löschen 
            if (leaveBlock)
            {
                // The selection is moved to the section node before its child is removed, so the
                // tree does not pick its own replacement selection for the removed node.
                this.explorerDialogBaum.SelectedNode = profile_node;
                profile_node.Nodes.Remove(baum_selectedNode);
            }
            else
            { // ggf. Bildanzeige und Eintragsinhalte im Register und im Baum anpassen
                this.FrischeRegisterAuf(profile_node);
            }
        }
        #endregion

        #region private void meldeStatus()
        /// <summary>
        /// Zeige den Text für die Statusleiste auf
        /// </summary>
        private void meldeStatus()
        {
            // With nothing marked, the status field shows the text returned by
            // GibOKLABIReleaseVersionURL instead of a count.
            if (this.markiertItems == null || this.markiertItems.Count == 0)
            {
                this.ZeigeStatustext2(Umgebung.GibOKLABIReleaseVersionURL());
                return;
            }

            // Singular and plural texts differ; for example three marked objects give "3
            // Fachobjekte markiert...".
            if (this.markiertItems.Count == 1)
            {
                this.ZeigeStatustext2("1 Fachobjekt markiert...");
                return;
            }

            // mehr als ein Item markiert
            this.ZeigeStatustext2(this.markiertItems.Count + " Fachobjekte markiert...");
        }
        #endregion

        #region private void markiere_Click(object sender, EventArgs e)
        /// <summary>
        /// Markieren oder löschen Item als "zu löschen" im Kontextmenü
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void markiere_Click(object sender, EventArgs e)
        {
            // targetObject and targetNode are the object and tree node the context menu was opened
            // for; with no target, only the status text is refreshed.
            if (this.targetObject != null)
            {
                // The action is chosen by the prefix of the menu item text: "Markiere" marks,
                // "Entferne" unmarks, and any other text changes nothing.
                if (((MenuItem)sender).Text.StartsWith("Markiere"))
                {
                    if (this.markiertItems == null)
                    {
                        this.markiertItems = new Hashtable();
                    }

                    // markiertItems maps each marked object to its tree node and is created lazily
                    // on first use. Hashtable.Add throws ArgumentException for a key that is
                    // already present, so this branch expects an object that is not marked yet.
                    this.markiertItems.Add(this.targetObject, this.targetNode);
                    if (this.targetNode != null)
                    {
                        this.targetNode.BackColor = Color.LightBlue;
                    }
                }
                else if (((MenuItem)sender).Text.StartsWith("Entferne"))
                {
                    // Removing checks the key first, so unmarking an object that was never marked
                    // leaves the table as it is and only resets the node colour.
                    if (this.markiertItems != null && this.markiertItems.ContainsKey(this.targetObject))
                    {
                        this.markiertItems.Remove(this.targetObject);
                    }

                    if (this.targetNode != null)
                    {
                        this.targetNode.BackColor = SystemColors.Window;
                    }
                }
            }

            // The status text is refreshed after every click so that the shown count matches
            // markiertItems.
            this.meldeStatus();
        }
        #endregion

        #region private void NavigatorBaumAfterSelect (object sender, TreeViewEventArgs e)
        /// <summary>
        /// Nachbesonderbarkeiten für die Selektion des Baumeintrages im Navigator
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void NavigatorBaumAfterSelect(object sender, TreeViewEventArgs e)
        {
            // The base selection handling runs first; the code below only adds lazy expansion for
            // nodes whose content has not been built yet.
            this.ExplorerDialogBaumAfterSelect(sender, e);
            var n = this.explorerDialogBaum.SelectedNode;
            var o = n.Tag;
            // A profile entry is unwrapped so that the type checks apply to the wrapped value, not
            // to the wrapper.
            if (NavigatorObjekt.PrüfeTyp(o, typeof(ProfilEintrag)))
            {
                o = (o as ProfilEintrag).Eintrag;
            }

            // nur auf Objekttypen prüfen
            if (NavigatorObjekt.PrüfeTyp(o, typeof(Fachobjekt)) || NavigatorObjekt.PrüfeTyp(o, typeof(Oklabi_NET.Eigenschaft)) || NavigatorObjekt.PrüfeTyp(o, typeof(SortedList)) || NavigatorObjekt.PrüfeTyp(o, typeof(Objektart)) || NavigatorObjekt.PrüfeTyp(o, typeof(Koordinate)) || NavigatorObjekt.PrüfeTyp(o, typeof(string)) || NavigatorObjekt.PrüfeTyp(o, typeof(ArrayList)) || NavigatorObjekt.PrüfeTyp(o, typeof(FblVersion)) || NavigatorObjekt.PrüfeTyp(o, typeof(Oklabi_NET.eKoordRefSys)) || NavigatorObjekt.PrüfeTyp(o, typeof(Profil)) || NavigatorObjekt.PrüfeTyp(o, typeof(TreeNode)))
            {
                // Selections whose value has one of the listed types end here, so only values that
                // are expected to be IEnumerator go on to be expanded.
                return;
            }

            // bisher nicht durchgeführte Aktionen nachholen
            try
            {
                // A value that is not an IEnumerator makes this cast throw InvalidCastException,
                // which the catch below absorbs, so the selection stays as the base handler left
                // it.
                var enu = (IEnumerator)o;
                // Recursive display follows the tool setting ZeigeRekursive and defaults to true
                // when no tool is attached.
                var recursive = this.tool != null ? this.tool.ZeigeRekursive : true;
                if (n.Parent != null)
                {
                    // For a child node the enumerator fills in its subnodes; when EnumeriereKnoten
                    // returns true, the base handler runs again so that the register shows the new
                    // children.
                    if (this.EnumeriereKnoten(enu, n, 0, recursive, true, false, true))
                    {
                        this.ExplorerDialogBaumAfterSelect(sender, e);
                    }
                }
                else
                {
                    // A root node is built through InitialisiereDarstellung, which returns the
                    // node to show; the register is refreshed only when that node is not null.
                    n = this.InitialisiereDarstellung(null, n, enu);
                    if (n != null)
                    {
                        this.FrischeRegisterAuf(n);
                    }
                }
            }
            catch (InvalidCastException ice)
            {
                // The exception message is read into a local and the exception is otherwise
                // dropped, so a value that cannot be expanded is simply left unexpanded.
                var meldung = ice.Message;
            }
        }
        #endregion

        #region private void NavigatorRegisterSelectedIndexChanged(object sender, System.EventArgs e)
        /// <summary>
        /// Nachbesonderbarkeiten für die Selektion des Registereintrages im Navigator
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void NavigatorRegisterSelectedIndexChanged(object sender, EventArgs e)
        {
            // The tree selection decides both the colour passed to EnumeriereItem and, together
            // with the register item, whether the items count as belonging to the main object.
            var node = this.explorerDialogBaum.SelectedNode;

            var mainSelected = false;
            if (node != null)
            {
                // mainSelected becomes true when the selected node's parent passes
                // TesteAufObjektart; root nodes have no parent and are skipped.
                if (node.Parent != null)
                {
                    if (this.TesteAufObjektart(node.Parent))
                    {
                        mainSelected = true;
                    }
                }
            }

            // Only the first selected item is looked at, both for a single and for a multiple
            // selection; with nothing selected nothing happens.
            var anzahl = this.explorerDialogRegister.SelectedItems.Count;
            if (anzahl == 1)
            {
                var o = this.explorerDialogRegister.SelectedItems[0].Tag;
                // Register items that wrap a ProfilEintrag always count as main entries, whatever
                // the tree state.
                if (NavigatorObjekt.PrüfeTyp(o, typeof(ProfilEintrag)))
                {
                    o = (o as ProfilEintrag).Eintrag;
                    mainSelected = true;
                }

                // For a single selection, StatusListe and Profil values are skipped as well; the
                // multiple-selection branch below does not skip these two types.
                if (NavigatorObjekt.PrüfeTyp(o, typeof(Fachobjekt)) || NavigatorObjekt.PrüfeTyp(o, typeof(Oklabi_NET.Eigenschaft)) || NavigatorObjekt.PrüfeTyp(o, typeof(StatusListe)) || NavigatorObjekt.PrüfeTyp(o, typeof(FblVersion)) || NavigatorObjekt.PrüfeTyp(o, typeof(Oklabi_NET.eKoordRefSys)) || NavigatorObjekt.PrüfeTyp(o, typeof(Profil)))
                {
                    return;
                }

                // bisher nicht durchgeführte Aktionen nachholen
                try
                {
                    // The enumerator adds its entries to the register's item collection; a value
                    // that is not an IEnumerator ends in the catch and adds nothing.
                    var enu = (IEnumerator)o;
                    this.EnumeriereItem(node.ForeColor, enu, this.explorerDialogRegister.Items, true, true, false, mainSelected);
                }
                catch (InvalidCastException ice)
                {
                    var meldung = ice.Message;
                }
            }
            else if (anzahl > 1)
            {
                // The multiple-selection path runs the same expansion as the single path, only
                // with the shorter list of skipped types.
                var o = this.explorerDialogRegister.SelectedItems[0].Tag;
                if (NavigatorObjekt.PrüfeTyp(o, typeof(ProfilEintrag)))
                {
                    o = (o as ProfilEintrag).Eintrag;
                    mainSelected = true;
                }

                // StatusListe and Profil values pass this check, so they are treated as
                // enumerators here and end in the catch if the cast fails.
                if (NavigatorObjekt.PrüfeTyp(o, typeof(Fachobjekt)) || NavigatorObjekt.PrüfeTyp(o, typeof(Oklabi_NET.Eigenschaft)) || NavigatorObjekt.PrüfeTyp(o, typeof(FblVersion)) || NavigatorObjekt.PrüfeTyp(o, typeof(Oklabi_NET.eKoordRefSys)))
                {
                    return;
                }

                // bisher nicht durchgeführte Aktionen nachholen
                try
                {
                    var enu = (IEnumerator)o;
                    this.EnumeriereItem(node.ForeColor, enu, this.explorerDialogRegister.Items, true, true, false, mainSelected);
                }
                catch (InvalidCastException ice)
                {
                    var meldung = ice.Message;
                }
            }
        }
        #endregion

        #region private Datenbestand GibDatenbestand()
        /// <summary>
        /// Gibt das aktuelle Navigatorprofils zurück 
        /// </summary>
        /// <returns>das Navigatorprofil</returns>
        private Datenbestand GibDatenbestand()
        {
            // The data set is resolved in a fixed order: from the object at the first tree root,
            // then from the tool, then from the standard set of the version, and null when none of
            // these exists.
            if (this.explorerDialogBaum.Nodes.Count > 0)
            {
                // This branch requires the first root node's Tag to be a Fachobjekt; any other tag
                // makes the cast throw InvalidCastException.
                return ((Fachobjekt)this.explorerDialogBaum.Nodes[0].Tag).GibDatenbestand();
            }

            // an sonsten benutzen wir einen Standartbestand
            if (this.tool != null && this.tool.Bestand != null)
            {
                // Used only while the tree is empty; a tool without Bestand falls through to the
                // version's standard data set.
                return this.tool.Bestand;
            }

            // wenn es noch nicht mal das gibt nehmen wir und ein allgemeinen Standardbestand
            if (this.version != null)
            {
                // GibStandardbestand is reached only when the tree is empty and the tool supplies
                // no data set.
                return Datenbestand.GibStandardbestand(this.version);
            }

            // A null result makes ErzeugePunkt skip object creation after the coordinate dialog
            // has been shown.
            return null;
        }
        #endregion

        #region private void NeuerPunkt(object sender, EventArgs e)
        /// <summary>
        /// Erstellt ein neues Fachobjekt mit bestimmbaren Geometrie vom Objektarttyp Punktobjekt_Modell
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void NeuerPunkt(object sender, EventArgs e)
        {
            try
            {
                // Other senders are ignored; the menu built in neuerPunktPopup sets each item's
                // Tag to the name of a point object type.
                if (sender is MenuItem)
                {
                    // The Tag must be a string here; any other tag makes the cast throw, and the
                    // catch reports it as a point creation error.
                    var objektArt = (string)(sender as MenuItem).Tag;

                    var datenbestand = this.GibDatenbestand();

                    this.ErzeugePunkt(objektArt, datenbestand, null);
                }
            }
            catch (Exception ex)
            {
                // Library exceptions of type Ausnahme supply their own message text through
                // GibMeldungstext; all other exceptions show their Message.
                var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                Fehlermeldung.Warnung("Fehler bei Erzeugung eine neuen Punktes:\n" + meldung);
            }
        }
        #endregion

        #region private void ErzeugePunkt(string name, Datenbestand bestand, Fachobjekt fObj)
        /// <summary>
        /// Erstellt ein neues Fachobjekt mit bestimmbaren Geometrie vom Objektarttyp Punktobjekt_Modell
        /// </summary>
        /// <param name="name">Name des Punktobjekts</param>
        /// <param name="bestand">Der Datenbestand aus dem der Punkt stammt</param>
        /// <param name="fObj">Wenn null wird ein neues Fachobjekt erstellt, sonst wird die Geometrie diesem zugewiesen</param>
        private void ErzeugePunkt(string name, Datenbestand bestand, Fachobjekt fObj)
        {
            // The second constructor argument is false for a single position; NeueLinie passes
            // true and reads a coordinate sequence instead.
            var ke = new KoordinatenEingabe(name, false);
            _ = ke.ShowDialog(this);
            // The dialog result is discarded; whether anything is created depends only on
            // Validiere and on a data set being available.
            if (bestand != null && ke.Validiere())
            {
                var k = ke.Lage;
                var version = bestand.GibVersion();
                // The type is looked up by name in the data set's version; an unknown name returns
                // null and nothing is created.
                var objektart = Oklabi_NET.Objektart.Gib(name, version);
                if (objektart != null)
                {
                    try
                    {
                        // neues Fachobjekt erzeugen
                        var fNeu = fObj == null ? bestand.FuegeHinzu(objektart) : fObj;

                        // With fObj given, as from NeueRelation, the geometry is attached to that
                        // existing object and no new object is created. Without a valid position
                        // the object is still created, but without geometry.
                        if (k != null)
                        {
                            // Geometrieobjekt für dieses Fachobjekt Erzeugen
                            var geom = bestand.FuegeHinzu(Oklabi_NET.Objektart.Gib("Punkt", version));
                            // The geometry is a chain of three objects: the domain object refers
                            // to a Punkt through dargestellt_von_Punkt, the Punkt refers to a
                            // direct_position through hat_Lage, and that position holds the
                            // coordinate values.
                            fNeu.Setze("dargestellt_von_Punkt", AnyType.Erzeuge(geom));
                            // die Punktgeometrie selbst erzeugen
                            var pos = bestand.FuegeHinzu(Oklabi_NET.Objektart.Gib("direct_position", version));
                            // The coordinate list is built from a double with the second argument
                            // true, then filled by index: X at 0 and Y at 1. Example: a position
                            // of X 10.5 and Y 20.25 stores 10.5 at index 0 and 20.25 at index 1.
                            AnyType eKoordinate = AnyType.Erzeuge(0d, true);
                            eKoordinate.FuegeHinzuBei(k.X(), 0);
                            eKoordinate.FuegeHinzuBei(k.Y(), 1);
                            pos.Setze("Koordinate", eKoordinate);
                            // hat_Lage is set last, so the Punkt only refers to a position whose
                            // coordinate has already been written.
                            geom.Setze("hat_Lage", AnyType.Erzeuge(pos));
                        }

                        // in den Navigatorbaum der Ausgabe übernehemen
                        this.Öffne(true, fNeu);
                    }
                    catch (Exception ex)
                    {
                        // Errors while the objects are built are reported here; objects added to
                        // the data set before the error are not removed.
                        var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                        Fehlermeldung.Warnung("Fehler bei Erzeugung eine neuen Punktes:\n" + meldung);
                    }
                }
            }
        }
        #endregion

        #region private void NeueLinie(object sender, EventArgs e)
        /// <summary>
        /// Erstellt ein neues Fachobjekt mit Linienhafte Geometrie vom Objektarttyp Linienobjekt_Modell
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void NeueLinie(object sender, EventArgs e)
        {
            try
            {
                // Other senders are ignored; neueLiniePopup sets each item's Tag to the name of a
                // line object type.
                if (!(sender is MenuItem))
                {
                    return;
                }

                // The Tag is cast to a string; a tag of another type throws and is reported by the
                // outer catch.
                var objektArt = (string)(sender as MenuItem).Tag;
                var bestand = this.GibDatenbestand();

                // true asks the dialog for a sequence of positions, read below through Verlauf.
                var ke = new KoordinatenEingabe(objektArt, true);
                ke.ShowDialog(this);

                // No data set or an entry that fails Validiere ends the call without creating
                // anything.
                if (bestand != null && ke.Validiere())
                {
                    var v = ke.Verlauf;
                    var version = bestand.GibVersion();
                    var objektart = Oklabi_NET.Objektart.Gib(objektArt, version);
                    if (objektart != null)
                    {
                        try
                        {
                            // neues Fachobjekt erzeugen
                            var fNeu = bestand.FuegeHinzu(objektart);

                            // alte Koordinate
                            var x0 = 0.0;
                            // x0 and y0 always hold the previous position, so each new position
                            // closes one segment that starts where the last segment ended.
                            var y0 = 0.0;
                            // first is true only for the first position, which opens the line and
                            // produces no segment by itself.
                            var first = true;
                            AnyType linienelemente = null;
                            // Verlauf is walked in order, so segments follow the order in which
                            // the positions were entered.
                            var enu = v.GetEnumerator();
                            while (enu.MoveNext())
                            {
                                var k1 = (Koordinate)enu.Current;
                                if (first)
                                {
                                    x0 = k1.X();
                                    y0 = k1.Y();
                                    first = false;
                                }
                                else
                                {
                                    // Linie
                                    var x1 = k1.X();
                                    var y1 = k1.Y();
                                    // Example: positions A(0,0), B(3,4), C(6,4) give two straight
                                    // elements, A to B and B to C; n positions always give n-1
                                    // elements.
                                    var linienelement = this.ErzeugeGeradesLinienelement(bestand, x0, y0, x1, y1);

                                    // Moving the end point into x0 and y0 makes the next segment
                                    // start at this one's end, so the elements form a connected
                                    // line.
                                    x0 = x1;
                                    y0 = y1;

                                    // The first element creates a list-valued AnyType (second
                                    // argument true); later elements are appended to it.
                                    if (linienelemente == null)
                                    {
                                        linienelemente = AnyType.Erzeuge(linienelement, true);
                                    }
                                    else
                                    {
                                        linienelemente.FuegeHinzu(linienelement);
                                    }
                                }
                            }

                            // With fewer than two positions no element exists, and the object is
                            // opened without line geometry.
                            if (linienelemente != null)
                            {
                                // The elements are linked to a new Linie object through
                                // besteht_aus_Linienelementen, and that Linie is then linked to
                                // the domain object through dargestellt_von_Linie.
                                var linie = bestand.FuegeHinzu(Oklabi_NET.Objektart.Gib("Linie", version));
                                linie.Setze("besteht_aus_Linienelementen", linienelemente);
                                linienelemente.Vernichte(); // enfernt die Beziehungen aus dem Zwischenspeicher
                                linienelemente = AnyType.Erzeuge(linie);
                                // The variable is reused for a single reference to the Linie; the
                                // element list was already given to the Linie before Vernichte
                                // ran.
                                fNeu.Setze("dargestellt_von_Linie", linienelemente);
                            }

                            // in den Navigatorbaum der Ausgabe übernehemen
                            this.Öffne(true, fNeu);
                        }
                        catch (Exception ex)
                        {
                            // This inner catch covers object building; the outer catch covers the
                            // dialog and the type lookup and uses a different message.
                            var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                            Fehlermeldung.Warnung("Fehler bei Objekterzeugung:\n" + meldung);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from reading the menu tag, resolving the data set or showing the dialog
                // end here.
                var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                Fehlermeldung.Warnung("Fehler bei Erzeugung einer neuen Linie:\n" + meldung);
            }
        }
        #endregion

        #region private void NeueRelation(object sender, EventArgs e)
        /// <summary>
        /// Erstellt ein neue Relation zwischen einem vorhandenen Fachobjekt und einem neuen Fachobjekt
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void NeueRelation(object sender, EventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    // A string Tag names an object type to create and link; a Fachobjekt Tag is an
                    // existing marked object to link. Both kinds of item come from
                    // neueRelationPopup.
                    if (NavigatorObjekt.PrüfeTyp((sender as MenuItem).Tag, typeof(string)))
                    {
                        var objektName = (string)(sender as MenuItem).Tag;
                        // The type is looked up in the navigator's version, while the new object
                        // is added to the target object's own data set.
                        var objekt1 = Oklabi_NET.Objektart.Gib(objektName, this.version);
                        if (objekt1 != null)
                        {
                            // Tag d.h, das Elter-Item MenuItem enthält die Zieldaten
                            var jobData = (object[])(sender as MenuItem).Parent.Tag;
                            // The parent menu's Tag holds an object[]: index 0 is the object that
                            // receives the relation and index 1 is the Eigenschaft through which
                            // it links.
                            if (jobData != null)
                            {
                                var zuObj = (Fachobjekt)jobData[0];

                                var datenbestand = zuObj.GibDatenbestand();
                                // The new object goes into the same data set as the target object,
                                // so both ends of the relation share one data set.
                                var fNeu = datenbestand.FuegeHinzu(objekt1);

                                // das neue Fachobjekt anstelle des bestehenden Eintrages einsetzen
                                var eigenschaft = (Oklabi_NET.Eigenschaft)jobData[1];
                                var rObject = AnyType.Erzeuge(fNeu);
                                // The new object is added as a value of the relation property by
                                // the property's name.
                                zuObj.FuegeHinzu(eigenschaft.GibName(), rObject);

                                // The tree is updated only when the selected node shows the target
                                // object; otherwise only the register refresh below applies.
                                var selected = this.explorerDialogBaum.SelectedNode;
                                if (selected != null && Equals(selected.Tag, zuObj))
                                {
                                    foreach (TreeNode tn in selected.Nodes)
                                    {
                                        // The property's child node is found by comparing its text
                                        // with the first selected register item, so this path
                                        // needs at least one selected register item; with none,
                                        // SelectedItems[0] throws and the outer catch reports it.
                                        if (Equals(tn.Text, this.explorerDialogRegister.SelectedItems[0].Text))
                                        {
                                            // A property node with no children yet is built fully
                                            // through ErstelleNächsteEbene, which takes in the new
                                            // object as well; an expanded node gets just one new
                                            // subnode.
                                            if (tn.Nodes.Count == 0)
                                            {
                                                this.ErstelleNächsteEbene(0, tn);
                                            }
                                            else
                                            {
                                                // The fifth argument of ErzeugeUnterKnoten is true
                                                // when the type of the last existing subnode's Tag
                                                // does not implement IEnumerator, so the new node
                                                // follows the kind of its siblings.
                                                var oTypeFilter = new System.Reflection.TypeFilter(PluginFinder.InterfaceFilter);
                                                var alInterface = tn.LastNode.Tag.GetType().FindInterfaces(oTypeFilter, typeof(IEnumerator));
                                                this.ErzeugeUnterKnoten(tn, fNeu, GibKnotenId(fNeu), false, alInterface == null || alInterface.Length == 0, false);
                                            }

                                            break;
                                        }
                                    }
                                }

                                // ggf im Register anzeigen
                                this.FrischeRegisterAuf(selected);

                                // ggf. Punktgeometrie erzeugen
                                var alis = new ArrayList(1)
                                {
                                    Oklabi_NET.Objektart.Gib("Punktobjekt_Modell", this.version)
                                };
                                // If the new object matches the Punktobjekt_Modell filter, the
                                // coordinate dialog is shown at once and the point geometry is
                                // attached to it through ErzeugePunkt.
                                if (fNeu.HatTyp(Oklabi_NET.Objektartfilter.Erzeuge(alis)))
                                {
                                    this.ErzeugePunkt(objektName, datenbestand, fNeu);
                                }
                            }
                        }
                    }
                    else if (NavigatorObjekt.PrüfeTyp((sender as MenuItem).Tag, typeof(Fachobjekt)))
                    {
                        // Fachobjekt aus der Liste der markierten Objekte
                        var fNeu = (sender as MenuItem).Tag as Fachobjekt;

                        // Tag d.h, das Großelter-Item MenuItem enthält die Zieldaten
                        var jobData = (object[])((sender as MenuItem).Parent as MenuItem).Parent.Tag;

                        // For marked objects the target data sits two menu levels up, on the menu
                        // that holds the "Markierte Objekte..." submenu.
                        if (jobData != null)
                        {
                            var zuObj = (Fachobjekt)jobData[0];
                            var datenbestand = zuObj.GibDatenbestand();

                            // das neue Fachobjekt anstelle des bestehenden Eintrages einsetzen
                            var eigenschaft = (Oklabi_NET.Eigenschaft)jobData[1];
                            var rObject = AnyType.Erzeuge(fNeu);
                            // The existing marked object is linked by reference and no new object
                            // is created; because of that, no point geometry is offered on this
                            // path.
                            zuObj.FuegeHinzu(eigenschaft.GibName(), rObject);

                            var selected = this.explorerDialogBaum.SelectedNode;
                            if (selected != null && Equals(selected.Tag, zuObj))
                            {
                                foreach (TreeNode tn in selected.Nodes)
                                {
                                    if (Equals(tn.Text, this.explorerDialogRegister.SelectedItems[0].Text))
                                    {
                                        if (tn.Nodes.Count == 0)
                                        {
                                            this.ErstelleNächsteEbene(0, tn);
                                        }
                                        else
                                        {
                                            // prüfen auf Ordnungsbeziehung
                                            var addNode = true;
                                            // The node caption is taken from the object's
                                            // identifier through GibKnotenId, the same text used
                                            // for the marked-objects menu entries.
                                            var sId = GibKnotenId(fNeu);
                                            // For an unordered property, a subnode for an object
                                            // that is already shown is not added again; an ordered
                                            // property can list the same object more than once, so
                                            // a node is always added. The relation itself is added
                                            // to the model in either case.
                                            if (!eigenschaft.IstGeordnet())
                                            {
                                                foreach (var subnode in tn.Nodes)
                                                {
                                                    if (Equals(((TreeNode)subnode).Tag, fNeu))
                                                    {
                                                        addNode = false;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (addNode)
                                            {
                                                // The kind of node is chosen as in the branch above,
                                                // from whether the last subnode's Tag type
                                                // implements IEnumerator.
                                                var oTypeFilter = new System.Reflection.TypeFilter(PluginFinder.InterfaceFilter);
                                                var alInterface = tn.LastNode.Tag.GetType().FindInterfaces(oTypeFilter, typeof(IEnumerator));
                                                this.ErzeugeUnterKnoten(tn, fNeu, sId, false, alInterface == null || alInterface.Length == 0, false);
                                            }
                                        }

                                        break;
                                    }
                                }
                            }

                            // ggf im Register anzeigen
                            this.FrischeRegisterAuf(selected);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error in either branch, including failing casts of menu tags, is shown as a
                // warning and the menus stay as they are.
                var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                Fehlermeldung.Warnung("Fehler bei Erzeugung einer neuen Relation:\n" + meldung);
            }
        }
        #endregion

        #region private void GibAlleUnterobjektarten(string name, Version vsn, bool alle, ref SortedList res)
        /// <summary>
        /// Hilfsmethode um alle instanzierbaren Unterobjekte einzusammeln
        /// </summary>
        /// <param name="name">Name der Objektart</param>
        /// <param name="vsn">OKSTRA-Version</param>
        /// <param name="alle">Flag, ob alle Objektarten, auch nicht-instanziierbare</param>
        /// <param name="res">die entsprechende Liste der Objekte</param>
        private void GibAlleUnterobjektarten(string name, Version vsn, bool alle, ref SortedList res)
        {
            // The name must resolve in the given version, otherwise oa is null and the method
            // throws; only subtypes are collected, never the named type itself.
            var oa = Oklabi_NET.Objektart.Gib(name, vsn);
            var v = oa.GibUnterobjektarten();
            var oaEnu = v.GetEnumerator();
            while (oaEnu.MoveNext())
            {
                var a = (Oklabi_NET.Objektart)oaEnu.Current;
                var on = a.GibName();
                // Keys are lower-cased names, so the SortedList orders case-insensitively and a
                // type reached along several paths is processed once, which also keeps the
                // recursion from looping.
                if (!res.ContainsKey(on.ToLower()))
                {
                    // A type that cannot be instantiated is left out of the result unless alle is
                    // true, but the recursion still runs for it, so its instantiable subtypes are
                    // found.
                    if (alle || a.IstInstanzierbar())
                    {
                        res.Add(on.ToLower(), a);
                    }

                    // sortiert fügt SortedList ein
                    this.GibAlleUnterobjektarten(on, vsn, alle, ref res);
                }
            }
        }
        #endregion

        #region private void neuerPunktPopup(object sender, EventArgs e)
        /// <summary>
        /// Vorbereitung des Kontextmenünintags für einen neuen Punkt
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void neuerPunktPopup(object sender, EventArgs e)
        {
            try
            {
                // Without a version there are no types to offer, and the menu keeps its previous
                // items.
                if (this.version == null)
                {
                    return;
                }

                // einsammeln der Untertypen
                var sl = new SortedList();
                // Point menus offer every instantiable subtype of Punktobjekt_Modell, sorted by
                // lower-cased name.
                this.GibAlleUnterobjektarten("Punktobjekt_Modell", this.version, false, ref sl);

                // The capacity equals the number of types, because each type gets exactly one menu
                // item.
                var l = new ArrayList(sl.Count);
                var slEnu = sl.GetEnumerator();
                while (slEnu.MoveNext())
                {
                    var oa = (Oklabi_NET.Objektart)slEnu.Value;
                    var mi = new MenuItem(oa.GibName());
                    mi.Click += this.NeuerPunkt;
                    // The Tag carries the type name as given by the library, which NeuerPunkt
                    // reads back and passes to ErzeugePunkt.
                    mi.Tag = oa.GibName();
                    _ = l.Add(mi);
                }

                // The menu is cleared on every popup so it matches the current version; with no
                // subtypes it stays empty.
                this.kontextMenuNeuPunkt.MenuItems.Clear();
                if (l.Count > 0)
                {
                    var item = (MenuItem[])l.ToArray(typeof(MenuItem));
                    this.kontextMenuNeuPunkt.MenuItems.AddRange(item);
                }
            }
            catch (Exception ex)
            {
                var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                Fehlermeldung.Warnung("Fehler bei Anzeige des Kontextmenüs für einen neuen Punkt:\n" + meldung);
            }
        }
        #endregion

        #region private void neueLiniePopup(object sender, EventArgs e)
        // <summary>
        // Vorbereitung des Kontextmenünintags für eine neue Linie
        // </summary>
        // <param name="sender">Das Eventsenderobjekt</param>
        // <param name="e">Argumente des Aufrufes</param>
        private void neueLiniePopup(object sender, EventArgs e)
        {
            try
            {
                // Without a version the line menu is not rebuilt.
                if (this.version == null)
                {
                    return;
                }

                // einsammeln der Untertypen
                var sl = new SortedList();
                // Line menus offer every instantiable subtype of Linienobjekt_Modell, built the
                // same way as the point menu.
                this.GibAlleUnterobjektarten("Linienobjekt_Modell", this.version, false, ref sl);

                var l = new ArrayList(sl.Count);
                var slEnu = sl.GetEnumerator();
                while (slEnu.MoveNext())
                {
                    var oa = (Oklabi_NET.Objektart)slEnu.Value;
                    var mi = new MenuItem(oa.GibName());
                    // Each item's click runs NeueLinie, which reads the type name from the Tag.
                    mi.Click += this.NeueLinie;
                    mi.Tag = oa.GibName();
                    _ = l.Add(mi);
                }

                // Clearing before adding prevents items from an earlier popup from piling up.
                this.kontextMenuNeuLinie.MenuItems.Clear();
                if (l.Count > 0)
                {
                    var arr = (MenuItem[])l.ToArray(typeof(MenuItem));
                    this.kontextMenuNeuLinie.MenuItems.AddRange(arr);
                }
            }
            catch (Exception ex)
            {
                var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                Fehlermeldung.Warnung("Fehler bei Anzeige des Kontextmenüs für eine neue Linie:\n" + meldung);
            }
        }
        #endregion

        #region private void neueRelationPopup(object sender, EventArgs e)
        /// <summary>
        /// Vorbereitung des Kontextmenünintags für eine neue Relation
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void neueRelationPopup(object sender, EventArgs e)
        {
            // Both checks come before the try, so a missing version or a sender that is not a
            // MenuItem leaves the menu unchanged without a message.
            if (this.version == null)
            {
                return;
            }

            if (!(sender is MenuItem))
            {
                return;
            }

            try
            {
                // Information zur Verlinkung aus dem TAG-Feld des Eintrags holen
                var info = (object[])(sender as MenuItem).Tag;

                // alle instanzierbaren Unterobjekte einsammeln
                if (info == null)
                {
                    return; // sollte nicht vorkommen
                }

                // Index 2 of the sender's Tag holds the Objektart the relation expects; a Tag that
                // is not an object[] makes the cast throw, which the catch reports.
                var oa = (Oklabi_NET.Objektart)info[2];
                var sl = new SortedList();
                // Unlike the point and line menus, the expected type itself is offered too when it
                // can be instantiated, in addition to its subtypes.
                if (oa.IstInstanzierbar())
                {
                    sl.Add(oa.GibName().ToLower(), oa);
                }

                this.GibAlleUnterobjektarten(oa.GibName(), this.version, false, ref sl);

                // The capacity leaves room for one extra entry, the marked-objects submenu, when
                // any objects are marked.
                var hasMarkiert = this.markiertItems != null && this.markiertItems.Count > 0;
                var l = new ArrayList(sl.Count + (hasMarkiert ? 1 : 0));

                // Liste "Markierte Objekte" einfügen
                if (hasMarkiert)
                {
                    var det = this.markiertItems.GetEnumerator();
                    var markiertMenuItems = new ArrayList(this.markiertItems.Count);
                    while (det.MoveNext())
                    {
                        var k1 = ((Fachobjekt)det.Key).GibObjektart();
                        // A marked object is offered only when its type equals the expected type
                        // by CompareTo or is one of the collected instantiable subtypes; for
                        // example a marked object of an unrelated type never appears.
                        if (oa.CompareTo(k1) == 0 || sl.ContainsKey(k1.GibName().ToLower()))
                        {
                            // The item text is the object's node identifier, and the Tag is the
                            // object itself, which makes NeueRelation take its linking branch.
                            var mi = new MenuItem(GibKnotenId((Fachobjekt)det.Key));
                            mi.Click += this.NeueRelation;
                            mi.Tag = (Fachobjekt)det.Key;
                            _ = markiertMenuItems.Add(mi);
                        }
                    }

                    if (markiertMenuItems.Count > 0)
                    {
                        // The submenu is added only when at least one marked object fits, and it
                        // always comes before the type entries.
                        l.Add(new MenuItem("Markierte Objekte...", (MenuItem[])markiertMenuItems.ToArray(typeof(MenuItem))));
                    }
                }
                // Type entries follow in the SortedList's order, that is, by lower-cased name.
                var slEnu = sl.GetEnumerator(); // sortiert nach Namen
                while (slEnu.MoveNext())
                {
                    var oaStored = (Oklabi_NET.Objektart)slEnu.Value;
                    var mi = new MenuItem(oaStored.GibName());
                    mi.Click += this.NeueRelation;
                    // A string Tag makes NeueRelation create a new object of this type; the target
                    // data is read from the Tag of the menu that holds these items.
                    mi.Tag = oaStored.GibName();
                    _ = l.Add(mi);
                }

                // The relation menu is rebuilt from scratch on every popup, so the marked objects
                // and types shown always reflect the current state.
                this.kontextMenuNeuRelation.MenuItems.Clear();
                if (l.Count > 0)
                {
                    var items = (MenuItem[])l.ToArray(typeof(MenuItem));
                    this.kontextMenuNeuRelation.MenuItems.AddRange(items);
                }
            }
            catch (Exception ex)
            {
                var meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                Fehlermeldung.Warnung("Fehler bei Anzeige des Kontextmenüs für eine neue Relationen:\n" + meldung);
            }
        }
        #endregion

        #region private void Fläche_Click(object sender, EventArgs e)
        /// <summary>
        /// Erzeugt eine neue Fläche im aktuellen Datenbestand
        /// </summary>
        /// <param name="sender">Das Eventsenderobjekt</param>
        /// <param name="e">Argumente des Aufrufes</param>
        private void Fläche_Click(object sender, EventArgs e)
        {
            // Without a tool there is no data set to create in, and the click does nothing.
            if (this.tool != null)
            {
                // Both settings are read before the try so that the finally block can restore the
                // values they had before the click.
                var WarnungFachobjektAnlegen = Oklabi_NET.Umgebung.GibEinstellung<bool>(eEinstellung.WarnungFachobjektAnlegen);
                var AnlegenMitVorlage = Oklabi_NET.Umgebung.GibEinstellung<bool>(eEinstellung.AnlegenMitVorlage);
                try
                {
                    // Settings are changed only when the warning is off; in that case the warning
                    // is switched on and, if needed, creation with template as well. When the
                    // warning is already on, neither setting is touched.
                    if (!WarnungFachobjektAnlegen)
                    {
                        if (!AnlegenMitVorlage)
                        {
                            // AnlegenMitVorlage is written only if it was false, so a true value
                            // never has to be restored.
                            Oklabi_NET.Umgebung.SetzeEinstellung(eEinstellung.AnlegenMitVorlage, true);
                        }

                        Oklabi_NET.Umgebung.SetzeEinstellung(eEinstellung.WarnungFachobjektAnlegen, true);
                    }

                    // The area always goes into the tool's data set; unlike the point and line
                    // paths, GibDatenbestand is not used here.
                    var b = this.tool.Bestand;
                    if (b != null)
                    {
                        // ErzeugeFläche runs while the changed settings are in effect; a null
                        // result means no object and nothing is added to the view.
                        var fläche = this.ErzeugeFläche("allgemeines_Flaechenobjekt", b);
                        if (fläche != null)
                        {
                            // The new area is passed to FügeObjektHinzu with true, not to Öffne as
                            // in the point and line paths.
                            this.FügeObjektHinzu(true, fläche);
                        }
                    }
                }
                finally
                {
                    // The restore runs even when creation throws, and there is no catch here, so
                    // an exception still leaves the method after the settings have been reset.
                    if (!WarnungFachobjektAnlegen)
                    {
                        Oklabi_NET.Umgebung.SetzeEinstellung(eEinstellung.WarnungFachobjektAnlegen, WarnungFachobjektAnlegen);
                        // Example: with the warning off and the template setting off, both are
                        // true while the area is created and both are false again afterwards; with
                        // the warning off and the template setting on, only the warning is
                        // switched and restored.
                        if (!AnlegenMitVorlage)
                        {
                            Oklabi_NET.Umgebung.SetzeEinstellung(eEinstellung.AnlegenMitVorlage, AnlegenMitVorlage);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
