/*
 * Builds the main window's menus once at start-up and keeps the profile menu current afterwards.
 * Initialisiere scans the subject-code directory for fb-*.csv files and turns them into per-state
 * version menus in two menu systems. It then loads every DLL in the plugins folder and sorts its
 * plug-ins into the load, unload, grid-file and plugin menus, and finally lists the data-model
 * versions for migration and standard profiles. EntferneDuplikate supplies the type-name filter
 * that the plug-in step applies, and GibFblVersionAuswahlmenü hands out the classic menu that the
 * first step fills. LiesProfile rebuilds the profile menu from the profile files after
 * BefreieProfile has released the Profil objects held in the old menu items' tags.
 */
using Microsoft.Win32;
using OKSTRAPlugin;
using Oklabi_NET;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace OKSTRAWerkzeug
{
    public partial class OKSTRAWerkzeug : NavigatorForm
    {
        /// <summary>
        /// Calls InitializeComponent first because every later step adds entries to, or reads from,
        /// the designer-created menu items. The three blocks that follow are independent of each
        /// other: subject-code lists, plug-ins and data-model versions. Each block skips its work
        /// when its directory or data is absent.
        /// </summary>
        private void Initialisiere(bool bProfEdit, bool bBatch)
        {
            kanal = null;
            istProfilEditor = bProfEdit;
            istBatch = bBatch;
            InitializeComponent();

            // Both graphic export entries follow the same start-up setting, so one switch shows or
            // hides PNG and SVG output together.
            pNGDateiToolStripMenuItem.Visible = Umgebung.GibEinstellung<bool>(eEinstellung.OWI_STARTEINSTELLUNGEN_NEBENGRAFIK);
            sVGDateiToolStripMenuItem.Visible = Umgebung.GibEinstellung<bool>(eEinstellung.OWI_STARTEINSTELLUNGEN_NEBENGRAFIK);

            // Starts in unsorted mode: of the three sort options only "ohne Sortierung" is
            // checked, and the stock selector stays hidden.
            chronologischToolStripMenuItem.Checked = false;
            normiertToolStripMenuItem.Checked = false;
            ohneSortierungToolStripMenuItem.Checked = true;
            comboBoxBestände.Visible = false;

            ZeigeInfoBox();

            // Turns off the WinForms cross-thread check for the whole form, so controls touched
            // from worker threads no longer raise the InvalidOperationException that the check
            // would throw. This pairs with the library concurrency switched on a few lines below.
            CheckForIllegalCrossThreadCalls = false;

            ZeigeKnoten(blockung);

            Umgebung.SetzeNebenlaeufigkeit(true);

            SetzeProtokoll(false);

            // Profile editing is allowed only when the window was opened as the profile editor.
            bAllowProfileEdit = istProfilEditor;
            // Subscribes to a static event of NavigatorForm, so StarteProfil runs whenever any
            // NavigatorForm raises it, not only this window.
            NavigatorForm.OnDialogAktiviert += new NavigatorForm.DialogAktiviert(this.StarteProfil);
            Navigator.GibNavigator.Tool = this;

            // Start der Ermittlung der bereitstehenden Fachbedeutungslisten


            string sfbpath = Umgebung.GibFbVerzeichnis();
            // The subject-code block runs only when the configured directory is non-empty and
            // exists. Otherwise no state or version menus are built, and GewählteFBListe is not
            // assigned here.
            if (sfbpath != null && sfbpath.Length > 0 && Directory.Exists(sfbpath))
            {
                DirectoryInfo dir = new DirectoryInfo(sfbpath);
                // Candidate files follow the pattern fb-<state>-<version>.csv, where the state
                // part may itself contain hyphens.
                FileInfo[] fflist = dir.GetFiles("fb-*.csv");

                // Maps a version caption such as "Version 1.6" to {major, minor, SortedList of
                // state → state text}; it is filled below but not read again in this method.
                SortedList distinctVersions = new SortedList();

                Array bundesländer = Enum.GetValues(typeof(eBundesland));
                // Holds one entry per enum value, null until a file for that state is found, then
                // a SortedList from version caption to {major, minor}.
                SortedList fblist = new SortedList();
                // Holds the enum values in reverse order because each is inserted at the front;
                // the menu loop below inserts at the front again, which restores enum order in the
                // menus.
                List<eBundesland> bllist = new List<eBundesland>(bundesländer.Length);

                foreach (eBundesland bl in bundesländer)
                {
                    fblist.Add(bl, null); bllist.Insert(0, bl);
                }

                for (int i = 0; i < fflist.Length; i++)
                {
                    // Splits on hyphens: "fb-ab-cd-16.csv" gives fb, ab, cd and 16.csv. Fewer than
                    // three parts means there is no state and version to read.
                    string[] fnname = fflist[i].Name.Split("-".ToCharArray());
                    int cindex = fnname.Length;
                    if (cindex < 3) continue;

                    // The last part minus ".csv" is the version code. It needs at least two
                    // characters, because its last digit is the minor version and the rest is the
                    // major version.
                    string available = fnname[cindex - 1].ToLower().Replace(".csv", "");
                    if (available.Length < 2) continue;

                    int majorversion = 2;
                    int minorversion = 0;

                    try
                    {
                        // Example: code "16" gives minor 6 and major 1, and code "210" gives minor
                        // 0 and major 21. A non-numeric code throws, and the file is skipped.
                        minorversion = int.Parse(available.Substring(available.Length - 1));
                        majorversion = int.Parse(available.Substring(0, available.Length - 1));
                    }
                    catch (Exception e)
                    {
                        string m = e.Message;
                        continue;
                    }

                    // Rejoins the middle parts with hyphens, so for the example above the state
                    // text is "ab-cd".
                    string state = fnname[1];
                    cindex = 2;

                    while (cindex < fnname.Length - 1)
                    {
                        state += "-" + fnname[cindex++];
                    }

                    // Maps the state text back to its enum value by comparing it with the
                    // library's text for values 1 to 16. A file whose state text matches none of
                    // them stays Unbekannt and is skipped.
                    cindex = 1;
                    eBundesland bvalue = eBundesland.Unbekannt;

                    while (cindex < 17)
                    {
                        if (Umgebung.GibTextZuWert(eAufzaehlungen.BUNDESLAND, cindex) == state)
                        {
                            bvalue = (eBundesland)cindex;
                            break;
                        }
                        cindex++;
                    }

                    if (bvalue == eBundesland.Unbekannt) continue;

                    // The caption doubles as the sort key; SortedList compares the strings, so
                    // "Version 1.3" sorts before "Version 1.6".
                    available = "Version " + majorversion.ToString() + "." + minorversion.ToString();

                    // The first file of a version creates its entry; later files of the same
                    // version only add their state, once per state.
                    if (!distinctVersions.ContainsKey(available))
                    {
                        SortedList dvalue = new SortedList();
                        dvalue.Add(bvalue, state);
                        distinctVersions.Add(available, new object[] { majorversion, minorversion, dvalue });
                    }
                    else
                    {
                        SortedList dvalue = (SortedList)(((object[])distinctVersions[available])[2]);
                        if (!dvalue.ContainsKey(bvalue))
                            dvalue.Add(bvalue, state);
                    }

                    // Records the version under its state, creating the state's version list on
                    // that state's first file.
                    object bvalueobj = fblist[bvalue];

                    if (bvalueobj == null)
                    {
                        SortedList pushvlist = new SortedList();
                        pushvlist.Add(available, new object[] { majorversion, minorversion });
                        fblist[bvalue] = pushvlist;
                    }
                    else
                    {
                        (bvalueobj as SortedList).Add(available, new object[] { majorversion, minorversion });
                    }
                }

                // Walks the states in reverse enum order; because each state menu is inserted at
                // position 0, the finished submenu lists them in enum order.
                IEnumerator blenum = bllist.GetEnumerator();
                List<MenuItem> fblmenulist = new List<MenuItem>();

                while (blenum.MoveNext())
                {
                    eBundesland bl = (eBundesland)blenum.Current;
                    string tagstr_bl = Umgebung.GibTextZuWert(eAufzaehlungen.BUNDESLAND, (int)bl);

                    // Looks for an existing entry under the state's text in the subject-code menu.
                    // A new state submenu is built only when none is found, and only for states
                    // that received at least one file.
                    ToolStripMenuItem bundeslandtt_ms =
                        (ToolStripMenuItem)fachbedeutungenToolStripMenuItem.DropDownItems[tagstr_bl];

                    if (bundeslandtt_ms == null)
                    {
                        List<ToolStripMenuItem> tslist = new List<ToolStripMenuItem>();
                        List<MenuItem> mlist = new List<MenuItem>();

                        SortedList vlist = fblist[bl] as SortedList;
                        if (vlist != null)                        
                        {
                            bundeslandtt_ms = new ToolStripMenuItem(tagstr_bl);
                            fachbedeutungenToolStripMenuItem.DropDownItems.Insert(0, bundeslandtt_ms);

                            // The same tree is mirrored as classic MenuItems for fbvMenuItem,
                            // whose version clicks go to Navigator.fbv_Add instead of WähleFBL.
                            MenuItem mkeys_bl = new MenuItem(tagstr_bl);
                            fblmenulist.Insert(0, mkeys_bl);

                            // Versions leave the SortedList in ascending caption order and are
                            // inserted at index 0 of tslist and mlist, so each state's submenu
                            // lists the newest version first.
                            IDictionaryEnumerator vlenum = vlist.GetEnumerator();
                            while (vlenum.MoveNext())
                            {
                                ToolStripMenuItem versiontt_ms = new ToolStripMenuItem((string)vlenum.Key);
                                try
                                {
                                    int majorversion = (int)(vlenum.Value as object[])[0];
                                    int minorversion = (int)(vlenum.Value as object[])[1];
                                    // Each version entry carries an FblVersion for its major
                                    // version, minor version and state text as Tag. If the library
                                    // rejects that combination with an Ausnahme, the version is
                                    // reported as a warning and left out of both menus.
                                    versiontt_ms.Tag = FblVersion.Erzeuge(
                                        majorversion, minorversion, tagstr_bl);
                                    tslist.Insert(0, versiontt_ms);
                                    versiontt_ms.Click += new System.EventHandler(WähleFBL);

                                    MenuItem versionm_ms = new MenuItem((string)vlenum.Key);
                                    versionm_ms.Tag = FblVersion.Erzeuge(majorversion, minorversion, tagstr_bl);
                                    mlist.Insert(0, versionm_ms);
                                    versionm_ms.Click += new System.EventHandler(Navigator.fbv_Add);
                                }
                                catch (Ausnahme e)
                                {
                                    string m = e.Message;
                                    Umgebung.Melde(-1, "Fachbedeutungslistenversion " +
                                        (vlenum.Value as object[])[0].ToString() + "." +
                                        (vlenum.Value as object[])[1].ToString() + " " +
                                        tagstr_bl + " ist nicht gültig.", eMeldTyp.WARNUNG, eProtokollTyp.UNDEFINIERT);
                                }
                            }
                            // The collected entries are attached only after all versions were
                            // tried, so rejected versions leave no gaps.
                            foreach (ToolStripMenuItem ts in tslist)
                            {
                                bundeslandtt_ms.DropDownItems.Add(ts);
                            }
                            foreach (MenuItem m in mlist)
                            {
                                mkeys_bl.MenuItems.Add(m);
                            }
                        }
                    }
                }

                foreach (MenuItem bl in fblmenulist)
                {
                    fbvMenuItem.MenuItems.Add(bl);
                }

                // Ends up holding the "alle Bundesländer" list of version 1.6, which becomes the
                // preselected list. If no entry starts with "Version 1.6", the preselection is set
                // to null.
                Fachbedeutungsliste vorauswahl = null;

                // Each entry whose caption starts with "Version 1.x" receives one item per state
                // value 1 to 16 and a final "alle Bundesländer" item. Unlike the per-state version
                // entries above, these items carry a Fachbedeutungsliste as Tag.
                foreach (ToolStripMenuItem tt in fachbedeutungenToolStripMenuItem.DropDownItems)
                {
                    if (tt.Text.StartsWith("Version 1.6"))
                    {
                        int i = 1;//förhindert nicht registrierte BL
                        ToolStripMenuItem item = null;
                        FblVersion vv = null;
                        for (; i < 17; i++)
                        {
                            string bundesland = Umgebung.GibTextZuWert(eAufzaehlungen.BUNDESLAND, i);
                            item = new ToolStripMenuItem(bundesland);
                            // The FblVersion is needed only to create the list and is released
                            // right after with Vernichte.
                            vv = FblVersion.Erzeuge(1, 6, bundesland);
                            item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                            vv.Vernichte(); vv = null;
                            tt.DropDownItems.Add(item);
                            item.Click += new System.EventHandler(WähleFBL);
                        }
                        // The version-wide item uses the FblVersion overload without a state.
                        item = new ToolStripMenuItem("alle Bundesländer");
                        vv = FblVersion.Erzeuge(1, 6);
                        item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                        vv.Vernichte(); vv = null;
                        tt.DropDownItems.Add(item);
                        item.Click += new System.EventHandler(WähleFBL);
                        // Only the 1.6 branch records its list for preselection; the 1.5, 1.4 and
                        // 1.3 branches build the same items without it.
                        vorauswahl = (Fachbedeutungsliste)item.Tag;
                    }
                    else if (tt.Text.StartsWith("Version 1.5"))
                    {
                        int i = 1;//förhindert nicht registrierte BL
                        ToolStripMenuItem item = null;
                        FblVersion vv = null;
                        for (; i < 17; i++)
                        {
                            string bundesland = Umgebung.GibTextZuWert(eAufzaehlungen.BUNDESLAND, i);
                            item = new ToolStripMenuItem(bundesland);
                            vv = FblVersion.Erzeuge(1, 5, bundesland);
                            item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                            vv.Vernichte(); vv = null;
                            tt.DropDownItems.Add(item);
                            item.Click += new System.EventHandler(WähleFBL);
                        }
                        item = new ToolStripMenuItem("alle Bundesländer");
                        vv = FblVersion.Erzeuge(1, 5);
                        item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                        vv.Vernichte(); vv = null;
                        tt.DropDownItems.Add(item);
                        item.Click += new System.EventHandler(WähleFBL);
                    }
                    else if (tt.Text.StartsWith("Version 1.4"))
                    {
                        int i = 1;//förhindert nicht registrierte BL
                        ToolStripMenuItem item = null;
                        FblVersion vv = null;
                        for (; i < 17; i++)
                        {
                            string bundesland = Umgebung.GibTextZuWert(eAufzaehlungen.BUNDESLAND, i);
                            item = new ToolStripMenuItem(bundesland);
                            vv = FblVersion.Erzeuge(1, 4, bundesland);
                            item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                            vv.Vernichte(); vv = null;
                            tt.DropDownItems.Add(item);
                            item.Click += new System.EventHandler(WähleFBL);
                        }
                        item = new ToolStripMenuItem("alle Bundesländer");
                        vv = FblVersion.Erzeuge(1, 4);
                        item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                        vv.Vernichte(); vv = null;
                        tt.DropDownItems.Add(item);
                        item.Click += new System.EventHandler(WähleFBL);
                    }
                    else if (tt.Text.StartsWith("Version 1.3"))
                    {
                        int i = 1;//förhindert nicht registrierte BL
                        ToolStripMenuItem item = null;
                        FblVersion vv = null;
                        for (; i < 17; i++)
                        {
                            string bundesland = Umgebung.GibTextZuWert(eAufzaehlungen.BUNDESLAND, i);
                            item = new ToolStripMenuItem(bundesland);
                            vv = FblVersion.Erzeuge(1, 3, bundesland);
                            item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                            vv.Vernichte(); vv = null;
                            tt.DropDownItems.Add(item);
                            item.Click += new System.EventHandler(WähleFBL);
                        }
                        item = new ToolStripMenuItem("alle Bundesländer");
                        vv = FblVersion.Erzeuge(1, 3);
                        item.Tag = Fachbedeutungsliste.Erzeuge(vv);
                        vv.Vernichte(); vv = null;
                        tt.DropDownItems.Add(item);
                        item.Click += new System.EventHandler(WähleFBL);
                    }
                }
                GewählteFBListe = vorauswahl;
            }

            // Ende der Ermittlung der bereitstehenden Fachbedeutungslisten

            // Start der Ermittlung und des Ladens der Plugins

            string pluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");

            // Collects the loaded assemblies. A DLL that fails to load is reported as a warning
            // and skipped, so one broken plug-in does not stop the others.
            ArrayList pluginlist = new ArrayList();
            if (Directory.Exists(pluginPath))
            {
                DirectoryInfo dir = new DirectoryInfo(pluginPath);
                foreach (FileInfo file in dir.GetFiles("*.dll"))
                {
                    // nunmehr laden wir die Assemblies direkt
                    try
                    {
                        // um auch in UNC-Netzwerken die Assemblies laden zu können, wird statt der
                        // LoadFile-Methode die (nicht-öffentliche) UnsafeLoadFrom-Methode zum Laden
                        // der Assemblies benutzt, falls vorhanden; schlägt dies fehl, wird LoadFile benutzt.

                        MethodInfo mi = null;
                        Assembly next = null;
                        try
                        {
                            // Looks up UnsafeLoadFrom(string) by reflection; when the lookup finds
                            // nothing, LoadFile is used directly.
                            mi = typeof(System.Reflection.Assembly).GetMethod(
                                "UnsafeLoadFrom",
                                new Type[] { typeof(string) });
                            next = (Assembly)(mi != null ?
                                mi.Invoke(null, new object[] { file.FullName }) :
                                Assembly.LoadFile(file.FullName));
                        }
                        catch (Exception le)
                        {
                            // Any failure of the reflective path, including an exception thrown
                            // inside the invoked method, falls back to LoadFile. If that throws
                            // too, the outer catch reports the DLL.
                            string lm = le.Message;
                            next = Assembly.LoadFile(file.FullName);
                        }
                        if (next != null)
                        {
                            pluginlist.Add(next);
                        }
                    }
                    catch (Exception e)
                    {
                        // Library exceptions of type Ausnahme supply their own message text; all
                        // others use Exception.Message.
                        string mstr = (NavigatorObjekt.PrüfeTyp(e, typeof(Ausnahme)) ?
                            (e as Ausnahme).GibMeldungstext() : e.Message);
                        Umgebung.Melde(-1, "Plugin " + file + " nicht geladen, Meldung: " + mstr,
                            eMeldTyp.WARNUNG, eProtokollTyp.UNDEFINIERT);
                    }
                }
            }
            else
            {
                Umgebung.Melde(-1, "Plugin-Verzeichnis " + pluginPath + " nicht gefunden.",
                    eMeldTyp.WARNUNG, eProtokollTyp.UNDEFINIERT);
            }

            Hashtable pluginTable = null;

            try
            {
                // Searches the loaded assemblies for plug-ins by the name "FuehreAus". The result
                // maps each group name to an ArrayList of PluginDescription. Any exception leaves
                // pluginTable null, and then no plug-in entries are added at all.
                PluginFinder lPF = new PluginFinder(pluginlist);
                pluginTable = lPF.GibPlugins("FuehreAus");
            }
            catch (Exception e)
            {
                string mstr = e.Message;
            }

            if (pluginTable != null)
            {
                IDictionaryEnumerator pten = pluginTable.GetEnumerator();

                if (pten != null)
                {
                    // Lists each plug-in type name once. The only name ever removed is
                    // ErzeugeDbAusProfil when Profil2Db is also present, so that is the one
                    // plug-in the check below can hide. A null list lets every plug-in through.
                    ArrayList allowT = EntferneDuplikate(pluginTable);

                    while (pten.MoveNext())
                    {
                        ToolStripMenuItem kategorie = null;
                        ToolStripMenuItem haupteintrag = null;
                        String gruppe = (string)pten.Key;
                        // vis is reset per group and, once true, stays true for the rest of that
                        // group; batchDb, stationierung and gitterdatei are reset for each plug-in.
                        bool vis = false, batchDb = false, stationierung = false, gitterdatei = false;

                        IEnumerator ite = ((ArrayList)pten.Value).GetEnumerator();

                        while (ite.MoveNext())
                        {
                            PluginDescription plugin = (PluginDescription)ite.Current;

                            if (allowT == null || plugin == null || plugin.Objekt == null ||
                                allowT.Contains(plugin.Objekt.GetType().FullName))
                            {
                                batchDb = false;
                                stationierung = false;
                                gitterdatei = false;

                                // Database plug-ins described as "laden" or "entladen" go to the
                                // load or unload menu and may become the batch import or export
                                // entry. Other database plug-ins and all uncategorised ones go to
                                // the plugin menu.
                                if (plugin.Objekt.Kategorie == "Datenbank")
                                {
                                    // haupteintrag wird
                                    // im "Datenbanken" menu angezeigt
                                    if (plugin.Objekt.Beschreibung == "laden")
                                    {
                                        kategorie = ladenToolStripMenuItem;
                                        batchDb = IstBatch;
                                    }
                                    else if (plugin.Objekt.Beschreibung == "entladen")
                                    {
                                        kategorie = ausgebenToolStripMenuItem;
                                        batchDb = IstBatch;
                                    }
                                    else
                                    {
                                        kategorie = pluginsToolStripMenuItem;
                                    }
                                }
                                else if (plugin.Objekt.Kategorie == "Gitterdatei")
                                {
                                    // A grid-file plug-in is bound to the existing grid-file entry
                                    // itself: that entry takes the plug-in as Tag, its visibility
                                    // and the click handler. gitterdatei then skips the group and entry
                                    // creation below. With several such plug-ins, each adds
                                    // another click handler, while Tag and visibility follow the
                                    // last one.
                                    kategorie = this.gitterdateiToolStripMenuItem;

                                    kategorie.Tag = plugin;
                                    kategorie.Visible = (plugin.Objekt.Sichtbarkeit);
                                    kategorie.Click += new System.EventHandler(WählePlugin);

                                    gitterdatei = true;
                                }
                                else
                                {
                                    // haupteintrag wird im
                                    // "Plugins" menu angezeigt
                                    kategorie = pluginsToolStripMenuItem;
                                }

                                if (gruppe == "Korrekturen")
                                {
                                    // Only the station-correction plug-in of the "Korrekturen"
                                    // group has its sub-entries captured for the m -> km and km ->
                                    // m shortcuts.
                                    stationierung = plugin.Objekt.Beschreibung == "Stationierung korrigieren";
                                }

                                // wenn der Pfad zur Datei gegeben ist, ist kein Eintrag erforderlich

                                if (!gitterdatei)
                                {
                                    haupteintrag = null;

                                    // Reuses a group entry with the same caption under the chosen
                                    // parent, so plug-ins of one group share one submenu. A new
                                    // group entry gets the DropDownOpening handler once, and an
                                    // existing one contributes its current visibility to vis.
                                    foreach (ToolStripMenuItem kind in kategorie.DropDownItems)
                                    {
                                        if (kind.Text == gruppe)
                                        {
                                            haupteintrag = kind;
                                            break;
                                        }
                                    }

                                    if (haupteintrag == null)
                                    {
                                        haupteintrag = new ToolStripMenuItem(gruppe);
                                        kategorie.DropDownItems.Add(haupteintrag);
                                        haupteintrag.DropDownOpening +=
                                            new System.EventHandler(this.plugin_DropDownOpening);
                                    }
                                    else
                                    {
                                        vis = haupteintrag.Available;
                                    }

                                    // Eintrag im Menu Plugins/ECT-Export, OKSTRA-Import etc.
                                    // Erzeugung des plugin-spezifischen Hauptmenüeintrags

                                    ToolStripMenuItem eigenerEintrag = new ToolStripMenuItem(plugin.Objekt.Beschreibung);
                                    // The description travels in Tag so the shared WählePlugin
                                    // handler can tell which plug-in was clicked.
                                    eigenerEintrag.Tag = plugin;
                                    eigenerEintrag.Visible = plugin.Objekt.Sichtbarkeit;
                                    if (plugin.Objekt.Sichtbarkeit)
                                    {
                                        vis = true;
                                    }
                                    haupteintrag.DropDownItems.Add(eigenerEintrag);

                                    string[] subgruppen = plugin.Objekt.Untergruppen;
                                    // Without subgroups the plug-in's own entry is clickable. With
                                    // subgroups only the child entries are, each carrying the same
                                    // description in Tag.
                                    if (subgruppen == null ||
                                        subgruppen.Length == 0)
                                    {
                                        eigenerEintrag.Click += new System.EventHandler(this.WählePlugin);
                                        //dbimport/dbexport ermitteln
                                        if (batchDb)
                                        {
                                            if (plugin.Objekt.Beschreibung == "laden")
                                            {
                                                this.dbimport = eigenerEintrag;
                                            }
                                            else if (plugin.Objekt.Beschreibung == "entladen" &&
                                                eigenerEintrag.Text.ToLower().IndexOf("steuerdatei") >= 0)
                                            {
                                                this.dbexport = eigenerEintrag;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int index = 0; ToolStripMenuItem kind = null;
                                        while (index < subgruppen.Length)
                                        {
                                            kind = new ToolStripMenuItem(subgruppen[index++]);
                                            kind.Visible = (plugin.Objekt.Sichtbarkeit);
                                            if (plugin.Objekt.Sichtbarkeit)
                                            {
                                                vis = true;
                                            }
                                            eigenerEintrag.DropDownItems.Add(kind);
                                            kind.Tag = plugin;
                                            kind.Click += new System.EventHandler(this.WählePlugin);
                                            //dbimport/dbexport ermitteln
                                            if (batchDb)
                                            {
                                                if (plugin.Objekt.Beschreibung == "laden")
                                                {
                                                    this.dbimport = kind;
                                                }
                                                else if (plugin.Objekt.Beschreibung == "entladen" &&
                                                    kind.Text.ToLower().IndexOf("steuerdatei") >= 0)
                                                {
                                                    this.dbexport = kind;
                                                }
                                            }
                                            if (stationierung)
                                            {
                                                // Matched by substring: a caption containing "m ->
                                                // km" goes to statKorrekturM and one containing "km
                                                // -> m" to statKorrekturKM; other captions are
                                                // ignored.
                                                if (kind.Text.IndexOf("m -> km") >= 0)
                                                {
                                                    statKorrekturM = kind;
                                                }
                                                else if (kind.Text.IndexOf("km -> m") >= 0)
                                                {
                                                    statKorrekturKM = kind;
                                                }
                                            }
                                        }
                                    }
                                    // A visible plug-in of group "Suche" enables and shows the
                                    // pattern text box.
                                    if (plugin.Objekt.Gruppe == "Suche" && plugin.Objekt.Sichtbarkeit)
                                    {
                                        patternToolStripTextBox.Enabled = true;
                                        patternToolStripTextBox.Visible = true;
                                    }
                                    // The group entry is shown as soon as one plug-in entry or
                                    // subgroup in it is visible; a group of only hidden plug-ins
                                    // stays hidden.
                                    if (haupteintrag != null)
                                    {
                                        haupteintrag.Visible = vis;
                                    }
                                }
                            }
                        }
                    }
                    // The plugin menu is enabled and shown only when at least one group entry was
                    // added to it.
                    if (pluginsToolStripMenuItem.DropDownItems.Count > 0)
                    {
                        pluginsToolStripMenuItem.Enabled = true;
                        pluginsToolStripMenuItem.Visible = true;
                        pluginsToolStripMenuItem.DropDownOpening +=
                            new System.EventHandler(plugin_DropDownOpening);
                    }
                }
            }
            // Ende der Ermittlung und des Ladens der Plugins

            SetzeProtokoll(false);

            // Lists the data-model versions known to the library, skipping any whose text contains
            // "?".
            Enumerator vernum = Oklabi_NET.Version.GibEnumerator();
            while (vernum.MoveNext())
            {
                Oklabi_NET.Version cur = vernum.Current as Oklabi_NET.Version;
                string vt = cur.GibText(true);
                if (vt.IndexOf("?") < 0)
                {
                    // Becomes true at the first version text containing "OKSTRA" and stays true
                    // for every version enumerated after it.
                    if (vt.IndexOf("OKSTRA") >= 0)
                    {
                        kannOKSTRA = true;
                    }
                    if (kannOKSTRA)
                    {
                        // kannCTE is set for such a version when its major version is below 2, or
                        // when the ST93x target setting is off and the status-assignment start
                        // setting is on. Like kannOKSTRA, it is never reset here.
                        if (cur.GibHauptversion() < 2
                            || (!Umgebung.GibEinstellung<bool>(eEinstellung.OWI_ZIEL_ST93x)
                            && Umgebung.GibEinstellung<bool>(eEinstellung.OWI_STARTEINSTELLUNGEN_STATUSZUWEISUNG)))
                        {
                            kannCTE = true;
                        }
                    }
                    // The version text is the key and the enumerator's current object the value.
                    listeVersionen.Add(vt, vernum.Current);
                    cur.Vernichte();
                }
            }
            vernum.Vernichte();
            vernum = null;

            // Each version gets two entries: a migration entry carrying the version, and a
            // standard-profile entry carrying that version's standard profile. Both are inserted
            // at index 0, so the menus list the versions in reverse of listeVersionen's order.
            IDictionaryEnumerator lvenum = listeVersionen.GetEnumerator();
            while (lvenum.MoveNext())
            {
                ToolStripMenuItem m = new ToolStripMenuItem((string)lvenum.Key);
                migrierenToolStripMenuItem.DropDownItems.Insert(0, m);
                m.Click += new System.EventHandler(this.migrieren_Click);
                m.Tag = lvenum.Value;
                m = new ToolStripMenuItem((string)lvenum.Key);
                standardprofilToolStripMenuItem.DropDownItems.Insert(0, m);
                m.Click += new System.EventHandler(this.standardProfil_Click);
                Profil f = Profil.GibStandardprofil((Oklabi_NET.Version)(lvenum.Value));
                m.Tag = f;
            }
            // The top migration entry, which is the last one read from listeVersionen, starts
            // checked.
            if (migrierenToolStripMenuItem.DropDownItems.Count > 0)
            {
                ((migrierenToolStripMenuItem.DropDownItems[0] as ToolStripMenuItem) as ToolStripMenuItem).Checked = true;
            }

            // Runs only when checkThis is set. Builds a two-part multipolygon in ETRS89/UTM32 and
            // shows its WKT in the message box. It then stores the polygon as the area geometry of
            // one allgemeines_Flaechenobjekt in a version 2.17 data set, writes that set as XML to
            // test_export.xml relative to the working directory, and releases every object it
            // created.
            if (checkThis)
            {
                Geometrie geo = Geometrie.Erzeuge(eGeoTyp.MULTIPOLYGON, eKoordRefSys.ETRS89_UTM32,
                "MULTIPOLYGON (((386998.271417965 5638214.111358534, 386997.82404612366 5638211.874499327, 387001.0302109865 5638212.172747221, 387001.55214480136 5638213.9622345865, 386998.271417965 5638214.111358534)), ((386986.8473510776 5638215.038272086, 386992.9029558691 5638212.172747221, 386994.2450713931 5638214.856978269, 386986.8473510776 5638215.038272086)))");
                textBoxMeldungen.Text = geo.GibWKT();

                Oklabi_NET.Version lF = Oklabi_NET.Version.Erzeuge(2, 17);
                Datenbestand ld = Datenbestand.Erzeuge(lF);
                Objektart lO = Objektart.Gib("allgemeines_Flaechenobjekt", lF);
                ld.FuegeHinzu(lO).Setze("Flaechengeometrie", AnyType.Erzeuge(geo));
                DateiAusgabe la = DateiAusgabe.Erzeuge("test_export.xml");
                XMLAusgabeKonverter xc = XMLAusgabeKonverter.Erzeuge(la);
                xc.Entlade(ld);
                xc.Vernichte();
                la.Schliesse();
                la.Vernichte();
                ld.Vernichte();
                geo.Vernichte();
            }
        }

        // returns the distinct full type names of the plug-ins in the given table
        private ArrayList EntferneDuplikate(Hashtable pluginTable)
        {
            // Stays null when no entry has a plug-in object, which the caller treats as no filter.
            ArrayList fullnames = null;

            IDictionaryEnumerator pten = pluginTable.GetEnumerator();
            while (pten.MoveNext())
            {
                IEnumerator ite = ((ArrayList)pten.Value).GetEnumerator();

                while (ite.MoveNext())
                {
                    PluginDescription plugin = (PluginDescription)ite.Current;
                    if (plugin != null && plugin.Objekt != null)
                    {
                        // Names are compared as full type name strings, so the same class name
                        // loaded from two assemblies counts once.
                        string fname = plugin.Objekt.GetType().FullName;
                        if (fullnames == null)
                        {
                            fullnames = new ArrayList();
                            fullnames.Add(fname);
                        }
                        else if (!fullnames.Contains(fname))
                        {
                            fullnames.Add(fname);
                        }
                    }
                }
            }

            if (fullnames != null)
            {
                // When both database-from-profile plug-ins are present, ErzeugeDbAusProfil is
                // dropped and only Profil2Db is kept.
                if (fullnames.Contains("OKSTRAPlugin.Profil2Db") &&
                    fullnames.Contains("OKSTRAPlugin.ErzeugeDbAusProfil"))
                {
                    fullnames.Remove("OKSTRAPlugin.ErzeugeDbAusProfil");
                }
            }

            return fullnames;
        }

        /// <summary>
        /// Returns the classic menu that Initialisiere filled with one submenu per state and its
        /// subject-code list versions; the sender and event arguments are not used.
        /// </summary>
        public MenuItem GibFblVersionAuswahlmenü(object sender, EventArgs e) { return this.fbvMenuItem; }

        /// <summary>
        /// Releases the Profil objects held in menu tags. For every "Profildatei " group it
        /// releases each profile entry's Profil first, then removes the entries and releases the
        /// group's own Tag; with bStd it also releases the standard profiles. A ProfilFehler on one
        /// entry is caught, so the remaining entries are still released, and that entry keeps its
        /// Tag.
        /// </summary>
        private void BefreieProfile(bool bStd)
        {
            string fehler = "";
            foreach (ToolStripMenuItem m in this.profileToolStripMenuItem.DropDownItems)
            {
                if (m.Text.StartsWith("Profildatei "))
                {
                    foreach (ToolStripMenuItem k in m.DropDownItems)
                    {
                        if (NavigatorObjekt.PrüfeTyp(k.Tag, typeof(Profil)))
                        {
                            try
                            {
                                (k.Tag as Profil).Vernichte();
                                k.Tag = null;
                            }
                            catch (ProfilFehler e)
                            {
                                fehler = e.GibMeldungstext();
                            }
                        }
                    }
                    // The child entries are removed only after their profiles were released
                    // through their tags.
                    m.DropDownItems.Clear();
                    if (NavigatorObjekt.PrüfeTyp(m.Tag, typeof(Profil)))
                    {
                        try
                        {
                            (m.Tag as Profil).Vernichte();
                            m.Tag = null;
                        }
                        catch (ProfilFehler e)
                        {
                            fehler = e.GibMeldungstext();
                        }
                    }
                }
            }
            if (bStd)
            {
                foreach (ToolStripMenuItem m in this.standardprofilToolStripMenuItem.DropDownItems)
                {
                    if (NavigatorObjekt.PrüfeTyp(m.Tag, typeof(Profil)))
                    {
                        try
                        {
                            (m.Tag as Profil).Vernichte();
                            m.Tag = null;
                        }
                        catch (ProfilFehler e)
                        {
                            fehler = e.GibMeldungstext();
                        }
                    }
                }
            }
            fehler = fehler == null ? "" : fehler;
        }

        /// <summary>
        /// Rebuilds the profile menu and returns it. BefreieProfile must run before the menu is
        /// cleared, because clearing drops the entries whose tags hold the profiles. Standard
        /// profiles survive because bStd is false.
        /// </summary>
        public ToolStripMenuItem LiesProfile()
        {
            ZeigeWarteCursor(this, true);
            Umgebung.Melde(-1, "Profile werden eingelesen...", eMeldTyp.FORTSCHRITT, eProtokollTyp.FORTSCHRITT);
            this.BefreieProfile(false);
            // Clearing also removes the standard-profile entry and the other fixed entries; they
            // are appended again after the profile groups.
            profileToolStripMenuItem.DropDownItems.Clear();
            ToolStripMenuItem m = null;
            try
            {
                Oklabi_NET.Enumerator pe = Oklabi_NET.Profil.GibProfile();
                Oklabi_NET.Profil p = null; int inr = 0; string fname = "";
                while (pe.MoveNext())
                {
                    // A failing profile is reported and skipped, while an exception from the
                    // enumeration itself ends reading with one warning. Either way, the finally
                    // block restores the cursor and clears the progress message.
                    try
                    {
                        p = pe.GibObjekt<Oklabi_NET.Profil>();
                        if (p != null)
                        {
                            string dname = p.GibDateiname();
                            FileInfo fi = new FileInfo(dname);
                            inr++;
                            // Profiles are grouped by consecutive file name: a new "Profildatei
                            // ..." submenu starts whenever the file differs from the previous
                            // profile's. Example: a.xml, a.xml, b.xml give two submenus with two
                            // entries and one entry; a.xml again after b.xml would open a third.
                            if (dname != fname)
                            {
                                fname = dname;
                                m = new ToolStripMenuItem("Profildatei " + fi.Name + " ...");
                                profileToolStripMenuItem.DropDownItems.Add(m);
                            }
                            ToolStripMenuItem k = new ToolStripMenuItem(p.GibName());
                            m.DropDownItems.Add(k);
                            k.Click += new System.EventHandler(this.profil_Click);
                            // The entry keeps the Profil in Tag for profil_Click and shows the
                            // full file path as its tooltip.
                            k.Tag = p;
                            k.ToolTipText = fi.FullName;
                        }
                    }
                    catch (Oklabi_NET.Ausnahme a1)
                    {
                        Fehlermeldung.Warnung("Probleme beim Lesen eines Profils. Meldung: " + a1.GibMeldungstext());
                        continue;
                    }
                }
            }
            catch (Oklabi_NET.Ausnahme a2)
            {
                Fehlermeldung.Warnung("Probleme beim Lesen der Profile, bitte beachten Sie das Protokoll. Meldung: " + a2.GibMeldungstext());
            }
            finally
            {
                OKSTRAWerkzeug.ZeigeWarteCursor(this, false);
                Oklabi_NET.Umgebung.Melde(-1, "", eMeldTyp.FORTSCHRITT, eProtokollTyp.FORTSCHRITT);
            }
            // Fixed entries follow the profile files: the standard profiles always, the
            // profile-use option and "Profilauswahl aufheben" only outside the profile editor, and
            // "Profile neu einlesen" always last.
            profileToolStripMenuItem.DropDownItems.Add(this.standardprofilToolStripMenuItem);
            if (!istProfilEditor)
            {
                profileToolStripMenuItem.DropDownItems.Add(this.profilBeiEinUndAusgabeVerwendenToolStripMenuItem);
                m = new ToolStripMenuItem("Profilauswahl aufheben");
                profileToolStripMenuItem.DropDownItems.Add(m);
                m.Click += new System.EventHandler(this.kein_profil_Click);
            }
            //als letzten Eintrag
            m = new ToolStripMenuItem("Profile neu einlesen");
            profileToolStripMenuItem.DropDownItems.Add(m);
            m.Click += new System.EventHandler(this.reset_profil_Click);
            return profileToolStripMenuItem;
        }

    }//ENDE CLASS OKSTRAWerkzeug

}//ENDE OKSTRAWerkzeug
