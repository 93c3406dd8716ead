/***************************************
 * PostgreSQL-Datenbank-Verbindung
 * - Sind alle Daten in der Konfigurationsdatei korrekt gesetzt,
 *   dann luft alles prima. Fehlt aber z.B. der User oder ist er
 *   unbekannt, kann die DB trotzdem geffnet werden, denn die
 *   Parameter knnen/ssen beim ffnen eingegeben werden.
 ***************************************/
using System;
using System.IO;
using System.Data;
using System.Threading;

using System.Collections.Generic;

using Npgsql;

using Oklabi_NET;
using OKSTRAWerkzeug;

namespace OKSTRAPlugin
{
    /// <summary>
    /// Each instance holds at most one Npgsql connection, the reader last returned by PGDatenLesen
    /// and the current transaction. The constructor is private, so instances come only from
    /// GibPGVerbindung, the ErzeugePGVerbindung factories and PGÖffneNeu. The parameter dialog, the
    /// open-connection counters and the mutex are static, so every instance shares them.
    /// </summary>
    public class DBVerbindung
    {
        /// <summary>
        /// Shared by all instances. It serializes opening and closing connections, the counter
        /// updates and writes to the SQL log. A single writer is often handed to several instances,
        /// so those writes must not interleave.
        /// </summary>
        private static Mutex _connectionGuard = new Mutex();
        /// <summary>
        /// Connections currently opened through this class. ÖffnePGVerbindung increments it after
        /// every successful Open, including automatic reopens, and SchließePG decrements it, both
        /// while holding _connectionGuard.
        /// </summary>
        private static int _open_count = 0;
        /// <summary>
        /// Highest value _open_count has reached; it is raised in ÖffnePGVerbindung and never
        /// lowered.
        /// </summary>
        private static int _max_open_count = 0;

        private NpgsqlConnection pgVerbindung;
        /// <summary>
        /// Npgsql allows only one open reader per connection, so every statement method closes this
        /// reader before it runs its own command.
        /// </summary>
        private NpgsqlDataReader pg_datenleser;

        private NpgsqlTransaction pg_transaktion;
        /// <summary>
        /// Set by BeginneTransaktion and cleared by Commit and Rollback. PGDatenÄndern and
        /// PGDatenLöschen attach their commands to pg_transaktion only while this flag is true.
        /// </summary>
        private bool pg_transaktionAktiv;

        /// <summary>
        /// Set on the first ÖffnePGVerbindung call, so PGInitialisiere sets up the number format
        /// and the first connection object only once per instance.
        /// </summary>
        private bool pg_initialisiert;

        private bool bVerbose;
        private bool bUseThreads;

        /// <summary>
        /// SQL log writer. ErzeugePGVerbindung and PGÖffneNeu hand the same writer to the copies
        /// they create. Protokolliere drops the reference after a failed write.
        /// </summary>
        private StreamWriter protokoll;

        private DBMetadaten metadaten;

        /// <summary>
        /// Static, so the parameters entered in the dialog, or copied there in batch mode, are
        /// reused by every later PGÖffne(bool) call on any instance.
        /// </summary>
        private static DBParameter db_parameter = new DBParameter();
        /// <summary>
        /// Names resolved elsewhere, for example through DBMetadaten.GibTabelle; the static
        /// properties in the Statics region expose them.
        /// </summary>
        private static string reltab = "zwischentab";
        private static string metadata = "metadaten";
        private static string oidgen = "_oidgen_";
        private static string header = "_kopfdaten_";
        private static string fromto = "_vonnach_";


        /// <summary>
        /// These connection parameters are filled by PGVerbinde, by PGÖffne(bool) and by the
        /// factories. PGVerbindung reuses them when it reopens a closed connection.
        /// </summary>
        private string pg_server = "";
        private string pg_datenbank = "";
        private string pg_schema = "";
        private int    pg_port = 5432;
        private string pg_username = "";
        private string pg_password = "";

        // Zahlenformat für die PostgreSQL-Datenbank.
        private System.Globalization.NumberFormatInfo pg_dbZahlenFormat = new System.Globalization.NumberFormatInfo();

        // Hält immer die letzte Fehlermeldung bzgl. Postgres
        // (leer = alles in Ordnung).
        private string pg_fehlermeldung = "";

        /// <summary>
        /// Command timeout in seconds, applied to every command in PGDatenLesen, PGDatenÄndern and
        /// PGDatenLöschen.
        /// </summary>
        private int timeout = 300;

        private DBVerbindung()
        {
        }

        /// <summary>
        /// Commit, Rollback and GetStatement never reset this value, so it can still show an older
        /// error after they run.
        /// </summary>
        public string LetztePGFehlermeldung { get { return pg_fehlermeldung; } }

        public bool Verbose { get { return bVerbose; } set { bVerbose = value; } }

        public int Timeout { get { return timeout; } set { timeout = value; } }

        /// <summary>
        /// Gibt den Zaehler der offenen Datanbank-Verbindungen zurueck.
        /// </summary>
        /// <returns>Anzahl der offenen DB-Verbindungen</returns>
        public static int OpenCount
        {
            get { return _open_count; }
        }

        public static int MaxOpenCount
        {
            get { return _max_open_count; }
        }

        public StreamWriter Protokoll
        {
            get { return protokoll; }
            // Closes the previous writer before storing the new one. Copies created by
            // ErzeugePGVerbindung or PGÖffneNeu can share that writer, so replacing it here also
            // closes their log. AutoFlush makes each logged statement reach the stream as soon as
            // it is written.
            set
            {
                if (protokoll != null)
                {
                    protokoll.Close();
                }
                protokoll = value;
                if (protokoll != null)
                {
                    protokoll.AutoFlush = true;
                }
            }
        }

        public DBMetadaten DBMetadaten
        {
            get
            {
                // Creates an empty metadata object bound to this connection on first access when
                // none was assigned.
                if (metadaten == null)
                {
                    metadaten = new DBMetadaten();
                    metadaten.Verbindung = this;
                }
                return metadaten;
            }
            set { metadaten = value; }
        }

        public DBParameter DBParameter { get { return db_parameter; } }

        public string Beschreibung
        {
            get
            {
                // Fields that are null or blank show as "<unbekannt>". The schema is appended only
                // when it is set and is not "public". For example, database "strassen", an empty
                // server and schema "public" give "Datenbank strassen, Server <unbekannt>".
                return "Datenbank "
                    + (pg_datenbank != null && pg_datenbank.Trim().Length > 0 ? pg_datenbank : "<unbekannt>")
                    + ", Server "
                    + (pg_server != null && pg_server.Trim().Length > 0 ? pg_server : "<unbekannt>")
                    + (pg_schema != null && pg_schema.Trim().Length > 0 && pg_schema != "public" ? ", Schema " + pg_schema : "");
            }
        }

        public string Servername { get { return pg_server; } }

        public string Datenbankname { get { return pg_datenbank; } }

        public int Portnummer { get { return pg_port; } }

        public string Benutzername { get { return pg_username; } }

        public string Passwort { get { return pg_password; } }

        public string Schema { get { return pg_schema; } }

        public bool UseThreads { get { return bUseThreads; } set { bUseThreads = value; } }

        public static DBVerbindung GibPGVerbindung
        {
            get
            {
                // Every read returns a new, unopened instance with default parameters.
                return new DBVerbindung();
            }
        }

        /// <summary>
        /// Copies the parameters, metadata, log writer and flags of v. A new connection is opened
        /// only when v has a connection object, whether or not that object is open.
        /// </summary>
        public static DBVerbindung ErzeugePGVerbindung(DBVerbindung v)
        {
            DBVerbindung verb = new DBVerbindung();
            if (v != null)
            {
                verb.metadaten = v.metadaten;

                verb.pg_server = v.pg_server;
                verb.pg_datenbank = v.pg_datenbank;
                verb.pg_schema = v.pg_schema;
                verb.pg_port = v.pg_port;
                verb.pg_username = v.pg_username;
                verb.pg_password = v.pg_password;
                verb.bVerbose = v.bVerbose;
                verb.Timeout = v.Timeout;
                if (v.protokoll != null)
                {
                    verb.protokoll = v.protokoll;
                }
                verb.UseThreads = v.UseThreads;

                if (v.pgVerbindung != null)
                {
                    // PGÖffne(false) shows no dialog. Unless the shared dialog is marked as
                    // cancelled, it copies all parameters from db_parameter, overwriting the
                    // values copied just above, and then opens the connection.
                    verb.PGÖffne(false);
                }
            }
            return verb;
        }

        /**
         * Liest aus den Metadaten den Verbindungsstring und
         * versucht eine Verbindung zur DB aufzubauen.
         * @param meta Metadaten-Objekt, aus dem der Verbindungsstring
         *             gelesen wird (muss ungleich null sein, sonst
         *             sinnlos).
         */
        public static DBVerbindung ErzeugePGVerbindung(DBMetadaten meta)
        {
            // A null metadata object yields null before any instance is created.
            if (meta == null) { return null; }

            DBVerbindung verb = new DBVerbindung();

            verb.metadaten = meta;
            verb.pg_schema = meta.DbSchema;

            // Stays true only while every required setting has been found. After the first missing
            // setting, later ones are skipped and no connection is opened. Each setting takes the
            // last entry of its list, so later entries override earlier ones.
            bool b = true;

            List<string> vec = meta.GibBenutzerEinstellung("server");
            if (b && vec != null && vec.Count > 0)
            {
                verb.pg_server = vec[vec.Count - 1];
            }
            else
            {
                b = false;
            }

            vec = meta.GibBenutzerEinstellung("datenbank");
            if (b && vec != null && vec.Count > 0)
            {
                verb.pg_datenbank = vec[vec.Count - 1];
            }
            else
            {
                b = false;
            }

            vec = meta.GibBenutzerEinstellung("port");
            if (b && vec != null && vec.Count > 0)
            {
                // A port that cannot be parsed falls back to 5432 and does not count as missing.
                // For example, "abc" still leads to an opening attempt on port 5432.
                try
                {
                    verb.pg_port = int.Parse(vec[vec.Count - 1]);
                }
                catch (Exception ex)
                {
                    string dummy = ex.Message;
                    verb.pg_port = 5432;
                }
            }
            else
            {
                b = false;
            }

            vec = meta.GibBenutzerEinstellung("user");
            if (b && vec != null && vec.Count > 0)
            {
                verb.pg_username = vec[vec.Count - 1];
            }
            else
            {
                b = false;
            }

            vec = meta.GibBenutzerEinstellung("password");
            if (b && vec != null && vec.Count > 0)
            {
                verb.pg_password = vec[vec.Count - 1];
            }
            else
            {
                b = false;
            }

            vec = meta.GibBenutzerEinstellung("verbose");
            if (b && vec != null && vec.Count > 0)
            {
                // Case is ignored, so "1", "t", "j", "ja" and "true" switch verbose output on; any
                // other value switches it off. A missing entry is not an error.
                string s = vec[vec.Count - 1].ToLower();
                verb.bVerbose = s == "1" || s == "t" || s == "j" || s == "ja" || s == "true";
            }
            else
            {
                verb.Verbose = false;
            }

            // The short-circuit opens the connection only when all settings were found. Either a
            // missing setting or a failed open makes the method return null.
            if (!b || !verb.ÖffnePGVerbindung(verb.pg_server, verb.pg_datenbank, verb.pg_port, verb.pg_username, verb.pg_password))
            {
                verb = null;
            }
            else if (OKSTRAWerkzeug.OKSTRAWerkzeug.IstBatch)
            {
                // In batch mode the shared dialog parameters take over these values, schema
                // included. Later PGÖffne(false) calls, for example from
                // ErzeugePGVerbindung(DBVerbindung), then connect the same way without user input.
                db_parameter.Server = verb.pg_server;
                db_parameter.Datenbank = verb.pg_datenbank;
                db_parameter.Schema = verb.pg_schema;
                db_parameter.Portnummer = verb.pg_port;
                db_parameter.Benutzername = verb.pg_username;
                db_parameter.Passwort = verb.pg_password;
            }
            return verb;
        }

        /**
         * Gibt die PostgreSQL-Verbindung zurück.
         * @return PostgreSQL-Verbindung.
         */
        public NpgsqlConnection GibPGSqlConnection { get { return pgVerbindung; } }

        /// <summary>
        /// Null before BeginneTransaktion and again after Commit or Rollback.
        /// </summary>
        public NpgsqlTransaction Transaktion { get { return pg_transaktion; } }

        /**
         * Gibt das Zahlenformat-Objekt zurück.
         * @return Zahlenformat für PostgreSQL.
         */
        public System.Globalization.NumberFormatInfo PGDBZahlenFormat { get { return pg_dbZahlenFormat; } }

        /**
         * Öffnet die PostgreSQL-Datenbank.
         * @param server Servername.
         * @param datenbank Name der PostgreSQL-Datenbank.
         * @param port Portnummer des PostgreSQL-Servers.
         * @param user Benutzername gültig für die PostgreSQL-Datenbank.
         * @param pass Passwort für den PostgreSQL-Benutzer.
         * @return true wenn Öffnen der Datenbank erfolgreich war.<br>
         *         false wenn Fehler auftraten.<p>
         * @see SchließePG()
         */
        public bool PGÖffne(string server, string datenbank, int port, string user, string pass)
        {
            // Leaves db_parameter untouched. If this instance already has a connection object,
            // ÖffnePGVerbindung opens that object and ignores these arguments.
            return ÖffnePGVerbindung(server, datenbank, port, user, pass);
        }

        public bool PGÖffne(bool ask, string server, string datenbank, int port, string user, string pass)
        {
            // With ask set, the arguments become the dialog's initial values; the schema is not
            // set here. Without ask, the arguments are ignored and db_parameter is used as it is.
            if (ask)
            {
                db_parameter.Server = server;
                db_parameter.Datenbank = datenbank;
                db_parameter.Portnummer = port;
                db_parameter.Benutzername = user;
                db_parameter.Passwort = pass;
            }
            return PGÖffne(ask);
        }

        /**
         * Öffnet die PostgreSQL-Verbindung mit den Verbindungsparametern.
         * @param ask Fragt vor dem Öffnen nach den Parametern
         *            falls true, falls false wird einfach die
         *            Verbindung ohne weitere Kontrolle aufgebaut.
         * @return Gibt true zurück wenn die Datenbankverbindung
         *         erfolgreich aufgebaut werden konnte,
         *         ansonsten false.
         * @see PGÖffne(string,string,int,string,string)
         */
        public bool PGÖffne(bool ask)
        {
            // Without ask the dialog is not shown, and the cancel state decides whether the stored
            // parameters are used. When it is set, nothing is copied and false is returned.
            if (ask)
            {
                db_parameter.ShowDialog();
            }
            if (!db_parameter.IstAbgebrochen)
            {
                this.pg_server = db_parameter.Server;
                this.pg_datenbank = db_parameter.Datenbank;
                this.pg_schema = db_parameter.Schema;
                this.pg_port = db_parameter.Portnummer;
                this.pg_username = db_parameter.Benutzername;
                this.pg_password = db_parameter.Passwort;

                // These values are stored even when a connection object already exists. That
                // object is opened with the connection string it was built with.
                return PGÖffne(pg_server, pg_datenbank, pg_port, pg_username, pg_password);
            }
            return false;
        }

        /**
         * Schliet die PostgreSQL-Datenbank wieder.<br>
         * Mssen keine Datentransfers mehr durchgefhrt werden,
         * dann sollte die Datenbank wieder geschlossen werden,
         * damit Ressourcen freigegeben werden und andere
         * Anwendungen mehr Datenbankverbindungen zur Verfgung
         * haben.
         */
        public void SchließePG()
        {
            // Closes the reader first. The counter drops only if the connection was not already
            // closed, so calling this twice counts once. The connection object is kept, so
            // PGVerbindung can reopen it with the stored parameters.
            if (pgVerbindung != null)
            {
                SchließePGDatenLeser();
                if (pgVerbindung.State != ConnectionState.Closed)
                {
                    _connectionGuard.WaitOne();
                    pgVerbindung.Close();
                    _open_count--;
                    _connectionGuard.ReleaseMutex();
                }
            }
        }

        /**
         * Eine vorhandene DB-Verbindung schliessen und neu oeffnen.
         * @param verb Vorhandene Datenbankverbindung.
         * @return Neue erzeugte Datenbankverbindung. Im Fehlerfall
         *         Rueckgabe der uebergebenen Verbindung selbst.
         */
        public static DBVerbindung PGÖffneNeu(DBVerbindung verb)
        {
            // Closes the old connection and drops its connection object, then builds a separate
            // instance that inherits the log writer, metadata and flags. The new instance is
            // returned whatever PGÖffne reports, so a failed open shows only through its
            // LetztePGFehlermeldung and the message.
            if (verb != null && verb.pgVerbindung != null)
            {
                verb.SchließePG();
                verb.pgVerbindung = null;
                DBVerbindung expverb = new DBVerbindung();
                expverb.PGÖffne(verb.pg_server, verb.pg_datenbank, verb.pg_port, verb.pg_username, verb.pg_password);
                if (verb.protokoll != null)
                {
                    expverb.protokoll = verb.protokoll;
                }
                expverb.metadaten = verb.metadaten;
                expverb.bVerbose = verb.bVerbose;
                expverb.Timeout = verb.Timeout;
                expverb.UseThreads = verb.UseThreads;
                return expverb;
            }
            // Returned unchanged when it is null or has never had a connection object.
            return verb;
        }

        /**
         * Testet eine Verbindung zur PostgreSQL-Datenbank mit den angegebenen Parametern.
         * @return true wenn die Verbindung aufgebaut werden konnte.
         */
        public bool TesteVerbindung(string server, string datenbank, int port, string user, string pass)
        {
            string fehler = "Test der Verbindung mit '" + datenbank + "' auf dem Server '" + server+ "' ist fehlgeschlagen.";
            // An empty parameter or a port of zero or less fails without trying to connect. A
            // throwaway connection is opened and closed under the mutex; this instance's
            // connection and the counters are not touched. Any failure ends in an error dialog.
            if (server != "" && datenbank != "" && port > 0 && user != "" && pass != "")
            {
                NpgsqlConnection testVerbindung = Verbinde(server, datenbank, port, user, pass);
                if (testVerbindung != null)
                {
                    try
                    {
                        _connectionGuard.WaitOne();
                        testVerbindung.Open();
                        testVerbindung.Close();
                        pg_fehlermeldung = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        pg_fehlermeldung = ex.Message;
                        fehler += ex.ToString();
                    }
                    finally
                    {
                        _connectionGuard.ReleaseMutex();
                    }
                }
            }
            Umgebung.Melde(-1, fehler, eMeldTyp.FehlerDialog, eProtokollTyp.INFO);
            return false;
        }

        /**
         *Transaktion beginnen.
         */
        public void BeginneTransaktion()
        {
            // Closes the reader first. A second call while a transaction is active only reports a
            // notice and keeps the existing transaction.
            SchließePGDatenLeser();
            if (pg_transaktionAktiv)
            {
                Umgebung.Melde(-1, "DBVerbindung: die Transaktion muss mit Commit oder Rollback beendet werden bevor eine neue begonnen wird!", eMeldTyp.Sonstiges, eProtokollTyp.INFO);
                return;
            }
            Protokolliere("Begin;");
            try
            {
                // PGVerbindung reopens a closed or broken connection first. A failure there, or a
                // missing connection, raises an exception that the catch below reports.
                pg_transaktion = PGVerbindung.BeginTransaction();
                pg_transaktionAktiv = true;
                pg_fehlermeldung = "";
            }
            catch (Exception ex)
            {
                pg_fehlermeldung = ex.Message;
                Umgebung.Melde(-1, "DBVerbindung: BeginneTransaktion() fehlgeschlagen! " + ex.ToString(), eMeldTyp.Fehler);
            }
        }

        /**
         * Commit einer Transaktion ausfhren.<br>
         * Beendet die neue Transaktion und bernimmt alle im
         * Rahmen der Transaktion gemachten nderungen.
         */
        public void Commit()
        {
            // The log entry is written even when no transaction is active. The state is reset
            // afterwards in every case. If Commit throws, the exception propagates and the flag
            // and transaction stay set.
            SchließePGDatenLeser();
            Protokolliere("Commit;");
            if (pg_transaktionAktiv && pg_transaktion != null)
            {
                pg_transaktion.Commit();
            }
            pg_transaktionAktiv = false;
            pg_transaktion = null;
        }

        /**
         * Eine Transaktion rckgngig machen.
         */
        public void Rollback()
        {
            SchließePGDatenLeser();
            // Logged as an SQL comment, while Begin and Commit are logged as statements. As with
            // Commit, the state is reset even when no transaction was active.
            Protokolliere("-- Rollback");
            if (pg_transaktionAktiv && pg_transaktion != null)
            {
                pg_transaktion.Rollback();
            }
            pg_transaktionAktiv = false;
            pg_transaktion = null;
        }

        /// <summary>
        /// Uses UTF8 as the client encoding.
        /// </summary>
        public NpgsqlDataReader PGDatenLesen(string sql) { return PGDatenLesen(sql, "UTF8"); }

        /**
         * Fhrt die Select-Abfrage (Statement) auf der PostgreSQL-Datenbank aus.<br>
         * @param sql Statement das ausgefhrt werden soll.
         * @return DatenLeser Objekt, ber das ein Datensatz nach dem
         *         anderen gelesen werden kann.
         */
        public NpgsqlDataReader PGDatenLesen(string sql, string encoding)
        {
            // Closes the previous reader because the connection can have only one open reader. The
            // returned reader stays in pg_datenleser until the next statement on this instance
            // closes it, so callers must finish reading first.
            SchließePGDatenLeser();
            pg_datenleser = null;
            NpgsqlCommand befehl = null;
            Protokolliere(sql);
            try
            {
                // A non-empty encoding is sent first in the same command. For example, "LATIN1"
                // and "SELECT 1" become "SET client_encoding = 'LATIN1'; SELECT 1". Null or empty
                // sends only the statement. The log holds the statement without this prefix.
                befehl = new NpgsqlCommand((encoding != null && encoding.Length > 0 ? "SET client_encoding = '" + encoding + "'; " : "") + sql, PGVerbindung);
                befehl.CommandTimeout = timeout;
                pg_datenleser = befehl.ExecuteReader();
                pg_fehlermeldung = "";
            }
            catch(Exception ex)
            {
                pg_fehlermeldung = ex.Message;
                Umgebung.Melde(-1, "DBVerbindung: DatenLesen(string) fehlgeschlagen! " + ex.ToString(), eMeldTyp.Fehler);
                return null;
            }
            return pg_datenleser;
        }

        /**
         * Führt das ändernde Statement auf der PostgreSQL-Datenbank aus.<br>
         * @param sql Statement das ausgefhrt werden soll.
         * @return Anzahl der betroffenen Datensätze, -1 im Fehlerfall.
         */
        public int PGDatenÄndern(string sql)
        {
            // Commands join the active transaction when there is one.
            int rc = 0;
            SchließePGDatenLeser();
            pg_datenleser = null;
            NpgsqlCommand befehl = null;
            Protokolliere(sql);
            try
            {
                if (!pg_transaktionAktiv)
                {
                    befehl = new NpgsqlCommand(sql, PGVerbindung);
                }
                else
                {
                    befehl = new NpgsqlCommand(sql, PGVerbindung, pg_transaktion);
                }
                befehl.CommandTimeout = timeout;
                rc = befehl.ExecuteNonQuery();
                // ExecuteNonQuery reports -1 when a statement has no affected-row count, for
                // example a SELECT. Mapping that to 0 keeps -1 reserved for errors.
                if (rc < 0)
                {
                    rc = 0;
                }
                pg_fehlermeldung = "";
            }
            catch (Exception ex)
            {
                pg_fehlermeldung = ex.Message;
                Umgebung.Melde(-1, "DBVerbindung: DatenÄndern(string) fehlgeschlagen! " + ex.ToString() + "\n" + sql, eMeldTyp.Fehler);
                rc = -1;
            }
            befehl = null;
            return rc;
        }

        /// <summary>
        /// The command is bound to the connection and reopens it if needed, but not to the
        /// transaction. PGDatenÄndern(NpgsqlCommand) attaches the transaction when it runs the
        /// command.
        /// </summary>
        public NpgsqlCommand GetStatement(string sql)
        {
            return new NpgsqlCommand(sql, PGVerbindung);
        }

        /**
         * Führt den ändernden Befehl auf der PostgreSQL-Datenbank aus.<br>
         * @param befehl Befehl der ausgeführt werden soll.
         * @return Anzahl der betroffenen Datensätze, -1 im Fehlerfall.
         */
        public int PGDatenÄndern(NpgsqlCommand befehl)
        {
            int rc = 0;
            SchließePGDatenLeser();
            pg_datenleser = null;
            // befehl must not be null, because CommandText is read here before the try. The "--"
            // prefix turns the log line into an SQL comment, and parameter values are not logged.
            Protokolliere("--" + befehl.CommandText);
            try
            {
                // Replaces any transaction the caller set: the active one while a transaction
                // runs, otherwise null.
                befehl.Transaction = pg_transaktionAktiv ? pg_transaktion : null;
                befehl.CommandTimeout = timeout;
                rc = befehl.ExecuteNonQuery();
                if (rc < 0)
                {
                    rc = 0;
                }
                pg_fehlermeldung = "";
            }
            catch (Exception ex)
            {
                pg_fehlermeldung = ex.Message;
                Umgebung.Melde(-1, "DBVerbindung: DatenÄndern(string) fehlgeschlagen! " + ex.ToString() + "\n" + befehl.CommandText, eMeldTyp.Fehler);
                rc = -1;
            }
            return rc;
        }

        /**
         * Führt das löschende Statement auf der PostgreSQL-Datenbank aus.<br>
         * @param sql Statement das ausgefhrt werden soll.
         * @return Anzahl der gelöschten Datensätze.
         */
        public int PGDatenLöschen(string sql)
        {
            // Works like PGDatenÄndern(string), except that a failure returns 0 rather than -1. An
            // error and "nothing deleted" can then be told apart only through
            // LetztePGFehlermeldung.
            int rc = 0;
            SchließePGDatenLeser();
            pg_datenleser = null;
            NpgsqlCommand befehl = null;
            Protokolliere(sql);
            try
            {
                if (!pg_transaktionAktiv)
                {
                    befehl = new NpgsqlCommand(sql, PGVerbindung);
                }
                else
                {
                    befehl = new NpgsqlCommand(sql, PGVerbindung, pg_transaktion);
                }
                befehl.CommandTimeout = timeout;
                rc = befehl.ExecuteNonQuery();
                if (rc < 0)
                {
                    rc = 0;
                }
                pg_fehlermeldung = "";
            }
            catch(Exception ex)
            {
                pg_fehlermeldung = ex.Message;
                Umgebung.Melde(-1, "DBVerbindung: DatenLöschen(string) fehlgeschlagen! " + ex.ToString() + "\n" + sql, eMeldTyp.Fehler);
            }
            return rc;
        }

        /**
         * Staement in Protokolldatei schreiben
         * @param stmt Statement, das protokolliert werden soll.
         */
        private void Protokolliere(string stmt)
        {
            if (protokoll != null)
            {
                _connectionGuard.WaitOne();
                try
                {
                    if (stmt != null)
                    {
                        if (UseThreads)
                        {
                            protokoll.Write("/* Thread " + Thread.CurrentThread.ManagedThreadId.ToString() + "*/ ");
                        }
                        protokoll.WriteLine(stmt);
                    }
                }
                catch (Exception ex)
                {
                    Umgebung.Melde(-1, "Fehler beim Schreiben ins SQL-Protokoll: " + ex.Message, eMeldTyp.Sonstiges);
                    // The failed writer is dropped without being closed. Logging stops for this
                    // instance only; copies sharing the writer keep it.
                    protokoll = null;
                }
                finally
                {
                    _connectionGuard.ReleaseMutex();
                }
            }
        }

        /**
         * PostgreSQL-Verbindung initialisieren.
         */
        private void PGInitialisiere(string server, string datenbank, int port, string user, string pass)
        {
            // The flag is set first, so this runs once. The decimal separator "." makes numbers
            // formatted with PGDBZahlenFormat come out as "3.5" whatever the UI culture is.
            pg_initialisiert = true;
            pg_dbZahlenFormat.NumberDecimalSeparator = ".";
            if (pgVerbindung == null)
            {
                pgVerbindung = PGVerbinde(server, datenbank, port, user, pass);
            }
        }

        /**
         * Erzeugt eine neue (noch nicht geöffnete) PostgreSQL-Verbindung.<br>
         * @param server PostgreSQL-Server.
         * @param datenbank PostgreSQL-Datenbank (Name)
         * @param port Portnummer des Postgres-Servers.
         * @param user Postgres-User.
         * @param pass Postgres-User-Passwort.
         * @return DB-Connection-Objekt, null wenn Parameter fehlen.
         */
        private NpgsqlConnection Verbinde(string server, string datenbank, int port, string user, string pass)
        {
            // Empty parameters give null instead of a connection; the port is not checked. The
            // builder quotes each value, and the connection is created but not opened.
            if (server == "" || datenbank == "" || user == "" || pass == "")
            {
                return null;
            }
            System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
            builder["Server"] = server;
            builder["Database"] = datenbank;
            builder["Port"] = port.ToString();
            builder["User Id"] = user;
            builder["Password"] = pass;
            return new NpgsqlConnection(builder.ConnectionString);
        }

        /**
         * Postgres-Verbindung herstellen.
         * @param server Postgres-Server.
         * @param datenbank Postgres-Datenbank.
         * @param user Postgres-User.
         * @param pass Postgres-User-Passwort.
         * @return PostgreSQL-Connection-Objekt.
         */
        private NpgsqlConnection PGVerbinde(string server, string datenbank, int port, string user, string pass)
        {
            // Stores the parameters before building the connection, so PGVerbindung can reopen
            // with them later and Beschreibung can show them.
            pg_server = server;
            pg_datenbank = datenbank;
            pg_port = port;
            pg_username = user;
            pg_password = pass;

            return Verbinde(pg_server, pg_datenbank, pg_port, pg_username, pg_password);
        }

        /**
         * Stellt sicher, dass die PostgreSQL-Datenbankverbindung vorhanden ist.
         * @return PostgreSQL-Connection-Objekt.
         */
        private NpgsqlConnection PGVerbindung
        {
            get
            {
                // Every statement reaches the connection through this property. Without a
                // connection object it only reports a notice and returns null, and the caller's
                // command then fails inside its own try. A closed or broken connection is reopened
                // with the stored parameters, and a failed reopen throws.
                if (pgVerbindung == null)
                {
                    Umgebung.Melde(-1, "Die DB-Verbindung muss vor der Benutzung explizit geöffnet werden!", eMeldTyp.Sonstiges, eProtokollTyp.INFO);
                    return pgVerbindung;
                }
                if (pgVerbindung.State == ConnectionState.Broken || pgVerbindung.State == ConnectionState.Closed)
                {
                    if (!ÖffnePGVerbindung(pg_server, pg_datenbank, pg_port, pg_username, pg_password))
                    {
                        throw new Exception("Verbindung zur Postgres-Datenbank fehlgeschlagen.");
                    }
                }
                return pgVerbindung;
            }
        }

        /**
         * Verbindung zum PostgreSQL-Datenbankserver herstellen (Initialisierung wird aufgerufen).
         * @param server PostgreSQL-Server.
         * @param datenbank PostgreSQL-Datenbank.
         * @param port Portnummer des Postgres-Servers.
         * @param user Userkennung fr Login.
         * @param pass Passwort fr den angegebenen User.
         * @return true wenn die Verbindung erfolgreich hergestellt
         *         werden konnte.
         */
        private bool ÖffnePGVerbindung(string server, string datenbank, int port, string user, string pass)
        {
            // On the first call PGInitialisiere already creates the connection object. The second
            // check matters only when the object was dropped later, as PGÖffneNeu does on the old
            // instance.
            if (!pg_initialisiert)
            {
                PGInitialisiere(server, datenbank, port, user, pass);
            }
            if (pgVerbindung == null)
            {
                pgVerbindung = PGVerbinde(server, datenbank, port, user, pass);
            }
            string fehler = "Verbindung mit der Datenbank '" + pg_datenbank + "' auf " + pg_server;
            fehler += " ist fehlgeschlagen (oder ist abgebrochen und konnte nicht wieder aufgebaut werden):";
            if (pgVerbindung == null)
            {
                Umgebung.Melde(-1, fehler, eMeldTyp.Fehler);
                return false;
            }
            try
            {
                _connectionGuard.WaitOne();
                // Opening a connection that is already open throws; the catch below reports that
                // as a failure and the counter stays unchanged.
                pgVerbindung.Open();
                _open_count++;
                if (_open_count > _max_open_count)
                {
                    _max_open_count = _open_count;
                }
                if (bVerbose)
                {
                    Umgebung.Melde(-1, "Verbunden mit " + pgVerbindung.Database + " auf " + pg_server + " (Version " + pgVerbindung.ServerVersion + ") ", eMeldTyp.hinweis);
                }
                pg_fehlermeldung = "";
            }
            catch (Exception ex)
            {
                pg_fehlermeldung = ex.Message;
                Umgebung.Melde(-1, fehler + ex.ToString(), eMeldTyp.Fehler);
                return false;
            }
            finally
            {
                _connectionGuard.ReleaseMutex();
            }

            return true;
        }

        /**
         * DB-Leser Objekt schlieen.
         */
        private void SchließePGDatenLeser()
        {
            // Only an open reader is closed. A reader the caller has already closed stays
            // referenced until the next statement method sets the field to null.
            if (pg_datenleser != null && !pg_datenleser.IsClosed)
            {
                pg_datenleser.Close();
                pg_datenleser = null;
            }
        }

        #region Statics

        /// <summary>
        /// Zwischentabelle below returns the same name through an instance property.
        /// </summary>
        public static string Reltab { get { return reltab; } }

        public string Zwischentabelle { get { return reltab; } }

        public static string Metadaten { get { return metadata; } }

        public static string OidSequenz { get { return oidgen; } }

        public static string Kopfdaten { get { return header; } }

        public static string VonNach { get { return fromto; } }

        #endregion
    }
}
