/*
 * Sets up Windows Forms, creates the editor window, copies optional command-line switches into it
 * and runs it. UI-thread exceptions go first to UnhandledExceptionCatcher, which hands later ones
 * to RundownExceptionCatcher so that an error raised while closing is reported once and ends the
 * application. The tool field links Main to both handlers.
 */
using System;
using System.Windows.Forms;

namespace OKSTRAWerkzeug
{
    static class ProfilEditor
    {
        private static OKSTRAWerkzeug tool;

        private const string FP = "Honi soit qui mal y pense";

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            tool = new OKSTRAWerkzeug(true);
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(UnhandledExceptionCatcher);
            // Element 0 is the program path, so list[2] is the second argument. For example, "x
            // depending -profildatei a.xml -profilname P" gives seven elements and sets all three
            // values.
            string[] list = Environment.GetCommandLineArgs();
            if (list != null && list.Length > 2)
            {
                if (object.Equals(list[2], "depending"))
                {
                    tool.IsDepending = true;
                }
                // Each switch is matched only at its fixed position, and its value is taken from
                // the next element.
                if (list.Length > 6)
                {
                    if (object.Equals(list[3], "-profildatei"))
                    {
                        tool.Profildatei = list[4];
                    }
                    if (object.Equals(list[5], "-profilname"))
                    {
                        tool.Profilname = list[6];
                    }
                }
            }
            Application.Run(tool);
        }

        private static void UnhandledExceptionCatcher(object sender, System.Threading.ThreadExceptionEventArgs ex)
        {
            try
            {
                // Delegates compare by target and method, so a new delegate removes the registered
                // one.
                Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(UnhandledExceptionCatcher);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(RundownExceptionCatcher);
                Exception ex2 = ex.Exception;
                Type type = ex2.GetType();
                // No is the default button. A No answer leads to the KritischerFehler branches,
                // and any other answer only logs the error.
                if (OKSTRAWerkzeug.MessageBoxShow("Es ist ein interner Fehler aufgetreten, so dass die Anwendung beendet werden muss.\nSie können zuvor die Fehlermeldung anzeigen lassen. Bitte wählen Sie:\n\nJa:\t\tSofort beenden\nNein:\t\tDetails anzeigen", "Fehler", MessageBoxButtons.YesNo, MessageBoxIcon.Hand, DialogResult.No) == DialogResult.No)
                {
                    // NavigatorException and its subclasses are logged and show only their
                    // message. Other types show their full ToString text without logging.
                    if (type == typeof(NavigatorException) || type.IsSubclassOf(typeof(NavigatorException)))
                    {
                        Protokoll.Schreibe(ex2.ToString(), Protokoll.Ebene.Fehler);
                        Fehlermeldung.KritischerFehler(ex2.Message, "Abbruch");
                    }
                    else
                    {
                        Fehlermeldung.KritischerFehler(ex2.ToString(), "Unerwarteter Systemfehler");
                    }
                }
                else
                {
                    Protokoll.Schreibe(ex2.ToString(), Protokoll.Ebene.Fehler);
                }
            }
            finally
            {
                // Runs even if the dialog throws.
                tool.Schließe();
            }
        }

        private static void RundownExceptionCatcher(object sender, System.Threading.ThreadExceptionEventArgs ex)
        {
            OKSTRAWerkzeug.MessageBoxShow("Unerwarteter Systemfehler beim Schliessen der Anwendung:\n" + ex.Exception.Message, "Unerwarteter Systemfehler", MessageBoxButtons.OK, MessageBoxIcon.Hand, DialogResult.No);
            Application.Exit();
        }
    }
}
