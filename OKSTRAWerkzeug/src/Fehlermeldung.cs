/*
 * Routes all of the program's messages through one class. Each static method first logs its text
 * with Protokoll.Schreibe at a fixed level. GibAus then adds the text to the optional shared
 * MeldungProtokoll and shows a message box unless that protocol turns user interaction off.
 * Abbruch logs the text and throws instead of showing anything, and ProtokolliereMeldungen
 * installs a protocol and returns the previous one so the caller can restore it.
 */
namespace OKSTRAWerkzeug {
	using System;
	using System.Windows.Forms;
	/// <summary>
	/// Klasse, die Fehler meldet.
	/// </summary>
	public class Fehlermeldung : NavigatorObjekt {
		/// <summary>
		/// Shared by all callers; while it is null, every message is shown and nothing is
		/// collected.
		/// </summary>
		private static MeldungProtokoll protokoll;

		public static MeldungProtokoll GibProtokoll {
      get {
        return protokoll;
      }
    }

		/// <summary>
		/// The private constructor means the class is used only through its static members.
		/// </summary>
		private Fehlermeldung() {
		}

		/// <summary>
		/// Dient zur Speicherung von Fehlermeldungen bei Abbruch.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="meldung">Fehlermeldung.</param>
		public static void Abbruch(string meldung) {
			Protokoll.Schreibe(meldung, Protokoll.Ebene.KritischerFehler);
			// No box is shown; callers must catch the NavigatorException, which carries the same
			// text.
			throw new NavigatorException(meldung);
		}

		/// <summary>
		/// Dient zur Speicherung eines Hinweises an die
		/// Softwareentwicker.
		/// </summary>
		/// <param name="meldung">Fehler bei Implementierung.</param>
		public static void Implementierung(string meldung) {
			// Logged at the Fehler level but shown with a warning icon.
			Protokoll.Schreibe(meldung, Protokoll.Ebene.Fehler);
			GibAus(meldung, "Implementierungsfehler", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Dient zur Speicherung von Fehlermeldungen.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="meldung">Fehlermeldung.</param>
		public static void KritischerFehler(string meldung) {
			Protokoll.Schreibe(meldung, Protokoll.Ebene.KritischerFehler);
			GibAus(meldung, "Kritischer Fehler", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Dient zur Speicherung von Fehlermeldungen.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="meldung">Fehlermeldung.</param>
		/// <param name="titel">Titel der Kiste.</param>
		public static void KritischerFehler(string meldung, string titel) {
			Protokoll.Schreibe(meldung, Protokoll.Ebene.KritischerFehler);
			GibAus(meldung, titel, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Dient zur Speicherung von Fehlermeldungen.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="meldung">Fehlermeldung.</param>
		public static void Fehler(string meldung) {
			Protokoll.Schreibe(meldung, Protokoll.Ebene.Fehler);
			GibAus(meldung, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Question);
		}

		/// <summary>
		/// Dient zur Speicherung von Fehlermeldungen.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="liste">Fehlermeldungsliste.</param>
    public static void Fehler(System.Collections.ArrayList liste) {
      string meldung = "";
      try {
        // Joins the entries with line breaks; a non-string entry or a null list throws inside the
        // loop, and the whole message is then replaced by a fixed text.
        foreach (string kompo in liste) {
          meldung += "\n" + kompo;
        }
      }
      catch {
        meldung = "Achtung, Systemfehler! Fehler in Meldungsliste!";
      }
      // Drops the leading break, so entries a and b build "\na\nb" and end as "a\nb"; an empty
      // list gives an empty message.
      if (meldung.StartsWith("\n")) {
        meldung = meldung.Substring(1);
      }
      Protokoll.Schreibe(meldung, Protokoll.Ebene.Fehler);
      GibAus(meldung, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Question);
		}

		/// <summary>
		/// Dient zur Speicherung von Warnungen.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="meldung">Warnung.</param>
		public static void Warnung(string meldung) {
			// Warnings, like input and information messages, are logged only at the Info level.
			Protokoll.Schreibe(meldung, Protokoll.Ebene.Info);
			GibAus(meldung, "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>
		/// Dient zur Speicherung von Eingabemeldungen.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="meldung">Falsche Eingabe.</param>
		public static void Eingabe(string meldung) {
			Protokoll.Schreibe(meldung, Protokoll.Ebene.Info);
			GibAus(meldung, "Ungültige Eingabe", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>
		/// Dient zur Speicherung von Meldungen an den User.
		/// Muß gelegentlich überprüft und zurückgesetzt werden!
		/// </summary>
		/// <param name="meldung">Meldung an den User.</param>
		public static void Information(string meldung) {
			Protokoll.Schreibe(meldung, Protokoll.Ebene.Info);
			GibAus(meldung, "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// Aktualisiert das Änderungsprotokoll.
    /// </summary>
		/// <param name="prot">
    /// Neues Protokoll.
    /// </param>
		/// <returns>
    /// Vorhergehendes gültiges Protokoll.
    /// </returns>
		public static MeldungProtokoll ProtokolliereMeldungen(MeldungProtokoll prot) {
			// The caller can later pass the returned protocol back in to restore the previous
			// state, including null.
			MeldungProtokoll protSave = protokoll;
			protokoll = prot;
			return protSave;
		}

		/// <summary>
		/// Methode, die alle Fehlermeldungen
		/// anzeigt. Aktualisiert das aktuelle Protokoll.
		/// </summary>
		/// <param name="meldung">
    /// Anzuzeigende Meldung.
    /// </param>
		/// <param name="titel">
    /// Titelzeile der Anzeige.
    /// </param>
		/// <param name="knöpfe">
    /// Vorgesehene Buttons.
    /// </param>
		/// <param name="icon">
    /// Vorgesehenes Symbol.
    /// </param>
		private static void GibAus(string meldung, string titel,
      MessageBoxButtons knöpfe, MessageBoxIcon icon) {
			bool anzeige = true;
			if (protokoll != null) {
				// Each entry is prefixed with the title and two spaces, for example "Fehler:
				// text"; the protocol's Benutzeraktion then decides whether the box appears.
				protokoll.FügeHinzu(titel + ":  " + meldung);
				anzeige = protokoll.Benutzeraktion;
			}
			if (anzeige) {
				// The box is shown between calls to NavigatorFormTopMost.NachUnten and NachOben,
				// so whatever NachUnten changes is undone after the box closes.
				NavigatorFormTopMost.NachUnten();
				OKSTRAWerkzeug.MessageBoxShow(meldung, titel, knöpfe, icon, DialogResult.No);
				NavigatorFormTopMost.NachOben();
			}
		}
	}
}
