/*
 * Dialog that collects load settings: the caller fills it with SetzeVersionen and Befülle, shows
 * it, then reads the choices back through the properties. Befülle turns stored user settings into
 * control states, always taking the last entry of each setting list. The version combo box keeps
 * the Version objects in its Tag array at the same index as the items, and the SRS and encoding
 * boxes expect a Tag array aligned the same way. abbruch and schließt together record whether the
 * dialog ended by confirming or by cancelling.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using Oklabi_NET;
using OKSTRAWerkzeug;

namespace OKSTRAPlugin
{
	public class DBAuswahl : Form
	{
		/// <summary>
		/// schließt marks a close started by one of the two buttons, so FormClosing can treat every
		/// other close as a cancel.
		/// </summary>
		private bool abbruch, schließt;
		private OKSTRAWerkzeug.OKSTRAWerkzeug tool;
		private System.ComponentModel.IContainer components;
		private ComboBox comboBoxVersionen;
		private Label labelVersionen;
		private Button buttonSchliessen;
		private ComboBox comboBoxSRS;
		private Label labelSRS;
		private ComboBox comboBoxKodierung;
		private Label labelKodierung;
		private CheckBox checkBoxReset;
		private TextBox textBoxProtokoll;
		private Button buttonProtokoll;
		private CheckBox checkBoxProtokoll;
		private GroupBox groupBoxDimension;
		private RadioButton radioButton3D;
		private RadioButton radioButton2D;
		private CheckBox checkBoxGeometry;
		private CheckBox checkBoxExpress;
		private Label labelDatenbank;
		private Button buttonAbbrechen;
		private CheckBox checkBoxGeoReduz;

		public DBAuswahl(string datenbank, bool reset, OKSTRAWerkzeug.OKSTRAWerkzeug tool)
		{
			InitializeComponent();
			this.tool = tool;
			this.labelDatenbank.Text += datenbank;
			this.checkBoxReset.Checked = reset;
			// Tag arrays aligned with the items of the designer code
			this.comboBoxSRS.Tag = new eKoordRefSys[] { eKoordRefSys.DHDN_GK2, eKoordRefSys.DHDN_GK3, eKoordRefSys.DHDN_GK4, eKoordRefSys.DHDN_GK5,
				eKoordRefSys.ETRS89_UTM32, eKoordRefSys.ETRS89_UTM33, eKoordRefSys.GK3, eKoordRefSys.GK4, eKoordRefSys.GK5,
				eKoordRefSys.WGS84_LATLON, eKoordRefSys.ETRS89_LATLON, eKoordRefSys.Unbekannt };
			this.comboBoxKodierung.Tag = new String[] { "UTF8", "LATIN1" };
		}

		/// <summary>
		/// A missing or empty setting list leaves that control as it is. SetzeVersionen also sets
		/// checkBoxExpress, so calling it after this method replaces the stored express value.
		/// </summary>
		public void Befülle(DBMetadaten meta)
		{
			if (meta != null)
			{
				// Verschiedene Datenbankeinstellungen setzen...
				List<string> einstellungen = meta.GibBenutzerEinstellung("encoding");
				if (einstellungen!=null && einstellungen.Count > 0)
				{
					// ToLower makes the match case-insensitive, so "UTF-8" becomes "utf-8" and
					// selects index 0; any other spelling keeps the current selection.
					String ein = einstellungen[einstellungen.Count - 1].ToLower();
					if (ein == "utf8" || ein == "utf-8")
						comboBoxKodierung.SelectedIndex = 0;
					else if (ein == "latin1" || ein == "iso-8859-1")
						comboBoxKodierung.SelectedIndex = 1;
				}
				einstellungen = meta.GibBenutzerEinstellung("dimension");
				if (einstellungen!=null && einstellungen.Count > 0)
				{
					try
					{
						// A non-numeric value such as "zwei" throws and falls back to 2; any
						// number other than 3 also ends up as 2D through the setter.
						this.Dimension = Int32.Parse(einstellungen[einstellungen.Count - 1]);
					}
					catch (Exception exc)
					{
						string a = exc.Message;
						this.Dimension = 2;
					}
				}

				einstellungen = meta.GibBenutzerEinstellung("coordrefsys");
				if (einstellungen!=null && einstellungen.Count > 0)
				{
					try
					{
						int erg = Int32.Parse(einstellungen[einstellungen.Count - 1]);
						// A code is applied only if its text from Umgebung.GibTextZuWert contains
						// no "<"; otherwise the SRS selection is kept.
						if (Umgebung.GibTextZuWert(Oklabi_NET.eAufzaehlungen.KoordRefSys, erg).IndexOf("<") < 0)
						{
							eKoordRefSys erg1 = (eKoordRefSys) erg;
							comboBoxSRS.SelectedIndex = Array.IndexOf((eKoordRefSys[])comboBoxSRS.Tag, erg1);
						}
					}
					catch (Exception exc)
					{
						string a = exc.Message;
						this.Dimension = 2;
					}
				}
				einstellungen = meta.GibBenutzerEinstellung("genericgeometry");
				if (einstellungen!=null && einstellungen.Count > 0)
				{
					String ein = einstellungen[einstellungen.Count - 1].ToLower();
					// Only "1", "t", "j", "ja" and "true" (any case) count as set; every other
					// value, including "yes", unchecks the box.
					this.checkBoxGeometry.Checked = (ein == "1" || ein == "t" || ein == "j" || ein == "ja" || ein == "true");
				}
				einstellungen = meta.GibBenutzerEinstellung("express");
				if (einstellungen!=null && einstellungen.Count > 0)
				{
					String ein = einstellungen[einstellungen.Count - 1].ToLower();
					this.checkBoxExpress.Checked = (ein == "1" || ein == "t" || ein == "j" || ein == "ja" || ein == "true");
				}
				einstellungen = meta.GibBenutzerEinstellung("reducegeometry");
				if (einstellungen != null && einstellungen.Count > 0)
				{
					String ein = einstellungen[einstellungen.Count - 1].ToLower();
					this.checkBoxGeoReduz.Checked = (ein == "1" || ein == "t" || ein == "j" || ein == "ja" || ein == "true");
				}
				// overwrite only decides below whether an existing protocol file is deleted; it
				// does not change checkBoxReset.
				bool ueberschr = false;
				einstellungen = meta.GibBenutzerEinstellung("overwrite");
				if (einstellungen!=null && einstellungen.Count > 0)
				{
					String ein = einstellungen[einstellungen.Count - 1].ToLower();
					ueberschr = (ein == "1" || ein == "t" || ein == "j" || ein == "ja" || ein == "true");
				}
				
				einstellungen = meta.GibBenutzerEinstellung("protokoll");
				String proto = "";
				if (einstellungen!=null && einstellungen.Count > 0)
				{
					proto = einstellungen[einstellungen.Count - 1].Trim();
					FileInfo fi = new FileInfo(proto);
					try
					{
						// For a file that does not exist yet, creating and then deleting it checks
						// that the path can be written. An exception unchecks the protocol box,
						// but the path still goes into the text box.
						if (!fi.Exists)
						{
							StreamWriter sw = new StreamWriter(fi.FullName, false);
							if (sw != null)
							{
								sw.Close();
								sw = null;
								fi = new FileInfo(proto);
								fi.Delete();
							}
						}
						else if (ueberschr)
						{
							fi.Delete();
						}
						checkBoxProtokoll.Checked = true;
					}
					catch (Exception exc)
					{
						string f = exc.Message;
						checkBoxProtokoll.Checked = false;
					}
				}
				else
					checkBoxProtokoll.Checked = false;
				// Protokollieren needs both the checked box and non-blank text, so a path that
				// failed the check is shown but not used.
				textBoxProtokoll.Text = proto;
			}
		}

		/// <summary>
		/// The Tag array gets one slot more than the list. Its last slot stays null and lines up
		/// with the "&lt;keine&gt;" item added at the end. For example, two versions give items
		/// [v1, v2, "&lt;keine&gt;"] and Tag [v1, v2, null]. The express box is checked only if a
		/// version uses OKSTRAPlus, and it stays enabled when the ImportiereExpress setting is on.
		/// </summary>
		public void SetzeVersionen(ArrayList liste)
		{
			comboBoxVersionen.Items.Clear();
			comboBoxVersionen.Tag = null;
			if (liste != null && liste.Count > 0)
			{
				comboBoxVersionen.Tag = new Object[liste.Count + 1];
				IEnumerator ie = liste.GetEnumerator();
				int index = 0;
				bool haveExpress = false;
				while (ie.MoveNext())
				{
					Oklabi_NET.Version v = (Oklabi_NET.Version)ie.Current;
					if (v.GibModellierung().Equals(Oklabi_NET.eModellierung.OKSTRAPlus))
						haveExpress = true;
					comboBoxVersionen.Items.Add(v.GibText());
					((object[])comboBoxVersionen.Tag)[index++] = v;
				}
				this.checkBoxExpress.Checked = haveExpress;
				this.checkBoxExpress.Enabled =
					haveExpress || ((bool) Umgebung.GibEinstellung<bool>(eEinstellung.ImportiereExpress));
			}
			else
				comboBoxVersionen.Tag = new Object[1];

			comboBoxVersionen.Items.Add("<keine>");
			comboBoxVersionen.SelectedIndex = 0;
		}

		public Oklabi_NET.Version GewählteVersion
		{
			get
			{
				// This needs SetzeVersionen to have run and an item to be selected. "<keine>"
				// returns null.
				return (Oklabi_NET.Version)(((Object[]) comboBoxVersionen.Tag)[comboBoxVersionen.SelectedIndex]);
			}
		}
		public Oklabi_NET.eKoordRefSys GewähltesSRS
		{
			get
			{
				// An index outside the Tag array, such as -1 when nothing is selected, yields
				// Unbekannt.
				if (comboBoxSRS.SelectedIndex >= 0 &&
					comboBoxSRS.SelectedIndex < ((Oklabi_NET.eKoordRefSys[])comboBoxSRS.Tag).Length)
					return ((Oklabi_NET.eKoordRefSys[]) comboBoxSRS.Tag)[comboBoxSRS.SelectedIndex];
				else
					return Oklabi_NET.eKoordRefSys.Unbekannt;
			}
		}
		public String GewählteKodierung
		{
			get
			{
				if (comboBoxKodierung.SelectedIndex >= 0 &&
					comboBoxKodierung.SelectedIndex < ((String[])comboBoxKodierung.Tag).Length)
					return ((String[]) comboBoxKodierung.Tag)[comboBoxKodierung.SelectedIndex];
				else
					return "UTF8";
			}
		}
		/// <summary>
		/// checkBoxReset is disabled; the constructor's reset argument checks or clears it.
		/// </summary>
		public bool Überschreiben
		{
			get { return this.checkBoxReset.Checked;  }
		}
		public bool GenerischeGeometrie
		{
			get { return this.checkBoxGeometry.Checked;  }
		}
		public bool ExpressGeometrie
		{
			get { return this.checkBoxExpress.Checked;  }
			set { this.checkBoxExpress.Checked = value; }
		}
		public bool ReduzierteGeometrie
		{
			get { return this.checkBoxGeoReduz.Checked; }
		}

		public bool Protokollieren
		{
			// For example, a checked box with text "   " gives false.
			get { return this.checkBoxProtokoll.Checked && this.Protokolldatei.Trim().Length > 0;  }
		}

		public String Protokolldatei
		{
			get { return this.textBoxProtokoll.Text;  }
		}

		public int Dimension
		{
			get { return this.radioButton3D.Checked ? 3 : 2; }
			set
			{
				if (value == 3)
					this.radioButton3D.Checked = true;
				else
					this.radioButton2D.Checked = true;
			}
		}

		private void buttonSchliessen_Click(object sender, EventArgs e)
		{
			// Zumachen, ohne abzubrechen
			this.abbruch = false;
			schließt = true;
			Close();
		}

		private void checkBoxProtokoll_CheckedChanged(object sender, EventArgs e)
		{
			this.buttonProtokoll.Enabled = this.checkBoxProtokoll.Checked;
			this.textBoxProtokoll.Enabled = this.checkBoxProtokoll.Checked;
		}

		private void buttonProtokoll_Click(object sender, EventArgs e)
		{
			if (tool != null)
			{
				// A null result from the picker clears the path.
				string prot= tool.WähleDateiAus("(SQL-Protokoll)", "SQL-Dateien (*.sql)|*.sql", "", true);

				// Datei aber nicht löschen, falls der Nutzer abbricht...
				this.textBoxProtokoll.Text = (prot == null) ? "" : prot;
			}
		}

		private void buttonAbbrechen_Click(object sender, EventArgs e)
		{	this.abbruch = true;
			schließt = true;
			Close();
		}

		public bool IstAbgebrochen
		{
			set { this.abbruch = value;  }
			get { return this.abbruch;  }
		}

		/// <summary>
		/// Closing through the window frame or the keyboard counts as a cancel, and IstAbgebrochen
		/// then reports true.
		/// </summary>
		private void DBAuswahl_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Falls das Fenster ausserhalb des vorgesehenen Weges abgeschlossen wird, soll abgebrochen werden...
			if (!schließt)
				this.abbruch = true;
		}

		/// <summary>
		/// Clean up any resources being used.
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBAuswahl));
			this.comboBoxVersionen = new System.Windows.Forms.ComboBox();
			this.labelVersionen = new System.Windows.Forms.Label();
			this.buttonSchliessen = new System.Windows.Forms.Button();
			this.comboBoxSRS = new System.Windows.Forms.ComboBox();
			this.labelSRS = new System.Windows.Forms.Label();
			this.comboBoxKodierung = new System.Windows.Forms.ComboBox();
			this.labelKodierung = new System.Windows.Forms.Label();
			this.checkBoxReset = new System.Windows.Forms.CheckBox();
			this.textBoxProtokoll = new System.Windows.Forms.TextBox();
			this.buttonProtokoll = new System.Windows.Forms.Button();
			this.checkBoxProtokoll = new System.Windows.Forms.CheckBox();
			this.groupBoxDimension = new System.Windows.Forms.GroupBox();
			this.radioButton3D = new System.Windows.Forms.RadioButton();
			this.radioButton2D = new System.Windows.Forms.RadioButton();
			this.checkBoxGeometry = new System.Windows.Forms.CheckBox();
			this.checkBoxExpress = new System.Windows.Forms.CheckBox();
			this.labelDatenbank = new System.Windows.Forms.Label();
			this.buttonAbbrechen = new System.Windows.Forms.Button();
			this.checkBoxGeoReduz = new System.Windows.Forms.CheckBox();
			this.groupBoxDimension.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxVersionen
			// 
			this.comboBoxVersionen.DropDownWidth = 132;
			this.comboBoxVersionen.FormattingEnabled = true;
			this.comboBoxVersionen.Items.AddRange(new object[] {
            "<keine>"});
			this.comboBoxVersionen.Location = new System.Drawing.Point(14, 38);
			this.comboBoxVersionen.Name = "comboBoxVersionen";
			this.comboBoxVersionen.Size = new System.Drawing.Size(132, 21);
			this.comboBoxVersionen.TabIndex = 0;
			// 
			// labelVersionen
			// 
			this.labelVersionen.AutoSize = true;
			this.labelVersionen.Location = new System.Drawing.Point(161, 41);
			this.labelVersionen.Name = "labelVersionen";
			this.labelVersionen.Size = new System.Drawing.Size(115, 13);
			this.labelVersionen.TabIndex = 1;
			this.labelVersionen.Text = "Vorhandene Versionen";
			// 
			// buttonSchliessen
			// 
			this.buttonSchliessen.Location = new System.Drawing.Point(15, 244);
			this.buttonSchliessen.Name = "buttonSchliessen";
			this.buttonSchliessen.Size = new System.Drawing.Size(75, 26);
			this.buttonSchliessen.TabIndex = 2;
			this.buttonSchliessen.Text = "Wählen";
			this.buttonSchliessen.UseVisualStyleBackColor = true;
			this.buttonSchliessen.Click += new System.EventHandler(this.buttonSchliessen_Click);
			// 
			// comboBoxSRS
			// 
			this.comboBoxSRS.DropDownWidth = 132;
			this.comboBoxSRS.FormattingEnabled = true;
			this.comboBoxSRS.Items.AddRange(new object[] {
            "Gauss-Krüger 2 DHDN",
            "Gauss-Krüger 3 DHDN",
            "Gauss-Krüger 4 DHDN",
            "Gauss-Krüger 5 DHDN",
            "UTM32 N",
            "UTM33 N",
            "Pulkovo 42-83 3GK3",
            "Pulkovo 42-83 3GK4",
            "Pulkovo 42-83 3GK5",
            "WGS84",
            "ETRS89",
            "Ohne"});
			this.comboBoxSRS.Location = new System.Drawing.Point(14, 72);
			this.comboBoxSRS.Name = "comboBoxSRS";
			this.comboBoxSRS.Size = new System.Drawing.Size(132, 21);
			this.comboBoxSRS.TabIndex = 3;
			// 
			// labelSRS
			// 
			this.labelSRS.AutoSize = true;
			this.labelSRS.Location = new System.Drawing.Point(161, 75);
			this.labelSRS.Name = "labelSRS";
			this.labelSRS.Size = new System.Drawing.Size(201, 13);
			this.labelSRS.TabIndex = 4;
			this.labelSRS.Text = "Koordinatenreferenzsystem in Datenbank";
			// 
			// comboBoxKodierung
			// 
			this.comboBoxKodierung.DropDownWidth = 132;
			this.comboBoxKodierung.FormattingEnabled = true;
			this.comboBoxKodierung.Items.AddRange(new object[] {
            "UTF-8",
            "ISO-8859-1"});
			this.comboBoxKodierung.Location = new System.Drawing.Point(14, 106);
			this.comboBoxKodierung.Name = "comboBoxKodierung";
			this.comboBoxKodierung.Size = new System.Drawing.Size(132, 21);
			this.comboBoxKodierung.TabIndex = 5;
			// 
			// labelKodierung
			// 
			this.labelKodierung.AutoSize = true;
			this.labelKodierung.Location = new System.Drawing.Point(161, 109);
			this.labelKodierung.Name = "labelKodierung";
			this.labelKodierung.Size = new System.Drawing.Size(160, 13);
			this.labelKodierung.TabIndex = 6;
			this.labelKodierung.Text = "Zeichenkodierung in Datenbank";
			// 
			// checkBoxReset
			// 
			this.checkBoxReset.AutoSize = true;
			this.checkBoxReset.Checked = true;
			this.checkBoxReset.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxReset.Enabled = false;
			this.checkBoxReset.Location = new System.Drawing.Point(14, 186);
			this.checkBoxReset.Name = "checkBoxReset";
			this.checkBoxReset.Size = new System.Drawing.Size(125, 17);
			this.checkBoxReset.TabIndex = 7;
			this.checkBoxReset.Text = "Daten überschreiben";
			this.checkBoxReset.UseVisualStyleBackColor = true;
			// 
			// textBoxProtokoll
			// 
			this.textBoxProtokoll.Enabled = false;
			this.textBoxProtokoll.Location = new System.Drawing.Point(15, 216);
			this.textBoxProtokoll.Name = "textBoxProtokoll";
			this.textBoxProtokoll.Size = new System.Drawing.Size(336, 20);
			this.textBoxProtokoll.TabIndex = 8;
			// 
			// buttonProtokoll
			// 
			this.buttonProtokoll.Location = new System.Drawing.Point(357, 217);
			this.buttonProtokoll.Name = "buttonProtokoll";
			this.buttonProtokoll.Size = new System.Drawing.Size(33, 20);
			this.buttonProtokoll.TabIndex = 9;
			this.buttonProtokoll.Text = "...";
			this.buttonProtokoll.UseVisualStyleBackColor = true;
			this.buttonProtokoll.Click += new System.EventHandler(this.buttonProtokoll_Click);
			// 
			// checkBoxProtokoll
			// 
			this.checkBoxProtokoll.AutoSize = true;
			this.checkBoxProtokoll.Location = new System.Drawing.Point(303, 186);
			this.checkBoxProtokoll.Name = "checkBoxProtokoll";
			this.checkBoxProtokoll.Size = new System.Drawing.Size(91, 17);
			this.checkBoxProtokoll.TabIndex = 10;
			this.checkBoxProtokoll.Text = "SQL-Protokoll";
			this.checkBoxProtokoll.UseVisualStyleBackColor = true;
			this.checkBoxProtokoll.CheckedChanged += new System.EventHandler(this.checkBoxProtokoll_CheckedChanged);
			// 
			// groupBoxDimension
			// 
			this.groupBoxDimension.Controls.Add(this.radioButton3D);
			this.groupBoxDimension.Controls.Add(this.radioButton2D);
			this.groupBoxDimension.Location = new System.Drawing.Point(14, 140);
			this.groupBoxDimension.Name = "groupBoxDimension";
			this.groupBoxDimension.Size = new System.Drawing.Size(132, 34);
			this.groupBoxDimension.TabIndex = 11;
			this.groupBoxDimension.TabStop = false;
			this.groupBoxDimension.Text = "Koordinatendimension";
			// 
			// radioButton3D
			// 
			this.radioButton3D.AutoSize = true;
			this.radioButton3D.Location = new System.Drawing.Point(69, 14);
			this.radioButton3D.Name = "radioButton3D";
			this.radioButton3D.Size = new System.Drawing.Size(31, 17);
			this.radioButton3D.TabIndex = 1;
			this.radioButton3D.Text = "3";
			this.radioButton3D.UseVisualStyleBackColor = true;
			// 
			// radioButton2D
			// 
			this.radioButton2D.AutoSize = true;
			this.radioButton2D.Checked = true;
			this.radioButton2D.Location = new System.Drawing.Point(10, 14);
			this.radioButton2D.Name = "radioButton2D";
			this.radioButton2D.Size = new System.Drawing.Size(31, 17);
			this.radioButton2D.TabIndex = 0;
			this.radioButton2D.TabStop = true;
			this.radioButton2D.Text = "2";
			this.radioButton2D.UseVisualStyleBackColor = true;
			// 
			// checkBoxGeometry
			// 
			this.checkBoxGeometry.AutoSize = true;
			this.checkBoxGeometry.Location = new System.Drawing.Point(161, 136);
			this.checkBoxGeometry.Name = "checkBoxGeometry";
			this.checkBoxGeometry.Size = new System.Drawing.Size(195, 17);
			this.checkBoxGeometry.TabIndex = 12;
			this.checkBoxGeometry.Text = "Geometrie als GEOMETRY anlegen";
			this.checkBoxGeometry.UseVisualStyleBackColor = true;
			// 
			// checkBoxExpress
			// 
			this.checkBoxExpress.AutoSize = true;
			this.checkBoxExpress.Checked = true;
			this.checkBoxExpress.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxExpress.Location = new System.Drawing.Point(161, 161);
			this.checkBoxExpress.Name = "checkBoxExpress";
			this.checkBoxExpress.Size = new System.Drawing.Size(199, 17);
			this.checkBoxExpress.TabIndex = 13;
			this.checkBoxExpress.Text = "OKSTRA-Geometrieformat speichern";
			this.checkBoxExpress.UseVisualStyleBackColor = true;
			// 
			// labelDatenbank
			// 
			this.labelDatenbank.AutoSize = true;
			this.labelDatenbank.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelDatenbank.Location = new System.Drawing.Point(14, 9);
			this.labelDatenbank.Name = "labelDatenbank";
			this.labelDatenbank.Size = new System.Drawing.Size(81, 13);
			this.labelDatenbank.TabIndex = 14;
			this.labelDatenbank.Text = "Verbunden mit: ";
			// 
			// buttonAbbrechen
			// 
			this.buttonAbbrechen.Location = new System.Drawing.Point(106, 244);
			this.buttonAbbrechen.Name = "buttonAbbrechen";
			this.buttonAbbrechen.Size = new System.Drawing.Size(75, 26);
			this.buttonAbbrechen.TabIndex = 15;
			this.buttonAbbrechen.Text = "Abbrechen";
			this.buttonAbbrechen.UseVisualStyleBackColor = true;
			this.buttonAbbrechen.Click += new System.EventHandler(this.buttonAbbrechen_Click);
			// 
			// checkBoxGeoReduz
			// 
			this.checkBoxGeoReduz.AutoSize = true;
			this.checkBoxGeoReduz.Checked = true;
			this.checkBoxGeoReduz.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxGeoReduz.Location = new System.Drawing.Point(161, 186);
			this.checkBoxGeoReduz.Name = "checkBoxGeoReduz";
			this.checkBoxGeoReduz.Size = new System.Drawing.Size(126, 17);
			this.checkBoxGeoReduz.TabIndex = 16;
			this.checkBoxGeoReduz.Text = "Geometrie reduzieren";
			this.checkBoxGeoReduz.UseVisualStyleBackColor = true;
			// 
			// DBAuswahl
			// 
			this.AcceptButton = this.buttonSchliessen;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(404, 274);
			this.Controls.Add(this.checkBoxGeoReduz);
			this.Controls.Add(this.buttonAbbrechen);
			this.Controls.Add(this.labelDatenbank);
			this.Controls.Add(this.checkBoxExpress);
			this.Controls.Add(this.checkBoxGeometry);
			this.Controls.Add(this.groupBoxDimension);
			this.Controls.Add(this.checkBoxProtokoll);
			this.Controls.Add(this.buttonProtokoll);
			this.Controls.Add(this.textBoxProtokoll);
			this.Controls.Add(this.checkBoxReset);
			this.Controls.Add(this.labelKodierung);
			this.Controls.Add(this.comboBoxKodierung);
			this.Controls.Add(this.labelSRS);
			this.Controls.Add(this.comboBoxSRS);
			this.Controls.Add(this.buttonSchliessen);
			this.Controls.Add(this.labelVersionen);
			this.Controls.Add(this.comboBoxVersionen);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(377, 230);
			this.Name = "DBAuswahl";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Einstellungen auswählen";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DBAuswahl_FormClosing);
			this.groupBoxDimension.ResumeLayout(false);
			this.groupBoxDimension.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
