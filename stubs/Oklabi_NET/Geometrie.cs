// Stand-in for the outside class library Oklabi_NET: geometries (held as WKT with their
// coordinate system) and coordinates (the transformer: Transformation.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Oklabi_NET
{
    /// <summary>A coordinate: position, optional height, coordinate and height system.</summary>
    public partial class Koordinate : OklabiObjekt
    {
        internal double x, y, z = double.NaN;
        internal eKoordRefSys krs, hs;

        public static Koordinate Erzeuge(double x, double y) { return new Koordinate { x = x, y = y }; }

        public static Koordinate Erzeuge(double x, double y, double z, eKoordRefSys krs)
        {
            return new Koordinate { x = x, y = y, z = z, krs = krs };
        }

        public static Koordinate Erzeuge(double x, double y, double z, eKoordRefSys krs, eKoordRefSys hs)
        {
            return new Koordinate { x = x, y = y, z = z, krs = krs, hs = hs };
        }

        public double X() { return x; }
        public double Y() { return y; }
        public double Z() { return z; }
        public eKoordRefSys GibKoordRefSys() { return krs; }
        public eKoordRefSys GibHoehensystem() { return hs; }

        public string GibText()
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            return x.ToString("R", ci) + " " + y.ToString("R", ci) + (double.IsNaN(z) ? "" : " " + z.ToString("R", ci));
        }

        public override string ToString() { return GibText(); }
    }

    /// <summary>A geometry of one type (point, line, polygon, ...) in one coordinate system.</summary>
    public partial class Geometrie : OklabiObjekt
    {
        internal eGeoTyp Typ;
        internal eKoordRefSys Krs;
        internal eKoordRefSys Hs;
        internal string Wkt;

        public static Geometrie Erzeuge(eGeoTyp typ, eKoordRefSys krs, string wkt)
        {
            Geometrie g = typ == eGeoTyp.PUNKT ? new GeoPunkt() : new Geometrie();
            g.Typ = typ;
            g.Krs = krs;
            g.Wkt = Normiere(typ, wkt);
            return g;
        }

        public static Geometrie Erzeuge(eGeoTyp typ, eKoordRefSys krs, string wkt, eLinientyp linientyp) { return Erzeuge(typ, krs, wkt); }

        public eGeoTyp GibGeometrietyp() { return Typ; }
        public eKoordRefSys GibKoordRefSys() { return Krs; }
        public eKoordRefSys GibHoehensystem() { return Hs; }
        public string GibWKT() { return Wkt; }
        public override string ToString() { return Wkt; }

        private static readonly Regex zahlen = new Regex(@"-?\d+(\.\d+)?([eE][-+]?\d+)?");

        /// <summary>The coordinate tuples of the WKT in their order (2 or 3 numbers each).</summary>
        internal List<double[]> Punkte()
        {
            List<double[]> liste = new List<double[]>();
            foreach (string tupel in Regex.Matches(Wkt, @"-?\d[^,()]*").Cast<Match>().Select(m => m.Value))
                liste.Add(zahlen.Matches(tupel).Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray());
            return liste;
        }

        public double GibLaenge()
        {
            List<double[]> p = Punkte();
            double l = 0;
            for (int i = 1; i < p.Count; i++) l += Math.Sqrt(Math.Pow(p[i][0] - p[i - 1][0], 2) + Math.Pow(p[i][1] - p[i - 1][1], 2));
            return l;
        }

        /// <summary>
        /// In this stub GibWKB throws NotImplementedException for every geometry, whereas the
        /// library returns the geometry as well-known binary.
        /// </summary>
        public string GibWKB() { throw new NotImplementedException("stand-in: GibWKB"); }
    }

    /// <summary>A point geometry.</summary>
    public partial class GeoPunkt : Geometrie
    {
        public static Geometrie Erzeuge(Koordinate k)
        {
            return new GeoPunkt { Typ = eGeoTyp.PUNKT, Krs = k.krs, Hs = k.hs, Wkt = "POINT (" + k.GibText() + ")" };
        }

        private double Wert(int i) { double[] p = Punkte()[0]; return i < p.Length ? p[i] : double.NaN; }
        public double X() { return Wert(0); }
        public double Y() { return Wert(1); }
        public double Z() { return Wert(2); }
    }
}
