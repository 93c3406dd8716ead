/* Designer code of the Navigator: creates, lays out and wires its menus and controls. */
namespace OKSTRAWerkzeug
{
    public partial class Navigator
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.dateiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.öffnenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.profildateiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.speichernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.entladenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.entleerenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.schliessenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.beendenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bearbeitenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prüfeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zumAnfangToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vorherigePositionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nächstePositionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.datentypenErgänzenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.schlüsseltabellenErgänzenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.openOkstraWerkzeug = new System.Windows.Forms.ToolStripMenuItem();
            this.ansichtToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.herkunftAnzeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inverseRelationenAnzeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leereKnotenImBaumZeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leereEinträgeInListeZeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripBlockTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.hilfeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hilfeAnzeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.protokollAnzeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.navigatorSpalte2 = new System.Windows.Forms.ColumnHeader();
            this.kontextMenuNeu = new System.Windows.Forms.MenuItem();
            this.kontextMenuNeuPunkt = new System.Windows.Forms.MenuItem();
            this.menuItemPunktDummy = new System.Windows.Forms.MenuItem();
            this.kontextMenuNeuLinie = new System.Windows.Forms.MenuItem();
            this.menuItemLinieDummy = new System.Windows.Forms.MenuItem();
            this.kontextMenuNeuFläche = new System.Windows.Forms.MenuItem();
            this.kontextMenuNeuRelation = new System.Windows.Forms.MenuItem();
            this.menuItemRelationDummy = new System.Windows.Forms.MenuItem();
            this.kontextMenuExportiere = new System.Windows.Forms.MenuItem();
            this.kontextMenuGeheDorthin = new System.Windows.Forms.MenuItem();
            this.kontextMenuSetzeZurück = new System.Windows.Forms.MenuItem();
            this.kontextMenuLöscheRelation = new System.Windows.Forms.MenuItem();
            this.kontextMenuLöscheObjekt = new System.Windows.Forms.MenuItem();
            this.kontextMenuSchemaToggle = new System.Windows.Forms.MenuItem();
            this.kontextMenuOaToggle = new System.Windows.Forms.MenuItem();
            this.kontextMenuKtToggle = new System.Windows.Forms.MenuItem();
            this.kontextMenuKtAdd = new System.Windows.Forms.MenuItem();
            this.kontextMenuKtRemove = new System.Windows.Forms.MenuItem();
            this.kontextMenuKtClose = new System.Windows.Forms.MenuItem();
            this.kontextMenuSrsRemove = new System.Windows.Forms.MenuItem();
            this.kontextMenuFbvRemove = new System.Windows.Forms.MenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dateiToolStripMenuItem,
            this.bearbeitenToolStripMenuItem,
            this.ansichtToolStripMenuItem,
            this.hilfeToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(6, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(996, 25);
            this.menuStrip1.TabIndex = 9;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // dateiToolStripMenuItem
            // 
            this.dateiToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.öffnenToolStripMenuItem,
            this.fileOpenToolStripMenuItem,
            this.speichernToolStripMenuItem,
            this.entladenToolStripMenuItem,
            this.entleerenToolStripMenuItem,
            this.toolStripSeparator3,
            this.schliessenToolStripMenuItem,
            this.beendenToolStripMenuItem});
            this.dateiToolStripMenuItem.Name = "dateiToolStripMenuItem";
            this.dateiToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            this.dateiToolStripMenuItem.Text = "Datei";
            this.dateiToolStripMenuItem.DropDownOpening += new System.EventHandler(this.dateiToolStripMenuItem_DropDownOpening);
            // 
            // öffnenToolStripMenuItem
            // 
            this.öffnenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.profildateiToolStripMenuItem});
            this.öffnenToolStripMenuItem.Enabled = false;
            this.öffnenToolStripMenuItem.Name = "öffnenToolStripMenuItem";
            this.öffnenToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.öffnenToolStripMenuItem.Text = "Öffnen...";
            this.öffnenToolStripMenuItem.Visible = false;
            this.öffnenToolStripMenuItem.DropDownOpening += new System.EventHandler(this.öffnenToolStripMenuItem_DropDownOpening);
            // 
            // profildateiToolStripMenuItem
            // 
            this.profildateiToolStripMenuItem.Name = "profildateiToolStripMenuItem";
            this.profildateiToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.profildateiToolStripMenuItem.Text = "Profildatei...";
            this.profildateiToolStripMenuItem.Click += new System.EventHandler(this.profildateiToolStripMenuItem_Click);
            // 
            // fileOpenToolStripMenuItem
            // 
            this.fileOpenToolStripMenuItem.Enabled = false;
            this.fileOpenToolStripMenuItem.Name = "fileOpenToolStripMenuItem";
            this.fileOpenToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.fileOpenToolStripMenuItem.Text = "Datei öffnen...";
            this.fileOpenToolStripMenuItem.Visible = false;
            this.fileOpenToolStripMenuItem.Click += new System.EventHandler(this.fileOpenToolStripMenuItem1_Click);
            // 
            // speichernToolStripMenuItem
            // 
            this.speichernToolStripMenuItem.Enabled = false;
            this.speichernToolStripMenuItem.Name = "speichernToolStripMenuItem";
            this.speichernToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.speichernToolStripMenuItem.Text = "Speichern...";
            this.speichernToolStripMenuItem.Click += new System.EventHandler(this.speichernToolStripMenuItem_Click);
            // 
            // entladenToolStripMenuItem
            // 
            this.entladenToolStripMenuItem.Name = "entladenToolStripMenuItem";
            this.entladenToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.entladenToolStripMenuItem.Text = "entladen";
            this.entladenToolStripMenuItem.Click += new System.EventHandler(this.entladenToolStripMenuItem_Click);
            // 
            // entleerenToolStripMenuItem
            // 
            this.entleerenToolStripMenuItem.Name = "entleerenToolStripMenuItem";
            this.entleerenToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.entleerenToolStripMenuItem.Text = "entleeren";
            this.entleerenToolStripMenuItem.Click += new System.EventHandler(this.entleerenToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(157, 6);
            // 
            // schliessenToolStripMenuItem
            // 
            this.schliessenToolStripMenuItem.Name = "schliessenToolStripMenuItem";
            this.schliessenToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.schliessenToolStripMenuItem.Text = "Schließen";
            this.schliessenToolStripMenuItem.Click += new System.EventHandler(this.Schließe);
            // 
            // beendenToolStripMenuItem
            // 
            this.beendenToolStripMenuItem.Enabled = false;
            this.beendenToolStripMenuItem.Name = "beendenToolStripMenuItem";
            this.beendenToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.beendenToolStripMenuItem.Text = "Beenden";
            this.beendenToolStripMenuItem.Click += new System.EventHandler(this.beendenToolStripMenuItem_Click);
            // 
            // bearbeitenToolStripMenuItem
            // 
            this.bearbeitenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.prüfeToolStripMenuItem,
            this.zumAnfangToolStripMenuItem,
            this.vorherigePositionToolStripMenuItem,
            this.nächstePositionToolStripMenuItem,
            this.datentypenErgänzenToolStripMenuItem,
            this.schlüsseltabellenErgänzenToolStripMenuItem,
            this.toolStripSeparator4,
            this.openOkstraWerkzeug});
            this.bearbeitenToolStripMenuItem.Name = "bearbeitenToolStripMenuItem";
            this.bearbeitenToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
            this.bearbeitenToolStripMenuItem.Text = "Bearbeiten";
            this.bearbeitenToolStripMenuItem.Visible = false;
            this.bearbeitenToolStripMenuItem.DropDownOpening += new System.EventHandler(this.bearbeitenToolStripMenuItem_DropDownOpening);
            // 
            // prüfeToolStripMenuItem
            // 
            this.prüfeToolStripMenuItem.Name = "prüfeToolStripMenuItem";
            this.prüfeToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.prüfeToolStripMenuItem.Text = "Prüfe";
            this.prüfeToolStripMenuItem.Click += new System.EventHandler(this.prüfeToolStripMenuItem_Click);
            // 
            // zumAnfangToolStripMenuItem
            // 
            this.zumAnfangToolStripMenuItem.Name = "zumAnfangToolStripMenuItem";
            this.zumAnfangToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.zumAnfangToolStripMenuItem.Text = "Zum Anfang";
            this.zumAnfangToolStripMenuItem.Click += new System.EventHandler(this.zumAnfangToolStripMenuItem_Click);
            // 
            // vorherigePositionToolStripMenuItem
            // 
            this.vorherigePositionToolStripMenuItem.Name = "vorherigePositionToolStripMenuItem";
            this.vorherigePositionToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.vorherigePositionToolStripMenuItem.Text = "Vorherige Position";
            this.vorherigePositionToolStripMenuItem.Click += new System.EventHandler(this.vorherigePositionToolStripMenuItem_Click);
            // 
            // nächstePositionToolStripMenuItem
            // 
            this.nächstePositionToolStripMenuItem.Name = "nächstePositionToolStripMenuItem";
            this.nächstePositionToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.nächstePositionToolStripMenuItem.Text = "Nächste Position";
            this.nächstePositionToolStripMenuItem.Click += new System.EventHandler(this.nächstePositionToolStripMenuItem_Click);
            // 
            // datentypenErgänzenToolStripMenuItem
            // 
            this.datentypenErgänzenToolStripMenuItem.Name = "datentypenErgänzenToolStripMenuItem";
            this.datentypenErgänzenToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.datentypenErgänzenToolStripMenuItem.Text = "Datentypen ergänzen";
            this.datentypenErgänzenToolStripMenuItem.Click += new System.EventHandler(this.datentypenErgänzenToolStripMenuItem_Click);
            // 
            // schlüsseltabellenErgänzenToolStripMenuItem
            // 
            this.schlüsseltabellenErgänzenToolStripMenuItem.Name = "schlüsseltabellenErgänzenToolStripMenuItem";
            this.schlüsseltabellenErgänzenToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.schlüsseltabellenErgänzenToolStripMenuItem.Text = "Schlüsseltabellen ergänzen";
            this.schlüsseltabellenErgänzenToolStripMenuItem.Click += new System.EventHandler(this.schlüsseltabellenErgänzenToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(227, 6);
            // 
            // openOkstraWerkzeug
            // 
            this.openOkstraWerkzeug.Name = "openOkstraWerkzeug";
            this.openOkstraWerkzeug.Size = new System.Drawing.Size(230, 22);
            this.openOkstraWerkzeug.Text = "Werkzeug öffnen...";
            this.openOkstraWerkzeug.Click += new System.EventHandler(this.openOkstraWerkzeug_Click);
            // 
            // ansichtToolStripMenuItem
            // 
            this.ansichtToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.herkunftAnzeigenToolStripMenuItem,
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem,
            this.inverseRelationenAnzeigenToolStripMenuItem,
            this.leereKnotenImBaumZeigenToolStripMenuItem,
            this.leereEinträgeInListeZeigenToolStripMenuItem,
            this.toolStripBlockTextBox});
            this.ansichtToolStripMenuItem.Name = "ansichtToolStripMenuItem";
            this.ansichtToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.ansichtToolStripMenuItem.Text = "Ansicht";
            this.ansichtToolStripMenuItem.Visible = false;
            this.ansichtToolStripMenuItem.DropDownOpening += new System.EventHandler(this.AktiviereAnsicht);
            // 
            // herkunftAnzeigenToolStripMenuItem
            // 
            this.herkunftAnzeigenToolStripMenuItem.Checked = true;
            this.herkunftAnzeigenToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.herkunftAnzeigenToolStripMenuItem.Name = "herkunftAnzeigenToolStripMenuItem";
            this.herkunftAnzeigenToolStripMenuItem.Size = new System.Drawing.Size(300, 22);
            this.herkunftAnzeigenToolStripMenuItem.Text = "Herkunft anzeigen";
            this.herkunftAnzeigenToolStripMenuItem.Click += new System.EventHandler(this.herkunftAnzeigenToolStripMenuItem_Click);
            // 
            // künstlicheEigenschaftenAnzeigenToolStripMenuItem
            // 
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem.Checked = true;
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem.Name = "künstlicheEigenschaftenAnzeigenToolStripMenuItem";
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem.Size = new System.Drawing.Size(300, 22);
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem.Text = "Künstliche Eigenschaften anzeigen";
            this.künstlicheEigenschaftenAnzeigenToolStripMenuItem.Click += new System.EventHandler(this.künstlicheEigenschaftenAnzeigenToolStripMenuItem_Click);
            // 
            // inverseRelationenAnzeigenToolStripMenuItem
            // 
            this.inverseRelationenAnzeigenToolStripMenuItem.Checked = true;
            this.inverseRelationenAnzeigenToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.inverseRelationenAnzeigenToolStripMenuItem.Name = "inverseRelationenAnzeigenToolStripMenuItem";
            this.inverseRelationenAnzeigenToolStripMenuItem.Size = new System.Drawing.Size(300, 22);
            this.inverseRelationenAnzeigenToolStripMenuItem.Text = "Inverse Relationen anzeigen";
            this.inverseRelationenAnzeigenToolStripMenuItem.Click += new System.EventHandler(this.inverseRelationenAnzeigenToolStripMenuItem_Click);
            // 
            // leereKnotenImBaumZeigenToolStripMenuItem
            // 
            this.leereKnotenImBaumZeigenToolStripMenuItem.Checked = true;
            this.leereKnotenImBaumZeigenToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.leereKnotenImBaumZeigenToolStripMenuItem.Name = "leereKnotenImBaumZeigenToolStripMenuItem";
            this.leereKnotenImBaumZeigenToolStripMenuItem.Size = new System.Drawing.Size(300, 22);
            this.leereKnotenImBaumZeigenToolStripMenuItem.Text = "Leere Elemente im Baum anzeigen";
            this.leereKnotenImBaumZeigenToolStripMenuItem.Click += new System.EventHandler(this.leereKnotenImBaumZeigenToolStripMenuItem_Click);
            // 
            // leereEinträgeInListeZeigenToolStripMenuItem
            // 
            this.leereEinträgeInListeZeigenToolStripMenuItem.Name = "leereEinträgeInListeZeigenToolStripMenuItem";
            this.leereEinträgeInListeZeigenToolStripMenuItem.Size = new System.Drawing.Size(300, 22);
            this.leereEinträgeInListeZeigenToolStripMenuItem.Text = "Leere Elemente in Liste anzeigen";
            this.leereEinträgeInListeZeigenToolStripMenuItem.Click += new System.EventHandler(this.leereEinträgeInListeZeigenToolStripMenuItem_Click);
            // 
            // toolStripBlockTextBox
            // 
            this.toolStripBlockTextBox.Name = "toolStripBlockTextBox";
            this.toolStripBlockTextBox.Size = new System.Drawing.Size(150, 23);
            this.toolStripBlockTextBox.Text = "25 weitere Elemente zeigen";
            this.toolStripBlockTextBox.ToolTipText = "Blockgröße";
            this.toolStripBlockTextBox.Enter += new System.EventHandler(this.SetzeBlockgröße);
            this.toolStripBlockTextBox.MouseLeave += new System.EventHandler(this.ÜbernimmBlockgröße);
            this.toolStripBlockTextBox.TextChanged += new System.EventHandler(this.PrüfeBlockgröße);
            // 
            // hilfeToolStripMenuItem
            // 
            this.hilfeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.hilfeAnzeigenToolStripMenuItem,
            this.toolStripSeparator1,
            this.protokollAnzeigenToolStripMenuItem,
            this.toolStripSeparator2,
            this.infoToolStripMenuItem});
            this.hilfeToolStripMenuItem.Name = "hilfeToolStripMenuItem";
            this.hilfeToolStripMenuItem.Size = new System.Drawing.Size(45, 20);
            this.hilfeToolStripMenuItem.Text = "Hilfe";
            this.hilfeToolStripMenuItem.Visible = false;
            // 
            // hilfeAnzeigenToolStripMenuItem
            // 
            this.hilfeAnzeigenToolStripMenuItem.Name = "hilfeAnzeigenToolStripMenuItem";
            this.hilfeAnzeigenToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.hilfeAnzeigenToolStripMenuItem.Text = "Hilfe anzeigen...";
            this.hilfeAnzeigenToolStripMenuItem.Click += new System.EventHandler(this.Öffne_Hilfe);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(187, 6);
            // 
            // protokollAnzeigenToolStripMenuItem
            // 
            this.protokollAnzeigenToolStripMenuItem.Name = "protokollAnzeigenToolStripMenuItem";
            this.protokollAnzeigenToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.protokollAnzeigenToolStripMenuItem.Text = "Protokoll anzeigen...";
            this.protokollAnzeigenToolStripMenuItem.Click += new System.EventHandler(this.Öffne_Protokoll);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(187, 6);
            // 
            // infoToolStripMenuItem
            // 
            this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
            this.infoToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.infoToolStripMenuItem.Text = "Info...";
            this.infoToolStripMenuItem.Click += new System.EventHandler(this.Öffne_Info);
            // 
            // explorerDialogPanelOben
            // 
            this.explorerDialogPanelOben.Location = new System.Drawing.Point(6, 25);
            this.explorerDialogPanelOben.Size = new System.Drawing.Size(996, 527);
            // 
            // explorerDialogBaum
            // 
            this.explorerDialogBaum.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.ExplorerDialogBaumBeforeExpand);
            this.explorerDialogBaum.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.NavigatorBaumAfterSelect);
            // 
            // explorerDialogRegister
            // 
            this.explorerDialogRegister.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.navigatorSpalte2});
            this.explorerDialogRegister.SelectedIndexChanged += new System.EventHandler(this.NavigatorRegisterSelectedIndexChanged);
            this.explorerDialogRegister.DoubleClick += new System.EventHandler(this.EditiereWert);
            // 
            // navigatorSpalte2
            // 
            this.navigatorSpalte2.Text = "Wert";
            this.navigatorSpalte2.Width = 600;
            // 
            // explorerDialogKontextMenü
            // 
            this.explorerDialogKontextMenü.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.kontextMenuNeu,
            this.kontextMenuExportiere,
            this.kontextMenuGeheDorthin,
            this.kontextMenuSetzeZurück,
            this.kontextMenuLöscheRelation,
            this.kontextMenuLöscheObjekt,
            this.kontextMenuSchemaToggle,
            this.kontextMenuOaToggle,
            this.kontextMenuKtToggle,
            this.kontextMenuKtAdd,
            this.kontextMenuKtRemove,
            this.kontextMenuKtClose,
            this.kontextMenuSrsRemove,
            this.kontextMenuFbvRemove});
            this.explorerDialogKontextMenü.Popup += new System.EventHandler(this.KontextMenüPopup);
            // 
            // kontextMenuNeu
            // 
            this.kontextMenuNeu.Index = 0;
            this.kontextMenuNeu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.kontextMenuNeuPunkt,
            this.kontextMenuNeuLinie,
            this.kontextMenuNeuFläche,
            this.kontextMenuNeuRelation});
            this.kontextMenuNeu.Text = "Neu";
            // 
            // kontextMenuNeuPunkt
            // 
            this.kontextMenuNeuPunkt.Index = 0;
            this.kontextMenuNeuPunkt.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemPunktDummy});
            this.kontextMenuNeuPunkt.Text = "Punkt";
            this.kontextMenuNeuPunkt.Popup += new System.EventHandler(this.neuerPunktPopup);
            // 
            // menuItemPunktDummy
            // 
            this.menuItemPunktDummy.Index = 0;
            this.menuItemPunktDummy.Text = "Dummy";
            // 
            // kontextMenuNeuLinie
            // 
            this.kontextMenuNeuLinie.Index = 1;
            this.kontextMenuNeuLinie.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemLinieDummy});
            this.kontextMenuNeuLinie.Text = "Linie";
            this.kontextMenuNeuLinie.Popup += new System.EventHandler(this.neueLiniePopup);
            // 
            // menuItemLinieDummy
            // 
            this.menuItemLinieDummy.Index = 0;
            this.menuItemLinieDummy.Text = "Dummy";
            // 
            // kontextMenuNeuFläche
            // 
            this.kontextMenuNeuFläche.Index = 2;
            this.kontextMenuNeuFläche.Text = "Fläche";
            this.kontextMenuNeuFläche.Click += new System.EventHandler(this.Fläche_Click);
            // 
            // kontextMenuNeuRelation
            // 
            this.kontextMenuNeuRelation.Index = 3;
            this.kontextMenuNeuRelation.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemRelationDummy});
            this.kontextMenuNeuRelation.Text = "Relation";
            this.kontextMenuNeuRelation.Click += new System.EventHandler(this.kontextMenuNeuRelation_Click);
            this.kontextMenuNeuRelation.Popup += new System.EventHandler(this.neueRelationPopup);
            // 
            // menuItemRelationDummy
            // 
            this.menuItemRelationDummy.Index = 0;
            this.menuItemRelationDummy.Text = "Dummy";
            // 
            // kontextMenuExportiere
            // 
            this.kontextMenuExportiere.Index = 1;
            this.kontextMenuExportiere.Text = "Markiere";
            this.kontextMenuExportiere.Click += new System.EventHandler(this.markiere_Click);
            // 
            // kontextMenuGeheDorthin
            // 
            this.kontextMenuGeheDorthin.Index = 2;
            this.kontextMenuGeheDorthin.Text = "Gehe dorthin";
            this.kontextMenuGeheDorthin.Click += new System.EventHandler(this.geheDorthin_Click);
            // 
            // kontextMenuSetzeZurück
            // 
            this.kontextMenuSetzeZurück.Index = 3;
            this.kontextMenuSetzeZurück.Text = "Setze zurück";
            this.kontextMenuSetzeZurück.Click += new System.EventHandler(this.setzeZurück_Click);
            // 
            // kontextMenuLöscheRelation
            // 
            this.kontextMenuLöscheRelation.Index = 4;
            this.kontextMenuLöscheRelation.Text = "Lösche Relation";
            this.kontextMenuLöscheRelation.Click += new System.EventHandler(this.löscheRelation_Click);
            // 
            // kontextMenuLöscheObjekt
            // 
            this.kontextMenuLöscheObjekt.Index = 5;
            this.kontextMenuLöscheObjekt.Text = "Lösche Objekt";
            this.kontextMenuLöscheObjekt.Click += new System.EventHandler(this.löscheObjekt_Click);
            // 
            // kontextMenuSchemaToggle
            // 
            this.kontextMenuSchemaToggle.Index = 6;
            this.kontextMenuSchemaToggle.Text = "Schema umschalten";
            this.kontextMenuSchemaToggle.Click += new System.EventHandler(this.toggleSchema_Click);
            // 
            // kontextMenuOaToggle
            // 
            this.kontextMenuOaToggle.Index = 7;
            this.kontextMenuOaToggle.Text = "Objektart umschalten";
            this.kontextMenuOaToggle.Click += new System.EventHandler(this.toggleOa_Click);
            // 
            // kontextMenuKtToggle
            // 
            this.kontextMenuKtToggle.Index = 8;
            this.kontextMenuKtToggle.Text = "Schlüsseleintrag umschalten";
            this.kontextMenuKtToggle.Click += new System.EventHandler(this.toggleKt_Click);
            // 
            // kontextMenuKtAdd
            // 
            this.kontextMenuKtAdd.Index = 9;
            this.kontextMenuKtAdd.Text = "Schlüsseleintrag hinzufügen";
            this.kontextMenuKtAdd.Click += new System.EventHandler(this.addKt_Click);
            // 
            // kontextMenuKtRemove
            // 
            this.kontextMenuKtRemove.Index = 10;
            this.kontextMenuKtRemove.Text = "Schlüsseleintrag entfernen";
            this.kontextMenuKtRemove.Click += new System.EventHandler(this.toggleKt_Click);
            // 
            // kontextMenuKtClose
            // 
            this.kontextMenuKtClose.Index = 11;
            this.kontextMenuKtClose.Text = "Schlüsseltabelle schließen";
            this.kontextMenuKtClose.Click += new System.EventHandler(this.closeKt_Click);
            // 
            // kontextMenuSrsRemove
            // 
            this.kontextMenuSrsRemove.Index = 12;
            this.kontextMenuSrsRemove.Text = "Koordinatenreferenzsystem entfernen";
            this.kontextMenuSrsRemove.Click += new System.EventHandler(this.srs_Remove);
            // 
            // kontextMenuFbvRemove
            // 
            this.kontextMenuFbvRemove.Index = 13;
            this.kontextMenuFbvRemove.Text = "Fachbedeutungsliste entfernen";
            this.kontextMenuFbvRemove.Click += new System.EventHandler(this.fbv_Remove);
            // 
            // Navigator
            // 
            this.ClientSize = new System.Drawing.Size(1008, 585);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Navigator";
            this.Text = "Navigator";
            this.Activated += new System.EventHandler(this.Aktiviere);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrichAb);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
