/*
 * Exports an OKLABI data set into a PostgreSQL/PostGIS database as a plugin entered through
 * FuehreAus. FuehreAus reads parameters and settings, opens a connection and takes options from
 * DBAuswahl. It then prepares scripts, the relation, sequence, header and data tables, assigns
 * object ids and calls UebertrageDatenbestand. That method walks the data set in two passes, key
 * tables and enumerations before other Objektarten, creating tables through PrüfeObjektartTabelle
 * and writing object and relation rows through Transfer. With threads, objects are batched into
 * Objektinformation, queued by addNext and drained by Worker threads through processNext;
 * ErstelleIndizes runs deferred indexes and constraints at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using Oklabi_NET;
using OKSTRAWerkzeug;
using Version = Oklabi_NET.Version;

namespace OKSTRAPlugin {
	/// <summary>
	/// Plugin class holding the whole export state: options copied from DBAuswahl and the settings,
	/// caches of created tables and column lists, deferred DDL and the worker-thread machinery.
	/// FuehreAus resets the per-run caches during its run and stops the threads in its finally
	/// block.
	/// </summary>
	public class Okstra2Db : IPlugin {

		/// <summary>
		/// Batch of Fachobjekte of one Objektart, handed from UebertrageDatenbestand to processNext
		/// either directly or through the worker queue. It carries the connection to write with
		/// (Worker replaces it by the thread's own connection), the Reset flag that makes Transfer
		/// check for existing rows, and whether processNext must wrap the batch in its own
		/// transaction. Objects are kept in a SortedList keyed by the Fachobjekt itself, so adding
		/// the same object twice throws.
		/// </summary>
		private class Objektinformation {
			private DBVerbindung verb = null;
			private bool bReset = false;
			/// <summary>
			/// The initial capacity equals InfoCapacity (20), the batch size at which
			/// UebertrageDatenbestand queues a batch in threaded mode.
			/// </summary>
			private SortedList<Fachobjekt,string> objektliste = new SortedList<Fachobjekt,string>(Okstra2Db.InfoCapacity);
			private bool reading = false;
			private IEnumerator<KeyValuePair<Fachobjekt,string>> enumer = null;
			private Objektart oArt = null;
			private bool bTransaction = false;
			
			public Objektinformation(DBVerbindung v, bool r, Fachobjekt fO, Objektart oa, string objId) {
				verb = v;
				bReset = r;
				oArt = oa;
				if (fO != null)
					objektliste.Add(fO, objId);
			}

			public DBVerbindung Verbindung { get { return verb; } set { verb = value; } }
			
			public bool Reset { get { return bReset; } } 
			
			public bool Transaction { get { return bTransaction; } set { bTransaction = value; } }
			
			public int Count { get { return objektliste.Count; } }

			/// <summary>
			/// Forward-only cursor: the first read creates the enumerator, every read advances it
			/// and returns the next object, and null marks the end. There is no rewind, so a batch
			/// can be walked once; ObjId reports the id paired with the object returned last.
			/// </summary>
			public Fachobjekt Fobj {
				get {
					if (!reading) { reading = true; enumer = objektliste.GetEnumerator(); }
					if (!enumer.MoveNext())
						return null;
					else
						return enumer.Current.Key;
				}
			}
			
			public void Add(Fachobjekt fObj, string oid) { objektliste.Add(fObj,oid); }
			
			public Objektart OA { get { return oArt; } }
			
			/// <summary>
			/// Returns null until Fobj has been read once, so callers must read Fobj before ObjId,
			/// as processNext does.
			/// </summary>
			public string ObjId { get { return reading ? enumer.Current.Value : null; } }
		}

		/// <summary>
		/// Column names that EscapeName must quote even though they contain no operator character;
		/// the static constructor adds "offset".
		/// </summary>
		private static HashSet<string> reservedNames = new HashSet<string>();
		/// <summary>
		/// Filled on the first call of WandleSRS; maps integer reference-system codes to four
		/// strings each.
		/// </summary>
		private static Hashtable srsMap = null;
		private static int infoCapacity = 20;
		
		static Okstra2Db() {
			reservedNames.Add("offset");
		}
		
		/// <summary>
		/// Builds pre + local time in the pattern yyyy_MM_dd_HH_mm_ss + post; the backslashes make
		/// the underscores literal in the custom format string. FuehreAus calls it with "-" and
		/// "-okstra2db.log" to give each run's log file its own name.
		/// </summary>
		public static string GibDateiZeitstempel(string pre, string post) {
			CultureInfo dCulture = new CultureInfo("de-DE");
			return pre + DateTime.Now.ToString(@"yyyy\_MM\_dd\_HH\_mm\_ss", dCulture) + post;
		}
		 
		/// <summary>
		/// One row of the relation table: source id, role (the property name), target id, sequence
		/// number and the lowercased Objektart names of both ends, in the column order used by
		/// get_relations.
		/// </summary>
		private class Relation {
			private string oid = null;
			private string role = null;
			private string id = null;
			private string rid = null;
			private string source = null;
			private string target = null;
			private int seqnr = 0;
			private int count = 1;
			
			public Relation(string _oid, string _role, string _id, string _rid, int _seqnr, string _source, string _target) {
				oid = _oid;
				role = _role;
				id = _id;
				rid = _rid;
				seqnr = _seqnr;
				source = _source;
				target = _target;
				count = 1;
			}
			
			public string Oid { get { return oid; } }
			public string Role { get { return role; } }
			public string Id { get { return id; } }
			public string Rid { get { return rid; } }
			public string Source { get { return source; } }
			public string Target { get { return target; } }
			public int Seqnr { get { return seqnr; } }
			public int Count { get { return count; } set { count = value; } }
		}
		
		/// <summary>
		/// Object-level builder for the text path: populate adds one PropertyValue per column,
		/// start gives the statement head, serialize the value part and finish the tail, while
		/// get_relations emits the relation rows collected during serialize. The parts form a valid
		/// statement only when all are called with the same copy and insert flags, since start's
		/// column list and serialize's values come from the same ordered list.
		/// </summary>
		private class ObjectInstance {
			private Fachobjekt objekt = null;
			private List<PropertyValue> values = null;
			private List<Relation> relations = null;
			
			public ObjectInstance(Fachobjekt obj) {
				objekt = obj;
				values = new List<PropertyValue>();
				relations = null;
			}
			
			public Fachobjekt Objekt { get { return objekt; } }
			
			/// <summary>
			/// Keeps the order of spalten, which sets the column order for start and serialize.
			/// With noGeom, geometry properties receive a null value and are later written as SQL
			/// null or the COPY null marker.
			/// </summary>
			public void populate(Okstra2Db o2db, Eigenschaft[] spalten, bool noGeom) {
				for (int i = 0; i < spalten.Length; ++i) {
					Eigenschaft prop = spalten[i];
					bool kinder = (prop.GibTyp() == eTyp.GEOMETRIE) & noGeom;
					string name = prop.GibName();
					string spalte = o2db.GibSpaltenname(prop);
					AnyType any = kinder && objekt != null ? null : objekt.Gib(name);
					
					values.Add(new PropertyValue(prop, this, spalte, any));
				}
			}
			
			/// <summary>
			/// Picks one of three heads. Example for table t, a key table with columns a and b:
			/// copy gives "COPY t (oid, schema, a, b)\n FROM stdin;\n", insert gives "INSERT INTO t
			/// (oid, schema, a, b) VALUES (", anything else "UPDATE t SET ".
			/// </summary>
			public string start(string table, bool copy, bool insert) {
				if (copy) {
					string dml = "COPY "+table+" (oid";
					if (objekt.GibObjektart().IstSchluesseltabelle() || objekt.GibObjektart().IstAufzaehlung())
						dml += ", schema";
					
					foreach (PropertyValue pv in values) {
						dml += ", " + pv.SpaltenName;
					}
					
					return dml + ")\n FROM stdin;\n";
				}

				if (insert) {
					string dml = "INSERT INTO "+table+" (oid";
					if (objekt.GibObjektart().IstSchluesseltabelle() || objekt.GibObjektart().IstAufzaehlung())
						dml += ", schema";
					
					foreach (PropertyValue pv in values)
						dml += ", " + pv.SpaltenName;
					
					return dml + ") VALUES (";
				}
				
				return "UPDATE "+ table +" SET ";
			}
			
			public string finish(bool copy, bool insert, string oid) {
				// The backslash-dot line ends the data of a PostgreSQL COPY FROM stdin in text
				// format; an UPDATE ends with a WHERE on the quoted oid.
				if (copy) return "\\.\n";
				if (insert) return ");\n"; 
				return " WHERE oid='" + Okstra2Db.MaskiereZitat(oid) + "'\n";
			}
			
			/// <summary>
			/// Builds one row: COPY starts with the raw oid and separates fields by tabs, INSERT
			/// starts with the quoted oid and separates by commas, UPDATE starts empty and writes
			/// name=value pairs. A column whose PropertyValue returns null is left out of the row.
			/// </summary>
			public string serialize(Okstra2Db o2db, DBMetadaten metadata, DBVerbindung verb, bool copy, bool insert, string oid) {
				string dml = copy ? oid : insert ? "'"+Okstra2Db.MaskiereZitat(oid)+"'" : "";
				
				// Rows written from data get schema false, while rows inserted by
				// ErzeugeTabellendefinition from the model get true, so the flag separates the two
				// origins.
				if (objekt.GibObjektart().IstSchluesseltabelle() || objekt.GibObjektart().IstAufzaehlung()) {
					if (copy | insert)
						dml += ", false";
					else
						dml += ", schema=false";
				}
				
				foreach (PropertyValue pv in values) {
					string val = pv.serialize(o2db,metadata,verb,copy);
					if (val != null) {
						// In UPDATE mode without the schema pair the text starts empty, so the
						// first pair gets no leading comma; values a=1 and b=null give "a=1,
						// b=null".
						if (dml.Length > 0) dml += copy ? "\t" : ", ";
						if (!insert) dml += pv.SpaltenName + "=";
						dml += val;
					}
				}
				
				return dml + (copy ? "\n" : "");
			}
			
			/// <summary>
			/// Emits one INSERT per collected relation; the row OID joins id, rid and seqnr with
			/// hyphens, e.g. id 12, rid 34, seqnr 0 give '12-34-0'. Returns "" when no relation was
			/// collected.
			/// </summary>
			public string get_relations(string zwtab, bool copy) {
				string dml = "";
				if (relations != null && relations.Count > 0) {
					foreach (Relation rel in relations)
						dml += "INSERT INTO "+zwtab+" (OID,ROLE,ID,RID,SEQNR,SOURCE,TARGET) VALUES ('"+Okstra2Db.MaskiereZitat(rel.Id+"-"+rel.Rid+"-"+rel.Seqnr.ToString())+"','"+Okstra2Db.MaskiereZitat(rel.Role)+"','"+Okstra2Db.MaskiereZitat(rel.Id)+"','"+Okstra2Db.MaskiereZitat(rel.Rid)+"',"+rel.Seqnr.ToString()+",'"+Okstra2Db.MaskiereZitat(rel.Source)+"','"+Okstra2Db.MaskiereZitat(rel.Target)+"');\n";
				}
				
				return dml;
			}
			
			/// <summary>
			/// Collects relation rows for a non-key association instead of a column value. The
			/// source id is the numeric intern id or, with local ids, the OKLABI identifier; a zero
			/// intern id without local ids throws. zähl counts only partners admitted by the
			/// profile, so sequence numbers run 0,1,2 without gaps among written rows.
			/// </summary>
			public void add_relation(Okstra2Db o2db, Eigenschaft prop, AnyType any) {
				if (relations == null)
					relations = new List<Relation>();
				
				int intern = objekt.GibInternId();
				string sourId;
				if (intern == 0) {
					if (o2db.useInternalId)
						sourId = objekt.GibIdentifizierer().ToString();
					else
						throw new Exception("Ungültige ID für Quellobjekt in Relation " + prop.GibName());
				} else {
					sourId = intern.ToString();
				}
				string sourType = objekt.GibObjektartname().ToLower();

				int zähl = 0;
				if (any.GibTyp() == eTyp.OBJEKT) {
					Enumerator ie = any.GibEnumerator();
					while (!ie.IstBeendet()) {
						Fachobjekt partner = ie.GibObjekt<Fachobjekt>();
						int ip = partner.GibInternId();
						string trgId;
						if (ip == 0) {
							if (o2db.useInternalId)
								trgId = partner.GibIdentifizierer().ToString();
							else
								throw new Exception("Ungültige ID für Zielobjekt in Relation " + prop.GibName());
						} else {
							trgId = ip.ToString();
						}
						if (o2db.profil == null || o2db.profil.IstZugelassen<Objektart>(partner.GibObjektart(), prop))
							relations.Add(new Relation(sourId, prop.GibName(), sourId, trgId, zähl++, sourType, partner.GibObjektartname().ToLower()));
						ie.Weiter();
					}
					ie.Vernichte();
				}
			}
		}
		
		/// <summary>
		/// One column of an ObjectInstance: the property, its column name from GibSpaltenname and
		/// the value read in populate; serialize turns the value into SQL or COPY text by property
		/// type.
		/// </summary>
		private class PropertyValue {
			private Eigenschaft property = null;
			private ObjectInstance instanz = null;
			private string spaltenName = null;
			private AnyType any = null;

			public PropertyValue(Eigenschaft prop, ObjectInstance obj, string colName, AnyType val) {
				property = prop;
				instanz = obj;
				spaltenName = colName;
				any = val;
			}
			
			public Eigenschaft Property { get { return property; } }
			
			public string SpaltenName { get { return spaltenName; } }
			
			public AnyType Wert { get { return any; } }
			
			/// <summary>
			/// Object properties always go to relation_value; unset scalar values become "null" in
			/// SQL or \N, the COPY null marker. Types not listed in the switch return null and are
			/// dropped from the row.
			/// </summary>
			public string serialize(Okstra2Db o2db, DBMetadaten metadata, DBVerbindung verb, bool copy) {
				eTyp typ = property.GibTyp();
				
				if (Equals(typ, eTyp.OBJEKT))
					return relation_value(o2db,verb,copy);
				
				if (any == null || any.IstUnbelegt()) {
					if (!copy)
						return "null";
					return "\\N";
				}

				switch (typ) {
					case eTyp.Ganzzahl:
					case eTyp.FLIESSKOMMAZAHL:
					case eTyp.REELLZAHL:
					case eTyp.BOOLEAN:
					case eTyp.ZEICHENKETTE:
					case eTyp.AUFZAEHLUNG:
						return integral_value(typ);
						
					case eTyp.ZEIT:
						return date_value();
						
					case eTyp.GEOMETRIE:
						return geometry_value(o2db,metadata,copy);
				}
				
				return null;
			}
			
			/// <summary>
			/// For key-table or enumeration targets each referenced entry is resolved to its
			/// database oid through IstVorhanden with the cached key columns, giving a quoted oid
			/// or, for multi-valued properties, ARRAY['o1','o2']. Other associations add relation
			/// rows through add_relation and yield no column value. A target type barred by the
			/// profile becomes null.
			/// </summary>
			private string relation_value(Okstra2Db o2db, DBVerbindung verb, bool copy) {
				Objektart relType = property.GibAssoziation();
				if (relType == null)
					return null;

				if (relType.IstSchluesseltabelle() || relType.IstAufzaehlung()) {
					if (any == null || any.IstUnbelegt()) {
						if (!copy)
							return "null";
						return "\\N";
					}
					if (o2db.profil == null || o2db.profil.IstZugelassen<Objektart>(relType)) {
						string sVal = "";
					
						string sName = relType.GibName();
						bool bMehrwert = property.IstMehrwertig();
						string term = bMehrwert ? "ARRAY[" : "";
						int unique = 0;
						Enumerator e = any.GibEnumerator();
						while (!e.IstBeendet()) {
						    Fachobjekt objekt = e.GibObjekt<Fachobjekt>();
							AnyType zeug = objekt.Gib("InternId");
							string oid = "";
							// Only a single-valued text InternId is looked up; anything else
							// leaves oid empty, which the next check turns into an exception.
							if (zeug.GibTyp() == eTyp.ZEICHENKETTE && !zeug.IstMehrwertig()) {
								string zitat = zeug.Gib<string>();
								string tmp = "";
								oid = o2db.IstVorhanden(verb, objekt, relType, zitat, o2db.keytableSpalten.ContainsKey(sName) ? (Eigenschaft[])o2db.keytableSpalten[sName] : null, ref tmp);
							}
							if (oid.Length == 0)
								throw new Exception("Schlüsseltabelleneintrag fehlt.");
							sVal += term + "'" + Okstra2Db.MaskiereZitat(oid) + "'";
							// A single-valued property met with a second entry throws after
							// releasing the enumerator.
							if (bMehrwert)
								term = ",";
							else if (unique > 0) {
								e.Vernichte();
								throw new Exception("Konzeptionell einwertiger Schlüsseltabelleneintrag kommt mehrfach vor.");
							}
							++unique;
							e.Weiter();
						}
						e.Vernichte();
						
						// unique > 0 means "ARRAY[" was written, so the closing bracket is added
						// only then; with no entries the result stays "".
						if (bMehrwert && unique > 0)
							sVal += "]";
					
						return sVal;
					}
					if (!copy)
						return "null";
					return "\\N";
				}
				
				// Artificial properties and empty values produce no relation rows.
				if (any.GibAnzahl() > 0 && !property.IstKuenstlich())
					instanz.add_relation(o2db, property, any);
					
				return null;
			}
			
			/// <summary>
			/// Starts from the library's text form. Empty text becomes '' for strings and null
			/// otherwise. A multi-valued text with "[" after position 0 has everything before the
			/// bracket replaced by ARRAY, e.g. "X[1,2]" becomes "ARRAY[1,2]", and for Booleans
			/// Ja/Nein become true/false; multi-valued strings are rebuilt element by element with
			/// inner quotes doubled. Single strings are quoted with doubled inner quotes, single
			/// Booleans become true or false, and numbers keep their text.
			/// </summary>
			private string integral_value(eTyp typ) {
				string val = any.GibText();
				if (val.Length == 0) {
					val = typ == eTyp.ZEICHENKETTE ? "''" : "null";
				} else {
					if (property.IstMehrwertig() && val.IndexOf("[") > 0) {
						if (typ == eTyp.ZEICHENKETTE) {
							string term = "ARRAY[";
							val = "";
							Enumerator e = any.GibEnumerator();
							while (!e.IstBeendet()) {
								string wert = e.GibObjekt<string>();
								val += term + "'" + wert.Replace("'","''") + "'";
								term = ",";
								e.Weiter();
							}
							val += "]";
						} else {
							if (typ == eTyp.BOOLEAN)
								val = val.Replace(val.Substring(0,val.IndexOf("[")),"ARRAY").Replace("Ja","true").Replace("Nein","false");
							else
								val = val.Replace(val.Substring(0,val.IndexOf("[")),"ARRAY");
						}
					} else {
						if (typ == eTyp.ZEICHENKETTE) {
							val = "'" + any.Gib<string>().Replace("'","''") + "'";
							// The OkstraId value is upper-cased together with its quotes.
							if (property.GibName().Equals(FoIdentifizierer.OkstraId))
								val = val.ToUpper();
						} else if (typ == eTyp.BOOLEAN) {
							val = any.Gib<bool>() ? "true" : "false";
						}
					}
				}
				return val;
			}
			
			/// <summary>
			/// Day-precision properties become a quoted date. Other time values keep only hours,
			/// minutes and seconds, placed on the date 1-1-1; a value of 14:05:09 gives that date's
			/// text followed by " 14:05:09".
			/// </summary>
			private string date_value() {
				Datum wert = any.Gib<Datum>();
				if (property.GibEinheit() == eEinheitTyp.ZEIT_JAHR_TAG) {
					NpgsqlDate date = new NpgsqlDate(wert.Jahr(), wert.Monat(), wert.Tag());
					return "'" + date.ToString() + "'";
				} else {
					// Default unbelegtes Datum
					NpgsqlDate date = new NpgsqlDate(1,1,1);
					TimeSpan time = new TimeSpan(wert.Stunde(),wert.Minute(),wert.Sekunde());
					return "'" + date.ToString() + " " + time.ToString() + "'";
				}
			}
			
			/// <summary>
			/// Computes SQL or COPY text for a geometry. Lines of positive length are replaced by
			/// the result of Interpoliere(0.25) when that has positive length; non-line geometries
			/// get length 1, so only zero-length lines end as null. Errors during interpolation are
			/// swallowed and the uninterpolated geometry is kept.
			/// </summary>
			private string geometry_value(Okstra2Db o2db, DBMetadaten metadata, bool copy) {
				string val = null;
				
				Geometrie geo = o2db.GibGeometrie(property, any);
				Geometrie lfg = null;
				double lg = 0;
				try {
					if (geo.GibGeometrietyp() == eGeoTyp.LINIE) {
						lg = geo.GibLaenge();
						try {
							if (lg > 0) {
								lfg = geo.Interpoliere(0.25);
								if (lfg != null && lfg.GibLaenge() > 0)
									geo = lfg;
							}
						} catch (Exception e) {
							string msg = e.Message;
							lfg = null;
						}
					} else
						lg = 1;
				} catch (Ausnahme ia) {
					string iam = ia.Message;
				}
				
				// A geometry without reference system is taken to be in the target SRS.
				int iGeoSys = (int) geo.GibKoordRefSys();
				if (iGeoSys == 0)
					iGeoSys = o2db.SRS;
				string wkt = "";
				if (lg > 0) {
					Geometrie trafoGeo = null;
					Geometrie dim2Geo = null;
					// Client-side transformation happens in COPY mode or when TRANSFORM is set,
					// and only when the source system differs from a non-zero target.
					if (copy || o2db.TRANSFORM) {
						if (iGeoSys != o2db.SRS && o2db.SRS != 0)
							trafoGeo = geo.Transformiere((eKoordRefSys) o2db.SRS);
					}
					// For a 2D target the possibly transformed geometry is flattened and the
					// intermediate transformed copy is disposed at once.
					if (metadata.Dimension == 2) {
						if (trafoGeo != null) {
							dim2Geo = trafoGeo.Wandle2D();
							trafoGeo.Vernichte();
						} else
							dim2Geo = geo.Wandle2D();
					} else {
						if (trafoGeo != null) {
							dim2Geo = trafoGeo;
							trafoGeo = null;
						}
					}
					if (dim2Geo != null) {
						// COPY writes WKB text, SQL statements WKT.
						wkt = copy ? dim2Geo.GibWKB() : dim2Geo.GibWKT();
						dim2Geo.Vernichte();
					} else
						wkt = copy ? geo.GibWKB() : geo.GibWKT();
				}
				
				if (wkt.Length > 0 && wkt.ToUpper().IndexOf("EMPTY") < 0) {
					// Single geometries are wrapped into the MULTI type expected by typed columns:
					// "POINT(1 2)" keeps Substring(5), "(1 2)", and becomes "MULTIPOINT((1 2))";
					// 10, 5 and 7 are the lengths of LINESTRING, POINT and POLYGON.
					if (!o2db.GEOMGENERIC) {
						if (wkt.StartsWith("LINESTRING"))
							wkt = "MULTILINESTRING(" + wkt.Substring(10) + ")";
						else if (wkt.StartsWith("POINT"))
							wkt = "MULTIPOINT(" + wkt.Substring(5) + ")";
						else if (wkt.StartsWith("POLYGON"))
							wkt = "MULTIPOLYGON(" + wkt.Substring(7) + ")";
					}
					// Without client transformation the text is tagged with the source SRID and,
					// if that differs from the target, wrapped in st_transform on the server;
					// GibSRS maps each code first.
					if (!o2db.TRANSFORM) {
						val = "ST_GeomFromEWKT('SRID=" + Okstra2Db.GibSRS(iGeoSys).ToString() + ";"+wkt+"')";
						
						if (iGeoSys != o2db.SRS && o2db.SRS != 0)
							val = "st_transform(" +  val + "," + Okstra2Db.GibSRS(o2db.SRS).ToString() + ")";
					} else {
						// With TRANSFORM the geometry was already converted, so it is tagged with
						// the target SRID, or passed raw in COPY mode.
						if (!copy)
							val = "ST_GeomFromEWKT('SRID=" + Okstra2Db.GibSRS(o2db.SRS).ToString() + ";"+wkt+"')";
						else
							val = wkt;
					}
				} else {
					val = copy ? @"\N" : "null";
				}
				
				return val;
			}
		}
		
		private bool anzeige;
		private bool sichtbarkeit = true;
		private object[] parameter;
		private object[] ergebnis;

		/// <summary>
		/// Counting semaphore that limits queued plus running batches to _maxList; addNext waits on
		/// it and Worker releases one slot per processed batch.
		/// </summary>
		private Semaphore _threadPool = null;
		/// <summary>
		/// Guards listInfo and mapConnection between the producing loop and the workers.
		/// </summary>
		private Mutex _ressourceGuard = null;
		/// <summary>
		/// Serializes use of enumEntries together with the key-table lookups and inserts in
		/// Transfer.
		/// </summary>
		private Mutex _keytableGuard = null;
		/// <summary>
		/// Serializes the commits in processNext and the creation of the direct_position table in
		/// SchreibeRelation.
		/// </summary>
		private Mutex _importGuard = null;
		/// <summary>
		/// Guards setActive and m_bSuccess.
		/// </summary>
		private Mutex _threadGuard = null;
		
		/// <summary>
		/// Defaults to one worker per processor; FuehreAus replaces it from the settings. The queue
		/// holds up to twice the processor count.
		/// </summary>
		private int _maxThreads = Environment.ProcessorCount;
		private int _maxList = 2*Environment.ProcessorCount;

		/// <summary>
		/// FIFO queue of batches waiting for a worker.
		/// </summary>
		private List<Objektinformation> listInfo = null;
		private List<Thread> listThreads = null;
		/// <summary>
		/// Each worker's own connection keyed by managed thread id; entries are added as null
		/// before the threads start and filled lazily in Worker.
		/// </summary>
		private SortedDictionary<int,DBVerbindung> mapConnection = null;
		/// <summary>
		/// Ids of workers currently inside processNext; ActiveThreads counts them.
		/// </summary>
		private HashSet<int> setActive = null;
		/// <summary>
		/// Set when stopping; a worker exits only once it sees this flag together with an empty
		/// queue.
		/// </summary>
		private bool m_bStopThread = false;
		private bool m_bUseThreads = false;
		public delegate void _Worker();
		/// <summary>
		/// Cleared by any failing worker; the producing loop checks it before each object and
		/// FuehreAus after stopping the threads.
		/// </summary>
		private bool m_bSuccess = true;

		private DBMetadaten metadata;
		private Profil profil;
		private bool PROFIL_EXT;
		private bool VERBOSE;
		private bool STRICT;
		private bool GEOMGENERIC;
		private bool CANCELLED;
		/// <summary>
		/// Table name to Objektart for every table created or handled in this run; entries with a
		/// null value stand for profile-barred types or names that BereinigeTabellen treats as
		/// possible relation tables.
		/// </summary>
		private SortedList objektartListe;
		/// <summary>
		/// Objektart name to the Eigenschaft[] column list from GibSpalten; Transfer reads it after
		/// FülleSpalten has filled it.
		/// </summary>
		private SortedList objektartSpalten;
		/// <summary>
		/// Key-table or enumeration name to its Kennung and Langtext properties, the columns
		/// IstVorhanden uses to recognise an entry.
		/// </summary>
		private SortedList keytableSpalten;
		/// <summary>
		/// Index statements run one at a time by ErstelleIndizes after all data has been written.
		/// </summary>
		private ArrayList indexListe;
		/// <summary>
		/// Cache from key "Objektart|value|…" to key-table oid; a null value means the key has been
		/// seen but no oid is known yet.
		/// </summary>
		private SortedList enumEntries;
		/// <summary>
		/// Objektarten already reported as barred by the profile, so each is reported once.
		/// </summary>
		private Hashtable blocked;
		private bool useInternalId;
		private bool useTextPool;
		/// <summary>
		/// Objektarten whose geometry is written as null when reduced geometry is chosen.
		/// </summary>
		private SortedList<string,Objektart> ohneGeometrie;
		private bool USE_PREPARED;
		/// <summary>
		/// Prepared commands used when USE_PREPARED is set; insertOa and updateOa belong to one
		/// Objektart and are cleared when the Objektart changes, insertZwTab is built once per run.
		/// </summary>
		private NpgsqlCommand insertZwTab;
		private NpgsqlCommand insertOa;
		private NpgsqlCommand updateOa;
		private SortedList<string,NpgsqlParameter> parameters;
		private bool GEOMETRY = true;
		private bool EXPRESSGEOM = true;
		private bool RESET = true;
		private bool TRANSACTION_ACTIVE = true;
		private bool TRANSACTION_OUTER = true;
		private bool PRIMARY_KEY = true;
		private bool MAKE_KEY_INDEX = true;
		private bool MAKE_GEO_INDEX = true;
		private string ENCODING = "UTF8";
		/// <summary>
		/// Target reference-system code for transformations, SRID tags and AddGeometryColumn;
		/// replaced by the DBAuswahl choice.
		/// </summary>
		private int SRS = 25832;
		private bool TRANSFORM = true;
		/// <summary>
		/// Identifier length limit that BehandleNamen applies to generated index names.
		/// </summary>
		private int maxName = 63;
		/// <summary>
		/// Objects per transaction when outer transactions are active.
		/// </summary>
		private int transactionCount = 10;
		/// <summary>
		/// DDL deferred in threaded mode (foreign keys, primary keys, indexes), run by
		/// ErstelleIndizes after loading and cleared at the start of each transfer.
		/// </summary>
		private StringBuilder collectIndexes = new StringBuilder();
		private StringBuilder collectConstraints = new StringBuilder();

		/// <summary>
		/// Parameterless constructor used by the plugin host; reads the local-id and text-pool
		/// settings and leaves threads off.
		/// </summary>
		public Okstra2Db() {
			this.Sichtbarkeit = true;
			this.Anzeige = false;
			
			useInternalId = Umgebung.GibEinstellung<bool>(eEinstellung.LOKALE_IDS);
			useTextPool = Umgebung.GibEinstellung<bool>(eEinstellung.TEXTPOOL_RELATIONEN);
			
			init(false);
		}

		/// <summary>
		/// Constructor for callers that supply metadata, table list, profile and options directly
		/// rather than through FuehreAus.
		/// </summary>
		public Okstra2Db(DBMetadaten meta, SortedList oaListe, Profil prof, bool bProfExt, bool bTransOuter, string enc, int srs) {
			this.metadata = meta;
			this.objektartListe = oaListe;
			this.profil = prof;
			this.PROFIL_EXT = bProfExt;
			this.TRANSACTION_OUTER = bTransOuter;
			this.ENCODING = enc;
			this.SRS = srs;
			
			useInternalId = Umgebung.GibEinstellung<bool>(eEinstellung.LOKALE_IDS);
			useTextPool = Umgebung.GibEinstellung<bool>(eEinstellung.TEXTPOOL_RELATIONEN);
			
			init(false);
		}
		
		public bool ExpressGeometrie { 
			get { return EXPRESSGEOM; }
			set { EXPRESSGEOM = value; }
		}
		
		/// <summary>
		/// Doubles single quotes for SQL string literals, e.g. a'b becomes a''b; null stays null.
		/// </summary>
		private static string MaskiereZitat(string wert) {
			return wert == null ? null : wert.Replace("'", "''");
		}
		
		/// <summary>
		/// Starts or stops the worker pool. Starting creates the semaphore with no free slots and
		/// then releases _maxList; a later call while running only tries a release, whose
		/// SemaphoreFullException is swallowed. Each thread id is entered in mapConnection before
		/// Start so Worker finds its slot. Stopping waits for busy workers, sets the stop flag,
		/// joins every thread (workers leave once the queue is empty), closes any connection left
		/// and drops all thread state.
		/// </summary>
		private void init(bool bUseThreads) {
			m_bUseThreads = bUseThreads;
			if (m_bUseThreads) {
				if (_threadPool == null) {
					_threadPool = new Semaphore(0, _maxList);
					_ressourceGuard = new Mutex();
					_keytableGuard = new Mutex();
					_importGuard = new Mutex();
					_threadGuard = new Mutex();
				}
				
				if (listThreads == null) {
					m_bStopThread = false;
					mapConnection = new SortedDictionary<int, DBVerbindung>();
					setActive = new HashSet<int>();
					listInfo = new List<Objektinformation>(_maxList);
					listThreads = new List<Thread>(_maxThreads);

					for (int i = 0; i < _maxThreads; ++i) {
						Thread td = new Thread(new ThreadStart(Worker));
						mapConnection.Add(td.ManagedThreadId, null);
						listThreads.Add(td);
						td.Start();
					}
				}
				
				try {
					_threadPool.Release(_maxList);
				} catch (SemaphoreFullException iaw) {
					string iawms = iaw.Message;
				}
			} else {
				if (listThreads != null) {
					Wait4Threads2Finish(100, 500);
					m_bStopThread = true;
					Thread.Sleep(500);
					
					foreach (Thread thr in listThreads) {
						try {
							thr.Join();
							DBVerbindung threadVerbindung = mapConnection[thr.ManagedThreadId];
							if (threadVerbindung != null) {
								threadVerbindung.SchließePG();
								mapConnection[thr.ManagedThreadId] = null;
							}
							thr.Abort();
						} catch (ThreadAbortException iaw) {
							string iawms = iaw.Message;
						}
					}
					listThreads.Clear();
					listThreads = null;
					mapConnection.Clear();
					mapConnection = null;
					setActive = null;
				}
				
				if (_threadPool != null) {
					try {
						_threadPool.Release(_maxList);
					} catch (SemaphoreFullException iaw) {
						string iawms = iaw.Message;
					}
					
					_threadPool = null;
				}
				
				_ressourceGuard = null;
				_keytableGuard = null;
				_importGuard = null;
				_threadGuard = null;
				m_bStopThread = false;
			}
		}
		
		/// <summary>
		/// Polls ActiveThreads, sleeping between checks, and returns how many workers were still
		/// busy. trips is decremented before each check, so trips 100 allows at most 99 checks and
		/// trips 1 returns 1 without any check. Without threads it returns 0.
		/// </summary>
		public int Wait4Threads2Finish(int trips, int sleep) {
			if (listThreads != null) {
				int rv = 1;
				while (rv >  0) {
					if (--trips <= 0)
						break;
					rv = ActiveThreads;
					if (rv > 0)
						Thread.Sleep(sleep);
				}
				return rv;
			} else
				return 0;
		}
		
		/// <summary>
		/// Counts thread ids present in setActive, taking _threadGuard once per thread.
		/// </summary>
		public int ActiveThreads {
			get {
				if (listThreads != null) {
					int iRetVal = 0;
					foreach (Thread thr in listThreads) {
						_threadGuard.WaitOne();
						if (setActive.Contains(thr.ManagedThreadId))
							iRetVal++;
						_threadGuard.ReleaseMutex();
					}
					return iRetVal;
				} else
					return 0;
			}
		}

		/// <summary>
		/// Setting the property starts or stops the worker threads through init.
		/// </summary>
		public bool UseThreads {
			get { return m_bUseThreads; }
			set { init(value); }
		}
		
		/// <summary>
		/// Runs one export; every path returns null, and failures are reported by message box and
		/// log. The finally block stops threads, restores the message-window setting, disposes the
		/// version, closes protocol and connection, and reports a cancellation.
		/// </summary>
		public ArrayList FuehreAus(Datenbestand bs, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel) {
			// In interactive runs the thread count comes from the settings; any positive count
			// turns threads on and switches the THREADSICHER setting on.
			if (!OKSTRAWerkzeug.OKSTRAWerkzeug.IstBatch) {
				_maxThreads = Umgebung.GibEinstellung<int>(eEinstellung.ANZAHL_THREADS);
				UseThreads = _maxThreads > 0;
				if (UseThreads) {
					m_bSuccess = true;
					if (!Umgebung.GibEinstellung<bool>(eEinstellung.THREADSICHER))
						Umgebung.SetzeEinstellung<bool>(eEinstellung.THREADSICHER, true);
				}
			}
			useInternalId = Umgebung.GibEinstellung<bool>(eEinstellung.LOKALE_IDS);
			useTextPool = Umgebung.GibEinstellung<bool>(eEinstellung.TEXTPOOL_RELATIONEN);
			CANCELLED = false;
			
			ArrayList ergebnisListe = null;
			Datenbestand bestand = bs;
			// The mode is the chosen Untergruppen text matched by lowercase substring: "in
			// Datenbank, Profil beachten" and "in Datenbank, nur mit Profil-Eigenschaften" both
			// require a profile, and the latter also restricts columns through PROFIL_EXT.
			string modus = parms != null && parms.Length > 0 ? parms[0] : "";
			bool ohneProfil = modus == null || modus.Length == 0 || modus.ToLower().IndexOf("profil") < 0;
			if (modus != null && modus.ToLower().IndexOf("nur mit profil-eigenschaften") >= 0)
				PROFIL_EXT = true;
			bool steuerdatei = modus != null && modus.ToLower().IndexOf("steuerdatei") >= 0;
			
			// Parameter slots: [1] or else [2] data set, [3] profile, [4] tool, [5] log-file base
			// name. A slot is used only when its runtime type is exactly the expected type.
			if (Parameter != null && Parameter.Length > 1 && Parameter[1] != null && Parameter[1].GetType() == typeof(Datenbestand))
				bestand = (Datenbestand) Parameter[1];
			if (bestand == null && Parameter != null && Parameter.Length > 2 && Parameter[2] != null && Parameter[2].GetType() == typeof(Datenbestand))
				bestand = (Datenbestand) Parameter[2];
			profil = null;
			if (Parameter != null && Parameter.Length > 3 && Parameter[3] != null && Parameter[3].GetType() == typeof(Profil))
				profil = (Profil) Parameter[3];
			OKSTRAWerkzeug.OKSTRAWerkzeug werkzeug = null;
			if (Parameter != null && Parameter.Length > 4 && Parameter[4] != null && Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug))
				werkzeug = (OKSTRAWerkzeug.OKSTRAWerkzeug) Parameter[4];
			KopierProtokollant protokollant = null;
			string protokollDatei = null;
			// A non-empty base name gets "-", a timestamp and "-okstra2db.log" appended.
			if (Parameter != null && Parameter.Length > 5 && Parameter[5] != null && Parameter[5].GetType() == typeof(string)) {
				protokollDatei = ((string) Parameter[5]).Trim();
				if (protokollDatei.Length > 0)
					protokollDatei += GibDateiZeitstempel("-", "-okstra2db.log");
			}
			
			if (bestand == null) {
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Kein Datenbestand zur Übertragung vorhanden. Der Vorgang wird abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
				return ergebnisListe;
			}
			
			bool meldungsfenster = Umgebung.GibEinstellung<bool>(eEinstellung.MELDUNGSFENSTER);
			string steuerPfad = "";
			metadata = new DBMetadaten();
			metadata.UseInternalId = useInternalId;
			metadata.UseTextPool = useTextPool;
			metadata.DbSchema = "";
			DBVerbindung verb = null;
			Version version = null;
			
			// With a control file, interactive runs ask for a *.settings file and batch runs read
			// the tool's batch parameters; user settings read from it may then override threads,
			// local ids, text pool and profile use.
			if (steuerdatei) {
				if (!OKSTRAWerkzeug.OKSTRAWerkzeug.IstBatch) {
					if (werkzeug != null)
						steuerPfad = werkzeug.WähleDateiAus("(Steuerdatei)", "Steuer-Dateien (*.settings)|*.settings", "", false);
					if (steuerPfad == null || steuerPfad.Length == 0) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Keine Steuerdatei ausgewählt. Der Vorgang wird abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
						return ergebnisListe;
					}
					if (!metadata.LiesSteuerdatei(steuerPfad))
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Probleme bei Interpretation der Steuerdatei. Bitte prüfen Sie das Protokoll.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
				} else {
					if (werkzeug == null || werkzeug.BatchParameter == null)
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Steuerparameter fehlen für Datenbankexport", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
					else if (!metadata.LiesSteuerparameter(werkzeug.BatchParameter))
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Probleme bei Interpretation der Steuerparameter für Datenbankexport", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
					
					// The last "threads" value wins: negative turns threads off, zero keeps the
					// setting, positive is capped at 64, so "8" gives 8 and "100" gives 64.
					// Unparsable text is ignored.
					_maxThreads = Umgebung.GibEinstellung<int>(eEinstellung.ANZAHL_THREADS);
					List<string> einstellung = metadata.GibBenutzerEinstellung("threads");
					if (einstellung != null && einstellung.Count > 0) {
						try {
							int anzahl = int.Parse(einstellung[einstellung.Count - 1]);
							if (anzahl < 0)
								_maxThreads = 0;
							else if (anzahl > 0)
								_maxThreads = Math.Min(anzahl, 64);
						} catch (Exception iaw) {
							string msg = iaw.Message;
						}
					}
					UseThreads = _maxThreads > 0;
					if (UseThreads) {
						m_bSuccess = true;
						if (!Umgebung.GibEinstellung<bool>(eEinstellung.THREADSICHER))
							Umgebung.SetzeEinstellung<bool>(eEinstellung.THREADSICHER, true);
					}
					// Only the exact text "true" enables local ids or the text pool.
					einstellung = metadata.GibBenutzerEinstellung("lokal");
					if (einstellung != null && einstellung.Count > 0)
						useInternalId = einstellung[einstellung.Count - 1] == "true";
					einstellung = metadata.GibBenutzerEinstellung("textpool");
					if (einstellung != null && einstellung.Count > 0)
						useTextPool = einstellung[einstellung.Count - 1] == "true";
					if (profil == null && werkzeug != null) {
						profil = werkzeug.BatchProfil;
						if (profil == null)
							metadata.Profilname = null;
					}
				}
				// Profile use is switched on by 1, t, j, ja or true, compared in lowercase.
				List<string> profilEinstellung = metadata.GibBenutzerEinstellung("profil");
				if (profilEinstellung != null && profilEinstellung.Count > 0) {
					string wert = profilEinstellung[profilEinstellung.Count - 1].ToLower();
					if (wert == "1" || wert == "t" || wert == "j" || wert == "ja" || wert == "true")
						ohneProfil = false;
				}
			}
			
			// Profile mode without a profile aborts; non-profile mode discards any profile passed
			// in.
			if (!ohneProfil && profil == null) {
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Kein Profil ausgewählt. Der Vorgang wird abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
				return ergebnisListe;
			}
			if (ohneProfil && profil != null)
				profil = null;
			
			try {
				if (protokollDatei != null && protokollDatei.Length > 0)
					protokollant = new KopierProtokollant(protokollDatei);
				// Message windows are suppressed during the run; the finally block restores the
				// saved value.
				Umgebung.SetzeEinstellung<bool>(eEinstellung.MELDUNGSFENSTER, false);
				
				// A control file supplies its own connection; otherwise interactive runs fall back
				// to the global connection and batch runs abort.
				if (steuerdatei) {
					verb = DBVerbindung.ErzeugePGVerbindung(metadata);
					if (verb != null) {
						verb.DBParameter.IstAbgebrochen = false;
						verb.DBParameter.Server = verb.Servername;
						verb.DBParameter.Datenbank = verb.Datenbankname;
						verb.DBParameter.Portnummer = verb.Portnummer;
						verb.DBParameter.Benutzername = verb.Benutzername;
						verb.DBParameter.Passwort = verb.Passwort;
					}
				}
				if (verb == null) {
					if (!OKSTRAWerkzeug.OKSTRAWerkzeug.IstBatch) {
						verb = DBVerbindung.GibPGVerbindung;
						verb.Verbose = VERBOSE;
						if (!verb.PGÖffne(true)) {
							OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Verbindung mit der Datenbank.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
							return ergebnisListe;
						}
					} else {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Verbindung mit der Datenbank.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						return ergebnisListe;
					}
				}
				
				if (werkzeug != null)
					Umgebung.Melde(-1, werkzeug.OklabiVersionString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				Umgebung.Melde(-1, "Bereite Datenübertragung vor...", eMeldTyp.INFO, eProtokollTyp.LOG);
				Umgebung.Melde(-1, "Beginne Vorbereitung der Datenübertragung " + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				int timeoutFaktor = Umgebung.GibEinstellung<int>(eEinstellung.DB_TIMEOUTFAKTOR);
				string beschreibung = verb.Beschreibung + " Datenbank-Timeoutfaktor " + timeoutFaktor.ToString() + ", verwende "
					+ (Umgebung.GibEinstellung<bool>(eEinstellung.LOKALE_IDS) ? "lokale OKLABI" : "Datenbank") + "-Identifikatoren "
					+ (Umgebung.GibEinstellung<bool>(eEinstellung.TEXTPOOL_RELATIONEN) ? "mit kompakter" : "ohne kompakte") + " Speicherung von Relationen, "
					+ (!m_bUseThreads ? "sequenzielle" : "parallele") + " Übertragung"
					+ (m_bUseThreads ? " mit " + _maxThreads.ToString() + " Threads" : "");
				Umgebung.Melde(-1, beschreibung, eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				verb.UseThreads = m_bUseThreads;
				
				if (progress != null)
					progress.Melde(0, eFortTyp.RESET);
				
				// Verbinde may change ENCODING through ref; a user "encoding" setting then
				// overrides it in lowercase.
				bool verbunden = metadata.Verbinde(verb, ref ENCODING);
				List<string> kodierung = metadata.GibBenutzerEinstellung("encoding");
				if (kodierung != null && kodierung.Count > 0)
					ENCODING = kodierung[kodierung.Count - 1].ToLower();
				
				Version dbVersion = verbunden ? metadata.OkstraVersion : null;
				ArrayList versionen = null;
				version = bestand.GibVersion();
				string versionText = version.GibText();
				bool hatZwTab = metadata.HatZwischentabelle || metadata.HatZwischentabellensicht;
				// Old-format tables carry a version suffix; if the data set's version is already
				// stored, the relation table counts as present. Every Version read back is
				// disposed.
				if (metadata.AltesFormat) {
					versionen = metadata.gibVersionen(verb, verb.Zwischentabelle, ENCODING);
					if (versionen.Count > 0) {
						foreach (Version vorhanden in versionen) {
							if (vorhanden.GibText() == versionText)
								hatZwTab = true;
							vorhanden.Vernichte();
						}
					}
				}
				versionen = new ArrayList();
				versionen.Add(version);
				
				// The dialog is shown only interactively; batch runs use its values as filled from
				// metadata. Overwrite (RESET) also decides whether outer transactions are used.
				DBAuswahl wahl = new DBAuswahl(verb.Beschreibung, true, werkzeug);
				wahl.SetzeVersionen(versionen);
				wahl.Dimension = metadata.Dimension;
				wahl.Befülle(metadata);
				if (!OKSTRAWerkzeug.OKSTRAWerkzeug.IstBatch) {
					wahl.ShowDialog();
					wahl.SetzeVersionen(null);
					if (wahl.IstAbgebrochen) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die Datenübertragung wird auf Wunsch des Benutzers abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No);
						return ergebnisListe;
					}
				}
				metadata.Dimension = wahl.Dimension;
				SRS = (int) wahl.GewähltesSRS;
				ENCODING = wahl.GewählteKodierung;
				GEOMGENERIC = wahl.GenerischeGeometrie;
				EXPRESSGEOM = wahl.ExpressGeometrie;
				RESET = wahl.Überschreiben;
				TRANSACTION_OUTER = RESET;
				
				// Declining to overwrite an existing protocol file ends the run.
				if (wahl.Protokollieren) {
					string datei = wahl.Protokolldatei;
					if (new FileInfo(datei).Exists && OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die Protokolldatei existiert bereits. Wollen Sie die vorhandene Datei überschreiben?", "Protokoll überschreiben?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, DialogResult.No) == DialogResult.No)
						return ergebnisListe;
					verb.Protokoll = new StreamWriter(datei, false, Encoding.Default);
				}
				
				// The steps run in a set order and each aborts the run on failure: prefix scripts,
				// relation table, sequence/header/history tables, data-table cleanup, metadata
				// write, object ids, transfer, thread stop, indexes, postfix scripts.
				if (!BearbeiteSkripte(ref verb, false))
					return ergebnisListe;
				if (!PruefeZwischentabelle(ref verb, hatZwTab, version))
					return ergebnisListe;
				if (!PruefeTabellen(ref verb))
					return ergebnisListe;
				if (!PruefeDatentabellen(ref verb, progress))
					return ergebnisListe;
				
				// The database version is set for a moment so the old-format table list is read
				// with its suffix; afterwards the data set version is stored for writing.
				metadata.OkstraVersion = dbVersion != null ? dbVersion : version;
				if (metadata.AltesFormat)
					objektartListe = metadata.gibObjektarten(verb, metadata.OkstraVersion, verb.Zwischentabelle, true, ENCODING);
				metadata.OkstraVersion = version;
				metadata.AltesFormat = false;
				metadata.Profilname = profil == null ? null : profil.GibName();
				metadata.Schreibe(ENCODING);
				
				// Database-assigned ids are needed only without local OKLABI ids; Transfer and
				// SchreibeRelation read them back as intern ids.
				if (!useInternalId && !BestimmeObjektIds(ref verb, bestand, progress))
					return ergebnisListe;
				if (!UebertrageDatenbestand(ref verb, wahl, bestand, version, progress, cancel))
					return ergebnisListe;
				// Stopping the threads joins the workers, so all queued batches are written before
				// the success flag is checked and indexes are built.
				if (m_bUseThreads) {
					UseThreads = false;
					if (!m_bSuccess)
						return ergebnisListe;
				}
				if (!ErstelleIndizes(ref verb, progress, cancel))
					return ergebnisListe;
				if (!BearbeiteSkripte(ref verb, true))
					return ergebnisListe;
			} catch (Exception ex) {
				bool istAusnahme = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme));
				string msg = istAusnahme ? ((Ausnahme) ex).GibMeldungstext() : ex.Message;
				if (istAusnahme) {
					string stackTrace = ((Ausnahme) ex).GibStackTrace();
					if (stackTrace.Length > 0 && stackTrace != "Kein StackTrace vorhanden.")
						msg += "\nAufruf in: " + stackTrace;
				}
				Umgebung.Melde(-1, msg, eMeldTyp.WARNUNG, eProtokollTyp.SCHWERWIEGEND);
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Schreiben von Daten in die Datenbank. Die Meldung lautet:\n" + msg, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
			} finally {
				UseThreads = false;
				try {
					if (protokollant != null)
						protokollant.Vernichte();
				} catch (Exception pex) {
					string pmsg = pex.Message;
				}
				Umgebung.SetzeEinstellung<bool>(eEinstellung.MELDUNGSFENSTER, meldungsfenster);
				if (version != null) {
					version.Vernichte();
					version = null;
				}
				insertZwTab = null;
				insertOa = null;
				updateOa = null;
				parameters = null;
				if (verb != null) {
					if (verb.Protokoll != null)
						verb.Protokoll.Close();
					verb.Protokoll = null;
					verb.SchließePG();
				}
				verb = null;
				if (progress != null)
					progress.Melde(0, eFortTyp.ENDE);
				Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.LOG);
				if (CANCELLED) {
					string abbruch = "Das Entladen von Daten in die Datenbank wurde abgebrochen.";
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(abbruch, "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
					Umgebung.Melde(-1, abbruch, eMeldTyp.WARNUNG, eProtokollTyp.SCHWERWIEGEND);
				}
				Umgebung.Melde(-1, "Datenübertragung beendet " + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
			}
			return ergebnisListe;
		}
		
		/// <summary>
		/// Runs each "initscript" (before) or "sqlscript" (after) entry of the user settings as one
		/// statement batch, in order; the first negative result returns false. Nothing runs after a
		/// cancel.
		/// </summary>
		private bool BearbeiteSkripte(ref DBVerbindung verb, bool bPostfix) {
			if (!CANCELLED) {
				List<string> skripte = metadata.GibBenutzerEinstellung(bPostfix ? "sqlscript" : "initscript");
				string lage = !bPostfix ? " vor" : " nach";
				if (skripte != null && skripte.Count > 0) {
					Umgebung.Melde(-1, "Führe " + skripte.Count.ToString() + lage + "gelagerte Skripte aus " + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
					string präfix = "Führe" + lage + "gelagerte Skripte aus: (Skript ";
					string suffix = " von " + skripte.Count.ToString() + ")";
					int nummer = 0;
					foreach (string skript in skripte) {
						nummer++;
						Umgebung.Melde(-1, präfix + nummer.ToString() + suffix, eMeldTyp.INFO, eProtokollTyp.LOG);
						if (verb.PGDatenÄndern(skript) < 0) {
							OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Ausführung des" + lage + "gelagerten Skriptes mit der laufenden Nummer " + nummer.ToString() + ". Bitte untersuchen Sie das Protokoll.", "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
							return false;
						}
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Runs the collected indexes and then the collected constraints, each as one batch with
		/// the timeout raised 500-fold, then every statement in indexListe with a 50-fold timeout,
		/// progress and cancel checks. A cancel stops the loop yet still returns true; every path
		/// restores the timeout.
		/// </summary>
		private bool ErstelleIndizes(ref DBVerbindung verb, Fortschrittswaechter progress, Abbruchsignal cancel) {
			if (collectIndexes.Length > 0) {
				string meldung = "Erzeuge Indizes... ";
				int timeout = verb.Timeout;
				verb.Timeout = 500 * timeout;
				Umgebung.Melde(-1, meldung, eMeldTyp.INFO, eProtokollTyp.LOG);
				Umgebung.Melde(-1, meldung + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				int rv = verb.PGDatenÄndern(collectIndexes.ToString());
				Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.LOG);
				if (rv < 0) {
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Indexerstellung.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
					verb.Timeout = timeout;
					return false;
				}
				verb.Timeout = timeout;
			}
			if (collectConstraints.Length > 0) {
				string meldung = "Erzeuge Einschränkungen... ";
				int timeout = verb.Timeout;
				verb.Timeout = 500 * timeout;
				Umgebung.Melde(-1, meldung, eMeldTyp.INFO, eProtokollTyp.LOG);
				Umgebung.Melde(-1, meldung + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				int rv = verb.PGDatenÄndern(collectConstraints.ToString());
				Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.LOG);
				if (rv < 0) {
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Erstellung der Einschränkungen.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
					verb.Timeout = timeout;
					return false;
				}
				verb.Timeout = timeout;
			}
			// indexListe holds the relation-table indexes and OID indexes deferred under RESET;
			// running them one per call lets progress and cancel be checked between them.
			if (indexListe != null) {
				int anzahl = indexListe.Count;
				double prozent = 100.0 / (anzahl > 0 ? anzahl : 1);
				double position = 0;
				if (progress != null)
					progress.Melde(0, eFortTyp.RESET);
				string meldung = "Erzeuge Indizes für Relationen... ";
				int timeout = verb.Timeout;
				verb.Timeout = 50 * timeout;
				Umgebung.Melde(-1, meldung, eMeldTyp.INFO, eProtokollTyp.LOG);
				Umgebung.Melde(-1, meldung + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				foreach (string idxdef in indexListe) {
					position += prozent;
					if (progress != null)
						progress.Melde((int) position, eFortTyp.FORTSCHRITT);
					if (cancel != null) {
						CANCELLED = cancel.Empfange();
						if (CANCELLED) {
							Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.LOG);
							verb.Timeout = timeout;
							break;
						}
					}
					if (verb.PGDatenÄndern(idxdef) < 0) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Indexerstellung.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.LOG);
						verb.Timeout = timeout;
						return false;
					}
				}
				verb.Timeout = timeout;
			}
			if (progress != null)
				progress.Melde(0, eFortTyp.ENDE);
			Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.LOG);
			return true;
		}
		
		/// <summary>
		/// Waits up to about 50 seconds (polls of 500 ms) for workers to go idle, logs if some are
		/// still busy, and commits regardless.
		/// </summary>
		private void GuardedCommit(DBVerbindung verb) {
			if (ActiveThreads > 0) {
				int rv = Wait4Threads2Finish(100, 500);
				if (rv > 0)
					Umgebung.Melde(-1, "Warten auf Fertigstellung aktiver Threads gescheitert, es laufen noch " + rv.ToString() + "Threads.", eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
			}
			verb.Commit();
		}
		
		/// <summary>
		/// Decides whether an Objektart is left out in a pass; only UML-derived data or EXPRESSGEOM
		/// off can cause a skip. From pass 2 on, geometry-schema types and direct_position are
		/// skipped when EXPRESSGEOM is off, and in UML data a Koordinatenreferenzsystem object is
		/// skipped when none of its object values points to a non-key target that would itself be
		/// kept. Pass 1 applies the same idea to Linienfunktion and to names starting with
		/// Koordinatenreferenzsystem. Without fObj, as in table pre-creation, only the name rules
		/// apply.
		/// </summary>
		private bool Geometriebezug(bool bUML, Objektart oa, Fachobjekt fObj, string name, int pass) {
			bool skip = false;
			if (bUML || !EXPRESSGEOM) {
				if (pass >= 2) {
					if (oa.GibSchemaname().IndexOf("Geometrieschema") >= 0 || "direct_position".Equals(name)) {
						skip = !EXPRESSGEOM;
					} else if (bUML && fObj != null && "Koordinatenreferenzsystem".Equals(name)) {
						int bezüge = 0;
						foreach (AnyType wert in fObj.GibEigenschaften(false)) {
							eTyp typ = wert.GibTyp();
							if (typ.Equals(eTyp.OBJEKT)) {
								Enumerator e = wert.GibEnumerator();
								while (e.MoveNext()) {
									Objektart ziel = e.GibObjekt<Fachobjekt>().GibObjektart();
									if (!ziel.IstSchluesseltabelle() && !Geometriebezug(bUML, ziel, null, ziel.GibName(), pass))
										bezüge++;
								}
								e.Vernichte();
							}
							wert.Vernichte();
						}
						skip = bezüge == 0;
					}
				} else if (pass == 1) {
					if ("Linienfunktion".Equals(name)) {
						skip = !EXPRESSGEOM;
					} else if (bUML && fObj != null && name.StartsWith("Koordinatenreferenzsystem")) {
						// Counts referenced Koordinatenreferenzsystem objects that the pass-2 rule
						// keeps; a count of zero means skip.
						int bezüge = 0;
						foreach (AnyType wert in fObj.GibEigenschaften(false)) {
							eTyp typ = wert.GibTyp();
							if (typ.Equals(eTyp.OBJEKT)) {
								Enumerator e = wert.GibEnumerator();
								while (e.MoveNext()) {
									Fachobjekt ziel = e.GibObjekt<Fachobjekt>();
									string zielName = ziel.GibObjektartname();
									if ("Koordinatenreferenzsystem".Equals(zielName) && !Geometriebezug(bUML, ziel.GibObjektart(), ziel, zielName, 2))
										bezüge++;
								}
								e.Vernichte();
							}
							wert.Vernichte();
						}
						skip = bezüge == 0;
					}
				}
			}
			return skip;
		}
		
		/// <summary>
		/// Writes all objects in two passes over the filtered data set: pass 1 key tables and
		/// enumerations, pass 2, with the filter inverted, everything else, so key-table oids exist
		/// before other objects refer to them. Returns false on a failed object or worker; a cancel
		/// commits open work and ends the current pass.
		/// </summary>
		private bool UebertrageDatenbestand(ref DBVerbindung verb, DBAuswahl wahl, Datenbestand bestand, Version bestandVersion, Fortschrittswaechter progress, Abbruchsignal cancel) {
			// The filter lists the key-table and enumeration types; the caches of columns, key
			// columns, enum entries and deferred DDL are reset for this run.
			Objektartfilter filter = Objektartfilter.Erzeuge(ErstelleObjektartFilter(wahl, bestand, bestandVersion));
			metadata.Schreibe(ENCODING);
			int pass = 1;
			if (objektartSpalten != null)
				objektartSpalten.Clear();
			if (keytableSpalten != null)
				keytableSpalten.Clear();
			if (enumEntries != null)
				enumEntries.Clear();
			else
				enumEntries = new SortedList();
			collectIndexes.Clear();
			collectConstraints.Clear();
			
			string meldung;
			bool skip = false;
			bool bUML = bestand.GibVersion().GibModellierung().Equals(eModellierung.MODELLABLEITUNG);
			
			// Transfer leaves out table creation and column filling in threaded mode, so here
			// every table and column list is created first in one transaction, key tables in pass
			// 1 and the other types in pass 2.
			if (m_bUseThreads) {
				meldung = "Definiere alle Tabellen... ";
				Umgebung.Melde(-1, meldung, eMeldTyp.INFO, eProtokollTyp.LOG);
				Umgebung.Melde(-1, meldung + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				ArrayList objektarten = bestand.GibObjektarten();
				verb.BeginneTransaktion();
				for (; pass < 3; pass++) {
					foreach (string oaName in objektarten) {
						Objektart oa = Objektart.Gib(oaName, bestandVersion);
						bool keyOrEnum = oa.IstSchluesseltabelle() || oa.IstAufzaehlung();
						// Pass 1 handles only key/enum types, pass 2 only the others.
						if (pass != 1 || keyOrEnum) {
							if (!(pass == 2 && keyOrEnum)) {
								skip = Geometriebezug(bUML, oa, null, oaName, pass);
								if (!skip) {
									bool ok = PrüfeObjektartTabelle(this, verb, oa);
									if (ok)
										ok |= FülleSpalten(verb, oa, oaName);
									if (!ok)
										return false;
								}
							}
						}
					}
				}
				verb.Commit();
			}
			
			pass = 1;
			meldung = "Lade Schlüsseltabellen... ";
			Umgebung.Melde(-1, meldung, eMeldTyp.INFO, eProtokollTyp.LOG);
			Umgebung.Melde(-1, meldung + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
			int iAnz = bestand.GibAnzahl();
			double prozent = 100.0 / (iAnz > 0 ? iAnz : 1);
			double position = 0;
			string letzteOa = "";
			string vonAnzahl = "";
			insertZwTab = null;
			blocked = null;
			int passes = 3;
			
			while (pass < passes) {
				if (progress != null)
					progress.Melde(0, eFortTyp.RESET);
				// Inverting makes the enumerator return the types outside the key/enum list.
				if (pass == 2)
					filter.Invertiere(true);
				
				int zähler = 0;
				int oaAnzahl = 0;
				int intervall = 47;
				bool melden = false;
				Enumerator e = bestand.GibEnumerator(filter);
				Objektinformation info = null;
				while (!e.IstBeendet()) {
					position += prozent;
					if (progress != null)
						progress.Melde((int) position, eFortTyp.FORTSCHRITT);
					if (cancel != null) {
						CANCELLED = cancel.Empfange();
						if (CANCELLED) {
							if (letzteOa.Length > 0)
								GuardedCommit(verb);
							break;
						}
					}
					// A failed worker stops the producing loop: the enumerator is released and
					// running workers are awaited.
					if (m_bUseThreads) {
						_threadGuard.WaitOne();
						bool erfolg = m_bSuccess;
						_threadGuard.ReleaseMutex();
						if (!erfolg) {
							e.Vernichte();
							Wait4Threads2Finish(100, 500);
							return false;
						}
					}
					
					Fachobjekt fo = e.GibObjekt<Fachobjekt>();
					Objektart oa = fo.GibObjektart();
					bool keyOrEnum = oa.IstSchluesseltabelle() || oa.IstAufzaehlung();
					// Objects of the wrong kind for this pass are passed over.
					if (pass == 1 && !keyOrEnum || pass == 2 && keyOrEnum) {
						e.Weiter();
						continue;
					}
					
					string oaName = oa.GibName();
					// On a new Objektart the previous partial batch is queued, counters restart,
					// and the prepared statements, which belong to one table, are dropped.
					if (letzteOa != oaName) {
						if (m_bUseThreads && info != null && info.Count > 0)
							addNext(info);
						info = null;
						zähler = 0;
						oaAnzahl = bestand.GibAnzahlObjekte(oaName);
						melden = true;
						// Transaction size and log interval depend on the type's object count only
						// when transactionCount differs from 10: under 1000 objects every 47th is
						// logged, under 50000 every 97th, otherwise commits come every 100000
						// objects and logs every 997th.
						if (transactionCount != 10) {
							transactionCount = 1000;
							if (oaAnzahl < 1000)
								intervall = 47;
							else if (oaAnzahl < 50000)
								intervall = 97;
							else {
								transactionCount = 100000;
								intervall = 997;
							}
						}
						vonAnzahl = " von " + oaAnzahl.ToString() + ")";
						skip = Geometriebezug(bUML, oa, fo, oaName, pass);
						if (!skip)
							Umgebung.Melde(-1, "   " + DateTime.Now.ToString() + ": Starte Objektart " + oaName + " mit " + oaAnzahl.ToString() + " Fachobjekt" + (oaAnzahl != 1 ? "en" : ""), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
						insertOa = null;
						updateOa = null;
						parameters = null;
					}
					zähler++;
					
					// With outer transactions, sequential mode commits and reopens the connection
					// every transactionCount objects and on each new Objektart; zähler restarts at
					// 1 for a new type, so the type change opens its first transaction. In
					// threaded mode only letzteOa is updated here, and processNext opens
					// transactions per batch.
					if (TRANSACTION_OUTER) {
						if (zähler % transactionCount == 0 || oaName != letzteOa) {
							if (!m_bUseThreads && TRANSACTION_ACTIVE) {
								if (letzteOa.Length > 0)
									verb.Commit();
								if (!m_bUseThreads)
									verb = DBVerbindung.PGÖffneNeu(verb);
								verb.BeginneTransaktion();
							}
							letzteOa = oaName;
						}
					} else if (oaName != letzteOa) {
						// Without outer transactions a new Objektart still gets a fresh connection
						// in sequential mode.
						letzteOa = oaName;
						if (!m_bUseThreads)
							verb = DBVerbindung.PGÖffneNeu(verb);
					}
					
					// Logs the first object of a type and then every intervall-th; melden stays
					// true for types smaller than intervall, so a type of 30 objects with interval
					// 47 has every object logged.
					if (melden || zähler % intervall == 0) {
						Umgebung.Melde(-1, meldung + "(" + (skip ? "übergehe " : "") + oaName + " " + zähler.ToString() + vonAnzahl, eMeldTyp.INFO, eProtokollTyp.LOG);
						melden = oaAnzahl < intervall;
					}
					
					if (skip) {
						e.Weiter();
						continue;
					}
					
					string objId = null;
					// Key entries are identified by their InternId text, other objects by the
					// intern id set in BestimmeObjektIds or, with local ids, by the OKLABI
					// identifier.
					if (pass == 1) {
						AnyType kennung = fo.Gib(FoIdentifizierer.InternId);
						if (!kennung.IstUnbelegt() && kennung.GibTyp() == eTyp.ZEICHENKETTE)
							objId = kennung.Gib<string>();
					} else {
						int intern = fo.GibInternId();
						if (intern != 0)
							objId = intern.ToString();
						else if (useInternalId)
							objId = fo.GibIdentifizierer().ToString();
					}
					
					if (objId != null && objId.Length > 0) {
						// A leading "objektart." prefix is removed case-insensitively, e.g.
						// "strasse.17" for Strasse becomes "17"; an id no longer than the prefix
						// is kept as it is.
						string präfix = oaName.ToLower() + ".";
						if (objId.Length > präfix.Length && objId.ToLower().StartsWith(präfix))
							objId = objId.Substring(präfix.Length);
						if (info == null) {
							// Reset is !RESET, so Transfer looks for existing rows only when not
							// overwriting.
							info = new Objektinformation(verb, !RESET, fo, oa, objId);
							if (m_bUseThreads && TRANSACTION_ACTIVE && TRANSACTION_OUTER)
								info.Transaction = true;
						} else
							info.Add(fo, objId);
						
						// Threaded mode queues full batches of InfoCapacity objects; sequential
						// mode writes each object at once as a batch of one.
						if (m_bUseThreads) {
							if (info.Count == InfoCapacity) {
								addNext(info);
								info = null;
							}
						} else {
							if (!processNext(info)) {
								OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Übertragung des Fachobjekts " + objId + ". Die Übertragung des Bestandes wird abgebrochen.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
								e.Vernichte();
								return false;
							}
							info = null;
						}
					} else {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Übertragung eines Fachobjekts, ID ist fehlerhaft. Die Übertragung des Bestandes wird abgebrochen.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						e.Vernichte();
						return false;
					}
					e.Weiter();
				}
				// A final partial batch is queued at the end of each pass.
				if (m_bUseThreads && info != null && info.Count > 0) {
					addNext(info);
					info = null;
				}
				e.Vernichte();
				pass++;
				if (pass == 2) {
					meldung = "Lade Daten... ";
					Umgebung.Melde(-1, meldung, eMeldTyp.INFO, eProtokollTyp.LOG);
					Umgebung.Melde(-1, meldung + DateTime.Now.ToString(), eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				}
				if (progress != null)
					progress.Melde(0, eFortTyp.ENDE);
				position = 0;
			}
			
			// Commits the last open outer transaction of sequential mode.
			if (TRANSACTION_ACTIVE && TRANSACTION_OUTER && !CANCELLED && !m_bUseThreads && letzteOa.Length > 0)
				GuardedCommit(verb);
			return true;
		}
		
		/// <summary>
		/// Writes one batch. Sequential calls pass no buffer, so Transfer executes each statement
		/// itself; worker calls collect SQL in a buffer of initial capacity 131072 characters, sent
		/// when it grows past 131000 characters or after the last object. The loop runs once more
		/// after Fobj returns null to flush what remains. With the Transaction flag the batch gets
		/// its own transaction, committed in the finally block under _importGuard even after a
		/// failure.
		/// </summary>
		private bool processNext(Objektinformation info) {
			StringBuilder sb = m_bUseThreads ? new StringBuilder(131072) : null;
			// The flag is set in UebertrageDatenbestand only in threaded mode with active outer
			// transactions.
			bool bTransaction = info.Transaction;
			if (bTransaction)
				info.Verbindung.BeginneTransaktion();
			try {
				Fachobjekt fObj;
				do {
					fObj = info.Fobj;
					if (fObj != null && !ÜbertrageFachobjekt(info.Verbindung, info.Reset, fObj, info.OA, info.ObjId, sb)) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Übertragung des Fachobjekts " + info.ObjId + ". Die Übertragung des Bestandes wird abgebrochen.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						return false;
					}
					if (sb != null) {
						// Flushes when the batch has ended with text pending, or when the buffer
						// holds more than 131000 characters.
						if (fObj == null && sb.Length > 0 || sb.Length > 131000) {
							if (info.Verbindung.PGDatenÄndern(sb.ToString()) < 0) {
								OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Übernahme eines Fachobjekts mit der Kennung " + info.ObjId, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
								if (MitTransaktion)
									info.Verbindung.Rollback();
								return false;
							}
							sb.Clear();
						}
					}
				} while (fObj != null);
			} finally {
				if (bTransaction) {
					if (_importGuard != null)
						_importGuard.WaitOne();
					info.Verbindung.Commit();
					if (_importGuard != null)
						_importGuard.ReleaseMutex();
				}
			}
			return true;
		}
		
		/// <summary>
		/// Builds the relation-table DDL without version suffix by clearing AltesFormat around the
		/// call. With RESET an existing table is dropped and created anew, and its index definition
		/// goes into indexListe to run after loading; without RESET a new table gets its indexes at
		/// once and an existing one is left as it is.
		/// </summary>
		private bool PruefeZwischentabelle(ref DBVerbindung verb, bool bRelTab, Version bestandVersion) {
			indexListe = null;
			string indexDef = "";
			string indexDrop = "";
			bool altesFormat = metadata.AltesFormat;
			metadata.AltesFormat = false;
			string tabdef = ErzeugeZwischentabellendefinition(metadata, bestandVersion, ENCODING, ref indexDef, ref indexDrop);
			metadata.AltesFormat = altesFormat;
			
			if (bRelTab && RESET) {
				bRelTab = false;
				int timeout = verb.Timeout;
				verb.Timeout = 5 * timeout;
				try {
					string drop = LöscheZwischentabellendefinition(metadata, bestandVersion, ENCODING);
					if (verb.PGDatenÄndern(drop) < 0) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Löschen der Tabelle für die Relationen. Es werden keine Daten übertragen", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						return false;
					}
				} finally {
					verb.Timeout = timeout;
				}
			}
			
			if (!bRelTab) {
				if (RESET) {
					if (indexListe == null)
						indexListe = new ArrayList();
					indexListe.Add(indexDef);
				} else {
					tabdef = tabdef + "\n" + indexDef;
				}
				if (verb.PGDatenÄndern(tabdef) < 0) {
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Anlegen der Zwischentabelle für die Relationen. Es werden keine Daten übertragen", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
					return false;
				}
			} else if (RESET) {
				if (indexListe == null)
					indexListe = new ArrayList();
				indexListe.Add(indexDef);
				int timeout = verb.Timeout;
				verb.Timeout = 3 * timeout;
				try {
					verb.PGDatenÄndern(indexDrop);
				} finally {
					verb.Timeout = timeout;
				}
			}
			return true;
		}
		
		/// <summary>
		/// With RESET the tables are cleaned up to three times: old-format tables, then the list
		/// read with the flag true, then with false; BereinigeTabellen empties the list each time,
		/// so table names are read again in between. Without RESET the existing tables are only
		/// read.
		/// </summary>
		private bool PruefeDatentabellen(ref DBVerbindung verb, Fortschrittswaechter progress) {
			if (RESET) {
				if (metadata.AltesFormat && !BereinigeTabellen(ref verb, metadata, metadata.OkstraVersion, objektartListe, progress, ENCODING))
					return false;
				metadata.LiesTabellennamen(ENCODING);
				objektartListe = metadata.GibObjektarten(ENCODING, true);
				if (!BereinigeTabellen(ref verb, metadata, metadata.OkstraVersion, objektartListe, progress, ENCODING))
					return false;
				metadata.LiesTabellennamen(ENCODING);
				metadata.AltesFormat = false;
				objektartListe = metadata.GibObjektarten(ENCODING, false);
				if (!BereinigeTabellen(ref verb, metadata, metadata.OkstraVersion, objektartListe, progress, ENCODING))
					return false;
			} else {
				metadata.LiesTabellennamen(ENCODING);
				objektartListe = metadata.GibObjektarten(ENCODING, false);
			}
			return true;
		}
		
		/// <summary>
		/// Creates the OID sequence, the header table and the history table when the metadata
		/// reports them missing.
		/// </summary>
		private bool PruefeTabellen(ref DBVerbindung verb) {
			if (!metadata.HatOidSequenz && verb.PGDatenÄndern(ErzeugeSequenzdefinition(metadata, ENCODING)) < 0) {
				Umgebung.Melde(-1, "Fehler beim Anlegen der Sequenz für die OID-Vergabe. Es werden keine Daten übertragen", eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				return false;
			}
			if (!metadata.HatHeader && verb.PGDatenÄndern(ErzeugeHeaderdefinition(metadata, ENCODING)) < 0) {
				Umgebung.Melde(-1, "Fehler beim Anlegen der Kopfdatentabelle für die Fachobjekte. Es werden keine Daten übertragen", eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				return false;
			}
			if (!metadata.HatVonNach && verb.PGDatenÄndern(ErzeugeHistdefinition(metadata, ENCODING)) < 0) {
				Umgebung.Melde(-1, "Fehler beim Anlegen der Zwischentabelle für die Historisierung der Fachobjekte. Es werden keine Daten übertragen", eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Returns the key-table and enumeration types for the pass filter. With reduced geometry,
		/// types from the geometry schema, Netzbereich and subclasses of Bereichsobjekt are
		/// recorded in ohneGeometrie, and direct_position is always added.
		/// </summary>
		private ArrayList ErstelleObjektartFilter(DBAuswahl wahl, Datenbestand bestand, Version bestandVersion) {
			ohneGeometrie = new SortedList<string, Objektart>();
			ArrayList filter = new ArrayList();
			foreach (string oaName in bestand.GibObjektarten()) {
				Objektart oa = Objektart.Gib(oaName, bestandVersion);
				if (oa.IstSchluesseltabelle() || oa.IstAufzaehlung())
					filter.Add(oa);
				if (wahl.ReduzierteGeometrie) {
					if (oa.GibSchemaname().IndexOf("Geometrieschema") >= 0) {
						ohneGeometrie.Add(oaName, oa);
					} else if (oaName == "Netzbereich") {
						ohneGeometrie.Add(oaName, oa);
					} else {
						ArrayList superklassen = new ArrayList();
						OKSTRAWerkzeug.Navigator.GibSuperklassen(oa, ref superklassen);
						if (superklassen.Contains("Bereichsobjekt"))
							ohneGeometrie.Add(oaName, oa);
					}
				}
			}
			if (wahl.ReduzierteGeometrie && !ohneGeometrie.ContainsKey("direct_position"))
				ohneGeometrie.Add("direct_position", Objektart.Gib("direct_position", bestandVersion));
			return filter;
		}
		
		/// <summary>
		/// Empties the relation table if present, then drops the tables listed in objektartListe.
		/// Entries with a null value count only when metadata is given and the key starts with the
		/// relation-table name, is longer and is not its _data table; those are dropped with IF
		/// EXISTS. Key-table, enumeration and such relation-table drops are collected and run as
		/// one batch after all other tables have been dropped one by one. The list is cleared at
		/// the end.
		/// </summary>
		public static bool BereinigeTabellen(ref DBVerbindung verb, DBMetadaten meta, Version bestandVersion, SortedList objektartListe, Fortschrittswaechter progress, string ENCODING) {
			int anzahl = objektartListe.Count;
			double prozent = 100.0 / (anzahl > 0 ? anzahl : 1);
			double position = 0;
			Umgebung.Melde(-1, "Datenbank aufräumen...", eMeldTyp.INFO, eProtokollTyp.LOG);
			string suf = GibTabellensuffix(meta, bestandVersion);
			string tabname = verb.Zwischentabelle + suf;
			verb.DBMetadaten.LiesTabellennamen(ENCODING);
			
			// The relation rows are deleted; the table itself stays.
			if (verb.DBMetadaten.TabelleVorhanden(tabname, ENCODING)) {
				int timeout = verb.Timeout;
				verb.Timeout = 5 * timeout;
				try {
					if (verb.PGDatenÄndern("DELETE FROM " + (meta != null ? meta.GibTabelle(tabname) : tabname) + ";") < 0) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Leeren der Tabelle für die Relationen. Es werden keine Daten übertragen", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						return false;
					}
				} finally {
					verb.Timeout = timeout;
				}
			}
			
			string keySql = "";
			IDictionaryEnumerator e = objektartListe.GetEnumerator();
			if (progress != null)
				progress.Melde(0, eFortTyp.RESET);
			while (e.MoveNext()) {
				position += prozent;
				if (progress != null)
					progress.Melde((int) position, eFortTyp.FORTSCHRITT);
				
				string zwischentabelle = null;
				if (e.Value == null) {
					if (meta != null) {
						zwischentabelle = e.Key as string;
						if (!zwischentabelle.StartsWith(verb.Zwischentabelle) || zwischentabelle.Length <= verb.Zwischentabelle.Length || zwischentabelle.Equals(verb.Zwischentabelle + "_data"))
							zwischentabelle = null;
					}
					if (zwischentabelle == null)
						continue;
				}
				
				Objektart oa = (Objektart) e.Value;
				tabname = oa == null ? zwischentabelle : GibTabellenname(meta, oa);
				// Key-table, enumeration and relation-table entries go into keySql instead of
				// being dropped at once.
				if (oa != null && (oa.IstAufzaehlung() || oa.IstSchluesseltabelle()) || object.Equals(tabname, zwischentabelle)) {
					if (object.Equals(tabname, zwischentabelle))
						keySql += "DROP TABLE IF EXISTS " + tabname + " CASCADE;\n";
					else
						keySql += "DROP TABLE " + tabname + " CASCADE;\n";
				} else {
					int timeout = verb.Timeout;
					verb.Timeout = 5 * timeout;
					try {
						string sql = String.Format("DROP TABLE {0} CASCADE;", tabname);
						if (verb.PGDatenÄndern(sql) < 0) {
							OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Löschen der Tabelle für die Objektart " + e.Key.ToString() + ". Es werden keine Daten übertragen", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
							return false;
						}
					} finally {
						verb.Timeout = timeout;
					}
				}
			}
			
			if (keySql.Length > 0) {
				int timeout = verb.Timeout;
				verb.Timeout = 5 * timeout;
				try {
					if (verb.PGDatenÄndern(keySql) < 0) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Löschen der Tabellen für die Schlüsseltabellen. Es werden keine Daten übertragen", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						return false;
					}
				} finally {
					verb.Timeout = timeout;
				}
			}
			
			objektartListe.Clear();
			if (progress != null)
				progress.Melde(0, eFortTyp.ENDE);
			return true;
		}
		
		/// <summary>
		/// Looks up the four strings registered for a reference-system code, building the table on
		/// first use; unknown codes give null. SchreibeRelation writes the first two directly and
		/// uses the last two as Kennung values for version 1.15.
		/// </summary>
		public static string[] WandleSRS(eKoordRefSys eSRS) {
			if (srsMap == null) {
				srsMap = new Hashtable(16);
				srsMap.Add(31466, new string[] { "DHDN", "3GK2", "1", "1" });
				srsMap.Add(31467, new string[] { "DHDN", "3GK3", "1", "2" });
				srsMap.Add(31468, new string[] { "DHDN", "3GK4", "1", "3" });
				srsMap.Add(31469, new string[] { "DHDN", "3GK5", "1", "4" });
				srsMap.Add(2397, new string[] { "42-83", "3GK3", "2", "2" });
				srsMap.Add(2398, new string[] { "42-83", "3GK4", "2", "3" });
				srsMap.Add(2399, new string[] { "42-83", "3GK5", "2", "4" });
				srsMap.Add(28462, new string[] { "42-83", "6GK2", "2", "5" });
				srsMap.Add(28463, new string[] { "42-83", "6GK3", "2", "6" });
				srsMap.Add(4326, new string[] { "WGS84", "LatLon", "4", "9" });
				srsMap.Add(4979, new string[] { "WGS84", "LatLonH", "4", "9" });
				srsMap.Add(4258, new string[] { "ETRS89", "LatLon", "5", "9" });
				srsMap.Add(4937, new string[] { "ETRS89", "LatLonH", "5", "9" });
				srsMap.Add(25832, new string[] { "ETRS89", "UTM32", "5", "7" });
				srsMap.Add(25833, new string[] { "ETRS89", "UTM33", "5", "8" });
			}
			int schlüssel = (int) eSRS;
			if (srsMap.ContainsKey(schlüssel))
				return (string[]) srsMap[schlüssel];
			return null;
		}
		
		/// <summary>
		/// Maps 4979 to 4326 for SRID tags; every other code passes through.
		/// </summary>
		public static int GibSRS(int srs) {
			if (srs == 4979)
				return 4326;
			return srs;
		}
		
		/// <summary>
		/// Blocks while _maxList batches are queued or running, then appends under _ressourceGuard.
		/// </summary>
		private void addNext(Okstra2Db.Objektinformation info) {
			_threadPool.WaitOne();
			//	Ressource acquired
			_ressourceGuard.WaitOne();
			listInfo.Add(info);
			_ressourceGuard.ReleaseMutex();
		}

		/// <summary>
		/// Worker loop: under _ressourceGuard it exits when stopping with an empty queue, otherwise
		/// it takes the oldest batch, creates its own connection on first use from the batch's
		/// connection and binds the batch to it. Outside the lock it marks itself active, runs
		/// processNext and records failure in m_bSuccess; exceptions are logged. Each processed
		/// batch releases one semaphore slot; with an empty queue it sleeps 5 ms and polls again.
		/// </summary>
		private void Worker() {
			while (true) {
				_ressourceGuard.WaitOne();	// block until object available
				// Exiting only with an empty queue lets workers finish batches still queued when
				// init sets the stop flag.
				if (m_bStopThread && listInfo.Count == 0) {
					DBVerbindung pg = mapConnection[Thread.CurrentThread.ManagedThreadId];
					if (pg != null) {
						pg.SchließePG();
						mapConnection[Thread.CurrentThread.ManagedThreadId] = null;
					}
					_ressourceGuard.ReleaseMutex();
					return;	// abort!
				}
				if (listInfo.Count > 0) {
					//	process
					Objektinformation info = listInfo[0];
					listInfo.RemoveAt(0);
					int iThread = Thread.CurrentThread.ManagedThreadId;
					DBVerbindung pg = mapConnection[iThread];
					// First batch for this thread: a connection of its own is opened, modelled on
					// the batch's connection.
					if (pg == null) {
						pg = DBVerbindung.ErzeugePGVerbindung(info.Verbindung);
						mapConnection[iThread] = pg;
					}
					info.Verbindung = pg;
					_ressourceGuard.ReleaseMutex();

					try {
						_threadGuard.WaitOne();
						if (!setActive.Contains(iThread)) 
							setActive.Add(iThread);
						_threadGuard.ReleaseMutex();

						// processNext shows its own message before returning false; m_bSuccess
						// lets the producing loop stop.
						if (!processNext(info)) {
							_threadGuard.WaitOne();
							m_bSuccess = false;
							_threadGuard.ReleaseMutex();
						}
						
						_threadGuard.WaitOne();
						setActive.Remove(iThread);
						_threadGuard.ReleaseMutex();
					} catch (Exception aw) {
						string msg = "Fehler bei Übertragung eines Fachobjekts der Objektart " + info.OA.GibName() + ", Meldung: \"" + Ausnahme.GibAusnahmeText(aw);
						Umgebung.Melde(-1, msg, eMeldTyp.Fehler, eProtokollTyp.SCHWERWIEGEND);
						if (_threadGuard != null)
							_threadGuard.WaitOne();
						m_bSuccess = false;
						if (setActive != null && setActive.Contains(iThread))
							setActive.Remove(iThread);
						if (_threadGuard != null)
							_threadGuard.ReleaseMutex();
					}
					_threadPool.Release();
				} else {
					_ressourceGuard.ReleaseMutex();
					Thread.Sleep(5);
				}
			}
		}

		public static int InfoCapacity { get { return infoCapacity; } }

		/// <summary>
		/// True only with per-statement transactions and no outer transaction; Transfer,
		/// processNext and PrüfeObjektartTabelle then begin, commit or roll back around each write.
		/// </summary>
		public bool MitTransaktion { get { return TRANSACTION_ACTIVE && !TRANSACTION_OUTER; } }
		
		public SortedList ObjektartListe { get { return objektartListe; } }
		
		public Profil Profil { get { return profil; } }
		
	#region IPlugin Members

		public string Kategorie { get { return "Datenbank"; } }

		public string Beschreibung { get { return "entladen"; } }

		public string Gruppe { get { return "Datenbank"; } }

		/// <summary>
		/// These texts come back as the mode in parms[0], where FuehreAus matches "steuerdatei",
		/// "profil" and "nur mit profil-eigenschaften".
		/// </summary>
		public string[] Untergruppen { get { return new string[] { "in Datenbank", "in Datenbank, Steuerdatei lesen", "in Datenbank, Profil beachten", "in Datenbank, nur mit Profil-Eigenschaften" }; } }

		public bool Multibestand { get { return false; } }

		public bool Anzeige { get { return this.anzeige; } set { this.anzeige = value; } }

		public bool Sichtbarkeit { get { return this.sichtbarkeit; } set { this.sichtbarkeit = value; } }

		public object[] Parameter { get { return this.parameter; } set { this.parameter = value; } }

		public object[] Ergebnis { get { return this.ergebnis; } set { this.ergebnis = value; } }
		
		/// <summary>
		/// True when geometry is off altogether or the Objektart is in the reduced-geometry list.
		/// </summary>
		private bool OhneGeometrie(string oaname) { return !GEOMETRY || ohneGeometrie.ContainsKey(oaname); }
		
		/// <summary>
		/// Assigns database ids to all objects except key tables and enumerations: FoIdentifizierer
		/// yields ObjektOid, which is stored as the object's intern id (cast to int) for Transfer
		/// and the relation rows. The table name and whether the type has an OkstraId property are
		/// recomputed whenever the Objektart name changes.
		/// </summary>
		private bool BestimmeObjektIds(ref DBVerbindung verb, Datenbestand bestand, Fortschrittswaechter progress) {
			Umgebung.Melde(-1, "Bestimme Objekt-ID's...", eMeldTyp.INFO, eProtokollTyp.LOG);
			
			if (progress != null)
				progress.Melde(0, eFortTyp.RESET);
					
			int iAnz = bestand.GibAnzahl();
			double prozent = 100.0 / (iAnz > 0 ? iAnz : 1);
			double position = 0;
			
			Enumerator e = null;

			string oa = "";
			string tab = "";
			string schema = FoIdentifizierer.OkstraId;
			bool hasGuid = false;
			
			 try {
				for (e = bestand.GibEnumerator(); !e.IstBeendet(); e.Weiter()) {

					position += prozent;
					if (progress != null)
						progress.Melde((int) position, eFortTyp.FORTSCHRITT);

					Fachobjekt fo = e.GibObjekt<Fachobjekt>();
					Objektart obart = fo.GibObjektart();
					bool skip = false;
					// With EXPRESSGEOM off, geometry-schema types, direct_position and
					// Linienfunktion get no id here.
					if (obart.GibSchemaname().IndexOf("Geometrieschema") >= 0 || "direct_position".Equals(obart.GibName()) || "Linienfunktion".Equals(obart.GibName()))
						skip = !EXPRESSGEOM;
					
					if (!obart.IstSchluesseltabelle() && !obart.IstAufzaehlung()) {
						string oaname = obart.GibName();
						
						if (oa != oaname) {
							Umgebung.Melde(-1, "Bestimme Objekt-ID's... (" + oaname + (skip ? ": übergehen)" : ")"), eMeldTyp.INFO, eProtokollTyp.LOG);
							oa = oaname;
							tab = GibTabellenname(metadata, obart);
							hasGuid = false;
							if (metadata.MitGuid) {
								foreach (Eigenschaft eig in obart.GibEigenschaften(true)) {
									if (eig.GibName() == schema) {
										hasGuid = true;
										break;
									}
								}
							}
						}
						if (!skip) {
							FoIdentifizierer oId = new FoIdentifizierer(verb, metadata, fo, tab, hasGuid, ENCODING, useInternalId);
							long oi = oId.ObjektOid;
							fo.SetzeInternId((int) oi);
						}
					}
				}
			} finally {
				if (e != null)
					e.Vernichte();
			
				if (progress != null)
					progress.Melde(0, eFortTyp.ENDE);
			
				Umgebung.Melde(-1, "", eMeldTyp.INFO, eProtokollTyp.LOG);
			}
			
			return true;
		}
		
		/// <summary>
		/// Calls Transfer and turns any exception into a logged warning and false; library
		/// exceptions of severity KEINE or Fehler, and all other exceptions, add their stack trace.
		/// </summary>
		private bool ÜbertrageFachobjekt(DBVerbindung verb, bool bCheck, Fachobjekt fObj, Objektart oa, string objId, StringBuilder sb) {
			try {
				return Transfer(verb,bCheck,fObj,oa,objId,sb);
			} catch (Exception e) {
				try {
					string msg = "" + DateTime.Now.ToString() + ": Ausnahme bei Übertragung: ";
					string stackTrace = "";
					if (NavigatorObjekt.PrüfeTyp(e,typeof(Ausnahme))) {
						msg += ((Ausnahme)e).GibMeldungstext();
						eMeldTyp schwe = ((Ausnahme) e).GibSchwere();
						if (schwe.Equals(eMeldTyp.KEINE) || schwe.Equals(eMeldTyp.Fehler))
							stackTrace = ((Ausnahme)e).GibStackTrace();
					} else {
						msg += e.Message;
						try {
							stackTrace = e.StackTrace;
						} catch (Exception ise) {
							string isemsg = ise.Message;
						}
					}
					if (stackTrace.Length > 0)
						msg += ", Aufruf: " + stackTrace;
					Umgebung.Melde(-1, msg, eMeldTyp.WARNUNG, eProtokollTyp.SCHWERWIEGEND);
				} catch (Ausnahme aa) {
					aa.GibMeldungstext();
				}

				return false;		// zu diesem Fachobjekt gibt es einen Fehler!
			}
		}

		/// <summary>
		/// Caches the column list of an Objektart once. Non-inverse associations to instantiable
		/// conceptual, key or enumeration types come first: outside threaded mode their tables are
		/// created, and non-conceptual targets get their own column lists recursively. Kennung and
		/// Langtext properties of key/enum types are stored in keytableSpalten for IstVorhanden. A
		/// referenced table that cannot be created returns false.
		/// </summary>
		private bool FülleSpalten(DBVerbindung verb, Objektart oa, string oaName) {
			if (objektartSpalten == null)
				objektartSpalten = new SortedList();
			bool bIsKeyOrEnum = oa.IstSchluesseltabelle() || oa.IstAufzaehlung();
			if (!objektartSpalten.ContainsKey(oaName)) {
				//	populate dictionary with columns
				ArrayList eigList = oa.GibEigenschaften(true);
				ArrayList belegte = new ArrayList();
				
				Eigenschaft[] keyspalten = null;
				foreach (Eigenschaft eig in eigList) {
					if (eig.GibTyp() == eTyp.OBJEKT && !eig.IstInvers()) {
						//	add little for the key table, too
						Objektart ota = eig.GibAssoziation();
						if (ota == null || !ota.IstInstanzierbar() || !(ota.IstKonzeptionell() || ota.IstSchluesseltabelle() || ota.IstAufzaehlung()))
							continue;
						// In threaded mode the tables already exist from pre-creation, so only
						// column lists are filled; conceptual targets need none.
						if ((m_bUseThreads || PrüfeObjektartTabelle(this, verb, ota)) && (ota.IstKonzeptionell() || FülleSpalten(verb, ota, ota.GibName())))
							continue;
						return false;
					}
					if (bIsKeyOrEnum) {
						if (eig.IstKennung())
							belegte.Add(eig);
						else if (eig.IstLangtext())
							belegte.Add(eig);
					}
				}

				// Stored after the recursion, so a type is cached only after the types it
				// references.
				objektartSpalten.Add(oaName, GibSpalten(oa, eigList));
				if (belegte.Count > 0) {
					keyspalten = new Eigenschaft[belegte.Count];
					belegte.CopyTo(keyspalten);
					if (keytableSpalten == null)
						keytableSpalten = new SortedList();
					keytableSpalten[oaName] = keyspalten;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Writes one object. Sequential runs first ensure table and column list; objects of
		/// profile-barred types are skipped with true after one log line per type. Key-table
		/// entries found in the database are only recorded in enumEntries; new ones get an oid and
		/// are inserted with SCHEMA false. Other objects are inserted, or updated when bCheck finds
		/// their oid. The statement, followed by its relation rows, runs at once or is appended to
		/// sb.
		/// </summary>
		private bool Transfer(DBVerbindung verb, bool bCheck, Fachobjekt fObj, Objektart oa, string objId, StringBuilder sb) {
			if (fObj == null)
				return false;
				
			if (!m_bUseThreads) {
				if (!PrüfeObjektartTabelle(this, verb, oa))
					return false;
			}
			
			string oaName = oa.GibName();
			
			if (profil != null)
				if (!profil.IstZugelassen<Objektart>(oa)) {
					if (blocked == null)
						blocked = new Hashtable();
					if (!blocked.ContainsKey(oaName)) {
						blocked.Add(oaName, oa);
						Umgebung.Melde(-1, "Objektart " + oaName + " ist im Profil nicht unterstützt, Fachobjekte dieses Typs werden nicht geladen.", eMeldTyp.INFO, eProtokollTyp.SCHWERWIEGEND);
					}
					return true;
				}
			// In threaded mode the column list must already be cached by the pre-creation loop in
			// UebertrageDatenbestand.
			if (!m_bUseThreads) {
				if (!FülleSpalten(verb,oa,oaName))
					return false;
			}

			Eigenschaft[] spalten = (Eigenschaft[]) objektartSpalten[oaName];
			
			Eigenschaft[] keyspalten = keytableSpalten != null && keytableSpalten.ContainsKey(oaName) ? (Eigenschaft[]) keytableSpalten[oaName] : null;

			//	prepare SQL statement
			bool bNew = true;
			bool bGeom = OhneGeometrie(oaName);
			bool hasGuid = false;
			string oid = objId;
			// Key-table path; lookup and oid assignment run together under _keytableGuard, so two
			// workers cannot assign the same key at once.
			if (keyspalten != null && keyspalten.Length > 0) {
				if (_keytableGuard != null)
					_keytableGuard.WaitOne();
				try {
					string orgkey = "";
					// An existing database row wins: its oid is cached under the key, and a
					// different oid already cached for that key throws as a duplicate.
					string enumId = IstVorhanden(verb, fObj, oa, objId, keyspalten, ref orgkey);
					if (enumId.Length > 0) {
						if (!enumEntries.ContainsKey(orgkey))
							enumEntries.Add(orgkey, enumId);
						else {
							if (enumEntries[orgkey] == null)
								enumEntries[orgkey] = enumId;
							else if (!object.Equals(enumEntries[orgkey], enumId))
								throw new Exception("Objektart " + oa.GibName() + ": Objekt mit ID " + (enumId.Length > 0 ? enumId : orgkey) + " ist mehrfach vorhanden.");
						}
						return true;
					}
					hasGuid = true;
					// New key oids read "Objektart.<first key value>_<row count>", e.g. Farbe with
					// Kennung 3 and 12 rows gives "Farbe.3_12"; a missing key or a type other than
					// integer or text throws.
					oid = oaName + ".";
					AnyType zeug = fObj.Gib(keyspalten[0].GibName());
					if (!zeug.IstUnbelegt()) {
						eTyp et = zeug.GibTyp();
						if (et == eTyp.Ganzzahl) {
							oid  += zeug.Gib<int>().ToString() + "_";
						} else 	if (et == eTyp.ZEICHENKETTE) {
							oid  += zeug.Gib<string>() + "_";
						} else {
							throw new Exception("Objektart " + oa.GibName() + ": ungültiger Datentyp.");
						}
					} else {
						throw new Exception("Objektart " + oa.GibName() + ": fehlende Kennung.");
					}
					long tmp = GibAnzahl(verb, oa);
					oid += tmp.ToString();
					
					if (!enumEntries.ContainsKey(orgkey))
						enumEntries.Add(orgkey, oid);
					else {
						if (enumEntries[orgkey] == null)
							enumEntries[orgkey] = oid;
						else
							throw new Exception("Objektart " + oa.GibName() + ": Objekt mit ID " + (oid.Length > 0 ? oid : orgkey) + " ist mehrfach vorhanden.");
					}
				} finally {
					if (_keytableGuard != null)
						_keytableGuard.ReleaseMutex();
				}
			} else {
				// Without key columns the row counts as new unless bCheck is set and IstVorhanden
				// finds the oid.
				bNew = bCheck ? !IstVorhanden(verb, fObj, oa, oid) : true;
			}

			string sql = "";
			string sqlIns = "";
			string sqlUpd = "";
			string beziehungen = "";
			string term = "";
			// Prepared statements are used only with USE_PREPARED; one is built per Objektart and
			// kind, and the parameter list is shared by insert and update.
			bool prepare = USE_PREPARED;
			bool use_prep = prepare && (bNew && insertOa == null || !bNew && updateOa == null);
			bool use_para = prepare && parameters == null;
			if (use_prep && use_para)
				parameters = new SortedList<string,NpgsqlParameter>();
			int idx = 0;
			bool use_mda = oa.GibVersion().GibModellierung().Equals(eModellierung.MODELLABLEITUNG);
			if (bNew) {
				term = "INSERT INTO " + GibTabellenname(metadata, oa) + " (OID";
				sql = term;
				if (use_prep)
					sqlIns = term;
				if (use_para)
					parameters.Add("OID",new NpgsqlParameter("OID", NpgsqlDbType.Text));
				if (hasGuid) {
					term = ",SCHEMA";
					sql += term;
					if (use_prep)
						sqlIns += term;
					if (use_para)
						parameters.Add("SCHEMA",new NpgsqlParameter("SCHEMA", NpgsqlDbType.Boolean));
				}
				// Builds the INSERT column list in spalten order. A column is listed when skip
				// ends true: associations to key tables or enumerations, and non-object types. In
				// prepared mode a present geometry turns preparing off for this object, a
				// suppressed geometry leaves the prepared list, and unknown types are not listed.
				while (idx < spalten.Length) {
					Eigenschaft prop = spalten[idx++];
					eTyp et = prop.GibTyp();
					bool skip = false;
					NpgsqlDbType ndbt = NpgsqlDbType.Text;
					if (et == eTyp.OBJEKT) {
						Objektart ot = prop.GibAssoziation();
						skip = (ot != null && (ot.IstSchluesseltabelle() || ot.IstAufzaehlung()));
					} else {
						skip = true;
						if (use_para) {
							switch (prop.GibTyp()) {
							case eTyp.Ganzzahl:
								ndbt = NpgsqlDbType.Integer;
								break;
							case eTyp.REELLZAHL:
								ndbt = NpgsqlDbType.Double;
								break;
							case eTyp.FLIESSKOMMAZAHL:
								ndbt = NpgsqlDbType.Real;
								break;
							case eTyp.AUFZAEHLUNG:
								ndbt = NpgsqlDbType.Bigint;
								break;
							case eTyp.BOOLEAN:
								ndbt = NpgsqlDbType.Boolean;
								break;
							case eTyp.ZEIT:
								if (prop.GibEinheit() == eEinheitTyp.ZEIT_JAHR_TAG)
									ndbt = NpgsqlDbType.Date;
								else
									ndbt = NpgsqlDbType.Time;
								break;
							case eTyp.GEOMETRIE:
								if (!bGeom)
									prepare = false;
								if (prepare)
									skip = false;
								ndbt = NpgsqlDbType.Bytea;
								break;
							case eTyp.ZEICHENKETTE:
								ndbt = NpgsqlDbType.Text;
								break;
							default:
								skip = false;
								break;
							}
						} else {
							if (prepare && prop.GibTyp() == eTyp.GEOMETRIE) {
								if (!bGeom)
									prepare = false;
								if (prepare)
									skip = false;
							}
						}
					}
					
					if (skip) {
						term = GibSpaltenname(prop);
						sql += ",";
						sql += EscapeName(term, true);
						if (use_prep)
							sqlIns += "," + EscapeName(term, true);
						if (use_para)
							parameters.Add(term, new NpgsqlParameter(term, ndbt));
					}
				}
				term = ") VALUES (";
				sql += term + "'" + MaskiereZitat(oid) + "'";
				
				// Prepared INSERT binds OID and, for key tables, SCHEMA false as parameters.
				if (prepare) {
					if (use_prep)
						sqlIns += ") VALUES (:OID";
					((NpgsqlParameter)parameters["OID"]).Value = oid;
				}
				if (hasGuid) {
					sql += ",false";
					if (prepare) {
						if (use_prep)
							sqlIns += ",:SCHEMA";
						((NpgsqlParameter)parameters["SCHEMA"]).Value = false;
					}
				}
			} else {
				// UPDATE collects its column names in the value loop below; here only parameters
				// are registered in prepared mode.
				term = "UPDATE " + GibTabellenname(metadata, oa) + " SET ";
				sql = term;
				if (use_prep)
					sqlUpd += term;
				
				if (use_para) {
					parameters.Add("OID",new NpgsqlParameter("OID", NpgsqlDbType.Text));
					if (hasGuid)
						parameters.Add("SCHEMA",new NpgsqlParameter("SCHEMA", NpgsqlDbType.Boolean));
				}
				
				while (idx < spalten.Length) {
					Eigenschaft prop = spalten[idx++];
					eTyp et = prop.GibTyp();
					bool skip = false;
					NpgsqlDbType ndbt = NpgsqlDbType.Text;
					
					if (et == eTyp.OBJEKT) {
						Objektart ot = prop.GibAssoziation();
						skip = (ot != null && (ot.IstSchluesseltabelle() || ot.IstAufzaehlung()));
					} else {
						skip = true;
						if (use_para) {
							switch (prop.GibTyp()) {
							case eTyp.Ganzzahl:
								ndbt = NpgsqlDbType.Integer;
								break;
							case eTyp.REELLZAHL:
								ndbt = NpgsqlDbType.Double;
								break;
							case eTyp.FLIESSKOMMAZAHL:
								ndbt = NpgsqlDbType.Real;
								break;
							case eTyp.AUFZAEHLUNG:
								ndbt = NpgsqlDbType.Bigint;
								break;
							case eTyp.BOOLEAN:
								ndbt = NpgsqlDbType.Boolean;
								break;
							case eTyp.ZEIT:
								if (prop.GibEinheit() == eEinheitTyp.ZEIT_JAHR_TAG)
									ndbt = NpgsqlDbType.Date;
								else
									ndbt = NpgsqlDbType.Time;
								break;
							case eTyp.GEOMETRIE:
								if (!bGeom)
									prepare = false;
								if (prepare)
									skip = false;
								ndbt = NpgsqlDbType.Bytea;
								break;
							case eTyp.ZEICHENKETTE:
								ndbt = NpgsqlDbType.Text;
								break;
							default:
								skip = false;
								break;
							}
						} else {
							if (prepare && prop.GibTyp() == eTyp.GEOMETRIE) {
								if (!bGeom)
									prepare = false;
								if (prepare)
									skip = false;
							}
						}
					}
					
					if (use_para)
						if (skip) {
							term = GibSpaltenname(prop);
							parameters.Add(term, new NpgsqlParameter(term, ndbt));
						}
				}
			}
			
			// Second walk over spalten producing values in the same order as the INSERT column
			// list; zuweisung decides whether a value is written. Unset values become "null", and
			// an unset association counts only for key/enum targets.
			string geomsql = "";
			if (spalten != null && spalten.Length > 0) {
				idx = 0;
				while (idx < spalten.Length) {
					Eigenschaft prop = spalten[idx++];
					eTyp et = prop.GibTyp();
					bool ign = et == eTyp.GEOMETRIE && (bGeom || !GEOMETRY);
					string n = prop.GibName();
					string prefix = GibSpaltenname(prop);
					AnyType obj = ign ? null : fObj.Gib(n);
					string val = "";
					string idval = "";
					System.Collections.BitArray ppval = new System.Collections.BitArray(0);
					bool zuweisung = true;
					
					if (obj == null || obj.IstUnbelegt()) {
						val = "null";
						if (et == eTyp.OBJEKT) {
							Objektart ot = prop.GibAssoziation();
							zuweisung = (ot != null && (ot.IstSchluesseltabelle() || ot.IstAufzaehlung()));
						}
					} else {
						switch (et) {
							case eTyp.OBJEKT: {
								Objektart oat = prop.GibAssoziation();
								if (oat == null)
									continue;
								// Key/enum targets resolve to oids as in
								// PropertyValue.relation_value, under _keytableGuard, and enter
								// keys not yet known into enumEntries.
								if (oat.IstSchluesseltabelle() || oat.IstAufzaehlung()) {
									if (profil != null && !profil.IstZugelassen<Objektart>(oat))
										break;
									if (_keytableGuard != null)
										_keytableGuard.WaitOne();
	
									try {
									string osName = oat.GibName();
									
									bool zu_mehrereintr = prop.IstMehrwertig();
									term = zu_mehrereintr ? "ARRAY[" : "";
									int unique = 0;
									Enumerator e = obj.GibEnumerator();
									while (!e.IstBeendet()) {
									    Fachobjekt objekt = e.GibObjekt<Fachobjekt>();
										AnyType zeug = objekt.Gib("InternId");
										string orgkey = "";

										if (zeug.GibTyp() == eTyp.ZEICHENKETTE && !zeug.IstMehrwertig()) {
											string zitat = zeug.Gib<string>();
											idval = IstVorhanden(verb, objekt, oat, zitat, keytableSpalten != null && keytableSpalten.ContainsKey(osName) ? (Eigenschaft[]) keytableSpalten[osName] : null, ref orgkey);
										}
										if (idval.Length == 0)
											throw new Exception("Schlüsseltabelleneintrag fehlt.");
										
										if (!enumEntries.ContainsKey(orgkey))
											enumEntries.Add(orgkey, idval);
										else if (enumEntries[orgkey] == null) {
											enumEntries[orgkey] = idval;
										}
										val += term + "'" + MaskiereZitat(idval) + "'";
										if (zu_mehrereintr)
											term = ",";
										else if (unique > 0) {
											e.Vernichte();
											throw new Exception("Konzeptionell einwertiger Schlüsseltabelleneintrag kommt mehrfach vor.");
										}
										++unique;
										e.Weiter();
									}
									e.Vernichte();
									if (zu_mehrereintr && unique > 0)
										val += "]";
									
									} finally {
										if (_keytableGuard != null)
											_keytableGuard.ReleaseMutex();
									}
								} else {
									// Other associations never get a column value; relation rows
									// are written only for non-artificial properties that are not
									// inverse (UML-derived data also allows inverse ones), for
									// geometry-schema targets only with EXPRESSGEOM, and only for
									// targets admitted by the profile.
									if ((use_mda || !prop.IstInvers()) && !prop.IstKuenstlich()) {
										if (!(oat.GibSchemaname().IndexOf("Geometrieschema") >= 0) || EXPRESSGEOM) {
											if (profil == null || profil.IstZugelassen<Objektart>(oat)) {
												beziehungen += SchreibeRelation(verb, fObj, prop, obj);
											}
										}
										zuweisung = false;
									} else
										zuweisung = false;
								}
								break;
								}

							case eTyp.Ganzzahl:
							case eTyp.FLIESSKOMMAZAHL:
							case eTyp.REELLZAHL:
							case eTyp.ZEICHENKETTE:
							case eTyp.BOOLEAN:
							case eTyp.AUFZAEHLUNG:
								// Same text conversion as PropertyValue.integral_value.
								val=obj.GibText();
								if (val.Length == 0) {
									val = et == eTyp.ZEICHENKETTE ? "''" : "null";
								} else {
									if (prop.IstMehrwertig() && val.IndexOf("[") > 0) {
										if (et == eTyp.ZEICHENKETTE) {
											string term2 = "ARRAY[";
											val = "";
											Enumerator e = obj.GibEnumerator();
											while (!e.IstBeendet()) {
												string wert1 = e.GibObjekt<string>();
												val += term2 + "'" + wert1.Replace("'","''") + "'";
												term2 = ",";
												e.Weiter();
											}
											val += "]";
										} else {
											if (et == eTyp.BOOLEAN)
												val = val.Replace(val.Substring(0,val.IndexOf("[")),"ARRAY").Replace("Ja","true").Replace("Nein","false");
											else
												val = val.Replace(val.Substring(0,val.IndexOf("[")),"ARRAY");
										}
									} else {
										if (et == eTyp.ZEICHENKETTE) {
											val = "'" + obj.Gib<string>().Replace("'","''") + "'";
											if (n.Equals(FoIdentifizierer.OkstraId))
												val = val.ToUpper();
										} else if (et == eTyp.BOOLEAN) {
											val = obj.Gib<bool>() ? "true" : "false";
										}
									}
								}
								break;
								
							// Same conversion as PropertyValue.geometry_value in SQL mode, always
							// as WKT; a suppressed geometry or none found becomes null.
							case eTyp.GEOMETRIE:
								if (bGeom || !GEOMETRY) {
									val = "null";
									break;
								}

								Geometrie geo = GibGeometrie(prop, obj);
								if (geo != null) {
									Geometrie lfg = null;
									double lg = 0;
									try {
										if (geo.GibGeometrietyp() == eGeoTyp.LINIE) {
											lg = geo.GibLaenge();
											try {
												if (lg > 0) {
													lfg = geo.Interpoliere(0.25);
													if (lfg != null && lfg.GibLaenge() > 0)
														geo = lfg;
												}
											} catch (Exception e) {
												string msg = e.Message;
												lfg = null;
											}
										} else
											lg = 1;
									} catch (Ausnahme ia) {
										string iam = ia.Message;
									}
									
									int iGeoSys = (int) geo.GibKoordRefSys();
									if (iGeoSys == 0)
										iGeoSys = SRS;
									string wkt = "";
									if (lg > 0) {
										Geometrie trafoGeo = null;
										Geometrie dim2Geo = null;
										if (TRANSFORM && iGeoSys != SRS && SRS != 0)
											trafoGeo = geo.Transformiere((eKoordRefSys) SRS);
										if (metadata.Dimension == 2) {
											if (trafoGeo != null) {
												dim2Geo = trafoGeo.Wandle2D();
												trafoGeo.Vernichte();
											} else
												dim2Geo = geo.Wandle2D();
										} else {
											if (trafoGeo != null) {
												dim2Geo = trafoGeo;
												trafoGeo = null;
											}
										}
										if (dim2Geo != null) {
											wkt = dim2Geo.GibWKT();
											dim2Geo.Vernichte();
										} else
											wkt = geo.GibWKT();
									}
									
									if (wkt.Length > 0 && wkt.ToUpper().IndexOf("EMPTY") < 0) {
										if (!GEOMGENERIC) {
											if (wkt.StartsWith("LINESTRING"))
												wkt = "MULTILINESTRING(" + wkt.Substring(10) + ")";
											else if (wkt.StartsWith("POINT"))
												wkt = "MULTIPOINT(" + wkt.Substring(5) + ")";
											else if (wkt.StartsWith("POLYGON"))
												wkt = "MULTIPOLYGON(" + wkt.Substring(7) + ")";
										}
										if (!TRANSFORM) {
											val = "ST_GeomFromEWKT('SRID=" + GibSRS(iGeoSys).ToString() + ";"+wkt+"')";
											
											if (iGeoSys != SRS && SRS != 0)
												val = "st_transform(" +  val + "," + GibSRS(SRS).ToString() + ")";
										} else {
											val = "ST_GeomFromEWKT('SRID=" + GibSRS(SRS).ToString() + ";"+wkt+"')";
										}
									} else {
										val = "null";
									}
								} else {
									val = "null";
								}
								break;
							// Same conversion as PropertyValue.date_value.
							case eTyp.ZEIT:
								Datum wert = obj.Gib<Datum>();
								if (prop.GibEinheit() == eEinheitTyp.ZEIT_JAHR_TAG) {
									NpgsqlDate date = new NpgsqlDate(wert.Jahr(), wert.Monat(), wert.Tag());
									val = "'" + date.ToString() + "'";
								} else {
									// Default unbelegtes Datum
									NpgsqlDate date = new NpgsqlDate(1,1,1);
									TimeSpan time = new TimeSpan(wert.Stunde(),wert.Minute(),wert.Sekunde());
									val = "'" + date.ToString() + " " + time.ToString() + "'";
								}
								break;
							default:
								continue;
						}
					}
					// INSERT appends ",value"; UPDATE appends "column=value," and the trailing
					// comma is trimmed later.
					if (zuweisung) {
						sql += bNew ? "," + val : EscapeName(prefix, true) + "=" + val + ",";
						// Prepared mode binds the value to the parameter named by the column:
						// multi-valued properties get an array of the element type sized by the
						// value count, single values are bound directly.
						if (prepare) {
							if (et != eTyp.GEOMETRIE) {
								if (bNew)
									sqlIns += ",:" + n;
								else
									sqlUpd += n + "=:" + n + ",";
							}
							eTyp ent = obj.GibTyp();
							if (obj.GibAnzahl() > 1) {
								Enumerator e = obj.GibEnumerator();
								object objekte = null;
								int index = 0;
								while (e.MoveNext()) {
									switch (ent) {
									case eTyp.UNDEFINIERT:
										if (parameters.ContainsKey(prefix))
											((NpgsqlParameter) parameters[prefix]).Value = null;
										break;
									case eTyp.GEOMETRIE:
										if (parameters.ContainsKey(prefix)) {
											if (objekte == null) {
												System.Collections.BitArray[] bsa = new System.Collections.BitArray[obj.GibAnzahl()];
												bsa[index++] = ppval;
												((NpgsqlParameter) parameters[prefix]).Value = bsa;
											} else
												((System.Collections.BitArray[])objekte)[index++] = ppval;
										}
										break;
									case eTyp.Ganzzahl:
										if (objekte == null) {
											int[] ia = new int[obj.GibAnzahl()];
											ia[index++] = e.GibObjekt<int>();
											((NpgsqlParameter) parameters[prefix]).Value = ia;
										} else
											((int[])objekte)[index++] = e.GibObjekt<int>();
										break;
									case eTyp.FLIESSKOMMAZAHL:
										if (objekte == null) {
											float[] ia = new float[obj.GibAnzahl()];
											ia[index++] = e.GibObjekt<float>();
											((NpgsqlParameter) parameters[prefix]).Value = ia;
										} else
											((float[])objekte)[index++] = e.GibObjekt<float>();
										break;
									case eTyp.REELLZAHL:
										if (objekte == null) {
											double[] da = new double[obj.GibAnzahl()];
											da[index++] = e.GibObjekt<double>();
											((NpgsqlParameter) parameters[prefix]).Value = da;
										} else
											((double[])objekte)[index++] = e.GibObjekt<double>();
										break;
									case eTyp.AUFZAEHLUNG:
										if (objekte == null) {
											ulong[] ua = new ulong[obj.GibAnzahl()];
											ua[index++] = (ulong) e.GibObjekt<long>();
											((NpgsqlParameter) parameters[prefix]).Value = ua;
										} else
											((ulong[])objekte)[index++] = (ulong) e.GibObjekt<long>();
										break;
									case eTyp.BOOLEAN:
										if (objekte == null) {
											bool[] ba = new bool[obj.GibAnzahl()];
											ba[index++] = e.GibObjekt<bool>();
											((NpgsqlParameter) parameters[prefix]).Value = ba;
										} else
											((bool[])objekte)[index++] = e.GibObjekt<bool>();
										break;
									case eTyp.OBJEKT:
										if (objekte == null) {
											string[] ia = new string[obj.GibAnzahl()];
											ia[index++] = idval;
											((NpgsqlParameter) parameters[prefix]).Value = ia;
										} else
											((string[])objekte)[index++] = idval;
										break;
									case eTyp.ZEICHENKETTE:
										if (objekte == null) {
											string[] ia = new string[obj.GibAnzahl()];
											ia[index++] = val;
											((NpgsqlParameter) parameters[prefix]).Value = ia;
										} else
											((string[])objekte)[index++] = val;
										break;
									case eTyp.ZEIT:
										Datum wert2 = obj.Gib<Datum>();
										if (objekte == null) {
											if (prop.GibEinheit() == eEinheitTyp.ZEIT_JAHR_TAG) {
												NpgsqlDate[] na = new NpgsqlDate[obj.GibAnzahl()];
												na[index++] = new NpgsqlDate(wert2.Jahr(), wert2.Monat(), wert2.Tag());
												((NpgsqlParameter) parameters[prefix]).Value = na;
											} else {
												TimeSpan[] na = new TimeSpan[obj.GibAnzahl()];
												na[index++] = new TimeSpan(wert2.Stunde(),wert2.Minute(),wert2.Sekunde());
												((NpgsqlParameter) parameters[prefix]).Value = na;
											}
										} else {
											if (prop.GibEinheit() == eEinheitTyp.ZEIT_JAHR_TAG)
												((NpgsqlDate[])objekte)[index++] = new NpgsqlDate(wert2.Jahr(), wert2.Monat(), wert2.Tag());
											else
												((TimeSpan[])objekte)[index++] = new TimeSpan(wert2.Stunde(),wert2.Minute(),wert2.Sekunde());
										}
										break;
									default:
										((NpgsqlParameter) parameters[prefix]).Value = null;
										break;
									}
								}
								e.Vernichte();
							} else {
								switch (ent) {
								case eTyp.UNDEFINIERT:
									if (!parameters.ContainsKey(prefix))
										continue;
									((NpgsqlParameter) parameters[prefix]).Value = null;
									continue;
								case eTyp.GEOMETRIE:
									if (!parameters.ContainsKey(prefix))
										continue;
									((NpgsqlParameter) parameters[prefix]).Value = ppval;
									continue;
								case eTyp.Ganzzahl:
									((NpgsqlParameter) parameters[prefix]).Value = obj.Gib<int>();
									continue;
								case eTyp.FLIESSKOMMAZAHL:
									((NpgsqlParameter) parameters[prefix]).Value = obj.Gib<float>();
									continue;
								case eTyp.REELLZAHL:
									((NpgsqlParameter) parameters[prefix]).Value = obj.Gib<double>();
									continue;
								case eTyp.AUFZAEHLUNG:
									((NpgsqlParameter) parameters[prefix]).Value = obj.Gib<long>();
									continue;
								case eTyp.BOOLEAN:
									((NpgsqlParameter) parameters[prefix]).Value = obj.Gib<bool>();
									continue;
								case eTyp.OBJEKT:
									((NpgsqlParameter) parameters[prefix]).Value = idval;
									continue;
								case eTyp.ZEICHENKETTE:
									((NpgsqlParameter) parameters[prefix]).Value = val;
									continue;
								case eTyp.ZEIT:
									Datum wert2 = obj.Gib<Datum>();
									if (prop.GibEinheit() == eEinheitTyp.ZEIT_JAHR_TAG)
										((NpgsqlParameter) parameters[prefix]).Value = new NpgsqlDate(wert2.Jahr(), wert2.Monat(), wert2.Tag());
									else
										((NpgsqlParameter) parameters[prefix]).Value = new TimeSpan(wert2.Stunde(),wert2.Minute(),wert2.Sekunde());
									continue;
								default:
									((NpgsqlParameter) parameters[prefix]).Value = null;
									continue;
								}
							}
						}
					}
				}
			}
			
			if (bNew) {
				term = ")";
				sql += term;
				if (use_prep)
					sqlIns += term;
			} else {
				// UPDATE drops the last comma before the WHERE, so "UPDATE t SET a=1,b=null,"
				// becomes "UPDATE t SET a=1,b=null WHERE OID='17'".
				term = " WHERE OID='" + MaskiereZitat(oid) + "'";
				sql = sql.TrimEnd(',') + term;
				if (use_prep)
					sqlUpd = sqlUpd.TrimEnd(',') + " WHERE OID=:OID";
			}
			
			// The encoding line is an SQL comment; relation rows follow the object statement in
			// the same text.
			sql = "/*SET client_encoding = '" + ENCODING + "';*/\n" + sql + ";\n" + beziehungen;
			
			if (prepare && use_prep) {
				if (bNew) {
					insertOa = verb.GetStatement(sqlIns);
					foreach (KeyValuePair<string,NpgsqlParameter> kvp in parameters)
						insertOa.Parameters.Add(kvp.Value);
					insertOa.Prepare();
				} else {
					updateOa = verb.GetStatement(sqlUpd);
					foreach (KeyValuePair<string,NpgsqlParameter> kvp in parameters)
						updateOa.Parameters.Add(kvp.Value);
					updateOa.Prepare();
				}
			}
			
			// Without a buffer the statement runs now, inside its own transaction when
			// MitTransaktion; with a buffer it is appended for processNext to send.
			if (sb == null) {
				if (MitTransaktion)
					verb.BeginneTransaktion();
					
				if (!prepare ? verb.PGDatenÄndern(sql) < 0 : bNew ? verb.PGDatenÄndern(insertOa) < 0 : verb.PGDatenÄndern(updateOa) < 0) {
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Übernahme eines Fachobjekts mit der Kennung " + oid, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
					if (MitTransaktion)
						verb.Rollback();
					return false;
				}
				if (!prepare && GEOMETRY && geomsql.Length > 0) {
					if (verb.PGDatenÄndern(geomsql) < 0) {
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler bei Übernahme eines Fachobjekts mit der Kennung " + oid, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
						if (MitTransaktion)
							verb.Rollback();
						return false;
					}
				}
				if (MitTransaktion)
					verb.Commit();
			} else {
				sb.Append(sql);
				if (!prepare && GEOMETRY && geomsql.Length > 0)
					sb.Append(geomsql);
			}
			
			return true;
		}
		
		/// <summary>
		/// Extracts the geometry of a geometry property. If the value is an object, its attribute
		/// GeoPunkt, GeoLinie, GeoFlaeche or GeoVolumen is chosen by the property's unit; a value
		/// that is already a geometry is returned directly. Anything else gives null.
		/// </summary>
		public Geometrie GibGeometrie(Eigenschaft prop, AnyType any) {
			if (prop != null && any != null) {
				eTyp ptyp = prop.GibTyp();
				if (ptyp.Equals(eTyp.GEOMETRIE)) {
					ptyp = any.GibTyp();
					if (ptyp == eTyp.OBJEKT) {
						AnyType geo = null;
						Fachobjekt geoobj = any.Gib<Fachobjekt>();
						switch (prop.GibEinheit()) {
							case eEinheitTyp.KNOTEN:
							case eEinheitTyp.KNOTEN_3D:
								geo = geoobj.Gib("GeoPunkt");
								break;
							case eEinheitTyp.LINIE:
							case eEinheitTyp.LINIE_3D:
								geo = geoobj.Gib("GeoLinie");
								break;
							case eEinheitTyp.FLAECHE:
							case eEinheitTyp.FLAECHE_3D:
								geo = geoobj.Gib("GeoFlaeche");
								break;
							case eEinheitTyp.VOLUMEN:
							case eEinheitTyp.VOLUMEN_3D:
								geo = geoobj.Gib("GeoVolumen");
								break;
							default:
								return null;
						}
						if (geo != null)
							if (geo.GibTyp().Equals(eTyp.GEOMETRIE))
								return geo.Gib<Geometrie>();
					} else if (ptyp == eTyp.GEOMETRIE)
						return any.Gib<Geometrie>();
				}
			}
			return null;
		}
		
		/// <summary>
		/// In geometry-modelled versions, typed geometry properties map to the preset columns
		/// __the_point, __the_line, __the_region and __the_volume; all other properties keep their
		/// name. The version is disposed in every case.
		/// </summary>
		private string GibSpaltenname(Eigenschaft eig) {
			if (eig == null)
				return "";
			Version version = eig.GibVersion();
			try {
				if (version.GibModellierung() == eModellierung.GEOMETRIE) {
					switch (eig.GibTyp()) {
						case eTyp.GEOMETRIE_PUNKT:
						case eTyp.GEOMETRIE_PUNKT_3D:
							return "__the_point";
						case eTyp.GEOMETRIE_LINIE:
						case eTyp.GEOMETRIE_LINIE_3D:
							return "__the_line";
						case eTyp.GEOMETRIE_FLAECHE:
						case eTyp.GEOMETRIE_FLAECHE_3D:
							return "__the_region";
						case eTyp.GEOMETRIE_VOLUMEN:
						case eTyp.GEOMETRIE_VOLUMEN_3D:
							return "__the_volume";
					}
				}
				return eig.GibName();
			} finally {
				if (version != null)
					version.Vernichte();
			}
		}
		
		/// <summary>
		/// Selects the table columns of an Objektart. Outside geometry modelling, artificial
		/// geometry is used only when real geometry is absent or the type reports
		/// HatGeometrie(KEINE, true); BoundingBox is ignored. At most one artificial column is kept
		/// per kind (point, line, area, volume), the first found. Non-implicit properties are then
		/// kept subject to the profile.
		/// </summary>
		private Eigenschaft[] GibSpalten(Objektart oa, ArrayList properties) {
			ArrayList pArray = new ArrayList();
			int ipc = 0;
			int lpc = 0;
			int gpc = 0;
			int vpc = 0;
			
			Version version = oa.GibVersion();
			try {
				bool bMLB = version.GibModellierung() == eModellierung.GEOMETRIE;

				bool hasGeom = false;
				bool hasArtGeom = false;
				// These flags decide below whether artificial geometry columns are used.
				if (!bMLB) {
					foreach (Eigenschaft eig in properties) {
						eTyp eT = eig.GibTyp();
						if (eT.Equals(eTyp.GEOMETRIE) && eig.GibName() != "BoundingBox") {
							if (eig.IstKuenstlich())
								hasArtGeom = true;
							else
								hasGeom = true;
						}
					}
					if (hasGeom && !oa.HatGeometrie(eGeoTyp.KEINE, true))
						hasArtGeom = false;
				}
				
				foreach (Eigenschaft eig in properties) {
					// Two artificial point properties on a type with point geometry give one
					// column, the first; ipc ends at 2.
					if (eig.IstKuenstlich()) {
						if (!(bMLB || hasArtGeom))
							continue;
					
						eTyp eT = eig.GibTyp();
					
						switch (eT) {
							case eTyp.GEOMETRIE_PUNKT:
							case eTyp.GEOMETRIE_PUNKT_3D:
								if (!oa.HatGeometrie(eGeoTyp.PUNKT))
									continue;
								if (ipc == 0)
									pArray.Add(eig);
								++ipc;
								continue;
			
							case eTyp.GEOMETRIE_LINIE:
							case eTyp.GEOMETRIE_LINIE_3D:
								if (!oa.HatGeometrie(eGeoTyp.LINIE))
									continue;
								if (lpc == 0)
									pArray.Add(eig);
								++lpc;
								continue;
			
							case eTyp.GEOMETRIE_FLAECHE:
							case eTyp.GEOMETRIE_FLAECHE_3D:
								if (!oa.HatGeometrie(eGeoTyp.FLAECHE))
									continue;
								if (gpc == 0)
									pArray.Add(eig);
								++gpc;
								continue;
			
							case eTyp.GEOMETRIE_VOLUMEN:
							case eTyp.GEOMETRIE_VOLUMEN_3D:
								if (!oa.HatGeometrie(eGeoTyp.VOLUMEN))
									continue;
								if (vpc == 0)
									pArray.Add(eig);
								++vpc;
								continue;
								
							case eTyp.GEOMETRIE: {
								string name = eig.GibName();
								if (name.IndexOf("GeoPunkt") >= 0 && oa.HatGeometrie(eGeoTyp.PUNKT)) {
									if (ipc == 0)
										pArray.Add(eig);
									++ipc;
								}
								if (name.IndexOf("GeoLinie") >= 0 && oa.HatGeometrie(eGeoTyp.LINIE)) {
									if (lpc == 0)
										pArray.Add(eig);
									++lpc;
								}
								if (name.IndexOf("GeoFlaeche") >= 0 && oa.HatGeometrie(eGeoTyp.FLAECHE)) {
									if (gpc == 0)
										pArray.Add(eig);
									++gpc;
								}
								if (name.IndexOf("GeoVolumen") >= 0 && oa.HatGeometrie(eGeoTyp.VOLUMEN)) {
									if (vpc == 0)
										pArray.Add(eig);
									++vpc;
								}
								continue;
							}
							
							default:
								continue;
						}
					}
					
					// With a profile, an association to a barred abstract type is kept when any
					// instantiable subclass is allowed; PROFIL_EXT also requires the profile's
					// maximum cardinality (index 1) to be above zero, and a failing lookup drops
					// the column.
					if (!eig.IstImplizit()) {
						//	check if Objektart and property are allowed
						if (profil != null) {
							if (eig.GibTyp() == eTyp.OBJEKT) {
								Objektart rel = eig.GibAssoziation();
								if (!profil.IstZugelassen<Objektart>(rel)) {
									if (!rel.IstInstanzierbar()) {
										SortedList subList = new SortedList();
										OKSTRAWerkzeug.Navigator.GibSubklassen(rel, ref subList);
										IDictionaryEnumerator e = subList.GetEnumerator();
										while (e.MoveNext()) {
											object[] eInfo = (object[]) e.Value;
											if ((bool) eInfo[1]) {
												Objektart instanz = (Objektart) eInfo[0];
												if (profil.IstZugelassen<Objektart>(instanz)) {
													if (PROFIL_EXT) {
														try {
															if ((int) profil.GibKardinalitaet(eig)[1] > 0)
																pArray.Add(eig);
														} catch (Exception iaw) {
															string msg = iaw.Message;
														}
													} else
														pArray.Add(eig);
													break;
												}
											}
										}
									}
								} else {
									if (PROFIL_EXT) {
										try {
											if ((int) profil.GibKardinalitaet(eig)[1] > 0)
												pArray.Add(eig);
										} catch (Exception iaw) {
											string msg = iaw.Message;
										}
									} else
										pArray.Add(eig);
								}
							} else {
								if (profil.IstZugelassen<Eigenschaft>(eig)) {
									if (PROFIL_EXT) {
										try {
											if ((int) profil.GibKardinalitaet(eig)[1] > 0)
												pArray.Add(eig);
										} catch (Exception iaw) {
											string msg = iaw.Message;
										}
									} else
										pArray.Add(eig);
								}
							}
						} else
							pArray.Add(eig);
					}
				}

				Eigenschaft[] iRet = new Eigenschaft[pArray.Count];
				pArray.CopyTo(iRet);
				return iRet;
			} finally {
				if (version != null)
					version.Vernichte();
			}
		}
		
		/// <summary>
		/// Finds the oid of a key-table entry from its key columns. key becomes
		/// "Objektart|value|…", text values keeping their quotes, e.g. Farbe with Kennung 3 gives
		/// "Farbe|3" and WHERE (Kennung=3); only integer and text values take part. A cached oid is
		/// returned without a query. Without usable columns it returns ""; several matching rows
		/// throw.
		/// </summary>
		private string IstVorhanden(DBVerbindung verb, Fachobjekt fObj, Objektart oa, string objId, Eigenschaft[] spalten, ref string key) {
			string obj = "";
			key = "";
			
			if (spalten != null && spalten.Length > 0) {
				int idx = 0;
				key = oa.GibName();	// guaranty to use the right table
				while (idx < spalten.Length) {
					Eigenschaft prop = spalten[idx++];
					AnyType zeug = fObj.Gib(prop.GibName());
					string val = "";
					
					switch (zeug.GibTyp()) {
						case eTyp.Ganzzahl:
							val = zeug.Gib<int>().ToString();
							break;
						case eTyp.ZEICHENKETTE:
							val = "'" + zeug.Gib<string>().Replace("'","''") + "'";
							break;
					}
					if (val.Length > 0) {
						if (obj.Length == 0) obj = " WHERE ("; else obj += " AND (";
						obj += prop.GibName() + "=" + val + ")";
						key += "|" + val;
					}
				}
				// Seeding null marks the key as looked up; Transfer later stores the found or new
				// oid there.
				if (!enumEntries.ContainsKey(key))
					enumEntries[key] = null;
				else if (enumEntries[key] != null)
					return (string) enumEntries[key];
			}
			if (obj.Length == 0)
				return "";
				
			string sql = "SELECT oid FROM " + GibTabellenname(metadata, oa) + " " + obj + ";";
			Npgsql.NpgsqlDataReader pgdr = verb.PGDatenLesen(sql, ENCODING);
			int i = 0;
			string retoid = "";
			if (pgdr != null && pgdr.HasRows) {
				i = 0;
				while (pgdr.Read()) {
					if (i == 0) 
						retoid = pgdr.GetString(0);
					i++;
				}	
			}
			if (pgdr != null) pgdr.Close();
			// Only the first oid is kept; a second row means the key occurs twice in the table.
			if (i > 1) {
				throw new Exception("Objektart " + oa.GibName() + ": Objekt mit ID " + (retoid.Length > 0 ? retoid
				 : objId) + " ist mehrfach vorhanden.");
			}
			return retoid;
		}
		
		/// <summary>
		/// Row count of the Objektart table, used as the numeric suffix of new key oids; more than
		/// one result row throws.
		/// </summary>
		private long GibAnzahl(DBVerbindung verb, Objektart oa) {
			string sql =
				"SELECT COUNT(*) FROM " + GibTabellenname(metadata, oa) + ";";
			Npgsql.NpgsqlDataReader pgdr = verb.PGDatenLesen(sql, ENCODING);
			int zul = 0;
			long n = 0;
			if (pgdr.HasRows) {
				zul = 0;
				while (pgdr.Read()) {
					n = pgdr.GetInt64(0);
					zul++;
				}
			}
			pgdr.Close();
			if (zul > 1) {
				throw new Exception("Objektart " + oa.GibName() + ": Fehler bei Tabellenzugriff.");
			}
			return n;
		}
		
		/// <summary>
		/// Builds relation SQL for one association of src. Object values call the second overload
		/// for each target admitted by the profile, with sequence numbers from 0. A coordinate
		/// value is accepted only for hat_Lage: it becomes a direct_position row with id "dp_" plus
		/// the source id and a relation row with sequence 0.
		/// </summary>
		private string SchreibeRelation(DBVerbindung verb, Fachobjekt src, Eigenschaft eig, AnyType any) {
			string sql = "";
			Version version = null;
			try {
				version = src.GibVersion();
				string suf = GibTabellensuffix(metadata, version);
				string zwTab = verb.Zwischentabelle + suf;
				int ii = src.GibInternId();
				string sourId;
				if (ii == 0) {
					if (useInternalId) {
						sourId = src.GibIdentifizierer().ToString();
					} else
						throw new Exception("Ungültige ID für Quellobjekt in Relation " + eig.GibName());
				} else {
					sourId = ii.ToString();
				}
				
				int zähl = 0;
				// Other value types add no relation rows.
				if (any.GibTyp() == eTyp.OBJEKT) {
					Enumerator e = any.GibEnumerator();
					while (!e.IstBeendet()) {
					    Fachobjekt objekt = e.GibObjekt<Fachobjekt>();
						if (profil == null || profil.IstZugelassen<Objektart>(objekt.GibObjektart(), eig))
							sql += SchreibeRelation(verb, zwTab, sourId, src, eig, objekt, zähl++, true);
						
						e.Weiter();
					}
					e.Vernichte();
				} else if (any.GibTyp() == eTyp.KOORDINATE) {
					if (eig.GibName() != "hat_Lage")
						throw new Exception("Fachobjekt " + sourId + ", Objektart " + src.GibObjektartname() + ": Typfehler bei Relation " + eig.GibName());
						
					Objektart direktPosition = null;
					Version v = src.GibVersion();
					try {
						direktPosition = Objektart.Gib("direct_position", v);
					} finally {
						if (v != null) {
							v.Vernichte();
							v = null;
						}
					}

					// Creation of the direct_position table is serialized, since several workers
					// can reach it.
					if (_importGuard != null)
						_importGuard.WaitOne();
					bool angelegt = PrüfeObjektartTabelle(this, verb, direktPosition);
					if (_importGuard != null)
						_importGuard.ReleaseMutex();

					if (!angelegt) {
						throw new Exception("Objektart direct_position konnte nicht erzeugt werden: Fehler bei Relation " + eig.GibName());
					}
						
					Koordinate pos = any.Gib<Koordinate>();
					eKoordRefSys eks = pos.GibKoordRefSys();
					// A coordinate without reference system is taken to be in the target SRS.
					if (eks == eKoordRefSys.Unbekannt) {
						eks = (eKoordRefSys) SRS;
						pos = Koordinate.Erzeuge(pos.X(),pos.Y(),pos.Z(),eks);
					}
					string[] crs = WandleSRS(eks);
					
					string gstr;
					// The geometry is WKT, transformed and tagged as in Transfer, or null when
					// direct_position is in the reduced-geometry list.
					if (!OhneGeometrie("direct_position")) {
						Geometrie geom = GeoPunkt.Erzeuge(pos);
						int iGeoSys = (int) eks;
						if (TRANSFORM && iGeoSys != SRS && SRS != 0) {
							Geometrie trafoGeo = geom.Transformiere((eKoordRefSys) SRS);
							geom.Vernichte();
							geom = trafoGeo;
						}
						gstr = geom.GibWKT();
						if (gstr.Length > 0  && gstr.ToUpper().IndexOf("EMPTY") < 0) {
							if (!GEOMGENERIC)
								if (gstr.StartsWith("POINT"))
									gstr = "MULTIPOINT(" + gstr.Substring(5) + ")";
							if (!TRANSFORM) {
								gstr = "ST_GeomFromEWKT('SRID=" + GibSRS(iGeoSys).ToString() + ";"+gstr+"')";
					
								if (iGeoSys != SRS && SRS != 0)
									gstr = "st_transform(" +  gstr + "," + GibSRS(SRS).ToString() + ")";
							} else {
								gstr = "ST_GeomFromEWKT('SRID=" + GibSRS(SRS).ToString() + ";"+gstr+"')";
							}
						}
					} else {
						gstr = "null";
					}
					
					string rs = crs == null ? "null" : "'" + crs[0] + "'";
					string cs = crs == null ? "null" : "'" + crs[1] + "'";
					
					// For version 1.15 datum and coordinate system are subselects finding the row
					// by Kennung instead of texts.
					if (crs != null && version.GibHauptversion() == 1 && version.GibUnterversion() == 15) {
						Objektart dt = Objektart.Gib("geodaetisches_datum", version);
						rs = "(SELECT OID FROM " + GibTabellenname(metadata, dt) + suf + " WHERE Kennung='" + crs[2] + "')";
						Objektart cs2 = Objektart.Gib("koordinatensystem", version);
						cs = "(SELECT OID FROM " + GibTabellenname(metadata, cs2) + suf + " WHERE Kennung='" + crs[3] + "')";
					}
					
					string instId = "dp_" + sourId;
					sql = "INSERT INTO " + GibTabellenname(metadata, direktPosition) + " (OID,in_pos_ref_system,Koordinate,in_coordinate_system,geopunkt) VALUES (";
					// Number text is made culture-neutral by turning commas into dots, so "3,5"
					// from a culture with decimal comma becomes 3.5.
					sql += "'" + MaskiereZitat(instId) + "'," + rs + ",ARRAY["+pos.X().ToString().Replace(",",".")+","+pos.Y().ToString().Replace(",",".")+","+pos.Z().ToString().Replace(",",".")+"]," + cs + "," + gstr + " );\n";
					
					// The prepared relation insert runs at once instead of being returned.
					if (USE_PREPARED) {
						ErzeugeZwTabStatement(verb,zwTab);
						insertZwTab.Parameters[0].Value = sourId +"-"+instId;
						insertZwTab.Parameters[1].Value = eig.GibName();
						insertZwTab.Parameters[2].Value = sourId;
						insertZwTab.Parameters[3].Value = instId;
						insertZwTab.Parameters[4].Value = 0;
						insertZwTab.Parameters[5].Value = src.GibObjektartname().ToLower();
						insertZwTab.Parameters[6].Value = "direct_position";
						verb.PGDatenÄndern(insertZwTab);
					} else {
						sql +=
							"INSERT INTO " + metadata.GibTabelle(zwTab) + " (OID,ROLE,ID,RID,SEQNR,SOURCE,TARGET) VALUES ('" +
							MaskiereZitat(sourId + "-" + instId) + "','" +
							MaskiereZitat(eig.GibName()) + "','" +
							MaskiereZitat(sourId) + "','" + MaskiereZitat(instId) + "',0,'" + MaskiereZitat(src.GibObjektartname().ToLower())
							+ "','direct_position');\n";
					}
				}
				return sql;
			} finally {
				if (version != null) {
					version.Vernichte();
					version = null;
				}
			}
		}

		/// <summary>
		/// Writes one relation row from sid to trg. With bSingle the row is written only when
		/// IstRelationVorhanden finds none, which it always reports under RESET. The row OID is
		/// sid-tid-zähl, e.g. "12-34-0". Prepared mode executes directly and returns ""; otherwise
		/// the INSERT text is returned.
		/// </summary>
		private string SchreibeRelation(DBVerbindung verb, string zwTab, string sid, Fachobjekt src, Eigenschaft eig, Fachobjekt trg, int zähl, bool bSingle) {
			string sql = "";
			int ti = trg.GibInternId();
			string tid;
			if (ti == 0) {
				if (useInternalId) {
					tid = trg.GibIdentifizierer().ToString();
				} else
					throw new Exception("Ungültige ID für Zielobjekt in Relation " + eig.GibName());
			} else {
				tid = ti.ToString();
			}
			
			// IstRelationVorhanden returns the number of matching rows.
			int vor = IstRelationVorhanden(verb, zwTab, sid, tid, src, eig, trg);	//	optimization for ensuring unique relations
			if (vor == 1 && bSingle)
				return sql;
				
			if (vor == 0 || !bSingle) {
				if (USE_PREPARED) {
					ErzeugeZwTabStatement(verb, zwTab);
					insertZwTab.Parameters[0].Value = sid + "-" + tid + "-" + zähl.ToString();
					insertZwTab.Parameters[1].Value = eig.GibName();
					insertZwTab.Parameters[2].Value = sid;
					insertZwTab.Parameters[3].Value = tid;
					insertZwTab.Parameters[4].Value = zähl;
					insertZwTab.Parameters[5].Value = src.GibObjektartname().ToLower();
					insertZwTab.Parameters[6].Value = trg.GibObjektartname().ToLower();
					verb.PGDatenÄndern(insertZwTab);
				} else {
					sql =
						"INSERT INTO " + metadata.GibTabelle(zwTab) + " (OID,ROLE,ID,RID,SEQNR,SOURCE,TARGET) VALUES ('" +
						MaskiereZitat(sid + "-" + tid + "-" + zähl.ToString()) + "','" +
						MaskiereZitat(eig.GibName()) + "','" +
						MaskiereZitat(sid) + "','" + MaskiereZitat(tid) + "'," + zähl.ToString() + ",'" + MaskiereZitat(src.GibObjektartname().ToLower())
						+ "','" + MaskiereZitat(trg.GibObjektartname().ToLower()) + "');\n";
				}
			}
		
			return sql;
		}

		/// <summary>
		/// Prepares the relation insert once; callers set its parameters by position 0–6 in the
		/// order added here.
		/// </summary>
		private void ErzeugeZwTabStatement(DBVerbindung verb, string zwTab) {
			if (USE_PREPARED && insertZwTab == null) {
				string sql = "INSERT INTO " + metadata.GibTabelle(zwTab) + " (OID,ROLE,ID,RID,SEQNR,SOURCE,TARGET) VALUES (:OID,:ROLE,:ID,:RID,:SEQNR,:SOURCE,:TARGET);";
				insertZwTab = verb.GetStatement(sql);
				insertZwTab.Parameters.Add("OID", NpgsqlDbType.Text);
				insertZwTab.Parameters.Add("ROLE", NpgsqlDbType.Text);
				insertZwTab.Parameters.Add("ID", NpgsqlDbType.Text);
				insertZwTab.Parameters.Add("RID", NpgsqlDbType.Text);
				insertZwTab.Parameters.Add("SEQNR", NpgsqlDbType.Integer);
				insertZwTab.Parameters.Add("SOURCE", NpgsqlDbType.Text);
				insertZwTab.Parameters.Add("TARGET", NpgsqlDbType.Text);
				insertZwTab.Prepare();
			}
		}
		
		/// <summary>
		/// Counts rows matching source, target, role, id and rid; an unparsable count stays 0.
		/// </summary>
		private int IstRelationVorhanden(DBVerbindung verb, string zwTab, string sid, string tid, Fachobjekt src, Eigenschaft eig, Fachobjekt trg) {
			if (RESET) return 0;	// no validity checks if overwrite is enabled!
				
			string cnt = "SELECT COUNT(OID) FROM "+ metadata.GibTabelle(zwTab) + " WHERE SOURCE='" + MaskiereZitat(src.GibObjektartname().ToLower()) + "' AND TARGET='" + MaskiereZitat(trg.GibObjektartname().ToLower()) + "' AND ROLE='" + MaskiereZitat(eig.GibName()) + "' AND ID='" + MaskiereZitat(sid) + "' AND RID='" + MaskiereZitat(tid) + "'";
			Npgsql.NpgsqlDataReader pgdr = verb.PGDatenLesen(cnt, ENCODING);
			int ret = 0;
			if (pgdr.HasRows) {
				while (pgdr.Read()) {
					try {
						ret = Int32.Parse(pgdr.GetValue(0).ToString());
					} catch (Exception pass) {
						string msg = pass.Message;
					}
					break;
				}
			}
			pgdr.Close();
			return ret;
		}
		
		/// <summary>
		/// Reads a BitArray from the first column of the first row; gives an empty array when there
		/// is no row or the read fails.
		/// </summary>
		private System.Collections.BitArray GibGeometrie(DBVerbindung verb, string sqlstmt) {
			Npgsql.NpgsqlDataReader pgdr = verb.PGDatenLesen(sqlstmt, null);
			if (pgdr.HasRows) {
				while (pgdr.Read()) {
					try {
						return pgdr.GetFieldValue<System.Collections.BitArray>(0);
					} catch (Exception pass) {
						string msg = pass.Message;
					}
					break;
				}
			}
			pgdr.Close();
			return new System.Collections.BitArray(0);
		}
		
		/// <summary>
		/// Tells whether a row with this oid exists; under RESET only key tables and enumerations
		/// are looked up. More than one match throws.
		/// </summary>
		private bool IstVorhanden(DBVerbindung verb, Fachobjekt fObj, Objektart oa, string objId)  {
			if (RESET && !oa.IstSchluesseltabelle() && !oa.IstAufzaehlung())
				return false;	// overwrite all old objects except keytables and value ranges
			string sql =
				String.Format("SELECT COUNT(*) FROM {0} WHERE OID='{1}';",GibTabellenname(metadata, oa), MaskiereZitat(objId));
			Npgsql.NpgsqlDataReader pgdr = verb.PGDatenLesen(sql, ENCODING);
			int zul = 0;

			if (pgdr.HasRows) {
				zul = 0;
				while (pgdr.Read()) {
					zul = Convert.ToInt32(pgdr.GetValue(0));
				}
			}
			pgdr.Close();
			if (zul == 0) return false;
			if (zul > 1) {
				throw new Exception("Objektart " + fObj.GibObjektart().GibName() + ": Objekt mit ID " + objId
					+ " ist mehrfach vorhanden.");
			}
			
			return true;
		}
		
		/// <summary>
		/// Creates the table of oa and, before it, the tables of the conceptual, key and
		/// enumeration types it refers to. Types met again during the recursion are postponed and
		/// tried afterwards, each with a fresh visited set and no further postponing. Returns false
		/// if any creation fails.
		/// </summary>
		public static bool PrüfeObjektartTabelle(Okstra2Db host, DBVerbindung verb, Objektart oa) {
			Hashtable recurs = new Hashtable();
			List<string> postp = new List<string>();
			bool ret = PrüfeObjektartTabelle(host,verb,oa,recurs,postp);
			// postp lists the names postponed during the first run.
			if (postp.Count > 0) {
				List<string> dummy = new List<string>();
				foreach (string key in postp) {
					recurs.Clear();
					if (!PrüfeObjektartTabelle(host,verb,Objektart.Gib(key,oa.GibVersion()),recurs, dummy))
						ret = false;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Recursive step: a type already in ObjektartListe succeeds at once, and a profile-barred
		/// type is entered with null so later checks succeed without a table. Referenced types are
		/// created before oa so its foreign keys find their tables. The DDL runs in its own
		/// transaction under MitTransaktion; success records the type.
		/// </summary>
		private static bool PrüfeObjektartTabelle(Okstra2Db host, DBVerbindung verb, Objektart oa, Hashtable recurs, List<string> postp) {
			if (oa == null)
				return false;
				
			string oaName = oa.GibName();
			if (host.ObjektartListe.ContainsKey(oaName))
				return true;

			if (host.Profil != null) {
				if (!host.Profil.IstZugelassen<Objektart>(oa)) {
					/*
					 * Schlüsseltabellentyp im Profil nicht vorhanden, also
					 * Schlüsseltabelle als 'benutzt' markieren
					 */
					host.ObjektartListe.Add(oaName, null);
					return true;
				}
			}
			
			foreach (Eigenschaft eig in host.GibSpalten(oa, oa.GibEigenschaften(true))) {
				eTyp ptypel = eig.GibTyp();
				if (ptypel == eTyp.OBJEKT && !eig.IstInvers()) {
					Objektart zielObjektart = eig.GibAssoziation();
					if (zielObjektart != null) {
						if (zielObjektart.IstInstanzierbar()) {
							if (zielObjektart.IstKonzeptionell() || zielObjektart.IstSchluesseltabelle() || zielObjektart.IstAufzaehlung()) {
								string cName = zielObjektart.GibName();
								// recurs holds every name visited in this run; a second encounter
								// is postponed, which ends recursion on cycles.
								if (!recurs.Contains(cName)) {
									/* 
									 * Tabelle erstellen
									 */
									recurs.Add(cName,0);
									if (!PrüfeObjektartTabelle(host,verb,zielObjektart,recurs,postp))
										return false;
								} else {
									if (!postp.Contains(cName))
										postp.Add(cName);
								}
							}
						}
					}
				}
			}
			
			// Empty DDL, as for non-instantiable types, counts as failure.
			string s = host.ErzeugeTabellendefinition(oa);
			if (s == null || s.Length == 0)
				return false;
				
			if (host.MitTransaktion)
				verb.BeginneTransaktion();
			if (verb.PGDatenÄndern(s) < 0) {
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Fehler beim Anlegen der Tabelle für die Objektart " + oaName, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
				if (host.MitTransaktion)
					verb.Rollback();
				return false;
			}
			if (host.MitTransaktion)
				verb.Commit();
				
			host.ObjektartListe.Add(oaName, oa);
			return true;
		}

		/// <summary>
		/// The table name is the Objektart name plus version suffix, passed through meta.GibTabelle
		/// when metadata is given; a null Objektart gives "".
		/// </summary>
		private static string GibTabellenname(DBMetadaten meta, Objektart oa) {
			Version v = oa != null ? oa.GibVersion() : null;
			try {
				if (oa != null && meta != null) {
					return meta.GibTabelle(oa.GibName() + GibTabellensuffix(meta,v));
				} else {
					return oa != null ? oa.GibName() + GibTabellensuffix(meta,v) : "";
				}
			} finally {
				if (v != null)
					v.Vernichte();
			}
		}

		/// <summary>
		/// Only old-format metadata adds a suffix: "_" plus the version text without dots, so 1.15
		/// gives "_115".
		/// </summary>
		public static string GibTabellensuffix(DBMetadaten meta, Version v) {
			if (meta != null && meta.AltesFormat) {
				if (v == null)
					return "";
				return "_" + v.GibText().Replace(".","");
			} else
				return "";
		}

		/// <summary>
		/// Creates the OID sequence (step 1, starting at 1, cache 1) in the optional schema and
		/// calls nextval once right after.
		/// </summary>
		public static string ErzeugeSequenzdefinition(DBMetadaten meta, string ENCODING) {
			string schema = meta != null && meta.DbSchema.Length > 0 ? meta.DbSchema + "." : "";
			string seqname = DBVerbindung.OidSequenz;
			return String.Format("SET client_encoding = '{0}';\n" + "CREATE SEQUENCE {3}{2}\n" +
				"    INCREMENT 1\n" + "    MINVALUE 1\n" + "    MAXVALUE 9223372036854775807\n" +
				"    START 1\n" + "    CACHE 1;\n" + "SELECT nextval('{3}{2}');",
				ENCODING, "\n", seqname, schema);
		}
		
		/// <summary>
		/// Header table: one row per object id (foid unique) with a validity range whose end is
		/// null or not before its start.
		/// </summary>
		public static string ErzeugeHeaderdefinition(DBMetadaten meta, string ENCODING) {
			string schema = meta != null && meta.DbSchema.Length > 0 ? meta.DbSchema + "." : "";
			String kdtable = DBVerbindung.Kopfdaten;
			return String.Format(
"SET client_encoding = '{0}';" + "\n" +
"CREATE TABLE {3}{2} (" + "\n" +
"    foid bigint NOT NULL ," + "\n" +
"    gueltigvon date NOT NULL ," + "\n" +
"    gueltigbis date NULL ," + "\n" +
"    guid text NOT NULL ," + "\n" +
"    klassenname text NOT NULL ," + "\n" +
"    fbversion text NOT NULL ," + "\n" +
"    origcrs text NOT NULL ," + "\n" +
"    kategorie text NOT NULL ," + "\n" +
"    gesperrtdurch text NOT NULL ," + "\n" +
"    auftrag int NULL ," + "\n" +
"    CONSTRAINT {2}unique UNIQUE (foid)," + "\n" +
"    CONSTRAINT {2}check CHECK ((gueltigbis IS NULL) OR (gueltigbis >= gueltigvon))" + "\n" +
");", ENCODING, "\n", kdtable, schema);
		}
		
		/// <summary>
		/// History table linking two header ids through foreign keys, each with a btree index.
		/// </summary>
		public static string ErzeugeHistdefinition(DBMetadaten meta, string ENCODING) {
			string schema = meta != null && meta.DbSchema.Length > 0 ? meta.DbSchema + "." : "";
			String vntable = DBVerbindung.VonNach;
			String kdtable = DBVerbindung.Kopfdaten;
			
			return String.Format(
"SET client_encoding = '{0}';" + "\n" +
"CREATE TABLE {4}{2} (" + "\n" +
"   von bigint NOT NULL ," + "\n" +
"   nach bigint NOT NULL ," + "\n" +
"   CONSTRAINT {2}von_fk FOREIGN KEY (von) REFERENCES {4}{3} (foid)," + "\n" +
"   CONSTRAINT {2}nach_fk FOREIGN KEY (nach) REFERENCES {4}{3} (foid)" + "\n" +
");" + "\n" +
"CREATE INDEX {2}von_fk ON {4}{2} USING btree (von);" + "\n" +
"CREATE INDEX {2}nach_fk ON {4}{2} USING btree (nach);",
			ENCODING, "\n", vntable, kdtable, schema);
		}
		
		/// <summary>
		/// Drops the relation structures: the trigger and view of the text-pool layout or the plain
		/// table with suffix, and in both cases the _data and _zwtab_typ_ tables. Without metadata
		/// only the encoding line is returned.
		/// </summary>
		public static string LöscheZwischentabellendefinition(DBMetadaten meta, Version v, string ENCODING) {
			string schema = meta != null && meta.DbSchema.Length > 0 ? meta.DbSchema : "";
			string schemaTD = schema.Length > 0 ? schema + "." : "";
			string reltab = DBVerbindung.Reltab;
			string suf = GibTabellensuffix(meta,v);
			string enc = "";
			if (ENCODING != null && ENCODING.Length > 0)
				enc = String.Format("SET client_encoding = '{0}';\n", ENCODING);
				
			if (meta != null) {
				if (meta.HatZwischentabellensicht) {
					enc += String.Format("DROP TRIGGER IF EXISTS {2}_{0}_insert ON {1}{0} CASCADE;\n" + "DROP VIEW {1}{0};\n", reltab, schemaTD, schema);
				} else {
					enc += String.Format("DROP TABLE IF EXISTS {2}{0}{1} CASCADE;\n", reltab, suf, schemaTD);
				}
				enc += String.Format("DROP TABLE IF EXISTS {1}{0}_data CASCADE;\n" +
					"DROP TABLE IF EXISTS {1}_zwtab_typ_ CASCADE;\n", reltab, schemaTD);
			}
			
			return enc;
		}
		
		/// <summary>
		/// Returns the relation-table DDL and, by ref, matching index create and drop statements
		/// for the caller to run now or later. The plain layout is one table keyed by (oid, role).
		/// The text-pool layout stores role/source/target once in _zwtab_typ_ and rows in a _data
		/// table, behind a view under the relation name whose INSTEAD OF INSERT trigger splits each
		/// inserted row, so SchreibeRelation inserts the same columns in both layouts.
		/// </summary>
		public static string ErzeugeZwischentabellendefinition(DBMetadaten meta, Version v, string ENCODING, ref string indexDef, ref string indexDrop) {
			string schema = meta != null && meta.DbSchema.Length > 0 ? meta.DbSchema + "." : "";
			string reltab = DBVerbindung.Reltab;
			string suf = GibTabellensuffix(meta,v);
			string dataTable = "";
			// Text-pool indexes cover (RTYP,ID,RID) plus ID and RID on the _data table; the plain
			// layout indexes only ID and RID.
			if (meta != null && meta.UseTextPool) {
				dataTable = "_data";
				indexDef =
					String.Format("CREATE INDEX {0}{1}_id ON {2}{0}{1}{3} USING btree (RTYP,ID,RID);\n", reltab, suf, schema, dataTable)
					+ String.Format("CREATE INDEX zwtab_id ON {2}{0}{1}{3} USING btree (ID);\n", reltab, suf, schema, dataTable)
					+ String.Format("CREATE INDEX zwtab_rid ON {2}{0}{1}{3} USING btree (RID);", reltab, suf, schema, dataTable);
				indexDrop =
					String.Format("DROP INDEX IF EXISTS {0}{1}_id;\n", reltab, suf)
					+ String.Format("DROP INDEX IF EXISTS {0};\n", "zwtab_id")
					+ String.Format("DROP INDEX IF EXISTS {0};", "zwtab_rid");
			} else {
				indexDef =
					String.Format("CREATE INDEX zwtab_id ON {2}{0}{1}{3} USING btree (ID);\n", reltab, suf, schema, dataTable)
					+ String.Format("CREATE INDEX zwtab_rid ON {2}{0}{1}{3} USING btree (RID);", reltab, suf, schema, dataTable);
				indexDrop =
					String.Format("DROP INDEX IF EXISTS {0};\n", "zwtab_id")
					+ String.Format("DROP INDEX IF EXISTS {0};", "zwtab_rid");
			}
			
			string enc = "";
			if (ENCODING != null && ENCODING.Length > 0)
				enc = String.Format("SET client_encoding = '{0}';\n", ENCODING);
			
			// Format arguments here: {3} schema prefix, {1} relation name, {2} suffix.
			if (meta == null || !meta.UseTextPool) {
				return enc + String.Format("CREATE TABLE {3}{1}{2} (" + "\n" +
					"    OID text NOT NULL," + "\n" +
					"    ROLE text NOT NULL," + "\n" +
					"    ID text NOT NULL," + "\n" +
					"    RID text NOT NULL," + "\n" +
					"    SEQNR int NOT NULL," + "\n" +
					"    SOURCE text NOT NULL," + "\n" +
					"    TARGET text NOT NULL," + "\n" +
					"    CONSTRAINT {1}{2}_pk PRIMARY KEY (oid, role)" + "\n" +
					");", 
					ENCODING, reltab, suf, schema);
			}
			
			// In this script {0} is the schema prefix with dot, {1} the relation name with suffix,
			// {3} the schema without dot used in constraint and trigger names, {4} "_zwtab_typ_";
			// the view rebuilds OID as ID-RID-SEQNR.
			return enc + String.Format(
@"create table {0}{4} (
   id serial /*integer*/ unique,
   role text,
   source text,
   target text,
   constraint {3}{4}pk PRIMARY KEY (role,source,target)
);
CREATE INDEX {3}{4}idx ON {0}{4} USING btree (id);
CREATE TABLE {0}{1}_data (
   RTYP integer NOT NULL references {0}{4}(id),
   ID text NOT NULL,
   RID text NOT NULL,
   SEQNR int NOT NULL,
	CONSTRAINT {1}_data_pk PRIMARY KEY (rtyp, id, rid, seqnr)
);
create view {0}{1} as
	select (d.ID || '-' || d.RID || '-' || d.SEQNR) as OID, t1.role as ROLE, d.ID, d.RID, d.SEQNR, t1.source as SOURCE, t1.target as TARGET from {0}{1}_data d
	left join {0}{4} t1 on t1.id = d.RTYP;
CREATE OR REPLACE FUNCTION {0}{4}trigger()
	RETURNS TRIGGER 
	LANGUAGE 'plpgsql'
AS $BODY$
BEGIN
   insert into {0}{4}(/*id,*/role,source,target) values (/*(select count(id)+1 from {0}{4})::integer,*/new.ROLE,new.SOURCE,new.TARGET) ON CONFLICT DO NOTHING;
   insert into {0}{1}_data values (
     (select id from {0}{4} t1 where t1.role = new.ROLE AND t1.source = new.SOURCE AND t1.target = new.TARGET),
     new.ID,
     new.RID,
     new.SEQNR);
   return new;
END
$BODY$;
create trigger {3}_{1}_insert instead of insert on {0}{1}
for each row execute procedure {0}{4}trigger();",
				schema, reltab + suf, "\n", schema.Replace(".",""), "_zwtab_typ_");
		}
		
		/// <summary>
		/// Makes a property name usable as a column (okstra2Db true) or turns it back (false).
		/// Forward, reserved names and names containing - + * / are double-quoted unless already
		/// quoted, e.g. a-b becomes "a-b" with quotes. Backward, _minus_ becomes a hyphen and
		/// surrounding quotes are removed.
		/// </summary>
		public static string EscapeName(string name, bool okstra2Db) {
			if (!okstra2Db && name.Contains("_minus_"))
				return name.Replace("_minus_", "-");
			// Reserved names stay unchanged in the backward direction.
			if (reservedNames.Contains(name.ToLower())) {
				if (okstra2Db)
					return "\"" + name + "\"";
				else
					return name;
			}
			// Names without operator characters pass unchanged.
			if (name.IndexOfAny("-+*/".ToCharArray()) < 0)
				return name;
			if (okstra2Db) {
				if (!name.StartsWith("\"") || !name.EndsWith("\""))
					return "\"" + name + "\"";
			} else {
				if (name.StartsWith("\"") && name.EndsWith("\""))
					return name.Substring(1,name.Length-2);
			}
			return name;
		}
		
		/// <summary>
		/// Names of 63 characters or more keep their first and last 31 characters, so a
		/// 70-character name becomes 62 characters.
		/// </summary>
		private string BehandleNamen(string nm) {
			if (nm.Length >= maxName)
				return nm.Substring(0,maxName/2) + nm.Substring(nm.Length-(maxName/2));
			return nm;
		}
		
		/// <summary>
		/// Builds the DDL script of an Objektart table: encoding, CREATE TABLE with OID and, for
		/// key/enum types, SCHEMA default true, one column per GibSpalten property, foreign keys
		/// and primary key, then the key-table rows, AddGeometryColumn calls and indexes. In
		/// threaded mode foreign keys, most primary keys and indexes go to collectConstraints or
		/// collectIndexes instead. Returns "" for non-instantiable or already listed types.
		/// </summary>
		private string ErzeugeTabellendefinition(Objektart oa) {
			if (!oa.IstInstanzierbar())
				return "";
				
			string oaname = oa.GibName();
			if (objektartListe.ContainsKey(oaname))
				return "";  //  table already exists/definition in file
				
			string tabdef = "";
			
			int oid = oa.GibOID();
			/* 
			 * Tabelle erstellen
			 */
			bool bMDA = false;
			Version version = null;
			try {
				version = oa.GibVersion();
				bMDA = version.GibModellierung() == eModellierung.GEOMETRIE;
				string suf = GibTabellensuffix(metadata,version);
			} finally {
				if (version != null) {
					version.Vernichte();
					version = null;
				}
			}
			string tabname = GibTabellenname(metadata, oa);

			string geomtable = "";
			
			int iGeoSys = SRS;
			
			bool keyOrEnum = oa.IstSchluesseltabelle() || oa.IstAufzaehlung();
			
			//  begin write the ddl code
			tabdef += String.Format("SET client_encoding = '{0}';" + "\n" + "CREATE TABLE {2} (" + "\n" +
				"    OID text NOT NULL", ENCODING, "\n", tabname);
			if (keyOrEnum) {
				tabdef += String.Format(",{0}    SCHEMA boolean NOT NULL DEFAULT true", "\n");
			}
				
			string sql = "";
			string sto = "";
			string stv = "";
			string tmp = "";
			ArrayList belegte = new ArrayList();
			
			/* nullable-Schalter von Attributen */
			bool opt = false;
			string sch = "";
			// Column order follows GibSpalten, the same list Transfer uses through
			// objektartSpalten.
			foreach (Eigenschaft eig in GibSpalten(oa, oa.GibEigenschaften(true))) {
				//  produce the property definition
				sch = GibSpaltenname(eig);
				tmp = "";
				//  get name of property
				string n = eig.GibName();
				string ncol = EscapeName(n, true);
				if (ncol != n)
					Umgebung.Melde(-1, "Name "+n+" kann als Spaltenname nicht benutzt werden und wird angegeben als "+ncol, eMeldTyp.WARNUNG, eProtokollTyp.SCHWERWIEGEND);
				
				eTyp et = eig.GibTyp();
				
				opt = !eig.IstOptional();
				
				if (eig.IstKennung())
					belegte.Add(eig);
				else if (eig.IstLangtext())
					belegte.Add(eig);

				bool cardinalMany = eig.IstMehrwertig();
				bool cardinalOrder = eig.IstGeordnet();

				/*
				 * select data type
				 */
				if (et == eTyp.OBJEKT) {
					/*
					 * if the given object type is a key table or a value range, then
					 * declare a FK on the row OID
					 */
					tmp = "";
					Objektart zielObjektart = eig.GibAssoziation();
					// Key/enum references are text oids, arrays when multi-valued; single-valued
					// ones get a foreign key (commented out in STRICT mode) and, with
					// MAKE_KEY_INDEX, a btree index.
					if (zielObjektart.IstSchluesseltabelle() || zielObjektart.IstAufzaehlung()) {
						tmp = " text";
						if (eig.IstMehrwertig())
							tmp += "[]";
						else {
							// Sequential runs declare the foreign key inline; threaded runs add it
							// with ALTER TABLE after loading.
							if (!m_bUseThreads) {
								sto += String.Format("{0},{1}    CONSTRAINT \"{2}_{3}_fk\" FOREIGN KEY ({4}){1}       REFERENCES {5} (oid){6}",
									STRICT ? "/*" : "", "\n", oaname.ToLower(),
									Math.Abs(eig.GibOID()), ncol.ToLower(),
									GibTabellenname(metadata, zielObjektart), STRICT ? "*/" : "");
							} else {
								collectConstraints.Append(
									String.Format("{0}ALTER TABLE {7} ADD CONSTRAINT \"{2}_{3}_fk\" FOREIGN KEY ({4}){1} REFERENCES {5} (oid);{1}{6}",
										STRICT ? "/*" : "", "\n", oaname.ToLower(),
										Math.Abs(eig.GibOID()), ncol.ToLower(),
										GibTabellenname(metadata, zielObjektart), STRICT ? "*/" : "",
										tabname));
							}
							// Index names pass through BehandleNamen to stay within the identifier
							// limit.
							if (MAKE_KEY_INDEX) {
								sql += String.Format("CREATE INDEX \"{0}\" ON {3} USING btree({1});{2}", BehandleNamen(oaname.ToLower() + "_" + ncol.ToLower() + "_" + Math.Abs(eig.GibOID()).ToString()), ncol.ToLower(), "\n", tabname);
							}
						}
					}
				} else if (et == eTyp.Blob) {
					tmp = " bytea" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else if (et == eTyp.BOOLEAN) {
					tmp = " boolean" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else if (et == eTyp.ZEIT) {
					tmp = " timestamp" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else if (et == eTyp.REELLZAHL) {
					tmp = " double precision" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else if (et == eTyp.FLIESSKOMMAZAHL) {
					tmp = " float" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else if (et == eTyp.KOORDINATE) {							
					// Coordinates get no column in CREATE TABLE; a POINT column the_geom is added
					// afterwards with AddGeometryColumn in the target SRS.
					geomtable +=
						String.Format("SELECT AddGeometryColumn( {5}'{0}', 'the_geom', {1}, '{2}', {3} );{4}",
							tabname.ToLower(), GibSRS(iGeoSys), "POINT",
							metadata.Dimension,
							"\n", metadata.DbSchema.Length > 0 ? "'" + metadata.DbSchemaUnescaped + "', " : "");
				} else if (et == eTyp.Ganzzahl) {
					tmp = " int" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else if (et == eTyp.GEOMETRIE) {
					eEinheitTyp eEinh = eig.GibEinheit();
					string geos = "GEOMETRY";
					if (!GEOMGENERIC) {
						if (eEinh == eEinheitTyp.KNOTEN || eEinh == eEinheitTyp.KNOTEN_3D)
							geos = "MULTIPOINT";
						else if (eEinh == eEinheitTyp.LINIE || eEinh == eEinheitTyp.LINIE_3D)
							geos = "MULTILINESTRING";
						else if (eEinh == eEinheitTyp.FLAECHE || eEinh == eEinheitTyp.FLAECHE_3D)
							geos = "MULTIPOLYGON";
					}
					string geol = (bMDA && sch.Length > 0 ? sch : ncol).ToLower();
					geomtable +=
						String.Format("SELECT AddGeometryColumn( {5}'{0}', '{1}', {2}, '{3}', {4} );{6}",
							oaname.ToLower(), geol, GibSRS(iGeoSys), geos,
							metadata.Dimension,
							metadata.DbSchema.Length > 0 ? "'" + metadata.DbSchemaUnescaped + "', " : "", "\n");
					if (MAKE_GEO_INDEX) {
						sql += String.Format("CREATE INDEX \"{0}\" ON {3} USING gist({1});{2}", BehandleNamen(oaname.ToLower() + "_" + geol + "_" + Math.Abs(eig.GibOID()).ToString()), geol, "\n", tabname);
					}
				} else if (et == eTyp.AUFZAEHLUNG) {
					tmp = " bigint" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else if (et == eTyp.ZEICHENKETTE) {
					tmp = " text" + ((cardinalMany | cardinalOrder) ? "[]" : "");
				} else {
					tmp = " ...FEHLER... ";
				} 
				
				if (tmp.Length > 0) {
					tabdef += String.Format(",{0}", "\n");
					tabdef = tabdef + "    " + ncol + tmp + (opt ? STRICT ? " NOT" : " /*NOT*/" : "") + " NULL";
					// Langtext columns default to 0 for integers and '' otherwise.
					if (eig.IstLangtext()) {
						tabdef = tabdef + " DEFAULT " + (et == eTyp.Ganzzahl ? "0" : "''");
					}
				}
			}
			// Fills key tables from the model: the first Kennung/Langtext column inserts one row
			// per distinct value with oid "Objektart.value" and SCHEMA true, later columns update
			// those rows matched by list position. Kennungen 1,2,1 with Langtexte a,b,c insert
			// Farbe.1 and Farbe.2, update them with a and b, and log position 3 as ambiguous.
			// Single quotes are stored as the §$§ placeholder until the script is assembled.
			if (belegte.Count > 0) {
				//	populate values for string keys
				string ka1 = "INSERT INTO " + tabname + "(OID, SCHEMA";
				ka1 += "," + ((Eigenschaft) belegte[0]).GibName();
				ka1 += ") VALUES (";
				string KA = "UPDATE " + tabname + " SET ";
				int ipc = 0;
				// idmap maps list positions of inserted keys to their oid literal, idmapneu the
				// positions of duplicates, keySet the values already inserted.
				Dictionary<int,string> idmap = new Dictionary<int, string>();
				Dictionary<int,string> idmapneu = new Dictionary<int, string>();
				HashSet<string> keySet = new HashSet<string>();
				string ka2 = String.Format("CREATE INDEX \"{0}", oaname.ToLower());
				string ka3 = "";
				string trm = "(";
				foreach (Eigenschaft eig in belegte) {
					ipc++;
					string pname = eig.GibName();
					ka2 += "_" + Math.Abs(eig.GibOID()).ToString();
					ka3 += trm + pname;
					trm = ",";
					AnyType liste;
					// PROFIL_EXT reads keys and entries from the profile when one is set.
					if (PROFIL_EXT)
						liste = ipc == 1 ? profil == null ? oa.GibKennungen() : profil.GibKennungen(oa) : profil == null ? eig.GibTabellenwerte() : profil.GibEintraege(oa, eig);
					else
						liste = ipc == 1 ? oa.GibKennungen() : eig.GibTabellenwerte();
					
					/*
					 * Eintragen der Schlüsseltabelleneinträge
					 */
				    eTyp lt = liste.GibTyp();
				    // Object lists are reduced to the text values of pname; the objects and the
				    // source list are disposed.
				    if (lt == eTyp.OBJEKT) {
				        AnyType nliste = null;
				        Enumerator e = liste.GibEnumerator();
				        while (!e.IstBeendet()) {
				            AnyType zwi = e.GibObjekt<Fachobjekt>().Gib(pname);
				            eTyp ztyp = zwi.GibTyp();
				            if (ztyp.Equals(eTyp.ZEICHENKETTE) || ztyp.Equals(eTyp.Ganzzahl)) {
								String ze = ztyp.Equals(eTyp.ZEICHENKETTE) ? zwi.Gib<string>() : zwi.GibText();
								if (nliste == null)
								    nliste = AnyType.Erzeuge(ze, true);
								else
								    nliste.FuegeHinzu(ze);
				            }
				            e.Weiter();
				        }
				        e.ZumAnfang();
				        while (!e.IstBeendet()) {
				            e.GibObjekt<Fachobjekt>().Vernichte();
				            e.Weiter();
				        }
				        liste.Vernichte();
				        liste = nliste;
				        lt = eTyp.ZEICHENKETTE;
				    }
				    // UNDEFINIERT lists add no rows.
				    if (lt != eTyp.UNDEFINIERT) {
					    Enumerator e = liste.GibEnumerator();
				    	int zeile = 0;
				    	while (!e.IstBeendet()) {
				    		zeile++;
				    		string val = "???";
				    		bool write = true;
				    		if (lt == eTyp.Ganzzahl) {
				    		    int eref = e.GibObjekt<int>();
				    		    // ipc 1 is the first key column and produces INSERTs; later
				    		    // columns produce UPDATEs.
				    		    if (ipc == 1) {
	 				    			val = "'" + oaname + "." + eref.ToString() + "'";
	 				    			if (!keySet.Contains(eref.ToString())) {
	 				    				stv += ka1;
	 				    				idmap.Add(zeile,val);
	 				    				keySet.Add(eref.ToString());
	 				    				stv = stv + val + ",true," + eref.ToString();
	 				    			} else {
	 				    				idmapneu.Add(zeile,val);
	 				    				write = false;
	 				    			}
				    		    } else {
				    		    	if (idmap.ContainsKey(zeile)) {
				    		    		stv += KA;
				    		    		val = idmap[zeile];
				    		    		stv = stv + pname + "=" + eref.ToString();
				    		    	} else {
	 				    			string mdeu = "Schlüsseltabelle " + oaname + " Eintrag mehrdeutig: (" + idmapneu[zeile] + " | " + eref.ToString() + ")";
	 				    			Umgebung.Melde(-1, mdeu, eMeldTyp.WARNUNG, eProtokollTyp.SCHWERWIEGEND);
	 				    			write = false;
	 				    		}
				    		    }
				    		} else if (lt == eTyp.ZEICHENKETTE) {
				    		    string eref = e.GibObjekt<string>();
				    		    if (ipc == 1) {
	 				    			val = "'" + oaname + "." + eref.Replace("'","§$§") + "'";
	 				    			if (!keySet.Contains(eref)) {
	 				    				stv += ka1;
	 				    				idmap.Add(zeile,val);
	 				    				keySet.Add(eref);
	 				    				stv = stv + val + ",true,'" + eref.Replace("'","§$§") + "'";
	 				    			} else {
	 				    				idmapneu.Add(zeile,val);
	 				    				write = false;
	 				    			}
				    		    } else {
				    		    	if (idmap.ContainsKey(zeile)) {
				    		    		stv += KA;
				    		    		val = idmap[zeile];
				    		    		stv = stv + pname + "='" + eref.Replace("'","§$§") + "'";
				    		    	} else {
	 				    			string mdeu = "Schlüsseltabelle " + oaname + " Eintrag mehrdeutig: (" + idmapneu[zeile] + " | " + eref + ")";
	 				    			Umgebung.Melde(-1, mdeu, eMeldTyp.WARNUNG, eProtokollTyp.SCHWERWIEGEND);
	 				    			write = false;
	 				    		}	
				    		    }
				    		} else {
				    		    write = false;
				    		}
				    		if (write) {
								if (ipc == 1)
									stv += ");";
								else
									stv = stv + " WHERE OID=" + val + ";";
								stv += "\n";
							}
				    		e.Weiter();
				    	}
				    }
				}
				// Closes the composite index, e.g. for Farbe with property oids 5 and 9: CREATE
				// INDEX "farbe_5_9" ON the table USING btree(Kennung,Langtext).
				sql += String.Format("{0}\" ON {3} USING btree{1});{2}", ka2, ka3, "\n", tabname);
			}
			// Key tables and sequential runs get the primary key inline; other tables,
			// enumerations included, get it in threaded mode later through collectConstraints.
			if (keyOrEnum || PRIMARY_KEY) {
				if (!m_bUseThreads || oa.IstSchluesseltabelle())
					tabdef += String.Format(",{0}    CONSTRAINT \"{1}_pk\" PRIMARY KEY (oid)", "\n", oaname.ToLower());
				else
					collectConstraints.Append(String.Format("ALTER TABLE {2} ADD CONSTRAINT \"{1}_pk\" PRIMARY KEY (oid);{0}", "\n", oaname.ToLower(), tabname));
			}
			
			if (sto.Length > 0)
				tabdef += sto;
			// CREATE TABLE is closed before the key rows, geometry columns and indexes that need
			// the table.
			tabdef += String.Format("{0}{1}{0}", "\n", ");");
			// The placeholder becomes a doubled quote here, so key values containing quotes form
			// valid literals.
			if (stv.Length > 0)
				tabdef += stv.Replace("§$§", "''") + "\n";
			if (geomtable.Length > 0)
				tabdef += String.Format("{0}{1}", geomtable, "\n");
			if (sql.Length > 0) {
				if (!m_bUseThreads || oa.IstSchluesseltabelle())
					tabdef += sql;
				else
					collectIndexes.Append(sql);
			}
			// Without primary keys an OID index is made for non-key tables: under RESET it waits
			// in indexListe until after loading, otherwise it goes inline or, in threaded mode, to
			// collectIndexes.
			if (!PRIMARY_KEY) {
				string idxdef = String.Format("CREATE INDEX \"{0}_oid\" ON {2} USING btree (OID);{1}", oaname.ToLower(), "\n", tabname);
				if (!RESET||keyOrEnum) {
					if (!keyOrEnum) {
						if (!m_bUseThreads)
							tabdef += idxdef;
						else
							collectIndexes.Append(idxdef);
					}
				} else {
					if (indexListe == null)
						indexListe = new ArrayList();
					indexListe.Add(idxdef);
				}
			}
			return tabdef;
		}
	#endregion
	}
}
