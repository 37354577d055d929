using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    partial class MainForm
    {
        private ToolStripMenuItem transferChoice;
        private ToolStripMenuItem unitSessionSettingsChoice;

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates, places and wires the main window's controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu = new MenuStrip();
            this.fileMenu = new ToolStripMenuItem();
            this.convertChoice = new ToolStripMenuItem();
            this.fileMenuSeparator1 = new ToolStripSeparator();
            this.exitChoice = new ToolStripMenuItem();
            this.optionsMenu = new ToolStripMenuItem();
            this.reportOptionsChoice = new ToolStripMenuItem();
            this.legacyOptionsChoice = new ToolStripMenuItem();
            this.externalSitesOptionsChoice = new ToolStripMenuItem();
            this.smartCableToolStripMenuItem = new ToolStripMenuItem();
            this.downloadDatalogChoice = new ToolStripMenuItem();
            this.downloadParametersChoice = new ToolStripMenuItem();
            this.unitMenuSeparator1 = new ToolStripSeparator();
            this.eraseDatalogChoice = new ToolStripMenuItem();
            this.checkMagnetChoice = new ToolStripMenuItem();
            this.checkTimeOnUnitChoice = new ToolStripMenuItem();
            this.logUplinkChoice = new ToolStripMenuItem();
            this.logGlobalstarChoice = new ToolStripMenuItem();
            this.tgsRxTestChoice = new ToolStripMenuItem();
            this.viewCableConnectChoice = new ToolStripMenuItem();
            this.transferChoice = new ToolStripMenuItem();
            this.unitSessionSettingsChoice = new ToolStripMenuItem();
            this.helpMenu = new ToolStripMenuItem();
            this.helpContentsChoice = new ToolStripMenuItem();
            this.helpIndexChoice = new ToolStripMenuItem();
            this.helpSearchChoice = new ToolStripMenuItem();
            this.helpMenuSeparator1 = new ToolStripSeparator();
            this.usbDriverInstallationToolStripMenuItem = new ToolStripMenuItem();
            this.helpTscConnectionChoice = new ToolStripMenuItem();
            this.helpLicenseChoice = new ToolStripMenuItem();
            this.updateNowToolStripMenuItem = new ToolStripMenuItem();
            this.helpMenuSeparator2 = new ToolStripSeparator();
            this.helpAboutChoice = new ToolStripMenuItem();
            this.sourceTabControl = new TabControl();
            this.datalogProgressBar = new ProgressBar();
            this.convertButton = new Button();
            this.stopButton = new Button();
            this.helpButton = new Button();
            this.exitButton = new Button();
            this.hiddenListview = new ListView();
            this.tt = new ToolTip(this.components);
            this.argosAndUplinkTab = new TabPage();
            this.sourceGroup = new GroupBox();
            this.sourcePicture = new PictureBox();
            this.sourceBox = new TextBox();
            this.changeSourceButton = new Button();
            this.awsPicture = new PictureBox();
            this.downloadArgosWebServicesLink = new LinkLabel();
            this.pttsGroup = new GroupBox();
            this.pttsLabel = new Label();
            this.idColumn = new ColumnHeader();
            this.resultsColumn = new ColumnHeader();
            this.pttsView = new GeneratedReportsListView();
            this.selectAllButton = new Button();
            this.deselectAllButton = new Button();
            this.editPttsButton = new Button();
            this.argosStatusTB = new TextBox();
            this.datalogTab = new TabPage();
            this.downloadFileGroup = new GroupBox();
            this.datalogDownloadPictureBox = new PictureBox();
            this.downloadDatalogLinkLabel = new LinkLabel();
            this.convertFileGroup = new GroupBox();
            this.datalogResultsPanel = new Panel();
            this.tpfPanel = new Panel();
            this.ctnPanel = new Panel();
            this.tdfFileSourcePanel = new Panel();
            this.datalogFilePictureBox = new PictureBox();
            this.datalogSourceTB = new TextBox();
            this.browseDatalogFileButton = new Button();
            this.ctnLabel = new Label();
            this.ctnBox = new TextBox();
            this.tpfLabel = new Label();
            this.tpfCombo = new ComboBox();
            this.datalogResultsLabel = new Label();
            this.datalogResultsBox = new GeneratedReportsTextBox();
            this.uplinkConnectedTab = new TabPage();
            this.uplinkPortGroup = new GroupBox();
            this.uplinkPictureBox = new PictureBox();
            this.uplinkPortLabel = new Label();
            this.uplinkPortCB = new ComboBox();
            this.usePcTimeCheckbox = new CheckBox();
            this.uplinkManagePttsButton = new Button();
            this.liveStatusTB = new TextBox();
            this.filterGroup = new GroupBox();
            this.selectUnitLabel = new Label();
            this.selectedUnitCB = new ComboBox();
            this.generateReportButton = new Button();
            this.messageGroup = new GroupBox();
            this.receiveTimeLabel = new Label();
            this.receiveTime = new TextBox();
            this.argosIdLabel = new Label();
            this.argosId = new TextBox();
            this.liveUplinkCtnLabel = new Label();
            this.ctnTB = new TextBox();
            this.powerLevelTB = new TextBox();
            this.commentLabel = new Label();
            this.commentTB = new TextBox();
            this.statusLabel = new Label();
            this.statusIcon0 = new PictureBoxWithText();
            this.statusIcon1 = new PictureBoxWithText();
            this.statusIcon2 = new PictureBoxWithText();
            this.statusIcon3 = new PictureBoxWithText();
            this.statusIcon4 = new PictureBoxWithText();
            this.statusIcon5 = new PictureBoxWithText();
            this.statusIcon6 = new PictureBoxWithText();
            this.statusIcon7 = new PictureBoxWithText();
            this.statusIcon8 = new PictureBoxWithText();
            this.statusIcon9 = new PictureBoxWithText();
            this.byteOffsetLabel = new Label();
            this.rawOffset = new TextBoxHiddenBorder();
            this.byteValueLabel = new Label();
            this.rawByteTB = new TextBox();
            this.messageCountLabel = new Label();
            this.selectedMessage = new NumericUpDown();
            this.ofLabel = new Label();
            this.messageCount = new TextBox();
            this.pauseButton = new Button();
            this.resumeButton = new Button();
            this.resetButton = new Button();
            this.dataViewSplitter = new SplitContainer();
            this.liveUplinkRecentCol1 = new ColumnHeader();
            this.liveUplinkRecentCol2 = new ColumnHeader();
            this.liveUplinkRecentCol3 = new ColumnHeader();
            this.liveUplinkRecentCol4 = new ColumnHeader();
            this.liveUplinkRecentCol5 = new ColumnHeader();
            this.liveUplinkRecentCol6 = new ColumnHeader();
            this.liveUplinkRecentCol7 = new ColumnHeader();
            this.liveUplinkRecentCol8 = new ColumnHeader();
            this.liveUplinkRecentCol9 = new ColumnHeader();
            this.recentDataView = new ListView();
            this.liveUplinkPageCol1 = new ColumnHeader();
            this.liveUplinkPageCol2 = new ColumnHeader();
            this.liveUplinkPageCol3 = new ColumnHeader();
            this.liveUplinkPageCol4 = new ColumnHeader();
            this.liveUplinkPageCol5 = new ColumnHeader();
            this.liveUplinkPageCol6 = new ColumnHeader();
            this.liveUplinkPageCol7 = new ColumnHeader();
            this.liveUplinkPageCol8 = new ColumnHeader();
            this.liveUplinkPageCol9 = new ColumnHeader();
            this.pageDataView = new ListView();
            this.sstTab = new TabPage();
            this.transferSstGroup = new GroupBox();
            this.downloadSstPictureBox = new PictureBox();
            this.downloadSstLinkLabel = new LinkLabel();
            this.configureSstPictureBox = new PictureBox();
            this.configureSstLinkLabel = new LinkLabel();
            this.sstFactoryDiagnosticsLink = new LinkLabel();
            this.sstFactoryPasswordRecoveryLink = new LinkLabel();
            this.convertSstGroup = new GroupBox();
            this.sstFilePictureBox = new PictureBox();
            this.sstSourceTB = new TextBox();
            this.browseSstFileButton = new Button();
            this.sstCtnLabel = new Label();
            this.sstCtnBox = new TextBox();
            this.sstResultsLabel = new Label();
            this.sstResultsBox = new GeneratedReportsTextBox();
            this.globalstarTab = new TabPage();
            this.oldGlobalstarWarningLabel = new Label();
            this.gsSourceGroupBox = new GroupBox();
            this.gsPictureBox = new PictureBox();
            this.gsSourceTB = new TextBox();
            this.changeGSSourceButton = new Button();
            this.globalstarEmailPicture = new PictureBox();
            this.downloadGlobalstarEmailLink = new LinkLabel();
            this.gsTransmittersGroup = new GroupBox();
            this.gsTransmittersLabel = new Label();
            this.gsTransmitterColumn = new ColumnHeader();
            this.gsResultsColumn = new ColumnHeader();
            this.gsListView = new GeneratedReportsListView();
            this.gsSelectAllButton = new Button();
            this.gsDeselectAllButton = new Button();
            this.gsMyTransmittersButton = new Button();
            this.globalstarStatusTB = new TextBox();
            this.iridiumTab = new TabPage();
            this.oldIridiumWarningLabel = new Label();
            this.iridiumSourceGroupBox = new GroupBox();
            this.iridiumPictureBox = new PictureBox();
            this.iridiumSourceTB = new TextBox();
            this.changeIridiumSourceButton = new Button();
            this.iridiumEmailPicture = new PictureBox();
            this.downloadIridiumEmailLink = new LinkLabel();
            this.iridiumTransmittersGroup = new GroupBox();
            this.iridiumTransmittersLabel = new Label();
            this.iridiumTransmitterColumn = new ColumnHeader();
            this.iridiumResultsColumn = new ColumnHeader();
            this.iridiumListView = new GeneratedReportsListView();
            this.iridiumSelectAllButton = new Button();
            this.iridiumDeselectAllButton = new Button();
            this.iridiumMyTransmittersButton = new Button();
            this.iridiumStatusTB = new TextBox();
            this.reconTab = new TabPage();
            this.newGsDownloadLabel = new Label();
            this.newGsDownloadAccount = new LinkLabel();
            this.newGsSyncLabel = new Label();
            this.newGsSyncStatus = new TextBox();
            this.newGsSyncButton = new Button();
            this.newGsSyncAutoCheck = new CheckBox();
            this.newGsReportLabel = new Label();
            this.newGsReportData = new ComboBox();
            this.newGsLastReportLabel = new Label();
            this.newGsDayLabel = new Label();
            this.newGsDayUpDown = new NumericUpDown();
            this.newGsStartLabel = new Label();
            this.newGsStartDate = new DateTimePicker();
            this.newGsEndLabel = new Label();
            this.newGsEndDate = new DateTimePicker();
            this.headerCheck = new ColumnHeader();
            this.headerCtn = new ColumnHeader();
            this.headerVhf = new ColumnHeader();
            this.headerName = new ColumnHeader();
            this.headerFlags = new ColumnHeader();
            this.headerLastTx = new ColumnHeader();
            this.headerFixTime = new ColumnHeader();
            this.headerLocation = new ColumnHeader();
            this.headerReports = new ColumnHeader();
            this.newGsLV = new GeneratedReportsListView();
            this.newGsCurrentLocationAll = new LinkLabel();
            this.newGsCurrentLocationSelected = new LinkLabel();
            this.newGsLVToolTipTimer = new Timer(this.components);
            this.iridiumNewTab = new TabPage();
            this.newIrDownloadLabel = new Label();
            this.newIrDownloadAccount = new LinkLabel();
            this.newIrSyncLabel = new Label();
            this.newIrSyncStatus = new TextBox();
            this.newIrSyncButton = new Button();
            this.newIrSyncAutoCheck = new CheckBox();
            this.newIrReportLabel = new Label();
            this.newIrReportData = new ComboBox();
            this.newIrLastReportLabel = new Label();
            this.newIrDayLabel = new Label();
            this.newIrDayUpDown = new NumericUpDown();
            this.newIrStartLabel = new Label();
            this.newIrStartDate = new DateTimePicker();
            this.newIrEndLabel = new Label();
            this.newIrEndDate = new DateTimePicker();
            this.headerIrCheck = new ColumnHeader();
            this.headerIrCtn = new ColumnHeader();
            this.headerIrVhf = new ColumnHeader();
            this.headerIrName = new ColumnHeader();
            this.headerIrStatus = new ColumnHeader();
            this.headerIrTxTime = new ColumnHeader();
            this.headerIrFixTime = new ColumnHeader();
            this.headerIrLocation = new ColumnHeader();
            this.headerIrReports = new ColumnHeader();
            this.newIrLV = new GeneratedReportsListView();
            this.newIrCurrentLocationAll = new LinkLabel();
            this.newIrCurrentLocationSelected = new LinkLabel();
            this.newIrLVToolTipTimer = new Timer(this.components);
            this.mainMenu.SuspendLayout();
            this.sourceTabControl.SuspendLayout();
            this.argosAndUplinkTab.SuspendLayout();
            this.sourceGroup.SuspendLayout();
            this.pttsGroup.SuspendLayout();
            this.datalogTab.SuspendLayout();
            this.downloadFileGroup.SuspendLayout();
            this.convertFileGroup.SuspendLayout();
            this.datalogResultsPanel.SuspendLayout();
            this.tpfPanel.SuspendLayout();
            this.ctnPanel.SuspendLayout();
            this.tdfFileSourcePanel.SuspendLayout();
            this.uplinkConnectedTab.SuspendLayout();
            this.uplinkPortGroup.SuspendLayout();
            this.filterGroup.SuspendLayout();
            this.messageGroup.SuspendLayout();
            this.sstTab.SuspendLayout();
            this.transferSstGroup.SuspendLayout();
            this.convertSstGroup.SuspendLayout();
            this.globalstarTab.SuspendLayout();
            this.gsSourceGroupBox.SuspendLayout();
            this.gsTransmittersGroup.SuspendLayout();
            this.iridiumTab.SuspendLayout();
            this.iridiumSourceGroupBox.SuspendLayout();
            this.iridiumTransmittersGroup.SuspendLayout();
            this.reconTab.SuspendLayout();
            this.iridiumNewTab.SuspendLayout();
            this.dataViewSplitter.Panel1.SuspendLayout();
            this.dataViewSplitter.Panel2.SuspendLayout();
            this.dataViewSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new ToolStripItem[] {this.fileMenu, this.optionsMenu, this.smartCableToolStripMenuItem, this.helpMenu});
            this.mainMenu.Location = new Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new Size(640, 24);
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new ToolStripItem[] {this.convertChoice, this.fileMenuSeparator1, this.exitChoice});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Text = "&File";
            // 
            // convertChoice
            // 
            this.convertChoice.Name = "convertChoice";
            this.convertChoice.Click += new EventHandler(this.convertChoice_Click);
            this.convertChoice.Text = "&Convert";
            // 
            // fileMenuSeparator1
            // 
            this.fileMenuSeparator1.Name = "fileMenuSeparator1";
            // 
            // exitChoice
            // 
            this.exitChoice.Name = "exitChoice";
            this.exitChoice.Click += new EventHandler(this.exitChoice_Click);
            this.exitChoice.Text = "E&xit";
            // 
            // optionsMenu
            // 
            this.optionsMenu.DropDownItems.AddRange(new ToolStripItem[] {this.reportOptionsChoice, this.legacyOptionsChoice, this.externalSitesOptionsChoice});
            this.optionsMenu.Name = "optionsMenu";
            this.optionsMenu.Text = "&Options";
            // 
            // reportOptionsChoice
            // 
            this.reportOptionsChoice.Name = "reportOptionsChoice";
            this.reportOptionsChoice.Click += new EventHandler(this.reportOptionsChoice_Click);
            this.reportOptionsChoice.Text = "&Report Options...";
            // 
            // legacyOptionsChoice
            // 
            this.legacyOptionsChoice.Name = "legacyOptionsChoice";
            this.legacyOptionsChoice.Click += new EventHandler(this.legacyOptionsChoice_Click);
            this.legacyOptionsChoice.Text = "&Data Formats...";
            // 
            // externalSitesOptionsChoice
            // 
            this.externalSitesOptionsChoice.Name = "externalSitesOptionsChoice";
            this.externalSitesOptionsChoice.Click += new EventHandler(this.externalSitesOptionsChoice_Click);
            this.externalSitesOptionsChoice.Text = "&External Sites...";
            // 
            // smartCableToolStripMenuItem
            // 
            this.smartCableToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {this.downloadDatalogChoice, this.downloadParametersChoice, this.unitMenuSeparator1, this.eraseDatalogChoice, this.checkMagnetChoice, this.checkTimeOnUnitChoice, this.logUplinkChoice, this.logGlobalstarChoice, this.tgsRxTestChoice, this.viewCableConnectChoice, this.transferChoice, this.unitSessionSettingsChoice});
            this.smartCableToolStripMenuItem.Name = "smartCableToolStripMenuItem";
            this.smartCableToolStripMenuItem.Text = "&Unit";
            // 
            // downloadDatalogChoice
            // 
            this.downloadDatalogChoice.Name = "downloadDatalogChoice";
            this.downloadDatalogChoice.Click += new EventHandler(this.downloadDatalogChoice_Click);
            this.downloadDatalogChoice.Text = "Download &Datalog...";
            // 
            // downloadParametersChoice
            // 
            this.downloadParametersChoice.Name = "downloadParametersChoice";
            this.downloadParametersChoice.Click += new EventHandler(this.downloadParametersChoice_Click);
            this.downloadParametersChoice.Text = "Download &Parameters...";
            // 
            // unitMenuSeparator1
            // 
            this.unitMenuSeparator1.Name = "unitMenuSeparator1";
            // 
            // eraseDatalogChoice
            // 
            this.eraseDatalogChoice.Name = "eraseDatalogChoice";
            this.eraseDatalogChoice.Click += new EventHandler(this.eraseDatalogChoice_Click);
            this.eraseDatalogChoice.Text = "&Erase Datalog...";
            // 
            // checkMagnetChoice
            // 
            this.checkMagnetChoice.Name = "checkMagnetChoice";
            this.checkMagnetChoice.Click += new EventHandler(this.checkMagnetChoice_Click);
            this.checkMagnetChoice.Text = "Check &Magnet...";
            // 
            // checkTimeOnUnitChoice
            // 
            this.checkTimeOnUnitChoice.Name = "checkTimeOnUnitChoice";
            this.checkTimeOnUnitChoice.Click += new EventHandler(this.checkTimeOnUnitChoice_Click);
            this.checkTimeOnUnitChoice.Text = "Check &Time on Unit...";
            // 
            // logUplinkChoice
            // 
            this.logUplinkChoice.Name = "logUplinkChoice";
            this.logUplinkChoice.Text = "Log &Uplink...";
            this.logUplinkChoice.Click += new EventHandler(this.logUplinkChoice_Click);
            // 
            // logGlobalstarChoice
            // 
            this.logGlobalstarChoice.Name = "logGlobalstarChoice";
            this.logGlobalstarChoice.Click += new EventHandler(this.logGlobalstarChoice_Click);
            this.logGlobalstarChoice.Text = "Log &Globalstar...";
            // 
            // tgsRxTestChoice
            // 
            this.tgsRxTestChoice.Name = "tgsRxTestChoice";
            this.tgsRxTestChoice.Text = "TGS &RX Test...";
            this.tgsRxTestChoice.Click += new EventHandler(this.tgsRxTestChoice_Click);
            // 
            // viewCableConnectChoice
            // 
            this.viewCableConnectChoice.Name = "viewCableConnectChoice";
            this.viewCableConnectChoice.Text = "&View Cable Connection...";
            this.viewCableConnectChoice.Visible = false;
            // 
            // transferChoice
            // 
            this.transferChoice.Name = "transferChoice";
            this.transferChoice.Text = "&SST Transfer...";
            this.transferChoice.Click += new EventHandler(this.transferChoice_Click);
            // 
            // unitSessionSettingsChoice
            // 
            this.unitSessionSettingsChoice.Name = "unitSessionSettingsChoice";
            this.unitSessionSettingsChoice.Text = "SST Unit Se&ttings...";
            this.unitSessionSettingsChoice.Click += new EventHandler(this.unitSessionSettingsChoice_Click);
            // 
            // helpMenu
            // 
            this.helpMenu.DropDownItems.AddRange(new ToolStripItem[] {this.helpContentsChoice, this.helpIndexChoice, this.helpSearchChoice, this.helpMenuSeparator1, this.usbDriverInstallationToolStripMenuItem, this.helpTscConnectionChoice, this.helpLicenseChoice, this.updateNowToolStripMenuItem, this.helpMenuSeparator2, this.helpAboutChoice});
            this.helpMenu.Name = "helpMenu";
            this.helpMenu.Text = "&Help";
            // 
            // helpContentsChoice
            // 
            this.helpContentsChoice.Name = "helpContentsChoice";
            this.helpContentsChoice.Click += new EventHandler(this.helpContentsChoice_Click);
            this.helpContentsChoice.Text = "&Contents";
            // 
            // helpIndexChoice
            // 
            this.helpIndexChoice.Name = "helpIndexChoice";
            this.helpIndexChoice.Click += new EventHandler(this.helpIndexChoice_Click);
            this.helpIndexChoice.Text = "&Index";
            // 
            // helpSearchChoice
            // 
            this.helpSearchChoice.Name = "helpSearchChoice";
            this.helpSearchChoice.Click += new EventHandler(this.helpSearchChoice_Click);
            this.helpSearchChoice.Text = "&Search";
            // 
            // helpMenuSeparator1
            // 
            this.helpMenuSeparator1.Name = "helpMenuSeparator1";
            // 
            // usbDriverInstallationToolStripMenuItem
            // 
            this.usbDriverInstallationToolStripMenuItem.Name = "usbDriverInstallationToolStripMenuItem";
            this.usbDriverInstallationToolStripMenuItem.Click += new EventHandler(this.usbDriverInstallationToolStripMenuItem_Click);
            this.usbDriverInstallationToolStripMenuItem.Text = "&USB Driver Installation";
            // 
            // helpTscConnectionChoice
            // 
            this.helpTscConnectionChoice.Name = "helpTscConnectionChoice";
            this.helpTscConnectionChoice.Click += new EventHandler(this.helpTscConnectionChoice_Click);
            this.helpTscConnectionChoice.Text = "&TSC Connection";
            // 
            // helpLicenseChoice
            // 
            this.helpLicenseChoice.Name = "helpLicenseChoice";
            this.helpLicenseChoice.Click += new EventHandler(this.helpLicenseChoice_Click);
            this.helpLicenseChoice.Text = "&License";
            // 
            // updateNowToolStripMenuItem
            // 
            this.updateNowToolStripMenuItem.Name = "updateNowToolStripMenuItem";
            this.updateNowToolStripMenuItem.Text = "Check for &Updates";
            this.updateNowToolStripMenuItem.Click += new EventHandler(this.updateNowToolStripMenuItem_Click);
            // 
            // helpMenuSeparator2
            // 
            this.helpMenuSeparator2.Name = "helpMenuSeparator2";
            // 
            // helpAboutChoice
            // 
            this.helpAboutChoice.Name = "helpAboutChoice";
            this.helpAboutChoice.Click += new EventHandler(this.helpAboutChoice_Click);
            this.helpAboutChoice.Text = "&About...";
            // 
            // sourceTabControl
            // 
            this.sourceTabControl.Controls.Add(this.argosAndUplinkTab);
            this.sourceTabControl.Controls.Add(this.datalogTab);
            this.sourceTabControl.Controls.Add(this.uplinkConnectedTab);
            this.sourceTabControl.Controls.Add(this.sstTab);
            this.sourceTabControl.Controls.Add(this.globalstarTab);
            this.sourceTabControl.Controls.Add(this.iridiumTab);
            this.sourceTabControl.Controls.Add(this.reconTab);
            this.sourceTabControl.Controls.Add(this.iridiumNewTab);
            this.sourceTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.sourceTabControl.Location = new Point(6, 30);
            this.sourceTabControl.Name = "sourceTabControl";
            this.sourceTabControl.Size = new Size(628, 546);
            this.sourceTabControl.Selecting += new TabControlCancelEventHandler(this.sourceTabControl_Selecting);
            this.sourceTabControl.SelectedIndexChanged += new EventHandler(this.sourceTabControl_SelectedIndexChanged);
            // 
            // datalogProgressBar
            // 
            this.datalogProgressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.datalogProgressBar.Location = new Point(6, 585);
            this.datalogProgressBar.Name = "datalogProgressBar";
            this.datalogProgressBar.Size = new Size(380, 23);
            this.datalogProgressBar.Visible = false;
            // 
            // convertButton
            // 
            this.convertButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.convertButton.Location = new Point(397, 584);
            this.convertButton.Name = "convertButton";
            this.convertButton.Click += new EventHandler(this.convertButton_Click);
            this.convertButton.Size = new Size(75, 23);
            this.convertButton.Text = "&Convert";
            // 
            // stopButton
            // 
            this.stopButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.stopButton.Location = new Point(397, 584);
            this.stopButton.Name = "stopButton";
            this.stopButton.Click += new EventHandler(this.stopButton_Click);
            this.stopButton.Size = new Size(75, 23);
            this.stopButton.Text = "&Stop";
            this.stopButton.Visible = false;
            // 
            // helpButton
            // 
            this.helpButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.helpButton.Location = new Point(478, 584);
            this.helpButton.Name = "helpButton";
            this.helpButton.Click += new EventHandler(this.helpButton_Click);
            this.helpButton.Size = new Size(75, 23);
            this.helpButton.Text = "&Help";
            // 
            // exitButton
            // 
            this.exitButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.exitButton.Location = new Point(559, 584);
            this.exitButton.Name = "exitButton";
            this.exitButton.Click += new EventHandler(this.exitButton_Click);
            this.exitButton.Size = new Size(75, 23);
            this.exitButton.Text = "E&xit";
            // 
            // hiddenListview
            // 
            this.hiddenListview.Location = new Point(6, 584);
            this.hiddenListview.Name = "hiddenListview";
            this.hiddenListview.Size = new Size(20, 20);
            this.hiddenListview.Visible = false;
            // 
            // tt
            // 
            // 
            // argosAndUplinkTab
            // 
            this.argosAndUplinkTab.Controls.Add(this.sourceGroup);
            this.argosAndUplinkTab.Controls.Add(this.pttsGroup);
            this.argosAndUplinkTab.Controls.Add(this.argosStatusTB);
            this.argosAndUplinkTab.Location = new Point(4, 22);
            this.argosAndUplinkTab.Name = "argosAndUplinkTab";
            this.argosAndUplinkTab.Padding = new Padding(3);
            this.argosAndUplinkTab.Size = new Size(620, 520);
            this.argosAndUplinkTab.Text = "Argos";
            // 
            // sourceGroup
            // 
            this.sourceGroup.Controls.Add(this.sourcePicture);
            this.sourceGroup.Controls.Add(this.sourceBox);
            this.sourceGroup.Controls.Add(this.changeSourceButton);
            this.sourceGroup.Controls.Add(this.awsPicture);
            this.sourceGroup.Controls.Add(this.downloadArgosWebServicesLink);
            this.sourceGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sourceGroup.Location = new Point(6, 6);
            this.sourceGroup.Name = "sourceGroup";
            this.sourceGroup.Size = new Size(608, 78);
            this.sourceGroup.Text = "Data Source";
            // 
            // sourcePicture
            // 
            this.sourcePicture.Location = new Point(10, 21);
            this.sourcePicture.Name = "sourcePicture";
            this.sourcePicture.Size = new Size(16, 16);
            // 
            // sourceBox
            // 
            this.sourceBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sourceBox.Location = new Point(32, 19);
            this.sourceBox.Name = "sourceBox";
            this.sourceBox.ReadOnly = true;
            this.sourceBox.Size = new Size(466, 20);
            // 
            // changeSourceButton
            // 
            this.changeSourceButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.changeSourceButton.Location = new Point(508, 17);
            this.changeSourceButton.Name = "changeSourceButton";
            this.changeSourceButton.Size = new Size(90, 23);
            this.changeSourceButton.Text = "Change...";
            this.changeSourceButton.Click += new EventHandler(this.changeDataSourceButton_Click);
            // 
            // awsPicture
            // 
            this.awsPicture.Image = new Bitmap(typeof(MainForm), "icons.files.ico");
            this.awsPicture.Location = new Point(10, 49);
            this.awsPicture.Name = "awsPicture";
            this.awsPicture.Size = new Size(16, 16);
            this.awsPicture.Click += new EventHandler(this.awsPicture_Click);
            this.awsPicture.Paint += new PaintEventHandler(this.paintPictureBoxEnabledOrDisabled);
            // 
            // downloadArgosWebServicesLink
            // 
            this.downloadArgosWebServicesLink.AutoSize = true;
            this.downloadArgosWebServicesLink.Location = new Point(32, 50);
            this.downloadArgosWebServicesLink.Name = "downloadArgosWebServicesLink";
            this.downloadArgosWebServicesLink.Text = "Download data from Argos Web Services...";
            this.downloadArgosWebServicesLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.downloadArgosWebServicesLink_LinkClicked);
            // 
            // pttsGroup
            // 
            this.pttsGroup.Controls.Add(this.pttsLabel);
            this.pttsGroup.Controls.Add(this.pttsView);
            this.pttsGroup.Controls.Add(this.selectAllButton);
            this.pttsGroup.Controls.Add(this.deselectAllButton);
            this.pttsGroup.Controls.Add(this.editPttsButton);
            this.pttsGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pttsGroup.Location = new Point(6, 90);
            this.pttsGroup.Name = "pttsGroup";
            this.pttsGroup.Size = new Size(608, 398);
            this.pttsGroup.Text = "Transmitters";
            // 
            // pttsLabel
            // 
            this.pttsLabel.AutoSize = true;
            this.pttsLabel.Location = new Point(10, 20);
            this.pttsLabel.Name = "pttsLabel";
            this.pttsLabel.Text = "Select the transmitters to convert:";
            // 
            // idColumn
            // 
            this.idColumn.Text = "Transmitter";
            this.idColumn.Width = 160;
            // 
            // resultsColumn
            // 
            this.resultsColumn.Text = "Results";
            this.resultsColumn.Width = 280;
            // 
            // pttsView
            // 
            this.pttsView.Columns.AddRange(new ColumnHeader[] {this.idColumn, this.resultsColumn});
            this.pttsView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pttsView.CheckBoxes = true;
            this.pttsView.FullRowSelect = true;
            this.pttsView.Location = new Point(10, 38);
            this.pttsView.Name = "pttsView";
            this.pttsView.Size = new Size(482, 350);
            this.pttsView.View = View.Details;
            this.pttsView.ItemChecked += new ItemCheckedEventHandler(this.pttsView_ItemChecked);
            this.pttsView.GeneratedFileClicked += new GeneratedFileClickedHandler(this.OnGeneratedFileClicked);
            // 
            // selectAllButton
            // 
            this.selectAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.selectAllButton.Location = new Point(498, 38);
            this.selectAllButton.Name = "selectAllButton";
            this.selectAllButton.Size = new Size(100, 23);
            this.selectAllButton.Text = "Select &All";
            this.selectAllButton.Click += new EventHandler(this.selectAllButton_Click);
            // 
            // deselectAllButton
            // 
            this.deselectAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.deselectAllButton.Location = new Point(498, 67);
            this.deselectAllButton.Name = "deselectAllButton";
            this.deselectAllButton.Size = new Size(100, 23);
            this.deselectAllButton.Text = "&Deselect All";
            this.deselectAllButton.Click += new EventHandler(this.deselectAllButton_Click);
            // 
            // editPttsButton
            // 
            this.editPttsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.editPttsButton.Location = new Point(498, 365);
            this.editPttsButton.Name = "editPttsButton";
            this.editPttsButton.Size = new Size(100, 23);
            this.editPttsButton.Text = "&My Transmitters...";
            this.editPttsButton.Click += new EventHandler(this.myPttsButton_Click);
            // 
            // argosStatusTB
            // 
            this.argosStatusTB.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.argosStatusTB.Location = new Point(6, 494);
            this.argosStatusTB.Name = "argosStatusTB";
            this.argosStatusTB.ReadOnly = true;
            this.argosStatusTB.Size = new Size(608, 20);
            this.argosStatusTB.Visible = false;
            // 
            // datalogTab
            // 
            this.datalogTab.Controls.Add(this.downloadFileGroup);
            this.datalogTab.Controls.Add(this.convertFileGroup);
            this.datalogTab.Location = new Point(4, 22);
            this.datalogTab.Name = "datalogTab";
            this.datalogTab.Padding = new Padding(3);
            this.datalogTab.Size = new Size(620, 520);
            this.datalogTab.Text = "Datalog";
            // 
            // downloadFileGroup
            // 
            this.downloadFileGroup.Controls.Add(this.datalogDownloadPictureBox);
            this.downloadFileGroup.Controls.Add(this.downloadDatalogLinkLabel);
            this.downloadFileGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.downloadFileGroup.Location = new Point(6, 6);
            this.downloadFileGroup.Name = "downloadFileGroup";
            this.downloadFileGroup.Size = new Size(608, 50);
            this.downloadFileGroup.Text = "Download from Unit";
            // 
            // datalogDownloadPictureBox
            // 
            this.datalogDownloadPictureBox.Location = new Point(10, 21);
            this.datalogDownloadPictureBox.Name = "datalogDownloadPictureBox";
            this.datalogDownloadPictureBox.Click += new EventHandler(this.downloadDatalogChoice_Click);
            this.datalogDownloadPictureBox.Size = new Size(16, 16);
            // 
            // downloadDatalogLinkLabel
            // 
            this.downloadDatalogLinkLabel.AutoSize = true;
            this.downloadDatalogLinkLabel.Location = new Point(32, 22);
            this.downloadDatalogLinkLabel.Name = "downloadDatalogLinkLabel";
            this.downloadDatalogLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.downloadDatalogChoice_Click);
            this.downloadDatalogLinkLabel.Text = "Download a datalog from a unit...";
            // 
            // convertFileGroup
            // 
            this.convertFileGroup.Controls.Add(this.datalogResultsPanel);
            this.convertFileGroup.Controls.Add(this.tpfPanel);
            this.convertFileGroup.Controls.Add(this.ctnPanel);
            this.convertFileGroup.Controls.Add(this.tdfFileSourcePanel);
            this.convertFileGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.convertFileGroup.Location = new Point(6, 62);
            this.convertFileGroup.Name = "convertFileGroup";
            this.convertFileGroup.Size = new Size(608, 452);
            this.convertFileGroup.Text = "Convert File";
            // 
            // datalogResultsPanel
            // 
            this.datalogResultsPanel.Controls.Add(this.datalogResultsLabel);
            this.datalogResultsPanel.Controls.Add(this.datalogResultsBox);
            this.datalogResultsPanel.Dock = DockStyle.Top;
            this.datalogResultsPanel.Location = new Point(6, 19);
            this.datalogResultsPanel.Name = "datalogResultsPanel";
            this.datalogResultsPanel.Size = new Size(596, 60);
            // 
            // tpfPanel
            // 
            this.tpfPanel.Controls.Add(this.tpfLabel);
            this.tpfPanel.Controls.Add(this.tpfCombo);
            this.tpfPanel.Dock = DockStyle.Top;
            this.tpfPanel.Location = new Point(6, 19);
            this.tpfPanel.Name = "tpfPanel";
            this.tpfPanel.Size = new Size(596, 29);
            // 
            // ctnPanel
            // 
            this.ctnPanel.Controls.Add(this.ctnLabel);
            this.ctnPanel.Controls.Add(this.ctnBox);
            this.ctnPanel.Dock = DockStyle.Top;
            this.ctnPanel.Location = new Point(6, 19);
            this.ctnPanel.Name = "ctnPanel";
            this.ctnPanel.Size = new Size(596, 28);
            // 
            // tdfFileSourcePanel
            // 
            this.tdfFileSourcePanel.Controls.Add(this.datalogFilePictureBox);
            this.tdfFileSourcePanel.Controls.Add(this.datalogSourceTB);
            this.tdfFileSourcePanel.Controls.Add(this.browseDatalogFileButton);
            this.tdfFileSourcePanel.Dock = DockStyle.Top;
            this.tdfFileSourcePanel.Location = new Point(6, 19);
            this.tdfFileSourcePanel.Name = "tdfFileSourcePanel";
            this.tdfFileSourcePanel.Size = new Size(596, 29);
            // 
            // datalogFilePictureBox
            // 
            this.datalogFilePictureBox.Location = new Point(4, 5);
            this.datalogFilePictureBox.Name = "datalogFilePictureBox";
            this.datalogFilePictureBox.Size = new Size(16, 16);
            // 
            // datalogSourceTB
            // 
            this.datalogSourceTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.datalogSourceTB.Location = new Point(70, 3);
            this.datalogSourceTB.Name = "datalogSourceTB";
            this.datalogSourceTB.ReadOnly = true;
            this.datalogSourceTB.Size = new Size(426, 20);
            // 
            // browseDatalogFileButton
            // 
            this.browseDatalogFileButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.browseDatalogFileButton.Location = new Point(502, 1);
            this.browseDatalogFileButton.Name = "browseDatalogFileButton";
            this.browseDatalogFileButton.Size = new Size(90, 23);
            this.browseDatalogFileButton.Text = "&Browse...";
            this.browseDatalogFileButton.Click += new EventHandler(this.browseDatalogFileButton_Click);
            // 
            // ctnLabel
            // 
            this.ctnLabel.AutoSize = true;
            this.ctnLabel.Location = new Point(26, 7);
            this.ctnLabel.Name = "ctnLabel";
            this.ctnLabel.Text = "CTN:";
            // 
            // ctnBox
            // 
            this.ctnBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ctnBox.Location = new Point(70, 4);
            this.ctnBox.Name = "ctnBox";
            this.ctnBox.ReadOnly = true;
            this.ctnBox.Size = new Size(522, 20);
            // 
            // tpfLabel
            // 
            this.tpfLabel.AutoSize = true;
            this.tpfLabel.Location = new Point(26, 7);
            this.tpfLabel.Name = "tpfLabel";
            this.tpfLabel.Text = "TPF:";
            // 
            // tpfCombo
            // 
            this.tpfCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tpfCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.tpfCombo.Location = new Point(70, 4);
            this.tpfCombo.Name = "tpfCombo";
            this.tpfCombo.Size = new Size(522, 21);
            this.tpfCombo.SelectionChangeCommitted += new EventHandler(this.tpfCombo_SelectionChangeCommitted);
            this.tpfCombo.DropDown += new EventHandler(this.tpfCombo_DropDown);
            // 
            // datalogResultsLabel
            // 
            this.datalogResultsLabel.AutoSize = true;
            this.datalogResultsLabel.Location = new Point(20, 6);
            this.datalogResultsLabel.Name = "datalogResultsLabel";
            this.datalogResultsLabel.Text = "Results:";
            // 
            // datalogResultsBox
            // 
            this.datalogResultsBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.datalogResultsBox.Location = new Point(70, 6);
            this.datalogResultsBox.Name = "datalogResultsBox";
            this.datalogResultsBox.Size = new Size(522, 50);
            this.datalogResultsBox.GeneratedFileClicked += new GeneratedFileClickedHandler(this.OnGeneratedFileClicked);
            // 
            // uplinkConnectedTab
            // 
            this.uplinkConnectedTab.Controls.Add(this.uplinkPortGroup);
            this.uplinkConnectedTab.Controls.Add(this.uplinkManagePttsButton);
            this.uplinkConnectedTab.Controls.Add(this.liveStatusTB);
            this.uplinkConnectedTab.Controls.Add(this.filterGroup);
            this.uplinkConnectedTab.Controls.Add(this.messageGroup);
            this.uplinkConnectedTab.Controls.Add(this.pauseButton);
            this.uplinkConnectedTab.Controls.Add(this.resumeButton);
            this.uplinkConnectedTab.Controls.Add(this.resetButton);
            this.uplinkConnectedTab.Controls.Add(this.dataViewSplitter);
            this.uplinkConnectedTab.Location = new Point(4, 22);
            this.uplinkConnectedTab.Name = "uplinkConnectedTab";
            this.uplinkConnectedTab.Padding = new Padding(3);
            this.uplinkConnectedTab.Size = new Size(620, 520);
            this.uplinkConnectedTab.Text = "Live Uplink";
            // 
            // uplinkPortGroup
            // 
            this.uplinkPortGroup.Controls.Add(this.uplinkPictureBox);
            this.uplinkPortGroup.Controls.Add(this.uplinkPortLabel);
            this.uplinkPortGroup.Controls.Add(this.uplinkPortCB);
            this.uplinkPortGroup.Controls.Add(this.usePcTimeCheckbox);
            this.uplinkPortGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.uplinkPortGroup.Location = new Point(6, 6);
            this.uplinkPortGroup.Name = "uplinkPortGroup";
            this.uplinkPortGroup.Size = new Size(492, 66);
            this.uplinkPortGroup.Text = "Uplink Receiver";
            // 
            // uplinkPictureBox
            // 
            this.uplinkPictureBox.Location = new Point(10, 21);
            this.uplinkPictureBox.Name = "uplinkPictureBox";
            this.uplinkPictureBox.Size = new Size(16, 16);
            // 
            // uplinkPortLabel
            // 
            this.uplinkPortLabel.AutoSize = true;
            this.uplinkPortLabel.Location = new Point(32, 22);
            this.uplinkPortLabel.Name = "uplinkPortLabel";
            this.uplinkPortLabel.Text = "Port:";
            // 
            // uplinkPortCB
            // 
            this.uplinkPortCB.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uplinkPortCB.Location = new Point(70, 18);
            this.uplinkPortCB.Name = "uplinkPortCB";
            this.uplinkPortCB.Size = new Size(200, 21);
            this.uplinkPortCB.SelectedIndexChanged += new EventHandler(this.uplinkPortCB_SelectedIndexChanged);
            // 
            // usePcTimeCheckbox
            // 
            this.usePcTimeCheckbox.AutoSize = true;
            this.usePcTimeCheckbox.Location = new Point(70, 43);
            this.usePcTimeCheckbox.Name = "usePcTimeCheckbox";
            this.usePcTimeCheckbox.Text = "Use the PC time for received messages";
            this.usePcTimeCheckbox.CheckedChanged += new EventHandler(this.usePcTimeCheckbox_CheckedChanged);
            // 
            // uplinkManagePttsButton
            // 
            this.uplinkManagePttsButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.uplinkManagePttsButton.Location = new Point(504, 13);
            this.uplinkManagePttsButton.Name = "uplinkManagePttsButton";
            this.uplinkManagePttsButton.Size = new Size(110, 23);
            this.uplinkManagePttsButton.Text = "&My Transmitters...";
            this.uplinkManagePttsButton.Click += new EventHandler(this.uplinkManagePttsButton_Click);
            // 
            // liveStatusTB
            // 
            this.liveStatusTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.liveStatusTB.Location = new Point(6, 78);
            this.liveStatusTB.Name = "liveStatusTB";
            this.liveStatusTB.ReadOnly = true;
            this.liveStatusTB.Size = new Size(608, 20);
            // 
            // filterGroup
            // 
            this.filterGroup.Controls.Add(this.selectUnitLabel);
            this.filterGroup.Controls.Add(this.selectedUnitCB);
            this.filterGroup.Controls.Add(this.generateReportButton);
            this.filterGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.filterGroup.Location = new Point(6, 104);
            this.filterGroup.Name = "filterGroup";
            this.filterGroup.Size = new Size(608, 50);
            this.filterGroup.Text = "Filter";
            // 
            // selectUnitLabel
            // 
            this.selectUnitLabel.AutoSize = true;
            this.selectUnitLabel.Location = new Point(10, 22);
            this.selectUnitLabel.Name = "selectUnitLabel";
            this.selectUnitLabel.Text = "Transmitter:";
            // 
            // selectedUnitCB
            // 
            this.selectedUnitCB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.selectedUnitCB.DropDownStyle = ComboBoxStyle.DropDownList;
            this.selectedUnitCB.Location = new Point(80, 18);
            this.selectedUnitCB.Name = "selectedUnitCB";
            this.selectedUnitCB.Size = new Size(402, 21);
            this.selectedUnitCB.DropDown += new EventHandler(this.selectedUnitCB_DropDown);
            this.selectedUnitCB.DropDownClosed += new EventHandler(this.selectedUnitCB_DropDownClosed);
            this.selectedUnitCB.SelectionChangeCommitted += new EventHandler(this.selectedUnitCB_SelectionChangeCommitted);
            // 
            // generateReportButton
            // 
            this.generateReportButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.generateReportButton.Location = new Point(488, 17);
            this.generateReportButton.Name = "generateReportButton";
            this.generateReportButton.Size = new Size(110, 23);
            this.generateReportButton.Text = "&Generate Report";
            this.generateReportButton.Click += new EventHandler(this.generateReportButton_Click);
            // 
            // messageGroup
            // 
            this.messageGroup.Controls.Add(this.receiveTimeLabel);
            this.messageGroup.Controls.Add(this.receiveTime);
            this.messageGroup.Controls.Add(this.argosIdLabel);
            this.messageGroup.Controls.Add(this.argosId);
            this.messageGroup.Controls.Add(this.liveUplinkCtnLabel);
            this.messageGroup.Controls.Add(this.ctnTB);
            this.messageGroup.Controls.Add(this.powerLevelTB);
            this.messageGroup.Controls.Add(this.commentLabel);
            this.messageGroup.Controls.Add(this.commentTB);
            this.messageGroup.Controls.Add(this.statusLabel);
            this.messageGroup.Controls.Add(this.statusIcon0);
            this.messageGroup.Controls.Add(this.statusIcon1);
            this.messageGroup.Controls.Add(this.statusIcon2);
            this.messageGroup.Controls.Add(this.statusIcon3);
            this.messageGroup.Controls.Add(this.statusIcon4);
            this.messageGroup.Controls.Add(this.statusIcon5);
            this.messageGroup.Controls.Add(this.statusIcon6);
            this.messageGroup.Controls.Add(this.statusIcon7);
            this.messageGroup.Controls.Add(this.statusIcon8);
            this.messageGroup.Controls.Add(this.statusIcon9);
            this.messageGroup.Controls.Add(this.byteOffsetLabel);
            this.messageGroup.Controls.Add(this.rawOffset);
            this.messageGroup.Controls.Add(this.byteValueLabel);
            this.messageGroup.Controls.Add(this.rawByteTB);
            this.messageGroup.Controls.Add(this.messageCountLabel);
            this.messageGroup.Controls.Add(this.selectedMessage);
            this.messageGroup.Controls.Add(this.ofLabel);
            this.messageGroup.Controls.Add(this.messageCount);
            this.messageGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.messageGroup.Location = new Point(6, 160);
            this.messageGroup.Name = "messageGroup";
            this.messageGroup.Size = new Size(608, 172);
            this.messageGroup.Text = "Message";
            // 
            // receiveTimeLabel
            // 
            this.receiveTimeLabel.AutoSize = true;
            this.receiveTimeLabel.Location = new Point(10, 23);
            this.receiveTimeLabel.Name = "receiveTimeLabel";
            this.receiveTimeLabel.Text = "Received:";
            // 
            // receiveTime
            // 
            this.receiveTime.Location = new Point(80, 20);
            this.receiveTime.Name = "receiveTime";
            this.receiveTime.ReadOnly = true;
            this.receiveTime.Size = new Size(130, 20);
            // 
            // argosIdLabel
            // 
            this.argosIdLabel.AutoSize = true;
            this.argosIdLabel.Location = new Point(222, 23);
            this.argosIdLabel.Name = "argosIdLabel";
            this.argosIdLabel.Text = "Argos ID:";
            // 
            // argosId
            // 
            this.argosId.Location = new Point(280, 20);
            this.argosId.Name = "argosId";
            this.argosId.ReadOnly = true;
            this.argosId.Size = new Size(80, 20);
            // 
            // liveUplinkCtnLabel
            // 
            this.liveUplinkCtnLabel.AutoSize = true;
            this.liveUplinkCtnLabel.Location = new Point(370, 23);
            this.liveUplinkCtnLabel.Name = "liveUplinkCtnLabel";
            this.liveUplinkCtnLabel.Text = "CTN:";
            // 
            // ctnTB
            // 
            this.ctnTB.Location = new Point(404, 20);
            this.ctnTB.Name = "ctnTB";
            this.ctnTB.ReadOnly = true;
            this.ctnTB.Size = new Size(80, 20);
            // 
            // powerLevelTB
            // 
            this.powerLevelTB.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.powerLevelTB.Location = new Point(510, 20);
            this.powerLevelTB.Name = "powerLevelTB";
            this.powerLevelTB.ReadOnly = true;
            this.powerLevelTB.Size = new Size(88, 20);
            this.powerLevelTB.Visible = false;
            // 
            // commentLabel
            // 
            this.commentLabel.AutoSize = true;
            this.commentLabel.Location = new Point(10, 49);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Text = "Comment:";
            // 
            // commentTB
            // 
            this.commentTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.commentTB.Location = new Point(80, 46);
            this.commentTB.Name = "commentTB";
            this.commentTB.ReadOnly = true;
            this.commentTB.Size = new Size(518, 20);
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new Point(10, 76);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Text = "Status:";
            // 
            // statusIcon0
            // 
            this.statusIcon0.Location = new Point(80, 72);
            this.statusIcon0.Name = "statusIcon0";
            this.statusIcon0.Size = new Size(24, 20);
            // 
            // statusIcon1
            // 
            this.statusIcon1.Location = new Point(106, 72);
            this.statusIcon1.Name = "statusIcon1";
            this.statusIcon1.Size = new Size(24, 20);
            // 
            // statusIcon2
            // 
            this.statusIcon2.Location = new Point(132, 72);
            this.statusIcon2.Name = "statusIcon2";
            this.statusIcon2.Size = new Size(24, 20);
            // 
            // statusIcon3
            // 
            this.statusIcon3.Location = new Point(158, 72);
            this.statusIcon3.Name = "statusIcon3";
            this.statusIcon3.Size = new Size(24, 20);
            // 
            // statusIcon4
            // 
            this.statusIcon4.Location = new Point(184, 72);
            this.statusIcon4.Name = "statusIcon4";
            this.statusIcon4.Size = new Size(24, 20);
            // 
            // statusIcon5
            // 
            this.statusIcon5.Location = new Point(210, 72);
            this.statusIcon5.Name = "statusIcon5";
            this.statusIcon5.Size = new Size(24, 20);
            // 
            // statusIcon6
            // 
            this.statusIcon6.Location = new Point(236, 72);
            this.statusIcon6.Name = "statusIcon6";
            this.statusIcon6.Size = new Size(24, 20);
            // 
            // statusIcon7
            // 
            this.statusIcon7.Location = new Point(262, 72);
            this.statusIcon7.Name = "statusIcon7";
            this.statusIcon7.Size = new Size(24, 20);
            // 
            // statusIcon8
            // 
            this.statusIcon8.Location = new Point(288, 72);
            this.statusIcon8.Name = "statusIcon8";
            this.statusIcon8.Size = new Size(24, 20);
            // 
            // statusIcon9
            // 
            this.statusIcon9.Location = new Point(314, 72);
            this.statusIcon9.Name = "statusIcon9";
            this.statusIcon9.Size = new Size(24, 20);
            // 
            // byteOffsetLabel
            // 
            this.byteOffsetLabel.AutoSize = true;
            this.byteOffsetLabel.Location = new Point(10, 100);
            this.byteOffsetLabel.Name = "byteOffsetLabel";
            this.byteOffsetLabel.Text = "Offset:";
            // 
            // rawOffset
            // 
            this.rawOffset.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.rawOffset.Font = new Font("Courier New", 8.25F);
            this.rawOffset.Location = new Point(83, 100);
            this.rawOffset.Name = "rawOffset";
            this.rawOffset.ReadOnly = true;
            this.rawOffset.Size = new Size(515, 20);
            this.rawOffset.Text = "00 01 02 03 04 05 06 07 08 09 10 11 12 13 14 15 16 17 18 19 20 21 22 23 24 25 26 27 28 29 30 31";
            // 
            // byteValueLabel
            // 
            this.byteValueLabel.AutoSize = true;
            this.byteValueLabel.Location = new Point(10, 119);
            this.byteValueLabel.Name = "byteValueLabel";
            this.byteValueLabel.Text = "Bytes:";
            // 
            // rawByteTB
            // 
            this.rawByteTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.rawByteTB.Font = new Font("Courier New", 8.25F);
            this.rawByteTB.Location = new Point(80, 116);
            this.rawByteTB.Name = "rawByteTB";
            this.rawByteTB.ReadOnly = true;
            this.rawByteTB.Size = new Size(518, 20);
            // 
            // messageCountLabel
            // 
            this.messageCountLabel.AutoSize = true;
            this.messageCountLabel.Location = new Point(10, 147);
            this.messageCountLabel.Name = "messageCountLabel";
            this.messageCountLabel.Text = "Message:";
            // 
            // selectedMessage
            // 
            this.selectedMessage.Location = new Point(80, 144);
            this.selectedMessage.Maximum = new decimal(new int[] {0, 0, 0, 0});
            this.selectedMessage.Name = "selectedMessage";
            this.selectedMessage.Size = new Size(60, 20);
            this.selectedMessage.ValueChanged += new EventHandler(this.selectedMessage_ValueChanged);
            // 
            // ofLabel
            // 
            this.ofLabel.AutoSize = true;
            this.ofLabel.Location = new Point(146, 147);
            this.ofLabel.Name = "ofLabel";
            this.ofLabel.Text = "of";
            // 
            // messageCount
            // 
            this.messageCount.Location = new Point(166, 144);
            this.messageCount.Name = "messageCount";
            this.messageCount.ReadOnly = true;
            this.messageCount.Size = new Size(60, 20);
            this.messageCount.Text = "0";
            this.messageCount.TextChanged += new EventHandler(this.messageCount_TextChanged);
            // 
            // pauseButton
            // 
            this.pauseButton.Location = new Point(6, 338);
            this.pauseButton.Name = "pauseButton";
            this.pauseButton.Size = new Size(75, 23);
            this.pauseButton.Text = "&Pause";
            this.pauseButton.Click += new EventHandler(this.pauseButton_Click);
            // 
            // resumeButton
            // 
            this.resumeButton.Location = new Point(6, 338);
            this.resumeButton.Name = "resumeButton";
            this.resumeButton.Size = new Size(75, 23);
            this.resumeButton.Text = "&Resume";
            this.resumeButton.Visible = false;
            this.resumeButton.Click += new EventHandler(this.resumeButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.Location = new Point(87, 338);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new Size(75, 23);
            this.resetButton.Text = "R&eset";
            this.resetButton.Click += new EventHandler(this.resetButton_Click);
            // 
            // dataViewSplitter
            // 
            this.dataViewSplitter.Panel1.Controls.Add(this.recentDataView);
            this.dataViewSplitter.Panel2.Controls.Add(this.pageDataView);
            this.dataViewSplitter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataViewSplitter.Location = new Point(6, 367);
            this.dataViewSplitter.Name = "dataViewSplitter";
            this.dataViewSplitter.Orientation = Orientation.Horizontal;
            this.dataViewSplitter.Size = new Size(608, 147);
            this.dataViewSplitter.SplitterDistance = 70;
            // 
            // liveUplinkRecentCol1
            // 
            this.liveUplinkRecentCol1.Text = "";
            this.liveUplinkRecentCol1.Width = 60;
            // 
            // liveUplinkRecentCol2
            // 
            this.liveUplinkRecentCol2.Text = "";
            this.liveUplinkRecentCol2.Width = 60;
            // 
            // liveUplinkRecentCol3
            // 
            this.liveUplinkRecentCol3.Text = "";
            this.liveUplinkRecentCol3.Width = 60;
            // 
            // liveUplinkRecentCol4
            // 
            this.liveUplinkRecentCol4.Text = "";
            this.liveUplinkRecentCol4.Width = 60;
            // 
            // liveUplinkRecentCol5
            // 
            this.liveUplinkRecentCol5.Text = "";
            this.liveUplinkRecentCol5.Width = 60;
            // 
            // liveUplinkRecentCol6
            // 
            this.liveUplinkRecentCol6.Text = "";
            this.liveUplinkRecentCol6.Width = 60;
            // 
            // liveUplinkRecentCol7
            // 
            this.liveUplinkRecentCol7.Text = "";
            this.liveUplinkRecentCol7.Width = 60;
            // 
            // liveUplinkRecentCol8
            // 
            this.liveUplinkRecentCol8.Text = "";
            this.liveUplinkRecentCol8.Width = 60;
            // 
            // liveUplinkRecentCol9
            // 
            this.liveUplinkRecentCol9.Text = "";
            this.liveUplinkRecentCol9.Width = 60;
            // 
            // recentDataView
            // 
            this.recentDataView.Columns.AddRange(new ColumnHeader[] {this.liveUplinkRecentCol1, this.liveUplinkRecentCol2, this.liveUplinkRecentCol3, this.liveUplinkRecentCol4, this.liveUplinkRecentCol5, this.liveUplinkRecentCol6, this.liveUplinkRecentCol7, this.liveUplinkRecentCol8, this.liveUplinkRecentCol9});
            this.recentDataView.Dock = DockStyle.Fill;
            this.recentDataView.FullRowSelect = true;
            this.recentDataView.GridLines = true;
            this.recentDataView.Location = new Point(0, 0);
            this.recentDataView.Name = "recentDataView";
            this.recentDataView.Size = new Size(608, 70);
            this.recentDataView.View = View.Details;
            // 
            // liveUplinkPageCol1
            // 
            this.liveUplinkPageCol1.Text = "";
            this.liveUplinkPageCol1.Width = 60;
            // 
            // liveUplinkPageCol2
            // 
            this.liveUplinkPageCol2.Text = "";
            this.liveUplinkPageCol2.Width = 60;
            // 
            // liveUplinkPageCol3
            // 
            this.liveUplinkPageCol3.Text = "";
            this.liveUplinkPageCol3.Width = 60;
            // 
            // liveUplinkPageCol4
            // 
            this.liveUplinkPageCol4.Text = "";
            this.liveUplinkPageCol4.Width = 60;
            // 
            // liveUplinkPageCol5
            // 
            this.liveUplinkPageCol5.Text = "";
            this.liveUplinkPageCol5.Width = 60;
            // 
            // liveUplinkPageCol6
            // 
            this.liveUplinkPageCol6.Text = "";
            this.liveUplinkPageCol6.Width = 60;
            // 
            // liveUplinkPageCol7
            // 
            this.liveUplinkPageCol7.Text = "";
            this.liveUplinkPageCol7.Width = 60;
            // 
            // liveUplinkPageCol8
            // 
            this.liveUplinkPageCol8.Text = "";
            this.liveUplinkPageCol8.Width = 60;
            // 
            // liveUplinkPageCol9
            // 
            this.liveUplinkPageCol9.Text = "";
            this.liveUplinkPageCol9.Width = 60;
            // 
            // pageDataView
            // 
            this.pageDataView.Columns.AddRange(new ColumnHeader[] {this.liveUplinkPageCol1, this.liveUplinkPageCol2, this.liveUplinkPageCol3, this.liveUplinkPageCol4, this.liveUplinkPageCol5, this.liveUplinkPageCol6, this.liveUplinkPageCol7, this.liveUplinkPageCol8, this.liveUplinkPageCol9});
            this.pageDataView.Dock = DockStyle.Fill;
            this.pageDataView.FullRowSelect = true;
            this.pageDataView.GridLines = true;
            this.pageDataView.Location = new Point(0, 0);
            this.pageDataView.Name = "pageDataView";
            this.pageDataView.Size = new Size(608, 70);
            this.pageDataView.View = View.Details;
            // 
            // sstTab
            // 
            this.sstTab.Controls.Add(this.transferSstGroup);
            this.sstTab.Controls.Add(this.convertSstGroup);
            this.sstTab.Location = new Point(4, 22);
            this.sstTab.Name = "sstTab";
            this.sstTab.Padding = new Padding(3);
            this.sstTab.Size = new Size(620, 520);
            this.sstTab.Text = "SST";
            // 
            // transferSstGroup
            // 
            this.transferSstGroup.Controls.Add(this.downloadSstPictureBox);
            this.transferSstGroup.Controls.Add(this.downloadSstLinkLabel);
            this.transferSstGroup.Controls.Add(this.configureSstPictureBox);
            this.transferSstGroup.Controls.Add(this.configureSstLinkLabel);
            this.transferSstGroup.Controls.Add(this.sstFactoryDiagnosticsLink);
            this.transferSstGroup.Controls.Add(this.sstFactoryPasswordRecoveryLink);
            this.transferSstGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.transferSstGroup.Location = new Point(6, 6);
            this.transferSstGroup.Name = "transferSstGroup";
            this.transferSstGroup.Size = new Size(608, 96);
            this.transferSstGroup.Text = "Transfer";
            // 
            // downloadSstPictureBox
            // 
            this.downloadSstPictureBox.Image = new Bitmap(typeof(MainForm), "icons.file.ico");
            this.downloadSstPictureBox.Location = new Point(10, 21);
            this.downloadSstPictureBox.Name = "downloadSstPictureBox";
            this.downloadSstPictureBox.Size = new Size(16, 16);
            this.downloadSstPictureBox.Click += new EventHandler(this.downloadSstPictureBox_Click);
            this.downloadSstPictureBox.Paint += new PaintEventHandler(this.paintPictureBoxEnabledOrDisabled);
            // 
            // downloadSstLinkLabel
            // 
            this.downloadSstLinkLabel.AutoSize = true;
            this.downloadSstLinkLabel.Location = new Point(32, 22);
            this.downloadSstLinkLabel.Name = "downloadSstLinkLabel";
            this.downloadSstLinkLabel.Text = "Download data from SST units...";
            this.downloadSstLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.downloadSstLinkLabel_LinkClicked);
            // 
            // configureSstPictureBox
            // 
            this.configureSstPictureBox.Image = new Bitmap(typeof(MainForm), "icons.file.ico");
            this.configureSstPictureBox.Location = new Point(10, 45);
            this.configureSstPictureBox.Name = "configureSstPictureBox";
            this.configureSstPictureBox.Size = new Size(16, 16);
            this.configureSstPictureBox.Click += new EventHandler(this.configureSstPictureBox_Click);
            this.configureSstPictureBox.Paint += new PaintEventHandler(this.paintPictureBoxEnabledOrDisabled);
            // 
            // configureSstLinkLabel
            // 
            this.configureSstLinkLabel.AutoSize = true;
            this.configureSstLinkLabel.Location = new Point(32, 46);
            this.configureSstLinkLabel.Name = "configureSstLinkLabel";
            this.configureSstLinkLabel.Text = "Configure SST units...";
            this.configureSstLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.configureSstLinkLabel_LinkClicked);
            // 
            // sstFactoryDiagnosticsLink
            // 
            this.sstFactoryDiagnosticsLink.AutoSize = true;
            this.sstFactoryDiagnosticsLink.Location = new Point(32, 70);
            this.sstFactoryDiagnosticsLink.Name = "sstFactoryDiagnosticsLink";
            this.sstFactoryDiagnosticsLink.Text = "Factory diagnostics...";
            this.sstFactoryDiagnosticsLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.sstFactoryDiagnosticsLink_LinkClicked);
            // 
            // sstFactoryPasswordRecoveryLink
            // 
            this.sstFactoryPasswordRecoveryLink.AutoSize = true;
            this.sstFactoryPasswordRecoveryLink.Location = new Point(200, 70);
            this.sstFactoryPasswordRecoveryLink.Name = "sstFactoryPasswordRecoveryLink";
            this.sstFactoryPasswordRecoveryLink.Text = "Password recovery...";
            this.sstFactoryPasswordRecoveryLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.sstFactoryPasswordRecoveryLink_LinkClicked);
            // 
            // convertSstGroup
            // 
            this.convertSstGroup.Controls.Add(this.sstFilePictureBox);
            this.convertSstGroup.Controls.Add(this.sstSourceTB);
            this.convertSstGroup.Controls.Add(this.browseSstFileButton);
            this.convertSstGroup.Controls.Add(this.sstCtnLabel);
            this.convertSstGroup.Controls.Add(this.sstCtnBox);
            this.convertSstGroup.Controls.Add(this.sstResultsLabel);
            this.convertSstGroup.Controls.Add(this.sstResultsBox);
            this.convertSstGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.convertSstGroup.Location = new Point(6, 108);
            this.convertSstGroup.Name = "convertSstGroup";
            this.convertSstGroup.Size = new Size(608, 406);
            this.convertSstGroup.Text = "Convert File";
            // 
            // sstFilePictureBox
            // 
            this.sstFilePictureBox.Location = new Point(10, 24);
            this.sstFilePictureBox.Name = "sstFilePictureBox";
            this.sstFilePictureBox.Size = new Size(16, 16);
            // 
            // sstSourceTB
            // 
            this.sstSourceTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sstSourceTB.Location = new Point(80, 22);
            this.sstSourceTB.Name = "sstSourceTB";
            this.sstSourceTB.ReadOnly = true;
            this.sstSourceTB.Size = new Size(422, 20);
            // 
            // browseSstFileButton
            // 
            this.browseSstFileButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.browseSstFileButton.Location = new Point(508, 20);
            this.browseSstFileButton.Name = "browseSstFileButton";
            this.browseSstFileButton.Size = new Size(90, 23);
            this.browseSstFileButton.Text = "B&rowse...";
            this.browseSstFileButton.Click += new EventHandler(this.browseSstFileButton_Click);
            // 
            // sstCtnLabel
            // 
            this.sstCtnLabel.AutoSize = true;
            this.sstCtnLabel.Location = new Point(32, 55);
            this.sstCtnLabel.Name = "sstCtnLabel";
            this.sstCtnLabel.Text = "CTN:";
            // 
            // sstCtnBox
            // 
            this.sstCtnBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sstCtnBox.Location = new Point(80, 52);
            this.sstCtnBox.Name = "sstCtnBox";
            this.sstCtnBox.ReadOnly = true;
            this.sstCtnBox.Size = new Size(518, 20);
            // 
            // sstResultsLabel
            // 
            this.sstResultsLabel.AutoSize = true;
            this.sstResultsLabel.Location = new Point(26, 82);
            this.sstResultsLabel.Name = "sstResultsLabel";
            this.sstResultsLabel.Text = "Results:";
            // 
            // sstResultsBox
            // 
            this.sstResultsBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sstResultsBox.Location = new Point(80, 82);
            this.sstResultsBox.Name = "sstResultsBox";
            this.sstResultsBox.Size = new Size(518, 60);
            this.sstResultsBox.GeneratedFileClicked += new GeneratedFileClickedHandler(this.OnGeneratedFileClicked);
            // 
            // globalstarTab
            // 
            this.globalstarTab.Controls.Add(this.oldGlobalstarWarningLabel);
            this.globalstarTab.Controls.Add(this.gsSourceGroupBox);
            this.globalstarTab.Controls.Add(this.gsTransmittersGroup);
            this.globalstarTab.Controls.Add(this.globalstarStatusTB);
            this.globalstarTab.Location = new Point(4, 22);
            this.globalstarTab.Name = "globalstarTab";
            this.globalstarTab.Padding = new Padding(3);
            this.globalstarTab.Size = new Size(620, 520);
            this.globalstarTab.Text = "Globalstar (old)";
            // 
            // oldGlobalstarWarningLabel
            // 
            this.oldGlobalstarWarningLabel.AutoSize = true;
            this.oldGlobalstarWarningLabel.Location = new Point(6, 10);
            this.oldGlobalstarWarningLabel.Name = "oldGlobalstarWarningLabel";
            this.oldGlobalstarWarningLabel.Text = "These Globalstar files come from the older Globalstar services.";
            // 
            // gsSourceGroupBox
            // 
            this.gsSourceGroupBox.Controls.Add(this.gsPictureBox);
            this.gsSourceGroupBox.Controls.Add(this.gsSourceTB);
            this.gsSourceGroupBox.Controls.Add(this.changeGSSourceButton);
            this.gsSourceGroupBox.Controls.Add(this.globalstarEmailPicture);
            this.gsSourceGroupBox.Controls.Add(this.downloadGlobalstarEmailLink);
            this.gsSourceGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gsSourceGroupBox.Location = new Point(6, 34);
            this.gsSourceGroupBox.Name = "gsSourceGroupBox";
            this.gsSourceGroupBox.Size = new Size(608, 78);
            this.gsSourceGroupBox.Text = "Data Source";
            // 
            // gsPictureBox
            // 
            this.gsPictureBox.Location = new Point(10, 21);
            this.gsPictureBox.Name = "gsPictureBox";
            this.gsPictureBox.Size = new Size(16, 16);
            // 
            // gsSourceTB
            // 
            this.gsSourceTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gsSourceTB.Location = new Point(32, 19);
            this.gsSourceTB.Name = "gsSourceTB";
            this.gsSourceTB.ReadOnly = true;
            this.gsSourceTB.Size = new Size(466, 20);
            // 
            // changeGSSourceButton
            // 
            this.changeGSSourceButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.changeGSSourceButton.Location = new Point(508, 17);
            this.changeGSSourceButton.Name = "changeGSSourceButton";
            this.changeGSSourceButton.Click += new EventHandler(this.changeGSSourceButton_Click);
            this.changeGSSourceButton.Size = new Size(90, 23);
            this.changeGSSourceButton.Text = "Change...";
            // 
            // globalstarEmailPicture
            // 
            this.globalstarEmailPicture.Location = new Point(10, 49);
            this.globalstarEmailPicture.Name = "globalstarEmailPicture";
            this.globalstarEmailPicture.Click += new EventHandler(this.downloadGlobalstarEmailLink_LinkClicked);
            this.globalstarEmailPicture.Size = new Size(16, 16);
            // 
            // downloadGlobalstarEmailLink
            // 
            this.downloadGlobalstarEmailLink.AutoSize = true;
            this.downloadGlobalstarEmailLink.Location = new Point(32, 50);
            this.downloadGlobalstarEmailLink.Name = "downloadGlobalstarEmailLink";
            this.downloadGlobalstarEmailLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.downloadGlobalstarEmailLink_LinkClicked);
            this.downloadGlobalstarEmailLink.Text = "Download Globalstar data from e-mail...";
            // 
            // gsTransmittersGroup
            // 
            this.gsTransmittersGroup.Controls.Add(this.gsTransmittersLabel);
            this.gsTransmittersGroup.Controls.Add(this.gsListView);
            this.gsTransmittersGroup.Controls.Add(this.gsSelectAllButton);
            this.gsTransmittersGroup.Controls.Add(this.gsDeselectAllButton);
            this.gsTransmittersGroup.Controls.Add(this.gsMyTransmittersButton);
            this.gsTransmittersGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gsTransmittersGroup.Location = new Point(6, 118);
            this.gsTransmittersGroup.Name = "gsTransmittersGroup";
            this.gsTransmittersGroup.Size = new Size(608, 370);
            this.gsTransmittersGroup.Text = "Transmitters";
            // 
            // gsTransmittersLabel
            // 
            this.gsTransmittersLabel.AutoSize = true;
            this.gsTransmittersLabel.Location = new Point(10, 20);
            this.gsTransmittersLabel.Name = "gsTransmittersLabel";
            this.gsTransmittersLabel.Text = "Select the transmitters to convert:";
            // 
            // gsTransmitterColumn
            // 
            this.gsTransmitterColumn.Text = "Transmitter";
            this.gsTransmitterColumn.Width = 160;
            // 
            // gsResultsColumn
            // 
            this.gsResultsColumn.Text = "Results";
            this.gsResultsColumn.Width = 280;
            // 
            // gsListView
            // 
            this.gsListView.Columns.AddRange(new ColumnHeader[] {this.gsTransmitterColumn, this.gsResultsColumn});
            this.gsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gsListView.CheckBoxes = true;
            this.gsListView.FullRowSelect = true;
            this.gsListView.Location = new Point(10, 38);
            this.gsListView.Name = "gsListView";
            this.gsListView.ItemChecked += new ItemCheckedEventHandler(this.satelliteListView_ItemChecked);
            this.gsListView.Size = new Size(482, 322);
            this.gsListView.View = View.Details;
            this.gsListView.GeneratedFileClicked += new GeneratedFileClickedHandler(this.OnGeneratedFileClicked);
            // 
            // gsSelectAllButton
            // 
            this.gsSelectAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.gsSelectAllButton.Location = new Point(498, 38);
            this.gsSelectAllButton.Name = "gsSelectAllButton";
            this.gsSelectAllButton.Click += new EventHandler(this.gsSelectAllButton_Click);
            this.gsSelectAllButton.Size = new Size(100, 23);
            this.gsSelectAllButton.Text = "Select &All";
            // 
            // gsDeselectAllButton
            // 
            this.gsDeselectAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.gsDeselectAllButton.Location = new Point(498, 67);
            this.gsDeselectAllButton.Name = "gsDeselectAllButton";
            this.gsDeselectAllButton.Click += new EventHandler(this.gsDeselectAllButton_Click);
            this.gsDeselectAllButton.Size = new Size(100, 23);
            this.gsDeselectAllButton.Text = "&Deselect All";
            // 
            // gsMyTransmittersButton
            // 
            this.gsMyTransmittersButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.gsMyTransmittersButton.Location = new Point(498, 337);
            this.gsMyTransmittersButton.Name = "gsMyTransmittersButton";
            this.gsMyTransmittersButton.Click += new EventHandler(this.gsMyTransmittersButton_Click);
            this.gsMyTransmittersButton.Size = new Size(100, 23);
            this.gsMyTransmittersButton.Text = "&My Transmitters...";
            // 
            // globalstarStatusTB
            // 
            this.globalstarStatusTB.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.globalstarStatusTB.Location = new Point(6, 494);
            this.globalstarStatusTB.Name = "globalstarStatusTB";
            this.globalstarStatusTB.ReadOnly = true;
            this.globalstarStatusTB.Size = new Size(608, 20);
            this.globalstarStatusTB.Visible = false;
            // 
            // iridiumTab
            // 
            this.iridiumTab.Controls.Add(this.oldIridiumWarningLabel);
            this.iridiumTab.Controls.Add(this.iridiumSourceGroupBox);
            this.iridiumTab.Controls.Add(this.iridiumTransmittersGroup);
            this.iridiumTab.Controls.Add(this.iridiumStatusTB);
            this.iridiumTab.Location = new Point(4, 22);
            this.iridiumTab.Name = "iridiumTab";
            this.iridiumTab.Padding = new Padding(3);
            this.iridiumTab.Size = new Size(620, 520);
            this.iridiumTab.Text = "Iridium (old)";
            // 
            // oldIridiumWarningLabel
            // 
            this.oldIridiumWarningLabel.AutoSize = true;
            this.oldIridiumWarningLabel.Location = new Point(6, 10);
            this.oldIridiumWarningLabel.Name = "oldIridiumWarningLabel";
            this.oldIridiumWarningLabel.Text = "These Iridium files come from the older Iridium services.";
            // 
            // iridiumSourceGroupBox
            // 
            this.iridiumSourceGroupBox.Controls.Add(this.iridiumPictureBox);
            this.iridiumSourceGroupBox.Controls.Add(this.iridiumSourceTB);
            this.iridiumSourceGroupBox.Controls.Add(this.changeIridiumSourceButton);
            this.iridiumSourceGroupBox.Controls.Add(this.iridiumEmailPicture);
            this.iridiumSourceGroupBox.Controls.Add(this.downloadIridiumEmailLink);
            this.iridiumSourceGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.iridiumSourceGroupBox.Location = new Point(6, 34);
            this.iridiumSourceGroupBox.Name = "iridiumSourceGroupBox";
            this.iridiumSourceGroupBox.Size = new Size(608, 78);
            this.iridiumSourceGroupBox.Text = "Data Source";
            // 
            // iridiumPictureBox
            // 
            this.iridiumPictureBox.Location = new Point(10, 21);
            this.iridiumPictureBox.Name = "iridiumPictureBox";
            this.iridiumPictureBox.Size = new Size(16, 16);
            // 
            // iridiumSourceTB
            // 
            this.iridiumSourceTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.iridiumSourceTB.Location = new Point(32, 19);
            this.iridiumSourceTB.Name = "iridiumSourceTB";
            this.iridiumSourceTB.ReadOnly = true;
            this.iridiumSourceTB.Size = new Size(466, 20);
            // 
            // changeIridiumSourceButton
            // 
            this.changeIridiumSourceButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.changeIridiumSourceButton.Location = new Point(508, 17);
            this.changeIridiumSourceButton.Name = "changeIridiumSourceButton";
            this.changeIridiumSourceButton.Click += new EventHandler(this.changeIridiumSourceButton_Click);
            this.changeIridiumSourceButton.Size = new Size(90, 23);
            this.changeIridiumSourceButton.Text = "Change...";
            // 
            // iridiumEmailPicture
            // 
            this.iridiumEmailPicture.Location = new Point(10, 49);
            this.iridiumEmailPicture.Name = "iridiumEmailPicture";
            this.iridiumEmailPicture.Click += new EventHandler(this.downloadIridiumEmailLink_LinkClicked);
            this.iridiumEmailPicture.Size = new Size(16, 16);
            // 
            // downloadIridiumEmailLink
            // 
            this.downloadIridiumEmailLink.AutoSize = true;
            this.downloadIridiumEmailLink.Location = new Point(32, 50);
            this.downloadIridiumEmailLink.Name = "downloadIridiumEmailLink";
            this.downloadIridiumEmailLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.downloadIridiumEmailLink_LinkClicked);
            this.downloadIridiumEmailLink.Text = "Download Iridium data from e-mail...";
            // 
            // iridiumTransmittersGroup
            // 
            this.iridiumTransmittersGroup.Controls.Add(this.iridiumTransmittersLabel);
            this.iridiumTransmittersGroup.Controls.Add(this.iridiumListView);
            this.iridiumTransmittersGroup.Controls.Add(this.iridiumSelectAllButton);
            this.iridiumTransmittersGroup.Controls.Add(this.iridiumDeselectAllButton);
            this.iridiumTransmittersGroup.Controls.Add(this.iridiumMyTransmittersButton);
            this.iridiumTransmittersGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.iridiumTransmittersGroup.Location = new Point(6, 118);
            this.iridiumTransmittersGroup.Name = "iridiumTransmittersGroup";
            this.iridiumTransmittersGroup.Size = new Size(608, 370);
            this.iridiumTransmittersGroup.Text = "Transmitters";
            // 
            // iridiumTransmittersLabel
            // 
            this.iridiumTransmittersLabel.AutoSize = true;
            this.iridiumTransmittersLabel.Location = new Point(10, 20);
            this.iridiumTransmittersLabel.Name = "iridiumTransmittersLabel";
            this.iridiumTransmittersLabel.Text = "Select the transmitters to convert:";
            // 
            // iridiumTransmitterColumn
            // 
            this.iridiumTransmitterColumn.Text = "Transmitter";
            this.iridiumTransmitterColumn.Width = 160;
            // 
            // iridiumResultsColumn
            // 
            this.iridiumResultsColumn.Text = "Results";
            this.iridiumResultsColumn.Width = 280;
            // 
            // iridiumListView
            // 
            this.iridiumListView.Columns.AddRange(new ColumnHeader[] {this.iridiumTransmitterColumn, this.iridiumResultsColumn});
            this.iridiumListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.iridiumListView.CheckBoxes = true;
            this.iridiumListView.FullRowSelect = true;
            this.iridiumListView.Location = new Point(10, 38);
            this.iridiumListView.Name = "iridiumListView";
            this.iridiumListView.ItemChecked += new ItemCheckedEventHandler(this.satelliteListView_ItemChecked);
            this.iridiumListView.Size = new Size(482, 322);
            this.iridiumListView.View = View.Details;
            this.iridiumListView.GeneratedFileClicked += new GeneratedFileClickedHandler(this.OnGeneratedFileClicked);
            // 
            // iridiumSelectAllButton
            // 
            this.iridiumSelectAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.iridiumSelectAllButton.Location = new Point(498, 38);
            this.iridiumSelectAllButton.Name = "iridiumSelectAllButton";
            this.iridiumSelectAllButton.Click += new EventHandler(this.iridiumSelectAllButton_Click);
            this.iridiumSelectAllButton.Size = new Size(100, 23);
            this.iridiumSelectAllButton.Text = "Select &All";
            // 
            // iridiumDeselectAllButton
            // 
            this.iridiumDeselectAllButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.iridiumDeselectAllButton.Location = new Point(498, 67);
            this.iridiumDeselectAllButton.Name = "iridiumDeselectAllButton";
            this.iridiumDeselectAllButton.Click += new EventHandler(this.iridiumDeselectAllButton_Click);
            this.iridiumDeselectAllButton.Size = new Size(100, 23);
            this.iridiumDeselectAllButton.Text = "&Deselect All";
            // 
            // iridiumMyTransmittersButton
            // 
            this.iridiumMyTransmittersButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.iridiumMyTransmittersButton.Location = new Point(498, 337);
            this.iridiumMyTransmittersButton.Name = "iridiumMyTransmittersButton";
            this.iridiumMyTransmittersButton.Click += new EventHandler(this.iridiumMyTransmittersButton_Click);
            this.iridiumMyTransmittersButton.Size = new Size(100, 23);
            this.iridiumMyTransmittersButton.Text = "&My Transmitters...";
            // 
            // iridiumStatusTB
            // 
            this.iridiumStatusTB.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.iridiumStatusTB.Location = new Point(6, 494);
            this.iridiumStatusTB.Name = "iridiumStatusTB";
            this.iridiumStatusTB.ReadOnly = true;
            this.iridiumStatusTB.Size = new Size(608, 20);
            this.iridiumStatusTB.Visible = false;
            // 
            // reconTab
            // 
            this.reconTab.Controls.Add(this.newGsDownloadLabel);
            this.reconTab.Controls.Add(this.newGsDownloadAccount);
            this.reconTab.Controls.Add(this.newGsSyncLabel);
            this.reconTab.Controls.Add(this.newGsSyncStatus);
            this.reconTab.Controls.Add(this.newGsSyncButton);
            this.reconTab.Controls.Add(this.newGsSyncAutoCheck);
            this.reconTab.Controls.Add(this.newGsReportLabel);
            this.reconTab.Controls.Add(this.newGsReportData);
            this.reconTab.Controls.Add(this.newGsLastReportLabel);
            this.reconTab.Controls.Add(this.newGsDayLabel);
            this.reconTab.Controls.Add(this.newGsDayUpDown);
            this.reconTab.Controls.Add(this.newGsStartLabel);
            this.reconTab.Controls.Add(this.newGsStartDate);
            this.reconTab.Controls.Add(this.newGsEndLabel);
            this.reconTab.Controls.Add(this.newGsEndDate);
            this.reconTab.Controls.Add(this.newGsLV);
            this.reconTab.Controls.Add(this.newGsCurrentLocationAll);
            this.reconTab.Controls.Add(this.newGsCurrentLocationSelected);
            this.reconTab.Location = new Point(4, 22);
            this.reconTab.Name = "reconTab";
            this.reconTab.Padding = new Padding(3);
            this.reconTab.Size = new Size(620, 520);
            this.reconTab.Text = "Globalstar";
            // 
            // newGsDownloadLabel
            // 
            this.newGsDownloadLabel.AutoSize = true;
            this.newGsDownloadLabel.Location = new Point(6, 10);
            this.newGsDownloadLabel.Name = "newGsDownloadLabel";
            this.newGsDownloadLabel.Text = "Account:";
            // 
            // newGsDownloadAccount
            // 
            this.newGsDownloadAccount.AutoSize = true;
            this.newGsDownloadAccount.Location = new Point(90, 10);
            this.newGsDownloadAccount.Name = "newGsDownloadAccount";
            this.newGsDownloadAccount.Text = "Set up the web account...";
            this.newGsDownloadAccount.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newGsDownloadAccount_LinkClicked);
            // 
            // newGsSyncLabel
            // 
            this.newGsSyncLabel.AutoSize = true;
            this.newGsSyncLabel.Location = new Point(6, 37);
            this.newGsSyncLabel.Name = "newGsSyncLabel";
            this.newGsSyncLabel.Text = "Data sync:";
            // 
            // newGsSyncStatus
            // 
            this.newGsSyncStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.newGsSyncStatus.Location = new Point(90, 34);
            this.newGsSyncStatus.Name = "newGsSyncStatus";
            this.newGsSyncStatus.ReadOnly = true;
            this.newGsSyncStatus.Size = new Size(428, 20);
            // 
            // newGsSyncButton
            // 
            this.newGsSyncButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.newGsSyncButton.Location = new Point(524, 32);
            this.newGsSyncButton.Name = "newGsSyncButton";
            this.newGsSyncButton.Size = new Size(90, 23);
            this.newGsSyncButton.Text = "S&ync Now";
            this.newGsSyncButton.Click += new EventHandler(this.newGsSyncButton_Click);
            // 
            // newGsSyncAutoCheck
            // 
            this.newGsSyncAutoCheck.AutoSize = true;
            this.newGsSyncAutoCheck.Location = new Point(90, 58);
            this.newGsSyncAutoCheck.Name = "newGsSyncAutoCheck";
            this.newGsSyncAutoCheck.Text = "Sync automatically";
            this.newGsSyncAutoCheck.CheckedChanged += new EventHandler(this.newGsSyncAutoCheck_CheckedChanged);
            // 
            // newGsReportLabel
            // 
            this.newGsReportLabel.AutoSize = true;
            this.newGsReportLabel.Location = new Point(6, 87);
            this.newGsReportLabel.Name = "newGsReportLabel";
            this.newGsReportLabel.Text = "Report:";
            // 
            // newGsReportData
            // 
            this.newGsReportData.Items.AddRange(new object[] {"All data", "Since the last report", "Last days", "Date range"});
            this.newGsReportData.DropDownStyle = ComboBoxStyle.DropDownList;
            this.newGsReportData.Location = new Point(90, 84);
            this.newGsReportData.Name = "newGsReportData";
            this.newGsReportData.Size = new Size(150, 21);
            this.newGsReportData.SelectedIndexChanged += new EventHandler(this.newGsReportData_SelectedIndexChanged);
            // 
            // newGsLastReportLabel
            // 
            this.newGsLastReportLabel.AutoSize = true;
            this.newGsLastReportLabel.Location = new Point(250, 87);
            this.newGsLastReportLabel.Name = "newGsLastReportLabel";
            this.newGsLastReportLabel.Visible = false;
            // 
            // newGsDayLabel
            // 
            this.newGsDayLabel.AutoSize = true;
            this.newGsDayLabel.Location = new Point(250, 87);
            this.newGsDayLabel.Name = "newGsDayLabel";
            this.newGsDayLabel.Text = "Days:";
            this.newGsDayLabel.Visible = false;
            // 
            // newGsDayUpDown
            // 
            this.newGsDayUpDown.Location = new Point(290, 84);
            this.newGsDayUpDown.Maximum = new decimal(new int[] {9999, 0, 0, 0});
            this.newGsDayUpDown.Minimum = new decimal(new int[] {1, 0, 0, 0});
            this.newGsDayUpDown.Name = "newGsDayUpDown";
            this.newGsDayUpDown.Size = new Size(60, 20);
            this.newGsDayUpDown.Value = new decimal(new int[] {1, 0, 0, 0});
            this.newGsDayUpDown.Visible = false;
            // 
            // newGsStartLabel
            // 
            this.newGsStartLabel.AutoSize = true;
            this.newGsStartLabel.Location = new Point(250, 87);
            this.newGsStartLabel.Name = "newGsStartLabel";
            this.newGsStartLabel.Text = "From:";
            this.newGsStartLabel.Visible = false;
            // 
            // newGsStartDate
            // 
            this.newGsStartDate.Format = DateTimePickerFormat.Short;
            this.newGsStartDate.Location = new Point(290, 84);
            this.newGsStartDate.Name = "newGsStartDate";
            this.newGsStartDate.Size = new Size(100, 20);
            this.newGsStartDate.Visible = false;
            // 
            // newGsEndLabel
            // 
            this.newGsEndLabel.AutoSize = true;
            this.newGsEndLabel.Location = new Point(400, 87);
            this.newGsEndLabel.Name = "newGsEndLabel";
            this.newGsEndLabel.Text = "To:";
            this.newGsEndLabel.Visible = false;
            // 
            // newGsEndDate
            // 
            this.newGsEndDate.Format = DateTimePickerFormat.Short;
            this.newGsEndDate.Location = new Point(426, 84);
            this.newGsEndDate.Name = "newGsEndDate";
            this.newGsEndDate.Size = new Size(100, 20);
            this.newGsEndDate.Visible = false;
            // 
            // headerCheck
            // 
            this.headerCheck.Text = "";
            this.headerCheck.Width = 24;
            // 
            // headerCtn
            // 
            this.headerCtn.Text = "CTN  △";
            this.headerCtn.Width = 70;
            // 
            // headerVhf
            // 
            this.headerVhf.Text = "VHF";
            this.headerVhf.Width = 60;
            // 
            // headerName
            // 
            this.headerName.Text = "Name";
            this.headerName.Width = 100;
            // 
            // headerFlags
            // 
            this.headerFlags.Text = "Flags";
            this.headerFlags.Width = 60;
            // 
            // headerLastTx
            // 
            this.headerLastTx.Text = "Last Transmission";
            this.headerLastTx.Width = 120;
            // 
            // headerFixTime
            // 
            this.headerFixTime.Text = "Last Fix";
            this.headerFixTime.Width = 120;
            // 
            // headerLocation
            // 
            this.headerLocation.Text = "Location";
            this.headerLocation.Width = 120;
            // 
            // headerReports
            // 
            this.headerReports.Text = "Reports";
            this.headerReports.Width = 150;
            // 
            // newGsLV
            // 
            this.newGsLV.Columns.AddRange(new ColumnHeader[] {this.headerCheck, this.headerCtn, this.headerVhf, this.headerName, this.headerFlags, this.headerLastTx, this.headerFixTime, this.headerLocation, this.headerReports});
            this.newGsLV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.newGsLV.CheckBoxes = true;
            this.newGsLV.FullRowSelect = true;
            this.newGsLV.Location = new Point(6, 114);
            this.newGsLV.Name = "newGsLV";
            this.newGsLV.OwnerDraw = true;
            this.newGsLV.Size = new Size(608, 376);
            this.newGsLV.View = View.Details;
            this.newGsLV.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.newGsLV_DrawColumnHeader);
            this.newGsLV.DrawItem += new DrawListViewItemEventHandler(this.newGsLV_DrawItem);
            this.newGsLV.DrawSubItem += new DrawListViewSubItemEventHandler(this.newGsLV_DrawSubItem);
            this.newGsLV.ItemChecked += new ItemCheckedEventHandler(this.newGsLV_ItemChecked);
            this.newGsLV.ItemCheck += new ItemCheckEventHandler(this.newGsLV_ItemCheck);
            this.newGsLV.ColumnClick += new ColumnClickEventHandler(this.newGsLV_ColumnClick);
            this.newGsLV.MouseMove += new MouseEventHandler(this.newGsLV_MouseMove);
            this.newGsLV.MouseUp += new MouseEventHandler(this.newGsLV_MouseUp);
            this.newGsLV.GeneratedFileClicked += new GeneratedFileClickedHandler(this.OnGeneratedFileClicked);
            // 
            // newGsCurrentLocationAll
            // 
            this.newGsCurrentLocationAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.newGsCurrentLocationAll.AutoSize = true;
            this.newGsCurrentLocationAll.Location = new Point(6, 498);
            this.newGsCurrentLocationAll.Name = "newGsCurrentLocationAll";
            this.newGsCurrentLocationAll.Text = "Show current location of all units";
            this.newGsCurrentLocationAll.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newGsCurrentLocationAll_LinkClicked);
            // 
            // newGsCurrentLocationSelected
            // 
            this.newGsCurrentLocationSelected.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.newGsCurrentLocationSelected.AutoSize = true;
            this.newGsCurrentLocationSelected.Location = new Point(240, 498);
            this.newGsCurrentLocationSelected.Name = "newGsCurrentLocationSelected";
            this.newGsCurrentLocationSelected.Text = "Show current location of selected units";
            this.newGsCurrentLocationSelected.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newGsCurrentLocationSelected_LinkClicked);
            // 
            // newGsLVToolTipTimer
            // 
            this.newGsLVToolTipTimer.Interval = 500;
            this.newGsLVToolTipTimer.Tick += new EventHandler(this.newGsLVToolTipTimer_Tick);
            // 
            // iridiumNewTab
            // 
            this.iridiumNewTab.Controls.Add(this.newIrDownloadLabel);
            this.iridiumNewTab.Controls.Add(this.newIrDownloadAccount);
            this.iridiumNewTab.Controls.Add(this.newIrSyncLabel);
            this.iridiumNewTab.Controls.Add(this.newIrSyncStatus);
            this.iridiumNewTab.Controls.Add(this.newIrSyncButton);
            this.iridiumNewTab.Controls.Add(this.newIrSyncAutoCheck);
            this.iridiumNewTab.Controls.Add(this.newIrReportLabel);
            this.iridiumNewTab.Controls.Add(this.newIrReportData);
            this.iridiumNewTab.Controls.Add(this.newIrLastReportLabel);
            this.iridiumNewTab.Controls.Add(this.newIrDayLabel);
            this.iridiumNewTab.Controls.Add(this.newIrDayUpDown);
            this.iridiumNewTab.Controls.Add(this.newIrStartLabel);
            this.iridiumNewTab.Controls.Add(this.newIrStartDate);
            this.iridiumNewTab.Controls.Add(this.newIrEndLabel);
            this.iridiumNewTab.Controls.Add(this.newIrEndDate);
            this.iridiumNewTab.Controls.Add(this.newIrLV);
            this.iridiumNewTab.Controls.Add(this.newIrCurrentLocationAll);
            this.iridiumNewTab.Controls.Add(this.newIrCurrentLocationSelected);
            this.iridiumNewTab.Location = new Point(4, 22);
            this.iridiumNewTab.Name = "iridiumNewTab";
            this.iridiumNewTab.Padding = new Padding(3);
            this.iridiumNewTab.Size = new Size(620, 520);
            this.iridiumNewTab.Text = "Iridium";
            // 
            // newIrDownloadLabel
            // 
            this.newIrDownloadLabel.AutoSize = true;
            this.newIrDownloadLabel.Location = new Point(6, 10);
            this.newIrDownloadLabel.Name = "newIrDownloadLabel";
            this.newIrDownloadLabel.Text = "Account:";
            // 
            // newIrDownloadAccount
            // 
            this.newIrDownloadAccount.AutoSize = true;
            this.newIrDownloadAccount.Location = new Point(90, 10);
            this.newIrDownloadAccount.Name = "newIrDownloadAccount";
            this.newIrDownloadAccount.Text = "Set up the web account...";
            this.newIrDownloadAccount.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newIrDownloadAccount_LinkClicked);
            // 
            // newIrSyncLabel
            // 
            this.newIrSyncLabel.AutoSize = true;
            this.newIrSyncLabel.Location = new Point(6, 37);
            this.newIrSyncLabel.Name = "newIrSyncLabel";
            this.newIrSyncLabel.Text = "Data sync:";
            // 
            // newIrSyncStatus
            // 
            this.newIrSyncStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.newIrSyncStatus.Location = new Point(90, 34);
            this.newIrSyncStatus.Name = "newIrSyncStatus";
            this.newIrSyncStatus.ReadOnly = true;
            this.newIrSyncStatus.Size = new Size(428, 20);
            // 
            // newIrSyncButton
            // 
            this.newIrSyncButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.newIrSyncButton.Location = new Point(524, 32);
            this.newIrSyncButton.Name = "newIrSyncButton";
            this.newIrSyncButton.Size = new Size(90, 23);
            this.newIrSyncButton.Text = "S&ync Now";
            this.newIrSyncButton.Click += new EventHandler(this.newIrSyncButton_Click);
            // 
            // newIrSyncAutoCheck
            // 
            this.newIrSyncAutoCheck.AutoSize = true;
            this.newIrSyncAutoCheck.Location = new Point(90, 58);
            this.newIrSyncAutoCheck.Name = "newIrSyncAutoCheck";
            this.newIrSyncAutoCheck.Text = "Sync automatically";
            this.newIrSyncAutoCheck.CheckedChanged += new EventHandler(this.newIrSyncAutoCheck_CheckedChanged);
            // 
            // newIrReportLabel
            // 
            this.newIrReportLabel.AutoSize = true;
            this.newIrReportLabel.Location = new Point(6, 87);
            this.newIrReportLabel.Name = "newIrReportLabel";
            this.newIrReportLabel.Text = "Report:";
            // 
            // newIrReportData
            // 
            this.newIrReportData.Items.AddRange(new object[] {"All data", "Since the last report", "Last days", "Date range"});
            this.newIrReportData.DropDownStyle = ComboBoxStyle.DropDownList;
            this.newIrReportData.Location = new Point(90, 84);
            this.newIrReportData.Name = "newIrReportData";
            this.newIrReportData.SelectedIndexChanged += new EventHandler(this.newIrReportData_SelectedIndexChanged);
            this.newIrReportData.Size = new Size(150, 21);
            // 
            // newIrLastReportLabel
            // 
            this.newIrLastReportLabel.AutoSize = true;
            this.newIrLastReportLabel.Location = new Point(250, 87);
            this.newIrLastReportLabel.Name = "newIrLastReportLabel";
            this.newIrLastReportLabel.Visible = false;
            // 
            // newIrDayLabel
            // 
            this.newIrDayLabel.AutoSize = true;
            this.newIrDayLabel.Location = new Point(250, 87);
            this.newIrDayLabel.Name = "newIrDayLabel";
            this.newIrDayLabel.Text = "Days:";
            this.newIrDayLabel.Visible = false;
            // 
            // newIrDayUpDown
            // 
            this.newIrDayUpDown.Location = new Point(290, 84);
            this.newIrDayUpDown.Maximum = new decimal(new int[] {9999, 0, 0, 0});
            this.newIrDayUpDown.Minimum = new decimal(new int[] {1, 0, 0, 0});
            this.newIrDayUpDown.Name = "newIrDayUpDown";
            this.newIrDayUpDown.Size = new Size(60, 20);
            this.newIrDayUpDown.Value = new decimal(new int[] {1, 0, 0, 0});
            this.newIrDayUpDown.Visible = false;
            // 
            // newIrStartLabel
            // 
            this.newIrStartLabel.AutoSize = true;
            this.newIrStartLabel.Location = new Point(250, 87);
            this.newIrStartLabel.Name = "newIrStartLabel";
            this.newIrStartLabel.Text = "From:";
            this.newIrStartLabel.Visible = false;
            // 
            // newIrStartDate
            // 
            this.newIrStartDate.Format = DateTimePickerFormat.Short;
            this.newIrStartDate.Location = new Point(290, 84);
            this.newIrStartDate.Name = "newIrStartDate";
            this.newIrStartDate.Size = new Size(100, 20);
            this.newIrStartDate.Visible = false;
            // 
            // newIrEndLabel
            // 
            this.newIrEndLabel.AutoSize = true;
            this.newIrEndLabel.Location = new Point(400, 87);
            this.newIrEndLabel.Name = "newIrEndLabel";
            this.newIrEndLabel.Text = "To:";
            this.newIrEndLabel.Visible = false;
            // 
            // newIrEndDate
            // 
            this.newIrEndDate.Format = DateTimePickerFormat.Short;
            this.newIrEndDate.Location = new Point(426, 84);
            this.newIrEndDate.Name = "newIrEndDate";
            this.newIrEndDate.Size = new Size(100, 20);
            this.newIrEndDate.Visible = false;
            // 
            // headerIrCheck
            // 
            this.headerIrCheck.Text = "";
            this.headerIrCheck.Width = 24;
            // 
            // headerIrCtn
            // 
            this.headerIrCtn.Text = "CTN  △";
            this.headerIrCtn.Width = 70;
            // 
            // headerIrVhf
            // 
            this.headerIrVhf.Text = "VHF";
            this.headerIrVhf.Width = 60;
            // 
            // headerIrName
            // 
            this.headerIrName.Text = "Name";
            this.headerIrName.Width = 100;
            // 
            // headerIrStatus
            // 
            this.headerIrStatus.Text = "Status";
            this.headerIrStatus.Width = 60;
            // 
            // headerIrTxTime
            // 
            this.headerIrTxTime.Text = "Last Transmission";
            this.headerIrTxTime.Width = 120;
            // 
            // headerIrFixTime
            // 
            this.headerIrFixTime.Text = "Last Fix";
            this.headerIrFixTime.Width = 120;
            // 
            // headerIrLocation
            // 
            this.headerIrLocation.Text = "Location";
            this.headerIrLocation.Width = 120;
            // 
            // headerIrReports
            // 
            this.headerIrReports.Text = "Reports";
            this.headerIrReports.Width = 150;
            // 
            // newIrLV
            // 
            this.newIrLV.Columns.AddRange(new ColumnHeader[] {this.headerIrCheck, this.headerIrCtn, this.headerIrVhf, this.headerIrName, this.headerIrStatus, this.headerIrTxTime, this.headerIrFixTime, this.headerIrLocation, this.headerIrReports});
            this.newIrLV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.newIrLV.CheckBoxes = true;
            this.newIrLV.FullRowSelect = true;
            this.newIrLV.Location = new Point(6, 114);
            this.newIrLV.Name = "newIrLV";
            this.newIrLV.MouseMove += new MouseEventHandler(this.newIrLV_MouseMove);
            this.newIrLV.ColumnClick += new ColumnClickEventHandler(this.newIrLV_ColumnClick);
            this.newIrLV.ItemCheck += new ItemCheckEventHandler(this.newIrLV_ItemCheck);
            this.newIrLV.ItemChecked += new ItemCheckedEventHandler(this.newIrLV_ItemChecked);
            this.newIrLV.DrawSubItem += new DrawListViewSubItemEventHandler(this.newIrLV_DrawSubItem);
            this.newIrLV.DrawItem += new DrawListViewItemEventHandler(this.newIrLV_DrawItem);
            this.newIrLV.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.newIrLV_DrawColumnHeader);
            this.newIrLV.OwnerDraw = true;
            this.newIrLV.Size = new Size(608, 376);
            this.newIrLV.View = View.Details;
            this.newIrLV.MouseUp += new MouseEventHandler(this.newIrLV_MouseUp);
            this.newIrLV.GeneratedFileClicked += new GeneratedFileClickedHandler(this.OnGeneratedFileClicked);
            // 
            // newIrCurrentLocationAll
            // 
            this.newIrCurrentLocationAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.newIrCurrentLocationAll.AutoSize = true;
            this.newIrCurrentLocationAll.Location = new Point(6, 498);
            this.newIrCurrentLocationAll.Name = "newIrCurrentLocationAll";
            this.newIrCurrentLocationAll.Text = "Show current location of all units";
            this.newIrCurrentLocationAll.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newIrCurrentLocationAll_LinkClicked);
            // 
            // newIrCurrentLocationSelected
            // 
            this.newIrCurrentLocationSelected.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.newIrCurrentLocationSelected.AutoSize = true;
            this.newIrCurrentLocationSelected.Location = new Point(240, 498);
            this.newIrCurrentLocationSelected.Name = "newIrCurrentLocationSelected";
            this.newIrCurrentLocationSelected.Text = "Show current location of selected units";
            this.newIrCurrentLocationSelected.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newIrCurrentLocationSelected_LinkClicked);
            // 
            // newIrLVToolTipTimer
            // 
            this.newIrLVToolTipTimer.Interval = 500;
            this.newIrLVToolTipTimer.Tick += new EventHandler(this.newIrLVToolTipTimer_Tick);
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(640, 615);
            this.Controls.Add(this.hiddenListview);
            this.Controls.Add(this.datalogProgressBar);
            this.Controls.Add(this.convertButton);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.sourceTabControl);
            this.Controls.Add(this.mainMenu);
            this.MainMenuStrip = this.mainMenu;
            this.Name = "MainForm";
            this.Text = "Zennetia Data Converter";
            this.DragDrop += new DragEventHandler(this.MainForm_DragDrop);
            this.DragOver += new DragEventHandler(this.MainForm_DragOver);
            this.dataViewSplitter.ResumeLayout(false);
            this.dataViewSplitter.Panel2.ResumeLayout(false);
            this.dataViewSplitter.Panel2.PerformLayout();
            this.dataViewSplitter.Panel1.ResumeLayout(false);
            this.dataViewSplitter.Panel1.PerformLayout();
            this.iridiumNewTab.ResumeLayout(false);
            this.iridiumNewTab.PerformLayout();
            this.reconTab.ResumeLayout(false);
            this.reconTab.PerformLayout();
            this.iridiumTransmittersGroup.ResumeLayout(false);
            this.iridiumTransmittersGroup.PerformLayout();
            this.iridiumSourceGroupBox.ResumeLayout(false);
            this.iridiumSourceGroupBox.PerformLayout();
            this.iridiumTab.ResumeLayout(false);
            this.iridiumTab.PerformLayout();
            this.gsTransmittersGroup.ResumeLayout(false);
            this.gsTransmittersGroup.PerformLayout();
            this.gsSourceGroupBox.ResumeLayout(false);
            this.gsSourceGroupBox.PerformLayout();
            this.globalstarTab.ResumeLayout(false);
            this.globalstarTab.PerformLayout();
            this.convertSstGroup.ResumeLayout(false);
            this.convertSstGroup.PerformLayout();
            this.transferSstGroup.ResumeLayout(false);
            this.transferSstGroup.PerformLayout();
            this.sstTab.ResumeLayout(false);
            this.sstTab.PerformLayout();
            this.messageGroup.ResumeLayout(false);
            this.messageGroup.PerformLayout();
            this.filterGroup.ResumeLayout(false);
            this.filterGroup.PerformLayout();
            this.uplinkPortGroup.ResumeLayout(false);
            this.uplinkPortGroup.PerformLayout();
            this.uplinkConnectedTab.ResumeLayout(false);
            this.uplinkConnectedTab.PerformLayout();
            this.tdfFileSourcePanel.ResumeLayout(false);
            this.tdfFileSourcePanel.PerformLayout();
            this.ctnPanel.ResumeLayout(false);
            this.ctnPanel.PerformLayout();
            this.tpfPanel.ResumeLayout(false);
            this.tpfPanel.PerformLayout();
            this.datalogResultsPanel.ResumeLayout(false);
            this.datalogResultsPanel.PerformLayout();
            this.convertFileGroup.ResumeLayout(false);
            this.convertFileGroup.PerformLayout();
            this.downloadFileGroup.ResumeLayout(false);
            this.downloadFileGroup.PerformLayout();
            this.datalogTab.ResumeLayout(false);
            this.datalogTab.PerformLayout();
            this.pttsGroup.ResumeLayout(false);
            this.pttsGroup.PerformLayout();
            this.sourceGroup.ResumeLayout(false);
            this.sourceGroup.PerformLayout();
            this.argosAndUplinkTab.ResumeLayout(false);
            this.argosAndUplinkTab.PerformLayout();
            this.sourceTabControl.ResumeLayout(false);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
