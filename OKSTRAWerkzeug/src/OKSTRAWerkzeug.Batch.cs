/*
 * Lets import, export and station correction run without a user. The Batch methods store the
 * caller's parameter string, profile and progress watcher in fields, start the matching plugin
 * through WählePlugin, and clear the fields again in a finally block, so a plugin can read them
 * through BatchParameter, BatchProfil and BatchFortschritt only while that call is running. The
 * static MessageBoxShow overloads show a real dialog in interactive mode; in batch mode they send
 * the text to the Meldekanal delegate or the environment log and return a fixed answer. The rest
 * fills and sizes the info panel list and disposes components.
 */
#region Using-Direktiven

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Oklabi_NET;

#endregion

namespace OKSTRAWerkzeug
{
	/// <summary>
	/// Programm zur Verwaltung von OKSTRA-Dateien
	/// </summary>
	public partial class OKSTRAWerkzeug : NavigatorForm
	{
        /// <summary>
        /// Throws unless batch mode is active and the import plugin exists; returns true once the
        /// plugin call returns, and an exception from the plugin propagates only after the fields
        /// are cleared.
        /// </summary>
        public bool BatchDbImport(string parms, Profil pr, Fortschrittswaechter fs)
        {
            if (!IstBatch || dbimport == null)
                throw new Exception("Datenbankimport ist nicht möglich");
            batchParameters = parms;
            batchProfil = pr;
            batchProgress = fs;
            try
            {
                // The current data set is set to null before the import plugin starts; the export
                // path below leaves it in place.
                Bestand = null;
                WählePlugin(dbimport, new EventArgs());
                return true;
            }
            finally
            {
                batchParameters = null;
                batchProfil = null;
                batchProgress = null;
            }
        }

        public bool BatchDbExport(string parms, Profil pr, Fortschrittswaechter fs)
        {
            if (!IstBatch || dbexport == null)
                throw new Exception("Datenbankexport ist nicht möglich");
            batchParameters = parms;
            batchProfil = pr;
            batchProgress = fs;
            try
            {
                WählePlugin(dbexport, new EventArgs());
                return true;
            }
            finally
            {
                batchParameters = null;
                batchProfil = null;
                batchProgress = null;
            }
        }

        /// <summary>
        /// Only "m" or "km" is accepted, each needing its own plugin; any other value, or a missing
        /// plugin, throws before any field is set.
        /// </summary>
        public bool BatchStatKorrektur(string parms, Fortschrittswaechter fs)
        {
            if (!IstBatch || (!(parms == "m" && statKorrekturM != null ||
                                parms == "km" && statKorrekturKM != null)))
                throw new Exception("Stationskorrektur ist nicht möglich, Parameter lautet: " + parms);
            batchParameters = parms;
            batchProgress = fs;
            try
            {
                if (parms == "m")
                {
                    WählePlugin(statKorrekturM, new EventArgs());
                    return true;
                }
                if (parms == "km")
                {
                    WählePlugin(statKorrekturKM, new EventArgs());
                    return true;
                }
            }
            finally
            {
                batchParameters = null;
                batchProfil = null;
                batchProgress = null;
            }
            throw new Exception("Stationskorrektur ist nicht möglich, Parameter lautet: " + parms);
        }
        /// <summary>
        /// These getters return non-null values only during a Batch call, which is when plugins
        /// started by WählePlugin read them.
        /// </summary>
        public string BatchParameter { get { return batchParameters; } }
        public Profil BatchProfil { get { return batchProfil; } }
        public Fortschrittswaechter BatchFortschritt { get { return batchProgress; } }

        /// <summary>
        /// In batch mode the text goes to kanal if one is set, otherwise to Umgebung.Melde as a
        /// status message, and OK is always returned so the caller carries on.
        /// </summary>
        public static DialogResult MessageBoxShow(string message)
        {
            if (!IstBatch)
                return MessageBox.Show(message);

            if (kanal != null)
                kanal.Invoke(message);
            else
                Umgebung.Melde(-1, message, eMeldTyp.status);
            return DialogResult.OK;
        }

        /// <summary>
        /// res is the answer for any buttons other than OK; for example YesNo with res = No returns
        /// No without asking. The logged text is "caption: message".
        /// </summary>
        public static DialogResult MessageBoxShow(string message, string caption,
                                                  MessageBoxButtons buttons,
                                                  MessageBoxIcon icon, DialogResult res)
        {
            if (!IstBatch)
                return MessageBox.Show(message, caption, buttons, icon);

            if (kanal != null)
                kanal.Invoke(caption + ": " + message);
            else
                Umgebung.Melde(-1, caption + ": " + message, eMeldTyp.status);
            if (buttons == MessageBoxButtons.OK)
                return DialogResult.OK;
            return res;
        }

        public static DialogResult MessageBoxShow(string message, string caption,
                                                  MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBoxShow(message, caption, buttons, icon, DialogResult.OK);
        }

        public static DialogResult MessageBoxShow(string message, string caption,
                                                  MessageBoxButtons buttons,
                                                  MessageBoxIcon icon,
                                                  MessageBoxDefaultButton defaultButton,
                                                  DialogResult res)
        {
            if (!IstBatch)
                return MessageBox.Show(message, caption, buttons, icon, defaultButton);

            if (kanal != null)
                kanal.Invoke(caption + ": " + message);
            else
                Umgebung.Melde(-1, caption + ": " + message, eMeldTyp.status);
            // The default button chooses the batch answer: Button1 on YesNo or YesNoCancel gives
            // Yes, Button2 gives No, Button3 on YesNoCancel gives Cancel, and every other pairing,
            // for example OKCancel, falls back to res.
            if ((buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel) &&
                defaultButton == MessageBoxDefaultButton.Button1)
                return DialogResult.Yes;
            if ((buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel) &&
                defaultButton == MessageBoxDefaultButton.Button2)
                return DialogResult.No;
            if (buttons == MessageBoxButtons.YesNoCancel && defaultButton == MessageBoxDefaultButton.Button3)
                return DialogResult.Cancel;
            return res;
        }

        /// <summary>
        /// kanal is static, so setting it on one form also redirects the static MessageBoxShow
        /// overloads.
        /// </summary>
        public Melder Meldekanal { get { return kanal; } set { kanal = value; } }

        /// <summary>Empfänger der Meldungen im Batch-Betrieb (siehe MessageBoxShow).</summary>
        public delegate void Melder(string text);

        /// <summary>
        /// Toggles the list: a visible list is hidden; otherwise the panel is resized first and the
        /// list is rebuilt from scratch.
        /// </summary>
        private void buttonInfoDropOut_Click(object sender, EventArgs e)
        {
            if (listViewInfoBox.Visible)
            {
                listViewInfoBox.Visible = false;
                return;
            }

            panelInfoBox_Resize(buttonInfoDropOut, new EventArgs());
            listViewInfoBox.Visible = true;
            // Removes the "Profil: " prefix, which is 8 characters long, from the status text.
            string profil = textBoxProfil.Text.StartsWith("Profil: ") ? textBoxProfil.Text.Substring(8) : textBoxProfil.Text;
            string lagesys = "unbekannt";
            string hoehensys = "unbekannt";

            listViewInfoBox.Items.Clear();

            if (BestandListe != null && BestandListe.Count > 0)
            {
                // With a single source si stays -1, so rows get no number prefix and, because -1 %
                // 2 is -1 in C#, no gray background. With two sources, the rows get "1: " (si = 1,
                // white) and "2: " (si = 2, gray), so colors alternate.
                int si = 0;
                if (BestandListe.Count < 2)
                    si = -1;
                String zz = "";
                Array mDef = Enum.GetValues(typeof(eMetadaten));
                foreach (Datenquelle dq in BestandListe)
                {
                    if (si > -1)
                        zz = (++si) + ": ";

                    if (dq.Bestand != null)
                    {
                        Umgebung.Melde(-1, "Bestimme Koordinatensystem...", eMeldTyp.status, eProtokollTyp.Prozessdebugausgabe);
                        eKoordRefSys ls = dq.Bestand.GibKoordRefSys();
                        lagesys = Umgebung.GibTextZuWert(eAufzaehlungen.eKoordRefSys, (int)ls);
                        Umgebung.Melde(-1, "Bestimme Koordinatensystem...", eMeldTyp.status, eProtokollTyp.Prozessdebugausgabe);
                        eKoordRefSys hs = dq.Bestand.GibHoehensystem();
                        // If the height system is unbekannt or im_Lagesystem, hoehensys keeps the
                        // text it already holds: "unbekannt" for the first source, otherwise the
                        // previous source's value.
                        if (hs != eKoordRefSys.Unbekannt && hs != eKoordRefSys.im_Lagesystem)
                            hoehensys = Umgebung.GibTextZuWert(eAufzaehlungen.eKoordRefSys, (int)hs);
                        Umgebung.Melde(-1, "", eMeldTyp.status, eProtokollTyp.Prozessdebugausgabe);
                    }

                    bool back = si % 2 == 0;

                    addListViewItem(listViewInfoBox, zz + "Daten", dq.Name, back, false);
                    addListViewItem(listViewInfoBox, zz + "Verzeichnis", dq.Basename, back, false);
                    addListViewItem(listViewInfoBox, zz + "Profil", profil, back, false);
                    addListViewItem(listViewInfoBox, zz + "Lagesystem", lagesys, back, false);
                    addListViewItem(listViewInfoBox, zz + "Höhensystem", hoehensys, back, false);
                    // allgemeine Metadaten
                    for (int ii = 0; ii < mDef.Length; )
                    {
                        eMetadaten met = (eMetadaten)mDef.GetValue(ii++);
                        String metadatenName = Umgebung.GibTextZuWert(eAufzaehlungen.EMetadata, (int)met);
                        ArrayList wMeta = dq.Bestand != null ? dq.Bestand.GibMetadaten(met) : new ArrayList();
                        if (wMeta.Count == 0)
                            wMeta.Add("<nicht belegt>");
                        foreach (string s in wMeta)
                            addListViewItem(listViewInfoBox, zz + " " + metadatenName, s, back, true);
                    }
                }
            }
            else
            {
                // With no data loaded, four unnumbered rows show the profile and "unbekannt" for
                // both coordinate systems.
                addListViewItem(listViewInfoBox, "Daten", "keine Daten geladen", false, false);
                addListViewItem(listViewInfoBox, "Profil", profil, false, false);
                addListViewItem(listViewInfoBox, "Lagesystem", lagesys, false, false);
                addListViewItem(listViewInfoBox, "Höhensystem", hoehensys, false, false);
            }
        }

        /// <summary>
        /// Builds a two-column row. UseItemStyleForSubItems must be false, otherwise the
        /// per-subitem Font and BackColor settings below would be ignored. The font always comes
        /// from listViewInfoBox, whatever view is passed.
        /// </summary>
        private void addListViewItem(ListView view, string name, string wert, bool backColor, bool italic)
        {
            ListViewItem item = new ListViewItem(new string[] { name, wert });
            item.UseItemStyleForSubItems = false;
            item.SubItems[0].Font = new Font(listViewInfoBox.Font, italic ? FontStyle.Italic : FontStyle.Regular);
            item.SubItems[1].Font = item.SubItems[0].Font;
            if (backColor)
            {
                item.SubItems[0].BackColor = Color.LightGray;
                item.SubItems[1].BackColor = Color.LightGray;
            }
            view.Items.Add(item);
        }

        /// <summary>
        /// Changes the value of the first row whose name matches exactly, and does nothing if none
        /// matches. With several sources the names carry a prefix such as "1: ".
        /// </summary>
        private void updateListViewItem(ListView view, string name, string wert)
        {
            IEnumerator ie = view.Items.GetEnumerator();
            while (ie.MoveNext())
            {
                ListViewItem item = ie.Current as ListViewItem;
                if (item.SubItems[0].Text == name)
                {
                    item.SubItems[1].Text = wert;
                    return;
                }
            }
        }

        /// <summary>
        /// Example: with panelOben at 1000x500 the panel becomes 800x400 at x = 1000-800-6 = 194, y
        /// = 5; the name column is max(200,120) = 200 and the value column is 800-200-12 = 588.
        /// </summary>
        private void panelInfoBox_Resize(object sender, EventArgs e)
        {
            panelInfoBox.Size = new Size(panelOben.Size.Width * 4 / 5, panelOben.Size.Height * 4 / 5);
            panelInfoBox.Location = new Point(panelOben.Size.Width - panelInfoBox.Size.Width - 6, 5);
            infoBoxEigenschaft.Width = Math.Max(panelInfoBox.Size.Width / 4, 120);
            infoBoxWert.Width = panelInfoBox.Size.Width - infoBoxEigenschaft.Width - 12;
        }

        private void OKSTRAWerkzeug_Load(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from profile activation are caught and discarded, so the form still
                // loads when activation fails.
                AktiviereProfil(sender, e);
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on an explicit Dispose call (disposing true),
            // never from the finalizer path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
