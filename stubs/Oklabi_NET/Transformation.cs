// Stand-in for the outside class library Oklabi_NET: the coordinate transformer and the coordinate
// and height systems of geometries and data sets. The transformations are ProjNET's; the systems
// are defined by WKT from their published (EPSG) parameters, DHDN and Pulkovo 1942(83) with their
// published 7-parameter Helmert shifts (position vector) to WGS84; ETRS89 and WGS84 take none (the
// null transformation). Where ProjNET computes only approximately, its results are corrected.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Oklabi_NET
{
    /// <summary>Transforms coordinates between the coordinate systems it supports.</summary>
    public partial class Transformierer : OklabiObjekt
    {
        private const string Etrs89 = "DATUM[\"European_Terrestrial_Reference_System_1989\",SPHEROID[\"GRS 1980\",6378137,298.257222101],TOWGS84[0,0,0,0,0,0,0]]";
        private const string Wgs84 = "DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563],TOWGS84[0,0,0,0,0,0,0]]";
        private const string Dhdn = "DATUM[\"Deutsches_Hauptdreiecksnetz\",SPHEROID[\"Bessel 1841\",6377397.155,299.1528128],TOWGS84[598.1,73.7,418.2,0.202,0.045,-2.455,6.7]]";
        private const string Pulkovo = "DATUM[\"Pulkovo_1942_83\",SPHEROID[\"Krassowsky 1940\",6378245,298.3],TOWGS84[24,-123,-94,0.02,-0.25,-0.13,1.1]]";

        private static string Geo(string name, string datum)
        {
            return "GEOGCS[\"" + name + "\"," + datum + ",PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
        }

        private static string Tm(string name, string datum, string meridian, string faktor, string rechtswert)
        {
            return "PROJCS[\"" + name + "\"," + Geo(name, datum) + ",PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],"
                + "PARAMETER[\"central_meridian\"," + meridian + "],PARAMETER[\"scale_factor\"," + faktor + "],PARAMETER[\"false_easting\","
                + rechtswert + "],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]";
        }

        /// <summary>The supported systems; ETRS89 geographic is the hub of every transformation.</summary>
        private static readonly Dictionary<eKoordRefSys, string> systeme = new Dictionary<eKoordRefSys, string>
        {
            { eKoordRefSys.WGS84_LATLON, Geo("WGS 84", Wgs84) },
            { eKoordRefSys.WGS84_LATLONH, Geo("WGS 84", Wgs84) },
            { eKoordRefSys.ETRS89_LATLON, Geo("ETRS89", Etrs89) },
            { eKoordRefSys.ETRS89_LATLONH, Geo("ETRS89", Etrs89) },
            { eKoordRefSys.ETRS89_UTM32, Tm("ETRS89 / UTM zone 32N", Etrs89, "9", "0.9996", "500000") },
            { eKoordRefSys.ETRS89_UTM33, Tm("ETRS89 / UTM zone 33N", Etrs89, "15", "0.9996", "500000") },
            { eKoordRefSys.DHDN_GK2, Tm("DHDN / 3-degree Gauss-Kruger zone 2", Dhdn, "6", "1", "2500000") },
            { eKoordRefSys.DHDN_GK3, Tm("DHDN / 3-degree Gauss-Kruger zone 3", Dhdn, "9", "1", "3500000") },
            { eKoordRefSys.DHDN_GK4, Tm("DHDN / 3-degree Gauss-Kruger zone 4", Dhdn, "12", "1", "4500000") },
            { eKoordRefSys.DHDN_GK5, Tm("DHDN / 3-degree Gauss-Kruger zone 5", Dhdn, "15", "1", "5500000") },
            { eKoordRefSys.GK3, Tm("Pulkovo 1942(83) / 3-degree Gauss-Kruger zone 3", Pulkovo, "9", "1", "3500000") },
            { eKoordRefSys.GK4, Tm("Pulkovo 1942(83) / 3-degree Gauss-Kruger zone 4", Pulkovo, "12", "1", "4500000") },
            { eKoordRefSys.GK5, Tm("Pulkovo 1942(83) / 3-degree Gauss-Kruger zone 5", Pulkovo, "15", "1", "5500000") },
            { eKoordRefSys.GK2_6, Tm("Pulkovo 1942(83) / Gauss-Kruger zone 2", Pulkovo, "9", "1", "2500000") },
            { eKoordRefSys.GK3_6, Tm("Pulkovo 1942(83) / Gauss-Kruger zone 3", Pulkovo, "15", "1", "3500000") },
        };

        private const eKoordRefSys Nabe = eKoordRefSys.ETRS89_LATLON;
        private static readonly Dictionary<eKoordRefSys, CoordinateSystem> cs = new Dictionary<eKoordRefSys, CoordinateSystem>();
        private static readonly Dictionary<Tuple<CoordinateSystem, CoordinateSystem>, MathTransform> trafos = new Dictionary<Tuple<CoordinateSystem, CoordinateSystem>, MathTransform>();

        public bool IstUnterstuetzt(eKoordRefSys krs) { return systeme.ContainsKey(krs); }

        internal static bool IstGeographisch(eKoordRefSys krs)
        {
            return krs == eKoordRefSys.WGS84_LATLON || krs == eKoordRefSys.WGS84_LATLONH || krs == eKoordRefSys.ETRS89_LATLON || krs == eKoordRefSys.ETRS89_LATLONH;
        }

        /// <summary>ProjNET's transformation; null when there is nothing to do (geocentric systems without a shift).</summary>
        private static MathTransform Trafo(CoordinateSystem von, CoordinateSystem nach)
        {
            lock (trafos)
            {
                Tuple<CoordinateSystem, CoordinateSystem> k = Tuple.Create(von, nach);
                if (!trafos.TryGetValue(k, out MathTransform t))
                    trafos[k] = t = new CoordinateTransformationFactory().CreateFromCoordinateSystems(von, nach)?.MathTransform;
                return t;
            }
        }

        private static CoordinateSystem System(eKoordRefSys krs)
        {
            lock (cs)
            {
                if (!systeme.TryGetValue(krs, out string wkt))
                    throw new Ausnahme("Das Koordinatensystem " + Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)krs) + " wird nicht unterstützt");
                if (!cs.TryGetValue(krs, out CoordinateSystem c)) cs[krs] = c = new CoordinateSystemFactory().CreateFromWkt(wkt);
                return c;
            }
        }

        private static GeographicCoordinateSystem Geographisch(eKoordRefSys krs)
        {
            CoordinateSystem c = System(krs);
            return c as GeographicCoordinateSystem ?? ((ProjectedCoordinateSystem)c).GeographicCoordinateSystem;
        }

        private static readonly Dictionary<GeographicCoordinateSystem, GeocentricCoordinateSystem> geozentrisch = new Dictionary<GeographicCoordinateSystem, GeocentricCoordinateSystem>();

        private static GeocentricCoordinateSystem Geozentrisch(GeographicCoordinateSystem g)
        {
            lock (geozentrisch)
            {
                if (!geozentrisch.TryGetValue(g, out GeocentricCoordinateSystem z))
                    geozentrisch[g] = z = new CoordinateSystemFactory().CreateGeocentricCoordinateSystem(g.Name + " geozentrisch", g.HorizontalDatum, LinearUnit.Metre, g.PrimeMeridian);
                return z;
            }
        }

        /// <summary>
        /// Finds the point that the function f maps onto the target, starting from what the
        /// approximate inverse naeherung gives and correcting with it until f meets the target.
        /// </summary>
        private static double[] Loese(Func<double[], double[]> f, Func<double[], double[]> naeherung, double[] ziel, double genauigkeit)
        {
            double[] q = (double[])ziel.Clone();
            double[] z = naeherung(q);
            for (int i = 0; i < 8; i++)
            {
                double[] r = f(z);
                if (Enumerable.Range(0, ziel.Length).All(j => Math.Abs(ziel[j] - r[j]) < genauigkeit)) break;
                for (int j = 0; j < ziel.Length; j++) q[j] += ziel[j] - r[j];
                z = naeherung(q);
            }
            return z;
        }

        private static double[] Drei(MathTransform t, double[] p)
        {
            if (t == null) return p;
            double x = p[0], y = p[1], z = p[2];
            t.Transform(ref x, ref y, ref z);
            return new[] { x, y, z };
        }

        /// <summary>
        /// A position in ETRS89 geographic (longitude, latitude): ProjNET's inverse projection, then
        /// for another datum its geocentric coordinates with the Helmert shift as published. ProjNET
        /// turns geocentric coordinates back into geographic ones only to some millimetres, so that
        /// step is corrected with the exact way there.
        /// </summary>
        private static double[] ZurNabe(double[] p, eKoordRefSys von)
        {
            GeographicCoordinateSystem geo = Geographisch(von), nabe = Geographisch(Nabe);
            double[] g = System(von) == geo ? p : Trafo(System(von), geo).Transform(p);
            if (geo.HorizontalDatum.EqualParams(nabe.HorizontalDatum)) return new[] { g[0], g[1] };
            double[] c = Drei(Trafo(Geozentrisch(geo), Geozentrisch(nabe)), Drei(Trafo(geo, Geozentrisch(geo)), new[] { g[0], g[1], 0 }));
            double[] n = Loese(x => Drei(Trafo(nabe, Geozentrisch(nabe)), x), x => Drei(Trafo(Geozentrisch(nabe), nabe), x), c, 1e-6);
            return new[] { n[0], n[1] };
        }

        /// <summary>
        /// A position (easting/northing or longitude/latitude) in another system, by way of ETRS89
        /// geographic. The way out of the hub is the exact inverse of the way into it: ProjNET's
        /// transformation, which inverts the Helmert shift only approximately (cm), is corrected
        /// until the way into the hub meets the position.
        /// </summary>
        internal static double[] Rechne(double x, double y, eKoordRefSys von, eKoordRefSys nach)
        {
            if (von == nach) return new[] { x, y };
            double[] g = ZurNabe(new[] { x, y }, von);
            if (nach == Nabe) return g;
            return Loese(z => ZurNabe(z, nach), z => Trafo(System(Nabe), System(nach)).Transform(z), g, 1e-11);
        }
    }

    /// <summary>A transformer for single coordinates; the coordinate is changed in place.</summary>
    public partial class ProjTransformierer : Transformierer
    {
        /// <summary>There are no grid files here: with mitGitter too the published Helmert shift is used.</summary>
        public void Transformiere(Koordinate k, eKoordRefSys ziel, bool mitGitter)
        {
            double[] p = Rechne(k.x, k.y, k.krs, ziel);
            k.x = p[0];
            k.y = p[1];
            k.krs = ziel;
        }
    }

    public partial class Geometrie
    {
        private static readonly Regex tupel = new Regex(@"-?\d[^,()]*");

        /// <summary>A copy with other coordinate and height systems and, if given, another WKT.</summary>
        internal Geometrie Mit(eKoordRefSys krs, eKoordRefSys hs, string wkt = null)
        {
            Geometrie g = (Geometrie)MemberwiseClone();
            g.Krs = krs;
            g.Hs = hs;
            if (wkt != null) g.Wkt = wkt;
            return g;
        }

        /// <summary>
        /// The geometry in another coordinate system (heights stay as they are); one without a
        /// system is only given the target system.
        /// </summary>
        public Geometrie Transformiere(eKoordRefSys ziel)
        {
            if (Krs == eKoordRefSys.Unbekannt || Krs == ziel) return Mit(ziel, Hs);
            string format = Transformierer.IstGeographisch(ziel) ? "0.#########" : "0.####";
            return Mit(ziel, Hs, tupel.Replace(Wkt, m =>
            {
                string[] z = m.Value.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double[] p = Transformierer.Rechne(double.Parse(z[0], CultureInfo.InvariantCulture), double.Parse(z[1], CultureInfo.InvariantCulture), Krs, ziel);
                return string.Join(" ", new[] { p[0].ToString(format, CultureInfo.InvariantCulture), p[1].ToString(format, CultureInfo.InvariantCulture) }.Concat(z.Skip(2)))
                    + (char.IsWhiteSpace(m.Value[m.Value.Length - 1]) ? " " : "");
            }));
        }
    }

    public partial class Datenbestand
    {
        /// <summary>Replaces each geometry of the objects by what the function makes of it; gives the number replaced.</summary>
        private int Ersetze(Func<Geometrie, Geometrie> f)
        {
            int n = 0, i = 0;
            foreach (Fachobjekt fo in Objekte.ToList())
            {
                Austausch.PruefeAbbruch();
                Austausch.MeldeFortschritt(++i, Objekte.Count);
                foreach (AnyType a in fo.Werte.Values)
                    for (int j = 0; j < a.Werte.Count; j++)
                        if (a.Werte[j] is Geometrie g)
                        {
                            Geometrie neu = f(g);
                            if (neu != g) { a.Werte[j] = neu; n++; }
                        }
            }
            return n;
        }

        private void Melde(string text) { Umgebung.Melde(-1, text + " (" + Objekte.Count + " Objekte)", eMeldTyp.Protokoll); }

        /// <summary>Gives the geometries without a coordinate system this one; Unbekannt removes it from all.</summary>
        public void InitialisiereKoordRefSys(eKoordRefSys krs)
        {
            int n = Ersetze(g => krs == eKoordRefSys.Unbekannt || g.Krs == eKoordRefSys.Unbekannt ? g.Mit(krs, g.Hs) : g);
            if (krs == eKoordRefSys.Unbekannt || KoordRefSys == eKoordRefSys.Unbekannt) KoordRefSys = krs;
            Melde("Koordinatensystem " + Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)krs) + " bei " + n + " Geometrien gesetzt");
        }

        /// <summary>Gives the geometries without a height system this one; Unbekannt removes it from all.</summary>
        public void InitialisiereHoehensystem(eKoordRefSys hs)
        {
            int n = Ersetze(g => hs == eKoordRefSys.Unbekannt || g.Hs == eKoordRefSys.Unbekannt ? g.Mit(g.Krs, hs) : g);
            if (hs == eKoordRefSys.Unbekannt || Hoehensystem == eKoordRefSys.Unbekannt) Hoehensystem = hs;
            Melde("Höhensystem " + Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)hs) + " bei " + n + " Geometrien gesetzt");
        }

        /// <summary>
        /// Transforms every geometry into the system; those without one are given it. A height
        /// system cannot be transformed here (there is no height model), only initialised.
        /// </summary>
        public void Transformiere(eKoordRefSys krs)
        {
            if (!Umgebung.GibTransformierer().IstUnterstuetzt(krs))
                throw new Ausnahme("Transformation nach " + Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)krs) + " wird nicht unterstützt");
            int initialisiert = 0;
            int n = Ersetze(g =>
            {
                if (g.Krs == krs) return g;
                if (g.Krs == eKoordRefSys.Unbekannt) initialisiert++;
                return g.Transformiere(krs);
            });
            KoordRefSys = krs;
            Melde("Transformation nach " + Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)krs) + ": " + (n - initialisiert) + " Geometrien transformiert, " + initialisiert + " initialisiert");
        }
    }
}
