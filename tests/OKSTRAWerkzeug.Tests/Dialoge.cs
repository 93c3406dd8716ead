using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>
    /// Answers the modal dialogs that a menu click opens, as a user would: file dialogs get a file
    /// name, message boxes a button, other forms a handler; answers are used in order. The texts of
    /// all message boxes are recorded. A dialog without a queued answer is cancelled (message box:
    /// its default button).
    /// </summary>
    internal sealed class Dialoge : IDisposable
    {
        private const BindingFlags Alle = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        private readonly Queue<Func<Form, bool>> antworten = new Queue<Func<Form, bool>>();
        private readonly HashSet<Form> erledigt = new HashSet<Form>();
        private readonly Timer timer = new Timer { Interval = 50 };
        internal readonly List<string> Meldungen = new List<string>();

        internal Dialoge()
        {
            timer.Tick += (s, e) => Beantworte();
            timer.Start();
        }

        /// <summary>The next file dialog gets this file name and OK.</summary>
        internal Dialoge Datei(string pfad)
        {
            antworten.Enqueue(f =>
            {
                FileDialog d = Besitzer(f) as FileDialog;
                if (d == null) return false;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Alle).GetValue(d)).Text = pfad;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Alle).GetValue(d)).PerformClick();
                return true;
            });
            return this;
        }

        /// <summary>The next message box is answered with this button.</summary>
        internal Dialoge Antwort(DialogResult antwort)
        {
            antworten.Enqueue(f => IstMeldung(f) && Druecke(f, antwort));
            return this;
        }

        /// <summary>The next form of type T is handed to the handler (which closes it).</summary>
        internal Dialoge Formular<T>(Action<T> handler) where T : Form
        {
            antworten.Enqueue(f =>
            {
                if (!(f is T)) return false;
                handler((T)f);
                return true;
            });
            return this;
        }

        /// <summary>The next form whose type has this name (from an assembly the tests do not reference) is handed to the handler.</summary>
        internal Dialoge Formular(string typ, Action<Form> handler)
        {
            antworten.Enqueue(f =>
            {
                if (f.GetType().Name != typ) return false;
                handler(f);
                return true;
            });
            return this;
        }

        internal bool AlleBeantwortet { get { return antworten.Count == 0; } }

        private static object Besitzer(Form f)
        {
            FieldInfo owner = f.GetType().GetField("owner", Alle);
            return owner == null ? null : owner.GetValue(f);
        }

        private static bool IstMeldung(Form f) { return f.GetType().Name == "MessageBoxForm"; }

        private static bool Druecke(Form f, DialogResult antwort)
        {
            Button[] knoepfe = (Button[])f.GetType().GetField("buttons", Alle).GetValue(f);
            Button k = knoepfe.FirstOrDefault(b => b != null && b.DialogResult == antwort);
            if (k != null) k.PerformClick(); else f.DialogResult = antwort;
            return true;
        }

        private void Beantworte()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Visible || !f.Modal || erledigt.Contains(f)) continue;
                erledigt.Add(f);
                if (IstMeldung(f)) Meldungen.Add((string)f.GetType().GetField("msgbox_text", Alle).GetValue(f));
                if (antworten.Count > 0 && antworten.Peek()(f)) { antworten.Dequeue(); continue; }
                if (IstMeldung(f)) Druecke(f, ((Button[])f.GetType().GetField("buttons", Alle).GetValue(f)).First(b => b != null).DialogResult);
                else if (Besitzer(f) is CommonDialog) f.DialogResult = DialogResult.Cancel;
                else f.Close();
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
