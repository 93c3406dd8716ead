/*
 * Pop-up cell editor for a ListView in the catalogue tool. The caller sets the context (cell, tree
 * node, and a business object with its attribute, a setting or a profile entry), calls
 * SpalteSichtbar to get the cell's on-screen rectangle, then Öffne to capture the starting text.
 * The cell text is edited in place. On Enter, or whenever Schließe is called, the typed text is
 * converted by WandleWert according to the target's data type. It is then checked against key
 * uniqueness, cardinality, length or bound rules and sent on as a navigator, profile or settings
 * event. Rejected input puts an earlier text back into the cell.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Oklabi_NET;
using KLBForms = Oklabi_NET_Forms;

namespace OKSTRAWerkzeug
{
    /// <summary>
    /// Editor window with no control box. The caller must fill in the context properties before
    /// Öffne and Schließe. Which of Attributschema with Objekt, Setting or Eintrag is non-null
    /// decides which write-back branch Schließe takes, checked in that order.
    /// </summary>
    public class EditierFeld : NavigatorFormTopMost
	{
		// View-Model Werte
		protected ListViewItem editiertesFeld = null;
		/// <summary>
		/// Tree node of the edited object. When set and the attribute is a key, its siblings'
		/// labels are used for the duplicate-key check. When null, a committed object change opens
		/// the object in the navigator instead of sending a profile event.
		/// </summary>
		protected TreeNode editierterKnoten = null;
		/// <summary>
		/// Index of the edited subitem within editiertesFeld. The value -1 means unset, and
		/// SpalteSichtbar then reports false.
		/// </summary>
		protected int editiertePosition = -1;
		/// <summary>
		/// Object whose attribute is written. Assign it through Objekt so that istFachobjekt stays
		/// in step.
		/// </summary>
		protected Fachobjekt editiertesObjekt = null;
		/// <summary>
		/// Profile entry being edited. Assign it through Eintrag so that istProfil is recomputed.
		/// </summary>
		protected ProfilEintrag editierterEintrag = null;
		/// <summary>
		/// Selects which profile rule Schließe applies: cardinality minimum or maximum, or one of
		/// the Eigenschaft properties.
		/// </summary>
		protected EintragArt editierterTyp;
        /// <summary>
        /// Derived flags. They are only updated by the Objekt and Eintrag setters, never by writing
        /// the fields directly.
        /// </summary>
        protected bool istFachobjekt = false;
        protected bool istProfil = false;
        /// <summary>
        /// When either this flag or istLangtext is true, WandleWert ignores eintragDatentyp and
        /// converts with the attribute's own type.
        /// </summary>
        protected bool istSchlüssel = false;
        protected bool istLangtext = false;
        protected Eigenschaft editiertesAttribut = null;
        protected Einstellung editierteSetzung = null;
        /// <summary>
        /// Type override for the conversion. It only takes effect when it is not Unbekannt and an
        /// attribute is set.
        /// </summary>
        protected eTyp eintragDatentyp = eTyp.Unbekannt;

        /// <summary>
        /// Screen rectangle of the visible part of the cell, filled by SpalteSichtbar. It stays
        /// Empty whenever that property returns false.
        /// </summary>
        protected Rectangle editierBox = Rectangle.Empty;
        /// <summary>
        /// Minimum width in pixels (32) that a column, and then its visible part, must have for
        /// editing.
        /// </summary>
        protected int toleranz = 32;

		/// <summary>
		/// Starts true, so a Schließe without a preceding Öffne(true) writes nothing back.
		/// </summary>
		protected bool nurLesen = true;
		/// <summary>
		/// Cell text captured by Öffne. Most rejection paths in Schließe write it back into the
		/// cell.
		/// </summary>
		protected string wertBeimÖffnen = "";
		/// <summary>
		/// Schließe only does work while this is true. It clears the flag first, so a second call
		/// does nothing and returns false.
		/// </summary>
		protected bool geöffnet = false;
		/// <summary>
		/// Optional list of values exposed through Werteliste. The logic shown here does not read
		/// it.
		/// </summary>
		protected string[] werteliste = null;

        /// <summary>
        /// The designer places this button outside the visible client area (x = -88) and makes it
        /// the form's AcceptButton. Pressing Enter therefore runs Übernimm and so Schließe.
        /// </summary>
        protected System.Windows.Forms.Button AcceptEF;
        private System.ComponentModel.IContainer components = null;


        public EditierFeld()
        {
            InitializeComponent();
        }

		public TreeNode Knoten
		{
			get { return editierterKnoten; }
			set { editierterKnoten = value; }
		}

		public ListViewItem Feld
		{
			get { return editiertesFeld; }
			set { editiertesFeld = value; }
		}

		public int Position
		{
			get { return editiertePosition; }
			set { editiertePosition = value; }
		}

		public Fachobjekt Objekt
		{
			get { return editiertesObjekt; }
			set 
			{ 
				editiertesObjekt = value;
                // Computed once at assignment, so a later change of the object's type is not
                // reflected.
                istFachobjekt = NavigatorObjekt.PrüfeTyp(editiertesObjekt, typeof(Fachobjekt));
			}
		}
		
		public ProfilEintrag Eintrag
		{
			get { return editierterEintrag; }
			set 
			{ 
				editierterEintrag = value;
                // Both checks must hold. Because of the && operator, the wrapped Eintrag is only
                // inspected after the entry itself passes its check.
                istProfil = NavigatorObjekt.PrüfeTyp(editierterEintrag, typeof(ProfilEintrag))
					&& NavigatorObjekt.PrüfeTyp(editierterEintrag.Eintrag, typeof(Profil));
			}
		}

		public EintragArt EditierterTyp
		{
			get { return editierterTyp; }
			set { editierterTyp = value; }
		}

		public eTyp EintragDatentyp
		{
			get { return eintragDatentyp; }
			set { eintragDatentyp = value; }
		}

		public Eigenschaft Attributschema
		{
			get { return editiertesAttribut; }
			set { editiertesAttribut = value; }
		}
       
		public Einstellung Setting
		{
			get { return editierteSetzung; }
			set { editierteSetzung = value; }
		}

        /// <summary>
        /// Reads the cell text live at each call, so Schließe sees what was typed rather than the
        /// text at opening. It is virtual so a derived editor can supply its value another way.
        /// </summary>
        public virtual string Wert
        {
            get { return editiertesFeld.SubItems[editiertePosition].Text; }
        }

        public virtual string[] Werteliste
        {
            get { return werteliste; }
            set { werteliste = value; }
        }

        public bool IstSchlüssel
        {
            get { return istSchlüssel; }
            set { istSchlüssel = value; }
        }

        public bool IstLangtext
        {
            get { return istLangtext; }
            set { istLangtext = value; }
        }


        /// <summary>
        /// Feld and Position must be set before this call, because the opening text is read
        /// straight from that subitem. Passing false keeps the editor read-only, and Schließe then
        /// skips all write-back.
        /// </summary>
        public virtual void Öffne(bool ändern)
        {
            hintergrundFarbe = ändern ? NavigatorForm.aktivFarbe : NavigatorForm.inaktivFarbe;
            nurLesen = !ändern;
            wertBeimÖffnen = editiertesFeld.SubItems[editiertePosition].Text;
        }

		/// <summary>
		/// Computes the screen rectangle for the editor and reports whether editing is possible.
		/// The item rectangle's X is moved right by the widths of all earlier columns. Example:
		/// with column widths 100, 80, 60 and position 2, X advances by 180 and the width becomes
		/// 60. The box is then clipped horizontally to the ListView's visible screen extent. If the
		/// column starts at screen x 500 but the list ends at 530, only 30 pixels remain, which is
		/// below 32, so the result is false.
		/// </summary>
		public bool SpalteSichtbar
		{
			get
			{
                // Reset first so that every false return below leaves editierBox Empty.
                editierBox = Rectangle.Empty;

				if (editiertesFeld == null
					|| editiertePosition < 0
					|| editiertePosition >= editiertesFeld.ListView.Columns.Count)
					return false;

                ListView view = editiertesFeld.ListView;
				Rectangle box = view.GetItemRect(editiertesFeld.Index);

				int index = 0;
				while (index < editiertePosition)
					box.X += view.Columns[index++].Width;
				box.Width = view.Columns[editiertePosition].Width;

				// The first width check uses the full column width, before any clipping.
				if (box.Width < toleranz)
					return false;

                // The ListView bounds are in its parent's coordinates, so they are converted
                // through the parent. The cell box is in ListView client coordinates, so it is
                // converted through the view. The "Size" points actually hold bottom-right
                // corners.
                Rectangle hostBox = view.Bounds;
                Point hostLocation = view.Parent.PointToScreen(new Point(hostBox.Left, hostBox.Top));
                Point hostSize = view.Parent.PointToScreen(new Point(hostBox.Right, hostBox.Bottom));
				Point boxLocation = view.PointToScreen(new Point(box.X, box.Y));
				Point boxSize = view.PointToScreen(new Point(box.X + box.Width, box.Y + box.Height));
				
                // Only the horizontal extent is clipped. The top and height come unchanged from
                // the item rectangle.
                boxLocation.X = Math.Max(boxLocation.X, hostLocation.X);
                boxSize.X = Math.Min(boxSize.X, hostSize.X);

                box.Width = boxSize.X - boxLocation.X;
				if (box.Width < toleranz)
					return false;
				
				editierBox = new Rectangle(boxLocation.X, boxLocation.Y, box.Width, box.Height);
				return true;
			}
		}
        
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Vom Windows Form Designer generierter Code
        private void InitializeComponent()
        {
            this.AcceptEF = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AcceptEF
            // 
            this.AcceptEF.Location = new System.Drawing.Point(-88, 16);
            this.AcceptEF.Name = "AcceptEF";
            this.AcceptEF.Size = new System.Drawing.Size(83, 23);
            this.AcceptEF.TabIndex = 2;
            this.AcceptEF.TabStop = false;
            this.AcceptEF.Text = "Accept";
            this.AcceptEF.Click += new System.EventHandler(this.Übernimm);
            // 
            // EditierFeld
            // 
            this.AcceptButton = this.AcceptEF;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(298, 6);
            this.ControlBox = false;
            this.Controls.Add(this.AcceptEF);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "EditierFeld";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

		}
        #endregion

        /// <summary>
        /// Closes the editor and commits the edit when it was opened for change. It branches on the
        /// context: an object attribute (with key check and validation), a setting, a profile entry
        /// (profile text, cardinalities, or an Eigenschaft property), or no context, in which case
        /// the cell is restored. The method returns geöffnet, which is false on every path.
        /// </summary>
        public bool Schließe()
		{
			if (geöffnet)
			{
				// Cleared before Close, so a call reached again while the form closes returns at
				// once.
				geöffnet = false;

				this.Close();
                NavigatorFormTopMost.NachOben();
					
				if (!nurLesen)
				{
					// Taken after Close, so the final text of the cell is what gets committed.
					string neuerWert = Wert;
                    
					if (editiertesAttribut != null && editiertesObjekt != null)
					{
                        // Compared against the object's current text. Unchanged input sends no
                        // event and triggers no validation.
                        string alterWert = editiertesObjekt.Gib(editiertesAttribut.GibName()).GibText();
						if (neuerWert != alterWert)
						{
                            bool valid = false;
                            bool wrapString = false;
                            // Asterisks are not allowed for object attributes, so "*" only
                            // converts for string types.
                            AnyType wert = WandleWert(neuerWert, false, false, false, ref valid, ref wrapString);
                            // A failed conversion makes alternativ null, and the else branch below
                            // restores the object's current text.
                            Fachobjekt alternativ = valid ? editiertesObjekt : null;
                            if( alternativ != null )
                            { 
								// When the object is not a Fachobjekt, a valid value is neither
								// sent nor reverted.
								if( istFachobjekt )
								{
									bool keyOk = true;
									bool isKeyDescription=false;
									string keyErrorMsg="ungültig";
									// The key check only runs when a tree node is known and the
									// attribute is an identifier.
									if (editierterKnoten != null && editiertesAttribut != null && editiertesAttribut.IstKennung())
									{
										// The expected label is the object type name, a dot and
										// the key. Example: type A with integer key 42 gives
										// "A.42". Only string and integer keys are supported; any
										// other type, an unset value or a type mismatch rejects
										// the key.
										string nodeName = alternativ.GibObjektartname() + ".";
										if (wert.IstUnbelegt() || wert.GibTyp() != editiertesAttribut.GibTyp())
											keyOk = false;
										else if (editiertesAttribut.GibTyp() == eTyp.ZEICHENKETTE)
										{
											isKeyDescription = true;
											nodeName += wert.Gib<String>();
										}
										else if (editiertesAttribut.GibTyp() == eTyp.Ganzzahl)
										{
											isKeyDescription = true;
											nodeName += wert.Gib<int>().ToString();
										}
										else
											keyOk = false;

										if (keyOk && editierterKnoten != null)
										{
											// Looks for a sibling with the same label, skipping
											// any node whose text equals the edited node's text. A
											// match means the key is already taken.
											foreach (TreeNode node in editierterKnoten.Parent.Nodes)
											{											
												if (node.Text != editierterKnoten.Text && node.Text == nodeName)
												{
													keyErrorMsg = "bereits vorhanden";
													keyOk = false;
													break;
												}															
											}
										}
									}


									if (keyOk)
									{	
										// The attribute event is sent before PrüfeWert, so
										// validation runs on the object after the change.
										Navigator.SendeAttributEreignis(alternativ, editiertesAttribut, wert);
										PrüfeWert();
										// When WandleWert asked for wrapping, the cell shows the
										// string in quotes. Example: typed abc is displayed as
										// "abc".
										if (wrapString)
											editiertesFeld.SubItems[editiertePosition].Text = "\"" + neuerWert + "\"";
										if (editierterEintrag != null)
											editierterEintrag.Modifiziert = true;
										if (editierterKnoten != null )
										{
											// A changed key alters the node id. The profile is
											// told the edited node's current text and the new id
											// from GibKnotenId.
											if (isKeyDescription)
											{
												string node = Navigator.GibKnotenId(alternativ);
												string parentNode = editierterKnoten.Text;
												Navigator.SendeProfilEreignis(editierterEintrag, parentNode, node);
											}
										}
										else 
											Navigator.GibNavigator.Öffne(true, alternativ, true);
									}
									else
									{
										// A rejected key restores the object's stored value
										// (alterWert), not the text captured at opening.
										Fehlermeldung.Information("Die Schlüsselwert ist " + keyErrorMsg + " und wird nicht übernommen.");
										editiertesFeld.SubItems[editiertePosition].Text = alterWert;
									}

								}


							}
							else
								editiertesFeld.SubItems[editiertePosition].Text = alterWert;
						}
					}
                    else if (editierteSetzung != null)
                    {
                        bool valid = false;
                        bool wrapString = false;
                        // The valid flag is not consulted here. Any exception in the try block
                        // ends this step without sending an event, and the cell keeps the typed
                        // text.
                        AnyType wert = WandleWert(neuerWert, false, false, false, ref valid, ref wrapString);

                        try
                        {
                            bool senden = true;
                            switch( editierteSetzung.Typ )
                            {
                                case eTyp.Ganzzahl : editierteSetzung.Setting = wert.Gib<int>();
                                    break;
                                case eTyp.Wahrheitswert : editierteSetzung.Setting = wert.Gib<bool>();
                                    break;
                                case eTyp.Zahl : editierteSetzung.Setting = wert.Gib<double>();
                                    break;
                                case eTyp.Texteingabe : editierteSetzung.Setting = wert.Gib<string>();
                                    break;
                                // Setting types other than the four listed are not stored and
                                // trigger no event.
                                default : senden = false;
                                    break;
                            }

                            if( senden )
                                EinstellungenDialog.SendeEinstellungEreignis(this, editierteSetzung);
                        }
                        catch ( Exception ex )
                        {
                            String x = ex.Message;
                        }
                    }
                    else if (editierterEintrag != null)
                    {
                        // For a profile entry wrapping a Profil, the raw text is passed on
                        // unconverted.
                        if (istProfil)
                            Navigator.SendeProfilEreignis(editierterEintrag, neuerWert);
                        else if (editierterTyp == EintragArt.KardMin || editierterTyp == EintragArt.KardMax)
                        {
                            // The starting value Int32.MaxValue stands for "*". Because ||
                            // short-circuits, TryParse is not called for "*" and the value
                            // survives. Non-numeric text fails TryParse and leads to the restore
                            // in the else branch.
                            long neueKard = Int32.MaxValue;

                            if (neuerWert.Trim() == "*" || Int64.TryParse(neuerWert, out neueKard))
                            {
                                bool zusichernd = true;
                                string meldung = "";

                                // For attributes the profile may only narrow the schema
                                // cardinality kard (index 0 is the minimum, index 1 the maximum),
                                // and the minimum must not exceed the current maximum. Example:
                                // schema 0..5 and profile 1..3; typing 4 as minimum exceeds
                                // KardMax 3 and is rejected.
                                if (NavigatorObjekt.PrüfeTyp(editierterEintrag.Eintrag, typeof(Eigenschaft)))
                                {
                                    ArrayList kard = (editierterEintrag.Eintrag as Eigenschaft).GibKardinalitaet();

                                    if (editierterTyp == EintragArt.KardMin)
                                    {
                                        if ((int)neueKard < (int)kard[0])
                                        {
                                            zusichernd = false;
                                            meldung = "Die minimale Kardinalität darf nicht verringert werden.";
                                        }
                                        else if( (int)neueKard > editierterEintrag.KardMax )
                                        {
                                            zusichernd = false;
                                            meldung = "Die minimale Kardinalität darf nicht größer als die maximale Kardinalität werden.";
                                        }
                                            
                                    }
                                    else if (editierterTyp == EintragArt.KardMax)
                                    {
                                        // Typing "*" as maximum yields Int32.MaxValue, which is
                                        // rejected unless the schema maximum is at least that
                                        // value.
                                        if ((int)neueKard > (int)kard[1])
                                        {
                                            zusichernd = false;
                                            meldung = "Die maximale Kardinalität darf nicht vergrößert werden.";
                                        }
                                        else if ((int)neueKard < editierterEintrag.KardMin)
                                        {
                                            zusichernd = false;
                                            meldung = "Die maximale Kardinalität darf nicht kleiner als die minimale Kardinalität werden.";
                                        }
                                    }
                                }
                                else if (NavigatorObjekt.PrüfeTyp(editierterEintrag.Eintrag, typeof(Objektart)))
                                {
                                    if (editierterTyp == EintragArt.KardMin)
                                    {
                                        if (neueKard < 0)
                                        {
                                            zusichernd = false;
                                            meldung = "Die minimale Kardinalität darf nicht kleiner als Null sein.";
                                        }
                                        else if( neueKard > editierterEintrag.KardMax )
                                        {
                                            zusichernd = false;
                                            meldung = "Die minimale Kardinalität darf nicht größer als die maximale Kardinalität werden.";
                                        }

                                    }
                                    else if (editierterTyp == EintragArt.KardMax)
                                    {
                                        if (neueKard < 0)
                                        {
                                            zusichernd = false;
                                            meldung = "Die maximale Kardinalität darf nicht kleiner als Null sein.";
                                        }
                                        else if (neueKard > Int32.MaxValue)
                                        {
                                            zusichernd = false;
                                            meldung = "Die maximale Kardinalität darf nicht größer als " + Int32.MaxValue.ToString() + " werden.";
                                        }
                                        else if (neueKard < editierterEintrag.KardMin)
                                        {
                                            zusichernd = false;
                                            meldung = "Die maximale Kardinalität darf nicht kleiner als die minimale Kardinalität werden.";
                                        }
                                    }
                                }

                                if (zusichernd)
                                {
									// Committed as an int. The range checks above ensure that for
									// object types; for attributes the value is compared after the
									// same int cast.
									Navigator.SendeProfilEreignis(editierterEintrag, editierterTyp, (int)neueKard);
                                }
                                else
                                {
									Fehlermeldung.Information(meldung);
                                    // Every rejection shows its message and restores the text from
                                    // opening.
                                    editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                }
                            }
                            else
                                editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                        }
                        else if (editierterTyp == EintragArt.Eigenschaft)
                        {
                            bool valid = false;
                            bool wrapString = false;
                            AnyType wert = null;
                            bool accepted = true;
                            eTyp wertTyp = eTyp.Unbekannt;

                            // Each case converts with its own asterisk settings. A case that
                            // accepts the value leaves through break before reaching its restore
                            // line. All other outcomes restore the text from opening.
                            switch (editierterEintrag.Property)
                            {
                                case EigenschaftProperty.minLaenge:
                                    // allowAsterisk is false here, so "*" does not convert and the
                                    // defNull flag has no effect.
                                    wert = WandleWert(neuerWert, false, true, false, ref valid, ref wrapString);
                                    if (wert.GibTyp() == eTyp.Ganzzahl)
                                    {
                                        int laenge = wert.Gib<int>();
                                        Eigenschaft attr = editierterEintrag.Eintrag as Eigenschaft;
                                        eTyp typ = attr != null ? attr.GibTyp() : eTyp.Unbekannt;
                                        accepted = false;

                                        if (typ == eTyp.ZEICHENKETTE)
                                        {
                                            int laengeK = attr.GibLaenge();
                                            int laengeN = attr.GibLaengeMin();

                                            // A stored minimum and maximum of both 0 means the
                                            // length is unlimited, so the upper limit becomes
                                            // int.MaxValue.
                                            if (laengeK == 0 && laengeN == 0)
                                                laengeK = int.MaxValue;

                                            int groupMinLen = laengeN;
                                            if (editierterEintrag.Besitzer != null)
                                                groupMinLen = editierterEintrag.Besitzer.MinLaenge;       // hat die Gruppe, in der die Eigenschaft liegt

                                            // An owning group's MaxLaenge replaces the attribute's
                                            // own limit, and a group value of 0 again means
                                            // unlimited.
                                            int groupMaxLen = editierterEintrag.Besitzer == null ? laengeK : editierterEintrag.Besitzer.MaxLaenge;

                                            if (groupMaxLen == 0)
                                                groupMaxLen = int.MaxValue;

                                            // Accepted when the new minimum lies between the
                                            // attribute's own minimum and the group's maximum.
                                            // Example: both attribute limits 0, no owner, typed 5
                                            // gives 0 ≤ 5 ≤ int.MaxValue, so it is accepted. Only
                                            // string attributes can pass.
                                            if (laenge <= groupMaxLen && laenge >= laengeN)
                                            {
                                                accepted = true;
                                            }

                                            if (accepted)
                                            {
                                                Navigator.SendeProfilEreignis(editierterEintrag, null, laenge);
                                                break;
                                            }
                                        }

                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                    }
                                    else
                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;

                                    break;


                                case EigenschaftProperty.maxLaenge:
                                    // "*" is allowed with isMax, so for integer conversion it
                                    // becomes Int32.MaxValue.
                                    wert = WandleWert(neuerWert, true, false, true, ref valid, ref wrapString);
                                    if (wert.GibTyp() == eTyp.Ganzzahl)
                                    {
                                        int laenge = wert.Gib<int>();
                                        Eigenschaft attr = editierterEintrag.Eintrag as Eigenschaft;
                                        eTyp typ = attr != null ? attr.GibTyp() : eTyp.Unbekannt;
                                        accepted = false;

                                        if (typ == eTyp.ZEICHENKETTE)
                                        {
                                            int laengeK = attr.GibLaenge();
                                            int laengeN = attr.GibLaengeMin();

                                            if (laengeK == 0 && laengeN == 0)
                                                laengeK = int.MaxValue;

                                            int groupMinLen = editierterEintrag.Besitzer == null ? laengeN : editierterEintrag.Besitzer.MinLaenge;       // hat die Gruppe, in der die Eigenschaft liegt
                                            int groupMaxLen = editierterEintrag.Besitzer == null ? laengeK : editierterEintrag.Besitzer.MaxLaenge;

                                            // For strings, the new maximum must not exceed the
                                            // attribute's own maximum (unlimited when both are 0)
                                            // and must be at least the group's minimum, or the
                                            // attribute's minimum without an owner.
                                            if (laenge <= laengeK && laenge >= groupMinLen)
                                            {
                                                accepted = true;
                                            }
                                        }
                                        else if (typ == eTyp.Zahl || typ == eTyp.Kommazahl)
                                        {
                                            int laengeO = attr.GibLaenge();
                                            int laengeU = attr.GibLaengeMin();

                                            if (laengeO == 0 && laengeU == 0)
                                                laengeO = int.MaxValue;

                                            if (laenge <= laengeO)
                                            {
                                                accepted = true;
                                            }
                                        }

                                        if (accepted)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, laenge);
                                            break;
                                        }

                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                    }
                                    else
                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;

                                    break;


                                // Quotes around the pattern are removed by WandleWert before it is
                                // sent.
                                case EigenschaftProperty.Muster:
                                    wert = WandleWert(neuerWert, false, false, false, ref valid, ref wrapString);
                                    if (wert.GibTyp() == eTyp.ZEICHENKETTE)
                                    {
                                        Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<string>());
                                    }
                                    else
                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;

                                    break;


                                case EigenschaftProperty.fachid:
                                    wert = WandleWert(neuerWert, false, false, false, ref valid, ref wrapString);
                                    if (wert.GibTyp() == eTyp.ZEICHENKETTE)
                                    {
                                        string verweis = wert.Gib<string>();
                                        Verweistyp dt = Verweistyp.Unbekannt;

                                        // Only these three exact display texts map to a reference
                                        // type. Any other string leaves Unbekannt and restores the
                                        // cell.
                                        if (verweis == "Objektverweis oder Fachkennung")
                                            dt = Verweistyp.beides;
                                        else if (verweis == "nur per Objektverweis")
                                            dt = Verweistyp.NurInstanzen;
                                        else if (verweis == "nur per Fachkennung (symbolisch)")
                                            dt = Verweistyp.NurKennungen;
                                        if (!dt.Equals(Verweistyp.Unbekannt))
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, dt);
                                        }
                                        else
                                            editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                    }
                                    else
                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;

                                    break;


                                case EigenschaftProperty.Obergrenze:
                                    // "*" converts to the largest value of the target type (for
                                    // the long-integer type, UInt64.MaxValue boxed as ulong).
                                    wert = WandleWert(neuerWert, true, false, true, ref valid, ref wrapString);
                                    wertTyp = wert.GibTyp();
                                    // The cross-check only runs when the owner holds a lower
                                    // bound. Each bound is a pair: index 0 holds the value and
                                    // index 1 the flag that VergleicheGrenzen reads. Types outside
                                    // the four numeric ones are rejected.
                                    if (editierterEintrag.Besitzer != null && editierterEintrag.Besitzer.Minimum != null)
                                    {
                                        ArrayList grenzen = new ArrayList(2);
                                        accepted = true;

                                        if (wertTyp == eTyp.Ganzzahl)
                                            grenzen.Add(wert.Gib<int>());
                                        else if (wertTyp == eTyp.Zahl)
                                            grenzen.Add(wert.Gib<double>());
                                        else if (wertTyp == eTyp.Kommazahl)
                                            grenzen.Add(wert.Gib<float>());
                                        else if (wertTyp == eTyp.LangeGanzzahl)
                                            grenzen.Add(wert.Gib<long>());
                                        else
                                            accepted = false;

                                        if (accepted)
                                        {
                                            grenzen.Add(editierterEintrag.Besitzer.Maximum != null ? editierterEintrag.Besitzer.Maximum[1] : (Object)false);
                                            accepted = VergleicheGrenzen(wertTyp, grenzen, editierterEintrag.Besitzer.Minimum);
                                            if (!accepted)
                                                Fehlermeldung.Information("Unter- und Obergrenze passen nicht zusammen");
                                        }
                                    }

                                    // Sent with the CLR type matching the converted value. An
                                    // unset or other type falls through to the restore.
                                    if (accepted)
                                    {
                                        if (wertTyp == eTyp.Ganzzahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<int>());
                                            break;
                                        }

                                        if (wert.GibTyp() == eTyp.Zahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<double>());
                                            break;
                                        }

                                        if (wert.GibTyp() == eTyp.Kommazahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<float>());
                                            break;
                                        }

                                        if (wert.GibTyp() == eTyp.LangeGanzzahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<long>());
                                            break;
                                        }

                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                    }
                                    else
                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;

                                    break;


                                case EigenschaftProperty.Untergrenze:
                                    // "*" converts to the smallest value of the target type. For
                                    // the long-integer type this is 0 as ulong.
                                    wert = WandleWert(neuerWert, true, false, false, ref valid, ref wrapString);
                                    wertTyp = wert.GibTyp();
                                    // The cross-check only runs when the owner holds an upper
                                    // bound. The new value is compared as the lower pair against
                                    // Maximum.
                                    if (editierterEintrag.Besitzer != null && editierterEintrag.Besitzer.Maximum != null)
                                    {
                                        ArrayList grenzen = new ArrayList(2);
                                        accepted = true;

                                        if (wertTyp == eTyp.Ganzzahl)
                                            grenzen.Add(wert.Gib<int>());
                                        else if (wertTyp == eTyp.Zahl)
                                            grenzen.Add(wert.Gib<double>());
                                        else if (wertTyp == eTyp.Kommazahl)
                                            grenzen.Add(wert.Gib<float>());
                                        else if (wertTyp == eTyp.LangeGanzzahl)
                                            grenzen.Add(wert.Gib<long>());
                                        else
                                            accepted = false;

                                        if (accepted)
                                        {
                                            grenzen.Add(editierterEintrag.Besitzer.Minimum != null ? editierterEintrag.Besitzer.Minimum[1] : (Object)false);
                                            accepted = VergleicheGrenzen(wertTyp, editierterEintrag.Besitzer.Maximum, grenzen);
                                            if (!accepted)
                                                Fehlermeldung.Information("Unter- und Obergrenze passen nicht zusammen");
                                        }

                                    }

                                    if (accepted)
                                    {
                                        if (wertTyp == eTyp.Ganzzahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<int>());
                                            break;
                                        }

                                        if (wert.GibTyp() == eTyp.Zahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<double>());
                                            break;
                                        }

                                        if (wert.GibTyp() == eTyp.Kommazahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<float>());
                                            break;
                                        }

                                        if (wert.GibTyp() == eTyp.LangeGanzzahl)
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, wert.Gib<long>());
                                            break;
                                        }

                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                    }
                                    else
                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;

                                    break;


                                case EigenschaftProperty.ObergrenzeFlagge:
                                case EigenschaftProperty.UntergrenzeFlagge:

                                    wert = WandleWert(neuerWert, false, false, false, ref valid, ref wrapString);
                                    if (wert.GibTyp() == eTyp.Wahrheitswert)
                                    {
                                        // Rebuilds both bound pairs from the owner's stored values
                                        // and puts the new flag into the pair being edited. The
                                        // combination is then checked with the attribute's own
                                        // type before the flag is sent.
                                        bool flagge = wert.Gib<bool>();
                                        ArrayList grenzenO = new ArrayList(2);
                                        grenzenO.Add(editierterEintrag.Besitzer.Maximum[0]);
                                        grenzenO.Add(editierterEintrag.Property == EigenschaftProperty.ObergrenzeFlagge ? (Object)flagge : editierterEintrag.Besitzer.Maximum[1]);
                                        ArrayList grenzenU = new ArrayList(2);
                                        grenzenU.Add(editierterEintrag.Besitzer.Minimum[0]);
                                        grenzenU.Add(editierterEintrag.Property == EigenschaftProperty.UntergrenzeFlagge ? (Object)flagge : editierterEintrag.Besitzer.Minimum[1]);

                                        if (VergleicheGrenzen((editierterEintrag.Eintrag as Eigenschaft).GibTyp(), grenzenO, grenzenU))
                                        {
                                            Navigator.SendeProfilEreignis(editierterEintrag, null, flagge);
                                            break;
                                        }
                                        else
                                        {
                                            Fehlermeldung.Information("Unter- und Obergrenze passen nicht zusammen");
                                            editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                        }
                                    }
                                    else
                                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;

                                    break;


                                default:
                                    editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
                                    break;
                            }
                        }
                    }
                    else
                        editiertesFeld.SubItems[editiertePosition].Text = wertBeimÖffnen;
				}
			}
			return geöffnet;
		}


        /// <summary>
        /// Checks that a lower bound fits under an upper bound. Each list holds the value at index
        /// 0 and a bool flag at index 1. When the upper flag is true, the lower value must be
        /// strictly smaller. Otherwise equal values pass only if the lower flag is false, and
        /// smaller values always pass. Examples: upper (10, true) with lower 10 fails; upper (10,
        /// false) with lower (10, false) passes. The values must be boxed as exactly the type the
        /// case reads, since unboxing to another type throws InvalidCastException. Unknown types
        /// return false.
        /// </summary>
        private bool VergleicheGrenzen(eTyp typ, ArrayList oben, ArrayList unten)
        {
            switch (typ)
            {
                case eTyp.Ganzzahl:
                    if ((bool)oben[1] == true)
                        return (int)unten[0] < (int)oben[0];
                    else if ((int)unten[0] == (int)oben[0])
                        return (bool)unten[1] == false;
                    return (int)unten[0] <= (int)oben[0];

                case eTyp.Zahl:
                    if ((bool)oben[1] == true)
                        return (double)unten[0] < (double)oben[0];
                    else if ((double)unten[0] == (double)oben[0])
                        return (bool)unten[1] == false;
                    return (double)unten[0] <= (double)oben[0];

                case eTyp.Kommazahl:
                    if ((bool)oben[1] == true)
                        return (float)unten[0] < (float)oben[0];
                    else if ((float)unten[0] == (float)oben[0])
                        return (bool)unten[1] == false;
                    return (float)unten[0] <= (float)oben[0];

                case eTyp.LangeGanzzahl:
                    if ((bool)oben[1] == true)
                        return (long)unten[0] < (long)oben[0];
                    else if ((long)unten[0] == (long)oben[0])
                        return (bool)unten[1] == false;
                    return (long)unten[0] <= (long)oben[0];

                default:
                    return false;
            }
        }


        /// <summary>
        /// Converts typed text into an AnyType of the target type and sets valid. A failure or
        /// unsupported type returns an unset value with valid false. allowAsterisk lets "*" stand
        /// for a limit. defNull makes that limit zero; otherwise isMax chooses the type's maximum
        /// or minimum. wrapString tells the caller to show the stored string in quotes.
        /// </summary>
        private AnyType WandleWert(String wert, bool allowAsterisk, bool defNull, bool isMax, ref bool valid, ref bool wrapString)
        {
            wrapString = false;
            if (editiertesAttribut == null && editierteSetzung == null)
            {
                valid = false;
                return AnyType.Erzeuge(null);
            }

            valid = true;
            // With an attribute, eintragDatentyp wins unless the field is a key or long text or
            // the override is Unbekannt. Without an attribute, the setting's type is used.
            eTyp typ = editiertesAttribut != null ? (!istSchlüssel && !istLangtext && eintragDatentyp != eTyp.Unbekannt ? eintragDatentyp : editiertesAttribut.GibTyp()) : editierteSetzung.Typ;
            switch (typ)
            {
                case eTyp.Wahrheitswert:
                    // Only "ja" (any case) gives true. Every other text gives false, so this
                    // branch never reports invalid input.
                    return AnyType.Erzeuge(wert.ToLower() == "ja" ? true : false);

                case eTyp.DATUM:
                    try
                    {
                        // Parsed with the German culture of the date field's dd.MM.yyyy text (ISO
                        // text is read as well). Only year, month and day are kept, so
                        // any time part is dropped.
                        DateTime neuerWert = DateTime.Parse(wert, CultureInfo.GetCultureInfo("de-DE"));
                        return AnyType.Erzeuge(Datum.Erzeuge(neuerWert.Year, neuerWert.Month, neuerWert.Day));
                    }
                    catch (Exception e) { string syserr = e.Message; }
                    break;

                case eTyp.Zahl:
                    try
                    {
                        if (allowAsterisk && wert.Trim().Equals("*"))
                            return AnyType.Erzeuge(defNull ? 0.0d : isMax ? double.MaxValue : double.MinValue);

                        // Commas become dots and the text is parsed with en-US and
                        // NumberStyles.Float. Example: "1,5" gives 1.5, while "1.234,5" becomes
                        // "1.234.5" and fails.
                        CultureInfo ci = new CultureInfo("en-US");
                        return AnyType.Erzeuge(Double.Parse(wert.Replace(",", "."), NumberStyles.Float, ci));
                    }
                    catch (Exception e) { string syserr = e.Message; }
                    break;

                case eTyp.Kommazahl:
                    try
                    {
                        if (allowAsterisk && wert.Trim().Equals("*"))
                            return AnyType.Erzeuge(defNull ? 0.0f : isMax ? float.MaxValue : float.MinValue);

                        CultureInfo ci = new CultureInfo("en-US");
                        // Parsed as double and then narrowed to float, so large values can lose
                        // precision.
                        return AnyType.Erzeuge((float)Double.Parse(wert.Replace(",", "."), NumberStyles.Float, ci));
                    }
                    catch (Exception e) { string syserr = e.Message; }
                    break;

                case eTyp.Ganzzahl:
                    try
                    {
                        if (allowAsterisk && wert.Trim().Equals("*"))
                            return AnyType.Erzeuge(defNull ? 0 : isMax ? Int32.MaxValue : Int32.MinValue);

                        // Parsed with the current culture. "*" only converts when allowAsterisk is
                        // set.
                        return AnyType.Erzeuge(Int32.Parse(wert));
                    }
                    catch (Exception e) { string syserr = e.Message; }
                    break;

                case eTyp.LangeGanzzahl:
                    try
                    {
                        // The asterisk yields a ulong (0 or UInt64.MaxValue), whereas typed digits
                        // yield a long.
                        if (allowAsterisk && wert.Trim().Equals("*"))
                            return AnyType.Erzeuge(defNull ? (ulong)0 : isMax ? UInt64.MaxValue : (ulong)0);

                        return AnyType.Erzeuge(Int64.Parse(wert));
                    }
                    catch (Exception e) { string syserr = e.Message; }
                    break;

                case eTyp.ZEICHENKETTE:
                    try
                    {
                        // Surrounding quotes are stripped and no wrapping is requested. Example:
                        // "ab" with quotes gives ab. A lone quote character makes Substring throw,
                        // and the input ends as invalid.
                        if (wert.StartsWith("\"") && wert.EndsWith("\""))
                            return AnyType.Erzeuge(wert.Substring(1, wert.Length - 2));

                        // Unquoted non-empty text asks the caller to display it in quotes. Empty
                        // text is stored as empty without quotes.
                        wrapString = wert.Length > 0;
                        return AnyType.Erzeuge(wert);
                    }
                    catch (Exception e) { string syserr = e.Message; }
                    break;

                case eTyp.Text:
                    try
                    {
                        if (wert.StartsWith("\"") && wert.EndsWith("\""))
                            return AnyType.Erzeuge(wert.Substring(1, wert.Length - 2));

                        wrapString = wert.Length > 0;
                        return AnyType.Erzeuge(wert);
                    }
                    catch (Exception e) { string syserr = e.Message; }
                    break;

                default :
                    // Types without a conversion show a message naming the attribute or setting
                    // and then fall through to the invalid result.
                    OKSTRAWerkzeug.MessageBoxShow("Die Eigenschaft " + (editiertesAttribut != null ? editiertesAttribut.GibName() : editierteSetzung.Text) + " kann nicht verändert werden.", "Meldung", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, DialogResult.No);
                    break;
            }

            valid = false;
            return AnyType.Erzeuge(null);
        }


        /// <summary>
        /// Validates the edited Fachobjekt and shows its messages. The logger returned by
        /// registering a text-buffer logger is kept in std; the buffer collects what IstGueltig
        /// reports. The collected text is forwarded to std as a warning, and std is registered
        /// again. Messages are shown with their "Validieren: " prefix removed. Returns false only
        /// for objects that are not Fachobjekt.
        /// </summary>
        private bool PrüfeWert()
        {
            if (!istFachobjekt)
                return false;

            Ausgabe ausgabe = Textpuffer.Erzeuge().GibAusgabe();
            Protokollant std = Oklabi_NET.Umgebung.Registriere(TextpufferProtokollant.Erzeuge(ausgabe));

            editiertesObjekt.IstGueltig();

            string mld = (ausgabe as TextpufferAusgabe).GibPuffer();

            if (mld.Length > 0 && std != null)
                std.Melde(-1, mld, eMeldTyp.WARNUNG);
            std = Oklabi_NET.Umgebung.Registriere(std);

            if (mld.Length > 0)
                Fehlermeldung.Information("Die Prüfung ergab folgende Meldungen:\n\n" + mld.Replace("Validieren: ", ""));

            return true;
        }


		protected void Information(string meldung)
		{
			NavigatorFormTopMost.Entferne(this);
			Fehlermeldung.Information(meldung);
		}

		/// <summary>
		/// Click handler of the hidden accept button, reached by Enter. The result of Schließe is
		/// not used.
		/// </summary>
		private void Übernimm(object sender, EventArgs e)
		{
			Schließe();
		}
    }
}
