// Stand-in for the outside class library Oklabi_NET: the converters of the file and database
// formats: the stand-in's own XML format and its CTE line format (see Austausch.cs for what they
// share); SQLite/SpatiaLite are in Sqlite.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Oklabi_NET
{
    /// <summary>Reads a data-set file into records: the head and one record per object.</summary>
    public abstract partial class DateiEingabeKonverter : EingabeKonverter
    {
        internal DateiEingabe Eingabe;
        private List<Kopf> koepfe;
        internal int Fehler;

        /// <summary>The data sets of the file; a file that is not one gives none.</summary>
        internal List<Kopf> Koepfe
        {
            get
            {
                if (koepfe == null)
                {
                    try { koepfe = Lies(); }
                    catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is IOException || ex is InvalidDataException || ex is System.Data.Common.DbException)
                    {
                        Umgebung.Melde(-1, "Die Datei " + Eingabe.Pfad + " ist kein lesbarer Datenbestand: " + ex.Message, eMeldTyp.Fehler);
                        koepfe = new List<Kopf>();
                    }
                }
                return koepfe;
            }
        }

        internal abstract List<Kopf> Lies();

        /// <summary>The version of the (first) data set; "?" in its text when the file holds none.</summary>
        public override Version GibVersion() { return Austausch.LiesVersion(Koepfe.Count > 0 ? Koepfe[0].Version : "?"); }

        public override FblVersion GibFblVersion() { return Koepfe.Count > 0 && Koepfe[0].Fbl.Length > 0 ? FblVersion.Erzeuge(Koepfe[0].Fbl) : null; }

        protected override IDictionary<string, int> Zaehle() { return Koepfe.Count > 0 ? Austausch.Zaehle(Koepfe[0]) : new Dictionary<string, int>(); }

        public override Datenbestand Lade(Datenbestand ziel, Objektartfilter filter)
        {
            if (Koepfe.Count == 0) throw new Ausnahme("Die Datei " + Eingabe.Pfad + " enthält keinen Datenbestand");
            return Austausch.Baue(Koepfe[0], filter, Profilerkennung, ref Fehler);
        }

        public ArrayList LadeDaten(Datenbestand ziel, Objektartfilter filter)
        {
            if (Koepfe.Count == 0) throw new Ausnahme("Die Datei " + Eingabe.Pfad + " enthält keinen Datenbestand");
            ArrayList liste = new ArrayList();
            foreach (Kopf k in Koepfe) liste.Add(Austausch.Baue(k, filter, Profilerkennung, ref Fehler));
            return liste;
        }
    }

    /// <summary>Writes the chosen objects of a data set with a checksum line at the end.</summary>
    public abstract partial class DateiAusgabeKonverter : AusgabeKonverter
    {
        internal DateiAusgabe Ausgabe;

        internal abstract string Schreibe(Datenbestand b, List<Fachobjekt> objekte, Dictionary<Fachobjekt, string> ids, Profil p);
        internal abstract string Pruefsummenzeile(string summe);

        public override void Entlade(Datenbestand bestand)
        {
            List<Fachobjekt> objekte = Austausch.Auswahl(bestand, Profilerkennung, Sortierung);
            Dictionary<Fachobjekt, string> ids = Austausch.Kennungen(objekte);
            string text = Schreibe(bestand, objekte, ids, Profilerkennung ? bestand.GibProfil() : null);
            if (Komprimiert) Ausgabe.Komprimiert = true;
            Ausgabe.Schreiber.Write(text + Pruefsummenzeile(DateiEingabe.Pruefsumme(text)) + "\n");
            Ausgabe.Schliesse();
            SchreibeKonkordanz(objekte, ids);
            Umgebung.Melde(-1, objekte.Count + " Objekte geschrieben: " + Ausgabe.GibBeschreibung(), eMeldTyp.Protokoll);
        }
    }
}

namespace Oklabi_NET_Forms
{
    using Oklabi_NET;

    /// <summary>Reads the stand-in's XML format; one file may hold several data sets (root Datenbestaende).</summary>
    public partial class XMLMultiEingabeKonverter : DateiEingabeKonverter
    {
        public static XMLMultiEingabeKonverter Erzeuge(DateiEingabe eingabe) { return new XMLMultiEingabeKonverter { Eingabe = eingabe }; }

        public void SetzeSchemaLocation(string ort) { }
        public int GibAnzahlSchemafehler() { return Fehler; }
        public Version GibVersion(bool pruefen) { return GibVersion(); }

        internal override List<Kopf> Lies()
        {
            XElement root = XDocument.Parse(Eingabe.LiesText()).Root;
            IEnumerable<XElement> bestaende = root.Name == "Datenbestaende" ? root.Elements("Datenbestand") : root.Name == "Datenbestand" ? new[] { root } : new XElement[0];
            List<Kopf> liste = new List<Kopf>();
            foreach (XElement d in bestaende)
            {
                Kopf k = new Kopf
                {
                    Version = (string)d.Attribute("version") ?? "", Fbl = (string)d.Attribute("fbl") ?? "",
                    Profil = (string)d.Attribute("profil") ?? "", Anwendung = (string)d.Attribute("anwendung") ?? "",
                    Krs = (int?)d.Attribute("koordRefSys") ?? 0, Hs = (int?)d.Attribute("hoehensystem") ?? 0
                };
                foreach (XElement o in d.Elements("Objekt"))
                {
                    Satz s = new Satz { Art = (string)o.Attribute("art"), Id = (string)o.Attribute("id") };
                    foreach (XElement e in o.Elements("Eigenschaft"))
                    {
                        Feld f = new Feld { Name = (string)e.Attribute("name"), Text = e.Value };
                        if (e.Attribute("ref") != null) { f.Art = "ref"; f.Text = (string)e.Attribute("ref"); }
                        else if (e.Attribute("schluessel") != null) { f.Art = "schluessel"; f.Text = (string)e.Attribute("schluessel"); }
                        else if (e.Attribute("geo") != null) { f.Art = "geo"; f.GeoTyp = (string)e.Attribute("geo"); f.Krs = (string)e.Attribute("krs"); }
                        s.Felder.Add(f);
                    }
                    k.Saetze.Add(s);
                }
                liste.Add(k);
            }
            return liste;
        }
    }

    /// <summary>Reads the stand-in's CTE line format (see CTEAusgabeKonverter).</summary>
    public partial class CTEEingabeKonverter : DateiEingabeKonverter
    {
        public static CTEEingabeKonverter Erzeuge(DateiEingabe eingabe) { return new CTEEingabeKonverter { Eingabe = eingabe }; }

        internal override List<Kopf> Lies()
        {
            Kopf k = null;
            Satz s = null;
            foreach (string zeile in Eingabe.LiesText().Split('\n').Select(z => z.TrimEnd('\r')))
            {
                if (zeile.Length == 0 || zeile[0] == '#') continue;
                string[] t = zeile.Split(new[] { ' ' }, 3);
                switch (t[0])
                {
                    case "K":
                        k = new Kopf();
                        foreach (string teil in (t.Length > 1 ? zeile.Substring(2) : "").Split('|'))
                        {
                            string[] kv = teil.Split(new[] { '=' }, 2);
                            string w = kv.Length > 1 ? CTEAusgabeKonverter.Entschluessele(kv[1]) : "";
                            switch (kv[0])
                            {
                                case "version": k.Version = w; break;
                                case "fbl": k.Fbl = w; break;
                                case "profil": k.Profil = w; break;
                                case "anwendung": k.Anwendung = w; break;
                                case "krs": k.Krs = int.Parse(w); break;
                                case "hs": k.Hs = int.Parse(w); break;
                            }
                        }
                        break;
                    case "O":
                        if (k == null || t.Length < 3) throw new FormatException("Zeile ohne Kopf: " + zeile);
                        k.Saetze.Add(s = new Satz { Art = t[1], Id = t[2] });
                        break;
                    case "W": case "R": case "S": case "G":
                        if (s == null || t.Length < 2) throw new FormatException("Eigenschaft ohne Objekt: " + zeile);
                        Feld f = new Feld { Name = t[1], Art = t[0] == "W" ? "wert" : t[0] == "R" ? "ref" : t[0] == "S" ? "schluessel" : "geo" };
                        string rest = t.Length > 2 ? t[2] : "";
                        if (f.Art == "geo")
                        {
                            string[] g = rest.Split(new[] { ' ' }, 3);
                            f.GeoTyp = g[0]; f.Krs = g[1]; f.Text = g[2];
                        }
                        else f.Text = CTEAusgabeKonverter.Entschluessele(rest);
                        s.Felder.Add(f);
                        break;
                    default:
                        throw new FormatException("Unbekannte Zeile: " + zeile);
                }
            }
            return k == null ? new List<Kopf>() : new List<Kopf> { k };
        }
    }
}

namespace Oklabi_NET
{
    /// <summary>Writes the stand-in's XML format: a Datenbestand element with one Objekt element per object.</summary>
    public partial class XMLAusgabeKonverter : DateiAusgabeKonverter
    {
        public static XMLAusgabeKonverter Erzeuge(DateiAusgabe ausgabe) { return new XMLAusgabeKonverter { Ausgabe = ausgabe }; }

        internal override string Schreibe(Datenbestand b, List<Fachobjekt> objekte, Dictionary<Fachobjekt, string> ids, Profil p)
        {
            string profil = Kopfwert(b, p, out string fbl);
            XElement root = new XElement("Datenbestand",
                new XAttribute("version", b.GibVersion().GibText(true)), new XAttribute("fbl", fbl),
                new XAttribute("koordRefSys", (int)b.KoordRefSys), new XAttribute("hoehensystem", (int)b.Hoehensystem),
                new XAttribute("profil", profil), new XAttribute("anwendung", Metadaten.TryGetValue(eMetadaten.Anwendungsprogramm, out string a) ? a : ""));
            int i = 0;
            foreach (Fachobjekt fo in objekte)
            {
                Austausch.PruefeAbbruch();
                Austausch.MeldeFortschritt(++i, objekte.Count);
                XElement o = new XElement("Objekt", new XAttribute("art", fo.GibObjektartname()), new XAttribute("id", ids[fo]));
                foreach (Feld f in Austausch.Felder(fo, p, ids))
                {
                    XElement e = new XElement("Eigenschaft", new XAttribute("name", f.Name));
                    if (f.Art == "wert") e.Value = f.Text;
                    else if (f.Art == "geo") { e.Add(new XAttribute("geo", f.GeoTyp), new XAttribute("krs", f.Krs)); e.Value = f.Text; }
                    else e.Add(new XAttribute(f.Art, f.Text));
                    o.Add(e);
                }
                root.Add(o);
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + root.ToString() + "\n";
        }

        internal override string Pruefsummenzeile(string summe) { return "<!-- #Pruefsumme: " + summe + " -->"; }
    }

    /// <summary>
    /// Writes the stand-in's CTE line format: a head line "K version=..|fbl=..|krs=..|hs=..|profil=..|anwendung=..",
    /// then per object "O &lt;type&gt; &lt;key&gt;" and its fields "W|R|S|G &lt;property&gt; &lt;value&gt;" (value,
    /// reference, key-table key, geometry "type krs WKT"). Backslash and line breaks are escaped.
    /// </summary>
    public partial class CTEAusgabeKonverter : DateiAusgabeKonverter
    {
        public static AusgabeKonverter Erzeuge(DateiAusgabe ausgabe) { return new CTEAusgabeKonverter { Ausgabe = ausgabe }; }

        internal static string Verschluessele(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("|", "\\p"); }

        internal static string Entschluessele(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'p' ? '|' : c);
            }
            return sb.ToString();
        }

        internal override string Schreibe(Datenbestand b, List<Fachobjekt> objekte, Dictionary<Fachobjekt, string> ids, Profil p)
        {
            string profil = Kopfwert(b, p, out string fbl);
            StringBuilder sb = new StringBuilder();
            sb.Append("#CTE ").Append(b.GibVersion().GibText(true)).Append('\n');
            sb.Append("K version=").Append(b.GibVersion().GibText(true)).Append("|fbl=").Append(Verschluessele(fbl))
              .Append("|krs=").Append((int)b.KoordRefSys).Append("|hs=").Append((int)b.Hoehensystem)
              .Append("|profil=").Append(Verschluessele(profil))
              .Append("|anwendung=").Append(Verschluessele(Metadaten.TryGetValue(eMetadaten.Anwendungsprogramm, out string a) ? a : "")).Append('\n');
            int i = 0;
            foreach (Fachobjekt fo in objekte)
            {
                Austausch.PruefeAbbruch();
                Austausch.MeldeFortschritt(++i, objekte.Count);
                sb.Append("O ").Append(fo.GibObjektartname()).Append(' ').Append(ids[fo]).Append('\n');
                foreach (Feld f in Austausch.Felder(fo, p, ids))
                {
                    string art = f.Art == "wert" ? "W" : f.Art == "ref" ? "R" : f.Art == "schluessel" ? "S" : "G";
                    sb.Append(art).Append(' ').Append(f.Name).Append(' ')
                      .Append(f.Art == "geo" ? f.GeoTyp + " " + f.Krs + " " + f.Text : Verschluessele(f.Text)).Append('\n');
                }
            }
            return sb.ToString();
        }

        internal override string Pruefsummenzeile(string summe) { return "#Pruefsumme: " + summe; }
    }
}
