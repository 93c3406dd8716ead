/*
 * Parses command-line options into an ordered list of Operation jobs, checks every job through its
 * executor, then runs the jobs one after another and stops at the first failure. Main sets up the
 * console, registers a protocol receiver that writes to the console, calls performBatch, and
 * afterwards releases the cached Version objects and the log receivers. Options always attach to
 * the most recently created job, so an action option must come before its data options.
 * BatchProtokollant sends messages to the console or to a log file and records load, schema and
 * profile errors. BatchFortschritt redraws a progress line in place, and ConsoleEx asks kernel32
 * whether the standard handles are redirected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Datenbankzugriff;
using OKSTRA;
using OKSTRA.Import;
using OKSTRA.Export;

using Oklabi_NET;

namespace OKSTRAWerkzeug
{
    /// <summary>
    /// Holds the entry point and the static state that parsing, execution, cleanup and the
    /// exception handlers share: the tool, the log receivers, the job list and the version cache.
    /// </summary>
    internal static class Batch
    {
        private const String FP = "Honi soit qui mal y pense";

        /// <summary>
        /// Entry point. The console receiver is registered before performBatch, so messages from
        /// parsing reach the console. After performBatch returns, the Version cache is emptied and
        /// both receivers are destroyed, whether or not any job ran.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            // Windows Forms thread exceptions go to UnhandledExceptionCatcher, which reports the
            // error, closes the tool and destroys the log receivers.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(UnhandledExceptionCatcher);

            // Holds a notice about window sizing. It is only shown once the protocol receiver
            // exists, so it is kept until then.
            String strMeldSysF = "";

            // Window and buffer sizes are only set when ConsoleEx finds that standard output is a
            // character device. When output goes to a file or pipe, only a notice is kept.
            if (!ConsoleEx.IsOutputRedirected) { 
                try
                {
                    // A 160x50 window over a 300x600 buffer gives room for long progress lines and
                    // for scrollback. If the screen cannot take these sizes, the
                    // exception (ArgumentOutOfRangeException, or NotSupportedException where the
                    // console cannot be sized at all) is caught and only the notice survives. The
                    // steps that ran before the failing setter keep their effect.
                    Console.WindowWidth = 160;
                    Console.WindowHeight = 50;
                    Console.BufferHeight = 600;
                    Console.BufferWidth = 300;
                }
                catch (System.Exception aex)
                {
                    String strMeldSys = aex.Message;
                    strMeldSysF = "Die Fenstergröße kann nicht angepasst werden.";
                }
            }
            else
                strMeldSysF = "Die Ausgabe wird umgelenkt. Die Fenstergröße wird nicht verändert.";

            // The first receiver writes every message to the console through MeldeKonsole.
            // Registering it with Umgebung makes it the target of Melde calls while options are
            // parsed.
            protokoll = new BatchProtokollant(new OKSTRAWerkzeug.Melder(MeldeKonsole));
            Umgebung.Registriere(protokoll);
            if (strMeldSysF.Length > 0)
                MeldeKonsole(strMeldSysF);
            performBatch(args);
            strMeldSysF = "";
            // mapVersion is only filled once a -migriere option has called GibVersion. Each cached
            // value is released with Vernichte. A failure on one entry is added to the error text
            // and does not stop the loop over the others.
            if (mapVersion != null)
            {
                IDictionaryEnumerator obenum = mapVersion.GetEnumerator();
                while (obenum.MoveNext())
                {
                    try
                    {
                        // Each version is cached under two keys. One key holds the enumerated
                        // object and the other holds the result of Kopiere, so Vernichte is called
                        // once per stored value.
                        Oklabi_NET.Version version = obenum.Value as Oklabi_NET.Version;
                        version.Vernichte();
                    }
                    catch (Exception ex)
                    {
                        strMeldSysF += (strMeldSysF.Length > 0 ? "\n" : "") + Ausnahme.GibAusnahmeText(ex);
                    }

                }
                // The entries are removed after destruction, so a later lookup cannot hand out a
                // destroyed object.
                mapVersion.Clear();
            }
            // Errors collected while destroying versions go both to the protocol, as ERROR, and to
            // the console.
            if (strMeldSysF.Length > 0)
            {
                Melde(strMeldSysF, eMeldTyp.ERROR);
                MeldeKonsole(strMeldSysF);
            }
            // Null replaces the registered receiver before the Vernichte calls below. From here
            // on, Melde no longer targets the console receiver that is about to be destroyed.
            Umgebung.Registriere((Protokollant)null);
            // batchProt exists only if a -protokoll option came before any job, and the hint
            // points the user to that file. The finally clears the field even if Vernichte throws,
            // so another cleanup path such as UnhandledExceptionCatcher will not destroy it a
            // second time.
            if (batchProt != null)
            {
                MeldeKonsole("Bitte untersuchen Sie auch das Protokoll.");
                try
                {
                    batchProt.Vernichte();
                }
                finally
                {
                    batchProt = null;
                }
            }
            // Same pattern for the console receiver: the field is cleared in finally, so a second
            // cleanup path skips it.
            if (protokoll != null)
            {
                try
                {
                    protokoll.Vernichte();
                }
                finally
                {
                    protokoll = null;
                }
            }
        }

        /// <summary>
        /// Works in three phases. First it parses args into operList. Then it checks every job with
        /// its executor's Pruefe. Finally it runs the jobs in order with FuehreAus. An error in the
        /// first two phases ends the method before anything runs. In the third phase, the first
        /// failing job stops all later ones.
        /// </summary>
        private static void performBatch(String[] args)
        {
            // A null args is treated like an empty array. bTest turns false on any invalid value.
            // bMissingArg turns true when an option that needs a value is the last argument, and
            // parsing then stops at once.
            int nArgs = (null == args) ? 0 : args.Length;
            bool bTest = true;
            bool bMissingArg = false;

            // p is the index of the next unread argument. oper is the job that the following data
            // options change; it stays null until the first action option.
            int p = 0;
            Operation oper = null;

            if (nArgs > 0)
            {
                while (p < nArgs)
                {
                    // Arguments that do not start with '-' are skipped without a message. Values
                    // are only read by the option branches that consume them.
                    String param = args[p++];
                    if (param.StartsWith("-"))
                    {
                        // Options match by prefix and ignore case: the text after '-' must be a
                        // prefix of the full name, so -i, -imp and -import all select import. The
                        // branches are tested in order and the first match wins. For example, -p
                        // means protokoll rather than passwort, port or profildatei, and -d means
                        // datei rather than datenbank, dimension or dbsrs. A bare '-' gives an
                        // empty par, which is a prefix of every name, so it selects protokoll.
                        String par = param.Substring(1).ToLower();
                        if ("protokoll".StartsWith(par))
                        {
                            // Without a following argument the whole command line is rejected. The
                            // break leaves the loop, and p then names the position reported as
                            // missing.
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            // -protokoll takes a file name. After a job has been created, the name
                            // becomes that job's own log file. Before any job, it opens the global
                            // log file, and only the first such name is used.
                            String str = args[p++];
                            if (oper != null)
                            {
                                // For a job, the last name given wins, and replacing an earlier
                                // one is logged at debug level.
                                if (oper.Protokoll == null)
                                    oper.Protokoll = str;
                                else
                                {
                                    Melde("Protokollname mehrfach angegeben, ignoriere " + oper.Protokoll, eMeldTyp.DBG);
                                    oper.Protokoll = str;
                                }
                            }
                            else if (logfile == null)
                            {
                                logfile = str;
                                // Creating the receiver with a file name opens the file and
                                // registers the receiver with Umgebung for STANDARD messages. The
                                // receiver returned by that registration is kept as kanal2, and
                                // messages are forwarded to it, so they now go to the file as
                                // well.
                                batchProt = new BatchProtokollant(logfile, eProtokollTyp.STANDARD, null);
                                Melde("Protokoll: " + str, eMeldTyp.Meldung);
                            }
                            else
                            {
                                Melde("Protokollname mehrfach angegeben, ignoriere " + str, eMeldTyp.DBG);
                            }
                        }
                        else if ("import".StartsWith(par))
                        {
                            // Each action option starts a new job and appends it to operList. Jobs
                            // therefore run in command-line order, and later data options bind to
                            // this job.
                            oper = new Operation();
                            operList.Add(oper);

                            oper.Aktion = Operationsart.Import;
                        }
                        else if ("export".StartsWith(par))
                        {
                            oper = new Operation();
                            operList.Add(oper);

                            oper.Aktion = Operationsart.Export;
                        }
                        else if ("check".StartsWith(par))
                        {
                            oper = new Operation();
                            operList.Add(oper);

                            oper.Aktion = Operationsart.Check;
                        }
                        else if ("korrektur".StartsWith(par))
                        {
                            oper = new Operation();
                            operList.Add(oper);

                            oper.Aktion = Operationsart.Korrektur;
                            // -korrektur needs a direction value. If the value is missing, the job
                            // is already in operList, but the missing-argument check stops all
                            // work anyway.
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            // The value is also matched by prefix and ignores case. A prefix of
                            // m_2_km stores "m" and a prefix of km_2_m stores "km". For example,
                            // "m_2" gives "m" and "km" gives "km". Any other value fails the
                            // command line.
                            if ("m_2_km".StartsWith(str.ToLower()) || "km_2_m".StartsWith(str.ToLower()))
                            {
                                String strKorr = "m_2_km".StartsWith(str.ToLower()) ? "m" : "km";
                                oper.Korrektur = strKorr;
                            }
                            else
                            {
                                Melde("Ungültiger Parameter für Korrektur angegeben " + str, eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("migriere".StartsWith(par))
                        {
                            oper = new Operation();
                            operList.Add(oper);

                            oper.Aktion = Operationsart.Migration;
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            try
                            {
                                // GibVersion fills the version cache on first use and throws if
                                // two versions give the same key. Both a null result and an
                                // exception mark the command line as invalid.
                                Oklabi_NET.Version vsn = GibVersion(str);
                                if (vsn == null)
                                {
                                    Melde("Ungültige Ziel-Version für Migration angegeben: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                                oper.ZielVersion = vsn;
                            }
                            catch (Exception ex)
                            {
                                String strMsg = Ausnahme.GibAusnahmeText(ex);
                                Melde("Ungültige Ziel-Version für Migration angegeben: " + str, eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("datei".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            // -datei sets the job's data kind to file and stores the path. A job
                            // already marked as a database job is switched to file with a debug
                            // note, so the last data-kind option wins.
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datei;
                                else if (oper.Daten == Datenart.Datei)
                                    Melde("Dateiname mehrfach angegeben, ignoriere " + oper.Datei, eMeldTyp.DBG);
                                else
                                {
                                    Melde("Datenart mehrfach angegeben, ignoriere " + oper.Daten.ToString() + " für Datei " + str, eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datei;
                                }
                                oper.Datei = str;
                            }
                            else
                            {
                                Melde("Dateiname angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("format".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Format != Datenformat.Unbekannt)
                                {
                                    Melde("Datenformat mehrfach angegeben, ignoriere " + oper.Format.ToString(), eMeldTyp.DBG);
                                }
                                // The format name is compared in lower case, so "XML" and "xml"
                                // are equal. Only xml, cte and sqlite are accepted; anything else
                                // leaves Unbekannt and fails the command line.
                                oper.Format = (str.ToLower() == "xml") ? Datenformat.XML
                                    : (str.ToLower() == "cte") ? Datenformat.CTE
                                    : (str.ToLower() == "sqlite") ? Datenformat.SQLite
                                    : Datenformat.Unbekannt;
                                if (oper.Format == Datenformat.Unbekannt)
                                {
                                    Melde("Datenformat unbekannt: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                            }
                            else
                            {
                                Melde("Datenformat angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("komprimiert".StartsWith(par) || "unkomprimiert".StartsWith(par))
                        {
                            // A flag option that reads no value. The name that matched decides
                            // compression. Because this branch comes before username, -u selects
                            // unkomprimiert, and username needs at least -us.
                            if (oper != null)
                            {
                                if (oper.Kompression != Datenkompression.Unbekannt)
                                {
                                    Melde("Datenkompression mehrfach angegeben, ignoriere " + oper.Kompression.ToString(), eMeldTyp.DBG);
                                }
                                oper.Kompression = "komprimiert".StartsWith(par) ? Datenkompression.Komprimiert : Datenkompression.Unkomprimiert;
                            }
                            else
                            {
                                Melde("Datenkompression angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("host".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            // -host, -datenbank, -schema, -username and -passwort follow one
                            // pattern. Each marks the job as a database job, switching it from
                            // file if needed. The last value given wins, and a debug note appears
                            // only when an earlier value that differs is replaced.
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datenbank;
                                else if (oper.Daten == Datenart.Datenbank)
                                {
                                    // Repeating the same host is silent. Only a different earlier
                                    // value is reported as ignored.
                                    if (oper.Host != null && !oper.Host.Equals(str))
                                        Melde("Hostname mehrfach angegeben, ignoriere " + oper.Host, eMeldTyp.DBG);
                                }
                                else
                                {
                                    Melde("Datenart mehrfach angegeben, ignoriere " + oper.Daten.ToString() + " für Hostname " + str, eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datenbank;
                                }
                                oper.Host = str;
                            }
                            else
                            {
                                Melde("Hostname angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("datenbank".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datenbank;
                                else if (oper.Daten == Datenart.Datenbank)
                                {
                                    // The database name replaces any earlier one. As with the
                                    // host, only a changed value is noted.
                                    if (oper.Datenbank != null && !oper.Datenbank.Equals(str))
                                        Melde("Datenbank mehrfach angegeben, ignoriere " + oper.Datenbank, eMeldTyp.DBG);
                                }
                                else
                                {
                                    Melde("Datenart mehrfach angegeben, ignoriere " + oper.Daten.ToString() + " für Datenbank " + str, eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datenbank;
                                }
                                oper.Datenbank = str;
                            }
                            else
                            {
                                Melde("Datenbank angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("schema".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datenbank;
                                else if (oper.Daten == Datenart.Datenbank)
                                {
                                    // The schema follows the same last-one-wins rule as host and
                                    // database.
                                    if (oper.Schema != null && !oper.Schema.Equals(str))
                                        Melde("Schema mehrfach angegeben, ignoriere " + oper.Schema, eMeldTyp.DBG);
                                }
                                else
                                {
                                    Melde("Datenart mehrfach angegeben, ignoriere " + oper.Daten.ToString() + " für Schema " + str, eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datenbank;
                                }
                                oper.Schema = str;
                            }
                            else
                            {
                                Melde("Schema angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("username".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datenbank;
                                else if (oper.Daten == Datenart.Datenbank)
                                {
                                    // The user name follows the same last-one-wins rule.
                                    if (oper.User != null && !oper.User.Equals(str))
                                        Melde("Benutzername mehrfach angegeben, ignoriere " + oper.User, eMeldTyp.DBG);
                                }
                                else
                                {
                                    Melde("Datenart mehrfach angegeben, ignoriere " + oper.Daten.ToString() + " für Benutzername " + str, eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datenbank;
                                }
                                oper.User = str;
                            }
                            else
                            {
                                Melde("Benutzername angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("passwort".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            // The password is handled like the other database settings, but its
                            // value does not appear in any of the messages in this branch.
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datenbank;
                                else if (oper.Daten == Datenart.Datenbank)
                                {
                                    if (oper.Pass != null && !oper.Pass.Equals(str))
                                        Melde("Passwort mehrfach angegeben, ignoriere das zuvor angegebene", eMeldTyp.DBG);
                                }
                                else
                                {
                                    Melde("Datenart mehrfach angegeben, ignoriere " + oper.Daten.ToString() + " für Passwort", eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datenbank;
                                }
                                oper.Pass = str;
                            }
                            else
                            {
                                Melde("Passwort angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("port".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                try
                                {
                                    // The value is parsed before anything changes. An invalid
                                    // number leaves Daten and Port untouched and fails the command
                                    // line. Int32.Parse throws FormatException or
                                    // OverflowException, and both are caught here.
                                    int port = Int32.Parse(str);
                                    if (oper.Daten == Datenart.Unbekannt)
                                        oper.Daten = Datenart.Datenbank;
                                    else if (oper.Daten == Datenart.Datenbank)
                                    {
                                        // A port of 0 or less counts as not set, so only a
                                        // positive earlier port that differs is reported as
                                        // replaced.
                                        if (oper.Port > 0 && !oper.Port.Equals(port))
                                            Melde("Portnummer mehrfach angegeben, ignoriere " + oper.Port.ToString(), eMeldTyp.DBG);
                                    }
                                    else
                                    {
                                        Melde("Datenart mehrfach angegeben, ignoriere " + oper.Daten.ToString() + " für Portnummer " + port.ToString(), eMeldTyp.DBG);
                                        oper.Daten = Datenart.Datenbank;
                                    }
                                    oper.Port = port;
                                }
                                catch (Exception exn)
                                {
                                    String strMsg = exn.Message;
                                    Melde("Ungültige Portnummer angegeben: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                            }
                            else
                            {
                                Melde("Portnummer angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("threads".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                try
                                {
                                    // Unlike the other numeric options, -threads does not change
                                    // the job's data kind. An earlier value is reported whenever
                                    // Threads is zero or more and differs from the new one.
                                    int nr = Int32.Parse(str);
                                    if (oper.Threads >= 0 && !oper.Threads.Equals(nr))
                                        Melde("Threadanzahl mehrfach angegeben, ignoriere " + oper.Threads.ToString(), eMeldTyp.DBG);
                                    oper.Threads = nr;
                                }
                                catch (Exception exn)
                                {
                                    String strMsg = exn.Message;
                                    Melde("Ungültige Threadanzahl angegeben: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                            }
                            else
                            {
                                Melde("Threadanzahl angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("dimension".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                try
                                {
                                    // -dimension keeps a file or database job as it is and sets
                                    // database only when no data kind is known yet. A non-numeric
                                    // value fails the command line before anything changes.
                                    int dim = Int32.Parse(str);
                                    if (oper.Daten == Datenart.Unbekannt)
                                        oper.Daten = Datenart.Datenbank;
                                    else if (oper.Daten == Datenart.Datenbank || oper.Daten == Datenart.Datei)
                                    {
                                        if (oper.Dimension > 0 && !oper.Dimension.Equals(dim))
                                            Melde("Dimension mehrfach angegeben, ignoriere " + oper.Dimension.ToString(), eMeldTyp.DBG);
                                    }
                                    else
                                    {
                                        Melde("Dimension " + dim.ToString() + " angegeben, ignoriere für " + oper.Daten.ToString(), eMeldTyp.DBG);
                                        oper.Daten = Datenart.Datenbank;
                                    }
                                    oper.Dimension = dim;
                                }
                                catch (Exception exn)
                                {
                                    String strMsg = exn.Message;
                                    Melde("Ungültige Dimension angegeben: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                            }
                            else
                            {
                                Melde("Dimension angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("dbsrs".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                // -dbsrs and -kodierung also apply to SQLite file jobs, which stay
                                // file jobs. Any other file job is switched to a database job with
                                // a debug note. The SQLite test depends on -format having been
                                // given earlier for the same job.
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datenbank;
                                else if (oper.Daten == Datenart.Datenbank
                                    || (oper.Daten == Datenart.Datei && oper.Format == Datenformat.SQLite))
                                {
                                    if (oper.Srs != eKoordRefSys.Unbekannt)
                                        Melde("Koordinatenreferenzsystem mehrfach angegeben, ignoriere " + oper.Srs.ToString(), eMeldTyp.DBG);
                                }
                                else
                                {
                                    Melde("Koordinatenreferenzsystem " + str + " angegeben, ignoriere für " + oper.Daten.ToString(), eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datenbank;
                                }
                                try { 
                                    // GibSrs throws for an unknown name. By then the data kind may
                                    // already have changed, but the failed test stops all work.
                                    oper.Srs = GibSrs(str);
                                } catch (Exception ex) {
                                    String strMsg = Ausnahme.GibAusnahmeText(ex);
                                    Melde("Ungültiges Koordinatenreferenzsystem angegeben: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                            }
                            else
                            {
                                Melde("Koordinatenreferenzsystem angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("kodierung".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Daten == Datenart.Unbekannt)
                                    oper.Daten = Datenart.Datenbank;
                                else if (oper.Daten == Datenart.Datenbank
                                    || (oper.Daten == Datenart.Datei && oper.Format == Datenformat.SQLite))
                                {
                                    if (oper.Kodierung != Zeichenkodierung.UNDEF)
                                        Melde("Zeichenkodierung mehrfach angegeben, ignoriere " + oper.Kodierung.ToString(), eMeldTyp.DBG);
                                }
                                else
                                {
                                    Melde("Zeichenkodierung " + str + " angegeben für " + oper.Daten.ToString(), eMeldTyp.DBG);
                                    oper.Daten = Datenart.Datenbank;
                                }
                                try
                                {
                                    // Converts the eKodierung from GibKodierung into the job's
                                    // Zeichenkodierung. GibKodierung is called once per
                                    // comparison. An unsupported name such as "ASCII" throws on
                                    // the first call and is caught below.
                                    oper.Kodierung = GibKodierung(str) == eKodierung.UTF8 ? Zeichenkodierung.UTF8
                                        : GibKodierung(str) == eKodierung.LATIN1 ? Zeichenkodierung.LATIN1
                                        : GibKodierung(str) == eKodierung.LATIN9 ? Zeichenkodierung.LATIN9
                                        : Zeichenkodierung.UNDEF;
                                }
                                catch (Exception ex)
                                {
                                    String strMsg = Ausnahme.GibAusnahmeText(ex);
                                    Melde("Ungültige Zeichenkodierung angegeben: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                            }
                            else
                            {
                                Melde("Zeichenkodierung angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("generisch".StartsWith(par) || "getypt".StartsWith(par))
                        {
                            // This and the following flag pairs read no value. They set one
                            // boolean on the current job and fail the command line when no job
                            // exists yet.
                            if (oper != null)
                            {
                                oper.Generisch = "generisch".StartsWith(par);
                            }
                            else
                            {
                                Melde("Geometrieformat angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("reduzieren".StartsWith(par) || "komplett".StartsWith(par))
                        {
                            if (oper != null)
                            {
                                oper.Reduzieren = "reduzieren".StartsWith(par);
                            }
                            else
                            {
                                Melde("Geometrieumfang angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("expressgeo".StartsWith(par) || "ohneexpressgeo".StartsWith(par))
                        {
                            if (oper != null)
                            {
                                oper.ExpressGeo = "expressgeo".StartsWith(par);
                            }
                            else
                            {
                                Melde("Express-Geometrieflagge angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("lokaleid".StartsWith(par))
                        {
                            if (oper != null)
                            {
                                // -lokaleid and -textpool set their field to 1. No option in this
                                // parser sets them back.
                                oper.LokaleId = 1;
                            }
                            else
                            {
                                Melde("ID-flagge angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("textpool".StartsWith(par))
                        {
                            if (oper != null)
                            {
                                oper.Textpool = 1;
                            }
                            else
                            {
                                Melde("ID-flagge angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("fblversion".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                try
                                {
                                    String strPrefix = "Fachbedeutungen ";
                                    // The prefix "Fachbedeutungen " is added unless it is already
                                    // there, so "X" and "Fachbedeutungen X" give the same name to
                                    // FblVersion.Erzeuge. A null result, an invalid version or an
                                    // exception fails the command line and leaves Fbv unchanged.
                                    Oklabi_NET.FblVersion fbv = Oklabi_NET.FblVersion.Erzeuge(str.StartsWith(strPrefix) ? str : strPrefix + str);
                                    if (fbv == null || !fbv.IstGueltig())
                                    {
                                        Melde("Ungültige Fachbedeutungslisten-Version angegeben: " + str, eMeldTyp.ERROR);
                                        bTest = false;
                                    }
                                    else
                                        oper.Fbv = fbv;
                                }
                                catch (Exception exn)
                                {
                                    String strMsg = exn.Message;
                                    Melde("Ungültige Fachbedeutungslisten-Version angegeben: " + str, eMeldTyp.ERROR);
                                    bTest = false;
                                }
                            }
                            else
                            {
                                Melde("Ziel-Version angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("profildatei".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                // The profile file and profile name are stored as given, with the
                                // last value winning. Unlike SQL scripts, they are not checked for
                                // existence here.
                                if (oper.Profildatei != null)
                                    Melde("Profil-Dateiname mehrfach angegeben, ignoriere " + oper.Profildatei, eMeldTyp.DBG);
                                oper.Profildatei = str;
                            }
                            else
                            {
                                Melde("Profil-Dateiname angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("profilname".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                if (oper.Profilname != null)
                                    Melde("Profil-Name mehrfach angegeben, ignoriere " + oper.Profilname, eMeldTyp.DBG);
                                oper.Profilname = str;
                            }
                            else
                            {
                                Melde("Profil-Name angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("sqlskript".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                // -sqlskript and -initskript may be given several times. Each
                                // existing file is appended in argument order. A missing file
                                // fails the command line, even though it is reported at debug
                                // level.
                                if (oper.SQLSkripte.Contains(str))
                                    Melde("SQL-Skript-Datei für Nachbehandlung mehrfach angegeben " + str, eMeldTyp.DBG);
                                FileInfo fi = new FileInfo(str);
                                if (!fi.Exists)
                                {
                                    Melde("SQL-Skript-Datei für Nachbehandlung nicht gefunden " + str, eMeldTyp.DBG);
                                    bTest = false;
                                }
                                else
                                    oper.SQLSkripte.Add(str);
                            }
                            else
                            {
                                Melde("SQL-Skriptdatei für Nachbehandlung angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else if ("initskript".StartsWith(par))
                        {
                            if (p >= nArgs)
                            {
                                bMissingArg = true;
                                break;
                            }
                            String str = args[p++];
                            if (oper != null)
                            {
                                // Init scripts are collected in their own list with the same
                                // existence check as the post-processing scripts.
                                if (oper.InitSkripte.Contains(str))
                                    Melde("SQL-Skript-Datei für Initialisierung mehrfach angegeben " + str, eMeldTyp.DBG);
                                FileInfo fi = new FileInfo(str);
                                if (!fi.Exists)
                                {
                                    Melde("SQL-Skript-Datei für Initialisierung nicht gefunden " + str, eMeldTyp.DBG);
                                    bTest = false;
                                }
                                else
                                    oper.InitSkripte.Add(str);
                            }
                            else
                            {
                                Melde("SQL-Skriptdatei für Initialisierung angegeben, Operation unbekannt.", eMeldTyp.ERROR);
                                bTest = false;
                            }
                        }
                        else
                        {
                            // Any other option fails the command line, but parsing goes on, so all
                            // invalid options of one call are reported together.
                            Melde("Operation \"" + param + "\" unbekannt", eMeldTyp.ERROR);
                            bTest = false;
                        }
                    }
                }

                // After any parse error nothing runs. The arguments are echoed one per line for
                // diagnosis.
                if (!bTest || bMissingArg)
                {
                    String str = "Fehler in Kommandozeile, es erfolgt keine Aktion. "
                        + (bMissingArg ? "Es fehlt ein Argument an Position " + p.ToString() + ". " : "")
                        + "Übergebene Argumente: " + ((null == args) ? "keine" : "");
                    Melde(str, eMeldTyp.DBG);
                    bool bPass = false;
                    // bPass is set after each argument is printed, so it masks the next argument.
                    // For "-pass X", "-pass" is printed and then "****". Any prefix of passwort
                    // counts, including -p.
                    foreach (String arg in args)
                    {
                        Melde("    " + (bPass ? "****" : arg), eMeldTyp.Meldung);
                        bPass = arg.StartsWith("-") && arg.Length > 1 && "passwort".StartsWith(arg.Substring(1).ToLower());
                    }
                    return;
                }
            }
            else
            {
                // With no arguments at all, only this notice is given and no tool is created.
                Melde("Es wurden keine Parameter übergeben, es erfolgt keine Aktion.", eMeldTyp.DBG);
                return;
            }

            // The tool is created only after the command line has passed parsing. Its message
            // channel prints straight to the console.
            tool = new OKSTRAWerkzeug(false, true);
            tool.Meldekanal = new OKSTRAWerkzeug.Melder(MeldeKonsole);

            // Every job is checked, even after one has failed, so all problems are reported before
            // the run is refused.
            bool bOkTest = true;

            foreach (Operation op in operList)
            {
                bool bOk = true;

                if (op.Aktion == Operationsart.Unbekannt)
                {
                    String strText = "Art der Operation unbekannt";
                    Melde(strText, eMeldTyp.ERROR);
                    bOk = false;
                }

                // A null executor is reported in one of two ways: as an unknown data kind when
                // Daten is Unbekannt, or otherwise as a combination that is not connected.
                IExekutor ex = op.Exekutor;
                if (ex == null)
                {
                    String strText = "Operation \"" + op.Aktion.ToString() + "\": ";
                    if (op.Daten == Datenart.Unbekannt)
                        strText += "Art der Daten zur Operation unbekannt";
                    else
                        strText += "ist nicht angeschlossen";
                    Melde(strText, eMeldTyp.ERROR);
                    bOk = false;
                }
                else
                {
                    // Pruefe gets the job and the tool and reports its own reasons. Only its
                    // boolean result is used here.
                    if (!ex.Pruefe(op, tool))
                    {
                        bOk = false;
                    }
                }
                bOkTest &= bOk;
            }

            if (!bOkTest)
            {
                Melde("Es gab Fehler bei der Untersuchung der auszuführenden Operationen, es erfolgt keine Aktion", eMeldTyp.DBG);
                return;
            }

            // Before execution, the global log stops forwarding to the receiver it replaced. As a
            // result, its Vernichte later registers null for STANDARD instead of restoring that
            // receiver.
            if (batchProt != null)
                batchProt.EntferneKanal2();

            // One progress display is shared by all jobs. It is also handed to their log
            // receivers, so log lines appear as its info text.
            BatchFortschritt batchProgress = new BatchFortschritt();

            BatchProtokollant tempProt = null;
            BatchProtokollant errorProt = null;

            int nOps = 0;
            // strOps is the " von N" suffix for failure messages. For the second of three jobs,
            // the message reads "2 von 3".
            String strOps = " von " + operList.Count.ToString();

            foreach (Operation op in operList)
            {
                String strText = "";
                try
                {
                    nOps++;
                    // Each job is announced with a timestamp and its executor's description, both
                    // on the console and in the protocol, before it starts.
                    strText = DateTime.Now.ToString() + " " + op.Exekutor.Beschreibe(op);
                    MeldeKonsole(strText);
                    Melde(strText, eMeldTyp.Meldung);
                    op.Fortschritt = batchProgress;
                    // A job with its own log file gets a separate STANDARD receiver for that job.
                    // The LADE_FEHLER receiver has no file; it forwards messages, feeds the
                    // progress line and watches for the error phrases that set its flags.
                    if (op.Protokoll != null)
                        tempProt = new BatchProtokollant(op.Protokoll, eProtokollTyp.STANDARD, batchProgress);
                    errorProt = new BatchProtokollant(null, eProtokollTyp.LADE_FEHLER, batchProgress);

                    // FuehreAus runs the job. Its result can then be turned to false by the error
                    // flags of the LADE_FEHLER receiver.
                    bool bOk = op.Exekutor.FuehreAus(op, tool, null, null);

                    String strMsgWarn = " Bitte prüfen Sie das Protokoll und verwenden Sie den geladenen Datenbestand nicht weiter.";
                    // Only one flag decides per job, tested in the order schema, profile, load.
                    // Each getter clears its flag when read, so a later else-branch sees a flag
                    // that has already been reset only if it was the one tested. A profile error
                    // fails the job only when the job has a profile.
                    if (errorProt.SchemaFehlerGemeldet)
                    {
                        strText = "Bei der Validierung des XML-Datenformats sind Fehler gemeldet worden." + strMsgWarn;
                        MeldeKonsole("");
                        MeldeKonsole(strText);
                        Melde(strText, eMeldTyp.DBG);
                        bOk = false;
                    }
                    else if (errorProt.ProfilFehlerGemeldet)
                    {
                        strText = "Bei der Anwendung des Profils sind Fehler gemeldet worden." + strMsgWarn;
                        MeldeKonsole("");
                        MeldeKonsole(strText);
                        Melde(strText, eMeldTyp.DBG);
                        if (op.Profil != null)
                            bOk = false;
                    }
                    else if (errorProt.LadeFehlerGemeldet)
                    {
                        strText = "Beim Laden der Daten sind Fehler gemeldet worden." + strMsgWarn;
                        MeldeKonsole("");
                        MeldeKonsole(strText);
                        Melde(strText, eMeldTyp.DBG);
                        bOk = false;
                    }
                    // bOkTest collects all results, so the first failing job makes the check below
                    // return and later jobs never run.
                    bOkTest &= bOk;
                    // A job's own log receiver is destroyed as soon as the job ends, which
                    // restores the receiver it replaced for STANDARD.
                    if (tempProt != null)
                    {
                        tempProt.Vernichte();
                        tempProt = null;
                    }
                    op.Fortschritt = null; // must be destroyed externally

                    if (!bOkTest)
                    {
                        MeldeKonsole("");
                        strText = DateTime.Now.ToString() + " Es gab Fehler bei der Ausführung der Operation " + nOps.ToString() + strOps + ", die weitere Bearbeitung wird abgebrochen";
                        MeldeKonsole(strText);
                        Melde(strText, eMeldTyp.DBG);
                        return;
                    }
                    MeldeKonsole("");
                    strText = DateTime.Now.ToString() + "   ---> Operation durchgeführt";
                    MeldeKonsole(strText);
                    Melde(strText, eMeldTyp.Meldung);
                }
                catch (Exception exa)
                {
                    // An exception from any step ends the whole batch. The header is logged as
                    // ERROR and the exception text as MELDUNG.
                    MeldeKonsole("");
                    strText = DateTime.Now.ToString() + " Es gab Fehler bei der Ausführung der Operation " + nOps.ToString() + strOps + ", die weitere Bearbeitung wird abgebrochen. Meldung: ";
                    MeldeKonsole(strText);
                    Melde(strText, eMeldTyp.ERROR);
                    strText = Ausnahme.GibAusnahmeText(exa);
                    MeldeKonsole(strText);
                    Melde(strText, eMeldTyp.Meldung);
                    return;
                }
                finally
                {
                    // The finally runs for every job, including the early returns. tempProt is
                    // still set here only when an exception came before its normal destruction.
                    // The progress display is taken down after each job, which moves the cursor
                    // back over its line and restores the watcher it replaced.
                    if (batchProgress != null)
                        batchProgress.Vernichte();
                    if (tempProt != null)
                        tempProt.Vernichte();
                    if (errorProt != null)
                        errorProt.Vernichte();
                }
            }
        }

        /// <summary>
        /// Swaps itself for RundownExceptionCatcher first, so an exception raised during this
        /// cleanup goes to the rundown handler instead of this one. It then reports the message and
        /// destroys the receivers like the end of Main.
        /// </summary>
        private static void UnhandledExceptionCatcher(object sender, System.Threading.ThreadExceptionEventArgs ex)
        {
            try
            {
                Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(UnhandledExceptionCatcher);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(RundownExceptionCatcher);

                Exception ausnahme = ex.Exception;
                Type extyp = ausnahme.GetType();

                // The message goes to the console directly and through the protocol as FATAL.
                MeldeKonsole(internal_error + ausnahme.Message);
                Melde(internal_error + ausnahme.Message, eMeldTyp.FATAL);
            } finally { 
                // Cleanup runs in finally, so it also happens if reporting fails. Each field is
                // cleared even when its Vernichte throws.
                tool.Schließe();
                Umgebung.Registriere((Protokollant)null);
                if (batchProt != null)
                {
                    try
                    {
                        batchProt.Vernichte();
                    }
                    finally
                    {
                        batchProt = null;
                    }
                }
                if (protokoll != null)
                {
                    try
                    {
                        protokoll.Vernichte();
                    }
                    finally
                    {
                        protokoll = null;
                    }
                }
            }
        }

        /// <summary>
        /// Last-resort handler used only after UnhandledExceptionCatcher has run. It prints the
        /// message and asks Windows Forms to exit.
        /// </summary>
        private static void RundownExceptionCatcher(object sender, System.Threading.ThreadExceptionEventArgs ex)
        {
            MeldeKonsole("Unerwarteter Systemfehler beim Schliessen der Anwendung:\n"
                + ex.Exception.Message);
            Application.Exit();
        }

        /// <summary>
        /// Static state shared by Main, performBatch and the exception handlers. operList keeps the
        /// jobs in command-line order. logfile holds the first global -protokoll name and blocks
        /// later ones.
        /// </summary>
        private static OKSTRAWerkzeug tool = null;
        private static BatchProtokollant batchProt = null;
        private static Protokollant protokoll = null;
        private static List<Operation> operList = new List<Operation>();
        private static String logfile = null;

        /// <summary>
        /// Version cache keyed by both text forms of each version. FindeVersion builds it on first
        /// use, and Main destroys and clears it.
        /// </summary>
        private static Hashtable mapVersion = null;

        /// <summary>
        /// On the first call it lists all known versions and stores each one under GibText(true)
        /// and under GibText(); a key that repeats throws. It then checks whether the requested
        /// name is a key, after dropping one trailing ".0". For example, "X.0" is looked up as "X",
        /// and "X.0.0" as "X.0".
        /// </summary>
        private static bool FindeVersion(String strVsn)
        {
            if (mapVersion == null)
            {
                mapVersion = new Hashtable();
                Enumerator enumer = Oklabi_NET.Version.GibEnumerator();
                while (!enumer.IstBeendet())
                {
                    Oklabi_NET.Version vsn = enumer.GibObjekt<Oklabi_NET.Version>();
                    String strKey = vsn.GibText(true);
                    if (mapVersion.ContainsKey(strKey))
                    {
                        // Two versions giving the same text would make a lookup ambiguous, so
                        // building the cache stops with an exception. In that case the map stays
                        // partly filled, and Main still destroys whatever it holds.
                        throw new Exception("Fehler bei Versionsbestimmung: " + strKey);
                    }
                    mapVersion.Add(strKey, vsn);
                    strKey = vsn.GibText();
                    if (mapVersion.ContainsKey(strKey))
                    {
                        throw new Exception("Fehler bei Versionsbestimmung: " + strKey);
                    }
                    // The second key holds the result of vsn.Kopiere() rather than vsn itself.
                    mapVersion.Add(strKey, vsn.Kopiere());

                    enumer.Weiter();
                }
            }
            if (strVsn.EndsWith(".0"))
                return mapVersion.ContainsKey(strVsn.Substring(0,strVsn.Length-2));
            else
                return mapVersion.ContainsKey(strVsn);
        }

        /// <summary>
        /// Uses the same trailing ".0" rule as FindeVersion to fetch the cached object. It returns
        /// null for unknown names and passes on FindeVersion's exception. The returned object stays
        /// in the cache and is destroyed by Main, not by the job.
        /// </summary>
        private static Oklabi_NET.Version GibVersion(String strVsn)
        {
            if (FindeVersion(strVsn))
            {
                if (strVsn.EndsWith(".0"))
                    return mapVersion[strVsn.Substring(0, strVsn.Length - 2)] as Oklabi_NET.Version;
                else
                    return mapVersion[strVsn] as Oklabi_NET.Version;
            }
            else
                return null;
        }

        /// <summary>
        /// Maps a name to eKoordRefSys, ignoring case. Each GK...DHDN value has two accepted
        /// spellings; for example, gk3dhdn and DE_DHDN_3GK3 both give GKDHDN3. OHNE and UNDEFINIERT
        /// give UNDEF. Any other name throws, and the -dbsrs branch turns that into a command-line
        /// error.
        /// </summary>
        private static eKoordRefSys GibSrs(String strSrs)
        {
            String strSrsUc = strSrs.ToUpper();
            if (strSrsUc.Equals("GK2DHDN"))
                return eKoordRefSys.GKDHDN2;
            if (strSrsUc.Equals("DE_DHDN_3GK2"))
                return eKoordRefSys.GKDHDN2;
            if (strSrsUc.Equals("GK3DHDN"))
                return eKoordRefSys.GKDHDN3;
            if (strSrsUc.Equals("DE_DHDN_3GK3"))
                return eKoordRefSys.GKDHDN3;
            if (strSrsUc.Equals("GK4DHDN"))
                return eKoordRefSys.GKDHDN4;
            if (strSrsUc.Equals("DE_DHDN_3GK4"))
                return eKoordRefSys.GKDHDN4;
            if (strSrsUc.Equals("GK5DHDN"))
                return eKoordRefSys.GKDHDN5;
            if (strSrsUc.Equals("DE_DHDN_3GK5"))
                return eKoordRefSys.GKDHDN5;
            if (strSrsUc.Equals("UTM32N"))
                return eKoordRefSys.UTM32N;
            if (strSrsUc.Equals("UTM33N"))
                return eKoordRefSys.UTM33N;
            if (strSrsUc.Equals("PULK42_83_33"))
                return eKoordRefSys.PULK4283_3;
            if (strSrsUc.Equals("PULK42_83_34"))
                return eKoordRefSys.PULK4283_4;
            if (strSrsUc.Equals("PULK42_83_35"))
                return eKoordRefSys.PULK4283_5;
            if (strSrsUc.Equals("WGS84"))
                return eKoordRefSys.WGS84;
            if (strSrsUc.Equals("ETRS89"))
                return eKoordRefSys.ETRS89;
            if (strSrsUc.Equals("OHNE") || strSrsUc.Equals("UNDEFINIERT"))
                return eKoordRefSys.Unbekannt;
            throw new Exception("Nicht unterstütztes Koordinatenrefenzsystem: " + strSrs);
        }

        /// <summary>
        /// Ignores case. It accepts UTF-8 or UTF8 and LATIN1 or ISO-8859-1, and throws for any
        /// other name.
        /// </summary>
        private static eKodierung GibKodierung(String strEnc)
        {
            String strEncUc = strEnc.ToUpper();
            if (strEncUc.Equals("UTF-8") || strEncUc.Equals("UTF8"))
                return eKodierung.UTF8;
            if (strEncUc.Equals("LATIN1") || strEncUc.Equals("ISO-8859-1"))
                return eKodierung.LATIN1;
            throw new Exception("Nicht unterstützte Kodierung: " + strEnc);
        }

        /// <summary>
        /// Writes straight to the console without going through Umgebung, so these lines never
        /// reach a protocol receiver.
        /// </summary>
        private static void MeldeKonsole(String text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Sends the text through Umgebung to the receivers registered for STANDARD messages, with
        /// -1 as the message number.
        /// </summary>
        public static void Melde(String text, eMeldTyp typ)
        {
            Umgebung.Melde(-1, text, typ, eProtokollTyp.STANDARD);
        }

        /// <summary>
        /// Protocol receiver with two modes. The Melder constructor writes to a console callback
        /// and does not register itself. The file constructor writes to an optional file and
        /// registers itself with Umgebung for a protocol type; it keeps the receiver it replaced as
        /// kanal2, forwards to it and restores it on Vernichte. A LADE_FEHLER instance also feeds
        /// lines to the progress display and sets error flags from fixed phrases.
        /// </summary>
        public class BatchProtokollant : Protokollant
        {
            private Oklabi_NET.DateiAusgabe ausgabe = null;
            private Oklabi_NET.eProtokollTyp protokollTyp = eProtokollTyp.STANDARD;

            private Batch.BatchFortschritt progress;

            /// <summary>
            /// When kanal is set it takes priority over the file. Each constructor sets only one of
            /// the two.
            /// </summary>
            private OKSTRAWerkzeug.Melder kanal;
            private Protokollant kanal2;

            /// <summary>
            /// Set by Melde for LADE_FEHLER receivers and cleared when read through the matching
            /// properties.
            /// </summary>
            private bool schemaFehlerGemeldet = false;
            private bool profilFehlerGemeldet = false;
            private bool ladeFehlerGemeldet = false;

            public BatchProtokollant(OKSTRAWerkzeug.Melder melder)
            {
                kanal = melder;
            }

            /// <summary>
            /// Opens the file when a name is given, then registers with Umgebung for pTyp and keeps
            /// the returned receiver as kanal2. With a null file name, as for the LADE_FEHLER
            /// receiver, only forwarding and flag detection remain.
            /// </summary>
            public BatchProtokollant(String file, Oklabi_NET.eProtokollTyp pTyp, BatchFortschritt progr)
            {
                if (file != null) { 
                    ausgabe = Oklabi_NET.DateiAusgabe.Erzeuge(file);
                    ausgabe.Oeffne();
                }
                kanal2 = Oklabi_NET.Umgebung.Registriere(this,pTyp);
                protokollTyp = pTyp;
                progress = progr;
            }

            /// <summary>
            /// With a file, the file's encoding is reported; without one, LATIN9.
            /// </summary>
            public override Oklabi_NET.eKodierung GibKodierung()
            {
                if (ausgabe != null)
                    return ausgabe.GibKodierung();
                else
                    return Oklabi_NET.eKodierung.LATIN9;
            }

            /// <summary>
            /// Restores kanal2 as the receiver for this protocol type, or registers null if there
            /// is none or EntferneKanal2 cleared it. It then closes and destroys the file before
            /// the base cleanup.
            /// </summary>
            public override void Vernichte()
            {
                if (kanal2 != null)
                    Oklabi_NET.Umgebung.Registriere(kanal2, protokollTyp);
                else
                    Oklabi_NET.Umgebung.Registriere(null, protokollTyp);
                if (ausgabe != null)
                {
                    ausgabe.Schliesse();
                    ausgabe.Vernichte();
                }
                base.Vernichte();
            }

            /// <summary>
            /// Drops the link to the replaced receiver. After this call, messages are no longer
            /// forwarded and Vernichte restores nothing.
            /// </summary>
            public void EntferneKanal2()
            {
                kanal2 = null;
            }

            /// <summary>
            /// Every type except MELDUNG gets its type name in front; for example, ERROR with text
            /// "x" becomes "ERROR x". MELDUNG text is written as is. The line goes to kanal if set,
            /// otherwise to the file, which is flushed after each line. It is also forwarded to
            /// kanal2 without the prefix.
            /// </summary>
            public override void Melde(Int32 nr, String text, eMeldTyp typ)
            {
                if (typ != eMeldTyp.Meldung)
                {
                    String strText;
                    eMeldTyp prefix = typ;
                    strText = prefix.ToString() + " " + text;
                    if (kanal != null)
                    {
                        kanal.Invoke(strText);
                    }
                    else if (ausgabe != null)
                    {
                        ausgabe.SchreibeZeile(strText);
                        // Flushing per line keeps the file complete up to the last message, even
                        // if the job stops with an exception.
                        ausgabe.Leere();
                    }
                    if (kanal2 != null)
                        kanal2.Melde(nr, text, typ);
                }
                else
                {
                    if (kanal != null)
                        kanal.Invoke(text);
                    else if (ausgabe != null)
                    {
                        ausgabe.SchreibeZeile(text);
                        ausgabe.Leere();
                    }
                    if (kanal2 != null)
                        kanal2.Melde(nr, text, typ);
                }

                // Only LADE_FEHLER receivers show the raw text in the progress line and scan it
                // for the fixed phrases. The checks after FuehreAus notice a failure only if the
                // message text contains one of these phrases.
                if (protokollTyp == eProtokollTyp.LADE_FEHLER)
                { 
                    if (progress != null)
                        progress.Infotext(text);
                    // Matching is by substring, and one text sets at most one flag, tested in the
                    // order validation, profile, load.
                    if (text.IndexOf("Es gab Fehler bei der Validierung") >= 0)
                    {
                        schemaFehlerGemeldet = true;
                    } else if (text.IndexOf("Es gab Fehler beim Lesen des Profils") >= 0
                        || text.IndexOf("Es gab Fehler bei der Prüfung gegen das Profil") >= 0)
                    {
                        profilFehlerGemeldet = true;
                    } else if (text.IndexOf("Es gab Fehler beim Laden der Daten") >= 0)
                    {
                        ladeFehlerGemeldet = true;
                    }
                }
            }

            /// <summary>
            /// Read-and-reset: the first read returns the flag and clears it, and later reads
            /// return false until Melde sets it again.
            /// </summary>
            public bool SchemaFehlerGemeldet
            {
                get
                {
                    bool bCur = schemaFehlerGemeldet;
                    schemaFehlerGemeldet = false;
                    return bCur;
                }
            }

            /// <summary>
            /// Same read-and-reset rule for profile errors.
            /// </summary>
            public bool ProfilFehlerGemeldet
            {
                get
                {
                    bool bCur = profilFehlerGemeldet;
                    profilFehlerGemeldet = false;
                    return bCur;
                }
            }

            /// <summary>
            /// Same read-and-reset rule for load errors.
            /// </summary>
            public bool LadeFehlerGemeldet
            {
                get
                {
                    bool bCur = ladeFehlerGemeldet;
                    ladeFehlerGemeldet = false;
                    return bCur;
                }
            }
        }

        /// <summary>
        /// Prefix for the message of an unhandled exception. It ends with a newline, so the
        /// exception message starts on its own line.
        /// </summary>
        private const String internal_error = "Es ist ein interner Fehler aufgetreten, so dass die Anwendung beendet werden muss.\n";


        /// <summary>
        /// Console progress line redrawn in place with backspaces. It shows the percentage, a
        /// spinner character, a 50-character bar and an info text. It registers itself with
        /// Umgebung as progress watcher, forwards every report to the watcher it replaced, and
        /// restores that watcher on Vernichte.
        /// </summary>
        public class BatchFortschritt : Fortschrittswaechter
        {
            private String[] pChars;
            /// <summary>
            /// m_p holds the percentage the bar shows, and m_b the length of the last line written,
            /// which is how many backspaces the next redraw needs. m_c is the index of the next
            /// spinner character, starting at 2.
            /// </summary>
            private int m_p = 0;
            private int m_b = 0;
            private String strInfo = "";
            private int m_c = 2;
            private String strBar = "";
            private int nChars = 0;
            /// <summary>
            /// nBarSize is the bar width. fact is how many percent one bar cell stands for: 100 /
            /// 50 = 2.
            /// </summary>
            private int nBarSize = 50;
            private double fact = 1.0;
            private String strMsg = "";
            private Fortschrittswaechter kanal2 = null;

            public BatchFortschritt()
            {
                // strBar is 50 '=' followed by 50 spaces. The drawn bar is a 50-character window
                // into it, and moving the window start left shows more '='.
                strBar = "".PadLeft(nBarSize, '=') + "".PadRight(nBarSize, ' ');
                pChars = new String[] { "|", "/", "-", "\\" };
                nChars = pChars.Length;
                fact = 100.0 / nBarSize;
                kanal2 = Umgebung.Registriere(this);
            }

            /// <summary>
            /// PROZENT sets the percentage and resets the spinner to index 2. WINKEN folds values
            /// above 100 into the range below 100; for example, 250 becomes 50. Other modes show 0.
            /// The number printed is always the value passed in, not the folded one.
            /// </summary>
            public override void Melde(int npercent, eFortTyp mode)
            {
                if (kanal2 != null)
                    kanal2.Melde(npercent, mode);
                if (mode == eFortTyp.Prozent)
                {
                    m_p = npercent;
                    m_c = 2;
                }
                else if (mode == eFortTyp.WINKEN)
                    m_p = npercent > 100 ? npercent % 100 : npercent;
                else
                    m_p = 0;

                // The previous line is erased by moving back m_b characters. If the new line is
                // shorter, trailing spaces overwrite the leftover characters and the same number
                // of backspaces returns the cursor.
                String st0 = ((m_b > 0) ? "".PadLeft(m_b, '\b') : "");
                // Window start is (int)(0.5 + (100 - m_p % 100) / fact). At 30 % that gives
                // (int)(0.5 + 35) = 35, so positions 35 to 49 are 15 '=' followed by 35 spaces,
                // which is 15 of 50 cells, or 30 %.
                String str = (npercent.ToString().PadLeft(5, ' ') + "%  " + pChars[m_c++] + "  |" + strBar.Substring((int)(0.5 + (100 - m_p % 100) / fact), nBarSize) + "| " + strInfo);
                int len = str.Length;
                String strFill = "";
                if (len < m_b)
                    strFill = "".PadRight(m_b - len, ' ') + "".PadLeft(m_b - len, '\b');
                String strc = st0 + str + strFill;
                // An output equal to the last one is not printed again, so repeated identical
                // reports write nothing.
                if (!strMsg.Equals(strc))
                {
                    strMsg = strc;
                    Console.Write(strc);
                }
                m_b = str.Length;
                // Keeps the spinner index within the four characters, so successive reports cycle
                // through | / - \.
                m_c = m_c % nChars;
            }

            /// <summary>
            /// Turns line breaks and tabs into spaces and trims the text. Texts of 50 characters or
            /// more are cut to the first 22 and last 25 characters around "...", 50 in all. It then
            /// redraws at the current percentage in WINKEN mode.
            /// </summary>
            public void Infotext(String str)
            {
                String istr = str.Replace('\n', ' ').Replace('\t', ' ').Trim();
                if (istr.Length < nBarSize)
                    strInfo = istr;
                else
                    strInfo = istr.Substring(0, nBarSize / 2 - 3) + "..." + istr.Substring(istr.Length - nBarSize / 2);
                Melde(m_p, eFortTyp.WINKEN);
            }

            /// <summary>
            /// Moves the cursor back over the last drawn line, so the next console output
            /// overwrites it, then registers the watcher that was replaced at construction again.
            /// </summary>
            public override void Vernichte()
            {
                if (m_b > 0)
                {
                    String str = "".PadLeft(m_b, '\b');
                    Console.Write(str);
                }
                Umgebung.Registriere(kanal2);
            }
        }

        /// <summary>
        /// Win32 console queries through kernel32. A standard handle counts as redirected when
        /// GetFileType does not report a character device, for example when output goes to a file
        /// or a pipe.
        /// </summary>
        internal static class ConsoleEx
        {
            private struct CoOrd
            {
                public Int16 X;
                public Int16 Y;
            }

            /// <summary>
            /// Field order and sizes follow the Win32 CONSOLE_SCREEN_BUFFER_INFO layout, with COORD
            /// and SMALL_RECT as nested structs, so the struct can be filled by
            /// GetConsoleScreenBufferInfo.
            /// </summary>
            private struct ConsoleScreenBufferInfo
            {
                public CoOrd dwSize;
                public CoOrd dwCursorPosition;
                public Int16 wAttributes;
                public SmallRect srWindow;
                public CoOrd dwMaximumWindowSize;
            }

            /// <summary>
            /// Values GetFileType can return; only Char is tested, as the sign of a real console.
            /// </summary>
            private enum FileType : uint
            {
                Unknown = 0x0,
                Disk = 0x1,
                Char = 0x2,
                Pipe = 0x3
            }

            private struct SmallRect
            {
                public Int16 Left;
                public Int16 Top;
                public Int16 Right;
                public Int16 Bottom;
            }

            /// <summary>
            /// Win32 identifiers for GetStdHandle: -10 input, -11 output, -12 error.
            /// </summary>
            private enum StdHandle : int
            {
                StdIn = -10,
                StdOut = -11,
                StdErr = -12
            }

            [System.Runtime.InteropServices.DllImport("kernel32.dll",
            EntryPoint = "GetConsoleScreenBufferInfo")]
            static extern bool GetConsoleScreenBufferInfo(
                IntPtr hConsoleOutput,
                out ConsoleScreenBufferInfo lpConsoleScreenBufferInfo);

            [System.Runtime.InteropServices.DllImport("kernel32.dll",
            EntryPoint = "GetFileType")]
            static extern FileType GetFileType(
                IntPtr hFile);

            [System.Runtime.InteropServices.DllImport("kernel32.dll",
            EntryPoint = "GetStdHandle")]
            static extern IntPtr GetStdHandle(
                StdHandle nStdHandle);

            internal static bool IsErrorRedirected
            {
                get { return FileType.Char != GetFileType(GetStdHandle(StdHandle.StdErr)); }
            }

            internal static bool IsInputRedirected
            {
                get { return FileType.Char != GetFileType(GetStdHandle(StdHandle.StdIn)); }
            }

            internal static bool IsOutputRedirected
            {
                get { return Console.IsOutputRedirected; }
            }

            /// <summary>
            /// With a real console the managed Console property is used. With redirected output it
            /// asks the console buffer directly and returns the given default when the handle has
            /// no console buffer.
            /// </summary>
            internal static int GetConsoleCursorLeft(int returnLeftIfNone = 0)
            {
                if(!IsOutputRedirected)
                    return Console.CursorLeft;

                ConsoleScreenBufferInfo csbi;
                if (GetConsoleScreenBufferInfo(GetStdHandle(StdHandle.StdOut), out csbi))
                    return csbi.dwCursorPosition.X;
                else
                    return returnLeftIfNone;
            }

            internal static bool GetConsoleWindowHeight(out int windowHeight)
            {
                int windowWidth;
                return GetConsoleWindowSize(out windowHeight, out windowWidth);
            }

            /// <summary>
            /// Both values start at 0. On the redirected path it reports the buffer size from
            /// dwSize rather than the visible window, and it returns false when no console buffer
            /// is available.
            /// </summary>
            internal static bool GetConsoleWindowSize(out int windowHeight, out int windowWidth)
            {
                windowHeight = 0;
                windowWidth = 0;
                if(!IsOutputRedirected)
                {
                    windowHeight = Console.WindowHeight;
                    windowWidth = Console.WindowWidth;
                    return true;
                }
                ConsoleScreenBufferInfo csbi;
                if (GetConsoleScreenBufferInfo(GetStdHandle(StdHandle.StdOut), out csbi))
                {
                    windowHeight = csbi.dwSize.Y;
                    windowWidth = csbi.dwSize.X;
                    return true;
                }
                return false;
            }

            internal static bool GetConsoleWindowWidth(out int windowWidth)
            {
                int windowHeight;
                return GetConsoleWindowSize(out windowHeight, out windowWidth);
            }

            /// <summary>
            /// valueLength is the length of the text after the last CR or LF, which is how far the
            /// cursor moves on the current line. For example, "ab\ncde" gives 3, and text ending in
            /// a newline gives 0.
            /// </summary>
            internal static void Write(string value, out int valueLength)
            {
                var valueLines = value.Split(new[] { '\r', '\n' });
                valueLength = valueLines[valueLines.Length - 1].Length;
                Console.Write(value);
            }
        }
    }
}
