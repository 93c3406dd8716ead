/*
 * Checks a profile tree for contradictions and completes missing key tables and data types from
 * what the check finds. Prüfung walks the tree depth-first, parent before children. It marks and
 * reports suspicious nodes, and it collects the schema-level key table and data type nodes plus
 * the names of required partner types. The two completion handlers first rerun the check handler.
 * They then walk schlüsselKnoten or datentypKnoten, activate the nodes whose text appears in
 * pflichtDatentyp, and use toggleOa_Click to do so. The remaining handlers open a profile file,
 * start the companion executable and trim the edit menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Oklabi_NET;
using SHDocVw;

namespace OKSTRAWerkzeug
{
	/// <summary>
	/// Das Oklabi.NET Profilnavigationswerkzeug
	/// </summary>
	public partial class Navigator : ExplorerDialog
	{
		private enum ObjektartBezug
		{
			Ohne,
			Keiner = Ohne,
			Herkunft,
			Verweis,
			Definition
		}
		//==================================================================
		public delegate void AttributGeändert(object sender, AttributGeändertEventArgs e);

		/// <summary>
		/// Passes a changed property and its new value to AttributGeändert handlers; both are
		/// read-only once constructed.
		/// </summary>
		public class AttributGeändertEventArgs : System.EventArgs
		{
			private Oklabi_NET.Eigenschaft geändertesAttribut = null;
			private Oklabi_NET.AnyType neuerWert = null;

			public AttributGeändertEventArgs(Oklabi_NET.Eigenschaft att, Oklabi_NET.AnyType wert)
			{
				this.geändertesAttribut = att;
				this.neuerWert = wert;
			}

			public Oklabi_NET.Eigenschaft Attribut { get { return this.geändertesAttribut; }}
			public Oklabi_NET.AnyType Wert { get { return this.neuerWert; }}
		}
		//==================================================================
		public delegate void WertGeändert(object sender, WertGeändertEventArgs e);

		/// <summary>
		/// Each constructor fills a different subset of the fields and leaves the others at their
		/// defaults. For example, new WertGeändertEventArgs(x) gives AlterWert null and Typ
		/// default(EintragArt).
		/// </summary>
		public class WertGeändertEventArgs : System.EventArgs
		{
			private object alterWert = null;
			private object neuerWert = null;
			private EintragArt neuerTyp;

			public WertGeändertEventArgs(object wert)
			{
				this.neuerWert = wert;
			}
			/// <summary>
			/// A call whose first argument is an EintragArt binds to this overload rather than to
			/// (object, object), so AlterWert stays null.
			/// </summary>
			public WertGeändertEventArgs(EintragArt typ, object wert)
			{
				this.neuerWert = wert;
				this.neuerTyp  = typ;;
			}
			public WertGeändertEventArgs(object alt, object wert)
			{
				this.alterWert = alt;
				this.neuerWert = wert;
			}

			public EintragArt Typ { get { return this.neuerTyp; }}
			public object AlterWert { get { return this.alterWert; }}
			public object Wert { get { return this.neuerWert; }}
		}
		//==================================================================

		/// <summary>
		/// Gehe forlaufend den Suchbaum durch und prüfe auf offensichtliche Unstimmigkeiten.
		/// Sammle alle Knoten, die zu prüfen sind in einer Liste. Das umfasst
		/// a) alle Elemente des Datenmodellschemas (Objektarten und Eigenschaften),
		/// b) alle Elemente, die im Schema als Partnerobjektart einer Mindestrelation auftauchen.
		/// c) alle Schlüsseltabellen
		/// </summary>
		/// <param name="node">Der zu prüfende Knoten, es wird rekursiv der vollständige Baum durchgegangen</param>
		/// <param name="liste">Liste der prüfbedürftigen Knoten (rekursiver Rückgabeparameter)</param>
		/// <param name="datatypes">Liste der Baumknoten für Datentypen</param>
		/// <param name="keytables">Liste der Baumknoten für Schlüsseltabellen</param>
		/// <param name="mandatoryTypes">Liste der Partnerobjektarten für Mindestrelationen und -eigenschaften</param>
		void Prüfung(TreeNode node, ref List<TreeNode> liste, ref List<TreeNode> datatypes, ref List<TreeNode> keytables, ref List<string> mandatoryTypes)
		{
			// Runs at every recursion step before anything below reads node.Nodes.
			ErstelleNächsteEbene(1, node);
			// Only ProfilEintrag nodes are checked. The recursion into children also lives inside
			// this branch, so subtrees under other nodes are never visited.
			if(NavigatorObjekt.PrüfeTyp(node.Tag, typeof(ProfilEintrag)))
			{
				ProfilEintrag entry = node.Tag as ProfilEintrag;
				// Only Diagnose is cleared on each visit. ZuPrüfen keeps any earlier true value,
				// which makes the condition below skip entries already marked.
				string diag = "";
				entry.Diagnose = diag;
				if(entry.Typ == EintragArt.Objektart)
				{
					Objektart oa = entry.Eintrag as Objektart;
					// Untersuche Pflichteigenschaften, die in diesem Objektart benutzt werden:
					if(NavigatorObjekt.PrüfeTyp(node.Parent.Tag, typeof(ProfilEintrag)) && (node.Parent.Tag as ProfilEintrag).Typ == EintragArt.Eigenschaft)
					{
						ProfilEintrag ent = node.Parent.Tag as ProfilEintrag;
						if(ent.KardMin > 0 && !entry.ZuPrüfen && entry.Diagnose.Length == 0 && IstZugelassen(oa))
						{
							ArrayList liste2 = GibObjektartKnoten(oa, true, false, null, false);
							if(liste2 != null && liste2.Count > 0)
							{
								foreach(TreeNode nd2 in liste2)
								{
									// Only occurrences whose parent is not a property and whose
									// own KardMax is 0 count. With more than one match, the node
									// is added to liste and reported once per match.
									if(NavigatorObjekt.PrüfeTyp(nd2.Parent.Tag, typeof(ProfilEintrag)) && (nd2.Parent.Tag as ProfilEintrag).Typ != EintragArt.Eigenschaft && NavigatorObjekt.PrüfeTyp(nd2.Tag, typeof(ProfilEintrag)) && (nd2.Tag as ProfilEintrag).KardMax == 0)
									{
										// The wording depends on the kind: a conceptual type gives
										// "Pflichteigenschaft, Datentyp …", a key table gives
										// "Pflicht-Schlüsseltabelle …", and anything else gives
										// "Pflichtrelation, Partner-Objektart …".
										diag = "Pflicht" + (oa.IstKonzeptionell() ? "eigenschaft, Datentyp" : (oa.IstSchluesseltabelle() ? "-Schlüsseltabelle" : "relation, Partner-Objektart"))
											+ " hat maximale Kardinalität 0";
										entry.ZuPrüfen = true;
										entry.Diagnose = diag;
										// Marking pattern used throughout: italic font built from
										// the node's own font or, failing that, the tree font,
										// plus image index 1 for both states.
										Font fnt2 = node.NodeFont != null ? node.NodeFont : explorerDialogBaum.Font;
										node.NodeFont = new System.Drawing.Font(fnt2, FontStyle.Italic);
										node.ImageIndex       = 1;
										node.SelectedImageIndex = 1;
										liste.Add(node);
										string meld = "  Eigenschaft " + node.Parent.Text + " " + diag;
										Umgebung.Melde(-1, meld, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
									}
								}
							}
						}
					}
					else
					{
						// The object type is listed directly, not under a property. The status
						// line shows "Parent : Node".
						string meldT = node.Parent.Text + " : " + node.Text;
						ZeigeStatustext2(meldT);
						bool bKey  = oa.IstSchluesseltabelle();
						bool bTyp  = oa.IstKonzeptionell();
						// Only key tables directly under a schema node go into keytables, so a
						// table met again deeper in the tree is not collected twice.
						if(bKey && (node.Parent.Tag as ProfilEintrag).Typ == EintragArt.Schema)
							keytables.Add(node);
						if(IstZugelassen(oa))
						{
							if(bKey)
							{
								// prüfe, ob mindestens ein Schlüsselwert zugelassen ist ...
								int anz = 0;
								foreach(TreeNode k in node.Nodes)
								{
									if(NavigatorObjekt.PrüfeTyp(k.Tag, typeof(ProfilEintrag)))
									{
										ProfilEintrag ke = k.Tag as ProfilEintrag;
										// Equals(object, object) compares the boxed values, so
										// only a Wert of int 1 counts as selected. A long 1 or a
										// bool true would not.
										if(ke.Typ == EintragArt.Fachobjekt && Equals(ke.Wert, 1))
										{
											anz++;
										}
									}
								}
								if(entry.KardMax == 0)
								{
									diag = "Schlüsseltabelle, maximale Kardinalität ist 0";
									entry.ZuPrüfen = true;
									entry.Diagnose = diag;
									Font fnt2 = node.NodeFont != null ? node.NodeFont : explorerDialogBaum.Font;
									node.NodeFont = new System.Drawing.Font(fnt2, FontStyle.Italic);
									node.ImageIndex       = 1;
									node.SelectedImageIndex = 1;
									liste.Add(node);
								}
								// Extensible key tables are exempt. The text is appended to diag,
								// so both findings combine. With KardMax 0 and no values, the
								// result is "Schlüsseltabelle, maximale Kardinalität ist 0, alle
								// Werte sind abgewählt".
								if(anz == 0 && !oa.IstErweiterbar())
								{
									if(diag.Length == 0)
										diag += "Schlüsseltabelle";
									diag += ", alle Werte sind abgewählt";
									entry.Diagnose = diag;
									// This guard keeps the node from entering liste twice when
									// both key-table findings apply.
									if(!entry.ZuPrüfen)
									{
										entry.ZuPrüfen = true;
										Font fnt2 = node.NodeFont != null ? node.NodeFont : explorerDialogBaum.Font;
										node.NodeFont = new System.Drawing.Font(fnt2, FontStyle.Italic);
										node.ImageIndex       = 1;
										node.SelectedImageIndex = 1;
										liste.Add(node);
									}
								}
								if(diag.Length > 0)
									Umgebung.Melde(-1, "  Objektart " + node.Text + " " + diag, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
							}
							else if(entry.KardMax == 0)
							{
								diag = "Erlaubte Objektart, maximale Kardinalität ist 0";
								entry.ZuPrüfen = true;
								entry.Diagnose = diag;
								Font fnt2 = node.NodeFont != null ? node.NodeFont : explorerDialogBaum.Font;
								node.NodeFont = new System.Drawing.Font(fnt2, FontStyle.Italic);
								node.ImageIndex       = 1;
								node.SelectedImageIndex = 1;
								liste.Add(node);
								Umgebung.Melde(-1, "  Objektart " + node.Text + " " + diag, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
							}
						}
						else if(entry.KardMin > 0)
						{
							// The data type wording wins over the key table wording. Example: a
							// not-allowed data type with KardMin 2 gives "Nicht erlaubter
							// Datentyp, minimale Kardinalität ist 2".
							diag = "Nicht " + (bTyp ? "erlaubter Datentyp" : (bKey ? "erlaubte Schlüsseltabelle" : "erlaubte Objektart")) + ", minimale Kardinalität ist " + entry.KardMin.ToString();
							entry.ZuPrüfen = true;
							entry.Diagnose = diag;
							Font fnt2 = node.NodeFont != null ? node.NodeFont : explorerDialogBaum.Font;
							node.NodeFont = new System.Drawing.Font(fnt2, FontStyle.Italic);
							node.ImageIndex       = 1;
							node.SelectedImageIndex = 1;
							liste.Add(node);
							Umgebung.Melde(-1, "  Objektart " + node.Text + " " + diag, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
						}
						// prüfe, ob Datentyp benutzt wird
						if(bTyp)
						{
							if((node.Parent.Tag as ProfilEintrag).Typ == EintragArt.Schema)
								datatypes.Add(node);
							// The result is treated as a list of TreeNode, and only property
							// entries in it are evaluated.
							ArrayList liste2 = GibObjektartKnoten(oa, false, false, null, true);
							bool benutzt = false;
							string nichtAlsAttribut = "";
							// A name is appended while the string is still shorter than 100
							// characters. At length 98, one more name is still added; after that,
							// " ..." is appended once and nothing more.
							int maxListe = 100;
							foreach(TreeNode nd2 in liste2)
							{
								if(NavigatorObjekt.PrüfeTyp(nd2.Tag, typeof(ProfilEintrag)))
								{
									ProfilEintrag ent2 = nd2.Tag as ProfilEintrag;
									if(ent2.Typ == EintragArt.Eigenschaft)
									{
										Oklabi_NET.Objektart oa2 = (ent2.Eintrag as Oklabi_NET.Eigenschaft).GibObjektart();
										string nodeName2 = " " + oa2.GibName();
										// Only an allowed, non-conceptual owner with KardMax > 0
										// counts as real use. Owners that are themselves data
										// types are only gathered in nichtAlsAttribut.
										if(!oa2.IstKonzeptionell())
										{
											if(ent2.KardMax > 0 && IstZugelassen(oa2))
											{
												benutzt = true;
												if(diag.Length < maxListe)
												{
													if(!diag.Contains(nodeName2))
														diag += nodeName2;
												}
												else if(!diag.EndsWith(" ..."))
													diag += " ...";
											}
										}
										else
										{	// Typ kommt in Definitionen anderer Datentypen vor?
											if(nichtAlsAttribut.Length < maxListe)
											{
												if(!nichtAlsAttribut.Contains(nodeName2))
													nichtAlsAttribut += nodeName2;
											}
											else if(!nichtAlsAttribut.EndsWith(" ..."))
												nichtAlsAttribut += " ...";
										}
									}
								}
							}
							// An unused type gets Benutzt false and an italic font, but it is not
							// set ZuPrüfen and not added to liste. Example: a type used only in
							// data type X reads "Datentyp, ausschließlich benutzt in Datentyp X".
							if(!benutzt)
							{
								if(nichtAlsAttribut.Length > 0)
									diag = "Datentyp, ausschließlich benutzt in Datentyp" + nichtAlsAttribut;
								else diag = "Datentyp, nicht in Benutzung";
								entry.Benutzt = false;
								entry.Diagnose = diag;
								Font fnt2 = node.NodeFont != null ? node.NodeFont : explorerDialogBaum.Font;
								node.NodeFont = new System.Drawing.Font(fnt2, FontStyle.Italic);
							}
							else
							{
								diag = "Datentyp, benutzt in " + diag;
								entry.Benutzt = true;
								entry.Diagnose = diag;
							}
						}
					}
				}
				else if(entry.Typ == EintragArt.Eigenschaft)
				{
					Oklabi_NET.Eigenschaft en = entry.Eintrag as Oklabi_NET.Eigenschaft;
					// Only relation properties are examined in the property branch.
					if(en.GibTyp() == eTyp.Assoziation)
					{
						// Untersuche Relationen (Mindestkardinalität 1, Partnerobjektart nicht erlaubt)
						Oklabi_NET.Objektart oa = en.GibObjektart();
						bool bOk = true;
						if(IstZugelassen(oa))
						{
							// When the owner is a conceptual type shown as the parent node, its
							// Benutzt flag gates the check. The flag is already set because the
							// parent is visited before its children.
							if(oa.IstKonzeptionell() && NavigatorObjekt.PrüfeTyp(node.Parent.Tag, typeof(ProfilEintrag)) && (node.Parent.Tag as ProfilEintrag).Typ == EintragArt.Objektart)
								bOk = (node.Parent.Tag as ProfilEintrag).Benutzt;
							ArrayList kard = en.GibKardinalitaet();
							// GibKardinalitaet yields the minimum at index 0 and the maximum at
							// index 1, both unboxed as int.
							int kMin = (int)kard[0];
							int kMax = (int)kard[1];
							Oklabi_NET.Objektart oa2 = en.GibAssoziation();
							bool bErlaubt  = IstZugelassen(oa2);
							bool bKonzept  = oa2.IstKonzeptionell();
							if(bOk && kMin > 0)
							{
								bool kenn = false;
								// The partner is abstract and not allowed. Fachid NurKennungen or
								// beides means identifiers are permitted, and that is recorded in
								// kenn.
								if(!bErlaubt && !oa2.IstInstanzierbar())
								{
									diag = "Pflichtrelation, abstrakte Partner-Objektart ohne erlaubte Unter-Objektart";
									if(NavigatorObjekt.PrüfeTyp(node.Tag, typeof(ProfilEintrag)) && (node.Tag as ProfilEintrag).Typ == EintragArt.Eigenschaft)
									{
										Verweistyp fid = (node.Tag as ProfilEintrag).Fachid;
										if(fid == Verweistyp.NurKennungen)
										{
											diag += ", Kennungen erlaubt";
											kenn = true;
										}
										else if(fid == Verweistyp.beides)
										{
											diag += ", Kennungen erlaubt, Objektverweise verboten";
											kenn = true;
										}
									}
									// Noch nachschauen, ob vielleicht unter den Subtypen welche erlaubt sind?
									foreach(TreeNode k in node.Nodes)
									{
										if(NavigatorObjekt.PrüfeTyp(k.Tag, typeof(ProfilEintrag)))
										{ 
											ProfilEintrag ke = k.Tag as ProfilEintrag;
											if(ke.Typ == EintragArt.Objektart)
											{
												if(IstZugelassen(ke.Eintrag as Oklabi_NET.Objektart) | kenn)
												{
													bErlaubt = true;
													break;
												}
											}
										}
									}
								}
								if(!bErlaubt)
								{
									string name = oa2.GibName();
									// Only conceptual or key-table partners are recorded, each
									// name once. Ordinary object types are flagged but not
									// recorded.
									if(bKonzept && !mandatoryTypes.Contains(name))
										mandatoryTypes.Add(name);
									if(oa2.IstSchluesseltabelle() && !mandatoryTypes.Contains(name))
										mandatoryTypes.Add(name);
									// The abstract-partner text is kept if it was set above;
									// otherwise the generic wording is used.
									if(diag.Length == 0)
										diag = "Pflicht" + (bKonzept ? "eigenschaft, Datentyp" : "relation, Partner-Objektart") + " ist nicht erlaubt";
									entry.ZuPrüfen = true;
									entry.Diagnose = diag;
									Font fnt2 = node.NodeFont != null ? node.NodeFont : explorerDialogBaum.Font;
									node.NodeFont = new System.Drawing.Font(fnt2, FontStyle.Italic);
									node.ImageIndex       = 1;
									node.SelectedImageIndex = 1;
									liste.Add(node);
									string meld = "  Eigenschaft " + node.Text + " " + diag;
									Umgebung.Melde(-1, meld, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
								}
								else if(kenn && diag.Length > 0)
								{
									// With identifiers permitted, the text is stored for
									// information only, and the node is not marked.
									entry.Diagnose = diag;
								}
							}
						}
					}
				}
				// Pre-order recursion: the Diagnose and Benutzt of a node are set before its
				// children are checked, which the Benutzt gate for relations relies on.
				foreach(TreeNode k in node.Nodes)
					Prüfung(k, ref liste, ref datatypes, ref keytables, ref mandatoryTypes);
			}
		}
		//===========================================================================================
		private void schlüsseltabellenErgänzenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Rerunning the check first makes schlüsselKnoten and pflichtDatentyp reflect the
			// current state of the tree.
			prüfeToolStripMenuItem_Click(sender, e);
			if(schlüsselKnoten != null)
			{
				explorerDialogBaum.Focus();
				int anz = 0;
				try
				{
					NavigatorForm.ZeigeWarteCursor(this, true);
					ZeigeStatustext2("");
					Profil prf = EditiertesProfil;
					ZeigeStatustext("Bearbeite Schlüsseltabellen...");
					Umgebung.Melde(-1, "Beginne Ergänzung fehlender Schlüsseltabellen... " + identifiziereProfil(), eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
					// The progress maximum equals the node count, with one tick per node.
					Fortschrittmaximum = schlüsselKnoten.Count;
					FortschrittReset(true);
					foreach(TreeNode node in schlüsselKnoten)
					{
						Fortschritt(1);
						if(NavigatorObjekt.PrüfeTyp(node.Tag, typeof(ProfilEintrag)))
						{
							ProfilEintrag entry = node.Tag as ProfilEintrag;
							// A key table is activated only if it is not yet selected (Wert is not
							// 1) and its node text is among the required names. Selection moves to
							// each node before toggling.
							if(!Equals(entry.Wert, 1) && entry.Typ == EintragArt.Objektart && pflichtDatentyp.Contains(node.Text))
							{
								anz++;
								string meld = "Aktiviere Schlüsseltabelle " + node.Text;
								Umgebung.Melde(-1, "  " + meld, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
								ZeigeStatustext2(meld);
								explorerDialogBaum.SelectedNode = node;
								toggleOa_Click(node, new System.EventArgs());
							}
						}
					}
				}
				finally
				{
					// Runs even if a toggle throws. It reports the count with plural: 1 gives "1
					// Schlüsseltabelle ergänzt", 3 gives "3 Schlüsseltabellen ergänzt".
					Umgebung.Melde(-1, anz.ToString() + " Schlüsseltabelle" + (anz == 1 ? "" : "n") + " ergänzt", eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
					NavigatorForm.ZeigeWarteCursor(this, false);
					ZeigeStatustext("");
					ZeigeStatustext2("");
					FortschrittReset(true);
				}
			}
		}
		//===========================================================================================
		private void datentypenErgänzenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			prüfeToolStripMenuItem_Click(sender, e);
			if(datentypKnoten != null)
			{
				explorerDialogBaum.Focus();
				int anz = 0;
				try
				{
					NavigatorForm.ZeigeWarteCursor(this, true);
					ZeigeStatustext2("");
					ZeigeStatustext("Bearbeite Datentypen...");
					Profil prf = EditiertesProfil;
					Umgebung.Melde(-1, "Beginne Ergänzung fehlender Datentypen... " + identifiziereProfil(), eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
					Fortschrittmaximum = datentypKnoten.Count;
					FortschrittReset(true);
					foreach(TreeNode node in datentypKnoten)
					{
						Fortschritt(1);
						if(NavigatorObjekt.PrüfeTyp(node.Tag, typeof(ProfilEintrag)))
						{
							ProfilEintrag entry = node.Tag as ProfilEintrag;
							// Benutzt must also be true, so data types that Prüfung found unused
							// are never activated. Each activated type then pulls in the data
							// types its relations refer to.
							if(!Equals(entry.Wert, 1) && entry.Typ == EintragArt.Objektart && entry.Benutzt && pflichtDatentyp.Contains(node.Text))
							{
								anz++;
								string meld = "Aktiviere Datentyp " + node.Text;
								Umgebung.Melde(-1, "  " + meld, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
								ZeigeStatustext2(meld);
								explorerDialogBaum.SelectedNode = node;
								toggleOa_Click(node, new System.EventArgs());
								ergänzeDatentypen(node, ref anz);
							}
						}
					}
				}
				finally
				{
					// Plural form: 1 gives "1 Datentyp", 2 gives "2 Datentypen".
					Umgebung.Melde(-1, anz.ToString() + " Datentyp" + (anz == 1 ? "" : "en") + " ergänzt", eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
					NavigatorForm.ZeigeWarteCursor(this, false);
					ZeigeStatustext("");
					ZeigeStatustext2("");
					FortschrittReset(true);
				}
			}
		}

		/// <summary>
		/// For every relation of node that points to a conceptual type, this looks up the listed
		/// occurrences of the type nodes below it. It activates those not under a property and not
		/// yet selected, then recurses into each activated node. Through ref, anz accumulates
		/// across all levels.
		/// </summary>
		private void ergänzeDatentypen(TreeNode node, ref int anz)
		{
			foreach(TreeNode k in node.Nodes)
			{
				if(NavigatorObjekt.PrüfeTyp(k.Tag, typeof(ProfilEintrag)))
				{
					ProfilEintrag ke = k.Tag as ProfilEintrag;
					if(ke.Typ == EintragArt.Eigenschaft)
					{
						Oklabi_NET.Eigenschaft eig = ke.Eintrag as Oklabi_NET.Eigenschaft;
						if(eig.GibTyp() == eTyp.Assoziation && eig.GibAssoziation().IstKonzeptionell())
						{
							foreach(TreeNode kk in k.Nodes)
							{
								if(NavigatorObjekt.PrüfeTyp(kk.Tag, typeof(ProfilEintrag)))
								{
									Objektart oa = (kk.Tag as ProfilEintrag).Eintrag as Objektart;
									ArrayList liste2 = GibObjektartKnoten(oa, true, false, null, false);
									if(liste2 != null && liste2.Count > 0)
									{
										foreach(TreeNode nd2 in liste2)
										{
											if(NavigatorObjekt.PrüfeTyp(nd2.Parent.Tag, typeof(ProfilEintrag)) && (nd2.Parent.Tag as ProfilEintrag).Typ != EintragArt.Eigenschaft && NavigatorObjekt.PrüfeTyp(nd2.Tag, typeof(ProfilEintrag)) && !Equals((nd2.Tag as ProfilEintrag).Wert, 1))
											{
												anz++;
												string meld = "Aktiviere Datentyp " + nd2.Text;
												Umgebung.Melde(-1, "  " + meld, eMeldTyp.Fehler, eProtokollTyp.StandardErrorAndLog);
												ZeigeStatustext2(meld);
												explorerDialogBaum.SelectedNode = nd2;
												toggleOa_Click(nd2, new System.EventArgs());
												ergänzeDatentypen(nd2, ref anz);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		//===========================================================================================
		private void fileOpenToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			// Without a tool, name is null. A null or empty selection does nothing.
			string name = (tool != null) ? tool.WähleDateiAus(" Profildatei öffnen", "Profil-Dateien (*.xml)|*.xml", "", false) : null;
			if(name != null && name.Length > 0)
			{
				// The new file is set before the tool's reset, so the reset works on it.
				Profil.SetzeProfildatei(name);
				tool.reset_profil_Click(sender, e);
			}
		}
		//===========================================================================================
		private void openOkstraWerkzeug_Click(object sender, System.EventArgs e)
		{
			if(tool != null && tool.IstProfilEditor)
			{
				// A trailing backslash is ensured, so the executable is looked for directly in the
				// startup folder. A missing file is silently ignored.
				string name = AppDomain.CurrentDomain.BaseDirectory;
				if(!name.EndsWith("\\"))
					name += "\\";
				name += "OKSTRA-Werkzeug.exe";
				if(System.IO.File.Exists(name))
				{
					tool.ZeigeDateiAn(name, "Werkzeug");
				}
			}
		}
		//===========================================================================================
		private void bearbeitenToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			// Hides the separator and the launch entry in dependent mode; this handler never makes
			// them visible again.
			if(tool != null && tool.IsDepending)
			{
				this.toolStripSeparator4.Visible = false;
				this.openOkstraWerkzeug.Visible = false;
			}
		}
		//===========================================================================================
	}
}
