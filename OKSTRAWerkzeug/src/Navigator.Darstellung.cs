/*
 * Fills and queries the navigator's tree and list views. InitialisiereDarstellung either rebuilds
 * the tree from a list of objects, continues a batch from an enumerator stored in a green
 * placeholder node, or builds a profile view of schemas and object types from a cached SortedList
 * of StatusListe entries. The profile tree's ProfilEintrag tags, oaNodeTable and the
 * bLookupProfile flag are shared state: the lookup methods read allowed and extensible flags
 * either from the edited profile or from those tags. The remaining helpers find nodes by object
 * id, create tree nodes and list items, and keep objektListe in step with the placeholder's
 * enumerator.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
	public partial class Navigator : ExplorerDialog
	{
		/// <summary>
		/// Runs in one of three modes: a non-null fObj clears both views and lists its objects; a
		/// null fObj with an enumerator resumes a batch into the given placeholder node; a Profil
		/// item builds the profile tree. Returns the placeholder, or the newly selected node, when
		/// a node is passed, and null otherwise or after an error.
		/// </summary>
		TreeNode InitialisiereDarstellung(ArrayList fObj, TreeNode node, IEnumerator enumer)
		{
			// Batch size for object lists; without a tool there is no limit.
			int nFragment = (tool != null ? tool.Blockungsfaktor : int.MaxValue);
			// Resume mode: the first object read reuses the passed placeholder node instead of
			// creating a new root.
			bool bSave = (fObj == null && enumer != null);
			// Stays true unless a profile view finishes, so the finally block clears the status
			// text.
			bool bFlag = true;
			TreeNode saveNode = (bSave ? node : null);
			NavigatorForm.ZeigeWarteCursor(this, true);
			try
			{
				// Only a full rebuild empties the views; resume mode appends to the existing
				// roots.
				if (fObj != null)
				{
					if (explorerDialogBaum.SelectedNode != null)
					{
						explorerDialogBaum.SelectedNode = null;
					}
					explorerDialogBaum.Nodes.Clear();
					explorerDialogRegister.Items.Clear();
				}
			}
			catch (Exception) { }
			// Paired with EndUpdate in the finally block, so redrawing resumes even after an
			// exception.
			explorerDialogBaum.BeginUpdate();
			explorerDialogRegister.BeginUpdate();
			try
			{
				if (fObj != null || enumer != null)
				{
					int nGesamt = (fObj != null ? Math.Min(fObj.Count, nFragment) : nFragment);
					int ix = 1;
					string fAnzahl = " von " + nGesamt.ToString() + ")";
					// In resume mode this is the same enumerator stored in the placeholder, so
					// MoveNext continues right after the last object of the previous batch.
					for (IEnumerator enumer2 = (fObj != null ? fObj.GetEnumerator() : enumer); enumer2.MoveNext();)
					{
                        Oklabi_NET.Fachobjekt currentFachobjekt = null;
                        // A profile is checked first; items that are neither Profil nor Fachobjekt
                        // fall through both branches and are skipped.
                        Oklabi_NET.Profil currentProfil = (NavigatorObjekt.PrüfeTyp(enumer2.Current, typeof(Oklabi_NET.Profil)) ? enumer2.Current as Oklabi_NET.Profil : null);
                        if (currentProfil == null && NavigatorObjekt.PrüfeTyp(enumer2.Current, typeof(Oklabi_NET.Fachobjekt)))
                        {
                            currentFachobjekt = enumer2.Current as Oklabi_NET.Fachobjekt;
                        }
                        string fActual = (" (" + (ix++).ToString() + fAnzahl);
                        if (currentFachobjekt != null)
						{
							// The placeholder takes over the first object's name and tag, and its
							// green marking is reset to the window color.
							if (bSave)
							{
								bSave = false;
								saveNode.Text = GibKnotenName(currentFachobjekt);
								saveNode.Tag = currentFachobjekt;
								saveNode.BackColor = SystemColors.Window;
							}
							else
							{
								saveNode = ErzeugeBaumKnoten(explorerDialogBaum, currentFachobjekt, false);
							}
							ErstelleNächsteEbene(0, saveNode);
							// After nFragment objects a new green placeholder is appended, holding
							// the live enumerator in its Tag. Example: 1200 objects with batch
							// size 500 yield 500 nodes plus the placeholder, and the enumerator's
							// Current is the 500th object.
							if (--nFragment == 0)
							{
								TreeNode newNode = new TreeNode("... weitere Fachbjekte folgen");
								explorerDialogBaum.Nodes.Add(newNode);
								newNode.Tag = enumer2;
								newNode.BackColor = Color.LightGreen;
								break;
							}
						}
						else if (currentProfil != null)
						{
							Oklabi_NET.Umgebung.Melde(-1, "Bereite Profildarstellung vor...",
								eMeldTyp.Ausgabe_Normal, eProtokollTyp.Nur_in_Ablaufprotokoll);
							// Per-profile caches are emptied before the new profile tree is built.
							if (Fachobjekte != null)
							{
								Fachobjekte.Clear();
							}
							if (prüfKnoten != null)
							{
								prüfKnoten.Clear();
							}

							if (datentypKnoten != null)
							{
								datentypKnoten.Clear();
							}
							if (schlüsselKnoten != null)
							{
								schlüsselKnoten.Clear();
							}
							navigatorSingleton.BeseitigeDatenbestände();
							// A list cached from an earlier profile view is reused, which skips
							// the slow scan of all object types below.
							SortedList statuslist = navigatorSingleton.profilListe;
							profilGeändert = false;

                            // Name and modelling are read first because version and model are
                            // released with Vernichte right after.
                            Oklabi_NET.Version v = currentProfil.GibVersion();

                            Oklabi_NET.Fachmodell fm = v.GibFachdatenmodell();
							string fmName = fm.GibName();
							bool bGeom = (v.GibModellierung() == eModellierung.Redundanzfrei_Geometrie_getrennt);
                            v.Vernichte();
							fm.Vernichte();

							// The list is built only when none is cached and a version is set;
							// otherwise statuslist stays null and no profile tree is shown.
							if (statuslist == null)
							{
								Oklabi_NET.Enumerator schemaEnumer = null;
								if (version != null)
								{
									schemaEnumer = version.GibSchemaEnumerator();
								}
								if (schemaEnumer != null)
								{
									statuslist = new SortedList();
									while (schemaEnumer.MoveNext())
									{
										string schemaName = (string)schemaEnumer.Current;
										// Seeds one empty, unflagged entry per schema, leaving out
										// "S_Datentypen".
										if (schemaName != "S_Datentypen" && !statuslist.ContainsKey(schemaName))
										{
											statuslist.Add(schemaName, new StatusListe(new SortedList(), null, false));
										}
									}

									int count = 0;
									// The progress maximum grows in steps of 500: at count 501 it
									// becomes 1000.
									Fortschrittmaximum = 500;
									FortschrittReset(true);
									Oklabi_NET.Enumerator oaEnumer = Oklabi_NET.Objektart.GibEnumerator(version);
									while (oaEnumer.MoveNext())
									{
										Oklabi_NET.Objektart oa = (Oklabi_NET.Objektart)oaEnumer.Current;
										// Status text is refreshed only on every 47th object type
										// to limit UI updates.
										if (++count % 47 == 0)
										{
											string meldung = "(Objektart " + count.ToString() + ")...";
											Oklabi_NET.Umgebung.Melde(-1, "Bereite Profildarstellung vor " + meldung,
												eMeldTyp.Ausgabe_Normal, eProtokollTyp.Nur_in_Ablaufprotokoll);
											ZeigeStatustext(meldung);
											ZeigeStatustext2(oa.GibName());
										}
										if (count > Fortschrittmaximum)
										{
											Fortschrittmaximum += 500;
										}
										Fortschritt(1);
										try
										{
											// Only instantiable types that are not Fachdatentyp
											// are recorded.
											if (!oa.IstFachdatentyp() && oa.IstInstanzierbar())
											{
												string oaName = oa.GibName();
												string oaSchemaname = oa.GibSchemaname();
												// With separate geometry modelling, geometry-model
												// types outside a "Geometrieschema" schema are left
												// out of the type list, though they still flag their
												// schema.
												bool bGeomSchema = bGeom && oa.IstGeometriemodell() && !oaSchemaname.Contains("Geometrieschema");
												bool bFlagge = currentProfil.IstZugelassen<Oklabi_NET.Objektart>(oa);
												// Schemas missing from the schema enumerator are
												// added here, with the first type's allowed flag.
												if (!statuslist.ContainsKey(oaSchemaname))
												{
													statuslist.Add(oaSchemaname, new StatusListe(new SortedList(), null, bFlagge));
												}
												StatusListe sl = (StatusListe)statuslist[oaSchemaname];
												SortedList sl2 = sl.Liste;

												// One allowed type is enough to flag its schema;
												// this loop never clears the flag again.
												if (bFlagge)
												{
													sl.Flagge = true;    // OA eingeschlossen -> Schema auch
												}

												// A type name already present keeps its first entry.
												if (!bGeomSchema && !sl2.ContainsKey(oaName))
												{
													StatusListe osl = new StatusListe(null, oa, bFlagge);
													osl.Erweiterbar = currentProfil.IstErweiterbar(oa);
													// Index 0 holds the minimum cardinality and index 1
													// the maximum.
													ArrayList kard = currentProfil.GibKardinalitaet(oa);
													osl.KardMin = (int)kard[0];
													osl.KardMax = (int)kard[1];
													sl2.Add(oaName, osl);
												}
											}
										}
										catch (Exception ex)
										{
                                            // A type whose profile queries throw is skipped and
                                            // the scan goes on with the next one.
                                            _ = ex.Message;
											continue;
										}
									}
                                    // Caching the list lets the next profile view skip the scan.
                                    navigatorSingleton.profilListe = statuslist;
                                    FortschrittReset(true);
									ZeigeStatustext("");
                                    ZeigeStatustext2("");
                                }
							}
							if (statuslist != null)
							{
								// While bLookupProfile is true, IstZugelassen and IstErweiterbar
								// ask the edited profile directly instead of the tree tags.
								oaNodeTable = new Hashtable();
								bLookupProfile = true;
								// Without a tool, schemas that have no allowed type are shown as
								// well.
								bool bShowNullOa = (tool != null ? tool.ZeigeLeereRelationenBaum : true);
								Fortschrittmaximum = statuslist.Count;
								Oklabi_NET.Umgebung.Melde(-1, "Befülle Anzeige...",
									eMeldTyp.Ausgabe_Normal, eProtokollTyp.Nur_in_Ablaufprotokoll);
								ZeigeStatustext("Befülle Anzeige...");

								// Root order: the profile node, "Fachbedeutungen" only for the
								// OKSTRA model, the reference system, then one node per schema in
								// the list's sorted key order.
								TreeNode allNode = new TreeNode("Profil " + currentProfil.GibName());
								explorerDialogBaum.Nodes.Add(allNode);
								allNode.Tag = new ProfilEintrag(currentProfil, EintragArt.Profil);

								// Schema node labels to suppress when geometry is modelled
								// separately.
								Hashtable hashGeom = new Hashtable();
								if (bGeom)
								{
									hashGeom.Add("Schema Basis", true);
									hashGeom.Add("Schema S_Geometrieschema", true);
								}

								if (fmName == "OKSTRA")
								{
									allNode = new TreeNode("Fachbedeutungen");
									explorerDialogBaum.Nodes.Add(allNode);
									allNode.Tag = new ProfilEintrag(currentProfil.GibFblVersionen(), EintragArt.FblVersion);

									ErstelleNächsteEbene(0, allNode);
								}

								allNode = new TreeNode("Koordinatenreferenzsystem");
								explorerDialogBaum.Nodes.Add(allNode);
								allNode.Tag = new ProfilEintrag(currentProfil.GibKoordRefSys(), EintragArt.KoordRefSys);

								ErstelleNächsteEbene(0, allNode);
								for (IDictionaryEnumerator statusenum = statuslist.GetEnumerator(); statusenum.MoveNext();)
								{
									Fortschritt(1);
									StatusListe sl = (StatusListe)statusenum.Value;
									if (bShowNullOa || sl.Flagge)
									{
										string axis1 = "Schema " + (string)statusenum.Key;
										if (!hashGeom.ContainsKey(axis1))
										{
											allNode = new TreeNode(axis1);
											explorerDialogBaum.Nodes.Add(allNode);

											ProfilEintrag eintrag = new ProfilEintrag(sl.Liste, EintragArt.Schema);
											// Wert mirrors the schema flag as 1 or 0, the form
											// IstZugelassen compares against.
											eintrag.Wert = sl.Flagge ? 1 : 0;
											allNode.Tag = eintrag;
											if (!sl.Flagge)
											{
												allNode.ForeColor = inactiveColor;
											}

											ErstelleNächsteEbene(0, allNode);
										}
									}
								}
								// In edit mode the first two tree levels are built in advance.
								if (bAllowProfileEdit)
								{
									ÖffneAlleKnoten(0, 2, explorerDialogBaum.Nodes);
								}
								FortschrittReset(true);
								ZeigeStatustext(bAllowProfileEdit ? "Profil editieren" : "Profil anzeigen");
								// Keeps the "Profil editieren"/"Profil anzeigen" status text when
								// the finally block runs.
								bFlag = false;
							}
							Oklabi_NET.Umgebung.Melde(-1, "",
								eMeldTyp.Ausgabe_Normal, eProtokollTyp.Nur_in_Ablaufprotokoll);
						}
					}
					// Resume mode: if the batch yielded no object, the placeholder is removed and
					// the last remaining root becomes the selection that is returned.
					if (node != null)
					{
						if (bSave)
						{
							explorerDialogBaum.Nodes.Remove(node);
							if (explorerDialogBaum.Nodes.Count > 0)
							{
								explorerDialogBaum.SelectedNode = explorerDialogBaum.Nodes[explorerDialogBaum.Nodes.Count - 1];
							}
							return explorerDialogBaum.SelectedNode;
						}
						return node;
					}

					// Knotenauswahl
					nGesamt = explorerDialogBaum.Nodes.Count;
					// After a full rebuild the first root is selected, and a lone root is
					// expanded.
					if (nGesamt >= 1)
					{
						explorerDialogBaum.SelectedNode = explorerDialogBaum.Nodes[0];
						explorerDialogBaum.SelectedNode.EnsureVisible();
						if (nGesamt == 1)
						{
							explorerDialogBaum.Nodes[0].Expand();
						}
					}
					// lediglich, damit jederzeit einfügbar ist
					else if (nGesamt == 0)
					{
						explorerDialogSpalte1.Text = " ";
						navigatorSpalte2.Text = " ";
					}
				}

			}
			catch (Exception ex)
			{
				// Any error ends up as a warning, and the method returns null.
				string axis1 = ex.Message;
				Fehlermeldung.Warnung("Fehler beim Öffnen: " + axis1);
			}
			finally
			{
				// bLookupProfile is switched back off only in edit mode; in view mode it stays
				// true, so later lookups keep asking the profile.
				if (tool != null)
				{
					tool.UnterdrückeNeuaufbau = false;
				}
				if (bAllowProfileEdit)
				{
					bLookupProfile = false;
				}
				FortschrittReset(true);
				if (bFlag)
				{
					ZeigeStatustext("");
				}
				NavigatorForm.ZeigeWarteCursor(this, false);
				explorerDialogBaum.EndUpdate();
				explorerDialogRegister.EndUpdate();
			}
			// Reached after a full rebuild or after an exception.
			return null;
		}

		/// <summary>
		/// Visits every node at depths tiefe to max-1 and calls ErstelleNächsteEbene with 1 on
		/// each; with tiefe 0 and max 2, the roots and their children are handled.
		/// </summary>
		void ÖffneAlleKnoten(int tiefe, int max, TreeNodeCollection nodes)
		{
			if (nodes != null && tiefe < max)
			{
				foreach (TreeNode node in nodes)
				{
					ErstelleNächsteEbene(1, node);
					ÖffneAlleKnoten(tiefe + 1, max, node.Nodes);
				}
			}
		}

		void FügeObjektHinzu(bool select, Oklabi_NET.Fachobjekt fObj)
		{
			FügeObjektHinzu(select, fObj, false);
		}
		/// <summary>
		/// Adds fObj as a new root unless lookup finds a node for it anywhere in the tree; a null
		/// fObj does nothing. If the last root is a batch placeholder, the new node goes in front
		/// of it and the placeholder is re-pointed at objektListe.
		/// </summary>
		void FügeObjektHinzu(bool select, Oklabi_NET.Fachobjekt fObj, bool lookup)
		{
			if (fObj != null)
			{
				TreeNode node = null;	// vorhandener Knoten, falls vorhanden
				if (lookup)
				{
					foreach (TreeNode helpNode in explorerDialogBaum.Nodes)
					{
						node = SucheKnoten(helpNode, fObj);
						if (node != null)
						{
							break;
						}
					}
				}
				Oklabi_NET.Fachobjekt letztesFachobjekt = null;
				TreeNode lastnode = null;
				if (node == null)
				{
					lastnode = (explorerDialogBaum.Nodes.Count > 0
						? explorerDialogBaum.Nodes[explorerDialogBaum.Nodes.Count - 1]
						: null);

					// das zu letzt dargestellte Fachobjekt sichern
					if (lastnode != null && !NavigatorObjekt.PrüfeTyp(lastnode.Tag, typeof(Oklabi_NET.Fachobjekt)))
					{
						IEnumerator iterator = null;
						try
						{
							TypeFilter myFilter = new TypeFilter(PluginFinder.InterfaceFilter);
							// The tag counts as an enumerator only if FindInterfaces with this
							// filter returns a match for IEnumerator.
							Type[] interfaceName = lastnode.Tag.GetType().FindInterfaces(myFilter, typeof(IEnumerator));
							if (interfaceName != null && interfaceName.Length != 0)
							{
								iterator = (IEnumerator)lastnode.Tag;
								// A placeholder's enumerator stands on the last object of the
								// batch shown, because the batch loop broke right after handling
								// it.
								if (NavigatorObjekt.PrüfeTyp(iterator.Current, typeof(Oklabi_NET.Fachobjekt)))
								{
									letztesFachobjekt = (Oklabi_NET.Fachobjekt)iterator.Current;
								}
							}
						}
						catch (Exception ex)
						{
                            // On failure letztesFachobjekt stays null, and the new node is simply
                            // appended at the end.
                            _ = ex.Message;
						}
					}

					node = ErzeugeBaumKnoten(explorerDialogBaum, fObj, letztesFachobjekt != null);
					ErstelleNächsteEbene(0, node);
				}
				if (select)
				{
					explorerDialogBaum.SelectedNode = node;
					explorerDialogBaum.SelectedNode.Expand();
				}
				node.EnsureVisible();
				// The list gains each object only once by this path; an object already in it
				// leaves the placeholder's enumerator unchanged.
				if (!objektListe.Contains(fObj))
				{
					objektListe.Add(fObj);

					if (letztesFachobjekt != null)
					{
						// The new enumerator is advanced to the saved last object, so resuming
						// from the placeholder continues with objektListe's later entries,
						// including the object just added.
						for (IEnumerator enumerator = objektListe.GetEnumerator(); enumerator.MoveNext();)
						{
							if (Object.Equals(enumerator.Current, letztesFachobjekt))
							{
								lastnode.Tag = enumerator;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Updates only objektListe and not the tree. bReset empties the list and seeds it with
		/// fObj; otherwise fObj is appended, and a duplicate is skipped only when bNurNeu is set.
		/// </summary>
		public void StelleObjektDar(Oklabi_NET.Fachobjekt fObj, bool bNurNeu, bool bReset)
		{
			if (bReset)
			{
				objektListe.Clear();
				if (fObj != null)
				{
					objektListe.Add(fObj);
				}
			}
			else if (fObj != null)
			{
				if (!bNurNeu || !objektListe.Contains(fObj))
				{
					objektListe.Add(fObj);
				}
			}
		}

		/// <summary>
		/// Takes the first of three sources: the edited profile while bLookupProfile is set (false
		/// without a profile), the schema entry above the type's node in oaNodeTable, or the first
		/// root schema node whose list holds the type name. Null or unknown types give false.
		/// </summary>
		bool IstErweiterbar(Oklabi_NET.Objektart oa)
		{
			if (oa != null)
			{
				if (bLookupProfile)
				{
					Oklabi_NET.Profil profil = EditiertesProfil;
					if (profil != null)
					{
						return profil.IstErweiterbar(oa);
					}
					return false;
				}
				string oaName = oa.GibName();
				if (oaNodeTable != null && oaNodeTable.ContainsKey(oaName))
				{
					TreeNode node = oaNodeTable[oaName] as TreeNode;
					// A hit in oaNodeTable counts only if its parent is a schema entry; a parent
					// list without the name falls through to the root scan.
					if (!NavigatorObjekt.PrüfeTyp(node.Parent.Tag, typeof(ProfilEintrag)))
					{
						return false;
					}
					ProfilEintrag pEintrag = node.Parent.Tag as ProfilEintrag;
					if (pEintrag.Typ != EintragArt.Schema)
					{
						return false;
					}
					SortedList sl = pEintrag.Eintrag as SortedList;
					if (sl.ContainsKey(oaName))
					{
						StatusListe osl = sl[oaName] as StatusListe;
						if (osl != null)
						{
							return osl.Erweiterbar;
						}
						return false;
					}
				}

				foreach (TreeNode node2 in explorerDialogBaum.Nodes)
				{
					if (NavigatorObjekt.PrüfeTyp(node2.Tag, typeof(ProfilEintrag)))
					{
						ProfilEintrag pEintrag = node2.Tag as ProfilEintrag;
						if (pEintrag.Typ == EintragArt.Schema)
						{
							SortedList sl = pEintrag.Eintrag as SortedList;
							if (sl.ContainsKey(oaName))
							{
								StatusListe osl = sl[oaName] as StatusListe;
								return (osl != null ? osl.Erweiterbar : false);
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Only the first root schema that lists the type name is changed. Returns the value held
		/// before, and false with no change for a null or unlisted type.
		/// </summary>
		bool SetzeErweiterbar(Oklabi_NET.Objektart oa, bool bFlag)
		{
			if (oa != null)
			{
				string oaName = oa.GibName();
				foreach (TreeNode node2 in explorerDialogBaum.Nodes)
				{
					if (NavigatorObjekt.PrüfeTyp(node2.Tag, typeof(ProfilEintrag)))
					{
						ProfilEintrag pEintrag = node2.Tag as ProfilEintrag;
						if (pEintrag.Typ == EintragArt.Schema)
						{
							SortedList sl = pEintrag.Eintrag as SortedList;
							if (sl.ContainsKey(oaName))
							{
								StatusListe osl = sl[oaName] as StatusListe;
								if (osl != null)
								{
									// immer auf true setzen
									bool bCurrent = osl.Erweiterbar;
									osl.Erweiterbar = true;
									return bCurrent;
								}
							}
						}
					}
				}
			}
			return false;
		}

		bool IstZugelassen(Oklabi_NET.Objektart oa)
		{
			return IstZugelassen(oa, false, false);
		}

		/// <summary>
		/// With bSet the allowed flag is written and the previous value returned; the profile path
		/// ignores bSet. Without a profile, the profile path reports true, unlike IstErweiterbar.
		/// </summary>
		bool IstZugelassen(Oklabi_NET.Objektart oa, bool bSet, bool bFlag)
		{
			if (oa != null)
			{
				if (bLookupProfile)
				{
					Oklabi_NET.Profil profil = EditiertesProfil;
					if (profil != null)
					{
						return profil.IstZugelassen<Oklabi_NET.Objektart>(oa);
					}
					return true;
				}
				string oaName = oa.GibName();
				if (oaNodeTable != null && oaNodeTable.ContainsKey(oaName))
				{
					TreeNode node = oaNodeTable[oaName] as TreeNode;
					if (NavigatorObjekt.PrüfeTyp(node.Tag, typeof(ProfilEintrag)))
					{
						ProfilEintrag pEintrag = node.Tag as ProfilEintrag;
						// Object.Equals is true only when Wert holds a boxed int 1, the form the
						// schema nodes store.
						bool bCurrent = Object.Equals(pEintrag.Wert, 1);
						if (bSet)
						{
							pEintrag.Wert = (bFlag ? 1 : 0);
						}
						return bCurrent;
					}
				}
				// Fallback: the first root schema whose list holds the name supplies and receives
				// the StatusListe flag.
				foreach (TreeNode node2 in explorerDialogBaum.Nodes)
				{
					if (NavigatorObjekt.PrüfeTyp(node2.Tag, typeof(ProfilEintrag)))
					{
						ProfilEintrag pEintrag = node2.Tag as ProfilEintrag;
						if (pEintrag.Typ == EintragArt.Schema)
						{
							SortedList sl = pEintrag.Eintrag as SortedList;
							if (sl.ContainsKey(oaName))
							{
								StatusListe osl = sl[oaName] as StatusListe;
								bool bCurrent = osl.Flagge;
								if (bSet)
								{
									osl.Flagge = bFlag;
								}
								return bCurrent;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Adds the origin type's name as a "Herkunft:Name" prefix to property nodes, or removes
		/// it, depending on bShow. Every node is expected to carry a ProfilEintrag tag, and the
		/// walk does not go below property nodes.
		/// </summary>
		void toggleHerkunft(TreeNodeCollection startNodes, bool bShow)
		{
			foreach (TreeNode node in startNodes)
			{
				bool bFlag = true;
				ProfilEintrag eintrag = node.Tag as ProfilEintrag;
				if (eintrag.Typ == EintragArt.Objektart)
				{
					TreeNode helpNode = node.Parent;
					if (helpNode != null && (helpNode.Tag as ProfilEintrag).Typ == EintragArt.Schema)
					{
						Oklabi_NET.Objektart oa = eintrag.Eintrag as Oklabi_NET.Objektart;
						ZeigeStatustext2(oa.GibSchemaname() + " : " + oa.GibName());
					}
				}
				else if (eintrag.Typ == EintragArt.Eigenschaft)
				{
					bFlag = false;
					Oklabi_NET.Eigenschaft eigenschaft = eintrag.Eintrag as Oklabi_NET.Eigenschaft;

					// solange, falls sich die Knotenarten kombinieren
					// lassen
					if (node.Text.Contains(":"))
					{
						if (!bShow)
						{
							node.Text = eigenschaft.GibName();
						}
					}
					else
					{
						if (bShow)
						{
							node.Text = eigenschaft.GibHerkunft().GibName() + ":" + eigenschaft.GibName();
						}
					}
				}
				if (bFlag)
				{
					toggleHerkunft(node.Nodes, bShow);
				}
			}
		}
		/// <summary>
		/// true maps to ObjektartBezug.Verweis and false to ObjektartBezug.Keiner.
		/// </summary>
		ArrayList GibObjektartKnoten(Oklabi_NET.Objektart oa, bool bOa, bool bKeys,
			string name, bool bRefs)
		{
			return GibObjektartKnoten(oa, bOa, bKeys, name,
				bRefs ? ObjektartBezug.Verweis : ObjektartBezug.Keiner);
		}

		/// <summary>
		/// Collects matching nodes from all roots; a null type yields an empty list.
		/// </summary>
		ArrayList GibObjektartKnoten(Oklabi_NET.Objektart oa, bool bOa, bool bKeys,
			string name, ObjektartBezug bezug)
		{
			ArrayList liste = new ArrayList();
			if (oa != null)
			{
				string oaName = oa.GibName();
				foreach (TreeNode node in explorerDialogBaum.Nodes)
				{
					GibObjektartKnoten(node, oaName, bOa, bKeys, name, bezug, ref liste);
				}
			}
			return liste;
		}
		/// <summary>
		/// Depth-first walk that descends only through ProfilEintrag nodes. bOa matches type nodes
		/// by name, bKeys matches object nodes by type name and, unless nodeName is null, by node
		/// text, and bezug matches property nodes.
		/// </summary>
		void GibObjektartKnoten(TreeNode node, string name, bool bOa, bool bKeys,
			string nodeName, ObjektartBezug bezug, ref ArrayList liste)
		{
			if (NavigatorObjekt.PrüfeTyp(node.Tag, typeof(ProfilEintrag)))
			{
				bool bFlag = bOa || bKeys || bezug != ObjektartBezug.Keiner;
				ProfilEintrag eintrag = node.Tag as ProfilEintrag;
				if (bOa && eintrag.Typ == EintragArt.Objektart)
				{
					if ((eintrag.Eintrag as Oklabi_NET.Objektart).GibName() == name)
					{
						liste.Add(node);
					}
				}
				else if (bKeys && eintrag.Typ == EintragArt.Fachobjekt)
				{
					if ((eintrag.Eintrag as Oklabi_NET.Fachobjekt).GibObjektartname() == name
						&& (nodeName == null || Object.Equals(nodeName, node.Text)))
					{
						liste.Add(node);
					}
				}
				else if (bezug != ObjektartBezug.Keiner && eintrag.Typ == EintragArt.Eigenschaft)
				{
					Oklabi_NET.Eigenschaft e = eintrag.Eintrag as Oklabi_NET.Eigenschaft;
                    // Definition compares the property's own type, Herkunft its origin, and any
                    // other value, such as Verweis, its association target.
                    Oklabi_NET.Objektart o = (bezug == ObjektartBezug.Definition
						? e.GibObjektart()
						: (bezug == ObjektartBezug.Herkunft
							? e.GibHerkunft()
							: e.GibAssoziation()));
					if (o != null && o.GibName() == name)
					{
						liste.Add(node);
					}
					// A search only by Definition or Herkunft does not look below property nodes;
					// Verweis searches continue into them.
					if (!bOa && !bKeys && bezug != ObjektartBezug.Verweis)
					{
						bFlag = false;
					}
				}
				if (bFlag)
				{
					foreach (TreeNode node2 in node.Nodes)
					{
						GibObjektartKnoten(node2, name, bOa, bKeys, nodeName, bezug, ref liste);
					}
				}
			}
		}
		/// <summary>
		/// Ermittlung des Bezeichners für das Fachobjekt (der für Verweise benutzt wird)
		/// </summary>
		/// <param name="fo"></param>
		/// <returns></returns>
		public static string GibKnotenId(Oklabi_NET.Fachobjekt fo)
		{
			// Objects of key tables are named by type and Fachkennung: type "A" with Fachkennung
			// "7" gives "A.7". All others use their InternId.
			if (fo.GibObjektart().IstSchluesseltabelle())
			{
				return fo.GibObjektartname() + "." + fo.Gib("Fachkennung").Gib<String>();
			}
			return fo.Gib("InternId").Gib<String>();
		}
		/// <summary>
		/// Pre-order search that compares ids rather than references, so another instance with the
		/// same id matches; tags wrapped in ProfilEintrag are unwrapped first.
		/// </summary>
		private TreeNode SucheKnoten(TreeNode knoten, Oklabi_NET.Fachobjekt fObj)
		{
			object obj = knoten.Tag;
			if (NavigatorObjekt.PrüfeTyp(obj, typeof(ProfilEintrag)))
			{
				obj = (obj as ProfilEintrag).Eintrag;
			}
			if (NavigatorObjekt.PrüfeTyp(obj, typeof(Oklabi_NET.Fachobjekt))
				&& GibKnotenId(obj as Oklabi_NET.Fachobjekt).Equals(GibKnotenId(fObj)))
			{
				return knoten;
			}

			foreach (TreeNode kind in knoten.Nodes)
			{
				TreeNode matching = SucheKnoten(kind, fObj);
				if (matching != null)
				{
					return matching;
				}
			}
			return null;
		}
		/// <summary>
		/// Same search as SucheKnoten, but against a precomputed id string.
		/// </summary>
		private TreeNode SucheKnotenPerID(TreeNode knoten, string key)
		{
			object obj = knoten.Tag;
			if (NavigatorObjekt.PrüfeTyp(obj, typeof(ProfilEintrag)))
			{
				obj = (obj as ProfilEintrag).Eintrag;
			}
			if (NavigatorObjekt.PrüfeTyp(obj, typeof(Oklabi_NET.Fachobjekt))
				&& GibKnotenId(obj as Oklabi_NET.Fachobjekt).Equals(key))
			{
				return knoten;
			}

			foreach (TreeNode kind in knoten.Nodes)
			{
				TreeNode matching = SucheKnotenPerID(kind, key);
				if (matching != null)
				{
					return matching;
				}
			}
			return null;
		}
		/// <summary>
		/// vorletztesObjekt inserts the node in front of the last root, the batch placeholder, but
		/// only when at least two roots exist; otherwise it is appended. With a null view the node
		/// stays unattached.
		/// </summary>
		private TreeNode ErzeugeBaumKnoten(TreeView view, Oklabi_NET.Fachobjekt fObj, bool vorletztesObjekt)
		{
			TreeNode newNode = new TreeNode(GibKnotenName(fObj));
			newNode.Tag = fObj;
			if (view != null)
			{
				if (vorletztesObjekt && view.Nodes.Count > 1)
				{
					view.Nodes.Insert(view.Nodes.Count - 1, newNode);
				}
				else
				{
					view.Nodes.Add(newNode);
				}
			}
			// Objects for which PrüfeObjekt returns a non-empty result get a red background,
			// outside schema mode and only when the tool enables ZeigeFehler.
			if (!schemaMode && tool != null && tool.ZeigeFehler
				&& PrüfeObjekt(fObj).Length > 0)
			{
				newNode.BackColor = Color.Red;
			}
			return newNode;
		}
		/// <summary>
		/// An empty id falls back to the type name. Non-symbol types get a "Type:" prefix unless
		/// the id already starts with the type name, as key-table ids do: type "A" with InternId
		/// "12" gives "A:12", while "A.7" stays unchanged.
		/// </summary>
		private string GibKnotenName(Oklabi_NET.Fachobjekt fObj)
		{
			if (fObj != null)
			{
				string id = GibKnotenId(fObj);
				string oaName = fObj.GibObjektartname();
				if (id.Length < 1)
				{
					id = oaName;
				}
				else if (!fObj.GibObjektart().IstSymbol() && !id.StartsWith(oaName))
				{
					id = oaName + ":" + id;
				}
				return id;
			}
			return "???";
		}

		private TreeNode ErzeugeUnterKnoten(TreeNode knoten,
			object tag, string name, bool bFlag, bool bLast, bool bProfile)
		{
			return ErzeugeUnterKnoten(knoten, tag, name, bFlag, bLast, bProfile, false);
		}

		/// <summary>
		/// bFlag colors the node inactive in profile mode and red otherwise; bAdded applies only
		/// without bFlag. Precondition: with bLast false the parent must already have a child,
		/// since the node goes in front of the last one.
		/// </summary>
		private TreeNode ErzeugeUnterKnoten(TreeNode knoten,
			object tag, string name, bool bFlag, bool bLast, bool bProfile, bool bAdded)
		{
			TreeNode nodeEintrag = new TreeNode(name);
			nodeEintrag.Tag = tag;
			if (bFlag)
			{
				nodeEintrag.ForeColor = bProfile ? inactiveColor : Color.Red;
			}
			else if (bAdded)
			{
				nodeEintrag.ForeColor = addedColor;
			}
			if (bLast)
			{
				knoten.Nodes.Add(nodeEintrag);
			}
			else
			{
				knoten.Nodes.Insert(knoten.Nodes.Count - 1, nodeEintrag);
			}
			return nodeEintrag;
		}
		private ListViewItem ErzeugeItem(Color foreColor, ListView.ListViewItemCollection items, object tag,
			string name, string wert, bool bRelation, bool bReadOnly, bool bFlag, bool bShowProfile)
		{
			return ErzeugeItem(foreColor, items, tag, name, wert, bRelation, bReadOnly, bFlag, bShowProfile, false);
		}
		private ListViewItem ErzeugeItem(Color foreColor, ListView.ListViewItemCollection items, object tag,
			string name, string wert, bool bRelation, bool bReadOnly, bool bFlag, bool bShowProfile, bool bForbidden)
		{
            return ErzeugeItem(foreColor, items, tag, name, wert, bRelation, bReadOnly, bFlag, bShowProfile, bForbidden, false);
		}
		private ListViewItem ErzeugeItem(Color foreColor, ListView.ListViewItemCollection items, object tag,
			string name, string wert, bool bRelation, bool bReadOnly, bool bFlag, bool bShowProfile, bool bForbidden, bool bArtificial)
		{
			// Two columns, name and value; UseItemStyleForSubItems is turned off so each column
			// can carry its own font and colors.
			ListViewItem item = new ListViewItem(new string[] { name, wert });
			item.SubItems[0].Font = new Font(explorerDialogRegister.Font,
				bArtificial ? FontStyle.Italic : FontStyle.Regular);
			item.UseItemStyleForSubItems = false;
			item.Tag = tag;
			if (bShowProfile)
			{
				item.ToolTipText = "";
				if (item.SubItems.Count > 0)
				{
					item.SubItems[0].ForeColor = foreColor;
				}
			}
			else if (bRelation)
			{
				// "nicht" is inserted for read-only entries.
				item.ToolTipText = "Relation (" + (bReadOnly ? "nicht" : "") + " änderbar)";
				item.SubItems[0].Font = new Font(item.Font, FontStyle.Italic);
			}
			else
			{
				item.ToolTipText = "Attribut (" + (bReadOnly ? "nicht" : "") + " änderbar)";
			}
			if (bReadOnly && !bShowProfile)
			{
				item.SubItems[1].ForeColor = Color.Gray;
			}
			if (bFlag)
			{
				// Flagged profile entries are colored added or, if forbidden, inactive; outside
				// the profile view they get a red background.
				if (bShowProfile)
				{
					item.SubItems[0].ForeColor = !bForbidden ? addedColor : inactiveColor;
				}
				else
				{
					item.SubItems[0].BackColor = Color.Red;
				}
			}
			// Copies the name column's font and colors to the other columns, so the last styling
			// of column 0 decides the whole row.
			for (int i = 1; i < item.SubItems.Count; i++)
			{
				item.SubItems[i].Font = item.SubItems[0].Font;
				item.SubItems[i].ForeColor = item.SubItems[0].ForeColor;
				item.SubItems[i].BackColor = item.SubItems[0].BackColor;
			}
			items.Add(item);
			return item;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
