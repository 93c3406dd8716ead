// Stand-in for the outside class library Oklabi_NET: its enumerations, with the values that the
// project's code names. eKoordRefSys carries EPSG codes; synonyms are aliases.
namespace Oklabi_NET
{
    public enum EigenschaftProperty
    {
        Muster,
        Obergrenze,
        ObergrenzeFlagge,
        Untergrenze,
        UntergrenzeFlagge,
        fachid,
        maxKard,
        maxLaenge,
        minKard,
        minLaenge
    }
    public enum EintragArt
    {
        Eigenschaft,
        Fachobjekt,
        FblVersion,
        KannNeu,
        KardMax,
        KardMin,
        KoordRefSys,
        Objektart,
        Profil,
        Schema,
        Unbekannt
    }
    public enum Transformationsart
    {
        austauschen,
        entfernen,
        initialisieren,
        transformieren
    }
    public enum Verweistyp
    {
        NurInstanzen,
        NurKennungen,
        Unbekannt,
        beides
    }
    public enum eAufzaehlungen
    {
        BUNDESLAND,
        eKoordRefSys,
        EMetadata,
        ENUMDatentypenID,
        Einstellung,
        KoordRefSys,
        OloKoordRefSys,
        eTyp,
        koordRefSyst,
        oklabi
    }
    public enum eBundesland
    {
        Unbekannt,
        Baden_Wuerttemberg, Bayern, Berlin, Brandenburg, Bremen, Hamburg, Hessen, Mecklenburg_Vorpommern,
        Niedersachsen, Nordrhein_Westfalen, Rheinland_Pfalz, Saarland, Sachsen, Sachsen_Anhalt, Schleswig_Holstein, Thueringen
    }
    public enum eEinheitTyp
    {
        // units by their numbers: 120 date, 137 time, 550-553 point, line, area, volume, 554-557 the same in 3-D
        E120 = 120,
        E137 = 137,
        E550 = 550,
        E551 = 551,
        E552 = 552,
        E553 = 553,
        E554 = 554,
        E555 = 555,
        E556 = 556,
        E557 = 557,
        // the same value under the names other call sites use
        ZEIT_JAHR_TAG = E120,
        KNOTEN = E550,
        LINIE = E551,
        FLAECHE = E552,
        VOLUMEN = E553,
        KNOTEN_3D = E554,
        LINIE_3D = E555,
        FLAECHE_3D = E556,
        VOLUMEN_3D = E557
    }
    public enum eEinstellung
    {
        ANZAHL_THREADS,
        Alert,
        AnlegenMitVorlage,
        Archive,
        Aufrufprotokoll,
        AusgabeDatei,
        Backend,
        Baudatum,
        Benutze_XML_Schema,
        Benutzerkonfiguration,
        CTE_Zeilenlänge,
        CteNurFuerOKSTRA_2,
        DB_MAX_THREADS,
        DB_TIMEOUTFAKTOR,
        DB_TIMEOUT_FACTOR,
        Datenbank_Faktor_Timeout,
        Datenbankname,
        Doku,
        Dokumentationspfad,
        EINstk_DB_NutzeInternenBezeichnerIstWahr,
        EINstk_DB_NutzeInternenTextPoolIstWahr,
        Entwickler_Modus,
        Erstelldatum,
        ExportCTEmit3DGraphPolygon,
        FBL_Pfad,
        Fremddaten_verpacken,
        Frontend,
        GDAL_DATA,
        GUI_FensterauswahlZeigeInfofensterFlag,
        Geometrie_Dimension_Export,
        Geometrieformat,
        Geometriefreigabe,
        Geometriemeldungen,
        Geometriemodell,
        Gitterdateien,
        Gitterdateienordner,
        IMPORT_MULTITHREADED,
        ImportiereExpress,
        Initialisiere_Koordinatenreferenzsystem,
        Interne_ID,
        KBS_Präfix,
        Kanal_Maximum,
        Kanal_Standard,
        Kanal_Timeout,
        Koordinatengenauigkeit,
        Korrigiere_Fachkennungen,
        Kurze_Version,
        LOG_Protokollieren,
        LOKALE_IDS,
        MELDUNGSFENSTER,
        Nebenläufigkeit_absichern,
        Nutze_Erweiterungen,
        Nutze_Iconv,
        OUTPUT_DEFAULTLOGFILEMASK,
        OWI_STARTEINSTELLUNGEN_NEBENGRAFIK,
        OWI_STARTEINSTELLUNGEN_STATUSZUWEISUNG,
        OWI_ZIEL_ST93x,
        OklabiCommonDatum,
        OklabiDatum,
        OklabiVersion,
        Ort_XML_Schema,
        PRUEFEN_CSV_AUSGEBEN,
        PfadProfile,
        PluginsAnzeigen,
        Profilpfad,
        Protokollpfad,
        PruefprofilDatei,
        Prüfe_Fachbedeutungslisten,
        Prüfe_Schlüsseltabellen,
        Referenzielle_Geometrie,
        Release_DLL_Version,
        Release_Datum,
        Release_Version,
        Ressourcenpfad,
        SICHBAR_INFOBOX,
        SRS_bMitEpsgSchluessel,
        Schlüsseltabelleneinbettung,
        Speicherverbrauch,
        StandardPfadGitterdateien,
        Symbolbehandlung_Menü,
        Symbole_verschmelzen,
        TEXTPOOL_RELATIONEN,
        THREADSICHER,
        Text_Pool,
        Textformat,
        Thread_Anzahl,
        Thread_Maximum,
        Tiefe_Aufrufprotokoll,
        Tiefe_Speicherberbrauch,
        Tolleranz_Schema,
        UML_Exportformat,
        URN_Präfix,
        Unterdrücke_doppelte_Stützenpunkte,
        Vergleichsgenauigkeit,
        VerknüpfungProfilEditor,
        Version_Schemadatenbank,
        WarnungFachobjektAnlegen,
        XML_Kodierung,
        Zeige_Aufrufstapel,
        Zeige_EPSG_Code,
        Zeige_Textbotschaft,
        koordTol,
        plugin_datei_zeigen,
        text_Build
    }
    public enum eFortTyp
    {
        ENDE,
        FORTSCHRITT,
        Malnix,
        Normal,
        Prozent,
        RELATIV,
        RESET,
        Schließen,
        Schritte,
        Stop,
        TEILSCHRITTE_ANFANG,
        TEILSCHRITTE_ENDE,
        Vollstaendig,
        WINKEN,
        anzeige,
        inkrement
    }
    public enum eGeoTyp
    {
        FLAECHE,
        KEINE,
        LINIE,
        MULTIPOLYGON,
        POLYGON,
        PUNKT,
        STRUKTUR,
        VOLUMEN
    }
    public enum eKodierung
    {
        LATIN1,
        LATIN9,
        UTF8
    }
    public enum eKoordRefSys
    {
        Unbekannt = 0,
        IstLokal = 1,
        WGS84_LATLON = 4326,
        WGS84 = WGS84_LATLON,
        WGS84_LATLONH = 4979,
        ETRS89_LATLON = 4258,
        ETRS89 = ETRS89_LATLON,
        ETRS89_LATLONH = 4937,
        ETRS89_UTM32 = 25832,
        UTM32N = ETRS89_UTM32,
        ETRS89_UTM_zone_32N = ETRS89_UTM32,
        ETRS89_UTM33 = 25833,
        UTM33N = ETRS89_UTM33,
        DHDN_GK2 = 31466,
        GKDHDN2 = DHDN_GK2,
        Gauss_Krueger_Zone_2 = DHDN_GK2,
        DHDN_GK3 = 31467,
        GKDHDN3 = DHDN_GK3,
        Gauss_Krueger_Zone_3 = DHDN_GK3,
        DHDN_GK4 = 31468,
        GKDHDN4 = DHDN_GK4,
        Gauss_Krueger_Zone_4 = DHDN_GK4,
        DHDN_GK5 = 31469,
        GKDHDN5 = DHDN_GK5,
        Gauss_Krueger_Zone_5 = DHDN_GK5,
        GK3 = 2397,
        PULK4283_3 = GK3,
        GK4 = 2398,
        PULK4283_4 = GK4,
        Pulkovo_1942_83__3_degree_Gauss_Kruger_zone_4 = GK4,
        GK5 = 2399,
        PULK4283_5 = GK5,
        GK2_6 = 3834,
        GK3_6 = 3835,
        RD_AMERSFOORT = 28992,
        im_Lagesystem = 2,
        DHHN92 = 5783,
        DHHN2016 = 7837
    }
    public enum eLinientyp
    {
        GERADENSTUECK
    }
    public enum eMeldTyp
    {
        Ausgabe_Normal,
        DBG,
        DEBUG,
        EREIGNIS,
        ERROR,
        FATAL,
        Fehler,
        FORTSCHRITT,
        FehlerDialog,
        FortschrittsMeldung,
        hinweis,
        INFO,
        Information,
        KEINE,
        Meldung,
        Protokoll,
        SEKUNDAER,
        Sonstiges,
        status,
        WARNUNG,
        ZeigeStatus
    }
    public enum eMetadaten
    {
        Anwendungsprogramm
    }
    public enum eModellierung
    {
        GEOMETRIE,
        GEOMETRIEMODELL,
        GML,
        ISO19109,
        Kein,
        Konzeptionell,
        MODELLABLEITUNG,
        OKSTRA2,
        OKSTRAPlus,
        Redundanzfrei_Geometrie_getrennt,
        XMETA,
        eingeschraenkt,
        fachlich,
        uml,
        wahlfreieAttribute
    }
    public enum eProtokollTyp
    {
        Erfolg,
        FEHLER_PROTOKOLLANT,
        FORTSCHRITT,
        FortschrittItem,
        Global,
        INFO,
        Keiner,
        LADE_FEHLER,
        LOG,
        MELDESPALTE,
        Nur_in_Ablaufprotokoll,
        Protokoll,
        Prozessdebugausgabe,
        SCHWERWIEGEND,
        STANDARD,
        StandardErrorAndLog,
        Status,
        TEXT,
        UNDEFINIERT,
        ZWISCHENSATZ,
        ausnahme,
        bgFormat,
        datei,
        nachricht,
        nein,
        nichts,
        nurFenster
    }
    public enum eSort
    {
        NachSA2012,
        Unsortiert,
        Zeitlich
    }
    public enum eTyp
    {
        AUFZAEHLUNG,
        Assoziation,
        BINAERDATEN,
        DATEI,
        DATUM,
        DATUM_ZEIT_INTERVALL,
        Enum,
        Ganzzahl,
        GEOMETRIE,
        GEOMETRIE_FLAECHE,
        GEOMETRIE_FLAECHE_3D,
        GEOMETRIE_LINIE,
        GEOMETRIE_LINIE_3D,
        GEOMETRIE_PUNKT,
        GEOMETRIE_PUNKT_3D,
        GEOMETRIE_VOLUMEN,
        GEOMETRIE_VOLUMEN_3D,
        Kommazahl,
        KOORDINATE,
        Kann,
        LZAHL,
        LangeGanzzahl,
        Langtext,
        MaskierterText,
        Muss,
        REFERENZ,
        STYP_Liste,
        Standard,
        TBINARY,
        TDOUBLE,
        Text,
        TINT,
        TREFERENCE,
        TSINGLE,
        TSTRING,
        UNDEFINIERT,
        Unbekannt,
        Unbelegt,
        Waehlfrei,
        Waehlpflicht,
        Wahlfrei,
        Wahlpflicht,
        Wahrheitswert,
        ZEICHENKETTE,
        Zahl,
        koord,
        logischerWert,
        oKann,
        oMuss,
        str,
        vorzeichen,
        xInstanz,
        xKann,
        xMuss,
        xText,
        xxText,
        // a number of double precision that the database plug-ins tell from FLIESSKOMMAZAHL
        REELLZAHL,
        // the same value under the names other call sites use
        OBJEKT = Assoziation,
        Instanz = Assoziation,
        DOUBLE = Zahl,
        LREAL = Zahl,
        Real = Kommazahl,
        Textliste = LangeGanzzahl,
        STRING = ZEICHENKETTE,
        INTEGER = Ganzzahl,
        INTEGER64 = Ganzzahl,
        GEO = GEOMETRIE,
        Bool = Wahrheitswert,
        Datetime = DATUM,
        DATUM_ZEIT = DATUM,
        // names of the same types in the settings and their editors (Einstellung, EinstellungenDialog,
        // Klappbox, EditierFeld)
        BOOLEAN = Wahrheitswert,
        Binäreingabe = Wahrheitswert,
        FLIESSKOMMAZAHL = Zahl,
        Texteingabe = Text,
        // names of the same types in the database plug-ins
        LOGISCH = Wahrheitswert,
        Reell = Zahl,
        ZEIT = DATUM,
        // names of the same types in the profile output's server configuration (ProfilAusgabe)
        Schluessel = Ganzzahl,
        xKey = LangeGanzzahl,
        xVergleichswert = Zahl,
        Zeiger = GEOMETRIE,
        Blob = BINAERDATEN
    }
}
namespace Oklabi_NET_Forms
{
    public enum eModelleigenschaft
    {
        Namensraum,
        Schema
    }
    public enum eTypkennzeichner
    {
        zeichen
    }
}
