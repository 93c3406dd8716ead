/*
 * Executors for -export of the data set that an earlier job loaded: into a file (XML, CTE, each
 * optionally compressed, or SQLite) through the main window's Entlade_Bestand, and into a
 * PostgreSQL database through BatchDbExport, which starts the database export plug-in.
 */
using System;
using System.IO;

using Datenbankzugriff;
using Oklabi_NET;

namespace OKSTRA.Export
{
    /// <summary>
    /// -export -datei F -format xml|cte|sqlite [-komprimiert] [-dimension N]: the format must be
    /// given and the folder of F must exist. The main window reports a failed export only on the
    /// console, so the job succeeded when F (or F.gz, compressed) has been written.
    /// </summary>
    public class DateiExport : Exekutor
    {
        public override bool Pruefe(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug)
        {
            bool bOk = base.Pruefe(op, werkzeug);
            if (op.Format == Datenformat.Unbekannt)
                bOk = Fehler("Datenformat für die Ausgabe in " + op.Datei + " fehlt (-format xml|cte|sqlite).");
            if (!new FileInfo(op.Datei).Directory.Exists)
                bOk = Fehler("Verzeichnis nicht gefunden: " + new FileInfo(op.Datei).DirectoryName);
            return bOk;
        }

        public override String Beschreibe(Operation op)
        {
            return "Export in die Datei " + op.Datei + " als " + op.Format.ToString()
                + (op.Kompression == Datenkompression.Komprimiert ? ", komprimiert" : "") + MitProfil(op);
        }

        public override bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch)
        {
            if (!HatBestand(werkzeug))
                return false;
            String[] dateien = { op.Datei, op.Datei + ".gz" };
            DateTime[] vorher = Array.ConvertAll(dateien, Zeit);
            werkzeug.Entlade_Bestand(werkzeug.Bestand, op.Format == Datenformat.XML, op.Format == Datenformat.SQLite,
                op.Kompression == Datenkompression.Komprimiert, op.Datei, op.Dimension > 0 ? op.Dimension : -1,
                Fortschritt(op, fortschritt), op.Profil);
            return Zeit(dateien[0]) != vorher[0] || Zeit(dateien[1]) != vorher[1];
        }

        /// <summary>Time of the last write, MinValue when the file does not exist.</summary>
        private static DateTime Zeit(String datei)
        {
            return File.Exists(datei) ? File.GetLastWriteTimeUtc(datei) : DateTime.MinValue;
        }
    }

    /// <summary>
    /// -export -host H -datenbank D -username U -passwort P and the table options (-schema,
    /// -threads, -dimension, -dbsrs, -kodierung, -generisch/-getypt, -expressgeo/-ohneexpressgeo,
    /// -reduzieren/-komplett, -lokaleid, -textpool, -initskript, -sqlskript).
    /// </summary>
    public class DatenbankExport : DatenbankExekutor
    {
        public override String Beschreibe(Operation op)
        {
            return "Export in die Datenbank " + Verbindung(op);
        }

        public override bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch)
        {
            if (!HatBestand(werkzeug))
                return false;
            return werkzeug.BatchDbExport(Steuerparameter(op), op.Profil, Fortschritt(op, fortschritt));
        }
    }
}
