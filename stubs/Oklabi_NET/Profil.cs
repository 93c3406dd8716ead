// Stand-in for the outside class library Oklabi_NET: profiles. A profile admits a subset of a
// version's object types and properties; the standard profile of a version admits everything.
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

        /// <summary>The profiles of the profile folder and of the files added with SetzeProfildatei.</summary>
        public static Enumerator GibProfile()
        {
            List<string> dateien = new List<string>();
            string ordner = Umgebung.GibEinstellung<string>(eEinstellung.Profilpfad);
            if (Directory.Exists(ordner)) dateien.AddRange(Directory.GetFiles(ordner, "*.xml").OrderBy(d => d, StringComparer.Ordinal));
            lock (profildateien) dateien.AddRange(profildateien.Where(d => !dateien.Contains(d)));
            List<Profil> profile = new List<Profil>();
            foreach (string d in dateien) profile.AddRange(Lies(d));
            return new Enumerator(profile);
        }

        private static IEnumerable<Profil> Lies(string datei) { throw new NotImplementedException("stand-in: Profildatei lesen"); }

        public string GibName() { return name; }
        public string GibDateiname() { return datei; }
        public Version GibVersion() { return version; }
        public bool IstStandardprofil() { return istStandard; }
        public override string ToString() { return name; }

        public bool IstZugelassen(Objektart oa) { return oa != null && oa.GibVersion() == version; }
        public bool IstZugelassen(Objektart oa, Eigenschaft e) { return IstZugelassen(oa) && e != null; }
        public bool IstZugelassen(Objektart oa, Enumerator e) { return IstZugelassen(oa, Von(e)); }
        public bool IstZugelassen<T>(T element) { return element is Objektart oa ? IstZugelassen(oa) : element is Eigenschaft e ? IstZugelassen(e.GibObjektart(), e) : IstZugelassen(((Fachobjekt)(object)element).GibObjektart()); }
        public bool IstZugelassen<T>(T element, Eigenschaft e) { return IstZugelassen<T>(element) && e != null; }
        public bool IstZugelassen<T>(T element, Enumerator e) { return IstZugelassen<T>(element, Von(e)); }

        public bool IstErweiterbar(Objektart oa) { return oa.IstErweiterbar(); }
        public bool ErlaubtNurFachkennung(Eigenschaft e) { return false; }
        public bool ErlaubtNurFachkennung(Enumerator e) { return ErlaubtNurFachkennung(Von(e)); }
        public bool ErlaubtNurFachobjekt(Eigenschaft e) { return false; }
        public bool ErlaubtNurFachobjekt(Enumerator e) { return ErlaubtNurFachobjekt(Von(e)); }

        /// <summary>The object types of the profile that objects can have (neither abstract nor data types).</summary>
        private List<Objektart> Objektarten() { return version.Arten.Values.Where(oa => IstZugelassen(oa) && oa.IstInstanzierbar()).ToList(); }

        public int GibAnzahlObjektarten() { return Objektarten().Count; }
        public int GibAnzahlEintraege(Objektart oa) { return oa.Schluesseleintraege().Count; }
        public Enumerator GibObjektarten() { return new Enumerator(Objektarten()); }

        /// <summary>The sub-properties of a data-type property (all properties of its target type).</summary>
        public Enumerator GibEigenschaften(Eigenschaft e)
        {
            Objektart ziel = e == null ? null : e.GibAssoziation();
            return new Enumerator(ziel == null ? new ArrayList() : ziel.GibEigenschaften(true));
        }

        public ArrayList GibKardinalitaet(Eigenschaft e) { return e.GibKardinalitaet(); }
        public ArrayList GibKardinalitaet(Enumerator e) { return GibKardinalitaet(Von(e)); }
        public ArrayList GibKardinalitaet(Objektart oa) { return new ArrayList { 0, -1 }; }
        public int GibLaenge(Eigenschaft e) { return e.GibLaenge(); }
        public int GibLaenge(Enumerator e) { return GibLaenge(Von(e)); }
        public int GibLaengeMin(Eigenschaft e) { return e.GibLaengeMin(); }
        public int GibLaengeMin(Enumerator e) { return GibLaengeMin(Von(e)); }
        public string GibMuster(Eigenschaft e) { return e.GibMuster(); }
        public string GibMuster(Enumerator e) { return GibMuster(Von(e)); }
        public ArrayList GibObergrenze(Eigenschaft e) { return e.GibObergrenze(); }
        public ArrayList GibObergrenze(Enumerator e) { return GibObergrenze(Von(e)); }
        public ArrayList GibUntergrenze(Eigenschaft e) { return e.GibUntergrenze(); }
        public ArrayList GibUntergrenze(Enumerator e) { return GibUntergrenze(Von(e)); }

        public AnyType GibKennungen(Objektart oa) { return oa.GibKennungen(); }
        public AnyType GibKennungen(Objektart oa, Eigenschaft e) { return oa.GibKennungen(); }
        public AnyType GibKennungen(Objektart oa, Enumerator e) { return oa.GibKennungen(); }
        public AnyType GibEintraege(Objektart oa, Eigenschaft e) { return e.GibTabellenwerte(); }
        public Fachobjekt GibEintrag<T>(Objektart oa, T kennung) { return oa.GibEintrag(kennung); }

        public ArrayList GibKoordRefSys() { return new ArrayList(); }
        public ArrayList GibFblVersionen() { return new ArrayList(); }
    }
}
