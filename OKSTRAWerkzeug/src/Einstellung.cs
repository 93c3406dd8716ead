/*
 * Builds one settings entry for every value of eEinstellung, so a settings screen can show, edit,
 * reset and save all library settings from one shared list. Each entry's constructor first fixes
 * the input type, any fixed choices and the write protection, then reads the current value from
 * Umgebung, and only then assigns label, tooltip, visibility and the path flag. That value also
 * becomes the entry's previous value and its default. Setze writes the edited value back through
 * Umgebung's typed setter, rereads two integer settings to catch a value the library stored
 * differently, and shows any failure as a warning. Visibility depends on developer mode when the
 * entry is built; write protection is checked again on every read.
 */
using System;
using System.Collections.Generic;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
    /// <summary>
    /// One entry per library setting: it holds the current value being edited, the value read when
    /// the entry was built, and the display data that goes with it.
    /// </summary>
    public class Einstellung
    {
        /// <summary>
        /// Filled once by the static constructor with one entry per enum value, in Enum.GetValues
        /// order, and handed out unchanged by Setzungen.
        /// </summary>
        private static List<Einstellung> s_listProperties;
        private eEinstellung m_eEinstellung;
        private eTyp m_eTyp;
        /// <summary>
        /// Fixed choices for a setting; it stays null for settings without such a list, so callers
        /// of Werte must check for null.
        /// </summary>
        private string[] m_strWerte;
        private string m_strToolTip;
        private string m_strText;
        /// <summary>
        /// Base write protection set by the first switch; the Readonly property combines it with
        /// the developer mode as it stands at the moment of the query.
        /// </summary>
        private bool m_bReadonly;
        private bool m_bPath;
        /// <summary>
        /// Starts true in the constructor, so any setting the second switch does not touch is
        /// shown; the second switch either clears it or ties it to developer mode at construction
        /// time.
        /// </summary>
        private bool m_bShow;
        /// <summary>
        /// Set only by Setze, when the library reports a value different from the one just written;
        /// nothing in this class clears it again, so callers reset it through Update.
        /// </summary>
        private bool m_bUpdate;
        /// <summary>
        /// Boxed value of the type chosen by m_eTyp (int, double, bool or string), or null for an
        /// unhandled setting; Setze unboxes it with a direct cast, so it must keep exactly that
        /// type.
        /// </summary>
        private object m_Wert;
        /// <summary>
        /// Value read from the library when the entry was built; Zurück and IstVerändert compare
        /// against it, and nothing in this class changes it afterwards.
        /// </summary>
        private object m_Vorgabe;
        /// <summary>
        /// Starts as the value read at construction and changes only through the WertVorher setter.
        /// </summary>
        private object m_WertVorher;

        /// <summary>
        /// Order matters: m_eTyp must be set before Erfrage runs, because Erfrage picks the typed
        /// read from it. The default and previous values must be taken right after that read,
        /// before any edit.
        /// </summary>
        public Einstellung(eEinstellung eSetting)
        {
            m_eEinstellung = eSetting;
            m_eTyp = eTyp.Unbelegt;
            m_strToolTip = "";
            m_strText = "";
            m_bShow = true;

            // Decides the input type, the fixed choices and the base write protection. A setting
            // listed under several cases here still gets its own label in the second switch.
            switch (eSetting)
            {
                case eEinstellung.CTE_Zeilenlänge:
                case eEinstellung.Tiefe_Aufrufprotokoll:
                case eEinstellung.Tiefe_Speicherberbrauch:
                case eEinstellung.Datenbank_Faktor_Timeout:
                case eEinstellung.Thread_Anzahl:
                    m_eTyp = eTyp.Ganzzahl;
                    break;
                // The export dimension is an integer offered only as the choices "2" or "3". Setze
                // rereads it after writing, in case the library keeps a different value.
                case eEinstellung.Geometrie_Dimension_Export:
                    m_strWerte = new string[] { "2", "3" };
                    m_eTyp = eTyp.Ganzzahl;
                    break;
                // These channel and thread limits count as write-protected unless developer mode
                // is on at construction. Readonly checks the mode again whenever it is queried.
                case eEinstellung.Thread_Maximum:
                case eEinstellung.Kanal_Maximum:
                case eEinstellung.Kanal_Standard:
                case eEinstellung.Kanal_Timeout:
                    m_eTyp = eTyp.Ganzzahl;
                    m_bReadonly = !Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    break;
                case eEinstellung.Vergleichsgenauigkeit:
                case eEinstellung.Koordinatengenauigkeit:
                    m_eTyp = eTyp.FLIESSKOMMAZAHL;
                    break;
                case eEinstellung.Schlüsseltabelleneinbettung:
                case eEinstellung.Symbole_verschmelzen:
                case eEinstellung.Korrigiere_Fachkennungen:
                case eEinstellung.Prüfe_Fachbedeutungslisten:
                case eEinstellung.Prüfe_Schlüsseltabellen:
                case eEinstellung.Aufrufprotokoll:
                case eEinstellung.Speicherverbrauch:
                case eEinstellung.Fremddaten_verpacken:
                case eEinstellung.Tolleranz_Schema:
                case eEinstellung.Nutze_Iconv:
                case eEinstellung.Unterdrücke_doppelte_Stützenpunkte:
                case eEinstellung.Initialisiere_Koordinatenreferenzsystem:
                case eEinstellung.Kurze_Version:
                case eEinstellung.Interne_ID:
                case eEinstellung.Text_Pool:
                case eEinstellung.Zeige_Textbotschaft:
                case eEinstellung.Zeige_EPSG_Code:
                    m_eTyp = eTyp.Binäreingabe;
                    break;
                case eEinstellung.URN_Präfix:
                case eEinstellung.Ressourcenpfad:
                    m_eTyp = eTyp.Texteingabe;
                    break;
                // Offers fixed choices but is always marked read-only, so Readonly lets it be
                // edited only while developer mode is on.
                case eEinstellung.KBS_Präfix:
                    m_strWerte = new string[] { "urn:adv:crs:", "EPSG:" };
                    m_eTyp = eTyp.Texteingabe;
                    m_bReadonly = true;
                    break;
                case eEinstellung.Geometrieformat:
                    m_strWerte = new string[] { "OKSTRA", "Kompakt" };
                    m_eTyp = eTyp.Texteingabe;
                    break;
                case eEinstellung.Symbolbehandlung_Menü:
                    m_strWerte = new string[] { "einfach", "einfach:ohneSymbolbedeutung", "einfach:ohneSymbolbedeutung:ohneTextbedeutung", "komplett" };
                    m_eTyp = eTyp.Texteingabe;
                    break;
                case eEinstellung.XML_Kodierung:
                    m_strWerte = new string[] { "UTF-8", "Windows-1252" };
                    m_eTyp = eTyp.Texteingabe;
                    break;
                // Text settings such as paths, versions and dates are always marked read-only, so
                // they can be edited only in developer mode.
                case eEinstellung.Ort_XML_Schema:
                case eEinstellung.FBL_Pfad:
                case eEinstellung.Release_Datum:
                case eEinstellung.Release_Version:
                case eEinstellung.Version_Schemadatenbank:
                case eEinstellung.Datenbankname:
                case eEinstellung.Profilpfad:
                case eEinstellung.Textformat:
                case eEinstellung.Protokollpfad:
                case eEinstellung.GDAL_DATA:
                case eEinstellung.Erstelldatum:
                case eEinstellung.Benutzerkonfiguration:
                case eEinstellung.Dokumentationspfad:
                case eEinstellung.Gitterdateienordner:
                case eEinstellung.Gitterdateien:
                case eEinstellung.Release_DLL_Version:
                    m_eTyp = eTyp.Texteingabe;
                    m_bReadonly = true;
                    break;
                // Switches the library itself reports but that stay write-protected outside
                // developer mode.
                case eEinstellung.Benutze_XML_Schema:
                case eEinstellung.Nebenläufigkeit_absichern:
                case eEinstellung.Nutze_Erweiterungen:
                case eEinstellung.Zeige_Aufrufstapel:
                case eEinstellung.Geometriemodell:
                case eEinstellung.Geometriemeldungen:
                case eEinstellung.Geometriefreigabe:
                case eEinstellung.Referenzielle_Geometrie:
                case eEinstellung.UML_Exportformat:
                case eEinstellung.Backend:
                case eEinstellung.Frontend:
                    m_eTyp = eTyp.Binäreingabe;
                    m_bReadonly = true;
                    break;
                // The developer-mode switch protects itself: it can be changed only if developer
                // mode was already on when the entry was built. The second switch also hides it.
                case eEinstellung.Entwickler_Modus:
                    m_bReadonly = !Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_eTyp = eTyp.Binäreingabe;
                    break;
                // An enum value not handled here is reported through Umgebung.Melde and keeps the
                // type Unbelegt, so Erfrage stores null and Wert shows "<unbelegt>".
                default:
                    Umgebung.Melde(-1, "Die Einstellung " + Umgebung.GibTextZuWert(eAufzaehlungen.Einstellung, (int)eSetting) + " wird nicht korrekt behandelt.", eMeldTyp.Fehler, eProtokollTyp.nein);
                    m_eTyp = eTyp.Unbelegt;
                    break;
            }

            // This read sets the starting point for Zurück, IstVerändert and Vorher. A setting
            // whose type is still Unbelegt therefore has null for all three values.
            Erfrage();
            m_WertVorher = m_Wert;
            m_Vorgabe = m_Wert;
            // Assigns label, tooltip, visibility and the path flag. A value missing here is
            // reported separately from the first switch, so a value missing from both is reported
            // twice.
            switch (eSetting)
            {
                case eEinstellung.CTE_Zeilenlänge:
                    m_strToolTip = "Ungefähre Zeilenlänge bei Ausgabe im CTE-Format";
                    m_strText = "CTE-Zeilenlänge";
                    break;
                case eEinstellung.Tiefe_Aufrufprotokoll:
                    m_bShow = false;
                    m_strToolTip = "Anzahl Ebenen bei Aufrufprotokollierung";
                    m_strText = "Tiefe Aufrufprotokoll";
                    break;
                case eEinstellung.Tiefe_Speicherberbrauch:
                    m_bShow = false;
                    m_strToolTip = "Anzahl Ebenen bei Speicherverbrauchstatistik";
                    m_strText = "Tiefe Speicherberbrauch";
                    break;
                case eEinstellung.Vergleichsgenauigkeit:
                    m_strToolTip = "Vergleichgenauigkeit für Vergleich von Fließkommazahlen";
                    m_strText = "Vergleichsgenauigkeit";
                    break;
                case eEinstellung.Koordinatengenauigkeit:
                    m_strToolTip = "Genauigkeit für die Ausgabe von Koordinaten";
                    m_strText = "Koordinatengenauigkeit";
                    break;
                case eEinstellung.Benutze_XML_Schema:
                    // Entries that follow this pattern are visible only if developer mode was on
                    // when the list was built. Turning the mode on later does not reveal them,
                    // because m_bShow is never recomputed.
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Kontrolliert die Validierung des XML-Schemas beim Lesen von Daten";
                    m_strText = "XML-Validierung";
                    break;
                case eEinstellung.Schlüsseltabelleneinbettung:
                    m_strToolTip = "Gibt an, ob Schlüsseltabellen bei XML-Ausgabe eingebettet werden";
                    m_strText = "Schlüsseltabelleneinbettung";
                    break;
                case eEinstellung.Symbole_verschmelzen:
                    m_strToolTip = "Gibt an, ob nach dem Laden symbolische Objekte verschmolzen werden";
                    m_strText = "Symbole verschmelzen";
                    break;
                case eEinstellung.Korrigiere_Fachkennungen:
                    m_strToolTip = "Gibt an, ob fachliche Kennungen nach dem Laden korrigiert werden";
                    m_strText = "Fachkennungen korrigieren";
                    break;
                case eEinstellung.Prüfe_Fachbedeutungslisten:
                    m_strToolTip = "Gibt an, ob die Fachbedeutungslisten beim Start geprüft werden";
                    m_strText = "Fachbedeutungslisten prüfen";
                    break;
                case eEinstellung.Prüfe_Schlüsseltabellen:
                    m_strToolTip = "Gibt an, ob die Werte von Schlüsseltabellen gegen das Datenschema geprüft werden";
                    m_strText = "Schlüsseltabellen prüfen";
                    break;
                case eEinstellung.Nebenläufigkeit_absichern:
                    m_strToolTip = "Gibt an, ob Schnittstellenaufrufe gegeneinander abgesichert werden";
                    m_strText = "Nebenläufigkeit absichern";
                    break;
                case eEinstellung.Nutze_Erweiterungen:
                    m_bShow = false;
                    m_strToolTip = "Gibt an, ob Erweiterungen des Datenschemas berücksichtigt werden";
                    m_strText = "Erweiterungen benutzen";
                    break;
                case eEinstellung.Zeige_Aufrufstapel:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Anzeige Aufrufstapel bei Fehlern";
                    m_strText = "Aufrufstapel zeigen";
                    break;
                case eEinstellung.Aufrufprotokoll:
                    m_bShow = false;
                    m_strToolTip = "Kontrolliert das Aufrufprotokoll";
                    m_strText = "Aufrufprotokoll";
                    break;
                case eEinstellung.Speicherverbrauch:
                    m_bShow = false;
                    m_strToolTip = "Kontrolliert die Speicherverbrauchstatistik";
                    m_strText = "Speicherverbrauch";
                    break;
                case eEinstellung.Ort_XML_Schema:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    // Marks the value as a file-system path through IstPfad; the flag is
                    // independent of the input type, which stays Texteingabe.
                    m_bPath = true;
                    m_strToolTip = "Pfad zum lokalen XML-Datenschema";
                    m_strText = "Ort XML-Schema";
                    break;
                case eEinstellung.URN_Präfix:
                    m_strToolTip = "Präfix für externe XML-Referenzen";
                    m_strText = "Präfix XML-Referenzen";
                    break;
                case eEinstellung.KBS_Präfix:
                    m_strToolTip = "Präfix für den Namen des Koordinatenreferenzsystems";
                    m_strText = "Koordinatensystem-Präfix";
                    break;
                case eEinstellung.Profilpfad:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zu den Profilen";
                    m_strText = "Profilpfad";
                    break;
                case eEinstellung.GDAL_DATA:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zu den GDAL-Ressourcen";
                    m_strText = "GDAL_DATA";
                    break;
                case eEinstellung.FBL_Pfad:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zu den Faqchbedeutungslisten";
                    m_strText = "Ort Fachbedeutungslisten";
                    break;
                case eEinstellung.Ressourcenpfad:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zum OKLABI-Ressourcenverzeichnis";
                    m_strText = "Ressourcenpfad";
                    break;
                case eEinstellung.Geometrieformat:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Benutztes Geometrieformat";
                    m_strText = "Geometrieformat";
                    break;
                case eEinstellung.Symbolbehandlung_Menü:
                    m_strToolTip = "Behandlung von Fachbedeutungsfehlern bei Prüfung";
                    m_strText = "Prüfmodus Fachbedeutungen";
                    break;
                case eEinstellung.Erstelldatum:
                    m_bShow = false;
                    m_strToolTip = "Herstellungs-Datum der OKLABI";
                    m_strText = "Herstellung-Datum";
                    break;
                case eEinstellung.Release_Datum:
                    m_bShow = false;
                    m_strToolTip = "Release-Datum der OKLABI";
                    m_strText = "Release-Datum";
                    break;
                case eEinstellung.Release_Version:
                    m_bShow = false;
                    m_strToolTip = "Release-Version der OKLABI";
                    m_strText = "Release-Version";
                    break;
                case eEinstellung.Release_DLL_Version:
                    m_bShow = false;
                    m_strToolTip = "Bibliotheks-Version der OKLABI";
                    m_strText = "Bibliotheks-Version";
                    break;
                case eEinstellung.Version_Schemadatenbank:
                    m_bShow = false;
                    m_strToolTip = "Version der Schemadatenbank";
                    m_strText = "Schemadatenbank-Version";
                    break;
                case eEinstellung.Datenbankname:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Name der Schemadatenbank";
                    m_strText = "Schemadatenbankname";
                    break;
                case eEinstellung.Textformat:
                    m_bShow = false;
                    m_strToolTip = "Textformat";
                    m_strText = "Textformat";
                    break;
                case eEinstellung.Geometriemodell:
                    m_bShow = false;
                    m_strToolTip = "Nutzung des Geometriemodells aus dem EXPRESS-Format";
                    m_strText = "Geometrie-Kompatibilitätsmodus";
                    break;
                case eEinstellung.Entwickler_Modus:
                    m_bShow = false;
                    m_strToolTip = "Entwickler-Modus";
                    m_strText = "Entwickler-Modus";
                    break;
                case eEinstellung.Protokollpfad:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zu den Protokollen";
                    m_strText = "Protokollpfad";
                    break;
                case eEinstellung.Geometriemeldungen:
                    m_strToolTip = "Meldungen zur Geometrieproblemen ausgeben";
                    m_strText = "Geometrie-Meldungen";
                    break;
                case eEinstellung.Geometriefreigabe:
                    m_strToolTip = "Implizite Geometrie freigeben";
                    m_strText = "Geometriefreigabe";
                    break;
                case eEinstellung.Referenzielle_Geometrie:
                    m_strToolTip = "Referenzielle Geometrie berücksichtigen";
                    m_strText = "Referenzielle Geometrie";
                    break;
                case eEinstellung.Benutzerkonfiguration:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zur Benutzerkonfiguration";
                    m_strText = "Benutzerkonfiguration";
                    break;
                case eEinstellung.Dokumentationspfad:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zur Dokumentation";
                    m_strText = "Dokumentation";
                    break;
                case eEinstellung.Fremddaten_verpacken:
                    m_strToolTip = "Fremddaten beim Export mit verpacken";
                    m_strText = "Fremddaten verpacken";
                    break;
                case eEinstellung.Tolleranz_Schema:
                    m_strToolTip = "Gibt an, ob bei XML-Schemafehlern trotzdem weiter gelesen wird";
                    m_strText = "XML-Schemafehler tolerieren";
                    break;
                case eEinstellung.XML_Kodierung:
                    m_strToolTip = "Legt die Kodierung für den XML-Export fest";
                    m_strText = "Kodierung XML-Export";
                    break;
                case eEinstellung.UML_Exportformat:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Legt Exportformat fest";
                    m_strText = "UML-Exportformat";
                    break;
                case eEinstellung.Datenbank_Faktor_Timeout:
                    m_strToolTip = "Legt Faktor für Datenbank-Timeout fest";
                    m_strText = "Faktor für Datenbank-Timeout";
                    break;
                case eEinstellung.Nutze_Iconv:
                    m_strToolTip = "Gibt an, ob der Iconv-Transkodierer benutzt werden soll";
                    m_strText = "Benutzung Iconv-Transkodierer";
                    break;
                case eEinstellung.Unterdrücke_doppelte_Stützenpunkte:
                    m_strToolTip = "Gibt an, ob doppelte Punkte in Linien unterdrückt werden sollen";
                    m_strText = "Unterdrücke doppelte Punkte in Linien";
                    break;
                case eEinstellung.Initialisiere_Koordinatenreferenzsystem:
                    m_strToolTip = "Gibt an, ob unbelegte Koordinatenreferenzsysteme belegt werden sollen";
                    m_strText = "Initialiere Koordinatenreferenzsystem";
                    break;
                case eEinstellung.Gitterdateienordner:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_bPath = true;
                    m_strToolTip = "Pfad zu den Gitterdateien";
                    m_strText = "Ordner für Gitterdateien";
                    break;
                case eEinstellung.Gitterdateien:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Defintion für Gitterdateien";
                    m_strText = "Gitterdateien";
                    break;
                case eEinstellung.Thread_Anzahl:
                    m_strToolTip = "Legt Anzahl der Threads fest (-1:deaktiviert 0:CPU-abhängig sonst:N)";
                    // The label holds the thread maximum as it was read at construction, for
                    // example "Anzahl der Threads, maximal 8" when Thread_Maximum returned 8. It
                    // is not refreshed if the maximum changes later.
                    m_strText = "Anzahl der Threads, maximal " + Umgebung.GibEinstellung<int>(eEinstellung.Thread_Maximum).ToString();
                    break;
                case eEinstellung.Thread_Maximum:
                    m_strToolTip = "Gibt die maximale Anzahl von Threads an";
                    m_strText = "Maximale Thread-Anzahl";
                    break;
                case eEinstellung.Kurze_Version:
                    m_strToolTip = "Gibt an, ob in den XML-Metadaten eine kurze oder ausführliche Angabe im Feld \"preprocessor_version\" erscheinen soll";
                    m_strText = "Verkürzte Version im Feld \"preprocessor_version\"";
                    break;
                case eEinstellung.Kanal_Maximum:
                    m_strToolTip = "Gibt die maximale Anzahl von Kanälen an";
                    m_strText = "Maximale Kanal-Anzahl";
                    break;
                case eEinstellung.Kanal_Standard:
                    m_strToolTip = "Gibt die Nummer des Standardkanals an";
                    m_strText = "Standardkanal";
                    break;
                case eEinstellung.Kanal_Timeout:
                    m_strToolTip = "Gibt den Standard-Timeout für Kanäle an";
                    m_strText = "Vorgabe Kanal-Timeout";
                    break;
                case eEinstellung.Backend:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Legt Anwendung als Backend fest";
                    m_strText = "Backend";
                    break;
                case eEinstellung.Frontend:
                    m_bShow = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                    m_strToolTip = "Legt Anwendung als Frontend fest";
                    m_strText = "Frontend";
                    break;
                case eEinstellung.Geometrie_Dimension_Export:
                    m_strToolTip = "Gibt die Dimension der Geometrie beim Export an";
                    m_strText = "Geometrie-Dimension für Export";
                    break;
                case eEinstellung.Interne_ID:
                    m_strToolTip = "Legt die Verwendung der internen ID bei SQL-Übertragung fest";
                    m_strText = "Interne ID benutzen";
                    break;
                case eEinstellung.Text_Pool:
                    m_strToolTip = "Gibt an ob ein Text-Pool in der Datenbank benutzt werden soll";
                    m_strText = "Text-Pool benutzen";
                    break;
                case eEinstellung.Zeige_Textbotschaft:
                    m_strToolTip = "Steuert die Anzeige der Infobox im OKSTRA-Werkzeug";
                    m_strText = "Infobox anzeigen";
                    break;
                case eEinstellung.Zeige_EPSG_Code:
                    m_strToolTip = "Steuert die Anzeige des EPSG-Codes in Menüs im OKSTRA-Werkzeug";
                    m_strText = "EPSG-Code anzeigen";
                    break;
                // Gives placeholder texts and reports the unhandled setting, but leaves m_bShow
                // true, so the entry is still shown.
                default:
                    m_strToolTip = "?";
                    m_strText = "<unbekannt>";
                    Umgebung.Melde(-1, "Die Einstellung " + Umgebung.GibTextZuWert(eAufzaehlungen.Einstellung, (int)eSetting) + " wird nicht korrekt behandelt.", eMeldTyp.Fehler, eProtokollTyp.nein);
                    break;
            }
        }

        /// <summary>
        /// Writes the current value to the library, using the typed setter that matches m_eTyp.
        /// Every exception in this method ends up as a warning to the user instead of being passed
        /// on.
        /// </summary>
        public void Setze()
        {
            try
            {
                // Developer mode is read again at write time, so a write-protected setting can
                // still be written if the mode was switched on after the entry was built.
                bool bLibDev = Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
                // Skips the write when the setting is protected and developer mode is off, or when
                // there is no value. An entry of type Unbelegt falls through the switch without
                // writing anything.
                if (!(m_bReadonly & !bLibDev) && m_Wert != null)
                {
                    switch (m_eTyp)
                    {
                        // The cast unboxes the value and needs a boxed int. If a caller stored a
                        // long or a string through Setting, an InvalidCastException is thrown and
                        // shown as a warning.
                        case eTyp.Ganzzahl:
                            Umgebung.SetzeEinstellung<int>(m_eEinstellung, (int)m_Wert);
                            // Rereads the thread count straight after writing it. If the library
                            // now reports something else, for example 8 after 64 was written,
                            // m_Wert becomes 8 and Update turns true so the caller can show the
                            // stored value.
                            if (m_eEinstellung.Equals(eEinstellung.Thread_Anzahl))
                            {
                                int aktValue = Umgebung.GibEinstellung<int>(eEinstellung.Thread_Anzahl);
                                if (!((int)m_Wert).Equals(aktValue))
                                {
                                    m_Wert = aktValue;
                                    m_bUpdate = true;
                                }
                            }
                            // Same readback as for the thread count: a written dimension that the
                            // library does not keep is replaced by the stored value, and Update is
                            // raised.
                            if (m_eEinstellung.Equals(eEinstellung.Geometrie_Dimension_Export))
                            {
                                int aktValue = Umgebung.GibEinstellung<int>(eEinstellung.Geometrie_Dimension_Export);
                                if (!((int)m_Wert).Equals(aktValue))
                                {
                                    m_Wert = aktValue;
                                    m_bUpdate = true;
                                }
                            }
                            break;
                        // Booleans and doubles are unboxed as well, so Setting must hold exactly a
                        // bool or a double for these types.
                        case eTyp.Binäreingabe:
                            Umgebung.SetzeEinstellung<bool>(m_eEinstellung, (bool)m_Wert);
                            break;
                        case eTyp.FLIESSKOMMAZAHL:
                            Umgebung.SetzeEinstellung<double>(m_eEinstellung, (double)m_Wert);
                            break;
                        case eTyp.Texteingabe:
                            Umgebung.SetzeEinstellung<string>(m_eEinstellung, (string)m_Wert);
                            break;
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Library exceptions of type Ausnahme supply their own message text; for any other
                // exception the plain Message is used. The warning names the setting through its
                // enum text.
                string theMeldungstext = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message; 
                Fehlermeldung.Warnung("Fehler beim Setzen der Einstellung " + Umgebung.GibTextZuWert(eAufzaehlungen.Einstellung, (int)m_eEinstellung) + ", Meldung: " + theMeldungstext);
            }
        }

        /// <summary>
        /// Replaces the current value with the library's value, discarding any unsaved edit. It
        /// returns the display form from Wert, not the raw object.
        /// </summary>
        public string Erfrage()
        {
            switch (m_eTyp)
            {
                case eTyp.Ganzzahl:
                    m_Wert = Umgebung.GibEinstellung<int>(m_eEinstellung);
                    break;
                case eTyp.FLIESSKOMMAZAHL:
                    m_Wert = Umgebung.GibEinstellung<double>(m_eEinstellung);
                    break;
                case eTyp.Binäreingabe:
                    m_Wert = Umgebung.GibEinstellung<bool>(m_eEinstellung);
                    break;
                case eTyp.Texteingabe:
                    m_Wert = Umgebung.GibEinstellung<string>(m_eEinstellung);
                    break;
                // Only an unhandled setting of type Unbelegt gets here; storing null keeps Setze
                // from writing and makes Wert show "<unbelegt>".
                default:
                    m_Wert = null;
                    break;
            }
            return Wert;
        }

        /// <summary>
        /// Restores the value read at construction; nothing is written to the library until Setze
        /// is called.
        /// </summary>
        public void Zurück()
        {
            m_Wert = m_Vorgabe;
        }

        public bool IstVerändert
        {
            get
            {
                // Object.Equals gives true when both values are null or when the boxed values are
                // equal and of the same type. A boxed int 3 against a long 3 gives false. The
                // result is true when the value differs from the one read at construction.
                return !Object.Equals(m_Wert, m_Vorgabe);
            }
        }

        /// <summary>Zugriff auf den Einstellungswert</summary>
        public object Setting
        {
            // Gives access to the raw boxed value without any type check; Setze later relies on
            // its type matching m_eTyp.
            get { return m_Wert; }
            set { m_Wert = value; }
        }

        /// <summary>Abfrage auf den Wert</summary>
        public string Wert
        {
            get
            {
                // The text forms Wert, Vorher and Vorgabe all follow the same rules: null shows as
                // "<unbelegt>", a switch shows as "Ja" or "Nein", and every other value shows as
                // its ToString.
                if (m_Wert == null) 
                    return "<unbelegt>";

                // The cast needs a boxed bool. If a different type was stored through Setting for
                // a switch, reading this property throws.
                if (m_eTyp == eTyp.Binäreingabe)
                {
                    if (!(bool)m_Wert)
                        return "Nein";
                    return "Ja";
                }
                // Numbers are formatted with ToString in the current culture, so a double such as
                // 0.001 may show with a decimal comma.
                return m_Wert.ToString();
            }
        }

        /// <summary>Gibt den Text wider.</summary>
        public string Text
        {
            get { return m_strText; }
        }

        /// <summary>Gibt den Tooltip wider.</summary>
        public string ToolTip
        {
            get { return m_strToolTip; }
        }

        /// <summary>Zuweisung des zwischengespeicherten Werts</summary>
        public object WertVorher
        {
            // Callers can overwrite the cached earlier value at any time; this class sets it only
            // once, in the constructor.
            get { return m_WertVorher; }
            set { m_WertVorher = value; }
        }

        /// <summary>Abfrage auf den zwischengespeicherten Wert</summary>
        public string Vorher
        {
            // Formats the cached earlier value by the same rules as Wert, so screens can show old
            // and new values side by side.
            get
            {
                if (m_WertVorher == null)
                    return "<unbelegt>";

                if (m_eTyp == eTyp.Binäreingabe)
                {
                    if (!(bool)m_WertVorher)
                        return "Nein";
                    return "Ja";
                }
                return m_WertVorher.ToString();
            }
        }

        /// <summary>Abfrage auf den Default-Wert</summary>
        public object Default
        {
            // Raw value read at construction; Vorgabe gives the same value as display text.
            get { return m_Vorgabe; }
        }

        /// <summary>Abfrage auf den Default-Wert</summary>
        public string Vorgabe
        {
            get
            {
                if (m_Vorgabe == null)
                    return "<unbelegt>";

                if (m_eTyp == eTyp.Binäreingabe)
                {
                    if (!(bool)m_Vorgabe)
                        return "Nein";
                    return "Ja";
                }
                return m_Vorgabe.ToString();
            }
        }

        /// <summary>Änderungsschutzabfrage</summary>
        public bool Readonly
        {
            // Protection is the base flag combined with developer mode as it stands now. An entry
            // built while the mode was off becomes editable as soon as the mode is switched on.
            get 
            {
                if (!m_bReadonly)
                    return false;
                return !Umgebung.GibEinstellung<bool>(eEinstellung.Entwickler_Modus);
            }
        }

        /// <summary>Sichtbarkeitsabfrage</summary>
        public bool Sichtbar
        {
            // Fixed at construction, unlike Readonly, which is evaluated on every query.
            get { return m_bShow; }
        }

        /// <summary>Zugriff auf den Änderungsindikator.</summary>
        public bool Update
        {
            // Lets the caller clear the flag once it has shown the value the library adjusted.
            get { return m_bUpdate; }
            set { m_bUpdate = value; }
        }

        /// <summary>Abfrage auf das Pfadkennzeichenobjekt</summary>
        public bool IstPfad
        {
            get { return m_bPath; }
        }

        /// <summary>Abfrage auf die Einstellung</summary>
        public eEinstellung Setzung
        {
            get { return m_eEinstellung; }
        }

        /// <summary>Abfrage auf den Eingabetyp</summary>
        public eTyp Typ
        {
            get { return m_eTyp; }
        }

        /// <summary>Listenzugriff</summary>
        public string[] Werte
        {
            // Returns the array itself rather than a copy, or null for settings without fixed
            // choices.
            get { return m_strWerte; }
        }

        /// <summary>Zugriff auf die Liste der Einstellungen</summary>
        public static List<Einstellung> Setzungen
        {
            // Returns the shared list itself, so changes a caller makes to it are seen by every
            // other user.
            get { return s_listProperties; }
        }

        /// <summary>
        /// Runs once, before the class is first used, and reads every setting from Umgebung, so the
        /// library must be ready by then. If any entry's constructor throws, the type initializer
        /// fails and the class cannot be used.
        /// </summary>
        static Einstellung()
        {
            s_listProperties = new List<Einstellung>();
            // Enum.GetValues returns every declared value of eEinstellung. A value added to the
            // enum therefore appears in the list automatically, but gets only the error report and
            // the placeholder texts until both switches handle it.
            Array einstellungen = Enum.GetValues(typeof(eEinstellung));
            for (int i = 0; i < einstellungen.Length; ++i)
                s_listProperties.Add(new Einstellung((eEinstellung)einstellungen.GetValue(i)));
        }
    }
}
