/*
 * Turns an object-catalogue profile into either five server configuration outputs (feature types,
 * geo indexes, mappings, and fixed and open key table lists) or, when okstra2merkmale is set, one
 * ISO 23386 XML container. FuehreAus finds the profile and the tool in the host's Parameter array,
 * then either hands off to Navigator.exportiere or, with Shift+Control held, calls the local
 * exportiere. exportiere groups object types by schema and sends each one through Verarbeite.
 * Verarbeite walks the properties and branches to VerarbeiteRelation, SchreibeRelation,
 * SchreibeDatentyp and the key table writers. Those write direct mappings to a stream and collect
 * AdditionalMappings, property elements and virtual tables in StringBuilders that exportiere
 * appends at the end. GUID maps, seen-name maps and the key table writers are instance fields
 * shared across these calls, so one instance runs one export at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Text;
using OKSTRAWerkzeug;
using Oklabi_NET;

namespace OKSTRAPlugin
{
    /// <summary>
    /// Plugin entry for the host: the IPlugin properties at the end supply menu category, group and
    /// flags, and FuehreAus is the action.
    /// </summary>
    public class ProfilAusgabe : IPlugin
    {
        private bool anzeige = false;
        
        /// <summary>
        /// Set by the host through Parameter. FuehreAus reads a Profil at index 3 and the
        /// OKSTRAWerkzeug tool at index 4, each only when its runtime type matches exactly.
        /// </summary>
        private object[] parameter;
        private object[] ergebnis;

        /// <summary>
        /// Writers for the fixed and open key table lists. exportiere opens them in server mode and
        /// closes and nulls them at the end; the key table writers test sw_ku for null before
        /// writing.
        /// </summary>
        private System.IO.StreamWriter sw_kf;
        private System.IO.StreamWriter sw_ku;
        /// <summary>
        /// Switches the whole class between server configuration output (false) and ISO 23386
        /// property output (true); being static, the mode is shared by all instances.
        /// </summary>
        private static bool okstra2merkmale = false;
        /// <summary>
        /// Timestamp in yyyy-MM-ddTHH:mm:ss form written into every dateOf... element; exportiere
        /// sets it in property mode before any group or property is written.
        /// </summary>
        private string timestamp;
        /// <summary>
        /// Name-to-GUID caches: dictOart is keyed by object type name, dictEig by 'Type:Property'.
        /// They are created lazily and never cleared in exportiere, so repeated exports by one
        /// instance reuse the same GUIDs, and writeProperty relies on dictOart already holding its
        /// type.
        /// </summary>
        private SortedDictionary<String, String> dictOart;
        private SortedDictionary<String, String> dictEig;

        /// <summary>
        /// Cleared per export. mapOaNames maps a type name to the length of its buffered property
        /// text from its first non-silent visit; mapDataTypes holds the same for datatypes seen in
        /// the silent pass. A stored 0 makes writeProperty skip properties that point to that
        /// datatype.
        /// </summary>
        private SortedDictionary<String, int> mapOaNames;
        private SortedDictionary<String, int> mapDataTypes;
        /// <summary>
        /// Conceptual datatypes referenced by written properties; Verarbeite combines it with
        /// dropDataTypes to decide whether their groups are emitted.
        /// </summary>
        private HashSet<string> usedDataTypes;

        /// <summary>
        /// Filters for property mode: dropDataTypes suppresses groups of used datatypes, and
        /// dropSuperTypes suppresses groups of abstract types.
        /// </summary>
        private bool dropDataTypes = false;
        private bool dropSuperTypes = false;

        private bool sichtbarkeit = true;

        /// <summary>
        /// Schema selection as a '|'-delimited list such as '|A|B|', matched with Contains("|" +
        /// name + "|"); an empty string means no selection.
        /// </summary>
        private string schema_auswahl = "";

        public ProfilAusgabe() {
            Sichtbarkeit = true;
            Anzeige = false;
        }

        /// <summary>
        /// Sets the detail flags from parms[0], finds the profile and the tool, and starts an
        /// export. Returns the ArrayList produced by the exporter, or an empty one when no profile
        /// or no tool is found.
        /// </summary>
        public ArrayList FuehreAus(Datenbestand bestand, String[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
        {
            ArrayList liste = new ArrayList();

            // parms[0] selects the detail level: 'kompakt' sets bKompakt, 'Text (Text)' sets
            // bVerbose and 'komplett' sets both; any other value, or no parms at all, leaves both
            // false.
            string modus = ((parms != null) && (parms.Length > 0)) ? parms[0] : "";
            bool bKompakt = ((modus == "kompakt"));         // kompaktes Datenbankschema
            bool bVerbose = modus == "Text (Text)";     // weitgehende (text)Information im Datenbankschema
            bool bExtrem = modus == "komplett";         // das volle Programm, sowohl kompakt als auch verbose

            // True only when exactly Shift and Control are held, because ModifierKeys is compared
            // to the combined flag value; adding Alt, or holding no key, gives false. This selects
            // the local export without a file dialog.
            bool bNotitle = System.Windows.Forms.Control.ModifierKeys.Equals(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control);

            if (bExtrem)
            {
                bKompakt = true;
                bVerbose = true;
            }

            Profil profil = null;

            // The host-supplied profile wins. Because the test compares the exact runtime type, a
            // subclass of Profil is not taken here and the Datenbestand profile is used instead.
            if (parameter != null && parameter.Length > 3 && parameter[3] != null && parameter[3].GetType() == typeof(Profil)) {
                profil = (Profil)parameter[3];
            }

            if (profil == null && bestand != null) {
                profil = bestand.GibProfil();
            }

            if (profil == null) return liste;


            OKSTRAWerkzeug.OKSTRAWerkzeug werk = null;
            if (Parameter != null && Parameter.Length > 4 && Parameter[4] != null && Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug)) {
                werk = (OKSTRAWerkzeug.OKSTRAWerkzeug)Parameter[4];
            }

            if (werk == null) return liste;

            // With the key combination no dialog is shown and file stays empty; the local
            // exportiere derives its own path from the profile in any case.
            string file = bNotitle ? "" : werk.WähleDateiAus("(Profilausgabe)", "TXT-Dateien (*.txt)|*.txt", ".txt", true);
                        
            if (!bNotitle) {
                // The default path passes the picked file and the detail flags to
                // Navigator.exportiere, whose return value becomes the plugin result.
                return OKSTRAWerkzeug.Navigator.exportiere(file, profil, bKompakt, bVerbose, liste);
            }            
            else {
                return exportiere(file, profil, bKompakt, bVerbose, liste);
            }
        }




        /// <summary>
        /// Writes the XML declaration, followed by one of two things. In server mode it writes a
        /// comment naming the profile, its version, the source file and the write time. In property
        /// mode it opens the Container root with schema location schLoc + '/iso-23386.xsd'.
        /// Property mode never reads profil, so exportiere passes null there, and the caller must
        /// close the Container.
        /// </summary>
        private void writeHeader(System.IO.StreamWriter sw, Profil profil, string indent, string schLoc)
        {
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            if (!okstra2merkmale)
            {
                sw.WriteLine("<!--");
                sw.WriteLine("This file is a part of the XtraServer * Sample configuration");
                sw.WriteLine("");
                string line = "OKSTRA-Profil: " + profil.GibName() + " Version: " + profil.GibVersion().GibText(true);
                sw.WriteLine(line);
                string ress = Umgebung.GibRessourcenVerzeichnis();
                // A null or blank resource directory becomes '', so the prefix test below is
                // skipped.
                if (ress == null || ress.Trim().Length == 0) ress = "";
                string src = profil.GibDateiname();
                // Case-insensitive prefix test. For example, resource directory 'C:\R' and source
                // 'C:\R\p.xml' produce '~\' followed by '\p.xml', the part after the prefix.
                if (ress.Length > 0 && src.ToLower().StartsWith(ress.ToLower()))
                {
                    src = "~\\" + src.Substring(ress.Length);
                }
                sw.WriteLine("Based on Profile file: " + src);
                sw.WriteLine("Configuration written: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                sw.WriteLine("-->");
                sw.WriteLine("");
            }
            else
            {
                sw.WriteLine("<Container xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
                sw.WriteLine(indent + "xsi:noNamespaceSchemaLocation = \"" + schLoc + "/iso-23386.xsd\">");
            }
        }

        /// <summary>
        /// Writes one propertyGroup element for an object type straight to sw, reusing the GUID
        /// stored for the type name in dictOart; all four dates carry the run's timestamp. The
        /// category is checked in order: 'composed property' for conceptual types, 'alternative
        /// use' for union types, and 'class' otherwise.
        /// </summary>
        private void writePropertyGroup(System.IO.StreamWriter sw, Objektart o, string indent)
        {
            if (dictOart == null) dictOart = new SortedDictionary<String, String>();

            string oa = o.GibName();
            if (!dictOart.ContainsKey(oa)) dictOart.Add(oa, Guid.NewGuid().ToString());
            string guid = dictOart[oa];

            sw.WriteLine(indent + "<propertyGroup>");
            sw.WriteLine(indent + indent + "<guid>" + guid + "</guid>");
            sw.WriteLine(indent + indent + "<status>active</status>");
            sw.WriteLine(indent + indent + "<dateOfCreation>" + timestamp + "</dateOfCreation>");
            sw.WriteLine(indent + indent + "<dateOfActivation>" + timestamp + "</dateOfActivation>");
            sw.WriteLine(indent + indent + "<dateOfRevision>" + timestamp + "</dateOfRevision>");
            sw.WriteLine(indent + indent + "<dateOfVersion>" + timestamp + "</dateOfVersion>");
            sw.WriteLine(indent + indent + "<versionNumber>1</versionNumber>");
            sw.WriteLine(indent + indent + "<revisionNumber>1</revisionNumber>");
            sw.WriteLine(indent + indent + "<relationOfThePropertyGroupIdentifiersInTheInterconnectedDictionaries>");
            sw.WriteLine(indent + indent + indent + "<propGroupID>" + guid + "</propGroupID>");
            sw.WriteLine(indent + indent + indent + "<interConDictID>http://www.okstra.de/okstra.2.020</interConDictID>");
            sw.WriteLine(indent + indent + "</relationOfThePropertyGroupIdentifiersInTheInterconnectedDictionaries>");
            sw.WriteLine(indent + indent + "<creatorsLanguage>de-DE</creatorsLanguage>");
            sw.WriteLine(indent + indent + "<namesInLanguage>");
            sw.WriteLine(indent + indent + indent + "<name>" + oa + "</name>");
            sw.WriteLine(indent + indent + indent + "<language>de-DE</language>");
            sw.WriteLine(indent + indent + "</namesInLanguage>");
            sw.WriteLine(indent + indent + "<definitionsInLanguage>");
            sw.WriteLine(indent + indent + indent + "<definition>Definition von " + oa + "</definition>");
            sw.WriteLine(indent + indent + indent + "<language>de-DE</language>");
            sw.WriteLine(indent + indent + "</definitionsInLanguage>");
            sw.WriteLine(indent + indent + "<countryOfUse>DE</countryOfUse>");
            sw.WriteLine(indent + indent + "<countryOfOrigin>DE</countryOfOrigin>");
            sw.WriteLine(indent + indent + "<categoryOfGroupOfProperties>" + (o.IstKonzeptionell() ? "composed property" : (o.IstVereinigungstyp() ? "alternative use" : "class")) + "</categoryOfGroupOfProperties>"); 
            sw.WriteLine(indent + "</propertyGroup>");
        }

        /// <summary>
        /// Returns false for the listed reference, choice, optional/mandatory and extra text types,
        /// and true for everything else, Instanz included. writeProperty uses it to drop properties
        /// of those types together with their DQ_ companions.
        /// </summary>
        private bool testPropertyType(eTyp etyp) {
            if(etyp == eTyp.Zeiger  || etyp == eTyp.xInstanz    || etyp == eTyp.Wahlfrei    || etyp == eTyp.Wahlpflicht
                    || etyp == eTyp.Waehlfrei   || etyp == eTyp.Waehlpflicht || etyp == eTyp.Kann       || etyp == eTyp.Muss
                    || etyp == eTyp.oKann       || etyp == eTyp.oMuss       || etyp == eTyp.xKann       || etyp == eTyp.xMuss
                    || etyp == eTyp.xText       || etyp == eTyp.xxText
            ) return false;

            return true;
        }

        /// <summary>
        /// Appends one ISO 23386 property element for e to sb, or nothing at all. Skipped cases are
        /// inherited properties, excluded types, feature references and properties pointing at
        /// datatypes whose group came out empty. The data type comes from the switch below, except
        /// for Instanz, where the branch above has already set it. Enumerations also get one
        /// listOfPossibleValuesInLanguage per value.
        /// </summary>
        private void writeProperty(System.Text.StringBuilder sb, Objektart o, Eigenschaft e, string indent, bool silent)
        {
            Objektart herkunft = e.GibHerkunft();

            // A property is written only with the type that declares it, not again with each
            // subtype.
            if (herkunft != null && herkunft.GibIdentifizierer() != o.GibIdentifizierer()) {
                // ist von einer Basisklasse geerbt
                return;
            }

            string datatype = "invalid";
            string pname = e.GibName();
            bool isenum = o.IstSchluesseltabelle() || o.IstAufzaehlung();
            Objektart nenum = isenum ? o : null;

            // A property named 'DQ_x' follows property 'x' of the same type: if x exists and has
            // an excluded type, the DQ_ entry is dropped too. A failed lookup raises Ausnahme,
            // which is caught, and the DQ_ property is then processed normally.
            if(pname.StartsWith("DQ_")) {
                try {
                    Eigenschaft test_ep = Eigenschaft.Gib(pname.Substring(3), o);
                    if (test_ep != null && !testPropertyType(test_ep.GibTyp()))
                        return;
                }
                catch (Ausnahme ax) {
                    string msg = ax.Message;
                }
            }
    
            eTyp ptype = e.GibTyp();
            if(!testPropertyType(ptype)) return;
    
            // For associations the target decides. Key tables and enumerations become 'string'
            // when extensible and 'enumerated' otherwise, conceptual datatypes become 'string',
            // and any other target, a feature reference, yields no property.
            if(ptype == eTyp.Instanz) {
                nenum = e.GibAssoziation();
                if(nenum.IstAufzaehlung() || nenum.IstSchluesseltabelle()) {
                    isenum = true;
                    datatype = nenum.IstErweiterbar() ? "string" : "enumerated";
                }
                else if(nenum.IstKonzeptionell()) {
                    datatype = "string";
                    string nform = nenum.GibName();
                    // A stored 0 means the datatype's group had no properties and was never
                    // written, so a property pointing to it is skipped.
                    if((mapOaNames.ContainsKey(nform) && mapOaNames[nform] == 0) || (mapDataTypes.ContainsKey(nform) && mapDataTypes[nform] == 0))
                        return;
                    // Records the datatype as used. With a schema selection active, only
                    // non-conceptual owners count.
                    if(schema_auswahl.Length == 0 || (!o.IstKonzeptionell() && !usedDataTypes.Contains(nform))) {
                        usedDataTypes.Add(nform);
                    }
                }
                else {
                    return;
                }
            }
        
            // Property GUIDs are keyed 'Type:Property', so one property name on two types gets two
            // GUIDs, while repeated calls for the same pair reuse one.
            if(dictEig == null) dictEig = new SortedDictionary<String, String>();

            string oa = o.GibName();
            string fmt = oa + ":" + pname;
            if(!dictEig.ContainsKey(fmt))
                dictEig.Add(fmt, Guid.NewGuid().ToString());

            string guid = dictEig[fmt];

            sb.AppendLine(indent + "<property>");
            sb.AppendLine(indent + indent + "<guid>" + guid + "</guid>");
            sb.AppendLine(indent + indent + "<status>active</status>");
            sb.AppendLine(indent + indent + "<dateOfCreation>" + timestamp + "</dateOfCreation>");
            sb.AppendLine(indent + indent + "<dateOfActivation>" + timestamp + "</dateOfActivation>");
            sb.AppendLine(indent + indent + "<dateOfRevision>" + timestamp + "</dateOfRevision>");
            sb.AppendLine(indent + indent + "<dateOfVersion>" + timestamp + "</dateOfVersion>");
            sb.AppendLine(indent + indent + "<versionNumber>1</versionNumber>");
            sb.AppendLine(indent + indent + "<revisionNumber>1</revisionNumber>");
            sb.AppendLine(indent + indent + "<relationOfThePropertyIdentifiersInTheInterconnectedDictionaries>");
            sb.AppendLine(indent + indent + indent + "<propertyID>" + guid + "</propertyID>");
            sb.AppendLine(indent + indent + indent + "<interConDictID>http://www.okstra.de/okstra.2.020</interConDictID>");
            sb.AppendLine(indent + indent + "</relationOfThePropertyIdentifiersInTheInterconnectedDictionaries>");
            sb.AppendLine(indent + indent + "<creatorsLanguage>de-DE</creatorsLanguage>");
            sb.AppendLine(indent + indent + "<namesInLanguage>");
            sb.AppendLine(indent + indent + indent + "<name>" + pname + "</name>");
            sb.AppendLine(indent + indent + indent + "<language>de-DE</language>");
            sb.AppendLine(indent + indent + "</namesInLanguage>");
            sb.AppendLine(indent + indent + "<definitionsInLanguage>");
            sb.AppendLine(indent + indent + indent + "<definition>Definition von " + pname + "</definition>");
            sb.AppendLine(indent + indent + indent + "<language>de-DE</language>");
            sb.AppendLine(indent + indent + "</definitionsInLanguage>");
            // Links the property to its group by the type's GUID. dictOart must already hold the
            // type name, as Verarbeite ensures, or the indexer throws.
            sb.AppendLine(indent + indent + "<groupOfProperties>" + dictOart[oa] + "</groupOfProperties>");
            sb.AppendLine(indent + indent + "<countryOfUse>DE</countryOfUse>");
            sb.AppendLine(indent + indent + "<countryOfOrigin>DE</countryOfOrigin>");
            sb.AppendLine(indent + indent + "<physicalQuantity>");
            sb.AppendLine(indent + indent + indent + "<siUnit>ohne</siUnit>");
            sb.AppendLine(indent + indent + indent + "<language>de-DE</language>");
            sb.AppendLine(indent + indent + "</physicalQuantity>");
            sb.AppendLine(indent + indent + "<dimension>without</dimension>");
        
            // Maps the profile type to an ISO data type. Instanz keeps the value chosen above, and
            // unlisted types fall to 'unknown'.
            switch(e.GibTyp()) {
                case eTyp.Bool:
                    datatype = "boolean";
                    break;
                case eTyp.xKey:
                case eTyp.Schluessel:
                    datatype = "integer";
                    break;
                case eTyp.Real:
                case eTyp.xVergleichswert:
                    datatype = "real";
                    break;
                case eTyp.ZEICHENKETTE:
                    datatype = "string";
                    break;
                case eTyp.Datetime:
                    // A unit code of 137 selects 'time'; every other unit gives 'date'.
                    datatype = (int)e.GibEinheit() == 137 ? "time" : "date";
                    break;
                case eTyp.Blob:
                    datatype = "string";
                    break;
                case eTyp.Instanz:
                    break;
                default:
                    datatype = "unknown";
                    break;
            }
        
            sb.AppendLine(indent + indent + "<dataType>" + datatype + "</dataType>");
            sb.AppendLine(indent + indent + "<dynamicProperty>no</dynamicProperty>");
        
            // Collects the value lists to write. An identifier property takes the key table's
            // identifiers. A non-association takes the property's own table values. An association
            // takes every long-text value list of its target.
            if(isenum) {
                List<AnyType> langs = new List<AnyType>();
                int lbelegt = -1;
                bool hasdiffer = false;
                AnyType at = null;
                if(e.IstKennung()) {
                    at = nenum.GibKennungen();
                    langs.Add(at);
                    lbelegt = at.GibAnzahl();
                }
                else if(ptype != eTyp.Instanz) {
                    at = e.GibTabellenwerte();
                    langs.Add(at);
                    lbelegt = at.GibAnzahl();
                }
                else {
                    // Each long-text property contributes one list. lbelegt becomes the largest
                    // count and hasdiffer is set when counts disagree: counts 5, 5, 4 give lbelegt
                    // 5 and a warning. at is the first list and drives the value loop.
                    foreach(Eigenschaft q in nenum.GibEigenschaften(true)) {
                        if(q.IstLangtext()) {
                            langs.Add(q.GibTabellenwerte());
                        }
                    }
                    foreach(AnyType at2 in langs) {
                        if(at == null) at = at2;
                        if(lbelegt == -1)
                            lbelegt = at2.GibAnzahl();
                        else {
                            int anzahl = at2.GibAnzahl();
                            if(anzahl != lbelegt)
                                hasdiffer = true;
                            if(anzahl > lbelegt)
                                lbelegt = anzahl;
                        }
                    }
                    if(hasdiffer) {
                        Umgebung.Melde(-1, "Langtexte bei Eigenschaft " + pname + " sind nicht plausibel. Anzahlen sind verschieden.", eMeldTyp.WARNUNG);
                    }
                }
                // Values are written only when the lead list has entries and holds text.
                if(at != null && !at.IstUnbelegt() && at.GibTyp() == eTyp.ZEICHENKETTE) {
                    string lg;
                    string trenn = "";
                    bool hasTexts = langs.Count > 1;
                    bool quote = hasTexts;
                    Enumerator item = at.GibEnumerator();
                    int index = 0;
                    for(; !item.IstBeendet(); item.Weiter()) {
                        lg = "";
                        trenn = "";
                        string keyT = item.GibObjekt<string>();
                        // With more than one list, each row joins the entries at the same index,
                        // quoted and comma-separated: lists ['A'] and ["it's"] give 'A', 'it''s'.
                        // Single quotes are doubled before XML escaping, and & is replaced first
                        // so the &lt; and &gt; entities are not escaped again.
                        if(hasTexts) {
                            lg += (trenn + "'" + keyT.Replace("'", "''").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "'");
                            trenn = ", ";
                            bool first = true;
                            foreach(AnyType at2 in langs) {
                                // The first list is the one being enumerated, so its value is
                                // already in lg.
                                if(first) {
                                    first = false;
                                }
                                else {
                                    keyT = at2.GibBei<string>(index);
                                    lg += (trenn + "'" + keyT.Replace("'", "''").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "'");
                                }
                            }
                        }
                        else {
                            // With a single list quote is false, so the value is written bare and
                            // only XML-escaped.
                            lg = quote ? "'" + keyT.Replace("'", "''") : keyT;
                            lg = lg.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                            if(quote)
                                lg += "'";
                        }
                        sb.AppendLine(indent + indent + "<listOfPossibleValuesInLanguage>");
                        sb.AppendLine(indent + indent + indent + "<possibleValue>" + lg + "</possibleValue>");
                        sb.AppendLine(indent + indent + indent + "<language>de-DE</language>");
                        sb.AppendLine(indent + indent + "</listOfPossibleValuesInLanguage>");
                        // index follows the enumerator position, so GibBei reads the matching
                        // entry from the other lists.
                        ++index;
                    }
                    // Releases the enumerator; the line below releases the lead list.
                    item.Vernichte();
                }
                if(at != null) at.Vernichte();
            }
            sb.AppendLine(indent + "</property>");
        }

        /// <summary>
        /// Adds every conceptual datatype reachable from oa through association properties to
        /// test_types, depth first, skipping artificial and implicit properties. A name already
        /// listed is not followed again, which ends recursion on cycles: X→A→B→A adds A and B, then
        /// stops because A is listed.
        /// </summary>
        private void scanForDatatype(Objektart oa, ref List<string> test_types) {
            ArrayList eigs = oa.GibEigenschaften(true);
            foreach(Eigenschaft ep in eigs) {
                if(ep.IstKuenstlich() || ep.IstImplizit())
                    continue;
                if(ep.GibTyp() == eTyp.Instanz) { 
                    Objektart dtyp = ep.GibAssoziation();
                    
                    if(dtyp.IstKonzeptionell() && !test_types.Contains(dtyp.GibName())) {
                        test_types.Add(dtyp.GibName());
                        scanForDatatype(dtyp, ref test_types);
                  }
               }
            }
        }

        /// <summary>
        /// Runs the local export and ignores the file argument. Property mode uses a fixed path;
        /// server mode derives its names from the profile's own file. Writers are opened up front
        /// and object types are grouped by schema in two sorted lists. Key tables, then the
        /// remaining types, go through Verarbeite, and the buffered builders are appended before
        /// the footers. Returns res unchanged.
        /// </summary>
        private ArrayList exportiere(String file, Profil profil, bool bKompakt, bool bVerbose, ArrayList res)
        {
            // Aktiviere in KompFaBuA, um Merkmale für OKSTRA2 zu erzeugen
            if (okstra2merkmale) {
                file = @"E:\Entwicklung\BIMKZ\OKSTRA2Merkmale\okstra2merkmale.xml";
            }
            else {
                file = (profil != null ? profil.GibDateiname() : null);
            }

            // An invalid path leaves fi null because the exception is swallowed; the checks below
            // then work on the unchanged file string.
            FileInfo fi = null;
            try {
                fi = file != null ? new FileInfo(file) : null;
            }
            catch (Exception x) {
                string msg = x.Message;
            }

            StreamWriter sw = null;
            StreamWriter sw_gi = null;
            StreamWriter sw_map = null;

            const string indent = "   ";

            // Property mode writes a single UTF-8 file. The run stops without output if no name is
            // left or the user declines to overwrite an existing file.
            if (okstra2merkmale) {
                if (fi != null && fi.Directory.Exists) {
                    file = fi.DirectoryName + @"\okstra2merkmale.xml";
                }

                if (file == null || file.Trim().Length == 0 || (System.IO.File.Exists(file) && OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Wollen Sie die Datei überschreiben?", "Datei existiert", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.DialogResult.No) == System.Windows.Forms.DialogResult.No)) {
                    return res;
                }

                sw_map = new StreamWriter(file, false, System.Text.Encoding.UTF8);
                timestamp = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", new System.Globalization.CultureInfo("de-DE"));
                writeHeader(sw_map, null, indent, fi.DirectoryName);
            }
            else {
                // Server mode places a fixed FeatureTypes file name in the profile's directory.
                // Only this file is checked for overwriting; the other four are derived from it
                // and overwritten without asking.
                if (fi!=null && fi.Directory.Exists) {
                    file = fi.DirectoryName + @"\" + "XtraSrvConfig_FeatureTypes-gen.inc.xml";
                }
                if (file == null || file.Trim().Length == 0 || (System.IO.File.Exists(file) && OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Wollen Sie die Dateien überschreiben?", "Datei existiert", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.DialogResult.No) == System.Windows.Forms.DialogResult.No)) {
                    return res;
                }

                sw = new StreamWriter(file, false, System.Text.Encoding.UTF8);

                // Sibling names come from replacing 'FeatureTypes' anywhere in the path.
                // '...FeatureTypes-gen.inc.xml' becomes '...Geoindexes-gen.inc.xml' and
                // '...Mapping-gen.inc.xml', and for the key table lists
                // '...Keytables_fixed-gen.txt' and '...Keytables_free-gen.txt'.
                string gi_file = file.Replace("FeatureTypes", "Geoindexes");
                sw_gi = new StreamWriter(gi_file, false, System.Text.Encoding.UTF8);

                string map_file = file.Replace("FeatureTypes", "Mapping");
                sw_map = new StreamWriter(map_file, false, System.Text.Encoding.UTF8);

                string kt_f_file = file.Replace("FeatureTypes", "Keytables_fixed").Replace(".inc.xml",".txt");
                sw_kf = new StreamWriter(kt_f_file, false, System.Text.Encoding.UTF8);

                string kt_u_file = file.Replace("FeatureTypes", "Keytables_free").Replace(".inc.xml", ".txt");
                sw_ku = new StreamWriter(kt_u_file, false, System.Text.Encoding.UTF8);
                // The key table lists use bare LF line ends, unlike the XML files.
                sw_kf.NewLine = sw_ku.NewLine = "\n";

                writeHeader(sw, profil, indent, "");
                writeHeader(sw_gi, profil, indent, "");
                writeHeader(sw_map, profil, indent, "");
            }

            string schemaname = "";

            // These three collections are reset for each export; the GUID caches are not.
            if (mapOaNames == null) mapOaNames = new SortedDictionary<String, int>();
            else mapOaNames.Clear();


            if (mapDataTypes == null) mapDataTypes = new SortedDictionary<String, int>();
            else mapDataTypes.Clear();

            if (usedDataTypes == null) usedDataTypes = new HashSet<string>();
            else usedDataTypes.Clear();

            // test_types names the types to process in property mode. filteredOAs and kts are
            // SortedLists keyed by schema name, each value an ArrayList of that schema's types, so
            // schemas are visited later in key order.
            List<string> test_types = new List<string>();
            SortedList filteredOAs = new SortedList();
            SortedList kts = new SortedList();

            Oklabi_NET.Version version = profil.GibVersion();
            bool isOkstra2 = eModellierung.OKSTRA2.Equals(version.GibModellierung());
            // abstract_refs is shared by every writer in this run, so each link table mapping,
            // join, virtual table and datatype block is emitted only once.
            HashSet<string> abstract_refs = new HashSet<string>();

            try {
                Enumerator objektarten = profil.GibObjektarten();
                StringBuilder ddl = null;

                while (objektarten.MoveNext()) {
                    Objektart oart = (Objektart)objektarten.Current;
                    schemaname = oart.GibSchemaname();

                    // With a schema selection, types of the selected schemas are listed, and the
                    // reachable datatypes of every type are added as well.
                    if (schema_auswahl.Length > 0) {
                        if (schema_auswahl.Contains("|" + schemaname + "|")) {
                            test_types.Add(oart.GibName());
                        }

                        scanForDatatype(oart, ref test_types);
                    }

                    if (oart.IstSchluesseltabelle()) {
                        // Key tables go to kts, except Linienfunktion under OKSTRA2 modelling.
                        // Other types go to filteredOAs, except, under OKSTRA2, those in
                        // S_Geometrieschema and the type direct_position.
                        if (!isOkstra2 || !"Linienfunktion".Equals(oart.GibName())) { // nur ein Datentyp in OKSTTRA2
                            if (kts.ContainsKey(schemaname)) {
                                (kts[schemaname] as ArrayList).Add(oart);
                            }
                            else {
                                ArrayList filtrate = new ArrayList();
                                filtrate.Add(oart);
                                kts.Add(schemaname, filtrate);
                            }
                        }
                    }
                    else if (!isOkstra2 || (!"S_Geometrieschema".Equals(schemaname) && !"direct_position".Equals( oart.GibName()))) {  // in OKSTRA2 haben die drei Attribute Datentyp PunktListe
                        if (filteredOAs.ContainsKey(schemaname)) {
                            (filteredOAs[schemaname] as ArrayList).Add(oart);
                        }
                        else {
                            ArrayList filtrate = new ArrayList();
                            filtrate.Add(oart);
                            filteredOAs.Add(schemaname, filtrate);
                        }
                    }
                }

                    // Property mode aliases the Datentypen group under ZZZDatentypen, which
                    // normally sorts last, so datatypes are visited twice. The first visit, under
                    // Datentypen, is silent and records buffer sizes; the second, at the end,
                    // produces output.
                    if(okstra2merkmale) {
                        if (filteredOAs.ContainsKey("Datentypen")) {
                            filteredOAs["ZZZDatentypen"] = filteredOAs["Datentypen"];
                        }
                    }
                    else {
                        // write prelude of FeatureTypes
                        sw.WriteLine("<FeatureTypes xmlns=\"http://www.interactive-instruments.de/namespaces/XtraServer\">");
                        sw.WriteLine("");

                        sw_map.WriteLine("<FeatureTypes xmlns=\"http://www.interactive-instruments.de/namespaces/XtraServer\">");
                        sw_map.WriteLine("");

                        sw.WriteLine(indent + "<!-- Schluesseltabellen: -->");
                        sw_map.WriteLine(indent + "<!-- Schluesseltabellen: -->");

                        sw_gi.WriteLine("<GeoIndexes xmlns=\"http://www.interactive-instruments.de/namespaces/XtraServer\">");
                        sw_gi.WriteLine("");

                        // write the AbstractFeature type
                        ddl = new StringBuilder();

                        ddl.AppendLine(indent + "<!-- AbstractFeature -->");
                        ddl.AppendLine(indent + "<FeatureType>");
                        ddl.AppendLine(indent + indent + "<Name>gml:AbstractFeature</Name>");
                        ddl.AppendLine(indent + indent + "<PGISFeatureTypeImpl logging=\"false\" useTempTable=\"false\">");
                    }

                    // allLists lets property mode process every type. It turns false only when a
                    // schema selection exists, and then only types in test_types are processed.
                    bool allLists = true;
                    bool writeNonKT = false;

                    if(!okstra2merkmale) {
                        test_types.Add("Abschnitt");
                        test_types.Add("Ast");
                        test_types.Add("Netzknoten");
                        test_types.Add("Nullpunkt");
                        test_types.Add("Strasse");
                    }
                    else if (schema_auswahl.Length == 0) {
                        test_types.Add("Bauwerk");
                        test_types.Add("Bruecke");
                        test_types.Add("Teilbauwerk");
                        test_types.Add("Strassenklasse");
                        test_types.Add("Strassenbezeichnung");
                        test_types.Add("Strasse");
                        test_types.Add("Status_Spannungsrisskorrosion");
                        test_types.Add("Lager");
                        test_types.Add("Gruendung");
                    }
                    else {
                        allLists = false;
                    }

                    // am gathers AdditionalMappings in server mode and property elements in
                    // property mode; vt gathers virtual table definitions. Both reach the mapping
                    // file after the direct entries.
                    StringBuilder am = new StringBuilder();
                    StringBuilder vt = new StringBuilder();
                    System.Collections.IDictionaryEnumerator it;

                    it = kts.GetEnumerator();
                    while (it.MoveNext()) {
                        System.Collections.IEnumerator list = (it.Value as ArrayList).GetEnumerator();
                        while(list.MoveNext()) {
                            // Key tables come first. Each gets a FeatureType entry and
                            // AbstractFeature table entries, then a full mapping through
                            // Verarbeite.
                            var oart = (Objektart)(list.Current);

                            if (!okstra2merkmale) {
                                // write FeatureType entry
                                sw.WriteLine(indent + "<FeatureType supportedSRSs=\"srslistWFS\">");
                                sw.WriteLine(indent + indent + "<Name>okstra:" + oart.GibName() + "</Name>");
                                sw.WriteLine(indent + "</FeatureType>");

                                ddl.AppendLine(indent + indent + indent + "<Table table_name=\"" + oart.GibName().ToLower() + "\" oid_col=\"oid\" target=\"\"/>");
                                // gml:id is built as '<table>.' || oid, e.g. 'strasse.' ||
                                // $T$.oid, the same form SchreibeRelation writes for xlink:href
                                // values.
                                ddl.AppendLine(indent + indent + indent + "<Table table_name=\"" + oart.GibName().ToLower() + "\" value=\"'" + oart.GibName().ToLower() + ".' || $T$.oid\" target=\"@gml:id\"/>");
                                ddl.AppendLine("");
                            }

                            // In property mode a key table is processed only if writeNonKT is set
                            // and the type is listed or allLists holds. Each Verarbeite call
                            // starts with empty path lists.
                            if (!okstra2merkmale || writeNonKT && (test_types.Contains(oart.GibName()) || allLists)) {
                                Verarbeite(profil, oart, new List<Eigenschaft>(), new List<Objektart>(), abstract_refs, bKompakt, bVerbose, sw_map, sw_gi, am, vt, indent, indent + indent, false);
                            }
                        }
                    }

                    if (!okstra2merkmale) { 
                        // write FeatureTypes footer
                        sw.WriteLine("");
                        sw.WriteLine(indent + "<!-- Objektarten: -->");
                        sw_gi.WriteLine(indent + "<!-- Objektarten: -->");
                    }

                    it = filteredOAs.GetEnumerator();
                    string lastschema = "";
                    bool silent = false;
                    // Schemas whose names contain Datentypen get no FeatureType entries. In
                    // property mode silent is true only for the exact key Datentypen, and false
                    // for ZZZDatentypen and every other schema.
                    while (it.MoveNext()) {
                        schemaname = it.Key.ToString();
                        if (!schemaname.Contains("Datentypen")) {
                            if (!okstra2merkmale) sw.WriteLine(indent + "<!-- Schema: " + schemaname + " -->");
                            else silent = false;
                        } else if (okstra2merkmale)
                            silent = schemaname.Equals("Datentypen");

                        IEnumerator ilist = (it.Value as ArrayList).GetEnumerator();
                        while (ilist.MoveNext()) { // iterate Klassen
                            Objektart oart = (Objektart)ilist.Current;

                            if (!schemaname.Contains("Datentypen")) {
                                if (!okstra2merkmale) {
                                    // write FeatureType entry
                                    sw.WriteLine(indent + "<FeatureType supportedSRSs=\"srslistWFS\">");
                                    sw.WriteLine(indent + indent + "<Name>okstra:" + oart.GibName() + "</Name>");
                                    sw.WriteLine(indent + "</FeatureType>");

                                    ddl.AppendLine(indent + indent + indent + "<Table table_name=\"" + oart.GibName().ToLower() + "\" oid_col=\"oid\" target=\"\"/>");
                                    ddl.AppendLine(indent + indent + indent + "<Table table_name=\"" + oart.GibName().ToLower() + "\" value=\"'" + oart.GibName().ToLower() + ".' || $T$.oid\" target=\"@gml:id\"/>");
                                    ddl.AppendLine("");
                                }

                                // One GeoIndex is written per explicit geometry (Zeiger) property of a type
                                // with geometry, with id gidx_<OID>_<property>. The schema comment
                                // is written only when the schema differs from the last one that
                                // produced an index.
                                if (!okstra2merkmale && oart.HatGeometrie()) {
                                    // write GeoIndex entries
                                    ArrayList oagi = oart.GibEigenschaften(true);
                                    foreach (Eigenschaft e in oagi) {
                                        if (eTyp.Zeiger.Equals(e.GibTyp())) {
                                            if (!e.IstImplizit() && !e.IstKuenstlich()) {
                                                if (!schemaname.Equals(lastschema)) {
                                                    lastschema = schemaname;
                                                    sw_gi.WriteLine(indent + "<!-- Schema: " + schemaname + " -->");
                                                }

                                                sw_gi.WriteLine(indent + "<!-- Objektart: " + oart.GibName() + " -->");
                                                string id = "gidx_" + oart.GibOID() + "_" + e.GibName();
                                                sw_gi.WriteLine(indent + "<GeoIndex id=\"" + id + "\">");
                                                sw_gi.WriteLine(indent + indent + "<PGISGeoIndexImpl>");
                                                sw_gi.WriteLine(indent + indent + indent + "<PGISGeoIndexFeatures>");
                                                sw_gi.WriteLine(indent + indent + indent + indent + "<PGISFeatureType>okstra:" + oart.GibName() + "</PGISFeatureType>");
                                                sw_gi.WriteLine(indent + indent + indent + indent + "<PGISGeoPropertyName>okstra:" + e.GibName() + "</PGISGeoPropertyName>");
                                                sw_gi.WriteLine(indent + indent + indent + "</PGISGeoIndexFeatures>");
                                                sw_gi.WriteLine(indent + indent + "</PGISGeoIndexImpl>");
                                                sw_gi.WriteLine(indent + "</GeoIndex>");
                                            }
                                        }
                                    }
                                }
                            }

                            // Server mode maps every non-conceptual type as a feature; conceptual
                            // datatypes are mapped only through the properties that use them.
                            // Property mode takes the listed types, or all types.
                            if (okstra2merkmale && (test_types.Contains(oart.GibName()) || allLists) || !okstra2merkmale && !oart.IstKonzeptionell()) {
                                Verarbeite(profil, oart, new List<Eigenschaft>(), new List<Objektart>(), abstract_refs, bKompakt, bVerbose, sw_map, sw_gi, am, vt, indent, indent + indent, silent);
                            }
                        }
                    }

                    objektarten.Vernichte();

                    // Property mode output order: header, then all propertyGroups that Verarbeite
                    // wrote directly, then every buffered property, then the Container close.
                    if (okstra2merkmale) {
                        sw_map.Write(am.ToString());
                        sw_map.WriteLine("</Container>");
                    }
                    else {
                        // write FeatureTypes footer
                        sw.WriteLine("");
                        sw.WriteLine("</FeatureTypes>");

                        // write GeoIndexes footer
                        sw_gi.WriteLine("");
                        sw_gi.WriteLine("</GeoIndexes>");

                        sw_map.WriteLine("");

                        // The mapping file ends up as direct FeatureType mappings, then the
                        // AbstractFeature type, then the AdditionalMappings and the root close.
                        // The virtual tables follow last, inside an XML comment after the root.
                        ddl.AppendLine(indent + indent + "</PGISFeatureTypeImpl>");
                        ddl.AppendLine(indent + "</FeatureType>");

                        // write mapping definitions
                        sw_map.WriteLine("");
                        sw_map.Write(ddl.ToString());
                        sw_map.WriteLine("");
                        sw_map.Write(am.ToString());

                        // write FeatureTypes footer
                        sw_map.WriteLine("</FeatureTypes>");

                        // write virtual tables for STRINGARRRAYS
                        sw_map.WriteLine("");
                        sw_map.WriteLine("<!-- Virtual Table Definitions");
                        sw_map.Write(vt.ToString());
                        sw_map.WriteLine("-->");
                    }
            }
            catch(Ausnahme e) {
                // An Ausnahme while enumerating leaves a message in the FeatureTypes file; the
                // writers are still closed below.
                if (!okstra2merkmale) sw.WriteLine("Fehler beim Aufzählen der Objektarten. Bitte überprüfen Sie das Protokoll.");
            }

            // The key table writers are also nulled, so the key table methods skip writing when
            // called outside an export.
            if (sw != null) sw.Close();
            if (sw_gi != null) sw_gi.Close();
            if (sw_map != null) sw_map.Close();

            if (sw_ku != null) {
                sw_ku.Close();
                sw_ku = null;
            }
            if (sw_kf != null) {
                sw_kf.Close();
                sw_kf = null;
            }

            return res;
        }

        /// <summary>
        /// Returns true when oa is already in oaList by identifier, and also when either argument
        /// is null; both make Verarbeite treat the type as done.
        /// </summary>
        bool PrüfeObjektart(List<Objektart> oaList, Objektart oa) {
            if (oaList == null || oa == null) return true;

            foreach (Objektart tmpOa in oaList) {
                if (tmpOa.GibIdentifizierer() == oa.GibIdentifizierer()) return true;
            }

            return false;
        }

        /// <summary>
        /// Maps one type. oaList holds the types currently on this call chain, so a type reached
        /// again through base types is skipped; it is removed before returning. Server mode writes
        /// a FeatureType with one Table per simple property and hands associations to
        /// VerarbeiteRelation. Property mode buffers property elements, then decides whether to
        /// emit a group. Returns the last VerarbeiteRelation result, or true.
        /// </summary>
        bool Verarbeite(Profil profil, Objektart oArt, List<Eigenschaft> eigList, List<Objektart> oaList, HashSet<string> abstract_refs, bool bKompakt, bool bVerbose, StreamWriter sw, StreamWriter sw_gi, StringBuilder am, StringBuilder vt, string indent, string indent2, bool silent) {
            bool vollkommen = true;

            if(PrüfeObjektart(oaList, oArt)) {
                return vollkommen;
            }

            oaList.Add(oArt);

            if (okstra2merkmale) {
                string ar = oArt.GibName();
                if (dictOart == null) dictOart = new SortedDictionary<String, String>();
                if (!dictOart.ContainsKey(ar)) dictOart.Add(ar, Guid.NewGuid().ToString());

                // Base types are processed first, so their groups precede this type's group. They
                // share oaList, which stops repeats along the chain, and mapOaNames catches a base
                // that is visited again later on its own.
                List<Objektart> basen = oArt.GibBasisobjektarten();
                foreach (Objektart toa in basen) {
                    Verarbeite(profil, toa, eigList, oaList, abstract_refs, bKompakt, bVerbose, sw, sw_gi, am, vt, indent, indent2, silent);
                }
            }

            string oaName = oArt.GibName();
            string oaFName = oaName.ToLower();

            if (!okstra2merkmale) {
                sw.WriteLine("");
                sw.WriteLine(indent + "<FeatureType>");
                sw.WriteLine(indent2 + "<Name>okstra:" + oaName + "</Name>");
                sw.WriteLine(indent2 + "<PGISFeatureTypeImpl logging=\"false\" useTempTable=\"false\">");
                sw.WriteLine(indent2 + "<Table derivation_pattern=\"incremental\" oid_col=\"oid\" table_name=\"" + oaFName + "\" target=\"\"/>");
            }

            ArrayList eigs = oArt.GibEigenschaften(true);
            StringBuilder map_buffer = new StringBuilder();
            foreach (Eigenschaft ep in eigs)
            {
                // assoziative Enden, Hilfsfelder und implizite Eigenschaften müssen gefiltert werden
                if (ep.IstKuenstlich() || ep.IstImplizit())
                {
                    continue;
                }

                eTyp type = ep.GibTyp();
                // eigList is the property path from the mapped root, with the current property at
                // index 0. It is popped after the switch, and Navigator reads it in
                // VerarbeiteRelation.
                eigList.Insert(0, ep);
                string epName = ep.GibName();
                string epFName = epName.ToLower();

                switch(type)
                {
                    case eTyp.ZEICHENKETTE:
                    case eTyp.Schluessel:
                    case eTyp.Bool:
                    case eTyp.Datetime:
                    case eTyp.Real:
                    case eTyp.Zeiger:
                    case eTyp.xVergleichswert:
                    case eTyp.xKey:
                        if (!okstra2merkmale) {
                            sw.WriteLine("");
                            // Table names are the lowercased type name, column names the
                            // lowercased property name.
                            sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" target=\"okstra:" + epName + "\" value=\"" + epFName + "\"/>");
                        }
                        else {
                            writeProperty(map_buffer, oArt, ep, indent, silent);
                        }
                        break;
                    // Binary (Blob) properties get no server mapping.
                    case eTyp.Blob:
                        if (okstra2merkmale) {
                            writeProperty(map_buffer, oArt, ep, indent, silent);
                        }
                        break;
                    case eTyp.Instanz:
                        if (!okstra2merkmale) {
                            // Only the last association's result is kept in vollkommen.
                            vollkommen = VerarbeiteRelation(profil, oArt, ep, eigList, oaList, abstract_refs, am, vt, bKompakt, bVerbose, sw, sw_gi, indent, indent2);
                        }
                        else {
                            writeProperty(map_buffer, oArt, ep, indent, silent);
                        }
                        break;
                }

                eigList.RemoveAt(0);
            }

            oaList.Remove(oArt);

            bool isConceptional = okstra2merkmale ? oArt.IstKonzeptionell() : false;

            if (!okstra2merkmale) {
                sw.WriteLine(indent2 + "</PGISFeatureTypeImpl>");
                sw.WriteLine(indent + "</FeatureType>");
            }
            else {
                // A type is handled on its first non-silent visit, and conceptual types again on
                // later non-silent visits. With no selection, a datatype seen silently under
                // Datentypen is recorded in mapDataTypes and dropped. Under ZZZDatentypen it
                // enters mapOaNames and is written unless it is used and dropDataTypes is set. A
                // further non-silent visit finds it in mapOaNames and drops it.
                if (!mapOaNames.ContainsKey(oaName) || (isConceptional && !silent)) {
                    bool drop = schema_auswahl.Length > 0;

                    if (!silent) {
                        if (!mapOaNames.ContainsKey(oaName)) mapOaNames.Add(oaName, map_buffer.Length); // Empty <propertyGroup> Elemente vermeiden
                        else if (isConceptional) drop = true;
                    }
                    else if (isConceptional && !mapDataTypes.ContainsKey(oaName)) mapDataTypes.Add(oaName, map_buffer.Length); // Empty <propertyGroup> Elemente vermeiden

                    // With a schema selection, drop starts true and conceptual types stay dropped.
                    // Non-conceptual types overwrite drop: they are dropped only when silent, or
                    // when abstract with dropSuperTypes set.
                    if (isConceptional) {
                        if (!silent && usedDataTypes.Contains(oaName)) {
                            drop |= dropDataTypes;
                        }
                        else if (silent) drop = true;
                    } else drop = silent || (oArt.IstAbstrakt() && dropSuperTypes);

                    // Groups with an empty buffer are never written, which is why a stored length
                    // of 0 also suppresses properties pointing to that type.
                    if (!drop && map_buffer.Length > 0) {
                        writePropertyGroup(sw, oArt, indent);
                        am.Append(map_buffer.ToString());
                    }
                }
            }

            return vollkommen;
        }

        /// <summary>
        /// Maps one association property of oArt to every allowed target type, choosing the writer
        /// by the target's kind. Inverse roles under ISO19109 modelling and associations into a
        /// Geometrieschema under OKSTRA2 are skipped. Always returns true.
        /// </summary>
        bool VerarbeiteRelation(Profil profil, Objektart oArt, Eigenschaft prop, List<Eigenschaft> eigList, List<Objektart> oArtList, HashSet<string> abstract_refs, StringBuilder am, StringBuilder vt, bool bKompakt, bool bVerbose, StreamWriter sw, StreamWriter sw_gi, string indent, string indent2)
        {
            Oklabi_NET.Version ver = oArt.GibVersion();
            if(ver.GibModellierung() == eModellierung.ISO19109 && prop.IstInvers())
                return true;


            Objektart oa = prop.GibAssoziation();
            if(ver.GibModellierung() == eModellierung.OKSTRA2 && oa.GibSchemaname().Contains("Geometrieschema"))
                return true;

            // walk the iterator until Eigenschaft is found
            Eigenschaft metaProp = null;
            // Navigator builds an enumerator for the current property path. When prop lies on it,
            // permission checks use the path; otherwise they use the single property.
            Enumerator iter = Navigator.GibEigenschaftsEnumerator(eigList, profil, out metaProp);

            // returns true, if the property is in the metaProperty path
            bool hasIter = Navigator.IstInEnumerator(iter, prop, eigList);
            string propName = prop.GibName();

            List<Objektart> validOArts = new List<Objektart>();
            ArrayList SubTypes = new ArrayList();

            List<string> historienVerweise = new List<string>();
            historienVerweise.Add("hat_Vorgaenger_hist_Objekt");
            historienVerweise.Add("hat_Nachfolger_hist_Objekt");

            // For the two history links only the owning type is taken as target. Other properties
            // take the target type, first in the list when allowed, plus all of its subclasses.
            if (historienVerweise.Contains(propName)) { // Ausnahmen
                SubTypes.Add(prop.GibObjektart());
            }
            else
            {
                Navigator.GibAlleUnterklassen(oa, ref SubTypes);
                if (profil.IstZugelassen(oa) && (hasIter ? profil.IstZugelassen(oa, iter) : profil.IstZugelassen(oa, prop)))
                {
                    SubTypes.Insert(0, oa);
                }
            }

            // Every candidate is checked again, so the forced owner type and each subclass pass
            // only when the profile allows them.
            foreach (Objektart toa in SubTypes)
            {
                if (profil.IstZugelassen(toa) && (hasIter ? profil.IstZugelassen(toa, iter) : profil.IstZugelassen(toa, prop)))
                {
                    validOArts.Add(toa);
                }
            }

            foreach (Objektart toa in validOArts)
            {
                if (toa.IstSchluesseltabelle()) {
                    if (toa.IstErweiterbar())
                        SchreibeSchlüsseltabelleRelation(toa, prop, "", abstract_refs, sw, am, vt, indent, indent2);
                    else
                        SchreibeSchlüsseltabelle(toa, prop, "", abstract_refs, sw, am, vt, indent, indent2);
                }
                else if (toa.IstKonzeptionell()) {
                    // Each datatype walk starts with a fresh recursion map at level 0.
                    SortedDictionary<String, int> recursion_level = new SortedDictionary<String, int>();
                    SchreibeDatentyp(profil, oArt, toa, prop, 0, "", historienVerweise, abstract_refs, sw, true, sw_gi, am, vt, indent, indent2, recursion_level);
                }
                else
                {
                    SchreibeRelation(toa, prop, "", historienVerweise, abstract_refs, sw, am, indent, indent2);
                }
            }

            return true;
        }

        /// <summary>
        /// Maps an association to feature type oa through the link table zwischentab, filtered by
        /// role = property name and ordered by seqnr. target prefixes the target path. Entries
        /// shared by all targets of one owner and role are written only once, through
        /// abstract_refs.
        /// </summary>
        private void SchreibeRelation(Objektart oa, Eigenschaft prop, string target, List<string> nlist, HashSet<string> abstract_refs, StreamWriter sw, StringBuilder am, string indent, string indent2)
        {
            string oaName = oa.GibName();
            string oaFName = oaName.ToLower();
            string epName = prop.GibName();
            string epFName = epName.ToLower();
            string subName = prop.GibAssoziation().GibName();
            string target_pname = prop.GibObjektart().GibName();

            if (!okstra2merkmale)
                sw.WriteLine("");

            // Direct form, used for the forced history links and for a target equal to the
            // association's own type: href '<table>.' || oid, a constant Objektklasse, and a join
            // from the target table through zwischentab back to the owner.
            if (nlist.Contains(epName) || subName == oaName) // ein inhomogene Liste oder ein oa-Ast-Verhältnis (also ein int oa_ast_breite_sbl;)
            {
                if (!okstra2merkmale) {
                    sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" target=\"" + target + "okstra:" + epName + "/@xlink:href\" value=\"'" + oaFName + ".' || $T$.oid\"/>");
                    sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" target=\"" + target + "okstra:" + epName + "/@Objektklasse\" value=\"" + oaFName + "\" value_type=\"constant\"/>");
                    sw.WriteLine(indent2 + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:rid)::zwischentab[$T$.role='" + epName + "'][*A:$T$.seqnr]/ref(id:oid)::" + target_pname.ToLower() + "\" target=\"" + target + "okstra:" + epName + "\"/>");
                    sw.WriteLine(indent2 + "<AssociationTarget object_ref=\"okstra:" + oaName + "\" target=\"" + target + "okstra:" + epName + "\"/>");
                }
            } else {  // eine Relation innerhalb eines Datenbankschema
                // Example: role hat_X from owner Abschnitt with empty target gives rel
                // zwischentab[$T$.role='hat_X'] and target_name okstra:hat_X. The generic entries
                // take href from the link row as target || '.' || rid and point at
                // gml:AbstractFeature, so one set serves all subtypes.
                string rel = "zwischentab[$T$.role='" + epName + "']";
                string target_name = target + "okstra:" + epName;

                string refEntry = target_pname + rel + target_name;

                if( !abstract_refs.Contains(refEntry) ) {
                    abstract_refs.Add( refEntry );
                    if (!okstra2merkmale) {
                        sw.WriteLine(indent2 + "<Table oid_col=\"id\" table_name=\"" + rel + "\" target=\"" + target_name + "\"/>");
                        sw.WriteLine(indent2 + "<Table table_name=\"" + rel + "[*A:$T$.seqnr]\" target=\"" + target + "okstra:" + epName + "/@xlink:href\" value=\"$T$.target || '.' || $T$.rid\"/>");
                        sw.WriteLine(indent2 + "<Table table_name=\"" + rel + "[*A:$T$.seqnr]\" target=\"" + target + "okstra:" + epName + "/@Objektklasse\" value=\"target\"/>");
                        sw.WriteLine(indent2 + "<AssociationTarget object_ref=\"gml:AbstractFeature\" target=\"" + target_name + "\"/>");
                    }
                }

                if (!okstra2merkmale) {
                    // The owner join is deduplicated by its full text.
                    string ajoin = indent2 + "<Join axis=\"parent\" join_path=\"" + rel + "[*A:$T$.seqnr]/ref(id:oid)::" + prop.GibObjektart().GibName().ToLower() + "\" target=\"" + target_name + "\"/>";

                    if (!abstract_refs.Contains(ajoin)) {
                        abstract_refs.Add(ajoin);
                        sw.WriteLine(ajoin);
                        sw.WriteLine("");
                    }

                    // One join per target type follows. For a conceptual owner it goes into am,
                    // inside that datatype's AdditionalMappings block; otherwise it goes straight
                    // into the mapping.
                    if (prop.GibObjektart().IstKonzeptionell())
                    {
                        am.AppendLine(indent2 + indent + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:rid)::" + rel + "\" target=\"" + target_name + "/gml:AbstractFeature\"/>");
                    }
                    else {
                        sw.WriteLine(indent2 + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:rid)::" + rel + "\" target=\"" + target_name + "/gml:AbstractFeature\"/>");
                    }
                }
            }
        }

        /// <summary>
        /// Maps a property pointing to an extensible key table as a reference to the key table's
        /// rows, and lists 'Owner property KeyTable' in the open key table file.
        /// </summary>
        private void SchreibeSchlüsseltabelleRelation(Objektart oa, Eigenschaft prop, string target, HashSet<string> abstract_refs, StreamWriter sw, StringBuilder am, StringBuilder vt, string indent, string indent2) {
            string oaName = oa.GibName();
            string oaFName = oaName.ToLower();
            string epName = prop.GibName();
            string epFName = epName.ToLower();

            string target_pname = prop.GibObjektart().GibName().ToLower();
            string rel = "";

            if (sw_ku != null && !okstra2merkmale) {
                sw_ku.WriteLine(prop.GibObjektart().GibName() + " " + epName + " " + oaName);
            }

            // Multi-valued properties are read through a virtual table over the array column. For
            // example, owner Strasse with property Lage gives rel
            // $vrt_strasse_lage$[*A:$T$.seqnr]/ref(fid:oid):: and one vrt_strasse_lage definition
            // per run.
            if (prop.IstMehrwertig()) {
                rel = "$vrt_" + target_pname + "_" + epName.ToLower() + "$[*A:$T$.seqnr]/ref(fid:oid)::";

                if (!abstract_refs.Contains(rel)) {
                    abstract_refs.Add(rel);
                    if (!okstra2merkmale) {
                        SchreibeVirtuelleTabelle(target_pname, epName.ToLower(), vt, indent2, indent);
                    }
                }
            }

            // A conceptual owner writes into am with href $T$.oid; a feature owner writes into the
            // mapping with href '<keytable>.' || oid. Both join from the key table's oid to the
            // owner's property column, through rel when multi-valued.
            if (prop.GibObjektart().IstKonzeptionell()) {
                if (!okstra2merkmale) {
                    am.AppendLine(indent2 + indent + "<Table table_name=\"" + oaFName + "\" target=\"" + target + "okstra:" + epName + "/@xlink:href\" value=\"$T$.oid\"/>");
                    am.AppendLine(indent2 + indent + "<Table table_name=\"" + oaFName + "\" target=\"" + target + "okstra:" + epName + "/@Objektklasse\" value=\"" + oaFName + "\" value_type=\"constant\"/>");
                    am.AppendLine(indent2 + indent + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:" + epFName + ")::" + rel + target_pname + "\" target=\"" + target + "okstra:" + epName + "\"/>");
                    am.AppendLine(indent2 + indent + "<AssociationTarget object_ref=\"okstra:" + oaName + "\" target=\"" + target + "okstra:" + epName + "\"/>");
                }
            }
            else {
                if (!okstra2merkmale) {
                    sw.WriteLine("");
                    sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" target=\"" + target + "okstra:" + epName + "/@xlink:href\" value=\"'" + oaFName + ".' || $T$.oid\"/>");
                    sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" target=\"" + target + "okstra:" + epName + "/@Objektklasse\" value=\"" + oaFName + "\" value_type=\"constant\"/>");
                    sw.WriteLine(indent2 + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:" + epFName + ")::" + rel + target_pname + "\" target=\"" + target + "okstra:" + epName + "\"/>");
                    sw.WriteLine(indent2 + "<AssociationTarget object_ref=\"okstra:" + oaName + "\" target=\"" + target + "okstra:" + epName + "\"/>");
                }
            }
        }

        /// <summary>
        /// Maps a conceptual datatype oa reached through prop. At level 0 it writes the link from
        /// the owner. The first time the datatype appears in the run (abstract_refs key
        /// '&lt;Name&gt;-additional'), it opens an AdditionalMappings block in am and maps its
        /// properties there. recursion counts visits per name within one walk. Nested datatypes are
        /// linked from the block and get their own blocks afterwards.
        /// </summary>
        private void SchreibeDatentyp(Profil profil, Objektart oArt, Objektart oa, Eigenschaft prop, int level, string target, List<string> nlist, HashSet<string> abstract_refs, StreamWriter sw, bool writeMappings, StreamWriter sw_gi, StringBuilder am, StringBuilder vt, string indent, string indent2, SortedDictionary<String, int> recursion) {
            string oaName = oa.GibName();
            if (recursion.ContainsKey(oaName)) {
                recursion[oaName]++;
            }
            else {
                recursion.Add(oaName, 1);
            }

            // recursion is never decremented, so a datatype reached twice in one walk, by a cycle
            // or by two sibling properties, is mapped once.
            if (recursion[oaName] > 1) { // no dummy mappings!
                return;
            }

            string oaFName = oaName.ToLower();
            string epName = prop.GibName();
            

            string addtype = oaName + "-additional";
            bool newType = false;

            // write the Datatype only once at the first level
            if (level == 0) {
                if(oa.IstKonzeptionell() && !abstract_refs.Contains(addtype) && level == 0) {
                    abstract_refs.Add(addtype);
                    newType = true;
                    if(!okstra2merkmale && writeMappings) sw.WriteLine(indent + "<!-- Datentyp: " + oaName + " erstes Auftreten -->");
                }
                else {
                    if(!okstra2merkmale && writeMappings) sw.WriteLine(indent + "<!-- Datentyp: " + oaName + " -->");
                }

                // writeMappings is false for the follow-up calls from the cvts loop, which need
                // only the AdditionalMappings block.
                if(!okstra2merkmale && writeMappings) {
                    sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" oid_col=\"oid\" target=\"okstra:" + epName + "\"/>");
                    sw.WriteLine(indent2 + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:rid)::zwischentab[$T$.role='" + epName + "'][*A:$T$.seqnr]/ref(id:oid)::" + prop.GibObjektart().GibName().ToLower() + "\" target=\"okstra:" + epName + "\"/>");
                }
            }

            if (newType && !okstra2merkmale) {
                am.AppendLine("");
                am.AppendLine(indent + "<AdditionalMappings>");
                am.AppendLine(indent2 + "<RootElementName>okstra:" + oaName + "</RootElementName>");
                am.AppendLine(indent2 + "<Mappings>");
            }

            List<Objektart> cvts = new List<Objektart>();

            bool checkrel;
            // The empty-target Table for the datatype table is written only when no
            // non-association property is left after filtering; any simple property clears
            // checkrel. In property mode checkrel stays true.
            if(newType) {

                // determine if the table entry is required
                checkrel = true;
                {
                    foreach(Eigenschaft prop2 in oa.GibEigenschaften(true)) {
                        if(!prop2.IstImplizit() && !prop2.IstKuenstlich()) {
                            if(!eTyp.Instanz.Equals(prop2.GibTyp()) && oa.IstKonzeptionell() && !okstra2merkmale) {
                                checkrel = false;
                                break;
                            }
                        }
                    }
                }

                if(checkrel) {
                    am.AppendLine(indent2 + indent + "<Table table_name=\"" + oaFName + "\" target=\"\"/>");
                }
            }

            foreach(Eigenschaft prop2 in oa.GibEigenschaften(true)) {
                if(prop2.IstImplizit() || prop2.IstKuenstlich())
                    continue;

                string ttarget = "";

                eTyp type = prop2.GibTyp();
                if(eTyp.Instanz.Equals(type)) {
                    // A conceptual datatype that already has a block is not mapped again here.
                    if(newType || !oa.IstKonzeptionell()) {
                        Objektart oa2 = prop2.GibAssoziation();
                        if(oa2.IstSchluesseltabelle()) {
                            if(oa2.IstErweiterbar()) {
                                SchreibeSchlüsseltabelleRelation(oa2, prop2, ttarget, abstract_refs, sw, am, vt, indent, indent2);
                            }
                            else {
                                SchreibeSchlüsseltabelle(oa2, prop2, ttarget, abstract_refs, sw, am, vt, indent, indent2);
                            }
                        }
                        else if (oa2.IstKonzeptionell()) {
                            if(!profil.IstZugelassen(oa2)) {
                                continue;
                            }
                            // The level+1 call counts the nested datatype in recursion. At level 0
                            // the nested datatype also gets a Table and Join in am and is queued
                            // in cvts.
                            SchreibeDatentyp(profil, oArt, oa2, prop2, level+1, ttarget, nlist, abstract_refs, sw, true, sw_gi, am, vt, indent, indent2, recursion);
                            if (level == 0) {
                                cvts.Add(oa2);
                                string target_name = prop2.GibName();
                                string target_pname = oa2.GibName().ToLower();
                                if (!okstra2merkmale) {
                                    am.AppendLine(indent2 + indent + "<Table table_name=\"" + target_pname + "\" oid_col=\"oid\" target=\"okstra:" + target_name + "\"/>");
                                    am.AppendLine(indent2 + indent + "<Join axis=\"parent\" join_path=\"" + target_pname + "/ref(oid:rid)::zwischentab[$T$.role='" + target_name + "'][*A:$T$.seqnr]/ref(id:oid)::" + oaFName + "\" target=\"okstra:" + target_name + "\"/>");
                                }
                            }
                        }
                        else {
                            ArrayList SubTypes = new ArrayList();
                            List<Objektart> validOArts = new List<Objektart>();
                            string ePropName = prop2.GibName();
                            // Feature targets use the same forced list and subclass filter as
                            // VerarbeiteRelation, checked against prop2 alone.
                            if (nlist.Contains(ePropName)) {
                                SubTypes.Add(prop.GibObjektart());
                            }
                            else {
                                Navigator.GibAlleUnterklassen(oa2, ref SubTypes);
                                if (profil.IstZugelassen(oa2) && profil.IstZugelassen(oa2, prop2)) {
                                    SubTypes.Insert(0, oa2);
                                }

                                foreach (Objektart toa in SubTypes) {
                                    if (profil.IstZugelassen(toa) && profil.IstZugelassen(toa, prop2)) {
                                        validOArts.Add(toa);
                                    }
                                }
                            }

                            foreach (Objektart toa in validOArts) {
                                SchreibeRelation(toa, prop2, ttarget, nlist, abstract_refs, sw, am, indent, indent2);
                            }
                        }
                    }
                }
                else if(oa.IstKonzeptionell()) {
                    // Simple properties of a conceptual datatype become Table entries only inside
                    // a new block.
                    if (!okstra2merkmale && newType) {
                        am.AppendLine(indent2 + indent + "<Table table_name=\"" + oaFName + "\" target=\"" + ttarget + "okstra:" + prop2.GibName() + "\" value=\"" + prop2.GibName().ToLower() + "\"/>");
                    }
                }
                else  {
                    if (!okstra2merkmale && writeMappings) {
                        sw.WriteLine("");
                        sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" target=\"" + ttarget + "okstra:" + prop2.GibName() + "\" value=\"" + prop2.GibName().ToLower() + "\"/>");
                    }

                    // A geometry (Zeiger) property gets a GeoIndex on the feature oArt, with the property
                    // path under it; the id uses oa's OID.
                    if(eTyp.Zeiger.Equals(type) && !okstra2merkmale) {
                        sw_gi.WriteLine(indent + "<!-- Objektart: " + oArt.GibName() + " -->");
                        string id = "gidx_" + oa.GibOID() + "_" + prop2.GibName();
                        sw_gi.WriteLine(indent + "<GeoIndex id=\"" + id + "\">");
                        sw_gi.WriteLine(indent + indent + "<PGISGeoIndexImpl>");
                        sw_gi.WriteLine(indent + indent + indent + "<PGISGeoIndexFeatures>");
                        sw_gi.WriteLine(indent + indent + indent + indent + "<PGISFeatureType>okstra:" + oArt.GibName() + "</PGISFeatureType>");
                        sw_gi.WriteLine(indent + indent + indent + indent + "<PGISGeoPropertyName>" + ttarget + "okstra:" + prop2.GibName() + "</PGISGeoPropertyName>");
                        sw_gi.WriteLine(indent + indent + indent + "</PGISGeoIndexFeatures>");
                        sw_gi.WriteLine(indent + indent + "</PGISGeoIndexImpl>");
                        sw_gi.WriteLine(indent + "</GeoIndex>");
                    }
                }
            }

            if(newType) {
                if (!okstra2merkmale) {
                    am.AppendLine(indent2 + "</Mappings>");
                    am.AppendLine(indent + "</AdditionalMappings>");
                }

                // After the block is closed, each nested datatype gets its own level-0 pass with a
                // fresh recursion map and writeMappings off, so the AdditionalMappings blocks
                // follow one another.
                if(cvts.Count > 0) {
                    foreach(Objektart copa in cvts) {
                        SchreibeDatentyp(profil, oArt, copa, prop, level, "", nlist, abstract_refs, sw, false, sw_gi, am, vt, indent, indent2, new SortedDictionary<String, int>());
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Maps a property pointing to a fixed key table by the key table's identifier value
        /// instead of a reference, and lists 'Owner property KeyTable' in the fixed key table file.
        /// </summary>
        private void SchreibeSchlüsseltabelle(Objektart oa, Eigenschaft prop, string target, HashSet<string> abstract_refs, StreamWriter sw, StringBuilder am, StringBuilder vt, string indent, string indent2) {
            string oaName = oa.GibName();
            string oaFName = oaName.ToLower();
            string epName = prop.GibName();
            // The column defaults to 'kennung' and is replaced by the name of the key table's
            // first identifier property.
            string epFName = "kennung";
            string target_pname = prop.GibObjektart().GibName().ToLower();
            string rel = "";

            // The guard tests the open-list writer, which exportiere opens and closes together
            // with the fixed one.
            if (sw_ku != null && !okstra2merkmale) {
                sw_kf.WriteLine(prop.GibObjektart().GibName()+ " " + epName + " " + oaName);
            }

            if (prop.IstMehrwertig() ) {
                rel = "$vrt_" + target_pname + "_" + epName.ToLower() + "$[*A:$T$.seqnr]/ref(fid:oid)::";

                if(!abstract_refs.Contains(rel)) {
                    abstract_refs.Add(rel);
                    if (!okstra2merkmale) {
                        SchreibeVirtuelleTabelle(target_pname, epName.ToLower(), vt, indent2, indent);
                    }
                }
            }

            foreach (Eigenschaft ep in oa.GibEigenschaften(true)) {
                if (ep.IstKennung()) {
                    epFName = ep.GibName().ToLower();
                    break;
                }
            }

            // Feature owners write to the mapping directly and conceptual owners into am. The join
            // runs from the key table oid to the owner's lowercased property column, through rel
            // when multi-valued.
            if (!prop.GibObjektart().IstKonzeptionell()) {
                if (!okstra2merkmale) {
                    sw.WriteLine("");
                    sw.WriteLine(indent2 + "<Table table_name=\"" + oaFName + "\" oid_col=\"oid\" target=\"" + target + "okstra:" + epName + "\" value=\"" + epFName + "\"/>");
                    sw.WriteLine(indent2 + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:" + epName.ToLower() + ")::" + rel + target_pname + "\" target=\"" + target + "okstra:" + epName + "\"/>");
                }
            }
            else if (!okstra2merkmale) {
                am.AppendLine(indent2 + indent + "<Table table_name=\"" + oaFName + "\" oid_col=\"oid\" target=\"" + target + "okstra:" + epName + "\" value=\"" + epFName + "\"/>");
                am.AppendLine(indent2 + indent + "<Join axis=\"parent\" join_path=\"" + oaFName + "/ref(oid:" + epName.ToLower() + ")::" + rel + target_pname + "\" target=\"" + target + "okstra:" + epName + "\"/>");
            }
        }

        /// <summary>
        /// Adds a PostgreSQL query that unnests array column pname of table poaname into one row
        /// per element. Each row carries the element's 1-based position as seqnr and the owning
        /// row's oid as fid; these are the columns the $vrt_...$ join paths use. For example,
        /// (strasse, lage) yields vrt_strasse_lage.
        /// </summary>
        private void SchreibeVirtuelleTabelle(string poaname, string pname, StringBuilder vt, string indent2, string indent) {
            if (!okstra2merkmale) {
                vt.AppendLine(indent2 + "<VirtualTable name=\"vrt_" + poaname + "_" + pname + "\" query=\"");
                vt.AppendLine(indent2 + indent + "SELECT");
                vt.AppendLine(indent2 + indent2 + "unnest(" + pname + ") AS " + pname + ",");
                vt.AppendLine(indent2 + indent2 + "generate_subscripts(" + pname + ", 1) AS seqnr,");
                vt.AppendLine(indent2 + indent2 + "oid AS fid");
                vt.AppendLine(indent2 + indent + "FROM " + poaname + "\"/>");
            }
        }

        public string Kategorie {
            get { return "Plugins"; }
        }

        public string Beschreibung {
            get { return "Profil ausgeben"; }
        }

        public string Gruppe {
            get { return "Ausgabe"; }
        }

        /// <summary>
        /// The single subgroup string equals the 'Text (Text)' mode that FuehreAus tests in
        /// parms[0].
        /// </summary>
        public string[] Untergruppen {
            get { return new string[] { "Text (Text)" }; }
        }

        public bool Multibestand {
            get { return false; }
        }

        public bool Anzeige {
            get { return anzeige; }
            set { anzeige = value; }
        }

        public bool Sichtbarkeit {
            get { return sichtbarkeit; }
            set { sichtbarkeit = value; }
        }

        /// <summary>
        /// Shares its array with the parameter field, so FuehreAus reads the same values through
        /// either name.
        /// </summary>
        public object[] Parameter {
            get { return parameter; }
            set { parameter = value; }
        }

        public object[] Ergebnis {
            get { return ergebnis; }
            set { ergebnis = value; }
        }
    }
}
