// Stand-in for the outside class library Oklabi_NET: the WinForms helpers that bind the progress
// watcher, the cancel signal and status messages to the controls they are given.
using System;
using System.Windows.Forms;

namespace Oklabi_NET
{
    internal static class Oberflaeche
    {
        /// <summary>Runs an action on the control's thread and lets the window process its events.</summary>
        internal static void Ausfuehren(Control c, Action a)
        {
            if (c == null || c.IsDisposed) return;
            if (c.InvokeRequired) { c.BeginInvoke(a); return; }
            a();
            Application.DoEvents();
        }
    }

    /// <summary>Shows progress reports on a progress bar and its label.</summary>
    public partial class ProgressBar : Fortschrittswaechter
    {
        private readonly Label label;
        private int schritte;

        public ProgressBar(System.Windows.Forms.ProgressBar balken, Label label)
        {
            m_Progress = balken;
            this.label = label;
        }

        public System.Windows.Forms.ProgressBar m_Progress { get; private set; }

        /// <summary>Prozent and FORTSCHRITT set the bar to the value, Schritte counts steps (0 steps: empty), ENDE and RESET empty it.</summary>
        public override void Melde(int wert, eFortTyp typ)
        {
            Oberflaeche.Ausfuehren(m_Progress, () =>
            {
                int v;
                switch (typ)
                {
                    case eFortTyp.ENDE: case eFortTyp.RESET: case eFortTyp.Stop: case eFortTyp.Schließen: v = 0; schritte = 0; break;
                    case eFortTyp.Schritte: case eFortTyp.inkrement: case eFortTyp.WINKEN:
                        schritte = wert == 0 && typ == eFortTyp.Schritte ? 0 : schritte + Math.Max(wert, 1);
                        v = schritte % (m_Progress.Maximum + 1);
                        break;
                    default: v = wert; break;
                }
                m_Progress.Value = Math.Max(m_Progress.Minimum, Math.Min(m_Progress.Maximum, v));
                if (label != null) label.Text = v > 0 ? v + " %" : "";
            });
        }
    }

    /// <summary>The cancel signal of a stop button: Klick fires it.</summary>
    public partial class CancelButton : Abbruchsignal
    {
        private readonly Button knopf;

        public CancelButton(Button knopf) { this.knopf = knopf; }

        public void Klick() { ausgeloest = true; }

        public override bool Empfange()
        {
            if (knopf != null && !knopf.IsDisposed && !knopf.InvokeRequired) Application.DoEvents();
            return ausgeloest;
        }
    }

    /// <summary>Writes messages into a message box and the last status into a status box.</summary>
    public partial class StatusText : Protokollant
    {
        private readonly TextBox meldungen, status;

        public StatusText(TextBox meldungen, TextBox status)
        {
            this.meldungen = meldungen;
            this.status = status;
        }

        public override void Melde(int nr, string text, eMeldTyp typ)
        {
            Oberflaeche.Ausfuehren(status, () =>
            {
                if (status != null) status.Text = text;
                if (meldungen != null && typ != eMeldTyp.status && typ != eMeldTyp.FORTSCHRITT) meldungen.AppendText(text + Environment.NewLine);
            });
        }
    }
}
