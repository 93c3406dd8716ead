/*
 * Executors for -import: from a file (XML, CTE, their compressed and archive forms, SQLite) through
 * the main window's LadeOkstraDatei, and from a PostgreSQL database through BatchDbImport, which
 * starts the database import plug-in. Both entry points clear the data set before loading, so
 * the job succeeded when a data set is loaded afterwards.
 */
using System;
using System.IO;

using Datenbankzugriff;
using Oklabi_NET;

namespace OKSTRA.Import
{
    /// <summary>
    /// -import -datei F: the file must exist. -format sqlite loads it as SQLite whatever its
    /// ending; otherwise the main window decides by the file name.
    /// </summary>
    public class DateiImport : Exekutor
    {
        public override bool Pruefe(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug)
        {
            bool bOk = base.Pruefe(op, werkzeug);
            if (!File.Exists(op.Datei))
                bOk = Fehler("Datei nicht gefunden: " + op.Datei);
            return bOk;
        }

        public override String Beschreibe(Operation op)
        {
            return "Import der Datei " + op.Datei + (op.Format == Datenformat.SQLite ? " als SQLite" : "") + MitProfil(op);
        }

        public override bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch)
        {
            werkzeug.LadeOkstraDatei(op.Datei, op.Format == Datenformat.SQLite, Fortschritt(op, fortschritt), op.Profil);
            return werkzeug.Bestand != null;
        }
    }

    /// <summary>
    /// -import -host H -datenbank D -username U -passwort P [-port -schema -threads].
    /// </summary>
    public class DatenbankImport : DatenbankExekutor
    {
        public override String Beschreibe(Operation op)
        {
            return "Import aus der Datenbank " + Verbindung(op);
        }

        public override bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch)
        {
            return werkzeug.BatchDbImport(Steuerparameter(op), op.Profil, Fortschritt(op, fortschritt))
                && werkzeug.Bestand != null;
        }
    }
}
