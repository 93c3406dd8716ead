/*
 * Compares two datasets of one version inside a plugin host: FuehreAus picks the two datasets,
 * lets the user choose object types, logs a table of object counts per type and hands the type
 * names to Sortiere in four passes. Sortiere groups each type's objects by their Signatur string
 * into Paar entries in sListFobj, pairing dataset-1 and dataset-2 objects that share a signature
 * and marking assigned objects through a per-object user attribute. FuehreAus then walks sListFobj
 * in key order and checks each group with Vergleiche, which compares properties recursively and
 * caches results in mapEqual. Initialisiere must run on both datasets before Sortiere, because
 * Sortiere reads an attribute of zero as not yet assigned; results go to the log and to a
 * Vergleichsresultat the user may open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Oklabi_NET;
using OKSTRAWerkzeug;

using Version = Oklabi_NET.Version;

namespace OKSTRAPlugin
{

  /// <summary>
  /// Name:    Bestandvergleich<br></br>
  /// Kategorie: Plugins<br></br>
  /// Beschreibung: Plugin zum Vergleich von Datenbeständen<br></br>
  /// Gruppe:  Vergleiche<br></br>
  /// Parameter:   P1: Zeichenkette (<i>wird nicht verwendet</i>)<br></br>
  /// <i>optional:</i>
  /// P2: Datenbestand (erster Vergleichsbestand, <i>wenn nicht angegeben, so wird der übergebene Bestand verwendet</i>) <br></br>
  /// P3: Datenbestand (zweiter Vergleichsbestand) <br></br>
  /// P4: Profil (Profil, <i>wird nicht verwendet</i>)<br></br>
  /// P5: OKSTRAWerkzeug (OKSTRAWerkzeug->Hauptform, <i>ermöglicht den Zugriff auf die MultiBestand-Struktur und die Auswahl der Bestände</i>) <br></br>
  /// Ergebnis: leere Liste, das Resultat wird protokolliert und kann angezeigt werden<br></br>
  /// </summary>
  public class Bestandvergleich : IPlugin
  {
    #region Members, Properties

    private bool anzeige;

    /// <summary>
    /// Starts with Sichtbarkeit true and Anzeige false, so by the Anzeige summary the navigator
    /// does not decide the next step.
    /// </summary>
    public Bestandvergleich()
    {
      Sichtbarkeit = true;
      Anzeige = false;
    }

    /// <summary>
    /// Host-supplied arguments read by index in FuehreAus: index 1 and 2 as datasets, 3 as Profil,
    /// 4 as the main tool; each slot is used only when its runtime type matches exactly.
    /// </summary>
    private object[] parameter;

    public object[] Parameter
    {
      get
      {
        return parameter;
      } // get
      set
      {
        parameter = value;
      } // set
    }

    private object[] ergebnis;

    public object[] Ergebnis
    {
      get
      {
        return ergebnis;
      } // get
      set
      {
        ergebnis = value;
      } // set
    }

    public string Kategorie {
      get
      {
        return "Plugins";
      } // get
    }

    public string Beschreibung {
      get
      {
        return "Datenbestände vergleichen";
      } // get
    }

    public string Gruppe {
      get
      {
        return "Vergleiche";
      } // get
    }

    public string[] Untergruppen {
      get
      {
        return new string[] {};
      } // get
    }

    /// <summary>
    /// Reports false, yet FuehreAus sets the controller's MultiBestand to true itself whenever it
    /// receives the main tool.
    /// </summary>
    public bool Multibestand {
      get
      {
        return false;
      } // get
    }

    /// <summary>
    /// Die Eigenschaft <i>Anzeige</i> gibt an, ob der Navigator Objektbaum über das weitere Vorgehen entscheidet (<i>true</i>) oder nicht.
    /// </summary>
    public bool Anzeige {
      get
      {
        return anzeige;
      } // get
      set
      {
        anzeige = value;
      }// set
    } // Anzeige

    private bool sichtbarkeit = true;

    /// <summary>
    /// Die Eigenschaft <i>Sichtbarkeit</i> gibt an, ob die Arbeitsform am Navigator Objektbaum für den User unsichtbar bleiben soll.
    /// </summary>
    public bool Sichtbarkeit {
      get
      {
        return sichtbarkeit;
      } // get
      set
      {
        this.sichtbarkeit = value;
      } // set
    } // Sichtbarkeit

    /// <summary>
    /// Group of objects sharing one signature within one object type: Von holds objects from
    /// dataset 1, Nach from dataset 2, each keyed by GibIdentifizierer so one object is stored
    /// once. A side stays null until its first non-null object arrives, so readers must treat a
    /// null table as an empty side.
    /// </summary>
    private sealed class Paar
    {
			Hashtable von;
			Hashtable nach;

      /// <summary>
      /// Either argument may be null, as Sortiere passes for objects found on one side only; a null
      /// argument leaves that table unset.
      /// </summary>
      public Paar(Fachobjekt v, Fachobjekt n)
      {
        AddVon(v);
        AddNach(n);
      }
      
			public Hashtable Von{ get{ return von; }}
			public Hashtable Nach{ get{ return nach; }}
      
      /// <summary>
      /// Adds v under its identifier; an object whose identifier is already present is dropped, so
      /// repeated AddVon calls for one object keep the count at one.
      /// </summary>
      public void   AddVon(Fachobjekt v)
      {
        if (v != null)
        {
          ulong ident = v.GibIdentifizierer();
					if (von == null)
					{
						von = new Hashtable();
						von.Add( ident, v );
					}
					else
					{
						if (!von.Contains(ident))
							von.Add( ident, v );
					}
        }
      
			}
      /// <summary>
      /// Same rule as AddVon, for the dataset-2 side.
      /// </summary>
      public void   AddNach(Fachobjekt n)
      {
        if (n != null)
        {
          ulong ident = n.GibIdentifizierer();
					if (nach == null)
					{
						nach = new Hashtable();
						nach.Add( ident, n );
					}
					else
					{
						if (!nach.Contains(ident))
							nach.Add( ident, n );
					}
        }
			}			
    }
    #endregion

    
    /// <summary>
    /// Runs the whole comparison; bs serves as the first dataset unless P2 or a chosen data source
    /// replaces it. Every exit path returns the same list, which is never filled.
    /// </summary>
    public System.Collections.ArrayList FuehreAus(Datenbestand bs, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
    {
      System.Collections.ArrayList  liste = new System.Collections.ArrayList();

			// (P1)   (string) Dateiname LogDatei
			string logDatei = ((Parameter != null
			                    && Parameter.Length > 0
			                    && Parameter[0] != null
			                    && Parameter[0].GetType() == typeof(string))
			                   ? ((string)Parameter[0])
			                   : null);

      // (P2) Parameter Datenbestand2 (Datenbestand->Vergleichsbestand)
      // je zwei Stück anfordern, wenn nicht angegeben
      Datenbestand  bs1 = bs;

			// Stays null unless P3 or the dataset choice supplies it; without a second dataset the
			// run stops at the check below.
			Datenbestand  bs2 = null;
      // Exact type test: an instance of a subclass in Parameter[1] is not accepted, and bs stays
      // the first dataset.
      if (Parameter != null
          && Parameter.Length > 1
          && Parameter[1] != null
          && Parameter[1].GetType() == typeof(Datenbestand))
        bs1 = (Datenbestand)Parameter[1];

      // (P3) Parameter Datenbestand3 (Datenbestand->Navigatorbestand)
			if (Parameter != null
			      && Parameter.Length > 2
			      && Parameter[2] != null
			      && Parameter[2].GetType() == typeof(Datenbestand))
				bs2 = (Datenbestand)Parameter[2];
			
			// (P4) Parameter Profil
			Profil			theProfil = null;
			if (Parameter != null
			    && Parameter.Length > 3
			    && Parameter[3] != null
			    && Parameter[3].GetType() == typeof(Profil))
			  theProfil = (Profil)Parameter[3];

			// (P5) Parameter OKSTRAWerkzeug (OKSTRAWerkzeug–>Hauptform)
			OKSTRAWerkzeug.OKSTRAWerkzeug     hdwController = null;

      // Only with the main tool can the user load and pick datasets; without it the datasets come
      // solely from bs and the parameters.
      if (Parameter != null
          && Parameter.Length > 4
          && Parameter[4] != null
          && Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug))
        hdwController = (OKSTRAWerkzeug.OKSTRAWerkzeug)Parameter[4];

      try
      {
				Datenquelle dq1 = null;
				Datenquelle dq2 = null;

        if (hdwController != null)
        {
          // Datenbestände auswählen
          hdwController.MultiBestand = true;   // wir wollen zwei Bestände erzwingen (notfalls bitten wir weiter)

          // Loops until two datasets are loaded or the user declines: each Yes loads one more file
          // and checks the count again, a No leaves dq1 and dq2 null.
          while (true)
          {
            if (hdwController.BestandListe == null || hdwController.BestandListe.Count < 2)
            {
              if (OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Es sind keine zwei Datenbestände geladen. Wollen Sie einen weiteren Datenbestand laden?", "Datenbestand laden?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.DialogResult.No) == System.Windows.Forms.DialogResult.No)
                break;
              hdwController.LadeOkstraDatei(this, null, null);
            }
            else
            {
              // Datenbestand auswählen zur Anzeige
              System.Collections.ArrayList  choicelist = hdwController.WähleBestände(true, false, false);
              
              // The first two chosen entries become dataset 1 and 2 in that order; a choice with
              // fewer than two entries leaves dq1 and dq2 null, so the datasets from the
              // parameters remain in effect.
              if (choicelist != null && choicelist.Count > 1)
              {
                dq1 = (Datenquelle)choicelist[0];
                dq2 = (Datenquelle)choicelist[1];
              }
              break;
            }
          }
        }

				// A chosen data source overrides any dataset from bs or the parameters.
				if (dq1 != null)
					bs1 = dq1.Bestand;
				if (dq2 != null)
					bs2 = dq2.Bestand;

				if (bs1 == null || bs2 == null)
				{
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Keine zwei Datenbestände zum Vergleich vorhanden. Der Vorgang wird abgebrochen.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.DialogResult.No);
					return liste;
				}

				Version vers1 = bs1.GibVersion();
				Version vers2 = bs2.GibVersion();
				// Only the version texts are compared; equal texts also let later code look up
				// object types from either dataset with vers1 alone.
				if (vers1.GibText(true) != vers2.GibText(true))
				{
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die gewählten Datenbestände besitzen verschiedene Versionen:\n   " + vers1.GibText(true) + "\n   " + vers2.GibText(true) + "\nDer Vergleich wird beendet.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.DialogResult.No);
					return liste;
				}

				// Objektarten zur Untersuchung auswählen lassen
				System.Collections.ArrayList	oaListe1 = null;
				System.Collections.ArrayList	oaListe2 = null;

				Umgebung.Melde(-1, "Auswahl Objektarten für Start des Vergleichs...", eMeldTyp.Meldung, eProtokollTyp.Status);
				// navigator1 drives the user's choice; navigator2 is never shown here, and its
				// Liste is read as it stands below.
				Objektartliste	navigator1 = new Objektartliste(bs1, true);
				Objektartliste	navigator2 = new Objektartliste(bs2, true);
        navigator2.Abgebrochen = false;
				navigator1.ZeigeAn();
        if (navigator1.Abgebrochen)
        {
          OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die Objektartauswahl wurde abgebrochen, der Vergleich wird beendet.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.DialogResult.No);
          return liste;
        }

				oaListe1 = navigator1.Liste;
				oaListe2 = navigator2.Liste;
				// An empty choice ends the run even if other types exist, since the chosen types
				// form pass 0.
				if (oaListe1.Count < 1)
				{
					OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Keine Objektart ausgewählt, der Vergleich wird beendet.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.DialogResult.No);
					return liste;
				}

        Umgebung.Melde(-1, "Erstelle Übersicht der enthaltenen Fachobjekte...", eMeldTyp.Meldung, eProtokollTyp.Status);

				// Versuch die Anzahl der Objekte der beiden Bestände für die gewählten Objektarten darzustellen...
				//
				Umgebung.Melde(-1, "", eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				Umgebung.Melde(-1, "Vergleiche Datenbestände zur Version " + vers1.GibText(true), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				Umgebung.Melde(-1, "   1. Datenquelle: " + (dq1 != null ? dq1.Name : ""), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				Umgebung.Melde(-1, "   2. Datenquelle: " + (dq2 != null ? dq2.Name : ""), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				Umgebung.Melde(-1, "", eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				Umgebung.Melde(-1, "Übersicht der enthaltenen Fachobjekte:", eMeldTyp.Meldung, eProtokollTyp.Protokoll);

				// Column layout: 65 characters for the type name plus two 10-character count
				// columns separated by three spaces, 88 in all, which the dash line reproduces as
				// 64 + 2 * 10 + 3 + 1.
				int colw1 = 10;         // Spaltenbreite der Anzahl-Spalten 1 und 2
				int	respad = 64;				// Spalte Objektart
				string	gap = "   ";    // Lücke (Additional Spacer)

				int	ocnt = oaListe1.Count;   // Anzahl vergleichbarer Objektarten

				// Name lists of all types in each dataset; the loops below remove names already
				// reported, so each type appears once in the table and once in the sort passes.
				System.Collections.ArrayList	oaall1 = bs1.GibObjektarten();
				System.Collections.ArrayList	oaall2 = bs2.GibObjektarten();

				// oaNamenListe1 feeds pass 0 and oaNamenListe2 pass 2, while tabListe and cnonList
				// feed passes 1 and 3.
				List<string>	oaNamenListe1 = new List<string>();					// gewählte Objektarten
				List<string>	oaNamenListe2 = new List<string>();					// übrige Objektarten

				List<string>	tabListe = new List<string>();							// Schlüsseltabellen und Aufzählungen
				List<string>	cnonList = new List<string>();							// Konzeptionelle Objektarten

        Umgebung.Melde(-1, "Objektart".PadRight(respad + 1) + "1. Quelle".PadLeft(colw1) + gap+ "2. Quelle".PadLeft(colw1), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
        Umgebung.Melde(-1, "".PadRight(respad + 2 * colw1 + gap.Length + 1, '-'), eMeldTyp.Meldung, eProtokollTyp.Protokoll);

        // Chosen types are removed from both full lists so they are not listed again below, and
        // are counted in both datasets.
        foreach(Objektart oa1 in oaListe1)
				{
					string	oname = oa1.GibName();

					if (oaall1.Contains(oname))
						oaall1.Remove(oname);
					if (oaall2.Contains(oname))
						oaall2.Remove(oname);

          Umgebung.Melde(-1, "Untersuche " + oname + " ...", eMeldTyp.Meldung, eProtokollTyp.Status);

          oaNamenListe1.Add(oname);

					int		anz1 = bs1.GibAnzahlObjekte(oname);																// Anzahl in Quelle 1
					int		anz2 = bs2.GibAnzahlObjekte(oname);																// Anzahl in Quelle 2

          Umgebung.Melde(-1, oname.PadRight(respad + 1) + anz1.ToString().PadLeft(colw1) + gap + anz2.ToString().PadLeft(colw1), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				}
        
        // The gap entry is a marker for Sortiere: names after it are read from dataset 2 only.
        oaNamenListe1.Add(gap);
				// Entries of navigator2's list still present in the dataset-2 list join pass 0
				// after the marker, so their objects are read from dataset 2.
				foreach(Objektart oa2 in oaListe2)
				{
					string name2 = oa2.GibName();

					if (oaall2.Contains(name2))
					{
						if (oaall2.Contains(name2))
							oaall2.Remove(name2);

            Umgebung.Melde(-1, "Untersuche " + name2 + " ...", eMeldTyp.Meldung, eProtokollTyp.Status);

            oaNamenListe1.Add(name2);
						
						int		anz1 = bs1.GibAnzahlObjekte(name2);														// Anzahl in Quelle 1
						int		anz2 = bs2.GibAnzahlObjekte(name2);														// Anzahl in Quelle 2

            Umgebung.Melde(-1, name2.PadRight(respad + 1) + anz1.ToString().PadLeft(colw1) + gap + anz2.ToString().PadLeft(colw1), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
					}
				}
        
				// Remaining dataset-1 types are split into key tables and enumerations, conceptual
				// types and other types; removing each from oaall2 leaves oaall2 with the types
				// found only in dataset 2.
				foreach(string name1 in oaall1)
				{
					if (oaall2.Contains(name1))
						oaall2.Remove(name1);

					// Looked up with vers1, matching the dataset the name came from.
					Objektart  oa = Objektart.Gib(name1, vers1);

          Umgebung.Melde(-1, "Untersuche " + name1 + " ...", eMeldTyp.Meldung, eProtokollTyp.Status);

          if (oa.IstSchluesseltabelle() || oa.IstAufzaehlung())
					{
						tabListe.Add(name1);
					}
					else if (oa.IstKonzeptionell())
					{
						cnonList.Add(name1);
					}
					else
					{
            oaNamenListe2.Add(name1);
					}
					
					int anz1 = bs1.GibAnzahlObjekte(name1);															// Anzahl in Quelle 1
					int anz2 = bs2.GibAnzahlObjekte(name1);															// Anzahl in Quelle 2

          Umgebung.Melde(-1, name1.PadRight(respad + 1) + anz1.ToString().PadLeft(colw1) + gap + anz2.ToString().PadLeft(colw1), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				}
				
				// Trennlücke: die folgenden Objektarten werden aus dem zweiten Bestand gelesen
				oaNamenListe2.Add(gap);
				tabListe.Add(gap);
				cnonList.Add(gap);

				// Types only in dataset 2 follow the markers, so Sortiere reads their objects from
				// dataset 2 and their groups have Nach entries only.
				foreach(string name2 in oaall2)
				{
					Objektart  oa = Objektart.Gib(name2, vers2);

          Umgebung.Melde(-1, "Untersuche " + name2 + " ...", eMeldTyp.Meldung, eProtokollTyp.Status);

          if (oa.IstSchluesseltabelle() || oa.IstAufzaehlung())
					{
						tabListe.Add(name2);
					}
					else if (oa.IstKonzeptionell())
					{
						cnonList.Add(name2);
					}
					else
					{
            oaNamenListe2.Add(name2);
					}

					int anz1 = bs1.GibAnzahlObjekte(name2);														// Anzahl in Quelle 1
					int anz2 = bs2.GibAnzahlObjekte(name2);														// Anzahl in Quelle 2

          Umgebung.Melde(-1, name2.PadRight(respad + 1) + anz1.ToString().PadLeft(colw1) + gap + anz2.ToString().PadLeft(colw1), eMeldTyp.Meldung, eProtokollTyp.Protokoll);
				}
				
				// Vergleich durchführen...
        Umgebung.Melde(-1, "Bereite Vergleich der Datenbestände vor...", eMeldTyp.Meldung, eProtokollTyp.Status);

				// Lauflistenvariablen zurück-setzen
				if (mapEqual != null)
					mapEqual.Clear();
				// Sets the user attribute of every object in both datasets to zero; Sortiere's
				// second pass treats zero as not yet assigned, so this must precede the Sortiere
				// calls.
				Initialisiere(bs1);
				Initialisiere(bs2);
        
        Umgebung.Melde(-1, "Sortiere Fachobjekte...", eMeldTyp.Meldung, eProtokollTyp.Status);

				// Outer key is the pass digit followed by the type name, inner key the signature;
				// SortedList orders by these strings, so the report lists pass 0 first and pass 3
				// last regardless of call order. All passes use vers1 for type lookups, which the
				// version check allows.
				sListFobj = new SortedList<string, SortedList<string, Paar>>();

        // sortiere die Fachobjekte (Objektarten...)
        // 
        Sortiere("0", oaNamenListe1, gap, vers1, bs1, bs2);
        Sortiere("1", tabListe, gap, vers1, bs1, bs2);
        Sortiere("2", oaNamenListe2, gap, vers1, bs1, bs2);
        Sortiere("3", cnonList, gap, vers1, bs1, bs2);

        Umgebung.Melde(-1, "Bereite Vergleichsresultat auf...", eMeldTyp.Meldung, eProtokollTyp.Status);
        
        // Collects one header row per type and one row per signature group, shown at the end on
        // request.
        Vergleichsresultat	x = new Vergleichsresultat();

        // unterscheide Objekte bezüglich ihrer Existenz und weiterer übergeordneter Attribute
        //
        IEnumerator iter1 = sListFobj.GetEnumerator();

        while (iter1.MoveNext())
        {
          // Schlüssel: Durchlaufkennung ("0".."3") gefolgt vom Namen der Objektart
          string s0 = "";

          // Substring(1) drops the one-character pass digit, e.g. "2Abschnitt" gives "Abschnitt".
          string oaname = ((KeyValuePair<string, SortedList<string, Paar>>)iter1.Current).Key.Substring(1);
          Objektart  oa = Objektart.Gib(oaname, vers1);
          
          Umgebung.Melde(-1, "Bereite Vergleichsresultat auf... (" + oaname + ")", eMeldTyp.Meldung, eProtokollTyp.Status);

          string oaTxt;
          bool   tabelle = false;	// Aufzählung oder Schlüsseltabelle
          
          if (oa.IstAufzaehlung())
          {
            oaTxt = "Aufzählung ";
            tabelle = true;
          }
          else if (oa.IstSchluesseltabelle())
          {
            oaTxt = "Schlüsseltabelle ";
            tabelle = true;
          }
          else if (oa.IstKonzeptionell())
            oaTxt = "Konzeptionelle Objektart ";
          else
            oaTxt = "Objektart ";
          
          Umgebung.Melde(-1, "", eMeldTyp.Meldung, eProtokollTyp.Protokoll);
          Umgebung.Melde(-1, s0 + oaTxt + oaname, eMeldTyp.Meldung, eProtokollTyp.Protokoll);
          // Header row for the type: empty counts and comparison text, flag false, and the
          // Objektart passed along.
          x.Fülle(oaTxt + oaname, "", "", "", false, oa);

          IEnumerator iter2 = ((KeyValuePair<string, SortedList<string, Paar>>)iter1.Current).Value.GetEnumerator();
          // From here rows are indented by one space.
          s0 = " ";

          while (iter2.MoveNext())
					{
						string key = ((KeyValuePair<string, Paar>)iter2.Current).Key;
						Paar   paar = ((KeyValuePair<string, Paar>)iter2.Current).Value;
						Hashtable	tabVonC = paar.Von;					// Fachobjekte aus Bestand 1
						Hashtable	tabNachC = paar.Nach;				// Fachobjekte aus Bestand 2
						// A null table means no object of that signature on that side; the count
						// is then zero and no comparison runs.
						int cntVon = (tabVonC != null ? tabVonC.Count : 0);
            int cntNach = (tabNachC != null ? tabNachC.Count : 0);
            string cnt1 = cntVon.ToString().PadLeft(colw1);
						string cnt2 = cntNach.ToString().PadLeft(colw1);
						string c3 = "";
            
            // Keeps long signatures inside the column: with the one-space indent, keys up to 63
            // characters stay whole, longer ones keep their first 60 characters plus "...", so the
            // padded name part is always 64 characters before the counts.
            oaTxt = (s0 + (key.Length <= (respad - s0.Length)
              ? key : key.Substring(0, respad - 3 - s0.Length)
              + "...")).PadRight(respad) + " ";

            if (tabelle)			// Tabellenvergleich, wenn nur in einer vorhanden --> Ende
            {
              oaTxt += cnt1 + gap + cnt2;
            }
            else						// für andere Objektarten muss der Inhalt bestimmt werden
            {
              oaTxt += cnt1 + gap + cnt2;
            }

						// prüfe auf Übereinstimmung der vorhandenen Objekte untereinander
						if (cntVon > 0 && cntNach > 0)
						{
							// Wir müssen den Hashtable ins Array rammen, da Enumeratoren nicht rücksetzbar sind. :-(
							//
							Fachobjekt[]  vonFobj = new Fachobjekt[tabVonC.Values.Count];
							Fachobjekt[]  nachFobj = new Fachobjekt[tabNachC.Values.Count];
							
							tabVonC.Values.CopyTo(vonFobj, 0);
							Fachobjekt v = vonFobj[0];
							
							tabNachC.Values.CopyTo(nachFobj, 0);
							Fachobjekt n = nachFobj[0];
							
							int iVon = 0;
							int iNach = 0;
							bool	gleich = false;
							int	anz = 0;
							
							// First-fit matching: each non-null dataset-1 object is compared with
							// every remaining dataset-2 object; on a match both slots are nulled,
							// " (gleich)" is appended and the scan restarts at index 0. A
							// dataset-1 object with no match appends " (verschieden)". The loop
							// stops once a full pass finds no dataset-2 object left.
							while (iVon < vonFobj.Length)
							{
								v = vonFobj[iVon];
								if (v == null)
								{
									iVon++;
									continue;
								}
								for (iNach = 0; iNach < nachFobj.Length; iNach++)
								{
									n = nachFobj[iNach];
									if (n == null)
										continue;
									anz++;
									if (Vergleiche(v, n))
									{
										vonFobj[iVon] = null;
										nachFobj[iNach] = null;
										gleich = true;
										// neu beginnen ganz von vorn
										iVon = -1;
										break;
									}
								}
								// Example: Von {A, B}, Nach {A2}, A equal to A2: A matches and the
								// scan restarts, A is skipped, B finds no Nach object left, so anz
								// stays 0 and the loop ends with one " (gleich)". With Nach {C}
								// matching neither, both A and B append " (verschieden)".
								if (anz <= 0)					// alle Fobj abgearbeitet ?
									break;
								if (gleich)
								{
                  oaTxt += " (gleich)";
                  c3 += " (gleich)";
								}
								else
								{
                  oaTxt += " (verschieden)";
                  c3 += " (verschieden)";
								}
								
								// Initialisierung gemäß Teil vorheriger Schleife
								iVon = iVon + 1;
								iNach = 0;
								gleich = false;
								if (iVon == 0)
									anz = 0;
							}
						}
						
            // The last flag is true when some text says verschieden or no comparison ran, e.g. a
            // signature present only in dataset 1 gives empty c3 and true; text holding only "
            // (gleich)" gives false.
            x.Fülle(key, cntVon.ToString(), cntNach.ToString(), c3.Trim(), c3.IndexOf("versch") >= 0 || c3.Trim().Length == 0, null);
            Umgebung.Melde(-1, oaTxt, eMeldTyp.Meldung, eProtokollTyp.Protokoll);
          }
        }

        // The report opens only on Yes; No is the default button.
        if (OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Der Vergleich ist abgeschlossen. Das Protokoll enthält weitere Informationen. Wollen Sie das Resultat anschauen?", "Vergleichsresultat anzeigen?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.DialogResult.No) == System.Windows.Forms.DialogResult.Yes)
					x.ZeigeAn();
      }
      catch (Exception ex)
      {
        string msg = ex.Message;
        Umgebung.Melde(-1, "Der Vergleich wurde wegen eines Fehlers beendet: " + msg, eMeldTyp.Meldung, eProtokollTyp.Protokoll);
        OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Der Vergleich wurde wegen eines Fehlers beendet:\n" + msg, "Fehler", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.DialogResult.OK);
      }
      finally
      {
        // Clears the status line on every exit, including the early returns inside the try block.
        Umgebung.Melde(-1, "", eMeldTyp.Meldung, eProtokollTyp.Status);
      }

			return liste;
    } // FuehreAus

		/// <summary>
		/// Resets the user attribute of every object in the dataset to zero; a null dataset is
		/// ignored.
		/// </summary>
		void	Initialisiere(Datenbestand bestand)
		{
			if (bestand != null)
			{
				Enumerator iter = bestand.GibEnumerator();
				while (iter.MoveNext())
					((Fachobjekt)iter.Current).SetzeBenutzerattribut(0);
			}
		}
    
    /// <summary>Objektart unterdrücken ?<br/>
    /// Prüft Name und Schema der Objektart. Einige Schemata werden wegen
    /// ihres nicht so interessanten Inhaltes generell unterdrückt.<br/>
    /// Schlüsseltabelle wird generell nicht weggewischt.
    /// </summary>
    /// <param name="oa">Objektart</param>
    /// <returns>unterdrückt?</returns>
    bool Unterdrückt(Objektart oa)
    {
      // A null type counts as suppressed, so Sortiere skips it; key tables are kept before the
      // schema test, and any other type whose schema name contains either text is left out of
      // sorting.
      if (oa == null)
        return true;

      if (oa.IstSchluesseltabelle())
        return false;
      
      string schema = oa.GibSchemaname();

      if (schema.IndexOf("Geometrieschema") >= 0 || schema.IndexOf("direct_position") >= 0)
        return true;
      
      return false;
    }

    /// <summary>Fachobjekte der gegebenen Objektarten von Datenbestand bzw. Vergleichsdatenbestand holen
    /// und jeweils Paare "Von" "Nach" bilden. Folgende <i>passes</i> werden verwendet:
    /// - 0 für die gewählten Objektarten
    /// - 1 für Schlüsseltabellen und Aufzählungen
    /// - 2 für die übrigen Objektarten
    /// - 3 für Konzeptionelle Objektarten
    /// Objektarten vor der Trennlücke werden aus Bestand 1, danach aus Bestand 2 gelesen.
    /// </summary>
    /// <param name="gap">Trennlücke zwischen Listen</param>
    void Sortiere(string pass, List<string> oaNamenListe, string gap, Version v1, Datenbestand bestand1, Datenbestand bestand2)
    {
      // True while reading names before the gap marker; objects then come from bestand1,
      // afterwards from bestand2.
      bool vonBestand1 = true;

      // Liste der Objektarten durchgehen
      //
      foreach (string oaname in oaNamenListe)
      {
        if (oaname == gap)						// ab hier Objektarten aus Bestand 2
        {
          vonBestand1 = false;
          continue;
        }

        // Outer key of sListFobj, e.g. pass "1" and type "Abc" give "1Abc".
        string s = pass + oaname;
        Objektart oa = Objektart.Gib(oaname, v1);
        
        if (Unterdrückt(oa))
          continue;

        Umgebung.Melde(-1, "Sortiere Fachobjekte... (" + oaname + ")", eMeldTyp.Meldung, eProtokollTyp.Status);

        ArrayList oaList = new ArrayList();
        oaList.Add(oa);
        // A filter holding just this type restricts both enumerators to its objects.
        Objektartfilter filter = Objektartfilter.Erzeuge(oaList);
        
        Enumerator iterB1 = (
            vonBestand1
          ? bestand1.GibEnumerator(filter)
          : bestand2.GibEnumerator(filter)
          );
        
        while (iterB1.MoveNext())
        {
          Fachobjekt f = (Fachobjekt)iterB1.Current;
          string k = Signatur(f);
          
          // Objects with an empty signature are left out of the comparison.
          if (k.Length < 1)				// keine Signatur ?? --> Fachobjekt übergehen
            continue;

          SortedList<string, Paar>	slFobj = null;

          if (sListFobj.ContainsKey(s))
            slFobj = sListFobj[s];
          else
          {
            slFobj = new SortedList<string, Paar>();
            sListFobj.Add(s, slFobj);
          }

          Paar	pr = null;

          if (vonBestand1)
          {
            // falls das Fachobjekt in Bestand 2 seine gleiche Entsprechung
            // findet, so muss Paarweise nachgetragen werden,
            // ansonsten existiert das Fachobjekt in Bestand 2 nicht
            //
            bool gef = false;
            // Linear search of dataset 2 for the first object of this type with an equal
            // signature, computing each candidate's signature anew, so the cost grows with the
            // product of both object counts. Only the first hit is paired; further dataset-2
            // objects with that signature keep attribute zero for the second pass. An object
            // already paired can be hit again by another dataset-1 object with the same signature,
            // and Paar then keeps it once.
            Enumerator iterB2 = bestand2.GibEnumerator(filter);
            
            while (iterB2.MoveNext())
            {
              Fachobjekt fB2 = (Fachobjekt)iterB2.Current;
              string kB2 = Signatur(fB2);

              if (k == kB2)				// 1. Version: mit Signatur-Stringvergleich
              {
                if (slFobj.ContainsKey(k))
                {
                  pr = slFobj[k];
                  pr.AddVon(f);
                  pr.AddNach(fB2);
                }
                else
                {
                  pr = new Paar(f, fB2);
                  slFobj.Add(k, pr);
                }

                // beide verwertet, braucht nicht mehr betrachtet zu werden
                f.SetzeBenutzerattribut(4711);
                fB2.SetzeBenutzerattribut(4711);
               
                gef = true;
                break;
              }
            }

            // No partner: the object goes into Von only, or joins an existing group under the same
            // signature.
            if (!gef)
            {
              if (slFobj.ContainsKey(k))
              {
                pr = slFobj[k];
                pr.AddVon(f);
              }
              else
              {
                pr = new Paar(f, null);
                slFobj.Add(k, pr);
              }
              
              // Any non-zero value marks an object as assigned; only the zero test in the second
              // pass reads it.
              f.SetzeBenutzerattribut(4711);
            }
          } // if vonBestand1 
          else
          {
            // Types after the marker are read from dataset 2 only, so their objects go into Nach.
            if (slFobj.ContainsKey(k))
            {
              pr = slFobj[k];
              pr.AddNach(f);
            }
            else
            {
              pr = new Paar(null, f);
              slFobj.Add(k, pr);
            }

            f.SetzeBenutzerattribut(4711);                
          }
        }
            
      } // for Schleife oaListe
      
      // dann prüfe B2-Fachobjekte auf nicht vergebenes Attribut --> neues Paar schnüren
      //
      
      vonBestand1 = true;
      // Second pass, only over names before the marker: picks up dataset-2 objects still at zero,
      // because their signature had no dataset-1 match or another object with that signature was
      // paired first.
      foreach (string oaname in oaNamenListe)
      {
        if (oaname == gap)						// Objektarten aus Bestand 2 sind bereits erfasst
        {
          vonBestand1 = false;
          break;
        }

        string t = pass + oaname;
        Objektart oa = Objektart.Gib(oaname, v1);

        if (Unterdrückt(oa))
          continue;

        Umgebung.Melde(-1, "Sortiere Fachobjekte... (" + oaname + ")", eMeldTyp.Meldung, eProtokollTyp.Status);


        ArrayList  oaList = new ArrayList();
        oaList.Add(oa);
        Objektartfilter filter = Objektartfilter.Erzeuge(oaList);
        
        if (vonBestand1)
        {
          Enumerator iterB2 = bestand2.GibEnumerator(filter);
          while (iterB2.MoveNext())
          {
            Fachobjekt fB2 = (Fachobjekt)iterB2.Current;
            
            // The signature is not tested for emptiness here, so such objects are grouped under
            // the empty key.
            if (fB2.GibBenutzerattribut() == 0)	// dieses Fachobjekt nicht zugeordnet ?
            {
              string kB2 = Signatur(fB2);
              
              SortedList<string, Paar>	slFobj = null;
  
              if (sListFobj.ContainsKey(t))
                slFobj = sListFobj[t];
              else
              {
                slFobj = new SortedList<string, Paar>();
                sListFobj.Add(t, slFobj);
              }
              
              Paar	pr = null;

              // Joins a group from the first pass when the signature matches, so a group can hold
              // several objects on each side.
              if (slFobj.ContainsKey(kB2))
              {
                pr = slFobj[kB2];
                pr.AddNach(fB2);
              }
              else
              {
                pr = new Paar(null, fB2);
                slFobj.Add(kB2, pr);
              }
              
              fB2.SetzeBenutzerattribut(4711);
            }
          } // while
        } // if vonBestand1
      }
    }

    /// <summary>
    /// Looks up a cached result for the ordered pair (ident1, ident2): on a hit sets bRes and
    /// returns true, otherwise returns false and leaves bRes unchanged. The pair (ident2, ident1)
    /// is a separate entry.
    /// </summary>
    bool VergleichErfolgt(ulong ident1, ulong ident2, ref bool bRes)
    {
      Hashtable tabB2 = null;
      if (mapEqual != null && mapEqual.ContainsKey(ident1))
      {
        tabB2 = (Hashtable)mapEqual[ident1];
        if (tabB2.ContainsKey(ident2))
        {
          bRes = (bool)tabB2[ident2];
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Stores a result in the two-level table, creating it on first use; an existing entry for the
    /// pair is kept, so the first stored result stays.
    /// </summary>
    void VergleichErgebnis(ulong ident1, ulong ident2, bool bRes)
    {
      if (mapEqual == null)
        mapEqual = new Hashtable();

      Hashtable tabB2 = null;
      if (mapEqual.ContainsKey(ident1))
        tabB2 = (Hashtable)mapEqual[ident1];
      else
      {
        tabB2 = new Hashtable();
        mapEqual.Add(ident1, tabB2);
      }

      if (!tabB2.ContainsKey(ident2))
        tabB2.Add(ident2, bRes);
    }
    
    /// <summary>Prüft, ob zwei Fachobjekte identisch sind hinsichtlich ihrer Beschreibung
    /// mittels Enumerator, Eigenschaftsnamen und Werte.
    /// </summary>
    bool Vergleiche(Fachobjekt f1, Fachobjekt f2)
    {
      // Objects of different types are never equal, and CompareTo zero counts as equal without
      // looking at properties or the cache.
      if (f1 == null || f2 == null || f1.GibObjektart().CompareTo(f2.GibObjektart()) != 0)
        return false;
      if (f1.CompareTo(f2) == 0)
        return true;

      // 1. im Dictionary gespeichert?
      //
      bool            bRes = false;
      ulong           d1 = f1.GibIdentifizierer(),   d2 = f2.GibIdentifizierer();
  
      // A cached pair is answered without recursion; mapEqual is cleared at each run start, so
      // hits come from earlier comparisons in the same run.
      if (VergleichErfolgt(d1, d2, ref bRes))
        return bRes;

      // 2. mit Aufprallkontrolle vergleichen:
      // alle sind "gleich", bis ein Unterschied aufgetreten ist
      //
      Hashtable       cont = new Hashtable();
      // Each top-level comparison starts with an empty visited table, and its result is cached
      // afterwards so repeated comparisons of the same pair reuse it.
      Vergleiche(f1, f2, cont, ref bRes, 0);
      VergleichErgebnis(d1, d2, bRes);

      return bRes;
    }

    void Vergleiche(Fachobjekt f1, Fachobjekt f2, Hashtable visited, ref bool bRes, int depth)
    {
      // bRes starts false, so every early return below reports the objects as different; only a
      // matching Fachkennung or the end of the property loop sets it true.
      bRes = false;

      // Recursion deeper than 100 levels ends with different.
      if (depth > 100)
        return;

      if (f1 == null || f2 == null || f1.GibObjektart().CompareTo(f2.GibObjektart()) != 0)
        return;

      if (f1.CompareTo(f2) == 0)					// gleich! == keine weiteren Prüfungen
      {
        bRes = true;
        return;
      }

      // um (rekursive!) Endlosschleifen zu verhindern, werden die gerade
      // untersuchten Fachobjekte in der Tabelle "visited" vermerkt
      //
      ulong	d1 = f1.GibIdentifizierer();
      ulong  d2 = f2.GibIdentifizierer();
      // Both identifiers stay in visited while this pair is examined; a pair whose first object is
      // already on the current path returns different here, and callers treat a pair with both
      // identifiers present as equal without recursing, which ends cycles.
      if (visited.ContainsKey(d1))		// bereits untersucht!
        return;
      visited.Add(d1, d2);
      if (visited.ContainsKey(d2))		// bereits untersucht!
        return;
      visited.Add(d2, d1);

      // The finally block removes both identifiers again once the property checks end, including
      // every return inside the try.
      try   // für ordnungsgemäße Entfernung der Zyklus-Referenzen
      {
        // nach Schlüsselkriterien
        Objektart	oa = f1.GibObjektart();
        
        // At the top level the Fachkennung shortcut is skipped and properties are compared in
        // full; for nested objects, equal single-valued string Fachkennung values alone decide
        // equality.
        if (depth > 0 && oa.HatFachkennung())
        {
          AnyType	ff = f1.Gib("Fachkennung");
  
          if (!ff.IstUnbelegt() && ff.GibTyp() == eTyp.STRING && !ff.IstMehrwertig())
          {
            AnyType	sf = f2.Gib("Fachkennung");
            if (!sf.IstUnbelegt() && sf.GibTyp() == eTyp.STRING && !sf.IstMehrwertig())
            {
              string	str1 = ff.Gib<string>();
              string	str2 = sf.Gib<string>();
  
              if (str1 == str2)	
              {
                bRes = true;
                return;
              }
            }
          }
        }
        
        // sonst alle Eigenschaften durchturnen...
        foreach (string eistr in f1.GibEigenschaftsnamen())
        {
          Eigenschaft ei = Eigenschaft.Gib(eistr, oa);
          
          // Artificial, implicit and inverse properties are skipped, as in Signatur.
          if (ei.IstKuenstlich() || ei.IstImplizit() || ei.IstInvers()) // nicht möglich, bzw. Kreuzreferenz (Hindernis)
            continue;

          AnyType	a1 = f1.Gib(eistr);
          AnyType	a2 = f2.Gib(eistr);

          eTyp      t1 = a1.GibTyp();
          eTyp      t2 = a2.GibTyp();
  
          // Any mismatch in type, multi-value flag, order flag or element count ends with
          // different; geometry values are skipped and never make objects differ.
          if (t1 != t2)			// verschiedene Typen
            return;
          
          if (t1 == eTyp.GEO)
            continue;

          bool	unordered1 = a1.IstMehrwertig();
          bool	unordered2 = a2.IstMehrwertig();
          bool	geordnet1 = a1.IstGeordnet();
          bool	geordnet2 = a2.IstGeordnet();

          if (unordered1)
          {
            if (!unordered2 || geordnet1 != geordnet2)
              return;
          }
          else
          {
            if (unordered2)
              return;
          }

          if (a1.GibAnzahl() != a2.GibAnzahl())
            return;

          // Unordered multi-valued references: each element of a1 needs its own partner in a2,
          // found first-fit; fundList holds identifiers of a2 elements already used, so one a2
          // element cannot match two a1 elements. Example: a1 {P, Q}, a2 {Q2, P2}: P skips Q2 and
          // matches P2, then Q matches Q2.
          if (unordered1 && !geordnet1 && t1 == eTyp.OBJEKT)
          {
            // in wahllose Folge einordnen...
            //
            Enumerator	it1 = a1.GibEnumerator();
            List<ulong> fundList = new List<ulong>();
            while (!it1.IstBeendet())
            {
                Fachobjekt		sf1 = it1.GibObjekt<Fachobjekt>();
                ulong			identOf1 = sf1.GibIdentifizierer();
                Enumerator	it2 = a2.GibEnumerator();
                bool				fnd = false;
                while (!it2.IstBeendet())
                {
                    Fachobjekt	sf2 = it2.GibObjekt<Fachobjekt>();
                    ulong			identOf2 = sf2.GibIdentifizierer();

                    if (!fundList.Contains(identOf2))
                    {
                        bool	bOrdr = false;
    
                        if (!visited.ContainsKey(identOf1)
                            || !visited.ContainsKey(identOf2))
                        {
                            if (!VergleichErfolgt(identOf1, identOf2, ref bOrdr))
                            {
                                Vergleiche(sf1, sf2, visited, ref bOrdr, depth + 1);

                                // Nested results are cached only when Unterdrückt reports the
                                // nested object's type as suppressed.
                                if (Unterdrückt(sf1.GibObjektart()))
                                    VergleichErgebnis(identOf1, identOf2, bOrdr);
                            }
                        }
                        else
                            bOrdr = true;

									if (bOrdr)	// gefunden: nehme aus der Liste und breche den Inner-While-Schleifenlauf ab
									{
										fundList.Add(sf2.GibIdentifizierer());
										fnd = true;
										break;        
									}
                    }
									it2.Weiter();
                }
								
								// An a1 element without a partner makes the attributes different.
								if (!fnd)         // nichts gefunden
									return;

								it1.Weiter();
							} // while it1
						}
						else		// geordnete bzw. einwertige Attribute: elementweise vergleichen
						{
							Enumerator	it1 = a1.GibEnumerator();
							Enumerator	it2 = a2.GibEnumerator();
							bool				differt = false;
							// Tolerance for REAL and LREAL values comes from Umgebung; a
							// difference equal to or above it counts as different.
							double			epsilon = Umgebung.GibVergleichsgenauigkeit();
							while (!it1.IstBeendet())
							{
								if (t1 == eTyp.OBJEKT)
								{
									Fachobjekt sf1 = it1.GibObjekt<Fachobjekt>();
									Fachobjekt sf2 = it2.GibObjekt<Fachobjekt>();
                  ulong	identOf1 = sf1.GibIdentifizierer();
                  ulong identOf2 = sf2.GibIdentifizierer();

                  bool	bOrdr = false;
                  if (!visited.ContainsKey(identOf1)
                      || !visited.ContainsKey(identOf2))
                  {
                    if (!VergleichErfolgt(identOf1, identOf2, ref bOrdr))
                    {
                      Vergleiche(sf1, sf2, visited, ref bOrdr, depth + 1);

                      if (Unterdrückt(sf1.GibObjektart()))
                        VergleichErgebnis(identOf1, identOf2, bOrdr);
                    }
                  }
                  else
                    bOrdr = true;

									if (!bOrdr)
                    differt = true;
								}
								else if (t1 == eTyp.Real)
								{
									// REAL values are read as float; e.g. with tolerance 0.001,
									// 1.0 and 1.0005 are equal while 1.0 and 1.002 differ.
									float r1 = it1.GibObjekt<float>();
									double r1d = (double)r1;
									float r2 = it2.GibObjekt<float>();

									if (Math.Abs(r2 - r1d) >= epsilon)
										differt = true;
								}
								else if (t1 == eTyp.LREAL)
								{
									double l1 = it1.GibObjekt<double>();
									double l2 = it2.GibObjekt<double>();

									if (Math.Abs(l2 - l1) >= epsilon)
										differt = true;
                }
								else
								{
									// Other types compare the text of the whole attribute, at each
									// element step.
									string txt1 = a1.GibText();
									string txt2 = a2.GibText();
									if (txt1 != txt2)
                    differt = true;
                }
								
								if (differt)
									return;
								// Both enumerators advance together; equal element counts were
								// checked above.
								it1.Weiter();
								it2.Weiter();
							}
						} // else
					} // for
          
          // Reached only when no property differed.
          bRes = true;			// es bleiben dann alle identisch
				}
				finally
				{
            if (visited.ContainsKey(d1))
              visited.Remove(d1);
            if (visited.ContainsKey(d2))
              visited.Remove(d2);
			}
		}
    
    /// <summary>Bildet die Signatur des gegebenen Fachobjektes.<br/><br/>
    /// 
    /// Bei Objektarten mit Fachkennung ist dies die Fachkennung,<br/>
    /// bei Schlüsseltabellen und Aufzählungen die Liste der Kennungen und Langtexte,<br/>
    /// sonst die mit "|" getrennten Texte der Attribute;<br/>
    /// einzelne OBJEKT-Attribute werden als Signatur der Zielobjekte angesetzt, da diese in der Regel Teilobjekte sind.
    /// </summary>
    string Signatur(Fachobjekt f)
    {
      // Null gives the empty string, which Sortiere treats as no signature; each call starts its
      // own cycle table.
      if (f == null)
        return "";
      Hashtable cntrlMap = new Hashtable();
      return Signatur(f, cntrlMap);
    }

    string Signatur(Fachobjekt f, Hashtable cntrlMap)
    {
      // An object already visited in this signature contributes an empty string, which ends cycles
      // between references.
      if (f == null
          || cntrlMap.ContainsKey(f))
        return "";

      cntrlMap.Add(f, true);

      Objektart	oa = f.GibObjektart();
      string		sStr = "";
      string		kStr = "";
    
      // A single-valued string Fachkennung is the signature; one containing "?" is dropped and the
      // property texts below are used instead.
      if (oa.HatFachkennung())	// Klassen mit Fachkennung
      {
        AnyType	ff = f.Gib("Fachkennung");
        if (ff.GibTyp() == eTyp.STRING
          && ff.GibAnzahl() == 1
          && !ff.IstMehrwertig())
          kStr = ff.Gib<string>();
        if (kStr.IndexOf("?") >= 0)
          kStr = "";
      }
      else if (oa.IstSchluesseltabelle() || oa.IstAufzaehlung())	// Klassen mit (lokaler) Kennung
      {
        // Key tables and enumerations: identifiers and long texts joined by commas, integers plain
        // and strings in quotes, e.g. 3 and "A" give 3,"A". A filled value of another type still
        // adds a comma but no text.
        List<Eigenschaft>	eigenListe = new List<Eigenschaft>();
  
        // erst alle Keys sammeln, denn sonst wird die Aufzählung falsch eingeordnet
        foreach (string eigenName in f.GibEigenschaftsnamen())
        {
          Eigenschaft		ei = Eigenschaft.Gib(eigenName, oa);
          if (ei.IstKennung() || ei.IstLangtext())
            eigenListe.Add(ei);
        }
    
        // dann die Eigenschaften schreiben...
        foreach (Eigenschaft ei in eigenListe)
        {
          AnyType a = f.Gib(ei.GibName());

          if (!a.IstUnbelegt())
          {
            if (kStr.Length > 0)
              kStr += ",";

            switch (a.GibTyp())
            {
              case eTyp.INTEGER:		// Aufzählung/id
                kStr += a.Gib<int>().ToString();
                break;
              case eTyp.STRING:			// Key/name
                kStr = kStr + '"' + a.Gib<string>() +'"';
                break;
            } // switch
          }
        }
      }

      // A non-empty key string is the signature; otherwise it falls back to the property texts.
      if (kStr.Length > 0)							// Unterschied: Schlüssel
      {
        return kStr;
      }

      // Filled properties joined by "|", e.g. texts "A" and "12" give A|12; a single reference
      // adds the target's signature, several add count and association name, e.g. (3*Abc).
      foreach (string eistr in f.GibEigenschaftsnamen())
      {
        Eigenschaft	ei = Eigenschaft.Gib(eistr, oa);

        if (ei.IstKuenstlich() || ei.IstImplizit() || ei.IstInvers())	// keine Kreuzreferenz!
          continue;
    
        AnyType	a = f.Gib(eistr);
        
        if (!a.IstUnbelegt())
        {
          if (sStr.Length > 0)
            sStr += "|";

          if (a.GibTyp() == eTyp.OBJEKT)
          {
            int cnt = a.GibAnzahl();

            if (cnt == 1)
            {
              Enumerator e = a.GibEnumerator();

              while (e.MoveNext())
              {
                Fachobjekt rf = e.GibObjekt<Fachobjekt>();
                
                string	s0 = Signatur(rf, cntrlMap);
                
                // An empty nested signature, such as from a cycle, leaves only the separator added
                // before it.
                if (s0.Length > 0)
                  sStr += s0;
              }
            }
            else
            {
              Assoziation ass = ei.GibAssoziation();
              
              // mehrere Zielobjekte: nur Anzahl und Assoziation in die Signatur aufnehmen
              sStr = sStr + "(" + cnt.ToString() + "*" + ass.GibName() + ")";
            }
          }
          else
            sStr = sStr + a.GibText();
        }
      }

      return sStr;
    }


    /// <summary>
    /// Two-level cache: first identifier to a table of second identifier to bool; created on first
    /// store, cleared at the start of each FuehreAus run and shared by all Vergleiche calls.
    /// </summary>
    Hashtable					mapEqual;      // Buchhaltung für:  Bekanntes/ Bezüglich bereits Geprüftes
    /// <summary>
    /// Filled by Sortiere and read by FuehreAus; recreated at each run.
    /// </summary>
    SortedList<string, SortedList<string, Paar>>	sListFobj;  // sortierte Liste
  }

}
