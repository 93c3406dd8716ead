// Stand-in for the outside class library Oklabi_NET: SQLite/SpatiaLite databases, through Mono's
// Mono.Data.Sqlite. A database holds the table Metadaten (Name, Wert: version, fbl, koordRefSys,
// hoehensystem, profil, anwendung) and a table per object type with the key column InternId and a
// column per property: a value as text or number, a relation as the key of its target, a key-table
// value as its key, a geometry as text "SRID=<krs>;<WKT>"; the values of a property that admits more
// than one value as a JSON array of these texts. Records go through Austausch as for XML and CTE.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Mono.Data.Sqlite;

namespace Oklabi_NET
{
    /// <summary>A SQLite database; every statement is written as a line into the SQL log, if one is set.</summary>
    internal sealed class SqlDatenbank : IDisposable
    {
        internal const string Metadaten = "Metadaten", Schluessel = "InternId";
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly SqliteConnection verbindung;
        private readonly DateiAusgabe protokoll;

        /// <summary>Opens a database to read (it must exist) or creates a new one in place of the file.</summary>
        internal SqlDatenbank(string datei, bool lesen, DateiAusgabe protokoll)
        {
            this.protokoll = protokoll;
            if (!lesen && File.Exists(datei)) File.Delete(datei);
            verbindung = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = datei, FailIfMissing = lesen, ReadOnly = lesen }.ConnectionString);
            try { verbindung.Open(); }
            catch { verbindung.Dispose(); throw; }
        }

        internal static string Name(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

        private SqliteCommand Befehl(string sql, object[] werte)
        {
            SqliteCommand befehl = new SqliteCommand(sql, verbindung);
            for (int i = 0; i < werte.Length; i++) befehl.Parameters.AddWithValue("@p" + i, werte[i] ?? DBNull.Value);
            if (protokoll != null)
                protokoll.SchreibeZeile(sql + (werte.Length == 0 ? ";" : "; -- " + string.Join(", ", werte.Select((w, i) => "@p" + i + "="
                    + (w == null ? "NULL" : "'" + w.ToString().Replace("'", "''").Replace("\r", "\\r").Replace("\n", "\\n") + "'")))));
            return befehl;
        }

        internal void Fuehre(string sql, params object[] werte)
        {
            using (SqliteCommand befehl = Befehl(sql, werte)) befehl.ExecuteNonQuery();
        }

        /// <summary>The rows of a query, each value as text (null for NULL), and the names of its columns.</summary>
        internal List<string[]> Lies(string sql, out string[] spalten, params object[] werte)
        {
            List<string[]> zeilen = new List<string[]>();
            using (SqliteCommand befehl = Befehl(sql, werte))
            using (SqliteDataReader r = befehl.ExecuteReader())
            {
                spalten = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                while (r.Read())
                    zeilen.Add(Enumerable.Range(0, r.FieldCount).Select(i => r.IsDBNull(i) ? null : AnyType.Text(r.GetValue(i))).ToArray());
            }
            return zeilen;
        }

        /// <summary>The columns of an object type's table: its properties that the profile admits (all without profile).</summary>
        internal static List<Eigenschaft> Spalten(Objektart oa, Profil p)
        {
            return oa.GibEigenschaften(true).Cast<Eigenschaft>().Where(e => p == null || p.IstZugelassen(oa, e))
                .GroupBy(e => e.GibName(), StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
        }

        private static string Spaltentyp(Eigenschaft e)
        {
            if (e.IstMehrwertig()) return "TEXT";
            switch (e.GibTyp())
            {
                case eTyp.Ganzzahl: case eTyp.LangeGanzzahl: return "INTEGER";
                case eTyp.Zahl: case eTyp.Kommazahl: return "DOUBLE";
                default: return "TEXT";
            }
        }

        internal void LegeAn(Objektart oa, List<Eigenschaft> spalten)
        {
            Fuehre("CREATE TABLE " + Name(oa.GibName()) + " (" + Name(Schluessel) + " TEXT PRIMARY KEY"
                + string.Concat(spalten.Select(e => ", " + Name(e.GibName()) + " " + Spaltentyp(e))) + ")");
        }

        /// <summary>Inserts an object's row: its key and for each column the fields of that property.</summary>
        internal void FuegeEin(Objektart oa, List<Eigenschaft> spalten, string id, List<Feld> felder)
        {
            Fuehre("INSERT INTO " + Name(oa.GibName()) + " (" + string.Join(", ", new[] { Schluessel }.Concat(spalten.Select(e => e.GibName())).Select(Name))
                + ") VALUES (" + string.Join(", ", Enumerable.Range(0, spalten.Count + 1).Select(n => "@p" + n)) + ")",
                new object[] { id }.Concat(spalten.Select(e => Wert(e, felder.Where(f => f.Name == e.GibName()).ToList()))).ToArray());
        }

        /// <summary>The text of a column: the field's text (a geometry with its SRID), several as a JSON array.</summary>
        private static string Wert(Eigenschaft e, List<Feld> felder)
        {
            List<string> texte = felder.Select(f => f.Art == "geo" ? "SRID=" + f.Krs + ";" + f.Text : f.Text).ToList();
            return texte.Count == 0 ? null : e.IstMehrwertig() ? json.Serialize(texte) : texte[0];
        }

        private static readonly Dictionary<string, eGeoTyp> wktTypen = new Dictionary<string, eGeoTyp>
        {
            { "POINT", eGeoTyp.PUNKT }, { "LINESTRING", eGeoTyp.LINIE }, { "POLYGON", eGeoTyp.POLYGON }, { "MULTIPOLYGON", eGeoTyp.MULTIPOLYGON }
        };

        /// <summary>The fields of a column's text; what they are (value, reference, key, geometry) follows the property.</summary>
        internal static IEnumerable<Feld> Felder(Eigenschaft e, string name, string text)
        {
            List<string> texte;
            try { texte = e != null && e.IstMehrwertig() ? json.Deserialize<List<string>>(text) : new List<string> { text }; }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                throw new InvalidDataException("Spalte " + name + ": " + ex.Message);
            }
            foreach (string t in texte)
            {
                Feld f = new Feld { Name = name, Text = t };
                Match m = Regex.Match(t, @"^SRID=(\d+);(.*)$", RegexOptions.Singleline);
                if (e != null && m.Success && (e.GeoTyp != eGeoTyp.KEINE || e.GibTyp() == eTyp.Assoziation))
                {
                    f.Art = "geo"; f.Krs = m.Groups[1].Value; f.Text = m.Groups[2].Value;
                    string wkt = f.Text.TrimStart().Split(' ', '(')[0].ToUpperInvariant();
                    f.GeoTyp = (e.GeoTyp != eGeoTyp.KEINE ? e.GeoTyp : wktTypen.TryGetValue(wkt, out eGeoTyp g) ? g : eGeoTyp.FLAECHE).ToString();
                }
                else if (e != null && e.GibTyp() == eTyp.Assoziation)
                    f.Art = e.GibAssoziation() != null && e.GibAssoziation().IstSchluesseltabelle() ? "schluessel" : "ref";
                yield return f;
            }
        }

        public void Dispose() { verbindung.Dispose(); }
    }

    /// <summary>Writes a data set, or the empty tables of a profile, into a new SQL database: a table per object type.</summary>
    public partial class SQLAusgabeKonverter : AusgabeKonverter
    {
        protected string Datei;
        private DateiAusgabe protokoll;
        private Fortschrittswaechter waechter;
        private Abbruchsignal signal;

        public void SetzeAbbruchsignal(CancelButton signal) { this.signal = signal; }
        public void SetzeFortschrittswaechter(Fortschrittswaechter waechter) { this.waechter = waechter; }
        public void SetzeProtokoll(DateiAusgabe protokoll) { this.protokoll = protokoll; }

        private void SchreibeKopf(SqlDatenbank db, Version v, string fbl, int krs, int hs, string profil)
        {
            db.Fuehre("CREATE TABLE " + SqlDatenbank.Metadaten + " (Name TEXT PRIMARY KEY, Wert TEXT)");
            string anwendung = Metadaten.TryGetValue(eMetadaten.Anwendungsprogramm, out string a) ? a : "";
            foreach (KeyValuePair<string, string> kv in new Dictionary<string, string> {
                { "version", v.GibText(true) }, { "fbl", fbl }, { "koordRefSys", krs.ToString(CultureInfo.InvariantCulture) },
                { "hoehensystem", hs.ToString(CultureInfo.InvariantCulture) }, { "profil", profil }, { "anwendung", anwendung } })
                db.Fuehre("INSERT INTO " + SqlDatenbank.Metadaten + " (Name, Wert) VALUES (@p0, @p1)", kv.Key, kv.Value);
        }

        /// <summary>Creates the tables of every instantiable object type that the profile admits.</summary>
        public void SchreibeTabellen(Profil profil)
        {
            List<Objektart> arten = Objektart.GibEnumerator(profil.GibVersion()).Cast<Objektart>()
                .Where(oa => oa.IstInstanzierbar() && profil.IstZugelassen(oa)).OrderBy(oa => oa.GibName(), StringComparer.Ordinal).ToList();
            using (SqlDatenbank db = new SqlDatenbank(Datei, false, protokoll))
            {
                db.Fuehre("BEGIN");
                SchreibeKopf(db, profil.GibVersion(), Fbl != null ? Fbl.ToString() : "", 0, 0, profil.GibName());
                int i = 0;
                foreach (Objektart oa in arten)
                {
                    Austausch.PruefeAbbruch(signal);
                    Austausch.MeldeFortschritt(++i, arten.Count, waechter);
                    db.LegeAn(oa, SqlDatenbank.Spalten(oa, profil));
                }
                db.Fuehre("COMMIT");
            }
            Umgebung.Melde(-1, arten.Count + " Tabellen angelegt: " + Datei, eMeldTyp.Protokoll);
        }

        /// <summary>Writes the chosen objects (profile, sort) into the tables of their types.</summary>
        public override void Entlade(Datenbestand bestand)
        {
            Profil p = Profilerkennung ? bestand.GibProfil() : null;
            List<Fachobjekt> objekte = Austausch.Auswahl(bestand, Profilerkennung, Sortierung);
            Dictionary<Fachobjekt, string> ids = Austausch.Kennungen(objekte);
            string profil = Kopfwert(bestand, p, out string fbl);
            using (SqlDatenbank db = new SqlDatenbank(Datei, false, protokoll))
            {
                db.Fuehre("BEGIN");
                SchreibeKopf(db, bestand.GibVersion(), fbl, (int)bestand.KoordRefSys, (int)bestand.Hoehensystem, profil);
                Dictionary<Objektart, List<Eigenschaft>> tabellen = new Dictionary<Objektart, List<Eigenschaft>>();
                int i = 0;
                foreach (Fachobjekt fo in objekte)
                {
                    Austausch.PruefeAbbruch(signal);
                    Austausch.MeldeFortschritt(++i, objekte.Count, waechter);
                    Objektart oa = fo.GibObjektart();
                    if (!tabellen.TryGetValue(oa, out List<Eigenschaft> spalten))
                        db.LegeAn(oa, tabellen[oa] = spalten = SqlDatenbank.Spalten(oa, p));
                    db.FuegeEin(oa, spalten, ids[fo], Austausch.Felder(fo, p, ids));
                }
                db.Fuehre("COMMIT");
            }
            SchreibeKonkordanz(objekte, ids);
            Umgebung.Melde(-1, objekte.Count + " Objekte geschrieben: " + Datei, eMeldTyp.Protokoll);
        }
    }

    /// <summary>Writes a data set into a SQLite/SpatiaLite file.</summary>
    public partial class SpatialiteAusgabeKonverter : SQLAusgabeKonverter
    {
        public static AusgabeKonverter Erzeuge(string datei) { return new SpatialiteAusgabeKonverter { Datei = datei }; }
    }
}

namespace Oklabi_NET_Forms
{
    using Oklabi_NET;

    /// <summary>Reads a SQLite/SpatiaLite database written by SpatialiteAusgabeKonverter.</summary>
    public partial class SpatialiteEingabeKonverter : DateiEingabeKonverter
    {
        private DateiAusgabe protokoll;
        private Fortschrittswaechter waechter;
        private Abbruchsignal signal;

        public static SpatialiteEingabeKonverter Erzeuge(string datei) { return new SpatialiteEingabeKonverter { Eingabe = DateiEingabe.Erzeuge(datei) }; }

        public void SetzeAbbruchsignal(CancelButton signal) { this.signal = signal; }
        public void SetzeFortschrittswaechter(Oklabi_NET.ProgressBar waechter) { this.waechter = waechter; }
        public void SetzeProtokoll(DateiAusgabe protokoll) { this.protokoll = protokoll; }

        /// <summary>The head from the table Metadaten, a record per row of each object type's table.</summary>
        internal override List<Kopf> Lies()
        {
            using (SqlDatenbank db = new SqlDatenbank(Eingabe.Pfad, true, protokoll))
            {
                Kopf k = new Kopf();
                string[] spalten;
                foreach (string[] z in db.Lies("SELECT Name, Wert FROM " + SqlDatenbank.Metadaten, out spalten))
                {
                    string w = z[1] ?? "";
                    switch (z[0])
                    {
                        case "version": k.Version = w; break;
                        case "fbl": k.Fbl = w; break;
                        case "profil": k.Profil = w; break;
                        case "anwendung": k.Anwendung = w; break;
                        case "koordRefSys": k.Krs = int.Parse(w, CultureInfo.InvariantCulture); break;
                        case "hoehensystem": k.Hs = int.Parse(w, CultureInfo.InvariantCulture); break;
                    }
                }
                Version v = Austausch.LiesVersion(k.Version);
                List<string[]> tabellen = db.Lies("SELECT name FROM sqlite_master WHERE type = 'table' AND name <> @p0 ORDER BY name", out spalten, SqlDatenbank.Metadaten);
                int i = 0;
                foreach (string tabelle in tabellen.Select(t => t[0]))
                {
                    Austausch.PruefeAbbruch(signal);
                    Austausch.MeldeFortschritt(++i, tabellen.Count, waechter);
                    Objektart oa = Objektart.Gib(tabelle, v);
                    List<string[]> zeilen = db.Lies("SELECT * FROM " + SqlDatenbank.Name(tabelle) + " ORDER BY rowid", out spalten);
                    int id = Array.IndexOf(spalten, SqlDatenbank.Schluessel);
                    if (id < 0) throw new InvalidDataException("Der Tabelle " + tabelle + " fehlt die Spalte " + SqlDatenbank.Schluessel);
                    foreach (string[] z in zeilen)
                    {
                        Satz s = new Satz { Art = tabelle, Id = z[id] };
                        for (int n = 0; n < spalten.Length; n++)
                            if (z[n] != null && n != id)
                                s.Felder.AddRange(SqlDatenbank.Felder(oa == null ? null : oa.Eigenschaft(spalten[n]), spalten[n], z[n]));
                        k.Saetze.Add(s);
                    }
                }
                return new List<Kopf> { k };
            }
        }
    }
}
