// Stand-in for the outside class library Oklabi_NET: what the file formats share. A data set is
// read into records (Satz: type, key, fields) by the XML or CTE reader and built from them here;
// for writing, the objects are chosen (profile) and ordered (sort) here and each value is turned
// into a field.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Oklabi_NET
{
    /// <summary>One field of an object record: a value, a reference, a key-table key or a geometry.</summary>
    internal class Feld
    {
        internal string Name, Art = "wert", Text = "", GeoTyp, Krs;
    }

    /// <summary>One object of a data-set file.</summary>
    internal class Satz
    {
        internal string Art, Id;
        internal readonly List<Feld> Felder = new List<Feld>();
    }

    /// <summary>The head of a data-set file and its records.</summary>
    internal class Kopf
    {
        internal string Version = "", Fbl = "", Profil = "", Anwendung = "";
        internal int Krs, Hs;
        internal readonly List<Satz> Saetze = new List<Satz>();
    }

    internal static class Austausch
    {
        private static readonly CultureInfo ci = CultureInfo.InvariantCulture;

        /// <summary>The version that a text such as "OKSTRA-2.017" names; an unknown one has "?" in its text.</summary>
        internal static Version LiesVersion(string text)
        {
            Version v = Version.Finde(text ?? "");
            if (v != null) return v;
            Match m = Regex.Match(text ?? "", @"^(\w+)-(\d+)\.(\d+)");
            return m.Success ? Version.Erzeuge(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), 0, Fachmodell.Gib(m.Groups[1].Value))
                             : Version.Erzeuge(0, 0, 0, Fachmodell.Gib("?"));
        }

        /// <summary>Throws when the given cancel signal (else the one of Umgebung) has fired.</summary>
        internal static void PruefeAbbruch(Abbruchsignal signal = null)
        {
            if (signal != null ? signal.Empfange() : Umgebung.IstAbgebrochen()) throw new Ausnahme("Abbruch durch den Benutzer", eMeldTyp.WARNUNG);
        }

        /// <summary>Reports i of n as percent to the given watcher (else to the one of Umgebung).</summary>
        internal static void MeldeFortschritt(int i, int n, Fortschrittswaechter waechter = null)
        {
            if (n > 0 && (i % 50 == 0 || i == n))
            {
                if (waechter != null) waechter.Melde(i * 100 / n, eFortTyp.Prozent);
                else Umgebung.MeldeFortschritt(i * 100 / n, eFortTyp.Prozent);
            }
        }

        /// <summary>Counts the objects of each type (for the statistics of a file).</summary>
        internal static IDictionary<string, int> Zaehle(Kopf kopf)
        {
            SortedDictionary<string, int> z = new SortedDictionary<string, int>(StringComparer.Ordinal);
            foreach (Satz s in kopf.Saetze) z[s.Art] = (z.TryGetValue(s.Art, out int n) ? n : 0) + 1;
            return z;
        }

        /// <summary>
        /// Builds a data set from the records. Unknown types, properties and values are reported and
        /// counted as errors and left out; references are resolved after all objects exist.
        /// </summary>
        internal static Datenbestand Baue(Kopf kopf, Objektartfilter filter, bool profilerkennung, ref int fehler)
        {
            Version v = LiesVersion(kopf.Version);
            if (v.GibText(true).Contains("?")) throw new Ausnahme("Unbekannte Fachmodell-Version: " + kopf.Version);
            Datenbestand b = Datenbestand.Erzeuge(v);
            b.KoordRefSys = (eKoordRefSys)kopf.Krs;
            b.Hoehensystem = (eKoordRefSys)kopf.Hs;
            if (kopf.Anwendung.Length > 0) b.Metadaten[eMetadaten.Anwendungsprogramm] = new System.Collections.ArrayList { kopf.Anwendung };
            if (profilerkennung && kopf.Profil.Length > 0)
            {
                Enumerator pe = Profil.GibProfile();
                while (pe.MoveNext())
                    if (((Profil)pe.Current).GibName() == kopf.Profil) { b.SetzeProfil((Profil)pe.Current); break; }
                if (b.GibProfil() == null && Profil.GibStandardprofil(v).GibName() == kopf.Profil) b.SetzeProfil(Profil.GibStandardprofil(v));
            }
            Dictionary<string, Fachobjekt> nachId = new Dictionary<string, Fachobjekt>();
            List<KeyValuePair<Fachobjekt, Satz>> gebaut = new List<KeyValuePair<Fachobjekt, Satz>>();
            int i = 0;
            foreach (Satz s in kopf.Saetze)
            {
                PruefeAbbruch();
                MeldeFortschritt(++i, kopf.Saetze.Count * 2);
                Objektart oa = Objektart.Gib(s.Art, v);
                if (oa == null)
                {
                    Fehler(ref fehler, "Objektart " + s.Art + " ist in der Version " + v.GibText(true) + " unbekannt (Objekt " + s.Id + ")");
                    continue;
                }
                if (filter != null && !filter.Erlaubt(oa)) continue;
                Fachobjekt fo = b.FuegeHinzu(oa);
                fo.Quellkennung = s.Id;
                if (s.Id != null) nachId[s.Id] = fo;
                gebaut.Add(new KeyValuePair<Fachobjekt, Satz>(fo, s));
            }
            foreach (KeyValuePair<Fachobjekt, Satz> p in gebaut)
            {
                PruefeAbbruch();
                MeldeFortschritt(++i, kopf.Saetze.Count * 2);
                foreach (Feld f in p.Value.Felder)
                {
                    Eigenschaft e = p.Key.GibObjektart().Eigenschaft(f.Name);
                    if (e == null)
                    {
                        Fehler(ref fehler, "Objektart " + p.Value.Art + " hat keine Eigenschaft " + f.Name + " (Objekt " + p.Value.Id + ")");
                        continue;
                    }
                    object wert = Wert(e, f, nachId, v);
                    if (wert == null)
                    {
                        Fehler(ref fehler, "Wert '" + f.Text + "' der Eigenschaft " + f.Name + " ist ungültig (Objekt " + p.Value.Id + ")");
                        continue;
                    }
                    p.Key.FuegeHinzu(e.GibName(), AnyType.Erzeuge(wert));
                }
            }
            return b;
        }

        private static void Fehler(ref int fehler, string text)
        {
            fehler++;
            Umgebung.Melde(-1, text, eMeldTyp.Fehler);
        }

        private static object Wert(Eigenschaft e, Feld f, Dictionary<string, Fachobjekt> nachId, Version v)
        {
            try
            {
                switch (f.Art)
                {
                    case "ref":
                        return nachId.TryGetValue(f.Text, out Fachobjekt fo) ? fo : null;
                    case "schluessel":
                        Objektart ziel = e.GibAssoziation();
                        return ziel == null ? null : ziel.GibEintrag(f.Text);
                    case "geo":
                        return Geometrie.Erzeuge((eGeoTyp)Enum.Parse(typeof(eGeoTyp), f.GeoTyp), (eKoordRefSys)int.Parse(f.Krs ?? "0", ci), f.Text);
                    default:
                        return AnyType.Lies(e.GibTyp(), f.Text).Werte.FirstOrDefault();
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
            {
                return null;
            }
        }

        /// <summary>The objects to write: those the profile admits (with profile recognition), in the chosen order.</summary>
        internal static List<Fachobjekt> Auswahl(Datenbestand b, bool profilerkennung, eSort sortierung)
        {
            Profil p = profilerkennung ? b.GibProfil() : null;
            IEnumerable<Fachobjekt> liste = b.Objekte.Where(fo => p == null || p.IstZugelassen(fo.GibObjektart()));
            if (sortierung == eSort.Zeitlich) liste = liste.OrderBy(fo => fo.GibIdentifizierer());
            else if (sortierung == eSort.NachSA2012) liste = liste.OrderBy(fo => fo.GibObjektartname(), StringComparer.Ordinal).ThenBy(fo => fo.GibIdentifizierer());
            return liste.ToList();
        }

        /// <summary>The keys under which the objects are written: their key from the source, unless taken twice.</summary>
        internal static Dictionary<Fachobjekt, string> Kennungen(List<Fachobjekt> objekte)
        {
            Dictionary<Fachobjekt, string> ids = new Dictionary<Fachobjekt, string>();
            HashSet<string> vergeben = new HashSet<string>();
            foreach (Fachobjekt fo in objekte)
            {
                string id = fo.Quellkennung ?? fo.GibIdentifizierer().ToString(ci);
                if (!vergeben.Add(id)) vergeben.Add(id = "N" + fo.GibIdentifizierer().ToString(ci));
                ids[fo] = id;
            }
            return ids;
        }

        /// <summary>The fields of an object: its properties (those the profile admits) with each value.</summary>
        internal static List<Feld> Felder(Fachobjekt fo, Profil p, Dictionary<Fachobjekt, string> ids)
        {
            List<Feld> felder = new List<Feld>();
            foreach (Eigenschaft e in fo.GibObjektart().GibEigenschaften(true))
            {
                if (p != null && !p.IstZugelassen(fo.GibObjektart(), e)) continue;
                foreach (object w in fo.Gib(e.GibName()).Werte)
                {
                    Feld f = new Feld { Name = e.GibName() };
                    if (w is Fachobjekt ziel)
                    {
                        if (ids.TryGetValue(ziel, out string id)) { f.Art = "ref"; f.Text = id; }
                        else if (ziel.GibObjektart().IstSchluesseltabelle())
                        {
                            Eigenschaft k = ziel.GibObjektart().Kennung();
                            if (k == null) continue;
                            f.Art = "schluessel"; f.Text = ziel.Gib(k.GibName()).GibText();
                        }
                        else continue;
                    }
                    else if (w is Geometrie g)
                    {
                        f.Art = "geo"; f.GeoTyp = g.GibGeometrietyp().ToString(); f.Krs = ((int)g.GibKoordRefSys()).ToString(ci); f.Text = g.GibWKT();
                    }
                    else f.Text = AnyType.Text(w);
                    felder.Add(f);
                }
            }
            return felder;
        }
    }
}
