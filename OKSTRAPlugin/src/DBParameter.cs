/*
 * Dialog for the PostgreSQL connection parameters: server, database, schema, port, user and
 * password. DBVerbindung holds one shared instance, fills it with initial values, shows it and
 * reads the values back unless IstAbgebrochen is set.
 */
using System;
using System.Windows.Forms;

namespace OKSTRAPlugin
{
    public class DBParameter : Form
    {
        /// <summary>
        /// Starts false and is set only in OnFormClosing, so IstAbgebrochen stays false until the
        /// window has been closed once.
        /// </summary>
        private bool abbruch;
        private TextBox textBoxServer, textBoxDatenbank, textBoxSchema, textBoxPort, textBoxBenutzer, textBoxPasswort;
        private Button buttonVerbinden, buttonAbbrechen;

        public DBParameter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Getters trim the field text, and setters turn null into an empty field.
        /// </summary>
        public string Server { get { return textBoxServer.Text.Trim(); } set { textBoxServer.Text = value ?? ""; } }

        public string Datenbank { get { return textBoxDatenbank.Text.Trim(); } set { textBoxDatenbank.Text = value ?? ""; } }

        public string Schema { get { return textBoxSchema.Text.Trim(); } set { textBoxSchema.Text = value ?? ""; } }

        /// <summary>
        /// For example, " 5433 " gives 5433 after trimming, and an empty field gives 5432.
        /// </summary>
        public int Portnummer
        {
            // A port that does not parse gives the PostgreSQL default 5432.
            get { int port; return int.TryParse(textBoxPort.Text.Trim(), out port) ? port : 5432; }
            set { textBoxPort.Text = value.ToString(); }
        }

        public string Benutzername { get { return textBoxBenutzer.Text.Trim(); } set { textBoxBenutzer.Text = value ?? ""; } }

        /// <summary>
        /// Not trimmed, so leading and trailing spaces stay part of the password.
        /// </summary>
        public string Passwort { get { return textBoxPasswort.Text; } set { textBoxPasswort.Text = value ?? ""; } }

        /// <summary>
        /// true after "Abbrechen" or closing the window any other way than "Verbinden"; false before the
        /// dialog was shown, so that batch runs connect with the values set here.
        /// </summary>
        public bool IstAbgebrochen { get { return abbruch; } set { abbruch = value; } }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only buttonVerbinden carries DialogResult.OK, so Escape, "Abbrechen" or the close
            // box all set abbruch to true. This runs on every close, so each showing decides it
            // anew.
            abbruch = DialogResult != DialogResult.OK;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Puts a label and a text box in row zeile, 28 pixels apart. For row 3, the label sits at
        /// y=99 and the box at y=96.
        /// </summary>
        private TextBox Feld(string name, string text, int zeile)
        {
            Label label = new Label();
            label.Text = text;
            label.Location = new System.Drawing.Point(12, 15 + zeile * 28);
            label.Size = new System.Drawing.Size(90, 20);
            TextBox feld = new TextBox();
            feld.Name = name;
            feld.Location = new System.Drawing.Point(105, 12 + zeile * 28);
            feld.Size = new System.Drawing.Size(200, 20);
            this.Controls.Add(label);
            this.Controls.Add(feld);
            return feld;
        }

        /// <summary>
        /// The six rows end with the password box at y=152, so the buttons at y=185 sit below them.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.textBoxServer = Feld("textBoxServer", "Server", 0);
            this.textBoxDatenbank = Feld("textBoxDatenbank", "Datenbank", 1);
            this.textBoxSchema = Feld("textBoxSchema", "Schema", 2);
            this.textBoxPort = Feld("textBoxPort", "Port", 3);
            this.textBoxPort.Text = "5432";
            this.textBoxBenutzer = Feld("textBoxBenutzer", "Benutzer", 4);
            this.textBoxPasswort = Feld("textBoxPasswort", "Passwort", 5);
            this.textBoxPasswort.UseSystemPasswordChar = true;
            this.buttonVerbinden = new Button();
            this.buttonVerbinden.Name = "buttonVerbinden";
            this.buttonVerbinden.Text = "Verbinden";
            this.buttonVerbinden.Location = new System.Drawing.Point(105, 185);
            this.buttonVerbinden.DialogResult = DialogResult.OK;
            this.buttonAbbrechen = new Button();
            this.buttonAbbrechen.Name = "buttonAbbrechen";
            this.buttonAbbrechen.Text = "Abbrechen";
            this.buttonAbbrechen.Location = new System.Drawing.Point(230, 185);
            this.buttonAbbrechen.DialogResult = DialogResult.Cancel;
            this.Controls.Add(this.buttonVerbinden);
            this.Controls.Add(this.buttonAbbrechen);
            this.AcceptButton = this.buttonVerbinden;
            this.CancelButton = this.buttonAbbrechen;
            this.ClientSize = new System.Drawing.Size(320, 220);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DBParameter";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "PostgreSQL-Verbindung";
            this.ResumeLayout(false);
        }
    }
}
