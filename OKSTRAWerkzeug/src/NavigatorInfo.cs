/*
 * Shows the information window with title, description and version lines. The constructor chooses
 * the profile editor wording or the standard tool wording from the tool's IstProfilEditor flag. It
 * then fills the build date, library, release and schema database lines from Umgebung. The Express
 * schema line is updated only if one of the loaded Oklabi versions has a data model named
 * "OKSTRA".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Oklabi_NET;
using OKSTRAWerkzeug;

namespace OKSTRAWerkzeug
{
	/// <summary>
	/// Zusammenfassung für NavigatorInfo.
	/// </summary>
	public class NavigatorInfo : NavigatorForm
	{
		private IContainer components;
		#region Felder
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button buttonSchliessen;
		private System.Windows.Forms.TextBox textBoxÜberschrift1;
		private System.Windows.Forms.TextBox textBoxExpress;
		private System.Windows.Forms.TextBox textBoxHerausgeber;
		private System.Windows.Forms.TextBox textBoxVersion;
		private System.Windows.Forms.TextBox textBoxBeschreibung;
		private System.Windows.Forms.TextBox textBoxRealisierung;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.TextBox textBoxSchemaDB;
    private System.Windows.Forms.TextBox textBoxWerkzeug;
    private System.Windows.Forms.TextBox textBoxBibliothek;
    private System.Windows.Forms.TextBox textBoxBaudatum;
		#endregion
		
		
		#region Konstruktoren
		public NavigatorInfo(OKSTRAWerkzeug tool)
			: base()
		{
      // A null tool is treated as the standard tool, not the profile editor.
      bool editor = tool == null ? false : tool.IstProfilEditor;
      //
			// Benoetigt fuer die Unterstuetzung des Designers
			//
			InitializeComponent();
      string version = "";
      // The same suffix closes both description variants.
      string suffix = ", basierend auf der OKSTRA®-Klassenbibliothek (Oklabi)";
      if (editor) {
        textBoxÜberschrift1.Text = "OKSTRA-Profileditor";
        textBoxBeschreibung.Text = "Editor für OKSTRA-Profile" + suffix;
        version = "Profileditor";
      } else {
        textBoxÜberschrift1.Text = "OKSTRA-Werkzeug";
        textBoxBeschreibung.Text = "Werkzeuge für die Untersuchung von OKSTRA-Daten" + suffix;
        version = "Werkzeug";
      }
      // Paket
      textBoxWerkzeug.Text = version + "-Version: " + Umgebung.GibOKLABIReleaseDatum();
      // Erstellungsdatum
      textBoxBaudatum.Text = "Erstellt am: " + Umgebung.GibEinstellung<string>(eEinstellung.Baudatum);
      // Version der Oklabi-Bibliothek
			textBoxVersion.Text = "Oklabi-Version: " + Umgebung.GibOKLABIReleaseVersionURL();
      // Version der Oklabi-Bibliothek
      textBoxBibliothek.Text = "Bibliotheks-Version: " + Umgebung.GibOKLABIReleaseVersion();
      // Version der Schema-Datenbank
			textBoxSchemaDB.Text = "Schema-DB: " + Umgebung.GibSchemaDBVersion();

      // Express
			bool isOkstraLoaded = false;
			Enumerator iter = Oklabi_NET.Version.GibEnumerator();
			while (iter.MoveNext())
			{
        // The loop stops at the first version whose data model is named "OKSTRA".
        if ((iter.Current as Oklabi_NET.Version).GibFachdatenmodell().GibName() == "OKSTRA")
        {
          isOkstraLoaded = true;
          break;
        }
			}
			// Without such a model the box keeps its designer text "Express-Schema:".
			if (isOkstraLoaded)
			{
        textBoxExpress.Text = isOkstraLoaded ? "Express-Schema: " + Umgebung.GibExpressVersion() : "";
			}
		}
		#endregion
		
		#region Auslösereaktionen
		/// <summary>
		/// Calls Close directly, so geschlossen is still false when FormClosing fires, and the
		/// inherited ExitKnopf treats this close as a cancel and sets Abgebrochen.
		/// </summary>
		private void Schliesse(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		#region Überschreibungen
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a filled panel holding the read-only borderless text boxes and two logos taken
		/// from the resources, plus a panel docked at the bottom that holds the close button wired
		/// to Schliesse.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
      this.textBoxBaudatum = new System.Windows.Forms.TextBox();
      this.textBoxBibliothek = new System.Windows.Forms.TextBox();
      this.textBoxWerkzeug = new System.Windows.Forms.TextBox();
      this.textBoxSchemaDB = new System.Windows.Forms.TextBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.textBoxBeschreibung = new System.Windows.Forms.TextBox();
			this.textBoxRealisierung = new System.Windows.Forms.TextBox();
			this.textBoxExpress = new System.Windows.Forms.TextBox();
			this.textBoxHerausgeber = new System.Windows.Forms.TextBox();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.textBoxÜberschrift1 = new System.Windows.Forms.TextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.buttonSchliessen = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(465, 459);
			this.panel1.TabIndex = 0;
			// 
			// panel3
			// 
      this.panel3.Controls.Add(this.textBoxBaudatum);
      this.panel3.Controls.Add(this.textBoxBibliothek);
      this.panel3.Controls.Add(this.textBoxWerkzeug);
      this.panel3.Controls.Add(this.textBoxSchemaDB);
			this.panel3.Controls.Add(this.pictureBox2);
			this.panel3.Controls.Add(this.pictureBox1);
			this.panel3.Controls.Add(this.textBoxBeschreibung);
			this.panel3.Controls.Add(this.textBoxRealisierung);
			this.panel3.Controls.Add(this.textBoxExpress);
			this.panel3.Controls.Add(this.textBoxHerausgeber);
			this.panel3.Controls.Add(this.textBoxVersion);
			this.panel3.Controls.Add(this.textBoxÜberschrift1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(465, 419);
			this.panel3.TabIndex = 1;
			// 
      // textBoxBaudatum
			// 
      this.textBoxBaudatum.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBoxBaudatum.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.textBoxBaudatum.Location = new System.Drawing.Point(14, 249);
      this.textBoxBaudatum.Multiline = true;
      this.textBoxBaudatum.Name = "textBoxBaudatum";
      this.textBoxBaudatum.ReadOnly = true;
      this.textBoxBaudatum.Size = new System.Drawing.Size(430, 20);
      this.textBoxBaudatum.TabIndex = 12;
      this.textBoxBaudatum.Text = "Erstellt am: ";
			// 
			// textBoxBibliothek
			// 
      this.textBoxBibliothek.AcceptsReturn = true;
      this.textBoxBibliothek.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBoxBibliothek.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.textBoxBibliothek.Location = new System.Drawing.Point(14, 295);
      this.textBoxBibliothek.Multiline = true;
      this.textBoxBibliothek.Name = "textBoxBibliothek";
      this.textBoxBibliothek.ReadOnly = true;
      this.textBoxBibliothek.Size = new System.Drawing.Size(430, 20);
      this.textBoxBibliothek.TabIndex = 11;
      this.textBoxBibliothek.Text = "Bibliotheks-Version: ";
			// 
      // textBoxWerkzeug
      // 
      this.textBoxWerkzeug.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBoxWerkzeug.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.textBoxWerkzeug.Location = new System.Drawing.Point(14, 226);
      this.textBoxWerkzeug.Multiline = true;
      this.textBoxWerkzeug.Name = "textBoxWerkzeug";
      this.textBoxWerkzeug.ReadOnly = true;
      this.textBoxWerkzeug.Size = new System.Drawing.Size(430, 20);
      this.textBoxWerkzeug.TabIndex = 10;
      this.textBoxWerkzeug.Text = "Werkzeug-Version: ";
      // 
			// textBoxSchemaDB
			// 
      this.textBoxSchemaDB.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBoxSchemaDB.Font = new System.Drawing.Font("Verdana", 9.75F);
      this.textBoxSchemaDB.Location = new System.Drawing.Point(14, 341);
      this.textBoxSchemaDB.Multiline = true;
      this.textBoxSchemaDB.Name = "textBoxSchemaDB";
      this.textBoxSchemaDB.ReadOnly = true;
      this.textBoxSchemaDB.Size = new System.Drawing.Size(430, 72);
      this.textBoxSchemaDB.TabIndex = 9;
      this.textBoxSchemaDB.Text = "Schema-Datenbank: ";
      // 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(Resources.Logo_64));
			this.pictureBox2.Location = new System.Drawing.Point(26, 147);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(64, 64);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 8;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.pictureBox1.Image = ((System.Drawing.Image)(Resources.bast_logo_20230210));
			this.pictureBox1.Location = new System.Drawing.Point(14, 92);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(88, 49);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox1.TabIndex = 7;
			this.pictureBox1.TabStop = false;
			// 
			// textBoxBeschreibung
			// 
			this.textBoxBeschreibung.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxBeschreibung.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxBeschreibung.Location = new System.Drawing.Point(9, 49);
			this.textBoxBeschreibung.Multiline = true;
			this.textBoxBeschreibung.Name = "textBoxBeschreibung";
			this.textBoxBeschreibung.ReadOnly = true;
			this.textBoxBeschreibung.Size = new System.Drawing.Size(435, 37);
			this.textBoxBeschreibung.TabIndex = 6;
			this.textBoxBeschreibung.Text = "Werkzeuge für die Untersuchung von OKSTRA-Daten, basierend auf der OKSTRA®-Klass"+
"enbibliothek (Oklabi)";
			// 
			// textBoxRealisierung
			// 
			this.textBoxRealisierung.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxRealisierung.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxRealisierung.Location = new System.Drawing.Point(108, 171);
			this.textBoxRealisierung.Multiline = true;
			this.textBoxRealisierung.Name = "textBoxRealisierung";
			this.textBoxRealisierung.ReadOnly = true;
			this.textBoxRealisierung.Size = new System.Drawing.Size(336, 21);
			this.textBoxRealisierung.TabIndex = 5;
			this.textBoxRealisierung.Text = "Realisierung: Beispielfirma GmbH, Beispielstadt";
			// 
      // textBoxExpress
			// 
      this.textBoxExpress.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBoxExpress.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.textBoxExpress.Location = new System.Drawing.Point(14, 318);
      this.textBoxExpress.Multiline = true;
      this.textBoxExpress.Name = "textBoxExpress";
      this.textBoxExpress.ReadOnly = true;
      this.textBoxExpress.Size = new System.Drawing.Size(430, 20);
      this.textBoxExpress.TabIndex = 4;
      this.textBoxExpress.Text = "Express-Schema:";
      // 
			// textBoxHerausgeber
			// 
			this.textBoxHerausgeber.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxHerausgeber.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxHerausgeber.Location = new System.Drawing.Point(108, 106);
			this.textBoxHerausgeber.Multiline = true;
			this.textBoxHerausgeber.Name = "textBoxHerausgeber";
			this.textBoxHerausgeber.ReadOnly = true;
			this.textBoxHerausgeber.Size = new System.Drawing.Size(336, 21);
			this.textBoxHerausgeber.TabIndex = 3;
			this.textBoxHerausgeber.Text = "Herausgeber: Beispielbehörde";
			// 
			// textBoxVersion
			// 
			this.textBoxVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxVersion.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxVersion.Location = new System.Drawing.Point(14, 272);
			this.textBoxVersion.Multiline = true;
			this.textBoxVersion.Name = "textBoxVersion";
			this.textBoxVersion.ReadOnly = true;
			this.textBoxVersion.Size = new System.Drawing.Size(430, 20);
			this.textBoxVersion.TabIndex = 2;
			this.textBoxVersion.Text = "Oklabi-Version: ";
			// 
			// textBoxÜberschrift1
			// 
			this.textBoxÜberschrift1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxÜberschrift1.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxÜberschrift1.Location = new System.Drawing.Point(8, 10);
			this.textBoxÜberschrift1.Multiline = true;
			this.textBoxÜberschrift1.Name = "textBoxÜberschrift1";
			this.textBoxÜberschrift1.ReadOnly = true;
			this.textBoxÜberschrift1.Size = new System.Drawing.Size(436, 32);
			this.textBoxÜberschrift1.TabIndex = 1;
			this.textBoxÜberschrift1.Text = "OKSTRA-Werkzeug";
			this.textBoxÜberschrift1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.buttonSchliessen);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 419);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(465, 40);
			this.panel2.TabIndex = 0;
			// 
			// buttonSchliessen
			// 
			this.buttonSchliessen.Location = new System.Drawing.Point(9, 9);
			this.buttonSchliessen.Name = "buttonSchliessen";
			this.buttonSchliessen.Size = new System.Drawing.Size(87, 23);
			this.buttonSchliessen.TabIndex = 0;
			this.buttonSchliessen.Text = "Schließen";
			this.buttonSchliessen.UseVisualStyleBackColor = true;
			this.buttonSchliessen.Click += new System.EventHandler(this.Schliesse);
			// 
			// NavigatorInfo
			// 
			this.ClientSize = new System.Drawing.Size(465, 459);
			this.Controls.Add(this.panel1);
			this.Name = "NavigatorInfo";
			this.Text = "Information";
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
