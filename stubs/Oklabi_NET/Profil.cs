// Stand-in for the outside class library Oklabi_NET: profiles. A profile admits a subset of a
// version's object types and properties and restricts them (cardinality, length, pattern, bounds,
// reference kind, key values, coordinate systems, subject-code versions); the standard profile of
// a version admits everything. Profile files are read in ProfilDatei.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Oklabi_NET
{
    public partial class Profil : OklabiObjekt
    {
        private static readonly Dictionary<Version, Profil> standard = new Dictionary<Version, Profil>();
        private static readonly List<string> profildateien = new List<string>();
        /// <summary>The files already reported as no profile files: reported once.</summary>
        private static readonly HashSet<string> gemeldet = new HashSet<string>();
        private string name;
        private string datei = "";
        private Version version;
        private bool istStandard;

        private static Eigenschaft Von(Enumerator e) { return e.Current as Eigenschaft; }

        public static Profil GibStandardprofil(Version v)
        {
            lock (standard)
            {
                if (!standard.TryGetValue(v, out Profil p))
                    standard[v] = p = new Profil { name = "Standardprofil " + v.GibText(true), version = v, istStandard = true };
                return p;
            }
        }

        /// <summary>Adds a profile file to those that GibProfile reads.</summary>
        public static void SetzeProfildatei(string datei)
        {
            lock (profildateien) if (!profildateien.Contains(datei)) profildateien.Add(datei);
        }

        /// <summary>
        /// The profiles of the profile folder and of the files added with SetzeProfildatei (a file in
        /// both read once), read anew. A file that cannot be read as a profile file is skipped and
        /// reported as an error the first time.
        /// </summary>
        public static Enumerator GibProfile()
        {
            List<string> dateien = new List<string>();
            string ordner = Umgebung.GibEinstellung<string>(eEinstellung.Profilpfad);
            if (Directory.Exists(ordner)) dateien.AddRange(Directory.GetFiles(ordner, "*.xml").OrderBy(d => d, StringComparer.Ordinal));
            lock (profildateien) dateien.AddRange(profildateien.Where(d => !dateien.Any(v => Path.GetFullPath(v) == Path.GetFullPath(d)) && File.Exists(d)));
            List<Profil> profile = new List<Profil>();
            foreach (string d in dateien)
            {
                try { profile.AddRange(Lies(d)); }
                catch (ProfilFehler f)
                {
                    lock (gemeldet) if (!gemeldet.Add(Path.GetFullPath(d))) continue;
                    Umgebung.Melde(-1, "Es gab Fehler beim Lesen des Profils: " + f.GibMeldungstext(), eMeldTyp.Fehler, eProtokollTyp.LADE_FEHLER);
                }
            }
            return new Enumerator(profile);
        }

        public string GibName() { return name; }
        public string GibDateiname() { return datei; }
        public Version GibVersion() { return version; }
        public bool IstStandardprofil() { return istStandard; }
        public override string ToString() { return name; }

        /// <summary>
        /// An object type of the profile's version is admitted by the standard profile; by a file
        /// profile when its schema is listed and the type is not excluded. A type that is not
        /// itself listable (abstract, data type) is admitted with one of its sub-types.
        /// </summary>
        public bool IstZugelassen(Objektart oa)
        {
            if (oa == null || oa.GibVersion() != version) return false;
            if (istStandard) return true;
            if ((!oa.IstInstanzierbar() || oa.IstFachdatentyp()) && oa.Unterarten.Count > 0) return oa.Unterarten.Any(IstZugelassen);
            return pakete.Contains(oa.GibSchemaname()) && !(arten.TryGetValue(oa.GibName(), out Artregel r) && r.Weg);
        }

        /// <summary>A property is admitted when its type is, its maximum is not 0 and a relation's target type is admitted.</summary>
        public bool IstZugelassen(Objektart oa, Eigenschaft e)
        {
            if (!IstZugelassen(oa) || e == null || (int)GibKardinalitaet(e)[1] == 0) return false;
            Objektart ziel = e.GibTyp() == eTyp.Assoziation ? e.GibAssoziation() : null;
            return ziel == null || IstZugelassen(ziel) || ziel.Unterarten.Any(IstZugelassen);
        }

        public bool IstZugelassen(Objektart oa, Enumerator e) { return IstZugelassen(oa, Von(e)); }

        public bool IstZugelassen<T>(T element)
        {
            if (element is Objektart oa) return IstZugelassen(oa);
            if (element is Eigenschaft e) return IstZugelassen(e.GibObjektart(), e);
            Fachobjekt fo = (Fachobjekt)(object)element;
            return IstZugelassen(fo.GibObjektart()) && (!fo.GibObjektart().IstSchluesseltabelle() || Werte.Zugelassen(Tabelle(fo.GibObjektart()), Kennung(fo)));
        }

        /// <summary>
        /// What the profile says for the property alone: an object type as its partner, a key-table
        /// entry as its value (whether the type or entry is admitted at all is asked separately).
        /// </summary>
        public bool IstZugelassen<T>(T element, Eigenschaft e)
        {
            if (e == null) return IstZugelassen<T>(element);
            Eigregel r = Regel(e);
            if (element is Objektart oa) return oa.GibVersion() == version && (r == null || !r.WegArten.Contains(oa.GibName()));
            Fachobjekt fo = (Fachobjekt)(object)element;
            return fo.GibVersion() == version && (r == null || !r.WegZiel && Werte.Zugelassen(r.Werte, Kennung(fo)));
        }

        public bool IstZugelassen<T>(T element, Enumerator e) { return IstZugelassen<T>(element, Von(e)); }

        public bool IstErweiterbar(Objektart oa) { return oa.IstErweiterbar(); }
        public bool ErlaubtNurFachkennung(Eigenschaft e) { Eigregel r = Regel(e); return r != null && r.Fachid == Verweistyp.NurKennungen; }
        public bool ErlaubtNurFachkennung(Enumerator e) { return ErlaubtNurFachkennung(Von(e)); }
        public bool ErlaubtNurFachobjekt(Eigenschaft e) { Eigregel r = Regel(e); return r != null && r.Fachid == Verweistyp.NurInstanzen; }
        public bool ErlaubtNurFachobjekt(Enumerator e) { return ErlaubtNurFachobjekt(Von(e)); }

        /// <summary>The object types of the profile that objects can have (neither abstract nor data types).</summary>
        private List<Objektart> Objektarten() { return version.Arten.Values.Where(oa => IstZugelassen(oa) && oa.IstInstanzierbar()).ToList(); }

        public int GibAnzahlObjektarten() { return Objektarten().Count; }
        public int GibAnzahlEintraege(Objektart oa) { return GibKennungen(oa).Werte.Count; }
        public Enumerator GibObjektarten() { return new Enumerator(Objektarten()); }

        /// <summary>The sub-properties of a data-type property (all properties of its target type).</summary>
        public Enumerator GibEigenschaften(Eigenschaft e)
        {
            Objektart ziel = e == null ? null : e.GibAssoziation();
            return new Enumerator(ziel == null ? new ArrayList() : ziel.GibEigenschaften(true));
        }

        public ArrayList GibKardinalitaet(Eigenschaft e)
        {
            ArrayList k = e.GibKardinalitaet();
            Eigregel r = Regel(e);
            return r == null ? k : new ArrayList { r.Min ?? (int)k[0], r.Max ?? (int)k[1] };
        }
        public ArrayList GibKardinalitaet(Enumerator e) { return GibKardinalitaet(Von(e)); }

        public ArrayList GibKardinalitaet(Objektart oa)
        {
            Artregel r = null;
            if (!istStandard) arten.TryGetValue(oa.GibName(), out r);
            return new ArrayList { r == null ? 0 : r.Min, r == null ? int.MaxValue : r.Max };
        }

        public int GibLaenge(Eigenschaft e) { Eigregel r = Regel(e); return (r == null ? null : r.MaxLang ?? r.Dezimal) ?? e.GibLaenge(); }
        public int GibLaenge(Enumerator e) { return GibLaenge(Von(e)); }
        public int GibLaengeMin(Eigenschaft e) { Eigregel r = Regel(e); return (r == null ? null : r.MinLang) ?? e.GibLaengeMin(); }
        public int GibLaengeMin(Enumerator e) { return GibLaengeMin(Von(e)); }
        public string GibMuster(Eigenschaft e) { Eigregel r = Regel(e); return (r == null ? null : r.Muster) ?? e.GibMuster(); }
        public string GibMuster(Enumerator e) { return GibMuster(Von(e)); }

        /// <summary>A bound as the pair [value, excluded]: a new list, so that callers may change it.</summary>
        public ArrayList GibObergrenze(Eigenschaft e) { Eigregel r = Regel(e); return r != null && r.Ober != null ? new ArrayList(r.Ober) : e.GibObergrenze(); }
        public ArrayList GibObergrenze(Enumerator e) { return GibObergrenze(Von(e)); }
        public ArrayList GibUntergrenze(Eigenschaft e) { Eigregel r = Regel(e); return r != null && r.Unter != null ? new ArrayList(r.Unter) : e.GibUntergrenze(); }
        public ArrayList GibUntergrenze(Enumerator e) { return GibUntergrenze(Von(e)); }

        /// <summary>The keys of a key table that the profile admits (with those it adds), also as values of a property.</summary>
        public AnyType GibKennungen(Objektart oa) { return GibKennungen(oa, (Eigenschaft)null); }

        public AnyType GibKennungen(Objektart oa, Eigenschaft e)
        {
            AnyType liste = AnyType.Erzeuge(null);
            Werte tabelle = Tabelle(oa);
            Eigregel r = e == null ? null : Regel(e);
            IEnumerable<object> alle = oa.GibKennungen().Werte.Concat(tabelle == null ? new object[0] : tabelle.Neu.Keys.Cast<object>());
            foreach (object k in alle)
            {
                string text = AnyType.Text(k);
                if (Werte.Zugelassen(tabelle, text) && (r == null || !r.WegZiel && Werte.Zugelassen(r.Werte, text))) liste.Werte.Add(k);
            }
            return liste;
        }

        public AnyType GibKennungen(Objektart oa, Enumerator e) { return GibKennungen(oa, Von(e)); }

        /// <summary>The values of a property of the key-table entries that the profile admits, in the order of GibKennungen.</summary>
        public AnyType GibEintraege(Objektart oa, Eigenschaft e)
        {
            AnyType liste = AnyType.Erzeuge(null);
            foreach (object k in GibKennungen(oa).Werte) liste.Werte.Add(GibEintrag(oa, k).Gib(e.GibName()).GibText());
            return liste;
        }

        /// <summary>The entry of a key table by its key: one of the model's or one the profile adds.</summary>
        public Fachobjekt GibEintrag<T>(Objektart oa, T kennung)
        {
            Werte tabelle = Tabelle(oa);
            return oa.GibEintrag(kennung) ?? (tabelle != null && tabelle.Neu.TryGetValue(Convert.ToString(kennung, System.Globalization.CultureInfo.InvariantCulture), out Fachobjekt fo) ? fo : null);
        }

        /// <summary>The coordinate systems of the profile: a new list, so that callers may change it.</summary>
        public ArrayList GibKoordRefSys() { return new ArrayList(koordRefSys); }
        public ArrayList GibFblVersionen() { return new ArrayList(fblVersionen); }

        private static string Kennung(Fachobjekt fo) { return fo.Gib("Fachkennung").GibText(); }
        private Eigregel Regel(Eigenschaft e) { return e != null && !istStandard && eigenschaften.TryGetValue(e, out Eigregel r) ? r : null; }
        private Werte Tabelle(Objektart oa) { return !istStandard && tabellen.TryGetValue(oa.GibName(), out Werte w) ? w : null; }
    }
}
