/*
 * Handles the editing side of the catalogue tree: RegistriereÄnderung receives value changes
 * raised by the tree, writes them into the ProfilEintrag attached to the node and into its
 * Besitzer, refreshes the property pages and recolours the node. ErstelleNächsteEbene builds child
 * nodes lazily, and a node's Tag decides the branch: Fachobjekt and Objektart nodes get property
 * children, Eigenschaft nodes get their referenced objects or admitted subtypes, a SortedList
 * yields one node per object type, and an ArrayList yields version or reference-system entries.
 * For profile nodes, GibEigenschaftsEnumerator collects the chain of Eigenschaft ancestors, and
 * IstInEnumerator positions the returned Enumerator on the current property, so the Profil queries
 * that follow can be asked by path instead of by bare property. GibAlleUnterklassen and
 * TesteAufObjektart are helpers that decide which association targets are admitted and whether a
 * node hangs below an object type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Oklabi_NET;

namespace OKSTRAWerkzeug
{
    public partial class Navigator : ExplorerDialog
    {
        /// <summary>
        /// Event wird im NavigatorBaum ausgelöst, wenn der Wert einer Profileigenschaft geändert wird
        /// </summary>
        /// <param name="o">geändertes Element</param>
        /// <param name="e">Enthält Art des Elements und neuen Wert</param>
        private void RegistriereÄnderung(object o, WertGeändertEventArgs e)
        {
            // Only ProfilEintrag tags are handled; changes on any other kind of node are ignored.
            // Inside, the type of Eintrag decides what the event refers to: the profile name, a
            // property restriction, an object-type cardinality or a business-object name.
            if (NavigatorObjekt.PrüfeTyp(o, typeof(ProfilEintrag)))
            {
                try
                {
                    ProfilEintrag profilEintrag = o as ProfilEintrag;
                    if (NavigatorObjekt.PrüfeTyp(profilEintrag.Eintrag, typeof(Profil)))
                    {
                        // Modifiziert is sticky: it is only recomputed while still false, so once
                        // a change is registered it stays set even if the user later types the
                        // original value back.
                        if (!profilEintrag.Modifiziert)
                            profilEintrag.Modifiziert = !(object.Equals(profilEintrag.Wert, e.Wert));
                        profilEintrag.Wert = e.Wert;
                        // Only a selected node whose label starts with "Profil " is relabelled, so
                        // the heading follows the new profile name; other selected nodes keep
                        // their text.
                        if (explorerDialogBaum.SelectedNode != null && explorerDialogBaum.SelectedNode.Text.StartsWith("Profil ")) // Überschrift bei Profil aktualisieren
                            explorerDialogBaum.SelectedNode.Text = "Profil " + e.Wert.ToString();
                    }
                    else if (NavigatorObjekt.PrüfeTyp(profilEintrag.Eintrag, typeof(Eigenschaft)))
                    {
                        // Property names the restriction that was edited. Every case follows one
                        // pattern: set Modifiziert once, pass it to Besitzer only if that is not
                        // yet modified, write the value to the entry and to Besitzer, then refresh
                        // the property pages of the selected node.
                        switch (profilEintrag.Property)
                        {
                            case EigenschaftProperty.minKard:
                            case EigenschaftProperty.maxKard:
                                // The cardinality defined by the catalogue itself, as [min, max];
                                // it is used below to decide whether the profile deviates from it.
                                ArrayList arList = (profilEintrag.Eintrag as Eigenschaft).GibKardinalitaet();
                                if (e.Typ == EintragArt.KardMin) // Min.-Kardinalität geändert
                                {
                                    if (!profilEintrag.Modifiziert)
                                    {
                                        profilEintrag.Modifiziert = !(object.Equals(profilEintrag.KardMin, e.Wert));
                                        if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                            profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                    }
                                    // The cast requires e.Wert to be a boxed int; a value of
                                    // another type throws here and ends in the catch block below.
                                    profilEintrag.KardMin = (int)e.Wert;
                                    if (profilEintrag.Besitzer != null)
                                        profilEintrag.Besitzer.KardMin = profilEintrag.KardMin;
                                    FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                }
                                else if (e.Typ == EintragArt.KardMax) // Max.-Kardinalität geändert
                                {
                                    if (!profilEintrag.Modifiziert)
                                    {
                                        profilEintrag.Modifiziert = !(object.Equals(profilEintrag.KardMax, e.Wert));
                                        if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                            profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                    }
                                    profilEintrag.KardMax = (int)e.Wert;
                                    if (profilEintrag.Besitzer != null)
                                        profilEintrag.Besitzer.KardMax = profilEintrag.KardMax;
                                    FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                }
                                // Colour rule: a maximum of 0 greys the node out as inactive, a
                                // cardinality equal to the catalogue default uses the tree's
                                // normal colour, and anything else uses kardColor. Example:
                                // catalogue [0, 1] with profile [1, 1] gives kardColor, and
                                // setting max to 0 gives inactiveColor. The colour is applied to
                                // the selected node, so the edited entry is expected to be the
                                // selected one.
                                explorerDialogBaum.SelectedNode.ForeColor =
                                    profilEintrag.KardMax == 0 ? inactiveColor : (((int)arList[0] == profilEintrag.KardMin && (int)arList[1] == profilEintrag.KardMax) ? explorerDialogBaum.ForeColor : kardColor);
                                break;
                            case EigenschaftProperty.minLaenge:
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.MinLaenge, e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                profilEintrag.MinLaenge = (int)e.Wert;
                                if (profilEintrag.Besitzer != null)
                                {
                                    // When the owner has neither a minimum nor a maximum length,
                                    // its maximum is first lifted to int.MaxValue. This is the
                                    // same substitution used for 0/0 numeric lengths when entries
                                    // are built, so setting a minimum does not leave a maximum of
                                    // 0 behind.
                                    if (profilEintrag.Besitzer.MinLaenge == 0 && profilEintrag.Besitzer.MaxLaenge == 0)
                                        profilEintrag.Besitzer.MaxLaenge = int.MaxValue;
                                    profilEintrag.Besitzer.MinLaenge = profilEintrag.MinLaenge;
                                }
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                            case EigenschaftProperty.maxLaenge:
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.MaxLaenge, e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                profilEintrag.MaxLaenge = (int)e.Wert;
                                if (profilEintrag.Besitzer != null)
                                    profilEintrag.Besitzer.MaxLaenge = (int)e.Wert;
                                // For non-string types, a maximum length of 0 and a minimum length
                                // of 1 are linked. A max of 0 with an owner minimum of 0 raises
                                // both minimums to 1, and any other max with an owner minimum of 1
                                // lowers both back to 0. Example: max set to 0 with owner min 0
                                // gives min 1; max later set to 8 with owner min 1 gives min 0.
                                if (!(profilEintrag.Eintrag as Eigenschaft).GibTyp().Equals(eTyp.ZEICHENKETTE)) // Stringlänge verändern Minlänge!
                                {
                                    if (profilEintrag.MaxLaenge == 0)
                                    {
                                        if ((profilEintrag.Besitzer != null ? profilEintrag.Besitzer.MinLaenge : profilEintrag.MinLaenge) == 0)
                                        {
                                            profilEintrag.MinLaenge = 1;
                                            if (profilEintrag.Besitzer != null)
                                                profilEintrag.Besitzer.MinLaenge = 1;
                                        }
                                    }
                                    else if ((profilEintrag.Besitzer != null ? profilEintrag.Besitzer.MinLaenge : profilEintrag.MinLaenge) == 1)
                                    {
                                        profilEintrag.MinLaenge = 0;
                                        if (profilEintrag.Besitzer != null)
                                            profilEintrag.Besitzer.MinLaenge = 0;
                                    }
                                }
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                            case EigenschaftProperty.Muster:
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.Muster, e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                profilEintrag.Muster = (string)e.Wert;
                                if (profilEintrag.Besitzer != null)
                                    profilEintrag.Besitzer.Muster = profilEintrag.Muster;
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                            case EigenschaftProperty.Obergrenze:
                                // Maximum is read as a pair: index 0 holds the bound value and
                                // index 1 its flag (see ObergrenzeFlagge). An entry without its
                                // own pair takes the owner's Maximum before it is compared and
                                // written.
                                if (profilEintrag.Maximum == null && profilEintrag.Besitzer != null)
                                    profilEintrag.Maximum = profilEintrag.Besitzer.Maximum;
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.Maximum[0], e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                // Index 0 receives the new bound as given, written into both the
                                // entry's and the owner's Maximum.
                                profilEintrag.Maximum[0] = e.Wert;
                                if (profilEintrag.Besitzer != null)
                                    profilEintrag.Besitzer.Maximum[0] = e.Wert;
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                            case EigenschaftProperty.ObergrenzeFlagge:
                                if (profilEintrag.Maximum == null && profilEintrag.Besitzer != null)
                                    profilEintrag.Maximum = profilEintrag.Besitzer.Maximum;
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.Maximum[1], e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                // The flag is cast to bool, so e.Wert must be a boxed bool here.
                                profilEintrag.Maximum[1] = (bool)e.Wert;
                                if (profilEintrag.Besitzer != null)
                                    profilEintrag.Besitzer.Maximum[1] = e.Wert;
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                            case EigenschaftProperty.Untergrenze:
                                // Minimum mirrors Maximum: index 0 is the lower bound, index 1 its
                                // flag, and a missing pair is first taken over from Besitzer.
                                if (profilEintrag.Minimum == null && profilEintrag.Besitzer != null)
                                    profilEintrag.Minimum = profilEintrag.Besitzer.Minimum;
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.Minimum[0], e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                profilEintrag.Minimum[0] = e.Wert;
                                if (profilEintrag.Besitzer != null)
                                    profilEintrag.Besitzer.Minimum[0] = e.Wert;
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                            case EigenschaftProperty.UntergrenzeFlagge:
                                if (profilEintrag.Minimum == null && profilEintrag.Besitzer != null)
                                    profilEintrag.Minimum = profilEintrag.Besitzer.Minimum;
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.Minimum[1], e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                profilEintrag.Minimum[1] = e.Wert;
                                if (profilEintrag.Besitzer != null)
                                    profilEintrag.Besitzer.Minimum[1] = e.Wert;
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                            // fachid holds the Verweistyp of an association (only keys or only
                            // instances), the same value ErstelleNächsteEbene reads from the
                            // profile.
                            case EigenschaftProperty.fachid:
                                if (!profilEintrag.Modifiziert)
                                {
                                    profilEintrag.Modifiziert = !(object.Equals(profilEintrag.Fachid, e.Wert));
                                    if (profilEintrag.Besitzer != null && !profilEintrag.Besitzer.Modifiziert)
                                        profilEintrag.Besitzer.Modifiziert = profilEintrag.Modifiziert;
                                }
                                // The cast requires e.Wert to be a Verweistyp.
                                profilEintrag.Fachid = (Verweistyp)e.Wert;
                                if (profilEintrag.Besitzer != null)
                                    profilEintrag.Besitzer.Fachid = (Verweistyp)e.Wert;
                                FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                                break;
                        }
                    }
                    else if (NavigatorObjekt.PrüfeTyp(profilEintrag.Eintrag, typeof(Objektart)))
                    {
                        // For object-type entries the change is not passed on to a Besitzer, and
                        // the node colour is not recomputed here.
                        if (e.Typ == EintragArt.KardMin) // Min.-Kardinalität geändert
                        {
                            if (!profilEintrag.Modifiziert)
                            {
                                profilEintrag.Modifiziert = !(object.Equals(profilEintrag.KardMin, e.Wert));
                            }
                            profilEintrag.KardMin = (int)e.Wert;
                            FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                        }
                        else if (e.Typ == EintragArt.KardMax) // Max.-Kardinalität geändert
                        {
                            if (!profilEintrag.Modifiziert)
                            {
                                profilEintrag.Modifiziert = !(object.Equals(profilEintrag.KardMax, e.Wert));
                            }
                            profilEintrag.KardMax = (int)e.Wert;
                            FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                        }
                    }
                    else if (NavigatorObjekt.PrüfeTyp(profilEintrag.Eintrag, typeof(Fachobjekt)))
                    {
                        Fachobjekt fo = profilEintrag.Eintrag as Fachobjekt;
                        // A business-object rename arrives with both names: AlterWert is used to
                        // find the tree nodes still labelled with the old name, and Wert is the
                        // new label.
                        string alterName = (string)e.AlterWert;
                        string neuerName = (string)e.Wert;
                        ArrayList aList = GibObjektartKnoten(fo.GibObjektart(), false, true, alterName, false);
                        try
                        {
                            // BeginUpdate suspends redrawing while many labels change; the finally
                            // block makes EndUpdate run even if relabelling throws, otherwise the
                            // tree would stay frozen.
                            this.explorerDialogBaum.BeginUpdate();
                            foreach (TreeNode tn in aList)
                                tn.Text = neuerName;
                        }
                        finally { this.explorerDialogBaum.EndUpdate(); }
                        // The object itself is renamed only after the tree labels have been
                        // updated.
                        BenenneObjektUm(fo, alterName, neuerName);
                    }
                }
                catch (Exception ex)
                {
                    // Ausnahme supplies its own message text through GibMeldungstext; other
                    // exceptions fall back to Message. e.Wert may be null, hence the
                    // null-conditional when building the text.
                    string meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message;
                    OKSTRAWerkzeug.MessageBoxShow("Fehler bei Änderung einer Profileigenschaft " + e.Wert?.ToString() + " Meldung lautet:\n" + meldung,
                        "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                }
            }
        }

        /// <summary>
        /// True when the node's parent stands for an object type, either directly as Objektart or
        /// wrapped in a ProfilEintrag. A null node or a root node gives false, and passing
        /// knoten.Parent checks the grandparent instead.
        /// </summary>
        private bool TesteAufObjektart(TreeNode knoten)
        {
            if (knoten != null && knoten.Parent != null)
                if (!NavigatorObjekt.PrüfeTyp(knoten.Parent.Tag, typeof(ProfilEintrag)))
                    return NavigatorObjekt.PrüfeTyp(knoten.Parent.Tag, typeof(Objektart));
                else
                    return NavigatorObjekt.PrüfeTyp((knoten.Parent.Tag as ProfilEintrag).Eintrag, typeof(Objektart));
            return false;
        }

        /// <summary>
        /// Decides whether the path in eigList, ending at prop, occurs in order in enumer; if so,
        /// enumer is left positioned on that element. eigList runs from the property nearest the
        /// node (index 0) to the root property (last index), as built by GibEigenschaftsEnumerator.
        /// Any null argument gives false.
        /// </summary>
        public static bool IstInEnumerator(Enumerator enumer, Eigenschaft prop, List<Eigenschaft> eigList)
        {
            if (enumer == null || prop == null || eigList == null)
                return false;
            int eigId = prop.GibOID();
            int idx = 0;
            bool rootUndHaupt = false;
            // rootUndHaupt marks a list that already starts with prop, which ErstelleNächsteEbene
            // arranges by inserting eig at index 0. In that case the path match alone locates
            // prop, and the separate search for prop below is skipped.
            if (eigList.Count > 0 && eigList[0].GibOID() == eigId)
                rootUndHaupt = true;

            bool haupt = false;
            // The search walks eigList backwards from the element just below the root, since the
            // root is where enumer starts. fundStellen starts at 1 because the root counts as
            // already matched.
            int listIdx = eigList.Count > 1 ? eigList.Count - 2 : -1; // ! Erste Eigenschaft ist immer wurzel
            int fundStellen = 1;
            int foundIdx = -1;

            Eigenschaft property;
            List<Eigenschaft> alleEigenschaften = new List<Eigenschaft>();
            List<int> indxLst = new List<int>();
            enumer.ZumAnfang();
            while (enumer.MoveNext())
            {
                property = (Eigenschaft)(enumer.Current);
                alleEigenschaften.Add(property);
                if (property.GibOID() == eigId)
                    indxLst.Add(idx);
                // Only the next expected OID is checked, so the path elements must appear in
                // enumeration order. When index 0 is matched, fundStellen equals eigList.Count and
                // foundIdx records its position. Example: for eigList [P, A, R] and enumer
                // yielding X, A, Y, P, A matches at 1 (fundStellen 2) and P at 3 (fundStellen 3 =
                // Count), so foundIdx is 3.
                if (listIdx > -1)
                {
                    if (property.GibOID() == eigList[listIdx].GibOID())
                    {
                        listIdx--;
                        fundStellen++;
                        if (fundStellen == eigList.Count)
                            foundIdx = idx;
                    }
                }
                else if (!rootUndHaupt && !haupt)
                {
                    // Once the path is used up and the list did not already start with prop, the
                    // next occurrence of prop completes the match at Count + 1. With a
                    // single-element list [A] that is not prop, listIdx starts at -1 and only prop
                    // is sought.
                    if (property.GibOID() == eigId)
                    {
                        haupt = true;
                        fundStellen++;
                        if (fundStellen == eigList.Count + 1)
                            foundIdx = idx;
                    }
                }

                idx++;
            }
            // indxLst records every position where prop occurs; if prop never occurs, a foundIdx
            // set by the path alone is discarded.
            int tmpIdx = indxLst.Count > 0 ? foundIdx : -1;
            if (tmpIdx != -1)
            {
                // The second pass rewinds and stops on the found element, returning true with it
                // as enumer's current item. Callers then hand enumer to the Profil queries instead
                // of the bare property.
                enumer.ZumAnfang();
                idx = 0;
                while (enumer.MoveNext())
                {
                    property = (Eigenschaft)(enumer.Current);
                    if (idx++ == tmpIdx)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Die nächste Ebene wird erstellt, wenn noch nicht vorhanden.
        /// Es wird nur Objektart oder ProfilEintrag mit ObjektArt o. Eig erwartet
        /// </summary>
        private void ErstelleNächsteEbene(int tiefe, TreeNode knoten)
        {
            // Builds at most two levels: a call with tiefe 0 creates the node's children and,
            // through tiefe 1, their children, while tiefe 2 returns at once. A node that already
            // has children is not rebuilt; its children are visited at tiefe + 1 instead, which
            // fills in the level beneath them.
            if (tiefe > 1 || knoten == null)
                return;
            if (knoten.Nodes.Count > 0)
            {
                foreach (TreeNode tnUnterknoten in knoten.Nodes)
                    ErstelleNächsteEbene(tiefe + 1, tnUnterknoten);
                return;
            }
            Object objekt = knoten.Tag;
            ProfilEintrag profilEintrag = null;
            // ProfilEintrag wraps the catalogue element. The branches below test the wrapped
            // Eintrag, and the wrapper is kept in profilEintrag for the colour rule and the list
            // case further down.
            if (NavigatorObjekt.PrüfeTyp(objekt, typeof(ProfilEintrag)))
            {
                // Typen wie bisher übergeben
                profilEintrag = (ProfilEintrag)objekt;
                objekt = profilEintrag.Eintrag;
            }

            TreeNode tnNeu = null;
            // Display options come from tool; without a tool, origin prefixes are shown, while
            // recursive objects and error checking are not.
            bool zeigeHerkunft = tool != null ? tool.ZeigeHerkunft : true;
            bool bZeigeRekursive = tool != null ? tool.ZeigeRekursive : false;
            bool bZeigeFehler = tool != null ? tool.ZeigeFehler : false;
            Eigenschaft rootProperty = null;
            Enumerator enumer = null;
            List<Eigenschaft> eigList = null;
            if (NavigatorObjekt.PrüfeTyp(objekt, typeof(Fachobjekt)) || NavigatorObjekt.PrüfeTyp(objekt, typeof(Objektart)))
            {
                Fachobjekt fo = null;
                Objektart oa = null;
                string aktObjName = "";
                bool bOaMode = false;
                Profil profil = null;
                bool isSchluesseltabelle = false;
                bool bZeigeKuenstlich = true;
                if (NavigatorObjekt.PrüfeTyp(objekt, typeof(Fachobjekt)))
                {
                    // Fachobjekt
                    fo = (Fachobjekt)objekt;
                    oa = fo.GibObjektart();
                    // With error display on, each property name is later searched in PrüfeObjekt's
                    // result with IndexOf to flag that property; an empty result switches flagging
                    // off further down.
                    aktObjName = bZeigeFehler ? PrüfeObjekt(fo) : "";
                    // A business object one or two levels below an object-type node takes the
                    // Schlüsseltabelle path, which creates no children outside object-type mode.
                    if (TesteAufObjektart(knoten) || TesteAufObjektart(knoten.Parent))
                        isSchluesseltabelle = true;
                }
                else
                {
                    // Objektart-Profil
                    oa = (Objektart)objekt;
                    bOaMode = true;
                    // In object-type mode, the profile being edited supplies cardinalities, bounds
                    // and admissions for the children.
                    isSchluesseltabelle = oa.IstSchluesseltabelle(); // nur so machbar
                    profil = EditiertesProfil;
                    // An object type shown below an Eigenschaft entry, that is an association
                    // target, is expanded only when IstKonzeptionell is true and no ancestor
                    // before the Schema node carries the same label. This stops endless recursion
                    // through associations that lead back to an ancestor.
                    if (knoten.Parent != null && NavigatorObjekt.PrüfeTyp(knoten.Parent.Tag, typeof(ProfilEintrag)) && NavigatorObjekt.PrüfeTyp((knoten.Parent.Tag as ProfilEintrag).Eintrag, typeof(Eigenschaft)))
                    {
                        bZeigeKuenstlich = oa.IstKonzeptionell();
                        if (bZeigeKuenstlich)
                        {
                            // Nsativbaum oder künstliche Eigenschafen werden nur direkt unter der Wurzel (Schema-Ebene) gezeigt
                            TreeNode knotenSchema;
                            string rootNodeName = knoten.Text;
                            knotenSchema = knoten;
                            while (knotenSchema.Parent != null)
                            {
                                knotenSchema = knotenSchema.Parent;
                                if (knotenSchema.Text.StartsWith("Schema"))
                                    break;
                                if (knotenSchema.Text == rootNodeName)
                                {
                                    // Es gibt eine Rekursion: unter der rekursiven Eigenschaft soll kein Unterbaum gezeigt werden
                                    bZeigeKuenstlich = false;
                                    break;
                                }
                            }
                        }
                        // For such targets, the Enumerator and property chain from the root
                        // property down to this node are fetched. Object types not below an
                        // Eigenschaft leave enumer, rootProperty and eigList null, so their
                        // children are read from the profile by property alone.
                        if (bZeigeKuenstlich)
                            enumer = GibEigenschaftsEnumerator(knoten, profil, out rootProperty, out eigList);
                    }
                }
                if (bZeigeKuenstlich)
                {
                    if (!isSchluesseltabelle)
                    {
                        // Without an error text nothing can be flagged, so error display is
                        // switched off for this node.
                        if (aktObjName.Length == 0)
                            bZeigeFehler = false;
                        ArrayList alleEigenschaften = oa.GibEigenschaften(true);
                        bool zeigeLeereRelationen = tool != null ? tool.ZeigeLeereRelationenBaum : true;
                        bool bZeigeInverse = tool != null ? tool.ZeigeInverse : true;
                        bool bVerberge_Implizite_Eigenschaft = tool != null ? (!tool.ZeigeImplizit) : true;

                        foreach (Eigenschaft eig in alleEigenschaften)
                        {
                            // In object-type mode, inverse and implicit properties are filtered by
                            // the tool settings, and IstKuenstlich properties are always left out.
                            if (bOaMode && ((eig.IstInvers() && !bZeigeInverse) || (eig.IstImplizit() && bVerberge_Implizite_Eigenschaft) || eig.IstKuenstlich()))
                                continue;

                            eTyp typ = eig.GibTyp();
                            // Equivalent to bOaMode || typ == Assoziation: below a business object
                            // only associations become child nodes, and other properties are not
                            // listed.
                            if (!(!bOaMode && typ != eTyp.Assoziation))
                            {
                                Objektart oAssoziation = typ == eTyp.Assoziation ? eig.GibAssoziation() : null;
                                string s = eig.GibName();
                                bool flagge = bZeigeFehler ? (aktObjName.IndexOf(s) >= 0) : false;
                                // An association whose target is not admitted is flagged, unless
                                // the owning type is admitted and at least one subclass of the
                                // target is. Example: target A not admitted but its subclass B
                                // admitted clears the flag.
                                if (bOaMode && zeigeLeereRelationen && typ == eTyp.Assoziation)
                                {
                                    flagge = !IstZugelassen(oAssoziation);
                                    if (flagge && IstZugelassen(oa))
                                    {
                                        ArrayList unterklassen = new ArrayList();
                                        GibAlleUnterklassen(oAssoziation, ref unterklassen);
                                        foreach (Objektart unterklasse in unterklassen)
                                        {
                                            if (IstZugelassen(unterklasse))
                                            {
                                                flagge = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A non-association property is flagged exactly when its owning
                                // object type is not admitted.
                                if (bOaMode && typ != eTyp.Assoziation)
                                {
                                    flagge = !IstZugelassen(oa);
                                }

                                // A property node is created when it is flagged, when empty
                                // relations are shown, or when the business object holds at least
                                // one value for it. In object-type mode, it is also created for
                                // every non-association and every association with an admitted
                                // target.
                                if (flagge || zeigeLeereRelationen || (fo != null && fo.Gib(s).GibAnzahl() > 0 || (bOaMode && (typ != eTyp.Assoziation || IstZugelassen(oAssoziation)))))
                                {
                                    string herkunft = zeigeHerkunft ? (eig.GibHerkunft().GibName() + ":") : "";

                                    // eig is put at the front of eigList only for the
                                    // IstInEnumerator call and removed right after, so the shared
                                    // list is unchanged for the next property in the loop. Without
                                    // a root property, eigList is null and the check returns
                                    // false.
                                    if (rootProperty != null)
                                        eigList.Insert(0, eig);
                                    bool isInEnumerator = IstInEnumerator(enumer, eig, eigList);
                                    if (rootProperty != null)
                                        eigList.RemoveAt(0);
                                    ProfilEintrag profEintrag = null;
                                    if (bOaMode)
                                    {
                                        // Profileintrag (nur im OkstraNavigator!!)
                                        profEintrag = new ProfilEintrag(eig, EintragArt.Eigenschaft);
                                        // When the path was found, the Profil queries receive the
                                        // positioned enumer, so they answer for this property
                                        // within its path; otherwise they are asked by the
                                        // property alone.
                                        ArrayList arList = isInEnumerator ? profil.GibKardinalitaet(enumer) : profil.GibKardinalitaet(eig);

                                        profEintrag.KardMin = (int)arList[0];
                                        profEintrag.KardMax = (int)arList[1];
                                        // Wert is stored as int 1 for admitted and 0 for flagged;
                                        // the colour rule later compares it with a boxed int 1.
                                        profEintrag.Wert = flagge ? 0 : 1;
                                        switch (typ)
                                        {
                                            case eTyp.Ganzzahl:
                                            case eTyp.LangeGanzzahl:
                                                profEintrag.Maximum = isInEnumerator ? profil.GibObergrenze(enumer) : profil.GibObergrenze(eig);
                                                profEintrag.Minimum = isInEnumerator ? profil.GibUntergrenze(enumer) : profil.GibUntergrenze(eig);
                                                break;
                                            case eTyp.Zahl:
                                            case eTyp.Kommazahl:
                                                profEintrag.Maximum = isInEnumerator ? profil.GibObergrenze(enumer) : profil.GibObergrenze(eig);
                                                profEintrag.Minimum = isInEnumerator ? profil.GibUntergrenze(enumer) : profil.GibUntergrenze(eig);
                                                profEintrag.MaxLaenge = isInEnumerator ? profil.GibLaenge(enumer) : profil.GibLaenge(eig);
                                                profEintrag.MinLaenge = isInEnumerator ? profil.GibLaengeMin(enumer) : profil.GibLaengeMin(eig);
                                                // For numeric types, lengths of 0/0 become an
                                                // unlimited maximum (int.MaxValue); string lengths
                                                // are taken as read.
                                                if (profEintrag.MinLaenge == 0 && profEintrag.MaxLaenge == 0)
                                                    profEintrag.MaxLaenge = int.MaxValue;
                                                break;
                                            case eTyp.ZEICHENKETTE:
                                                profEintrag.Muster = isInEnumerator ? profil.GibMuster(enumer) : profil.GibMuster(eig);
                                                profEintrag.MinLaenge = isInEnumerator ? profil.GibLaengeMin(enumer) : profil.GibLaengeMin(eig);
                                                profEintrag.MaxLaenge = isInEnumerator ? profil.GibLaenge(enumer) : profil.GibLaenge(eig);
                                                break;
                                            case eTyp.Assoziation:
                                                // Fachid is set only when the profile restricts
                                                // references to keys or to instances; otherwise the
                                                // entry keeps its own Fachid.
                                                Verweistyp profVerweisTp = Verweistyp.Unbekannt;
                                                if (isInEnumerator)
                                                {
                                                    if (profil.ErlaubtNurFachkennung(enumer))
                                                        profVerweisTp = Verweistyp.NurKennungen;
                                                    else if (profil.ErlaubtNurFachobjekt(enumer))
                                                        profVerweisTp = Verweistyp.NurInstanzen;
                                                }
                                                else
                                                {
                                                    if (profil.ErlaubtNurFachkennung(eig))
                                                        profVerweisTp = Verweistyp.NurKennungen;
                                                    else if (profil.ErlaubtNurFachobjekt(eig))
                                                        profVerweisTp = Verweistyp.NurInstanzen;
                                                }
                                                if (!(profVerweisTp.Equals(Verweistyp.Unbekannt)))
                                                    profEintrag.Fachid = profVerweisTp;
                                                break;
                                        }
                                    }
                                    // In object-type mode the node carries the ProfilEintrag,
                                    // otherwise the bare Eigenschaft; each new node is expanded
                                    // one level further.
                                    tnNeu = ErzeugeUnterKnoten(knoten, bOaMode ? (Object)profEintrag : (Object)eig, herkunft + s, flagge, true, bOaMode);
                                    ErstelleNächsteEbene(tiefe + 1, tnNeu);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (bOaMode)
                        {
                            try
                            {
                                tnNeu = EnumeriereTabelle(knoten, tiefe, tnNeu, oa, null, null, profil, eigList);
                            }
                            catch (Exception) { } // Schlüsseltabelle nicht gefunden o.ä.
                        }
                    }
                }
            }
            else if (NavigatorObjekt.PrüfeTyp(objekt, typeof(Eigenschaft)))
            {
                // An Eigenschaft whose parent is a business object shows the values that object
                // holds for it: referenced objects for associations and a coordinate node for
                // single coordinates. Other types get no children.
                if (NavigatorObjekt.PrüfeTyp(knoten.Parent.Tag, typeof(Fachobjekt)))
                {
                    // Eigenschaft im Fachobjekt
                    Fachobjekt fo = (Fachobjekt)knoten.Parent.Tag;
                    string aktObjName = bZeigeFehler ? PrüfeObjekt(fo) : "";
                    string eigName = ((Eigenschaft)objekt).GibName();
                    AnyType value = fo.Gib(eigName);
                    eTyp typ = value.GibTyp();

                    if (typ == eTyp.Assoziation)
                    {
                        bool flagge = (bZeigeFehler ? aktObjName.Length > 0 : false);
                        if (!value.IstMehrwertig())
                        {
                            Fachobjekt foSub = value.Gib<Fachobjekt>();
                            // A referenced object that already appears higher up the path is
                            // expanded only when recursive display is on. Otherwise the node keeps
                            // just the object's id in Tag and a grey background, which ends the
                            // branch.
                            bool suchRekursiv = bZeigeRekursive || !FindeRekursion(knoten, foSub);
                            tnNeu = ErzeugeUnterKnoten(knoten, suchRekursiv ? foSub : null, GibKnotenName(foSub), flagge, true, false);
                            if (suchRekursiv)
                            {
                                ErstelleNächsteEbene(tiefe + 1, tnNeu);
                            }
                            else
                            {
                                tnNeu.Tag = GibKnotenId(foSub);
                                tnNeu.BackColor = Color.LightGray;
                            }
                        }
                        else // Mehrwertig
                        {
                            // Multivalued associations are read as a Hashtable when unordered and
                            // as an ArrayList when ordered; EnumeriereKnoten creates one node per
                            // referenced object.
                            if (!value.IstGeordnet())
                            {
                                EnumeriereKnoten(value.Gib<Fachobjekt, Hashtable>().GetEnumerator(), knoten, tiefe, bZeigeRekursive, false, flagge, false);
                            }
                            else
                            {
                                EnumeriereKnoten(value.Gib<Fachobjekt, ArrayList>().GetEnumerator(), knoten, tiefe, bZeigeRekursive, false, flagge, false);
                            }
                        }
                    }
                    else if (typ == eTyp.KOORDINATE)
                    {
                        bool flagge = (bZeigeFehler ? aktObjName.Length > 0 : false);
                        // Only single coordinates get a child node; multivalued coordinates are
                        // not shown.
                        if (!value.IstMehrwertig())
                        {
                            Koordinate foKoord = value.Gib<Koordinate>();
                            tnNeu = ErzeugeUnterKnoten(knoten, foKoord, "Koordinate", flagge, true, false);
                            ErstelleNächsteEbene(tiefe + 1, tnNeu);
                        }
                    }
                }
                else if (TesteAufObjektart(knoten))
                {
                    // Eigenschaft im ObjektenartProfil
                    Eigenschaft eig = objekt as Eigenschaft;
                    // Under an object-type profile, an association lists the target's subtypes
                    // from the edited profile, and the node itself is recoloured by its
                    // cardinality.
                    Profil profil = EditiertesProfil;
                    if (profil != null)
                    {
                        ArrayList kard;
                        if (eig.GibTyp() == eTyp.Assoziation)
                        {
                            // Assoziation
                            Objektart oAssoziation = eig.GibAssoziation();
                            enumer = GibEigenschaftsEnumerator(knoten, profil, out rootProperty, out eigList);
                            if (oAssoziation.IstSchluesseltabelle())
                            {
                                try
                                {
                                    tnNeu = EnumeriereTabelle(knoten, tiefe, tnNeu, oa: null, asso: eig, eigEnumer: enumer, prof: profil, eigList: eigList);
                                }
                                catch (Exception) { } // Schlüsseltabelle nicht gefunden o.ä.
                            }
                            else
                            {
                                // Objektnamen aus Profil (für Unterobjektarten der Assoziation) entnehmen
                                SortedList slOaList = new SortedList();
                                // GibSubklassen fills slOaList with object[] values, where [0] is
                                // the Objektart and [1] a bool; only entries whose bool is true
                                // become nodes.
                                GibSubklassen(oAssoziation, ref slOaList);
                                IDictionaryEnumerator slOaListEnumerator = slOaList.GetEnumerator();
                                while (slOaListEnumerator.MoveNext())
                                {
                                    object[] oArray = (object[])slOaListEnumerator.Value;
                                    if ((bool)oArray[1])
                                    {
                                        Objektart oa = oArray[0] as Objektart;
                                        ProfilEintrag oaEintrag = new ProfilEintrag(oa, EintragArt.Objektart);
                                        // IstInEnumerator is called for every subtype,
                                        // repositioning enumer before it is passed to the
                                        // IstZugelassen query.
                                        bool isInEnumerator = IstInEnumerator(enumer, eig, eigList);
                                        // A subtype is flagged when it is not admitted in general
                                        // or not admitted by the profile for this property.
                                        bool flagge = !IstZugelassen(oa) || !(isInEnumerator ? profil.IstZugelassen<Objektart>(oa, enumer) : profil.IstZugelassen<Objektart>(oa, eig));
                                        oaEintrag.Wert = flagge ? 0 : 1;

                                        string s = oa.GibName();
                                        tnNeu = ErzeugeUnterKnoten(knoten, oaEintrag, s, flagge, true, true);
                                        ErstelleNächsteEbene(tiefe + 1, tnNeu);
                                    }
                                }
                            }
                        }
                        kard = eig.GibKardinalitaet();
                        // Same colour rule as in RegistriereÄnderung, with one addition: an entry
                        // whose Wert is not the int 1 is also shown inactive. The entry is the
                        // ProfilEintrag taken from knoten.Tag at the top.
                        knoten.ForeColor = profilEintrag.KardMax == 0 || !object.Equals(profilEintrag.Wert, 1) ? inactiveColor : (((int)kard[0] == profilEintrag.KardMin && (int)kard[1] == profilEintrag.KardMax) ? explorerDialogBaum.ForeColor : kardColor);
                    }
                }
            }
            else if (NavigatorObjekt.PrüfeTyp(objekt, typeof(SortedList)))
            {
                // A SortedList tag holds StatusListe values, one per object type, each giving the
                // admission flag and cardinality for a child node.
                SortedList slOaList = (SortedList)objekt;
                if (slOaList != null)
                {
                    bool zeigeLeereRelationen = tool != null ? tool.ZeigeLeereRelationenBaum : true;
                    IDictionaryEnumerator slOaListEnumerator = slOaList.GetEnumerator();
                    while (slOaListEnumerator.MoveNext())
                    {
                        StatusListe statusliste = (StatusListe)slOaListEnumerator.Value;
                        Objektart oa = statusliste.Objektart;
                        if (zeigeLeereRelationen || statusliste.Flagge)
                        {
                            string s = oa.GibName();
                            ZeigeStatustext2(knoten.Text + " : " + s);
                            ProfilEintrag oaEintrag = new ProfilEintrag(oa, EintragArt.Objektart);
                            oaEintrag.Wert = statusliste.Flagge ? 1 : 0;
                            oaEintrag.KardMin = statusliste.KardMin;
                            oaEintrag.KardMax = statusliste.KardMax;
                            tnNeu = ErzeugeUnterKnoten(knoten, oaEintrag, s, !statusliste.Flagge, true, true);
                            // oaNodeTable maps object-type names to their nodes. A name that
                            // appears twice throws, and the exception leaves this method, so
                            // building stops there.
                            if (oaNodeTable.ContainsKey(s))
                                throw new Exception("Objektart " + s + " kommt mehrfach vor.");
                            else
                                oaNodeTable[s] = tnNeu;
                            ErstelleNächsteEbene(tiefe + 1, tnNeu);
                        }
                    }
                    // Clears the status text shown while the object types were added.
                    ZeigeStatustext2("");
                }
            }
            else if (NavigatorObjekt.PrüfeTyp(objekt, typeof(ArrayList)) && bShowSrsFbvNodes == true)
            {
                ArrayList inhalt = objekt as ArrayList;
                // List nodes are filled only for version or reference-system entries and only when
                // the list is not empty; any other entry type returns without children.
                if (inhalt.Count > 0 && profilEintrag != null)
                {
                    EintragArt et = profilEintrag.Typ;
                    if (et != EintragArt.FblVersion && et != EintragArt.KoordRefSys)
                    {
                        objekt = null;
                        return;
                    }
                    IEnumerator enumArray = inhalt.GetEnumerator();
                    while (enumArray.MoveNext())
                    {
                        string displayText;
                        if (et == EintragArt.FblVersion)
                            displayText = (enumArray.Current as FblVersion).GibText();
                        else
                        {
                            eKoordRefSys koordRefSys = (eKoordRefSys)enumArray.Current;
                            // Reference systems are shown by the text that Umgebung holds for
                            // their enumeration value.
                            displayText = Umgebung.GibTextZuWert(eAufzaehlungen.OloKoordRefSys, (int)koordRefSys);
                        }
                        // These value nodes are not expanded further.
                        ErzeugeUnterKnoten(knoten, new ProfilEintrag(enumArray.Current, et),
                         displayText, false, true, true, false);
                    }
                }
            }
        } // ErstelleNächsteEbene

        /// <summary>
        /// Enumerator, der zur Rootproperty (root des anzeigenden Baumes) führt zurück geben
        /// </summary>
        /// <param name="knoten">Treenode, dessen Eigenschaft geliefert wird</param>
        /// <param name="prof">Oklahi-Profil</param>
        /// <param name="rootProperty">Rootproperty des anzeigenden Baumes</param>
        private Enumerator GibEigenschaftsEnumerator(TreeNode knoten, Profil prof, out Eigenschaft rootProperty, out List<Eigenschaft> eigList)
        {
            // Both out values stay null unless an Eigenschaft entry is found among the ancestors.
            rootProperty = null;
            eigList = null;
            if (knoten == null || prof == null)
                return null;

            TreeNode tn = knoten;
            Enumerator result = null;
            // Walks from the parent up to the root, so knoten's own tag is never included. eigList
            // receives the Eigenschaft entries nearest first, and rootProperty ends as the topmost
            // one. Example: for Schema > A > propX > B > propY > C, a call on C yields eigList
            // [propY, propX] and rootProperty propX.
            while (tn.Parent != null)
            {
                tn = tn.Parent;
                if (NavigatorObjekt.PrüfeTyp(tn.Tag, typeof(ProfilEintrag)) && NavigatorObjekt.PrüfeTyp((tn.Tag as ProfilEintrag).Eintrag, typeof(Eigenschaft)))
                {
                    Eigenschaft ei = (tn.Tag as ProfilEintrag).Eintrag as Eigenschaft;
                    rootProperty = ei;
                    if (eigList == null)
                        eigList = new List<Eigenschaft>();
                    eigList.Add(ei);
                }
            }
            // The Enumerator covers the profile's properties below the root property;
            // IstInEnumerator later searches the path within it.
            if (rootProperty != null)
                result = prof.GibEigenschaften(rootProperty);
            return result;
        }

        /// <summary>
        /// Adds all direct and indirect subclasses of oa to liste, deepest first, without adding oa
        /// itself. A class already in liste is not descended again, so shared subclasses are added
        /// only once. Example: A with subclass B, which has subclass C, gives [C, B].
        /// </summary>
        public static void GibAlleUnterklassen(Objektart oa, ref ArrayList liste)
        {
            if (!liste.Contains(oa))
            {
                foreach (Objektart unter in oa.GibUnterobjektarten())
                {
                    GibAlleUnterklassen(unter, ref liste);
                    if (!liste.Contains(unter))
                        liste.Add(unter);
                }
            }
        }

    } // class Navigator
}
