/*
 * Keeps one navigator window per process that shows either a set of data objects or one profile as
 * a tree with a property list, and opens in-place editors on list rows. Static accessors and
 * static events let other forms query the window and push attribute or profile changes into it
 * without holding a reference. The private constructor subscribes the instance's handlers, and
 * SchließeNavigator unsubscribes them, destroys cached data stores and drops the instance. All
 * Öffne overloads show the form once, guarded by geöffnet, and then rebuild through
 * InitialisiereDarstellung. EditiereWert chooses the editor control and its read-only state from
 * the row's entry, role and data type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
    /// <summary>
    ///   Der Navigator zeigt ein Oklabi-Fachobjekt (Anzeige in einem Baum, die eine dreidimensionale Struktur zeigt)
    ///  und dient dem Editieren/Neuaufbau des angezeigten Fachobjekts.
    ///  Darüberhinaus dient der Navigator zum Editieren von Profilen
    /// </summary>
    /// <remarks> nicht thread-save </remarks>
    public partial class Navigator : ExplorerDialog
    {
        /// <summary>
        /// The single instance: GibNavigator creates it on first use and SchließeNavigator sets it
        /// back to null; every static member checks it for null first.
        /// </summary>
        private static Navigator navigatorSingleton;
        /// <summary>
        /// Fixed en-US culture, independent of the user's regional settings.
        /// </summary>
        private static CultureInfo MyCultureInfo =
            new CultureInfo("en-US");
        /// <summary>
        /// Set to true the first time the form is shown by an Öffne overload or ZeigeDialog; while
        /// false, Öffne shows the form instead of only adding to or redrawing the current content.
        /// </summary>
        private bool geöffnet = false;
        /// <summary>
        /// True when a profile rather than data objects is shown; it selects the window-title
        /// prefix and decides which list ErzeugeNeu redraws.
        /// </summary>
        private bool schemaMode = false;
        private bool profilGeändert = false;
        private bool bAllowAddOns = true;
        /// <summary>
        /// Backing field of ProfilEditieren; the parameterless Öffne writes it directly, so the
        /// menu updates in the property setter do not run there.
        /// </summary>
        private bool bAllowProfileEdit = false;
        private bool bShowSrsFbvNodes = false;
        private bool bLookupProfile = true;
        private bool bProfClose = true;
        private string extendText = "... beliebige weitere Einträge";
        private string knotenCaption = "weitere Elemente zeigen";
        private System.Drawing.Color inactiveColor = System.Drawing.Color.FromArgb(153, 153, 153);
        private System.Drawing.Color kardColor = System.Drawing.Color.FromArgb(0, 128, 255);
        private System.Drawing.Color addedColor = System.Drawing.Color.FromArgb(0, 204, 0);
        private System.Drawing.Color deletedColor = System.Drawing.Color.FromArgb(255, 153, 10);
        /// <summary>
        /// Data objects shown in object mode; ZeigeDialog refills it without duplicates, ErzeugeNeu
        /// redraws from it, and EditierteObjekte hands out this same list instance.
        /// </summary>
        private ArrayList objektListe;
        /// <summary>
        /// In profile mode, holds the one profile given to Öffne(Profil), or is empty when that
        /// profile was null; EditiertesProfil reads its first element.
        /// </summary>
        private ArrayList profile = null;
        /// <summary>
        /// Reset to null whenever Öffne(Profil) receives a profile that differs from the one
        /// already held.
        /// </summary>
        private SortedList profilListe = null;
        private OKSTRAWerkzeug tool = null;
        private Hashtable oaGültigkeit;
        private Hashtable oaSchemaNodes;
        /// <summary>
        /// Backing field of Version; setting it through the property also rewrites the window
        /// title.
        /// </summary>
        private Oklabi_NET.Version version;
        List<System.Windows.Forms.TreeNode> keyTableList;
        /// <summary>
        /// Datenbestände zu den Fachobjekten, sofern noch nicht im Arbeitsverzeichnis
        /// </summary>
        private Hashtable Datenbestände;
        /// <summary>
        /// Anker der Datenbestände zu den Fachobjekten, sofern noch nicht im Arbeitsverzeichnis
        /// </summary>
        private Hashtable Fachobjekte;
        private System.Windows.Forms.MenuItem kontextMenuNeu;
        private System.Windows.Forms.MenuItem kontextMenuNeuFläche;
        private System.Windows.Forms.MenuItem kontextMenuNeuPunkt;
        private System.Windows.Forms.MenuItem menuItemPunktDummy;
        private System.Windows.Forms.MenuItem menuItemLinieDummy;
        private System.Windows.Forms.MenuItem kontextMenuNeuRelation;
        private System.Windows.Forms.MenuItem menuItemRelationDummy;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.MenuItem kontextMenuLöscheRelation;
        private System.Windows.Forms.MenuItem kontextMenuLöscheObjekt;
        private System.Windows.Forms.MenuItem kontextMenuGeheDorthin;
        private System.Windows.Forms.MenuItem kontextMenuNeuLinie;
        private System.Windows.Forms.ColumnHeader navigatorSpalte2;
        private System.Windows.Forms.MenuItem kontextMenuSetzeZurück;
        private System.Windows.Forms.MenuItem kontextMenuSchemaToggle;
        private System.Windows.Forms.MenuItem kontextMenuOaToggle;
        private System.Windows.Forms.MenuItem kontextMenuSrsRemove;
        private System.Windows.Forms.MenuItem kontextMenuFbvRemove;
        private System.Windows.Forms.MenuItem kontextMenuKtToggle;
        private System.Windows.Forms.MenuItem kontextMenuKtRemove;
        private System.Windows.Forms.MenuItem kontextMenuKtAdd;
        private System.Windows.Forms.MenuItem kontextMenuKtClose;
        private System.Windows.Forms.ToolStripMenuItem dateiToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem entladenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem entleerenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem schliessenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ansichtToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem herkunftAnzeigenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem künstlicheEigenschaftenAnzeigenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem leereKnotenImBaumZeigenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem leereEinträgeInListeZeigenToolStripMenuItem;
        private System.Windows.Forms.ToolStripTextBox toolStripBlockTextBox;
        private System.Windows.Forms.ToolStripMenuItem inverseRelationenAnzeigenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem speichernToolStripMenuItem;
        private System.Windows.Forms.MenuItem kontextMenuExportiere;
        private ToolStripMenuItem öffnenToolStripMenuItem;
        private ToolStripMenuItem hilfeToolStripMenuItem;
        private ToolStripMenuItem hilfeAnzeigenToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem protokollAnzeigenToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem infoToolStripMenuItem;
        private ToolStripMenuItem profildateiToolStripMenuItem;
        private ToolStripMenuItem bearbeitenToolStripMenuItem;
        private ToolStripMenuItem prüfeToolStripMenuItem;
        private ToolStripMenuItem nächstePositionToolStripMenuItem;
        private ToolStripMenuItem zumAnfangToolStripMenuItem;
        private ToolStripMenuItem vorherigePositionToolStripMenuItem;
        private ToolStripMenuItem beendenToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem datentypenErgänzenToolStripMenuItem;
        private ToolStripMenuItem schlüsseltabellenErgänzenToolStripMenuItem;
        private ToolStripMenuItem fileOpenToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        /// <summary>
        /// The one active in-place editor: EditiereWert closes the previous one before choosing a
        /// new one, and SchließeEditierfeld closes it when another dialog is activated.
        /// </summary>
        private EditierFeld editBox;
        private ToolStripMenuItem openOkstraWerkzeug;
        /// <summary>
        /// Builds the form on first access; after SchließeNavigator has cleared the instance, the
        /// next call creates a fresh form, and its constructor subscribes the event handlers again.
        /// </summary>
        public static Navigator GibNavigator
        {
            get
            {
                if (navigatorSingleton == null)
                {
                    navigatorSingleton = new Navigator();
                }
                return navigatorSingleton;
            }
        }
        public static bool IstGeöffnet
        {
            get
            { // Wert kann noch false sein, wenn Singleton schon erzeugt wurde
                // False when no instance exists, and also for an instance from GibNavigator that
                // no Öffne overload has shown yet.
                return (navigatorSingleton != null && navigatorSingleton.geöffnet);
            }
        }
        public static ArrayList EditierteObjekte
        {
            get
            {
                // Hands out the live list, so changes made by callers affect the display; without
                // an instance, each call returns a new empty list and changes to it go nowhere.
                return (navigatorSingleton != null) ? navigatorSingleton.objektListe : new ArrayList();
            }
        }
        public static Profil EditiertesProfil
        {
            get
            {
                // The exact-type comparison accepts only an element whose runtime type is Profil
                // itself, not a derived type; an empty or missing list gives null.
                return (navigatorSingleton != null
                    && navigatorSingleton.profile != null
                    && navigatorSingleton.profile.Count > 0
                    && navigatorSingleton.profile[0].GetType() == typeof(Profil))
                    ? (Profil)navigatorSingleton.profile[0] : null;
            }
        }
        public Oklabi_NET.Version Version
        {
            get
            {
                return version;
            }
            set
            {
                // The title reads the mode from the singleton, not from this: for example, in
                // schema mode with model name "M" and version text "2" it becomes "Profilnavigator
                // (M Version 2)", otherwise "Navigator (M Version 2)"; a null version gives
                // "Navigator ( Version ???)".
                version = value;
                Text = (navigatorSingleton.schemaMode ? "Profiln" : "N") + "avigator ("
                    + (version != null ? version.GibFachdatenmodell().GibName() : "")
                    + " Version " + (version != null ? version.GibText() : "???") + ")";
            }
        }
        /// <summary>
        /// Replaces the part of the title before the first " (" with the given name and keeps the
        /// version suffix: "Navigator (M Version 2)" with name "Abc" becomes "Abc (M Version 2)",
        /// or "Profil Abc (M Version 2)" in schema mode. A null or blank name, or a title without "
        /// (" after its first character, leaves the title unchanged.
        /// </summary>
        public void SetzeNamen(String name)
        {
            if (name != null && name.Trim().Length > 0)
            {
                int index = Text.IndexOf(" (");
                if (index > 0)
                {
                    if (schemaMode)
                        Text = "Profil " + name + Text.Substring(index);
                    else
                        Text = name + Text.Substring(index);
                }
            }
        }
        /// <summary>
        ///   erzeugt die Darstellung des entsprechenden Fachobjekts oder des Profils neu
        /// </summary>
        public static void ErzeugeNeu()
        {
            // Does nothing without an instance; in object mode it always redraws objektListe,
            // while in profile mode it acts only while profile editing is allowed.
            if (navigatorSingleton != null)
            {
                if (!navigatorSingleton.schemaMode)
                    // Objekt-Modus
                    navigatorSingleton.InitialisiereDarstellung(navigatorSingleton.objektListe, null, null);
                else
                {
                    if (navigatorSingleton.ProfilEditieren)
                    { // kein Editieren eines geprüften Schemas
                        // The wait cursor is switched on for the rebuild and off afterwards, and
                        // the second status text is cleared.
                        ZeigeWarteCursor(navigatorSingleton, true);
                        if (!navigatorSingleton.ProfilEditieren)
                        {
                            if (navigatorSingleton.tool != null &&
                                !navigatorSingleton.tool.ZeigeHerkunft)
                                navigatorSingleton.toggleHerkunft(navigatorSingleton.explorerDialogBaum.Nodes, false); // "entfärben"
                            else
                                navigatorSingleton.toggleHerkunft(navigatorSingleton.explorerDialogBaum.Nodes, true);
                            navigatorSingleton.FrischeRegisterAuf(navigatorSingleton.explorerDialogBaum.SelectedNode);
                        }
                        else
                            navigatorSingleton.InitialisiereDarstellung(navigatorSingleton.profile, null, null);
                        ZeigeWarteCursor(navigatorSingleton, false);
                        navigatorSingleton.ZeigeStatustext2("");
                    }
                }
            }
        }
        /// <summary>
        /// Acts only while profile editing is allowed; it empties the list and the tree but keeps
        /// objektListe and profile, so ErzeugeNeu can draw them again.
        /// </summary>
        public static void Leere()
        {
            if (navigatorSingleton != null
                && navigatorSingleton.ProfilEditieren)
            { // kein Editieren eines geprüften Schemas
                navigatorSingleton.explorerDialogRegister.Items.Clear();
                navigatorSingleton.explorerDialogBaum.Nodes.Clear();
                navigatorSingleton.ZeigeStatustext2("");
            }
        }
        /// <summary>
        /// Both events are static, so a subscribed instance method stays referenced until
        /// SchließeNavigator removes it; the constructor subscribes RegistriereÄnderung to both.
        /// </summary>
#if DOPPELTE_EREIGNISTYPEN // Doppelt in Navigator.Profilpruefung.cs; gebaut wird jene Fassung, die die Aufrufer verwenden.
        public delegate void AttributGeändert(object sender, AttributGeändertEventArgs e);
#endif
        public static event AttributGeändert OnAttributGeändert;
        /// <summary>
        /// Carries the changed attribute schema and its new value; the sender of the event is the
        /// data object that owns the attribute.
        /// </summary>
#if DOPPELTE_EREIGNISTYPEN // Doppelt in Navigator.Profilpruefung.cs; gebaut wird jene Fassung, die die Aufrufer verwenden.
        public class AttributGeändertEventArgs : EventArgs
        {
            public AttributGeändertEventArgs(Eigenschaft att, AnyType wert)
            {
                attribut = att;
                this.wert = wert;
            }
            protected Eigenschaft attribut;
            protected AnyType wert = null;
            public Eigenschaft Attribut
            {
                get
                {
                    return attribut;
                }
            }
            public AnyType Wert
            {
                get
                {
                    return wert;
                }
            }
        }
#endif
        /// <summary>
        ///   Gibt das editieren von Objekt-Attributen in den Navigator rein
        /// </summary>
        /// <param name="obj">Das Fachobjekt, dessen Attribut verändert wird</param>
        /// <param name="att">Die Eigenschaft, die verändert wird</param>
        /// <param name="wert">Der (neue) Wert der Eigenschaft</param>
        public static void SendeAttributEreignis(Fachobjekt obj, Eigenschaft att, AnyType wert)
        {
            // With no subscriber the call does nothing; the navigator's own RegistriereÄnderung is
            // subscribed only between its construction and SchließeNavigator.
            if (OnAttributGeändert != null)
            {
                OnAttributGeändert(obj, new AttributGeändertEventArgs(att, wert));
            }
        }
#if DOPPELTE_EREIGNISTYPEN // Doppelt in Navigator.Profilpruefung.cs; gebaut wird jene Fassung, die die Aufrufer verwenden.
        public delegate void WertGeändert(object sender, WertGeändertEventArgs e);
#endif
        public static event WertGeändert OnWertGeändert;
        /// <summary>
        /// Carries a new value, an old value and the role of the changed profile entry; the
        /// one-argument and role constructors set the old value to an empty string, and the
        /// two-value constructor leaves the role at Unbekannt.
        /// </summary>
#if DOPPELTE_EREIGNISTYPEN // Doppelt in Navigator.Profilpruefung.cs; gebaut wird jene Fassung, die die Aufrufer verwenden.
        public class WertGeändertEventArgs : EventArgs
        {
            public WertGeändertEventArgs(Object wert, Object alt)
            {
                this.wert = wert;
                this.alt = alt;
            }
            public WertGeändertEventArgs(Object wert)
            {
                changeRole = EintragArt.Unbekannt;
                this.wert = wert;
                this.alt = "";
            }
            public WertGeändertEventArgs(EintragArt typ, Object wert)
            {
                changeRole = typ;
                this.wert = wert;
                this.alt = "";
            }
            protected EintragArt changeRole = EintragArt.Unbekannt;
            protected Object wert;
            protected Object alt;
            public EintragArt WertTyp
            {
                get
                {
                    return changeRole;
                }
            }
            public Object NeuerWert
            {
                get
                {
                    return wert;
                }
            }
            public Object AlterWert
            {
                get
                {
                    return alt;
                }
            }
        }
#endif
        /// <summary>
        ///   Gibt das editieren von Profil-Daten in den Navigator rein
        /// </summary>
        /// <param name="obj">Das editierte ProfilEintrag</param>
        /// <param name="wert">Der neue Wert des Eintrags</param>
        public static void SendeProfilEreignis(ProfilEintrag obj, string wert)
        {
            // Sends only the new value, so receivers see role Unbekannt and an empty old value.
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(wert));
            }
        }
        /// <summary>
        ///   Gibt das editieren von Profil-Daten in den Navigator rein
        /// </summary>
        /// <param name="obj">Das editierte ProfilEintrag</param>
        /// <param name="typ">Die Art der Änderung (einschränken/erweitern)</param>
        /// <param name="wert">Der neue Wert des Eintrags</param>
        public static void SendeProfilEreignis(ProfilEintrag obj, EintragArt typ, int wert)
        {
            if (OnWertGeändert != null)
            {
                // Sends the role, for example a minimum or maximum cardinality, together with the
                // integer value.
                OnWertGeändert(obj, new WertGeändertEventArgs(typ, wert));
            }
        }
        /// <summary>
        ///   Gibt das editieren von Profil-Daten in den Navigator rein
        /// </summary>
        /// <param name="obj">Das editierte ProfilEintrag</param>
        /// <param name="alt">Der alte Wert des Eintrags</param>
        /// <param name="wert">Der neue Wert des Eintrags</param>
        public static void SendeProfilEreignis(ProfilEintrag obj, string alt, string wert)
        {
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(alt, wert));
            }
        }
        /// <summary>
        /// The typed overloads differ only in the value type, which reaches the event args boxed as
        /// object.
        /// </summary>
        public static void SendeProfilEreignis(ProfilEintrag obj, string alt, int wert)
        {
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(alt, wert));
            }
        }
        public static void SendeProfilEreignis(ProfilEintrag obj, string alt, float wert)
        {
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(alt, wert));
            }
        }
        public static void SendeProfilEreignis(ProfilEintrag obj, string alt, double wert)
        {
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(alt, wert));
            }
        }
        public static void SendeProfilEreignis(ProfilEintrag obj, string alt, long wert)
        {
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(alt, wert));
            }
        }
        public static void SendeProfilEreignis(ProfilEintrag obj, string alt, bool wert)
        {
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(alt, wert));
            }
        }
        public static void SendeProfilEreignis(ProfilEintrag obj, string alt, Verweistyp wert)
        {
            if (OnWertGeändert != null)
            {
                OnWertGeändert(obj, new WertGeändertEventArgs(alt, wert));
            }
        }
        /// <summary>
        ///   Schließt den Navigator-Dialog. Der Navigator muss nun
        ///  über die Öffnen-Methode normal wieder geöffnet werden.
        /// </summary>
        /// <param name="schließe">
        ///   falls true, wird zusätzlich der Navigator-Dialog geschlossen
        /// </param>
        public static void SchließeNavigator(bool schließe)
        {
            if (navigatorSingleton != null)
            {
                // Removing a newly built delegate works because delegate removal matches by target
                // instance and method, so exactly the handlers added in the constructor are
                // detached.
                NavigatorForm.OnDialogAktiviert -=
                    new NavigatorForm.DialogAktiviert(navigatorSingleton.SchließeEditierfeld);
                OnAttributGeändert -=
                    new Navigator.AttributGeändert(navigatorSingleton.RegistriereÄnderung);
                OnWertGeändert -=
                    new Navigator.WertGeändert(navigatorSingleton.RegistriereÄnderung);
                // Closing the form is optional; in both cases the data stores are destroyed and
                // the instance is dropped, so the next GibNavigator call builds a new form.
                if (schließe)
                    navigatorSingleton.Close();
                if (navigatorSingleton != null)
                {
                    navigatorSingleton.BeseitigeDatenbestände();
                    navigatorSingleton = null;
                }
            }
        }
        /// <summary>
        ///  Vernichtet die Datenbestände
        /// </summary>
        private void BeseitigeDatenbestände()
        {
            // Calls Vernichte on every non-null value of the table, then empties it and sets it to
            // null, so a second call does nothing; it reads the table through the singleton, which
            // is this instance when called from SchließeNavigator.
            if (Datenbestände != null)
            {
                System.Collections.IDictionaryEnumerator enumerator =
                    navigatorSingleton.Datenbestände.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Datenbestand datenbestand = (Datenbestand)enumerator.Value;
                    if (datenbestand != null)
                    {
                        datenbestand.Vernichte();
                    }
                }
                Datenbestände.Clear();
                Datenbestände = null;
            }
        }
        /// <summary>
        ///   frischt die gerade angezeigten Fachobjekte frisch auf
        /// </summary>
        /// <remarks>
        ///   Falls der Navigator geschlossen oder noch nicht initialisiert ist, passiert nichts
        /// </remarks>
        public static void FrischeAuf()
        {
            // Does nothing without an instance; only the property list of the selected node is
            // refreshed, the tree itself is not rebuilt.
            if (navigatorSingleton == null)
                return;
            navigatorSingleton.FrischeRegisterAuf(navigatorSingleton.explorerDialogBaum.SelectedNode);
        }
        public OKSTRAWerkzeug Tool
        {
            get
            {
                return tool;
            }
            set
            {
                tool = value;
                // The view, edit and help menus follow IstProfilEditor; assigning null leaves
                // their visibility as it was.
                if (tool != null)
                {
                    ansichtToolStripMenuItem.Visible = tool.IstProfilEditor;
                    bearbeitenToolStripMenuItem.Visible = tool.IstProfilEditor;
                    hilfeToolStripMenuItem.Visible = tool.IstProfilEditor;
                }
            }
        }
        /// <summary>
        ///   Öffnet den Navigator-Dialog, einschließlich eines Fachobjekts. Der Navigator muss nun
        ///  über die Öffnen-Methode normal wieder geöffnet werden.
        /// </summary>
        public void Öffne(Fachobjekt fObj)
        {
            // Forwards with select set to true and lookup set to false.
            Öffne(true, fObj);
        }
        public void Öffne(Oklabi_NET.Profil profil)
        {
            // Switches the singleton into schema mode before anything else, even when profil is
            // null.
            navigatorSingleton.schemaMode = true;
            // Compares with Equals against the profile held so far, so reopening the same profile
            // keeps profilListe.
            if (profile != null &&
                profile.Count > 0 &&
                !profile[0].Equals(profil))
                profilListe = null;
            if (profil != null)
            {
                profile = new System.Collections.ArrayList(1);
                profile.Add(profil);
                // Version must be set before SetzeNamen, because SetzeNamen only rewrites a title
                // that already contains the " (" suffix written by the Version setter.
                Version = profil.GibVersion();
                SetzeNamen(profil.GibName());
                ansichtToolStripMenuItem.Visible = true;
                hilfeToolStripMenuItem.Visible = true;
            }
            else
                profile = new System.Collections.ArrayList();
            // Öffne(ArrayList) shows the form if needed and builds the tree from the one-element
            // or empty list.
            Öffne(profile);
        }
        /// <summary>
        ///   wenn auf true gesetzt, können Profile im Schema-Modus editiert werden
        ///  (sollten auf false gesetzt werden, wenn das Profil bereits geprüft wurde)
        /// </summary>
        public bool ProfilEditieren
        {
            get
            {
                return bAllowProfileEdit;
            }
            set
            {
                // Editing enables the open, save and end menus and hides the three view options
                // for empty entries, empty nodes and inverse relations; turning editing off
                // reverses them.
                bAllowProfileEdit = value;
                fileOpenToolStripMenuItem.Enabled = bAllowProfileEdit;
                fileOpenToolStripMenuItem.Visible = bAllowProfileEdit;
                speichernToolStripMenuItem.Enabled = bAllowProfileEdit;
                beendenToolStripMenuItem.Enabled = bAllowProfileEdit;
                leereEinträgeInListeZeigenToolStripMenuItem.Visible = !bAllowProfileEdit;
                leereKnotenImBaumZeigenToolStripMenuItem.Visible = !bAllowProfileEdit;
                inverseRelationenAnzeigenToolStripMenuItem.Visible = !bAllowProfileEdit;
                // When editing is switched on, the tool is set to show empty relations and empty
                // entries, with both changes made between raising and lowering its
                // UnterdrückeNeuaufbau flag; switching editing off leaves the tool's flags
                // unchanged.
                if (tool != null && bAllowProfileEdit)
                {
                    tool.UnterdrückeNeuaufbau = true;
                    tool.ZeigeLeereRelationenBaum = true;
                    tool.ZeigeLeereEinträgeListe = true;
                    tool.UnterdrückeNeuaufbau = false;
                }
            }
        }
        /// <summary>
        ///   wenn auf true gesetzt, ist das aktuell editierte Profil verändert worden
        /// </summary>
        public bool ProfilGeändert
        {
            get
            {
                return profilGeändert;
            }
            set
            {
                profilGeändert = value;
                // Only the first change after a check marks the check nodes (marker 2), because
                // bGeändertNachPrüfung is then set to true; setting the property to false does not
                // reset that flag.
                if (profilGeändert)
                {
                    if (!bGeändertNachPrüfung &&
                        prüfKnoten != null)
                        MarkiereKnoten(prüfKnoten, 2);
                    bGeändertNachPrüfung = true;
                }
            }
        }
        /// <summary>
        ///   Öffnet den Navigator-Dialog
        /// </summary>
        /// <param name="select">
        ///   falls der Navigator noch geschlossen ist, wird er geöffnet.
        ///   (true bei Fachobjekten, false bei Datenbeständen)
        /// </param>
        /// <param name="fObj">Das anzuzeigende Fachobjekt</param>
        public void Öffne(bool select, Fachobjekt fObj)
        {
            Öffne(select, fObj, false);
        }
        /// <summary>
        ///   Öffnet den Navigator-Dialog
        /// </summary>
        /// <param name="select">
        ///   falls der Navigator noch geschlossen ist, wird er geöffnet.
        ///   (true bei Fachobjekten, false bei Datenbeständen)
        /// </param>
        /// <param name="fObj">Das anzuzeigende Fachobjekt</param>
        public void Öffne(bool select, Fachobjekt fObj, bool lookup)
        {
            // If the form was never shown, it is shown with this object alone and select and
            // lookup have no effect; otherwise the object is added to those already displayed.
            if (!geöffnet)
            {
                ZeigeDialog(new Fachobjekt[] { fObj });
            }
            else
            {
                // zur Liste der bisher angezeigten Objekte hinzufügen
                FügeObjektHinzu(select, fObj, lookup);
            }
        }
        /// <summary>
        ///   öffnet den Navigator-Dialog mit einer Liste von gewünschten Fachtypen
        /// </summary>
        /// <param name="fObj">die anzuzeigenden Fachobjekte</param>
        public void Öffne(Fachobjekt[] fObj)
        {
            // Replaces the displayed objects instead of adding to them.
            ZeigeDialog(fObj);
        }
        /// <summary>
        ///   öffnet den Navigator-Dialog in "textlosem" Zustand
        /// </summary>
        public void Öffne()
        {
            // Runs only once per instance; for a profile editor it sets up schema mode, clears the
            // column captions and hides implicit content before the first show.
            if (!geöffnet)
            {
                if (Tool != null && Tool.IstProfilEditor)
                {
                    schemaMode = true;
                    bAllowProfileEdit = true;
                    Text = "OKSTRA-Profileditor";
                    explorerDialogSpalte1.Text = "";
                    navigatorSpalte2.Text = "";
                    öffnenToolStripMenuItem.Enabled = true;
                    öffnenToolStripMenuItem.Visible = true;
                    tool.ZeigeImplizit = false;
                }
                geöffnet = true;
                base.Show();
                // The chosen profile is opened after base.Show, so the Öffne(ArrayList) reached
                // from Öffne(Profil) finds geöffnet already true and does not show the form a
                // second time.
                if (Tool != null && Tool.IstProfilEditor && Tool.GewähltesProfil != null)
                {
                    BringToFront();
                    Öffne(Tool.GewähltesProfil);
                }
            }
        }
        /// <summary>
        ///   öffnet den Navigator-Dialog
        /// </summary>
        /// <param name="fList">die anzuzeigenden Fachobjekte</param>
        public void Öffne(ArrayList fList)
        {
            // A null list is ignored entirely and the form is not shown.
            if (fList != null)
            {
                if (!geöffnet)
                {
                    geöffnet = true;
                    base.Show();
                }
                InitialisiereDarstellung(fList, null, null);
            }
        }
        /// <summary>
        ///   öffnet den Navigator-Dialog
        /// </summary>
        /// <param name="fTable">Anker der anzuzeigenden Fachobjekte</param>
        public void Öffne(Hashtable fTable)
        {
            // Only keys that are data objects are displayed and the values are ignored; a table
            // without such keys still shows the form, with an empty tree.
            if (fTable != null)
            {
                ArrayList fList = new ArrayList();
                System.Collections.IDictionaryEnumerator iter = fTable.GetEnumerator();
                while (iter.MoveNext())
                {
                    if (NavigatorObjekt.PrüfeTyp(iter.Key, typeof(Fachobjekt)))
                    {
                        fList.Add(iter.Key);
                    }
                }
                if (!geöffnet)
                {
                    geöffnet = true;
                    base.Show();
                }
                InitialisiereDarstellung(fList, null, null);
            }
        }
        private bool bAllowProtected = true;
        /// <summary>
        /// Opens an in-place editor for the single selected row of the property list: it unwraps
        /// profile entries from the row and from the selected node, derives the data type and
        /// read-only state, chooses a text, drop-down or date editor by node kind and row caption,
        /// then configures and opens it.
        /// </summary>
        private void EditiereWert(object sender, EventArgs e)
        {
            Zeige(sender, e);
            // Nothing happens unless the list has the focus and exactly one row is selected.
            if (explorerDialogRegister.Focused &&
                explorerDialogRegister.SelectedItems.Count == 1)
            {
                ListViewItem tvItem = explorerDialogRegister.SelectedItems[0];
                if (tvItem != null)
                {
                    ProfilEintrag prEintrag = null;
                    EintragArt changeRole = EintragArt.Unbekannt;
                    Object entry = tvItem.Tag;
                    // A row tag wrapped in a ProfilEintrag carries the real entry and its role,
                    // such as KardMin or KardMax, which decides the editor below.
                    if (NavigatorObjekt.PrüfeTyp(entry, typeof(ProfilEintrag)))
                    {
                        prEintrag = entry as ProfilEintrag;
                        entry = prEintrag.Eintrag;
                        changeRole = prEintrag.Typ;
                    }
                    ProfilEintrag prEintragKnoten = null;
                    Object node = explorerDialogBaum.SelectedNode.Tag;
                    // The selected node may also be wrapped; its inner entry decides whether the
                    // node is treated as a data object or as an attribute schema.
                    if (NavigatorObjekt.PrüfeTyp(node, typeof(ProfilEintrag)))
                    {
                        prEintragKnoten = node as ProfilEintrag;
                        node = prEintragKnoten.Eintrag;
                    }
                    if (NavigatorObjekt.PrüfeTyp(entry, typeof(Eigenschaft))
                        || NavigatorObjekt.PrüfeTyp(entry, typeof(ProfilEintrag))
                        || NavigatorObjekt.PrüfeTyp(entry, typeof(Oklabi_NET.Profil)))
                    {
                        tvItem.EnsureVisible();
                        Fachobjekt fObj = null;
                        Eigenschaft attSchema = null;
                        eTyp genTyp = eTyp.Unbekannt;
                        bool bIsLangText = false;
                        bool bIsKey = false;
                        Oklabi_NET.Profil aktProfil = EditiertesProfil;
                        bool bReadOnly = false;
                        // The previous editor is closed before a new one is chosen, so at most one
                        // editor is open.
                        if (editBox != null)
                        {
                            editBox.Schließe();
                            editBox = null;
                        }
                        // Profile rows are edited as text and cardinality rows as integers, both
                        // read-only unless profile editing is allowed; any other row is an
                        // attribute schema whose own type applies.
                        if (NavigatorObjekt.PrüfeTyp(entry, typeof(Oklabi_NET.Profil)))
                        {
                            genTyp = eTyp.ZEICHENKETTE;
                            editBox = new Textfeld();
                            bReadOnly = !bAllowProfileEdit;
                        }
                        else if (changeRole == EintragArt.KardMax
                            || changeRole == EintragArt.KardMin)
                        {
                            genTyp = eTyp.Ganzzahl;
                            editBox = new Textfeld();
                            bReadOnly = !bAllowProfileEdit;
                        }
                        else
                        {
                            attSchema = (Eigenschaft)entry;
                            genTyp = attSchema.GibTyp();
                            // For an attribute the read-only state depends on profile editing when
                            // a profile is open, otherwise on the attribute's IstNurLesbar.
                            bReadOnly = aktProfil != null ? !bAllowProfileEdit : 
                                                        attSchema.IstNurLesbar(); // << neue Attribute
                        }
                        if (NavigatorObjekt.PrüfeTyp(node, typeof(Fachobjekt)))
                        {
                            fObj = (Fachobjekt)node;
                            // In key tables both the key attribute and the long-text attribute are
                            // edited as drop-downs and flagged as key or long text; with a profile
                            // open, read-only then follows IstErweiterbar and overrides the
                            // earlier decision.
                            if (fObj.GibObjektart().IstSchluesseltabelle())
                            {
                                if (attSchema.IstKennung())
                                {
                                    bIsKey = true;
                                    genTyp = eTyp.AUFZAEHLUNG;
                                }
                                else if (attSchema.IstLangtext())
                                {
                                    bIsLangText = true;
                                    genTyp = eTyp.AUFZAEHLUNG;
                                }
                                if (aktProfil != null)
                                {
                                    bReadOnly = !fObj.GibObjektart().IstErweiterbar();
                                }
                            }
                            // For a data-object node this switch replaces any editor chosen above;
                            // other types show an information message, leave editBox null, and no
                            // editor opens.
                            switch (genTyp)
                            {
                                case eTyp.AUFZAEHLUNG:
                                    editBox = new Klappbox();
                                    break;
                                case eTyp.Ganzzahl:
                                case eTyp.Zahl:
                                case eTyp.ZEICHENKETTE:
                                case eTyp.Langtext:
                                    editBox = new Textfeld();
                                    break;
                                case eTyp.DATUM:
                                    editBox = new Datumfeld();
                                    break;
                                default:
                                    // keine Besonderheiten
                                    Fehlermeldung.Information("Wert kann nicht editiert werden.");
                                    break;
                            }
                        }
                        else if (NavigatorObjekt.PrüfeTyp(node, typeof(Eigenschaft)))
                        {
                            // A row that carries its own profile entry takes precedence, so the
                            // editor works on that row's entry rather than on the node's.
                            if (prEintrag != null) // Eintrag aus ausgewähltem Knoten nicht beachten
                                prEintragKnoten = null;
                            switch (genTyp)
                            {
                                case eTyp.ZEICHENKETTE:
                                    // The row caption selects the facet: the minimum and maximum
                                    // length are edited as integers and are read-only for
                                    // attributes without variable length, and the pattern row is
                                    // edited as text.
                                    if (tvItem.Text == "maximale Länge"
                                        || tvItem.Text == "minimale Länge")
                                    {
                                        if (!attSchema.HatVariableLaenge())
                                            bReadOnly = true;
                                        editBox = new Textfeld();
                                        genTyp = eTyp.Ganzzahl;
                                    }
                                    else if (tvItem.Text == "Muster")
                                    {
                                        editBox = new Textfeld();
                                    }
                                    break;
                                case eTyp.Ganzzahl:
                                case eTyp.Zahl:
                                case eTyp.Langtext:
                                case eTyp.Enum:
                                    // A caption containing "grenze ausgeschlossen" after its first
                                    // character gets a drop-down, a caption starting with "Wert "
                                    // gets a text field, and one starting with "maximale" gets an
                                    // integer field; other captions add no editor.
                                    if (tvItem.Text.IndexOf("grenze ausgeschlossen") > 0)
                                    {
                                        editBox = new Klappbox();
                                        genTyp = eTyp.BOOLEAN;
                                    }
                                    else if (tvItem.Text.StartsWith("Wert "))
                                    {
                                        editBox = new Textfeld();
                                    }
                                    else if (tvItem.Text.StartsWith("maximale"))
                                    {
                                        editBox = new Textfeld();
                                        genTyp = eTyp.Ganzzahl;
                                    }
                                    break;
                                case eTyp.Assoziation:
                                    // The reference-type row offers exactly these three choices,
                                    // in this order.
                                    if (tvItem.Text == "Verweistyp")
                                    {
                                        editBox = new Klappbox();
                                        ((Klappbox)editBox).Werteliste = new string[]{ "Objektverweis oder Fachkennung",
                                                                                "nur per Objektverweis",
                                                                                "nur per Fachkennung (symbolisch)" };
                                        genTyp = eTyp.ZEICHENKETTE;
                                    }
                                    break;
                            }
                        }
                        if (editBox != null)
                        {
                            // gemeinsame Attributierung für genTyp != eTyp.Unbekannt
                            editBox.Knoten = explorerDialogBaum.SelectedNode;
                            editBox.Feld = tvItem;
                            editBox.Position = 1;
                            editBox.Objekt = fObj;
                            // The entry of the selected node is preferred over the row's entry
                            // unless it was cleared above for a row with its own entry.
                            editBox.Eintrag = (prEintragKnoten != null) ? prEintragKnoten : prEintrag;
                            editBox.EditierterTyp = changeRole;
                            editBox.EintragDatentyp = genTyp;
                            editBox.Attributschema = attSchema;
                            editBox.IstLangtext = bIsLangText;
                            editBox.IstSchlüssel = bIsKey;
                            editBox.Öffne(KannObjektEditieren(editBox.Objekt, editBox.Eintrag) 
                                && !bReadOnly); // Zeile muss ganz am Schluss eingestellt werden
                        }
                    }
                }
            }
        }
        /// <summary>
        ///   prüft, ob die Eigenschaften eines Objektes editiert werden können
        /// </summary>
        /// <param name="obj">das zu prüfende Objekt</param>
        /// <returns>gibt true zurück, falls die Eigenschaften editiert werden können, ansonsten false</returns>
        private bool KannObjektEditieren(OklabiObjekt obj, ProfilEintrag entry)
        {
            // ist der Eintrag ein Fachobjekt?
            if (NavigatorObjekt.PrüfeTyp(obj, typeof(Fachobjekt)))
                return true;
            // andernfalls bei Profil-Modus für den sinnvollen Einträge Editieren zulassen
            return entry != null
                && (NavigatorObjekt.PrüfeTyp(entry.Eintrag, typeof(Oklabi_NET.Profil))
                    || NavigatorObjekt.PrüfeTyp(entry.Eintrag, typeof(Oklabi_NET.Eigenschaft))
                    || NavigatorObjekt.PrüfeTyp(entry.Eintrag, typeof(Oklabi_NET.Objektart)));
        }
        /// <summary>
        /// Private so that instances come only from GibNavigator; the view and help menus stay
        /// hidden until a tool or a profile makes them visible, and the three subscriptions made
        /// here are removed again by SchließeNavigator.
        /// </summary>
        private Navigator()
        {
            InitializeComponent();
            ExplorerDialogNachbehandlung(false);
            dateiToolStripMenuItem.Visible = bAllowAddOns;
            kontextMenuNeu.Visible = bAllowAddOns;
            ZeigeKnoten(blockung);
            ansichtToolStripMenuItem.Visible = false;
            hilfeToolStripMenuItem.Visible = false;
            geöffnet = false;
            objektListe = new ArrayList();
            NavigatorForm.OnDialogAktiviert += new NavigatorForm.DialogAktiviert(SchließeEditierfeld);
            OnAttributGeändert += new Navigator.AttributGeändert(RegistriereÄnderung);
            OnWertGeändert += new Navigator.WertGeändert(RegistriereÄnderung);
            ZeigeStatustext2("Oklabi-Version " + Umgebung.GibOKLABIReleaseVersion());
            ZeigeStatustext("");
        }
        /// <summary>
        ///   zeigt den Navigator-Dialog mit den übergebenen Fachobjekten
        /// </summary>
        /// <param name="fObj">die anzuzeigenden Fachobjekte</param>
        private void ZeigeDialog(Fachobjekt[] fObj)
        {
            // Shows the form if needed and then replaces objektListe; Contains uses Equals, so the
            // input [a, b, a] becomes [a, b]; a null array throws in the foreach.
            if (!geöffnet)
            {
                geöffnet = true;
                base.Show();
            }
            objektListe.Clear();
            foreach (Fachobjekt obj in fObj)
            {
                if (!objektListe.Contains(obj))
                    objektListe.Add(obj);
            }
            InitialisiereDarstellung(objektListe, null, null);
        }
        /// <summary>
        ///   registriert die Änderung an einem Attribut eines Fachobjekts
        /// </summary>
        /// <param name="o">das Objekt, welches das Attribut hat</param>
        /// <param name="e">Eigenschaft und neuer Wert</param>
        private void RegistriereÄnderung(object o, AttributGeändertEventArgs e)
        {
            // Senders that are not data objects are ignored; the value is set by attribute name,
            // and the list is refreshed only when the selected node shows that same object.
            if (NavigatorObjekt.PrüfeTyp(o, typeof(Fachobjekt)))
            {
                try
                {
                    ((Fachobjekt)o).Setze(e.Attribut.GibName(), e.Wert);
                    if (explorerDialogBaum.SelectedNode != null
                        && object.Equals(explorerDialogBaum.SelectedNode.Tag, o))
                    {
                        FrischeRegisterAuf(explorerDialogBaum.SelectedNode);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is reported in a message box, using the library's message text
                    // for Ausnahme and the exception message otherwise; the display is then not
                    // refreshed.
                    string meldung = NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme))
                        ? ((Ausnahme)ex).GibMeldungstext()
                        : ex.Message;
                    OKSTRAWerkzeug.MessageBoxShow("Fehler bei Änderung der Eigenschaft "
                        + e.Attribut.GibName() + " Meldung lautet:" + "\n"
                        + meldung,
                        "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error, DialogResult.No);
                }
            }
        }
        void SchließeEditierfeld(object sender, EventArgs e)
        {
            if (editBox != null)
            {
                // Activations sent by an editor itself, or by a subclass of EditierFeld, are
                // ignored so the open editor is not closed by its own activation; if Schließe
                // returns false, the reference is kept.
                Type senderTyp = sender.GetType();
                if (senderTyp != typeof(EditierFeld)
                    && !senderTyp.IsSubclassOf(typeof(EditierFeld)))
                {
                    if (editBox.Schließe())
                        editBox = null;
                }
            }
        }
        bool bShutup = false;
        bool bUmlModelliert = false;
        TreeNode targetNode = null;
        ListViewItem targetItem = null;
        Hashtable markiertItems = null;
        Fachobjekt targetObject = null;
        /// <summary>
        /// Nodes marked by the ProfilGeändert setter on the first change after a check.
        /// </summary>
        List<TreeNode> prüfKnoten = null;
        List<TreeNode> datentypKnoten = null;
        List<TreeNode> schlüsselKnoten = null;
        List<String> pflichtDatentyp = null;
        Hashtable oaNodeTable = null;
        /// <summary>
        /// Block size handed to ZeigeKnoten by the constructor.
        /// </summary>
        int blockung = 25;
        int nodeIndex = -1;
        /// <summary>
        /// Starts as true, so ProfilGeändert marks prüfKnoten only after this flag has been set
        /// back to false.
        /// </summary>
        bool bGeändertNachPrüfung = true;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList navigatorImageList;
    }
}
