using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zennetia.Tdc.Reports;

namespace Zennetia.Tdc
{
  /// <summary>
  /// This is the TDC Application's MDI parent form. It provides top-level menu options, manages
  /// all child forms and dialog forms, and provides the interface for viewing TPFs and converting
  /// datalogs to reports.
  /// </summary>
  public partial class MainForm : Form
  {
    /// <summary>
    /// Created on demand and kept in a field so a second request can reuse or bring forward the
    /// same options window instead of opening another.
    /// </summary>
    OptionsForm optionsForm;
    List<Form> notOwnedForms;
    bool formClosed;
    bool evaluationWarningFlag;
    SourceDataType sourceType;
    /// <summary>
    /// One remembered source type per satellite service, held apart from sourceType so each service
    /// keeps its own last choice.
    /// </summary>
    SourceDataType lastArgosSourceType;
    SourceDataType lastGlobalstarSourceType;
    SourceDataType lastIridiumSourceType;

    #region STORE FORM SIZES
    /// <summary>
    /// One minimum size per tab layout. The datalog tab has two, one for when the TPF selection is
    /// shown and one for when it is not.
    /// </summary>
    Size argosMinSize;
    Size liveUplinkMinSize;
    Size datalogMinSize;
    Size sstMinSize;
    Size globalstarMinSize;
    Size reconMinSize;
    Size iridiumMinSize;
    Size datalogWithTpfSelectionMinSize;
    #endregion

    /// <summary>
    /// This manages all the writing of report data to the hard drive.
    /// </summary>
    IMessageRecordsCreator iMessageRecordsCreator;

    /// <summary>
    /// This applies the filter and time correction to the data when the Convert button is
    /// clicked.
    /// </summary>
    List<MsgDecoder> decoders;

    /// <summary>
    /// Used in counting decoders to completion, to know when we're finished.
    /// </summary>
    int nextDecoderIndex;

    /// <summary>
    /// Used to ensure we reference the correct number of units processed, since the list of
    /// decoders is cleared during reset.
    /// </summary>
    int unitCountFromDisposedDecoders;

    /// <summary>
    /// Used when file operations are being asynchronously performed.
    /// </summary>
    List<string> moveFileList;

    /// <summary>
    /// This tells the program to reset the settings after a download completes.
    /// </summary>
    bool settingsResetRequired;

    /// <summary>
    /// This keeps track of errors that occur when writing data to files.
    /// </summary>
    List<string> genericAppendErrorsFileList;

    /// <summary>
    /// This keeps track of any data source errors discovered.
    /// </summary>
    List<string> dataSourceAppendErrorsFileList;
    bool waitingForModalResponse;
    bool showGEMissingMessage;

    #region CONSTANTS
    const int CURRENT_COMPATIBILITY_CODE = 2;

    const string NO_MESSAGES_TO_CONVERT = "No messages to convert.";
    const string UNAUTHORIZED_MODEL_MSG = "Unauthorized model.";

    /// <summary>
    /// The update list can be read from a mapped network drive path or from the web address
    /// AppSettings.UpdateFileUrl. Both name the same file, TdcUpdates.txt.
    /// </summary>
    const string UPDATE_FILE_NETWORK_PATH = @"N:\Latest SECO\Updates\TdcUpdates.txt";
    #endregion

    bool preparingToConvertFlag;

    /// <summary>
    /// Holds the form's non-visual components so they can be disposed together with the form.
    /// </summary>
    System.ComponentModel.IContainer components;
    GroupBox sourceGroup;
    GroupBox pttsGroup;
    Button helpButton;
    ColumnHeader idColumn;
    ColumnHeader resultsColumn;
    Button selectAllButton;
    Label pttsLabel;
    Button deselectAllButton;
    Button exitButton;
    Button changeSourceButton;
    TextBox sourceBox;
    ToolTip tt;
    Button editPttsButton;
    PictureBox sourcePicture;
    Button stopButton;
    Button convertButton;
    GroupBox convertFileGroup;
    ComboBox tpfCombo;
    Label ctnLabel;
    Label tpfLabel;
    ProgressBar datalogProgressBar;
    TextBox ctnBox;
    Panel ctnPanel;
    Panel tpfPanel;
    GeneratedReportsTextBox datalogResultsBox;
    Label datalogResultsLabel;
    Panel datalogResultsPanel;
    GroupBox messageGroup;
    TextBox receiveTime;
    Label commentLabel;
    TextBox commentTB;
    TextBox argosId;
    Label argosIdLabel;
    Label liveUplinkCtnLabel;
    TextBox ctnTB;
    Label receiveTimeLabel;
    ListView pageDataView;
    ColumnHeader liveUplinkPageCol1;
    ColumnHeader liveUplinkPageCol2;
    ColumnHeader liveUplinkPageCol3;
    ColumnHeader liveUplinkPageCol4;
    ColumnHeader liveUplinkPageCol5;
    ColumnHeader liveUplinkPageCol6;
    ColumnHeader liveUplinkPageCol7;
    ColumnHeader liveUplinkPageCol8;
    ColumnHeader liveUplinkPageCol9;
    TextBox liveStatusTB;
    Label byteValueLabel;
    Label selectUnitLabel;
    Label byteOffsetLabel;
    ComboBox selectedUnitCB;
    TextBox rawByteTB;
    Label ofLabel;
    TextBoxHiddenBorder rawOffset;
    NumericUpDown selectedMessage;
    TextBox messageCount;
    Label messageCountLabel;
    Button resumeButton;
    Button pauseButton;
    GroupBox filterGroup;
    Button generateReportButton;
    Button resetButton;
    SplitContainer dataViewSplitter;
    ListView recentDataView;
    ColumnHeader liveUplinkRecentCol1;
    ColumnHeader liveUplinkRecentCol2;
    ColumnHeader liveUplinkRecentCol3;
    ColumnHeader liveUplinkRecentCol4;
    ColumnHeader liveUplinkRecentCol5;
    ColumnHeader liveUplinkRecentCol6;
    ColumnHeader liveUplinkRecentCol7;
    ColumnHeader liveUplinkRecentCol8;
    ColumnHeader liveUplinkRecentCol9;
    TabControl sourceTabControl;
    TabPage argosAndUplinkTab;
    TabPage datalogTab;
    TabPage uplinkConnectedTab;
    GroupBox uplinkPortGroup;
    ComboBox uplinkPortCB;
    Label uplinkPortLabel;
    Button browseDatalogFileButton;
    TextBox datalogSourceTB;
    PictureBox uplinkPictureBox;
    Button uplinkManagePttsButton;
    Label statusLabel;
    PictureBoxWithText statusIcon0;
    PictureBoxWithText statusIcon9;
    PictureBoxWithText statusIcon8;
    PictureBoxWithText statusIcon7;
    PictureBoxWithText statusIcon6;
    PictureBoxWithText statusIcon5;
    PictureBoxWithText statusIcon4;
    PictureBoxWithText statusIcon3;
    PictureBoxWithText statusIcon2;
    PictureBoxWithText statusIcon1;
    MenuStrip mainMenu;
    ToolStripMenuItem fileMenu;
    ToolStripMenuItem optionsMenu;
    ToolStripMenuItem smartCableToolStripMenuItem;
    ToolStripMenuItem downloadDatalogChoice;
    ToolStripMenuItem downloadParametersChoice;
    ToolStripMenuItem helpMenu;
    ToolStripMenuItem helpContentsChoice;
    ToolStripMenuItem helpIndexChoice;
    ToolStripMenuItem helpSearchChoice;
    ToolStripSeparator helpMenuSeparator2;
    ToolStripMenuItem helpAboutChoice;
    ToolStripMenuItem convertChoice;
    ToolStripMenuItem logUplinkChoice;
    ToolStripSeparator unitMenuSeparator1;
    ToolStripMenuItem eraseDatalogChoice;
    ToolStripSeparator fileMenuSeparator1;
    ToolStripMenuItem exitChoice;
    ToolStripMenuItem reportOptionsChoice;
    ToolStripMenuItem legacyOptionsChoice;
    GeneratedReportsListView pttsView;
    ListView hiddenListview;
    LinkLabel downloadDatalogLinkLabel;
    Panel tdfFileSourcePanel;
    GroupBox downloadFileGroup;
    PictureBox datalogDownloadPictureBox;
    PictureBox datalogFilePictureBox;
    TabPage sstTab;
    GroupBox convertSstGroup;
    Label sstResultsLabel;
    GeneratedReportsTextBox sstResultsBox;
    Label sstCtnLabel;
    TextBox sstCtnBox;
    PictureBox sstFilePictureBox;
    TextBox sstSourceTB;
    Button browseSstFileButton;
    GroupBox transferSstGroup;
    LinkLabel downloadSstLinkLabel;
    PictureBox downloadSstPictureBox;
    LinkLabel configureSstLinkLabel;
    PictureBox configureSstPictureBox;
    ToolStripMenuItem usbDriverInstallationToolStripMenuItem;
    ToolStripSeparator helpMenuSeparator1;
    ToolStripMenuItem updateNowToolStripMenuItem;
    CheckBox usePcTimeCheckbox;
    LinkLabel downloadArgosWebServicesLink;
    TextBox argosStatusTB;
    TabPage globalstarTab;
    GroupBox gsSourceGroupBox;
    PictureBox gsPictureBox;
    Button changeGSSourceButton;
    TextBox gsSourceTB;
    GroupBox gsTransmittersGroup;
    Button gsMyTransmittersButton;
    Button gsDeselectAllButton;
    Button gsSelectAllButton;
    GeneratedReportsListView gsListView;
    ColumnHeader gsTransmitterColumn;
    ColumnHeader gsResultsColumn;
    Label gsTransmittersLabel;
    ToolStripMenuItem logGlobalstarChoice;
    TextBox globalstarStatusTB;
    ToolStripMenuItem tgsRxTestChoice;
    TextBox powerLevelTB;
    TabPage iridiumTab;
    GroupBox iridiumSourceGroupBox;
    PictureBox iridiumPictureBox;
    Button changeIridiumSourceButton;
    TextBox iridiumSourceTB;
    GroupBox iridiumTransmittersGroup;
    Button iridiumMyTransmittersButton;
    Button iridiumDeselectAllButton;
    Button iridiumSelectAllButton;
    GeneratedReportsListView iridiumListView;
    ColumnHeader iridiumTransmitterColumn;
    ColumnHeader iridiumResultsColumn;
    Label iridiumTransmittersLabel;
    TextBox iridiumStatusTB;
    PictureBox awsPicture;
    PictureBox iridiumEmailPicture;
    LinkLabel downloadIridiumEmailLink;
    PictureBox globalstarEmailPicture;
    LinkLabel downloadGlobalstarEmailLink;
    ToolStripMenuItem helpLicenseChoice;
    ToolStripMenuItem checkMagnetChoice;
    ToolStripMenuItem checkTimeOnUnitChoice;
    LinkLabel newGsCurrentLocationAll;
    LinkLabel newGsCurrentLocationSelected;
    TabPage reconTab;
    Label newGsDayLabel;
    Label newGsReportLabel;
    NumericUpDown newGsDayUpDown;
    Label newGsLastReportLabel;
    DateTimePicker newGsEndDate;
    Label newGsEndLabel;
    DateTimePicker newGsStartDate;
    Label newGsStartLabel;
    ComboBox newGsReportData;
    TextBox newGsSyncStatus;
    Button newGsSyncButton;
    CheckBox newGsSyncAutoCheck;
    Label newGsSyncLabel;
    LinkLabel newGsDownloadAccount;
    Label newGsDownloadLabel;
    GeneratedReportsListView newGsLV;
    ColumnHeader headerCheck;
    ColumnHeader headerCtn;
    ColumnHeader headerVhf;
    ColumnHeader headerName;
    ColumnHeader headerFlags;
    ColumnHeader headerLastTx;
    ColumnHeader headerFixTime;
    ColumnHeader headerLocation;
    ColumnHeader headerReports;
    Timer newGsLVToolTipTimer;
    ToolStripMenuItem viewCableConnectChoice;
    ToolStripMenuItem helpTscConnectionChoice;
    TabPage iridiumNewTab;
    Label newIrDayLabel;
    Label newIrReportLabel;
    NumericUpDown newIrDayUpDown;
    Label newIrLastReportLabel;
    DateTimePicker newIrEndDate;
    Label newIrEndLabel;
    DateTimePicker newIrStartDate;
    Label newIrStartLabel;
    ComboBox newIrReportData;
    TextBox newIrSyncStatus;
    Button newIrSyncButton;
    CheckBox newIrSyncAutoCheck;
    Label newIrSyncLabel;
    LinkLabel newIrDownloadAccount;
    Label newIrDownloadLabel;
    GeneratedReportsListView newIrLV;
    ColumnHeader headerIrCheck;
    ColumnHeader headerIrCtn;
    ColumnHeader headerIrVhf;
    ColumnHeader headerIrName;
    ColumnHeader headerIrStatus;
    ColumnHeader headerIrTxTime;
    ColumnHeader headerIrFixTime;
    ColumnHeader headerIrLocation;
    ColumnHeader headerIrReports;
    LinkLabel newIrCurrentLocationSelected;
    LinkLabel newIrCurrentLocationAll;
    Timer newIrLVToolTipTimer;
    LinkLabel sstFactoryPasswordRecoveryLink;
    LinkLabel sstFactoryDiagnosticsLink;
    Label oldGlobalstarWarningLabel;
    Label oldIridiumWarningLabel;
    ToolStripMenuItem externalSitesOptionsChoice;

    #region UI-THREADS-ONLY PROPERTIES
    /// <summary>
    /// This is the Argos My Transmitters form.
    /// </summary>
    MyTransmitters myPttsForm;

    /// <summary>
    /// This is the Argos Download from Web Services form.
    /// </summary>
    DownloadFromArgosForm downloadFromArgosForm;

    /// <summary>
    /// This contains the name of the folder to search for Argos data to convert.
    /// </summary>
    string argosDir; // from text box

    /// <summary>
    /// This holds the names of all files in the Argos download folder to be processed.
    /// </summary>
    List<String> argosFileList;

    /// <summary>
    /// This holds the names of all files in the Uplink download folder to be processed.
    /// </summary>
    List<String> uplinkFileList;

    /// <summary>
    /// Each prefix ends in a space so the folder or file name can follow directly in the source
    /// text.
    /// </summary>
    const string SOURCENAME_ARGOS_FOLDER = "Argos data (*.ds, *.txt, *.aws, *.xml) in folder ";
    const string SOURCENAME_ARGOS_FILE = "Argos file ";
    const string SOURCENAME_UPLINK_FILE = "Uplink file ";

    bool argosOrUplinkFilesProcessedFlag;

    /// <summary>
    /// This calculates the FM Paging Format checksum and sequence information.
    /// </summary>
    UplinkMessageSet uplinkMessageSet;

    /// <summary>
    /// This is the quick way to perform an uplink check for a magnet on a port.
    /// </summary>
    CheckMagnetOnUnitForm checkMagnetForm;

    /// <summary>
    /// This is the quick way to perform an uplink check RTC time on a port.
    /// </summary>
    CheckUnitTimeForm checkTimeForm;

    /// <summary>
    /// This is the master form for erasing all datalogs on connected units.
    /// </summary>
    ErasingDatalogForm eraseDatalogForm;

    /// <summary>
    /// This is the path and filename of the selected datalog.
    /// </summary>
    string datalogFile;

    /// <summary>
    /// This holds the data for decoding.
    /// </summary>
    IDatalog datalogRecordSet;

    /// <summary>
    /// This holds the name of the selected TPF file.
    /// </summary>
    string datalogTpf;

    string datalogLoadTimeString;

    /// <summary>
    /// This holds the PTT parameters to apply to the data that is decoded.
    /// </summary>
    List<PttParameters> datalogParameters;

    /// <summary>
    /// This holds a reference to decode the datalog.
    /// </summary>
    DatalogDecoder datalogDecoder;

    /// <summary>
    /// This holds a reference to output the datalog report.
    /// </summary>
    Report datalogReport;

    /// <summary>
    /// This stores the filename for the latest Spyglass report, which is displayed in the pop-up
    /// when clicked.
    /// </summary>
    string datalogSpyglassReport;

    /// <summary>
    /// Fixed entries of the TPF list. Keeping their text in constants means any comparison against
    /// the selected item uses exactly the same wording.
    /// </summary>
    const string TPFCOMBO_SELECT = "Select the TPF for this unit";
    const string TPFCOMBO_FROM_UNIT = "Automatic (recommended)";
    const string TPFCOMBO_FIND_ADDITIONAL = "Find additional TPFs for this unit...";

    /// <summary>
    /// This is the Globalstar My Transmitters form.
    /// </summary>
    MyTransmitters myGlobalstarForm;

    /// <summary>
    /// This is the Globalstar Download from Web Services form.
    /// </summary>
    DownloadFromEmailForm downloadFromGlobalstarForm;

    /// <summary>
    /// This is the form to be used for latency testing.
    /// </summary>
    LogTx1PinForm logTx1PinForm;

    /// <summary>
    /// This holds the names of all files in the Globalstar download folder to be processed.
    /// </summary>
    List<String> globalstarFileList;

    /// <summary>
    /// This contains the name of the folder to search for Globalstar data to convert.
    /// </summary>
    string globalstarDir; // from text box

    /// <summary>
    /// Same trailing-space rule as the Argos prefixes.
    /// </summary>
    const string SOURCENAME_GLOBALSTAR_FOLDER = "Globalstar data (*.gdf, *.glf, and *.txt files) in folder ";
    const string SOURCENAME_GLOBALSTAR_FILE = "Globalstar file ";

    /// <summary>
    /// This is the Iridium My Transmitters form.
    /// </summary>
    MyTransmitters myIridiumForm;

    /// <summary>
    /// Same trailing-space rule as the Argos prefixes.
    /// </summary>
    const string SOURCENAME_IRIDIUM_FOLDER = "Iridium data (*.idf and *.msg files) in folder ";
    const string SOURCENAME_IRIDIUM_FILE = "Iridium file ";

    IridiumDataManager irDataManager;
    Rectangle newIrLVCheckHeaderRect;

    /// <summary>
    /// This is the Iridium Download from Web Services form.
    /// </summary>
    DownloadFromEmailForm downloadFromIridiumForm;

    /// <summary>
    /// This holds the names of all files in the Iridium download folder to be processed.
    /// </summary>
    List<String> iridiumFileList;

    /// <summary>
    /// This contains the name of the folder to search for Iridium data to convert.
    /// </summary>
    string iridiumDir; // from text box

    /// <summary>
    /// Comparison delegate. A negative, zero or positive result orders two summaries, and replacing
    /// it changes the order the Iridium list is sorted in.
    /// </summary>
    Comparison<IridiumDataManager.IridiumTxSummary> iridiumSorter;

    /// <summary>
    /// This is the form for logging uplink sessions.
    /// </summary>
    LogUplinkForm logUplinkForm;

    Dictionary<LiveUplinkStatusTypes, Bitmap> liveUplinkStatusTypeToBitmap0;
    Dictionary<LiveUplinkStatusTypes, Bitmap> liveUplinkStatusTypeToBitmap1;
    /// <summary>
    /// Both list views declare nine columns. The same LiveUplinkDataColumns value therefore needs
    /// one header entry in the page view map and a separate one in the recent view map.
    /// </summary>
    Dictionary<LiveUplinkDataColumns, ColumnHeader> liveUplinkDataColumnEnumToPageColumn;
    Dictionary<LiveUplinkDataColumns, ColumnHeader> liveUplinkDataColumnEnumToRecentColumn;
    bool liveUplinkPaused;
    /// <summary>
    /// Messages held back while liveUplinkPaused is set. A Queue returns them in the order they
    /// were added, so draining it keeps their arrival order.
    /// </summary>
    Queue<LiveUplinkMessage> liveUplinkMessagesWhilePaused;
    LiveUplinkDecoder liveUplinkDecoder;
    LiveUplinkCommunication liveUplinkComm;
    string liveUplinkSelectedCtn;
    /// <summary>
    /// These dictionaries are keyed by CTN text with the default string comparer, which is ordinal
    /// and case-sensitive. An entry is found only when the CTN is spelled exactly as it was stored.
    /// </summary>
    Dictionary<string, List<LiveUplinkMessage>> liveUplinkCtnToMessages;
    /// <summary>
    /// The counts live apart from the message lists, so clearing a list does not reset its count.
    /// Reset both together.
    /// </summary>
    Dictionary<string, int> liveUplinkCtnToMessageCount;
    List<LiveUplinkMessage> liveUplinkAllMessages;
    /// <summary>
    /// The running total is a separate field from liveUplinkAllMessages. It does not follow that
    /// list by itself, so clearing the list does not reset it.
    /// </summary>
    int liveUplinkTotalMessageCount;
    UplinkMessageSetFormat liveUplinkDetectedFormat;
    LiveUplinkCommunication loanedUplinkComm;
    /// <summary>
    /// Keyed by the same CTN text as the message dictionaries, with the same exact-match rule.
    /// </summary>
    Dictionary<string, string> liveUplinkCtnToResolutionAndRange;
    Dictionary<string, ProductModelType> liveUplinkCtnToProductModel;
    LiveUplinkDisplayedDataType liveUplinkDisplayedDataType;
    LiveUplinkCSVReportGenerator liveUplinkReportGenerator;

    const int LIVEUPLINK_MAX_MESSAGES = 999;
    const string LIVEUPLINK_ALL_UNITS = "Any known transmitter within range";

    bool resumeLoggingPort;
    bool resumeUplinkPort;

    GlobalstarDataManager gsDataManager;
    Rectangle newGsLVCheckHeaderRect;
    /// <summary>
    /// Comparison delegate for the Globalstar summaries. It follows the same sign rule as
    /// iridiumSorter.
    /// </summary>
    Comparison<GlobalstarDataManager.GlobalstarTxSummary> globalstarSorter;

    bool sstActiveFlag;
    SstTransferForm transferForm;
    SstPasswordRecovery passwordRecoveryForm;
    MySstUnits mySstForm;
    /// <summary>
    /// The SST fields mirror the datalog fields above: source file, record set, decoder, report and
    /// latest Spyglass report name. SST and datalog conversions therefore keep separate state.
    /// </summary>
    string sstFile;
    IDatalog sstRecordSet;
    DatalogDecoder sstDecoder;
    Report sstReport;
    string sstSpyglassReport;

    #endregion

    #region MAIN FORM INITIALIZATION
    /// <summary>
    /// Constructor.
    /// </summary>
    public MainForm() : this(string.Empty) { }
    #endregion
  }
}
