/*
 * Loads the object classes of a PostgreSQL database into a new Datenbestand. FuehreAus opens the
 * connection, settles the data-model version and collects the class tables, then hands them to
 * exportiere. exportiere loads each table through exportiereKlasse, which turns every result row
 * into an Objektinformation; processNext converts its values with setWert into attributes and
 * key-table links, and exportiereRelationen adds the links stored in the intermediate table. Key
 * values seen on the way are gathered in keyMap, so the key tables are loaded after all classes
 * and only for those keys, and then the importer links the whole data set. With threads, rows go
 * into a bounded queue drained by Worker threads, each with its own connection, while mutexes
 * serialise the queue, keyMap and every importer call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using NpgsqlTypes;
using OKSTRAWerkzeug;
using Oklabi_NET;

using System.IO;
using System.Windows.Forms;
using Version = Oklabi_NET.Version;

namespace OKSTRAPlugin
{
#pragma warning disable IDE0059, IDE0060, 8618, 8625, 8632
    /// <summary>
    /// Plugin entry point: the host sets Parameter, calls FuehreAus and reads the loaded
    /// Datenquelle from Ergebnis. Run state such as metadata, keyMap, CANCELLED and ENCODING lives
    /// in fields, so it is shared by all methods of one load and by the worker threads.
    /// </summary>
    public class Db2Okstra : IPlugin
    {

        /// <summary>
        /// Multiplicity of a property as setWert derives it: ohne for single values, liste for
        /// ordered and menge for unordered multi-valued properties; liste makes the AnyType
        /// containers below ordered lists.
        /// </summary>
        private enum aggregation { ohne, menge, liste };
        private bool anzeige=false, sichtbarkeit=true;
        private object[] parameter, ergebnis;

        // Joblisten für Multithreading
        private int _maxThreads = Environment.ProcessorCount;
        /// <summary>
        /// Bounds the work queue: the semaphore admits at most this many rows that are queued or
        /// still in work, e.g. 16 on an 8-core machine. FuehreAus replaces _maxThreads with the
        /// DB_MAX_THREADS setting, but _maxList stays at twice the processor count.
        /// </summary>
        private int _maxList = 2 * Environment.ProcessorCount;
        public delegate void _Worker();
        /// <summary>
        /// A counting semaphore rather than a pool of threads: addNext takes a slot and Worker
        /// gives it back after processing, so the reading thread blocks while _maxList rows are
        /// outstanding.
        /// </summary>
        private Semaphore _threadPool;
        /// <summary>
        /// _ressourceGuard protects listInfo, mapConnection and m_bSuccess; _keytableGuard protects
        /// keyMap; _importGuard serialises every importer call. All three exist only while threads
        /// are on and are null otherwise, which is how processNext, fillKeyMap and
        /// exportiereRelationen run without locking in single-thread mode.
        /// </summary>
        private Mutex _ressourceGuard, _keytableGuard, _importGuard;
        /// <summary>
        /// Work queue filled at the end by addNext and emptied from the front by Worker, so rows
        /// are taken in reading order.
        /// </summary>
        private List<Objektinformation> listInfo;
        private List<Thread> listThreads;
        /// <summary>
        /// Connection of each worker keyed by its ManagedThreadId; null until the worker handles
        /// its first row, then reused for all later rows of that thread.
        /// </summary>
        private SortedDictionary<int, DBVerbindung> mapConnection;
        /// <summary>
        /// m_bSuccess becomes false when any worker hits an exception and makes exportiereKlasse
        /// stop reading; m_bStopThread tells workers to close their connection and return.
        /// </summary>
        private bool m_bSuccess = true, m_bStopThread=false, m_bUseThreads=false;

        private bool VERBOSE = false;
        /// <summary>
        /// Set from the cancel signal in exportiere and exportiereKlasse; FuehreAus reads it to
        /// tell a user abort from an error when exportiere returns false.
        /// </summary>
        private bool CANCELLED = false;
        /// <summary>
        /// Created anew in every FuehreAus; gibTabelle maps table names through it and uses the
        /// plain name while it is null.
        /// </summary>
        private DBMetadaten? metadata = null;
        /// <summary>
        /// ENCODING is passed to every read, may be changed by metadata.Verbinde (by ref) or by the
        /// version dialog, and decides whether transcode repairs strings.
        /// </summary>
        private string NAMESP = "Oklabi", ENCODING = "UTF8";
        /// <summary>
        /// Replaced by the reference system picked in the version dialog of the old format.
        /// </summary>
        private int SRS = 25832;

        /// <summary>
        /// keyMap maps a key-table class name to a Hashtable whose keys are the key values met in
        /// loaded rows; exportiere later reads only these rows of each key table. srsMap is filled
        /// on first use by WandleSRS.
        /// </summary>
        private Hashtable keyMap = new Hashtable(), srsMap = null;

        /// <summary>
        /// Snapshot of one result row plus everything processNext needs, so the row can be handled
        /// after the reader has moved on, possibly on a worker thread.
        /// </summary>
        private sealed class Objektinformation
        {
            private DBVerbindung verb;
            private string statement = "";
            private DBImporteur importeur;
            private Objektart oArt;
            private Eigenschaft[] eArr;
            private object[] vArr;
            private int count;
            private string version = "";
            private Hashtable properties;

            /// <summary>
            /// Copies the first anzahlSpalten values of the current row and the matching
            /// properties; it must run while rs stands on that row, since the next Read replaces
            /// the values. Index i of both arrays belongs to column i of the select list built by
            /// getEigenschaftenFromMetadata.
            /// </summary>
            public Objektinformation(DBVerbindung v, string stmt, string vers, DBImporteur imp, Objektart oa, Eigenschaft[] eArray, Npgsql.NpgsqlDataReader rs, int anzahlSpalten, ref Hashtable p)
            {
                verb = v;
                statement = stmt;
                version = vers;
                importeur = imp;
                oArt = oa;
                count = anzahlSpalten;
                // The property table is stored as given, so all rows of one class share the same
                // Hashtable.
                properties = p;

                eArr = new Eigenschaft[anzahlSpalten];
                vArr = new object[anzahlSpalten];
                for (int i = 0; i < anzahlSpalten; i++)
                {
                    eArr[i] = eArray[i];
                    vArr[i] = rs.GetValue(i);
                }
            }

            public int Count { get => count; }
            public String Statement { get => statement; }
            public String Version { get => version; }
            /// <summary>
            /// Settable because Worker swaps the reader's connection for the thread's own
            /// connection before processNext runs.
            /// </summary>
            public DBVerbindung Verbindung { get => verb; set => verb = value; }
            public DBImporteur Importeur { get => importeur; }
            public Objektart OA { get => oArt; }
            public Hashtable Properties { get => properties; }

            /// <summary>
            /// Indices at or past Count give null instead of throwing; columns without property,
            /// such as oid, also give null, and processNext treats both alike.
            /// </summary>
            public Eigenschaft getProperty(int i)
            {
                if (i >= count) return (null);
                return eArr[i];
            }

            public Object getValue(int i) 
            {
                if (i >= count) return(null);
                return vArr[i];
            }

        }

        /// <summary>
        /// Anlegen eines Objektes, initialisiert Parameter. useThreads ist global auf false
        /// </summary>
        public Db2Okstra() 
        { 
            Sichtbarkeit = true; 
            Anzeige = false;
            // With false no worker, semaphore or mutex is created, so the guard fields stay null
            // and all processing happens on the calling thread.
            init(false);
        }

        /// <summary>
        /// Anlegen eines Objektes, initialisiert Parameter.
        /// </summary>
        /// <param name="bUseThreads">true wenn Threads verwendet werden, sonst false</param>
        public Db2Okstra(bool bUseThreads) 
        { 
            Sichtbarkeit = true; 
            Anzeige = false;
            init(bUseThreads);
        }


        /// <summary>
        /// Initialisieren des Plugins.
        /// </summary>
        /// <param name="bUseThreads">true wenn Threads verwendet werden, sonst false</param>
        private void init(bool bUseThreads) 
        { 
            // Verwendung von einem Thread in einer anderen Klasse bewirkt Systemabsturz beim Kopieren.          
            m_bUseThreads = bUseThreads;
            // The UseThreads setter calls init on every assignment, so both branches cope with
            // repeated calls and create objects only when they are missing.
            if(m_bUseThreads)
            {
                if (_threadPool == null)
                {
                    // Starts with zero free slots; the Release below opens all _maxList of them.
                    _threadPool = new Semaphore(0, _maxList);
                    _ressourceGuard = new Mutex();
                    _keytableGuard = new Mutex();
                    _importGuard = new Mutex();
                }
                if (listThreads == null)
                {
                    m_bStopThread = false;
                    mapConnection = new SortedDictionary<int, DBVerbindung>();
                    listInfo = new List<Objektinformation>(_maxList);
                    listThreads = new List<Thread>(_maxThreads);
                    // Workers start at once and poll listInfo every 500 ms while it is empty.
                    for (int i = 0; i < _maxThreads; i++)
                    {
                        Thread t = new Thread(new _Worker(Worker).Invoke);
                        // The entry is added before Start, so the worker's first lookup of its own
                        // id always finds a key.
                        mapConnection.Add(t.ManagedThreadId, null);
                        listThreads.Add(t);
                        t.Start();
                    }
                }
                try
                {
                    // When init(true) runs again while all slots are already free, Release would
                    // pass the maximum and throws SemaphoreFullException, which is ignored here.
                    _threadPool.Release(_maxList);
                }catch(SemaphoreFullException e) 
                {                     
                    string _ = e.Message;
                }
            }
            else
            {
                if (listThreads != null)
                {
                    // Stop request: each worker sees the flag on its next pass, closes its own
                    // connection and returns; the 500 ms sleep matches the idle poll interval of
                    // Worker.
                    m_bStopThread = true;
                    Thread.Sleep(500);
                    foreach (var thread in listThreads)
                    {
                        try
                        {
                            // A connection still registered for the thread is closed here as well
                            // and its entry cleared before the thread is aborted.
                            var verb = mapConnection[thread.ManagedThreadId];
                            if (verb != null)
                            {
                                verb.SchließePG();
                                mapConnection[thread.ManagedThreadId] = null;
                            }
                            thread.Abort();
                        }catch(ThreadAbortException) { }
                    }
                    listThreads.Clear();
                    listThreads = null;
                    mapConnection.Clear();
                    mapConnection = null;
                }
                if (_threadPool != null) 
                { 
                    try 
                    { 
                        // Releasing all slots frees a reader still blocked in addNext before the
                        // semaphore is dropped; if slots are already free the exception is
                        // ignored.
                        _threadPool.Release(_maxList);
                    }catch(SemaphoreFullException) { }
                    _threadPool = null; 
                }
                // Nulling the guards switches processNext, fillKeyMap and exportiereRelationen
                // back to calls without locking.
                _ressourceGuard = null;
                _keytableGuard = null;
                _importGuard = null;
                m_bStopThread = false;
            }
        }



        // Abfragen und Setzen der globalen Member-Variablen

        /// <summary>
        /// Thread-Nutzung ja/nein
        /// </summary>
        public bool UseThreads { get { return m_bUseThreads; } set { init(value); } }

        /// <summary>
        /// Starten der Funktionalität des Plugins
        /// </summary>
        /// <param name="bs">Datenbestand</param>
        /// <param name="parms">Parameter</param>
        /// <param name="fortschr">Fortschritt</param>
        /// <param name="cancel">Abbruchsignal</param>
        /// <returns>Ergebnis des Ladevorgangs</returns>
        public ArrayList FuehreAus(Datenbestand bs, String[] parms, Fortschrittswaechter fortschr, Abbruchsignal cancel)
        {
            // Never assigned another value, so the method always returns null; the loaded data
            // reach the host only through Ergebnis.
            ArrayList ergebnisliste = null;

            // Thread-Nutzung
            if (!OKSTRAWerkzeug.OKSTRAWerkzeug.IstBatch)
            {
                // Outside batch mode the thread count comes from the DB_MAX_THREADS setting alone;
                // zero or less runs everything on the calling thread.
                _maxThreads = Umgebung.GibEinstellung<int>(eEinstellung.DB_MAX_THREADS);
                UseThreads = (_maxThreads > 0);
                if (UseThreads)
                {
                    // Vorbereitung
                    m_bSuccess = true;
                    // With threads on, the IMPORT_MULTITHREADED setting is forced to true.
                    if (!Umgebung.GibEinstellung<bool>(eEinstellung.IMPORT_MULTITHREADED))
                        Umgebung.SetzeEinstellung(eEinstellung.IMPORT_MULTITHREADED, true);
                }
            }

            // In batch mode this is replaced by util.BatchFortschritt when the tool provides one.
            Fortschrittswaechter progress = fortschr;

            // Parameter: (0)-Werkzeug, (1)-Versorger, (2)-Ziel-Datenbestand, (3)-Profil, (4)-Werkzeug, (5)-Protokoll
            Datenbestand? dbe = null;

            // Untere Position
            if (Parameter != null && Parameter.Length > 1 && Parameter[1] != null && Parameter[1].GetType()==typeof(Datenbestand))
            {
                // Parameter[1] wins, Parameter[2] is used only when slot 1 holds no Datenbestand.
                // dbe is replaced by a new Datenbestand whenever a version is determined below;
                // otherwise this one receives the data.
                dbe = (Datenbestand)Parameter[1];
            }

            // Obere Position, falls die untere fehlt
            if (dbe == null && Parameter != null && Parameter.Length > 2 && Parameter[2] != null && Parameter[2].GetType() == typeof(Datenbestand))
            {
                dbe = (Datenbestand)Parameter[2];
            }

            if (Parameter != null && Parameter.Length > 3 && Parameter[3] != null && Parameter[3].GetType() == typeof(Profil))
            {
                Profil p = (Profil)(Parameter[3]);
            }

            // Datenbank-Utility
            OKSTRAWerkzeug.OKSTRAWerkzeug? util= null;
            if (Parameter != null && Parameter.Length > 4 && Parameter[4] != null && Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug))
            {
                util = (OKSTRAWerkzeug.OKSTRAWerkzeug)Parameter[4];
            }

            OKSTRAWerkzeug.KopierProtokollant? logger = null;
            string? logfile = null;
            if (Parameter != null && Parameter.Length > 5 && Parameter[5] != null && Parameter[5].GetType() == typeof(String))
            {
                // The path is trimmed and suffixed, e.g. "run" becomes "run-db2okstra.log"; an
                // all-blank entry leaves an empty name and no log is opened from it.
                logfile = ((string)Parameter[5]).Trim();
                if (logfile.Length > 0)
                {
                    logfile += "-db2okstra.log";
                }
            }

            // Fresh metadata with an empty schema name for each run, before the connection fills
            // it in Verbinde.
            this.metadata = new DBMetadaten();
            metadata.DbSchema = "";

            Ergebnis = null;

            // Aufbau der Datenbankverbindung
            DBVerbindung? verb = null;
            // Open-connection count before the run, logged next to the current count when loading
            // starts.
            int openCount = DBVerbindung.OpenCount;
            try
            {
                if (logfile != null && logfile.Length > 0)
                { 
                    logger = new OKSTRAWerkzeug.KopierProtokollant(logfile); 
                }

                if (!OKSTRAWerkzeug.OKSTRAWerkzeug.IstBatch)
                {
                    // Interactive mode uses the connection configured in the application; it is
                    // opened here and closed in finally.
                    verb = DBVerbindung.GibPGVerbindung;
                    if (verb != null) 
                    { 
                        verb.Verbose = VERBOSE; 
                    }

                    if (verb == null || !verb.PGÖffne(true))
                    {
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Verbindung mit der Datenbank.", "Fehler", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        Umgebung.Melde(-1, "Fehler bei Verbindung mit der Datenbank, Abbruch.", eMeldTyp.WARNUNG);
                        // Verlassen des Versuch-Blocks mit return => finally-Block wird bestimmt ausgeführt
                        return (ergebnisliste);
                    }

                    // Without a log path in the parameters, the log goes to the folder of the
                    // OUTPUT_DEFAULTLOGFILEMASK setting, named after server and database plus a
                    // time stamp; any failure here only produces a warning and loading goes on.
                    if(logger == null)
                    {
                        try
                        {
                            string? logDateityp = Umgebung.GibEinstellung<string>(eEinstellung.OUTPUT_DEFAULTLOGFILEMASK);
                            if (logDateityp != null)
                            {
                                FileInfo logDatei = new FileInfo(logDateityp);
                                if (logDatei.Directory.Exists) 
                                {
                                    logfile = logDatei.DirectoryName + "\\" + verb.Servername + "+" + verb.Datenbankname + Okstra2Db.GibDateiZeitstempel("-", "-db2okstra.log");
                                    if (logfile != null && logfile.Length > 0)
                                    {
                                        logger = new OKSTRAWerkzeug.KopierProtokollant(logfile);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            String _ = e.Message;
                            Umgebung.Melde(-1, "Entladeprotokoll für Datenbank konnte nicht angelegt werden.", eMeldTyp.WARNUNG);
                        }
                    }
                    if(util != null)
                    {
                        Umgebung.Melde(-1, util.OklabiVersionString(), eMeldTyp.INFO);
                    }
                    Umgebung.Melde(-1, "Bereite Datenabzug vor...", eMeldTyp.INFO,eProtokollTyp.FORTSCHRITT);
                    Umgebung.Melde(-1, "Bereite Datenabzug vor... " + DateTime.Now.ToString(), eMeldTyp.INFO);
                }
                else // OKSTRAWerkzeug.IstBatch
                {
                    // Datenbankparameter aus bs.Dokument
                    if (util == null || util.BatchParameter == null)
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Steuerparameter fehlen für Datenbankimport", "Information",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    else if (!this.metadata.LiesSteuerparameter(util.BatchParameter))
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Probleme bei Interpretation der Steuerparameter für Datenbankimport", "Information",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                    // In batch mode the user setting threads overrides DB_MAX_THREADS: its last
                    // value counts, a negative value switches threads off, zero keeps the setting
                    // and larger values are capped at 64, e.g. 100 gives 64. A value that is not
                    // an integer is ignored.
                    _maxThreads = Umgebung.GibEinstellung<int>(eEinstellung.DB_MAX_THREADS);
                    List<string> a = this.metadata.GibBenutzerEinstellung("threads");
                    if (a != null && a.Count > 0) 
                    {
                        try
                        {
                            int threadZahl = int.Parse(a[a.Count - 1]);
                            if (threadZahl < 0)
                                _maxThreads = 0;
                            else if (threadZahl > 0)
                                _maxThreads = Math.Min(threadZahl, 64);
                        }
                        catch(Exception e) 
                        {
                            string _ = e.Message;
                        } 
                    }

                    // Thread-Nutzung
                    UseThreads = (_maxThreads > 0);
                    if (UseThreads)
                    {
                        // Vorbereitung
                        m_bSuccess = true;
                        if (!Umgebung.GibEinstellung<bool>(eEinstellung.IMPORT_MULTITHREADED))
                            Umgebung.SetzeEinstellung(eEinstellung.IMPORT_MULTITHREADED, true);
                    }

                    // Batch mode builds a new connection from the control parameters read into
                    // metadata.
                    verb = DBVerbindung.ErzeugePGVerbindung(metadata);
                    if (verb == null)
                    {
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Verbindung mit der Datenbank.", "Fehler", 
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        Umgebung.Melde(-1, "Fehler bei Verbindung mit der Datenbank, Abbruch.", eMeldTyp.WARNUNG);
                        // Verlassen des Versuch-Blocks mit return => finally-Block wird bestimmt ausgeführt
                        return (ergebnisliste);
                    }

                    if (util != null && util.BatchFortschritt != null)
                    {
                        // Batch progress goes to the tool's own progress watcher instead of the
                        // one passed in.
                        progress = util.BatchFortschritt;
                    }
                }

                // Definition von hartkodierten Tabellen der Metadaten
                metadata.Verbinde(verb, ref ENCODING);

                // Old format: the versions are read from the intermediate table and the user picks
                // version, reference system and encoding in DBAuswahl; the new format takes the
                // version straight from the metadata.
                if (this.metadata.AltesFormat)
                {
                    // Identifiziere Datenmodell-Version und Modellierungsart anhand der Eigenschaft "_objektart_" von ZWISCHENTAB
                    ArrayList vers = this.metadata.gibVersionen(verb, verb.Zwischentabelle, ENCODING);

                    if (vers.Count > 0)
                    {
                        DBAuswahl dba = new DBAuswahl(verb.Beschreibung, false, util);
                        dba.SetzeVersionen(vers);
                        dba.ShowDialog();
                        Version ver = dba.GewählteVersion;
                        this.SRS = (int)dba.GewähltesSRS;
                        this.ENCODING = dba.GewählteKodierung;
                        dba = null;

                        if (ver == null)
                        {
                            OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Es ist keine Version ausgewählt. Es können keine Daten geladen werden.", "Warnung", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            // A new Datenbestand for the chosen version replaces dbe and is handed
                            // to the host as a Datenquelle in Ergebnis.
                            dbe = Datenbestand.Erzeuge(ver);
                            Ergebnis = new object[] { new Datenquelle(dbe, verb.Beschreibung) };
                        }

                        //Freigabe des Speichers
                        var iter = vers.GetEnumerator();
                        // Every version object read for the dialog is released with Vernichte
                        // afterwards.
                        while (iter.MoveNext()) 
                        { 
                            var ve = (Version)iter.Current;
                            ve.Vernichte();
                        }
                    }

                }
                else if (this.metadata.OkstraVersion == null)
                {
                    String hinweis = "Es wurde keine Version identifiziert. Es können keine Daten geladen werden.";
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(hinweis, "Warnung", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    dbe = Datenbestand.Erzeuge(this.metadata.OkstraVersion);
                    Ergebnis = new object[] { new Datenquelle(dbe, verb.Beschreibung) };
                }

                if (dbe != null)
                {
                    // Abfrage der Objektarten, die in der Datenbank vorkommen, 
                    // Die Klassen müssen in der richtigen Reihenfolge erzeugt werden, sonts resultiert Fehler "Kann keine Verbindung herstellen".
                    // Dafür Reihenfolge der Klassen aus alter Anwendung (Stand 20.04.2021) festlegen
                    SortedList objektArten = this.metadata.AltesFormat ? 
                        this.metadata.gibObjektarten(verb, dbe.GibVersion(), verb.Zwischentabelle, false, ENCODING) 
                            : this.metadata.GibObjektarten(ENCODING, false);

                    bool schemaOk = false;
                    // The structure counts as valid only if the intermediate table is among the
                    // tables or the metadata report a view for it; the test runs before that name
                    // is removed below.
                    if (objektArten.ContainsKey(verb.Zwischentabelle) || this.metadata.HatZwischentabellensicht)
                    {
                        schemaOk = true;
                    }

                    // The intermediate table, the tables named by DBVerbindung.Metadaten,
                    // Kopfdaten and VonNach, and two helper names are not object classes and are
                    // dropped so exportiere never loads them.
                    foreach (string tab in new string[] { verb.Zwischentabelle, DBVerbindung.Metadaten, DBVerbindung.Kopfdaten, DBVerbindung.VonNach, 
                        "_zwtab_typ_", verb.Zwischentabelle + "_data" })
                    {
                        if (objektArten.ContainsKey(tab)) objektArten.Remove(tab);
                    }

                    if (!schemaOk)
                    {
                        String hinweis = "Die Datenbank hat keine gültige Struktur. Es können keine Daten geladen werden.";
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(hinweis, "Warnung", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        Umgebung.Melde(-1, "Die Datenbank hat keine gültige Struktur. Es können keine Daten geladen werden, Abbruch.", eMeldTyp.WARNUNG);
                    }
                    else
                    {                        
                        // DB_TIMEOUT_FACTOR multiplies verb.Timeout before loading, e.g. a timeout
                        // of 30 and factor 4 give 120; the connections made from verb during
                        // loading start from that value.
                        int factor = Umgebung.GibEinstellung<int>(eEinstellung.DB_TIMEOUT_FACTOR);                        
                        Umgebung.Melde(-1, "Beginne Laden der Daten " + DateTime.Now.ToString(), eMeldTyp.INFO);
                        Umgebung.Melde(-1, verb.Beschreibung + ", Datenbank-Timeoutfaktor: " + factor.ToString() + (m_bUseThreads ? ", Threads: " + _maxThreads.ToString() : "") + ", Offene Verbindungen: " + DBVerbindung.OpenCount.ToString() + ", initial: " + openCount.ToString(), eMeldTyp.INFO);
                        
                        // Übergabe der Klassen in Array
                        string[] inputKlassen = new string[objektArten.Count]; 
                        objektArten.Keys.CopyTo(inputKlassen, 0);

                        if (progress != null)
                        {
                            progress.Melde(0, eFortTyp.TEILSCHRITTE_ANFANG);
                        }

                        verb.Timeout *= factor; 
                        // false means a cancel or a failed class; CANCELLED picks the message, and
                        // the statistics are written in either case.
                        if (!exportiere(verb, dbe, inputKlassen, progress, cancel))
                        {                            
                            if (CANCELLED)
                            {
                                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Das Laden von Daten aus der Datenbank wurde vom Benutzer abgebrochen.", "Warnung",
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                Umgebung.Melde(-1, "Das Laden von Daten aus der Datenbank wurde vom Benutzer abgebrochen.", eMeldTyp.WARNUNG);
                            }
                            else
                            {                            
                                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Es gab Probleme beim Laden von Daten aus der Datenbank. " +
                                    "Bitte überprüfen Sie das Protokoll.", "Warnung",
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            }
                        }

                        // Statistikausgabe
                        writeStatistik(dbe);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception not handled deeper ends the run here with a message box and a log
                // entry; finally still cleans up.
                var msg = "Fehler beim Laden von Daten aus der Datenbank. Die Meldung lautet:\n" + Oklabi_NET.Ausnahme.GibAusnahmeText(e);
                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(msg, "Fehler", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                Umgebung.Melde(-1, msg, eMeldTyp.Fehler);
            }
            finally
            {
                try
                {
                    // The log is released first, its own failure ignored, so the connection is
                    // still closed.
                    if (logger != null) { logger.Vernichte(); }
                }
                catch (Exception e) { String _ = e.Message; }
                if (verb != null) 
                { 
                    verb.SchließePG(); 
                }
                verb = null;

                if (progress != null)
                {
                    progress.Melde(0, eFortTyp.TEILSCHRITTE_ENDE);
                }

                Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.FORTSCHRITT);
                Umgebung.Melde(-1, "Laden der Daten beendet " + DateTime.Now.ToString() + ", Offene Verbindungen: " + DBVerbindung.OpenCount.ToString() + 
                    ", Maximum offene Verbindungen: " + DBVerbindung.MaxOpenCount.ToString(), eMeldTyp.INFO);

                // Switching UseThreads off stops and aborts the workers and drops semaphore and
                // mutexes, so the next run starts without leftover threads.
                UseThreads = false;
            }

            return ergebnisliste;
        }


        /// <summary>
        /// Übergabe des Namens zur Kategorie des Plugins
        /// </summary>
        /// <returns>Name</returns>
        public string Kategorie { get { return "Datenbank"; } }

        /// <summary>
        /// Übergabe des Namens des Plugins an die Plugin-Schnittstelle
        /// </summary>
        /// <returns>Name</returns>
        public string Beschreibung { get { return "laden"; } }

        /// <summary>
        /// Übergabe der Gruppen des Plugins an die Plugin-Schnittstelle
        /// </summary>
        public string[] Untergruppen { get { return new String[] { "in Bestand" }; } }

        /// <summary>
        /// Quelle oder Ziel
        /// </summary>
        public string Gruppe { get { return "Datenbank"; } }

        /// <summary>
        /// true, wenn der Assistent für mehrere Bestände verwendet werden kann.
        /// </summary>
        public bool Multibestand { get { return false; } }

        /// <summary>
        /// true, wenn der Assistent angezeigt werden soll
        /// </summary>
        public bool Anzeige { get { return anzeige; } set { anzeige = value; } }

        /// <summary>
        /// true, wenn der Assistent sichtbar werden soll
        /// </summary>
        public bool Sichtbarkeit { get { return sichtbarkeit; } set { sichtbarkeit = value; } }

        /// <summary>
        /// Übergabe der Parameter an die eigentliche Funktionalität
        /// </summary>
        public Object[] Parameter { get { return parameter; } set { parameter = value; } }

        /// <summary>
        /// Rückgabe des Ladeergebnisses
        /// </summary>
        public Object[] Ergebnis { get { return ergebnis; } set { ergebnis = value; } }

        /// <summary>
        /// Takes every semaphore slot once and gives them all back. Worker returns a slot only
        /// after its row has been processed, so this returns when every queued row is done.
        /// </summary>
        private void WarteAufAlleZeilen()
        {
            for (int i = 0; i < _maxList; i++) { _threadPool.WaitOne(); }
            _threadPool.Release(_maxList);
        }

        /// <summary>
        /// Blocks on the semaphore while _maxList rows are outstanding, then appends under the
        /// queue mutex. A slot is returned only by Worker after the row has been processed.
        /// </summary>
        private void addNext(Objektinformation info) 
        {
            _threadPool.WaitOne();
            this._ressourceGuard.WaitOne();
            this.listInfo.Add(info);
            this._ressourceGuard.ReleaseMutex();
        }
        
        /// <summary>
        /// Body of each worker thread: under _ressourceGuard it checks the stop flag, takes the
        /// first queued row and finds or creates its own connection, then releases the mutex before
        /// the slow processNext so the reader and other workers can go on.
        /// </summary>
        private void Worker()
        {            
            while (true)
            {
                this._ressourceGuard.WaitOne();
                if (m_bStopThread)
                {
                    var verb1 = this.mapConnection[Thread.CurrentThread.ManagedThreadId];
                    if (verb1 != null)
                    {
                        verb1.SchließePG();
                        this.mapConnection[Thread.CurrentThread.ManagedThreadId] = null;
                    }
                    this._ressourceGuard.ReleaseMutex();
                    return;
                }

                if (this.listInfo.Count > 0)
                {
                    var info = this.listInfo[0];
                    var verb2 = info.Verbindung;
                    this.listInfo.RemoveAt(0);

                    int managedId = Thread.CurrentThread.ManagedThreadId;
                    // Each thread opens one connection from the connection stored in the row and
                    // keeps it for its later rows instead of using the reader's connection.
                    var verb = this.mapConnection[managedId];
                    if (verb == null) 
                    {
                        verb = DBVerbindung.ErzeugePGVerbindung(verb2);
                        this.mapConnection[managedId] = verb;
                    }
                    info.Verbindung = verb;
                    this._ressourceGuard.ReleaseMutex();
                    try
                    {
                        // Only an exception marks the run as failed, through m_bSuccess under the
                        // mutex; exportiereKlasse checks that flag before each row.
                        processNext(info);
                    }
                    catch(Exception e) 
                    {
                        var msg = "Fehler beim Lesen der Klasse " + info.OA.GibName() + ", Meldung: \"" + Oklabi_NET.Ausnahme.GibAusnahmeText(e);
                        if (info.Statement.Length > 0)
                        {
                            msg += "\" Letze SQL-Abfrage: \"" + info.Statement + (info.Verbindung != null ? "\" mit Timeout: " + info.Verbindung.Timeout.ToString() : "\"");
                        }
                        Umgebung.Melde(-1, msg, eMeldTyp.Fehler);
                        this._ressourceGuard.WaitOne();
                        this.m_bSuccess = false;
                        this._ressourceGuard.ReleaseMutex();
                    }
                    // The slot is returned after processing, failed or not, so the reader can
                    // queue the next row.
                    _threadPool.Release();                    
                }
                else
                {
                    this._ressourceGuard.ReleaseMutex();
                    // Idle poll: with an empty queue the thread releases the mutex, sleeps 500 ms
                    // and looks again.
                    Thread.Sleep(500);
                }
            }
        }      


        /// <summary>
        /// Konvertierung eines Referenziersystems in eKoordRefSys
        /// </summary>
        private eKoordRefSys WandleSRS(string? prs, string? cs)
        {
            // The table is built once; each key is datum and coordinate system in lower case
            // joined by "@@@".
            if (this.srsMap == null)
            {
                this.srsMap = new Hashtable(16);
                this.srsMap.Add("DHDN@@@3GK2".ToLower(), eKoordRefSys.DHDN_GK2);
                this.srsMap.Add("DHDN@@@3GK3".ToLower(), eKoordRefSys.DHDN_GK3);
                this.srsMap.Add("DHDN@@@3GK4".ToLower(), eKoordRefSys.DHDN_GK4);
                this.srsMap.Add("DHDN@@@3GK5".ToLower(), eKoordRefSys.DHDN_GK5);
                this.srsMap.Add("42-83@@@3GK3".ToLower(), eKoordRefSys.GK3);
                this.srsMap.Add("42-83@@@3GK4".ToLower(), eKoordRefSys.GK4);
                this.srsMap.Add("42-83@@@3GK5".ToLower(), eKoordRefSys.GK5);
                this.srsMap.Add("42-83@@@6GK2".ToLower(), eKoordRefSys.GK2_6);
                this.srsMap.Add("42-83@@@6GK3".ToLower(), eKoordRefSys.GK3_6);
                this.srsMap.Add("WGS84@@@LATLON".ToLower(), eKoordRefSys.WGS84_LATLON);
                this.srsMap.Add("WGS84@@@LATLONH".ToLower(), eKoordRefSys.WGS84_LATLONH);
                this.srsMap.Add("ETRS89@@@LATLON".ToLower(), eKoordRefSys.ETRS89_LATLON);
                this.srsMap.Add("ETRS89@@@LATLONH".ToLower(), eKoordRefSys.ETRS89_LATLONH);
                this.srsMap.Add("ETRS89@@@UTM32".ToLower(), eKoordRefSys.ETRS89_UTM32);
                this.srsMap.Add("ETRS89@@@UTM33".ToLower(), eKoordRefSys.ETRS89_UTM33);
                this.srsMap.Add("RD@@@AMERSFOORT".ToLower(), eKoordRefSys.RD_AMERSFOORT);
            }

            // E.g. prs "ETRS89" and cs "UTM32" give "etrs89@@@utm32" and so ETRS89_UTM32; a null
            // part counts as empty, and any pair not in the table gives UBEKANNT.
            string rs = (prs == null ? "" : prs.ToLower()) + "@@@" + (cs == null ? "" : cs.ToLower());
            if (this.srsMap.ContainsKey(rs))
            {
                return (eKoordRefSys)this.srsMap[rs];
            }
            return eKoordRefSys.Unbekannt;
        }





        /// <summary>
        /// Anzahl der Objekte bestimmen
        /// </summary>
        private int gibObjektanzahl(DBVerbindung verb, String[] klassen, string version)
        {
            // Sums COUNT(*) of every class table over its own connection; the total is the
            // denominator of the progress percentage in exportiereKlasse. Table names are class
            // plus version suffix, lower-cased, then mapped through gibTabelle.
            int anzahl = 0;
            DBVerbindung? verb2 = null;
            Npgsql.NpgsqlDataReader? rs = null;

            try
            {
                verb2 = DBVerbindung.ErzeugePGVerbindung(verb);

                foreach (String klassenname in klassen)
                {
                    string sql = "SELECT COUNT(*) FROM " + gibTabelle((klassenname + version).ToLower()) + ";";
                    rs = verb2.PGDatenLesen(sql, this.ENCODING);
                    string possValue = "?";
                    int poss = 0;
                    // A count that does not parse as int adds 0, and an empty result adds nothing.
                    if (rs.HasRows)
                    {
                        while (rs.Read())
                        {
                            object[] e = new object[rs.FieldCount];
                            if (rs.GetValues(e) > 0)
                            {
                                possValue = e[0].ToString();
                                try
                                {
                                    poss = int.Parse(possValue);
                                }
                                catch (Exception err)
                                {
                                    string _ = err.Message;
                                    poss = 0;
                                }
                            }
                        }
                        anzahl += poss;
                    }
                    if (!rs.IsClosed)
                    {
                        rs.Close();
                    }
                    rs = null;
                }
                // Closed and nulled on the normal path, so finally closes it only after an
                // exception.
                verb2.SchließePG();
                verb2 = null;
            }
            finally
            {
                if (rs != null && !rs.IsClosed)
                {
                    rs.Close();
                }
                if (verb2 != null)
                {
                    verb2.SchließePG();
                }
            }

            return anzahl;
        }

        /// <summary>
        /// Elementare Exportfunktion
        /// </summary>
        /// <param name="verb">Datenbankverbindung</param>
        /// <param name="db">Ziel-Datenbestand</param>
        /// <param name="outputKlassen">Klassen, die exportiert werden sollen.</param>
        /// <returns>Status des Ladevorgangs</returns>
        protected bool exportiere(DBVerbindung verb, Datenbestand db, String[] outputKlassen, Fortschrittswaechter? progress, Abbruchsignal? cancel)
        {
            Version? v = null;
            DBImporteur? imp = null;

            try
            {
                v = db.GibVersion();
                imp = DBImporteur.Erzeuge(db);

                // Old-format tables carry the version text without dots as suffix, e.g. text
                // "2.10" gives "_210"; new-format tables have no suffix.
                string version = this.metadata != null && this.metadata.AltesFormat ? "_" + v.GibText().Replace(".", "") : "";

                // Wodurch sind Verzögerungen vor Abarbeiten der Objekte bedingt -> zählen
                int teilschritt = 0, anzahl = outputKlassen.Length;
                // Rows of all class tables; key-table rows are not in it, so the running count can
                // pass it and the percentage is capped later.
                int possAnzahl = gibObjektanzahl(verb, outputKlassen, version);
                int poss = 0;

                // Pass one: all class tables in the given order. Loading them fills keyMap with
                // every key value used, which must be complete before pass two reads the key
                // tables.
                foreach (String klassenname in outputKlassen)
                {
                    teilschritt++;
                    if (progress != null)
                    {
                        var oa = Objektart.Gib(klassenname, v);
                        Umgebung.Melde(-1, "Bearbeite Objektart " + oa.GibName(), eMeldTyp.INFO, eProtokollTyp.FORTSCHRITT);
                    }
                    if (cancel != null) 
                    {
                        // Cancel is checked before each table and per row inside exportiereKlasse;
                        // on cancel or a failing class the remaining tables are skipped and false
                        // is returned.
                        CANCELLED = cancel.Empfange();
                        if (CANCELLED) 
                        { 
                            return false;
                        }
                    }
                    if (!exportiereKlasse(verb, klassenname, imp, v, version, null, ref poss, possAnzahl, progress, cancel))
                    {
                        return false;
                    }
                    if (VERBOSE && db.GibAnzahlObjekte(klassenname) > 0)
                    {
                        Umgebung.Melde(-1, "Anzahl Objekte '" + klassenname + "': " + db.GibAnzahlObjekte(klassenname), eMeldTyp.INFO);
                    }
                }

                // Before keyMap is read, the queue is polled once a second for at most five
                // seconds so workers can take the rows that may still add keys; rows left over
                // produce a warning.
                // With threads, WarteAufAlleZeilen returns only after all queued rows have been
                // processed, so keyMap is complete.
                if (m_bUseThreads)
                {
                    WarteAufAlleZeilen();
                }
                if (m_bUseThreads && this.keyMap.Count > 0)
                {
                    this._ressourceGuard.WaitOne();
                    var size = this.listInfo.Count;
                    this._ressourceGuard.ReleaseMutex();
                    int max = 5;
                    while (size > 0 && max > 0) 
                    {
                        Thread.Sleep(1000);
                        max--;
                        this._ressourceGuard.WaitOne();
                        size = this.listInfo.Count;
                        this._ressourceGuard.ReleaseMutex();
                    }
                    this._ressourceGuard.WaitOne();
                    size = this.listInfo.Count;
                    this._ressourceGuard.ReleaseMutex();
                    if (size > 0) 
                    {
                        Umgebung.Melde(-1, "Anzahl offene Threads vor Export der Schlüsseltabellen: " + size.ToString(), eMeldTyp.WARNUNG);
                    }
                }

                // Abarbeiten der Schlüsseltabellen
                anzahl += this.keyMap.Count;

                // Pass two: each key table, with its collected key set passed to exportiereKlasse
                // as the row filter.
                var iter = this.keyMap.GetEnumerator();
                while (iter.MoveNext())
                {
                    teilschritt++;
                    String klassenname = (String)iter.Key;
                    Hashtable keyTable = (Hashtable)iter.Value;

                    if (progress != null)
                    {
                        var oa = Objektart.Gib(klassenname, v);
                        Umgebung.Melde(-1, "Bearbeite Schlüsseltabelle " + oa.GibName(), eMeldTyp.INFO, eProtokollTyp.FORTSCHRITT);
                    }
                    if (cancel != null)
                    {                        
                        if ((CANCELLED = cancel.Empfange()) == true)
                        {
                            return false;
                        }
                    }
                    if (!exportiereKlasse(verb, klassenname, imp, v, version, keyTable, ref poss, possAnzahl, progress, cancel))
                    {
                        return false;
                    }
                    if (VERBOSE && db.GibAnzahlObjekte(klassenname) > 0)
                    {
                        Umgebung.Melde(-1, "Anzahl Schlüsseltabellen-Objekte '" + klassenname + "': " + db.GibAnzahlObjekte(klassenname), eMeldTyp.INFO);
                    }
                }

                // A second wait before Verflechte, until all queued rows have been processed.
                if (m_bUseThreads)
                {
                    WarteAufAlleZeilen();
                    this._ressourceGuard.WaitOne();
                    var size = this.listInfo.Count;
                    this._ressourceGuard.ReleaseMutex();
                    int max = 5;
                    while (size > 0 && max > 0)
                    {
                        Thread.Sleep(1000);
                        max--;
                        this._ressourceGuard.WaitOne();
                        size = this.listInfo.Count;
                        this._ressourceGuard.ReleaseMutex();
                    }
                    this._ressourceGuard.WaitOne();
                    size = this.listInfo.Count;
                    this._ressourceGuard.ReleaseMutex();
                    if (size > 0)
                    {
                        Umgebung.Melde(-1, "Anzahl offene Threads vor Nachbehandlung des Datenbestands: " + size.ToString(), eMeldTyp.WARNUNG);
                    }
                }

                Umgebung.Melde(-1, "Nachbehandlung Datenbestand... ", eMeldTyp.INFO, eProtokollTyp.FORTSCHRITT);
                // Verflechte runs once, after all classes, key tables and relations are in the
                // importer.
                imp.Verflechte();
            }
            catch (Oklabi_NET.Ausnahme ex)
            {
                // Only Oklabi exceptions are caught here; other exceptions go up to FuehreAus.
                Umgebung.Melde(-1, Oklabi_NET.Ausnahme.GibAusnahmeText(ex), eMeldTyp.Fehler);
            }
            finally
            {
                // The last wait also runs after a cancel or error, before the importer is
                // destroyed, until all queued rows have reached it.
                if (m_bUseThreads)
                {
                    WarteAufAlleZeilen();
                    this._ressourceGuard.WaitOne();
                    var size = this.listInfo.Count;
                    this._ressourceGuard.ReleaseMutex();
                    int max = 5;
                    while (size > 0 && max > 0)
                    {
                        Thread.Sleep(1000);
                        max--;
                        this._ressourceGuard.WaitOne();
                        size = this.listInfo.Count;
                        this._ressourceGuard.ReleaseMutex();
                    }
                }
                try
                {
                    if (imp != null) { imp.Vernichte(); }
                }
                catch (Oklabi_NET.Ausnahme ex)
                {
                    Umgebung.Melde(-1, Oklabi_NET.Ausnahme.GibAusnahmeText(ex), eMeldTyp.Fehler);
                }
            }

            return true;
        }

        /// <summary>
        /// Exportiert alle Objekte einer Tabelle, Schlüsseltabelle vollständig, Objektarten nach einer anderen Kennung gefiltert.
        /// </summary>
        /// <param name="verb">Datenbankverbindung</param>
        /// <param name="klassenname">Klasse</param>
        /// <param name="imp">Importeur</param>
        /// <param name="v">Version</param>
        /// <param name="schluesselSet">Schlüssel für Schlüsseltabellen</param>
        /// <param name="aktuell">Anzahl der bereits geladenen Objekte</param>
        /// <param name="anzahlAlle">Anzahl aller zu ladenden Objekte</param>
        /// <returns>Status der Klasse</returns>
        private bool exportiereKlasse(DBVerbindung verb, string klassenname, DBImporteur imp, Version v, string version, Hashtable? schluesselSet,
            ref int aktuell, int anzahlAlle, Fortschrittswaechter? progress, Oklabi_NET.Abbruchsignal? cancel)
        {
            bool status = true;

            // Table name is class plus version suffix, mapped through gibTabelle.
            String datenquelle = gibTabelle(klassenname + version);

            DBVerbindung? verb2 = null;
            Npgsql.NpgsqlDataReader? rs = null;
            string? statement = "";

            try
            {
                String filter = "";
                // A key table reads only rows whose oid is among the collected keys, e.g. keys a
                // and b give " where oid in ('a','b')"; an empty set reads the whole table.
                if (schluesselSet != null && schluesselSet.Count > 0)
                {
                    filter = " where oid in (" + buildOidString(schluesselSet) + ")";
                }

                // Each class reads over its own connection built from verb; verb itself goes into
                // every Objektinformation so workers and exportiereRelationen can build their own.
                verb2 = DBVerbindung.ErzeugePGVerbindung(verb);
                // The count only feeds the progress text; the table is skipped just when it reads
                // exactly "0", so a count that could not be read ("?") still loads it.
                statement = "SELECT count(*) from " + datenquelle + filter;
                rs = verb2.PGDatenLesen(statement, this.ENCODING);
                string possValue = "?";
                int poss = 0;
                if (rs.HasRows)
                {
                    while (rs.Read())
                    {
                        object[] e = new object[rs.FieldCount];
                        if (rs.GetValues(e) > 0)
                        {
                            possValue = e[0].ToString();
                            try
                            {
                                poss = int.Parse(possValue);
                            }
                            catch (Exception err)
                            {
                                string _ = err.Message;
                                poss = 0;
                            }
                        }
                    }
                }
                if (!rs.IsClosed)
                {
                    rs.Close();
                }
                if (possValue != "0")
                {
                    // ResultSet für die Tabelle


                    statement = "SELECT * from " + datenquelle + filter + " LIMIT 1";
                    // A one-row SELECT * gives the column names, from which
                    // getEigenschaftenFromMetadata builds the property array and the real select
                    // list with geometries read as EWKT text.
                    rs = verb2.PGDatenLesen(statement, this.ENCODING);
                    Objektart oa = Objektart.Gib(klassenname, v);
                    int oid = oa.GibOID();
                    string objArtName = oa.GibName();
                    ArrayList properties = oa.GibEigenschaften(true);

                    int anzahlSpalten = rs.FieldCount;
                    string selectAttr = "";
                    Eigenschaft[] eArr = getEigenschaftenFromMetadata(anzahlSpalten, rs, properties, ref selectAttr);
                    if (!rs.IsClosed)
                    {
                        rs.Close();
                    }

                    // The real query; its column order equals eArr, and processNext relies on that
                    // to pair each value with its property.
                    statement = "SELECT " + selectAttr + " from " + datenquelle + filter;
                    rs = verb2.PGDatenLesen(statement, this.ENCODING);
                    int possCount = 0;

                    // Explicit, non-artificial properties of the class by name;
                    // exportiereRelationen accepts only relation roles found here.
                    Hashtable propertyNames = new Hashtable();
                    ArrayList eigList = oa.GibEigenschaften(true);
                    for (int idx = 0; idx < eigList.Count; idx++)
                    {
                        Eigenschaft eig2 = (Eigenschaft)eigList[idx];
                        if (eig2 != null && !eig2.IstImplizit() && !eig2.IstKuenstlich())
                        {
                            propertyNames[eig2.GibName()] = eig2;
                        }
                    }

                    while (rs.Read())
                    {
                        possCount++;
                        aktuell++;

                        if (progress != null)
                        {
                            // Percentage rounded half up and capped at 100, e.g. 3 of 7 rows gives
                            // 42.86 + 0.5, so 43.
                            int prog = (int)((100.0 * aktuell / anzahlAlle + 0.5));
                            progress.Melde(Math.Min(prog, 100), eFortTyp.RELATIV);

                            // Classes with under 100 rows report every row, larger ones every
                            // 47th, e.g. rows 47, 94 and 141.
                            if (poss < 100 || possCount % 47 == 0)
                            {
                                Umgebung.Melde(-1, String.Format("Bearbeite Objektart {0} ({1:d} von {2})", objArtName, possCount, possValue), eMeldTyp.INFO, eProtokollTyp.FORTSCHRITT);
                            }
                        }
                        if (cancel != null)
                        {
                            // Cancel closes reader and connection at once and returns false; rows
                            // already queued still run in the workers.
                            CANCELLED = cancel.Empfange();
                            if (CANCELLED)
                            {
                                if (rs != null && !rs.IsClosed)
                                {
                                    rs.Close();
                                }
                                rs = null;
                                if (verb2 != null)
                                {
                                    verb2.SchließePG();
                                }
                                verb2 = null;
                                return (false);
                            }
                        }
                        // With threads, a failure in any worker stops reading this class and
                        // status carries false to the caller.
                        if (m_bUseThreads)
                        {
                            this._ressourceGuard.WaitOne();
                            status = m_bSuccess;
                            this._ressourceGuard.ReleaseMutex();
                            if (!status) { break; }
                        }
                        // The snapshot is taken before the next Read moves the reader; it carries
                        // verb, not verb2, because verb2 is closed when this method ends.
                        Objektinformation info = new Objektinformation(verb, statement, version, imp, oa, eArr, rs, anzahlSpalten, ref propertyNames);
                        if (m_bUseThreads)
                        {
                            // Thread-Variante
                            addNext(info);
                        }
                        else
                        {
                            processNext(info);
                        }
                    }
                    // Cleared after the loop, so an error raised later is logged without this SQL.
                    statement = "";
                }
            }
            catch (Exception e)
            {
                // Any exception ends this class with false and one log entry naming the class, the
                // last SQL and its timeout.
                status = false;
                var msg = "Fehler beim Lesen der Klasse " + klassenname + ", Meldung: \"" + Oklabi_NET.Ausnahme.GibAusnahmeText(e);
                if (statement.Length > 0)
                {
                    msg += "\" Letze SQL-Abfrage: \"" + statement + (verb2 != null ? "\" mit Timeout: " + verb2.Timeout.ToString() : "\"");
                }
                Umgebung.Melde(-1, msg, eMeldTyp.Fehler);                
            }
            finally
            {
                if (rs != null && !rs.IsClosed)
                {
                    rs.Close();
                }
                if (verb2 != null)
                {
                    verb2.SchließePG();
                }
            }

            return status;
        }

        /// <summary>
        /// Builds one object from a row: the oid column gives the id, every other column becomes an
        /// attribute or key-table link through setWert, and relation rows follow through
        /// exportiereRelationen. Runs on the reader thread or a worker; importer calls go through
        /// _importGuard whenever it exists.
        /// </summary>
        private bool processNext(Objektinformation info)
        {
            bool status = true;

            AnyType? id = null, objektwert = null;
            string oid = "";
            int intOid = info.OA.GibOID();
            string objArtName = info.OA.GibName();

            for (int i = 0; i < info.Count; i++)
            {
                Eigenschaft eig = info.getProperty(i);
                object val = info.getValue(i);
                // A string in a column without property sets the id as class OID and value joined
                // by a dot, e.g. OID 42 and oid "abc" give "42.abc"; other such values are
                // skipped.
                if(eig == null)
                {
                    // Fachobjekt erzeugen (zunächst ohne Attribute)
                    if (id == null && val.GetType().Equals(typeof(String)))
                    {
                        oid = (string)val;
                        id = AnyType.Erzeuge(intOid + "." + oid);                        
                    }
                    continue;
                }

                var name = eig.GibName();
                bool bKey = false;                                
                Objektart? oaToSet = eig.GibAssoziation();

                // Schlüsseltabellen für Aufzählungen kenntlich machen
                if (oaToSet != null && oaToSet.IstSchluesseltabelle())
                {
                    // Properties associated with a key-table class are linked to key objects
                    // instead of being stored as values.
                    bKey = true;
                }

                // setWert also records key values in keyMap. An attribute is imported only once id
                // is set, so the oid column has to come before the attribute columns.
                objektwert = setWert(eig, val, bKey, oaToSet, objektwert);
                if (objektwert != null && id != null)
                {
                    if (!bKey)
                    {
                        // Objektattribut als Import eines virtuellen Objektes,
                        // Objekt wird butto-up erzeugt, zunächst Aufzählungen usw.

                        // Bestandsmanipulation hat synchron abzulaufen
                        if (_importGuard != null) { _importGuard.WaitOne();}
                        try
                        {
                            // Plain attributes are imported as values of the object with this id.
                            info.Importeur.Uebernimm(NAMESP, id, objArtName, name, objektwert, false, true);
                        }
                        finally
                        {
                            if (_importGuard != null) { _importGuard.ReleaseMutex(); }
                        }                        
                    }
                    else
                    {
                        // Nicht geordnete Schlüsseltabelle wird als eine Relation importiert
                        if (!objektwert.IstMehrwertig())
                        {
                            // Bestandsmanipulation hat synchron abzulaufen
                            if (_importGuard != null) { _importGuard.WaitOne(); }
                            try
                            {
                                // A single key is imported as one link to the key object.
                                info.Importeur.Verknuepfe(NAMESP, id, objArtName, name, NAMESP, objektwert, oaToSet.GibName(), true);
                            }
                            finally
                            {
                                if (_importGuard != null) { _importGuard.ReleaseMutex(); }
                            }
                        }
                        else
                        {
                            // Geordnete Schlüsseltabelle wird auf 1:n-Relation verteilt und als mehrere Relationen importiert
                            Enumerator? joiter = null;
                            // Bestandsmanipulation hat synchron abzulaufen
                            if (_importGuard != null) { _importGuard.WaitOne(); }
                            try
                            {
                                string modelObjktArtName = oaToSet.GibName();
                                // A multi-valued key is split into one link per entry, each built
                                // as a temporary AnyType and destroyed right after use.
                                joiter = objektwert.GibEnumerator();
                                while (!joiter.IstBeendet())
                                {
                                    AnyType t = AnyType.Erzeuge(joiter.GibObjekt<string>());
                                    info.Importeur.Verknuepfe(NAMESP, id, objArtName, name, NAMESP, t, modelObjktArtName, true);
                                    t.Vernichte();
                                    joiter.Weiter();
                                }
                            }
                            finally
                            {
                                if (joiter != null) { joiter.Vernichte(); }
                                if (_importGuard != null) { _importGuard.ReleaseMutex(); }
                            }
                        }
                    }
                    // Released after import so the next column starts with no value.
                    objektwert.Vernichte();
                    objektwert = null;
                }
            }

            // Ablage der Objektverknüpfung (Attribut mit Assoziation)
            if (!exportiereRelationen(info.Verbindung, info.Version, oid, objArtName, info.OA, info.Importeur, id, info.Properties))
            {
                status = false;
            }      

            // The id is released after the relations are stored; the result is false only when
            // exportiereRelationen reported a problem.
            if (id != null) 
            { 
                id.Vernichte();
                id = null;
            }

            return status;
        }


        


        /// <summary>
        /// Treats both null and DBNull, which the reader returns for SQL NULL, as missing.
        /// </summary>
        private bool ValueIsNull(object? val)
        {
            return (val == null || Object.Equals(val, DBNull.Value));
        }


        /// <summary>
        /// Setzen der Attribute in einem Objekt
        /// </summary>
        /// <param name="e">Attribut</param>
        /// <param name="val">Eigenschaft</param>
        /// <param name="bKey">Attribut ist eine Zieltabelle</param>
        /// <param name="assoz">Assoziation</param>
        /// <param name="wert">Wert</param>
        private AnyType? setWert(Eigenschaft e, object? val, bool bKey, Objektart? assoz, AnyType? wert)
        {
            
            // Converts one column value into an AnyType by the property's type; null or DBNull
            // returns wert unchanged. Each cast below fixes the CLR type the column must deliver,
            // and a mismatch throws up to the caller of processNext.
            eTyp et = e.GibTyp();
            // E.g. a multi-valued ordered property gives liste, and the containers built below are
            // then ordered lists.
            aggregation agg = e.IstMehrwertig() ? (e.IstGeordnet() ? aggregation.liste : aggregation.menge) : aggregation.ohne;

            if (bKey)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    if(this.VERBOSE)
                    {
                        Umgebung.Melde(-1, "Schlüsseltab " + assoz.GibName() + "   zu " + e.GibName() + "   OID: " + e.GibOID().ToString(), eMeldTyp.DEBUG);
                    }

                    string schlValue;                
                    if (agg == aggregation.ohne)
                    {
                        // Key values pass through transcode, are recorded in keyMap for pass two,
                        // and become the id of the key object, e.g. key-table OID 17 and key "01"
                        // give "17.01".
                        schlValue = transcode((String)val);
                        fillKeyMap(assoz.GibName(), schlValue);

                        wert = AnyType.Erzeuge(assoz.GibOID() + "." + schlValue);
                    }
                    else
                    {
                        object? bar = val;
                        String[]? sArr = null;

                        if (bar != null)
                        {
                            // A single string for a multi-valued key is treated as a one-element
                            // array.
                            if (bar.GetType().Equals(typeof(string)))
                            {
                              sArr = new string[] { (string)bar };
                            }
                            else 
                            {
                                sArr = (string[])bar;
                            }                            
                        }
                        
                        if (sArr != null)
                        {
                            for (int ii = 0; ii < sArr.Length; )
                            {
                                schlValue = transcode(sArr[ii++]);
                                fillKeyMap(assoz.GibName(), schlValue);

                                // ii has already been incremented, so ii == 1 marks the first
                                // element, which creates the container; later elements are added
                                // to it.
                                if (ii == 1)
                                {
                                    wert = AnyType.Erzeuge(assoz.GibOID() + "." + schlValue, agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(assoz.GibOID() + "." + schlValue);
                                }
                            }
                        }
                    }
                }
            }
            else if (et == eTyp.GEOMETRIE)
            {
                // Zuweisung
                if (!ValueIsNull(val))
                {
                    // Expects EWKT text from st_asewkt, e.g. "SRID=n;POINT(1 2)": the part before
                    // ';' is split on '=' and its number mapped to a reference system, the rest is
                    // the WKT.
                    String gsql = (String)val;

                    int idx = gsql.IndexOf(";");
                    eKoordRefSys prs = eKoordRefSys.Unbekannt;
                    if (idx > 0)
                    {
                        String[] sArr2 = gsql.Substring(0, (idx)).Split("=".ToCharArray());
                        if (sArr2.Length == 2)
                        {
                            try
                            {
                                // A number that does not parse keeps UBEKANNT, and a text without
                                // ';' is used whole with UBEKANNT.
                                prs = gibEKoordRefSysZuSrid(Int32.Parse(sArr2[1]));
                            }
                            catch (Exception e2)
                            {
                                Ausnahme.GibAusnahmeText(e2);
                            }
                        }
                        gsql = gsql.Substring(idx + 1);
                    }
                    Geometrie? geom = null;                    
                    // The property's unit decides the geometry kind: E550/E554 point, E551/E555
                    // line of straight segments, E552/E556 polygon, E553/E557 structure; any other
                    // unit logs a warning and yields no value.
                    eEinheitTyp typ = e.GibEinheit();
                    if (typ == eEinheitTyp.E550 || typ == eEinheitTyp.E554)
                    {
                        geom = Geometrie.Erzeuge(eGeoTyp.PUNKT, prs, gsql);
                    }
                    else if (typ == eEinheitTyp.E551 || typ == eEinheitTyp.E555)
                    {
                        geom = Geometrie.Erzeuge(eGeoTyp.LINIE, prs, gsql, eLinientyp.GERADENSTUECK);
                    }
                    else if (typ == eEinheitTyp.E552 || typ == eEinheitTyp.E556)
                    {
                        geom = Geometrie.Erzeuge(eGeoTyp.POLYGON, prs, gsql);
                    }
                    else if (typ == eEinheitTyp.E553 || typ == eEinheitTyp.E557)
                    {
                        geom = Geometrie.Erzeuge(eGeoTyp.STRUKTUR, prs, gsql);                        
                    }
                    else
                    {
                        Umgebung.Melde(-1, "sonstige, nicht implementierte Geomtrie: " + gsql, eMeldTyp.WARNUNG);
                    }
                    if (geom != null)
                    {
                        wert = AnyType.Erzeuge(geom);
                    }
                }
            }
            else if (et == eTyp.ZEICHENKETTE)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    String s;

                    if (agg == aggregation.ohne)
                    {
                        s = transcode((String)val);
                        wert = AnyType.Erzeuge((object)s);
                    }
                    else
                    {
                        string[]? sArr = (string[])(val);
                        if (sArr != null)
                        {                            
                            for (int ii = 0; ii < sArr.Length; )
                            {
                                s = transcode(sArr[ii++]);
                                if (ii == 1)
                                {
                                    wert = AnyType.Erzeuge(s, agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(s);
                                }
                            }
                        }
                    }
                }
            }
            else if (et == eTyp.Ganzzahl)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    if (agg == aggregation.ohne)
                    {
                        wert = AnyType.Erzeuge((int)(val));
                    }
                    else
                    {
                        int[]? iArr = (int[])(val);
                        if (iArr != null)
                        {
                            for (int ii = 0; ii < iArr.Length; )
                            {
                                // Unlike the text and key branches, ii is tested before it is
                                // incremented, so 0 marks the first element.
                                if (ii == 0)
                                {
                                    wert = AnyType.Erzeuge(iArr[ii++], agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(iArr[ii++]);
                                }
                            }
                        }
                    }
                }
            }
            else if (et == eTyp.Reell)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    if (agg == aggregation.ohne)
                    {
                        wert = AnyType.Erzeuge((double)(val));
                    }
                    else
                    {
                        double[]? dArr = (double[])(val);
                        if (dArr != null)
                        {
                            for (int ii = 0; ii < dArr.Length; )
                            {
                                if (ii == 0)
                                {
                                    wert = AnyType.Erzeuge(dArr[ii++], agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(dArr[ii++]);
                                }
                            }
                        }
                    }
                }
            }
            else if (et == eTyp.LOGISCH)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    if (agg == aggregation.ohne)
                    {
                        bool b = (bool)(val);
                        // Created with false, then set to the value read.
                        wert = AnyType.Erzeuge(false);
                        wert.Setze<bool>(b);
                    }
                    else
                    {
                        bool[]? bArr = (bool[])(val);
                        if (bArr != null)
                        {
                            for (int ii = 0; ii < bArr.Length; )
                            {
                                if (ii == 0)
                                {
                                    wert = AnyType.Erzeuge(bArr[ii++], agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(bArr[ii++]);
                                }
                            }
                        }
                    }
                }
            }
            else if (et == eTyp.DATUM)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    // E120 units take only the date part and E137 units only the time part; the
                    // other fields stay 0, and any other unit gives an all-zero Datum.
                    int jahr = 0, monat = 0, tag = 0, stunde = 0, minute = 0, sekunde = 0;
                    if (agg == aggregation.ohne)
                    {
                        if (val.GetType().Equals(typeof(System.DateTime)))
                        {
                            DateTime dt = (DateTime)(val);
                            if (e.GibEinheit() == eEinheitTyp.E120)
                            {
                                jahr = dt.Year;
                                monat = dt.Month;
                                tag = dt.Day;
                            }
                            else if (e.GibEinheit() == eEinheitTyp.E137)
                            {
                                stunde = dt.Hour;
                                minute = dt.Minute;
                                sekunde = dt.Second;
                            }
                        }
                        else
                        {
                            // Values that are not DateTime are cast to NpgsqlDateTime.
                            NpgsqlDateTime dt = (NpgsqlDateTime)(val);
                            if (e.GibEinheit() == eEinheitTyp.E120)
                            {
                                jahr = dt.Year;
                                monat = dt.Month;
                                tag = dt.Day;
                            }
                            else if (e.GibEinheit() == eEinheitTyp.E137)
                            {
                                stunde = dt.Time.Hours;
                                minute = dt.Minute;
                                sekunde = dt.Time.Seconds;
                            }
                        }
                        wert = AnyType.Erzeuge(Datum.Erzeuge(jahr, monat, tag, stunde, minute, sekunde, 0));
                    }
                    else
                    {
                        NpgsqlDateTime[] dtArr = null;
                        DateTime[]? dtArr2=null;
                        int len = 0;
                        if (val != null)
                        {
                            if (val.GetType().Equals(typeof(System.DateTime[])))
                            {
                                dtArr2 = (DateTime[])(val);
                                len = dtArr2.Length;
                            }
                            else 
                            {
                                dtArr = (NpgsqlDateTime[])(val);
                                len = dtArr.Length;
                            }
                        }

                        // An empty container is made first, so an empty array still yields a
                        // value; the first element replaces it with a new container.
                        wert = AnyType.Erzeuge(agg == aggregation.liste);
                        if (len > 0)
                        {
                            for (int ii = 0; ii < len; )
                            {
                                jahr = 0;
                                monat = 0;
                                tag = 0;
                                stunde = 0;
                                minute = 0;
                                sekunde = 0;
                                Datum d;
                                if (dtArr2 != null)
                                {
                                    DateTime dt = (DateTime)dtArr2[ii++];
                                    if (e.GibEinheit() == eEinheitTyp.E120)
                                    {
                                        jahr = dt.Year;
                                        monat = dt.Month;
                                        tag = dt.Day;
                                    }
                                    else if (e.GibEinheit() == eEinheitTyp.E137)
                                    {
                                        stunde = dt.Hour;
                                        minute = dt.Minute;
                                        sekunde = dt.Second;
                                    }
                                }
                                else
                                {
                                    NpgsqlDateTime dt = (NpgsqlDateTime)dtArr[ii++];
                                    if (e.GibEinheit() == eEinheitTyp.E120)
                                    {
                                        jahr = dt.Year;
                                        monat = dt.Month;
                                        tag = dt.Day;
                                    }
                                    else if (e.GibEinheit() == eEinheitTyp.E137)
                                    {
                                        stunde = dt.Time.Hours;
                                        minute = dt.Minute;
                                        sekunde = dt.Time.Seconds;
                                    }
                                }
                                d = Datum.Erzeuge(jahr, monat, tag, stunde, minute, sekunde, 0);
                                if (ii == 1)
                                {
                                    wert = AnyType.Erzeuge(d, agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(d);
                                }
                            }
                        }
                    }
                }
            }
            else if (et == eTyp.Kommazahl)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    if (agg == aggregation.ohne)
                    {
                        wert = AnyType.Erzeuge((float)(val));
                    }
                    else
                    {
                        float[] fArr = (float[])(val);
                        if (fArr != null)
                        {
                            for (int ii = 0; ii < fArr.Length; )
                            {
                                if (ii == 0)
                                {
                                    wert = AnyType.Erzeuge(fArr[ii++], agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(fArr[ii++]);
                                }
                            }
                        }
                    }
                }
            }
            else if (et == eTyp.REFERENZ)
            {
                // Zuweisung
                if(!ValueIsNull(val))
                {
                    if (agg == aggregation.ohne)
                        wert = AnyType.Erzeuge((long)(val));
                    else
                    {
                        long[]? lArr = (long[])(val);
                        if (lArr != null)
                        {
                            for (int ii = 0; ii < lArr.Length; )
                            {
                                if (ii == 0)
                                {
                                    wert = AnyType.Erzeuge(lArr[ii++], agg == aggregation.liste);
                                }
                                else
                                {
                                    wert.FuegeHinzu(lArr[ii++]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {                
                // Unsupported types only log a warning and return wert unchanged.
                Umgebung.Melde(-1, e.GibName() + " mit Typ " + Umgebung.GibTextZuWert(eAufzaehlungen.eTyp, (int)et) + " nicht implementiert.", eMeldTyp.WARNUNG);
            }
            return (wert);
        }

        /// <summary>
        /// DB-Zeichensatz (Standard) in LR8-Zeichensatz konvertieren
        /// </summary>
        /// <param name="sVal"></param>
        private String transcode(String sVal)
        {
            // Null and empty strings come back unchanged.
            if (sVal == null || sVal.Length == 0) { return (sVal); }

            // Umkodieren von falsch gelesenem UTF-8
            if (ENCODING.ToUpper() == "UTF-8")
            {
                // Only when ENCODING equals UTF-8 in upper case and the text holds one of these
                // sequences is the whole string re-decoded: its characters become bytes through
                // the latin1 encoding and are read again as UTF-8. Strings without any of them are
                // returned as they are.
                string[] repl = { "Ã¤", "Ã¶", "Ã¼", "Ã„", "Ã–", "Ãœ", "ÃŸ", "Â§", "â‚¬", "Â²", "Â³" };
                int i = 0;
                while (i < repl.Length)
                {
                    if (sVal.Contains(repl[i++]))
                    {
                        System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
                        System.Text.Encoding latin1 = System.Text.Encoding.GetEncoding(28591);

                        String sValNeu = utf8.GetString(latin1.GetBytes(sVal));
                        return (sValNeu);
                    }
                }
            }

            return (sVal);
        }


        /// <summary>
        /// Exportieren einer Beziehung
        /// </summary>
        /// <param name="verb">Datenbankverbindung</param>
        /// <param name="version">Version</param>
        /// <param name="oid">OID</param>
        /// <param name="oa">Objektart</param>
        /// <param name="imp">Importeur</param>
        /// <param name="id">Id</param>
        /// <param name="properties">Eigenschaften</param>
        /// <returns>Ergebnis des Exportierens der Beziehung</returns>
        private bool exportiereRelationen(DBVerbindung verb,string version, string oid,string objArtName, Objektart oa, DBImporteur imp, AnyType id, Hashtable properties)
        {
            // propertyOk and attTypeIssueOk collect problems over all rows, which are reported
            // together after the loop.
            bool status = true, propertyOk = true, attTypeIssueOk = false;

            String? schemaMark = null,sfalse=null,starget=null, targetError="";

            DBVerbindung? verb2 = null;
            Npgsql.NpgsqlDataReader? rs = null;            
            // Reads the relation rows of this object from the intermediate table in seqnr order;
            // quotes in id and class name are doubled so they stay literals. Only role, rid,
            // source and target are used.
            String queryRela = "SELECT role,rid,seqnr,source,target FROM " + gibTabelle("zwischentab" + version) + " WHERE id= '" + (oid == null ? oid : oid.Replace("'", "''")) +
                    "' AND lower(source) = '" + objArtName.ToLower().Replace("'", "''") + "' ORDER BY seqnr";

            try
            {
                verb2 = DBVerbindung.ErzeugePGVerbindung(verb);
                rs = verb2.PGDatenLesen(queryRela, this.ENCODING);
                while (rs.Read())
                {
                    String propName = rs.GetString(0);
                    String schluessel = rs.GetString(1);
                    String quelle = rs.GetString(3);
                    String ziel = rs.GetString(4);

                    Eigenschaft attr=null;
                    // The target class comes from the row, and its name is the class the link is
                    // recorded against.
                    Objektart attrType = null, oaToImport = Objektart.Gib(ziel, oa.GibVersion());
                    String attrName = oaToImport.GibName();

                    bool bImport = true;


                    // A role not among the class's explicit properties is recorded as a wrong name
                    // and skipped.
                    if(!properties.ContainsKey(propName))
                    {
                        schemaMark = schemaMark == null ? propName : schemaMark + "," + propName;
                        starget = "";
                        propertyOk = false;
                        bImport = false;
                    }
                    else
                    {
                        attr = (Eigenschaft)properties[propName];
                        attrType = attr.GibAssoziation(); 
                        starget = attrType == null ? "" : attrType.GibName(); 
                    }
                    // A target other than the property's associated class is accepted when that
                    // class is among its superclasses, otherwise it is recorded as a wrong target
                    // and skipped; a property without association skips this test.
                    if (starget.Length > 0 && !starget.Equals(attrName))
                    {
                        // Prüfen wegen Superklasse
                        ArrayList listSuper3 = new ArrayList();
                        OKSTRAWerkzeug.Navigator.GibSuperklassen(oaToImport, ref listSuper3);
                        if (!listSuper3.Contains(starget))
                        {
                            targetError += attrName + "(verlangt:" + starget + ")" + ", ";
                            attTypeIssueOk = true;
                            bImport = false;
                        }
                    }

                    if (bImport && attr != null && !attr.IstGeordnet() && attrType != null)
                    {
                        // Wenn das Attribut inverse_of gesetzt ist und in der Ziel-Objektart als geordnet markiert ist, wird das Attribut ausgelassen
                        String invName = attr.GibInverse();
                        // The inverse is looked up only when a name is given.
                        Eigenschaft inverseAttr = invName.Length > 0 ? Eigenschaft.Gib(invName, attrType) : null;
                        if(inverseAttr != null && inverseAttr.IstGeordnet()) { bImport = false; } 
                    }

                    if (bImport)
                    {
                        // Hier PROBLEM in Bestandsgetriebe mit Threads, darum Absicherung
                        string val = oaToImport.GibOID() + "." + schluessel;
                        if (_importGuard != null) { _importGuard.WaitOne(); }
                        try
                        {
                            imp.Verknuepfe(NAMESP, id, objArtName, propName, NAMESP, AnyType.Erzeuge(val), attrName, true);
                        }
                        finally
                        {
                            if (_importGuard != null) { _importGuard.ReleaseMutex(); }
                        }
                    }
                }
            }
            catch (Exception e)
            {                
                status = false;
                Umgebung.Melde(-1, Oklabi_NET.Ausnahme.GibAusnahmeText(e), eMeldTyp.Fehler);
            }
            finally
            {
                if (rs != null && !rs.IsClosed)
                {
                    rs.Close();
                }
                if (verb2 != null)
                {
                    verb2.SchließePG();
                }
            }

            // One message per object lists all wrong role names and targets and makes the result
            // false.
            if (!propertyOk || attTypeIssueOk)
            {
                var msg = "Probleme beim Auslesen von Relationen zum Fachobjekt mit der OID " + oid + ", Objektart " + oa.GibName();
                if (!propertyOk) { msg += ", falsche Eigenschaftsnamen: " + schemaMark; }
                if (attTypeIssueOk) { msg += ", falsche Zielobjektart(en): " + targetError; }

                Umgebung.Melde(-1, msg, eMeldTyp.Fehler);
                status = false;
            }
            return (status);
        }


        /// <summary>
        /// Erstellen eines Strings aus den Schlüsseln des SchluesselSets
        /// </summary>
        /// <param name="schluesselSet">Schlüssel</param>
        /// <returns>String</returns>
        private String buildOidString(Hashtable schluesselSet)
        {
            // E.g. keys a and b'c give 'a','b''c': quotes are doubled and only later entries get a
            // leading comma. The order follows Hashtable enumeration; a null or empty set gives an
            // empty string.
            StringBuilder buf = new StringBuilder();
            bool first = true;

            if (schluesselSet != null)
            {
                var iter = schluesselSet.GetEnumerator(); 
                while (iter.MoveNext())
                {
                    String oid = (String)iter.Key;
                    if (oid != null) { oid = oid.Replace("'", "''"); }
                    if (!first)
                    {
                        buf.Append(",'").Append(oid).Append("'");
                    }
                    else
                    {
                        first = false;
                        buf.Append("'").Append(oid).Append("'");
                    }
                }
            }

            return (buf.ToString());
        }

        /// <summary>
        /// Übergabe der Metadaten eines OneToSomeBestandes in ein Eigenschaftsliste
        /// </summary>
        /// <param name="anzahlSpalten">Anzahl der Spalten</param>
        /// <param name="rs">Datenübergabe der Spalten</param>
        /// <returns>Metadaten der Eigenschaften</returns>
        private Eigenschaft[] getEigenschaftenFromMetadata(int anzahlSpalten, Npgsql.NpgsqlDataReader rs, ArrayList eList, ref string spalten)
        {
            // Walks the columns in order and fills eArr and the select list in step, so column i
            // of the later query and eArr[i] always belong together.
            spalten = "";
            Eigenschaft[] eArr = new Eigenschaft[anzahlSpalten];
            for (int i = 0; i < anzahlSpalten; i++)
            {
                string colName = rs.GetName(i);
                string name = colName.ToLower();
                // Matching uses the lower-cased name after Okstra2Db.EscapeName, while the SQL
                // keeps the original column name.
                string newName = Okstra2Db.EscapeName(name, false);
                if(newName != name)
                {
                    Umgebung.Melde(-1, "Spaltenname in Datenbank " + name + " wurde geändert in " + newName, eMeldTyp.WARNUNG);
                    name = newName;
                }

                if (spalten.Length > 0)
                {
                    spalten += ",";
                }                        

                // Postgis gibt Geometrien als Ergebnis von ST_AsEWKT in der internen Datenbankbrache zurück
                eArr[i] = null;

                // Spezielle Sonderbehandlung für Spalte oid
                if (name.Equals("oid"))
                {
                    // The oid column keeps a null property; processNext reads the object id from
                    // it.
                    spalten += colName;
                    continue;
                }

                // A column ending in _geom is matched to the property of the stripped name and
                // read as EWKT under that name, e.g. lage_geom becomes "st_asewkt(lage_geom) as
                // lage" with property lage.
                if (name.EndsWith("_geom"))
                {
                    // Postgis Geometrie
                    name = name.Replace("_geom","");
                    foreach (Eigenschaft e in eList)
                    {
                        if (e.GibName().ToLower().Equals(name))
                        {
                            eArr[i] = e;
                            break;
                        }
                    }
                    spalten += "st_asewkt(" + colName + ") as " + colName.Replace("_geom","");                                
                    continue;
                }

                // Any other column is matched by name; unmatched ones are selected unchanged with
                // a null property.
                bool found = false;
                foreach (Eigenschaft e in eList)
                {
                    if (e.GibName().ToLower().Equals(name))
                    {
                        eArr[i] = e;
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    // A column matched to a geometry property is read as EWKT as well, without
                    // alias.
                    if (eArr[i] != null && eArr[i].GibTyp() == eTyp.GEOMETRIE)
                    {
                        // Postgis Geometrie
                        spalten += "st_asewkt(" + colName + ")";                        
                    }
                    else {
                        spalten += colName;
                    }

                    continue; 
                }

                // Spalte unverändert abholen
                spalten += colName;
            }

            return eArr;

        }


        /// <summary>
        /// Sammeln der Schlüssel von Aufzählungen
        /// </summary>
        /// <param name="assozName">Assoziierte Objektart</param>
        /// <param name="schluessel">Wert der Schlüsselspalte</param>
        private void fillKeyMap(String assozName, String? schluessel)
        {
            // Under _keytableGuard when threads run: creates the set of a key-table class with its
            // first key and adds each new key once; duplicates are ignored and logged only in
            // VERBOSE mode.
            if (_keytableGuard != null) {_keytableGuard.WaitOne();}
            try {
            if (keyMap.ContainsKey(assozName))
            {
                Hashtable set = (Hashtable)keyMap[assozName];
                if (!set.ContainsKey(schluessel))
                {
                    set.Add(schluessel, true);
                }
                else if (VERBOSE)
                {
                    Umgebung.Melde(-1, "Schlüssel schon in Liste für Schlüsseltabelle " + assozName + " enthalten.", eMeldTyp.DEBUG);
                }
            }
            else
            {
                Hashtable set = new Hashtable();
                set.Add(schluessel, true);
                keyMap.Add(assozName, set);
            }
            } finally {
                if (_keytableGuard != null) { _keytableGuard.ReleaseMutex(); }
            }
        }

        /// <summary>
        /// Ermitteln des Tabellennamens über die Metadaten
        /// </summary>
        /// <param name="tab">Tabelle</param>
        /// <returns>Tabellenname</returns>
        private string gibTabelle(string tab)
        {
            // Table names pass through the metadata mapping when metadata exist.
            if (this.metadata != null) { return (this.metadata.GibTabelle(tab)); }
            return (tab);
        }

        /// <summary>
        /// Erstellen einer Statistik
        /// </summary>
        /// <param name="bestand">Datenbestand</param>
        public static void writeStatistik(Datenbestand? bestand)
        {
            // Logs one line per loaded class with its object count, then version and total; a null
            // bestand logs nothing.
            if (bestand == null) { return; }

            ArrayList list = bestand.GibObjektarten();
            Umgebung.Melde(-1, "Es wurden " + list.Count + " Objektarten geladen.", eMeldTyp.INFO);

            Umgebung.Melde(-1, string.Format("{0,-50}{1}", "Objektart", "Häufigkeit"), eMeldTyp.INFO);
            Version v = bestand.GibVersion();
            // In a geometry-model version, classes that are themselves geometry-model classes are
            // left out of the listing and of the total.
            bool isGeom = v.GibModellierung() == eModellierung.GEOMETRIEMODELL;
            int oids = 0, geomoids = 0;
            foreach (String s in list)
            {
                int cnt = bestand.GibAnzahlObjekte(s);
                if(isGeom)
                {
                    if(Objektart.Gib(s, v).IstGeometriemodell())
                    {
                        geomoids += cnt;
                        continue;
                    }
                    else { oids += cnt; }
                }
                else { oids += cnt; }

                // Class name left-aligned in 50 characters, then the count.
                string line = String.Format("{0,-50}{1:D}", s, cnt);
                Umgebung.Melde(-1, line, eMeldTyp.INFO);
            }

            Umgebung.Melde(-1, string.Format("{0,-30}{1}", "Datenmodellversion", v.GibText(true)), eMeldTyp.INFO);
            Umgebung.Melde(-1, string.Format("{0,-30}{1:D}", "Erzeugte Objekte", oids), eMeldTyp.INFO);
        }

        private static eKoordRefSys gibEKoordRefSysZuSrid(int srid)
        {
            // The listed enum members carry SRIDs as numeric values, so a SRID maps to the member
            // with that value; any other SRID gives UBEKANNT.
            switch (srid)
            {
                case (int)eKoordRefSys.DHDN_GK2:
                    return (eKoordRefSys.DHDN_GK2);
                case (int)eKoordRefSys.DHDN_GK3:
                    return (eKoordRefSys.DHDN_GK3);
                case (int)eKoordRefSys.DHDN_GK4:
                    return (eKoordRefSys.DHDN_GK4);
                case (int)eKoordRefSys.DHDN_GK5:
                    return (eKoordRefSys.DHDN_GK5);
                case (int)eKoordRefSys.WGS84_LATLON:
                    return (eKoordRefSys.WGS84_LATLON);
                case (int)eKoordRefSys.WGS84_LATLONH:
                    return (eKoordRefSys.WGS84_LATLONH);
                case (int)eKoordRefSys.ETRS89_LATLON:
                    return (eKoordRefSys.ETRS89_LATLON);
                case (int)eKoordRefSys.ETRS89_LATLONH:
                    return (eKoordRefSys.ETRS89_LATLONH);
                case (int)eKoordRefSys.ETRS89_UTM32:
                    return (eKoordRefSys.ETRS89_UTM32);
                case (int)eKoordRefSys.ETRS89_UTM33:
                    return (eKoordRefSys.ETRS89_UTM33);
                case (int)eKoordRefSys.RD_AMERSFOORT:
                    return (eKoordRefSys.RD_AMERSFOORT);
                case (int)eKoordRefSys.GK3:
                    return (eKoordRefSys.GK3);
                case (int)eKoordRefSys.GK4:
                    return (eKoordRefSys.GK4);
                case (int)eKoordRefSys.GK5:
                    return (eKoordRefSys.GK5);
                case (int)eKoordRefSys.GK2_6:
                    return (eKoordRefSys.GK2_6);
                case (int)eKoordRefSys.GK3_6:
                    return (eKoordRefSys.GK3_6);
                default:
                    break;
            }
            return (eKoordRefSys.Unbekannt);
        }

    }
}
#pragma warning restore
