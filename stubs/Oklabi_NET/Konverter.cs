// Stand-in for the outside class library Oklabi_NET: the input and output converters of data
// sets. Each converter keeps the options that the callers set; the formats follow in their own
// files.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Oklabi_NET
{
    /// <summary>Reads a data set from a source.</summary>
    public abstract partial class EingabeKonverter : OklabiObjekt
    {
        protected bool Profilerkennung;

        public abstract Version GibVersion();
        public virtual FblVersion GibFblVersion() { return null; }
        public void SetzeProfilerkennung(bool ein) { Profilerkennung = ein; }

        /// <summary>Loads the objects of the types the filter lets pass (all without filter).</summary>
        public abstract Datenbestand Lade(Datenbestand ziel, Objektartfilter filter);

        /// <summary>Object-type names of the source with their counts, without loading it into a data set.</summary>
        protected abstract IDictionary<string, int> Zaehle();

        public IEnumerable GibObjektarten() { return new ArrayList(new List<string>(Zaehle().Keys)); }
        public int GibAnzahlObjekte(string objektart) { return Zaehle().TryGetValue(objektart, out int n) ? n : 0; }
    }

    /// <summary>Writes a data set to a destination.</summary>
    public abstract partial class AusgabeKonverter : OklabiObjekt
    {
        protected bool Komprimiert, Profilerkennung;
        protected int Dimension = 2;
        protected FblVersion Fbl;
        protected eSort Sortierung = eSort.NachSA2012;
        protected readonly Dictionary<eMetadaten, string> Metadaten = new Dictionary<eMetadaten, string>();

        public void Komprimiere(bool ein) { Komprimiert = ein; }
        public void SetzeDimension(int dimension) { Dimension = dimension; }
        public void SetzeFblVersion(FblVersion fbl) { Fbl = fbl; }
        public void SetzeMetadaten(eMetadaten art, string wert) { Metadaten[art] = wert; }
        public void SetzeProfilerkennung(bool ein) { Profilerkennung = ein; }
        public void SetzeSortierung(eSort sortierung) { Sortierung = sortierung; }

        internal DateiAusgabe Konkordanz;
        internal string Trenner = ";", Quote = "\"";

        /// <summary>
        /// A concordance file that lists for each written object its type, its key in the file and
        /// its identifier, with the given field separator, quote and comment character.
        /// </summary>
        public void SetzeKonkordanz(DateiAusgabe datei, string trenner, string quote, string kommentar)
        {
            Konkordanz = datei;
            Trenner = trenner;
            Quote = quote;
            datei.SchreibeZeile(kommentar + "Objektart" + trenner + "Kennung" + trenner + "Identifizierer");
        }

        public abstract void Entlade(Datenbestand bestand);

        /// <summary>The profile name for the head of the output, and the subject-code list version in fbl.</summary>
        internal string Kopfwert(Datenbestand b, Profil p, out string fbl)
        {
            fbl = Fbl != null ? Fbl.ToString() : b.Fbl != null ? b.Fbl.GibFblVersion().ToString() : "";
            return p != null ? p.GibName() : "";
        }

        /// <summary>Writes a line per written object into the concordance file, if one is set.</summary>
        internal void SchreibeKonkordanz(List<Fachobjekt> objekte, Dictionary<Fachobjekt, string> ids)
        {
            if (Konkordanz != null)
                foreach (Fachobjekt fo in objekte)
                    Konkordanz.SchreibeZeile(fo.GibObjektartname() + Trenner + Quote + ids[fo] + Quote + Trenner + fo.GibIdentifizierer());
        }
    }
}
