/*
 * Sets up Windows Forms, creates the main window and registers a handler for unhandled UI-thread
 * exceptions before reading command-line switches and running the message loop. The first
 * unhandled exception replaces that handler with a second one, asks the user whether to quit or
 * see details, logs or shows the error, and always closes the window. Any exception raised during
 * that shutdown goes to the second handler, which shows a short message and exits. The static
 * field holds the window that both Main and the first handler use.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace OKSTRAWerkzeug
{
    static class Tools
    {
        #region Statische Felder

        private static OKSTRAWerkzeug tool;

        #endregion

        #region Konstanten

        private const string FP = "Honi soit qui mal y pense";

        #endregion

        #region Ereignismethoden

        /// <summary>
        /// Hauptmethode - Einstiegspunkt
        /// </summary>
        [STAThread()]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, which is why it comes before the main
            // window is constructed.
            Application.SetCompatibleTextRenderingDefault(false);
			tool = new OKSTRAWerkzeug(false);
            Application.ThreadException += new ThreadExceptionEventHandler(UnhandledExceptionCatcher);
			//Benutzerdefinierter Profilpfad der INI Datei
			//Parameter werden übergeben:
			//"depending", "-profildatei" <Pfad> und "-profilname" <Name>
			string[] args = System.Environment.GetCommandLineArgs();
			// Index 0 holds the executable path, so the checks start at index 2 and args[1] is
			// never read.
			if (args != null && args.Length > 2)
			{
				if (args[2] == "depending")
				{
					tool.IsDepending = true;
				}
				// Profile settings are read only with at least seven entries, each switch at a
				// fixed position; for example, args[3] "-profildatei", args[4] the path, args[5]
				// "-profilname", args[6] the name.
				if (args.Length > 6)
				{
					if (args[3] == "-profildatei")
					{
						tool.Profildatei = args[4];
					}
					if (args[5] == "-profilname")
					{
						tool.Profilname = args[6];
					}
				}
			}
            Application.Run(tool);
        }

        #endregion
        #region private Methoden

        /// <summary>
        /// Methode zur Behandlung unbehandelter Ausnahmen
        /// </summary>
        /// <param name="sender">Dieses Objekt hat die Ausnahme ausgelöst</param>
        /// <param name="ex">Die Ausnahme</param>
        private static void UnhandledExceptionCatcher(Object sender, ThreadExceptionEventArgs ex)
        {
            try
            {
                // Swapping handlers first sends any exception thrown by the dialog or the closing
                // step to RundownExceptionCatcher instead of back into this method.
                Application.ThreadException -= UnhandledExceptionCatcher;
                Application.ThreadException += new ThreadExceptionEventHandler(RundownExceptionCatcher);
                Exception exception = ex.Exception;
                Type type = exception.GetType();
                // Yes is the default button and only writes the exception to the log file; No
                // shows details.
                if (DialogResult.No == OKSTRAWerkzeug.MessageBoxShow(
                    "Es ist ein interner Fehler aufgetreten, so dass die Anwendung beendet werden muss.\n" +
                    "Sie können zuvor die Fehlermeldung anzeigen lassen. Bitte wählen Sie:\n\n" +
                    "Ja:\t\tSofort beenden\n" +
                    "Nein:\t\tDetails anzeigen",
                    "Fehler",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Error,
                    DialogResult.Yes))
                {
                    // NavigatorException and its subclasses are logged in full with only their
                    // message shown, while other types show the full text without being logged
                    // here.
                    if (type == typeof(NavigatorException) ||
                        type.IsSubclassOf(typeof(NavigatorException)))
                    {
                        Protokoll.Schreibe(exception.ToString(), Protokoll.Ebene.NurDatei);
                        Fehlermeldung.KritischerFehler(exception.Message, "Abbruch");
                    }
                    else
                    {
                        Fehlermeldung.KritischerFehler(exception.ToString(), "Unerwarteter Systemfehler");
                    }
                }
                else
                {
                    Protokoll.Schreibe(exception.ToString(), Protokoll.Ebene.NurDatei);
                }
            }
            finally
            {
                // Placed in finally so the window is closed even if the dialog or logging throws.
                tool.Schließe();
            }
        }
        /// <summary>
        /// Methode zur Behandlung unbehandelter Ausnahmen welche beim Rundown des Hauptprogramms auftreten
        /// </summary>
        /// <param name="sender">Dieses Objekt hat die Ausnahme ausgelöst</param>
        /// <param name="ex">Die Ausnahme</param>
        private static void RundownExceptionCatcher(Object sender, ThreadExceptionEventArgs ex)
        {
            OKSTRAWerkzeug.MessageBoxShow(
                "Unerwarteter Systemfehler beim Schliessen der Anwendung:\n" +
                ex.Exception.Message,
                "Unerwarteter Systemfehler",
                MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
            Application.Exit();
        }
        #endregion private Methoden
    }
}
