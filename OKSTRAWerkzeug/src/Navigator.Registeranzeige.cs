/*
 * Fills the navigator's list pane for the selected tree node, choosing a layout by the type of the
 * node's tag. The layouts are: a business object's or object kind's attributes, a coordinate's
 * components, one property's relation partners or profile limits, a status list of object kinds,
 * lists of catalogue versions or reference systems, or a profile's version and name. A
 * ProfilEintrag wrapper is unwrapped first; it supplies the profile's limits, and the profile
 * itself is picked from the context. Tool settings filter rows and default when no tool exists.
 * PrüfeObjekt turns validation output into text for marking rows, and EnumeriereItem adds linked
 * objects in blocks, leaving a continuation row that holds the enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Oklabi_NET;
using Oklabi_NET_Forms;

namespace OKSTRAWerkzeug
{
  /// <summary>
  /// Dialog zur Anzeige eines OKSTRA-Objektes und seiner Eigenschaften und
  /// zum Durchnavigieren der Verknüpfungen
  /// </summary>
  public partial class Navigator : ExplorerDialog
  {
    #region interne Methoden
    /// <summary>
    /// Positionen der Liste gem. den Attributen eines konzeptionellen Objektes
    /// oder dem Inhalt einer als Unterknoten angeklickten Liste aufbauen.
    /// </summary>
    /// <param name="knoten">Element des Strukturbaumes, unter dem die Liste aufgebaut werden soll.</param>
    protected override void FrischeRegisterAuf(TreeNode knoten)
    {
      // A null node leaves the list exactly as it was, headers included.
      if (knoten != null)
      {
        // Called before the list is filled; the object-kind branch below reads knoten.Nodes
        // afterwards.
        ErstelleNächsteEbene(0, knoten);

        try
        {
          // Item wird gemalt, sobald die Eigenschaften und die Größe gesetzt sind
          explorerDialogRegister.BeginUpdate();
          // Every branch starts from an empty list, so rows never accumulate across clicks.
          ListView.ListViewItemCollection items = explorerDialogRegister.Items;
          items.Clear();
          object knTag = knoten.Tag;
          ProfilEintrag knEinTag = null;
          // The wrapper is kept in knEinTag for its profile limits (cardinality, lengths, bounds,
          // pattern), while knTag becomes the wrapped entry, so all later type tests look at the
          // real object.
          if (NavigatorObjekt.PrüfeTyp(knTag, typeof(ProfilEintrag)))
          {
            knEinTag = knTag as ProfilEintrag;
            knTag = knEinTag.Eintrag;
          }
          Color rootColor = knoten.ForeColor;
          // Auswahl Profil nach Kontext
          bool bObjektart = false;
          Profil profil = null;
          // The profile is the tag itself, or the edited profile when an object kind is involved
          // at this node or its parent; otherwise it stays null, which suppresses cardinality
          // brackets and admission checks further down.
          if (NavigatorObjekt.PrüfeTyp(knTag, typeof(Profil)))
            profil = knTag as Profil;
          else if (NavigatorObjekt.PrüfeTyp(knTag, typeof(Objektart)) ||TesteAufObjektart(knoten) ||TesteAufObjektart(knoten.Parent))
          {
            bObjektart = true;
            profil = EditiertesProfil;
          }
          bool bFuerFstKlasse = false; // == Modellierung == eModellierung::fachlich
          // The cast to object forces a plain reference comparison. The version object is released
          // with Vernichte right after its modelling is read.
          if ((object)profil != null)
          {
            Oklabi_NET.Version verProfil = profil.GibVersion();
            // Only used to decide whether inverse references get the " (invers)" suffix.
            bFuerFstKlasse = verProfil.GibModellierung() == eModellierung.fachlich;
            verProfil.Vernichte();
          }
          // Without a tool, empty entries are hidden here, whereas the status-list branch below
          // defaults to showing them.
          bool bEmptyAllowed = tool != null ? tool.ZeigeLeereEinträgeListe : false;
          if (NavigatorObjekt.PrüfeTyp(knTag, typeof(Fachobjekt)) || NavigatorObjekt.PrüfeTyp(knTag, typeof(Objektart)))
          {
            // aktuelle Attribute einer Instanzklasse oder aktuelle Einträge einer Kardinalitätsliste
            Fachobjekt fObj = NavigatorObjekt.PrüfeTyp(knTag, typeof(Fachobjekt)) ? (Fachobjekt)knTag : null;
            Objektart objart = fObj == null ? (Objektart)knTag : fObj.GibObjektart();

            explorerDialogSpalte1.Text = "Eigenschaft";
            navigatorSpalte2.Text = fObj == null ? "Typ" : "Wert";
            ArrayList eigs = null;
            bool bOpt = false;
            // In the profile context the rows come from the child nodes' tags rather than from the
            // model. bOpt then holds when the parent's wrapped entry is not a property, and it
            // needs the parent's tag to be a ProfilEintrag.
            if (bObjektart && fObj == null && !objart.IstSchluesseltabelle())
            {
              // neu angeklicktes Profil >> Eintragsliste wird aufgefrischt
              eigs = new ArrayList(knoten.Nodes.Count);
              foreach (TreeNode tnEig in knoten.Nodes)
                eigs.Add(tnEig.Tag);
              bOpt = !NavigatorObjekt.PrüfeTyp((knoten.Parent.Tag as ProfilEintrag).Eintrag, typeof(Eigenschaft));
            }
            else
              // irgendwie vom Bibliotheksbaumknopf oder in einer Schlüsseltabelle
              eigs = objart.GibEigenschaften(true);
            // Defaults without a tool: implicit hidden, origin prefix on, no validation, inverse
            // shown.
            bool hideImplizit = tool != null ? !tool.ZeigeImplizit : true;
            bool hideHerkunft = tool != null ? tool.ZeigeHerkunft : true;
            bool checkError = tool != null ? tool.ZeigeFehler : false;
            bool showInverse = tool != null ? tool.ZeigeInverse : true;
            string prüfe = checkError && fObj != null ? PrüfeObjekt(fObj) : "";
            string attr = "";
            // Two leading rows show the wrapper's own cardinality. Example: KardMin 1, KardMax -1
            // gives "1" and "*"; the minimum row is flagged because a minimum exists, and the
            // maximum row is not flagged because it is unbounded.
            if (bOpt)
            {
              if (objart != null && objart.IstVereinigungstyp())
                explorerDialogSpalte1.Text = "Eigenschaft <union>";
              attr = knEinTag.KardMin.ToString();
              bool hasNoMinimum = knEinTag.KardMin != 0;
              ProfilEintrag vprEin = new ProfilEintrag(knEinTag, EintragArt.KardMin, hasNoMinimum, knEinTag.KardMin, knEinTag.KardMax);
              ErzeugeItem(rootColor, items, vprEin, "Mindestanzahl im Datenbestand", attr, false,
                false, hasNoMinimum, bObjektart, knEinTag.KardMax == 0, true);
              // Both -1 and Int32.MaxValue mean unbounded and are shown as "*".
              attr = knEinTag.KardMax == -1 || knEinTag.KardMax == Int32.MaxValue ? "*" : knEinTag.KardMax.ToString();
              bool hasNoMaximum = knEinTag.KardMax != -1 && knEinTag.KardMax != Int32.MaxValue;
              ProfilEintrag vprEax = new ProfilEintrag(knEinTag, EintragArt.KardMax, hasNoMaximum, knEinTag.KardMin, knEinTag.KardMax);
              ErzeugeItem(rootColor, items, vprEax, "Höchstanzahl im Datenbestand", attr, false,
                false, hasNoMaximum, bObjektart, knEinTag.KardMax == 0, true);
              attr = "";
            }

            // Each element is either a ProfilEintrag wrapping a property (profile context) or a
            // bare Eigenschaft from the model.
            foreach (object eigOderEin in eigs)
            {
              Eigenschaft eig = null;
              ProfilEintrag ein = null;
              if (NavigatorObjekt.PrüfeTyp(eigOderEin, typeof(ProfilEintrag)))
              {
                // Kardinalitäts-Attr-Eintrag-Besitzer oder Bibliotheks-Eintrag, der eine Eigenschaft besitzt
                ein = eigOderEin as ProfilEintrag;
                eig = (Eigenschaft)ein.Eintrag;
              }
              else
              {
                // direkte Eigenschaft
                eig = eigOderEin as Eigenschaft;
                // A bare property under a profile gets a temporary entry holding the profile's
                // cardinality, with index 0 as minimum and index 1 as maximum. Without a profile
                // ein stays null; it is only read under profile != null.
                if (profil != null)
                {
                  // Eintrag fehlt wegen aktuell nicht existenter Instanzen
                  ein = new ProfilEintrag(eig, EintragArt.Eigenschaft);
                  ArrayList kard = profil.GibKardinalitaet(eig);
                  ein.KardMin = (int)kard[0];
                  ein.KardMax = (int)kard[1];
                }
              }

              // For object kinds, inverse properties are hidden unless shown by the tool, implicit
              // ones when hideImplizit is set, and artificial ones always. For objects, implicit
              // and artificial ones are hidden together.
              if (fObj == null)
              {
                if (eig.IstInvers() && !showInverse || eig.IstImplizit() && hideImplizit  || eig.IstKuenstlich()) continue;
              }
              else
                if (hideImplizit && (eig.IstImplizit() || eig.IstKuenstlich())) continue;
              string eigName = eig.GibName();
              // Even with implicit properties shown, an implicit or artificial "Geometrie"
              // attribute of an object is skipped.
              if (fObj != null && (eig.IstImplizit() || eig.IstKuenstlich()) && "Geometrie".Equals(eigName)) continue; // unbelegt, ignorieren

              bool bInaktiv = false;
              bool bWarn = checkError ? prüfe.IndexOf(eigName) >= 0 : false;
              // The origin's name is prefixed when the flag is true, which is the tool's
              // ZeigeHerkunft setting, or always without a tool.
              string prefix = hideHerkunft ? eig.GibHerkunft().GibName() + ":" : "";
              AnyType att = fObj == null ? null : fObj.Gib(eigName);
              bool bExpand = false;
              // Non-short-circuit | on bools: a row is read-only in object-kind context, without
              // an object, or for read-only properties.
              bool bReadonly = (bObjektart || fObj == null) | eig.IstNurLesbar();
              bool bEmptyOK = true;
              eTyp typ = eig.GibTyp();
              // For an object, a reference row shows the partner count and can be expanded.
              // Example: 1 gives "1 Fachobjekt: X" and 3 gives "3 Fachobjekte: X". With 0 partners
              // the row is dropped unless empty entries are allowed.
              if (typ == eTyp.Assoziation)
              {
                if (fObj != null)
                {
                  int anz = att.GibAnzahl();
                  if (bEmptyAllowed || anz > 0)
                  {
                    attr = anz.ToString() + " Fachobjekt" + (anz != 1 ? "e: " : ": ") + eig.GibAssoziation().GibName();
                    bExpand = true;
                  }
                  else
                    bEmptyOK = false;
                }
                else
                {
                  // Without an object, the row describes the target kind, wrapped as "Liste (...)"
                  // or "Menge (...)" when multivalued.
                  Objektart att2 = eig.GibAssoziation();
                  if (att2 != null)
                  {
                    // korrekt nur vor FstPrüf4 (Aufzaehlung nicht implementiert)
                    if (att2.IstSchluesseltabelle())
                      attr = "Schlüsseltabelle ";
                    else if (att2.IstAufzaehlung())
                      attr = "Aufzählung ";
                    else
                      attr = att2.IstKonzeptionell() ? "Datentyp " : !att2.IstInstanzierbar() ? "Ober-Objektart " : "Fachobjekt ";
                    attr += att2.GibName();
                    if (eig.IstMehrwertig())
                      attr = (eig.IstGeordnet() ? "Liste (" : "Menge (") + attr + ")";
                    // A target not admitted by the profile warns, unless one of its subclasses is
                    // admitted. If the warning remains, the row is also inactive and is shown only
                    // when empty entries are allowed.
                    if (profil != null && !IstZugelassen(att2))
                    {
                      bWarn = true;
                      ArrayList uklassen = new ArrayList();
                      GibAlleUnterklassen(att2, ref uklassen);
                      // Erfolg, sobald einer der Unterklassen dargestellt werden darf
                      foreach (Objektart objart2 in uklassen)
                        if (IstZugelassen(objart2))
                        {
                          bWarn = false;
                          break;
                        }
                      if (bWarn)
                        bInaktiv = true;
                    }
                    bEmptyOK = bEmptyAllowed || !bWarn;
                  }
                }
              }
              else if (fObj != null)
              {
                // An unset plain value hides the row unless empty entries are allowed; artificial
                // attributes are always read-only.
                bEmptyOK = bEmptyAllowed || !att.IstUnbelegt();
                attr = bEmptyOK ? att.GibText() : "";
                if (eig.IstKuenstlich())
                  bReadonly = true;
              }
              else
              {
                // Objekt einer Objektart
                attr = Umgebung.GibTextZuWert(eAufzaehlungen.oklabi, (int)eig.GibTyp());
                if (eig.IstMehrwertig())
                  attr = (eig.IstGeordnet() ? "Liste (" : "Menge (") + attr + ")";
                // zusätzlich abfragen
                int len = eig.GibLaenge();
                if (len > 0 && len < Int32.MaxValue) // 0 typischerweise bei string
                {
                  // Example: length 20 gives ", Länge 20", and a fixed length adds " (fest)".
                  attr += ", Länge " + len.ToString();
                  if (!eig.HatVariableLaenge())
                    attr += " (fest)";
                }
              }
              // The profile cardinality is appended, e.g. min 0 and max Int32.MaxValue gives "
              // [0:*]". A maximum of 0 means the profile excludes the property, so the row is
              // flagged, inactive and only shown when empty entries are allowed. Otherwise any
              // difference from the model's cardinality raises a warning.
              if (fObj == null && profil != null)
              {
                attr = attr + " [" + ein.KardMin.ToString() + ":" + (ein.KardMax == -1 || ein.KardMax == Int32.MaxValue ? "*" : ein.KardMax.ToString()) + "]";
                if (ein.KardMax == 0)
                {
                  bWarn = true;
                  bInaktiv = true;
                  bEmptyOK = bEmptyAllowed;
                }
                else
                {
                  ArrayList kardEig = eig.GibKardinalitaet();
                  if (!object.Equals(kardEig[1], ein.KardMax) || !object.Equals(kardEig[0], ein.KardMin))
                    bWarn = true;
                }
                if (!bFuerFstKlasse && typ == eTyp.Assoziation && eig.IstInvers())
                  attr += " (invers)";
              }
              // Each row gets its own new ProfilEintrag as tag, so later edits of a row do not
              // share a tag object.
              if (bEmptyOK)
              {
                // aktuell bekanntes Attribut
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft), prefix + eigName, attr != null ? attr : "", bExpand,
                  bReadonly, bWarn, bObjektart, bInaktiv);
              }
            }
          }
          else if (NavigatorObjekt.PrüfeTyp(knTag, typeof(Koordinate)))
          {
            explorerDialogSpalte1.Text = "Koordinate";
            navigatorSpalte2.Text = "Wert";
            Koordinate koord = (Koordinate)knTag;
            double value = koord.X();
            // Decimals follow the coordinate tolerance. Example: 0.001 gives log10 -3, abs 3, plus
            // 1, so "F4"; 0.5 gives floor -1, so "F2"; 1 gives "F1".
            int decimals = (int)(Math.Abs(Math.Floor(Math.Log10(Umgebung.GibEinstellung<double>(eEinstellung.koordTol)))) + 1);
            string format = "F" + decimals.ToString();
            ErzeugeItem(rootColor, items, koord, "X", value.ToString(format), false, true, false, bObjektart);
            value = koord.Y();
            ErzeugeItem(rootColor, items, koord, "Y", value.ToString(format), false, true, false, bObjektart);
            value = koord.Z();
            ErzeugeItem(rootColor, items, koord, "Z", value.ToString(format), false, true, false, bObjektart);
            // Both the reference-system and the height-system texts are read from the koordRefSyst
            // enumeration.
            string wert = Umgebung.GibTextZuWert(eAufzaehlungen.koordRefSyst, (int)koord.GibKoordRefSys());
            ErzeugeItem(rootColor, items, koord, "Koordinatenreferenzsystem", wert, false, true, false, bObjektart);
            wert = Umgebung.GibTextZuWert(eAufzaehlungen.koordRefSyst, (int)koord.GibHoehensystem());
            ErzeugeItem(rootColor, items, koord, "Höhensystem", wert, false, true, false, bObjektart);
          }
          else if (NavigatorObjekt.PrüfeTyp(knTag, typeof(Eigenschaft)))
          {
            Eigenschaft eig = (Eigenschaft)knTag;
            // Under a business object the node stands for one of its attributes, and the list
            // shows that attribute's content.
            if (NavigatorObjekt.PrüfeTyp(knoten.Parent.Tag, typeof(Fachobjekt)))
            {
              // aktuelles Attribut eines Fachobjektes
              explorerDialogSpalte1.Text = "Relationspartner";
              navigatorSpalte2.Text = "";
              Fachobjekt pObj = (Fachobjekt)knoten.Parent.Tag;
              AnyType att = pObj.Gib(eig.GibName());
              bool bReadonly = eig.IstNurLesbar();
              // Only reference and coordinate attributes produce rows; any other type leaves the
              // list empty.
              switch (att.GibTyp())
              {
                case eTyp.Assoziation:
                  if (!att.IstMehrwertig())
                  {
                    Fachobjekt obj = att.Gib<Fachobjekt>();
                    // A single partner becomes one expandable row named by GibKnotenName.
                    ErzeugeItem(rootColor, items, obj, GibKnotenName(obj), "", true, bReadonly, false, bObjektart);
                  }
                  else if (!att.IstGeordnet())
                    EnumeriereItem(rootColor, att.Gib<Fachobjekt, Hashtable>().GetEnumerator(), items, bReadonly, false, false, bObjektart);
                  else
                    EnumeriereItem(rootColor, att.Gib<Fachobjekt, ArrayList>().GetEnumerator(), items, bReadonly, false, false, bObjektart);
                  break;
                case eTyp.koord:
                  // A single coordinate gets three rows; a multivalued one gets a single
                  // placeholder row with the attribute as tag.
                  if (!att.IstMehrwertig())
                  {
                    Koordinate koord = att.Gib<Koordinate>();
                    ErzeugeItem(rootColor, items, koord, "Koordinate", koord.GibText(), false, true, false, bObjektart);
                    string wert = Umgebung.GibTextZuWert(eAufzaehlungen.koordRefSyst, (int)koord.GibKoordRefSys());
                    ErzeugeItem(rootColor, items, koord, "Koordinatenreferenzsystem", wert, false, true, false, bObjektart);
                    wert = Umgebung.GibTextZuWert(eAufzaehlungen.koordRefSyst, (int)koord.GibHoehensystem());
                    ErzeugeItem(rootColor, items, koord, "Höhensystem", wert, false, true, false, bObjektart);
                  }
                  else if (!att.IstGeordnet())
                    ErzeugeItem(rootColor, items, att, "Koordinatenmenge", "", false, true, false, bObjektart);
                  else
                    ErzeugeItem(rootColor, items, att, "Koordinatenliste", "", false, true, false, bObjektart);
                  break;
              }
            }
            else if (TesteAufObjektart(knoten))
            {
              // zur Definition einer Eigenschaft einer Objektart
              explorerDialogSpalte1.Text = "Eigenschaft";
              navigatorSpalte2.Text = "Wert";
              ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft), "Name", eig.GibName(), false, true, false, bObjektart);
              eTyp value = eig.GibTyp();
              string attr = "";
              Verweistyp beSicher = Verweistyp.Unbekannt; // nur falls Objektverweis
              // Bei Verweis auf Objektart Typ der Datenhaltung als Text
              if (value == eTyp.Assoziation)
              {
                Objektart objart = eig.GibAssoziation();
                if (objart != null)
                {
                  // korrekt nur vor FstPrüf4 (Aufzaehlung nicht implementiert)
                  if (objart.IstSchluesseltabelle())
                    attr = "Schlüsseltabelle ";
                  else if (objart.IstAufzaehlung())
                    attr = "Aufzählung ";
                  else
                    attr = objart.IstKonzeptionell() ? "Datentyp " : !objart.IstInstanzierbar() ? "Ober-Objektart " : "Fachobjekt ";
                  attr += objart.GibName();
                  // A Fachid of 0 is treated as allowing both object references and business
                  // identifiers.
                  beSicher = (int)knEinTag.Fachid == 0 ? Verweistyp.beides : knEinTag.Fachid;
                }
              }
              int mxln = -1;
              int miln = -1;
              string längenBezeichnung = "";
              bool withBounds = false;
              bool withLength = false;
              bool withMinLength = false;
              bool readOnly = false;
              bool bEAdd = false;
              // attr is still empty for every non-reference type and for a reference without an
              // association; only then is the base type text used.
              if (attr.Length == 0)
              {
                // basic
                attr = Umgebung.GibTextZuWert(eAufzaehlungen.oklabi, (int)value);
                if (value == eTyp.ZEICHENKETTE)
                {
                  int attrLen = eig.GibLaenge();
                  // A MaxLaenge or MinLaenge of -1 means the profile sets no value, so the model's
                  // value is used instead. A fixed-length string makes its length rows read-only.
                  mxln = knEinTag.MaxLaenge == -1 ? attrLen : knEinTag.MaxLaenge;
                  if (!eig.HatVariableLaenge())
                  {
                    readOnly = true;
                    attr = attr + " (feste Länge=" + attrLen.ToString() + ")";
                  }
                  else if (mxln > 0 && mxln < Int32.MaxValue)
                    attr += " (Länge begrenzt)";
                  miln = knEinTag.MinLaenge == -1 ? eig.GibLaengeMin() : knEinTag.MinLaenge;
                  längenBezeichnung = "Länge";
                  withLength = true;
                  withMinLength = true;
                }
                else if (value == eTyp.Ganzzahl || value == eTyp.Zahl)
                {
                  withBounds = true;
                  withLength = true;
                  // For numbers the length fields stand for the number of decimal places, and the
                  // bounds rows are shown too.
                  mxln = knEinTag.MaxLaenge == -1 ? eig.GibLaenge() : knEinTag.MaxLaenge;
                  miln = knEinTag.MinLaenge == -1 ? eig.GibLaengeMin() : knEinTag.MinLaenge;
                  längenBezeichnung = "Anzahl Dezimalstellen";
                }
                else if (value == eTyp.logischerWert || value == eTyp.vorzeichen)
                  withBounds = true;
              }
              ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft), "Basisdatentyp", attr, false, true, false, bObjektart);
              Objektart eigFDT = eig.GibFachdatentyp();
              attr = "";
              string eigDTBez = "";
              // A domain data type shows its unit symbol when it has one, unescaping it if it
              // contains "%", and otherwise its name.
              if (eigFDT != null && eigFDT.IstFachdatentyp())
              {
                attr = eigFDT.GibTypkennzeichner<string>(eTypkennzeichner.zeichen);
                if (attr.Length > 0)
                {
                  eigDTBez = "Maßeinheit";
                  if (attr.Contains("%"))
                    attr = OklabiManaged.Unescape(attr);
                }
                else
                {
                  eigDTBez = "Datentyp";
                  attr = eigFDT.GibName();
                }
              }
              if (attr.Length > 0)
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft), eigDTBez, attr, false, true, false, bObjektart);
              bool bModified = false;
              if (withMinLength)
              {
                // A fixed-length string shows its fixed length and is never marked as changed.
                // Example: model minimum 0 and profile minimum 3 gives "3 (statt 0)".
                attr = (readOnly ? mxln : miln).ToString();
                bModified = !readOnly && miln != eig.GibLaengeMin();
                if (bModified)
                  attr = attr + " (statt " + eig.GibLaengeMin().ToString() + ")";
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft, EigenschaftProperty.minLaenge, knEinTag),
                  "minimale " + längenBezeichnung, attr, false,
                  readOnly, bModified, bObjektart);
              }
              if (withLength)
              {
                // "*" stands for Int32.MaxValue or for 0 with a minimum of 0.
                attr = mxln == Int32.MaxValue || mxln == 0 && miln == 0 ? "*" : mxln.ToString();
                int eilen = eig.GibLaenge();
                // An unbounded profile value counts as 0 unless the model is unbounded too, then
                // it is compared with the model length. Example: profile 50 and model 100 gives
                // "50 (statt 100)". A 0 maximum with a minimum that differs from the model's also
                // counts as changed.
                bModified = !(mxln == Int32.MaxValue && eilen != Int32.MaxValue ? 0 : mxln).Equals(eilen) || mxln == 0 && miln != eig.GibLaengeMin();
                if (bModified)
                  attr += " (statt " + (eilen == Int32.MaxValue || eilen == 0 && eig.GibLaengeMin() == 0 ? "*" : eilen.ToString()) + ")";
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft, EigenschaftProperty.maxLaenge, knEinTag),
                  "maximale " + längenBezeichnung, attr, false,
                  readOnly, bModified, bObjektart);
              }
              // The reference kind row is editable and is marked whenever the kind is not
              // "beides"; an unknown kind adds no row.
              if (value.Equals(eTyp.Assoziation))
              {
                switch (beSicher)
                {
                  case Verweistyp.beides:
                    attr = "Objektverweis oder Fachkennung";
                    break;
                  case Verweistyp.NurInstanzen:
                    attr = "nur per Objektverweis";
                    break;
                  case Verweistyp.NurKennungen:
                    attr = "nur per Fachkennung (symbolisch)";
                    break;
                  default:
                    attr = "";
                    break;
                }
                if (attr.Length > 0)
                {
                  bModified = !beSicher.Equals(Verweistyp.beides);
                  ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft,EigenschaftProperty.fachid, knEinTag),
                    "Verweistyp", attr, false, false, bModified, bObjektart);
                }
              }
              if (value.Equals(eTyp.ZEICHENKETTE))
              {
                attr = knEinTag.Muster;
                // object.Equals also handles a null pattern on either side.
                bModified = !object.Equals(attr, eig.GibMuster());
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft, EigenschaftProperty.Muster, knEinTag),
                  "Muster", attr, false, false, bModified, bObjektart);
              }
              if (withBounds)
              {
                // Index 0 is the bound value and index 1 is its exclusion flag. The value row and
                // the flag row share one changed mark, and only the flag row is editable.
                ArrayList minmax = eig.GibObergrenze();
                bModified = !object.Equals(minmax[0], knEinTag.Maximum[0]) || !object.Equals(minmax[1], knEinTag.Maximum[1]);
                attr = TranslateIntervalBorder(knEinTag.Maximum);
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft, EigenschaftProperty.Obergrenze, knEinTag),
                  "Wert Obergrenze", attr, false, true, bModified, bObjektart);
                attr = object.Equals(knEinTag.Maximum[1], true) ? "Ja" : "Nein";
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft, EigenschaftProperty.ObergrenzeFlagge, knEinTag),
                  "Obergrenze ausgeschlossen", attr, false, false, bModified, bObjektart);
                minmax = eig.GibUntergrenze();
                bModified = !object.Equals(minmax[0], knEinTag.Minimum[0]) || !object.Equals(minmax[1], knEinTag.Minimum[1]);
                attr = TranslateIntervalBorder(knEinTag.Minimum);
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft, EigenschaftProperty.Untergrenze, knEinTag),
                  "Wert Untergrenze", attr, false, true, bModified, bObjektart);
                attr = object.Equals(knEinTag.Minimum[1], true) ? "Ja" : "Nein";
                ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft, EigenschaftProperty.UntergrenzeFlagge, knEinTag),
                  "Untergrenze ausgeschlossen", attr, false, false, bModified, bObjektart);
              }
              attr = eig.IstMehrwertig() ? (eig.IstGeordnet() ? "Liste" : "Menge") : "ohne";
              ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft), "Aggregation", attr, false, true, false, bObjektart);
              // A non-optional property is always mandatory; an optional one counts as mandatory
              // only when the profile raises its minimum above 0.
              attr = eig.IstOptional() ? knEinTag.KardMin > 0 ? "Ja" : "Nein" : "Ja";
              ErzeugeItem(rootColor, items, new ProfilEintrag(eig, EintragArt.Eigenschaft), "Pflichteigenschaft", attr, false, true, false, bObjektart);
              ArrayList kard = eig.GibKardinalitaet();
              attr = knEinTag.KardMin.ToString();
              bModified = false;
              if (!object.Equals(kard[0], knEinTag.KardMin))
              {
                attr += " (statt " + kard[0].ToString() + ")";
                bModified = true;
              }
              // Each cardinality row gets its own entry, which points back to the node's wrapper
              // through Besitzer and names the edited field through Property.
              ProfilEintrag vprEin = new ProfilEintrag(eig, EintragArt.KardMin, false, knEinTag.KardMin, knEinTag.KardMax);
              vprEin.Besitzer = knEinTag;
              vprEin.Property = EigenschaftProperty.minKard;
              ErzeugeItem(rootColor, items, vprEin, "Minimale Kardinalität", attr, false,
                true, bModified, bObjektart, bEAdd);
              bModified = false;
              attr = knEinTag.KardMax == -1 || knEinTag.KardMax == Int32.MaxValue ? "*" : knEinTag.KardMax.ToString();
              if (!object.Equals(kard[1], knEinTag.KardMax))
              {
                // The model's unbounded maximum is stored as Int32.MaxValue and is shown as "*".
                attr += " (statt " + ((int)kard[1] == Int32.MaxValue ? "*" : kard[1].ToString()) + ")";
                bModified = true;
              }
              // Set after the minimum row was added, so only the maximum row receives true here.
              if (knEinTag.KardMax == 0)
                bEAdd = true;
              ProfilEintrag vprEax = new ProfilEintrag(eig, EintragArt.KardMax, false, knEinTag.KardMin, knEinTag.KardMax);
              vprEax.Besitzer = knEinTag;
              vprEax.Property = EigenschaftProperty.maxKard;
              ErzeugeItem(rootColor, items, vprEax, "Maximale Kardinalität", attr, false,
                true, bModified, bObjektart, bEAdd);
              // Inactive colour when the profile excludes the property (maximum 0) or its Wert is
              // not the boxed int 1. Cardinality colour when the profile's cardinality differs
              // from the model's. Otherwise the tree's default colour.
              knoten.ForeColor = knEinTag.KardMax == 0 || !object.Equals(knEinTag.Wert, 1) ? inactiveColor :
                (int)kard[0] != knEinTag.KardMin || (int)kard[1] != knEinTag.KardMax ? kardColor :
                explorerDialogBaum.ForeColor;
            }
          }
          else if (NavigatorObjekt.PrüfeTyp(knTag, typeof(SortedList)))
          {
            // Keys are object-kind names and values are StatusListe entries. Entries without the
            // flag are drawn in the inactive colour and flagged, and are shown only when empty
            // entries are displayed (the default without a tool).
            explorerDialogSpalte1.Text = "Objektart";
            navigatorSpalte2.Text = "Typ";
            IDictionaryEnumerator di = ((SortedList)knTag).GetEnumerator();
            bool showEmpty = tool != null ? tool.ZeigeLeereEinträgeListe : true;
            while (di.MoveNext())
            {
              StatusListe stat = (StatusListe)di.Value;
              if (showEmpty || stat.Flagge)
              {
                string attr = "";
                if (stat.Objektart != null)
                {
                  // korrekt nur vor FstPrüf4 (Aufzaehlung nicht implementiert)
                  if (stat.Objektart.IstSchluesseltabelle())
                    attr = "Schlüsseltabelle";
                  else if (stat.Objektart.IstKonzeptionell())
                    attr = "Datentyp";
                  else if (stat.Objektart.IstAufzaehlung())
                    attr = "Aufzählung";
                  else
                    attr = !stat.Objektart.IstInstanzierbar() ? "Ober-Objektart" : "Fachobjekt";
                }
                ErzeugeItem(stat.Flagge ? explorerDialogRegister.ForeColor : inactiveColor, items,
                  new ProfilEintrag(di.Value, EintragArt.Objektart), di.Key.ToString(), attr, false, true, !stat.Flagge, true, !stat.Flagge);
              }
            }
          }
          else if (NavigatorObjekt.PrüfeTyp(knTag, typeof(ArrayList)))
          {
            // Without a wrapper the kind is the enum's zero value; kinds other than the two
            // handled leave the list empty.
            EintragArt artEintrag = (EintragArt)(knEinTag != null ? (int)knEinTag.Typ : 0);
            if (artEintrag == EintragArt.FblVersion || artEintrag == EintragArt.KoordRefSys)
            {
              explorerDialogSpalte1.Text = artEintrag == EintragArt.FblVersion ? "Fachbedeutungsliste" : "Koordinatenreferenzsystem";
              navigatorSpalte2.Text = "";
              IEnumerator enu = ((ArrayList)knTag).GetEnumerator();
              while (enu.MoveNext())
              {
                string attr;
                if (artEintrag == EintragArt.FblVersion)
                  attr = (enu.Current as FblVersion).GibText();
                else
                {
                  eKoordRefSys koordrefsys = (eKoordRefSys)enu.Current;
                  attr = Umgebung.GibTextZuWert(eAufzaehlungen.koordRefSyst, (int)koordrefsys);
                }
                ErzeugeItem(explorerDialogRegister.ForeColor, items,
                  new ProfilEintrag(enu.Current, artEintrag), attr, "", false, true, false, true, false);
              }
            }
          }
          else if (NavigatorObjekt.PrüfeTyp(knTag, typeof(Profil)))
          {
            explorerDialogSpalte1.Text = "Datenmodellversion";
            navigatorSpalte2.Text = "Profilname";
            Oklabi_NET.Version ver = profil.GibVersion();
            string attr = ver.GibText(true/*nurSichtbareFblVersionen*/);
            ver.Vernichte();
            // A string stored as the wrapper's Wert takes precedence over the profile's own name.
            string text2 = knEinTag != null && NavigatorObjekt.PrüfeTyp(knEinTag.Wert, typeof(string)) ? (string)knEinTag.Wert : profil.GibName();
            ErzeugeItem(explorerDialogRegister.ForeColor, items, new ProfilEintrag(profil, EintragArt.Profil), attr, text2, false, true, false, true, false);
          }
          else
          {
            // Unknown tag types leave an empty list with blank headers.
            explorerDialogSpalte1.Text = "";
            navigatorSpalte2.Text = "";
          }
        }
        catch (Ausnahme ausn)
        {
          // Library exceptions report their own message text, and all others report Message; in
          // both cases the rows added so far stay visible.
          Fehlermeldung.Fehler("Fehler bei der Anzeige der Attributwerte. Meldung:\n" + ausn.GibMeldungstext());
        }
        catch (Exception ex)
        {
          Fehlermeldung.Fehler("Fehler bei der Anzeige der Attributwerte. Meldung:\n" + ex.Message);
        }
        finally
        {
          // Always ends the batch update, so the list is redrawn even after an error.
          explorerDialogRegister.EndUpdate();
        }
      }
    }

    /// <summary>
    /// Collects validation messages as text: a text-buffer logger is registered, IstGueltig runs
    /// and the buffer is read. The logger returned by the first Registriere is then registered
    /// again. The boolean result is ignored, and anything other than a business object yields an
    /// empty string.
    /// </summary>
    private string PrüfeObjekt(object fObj)
    {
      // prüfen
      if (NavigatorObjekt.PrüfeTyp(fObj, typeof(Fachobjekt)))
      {
        Ausgabe aus = Textpuffer.Erzeuge().GibAusgabe();
        Protokollant prot = Umgebung.Registriere(TextpufferProtokollant.Erzeuge(aus));
        (fObj as Fachobjekt).IstGueltig();
        string fehler = (aus as TextpufferAusgabe).GibPuffer();
        Umgebung.Registriere(prot);
        return fehler;
      }
      else
        return "";
    }
    /// <summary>
    /// Fachobjekte einer Aufzählung blockweise als Listeneinträge erzeugen
    /// </summary>
    private void EnumeriereItem(Color foreColor, IEnumerator enumerator, ListView.ListViewItemCollection items, bool bReadonly, bool bExpand, bool bError, bool bShowProfile)
    {
      int lCount = tool != null ? tool.Blockungsfaktor : Int32.MaxValue;
      // With bExpand set, the first object reuses the list's last row, namely the continuation
      // row, instead of adding a new one. Example: block 100 and 250 objects gives three calls,
      // each filling the previous green row first.
      bool bExp = bExpand;
      while (enumerator.MoveNext())
      {
        Fachobjekt fObj = null;
        // Hashtable enumerators yield the objects as keys; list enumerators yield them directly.
        if (enumerator is IDictionaryEnumerator)
          fObj = (Fachobjekt)(enumerator as IDictionaryEnumerator).Key;
        else
          fObj = (Fachobjekt)enumerator.Current;
        if (bExp)
        {
          bExp = false;
          ListViewItem li = items[items.Count - 1];
          li.Tag = fObj;
          li.Text = GibKnotenName(fObj);
          li.BackColor = SystemColors.Window;
        }
        else
          ErzeugeItem(foreColor, items, fObj, GibKnotenName(fObj), "", true, bReadonly, bError, bShowProfile);
        // Example: with a factor of 2, the second object brings the counter to 0, and the
        // continuation row is added right after it.
        if ((--lCount) == 0)
        {
          ListViewItem li = ErzeugeItem(foreColor, items, null, "... weitere Einträge folgen", "", true, true, false, bShowProfile);
          li.Tag = enumerator;
          li.BackColor = Color.LightGreen;
          return;
        }
      }
    }
    #endregion interne Methoden
  }
}
