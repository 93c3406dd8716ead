/*
 * Executors for the jobs that work on the data set an earlier job loaded: the check against the
 * model (-check), the station correction (-korrektur) and the migration to another version
 * (-migriere). Each runs through the main window's batch entry point for that job.
 */
using System;

using Oklabi_NET;

namespace OKSTRA
{
    /// <summary>
    /// -check: prüfeBatch with the job's profile (null checks without one) and the subject-code
    /// list of the job's -fblversion (null keeps the chosen one).
    /// </summary>
    public class PruefExekutor : Exekutor
    {
        public override String Beschreibe(Operation op)
        {
            return "Prüfung des Datenbestands" + MitProfil(op)
                + (op.Fbv != null ? " mit Fachbedeutungen " + op.Fbv.ToString() : "");
        }

        public override bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch)
        {
            if (!HatBestand(werkzeug))
                return false;
            werkzeug.prüfeBatch(op.Profil, op.Fbv != null ? Fachbedeutungsliste.Erzeuge(op.Fbv) : null, Fortschritt(op, fortschritt));
            return true;
        }
    }

    /// <summary>
    /// -korrektur: BatchStatKorrektur with "m" (metres to kilometres) or "km" (kilometres to
    /// metres), as Batch stores them.
    /// </summary>
    public class KorrekturExekutor : Exekutor
    {
        public override String Beschreibe(Operation op)
        {
            return "Stationskorrektur " + (op.Korrektur == "m" ? "m -> km" : "km -> m");
        }

        public override bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch)
        {
            if (!HatBestand(werkzeug))
                return false;
            return werkzeug.BatchStatKorrektur(op.Korrektur, Fortschritt(op, fortschritt));
        }
    }

    /// <summary>
    /// -migriere: migriereBatch to the job's target version. The job succeeded when the data set
    /// that is active afterwards has that version.
    /// </summary>
    public class MigrationsExekutor : Exekutor
    {
        public override String Beschreibe(Operation op)
        {
            return "Migration nach " + op.ZielVersion.GibText(true);
        }

        public override bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch)
        {
            if (!HatBestand(werkzeug))
                return false;
            werkzeug.migriereBatch(op.ZielVersion, Fortschritt(op, fortschritt));
            return werkzeug.Bestand != null
                && werkzeug.Bestand.GibVersion().GibText(true) == op.ZielVersion.GibText(true);
        }
    }
}
