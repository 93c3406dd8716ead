/*
 * Rescales numeric station attributes of every matching object in a dataset by one positive factor
 * and reports the count in a message box. FuehreAus first derives the factor from the first
 * subgroup string or, if that names no known direction, from the first entry of Parameter. It then
 * reads the model name of the dataset's version and picks what to rewrite: Station on
 * Strassenpunkt (and on Strassenelementpunkt from main version 2) for OKSTRA, or several station,
 * offset and length attributes for IDMVU. Only single-valued Double attributes are changed, every
 * error ends in a message box, and the returned list is always empty.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

using Oklabi_NET;
using OKSTRAWerkzeug;

namespace OKSTRAPlugin
{
	/// <summary>
	/// Stationswerte korrigieren, m <-> km bzw. rein ziffernmäßiger Faktor
	/// </summary>
	public class Stationkorrektur : IPlugin
	{
		/// <summary>
		/// konkrete Funktionalität des Plugins (aktuell in Stationierungswerte von m <-> km umrechnen )
		/// </summary>
		/// <param name="bestand">der auszuwertende Datenbestand</param>
		/// <param name="parms">Untergruppe</param>
		/// <param name="progress">Fortschrittsbalken</param>
		/// <param name="cancel">Abbruchsignal</param>
		/// <returns>ggf. Gefundenes (aktuell immer leer)</returns>
		public ArrayList FuehreAus(Datenbestand bestand, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
		{
			// Ergebnis beschaffen
			ArrayList resultat = new ArrayList();

			// nur bei vorhandenem Datenbestand etwas tun
			if( null != bestand )
			{
				// liegt zwingend an Parameter
				string richtung = (null != parms && 0 < parms.Length) ? parms[0] : "";
				// A missing or empty subgroup sets both flags, and the zuKm branch below is tested
				// first, so the default is division by 1000; otherwise only the exact lower-cased
				// texts "m -> km" and "km -> m" select a direction.
				bool zuKm = (null == richtung || 0 == richtung.Length || richtung.ToLower().Equals( "m -> km" ));
				bool zuM = (null == richtung || 0 == richtung.Length || richtung.ToLower().Equals( "km -> m" ));
				// The factor text is read from the Parameter property, not from parms; with no
				// parameter it stays empty.
				string faktor = (null != parameter && 0 < parameter.Length) ? (string)parameter[0] : "";

				// Umrechnungsfaktor m/km-Korrektur
				double mInKm = 1.0;

				// With "m -> km" the factor is 0.001, so a station of 2500 becomes 2.5; with "km
				// -> m" it is 1000, so 2.5 becomes 2500.
				if( zuKm )
				{
					mInKm = 1.0 / 1000.0;
				}
				else if( zuM )
				{
					mInKm = 1.0 * 1000.0;
				}
				else
				{
					// falsche Umrechnungsrichtung --> ggf. Faktor holen ...
					try
					{
						// leere Strings: kein Ergebnis, kein Fehler
						if( 0 < faktor.Length )
						{
							// Commas become dots before parsing with the invariant culture, so
							// "1,5" and "1.5" both give 1.5; an empty factor text leaves 1.0,
							// which rewrites every value unchanged.
							mInKm = double.Parse( faktor.Replace( ",", "." ), CultureInfo.InvariantCulture );
						}
					}
					catch( Exception exFaktorFormat )
					{
						OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow( "Fehler bei Faktorumwandlung " + faktor +
							" Meldung lautet:\n" + exFaktorFormat.Message, "Fehler",
							MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No );
						// A parse failure ends the run before any object is touched.
						return resultat;
					}
				}
				
				// nur positive Faktoren sind sinnvoll
				if( 0.0 >= mInKm )
				{
					// Both fixed directions give positive values, so only the free factor path
					// gets here; zero or a negative number such as "-2" ends the run with a
					// warning before any object is changed.
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow( "Faktor " + faktor + " kann nicht verarbeitet werden",
						"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No );
					return resultat;
				}

				try
				{
					// The model name of the dataset's version decides which object kinds and
					// attributes are rewritten; any other name leaves the dataset unchanged and
					// shows no message.
					Oklabi_NET.Version vBest = bestand.GibVersion();
					Fachmodell fmBest = vBest.GibFachdatenmodell();

					if( fmBest.GibName() == "OKSTRA" )
					{
						// Station in Strassenpunkt samt Strassenelementpunkt korrigieren
						try
						{
							// wir wenden uns gleich zwei Objektarten zu
							Objektartfilter objFilterOA = new Objektartfilter();

							Objektart oaSP = Objektart.Gib( "Strassenpunkt", vBest );
							objFilterOA.FuegeHinzu( oaSP );

							try
							{
								// Strassenelementpunkt is added only for a main version greater
								// than 1 and only when it is configured; an Ausnahme from this
								// lookup is swallowed, so Strassenpunkt alone is still processed.
								if( 1 < vBest.GibHauptversion() )
								{
									Objektart oaSEP = Objektart.Gib( "Strassenelementpunkt", vBest );
									if( oaSEP.IstKonfiguriert() )
									{
										objFilterOA.FuegeHinzu( oaSEP );
									}
								}
							}
							catch( Ausnahme )
							{
								// i.d.R. OKSTRA1
							}

							Enumerator myEnumFO = bestand.GibEnumerator( objFilterOA );

							// One AnyType holds each new value in turn and is passed to every
							// Setze call; it is released with Vernichte once the loop and the
							// report are done.
							AnyType atWert = AnyType.Erzeuge( mInKm );
							int nCounterStat = 0;
							int nCounter = 0;
							// nCounter counts every enumerated object, nCounterStat only those
							// whose Station was rewritten; the report shows both.
							while( myEnumFO.MoveNext() )
							{
								nCounter++;
								Fachobjekt foSP = (Fachobjekt)myEnumFO.Current;

								// Unset, multi-valued or non-Double stations are skipped and keep
								// their value.
								AnyType atStation = foSP.Gib( "Station" );
								// wir brauchen rein fachlich die alte Station
								if( !atStation.IstUnbelegt() && !atStation.IstMehrwertig() &&
									(atStation.GibTyp() == eTyp.DOUBLE) )
								{
									nCounterStat++;

									// Wert holen
									double l64Station = atStation.Gib<double>();

									// The stored value is simply multiplied, with no check of its
									// current unit, so running the plugin twice applies the factor
									// twice.
									atWert.Setze( mInKm * l64Station );

									foSP.Setze( "Station", atWert );
								}	// end if Zifferbelegung
							}	// end while aktuelles Objekt iterieren
							// Ergebnismeldung
							OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow( "Korrektur der Station an Strassenpunkten mit Faktor " +
								mInKm.ToString() + " für " + nCounterStat.ToString() + " (von " +
								nCounter.ToString() + ") ausgeführt", 
								"Information",
								MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No );

							// nicht mehr benötigte Objekte auf jeden Fall vernichten
							atWert.Vernichte();
						}
						catch( Exception exSPHolen )
						{
							OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow( "Fehler bei Korrektur der Station an Strassenpunkten mit Faktor " + 
								mInKm.ToString() + " Meldung lautet:\n" + exSPHolen.Message,
								"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No );
						}
					}
					else if( fmBest.GibName() == "IDMVU" )
					{
						// IDM-Anwendungsmodell:
						/* Attribut Station zu ändern bei:
							GleisStrecke: StationVon, StationBis, Länge
							GleisStreckenAbschnitt: StationAnfang, StationEnde, Länge
							Netzbezug: StationVon, StationBis
							Fehlstationierungspunkt: OffsetFehlstationierungspunkt, OffsetVeränderterBereich, ankommendeStation, SuffixAnkommendeStation, abgehendeStation
							*/
						try
						{
							// wir wenden uns gleich einer Menge von Objektarten zu
							Objektartfilter objFilterOA = new Objektartfilter();

							// All four kinds are enumerated in one pass; the attribute list for
							// each object is chosen below from its kind name.
							objFilterOA.FuegeHinzu( Oklabi_NET.Objektart.Gib( "GleisStrecke", vBest ) );
							objFilterOA.FuegeHinzu( Oklabi_NET.Objektart.Gib( "GleisStreckenAbschnitt", vBest ) );
							objFilterOA.FuegeHinzu( Oklabi_NET.Objektart.Gib( "Netzbezug", vBest ) );
							objFilterOA.FuegeHinzu( Oklabi_NET.Objektart.Gib( "Fehlstationierungspunkt", vBest ) );

							Enumerator myEnumFO = bestand.GibEnumerator( objFilterOA );

							AnyType atWert = AnyType.Erzeuge( mInKm );
							int nCounterStat = 0;
							int nCounter = 0;
							while( myEnumFO.MoveNext() )
							{
								nCounter++;
								Fachobjekt foEnum = (Fachobjekt)myEnumFO.Current;
								// Example: a GleisStrecke with StationVon 1200, StationBis 3400
								// and Länge 2200 under factor 0.001 becomes 1.2, 3.4 and 2.2,
								// adding three to nCounterStat, so one object can add up to five.
								string sObjArt = foEnum.GibObjektartname();
								string[] myAttrs = null;

								if( sObjArt == "GleisStrecke" )
								{
									myAttrs = new string[] { "StationVon", "StationBis", "Länge" };
								}
								else if( sObjArt == "GleisStreckenAbschnitt" )
								{
									myAttrs = new string[] { "StationAnfang", "StationEnde", "Länge" };
								}
								else if( sObjArt == "Netzbezug" )
								{
									myAttrs = new string[] { "StationVon", "StationBis" };
								}
								else if( sObjArt == "Fehlstationierungspunkt" )
								{
									myAttrs = new string[] { "OffsetFehlstationierungspunkt", "OffsetVeränderterBereich", "ankommendeStation",
										"SuffixAnkommendeStation", "abgehendeStation" };
								}

								// Achtung: bei schon umgerechneten Werten wird erneut umgerechnet!
								if( null != myAttrs )
								{
									// die zu untersuchenden Zifferwerte beschaffen
									foreach( string sZahlenwertAttribut in myAttrs )
									{
										// Each attribute is checked on its own, so an unset
										// StationBis does not stop StationVon of the same object
										// from being rewritten.
										AnyType atStation = foEnum.Gib( sZahlenwertAttribut );

										// wir brauchen rein fachlich die alte Station
										if( !atStation.IstUnbelegt() && !atStation.IstMehrwertig() &&
											(atStation.GibTyp() == eTyp.DOUBLE) )
										{
											nCounterStat++;

											// Wert holen
											double l64Station = atStation.Gib<double>();

											atWert.Setze( mInKm * l64Station );

											foEnum.Setze( sZahlenwertAttribut, atWert );
										}	// end if Zifferbelegung
									}	// end foreach
								}	// end if Nachziehbedarf
							}	// end while aktuelles Objekt iterieren

							// Ergebnismeldung
							OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow( "Korrektur der Stationierung mit Faktor " +
								mInKm.ToString() + " für " + nCounterStat.ToString() + " Fälle (bei " +
								nCounter.ToString() + " Fachobjekten) ausgeführt", 
								"Information",
								MessageBoxButtons.OK, MessageBoxIcon.Information, DialogResult.No );

							// nicht mehr benötigte Objekte auf jeden Fall vernichten
							atWert.Vernichte();
						}
						catch( Exception exIDM )
						{
							// A failure inside this pass stops it at the current object; values
							// already set on earlier objects stay changed.
							string sMsgIDM = NavigatorObjekt.PrüfeTyp( exIDM, typeof( Oklabi_NET.Ausnahme ) ) ?
								((Oklabi_NET.Ausnahme)exIDM).GibMeldungstext() : exIDM.Message;

							OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow( "Fehler bei Korrektur der Stationswerte mit Faktor " +
								mInKm.ToString() + " Meldung lautet:\n" + sMsgIDM,
								"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No );
						}
					}	// end if IDM
				}
				catch( Exception exVersionBest )
				{
					// prüfe, ob die Exception eine Oklabi-Ausnahme ist, dann steht der Meldungstext in GibMeldungstext()
					string sMsg = NavigatorObjekt.PrüfeTyp( exVersionBest, typeof( Oklabi_NET.Ausnahme ) ) ?
						((Oklabi_NET.Ausnahme)exVersionBest).GibMeldungstext() : exVersionBest.Message;

					// Failures of the version or model lookup end here, before any object is
					// changed.
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow( "Fehler bei Bestimmung der Bestandsversion, Meldung lautet:\n" +
						sMsg, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No );
				}
			}	// end if Input-Bestand not null

			return resultat;
		}

		#region IPlugin Member
		
		/// <summary>
		/// die Kategorie, unter der das Plugin zu finden ist (mögliche werden zentral vorgegeben, also fester String)
		/// </summary>
		public string Kategorie { get { return "Plugins"; } }

		/// <summary>
		/// die Beschreibung des Plugins (Button-Aufschrift)
		/// </summary>
		public string Beschreibung { get { return "Stationierung korrigieren"; } }
		
		/// <summary>
		/// die Gruppenzugehörigkeit (freier Text)
		/// </summary>
		public string Gruppe { get { return "Korrekturen"; } }
		
		/// <summary>
		/// die Untergruppen (frei)
		/// </summary>
		public string[] Untergruppen { get { return new string[]{"m -> km", "km -> m", "Faktor"}; } }

		/// <summary>
		/// gibt an, ob Multiple Datenbestände für das Plugin zugelassen sind
		/// </summary>
		public bool Multibestand { get { return false; } }

		private bool anzeige = false;
		/// <summary>
		/// gibt die Anzeige-Eigenschaft des Plugins an
		/// </summary>
		public bool Anzeige { get { return anzeige; } set { anzeige = value; } }

		private bool sichtbarkeit = true;
		/// <summary>
		/// gibt die Sichtbarkeit des Plugins an
		/// </summary>
		public bool Sichtbarkeit { get { return sichtbarkeit; } set { sichtbarkeit = value; } }

		/// <summary>
		/// Parameter für das Plugin: alphanumerisch, Faktor im Fall der Untergruppe "Faktor", sonst leer
		/// </summary>
		private object[] parameter;
		/// <summary>
		/// Set by the host before FuehreAus runs; for the "Faktor" subgroup its first entry must be
		/// a string holding the factor, for example "0,001".
		/// </summary>
		public object[] Parameter { get { return parameter; } set { parameter = value; } }

		private object[] ergebnis;
		/// <summary>
		/// Ergebnis is held for the host only; FuehreAus neither reads nor writes it.
		/// </summary>
		public object[] Ergebnis { get { return ergebnis; } set { ergebnis = value; } }

		/// <summary>
		/// Konstruktor initialisiert die Anzeige-Eigenschaft
		/// </summary>
		public Stationkorrektur()
		{
			// Sets the same values as the field initializers, so a new plugin starts visible and
			// with Anzeige off.
			this.Sichtbarkeit = true;
			this.Anzeige  = false;
		}

		#endregion
	}
}
