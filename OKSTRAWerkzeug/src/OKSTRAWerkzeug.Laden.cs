/*
 * Loads a dataset from a SQLite file, an XML file (also a packed archive or a WFS download) or a
 * text export, and puts it into the form's dataset list. LadeDatei strips archive suffixes from
 * the path and then picks an input converter by the remaining extension. Each converter path
 * checks the model version, marks the matching FBL menu entries through WähleFBListe, then either
 * fills the object-type preview or loads the data. The previous dataset is parked in bestand2
 * during the load and restored in the finally block. The menu handlers toggle display options and
 * rebuild an open navigator, or open the log, help and info.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Oklabi_NET;
using Oklabi_NET_Forms;

namespace OKSTRAWerkzeug
{
	/// <summary>
	/// Die OKSTRAWerkzeug-Anwendung lädt einen Datenbestand aus einer Eingabedatei und zeigt diesen in strukturierter Datenansicht an.
	/// </summary>
	public partial class OKSTRAWerkzeug : NavigatorForm
	{
		#region Befehlsbehandlungen
		/// <summary>
		/// Beginnt den Vorgang des Einlesens einer Datei und startet die benötigte Import-Klasse.
		/// </summary>
		/// <param name="vorschau">true, falls nur die Datenkatalog-Liste angezeigt werden soll ohne die Datenbasis mit zu laden.</param>
		/// <param name="file">Kann ein Dateiname sein oder eine URI mit passendem Schema geben.</param>
		/// <param name="wfs">Sollen die Daten aus einem WFS-Dienst geladen werden?</param>
		/// <param name="sql">Sollen die Daten aus einer SQLite-Datenbank geladen werden?</param>
		/// <param name="modifier">Sollen Einfügeoperationen protokolliert werden?</param>
		private void LadeDatei(object sender,EventArgs e,bool vorschau, String file,bool wfs,bool sql,bool modifier)
		{
			// Declared outside the try so that the finally block can close and dispose the SQL log
			// on every exit path, including the early returns.
			DateiAusgabe sqlLog = null;
			schemaFehlerGemeldet = false;
			profilFehlerGemeldet = false;
			ladeFehlerGemeldet = false;
			datei = file;
			// The suffix checks work on a lower-case copy so that they ignore case, while datei
			// keeps its original spelling for opening the file.
			String lower = datei.ToLower();
			String postext = ".gz";
			bool archiv = false;
			// Example: for "netz.xml.tar.gz" the ".gz" is removed here and ".tar" below, so datei
			// becomes "netz.xml", postext becomes ".tar.gz", basename becomes "netz", and the XML
			// branch opens "netz.xml.tar.gz" again by appending postext.
			if (lower.EndsWith(postext))
			{
				datei = datei.Substring(0,datei.Length-3);
				lower = lower.Substring(0,lower.Length-3);
			}
			else
			{
				postext = "";
			}
			String lows = datei.ToLower();
			if (lows.EndsWith(".tar"))
			{
				datei = datei.Substring(0,datei.Length-4);
				lower = lower.Substring(0,lower.Length-4);
				lows = lows.Substring(0,lows.Length-4);
				postext = ".tar"+postext;
			}
			else if (lows.EndsWith(".tgz"))
			{
				datei = datei.Substring(0,datei.Length-4);
				lower = lower.Substring(0,lower.Length-4);
				lows = lows.Substring(0,lows.Length-4);
				postext = ".tgz"+postext;
			}
			else if (lows.EndsWith(".zip") && Umgebung.GibEinstellung<bool>(eEinstellung.Archive))
			{
				archiv = true;
				datei = datei.Substring(0,datei.Length-4);
				lower = lower.Substring(0,lower.Length-4);
				lows = lows.Substring(0,lows.Length-4);
				postext = ".zip"+postext;
			}
			// For an archive, one more four-character suffix is cut from the stripped name. For
			// example, "daten.xml.zip" gives datei "daten.xml" and basename "daten". basename is
			// then used as the prefix for the log and SQL log files.
			basename = ((archiv || lows.EndsWith(".xml") || lows.EndsWith(".cte")) ?  datei.Substring(0,lows.Length-4) : datei);
			bool dosql = sql;
			// A database is opened under its plain name: postext is cleared, so any archive suffix
			// is dropped. Only .db or .sqlite are accepted. Any other name shows a warning and
			// returns before the wait cursor or the progress display are set up.
			if (sql)
			{
				postext = "";
				if (lows.EndsWith(".db"))
				{
					basename = datei.Substring(0,lows.Length-3);
				}
				else if (lows.EndsWith(".sqlite"))
				{
					basename = datei.Substring(0,lows.Length-7);
				}
				else
				{
					dosql = false;
					MessageBoxShow("Die gewählte Eingabequelle konnte nicht interpretiert werden.\n"
													+ "Die Daten werden nicht geladen, Abbruch der Aktion.",
													"Warnung",MessageBoxButtons.OK,MessageBoxIcon.Warning
													,DialogResult.No);
					return;
				}
			}
			// filepart is the file name without archive suffixes, later shown in the status box
			// and stored with each Datenquelle.
			FileInfo fi = new FileInfo(datei);
			this.filepart = fi.Name;
			if (datei != null) 
			{
				// Lets pending window messages, such as repainting after a file dialog, run before
				// the long blocking load starts.
				Application.DoEvents();
				ZeigeWarteCursor(this,true);
				KopierProtokollant protokolant = null;
				Oklabi_NET.EingabeKonverter ek = null;
				// Saved so the finally block can restore bestand2, which the branches below use as
				// temporary storage for the previous dataset.
				Datenbestand oldbestand = this.bestand2;
				try 
				{	// Datei einlesen
					// In interactive mode, each call creates its own load log, progress display
					// and stop button handler and registers them with Umgebung. abbruch is set to
					// true here and only reset once a loader branch is reached.
					if (!IstBatch)
					{ // im Batch-Betrieb je einmalig fortschritt in Umgebung setzen!
						protokolant = new KopierProtokollant(basename+"-laden.log");
						fortschritt = new Oklabi_NET.ProgressBar(this.progressBar1,this.labelProgress);
						Umgebung.Registriere(fortschritt);
						this.buttonStop.Enabled = true;
						cancel = new CancelButton(this.buttonStop);
						Umgebung.Registriere(cancel);
						this.abbruch = true;
					}
					else 
                    {
						if (BatchFortschritt != null)
						{
							Umgebung.Registriere(BatchFortschritt);
						}
					}
					Umgebung.AktiviereErweiterungen();
					#region Datenbank zum Lesen
					if (dosql) 
					{
						// postext is always empty here, so the converter receives the database
						// path as given.
						SpatialiteEingabeKonverter sek = SpatialiteEingabeKonverter.Erzeuge(datei+postext);
						if (!IstBatch)
						{
							sek.SetzeFortschrittswaechter(fortschritt);
							sek.SetzeAbbruchsignal(cancel);
							// The SQL log is first created next to the input under basename plus
							// "-read.sql". If that fails and a message log exists, a second try
							// uses the log file's directory. If both fail, loading goes on without
							// an SQL log.
							if (modifier)
							{
								String bfile = "";
								if (basename == null || basename.Length == 0)
								{
									bfile = "sqlite";
								}
								String meldelname = (basename != null && basename.Length > 0 ? basename : bfile)+"-read.sql";
								try 
								{
									sqlLog = DateiAusgabe.Erzeuge(meldelname);
									sqlLog.Oeffne();
									Umgebung.Melde(-1,"Schreibe SQL-Protokoll: "+meldelname,eMeldTyp.Information,eProtokollTyp.nichts);
								}
								catch (Exception ex)
								{
									String txt = ex.Message;
									if (log != null)
									{
										Umgebung.Melde(-1,"Kann SQL-Protokoll nicht nutzen: "+meldelname+" "+txt,eMeldTyp.Information,eProtokollTyp.nichts);
										// falls es Schreibschutz/Laufwerk-Mangel gibt, Protokoll im Verzeichnis der Protokolldatei schreiben
										FileInfo fio = new FileInfo(log.GibBeschreibung());
										meldelname = fio.DirectoryName + "\\" + bfile + "-read.sql";
										try 
										{
											sqlLog = DateiAusgabe.Erzeuge(meldelname);
											sqlLog.Oeffne();
											Umgebung.Melde(-1,"Schreibe SQL-Protokoll: "+meldelname,eMeldTyp.Information,eProtokollTyp.nichts);
										}
										catch (Exception ee)
										{
											txt = ee.Message;
											sqlLog = null;
											Umgebung.Melde(-1,"SQL-Protokoll nicht möglich: "+meldelname+" "+txt,eMeldTyp.Information,eProtokollTyp.nichts);
										}
									}
									else 
									{
										sqlLog = null;
										Umgebung.Melde(-1,"SQL-Protokoll nicht möglich: "+meldelname+" "+txt,eMeldTyp.Information,eProtokollTyp.nichts);
									}
								}
								if (sqlLog != null)
								{
									sek.SetzeProtokoll(sqlLog);
								}
							}
						} // keine Batch
						// Profile recognition is switched on for a batch run with a profile, or
						// when the menu option to use the profile for input and output is checked.
						if ((IstBatch && BatchProfil != null) || profilBeiEinUndAusgabeVerwendenToolStripMenuItem.Checked)
						{
							sek.SetzeProfilerkennung(true);
						}

						ek = sek;
						Oklabi_NET.Version version = ek.GibVersion();
						// Before a real load, an open navigator is closed. In single-dataset mode
						// the current dataset is cleared; in multi-dataset mode it is moved to
						// bestand2 so it can be added back to the list after the load.
						if (!vorschau && bestand1 != null)
						{
							if (Navigator.IstGeöffnet)
							{
								Navigator.SchließeNavigator(true);
							}
							if (!MultiBestand)
							{
								Bestand = null;
							}
							else
							{
								bestand2 = bestand1;
								bestand1 = null;
							}
						}
						// A version text containing "?" means the model version could not be
						// found; a null version counts the same. The early return still runs the
						// finally block.
						if ((version == null ? "?" : version.GibText(true)).IndexOf("?")>=0) 
						{	// Die Version konnte nicht ermittelt werden
							MessageBoxShow("Die Fachmodell-Version der Daten in der gewählten Eingabequelle konnte nicht interpretiert werden.\n"
								+"Die Daten werden nicht geladen, Abbruch der Aktion.",
								"Warnung",MessageBoxButtons.OK,MessageBoxIcon.Warning
								,DialogResult.No);
							return;
						}
						GewählteVersion = version;
						// An FBL version that is blank or contains "?" only gives an information
						// message and loading continues. Otherwise the matching FBL filter menu
						// entries are checked. The FblVersion is disposed in both cases.
						if (version.HatFachbedeutung()) 
						{
							FblVersion fblv = ek.GibFblVersion();
							if (fblv != null) 
							{
								String fblvt = fblv.GibText();
								if (fblvt.Trim().Length == 0 || fblvt.IndexOf("?") >= 0) 
								{
									MessageBoxShow("Die Version der Fachbedeutungsliste der Daten in der gewählten Eingabequelle konnte nicht bestimmt werden.",
										"Information",MessageBoxButtons.OK,MessageBoxIcon.Information
										, DialogResult.No);
								}
								else if (fblvt.Length > 0 && FBVersionAusDatei)
								{
									// eine FBL-Datei oder -URL wurde angegeben
									WähleFBListe(fblv);
								}
								fblv.Vernichte();
							}
						}
						version.Vernichte();
						Objektartfilter oafilter = null;
						this.abbruch = false;
						this.buttonStop.Enabled = true;
						// lade Inhalt
						#region Datenbank-Leser
						if (vorschau) 
						{
							if (oaliste == null)
							{
								oaliste = new Objektartliste(null);
							}
							oaliste.Fülle(ek);
							oaliste.ZeigeAn();
						}
						else
						{
							Umgebung.Melde(-1,"Lade Datenbestand aus Datenbank-Datei "+datei+postext,
								eMeldTyp.Information,eProtokollTyp.bgFormat);
							textBoxBestand.Text = "laden... "+(filepart != null ? filepart : "");
							// The converter loads a single dataset with a null filter; it is
							// wrapped in a list so the same list handling as for XML input can be
							// used.
							Datenbestand bestand = ek.Lade(null,oafilter);
							ArrayList benliste = new ArrayList();
							benliste.Add(bestand);
							if (MultiBestand)
							{
								if (benliste != null) 
								{
									if (bestandListe != null)
									{
										int ib = 0;
										foreach (Datenbestand b in benliste) // 1.2.9
										{
											Datenquelle dq = new Datenquelle(b,filepart,basename);
											// With bestandFirst, the new datasets are inserted at
											// positions 0, 1, … so they keep their order at the
											// top of the list; otherwise they are appended at the
											// end.
											if (bestandFirst)
											{
												bestandListe.Insert(ib,dq);
											}
											else
											{
												bestandListe.Add(dq);
											}
											if (++ib == 1) // erster Bestand wird als aktuell gesetzt
											{
												Bestand = b;
											}
										}
										// The dataset parked in bestand2 is added back only if the
										// list does not already contain it, which keeps duplicates
										// out, and bestand2 is then cleared.
										if (bestand2 != null)
										{
											if (!Datenquelle.Contains(bestandListe,bestand2))
											{
												bestandListe.Add(new Datenquelle(bestand2,""));
											}
											bestand2 = null;
										}
									}
									else 
									{
										if (bestand2 != null)
										{
											benliste.Add(bestand2);
											bestand2 = null;
										}
										this.BestandListe = benliste;
									}
								}
								else 
								{
									Bestand = bestand2;
								}
							}
							else
							{
								// In single-dataset mode the list is replaced. If the source
								// produced more than one dataset, multi-dataset mode is switched
								// on.
								this.BestandListe = benliste;
								if (bestandListe != null && bestandListe.Count > 1)
								{
									MultiBestand = true;
								}
							}
							PflegeBestandliste();
						}
						#endregion
					}
					#endregion
					#region nur eine File
					else if (wfs || archiv || lower.EndsWith(".xml")) 
					{ // Datei ist .XML-Datei
						XMLMultiEingabeKonverter xek = XMLMultiEingabeKonverter.Erzeuge(DateiEingabe.Erzeuge(datei+postext));
						if ((IstBatch && BatchProfil != null) || profilBeiEinUndAusgabeVerwendenToolStripMenuItem.Checked)
						{
							xek.SetzeProfilerkennung(true);
						}
						ek = xek;
						
						Oklabi_NET.Version version = xek.GibVersion(true);
						if (version.GibText(true).IndexOf("?")>=0) 
						{	// Die Version konnte nicht ermittelt werden
							MessageBoxShow("Die Fachmodell-Version der Daten in der gewählten Eingabequelle konnte nicht interpretiert werden.\n"
								+"Die Daten werden nicht geladen, Abbruch der Aktion.",
								"Warnung",MessageBoxButtons.OK,MessageBoxIcon.Warning
								,DialogResult.No);
							return;
						}
						GewählteVersion = version;
						if (version.HatFachbedeutung()) 
						{
							FblVersion fblv = ek.GibFblVersion();
							if (fblv != null) 
							{
								String fblvt = fblv.GibText();
								if (fblvt.Trim().Length == 0 || fblvt.IndexOf("?") >= 0) 
								{
									MessageBoxShow("Die Version der Fachbedeutungsliste der Daten in der gewählten Eingabequelle konnte nicht bestimmt werden.",
										"Information",MessageBoxButtons.OK,MessageBoxIcon.Information
										, DialogResult.No);
								}
								else if (fblvt.Length > 0 && FBVersionAusDatei)
								{
									// eine FBL-Datei oder -URL wurde angegeben
									WähleFBListe(fblv);
								}
								fblv.Vernichte();
							}
						}
						if (!vorschau && bestand1 != null)
						{
							if (Navigator.IstGeöffnet)
							{
								Navigator.SchließeNavigator(true);
							}
							if (!MultiBestand)
							{
								Bestand = null;
							}
							else
							{
								bestand2 = bestand1;
								bestand1 = null;
							}
						}
						#region Schema-Location
						// If the model's schema file exists locally, it is passed as a
						// namespace–location pair. For example, namespace N and "C:\Schemas
						// Neu\s.xsd" give "N C:\Schemas%20Neu\s.xsd", because the space inside the
						// location must be escaped.
						String fschema = version.GibFachdatenmodell().GibEigenschaft(eModelleigenschaft.Schema,version);
						if (File.Exists(fschema))
						{
							String sl = version.GibFachdatenmodell().GibEigenschaft(eModelleigenschaft.Namensraum,version)+" "+fschema.Replace(" ","%20");
							xek.SetzeSchemaLocation(sl);
						}
						#endregion
						version.Vernichte();
						Objektartfilter oafilter = null;
						this.abbruch = false;
						this.buttonStop.Enabled = true;
						// lade Inhalt
						if (vorschau) 
						{
							if (oaliste == null)
							{
								oaliste = new Objektartliste(null);
							}
							oaliste.Fülle(xek);
							oaliste.ZeigeAn();
						}
						else 
	                    {
							Umgebung.Melde(-1,"Lade Datenbestand aus Datei "+datei+postext,
								eMeldTyp.Information,eProtokollTyp.bgFormat);
							textBoxBestand.Text = "laden... "+(filepart != null ? filepart : "");
							// Unlike the other converters, LadeDaten returns a list, which may
							// hold several datasets from one source.
							ArrayList bestand = xek.LadeDaten(null,oafilter);
							String hinweis = " Bitte prüfen Sie das Protokoll und verwenden Sie den geladenen Datenbestand nicht weiter.";
							// Only the first of the three error kinds found is reported, in the
							// order schema, profile, load. The schema check also counts errors
							// held by the converter itself.
							if (xek.GibAnzahlSchemafehler() > 0 || schemaFehlerGemeldet) 
							{
								MessageBoxShow("Bei der Validierung des XML-Datenformats sind Fehler gemeldet worden."+hinweis,
									"Warnung",MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
							}
							else if (profilFehlerGemeldet) 
							{
								MessageBoxShow("Bei der Anwendung des Profils sind Fehler gemeldet worden."+hinweis,
									"Warnung",MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
							}
							else if (ladeFehlerGemeldet)
							{
								MessageBoxShow("Beim Laden der Daten sind Fehler gemeldet worden."+hinweis,
									"Warnung",MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
							}
							// In interactive mode the flags are cleared after they have been
							// reported. In batch mode they keep their values after the call.
							if (!IstBatch) 
							{
								if (schemaFehlerGemeldet || profilFehlerGemeldet || ladeFehlerGemeldet)
								{
									schemaFehlerGemeldet = false;
									profilFehlerGemeldet = false;
									ladeFehlerGemeldet = false;
								}
							}
							if (MultiBestand)
							{
								if (bestand != null) 
								{
									if (bestandListe != null)
									{
										int ib = 0;
										foreach (Datenbestand b in bestand) // 1.2.9
										{
											Datenquelle dq = new Datenquelle(b,filepart,basename);
											if (bestandFirst)
											{
												bestandListe.Insert(ib,dq);
											}
											else
											{
												bestandListe.Add(dq);
											}
											if (++ib == 1) // erster Bestand wird als aktuell gesetzt
											{
												Bestand = b;
											}
										}
										if (bestand2 != null)
										{
											if (!Datenquelle.Contains(bestandListe,bestand2))
											{
												bestandListe.Add(new Datenquelle(bestand2,""));
											}
											bestand2 = null;
										}
									}
									else 
									{
										if (bestand2 != null)
										{
											bestand.Add(bestand2);
											bestand2 = null;
										}
										this.BestandListe = bestand;
									}
								}
								else 
								{
									Bestand = bestand2;
								}
							}
							else
							{
								this.BestandListe = bestand;
								if (bestandListe != null && bestandListe.Count > 1)
								{
									MultiBestand = true;
								}
							}
							PflegeBestandliste();
						}
					} 
					else if (lower.EndsWith(".cte")) 
					{	// Text-Export (Cadenza)
						// This branch handles text exports; apart from the converter, its steps
						// follow the database branch.
						CTEEingabeKonverter cek = CTEEingabeKonverter.Erzeuge(DateiEingabe.Erzeuge(datei+postext));
						if ((IstBatch && BatchProfil != null) || profilBeiEinUndAusgabeVerwendenToolStripMenuItem.Checked)
						{
							cek.SetzeProfilerkennung(true);
						}
						ek = cek;
						// The version is read here, but the previous dataset is released before
						// the version check; an unreadable version then returns through the
						// finally block.
						Oklabi_NET.Version version = cek.GibVersion();
						if (!vorschau && bestand1 != null)
						{
							if (Navigator.IstGeöffnet)
							{
								Navigator.SchließeNavigator(true);
							}
							if (!MultiBestand)
							{
								Bestand = null;
							}
							else
							{
								bestand2 = bestand1;
								bestand1 = null;
							}
						}
						if (version.GibText(true).IndexOf("?")>=0) 
						{	// Die Version konnte nicht ermittelt werden
							MessageBoxShow("Die Fachmodell-Version der Daten in der gewählten Eingabequelle konnte nicht interpretiert werden.\n"
								+"Die Daten werden nicht geladen, Abbruch der Aktion.",
								"Warnung",MessageBoxButtons.OK,MessageBoxIcon.Warning
								,DialogResult.No);
							return;
						}
						GewählteVersion = version;
						if (version.HatFachbedeutung()) 
						{
							FblVersion fblv = ek.GibFblVersion();
							if (fblv != null) 
							{
								String fblvt = fblv.GibText();
								if (fblvt.Trim().Length == 0 || fblvt.IndexOf("?") >= 0) 
								{
									MessageBoxShow("Die Version der Fachbedeutungsliste der Daten in der gewählten Eingabequelle konnte nicht bestimmt werden.",
										"Information",MessageBoxButtons.OK,MessageBoxIcon.Information
										, DialogResult.No);
								}
								else if (fblvt.Length > 0 && FBVersionAusDatei)
								{
									// eine FBL-Datei oder -URL wurde angegeben
									WähleFBListe(fblv);
								}
								fblv.Vernichte();
							}
						}
						version.Vernichte();
						Objektartfilter oafilter = null;
						this.abbruch = false;
						this.buttonStop.Enabled = true;
						// lade Inhalt
						#region Cadenza-Leser
						if (vorschau) 
						{
							if (oaliste == null)
							{
								oaliste = new Objektartliste(null);
							}
							oaliste.Fülle(ek);
							oaliste.ZeigeAn();
						}
						else
						{
							Umgebung.Melde(-1,"Lade Datenbestand aus Datei "+datei+postext,
								eMeldTyp.Information,eProtokollTyp.bgFormat);
							textBoxBestand.Text = "laden... "+(filepart != null ? filepart : "");
							Datenbestand bestand = ek.Lade(null,oafilter);
							ArrayList benliste = new ArrayList();
							benliste.Add(bestand);
							if (MultiBestand)
							{
								if (benliste != null) 
								{
									if (bestandListe != null)
									{
										int ib = 0;
										foreach (Datenbestand b in benliste) // 1.2.9
										{
											Datenquelle dq = new Datenquelle(b,filepart,basename);
											if (bestandFirst)
											{
												bestandListe.Insert(ib,dq);
											}
											else
											{
												bestandListe.Add(dq);
											}
											if (++ib == 1) // erster Bestand wird als aktuell gesetzt
											{
												Bestand = b;
											}
										}
										if (bestand2 != null)
										{
											if (!Datenquelle.Contains(bestandListe,bestand2))
											{
												bestandListe.Add(new Datenquelle(bestand2,""));
											}
											bestand2 = null;
										}
									}
									else 
									{
										if (bestand2 != null)
										{
											benliste.Add(bestand2);
											bestand2 = null;
										}
										this.BestandListe = benliste;
									}
								}
								else 
								{
									Bestand = bestand2;
								}
							}
							else
							{
								this.BestandListe = benliste;
								if (bestandListe != null && bestandListe.Count > 1)
								{
									MultiBestand = true;
								}
							}
							PflegeBestandliste();
						}
						#endregion
					}
					else
					{
						// This branch is not a return, so the abbruch check below still runs; in
						// interactive mode abbruch is still true at that point.
						Fehlermeldung.Warnung("Das Format der Eingabedaten kann nicht ermittelt werden.");
					}
					#endregion
					// abbruch is reset to false just before loading, so it is true here when no
					// loader branch ran or when it was set again during loading. Outside preview
					// mode, the current dataset is then cleared, and any exception from doing so
					// is ignored.
					if (abbruch)
					{
						try
						{
							if (!vorschau && bestand1 != null)
							{
								Bestand = null; // 1.3 Zurücksetzung
							}
						}
						catch (Exception) { }
					}
				}
				#region Fehlerbehandlung
				catch (Ausnahme ausnahme)	
				{
					MessageBoxShow("Es ist ein Fehler aufgetreten. Die Meldung lautet:\n"
						+ ausnahme.GibMeldungstext(),"Warnung",MessageBoxButtons.OK,MessageBoxIcon.Warning
						,DialogResult.No);
					return;
				}
				#endregion
				#region Aufräumen
				finally 
				{
					// Clean-up runs on every exit. It disposes the SQL log and the converter,
					// resets the wait cursor, the stop button and the status box, and unregisters
					// the stop signal.
					if (sqlLog != null)
					{
						sqlLog.Schliesse();
						sqlLog.Vernichte(); sqlLog = null;
					}
					if (ek != null)
					{
						ek.Vernichte(); ek = null;
					}
					ZeigeWarteCursor(this,false);
					this.buttonStop.Enabled = false;
					this.cancel = null;
					this.textBoxStatus.BackColor = SystemColors.Control;
					this.textBoxStatus.Text = "";
					Umgebung.Registriere((Abbruchsignal)null);
					// The progress display is unregistered only in interactive mode, because a
					// batch run keeps the progress watcher it registered.
					if (!IstBatch && fortschritt != null)
					{
						fortschritt.Melde(0,eFortTyp.Stop);
						fortschritt = null;
						Umgebung.Registriere((Fortschrittswaechter)null);
					}
					if (protokolant != null)
					{
						protokolant.Vernichte();
					}
					// Restores bestand2 to its value from before the call; the load branches used
					// it as temporary storage.
					this.bestand2 = oldbestand;
					// An empty message ends the load in the log.
					Umgebung.Melde(-1,"",eMeldTyp.Information,eProtokollTyp.bgFormat);
				}
				#endregion
			}
		}

        /// <summary>
        /// The WFS dialog is created once and kept. Its flags are reset before each showing. When
        /// the dialog was not cancelled and its file exists, the file is loaded with wfs set, which
        /// sends it to the XML branch.
        /// </summary>
        private void wFSToolStripMenuItem_Click(object sender, EventArgs e) // 1.5
        {
			// lese aus einem WFS
			if (wfsEnabled)
            {
				if (this.wfs == null)
				{
					this.wfs = new WFSAnbindung(this);
				}
				wfs.Abgebrochen = false;
				wfs.Geschlossen = false;
				wfs.ShowDialog();
				if (wfs.Abgebrochen)
				{
					return;
				}
				// Datei laden
				String path = wfs.Datei.GibPfadname();
				if (File.Exists(path))
				{
					LadeDatei(sender,e,false,path,true,false,false);
				}
			}
			else
            {
				Fehlermeldung.Information("Das Lesen von Daten aus einem WFS wird noch nicht angeboten.");
            }
        }

        /// <summary>
        /// Each display option handler flips its menu check mark. If the navigator is open, it is
        /// then rebuilt so that the option takes effect at once.
        /// </summary>
        private void Herkunft_Click(object sender, EventArgs e)
		{
			this.herkunftAnzeigenToolStripMenuItem.Checked = !this.herkunftAnzeigenToolStripMenuItem.Checked;
			if (Navigator.IstGeöffnet)
			{
				Navigator.ErzeugeNeu();
			}
		}
		private void Implizit_Click(object sender, EventArgs e)
		{
			this.impliziteAttributeToolStripMenuItem.Checked = !this.impliziteAttributeToolStripMenuItem.Checked;
			if (Navigator.IstGeöffnet)
			{
				Navigator.ErzeugeNeu();
			}
		}

		/// <summary>
		/// Flips the item for showing inverse relations.
		/// </summary>
		private void Umkehr_Click(object sender, EventArgs e)
		{
			this.inverseRelationenAnzeigenToolStripMenuItem.Checked = !this.inverseRelationenAnzeigenToolStripMenuItem.Checked;
			if (Navigator.IstGeöffnet)
			{
				Navigator.ErzeugeNeu();
			}
		}
		/// <summary>
		/// Flips the item for following relations recursively.
		/// </summary>
		private void Inverse_Click(object sender, EventArgs e)
		{
			this.relationenRekursivVerfolgenToolStripMenuItem.Checked = !this.relationenRekursivVerfolgenToolStripMenuItem.Checked;
			if (Navigator.IstGeöffnet)
			{
				Navigator.ErzeugeNeu();
			}
		}
		private void leereRelationenImBaumZeigenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.leereRelationenImBaumZeigenToolStripMenuItem.Checked = !this.leereRelationenImBaumZeigenToolStripMenuItem.Checked;
			if (Navigator.IstGeöffnet)
			{
				Navigator.ErzeugeNeu();
			}
		}
		private void leereRelationenInListeZeigenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.leereRelationenInListeZeigenToolStripMenuItem.Checked = !this.leereRelationenInListeZeigenToolStripMenuItem.Checked;
			if (Navigator.IstGeöffnet)
			{
				Navigator.ErzeugeNeu();
			}
		}

		private void fehlerMarkierenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.fehlerMarkierenToolStripMenuItem.Checked = !this.fehlerMarkierenToolStripMenuItem.Checked;
			if (Navigator.IstGeöffnet)
			{
				Navigator.ErzeugeNeu();
			}
		}
		#endregion
		#region Dienste
		/// <summary>
		/// Zeigt die Programminformation an
		/// </summary>
		public void ZeigeInfo_Click(object sender, EventArgs e) 
		{
			// Opens the program information as a modal dialog.
			NavigatorInfo info = new NavigatorInfo(this);
			info.ShowDialog();
		}

        /// <summary>
        /// Zeigt das Protokoll an
        /// </summary>
        public void Protokoll_Click(object sender, EventArgs e)
		{
			// With a message log, the log is first emptied to its file and then that file is
			// shown. Without one, the Alert setting gives the path, and test.log in the program
			// directory is used if reading the setting throws.
			String meldef;
			if (log != null)
			{
				log.Leere();
				meldef = log.GibBeschreibung();
			}
			else 
			{ // Vor der Systemmeldung, Datei ins Bin-Verzeichnis: std:System.IO.Path.GetTempPath() u. \AppDaten\Local\Temp
				String bin = Application.StartupPath + "\\test.log";
				String usertemppath = System.Environment.GetEnvironmentVariable("TEMP") + "\\test.log";
				String f;
				try 
				{
					f = Umgebung.GibEinstellung<String>(eEinstellung.Alert);
				}
				catch (Exception ee) 
				{
					String msg = ee.Message;
					f = bin;
				}
				meldef = f;

				// The profile editor adds "pe_" before the file name. For example,
				// "C:\logs\meld.log" has the name at index 8, so the result is "C:\logs" + "_" +
				// "pe_meld.log"; a bare "meld.log" becomes "pe_meld.log".
				if (IstProfilEditor) // OKSTRA-Profilerstellungswerkzeug
				{
					FileInfo fi = new FileInfo(meldef);
					String name = fi.Name;
					int last = meldef.LastIndexOf(name);
					if (last >= 0)
					{
						meldef = (last>0 ? meldef.Substring(0,last-1) + "_" : "") + "pe_" + meldef.Substring(last);
					}
				}
			}
			ZeigeDateiAn(meldef,"Datei");
		}

        private void Web_Click(object sender, EventArgs e)
		{
			// Opens the project website through ZeigeDateiAn with the type "URL".
			ZeigeDateiAn("www.okstra.de", "URL");
		}

		private void hilfeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Öffne_Hilfe(sender,e,"OKSTRAWerkzeug.htm");
		}

		/// <summary>
		/// PDF-Anleitungsdokument öffnen.
		/// </summary>
		public void Öffne_Hilfe(object sender, EventArgs e, String name)
		{
			// The Doku setting gives the help folder. When it is empty, the program directory is
			// used, or its dok folder if the file is not there. A leading "~\" is replaced by the
			// program directory. The folder always ends with a backslash before the name is added.
			String pdf = Umgebung.GibEinstellung<String>(eEinstellung.Doku).Replace("/","\\");
			String path = "";
			if (pdf.Trim().Length == 0)
			{
				path = Application.StartupPath;
				if (!path.EndsWith("\\")) { path += "\\"; }
				if (!File.Exists(path+name))
				{
					path += "\\dok\\";
				}
			}
			else if (pdf.StartsWith("~\\"))
			{
				path = pdf.Trim().Replace("~\\", Application.StartupPath.TrimEnd('\\') + "\\");
				if (!path.EndsWith("\\")) { path += "\\"; }
			}
			else 
			{
				path = pdf;
				if (!path.EndsWith("\\")) { path += "\\"; }
			}
			String finale = path+name;
			ZeigeDateiAn(finale, "URL");
		}
		#endregion
		/// <summary>
		/// Wählt im Filtermenü die jeweils zutreffenden FBL-Filter an.
		/// </summary>
		/// <param name="fbv">gegebene Version</param>
		private void WähleFBListe(FblVersion fbv)
		{
			// Entries are matched by equal version text. An entry is checked only when its major
			// version is above 1 or its federal state matches that of the given version. A submenu
			// is underlined when at least one of its entries is checked. Both loops cast every
			// entry to ToolStripMenuItem, so the menus must hold only such items.
			String fbvtext = fbv.GibText();
			String bnd = fbv.GibBundesland();
			foreach (ToolStripMenuItem mi in fachbedeutungenToolStripMenuItem.DropDownItems)
			{
				bool unterstrich = false;
				foreach (ToolStripMenuItem smi in mi.DropDownItems)
				{
					FblVersion v = null;
					bool muss = false;
					// A menu tag holds either an FblVersion or a Fachbedeutungsliste. Only a
					// version obtained from a list is created here, so only that one is disposed
					// after the comparison, marked by muss.
					if (NavigatorObjekt.PrüfeTyp(smi.Tag,typeof(FblVersion)))
					{
						v = (FblVersion)smi.Tag;
					} 
					else if (NavigatorObjekt.PrüfeTyp(smi.Tag,typeof(Fachbedeutungsliste)))
					{
						v = ((Fachbedeutungsliste)smi.Tag).GibFblVersion();
						muss = true;
					}
					if (v != null && v.GibText().Equals(fbvtext))
					{
						if (v.GibHauptversion() > 1 || v.GibBundesland() == bnd)
						{
							smi.Checked = true;
							unterstrich = true;
						}
						else
							smi.Checked = false;
					} 
					else
						smi.Checked = false;
					smi.Font = new System.Drawing.Font(mi.Font,System.Drawing.FontStyle.Regular);
					if (muss && v != null)
					{
						v.Vernichte();
					}
				}
				mi.Font = new System.Drawing.Font(mi.Font,unterstrich ? System.Drawing.FontStyle.Underline : System.Drawing.FontStyle.Regular);
			}
		}
	}
}
