/*
 * Supplies small building blocks for a desktop tool working on road-infrastructure datasets: a
 * reflection-based base class for navigator objects with type checks and property access by name,
 * a checkbox dialog that lists object types with counts and hands back the checked ones, a plugin
 * scan over assemblies, a static levelled log writer, and a borderless inline text editor laid
 * over a list cell. The dialog is filled first by one of its Fülle overloads, then shown with
 * ZeigeAn, and its Filter, Liste and Typen results are read afterwards; the Abgebrochen flag links
 * these steps. The log keeps one static writer, level and pending-message buffer, shared by every
 * Protokoll instance and by all static Schreibe calls. PluginFinder and the text editor both rely
 * on NavigatorObjekt.PrüfeTyp for their type tests.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using System.Diagnostics;
using System.Media;
using System.Linq;

using Oklabi_NET;
using Oklabi_NET_Forms;
namespace OKSTRAWerkzeug
{
	/// <summary>
	/// Basisklasse der Navigator-Objekte
	/// </summary>
	public abstract class NavigatorObjekt
	{
		/// <summary>
		/// der Typname als OKSTRA-Typ
		/// </summary>
		/// <returns>Klassenname</returns>
		public virtual string TypName
		{ get{ return GetType().Name; } }
		/// <summary>
		/// der Typ aus dem Typnamen
		/// </summary>
		/// <param name="t">Typname des OKSTRA-Objekts</param>
		/// <returns>Typ der NavigatorObjekt-Klasse</returns>
		public static Type GibTyp( string t ) { return Type.GetType("OKSTRAWerkzeug." + t); }
		/// <summary>
		/// der Typname als OKSTRA-Typ
		/// </summary>
		/// <param name="o">Objekt mit Typ</param>
		/// <returns>Klassenname des Objekts</returns>
		public static string GibOklabiTyp( object o )
		{
			// Objects outside the NavigatorObjekt hierarchy report their plain CLR class name;
			// navigator objects go through the virtual TypName, so a subclass can report a
			// different OKSTRA type name than its class name.
			if( !NavigatorObjekt.PrüfeTyp( o, typeof(NavigatorObjekt) ) ) return o.GetType().Name;
			return ((NavigatorObjekt) o).TypName;
		}
		/// <summary>
		/// der Typname als OKSTRA-Typ
		/// </summary>
		/// <param name="t">Typ, der Typname wird bestimmt</param>
		/// <returns>Klassenname des Typs</returns>
		public static string GibOklabiTyp( Type t )
		{
			// Unlike the object overload, types outside the hierarchy yield the
			// namespace-qualified FullName, e.g. System.String rather than String.
			if( t == typeof(NavigatorObjekt) || t.IsSubclassOf( typeof(NavigatorObjekt) ) ) return t.Name;
			return t.FullName;
		}

		/// <summary>
		/// prüft, ob der Typ des Objekts 'o' entweder typ ist, oder von typ abgeleitet ist
		/// </summary>
		/// <param name="o">Objekt, das Instanz von typ sein soll.</param>
		/// <param name="typ">Typ, zu dem das Objekt gehören soll.</param>
		/// <returns>false, falls das Objekt null ist, der Typ einen Fehler meldet oder die Objekttyp nicht zu typ passt.</returns>
		public static bool PrüfeTyp( object o, Type typ )
		{
			// A null object or null type gives false rather than an exception. The test is
			// equality or IsSubclassOf, which follows the class chain only, so an object whose
			// class merely implements an interface typ still gives false.
			if( o != null && typ != null )
			{
				Type testTyp = o.GetType();
				if( testTyp == typ || testTyp.IsSubclassOf(typ) ) return true;
			}
			return false;
		}

		/// <summary>
		/// prüft, ob der Typ 'testTyp' entweder typ 'typ' ist, oder von 'typ' abgeleitet ist
		/// </summary>
		/// <param name="testTyp">Typ, der gleich oder ein Abkömmling von 'typ' sein soll</param>
		/// <param name="typ">Typanforderung an den Typen</param>
		/// <returns>true, falls die Bedingung passt.</returns>
		public static bool PrüfeTyp( Type testTyp, Type typ )
		{
			if( testTyp != null && typ != null )
			{
				// Same rule as the object overload, applied to the type itself; e.g.
				// (typeof(Protokoll), typeof(NavigatorObjekt)) gives true, the reversed pair gives
				// false.
				if( testTyp == typ || testTyp.IsSubclassOf(typ) ) return true;
			}
			return false;
		}

		/// <summary>
		/// prüft, ob der Typ "this" entweder typ 'typ' ist, oder von 'typ' abgeleitet ist
		/// </summary>
		/// <param name="typ">Typanforderung an das Objekt</param>
		/// <returns>true, falls das Objekt (als Instanz der Klasse NavigatorObjekt) das Kriterium 'typ' erfüllt</returns>
		public bool PrüfeTyp( Type typ )
		{
			return PrüfeTyp( this, typ );
		}

		/// <summary>
		/// setzt einen Wert über die Reflektion in die Eigenschaft 'eigenschaft' des 'this'-Objekts
		/// </summary>
		/// <param name="eigenschaft">Eigenschaftdescriptor des 'this'-Objekts</param>
		/// <param name="obj">Wert, der in die Eigenschaft geschrieben werden soll</param>
		/// <returns>true falls alles geklappt hat.</returns>
		public bool Setze( PropertyInfo eigenschaft, object obj )
		{
			// A read-only property returns false and leaves the object unchanged; a value of the
			// wrong type makes SetValue throw instead of returning false.
			bool res = eigenschaft.CanWrite;
			if( res ) eigenschaft.SetValue( this, obj, null );
			return res;
		}

		/// <summary>
		/// setzt einen Wert über die Reflektion in die Eigenschaft 'eigenschaft' des 'this'-Objekts
		/// </summary>
		/// <param name="eigenschaft">Name der zu setztenden Eigenschaft</param>
		/// <param name="obj">Wert, der in die Eigenschaft geschrieben werden soll</param>
		/// <returns>true falls alles geklappt hat.</returns>
		public bool Setze( string eigenschaft, object obj )
		{
			// The property is looked up by name on the runtime type, so properties declared in
			// derived classes are found; after that it behaves like the PropertyInfo overload.
			PropertyInfo eigenschaftInfo = GetType().GetProperty(eigenschaft);
			bool res = eigenschaftInfo.CanWrite;
			if( res ) eigenschaftInfo.SetValue( this, obj, null );
			return res;
		}

		/// <summary>
		/// Gibt den Wert einer Eigenschaft zurück (falls sie existiert)
		/// </summary>
		/// <param name="eigenschaft">Name der gesuchten Eigenschaft</param>
		/// <returns>die Eigenschaft, Type.missing, falls die Eigenschaft nicht Gib-fähig ist.</returns>
		public object Gib( string eigenschaft )
		{
			PropertyInfo eigenschaftInfo = GetType().GetProperty(eigenschaft);

			// A missing property both shows a message box and returns Type.Missing, so callers
			// compare with Type.Missing to tell this apart from a property whose value is null.
			if( eigenschaftInfo == null )
			{
				OKSTRAWerkzeug.MessageBoxShow( "NavigatorObjekt: Gib(string ): Eigenschaft '" + eigenschaft + "' in Objekt '" + GetType().Name + "' existiert nicht!" );
				return Type.Missing;
			}
			// A write-only property also yields Type.Missing, but without the message.
			if( eigenschaftInfo.CanRead )
				return GetType().GetProperty(eigenschaft).GetValue( this, null );
			return Type.Missing;
		}
	}

	/// <summary>
	/// Liste der Objektarten eines OKSTRA-Datenbestands
	/// </summary>
	public class Objektartliste : NavigatorForm
	{
		/// <summary>
		/// Container
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Hauptanzeigebereich
		/// </summary>
		private System.Windows.Forms.Panel panelObjektartliste;
		/// <summary>
		/// Bereich mit den Anzeigespalten im Formular
		/// </summary>
		private System.Windows.Forms.Panel panelOben;
		/// <summary>
		/// Bereich für die Knöpfe im Formular
		/// </summary>
		private System.Windows.Forms.Panel panelKnöpfe;
		/// <summary>
		/// Knopf zum Wählen aller Objektarten im Datenbestand
		/// </summary>
		private System.Windows.Forms.Button buttonAlle;
		/// <summary>
		/// Knopf für den angedachten Nutzungszweck (zum Beispiel: Übergabe der angebbaren Objektarten an ein aufrufen DialogForm)
		/// </summary>
		private System.Windows.Forms.Button buttonWeiter;
		/// <summary>
		/// Knopf zum Entfernen aller Markierungen im Datenbestand
		/// </summary>
		private System.Windows.Forms.Button buttonNichts;
		/// <summary>
		/// Anzeigebereich der Objektarten
		/// </summary>
		private System.Windows.Forms.ListView listViewObjektarten;
		/// <summary>
		/// Anzeigespalte mit dem Namen der Objektartarten im Datenbestand
		/// </summary>
		private System.Windows.Forms.ColumnHeader oaName;
		/// <summary>
		/// Anzeigefeld mit der Anzahl der Exemplare einer Objektart im Datenbestand
		/// </summary>
		private System.Windows.Forms.ColumnHeader oaAnzahl;
		/// <summary>
		/// Knopf zum Beenden des Dialogs
		/// </summary>
		private System.Windows.Forms.Button buttonAbbrechen;

		/// <summary>
		/// Konstruktor mit Datenbestand
		/// </summary>
		/// <param name="bestand">Datenbestand, dessen Objektarten angezeigt werden sollen.</param>
		public Objektartliste( Datenbestand bestand )
		{
			// InitializeComponent must run before Fülle, because Fülle writes into
			// listViewObjektarten, which only exists after it.
			InitializeComponent();
			// Liste aufbauen
			Fülle(bestand,false);
		}
		/// <summary>
		/// Konstruktor mit Datenbestand
		/// </summary>
		/// <param name="bestand">Datenbestand, dessen Objektarten angezeigt werden sollen.</param>
		/// <param name="bFachID">falls true, werden nur Objektarten angezeigt, welche auch benutzerdefinierte Sachnummern zulassen.</param>
		public Objektartliste( Datenbestand bestand, bool bFachID )
		{
			InitializeComponent();
			// Liste aufbauen
			Fülle(bestand,bFachID);
		}
		/// <summary>
		/// Listenaufbau
		/// </summary>
		/// <param name="bestand">Datenbestand, dessen Objektarten angezeigt werden sollen.</param>
		public void Fülle( Datenbestand bestand )
		{
			Fülle(bestand,false);
		}

		/// <summary>
		/// Listenaufbau
		/// </summary>
		/// <param name="bestand">Datenbestand, dessen Objektarten angezeigt werden sollen.</param>
		/// <param name="bFachID">falls true, werden nur Objektarten angezeigt, welche auch benutzerdefinierte Sachnummern zulassen.
		/// hinweis: ... nur Klassen, welche Fachkennung haben</param>
		public void Fülle( Datenbestand bestand, bool bFachID )
		{
			// Clearing first lets the same dialog be refilled; with a null dataset the list stays
			// empty and only the flag at the end is set.
			listViewObjektarten.Items.Clear();
			if( bestand != null ) // sonst wurde nicht der Bestand gesetzt
			{
				Oklabi_NET.Version vsn = bestand.GibVersion();
				// Objektarten
				ArrayList oarten = bestand.GibObjektarten();
				// The modelling mode of the dataset's version decides which filter rule applies
				// when bFachID is set.
				eModellierung vmod = vsn.GibModellierung();                
				foreach( string oaname in oarten )
				{
					Objektart oa = Objektart.Gib(oaname,vsn);
					if( bFachID )
					{ // Ziel: Akzeptanz einer Sachnummer
						// With freely selectable attributes only types that have a Fachkennung
						// remain.
						if( vmod == eModellierung.wahlfreieAttribute )
						{
							if( !oa.HatFachkennung() ) continue; // akzeptiert nicht!
						}
						else if( vmod == eModellierung.eingeschraenkt )
						{
							// In the restricted mode symbols and the listed named types are kept
							// as well, e.g. 'Achse' stays even without a Fachkennung. In any other
							// mode no type is dropped.
							if( !oa.HatFachkennung() && !oa.IstSymbol()
								   && oaname != "Achse" && oaname != "Trasse" // besondere Ausnahmen ...
								   && oaname != "DGM" && oaname != "Querprofil"
								   && oaname != "allgemeines_Punktobjekt" && oaname != "allgemeines_Linienobjekt"
								   && oaname != "allgemeines_Flaechenobjekt"
							  ) continue;
						}
					}
					// Each row holds the name and the instance count as text; the Objektart goes
					// into Tag so that Filter and Liste can hand it back later.
					int anz = bestand.GibAnzahlObjekte( oaname );
					ListViewItem item = listViewObjektarten.Items.Add( new ListViewItem( new string[]{oaname,anz.ToString()} ) );
					string schema = oa.GibSchemaname(); // Schemanamen nicht angeben, falls Schema das Wort
					// 'Allgemeine_Geometrieobjekte' oder 'Geometrieschema' enthält, oder falls der Objektartname 'direct_position' enthält!
					// Auch die Schlüsseltabellen und Objektarten mit der Eigenschaft 'konzeptionell = true' sind default deaktiviert
					bool präselektion = bFachID ||
										(
										   !oa.IstSchluesseltabelle() && !oa.IstKonzeptionell()
										   && schema.IndexOf( "Allgemeine_Geometrieobjekte" ) < 0
										   && schema.IndexOf( "Geometrieschema" ) < 0
										   && oaname.IndexOf("direct_position") < 0
										);
					// With bFachID every row that passed the mode filter starts checked, so the
					// preselection rule only matters for the normal listing.
					item.Checked = präselektion;
					item.Tag = oa;
				}
			}
			// Abgebrochen stays true after filling, so Filter returns null and Liste and Typen
			// come back empty until ZeigeAn clears the flag.
			Abgebrochen = true;
		}

		/// <summary>
		/// Listenaufbau
		/// </summary>
		/// <param name="konverter">Objekt, das die Objektarten enthält; vor allem, die Aufträge, es zu übertragen.</param>
		public void Fülle( EingabeKonverter konverter )
		{
			listViewObjektarten.Items.Clear();
			if( konverter != null ) // sonst wurde nicht der Bestand gesetzt
			{
				// Unlike the dataset overload, every type the converter reports is listed and
				// checked, with no mode filter and no preselection rule.
				Oklabi_NET.Version vsn = konverter.GibVersion();
				// Objektarten
				foreach( string oaname in konverter.GibObjektarten() )
				{
					Objektart oa = Objektart.Gib(oaname,vsn);
					int anz = konverter.GibAnzahlObjekte( oaname );
					ListViewItem item = listViewObjektarten.Items.Add( new ListViewItem( new string[]{oaname,anz.ToString()} ) );
					item.Checked = true;
					item.Tag = oa;
				}
			}
			// Same flag as in the dataset overload: results stay unavailable until the dialog is
			// shown.
			Abgebrochen = true;
		}

		/// <summary>
		/// Listenaufbau
		/// </summary>
		/// <param name="file">Datei, die Objektarten enthält; vor allem, die Aufträge, es zu übertragen.</param>
		/// <param name="vsn">Version, welcher die Objektart entnommen werden soll</param>
		public void Fülle( string file, Oklabi_NET.Version vsn )
		{
			listViewObjektarten.Items.Clear();
			// A missing file leaves the list empty; the flag at the end is cleared either way.
			FileInfo fInfo = new FileInfo( file );
			if( fInfo.Exists )
			{ // InfoDaX-Datei öffnen und nach Featuretyp-Abschnitt schauen ...
				System.Xml.XmlReader xr = System.Xml.XmlReader.Create( new FileStream(file, FileMode.Open, FileAccess.Read ) );
				// istFeatureType marks that a FeatureType element was opened, so only the next
				// Name element is taken as a type name; Name elements elsewhere are ignored.
				bool istFeatureType = false;
				// zeigeSie records names already added, so a type that appears twice in the file
				// gets a single row.
				Hashtable zeigeSie = new Hashtable();

				while( xr.Read() )
				{
					switch( xr.NodeType )
					{
						case System.Xml.XmlNodeType.Element:
							switch(xr.Name)
							{
								case "FeatureType": istFeatureType = true; break;
								case "Name": 
									if(istFeatureType)
									{
										// MoveToContent and ReadString return the text inside the
										// Name element, which becomes the type name.
										xr.MoveToContent();
										string name = xr.ReadString();
										istFeatureType = false; // Tag sonstwie nach Inhalt ...
										if( !zeigeSie.ContainsKey(name) )
										{
											Objektart oa = Objektart.Gib(name,vsn);
											// The file carries no instance counts, so the count
											// column holds a blank.
											ListViewItem item = listViewObjektarten.Items.Add( new ListViewItem( new string[]{name," "} ) );
											item.Checked = true;
											item.Tag = oa;
											zeigeSie[name] = oa;
										}
									}
									break;
							}
							break;
					}
				}
			}
			// Here the flag is cleared at once, so the checked types are readable from Filter,
			// Liste and Typen even if the dialog is never shown.
			Abgebrochen = false;
		}

		/// <summary>
		/// Anzahl der Objektarten
		/// </summary>
		/// <returns></returns>
		public int AnzahlObjektarten { get { return listViewObjektarten.Items.Count; } }
		/// <summary>
		/// die in der Anzeige selektierten Objekarten bzw. Typen
		/// </summary>
		public Objektartfilter Filter
		{
			get
			{
				// Null means cancelled or nothing listed; if rows exist but none is checked, an
				// empty filter is returned instead.
				if( Abgebrochen || listViewObjektarten.Items.Count == 0 ) return null;
				Objektartfilter filter = new Objektartfilter();
				foreach( ListViewItem oa in listViewObjektarten.Items )
					if( oa.Checked ) filter.FuegeHinzu( oa.Tag as Objektart );
				return filter;
			}
		}
		/// <summary>
		/// die in der Anzeige selektierten Objekarten
		/// </summary>
		/// <returns>eine Liste der markierten Objektarten.</returns>
		public ArrayList Liste
		{
			get
			{
				ArrayList liste = new ArrayList();
				// Returns an empty list rather than null in the cancelled or empty case; entries
				// are the Objektart objects kept in each row's Tag.
				if( !Abgebrochen && listViewObjektarten.Items.Count > 0 )
					foreach( ListViewItem oa in listViewObjektarten.Items )
						if( oa.Checked ) liste.Add(oa.Tag as Objektart );
				return liste;
			}
		}

		/// <summary>
		/// die selektierten Objektarten mit Namen
		/// </summary>
		/// <returns>Die Objektarten in einer Liste</returns>
		public string Typen
		{
			get
			{
				// Names come from the first column and are joined with a leading comma that is cut
				// off at the end, e.g. checked rows Achse and DGM give 'Achse,DGM'. With nothing
				// checked the result is an empty string.
				string typenliste = "";
				if( !Abgebrochen && listViewObjektarten.Items.Count > 0 )
					foreach( ListViewItem oa in listViewObjektarten.Items )
						if( oa.Checked ) typenliste += "," + oa.Text;
				return typenliste.Length > 0 ? typenliste.Substring(1) : typenliste;
			}
		}

		/// <summary>
		/// Dialog anzeigen
		/// </summary>
		public void ZeigeAn() // ShowDialog ist nicht virtual ...
		{
			// Both flags are cleared before the modal dialog runs, so the results depend only on
			// how the user leaves it: Weiter keeps Abgebrochen false, Abbruch sets it true.
			Abgebrochen = false; Geschlossen = false;
			this.ShowDialog();
		}
		/// <summary>
		/// Formular schließen, Markierung übernehmen
		/// </summary>
		private void buttonWeiter_Click(object sender, System.EventArgs e)
		{
			// Abgebrochen is set before Schließe so that the caller, reading Filter after
			// ShowDialog returns, receives the checked selection.
			Abgebrochen = false;
			Schließe( sender, e ); // andere Navigator-Forms brauchen das ...
		}

		/// <summary>
		/// alle Markierungen entfernen
		/// </summary>
		private void buttonNichts_Click(object sender, System.EventArgs e)
		{
			// Only the check marks change; rows and their Tag objects stay as filled.
			foreach( ListViewItem x in listViewObjektarten.Items ) x.Checked = false;
		}

		/// <summary>
		/// alle Elemente markieren
		/// </summary>
		private void buttonAlle_Click(object sender, System.EventArgs e)
		{
			foreach( ListViewItem x in listViewObjektarten.Items ) x.Checked = true;
		}
		
		/// <summary>
		/// Formular schließen, Aktion abbrechen
		/// </summary>
		private void buttonAbbrechen_Click(object sender, EventArgs e)
		{
			// Setting Abgebrochen makes Filter return null and Liste and Typen empty for the
			// caller.
			Abgebrochen = true;
			Schließe( sender, e ); // andere Navigator-Forms brauchen das ...
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Designer generierter Code
		/// <summary>
		/// Designer nutzt diese Funktion, um die Komponenten zu initialisieren
		/// </summary>
		private void InitializeComponent()
		{
			this.panelObjektartliste = new System.Windows.Forms.Panel();
			this.panelOben = new System.Windows.Forms.Panel();
			this.listViewObjektarten = new System.Windows.Forms.ListView();
			this.oaName = new System.Windows.Forms.ColumnHeader();
			this.oaAnzahl = new System.Windows.Forms.ColumnHeader();
			this.panelKnöpfe = new System.Windows.Forms.Panel();
			this.buttonAbbrechen = new System.Windows.Forms.Button();
			this.buttonWeiter = new System.Windows.Forms.Button();
			this.buttonNichts = new System.Windows.Forms.Button();
			this.buttonAlle = new System.Windows.Forms.Button();
			this.panelObjektartliste.SuspendLayout();
			this.panelOben.SuspendLayout();
			this.panelKnöpfe.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelObjektartliste
			// 
			this.panelObjektartliste.Controls.Add(this.panelOben);
			this.panelObjektartliste.Controls.Add(this.panelKnöpfe);
			this.panelObjektartliste.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelObjektartliste.Location = new System.Drawing.Point(0, 0);
			this.panelObjektartliste.Name = "panelObjektartliste";
			this.panelObjektartliste.Size = new System.Drawing.Size(292, 273);
			this.panelObjektartliste.TabIndex = 0;
			// 
			// panelOben
			// 
			this.panelOben.Controls.Add(this.listViewObjektarten);
			this.panelOben.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelOben.Location = new System.Drawing.Point(0, 0);
			this.panelOben.Name = "panelOben";
			this.panelOben.Size = new System.Drawing.Size(292, 230);
			this.panelOben.TabIndex = 1;
			// 
			// listViewObjektarten
			// 
			this.listViewObjektarten.CheckBoxes = true;
			this.listViewObjektarten.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.oaName,
            this.oaAnzahl});
			this.listViewObjektarten.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewObjektarten.FullRowSelect = true;
			this.listViewObjektarten.GridLines = true;
			this.listViewObjektarten.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewObjektarten.Location = new System.Drawing.Point(0, 0);
			this.listViewObjektarten.Name = "listViewObjektarten";
			this.listViewObjektarten.Size = new System.Drawing.Size(292, 230);
			this.listViewObjektarten.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewObjektarten.TabIndex = 0;
			this.listViewObjektarten.UseCompatibleStateImageBehavior = false;
			this.listViewObjektarten.View = System.Windows.Forms.View.Details;
			// 
			// oaName
			// 
			this.oaName.Text = "Objektartname";
			this.oaName.Width = 221;
			// 
			// oaAnzahl
			// 
			this.oaAnzahl.Text = "Anzahl";
			// 
			// panelKnöpfe
			// 
			this.panelKnöpfe.Controls.Add(this.buttonAbbrechen);
			this.panelKnöpfe.Controls.Add(this.buttonWeiter);
			this.panelKnöpfe.Controls.Add(this.buttonNichts);
			this.panelKnöpfe.Controls.Add(this.buttonAlle);
			this.panelKnöpfe.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelKnöpfe.Location = new System.Drawing.Point(0, 230);
			this.panelKnöpfe.Name = "panelKnöpfe";
			this.panelKnöpfe.Size = new System.Drawing.Size(292, 43);
			this.panelKnöpfe.TabIndex = 0;
			// 
			// buttonAbbrechen
			// 
			this.buttonAbbrechen.Location = new System.Drawing.Point(220, 3);
			this.buttonAbbrechen.Name = "buttonAbbrechen";
			this.buttonAbbrechen.Size = new System.Drawing.Size(68, 36);
			this.buttonAbbrechen.TabIndex = 3;
			this.buttonAbbrechen.Text = "Abbruch";
			this.navigatorFormTip.SetToolTip(this.buttonAbbrechen, "Dialog ohne weitere Aktion beenden");
			this.buttonAbbrechen.UseVisualStyleBackColor = true;
			this.buttonAbbrechen.Click += new System.EventHandler(this.buttonAbbrechen_Click);
			// 
			// buttonWeiter
			// 
			this.buttonWeiter.Location = new System.Drawing.Point(148, 3);
			this.buttonWeiter.Name = "buttonWeiter";
			this.buttonWeiter.Size = new System.Drawing.Size(68, 36);
			this.buttonWeiter.TabIndex = 2;
			this.buttonWeiter.Text = "Weiter";
			this.navigatorFormTip.SetToolTip(this.buttonWeiter, "Dialog schließen, Aktion fortsetzen");
			this.buttonWeiter.UseVisualStyleBackColor = true;
			this.buttonWeiter.Click += new System.EventHandler(this.buttonWeiter_Click);
			// 
			// buttonNichts
			// 
			this.buttonNichts.Location = new System.Drawing.Point(76, 3);
			this.buttonNichts.Name = "buttonNichts";
			this.buttonNichts.Size = new System.Drawing.Size(68, 36);
			this.buttonNichts.TabIndex = 1;
			this.buttonNichts.Text = "Nichts wählen";
			this.navigatorFormTip.SetToolTip(this.buttonNichts, "Alle Markierungen entfernen");
			this.buttonNichts.UseVisualStyleBackColor = true;
			this.buttonNichts.Click += new System.EventHandler(this.buttonNichts_Click);
			// 
			// buttonAlle
			// 
			this.buttonAlle.Location = new System.Drawing.Point(4, 3);
			this.buttonAlle.Name = "buttonAlle";
			this.hilfeAnbieter.SetShowHelp(this.buttonAlle, false);
			this.buttonAlle.Size = new System.Drawing.Size(68, 36);
			this.buttonAlle.TabIndex = 0;
			this.buttonAlle.Text = "Alle wählen";
			this.navigatorFormTip.SetToolTip(this.buttonAlle, "Alle Objektarten markieren");
			this.buttonAlle.UseVisualStyleBackColor = true;
			this.buttonAlle.Click += new System.EventHandler(this.buttonAlle_Click);
			// 
			// Objektartliste
			// 
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.panelObjektartliste);
			this.MinimumSize = new System.Drawing.Size(300, 307);
			this.Name = "Objektartliste";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Objektartliste";
			this.panelObjektartliste.ResumeLayout(false);
			this.panelOben.ResumeLayout(false);
			this.panelKnöpfe.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
	/// <summary>
	/// Öffnet assemblies mit Plugins und entnimmt die plugin-Objekte
	/// </summary>
	public class PluginFinder
	{
		/// <summary>
		/// Liste der assemblies
		/// </summary>
		private ArrayList assemblies;
		/// <summary>
		/// Der Konstruktor nimmt alle geladenen Assemblies der laufenden Funktion.
		/// </summary>
		public PluginFinder()
		{
			// Takes a snapshot of the assemblies loaded at construction time; assemblies loaded
			// later are not searched by this instance.
			assemblies = new ArrayList();
			foreach( Assembly assy in AppDomain.CurrentDomain.GetAssemblies() )
				assemblies.Add(assy);
		}
		/// <summary>
		/// der Konstruktor übernimmt alle Assemblies aus der Liste
		/// </summary>
		/// <param name="liste">Liste der assemblies</param>
		public PluginFinder( ArrayList liste )
		{
			// Only entries whose runtime type is Assembly or derived from it are kept, so other
			// objects in the list are skipped without notice.
			assemblies = new ArrayList();
			if( liste != null && liste.Count > 0 )
			{
				foreach( object assy in liste )
					if( NavigatorObjekt.PrüfeTyp(assy,typeof(Assembly)) )
						assemblies.Add(assy);
			}
		}

		/// <summary>
		/// sucht in allen Assemblies nach Plugins, die das Member 'name' besitzen
		/// </summary>
		/// <param name="name">Name des Members, nach dem gesucht wird</param>
		/// <returns>Gruppen (z.B. Pläne, Listen, Abbildungen, etc.) mit Funktionslisten</returns>
		public Hashtable GibPlugins( string name )
		{
			// The result maps each plugin Gruppe value to an ArrayList of PluginDescription
			// entries, one per matching member.
			Hashtable ergebnis = new Hashtable();
			Type iPlugin = typeof(OKSTRAPlugin.IPlugin);
			foreach( Assembly x in assemblies )
			{
				foreach( Type t in x.GetTypes() ) // Abfrage des/der Typen in den assemblies
				{ // Typen, welche die Schnittstelle OKSTRAPlugin.IPlugin implementieren
					TypeFilter interfaceFilter = new TypeFilter(InterfaceFilter);

					// FindInterfaces returns every interface the type implements, including
					// inherited ones, and InterfaceFilter keeps IPlugin; only types with a match
					// are examined further.
					if( t.FindInterfaces(interfaceFilter, iPlugin).Length > 0 )
					{
						// GetMember returns all public members with that name, so overloaded
						// methods give several entries, and each entry creates its own plugin
						// instance below.
						MemberInfo[] members = t.GetMember( name ); // der Name der Funktion, nach welcher sofort gefragt wird ...
						foreach( MemberInfo member in members )
						{ // Funktionsname gefunden
							try
							{
								OKSTRAPlugin.IPlugin iPlugObjekt = null;
								// Types without a public parameterless constructor are skipped;
								// exceptions from the constructor or from reading Gruppe are
								// caught and that member is dropped.
								ConstructorInfo erzeugung = t.GetConstructor( new Type[]{} ); // parameterloser Konstruktor
								if( erzeugung != null )
									iPlugObjekt = (OKSTRAPlugin.IPlugin) erzeugung.Invoke( new object[]{} );

								if( iPlugObjekt != null )
								{
									// The group list is created on first use, so plugins sharing a
									// Gruppe value end up in the same list.
									ArrayList gruppe = (ArrayList) ergebnis[iPlugObjekt.Gruppe];
									if( gruppe == null )
									{
										gruppe = new ArrayList();
										ergebnis.Add( iPlugObjekt.Gruppe, gruppe );
									}
									gruppe.Add( new OKSTRAPlugin.PluginDescription( member, iPlugObjekt ) );
								}
								
							}
							catch( Exception e ) // nur zum debuggen weiterer Anwendungen ...
							{ string s = e.Message; }
						}
					}

				}
			}
			return ergebnis;
		}

		/// <summary>
		/// Filter für die Suche nach der Quellklasse
		/// </summary>
		/// <param name="typeObj">der Typ der vorliegenden Klasse</param>
		/// <param name="criteriaObj">das zu prüfende Kriterium</param>
		/// <returns>true falls Typgleichheit im Sinne von NavigatorObjekt.PrüfeTyp(typeObj, (Type) criteriaObj);</returns>
		public static bool InterfaceFilter(Type typeObj, Object criteriaObj)
		{
			// criteriaObj must be a Type; the test is equality or subclassing, as in PrüfeTyp.
			if( NavigatorObjekt.PrüfeTyp( typeObj, (Type) criteriaObj ) ) return true;
			return false;
		}
	}

	/// <summary>
	/// Das Schreiben des Protokolls
	/// </summary>
	public class Protokoll : NavigatorObjekt
	{
		/// <summary>
		/// der mögliche Wert für die logging-Ebene
		/// </summary>
		public enum Ebene {
			/// <summary>
			/// nur tödliche Implementierungsfehler schreiben
			/// </summary>
			Implementierungsfehler = 0,
			/// <summary>
			/// nur unmittelbare Programmfehler schreiben
			/// </summary>
			KritischerFehler = 1,
			/// <summary>
			/// es wird auch die Fehlerbehandlung mit geschrieben
			/// </summary>
			Fehler = 2,
			/// <summary>
			/// es wird auch eine Warnung zu störenden Situationen geschrieben
			/// </summary>
			Warnung = 3,
			/// <summary>
			/// es wird auch eine Information zu problematischen Programmverläufen geschrieben
			/// </summary>
			Info = 4,
			/// <summary>
			/// es werden alle Statusmeldungen geschrieben
			/// </summary>
			Meldung = 5,
			/// <summary>
			/// es werden Debugvariablen ausgegeben
			/// </summary>
			Debug = 6,
			/// <summary>
			/// es werden Debugvariablen und weiteres ausgegeben
			/// </summary>
			DebugExtrem = 7,
			/// <summary>
			/// es werden Debugvariablen und noch mehr ausgegeben
			/// </summary>
			DebugExtrem2 = 8,
			/// <summary>
			/// es wird so richtig viel ausgegeben (wie auch noch Zustände der Datenobjekte)
			/// </summary>
			DebugExtrem3 = 9,
			/// <summary>
			/// es werden alle Meldungen auf die Konsole ausgegeben (Handle 1 KONOUT$)
			/// </summary>
			DebugKonsole = 10,
			NurDatei = Fehler
		}
		/// <summary>
		/// Datei für der Protokoll
		/// </summary>
		static StreamWriter protokoll;
		/// <summary>
		/// Name des Protokolls
		/// </summary>
		static string logdatei = "";
		/// <summary>
		/// Kennzeichen, ob gerade die Warnung zur Größe des Protokolls angezeigt wird
		/// </summary>
		static bool logdateiGröße = false;
		/// <summary>
		/// Meldungen, die vor dem Öffnen der Datei aufgelaufen sind
		/// </summary>
		static string meldungen = "";
		/// <summary>
		/// Name des Protokolls
		/// </summary>
		public static string Datei { get { return logdatei == null ? "" : logdatei; } }
		/// <summary>
		/// Ebene, auf der protokoliert werden soll
		/// </summary>
		static Ebene ebene;
		/// <summary>
		/// Ebene, auf der protokoliert werden soll
		/// </summary>
		public static Ebene GlobaleEbene { get { return ebene; } }
		/// <summary>
		/// Ebene, auf der protokolliert werden soll
		/// </summary>
		/// <param name="ebene">die Ebene zum Nutzen des Logs</param>
		public static void SetzeEbene( Ebene ebene )
		{
			// Only a real change is logged; the note uses the critical level, so it is written for
			// every new level except Implementierungsfehler.
			if( Protokoll.ebene != ebene )
			{
				Protokoll.ebene = ebene;
				Schreibe( "Der 'Loglevel' (für Ausgaben) wurde gesetzt auf '" + ebene.ToString() + "'." );
			}
		}
		/// <summary>
		/// Anzahl der Schreibfehler
		/// </summary>
		static int fehleranzahl = 0;
		/// <summary>
		/// maximale Anzahl der Schreibfehler, bevor der Versuch aufgegeben wird
		/// </summary>
		const int maximaleFehleranzahl = 10;

		/// <summary>
		/// Konstruktor mit der Loggingebene Info
		/// </summary>
		public Protokoll() { SetzeEbene(Ebene.Info); }
		/// <summary>
		/// Konstruktor mit einer speziellen Loggingebene
		/// </summary>
		/// <param name="ebene">Loggingebene</param>
		public Protokoll( Ebene ebene ) { SetzeEbene(ebene); }
		/// <summary>
		/// Destruktor schließt das Protokoll
		/// </summary>
		~Protokoll() { SchließeDatei(); }

		/// <summary>
		/// legt die zu schreibende Datei mit Protokoll fest
		/// </summary>
		/// <param name="datei">Adresse der Datei</param>
		/// <returns>true, falls die Datei problemlos geöffnet wird</returns>
		public bool ÖffneDatei( string datei )
		{
			// The name is stored even when opening fails, so later Schreibe calls retry opening
			// the same file until the error limit is reached.
			logdatei = datei;
			string meldung = "";
			if( !Öffne( ref meldung ) )
			{
				Fehlermeldung.Warnung( "Die Protokolldatei konnte nicht geöffnet werden!\n" + meldung );
				return false;
			}
			return true;
		}

		/// <summary>
		/// beendet den Datenstrom der Protokolldatei
		/// </summary>
		public void SchließeDatei()
		{
			// Errors on flush or close are swallowed and the writer is dropped in any case;
			// because the writer is static, finalizing any instance closes the log for all
			// callers, and the next Schreibe reopens it.
			if( protokoll != null )
				try
				{
					protokoll.Flush();
					protokoll.Close();
				}
				catch( Exception e ) { e.GetType(); }
				finally { protokoll = null; }
		}

		/// <summary>
		/// schreibt etwas in die Protokolldatei
		/// </summary>
		/// <param name="meldung">Erlebnis</param>
		/// <param name="ebene">wenn höher als die ProtokollEbene, dann wird der Eintrag nicht geschrieben</param>
		/// <param name="objekt">NavigatorObjekt, das die Meldung bedingt; null, falls nicht vorhanden</param>
		public static void Schreibe( string meldung, Ebene ebene, object objekt)
		{
			// Entries above the global level are dropped, e.g. with Info (4) a Debug (6) message
			// is skipped while a Warnung (3) message is written.
			if( ebene > GlobaleEbene ) return;
			string objektinfo = "";
			if( objekt != null )
			{
				// For an object the entry starts with its class name, the type GUID at
				// DebugExtrem3 and above, and the value of a readable OID property if one exists,
				// then an indented line break.
				Type t = objekt.GetType();
				objektinfo = t.Name;
				if( ebene >= Ebene.DebugExtrem3 ) objektinfo += ", GUID=" + t.GUID.ToString();
				PropertyInfo oidInfo = t.GetProperty("OID");
				if( oidInfo != null && oidInfo.CanRead )
				    objektinfo += ", OID=" + oidInfo.GetValue( objekt, null );
				objektinfo += ":" + NeueZeile;
			}
			// Critical errors and DebugKonsole entries also go to the console, even when no log
			// file is open.
			if( ebene == Ebene.DebugKonsole || ebene == Ebene.KritischerFehler )
				Console.WriteLine(meldung + objektinfo);
			string msg = "[" + DateTime.Now.ToString() + "]\t";
			msg += objektinfo;
			msg += meldung;
			// While no writer is open, each call tries to open one; failed opens raise
			// fehleranzahl, so a failing file is retried at most ten times in total.
			if( protokoll == null && fehleranzahl < maximaleFehleranzahl )
			{	// ggf. versuchen, die Datei zu öffnen ...
				string fehlermeldung = "";
				Öffne( ref fehlermeldung );
			}
			// Anschlag abfragen ...
			string neueZeile = "&%$$%&";
			if( protokoll == null )
			{
				// Without a writer the entry is only buffered; nothing reaches the file until a
				// later call manages to open it.
				meldungen += neueZeile + msg;
				return;
			}
			// Buffered entries are written ahead of the current one in a single WriteLine, e.g.
			// two entries buffered before the file opened come out as two lines before the new
			// one.
			msg = (meldungen + (meldungen.Length > 0 ? neueZeile : "" ) + msg).Replace( neueZeile, protokoll.NewLine );
			try
			{
				protokoll.WriteLine(msg);
				protokoll.Flush();
				// The buffer is cleared only after a successful write, so after a failure the
				// buffered entries are tried again with the next message.
				meldungen = "";
			}
			catch( Exception e )
			{
				Console.WriteLine( "Fehler beim Schreiben in die Protokolldatei: " + e.ToString() );
				Console.WriteLine( "Die Fehlermeldung lautete: " );
				Console.WriteLine( msg );
				fehleranzahl++;
				// On the tenth failure the writer is dropped; since fehleranzahl is no longer
				// below the limit, Schreibe never tries to reopen, and later entries only
				// accumulate in the buffer.
				if( fehleranzahl == maximaleFehleranzahl )
				{
					Console.WriteLine( "Es wurde die maximale Anzahl von Fehlern  beim Versuch in die Protokolldatei zu schreiben erreicht. Es erfolgen ab jetzt keine Ausgaben mehr in die Protokolldatei." );
					protokoll = null;
				}
			}
		}

		/// <summary>
		/// schreibt etwas in die Protokolldatei
		/// </summary>
		/// <param name="meldung">Erlebnis</param>
		/// <param name="ebene">wenn höher als die ProtokollEbene, dann wird der Eintrag nicht geschrieben</param>
		public static void Schreibe( string meldung, Ebene ebene) { Schreibe( meldung, ebene, null ); }

		/// <summary>
		/// schreibt etwas in die Protokolldatei
		/// </summary>
		/// <param name="meldung">Erlebnis</param>
		public static void Schreibe( string meldung ) { Schreibe(meldung,Ebene.KritischerFehler); }

		/// <summary>
		/// Zeilenumbruch im Protokoll
		/// </summary>
		public static String NeueZeile { get { return (protokoll == null) ? "\r\n\t\t\t" :
					protokoll.NewLine + "\t\t\t"; } }

		/// <summary>
		/// Setzt die Loggingebene für das Protokoll
		/// </summary>
		/// <param name="level">die Loggingebene</param>
		public static void SetzeLoglevel( int level )
		{
			// Numbers outside 0 to 10 match no case and leave the level unchanged.
			switch( level )
			{
				case 0: SetzeEbene( Ebene.Implementierungsfehler ); break;
				case 1: SetzeEbene( Ebene.KritischerFehler ); break;
				case 2: SetzeEbene( Ebene.Fehler ); break;
				case 3: SetzeEbene( Ebene.Warnung ); break;
				case 4: SetzeEbene( Ebene.Info ); break;
				case 5: SetzeEbene( Ebene.Meldung ); break;
				case 6: SetzeEbene( Ebene.Debug ); break;
				case 7: SetzeEbene( Ebene.DebugExtrem ); break;
				case 8: SetzeEbene( Ebene.DebugExtrem2 ); break;
				case 9: SetzeEbene( Ebene.DebugExtrem3 ); break;
				case 10: SetzeEbene( Ebene.DebugKonsole ); break;
			}
		}

		/// <summary>
		/// Loggingebene
		/// </summary>
		/// <returns>
		/// von 0 (nur Implementierungsfehler) bis 10 (auch Debug auf der Konsole)
		/// </returns>
		public static int HoleLoglevel()
		{
			// Maps the level back to 0 to 10; a value that is not a named Ebene, e.g. from a cast,
			// is reported as 4 (Info).
			switch( GlobaleEbene )
			{
				case Ebene.Implementierungsfehler: return 0;
				case Ebene.KritischerFehler: return 1;
				case Ebene.Fehler: return 2;
				case Ebene.Warnung: return 3;
				case Ebene.Info: return 4;
				case Ebene.Meldung: return 5;
				case Ebene.Debug: return 6;
				case Ebene.DebugExtrem: return 7;
				case Ebene.DebugExtrem2: return 8;
				case Ebene.DebugExtrem3: return 9;
				case Ebene.DebugKonsole: return 10;
				default: return 4;
			}
		}

		/// <summary>
		/// Versucht das Logfile zu öffnen
		/// </summary>
		/// <param name="meldung">Fehlermeldung, falls Funktion 'false' zurückgibt</param>
		/// <returns>true falls sie das Logfile zu öffnen, falls eine geöffnet werden soll</returns>
		private static bool Öffne( ref string meldung )
		{
			// The writer is reset first, so a failed open always leaves protokoll null.
			meldung = "";
			protokoll = null;
			if( logdatei.Length > 0 )
			{
				try
				{
					// logdateiGröße is true only while the size notice is shown; an Öffne reached
					// during that notice, e.g. through Schreibe, opens nothing and returns false.
					if( !logdateiGröße )
					{ // Größe prüfen ...
						if( File.Exists(logdatei) )
						{
							long max = 20000000;
							// Files above 20000000 bytes only trigger the notice; the file is
							// still opened in append mode, e.g. a 25000000-byte log gets the
							// warning and keeps growing.
							if( new FileInfo(logdatei).Length > max  )
							{
								logdateiGröße = true;
								Fehlermeldung.Information("Die Protokolldatei ist mehr als " + max.ToString() + " Zeichen groß. Es wird empfohlen, vor dem nächsten Start der Anwendung die Datei\n" + logdatei + "\nzu sichern und dann zu löschen oder mit einem anderen Namen zu versehen.");
								logdateiGröße = false;
							}
						}
						protokoll = new StreamWriter(logdatei,true);
						// protokoll is already assigned when Schreibe is called, so Schreibe does
						// not re-enter Öffne and writes the opening note together with any
						// buffered entries.
						protokoll.WriteLine( protokoll.NewLine + "********************************************************************" );
						Schreibe( "Protokoll geöffnet." );
						return true;
					}
				}
				catch( Exception e )
				{
					// Open failures count toward the same limit as write failures.
					fehleranzahl++;
					meldung = e.Message;
					return false;
				}
			}
			// An empty file name means no log file: false is returned without counting an error,
			// and entries stay in the buffer.
			return false;
		}
	}

	/// <summary>
	/// Bearbeitungsfenster für Text innerhalb eines Feldes im Navigator
	/// </summary>
	public class Textfeld : EditierFeld
	{
		/// <summary>
		/// Anzeigefeld für das Fenster
		/// </summary>
		private System.Windows.Forms.TextBox textBox1;
		/// <summary>
		/// Container
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Kontruktor
		/// </summary>
		public Textfeld()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Öffne das Anzeigefeld
		/// </summary>
		/// <param name="ändern">true, falls der Wert im Feld änderbar ist, ansonsten nur lesen</param>
		public override void Öffne( bool ändern )
		{
			// Nothing happens for a hidden column.
			if( SpalteSichtbar )
			{
				// base.Öffne runs first; then the inherited nurLesen and hintergrundFarbe are
				// applied to the text box.
				base.Öffne( ändern );
				textBox1.ReadOnly = nurLesen;
				textBox1.BackColor = hintergrundFarbe;

				Oklabi_NET.Eigenschaft eigenschaft = null;
				Einstellung einstellung = null;
				Oklabi_NET.eTyp typ = Oklabi_NET.eTyp.Standard;
				// The data type comes from the cell's Tag first: for an Eigenschaft an explicit
				// eintragDatentyp wins over the property's own type, for an Einstellung its Typ is
				// used; only without such a Tag is editierterEintrag consulted.
				if( NavigatorObjekt.PrüfeTyp( editiertesFeld.Tag, typeof(Oklabi_NET.Eigenschaft) ) )
				{
					eigenschaft = editiertesFeld.Tag as Oklabi_NET.Eigenschaft;
					if( eintragDatentyp != Oklabi_NET.eTyp.Standard ) typ = eintragDatentyp;
					else if( eigenschaft != null ) typ = eigenschaft.GibTyp();
				}
				else if( NavigatorObjekt.PrüfeTyp(editiertesFeld.Tag,typeof(Einstellung) ) )
				{
					einstellung = editiertesFeld.Tag as Einstellung;
					if( einstellung != null ) typ = einstellung.Typ;
				}
				else if( editierterEintrag != null )
				{
					// A Profil entry is edited as masked text and cardinality entries as whole
					// numbers; an Eigenschaft entry follows the same rule as the Tag case above.
					if(NavigatorObjekt.PrüfeTyp( editierterEintrag.Eintrag, typeof(Oklabi_NET.Profil) ) ) typ = eTyp.MaskierterText;
					else if( editierterTyp == EintragArt.KardMin || editierterTyp == EintragArt.KardMax ) typ = eTyp.Ganzzahl;	
					else if( NavigatorObjekt.PrüfeTyp(editierterEintrag.Eintrag,typeof(Oklabi_NET.Eigenschaft) ) )
					{
						eigenschaft = editierterEintrag.Eintrag as Oklabi_NET.Eigenschaft;
						if( eintragDatentyp != Oklabi_NET.eTyp.Standard ) typ = eintragDatentyp;
						else if( eigenschaft != null  ) typ = eigenschaft.GibTyp();
					}
				}
				// Only numeric and text types get this editor; any other type, including Standard
				// when nothing matched, returns without showing it and without setting geöffnet.
				// E.g. an Eigenschaft of type Ganzzahl with eintragDatentyp Standard opens the
				// box.
				if( typ != Oklabi_NET.eTyp.Ganzzahl && typ != Oklabi_NET.eTyp.Kommazahl && typ != Oklabi_NET.eTyp.Zahl &&
					typ != Oklabi_NET.eTyp.Text && typ != Oklabi_NET.eTyp.ZEICHENKETTE && typ != Oklabi_NET.eTyp.MaskierterText ) return;

				// The box starts with the current text of the edited subitem.
				textBox1.Text = editiertesFeld.SubItems[editiertePosition].Text;

				// The form is laid exactly over the cell rectangle editierBox, so the text appears
				// in place.
				Rectangle rect = editierBox;
				this.Left = rect.X;
				this.Top = rect.Y;
				this.Height = rect.Height;
				this.Width = rect.Width;
				NavigatorFormTopMost.NachUnten();
				// geöffnet is set before Show, and focus goes to the text box so typing starts at
				// once.
				geöffnet = true;
				textBox1.Select();
				textBox1.Focus();
				Show();
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox1.Location = new System.Drawing.Point(0, 0);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(298, 14);
			this.textBox1.TabIndex = 0;
			this.textBox1.TextChanged += new System.EventHandler(this.TextfeldTextChanged);
			// 
			// Textfeld
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(298, 11);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Textfeld";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Controls.SetChildIndex(this.textBox1, 0);
			this.Controls.SetChildIndex(this.AcceptEF, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void TextfeldTextChanged(object sender, System.EventArgs e)
		{
			// Every change is written straight into the list cell, so no separate commit step
			// copies the text; in read-only mode the cell is left untouched. Setting the text in
			// Öffne also fires this, writing the same text back.
			if( !nurLesen )
				editiertesFeld.SubItems[editiertePosition].Text = textBox1.Text;
		}
	}
}
