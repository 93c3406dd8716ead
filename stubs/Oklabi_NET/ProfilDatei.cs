// Stand-in for the outside class library Oklabi_NET: reading profile files. The format is the XML
// that the profile editor writes (profile > profil > paket/objektarten/objektart/eigenschaft,
// tabelle/werte/wert, koordrefsys, fbliste): a listed package admits the types of its schema, a
// type with weg="1" is excluded, listed types and properties carry their restrictions, and a
// schema that is not listed is not admitted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Oklabi_NET
{
    public partial class Profil
    {
        /// <summary>Restrictions of an object type.</summary>
        private sealed class Artregel { internal bool Weg; internal int Min; internal int Max = int.MaxValue; }

        /// <summary>Restrictions of a property; null where the profile keeps the model's value.</summary>
        private sealed class Eigregel
        {
            internal int? Min, Max, MinLang, MaxLang, Dezimal;
            internal string Muster;
            internal ArrayList Unter, Ober;
            internal Verweistyp Fachid = Verweistyp.beides;
            internal readonly HashSet<string> WegArten = new HashSet<string>();
            internal bool WegZiel;
            internal Werte Werte;
        }

        /// <summary>The entries of a key table that a profile lists: excluded (weg) or not, and those it adds.</summary>
        private sealed class Werte
        {
            internal bool Alle;
            internal readonly Dictionary<string, bool> Weg = new Dictionary<string, bool>();
            internal readonly Dictionary<string, Fachobjekt> Neu = new Dictionary<string, Fachobjekt>();

            /// <summary>A listed entry unless excluded; an unlisted one only where the list names some (auswahl="einige"), not all.</summary>
            internal static bool Zugelassen(Werte w, string kennung)
            {
                return w == null || (w.Weg.TryGetValue(kennung, out bool weg) ? !weg : !w.Alle);
            }
        }

        private readonly HashSet<string> pakete = new HashSet<string>();
        private readonly Dictionary<string, Artregel> arten = new Dictionary<string, Artregel>();
        private readonly Dictionary<Eigenschaft, Eigregel> eigenschaften = new Dictionary<Eigenschaft, Eigregel>();
        private readonly Dictionary<string, Werte> tabellen = new Dictionary<string, Werte>();
        private readonly ArrayList koordRefSys = new ArrayList();
        private readonly ArrayList fblVersionen = new ArrayList();

        private static IEnumerable<XElement> Kinder(XElement e, string name) { return e.Elements().Where(k => k.Name.LocalName == name); }

        private static int? Zahl(XElement e, string attr)
        {
            string s = (string)e.Attribute(attr);
            return s == null ? (int?)null : int.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>The profiles of a file; a file that is no profile file gives a ProfilFehler.</summary>
        private static List<Profil> Lies(string datei)
        {
            XElement root;
            try { root = XDocument.Load(datei).Root; }
            catch (Exception ex) when (ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new ProfilFehler(datei + " ist keine Profildatei: " + ex.Message, ex);
            }
            if (root.Name.LocalName != "profile" || !Kinder(root, "profil").Any())
                throw new ProfilFehler(datei + " ist keine Profildatei (kein Element profile mit profil)");
            try { return Kinder(root, "profil").Select(p => LiesProfil(p, Path.GetFullPath(datei))).ToList(); }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                throw new ProfilFehler(datei + ": ungültige Zahl (" + ex.Message + ")", ex);
            }
        }

        private static Profil LiesProfil(XElement p, string datei)
        {
            string text = ((string)p.Attribute("modell") ?? "OKSTRA") + "-" + (string)p.Attribute("modellversion");
            Profil pr = new Profil { name = (string)p.Attribute("name") ?? "", datei = datei, version = Version.Finde(text) };
            string ort = datei + ", Profil " + pr.name + ": ";
            if (pr.version == null) throw new ProfilFehler(ort + "Fachmodell-Version " + text + " ist unbekannt");
            foreach (XElement paket in Kinder(p, "paket"))
            {
                string schema = (string)paket.Attribute("name");
                if (!pr.version.Schemata.Contains(schema)) throw new ProfilFehler(ort + "Schema " + schema + " gibt es in " + text + " nicht");
                pr.pakete.Add(schema);
                foreach (XElement oaEl in Kinder(paket, "objektarten").SelectMany(o => Kinder(o, "objektart")))
                {
                    Objektart oa = pr.Art(oaEl, ort);
                    pr.arten[oa.GibName()] = new Artregel { Weg = (string)oaEl.Attribute("weg") == "1", Min = Zahl(oaEl, "min") ?? 0, Max = Zahl(oaEl, "max") ?? int.MaxValue };
                    foreach (XElement e in Kinder(oaEl, "eigenschaft")) pr.LiesEigenschaft(oa, e, ort);
                }
            }
            foreach (XElement t in Kinder(p, "tabelle"))
            {
                Objektart oa = pr.Art(t, ort);
                foreach (XElement w in Kinder(t, "werte")) pr.tabellen[oa.GibName()] = LiesWerte(oa, w);
            }
            foreach (XElement k in Kinder(p, "koordrefsys"))
            {
                string n = (string)k.Attribute("name");
                object krs = Enum.GetValues(typeof(eKoordRefSys)).Cast<object>().FirstOrDefault(v => Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)v) == n);
                if (krs == null) throw new ProfilFehler(ort + "Koordinatenreferenzsystem " + n + " ist unbekannt");
                if (!pr.koordRefSys.Contains(krs)) pr.koordRefSys.Add(krs);
            }
            foreach (XElement f in Kinder(p, "fbliste"))
            {
                FblVersion fbv = FblVersion.Erzeuge((string)f.Attribute("name"));
                if (fbv.GibText() == "?") throw new ProfilFehler(ort + "Fachbedeutungsliste " + (string)f.Attribute("name") + " ist unbekannt");
                pr.fblVersionen.Add(fbv);
            }
            return pr;
        }

        private Objektart Art(XElement e, string ort)
        {
            Objektart oa = Objektart.Gib((string)e.Attribute("name"), version);
            if (oa == null) throw new ProfilFehler(ort + "Objektart " + (string)e.Attribute("name") + " gibt es in " + version.GibText(true) + " nicht");
            return oa;
        }

        /// <summary>A property of the type (or, for a data type, of one of its sub-types) with its restrictions and those of its nested properties.</summary>
        private void LiesEigenschaft(Objektart oa, XElement el, string ort)
        {
            string name = (string)el.Attribute("name");
            Eigenschaft e = new[] { oa }.Concat(oa.Unterarten).Select(a => a.Eigenschaft(name)).FirstOrDefault(x => x != null);
            if (e == null) throw new ProfilFehler(ort + "Eigenschaft " + name + " gibt es bei " + oa.GibName() + " nicht");
            string fachid = (string)el.Attribute("fachid");
            Eigregel r = new Eigregel
            {
                Min = Zahl(el, "min"), Max = Zahl(el, "max"),
                Fachid = fachid == "nur Fachkennungen" ? Verweistyp.NurKennungen : fachid == "nur Objektinstanzen" ? Verweistyp.NurInstanzen : Verweistyp.beides,
            };
            eigenschaften[e] = r;
            Objektart ziel = e.GibAssoziation();
            foreach (XElement k in el.Elements())
                switch (k.Name.LocalName)
                {
                    case "bereichText":
                        r.MinLang = Zahl(k, "minlang");
                        r.MaxLang = Zahl(k, "maxlang");
                        if (!k.IsEmpty) r.Muster = k.Value;
                        break;
                    case "bereichZahl":
                        r.Dezimal = Zahl(k, "dezimal");
                        foreach (XElement g in k.Elements())
                        {
                            ArrayList grenze = new ArrayList { Grenzwert(e.GibTyp(), g.Value.Trim()), (string)g.Attribute("exklusiv") == "1" };
                            if (g.Name.LocalName == "minimum") r.Unter = grenze; else r.Ober = grenze;
                        }
                        break;
                    case "objektart": r.WegZiel = (string)k.Attribute("weg") == "1"; break;
                    case "werte": if (ziel != null) r.Werte = LiesWerte(ziel, k); break;
                    case "objektarten": foreach (XElement o in Kinder(k, "objektart")) if ((string)o.Attribute("weg") == "1") r.WegArten.Add((string)o.Attribute("name")); break;
                    case "eigenschaft": if (ziel != null) LiesEigenschaft(ziel, k, ort); break;
                }
        }

        private static object Grenzwert(eTyp typ, string text)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            switch (typ)
            {
                case eTyp.Ganzzahl: return int.Parse(text, ci);
                case eTyp.LangeGanzzahl: return long.Parse(text, ci);
                case eTyp.Kommazahl: return float.Parse(text, ci);
                default: return double.Parse(text, ci);
            }
        }

        /// <summary>The listed entries of a key table; an entry the model does not have is one the profile adds, with its texts.</summary>
        private static Werte LiesWerte(Objektart oa, XElement werte)
        {
            Werte w = new Werte { Alle = (string)werte.Attribute("auswahl") == "alle" };
            Eigenschaft kennung = oa.Kennung();
            foreach (XElement wert in Kinder(werte, "wert"))
            {
                string k = (string)wert.Attribute("kennung");
                w.Weg[k] = (string)wert.Attribute("weg") == "1";
                if (kennung == null || oa.GibEintrag(k) != null) continue;
                Fachobjekt fo = oa.GibInstanz();
                fo.Setze(kennung.GibName(), AnyType.Lies(kennung.GibTyp(), k));
                foreach (XElement t in Kinder(wert, "text"))
                {
                    Eigenschaft e = oa.Eigenschaft((string)t.Attribute("name"));
                    if (e != null) fo.Setze(e.GibName(), AnyType.Lies(e.GibTyp(), t.Value));
                }
                w.Neu[k] = fo;
            }
            return w;
        }
    }
}
