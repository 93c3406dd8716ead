// Stand-in for the outside class library Oklabi_NET: the converters of the file and database
// formats (XML, CTE, SQLite/SpatiaLite).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Oklabi_NET_Forms
{
    using Oklabi_NET;

    /// <summary>Reads the stand-in's XML format; one file may hold several data sets.</summary>
    public class XMLMultiEingabeKonverter : EingabeKonverter
    {
        private DateiEingabe eingabe;

        public static XMLMultiEingabeKonverter Erzeuge(DateiEingabe eingabe) { return new XMLMultiEingabeKonverter { eingabe = eingabe }; }

        public void SetzeSchemaLocation(string ort) { }
        public int GibAnzahlSchemafehler() { return 0; }
        public Version GibVersion(bool pruefen) { return GibVersion(); }
        public override Version GibVersion() { throw new NotImplementedException("stand-in: XML lesen"); }
        public ArrayList LadeDaten(Datenbestand ziel, Objektartfilter filter) { throw new NotImplementedException("stand-in: XML lesen"); }
        public override Datenbestand Lade(Datenbestand ziel, Objektartfilter filter) { throw new NotImplementedException("stand-in: XML lesen"); }
        protected override IDictionary<string, int> Zaehle() { throw new NotImplementedException("stand-in: XML lesen"); }
    }

    /// <summary>Reads the stand-in's CTE line format.</summary>
    public class CTEEingabeKonverter : EingabeKonverter
    {
        private DateiEingabe eingabe;

        public static CTEEingabeKonverter Erzeuge(DateiEingabe eingabe) { return new CTEEingabeKonverter { eingabe = eingabe }; }

        public override Version GibVersion() { throw new NotImplementedException("stand-in: CTE lesen"); }
        public override Datenbestand Lade(Datenbestand ziel, Objektartfilter filter) { throw new NotImplementedException("stand-in: CTE lesen"); }
        protected override IDictionary<string, int> Zaehle() { throw new NotImplementedException("stand-in: CTE lesen"); }
    }

    /// <summary>Reads a SQLite/SpatiaLite database with a table per object type.</summary>
    public class SpatialiteEingabeKonverter : EingabeKonverter
    {
        private string datei;

        public static SpatialiteEingabeKonverter Erzeuge(string datei) { return new SpatialiteEingabeKonverter { datei = datei }; }

        public void SetzeAbbruchsignal(CancelButton signal) { }
        public void SetzeFortschrittswaechter(Oklabi_NET.ProgressBar waechter) { }
        public void SetzeProtokoll(DateiAusgabe protokoll) { }
        public override Version GibVersion() { throw new NotImplementedException("stand-in: SQLite lesen"); }
        public override Datenbestand Lade(Datenbestand ziel, Objektartfilter filter) { throw new NotImplementedException("stand-in: SQLite lesen"); }
        protected override IDictionary<string, int> Zaehle() { throw new NotImplementedException("stand-in: SQLite lesen"); }
    }
}

namespace Oklabi_NET
{
    /// <summary>Writes the stand-in's XML format.</summary>
    public class XMLAusgabeKonverter : AusgabeKonverter
    {
        private DateiAusgabe ausgabe;

        public static XMLAusgabeKonverter Erzeuge(DateiAusgabe ausgabe) { return new XMLAusgabeKonverter { ausgabe = ausgabe }; }
        public override void Entlade(Datenbestand bestand) { throw new NotImplementedException("stand-in: XML schreiben"); }
    }

    /// <summary>Writes the stand-in's CTE line format.</summary>
    public class CTEAusgabeKonverter : AusgabeKonverter
    {
        private DateiAusgabe ausgabe;

        public static AusgabeKonverter Erzeuge(DateiAusgabe ausgabe) { return new CTEAusgabeKonverter { ausgabe = ausgabe }; }
        public override void Entlade(Datenbestand bestand) { throw new NotImplementedException("stand-in: CTE schreiben"); }
    }

    /// <summary>Writes a data set into a SQL database, a table per object type.</summary>
    public class SQLAusgabeKonverter : AusgabeKonverter
    {
        protected string Datei;

        public void SetzeAbbruchsignal(CancelButton signal) { }
        public void SetzeFortschrittswaechter(ProgressBar waechter) { }
        public void SetzeProtokoll(DateiAusgabe protokoll) { }
        public void SchreibeTabellen(Profil profil) { throw new NotImplementedException("stand-in: SQLite-Tabellen"); }
        public override void Entlade(Datenbestand bestand) { throw new NotImplementedException("stand-in: SQLite schreiben"); }
    }

    /// <summary>Writes a data set into a SQLite/SpatiaLite file.</summary>
    public class SpatialiteAusgabeKonverter : SQLAusgabeKonverter
    {
        public static AusgabeKonverter Erzeuge(string datei) { return new SpatialiteAusgabeKonverter { Datei = datei }; }
    }
}
