/*
 * Assigns or removes the OKSTRA_ID property on every object of one loaded dataset and reports how
 * many objects changed in one message box. The first host parameter picks the operation. FuehreAus
 * does all the work, and the properties tell the host how to list and call the add-in. The
 * subgroup names match the mode values FuehreAus recognises. Only datasets whose data model is
 * named OKSTRA are processed, and every path returns an empty list, so results reach the user only
 * through message boxes.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using OKSTRAWerkzeug;
using Oklabi_NET;

namespace OKSTRAPlugin
{
    /// <summary>
    /// Plugin zum Setzen der OKSTRA_IDs.
    /// </summary>
    public class OKSTRA_ID : IPlugin
    {
        /// <summary>
        /// Makes the add-in visible and not marked for display. The setters only copy into the
        /// backing fields declared below, whose initial values are already the same.
        /// </summary>
        public OKSTRA_ID()
        {
            Sichtbarkeit = true;
            Anzeige = false; // Nachfolgende DLL-Verarbeitung
        }

        /// <summary>
        /// Ausführungsmethode.
        /// </summary>
        /// <param name="bestand">Zu verarbeitender Datenbestand</param>
        /// <param name="parms">Parameter aus Navigator.ini.</param>
        /// <param name="progress">Fortschrittsanzeige.</param>
        /// <param name="cancel">Abbruchsignal</param>
        /// <returns>Ergebnisse</returns>
        public ArrayList FuehreAus(Datenbestand bestand, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
        {
            // Returned unchanged on every path. A null dataset also ends with this list and shows
            // no message at all.
            ArrayList erg = new ArrayList();
            if (bestand != null)
            {
                // Parameter
                string modus = parms != null && parms.Length > 0 ? parms[0] : "" ;
                // A missing, null or empty mode makes both flags true. Because setting is tested
                // first in the loop below, that default behaves as setting. The mode is lowercased
                // before comparing, so "Setzen" and "SETZEN" match as well.
                bool setzen = (modus == null || modus.Length == 0 || modus.ToLower().Equals("setzen")),
                     löschen = (modus == null || modus.Length == 0 || modus.ToLower().Equals("löschen"));

                string fachobjektart = parameter != null && parameter.Length > 0 ? (string)parameter[0] : "" ;

                // Any other mode, for example "prüfen", stops here before the dataset is read or
                // changed.
                if (!setzen && !löschen)
                {
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Nur die Operationen Setzen und Löschen werden unterstützt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
                    return erg;
                }

                // Vollprüfung
                try
                {
                    Oklabi_NET.Version vers = bestand.GibVersion();
                    string fdm_name = vers.GibFachdatenmodell().GibName();

                    // The comparison is exact and case-sensitive. Any other model name is refused
                    // with an error box.
                    if (fdm_name == "OKSTRA")
                    {

                        try
                        {
                            Enumerator enu = bestand.GibEnumerator();
                            // anzahl counts every enumerated object, while verarbeitet counts only
                            // objects actually changed. Both end up in the final message.
                            int fehler = 0, anzahl = 0, verarbeitet = 0;
                            string fotypname = "";
                            bool hatID = false;
                            while (enu.MoveNext())
                            {
                                ++anzahl;
                                Fachobjekt fo = (Fachobjekt)enu.Current;
                                string fo_name = fo.GibObjektartname();

                                // The property lookup is cached per object type name and redone
                                // only when the type differs from the previous object's, so a run
                                // of same-typed objects costs one scan. hatID is reset before each
                                // new scan, so a type without the property never inherits the
                                // previous type's answer.
                                if (fo_name != fotypname)
                                {
                                    fotypname = fo_name;
                                    ArrayList eigs = fo.GibObjektart().GibEigenschaften(true);
                                    hatID = false;
                                    foreach (Eigenschaft e in eigs)
                                    {
                                        if (e.GibName().Equals("OKSTRA_ID"))
                                        {
                                            hatID = true;
                                            break;
                                        }
                                    }
                                }
                                if (hatID)
                                {
                                    // Objects whose type lacks the property are still counted in
                                    // anzahl but are never read or changed.
                                    AnyType val = fo.Gib("OKSTRA_ID");
                                    if (setzen)
                                    {
                                        // Setze ID
                                        if (val.IstUnbelegt())
                                        {
                                            // Objects that already have an ID keep it, and only
                                            // unset ones get a new one. Running the setting a
                                            // second time therefore changes nothing and reports
                                            // zero.
                                            fo.SetzeOKSTRAID();
                                            ++verarbeitet;
                                        }
                                    }
                                    else if (löschen)
                                    {
                                        // Lösche ID
                                        if (!val.IstUnbelegt())
                                        {
                                            // Only IDs that are actually set are removed, so
                                            // verarbeitet counts real removals, not objects that
                                            // already had none.
                                            fo.Loesche("OKSTRA_ID");
                                            ++verarbeitet;
                                        }
                                    }
                                    else
                                        ++fehler;
                                }
                            }
                            // Example: 1000 objects, of which 40 have a type with the property but
                            // no ID, give "OKSTRA_ID für 40 Fachobjekte (von 1000) gesetzt".
                            DialogResult res = OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(
                                        "OKSTRA_ID für " + verarbeitet.ToString() + " Fachobjekte (von " + anzahl.ToString() +
                                        ") " + (setzen ? "gesetzt" : löschen ? "gelöscht" : "bearbeitet"), "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
                        }
                        catch (Exception ex)
                        {
                            // Objects changed before the failure keep their change. This handler
                            // shows only the exception message, not how many objects were already
                            // processed.
                            OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Bearbeitung der OKSTRA_ID. Meldung lautet:\n" + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                        }
                    }
                    else
                    {
                        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Plugin kann nur mit OKSTRA-Daten benutzt werden", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                    }
                }
                catch (Exception ex)
                {
                    // Library exceptions of type Ausnahme carry their own message text, which is
                    // shown instead of Message. This handler covers reading the version and the
                    // model name.
                    string msgtxt = (OKSTRAWerkzeug.NavigatorObjekt.PrüfeTyp(ex, typeof(Oklabi_NET.Ausnahme))) ? (ex as Oklabi_NET.Ausnahme).GibMeldungstext() : ex.Message;
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Bestimmung der Bestandsversion, Meldung lautet:\n" + msgtxt, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                }
            }
            return erg;
        }
        /// <summary>
        /// Nummer der Kategorie, wichtig für Untermenü.
        /// </summary>
        public String Kategorie
        {
            get { return "Plugins";  }
        }

        /// <summary>
        /// [PluginDescription]
        /// </summary>
        public String Beschreibung
        {
            get { return "OKSTRA_ID"; }
        }

        /// <summary>
        /// [PluginGroup]
        /// </summary>
        public string Gruppe
        {
            get { return "Korrekturen"; }
        }

        /// <summary>
        /// [PluginSubGroups]
        /// </summary>
        public string[] Untergruppen
        {
            // These match, character for character, the lowercase mode values that FuehreAus
            // accepts.
            get { return (new string[] { "setzen", "löschen" }); }
        }

        /// <summary>
        /// [PluginMultiMode]
        /// </summary>
        public bool Multibestand
        {
            get { return false; }
        }

        private bool anzeige = false;
        /// <summary>
        /// [PluginDisplay]
        /// </summary>
        public bool Anzeige
        {
            get { return anzeige; }
            set { anzeige = value; }
        }

        private bool sichtbarkeit = true;
        /// <summary>
        /// [PluginVisible]
        /// </summary>
        public bool Sichtbarkeit
        {
            get { return sichtbarkeit; }
            set { sichtbarkeit = value; }
        }

        private object[] parameter;
        /// <summary>
        /// [PluginPlugins]
        /// </summary>
        public object[] Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        private object[] ergebnis;
        /// <summary>
        /// [PluginPlugins]
        /// </summary>
        public object[] Ergebnis
        {
            get { return ergebnis; }
            set { ergebnis = value; }
        }
    }
}
