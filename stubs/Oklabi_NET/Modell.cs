// Stand-in for the outside class library Oklabi_NET: the data models (Fachmodell), their versions,
// object types (Objektart) and properties (Eigenschaft). The schemas are read from the stand-in's
// own data files daten/schema/*.xml beside the programs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Oklabi_NET_Forms;

namespace Oklabi_NET
{
    /// <summary>A data model such as OKSTRA or IDMVU.</summary>
    public partial class Fachmodell : OklabiObjekt
    {
        private static readonly Dictionary<string, Fachmodell> modelle = new Dictionary<string, Fachmodell>();
        private readonly string name;
        internal string Namensraum = "";

        private Fachmodell(string name) { this.name = name; }

        public static Fachmodell Gib(string name)
        {
            lock (modelle)
            {
                if (!modelle.TryGetValue(name, out Fachmodell m)) modelle[name] = m = new Fachmodell(name);
                return m;
            }
        }

        public string GibName() { return name; }

        /// <summary>Namespace of the model, or the local schema file of the version.</summary>
        public string GibEigenschaft(eModelleigenschaft art, Version version)
        {
            if (art == eModelleigenschaft.Namensraum) return Namensraum;
            return version != null && version.Schemadatei != null ? version.Schemadatei : "";
        }
    }

    /// <summary>A version of a data model with its object types.</summary>
    public partial class Version : OklabiObjekt
    {
        private static List<Version> alle;
        private readonly Fachmodell modell;
        private readonly int haupt, unter, revision;
        internal eModellierung Modellierung = eModellierung.OKSTRA2;
        internal bool Fachbedeutung;
        internal string Schemadatei;
        internal readonly Dictionary<string, Objektart> Arten = new Dictionary<string, Objektart>();
        internal readonly List<string> Schemata = new List<string>();
        internal bool Bekannt;

        private Version(Fachmodell modell, int haupt, int unter, int revision)
        {
            this.modell = modell; this.haupt = haupt; this.unter = unter; this.revision = revision;
        }

        internal static List<Version> Alle
        {
            get
            {
                if (alle == null)
                {
                    List<Version> liste = new List<Version>();
                    string ordner = Path.Combine(Umgebung.GibDatenverzeichnis(), "schema");
                    if (Directory.Exists(ordner))
                        foreach (string datei in Directory.GetFiles(ordner, "*.xml").OrderBy(d => d, StringComparer.Ordinal))
                            liste.Add(Lies(datei));
                    alle = liste;
                }
                return alle;
            }
        }

        /// <summary>Reads one schema file (root element Version, see daten/schema).</summary>
        private static Version Lies(string datei)
        {
            XElement root = XDocument.Load(datei).Root;
            Fachmodell fm = Fachmodell.Gib((string)root.Attribute("modell"));
            fm.Namensraum = (string)root.Attribute("namensraum") ?? fm.Namensraum;
            Version v = new Version(fm, (int)root.Attribute("haupt"), (int)root.Attribute("unter"), (int?)root.Attribute("revision") ?? 0);
            v.Bekannt = true;
            v.Fachbedeutung = (bool?)root.Attribute("fachbedeutung") ?? false;
            if (root.Attribute("modellierung") != null)
                v.Modellierung = (eModellierung)Enum.Parse(typeof(eModellierung), (string)root.Attribute("modellierung"));
            string xsd = (string)root.Attribute("xsd");
            if (xsd != null) v.Schemadatei = Path.Combine(Path.GetDirectoryName(datei), xsd);
            int oid = 1;
            foreach (XElement schema in root.Elements("Schema"))
            {
                string sname = (string)schema.Attribute("name");
                v.Schemata.Add(sname);
                foreach (XElement oaEl in schema.Elements("Objektart"))
                {
                    Objektart oa = new Objektart(v, sname, oaEl, oid++);
                    v.Arten[oa.GibName()] = oa;
                }
            }
            foreach (Objektart oa in v.Arten.Values) oa.Verknuepfe(ref oid);
            return v;
        }

        public static Version Erzeuge(int haupt, int unter) { return Erzeuge(haupt, unter, 0, Fachmodell.Gib("OKSTRA")); }
        public static Version Erzeuge(int haupt, int unter, int revision) { return Erzeuge(haupt, unter, revision, Fachmodell.Gib("OKSTRA")); }

        /// <summary>The known version with these numbers, or an unknown one whose text holds "?".</summary>
        public static Version Erzeuge(int haupt, int unter, int revision, Fachmodell modell)
        {
            Version v = Alle.FirstOrDefault(x => x.modell == modell && x.haupt == haupt && x.unter == unter && x.revision == revision)
                     ?? Alle.FirstOrDefault(x => x.modell == modell && x.haupt == haupt && x.unter == unter);
            return v ?? new Version(modell, haupt, unter, revision);
        }

        /// <summary>Finds a version by its text, long ("OKSTRA-2.017") or short ("2.017").</summary>
        internal static Version Finde(string text)
        {
            return Alle.FirstOrDefault(v => v.GibText(true) == text) ?? Alle.FirstOrDefault(v => v.GibText() == text);
        }

        public static Enumerator GibEnumerator() { return new Enumerator(Alle); }

        public Fachmodell GibFachdatenmodell() { return modell; }
        public int GibHauptversion() { return haupt; }
        public int GibUnterversion() { return unter; }
        public eModellierung GibModellierung() { return Modellierung; }
        public Enumerator GibSchemaEnumerator() { return new Enumerator(Schemata); }
        public bool HatFachbedeutung() { return Fachbedeutung; }
        /// <summary>
        /// In this stub Kopiere returns this same instance rather than a separate copy, so any
        /// change made through the result also changes the original.
        /// </summary>
        public Version Kopiere() { return this; }

        /// <summary>Short text "2.017"; the long text adds the model: "OKSTRA-2.017". Unknown versions hold "?".</summary>
        public string GibText(bool lang)
        {
            string nr = haupt + "." + unter.ToString("000") + (revision > 0 ? "." + revision : "") + (Bekannt ? "" : "?");
            return lang ? modell.GibName() + "-" + nr : nr;
        }

        public string GibText() { return GibText(false); }
        public override string ToString() { return GibText(true); }

        public bool IstGleich(Version v)
        {
            return v != null && v.modell == modell && v.haupt == haupt && v.unter == unter && v.revision == revision;
        }

        public bool IstKleiner(Version v)
        {
            return haupt != v.haupt ? haupt < v.haupt : unter != v.unter ? unter < v.unter : revision < v.revision;
        }

        internal Objektart Art(string name)
        {
            // database tables carry the names in lower case
            if (!Arten.TryGetValue(name ?? "", out Objektart oa))
                oa = Arten.Values.FirstOrDefault(a => string.Equals(a.GibName(), name, StringComparison.OrdinalIgnoreCase));
            return oa;
        }
    }

    /// <summary>The target side of a relation; every object type is one.</summary>
    public partial class Assoziation : OklabiObjekt
    {
        protected string name;
        public string GibName() { return name; }
    }

    /// <summary>An object type of a version, read from its schema file.</summary>
    public partial class Objektart : Assoziation, IComparable<Objektart>
    {
        private readonly Version version;
        private readonly string schema;
        private readonly XElement def;
        private readonly int oid;
        private readonly List<Objektart> basen = new List<Objektart>();
        internal readonly List<Objektart> Unterarten = new List<Objektart>();
        internal readonly List<Eigenschaft> Eigene = new List<Eigenschaft>();
        internal readonly List<Fachobjekt> Eintraege = new List<Fachobjekt>();

        internal Objektart(Version version, string schema, XElement def, int oid)
        {
            this.version = version; this.schema = schema; this.def = def; this.oid = oid;
            name = (string)def.Attribute("name");
        }

        private bool Flag(string attr) { return (bool?)def.Attribute(attr) ?? false; }

        /// <summary>Resolves base types and properties once every type of the version is known.</summary>
        internal void Verknuepfe(ref int naechsteOid)
        {
            foreach (string b in ((string)def.Attribute("basis") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Objektart basis = version.Art(b.Trim());
                if (basis == null) throw new Ausnahme("Schema " + version.GibText(true) + ": Basisobjektart " + b + " fehlt");
                basen.Add(basis);
                basis.Unterarten.Add(this);
            }
            foreach (XElement e in def.Elements("Eigenschaft"))
                Eigene.Add(new Eigenschaft(this, e, naechsteOid++));
        }

        public static Objektart Gib(string name, Version version) { return version == null ? null : version.Art(name); }
        public static Enumerator GibEnumerator(Version version) { return new Enumerator(version.Arten.Values.ToList()); }

        public int CompareTo(Objektart other) { return string.CompareOrdinal(name, other == null ? null : other.name); }
        public List<Objektart> GibBasisobjektarten() { return new List<Objektart>(basen); }
        public ArrayList GibUnterobjektarten() { return new ArrayList(Unterarten); }
        public Version GibVersion() { return version; }
        public int GibOID() { return oid; }
        public string GibIdentifizierer() { return version.GibText(true) + ":" + name; }
        public string GibSchemaname() { return schema; }
        public override string ToString() { return name; }

        /// <summary>True when the type is the named one or derives from it.</summary>
        internal bool IstVomTyp(string art)
        {
            return name == art || basen.Any(b => b.IstVomTyp(art));
        }

        /// <summary>The properties, with those of the base types first when geerbt is set.</summary>
        public ArrayList GibEigenschaften(bool geerbt)
        {
            ArrayList liste = new ArrayList();
            if (geerbt)
                foreach (Objektart b in basen)
                    foreach (Eigenschaft e in b.GibEigenschaften(true))
                        if (!liste.Cast<Eigenschaft>().Any(x => x.GibName() == e.GibName())) liste.Add(e);
            liste.AddRange(Eigene);
            return liste;
        }

        internal Eigenschaft Eigenschaft(string name)
        {
            return GibEigenschaften(true).Cast<Eigenschaft>().FirstOrDefault(e => e.GibName() == name);
        }

        public bool IstAbstrakt() { return Flag("abstrakt"); }
        public bool IstInstanzierbar() { return !IstAbstrakt() && !IstFachdatentyp(); }
        public bool IstSchluesseltabelle() { return Flag("schluesseltabelle"); }
        public bool IstAufzaehlung() { return Flag("aufzaehlung"); }
        public bool IstFachdatentyp() { return Flag("fachdatentyp"); }
        public bool IstGeometriemodell() { return Flag("geometriemodell"); }
        public bool IstKonzeptionell() { return Flag("konzeptionell"); }
        public bool IstSymbol() { return Flag("symbol"); }
        public bool IstVereinigungstyp() { return Flag("vereinigung"); }
        public bool IstErweiterbar() { return IstSchluesseltabelle() && !Flag("geschlossen"); }
        public bool IstKonfiguriert() { return true; }

        /// <summary>The property marked as key (kennung), or null.</summary>
        internal Eigenschaft Kennung() { return GibEigenschaften(true).Cast<Eigenschaft>().FirstOrDefault(e => e.IstKennung()); }

        /// <summary>A type has a subject key when one of its properties is marked as key (kennung).</summary>
        public bool HatFachkennung() { return Kennung() != null; }

        public bool HatGanzzahlkennung()
        {
            Eigenschaft k = Kennung();
            return k != null && k.GibTyp() == eTyp.Ganzzahl;
        }

        public bool HatGeometrie() { return GibEigenschaften(true).Cast<Eigenschaft>().Any(e => e.GeoTyp != eGeoTyp.KEINE); }
        public bool HatGeometrie(eGeoTyp typ) { return GibEigenschaften(true).Cast<Eigenschaft>().Any(e => e.GeoTyp == typ); }
        public bool HatGeometrie(eGeoTyp typ, bool geerbt)
        {
            return (geerbt ? GibEigenschaften(true) : GibEigenschaften(false)).Cast<Eigenschaft>().Any(e => e.GeoTyp == typ);
        }

        /// <summary>Type marks of a data type, such as the character that separates its parts.</summary>
        public T GibTypkennzeichner<T>(eTypkennzeichner art)
        {
            return (T)Convert.ChangeType((string)def.Attribute(art.ToString()) ?? "", typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>A new object of this type that belongs to no data set yet.</summary>
        public Fachobjekt GibInstanz() { return new Fachobjekt(this, null); }

        /// <summary>The keys of the key-table entries.</summary>
        public AnyType GibKennungen()
        {
            AnyType liste = AnyType.Erzeuge(null);
            Eigenschaft k = Kennung();
            foreach (Fachobjekt fo in Schluesseleintraege())
                if (k != null && !fo.Gib(k.GibName()).IstUnbelegt()) liste.Werte.Add(fo.Gib(k.GibName()).Werte[0]);
            return liste;
        }

        /// <summary>The key-table entries of this type, read from the Eintrag elements of the schema.</summary>
        internal List<Fachobjekt> Schluesseleintraege()
        {
            if (Eintraege.Count == 0 && def.Elements("Eintrag").Any())
                foreach (XElement e in def.Elements("Eintrag"))
                {
                    Fachobjekt fo = new Fachobjekt(this, null);
                    foreach (XAttribute a in e.Attributes())
                    {
                        Eigenschaft eig = Eigenschaft(a.Name.LocalName);
                        if (eig != null) fo.Setze(eig.GibName(), AnyType.Lies(eig.GibTyp(), a.Value));
                    }
                    Eintraege.Add(fo);
                }
            return Eintraege;
        }

        public Fachobjekt GibEintrag<T>(T kennung)
        {
            Eigenschaft k = Kennung();
            if (k == null) return null;
            return Schluesseleintraege().FirstOrDefault(fo => Equals(fo.Gib(k.GibName()).Gib<object>(), (object)kennung)
                || Convert.ToString(fo.Gib(k.GibName()).Gib<object>(), CultureInfo.InvariantCulture) == Convert.ToString(kennung, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>A property of an object type.</summary>
    public partial class Eigenschaft : OklabiObjekt
    {
        private readonly Objektart objektart;
        private readonly XElement def;
        private readonly int oid;
        private readonly eTyp typ;
        private readonly eEinheitTyp einheit;
        internal readonly eGeoTyp GeoTyp = eGeoTyp.KEINE;

        internal Eigenschaft(Objektart objektart, XElement def, int oid)
        {
            this.objektart = objektart; this.def = def; this.oid = oid;
            typ = (eTyp)Enum.Parse(typeof(eTyp), (string)def.Attribute("typ"));
            einheit = def.Attribute("einheit") == null ? eEinheitTyp.E120 : (eEinheitTyp)Enum.Parse(typeof(eEinheitTyp), (string)def.Attribute("einheit"));
            // a geometry property has the type GEOMETRIE; its unit tells point, line or area
            switch (typ)
            {
                case eTyp.GEOMETRIE_PUNKT: GeoTyp = eGeoTyp.PUNKT; einheit = eEinheitTyp.KNOTEN; break;
                case eTyp.GEOMETRIE_LINIE: GeoTyp = eGeoTyp.LINIE; einheit = eEinheitTyp.LINIE; break;
                case eTyp.GEOMETRIE_FLAECHE: GeoTyp = eGeoTyp.FLAECHE; einheit = eEinheitTyp.FLAECHE; break;
            }
            if (GeoTyp != eGeoTyp.KEINE) typ = eTyp.GEOMETRIE;
        }

        private bool Flag(string attr) { return (bool?)def.Attribute(attr) ?? false; }
        private int Zahl(string attr, int vorgabe) { string s = (string)def.Attribute(attr); return s == null || s == "*" ? vorgabe : int.Parse(s); }

        public static Eigenschaft Gib(string name, Objektart oa) { return oa == null ? null : oa.Eigenschaft(name); }

        public string GibName() { return (string)def.Attribute("name"); }
        public eTyp GibTyp() { return typ; }
        public int GibOID() { return oid; }
        public Objektart GibObjektart() { return objektart; }
        public Objektart GibHerkunft() { return objektart; }
        public Version GibVersion() { return objektart.GibVersion(); }
        public override string ToString() { return GibName(); }

        /// <summary>Target type of a relation or of a key-table value, else null.</summary>
        public Objektart GibAssoziation() { return Objektart.Gib((string)def.Attribute("ziel"), GibVersion()); }
        public Objektart GibFachdatentyp() { return IstFachdatentyp ? GibAssoziation() : null; }
        private bool IstFachdatentyp { get { Objektart z = GibAssoziation(); return z != null && z.IstFachdatentyp(); } }
        public string GibInverse() { return (string)def.Attribute("invers") ?? ""; }
        public eEinheitTyp GibEinheit() { return einheit; }

        /// <summary>Minimum and maximum count; int.MaxValue stands for any number.</summary>
        public ArrayList GibKardinalitaet() { return new ArrayList { Zahl("min", 0), Zahl("max", int.MaxValue) }; }
        public int GibLaenge() { return Zahl("laenge", 0); }
        public int GibLaengeMin() { return Zahl("laengeMin", 0); }
        public string GibMuster() { return (string)def.Attribute("muster") ?? ""; }
        public ArrayList GibUntergrenze() { return Grenze("untergrenze", false); }
        public ArrayList GibObergrenze() { return Grenze("obergrenze", true); }

        /// <summary>A bound as the pair [value, excluded]; without a bound the value is the extreme of the type.</summary>
        private ArrayList Grenze(string attr, bool oben)
        {
            string s = (string)def.Attribute(attr);
            CultureInfo ci = CultureInfo.InvariantCulture;
            object wert;
            switch (typ)
            {
                case eTyp.Ganzzahl: wert = s != null ? int.Parse(s, ci) : oben ? int.MaxValue : int.MinValue; break;
                case eTyp.Kommazahl: wert = s != null ? float.Parse(s, ci) : oben ? float.MaxValue : float.MinValue; break;
                default: wert = s != null ? double.Parse(s, ci) : oben ? double.MaxValue : double.MinValue; break;
            }
            return new ArrayList { wert, false };
        }

        /// <summary>
        /// Values allowed for a long text, from the Wert elements of the schema; without them, for a
        /// property of a key table, its values in the table's entries, in the order of their keys.
        /// </summary>
        public AnyType GibTabellenwerte()
        {
            AnyType liste = AnyType.Erzeuge(null);
            foreach (XElement w in def.Elements("Wert")) liste.Werte.Add(w.Value);
            if (liste.IstUnbelegt() && objektart.IstSchluesseltabelle())
                foreach (Fachobjekt fo in objektart.Schluesseleintraege()) liste.Werte.Add(fo.Gib(GibName()).GibText());
            return liste;
        }

        /// <summary>This property's value in the key-table entry with the given key.</summary>
        public AnyType GibTabellenwert(int kennung) { return Tabellenwert(kennung); }
        public AnyType GibTabellenwert(string kennung) { return Tabellenwert(kennung); }

        private AnyType Tabellenwert(object kennung)
        {
            Fachobjekt fo = objektart.GibEintrag(kennung);
            return fo != null ? fo.Gib(GibName()) : AnyType.Erzeuge(null);
        }

        public bool HatVariableLaenge() { return def.Attribute("laenge") == null || Flag("variabel"); }
        public bool IstGeordnet() { return Flag("geordnet"); }
        public bool IstImplizit() { return Flag("implizit"); }
        public bool IstInvers() { return Flag("istInvers"); }
        public bool IstKennung() { return Flag("kennung"); }
        public bool IstKuenstlich() { return Flag("kuenstlich"); }
        public bool IstLangtext() { return Flag("langtext"); }
        public bool IstNurLesbar() { return Flag("nurlesbar"); }
        public bool IstMehrwertig() { int max = Zahl("max", -1); return max < 0 || max > 1; }
        public bool IstOptional() { return Zahl("min", 0) == 0; }
    }
}
