// Stand-in for the outside class library Oklabi_NET: foreign data sets (ISYBAU), the database
// importer and the checker (OklabiPruefNET).
using System;
using System.Collections;

namespace Oklabi_NET
{
    /// <summary>An object of a foreign data set.</summary>
    public partial class Fremdobjekt : OklabiObjekt
    {
        public void Verknuepfe(Fachobjekt fo) { throw new NotImplementedException("stand-in: Fremdobjekt"); }
    }

    /// <summary>A data set of a neighbouring standard, searchable by key.</summary>
    public partial class Fremddatenbestand : OklabiObjekt
    {
        public int GibAnzahl() { throw new NotImplementedException("stand-in: Fremddatenbestand"); }
        public Fremdobjekt Suche(string kennung) { throw new NotImplementedException("stand-in: Fremddatenbestand"); }
    }

    /// <summary>Reads ISYBAU XML files.</summary>
    public static partial class IsybauObjekt
    {
        public static Fremddatenbestand Importiere(DateiEingabe eingabe) { throw new NotImplementedException("stand-in: IsybauObjekt"); }
    }

    /// <summary>Builds objects of a data set from database rows and links them afterwards.</summary>
    public partial class DBImporteur : OklabiObjekt
    {
        public static DBImporteur Erzeuge(Datenbestand bestand) { throw new NotImplementedException("stand-in: DBImporteur"); }
        public void Uebernimm(string objektart, AnyType id, string eigenschaft, string spalte, AnyType wert, bool mehrwertig, bool geordnet) { }
        public void Verknuepfe(string objektart, AnyType id, string eigenschaft, string zielart, string spalte, AnyType zielId, string invers, bool geordnet) { }
        public void Verflechte() { }
    }
}

namespace OklabiPruefNET
{
    using Oklabi_NET;

    /// <summary>Checks data sets and draws them as SVG.</summary>
    public static partial class OklabiPruef
    {
        public static void Pruefe(Datenbestand bestand, Fachbedeutungsliste fbl, DateiProtokollant protokoll, Fortschrittswaechter fortschritt, bool mitProfil, bool mitFbl, string protokolldatei)
        {
            throw new NotImplementedException("stand-in: Pruefe");
        }

        public static void ErzeugeSVG(Datenbestand bestand, Fachbedeutungsliste fbl, string datei, DateiProtokollant protokoll, ProgressBar fortschritt, bool topologienAlsOverlays, string protokolldatei)
        {
            throw new NotImplementedException("stand-in: ErzeugeSVG");
        }

        public static void ErzeugeSVG(ArrayList bestaende, Fachbedeutungsliste fbl, string datei, DateiProtokollant protokoll, ProgressBar fortschritt, bool topologienAlsOverlays, string protokolldatei)
        {
            throw new NotImplementedException("stand-in: ErzeugeSVG");
        }
    }
}
