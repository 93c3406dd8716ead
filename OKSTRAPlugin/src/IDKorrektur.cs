/*
 * Fills an empty string "ID" property of IDMVU data objects with the value of their "InternId".
 * FuehreAus first checks the data model of the given data set. For OKSTRA data it only shows a
 * notice. For IDMVU data it walks all objects once, caching per object type whether a string "ID"
 * property exists. Each object that is not a reference, has no ID yet and carries exactly one
 * string InternId gets that value written as its ID. A message box then reports how many objects
 * were changed out of how many were visited; errors are shown in message boxes instead of
 * propagating, and the returned list is always empty.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Oklabi_NET;
using OKSTRAWerkzeug;

namespace OKSTRAPlugin
{
    /// <summary>
    /// Korrektur der ID aus der InternId für IDMVU-Daten
    /// </summary>
    public class IDKorrektur:IPlugin
    {
        /// <summary>
        /// The fields back the IPlugin properties below. sichtbarkeit and anzeige are overwritten
        /// by the constructor, and parameter and ergebnis stay null unless something sets the
        /// properties.
        /// </summary>
        private bool anzeige=false;
        private object[] parameter=null;
        private object[] ergebnis=null;
        private bool sichtbarkeit=true;

        /// <summary>
        /// Visibility is read once from the PluginsAnzeigen setting when the instance is created,
        /// and Anzeige is forced to false.
        /// </summary>
        public IDKorrektur()
        {
            //Anzeige im Navigator gemäß Einstellung
            this.Sichtbarkeit=
                global::Oklabi_NET.Umgebung.GibEinstellung<bool>(eEinstellung.PluginsAnzeigen);
            this.Anzeige=false;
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
            // Nothing is ever added to this list, so every path returns an empty list; a null data
            // set skips all work.
            System.Collections.ArrayList result=new System.Collections.ArrayList();
            if (bestand!=null)
            {
                string unterselektion=(parms!=null&&(parms.Length>0))?parms[0]:"";
                bool alterIDInternId = unterselektion==null||unterselektion.Length==0||unterselektion.ToLower().Equals("ID erzeugen");
                try
                {
                    // GibVersion and GibFachdatenmodell run inside the outer try, so a failure
                    // here lands in the outer catch with its "Bestandsversion" message. Data
                    // models other than OKSTRA and IDMVU fall through both branches without any
                    // message or change.
                    Fachmodell fm=bestand.GibVersion().GibFachdatenmodell();
                    if (fm.GibName()=="OKSTRA"){
                        try{
                            // OKSTRA data is left untouched; only the notice is shown.
                            OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die Korrektur der ID ist für OKSTRA-Daten nicht vorgesehen"
                                ,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information,DialogResult.No);
                        }catch(System.Exception ex){
                            OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei ID-Korrektur, Meldung lautet:\n"+ex.Message
                                ,"Fehler",MessageBoxButtons.OK,MessageBoxIcon.Error,DialogResult.No);
                        }
                    }else if (fm.GibName()=="IDMVU"){
                        try{
                            // anz counts objects that received an ID, while nr counts every object
                            // enumerated, including references and objects of types without an ID
                            // property.
                            Enumerator en=bestand.GibEnumerator();
                            int anz=0;
                            int nr=0;
                            string ot=""; // Objektart-Name des letzten Objekts
                            bool IDvorhanden=false;
                            AnyType idwert=AnyType.Erzeuge("");
                            while(en.MoveNext()){
                                nr++;
                                Fachobjekt fo=(Fachobjekt)en.Current;
                                string ot1=fo.GibObjektartname();
                                // The property scan only reruns when the type name differs from
                                // the previous object's, so a run of objects of one type costs one
                                // scan. Interleaved types simply rescan more often and give the
                                // same answer.
                                if (ot1!=ot){
                                    // nur wenn noch die Objektart gewechselt hat kann sich die Vorhandenheit der ID ändern
                                    ot=ot1;
                                    IDvorhanden=false;
                                    // The property must be named exactly "ID" and be of string
                                    // type; a non-string "ID" property leaves IDvorhanden false,
                                    // so every object of that type is skipped.
                                    foreach(Eigenschaft eig in fo.GibObjektart().GibEigenschaften(true)){
                                        if (eig.GibName()=="ID" && eig.GibTyp()==eTyp.ZEICHENKETTE){
                                            IDvorhanden=true;
                                            break;
                                        }
                                    }
                                }
                                if (!IDvorhanden){continue;}
                                // References are skipped before ID is read, so they never count
                                // towards anz.
                                if (fo.IstReferenz()){continue;}
                                AnyType az=fo.Gib("ID");
                                // An already filled ID is never overwritten; only unset values are
                                // replaced.
                                if (!az.IstUnbelegt()){continue;}
                                az=fo.Gib("InternId");
                                // Only a single string InternId is copied; a missing, multi-valued
                                // or non-string InternId leaves the object unchanged.
                                if (az.GibAnzahl()==1 && az.GibTyp()==eTyp.ZEICHENKETTE){
                                    try{
                                        // One AnyType instance, created before the loop, is reused
                                        // for every write: its string is replaced and then passed
                                        // to Setze.
                                        idwert.Setze<string>(az.Gib<string>());
                                        fo.Setze("ID",idwert);
                                        anz++;
                                    }catch(Oklabi_NET.NurLesen nl){
                                        // A read-only error whose text contains the
                                        // reference-property message is swallowed, and the loop
                                        // continues with the next object. Any other NurLesen is
                                        // rethrown, which aborts the whole run through the catch
                                        // below without showing the summary.
                                        if (nl.GibMeldungstext().IndexOf("Bei Objektreferenzen darf die Eigenschaft")<0){
                                            throw nl;
                                        }
                                    }
                                }
                            }
                            // Example: with 10 objects enumerated, of which 3 lacked an ID and had
                            // one string InternId, the text reads "Korrektur der ID für 3 (von 10)
                            // ausgeführt".
                            OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Korrektur der ID für "+anz.ToString()+" (von "+nr.ToString()+") ausgeführt"
                                ,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information,DialogResult.No);
                            idwert.Vernichte();
                        }catch(System.Exception ex){
                            // Library exceptions of type Ausnahme carry their own text through
                            // GibMeldungstext; other exceptions fall back to Message.
                            string s=global::OKSTRAWerkzeug.NavigatorObjekt.PrüfeTyp(ex,typeof(Oklabi_NET.Ausnahme))
                                ?((Oklabi_NET.Ausnahme)ex).GibMeldungstext()
                                :(ex.Message);
                                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Korrektur der ID, Meldung lautet:\n"+s
                                ,"Fehler",MessageBoxButtons.OK,MessageBoxIcon.Error,DialogResult.No);
                        }
                    }
                }catch(Exception e){
                    // Same message extraction as above, for errors raised while reading the
                    // version or data model.
                    string s=global::OKSTRAWerkzeug.NavigatorObjekt.PrüfeTyp(e,typeof(Oklabi_NET.Ausnahme))
                        ?((Oklabi_NET.Ausnahme)e).GibMeldungstext()
                        :(e.Message);
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Bestimmung der Bestandsversion, Meldung lautet:\n"+s
                        ,"Fehler",MessageBoxButtons.OK,MessageBoxIcon.Error,DialogResult.No);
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
        public string Beschreibung {get {return "Kennung korrigieren";}}

        /// <summary>
        /// Gruppe, der das Plugin zugeordnet ist
        /// </summary>
        /// <value>
        /// Erzeugung/Fehlersuche
        /// </value>
        /// <remarks>
        /// Mehrfaches Auftreten des Gruppennamens erzeugt jeweils eine neue Gruppe
        /// </remarks>
        public string Gruppe {get {return "Korrekturen";}}

        /// <summary>
        /// Untergruppen nach einem der folgenden Formen: Erzeugung,Fehlersuche oder Erzeugung\Fehlersuche
        /// </summary>
        public string [] Untergruppen	{
            get {
                return (new string [] {"ID erzeugen (nur für IDMVU-Daten)"});
            }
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
