/*
 * Binds the profile menus, the coordinate-system choice menu and the coordinate/height-system
 * transformation menus of the main form to the Oklabi data model. Menu items carry their payload
 * in Tag: profile menus hold a Profil or Version, and coordinate menus hold an eKoordRefSys value.
 * Click handlers read that value back. The coordinate and height submenus are built once, on their
 * first opening, from the eKoordRefSys enumeration; later openings reuse them. Menu check marks
 * are the stored selection: GewähltesProfil and GewähltesKoordinatensystem read and write them,
 * and in batch mode the profile lives in a field instead. Transformations act on bestand1 only
 * after the user confirms, and both profile reading and transformation report problems through the
 * log and message boxes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
	/// <summary>
	/// Oberfläche
	/// </summary>
	public partial class OKSTRAWerkzeug : NavigatorForm
	{
		/// <summary>
		/// Enum values at or above this bound are zone systems. The main coordinate list skips
		/// them, and the Gauß-Krüger submenus take them from here: subtracting the bound and
		/// dividing by 100 gives the zone number.
		/// </summary>
		private const int BenutzerEpsgBeginn = 57344;	// ab diesem Wert folgen die Zonensysteme

		/// <summary>
		/// Behandeln des Ereignisses beim Aufklappen der Liste der vorhandenen Profile: Liste der ladbaren Profile 
		/// nach dem aktuell gewählten Modell filtern.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisdetails</param>
		private void standardProfil_DropDownOpening(object sender, System.EventArgs e)
		{
			// With no data set loaded the chosen name is null, so an item stays enabled only if
			// its model name is null as well.
			string strGewaehlt = bestand1 == null ? null : bestand1.GibVersion().GibFachdatenmodell().GibName();
			// Each item's Tag holds the Version whose model is compared, so only profiles matching
			// the loaded data set's model can be picked.
			foreach (System.Windows.Forms.ToolStripMenuItem tsmi in (sender as System.Windows.Forms.ToolStripMenuItem).DropDownItems) {
				string strModell = tsmi.Tag is Oklabi_NET.Version ? (tsmi.Tag as Oklabi_NET.Version).GibFachdatenmodell().GibName() : "?";
				tsmi.Enabled = Object.Equals(strGewaehlt, strModell);
			}

		}
		/// <summary>
		/// Behandeln des Ereignisses nach Anwählen eines Standardprofils auf niedriger 
		/// Ebene (als direkter Untereintrag des Hauptprofil-Menus).
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisdetails</param>	
		private void standardProfil_Click(object sender, System.EventArgs e)
		{
			this.profil_Click(sender, e);
        }
		/// <summary>
		/// Behandeln des Ereignisses nach Anwählen eines Profils aus der vergrößerten Menüleiste.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisdetails</param>	
		private void profil_Click(object sender, System.EventArgs e)
		{
			// Both flags are cleared before the selection runs, so a warning below only reflects
			// problems raised during this click.
			this.schemaFehlerGemeldet = false;
			this.profilFehlerGemeldet = false;
			System.Windows.Forms.ToolStripMenuItem mnu = sender as System.Windows.Forms.ToolStripMenuItem;
			if (mnu.Tag != null)  {
				// Captured before the setter below changes check marks. profil_choice is then
				// raised only when the clicked item was not checked on entry, so re-clicking the
				// current profile does not fire it again.
				bool mnuWarGeprueft = ! mnu.Checked;
				this.GewähltesProfil = mnu.Tag as Profil;
				if (mnuWarGeprueft && this.profil_choice != null) {
					profil_choice(sender, e);
				}
			}
			// If both flags are set, schema validation errors take precedence and only that
			// warning is shown.
			if (this.schemaFehlerGemeldet) {
				MessageBoxShow("Bei der Validierung des Profils sind Fehler gemeldet worden. Bitte prüfen Sie das Protokoll." 
					,"Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
			} else if (this.profilFehlerGemeldet) {
				MessageBoxShow("Beim Einlesen des Profils sind Fehler gemeldet worden. Bitte prüfen Sie das Protokoll." 
					,"Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
			}
			// The flags are cleared again so that later profile reads outside this handler do not
			// leave a stale warning for the next click.
			this.schemaFehlerGemeldet = false;
			this.profilFehlerGemeldet = false;
		}
        /// <summary>
        /// Behandeln des Ereignisses nach Auswahl des Menüpunkts zum Öffnen einer Profildatei.
        /// </summary> 
        /// <param name="sender">auslösendes Element für das Ereignis</param>
        /// <param name="e">Ereignisparameter</param>
        private void profileOpenToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// A cancelled dialog gives null or an empty string, and in that case the current
			// profile file stays in place.
			string strNeu = WähleDateiAus(" Profildatei öffnen", "Profil-Dateien (*.xml)|*.xml", "", false);
			if (strNeu != null && strNeu.Length > 0)
			{
				Oklabi_NET.Profil.SetzeProfildatei(strNeu);
				// The new file only takes effect once profiles are reread, so the reload is
				// delegated to the reset handler, including its error display.
				this.reset_profil_Click(sender, e);
			}
		}
		/// <summary>
		/// Behandeln des Ereignisses nach Anwählen der Option, das Profil den einzulesenden bzw. zu schreibenden 
		/// OKSTRA-Daten beizufügen.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void daten_profil_Click(object sender, System.EventArgs e)
		{
			// This is only a toggle of the check mark; code that reads or writes data consults the
			// item's Checked state.
			profilBeiEinUndAusgabeVerwendenToolStripMenuItem.Checked = !profilBeiEinUndAusgabeVerwendenToolStripMenuItem.Checked;
		}
		/// <summary>
		/// Behandeln des Ereignisses nach Anwählen von "kein Profil": die Profilauswahl wird aufgehoben.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void kein_profil_Click(object sender, System.EventArgs e)
		{
			// Setting null unchecks every profile entry and empties the profile text box, or
			// clears the batch profile in batch mode.
			this.GewähltesProfil = null;
		}
		/// <summary>
		/// Behandeln des Ereignisses zum erneuten Einlesen der Profile. Beim Lesen gemeldete Fehler 
		/// bzw. Warnungen werden dem Benutzer angezeigt.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		public void reset_profil_Click(object sender, System.EventArgs e)
		{
			// The selection is dropped first because the menu entries whose Tags hold the old
			// Profil objects are rebuilt by the read.
			this.GewähltesProfil = null;
			if (this.IstProfilEditor)
				Navigator.Leere();
			// Declared outside the try so the finally block can release it even when construction
			// or reading fails.
			KopierProtokollant protokollant = null;
			try {
				protokollant = new KopierProtokollant(null);
				// The error and warning counts checked below are taken from the protokollant
				// created just before this read.
				LiesProfile();
				if (protokollant.GibFehlerzahl(eMeldTyp.Fehler) > 0) {
					string strFehler = "";
					foreach (string strZeile in protokollant.GibFehlerliste(eMeldTyp.Fehler))
						strFehler += strZeile + "\n";
					MessageBoxShow(strFehler + "Beim Lesen der Profile sind Fehler gemeldet worden. Bitte prüfen Sie auch das Protokoll."
						,"Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
					// On errors, warnings are not shown at all; the finally block still releases
					// the protokollant.
					return;
				}
				if (protokollant.GibFehlerzahl(eMeldTyp.WARNUNG) > 0) {
					string strWarnungen = "";
					foreach (string strZeile in protokollant.GibFehlerliste(eMeldTyp.WARNUNG))
						strWarnungen += strZeile + "\n";
					MessageBoxShow(strWarnungen + "Beim Lesen der Profile sind Warnungen ausgegeben worden. Bitte prüfen Sie auch das Protokoll."
						,"Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning, DialogResult.No);
				}
			}
			finally {
				// Vernichte runs on every path, including the early return after errors.
				if (protokollant != null)
					((OklabiObjekt)protokollant).Vernichte();
			}
		}
		/// <summary>
		/// Behandeln des Ereignisses beim Aufklappen des Hauptprofil-Menüs: falls Profile gerade erzeugt werden, 
		/// Hinweistext sichtbar machen.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param> 
		/// <param name="e">Ereignisparameter</param>
		private void profile_DropDownOpening(object sender, System.EventArgs e)
		{
			// The label is changed and the pending paint processed before LiesProfile blocks the
			// UI thread; otherwise the wait hint would not appear until reading had finished.
			if (this.profileLesen)  {  // liefert dem Benutzer Information, dass gerade die Profile gelesen werden
				this.profileToolStripMenuItem.Text = "Profile lesen... (bitte warten)";
				this.profileToolStripMenuItem.Invalidate();  // neu zeichnen auf Menüpunkt
				Application.DoEvents();						// Ereignisse verarbeiten
				LiesProfile();
			}
		}
		/// <summary>
		/// Behandeln des Ereignisses nach Aufklappen des Hauptprofil-Menüs: Namen wieder vernünftig setzen
		/// </summary> 
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void profile_DropDownOpened(object sender, System.EventArgs e)
		{
			// Clearing profileLesen here means the read in DropDownOpening runs once per raised
			// flag, not on every opening of the menu.
			if (this.profileLesen)  {
				this.profileLesen = false;
				this.profileToolStripMenuItem.Text = "Profile...";                    
				this.profileToolStripMenuItem.Invalidate();  // neu zeichnen auf Menüpunkt
				Application.DoEvents();
			}
		}
		/// <summary>
		/// Gewähltes Profil kann als öffentliche Eigenschaft von der Außenwelt gelesen und gesetzt werden.
		/// Das Profil kann im ggf. merbenutzten Navigator bzw. im Hauptformular eingestellt werden.
		/// </summary>
		public Profil GewähltesProfil {
			get {
				Profil pro = null;
				// In batch mode there is no menu state, and the profile comes only from
				// BatchProfil.
				if (OKSTRAWerkzeug.IstBatch) {
					pro = this.BatchProfil;
				} else {
					// Profiles sit two levels deep: each first-level item groups profile items
					// whose Tag is the Profil.
					foreach (System.Windows.Forms.ToolStripMenuItem mnuLevel1 in this.profileToolStripMenuItem.DropDownItems)
						foreach (System.Windows.Forms.ToolStripMenuItem mnu in mnuLevel1.DropDownItems)
							if (mnu.Checked)	{
								pro = (Profil) mnu.Tag;
								// This break only leaves the inner loop, so later groups are still
								// scanned. The setter keeps at most one item checked, so one match
								// is the normal case.
								break;
							}
					// Reading the property also refreshes the profile text box, so a getter call
					// has a visible side effect.
					if (pro != null) {
						this.textBoxProfil.Text = "Profil: " + pro.GibName();
						if (pro.IstStandardprofil())
							this.textBoxProfil.Text += " " + pro.GibVersion().GibText(true);
					} else
						this.textBoxProfil.Text = "";
				}
				return pro;
			}
			set {
				// In batch mode only the field is written, and neither menus nor the text box
				// change.
				if (OKSTRAWerkzeug.IstBatch) {
					this.batchProfil = value;
				} else {
					foreach (System.Windows.Forms.ToolStripMenuItem mnuLevel1 in this.profileToolStripMenuItem.DropDownItems) {
						bool bLevel1IsChecked = false;
						foreach (System.Windows.Forms.ToolStripMenuItem mnu in mnuLevel1.DropDownItems) {
							// A null value matches no item, so every entry is unchecked and no
							// group is bold.
							if (value != null && Object.Equals(value, mnu.Tag)) {
								mnu.Checked = true;
								bLevel1IsChecked = true;
							}
							else { 
								mnu.Checked = false;
							}
							// Each profile item is reset to regular weight, derived from its
							// group's current font.
							mnu.Font = new Font(mnuLevel1.Font, System.Drawing.FontStyle.Regular);
						}
						// A group is shown bold exactly when it contains the selected profile, so
						// the user can see which group holds the choice.
						mnuLevel1.Font = new Font(mnuLevel1.Font, bLevel1IsChecked ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
					}

					// Standard profiles also show their version text. For example, a standard
					// profile shows "Profil: <name> <version text>", while a user profile shows
					// only the name.
					if (value != null) {
						this.textBoxProfil.Text = "Profil: " + value.GibName();
						if (value.IstStandardprofil())
							this.textBoxProfil.Text += " " + value.GibVersion().GibText(true);
					} else
						this.textBoxProfil.Text = "";
				}
			}
		}
		/// <summary>
		/// Behandeln des Ereignisses beim Anwählen des Menüpunkts "Datensatz in ein Koordinatensystem" 
		/// in vergrößertem Menü. Anzeige ändern je nach Vorhandensein/init der Datenbestand.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void getSRS_Click(object sender, System.EventArgs e)
		{
			// With a data set loaded, the first entry of the transformation menu is tagged with
			// the data set's current system.
			if (bestand1 != null)  {
				eKoordRefSys srsDatenbestand = bestand1.GibKoordRefSys();
				this.transformierenToolStripMenuItem.DropDownItems[0].Tag = srsDatenbestand;
			} else {
				// Without a data set, the entry is labelled as unknown and tagged Unbekannt.
				this.transformierenToolStripMenuItem.DropDownItems[0].Text = "ermitteln (unbekannt)";
				this.transformierenToolStripMenuItem.DropDownItems[0].Tag = eKoordRefSys.Unbekannt;
			}
		}

		/// <summary>
		/// Behandeln des Ereignisses beim Anwählen des Menüpunkts "Datensatz in ein Koordinatensystem transformieren" in vergrößertem Menü
		/// 
		/// Alle Koordinaten im Datenbestand, welche schon in einem anderen Koordinatensystem vorliegen,
		/// werden in das gewünschte Koordinatensystem überführt.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
	    /// <param name="e">Ereignisparameter</param>
		private void exchangeSRS_Click(object sender, System.EventArgs e) 
		{
			this.transform(sender, e, Transformationsart.austauschen);
		}

		/// <summary>
		/// Behandeln des Ereignisses beim Anwählen des Menüpunkts "Datensatz in ein Koordinatensystem initialisieren" in vergrößertem Menü
		/// 
		/// Alle noch nicht initialisierten Koordinaten im Datenbestand, werden im gewünschten Koordinatensystem
		/// initialisiert.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void initSRS_Click(object sender, System.EventArgs e) 
		{
			this.transform(sender, e, Transformationsart.initialisieren);
		}

		/// <summary>
		/// Behandeln des Ereignisses beim Anwählen des Menüpunkts "Datensatz in ein Koordinatensystem initialisieren" in vergrößertem Menü
		/// 
		/// Alle im Datenbestand bereits initialisierten Koordinaten, und alle Fachdaten, werden auf überflüssige
		/// Koordinatenreferenzsystem bzw. Höhensystem-Angaben geprüft, welche dort entfernt werden.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void removeSRS_Click(object sender, System.EventArgs e) 
		{
			this.transform(sender, e, Transformationsart.entfernen);
		}

		/// <summary>
		/// Behandeln des Ereignisses beim Anwählen des Menüpunkts "Datensatz in ein Koordinatensystem transformieren" in vergrößertem Sub-Menü
		/// 
		/// Alle noch nicht initialisierten Koordinaten im Datenbestand, werden im gewünschten Koordinatensystem
		/// initialisiert, und allen bereits initialisierten Koordinaten im Datenbestand, werden im gewünschten
		/// Koordinatensystem transformiert.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void transform_Click(object sender, System.EventArgs e) 
		{ 
			this.transform(sender, e, Transformationsart.transformieren);
		}
		/// <summary>
		/// Durchführen der gewünschten Umrechnung auf ein Koordinatenreferenzsystem bzw. Höhensystem
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		/// <param name="oper">enum Transformationsart</param>
		private void transform(object sender, System.EventArgs e, Transformationsart oper)
		{ 
			if (bestand1 != null)  {
				// The target system is taken from the Tag of the clicked second-level item, which
				// the DropDownOpening handlers set.
				eKoordRefSys srsZiel = (eKoordRefSys)(sender as System.Windows.Forms.ToolStripMenuItem).Tag;
				// Height wording is used for IstLokal or any height system. For example, Unbekannt
				// gives "Koordinatensystem", which matches the coordinate "Koordinatensystem"
				// entry under removal.
				string msgKeyName1 = ((srsZiel != eKoordRefSys.Unbekannt) && (eKoordRefSys.IstLokal == srsZiel || OklabiObjekt.IstHoehensystem(srsZiel)))
					? "Höhensystem" : "Koordinatensystem";
				string msgCustom = "Wollen Sie das " + msgKeyName1 + " in allen Fachobjekten im geladenen Datenbestand ";
				string msgKeyName2 = "";
				switch (oper)
				{
					case Transformationsart.austauschen:
						msgCustom += "austauschen?\nBei allen Koordinaten wird das " + msgKeyName1 + " ersetzt.";
						msgKeyName2 += "Ersetze ";
						break;
					case Transformationsart.entfernen:
						msgCustom += "entfernen?\nBei allen Koordinaten wird das " + msgKeyName1 + " entfernt.";
						msgKeyName2 += "Entferne ";
						break;
					case Transformationsart.initialisieren:
						msgCustom += "initialisieren?\nEs werden alle nicht mit einem " + msgKeyName1 + " belegten Koordinaten initialisiert";
						msgKeyName2 += "Initialisiere ";
						break;
					case Transformationsart.transformieren:
						msgCustom += "transformieren?\nAlle nicht mit einem Koordinatensystem belegten Koordinaten werden initialisiert, der Rest wird transformiert.";
						msgKeyName2 += "Transformiere ";
						break;
					// An operation value not listed here returns before asking the user, so
					// nothing is changed.
					default:
						return;
				}
				msgCustom += "\nDer Vorgang kann je nach Umfang der Daten länger dauern.";
				// The No button is the default, so accidentally pressing Enter cancels a possibly
				// long-running change to all objects.
				if (DialogResult.Yes == MessageBoxShow(msgCustom, "Bitte bestätigen"
					, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, DialogResult.No))
				try {
					msgKeyName2 += msgKeyName1 + " in Datenbestand mit " + bestand1.GibAnzahl() + " Objekten";
					// The first call posts the running status text to the error log. The finally
					// block clears that text again with an empty message.
					Umgebung.Melde(-1, msgKeyName2 + "...", eMeldTyp.Information, eProtokollTyp.FEHLER_PROTOKOLLANT);
					Umgebung.Melde(-1, msgKeyName2 + " nach " + Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)srsZiel), eMeldTyp.Information);

					switch (oper)
					{
						case Transformationsart.entfernen:
							// Removal clears the height system when the target is IstLokal or a
							// height system; otherwise it resets the coordinate reference system
							// to Unbekannt.
							if (eKoordRefSys.IstLokal == srsZiel || OklabiObjekt.IstHoehensystem(srsZiel)) {
								bestand1.InitialisiereHoehensystem(eKoordRefSys.Unbekannt);
							} else {  // koord-system
								bestand1.InitialisiereKoordRefSys(eKoordRefSys.Unbekannt);
							}
							break;
						case Transformationsart.initialisieren:
							if (eKoordRefSys.IstLokal == srsZiel || OklabiObjekt.IstHoehensystem(srsZiel)) {
								// IstLokal as a target initialises heights with Unbekannt. The
								// height menu's "Höhensystem" removal entry relies on this path,
								// because it is wired to initSRS_Click with Tag IstLokal.
								bestand1.InitialisiereHoehensystem(eKoordRefSys.IstLokal == srsZiel ? eKoordRefSys.Unbekannt : srsZiel);
							} else
								bestand1.InitialisiereKoordRefSys(srsZiel);
							break;
						case Transformationsart.transformieren:
							bestand1.Transformiere(srsZiel);
							break;
						case Transformationsart.austauschen:
							// Coordinates are first stripped of their system. Transformiere then
							// meets only uninitialised coordinates, which the transform_Click
							// description says are initialised in the target system, so every
							// coordinate is relabelled rather than converted.
							bestand1.InitialisiereKoordRefSys(eKoordRefSys.Unbekannt);
							bestand1.Transformiere(srsZiel);
							break;
					}
				}
				catch (Exception exc) {
					// Library exceptions of type Ausnahme carry their own message text. Any other
					// exception falls back to its Message.
					string msg = NavigatorObjekt.PrüfeTyp(exc, typeof(Ausnahme)) ? (exc as Ausnahme).GibMeldungstext() : exc.Message;
					Fehlermeldung.Warnung("Die Bearbeitung wurde mit folgender Fehlermeldung beendet: " + msg);
				}
				finally
				{
					Umgebung.Melde(-1, "", eMeldTyp.Information, eProtokollTyp.FEHLER_PROTOKOLLANT);
				}
			}
		}
		/// <summary>
		/// Handling des Ereignisses beim Aufklappen des Unter-Menüs "Datensatz in ein Koordinatensystem transformieren".
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void transformierenToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e) 
		{ // addiere die KoordRefSysteme -> handling von add und Führen ist nachher gleich !
			// The submenu is built only on the first opening. Later openings only hide the first
			// entry and enable it according to whether a data set is loaded.
			if (this.transformierenToolStripMenuItem.DropDownItems.Count > 0) {
				this.transformierenToolStripMenuItem.DropDownItems[0].Visible = false;  // versteckt ist der Aktualisierungsknopf
				this.transformierenToolStripMenuItem.DropDownItems[0].Enabled = (bestand1 != null); 
			} else {
				// The hidden "ermitteln" entry is always added first, so index 0 reliably refers
				// to it in this handler and in getSRS_Click.
				ToolStripMenuItem srsInitial = new System.Windows.Forms.ToolStripMenuItem("ermitteln");
				if (bestand1 == null)
					srsInitial.Enabled = false;
				srsInitial.Visible = false;
				this.transformierenToolStripMenuItem.DropDownItems.Add(srsInitial); // um zuverlässige Position zu haben
				srsInitial.Click += new System.EventHandler(getSRS_Click);
				srsInitial.Tag = eKoordRefSys.Unbekannt;  // ermittle aus Datenbestand, muss später gesetzt werden

				System.Windows.Forms.ToolStripMenuItem srsLevel1Transform = new System.Windows.Forms.ToolStripMenuItem("transformieren...");
				this.transformierenToolStripMenuItem.DropDownItems.Add(srsLevel1Transform);
				System.Windows.Forms.ToolStripMenuItem srsLevel1Initial = new System.Windows.Forms.ToolStripMenuItem("initialisieren...");
				this.transformierenToolStripMenuItem.DropDownItems.Add(srsLevel1Initial);
				System.Windows.Forms.ToolStripMenuItem srsLevel1Exchange = new System.Windows.Forms.ToolStripMenuItem("austauschen...");
				// Exchange and removal are offered only if the height menu is visible. This is
				// decided once, when the submenu is first built.
				srsLevel1Exchange.Visible = this.hoehenToolStripMenuItem.Visible; 
				this.transformierenToolStripMenuItem.DropDownItems.Add(srsLevel1Exchange);
				System.Windows.Forms.ToolStripMenuItem srsLevel1Remove = new System.Windows.Forms.ToolStripMenuItem("entfernen...");
				srsLevel1Remove.Visible = this.hoehenToolStripMenuItem.Visible;
				this.transformierenToolStripMenuItem.DropDownItems.Add(srsLevel1Remove);

				// Aufklappen der zweiten Auswahlmöglichkeit, damit anstelle "...ieren auswählen , " angeboten wird
				//   "...ieren nach KBS III (5755), WGS84 (4326), ... "
				System.Array koordRefSys = System.Enum.GetValues(typeof(eKoordRefSys));
				Transformierer transformierer = Umgebung.GibTransformierer();
				for (int i=0; i < koordRefSys.Length; ++i) {
					eKoordRefSys srs = (eKoordRefSys)koordRefSys.GetValue(i);
					bool bErrorSrsDoubleEntry = false;
					// Unbekannt becomes the single removal entry, labelled "Koordinatensystem".
					// Its Tag makes the removal take the coordinate branch.
					if (srs == eKoordRefSys.Unbekannt) {
						System.Windows.Forms.ToolStripMenuItem srsLevel2Remove = new System.Windows.Forms.ToolStripMenuItem("Koordinatensystem");
						srsLevel1Remove.DropDownItems.Add(srsLevel2Remove);
						srsLevel2Remove.Click += new System.EventHandler(removeSRS_Click);
						srsLevel2Remove.Tag = srs;
						continue;  // for koordRefSys
					}
					// A system is offered only if it is a coordinate reference system, is not
					// IstLokal, and is supported by the environment's Transformierer.
					if (srs == eKoordRefSys.IstLokal || !OklabiObjekt.IstKoordRefSys(srs) || !transformierer.IstUnterstuetzt(srs))
						continue;  // for koordRefSys

					string srsLevel2Name = Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)srs);
					// With the EPSG setting on, a positive code is appended. For example, a name
					// "X" with code 5555 becomes "X (5555)", and a code of 0 leaves the name
					// unchanged.
					if (Umgebung.GibEinstellung<bool>(eEinstellung.SRS_bMitEpsgSchluessel)) {
						int srsEpsg = OklabiObjekt.GibEpsgCode(srs);
						if (srsEpsg > 0)
							srsLevel2Name += " (" + srsEpsg + ")";
				    }
					// Duplicates are detected by display text against the initialise list, which
					// gains an entry for every system added here.
					foreach (System.Windows.Forms.ToolStripMenuItem mnu in srsLevel1Initial.DropDownItems)
						if (mnu.Text.Equals(srsLevel2Name)) {
							bErrorSrsDoubleEntry = true;
							break;
						}
					if (bErrorSrsDoubleEntry)
						continue;  // echte Doubletten sollte es nicht geben, da ein und dieselbe Enumeration nur einmal kommt

					// The same name and Tag go into three parallel lists (transform, initialise,
					// exchange), each with its own click handler that selects the operation.
					System.Windows.Forms.ToolStripMenuItem srsLevel2Item = new System.Windows.Forms.ToolStripMenuItem(srsLevel2Name);
					srsLevel1Transform.DropDownItems.Add(srsLevel2Item);
					srsLevel2Item.Click += new System.EventHandler(transform_Click);
					srsLevel2Item.Tag = srs;
					srsLevel2Item = new System.Windows.Forms.ToolStripMenuItem(srsLevel2Name);
					srsLevel1Initial.DropDownItems.Add(srsLevel2Item);
					srsLevel2Item.Click += new System.EventHandler(initSRS_Click);
					srsLevel2Item.Tag = srs;
					srsLevel2Item = new System.Windows.Forms.ToolStripMenuItem(srsLevel2Name);
					srsLevel1Exchange.DropDownItems.Add(srsLevel2Item);
					srsLevel2Item.Click += new System.EventHandler(exchangeSRS_Click);
					srsLevel2Item.Tag = srs;
				}
			}
		}
		/// <summary>
		/// Handling des Ereignisses beim Aufklappen des Unter-Menüs "Datensatz auf ein Höhensystem transformieren".
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void hoehenToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e) 
		{ // addiere die Höhensysteme -> handling von add und Führen ist nachher gleich !
			// As in the coordinate menu, the items are built once and later openings only adjust
			// the hidden first entry.
			if (this.hoehenToolStripMenuItem.DropDownItems.Count > 0) {
				this.hoehenToolStripMenuItem.DropDownItems[0].Visible = false;  // versteckt ist der Aktualisierungsknopf
				this.hoehenToolStripMenuItem.DropDownItems[0].Enabled = (bestand1 != null); 
			} else {
				ToolStripMenuItem srsInitial = new System.Windows.Forms.ToolStripMenuItem("ermitteln");
				if (bestand1 == null)
					srsInitial.Enabled = false;
				srsInitial.Visible = false;
				this.hoehenToolStripMenuItem.DropDownItems.Add(srsInitial); // um zuverlässige Position zu haben
				srsInitial.Click += new System.EventHandler(getSRS_Click);
				// The hidden first entry is tagged IstLokal here, unlike Unbekannt in the
				// coordinate menu.
				srsInitial.Tag = eKoordRefSys.IstLokal;  // ermittle aus Datenbestand, muss später gesetzt werden

				System.Windows.Forms.ToolStripMenuItem srsLevel1Transform = new System.Windows.Forms.ToolStripMenuItem("transformieren...");
				this.hoehenToolStripMenuItem.DropDownItems.Add(srsLevel1Transform);
				System.Windows.Forms.ToolStripMenuItem srsLevel1Initial = new System.Windows.Forms.ToolStripMenuItem("initialisieren...");
				this.hoehenToolStripMenuItem.DropDownItems.Add(srsLevel1Initial);
				System.Windows.Forms.ToolStripMenuItem srsLevel1Remove = new System.Windows.Forms.ToolStripMenuItem("entfernen...");
				this.hoehenToolStripMenuItem.DropDownItems.Add(srsLevel1Remove);

				System.Array koordRefSys = System.Enum.GetValues(typeof(eKoordRefSys));
				Transformierer transformierer = Umgebung.GibTransformierer();
				for (int i=0; i < koordRefSys.Length; ++i) {
					eKoordRefSys srs = (eKoordRefSys)koordRefSys.GetValue(i);
					bool bErrorSrsDoubleEntry = false;
					// IstLokal becomes the single height removal entry. It is wired to the
					// initialise handler, which for IstLokal initialises heights with Unbekannt,
					// so the height systems are cleared.
					if (srs == eKoordRefSys.IstLokal) {
						System.Windows.Forms.ToolStripMenuItem srsLevel2Item = new System.Windows.Forms.ToolStripMenuItem("Höhensystem");
						srsLevel1Remove.DropDownItems.Add(srsLevel2Item);
						srsLevel2Item.Click += new System.EventHandler(initSRS_Click);
						srsLevel2Item.Tag = srs;
						continue;  // for koordRefSys
					}
					// Only height systems pass this filter; Unbekannt and all coordinate systems
					// are skipped.
					if (srs == eKoordRefSys.Unbekannt || !OklabiObjekt.IstHoehensystem(srs))
						continue;  // for koordRefSys

					string srsLevel2Name = Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)srs);
					if (Umgebung.GibEinstellung<bool>(eEinstellung.SRS_bMitEpsgSchluessel)) {
						int srsEpsg = OklabiObjekt.GibEpsgCode(srs);
						if (srsEpsg > 0)
							srsLevel2Name += " (" + srsEpsg + ")";
				    }
					foreach (System.Windows.Forms.ToolStripMenuItem mnu in srsLevel1Initial.DropDownItems)
						if (mnu.Text.Equals(srsLevel2Name)) {
							bErrorSrsDoubleEntry = true;
							break;
						}
					if (bErrorSrsDoubleEntry)
						continue;  // echte Doubletten sollte es nicht geben, da ein und dieselbe Enumeration nur einmal kommt

					// Unlike coordinate systems, a height system not supported by the
					// Transformierer is still offered for initialisation, only not for
					// transformation.
					if (transformierer.IstUnterstuetzt(srs)) {
						System.Windows.Forms.ToolStripMenuItem srsLevel2Item = new System.Windows.Forms.ToolStripMenuItem(srsLevel2Name);
						srsLevel1Transform.DropDownItems.Add(srsLevel2Item);
						srsLevel2Item.Click += new System.EventHandler(transform_Click);
						srsLevel2Item.Tag = srs;
					}
					System.Windows.Forms.ToolStripMenuItem srsLevel2Item2 = new System.Windows.Forms.ToolStripMenuItem(srsLevel2Name);
					srsLevel1Initial.DropDownItems.Add(srsLevel2Item2);
					srsLevel2Item2.Click += new System.EventHandler(initSRS_Click);
					srsLevel2Item2.Tag = srs;
				}
			}
		}
		/// <summary>
		/// Ermitteln, was im Menüpunkt "Koordinatensystem" gerade angewählt ist.
		/// </summary>
		public eKoordRefSys GewähltesKoordinatensystem {
			// The first checked entry wins, whether it is a first-level item, one of its children
			// or a zone system under a Gauß-Krüger child. Nothing checked yields Unbekannt.
			get {  // ermittle, ob aktiviert
				foreach (System.Windows.Forms.ToolStripMenuItem mnu in this.koordinatensystemToolStripMenuItem.DropDownItems) {
					if (mnu.Checked)
						return (eKoordRefSys)mnu.Tag;  // ist der ----no selection---- Eintrag
					foreach (System.Windows.Forms.ToolStripMenuItem mnu2 in mnu.DropDownItems) {
						if (mnu2.Checked)
							return (eKoordRefSys)mnu2.Tag;  // ist einer der Einträge
						foreach (System.Windows.Forms.ToolStripMenuItem mnu3 in mnu2.DropDownItems)
							if (mnu3.Checked)
								return (eKoordRefSys)mnu3.Tag;  // ist eines der Zonensysteme
					}
				}
				return eKoordRefSys.Unbekannt;
			}
			set {  // setze den entsprechenden Haken
				foreach (System.Windows.Forms.ToolStripMenuItem mnu in this.koordinatensystemToolStripMenuItem.DropDownItems) {
					bool bLevel1ToSet = false;
					// Every item on the first three levels is rechecked, so at most the
					// matching entries remain checked, in bold.
					if (Object.Equals(value, mnu.Tag)) {  // ist der ----no selection---- Eintrag
						mnu.Checked = true;
						mnu.Font = new Font(mnu.Font, System.Drawing.FontStyle.Bold);
					}
					else {
						mnu.Checked = false;
						mnu.Font = new Font(mnu.Font, System.Drawing.FontStyle.Regular);						
					}
					foreach (System.Windows.Forms.ToolStripMenuItem mnu2 in mnu.DropDownItems) {
						if (Object.Equals(value, mnu2.Tag)) {  // ist einer der Einträge
							mnu2.Checked = true;
							mnu2.Font = new Font(mnu2.Font, System.Drawing.FontStyle.Bold);
							bLevel1ToSet = true;
						} else { 
							mnu2.Checked = false;
							mnu2.Font = new Font(mnu2.Font, System.Drawing.FontStyle.Regular);
						}
						foreach (System.Windows.Forms.ToolStripMenuItem mnu3 in mnu2.DropDownItems)
							if (Object.Equals(value, mnu3.Tag)) {  // ist eines der Zonensysteme
								mnu3.Checked = true;
								mnu3.Font = new Font(mnu3.Font, System.Drawing.FontStyle.Bold);
								mnu2.Font = new Font(mnu2.Font, System.Drawing.FontStyle.Bold);
								bLevel1ToSet = true;
							} else {
								mnu3.Checked = false;
								mnu3.Font = new Font(mnu3.Font, System.Drawing.FontStyle.Regular);
							}
					}
					// A parent is made bold again when one of its children is selected; its own
					// Checked state stays as set above.
					if (bLevel1ToSet)
						mnu.Font = new Font(mnu.Font, System.Drawing.FontStyle.Bold);
				}
			}
		}
		/// <summary>
		/// Behandeln des Ereignisses bei Klick auf den Menüpunkt "Koordinatensystem", direkt oder nach öffnen der Auswahlmöglichkeiten.
		/// Das angeklickte System wird als gewähltes Koordinatensystem übernommen.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void srs_Click(object sender, System.EventArgs e) 
		{	// sender ToolStripMenuItem hat ... mit Untermenüs
			// The Tag of any item, at any depth, holds the system to select. Zone items added for
			// Gauß-Krüger entries use this same handler.
			this.GewähltesKoordinatensystem = (eKoordRefSys)(sender as System.Windows.Forms.ToolStripMenuItem).Tag;
		}

		/// <summary>
		/// Behandeln des Ereignisses beim Aufklappen des Menüpunkts "Koordinatensystem" in vergrößertem Menü
		/// </summary> 
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisdetails</param>
		private void koordinatensystemToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e) 
		{
			this.KoordRefSystemSelection(sender, e);
		}
		/// <summary>
		/// Liefern des Auswahlmenüs der Koordinatenreferenzsysteme; die Menüs werden bei Bedarf zuvor aufgebaut.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		public MenuItem GibKoordRefSystemAuswahlmenü(object sender, System.EventArgs e) 
		{
			// The menu is built on demand, so the returned MenuItem tree is the one filled during
			// that build.
			this.KoordRefSystemSelection(sender, e);
			return this.srsMenuItem;
		}
		/// <summary>
		/// Aufbauen der Liste der Koordinatenreferenzsysteme beim ersten Aufklappen des Menüs Koordinatensystem.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisdetails</param>
		private void KoordRefSystemSelection(object sender, System.EventArgs e) 
		{
			// The build runs only when the menu holds exactly two designer items and the second
			// contains "Gitterdatei": then the count is 2, encountered becomes 3, and 2 < 3. After
			// the build there are three items, so later openings skip it.
			int encountered = this.koordinatensystemToolStripMenuItem.DropDownItems.Count;
			if (encountered == 2 && this.koordinatensystemToolStripMenuItem.DropDownItems[1].Text.Contains("Gitterdatei"))
				++encountered;

			if (koordinatensystemToolStripMenuItem.DropDownItems.Count < encountered) {
				// The first designer item is the "no selection" entry. Tagging it Unbekannt lets
				// srs_Click and the getter treat it like any other entry.
				koordinatensystemToolStripMenuItem.DropDownItems[0].Tag = eKoordRefSys.Unbekannt;
				koordinatensystemToolStripMenuItem.DropDownItems[0].Click += new System.EventHandler(this.srs_Click);
				// A parallel MenuItem tree is filled with the same systems; its clicks go to
				// Navigator.srs_Add instead of srs_Click.
				this.srsMenuItem = new System.Windows.Forms.MenuItem("Koordinatenreferenzsystem...");

				System.Windows.Forms.ToolStripMenuItem srs2plus = new System.Windows.Forms.ToolStripMenuItem("Koordinatenreferenzsystem...");
				this.koordinatensystemToolStripMenuItem.DropDownItems.Add(srs2plus);
				srs2plus.Tag = eKoordRefSys.Unbekannt;
				srs2plus.Click += new System.EventHandler(this.srs_Click);
				System.Array koordRefSys = System.Enum.GetValues(typeof(eKoordRefSys));
				for (int i=0; i < koordRefSys.Length; ++i) {
					eKoordRefSys srs = (eKoordRefSys)koordRefSys.GetValue(i);
					// Only real coordinate systems are listed. Unknown, local and height systems
					// are left out.
					if (srs == eKoordRefSys.Unbekannt || srs == eKoordRefSys.IstLokal || OklabiObjekt.IstHoehensystem(srs))
						continue;

					int ord = (int)srs;
					// Zone systems are not listed at this level; they appear only under their
					// Gauß-Krüger zone.
					if (ord >= BenutzerEpsgBeginn)
						continue;

					string srsName = Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, ord);
					if (Umgebung.GibEinstellung<bool>(eEinstellung.SRS_bMitEpsgSchluessel)) {
						int srsEpsg = OklabiObjekt.GibEpsgCode(srs);
						if (srsEpsg > 0)
							srsName += " (" + srsEpsg + ")";
				    }
					// Names starting with "_" are never shown.
					if (srsName.StartsWith("_"))
						continue;
					bool bErrorSrsDoubleEntry = false;
					foreach (System.Windows.Forms.ToolStripMenuItem mnu in srs2plus.DropDownItems)
						if (mnu.Text.Equals(srsName)) {
							bErrorSrsDoubleEntry = true;
							break;
						}
					if (bErrorSrsDoubleEntry)
						continue;  // echte Doubletten sollte es nicht geben, da ein und dieselbe Enumeration nur einmal kommt

					System.Windows.Forms.ToolStripMenuItem srs3plus = new System.Windows.Forms.ToolStripMenuItem(srsName);
					srs2plus.DropDownItems.Add(srs3plus);
					srs3plus.Click += new System.EventHandler(this.srs_Click);
					srs3plus.Tag = srs;
					System.Windows.Forms.MenuItem srsMnu2plus = new System.Windows.Forms.MenuItem(srsName);
					this.srsMenuItem.MenuItems.Add(srsMnu2plus);
					srsMnu2plus.Tag = srs;

					// bei Gauß-Krüger-Zonen gleich noch die zugehörigen Zonensysteme zeigen
					if (srs == eKoordRefSys.Gauss_Krueger_Zone_2 || srs == eKoordRefSys.Gauss_Krueger_Zone_3 || srs == eKoordRefSys.Gauss_Krueger_Zone_4 || srs == eKoordRefSys.Gauss_Krueger_Zone_5) {
						srs3plus.DropDownOpening += new System.EventHandler(this.koordinatensystemToolStripMenuItem_SubItemDropDownOpening);
						koordinatensystemToolStripMenuItem_SubItemDropDownOpening(srsMnu2plus, new System.EventArgs());
					}
					srsMnu2plus.Click += new System.EventHandler(Navigator.srs_Add);
				}
			}
		}
		
		/// <summary>
		/// Füllen des Untermenüs einer Gauß-Krüger-Zone mit den zugehörigen Zonensystemen.
		/// </summary>
		/// <param name="sender">auslösendes Element für das Ereignis</param>
		/// <param name="e">Ereignisparameter</param>
		private void koordinatensystemToolStripMenuItem_SubItemDropDownOpening(object sender, System.EventArgs e) 
		{
			eKoordRefSys srs = eKoordRefSys.Unbekannt;
			// The handler serves both menu kinds: the ToolStrip item from its DropDownOpening
			// event, and the MenuItem from the direct call during the build.
			System.Windows.Forms.ToolStripMenuItem TSmnu = (sender is System.Windows.Forms.ToolStripMenuItem) ? (sender as System.Windows.Forms.ToolStripMenuItem) : null;
			System.Windows.Forms.MenuItem Mmnu = (sender is System.Windows.Forms.MenuItem) ? (sender as System.Windows.Forms.MenuItem) : null;
			if (TSmnu != null) {
				srs = (eKoordRefSys)TSmnu.Tag;
			} else if (Mmnu != null) {
				srs = (eKoordRefSys)Mmnu.Tag;
			}
			if (srs == eKoordRefSys.Unbekannt || srs == eKoordRefSys.IstLokal)
				return;
			// Any system other than Gauß-Krüger zones 2 to 5 leaves this at -1. Because every
			// computed zone number is 0 or more, no zone system is then added.
			int gkZoneNr = -1;
			switch (srs) {
				case eKoordRefSys.Gauss_Krueger_Zone_2: gkZoneNr = 2; break;
				case eKoordRefSys.Gauss_Krueger_Zone_3: gkZoneNr = 3; break;
				case eKoordRefSys.Gauss_Krueger_Zone_4: gkZoneNr = 4; break;
				case eKoordRefSys.Gauss_Krueger_Zone_5: gkZoneNr = 5; break;
			}
			// The submenu is filled only while empty, so repeated openings do not add the zone
			// systems again.
			if (TSmnu != null && TSmnu.DropDownItems.Count < 1 
			||  Mmnu  != null && Mmnu.MenuItems.Count < 1) {
				System.Array koordRefSys = System.Enum.GetValues(typeof(eKoordRefSys));
				for (int i=0; i < koordRefSys.Length; ++i) {
					eKoordRefSys usrEpsgZone = (eKoordRefSys)koordRefSys.GetValue(i);
					if (usrEpsgZone == eKoordRefSys.Unbekannt || usrEpsgZone == eKoordRefSys.IstLokal || OklabiObjekt.IstHoehensystem(usrEpsgZone))
						continue;
					// Values below the bound give negative offsets and are skipped. For example, a
					// value 312 above the bound gives 312 / 100 = 3, so it appears under Zone 3.
					int ordEpsgZone = (int)usrEpsgZone - BenutzerEpsgBeginn;
					if (ordEpsgZone >= 0) {
						int usrZoneNr = ordEpsgZone / 100;
						if (usrZoneNr != gkZoneNr)
							continue;
						string usrEpsgZoneName = Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)usrEpsgZone);
						if (Umgebung.GibEinstellung<bool>(eEinstellung.SRS_bMitEpsgSchluessel)) {
							int usrEpsgZoneEpsg = OklabiObjekt.GibEpsgCode(usrEpsgZone);
							if (usrEpsgZoneEpsg > 0)
								usrEpsgZoneName += " (" + usrEpsgZoneEpsg + ")";
						}
						if (usrEpsgZoneName.StartsWith("_"))
							continue;
						if (TSmnu != null) {
							System.Windows.Forms.ToolStripMenuItem srsLv1Cand = new System.Windows.Forms.ToolStripMenuItem(usrEpsgZoneName);
							TSmnu.DropDownItems.Add(srsLv1Cand);
							srsLv1Cand.Click += new System.EventHandler(this.srs_Click);
							srsLv1Cand.Tag = usrEpsgZone;
						}
						else if (Mmnu != null) {
							System.Windows.Forms.MenuItem srsLv1Dive = new System.Windows.Forms.MenuItem(usrEpsgZoneName);
							// Before the first zone child is added, a copy of the parent itself
							// (same text and Tag) is inserted first. The zone itself therefore
							// remains selectable as an entry once the item has sub-items.
							if (Mmnu.MenuItems.Count == 0) {
								srsLv1Dive.Text = Mmnu.Text;
								srsLv1Dive.Tag = Mmnu.Tag;
								Mmnu.MenuItems.Add(srsLv1Dive);
								srsLv1Dive.Click += new System.EventHandler(Navigator.srs_Add);
								srsLv1Dive = new System.Windows.Forms.MenuItem(usrEpsgZoneName);
							}
							Mmnu.MenuItems.Add(srsLv1Dive);
							srsLv1Dive.Click += new System.EventHandler(Navigator.srs_Add);
							srsLv1Dive.Tag = usrEpsgZone;
						}
					}
				}
			}
		}
		/// <summary>
		/// Festlegen, ob von außen die Wechselmöglichkeiten gesperrt werden sollen (durch Setzen des Wertes auf true).
		/// </summary>
		public bool IsDepending {
			get {
				return this.bDepending;
			}
			set {
				this.bDepending = value;
				// In dependent mode the profile editor command is hidden, so the profile cannot be
				// changed from here.
				this.openProfilEditor.Visible = !this.bDepending;
			}
		}
		/// <summary>
		/// Profildatei, die im Abhängigen Modus aktiviert wird
		/// </summary>
		public string Profildatei {
			get {
				return this.strProfilDatei;
			}
			set {
				this.strProfilDatei = value;
			}
		}
		/// <summary>
		/// Name des Profils, das im Abhängigen Modus aktiviert wird
		/// </summary>
		public string Profilname {
			get {
				return this.strProfilName;
			}
			set {
				this.strProfilName = value;
			}
		}
		/// <summary>
		/// Realisierung der Vorwahl aufgrund der im Abhängigen Modus empfangenen Angaben
		/// </summary>
		private void AktiviereProfil(object sender, System.EventArgs e) {

			// Preselection happens only when both a file and a profile name are given and the file
			// exists; otherwise the current profiles stay untouched.
			if (this.Profildatei != null && this.Profildatei.Length > 0
			&&  this.Profilname  != null && this.Profilname.Length  > 0
			&&  File.Exists(this.Profildatei))  {
				Profil.SetzeProfildatei(this.Profildatei);
				// Profiles are reread from the given file first, so the menu entries searched
				// below reflect that file.
				this.reset_profil_Click(this, new System.EventArgs());

				// die vorgewählten Angaben müssen zu Dateiname und Name eines der Profile passen
				Profil prfSelected = null;
				System.IO.FileInfo fiSelected = new FileInfo(this.Profildatei);
				foreach (System.Windows.Forms.ToolStripMenuItem mnu1 in this.profileToolStripMenuItem.DropDownItems) {
					foreach (System.Windows.Forms.ToolStripMenuItem mnu in mnu1.DropDownItems) {
						Profil pro = (Profil)mnu.Tag;
						if (pro != null) {
							string fil = pro.GibDateiname();
							if (fil != null && fil.Trim().Length > 0) {
								string filFullName = "";
								try {
									// Paths are compared in full form, so relative and absolute
									// spellings of the same file still match.
									filFullName = new System.IO.FileInfo(fil).FullName;
								} catch (Exception exc) {
									string msg = exc.Message;
									// If the stored name cannot be turned into a path, a marked
									// string is used instead, so the loop continues without
									// throwing.
									filFullName = ">>> " + fil;
								}
								if (fiSelected.FullName == filFullName)
									if (Object.Equals(this.Profilname, pro.GibName())) {
										prfSelected = pro;
										break;
									}
							}
						}
					}
				}
				// If no profile matches, the selection stays empty, as left by the reload.
				if (prfSelected != null)
					this.GewähltesProfil = prfSelected;
			}
		}
	}
}
