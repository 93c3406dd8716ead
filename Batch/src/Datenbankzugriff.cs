/*
 * What the batch jobs on a PostgreSQL database share: the character encoding of the database, the
 * check of the connection and the control parameters that the database plug-ins read in batch
 * mode (the main window's BatchParameter, read by DBMetadaten.LiesSteuerparameter as "key=value"
 * lines).
 */
using System;
using System.Text;

using OKSTRA;

namespace Datenbankzugriff
{
    /// <summary>Zeichenkodierung der Datenbank.</summary>
    public enum Zeichenkodierung
    {
        UNDEF,
        UTF8,
        LATIN1,
        LATIN9
    }

    /// <summary>
    /// What the import from and the export into a database share: the connection must be complete,
    /// and the job's connection and options go to the plug-in as control parameters. The connection
    /// needs server, database, port, user and password; without -port PostgreSQL's 5432 is used.
    /// Every other key is written only when its option was given.
    /// </summary>
    public abstract class DatenbankExekutor : Exekutor
    {
        /// <summary>Host, database, user and password are needed to connect.</summary>
        public override bool Pruefe(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug)
        {
            bool bOk = base.Pruefe(op, werkzeug);
            if (op.Host == null)
                bOk = Fehler("Hostname der Datenbank fehlt (-host).");
            if (op.Datenbank == null)
                bOk = Fehler("Name der Datenbank fehlt (-datenbank).");
            if (op.User == null)
                bOk = Fehler("Benutzername der Datenbank fehlt (-username).");
            if (op.Pass == null)
                bOk = Fehler("Passwort der Datenbank fehlt (-passwort).");
            return bOk;
        }

        /// <summary>"D auf H:P, Schema S", without the password.</summary>
        protected static String Verbindung(Operation op)
        {
            return op.Datenbank + " auf " + op.Host + ":" + (op.Port > 0 ? op.Port : 5432)
                + (op.Schema != null ? ", Schema " + op.Schema : "") + MitProfil(op);
        }

        protected static String Steuerparameter(Operation op)
        {
            StringBuilder sb = new StringBuilder();
            Zeile(sb, "server", op.Host);
            Zeile(sb, "datenbank", op.Datenbank);
            Zeile(sb, "port", (op.Port > 0 ? op.Port : 5432).ToString());
            Zeile(sb, "user", op.User);
            Zeile(sb, "password", op.Pass);
            Zeile(sb, "schema", op.Schema);
            if (op.Threads >= 0)
                Zeile(sb, "threads", op.Threads.ToString());
            if (op.Dimension > 0)
                Zeile(sb, "dimension", op.Dimension.ToString());
            if (op.Srs != Oklabi_NET.eKoordRefSys.Unbekannt)
                Zeile(sb, "coordrefsys", ((int)op.Srs).ToString());
            if (op.Kodierung != Zeichenkodierung.UNDEF)
                Zeile(sb, "encoding", op.Kodierung.ToString().ToLower());
            Zeile(sb, "genericgeometry", Wert(op.Generisch));
            Zeile(sb, "express", Wert(op.ExpressGeo));
            Zeile(sb, "reducegeometry", Wert(op.Reduzieren));
            if (op.LokaleId == 1)
                Zeile(sb, "lokal", "true");
            if (op.Textpool == 1)
                Zeile(sb, "textpool", "true");
            if (op.Profil != null)
                Zeile(sb, "profil", "true");
            foreach (String skript in op.InitSkripte)
                Zeile(sb, "initscript", skript);
            foreach (String skript in op.SQLSkripte)
                Zeile(sb, "sqlscript", skript);
            return sb.ToString();
        }

        private static String Wert(bool? b)
        {
            return b.HasValue ? (b.Value ? "true" : "false") : null;
        }

        private static void Zeile(StringBuilder sb, String key, String val)
        {
            if (val != null)
                sb.Append(key).Append('=').Append(val).Append('\n');
        }
    }
}
