/*
 * Returns the objects of a data set whose single string "Signatur" value matches a regular
 * expression taken from the first Parameter entry, or, in negative mode, does not match it.
 * FuehreAus compiles the pattern once and enumerates all objects. It reports progress through the
 * optional progress watcher and stops early when the optional cancel signal fires. Errors such as
 * an invalid pattern are shown in a message box, and the objects collected so far are returned.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using OKSTRAWerkzeug;

namespace OKSTRAPlugin
{

    /// <summary>
    /// Suche von Objekten, deren Signatur einem Muster entspricht
    /// </summary>
    public class Objektsuche:IPlugin
    {
        /// <summary>
        /// Both flags start true and are set to true again in the constructor.
        /// </summary>
        private bool anzeige=true;
        private object[] parameter=null;
        private object[] ergebnis=null;
        private bool sichtbarkeit=true;

        public Objektsuche()
        {
            //Für die Anzeige im Navigator einschalten
            this.Sichtbarkeit=true;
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
            if (bestand!=null){
                string unter=parms!=null && parms.Length>0?parms[0]:"";
                // An empty or missing subgroup, or "positiv" in any casing, selects matching
                // objects; every other subgroup value, such as "negativ", selects non-matching
                // ones.
                bool positiv=(unter==null||unter.Length==0||unter.ToLower().Equals("positiv"));
                // Without a pattern nothing is searched and an empty list is returned; the entry
                // is cast to string directly.
                string sigpruef=parameter!=null && parameter.Length>0?(string)(parameter[0]):"";
                if (sigpruef.Length==0){return result;}
                try{
                    // The pattern is built before the loop, so an invalid expression throws once
                    // into the catch below and no object is examined.
                    System.Text.RegularExpressions.Regex regex=new System.Text.RegularExpressions.Regex(sigpruef);
                    Oklabi_NET.Enumerator bstEnum=bestand.GibEnumerator();
                    // The count is at least 1, so the percentage calculation below never divides
                    // by zero, even for an empty data set.
                    int iges=System.Math.Max(bestand.GibAnzahl(),1);
                    int icnt=0;
                    // Progress is reported for every object when there are fewer than 100, and
                    // otherwise on every imod-th object. imod is 47 up to 10000 objects, 97 above
                    // 10000 and 997 above 100000. Example: 50000 objects give imod 97, and at icnt
                    // 24929 (257 × 97) the percentage is (int)(49.858 + 0.5) = 50.
                    int imod=47;
                    if(iges>100000){
                        imod=997;
                    }else if(iges>10000){
                        imod=97;
                    }
                    while(bstEnum.MoveNext()){
                        icnt++;
                        if(progress!=null){
                            if (iges<100 || icnt%imod==0){
                                int proz=(int)(100.0*icnt/iges+0.5);
                                progress.Melde(proz,Oklabi_NET.eFortTyp.Vollstaendig);
                                string fp="Fachobjekt "+icnt.ToString()+" von "+iges.ToString();
                                Oklabi_NET.Umgebung.Melde(-1,fp,Oklabi_NET.eMeldTyp.Information,Oklabi_NET.eProtokollTyp.FortschrittItem);
                            }
                        }
                        // Cancellation is checked before the current object is examined, so after
                        // the break the list holds all hits found so far.
                        if(cancel!=null && cancel.Empfange()){break;}
                        Oklabi_NET.Fachobjekt bfo=(Oklabi_NET.Fachobjekt)bstEnum.Current;
                        Oklabi_NET.AnyType bs=bfo.Gib("Signatur");
                        // Unset, multi-valued and non-string signatures are skipped, and in
                        // negative mode they are not counted as non-matches either.
                        if (bs.IstUnbelegt() || bs.IstMehrwertig() || bs.GibTyp()!=Oklabi_NET.eTyp.ZEICHENKETTE){
                            continue;
                        }
                        string sig=bs.Gib<string>();
                        // Match searches anywhere in the string, so the pattern "AB" accepts
                        // "XABY"; the anchors ^ and $ are needed for whole-string matches.
                        System.Text.RegularExpressions.Match m=regex.Match(sig);
                        // Adds matches in positive mode and non-matches in negative mode.
                        if (m.Success && positiv || !m.Success && !positiv){
                            result.Add(bfo);
                        }
                    }
                }catch(System.Exception e){
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Suche mit Muster "+sigpruef+" Meldung lautet:\n"+e.Message
                        ,"Fehler",MessageBoxButtons.OK,MessageBoxIcon.Error,DialogResult.No);
                }finally{
                    // Clears the progress item and resets the progress display after success,
                    // error or cancellation alike.
                    if(progress!=null){
                        Oklabi_NET.Umgebung.Melde(-1,"",Oklabi_NET.eMeldTyp.Information,Oklabi_NET.eProtokollTyp.FortschrittItem);
                        progress.Melde(0,Oklabi_NET.eFortTyp.Malnix);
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
        public string Beschreibung {get {return "Objekt per Kennung finden";}}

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
            get {
                // "positiv" selects objects whose signature matches, and "negativ" selects the
                // rest of the objects that have a single string signature.
                return (new string [] {"positiv","negativ"});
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
