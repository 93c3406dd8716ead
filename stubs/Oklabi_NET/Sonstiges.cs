// Stand-in for the outside class library Oklabi_NET: HTTP input, foreign data sets (ISYBAU) and the
// database importer (the checker OklabiPruefNET: Pruef.cs).
using System;
using System.Collections;

namespace Oklabi_NET
{
    /// <summary>Fetches a document over HTTP (GET or POST) into a local file.</summary>
    public partial class HttpEingabe : OklabiObjekt
    {
        private string url, request, payload, user, passwort, pfad, fehler = "";
        private bool post;

        public static HttpEingabe Erzeuge() { return new HttpEingabe(); }
        public void SetzeURL(string url) { this.url = url; }
        public void SetzeRequest(string request) { this.request = request; }
        public void SetzePayload(string payload) { this.payload = payload; }
        public void SetzePostRequest(bool post) { this.post = post; }
        public void SetzeUser(string user) { this.user = user; }
        public void SetzePassword(string passwort) { this.passwort = passwort; }
        public string GibFehlermeldung() { return fehler; }
        public string GibPfadname() { throw new NotImplementedException("stand-in: HttpEingabe"); }
    }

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
