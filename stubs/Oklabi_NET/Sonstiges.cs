// Stand-in for the outside class library Oklabi_NET: foreign data sets (ISYBAU).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Oklabi_NET
{
    /// <summary>An object of a foreign data set: its key and the objects of a data set linked with it.</summary>
    public partial class Fremdobjekt : OklabiObjekt
    {
        internal readonly List<Fachobjekt> Verknuepft = new List<Fachobjekt>();

        public void Verknuepfe(Fachobjekt fo) { if (!Verknuepft.Contains(fo)) Verknuepft.Add(fo); }
    }

    /// <summary>A data set of a neighbouring standard, searchable by key.</summary>
    public partial class Fremddatenbestand : OklabiObjekt
    {
        internal readonly Dictionary<string, Fremdobjekt> Objekte = new Dictionary<string, Fremdobjekt>();

        public int GibAnzahl() { return Objekte.Count; }
        public Fremdobjekt Suche(string kennung) { Objekte.TryGetValue(kennung ?? "", out Fremdobjekt fo); return fo; }

        /// <summary>Drops the objects and their links on both sides.</summary>
        public override void Vernichte()
        {
            foreach (Fremdobjekt fo in Objekte.Values)
            {
                foreach (Fachobjekt f in fo.Verknuepft) f.Fremde.Remove(fo);
                fo.Verknuepft.Clear();
            }
            Objekte.Clear();
        }
    }

    /// <summary>Reads ISYBAU XML files: each installation (AbwassertechnischeAnlage) under its Objektbezeichnung.</summary>
    public static partial class IsybauObjekt
    {
        public static Fremddatenbestand Importiere(DateiEingabe eingabe)
        {
            XDocument doc;
            using (MemoryStream ms = new MemoryStream(eingabe.Lies())) doc = XDocument.Load(ms);
            Fremddatenbestand b = new Fremddatenbestand();
            foreach (XElement anlage in doc.Descendants().Where(e => e.Name.LocalName == "AbwassertechnischeAnlage"))
            {
                XElement name = anlage.Elements().FirstOrDefault(e => e.Name.LocalName == "Objektbezeichnung");
                if (name == null || name.Value.Trim().Length == 0) throw new Ausnahme("ISYBAU-Objekt ohne Objektbezeichnung in " + eingabe.Pfad);
                string kennung = name.Value.Trim();
                if (!b.Objekte.ContainsKey(kennung)) b.Objekte[kennung] = new Fremdobjekt();
            }
            Umgebung.Melde(-1, b.GibAnzahl() + " ISYBAU-Objekte aus " + eingabe.Pfad + " gelesen", eMeldTyp.Information);
            return b;
        }
    }

}
