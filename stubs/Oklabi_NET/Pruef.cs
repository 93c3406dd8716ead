// Stand-in for the outside class library OklabiPruefNET: the check of a data set against its
// version, its profile and a subject-code list, and the SVG drawing of its geometries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Oklabi_NET
{
    public static partial class Umgebung
    {
        /// <summary>Reports through the registered loggers and also to the given one when it is not registered.</summary>
        internal static void Melde(Protokollant auch, string text, eMeldTyp typ)
        {
            bool registriert;
            lock (sperre) registriert = protokollanten.Any(p => p.Key != eProtokollTyp.Status && p.Value == auch);
            Melde(-1, text, typ);
            if (auch != null && !registriert) auch.Melde(-1, text, typ);
        }
    }

    /// <summary>The rules of the check for the objects of one data set; each finding is a text.</summary>
    internal class Pruefregeln
    {
        /// <summary>The property that holds a subject code (a code of the subject-code list).</summary>
        internal const string Fachbedeutung = "fachliche_Bedeutung";

        private readonly Datenbestand bestand;
        private readonly Profil profil;
        private readonly Fachbedeutungsliste fbl;
        private readonly bool schluessel;
        private readonly HashSet<string> gemeldeteCodes;

        /// <summary>
        /// Without a list the subject codes are not checked; with einmal an unknown code is reported
        /// at its first object only. schluessel: key-table values are checked against their table.
        /// </summary>
        internal Pruefregeln(Datenbestand bestand, Fachbedeutungsliste fbl, bool einmal, bool schluessel)
        {
            this.bestand = bestand;
            profil = bestand.GibProfil();
            this.fbl = bestand.GibVersion().HatFachbedeutung() ? fbl : null;
            this.schluessel = schluessel;
            gemeldeteCodes = einmal ? new HashSet<string>() : null;
        }

        internal static string Kennung(Fachobjekt fo) { return fo.Quellkennung ?? fo.GibIdentifizierer().ToString(CultureInfo.InvariantCulture); }

        /// <summary>The findings of one object: its type, then each property.</summary>
        internal IEnumerable<string> Befunde(Fachobjekt fo)
        {
            Objektart oa = fo.GibObjektart();
            if (!oa.GibVersion().IstGleich(bestand.GibVersion()))
                return new[] { "Objektart " + oa.GibName() + " gehört zur Version " + oa.GibVersion().GibText(true) + ", nicht zu " + bestand.GibVersion().GibText(true) };
            if (!oa.IstInstanzierbar())
                return new[] { "Objektart " + oa.GibName() + " ist " + (oa.IstAbstrakt() ? "abstrakt" : "ein Datentyp") + " und als Objekt nicht zugelassen" };
            if (profil != null && !profil.IstZugelassen(oa))
                return new[] { "Objektart " + oa.GibName() + " ist im Profil " + profil.GibName() + " nicht zugelassen" };
            return oa.GibEigenschaften(true).Cast<Eigenschaft>().SelectMany(e => Befunde(fo, oa, e)).ToList();
        }

        private IEnumerable<string> Befunde(Fachobjekt fo, Objektart oa, Eigenschaft e)
        {
            string name = e.GibName();
            List<object> werte = fo.Gib(name).Werte;
            if (profil != null && !profil.IstZugelassen(oa, e))
            {
                if (werte.Count > 0) yield return "Eigenschaft " + name + " ist im Profil " + profil.GibName() + " nicht zugelassen";
                yield break;
            }
            ArrayList kard = profil != null ? profil.GibKardinalitaet(e) : e.GibKardinalitaet();
            int min = Convert.ToInt32(kard[0]), max = Convert.ToInt32(kard[1]);
            if (werte.Count == 0 && min > 0) yield return "Pflichtangabe " + name + " fehlt";
            else if (werte.Count < min) yield return name + ": " + werte.Count + " Werte, mindestens " + min + " verlangt";
            if (max >= 0 && werte.Count > max) yield return name + ": " + werte.Count + " Werte, höchstens " + max + " erlaubt";
            foreach (object w in werte)
            {
                string b = Wertbefund(oa, e, w);
                if (b != null) yield return name + ": " + b;
            }
        }

        private string Wertbefund(Objektart oa, Eigenschaft e, object w)
        {
            if (!Passt(e, w)) return "Wert '" + AnyType.Text(w) + "' vom Typ " + AnyType.TypName(AnyType.TypVon(w)) + " passt nicht zum Typ " + AnyType.TypName(e.GibTyp());
            switch (w)
            {
                case Fachobjekt ziel: return Zielbefund(e, ziel);
                case string s: return Textbefund(e, s) ?? Fachbedeutungsbefund(e, s);
                case int _: case long _: case double _: case float _: return Grenzbefund(e, Convert.ToDouble(w, CultureInfo.InvariantCulture));
                default: return null;
            }
        }

        /// <summary>True when the value is of the property's type (types the check does not know pass).</summary>
        private static bool Passt(Eigenschaft e, object w)
        {
            Geometrie g = w as Geometrie;
            switch (e.GibTyp())
            {
                case eTyp.ZEICHENKETTE: return w is string;
                case eTyp.Ganzzahl: return w is int;
                case eTyp.LangeGanzzahl: return w is long || w is int;
                case eTyp.Zahl: case eTyp.Kommazahl: return w is double || w is float || w is int || w is long;
                case eTyp.Wahrheitswert: return w is bool;
                case eTyp.DATUM: return w is Datum;
                case eTyp.Assoziation: return w is Fachobjekt;
                case eTyp.GEOMETRIE_PUNKT: return g != null && g.Typ == eGeoTyp.PUNKT;
                case eTyp.GEOMETRIE_LINIE: return g != null && g.Typ == eGeoTyp.LINIE;
                case eTyp.GEOMETRIE_FLAECHE: return g != null && (g.Typ == eGeoTyp.FLAECHE || g.Typ == eGeoTyp.POLYGON || g.Typ == eGeoTyp.MULTIPOLYGON);
                default: return true;
            }
        }

        /// <summary>The target's type, and for a key table the key among the entries (those the profile admits).</summary>
        private string Zielbefund(Eigenschaft e, Fachobjekt ziel)
        {
            Objektart soll = e.GibAssoziation();
            if (soll == null) return null;
            if (!ziel.GibObjektart().IstVomTyp(soll.GibName()))
                return "Ziel " + Kennung(ziel) + " ist " + ziel.GibObjektartname() + ", verlangt ist " + soll.GibName();
            if (!schluessel || !soll.IstSchluesseltabelle()) return null;
            Eigenschaft k = soll.Kennung();
            if (k == null) return null;
            string kennung = ziel.Gib(k.GibName()).GibText();
            AnyType erlaubt = profil != null ? profil.GibKennungen(soll) : soll.GibKennungen();
            if (erlaubt.Werte.Any(x => AnyType.Text(x) == kennung)) return null;
            return "Schlüsselwert '" + kennung + "' ist kein Eintrag der Schlüsseltabelle " + soll.GibName();
        }

        private string Textbefund(Eigenschaft e, string s)
        {
            int laenge = profil != null ? profil.GibLaenge(e) : e.GibLaenge();
            int laengeMin = profil != null ? profil.GibLaengeMin(e) : e.GibLaengeMin();
            string muster = profil != null ? profil.GibMuster(e) : e.GibMuster();
            if (laenge > 0 && s.Length > laenge) return "'" + s + "' ist länger als " + laenge + " Zeichen";
            if (laengeMin > 0 && s.Length < laengeMin) return "'" + s + "' ist kürzer als " + laengeMin + " Zeichen";
            if (!string.IsNullOrEmpty(muster) && !Regex.IsMatch(s, "^(?:" + muster + ")$")) return "'" + s + "' entspricht nicht dem Muster " + muster;
            return null;
        }

        private string Grenzbefund(Eigenschaft e, double zahl)
        {
            ArrayList unten = profil != null ? profil.GibUntergrenze(e) : e.GibUntergrenze();
            ArrayList oben = profil != null ? profil.GibObergrenze(e) : e.GibObergrenze();
            string z = zahl.ToString(CultureInfo.InvariantCulture);
            if (unten.Count > 0 && zahl < Convert.ToDouble(unten[0], CultureInfo.InvariantCulture)) return z + " liegt unter der Untergrenze " + AnyType.Text(unten[0]);
            if (oben.Count > 0 && zahl > Convert.ToDouble(oben[0], CultureInfo.InvariantCulture)) return z + " liegt über der Obergrenze " + AnyType.Text(oben[0]);
            return null;
        }

        private string Fachbedeutungsbefund(Eigenschaft e, string code)
        {
            if (fbl == null || e.GibName() != Fachbedeutung || fbl.Eintraege.ContainsKey(code)) return null;
            if (gemeldeteCodes != null && !gemeldeteCodes.Add(code)) return null;
            return "Fachbedeutung '" + code + "' fehlt in der Fachbedeutungsliste " + fbl.GibFblVersion();
        }
    }
}

namespace OklabiPruefNET
{
    using Oklabi_NET;

    /// <summary>Checks data sets and draws them as SVG.</summary>
    public static partial class OklabiPruef
    {
        private static readonly CultureInfo ci = CultureInfo.InvariantCulture;

        /// <summary>
        /// Checks each object of the data set against its version and the data set's profile (none:
        /// the version's schema) and reports each finding as an error, then their count. Key-table
        /// values are checked with the setting Prüfe_Schlüsseltabellen, subject codes against the
        /// list unless nurSchwerwiegende; bekannteFehlerUnterdruecken reports an unknown code once.
        /// A points file lists the points of the geometries.
        /// </summary>
        public static void Pruefe(Datenbestand bestand, Fachbedeutungsliste fbl, DateiProtokollant protokoll, Fortschrittswaechter fortschritt, bool bekannteFehlerUnterdruecken, bool nurSchwerwiegende, string punktdatei)
        {
            Profil profil = bestand.GibProfil();
            Pruefregeln regeln = new Pruefregeln(bestand, nurSchwerwiegende ? null : fbl, bekannteFehlerUnterdruecken,
                Umgebung.GibEinstellung<bool>(eEinstellung.Prüfe_Schlüsseltabellen));
            Umgebung.Melde(protokoll, "Prüfung des Datenbestands " + bestand.GibVersion().GibText(true) + " mit " + bestand.GibAnzahl() + " Objekten, "
                + (profil != null ? "Profil " + profil.GibName() : "ohne Profil") + ", Fachbedeutungsliste " + (fbl != null && !nurSchwerwiegende ? fbl.GibFblVersion().ToString() : "keine"), eMeldTyp.Protokoll);
            List<Fachobjekt> objekte = bestand.Objekte.ToList();
            int fehler = 0, fehlerhaft = 0;
            for (int i = 0; i < objekte.Count; i++)
            {
                Austausch.PruefeAbbruch();
                List<string> befunde = regeln.Befunde(objekte[i]).ToList();
                foreach (string b in befunde)
                    Umgebung.Melde(protokoll, "Objekt " + Pruefregeln.Kennung(objekte[i]) + " (" + objekte[i].GibObjektartname() + "): " + b, eMeldTyp.Fehler);
                fehler += befunde.Count;
                if (befunde.Count > 0) fehlerhaft++;
                if (fortschritt != null) fortschritt.Melde((i + 1) * 100 / objekte.Count, eFortTyp.Prozent);
            }
            if (punktdatei != null) SchreibePunkte(new[] { bestand }, punktdatei);
            Umgebung.Melde(protokoll, "Prüfung beendet: " + fehler + " Fehler in " + fehlerhaft + " von " + objekte.Count + " Objekten", eMeldTyp.Protokoll);
        }

        public static void ErzeugeSVG(Datenbestand bestand, Fachbedeutungsliste fbl, string datei, DateiProtokollant protokoll, ProgressBar fortschritt, bool topologienAlsOverlays, string protokolldatei)
        {
            ErzeugeSVG(new ArrayList { bestand }, fbl, datei, protokoll, fortschritt, topologienAlsOverlays, protokolldatei);
        }

        /// <summary>
        /// Draws the point, line and area geometries of the data sets (one group each) into an SVG
        /// file in their own coordinates, each with a title naming its object and, with a list, the
        /// meaning of its subject code. A points file lists the points.
        /// </summary>
        public static void ErzeugeSVG(ArrayList bestaende, Fachbedeutungsliste fbl, string datei, DateiProtokollant protokoll, ProgressBar fortschritt, bool topologienAlsOverlays, string protokolldatei)
        {
            List<Datenbestand> liste = bestaende.Cast<Datenbestand>().ToList();
            List<double[]> alle = Geometrien(liste).SelectMany(g => g.Value.Punkte()).ToList();
            double minX = alle.Count > 0 ? alle.Min(p => p[0]) : 0, maxX = alle.Count > 0 ? alle.Max(p => p[0]) : 1;
            double minY = alle.Count > 0 ? alle.Min(p => p[1]) : 0, maxY = alle.Count > 0 ? alle.Max(p => p[1]) : 1;
            double rand = Math.Max(Math.Max(maxX - minX, maxY - minY), 1) / 20;
            double radius = rand / 5;
            int punkte = 0, linien = 0, flaechen = 0;
            using (XmlWriter w = XmlWriter.Create(datei, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("svg", "http://www.w3.org/2000/svg");
                w.WriteAttributeString("viewBox", Zahl(minX - rand) + " " + Zahl(-maxY - rand) + " " + Zahl(maxX - minX + 2 * rand) + " " + Zahl(maxY - minY + 2 * rand));
                w.WriteAttributeString("width", "100%");
                w.WriteAttributeString("height", "100%");
                w.WriteElementString("title", string.Join(", ", liste.Select(b => b.GibVersion().GibText(true) + " (" + b.GibAnzahl() + " Objekte)")));
                w.WriteStartElement("g");
                w.WriteAttributeString("transform", "scale(1,-1)");
                for (int i = 0; i < liste.Count; i++)
                {
                    if (fortschritt != null) fortschritt.Melde(i * 100 / liste.Count, eFortTyp.Prozent);
                    w.WriteStartElement("g");
                    w.WriteAttributeString("id", "bestand" + (i + 1));
                    foreach (KeyValuePair<string, Geometrie> p in Geometrien(new[] { liste[i] }))
                    {
                        string art = Regex.Match(p.Value.GibWKT(), @"^\s*\w+").Value.Trim().ToUpperInvariant();
                        List<List<double[]>> teile = Teile(p.Value.GibWKT());
                        if (art.EndsWith("POINT"))
                            foreach (double[] pt in teile.SelectMany(t => t))
                            {
                                w.WriteStartElement("circle");
                                w.WriteAttributeString("cx", Zahl(pt[0]));
                                w.WriteAttributeString("cy", Zahl(pt[1]));
                                w.WriteAttributeString("r", Zahl(radius));
                                w.WriteAttributeString("fill", "#c00000");
                                w.WriteElementString("title", p.Key);
                                w.WriteEndElement();
                                punkte++;
                            }
                        else
                        {
                            bool flaeche = art.EndsWith("POLYGON");
                            w.WriteStartElement("path");
                            w.WriteAttributeString("d", string.Join(" ", teile.Select(t => "M " + string.Join(" L ", t.Select(pt => Zahl(pt[0]) + " " + Zahl(pt[1]))) + (flaeche ? " Z" : ""))));
                            w.WriteAttributeString("fill", flaeche ? "#80a0ff" : "none");
                            w.WriteAttributeString("fill-rule", "evenodd");
                            w.WriteAttributeString("stroke", flaeche ? "#2040a0" : "#000000");
                            w.WriteAttributeString("stroke-width", "2");
                            w.WriteAttributeString("vector-effect", "non-scaling-stroke");
                            w.WriteElementString("title", p.Key);
                            w.WriteEndElement();
                            if (flaeche) flaechen++; else linien++;
                        }
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            if (protokolldatei != null) SchreibePunkte(liste, protokolldatei);
            Umgebung.Melde(protokoll, "SVG-Datei " + datei + ": " + punkte + " Punkte, " + linien + " Linien, " + flaechen + " Flächen", eMeldTyp.Protokoll);

            // The title of a geometry: object, property and, with a list, the meaning of the subject code.
            IEnumerable<KeyValuePair<string, Geometrie>> Geometrien(IEnumerable<Datenbestand> b)
            {
                foreach (Fachobjekt fo in b.SelectMany(x => x.Objekte).ToList())
                {
                    string code = fo.HatEigenschaft(Pruefregeln.Fachbedeutung) ? fo.Gib(Pruefregeln.Fachbedeutung).GibText() : "";
                    string text = null;
                    if (fbl != null && code.Length > 0) fbl.Eintraege.TryGetValue(code, out text);
                    foreach (KeyValuePair<string, AnyType> e in fo.Werte)
                        foreach (Geometrie g in e.Value.Werte.OfType<Geometrie>())
                            yield return new KeyValuePair<string, Geometrie>(fo.GibObjektartname() + " " + Pruefregeln.Kennung(fo) + ": " + e.Key
                                + (code.Length > 0 ? " (" + code + (text != null ? " " + text : "") + ")" : ""), g);
                }
            }
        }

        private static string Zahl(double d) { return d.ToString("R", ci); }

        /// <summary>The coordinate lists of a WKT: one per innermost parenthesis (ring, line part, point).</summary>
        private static List<List<double[]>> Teile(string wkt)
        {
            return Regex.Matches(wkt, @"\(([^()]*)\)").Cast<Match>()
                .Select(m => Geometrie.Erzeuge(eGeoTyp.KEINE, eKoordRefSys.Unbekannt, m.Groups[1].Value).Punkte()).ToList();
        }

        /// <summary>Writes the points of all geometries: object type, key, property, coordinates.</summary>
        private static void SchreibePunkte(IEnumerable<Datenbestand> bestaende, string datei)
        {
            using (StreamWriter w = new StreamWriter(datei, false, new UTF8Encoding(false)))
            {
                w.WriteLine("Objektart;Kennung;Eigenschaft;X;Y;Z");
                foreach (Fachobjekt fo in bestaende.SelectMany(b => b.Objekte))
                    foreach (KeyValuePair<string, AnyType> e in fo.Werte)
                        foreach (Geometrie g in e.Value.Werte.OfType<Geometrie>())
                            foreach (double[] p in g.Punkte())
                                w.WriteLine(fo.GibObjektartname() + ";" + Pruefregeln.Kennung(fo) + ";" + e.Key + ";" + string.Join(";", p.Select(Zahl)));
            }
        }
    }
}
