/*
 * Partial main window that reacts to menu openings, sets up or replaces the protocol log, starts
 * the profile table editor, confirms cancellation of running jobs, routes export requests and
 * releases resources when the form closes. The export handlers tick exactly one format menu item
 * and pass the sender on to the seven-argument Entladen_Click. The Entlade_Bestand overloads let
 * batch or outside callers reach the same path; batchProgress and batchProfil are set only for the
 * length of that call. SetzeProtokoll creates the fields log, proto and status, and form_Closing
 * later unregisters and destroys them, guarded by bCleanup so that this happens only once.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Oklabi_NET;
using Oklabi_NET_Forms;
using OKSTRAPlugin;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace OKSTRAWerkzeug
{
	public partial class OKSTRAWerkzeug : NavigatorForm
	{
		#region Instanz-Methoden
		/// <summary>
		/// Passt die Einträge des Bearbeiten-Menüs an Profil und Datenbestand an.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bearbeiten_DropDownOpening(object sender, EventArgs e)
		{
			// Either profile may be null, and the rest of the method branches on which of them
			// exist.
			Profil profilBestand = GibBestandProfil();

			Profil profilGewählt = GewähltesProfil;

			if (profilGewählt != null)
			{
				// The show-profile entry is hidden in both branches. Only the edit entry depends
				// on the settings.
				profilZeigenToolStripMenuItem.Enabled = false;
				profilZeigenToolStripMenuItem.Visible = false;

				// Editing is offered when the instance flag allows it or when the profile-editor
				// setting is on.
				if ((bAllowProfileEdit) || Umgebung.GibEinstellung<bool>(eEinstellung.VerknüpfungProfilEditor))
				{
					profilEditierenToolStripMenuItem.Enabled = true;
					profilEditierenToolStripMenuItem.Visible = true;
				}
				else
				{
					profilEditierenToolStripMenuItem.Enabled = false;
					profilEditierenToolStripMenuItem.Visible = false;
				}
			}
			else
			{
				profilZeigenToolStripMenuItem.Enabled = false;
				profilZeigenToolStripMenuItem.Visible = false;

				profilEditierenToolStripMenuItem.Enabled = false;
				profilEditierenToolStripMenuItem.Visible = false;
			}

			// When profiles are used for input and output and at least one exists, the check entry
			// turns from a direct click target into a submenu. Each sub-entry carries its profile,
			// or null, in Tag for the shared click handler.
			if (profilBeiEinUndAusgabeVerwendenToolStripMenuItem.Checked && ((profilBestand != null) || (profilGewählt != null)))
			{
				// A count of zero means the entry still reacts directly to clicks, so that handler
				// is detached. Otherwise the entries from the last opening are removed before new
				// ones are added.
				if (prüfenToolStripMenuItem.DropDownItems.Count == 0)
				{
					prüfenToolStripMenuItem.Click -= new EventHandler(prüfenToolStripMenuItem_Click);
				}
				else
				{
					prüfenToolStripMenuItem.DropDownItems.Clear();
				}

				ToolStripMenuItem item = null;

				if (profilBestand != null)
				{
					item = new ToolStripMenuItem("Prüfung mit Profil aus Datenbestand");
					item.Tag = profilBestand;
					prüfenToolStripMenuItem.DropDownItems.Add(item);

					item.Click += new EventHandler(prüfenToolStripMenuItem_Click);
				}

				if (profilGewählt != null)
				{
					// The chosen profile is offered only when a data set exists and its version
					// text equals the profile's version text.
					Datenbestand bs = GibDatenbestand(false, false, false);
					if ((bs != null) && bs.GibVersion().GibText(true) == profilGewählt.GibVersion().GibText(true))
					{
						item = new ToolStripMenuItem("Prüfung mit gewähltem Profil");
						item.Tag = profilGewählt;
						prüfenToolStripMenuItem.DropDownItems.Add(item);

						item.Click += new EventHandler(prüfenToolStripMenuItem_Click);
					}
				}

				// The entry for checking without a profile is always added, so the submenu never
				// ends up empty.
				item = new ToolStripMenuItem("Prüfung ohne Profil");
				item.Tag = null;
				prüfenToolStripMenuItem.DropDownItems.Add(item);

				item.Click += new EventHandler(prüfenToolStripMenuItem_Click);
			}
			else
			{
				// This switches the entry back to a direct click target. The guard on Count means
				// the handler is attached only after the submenu branch detached it, so repeated
				// openings never attach it twice.
				if (prüfenToolStripMenuItem.DropDownItems.Count > 0)
				{
					prüfenToolStripMenuItem.DropDownItems.Clear();

					prüfenToolStripMenuItem.Tag = null;

					prüfenToolStripMenuItem.Click += new EventHandler(prüfenToolStripMenuItem_Click);
				}
			}

			// Transforming and heights need a loaded data set in bestand1.
			transformierenToolStripMenuItem.Enabled = (bestand1 != null);
			hoehenToolStripMenuItem.Enabled         = (bestand1 != null);

            bool sichtbar = MultiBestand;
            bestandAuswählenToolStripMenuItem.Enabled = sichtbar;
            bestandAuswählenToolStripMenuItem.Visible = sichtbar;
        }

        /// <summary>
        /// Blendet die Plugin-Menüeinträge je nach Sichtbarkeit ihrer Objekte ein oder aus.
        /// </summary>
        private void plugin_DropDownOpening(object sender, EventArgs e)
		{
			// Top-level entries carry either a PluginDescription in Tag or, when Tag is null, a
			// group of sub-entries. A group is shown as soon as one sub-entry's object is visible.
			// This loop only ever sets a group visible, never hidden.
			ToolStripMenuItem menü = sender as ToolStripMenuItem;
			foreach (object o in menü.DropDownItems)
			{
				ToolStripMenuItem item = (ToolStripMenuItem)o;
				PluginDescription plugin = (PluginDescription)item.Tag;

				if (plugin == null)
				{
					foreach (object oo in item.DropDownItems)
					{
						ToolStripMenuItem subitem = (ToolStripMenuItem)oo;
						plugin = (PluginDescription)subitem.Tag;
						if ((plugin != null) && plugin.Objekt.Sichtbarkeit)
						{
							item.Visible = true;
							break;
						}
					}
					continue;
				}

				item.Visible = plugin.Objekt.Sichtbarkeit;
			}
		}

		/// <summary>
		/// Does nothing in batch mode, or when a log already exists and reset is false. The old log
		/// is flushed and kept in alterLog so that it can receive a closing line naming the new
		/// file.
		/// </summary>
		public void SetzeProtokoll(bool reset)
		{
			if (!IstBatch && ((this.log == null) || reset))
			{
				DateiAusgabe alterLog = log;

				if (log != null)
				{
					log.Leere();

					log = null;
				}

				string genutzterDateiname = "";
				string newLogFile = "";
				// The fallback order is: the configured file, numbered variants of it, test.log in
				// the startup folder, then test.log in TEMP.
				string testFile = System.Windows.Forms.Application.StartupPath + "\\test.log";
				string emergencyFile = System.Environment.GetEnvironmentVariable("TEMP") + "\\test.log";
				try
				{
					// aus Einstellungen
					newLogFile = (string)Umgebung.GibEinstellung<string>(eEinstellung.AusgabeDatei);
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine(e.Message);

					// If the setting cannot be read, the startup-folder file becomes the first
					// candidate.
					newLogFile = testFile;
				}

				try
				{
					// The profile editor prefixes the file name with "pe_". For "C:\logs\run.log",
					// Name is "run.log" and LastIndexOf returns 8, so the result is
					// "C:\logs\pe_run.log". A bare "run.log" gives index 0 and becomes
					// "pe_run.log".
					if (istProfilEditor)
					{
						FileInfo info = new FileInfo(newLogFile);
						string file = info.Name;
						int index = newLogFile.LastIndexOf(file);

						if (index >= 0)
						{
							newLogFile = (index > 0 ? newLogFile.Substring(0, index) : "") + "pe_" + file; // inserted to dir-part
						}
					}

					log = (DateiAusgabe)DateiAusgabe.Erzeuge(newLogFile);

					log.Oeffne();

					log.SchreibeZeile("Beginn des Protokolls. " + OklabiVersionString());

					genutzterDateiname = newLogFile;
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine(e.Message);

					int no_of_tryouts = 0; 
					// The number of numbered attempts is 100 when the profile-editor setting is
					// on, otherwise 5.
					int max = (bool) Umgebung.GibEinstellung<bool> (Oklabi_NET.eEinstellung.VerknüpfungProfilEditor) ? 100 : 5;

					FileInfo info = new FileInfo(newLogFile);
					string file = info.Name;
					int index = newLogFile.LastIndexOf(file);
					bool ok = false;

					for (; no_of_tryouts < max ; no_of_tryouts++) {
						string alternativerName = null;

						if (index >= 0) {
							// The attempt number is put in front of the file name, so attempt 2
							// for "C:\logs\run.log" gives "C:\logs\2_run.log".
							alternativerName = (index > 0 ? newLogFile.Substring (0, index) : "") + no_of_tryouts.ToString() + "_" + file; // inserted to dir-part
						}

						try
						{
							// ggf. neuen Protokoll-Namen versuchen
							log = (DateiAusgabe)DateiAusgabe.Erzeuge (alternativerName);

							log.Oeffne();

							log.SchreibeZeile("Beginn des Protokolls. " + OklabiVersionString());

							// On success the user is warned, and the used name is written back
							// into the setting so that later reads of it return this file.
							Fehlermeldung.Warnung("Das Protokoll \"" + newLogFile + "\" kann nicht geöffnet werden.\nBenutzt wird \"" + alternativerName + "\"");
								
							Umgebung.SetzeEinstellung(eEinstellung.AusgabeDatei, alternativerName);
	
							genutzterDateiname = alternativerName;

							ok = true;

							break;
						}
						catch (Exception ee)
						{
							System.Diagnostics.Debug.WriteLine(ee.Message);
						}
					}

					if (!ok)
					{
						try
						{
							// Reached only after all numbered names have failed.
							log = (DateiAusgabe)DateiAusgabe.Erzeuge(testFile);

							log.Oeffne();

							log.SchreibeZeile("Beginn des Protokolls. " + OklabiVersionString());

							Fehlermeldung.Warnung("Das Protokoll \"" + newLogFile + "\" kann nicht geöffnet werden.\nBenutzt wird \"" + testFile + "\"");

							Umgebung.SetzeEinstellung(eEinstellung.AusgabeDatei, testFile);

							genutzterDateiname = testFile;
						}
						catch (Exception ee)
						{
							System.Diagnostics.Debug.WriteLine(ee.Message);
							// This is the last resort and has no catch of its own, so a failure
							// here leaves SetzeProtokoll with an exception.
							log = (DateiAusgabe)DateiAusgabe.Erzeuge(emergencyFile);

							log.Oeffne();

							log.SchreibeZeile("Beginn des Protokolls. " + OklabiVersionString());

							Fehlermeldung.Warnung("Das Protokoll \"" + newLogFile + "\" kann nicht geöffnet werden.\nDas Protokoll \"" + testFile + "\" kann nicht geöffnet werden.\nBenutzt wird \"" + emergencyFile + "\"");

							Umgebung.SetzeEinstellung(eEinstellung.AusgabeDatei, emergencyFile);
							genutzterDateiname = emergencyFile;
						}
					}
				}

				// The old log gets its closing line. The global registration is cleared before the
				// old protokollant is destroyed, so nothing is registered that has already been
				// destroyed. Then a new protokollant and a new status writer are built and
				// registered.
				if (log != null)
				{
					if (alterLog != null)
					{
						alterLog.SchreibeZeile("Ende des Protokolls, Anhängen neues Protokoll in " + genutzterDateiname);

						alterLog.Leere();

						Umgebung.Registriere(null, eProtokollTyp.Global);

						if (proto != null)
						{
							proto.Vernichte();
						}

						proto = null;

						alterLog.Vernichte();
						alterLog = null;
					}

					log.Leere();
					
					proto = DateiProtokollant.Erzeuge(log);

					Umgebung.Registriere(proto, eProtokollTyp.Global);

					status = new StatusText(textBoxMeldungen, textBoxStatus);

					Umgebung.Registriere(status, eProtokollTyp.Status);
				}
				else
				{
					// Without a new log the old one is restored, and the failed locations are
					// recorded in it.
					log = alterLog;

					if (log != null)
					{
						log.SchreibeZeile("Fehler beim Anhängen eines neuen Protokolls an diesen Orten:"
						                  + "\n" + newLogFile
						                  + "\n" + testFile
						                  + "\n" + emergencyFile
						);

						log.Leere();
					}
				}
			}
		}

		public string OklabiVersionString()
		{
			// Built from three settings and written as the first line of every new log.
			return "Version vom " + Umgebung.GibEinstellung<string>(eEinstellung.OklabiDatum)
				+ " (" + Umgebung.GibEinstellung<string>(eEinstellung.OklabiVersion) + ")"
				+ " mit OKSTRA-Schemadatenbank "+ Umgebung.GibEinstellung<string>(eEinstellung.OklabiCommonDatum);
		}

		/// <summary>
		/// Die Größe der textBoxen muss angepasst werden, wenn sich die Größe des Panels ändert.
		/// Außerdem müssen die Textboxen so verschoben werden, dass sie am unteren rechten Rand
		/// bleiben.
		/// </summary>
		private void panelOben_Resize(object sender, EventArgs e)
		{
			// With a panel width of 600, the profile box becomes 434 wide at x = 600 − 434 − 6 =
			// 160. The data set box becomes 492 wide at x = 102. Both right edges sit 6 pixels
			// from the panel edge, and the profile box is stacked directly above the data set box.
			textBoxProfil.Width = panelOben.Width - 166;
			textBoxBestand.Width = panelOben.Width - 108;

			textBoxProfil.Location = new Point(panelOben.Width - textBoxProfil.Width - 6, panelOben.Height - textBoxBestand.Height - textBoxProfil.Height - 6);
			textBoxBestand.Location = new Point(panelOben.Width - textBoxBestand.Width - 6, panelOben.Height - textBoxBestand.Height - 6);

			// Passed on so that the info box follows the same resize.
			panelInfoBox_Resize(sender, e);
		}

		private void StarteProfil(object sender, EventArgs e)
		{
			// Runs only in profile-editor mode while the window is shown in the taskbar. Because
			// ShowInTaskbar is then set to false, any later call does nothing.
			if (istProfilEditor && ShowInTaskbar)
			{
				// 1. Fenster minimieren und aus der Taskleiste nehmen
				if (WindowState != FormWindowState.Minimized)
				{
					WindowState = FormWindowState.Minimized;
				}

				ShowInTaskbar = false;

				// 2. Anzeigeoptionen setzen
				ZeigeInverse = true;
				ZeigeHerkunft = true;

				// 3. Navigator holen
				Navigator n = Navigator.GibNavigator;

				// 4. Profil-Tabellen-Editor benutzen
				n.ProfilEditieren = true;
				n.Öffne();

				n.Zeige();
			}
		}

		/// <summary>
		/// Schließen des Hauptfensters simulieren.
		/// </summary>
		public void Schließe()
		{
			// Uses the exit menu entry as sender, so this takes the same path as the user choosing
			// exit.
			Schließe(beendenToolStripMenuItem, new EventArgs());
		}

		private void beendenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Schließe(sender, new EventArgs());
		}

		private void form_Closing(object sender, FormClosingEventArgs e)
		{
			// Ressourcen freigeben
			if (bCleanup)
			{
				// Cleared first, so any later closing event skips the whole release.
				bCleanup = false;

                if (settings != null)
                {
                    settings.Beende();
                    settings = null;
                }

                // bestand2 is released only when it is a different object from bestand1. It is
                // first taken out of the list, and it is destroyed only if the form is not already
                // closed or the program runs in batch mode. Errors go only to debug output, and
                // bestand2 is reset in every case.
                if ((bestand2 != null) && !object.Equals(bestand2, (object)bestand1))
				{
					try
					{
						Umgebung.Melde(-1, "Bereinige Datenbestand mit " + bestand2.GibAnzahl().ToString() + " Objekten...", eMeldTyp.FortschrittsMeldung, eProtokollTyp.Status);
						if ((bestandListe != null) && Datenquelle.Contains(bestandListe, bestand2))
						{
							Datenquelle.Remove(bestandListe, bestand2);
						}

						if (!this.Geschlossen || IstBatch)
						{
							bestand2.Vernichte();
						}

                        Umgebung.Melde(-1, "", eMeldTyp.FortschrittsMeldung, eProtokollTyp.Status);
					}
                    catch (Exception ex) {
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                    }
                    finally
					{
						bestand2 = null;
					}
				}

				Bestand = null;

				// The loop always takes index 0 and removes it, Count times, so the list empties
				// from the front. Each data set is briefly assigned to Bestand and then reset,
				// which runs the Bestand setter for both.
				int indStart = (bestandListe != null) ? bestandListe.Count : 0;
				while (indStart > 0)
				{
					indStart--;
					Datenbestand bset = ((Datenquelle) bestandListe[0]).Bestand;

					bestandListe.RemoveAt(0);

					Bestand = bset;
					Bestand = null;
				}

				// alle Fachbedeutungslisten wieder rausnehmen
				try
				{
					// Each group's Tag holds an FblVersion or a Fachbedeutungsliste. It is
					// destroyed and the Tag cleared. An exception in this loop also skips
					// BefreieProfile, which sits in the same try.
					foreach (object o in fachbedeutungenToolStripMenuItem.DropDownItems)
					{
						ToolStripMenuItem item = (ToolStripMenuItem)o;
						
						foreach (object oo in item.DropDownItems)
						{
							ToolStripMenuItem oneFachbedeutungGroup = (ToolStripMenuItem)oo;
							if (NavigatorObjekt.PrüfeTyp(oneFachbedeutungGroup.Tag, typeof(FblVersion)))
							{
								((FblVersion) oneFachbedeutungGroup.Tag).Vernichte();
								oneFachbedeutungGroup.Tag = null;
							}
							else if (NavigatorObjekt.PrüfeTyp(oneFachbedeutungGroup.Tag, typeof(Fachbedeutungsliste)))
							{
								((Fachbedeutungsliste) oneFachbedeutungGroup.Tag).Vernichte();
								oneFachbedeutungGroup.Tag = null;
							}
						}
					}

					// alle Profile freigeben
					BefreieProfile(true);
				}
				catch (Exception ex) {
					System.Diagnostics.Debug.WriteLine(ex.Message);
				}

				if (listeVersionen != null)
				{
					// Only values of type Version are destroyed. Any other entries are simply
					// dropped with the dictionary.
					System.Collections.IDictionaryEnumerator enu = listeVersionen.GetEnumerator();

					while (enu.MoveNext())
					{
						if (NavigatorObjekt.PrüfeTyp(enu.Value, typeof(Oklabi_NET.Version)))
						{
							((Oklabi_NET.Version) enu.Value).Vernichte();
						}
					}

					listeVersionen = null;
				}

				if (status != null)
				{
					// Each writer is unregistered before it is destroyed. The log file is closed
					// last, after proto, which writes into it, is gone.
					Umgebung.Registriere(null, eProtokollTyp.Status);
					status.Vernichte();
					status = null;
				}

				Fremdbestand = null;

				if (proto != null)
				{
					Umgebung.Registriere(null, eProtokollTyp.Global);
					proto.Vernichte();
					proto = null;
				}

				if (log != null)
				{
					log.Schliesse();
					log.Vernichte();
					log = null;
				}
			}
		}

		private void Abbrechen_Click(object sender, EventArgs e)
		{
			// The job check and the migration check are separate, so one click can bring up both
			// prompts. With a cancel object the user must confirm, with No as the default, and the
			// status box turns magenta. Without one only the flag is changed.
			if (!abbruch)
			{
				if (cancel != null)
				{
					if (MessageBoxShow("Wollen Sie den laufenden Vorgang abbrechen?\nEs kann einen Moment dauern, bis die laufende Aktion beendet wird.", "Bitte bestätigen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, DialogResult.No) == DialogResult.Yes)
					{
						cancel.Klick();
						textBoxStatus.BackColor = System.Drawing.Color.Magenta;
						textBoxStatus.Text = "stoppend...";
					}
				}
				else
				{
					abbruch = true;
				}
			}
			if (migrierend)
			{
				if (cancel != null)
				{
					if (MessageBoxShow("Wollen Sie die laufende Migration abbrechen?\nEs kann einen Moment dauern, bis die laufende Aktion beendet wird.", "Bitte bestätigen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, DialogResult.No) == DialogResult.Yes)
					{
						cancel.Klick();
						textBoxStatus.BackColor = System.Drawing.Color.Magenta;
						textBoxStatus.Text = "stoppend...";
					}
				}
				else
				{
					migrierend = false;
				}
			}
		}

		private void xmlEntladen_Click(object sender, EventArgs e)
		{
			// All five format checks are cleared. Then only the entry matching the sender is
			// ticked again, so any other sender leaves every check cleared.
			cTEFormatToolStripMenuItem.Checked = false;
			komprimierenCTEToolStripMenuItem.Checked = false;
			xMLFormatToolStripMenuItem.Checked = false;
			komprimierenXMLToolStripMenuItem.Checked = false;
			sQLiteUnload.Checked = false;

			if (object.Equals(sender, xMLFormatToolStripMenuItem))
			{
				xMLFormatToolStripMenuItem.Checked = true;
			}
			else if (object.Equals(sender, komprimierenXMLToolStripMenuItem))
			{
				komprimierenXMLToolStripMenuItem.Checked = true;
			}

			Entladen_Click(sender, e, bestand1, null, progressBar1, null);
		}

		private void cteEntladen_Click(object sender, EventArgs e)
		{
			cTEFormatToolStripMenuItem.Checked = false;
			komprimierenCTEToolStripMenuItem.Checked = false;
			xMLFormatToolStripMenuItem.Checked = false;
			komprimierenXMLToolStripMenuItem.Checked = false;
			sQLiteUnload.Checked = false;

			if (object.Equals(sender, cTEFormatToolStripMenuItem))
			{
				cTEFormatToolStripMenuItem.Checked = true;
			}
			else if (object.Equals(sender, komprimierenCTEToolStripMenuItem))
			{
				komprimierenCTEToolStripMenuItem.Checked = true;
			}

			Entladen_Click(sender, e, bestand1, null, progressBar1, null);
		}

		private void spatialiteEntladen_click(object sender, EventArgs e)
		{
			cTEFormatToolStripMenuItem.Checked = false;
			komprimierenCTEToolStripMenuItem.Checked = false;
			xMLFormatToolStripMenuItem.Checked = false;
			komprimierenXMLToolStripMenuItem.Checked = false;
			sQLiteUnload.Checked = false;

			// The three SpatiaLite entries share the one check on sQLiteUnload.
			if (object.Equals(sender, sQLiteUnload) || object.Equals(sender, unloadSpatiaLiteDB) || object.Equals(sender, unloadSpatiaLiteDBMitProtokoll))
			{
				sQLiteUnload.Checked = true;
			}

			Entladen_Click(sender, e, bestand1, null, progressBar1, null);
		}

		/// <summary>
		/// Picks the menu entry that matches the flags, with SQLite taking precedence over XML.
		/// batchProgress, batchProfil and the SQLite check are reset in finally, even when the
		/// export throws.
		/// </summary>
		public void Entlade_Bestand(Datenbestand export, bool bXML, bool bSqlite, bool bKomp, string file, int dimension, Fortschrittswaechter fortschr, Profil profil)
		{
			ToolStripMenuItem menuEntry;

			// Komprimiere reads the check marks, as the menu handlers set them.
			komprimierenXMLToolStripMenuItem.Checked = bKomp && bXML && !bSqlite;
			komprimierenCTEToolStripMenuItem.Checked = bKomp && !bXML && !bSqlite;

			if (bSqlite)
			{
				menuEntry = unloadSpatiaLiteDB;
				sQLiteUnload.Checked = true;
			}
			else if (bXML)
			{
				menuEntry = bKomp ? komprimierenXMLToolStripMenuItem : xMLFormatToolStripMenuItem;
			}
			else
			{
				menuEntry = bKomp ? komprimierenCTEToolStripMenuItem : cTEFormatToolStripMenuItem;
			}

			batchProgress = fortschr;
			batchProfil = profil;

			try
			{
				Entladen_Click(menuEntry, new EventArgs(), export, null, progressBar1, file, dimension);
			}
			finally
			{
				batchProgress = null;
				batchProfil = null;
				if (bSqlite)
				{
					sQLiteUnload.Checked = false;
				}
			}
		}

		public void Entlade_Bestand(object sender, EventArgs e, Datenbestand export, System.Windows.Forms.ProgressBar fortschr)
		{
			// When the navigator is open, it is moved out of the way during the export: it is no
			// longer topmost if it was, and minimized otherwise. The finally block restores
			// whichever of these was changed. The export always uses the plain XML entry as
			// sender.
			Navigator n = Navigator.GibNavigator;
			FormWindowState state = n.WindowState;
			bool topLev = n.TopMost;
			bool genutzt = false;

			try
			{
				genutzt = Navigator.IstGeöffnet;

				if (genutzt)
				{
					if (topLev)
					{
						n.TopMost = false;
					}
					else
					{
						n.WindowState = FormWindowState.Minimized;
					}
				}

				Entladen_Click(xMLFormatToolStripMenuItem, e, export, null, fortschr, null);
			}
			finally
			{
				if (genutzt)
				{
					if (topLev)
					{
						n.TopMost = true;
					}
					else
					{
						n.WindowState = state;
					}
				}
			}
		}

		/// <summary>
		/// Es wird eine externe Datei für das gewählte Profil erzeugt.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Entlade_Profil(object sender, EventArgs e)
		{
			Profil profil = GewähltesProfil;

			if (profil != null)
			{
				// A profile export passes null as the data set.
				Entladen_Click(sender, e, null, profil, progressBar1, null);
			}
			else
			{
				Fehlermeldung.Information("Es ist kein Profil ausgewählt!");
			}
		}

		private void Entladen_Click(object sender, EventArgs e, Datenbestand daten, Profil profil, System.Windows.Forms.ProgressBar fortschr, string exportFileName)
		{
			// Callers without a dimension pass −1 on to the full overload.
			Entladen_Click(sender, e, daten, profil, fortschr, exportFileName, -1);
		}

		#endregion
	}
}
