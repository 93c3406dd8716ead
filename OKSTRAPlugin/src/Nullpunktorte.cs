/*
 * Searches the zero-point location objects of a data set and returns those whose placement matches
 * the chosen subgroup. FuehreAus picks the object type name by data set version and enumerates
 * only objects of that type. For each one it follows the street point to its section or branch and
 * then to its zero point. Along the way it records in kennungPasst whether the section's identifier or
 * type has the expected form. It then assigns the object to "nicht verortet", "ohne Nullpunkt",
 * "nur bei Nullpunkt" or "Korrekt verortet", while "alle" returns every object.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Oklabi_NET;
using OKSTRAWerkzeug;

namespace OKSTRAPlugin
{
    /// <summary>
    /// Suche von Nullpunktorten nach Art ihrer Verortung
    /// </summary>
    public class Nullpunktorte:IPlugin
    {
        /// <summary>
        /// The plugin starts hidden with Anzeige set, both in the field initializers and again in
        /// the constructor.
        /// </summary>
        private bool anzeige=true;
        private object[] parameter=null;
        private object[] ergebnis=null;
        private bool sichtbarkeit=false;

        public Nullpunktorte()
        {
            //Im Navigator ausblenden
            this.Sichtbarkeit=false;
            this.Anzeige=true;
        }

        /// <summary>
        /// Führt das Plugin-aus
        /// </summary>
        /// <param name="bestand">der anzuzeigenden Datenbestand</param>
        /// <param name="parms">im Navigatorbaum angewählte Untergruppe: [0] bzw. null</param>
        /// <param name="progress">Fortschrittswächter (kann null sein)</param>
        /// <param name="cancel">Abbruchsignal (kann null sein)</param>
        /// <returns>Ergebnis der Plugin-Ausführung</returns>
		public System.Collections.ArrayList FuehreAus(Oklabi_NET.Datenbestand bestand, string[] parms, Oklabi_NET.Fortschrittswaechter progress, Oklabi_NET.Abbruchsignal cancel)
        {
            System.Collections.ArrayList result=new System.Collections.ArrayList();
            // A null data set yields an empty list rather than an exception.
            if (bestand==null){return result;}

            // The subgroup is compared with == against literal strings below, so case and spelling
            // must match the Untergruppen entries exactly; any other value, including an empty
            // one, returns an empty list.
            string unter=parms!=null && parms.Length>0?parms[0]:"";
            Oklabi_NET.Version ver=bestand.GibVersion();
            // Version 1 with a minor version below 14 uses "Nullpunktsort", so 1.13 gives
            // "Nullpunktsort", while 1.14 or 2.0 give "Nullpunktort". The back-reference read from
            // the zero point follows the same choice, for example "hat_Nullpunktort".
            string otnm1=(ver.GibHauptversion()==1&&ver.GibUnterversion()<14)?"Nullpunktsort":"Nullpunktort";
            string nohf="hat_"+otnm1;
            string abschnittKennung="";
            string nullpunktKennung="";
            int lfd=0;
            bool kennungPasst=false;

			// The type filter makes the enumerator yield only location objects, so the loop needs
			// no type check.
			Oklabi_NET.Objektart otnp=Oklabi_NET.Objektart.Gib(otnm1,ver);
            Oklabi_NET.Objektartfilter ofi=new Oklabi_NET.Objektartfilter();
            ofi.FuegeHinzu(otnp);
			Oklabi_NET.Enumerator onp=bestand.GibEnumerator(ofi);
            while(onp.MoveNext()){
                Oklabi_NET.Fachobjekt npo=(Oklabi_NET.Fachobjekt)onp.Current;
                if (unter=="alle"){
                    result.Add(npo);
                }else{
                    // A location without a street point counts as not placed.
                    Oklabi_NET.AnyType wert=npo.Gib("bei_Strassenpunkt");
                    if (wert.IstUnbelegt()){
                        if (unter=="nicht verortet"){
                            result.Add(npo);
                        }
                    }else{
                        Oklabi_NET.Fachobjekt strassenpunkt=wert.Gib<Oklabi_NET.Fachobjekt>();
                        // A street point without section or branch also counts as not placed, and
                        // the zero point is then not examined, so such objects never fall into the
                        // other categories.
                        wert=strassenpunkt.Gib("auf_Abschnitt_oder_Ast");
                        if (wert.IstUnbelegt()){
                            if (unter=="nicht verortet"){
                                result.Add(npo);
                            }
                            wert=strassenpunkt.Gib("Oklabinummer");
                            lfd=wert.Gib<int>();
                        }else{
                            // The section references are walked until a symbol object or an object
                            // without a historic successor is found; if every entry has a
                            // successor, abschnitt keeps the last one visited.
                            Oklabi_NET.Enumerator en=wert.GibEnumerator();
                            Oklabi_NET.Fachobjekt abschnitt=null;
                            abschnittKennung="";
                            kennungPasst=false;
                            while(en.MoveNext()){
                                abschnitt=en.GibObjekt<Oklabi_NET.Fachobjekt>();
                                if (abschnitt.GibObjektartname()=="Abschnitt_oder_Ast_Symbol"){
                                    wert=abschnitt.Gib("Kennung");
                                    if (wert.IstUnbelegt()){break;}
                                    abschnittKennung=wert.Gib<string>();
                                    // The identifier shape alone decides here: length 9, or length
                                    // 16 with characters 0–6 equal to characters 9–15. For
                                    // example, "1234567AB1234567" passes and "1234567AB7654321"
                                    // does not.
                                    kennungPasst=abschnittKennung.Length==9 || (abschnittKennung.Length==16 && abschnittKennung.Substring(0,7)==abschnittKennung.Substring(9,7));
                                    break;
                                }
                                // For entries that are not symbols, kennungPasst is true only for type
                                // "Ast". The walk stops at the first entry without a historic
                                // successor, reading its Fachkennung if present.
                                kennungPasst=abschnitt.GibObjektartname()=="Ast";
                                wert=abschnitt.Gib("hat_Nachfolger_hist_Objekt");
                                if (wert.IstUnbelegt()){
                                    wert=abschnitt.Gib("Fachkennung");
                                    if (wert.IstUnbelegt()){
                                        break;
                                    }
                                    abschnittKennung=wert.Gib<string>();
                                    break;
                                }
                            }
                            // The enumerator is released explicitly before the variable is reused
                            // for the zero-point references.
                            en.Vernichte();
                            // Only locations with a placed section reach the zero-point check; a
                            // missing zero-point reference gives "ohne Nullpunkt".
                            wert=npo.Gib("bei_Nullpunkt");
                            if (wert.IstUnbelegt()){
                                if (unter=="ohne Nullpunkt"){
                                    result.Add(npo);
                                }
                            }else{
                                // The zero-point references are walked the same way, stopping at a
                                // symbol object or at the first entry without a historic
                                // successor.
                                en=wert.GibEnumerator();
                                Oklabi_NET.Fachobjekt nullpunkt=null;
                                nullpunktKennung="";
                                while(en.MoveNext()){
                                    nullpunkt=en.GibObjekt<Oklabi_NET.Fachobjekt>();
                                    if (nullpunkt.GibObjektartname()=="Nullpunkt_Symbol"){
                                        wert=nullpunkt.Gib("Kennung");
                                        if (wert.IstUnbelegt()){break;}
                                        nullpunktKennung=wert.Gib<string>();
                                        break;
                                    }
                                    wert=nullpunkt.Gib("hat_Nachfolger_hist_Objekt");
                                    if (wert.IstUnbelegt()){
                                        wert=nullpunkt.Gib("Fachkennung");
                                        if (wert.IstUnbelegt()){
                                            break;
                                        }
                                        nullpunktKennung=wert.Gib<string>();
                                        break;
                                    }
                                }
                                en.Vernichte();
                                // nullpunkt stays null only when the reference list has no entries,
                                // which is treated like a missing zero point.
                                if (nullpunkt==null){
                                    if (unter=="ohne Nullpunkt"){
                                        result.Add(npo);
                                    }
                                }else{
                                    // The zero point's "hat_" back-reference decides the rest.
                                    // Exactly one value gives "nur bei Nullpunkt", and more than
                                    // one gives "Korrekt verortet" only when kennungPasst is set; an
                                    // unset back-reference puts the object in no category.
                                    wert=nullpunkt.Gib(nohf);
                                    if (!wert.IstUnbelegt()){
                                        if (wert.GibAnzahl()==1){
                                            if (unter=="nur bei Nullpunkt"){
                                                result.Add(npo);
                                            }
                                        }else{
                                            if (kennungPasst && unter=="Korrekt verortet"){
                                                result.Add(npo);
                                            }
                                        }
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Kategorie, zu der das Plugin gehört
        /// Festlegung der Kategorie durch mapgis.ini-Einstellung Navigatorbaum\Kategorie1
        /// z.Zt. nur Analyse, Plugins und Werkzeug erkannt
        /// </summary>
        /// <value>
        /// Name der Kategorie
        /// </value>
        /// <remarks>
        /// Abweichend von üblichen get-Umsetzungen wird statt interner Typvariable Literal verwendet
        /// </remarks>
        public string Kategorie{get {return "Plugins";}}

        /// <summary>
        /// Beschreibungstext des Plugins
        /// </summary>
        /// <value>
        /// Anzeigestext im Navigations-/Kontextmenü
        /// </value>
        /// <remarks>
        /// Abweichend von üblichen get-Umsetzungen wird statt interner Typvariable Literal verwendet
        /// </remarks>
        public string Beschreibung {get {return "Nullpunktorte finden";}}

        /// <summary>
        /// Gruppe, der das Plugin zugeordnet ist
        /// </summary>
        /// <value>
        /// Erzeugung/Fehlersuche
        /// </value>
        /// <remarks>
        /// Mehrfaches Auftreten des Gruppennamens erzeugt jeweils eine neue Gruppe
        /// </remarks>
        public string Gruppe {get {return "Suche";}}

        /// <summary>
        /// Untergruppen nach einem der folgenden Formen: Erzeugung,Fehlersuche oder Erzeugung\Fehlersuche
        /// </summary>
        public string [] Untergruppen	{
            // These strings are compared literally in FuehreAus, so renaming one here without
            // changing the comparison there makes that subgroup return nothing.
            get {	return (new string [] {"Korrekt verortet","nur bei Nullpunkt","nicht verortet","ohne Nullpunkt","alle"});	}
        }

        /// <summary>
        /// Kennzeichen für die Verarbeitung mehrerer Datenbestände
        /// </summary>
        /// <value>
        /// true,wenn das Plugin mit mehreren Datenbeständen arbeitet
        /// </value>
        /// <remarks>
        /// Siehe Dokumentation der Methode FuehreAus
        /// </remarks>
        public bool Multibestand{get {return false;}}

        /// <summary>
        /// Anzeige im Navigationsmenü
        /// </summary>
        /// <value>
        /// true,wenn das Plugin nur angezeigt wird, wenn es allein vorkommt
        /// </value>
        /// <remarks>
        /// Übliche Navigationsmenüregel fassen  Plugins (und Werkzeuge) wie PLugin\Beschreibung
        /// zusammen, was bei Einzelfunktionalität unnötig ist. Der Anzeigetext im Navigationsbaum 
        /// oder im Kontextmenü wird dann einfach Plugin
        /// </remarks>
        public bool Anzeige{get{return anzeige;}set{anzeige=value;}}

        /// <summary>
        /// Hier kann ggf. die Sichtbarkeitseinstellung aus der Konfigurationsdatei übernommen werden
        /// erfolgt beim Anlegen der Navigationsbaumitems
        /// </summary>
        /// <value>
        /// true, wenn das Plugin im Navigationsbaum und Kontextmenü angezeigt wird
        /// </value>
        public bool Sichtbarkeit{get {return sichtbarkeit;} set{sichtbarkeit=value;}}

        /// <summary>
        /// Parameter-Array des Plugins
        /// </summary>
        /// <value>
        /// Parameter in einem Array in der Reihenfolge der Parameterliste
        /// 
        /// Als Typen kommen Zeichenketten (String),Ganzzahlen (Integer),Reelle Zahlen (Double),Boole'sche Werte (Boolean) oder jeder beliebigen Objekt (Object) 
        /// in Frage. Die Werte werden aus den mapgis.ini bzw. okstrawerkzeug.ini bei Aufruf des Plugins geladen. 
        /// Die optimale Korrekspondenz ist "String &lt;-&gt; PI_STRING", "Integer &lt;-&gt; PI_INTEGER", "Double &lt;-&gt; PI_DOUBLE","Boolean &lt;-&gt; PI_BOOLEAN". 
        /// Wird der Typ des Parameters hier inkorrekt angegeben wird er vor der Übergabe an das Plugin entsprechend konvertiert, nur Typen die apriori nicht angezeigt werden könnten PI_TEXTDATEI und PI_DATEI werden. 
        /// </value>
        public object [] Parameter{get {return parameter;} set{parameter=value;}}

        /// <summary>
        /// Ergebnis des Plugins
        /// </summary>
        /// <value>
        /// Array, des eigenen Typs
        /// </value>
        /// <remarks>
        /// Dient der Datenaustauschverwaltung mit fremden Anwendungen,
        /// wird nur intern verwendet und kann ansonsten einfach als leeres Array übergeben werden
        /// </remarks>
		public object [] Ergebnis{get {return ergebnis;} set{ergebnis=value;}}
    }
}
