/*
 * Deletes from a dataset every object whose type the chosen profile does not admit. FuehreAus
 * takes the dataset, profile and tool from the Parameter slots, and checks that the dataset and
 * profile exist and that their version texts match. It then collects the objects of the types the
 * profile does not admit and hands them to Bereinige, which destroys them one by one. Both passes
 * report progress from 0 to 100 and poll the cancel signal at every object. While they run, a
 * MeinProtokollant wrapper is the registered file logger, and it is released in finally. The
 * returned list is always null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using OKSTRAWerkzeug;
using Oklabi_NET;

namespace OKSTRAPlugin
{
	public class Bestandreduzierung : IPlugin
	{
		/// <summary>
		/// The visibility is read from the plugin_datei_zeigen setting, which overrides the field's
		/// default of true.
		/// </summary>
		public Bestandreduzierung()
		{
			Sichtbarkeit = Umgebung.GibEinstellung<bool>(eEinstellung.plugin_datei_zeigen);
			Anzeige = false;
		}

		#region IPlugin Member

		private bool anzeige;
		private bool sichtbarkeit = true;
		private object[] parameter;
		private object[] ergebnis;

		public ArrayList FuehreAus(Datenbestand bs, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
		{
			// default: Parameter (Bestand aus GUI) > Bestand aus Aufruf
			ArrayList erg = null;
			Datenbestand bestand = bs;
			// A dataset in slot 1 replaces bs even when bs is set. The type test is an exact
			// GetType match, so subclasses of Datenbestand are not taken.
			if (Parameter != null && Parameter.Length > 1 && Parameter[1] != null && Parameter[1].GetType() == typeof(Datenbestand))
			{
				bestand = (Datenbestand) Parameter[1];
			}
			// Slot 2 is used only when neither bs nor slot 1 yielded a dataset.
			if (bestand == null && Parameter != null && Parameter.Length > 2 && Parameter[2] != null && Parameter[2].GetType() == typeof(Datenbestand))
			{
				bestand = (Datenbestand) Parameter[2];
			}

			// Prüfung: Existierender Bestand
			if (bestand == null)
			{
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Kein Bestand geladen. Der Vorgang wird abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, DialogResult.No);
				return erg;
			}

			Profil profil = null;
			if (Parameter != null && Parameter.Length > 3 && Parameter[3] != null && Parameter[3].GetType() == typeof(Profil))
			{
				profil = (Profil) Parameter[3];
			}

			// Prüfung: Profil vorhanden
			if (profil == null)
			{
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Kein Profil gewählt. Der Vorgang wird abgebrochen.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, DialogResult.No);
				return erg;
			}
			// Prüfung: gleiche Versionen von Bestand und Profil
			Oklabi_NET.Version v1 = bestand.GibVersion();
			Oklabi_NET.Version v2 = profil.GibVersion();
			// The versions are compared by their text. On a mismatch both version objects are
			// released before returning.
			if (v1.GibText(true) != v2.GibText(true))
			{
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Datenbestand und Profil besitzen verschiedene Versionen:\n   " + v1.GibText(true) + "\n   " +
					v2.GibText(true) + "\nDie Verschmelzung wird beendet.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, DialogResult.No);
				v1.Vernichte();
				v2.Vernichte();
				return erg;
			}
			// Only the profile version is released here. v1 is still needed to resolve the object
			// types in the loop, and it is released at the end.
			v2.Vernichte();
			v2 = null;

			OKSTRAWerkzeug.OKSTRAWerkzeug ow = null;
			// The tool in slot 4 is optional. It is used only after a successful deletion.
			if (Parameter != null && Parameter.Length > 4 && Parameter[4] != null && Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug))
			{
				ow = (OKSTRAWerkzeug.OKSTRAWerkzeug) Parameter[4];
			}

			MeinProtokollant mp = null;
			try
			{
				Umgebung.Melde(-1, "Sammle Fachobjekte", eMeldTyp.status, eProtokollTyp.nachricht);
				int zu = 0;
				ArrayList arten = bestand.GibObjektarten();
				ArrayList artenunbekannt = new ArrayList();
				// Each type name is resolved against the dataset version. zu adds up the object
				// counts of the types that are not admitted, and these counts are the basis for
				// the percentages.
				foreach (string objektartname in arten)
				{
					Objektart ot = Objektart.Gib(objektartname, v1);
					if (!profil.IstZugelassen(ot))
					{
						artenunbekannt.Add(ot);
						zu += bestand.GibAnzahlObjekte(objektartname);
					}
				}
				// With 200 affected objects, each step adds 0.5, so the bar reaches 100 after the
				// last one. When zu is 0, the divisor 1 avoids a division by zero.
				double schritt = 100.0 / ((zu > 0) ? zu : 1.0);
				double anzeigeschritt = 0.0;
				if (progress != null)
				{
					progress.Melde(0, eFortTyp.FORTSCHRITT);
				}
				bool abbruch = false;
				// When every type is admitted, nothing is logged to file and nothing is deleted.
				if (artenunbekannt.Count > 0)
				{
					Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Starte Bestandsreduzierung: " + zu.ToString() + " Fachobjekte betroffen.", eMeldTyp.status, eProtokollTyp.datei);
					Objektartfilter oaf = Objektartfilter.Erzeuge(artenunbekannt);
					List<Fachobjekt> liste = new List<Fachobjekt>();
					// Objects are only gathered while the enumerator runs. They are destroyed
					// after the enumeration has finished.
					Enumerator enu = bestand.GibEnumerator(oaf);
					mp = new MeinProtokollant();
					while (enu.MoveNext())
					{
						anzeigeschritt += schritt;
						if (progress != null)
						{
							progress.Melde((int) anzeigeschritt, eFortTyp.anzeige);
						}
						if (cancel != null)
						{
							// The assignment keeps the received signal in abbruch, so the check
							// after the loop knows whether the loop was cancelled.
							if (abbruch = cancel.Empfange())
							{
								break;
							}
						}
						Fachobjekt fo = (Fachobjekt) enu.Current;
						liste.Add(fo);
					}
					if (abbruch)
					{
						// A cancel during collection leaves the dataset untouched.
						Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Abbruch Bestandsreduzierung: keine Fachobjekte beseitigt.", eMeldTyp.status, eProtokollTyp.datei);
					}
					else
					{
						// The reported number is the collected count, taken before Bereinige runs.
						int summe = liste.Count;
						Bereinige(ref liste, progress, cancel);
						Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Beende Bestandsreduzierung: " + summe.ToString() + " Fachobjekte beseitigt.", eMeldTyp.status, eProtokollTyp.datei);
						// Runs only when the tool's current dataset is the one just reduced, and
						// passes that same object back through its setter.
						if (ow != null && object.Equals(ow.Bestand, bestand))
						{
							ow.Bestand = bestand;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and shown but not rethrown, so the code after the try still
				// runs and releases v1.
				string txt = System.DateTime.Now.ToString() + " Fehler bei Bestandreduzierung mit Profil, Meldung lautet: " + Ausnahme.GibAusnahmeText(ex);
				Umgebung.Melde(-1, txt, eMeldTyp.status, eProtokollTyp.datei);
				OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(txt, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
			}
			finally
			{
				// Releasing mp restores the logger it replaced. The progress end and the cleared
				// status line also run after a cancel or an error.
				if (mp != null)
				{
					mp.Vernichte();
				}
				if (progress != null)
				{
					progress.Melde(0, eFortTyp.ENDE);
				}
				Umgebung.Melde(-1, "", eMeldTyp.status, eProtokollTyp.nachricht);
			}

			v1.Vernichte();
			return erg;
		}

		/// <summary>
		/// Destroys the listed objects in order, with a separate progress pass. A cancel stops
		/// after the current count, so the objects already destroyed stay deleted. The list
		/// reference is never reassigned.
		/// </summary>
		private void Bereinige(ref List<Fachobjekt> liste, Fortschrittswaechter progress, Abbruchsignal cancel)
		{
			Umgebung.Melde(-1, "Lösche Fachobjekte", eMeldTyp.status, eProtokollTyp.nachricht);
			int zu = liste.Count;
			double schritt = 100.0 / ((zu > 0) ? zu : 1.0);
			double anzeigeschritt = 0.0;
			if (progress != null)
			{
				progress.Melde(0, eFortTyp.FORTSCHRITT);
			}
			bool abbruch = false;
			Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Beginne Löschung der Fachobjekte", eMeldTyp.status, eProtokollTyp.datei);
			foreach (Fachobjekt tmp in liste)
			{
				anzeigeschritt += schritt;
				if (progress != null)
				{
					progress.Melde((int) anzeigeschritt, eFortTyp.anzeige);
				}
				if (cancel != null)
				{
					if (abbruch = cancel.Empfange())
					{
						break;
					}
				}
				tmp.Vernichte();
			}
			if (progress != null)
			{
				progress.Melde(0, eFortTyp.ENDE);
			}
			if (abbruch)
			{
				Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Löschung der Fachobjekte abgebrochen", eMeldTyp.status, eProtokollTyp.datei);
			}
			else
			{
				Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Löschung der Fachobjekte beendet: " + zu.ToString(), eMeldTyp.status, eProtokollTyp.datei);
			}
		}

		public string Kategorie
		{
			get { return "Plugins"; }
		}

		public string Beschreibung
		{
			get { return "Datenbestand"; }
		}

		public string Gruppe
		{
			get { return "Korrekturen"; }
		}

		public string[] Untergruppen
		{
			get { return new string[] { "mit Profil reduzieren" }; }
		}

		public bool Multibestand
		{
			get { return false; }
		}

		public bool Anzeige
		{
			get { return this.anzeige; }
			set { this.anzeige = value; }
		}

		public bool Sichtbarkeit
		{
			get { return this.sichtbarkeit; }
			set { this.sichtbarkeit = value; }
		}

		/// <summary>
		/// Slots 1 and 2 may hold datasets, slot 3 the profile and slot 4 the tool. Slot 0 is not
		/// read here.
		/// </summary>
		public object[] Parameter
		{
			get { return this.parameter; }
			set { this.parameter = value; }
		}

		public object[] Ergebnis
		{
			get { return this.ergebnis; }
			set { this.ergebnis = value; }
		}

		#endregion

		/// <summary>
		/// A file logger that forwards to the logger that Registriere returned when it registered
		/// itself. It drops every message that starts with "Validieren".
		/// </summary>
		public class MeinProtokollant : Protokollant
		{
			private Protokollant protokoll;

			public MeinProtokollant()
				: base()
			{
				protokoll = Umgebung.Registriere(this, eProtokollTyp.datei);
			}

			public override void Melde(int nr, string text, eMeldTyp typ)
			{
				if (protokoll != null && !text.StartsWith("Validieren"))
				{
					protokoll.Melde(nr, text, typ);
				}
			}

			public override void Vernichte()
			{
				if (protokoll != null)
				{
					// Registers the kept logger again. When none was kept, the registration is
					// cleared with null.
					Umgebung.Registriere(protokoll, eProtokollTyp.datei);
					protokoll = null;
				}
				else
				{
					Umgebung.Registriere((Protokollant)null);
				}
				base.Vernichte();
			}
		}
	}
}
