/*
 * Collects the messages that Fehlermeldung hands it while it is installed, and tells whether a
 * message box is still shown to the user for each of them.
 */
namespace OKSTRAWerkzeug {
	using System.Collections.Generic;

	public class MeldungProtokoll {
		private readonly List<string> zeilen = new List<string>();

		/// <param name="benutzeraktion">true: jede Meldung wird außerdem angezeigt.</param>
		public MeldungProtokoll(bool benutzeraktion) {
			Benutzeraktion = benutzeraktion;
		}

		public bool Benutzeraktion { get; set; }

		public List<string> Zeilen {
			get { return zeilen; }
		}

		public void FügeHinzu(string zeile) {
			zeilen.Add(zeile);
		}
	}
}
