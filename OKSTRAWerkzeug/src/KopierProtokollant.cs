/*
 * Log receiver that registers itself with Umgebung and passes messages on to the receiver that
 * this registration returns. With a file name it also writes to a file log, dropping blank,
 * "debug" and "---" messages and repeated texts. Without one it instead keeps short lists of
 * messages that GibFehlerzahl and GibFehlerliste report. Vernichte re-registers the kept receiver
 * and closes the file.
 */
using System;
using System.Collections.Generic;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
	public class KopierProtokollant : Protokollant
	{
		/// <summary>
		/// Texts already written to the file log; Melde accesses the set only inside a lock on it.
		/// </summary>
		private HashSet<string> messages  = new HashSet<string>();
		private DateiAusgabe ausgabe      = null;
		private DateiProtokollant kanal1  = null;
		private Protokollant kanal2       = null;

		/// <summary>
		/// Created only when there is no file; each list holds at most ten texts plus one closing
		/// note.
		/// </summary>
		private List<string> msgListErr;
		private List<string> msgListWarn;
		private int anzahlErr = 10;
		private int anzahlWarn = 10;

		public KopierProtokollant(string dateiname)
		{
			if (dateiname != null)
			{
				ausgabe = DateiAusgabe.Erzeuge(dateiname);
				kanal1 = DateiProtokollant.Erzeuge(ausgabe);
			}
			else
			{
				ausgabe = null;
				kanal1 = null;
				msgListErr = new List<string>();
				msgListWarn = new List<string>();
			}
			kanal2 = Umgebung.Registriere(this,eProtokollTyp.nichts);
		}

		public override eKodierung GibKodierung()
		{
			if (ausgabe != null) return ausgabe.GibKodierung();
			return eKodierung.UTF8;
		}

		public override void Vernichte()
		{
			if (kanal2 != null)
				Umgebung.Registriere(kanal2,eProtokollTyp.nichts);
			else
				Umgebung.Registriere((Protokollant)null);
			if (kanal1 != null) kanal1.Vernichte();
			if (ausgabe != null)
			{
				ausgabe.Schliesse();
				ausgabe.Vernichte();
			}
			base.Vernichte();
		}

        public override void Melde(int nr, string text, eMeldTyp typ)
        {
            if (kanal1 == null)
            {
                if (typ == eMeldTyp.hinweis || typ == eMeldTyp.Protokoll)
                {
                    if (msgListErr != null)
                    {
						// With anzahlErr 10 the first ten texts are kept, the eleventh call adds
						// the note instead, and later calls add nothing, so the count stops at 11.
						if (msgListErr.Count < anzahlErr) msgListErr.Add(text);
						else if (msgListErr.Count == anzahlErr) msgListErr.Add("... weitere Meldungen folgen");
                    }
                }
                else if (typ == eMeldTyp.Fehler)
                {
                    if (msgListWarn != null)
                    {
						if (msgListWarn.Count < anzahlWarn) msgListWarn.Add(text);
						else if (msgListWarn.Count == anzahlWarn) msgListWarn.Add("... weitere Warnungen folgen");
                    }
                }
                // Without a file, every message, kept in a list or not, still goes to kanal2.
                if (kanal2 != null) kanal2.Melde(nr,text,typ);
                return;
            }
            if (text.StartsWith("debug") || text.StartsWith("---") || text.Trim().Length == 0) return;
            lock (this.messages)
            {
                bool exists;
                // An nr of int.MinValue, or more than 9999 stored texts, empties the set, so this
                // message and any earlier text can be written again.
                if (nr == int.MinValue || messages.Count > 9999)
                {
                    messages.Clear();
                    exists = false;
                }
                else exists = messages.Contains(text);
                if (!exists)
                {
                    messages.Add(text);
                    kanal1.Melde(nr, text, typ);
                    if (kanal2 != null) kanal2.Melde(nr, text, typ);
                }
            }
        }

		/// <summary>
		/// Counts include the closing note, so they are at most 11; the result is 0 when the lists
		/// were never created or for other types.
		/// </summary>
		public int GibFehlerzahl (eMeldTyp typ)
		{
			if (typ == eMeldTyp.hinweis || typ == eMeldTyp.Protokoll)
			{
				if (msgListErr == null) return 0;
				return msgListErr.Count;
			}
			if (typ == eMeldTyp.Fehler)
			{
				if (msgListWarn == null) return 0;
				return msgListWarn.Count;
			}
			return 0;
		}

		/// <summary>
		/// Returns the live list, not a copy; other types or missing lists give a new empty list.
		/// </summary>
		public List<string> GibFehlerliste (eMeldTyp typ)
		{
			if (typ == eMeldTyp.hinweis || typ == eMeldTyp.Protokoll)
			{
				if (msgListErr != null) return msgListErr;
			}
			if (typ == eMeldTyp.Fehler)
			{
				if (msgListWarn != null) return msgListWarn;
			}
			return new List<string>();
		}
	}
}
