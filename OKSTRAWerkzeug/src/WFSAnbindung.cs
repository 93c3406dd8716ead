/*
 * A dialog for fetching data from a web feature service: it turns the URL, credentials and
 * parameter text into HTTP requests, loads the service capabilities into an object-type list, and
 * then requests feature data for the object types picked from that list. Two request objects are
 * built lazily and cached in fields. Any change to the URL, the protocol, the object count or the
 * model version clears them through property setters, which release the old object with Vernichte.
 * The data request depends on the capabilities, because it reads the selected type names from the
 * list filled from them. The data download runs on a background worker while the UI thread pumps
 * messages until the worker finishes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

using Oklabi_NET;

namespace OKSTRAWerkzeug
{
  /// <summary>
  /// Reached through the constructor's OKSTRAWerkzeug reference, which supplies the model versions,
  /// the progress bar and the file viewer.
  /// </summary>
  public class WFSAnbindung : NavigatorForm
  {
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Cached data request. It is rebuilt when it is null or when the selected type names differ
    /// from lastTypes.
    /// </summary>
    private Oklabi_NET.HttpEingabe eingabe;
    /// <summary>
    /// Cached GetCapabilities request. It stays in use until a setter call replaces it or sets it
    /// to null.
    /// </summary>
    private Oklabi_NET.HttpEingabe capabilities;
    private OKSTRAWerkzeug werkzeug;
    private Oklabi_NET.Version  version;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.TextBox textBoxURL;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.TextBox textBoxParameter;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.NumericUpDown numericUpDown1;
    private System.Windows.Forms.Button buttonCapabilities;
    private System.Windows.Forms.Button buttonLesen;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.TextBox textBoxUser;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.TextBox textBoxPassword;
    private Objektartliste oaliste;
    private System.Windows.Forms.GroupBox groupBox6;
    private System.Windows.Forms.RadioButton radioButtonSOAP;
    private System.Windows.Forms.RadioButton radioButtonPOST;
    private System.Windows.Forms.RadioButton radioButtonGet;
    private System.Windows.Forms.Button buttonShowCaps;
    private System.Windows.Forms.GroupBox groupBox7;
    private System.Windows.Forms.ComboBox comboBoxVersion;
    /// <summary>
    /// Set by buttonLesen_Click and by the Datei getter. When it is true after a download, the data
    /// request is discarded.
    /// </summary>
    private bool cancelled;
    /// <summary>
    /// Type-name string that was written into the last data request. The Datei getter compares it
    /// with the current selection to decide whether the cached request can be reused.
    /// </summary>
    private string lastTypes = "";
    private System.Windows.Forms.GroupBox groupBox8;
    private System.Windows.Forms.CheckBox checkBoxAuthent;
    private System.Windows.Forms.GroupBox groupBox9;
    private System.Windows.Forms.Button buttonGetData;
    private System.Windows.Forms.Button buttonReset;
    private System.Windows.Forms.Button buttonClose;
    private System.ComponentModel.BackgroundWorker backgroundWorker1;
    /// <summary>
    /// Message text written by the background worker and its completion handler. The Datei getter
    /// shows it once the worker is no longer busy.
    /// </summary>
    private string meldung = "";
    private System.Windows.Forms.Label labelVsn;
    private System.Windows.Forms.Label labelService;
    private System.Windows.Forms.ComboBox comboBoxVsn;
    private System.Windows.Forms.ComboBox comboBoxService;

    /// <summary>
    /// The service and version combos get their indices before GetParameter reads them. Index 1 of
    /// the version combo selects "1.1.0". The model-version combo lists the keys of
    /// wrkzg.Versionen, and its Tag keeps that collection so getCapabilities can look up the
    /// Version object by the selected key. The last entry is preselected.
    /// </summary>
    public WFSAnbindung(OKSTRAWerkzeug wrkzg)
    {
      InitializeComponent();
      this.werkzeug = wrkzg;
      this.textBoxURL.Text = "";
      this.comboBoxService.SelectedIndex = 0;
      this.comboBoxVsn.SelectedIndex = 1;
      this.textBoxParameter.Text = GetParameter("GetFeature", "");
      if (wrkzg != null)
      {
        this.version = wrkzg.GewählteVersion;
        this.comboBoxVersion.Items.Clear();
        this.comboBoxVersion.Tag = wrkzg.Versionen;
        foreach (DictionaryEntry en in wrkzg.Versionen)
          this.comboBoxVersion.Items.Add(en.Key);
        if (this.comboBoxVersion.Items.Count > 0)
          this.comboBoxVersion.SelectedIndex = this.comboBoxVersion.Items.Count - 1;
      }
    }

    /// <summary>
    /// Joins the key-value pairs of the query. For example, ("GetFeature", "") with WFS and 1.1.0
    /// selected gives "SERVICE=WFS&amp;VERSION=1.1.0&amp;REQUEST=GetFeature&amp;TYPENAME=". A null
    /// or blank request drops REQUEST, and a null type drops TYPENAME, as the capabilities query
    /// does.
    /// </summary>
    private string GetParameter(string request, string type)
    {
      return "SERVICE=" + this.comboBoxService.SelectedItem?.ToString() +
            "&VERSION=" + this.comboBoxVsn.SelectedItem?.ToString() +
                (request == null || request.Trim().Length == 0 ? "" : "&REQUEST=" + request) +
                (type == null ? "" : "&TYPENAME=" + type);
    }

    /// <summary>
    /// Reading this property can fetch the capabilities when either the list or the capabilities
    /// request is missing.
    /// </summary>
    public Objektartliste OaListe
    {
      get
      {
        if (this.capabilities == null || this.oaliste == null)
          this.getCapabilities();
        return this.oaliste;
      }
    }

 

  public Oklabi_NET.HttpEingabe Datei
    {
      get
      {
        // Reading the type names first may trigger the capabilities fetch. It must happen before
        // the cache check below, which compares against lastTypes.
        string s = this.OaListe.Typen;
        if (s != this.lastTypes && this.eingabe != null)
        {
          this.eingabe.Vernichte();
          this.eingabe = null;
        }
        if (this.eingabe == null)
        {
          eingabe = Oklabi_NET.HttpEingabe.Erzeuge();
          eingabe.SetzeURL(this.textBoxURL.Text);
        
          string param = "";

          if (this.radioButtonGet.Checked)
          {
            // A "?" is added only when the URL does not already end with one, so the query can be
            // appended directly.
            if (!this.textBoxURL.Text.EndsWith("?"))
              param = "?";
            // When checked, the credentials travel as USER and PASSWORD query parameters and the
            // request's own user and password are cleared. Otherwise they are handed to the
            // request object instead.
            if (this.checkBoxAuthent.Checked)
            {
              this.eingabe.SetzeUser("");
              this.eingabe.SetzePassword("");
              param += "USER=" + this.textBoxUser.Text + "&PASSWORD=" + this.textBoxPassword.Text + "&";
            }
            else
            {
              this.eingabe.SetzeUser(this.textBoxUser.Text);
              this.eingabe.SetzePassword(this.textBoxPassword.Text);
            }

            param += this.textBoxParameter.Text;

            // The TYPENAME key is matched case-insensitively and always written back in upper case
            // with the current selection. For example, "…&TYPENAME=&X=1" with s "a,b" becomes
            // "…&TYPENAME=a,b&X=1". Without a following "&", everything after the key is replaced.
            int i = param.ToLower().IndexOf("typename=");
            if (i > 0)
            {
              int amp = param.Substring(i).IndexOf("&");
              if (amp > 0)
                param = param.Substring(0, i) + "TYPENAME=" + s + "&" + param.Substring(i + amp + 1);
              else
                param = param.Substring(0, i) + "TYPENAME=" + s;
            }

            // The query always ends with "&".
            if (!param.EndsWith("&"))
              param += "&";
            this.eingabe.SetzeRequest(param);
            this.meldung = "";
            // Inputs that would clear this request are disabled for the download. The loop keeps
            // the UI responsive while the getter waits, so callers still get a finished request
            // back.
            this.textBoxURL.Enabled = false;
            this.numericUpDown1.Enabled = false;
            this.comboBoxVersion.Enabled = false;
            this.backgroundWorker1.RunWorkerAsync();
            this.cancelled = false;
            while (this.backgroundWorker1.IsBusy)
              Application.DoEvents();
            if (this.meldung.Length > 0)
              Fehlermeldung.Information("Beim Zugriff auf den Dienst per HTTP GET ist folgende Meldung aufgetreten:\n" 
                + this.meldung);
            // A cancelled download is dropped, so the next access builds and fetches again.
            if (this.cancelled)
            {
              this.eingabe.Vernichte();
              eingabe = null;
            }
          }
      }
        this.lastTypes = s;
        return this.eingabe;
      }
      // Setting null is how the change handlers invalidate the request. The previous object is
      // released first.
      set
      {
        if (this.eingabe != null)
          this.eingabe.Vernichte();
        this.eingabe = value;
      }
    }

    public Oklabi_NET.HttpEingabe Capabilities
    {
      get
      {
        if (this.capabilities == null)
        {
          capabilities = Oklabi_NET.HttpEingabe.Erzeuge();
          capabilities.SetzeURL(this.textBoxURL.Text);
          // Any protocol other than GET is marked as a POST request.
          capabilities.SetzePostRequest(!radioButtonGet.Checked);
          
          if (this.radioButtonGet.Checked)
          {
            string param = "";

            if (!this.textBoxURL.Text.EndsWith("?"))
              param = "?";
            if (this.checkBoxAuthent.Checked)
            {
              this.capabilities.SetzeUser("");
              this.capabilities.SetzePassword("");
              param += "USER=" + this.textBoxUser.Text + "&PASSWORD=" + this.textBoxPassword.Text + "&";
            }
            else
            {
              this.capabilities.SetzeUser(this.textBoxUser.Text);
              this.capabilities.SetzePassword(this.textBoxPassword.Text);
            }
            // Passing a null type leaves TYPENAME out of the capabilities query.
            param += this.GetParameter("GetCapabilities", null);
            capabilities.SetzeRequest(param);
            // The action buttons stay disabled while GibFehlermeldung runs on the UI thread. The
            // finally block turns them back on even if that call throws.
            this.buttonCapabilities.Enabled = false;
            this.buttonGetData.Enabled = false;
            this.buttonReset.Enabled = false;
            this.buttonLesen.Enabled = false;
            this.buttonShowCaps.Enabled = false;
            this.buttonClose.Enabled = false;

            try
            {
              string s = capabilities.GibFehlermeldung();
              if (s.Length > 0)
              {
                // The password is replaced by "****" in the shown text. A blank password is
                // skipped, because an empty search string makes Replace throw and a whitespace one
                // would mask unrelated spaces.
                if (textBoxPassword.Text.Trim().Length > 0 && s.Contains(textBoxPassword.Text))
                  s = s.Replace(textBoxPassword.Text, "****");
                Fehlermeldung.Information("Beim Zugriff auf den Dienst per HTTP GET ist folgende Meldung aufgetreten:\n" + s);
              }
            }
            finally
            {
              this.buttonCapabilities.Enabled = true;
              this.buttonGetData.Enabled = true;
              this.buttonReset.Enabled = true;
              this.buttonLesen.Enabled = true;
              this.buttonShowCaps.Enabled = true;
              this.buttonClose.Enabled = true;
            }
          }
          else if (this.radioButtonSOAP.Checked)
          {
            // For SOAP, the GetCapabilities element is wrapped in an envelope without a login
            // header.
            string param = "<m:GetCapabilities xmlns:m=\"http://www.opengis.net/wfs/\"/>";
            capabilities.SetzePayload(
              this.createSoapWrapper(param, false, ""));
            string s = capabilities.GibFehlermeldung();
            if (s.Length > 0)
            {
              if (textBoxPassword.Text.Trim().Length > 0 && s.Contains(textBoxPassword.Text))
                s = s.Replace(textBoxPassword.Text, "****");
              Fehlermeldung.Information("Beim Zugriff auf den Dienst per SOAP ist folgende Meldung aufgetreten:\n" + s);
            }
          }
          else if (this.radioButtonPOST.Checked)
          {
            // For POST, the parameter text is sent unchanged as the request body.
            string param = this.textBoxParameter.Text;
            capabilities.SetzePayload(param);
            string s = capabilities.GibFehlermeldung();
            if (s.Length > 0)
            {
              if (textBoxPassword.Text.Trim().Length > 0 && s.Contains(textBoxPassword.Text))
                s = s.Replace(textBoxPassword.Text, "****");
              Fehlermeldung.Information("Beim Zugriff auf den Dienst per POST ist folgende Meldung aufgetreten:\n" 
                + s);
            }
          }
      }
        return this.capabilities;
      }
      set
      {
        if (this.capabilities != null)
          this.capabilities.Vernichte();
        this.capabilities = value;
      }
    }

    /// <summary>
    /// Builds a SOAP envelope around the request. When credentials is false, the header is left out
    /// and xmlns is not used.
    /// </summary>
    private string createSoapWrapper(string request, bool credentials, string xmlns)
    {
      string soap = @"<?xml version=""1.0"" encoding=""utf-8""?> <SOAP-ENV:Envelope xmlns:SOAP-ENV=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:SOAPENC=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchemainstance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">";
      if (credentials)
        soap = soap + "<SOAP-ENV:Header> <m:LoginHeader xmlns:m=\"" + xmlns + "\"> <m:Login>" + this.textBoxUser.Text + "</m:Login><m:Password>" + this.textBoxPassword + "</m:Password></m:LoginHeader></SOAP-ENV:Header>";
      soap = soap + "<SOAP-ENV:Body> " + request + "</SOAP-ENV:Body> </SOAP-ENV:Envelope>";
      return soap;
    }

    /// <summary>
    /// On the first call this creates an empty list. When the capabilities request was cleared, it
    /// empties the existing list instead. Reading Capabilities then builds the request if needed.
    /// The list is filled from the downloaded file only when the file exists and a model version is
    /// selected. With no version selected, the list stays empty and no message is shown.
    /// </summary>
    private void getCapabilities()
    {
      if (this.oaliste == null)
        this.oaliste = new Objektartliste((Oklabi_NET.Datenbestand)null);
      else if (this.capabilities == null)
        this.oaliste.Fülle((Oklabi_NET.Datenbestand)null);
      string s = Capabilities.GibPfadname();
      if (File.Exists(s))
      {
        if (this.comboBoxVersion.SelectedIndex >= 0)
        {
          Oklabi_NET.Version v =
            (Oklabi_NET.Version)(this.comboBoxVersion.Tag as SortedList)[this.comboBoxVersion.Items[this.comboBoxVersion.SelectedIndex]];
          this.oaliste.Fülle(s, v);
        }
      }
      else
        Fehlermeldung.Information("Die Capabilities konnten nicht ermittelt werden.");
    }

    private void buttonCapabilities_Click(object sender, System.EventArgs e)
    {
      if (this.oaliste == null || this.capabilities == null)
        this.getCapabilities();
      this.oaliste.ZeigeAn();
    }

    /// <summary>
    /// Both flags start out true, so every early exit keeps the dialog open. They are cleared only
    /// after a non-empty selection was confirmed, and reading Datei then starts the download. The
    /// dialog closes when cancelled is still false. The flag is reset at the end for the next
    /// click.
    /// </summary>
    private void buttonLesen_Click(object sender, System.EventArgs e)
    {
      this.Abgebrochen = true;
      this.cancelled = true;
      Objektartliste o = this.OaListe;
      if (this.OaListe != null && this.OaListe.AnzahlObjektarten > 0)
      {
        this.OaListe.Abgebrochen = false;
        this.OaListe.ZeigeAn();
        if (!this.OaListe.Abgebrochen)
        {
          if (this.OaListe.Liste.Count > 0)
          {
            this.cancelled = false;
            this.Abgebrochen = false;
            if (!File.Exists(this.Datei.GibPfadname()))
                Fehlermeldung.Information("Es wurden keine Daten zum Einlesen gefunden.");
          }
          else
            Fehlermeldung.Information("Es wurde keine Auswahl von Objektarten vorgenommen.");
        }
        else
          Fehlermeldung.Information("Abbruch, es wurden keine Daten gelesen.");
      }
      else
        Fehlermeldung.Information("Es wurde keine Auswahl von Objektarten vorgenommen.");
      if (!this.cancelled)
        this.Schließe(sender, e);
      this.cancelled = false;
    }

    /// <summary>
    /// Opens the raw capabilities file in the tool's file viewer.
    /// </summary>
    private void buttonShowCaps_Click(object sender, System.EventArgs e)
    {
      string s = Capabilities.GibPfadname();
      if (File.Exists(s))
        this.werkzeug.ZeigeDateiAn(s, "URL");
      else
        Fehlermeldung.Information("Die Capabilities konnten nicht ermittelt werden.");
    }

    /// <summary>
    /// Changing the protocol invalidates both requests. Choosing GET also turns parameter-style
    /// credentials back on.
    /// </summary>
    private void radioButtonGet_CheckedChanged(object sender, System.EventArgs e)
    {
     this.Capabilities = null;
      this.Datei = null;
      if (radioButtonGet.Checked)
        this.checkBoxAuthent.Checked = true;
    }

    private void radioButtonPOST_CheckedChanged(object sender, System.EventArgs e)
    {
      this.Capabilities = null;
      this.Datei = null;
    }

    private void radioButtonSOAP_CheckedChanged(object sender, System.EventArgs e)
    {
      this.Capabilities = null;
      this.Datei = null;
    }

    private void textBoxURL_TextChanged(object sender, System.EventArgs e)
    {
      this.Capabilities = null;
      this.Datei = null;
    }

    /// <summary>
    /// The object count and the model version affect only the data request, so the capabilities
    /// stay cached.
    /// </summary>
    private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
    {
      this.Datei = null;
    }

    private void comboBoxVersion_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      this.Datei = null;
    }

    /// <summary>
    /// Restores the defaults. The explicit resets at the end clear both caches even when no control
    /// value actually changed. The parameter text uses whichever WFS version is selected at that
    /// moment.
    /// </summary>
    private void buttonReset_Click(object sender, System.EventArgs e)
    {
      this.textBoxURL.Text = "";
      this.textBoxParameter.Text = this.GetParameter("GetFeature", "");
      this.textBoxUser.Text = "";
      this.textBoxPassword.Text = "";
      this.numericUpDown1.Value = 0;
      this.radioButtonGet.Checked = true;
      this.checkBoxAuthent.Checked = true;
      if (this.comboBoxVersion.Items.Count > 0)
        this.comboBoxVersion.SelectedIndex = this.comboBoxVersion.Items.Count - 1;
      this.Capabilities = null;
      this.Datei = null;
    }

    /// <summary>
    /// Shows the object-type list for selection first, so the data request is built from that
    /// choice before its file is displayed.
    /// </summary>
    private void buttonGetData_Click(object sender, System.EventArgs e)
    {
      this.OaListe.ZeigeAn();
      string s = this.Datei.GibPfadname();
      if (File.Exists(s))
        this.werkzeug.ZeigeDateiAn(s, "URL");
      else
        Fehlermeldung.Information("Die Datei konnte nicht ermittelt werden.");
    }

    /// <summary>
    /// While a download is running, the button reads "Abbrechen" and asks the worker to cancel
    /// instead of closing the dialog.
    /// </summary>
    private void buttonClose_Click(object sender, System.EventArgs e)
    {
      if (this.backgroundWorker1.IsBusy)
        this.backgroundWorker1.CancelAsync();
      else
        this.BrichAb(sender, e);
    }

    #region background worker methods
    /// <summary>
    /// Switches the buttons into download mode and resets the tool's progress bar to the range
    /// 0–100. It then stores the result of GibFehlermeldung for the waiting Datei getter.
    /// </summary>
    private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
      ZeigeWarteCursor(this, true);
      this.buttonCapabilities.Enabled = false;
      this.buttonGetData.Enabled = false;
      this.buttonReset.Enabled = false;
      this.buttonLesen.Enabled = false;
      this.buttonShowCaps.Enabled = false;
      this.buttonClose.Text = "Abbrechen";
      this.navigatorFormTip.SetToolTip(this.buttonClose, "Download abbrechen");
      if (this.werkzeug != null)
      {
        this.werkzeug.Fortschritt.Minimum = 0;
        this.werkzeug.Fortschritt.Maximum = 100;
        this.werkzeug.Fortschritt.Value = 0;
      }
      this.meldung = this.eingabe.GibFehlermeldung();
    }

    /// <summary>
    /// Adds a prefix to meldung for a failed or cancelled run. It then re-enables the controls
    /// disabled by the Datei getter and by DoWork, and restores the close button's caption and
    /// tooltip.
    /// </summary>
    private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      if (e.Error != null)
        this.meldung = "Fehler beim Laden der Daten. " + this.meldung;
      if (e.Cancelled)
      {
        this.cancelled = false;
        this.meldung = "Abbruch der Aktion. " + this.meldung;
      }
      if (this.werkzeug != null)
        this.werkzeug.Fortschritt.Value = 0;
      this.buttonCapabilities.Enabled = true;
      this.buttonGetData.Enabled = true;
      this.buttonReset.Enabled = true;
      this.buttonLesen.Enabled = true;
      this.buttonShowCaps.Enabled = true;
      this.textBoxURL.Enabled = true;
      this.numericUpDown1.Enabled = true;
      this.comboBoxVersion.Enabled = true;
      this.buttonClose.Text = "Schließen";
      this.navigatorFormTip.SetToolTip(this.buttonClose, "Dialog schließen, keine weiteren Aktionen");
      ZeigeWarteCursor(this, false);
    }

    /// <summary>
    /// Updates the tool's shared progress bar on each progress report.
    /// </summary>
    private void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
      if (this.werkzeug != null)
      {
        if (this.werkzeug.Fortschritt.Maximum < this.werkzeug.Fortschritt.Value)
          this.werkzeug.Fortschritt.Increment(1);
        else
          this.werkzeug.Fortschritt.Value = 1;
      }
    }
    #endregion

    /// <summary>
    /// Keeps the layout in step with the form size. At the minimum size of 357×444, groupBox1 is
    /// 322 wide, and each of the two credential boxes is (357−35)/2−3 = 158 wide, with the password
    /// box at x=171. groupBox2 is 120 high, and the action box sits at y=318.
    /// </summary>
    private void WFSAnbindung_Resize(object sender, System.EventArgs e)
    {
      this.groupBox1.Size = new Size(this.Size.Width - 35, 44);
      this.groupBox2.Size = new Size(this.Size.Width - 35, this.Size.Height - 324);
      this.groupBox5.Location = new Point(10 + (this.Size.Width - 35) / 2, 55);
      this.groupBox5.Size = new Size(-3 + (this.Size.Width - 35) / 2, 44);
      this.groupBox4.Size = new Size(-3 + (this.Size.Width - 35) / 2, 44);
      this.groupBox9.Location = new System.Drawing.Point(9, this.Size.Height - 126);
    }

    /// <summary>
    /// Regenerates the parameter text, which overwrites any manual edits.
    /// </summary>
    private void comboBoxVsn_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      this.textBoxParameter.Text = this.GetParameter("GetFeature", "");
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Disposes only the designer components container.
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

    #region Windows Form Designer generated code
    /// <summary>
    /// GET is checked and the POST and SOAP buttons start disabled. The WFS version combo offers
    /// 1.0.0, 1.1.0 and 2.0.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.textBoxURL = new System.Windows.Forms.TextBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.textBoxParameter = new System.Windows.Forms.TextBox();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
      this.buttonCapabilities = new System.Windows.Forms.Button();
      this.buttonLesen = new System.Windows.Forms.Button();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.textBoxUser = new System.Windows.Forms.TextBox();
      this.groupBox5 = new System.Windows.Forms.GroupBox();
      this.textBoxPassword = new System.Windows.Forms.TextBox();
      this.groupBox6 = new System.Windows.Forms.GroupBox();
      this.radioButtonSOAP = new System.Windows.Forms.RadioButton();
      this.radioButtonPOST = new System.Windows.Forms.RadioButton();
      this.radioButtonGet = new System.Windows.Forms.RadioButton();
      this.buttonShowCaps = new System.Windows.Forms.Button();
      this.groupBox7 = new System.Windows.Forms.GroupBox();
      this.comboBoxVersion = new System.Windows.Forms.ComboBox();
      this.groupBox8 = new System.Windows.Forms.GroupBox();
      this.labelVsn = new System.Windows.Forms.Label();
      this.labelService = new System.Windows.Forms.Label();
      this.comboBoxVsn = new System.Windows.Forms.ComboBox();
      this.comboBoxService = new System.Windows.Forms.ComboBox();
      this.checkBoxAuthent = new System.Windows.Forms.CheckBox();
      this.groupBox9 = new System.Windows.Forms.GroupBox();
      this.buttonClose = new System.Windows.Forms.Button();
      this.buttonReset = new System.Windows.Forms.Button();
      this.buttonGetData = new System.Windows.Forms.Button();
      this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.groupBox3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
      this.groupBox4.SuspendLayout();
      this.groupBox5.SuspendLayout();
      this.groupBox6.SuspendLayout();
      this.groupBox7.SuspendLayout();
      this.groupBox8.SuspendLayout();
      this.groupBox9.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.textBoxURL);
      this.groupBox1.Location = new System.Drawing.Point(9, 9);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(322, 44);
      this.groupBox1.TabIndex = 0;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "URL des Dienstes (http://-Protokoll benutzen)";
      // 
      // textBoxURL
      // 
      this.textBoxURL.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBoxURL.Location = new System.Drawing.Point(3, 17);
      this.textBoxURL.Name = "textBoxURL";
      this.textBoxURL.Size = new System.Drawing.Size(316, 21);
      this.textBoxURL.TabIndex = 0;
      this.navigatorFormTip.SetToolTip(this.textBoxURL, "Adresse des Dienstes, zur Zeit wird das https://-Protokoll nicht unterstützt");
      this.textBoxURL.TextChanged += new System.EventHandler(this.textBoxURL_TextChanged);
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.textBoxParameter);
      this.groupBox2.Location = new System.Drawing.Point(9, 197);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(322, 120);
      this.groupBox2.TabIndex = 1;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Parameter für die Anfrage";
      // 
      // textBoxParameter
      // 
      this.textBoxParameter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBoxParameter.Location = new System.Drawing.Point(3, 17);
      this.textBoxParameter.Multiline = true;
      this.textBoxParameter.Name = "textBoxParameter";
      this.textBoxParameter.Size = new System.Drawing.Size(316, 100);
      this.textBoxParameter.TabIndex = 0;
      this.navigatorFormTip.SetToolTip(this.textBoxParameter, "Parameter für Anfrage an den Dienst");
      // 
      // groupBox3
      // 
      this.groupBox3.Controls.Add(this.numericUpDown1);
      this.groupBox3.Location = new System.Drawing.Point(9, 100);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new System.Drawing.Size(128, 44);
      this.groupBox3.TabIndex = 2;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Max. Objektzahl";
      // 
      // numericUpDown1
      // 
      this.numericUpDown1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.numericUpDown1.Location = new System.Drawing.Point(3, 17);
      this.numericUpDown1.Name = "numericUpDown1";
      this.numericUpDown1.Size = new System.Drawing.Size(122, 21);
      this.numericUpDown1.TabIndex = 0;
      this.navigatorFormTip.SetToolTip(this.numericUpDown1, "Maximale Anzahl von Objekten, unbeschränkt wenn < 1");
      this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
      // 
      // buttonCapabilities
      // 
      this.buttonCapabilities.Location = new System.Drawing.Point(10, 19);
      this.buttonCapabilities.Name = "buttonCapabilities";
      this.buttonCapabilities.Size = new System.Drawing.Size(110, 21);
      this.buttonCapabilities.TabIndex = 3;
      this.buttonCapabilities.Text = "Eigenschaften...";
      this.navigatorFormTip.SetToolTip(this.buttonCapabilities, "Führt GetCapabilities-Request aus");
      this.buttonCapabilities.UseVisualStyleBackColor = true;
      this.buttonCapabilities.Click += new System.EventHandler(this.buttonCapabilities_Click);
      // 
      // buttonLesen
      // 
      this.buttonLesen.Location = new System.Drawing.Point(120, 19);
      this.buttonLesen.Name = "buttonLesen";
      this.buttonLesen.Size = new System.Drawing.Size(110, 21);
      this.buttonLesen.TabIndex = 4;
      this.buttonLesen.Text = "Daten lesen...";
      this.navigatorFormTip.SetToolTip(this.buttonLesen, "Sendet Anfrage ab, beendet Dialog");
      this.buttonLesen.UseVisualStyleBackColor = true;
      this.buttonLesen.Click += new System.EventHandler(this.buttonLesen_Click);
      // 
      // groupBox4
      // 
      this.groupBox4.Controls.Add(this.textBoxUser);
      this.groupBox4.Location = new System.Drawing.Point(9, 55);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size(152, 44);
      this.groupBox4.TabIndex = 5;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Benutzername";
      // 
      // textBoxUser
      // 
      this.textBoxUser.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBoxUser.Location = new System.Drawing.Point(3, 17);
      this.textBoxUser.Name = "textBoxUser";
      this.textBoxUser.Size = new System.Drawing.Size(146, 21);
      this.textBoxUser.TabIndex = 0;
      this.navigatorFormTip.SetToolTip(this.textBoxUser, "Benutzername (abhängig vom Dienst)");
      // 
      // groupBox5
      // 
      this.groupBox5.Controls.Add(this.textBoxPassword);
      this.groupBox5.Location = new System.Drawing.Point(171, 55);
      this.groupBox5.Name = "groupBox5";
      this.groupBox5.Size = new System.Drawing.Size(161, 44);
      this.groupBox5.TabIndex = 6;
      this.groupBox5.TabStop = false;
      this.groupBox5.Text = "Passwort";
      // 
      // textBoxPassword
      // 
      this.textBoxPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBoxPassword.Location = new System.Drawing.Point(3, 17);
      this.textBoxPassword.Name = "textBoxPassword";
      this.textBoxPassword.PasswordChar = '*';
      this.textBoxPassword.Size = new System.Drawing.Size(155, 21);
      this.textBoxPassword.TabIndex = 0;
      this.navigatorFormTip.SetToolTip(this.textBoxPassword, "Passwort (abhängig vom Dienst)");
      // 
      // groupBox6
      // 
      this.groupBox6.Controls.Add(this.radioButtonSOAP);
      this.groupBox6.Controls.Add(this.radioButtonPOST);
      this.groupBox6.Controls.Add(this.radioButtonGet);
      this.groupBox6.Location = new System.Drawing.Point(140, 100);
      this.groupBox6.Name = "groupBox6";
      this.groupBox6.Size = new System.Drawing.Size(72, 91);
      this.groupBox6.TabIndex = 7;
      this.groupBox6.TabStop = false;
      this.groupBox6.Text = "Protokoll";
      // 
      // radioButtonSOAP
      // 
      this.radioButtonSOAP.AutoSize = true;
      this.radioButtonSOAP.Enabled = false;
      this.radioButtonSOAP.Location = new System.Drawing.Point(6, 64);
      this.radioButtonSOAP.Name = "radioButtonSOAP";
      this.radioButtonSOAP.Size = new System.Drawing.Size(57, 17);
      this.radioButtonSOAP.TabIndex = 2;
      this.radioButtonSOAP.Text = "SOAP";
      this.navigatorFormTip.SetToolTip(this.radioButtonSOAP, "Anfrage per SOAP (Simple Open Access Protocol) senden");
      this.radioButtonSOAP.UseVisualStyleBackColor = true;
      this.radioButtonSOAP.CheckedChanged += new System.EventHandler(this.radioButtonSOAP_CheckedChanged);
      // 
      // radioButtonPOST
      // 
      this.radioButtonPOST.AutoSize = true;
      this.radioButtonPOST.Enabled = false;
      this.radioButtonPOST.Location = new System.Drawing.Point(6, 38);
      this.radioButtonPOST.Name = "radioButtonPOST";
      this.radioButtonPOST.Size = new System.Drawing.Size(56, 17);
      this.radioButtonPOST.TabIndex = 1;
      this.radioButtonPOST.Text = "POST";
      this.navigatorFormTip.SetToolTip(this.radioButtonPOST, "Anfrage per HTTP POST senden");
      this.radioButtonPOST.UseVisualStyleBackColor = true;
      this.radioButtonPOST.CheckedChanged += new System.EventHandler(this.radioButtonPOST_CheckedChanged);
      // 
      // radioButtonGet
      // 
      this.radioButtonGet.AutoSize = true;
      this.radioButtonGet.Checked = true;
      this.radioButtonGet.Location = new System.Drawing.Point(6, 15);
      this.radioButtonGet.Name = "radioButtonGet";
      this.radioButtonGet.Size = new System.Drawing.Size(48, 17);
      this.radioButtonGet.TabIndex = 0;
      this.radioButtonGet.TabStop = true;
      this.radioButtonGet.Text = "GET";
      this.navigatorFormTip.SetToolTip(this.radioButtonGet, "Anfrage per HTTP GET senden");
      this.radioButtonGet.UseVisualStyleBackColor = true;
      this.radioButtonGet.CheckedChanged += new System.EventHandler(this.radioButtonGet_CheckedChanged);
      // 
      // buttonShowCaps
      // 
      this.buttonShowCaps.Location = new System.Drawing.Point(10, 45);
      this.buttonShowCaps.Name = "buttonShowCaps";
      this.buttonShowCaps.Size = new System.Drawing.Size(110, 21);
      this.buttonShowCaps.TabIndex = 8;
      this.buttonShowCaps.Text = "Zeigen...";
      this.navigatorFormTip.SetToolTip(this.buttonShowCaps, "Eigenschaften anzeigen");
      this.buttonShowCaps.UseVisualStyleBackColor = true;
      this.buttonShowCaps.Click += new System.EventHandler(this.buttonShowCaps_Click);
      // 
      // groupBox7
      // 
      this.groupBox7.Controls.Add(this.comboBoxVersion);
      this.groupBox7.Location = new System.Drawing.Point(10, 147);
      this.groupBox7.Name = "groupBox7";
      this.groupBox7.Size = new System.Drawing.Size(128, 44);
      this.groupBox7.TabIndex = 9;
      this.groupBox7.TabStop = false;
      this.groupBox7.Text = "Modell-Version";
      // 
      // comboBoxVersion
      // 
      this.comboBoxVersion.Dock = System.Windows.Forms.DockStyle.Fill;
      this.comboBoxVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxVersion.FormattingEnabled = true;
      this.comboBoxVersion.Location = new System.Drawing.Point(3, 17);
      this.comboBoxVersion.Name = "comboBoxVersion";
      this.comboBoxVersion.Size = new System.Drawing.Size(122, 21);
      this.comboBoxVersion.TabIndex = 0;
      this.navigatorFormTip.SetToolTip(this.comboBoxVersion, "Fachdatenmodell-Version in der die Daten zu interpretieren sind");
      this.comboBoxVersion.SelectedIndexChanged += new System.EventHandler(this.comboBoxVersion_SelectedIndexChanged);
      // 
      // groupBox8
      // 
      this.groupBox8.Controls.Add(this.labelVsn);
      this.groupBox8.Controls.Add(this.labelService);
      this.groupBox8.Controls.Add(this.comboBoxVsn);
      this.groupBox8.Controls.Add(this.comboBoxService);
      this.groupBox8.Controls.Add(this.checkBoxAuthent);
      this.groupBox8.Location = new System.Drawing.Point(215, 100);
      this.groupBox8.Name = "groupBox8";
      this.groupBox8.Size = new System.Drawing.Size(116, 91);
      this.groupBox8.TabIndex = 10;
      this.groupBox8.TabStop = false;
      this.groupBox8.Text = "Parameter";
      // 
      // labelVsn
      // 
      this.labelVsn.AutoSize = true;
      this.labelVsn.Location = new System.Drawing.Point(64, 68);
      this.labelVsn.Name = "labelVsn";
      this.labelVsn.Size = new System.Drawing.Size(50, 13);
      this.labelVsn.TabIndex = 4;
      this.labelVsn.Text = "Version";
      // 
      // labelService
      // 
      this.labelService.AutoSize = true;
      this.labelService.Location = new System.Drawing.Point(64, 41);
      this.labelService.Name = "labelService";
      this.labelService.Size = new System.Drawing.Size(50, 13);
      this.labelService.TabIndex = 3;
      this.labelService.Text = "Service";
      // 
      // comboBoxVsn
      // 
      this.comboBoxVsn.FormattingEnabled = true;
      this.comboBoxVsn.Items.AddRange(new object[] {
            "1.0.0",
            "1.1.0",
            "2.0"});
      this.comboBoxVsn.Location = new System.Drawing.Point(4, 64);
      this.comboBoxVsn.Name = "comboBoxVsn";
      this.comboBoxVsn.Size = new System.Drawing.Size(58, 21);
      this.comboBoxVsn.TabIndex = 2;
      this.comboBoxVsn.SelectedIndexChanged += new System.EventHandler(this.comboBoxVsn_SelectedIndexChanged);
      // 
      // comboBoxService
      // 
      this.comboBoxService.FormattingEnabled = true;
      this.comboBoxService.Items.AddRange(new object[] {
            "WFS"});
      this.comboBoxService.Location = new System.Drawing.Point(4, 36);
      this.comboBoxService.Name = "comboBoxService";
      this.comboBoxService.Size = new System.Drawing.Size(58, 21);
      this.comboBoxService.TabIndex = 1;
      // 
      // checkBoxAuthent
      // 
      this.checkBoxAuthent.AutoSize = true;
      this.checkBoxAuthent.Checked = true;
      this.checkBoxAuthent.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxAuthent.Location = new System.Drawing.Point(9, 16);
      this.checkBoxAuthent.Name = "checkBoxAuthent";
      this.checkBoxAuthent.Size = new System.Drawing.Size(77, 17);
      this.checkBoxAuthent.TabIndex = 0;
      this.checkBoxAuthent.Text = "Benutzer";
      this.navigatorFormTip.SetToolTip(this.checkBoxAuthent, "Kodiert Benutzernamen und Passwort als Parameter wenn markiert, sonst als Http-He" +
              "ader");
      this.checkBoxAuthent.UseVisualStyleBackColor = true;
      // 
      // groupBox9
      // 
      this.groupBox9.Controls.Add(this.buttonClose);
      this.groupBox9.Controls.Add(this.buttonReset);
      this.groupBox9.Controls.Add(this.buttonGetData);
      this.groupBox9.Controls.Add(this.buttonCapabilities);
      this.groupBox9.Controls.Add(this.buttonShowCaps);
      this.groupBox9.Controls.Add(this.buttonLesen);
      this.groupBox9.Location = new System.Drawing.Point(9, 318);
      this.groupBox9.Name = "groupBox9";
      this.groupBox9.Size = new System.Drawing.Size(322, 79);
      this.groupBox9.TabIndex = 11;
      this.groupBox9.TabStop = false;
      this.groupBox9.Text = "Aktionen";
      // 
      // buttonClose
      // 
      this.buttonClose.Location = new System.Drawing.Point(231, 45);
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(83, 21);
      this.buttonClose.TabIndex = 11;
      this.buttonClose.Text = "Schließen";
      this.navigatorFormTip.SetToolTip(this.buttonClose, "Dialog schließen, keine weiteren Aktionen");
      this.buttonClose.UseVisualStyleBackColor = true;
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // buttonReset
      // 
      this.buttonReset.Location = new System.Drawing.Point(231, 19);
      this.buttonReset.Name = "buttonReset";
      this.buttonReset.Size = new System.Drawing.Size(83, 21);
      this.buttonReset.TabIndex = 10;
      this.buttonReset.Text = "Reset";
      this.navigatorFormTip.SetToolTip(this.buttonReset, "Dialogfelder zurücksetzen");
      this.buttonReset.UseVisualStyleBackColor = true;
      this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
      // 
      // buttonGetData
      // 
      this.buttonGetData.Location = new System.Drawing.Point(120, 45);
      this.buttonGetData.Name = "buttonGetData";
      this.buttonGetData.Size = new System.Drawing.Size(110, 21);
      this.buttonGetData.TabIndex = 9;
      this.buttonGetData.Text = "Daten zeigen...";
      this.navigatorFormTip.SetToolTip(this.buttonGetData, "Zeigt die Daten an");
      this.buttonGetData.UseVisualStyleBackColor = true;
      this.buttonGetData.Click += new System.EventHandler(this.buttonGetData_Click);
      // 
      // backgroundWorker1
      // 
      this.backgroundWorker1.WorkerReportsProgress = true;
      this.backgroundWorker1.WorkerSupportsCancellation = true;
      this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
      this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
      this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
      // 
      // WFSAnbindung
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(341, 406);
      this.Controls.Add(this.groupBox9);
      this.Controls.Add(this.groupBox8);
      this.Controls.Add(this.groupBox7);
      this.Controls.Add(this.groupBox6);
      this.Controls.Add(this.groupBox5);
      this.Controls.Add(this.groupBox4);
      this.Controls.Add(this.groupBox3);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.MaximumSize = new System.Drawing.Size(3840, 2160);
      this.MinimumSize = new System.Drawing.Size(357, 444);
      this.Name = "WFSAnbindung";
      this.Text = "OKSTRA-WFS Anbindung";
      this.Resize += new System.EventHandler(this.WFSAnbindung_Resize);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.groupBox3.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
      this.groupBox4.ResumeLayout(false);
      this.groupBox4.PerformLayout();
      this.groupBox5.ResumeLayout(false);
      this.groupBox5.PerformLayout();
      this.groupBox6.ResumeLayout(false);
      this.groupBox6.PerformLayout();
      this.groupBox7.ResumeLayout(false);
      this.groupBox8.ResumeLayout(false);
      this.groupBox8.PerformLayout();
      this.groupBox9.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
    #endregion
  }
}
