namespace DatevSchnittstelle
{
    partial class frmDatevSchnittstelle
    {
        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem27 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem9 = new DevExpress.Utils.ToolTipItem();
            this.btnLoadProps = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.lblSTapelVom = new DevExpress.XtraEditors.LabelControl();
            this.btnGetSelect3edStapelNumber = new DevExpress.XtraEditors.SimpleButton();
            this.cbStapelNummer = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnLaufendeDaten = new DevExpress.XtraEditors.SimpleButton();
            this.btnSmartConfig = new DevExpress.XtraEditors.SimpleButton();
            this.btnReadBankStapel = new DevExpress.XtraEditors.SimpleButton();
            this.btnSchnittstellezurücksetzen = new DevExpress.XtraEditors.SimpleButton();
            this.dateEdit1 = new DevExpress.XtraEditors.DateEdit();
            this.btnPreCheckData = new DevExpress.XtraEditors.SimpleButton();
            this.btnLaufendeDatenProbe = new DevExpress.XtraEditors.SimpleButton();
            this.cbMandantenAuswahl = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnBankundKassenabgleich = new DevExpress.XtraEditors.SimpleButton();
            this.btnBankProbe = new DevExpress.XtraEditors.SimpleButton();
            this.btnOpenKontenrahmen = new DevExpress.XtraEditors.SimpleButton();
            this.btnGenerateStammdaten = new DevExpress.XtraEditors.SimpleButton();
            this.btnBuchungsstapelProbe = new DevExpress.XtraEditors.SimpleButton();
            this.cboBuchungsJahre = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cboBuchungsMonat = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnBuchungsstapelErzeugen = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroupEinstellungen = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItembtnLoadProps = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnOpenKontenrahmen = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnSmartConfig = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupDatensätzeerzeugen = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemcboBuchungsJahre = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemcboBuchungsMonat = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnBuchungsstapelErzeugen = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnBuchungsstapelProbe = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnBankundKassenabgleich = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemsimpleButtonBankProbe = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnGenerateStammdaten = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnLaufendeDatenProbe = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnPreCheckData = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupDiverses = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemdateEdit1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnSchnittstellezurücksetzen = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnReadBankStapel = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnLaufendeDaten = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupStapelwiederholen = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemcbStapelNummer = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnGetSelect3edStapelNumber = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemlblSTapelVom = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItemcbMandantenAuswahl = new DevExpress.XtraLayout.LayoutControlItem();
            this.xpCollection1 = new DevExpress.Xpo.XPCollection(this.components);
            this.btnSaveStammdaten = new DevExpress.XtraEditors.SimpleButton();
            this.btnBuchungsstapelSpeichern = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.btnBuchungsstapelProbeSpeichern = new DevExpress.XtraEditors.SimpleButton();
            this.btnaktuellenMonatexportieren = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbStapelNummer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEdit1.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMandantenAuswahl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboBuchungsJahre.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboBuchungsMonat.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupEinstellungen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLoadProps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnOpenKontenrahmen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnSmartConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDatensätzeerzeugen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsJahre)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsMonat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelErzeugen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelProbe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBankundKassenabgleich)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemsimpleButtonBankProbe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnGenerateStammdaten)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDatenProbe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnPreCheckData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDiverses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemdateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnSchnittstellezurücksetzen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnReadBankStapel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDaten)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupStapelwiederholen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcbStapelNummer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnGetSelect3edStapelNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemlblSTapelVom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcbMandantenAuswahl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xpCollection1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnLoadProps
            // 
            this.btnLoadProps.Location = new System.Drawing.Point(24, 68);
            this.btnLoadProps.Name = "btnLoadProps";
            this.btnLoadProps.Size = new System.Drawing.Size(112, 22);
            this.btnLoadProps.StyleController = this.layoutControl1;
            this.btnLoadProps.TabIndex = 0;
            this.btnLoadProps.Text = "Einstellungen Datev";
            this.btnLoadProps.Click += new System.EventHandler(this.btnLoadProps_Click);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.lblSTapelVom);
            this.layoutControl1.Controls.Add(this.btnGetSelect3edStapelNumber);
            this.layoutControl1.Controls.Add(this.cbStapelNummer);
            this.layoutControl1.Controls.Add(this.btnLaufendeDaten);
            this.layoutControl1.Controls.Add(this.btnSmartConfig);
            this.layoutControl1.Controls.Add(this.btnReadBankStapel);
            this.layoutControl1.Controls.Add(this.btnSchnittstellezurücksetzen);
            this.layoutControl1.Controls.Add(this.dateEdit1);
            this.layoutControl1.Controls.Add(this.btnPreCheckData);
            this.layoutControl1.Controls.Add(this.btnLaufendeDatenProbe);
            this.layoutControl1.Controls.Add(this.cbMandantenAuswahl);
            this.layoutControl1.Controls.Add(this.btnBankundKassenabgleich);
            this.layoutControl1.Controls.Add(this.btnBankProbe);
            this.layoutControl1.Controls.Add(this.btnOpenKontenrahmen);
            this.layoutControl1.Controls.Add(this.btnGenerateStammdaten);
            this.layoutControl1.Controls.Add(this.btnBuchungsstapelProbe);
            this.layoutControl1.Controls.Add(this.btnLoadProps);
            this.layoutControl1.Controls.Add(this.cboBuchungsJahre);
            this.layoutControl1.Controls.Add(this.cboBuchungsMonat);
            this.layoutControl1.Controls.Add(this.btnBuchungsstapelErzeugen);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(628, 498);
            this.layoutControl1.TabIndex = 15;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // lblSTapelVom
            // 
            this.lblSTapelVom.Location = new System.Drawing.Point(24, 401);
            this.lblSTapelVom.Name = "lblSTapelVom";
            this.lblSTapelVom.Size = new System.Drawing.Size(70, 13);
            this.lblSTapelVom.StyleController = this.layoutControl1;
            this.lblSTapelVom.TabIndex = 25;
            this.lblSTapelVom.Text = "labelControl3";
            // 
            // btnGetSelect3edStapelNumber
            // 
            this.btnGetSelect3edStapelNumber.Location = new System.Drawing.Point(293, 375);
            this.btnGetSelect3edStapelNumber.Name = "btnGetSelect3edStapelNumber";
            this.btnGetSelect3edStapelNumber.Size = new System.Drawing.Size(255, 22);
            this.btnGetSelect3edStapelNumber.StyleController = this.layoutControl1;
            this.btnGetSelect3edStapelNumber.TabIndex = 24;
            this.btnGetSelect3edStapelNumber.Text = "Stapel nochmals abholen";
            this.btnGetSelect3edStapelNumber.Click += new System.EventHandler(this.btnGetSelect3edStapelNumber_Click);
            // 
            // cbStapelNummer
            // 
            this.cbStapelNummer.Location = new System.Drawing.Point(158, 375);
            this.cbStapelNummer.Name = "cbStapelNummer";
            this.cbStapelNummer.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbStapelNummer.Size = new System.Drawing.Size(131, 20);
            this.cbStapelNummer.StyleController = this.layoutControl1;
            this.cbStapelNummer.TabIndex = 23;
            this.cbStapelNummer.SelectedIndexChanged += new System.EventHandler(this.cbStapelNummer_SelectedIndexChanged);
            // 
            // btnLaufendeDaten
            // 
            this.btnLaufendeDaten.Location = new System.Drawing.Point(228, 242);
            this.btnLaufendeDaten.Name = "btnLaufendeDaten";
            this.btnLaufendeDaten.Size = new System.Drawing.Size(344, 22);
            this.btnLaufendeDaten.StyleController = this.layoutControl1;
            this.btnLaufendeDaten.TabIndex = 22;
            this.btnLaufendeDaten.Text = "Laufende Daten";
            this.btnLaufendeDaten.Click += new System.EventHandler(this.BtnLaufendeDaten_Click);
            // 
            // btnSmartConfig
            // 
            this.btnSmartConfig.Location = new System.Drawing.Point(303, 68);
            this.btnSmartConfig.Name = "btnSmartConfig";
            this.btnSmartConfig.Size = new System.Drawing.Size(269, 22);
            this.btnSmartConfig.StyleController = this.layoutControl1;
            this.btnSmartConfig.TabIndex = 21;
            this.btnSmartConfig.Text = "Individual Config";
            this.btnSmartConfig.Click += new System.EventHandler(this.btnSmartConfig_Click);
            // 
            // btnReadBankStapel
            // 
            this.btnReadBankStapel.Location = new System.Drawing.Point(24, 294);
            this.btnReadBankStapel.Name = "btnReadBankStapel";
            this.btnReadBankStapel.Size = new System.Drawing.Size(548, 22);
            this.btnReadBankStapel.StyleController = this.layoutControl1;
            this.btnReadBankStapel.TabIndex = 20;
            this.btnReadBankStapel.Text = "Bankstapel einlesen";
            this.btnReadBankStapel.Click += new System.EventHandler(this.btnReadBankStapel_Click);
            // 
            // btnSchnittstellezurücksetzen
            // 
            this.btnSchnittstellezurücksetzen.Location = new System.Drawing.Point(293, 346);
            this.btnSchnittstellezurücksetzen.Name = "btnSchnittstellezurücksetzen";
            this.btnSchnittstellezurücksetzen.Size = new System.Drawing.Size(255, 22);
            this.btnSchnittstellezurücksetzen.StyleController = this.layoutControl1;
            this.btnSchnittstellezurücksetzen.TabIndex = 19;
            this.btnSchnittstellezurücksetzen.Text = "Schnittstelle zurücksetzen";
            this.btnSchnittstellezurücksetzen.Click += new System.EventHandler(this.simpleButton5_Click);
            // 
            // dateEdit1
            // 
            this.dateEdit1.EditValue = null;
            this.dateEdit1.Location = new System.Drawing.Point(158, 346);
            this.dateEdit1.Name = "dateEdit1";
            this.dateEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateEdit1.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateEdit1.Size = new System.Drawing.Size(131, 20);
            this.dateEdit1.StyleController = this.layoutControl1;
            this.dateEdit1.TabIndex = 18;
            // 
            // btnPreCheckData
            // 
            this.btnPreCheckData.Location = new System.Drawing.Point(24, 218);
            this.btnPreCheckData.Name = "btnPreCheckData";
            this.btnPreCheckData.Size = new System.Drawing.Size(200, 22);
            this.btnPreCheckData.StyleController = this.layoutControl1;
            this.btnPreCheckData.TabIndex = 17;
            this.btnPreCheckData.Text = "PreCheck";
            this.btnPreCheckData.Click += new System.EventHandler(this.btnPreCheckData_Click);
            // 
            // btnLaufendeDatenProbe
            // 
            this.btnLaufendeDatenProbe.Location = new System.Drawing.Point(228, 268);
            this.btnLaufendeDatenProbe.Name = "btnLaufendeDatenProbe";
            this.btnLaufendeDatenProbe.Size = new System.Drawing.Size(344, 22);
            this.btnLaufendeDatenProbe.StyleController = this.layoutControl1;
            this.btnLaufendeDatenProbe.TabIndex = 16;
            this.btnLaufendeDatenProbe.Text = "Laufende Daten Probe";
            this.btnLaufendeDatenProbe.Click += new System.EventHandler(this.btnLaufendeDatenProbe_Click);
            // 
            // cbMandantenAuswahl
            // 
            this.cbMandantenAuswahl.Location = new System.Drawing.Point(146, 12);
            this.cbMandantenAuswahl.Name = "cbMandantenAuswahl";
            this.cbMandantenAuswahl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbMandantenAuswahl.Size = new System.Drawing.Size(438, 20);
            this.cbMandantenAuswahl.StyleController = this.layoutControl1;
            this.cbMandantenAuswahl.TabIndex = 15;
            this.cbMandantenAuswahl.SelectedIndexChanged += new System.EventHandler(this.cbMandantenAuswahl_SelectedIndexChanged);
            // 
            // btnBankundKassenabgleich
            // 
            this.btnBankundKassenabgleich.Location = new System.Drawing.Point(228, 190);
            this.btnBankundKassenabgleich.Name = "btnBankundKassenabgleich";
            this.btnBankundKassenabgleich.Size = new System.Drawing.Size(344, 22);
            this.btnBankundKassenabgleich.StyleController = this.layoutControl1;
            this.btnBankundKassenabgleich.TabIndex = 13;
            this.btnBankundKassenabgleich.Text = "Bank und Kassenabgleich";
            this.btnBankundKassenabgleich.Click += new System.EventHandler(this.simpleButton4_Click);
            // 
            // btnBankProbe
            // 
            this.btnBankProbe.Location = new System.Drawing.Point(228, 216);
            this.btnBankProbe.Name = "btnBankProbe";
            this.btnBankProbe.Size = new System.Drawing.Size(344, 22);
            this.btnBankProbe.StyleController = this.layoutControl1;
            this.btnBankProbe.TabIndex = 14;
            this.btnBankProbe.Text = "Bank und Kassenabgleich Probe";
            this.btnBankProbe.Click += new System.EventHandler(this.simpleButtonBankProbe_Click);
            // 
            // btnOpenKontenrahmen
            // 
            this.btnOpenKontenrahmen.Location = new System.Drawing.Point(140, 68);
            this.btnOpenKontenrahmen.Name = "btnOpenKontenrahmen";
            this.btnOpenKontenrahmen.Size = new System.Drawing.Size(159, 22);
            this.btnOpenKontenrahmen.StyleController = this.layoutControl1;
            this.btnOpenKontenrahmen.TabIndex = 11;
            this.btnOpenKontenrahmen.Text = "Einstellungen Kontenrahmen";
            this.btnOpenKontenrahmen.Click += new System.EventHandler(this.btnOpenKontenrahmen_Click);
            // 
            // btnGenerateStammdaten
            // 
            this.btnGenerateStammdaten.Location = new System.Drawing.Point(24, 320);
            this.btnGenerateStammdaten.Name = "btnGenerateStammdaten";
            this.btnGenerateStammdaten.Size = new System.Drawing.Size(548, 22);
            this.btnGenerateStammdaten.StyleController = this.layoutControl1;
            this.btnGenerateStammdaten.TabIndex = 1;
            this.btnGenerateStammdaten.Text = "Stammdaten erzeugen";
            this.btnGenerateStammdaten.Click += new System.EventHandler(this.btnGenerateStammdaten_Click);
            // 
            // btnBuchungsstapelProbe
            // 
            this.btnBuchungsstapelProbe.Location = new System.Drawing.Point(228, 164);
            this.btnBuchungsstapelProbe.Name = "btnBuchungsstapelProbe";
            this.btnBuchungsstapelProbe.Size = new System.Drawing.Size(344, 22);
            this.btnBuchungsstapelProbe.StyleController = this.layoutControl1;
            this.btnBuchungsstapelProbe.TabIndex = 9;
            this.btnBuchungsstapelProbe.Text = "Buchungsstapel Probe";
            this.btnBuchungsstapelProbe.Click += new System.EventHandler(this.btnBuchungsstapelProbe_Click);
            // 
            // cboBuchungsJahre
            // 
            this.cboBuchungsJahre.Location = new System.Drawing.Point(24, 154);
            this.cboBuchungsJahre.Name = "cboBuchungsJahre";
            this.cboBuchungsJahre.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboBuchungsJahre.Properties.DropDownItemHeight = 20;
            this.cboBuchungsJahre.Size = new System.Drawing.Size(200, 20);
            this.cboBuchungsJahre.StyleController = this.layoutControl1;
            this.cboBuchungsJahre.TabIndex = 6;
            this.cboBuchungsJahre.SelectedIndexChanged += new System.EventHandler(this.cboBuchungsJahre_SelectedIndexChanged);
            // 
            // cboBuchungsMonat
            // 
            this.cboBuchungsMonat.Location = new System.Drawing.Point(24, 194);
            this.cboBuchungsMonat.Name = "cboBuchungsMonat";
            this.cboBuchungsMonat.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboBuchungsMonat.Size = new System.Drawing.Size(200, 20);
            this.cboBuchungsMonat.StyleController = this.layoutControl1;
            this.cboBuchungsMonat.TabIndex = 4;
            this.cboBuchungsMonat.SelectedIndexChanged += new System.EventHandler(this.cboBuchungsMonat_SelectedIndexChanged);
            // 
            // btnBuchungsstapelErzeugen
            // 
            this.btnBuchungsstapelErzeugen.Location = new System.Drawing.Point(228, 138);
            this.btnBuchungsstapelErzeugen.Name = "btnBuchungsstapelErzeugen";
            this.btnBuchungsstapelErzeugen.Size = new System.Drawing.Size(344, 22);
            this.btnBuchungsstapelErzeugen.StyleController = this.layoutControl1;
            this.btnBuchungsstapelErzeugen.TabIndex = 3;
            this.btnBuchungsstapelErzeugen.Text = "Buchungsstapel erzeugen";
            this.btnBuchungsstapelErzeugen.Click += new System.EventHandler(this.Create_Buchungsstapel);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem1,
            this.layoutControlGroupEinstellungen,
            this.layoutControlGroupDatensätzeerzeugen,
            this.layoutControlItemcbMandantenAuswahl});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(628, 498);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new System.Drawing.Point(576, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(32, 478);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroupEinstellungen
            // 
            this.layoutControlGroupEinstellungen.CustomizationFormText = "Einstellungen";
            this.layoutControlGroupEinstellungen.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItembtnLoadProps,
            this.layoutControlItembtnOpenKontenrahmen,
            this.layoutControlItembtnSmartConfig});
            this.layoutControlGroupEinstellungen.Location = new System.Drawing.Point(0, 24);
            this.layoutControlGroupEinstellungen.Name = "layoutControlGroupEinstellungen";
            this.layoutControlGroupEinstellungen.Size = new System.Drawing.Size(576, 70);
            this.layoutControlGroupEinstellungen.Text = "Einstellungen";
            // 
            // layoutControlItembtnLoadProps
            // 
            this.layoutControlItembtnLoadProps.Control = this.btnLoadProps;
            this.layoutControlItembtnLoadProps.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItembtnLoadProps.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItembtnLoadProps.Name = "layoutControlItembtnLoadProps";
            this.layoutControlItembtnLoadProps.Size = new System.Drawing.Size(116, 26);
            this.layoutControlItembtnLoadProps.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnLoadProps.TextVisible = false;
            // 
            // layoutControlItembtnOpenKontenrahmen
            // 
            this.layoutControlItembtnOpenKontenrahmen.Control = this.btnOpenKontenrahmen;
            this.layoutControlItembtnOpenKontenrahmen.CustomizationFormText = "layoutControlItem2";
            this.layoutControlItembtnOpenKontenrahmen.Location = new System.Drawing.Point(116, 0);
            this.layoutControlItembtnOpenKontenrahmen.Name = "layoutControlItembtnOpenKontenrahmen";
            this.layoutControlItembtnOpenKontenrahmen.Size = new System.Drawing.Size(163, 26);
            this.layoutControlItembtnOpenKontenrahmen.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnOpenKontenrahmen.TextVisible = false;
            // 
            // layoutControlItembtnSmartConfig
            // 
            this.layoutControlItembtnSmartConfig.Control = this.btnSmartConfig;
            this.layoutControlItembtnSmartConfig.Location = new System.Drawing.Point(279, 0);
            this.layoutControlItembtnSmartConfig.Name = "layoutControlItembtnSmartConfig";
            this.layoutControlItembtnSmartConfig.Size = new System.Drawing.Size(273, 26);
            this.layoutControlItembtnSmartConfig.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnSmartConfig.TextVisible = false;
            // 
            // layoutControlGroupDatensätzeerzeugen
            // 
            this.layoutControlGroupDatensätzeerzeugen.CustomizationFormText = "Datensätze erzeugen";
            this.layoutControlGroupDatensätzeerzeugen.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemcboBuchungsJahre,
            this.layoutControlItemcboBuchungsMonat,
            this.layoutControlItembtnBuchungsstapelErzeugen,
            this.layoutControlItembtnBuchungsstapelProbe,
            this.layoutControlItembtnBankundKassenabgleich,
            this.layoutControlItemsimpleButtonBankProbe,
            this.layoutControlItembtnGenerateStammdaten,
            this.layoutControlItembtnLaufendeDatenProbe,
            this.layoutControlItembtnPreCheckData,
            this.layoutControlGroupDiverses,
            this.layoutControlItembtnReadBankStapel,
            this.layoutControlItembtnLaufendeDaten,
            this.layoutControlGroupStapelwiederholen});
            this.layoutControlGroupDatensätzeerzeugen.Location = new System.Drawing.Point(0, 94);
            this.layoutControlGroupDatensätzeerzeugen.Name = "layoutControlGroupDatensätzeerzeugen";
            this.layoutControlGroupDatensätzeerzeugen.Size = new System.Drawing.Size(576, 384);
            this.layoutControlGroupDatensätzeerzeugen.Text = "Datensätze erzeugen";
            // 
            // layoutControlItemcboBuchungsJahre
            // 
            this.layoutControlItemcboBuchungsJahre.Control = this.cboBuchungsJahre;
            this.layoutControlItemcboBuchungsJahre.CustomizationFormText = "Buchungsjahr auswählen";
            this.layoutControlItemcboBuchungsJahre.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemcboBuchungsJahre.Name = "layoutControlItemcboBuchungsJahre";
            this.layoutControlItemcboBuchungsJahre.Size = new System.Drawing.Size(204, 40);
            this.layoutControlItemcboBuchungsJahre.Text = "Buchungsjahr auswählen";
            this.layoutControlItemcboBuchungsJahre.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItemcboBuchungsJahre.TextSize = new System.Drawing.Size(130, 13);
            // 
            // layoutControlItemcboBuchungsMonat
            // 
            this.layoutControlItemcboBuchungsMonat.Control = this.cboBuchungsMonat;
            this.layoutControlItemcboBuchungsMonat.CustomizationFormText = "Monat auswählen";
            this.layoutControlItemcboBuchungsMonat.Location = new System.Drawing.Point(0, 40);
            this.layoutControlItemcboBuchungsMonat.Name = "layoutControlItemcboBuchungsMonat";
            this.layoutControlItemcboBuchungsMonat.Size = new System.Drawing.Size(204, 40);
            this.layoutControlItemcboBuchungsMonat.Text = "Monat auswählen";
            this.layoutControlItemcboBuchungsMonat.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItemcboBuchungsMonat.TextSize = new System.Drawing.Size(130, 13);
            // 
            // layoutControlItembtnBuchungsstapelErzeugen
            // 
            this.layoutControlItembtnBuchungsstapelErzeugen.Control = this.btnBuchungsstapelErzeugen;
            this.layoutControlItembtnBuchungsstapelErzeugen.CustomizationFormText = "layoutControlItem5";
            this.layoutControlItembtnBuchungsstapelErzeugen.Location = new System.Drawing.Point(204, 0);
            this.layoutControlItembtnBuchungsstapelErzeugen.Name = "layoutControlItembtnBuchungsstapelErzeugen";
            this.layoutControlItembtnBuchungsstapelErzeugen.Size = new System.Drawing.Size(348, 26);
            this.layoutControlItembtnBuchungsstapelErzeugen.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnBuchungsstapelErzeugen.TextVisible = false;
            // 
            // layoutControlItembtnBuchungsstapelProbe
            // 
            this.layoutControlItembtnBuchungsstapelProbe.Control = this.btnBuchungsstapelProbe;
            this.layoutControlItembtnBuchungsstapelProbe.CustomizationFormText = "layoutControlItem6";
            this.layoutControlItembtnBuchungsstapelProbe.Location = new System.Drawing.Point(204, 26);
            this.layoutControlItembtnBuchungsstapelProbe.Name = "layoutControlItembtnBuchungsstapelProbe";
            this.layoutControlItembtnBuchungsstapelProbe.Size = new System.Drawing.Size(348, 26);
            this.layoutControlItembtnBuchungsstapelProbe.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnBuchungsstapelProbe.TextVisible = false;
            // 
            // layoutControlItembtnBankundKassenabgleich
            // 
            this.layoutControlItembtnBankundKassenabgleich.Control = this.btnBankundKassenabgleich;
            this.layoutControlItembtnBankundKassenabgleich.CustomizationFormText = "layoutControlItem7";
            this.layoutControlItembtnBankundKassenabgleich.Location = new System.Drawing.Point(204, 52);
            this.layoutControlItembtnBankundKassenabgleich.Name = "layoutControlItembtnBankundKassenabgleich";
            this.layoutControlItembtnBankundKassenabgleich.Size = new System.Drawing.Size(348, 26);
            this.layoutControlItembtnBankundKassenabgleich.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnBankundKassenabgleich.TextVisible = false;
            // 
            // layoutControlItemsimpleButtonBankProbe
            // 
            this.layoutControlItemsimpleButtonBankProbe.Control = this.btnBankProbe;
            this.layoutControlItemsimpleButtonBankProbe.CustomizationFormText = "layoutControlItem8";
            this.layoutControlItemsimpleButtonBankProbe.Location = new System.Drawing.Point(204, 78);
            this.layoutControlItemsimpleButtonBankProbe.Name = "layoutControlItemsimpleButtonBankProbe";
            this.layoutControlItemsimpleButtonBankProbe.Size = new System.Drawing.Size(348, 26);
            this.layoutControlItemsimpleButtonBankProbe.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemsimpleButtonBankProbe.TextVisible = false;
            // 
            // layoutControlItembtnGenerateStammdaten
            // 
            this.layoutControlItembtnGenerateStammdaten.Control = this.btnGenerateStammdaten;
            this.layoutControlItembtnGenerateStammdaten.CustomizationFormText = "layoutControlItem9";
            this.layoutControlItembtnGenerateStammdaten.Location = new System.Drawing.Point(0, 182);
            this.layoutControlItembtnGenerateStammdaten.Name = "layoutControlItembtnGenerateStammdaten";
            this.layoutControlItembtnGenerateStammdaten.Size = new System.Drawing.Size(552, 26);
            this.layoutControlItembtnGenerateStammdaten.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnGenerateStammdaten.TextVisible = false;
            // 
            // layoutControlItembtnLaufendeDatenProbe
            // 
            this.layoutControlItembtnLaufendeDatenProbe.Control = this.btnLaufendeDatenProbe;
            this.layoutControlItembtnLaufendeDatenProbe.Location = new System.Drawing.Point(204, 130);
            this.layoutControlItembtnLaufendeDatenProbe.Name = "layoutControlItembtnLaufendeDatenProbe";
            this.layoutControlItembtnLaufendeDatenProbe.Size = new System.Drawing.Size(348, 26);
            this.layoutControlItembtnLaufendeDatenProbe.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnLaufendeDatenProbe.TextVisible = false;
            // 
            // layoutControlItembtnPreCheckData
            // 
            this.layoutControlItembtnPreCheckData.Control = this.btnPreCheckData;
            this.layoutControlItembtnPreCheckData.Location = new System.Drawing.Point(0, 80);
            this.layoutControlItembtnPreCheckData.Name = "layoutControlItembtnPreCheckData";
            this.layoutControlItembtnPreCheckData.Size = new System.Drawing.Size(204, 76);
            this.layoutControlItembtnPreCheckData.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnPreCheckData.TextVisible = false;
            // 
            // layoutControlGroupDiverses
            // 
            this.layoutControlGroupDiverses.ExpandButtonVisible = true;
            this.layoutControlGroupDiverses.Expanded = false;
            this.layoutControlGroupDiverses.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemdateEdit1,
            this.layoutControlItembtnSchnittstellezurücksetzen});
            this.layoutControlGroupDiverses.Location = new System.Drawing.Point(0, 208);
            this.layoutControlGroupDiverses.Name = "layoutControlGroupDiverses";
            this.layoutControlGroupDiverses.Size = new System.Drawing.Size(552, 29);
            this.layoutControlGroupDiverses.Text = "Diverses";
            // 
            // layoutControlItemdateEdit1
            // 
            this.layoutControlItemdateEdit1.Control = this.dateEdit1;
            this.layoutControlItemdateEdit1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemdateEdit1.Name = "layoutControlItemdateEdit1";
            this.layoutControlItemdateEdit1.Size = new System.Drawing.Size(269, 26);
            this.layoutControlItemdateEdit1.Text = "Datum Rücksetzen";
            this.layoutControlItemdateEdit1.TextSize = new System.Drawing.Size(130, 13);
            // 
            // layoutControlItembtnSchnittstellezurücksetzen
            // 
            this.layoutControlItembtnSchnittstellezurücksetzen.Control = this.btnSchnittstellezurücksetzen;
            this.layoutControlItembtnSchnittstellezurücksetzen.Location = new System.Drawing.Point(269, 0);
            this.layoutControlItembtnSchnittstellezurücksetzen.Name = "layoutControlItembtnSchnittstellezurücksetzen";
            this.layoutControlItembtnSchnittstellezurücksetzen.Size = new System.Drawing.Size(259, 26);
            this.layoutControlItembtnSchnittstellezurücksetzen.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnSchnittstellezurücksetzen.TextVisible = false;
            // 
            // layoutControlItembtnReadBankStapel
            // 
            this.layoutControlItembtnReadBankStapel.Control = this.btnReadBankStapel;
            this.layoutControlItembtnReadBankStapel.Location = new System.Drawing.Point(0, 156);
            this.layoutControlItembtnReadBankStapel.Name = "layoutControlItembtnReadBankStapel";
            this.layoutControlItembtnReadBankStapel.Size = new System.Drawing.Size(552, 26);
            this.layoutControlItembtnReadBankStapel.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnReadBankStapel.TextVisible = false;
            // 
            // layoutControlItembtnLaufendeDaten
            // 
            this.layoutControlItembtnLaufendeDaten.Control = this.btnLaufendeDaten;
            this.layoutControlItembtnLaufendeDaten.Location = new System.Drawing.Point(204, 104);
            this.layoutControlItembtnLaufendeDaten.Name = "layoutControlItembtnLaufendeDaten";
            this.layoutControlItembtnLaufendeDaten.Size = new System.Drawing.Size(348, 26);
            this.layoutControlItembtnLaufendeDaten.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnLaufendeDaten.TextVisible = false;
            // 
            // layoutControlGroupStapelwiederholen
            // 
            this.layoutControlGroupStapelwiederholen.ExpandButtonVisible = true;
            this.layoutControlGroupStapelwiederholen.Expanded = false;
            this.layoutControlGroupStapelwiederholen.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemcbStapelNummer,
            this.layoutControlItembtnGetSelect3edStapelNumber,
            this.layoutControlItemlblSTapelVom,
            this.emptySpaceItem2});
            this.layoutControlGroupStapelwiederholen.Location = new System.Drawing.Point(0, 237);
            this.layoutControlGroupStapelwiederholen.Name = "layoutControlGroupStapelwiederholen";
            this.layoutControlGroupStapelwiederholen.Size = new System.Drawing.Size(552, 103);
            this.layoutControlGroupStapelwiederholen.Text = "Stapel wiederholen";
            // 
            // layoutControlItemcbStapelNummer
            // 
            this.layoutControlItemcbStapelNummer.Control = this.cbStapelNummer;
            this.layoutControlItemcbStapelNummer.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemcbStapelNummer.Name = "layoutControlItemcbStapelNummer";
            this.layoutControlItemcbStapelNummer.Size = new System.Drawing.Size(269, 26);
            this.layoutControlItemcbStapelNummer.Text = "Stapelnummer";
            this.layoutControlItemcbStapelNummer.TextSize = new System.Drawing.Size(130, 13);
            // 
            // layoutControlItembtnGetSelect3edStapelNumber
            // 
            this.layoutControlItembtnGetSelect3edStapelNumber.Control = this.btnGetSelect3edStapelNumber;
            this.layoutControlItembtnGetSelect3edStapelNumber.Location = new System.Drawing.Point(269, 0);
            this.layoutControlItembtnGetSelect3edStapelNumber.Name = "layoutControlItembtnGetSelect3edStapelNumber";
            this.layoutControlItembtnGetSelect3edStapelNumber.Size = new System.Drawing.Size(259, 26);
            this.layoutControlItembtnGetSelect3edStapelNumber.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnGetSelect3edStapelNumber.TextVisible = false;
            // 
            // layoutControlItemlblSTapelVom
            // 
            this.layoutControlItemlblSTapelVom.Control = this.lblSTapelVom;
            this.layoutControlItemlblSTapelVom.Location = new System.Drawing.Point(0, 26);
            this.layoutControlItemlblSTapelVom.Name = "layoutControlItemlblSTapelVom";
            this.layoutControlItemlblSTapelVom.Size = new System.Drawing.Size(74, 33);
            this.layoutControlItemlblSTapelVom.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemlblSTapelVom.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(74, 26);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(454, 33);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItemcbMandantenAuswahl
            // 
            this.layoutControlItemcbMandantenAuswahl.Control = this.cbMandantenAuswahl;
            this.layoutControlItemcbMandantenAuswahl.CustomizationFormText = "Mandantenauswahl";
            this.layoutControlItemcbMandantenAuswahl.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemcbMandantenAuswahl.Name = "layoutControlItemcbMandantenAuswahl";
            this.layoutControlItemcbMandantenAuswahl.Size = new System.Drawing.Size(576, 24);
            this.layoutControlItemcbMandantenAuswahl.Text = "Mandantenauswahl";
            this.layoutControlItemcbMandantenAuswahl.TextSize = new System.Drawing.Size(130, 13);
            // 
            // btnSaveStammdaten
            // 
            this.btnSaveStammdaten.Location = new System.Drawing.Point(212, 284);
            this.btnSaveStammdaten.Name = "btnSaveStammdaten";
            this.btnSaveStammdaten.Size = new System.Drawing.Size(194, 23);
            this.btnSaveStammdaten.TabIndex = 2;
            this.btnSaveStammdaten.Text = "Stammdaten speichern";
            this.btnSaveStammdaten.Visible = false;
            this.btnSaveStammdaten.Click += new System.EventHandler(this.btnSaveStammdaten_Click);
            // 
            // btnBuchungsstapelSpeichern
            // 
            this.btnBuchungsstapelSpeichern.Location = new System.Drawing.Point(210, 313);
            this.btnBuchungsstapelSpeichern.Name = "btnBuchungsstapelSpeichern";
            this.btnBuchungsstapelSpeichern.Size = new System.Drawing.Size(194, 23);
            this.btnBuchungsstapelSpeichern.TabIndex = 5;
            this.btnBuchungsstapelSpeichern.Text = "Buchungsstapel Speichern";
            this.btnBuchungsstapelSpeichern.Visible = false;
            this.btnBuchungsstapelSpeichern.Click += new System.EventHandler(this.simpleButton2_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.AllowHtmlString = true;
            this.labelControl1.Appearance.Options.UseTextOptions = true;
            this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl1.Location = new System.Drawing.Point(34, 199);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(0, 0);
            this.labelControl1.TabIndex = 7;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(287, 89);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(130, 13);
            this.labelControl2.TabIndex = 8;
            this.labelControl2.Text = "Buchungsjahr auswählen";
            // 
            // btnBuchungsstapelProbeSpeichern
            // 
            this.btnBuchungsstapelProbeSpeichern.Location = new System.Drawing.Point(212, 244);
            this.btnBuchungsstapelProbeSpeichern.Name = "btnBuchungsstapelProbeSpeichern";
            this.btnBuchungsstapelProbeSpeichern.Size = new System.Drawing.Size(194, 23);
            this.btnBuchungsstapelProbeSpeichern.TabIndex = 10;
            this.btnBuchungsstapelProbeSpeichern.Text = "Probe Datei Speichern";
            this.btnBuchungsstapelProbeSpeichern.Visible = false;
            this.btnBuchungsstapelProbeSpeichern.Click += new System.EventHandler(this.btnBuchungsstapelProbeSpeichern_Click);
            // 
            // btnaktuellenMonatexportieren
            // 
            this.btnaktuellenMonatexportieren.Location = new System.Drawing.Point(212, 199);
            this.btnaktuellenMonatexportieren.Name = "btnaktuellenMonatexportieren";
            this.btnaktuellenMonatexportieren.Size = new System.Drawing.Size(150, 23);
            toolTipTitleItem27.Text = "aktuellen Monat exportieren";
            toolTipItem9.LeftIndent = 6;
            toolTipItem9.Text = "mit dieser Option können Sie Daten des laufenden Monats auslesen.\r\nDer endgültige" +
    " Export erfolgt allerdings erst nach Monatsende mit der Option: Buchungsstapel e" +
    "rzeugen.";
            superToolTip3.Items.Add(toolTipTitleItem27);
            superToolTip3.Items.Add(toolTipItem9);
            this.btnaktuellenMonatexportieren.SuperTip = superToolTip3;
            this.btnaktuellenMonatexportieren.TabIndex = 12;
            this.btnaktuellenMonatexportieren.Text = "aktuellen Monat exportieren";
            this.btnaktuellenMonatexportieren.Click += new System.EventHandler(this.simpleButton3_Click);
            // 
            // frmDatevSchnittstelle
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(628, 498);
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.btnaktuellenMonatexportieren);
            this.Controls.Add(this.btnBuchungsstapelProbeSpeichern);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.btnBuchungsstapelSpeichern);
            this.Controls.Add(this.btnSaveStammdaten);
            this.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.Name = "frmDatevSchnittstelle";
            this.Text = "Datev Schnittstelle";
            this.VisibleChanged += new System.EventHandler(this.frmDatevSchnittstelle_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbStapelNummer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEdit1.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMandantenAuswahl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboBuchungsJahre.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboBuchungsMonat.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupEinstellungen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLoadProps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnOpenKontenrahmen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnSmartConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDatensätzeerzeugen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsJahre)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcboBuchungsMonat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelErzeugen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBuchungsstapelProbe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnBankundKassenabgleich)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemsimpleButtonBankProbe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnGenerateStammdaten)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDatenProbe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnPreCheckData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDiverses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemdateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnSchnittstellezurücksetzen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnReadBankStapel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnLaufendeDaten)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupStapelwiederholen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcbStapelNummer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnGetSelect3edStapelNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemlblSTapelVom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcbMandantenAuswahl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xpCollection1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
