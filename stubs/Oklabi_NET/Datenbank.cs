// Stand-in for the outside class library Oklabi_NET: the database importer, which builds the
// objects of a data set from the values and links read from database rows, and the geometry
// members that the database plug-ins use (2-D form, straight-segment interpolation, WKT as PostGIS
// gives it back).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Oklabi_NET
{
    /// <summary>
    /// Builds objects of a data set from database rows: Uebernimm sets a value of the object that
    /// type and id name (creating it), Verknuepfe notes a link to another object by its type and id,
    /// Verflechte resolves the links once every row is read. Rows of key tables are not objects of
    /// the data set: a link to one resolves to the version's entry with the same key.
    /// </summary>
    public partial class DBImporteur : OklabiObjekt
    {
        private class Verweis
        {
            internal string Quelle, Eigenschaft, Ziel;
        }

        private Datenbestand bestand;
        private readonly Dictionary<string, Fachobjekt> objekte = new Dictionary<string, Fachobjekt>();
        private readonly List<Verweis> verweise = new List<Verweis>();

        public static DBImporteur Erzeuge(Datenbestand bestand)
        {
            if (bestand == null) throw new Ausnahme("DBImporteur ohne Datenbestand");
            return new DBImporteur { bestand = bestand };
        }

        private static string Schluessel(string objektart, AnyType id) { return objektart.ToLowerInvariant() + "|" + id.GibText(); }

        /// <summary>The object of that type and id; a new one (in the data set, or for a key table beside it) when anlegen is set.</summary>
        private Fachobjekt Objekt(string objektart, AnyType id, bool anlegen)
        {
            string k = Schluessel(objektart, id);
            if (objekte.TryGetValue(k, out Fachobjekt fo) || !anlegen) return fo;
            Objektart oa = Objektart.Gib(objektart, bestand.GibVersion());
            if (oa == null) throw new Ausnahme("Objektart " + objektart + " ist in der Version " + bestand.GibVersion().GibText(true) + " unbekannt");
            fo = oa.IstSchluesseltabelle() ? oa.GibInstanz() : bestand.FuegeHinzu(oa);
            fo.Quellkennung = id.GibText();
            objekte[k] = fo;
            return fo;
        }

        /// <summary>Sets (or with ergaenzen adds to) the value of a property of the object that type and id name.</summary>
        public void Uebernimm(string namensraum, AnyType id, string objektart, string eigenschaft, AnyType wert, bool ergaenzen, bool anlegen)
        {
            Fachobjekt fo = Objekt(objektart, id, anlegen);
            if (fo == null) throw new Ausnahme("Objekt " + id.GibText() + " der Objektart " + objektart + " fehlt");
            if (ergaenzen) fo.FuegeHinzu(eigenschaft, wert); else fo.Setze(eigenschaft, wert);
        }

        /// <summary>Notes the link of a property of one object to another object; Verflechte makes it.</summary>
        public void Verknuepfe(string namensraum, AnyType id, string objektart, string eigenschaft, string zielNamensraum, AnyType zielId, string zielart, bool anlegen)
        {
            Objekt(objektart, id, anlegen);
            verweise.Add(new Verweis { Quelle = Schluessel(objektart, id), Eigenschaft = eigenschaft, Ziel = Schluessel(zielart, zielId) });
        }

        /// <summary>Makes the noted links; a link whose object is missing is reported and left out.</summary>
        public void Verflechte()
        {
            foreach (Verweis v in verweise)
            {
                objekte.TryGetValue(v.Quelle, out Fachobjekt quelle);
                objekte.TryGetValue(v.Ziel, out Fachobjekt ziel);
                if (ziel != null && ziel.Bestand == null) ziel = Eintrag(ziel);
                if (quelle == null || ziel == null)
                {
                    Umgebung.Melde(-1, "Verknüpfung " + v.Quelle + " " + v.Eigenschaft + " -> " + v.Ziel + ": Objekt fehlt", eMeldTyp.WARNUNG);
                    continue;
                }
                quelle.FuegeHinzu(v.Eigenschaft, AnyType.Erzeuge(ziel));
            }
            verweise.Clear();
        }

        /// <summary>The version's key-table entry with the key of a key-table row.</summary>
        private static Fachobjekt Eintrag(Fachobjekt zeile)
        {
            Eigenschaft k = zeile.GibObjektart().Kennung();
            return k == null ? null : zeile.GibObjektart().GibEintrag(zeile.Gib(k.GibName()).Gib<object>());
        }

        public override void Vernichte()
        {
            objekte.Clear();
            verweise.Clear();
        }
    }

    public partial class Geometrie
    {
        private static readonly Dictionary<eGeoTyp, string> einfach = new Dictionary<eGeoTyp, string>
        {
            { eGeoTyp.PUNKT, "POINT" }, { eGeoTyp.LINIE, "LINESTRING" }, { eGeoTyp.POLYGON, "POLYGON" }, { eGeoTyp.FLAECHE, "POLYGON" }
        };

        /// <summary>
        /// WKT in one spelling: the type word, one space, the coordinates separated by ", ". A MULTI
        /// geometry with one member, as PostGIS gives back a single one, becomes that member when a
        /// point, line or polygon is asked for: MULTIPOINT((1 2)) of a point is POINT (1 2).
        /// </summary>
        internal static string Normiere(eGeoTyp typ, string wkt)
        {
            wkt = wkt.Trim();
            int klammer = wkt.IndexOf('(');
            if (klammer < 0) return wkt;
            string wort = Regex.Replace(wkt.Substring(0, klammer).Trim().ToUpperInvariant(), @"\s+", " ");
            string rumpf = Regex.Replace(Regex.Replace(wkt.Substring(klammer), @"\s+", " "), @"\s*([(),])\s*", "$1").Replace(",", ", ");
            if (einfach.TryGetValue(typ, out string art) && wort == "MULTI" + art)
            {
                List<string> teile = Teile(rumpf);
                if (teile.Count == 1)
                {
                    wort = art;
                    rumpf = teile[0].StartsWith("(") ? teile[0] : "(" + teile[0] + ")";
                }
            }
            return wort + " " + rumpf;
        }

        /// <summary>The members of the outer parentheses, split at the commas of the first level.</summary>
        private static List<string> Teile(string rumpf)
        {
            List<string> teile = new List<string>();
            int tiefe = 0, anfang = 1;
            for (int i = 0; i < rumpf.Length; i++)
            {
                char c = rumpf[i];
                if (c == '(') tiefe++;
                else if (c == ')') tiefe--;
                if ((c == ',' && tiefe == 1) || (c == ')' && tiefe == 0))
                {
                    teile.Add(rumpf.Substring(anfang, i - anfang).Trim());
                    anfang = i + 1;
                }
            }
            return teile;
        }

        /// <summary>The same geometry with only the first two numbers of each coordinate.</summary>
        public Geometrie Wandle2D()
        {
            string wort = Wkt.IndexOf('(') < 0 ? Wkt : Wkt.Substring(0, Wkt.IndexOf('('));
            string rumpf = Wkt.Substring(wort.Length);
            wort = Regex.Replace(wort, @"\s+(Z|M|ZM)\s*$", "", RegexOptions.IgnoreCase).TrimEnd();
            rumpf = Regex.Replace(rumpf, @"(-?[\d.eE+-]+)\s+(-?[\d.eE+-]+)(\s+-?[\d.eE+-]+)+", "$1 $2");
            return Mit(Krs, Hs, wort + (wort.Length > 0 ? " " : "") + rumpf);
        }

        /// <summary>
        /// The line as straight segments within the given deviation; the geometries held here consist of
        /// straight segments only, so that is the geometry itself.
        /// </summary>
        public Geometrie Interpoliere(double abweichung)
        {
            return Mit(Krs, Hs);
        }
    }
}
