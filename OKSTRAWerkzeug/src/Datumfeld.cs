/*
 * Provides an in-place date editor laid over a list cell. Öffne works out whether the edited value
 * is a date, loads the cell text into a spin-style DateTimePicker and moves itself over editierBox
 * before showing. Every change of the picker, whether from typing, spinning or the Heute button,
 * is written straight back into the edited subitem as Wert unless the field is read-only.
 */
using Oklabi_NET;
using System;

namespace OKSTRAWerkzeug
{
  public class Datumfeld : EditierFeld
  {
    private System.Windows.Forms.DateTimePicker dateTimePicker1;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Panel panel1;
    private System.ComponentModel.IContainer components;

    public Datumfeld () => this.InitializeComponent ();

    /// <summary>
    /// base.Öffne runs before the fields it sets up are read here. The type is taken from an
    /// Eigenschaft tag, then an Einstellung tag, then the edited entry. If none applies, it stays
    /// str and the editor is not shown.
    /// </summary>
    public override void Öffne (bool ändern)
    {
      if (!this.SpalteSichtbar)
        return;
      base.Öffne (ändern);
      this.dateTimePicker1.BackColor = this.hintergrundFarbe;
      eTyp eTyp = eTyp.str;
      if (NavigatorObjekt.PrüfeTyp (this.editiertesFeld.Tag, typeof (Oklabi_NET.Eigenschaft)))
      {
        Oklabi_NET.Eigenschaft tag = this.editiertesFeld.Tag as Oklabi_NET.Eigenschaft;
        if (tag != null)
          eTyp = tag.GibTyp ();
      }
      else if (NavigatorObjekt.PrüfeTyp (this.editiertesFeld.Tag, typeof (Einstellung)))
      {
        Einstellung tag = this.editiertesFeld.Tag as Einstellung;
        if (tag != null)
          eTyp = tag.Typ;
      }
      else if (this.editierterEintrag != null && NavigatorObjekt.PrüfeTyp (this.editierterEintrag.Eintrag, typeof (Oklabi_NET.Eigenschaft)))
      {
        Oklabi_NET.Eigenschaft eintrag = this.editierterEintrag.Eintrag as Oklabi_NET.Eigenschaft;
        if (eintrag != null)
          eTyp = eintrag.GibTyp ();
      }

      if (eTyp != eTyp.DATUM)
        return;
      string s = this.editiertesFeld.SubItems[this.editiertePosition].Text;
      try
      {
        // Parsed with the German culture of the dd.MM.yyyy form. If it fails, or the parsed date
        // lies outside MinDate and MaxDate so that setting Value throws, the picker falls back to now minus three
        // seconds. Setting Value raises DatumValueChanged when the date changes, so opening can
        // already rewrite the cell text in dd.MM.yyyy form.
        this.dateTimePicker1.Value = DateTime.Parse (s, System.Globalization.CultureInfo.GetCultureInfo ("de-DE"));
      }
      catch
      {
        this.dateTimePicker1.Value = DateTime.Now - new TimeSpan (0, 0, 3);
      }

      // The editor takes the exact position and size of the cell's edit box, so it covers the cell
      // text it replaces.
      System.Drawing.Rectangle editierBox = this.editierBox;
      this.Left = editierBox.X;
      this.Top = editierBox.Y;
      this.Height = editierBox.Height;
      this.Width = editierBox.Width;
      NavigatorFormTopMost.NachUnten ();
      this.geöffnet = true;
      this.dateTimePicker1.Select ();
      this.dateTimePicker1.Focus ();
      this.Show ();
    }

    /// <summary>
    /// Only the date survives: CustomFormat is dd.MM.yyyy, so any time part of Value is dropped
    /// from the text.
    /// </summary>
    public override string Wert => this.dateTimePicker1.Value.ToString (this.dateTimePicker1.CustomFormat);

    protected override void Dispose (bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose ();
      base.Dispose (disposing);
    }

    private void InitializeComponent ()
    {
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // AcceptEF
            // 
            this.AcceptEF.Size = new System.Drawing.Size(88, 23);
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.CustomFormat = "dd.MM.yyyy";
            this.dateTimePicker1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker1.Location = new System.Drawing.Point(0, 0);
            // Dates outside this range cannot be assigned to Value; Öffne catches that case.
            this.dateTimePicker1.MaxDate = new System.DateTime(2098, 12, 31, 0, 0, 0, 0);
            this.dateTimePicker1.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.ShowUpDown = true;
            this.dateTimePicker1.Size = new System.Drawing.Size(256, 21);
            this.dateTimePicker1.TabIndex = 2;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.DatumValueChanged);
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Right;
            this.button1.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(256, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 18);
            this.button1.TabIndex = 3;
            this.button1.Text = "Heute";
            this.button1.Click += new System.EventHandler(this.SetzeDatum);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dateTimePicker1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(256, 18);
            this.panel1.TabIndex = 4;
            // 
            // Datumfeld
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(304, 18);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button1);
            this.Name = "Datumfeld";
            // Docking is laid out from the back of the z-order, so button1 takes the right edge
            // before panel1 fills the remaining width.
            this.Controls.SetChildIndex(this.button1, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.AcceptEF, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

    }

    /// <summary>
    /// Keeps the cell text at editiertePosition in step with the picker, then sets the picker text
    /// again to the formatted value.
    /// </summary>
    private void DatumValueChanged (object sender, EventArgs e)
    {
      if (!this.nurLesen)
        this.editiertesFeld.SubItems[this.editiertePosition].Text = this.Wert;
      this.dateTimePicker1.Text = this.dateTimePicker1.Value.ToString (this.dateTimePicker1.CustomFormat);
    }

    /// <summary>
    /// Setting Value fires DatumValueChanged, so the cell also takes today's date unless the field
    /// is read-only.
    /// </summary>
    private void SetzeDatum (object sender, EventArgs e) => this.dateTimePicker1.Value = DateTime.Now;
  }
}
