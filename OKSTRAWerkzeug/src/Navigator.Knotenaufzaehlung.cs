/*
 * Fills the navigator tree with child nodes for lookup-table entries and for objects supplied by
 * an enumerator. The first EnumeriereTabelle works out the target object type from a profile and
 * either an object type or an association. It then either passes key lists to the second overload,
 * which creates one node per key, or copies object nodes already listed under that type in
 * oaNodeTable. Loaded objects are cached in Fachobjekte under "name@versiontext" together with an
 * ownership flag, and objects taken from the type are moved into a per-version Datenbestand kept
 * in Datenbestände. EnumeriereKnoten adds nodes in blocks, parks the unfinished enumerator in a
 * green placeholder node, and greys out objects that already occur among their ancestors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Oklabi_NET;
using Version = Oklabi_NET.Version;


namespace OKSTRAWerkzeug
{
    public partial class Navigator : ExplorerDialog
    {

        /// <summary>
        /// Returns the last node it created, or the incoming neuerKnoten when nothing was added.
        /// </summary>
        private TreeNode EnumeriereTabelle(TreeNode knoten, int tiefe, TreeNode neuerKnoten,
                                           Objektart oa, Eigenschaft asso, Enumerator eigEnumer, Profil prof, List<Eigenschaft> eigList)
        {
            if (prof == null) return neuerKnoten;
            // Without an object type the target type must come from asso.GibAssoziation(), so an
            // association is required; otherwise no node is added.
            if (oa == null && (asso == null || ( asso != null && asso.GibTyp() != eTyp.Assoziation ) )) return neuerKnoten;
            Objektart zielObjektart = oa;
            TreeNode knotenZugelassen = null;
            // For an association whose target type is extendable, finds the first target-type node
            // whose parent wraps a SortedList; it later receives each entry as schemaKnoten in the
            // second overload.
            if (oa == null)
            {
                zielObjektart = asso.GibAssoziation();
                if (zielObjektart.IstErweiterbar())
                {
                    ArrayList erweiterungsKnoten = GibObjektartKnoten(zielObjektart, true, false, null, false);
                    foreach (TreeNode erweiterungsKnoten2 in erweiterungsKnoten)
                    {
                        object tag = erweiterungsKnoten2.Tag;
                        // Tags may wrap the real entry in a ProfilEintrag, so it is unwrapped
                        // before the type check.
                        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag))) tag = (tag as ProfilEintrag).Eintrag;
                        if (NavigatorObjekt.PrüfeTyp(tag, typeof(Objektart)))
                        {
                            object tagParent = erweiterungsKnoten2.Parent.Tag;
                            if (NavigatorObjekt.PrüfeTyp(tagParent, typeof(ProfilEintrag)) && 
                                NavigatorObjekt.PrüfeTyp((tagParent as ProfilEintrag).Eintrag, typeof(SortedList)))
                            {
                                knotenZugelassen = erweiterungsKnoten2;
                                break;
                            }
                        }
                    }
                }
            }
            else if (oa.IstErweiterbar())
            {
                ProfilEintrag pEintrag_Extend = null;
                // SucheNode keeps the extendText placeholder from being inserted again when the
                // node is expanded a second time; index 0 keeps it at the top.
                if (IstErweiterbar(oa) && !SucheNode(knoten, extendText))
                {
                    pEintrag_Extend = new ProfilEintrag(knoten, EintragArt.KannNeu);
                    knoten.Nodes.Insert(0, extendText).Tag = pEintrag_Extend;
                }
            }
            if (zielObjektart != null && zielObjektart.IstSchluesseltabelle())
            {
                // Either keys are read from the type and the profile (profile lookup, or no
                // oaNodeTable), or object nodes already listed under the target type's node in
                // oaNodeTable are copied.
                if (bLookupProfile || oaNodeTable == null)
                {
                    AnyType keys = zielObjektart.GibKennungen();
                    // When the association is covered by the enumerator, the profile is asked for
                    // its keys through eigEnumer; otherwise it is asked through the association
                    // itself.
                    AnyType keysProfil = IstInEnumerator(eigEnumer, asso, eigList) ? prof.GibKennungen(zielObjektart, eigEnumer) : prof.GibKennungen(zielObjektart, asso);
                    // The first pass lists every key of the type and uses keysProfil only to
                    // decide whether each key is allowed. The second pass, with bProfile true,
                    // adds the profile's own keys. Keys already present as node text are skipped
                    // by the overload, so a key found in both lists appears once.
                    neuerKnoten = EnumeriereTabelle(false, knoten, tiefe, neuerKnoten, zielObjektart, asso, eigEnumer, prof, keys, keysProfil, knotenZugelassen, eigList);

                    // The type's key list is released once the first pass has used it.
                    keys.Vernichte(); keys = null;
                    if (keysProfil != null) 
                    {
                        if (keysProfil.GibAnzahl() > 0) neuerKnoten = EnumeriereTabelle(true, knoten, tiefe, neuerKnoten, zielObjektart, asso, eigEnumer, prof, keysProfil, null, knotenZugelassen, eigList);
                        keysProfil.Vernichte(); keysProfil = null;
                    }
                }
                else
                {
                    string zielName = zielObjektart.GibName();
                    bool bZielZugelassen = IstZugelassen(zielObjektart);
                    if (oaNodeTable.ContainsKey(zielName))
                    {
                        foreach (TreeNode zielNode in (oaNodeTable[zielName] as TreeNode).Nodes)
                        {
                            if (NavigatorObjekt.PrüfeTyp(zielNode.Tag, typeof(ProfilEintrag)) && (zielNode.Tag as ProfilEintrag).Typ == EintragArt.Fachobjekt)
                            {
                                Fachobjekt zielFObj = (zielNode.Tag as ProfilEintrag).Eintrag as Fachobjekt;
                                ProfilEintrag pEintragZiel = new ProfilEintrag(zielFObj, EintragArt.Fachobjekt);
                                // Starts from whether the target type itself is allowed. Under an
                                // Eigenschaft node, the parent's Wert must also equal the boxed
                                // int 1 and the profile must admit the object.
                                bool bZielGefunden = bZielZugelassen;
                                if (bZielGefunden && NavigatorObjekt.PrüfeTyp(knoten.Tag, typeof(ProfilEintrag)) &&
                                    (knoten.Tag as ProfilEintrag).Typ == EintragArt.Eigenschaft)
                                {
                                    bZielGefunden &= object.Equals((knoten.Tag as ProfilEintrag).Wert, 1);

                                    if (prof != null && bZielGefunden)
                                    {
                                        Eigenschaft ass = (knoten.Tag as ProfilEintrag).Eintrag as Eigenschaft;
                                        bool bInEnumer = IstInEnumerator(eigEnumer, ass, eigList);
                                        bZielGefunden &= bInEnumer ? prof.IstZugelassen<Fachobjekt>(zielFObj, eigEnumer) : prof.IstZugelassen<Fachobjekt>(zielFObj, ass);
                                    }
                                }
                                // Wert 1 marks the entry as allowed and 0 as not allowed; the node
                                // is flagged through !bZielGefunden.
                                pEintragZiel.Wert = bZielGefunden ? 1 : 0;

                                // The last argument carries over the added marking when the source
                                // node's ForeColor equals addedColor.
                                neuerKnoten = ErzeugeUnterKnoten(knoten, pEintragZiel, zielNode.Text, !bZielGefunden, true, true, zielNode.ForeColor.Equals(addedColor));
                                ErstelleNächsteEbene(tiefe + 1, neuerKnoten);
                            }
                        }
                    }
                    else
                    {
                        // Reached when the target type has no node in oaNodeTable.
                        throw new Exception("Objektart " + zielName + " wurde nicht gefunden.");
                    }
                }
            }
            return neuerKnoten;
        }


        private bool SucheNode(TreeNode knoten, string text)
        {
            foreach (TreeNode node in knoten.Nodes)
            {
                if (node.Text == text) return true;
            }
            return false;
        }


        /// <summary>
        /// Walks the key list any (Integer or Text keys) and adds one node per key, named "&lt;type
        /// name&gt;.&lt;key&gt;". bProfile decides whether entries come from the profile and stay
        /// owned, or come from the type and are moved into a data store. Keys of any other type
        /// leave key null and produce no node.
        /// </summary>
        private TreeNode EnumeriereTabelle(
            bool bProfile, TreeNode knoten, int tiefe, 
            TreeNode neuerKnoten, Objektart ziel, 
            Eigenschaft asso, Enumerator eigEnumer, Profil prof, 
            AnyType any, AnyType keysProfil, 
            TreeNode schemaKnoten, List<Eigenschaft> eigList)
        {
            // Without a tool, entries that are not allowed are still shown.
            bool bShowEmpty = (tool != null) ? tool.ZeigeLeereRelationenBaum : true;
            eTyp typ = any.GibTyp();
            int nKeysProf = (keysProfil != null) ? keysProfil.GibAnzahl() : 0;
            Enumerator enumer = any.GibEnumerator();
            string kennung = ziel.GibName() + ".";
            Version vers = ziel.GibVersion();
            Fachobjekt zielFObj = null;
            while (!enumer.IstBeendet())
            {
                string key = null;
                bool bAllowed = true, bOwned = false, bExists = false;
                if (typ == eTyp.INTEGER)
                {
                    int ival = enumer.GibObjekt<int>();
                    key = ival.ToString();
                    // For example, key 3 of type X gives the text "X.3"; if that node already
                    // exists the key is skipped, which removes duplicates between the two passes.
                    if (SucheNode(knoten, kennung + key))
                    {
                        enumer.Weiter();
                        continue;
                    }
                    // A cache hit reuses the object and takes its ownership flag; only a miss
                    // fetches the entry and stores it.
                    zielFObj = SucheObjekt(vers, kennung + key, ref bExists);
                    if (zielFObj == null)
                    {
                        if (bProfile)
                        {
                            zielFObj = prof.GibEintrag<int>(ziel, ival);
                            bOwned = true;
                        }
                        else
                        {
                            zielFObj = ziel.GibEintrag<int>(ival);
                        }
                        // bMove is !bProfile: entries from the type are moved into the version's
                        // Datenbestand and cached as not owned, while profile entries are cached
                        // as owned.
                        SpeichereObjekt(zielFObj, kennung + key, !bProfile);
                    }
                    else
                    {
                        bOwned = bExists;
                    }
                }
                else if (typ == eTyp.ZEICHENKETTE)
                {
                    key = enumer.GibObjekt<string>();
                    if (SucheNode(knoten, kennung + key))
                    {
                        enumer.Weiter();
                        continue;
                    }
                    zielFObj = SucheObjekt(vers, kennung + key, ref bExists);
                    if (zielFObj == null)
                    {
                        if (bProfile)
                        {
                            zielFObj = prof.GibEintrag<string>(ziel, key);
                            bOwned = true;
                        }
                        else
                        {
                            zielFObj = ziel.GibEintrag<string>(key);
                        }
                        SpeichereObjekt(zielFObj, kennung + key, !bProfile);
                    }
                    else
                    {
                        bOwned = bExists;
                    }
                }

                if (key != null)
                {
                    // The allowed flag is chosen in order: with an association the profile judges
                    // the object; else a non-empty profile key list must contain the key; else
                    // with no profile list the profile judges the object; else an empty list means
                    // not allowed.
                    if (asso != null)
                    {
                        bool bIn = IstInEnumerator(eigEnumer, asso, eigList);
                        bAllowed = bIn ? prof.IstZugelassen<Fachobjekt>(zielFObj, eigEnumer) : prof.IstZugelassen<Fachobjekt>(zielFObj, asso);
                    }
                    else if (nKeysProf > 0)
                    {
                        bAllowed = false;
                        Enumerator pEnum = keysProfil.GibEnumerator();
                        while (!pEnum.IstBeendet())
                        {
                            // Keys are compared as text, so an integer profile key 7 matches the
                            // key "7".
                            int ival = int.MinValue;
                            string strKey = null;
                            if (typ == eTyp.INTEGER) {
                                ival = pEnum.GibObjekt<int>();
                                strKey = ival.ToString();
                            }
                            else if (typ == eTyp.ZEICHENKETTE) {
                                strKey = pEnum.GibObjekt<string>();
                            }
                            if (strKey != null && strKey == key) {
                                bAllowed = true;
                                break;
                            }
                            pEnum.Weiter();
                        }
                        pEnum.Vernichte(); pEnum = null;
                    }
                    else if (keysProfil == null) 
                    {
                        bAllowed = IstInEnumerator(eigEnumer, asso, eigList) ? prof.IstZugelassen<Fachobjekt>(zielFObj, eigEnumer) : prof.IstZugelassen<Fachobjekt>(zielFObj, asso);
                    }
                    else {
                        bAllowed = false;
                    }

                    // Entries that are not allowed are added only when ZeigeLeereRelationenBaum is
                    // set or there is no tool.
                    if (bShowEmpty || bAllowed)
                    {
                        ProfilEintrag pEintragZiel;
                        // With a schema node, the entry is also added there once. For an
                        // extendable type, an extendText placeholder goes at index 0 of both
                        // nodes.
                        if (schemaKnoten != null)
                        {
                            ProfilEintrag pEintrag = null;
                            if (!SucheNode(schemaKnoten, kennung + key))
                            {
                                pEintrag = new ProfilEintrag(zielFObj, EintragArt.Fachobjekt);
                                pEintrag.Wert = bAllowed ? 1 : 0;
                                ErzeugeUnterKnoten(schemaKnoten, pEintrag, kennung + key, !bAllowed, true, true, bOwned);
                            }

                            if (IstErweiterbar(ziel))
                            {
                                if (!SucheNode(knoten, extendText))
                                {
                                    pEintrag = new ProfilEintrag(schemaKnoten, EintragArt.KannNeu);
                                    knoten.Nodes.Insert(0, extendText).Tag = pEintrag;
                                }

                                if (!SucheNode(schemaKnoten, extendText))
                                {
                                    pEintrag = new ProfilEintrag(schemaKnoten, EintragArt.KannNeu);
                                    schemaKnoten.Nodes.Insert(0, extendText).Tag = pEintrag;
                                }
                            }
                        }

                        pEintragZiel = new ProfilEintrag(zielFObj, EintragArt.Fachobjekt);
                        pEintragZiel.Wert = bAllowed ? 1 : 0;
                        neuerKnoten = ErzeugeUnterKnoten(knoten, pEintragZiel, kennung + key, !bAllowed, true, true, bOwned);
                        ErstelleNächsteEbene(tiefe + 1, neuerKnoten);
                    }
                }
                enumer.Weiter();
            }

            // Only the enumerator and the version are released; the objects stay referenced by the
            // cache.
            enumer.Vernichte(); enumer = null;
            vers.Vernichte(); vers = null;
            return neuerKnoten;
        }


        /// <summary>
        /// Looks up "name@versiontext" in Fachobjekte, where slot 0 holds the object and slot 1 the
        /// ownership flag. The ref flag is set only on a hit; on a miss it keeps the caller's value
        /// and null is returned.
        /// </summary>
        private Fachobjekt SucheObjekt(Version vers, string kennung, ref bool bOwned)
        {
            if (Fachobjekte != null)
            {
                string fullNameVers = kennung + "@" + vers.GibText();
                if (Fachobjekte.ContainsKey(fullNameVers))
                {
                    object[] fInfo = (object[])Fachobjekte[fullNameVers];
                    bOwned = (bool)fInfo[1];
                    return (fInfo[0] as Fachobjekt);
                }
            }
            return null;
        }


        /// <summary>
        /// An existing cache key is never overwritten, so the first object stored under a name and
        /// version wins. The stored flag is !bMove.
        /// </summary>
        private void SpeichereObjekt(Fachobjekt fObj, string kennung, bool bMove)
        {
            Version vers = fObj.GibVersion();
            string versText = vers.GibText();

            if (Fachobjekte == null) Fachobjekte = new Hashtable();
            string fullNameVers = kennung + "@" + versText;
            if (!Fachobjekte.ContainsKey(fullNameVers))
            {
                object[] fInfo = new object[2] { fObj, !bMove };
                Fachobjekte.Add(fullNameVers, fInfo);
            }

            // One Datenbestand per version text is created on first use and kept for later objects
            // of that version.
            if (bMove)
            {
                if (Datenbestände == null) Datenbestände = new Hashtable();
                if (!Datenbestände.ContainsKey(versText))
                {
                    Datenbestand db = Datenbestand.Erzeuge(vers);
                    Datenbestände.Add(versText, db);
                }
                Datenbestand dB_store = Datenbestände[versText] as Datenbestand;
                dB_store.Verschiebe(fObj);
            }

            vers.Vernichte(); vers = null;
        }


        /// <summary>
        /// Stores the cache entry under the new name as well; the old key stays in the table.
        /// Without an old entry, a new one is created that is marked as not owned.
        /// </summary>
        private void BenenneObjektUm(Fachobjekt fObj, string kennung, string neu)
        {
            Version vers = fObj.GibVersion();
            string versText = vers.GibText();

            if (Fachobjekte == null) Fachobjekte = new Hashtable();
            string fullNameVersAlt = kennung + "@" + versText;
            object[] fInfo = Fachobjekte.ContainsKey(fullNameVersAlt) ? Fachobjekte[fullNameVersAlt] as object[] : new object[2] { fObj, false };

            string fullNameVersNeu = neu + "@" + versText;
            Fachobjekte[fullNameVersNeu] = fInfo;

            vers.Vernichte(); vers = null;
        }


        /// <summary>
        /// bExpand means node is a placeholder to be reused, with children going under its parent.
        /// Returns false only when the enumerator yielded nothing and the placeholder was removed.
        /// </summary>
        private bool EnumeriereKnoten(IEnumerator enumerator, TreeNode node, int tiefe, 
            bool bRekursive, bool bExpand, bool bError, bool bCheck)
        {
            // For example, a Blockungsfaktor of 100 reaches 0 after the hundredth object; a
            // placeholder then holds the enumerator so loading can continue later. Without a tool
            // the limit is int.MaxValue.
            int blockMax = (tool != null) ? tool.Blockungsfaktor : int.MaxValue;
            bool bExpandedNode = bExpand;
            TreeNode knoten = (bExpand) ? node.Parent : node;

            while (enumerator.MoveNext())
            {
                Oklabi_NET.Fachobjekt fObj = null;
                // Dictionary enumerators supply the object as the key.
                if (enumerator is IDictionaryEnumerator)
                {
                    fObj = (enumerator as IDictionaryEnumerator).Key as Fachobjekt;
                }
                else
                {
                    fObj = enumerator.Current as Oklabi_NET.Fachobjekt;
                }

                bool bErrorNode = bError;
                // The error check runs only when asked for and when the tool shows errors; a
                // non-empty result from PrüfeObjekt marks the node.
                if (bCheck && tool != null && tool.ZeigeFehler && PrüfeObjekt(fObj).Length > 0) bErrorNode = true;

                // The ancestor search starts above knoten; bRekursive turns it off.
                bool bAllowed = bRekursive || !FindeRekursion(knoten.Parent, fObj);

                TreeNode newNode = null;
                // The first object reuses the placeholder node, rewriting its tag, text and
                // colour; every later object gets a new child node.
                if (bExpandedNode)
                {
                    bExpandedNode = false;
                    newNode = node;
                    newNode.Tag = (bAllowed) ? fObj : null;
                    newNode.Text = GibKnotenName(fObj);
                    newNode.BackColor = bErrorNode ? Color.Red : SystemColors.Window;
                }
                else
                {
                    newNode = ErzeugeUnterKnoten(knoten, (bAllowed) ? fObj : null, GibKnotenName(fObj), bErrorNode, true, false);
                }

                if (bAllowed)
                {
                    ErstelleNächsteEbene(tiefe + 1, newNode);
                }
                else
                {
                    // A repeated object carries only its id and is not expanded, so the tree does
                    // not descend into the cycle.
                    newNode.Tag = GibKnotenId(fObj);
                    newNode.BackColor = Color.LightGray;
                }

                blockMax--;
                if (blockMax == 0)
                {
                    TreeNode insertNode = ErzeugeUnterKnoten(knoten, null, "... weitere Fachbjekte folgen", false, true, false);
                    insertNode.Tag = enumerator;
                    insertNode.BackColor = Color.LightGreen;
                    break;
                }
            }

            // Still set means the loop never ran, so the empty placeholder is removed from the
            // tree.
            if (bExpandedNode)
            {
                explorerDialogBaum.Nodes.Remove(node);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Walks upward from the parent of knoten, so knoten itself is not compared. It unwraps
        /// ProfilEintrag tags and compares ids with GibKnotenId.
        /// </summary>
        private bool FindeRekursion(TreeNode knoten, Fachobjekt fObj)
        {
            if (knoten != null && fObj != null)
            {
                string fObjId = GibKnotenId(fObj);

                var eltern = knoten.Parent;
                while (eltern != null)
                {
                    object tag = eltern.Tag;
                    if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag))) tag = (tag as ProfilEintrag).Eintrag;
                    if (NavigatorObjekt.PrüfeTyp(tag, typeof(Fachobjekt)) && GibKnotenId(tag as Fachobjekt) == fObjId) return true;
                    eltern = eltern.Parent;
                }
            }
            return false;
        }


        #region Sonstiges
        // ########################################################################################


        protected override void ExplorerDialogBaumAfterSelect(object sender, TreeViewEventArgs e)
        {
            // After refreshing the tabs, a ProfilEintrag node also shows its Diagnose text in the
            // status line.
            FrischeRegisterAuf(e.Node);
            if (NavigatorObjekt.PrüfeTyp(e.Node.Tag, typeof(ProfilEintrag))) ZeigeStatustext2((e.Node.Tag as ProfilEintrag).Diagnose);
        }


        /// <summary>
        /// Expects [bound, bool]. Malformed input or an unsupported numeric type gives "?", and an
        /// extreme value of the type gives "*". For example, [double.MaxValue, true] gives "*" and
        /// [5, false] gives "5"; the bool is only type-checked.
        /// </summary>
        private string TranslateIntervalBorder(ArrayList border)
        {
            if (border == null || border.Count != 2) return "?";
            if (border[0] == null || border[1] == null || !border[1].GetType().Equals(typeof(bool))) return "?";

            Type tMinMax = border[0].GetType();
            if (tMinMax.Equals(typeof(double)))
            {
                if (border[0].Equals(double.MaxValue) || border[0].Equals(double.MinValue)) return "*";
            }
            else if (tMinMax.Equals(typeof(float)))
            {
                if (border[0].Equals(float.MaxValue) || border[0].Equals(float.MinValue)) return "*";
            }
            else if (tMinMax.Equals(typeof(int)))
            {
                if (border[0].Equals(int.MaxValue) || border[0].Equals(int.MinValue)) return "*";
            }
            else if (tMinMax.Equals(typeof(ulong)))
            {
                if (border[0].Equals(ulong.MaxValue) || border[0].Equals(ulong.MinValue)) return "*";
            }
            else return "?";

            return border[0].ToString();
        }


        /// <summary>
        /// Replaces %XX hex escapes with the character of that code. For example, "%41" gives
        /// 4*16+1 = 65, which is 'A'. Replace swaps every occurrence of that escape at once. Null
        /// gives an empty string.
        /// </summary>
        public static string unescapeUom(string eintrag)
        {
            if (eintrag == null) return "";
            if (eintrag.Length > 0)
            {
                int lastIndexOf = eintrag.IndexOf("%");
                // A % needs two following characters; a % among the last two characters ends the
                // loop.
                while (lastIndexOf >= 0 && lastIndexOf < eintrag.Length - 2)
                {
                    char cEsc1 = eintrag.Substring(lastIndexOf + 1, 1).ToUpper().ToCharArray()[0];
                    char cEsc2 = eintrag.Substring(lastIndexOf + 2, 1).ToUpper().ToCharArray()[0];

                    int iHex1 = -1;
                    if (Char.IsDigit(cEsc1)) iHex1 = cEsc1 - '0';
                    else if (Char.IsLetter(cEsc1)) iHex1 = cEsc1 - 'A' + 10;
                    // A letter past F gives a value above 15 and stops the decoding, leaving the
                    // rest unchanged.
                    if (iHex1 < 0 || iHex1 > 15) break;

                    int iHex2 = -1;
                    if (Char.IsDigit(cEsc2)) iHex2 = cEsc2 - '0';
                    else if (Char.IsLetter(cEsc2)) iHex2 = cEsc2 - 'A' + 10;
                    if (iHex2 < 0 || iHex2 > 15) break;

                    ushort code = (ushort)(iHex1 * 16 + iHex2);
                    string escape = eintrag.Substring(lastIndexOf,3);
                    string unicode = new string((char)code, 1);
                    eintrag = eintrag.Replace(escape, unicode);

                    lastIndexOf = eintrag.IndexOf("%");
                }
            }
            return eintrag;
        }


        #endregion
    }
}
