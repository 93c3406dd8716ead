/*
 * Walks an object type's properties and writes a text description of how a profile restricts them,
 * and also handles the navigator's tree, register list and context menu. Verarbeite dispatches
 * each property by type. Basic types go to VerarbeiteBasisdatentyp, which writes cardinality, data
 * type and any range, decimal places, length or pattern that differ from the model. Relations go
 * to VerarbeiteRelation, which lists allowed and forbidden partner types and recurses into complex
 * data types and key tables. Along the way, eigList acts as a property path stack and oaList as a
 * cycle guard. KontextMenüPopup must run first: it stores targetNode, targetItem and targetObject,
 * which the click handlers such as löscheRelation_Click read later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Oklabi_NET;
using Version = Oklabi_NET.Version;

namespace OKSTRAWerkzeug
{
  public partial class Navigator : ExplorerDialog
  {
    /// <summary>
    /// Writes entries for every non-artificial, non-implicit property of oArt, indented by indent
    /// plus indent2. On return, both eigList and oaList hold exactly what the caller passed in,
    /// because every push here is matched by a pop.
    /// </summary>
    private static bool Verarbeite(Profil profil,
                                   Objektart oArt,
                                   List<Eigenschaft> eigList,
                                   List<Objektart> oaList,
                                   bool bKompakt,
                                   bool bVerbose,
                                   StreamWriter sw,
                                   string indent,
                                   string indent2)
    {
      bool result = true;
      // Together with the Add and Remove below, this stops endless recursion when a complex data
      // type leads back to a type already on the current descent, e.g. A -> B -> A.
      if (PrüfeObjektart(oaList, oArt))
      {
        // von dieser Objektart wurde schon gestartet
        return true;
      }
      // The type is removed again before returning, so only the current chain is guarded. A type
      // reached through two separate branches is written out in both places.
      oaList.Add(oArt);
      foreach (Eigenschaft prop in oArt.GibEigenschaften(true))
      {
        if (prop.IstKuenstlich() || prop.IstImplizit()) continue;
        eTyp typ = prop.GibTyp();
        eigList.Insert(0, prop); // beim Aufstieg wird die zuletzt genommene Eigenschaft entnommen
        // DATUM_ZEIT and LZAHL also pass through here. The switch in VerarbeiteBasisdatentyp
        // writes them with only cardinality and data type.
        if (typ == eTyp.DATUM_ZEIT_INTERVALL || typ == eTyp.DATUM_ZEIT || typ == eTyp.STRING ||
            typ == eTyp.Real || typ == eTyp.LZAHL || typ == eTyp.DOUBLE || typ == eTyp.INTEGER64)
        {
          result = VerarbeiteBasisdatentyp(profil, oArt, prop, typ, eigList, bKompakt, bVerbose, sw, indent, indent2);
        }
        else if (typ == eTyp.BINAERDATEN)
        {
          result = VerarbeiteBinaerdaten(oArt, prop, eigList);
        }
        else if (typ == eTyp.GEOMETRIE)
        {
          result = VerarbeiteGeometrie(oArt, prop, eigList);
        }
        else if (typ == eTyp.Assoziation)
        {
          result = VerarbeiteRelation(profil, oArt, prop, eigList, oaList, bKompakt, bVerbose, sw, indent, indent2);
        }
        // The pop always runs, whatever the handler returned, so the stack cannot drift between
        // sibling properties.
        eigList.RemoveAt(0);
      }

      oaList.Remove(oArt);

      return result;
    }

    /// <summary>
    /// Writes a header line "name  (min : max)" for a relation property, then optional
    /// "erlaubt"/"verboten" lines for each partner type. It then expands the allowed key tables and
    /// complex data types one level deeper. It returns false only when one of those nested
    /// expansions fails.
    /// </summary>
    private static bool VerarbeiteRelation(Profil profil,
                                           Objektart oArt,
                                           Eigenschaft prop,
                                           List<Eigenschaft> eigList,
                                           List<Objektart> oArtList,
                                           bool bKompakt,
                                           bool bVerbose,
                                           StreamWriter sw,
                                           string indent,
                                           string indent2)
    {
      // wenn das Schema des Profils mit der aktuellen Version des OKSTRA übereinstimmt,
      // dann dürfen die invers geführten Muss-Relationen nicht modelliert werden
      Version oArtVersion = oArt.GibVersion();
      if (oArtVersion.GibModellierung() == eModellierung.GML && prop.IstInvers()) return true;
      Objektart assoziation = prop.GibAssoziation();
      // In XMETA modelling, relations whose partner comes from a schema named with
      // "Geometrieschema" are skipped, and no line is written for them.
      if (oArtVersion.GibModellierung() == eModellierung.XMETA && assoziation.GibSchemaname().Contains("Geometrieschema")) return true;

      Eigenschaft rootProp;
      // The root is the outermost property of the current path, which is the last element of
      // eigList.
      Enumerator rootPropEnum = GibEigenschaftsEnumerator(eigList, profil, out rootProp);
      // When prop belongs to the root property's enumerator, every profile query below goes
      // through rootPropEnum. Otherwise it goes through prop directly, so nested properties pick
      // up the restrictions set on their root.
      bool bIsInEnum = IstInEnumerator(rootPropEnum, prop, eigList);

      // welcher Beziehungspartner?
      string zeile = prop.GibName();
      // The result is expected as [min, max], with int.MaxValue meaning unbounded. For example,
      // [0, int.MaxValue] gives "  (0 : *)" and [1, 1] gives "  (1 : 1)". A null result or one of
      // any other size gives "  (? : ?)".
      ArrayList ints = (bIsInEnum ? profil.GibKardinalitaet(rootPropEnum) : profil.GibKardinalitaet(prop));
      if (ints != null && ints.Count == 2)
      {
        zeile += "  (" + ints[0].ToString() + " : " + ((int)ints[1] == int.MaxValue ? "*" : ints[1].ToString()) + ")";
      }
      else
      {
        zeile += "  (? : ?)";
      }
      sw.WriteLine(indent + indent2 + zeile); // Beziehungspartner 1
      List<Objektart> oArtsAuftrag = new List<Objektart>();
      ArrayList alleUnterklassen = new ArrayList();
      // Collects every subclass of the partner type into alleUnterklassen. The partner type itself
      // is not included unless the next step inserts it.
      GibAlleUnterklassen(assoziation, ref alleUnterklassen);
      string z;
      if (bIsInEnum ? profil.IstZugelassen<Objektart>(assoziation, rootPropEnum) : profil.IstZugelassen<Objektart>(assoziation, prop))
      {
        // Putting the permitted partner type at the front means it is tested, written and expanded
        // before its subclasses.
        alleUnterklassen.Insert(0, assoziation);
      }
      else if (bVerbose && assoziation.IstInstanzierbar())
      {
        // verboten
        z = "  verboten: " + (assoziation.IstSchluesseltabelle() ? "Schlüsseltabelle " : assoziation.IstKonzeptionell() ? "komplexer Datentyp " : "Objektart ") + assoziation.GibName();
        sw.WriteLine(indent + indent2 + z);
      }
      foreach (Objektart oa in alleUnterklassen)
      {
        z = null;
        // Each subclass is checked against the profile on its own, so a forbidden base type can
        // still have allowed subclasses.
        if (bIsInEnum ? profil.IstZugelassen<Objektart>(oa, rootPropEnum) : profil.IstZugelassen<Objektart>(oa, prop))
        {
          // erlaubt
          oArtsAuftrag.Add(oa);
          z = "  erlaubt:  ";
        }
        else if (bVerbose && oa.IstInstanzierbar())
        {
          // verboten
          z = "  verboten: ";
        }
        // Allowed types are written only in verbose mode. In non-verbose mode, only the header
        // line appears, followed by any nested expansion.
        if (bVerbose && z != null)
        {
          z += (oa.IstSchluesseltabelle() ? "Schlüsseltabelle " : oa.IstKonzeptionell() ? "komplexer Datentyp " : "Objektart ") + oa.GibName();
          sw.WriteLine(indent + indent2 + z);
        }
      }
      // Expansion runs as a second pass, so all erlaubt/verboten lines appear before any nested
      // contents.
      foreach (Objektart oa in oArtsAuftrag)
      {
        if (oa.IstSchluesseltabelle()) // Schlüsseltabelle
        {
          if (!VerarbeiteSchlüsseltabelle(profil, oa, prop, eigList, bKompakt, bVerbose, sw, indent, indent2)) return false;
          continue;
        }
        bool bIsKonzeptionell = oa.IstKonzeptionell();
        // Allowed plain object types are listed but not expanded. Only complex data types recurse,
        // each level adding four spaces to indent.
        if (bIsKonzeptionell) // komplexer Datentyp
        {
          // The same eigList is passed down, so properties inside the complex type still resolve
          // their profile settings through the outermost root property.
          if (!Verarbeite(profil, oa, bIsKonzeptionell ? eigList : new List<Eigenschaft>(), oArtList, bKompakt, bVerbose, sw, indent + "    ", indent2)) return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Writes the key table's entries through SchreibeSchlüssel, indented three spaces further. It
    /// passes either prop or rootPropEnum, never both, following the same root rule as the other
    /// handlers, and always returns true.
    /// </summary>
    private static bool VerarbeiteSchlüsseltabelle(Profil profil,
                                                    Objektart oa,
                                                    Eigenschaft prop,
                                                    List<Eigenschaft> eigList,
                                                    bool bKompakt,
                                                    bool bVerbose,
                                                    StreamWriter sw,
                                                    string indent,
                                                    string indent2)
    {
      Eigenschaft rootProp;
      Enumerator rootPropEnum = GibEigenschaftsEnumerator(eigList, profil, out rootProp);
      bool bIsInEnum = IstInEnumerator(rootPropEnum, prop, eigList);

      SchreibeSchlüssel(bKompakt, bVerbose, profil, oa, bIsInEnum ? null : prop, bIsInEnum ? rootPropEnum : null, sw, indent + "   ");

      return true;
    }

    /// <summary>
    /// Builds a single line "name  (min : max) Datentyp X". It appends a range, decimal places,
    /// length or pattern only where the profile's value differs from the property's model value.
    /// Every handled case ends at the DATUM_ZEIT label, which writes the line and returns true.
    /// </summary>
    private static bool VerarbeiteBasisdatentyp(Profil profil,
                                                Objektart oa,
                                                Eigenschaft prop,
                                                eTyp typ,
                                                List<Eigenschaft> eigList,
                                                bool bKompakt,
                                                bool bVerbose,
                                                StreamWriter sw,
                                                string indent,
                                                string indent2)
    {
      Eigenschaft rootProp;
      Enumerator rootPropEnum = GibEigenschaftsEnumerator(eigList, profil, out rootProp);
      bool bIsInEnum = IstInEnumerator(rootPropEnum, prop, eigList);

      Objektart fdt = prop.GibFachdatentyp();
      // In the range cases this list receives exactly two entries: the lower bound text and then
      // the upper bound text.
      List<string> werte = new List<string>(2);
      string von = "";
      string bis = "";
      string zeile = prop.GibName();
      ArrayList ints = (bIsInEnum ? profil.GibKardinalitaet(rootPropEnum) : profil.GibKardinalitaet(prop));
      if (ints != null && ints.Count == 2)
      {
        zeile += "  (" + ints[0].ToString() + " : " + ((int)ints[1] == int.MaxValue ? "*" : ints[1].ToString()) + ")";
      }
      else
      {
        zeile += "  (? : ?)";
      }
      zeile += " Datentyp " + Umgebung.GibTextZuWert(eAufzaehlungen.ENUMDatentypenID, (int)typ);
      switch (typ)
      {
        case eTyp.DATUM_ZEIT_INTERVALL:
          // Each bound list holds the value at index 0 and an exclusive flag at index 1, as read
          // further down.
          ArrayList vonBisPlusGrenzeTypDtzInt = (bIsInEnum ? profil.GibUntergrenze(rootPropEnum) : profil.GibUntergrenze(prop));
          ArrayList bisPlusGrenzeTypDtzInt = (bIsInEnum ? profil.GibObergrenze(rootPropEnum) : profil.GibObergrenze(prop));
          bool bWertebereichDtzInt = false;
          ArrayList bereich = prop.GibUntergrenze();
          // The range is shown if either the value or the exclusive flag of either bound differs
          // from the model.
          if (!Equals(bereich[0], vonBisPlusGrenzeTypDtzInt[0]) || !Equals(bereich[1], vonBisPlusGrenzeTypDtzInt[1]))
          {
            bWertebereichDtzInt = true;
          }
          else
          {
            bereich = prop.GibObergrenze();
            if (!Equals(bereich[0], bisPlusGrenzeTypDtzInt[0]) || !Equals(bereich[1], bisPlusGrenzeTypDtzInt[1]))
            {
              bWertebereichDtzInt = true;
            }
          }
          if (bWertebereichDtzInt)
          {
            // Equals compares boxed values, so these tests are true only when the stored bound is
            // an int equal to the marker.
            bool bIstVonUnbegrenzt = Equals(vonBisPlusGrenzeTypDtzInt[0], int.MinValue);
            bool bIstBisUnbegrenzt = Equals(bisPlusGrenzeTypDtzInt[0], int.MaxValue);
            // For example, a lower bound of (1990, false) and an upper bound of (2020, true) give
            // " Bereich: [1990 : 2020)".
            von = (bool)vonBisPlusGrenzeTypDtzInt[1] ? "(" : "[";                          // vonExkl
            bis = (bool)bisPlusGrenzeTypDtzInt[1] ? ")" : "]";                             // bisExkl
            if (bIstVonUnbegrenzt)
            {
              // For the Fachdatentyp "Jahr", an open end is written as 1900 or 2099 instead of
              // "*". Such a range therefore never takes the both-open shortcut below.
              if (fdt != null && fdt.GibName().Equals("Jahr")) werte.Add("1900");
              else werte.Add("*");
            }
            else
            {
              werte.Add(vonBisPlusGrenzeTypDtzInt[0].ToString());
            }
            if (bIstBisUnbegrenzt)
            {
              if (fdt != null && fdt.GibName().Equals("Jahr")) werte.Add("2099");
              else werte.Add("*");
            }
            else
            {
              werte.Add(bisPlusGrenzeTypDtzInt[0].ToString());
            }
            // When both ends are open, no Bereich text is added and the line is written with
            // cardinality and type only.
            if (Equals(werte[0], "*") && Equals(werte[1], "*")) goto case eTyp.DATUM_ZEIT;
            zeile += " Bereich: " + von + werte[0] + " : " + werte[1] + bis;
          }
          goto case eTyp.DATUM_ZEIT;
        case eTyp.INTEGER64:
          ArrayList vonBisPlusGrenzeType = (bIsInEnum ? profil.GibUntergrenze(rootPropEnum) : profil.GibUntergrenze(prop));
          ArrayList bisPlusGrenzeType = (bIsInEnum ? profil.GibObergrenze(rootPropEnum) : profil.GibObergrenze(prop));
          bool bWertebereichType = false;
          bereich = prop.GibUntergrenze();
          if (!Equals(bereich[0], vonBisPlusGrenzeType[0]) || !Equals(bereich[1], vonBisPlusGrenzeType[1]))
          {
            bWertebereichType = true;
          }
          else
          {
            bereich = prop.GibObergrenze();
            if (!Equals(bereich[0], bisPlusGrenzeType[0]) || !Equals(bereich[1], bisPlusGrenzeType[1]))
            {
              bWertebereichType = true;
            }
          }
          if (bWertebereichType)
          {
            // The lower marker is 0, so a profile lower bound of exactly 0 is also written as "*".
            // Both tests succeed only when the stored bounds are boxed ulong values.
            bool bIstVonUnbegrenzt = Equals(vonBisPlusGrenzeType[0], ulong.MinValue);   // von = 0
            bool bIstBisUnbegrenzt = Equals(bisPlusGrenzeType[0], ulong.MaxValue);         // bis = ulong.MaxValue
            von = (bool)vonBisPlusGrenzeType[1] ? "(" : "[";                          // vonExkl
            bis = (bool)bisPlusGrenzeType[1] ? ")" : "]";                             // bisExkl
            if (bIstVonUnbegrenzt)
            {
              werte.Add("*");
            }
            else
            {
              werte.Add(vonBisPlusGrenzeType[0].ToString());
            }
            if (bIstBisUnbegrenzt)
            {
              werte.Add("*");
            }
            else
            {
              werte.Add(bisPlusGrenzeType[0].ToString());
            }
            if (Equals(werte[0], "*") && Equals(werte[1], "*")) goto case eTyp.DATUM_ZEIT;
            zeile += " Bereich: " + von + werte[0] + " : " + werte[1] + bis;
          }
          goto case eTyp.DATUM_ZEIT;
        case eTyp.DOUBLE:
          ArrayList vonBisPlusGrenzeTypDbl = (bIsInEnum ? profil.GibUntergrenze(rootPropEnum) : profil.GibUntergrenze(prop));
          ArrayList bisPlusGrenzeTypDbl = (bIsInEnum ? profil.GibObergrenze(rootPropEnum) : profil.GibObergrenze(prop));
          // For DOUBLE, a different number of decimal places alone is enough to show the range,
          // even when the bounds match the model.
          int iLaengeDbl = (bIsInEnum ? profil.GibLaenge(rootPropEnum) : profil.GibLaenge(prop));
          bool bWertebereichDbl = (iLaengeDbl != prop.GibLaenge());
          if (!bWertebereichDbl)
          {
            bereich = prop.GibUntergrenze();
            if (!Equals(bereich[0], vonBisPlusGrenzeTypDbl[0]) || !Equals(bereich[1], vonBisPlusGrenzeTypDbl[1]))
            {
              bWertebereichDbl = true;
            }
            else
            {
              bereich = prop.GibObergrenze();
              if (!Equals(bereich[0], bisPlusGrenzeTypDbl[0]) || !Equals(bereich[1], bisPlusGrenzeTypDbl[1]))
              {
                bWertebereichDbl = true;
              }
            }
          }
          if (bWertebereichDbl)
          {
            bool bIstVonUnbegrenzt = Equals(vonBisPlusGrenzeTypDbl[0], double.MinValue);      // von = double.MinValue
            bool bIstBisUnbegrenzt = Equals(bisPlusGrenzeTypDbl[0], double.MaxValue);         // bis = double.MaxValue
            von = (bool)vonBisPlusGrenzeTypDbl[1] ? "(" : "[";                          // vonExkl
            bis = (bool)bisPlusGrenzeTypDbl[1] ? ")" : "]";                             // bisExkl
            // With 1 to 15 places, the format is "{0:F<n>}" and the value is rounded first. For
            // example, 3 places and 2.71828 give "2.718". A length of 0 uses "{0:F}", whose
            // precision comes from MyCultureInfo's number format. Any other length uses "{0}".
            bool bOhneBlock = ((iLaengeDbl > 0) && (iLaengeDbl < 16));
            string s = "{0";
            if (bOhneBlock) s += ":F" + iLaengeDbl + "}";
            else if (iLaengeDbl == 0) s += ":F}";
            else s += "}";
            if (bIstVonUnbegrenzt)
            {
              werte.Add("*");
            }
            else
            {
              // Formatting through MyCultureInfo keeps the decimal separator independent of the
              // machine's current culture.
              werte.Add(string.Format(MyCultureInfo, s, bOhneBlock ? Math.Round((double)vonBisPlusGrenzeTypDbl[0], iLaengeDbl) : (double)vonBisPlusGrenzeTypDbl[0]));
            }
            if (bIstBisUnbegrenzt)
            {
              werte.Add("*");
            }
            else
            {
              werte.Add(string.Format(MyCultureInfo, s, bOhneBlock ? Math.Round((double)bisPlusGrenzeTypDbl[0], iLaengeDbl) : (double)bisPlusGrenzeTypDbl[0]));
            }
            // " Stellen: n" is added before the range and stays in the line even if both bounds
            // then turn out to be open.
            if (bOhneBlock) zeile += " Stellen: " + iLaengeDbl.ToString();
            if (Equals(werte[0], "*") && Equals(werte[1], "*")) goto case eTyp.DATUM_ZEIT;
            zeile += " Bereich: " + von + werte[0] + " : " + werte[1] + bis;
          }
          goto case eTyp.DATUM_ZEIT;
        case eTyp.Real:
          ArrayList vonBisPlusGrenzeTypReal = (bIsInEnum ? profil.GibUntergrenze(rootPropEnum) : profil.GibUntergrenze(prop));
          ArrayList bisPlusGrenzeTypReal = (bIsInEnum ? profil.GibObergrenze(rootPropEnum) : profil.GibObergrenze(prop));
          int iLaengeReal = (bIsInEnum ? profil.GibLaenge(rootPropEnum) : profil.GibLaenge(prop));
          bool bWertebereichReal = (iLaengeReal != prop.GibLaenge());
          if (!bWertebereichReal)
          {
            bereich = prop.GibUntergrenze();
            if (!Equals(bereich[0], vonBisPlusGrenzeTypReal[0]) || !Equals(bereich[1], vonBisPlusGrenzeTypReal[1]))
            {
              bWertebereichReal = true;
            }
            else
            {
              bereich = prop.GibObergrenze();
              if (!Equals(bereich[0], bisPlusGrenzeTypReal[0]) || !Equals(bereich[1], bisPlusGrenzeTypReal[1]))
              {
                bWertebereichReal = true;
              }
            }
          }
          if (bWertebereichReal)
          {
            bool bIstVonUnbegrenzt = Equals(vonBisPlusGrenzeTypReal[0], float.MinValue);      // von = float.MinValue
            bool bIstBisUnbegrenzt = Equals(bisPlusGrenzeTypReal[0], float.MaxValue);         // bis = float.MaxValue
            von = (bool)vonBisPlusGrenzeTypReal[1] ? "(" : "[";                          // vonExkl
            bis = (bool)bisPlusGrenzeTypReal[1] ? ")" : "]";                             // bisExkl
            bool bOhneBlock = ((iLaengeReal > 0) && (iLaengeReal < 16));
            string s = "{0";
            if (bOhneBlock) s += ":F" + iLaengeReal + "}";
            else if (iLaengeReal == 0) s += ":F}";
            else s += "}";
            if (bIstVonUnbegrenzt)
            {
              werte.Add("*");
            }
            else
            {
              // The bound is unboxed as float first and then widened to double. Unboxing a boxed
              // float straight to double would throw InvalidCastException.
              werte.Add(string.Format(MyCultureInfo, s, bOhneBlock ? Math.Round((double)(float)vonBisPlusGrenzeTypReal[0], iLaengeReal) : (float)vonBisPlusGrenzeTypReal[0]));
            }
            if (bIstBisUnbegrenzt)
            {
              werte.Add("*");
            }
            else
            {
              werte.Add(string.Format(MyCultureInfo, s, bOhneBlock ? Math.Round((double)(float)bisPlusGrenzeTypReal[0], iLaengeReal) : (float)bisPlusGrenzeTypReal[0]));
            }
            if (bOhneBlock) zeile += " Stellen: " + iLaengeReal.ToString();
            if (Equals(werte[0], "*") && Equals(werte[1], "*")) goto case eTyp.DATUM_ZEIT;
            zeile += " Bereich: " + von + werte[0] + " : " + werte[1] + bis;
          }
          goto case eTyp.DATUM_ZEIT;
        case eTyp.STRING:
          bool bVariable = prop.HatVariableLaenge();
          int iLaenge = (bIsInEnum ? profil.GibLaenge(rootPropEnum) : profil.GibLaenge(prop));
          int iLaengeMin = (bIsInEnum ? profil.GibLaengeMin(rootPropEnum) : profil.GibLaengeMin(prop));
          string muster = (bIsInEnum ? profil.GibMuster(rootPropEnum) : profil.GibMuster(prop));
          // The length is shown when either the maximum or the minimum differs from the model. For
          // example, a minimum of 2 with a maximum of 0 or int.MaxValue gives " Länge: [2,*]".
          bool bLaengenBereich = (prop.GibLaenge() != iLaenge);
          if (!bLaengenBereich) bLaengenBereich = (prop.GibLaengeMin() != iLaengeMin);
          if (bLaengenBereich)
          {
            zeile += " Länge: [" + iLaengeMin.ToString() + "," + ((iLaenge == int.MaxValue || iLaenge == 0) ? "*" : iLaenge.ToString()) + "]";
          }
          // String inequality compares content here, so the pattern is appended only when the
          // profile's text actually differs.
          if (muster != prop.GibMuster())
          {
            zeile += " Muster: " + muster;
          }

          goto case eTyp.DATUM_ZEIT;
        default:
          // An unhandled type writes nothing and reports false to the caller.
          return false;
        case eTyp.DATUM_ZEIT:
        case eTyp.LZAHL:
          // Every handled case ends up here, either directly or through goto case, so each
          // property produces exactly one output line.
          sw.WriteLine(indent + indent2 + zeile);
          return true;
      }
    }

    /// <summary>
    /// Geometry properties produce no output and never fail.
    /// </summary>
    private static bool VerarbeiteGeometrie(Objektart oa, Eigenschaft prop, List<Eigenschaft> eigList)
    {
      // z.Zt. keine Vorgabe für SANDRA-Schnittstelle
      return true;
    }

    /// <summary>
    /// Binary data properties produce no output and never fail.
    /// </summary>
    private static bool VerarbeiteBinaerdaten(Objektart oa, Eigenschaft prop, List<Eigenschaft> eigList)
    {
      // z.Zt. keine Vorgabe für SANDRA-Schnittstelle
      return true;
    }

    /// <summary>
    /// Der erste Eintrag noch nicht abgearbeiteter Eigenschaften ist beim Verdzeigen nach unten immer die letzte Eigenschaft
    /// eigList ist immer ein Stack
    /// In diesem Sinne gibt diese QM den zum ersten Eintrag der Eigenschaftsliste gehörigen Enumerator zurück,
    /// es sei denn, der Stack wäre leer
    /// </summary>
    /// <param name="eigList"></param>
    /// <param name="prof"></param>
    /// <returns>Der Enumerator oder null im Fehlerfalle</returns>
    public static Enumerator GibEigenschaftsEnumerator(List<Eigenschaft> eigList, Profil prof, out Eigenschaft rootProperty)
    {
      rootProperty = null;
      if (eigList == null || prof == null) return null;

      Enumerator enumerator = null;
      // Verarbeite inserts new properties at index 0, so the last element is the first property
      // pushed, which is the root of the current path. An empty list yields a null root and a null
      // enumerator.
      if (eigList.Count > 0)
        rootProperty = eigList[eigList.Count - 1];
      if (rootProperty != null)
        enumerator = prof.GibEigenschaften(rootProperty);

      return enumerator;
    }
    #region Ereignisse

    private void ErzeugeNeu(object sender, EventArgs e)
    {
      // Rebuilds the whole view from objektListe with no preselected node.
      InitialisiereDarstellung(objektListe, null, null);
    }

    private void ExplorerDialogBaumBeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      // Builds the child nodes of the node that is about to expand.
      ErstelleNächsteEbene(0, e.Node);
    }

    protected override void Editiere(object o, EventArgs a)
    {
      // Editing does the same as showing: it jumps to the object in the tree.
      Zeige(o, a);
    }

    protected override void Zeige(object o, EventArgs a)
    {
      // Acts only when the register list has focus and exactly one item is selected. If no tree
      // node is found for the object, the selection is left as it was.
      if (explorerDialogRegister.Focused && explorerDialogRegister.SelectedItems.Count == 1)
      {
        ListViewItem lvi = explorerDialogRegister.SelectedItems[0];
        if (lvi == null) return;
        if (NavigatorObjekt.PrüfeTyp(lvi.Tag, typeof(Fachobjekt)))
        {
          TreeNode node = FindeKnoten(lvi.Tag);
          if (node != null)
            explorerDialogBaum.SelectedNode = node;
        }
      }
    }

    /// <summary>
    /// Returns null when neither control has focus or nothing is selected. In the list case,
    /// non-Fachobjekt items are skipped and the array is padded with nulls at its end. For example,
    /// three selected items of which one is a property give [fo1, fo2, null], so callers must
    /// handle null entries.
    /// </summary>
    private Fachobjekt[] GibSelektierteFachobjekte()
    {
      Fachobjekt[] objs = null;
      if (explorerDialogRegister.Focused)
      {
        if (explorerDialogRegister.SelectedItems.Count > 0)
        {
          objs = new Fachobjekt[explorerDialogRegister.SelectedItems.Count];
          int i = 0;
          foreach (ListViewItem item in explorerDialogRegister.SelectedItems)
          {
            if (!NavigatorObjekt.PrüfeTyp(item.Tag, typeof(Fachobjekt))) continue;
            objs[i++] = (Fachobjekt)item.Tag;
          }
          while (i < explorerDialogRegister.SelectedItems.Count) objs[i++] = null;
        }
      }
      else if (explorerDialogBaum.Focused)
      {
        if ((explorerDialogBaum.SelectedNode != null) && NavigatorObjekt.PrüfeTyp(explorerDialogBaum.SelectedNode.Tag, typeof(Fachobjekt)))
        {
          objs = new Fachobjekt[] { (Fachobjekt)explorerDialogBaum.SelectedNode.Tag };
        }
      }
      return objs;
    }


    /// <summary>
    /// Runs each time the context menu opens. It first resets all targets and hides every item,
    /// then shows only the items that fit the focused control, the selected node and item, and
    /// whether a profile is being edited. The click handlers then act on the targets stored here.
    /// </summary>
    private void KontextMenüPopup(object sender, EventArgs e)
    {
      kontextMenuNeuRelation.Visible = false;
      kontextMenuNeuPunkt.Visible = false;
      kontextMenuNeuLinie.Visible = false;
      kontextMenuNeuRelation.Tag = null;
      // The area entry appears only while Ctrl and Shift are both held.
      kontextMenuNeuFläche.Visible = Control.ModifierKeys == (Keys.Control | Keys.Shift); // z.Zt. gibt es noch keine erweiterten Menü-Elemente im Explorer

      Objektart relObjektart = null;
      Eigenschaft relProp = null;
      Fachobjekt fo = null;
      targetNode = null;
      targetItem = null;
      targetObject = null;
      int n = explorerDialogRegister.SelectedItems.Count;
      TreeNode node = explorerDialogBaum.SelectedNode;
      object o0 = (node != null) ? node.Tag : null;
      EintragArt nodeArt = EintragArt.Unbekannt;
      // Profile entries are unwrapped so the type checks below see their payload. nodeArt keeps
      // the entry's kind for the checks that need it.
      if (NavigatorObjekt.PrüfeTyp(o0, typeof(ProfilEintrag)))
      {
        ProfilEintrag pE = o0 as ProfilEintrag;
        o0 = pE.Eintrag;
        nodeArt = pE.Typ;
      }
      ListViewItem item = (n > 0) ? explorerDialogRegister.SelectedItems[0] : null;
      object o00 = (item != null) ? item.Tag : null;
      if (NavigatorObjekt.PrüfeTyp(o00, typeof(ProfilEintrag)))
      {
        ProfilEintrag pE = o00 as ProfilEintrag;
        o00 = pE.Eintrag;
        EintragArt itemArt = pE.Typ;
      }
      Profil editProfil = EditiertesProfil;
      // All top-level items are hidden so that only the ones enabled below are visible.
      foreach (MenuItem subMenü in explorerDialogKontextMenü.MenuItems) subMenü.Visible = false;
      if (explorerDialogRegister.Focused)
      {
        if (editProfil == null)
        { // Datensatz-View
          // In the data view, a selected object node with one selected property item offers one
          // action, chosen in order: new relation, reset value, or mark/unmark.
          if ((n == 1) && NavigatorObjekt.PrüfeTyp(o0, typeof(Fachobjekt)) &&
              NavigatorObjekt.PrüfeTyp(o00, typeof(Eigenschaft)))
          {
            fo = (Fachobjekt)o0;
            relProp = (Eigenschaft)o00;
            if (relProp.GibTyp() == eTyp.Assoziation)
            {
              relObjektart = relProp.GibAssoziation();
            }
            else if (!relProp.IstKuenstlich() && !relProp.IstNurLesbar() && fo.Gib(relProp.GibName()).GibAnzahl() > 0)
            {
              kontextMenuSetzeZurück.Visible = true;
              targetItem = item;
            }
            else if (markiertItems == null || !markiertItems.ContainsKey(fo))
            {
              kontextMenuExportiere.Visible = bAllowAddOns;
              kontextMenuExportiere.Text = "Markiere";
              targetObject = fo;
              targetNode = node;
            }
            else if (markiertItems != null && markiertItems.ContainsKey(fo))
            {
              kontextMenuExportiere.Visible = bAllowAddOns;
              kontextMenuExportiere.Text = "Entferne Markierung";
              targetObject = fo;
              targetNode = node;
            }
          }
          else if ((n > 0) && NavigatorObjekt.PrüfeTyp(o0, typeof(Eigenschaft)) && NavigatorObjekt.PrüfeTyp(o00, typeof(Fachobjekt)))
          { // Relationsobjekte löschen
            relProp = o0 as Eigenschaft;
            fo = o00 as Fachobjekt;
            if (relProp.GibTyp() == eTyp.Assoziation)
            {
              kontextMenuLöscheRelation.Visible = true;
              targetItem = explorerDialogRegister.SelectedItems[0];
            }
          }
        }
        else
        { // Register ist im Profil-Edit-Modus
          // In profile edit mode, the register offers toggling status entries and removing
          // reference systems or Fachbedeutung versions, all subject to bAllowProfileEdit.
          if ((n > 0) && NavigatorObjekt.PrüfeTyp(o0, typeof(SortedList)) && NavigatorObjekt.PrüfeTyp(o00, typeof(StatusListe)))
          {
            kontextMenuOaToggle.Visible = bAllowProfileEdit;
          }
          else if ((n > 0) && NavigatorObjekt.PrüfeTyp(o0, typeof(ArrayList)) && nodeArt == EintragArt.KoordRefSys && NavigatorObjekt.PrüfeTyp(o00, typeof(eKoordRefSys)))
          {
            kontextMenuSrsRemove.Visible = bAllowProfileEdit;
          }
          else if ((n > 0) && NavigatorObjekt.PrüfeTyp(o0, typeof(ArrayList)) && nodeArt == EintragArt.FblVersion && NavigatorObjekt.PrüfeTyp(o00, typeof(FblVersion)))
          {
            kontextMenuFbvRemove.Visible = bAllowProfileEdit;
          }
        }
      }
      else if (explorerDialogBaum.Focused)
      {
        if (node != null)
        {
          if ((editProfil == null))
          { // Datensatz-View
            if (NavigatorObjekt.PrüfeTyp(o0, typeof(string)))
            {
              // A string tag is treated as an ID. Every root tree is searched, and "go there" is
              // offered only when a matching node exists.
              string nid = o0 as string;
              targetNode = null;
              foreach (TreeNode tn in explorerDialogBaum.Nodes)
              {
                targetNode = SucheKnotenPerID(tn, nid);
                if (targetNode != null) break;
              }
              if (targetNode != null)
              {
                kontextMenuGeheDorthin.Visible = true;
              }
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(Fachobjekt)))
            {
              fo = (Fachobjekt)o0;
              targetNode = node;
              targetObject = fo;
              if (markiertItems == null || !markiertItems.ContainsKey(fo))
              {
                kontextMenuExportiere.Visible = bAllowAddOns;
                kontextMenuExportiere.Text = "Markiere";
              }
              else if (markiertItems != null && markiertItems.ContainsKey(fo))
              {
                kontextMenuExportiere.Visible = bAllowAddOns;
                kontextMenuExportiere.Text = "Entferne Markierung";
              }
              // Deleting the object is always offered for an object node in the data view,
              // independent of bAllowAddOns.
              kontextMenuLöscheObjekt.Visible = true;
            }
          }
          else
          { // Register ist im Profil-Edit-Modus
            if (nodeArt == EintragArt.KannNeu)
            {
              kontextMenuKtAdd.Visible = bAllowProfileEdit;
              kontextMenuKtClose.Visible = bAllowProfileEdit;
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(Fachobjekt)))
            {
              Objektart eOArt = (o0 as Fachobjekt).GibObjektart();
              if (eOArt.IstSchluesseltabelle())
              {
                if (eOArt.IstErweiterbar()) kontextMenuKtRemove.Visible = bAllowProfileEdit;
                kontextMenuKtToggle.Visible = bAllowProfileEdit;
              }
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(SortedList)))
            {
              // Unless bAllowProtected is set, schema toggling is withheld for nodes whose text
              // contains "Datentypen", "sseltabellen" or "Schema Basis".
              if (bAllowProtected || (node.Text.IndexOf("Datentypen") < 0
                                   && node.Text.IndexOf("sseltabellen") < 0
                                   && node.Text.IndexOf("Schema Basis") < 0))
              {
                kontextMenuSchemaToggle.Visible = bAllowProfileEdit;
              }
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(Objektart)))
            {
              Objektart oA = (Objektart)o0;
              kontextMenuOaToggle.Visible = bAllowProfileEdit;
              // Sonderfall: Muss-Relation
              if (bAllowProfileEdit)
              {
                // When the parent node is a property entry, the object type appears as a relation
                // partner. Toggling is then limited to non-complex types that are currently
                // permitted.
                if (NavigatorObjekt.PrüfeTyp(node.Parent.Tag, typeof(ProfilEintrag)) && NavigatorObjekt.PrüfeTyp((node.Parent.Tag as ProfilEintrag).Eintrag, typeof(Eigenschaft)))
                {
                  kontextMenuOaToggle.Visible = (!oA.IstKonzeptionell() && IstZugelassen(oA));
                }
              }
              // Adding key table entries is offered only for key tables that are extensible.
              if ((oA.IstSchluesseltabelle()) && oA.IstErweiterbar())
              {
                kontextMenuKtAdd.Visible = bAllowProfileEdit;
              }
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(ArrayList)) && node.Text == "Koordinatenreferenzsystem")
            {
              if (Tool != null && bAllowProfileEdit)
              {
                bool notExists = true;
                // The selection submenu from Tool is created once and later found again by its
                // text. It is reused only if Tool's item carries exactly this text; otherwise a
                // new one is added on every popup.
                foreach (MenuItem mI in explorerDialogKontextMenü.MenuItems)
                {
                  if (mI.Text == "Koordinatenreferenzsystem...")
                  {
                    mI.Visible = true;
                    notExists = false;
                    break;
                  }
                }
                if (notExists) explorerDialogKontextMenü.MenuItems.Add(Tool.GibKoordRefSystemAuswahlmenü(sender, e));
              }
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(ArrayList)) && node.Text == "Fachbedeutungen")
            {
              if (Tool != null && bAllowProfileEdit)
              {
                bool notExists = true;
                foreach (MenuItem mI in explorerDialogKontextMenü.MenuItems)
                {
                  if (mI.Text == "Fachbedeutungen...")
                  {
                    mI.Visible = true;
                    notExists = false;
                    break;
                  }
                }
                if (notExists) explorerDialogKontextMenü.MenuItems.Add(Tool.GibFblVersionAuswahlmenü(sender, e));
              }
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(eKoordRefSys)))
            {
              kontextMenuSrsRemove.Visible = bAllowProfileEdit;
            }
            else if (NavigatorObjekt.PrüfeTyp(o0, typeof(FblVersion)))
            {
              kontextMenuFbvRemove.Visible = bAllowProfileEdit;
            }
          }
        }
        else if (editProfil == null)
        {
          kontextMenuNeuPunkt.Visible = true;
          kontextMenuNeuLinie.Visible = true;
        }
      }
      // The new-relation entry carries the owner object, relation property and partner type in its
      // Tag for its click handler to use.
      if (relObjektart != null && fo != null && relProp != null && editProfil == null)
      {
        kontextMenuNeuRelation.Tag = new object[] { fo, relProp, relObjektart };
        kontextMenuNeuRelation.Visible = true;
      }

      // The "Neu" parent is shown only in the data view and only if at least one of its sub-items
      // is visible.
      kontextMenuNeu.Visible = false;
      if (editProfil == null)
      {
        foreach (object mi in kontextMenuNeu.MenuItems)
        {
          if (((MenuItem)mi).Visible)
          {
            kontextMenuNeu.Visible = true;
            break;
          }
        }
      }
    }
    #region Kontextmenü

    /// <summary>
    /// Removes the partner stored in targetItem from the relation property on the selected tree
    /// node. The owning object is taken from that node's parent. It then refreshes the register and
    /// drops the partner's nodes from the tree, and does nothing unless the property is a writable,
    /// non-artificial relation.
    /// </summary>
    private void löscheRelation_Click(object sender, EventArgs e)
    {
      if ((targetItem != null) && NavigatorObjekt.PrüfeTyp(targetItem.Tag, typeof(Fachobjekt)))
      {
        Fachobjekt rel = (Fachobjekt)targetItem.Tag;
        Eigenschaft rP = (Eigenschaft)explorerDialogBaum.SelectedNode.Tag;
        Fachobjekt parent = (Fachobjekt)explorerDialogBaum.SelectedNode.Parent.Tag;
        AnyType partner = null;
        if (rP != null && parent != null && rel != null && rP.GibTyp() == eTyp.Assoziation && !rP.IstKuenstlich() && !rP.IstNurLesbar())
        {
          try
          {
            // The partner is wrapped in an AnyType because Loesche takes the property name and the
            // value to remove. A failure from the library is shown as a warning rather than passed
            // on.
            partner = AnyType.Erzeuge(rel);
            parent.Loesche(rP.GibName(), partner);
          }
          catch (Ausnahme ex)
          {
            Fehlermeldung.Warnung("Fehler bei Löschung eines Relationspartners:\n" + ex.GibMeldungstext());
          }
          // The wrapper is destroyed whether or not the deletion succeeded, since it was created
          // before Loesche could fail.
          if (partner != null) partner.Vernichte();
          FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
          // Matching nodes are collected first and removed in a second loop, so the node
          // collection is not changed while it is being enumerated.
          ArrayList wegdamit = new ArrayList();
          foreach (TreeNode tn0 in explorerDialogBaum.SelectedNode.Nodes)
          {
            if (!NavigatorObjekt.PrüfeTyp(tn0.Tag, typeof(Fachobjekt))) continue;
            // CompareTo returning 0 identifies child nodes that show the same object as the
            // removed partner.
            if (rel.CompareTo(tn0.Tag) == 0) wegdamit.Add(tn0);
          }
          foreach (TreeNode tn0 in wegdamit) explorerDialogBaum.SelectedNode.Nodes.Remove(tn0);
        }
      }
      // Clearing the target means a later click without a fresh popup does nothing.
      targetItem = null;
    }
    #endregion
    #endregion
  }
}
