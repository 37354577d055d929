using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zennetia.Tdc.Reports;
using Zennetia.Windows;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The main window's members that its other pieces call: applying a new source, the Convert
    /// and Stop buttons of every source, the menus, and the report error handlers.
    /// </summary>
    public partial class MainForm
    {
        private void OnSourceChanged(SourceDataType oldSourceType, bool fromTab)
        {
            if (oldSourceType == SourceDataType.UplinkFromPort && sourceType != SourceDataType.UplinkFromPort)
            {
                OnSourceChangedFromLiveUplink();
            }
            switch (sourceType)
            {
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                    lastArgosSourceType = sourceType;
                    MinimumSize = argosMinSize;
                    sourceBox_SizeChanged(sourceBox, EventArgs.Empty);
                    break;
                case SourceDataType.DatalogFromFile:
                    datalogRecordSet = BuildDatalogRecordSet();
                    datalogParameters = new List<PttParameters>();
                    datalogSourceTB_SizeChanged(datalogSourceTB, EventArgs.Empty);
                    UpdateDatalogUnit();
                    UpdateTpfComboItems();
                    SetDefaultTpfComboSelection();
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
                        OnSourceChangedFromLiveUplink();
                    }
                    OnSourceChangedToLiveUplink();
                    MinimumSize = liveUplinkMinSize;
                    break;
                case SourceDataType.Recon:
                    MinimumSize = reconMinSize;
                    RefreshGlobalstarInfo();
                    break;
                case SourceDataType.IridiumNew:
                    MinimumSize = reconMinSize;
                    RefreshIridiumInfo();
                    break;
            }
            EnableDisableConvertButton();
        }

        private void EnableDisableConvertButton()
        {
            bool enabled;
            switch (sourceType)
            {
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                    enabled = pttsView.CheckedItems.Count > 0 && (sourceType == SourceDataType.ArgosFromFolder ? argosDir.Length > 0
                        : (sourceType == SourceDataType.ArgosFromFiles ? argosFileList : uplinkFileList).Count > 0);
                    break;
                case SourceDataType.DatalogFromFile:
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
            view.Items.Clear();
            foreach (PttParameters ps in AppSettings.AllPttParameters.RetrieveAllActive(type))
            {
                ListViewItem item = new ListViewItem(new string[view.Columns.Count]);
                item.SubItems[idColumn.Index].Text = MyTransmitters.BuildTxIdFromActiveParameters(ps);
                item.Tag = ps;
                view.Items.Add(item);
                item.Checked = ps.DecodingStatus == DecodingState.ActiveAndDecode;
            }
            EnableDisableConvertButton();
        }

        private void InitIridiumDataManager()
        {
            iridiumSorter = SortIridiumTxSummary;
            irDataManager = new IridiumDataManager(this, RefreshIridiumInfo);
            bool configured = irDataManager.Username.Length > 0;
            newIrDownloadAccount.Text = configured ? irDataManager.Username : "Click Here to Configure";
            newIrReportLabel.Enabled = configured;
            newIrReportData.Enabled = configured;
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
            foreach (Form form in OwnedForms)
            {
                form.Close();
            }
            return OwnedForms.All(form => form.IsDisposed || !form.Visible);
        }

        private bool CloseUnownedForms()
        {
            foreach (Form form in notOwnedForms.ToArray())
            {
                form.Close();
                if (form.IsDisposed || !form.Visible)
                {
                    notOwnedForms.Remove(form);
                }
            }
            return notOwnedForms.Count == 0;
        }

        private void PttParametersAdded(object sender, PttParameters parameters)
        {
            ReloadTransmitterViews();
        }

        private void PttParametersChanged(object sender, PttParameters parameters)
        {
            ReloadTransmitterViews();
        }

        private void PttParametersDeleting(object sender, PttParameters parameters)
        {
            datalogParameters?.Remove(parameters);
        }

        private void PttParametersDeleted(object sender, PttParameters parameters)
        {
            ReloadTransmitterViews();
        }

        private void ReloadTransmitterViews()
        {
            if (BusyConvertingData)
            {
                return;
            }
            LoadPttView();
            LoadGsView();
            LoadIridiumView();
            if (sourceType == SourceDataType.DatalogFromFile && datalogRecordSet != null)
            {
                UpdateTpfComboItems();
            }
        }

        private void PttComments_CommentChanged(object sender, string ctn)
        {
            UpdateDatalogUnit();
            UpdateSstUnit();
            LoadPttView();
            LoadGsView();
            LoadIridiumView();
        }

        private void datalogSourceTB_SizeChanged(object sender, EventArgs e)
        {
            datalogSourceTB.Text = DatalogFile.Length > 0 ? ShellHelper.CompactPath(DatalogFile, datalogSourceTB) : string.Empty;
        }

        private void gsSourceTB_SizeChanged(object sender, EventArgs e)
        {
            if (sourceType == SourceDataType.GlobalstarFolder)
                gsSourceTB.Text = SOURCENAME_GLOBALSTAR_FOLDER + ShellHelper.CompactPath(globalstarDir, gsSourceTB, SOURCENAME_GLOBALSTAR_FOLDER);
            else if (sourceType == SourceDataType.GlobalstarFiles && globalstarFileList.Count == 1)
                gsSourceTB.Text = SOURCENAME_GLOBALSTAR_FILE + ShellHelper.CompactPath(globalstarFileList[0], gsSourceTB, SOURCENAME_GLOBALSTAR_FILE);
        }

        private void iridiumSourceTB_SizeChanged(object sender, EventArgs e)
        {
            if (sourceType == SourceDataType.IridiumFolder)
                iridiumSourceTB.Text = SOURCENAME_IRIDIUM_FOLDER + ShellHelper.CompactPath(iridiumDir, iridiumSourceTB, SOURCENAME_IRIDIUM_FOLDER);
            else if (sourceType == SourceDataType.IridiumFiles && iridiumFileList.Count == 1)
                iridiumSourceTB.Text = SOURCENAME_IRIDIUM_FILE + ShellHelper.CompactPath(iridiumFileList[0], iridiumSourceTB, SOURCENAME_IRIDIUM_FILE);
        }

        private void OnInaccessibleSourceFiles(string[] files)
        {
            MessageBox.Show(this, "TDC could not read the following files:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, files),
                "Zennetia Data Converter - Files Inaccessible", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void OnEphemerisDownloadFailure(object worker, bool isConnectedToInternet)
        {
            OnLiveUplinkEphemerisDownloadFailure(worker, isConnectedToInternet);
        }

        private void HandleWrongDataSourceAppendError(Report report, string[] files)
        {
            dataSourceAppendErrorsFileList.AddRange(files);
        }

        private void HandleGenericAppendError(Report report, string[] files)
        {
            genericAppendErrorsFileList.AddRange(files);
        }

        private void HandleAppendReadError(Report report, string[] files)
        {
            genericAppendErrorsFileList.AddRange(files);
        }

        private void DisplayAllAppendErrors()
        {
            if (dataSourceAppendErrorsFileList.Count > 0)
            {
                MessageBox.Show(this, "These reports hold data from another source, so nothing was appended to them:" + Environment.NewLine + Environment.NewLine +
                    string.Join(Environment.NewLine, dataSourceAppendErrorsFileList.Distinct()), "Zennetia Data Converter - Append Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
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
            MessageBox.Show(this, "TDC could not write the factory report:" + Environment.NewLine + Environment.NewLine + factoryReportFile,
                "Zennetia Data Converter - Factory Report Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void HandleReportFailure(Report report, Report.WriteResult result)
        {
            MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "TDC could not write the report ({0}) to:{1}{1}{2}", result, Environment.NewLine, AppSettings.ReportDestDir),
                "Zennetia Data Converter - Report Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void convertButton_Click(object sender, EventArgs e)
        {
            if (!convertButton.Enabled || BusyConvertingData)
            {
                return;
            }
            switch (sourceType)
            {
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                    preparingToConvertFlag = true;
                    RecordCurrentPttSelections();
                    InitPttResultsColumn();
                    decoders = new List<MsgDecoder>();
                    nextDecoderIndex = 0;
                    unitCountFromDisposedDecoders = 0;
                    editPttsButton.Enabled = false;
                    changeSourceButton.Enabled = false;
                    downloadArgosWebServicesLink.Enabled = false;
                    awsPicture.Enabled = false;
                    optionsMenu.Enabled = false;
                    argosStatusTB.Visible = true;
                    ShowStopButton();
                    if (sourceType == SourceDataType.UplinkFromFiles) StartBuildingUplinkMessageSet();
                    else StartBuildingArgosDataSet();
                    break;
                case SourceDataType.DatalogFromFile:
                    StartDatalogConversion();
                    break;
                case SourceDataType.SstFromFile:
                    sstDecoder = new DatalogDecoder(SstFile, null, Authorization.AuthorizationLevel);
                    sstDecoder.HandleNoRecords = SstOnNoRecords;
                    sstDecoder.HandleDecodeFailure = SstOnDecodeFailure;
                    sstDecoder.HandleUnauthorizedModel = SstOnUnauthorizedModel;
                    sstDecoder.ReportProgress = SstDecodeUpdateProgress;
                    sstDecoder.HandleDecodeCompletion = SstOnDecodeCompletion;
                    sstResultsBox.Text = "Converting...";
                    sstResultsBox.GeneratedFiles = null;
                    optionsMenu.Enabled = false;
                    ShowStopButton();
                    sstDecoder.Start(this);
                    break;
                case SourceDataType.UplinkFromPort:
                    ShowStopButton();
                    StartLiveUplinkDecoder(AppSettings.AllPttParameters.RetrieveAllActive(TxParametersType.Argos));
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
                    iMessageRecordsCreator?.Dispose();
                    iMessageRecordsCreator = null;
                    if (decoders != null)
                    {
                        foreach (MsgDecoder decoder in decoders) decoder.AbortAsync();
                        decoders.Clear();
                    }
                    preparingToConvertFlag = false;
                    OnArgosDecodingStopped();
                    break;
                case SourceDataType.DatalogFromFile:
                    OnDatalogConversionFinished();
                    break;
                case SourceDataType.SstFromFile:
                    OnSstConversionFinished();
                    break;
                case SourceDataType.UplinkFromPort:
                    OnLiveUplinkStop();
                    break;
                case SourceDataType.Recon:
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
            convertChoice.Enabled = false;
        }

        private void StartDatalogConversion()
        {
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
            string decodedFile = datalogDecoder == null ? string.Empty : datalogDecoder.GetDecodedFile();
            if (decodedFile.Length == 0)
            {
                if (datalogDecoder != null) datalogResultsBox.Text = "Error: Could not convert datalog.";
                OnDatalogConversionFinished();
                return;
            }
            datalogSpyglassReport = string.Empty;
            string comment = AppSettings.TransmitterComments[datalogDecoder.Ctn];
            datalogReport = Report.CreateDatalogReport(datalogDecoder.Ctn, string.Empty, comment, DatalogFile, AppSettings.GpsDirectionFormat,
                AppSettings.GpsUTMDatumType, AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns, AppSettings.DiscardSensorData,
                AppSettings.LimitRows65K, true, AppSettings.ShowGoogleEarthLocationNames, Authorization.IsFactoryUser && AppSettings.ShowEventColumns, this);
            if (AppSettings.ReportFileMode == ReportFileMode.AppendDataToFile)
            {
                datalogReport.HandleDifferentDataSource = HandleWrongDataSourceAppendError;
                datalogReport.HandleIncompleteOrInvalidReport = HandleGenericAppendError;
                datalogReport.HandleReadError = HandleAppendReadError;
            }
            datalogReport.AddResolutionAndRange(decoder.ResolutionAndRange);
            datalogResultsBox.Text = "Creating report...";
            UpdateProgressBar(datalogProgressBar, 95, 100);
            datalogReport.BeginAddRecordSetFromFile(decodedFile, OnDatalogReportAddRecordsCompleted, this);
        }

        private void OnDatalogReportAddRecordsCompleted(Report report, IAsyncResult asyncResult)
        {
            report.EndAddRecordSetFromFile(asyncResult);
            if (report == datalogReport)
            {
                datalogResultsBox.Text = "Writing report to disk...";
                report.BeginWriteToDisk(AppSettings.ReportDestDir, AppSettings.ReportFileMode, OnDatalogReportsCompleted, this);
            }
        }

        private void OnDatalogReportsCompleted(Report report, IAsyncResult asyncResult)
        {
            if (report != datalogReport)
            {
                return;
            }
            Report.WriteResult result = report.EndWriteToDisk(asyncResult);
            if (result == Report.WriteResult.Ok)
            {
                datalogResultsBox.Text = "Report" + (report.GenericFileNames.Length == 1 ? ": " : "s: ") + string.Join(", ", report.GenericFileNames.Select(Path.GetFileName));
                datalogResultsBox.GeneratedFiles = report.GeneratedFiles;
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
                datalogResultsBox.Text = "Append report failed";
            }
            else
            {
                HandleReportFailure(report, result);
                datalogResultsBox.Text = "Report failed";
            }
            UpdateProgressBar(datalogProgressBar, 100, 100);
            datalogReport = null;
            OnDatalogConversionFinished();
        }

        private void OnDatalogConversionFinished()
        {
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
            string folder = AppSettings.ReportDestDir;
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
            EnableDisableConvertButton();
        }

        private void StartIridiumWebConversion()
        {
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

        private void exitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
        }

        private void convertChoice_Click(object sender, EventArgs e)
        {
            convertButton.PerformClick();
        }

        private void exitChoice_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void reportOptionsChoice_Click(object sender, EventArgs e)
        {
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
            if (optionsForm == null || optionsForm.IsDisposed)
            {
                optionsForm = new OptionsForm();
            }
            optionsForm.ShowDialog(this, page);
        }

        private void downloadDatalogChoice_Click(object sender, EventArgs e)
        {
            DownloadFromUnit download = new DownloadFromUnit(CommType.DownloadDatalog);
            download.HandleSuccessfulDatalogDownload = OnSuccessfulDatalogDownload;
            download.ConvertDownloadedFile = ConvertDownloadedDatalog;
            ShowUnowned(download);
        }

        private void downloadParametersChoice_Click(object sender, EventArgs e)
        {
            ShowUnowned(new DownloadFromUnit(CommType.DownloadParameters));
        }

        private void eraseDatalogChoice_Click(object sender, EventArgs e)
        {
            if (eraseDatalogForm == null) CreateEraseDatalogForm();
            WindowHelper.ActivateForm(eraseDatalogForm);
        }

        private void checkMagnetChoice_Click(object sender, EventArgs e)
        {
            if (checkMagnetForm == null) CreateCheckMagnetForm();
            WindowHelper.ActivateForm(checkMagnetForm);
        }

        private void checkTimeOnUnitChoice_Click(object sender, EventArgs e)
        {
            if (checkTimeForm == null) CreateCheckTimeForm();
            WindowHelper.ActivateForm(checkTimeForm);
        }

        private void logGlobalstarChoice_Click(object sender, EventArgs e)
        {
            if (logTx1PinForm == null || logTx1PinForm.IsDisposed)
            {
                logTx1PinForm = new LogTx1PinForm();
            }
            WindowHelper.ActivateForm(logTx1PinForm);
        }

        private void ShowUnowned(Form form)
        {
            notOwnedForms.Add(form);
            form.FormClosed += (sender, e) => notOwnedForms.Remove(form);
            form.Show();
        }

        private void helpContentsChoice_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
        }

        private void helpIndexChoice_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Index);
        }

        private void helpSearchChoice_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Find, string.Empty);
        }

        private void usbDriverInstallationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.Topic, "USB Driver Installation.htm");
        }

        private void helpAboutChoice_Click(object sender, EventArgs e)
        {
            using (AboutForm about = new AboutForm())
            {
                about.ShowDialog(this);
            }
        }
    }
}
