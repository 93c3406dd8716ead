/*
 * Turns profile tree nodes of the navigator into profile XML, and writes a plain-text listing of a
 * whole profile. SchreibeEigenschaft writes one eigenschaft element and picks its body by property
 * type: a referenced key table, key tables found among child nodes, a number range or a text
 * range. It calls itself for nested properties and calls SchreibeObjektart for object types.
 * SchreibeFachobjekt writes one wert element. The Finde helpers walk a TreeNodeCollection, calling
 * ErstelleNächsteEbene on each node before reading its Tag, and unwrap ProfilEintrag tags to their
 * Eintrag. The static exportiere groups a profile's object types by schema, lists key tables
 * through SchreibeSchlüssel and other object types through Verarbeite, then appends a
 * semicolon-separated summary, releasing every Oklabi value with Vernichte after use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
    /// <summary>
    /// Fachdatenbank-Navigator
    /// </summary>
    public partial class Navigator : ExplorerDialog
    {
        /// <summary>
        /// Schreiben einer Eigenschaft als OKSTRA-Profil-XML
        /// </summary>
        /// <param name="sw">Ausgabe-Stream</param>
        /// <param name="ind">neues Einrücken</param>
        /// <param name="indent">Standard-Einrückung</param>
        /// <param name="eigNode">Eigenschaftsknoten</param>
        /// <param name="entry">Profileintrag der Eigenschaft</param>
        /// <param name="eig">Eigenschaft</param>
        private void SchreibeEigenschaft(StreamWriter sw, string ind, string indent, TreeNode eigNode, ProfilEintrag entry, Eigenschaft eig)
        {
            // Nothing at all is written unless the entry's Wert equals the boxed int 1, or its
            // Fachid limits references to identifiers only or to instances only. Callers can
            // therefore pass every property node and let this test do the filtering; the same test
            // also filters the nested calls further down.
            if (Object.Equals(entry.Wert, 1) || entry.Fachid == Verweistyp.NurKennungen || entry.Fachid == Verweistyp.NurInstanzen)
            {
                // Kopfzeile
                ArrayList kard = eig.GibKardinalitaet();
                // The opening tag is kept open in s, with no closing bracket yet. Each branch
                // below ends it either with "/>" when nothing differs from the schema or with ">"
                // followed by child elements. kard[0] and kard[1] are the schema's minimum and
                // maximum and are unboxed as int, and only profile values that differ are added.
                // For example, schema 0..1 with profile 1..1 adds min="1" alone.
                string s = ind + "<eigenschaft name=\"" + eig.GibName() + "\"";

                // Anmeldung der Eigenschaft mit Kardinalitäten aus Profil
                if ((int)kard[0] != entry.KardMin)
                    s += " min=\"" + entry.KardMin.ToString() + "\"";
                // Compared on its own, so a profile that differs only in the upper bound gets a
                // max attribute and no min attribute.
                if ((int)kard[1] != entry.KardMax)
                    s += " max=\"" + entry.KardMax.ToString() + "\"";

                // A reference gets either a nested object type or key tables taken from the child
                // nodes. Every other type gets at most a bereichZahl or bereichText element.
                eTyp typ = eig.GibTyp();
                if (typ.Equals(eTyp.Assoziation))
                {
                    // The fachid attribute is added only for the two restricted reference kinds.
                    // Any other Fachid value adds nothing here.
                    switch (entry.Fachid)
                    {
                        case Verweistyp.NurKennungen:
                            s += " fachid=\"nur Fachkennungen\"";
                            break;
                        case Verweistyp.NurInstanzen:
                            s += " fachid=\"nur Objektinstanzen\"";
                            break;
                    }

                    // If the referenced object type is itself a key table, it is written directly
                    // inside the element. Otherwise the child nodes of eigNode are searched in two
                    // passes for key tables that take its place.
                    Objektart oa = eig.GibAssoziation();
                    if (oa.IstSchluesseltabelle())
                    {
                        // The opening tag is closed with ">" because a nested body always follows
                        // in this branch.
                        sw.WriteLine(s + ">");
                        // The key table is written one indent deeper, between the opening tag and
                        // the closing tag on the next line.
                        SchreibeObjektart(sw, ind + indent, indent, eigNode, entry, oa, false, false);
                        sw.WriteLine(ind + "</eigenschaft>");
                    }
                    else
                    {
                        // Stays true until the first nested property is written. While true, it
                        // also means the opening tag in s is still open, so the first hit writes s
                        // + ">" exactly once.
                        bool bSchluesseltabelleErsetzt = true;
                        // test geerbte Schlüsseltabellen auf andere Schlüsseltabellen
                        foreach (TreeNode n in eigNode.Nodes)
                        {
                            // The next tree level is built before Tag and Nodes are read. Every
                            // tree walk in this class does this, so the children of n are present
                            // when they are searched below.
                            ErstelleNächsteEbene(1, n);
                            object obj = n.Tag;
                            // A tag may be a ProfilEintrag wrapping a catalogue object or the
                            // object itself. Unwrapping first lets the single type test below
                            // handle both cases.
                            if (NavigatorObjekt.PrüfeTyp(obj, typeof(ProfilEintrag)))
                            {
                                obj = ((ProfilEintrag)obj).Eintrag;
                            }
                            if (NavigatorObjekt.PrüfeTyp(obj, typeof(Objektart)))
                            {
                                oa = obj as Objektart;
                                // Only conceptual object types among the children are searched
                                // further. Their property sub-nodes that pass PrüfeEigenschaft are
                                // written as nested eigenschaft elements.
                                if (oa.IstKonzeptionell())
                                {
                                    foreach (TreeNode sub in n.Nodes)
                                    {
                                        // Sub-nodes get their own next level built before their
                                        // tags are read, for the same reason as the outer loop.
                                        ErstelleNächsteEbene(1, sub);
                                        object subobj = sub.Tag;
                                        ProfilEintrag subentry = null;
                                        if (NavigatorObjekt.PrüfeTyp(subobj, typeof(ProfilEintrag)))
                                        {
                                            // The wrapping entry is kept because the recursive
                                            // call needs both the entry and the unwrapped
                                            // property.
                                            subentry = subobj as ProfilEintrag;
                                            subobj = subentry.Eintrag;
                                        }
                                        if (NavigatorObjekt.PrüfeTyp(subobj, typeof(Eigenschaft)) && PrüfeEigenschaft(sub))
                                        {
                                            // erste gefundene Schlüsseltabelle
                                            if (bSchluesseltabelleErsetzt)
                                            {
                                                // Clearing the flag here means the "if
                                                // (bSchluesseltabelleErsetzt)" test in the second
                                                // pass and the final self-close check both know the
                                                // tag is already open.
                                                bSchluesseltabelleErsetzt = false;

                                                sw.WriteLine(s + ">");
                                            }

                                            // The recursion runs one indent deeper and goes
                                            // through the same filter at the top, so nested
                                            // properties whose entry is not selected produce no
                                            // output.
                                            SchreibeEigenschaft(sw, ind + indent, indent, sub, subentry, (Eigenschaft)subobj);
                                        }
                                    }
                                }
                            }
                        }

                        // The second pass goes over the same children again. This flag tracks
                        // whether the <objektarten auswahl="alle"> wrapper has been opened.
                        bool bVerweiselementeErsetzt = true;
                        // test geerbte Verweiselemente auf andere Schlüsseltabellen
                        foreach (TreeNode n in eigNode.Nodes)
                        {
                            // Building the next level again before reading the tag matches every
                            // other tree walk in this class.
                            ErstelleNächsteEbene(1, n);
                            object obj = n.Tag;
                            ProfilEintrag entry2 = null;
                            if (NavigatorObjekt.PrüfeTyp(obj, typeof(ProfilEintrag)))
                            {
                                // entry2 keeps the wrapping entry so that its Wert can be checked
                                // and passed on to SchreibeObjektart.
                                entry2 = obj as ProfilEintrag;
                                obj = entry2.Eintrag;
                            }
                            if (NavigatorObjekt.PrüfeTyp(obj, typeof(Objektart)))
                            {
                                oa = obj as Objektart;
                                // Children whose entry Wert is 1 are skipped in this pass. Only
                                // the remaining ones are checked against oaGültigkeit.
                                if (!Object.Equals(entry2.Wert, 1))
                                {
                                    // Test auf OKSTRA-Schlüsseltabelle
                                    string s2 = oa.GibName();
                                    // oaGültigkeit is looked up by object type name and its value
                                    // is cast to bool. A name must be present and map to true
                                    // before the object type is written.
                                    if (oaGültigkeit.ContainsKey(s2) && (bool)oaGültigkeit[s2])
                                    {
                                        // erste gefundene Schlüsseltabelle
                                        if (bVerweiselementeErsetzt)
                                        {
                                            // The wrapper opens only once, no matter how many key
                                            // tables this pass finds.
                                            bVerweiselementeErsetzt = false;
                                            // If the first pass wrote nothing, the opening tag is
                                            // still open and is closed here before the wrapper.
                                            // This way ">" appears exactly once across both
                                            // passes.
                                            if (bSchluesseltabelleErsetzt)
                                            {
                                                bSchluesseltabelleErsetzt = false;
                                                sw.WriteLine(s + ">");
                                            }
                                            sw.WriteLine(ind + indent + "<objektarten auswahl=\"alle\">");
                                        }

                                        // Two extra indents are used because the object type sits
                                        // inside both the eigenschaft element and the objektarten
                                        // element.
                                        SchreibeObjektart(sw, ind + indent + indent, indent, n, entry2, oa, false, false);
                                    }
                                }
                            }
                        }

                        // If neither pass wrote anything, the head line is self-closed. Otherwise
                        // the wrapper is closed only if it was opened, then the element is closed.
                        // For example, hits only in the first pass give s + ">", the nested
                        // properties, then "</eigenschaft>", with no objektarten wrapper.
                        if (bSchluesseltabelleErsetzt && bVerweiselementeErsetzt)
                        {
                            sw.WriteLine(s + "/>");
                        }
                        else
                        {
                            if (!bVerweiselementeErsetzt)
                            {
                                sw.WriteLine(ind + indent + "</objektarten>");
                            }
                            sw.WriteLine(ind + "</eigenschaft>");
                        }
                    }
                }
                else
                {
                    // Typ!=eTyp.Assoziation
                    switch (typ)
                    {
                        // These numeric types share one branch. Ganzzahl bounds are unboxed as int
                        // and Textliste bounds as long further down. bMin, bMax and bLen record
                        // which parts differ from the schema.
                        case eTyp.Ganzzahl:
                        case eTyp.Textliste:
                        case eTyp.Reell:
                        case eTyp.Real:
                            {
                                bool bMin = false, bMax = false, bLen = false;
                                // limit is the schema bound as a pair. Index 0 holds the value and
                                // index 1 the exclusive flag, which becomes exklusiv="1" when
                                // true.
                                ArrayList limit = eig.GibObergrenze();
                                // With no profile maximum, bMax stays false and no maximum element
                                // is written.
                                if (entry.Maximum != null)
                                {
                                    // Sonderbehandlung Unendlichkeiten
                                    if (typ.Equals(eTyp.Reell))
                                    {
                                        // An inclusive Double.MaxValue or positive-infinity
                                        // maximum is rewritten in the entry itself into an
                                        // exclusive Double.MaxValue. For example, (+∞, false)
                                        // becomes (MaxValue, true) and then matches a schema limit
                                        // stored that way. The change stays in the entry after the
                                        // call returns.
                                        if ((Object.Equals(entry.Maximum[0], Double.MaxValue) || Double.IsPositiveInfinity((double)entry.Maximum[0])) && Object.Equals(entry.Maximum[1], false))
                                        {
                                            entry.Maximum[0] = Double.MaxValue;
                                            entry.Maximum[1] = true;
                                        }
                                    }
                                    else if (typ.Equals(eTyp.Real))
                                    {
                                        // Same rewrite for float with Single.MaxValue. The (float)
                                        // cast requires Maximum[0] to hold a boxed float for this
                                        // type.
                                        if (Object.Equals(entry.Maximum[0], Single.MaxValue) || Single.IsPositiveInfinity((float)entry.Maximum[0]))
                                        {
                                            if (Object.Equals(entry.Maximum[1], false))
                                            { 
                                                entry.Maximum[0] = Single.MaxValue;
                                                entry.Maximum[1] = true;
                                            }
                                        }
                                    }

                                    // wenn es ein gesetzter Wert aus dem Profil hat
                                    if (limit != null)
                                    {
                                        // wenn es von dem im Schema abweicht
                                        if (!Object.Equals(entry.Maximum[0], limit[0]) || !Object.Equals(entry.Maximum[1], limit[1]))
                                        {
                                            // A maximum is flagged only when the schema has a
                                            // limit and either its value or its exclusivity
                                            // differs. When the schema has no limit (null), no
                                            // maximum is written even if the profile sets one.
                                            bMax = true;
                                        }
                                    }
                                }

                                // limit is reused for the lower bound, and the same steps follow
                                // as for the maximum.
                                limit = eig.GibUntergrenze();
                                if (entry.Minimum != null)
                                {
                                    // Sonderbehandlung Unendlichkeiten
                                    if (typ.Equals(eTyp.Reell))
                                    {
                                        // Mirrors the maximum rule: an inclusive Double.MinValue
                                        // or negative infinity becomes an exclusive
                                        // Double.MinValue, written back into the entry.
                                        if ((Object.Equals(entry.Minimum[0], Double.MinValue) || Double.IsNegativeInfinity((double)entry.Minimum[0])) && Object.Equals(entry.Minimum[1], false))
                                        {
                                            entry.Minimum[0] = Double.MinValue;
                                            entry.Minimum[1] = true;
                                        }
                                    }
                                    else if (typ.Equals(eTyp.Real))
                                    {
                                        // Same rewrite for float minimums with Single.MinValue.
                                        if (Object.Equals(entry.Minimum[0], Single.MinValue ) || Single.IsNegativeInfinity((float)entry.Minimum[0]))
                                        {
                                            if (Object.Equals(entry.Minimum[1], false))
                                            {
                                                entry.Minimum[0] = Single.MinValue;
                                                entry.Minimum[1] = true;
                                            }
                                        }
                                    }

                                    // wenn es ein gesetzter Wert aus dem Profil hat
                                    if (limit != null)
                                    {
                                        // wenn es von dem im Schema abweicht
                                        if (!Object.Equals(entry.Minimum[0], limit[0]) || !Object.Equals(entry.Minimum[1], limit[1]))
                                        {
                                            // Set under the same rule as bMax: the schema must
                                            // have a lower limit, and the value or the exclusive
                                            // flag must differ.
                                            bMin = true;
                                        }
                                    }
                                }

                                // Decimal places are compared only for the two floating types. A
                                // MaxLaenge of int.MaxValue counts as 0, so it matches a schema
                                // length of 0. For example, MaxLaenge int.MaxValue against
                                // GibLaenge 0, with equal MinLaenge, leaves bLen false.
                                if (typ == eTyp.Reell || typ == eTyp.Real)
                                {
                                    if (((entry.MaxLaenge == int.MaxValue) ? 0 : entry.MaxLaenge) != eig.GibLaenge() || entry.MinLaenge != eig.GibLaengeMin())
                                    {
                                        bLen = true;
                                    }
                                }

                                // The non-short-circuit | gives the same result as || here because
                                // all three flags are already computed. Any difference opens the
                                // element and writes a bereichZahl child.
                                if (bMin | bMax | bLen)
                                {
                                    sw.WriteLine(s + ">");
                                    s = ind + indent + "<bereichZahl";
                                    // decimal Wert
                                    if (typ == eTyp.Reell || typ == eTyp.Real)
                                    {
                                        // dezimal is written only when the length differs, and it
                                        // holds MaxLaenge as it stands.
                                        if (bLen)
                                            s += String.Format(MyCultureInfo, " dezimal=\"{0:D}\"", entry.MaxLaenge);
                                    }

                                    // If only the decimal places differ, bereichZahl is
                                    // self-closed with no minimum or maximum child.
                                    if (!bMin && !bMax)
                                    {
                                        s += "/>";
                                        sw.WriteLine(s);
                                    }
                                    else
                                    {
                                        s += ">";
                                        sw.WriteLine(s);
                                        if (bMin)
                                        {
                                            // The minimum element gets exklusiv="1" only when the
                                            // exclusive flag is exactly the boxed true.
                                            s = ind + indent + indent + "<minimum";
                                            if (Object.Equals(entry.Minimum[1], true))
                                            {
                                                s += " exklusiv=\"1\"";
                                            }
                                            switch (typ)
                                            {
                                                case eTyp.Ganzzahl:
                                                    // These unboxing casts require Minimum[0] to hold
                                                    // exactly an int for Ganzzahl and a long for
                                                    // Textliste.
                                                    s += String.Format(MyCultureInfo, ">{0:D}</minimum>", (int)entry.Minimum[0]);
                                                    break;
                                                case eTyp.Textliste:
                                                    s += String.Format(MyCultureInfo, ">{0:D}</minimum>", (long)entry.Minimum[0]);
                                                    break;
                                                case eTyp.Real:
                                                    {
                                                        // Whole floating values are printed as integers
                                                        // through a long truncation, and fractional ones as
                                                        // fixed-point. The digit count is MaxLaenge when it
                                                        // is 0 to 15, otherwise the culture default of "F".
                                                        // For example, 2.5f with MaxLaenge 3 gives "2.500",
                                                        // and 7.0f gives "7".
                                                        float x = (float)entry.Minimum[0];
                                                        long lx = (long)x;
                                                        if (x - lx != 0)
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:F" + ((entry.MaxLaenge <= -1 || entry.MaxLaenge >= 16) ? "" : entry.MaxLaenge.ToString()) + "}</minimum>", x);
                                                        }
                                                        else
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:D}</minimum>", lx);
                                                        }
                                                        break;
                                                    }
                                                case eTyp.Reell:
                                                    {
                                                        // Same formatting rule as the Real case, applied to
                                                        // double values.
                                                        double x = (double)entry.Minimum[0];
                                                        long lx = (long)x;
                                                        if (x - lx != 0)
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:F" + ((entry.MaxLaenge <= -1 || entry.MaxLaenge >= 16) ? "" : entry.MaxLaenge.ToString()) + "}</minimum>", x);
                                                        }
                                                        else
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:D}</minimum>", lx);
                                                        }
                                                        break;
                                                    }
                                                default:
                                                    // This path converts the value with ToString and
                                                    // turns commas into dots, so decimal separators come
                                                    // out as dots.
                                                    s += String.Format(MyCultureInfo, ">{0}</minimum>", entry.Minimum[0].ToString().Replace(",", "."));
                                                    break;
                                            }
                                            sw.WriteLine(s);
                                        }

                                        if (bMax)
                                        {
                                            // Built the same way as the minimum, from
                                            // entry.Maximum.
                                            s = ind + indent + indent + "<maximum";
                                            if (Object.Equals(entry.Maximum[1], true))
                                            {
                                                s += " exklusiv=\"1\"";
                                            }
                                            switch (typ)
                                            {
                                                case eTyp.Ganzzahl:
                                                    s += String.Format(MyCultureInfo, ">{0:D}</maximum>", (int)entry.Maximum[0]);
                                                    break;
                                                case eTyp.Textliste:
                                                    s += String.Format(MyCultureInfo, ">{0:D}</maximum>", (long)entry.Maximum[0]);
                                                    break;
                                                case eTyp.Real:
                                                    {
                                                        // Same integer-or-fixed-point rule as the minimum.
                                                        // For example, a maximum of 100.0f prints as "100",
                                                        // and 99.95f with MaxLaenge 2 prints as "99.95".
                                                        float x = (float)entry.Maximum[0];
                                                        long lx = (long)x;
                                                        if (x - lx != 0)
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:F" + ((entry.MaxLaenge <= -1 || entry.MaxLaenge >= 16) ? "" : entry.MaxLaenge.ToString()) + "}</maximum>", x);
                                                        }
                                                        else
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:D}</maximum>", lx);
                                                        }
                                                        break;
                                                    }
                                                case eTyp.Reell:
                                                    {
                                                        double x = (double)entry.Maximum[0];
                                                        long lx = (long)x;
                                                        if (x - lx != 0)
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:F" + ((entry.MaxLaenge <= -1 || entry.MaxLaenge >= 16) ? "" : entry.MaxLaenge.ToString()) + "}</maximum>", x);
                                                        }
                                                        else
                                                        {
                                                            s += String.Format(MyCultureInfo, ">{0:D}</maximum>", lx);
                                                        }
                                                        break;
                                                    }
                                                default:
                                                    s += String.Format(MyCultureInfo, ">{0}</maximum>", entry.Maximum[0].ToString().Replace(",", "."));
                                                    break;
                                            }
                                            sw.WriteLine(s);
                                        }

                                        // Closes bereichZahl only in the branch that opened it
                                        // with ">". The self-closed form needs no closing tag.
                                        s = ind + indent + "</bereichZahl>";
                                        sw.WriteLine(s);
                                    }

                                    s = ind + "</eigenschaft>";
                                    sw.WriteLine(s);
                                }
                                else
                                {
                                    // Nothing differs from the schema, so only the self-closed
                                    // head line is written.
                                    sw.WriteLine(s + "/>");
                                }
                                break;
                            }

                        case eTyp.ZEICHENKETTE:
                            {
                                // Text properties compare minimum length, maximum length and
                                // pattern against the schema.
                                int len = eig.GibLaenge();
                                bool sl = entry.MaxLaenge != len;
                                // A profile maximum of int.MaxValue against a schema length of 0
                                // counts as equal, so no maxlang is written. For example,
                                // (int.MaxValue, 0) leaves sl false, while (40, 0) writes
                                // maxlang="40".
                                if (sl && entry.MaxLaenge == int.MaxValue && len == 0)
                                {
                                    sl = false;
                                }
                                // Any of the three differences opens the element with a
                                // bereichText child. Only the differing attributes are added.
                                if (entry.MinLaenge != eig.GibLaengeMin() || sl || entry.Muster != eig.GibMuster())
                                {
                                    sw.WriteLine(s + ">");
                                    s = ind + indent + "<bereichText";
                                    if (entry.MinLaenge != eig.GibLaengeMin())
                                    {
                                        s += String.Format(MyCultureInfo, " minlang=\"{0:D}\"", entry.MinLaenge);
                                    }
                                    if (sl)
                                    {
                                        s += String.Format(MyCultureInfo, " maxlang=\"{0:D}\"", entry.MaxLaenge);
                                    }
                                    // A differing pattern becomes the element's text content.
                                    // Otherwise bereichText is self-closed with attributes only.
                                    if (entry.Muster != eig.GibMuster())
                                    {
                                        s += String.Format(MyCultureInfo, ">{0}</bereichText>", entry.Muster);
                                    }
                                    else
                                    {
                                        s += "/>";
                                    }
                                    sw.WriteLine(s);
                                    s = ind + "</eigenschaft>";
                                    sw.WriteLine(s);
                                }
                                else
                                {
                                    sw.WriteLine(s + "/>");
                                }
                                break;
                            }

                        // All remaining types have no range element, so only the self-closed head
                        // line is written.
                        default:
                            // keine Inhalte
                            sw.WriteLine(s + "/>");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Schreiben eines Fachobjekts als OKSTRA-Profil-XML
        /// </summary>
        /// <param name="sw">Ausgabe-Stream</param>
        /// <param name="ind">neues Einrücken</param>
        /// <param name="indent">Standard-Einrückung</param>
        /// <param name="foNode">Fachobjektknoten</param>
        /// <param name="fo">Fachobjekt</param>
        /// <param name="bErweit">Erweiterungen schreiben</param>
        /// <param name="bForbidden">Verbotert schreiben</param>
        /// <param name="bFull">auch Inhalt</param>
        private void SchreibeFachobjekt(StreamWriter sw, string ind, string indent, TreeNode foNode, ProfilEintrag entry, Fachobjekt fo, bool bErweit, bool bForbidden, bool bFull)
        {
            // bAngelegt records that an opening wert tag was already written. bVerboten suppresses
            // the long-text content below.
            bool bVerboten = false, bAngelegt = false;
            
            // The value is excluded when the caller forces it through bForbidden or when the entry
            // Wert is not 1, which includes null.
            if (bForbidden || entry.Wert == null || !Object.Equals(entry.Wert, 1))
            {
                // Fachobjekt ausschliessen bzw. verbieten, wenn nicht bereits verboten
                if (!Object.Equals(entry.Wert, -1))
                {
                    // A Wert of -1 writes nothing and suppresses content. Otherwise a weg="1"
                    // element is written. It stays open only when both bFull and bErweit are set,
                    // so content can follow. For example, bFull false gives "/>" and sets
                    // bVerboten, so no content or closing tag follows.
                    sw.WriteLine(ind + "<wert kennung=\"" + EscapeSpecialChars(fo.Gib("Fachkennung").Gib<string>(), true) + "\" weg=\"1\"" + ((bFull && bErweit) ? ">" : "/>"));
                    bAngelegt = true;
                    bVerboten = !bFull;
                }
                else
                {
                    bVerboten = true;
                }
            }

            // Fachobjektinhalt schreiben
            if (bErweit && !bVerboten)
            {
                // A value that is not excluded gets a plain opening tag here. An excluded one with
                // bFull already had its tag opened above.
                if (!bAngelegt)
                {
                    sw.WriteLine(ind + "<wert kennung=\"" + EscapeSpecialChars(fo.Gib("Fachkennung").Gib<string>(), true) + "\">");
                }
                // Only long-text properties of the value's object type are written, as text
                // children. Ganzzahl values are written as they are, Text values are escaped, and
                // other types are skipped.
                foreach (Eigenschaft eig in fo.GibObjektart().GibEigenschaften(true))
                {
                    if (eig.IstLangtext())
                    {
                        AnyType any = fo.Gib(eig.GibName());
                        eTyp typ = any.GibTyp();
                        switch (typ)
                        {
                            case eTyp.Ganzzahl:
                                sw.WriteLine(ind + indent + "<text name=\"" + eig.GibName() + "\">" + any.Gib<int>() + "</text>");
                                break;
                            case eTyp.ZEICHENKETTE:
                                sw.WriteLine(ind + indent + "<text name=\"" + eig.GibName() + "\">" + EscapeSpecialChars(any.Gib<string>(), true) + "</text>");
                                break;
                        }
                    }
                }
                // Closes whichever opening tag was written: the weg="1" one or the plain one.
                sw.WriteLine(ind + "</wert>");
            }
        }

        /// <summary>
        /// Spezialzeichen mit &-Darstellung ersetzen
        /// </summary>
        /// <param name="str">Referenziert den zu bearbeitenden String</param>
        /// <param name="bEscape">Maskieren oder restaurieren</param>
        /// <returns>bearbeiteter String</returns>
        public new static string EscapeSpecialChars(string str, bool bEscape)
        {
            // When escaping, "&" comes first so that the "&" inside "&lt;" and "&gt;" is not
            // escaped again. Restoring walks the arrays backwards, so "&amp;" is undone last. For
            // example, "&amp;lt;" survives the first two replacements unchanged and becomes
            // "&lt;", not "<". The new modifier hides an inherited member of the same name.
            string[] from = new string[] { "&", "<", ">" };
            string[] to = new string[] { "&amp;", "&lt;", "&gt;" };
            int max = from.Length - 1;

            for (int i = 0; i <= max; i++)
            {
                // Index max - i runs 2, 1, 0 while restoring, which reverses the escaping order.
                str = (bEscape ? str.Replace(from[i], to[i]) : str.Replace(to[max - i], from[max - i]));
            }

            return str;
        }

        /// <summary>
        /// Suche den zu exportierenden Profileintrag.
        /// </summary>
        /// <param name="nodes">Kontrolle der Knoten</param>
        /// <param name="prof">exportiertes Profil</param>
        /// <returns>Knotenname</returns>
        private string FindeProfil(TreeNodeCollection nodes, ref Profil prof)
        {
            // Returns at the first node whose unwrapped tag is a Profil and hands that profile
            // back through prof. If nodes is null or no profile is found, it returns "" and prof
            // keeps the value it came in with.
            if (nodes != null)
                foreach (TreeNode n in nodes)
                {
                    // The next level is built before the tag is read, as in every tree walk here.
                    ErstelleNächsteEbene(1, n);
                    object obj = n.Tag;
                    ProfilEintrag entry = null;
                    if (NavigatorObjekt.PrüfeTyp(obj, typeof(ProfilEintrag)))
                    {
                        entry = obj as ProfilEintrag;
                        obj = entry.Eintrag;
                    }
                    if (NavigatorObjekt.PrüfeTyp(obj, typeof(Profil)))
                    {
                        prof = obj as Profil;
                        // When set, the entry's Wert is cast to string and is returned instead of
                        // the profile's own name.
                        if (entry.Wert != null)
                            return (string)entry.Wert;
                        return prof.GibName();
                    }
                }
            return "";
        }

        /// <summary>
        /// Suche der angemeldeten Fachobjektbausteine.
        /// </summary>
        /// <param name="nodes">Kontrolle der Knoten</param>
        /// <returns>Liste der Fachobjektsbausteine</returns>
        private List<TreeNode> FindeSchemata(TreeNodeCollection nodes)
        {
            // Collects, in tree order, every node whose unwrapped tag is a SortedList. A null
            // collection gives an empty list.
            List<TreeNode> res = new List<TreeNode>();
            if (nodes != null)
                foreach (TreeNode n in nodes)
                {
                    ErstelleNächsteEbene(1, n);
                    object obj = n.Tag;
                    if (NavigatorObjekt.PrüfeTyp(obj, typeof(ProfilEintrag)))
                    {
                        // Unwrapping lets both wrapped and bare SortedList tags match.
                        obj = ((ProfilEintrag)obj).Eintrag;
                    }
                    if (NavigatorObjekt.PrüfeTyp(obj, typeof(System.Collections.SortedList)))
                    {
                        res.Add(n);
                    }
                }
            return res;
        }

        /// <summary>
        /// Suche der angemeldeten Fachbedeutungslisten.
        /// </summary>
        /// <param name="nodes">Kontrolle der Knoten</param>
        /// <returns>Liste der Fachbedeutungslisten</returns>
        private List<TreeNode> FindeFachbedeutungen(TreeNodeCollection nodes)
        {
            // Only tags that are a ProfilEintrag of kind FblVersion match. Bare catalogue objects
            // are never collected, unlike in FindeSchemata.
            List<TreeNode> res = new List<TreeNode>();
            if (nodes != null)
                foreach (TreeNode n in nodes)
                {
                    ErstelleNächsteEbene(1, n);
                    if (NavigatorObjekt.PrüfeTyp(n.Tag, typeof(ProfilEintrag)) && ((ProfilEintrag)n.Tag).Typ == EintragArt.FblVersion)
                    {
                        res.Add(n);
                    }
                }
            return res;
        }

        /// <summary>
        /// Suche der angemeldeten Koordinatenreferenzsysteme.
        /// </summary>
        /// <param name="nodes">Kontrolle der Knoten</param>
        /// <returns>Liste der Koordinatenreferenzsysteme</returns>
        private List<TreeNode> FindeKoordRefSys(TreeNodeCollection nodes)
        {
            // Same filter as FindeFachbedeutungen, for entries of kind KoordRefSys. A null
            // collection gives an empty list.
            List<TreeNode> res = new List<TreeNode>();
            if (nodes != null)
                foreach (TreeNode n in nodes)
                {
                    ErstelleNächsteEbene(1, n);
                    if (NavigatorObjekt.PrüfeTyp(n.Tag, typeof(ProfilEintrag)) && ((ProfilEintrag)n.Tag).Typ == EintragArt.KoordRefSys)
                    {
                        res.Add(n);
                    }
                }
            return res;
        }

        /// <summary>
        /// Exportieren der bewerteten Objektarten eines Profils seine Listen.
        /// </summary>
        /// <param name="file">Ausgabedatei</param>
        /// <param name="profil">Profil zum Vergleich</param>
        /// <param name="bKompakt"><c>true</c> es soll die wertefreie Ausgabe (kompakt) geschehen, <c>false</c> es soll die werteabhängige Ausgabe geschehen</param>
        /// <param name="bVerbose"><c>true</c> es werden in der Liste auch unzulässige Schlüssel mit aufgelistet (ausförmliche Darstellung); <c>false</c> unzulässige Schlüssel werden nicht in die Liste übernommen (komprimierte Darstellung)</param>
        /// <param name="res">Liste mit Warnungen</param>
        /// <returns>Liste mit Warnungen</returns>
        public static ArrayList exportiere(string file, Profil profil, bool bKompakt, bool bVerbose, ArrayList res)
        {
            // Summary lines are collected here, starting with a header, and written only after
            // both listings succeed.
            ArrayList besonderheiten = new ArrayList();
            besonderheiten.Add("Schlüsseltabellenname;Grund der Auflistung;Liste der Eigenschaftsnamen");

            // Returns res unchanged, writing nothing, when the file name is null or blank or when
            // the user declines to overwrite. No is the default button.
            if (file == null || file.Trim().Length == 0 ||
                (File.Exists(file) && OKSTRAWerkzeug.MessageBoxShow("Wollen Sie die Datei überschreiben?", "Datei existiert",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.No))
            {
                return res;
            }
            // Encoding.Default is the system ANSI code page on .NET Framework. The writer is
            // closed only at the end of this method.
            StreamWriter sw = new StreamWriter(file, false, Encoding.Default);

            string str = "Profil: " + profil.GibName() + " Version: " + profil.GibVersion().GibText(true);
            sw.WriteLine(str);
            // Relative Darstellung
            string root = Umgebung.GibRessourcenVerzeichnis();
            // A blank resource directory is treated as none, which turns off the relative path.
            if (root == null || root.Trim().Length == 0)
                root = "";
            str = profil.GibDateiname();
            // A case-insensitive prefix match replaces the resource directory with "~\". For
            // example, a root of "C:\Res\" and a file "c:\res\p.xml" give "~\p.xml".
            if (root.Length > 0 && str.ToLower().StartsWith(root.ToLower()))
                str = "~\\" + str.Substring(root.Length);

            sw.WriteLine("Profildatei: " + str);
            sw.WriteLine("Datum: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

            str = "";
            ArrayList koordRefSysList = profil.GibKoordRefSys();
            // The label is written only on the first line, and later lines get the same width in
            // spaces so the entries line up. An empty list writes no line.
            if (koordRefSysList.Count > 0)
            {
                str = "Koordinatenreferenzsystem(e): ";
                foreach (eKoordRefSys ekrs in koordRefSysList)
                {
                    // Each element of the ArrayList is cast to eKoordRefSys and shown as its text
                    // from the KOORDREFSYS enumeration.
                    sw.WriteLine(str + Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)ekrs));
                    str = "                              ";
                }
            }

            ArrayList fblVersionenList = profil.GibFblVersionen();
            // Same layout as the coordinate systems, with 24 spaces matching the label's width.
            if (fblVersionenList.Count > 0)
            {
                str = "Fachbedeutungsliste(n): ";
                foreach (FblVersion fblVersion in fblVersionenList)
                {
                    sw.WriteLine(str + fblVersion.GibText());
                    str = "                        ";
                }
            }

            sw.WriteLine("");

            // Both lists are keyed by schema name, so schemas are written in sorted key order.
            // Object types within a schema keep the profile's enumeration order.
            SortedList schemaObj = new SortedList();
            SortedList schemaKst = new SortedList();
            Enumerator eo = null;

            try
            {
                // eo is released with Vernichte only after both listings have been written.
                eo = profil.GibObjektarten();
                while (eo.MoveNext())
                {
                    Objektart oa = (Objektart)eo.Current;
                    string strSchema = oa.GibSchemaname();
                    // Key tables and other object types go into separate maps and are written in
                    // separate sections.
                    if (oa.IstSchluesseltabelle())
                    {
                        if (schemaKst.ContainsKey(strSchema))
                        {
                            (schemaKst[strSchema] as ArrayList).Add(oa);
                        }
                        else
                        {
                            ArrayList l = new ArrayList();
                            l.Add(oa);
                            schemaKst.Add(strSchema, l);
                        }
                    }
                    else
                    {
                        if (schemaObj.ContainsKey(strSchema))
                        {
                            (schemaObj[strSchema] as ArrayList).Add(oa);
                        }
                        else
                        {
                            ArrayList l = new ArrayList();
                            l.Add(oa);
                            schemaObj.Add(strSchema, l);
                        }
                    }
                }
                // indent2 is 18 spaces, the same column SchreibeSchlüssel uses for key lines.
                string indent = "   ";
                string indent2 = "                  ";

                // Schlüsseltabellen
                sw.WriteLine("Schlüsseltabellen:");
                IDictionaryEnumerator se = schemaKst.GetEnumerator();
                while (se.MoveNext())
                {
                    sw.WriteLine("Schema: " + se.Key.ToString());
                    IEnumerator kst = (se.Value as ArrayList).GetEnumerator();
                    while (kst.MoveNext())
                    {
                        Objektart oa = (Objektart)kst.Current;
                        sw.WriteLine(indent + "Schlüsseltabelle: " + oa.GibName());
                        // In compact mode keys are listed only when the profile's count differs
                        // from the schema's. For example, schema 12 against profile 12 writes
                        // nothing, while profile 10 lists the keys. Non-compact mode always lists
                        // them.
                        if (bKompakt)
                        {
                            AnyType tKst = oa.GibKennungen();
                            int l = profil.GibAnzahlEintraege(oa);
                            int m = 0;
                            if (tKst != null)
                            {
                                m = tKst.GibAnzahl();
                                // The schema's key value is released as soon as it has been
                                // counted.
                                tKst.Vernichte();
                            }
                            // alle Einträge laut OKSTRA-Schema?
                            if (m != l)
                                SchreibeSchlüssel(bKompakt, bVerbose, profil, oa, null, null, sw, indent);
                        }
                        else
                            SchreibeSchlüssel(bKompakt, bVerbose, profil, oa, null, null, sw, indent);

                        // Auffälligkeiten der Schlüsseltabellen
                        bool kennung = false, langtext = false, mehrlangtext = false;
                        // elemList is a comma-separated list of property names that are neither
                        // implicit nor artificial. The same list is attached to every summary line
                        // for this table.
                        bool anfang = true;
                        string elemList = "";
                        int numbOfLangtexte = 0;

                        foreach (Eigenschaft e in oa.GibEigenschaften(true))
                        {
                            if (!e.IstImplizit() && !e.IstKuenstlich())
                            {
                                elemList += (anfang ? "" : ",") + e.GibName();
                                anfang = false;
                            }
                            // Exact, case-sensitive name matches. Only a property named exactly
                            // Kennung or Langtext counts.
                            if (e.GibName().Equals("Kennung"))
                            {
                                kennung = true;
                            }
                            if (e.GibName().Equals("Langtext"))
                            {
                                langtext = true;
                            }
                            if (e.IstLangtext())
                            {
                                numbOfLangtexte++;
                                if (numbOfLangtexte > 1)
                                {
                                    mehrlangtext = true;
                                }
                            }
                        }
                        // A key table is reported when it lacks Kennung or Langtext, when it has
                        // more than one long-text property, or when it is expandable. One table
                        // can add up to three summary lines.
                        if (!(kennung && langtext))
                        {
                            besonderheiten.Add(oa.GibName() + ";Schlüsseltab. abseits von Kennung und Langtext;" + elemList);
                        }
                        if (mehrlangtext)
                        {
                            besonderheiten.Add(oa.GibName() + ";Schlüsseltab. mit mehreren Langtexten;" + elemList);
                        }
                        if (oa.IstErweiterbar())
                        {
                            besonderheiten.Add(oa.GibName() + ";Schlüsseltab. ohne Werte;" + elemList);
                        }
                    }
                }

                // A second header is appended after the key-table rows, so in the summary it comes
                // after them.
                besonderheiten.Add("Schemaname;Objektartname;Relationsname;Relationspartner");
                // Objektarten
                sw.WriteLine("");
                sw.WriteLine("Objektarten:");
                se = schemaObj.GetEnumerator();
                while (se.MoveNext())
                {
                    sw.WriteLine("Schema: " + se.Key.ToString());
                    IEnumerator oe = (se.Value as ArrayList).GetEnumerator();
                    while (oe.MoveNext())
                    {
                        Objektart oa = (Objektart)oe.Current;
                        sw.WriteLine(indent + "Objektart:     " + oa.GibName());
                        // Fresh empty lists are passed for every object type, so nothing carries
                        // over from one object type to the next.
                        Verarbeite(profil, oa, new List<Eigenschaft>(), new List<Objektart>(), bKompakt, bVerbose, sw, indent, indent2);
                    }
                }
                eo.Vernichte();

                // Zusammenfassung aller Besonderheiten
                sw.WriteLine("");
                // The summary is written only when no Ausnahme has interrupted the listings above.
                foreach (string s in besonderheiten)
                    sw.WriteLine(s);
            }
            catch (Ausnahme)
            {
                // An Ausnahme from the library ends the listing with this line and skips the
                // summary. The writer is still closed below.
                sw.WriteLine("Fehler beim Aufzählen der Objektarten. Bitte überprüfen Sie das Protokoll.");
            }

            sw.Close();
            return res;
        }

        /// <summary>
        /// Sammle Subklassen der Objektart und deren Instanzierbarkeit in die Sortierte Liste
        /// </summary>
        /// <param name="o">Ausgangsobjektart</param>
        /// <param name="res">Enthält Objektarten mit Kennungswerten</param>
        /// <remarks>Itteriert rekursiv über alle Subklassen</remarks>
        public static void GibSubklassen(Objektart o, ref SortedList res)
        {
            // Walks depth-first and stores each name with {Objektart, instantiable flag}. A name
            // that is already present stops the descent, so a subclass reached along two paths is
            // stored once and visited once. A null o is ignored, and res stays sorted by name.
            if (o != null)
            {
                if (res.ContainsKey(o.GibName()))
                    return;
                res.Add(o.GibName(), new object[] { o, o.IstInstanzierbar() });
                IEnumerator subOa = o.GibUnterobjektarten().GetEnumerator();
                while (subOa.MoveNext())
                {
                    GibSubklassen((Objektart)subOa.Current, ref res);
                }
            }
        }

        /// <summary>
        /// Sammle Superklassen der Objektart in die ArrayList
        /// </summary>
        /// <param name="o">Ausgangsobjektart</param>
        /// <param name="res">Enthält Objektarten mit Kennungswerten</param>
        /// <remarks>Itteriert rekursiv über alle Superklassen</remarks>
        public static void GibSuperklassen(Objektart o, ref ArrayList res)
        {
            // Collects the names of o and all its base types in pre-order. A name already in res
            // stops that branch, so shared bases appear once. ArrayList.Contains searches
            // linearly.
            if (o != null)
            {
                string name = o.GibName();
                if (res.Contains(name))
                    return;
                res.Add(name);
                IEnumerator basOa = o.GibBasisobjektarten().GetEnumerator();
                while (basOa.MoveNext())
                {
                    GibSuperklassen((Objektart)basOa.Current, ref res);
                }
            }
        }

        /// <summary>
        /// Schreibe die Schlüssel einer Schlüsseltabelle oder einer Subklasse
        /// </summary>
        /// <param name="bKompakt">Kompakte Darstellung</param>
        /// <param name="bVerbose">Ausförmliche Darstellung</param>
        /// <param name="profil">Profil</param>
        /// <param name="o">Objektart</param>
        /// <param name="e">Eigenschaft</param>
        /// <param name="sw">Ausgabe-Stream</param>
        /// <param name="indent">Einrücken</param>
        private static void SchreibeSchlüssel(bool bKompakt, bool bVerbose, Profil profil, Objektart o, Eigenschaft e, Enumerator enr, StreamWriter sw, string indent)
        {
            // s starts at the indent plus 18 spaces, the column used for all key lines.
            string s = indent + "                  ";
            // Keys are taken per property when e is given, by enumerator when enr is given, and
            // otherwise for the whole table. The schema's keys are fetched separately so that
            // counts can be compared in compact mode.
            AnyType tSchlueessel = e != null ? profil.GibKennungen(o, e) : enr != null ? profil.GibKennungen(o, enr) : profil.GibKennungen(o);
            AnyType tOKSTRA = o.GibKennungen();
            int n = 0;

            // A null or unset key value lists nothing. The "keine Schlüssel definiert" line at the
            // end then follows.
            if (tSchlueessel != null && !tSchlueessel.IstUnbelegt())
            {
                // In compact mode, equal counts give one summary line. n takes that count so that
                // the "none defined" line is skipped.
                if (bKompakt && tOKSTRA != null && tOKSTRA.GibAnzahl() == tSchlueessel.GibAnzahl())
                {
                    sw.WriteLine(s + "alle Einträge laut OKSTRA-Schema");
                    n = tSchlueessel.GibAnzahl();
                }
                else
                {
                    // schreibe alle Schlüsselkennungen zusammenhängend
                    Enumerator ie = tSchlueessel.GibEnumerator();
                    eTyp typeK = tSchlueessel.GibTyp();

                    while (ie.MoveNext())
                    {
                        // An Ausnahme while reading a key ends the listing. Lines already written
                        // stay in the output.
                        try
                        {
                            // bei kompakt / bei frei durchiterierter Eigenschaft alle Keys am Stück ohne Langtexte
                            if (bKompakt || e != null)
                            {
                                if (typeK == eTyp.ZEICHENKETTE)
                                {
                                    s += "\"" + (ie.GibObjekt<string>()) + "\" ";
                                    n++;
                                }
                                else if (typeK == eTyp.Ganzzahl)
                                {
                                    s += (ie.GibObjekt<int>()).ToString() + " ";
                                    n++;
                                }

                                if (s.Length > 100)
                                {
                                    sw.WriteLine(s);
                                    s = indent + "                  ";
                                }
                            }

                            // schreibe Schlüsseltabellenwerte vertikal verteilt mit ihren Langtexten incl. mehrere bei frei iterierten Keys
                            else
                            {
                                // In vertical mode each key gets its own line, followed by the
                                // values of all long-text properties looked up by that key. The
                                // key is kept in v or w according to its type.
                                int v = 0;
                                string w = "";

                                if (typeK == eTyp.ZEICHENKETTE)
                                {
                                    w = ie.GibObjekt<string>();
                                    s = indent + "                  \"" + w + "\" ";
                                    n++;
                                }
                                else if (typeK == eTyp.Ganzzahl)
                                {
                                    v = ie.GibObjekt<int>();
                                    s = indent + "                  " + v.ToString() + " ";
                                    n++;
                                }

                                // Liste aller Langtextfelder der Schlüsseltabelle
                                ArrayList lgtLst = new ArrayList();
                                // The long-text properties of the table are gathered anew for
                                // every key.
                                foreach (Eigenschaft lgtEig in from Eigenschaft lgt in o.GibEigenschaften(true) where lgt.IstLangtext() select lgt)
                                {
                                    lgtLst.Add(lgtEig);
                                }

                                foreach (Eigenschaft el in lgtLst)
                                {
                                    // A Ganzzahl key is looked up by int and any other key by
                                    // text. w stays "" when the key is neither Text nor Ganzzahl.
                                    AnyType tWert = typeK == eTyp.Ganzzahl ? el.GibTabellenwert(v) : el.GibTabellenwert(w);
                                    switch (tWert.GibTyp())
                                    {
                                        case eTyp.Ganzzahl:
                                            s = s + tWert.Gib<int>().ToString() + " ";
                                            break;
                                        case eTyp.ZEICHENKETTE:
                                            s += "\"" + (tWert.Gib<string>()) + "\" ";
                                            break;
                                        default:
                                            // Any long-text value that is neither Ganzzahl nor
                                            // Text is shown as the placeholder "????? ".
                                            s += "????? ";
                                            break;
                                    }
                                }
                                sw.WriteLine(s);
                                // s is emptied so that the flush after the loop does not write the
                                // last vertical line a second time.
                                s = "";
                            }
                        }
                        catch (Ausnahme) { break; }
                    }

                    // The key enumerator is released once the loop ends, whether it ran out or
                    // stopped on an Ausnahme.
                    ie.Vernichte();
                }
            }
            // Both key values are released whichever branch ran. The pending horizontal line is
            // written afterwards, because it is only text already held in s.
            if (tOKSTRA != null)
                tOKSTRA.Vernichte();
            if (tSchlueessel != null)
                tSchlueessel.Vernichte();

            // unbeendete Liste ausgeben
            if (s.Trim().Length != 0)
                sw.WriteLine(s);

            // When no key was counted, a message line follows. It is prefixed with whatever s
            // still holds, which is the initial indentation when nothing was read.
            if (n == 0)
                sw.WriteLine(s + "keine Schlüssel definiert");
        }

        /// <summary>
        /// Testet, ob die Objektart in der Objektartenliste enthalten ist
        /// </summary>
        /// <param name="oaList">Liste von Objektarten</param>
        /// <param name="oa">Objektart</param>
        /// <returns><c>true</c> die Objektart ist in Liste enthalten, <c>false</c> sonst</returns>
        /// <remarks>Der Vergleich der Objektart geschieht über die Identifizierer.</remarks>
        private static bool PrüfeObjektart(System.Collections.Generic.List<Objektart> oaList, Objektart oa)
        {
            // A null list or a null object type counts as contained, so missing input always
            // passes this check.
            if (oaList == null || oa == null)
                return true;
            // Object types are matched by identifier, not by reference, so two objects for the
            // same type count as equal.
            foreach (Objektart o in oaList)
                if (o.GibIdentifizierer() == oa.GibIdentifizierer())
                    return true;
            return false;
        }

    } // Navigator

} // OKSTRAWerkzeug
