/*
 * The job model of the batch program. Batch turns every action option of the command line into one
 * Operation and fills it from the data options that follow. The job's Exekutor is chosen from its
 * kind (Aktion) and the kind of its data (Daten): import and export take a file or a database,
 * check, correction and migration work on the data set that an earlier job loaded and take no
 * data of their own. Every executor checks its job before anything runs (Pruefe), describes it
 * for the log (Beschreibe) and runs it through the main window's batch entry points (FuehreAus).
 */
using System;
using System.Collections.Generic;
using System.IO;

using Datenbankzugriff;
using Oklabi_NET;

namespace OKSTRA
{
    /// <summary>Art der Operation, die eine Aktions-Option der Kommandozeile verlangt.</summary>
    public enum Operationsart
    {
        Unbekannt,
        Import,
        Export,
        Check,
        Korrektur,
        Migration
    }

    /// <summary>Art der Daten, die eine Operation liest oder schreibt.</summary>
    public enum Datenart
    {
        Unbekannt,
        Datei,
        Datenbank
    }

    /// <summary>Format einer Datei.</summary>
    public enum Datenformat
    {
        Unbekannt,
        XML,
        CTE,
        SQLite
    }

    /// <summary>Kompression einer auszugebenden Datei.</summary>
    public enum Datenkompression
    {
        Unbekannt,
        Komprimiert,
        Unkomprimiert
    }

    /// <summary>
    /// Prüft, beschreibt und führt eine Operation mit dem Werkzeug aus.
    /// </summary>
    public interface IExekutor
    {
        /// <summary>Reports every reason why the job cannot run and returns false then.</summary>
        bool Pruefe(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug);

        /// <summary>One line naming the job and its data, for console and log.</summary>
        String Beschreibe(Operation op);

        /// <summary>
        /// Runs the job. Without a progress watcher the job's own Fortschritt is used. Returns
        /// false when the job failed.
        /// </summary>
        bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch);
    }

    /// <summary>
    /// Ein Auftrag der Kommandozeile. Numbers that are not given stay at 0 (Port, Dimension) or -1
    /// (Threads); flags that are not given stay null, so the settings decide for them.
    /// </summary>
    public class Operation
    {
        private Profil profil = null;

        public Operationsart Aktion { get; set; } = Operationsart.Unbekannt;
        public Datenart Daten { get; set; } = Datenart.Unbekannt;
        public Datenformat Format { get; set; } = Datenformat.Unbekannt;
        public Datenkompression Kompression { get; set; } = Datenkompression.Unbekannt;

        public String Datei { get; set; }
        public String Protokoll { get; set; }

        public String Host { get; set; }
        public String Datenbank { get; set; }
        public String Schema { get; set; }
        public String User { get; set; }
        public String Pass { get; set; }
        public int Port { get; set; } = 0;
        public int Threads { get; set; } = -1;
        public int Dimension { get; set; } = 0;
        public eKoordRefSys Srs { get; set; } = eKoordRefSys.Unbekannt;
        public Zeichenkodierung Kodierung { get; set; } = Zeichenkodierung.UNDEF;
        public bool? Generisch { get; set; }
        public bool? Reduzieren { get; set; }
        public bool? ExpressGeo { get; set; }
        public int LokaleId { get; set; } = 0;
        public int Textpool { get; set; } = 0;
        public List<String> SQLSkripte { get; } = new List<String>();
        public List<String> InitSkripte { get; } = new List<String>();

        public FblVersion Fbv { get; set; }
        public String Profildatei { get; set; }
        public String Profilname { get; set; }
        public String Korrektur { get; set; }
        public Oklabi_NET.Version ZielVersion { get; set; }

        public Fortschrittswaechter Fortschritt { get; set; }

        /// <summary>
        /// Der Ausführende: import and export by the kind of data; check, correction and migration
        /// only without data of their own. Null for any other combination.
        /// </summary>
        public IExekutor Exekutor
        {
            get
            {
                switch (Aktion)
                {
                    case Operationsart.Import:
                        return Daten == Datenart.Datei ? new Import.DateiImport()
                            : Daten == Datenart.Datenbank ? (IExekutor)new Import.DatenbankImport() : null;
                    case Operationsart.Export:
                        return Daten == Datenart.Datei ? new Export.DateiExport()
                            : Daten == Datenart.Datenbank ? (IExekutor)new Export.DatenbankExport() : null;
                    case Operationsart.Check:
                        return Daten == Datenart.Unbekannt ? new PruefExekutor() : null;
                    case Operationsart.Korrektur:
                        return Daten == Datenart.Unbekannt ? new KorrekturExekutor() : null;
                    case Operationsart.Migration:
                        return Daten == Datenart.Unbekannt ? new MigrationsExekutor() : null;
                }
                return null;
            }
        }

        /// <summary>
        /// The profile named by Profildatei and Profilname, found as the main window's dependent
        /// mode finds it: the file is added to the profile files, and the profile whose file (as
        /// full path) and name match is taken. Null when neither is given or none matches.
        /// </summary>
        public Profil Profil
        {
            get
            {
                if (profil == null && Profildatei != null && Profilname != null && File.Exists(Profildatei))
                {
                    Profil.SetzeProfildatei(Profildatei);
                    String strDatei = new FileInfo(Profildatei).FullName;
                    Enumerator enumer = Profil.GibProfile();
                    while (profil == null && !enumer.IstBeendet())
                    {
                        Profil pro = enumer.GibObjekt<Profil>();
                        String fil = pro.GibDateiname();
                        if (fil != null && fil.Trim().Length > 0 && new FileInfo(fil).FullName == strDatei
                            && Object.Equals(Profilname, pro.GibName()))
                            profil = pro;
                        enumer.Weiter();
                    }
                }
                return profil;
            }
        }
    }

    /// <summary>
    /// What all executors share: the profile check, the reports, the progress watcher and the
    /// data set that an earlier job loaded.
    /// </summary>
    public abstract class Exekutor : IExekutor
    {
        /// <summary>
        /// A profile needs both file and name, the file must exist and hold the named profile.
        /// </summary>
        public virtual bool Pruefe(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug)
        {
            if (op.Profildatei == null && op.Profilname == null)
                return true;
            if (op.Profildatei == null || op.Profilname == null)
                return Fehler("Profil-Dateiname und Profil-Name müssen zusammen angegeben werden.");
            if (!File.Exists(op.Profildatei))
                return Fehler("Profil-Datei nicht gefunden: " + op.Profildatei);
            try
            {
                if (op.Profil == null)
                    return Fehler("Profil \"" + op.Profilname + "\" nicht gefunden in " + op.Profildatei);
            }
            catch (Exception ex)
            {
                return Fehler("Profil \"" + op.Profilname + "\" kann nicht gelesen werden: " + Ausnahme.GibAusnahmeText(ex));
            }
            return true;
        }

        public abstract String Beschreibe(Operation op);

        public abstract bool FuehreAus(Operation op, OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug, Fortschrittswaechter fortschritt, Abbruchsignal abbruch);

        /// <summary>Reports the text as an error and returns false.</summary>
        protected static bool Fehler(String text)
        {
            OKSTRAWerkzeug.Batch.Melde(text, eMeldTyp.ERROR);
            return false;
        }

        protected static Fortschrittswaechter Fortschritt(Operation op, Fortschrittswaechter fortschritt)
        {
            return fortschritt != null ? fortschritt : op.Fortschritt;
        }

        /// <summary>Jobs after the first work on the data set an earlier job loaded.</summary>
        protected static bool HatBestand(OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug)
        {
            return werkzeug.Bestand != null || Fehler("Es ist kein Datenbestand geladen, die Operation setzt einen Import voraus.");
        }

        /// <summary>" mit Profil N (F)" when the job names a profile.</summary>
        protected static String MitProfil(Operation op)
        {
            return op.Profilname != null ? " mit Profil " + op.Profilname + " (" + op.Profildatei + ")" : "";
        }
    }
}
