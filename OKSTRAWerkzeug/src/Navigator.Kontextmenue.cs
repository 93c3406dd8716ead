/*
 * Handles the navigator's context-menu actions on the tree and the list view. These actions delete
 * an object, reset a property value, switch schema, object-type and key-table entries of the
 * edited profile on and off, add key entries, and add or remove coordinate reference systems. Each
 * handler finds its target in the targetNode, targetObject or targetItem fields, or in the
 * selected tree node and the first selected list item. It unwraps ProfilEintrag tags to their
 * wrapped entry, changes the entry's Wert (1 on, 0 off, -1 removed), recolors the affected nodes
 * and sets the unsaved flag. toggleSchema_Click drives toggleOa_Click once per child node, passing
 * that node as sender. Most handlers end by refreshing the list view through FrischeRegisterAuf.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Oklabi_NET;
using Oklabi_NET_Forms;

namespace OKSTRAWerkzeug
{
    public partial class Navigator : ExplorerDialog
    {
        #region Funktionen

        /// <summary>
        /// Deletes the object behind targetNode. It first moves the selection to a neighbouring
        /// node and removes that node. It then removes every other tree node carrying the same
        /// identifier, destroys the object and refreshes the list for whatever is now selected. The
        /// identifier is read before Vernichte is called.
        /// </summary>
        private void löscheObjekt_Click(object sender, EventArgs e)
        {
            if (targetNode != null && NavigatorObjekt.PrüfeTyp(targetObject, typeof(Fachobjekt)))
            {
                Fachobjekt fobj = (Fachobjekt)targetObject;
                if (fobj != null)
                {
                    // Child node: the previous sibling becomes selected, or the parent when the
                    // target is the first child. Example: target at index 0 → the parent is
                    // selected; target at index 3 → sibling 2 is selected.
                    if (explorerDialogBaum.SelectedNode.Parent != null)
                    {
                        TreeNode pnode = targetNode;
                        int tni = pnode.Parent.Nodes.IndexOf(targetNode);
                        if (tni > 0)
                            explorerDialogBaum.SelectedNode = pnode.Parent.Nodes[tni - 1];
                        else
                            explorerDialogBaum.SelectedNode = pnode.Parent;
                        pnode.Parent.Nodes.Remove(targetNode);
                    }
                    else
                    {
                        // Root node: the next root is preferred, then the previous one. Example:
                        // three roots, deleting index 2 → index 1 is selected. A lone root leaves
                        // nothing selected, and the list view is emptied so it shows no stale
                        // entries.
                        int tni = explorerDialogBaum.Nodes.IndexOf(targetNode);
                        if (tni < explorerDialogBaum.Nodes.Count - 1)
                            explorerDialogBaum.SelectedNode = explorerDialogBaum.Nodes[tni + 1];
                        else if (tni > 0)
                            explorerDialogBaum.SelectedNode = explorerDialogBaum.Nodes[tni - 1];
                        else
                        {
                            explorerDialogBaum.SelectedNode = null;
                            this.explorerDialogRegister.Items.Clear();
                        }
                        explorerDialogBaum.Nodes.Remove(targetNode);
                    }
                    // The same object can appear under several parents, so the whole tree is
                    // searched for its identifier, not only the target's siblings.
                    EntferneFachobjekt(explorerDialogBaum.Nodes, fobj.GibIdentifizierer());
                    // A failing destroy is only reported as a warning. The tree nodes are already
                    // gone at this point and are not restored.
                    try { fobj.Vernichte(); }
                    catch (Ausnahme au)
                    { Fehlermeldung.Warnung("Fehler bei Löschung eines Fachobjekts:\n" + au.GibMeldungstext()); }
                    // The refresh uses the new selection, which may be null after the last root
                    // was deleted.
                    FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                }
            }
            // Both targets are cleared on every path, so a later menu click cannot act on a node
            // from an earlier right-click.
            targetObject = null;
            targetNode = null;
        }

        /// <summary>
        /// Walks the tree depth first and removes every node whose tag is an object with identifier
        /// fid. Matches on one level are collected in a list and removed only after the foreach has
        /// finished, because removing from a collection while enumerating it would disturb the
        /// loop.
        /// </summary>
        private void EntferneFachobjekt(TreeNodeCollection nodes, ulong fid)
        {
            // A null or empty collection ends that branch of the recursion.
            if (nodes == null || nodes.Count == 0)
                return;
            List<TreeNode> entfernt = new List<TreeNode>();
            foreach (TreeNode tn in nodes)
            {
                if (NavigatorObjekt.PrüfeTyp(tn.Tag, typeof(Fachobjekt)))
                {
                    try
                    {
                        // A node whose identifier query throws is also collected, as the trailing
                        // comment explains.
                        if (((Fachobjekt)(tn.Tag)).GibIdentifizierer() == fid)
                            entfernt.Add(tn);
                    }
                    catch (Exception e) { string s = e.Message; entfernt.Add(tn); } // Wenn in lokaler Liste (zB. HyperlinkReferenz, dann ist Exception normal)
                }
                // Recursion runs for every node, including nodes already collected. Their
                // descendants are therefore checked and removed from their own parents before the
                // ancestor itself goes.
                EntferneFachobjekt(tn.Nodes, fid);
            }
            foreach (TreeNode tn in entfernt)
                tn.Remove();
        }

        /// <summary>
        /// Jumps the tree selection to the node remembered in targetNode. The field is cleared only
        /// when it was set.
        /// </summary>
        private void geheDorthin_Click(object sender, EventArgs e)
        {
            if (targetNode != null)
            {
                this.explorerDialogBaum.SelectedNode = targetNode;
                targetNode = null;
            }
        }


        /// <summary>
        /// Clears the stored value of the property on the list item targetItem for the object of
        /// the selected tree node. The selected node's tag is cast straight to Fachobjekt, so this
        /// handler relies on an object node being selected.
        /// </summary>
        private void setzeZurück_Click(object sender, EventArgs e)
        {
            object tag = targetItem != null ? targetItem.Tag : null;
            if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag))) tag = (tag as ProfilEintrag).Eintrag;
            if (targetItem != null && NavigatorObjekt.PrüfeTyp(tag, typeof(Eigenschaft)))
            {
                Fachobjekt fobj = (Fachobjekt)explorerDialogBaum.SelectedNode.Tag;
                Eigenschaft eig = (Eigenschaft)tag;
                // Only writable, non-artificial, non-reference properties are reset. For any other
                // property the click does nothing apart from clearing targetItem.
                if (eig.GibTyp() != eTyp.Assoziation && !eig.IstKuenstlich() && !eig.IstNurLesbar())
                {
                    try
                    {
                        // Loesche removes the value by property name. A failure becomes a warning
                        // and the list is still refreshed afterwards.
                        fobj.Loesche(eig.GibName());
                    }
                    catch (Ausnahme au)
                    {
                        Fehlermeldung.Warnung("Fehler bei Löschung eines Wertes:\n" + au.GibMeldungstext());
                    }
                    FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                }
            }
            targetItem = null;
        }


        /// <summary>
        /// Flips the visibility of the selected schema node and brings all its object-type children
        /// into line with it. It acts only while a profile is being edited and the tree has the
        /// focus.
        /// </summary>
        private void toggleSchema_Click(object sender, EventArgs e)
        {
            if (EditiertesProfil == null || !explorerDialogBaum.Focused)
                return;
            TreeNode tnSchema = explorerDialogBaum.SelectedNode;
            Object eintragSchema = tnSchema == null ? null : tnSchema.Tag;
            ProfilEintrag peintragSchema = null;
            if (tnSchema != null && NavigatorObjekt.PrüfeTyp(eintragSchema, typeof(ProfilEintrag)))
            {
                peintragSchema = (ProfilEintrag)eintragSchema;
                eintragSchema = peintragSchema.Eintrag;
            }
            // Target value trace: Wert 0 → target true, stored as 1; Wert 1 → target false, stored
            // as 0; Wert null → target false, stored as 0. A schema with no value therefore
            // switches off on the first click.
            bool verfuegbarZiel = peintragSchema.Wert != null && !peintragSchema.Wert.Equals(1);
            int iVerfuegbarZiel = verfuegbarZiel ? 1 : 0;
            peintragSchema.Wert = iVerfuegbarZiel; // Ziel Sichtbarkeit

            // The schema node is recolored at once, before any of its children are processed.
            tnSchema.ForeColor = verfuegbarZiel ? this.explorerDialogBaum.ForeColor : inactiveColor;
            // alle Objektart-Knoten...
            try
            {
                ZeigeStatustext2("");
                ZeigeStatustext("Ändere Verfügbarkeit Schema...");
                // One progress step is counted per child node, including children that are not
                // object types.
                Fortschrittmaximum = tnSchema.Nodes.Count;
                FortschrittReset(true);
                foreach (TreeNode tnOa in tnSchema.Nodes)
                {
                    Fortschritt(1);
                    ProfilEintrag peintragObjekt = null;
                    Object eintragObjekt = tnOa.Tag;
                    if (NavigatorObjekt.PrüfeTyp(eintragObjekt, typeof(ProfilEintrag)))
                    {
                        peintragObjekt = (ProfilEintrag)eintragObjekt;
                        eintragObjekt = peintragObjekt.Eintrag;
                    }
                    if (NavigatorObjekt.PrüfeTyp(eintragObjekt, typeof(Objektart)))
                    {
                        ZeigeStatustext2(tnSchema.Text + " : " + tnOa.Text);
                        // Only children whose Wert differs from the target are toggled, so
                        // children already in the target state keep their values. object.Equals
                        // compares the boxed ints, so a Wert held as another numeric type never
                        // counts as equal. Passing tnOa as sender makes toggleOa_Click work on
                        // that node and skip its own list refresh.
                        if (!object.Equals(peintragObjekt.Wert, iVerfuegbarZiel))
                            toggleOa_Click(tnOa, e);
                        else
                            tnOa.ForeColor = verfuegbarZiel ? this.explorerDialogBaum.ForeColor : inactiveColor;
                    }
                }
            }
            finally
            {
                // Status texts and progress are cleared even when a toggle throws part way through
                // the loop.
                ZeigeStatustext2("");
                ZeigeStatustext("");
                FortschrittReset(true);
            }
            // A single list refresh follows after all children, instead of one refresh per child.
            if (tnSchema != null)
                FrischeRegisterAuf(tnSchema);
        }

        /// <summary>
        /// Toggles the visibility flag of an object type inside a schema, or the profile value of
        /// an object type listed under a property. There are two modes. With the list focused, the
        /// selected tree node must be a schema (a SortedList of StatusListe keyed by object-type
        /// name) and the selected list item names the type. With the tree focused, the type node
        /// itself is used and its parent decides the branch.
        /// </summary>
        private void toggleOa_Click(object sender, EventArgs e)
        {
            if (EditiertesProfil == null) // null if adding object to database
                return;
            SortedList sl = null;
            Objektart oa = null;
            Eigenschaft eigenschaft = null;
            bool bReferenzTrue = false;
            StatusListe sle = null;
            TreeNode tnSchema = null;
            // When the sender is a TreeNode, as in the toggleSchema_Click loop, that node is the
            // target and the final list refresh is skipped.
            bool bSender = NavigatorObjekt.PrüfeTyp(sender, typeof(TreeNode));
            TreeNode tnOa = bSender ? sender as TreeNode : explorerDialogBaum.SelectedNode;
            object eintragOa = tnOa == null ? null : tnOa.Tag;
            ProfilEintrag peintragOa = null;
            bool wirkBerReferenz = false;
            if (tnOa != null && NavigatorObjekt.PrüfeTyp(eintragOa, typeof(ProfilEintrag)))
            {
                peintragOa = (ProfilEintrag)eintragOa;
                eintragOa = peintragOa.Eintrag;
            }
            // Only the first selected list item is considered.
            int anzahlGewählt = explorerDialogRegister.SelectedItems.Count;
            Object eintragSl = anzahlGewählt > 0 ? explorerDialogRegister.SelectedItems[0].Tag : null;
            if (NavigatorObjekt.PrüfeTyp(eintragSl, typeof(ProfilEintrag)))
                eintragSl = (eintragSl as ProfilEintrag).Eintrag;
            if (explorerDialogRegister.Focused)
            {
                // List mode: the schema node stands for both tnOa and tnSchema, and the type comes
                // from the item's StatusListe.
                if (anzahlGewählt > 0 && NavigatorObjekt.PrüfeTyp(eintragOa, typeof(SortedList)) && NavigatorObjekt.PrüfeTyp(eintragSl, typeof(StatusListe)))
                {
                    wirkBerReferenz = true;
                    oa = (eintragSl as StatusListe).Objektart;
                    sl = (SortedList)eintragOa;
                    // SortedList returns null for a missing key, so the type name must be present
                    // in the schema's list.
                    sle = (StatusListe)sl[oa.GibName()];
                    tnSchema = tnOa;
                }
            }
            else if (explorerDialogBaum.Focused && NavigatorObjekt.PrüfeTyp(eintragOa, typeof(Objektart)))
            {
                oa = (Objektart)eintragOa;
                // Tree mode: the node's parent decides the branch. A schema parent selects the
                // flag toggle. A property parent selects the per-node value toggle further down.
                Object objSchema = tnOa.Parent.Tag;
                if (NavigatorObjekt.PrüfeTyp(objSchema, typeof(ProfilEintrag)))
                    objSchema = (objSchema as ProfilEintrag).Eintrag;
                if (NavigatorObjekt.PrüfeTyp(objSchema, typeof(SortedList)))
                {
                    sl = (SortedList)objSchema;
                    sle = (StatusListe)sl[oa.GibName()];
                    tnSchema = tnOa.Parent;
                }
                else if (NavigatorObjekt.PrüfeTyp(objSchema, typeof(Eigenschaft)))
                {
                    // Under a property, bReferenzTrue records whether the grandparent's Wert is 1.
                    // It is used later to color the node.
                    eigenschaft = (Eigenschaft)objSchema;
                    tnSchema = tnOa;
                    if (tnOa.Parent.Parent != null)
                    {
                        Object objSP = tnOa.Parent.Parent.Tag;
                        if (NavigatorObjekt.PrüfeTyp(objSP, typeof(ProfilEintrag)) && object.Equals((objSP as ProfilEintrag).Wert, 1))
                            bReferenzTrue = true;
                    }
                }
            }

            // Without a resolved object type the handler returns without marking the profile as
            // changed.
            if (oa != null)
                if (eigenschaft == null)
                {
                    ProfilGeändert = true;
                    // The schema flag is the source of truth. In tree mode it is mirrored into the
                    // node's Wert as 1/0. In list mode peintragOa is the schema's own entry, so
                    // its value is left untouched.
                    sle.Flagge = !sle.Flagge;
                    if (!wirkBerReferenz)
                        peintragOa.Wert = sle.Flagge ? 1 : 0;
                    tnOa.ForeColor = !sle.Flagge ? inactiveColor : this.explorerDialogBaum.ForeColor;
                    if (tnSchema != null)
                    {
                        bool parent = false; //Erstmal annehmen, dass es keine sichtbaren schilder mehr gibt
                        // The schema node stays in the normal color while at least one of its
                        // object types is visible. In list mode every sibling is also recolored
                        // from its flag, which is why that mode cannot stop at the first visible
                        // one.
                        foreach (TreeNode tnOa2 in tnSchema.Nodes)
                        {
                            Object eintragOa2 = tnOa2.Tag;
                            if (NavigatorObjekt.PrüfeTyp(eintragOa2, typeof(ProfilEintrag)))
                                eintragOa2 = (eintragOa2 as ProfilEintrag).Eintrag;
                            if (NavigatorObjekt.PrüfeTyp(eintragOa2, typeof(Objektart)))
                            {
                                // Each sibling's flag is looked up in the same SortedList by the
                                // type's name.
                                StatusListe stl = (StatusListe)sl[((Objektart)eintragOa2).GibName()];
                                if (wirkBerReferenz)
                                {
                                    tnOa2.ForeColor = stl.Flagge ? this.explorerDialogBaum.ForeColor : inactiveColor;
                                }
                                if (!parent && stl.Flagge)
                                {
                                    parent = true;
                                    if (!wirkBerReferenz) //Bringt nichts alle sichtbaren Schilder zu suchen
                                        break;
                                }
                            }
                        }
                        tnSchema.ForeColor = parent ? this.explorerDialogBaum.ForeColor : inactiveColor;
                    }
                    // nun alle in der Hierarchie verknüpften Elemente
                    foreach (TreeNode tn in GibObjektartKnoten(oa, true, true, null, true)) //Baumknoten, die mit diesem Schloss geöffnet werden können
                        if (NavigatorObjekt.PrüfeTyp(tn.Tag, typeof(ProfilEintrag)) && NavigatorObjekt.PrüfeTyp(tn.Parent.Tag, typeof(ProfilEintrag)))
                        {
                            // Every related node returned for oa is updated according to its entry
                            // kind. Object nodes take the new flag as value and color. Property
                            // and nested type nodes take the flag as value, but their color comes
                            // from the parent's or grandparent's value. Types listed directly
                            // under a schema only get their reference targets recolored.
                            ProfilEintrag pEin = tn.Tag as ProfilEintrag;
                            ProfilEintrag pEin2 = tn.Parent.Tag as ProfilEintrag;

                            // Object entries follow the new flag directly, for both value and
                            // color.
                            if (pEin.Typ == EintragArt.Fachobjekt)
                            {
                                // Hat das Fachobjekt aus sichtbaren Schild aufgeschlossen?  ->  können wir erhöhen
                                bool zeigArt = sle.Flagge;
                                pEin.Wert = sle.Flagge ? 1 : 0;
                                tn.ForeColor = !zeigArt ? inactiveColor : this.explorerDialogBaum.ForeColor;
                            }
                            else if (pEin.Typ == EintragArt.Eigenschaft)
                            {
                                if (NavigatorObjekt.PrüfeTyp(pEin2.Eintrag, typeof(Objektart)))
                                {
                                    // Color example in tree mode: pEin2.Wert 1 and peintragOa.Wert
                                    // 0 → zeigFobj false → inactive color. pEin.Wert is still set
                                    // from the flag.
                                    bool zeigFobj = object.Equals(pEin2.Wert, 1);
                                    if (!wirkBerReferenz & zeigFobj) // Bei interaktiver Ausführung mit Profil-Baum auslesen
                                        zeigFobj &= object.Equals(peintragOa.Wert, 1);
                                    pEin.Wert = sle.Flagge ? 1 : 0;
                                    tn.ForeColor = !zeigFobj ? inactiveColor : this.explorerDialogBaum.ForeColor;
                                }
                            }
                            else if (pEin.Typ == EintragArt.Objektart)
                            {
                                if (pEin2.Typ == EintragArt.Eigenschaft)
                                {
                                    // For a type nested under a property, the value that decides
                                    // the color sits on the grandparent node.
                                    TreeNode tnEig = tn.Parent.Parent;
                                    if (NavigatorObjekt.PrüfeTyp(tnEig.Tag, typeof(ProfilEintrag)))
                                    {
                                        bool zeigFobj = object.Equals((tnEig.Tag as ProfilEintrag).Wert, 1);
                                        if (!wirkBerReferenz & zeigFobj) // Bei interaktiver Ausführung mit Profil-Baum auslesen
                                            zeigFobj &= object.Equals(peintragOa.Wert, 1);
                                        pEin.Wert = sle.Flagge ? 1 : 0;
                                        tn.ForeColor = !zeigFobj ? inactiveColor : this.explorerDialogBaum.ForeColor;
                                    }
                                }
                                else if (pEin2.Typ == EintragArt.Schema)
                                {
                                    // Wirkung von Schlössern si geht auf *alle* Objektarten
                                    foreach (TreeNode eigenschaftKnoten in tn.Nodes)
                                        if (NavigatorObjekt.PrüfeTyp(eigenschaftKnoten.Tag, typeof(ProfilEintrag)))
                                        {
                                            ProfilEintrag peintr = eigenschaftKnoten.Tag as ProfilEintrag;
                                            // Only reference-typed properties are followed. The
                                            // object-type nodes under them are recolored, but
                                            // their values are not changed.
                                            if (peintr.Typ == EintragArt.Eigenschaft && (peintr.Eintrag as Eigenschaft).GibTyp() == eTyp.Assoziation)
                                            {
                                                foreach (TreeNode objektartKnoten in eigenschaftKnoten.Nodes)
                                                    if (NavigatorObjekt.PrüfeTyp(objektartKnoten.Tag, typeof(ProfilEintrag)))
                                                    {
                                                        ProfilEintrag peintr2 = objektartKnoten.Tag as ProfilEintrag;
                                                        if (peintr2.Typ == EintragArt.Objektart)
                                                        {
                                                            bool zeigFobj = object.Equals(peintr2.Wert, 1);
                                                            if (!wirkBerReferenz & zeigFobj) // Bei interaktiver Ausführung mit Profil-Baum auslesen
                                                                zeigFobj &= object.Equals(peintragOa.Wert, 1);
                                                            objektartKnoten.ForeColor = !zeigFobj ? inactiveColor : this.explorerDialogBaum.ForeColor;
                                                        }
                                                    }
                                            }
                                        }
                                }
                            }
                        }

                    // A direct menu click refreshes the list here. Calls from the schema loop rely
                    // on the single refresh at the end of toggleSchema_Click.
                    if (!bSender)
                        FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                }
                else
                {
                    ProfilGeändert = true;
                    // Property branch: the node's own Wert is flipped, with any value other than 1
                    // (including null) becoming 1. Example: Wert null → stored 1; the node keeps
                    // the normal color only if the grandparent's Wert is also 1.
                    bool oaErw = object.Equals(peintragOa.Wert, 1);
                    oaErw = !oaErw;
                    peintragOa.Wert = oaErw ? 1 : 0;
                    if (!bSender)
                    {
                        explorerDialogBaum.SelectedNode.ForeColor = !(oaErw & bReferenzTrue) ? inactiveColor : this.explorerDialogBaum.ForeColor;
                        FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                    }
                }
        }

        /// <summary>
        /// Toggles or removes a key entry: an object node whose parent is an object type or a
        /// reference property. A click on kontextMenuKtRemove marks the entry with -1; any other
        /// sender flips it between 1 and 0. Only a tree-focused click acts; otherwise the handler
        /// returns without changes.
        /// </summary>
        private void toggleKt_Click(object sender, EventArgs e)
        {
            if (EditiertesProfil == null) // null if adding object to database
                return;
            bool bremove = object.Equals(sender, kontextMenuKtRemove);

            Objektart oa = null;
            Fachobjekt obj = null;
            bool bReferenzTrue = false;
            TreeNode tn = explorerDialogBaum.SelectedNode;
            Object eintragNode = tn == null ? null : tn.Tag;
            ProfilEintrag pNode = null;
            bool profNode = false;
            if (tn != null && NavigatorObjekt.PrüfeTyp(eintragNode, typeof(ProfilEintrag)))
            {
                pNode = (ProfilEintrag)eintragNode;
                eintragNode = pNode.Eintrag;
            }
            int anzahlGewählt = explorerDialogRegister.SelectedItems.Count;
            Object eintragSl = anzahlGewählt > 0 ? explorerDialogRegister.SelectedItems[0].Tag : null;
            if (NavigatorObjekt.PrüfeTyp(eintragSl, typeof(ProfilEintrag)))
                eintragSl = (eintragSl as ProfilEintrag).Eintrag;
            if (explorerDialogBaum.Focused)
            {
                if (NavigatorObjekt.PrüfeTyp(eintragNode, typeof(Fachobjekt)))
                {
                    obj = (Fachobjekt)eintragNode;
                    Object eintragEig = tn.Parent.Tag;
                    if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(ProfilEintrag)))
                        eintragEig = (eintragEig as ProfilEintrag).Eintrag;
                    if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(Objektart)))
                    {
                        oa = eintragEig as Objektart;
                        profNode = true;
                        bReferenzTrue = object.Equals((tn.Parent.Tag as ProfilEintrag).Wert, 1);
                    }
                    else if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(Eigenschaft)))
                    {
                        // Under a property, the object type is the property's association, and
                        // bReferenzTrue comes from the grandparent's Wert.
                        oa = ((Eigenschaft)eintragEig).GibAssoziation();
                        if (tn.Parent.Parent != null)
                        {
                            Object objSP = tn.Parent.Parent.Tag;
                            if (NavigatorObjekt.PrüfeTyp(objSP, typeof(ProfilEintrag)) && object.Equals((objSP as ProfilEintrag).Wert, 1))
                                bReferenzTrue = true;
                        }
                    }
                }
            }
            else return;
            if (obj != null)
            {
                ProfilGeändert = true;
                // Toggle trace: Wert 1 → 0; Wert 0 → 1; Wert null → 0, since null counts as on;
                // Wert -1 → 1, so a toggle restores a removed entry as on.
                bool oaAuf = pNode.Wert == null || object.Equals(pNode.Wert, 1);
                if (bremove)
                {
                    oaAuf = false;
                    pNode.Wert = -1;
                }
                else
                {
                    oaAuf = object.Equals(pNode.Wert, -1) || !oaAuf;
                    pNode.Wert = oaAuf ? 1 : 0;
                }
                bool erweiterbar = oa.IstErweiterbar();
                // The node keeps a normal color only when the entry is on and its parent is on.
                // Then it is addedColor for an expandable type, or the tree's default color
                // otherwise. If not both are on, it gets deletedColor after a remove, or the
                // inactive color after a toggle.
                tn.ForeColor = !(oaAuf & bReferenzTrue) ? bremove ? deletedColor : inactiveColor : erweiterbar ? addedColor : this.explorerDialogBaum.ForeColor;
                // Only an entry directly under its object type is propagated. Every other node
                // with the same text for that type is recolored too, but only object entries
                // sitting under a property node.
                if (profNode)
                {
                    //alle anderen Knoten für selbe Objekt auch ändern
                    foreach (TreeNode tnKt in GibObjektartKnoten(oa, false, true, tn.Text, false))
                    {
                        // The as-cast expects every returned node to carry a ProfilEintrag tag.
                        ProfilEintrag pEin = tnKt.Tag as ProfilEintrag;
                        if (pEin.Typ == EintragArt.Fachobjekt)
                        {
                            Object objTN = tnKt.Parent.Tag;
                            if (NavigatorObjekt.PrüfeTyp(objTN, typeof(ProfilEintrag)))
                                objTN = (objTN as ProfilEintrag).Eintrag;
                            if (NavigatorObjekt.PrüfeTyp(objTN, typeof(Eigenschaft)))
                            {
                                bool zeigRef = oaAuf & bReferenzTrue;
                                bool zeigRefDel = bremove;
                                // An entry with its own value also shows deletedColor when that
                                // value is -1. An entry without a value follows the node that was
                                // clicked.
                                if (pEin.Wert != null) // dann explizites Profil, sonst von oben übernehmen
                                {
                                    zeigRef &= object.Equals(pEin.Wert, 1);
                                    zeigRefDel |= object.Equals(pEin.Wert, -1);
                                }
                                tnKt.ForeColor = !oaAuf ? zeigRefDel ? deletedColor : inactiveColor : erweiterbar ? addedColor : this.explorerDialogBaum.ForeColor;
                            }
                        }
                    }
                }
                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
            }
        }

        /// <summary>
        /// Marks an object type as no longer accepting new key entries and removes the extendText
        /// placeholder child from every node of that type. The selected node is either the type
        /// node itself or the placeholder, whose entry wraps a TreeNode.
        /// </summary>
        private void closeKt_Click(object sender, EventArgs e)
        {
            if (EditiertesProfil == null)
                return;
            Objektart oa = null;
            TreeNode tn = explorerDialogBaum.SelectedNode;
            Object eintragNode = tn == null ? null : tn.Tag;
            if (tn != null && NavigatorObjekt.PrüfeTyp(eintragNode, typeof(ProfilEintrag)))
                eintragNode = (eintragNode as ProfilEintrag).Eintrag;
            int anzahlGewählt = explorerDialogRegister.SelectedItems.Count;
            Object eintragSl = anzahlGewählt > 0 ? explorerDialogRegister.SelectedItems[0].Tag : null;
            if (NavigatorObjekt.PrüfeTyp(eintragSl, typeof(ProfilEintrag)))
                eintragSl = (eintragSl as ProfilEintrag).Eintrag;
            if (explorerDialogBaum.Focused)
            {
                if (NavigatorObjekt.PrüfeTyp(eintragNode, typeof(TreeNode)) || NavigatorObjekt.PrüfeTyp(eintragNode, typeof(Objektart)))
                {
                    if (NavigatorObjekt.PrüfeTyp(eintragNode, typeof(TreeNode)))
                    {
                        Object eintragEig = tn.Parent.Tag;
                        if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(ProfilEintrag)))
                            eintragEig = (eintragEig as ProfilEintrag).Eintrag;
                        // For the placeholder, the type comes from its parent: either the type
                        // itself or a property's association.
                        if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(Objektart)))
                            oa = eintragEig as Objektart;
                        else if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(Eigenschaft)))
                            oa = ((Eigenschaft)eintragEig).GibAssoziation();
                    }
                    else
                        oa = eintragNode as Objektart;
                }
            }
            else return;
            // The profile is marked changed even when no object type was resolved.
            ProfilGeändert = true;
            if (oa != null)
            {
                SetzeErweiterbar(oa, false);
                foreach (TreeNode tnOa in GibObjektartKnoten(oa, true, false, "", true))
                {
                    // The next level is built first, then only the first placeholder is removed.
                    // The break is needed because the collection being enumerated has just
                    // changed.
                    ErstelleNächsteEbene(1, tnOa);
                    foreach (TreeNode tnTemp in tnOa.Nodes)
                    {
                        if (tnTemp.Text == extendText)
                        {
                            tnOa.Nodes.Remove(tnTemp);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new object of the selected type with unused key values, saves it and inserts
        /// nodes for it wherever the type appears. The selection must be either the type node or
        /// the extendText placeholder, whose entry wraps the type's TreeNode.
        /// </summary>
        private void addKt_Click(object sender, EventArgs e)
        {
            if (EditiertesProfil == null)
                return;
            Objektart oa = null;
            bool bReferenzTrue = false;
            TreeNode tnSchema = null;
            TreeNode tnOa = null;
            TreeNode tn = explorerDialogBaum.SelectedNode;
            Object eintragNode = tn == null ? null : tn.Tag;
            ProfilEintrag pNode = null;
            bool profNode = false;
            if (tn != null && NavigatorObjekt.PrüfeTyp(eintragNode, typeof(ProfilEintrag)))
            {
                pNode = (ProfilEintrag)eintragNode;
                eintragNode = pNode.Eintrag;
            }
            int anzahlGewählt = explorerDialogRegister.SelectedItems.Count;
            Object eintragSl = anzahlGewählt > 0 ? explorerDialogRegister.SelectedItems[0].Tag : null;
            if (NavigatorObjekt.PrüfeTyp(eintragSl, typeof(ProfilEintrag)))
                eintragSl = (eintragSl as ProfilEintrag).Eintrag;
            if (explorerDialogBaum.Focused)
            {
                if (NavigatorObjekt.PrüfeTyp(eintragNode, typeof(TreeNode)) || NavigatorObjekt.PrüfeTyp(eintragNode, typeof(Objektart)))
                {
                    if (NavigatorObjekt.PrüfeTyp(eintragNode, typeof(TreeNode)))
                    {
                        // Placeholder selected: tnOa is the node the placeholder's entry wraps,
                        // and the placeholder's parent decides the type and where the new node
                        // goes.
                        tnOa = (TreeNode)eintragNode;
                        Object eintragEig = tn.Parent.Tag;
                        if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(ProfilEintrag)))
                            eintragEig = (eintragEig as ProfilEintrag).Eintrag;
                        if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(Objektart)))
                        {
                            oa = eintragEig as Objektart;
                            tnSchema = tn.Parent;
                            profNode = true;
                            bReferenzTrue = object.Equals((tnSchema.Tag as ProfilEintrag).Wert, 1);
                            // Adding under the type itself also marks the type as expandable.
                            SetzeErweiterbar(oa, true);
                        }
                        else if (NavigatorObjekt.PrüfeTyp(eintragEig, typeof(Eigenschaft)))
                        {
                            oa = ((Eigenschaft)eintragEig).GibAssoziation();
                            tnSchema = tn.Parent;
                            if (tnSchema.Parent != null)
                            {
                                Object objSP = tnSchema.Parent.Tag;
                                if (NavigatorObjekt.PrüfeTyp(objSP, typeof(ProfilEintrag)) && object.Equals((objSP as ProfilEintrag).Wert, 1))
                                    bReferenzTrue = true;
                            }
                        }
                    }
                    else
                    {
                        // Type node selected: it serves as both the owner of the new node and the
                        // schema node, and its own Wert gives bReferenzTrue.
                        tnOa = tn;
                        oa = eintragNode as Objektart;
                        tnSchema = tn;
                        profNode = true;
                        bReferenzTrue = object.Equals(pNode.Wert, 1);
                        SetzeErweiterbar(oa, true);
                    }
                }
            }
            else return;
            ProfilGeändert = true;
            if (oa != null)
            {
                // The key values are chosen here before the object is saved; the node text sid
                // starts as the type name followed by a dot.
                Fachobjekt laden = oa.GibInstanz();

                string sid = oa.GibName() + ".";
                int idn = 0;
                foreach (Eigenschaft ei in oa.GibEigenschaften(true))
                    if (ei.IstKennung())
                    {
                        switch (ei.GibTyp())
                        {
                            case eTyp.Ganzzahl:
                                // Integer keys take the first free number from 42 upward, tested
                                // as node text under tnSchema. Example: type X with nodes X.42 and
                                // X.43 → key 44, sid X.44. idn is not reset between key
                                // properties.
                                while (SucheNode(tnSchema, sid + (42 + idn)))
                                    idn++;
                                laden.Setze(ei.GibName(), AnyType.Erzeuge(42 + idn));
                                sid = sid + (42 + idn);
                                break;
                            case eTyp.ZEICHENKETTE:
                                // Text keys use undef_ plus the counter. Example: after the
                                // integer key above, a second text key is tested as X.44undef_2,
                                // because sid and idn carry over.
                                while (SucheNode(tnSchema, sid + "undef_" + idn))
                                    idn++;
                                laden.Setze(ei.GibName(), AnyType.Erzeuge("undef_" + idn));
                                sid = sid + "undef_" + idn;
                                break;
                            default: break;
                        }
                    }
                    else if (ei.IstLangtext())
                        switch (ei.GibTyp())
                        {
                            // Long-text properties get placeholder values: 0 for integers,
                            // <undefiniert> for texts.
                            case eTyp.Ganzzahl:
                                laden.Setze(ei.GibName(), AnyType.Erzeuge(0));
                                break;
                            case eTyp.ZEICHENKETTE:
                                laden.Setze(ei.GibName(), AnyType.Erzeuge("<undefiniert>"));
                                break;
                            default: break;
                        }
                // The object is saved under sid before any node for it is created.
                SpeichereObjekt(laden, sid, true);
                ProfilEintrag pe = new ProfilEintrag(laden, EintragArt.Fachobjekt);
                pe.Wert = bReferenzTrue ? 1 : 0;
                bool erweiterbar = IstErweiterbar(oa);
                TreeNode tnAdd = ErzeugeUnterKnoten(tnSchema, pe, sid, !bReferenzTrue, true, true, true);

                // When the entry was added under a reference property, the type's own node also
                // gets the placeholder at index 0 if the type is expandable, plus a node for the
                // new object with value 1. Setting bReferenzTrue here makes the loop below create
                // the property nodes switched on as well.
                if (!profNode)
                {
                    if (erweiterbar)
                        if (!SucheNode(tnOa, extendText))
                        {
                            ProfilEintrag peExt = new ProfilEintrag(tnOa, EintragArt.KannNeu);
                            tnOa.Nodes.Insert(0, extendText).Tag = peExt;
                        }
                    if (!SucheNode(tnOa, sid))
                    {
                        pe = new ProfilEintrag(laden, EintragArt.Fachobjekt);
                        pe.Wert = 1;
                        bReferenzTrue = true;
                        ErzeugeUnterKnoten(tnOa, pe, sid, !bReferenzTrue, true, true, true);
                    }
                }
                // Every node of the type gets its next level built and, if the type is expandable,
                // a placeholder at index 0. Nodes under a property also get the new object, unless
                // a child with the same text already exists.
                foreach (TreeNode tnoa in GibObjektartKnoten(oa, true, false, "", true))
                {
                    ErstelleNächsteEbene(1, tnoa);
                    if (erweiterbar)
                        if (!SucheNode(tnoa, extendText))
                        {
                            ProfilEintrag peExt = new ProfilEintrag(tnOa, EintragArt.KannNeu);
                            tnoa.Nodes.Insert(0, extendText).Tag = peExt;
                        }
                    if (!SucheNode(tnoa, sid))
                    {
                        Object objTN = tnoa.Tag;
                        if (NavigatorObjekt.PrüfeTyp(objTN, typeof(ProfilEintrag)))
                            objTN = (objTN as ProfilEintrag).Eintrag;
                        if (NavigatorObjekt.PrüfeTyp(objTN, typeof(Eigenschaft)))
                        {
                            pe = new ProfilEintrag(laden, EintragArt.Fachobjekt);
                            pe.Wert = bReferenzTrue ? 1 : 0;
                            ErzeugeUnterKnoten(tnoa, pe, sid, !bReferenzTrue, true, true, true);
                        }
                    }
                }
                // The node created first, under tnSchema, becomes the selection.
                explorerDialogBaum.SelectedNode = tnAdd;
            }
        }

        /// <summary>
        /// Adds the coordinate reference system carried in the tag of the clicked MenuItem to the
        /// profile. It works on the instance returned by GibNavigator and does nothing without one
        /// or when the tag gives UNDEFINIERT.
        /// </summary>
        public static void srs_Add(Object sender, EventArgs e)
        {
            Navigator navig = GibNavigator;
            if (navig == null)
                return;
            eKoordRefSys addme = eKoordRefSys.Unbekannt;
            if (sender is MenuItem && NavigatorObjekt.PrüfeTyp((sender as MenuItem).Tag, typeof(eKoordRefSys)))
                addme = (eKoordRefSys)(sender as MenuItem).Tag;
            if (addme == eKoordRefSys.Unbekannt)
                return;
            TreeNode tnSRS = null;
            // Only the first root node with this text is used. The system is skipped if that node
            // already has a child for it.
            foreach (TreeNode tn in navig.explorerDialogBaum.Nodes)
            {
                if (tn.Text == "Koordinatenreferenzsystem")
                {
                    tnSRS = tn;
                    foreach (TreeNode tn2 in tn.Nodes)
                        if (NavigatorObjekt.PrüfeTyp(tn2.Tag, typeof(ProfilEintrag)))
                        {
                            ProfilEintrag srsTN = (ProfilEintrag)tn2.Tag;
                            if (NavigatorObjekt.PrüfeTyp(srsTN.Eintrag, typeof(eKoordRefSys)) && (eKoordRefSys)srsTN.Eintrag == addme)
                                return;
                        }
                }
                if (tnSRS != null)
                    break;
            }
            if (tnSRS == null)
                return;
            navig.profilGeändert = true;
            // The system is added to the ArrayList wrapped by the root entry, at most once. That
            // entry must be of kind KoordRefSys.
            if (NavigatorObjekt.PrüfeTyp(tnSRS.Tag, typeof(ProfilEintrag)))
            {
                ProfilEintrag proEin = (ProfilEintrag)tnSRS.Tag;
                if (NavigatorObjekt.PrüfeTyp(proEin.Eintrag, typeof(ArrayList)) && proEin.Typ == EintragArt.KoordRefSys)
                {
                    ArrayList srsLis = (ArrayList)proEin.Eintrag;
                    if (!srsLis.Contains(addme))
                        srsLis.Add(addme);
                }
            }
            // A child node for the system is only added when bShowSrsFbvNodes is set. Otherwise
            // only the list refresh shows the change.
            if (navig.bShowSrsFbvNodes)
            {
                TreeNode tnNeu = new TreeNode(Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)addme));
                tnNeu.Tag = new ProfilEintrag(addme, EintragArt.KoordRefSys);
                tnSRS.Nodes.Add(tnNeu);
            }
            navig.FrischeRegisterAuf(tnSRS);
        }

        /// <summary>
        /// Removes coordinate reference systems from the profile. With the tree focused, the
        /// selected system node is removed and its parent supplies the list. Otherwise every system
        /// among the selected list items is removed, and the selected tree node is taken as the
        /// parent.
        /// </summary>
        private void srs_Remove(Object sender, EventArgs e)
        {
            if (!NavigatorObjekt.PrüfeTyp(sender, typeof(MenuItem)))
                return;
            TreeNode tnToRemove = explorerDialogBaum.SelectedNode;
            TreeNode tnParent = tnToRemove;
            eKoordRefSys removeme = eKoordRefSys.Unbekannt;
            ArrayList removeSrs = new ArrayList();
            bool aktuellEntfernen = false;
            if (explorerDialogBaum.Focused)
            {
                if (NavigatorObjekt.PrüfeTyp(tnToRemove.Tag, typeof(ProfilEintrag)))
                {
                    ProfilEintrag pEin = (ProfilEintrag)tnToRemove.Tag;
                    if (pEin.Typ == EintragArt.KoordRefSys && NavigatorObjekt.PrüfeTyp(pEin.Eintrag, typeof(eKoordRefSys)))
                    {
                        removeme = (eKoordRefSys)pEin.Eintrag;
                        removeSrs.Add(removeme);
                    }
                }
                tnParent = tnToRemove.Parent;
                aktuellEntfernen = true;
            }
            else
            {
                foreach (ListViewItem lv in explorerDialogRegister.SelectedItems)
                    if (NavigatorObjekt.PrüfeTyp(lv.Tag, typeof(ProfilEintrag)))
                    {
                        ProfilEintrag pEin = (ProfilEintrag)lv.Tag;
                        if (pEin.Typ == EintragArt.KoordRefSys && NavigatorObjekt.PrüfeTyp(pEin.Eintrag, typeof(eKoordRefSys)))
                        {
                            removeme = (eKoordRefSys)pEin.Eintrag;
                            removeSrs.Add(removeme);
                        }
                    }
            }
            if (NavigatorObjekt.PrüfeTyp(tnParent.Tag, typeof(ProfilEintrag)))
            {
                ProfilEintrag pEin = (ProfilEintrag)tnParent.Tag;
                if (NavigatorObjekt.PrüfeTyp(pEin.Eintrag, typeof(ArrayList)) && pEin.Typ == EintragArt.KoordRefSys)
                {
                    ArrayList srsLis = pEin.Eintrag as ArrayList;
                    foreach (eKoordRefSys remME in removeSrs)
                        while (srsLis.Contains(remME))
                            srsLis.Remove(remME);
                }
            }

            // The profile is marked changed even when nothing matched.
            profilGeändert = true;
            if (aktuellEntfernen)
            {
                // The parent is selected before the node is removed, so the selection never points
                // to a detached node.
                explorerDialogBaum.SelectedNode = tnParent;
                tnParent.Nodes.Remove(tnToRemove);
            }
            else FrischeRegisterAuf(tnParent);
        }

        #endregion
    }
}
