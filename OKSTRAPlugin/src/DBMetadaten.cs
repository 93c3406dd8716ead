/*
 * Keeps the per-connection metadata of one PostgreSQL schema holding road data: catalogue version,
 * encoding, dimension, old-format flag and profile name, plus free key-value pairs, all mirrored
 * in a two-column key/value table. Verbinde is the entry point. It binds the connection and checks
 * the schema name, creates the schema and metadata table when missing, and derives service-table
 * flags from the table names. It then reads the metadata rows once per connection, sending
 * reserved keys through Setze and all others through FügeHinzu. Schreibe rebuilds the whole table
 * from those maps, and Löse writes and then resets the state so the next Verbinde reloads. Lazily
 * cached table, view and schema lists feed the existence checks and object-type discovery, while
 * control files and parameter strings fill a separate settings map that is never written back.
 */
using System;
using System.IO;
using System.Text;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using OKSTRAWerkzeug;
using Npgsql;
using Oklabi_NET;
using Version = Oklabi_NET.Version;

namespace OKSTRAPlugin
{
   /// <summary>
   /// DBMetadaten ist an Verbindung und  DBOkstra ist an Metadaten gebunden. 
   /// Jeder Objektarten-Baustein arbeitet in einer Datenbank mit den gleichen Metadaten.
   /// </summary>
   public class DBMetadaten : NavigatorObjekt
   {
      #region Feldliste

      /// <summary>
      /// Defaults that apply until Verbinde reads stored values. Löse puts dimension back to 3 but
      /// leaves kodierung as it was.
      /// </summary>
      private string kodierung = "UTF-8";
      private int dimension    = 3;
      /// <summary>
      /// lookup true means the metadata rows must be read again on the next Verbinde. Changing
      /// Verbindung sets it, and a completed read clears it. create stays true until
      /// SucheDienstTabellen finds the metadata table or Verbinde creates it.
      /// </summary>
      private bool lookup      = true;
      private bool create      = true;
      /// <summary>
      /// Holds the schema name exactly as the DbSchema setter produced it, wrapped in double quotes
      /// when it has capital letters. An empty value means no schema qualifier is used.
      /// </summary>
      private string dbschema  = "";

      /// <summary>
      /// Bei Nutzung der OID-Methode wird diese Sequenz bei der Suche nach freien Schlüsseln angezapft.
      /// </summary>
      private long nächsteKennung = -4711L;

      private DBVerbindung     connection; //Bereits bestehende Datenbankverbindung. Metadaten-Klasse ist untergeordnete Klasse zur Verbindung, nicht umgekehrt. Also keine Zirkel-Referenz.
      private Version          version;
      private bool             withGuid;
      /// <summary>
      /// Set by SucheDienstTabellen from the table names. A stored "altesformat" metadata row read
      /// later in Verbinde can override it.
      /// </summary>
      private bool             legacyFormat;
      /// <summary>
      /// reltab, header and fromto are recomputed from the table list on each SucheDienstTabellen
      /// call. oidseq only caches a successful sequence lookup.
      /// </summary>
      private bool             reltab;
      private bool             oidseq;
      private bool             header;
      private bool             fromto;
      
      /// <summary>
      /// Lazy caches where null means not read yet. LiesSchemanamen, LiesTabellennamen and
      /// LiesSichtnamen each replace their list with a new instance on every call.
      /// </summary>
      private List<string>      schemata     = null;
      private List<string>      tabellen     = null;
      private List<string>      views        = null;
      /// <summary>
      /// mapMeta keeps every non-reserved key with one or more distinct values in insertion order.
      /// mapMetaReserved keeps one value per reserved key. mapMetaUser keeps control-file or
      /// parameter settings, which Schreibe never writes.
      /// </summary>
      private SortedList<string,List<string>> mapMeta       = null;
      private SortedList<string,string>       mapMetaReserved  = null;
      private SortedList<string,List<string>> mapMetaUser    = null;

      /// <summary>
      /// May be null or empty. Setze accepts an empty value only for this key, and a null value
      /// removes it from the written rows.
      /// </summary>
      private string profilname      = null;
      /// <summary>
      /// Meaningful only after LiesTabellennamen has run for the current schema.
      /// </summary>
      private bool srs_tab           = false;
      /// <summary>
      /// Both flags start from environment settings in the constructor and can be overridden
      /// through the properties.
      /// </summary>
      private bool useInternalId     = false;
      private bool useTextPool       = false;

      #endregion Feldliste

      #region Eigenschaften

      public DBVerbindung Verbindung
      {
         get  
         {
            return connection;
         }
         set 
         {
            // Only a different connection object, null included, forces the metadata to be reread.
            // Assigning the same connection again keeps the already loaded values.
            if (connection != value)
            {
               lookup = true; //Neue Verbindung. Der Inhalt der Metatabelle muss neu geholt werden.
            }
            connection = value;
         }
      }
      public Version OkstraVersion
      {
         get 
         {
            return version;
         }
         set
         {
            version = value;
         }
      }
      public string OkstraVersionText
      {
         get 
         {
            // Fallback text when no version is known. Schreibe stores this text under "version",
            // so a database without a version row gets this default written.
            if (version == null) return "OKSTRA-1.015";
            else
               return version.GibText(true);
         }
      }
      public string DbSchemaUnescaped
      {
         // Undoes the quoting added by the DbSchema setter and maps an empty name to "public",
         // giving the plain form that information_schema stores. For example, a stored "\"Netz\""
         // becomes Netz, and an empty name becomes public.
         get
         {
            string schema = DbSchema;
            if (schema.Length > 1 && schema.StartsWith("\"") && schema.EndsWith("\""))
            {
               schema = schema.Substring(1, schema.Length - 2);
            }
            if (schema.Length == 0) schema = "public";
            return schema;
         }
      }
      public string DbSchema
      {
         get 
         {
            if (dbschema != null)
               return dbschema;
            return "";
         }
         // Rejects names starting with pg_ and the name information_schema. Lower-case letters,
         // digits and underscores are allowed, but the first character may not be a digit or
         // underscore. Capital letters are allowed anywhere and cause the whole name to be wrapped
         // in double quotes so PostgreSQL keeps the case. For example, netz stays netz, Netz_1
         // becomes "Netz_1", and 1netz or netz-a throws. An empty value passes unquoted.
         set
         {
            if (value.StartsWith("pg_") || value.ToLower().Equals("information_schema"))
            {
               throw new Exception("Name für neues Datenbankschema ist reserviert: " + value);
            }
            bool ok = true;
            string doublequote = "";
            int i = 0;
            foreach (char c in value.ToCharArray())
            {
               // A capital letter skips the other checks, so a name starting with one, such as
               // Abc, is still accepted.
               if (c >= 'A' && c <= 'Z')
               {
                  doublequote = "\"";
               }
               else
               {
                  // First-character rule: PostgreSQL-style unquoted names here must start with a
                  // letter.
                  if (i == 0)
                  {
                     if ((c >= '0' && c <= '9') || (c == '_'))
                     {
                        ok = false;
                     }
                  }
                  if ((c < 'a' || c > 'z') && (c < '0' || c > '9') && c != '_')
                  {
                     ok = false;
                  }
               }
               // The check runs after each character, so the exception names the value as soon as
               // the first bad character is seen.
               if (!ok)
               {
                  throw new Exception("Name für neues Datenbankschema ist unzulässig: " + value);
               }
               ++i;
            }
            dbschema = doublequote + value + doublequote;
         }
      }


      /// <summary>
      /// Der in den Profildaten stehende Profilname des OKSTRA-Katalogs. 
      /// </summary>
      public string Profilname
      {
         get
         {
            return profilname;
         }
         set
         {
            profilname = value;
         }
      }
      public string Kodierung { get { return kodierung; } set { kodierung = value; } }
      public int Dimension    { get { return dimension; }    set { dimension = value; } }
      public long NächsteKennung
      {
         get { return nächsteKennung; }
         set { nächsteKennung = value; }
      }
      /// <summary>
      /// Every read of this getter changes state, so reading it in a debugger or twice in one
      /// expression uses up keys.
      /// </summary>
      public long InkrementiereKennung
      {
         get { return ++nächsteKennung; }
      }

      public bool MitGuid
      {
         get { return withGuid; }
      }

      public bool  Srs_tab   { get { return srs_tab; }  }

      public bool AltesFormat
      { 
         get { return legacyFormat; }
         set { legacyFormat = value; }
      }

      public bool UseInternalId
      {
         get { return useInternalId; }
         set { useInternalId = value; }
      }
      public bool UseTextPool
      {
         get { return useTextPool; }
         set { useTextPool = value; }
      }

      public bool HatZwischentabelle      { get { return reltab; } }

      /// <summary>
      /// Reads the view list on first use, with no encoding passed.
      /// </summary>
      public bool HatZwischentabellensicht
      {
         get 
         {
            return SichtVorhanden(DBVerbindung.Reltab, null);
         }
      }

      /// <summary>
      /// Bei Nutzung der OID-Methode wird eine Sequenz bei der Suche nach freien Schlüsseln angezapft.
      /// </summary>
      public bool HatOidSequenz
      {
         get 
         {
            // Only a true result is cached. While no sequence exists, each access queries the
            // database again, and a query error is reported through Umgebung.Melde and yields
            // false.
            if (!oidseq)
            {
               try
               {
                  oidseq = SucheOidSequenz();
               }
               catch (Exception exc)
               {
                  Umgebung.Melde(-1, exc.Message, eMeldTyp.Fehler);
               }
            }
            return oidseq;
         }
      }

      /// <summary>
      /// Looks up the sequence by the unquoted schema name and the sequence name, and returns true
      /// only on an exact name match. It returns false when there is no connection or no match. The
      /// finally block closes the reader even after the early return inside the loop.
      /// </summary>
      private bool SucheOidSequenz()
      {
         NpgsqlDataReader result = null;
         try
         {
            if (connection != null)
            {
               string sequenzName = DBVerbindung.OidSequenz;
               result = connection.PGDatenLesen("SELECT sequence_name FROM information_schema.sequences WHERE sequence_schema='" + SqlText(DbSchemaUnescaped) +
                  "' AND sequence_name='" + SqlText(sequenzName) + "';", null);
               if (result.HasRows)
               {
                  while (result.Read())
                  {
                     string tabName = result.GetString(0);
                     if (sequenzName == tabName)
                     {
                        return true;
                     }
                  }
               }
            }
         }
         catch (Exception exc)
         {
            throw new Exception("Fehler bei Suche nach Sequenz für OID: " + exc.Message);
         }
         finally
         {
            if (result != null && !result.IsClosed)
            {
               result.Close();
            }
            result = null;
         }
         return false;
      }
      public bool HatHeader      { get { return header; } }
      public bool HatVonNach     { get { return fromto; } }

      #endregion Eigenschaften

      /// <summary>
      /// Reads the internal-identifier and text-pool flags from the environment settings.
      /// </summary>
      public DBMetadaten():base () 
      {
         useInternalId = Umgebung.GibEinstellung<bool>(eEinstellung.EINstk_DB_NutzeInternenBezeichnerIstWahr);
         useTextPool   = Umgebung.GibEinstellung<bool>(eEinstellung.EINstk_DB_NutzeInternenTextPoolIstWahr);
      }

      /// <summary>
      /// Doubles single quotes so the value can sit inside a quoted SQL string literal, so O'Brien
      /// becomes O''Brien. A null value is returned unchanged.
      /// </summary>
      private static string SqlText(string s)
      {
         return s == null ? s : s.Replace("'", "''");
      }

      /// <summary>
      /// Lists all non-system schemas sorted by name. The returned list is the same instance as the
      /// schemata field, so ErzeugeSchemaDefinition can add to it after creating a schema. Without
      /// a connection the list is empty.
      /// </summary>
      public List<string> LiesSchemanamen(string enc)
      {
         NpgsqlDataReader result = null; 
         schemata = new List<string>();
         try
         {
            if (connection != null)
            {
               result = connection.PGDatenLesen("select schema_name from information_schema.schemata where schema_name not like 'pg_%' and schema_name <> 'information_schema' order by schema_name;", enc);
               if (result.HasRows)
               {
                  while (result.Read())
                  {
                     string s = result.GetString(0);
                     schemata.Add(s);
                  }
               }
            }
         }
         catch (Exception exc)
         {
            throw new Exception("Fehler bei Suche nach Schemanamen: " + exc.Message);
         }
         finally
         {
            if (result != null && !result.IsClosed)
            {
               result.Close();
            }
            result = null;
         }
         return schemata;
      }
      /// <summary>
      /// Tabellen entstehen durch Konversion eines OKSTRA-Datenbestandes.
      /// </summary>
      public void LiesTabellennamen(string enc)
      {
         NpgsqlDataReader result = null; 
         tabellen = new List<string>();
         // Reset first so a spatial_ref_sys flag from an earlier schema does not carry over.
         srs_tab = false;
         try
         {
            if (connection != null)
            {
               result = connection.PGDatenLesen("SELECT table_name FROM information_schema.tables WHERE table_schema='" + SqlText(DbSchemaUnescaped) + "' AND table_type='BASE TABLE';", enc);
               if (result.HasRows)
               {
                  while (result.Read())
                  {
                     string s = result.GetString(0);
                     // spatial_ref_sys only raises srs_tab. Neither it nor pointcloud_formats
                     // enters the table list, so they never count as object types or service
                     // tables.
                     if ("spatial_ref_sys".Equals(s))
                        srs_tab = true;
                     if (!("spatial_ref_sys".Equals(s)) && !("pointcloud_formats".Equals(s)))
                        tabellen.Add(s);
                  }
               }
            }
         }
         catch (Exception exc)
         {
            throw new Exception("Fehler bei Suche nach Tabellennamen: " + exc.Message);
         }
         finally
         {
            if (result != null && !result.IsClosed)
            {
               result.Close();
            }
            result = null;
         }
      }
      /// <summary>
      /// Sichten entstehen in der Datenbank, wenn ohne OKSTRA-Bezug mit QGIS gearbeitet wird.
      /// </summary>
      public void LiesSichtnamen(string enc) 
      {
         NpgsqlDataReader result = null; 
         views = new List<string>();
         try
         {
            if (connection != null)
            {
               // Unlike the table query, this also filters on the current database name.
               result = connection.PGDatenLesen("SELECT table_name FROM information_schema.views WHERE table_schema='" + SqlText(DbSchemaUnescaped) + "' AND table_catalog='" + SqlText(connection.Datenbankname) + "';", enc);
               if (result.HasRows)
               {
                  while (result.Read())
                  {
                     string s = result.GetString(0);
                     views.Add(s);
                  }
               }
            }
         }
         catch (Exception exc)
         {
            throw new Exception("Fehler bei Suche nach Sichtnamen: " + exc.Message);
         }
         finally
         {
            if (result != null && !result.IsClosed)
            {
               result.Close();
            }
            result = null;
         }
      }
      public IEnumerator<string> GibTabellenEnumerator(string enc)
      {
         // Rereads when the list is null or empty, so a schema without tables is queried on every
         // call. TabelleVorhanden rereads only when the list is null.
         if (tabellen == null || tabellen.Count == 0)
         {
            LiesTabellennamen(enc);
            if (tabellen == null) tabellen = new List<String>();
         }
         return tabellen.GetEnumerator() as IEnumerator<string>;
      }
      /// <summary>
      /// Übliche Suche nach Vorhandensein einer Tabelle
      /// </summary>
      /// <param name="name">Tabellenname</param>
      public bool TabelleVorhanden (string name, string enc)
      {
         // An empty list counts as already read. Names are compared case-sensitively, exactly as
         // information_schema returns them.
         if (tabellen == null ) LiesTabellennamen(enc);
         if (tabellen == null ) return false;
         return tabellen.Contains(name);
      }
      /// <summary>
      /// Übliche Suche nach Vorhandensein einer Sicht
      /// </summary>
      /// <param name="name">Sichtname</param>
      public bool SichtVorhanden (string name, string enc)
      {
         if (views == null ) LiesSichtnamen(enc);
         if (views == null ) return false;
         return views.Contains(name);
      }
      /// <summary>
      /// Suche nach Datenbanktabellen, die mit dem OKSTRA-Katalog bekannte Objektart-Namen haben.
      /// </summary>
      public SortedList GibObjektarten(string enc, bool bSuffix)
      {
         // The result is keyed by table name. Service tables (metadata, Reltab, names starting
         // with Reltab, and names both starting and ending with an underscore) map to null. Tables
         // with no configured object type are left out.
         SortedList bst = new SortedList();
         IEnumerator<string> dlist = GibTabellenEnumerator(enc);
         string metaTableName = DBVerbindung.Metadaten;
         string reltabName = DBVerbindung.Reltab;
         while (dlist.MoveNext())
         {
            string tname = dlist.Current;
            if (tname == metaTableName || tname == reltabName || tname.StartsWith(reltabName) || (tname.StartsWith("_") && tname.EndsWith("_")))
            {
               bst.Add(tname, null);
            }
            else
            {
               if (bSuffix) 
               {
                  // The pattern is anchored at the end, so only a run of four or more digits after
                  // the last underscore matches. The text after the last underscore is then decoded as a version. For
                  // example, strasse_10150 splits into strasse and 10150, which DekodiereVersion
                  // reads as x=1, y=015, z=0.
                  Regex rx = new Regex(@".*_\d{4,}$");
                  if (rx.Match(tname).Success)
                  {
                     int last = tname.LastIndexOf("_"); 
                     if (last > 0)
                     {
                        Version v = DekodiereVersion(tname.Substring(last + 1));
                        if (v != null)
                        {
                           Objektart bs = Objektart.Gib(tname.Substring(0, last), v);
                           if (bs != null && bs.IstKonfiguriert())
                           {
                              bst.Add(tname, bs);
                           }
                           // The temporary version is released after the lookup whether or not an
                           // object type was found.
                           v.Vernichte(); 
                        }
                     }
                  }
               }
               else
               {
                  // Without suffixes, each table name is looked up under the version read from the
                  // metadata. Nothing is found while no version is known.
                  Objektart bs = OkstraVersion != null ? Objektart.Gib(tname, OkstraVersion) : null;
                  if (bs != null && bs.IstKonfiguriert())
                  {
                     bst.Add(tname, bs);
                  }
               }
            }
         }
         return bst;
      }

      /// <summary>
      /// Uses its own connection derived from verb and always closes it in finally. In LIKE the
      /// underscore matches any character, so StartsWith re-checks the exact prefix. At least four
      /// characters must follow the prefix before the rest is decoded. Invalid versions are
      /// reported and skipped, and any other error is reported as an event, returning whatever was
      /// collected so far.
      /// </summary>
      public ArrayList gibVersionen(DBVerbindung verb, string reltabPrefix, string encoding)
      {
         ArrayList versionen = new ArrayList();
         DBVerbindung verbindung = null;
         NpgsqlDataReader result = null; 
         try
         {
            verbindung = DBVerbindung.ErzeugePGVerbindung(verb);
            string reltabZiel = reltabPrefix + "_";
            string schema = DbSchemaUnescaped;
            result = verbindung.PGDatenLesen("SELECT table_name FROM information_schema.tables WHERE table_schema='" + SqlText(schema) + "' AND table_type='BASE TABLE' AND table_name LIKE '" + SqlText(reltabZiel) + "%'", encoding);
            if (result.HasRows)
            {
               while (result.Read())
               {
                  string tname = result.GetString(0);
                  if (tname.StartsWith(reltabZiel) && tname.Length > reltabZiel.Length + 3)
                  {
                     tname = tname.Substring(reltabZiel.Length);
                     Version v = DekodiereVersion(tname);
                     if (v == null)
                     {
                        Umgebung.Melde(-1, "Version " + tname + " ist nicht gültig.", eMeldTyp.Fehler);
                     }
                     else
                     {
                        versionen.Add(v);
                     }
                  }
               }
            }
         }
         catch (Exception exc)
         {
            Umgebung.Melde(-1, exc.Message, eMeldTyp.EREIGNIS);
         }
         finally
         {
            if (result != null && !result.IsClosed)
            {
               result.Close();
            }
            result = null;
            if (verbindung != null)
            {
               verbindung.SchließePG();
            }
            verbindung = null;
         }
         return versionen;
      }
      public SortedList gibObjektarten(DBVerbindung verb, Version vers, string reltabPrefix, bool bKeyTable, string encoding)
      {
         SortedList bst = new SortedList();
         if (vers == null || verb == null) return bst;
         // Dots are removed from the version text, so a text of 1.015 gives the postfix _1015,
         // which every matching table name must end with.
         string postfix = "_" + vers.GibText().Replace(".","");
         DBVerbindung verbindung = null;
         NpgsqlDataReader result = null; 
         try
         {
            verbindung = DBVerbindung.ErzeugePGVerbindung(verb);
            string schema = DbSchemaUnescaped;
            result = verbindung.PGDatenLesen("SELECT table_name FROM information_schema.tables WHERE table_schema='" + SqlText(schema) + "' AND table_type='BASE TABLE' AND table_name LIKE '%" + SqlText(postfix) + "'", encoding);
            if (result.HasRows)
            {
               while (result.Read())
               {
                  string tname = result.GetString(0);
                  if (!tname.StartsWith(reltabPrefix))
                  { 
                     // Stripping the postfix leaves the object-type name. Only instantiable types
                     // are kept, and key tables only when bKeyTable is set. The result is keyed by
                     // the type's own name, not the table name.
                     tname = tname.Substring(0, tname.Length - postfix.Length);
                     Objektart bs = Objektart.Gib(tname, vers);
                     if (bs != null && bs.IstKonfiguriert())
                     {
                        if (bs.IstInstanzierbar() && (bKeyTable || !bs.IstSchluesseltabelle()))
                        {
                           bst.Add(bs.GibName(), bs);
                        }
                     }
                     else
                     {
                        Umgebung.Melde(-1, "Objektart " + tname + " ist ungültig.", eMeldTyp.Fehler);
                     }
                  }
                  else
                  {
                     // Tables starting with the Reltab prefix are listed under the prefix itself
                     // with no object type.
                     bst.Add(reltabPrefix, null);
                  }
               }
            }
         }
         catch (Exception exc)
         {
            Umgebung.Melde(-1, exc.Message, eMeldTyp.EREIGNIS);
         }
         finally
         {
            if (result != null && !result.IsClosed)
            {
               result.Close();
            }
            result = null;
            if (verbindung != null)
            {
               verbindung.SchließePG();
            }
            verbindung = null;
         }
         return bst;
      }

      private void SucheDienstTabellen(string enc)
      {
         // All flags are reset before scanning, so each call reflects only the current table list.
         // GibTabellenEnumerator reads that list if needed.
         create = true;
         reltab = false;
         header = false;
         fromto = false;
         legacyFormat = false;
         try
         {
            string metaTableName = DBVerbindung.Metadaten;
            string reltabName = DBVerbindung.Reltab;
            string headerName = DBVerbindung.Kopfdaten;
            string fromtoName = DBVerbindung.VonNach;
            IEnumerator<string> enumerator = GibTabellenEnumerator(enc);
            while (enumerator.MoveNext())
            {
               string tname = enumerator.Current;
               // The exact-name checks run before the prefix test, so the plain Reltab table sets
               // reltab, while a Reltab name followed by an underscore and 4 or 5 digits sets
               // legacyFormat.
               if (tname == metaTableName)
               {
                  create = false;
               }
               else if (tname == headerName)
               {
                  header = true;
               }
               else if (tname == fromtoName)
               {
                  fromto = true;
               }
               else if (tname == reltabName)
               {
                  reltab = true;
               }
               else if (tname.StartsWith(reltabName) && new Regex(reltabName + @"_\d{4,5}").Match(tname).Success)
               {
                  legacyFormat = true;
               }
            }
         }
         catch (Exception exc)
         {
            throw new Exception("Fehler bei Suche nach Diensttabellen: " + exc.Message);
         }
      }
      /// <returns>Liefert true, wenn eine Versionsinformation gefunden wird. Gibt im Abfrageformat an, ob es ein altes Format ist.</returns> 
      public bool Verbinde(DBVerbindung verb, ref string enc)
      {
         // enc starts from the current Kodierung and is replaced by a stored "kodierung" row. The
         // caller uses it for later reads.
         enc = Kodierung;
         bool retVal  = false;
         // Assigning through the property sets lookup when the connection changes. Going through
         // the DbSchema setter validates and quotes verb.Schema, and throws on a bad name before
         // any SQL runs.
         Verbindung  = verb;
         Verbindung.DBMetadaten = this;
         DbSchema    = verb.Schema;
         if (connection != null)
         {
            // Order matters here. The schema must exist before the table scan, and the scan
            // decides whether the metadata table must be created.
            ErzeugeSchemaDefinition(verb, null);
            bool gelesenesFormat = legacyFormat;
            SucheDienstTabellen(enc);
            if (!lookup) legacyFormat = gelesenesFormat;
            string sql;
            int iret;
            if (create)
            {
               sql = ErzeugeMetadatenDefinition(enc);
               iret = connection.PGDatenÄndern(sql);
               if (iret < 0)
               {
                  throw new Exception("Fehler beim Erzeugen der Metadaten-Tabelle");
               }
               create = false;
               // Rereads the names so the new metadata table appears in the cached list.
               LiesTabellennamen(enc);
            }
            // Runs only once per connection, and returns true only when this call read a valid
            // version row. Calling it again on the same connection returns false even though
            // OkstraVersion stays set.
            if (lookup)
            {
               NpgsqlDataReader result = null;
               try
               {
                  sql = string.Format("SELECT KEY, VALUE FROM {0};", GibTabelle(DBVerbindung.Metadaten));
                  result = verb.PGDatenLesen(sql, enc);
                  // iret is reused as a bit mask of reserved keys already seen: 1 version, 2
                  // dimension, 4 altesformat, 8 kodierung and 16 profilname. A set bit marks a
                  // repeated key as doppelt.
                  iret = 0;
                  string key = "";
                  string val = "";
                  if (result != null && result.HasRows)
                  {
                     while (result.Read())
                     {
                        if (!result.IsDBNull(0) && !result.IsDBNull(1))
                        {
                           key = result.GetString(0);
                           val = result.GetString(1);
                           if (key != null && val != null)
                           {
                              // Keys are matched in lower case, while values keep their original
                              // spelling.
                              key = key.ToLower();
                              bool doppelt = false;
                              if (key == "version")
                              {
                                 if ((iret & 1) != 0) doppelt = true;
                                 iret |= 1;
                                 // The first occurrence becomes OkstraVersion and is stored in its
                                 // normalised text form. A repeat must decode to an equal version
                                 // or the read fails. A repeat is only compared when the first
                                 // value was valid, and the repeat's own object is released.
                                 Version vers = DekodiereVersion(val);
                                 if (!doppelt)
                                 {
                                    OkstraVersion = vers;
                                    retVal = OkstraVersion != null;
                                    if (retVal)
                                       Setze(key, OkstraVersion.GibText(true));
                                 }
                                 if (doppelt && retVal)
                                 {
                                    if (vers == null || !vers.IstGleich(OkstraVersion)) throw new Exception("Version ist zu oft angegeben");
                                 }
                                 if (doppelt && vers != null)
                                    vers.Vernichte();
                              }
                              else if (key == "dimension")
                              {
                                 if ((iret & 2) != 0) doppelt = true;
                                 iret |= 2;
                                 int dim = -1;
                                 // Only the exact texts 2 and 3 are accepted. Any other text
                                 // throws, even on the first occurrence.
                                 if (val == "2") dim = 2;
                                 else if (val == "3") dim = 3;
                                 else throw new Exception("Parameter dimension ist falsch angegeben in Metadaten: " + val);
                                 if (!doppelt)
                                 {
                                    dimension = dim;
                                    Setze(key, dimension.ToString());
                                 }
                                 if (doppelt && dim != dimension) throw new Exception("Dimension ist zu oft angegeben");
                              }
                              else if (key == "altesformat")
                              {
                                 if ((iret & 4) != 0) doppelt = true;
                                 iret |= 4;
                                 bool alt = false;
                                 string s = val.ToLower();
                                 // Case-insensitive yes/no spellings are accepted and stored
                                 // normalised as ja or nein, so a value of T becomes "ja".
                                 if (s == "1" || s == "j" || s == "t" || s == "true" || s == "ja") alt = true;
                                 else if (s == "0" || s == "n" || s == "f" || s == "false" || s == "nein") alt = false;
                                 else throw new Exception("Parameter Formatflagge ist falsch angegeben in Metadaten: " + val);
                                 if (!doppelt)
                                 {
                                    legacyFormat = alt;
                                    Setze(key, legacyFormat ? "ja" : "nein");
                                 }
                                 if (doppelt && alt != legacyFormat) throw new Exception("Formatflagge ist zu oft angegeben");
                              }
                              else if (key == "kodierung")
                              {
                                 if ((iret & 8) != 0) doppelt = true;
                                 iret |= 8;
                                 string encoding = val;
                                 if (!doppelt)
                                 {
                                    // The first stored encoding is passed back to the caller
                                    // through enc and becomes the Kodierung used later by
                                    // Schreibe.
                                    enc = val;
                                    kodierung = val;
                                    Setze(key, val);
                                 }
                                 if (doppelt && kodierung != encoding)
                                    throw new Exception("Kodierung ist zu oft angegeben");
                              }
                              else if (key == "profilname")
                              {
                                 if ((iret & 16) != 0) doppelt = true;
                                 iret |= 16;
                                 string kat = val;
                                 if (!doppelt)
                                 {
                                    profilname = val;
                                    Setze(key, val);
                                 }
                                 if (doppelt && profilname != kat)
                                    throw new Exception("Profilname ist zu oft angegeben");
                              }
                              else
                              {
                                 // Any other key goes to mapMeta, where an identical key/value
                                 // pair seen twice throws.
                                 FügeHinzu(key, val);
                              }
                           }
                        }
                     }
                  }
               }
               finally
               {
                  // The reader is closed even when a bad row aborts the read. lookup then stays
                  // true, so the next Verbinde reads again.
                  if (result != null)
                  {
                     result.Close();
                  }
                  result = null;
               }
               lookup = false;
            }
         }
         return retVal;
      }
      /// <summary>
      /// Sucht die im OKSTRA-Katalog definierte Version
      /// </summary>
      public static Version DekodiereVersion(string val)
      {
         // Dots are removed first. The text before the first hyphen names the model, with a
         // default model name when there is no hyphen. In the rest, the first digit is x, the next
         // three are y and anything after is z (0 when absent). For example, OKSTRA-1.015 becomes
         // model OKSTRA with x=1, y=015 (15) and z=0. At least four characters must follow the
         // hyphen, because Substring runs before the try block.
         string s = val.Replace(".", "");
         int idx = s.IndexOf("-");
         string modellName = idx >= 0 ? s.Substring(0, idx) : "OKSTRA";
         string num = idx >= 0 ? s.Substring(idx + 1) : s;
         string x   = num.Substring(0, 1);
         string y   = num.Substring(1, 3);
         string z   = "0";
         if (num.Length > 4) z = num.Substring(4);
         int year   = 15;
         int rev    = 0;
         try
         {
            int ix = int.Parse(x);
            year   = int.Parse(y);
            rev    = int.Parse(z);
            Version version = Version.Erzeuge(ix, year, rev, Fachmodell.Gib(modellName));
            // A version whose text contains "?" is treated as unknown, released and returned as
            // null. Number-parse errors also end in null.
            if (version.GibText().IndexOf("?") >= 0)
            {
               version.Vernichte();
               return null;
            }
            return version;
         }
         catch (Exception exc)
         {
            string tmp = exc.Message;
         }
         return null;
      }
      /// <summary>
      /// Setzt den Wert zu einem reservierten Schlüssel. Ein null-Wert entfernt den Schlüssel.
      /// </summary>
      private void Setze(string key, string val)
      {
         // Only the five reserved keys are accepted. An empty value is allowed only for
         // profilname, and a null value removes the key, so Schreibe writes no row for it.
         if (key == null || key.Trim().Length == 0) 
         {
            throw new Exception("Leerer Metadaten-Schlüssel ist nicht zugelassen");
         }
         if (val == null || val.Trim().Length == 0)
         {
            if (key != "profilname")
            {
               throw new Exception("Leerer Metadaten-Wert zu Schlüssel " + key + " ist nicht zugelassen");
            }
         }
         if (key != "version" && key != "kodierung" && key != "dimension" && key != "altesformat" && key != "profilname")
         {
            throw new Exception("Metadaten-Schlüssel " + key + " ist kein reservierter Eintrag");
         }
         if (mapMetaReserved == null)
         {
            mapMetaReserved = new SortedList<string,string>();
         }
         if (val != null)
         {
            mapMetaReserved[key] = val;
         }
         else if (mapMetaReserved.ContainsKey(key)) 
         {
            mapMetaReserved.Remove(key);
         }
      }

      /// <summary>
      /// Fügt Schlüssel-Wert-Paar hinzu. Das Paar darf nicht bereits vorhanden sein.
      /// </summary>
      public void FügeHinzu(string key, string val)
      {
         if (key == null || key.Trim().Length == 0) 
         {
            throw new Exception("Leerer Metadaten-Schlüssel ist nicht zugelassen");
         }
         if (val == null || val.Trim().Length == 0)
         {
            if (key != "profilname")
            {
               throw new Exception("Leerer Metadaten-Wert zu Schlüssel " + key + " ist nicht zugelassen");
            }
         }
         // The && binds tighter than the ||, so the test rejects exactly version, kodierung,
         // dimension and altesformat. profilname is accepted here as a free key.
         if (key == "version" || key == "kodierung" || key == "dimension" || key == "altesformat" && key != "profilname")
         {
            throw new Exception("Metadaten-Schlüssel " + key + " ist reserviert");
         }
         if (mapMeta == null)
         {
            mapMeta = new SortedList<string, List<string>>();
         }
         if (!mapMeta.ContainsKey(key))
         {
            List<string> tba = new List<string>();
            // A null value is stored as an empty string. The duplicate check uses the raw value,
            // so a pair already present throws instead of being added twice.
            tba.Add(val != null ? val : "");
            mapMeta.Add(key, tba);
         }
         else if (!mapMeta[key].Contains(val))
         {
            mapMeta[key].Add(val != null ? val : "");
         }
         else
         {
            throw new Exception("Metadaten-Schlüssel " + key + ", Wert " + val + " wird mehrfach benutzt");
         }
      }
      /// <summary>
      /// Schreibt beim Beenden neue Hinzufügungen nachträglich in die Datenbank
      /// </summary>
      /// <returns>true, wenn korrekt geschrieben. false, wenn keine Verbindung besteht</returns>
      public bool Schreibe(string enc)
      {
         string en = enc;
         if (connection == null) return false;
         // Calling Verbinde first loads any stored rows that have not been read yet and makes sure
         // the table exists. Without it, the DELETE below would drop rows never read into the
         // maps.
         Verbinde(connection, ref en);
         if (connection == null) return false;
         string tname = GibTabelle(DBVerbindung.Metadaten);
         // The whole table is rebuilt in one batch: delete everything, then insert the reserved
         // values and then every free pair. It runs as a single PGDatenÄndern call, and a negative
         // result means failure.
         string sql = "DELETE FROM " + tname + ";\n";
         // The reserved values are refreshed from the current properties. This also creates
         // mapMetaReserved, which the loop below needs. A null profilname removes that key, so no
         // profilname row is written.
         Setze("version", OkstraVersionText);
         Setze("kodierung", Kodierung);
         Setze("dimension", dimension.ToString());
         Setze("altesformat", AltesFormat ? "ja": "nein");
         Setze("profilname", profilname);
         foreach (KeyValuePair<string,string> paar in mapMetaReserved)
         {
            if (paar.Value != null)
            {
               sql += "INSERT INTO " + tname + " (KEY, VALUE) VALUES ('" + SqlText(paar.Key) + "','" + SqlText(paar.Value) + "');\n";
            }
         }
         if (mapMeta != null)
         {
            foreach (KeyValuePair<string, List<string>> paar in mapMeta)
            {
               foreach (string s in paar.Value)
               {
                  if (paar.Value != null)
                  {
                     sql += "INSERT INTO " + tname + " (KEY, VALUE) VALUES ('" + SqlText(paar.Key) + "','" + SqlText(s) + "');";
                  }
               }
            }
         }
         int iret = connection.PGDatenÄndern(sql);
         if (iret < 0)
         {
            throw new Exception("Fehler beim Befüllen der Metadaten-Tabelle");
         }
         return true;
      }

      public void Löse(string enc)
      {
         // Writes while the connection is still set, then clears it. Setting Verbindung to null
         // forces the next Verbinde to reread the metadata, and clearing tabellen forces a fresh
         // table scan. The view and schema caches and the reserved and user maps keep their
         // contents, while the free pairs are cleared so the next Verbinde reads them again.
         Schreibe(enc);
         Verbindung = null;
         OkstraVersion = null;
         dimension = 3;
         legacyFormat = false;
         lookup = true;
         create = true;
         tabellen = null;
         mapMeta = null;
      }
      /// <summary>
      /// Wenn ein neues Schema gewünscht wurde, wird geprüft, ob es bereits existiert. Existiert es bisher nicht, wird es angelegt.
      /// </summary>
      private bool ErzeugeSchemaDefinition(DBVerbindung verb, string ENCODING)
      {
         string schema = DbSchema;
         // The default and public schemas are never created. Otherwise the name is looked for in
         // both its quoted and unquoted forms, since information_schema lists names without
         // quotes.
         if (schema.Length == 0 || schema.Equals("public")) return true;
         LiesSchemanamen(ENCODING);
         if (schemata.Contains(schema) || schemata.Contains(schema.Replace("\"", "")))
         {
            //Schema lag schon vorher vor. Dann können wir uns die Erzeugung sparen.
            return true;
         }
         // The new schema is owned by the connection's user. On failure a message box is shown and
         // false is returned. On success the name is added to the schema cache so the next check
         // finds it.
         string sql = string.Format("CREATE SCHEMA {1} AUTHORIZATION {2};{0}", "\n", schema, verb.Benutzername);
         if (verb.PGDatenÄndern(sql) < 0)
         {
            OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Erzeugung des Datenbankschemas " + schema, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
            return false;
         }
         schemata.Add(schema);
         return true;
      }

      private string ErzeugeMetadatenDefinition(string ENCODING)
      {
         string tname = GibTabelle(DBVerbindung.Metadaten);
         // Sets the client encoding for the batch and then creates the table with two NOT NULL
         // text columns. Quotes in the encoding are doubled, and {1} supplies the line breaks.
         return string.Format(
              "SET client_encoding = '{0}';" +
            "{1}" +
            "CREATE TABLE {2} " +
            "({1}" +
            "    KEY text NOT NULL ," +
            "{1}" +
            "    VALUE text NOT NULL " +
            "{1});", SqlText(ENCODING), "\n", tname);
      }
      public List<string> GibBenutzerEinstellung(string name)
      {
         // Keys are stored in lower case by the readers, so name must be lower case to match.
         // Unknown names give a new empty list, while known names give the stored list itself.
         if (mapMetaUser == null || !mapMetaUser.ContainsKey(name))
         {
            return new List<string>();
         }
         return mapMetaUser[name];
      }

      public bool LiesSteuerdatei(string fileName)
      {
         // One key=value per line. A # starts a comment, and a # at the very start drops the whole
         // line. The key is trimmed and lowered, and the value is trimmed. Bad lines are reported
         // and skipped, reading continues, and the result becomes false. For example, "Schema =
         // Netz # x" yields key schema and value Netz.
         bool retVal = true;
         FileInfo info = new FileInfo(fileName);
         if (!info.Exists) 
         {
            Umgebung.Melde(-1, "Steuerdatei " + fileName + " kann nicht gefunden werden.", eMeldTyp.Fehler); 
            return false;
         }
         StreamReader r = new StreamReader(info.FullName, Encoding.Default);
         if (mapMetaUser == null)
         {
            // Earlier settings are discarded, so each file replaces the whole settings map.
            mapMetaUser = new SortedList<string,List<string>>();
         }
         else
         {
            mapMetaUser.Clear();
         }
         string  key;
         string  val;
         string s;
         int i;
         int lineNr = 0;
         while ((s = r.ReadLine()) != null)
         {
            ++lineNr;
            i = s.IndexOf("#");
            if (i == 0) continue;
            if (i > 0)
            {
               s = s.Substring(0, i).Trim();
            }
            else
            {
               s = s.Trim();
            }

            if (s.Length == 0) continue;
            i = s.IndexOf("=");
            // An = in the first position also counts as missing, so a line such as "=x" is
            // reported as having no equals sign.
            if (i <= 0) 
            {
               Umgebung.Melde(-1, "Steuerdatei " + fileName + ", Zeile " + lineNr.ToString() + " enthält kein Gleichheitszeichen.", eMeldTyp.Fehler); 
               retVal = false;
               continue;
            }

            key = s.Substring(0, i).Trim().ToLower();
            val = s.Substring(i + 1).Trim();
            if (key.Length == 0) 
            {
               Umgebung.Melde(-1, "Steuerdatei " + fileName + ", Zeile " + lineNr.ToString() + " enthält leeren Schlüssel.", eMeldTyp.Fehler); 
               retVal = false;
               continue;
            }
            if (val.Length == 0)
            {
               Umgebung.Melde(-1, "Steuerdatei " + fileName + ", Zeile " + lineNr.ToString() + " enthält leeren Wert.", eMeldTyp.Fehler); 
               retVal = false;
               continue;
            }
            string readScript = "";
            bool readedScript = false;
            if (key == "schema")
            {
               // Besides being stored, a schema value goes through the DbSchema setter, which
               // throws on an invalid name and ends the read.
               DbSchema = val;
            }
            else if (key == "sqlscript" || key == "initscript")
            {
               // For these keys the value is a path, and the script file's contents are stored in
               // place of the path. A missing or unreadable script is reported and the line
               // skipped.
               FileInfo infoScript = new FileInfo(val);
               if (!infoScript.Exists)
               {
                  Umgebung.Melde(-1, "Steuerdatei " + fileName + ", Zeile " + lineNr.ToString() + " Skript kann nicht gefunden werden.", eMeldTyp.Fehler); 
                  retVal = false;
                  continue;
               }
               StreamReader rsc = new StreamReader(infoScript.FullName, Encoding.Default);
               try
               {
                  readScript = rsc.ReadToEnd();
                  readedScript = true;
                  Umgebung.Melde(-1, "Skript gelesen " + val, eMeldTyp.Information);
               }
               catch (Exception exc)
               {
                  Umgebung.Melde(-1, "Steuerdatei " + fileName + ", Zeile " + lineNr.ToString() + " Fehler beim Lesen des Skripts. " + exc.Message, eMeldTyp.Fehler);
                  retVal = false;
                  continue;
               }
            }

            // Values for a key collect in file order. The duplicate test compares against the raw
            // value, so a repeated plain pair is reported.
            if (!mapMetaUser.ContainsKey(key))
            {
               List<string> tba = new List<string>();
               tba.Add(readedScript ? readScript : val);
               mapMetaUser.Add(key,  tba);
            }
            else if (!mapMetaUser[key].Contains(val))
            {
               mapMetaUser[key].Add(readedScript ? readScript : val);
            }
            else
            {
               Umgebung.Melde(-1, "Steuerdatei " + fileName + ", Zeile " + lineNr.ToString() + " Schlüssel " + key + ", Wert " + val + " wird mehrfach benutzt", eMeldTyp.Fehler);
               retVal = false;
            }
         }
         return retVal;
      }
      public bool LiesSteuerparameter(string parms)
      {
         // Blank input returns false without touching the stored settings.
         if (parms == null || parms.Trim().Length == 0) return false;
         // Splitting on \n alone is enough, because the later Trim removes a trailing \r from
         // Windows line ends. Otherwise the same line rules as LiesSteuerdatei apply, with
         // messages citing the element number and the raw text.
         string[] ar = parms.Split("\n".ToCharArray());
         if (ar.Length == 0) return false;
         bool retVal = true;
         if (mapMetaUser == null)
         {
            mapMetaUser = new SortedList<string,List<string>>();
         }
         else
         {
            mapMetaUser.Clear();
         }
         string key;
         string val;
         string s;
         int i;
         int lineNr = 0;
         foreach (string s1 in ar) 
         {
            s = s1;
            ++lineNr;
            i = s.IndexOf("#");
            if (i == 0) continue;
            if (i > 0)
            {
               s = s.Substring(0, i).Trim();
            }
            else
            {
               s = s.Trim();
            }

            if (s.Length == 0) continue;
            i = s.IndexOf("=");
            if (i <= 0) 
            {
               Umgebung.Melde(-1, "Steuerparameter Nummer " + lineNr.ToString() + " \"" + s1 + "\" enthält kein Gleichheitszeichen.", eMeldTyp.Fehler); 
               retVal = false;
               continue;
            }

            key = s.Substring(0, i).Trim().ToLower();
            val = s.Substring(i + 1).Trim();
            if (key.Length == 0) 
            {
               Umgebung.Melde(-1, "Steuerparameter Nummer " + lineNr.ToString() + " \"" + s1 + "\" enthält leeren Schlüssel.", eMeldTyp.Fehler); 
               retVal = false;
               continue;
            }
            if (val.Length == 0)
            {
               Umgebung.Melde(-1, "Steuerparameter Nummer " + lineNr.ToString() + " \"" + s1 + "\" enthält leeren Wert.", eMeldTyp.Fehler); 
               retVal = false;
               continue;
            }
            string readScript = "";
            bool readedScript = false;
            if (key == "schema")
            {
               DbSchema = val;
            }
            else if (key == "sqlscript" || key == "initscript")
            {
               FileInfo infoScript = new FileInfo(val);
               if (!infoScript.Exists)
               {
                  Umgebung.Melde(-1, "Steuerparameter Nummer " + lineNr.ToString() + " \"" + s1 + "\" Skript kann nicht gefunden werden.", eMeldTyp.Fehler); 
                  retVal = false;
                  continue;
               }
               StreamReader rsc = new StreamReader(infoScript.FullName, Encoding.Default);
               try
               {
                  readScript = rsc.ReadToEnd();
                  readedScript = true;
                  Umgebung.Melde(-1, "Skript gelesen " + val, eMeldTyp.Information);
               }
               catch (Exception exc)
               {
                  Umgebung.Melde(-1, "Steuerparameter Nummer " + lineNr.ToString() + " \"" + s1 + "\" Fehler beim Lesen des Skripts. " + exc.Message, eMeldTyp.Fehler);
                  retVal = false;
                  continue;
               }
            }

            if (!mapMetaUser.ContainsKey(key))
            {
               List<string> tba = new List<string>();
               tba.Add(readedScript ? readScript : val);
               mapMetaUser.Add(key,  tba);
            }
            else if (!mapMetaUser[key].Contains(val))
            {
               mapMetaUser[key].Add(readedScript ? readScript : val);
            }
            else
            {
               Umgebung.Melde(-1, "Steuerparameter Nummer " + lineNr.ToString() + " Schlüssel " + key + ", Wert " + val + " wird mehrfach benutzt", eMeldTyp.Fehler);
               retVal = false;
            }
         }
         return retVal;
      }
      
      public string GibTabelle(string tab)
      {
         // When a schema is set, the result is schema.table, with both parts passed through
         // Okstra2Db.EscapeName. Otherwise the table name alone is escaped.
         if (dbschema != null && dbschema.Length != 0)
         {
            return Okstra2Db.EscapeName(dbschema, true) + "." + Okstra2Db.EscapeName(tab, true);
         }
         return Okstra2Db.EscapeName(tab, true);
      }
   }
}
