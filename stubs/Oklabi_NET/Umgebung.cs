// Stand-in for the outside class library Oklabi_NET: the environment (settings with defaults in
// code and a key=value file beside the programs, message dispatch to the registered loggers,
// progress watcher and cancel signal, folders) and the loggers and watchers themselves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Oklabi_NET
{
    public static partial class Umgebung
    {
        private static readonly object sperre = new object();
        private static Dictionary<eEinstellung, string> werte;
        private static readonly Dictionary<eProtokollTyp, Protokollant> protokollanten = new Dictionary<eProtokollTyp, Protokollant>();
        private static Fortschrittswaechter waechter;
        private static Abbruchsignal abbruch;
        private static Transformierer transformierer;

        /// <summary>The folder of the programs (where Oklabi_NET.dll lies, also when it runs from a shadow copy).</summary>
        internal static string GibProgrammverzeichnis()
        {
            return Path.GetDirectoryName(new Uri(typeof(Umgebung).Assembly.CodeBase).LocalPath);
        }

        /// <summary>The stand-in's data folder: schemas, subject codes, profiles.</summary>
        internal static string GibDatenverzeichnis() { return Path.Combine(GibProgrammverzeichnis(), "daten"); }

        /// <summary>The settings file beside the programs; OKLABI_EINSTELLUNGEN names another one.</summary>
        internal static string Einstellungsdatei
        {
            get { return Environment.GetEnvironmentVariable("OKLABI_EINSTELLUNGEN") ?? Path.Combine(GibProgrammverzeichnis(), "Oklabi_NET.ini"); }
        }

        /// <summary>Defaults of the settings that have one; the others are empty (false, 0, "").</summary>
        private static Dictionary<eEinstellung, string> Vorgaben()
        {
            string daten = GibDatenverzeichnis();
            return new Dictionary<eEinstellung, string>
            {
                { eEinstellung.CTE_Zeilenlänge, "80" },
                { eEinstellung.Geometrie_Dimension_Export, "2" },
                { eEinstellung.Thread_Anzahl, "1" },
                { eEinstellung.Thread_Maximum, "8" },
                { eEinstellung.Kanal_Maximum, "4" },
                { eEinstellung.Kanal_Standard, "1" },
                { eEinstellung.Kanal_Timeout, "30" },
                { eEinstellung.Datenbank_Faktor_Timeout, "1" },
                { eEinstellung.Vergleichsgenauigkeit, "1E-06" },
                { eEinstellung.Koordinatengenauigkeit, "0.001" },
                { eEinstellung.KBS_Präfix, "urn:adv:crs:" },
                { eEinstellung.Geometrieformat, "OKSTRA" },
                { eEinstellung.Symbolbehandlung_Menü, "einfach" },
                { eEinstellung.XML_Kodierung, "UTF-8" },
                { eEinstellung.Prüfe_Schlüsseltabellen, "true" },
                { eEinstellung.Benutze_XML_Schema, "false" },
                { eEinstellung.Release_Version, "Stand-in 1.0" },
                { eEinstellung.Release_Datum, "2026-12-15" },
                { eEinstellung.Release_DLL_Version, "1.0.0" },
                { eEinstellung.Version_Schemadatenbank, "Stand-in-Schema 1" },
                { eEinstellung.OklabiVersion, "Stand-in 1.0" },
                { eEinstellung.OklabiDatum, "2026-12-15" },
                { eEinstellung.OklabiCommonDatum, "2026-12-15" },
                { eEinstellung.Baudatum, File.GetLastWriteTime(Path.Combine(GibProgrammverzeichnis(), "Oklabi_NET.dll")).ToString("dd.MM.yyyy") },
                { eEinstellung.Ressourcenpfad, daten },
                { eEinstellung.FBL_Pfad, Path.Combine(daten, "fbl") },
                { eEinstellung.Profilpfad, Path.Combine(daten, "profile") },
                { eEinstellung.Gitterdateienordner, Path.Combine(daten, "gitter") },
                { eEinstellung.Ort_XML_Schema, Path.Combine(daten, "schema") },
                { eEinstellung.Protokollpfad, GibProgrammverzeichnis() },
                { eEinstellung.AusgabeDatei, Path.Combine(GibProgrammverzeichnis(), "OKSTRA-Werkzeug.log") },
            };
        }

        /// <summary>
        /// Settings that the callers name twice (the settings list by its entry, the tool by its own
        /// name: Infobox, EPSG code in menus, help folder) are kept once, under the entry's name.
        /// </summary>
        private static readonly Dictionary<eEinstellung, eEinstellung> gleichbedeutend = new Dictionary<eEinstellung, eEinstellung>
        {
            { eEinstellung.SICHBAR_INFOBOX, eEinstellung.Zeige_Textbotschaft },
            { eEinstellung.GUI_FensterauswahlZeigeInfofensterFlag, eEinstellung.Zeige_Textbotschaft },
            { eEinstellung.SRS_bMitEpsgSchluessel, eEinstellung.Zeige_EPSG_Code },
            { eEinstellung.Doku, eEinstellung.Dokumentationspfad },
        };

        private static eEinstellung Gleich(eEinstellung e) { return gleichbedeutend.TryGetValue(e, out eEinstellung g) ? g : e; }

        private static Dictionary<eEinstellung, string> Werte
        {
            get
            {
                lock (sperre)
                {
                    if (werte == null)
                    {
                        werte = Vorgaben();
                        if (File.Exists(Einstellungsdatei))
                            foreach (string zeile in File.ReadAllLines(Einstellungsdatei))
                            {
                                int i = zeile.IndexOf('=');
                                if (i > 0 && Enum.TryParse(zeile.Substring(0, i).Trim(), out eEinstellung e))
                                    werte[Gleich(e)] = zeile.Substring(i + 1);
                            }
                    }
                    return werte;
                }
            }
        }

        public static T GibEinstellung<T>(eEinstellung e)
        {
            string s;
            lock (sperre) Werte.TryGetValue(Gleich(e), out s);
            if (typeof(T) == typeof(string)) return (T)(object)(s ?? "");
            if (string.IsNullOrEmpty(s)) return default(T);
            if (typeof(T) == typeof(bool)) return (T)(object)(s == "true" || s == "1" || s.Equals("ja", StringComparison.OrdinalIgnoreCase));
            try { return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture); }
            catch (FormatException) { throw new Ausnahme("Einstellung " + e + " hat keinen Wert vom Typ " + typeof(T).Name + ": " + s); }
        }

        /// <summary>Sets a setting and writes every setting that differs from its default to the settings file.</summary>
        public static void SetzeEinstellung<T>(eEinstellung e, T wert)
        {
            e = Gleich(e);
            lock (sperre)
            {
                Werte[e] = wert is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : wert is bool b ? (b ? "true" : "false") : Convert.ToString(wert);
                // No more threads than the maximum: a larger count is kept as the maximum.
                if (e == eEinstellung.Thread_Anzahl && GibEinstellung<int>(e) > GibEinstellung<int>(eEinstellung.Thread_Maximum))
                    werte[e] = werte[eEinstellung.Thread_Maximum];
                Dictionary<eEinstellung, string> vorgaben = Vorgaben();
                File.WriteAllLines(Einstellungsdatei, werte
                    .Where(w => !vorgaben.TryGetValue(w.Key, out string v) || v != w.Value)
                    .Select(w => w.Key + "=" + w.Value));
            }
        }

        public static void SetzeEinstellung(eEinstellung e, bool wert) { SetzeEinstellung<bool>(e, wert); }
        public static void SetzeEinstellung(eEinstellung e, string wert) { SetzeEinstellung<string>(e, wert); }

        public static void SetzeNebenlaeufigkeit(bool ein) { }
        public static void AktiviereErweiterungen() { }

        public static string GibFbVerzeichnis() { return GibEinstellung<string>(eEinstellung.FBL_Pfad); }
        public static string GibRessourcenVerzeichnis() { return GibEinstellung<string>(eEinstellung.Ressourcenpfad); }
        public static double GibVergleichsgenauigkeit() { return GibEinstellung<double>(eEinstellung.Vergleichsgenauigkeit); }
        public static string GibOKLABIReleaseDatum() { return GibEinstellung<string>(eEinstellung.Release_Datum); }
        public static string GibOKLABIReleaseVersion() { return GibEinstellung<string>(eEinstellung.Release_Version); }
        public static string GibOKLABIReleaseVersionURL() { return GibEinstellung<string>(eEinstellung.Release_Version) + " (Stand-in, ohne URL)"; }
        public static string GibSchemaDBVersion() { return GibEinstellung<string>(eEinstellung.Version_Schemadatenbank); }
        public static string GibExpressVersion() { return "keine (Stand-in)"; }

        public static Transformierer GibTransformierer()
        {
            lock (sperre) return transformierer ?? (transformierer = new Transformierer());
        }

        private static readonly string[] bundeslaender =
        {
            "Baden-Württemberg", "Bayern", "Berlin", "Brandenburg", "Bremen", "Hamburg", "Hessen",
            "Mecklenburg-Vorpommern", "Niedersachsen", "Nordrhein-Westfalen", "Rheinland-Pfalz",
            "Saarland", "Sachsen", "Sachsen-Anhalt", "Schleswig-Holstein", "Thüringen"
        };

        private static readonly Dictionary<eKoordRefSys, string> krsNamen = new Dictionary<eKoordRefSys, string>
        {
            { eKoordRefSys.Unbekannt, "_unbekannt" }, { eKoordRefSys.IstLokal, "_lokal" },
            { eKoordRefSys.WGS84_LATLON, "WGS84 geographisch" }, { eKoordRefSys.WGS84_LATLONH, "WGS84 geographisch mit Höhe" },
            { eKoordRefSys.ETRS89_LATLON, "ETRS89 geographisch" }, { eKoordRefSys.ETRS89_LATLONH, "ETRS89 geographisch mit Höhe" },
            { eKoordRefSys.ETRS89_UTM32, "ETRS89 / UTM Zone 32N" }, { eKoordRefSys.ETRS89_UTM33, "ETRS89 / UTM Zone 33N" },
            { eKoordRefSys.DHDN_GK2, "DHDN / Gauß-Krüger Zone 2" }, { eKoordRefSys.DHDN_GK3, "DHDN / Gauß-Krüger Zone 3" },
            { eKoordRefSys.DHDN_GK4, "DHDN / Gauß-Krüger Zone 4" }, { eKoordRefSys.DHDN_GK5, "DHDN / Gauß-Krüger Zone 5" },
            { eKoordRefSys.GK3, "Pulkovo 42/83 / 3° Gauß-Krüger Zone 3" }, { eKoordRefSys.GK4, "Pulkovo 42/83 / 3° Gauß-Krüger Zone 4" },
            { eKoordRefSys.GK5, "Pulkovo 42/83 / 3° Gauß-Krüger Zone 5" }, { eKoordRefSys.GK2_6, "Pulkovo 42/83 / 6° Gauß-Krüger Zone 2" },
            { eKoordRefSys.GK3_6, "Pulkovo 42/83 / 6° Gauß-Krüger Zone 3" }, { eKoordRefSys.RD_AMERSFOORT, "Amersfoort / RD New" },
            { eKoordRefSys.im_Lagesystem, "im Lagesystem" }, { eKoordRefSys.DHHN92, "DHHN92" }, { eKoordRefSys.DHHN2016, "DHHN2016" },
        };

        /// <summary>The display text of a value of one of the library's enumerations.</summary>
        public static string GibTextZuWert(eAufzaehlungen aufzaehlung, int wert)
        {
            switch (aufzaehlung)
            {
                case eAufzaehlungen.BUNDESLAND:
                    return wert >= 1 && wert <= bundeslaender.Length ? bundeslaender[wert - 1] : "unbekannt";
                case eAufzaehlungen.KoordRefSys:
                case eAufzaehlungen.eKoordRefSys:
                case eAufzaehlungen.koordRefSyst:
                case eAufzaehlungen.OloKoordRefSys:
                    return krsNamen.TryGetValue((eKoordRefSys)wert, out string n) ? n : ((eKoordRefSys)wert).ToString();
                case eAufzaehlungen.Einstellung:
                    return ((eEinstellung)wert).ToString();
                case eAufzaehlungen.eTyp:
                case eAufzaehlungen.ENUMDatentypenID:
                case eAufzaehlungen.oklabi:
                    return AnyType.TypName((eTyp)wert);
                case eAufzaehlungen.EMetadata:
                    return ((eMetadaten)wert).ToString();
                default:
                    return wert.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Hands a message to the registered loggers: the status logger gets only status and
        /// progress messages, every other logger gets all of them (each logger once).
        /// </summary>
        public static void Melde(int nr, string text, eMeldTyp typ, eProtokollTyp ptyp)
        {
            List<KeyValuePair<eProtokollTyp, Protokollant>> ziele;
            lock (sperre) ziele = protokollanten.ToList();
            bool status = ptyp == eProtokollTyp.Status || ptyp == eProtokollTyp.FORTSCHRITT
                || typ == eMeldTyp.status || typ == eMeldTyp.FORTSCHRITT || typ == eMeldTyp.FortschrittsMeldung || typ == eMeldTyp.ZeigeStatus;
            HashSet<Protokollant> erreicht = new HashSet<Protokollant>();
            foreach (KeyValuePair<eProtokollTyp, Protokollant> z in ziele)
            {
                if (z.Key == eProtokollTyp.Status && !status) continue;
                if (erreicht.Add(z.Value)) z.Value.Melde(nr, text, typ);
            }
        }

        public static void Melde(int nr, string text, eMeldTyp typ) { Melde(nr, text, typ, eProtokollTyp.Global); }

        /// <summary>Registers a logger for a kind of log and returns the one it replaces; null removes.</summary>
        public static Protokollant Registriere(Protokollant p, eProtokollTyp typ)
        {
            lock (sperre)
            {
                protokollanten.TryGetValue(typ, out Protokollant alt);
                if (p == null) protokollanten.Remove(typ); else protokollanten[typ] = p;
                return alt;
            }
        }

        /// <summary>Registers a logger in the default slot (nichts), beside the others.</summary>
        public static Protokollant Registriere(Protokollant p) { return Registriere(p, eProtokollTyp.nichts); }

        /// <summary>Registers the progress watcher and returns the one it replaces.</summary>
        public static Fortschrittswaechter Registriere(Fortschrittswaechter f)
        {
            lock (sperre) { Fortschrittswaechter alt = waechter; waechter = f; return alt; }
        }

        /// <summary>Registers the cancel signal and returns the one it replaces.</summary>
        public static Abbruchsignal Registriere(Abbruchsignal a)
        {
            lock (sperre) { Abbruchsignal alt = abbruch; abbruch = a; return alt; }
        }

        /// <summary>Reports progress to the registered watcher, if any.</summary>
        internal static void MeldeFortschritt(int wert, eFortTyp typ)
        {
            Fortschrittswaechter f = waechter;
            if (f != null) f.Melde(wert, typ);
        }

        /// <summary>True when the registered cancel signal has fired.</summary>
        internal static bool IstAbgebrochen()
        {
            Abbruchsignal a = abbruch;
            return a != null && a.Empfange();
        }
    }

    /// <summary>Receives messages; derived classes write them somewhere.</summary>
    public partial class Protokollant : OklabiObjekt
    {
        public Protokollant() { }
        public virtual void Melde(int nr, string text, eMeldTyp typ) { }
        public virtual eKodierung GibKodierung() { return eKodierung.UTF8; }
    }

    /// <summary>Writes each message as a line "Typ: text" to an output file.</summary>
    public partial class DateiProtokollant : Protokollant
    {
        private DateiAusgabe ausgabe;

        public static DateiProtokollant Erzeuge(DateiAusgabe ausgabe) { return new DateiProtokollant { ausgabe = ausgabe }; }

        public override void Melde(int nr, string text, eMeldTyp typ)
        {
            if (ausgabe != null) ausgabe.SchreibeZeile(typ + ": " + text);
        }

        public override eKodierung GibKodierung() { return ausgabe != null ? ausgabe.GibKodierung() : eKodierung.UTF8; }
        public override void Vernichte() { ausgabe = null; }
    }

    /// <summary>Collects messages in a text buffer.</summary>
    public partial class TextpufferProtokollant : Protokollant
    {
        private TextpufferAusgabe ausgabe;

        public static Protokollant Erzeuge(Ausgabe ausgabe) { return new TextpufferProtokollant { ausgabe = ausgabe as TextpufferAusgabe }; }

        public override void Melde(int nr, string text, eMeldTyp typ)
        {
            if (ausgabe != null) ausgabe.Puffer.AppendLine(text);
        }
    }

    /// <summary>Receives progress reports.</summary>
    public partial class Fortschrittswaechter : OklabiObjekt
    {
        public virtual void Melde(int wert, eFortTyp typ) { }
    }

    /// <summary>A cancel signal; Empfange tells whether it has fired.</summary>
    public partial class Abbruchsignal : OklabiObjekt
    {
        protected volatile bool ausgeloest;
        public virtual bool Empfange() { return ausgeloest; }
    }

    /// <summary>A version of a subject-code list: main and sub version and the Land.</summary>
    public partial class FblVersion : OklabiObjekt
    {
        private int haupt, unter;
        private string land = "";
        private bool gueltig = true;

        public static FblVersion Erzeuge(int haupt, int unter) { return Erzeuge(haupt, unter, "alle"); }
        public static FblVersion Erzeuge(int haupt, int unter, string land) { return new FblVersion { haupt = haupt, unter = unter, land = land ?? "" }; }

        /// <summary>Reads "1.6" or "1.6 Bayern", also after the word "Fachbedeutungen"; a text that is not a version gives one whose text holds "?".</summary>
        public static FblVersion Erzeuge(string text)
        {
            string[] teile = (text ?? "").Trim().Replace("Fachbedeutungen ", "").Trim().Split(new[] { ' ' }, 2);
            string[] nr = teile[0].Split('.');
            if (nr.Length == 2 && int.TryParse(nr[0], out int h) && int.TryParse(nr[1], out int u))
                return Erzeuge(h, u, teile.Length > 1 ? teile[1] : "alle");
            return new FblVersion { gueltig = false };
        }

        public int GibHauptversion() { return haupt; }
        public int GibUnterversion() { return unter; }
        public string GibBundesland() { return land; }
        public bool IstGueltig() { return gueltig && Fachbedeutungsliste.Dateien(this).Length > 0; }
        public string GibText() { return gueltig ? haupt + "." + unter : "?"; }
        public override string ToString() { return GibText() + (land.Length > 0 ? " " + land : ""); }
    }

    /// <summary>A subject-code list read from the files fb-&lt;Land&gt;-&lt;nr&gt;.csv (lines "code;text").</summary>
    public partial class Fachbedeutungsliste : OklabiObjekt
    {
        private FblVersion version;
        internal readonly Dictionary<string, string> Eintraege = new Dictionary<string, string>();

        internal static string[] Dateien(FblVersion v)
        {
            string ordner = Umgebung.GibFbVerzeichnis();
            if (!Directory.Exists(ordner)) return new string[0];
            string muster = "fb-" + (v.GibBundesland() == "alle" || v.GibBundesland() == "" ? "*" : v.GibBundesland()) + "-" + v.GibHauptversion() + v.GibUnterversion() + ".csv";
            return Directory.GetFiles(ordner, muster);
        }

        /// <summary>The list of a version from its files; without a file the list is empty.</summary>
        public static Fachbedeutungsliste Erzeuge(FblVersion v)
        {
            string[] dateien = Dateien(v);
            Fachbedeutungsliste fbl = new Fachbedeutungsliste { version = v };
            foreach (string datei in dateien)
                foreach (string zeile in File.ReadAllLines(datei))
                {
                    string[] teile = zeile.Split(';');
                    if (teile.Length >= 2 && teile[0].Trim().Length > 0) fbl.Eintraege[teile[0].Trim()] = teile[1].Trim();
                }
            return fbl;
        }

        public FblVersion GibFblVersion() { return version; }
    }
}
