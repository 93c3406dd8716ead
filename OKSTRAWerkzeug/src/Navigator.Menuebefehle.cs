/*
 * Implements the Navigator dialog's actions for building a sample area object, exporting marked
 * objects with the objects they depend on, and checking a profile. ErzeugeFläche puts together a
 * FLAECHE from nested Flaechenelement, Linie and Punkt objects through helper constructors. Each
 * helper adds its objects to the given Datenbestand, and on failure it warns and returns null. The
 * export walks each marked object with Traversiere, moves the objects it reaches into a temporary
 * Datenbestand, writes that through the tool, and then moves every object back into the source.
 * The profile check fills prüfKnoten, and the previous, next and start handlers step through it
 * using the shared nodeIndex; the view handlers copy menu check states into the tool's display
 * options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using Oklabi_NET;
using Oklabi_NET_Forms;
using OklabiPruefNET;
using SHDocVw;


namespace OKSTRAWerkzeug
{
    public partial class Navigator : ExplorerDialog
    {
        #region *** Methoden ***

        /// <summary>
        /// Builds one area object of the given type from fixed sample coordinates and returns it.
        /// It returns null when the type is unknown in the data's version or when any step throws.
        /// Objects created before a failure stay in bestand, because nothing here removes them.
        /// </summary>
        public Fachobjekt ErzeugeFläche(String name, Datenbestand bestand)
		{
            Oklabi_NET.Version vers = bestand.GibVersion();
            // OKSTRA versions below 1.15 store Kennung as a number and later ones as text, which
            // decides the two Kennung branches below.
            bool bOK = (vers.GibFachdatenmodell().GibName() == "OKSTRA" && vers.IstKleiner(Oklabi_NET.Version.Erzeuge(1, 15)));
            // From OKSTRA major version 2 on, the element list is added to Flaechengeometrie
            // instead of being set on dargestellt_von_Flaeche.
            bool bOKKreis = (vers.GibFachdatenmodell().GibName() == "OKSTRA" && vers.GibHauptversion() >= 2);
            // An unknown type name skips all creation and falls through to return null.
            Objektart oa = Objektart.Gib(name, vers);
			if (oa != null)
			{
				// neues Fachobjekt vom Typ FLAECHE
				try
				{
					// erzeuge Fachobjekt FLAECHE
					Fachobjekt fläche = bestand.FuegeHinzu(oa);
					// erzeuge geometrische Beschreibung
					// Flächenelement(e)
					Fachobjekt flaechenelement = bestand.FuegeHinzu(Objektart.Gib("Flaechenelement", vers));
					// fe collects the area's surface elements; the second element is appended
					// below before fe is attached to the area.
					AnyType fe = AnyType.Erzeuge(flaechenelement, false);
					// Linie am Flaechenelement
					Fachobjekt linieFlaechenelement = bestand.FuegeHinzu(Objektart.Gib("Linie_Flaechenelement", vers));
					flaechenelement.Setze("beschrieben_durch_Linien", AnyType.Erzeuge(linieFlaechenelement));
					// Linienfunktion
					Fachobjekt linienfunktion = bestand.FuegeHinzu(Objektart.Gib("Linienfunktion", vers));
                    if (bOK)
                        linienfunktion.Setze("Kennung", AnyType.Erzeuge(0));
                    else
                        linienfunktion.Setze("Kennung", AnyType.Erzeuge("0"));
					linienfunktion.Setze("Langtext", AnyType.Erzeuge("einschließende Linie"));
					linieFlaechenelement.Setze("bei_Linienfunktion", AnyType.Erzeuge(linienfunktion));
					// Linie
					Fachobjekt linie = bestand.FuegeHinzu(Objektart.Gib("Linie", vers));
					linie.Setze("beschreibt_Linien_auf_Flelem", AnyType.Erzeuge(linieFlaechenelement));
					// gerades Linienelement 1
					Fachobjekt linienelement = ErzeugeGeradesLinienelement(bestand, 77864.2628453198, 5136.14083051161, 77919.1366366237, 5162.9248477335);
					AnyType liniengeometrie = AnyType.Erzeuge(linienelement, true);
					// gerades Linienelement 2
					linienelement = ErzeugeGeradesLinienelement(bestand, 77919.1366366237, 5162.9248477335, 77980.391099589, 5136.14083051161);
					liniengeometrie.FuegeHinzu(linienelement);
					// gerades Linienelement 3
					linienelement = ErzeugeGeradesLinienelement(bestand, 77980.391099589, 5136.14083051161, 77989.324047423, 5094.05166059151);
					liniengeometrie.FuegeHinzu(linienelement);
					// gerades Linienelement 4
					linienelement = ErzeugeGeradesLinienelement(bestand, 77989.324047423, 5094.05166059151, 77945.9354651096, 5055.78878279304);
					liniengeometrie.FuegeHinzu(linienelement);
					// gerades Linienelement 5
					linienelement = ErzeugeGeradesLinienelement(bestand, 77945.9354651096, 5055.78878279304, 77901.2707484639, 5071.09393154417);
					liniengeometrie.FuegeHinzu(linienelement);
					// Kreisbogen 1
					linienelement = ErzeugeKreisbogen(bestand, 77901.2707484639, 5071.09393154417, 77851.501494489, 5109.35681328973, 77873.246651196, 5086.14180404457);
					liniengeometrie.FuegeHinzu(linienelement);
					// Kreisbogen 2
					linienelement = ErzeugeKreisbogen(bestand, 77851.501494489, 5109.35681328973, 77864.2628453198, 5136.14083051162, 77850.2614593965, 5126.37973953213);
					liniengeometrie.FuegeHinzu(linienelement);
					// Liniengeometrie an die Linie
					linie.Setze("besteht_aus_Linienelementen", liniengeometrie);
					// 2. Flaechenelement für Ausschnitt
					Fachobjekt flaechenelement2 = bestand.FuegeHinzu(Objektart.Gib("Flaechenelement", vers));
					fe.FuegeHinzu(flaechenelement2);
                    // Either way fe, which already holds both surface elements, is attached only
                    // once.
                    if (bOKKreis)
                        fläche.FuegeHinzu("Flaechengeometrie", fe);
                    else
					    fläche.Setze("dargestellt_von_Flaeche", fe);
					// Linie am Flaechenelement
					Fachobjekt linieFlaechenelement2 = bestand.FuegeHinzu(Objektart.Gib("Linie_Flaechenelement", vers));
					flaechenelement2.FuegeHinzu("beschrieben_durch_Linien", AnyType.Erzeuge(linieFlaechenelement2));
					// Linienfunktion
					Fachobjekt linienfunktion2 = bestand.FuegeHinzu(Objektart.Gib("Linienfunktion", vers));
                    if (bOK)
                        linienfunktion2.Setze("Kennung", AnyType.Erzeuge(1));
                    else
                        linienfunktion2.Setze("Kennung", AnyType.Erzeuge("1"));
                    linienfunktion2.Setze("Langtext", AnyType.Erzeuge("ausschließende Linie"));
					linieFlaechenelement2.Setze("bei_Linienfunktion", AnyType.Erzeuge(linienfunktion2));
					// Linie
					Fachobjekt linie2 = bestand.FuegeHinzu(Objektart.Gib("Linie", vers));
					linie2.Setze("beschreibt_Linien_auf_Flelem", AnyType.Erzeuge(linieFlaechenelement2));
					// Kreisbogen A
					linienelement = ErzeugeKreisbogen(bestand, 77932.688863595, 5118.81678343132, 77907.527460801, 5118.81678343132, 77920.108162198, 5131.39748482836);
					liniengeometrie = AnyType.Erzeuge(linienelement, true);
					// Kreisbogen B
					linienelement = ErzeugeKreisbogen(bestand, 77907.527460801, 5118.81678343132, 77932.688863595, 5118.81678343132, 77920.108162198, 5106.23608203428);
					liniengeometrie.FuegeHinzu(linienelement);
					// Liniengeometrie an die Linie
					linie2.Setze("besteht_aus_Linienelementen", liniengeometrie);
					// workaround
					fläche.Setze("fachliche_Bedeutung", AnyType.Erzeuge("99999.9999"));
					// The caller receives only the area; all parts hang off it through the
					// associations set above.
					return fläche;
				}
				catch (Exception exc)
				{
					// Exceptions of type Ausnahme carry their own message text, and any other
					// exception falls back to Message; the same pattern repeats in each helper
					// below.
					String str = NavigatorObjekt.PrüfeTyp(exc, typeof(Ausnahme)) ? ((Ausnahme)exc).GibMeldungstext() : exc.Message;
					Fehlermeldung.Warnung("Fehler bei Objekterzeugung:\n" + str);
				}
			}			
			return null;
		}

		/// <summary>
		/// Creates a gerades_Linienelement between two newly created points; after a warning it
		/// returns null if anything fails.
		/// </summary>
		private Fachobjekt ErzeugeGeradesLinienelement(Datenbestand bestand, double x1, double y1, double x2, double y2)
		{
			try
			{
				Fachobjekt linienelement = bestand.FuegeHinzu(Objektart.Gib("gerades_Linienelement", bestand.GibVersion()));
				// Startpunkt
				Fachobjekt punkt = ErzeugePunkt(bestand, x1, y1);
				linienelement.Setze("beginnt_bei_Punkt", AnyType.Erzeuge(punkt));
				// Endpunkt
				punkt = ErzeugePunkt(bestand, x2, y2);
				linienelement.Setze("endet_bei_Punkt", AnyType.Erzeuge(punkt));
				return linienelement;
			}
			catch (Exception exc)
			{
				String str = NavigatorObjekt.PrüfeTyp(exc, typeof(Ausnahme)) ? ((Ausnahme)exc).GibMeldungstext() : exc.Message;
				Fehlermeldung.Warnung("Fehler bei Objekterzeugung:\n" + str);
			}
			return null;
		}

		/// <summary>
		/// Creates a Kreisbogen from three newly created points: start, end, and an intermediate
		/// point that fixes which arc through the ends is meant.
		/// </summary>
		private Fachobjekt ErzeugeKreisbogen(Datenbestand bestand, double x1, double y1, double x2, double y2, double x3, double y3)
		{
			try
			{
				Fachobjekt linienelement = bestand.FuegeHinzu(Objektart.Gib("Kreisbogen", bestand.GibVersion()));
				// Startpunkt
				Fachobjekt punkt = ErzeugePunkt(bestand, x1, y1);
				linienelement.Setze("beginnt_bei_Punkt", AnyType.Erzeuge(punkt));
				// Endpunkt
				punkt = ErzeugePunkt(bestand, x2, y2);
				linienelement.Setze("endet_bei_Punkt", AnyType.Erzeuge(punkt));
				// Zwischenpunkt
				punkt = ErzeugePunkt(bestand, x3, y3);
				linienelement.Setze("hat_Zwischenpunkt", AnyType.Erzeuge(punkt));
				return linienelement;
			}
			catch (Exception exc)
			{
				String str = NavigatorObjekt.PrüfeTyp(exc, typeof(Ausnahme)) ? ((Ausnahme)exc).GibMeldungstext() : exc.Message;
				Fehlermeldung.Warnung("Fehler bei Objekterzeugung:\n" + str);
			}
			return null;
		}

		/// <summary>
		/// Creates a Punkt whose position is a direct_position holding the coordinate list, with x
		/// at index 0 and y at index 1.
		/// </summary>
		private Fachobjekt ErzeugePunkt(Datenbestand bestand, double x, double y)
		{
			try
			{
				Oklabi_NET.Version vers = bestand.GibVersion();
				// Punkt
				Fachobjekt punkt = bestand.FuegeHinzu(Objektart.Gib("Punkt", vers));
				Fachobjekt direktPos = bestand.FuegeHinzu(Objektart.Gib("direct_position", vers));
				AnyType koord = AnyType.Erzeuge(0.0, true);
				koord.FuegeHinzuBei(x, 0);
				koord.FuegeHinzuBei(y, 1);
				direktPos.Setze("Koordinate", koord);
				punkt.Setze("hat_Lage", AnyType.Erzeuge(direktPos));
				return punkt;
			}
			catch (Exception exc)
			{
				String str = NavigatorObjekt.PrüfeTyp(exc, typeof(Ausnahme)) ? ((Ausnahme)exc).GibMeldungstext() : exc.Message;
				Fehlermeldung.Warnung("Fehler bei Objekterzeugung:\n" + str);
			}
			return null;
		}

		private void kontextMenuNeuRelation_Click(Object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Recursively moves fObj and the objects it reaches through associations from quelle into
		/// export. rekurs holds the Oklabinummer of every visited object and is shared across
		/// calls, so cycles and objects reached by several paths are handled only once.
		/// Up-references are not followed; they are collected in dependent for the caller to add
		/// afterwards. level counts association steps from the marked object, and bSpecial turns on
		/// the Ctrl+Shift mode.
		/// </summary>
		void Traversiere(Datenbestand quelle, Datenbestand export, Fachobjekt fObj, Hashtable rekurs, Hashtable dependent, Oklabi_NET.eModellierung eMod, int level, bool bSpecial)
		{
            Oklabi_NET.Objektart oa = fObj.GibObjektart();
            // Beyond two steps, only conceptual object types are taken. This check runs before the
            // object is recorded in rekurs, so an object cut off here can still be exported if
            // another path reaches it at a lower level.
            if (level > 2 && !oa.IstKonzeptionell())
				return;
			int key = fObj.Gib("Oklabinummer").Gib<int>();
			if (rekurs.ContainsKey(key))
				return;
			rekurs.Add(key, 0);
			export.Verschiebe(fObj);
			// die verwendeten Setzungen
            Oklabi_NET.Eigenschaft[] eigs = (Oklabi_NET.Eigenschaft[])oa.GibEigenschaften(true).ToArray(typeof(Oklabi_NET.Eigenschaft));
            // Artificial properties are followed only when a tool exists and its ZeigeImplizit
            // option is on (see the test below), or when the property is special.
            bool showImpl = tool == null || !tool.ZeigeImplizit;
			foreach (Oklabi_NET.Eigenschaft eig in eigs)
			{
				String prop = eig.GibName();
                String herkunft = eig.GibHerkunft().GibName();
                Oklabi_NET.Objektart assoz = eig.GibAssoziation();
				bool bIsSpecial = false;
                int specialLevelUp = 0;
				// In Ctrl+Shift mode, the hat_Teilabschnitt association of Abschnitt_oder_Ast and
				// its associations to Strassenpunkt or Strassenelementpunkt are followed even when
				// implicit. They also do not raise the level, so their targets are traversed at
				// the same depth.
				if (bSpecial)
                {
                    if (eig.GibTyp() == Oklabi_NET.eTyp.Assoziation && herkunft == "Abschnitt_oder_Ast")
					{
						if (prop == "hat_Teilabschnitt")
                        {
                            bIsSpecial = true;
                            specialLevelUp = 1;
                        }
                        else
						{
							String clsName = assoz.GibName();
                            bIsSpecial = clsName == "Strassenpunkt" || clsName == "Strassenelementpunkt";
                            if (bIsSpecial)
                                specialLevelUp = 1;
						}
					}
                }
                if (!bIsSpecial && eig.IstImplizit())
                    continue;
                // Inverse properties are skipped unless the data uses conceptual modelling.
                if (!(eMod == Oklabi_NET.eModellierung.Konzeptionell || !eig.IstInvers()))
                    continue;
                if (bIsSpecial || !showImpl || !eig.IstKuenstlich()) // künstliche Eigenschaft ? 
                {
                    Oklabi_NET.AnyType val = fObj.Gib(prop);
                    // The listed property and origin pairs mark references whose targets are only
                    // collected as dependents and are never traversed further.
                    bool bStrassenpunktUpref = false;
                    if (prop == "auf_Abschnitt_oder_Ast" && herkunft == "Strassenpunkt")
                        bStrassenpunktUpref = true;
                    else if ((prop == "bei_Strassenpunkt" || prop == "bei_Strassenelementpunkt") && herkunft == "Punktobjekt")
                        bStrassenpunktUpref = true;
                    else if (prop == "hat_Strecke" && herkunft == "Streckenobjekt")
                        bStrassenpunktUpref = true;
                    else if ((prop == "hat_Nullpunkt" && herkunft == "Netzknoten") ||
                            (prop == "in_Netzknoten" && herkunft == "Nullpunkt") ||
                            (prop == "hat_Nullpunktort" && herkunft == "Nullpunkt") ||
                            (prop == "bei_Nullpunkt" && herkunft == "Nullpunktort"))
                        bIsSpecial = true;
                    else if (assoz != null && (assoz.IstSchluesseltabelle() || assoz.IstKonzeptionell()))
                    {
                        // The Nullpunkt links above and references to key tables or conceptual
                        // types are marked special, so they are followed at any level. Unlike the
                        // Ctrl+Shift cases, specialLevelUp stays 0 for them, so the level still
                        // rises.
                        bIsSpecial = true;
                    }
                    Oklabi_NET.eTyp eigTyp = eig.GibTyp();
                    // An association counts as required when it is not optional or its minimum
                    // cardinality (index 0) is above zero; required associations are always
                    // followed.
                    bool bIsAssozList = (eigTyp == Oklabi_NET.eTyp.Assoziation && (!eig.IstOptional() || (int)eig.GibKardinalitaet()[0] > 0));
                    if (eigTyp == Oklabi_NET.eTyp.Assoziation && val.GibTyp() == Oklabi_NET.eTyp.Assoziation)
                    {
                        // Any other association is followed only from levels 0 and 1, and only
                        // with conceptual modelling. Example: from a marked object at level 0, an
                        // optional plain association reaches objects at levels 1 and 2, and at
                        // level 2 this condition fails.
                        if ((bStrassenpunktUpref || bIsAssozList || bIsSpecial) || (level < 2 && eMod == Oklabi_NET.eModellierung.Konzeptionell))
                        {
                            Oklabi_NET.Enumerator enu = val.GibEnumerator();
                            while (!enu.IstBeendet())
                            {
                                Oklabi_NET.Fachobjekt obj = enu.GibObjekt<Oklabi_NET.Fachobjekt>();
                                if (bStrassenpunktUpref)
                                {
                                    // dependent is keyed by Oklabinummer, so a target referenced
                                    // by many objects is collected once.
                                    key = obj.Gib("Oklabinummer").Gib<int>();
                                    if (!dependent.ContainsKey(key))
                                        dependent.Add(key, obj);
                                }
                                else
                                {
                                    String oArtName = obj.GibObjektartname();
                                    // Objects of type Verwaltungsbezirk, and objects whose type
                                    // names contain either fragment, are never traversed.
                                    if (oArtName != "Verwaltungsbezirk" && !oArtName.Contains("audienststelle") && !oArtName.Contains("Netzbereich"))
                                        Traversiere(quelle, export, obj, rekurs, dependent, eMod, level + 1 - specialLevelUp, bSpecial);
                                }
                                enu.Weiter();
                            }
                        }
                    }
                }
			}
		}

        private void entladenToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            if (tool == null)
                return;
            if (markiertItems == null || markiertItems.Count == 0)
                return;
            // The special traversal mode is on only when exactly Ctrl and Shift are held at the
            // click.
            bool bSpecial = Control.ModifierKeys == (Keys.Control | Keys.Shift);
            ZeigeStatustext2("Expandiere markierte Fachobjekte für Export...");
            IDictionaryEnumerator enu = markiertItems.GetEnumerator();
            Datenbestand quelle = null;
            Datenbestand export = null;
            Hashtable exported = new Hashtable();
            Hashtable dependent = new Hashtable();
            Oklabi_NET.eModellierung eMod = Oklabi_NET.eModellierung.Kein;
            // level -1 means the modelling has not been read yet. It is taken once, from the first
            // marked object's version, and every marked object then starts at level 0.
            int level = -1;
            while (enu.MoveNext())
            {
                Fachobjekt obj = (Fachobjekt)enu.Key;
				// Only marked entries whose value is a tree node are exported.
				if (NavigatorObjekt.PrüfeTyp(enu.Value, typeof(TreeNode)))
				{
					if (quelle == null)
						quelle = obj.GibDatenbestand();
					if (export == null)
						export = Oklabi_NET.Datenbestand.Erzeuge(obj.GibVersion());
	                if (level == -1)
	                {
			            level = 0;
						Oklabi_NET.Version ver = obj.GibVersion();
						eMod = ver.GibModellierung();
						ver.Vernichte();
	                }
	                // All calls share exported and dependent, so an object reachable from two
	                // marked objects is moved only once.
	                Traversiere(quelle, export, obj, exported, dependent, eMod, level, bSpecial);
				}
            }
            // Dependents that are not yet exported are moved now, so they are written out, but
            // their own associations are not followed.
            IDictionaryEnumerator enuDep = dependent.GetEnumerator();
            while (enuDep.MoveNext())
            {
                if (!exported.ContainsKey(enuDep.Key))
                {
                    exported.Add(enuDep.Key, 0);
                    export.Verschiebe((Fachobjekt)enuDep.Value);
                }
            }
			// The count includes the marked objects, everything traversed, and the dependents
			// added above.
			ZeigeStatustext2("Entlade " + export.GibAnzahl().ToString() + " Fachobjekte...");
            tool.Entlade_Bestand(sender, e, export, explorerDialogStatusFortschritt);
            meldeStatus();
            ZeigeStatustext2("Nachbearbeitung...");
            // After writing, every exported object is moved back into quelle. The objects are
            // first copied into a list so the export enumerator has finished before any object
            // leaves export, which is then destroyed.
            Oklabi_NET.Enumerator exEnum = export.GibEnumerator();
            ArrayList am = new ArrayList(export.GibAnzahl());
            while (!exEnum.IstBeendet())
            {
                am.Add(exEnum.GibObjekt<Oklabi_NET.Fachobjekt>());
                exEnum.Weiter();
            }
            IEnumerator enuEx = am.GetEnumerator();
            while (enuEx.MoveNext())
            {
	            quelle.Verschiebe((Fachobjekt)enuEx.Current);
            }
            export.Vernichte();
			meldeStatus();
        }

        /// <summary>
        /// Resets the background of every marked tree node to the window color and removes all
        /// markings.
        /// </summary>
        private void entleerenToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (markiertItems != null)
            {
                IDictionaryEnumerator enu = markiertItems.GetEnumerator();
                while (enu.MoveNext())
                {
                    if (NavigatorObjekt.PrüfeTyp(enu.Value, typeof(TreeNode)))
                        (enu.Value as TreeNode).BackColor = System.Drawing.SystemColors.Window;
                }
                markiertItems.Clear();
            }
            meldeStatus();
        }
        
        /// <summary>
        /// Each display toggle flips its own check mark and copies the new state into the tool's
        /// matching option; without a tool, only the menu changes.
        /// </summary>
        private void herkunftAnzeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            herkunftAnzeigenToolStripMenuItem.Checked = !herkunftAnzeigenToolStripMenuItem.Checked;
            if (tool != null)
                tool.ZeigeHerkunft = herkunftAnzeigenToolStripMenuItem.Checked;
        }

        private void künstlicheEigenschaftenAnzeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            künstlicheEigenschaftenAnzeigenToolStripMenuItem.Checked = !künstlicheEigenschaftenAnzeigenToolStripMenuItem.Checked;
            if (tool != null)
                tool.ZeigeImplizit = künstlicheEigenschaftenAnzeigenToolStripMenuItem.Checked;
        }

        private void inverseRelationenAnzeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            inverseRelationenAnzeigenToolStripMenuItem.Checked = !inverseRelationenAnzeigenToolStripMenuItem.Checked;
            if (tool != null)
                tool.ZeigeInverse = inverseRelationenAnzeigenToolStripMenuItem.Checked;
        }

        private void leereKnotenImBaumZeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            leereKnotenImBaumZeigenToolStripMenuItem.Checked = !leereKnotenImBaumZeigenToolStripMenuItem.Checked;
            if (tool != null)
                tool.ZeigeLeereRelationenBaum = leereKnotenImBaumZeigenToolStripMenuItem.Checked;
        }

        private void leereEinträgeInListeZeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            leereEinträgeInListeZeigenToolStripMenuItem.Checked = !leereEinträgeInListeZeigenToolStripMenuItem.Checked;
            if (tool != null)
                tool.ZeigeLeereEinträgeListe = leereEinträgeInListeZeigenToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Writes the block size followed by knotenCaption, the form that the three parsers below
        /// strip before parsing.
        /// </summary>
        private void ZeigeKnoten(int size)
        {
            toolStripBlockTextBox.Text = size.ToString() + " " + knotenCaption;
        }

        /// <summary>
        /// Parses the text with knotenCaption removed; any negative value becomes -1, and on a
        /// parse error blockung keeps its previous value. Example: "-7" becomes -1 and "40" stays
        /// 40. In every case the box is then rewritten in its standard form.
        /// </summary>
        private void PrüfeBlockgröße(System.Object sender, System.EventArgs e)
        {
            try
            {
                String txt = toolStripBlockTextBox.Text;
                txt = txt.Replace(knotenCaption, "");
                int size = int.Parse(txt.Trim());
                if (size < 0)
                    size = -1;
                blockung = size;
            }
            catch (Exception exc)
            {
                String fehler = exc.Message;
            }
            ZeigeKnoten(blockung);
        }

        /// <summary>
        /// Unlike PrüfeBlockgröße, a parse error here resets blockung to 25, and negative values
        /// are kept as typed.
        /// </summary>
        private void SetzeBlockgröße(System.Object sender, System.EventArgs e)
        {
            try
            {
                String txt = toolStripBlockTextBox.Text;
                txt = txt.Replace(knotenCaption, "");
                blockung = int.Parse(txt.Trim());
            }
            catch (Exception exc)
            {
                String fehler = exc.Message;
                blockung = 25;
            }
            ZeigeKnoten(blockung);
        }

        /// <summary>
        /// Parses the same way as SetzeBlockgröße, with 25 as the fallback.
        /// </summary>
        private void ÜbernimmBlockgröße(System.Object sender, System.EventArgs e)
        {
            try
            {
                String txt = toolStripBlockTextBox.Text;
                txt = txt.Replace(knotenCaption, "");
                blockung = int.Parse(txt.Trim());
            }
            catch (Exception exc)
            {
                String fehler = exc.Message;
                blockung = 25;
            }
            ZeigeKnoten(blockung);
        }

        /// <summary>
        /// Copies the tool's options into the menu check marks. In schema mode, the two
        /// empty-element options are relabelled as not-allowed elements, and the artificial,
        /// inverse and block size controls are hidden.
        /// </summary>
        private void AktiviereAnsicht(System.Object sender, System.EventArgs e)
        {
            if (tool != null)
            {
                herkunftAnzeigenToolStripMenuItem.Checked = tool.ZeigeHerkunft;
                künstlicheEigenschaftenAnzeigenToolStripMenuItem.Checked = tool.ZeigeImplizit;
                leereKnotenImBaumZeigenToolStripMenuItem.Checked = tool.ZeigeLeereRelationenBaum;
                leereEinträgeInListeZeigenToolStripMenuItem.Checked = tool.ZeigeLeereEinträgeListe;
                inverseRelationenAnzeigenToolStripMenuItem.Checked = tool.ZeigeInverse;
            }
            if (schemaMode)
            {
                leereKnotenImBaumZeigenToolStripMenuItem.Text = "Nicht erlaubte Elemente im Baum anzeigen";
                leereEinträgeInListeZeigenToolStripMenuItem.Text = "Nicht erlaubte Elemente in Liste anzeigen";
            }
            else
            {
                leereKnotenImBaumZeigenToolStripMenuItem.Text = "Leere Elemente im Baum anzeigen";
                leereEinträgeInListeZeigenToolStripMenuItem.Text = "Leere Elemente in Liste anzeigen";
            }
            künstlicheEigenschaftenAnzeigenToolStripMenuItem.Visible = !schemaMode;
            inverseRelationenAnzeigenToolStripMenuItem.Visible = !schemaMode;
            toolStripBlockTextBox.Visible = !schemaMode;
        }

        private void Aktiviere(System.Object sender, System.EventArgs e)
        {
            this.AktiviereAnsicht(sender, e);
        }

        #region *** Datenadministration ***
        /// <summary>
        /// Items that come out disabled are also hidden, and this handler never sets Visible back
        /// to true, so a hidden item stays hidden on later openings. Opening needs a profile editor
        /// tool, unloading and clearing need data mode, and saving needs schema mode with profile
        /// editing allowed.
        /// </summary>
        private void dateiToolStripMenuItem_DropDownOpening(System.Object sender, System.EventArgs e)
        {
            öffnenToolStripMenuItem.Enabled = Tool != null ? Tool.IstProfilEditor : false;
            if (!öffnenToolStripMenuItem.Enabled)
                öffnenToolStripMenuItem.Visible = false;
            entladenToolStripMenuItem.Enabled = !schemaMode;
            if (!entladenToolStripMenuItem.Enabled)
                entladenToolStripMenuItem.Visible = false;
            entleerenToolStripMenuItem.Enabled = !schemaMode;
            if (!entleerenToolStripMenuItem.Enabled)
                entleerenToolStripMenuItem.Visible = false;
            speichernToolStripMenuItem.Enabled = schemaMode && bAllowProfileEdit;
            if (!speichernToolStripMenuItem.Enabled)
                speichernToolStripMenuItem.Visible = false;
        }

        private void speichernToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SpeichereProfil(sender, e);
        }

        /// <summary>
        /// Callback from the tool's profile menu: it opens the profile the tool reports as
        /// selected, and only in profile editor mode.
        /// </summary>
        private void WähleProfil(Object sender, EventArgs e)
        {
            if (Tool != null && Tool.IstProfilEditor)
            {
                Profil p = Tool.GewähltesProfil;
                if (p != null)
                    Öffne(p);
            }
        }

        private void öffnenToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // A single entry means the profile list has not been loaded yet. After loading, the
            // first entry of the Datei menu is replaced by the tool's profile item, and
            // WähleProfil is registered for selections.
            if (öffnenToolStripMenuItem.DropDownItems.Count == 1)
            {
                ToolStripMenuItem item = Tool.LiesProfile();
                if (item != null)
                {
                    dateiToolStripMenuItem.DropDownItems.RemoveAt(0);
                    dateiToolStripMenuItem.DropDownItems.Insert(0, item);
                    // Taken out of the menu, the item must not go on to open its own drop-down.
                    öffnenToolStripMenuItem.DropDownItems.Clear();
                    Tool.ProfilCallback = new NavigatorForm.EintragGewählt(WähleProfil);
                }
            }
        }

        private void Öffne_Info(Object sender, EventArgs e)
        {
            if (Tool != null)
                Tool.ZeigeInfo_Click(sender, e);
        }

        private void Öffne_Protokoll(Object sender, EventArgs e)
        {
            if (Tool != null)
                Tool.Protokoll_Click(sender, e);
        }

        private void Öffne_Hilfe(Object sender, EventArgs e)
        {
            if (Tool != null)
                Tool.Öffne_Hilfe(sender, e, "Profileditor.htm");
        }
        #endregion

        /// <summary>
        /// Lets the user pick an XML profile file; both a missing file and an existing one end in a
        /// message and nothing is read.
        /// </summary>
        private void profildateiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            String file = "";
            if (tool != null)
                file = tool.WähleDateiAus("(Profildatei)", "Profil-Dateien (*.xml)|*.xml", "", false);
            if (file != null && file.Length > 0)
            {
                FileInfo info = new FileInfo(file);
                if (!info.Exists)
                {
                    OKSTRAWerkzeug.MessageBoxShow("Profildatei wurde nicht gefunden, Abbruch.", "Kein Profil gefunden", MessageBoxButtons.OK, MessageBoxIcon.Hand, DialogResult.No);
                    return;
                }
                OKSTRAWerkzeug.MessageBoxShow("Das Lesen einer Profildatei wird noch nicht unterstützt, Abbruch.", "Nicht unterstützt", MessageBoxButtons.OK, MessageBoxIcon.Hand, DialogResult.No);
            }
        }

        /// <summary>
        /// Returns the edited profile's name followed by its file path in parentheses, with the
        /// path shortened to the part after the profile base directory when it starts with it.
        /// Returns "&lt;unbekannt&gt;" when no profile is being edited.
        /// </summary>
        private String identifiziereProfil()
        {
            Profil profil = EditiertesProfil;
            if (profil == null)
                return "<unbekannt>";
            String pfad = profil.GibDateiname();
            String baseDir = Umgebung.GibEinstellung<String>(eEinstellung.PfadProfile);
            return profil.GibName() + "(" + (pfad.StartsWith(baseDir) ? pfad.Substring(baseDir.Length) : pfad) + ")";
        }

        /// <summary>
        /// Checks the whole profile tree: it clears earlier marks, renews the result lists, and
        /// lets Prüfung fill them for every top-level node, advancing the progress bar once per
        /// node.
        /// </summary>
        private void prüfeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NavigatorForm.ZeigeWarteCursor(this, true);
            try
            {
                // Index 0 removes the previous result's italic font, image and ZuPrüfen flag
                // before that list is replaced.
                MarkiereKnoten(prüfKnoten, 0);
                prüfKnoten = new List<TreeNode>();
                datentypKnoten = new List<TreeNode>();
                schlüsselKnoten = new List<TreeNode>();
                pflichtDatentyp = new List<string>();
                ZeigeStatustext2("");
                ZeigeStatustext("Prüfe Profil...");
                Umgebung.Melde(-1, "Beginne Prüfung des Profils... " + identifiziereProfil(), eMeldTyp.Information, eProtokollTyp.Keiner);
                Fortschrittmaximum = explorerDialogBaum.Nodes.Count;
                FortschrittReset(true);
                foreach (TreeNode knoten in explorerDialogBaum.Nodes)
                {
                    Fortschritt(1);
                    Prüfung(knoten, ref prüfKnoten, ref datentypKnoten, ref schlüsselKnoten, ref pflichtDatentyp);
                }
                // A completed check resets the changed-since-check flag; if the check throws, the
                // flag is left as it was.
                bGeändertNachPrüfung = false;
            }
            finally
            {
                // The wait cursor, second status text and progress bar are restored even when the
                // check throws.
                NavigatorForm.ZeigeWarteCursor(this, false);
                ZeigeStatustext2("");
                FortschrittReset(true);
            }
            int n = (prüfKnoten != null ? prüfKnoten.Count : 0);
            // The plural suffix is added for every count but 1, so 1 gives "1 Position" and 0
            // gives "0 Positionen".
            String txt = "Zu prüfen: " + n.ToString() + " Position" + (n != 1 ? "en" : "" );
            ZeigeStatustext(txt);
            Umgebung.Melde(-1, "Prüfung des Profils abgeschlossen...  " + txt, eMeldTyp.Information, eProtokollTyp.Keiner);
            // Unless the check was started from either of the two ergänzen items, the first
            // position is selected at once; nodeIndex -1 makes the next step land on index 0.
            if (n > 0 && !object.Equals(sender, datentypenErgänzenToolStripMenuItem) && !object.Equals(sender, schlüsseltabellenErgänzenToolStripMenuItem))
            {
                nodeIndex = -1;    
                nächstePositionToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Steps backward and wraps from the first position to the last. Example with 3 positions:
        /// nodeIndex 0 becomes 3, and the decrement then selects index 2. If no check has run yet,
        /// the check is run instead.
        /// </summary>
        private void vorherigePositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (prüfKnoten != null)
            {
                if (nodeIndex <= 0)
                    nodeIndex = prüfKnoten.Count;
                if (nodeIndex > 0)
                {
                    explorerDialogBaum.Focus();
                    TreeNode knoten = prüfKnoten[--nodeIndex];
                    knoten.EnsureVisible();
                    explorerDialogBaum.SelectedNode = knoten;
                }
            }
            else
            {
                prüfeToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Steps forward and wraps after the last position. Example with 3 positions: nodeIndex 2
        /// is reset to -1, and the increment selects index 0. With an empty list, the index ends at
        /// 0 and nothing is selected.
        /// </summary>
        private void nächstePositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (prüfKnoten != null)
            {
                if (nodeIndex >= prüfKnoten.Count - 1)
                    nodeIndex = -1;
                if (++nodeIndex < prüfKnoten.Count)
                {
                    explorerDialogBaum.Focus();
                    TreeNode knoten = prüfKnoten[nodeIndex];
                    knoten.EnsureVisible();
                    explorerDialogBaum.SelectedNode = knoten;
                }
            }
            else
            {
                prüfeToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Restarts the walk at index 0, or runs the check first if none has run.
        /// </summary>
        private void zumAnfangToolStripMenuItem_Click(object sender, EventArgs e)
        {
            nodeIndex = -1;
            nächstePositionToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Marks or unmarks the nodes of a check result. Index 0 restores the regular font and
        /// clears ZuPrüfen, and any other index sets italic and ZuPrüfen; the index also becomes
        /// the node's image index. Only nodes carrying a ProfilEintrag are changed, and the font
        /// only when the node has its own.
        /// </summary>
        private void MarkiereKnoten(List<TreeNode> knoten, int index)
        {
            if (knoten == null) return;
            FontStyle markFont = index == 0 ? FontStyle.Regular : FontStyle.Italic;
            foreach (TreeNode knt in knoten)
            {
                if (NavigatorObjekt.PrüfeTyp(knt.Tag, typeof(ProfilEintrag)))
                {   // Liste wird am Schluß gelöscht
                    (knt.Tag as ProfilEintrag).ZuPrüfen = index != 0;
                    if (knt.NodeFont != null)
                        knt.NodeFont = new Font(knt.NodeFont, markFont);
                    knt.ImageIndex = index;
                    knt.SelectedImageIndex = index;
                }
            }
        }
        #endregion
    }
}
