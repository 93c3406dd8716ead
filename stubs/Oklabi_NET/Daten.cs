// Stand-in for the outside class library Oklabi_NET: data sets (Datenbestand), their objects
// (Fachobjekt) and values (AnyType), all held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Oklabi_NET
{
    /// <summary>One or more typed values: text, numbers, dates, booleans, geometries, objects.</summary>
    public partial class AnyType : OklabiObjekt
    {
        internal readonly List<object> Werte = new List<object>();
        private bool geordnet;
        /// <summary>Set for the value of a multi-valued property: its text is a list even with one value.</summary>
        internal bool Liste;

        private static AnyType Mit(object wert, bool geordnet = false)
        {
            AnyType a = new AnyType { geordnet = geordnet };
            if (wert != null) a.Werte.Add(wert);
            return a;
        }

        /// <summary>A value of any reference type (text, date, geometry, object); null gives an unset value.</summary>
        public static AnyType Erzeuge(object wert) { return wert is AnyType a ? a.Kopie() : Mit(wert); }
        public static AnyType Erzeuge(string wert, bool geordnet) { return Mit(wert, geordnet); }
        public static AnyType Erzeuge(int wert) { return Mit(wert); }
        public static AnyType Erzeuge(int wert, bool geordnet) { return Mit(wert, geordnet); }
        public static AnyType Erzeuge(long wert) { return Mit(wert); }
        public static AnyType Erzeuge(long wert, bool geordnet) { return Mit(wert, geordnet); }
        public static AnyType Erzeuge(ulong wert) { return Mit(wert); }
        public static AnyType Erzeuge(double wert) { return Mit(wert); }
        public static AnyType Erzeuge(double wert, bool geordnet) { return Mit(wert, geordnet); }
        public static AnyType Erzeuge(float wert) { return Mit(wert); }
        public static AnyType Erzeuge(float wert, bool geordnet) { return Mit(wert, geordnet); }
        public static AnyType Erzeuge(bool wert) { return Mit(wert); }
        public static AnyType Erzeuge(bool wert, bool geordnet) { return Mit(wert, geordnet); }
        public static AnyType Erzeuge(Datum wert, bool geordnet) { return Mit(wert, geordnet); }
        public static AnyType Erzeuge(Fachobjekt wert, bool geordnet) { return Mit(wert, geordnet); }

        internal AnyType Kopie()
        {
            AnyType a = new AnyType { geordnet = geordnet, Liste = Liste };
            a.Werte.AddRange(Werte);
            return a;
        }

        /// <summary>Reads a value of a property type from its text form.</summary>
        internal static AnyType Lies(eTyp typ, string text)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            switch (typ)
            {
                case eTyp.Ganzzahl: return Mit(int.Parse(text, ci));
                case eTyp.LangeGanzzahl: return Mit(long.Parse(text, ci));
                case eTyp.Zahl: return Mit(double.Parse(text, ci));
                case eTyp.Kommazahl: return Mit(float.Parse(text, ci));
                case eTyp.Wahrheitswert: return Mit(text == "true" || text == "1");
                case eTyp.DATUM: return Mit(Datum.Lies(text));
                default: return Mit(text);
            }
        }

        public void FuegeHinzu(object wert) { if (wert is AnyType a) Werte.AddRange(a.Werte); else if (wert != null) Werte.Add(wert); }
        public void FuegeHinzu(string wert) { Werte.Add(wert); }
        public void FuegeHinzu(int wert) { Werte.Add(wert); }
        public void FuegeHinzu(long wert) { Werte.Add(wert); }
        public void FuegeHinzu(double wert) { Werte.Add(wert); }
        public void FuegeHinzu(float wert) { Werte.Add(wert); }
        public void FuegeHinzu(bool wert) { Werte.Add(wert); }
        public void FuegeHinzu(Datum wert) { Werte.Add(wert); }
        public void FuegeHinzu(Fachobjekt wert) { Werte.Add(wert); }

        /// <summary>Sets the value at a position; a position at the end appends.</summary>
        public void FuegeHinzuBei(double wert, int position)
        {
            if (position < Werte.Count) Werte[position] = wert; else Werte.Add(wert);
        }

        public void Setze<T>(T wert) { Werte.Clear(); if (wert != null) Werte.Add(wert); }
        public void Setze(double wert) { Setze<double>(wert); }

        public int GibAnzahl() { return Werte.Count; }
        public bool IstUnbelegt() { return Werte.Count == 0; }
        public bool IstMehrwertig() { return Werte.Count > 1; }
        public bool IstGeordnet() { return geordnet; }
        public Enumerator GibEnumerator() { return new Enumerator(Werte); }

        internal static T Wandle<T>(object o)
        {
            if (o is T t) return t;
            if (o == null) return default(T);
            Type ziel = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (ziel == typeof(string)) return (T)(object)Text(o);
            if (o is Datum && ziel == typeof(DateTime)) return (T)(object)((Datum)o).Wert;
            if (o is Fachobjekt || o is Geometrie || o is Datum)
                throw new Ausnahme("Wert vom Typ " + o.GetType().Name + " ist kein " + ziel.Name);
            return (T)Convert.ChangeType(o is string s ? s.Trim() : o, ziel, CultureInfo.InvariantCulture);
        }

        internal static string Text(object o)
        {
            switch (o)
            {
                case null: return "";
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case Fachobjekt fo: return fo.GibObjektartname() + "." + fo.GibIdentifizierer();
                case Geometrie g: return g.GibWKT();
                case IFormattable fm: return fm.ToString(null, CultureInfo.InvariantCulture);
                default: return o.ToString();
            }
        }

        /// <summary>The first value as T; an unset value gives null, and is no value of a value type T (an error).</summary>
        public T Gib<T>()
        {
            if (Werte.Count > 0) return Wandle<T>(Werte[0]);
            if (default(T) != null) throw new Ausnahme("Der Wert ist nicht belegt, also kein " + typeof(T).Name);
            return default(T);
        }

        /// <summary>All values as a collection C of T: an ArrayList in order, or a Hashtable keyed by the values (with their position).</summary>
        public C Gib<T, C>() where C : new()
        {
            C c = new C();
            if (c is IDictionary d) for (int i = 0; i < Werte.Count; i++) d[Wandle<T>(Werte[i])] = i;
            else if (c is IList l) foreach (object o in Werte) l.Add(Wandle<T>(o));
            return c;
        }

        public T GibBei<T>(int position) { return Wandle<T>(Werte[position]); }

        /// <summary>The values' text; a list reads "Liste[a,b]" (ordered) or "Menge[a,b]".</summary>
        public string GibText() { return Liste ? (geordnet ? "Liste[" : "Menge[") + string.Join(",", Werte.Select(Text)) + "]" : string.Join(" ", Werte.Select(Text)); }
        public override string ToString() { return GibText(); }

        public eTyp GibTyp()
        {
            if (Werte.Count == 0) return eTyp.Unbelegt;
            return TypVon(Werte[0]);
        }

        /// <summary>The name of a value type; eTyp holds synonyms, so its own text is not unique.</summary>
        internal static string TypName(eTyp typ)
        {
            switch (typ)
            {
                case eTyp.ZEICHENKETTE: return "ZEICHENKETTE";
                case eTyp.Ganzzahl: return "Ganzzahl";
                case eTyp.Zahl: return "Zahl";
                case eTyp.Kommazahl: return "Kommazahl";
                case eTyp.Wahrheitswert: return "Wahrheitswert";
                case eTyp.DATUM: return "DATUM";
                case eTyp.Assoziation: return "Assoziation";
                case eTyp.GEOMETRIE: return "GEOMETRIE";
                default: return typ.ToString();
            }
        }

        internal static eTyp TypVon(object o)
        {
            switch (o)
            {
                case string _: return eTyp.ZEICHENKETTE;
                case int _: return eTyp.Ganzzahl;
                case long _: case ulong _: return eTyp.LangeGanzzahl;
                case double _: return eTyp.Zahl;
                case float _: return eTyp.Kommazahl;
                case bool _: return eTyp.Wahrheitswert;
                case Datum _: return eTyp.DATUM;
                case Fachobjekt _: return eTyp.Assoziation;
                case Koordinate _: return eTyp.KOORDINATE;
                case Geometrie _: return eTyp.GEOMETRIE;
                default: return eTyp.Unbekannt;
            }
        }
    }

    /// <summary>An object of a data set: its type, identifiers and the values of its properties.</summary>
    public partial class Fachobjekt : OklabiObjekt, IComparable
    {
        private static long naechsteNummer;
        private readonly Objektart objektart;
        internal Datenbestand Bestand;
        internal readonly Dictionary<string, AnyType> Werte = new Dictionary<string, AnyType>();
        private ulong identifizierer;
        private int internId;
        private int benutzerattribut;
        internal string Quellkennung;
        internal readonly List<Fremdobjekt> Fremde = new List<Fremdobjekt>();

        internal Fachobjekt(Objektart objektart, Datenbestand bestand)
        {
            this.objektart = objektart;
            Bestand = bestand;
            identifizierer = (ulong)System.Threading.Interlocked.Increment(ref naechsteNummer);
        }

        internal void SetzeIdentifizierer(ulong id)
        {
            identifizierer = id;
            long n;
            while ((n = naechsteNummer) < (long)id) System.Threading.Interlocked.CompareExchange(ref naechsteNummer, (long)id, n);
        }

        public Objektart GibObjektart() { return objektart; }
        public string GibObjektartname() { return objektart.GibName(); }
        public Version GibVersion() { return objektart.GibVersion(); }
        public Datenbestand GibDatenbestand() { return Bestand; }
        public ulong GibIdentifizierer() { return identifizierer; }
        public int GibInternId() { return internId; }
        public void SetzeInternId(int id) { internId = id; }
        public int GibBenutzerattribut() { return benutzerattribut; }
        public void SetzeBenutzerattribut(int wert) { benutzerattribut = wert; }
        public bool IstReferenz() { return false; }
        public bool IstGueltig() { return Bestand != null; }
        public bool HatTyp(Objektartfilter filter) { return filter == null || filter.Erlaubt(objektart); }
        public override string ToString() { return AnyType.Text(this); }

        public int CompareTo(Fachobjekt other) { return other == null ? 1 : identifizierer.CompareTo(other.identifizierer); }
        public int CompareTo(object other) { return CompareTo(other as Fachobjekt); }

        /// <summary>An entry of a key table (see Objektart.Schluesseleintraege) belongs to the model: it is only read.</summary>
        internal bool IstSchluesseleintrag { get { return objektart.Eintraege.Contains(this); } }

        private Eigenschaft Pruefe(string name)
        {
            if (IstSchluesseleintrag) throw new NurLesen("Der Eintrag " + this + " der Schlüsseltabelle darf nicht geändert werden");
            Eigenschaft e = objektart.Eigenschaft(name);
            if (e == null) throw new Ausnahme("Die Objektart " + objektart.GibName() + " hat keine Eigenschaft " + name);
            return e;
        }

        /// <summary>True when the type has a property of that name.</summary>
        public bool HatEigenschaft(string name) { return objektart.Eigenschaft(name) != null; }

        /// <summary>
        /// The value of a property (unset: an empty value). InternId is the object's key in its
        /// source (its identifier when it has none), Oklabinummer its identifier, Fachkennung
        /// (for a type without a property of that name) the value of its key property.
        /// </summary>
        public AnyType Gib(string name)
        {
            if (name == "InternId") return AnyType.Erzeuge((object)(Quellkennung ?? identifizierer.ToString()));
            if (name == "Oklabinummer") return AnyType.Erzeuge((int)identifizierer);
            Eigenschaft kennung = name == "Fachkennung" && !HatEigenschaft(name) ? objektart.Kennung() : null;
            if (kennung != null) name = kennung.GibName();
            return Werte.TryGetValue(name, out AnyType a) ? a : AnyType.Erzeuge((object)null);
        }

        /// <summary>Names of the properties that hold a value.</summary>
        public ArrayList GibEigenschaftsnamen() { return new ArrayList(Werte.Where(w => !w.Value.IstUnbelegt()).Select(w => w.Key).ToList()); }

        /// <summary>The values of the properties that hold one.</summary>
        public ArrayList GibEigenschaften(bool mitLeeren)
        {
            ArrayList liste = new ArrayList();
            foreach (Eigenschaft e in objektart.GibEigenschaften(true))
            {
                AnyType a = Gib(e.GibName());
                if (mitLeeren || !a.IstUnbelegt()) liste.Add(a);
            }
            return liste;
        }

        public void Setze(string name, AnyType wert)
        {
            Eigenschaft e = Pruefe(name);
            if (e.IstNurLesbar()) throw new NurLesen("Die Eigenschaft " + name + " darf nicht geändert werden");
            foreach (object alt in Gib(name).Werte) InversEntfernen(e, alt);
            Werte[name] = wert == null ? AnyType.Erzeuge((object)null) : wert.Kopie();
            Werte[name].Liste = e.IstMehrwertig();
            foreach (object neu in Werte[name].Werte) InversSetzen(e, neu);
        }

        public void FuegeHinzu(string name, AnyType wert)
        {
            Eigenschaft e = Pruefe(name);
            if (!Werte.TryGetValue(name, out AnyType a)) Werte[name] = a = AnyType.Erzeuge((string)null, e.IstGeordnet());
            a.Liste = e.IstMehrwertig();
            if (wert == null) return;
            foreach (object neu in wert.Werte)
            {
                if (neu is Fachobjekt && a.Werte.Contains(neu)) continue;
                a.Werte.Add(neu);
                InversSetzen(e, neu);
            }
        }

        public void Loesche(string name)
        {
            Eigenschaft e = Pruefe(name);
            foreach (object alt in Gib(name).Werte) InversEntfernen(e, alt);
            Werte.Remove(name);
        }

        public void Loesche(string name, AnyType wert)
        {
            Eigenschaft e = Pruefe(name);
            if (!Werte.TryGetValue(name, out AnyType a) || wert == null) return;
            foreach (object w in wert.Werte)
            {
                int i = a.Werte.FindIndex(x => Equals(x, w) || AnyType.Text(x) == AnyType.Text(w));
                if (i >= 0) { InversEntfernen(e, a.Werte[i]); a.Werte.RemoveAt(i); }
            }
        }

        /// <summary>Keeps the inverse side of a relation in step (attribute invers of the schema).</summary>
        private void InversSetzen(Eigenschaft e, object partner)
        {
            Fachobjekt p = partner as Fachobjekt;
            string inv = e.GibInverse();
            if (p == null || inv.Length == 0 || !p.HatEigenschaft(inv)) return;
            if (!p.Werte.TryGetValue(inv, out AnyType a)) p.Werte[inv] = a = AnyType.Erzeuge((object)null);
            if (!a.Werte.Contains(this)) a.Werte.Add(this);
        }

        private void InversEntfernen(Eigenschaft e, object partner)
        {
            Fachobjekt p = partner as Fachobjekt;
            string inv = e.GibInverse();
            if (p != null && inv.Length > 0 && p.Werte.TryGetValue(inv, out AnyType a)) a.Werte.Remove(this);
        }

        /// <summary>Gives the object a new OKSTRA_ID (a GUID) when its type has that property.</summary>
        public void SetzeOKSTRAID()
        {
            if (HatEigenschaft("OKSTRA_ID")) Setze("OKSTRA_ID", AnyType.Erzeuge(Guid.NewGuid().ToString()));
        }

        public void Verknuepfe(Fremdobjekt fremd)
        {
            if (!Fremde.Contains(fremd)) Fremde.Add(fremd);
            fremd.Verknuepfe(this);
        }

        /// <summary>Removes the object from its data set together with every relation to it.</summary>
        public override void Vernichte()
        {
            if (IstSchluesseleintrag) throw new NurLesen("Der Eintrag " + this + " der Schlüsseltabelle darf nicht gelöscht werden");
            if (Bestand != null)
            {
                foreach (Fachobjekt fo in Bestand.Objekte)
                    foreach (AnyType a in fo.Werte.Values) a.Werte.RemoveAll(w => ReferenceEquals(w, this));
                Bestand.Entferne(this);
            }
            foreach (KeyValuePair<string, AnyType> w in Werte.ToList())
            {
                Eigenschaft e = objektart.Eigenschaft(w.Key);
                if (e != null) foreach (object p in w.Value.Werte) InversEntfernen(e, p);
            }
        }
    }

    /// <summary>A data set of one version with its objects, profile and coordinate system.</summary>
    public partial class Datenbestand : OklabiObjekt, IComparable
    {
        private static readonly Dictionary<Version, Datenbestand> standard = new Dictionary<Version, Datenbestand>();
        private Version version;
        internal readonly List<Fachobjekt> Objekte = new List<Fachobjekt>();
        private Profil profil;
        internal Fachbedeutungsliste Fbl;
        internal eKoordRefSys KoordRefSys = eKoordRefSys.Unbekannt;
        internal eKoordRefSys Hoehensystem = eKoordRefSys.Unbekannt;
        internal readonly Dictionary<eMetadaten, ArrayList> Metadaten = new Dictionary<eMetadaten, ArrayList>();

        protected Datenbestand() { }

        public static Datenbestand Erzeuge(Version version)
        {
            if (version == null) throw new Ausnahme("Datenbestand ohne Version");
            return new Datenbestand { version = version };
        }

        /// <summary>The version's standard data set: it holds the entries of the key tables.</summary>
        public static Datenbestand GibStandardbestand(Version version)
        {
            lock (standard)
            {
                if (!standard.TryGetValue(version, out Datenbestand b))
                {
                    standard[version] = b = Erzeuge(version);
                    foreach (Objektart oa in version.Arten.Values)
                        foreach (Fachobjekt fo in oa.Schluesseleintraege())
                        {
                            fo.Bestand = b;
                            b.Objekte.Add(fo);
                        }
                }
                return b;
            }
        }

        public virtual Version GibVersion() { return version; }
        internal void SetzeVersion(Version v) { version = v; }
        public int CompareTo(object other) { return ReferenceEquals(this, other) ? 0 : GetHashCode().CompareTo(other == null ? 0 : other.GetHashCode()); }

        public Fachobjekt FuegeHinzu(Objektart oa)
        {
            if (oa == null) throw new Ausnahme("Objektart unbekannt");
            if (oa.GibVersion() != version) throw new Ausnahme("Objektart " + oa.GibName() + " gehört nicht zur Version " + version.GibText(true));
            Fachobjekt fo = new Fachobjekt(oa, this);
            Objekte.Add(fo);
            return fo;
        }

        internal void Entferne(Fachobjekt fo) { Objekte.Remove(fo); fo.Bestand = null; }

        /// <summary>Moves an object from its data set (or from none) into this one; key-table entries stay with the model.</summary>
        public void Verschiebe(Fachobjekt fo)
        {
            if (fo.Bestand == this || fo.IstSchluesseleintrag) return;
            if (fo.Bestand != null) fo.Bestand.Objekte.Remove(fo);
            fo.Bestand = this;
            Objekte.Add(fo);
        }

        /// <summary>The number of objects; the key-table entries of a standard data set belong to the model and are not counted.</summary>
        public int GibAnzahl() { return Objekte.Count(o => !o.IstSchluesseleintrag); }
        public int GibAnzahlObjekte(string objektart) { return Objekte.Count(o => o.GibObjektartname() == objektart); }

        /// <summary>Names of the object types that have objects here, sorted.</summary>
        public virtual ArrayList GibObjektarten()
        {
            return new ArrayList(Objekte.Select(o => o.GibObjektartname()).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToList());
        }

        public Enumerator GibEnumerator() { return new Enumerator(Objekte.ToList()); }
        public Enumerator GibEnumerator(Objektartfilter filter) { return new Enumerator(Objekte.Where(o => o.HatTyp(filter)).ToList()); }

        public Profil GibProfil() { return profil; }
        public void SetzeProfil(Profil p) { profil = p; }
        public void SetzeFbl(Fachbedeutungsliste fbl) { Fbl = fbl; }
        public eKoordRefSys GibKoordRefSys() { return KoordRefSys; }
        public eKoordRefSys GibHoehensystem() { return Hoehensystem; }
        public ArrayList GibMetadaten(eMetadaten art) { return Metadaten.TryGetValue(art, out ArrayList l) ? l : new ArrayList(); }

        /// <summary>Moves every object of the other data set into this one.</summary>
        public void Vereinige(Datenbestand anderer)
        {
            if (!anderer.version.IstGleich(version)) throw new Ausnahme("Vereinigung verschiedener Versionen: " + anderer.version.GibText(true));
            foreach (Fachobjekt fo in anderer.Objekte.ToList()) Verschiebe(fo);
        }

        /// <summary>Drops every object.</summary>
        public override void Vernichte()
        {
            foreach (Fachobjekt fo in Objekte) fo.Bestand = null;
            Objekte.Clear();
        }
    }
}
