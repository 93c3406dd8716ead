/*
 * Loads an ISYBAU XML file chosen by the user and links its objects to objects of an existing data
 * set. FuehreAus takes the target data set from the bs argument or from Parameter[1] or
 * Parameter[2]. If neither supplies one, the tool object in Parameter[4] loads an OKSTRA file, and
 * that tool is then asked for the XML file. String values of each object's "Informationstext"
 * property that start with the file name between asterisks become search keys, and matching
 * foreign objects are linked in both directions. The imported foreign data set is handed to the
 * tool's Fremdbestand at the end, or null when import or linking failed, and the method itself
 * always returns null.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using System.IO;
using Oklabi_NET; //Fremddatenbestand,IsybauObjekt
using OKSTRAWerkzeug; //OKSTRAWerkzeug

namespace OKSTRAPlugin
{

    /// <summary>
    /// Implementierung der Findung von Nachbarschema-Daten von ISYBAU
    /// </summary>
    public class IsybauNachbar:IPlugin
    {
        /// <summary>
        /// anzeige has no initializer and is set to false in the constructor; parameter is read by
        /// FuehreAus at indexes 1, 2 and 4.
        /// </summary>
        private bool anzeige;
		private object[] parameter;
		private object[] ergebnis;
        private bool sichtbarkeit=true;

        /// <summary>
        /// Visibility is fixed to true here regardless of any setting.
        /// </summary>
        public IsybauNachbar()
        {
            //Für die Anzeige im Navigator einschalten
            this.Sichtbarkeit=true;
            this.Anzeige=false;
        }

        /// <summary>
        /// Führt das Plugin-aus
        /// </summary>
        /// <param name="bs">der anzuzeigenden Datenbestand</param>
        /// <param name="parms">im Navigatorbaum angewählte Untergruppe: [0] bzw. null</param>
        /// <param name="progress">Fortschrittswächter (kann null sein)</param>
        /// <param name="cancel">Abbruchsignal (kann null sein)</param>
        /// <returns>Ergebnis der Plugin-Ausführung</returns>
		public System.Collections.ArrayList FuehreAus(Oklabi_NET.Datenbestand bs, string[] parms, Oklabi_NET.Fortschrittswaechter progress, Oklabi_NET.Abbruchsignal cancel)
        {
            #region typische Abschnittsmerkmale (twcp)
            // result is never assigned again, so every exit of FuehreAus returns null.
            System.Collections.ArrayList result=null;
            // Only values of this property are scanned for link keys.
            string Verknuepfungsattribut="Informationstext";

            Oklabi_NET.Datenbestand okd=bs;

            // Benutzung des übergebenen Bestands wenn ein entsprechender Parameter übergeben wird
            if (Parameter!=null && Parameter.Length>1 && Parameter[1]!=null && Parameter[1].GetType()==typeof(Oklabi_NET.Datenbestand)){
                okd=(Oklabi_NET.Datenbestand)Parameter[1];
            }
            // Parameter[2] is consulted only if neither bs nor Parameter[1] supplied a data set.
            if (okd==null && Parameter!=null && Parameter.Length>2 && Parameter[2]!=null && Parameter[2].GetType()==typeof(Oklabi_NET.Datenbestand)){
                okd=(Oklabi_NET.Datenbestand)Parameter[2];
            }

            // Bezug auf das Werkzeug über Parameterübergabe bilden
            OKSTRAWerkzeug.OKSTRAWerkzeug okWkz=null;
            // The tool object is used for loading, for file selection and for storing the foreign
            // data set at the end.
            if (Parameter!=null && Parameter.Length>4 && Parameter[4]!=null && Parameter[4].GetType()==typeof(OKSTRAWerkzeug.OKSTRAWerkzeug)){
                okWkz=(OKSTRAWerkzeug.OKSTRAWerkzeug)Parameter[4];
            }

            // bei Fehlband kann der Bestand Null sein, deshalb mit Laden OKSTRA-Exchangebyd öffnen
            if (okd==null){
                // The tool loads an OKSTRA file and its Bestand becomes the target data set.
                okWkz.LadeOkstraDatei(this,null,null);
                okd=okWkz.Bestand;
            }
            // Exchange-Daten sind immer noch null: Abbruch (evtl. Datei gelöscht oder modifiziert)
            if (okd==null){
                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Kein Datenbestand zur Verknüpfung mit Nachbarschema-Daten vorhanden."+
                    " Der Vorgang wird abgebrochen."
                    ,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information,DialogResult.No);
                return result;
            }
            // Nachbarschema-Dateiname erfragen
            string naDat=okWkz.WähleDateiAus(" (ISYBAU-Daten)","XML-Dateien (*.xml)|*.xml","*ISYBAU*",false);
            if (naDat==null){naDat="<unbekannt>";}
            FileInfo naFi=new FileInfo(naDat);
            if (!naFi.Exists){
                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die Datei "+naDat+" ist nicht verfügbar. Der Vorgang wird abgebrochen."
                    ,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information,DialogResult.No);
                return result;
            }
            // The key prefix is the lower-cased file name between asterisks; for example, a file
            // "Netz.xml" gives "*netz.xml*".
            string NaDatName="*"+naFi.Name.ToLower()+"*";
            // The file input is released in the finally block below, whether import and linking
            // succeed or not.
            DateiEingabe eingabe=DateiEingabe.Erzeuge(naDat);
            Oklabi_NET.Fremddatenbestand naDaten=null;
            int nFd=0;
            #endregion
            try{
				#region Import ISYBAU-Daten
				try{
					// A load failure is shown as a warning and rethrown, so the outer catch logs
					// it and the linking step is never reached.
					naDaten=IsybauObjekt.Importiere(eingabe);
					nFd=naDaten.GibAnzahl();
				}catch(System.Exception e){
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Laden der Daten. Meldung: "+e.Message
						,"Warnung",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,DialogResult.No);
					throw e;
				}
				#endregion
				#region Verknüpfen der OKSTRA und ISYBAU-Daten
				try{
					// nFd is reset here and from then on counts found foreign objects instead of
					// imported ones.
					nFd=0;
					Enumerator okdEnu=okd.GibEnumerator();
					while (okdEnu.MoveNext()){
						Oklabi_NET.Fachobjekt fo=(Oklabi_NET.Fachobjekt)okdEnu.Current;
						#region Verknüpftupel mit Fremddatenobjekt für jedes Objekt mit entsprechendem Attribut suchen und verknüpfen
						if (fo.HatEigenschaft(Verknuepfungsattribut)){
							Oklabi_NET.AnyType hkv=fo.Gib(Verknuepfungsattribut);
							// Only string-typed values are scanned, and each value of a
							// multi-valued property is checked separately.
							if (hkv.GibTyp()==eTyp.ZEICHENKETTE){
								Oklabi_NET.Enumerator hkvEnu=hkv.GibEnumerator();
								ArrayList vfo=new ArrayList();
								while (hkvEnu.MoveNext()){
									string vk=hkvEnu.GibObjekt<string>(); //Verknüpfungsschlüssel
									// Only the value is lower-cased, and NaDatName already is, so
									// the prefix test ignores case; the prefix must start at
									// position 0. Trace: "*Netz.xml*S1*02" matches, cutting the
									// prefix leaves "S1*02", and replacing asterisks gives the
									// search key "S1_02".
									if (vk.ToLower().IndexOf(NaDatName)==0){
										vk=vk.Substring(NaDatName.Length);	// nur hinter Schplitzeln suchen
										vk=vk.Replace("*","_");  //spezifische Formatkonvertierung
										// Keys without a matching foreign object are ignored.
										Fremdobjekt fod=naDaten.Suche(vk);
										if (fod!=null){
											vfo.Add(fod);
											nFd++;
										}
									}
								}
								// The found objects are collected first and linked only after the
								// value enumeration has finished; each pair is linked from both
								// sides.
								foreach (Fremdobjekt fo1 in vfo.ToArray()){
									fo.Verknuepfe(fo1);
									fo1.Verknuepfe(fo);
								}
							}
						}
						#endregion
					}
				}catch(System.Exception e){
					string s=global::OKSTRAWerkzeug.NavigatorObjekt.PrüfeTyp(e,typeof(Oklabi_NET.Ausnahme))
						?((Oklabi_NET.Ausnahme)e).GibMeldungstext()
						:(e.Message);
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Verknüpfen der OKSTRA-Daten mit den ISYBAU-Daten. Meldung: "+s
						,"Warnung",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,DialogResult.No);
					throw e;
				}
				#endregion
            }catch(System.Exception e){
                // Any failure from import or linking is logged, and the foreign data set is
                // released and set to null, so the tool later receives null.
                Oklabi_NET.Umgebung.Melde(-1,e.Message,eMeldTyp.Fehler,eProtokollTyp.Keiner);
                if (naDaten!=null){naDaten.Vernichte();naDaten=null;}
            }finally{
                // Runs on every path, including the error path above.
                if (eingabe!=null){eingabe.Vernichte();}
            }
            #region typische Abschnittsmerkmale (twcp)
            // The foreign data set is stored in the tool even after a failure, in which case the
            // stored value is null.
            okWkz.Fremdbestand=naDaten;
            return result;
            #endregion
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
        public string Beschreibung {get {return "ISYBAU";}}

        /// <summary>
        /// Gruppe, der das Plugin zugeordnet ist
        /// </summary>
        /// <value>
        /// Erzeugung/Fehlersuche
        /// </value>
        /// <remarks>
        /// Mehrfaches Auftreten des Gruppennamens erzeugt jeweils eine neue Gruppe
        /// </remarks>
        public string Gruppe {get {return "Nachbarstandards";}}

        /// <summary>
        /// Untergruppen nach einem der folgenden Formen: Erzeugung,Fehlersuche oder Erzeugung\Fehlersuche
        /// </summary>
        public string [] Untergruppen	{
            get {
                // "laden" is the only subgroup, and FuehreAus never reads parms.
                return (new string [] {"laden"});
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
