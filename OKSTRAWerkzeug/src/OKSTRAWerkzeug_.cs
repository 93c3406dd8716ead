/*
 * Holds the state of the main tool window and builds it. That state covers DateiAusgabe and
 * DateiProtokollant outputs, two Datenbestand references and a list of data sets, a
 * Fremddatenbestand, progress, cancel and status helpers, a sorted version list, many mode and
 * error flags, profile and batch settings, and the Windows Forms controls for its menus, panels
 * and info box. The class derives from NavigatorForm. All three constructors run the base
 * constructor first and then pass a profile-editor flag and a batch flag to a single Initialisiere
 * call, so every instance is set up along the same path. Only istBatch and kanal are static and so
 * shared by all instances.
 */
using Oklabi_NET;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Windows.Forms;

namespace OKSTRAWerkzeug
{
    public partial class OKSTRAWerkzeug : NavigatorForm
    {
        // Protokolldatei
        private DateiAusgabe log;
        private DateiProtokollant proto;
        /// <summary>
        /// bestand1 and bestand2 are separate references, so two Datenbestand objects can be held
        /// at once. bestandListe is an untyped ArrayList, so its elements must be cast when read.
        /// </summary>
        private Datenbestand bestand1, bestand2;
        ArrayList bestandListe;
        private Fremddatenbestand fremdbestand;
        /// <summary>
        /// Qualified with Oklabi_NET because both imported namespaces define a ProgressBar type.
        /// progressBar1 further down is the Windows Forms control, which is a different type.
        /// </summary>
        private Oklabi_NET.ProgressBar fortschritt;
        private CancelButton cancel;
        private StatusText status;
        /// <summary>
        /// This is a field initializer, and in C# it runs before the NavigatorForm base
        /// constructor, so the list already exists and is empty when any constructor body or
        /// Initialisiere runs. SortedList is untyped and keeps its keys ordered, so every key added
        /// must be comparable with the others.
        /// </summary>
        private SortedList listeVersionen = new SortedList();

        /// <summary>
        /// Flags without an initializer also default to false, so a new instance starts with none
        /// of these states set.
        /// </summary>
        bool abbruch = false;
        bool migrierend = false;
        bool kannOKSTRA = false;
        bool kannCTE = false;
        bool istProfilEditor;
        /// <summary>
        /// Because istBatch is static, its value is shared by every OKSTRAWerkzeug in the process
        /// and outlives any single form, unlike the instance flags above it.
        /// </summary>
        static bool istBatch;

        Objektartliste oaliste;
        Bestandauswahl bsliste;
        WFSAnbindung wfs;
        EinstellungenDialog settings;

        /// <summary>
        /// Batch inputs start as null references until something assigns them. No constructor
        /// assigns them directly.
        /// </summary>
        string batchParameters;
        Profil batchProfil;
        Fortschrittswaechter batchProgress;

        bool checkThis;
        EintragGewählt profil_choice;
        /// <summary>
        /// Among the flags in this group, only profileLesen, bCleanup, wfsEnabled and
        /// bRefreshNavigator start true. All the others start false.
        /// </summary>
        bool profileLesen = true;
        bool bDepending;
        string strProfilDatei;
        string strProfilName;
        bool bAllowProfileEdit;
        /// <summary>
        /// datei, basename and filepart start as empty strings rather than null, so string methods
        /// called on them do not throw before they are assigned.
        /// </summary>
        string datei = "";
        string basename = "";
        string filepart = "";
        bool bCleanup = true;
        bool wfsEnabled = true;
        bool bMovingDomain;
        bool schemaFehlerGemeldet;
        bool profilFehlerGemeldet;
        bool ladeFehlerGemeldet;
        string knotenCaption = "weitere Elemente zeigen";
        int blockung = 25;
        bool bRefreshNavigator = true;
        bool bestandFirst;

        /// <summary>
        /// Designer-style container for components, which starts null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem dateiToolStripMenuItem;
        private ToolStripMenuItem beendenToolStripMenuItem;
        private ToolStripMenuItem bearbeitenToolStripMenuItem;
        private ToolStripMenuItem ansichtToolStripMenuItem;
        private ToolStripMenuItem hilfeToolStripMenuItem;
        private ToolStripMenuItem ladenToolStripMenuItem;
        private ToolStripMenuItem dateiToolStripMenuItem1;
        private ToolStripMenuItem wFSToolStripMenuItem;
        private ToolStripMenuItem navigierenToolStripMenuItem;
        private ToolStripMenuItem prüfenToolStripMenuItem;
        private ToolStripMenuItem grafischDarstellenToolStripMenuItem;
        private ToolStripMenuItem ausgebenToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem migrierenToolStripMenuItem;
        private Panel panelDialog;
        private Panel panelOben;
        private Panel panelUnten;
        private TextBox textBoxMeldungen;
        private Panel panelStatus;
        private System.Windows.Forms.ProgressBar progressBar1;
        private TextBox textBoxStatus;
        private Panel panelStatusLeft;
        private Button buttonStop;
        private ToolStripMenuItem navigatorToolStripMenuItem;
        private ToolStripMenuItem herkunftAnzeigenToolStripMenuItem;
        private ToolStripMenuItem impliziteAttributeToolStripMenuItem;
        private ToolStripMenuItem protokollToolStripMenuItem;
        private ToolStripMenuItem infoToolStripMenuItem;
        private ToolStripMenuItem oKSTRAImWebToolStripMenuItem;
        private ToolStripMenuItem fachbedeutungenToolStripMenuItem;
        private ToolStripMenuItem version16ToolStripMenuItem;
        private ToolStripMenuItem version15ToolStripMenuItem;
        private ToolStripMenuItem version14ToolStripMenuItem;
        private ToolStripMenuItem version13ToolStripMenuItem;
        private ToolStripMenuItem ohneToolStripMenuItem;
        private ToolStripMenuItem okstraVersionToolStripMenuItem;
        private ToolStripMenuItem bekannteFehlerUnterdrückenToolStripMenuItem;
        private ToolStripMenuItem prüfungToolStripMenuItem;
        private ToolStripMenuItem fBAusDateiToolStripMenuItem;
        private ToolStripMenuItem schlüsseltabellenPrüfenToolStripMenuItem;
        private ToolStripMenuItem fehlendeReferenzenInXMLToolStripMenuItem;
        private ToolStripMenuItem immerMeldenToolStripMenuItem;
        private ToolStripMenuItem meldenWennPflichtangabeToolStripMenuItem;
        private ToolStripMenuItem nichtMeldenToolStripMenuItem;
        private ToolStripMenuItem datenbestandToolStripMenuItem;
        private ToolStripMenuItem sVGDateiToolStripMenuItem;
        private ToolStripMenuItem pNGDateiToolStripMenuItem;
        private ToolStripMenuItem statistikToolStripMenuItem;
        private ToolStripMenuItem datenbestandLeerenToolStripMenuItem;
        private ToolStripMenuItem xMLFormatToolStripMenuItem;
        private ToolStripMenuItem cTEFormatToolStripMenuItem;
        private ToolStripMenuItem relationenRekursivVerfolgenToolStripMenuItem;
        private ToolStripMenuItem fürDateiToolStripMenuItem;
        private ToolStripTextBox versionToolStripTextBox;
        private ToolStripMenuItem leereRelationenImBaumZeigenToolStripMenuItem;
        private ToolStripMenuItem leereRelationenInListeZeigenToolStripMenuItem;
        private ToolStripMenuItem komprimierenXMLToolStripMenuItem;
        private ToolStripMenuItem komprimierenCTEToolStripMenuItem;
        private ToolStripTextBox toolStripBlockTextBox;
        private ToolStripMenuItem protokolldateiWählenToolStripMenuItem;
        private ToolStripMenuItem fehlerMarkierenToolStripMenuItem;
        private ToolStripMenuItem fürDatenbestandToolStripMenuItem;
        private ToolStripMenuItem hilfeAnzeigenToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem dbimport;
        private ToolStripMenuItem dbexport;
        private ToolStripMenuItem ausgabeToolStripMenuItem;
        private ToolStripMenuItem normiertToolStripMenuItem;
        private ToolStripMenuItem chronologischToolStripMenuItem;
        private ToolStripMenuItem grafischeAnzeigeToolStripMenuItem;
        private ToolStripMenuItem standardBrowserToolStripMenuItem;
        private ToolStripMenuItem internetExplorerToolStripMenuItem;
        private ToolStripMenuItem imWerkzeugToolStripMenuItem;
        private ToolStripMenuItem pluginsToolStripMenuItem;
        private ToolStripMenuItem statKorrekturM;
        private ToolStripMenuItem statKorrekturKM;
        private ToolStripTextBox patternToolStripTextBox;
        private ToolStripMenuItem profileToolStripMenuItem;
        private TextBox textBoxProfil;
        private ToolStripMenuItem profilBeiEinUndAusgabeVerwendenToolStripMenuItem;
        private Label labelProgress;
        private ToolStripMenuItem profilZeigenToolStripMenuItem;
        private ToolStripMenuItem koordinatensystemToolStripMenuItem;
        private ToolStripMenuItem ausEingabeToolStripMenuItem;
        private TextBox textBoxBestand;
        private ToolStripMenuItem standardprofilToolStripMenuItem;
        private ToolStripMenuItem transformierenToolStripMenuItem;
        /// <summary>
        /// srsMenuItem and fbvMenuItem use the older System.Windows.Forms.MenuItem type, fully
        /// qualified, unlike the ToolStripMenuItem fields around them. A MenuItem is not a
        /// ToolStripItem, so neither can be placed in menuStrip1 directly.
        /// </summary>
        private System.Windows.Forms.MenuItem srsMenuItem;
        private System.Windows.Forms.MenuItem fbvMenuItem;
        private ToolStripMenuItem inverseRelationenAnzeigenToolStripMenuItem;
        private ToolStripMenuItem ohneSortierungToolStripMenuItem;
        private ToolStripMenuItem umgebungToolStripMenuItem;
        private ComboBox comboBoxBestände;
        private ToolStripMenuItem mehrereDatenbeständeToolStripMenuItem;
        private ToolStripMenuItem bestandAuswählenToolStripMenuItem;
        private ToolStripMenuItem profilEditierenToolStripMenuItem;
        private ToolStripMenuItem profileOpenToolStripMenuItem;
        private ToolStripMenuItem gitterdateiToolStripMenuItem;
        private ToolStripMenuItem sQLiteLoad;
        private ToolStripMenuItem sQLiteUnload;
        private ToolStripMenuItem sQLite;
        private ToolStripMenuItem loadSpatiaLiteDB;
        private ToolStripMenuItem loadSpatiaLiteDBMitProtokoll;
        private ToolStripMenuItem unloadSpatiaLiteDB;
        private ToolStripMenuItem unloadSpatiaLiteDBMitProtokoll;
        private ToolStripMenuItem tabellenFürProfilAnlegen;
        private ToolStripMenuItem tabellenFürProfilAnlegenMitProtokoll;
        private Panel panelInfoBox;
        private Button buttonInfoDropOut;
        private Panel panelInfoBoxUnten;
        private Panel panelInfoBoxOben;
        private ListView listViewInfoBox;
        private ColumnHeader infoBoxEigenschaft;
        private ColumnHeader infoBoxWert;
        private ToolStripMenuItem checkToolStripMenuItem;
        private ToolStripMenuItem checkFileToolStripMenuItem;
        private ToolStripMenuItem hoehenToolStripMenuItem;
        private ToolStripMenuItem openProfilEditor;

        /// <summary>
        /// Static like istBatch, so every instance shares one Melder reference, which stays null
        /// until something assigns it.
        /// </summary>
        static Melder kanal;

        /// <summary>
        /// The parameterless form calls Initialisiere(false, false), which turns off both the
        /// profile-editor and the batch setting.
        /// </summary>
        public OKSTRAWerkzeug()
            : base () {

            Initialisiere(false, false);
        }

        /// <summary>
        /// Passes bProfEdit through with batch mode off, so new OKSTRAWerkzeug(true) ends in
        /// Initialisiere(true, false).
        /// </summary>
        public OKSTRAWerkzeug(bool bProfEdit)
            : base () {

            Initialisiere(bProfEdit, false);
        }

        /// <summary>
        /// The only constructor that can request batch mode. The other two give the same result as
        /// this one with false filled in, but each calls Initialisiere itself instead of chaining
        /// through this(...), so a change to the setup call must be made in all three.
        /// </summary>
        public OKSTRAWerkzeug(bool bProfEdit, bool bBatch)
            : base() {

            Initialisiere(bProfEdit, bBatch);
        }
    }
}
