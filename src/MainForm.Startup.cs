/*
 * Builds and tears down the main window of a data converter that reads several kinds of source
 * data. The constructor reads a setup level from the registry, initializes the shared AppSettings
 * store with prompting callbacks, and migrates or resets stored values. It then subscribes to
 * settings events, chooses the starting data source, optionally from a file passed on the command
 * line, and computes a minimum window size for each source tab. OnLoad restores the saved layout
 * and posts OnFormLoaded, which runs one-time cleanup and background downloads after the window
 * appears. OnFormClosing undoes the constructor's work: it saves layout, detaches every handler it
 * attached, stops and disposes workers, and releases the shared settings and mutex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Zennetia;
using Zennetia.Usb;
using Zennetia.Utils;
using Zennetia.Windows;

namespace Zennetia.Tdc
{
    public partial class MainForm : Form
    {
        /* Private Fields */
        private readonly string ARGOS_DATA_REMINDERA1 = "Zennetia Data Converter processes data from Argos Inc. formatted in their \"Full DS\"" + Environment.NewLine + "format using \"A1\" (raw, decimal) or \"A2\" (raw, hexadecimal) processing." + Environment.NewLine + "Zennetia Data Converter is currently set for \"A1\" processing.  Be sure you obtain " + Environment.NewLine + "data formatted properly from Argos, and be sure to select your Argos processing method" + Environment.NewLine + "(\"A1\" or \"A2\") in the Data Formats tab of the Options window.";
        /// <summary>
        /// The A1 and A2 reminder texts differ only in which processing method they report as
        /// currently selected.
        /// </summary>
        private readonly string ARGOS_DATA_REMINDERA2 = "Zennetia Data Converter processes data from Argos Inc. formatted in their \"Full DS\"" + Environment.NewLine + "format using \"A1\" (raw, decimal) or \"A2\" (raw, hexadecimal) processing." + Environment.NewLine + "Zennetia Data Converter is currently set for \"A2\" processing.  Be sure you obtain " + Environment.NewLine + "data formatted properly from Argos, and be sure to select your Argos processing method" + Environment.NewLine + "(\"A1\" or \"A2\") in the Data Formats tab of the Options window.";
        /// <summary>
        /// Sort state for one list view: column index 1 and ascending order until the user clicks a
        /// header.
        /// </summary>
        private int newIrLVSortColumn = 1;
        private bool newIrLVSortAscending = true;
        /// <summary>
        /// Empty text and the (-1, -1) point in the next line mean no tooltip is showing and no
        /// hover position has been recorded yet.
        /// </summary>
        private string newIrLVToolTip = string.Empty;
        private Point newIrLVLastHoverPos = new Point(-1, -1);
        private bool usePcTimeVisible = true;
        /// <summary>
        /// Extra height in pixels for the uplink port area. ScaleControl multiplies it by the DPI
        /// factor, so 7 becomes 10.5 at a height factor of 1.5.
        /// </summary>
        private double extraUplinkPortHeight = 7;
        private int newGsLVSortColumn = 1;
        private bool newGsLVSortAscending = true;
        private string newGsLVToolTip = string.Empty;
        private Point newGsLVLastHoverPos = new Point(-1, -1);
        /// <summary>
        /// Opens links through Process.Start by default. Keeping it in a delegate field lets
        /// another opener be assigned.
        /// </summary>
        private DisplayLinkDelegate displayLinkDelegate = Process.Start;
        /* Constructors */

        public MainForm(string initialFile)
        {
            // The designer controls must exist before the live-uplink setup and the size
            // arithmetic further down read their bounds.
            InitializeComponent();
            InitializeLiveUplinkBeforeLoad();

            Text = "Zennetia Data Converter";

            // Names the UI thread so it can be told apart from worker threads in a debugger.
            Thread.CurrentThread.Name = "Main GUI";
            
            // Clears any designer limits. The switch near the end of the constructor sets the real
            // minimum for the starting tab.
            MaximumSize = System.Drawing.Size.Empty;
            MinimumSize = System.Drawing.Size.Empty;
            TDC.StetchMode = false;
            if (TDC.StetchMode)
            {
                dataViewSplitter.Panel1MinSize = (int)(SystemInformation.HorizontalScrollBarHeight * 3.5);
                dataViewSplitter.Panel2MinSize = (int)(SystemInformation.HorizontalScrollBarHeight * 3.5);
                liveUplinkMinSize = new Size(Width - (commentTB.Right - statusIcon9.Right), Height - (dataViewSplitter.Height - (SystemInformation.HorizontalScrollBarHeight * 7 + dataViewSplitter.SplitterWidth)));
                StretchHelper.Stretch(this, liveUplinkMinSize, 100, 100);
            }
            
            base.OnLoad(EventArgs.Empty);


            #region AppSettings and Correct File Setup Level
            // Check setup level in the registry. This will determine how
            // the settings should be dealt with if the settings file is missing etc.
            int setupLevel = 2;
            // A missing or unreadable key leaves setupLevel at its default of 2, the level this
            // code writes back.
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Zennetia\\Zennetia Data Converter", false);
                if ( key != null )
                {
                    setupLevel = (int)key.GetValue("Setup Level", 2);
                }
                key.Close();
            }
            catch
            {
                // do nothing
            }

            // A setup level above 2 means the settings came from a newer build. Yes schedules a
            // reset to defaults; No runs on built-in defaults without touching the file.
            bool useDefaultSettings = false;
            if (setupLevel > 2)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "The file that stores your program settings was created with{0}a newer version of Zennetia Data Converter.  Would you like{0}TDC to recreate the file with default settings?{0}{0}(Click \"No\" only if you would like to keep this file until you upgrade TDC.)", Environment.NewLine);
                if (MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.No)
                {
                    useDefaultSettings = true;
                    message = "You may continue to use the program, but changes you make to the "
                        + Environment.NewLine + "settings won't be saved for the next time you run the program.";
                    MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // The reset itself runs after Init and after the registry write below, so the
                    // new level is stored before defaults are applied.
                    settingsResetRequired = true;
                }
            }
            // Handle errors in opening setting files
            else
            {
                // For level 2 and below, the prompting callbacks are attached before Init so any
                // problem Init reports can reach the user.
                AppSettings.OnFileWasMissing = HandleMissingAppSettings;
                AppSettings.OnFileDataResolved = HandleResolvedSettings;
                AppSettings.OnFileIsCorrupt = HandleCorruptSettings;
                AppSettings.OnFileReadOnly = HandleReadOnlySettings;
            }

            // Initialize the settings 
            if (!AppSettings.Init(useDefaultSettings) && setupLevel <= 2)
            {
                MessageBox.Show(this, "The file that stores your Converter settings is inaccessible."
                    + Environment.NewLine + Environment.NewLine
                    + "You may continue to use the program, but changes you make to the"
                    + Environment.NewLine + "settings won't be saved for the next time you run the program." + Environment.NewLine
                    + Environment.NewLine + "You can prevent this problem in the future by making sure you have full read/write"
                    + Environment.NewLine + "access to:" + Environment.NewLine + Environment.NewLine + AppSettings.FileName,
                    "Zennetia Data Converter", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // On the newer-file path the callbacks are attached only after Init, so they cover
            // later loads and not the one just made.
            if (setupLevel > 2)
            {                
                AppSettings.OnFileWasMissing = HandleMissingAppSettings;
                AppSettings.OnFileDataResolved = HandleResolvedSettings;
                AppSettings.OnFileIsCorrupt = HandleCorruptSettings;
                AppSettings.OnFileReadOnly = HandleReadOnlySettings;

                if (settingsResetRequired) //if previously reset all settings will start at current version
                {
                    setupLevel = 2;
                }
            }
            else if (setupLevel < 2)
            {
                // If reset fixed everything don't bother with PPT parameters, but if files are out fixup PPTs
                if (!settingsResetRequired)
                {
                    //just remove the file stamps in memory
                    foreach (PttParameters ppt in AppSettings.AllPttParameters)
                    {
                        // Empty timestamps need no conversion and are left unchanged.
                        if (ppt.LoadTimeStamp.Length > 0)
                        {                           
                            DateTime loadTime;
                            // A stamp is converted only if it parses in the current culture, is
                            // not DateTime.MinValue, and formats back to exactly the same text.
                            // This round trip rejects text written under another culture or
                            // format.
                            if (DateTime.TryParse(ppt.LoadTimeStamp, CultureInfo.CurrentCulture, DateTimeStyles.None, out loadTime) && loadTime != System.DateTime.MinValue
                                && ppt.LoadTimeStamp == loadTime.ToString(CultureInfo.CurrentCulture))
                            {
                                // A stamp that passes is treated as local time, converted to UTC,
                                // and rewritten in the fixed invariant pattern year.month.day
                                // hour:minute:second.
                                ppt.LoadTimeStamp = System.TimeZone.CurrentTimeZone.ToUniversalTime(loadTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // A stamp that cannot be trusted is cleared, together with its
                                // file time stamp, rather than guessed at.
                                ppt.LoadTimeStamp = string.Empty;
                                ppt.FileTimeStamp = 0;
                            }
                        }
                    }
                }
                // After migration the settings count as level 2, and that value is written below.
                setupLevel = 2;
            }

            // Save the setup level in the registry so we can figure out what to do if setting file is damaged
            // on program restart.
            try
            {
                // In case key already exists.
                RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Zennetia\\Zennetia Data Converter");
                // CreateSubKey opens the key if it already exists, so this overwrites the earlier
                // value. Any registry failure is ignored and the next start falls back to level 2.
                key.SetValue("Setup Level", setupLevel);
                key.Close();
            }
            catch
            {
                // do nothing
            }

            if (settingsResetRequired)
            {
                // Applying defaults here, after Init and the registry write, also covers a reset
                // chosen from the corrupt-file prompt during Init.
                AppSettings.ResetToDefaults();
            }
            #endregion
            
            // A reload of the settings rebuilds the three transmitter views through
            // AppSettings_Reloaded. OnFormClosing removes this handler and every subscription
            // below.
            AppSettings.Reloaded += new System.EventHandler(AppSettings_Reloaded);

            #region Connect to AppSettings Events
            // Connect this form as a receiver of PttParamters events
            AppSettings.AllPttParameters.PttParametersAdded += new PttParametersChangedEventHandler(PttParametersAdded);
            // Added, Changed, Deleting and Deleted each have their own handler, so the form can
            // act both before and after a removal.
            AppSettings.AllPttParameters.PttParametersChanged += new PttParametersChangedEventHandler(PttParametersChanged);
            AppSettings.AllPttParameters.PttParametersDeleting += new PttParametersChangedEventHandler(PttParametersDeleting);
            AppSettings.AllPttParameters.PttParametersDeleted += new PttParametersChangedEventHandler(PttParametersDeleted);

            // Connect this form as a receiver of PttComment, & SST events
            AppSettings.TransmitterComments.CommentAdded += new CommentChangedHandler(PttComments_CommentChanged);
            // Comment and spread-spectrum unit changes each go to one shared handler, whatever the
            // kind of change.
            AppSettings.TransmitterComments.CommentChanged += new CommentChangedHandler(PttComments_CommentChanged);
            AppSettings.TransmitterComments.CommentDeleted += new CommentChangedHandler(PttComments_CommentChanged);
            AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitAdded += new SpreadSpectrumUnitChangedEventHandler(SstUnits_Changed);
            AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitChanged += new SpreadSpectrumUnitChangedEventHandler(SstUnits_Changed);
            AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitDeleted += new SpreadSpectrumUnitChangedEventHandler(SstUnits_Changed);
            #endregion

            AppSettings.StartupDataSource = SourceDataType.LastSelectedType;

            if (AppSettings.StartupDataSource == SourceDataType.LastSelectedType)
            {
                sourceType = AppSettings.LastDataSource; 
            }
            else
            {
                sourceType = AppSettings.StartupDataSource;
            }

            // An empty saved folder falls back to the user's Personal documents folder. The same
            // rule applies to the other two source folders below.
            if (AppSettings.ArgosFolderSourceDir.Length == 0)
            {
                argosDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                argosDir = AppSettings.ArgosFolderSourceDir;
            }

            argosFileList = new List<string>();
            uplinkFileList = new List<string>();

            // Empty names mean no datalog or SST file is selected. The command-line file below can
            // replace them.
            DatalogFile = string.Empty;
            SstFile = string.Empty;

            if (AppSettings.GlobalstarFolderSourceDir.Length == 0)
            {
                globalstarDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                globalstarDir = AppSettings.GlobalstarFolderSourceDir;
            }

            globalstarFileList = new List<string>();
            
            if (AppSettings.IridiumFolderSourceDir.Length == 0)
            {
                iridiumDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                iridiumDir = AppSettings.IridiumFolderSourceDir;
            }

            iridiumFileList = new List<string>();

            // A command-line file picks the source by its extension, ignoring case: .tdf for
            // datalog, .tsf for SST, .ds or .aws for a file-based source. Any other extension
            // leaves the saved source in place. The parameter must not be null, since Length is
            // read.
            if (initialFile.Length > 0)
            {
                if (initialFile.EndsWith(".tdf", StringComparison.OrdinalIgnoreCase))
                {
                    sourceType = SourceDataType.DatalogFromFile;
                    DatalogFile = initialFile;

                    // The file's folder becomes the remembered datalog folder before the record
                    // set is built from DatalogFile.
                    AppSettings.DatalogSourceDir = Path.GetDirectoryName(initialFile);

                    datalogRecordSet = BuildDatalogRecordSet();
                }
                else if (initialFile.EndsWith(".tsf", StringComparison.OrdinalIgnoreCase))
                {
                    sourceType = SourceDataType.SstFromFile;
                    SstFile = initialFile;
                    sstRecordSet = BuildSstRecordSet();
                }
                else if (initialFile.EndsWith(".ds", StringComparison.OrdinalIgnoreCase) || initialFile.EndsWith(".aws", StringComparison.OrdinalIgnoreCase))
                {
                     // Here the file is only queued in argosFileList. No record set is built for
                     // it in the constructor.
                     sourceType = SourceDataType.ArgosFromFiles;

                     AppSettings.ArgosFilesSourceDir = Path.GetDirectoryName(initialFile);

                     argosFileList.Add(initialFile);
                }                
            }

            InitializeLiveUplinkAfterLoad();

            // Empty lists and collections are created here so later handlers can add to them
            // without null checks.
            dataSourceAppendErrorsFileList = new List<string>();
            genericAppendErrorsFileList = new List<string>();

            notOwnedForms = new List<Form>();
            decoders = new List<MsgDecoder>();
            datalogParameters = new List<PttParameters>();

            // This calculates a minimum form height based on the exact number of pixels we need beyond the textboxes 
            // at the bottom of the form (, so they never get resized to less than a single line (plus a pixel on the top and bottom)
            int minWidthForPttsLabel = 2;
            // The width is measured as the empty space to the right of pttsLabel. The form may
            // shrink until only 2 pixels of it are left. With a width of 800 and a margin of 50,
            // the minimum width is 800 + (2 - 50) = 752.
            int rightMarginForForm = pttsLabel.Parent.ClientSize.Width - pttsLabel.Right;
            // The minimum vertical gap is one button height plus twice the current gap between the
            // select and deselect buttons. With a height of 23 and a gap of 6 that is 35, so an
            // actual gap of 100 lets the form lose 65 pixels of height.
            int minDistanceBetweenControls = deselectAllButton.Height + 2 * (deselectAllButton.Top - selectAllButton.Bottom);
            int actualDistanceBetweenControls = editPttsButton.Top - deselectAllButton.Bottom;
            argosMinSize = new Size(this.Width + (minWidthForPttsLabel - rightMarginForForm), this.Height + (minDistanceBetweenControls - actualDistanceBetweenControls));
            // Each splitter panel keeps at least 3.5 scroll-bar heights. With a 17-pixel scroll
            // bar that is 59 after the int cast truncates 59.5.
            dataViewSplitter.Panel1MinSize = (int)(SystemInformation.HorizontalScrollBarHeight * 3.5);
            dataViewSplitter.Panel2MinSize = (int)(SystemInformation.HorizontalScrollBarHeight * 3.5);
            // The live-uplink minimum leaves room for both splitter panels: 7 scroll-bar heights
            // plus the splitter width. With 17 pixels and a 4-pixel splitter, the splitter may
            // shrink to 123 pixels.
            liveUplinkMinSize = new Size(Width - (commentTB.Right - statusIcon9.Right), Height - (dataViewSplitter.Height - (SystemInformation.HorizontalScrollBarHeight * 7 + dataViewSplitter.SplitterWidth)));
            datalogWithTpfSelectionMinSize = new Size(argosMinSize.Width, this.Height - (convertFileGroup.Height - datalogResultsPanel.Bottom - tdfFileSourcePanel.Top));
            // The datalog minimum without the TPF selection is the with-TPF minimum less the TPF
            // panel's height, since that panel is the only difference.
            datalogMinSize = new Size(datalogWithTpfSelectionMinSize.Width, datalogWithTpfSelectionMinSize.Height - tpfPanel.Height);
            sstMinSize = new Size(datalogMinSize.Width, this.Height - (convertSstGroup.Height - convertSstGroup.Margin.Bottom - sstResultsBox.Bottom - (sstResultsBox.Top - sstCtnBox.Bottom)));
            reconMinSize = new Size(this.Width - (newGsLV.Right - newGsEndDate.Right), argosMinSize.Height);
            globalstarMinSize = new Size(argosMinSize.Width, argosMinSize.Height);
            iridiumMinSize = new Size(argosMinSize.Width, argosMinSize.Height);

            // Defaults for the source last used on each tab. The switch below overrides the one
            // that matches the starting source.
            lastArgosSourceType = SourceDataType.ArgosFromFolder;
            lastGlobalstarSourceType = SourceDataType.GlobalstarFolder;
            lastIridiumSourceType = SourceDataType.IridiumFolder;

            // Each known source selects its tab and the matching minimum size. A source not listed
            // leaves the designer's tab selected and MinimumSize empty.
            switch ( sourceType )
            {
                case SourceDataType.ArgosFromFolder:                   
                    sourceTabControl.SelectedTab = argosAndUplinkTab;
                    MinimumSize = argosMinSize;
                    break;                
                case SourceDataType.ArgosFromFiles:
                    lastArgosSourceType = SourceDataType.ArgosFromFiles;
                    sourceTabControl.SelectedTab = argosAndUplinkTab;
                    MinimumSize = argosMinSize;
                    break;
                case SourceDataType.UplinkFromFiles:
                    lastArgosSourceType = SourceDataType.UplinkFromFiles;
                    sourceTabControl.SelectedTab = argosAndUplinkTab;
                    MinimumSize = argosMinSize;
                    break;
                case SourceDataType.DatalogFromFile:
                    sourceTabControl.SelectedTab = datalogTab;
                    MinimumSize = datalogMinSize;
                    break;

                case SourceDataType.GlobalstarFolder:
                    lastGlobalstarSourceType = SourceDataType.GlobalstarFolder;
                    sourceTabControl.SelectedTab = globalstarTab;
                    MinimumSize = globalstarMinSize;
                    break;
                case SourceDataType.GlobalstarFiles:
                    lastGlobalstarSourceType = SourceDataType.GlobalstarFiles;
                    sourceTabControl.SelectedTab = globalstarTab;
                    MinimumSize = globalstarMinSize;
                    break;
                case SourceDataType.IridiumFolder:
                    lastIridiumSourceType = SourceDataType.IridiumFolder;
                    sourceTabControl.SelectedTab = iridiumTab;
                    MinimumSize = iridiumMinSize;
                    break;
                case SourceDataType.IridiumFiles:
                    lastIridiumSourceType = SourceDataType.IridiumFiles;                    
                    sourceTabControl.SelectedTab = iridiumTab;
                    MinimumSize = iridiumMinSize;
                    break;
                case SourceDataType.SstFromFile:                    
                    sourceTabControl.SelectedTab = sstTab;
                    MinimumSize = sstMinSize;
                    break;

                case SourceDataType.UplinkFromPort:
                    sourceTabControl.SelectedTab = uplinkConnectedTab;
                    MinimumSize = liveUplinkMinSize;
                    break;
                case SourceDataType.Recon:
                    sourceTabControl.SelectedTab = reconTab;
                    MinimumSize = reconMinSize;
                    break;
                case SourceDataType.IridiumNew:
                    sourceTabControl.SelectedTab = iridiumNewTab;
                    // The second Iridium tab shares the recon tab's minimum size.
                    MinimumSize = reconMinSize;
                    break;
            }

            InitGlobalstarDataManager();
            InitIridiumDataManager();

            // An empty rectangle means no bounds were saved. Manual start position stops Windows
            // from placing the window itself and overriding the restored bounds.
            Rectangle bounds = AppSettings.MainFormBounds;
            if ( bounds != Rectangle.Empty )
            {
                StartPosition = FormStartPosition.Manual;
                WindowHelper.RestoreStoredFormBounds(this, bounds);
            }
        }

        /* OnLoad */
        protected override void OnLoad(EventArgs e)
        {
            /* Restore column widths stored in settings */
            int columnWidth = AppSettings.MainFormIDColumnWidth;
            // A stored width of -1 means none was saved, so the designer width is kept. The same
            // check is made for each column below.
            if ( columnWidth != -1 )
            {
                idColumn.Width = columnWidth;
            }
            columnWidth = AppSettings.MainFormGsIDColumnWidth;
            if (columnWidth != -1)
            {
                gsTransmitterColumn.Width = columnWidth;
            }
            columnWidth = AppSettings.MainFormIridiumIDColumnWidth;
            if ( columnWidth != -1 )
            {
                iridiumTransmitterColumn.Width = columnWidth;
            }

            OnLoadLiveUplink();

            /* Add one time event handlers */
            sourceBox.SizeChanged += new EventHandler(sourceBox_SizeChanged);
            ctnBox.SizeChanged += new EventHandler(datalogUnitBox_SizeChanged);
            tpfCombo.SizeChanged += new EventHandler(tpfCombo_SizeChanged);
            datalogSourceTB.SizeChanged += new EventHandler(datalogSourceTB_SizeChanged);
            gsSourceTB.SizeChanged += new EventHandler(gsSourceTB_SizeChanged);
            iridiumSourceTB.SizeChanged += new EventHandler(iridiumSourceTB_SizeChanged);
            sstSourceTB.SizeChanged += new EventHandler(sstSourceTB_SizeChanged);
            sstCtnBox.SizeChanged += new EventHandler(sstUnitBox_SizeChanged);

            /* Restore size and location values stored in settings */
            Rectangle bounds = AppSettings.MainFormBounds;
            // The bounds are applied again here, after the layout work that happens during load.
            if ( bounds != Rectangle.Empty )
            {
                WindowHelper.RestoreStoredFormBounds(this, bounds);
            }
            
            LoadPttView();
            LoadGsView();
            LoadIridiumView();

            // "Not Started." appears only when a datalog record set was built from a command-line
            // file. Otherwise the box stays blank.
            datalogResultsBox.Text = datalogRecordSet == null ? string.Empty : "Not Started.";
            datalogResultsBox.GeneratedFiles = null;
            UpdateVisibilityOfFactoryOnlyFeatures();
            // OnFormClosing removes this subscription.
            Authorization.AuthorizationChanged += new EventHandler(Authorization_AuthorizationChanged);

            // BeginInvoke posts OnFormLoaded to the UI thread's message queue, so it runs after
            // OnLoad returns and its prompts appear over a loaded window.
            BeginInvoke(new ThreadStart(OnFormLoaded));
        }

        private void OnFormLoaded()
        {
            // OnSourceChanged is called with ArgosFromFolder and false every time, whichever
            // source the constructor chose.
            OnSourceChanged(SourceDataType.ArgosFromFolder, false);

            // The driver prompt appears only when a USB device is detected without a driver. Only
            // a Yes opens the help topic; No and Cancel do nothing.
            if ( UsbSession.IsDeviceConnectedWithoutDriver && MessageBox.Show(this, "A Zennetia USB device may not have the proper driver." + Environment.NewLine + "Would you like to view the help instructions for" + Environment.NewLine + "installing USB drivers?", "Zennetia Data Converter - View Driver Help", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                Help.ShowHelp(this, TDC.HELP_FILENAME, "USB Driver Installation.htm");
            }

            // Non-factory users always start the update download. Factory users start it only when
            // the build number is 3 or higher.
            if ( !Authorization.IsFactoryUser || TDC.Assembly.GetName().Version.Build >= 3 )
            {
                BeginDownloadingUpdateFile(true);
            }

            if ( !Authorization.IsFactoryUser )
            {
                BeginDownloadingAlerts();
            }

            AssemblyName myName = TDC.Assembly.GetName();
            // The cleanup below runs when the build is 1400 or higher and no earlier run has
            // recorded a build number in TdcSecoRunOnce.
            if ( myName.Version.Build >= 1400 && AppSettings.TdcSecoRunOnce == 0 )
            {
                #region Handle index tmp folders (v.1,402)
                try
                {
                    // In the ephemeris data folder, only .txt files smaller than 120000 bytes are
                    // deleted. Larger ones stay.
                    if ( Directory.Exists(TDC.TDC_EPHEMERIS_DATA) )
                    {
                        DirectoryInfo di = new DirectoryInfo(TDC.TDC_EPHEMERIS_DATA);
                        FileInfo[] filecollection = di.GetFiles("*.txt");
                        for ( int i = 0; i < filecollection.Length; i++ )
                        {
                            // the old data tools file was around 30k, so we're safe if we delete anything less than 120k
                            if ( filecollection[i].Length < 120000 )
                            {
                                File.Delete(filecollection[i].FullName);
                            }
                        }
                    }
                    // The build number is recorded only if the deletion finished without an
                    // exception. After a failure the cleanup is tried again on the next start.
                    AppSettings.TdcSecoRunOnce = myName.Version.Build;
                }
                catch ( Exception )
                {
                }

                // An empty array stands in when the temp folder cannot be listed, so the loop
                // below does nothing.
                string[] myTmpList = new string[0];
                try
                {
                    myTmpList = Directory.GetDirectories(Path.GetTempPath(), "ckz_*");
                }
                catch ( Exception )
                {
                }
                foreach ( string projectDir in myTmpList )
                {
                    try
                    {
                        String setupName = Path.Combine(projectDir, "setup.exe");
                        String msiName = Path.Combine(projectDir, "tdc.msi");
                        // A matching temp folder is removed only if it holds both setup.exe and
                        // tdc.msi. Directory.Delete is not recursive, so a folder with other
                        // content throws, the exception is swallowed, and the folder stays.
                        if ( File.Exists(setupName) && File.Exists(msiName) )
                        {
                            File.Delete(setupName);
                            File.Delete(msiName);
                            Directory.Delete(projectDir);
                        }
                    }
                    catch ( Exception )
                    {
                    }
                }
                #endregion
            }
            // Turn the splash screen on for settings last run by a version before 1737
            if ( AppSettings.TdcSecoRunOnce < 1737 )
            {
                try
                {
                    RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Zennetia\\Zennetia Data Converter");
                    key.SetValue("Splash", 1, RegistryValueKind.DWord);
                    key.Close();
                }
                catch
                {
                    // do nothing
                }
            }
        }

        /* ScaleControl */
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // The base class scales the controls first. The column widths and the port height are
            // not scaled by it, so they are adjusted here.
            base.ScaleControl(factor, specified);

            #region Handle Width
            // Widths change only when the width is being scaled and the factor is not 1. Ceiling
            // rounds up, so 75 pixels at 1.25 becomes 94, not 93.
            if ( (specified & BoundsSpecified.Width) == BoundsSpecified.Width && factor.Width != 1 )
            {
                idColumn.Width = (int)Math.Ceiling(idColumn.Width * factor.Width);
                gsTransmitterColumn.Width = (int)Math.Ceiling(gsTransmitterColumn.Width * factor.Width);
                iridiumTransmitterColumn.Width = (int)Math.Ceiling(iridiumTransmitterColumn.Width * factor.Width);
            }
            #endregion

            #region Handle Height
            // The extra port height is tied to the Y flag, not the Height flag, and a factor of 1
            // leaves it unchanged.
            if ( (specified & BoundsSpecified.Y) == BoundsSpecified.Y && factor.Height != 1 )
            {
                extraUplinkPortHeight *= factor.Height;
            }
            #endregion
        }

        #region AppSettings+Load Handling
        // This function fires when a settings file cannot be saved.
        private void HandleReadOnlySettings()
        {
            // AppSettings calls this as its OnFileReadOnly callback. It only informs the user and
            // changes no state.
            string message = "The file that stores your Converter settings could not be opened in write mode." + Environment.NewLine + "TDC was able to open this file in read-only mode.  You may continue to use this program," + Environment.NewLine + "but changes you make to the settings won't be saved for the next time" + Environment.NewLine + "you run the Zennetia Data Converter.";
            MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        // This function fires when a settings file was missing and has been recreated
        private void HandleMissingAppSettings()
        {
            // The notice appears only if the program's registry key already exists. When no key is
            // found, nothing is shown.
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Zennetia\\Zennetia Data Converter", true);
            if ( key != null )
            {                
                key.Close();
                string message = "The file that stores your Converter settings was missing and has been recreated" + Environment.NewLine + "with default settings.  The name of the file is:" + Environment.NewLine + Environment.NewLine + AppSettings.FileName;
                MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        // This function fires when a settings file is still data compatible, but there is reason to take action
        private void HandleResolvedSettings()
        {
            // A notice only. AppSettings has already removed or resolved the values before this is
            // called.
            string message = "The file that stores your Converter settings contained unsupported settings, which" + Environment.NewLine + "have been removed or resolved.  The name of the file is:" + Environment.NewLine + Environment.NewLine + AppSettings.FileName;
            MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        // This function fires when a settings file cannot be read
        private void HandleCorruptSettings()
        {
            // Default Yes sets settingsResetRequired, which the constructor acts on after Init
            // returns. No turns off persistence so the damaged file is left alone for repair.
            string message = "The file that stores your program settings is corrupt.  Would you "
                + Environment.NewLine + "like Zennetia Data Converter to recreate the file with default settings?"
                + Environment.NewLine + Environment.NewLine + "(Click \"No\" only if you would like to attempt to repair the file yourself).";
            if (MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                AppSettings.Persistent = false;
                message = "You may continue to use the program, but changes you make to the "
                    + Environment.NewLine + "settings won't be saved for the next time you run the program."
                    + Environment.NewLine + Environment.NewLine + "The name of the file requiring repair is:" + Environment.NewLine + Environment.NewLine + AppSettings.FileName;
                MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                settingsResetRequired = true;
            }
        }
        /// <summary>
        /// Intentionally empty.
        /// </summary>
        private void HandleOlderVersionOfAppSettings() { }
        /// <summary>
        /// Same choice as the constructor's newer-file prompt. No turns off persistence instead of
        /// loading defaults; Yes requests the same reset.
        /// </summary>
        private void HandleNewerVersionOfAppSettings()
        {
            string message = string.Format(CultureInfo.InvariantCulture, "The file that stores your program settings was created with{0}a newer version of Zennetia Data Converter.  Would you like{0}Zennetia Data Converter to recreate the file with default settings?{0}{0}(Click \"No\" only if you would like to keep this file until you upgrade TDC.)", Environment.NewLine);
            if (MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                AppSettings.Persistent = false;
                message = "You may continue to use the program, but changes you make to the "
                    + Environment.NewLine + "settings won't be saved for the next time you run the program."
                    + Environment.NewLine + Environment.NewLine + "The name of the file requiring repair is:" + Environment.NewLine + Environment.NewLine + AppSettings.FileName;
                MessageBox.Show(this, message, "Zennetia Data Converter", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                settingsResetRequired = true;
            }
        }
        #endregion

        /* AppSettings_Reloaded */
        private void AppSettings_Reloaded(object sender, EventArgs e)
        {
            // All three transmitter lists are rebuilt from the reloaded settings.
            LoadPttView();
            LoadGsView();
            LoadIridiumView();
        }

        /* OnFormClosing */
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Each check runs only if nothing earlier cancelled the close: owned forms first, then
            // unowned forms, then the conversion prompt.
            if ( !e.Cancel )
            {
                e.Cancel = !CloseOwnedForms();
            }

            if ( !e.Cancel )
            {
                e.Cancel = !CloseUnownedForms();
            }

            // A conversion in progress needs confirmation, except for the live uplink port source.
            // The default button is No, so pressing Enter keeps the program running.
            if ( !e.Cancel && BusyConvertingData && sourceType != SourceDataType.UplinkFromPort)
            {
                e.Cancel = DialogResult.Yes != MessageBox.Show(this, "TDC is currently in the process of converting data." + Environment.NewLine + Environment.NewLine + "Are you sure you want TDC to stop converting data and exit?", "Zennetia Data Converter - Exit TDC?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            }

            // formClosed makes the shutdown run only once, even if another closing event arrives
            // while it is running.
            if ( !e.Cancel && !formClosed )
            {
                formClosed = true;
                InputDump shh = new InputDump();
                shh.StartIgnoringUserInput();

                AppSettings.DelayDiskWrites = true;

                AppSettings.MainFormIDColumnWidth = idColumn.Width;
                AppSettings.MainFormGsIDColumnWidth = gsTransmitterColumn.Width;
                AppSettings.MainFormIridiumIDColumnWidth = iridiumTransmitterColumn.Width;

                // The port is saved only if the combo box lists any ports, so an empty list does
                // not overwrite the saved choice.
                if ( uplinkPortCB.Items.Count > 0 )
                {
                    AppSettings.UplinkPort = uplinkPortCB.Text;
                }
                // Bounds are stored only in the normal window state, so a maximized or minimized
                // size never replaces the restored size.
                if ( WindowState == FormWindowState.Normal )
                {
                    AppSettings.MainFormBounds = Bounds;
                }


                AppSettings.DelayDiskWrites = false;

                // Clearing the callbacks stops later settings activity from showing dialogs for a
                // form that is closing.
                AppSettings.OnFileWasMissing = null;
                AppSettings.OnFileDataResolved = null;
                AppSettings.OnFileIsCorrupt = null;
                AppSettings.OnFileReadOnly = null;

                // Removing a new delegate instance works because delegates are equal when they
                // wrap the same method on the same object. Each line below removes one
                // subscription made in the constructor.
                AppSettings.Reloaded -= new System.EventHandler(AppSettings_Reloaded);

                #region Disconnect from AppSettings Events
                // UnConnect this form as a receiver of PttParamters events
                AppSettings.AllPttParameters.PttParametersAdded -= new PttParametersChangedEventHandler(PttParametersAdded);
                AppSettings.AllPttParameters.PttParametersChanged -= new PttParametersChangedEventHandler(PttParametersChanged);
                AppSettings.AllPttParameters.PttParametersDeleting -= new PttParametersChangedEventHandler(PttParametersDeleting);
                AppSettings.AllPttParameters.PttParametersDeleted -= new PttParametersChangedEventHandler(PttParametersDeleted);

                // UnConnect this form as a receiver of PttComment, & SST events
                AppSettings.TransmitterComments.CommentAdded -= new CommentChangedHandler(PttComments_CommentChanged);
                AppSettings.TransmitterComments.CommentChanged -= new CommentChangedHandler(PttComments_CommentChanged);
                AppSettings.TransmitterComments.CommentDeleted -= new CommentChangedHandler(PttComments_CommentChanged);
                AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitAdded -= new SpreadSpectrumUnitChangedEventHandler(SstUnits_Changed);
                AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitChanged -= new SpreadSpectrumUnitChangedEventHandler(SstUnits_Changed);
                AppSettings.AllSpreadSpectrumUnits.SpreadSpectrumUnitDeleted -= new SpreadSpectrumUnitChangedEventHandler(SstUnits_Changed);
                #endregion

                Authorization.AuthorizationChanged -= new EventHandler(Authorization_AuthorizationChanged);

                if ( decoders != null )
                {
                    // Decoders are told to abort now, while the settings still exist, but are
                    // disposed only after the form is hidden below.
                    foreach ( MsgDecoder decoder in decoders )
                    {
                        decoder.AbortAsync();
                    }
                }

                DisposeLiveUplink();

                // Each worker is disposed or aborted and its field set to null, so a later check
                // sees that it is gone.
                if ( datalogDecoder != null )
                {
                    datalogDecoder.Dispose();
                    datalogDecoder = null;
                }

                if ( datalogReport != null )
                {
                    datalogReport.AbortAsync();
                    datalogReport = null;
                }

                if ( sstDecoder != null )
                {
                    sstDecoder.Dispose();
                    sstDecoder = null;
                }

                if ( sstReport != null )
                {
                    sstReport.AbortAsync();
                    sstReport = null;
                }

                if ( gsDataManager != null )
                {
                    gsDataManager.Dispose();
                    gsDataManager = null;
                }

                if ( irDataManager != null )
                {
                    irDataManager.Dispose();
                    irDataManager = null;
                }



                // Pending window messages are handled before the shared settings are destroyed.
                Application.DoEvents();

                // After this call, settings must not be read. Disposing the decoders below does
                // not use AppSettings in the code shown here.
                AppSettings.DisposeSingleton();

                // The program's mutex is released, so a new instance can start while this one
                // finishes shutting down.
                TDC.ReleaseMutex();

                // Immediately hide this form so it looks like we exited TDC.
                Hide();

                // The session timer may still be running for some time if there was still a decode in process,
                // so completely dispose of the decoders.
                if ( decoders != null )
                {
                    foreach ( MsgDecoder decoder in decoders )
                    {
                        decoder.Dispose();
                    }
                }

                shh.StopIgnoringUserInput();
            }

            // The base handler is always called, whether or not the close was cancelled, so its
            // Closing event handlers still run.
            base.OnFormClosing(e);
        }
    }
}
