/*
 * Handles a change of data source, decides whether Convert may be pressed, starts and stops the
 * conversion for each source, and serves the menus and the report error handlers. The flow for
 * every source runs the same way. A source change goes through OnSourceChanged, which ends by
 * calling EnableDisableConvertButton. convertButton_Click then dispatches on sourceType and swaps
 * Convert for Stop through ShowStopButton. Each source's finish handler swaps the buttons back and
 * recomputes the Convert state. Append failures collect in two file lists until
 * DisplayAllAppendErrors shows and clears them. Globalstar and Iridium file conversions build one
 * MsgDecoder per parameter file and run them one at a time through decoders and nextDecoderIndex.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Zennetia.Tdc.Reports;
using Zennetia.Tpp;
using Zennetia.Windows;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The main window's members that its other pieces call: applying a new source, the Convert
    /// and Stop buttons of every source, the menus, and the report error handlers.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Callers assign the new sourceType before calling, and oldSourceType is the value it had
        /// before. Each case sets the window's minimum size for its tab and refreshes what that tab
        /// shows.
        /// </summary>
        private void OnSourceChanged(SourceDataType oldSourceType, bool fromTab)
        {
            // Moving away from the live uplink tears its session down before the new source is set
            // up.
            if (oldSourceType == SourceDataType.UplinkFromPort && sourceType != SourceDataType.UplinkFromPort)
            {
                OnSourceChangedFromLiveUplink();
            }
            switch (sourceType)
            {
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                    // This records which Argos-tab variant was used last, so the tab can restore
                    // it when it is selected again.
                    lastArgosSourceType = sourceType;
                    MinimumSize = argosMinSize;
                    // Calling the size handler directly redraws the compacted source path for the
                    // new source without waiting for a resize.
                    sourceBox_SizeChanged(sourceBox, EventArgs.Empty);
                    break;
                case SourceDataType.DatalogFromFile:
                    // A new datalog source starts with a freshly built record set and an empty
                    // parameter list.
                    datalogRecordSet = BuildDatalogRecordSet();
                    datalogParameters = new List<PttParameters>();
                    datalogSourceTB_SizeChanged(datalogSourceTB, EventArgs.Empty);
                    UpdateDatalogUnit();
                    // The combo items must exist before a default selection can be chosen from
                    // them.
                    UpdateTpfComboItems();
                    SetDefaultTpfComboSelection();
                    // The parameter-file picker is hidden when the record set allows only
                    // automatic conversion, and the minimum size follows that visibility.
                    tpfPanel.Visible = datalogRecordSet.ConversionOption != DatalogConversionOption.AutoOnly;
                    MinimumSize = tpfPanel.Visible ? datalogWithTpfSelectionMinSize : datalogMinSize;
                    break;
                case SourceDataType.SstFromFile:
                    sstRecordSet = BuildSstRecordSet();
                    sstSourceTB_SizeChanged(sstSourceTB, EventArgs.Empty);
                    UpdateSstUnit();
                    MinimumSize = sstMinSize;
                    break;
                case SourceDataType.GlobalstarFolder:
                case SourceDataType.GlobalstarFiles:
                    lastGlobalstarSourceType = sourceType;
                    gsSourceTB_SizeChanged(gsSourceTB, EventArgs.Empty);
                    MinimumSize = globalstarMinSize;
                    break;
                case SourceDataType.IridiumFolder:
                case SourceDataType.IridiumFiles:
                    lastIridiumSourceType = sourceType;
                    iridiumSourceTB_SizeChanged(iridiumSourceTB, EventArgs.Empty);
                    MinimumSize = iridiumMinSize;
                    break;
                case SourceDataType.UplinkFromPort:
                    // The same source again means the port changed.
                    if (oldSourceType == SourceDataType.UplinkFromPort)
                    {
                        // Choosing the live uplink again with a different port ends the session on
                        // the old port first, and the next call sets one up on the new port.
                        OnSourceChangedFromLiveUplink();
                    }
                    OnSourceChangedToLiveUplink();
                    MinimumSize = liveUplinkMinSize;
                    break;
                case SourceDataType.Recon:
                    MinimumSize = reconMinSize;
                    // Both web sources use the same layout size and reload their unit list from
                    // their data manager.
                    RefreshGlobalstarInfo();
                    break;
                case SourceDataType.IridiumNew:
                    MinimumSize = reconMinSize;
                    RefreshIridiumInfo();
                    break;
            }
            // Every source has its own rule for Convert, so the rule is evaluated again after any
            // change.
            EnableDisableConvertButton();
        }

        /// <summary>
        /// Convert is enabled only when the current source has something to convert. For example,
        /// ArgosFromFiles with two checked transmitters but an empty argosFileList stays disabled.
        /// </summary>
        private void EnableDisableConvertButton()
        {
            bool enabled;
            switch (sourceType)
            {
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                    // The Argos-tab sources also need at least one checked transmitter, and then
                    // either a folder name or a non-empty file list for the matching variant.
                    enabled = pttsView.CheckedItems.Count > 0 && (sourceType == SourceDataType.ArgosFromFolder ? argosDir.Length > 0
                        : (sourceType == SourceDataType.ArgosFromFiles ? argosFileList : uplinkFileList).Count > 0);
                    break;
                case SourceDataType.DatalogFromFile:
                    // A named datalog converts when a parameter file is chosen, when no record set
                    // has been built yet, or when the record set allows automatic conversion. A
                    // ManualOnly record set with datalogTpf still null leaves Convert disabled.
                    enabled = DatalogFile.Length > 0 && (datalogTpf != null || datalogRecordSet == null || datalogRecordSet.ConversionOption != DatalogConversionOption.ManualOnly);
                    break;
                case SourceDataType.SstFromFile:
                    enabled = SstFile.Length > 0;
                    break;
                case SourceDataType.GlobalstarFolder:
                case SourceDataType.GlobalstarFiles:
                    enabled = gsListView.CheckedItems.Count > 0 && (sourceType == SourceDataType.GlobalstarFolder ? globalstarDir.Length > 0 : globalstarFileList.Count > 0);
                    break;
                case SourceDataType.IridiumFolder:
                case SourceDataType.IridiumFiles:
                    enabled = iridiumListView.CheckedItems.Count > 0 && (sourceType == SourceDataType.IridiumFolder ? iridiumDir.Length > 0 : iridiumFileList.Count > 0);
                    break;
                case SourceDataType.UplinkFromPort:
                    enabled = uplinkPortCB.Text.Length > 0;
                    break;
                case SourceDataType.Recon:
                    // The web sources stay disabled while their manager reports it is busy
                    // converting, or while it has not been created.
                    enabled = gsDataManager != null && !gsDataManager.BusyConverting && newGsLV.CheckedItems.Count > 0;
                    break;
                case SourceDataType.IridiumNew:
                    enabled = irDataManager != null && !irDataManager.BusyConverting && newIrLV.CheckedItems.Count > 0;
                    break;
                default:
                    enabled = false;
                    break;
            }
            convertButton.Enabled = enabled;
            // The menu choice follows the button only while the button is visible. While Stop is
            // showing, the menu choice stays disabled even if the rule above says enabled.
            convertChoice.Enabled = enabled && convertButton.Visible;
        }

        private void LoadGsView()
        {
            LoadTransmitterView(gsListView, gsTransmitterColumn, TxParametersType.Globalstar);
        }

        private void LoadIridiumView()
        {
            LoadTransmitterView(iridiumListView, iridiumTransmitterColumn, TxParametersType.Iridium);
        }

        /// <summary>
        /// The old Globalstar and Iridium tabs list their active transmitters as LoadPttView does
        /// the Argos ones, those converted checked.
        /// </summary>
        private void LoadTransmitterView(ListView view, ColumnHeader idColumn, TxParametersType type)
        {
            // The list is rebuilt from scratch: one row for each active parameter set of the given
            // type.
            view.Items.Clear();
            foreach (PttParameters ps in AppSettings.AllPttParameters.RetrieveAllActive(type))
            {
                // Each row is created with one empty cell per column, so SubItems can be indexed
                // by any column, including the results column at index 1.
                ListViewItem item = new ListViewItem(new string[view.Columns.Count]);
                item.SubItems[idColumn.Index].Text = MyTransmitters.BuildTxIdFromActiveParameters(ps);
                // The Tag holds the parameter set, which StartSatelliteConversion and
                // SatelliteResult read back to match rows to transmitters.
                item.Tag = ps;
                view.Items.Add(item);
                // The check state is set only after the row is in the list. Only sets marked
                // ActiveAndDecode start checked.
                item.Checked = ps.DecodingStatus == DecodingState.ActiveAndDecode;
            }
            EnableDisableConvertButton();
        }

        private void InitIridiumDataManager()
        {
            // The sorter is assigned before the manager exists and before the RefreshIridiumInfo
            // call at the end uses it.
            iridiumSorter = SortIridiumTxSummary;
            irDataManager = new IridiumDataManager(this, RefreshIridiumInfo);
            // An empty Username counts as unconfigured. The account link then invites
            // configuration, and the report and sync controls stay disabled.
            bool configured = irDataManager.Username.Length > 0;
            newIrDownloadAccount.Text = configured ? irDataManager.Username : "Click Here to Configure";
            newIrReportLabel.Enabled = configured;
            newIrReportData.Enabled = configured;
            // The sync status starts blank each time the manager is created.
            newIrSyncStatus.Text = string.Empty;
            newIrSyncStatus.Enabled = configured;
            newIrSyncButton.Enabled = configured;
            newIrSyncAutoCheck.Enabled = configured;
            RefreshIridiumInfo();
        }

        /// <summary>
        /// False when a window refuses to close.
        /// </summary>
        private bool CloseOwnedForms()
        {
            // A form's FormClosing handler can cancel Close, so each form is checked afterwards
            // rather than assumed closed.
            foreach (Form form in OwnedForms)
            {
                form.Close();
            }
            // A form counts as closed when it is disposed or no longer visible. One that stays
            // open makes the result false.
            return OwnedForms.All(form => form.IsDisposed || !form.Visible);
        }

        private bool CloseUnownedForms()
        {
            // The loop walks a copy because both this loop and the FormClosed handler added by
            // ShowUnowned remove forms from notOwnedForms. List.Remove on a form already gone
            // simply returns false.
            foreach (Form form in notOwnedForms.ToArray())
            {
                form.Close();
                if (form.IsDisposed || !form.Visible)
                {
                    notOwnedForms.Remove(form);
                }
            }
            // The result is true only when every tracked unowned window has gone.
            return notOwnedForms.Count == 0;
        }

        private void PttParametersAdded(object sender, PttParameters parameters)
        {
            // A new parameter set can belong to any of the three lists, so all of them are
            // rebuilt.
            ReloadTransmitterViews();
        }

        private void PttParametersChanged(object sender, PttParameters parameters)
        {
            ReloadTransmitterViews();
        }

        private void PttParametersDeleting(object sender, PttParameters parameters)
        {
            // The deleted set is dropped from the datalog list before it disappears. The null
            // check covers the time before any datalog source has created the list.
            datalogParameters?.Remove(parameters);
        }

        private void PttParametersDeleted(object sender, PttParameters parameters)
        {
            ReloadTransmitterViews();
        }

        private void ReloadTransmitterViews()
        {
            // While a conversion runs, the rows and their results column are being written through
            // their Tags, so rebuilding the lists is skipped.
            if (BusyConvertingData)
            {
                return;
            }
            LoadPttView();
            LoadGsView();
            LoadIridiumView();
            // The datalog parameter-file combo lists parameter sets, so it is refreshed only when
            // that tab is active and has a record set.
            if (sourceType == SourceDataType.DatalogFromFile && datalogRecordSet != null)
            {
                UpdateTpfComboItems();
            }
        }

        private void PttComments_CommentChanged(object sender, string ctn)
        {
            // A changed comment alters the unit labels and the transmitter rows, so every place
            // that shows comments is refreshed.
            UpdateDatalogUnit();
            UpdateSstUnit();
            LoadPttView();
            LoadGsView();
            LoadIridiumView();
        }

        private void datalogSourceTB_SizeChanged(object sender, EventArgs e)
        {
            // The path is compacted again to fit the box's current width. An empty DatalogFile
            // clears the box.
            datalogSourceTB.Text = DatalogFile.Length > 0 ? ShellHelper.CompactPath(DatalogFile, datalogSourceTB) : string.Empty;
        }

        private void gsSourceTB_SizeChanged(object sender, EventArgs e)
        {
            // A folder or a single file is shown as its prefix plus the compacted path. Several
            // files are summarised by SourceFilesText. An empty file list leaves the text
            // unchanged.
            if (sourceType == SourceDataType.GlobalstarFolder)
                gsSourceTB.Text = SOURCENAME_GLOBALSTAR_FOLDER + ShellHelper.CompactPath(globalstarDir, gsSourceTB, SOURCENAME_GLOBALSTAR_FOLDER);
            else if (sourceType == SourceDataType.GlobalstarFiles && globalstarFileList.Count == 1)
                gsSourceTB.Text = SOURCENAME_GLOBALSTAR_FILE + ShellHelper.CompactPath(globalstarFileList[0], gsSourceTB, SOURCENAME_GLOBALSTAR_FILE);
            else if (sourceType == SourceDataType.GlobalstarFiles && globalstarFileList.Count > 1)
                gsSourceTB.Text = SourceFilesText(SOURCENAME_GLOBALSTAR_FILE, globalstarFileList, gsSourceTB);
        }

        private void iridiumSourceTB_SizeChanged(object sender, EventArgs e)
        {
            // This follows the same three cases as the Globalstar box, using the Iridium folder,
            // list and prefixes.
            if (sourceType == SourceDataType.IridiumFolder)
                iridiumSourceTB.Text = SOURCENAME_IRIDIUM_FOLDER + ShellHelper.CompactPath(iridiumDir, iridiumSourceTB, SOURCENAME_IRIDIUM_FOLDER);
            else if (sourceType == SourceDataType.IridiumFiles && iridiumFileList.Count == 1)
                iridiumSourceTB.Text = SOURCENAME_IRIDIUM_FILE + ShellHelper.CompactPath(iridiumFileList[0], iridiumSourceTB, SOURCENAME_IRIDIUM_FILE);
            else if (sourceType == SourceDataType.IridiumFiles && iridiumFileList.Count > 1)
                iridiumSourceTB.Text = SourceFilesText(SOURCENAME_IRIDIUM_FILE, iridiumFileList, iridiumSourceTB);
        }

        private void OnInaccessibleSourceFiles(string[] files)
        {
            // The unreadable files are listed one per line below a blank line.
            MessageBox.Show(this, "TDC could not read the following files:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, files),
                "Zennetia Data Converter - Files Inaccessible", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void OnEphemerisDownloadFailure(object worker, bool isConnectedToInternet)
        {
            // Ephemeris download failures here go to the same handler as the live uplink's.
            OnLiveUplinkEphemerisDownloadFailure(worker, isConnectedToInternet);
        }

        private void HandleWrongDataSourceAppendError(Report report, string[] files)
        {
            // The file names are only collected here. DisplayAllAppendErrors shows them together
            // once the conversion ends.
            dataSourceAppendErrorsFileList.AddRange(files);
        }

        private void HandleGenericAppendError(Report report, string[] files)
        {
            genericAppendErrorsFileList.AddRange(files);
        }

        private void HandleAppendReadError(Report report, string[] files)
        {
            // Read errors while appending join the generic list and are reported in the same
            // message as other append failures.
            genericAppendErrorsFileList.AddRange(files);
        }

        private void DisplayAllAppendErrors()
        {
            // Reports holding another source's data are shown first, in their own message.
            // Distinct drops a file reported more than once.
            if (dataSourceAppendErrorsFileList.Count > 0)
            {
                MessageBox.Show(this, "These reports hold data from another source, so nothing was appended to them:" + Environment.NewLine + Environment.NewLine +
                    string.Join(Environment.NewLine, dataSourceAppendErrorsFileList.Distinct()), "Zennetia Data Converter - Append Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Each list is cleared after it is shown, so the next conversion starts with none.
                // Empty lists show no message.
                dataSourceAppendErrorsFileList.Clear();
            }
            if (genericAppendErrorsFileList.Count > 0)
            {
                MessageBox.Show(this, "TDC could not append to these reports:" + Environment.NewLine + Environment.NewLine +
                    string.Join(Environment.NewLine, genericAppendErrorsFileList.Distinct()), "Zennetia Data Converter - Append Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                genericAppendErrorsFileList.Clear();
            }
        }

        private void HandleSpyglassError(string factoryReportFile)
        {
            // The factory report file that could not be written is shown under a blank line.
            MessageBox.Show(this, "TDC could not write the factory report:" + Environment.NewLine + Environment.NewLine + factoryReportFile,
                "Zennetia Data Converter - Factory Report Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void HandleReportFailure(Report report, Report.WriteResult result)
        {
            // The message names the WriteResult value and the report destination folder, not the
            // report file.
            MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "TDC could not write the report ({0}) to:{1}{1}{2}", result, Environment.NewLine, AppSettings.ReportDestDir),
                "Zennetia Data Converter - Report Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void convertButton_Click(object sender, EventArgs e)
        {
            // Convert can also be reached through PerformClick from the menu and the e-mail
            // download. This guard ignores it while the button is disabled or a conversion is
            // running.
            if (!convertButton.Enabled || BusyConvertingData)
            {
                return;
            }
            // The live uplink asks for the report folder when its report is made.
            if (sourceType != SourceDataType.UplinkFromPort && !ConfirmReportDestination())
            {
                return;
            }
            switch (sourceType)
            {
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                    // The flag marks the phase while the source files are read, before any decoder
                    // exists.
                    preparingToConvertFlag = true;
                    RecordCurrentPttSelections();
                    InitPttResultsColumn();
                    // A fresh decoder list and zeroed counters keep results from an earlier run
                    // out of this one.
                    decoders = new List<MsgDecoder>();
                    nextDecoderIndex = 0;
                    unitCountFromDisposedDecoders = 0;
                    // Controls that would change the source, the transmitters or the options are
                    // locked until the run ends.
                    editPttsButton.Enabled = false;
                    changeSourceButton.Enabled = false;
                    downloadArgosWebServicesLink.Enabled = false;
                    awsPicture.Enabled = false;
                    optionsMenu.Enabled = false;
                    argosStatusTB.Visible = true;
                    ShowStopButton();
                    // Uplink files and Argos files are read by different builders, but both
                    // continue the same Argos conversion.
                    if (sourceType == SourceDataType.UplinkFromFiles) StartBuildingUplinkMessageSet();
                    else StartBuildingArgosDataSet();
                    break;
                case SourceDataType.DatalogFromFile:
                    StartDatalogConversion();
                    break;
                case SourceDataType.SstFromFile:
                    // The SST decoder gets no parameter file. Every callback is wired before
                    // Start, so none of its reports is missed.
                    sstDecoder = new DatalogDecoder(SstFile, null, Authorization.AuthorizationLevel);
                    sstDecoder.HandleNoRecords = SstOnNoRecords;
                    sstDecoder.HandleDecodeFailure = SstOnDecodeFailure;
                    sstDecoder.HandleUnauthorizedModel = SstOnUnauthorizedModel;
                    sstDecoder.ReportProgress = SstDecodeUpdateProgress;
                    sstDecoder.HandleDecodeCompletion = SstOnDecodeCompletion;
                    sstResultsBox.Text = "Converting...";
                    // The previous run's report links are dropped while the new run is in
                    // progress.
                    sstResultsBox.GeneratedFiles = null;
                    optionsMenu.Enabled = false;
                    ShowStopButton();
                    sstDecoder.Start(this);
                    break;
                case SourceDataType.UplinkFromPort:
                    ShowStopButton();
                    // The live uplink is given every active Argos parameter set, not a selection
                    // from a list.
                    StartLiveUplinkDecoder(AppSettings.AllPttParameters.RetrieveAllActive(TxParametersType.Argos));
                    break;
                case SourceDataType.GlobalstarFolder:
                case SourceDataType.GlobalstarFiles:
                case SourceDataType.IridiumFolder:
                case SourceDataType.IridiumFiles:
                    // One path serves both old satellite tabs, and the flag selects Iridium for
                    // its folder and file variants.
                    StartSatelliteConversion(sourceType == SourceDataType.IridiumFolder || sourceType == SourceDataType.IridiumFiles);
                    break;
                case SourceDataType.Recon:
                    StartGlobalstarWebConversion();
                    break;
                case SourceDataType.IridiumNew:
                    StartIridiumWebConversion();
                    break;
            }
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            switch (sourceType)
            {
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                    // Disposing the records creator stops a read still in progress. The decoders
                    // are then told to abort and forgotten.
                    iMessageRecordsCreator?.Dispose();
                    iMessageRecordsCreator = null;
                    if (decoders != null)
                    {
                        foreach (MsgDecoder decoder in decoders) decoder.AbortAsync();
                        decoders.Clear();
                    }
                    preparingToConvertFlag = false;
                    // The Argos tab restores its controls through its own stop handler.
                    OnArgosDecodingStopped();
                    break;
                case SourceDataType.DatalogFromFile:
                    // Stopping a datalog or SST run uses the same finish routine as a normal end.
                    // For a datalog this also aborts any report still being written.
                    OnDatalogConversionFinished();
                    break;
                case SourceDataType.SstFromFile:
                    OnSstConversionFinished();
                    break;
                case SourceDataType.UplinkFromPort:
                    OnLiveUplinkStop();
                    break;
                case SourceDataType.GlobalstarFolder:
                case SourceDataType.GlobalstarFiles:
                case SourceDataType.IridiumFolder:
                case SourceDataType.IridiumFiles:
                    // Each satellite decoder is told to abort. The list may still be empty if the
                    // files are still being read.
                    foreach (MsgDecoder decoder in decoders) decoder.AbortAsync();
                    SatelliteConversionStopped();
                    break;
                case SourceDataType.Recon:
                    // The web sources stop through their data manager.
                    gsDataManager.StopConversion();
                    break;
                case SourceDataType.IridiumNew:
                    irDataManager.StopConversion();
                    break;
            }
        }

        private void ShowStopButton()
        {
            convertButton.Hide();
            stopButton.Show();
            // The menu choice is disabled too, so Convert cannot start a second run while Stop is
            // showing.
            convertChoice.Enabled = false;
        }

        /// <summary>
        /// Runs the datalog path: decode, then DatalogOnDecodeCompletion builds a report,
        /// OnDatalogReportAddRecordsCompleted writes it, and OnDatalogReportsCompleted reports the
        /// outcome and finishes.
        /// </summary>
        private void StartDatalogConversion()
        {
            // datalogTpf may be null, which leaves the decoder with no chosen parameter file.
            datalogDecoder = new DatalogDecoder(DatalogFile, datalogTpf, Authorization.AuthorizationLevel);
            datalogDecoder.HandleIdNotSupported = DatalogOnIdNotSupported;
            datalogDecoder.HandleNoRecords = DatalogOnNoRecords;
            datalogDecoder.HandleTpfLoadFailure = DatalogOnTpfLoadFailure;
            datalogDecoder.HandleDecodeFailure = DatalogOnDecodeFailure;
            datalogDecoder.HandleUnauthorizedModel = DatalogOnUnauthorizedModel;
            datalogDecoder.ReportProgress = DatalogDecodeUpdateProgress;
            datalogDecoder.HandleDecodeCompletion = DatalogOnDecodeCompletion;
            datalogResultsBox.Text = "Converting...";
            datalogResultsBox.GeneratedFiles = null;
            // The parameter-file combo and Browse are locked so the source cannot change mid-run.
            tpfCombo.Enabled = false;
            browseDatalogFileButton.Enabled = false;
            optionsMenu.Enabled = false;
            ShowStopButton();
            datalogDecoder.Start(this);
        }

        /// <summary>
        /// Writes the decoded records as the datalog's reports, as the SST tab does.
        /// </summary>
        private void DatalogOnDecodeCompletion(DatalogDecoder decoder)
        {
            // This reads the field, not the argument: after Stop the field is null, so a late
            // completion gives an empty file name and only finishes.
            string decodedFile = datalogDecoder == null ? string.Empty : datalogDecoder.GetDecodedFile();
            if (decodedFile.Length == 0)
            {
                // The error text appears only when the decoder still exists, so a run the user
                // stopped is not reported as a failure.
                if (datalogDecoder != null) datalogResultsBox.Text = "Error: Could not convert datalog.";
                OnDatalogConversionFinished();
                return;
            }
            // The factory report name from an earlier run is cleared.
            datalogSpyglassReport = string.Empty;
            string comment = AppSettings.TransmitterComments[datalogDecoder.Ctn];
            datalogReport = Report.CreateDatalogReport(datalogDecoder.Ctn, string.Empty, comment, DatalogFile, AppSettings.GpsDirectionFormat,
                AppSettings.GpsUTMDatumType, AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardSensorData,
                AppSettings.LimitRows65K, true, AppSettings.ShowGoogleEarthLocationNames, Authorization.IsFactoryUser && AppSettings.ShowEventColumns, this);
            // The append-error handlers are attached only in append mode, the only mode in which
            // they are needed.
            if (AppSettings.ReportFileMode == ReportFileMode.AppendDataToFile)
            {
                datalogReport.HandleDifferentDataSource = HandleWrongDataSourceAppendError;
                datalogReport.HandleIncompleteOrInvalidReport = HandleGenericAppendError;
                datalogReport.HandleReadError = HandleAppendReadError;
            }
            datalogReport.AddResolutionAndRange(decoder.ResolutionAndRange);
            datalogResultsBox.Text = "Creating report...";
            // The bar stands at 95 of 100 while the report is built. OnDatalogReportsCompleted
            // fills it.
            UpdateProgressBar(datalogProgressBar, 95, 100);
            datalogReport.BeginAddRecordSetFromFile(decodedFile, OnDatalogReportAddRecordsCompleted, this);
        }

        private void OnDatalogReportAddRecordsCompleted(Report report, IAsyncResult asyncResult)
        {
            // EndAddRecordSetFromFile is called even for a stale report, to complete its
            // asynchronous call.
            report.EndAddRecordSetFromFile(asyncResult);
            // If Stop has cleared datalogReport, the stale report is not written to disk.
            if (report == datalogReport)
            {
                datalogResultsBox.Text = "Writing report to disk...";
                report.BeginWriteToDisk(AppSettings.ReportDestDir, AppSettings.ReportFileMode, OnDatalogReportsCompleted, this);
            }
        }

        private void OnDatalogReportsCompleted(Report report, IAsyncResult asyncResult)
        {
            // A report that is no longer current is ignored, so a stopped run does not overwrite
            // the results box.
            if (report != datalogReport)
            {
                return;
            }
            Report.WriteResult result = report.EndWriteToDisk(asyncResult);
            if (result == Report.WriteResult.Ok)
            {
                // One file gives "Report: a.csv" and two give "Reports: a.csv, b.csv".
                // Path.GetFileName strips the folders.
                datalogResultsBox.Text = "Report" + (report.GenericFileNames.Length == 1 ? ": " : "s: ") + string.Join(", ", report.GenericFileNames.Select(Path.GetFileName));
                datalogResultsBox.GeneratedFiles = report.GeneratedFiles;
                // The datalog is moved only when the option is on, the decoder processed data, and
                // the destination folder exists. Only I/O and access errors are caught, as a
                // warning.
                if (AppSettings.MoveSourceFiles && datalogDecoder.DataProcessedFlag && Directory.Exists(AppSettings.MoveSourceFilesDest)) try
                    {
                        File.Move(DatalogFile, Path.Combine(AppSettings.MoveSourceFilesDest, Path.GetFileName(DatalogFile)));
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        MessageBox.Show(this, @"TDC failed to move the datalog to the ""Old Source Data"" folder.", @"Zennetia Data Converter - Unable to Move File",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
            }
            else if (result == Report.WriteResult.AppendError)
            {
                // Append failures get a short status here. The files are listed by
                // DisplayAllAppendErrors in OnDatalogConversionFinished.
                datalogResultsBox.Text = "Append report failed";
            }
            else
            {
                // Any other failure shows the report-failure message box as well as the status.
                HandleReportFailure(report, result);
                datalogResultsBox.Text = "Report failed";
            }
            UpdateProgressBar(datalogProgressBar, 100, 100);
            // Clearing the field first keeps OnDatalogConversionFinished from aborting the report
            // that has just completed.
            datalogReport = null;
            OnDatalogConversionFinished();
        }

        private void OnDatalogConversionFinished()
        {
            // Used both by Stop and at the end of a run. Pending append errors are shown, then the
            // decoder and any unfinished report are released before the controls return.
            DisplayAllAppendErrors();
            datalogDecoder?.Dispose();
            datalogDecoder = null;
            datalogReport?.AbortAsync();
            datalogReport = null;
            tpfCombo.Enabled = true;
            browseDatalogFileButton.Enabled = true;
            optionsMenu.Enabled = true;
            convertButton.Show();
            stopButton.Hide();
            EnableDisableConvertButton();
        }

        private void StartGlobalstarWebConversion()
        {
            // Each range choice goes to a different manager call. Index 1 converts new data, 2 the
            // last N days, 3 a date range, and anything else all data.
            string folder = AppSettings.ReportDestDir;
            // The comments are copied into a dictionary at the start of the run.
            Dictionary<string, string> comments = AppSettings.TransmitterComments.ToDictionary();
            switch (newGsReportData.SelectedIndex)
            {
                case 1:
                    gsDataManager.ConvertDataNew(folder, null, AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType, AppSettings.ReportFormat,
                        AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors, AppSettings.LimitRows65K, true,
                        AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
                case 2:
                    gsDataManager.ConvertDataLastNDays(folder, null, (int)newGsDayUpDown.Value, AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType,
                        AppSettings.ReportFormat, AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors, AppSettings.LimitRows65K, true,
                        AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
                case 3:
                    // The end date is passed as the midnight after the chosen day, so data from
                    // the whole of the last day is included.
                    gsDataManager.ConvertDataDateRange(folder, null, newGsStartDate.Value.Date, newGsEndDate.Value.Date.AddDays(1), AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat,
                        AppSettings.GpsUTMDatumType, AppSettings.ReportFormat, AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors,
                        AppSettings.LimitRows65K, true, AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
                default:
                    gsDataManager.ConvertDataAll(folder, null, AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType, AppSettings.ReportFormat,
                        AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors, AppSettings.LimitRows65K, true,
                        AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
            }
            // Convert is evaluated again after starting, so it greys out if the manager now
            // reports it is busy.
            EnableDisableConvertButton();
        }

        private void StartIridiumWebConversion()
        {
            // This mirrors the Globalstar web conversion, but the Iridium manager calls take no
            // second argument.
            string folder = AppSettings.ReportDestDir;
            Dictionary<string, string> comments = AppSettings.TransmitterComments.ToDictionary();
            switch (newIrReportData.SelectedIndex)
            {
                case 1:
                    irDataManager.ConvertDataNew(folder, AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType, AppSettings.ReportFormat,
                        AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors, AppSettings.LimitRows65K, true,
                        AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
                case 2:
                    irDataManager.ConvertDataLastNDays(folder, (int)newIrDayUpDown.Value, AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType,
                        AppSettings.ReportFormat, AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors, AppSettings.LimitRows65K, true,
                        AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
                case 3:
                    irDataManager.ConvertDataDateRange(folder, newIrStartDate.Value.Date, newIrEndDate.Value.Date.AddDays(1), AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat,
                        AppSettings.GpsUTMDatumType, AppSettings.ReportFormat, AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors,
                        AppSettings.LimitRows65K, true, AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
                default:
                    irDataManager.ConvertDataAll(folder, AppSettings.ReportFileMode, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType, AppSettings.ReportFormat,
                        AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors, AppSettings.LimitRows65K, true,
                        AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey, comments);
                    break;
            }
            EnableDisableConvertButton();
        }

        private void changeGSSourceButton_Click(object sender, EventArgs e)
        {
            // The folder field is passed by reference so the dialog's choice can replace it.
            ChangeSatelliteSource(TxParametersType.Globalstar, SourceDataType.GlobalstarFolder, ref globalstarDir, globalstarFileList);
        }

        private void changeIridiumSourceButton_Click(object sender, EventArgs e)
        {
            ChangeSatelliteSource(TxParametersType.Iridium, SourceDataType.IridiumFolder, ref iridiumDir, iridiumFileList);
        }

        /// <summary>
        /// The old Globalstar and Iridium tabs choose a folder or files as the Argos tab does.
        /// </summary>
        private void ChangeSatelliteSource(TxParametersType type, SourceDataType folderType, ref string folder, List<string> files)
        {
            // The dialog opens preset to the current variant and its folder or files. Cancel
            // changes nothing.
            using (DataSourceForm form = new DataSourceForm(type))
            {
                form.SelectedType = sourceType;
                if (sourceType == folderType) form.SelectedFolder = folder;
                else form.SelectedFiles = files.ToArray();
                // If a modal dialog is already waiting for an answer, this returns at once. The
                // using block still disposes the form.
                if (waitingForModalResponse) return;
                waitingForModalResponse = true;
                DialogResult result = form.ShowDialog(this);
                waitingForModalResponse = false;
                if (result != DialogResult.OK) return;
                SourceDataType oldSourceType = sourceType;
                sourceType = form.SelectedType;
                // The chosen source is saved as the last data source before the tab is refreshed.
                AppSettings.LastDataSource = sourceType;
                if (sourceType == folderType)
                {
                    folder = form.SelectedFolder;
                }
                else
                {
                    // The list is refilled in place, so the field the caller passed keeps the same
                    // list object.
                    files.Clear();
                    files.AddRange(form.SelectedFiles);
                }
                // false tells OnSourceChanged the change came from this dialog, not from a tab.
                OnSourceChanged(oldSourceType, false);
            }
        }

        private void gsMyTransmittersButton_Click(object sender, EventArgs e)
        {
            ShowTransmittersForm(ref myGlobalstarForm, TxParametersType.Globalstar);
        }

        private void iridiumMyTransmittersButton_Click(object sender, EventArgs e)
        {
            ShowTransmittersForm(ref myIridiumForm, TxParametersType.Iridium);
        }

        private void ShowTransmittersForm(ref MyTransmitters form, TxParametersType type)
        {
            // There is one window per type. It is reused until it is disposed, and a new one is
            // added as an owned form so CloseOwnedForms closes it.
            if (form == null || form.IsDisposed)
            {
                form = new MyTransmitters(type);
                form.Icon = Icon;
                AddOwnedForm(form);
                form.Show();
            }
            else
            {
                // An existing window is brought forward instead of opening a second one.
                WindowHelper.ActivateForm(form);
            }
        }

        private void gsSelectAllButton_Click(object sender, EventArgs e)
        {
            // Each row is checked in turn, so any ItemChecked handling runs once per row.
            foreach (ListViewItem item in gsListView.Items) item.Checked = true;
        }

        private void gsDeselectAllButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in gsListView.Items) item.Checked = false;
        }

        private void iridiumSelectAllButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in iridiumListView.Items) item.Checked = true;
        }

        private void iridiumDeselectAllButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in iridiumListView.Items) item.Checked = false;
        }

        private void satelliteListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Checking or clearing a row can change whether Convert is allowed.
            EnableDisableConvertButton();
        }

        private void downloadGlobalstarEmailLink_LinkClicked(object sender, EventArgs e)
        {
            ShowDownloadFromEmailForm(ref downloadFromGlobalstarForm, TxParametersType.Globalstar);
        }

        private void downloadIridiumEmailLink_LinkClicked(object sender, EventArgs e)
        {
            ShowDownloadFromEmailForm(ref downloadFromIridiumForm, TxParametersType.Iridium);
        }

        private void ShowDownloadFromEmailForm(ref DownloadFromEmailForm form, TxParametersType type)
        {
            // The e-mail windows are unowned. ShowUnowned tracks them until they close, and
            // ConvertDownloadedEmailData receives their results.
            if (form == null || form.IsDisposed)
            {
                form = new DownloadFromEmailForm(type, ConvertDownloadedEmailData);
                form.Icon = Icon;
                ShowUnowned(form);
            }
            else
            {
                WindowHelper.ActivateForm(form);
            }
        }

        /// <summary>
        /// The files the e-mail download wrote become the Globalstar or Iridium source and are
        /// converted.
        /// </summary>
        private void ConvertDownloadedEmailData(DownloadFromEmailForm emailWindow, string folder, string[] fileList, string[] unitList)
        {
            // While another conversion runs, the warning is shown over the e-mail window and the
            // download is left unconverted.
            if (BusyConvertingData)
            {
                MessageBox.Show(emailWindow, "TDC is busy converting other data. Please try again when it has finished.", "Zennetia Data Converter - Busy Converting",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The calling window identifies which service the files came from.
            bool iridium = emailWindow == downloadFromIridiumForm;
            SourceDataType oldSourceType = sourceType;
            if (fileList.Length == 0)
            {
                // "Convert all files in the download folder" names the folder alone.
                if (iridium) iridiumDir = folder;
                else globalstarDir = folder;
                sourceType = iridium ? SourceDataType.IridiumFolder : SourceDataType.GlobalstarFolder;
            }
            else
            {
                List<string> files = iridium ? iridiumFileList : globalstarFileList;
                files.Clear();
                // Each file name is joined to the download folder, so "a.gdf" in folder "dl"
                // becomes "dl\a.gdf".
                files.AddRange(fileList.Select(file => Path.Combine(folder, file)));
                sourceType = iridium ? SourceDataType.IridiumFiles : SourceDataType.GlobalstarFiles;
            }
            AppSettings.LastDataSource = sourceType;
            // The tab restores its last source when it is selected, so that is the new one too.
            if (iridium) lastIridiumSourceType = sourceType; else lastGlobalstarSourceType = sourceType;
            // Selecting the tab before OnSourceChanged makes the window show the source being
            // converted.
            sourceTabControl.SelectedTab = iridium ? iridiumTab : globalstarTab;
            OnSourceChanged(oldSourceType, false);
            // The downloaded units (IMEIs, or ESNs as "m-nnnnnnn") are checked for conversion.
            string[] units = unitList.Select(unit => iridium ? unit : DataFormat.ParseEsn(unit).ToString(CultureInfo.InvariantCulture)).ToArray();
            // Matching rows are checked and no row is cleared, so earlier checks stay.
            foreach (ListViewItem item in (iridium ? iridiumListView : gsListView).Items)
            {
                if (units.Contains(SatelliteId((PttParameters)item.Tag, iridium))) item.Checked = true;
            }
            WindowHelper.ActivateForm(this);
            // PerformClick goes through convertButton_Click's guards and the report-folder
            // confirmation. If no row ended up checked, Convert is disabled and nothing starts.
            convertButton.PerformClick();
        }

        /// <summary>
        /// Reads the Globalstar or Iridium files and converts the checked transmitters, one
        /// decoder a parameter file, as the Argos tab does.
        /// </summary>
        private void StartSatelliteConversion(bool iridium)
        {
            ListView view = iridium ? iridiumListView : gsListView;
            string folder = iridium ? iridiumDir : globalstarDir;
            // A folder source takes the top-level files whose extension matches, in any letter
            // case. A missing folder gives no files. A file source takes a copy of its list.
            string[] files = (sourceType == SourceDataType.GlobalstarFolder || sourceType == SourceDataType.IridiumFolder)
                ? (Directory.Exists(folder) ? Directory.GetFiles(folder).Where(file => (iridium ? new[] { ".idf", ".msg" } : new[] { ".gdf", ".glf", ".txt" })
                    .Contains(Path.GetExtension(file).ToLowerInvariant())).ToArray() : new string[0])
                : (iridium ? iridiumFileList : globalstarFileList).ToArray();
            PttParameters[] selected = view.CheckedItems.Cast<ListViewItem>().Select(item => (PttParameters)item.Tag).ToArray();
            // Each checked transmitter's id is looked up once. For Globalstar this loads its
            // parameter file.
            Dictionary<PttParameters, string> ids = selected.ToDictionary(p => p, p => SatelliteId(p, iridium));
            // The results column at index 1 is blanked for every row before the run.
            foreach (ListViewItem item in view.Items) item.SubItems[1].Text = string.Empty;
            decoders = new List<MsgDecoder>();
            nextDecoderIndex = 0;
            preparingToConvertFlag = true;
            optionsMenu.Enabled = false;
            ShowStopButton();
            // The records creator calls this once the files are read. Only then are the decoders
            // built and started.
            IMessageRecordsCreator.RecordsCreatedHandler created = (records, processed, inaccessible, badFormat) =>
            {
                preparingToConvertFlag = false;
                // Unreadable files are reported, and the conversion goes on with the rest.
                if (inaccessible.Length > 0) OnInaccessibleSourceFiles(inaccessible);
                foreach (PttParameters p in selected)
                {
                    string id = ids[p];
                    if (id.Length == 0)
                    {
                        // Without its ESN or IMEI a transmitter has no messages to convert.
                        SatelliteResult(view, ids, id, iridium ? "No IMEI: add the transmitter again." : "No ESN in the parameter file.", null);
                        continue;
                    }
                    // Transmitters sharing a parameter file, compared without regard to case,
                    // share one decoder. Two units with ids A and B on the same file give one
                    // decoder with SelectedIDs A and B.
                    MsgDecoder decoder = decoders.FirstOrDefault(d => string.Equals(d.TpfName, p.TpfName, StringComparison.OrdinalIgnoreCase));
                    if (decoder != null)
                    {
                        decoder.SelectedIDs = decoder.SelectedIDs.Concat(new[] { id }).ToArray();
                        continue;
                    }
                    decoder = new MsgDecoder(records, p.TpfName, Authorization.AuthorizationLevel, TDC.TDC_POSITION_LOG_DATA, TDC.TDC_PROCESSED_QFPS,
                        TDC.TDC_EPHEMERIS_DATA, TDC.TDC_LEAP_SECOND_LOG_FILE, TDC.TDC_QFP_CLOCK_DRIFT_LOG_FILE, AppSettings.TransmitterComments.ToDictionary(),
                        AppSettings.ReportDestDir, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType, AppSettings.ReportFormat, AppSettings.RepeatUnitId,
                        AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardCondensedErrors, AppSettings.LimitRows65K, AppSettings.ReportFileMode,
                        Authorization.IsFactoryUser, true, AppSettings.ShowGoogleEarthLocationNames, false, AppSettings.SmartIntegrateApiKey);
                    decoder.SelectedIDs = new[] { id };
                    decoder.HandleTpfLoadFailure = ArgosTpfLoadFailed;
                    // Every decoder callback writes its outcome into the results cell of the rows
                    // whose id matches the unit.
                    decoder.HandleDecodeFailure = (d, unit, error) => SatelliteResult(view, ids, unit, "Error: " + error, null);
                    decoder.HandleNoMessages = (d, unit) => SatelliteResult(view, ids, unit, NO_MESSAGES_TO_CONVERT, null);
                    decoder.HandleIdNotSupported = (d, unit) => SatelliteResult(view, ids, unit, "Not in the parameter file.", null);
                    decoder.HandleUnauthorizedModel = (d, units, model) => Array.ForEach(units, unit => SatelliteResult(view, ids, unit, UNAUTHORIZED_MODEL_MSG, null));
                    decoder.ReportProgress = (d, unit, progress, reports) => SatelliteResult(view, ids, unit, progress, reports);
                    decoder.HandleSpyglassError = HandleSpyglassError;
                    decoder.ReportFailed = HandleReportFailure;
                    decoder.HandleDecodeFinished = SatelliteDecodeFinished;
                    decoders.Add(decoder);
                }
                // The first decoder starts and nextDecoderIndex becomes 1. With no decoder at all,
                // for example when every id was empty, the run ends at once.
                if (decoders.Count > 0) decoders[nextDecoderIndex++].Start(this);
                else SatelliteConversionStopped();
            };
            // The creator is kept in a field so Stop and SatelliteConversionStopped can dispose of
            // it. It is built last, after the callback it will call.
            iMessageRecordsCreator = iridium
                ? new IMessageRecordsCreator(new IridiumDataSet(), files, this, null, created)
                : new IMessageRecordsCreator(new GlobalstarDataSet(false), files, this, null, created);
        }

        /// <summary>
        /// The IMEI of an Iridium transmitter; a Globalstar one's ESN is in its parameter file.
        /// </summary>
        private static string SatelliteId(PttParameters p, bool iridium)
        {
            if (iridium) return p.Imei;
            using (TppSession tpp = new TppSession())
            {
                // A Globalstar ESN is read from the "esn" object of the transmitter's parameter
                // file. A file that fails to load gives an empty id.
                return tpp.LoadParameterFile(p.TpfName) ? tpp.GetObject("esn") : string.Empty;
            }
        }

        private void SatelliteResult(ListView view, Dictionary<PttParameters, string> ids, string unit, string result, GeneratedFile[] reports)
        {
            // Every row whose transmitter was selected with this id is updated. Rows outside the
            // selection are not in ids and are skipped.
            foreach (ListViewItem item in view.Items)
            {
                string id;
                if (ids.TryGetValue((PttParameters)item.Tag, out id) && id == unit)
                {
                    item.SubItems[1].Text = result;
                    // The cell's Tag holds the generated reports, which are null for errors and
                    // for status messages.
                    item.SubItems[1].Tag = reports;
                }
            }
        }

        private void SatelliteDecodeFinished(MsgDecoder decoder)
        {
            // With three decoders, the first finishing starts decoders[1] (index then 2) and the
            // second starts decoders[2] (index then 3). The third finds index equal to Count and
            // ends the run.
            decoder.Dispose();
            if (nextDecoderIndex < decoders.Count) decoders[nextDecoderIndex++].Start(this);
            else SatelliteConversionStopped();
        }

        private void SatelliteConversionStopped()
        {
            // Used for both Stop and a normal end. Append errors are shown, the records creator is
            // released, and the decoder list is emptied before the controls return.
            DisplayAllAppendErrors();
            iMessageRecordsCreator?.Dispose();
            iMessageRecordsCreator = null;
            decoders.Clear();
            preparingToConvertFlag = false;
            optionsMenu.Enabled = true;
            convertButton.Show();
            stopButton.Hide();
            EnableDisableConvertButton();
        }

        private void newIrReportData_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = newIrReportData.SelectedIndex;
            // Index 1 shows the last-report label, 2 the day count, and 3 the start and end dates.
            // Index 0 shows none of them.
            newIrLastReportLabel.Visible = index == 1;
            newIrDayLabel.Visible = newIrDayUpDown.Visible = index == 2;
            newIrStartLabel.Visible = newIrStartDate.Visible = newIrEndLabel.Visible = newIrEndDate.Visible = index == 3;
        }

        /// <summary>
        /// The Iridium list draws its header check box and status icons as the Globalstar list
        /// does.
        /// </summary>
        private void newIrLV_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Only the first column is custom drawn. Its bounds are kept so the item handlers can
            // repaint just the header check box.
            if (e.ColumnIndex != 0)
            {
                e.DrawDefault = true;
                return;
            }
            newIrLVCheckHeaderRect = e.Bounds;
            e.DrawBackground();
            bool sawChecked = newIrLV.Items.Cast<ListViewItem>().Any(item => item.Checked);
            bool sawUnchecked = newIrLV.Items.Cast<ListViewItem>().Any(item => !item.Checked);
            // The box is mixed when some rows are checked and some are not, checked or unchecked
            // when all rows agree, and disabled when the list is empty.
            CheckBoxState state = sawChecked && sawUnchecked ? CheckBoxState.MixedNormal : sawChecked ? CheckBoxState.CheckedNormal
                : sawUnchecked ? CheckBoxState.UncheckedNormal : CheckBoxState.UncheckedDisabled;
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.Bounds.Left + 4, e.Bounds.Top + 4), state);
        }

        private void newIrLV_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Row background and focus are drawn here. Each cell is then drawn by
            // newIrLV_DrawSubItem.
            e.DrawBackground();
            e.DrawFocusRectangle();
        }

        private void newIrLV_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            IridiumDataManager.IridiumTxSummary sm = e.Item.Tag as IridiumDataManager.IridiumTxSummary;
            // Only the status cells of rows carrying an Iridium summary get icons, and only once
            // the bitmaps are loaded. Every other cell is drawn by default.
            if (headerIrStatus == null || e.ColumnIndex != headerIrStatus.Index || liveUplinkStatusTypeToBitmap1 == null || sm == null)
            {
                e.DrawDefault = true;
                return;
            }
            e.DrawBackground();
            // The icon fits the row with a pixel to spare at top and bottom, and the margin
            // centres it. For example, an 18-pixel row with 16-pixel bitmaps gives a 16-pixel icon
            // and a margin of 1.
            int iconHeight = Math.Min(liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.LowVoltage].Height, e.Bounds.Height - 2);
            int margin = (e.Bounds.Height - iconHeight) / 2;
            Rectangle src = new Rectangle(e.Bounds.X + margin, e.Bounds.Y + margin, iconHeight, iconHeight);
            // The first slot shows mortality, or else trap triggered. Mortality wins when both
            // flags are set.
            if (sm.MortalityFlag == 1) e.Graphics.DrawImage(liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.Mortality], src);
            else if (sm.TrapTriggeredFlag == 1) e.Graphics.DrawImage(liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.TrapTriggeredFlag], src);
            // The second slot starts one icon plus four margins to the right, 20 pixels in the
            // example above, and holds the low-voltage icon.
            src.Offset(iconHeight + margin * 4, 0);
            if (sm.LowVoltageFlag == 1) e.Graphics.DrawImage(liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.LowVoltage], src);
        }

        private void newIrLV_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            IridiumDataManager.IridiumTxSummary sm = e.Item == null ? null : e.Item.Tag as IridiumDataManager.IridiumTxSummary;
            // The check state is passed to the manager by IMEI, and the header box is repainted to
            // match.
            if (sm != null) irDataManager.UpdateImeiCheck(sm.Imei, e.Item.Checked);
            newIrLV.Invalidate(newIrLVCheckHeaderRect, true);
            // "Current location" is offered only when at least one checked unit has text in the
            // location column.
            newIrCurrentLocationSelected.Enabled = headerIrLocation != null &&
                newIrLV.CheckedItems.Cast<ListViewItem>().Any(item => item.SubItems[headerIrLocation.Index].Text.Length > 0);
            EnableDisableConvertButton();
        }

        private void newIrLV_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the change. Keeping the old value blocks any check change
            // while a conversion runs.
            if (irDataManager.BusyConverting) e.NewValue = e.CurrentValue;
        }

        /// <summary>
        /// The check box header checks or clears every unit; the other headers up to the fix
        /// time sort by their column, a second click reversing the order.
        /// </summary>
        private void newIrLV_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Headers do nothing while converting, or before the manager and the needed columns
            // exist.
            if (irDataManager == null || irDataManager.BusyConverting || headerIrCheck == null || headerIrFixTime == null) return;
            if (e.Column == headerIrCheck.Index)
            {
                // If any row is unchecked, all are checked. If every row is already checked, all
                // are cleared.
                bool check = newIrLV.Items.Cast<ListViewItem>().Any(item => !item.Checked);
                foreach (ListViewItem item in newIrLV.Items) item.Checked = check;
                newIrLV.Invalidate(newIrLVCheckHeaderRect, true);
            }
            else if (e.Column <= headerIrFixTime.Index)
            {
                ColumnHeader sorted = newIrLV.Columns[newIrLVSortColumn];
                // The previously sorted header loses its arrow. Both arrows have the same length
                // as "  △", which relies on the current sort column always carrying one.
                sorted.Text = sorted.Text.Substring(0, sorted.Text.Length - "  △".Length);
                // A second click on the column sorted ascending makes the order descending. Any
                // other click sorts ascending, so a third click on the same column returns to
                // ascending.
                newIrLVSortAscending = !(newIrLVSortAscending && e.Column == newIrLVSortColumn);
                newIrLV.Columns[e.Column].Text += newIrLVSortAscending ? "  △" : "  ▽";
                newIrLVSortColumn = e.Column;
                // The list is then refreshed using the new sort column and direction.
                RefreshIridiumInfo();
            }
        }

        private void newIrLV_MouseMove(object sender, MouseEventArgs e)
        {
            // Only moves beyond the system hover size from the last spot reset the tooltip, so
            // small jitter does not keep restarting it.
            if (Math.Abs(e.X - newIrLVLastHoverPos.X) > SystemInformation.MouseHoverSize.Width || Math.Abs(e.Y - newIrLVLastHoverPos.Y) > SystemInformation.MouseHoverSize.Height)
            {
                newIrLVLastHoverPos = e.Location;
                newIrLVToolTipTimer.Stop();
                tt.SetToolTip(newIrLV, string.Empty);
                // When the pointer is above the first visible row, the hit test uses that row's
                // top edge.
                ListViewHitTestInfo hit = newIrLV.HitTest(e.X, newIrLV.TopItem != null && newIrLV.TopItem.Bounds.Top > e.Y ? newIrLV.TopItem.Bounds.Top : e.Y);
                // The timer starts only over a cell. The current tip has already been cleared and
                // the timer restarted.
                if (hit != null && hit.Item != null && hit.SubItem != null) newIrLVToolTipTimer.Start();
            }
        }

        private void exitButton_Click(object sender, EventArgs e)
        {
            // Closing the main window runs its normal closing handling.
            Close();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            // The help file opens at its table of contents.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
        }

        private void convertChoice_Click(object sender, EventArgs e)
        {
            // The menu choice goes through the same guards as the button.
            convertButton.PerformClick();
        }

        private void exitChoice_Click(object sender, EventArgs e)
        {
            // The menu's Exit closes the main window the same way as the Exit button.
            Close();
        }

        private void reportOptionsChoice_Click(object sender, EventArgs e)
        {
            // Each options choice opens the dialog at its own page.
            ShowOptions(OptionsForm.Page.Reports);
        }

        private void legacyOptionsChoice_Click(object sender, EventArgs e)
        {
            ShowOptions(OptionsForm.Page.DataFormats);
        }

        private void externalSitesOptionsChoice_Click(object sender, EventArgs e)
        {
            ShowOptions(OptionsForm.Page.ExternalSites);
        }

        private void ShowOptions(OptionsForm.Page page)
        {
            // One options dialog is reused until it is disposed, and it is shown modally at the
            // requested page.
            if (optionsForm == null || optionsForm.IsDisposed)
            {
                optionsForm = new OptionsForm();
            }
            optionsForm.ShowDialog(this, page);
        }

        private void downloadDatalogChoice_Click(object sender, EventArgs e)
        {
            // The datalog download window is given callbacks for a successful download and for
            // converting the downloaded file, and it is tracked as unowned.
            DownloadFromUnit download = new DownloadFromUnit(CommType.DownloadDatalog);
            download.HandleSuccessfulDatalogDownload = OnSuccessfulDatalogDownload;
            download.ConvertDownloadedFile = ConvertDownloadedDatalog;
            ShowUnowned(download);
        }

        private void downloadParametersChoice_Click(object sender, EventArgs e)
        {
            // The parameter download window has no callbacks and is only tracked until it closes.
            ShowUnowned(new DownloadFromUnit(CommType.DownloadParameters));
        }

        private void eraseDatalogChoice_Click(object sender, EventArgs e)
        {
            // The erase window is created on first use and later only brought forward.
            if (eraseDatalogForm == null) CreateEraseDatalogForm();
            WindowHelper.ActivateForm(eraseDatalogForm);
        }

        private void checkMagnetChoice_Click(object sender, EventArgs e)
        {
            // The magnet check window is created on first use and later only brought forward.
            if (checkMagnetForm == null) CreateCheckMagnetForm();
            WindowHelper.ActivateForm(checkMagnetForm);
        }

        private void checkTimeOnUnitChoice_Click(object sender, EventArgs e)
        {
            // The time check window is created on first use and later only brought forward.
            if (checkTimeForm == null) CreateCheckTimeForm();
            WindowHelper.ActivateForm(checkTimeForm);
        }

        private void logGlobalstarChoice_Click(object sender, EventArgs e)
        {
            // This window is recreated only after it has been disposed.
            if (logTx1PinForm == null || logTx1PinForm.IsDisposed)
            {
                logTx1PinForm = new LogTx1PinForm();
            }
            WindowHelper.ActivateForm(logTx1PinForm);
        }

        private void ShowUnowned(Form form)
        {
            // Tracked windows are what CloseUnownedForms closes. Each one removes itself from the
            // list when it closes.
            notOwnedForms.Add(form);
            form.FormClosed += (sender, e) => notOwnedForms.Remove(form);
            form.Show();
        }

        private void helpContentsChoice_Click(object sender, EventArgs e)
        {
            // The menu's Contents choice opens the same table of contents as the Help button.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
        }

        private void helpIndexChoice_Click(object sender, EventArgs e)
        {
            // The help file opens at its index.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Index);
        }

        private void helpSearchChoice_Click(object sender, EventArgs e)
        {
            // The help file opens its search page with no search text filled in.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Find, string.Empty);
        }

        private void usbDriverInstallationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The named topic page inside the help file is opened.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Topic, "USB Driver Installation.htm");
        }

        private void helpTscConnectionChoice_Click(object sender, EventArgs e)
        {
            // The named topic page inside the help file is opened.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Topic, "TSC Connection.htm");
        }

        private void helpLicenseChoice_Click(object sender, EventArgs e)
        {
            // The named topic page inside the help file is opened.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Topic, "License.htm");
        }

        private void helpAboutChoice_Click(object sender, EventArgs e)
        {
            // The About window is modal and is disposed as soon as it closes.
            using (AboutForm about = new AboutForm())
            {
                about.ShowDialog(this);
            }
        }
    }
}
