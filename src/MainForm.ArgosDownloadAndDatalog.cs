/*
 * Runs the Argos and datalog sides of the main form: it advances a queue of Argos message
 * decoders, reports their progress in the transmitter list, and on the last completion moves
 * source files and restores the idle controls. Downloads from the Argos window or from a unit come
 * back through callbacks that either reuse the current source or switch to the new one, then press
 * Convert. For datalogs, the DatalogFile setter enables the panels, UpdateTpfComboItems builds the
 * parameter combo whose layout the selection handlers index into, and datalogTpf holds the chosen
 * parameter file, or null for none or from-unit. The shared waitingForModalResponse flag is set
 * before each modal prompt and cleared after, so a second prompt is skipped rather than stacked.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using Zennetia;
using Zennetia.Tpp;
using Zennetia.Windows;
using Newtonsoft.Json;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The GUI representing the "main form" in the Zennetia Data Converter
    /// application.
    /// </summary>
    public partial class MainForm : Form
    {
        #region Events set colors and beeps

        /// <summary>
        /// Shows a modal warning owned by the main form that names the CTN, the unit's new decimal
        /// Argos ID, the old ID passed in, and only the file name (not the full path) of the
        /// parameter file holding the active parameters.
        /// </summary>
        private void ReportChangedArgosIdTrouble(TppSession.ArgosUnitAttributes unit, string oldId, FileInfo tpf)
        {
            string message =
                "Zennetia Data Converter cannot convert data from the following" + Environment.NewLine +
                "transmitter because its active conversion parameters specify a" + Environment.NewLine +
                "new Argos ID that is already in use on another transmitter." + Environment.NewLine +
                Environment.NewLine +
                "CTN " + unit.Ctn +
                " (new Argos ID " + unit.DecimalId +
                ", old Argos ID " + oldId +
                ")" + Environment.NewLine +
                Environment.NewLine +
                "The active converting parameters come from \"" + tpf.Name + "\"";
            MessageBox.Show(
                this, message,
                "Zennetia Data Converter - Parameters Deactivated",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// When the ArgosMsgDecoder finishes converting data,
        /// this method runs.
        /// </summary>
        // This method is called either on the calling thread or in response to a windows message
        private void ArgosDecodeFinished(MsgDecoder msgDecoder)
        {
            // A decoder that is no longer in the queue is ignored here, but it is still disposed
            // at the end of the method.
            if (decoders.Contains(msgDecoder))
            {
                // When a decoder reports that it processed no data, the pending move list is
                // emptied, so no source files are moved once the queue finishes.
                if (!msgDecoder.DataProcessedFlag)
                    moveFileList.Clear();

                // nextDecoderIndex points at the first queued decoder that has not yet started.
                // The next one is started before the finished one is removed, so the queue never
                // goes idle between decoders.
                if (nextDecoderIndex < decoders.Count)
                {
                    //Start the next one in the queue
                    System.Console.WriteLine("Starting next decoder...");
                    decoders[nextDecoderIndex++].Start(this);
                }

                // A count of one means the finished decoder is the only entry left, because a
                // decoder started just above would still be in the list and raise the count.
                if (decoders.Count == 1)
                {
                    DisplayAllAppendErrors();

                    decoders.Clear();
                    nextDecoderIndex = 0;

                    // Files are moved only when the setting is on, the destination folder exists
                    // and a move list is present. Otherwise finalization goes straight to
                    // restoring the controls.
                    if (AppSettings.MoveSourceFiles && Directory.Exists(AppSettings.MoveSourceFilesDest) && moveFileList != null)
                    {
                        string path;
                        int k = 0;
                        StringBuilder notMovedList = new StringBuilder();
                        // k advances only when a move fails, because a successful RemoveAt shifts
                        // the next file into slot k. Example: [a, b, c] where b fails: a moves and
                        // the list becomes [b, c]; b fails and k becomes 1; c moves and the list
                        // becomes [b]; the loop stops with only b left.
                        while (k < moveFileList.Count)
                        {
                            string file = moveFileList[k];
                            // The file keeps its name in the destination folder. File.Move throws
                            // if a file with that name already exists there, and the catch below
                            // records that file as not moved.
                            path = Path.Combine(AppSettings.MoveSourceFilesDest, Path.GetFileName(file));
                            try
                            {
                                File.Move(file, path);
                                moveFileList.RemoveAt(k);
                            }
                            catch
                            {
                                notMovedList.AppendLine(file);
                                k++;
                            }
                        }
                        // After the loop the list holds exactly the files that could not be moved,
                        // which are the same ones listed in notMovedList.
                        if (moveFileList.Count > 0)
                        {
                            // The format arguments are: {0} the plural "s", {1} a newline, {2} the
                            // failed paths, {3} the article "a " for a single file, and {4} "its"
                            // or "their".
                            bool single = (moveFileList.Count == 1);
                            MessageBox.Show(
                                this,
                                string.Format(CultureInfo.InvariantCulture,
                                    "TDC failed to move the following source file{0} to the \"Old Source Data\" folder:{1}{1}{2}{1}There may already be {3}file{0} in that folder with the same name{0},{1}or TDC might not have proper permissions to move the file{0} from{1}{4} current location to the \"Old Source Data\" folder.",
                                    single ? string.Empty : "s",
                                    Environment.NewLine,
                                    notMovedList.ToString(),
                                    single ? "a " : string.Empty,
                                    single ? "its" : "their"
                                ),
                                "Zennetia Data Converter - Unable to Move File" + (single ? string.Empty : "s"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    // The idle controls are restored, and the flag is set after them, only when
                    // the whole queue has finished.
                    OnArgosDecodingStopped();
                    argosOrUplinkFilesProcessedFlag = true;
                }
                else
                {
                    // The converted count of the removed decoder is kept so that
                    // ReportArgosProgress still counts its units once it leaves the list.
                    unitCountFromDisposedDecoders += msgDecoder.UnitsConverted;
                    decoders.Remove(msgDecoder);
                    // Decoders are started in list order, so the finished one sits below
                    // nextDecoderIndex. Removing it shifts the unstarted entries down by one, and
                    // the index must follow.
                    nextDecoderIndex--;
                }
            }
            // Every decoder passed in is disposed, whether it was handled above or ignored.
            msgDecoder.Dispose();
        }

        // This method is called either on the calling thread or in response to a windows message
        private void ReportArgosProgress(MsgDecoder msgDecoder, string decimalId, string progress, GeneratedFile[] reportList)
        {
            // Progress from decoders that have already left the queue is dropped.
            if (decoders.Contains(msgDecoder))
            {
                // The parameters are looked up by decimal Argos ID to find the matching list row.
                // If no row matches, neither the row nor the status text changes.
                PttParameters pttParameters = AppSettings.AllPttParameters.RetrieveArgosDecoding(decimalId);
                ListViewItem item = FindPttItem(pttParameters);

                if (item != null)
                {
                    // Update the corresponding results cell

                    item.SubItems[resultsColumn.Index].Text = progress;
                    // The Tag on the results cell keeps the list of generated files for that
                    // transmitter, next to the progress text.
                    item.SubItems[resultsColumn.Index].Tag = reportList;
                    item.SubItems[resultsColumn.Index].ForeColor = SystemColors.WindowText;

                    // Units from removed decoders count both as converted and as part of the
                    // total. Each live decoder adds its UnitsConverted to the done count and its
                    // number of selected IDs to the total.
                    int totalUnits = unitCountFromDisposedDecoders;
                    int unitNum = unitCountFromDisposedDecoders;
                    foreach (MsgDecoder decoder in decoders)
                    {
                        unitNum += decoder.UnitsConverted;
                        totalUnits += decoder.SelectedIDs.Length;
                    }
                    // The done count is raised by one to name the unit that is now being
                    // converted, but never beyond the total. Example: 3 units from removed
                    // decoders and a live decoder with 5 selected and 2 converted gives unitNum 5
                    // of 8, shown as unit 6 of 8.
                    if (unitNum < totalUnits)
                        unitNum++;

                    argosStatusTB.Text = string.Format(CultureInfo.InvariantCulture,
                        "Converting data for unit {0} of {1} (Ctn: {2}) ...", unitNum, totalUnits, pttParameters.Ctn);
                }
            }
        }
        #endregion

        #region Start, Stop and Event Handlers for the Zennetia.Argos.MsgDecoder
        /// <summary>
        /// Puts the form back in its idle state after the Argos queue finishes: Convert is shown
        /// and Stop is hidden, the editing, source, download and options controls are enabled
        /// again, focus goes to the source button, and the status text is hidden.
        /// </summary>
        private void OnArgosDecodingStopped()
        {
            //Visibility/Enabled stuff
            EnableDisableConvertButton();

            convertButton.Show();
            stopButton.Hide();

            editPttsButton.Enabled = true;
            changeSourceButton.Enabled = true;

            downloadArgosWebServicesLink.Enabled = true;
            awsPicture.Enabled = true;

            changeSourceButton.Focus();

            optionsMenu.Enabled = true;
            argosStatusTB.Visible = false;
        }
        #endregion

        #region Service Tools

        /// <summary>
        /// Keeps a single transmitter window. The field is non-null while the window is open, so a
        /// second request only brings the open window to the front.
        /// </summary>
        void ShowMyPttsForm()
        {
            if (myPttsForm == null)
            {
                myPttsForm = new MyTransmitters(TxParametersType.Argos);
                myPttsForm.Icon = Icon;
                // The window is registered as owned by the main form, so it stays with it. The
                // Closed handler reverses this.
                AddOwnedForm(myPttsForm);
                myPttsForm.FormClosed += myPttsForm_Closed;
                myPttsForm.Show();
            }
            else
            {
                WindowHelper.ActivateForm(myPttsForm);
            }
        }

        /// <summary>
        /// Clearing the field lets the next ShowMyPttsForm call create a new window instead of
        /// activating one that has been closed.
        /// </summary>
        private void myPttsForm_Closed(Object sender, EventArgs e)
        {
            RemoveOwnedForm(myPttsForm);
            myPttsForm = null;
        }

        private void myPttsButton_Click(Object sender, EventArgs e)
        {
            ShowMyPttsForm();
        }
        #endregion

        #region Download from Argos!

        //Prepares the main form to convert the data downloaded from Argos
        void ConvertDownloadedArgosData(DownloadFromArgosForm argosWindow, string folder, string[] fileList, string[] argosIdList)
        {
            // callConverter ends up true only when the download matches the current selection, in
            // which case the source settings are left alone.
            bool callConverter = false;
            // A folder download matches when the source is a folder and the paths are equal,
            // ignoring case.
            if (folder.Length > 0 && sourceType == SourceDataType.ArgosFromFolder
                && string.Compare(argosDir, folder, StringComparison.OrdinalIgnoreCase) == 0)
            {
                callConverter = true;
            }
            else if (fileList.Length > 0 && sourceType == SourceDataType.ArgosFromFiles
                && fileList.Length == argosFileList.Count)
            {
                // Files selected here should match those that are already selected
                callConverter = true;
                foreach (string file in fileList)
                {
                    bool found = false;
                    foreach (string testFile in argosFileList)
                    {
                        if (string.Compare(file, testFile, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        callConverter = false;
                        break;
                    }
                }
            }

            // While a conversion is running, a matching download only brings the form forward. A
            // different download produces a warning instead of changing the source mid-conversion.
            if (BusyConvertingData)
            {
                if (callConverter)
                {
                    WindowHelper.ActivateForm(this);
                }
                else
                {
                    // The flag keeps a second warning from opening while one is already on screen.
                    // It is cleared once the message box returns.
                    if (!waitingForModalResponse)
                    {
                        waitingForModalResponse = true;
                        string message;
                        // The message depends on what was downloaded: a folder names the folder, a
                        // single file names that file, and anything else gets a general message
                        // about the Argos files.
                        if (folder.Length > 0)
                        {
                            message =
                                string.Format(CultureInfo.InvariantCulture,
                                    "TDC is in the middle of another data conversion{0}"
                                    + "and cannot convert data in the following folder{0}"
                                    + "at this time:{0}"
                                    + "\"{1}\"{0}{0}"
                                    + "Please wait until TDC finishes the current data{0}"
                                    + "conversion and try again.",
                                    Environment.NewLine, folder);
                        }
                        else if (fileList.Length == 1)
                        {
                            message =
                                string.Format(CultureInfo.InvariantCulture,
                                    "TDC is in the middle of another data conversion{0}"
                                    + "and cannot convert the following file at this time:{0}"
                                    + "\"{1}\"{0}{0}"
                                    + "Please wait until TDC finishes the current data{0}"
                                    + "conversion and try again.",
                                    Environment.NewLine, fileList[0]);
                        }
                        else
                        {
                            message =
                                string.Format(CultureInfo.InvariantCulture,
                                    "TDC is in the middle of another data conversion{0}"
                                    + "and cannot convert the Argos files at this time.{0}{0}"
                                    + "Please wait until TDC finishes the current data{0}"
                                    + "conversion and try again.",
                                    Environment.NewLine, fileList[0]);
                        }
                        MessageBox.Show(
                            this, message,
                            "Zennetia Data Converter - Busy Converting",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        waitingForModalResponse = false;
                    }
                }
            }
            else
            {
                if (!callConverter)
                {
                    // This is a change: Set up SourceType to reflect class data
                    if (folder.Length > 0)
                    {
                        sourceType = SourceDataType.ArgosFromFolder;
                        lastArgosSourceType = SourceDataType.ArgosFromFolder;
                        argosDir = folder;
                    }
                    else
                    {
                        sourceType = SourceDataType.ArgosFromFiles;
                        lastArgosSourceType = SourceDataType.ArgosFromFiles;
                        // The directory of the first file is saved as the files source folder, and
                        // the current file list is replaced with the downloaded one.
                        AppSettings.ArgosFilesSourceDir = Path.GetDirectoryName(fileList[0]);
                        argosFileList.Clear();
                        argosFileList.AddRange(fileList);
                    }
                }
                sourceTabControl.SelectedTab = argosAndUplinkTab;
                // OnSourceChanged runs with the source type just set, or with the unchanged one
                // when the download matched.
                OnSourceChanged(sourceType, false);

                WindowHelper.ActivateForm(this);

                // Make sure the relevant CTNs are checked (selected)
                foreach (string argosId in argosIdList)
                {
                    PttParameters ap = AppSettings.AllPttParameters.RetrieveArgosActiveNoDecode(argosId);
                    if (ap != null)
                    {
                        ListViewItem item = FindPttItem(ap);
                        if (item != null)
                        {
                            ap.DecodingStatus = DecodingState.ActiveAndDecode;
                            item.Checked = true;
                        }
                    }
                }

                // Conversion is started through the Convert button only when at least one
                // transmitter is checked. Otherwise the user gets a warning instead.
                if (pttsView.CheckedIndices.Count == 0)
                {
                    MessageBox.Show(
                        this,
                        "No transmitters are currently selected for conversion.",
                        "Zennetia Data Converter - No transmitters selected",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    convertButton.PerformClick();
                }

            }

        }

        /// <summary>
        /// Keeps a single Argos download window and passes it ConvertDownloadedArgosData as its
        /// callback. It is kept in notOwnedForms rather than as an owned form, and the Closed
        /// handler clears both.
        /// </summary>
        void ShowDownloadFromArgosForm()
        {
            if (downloadFromArgosForm == null)
            {
                downloadFromArgosForm = new DownloadFromArgosForm(ConvertDownloadedArgosData);
                downloadFromArgosForm.Icon = Icon;
                notOwnedForms.Add(downloadFromArgosForm);
                downloadFromArgosForm.FormClosed += downloadFromArgosForm_Closed;
                downloadFromArgosForm.Show();
            }
            else
            {
                WindowHelper.ActivateForm(downloadFromArgosForm);
            }
        }

        private void downloadFromArgosForm_Closed(Object sender, EventArgs e)
        {
            notOwnedForms.Remove(downloadFromArgosForm);
            downloadFromArgosForm = null;
        }

        /// <summary>
        /// The link and the picture both open the same download window.
        /// </summary>
        private void downloadArgosWebServicesLink_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowDownloadFromArgosForm();
        }

        private void awsPicture_Click(Object sender, EventArgs e)
        {
            ShowDownloadFromArgosForm();
        }
        #endregion

        #region Datalog-downloading, Event-handling and Converting Area

        /// <summary>
        /// The setter enables the CTN, parameter-file and results panels only for a non-empty path.
        /// Callers read DatalogFile.Length, so they expect the field to be non-null.
        /// </summary>
        private String DatalogFile
        {
            get { return datalogFile; }
            set { datalogFile = value;
                bool enabled = (datalogFile != null && datalogFile.Length > 0);
                ctnPanel.Enabled = enabled;
                tpfPanel.Enabled = enabled;
                datalogResultsPanel.Enabled = enabled;
            }
        }
        #region UpdateTserialUnit, etc.

        /// <summary>
        /// Updates the ctnBox with the datalog's CTN and the unit's comment
        /// </summary>
        private void UpdateDatalogUnit()
        {
            // With no record set or an empty CTN, the box is cleared.
            string ctnReport = string.Empty;
            if (datalogRecordSet != null && datalogRecordSet.Ctn.Length > 0)
            {
                // The transmitter comment stored for the CTN is used first. The spread-spectrum
                // unit comment is used only when that one is empty.
                string comment = AppSettings.TransmitterComments[datalogRecordSet.Ctn];
                if (comment.Length == 0)
                {
                    int ss = Array.IndexOf<string>(AppSettings.AllSpreadSpectrumUnits.Ctns, datalogRecordSet.Ctn);
                    if (ss >= 0)
                        comment = AppSettings.AllSpreadSpectrumUnits[ss].Comment;
                }
                // Without a comment the box shows "CTN: x". With one, the comment is shortened to
                // fit ctnBox with room left for the " (CTN: x)" suffix, and the suffix is then
                // appended.
                if (comment.Length == 0)
                {
                    ctnReport = string.Format(CultureInfo.InvariantCulture, "CTN: {0}", datalogRecordSet.Ctn);
                }
                else
                {
                    ctnReport = string.Format(CultureInfo.InvariantCulture, " (CTN: {0})", datalogRecordSet.Ctn);
                    ctnReport = ShellHelper.CompactString(comment, ctnBox, ctnReport) + ctnReport;
                }

            }
            ctnBox.Text = ctnReport;
        }

        #endregion


        /// <summary>
        /// The CTN text is rebuilt on resize only when a comment exists, because only the shortened
        /// comment depends on the box width. The lookup order is the same as in UpdateDatalogUnit.
        /// </summary>
        private void datalogUnitBox_SizeChanged(object sender, EventArgs e)
        {
            if (datalogRecordSet != null)
            {
                if (AppSettings.TransmitterComments[datalogRecordSet.Ctn].Length > 0)
                {
                    UpdateDatalogUnit();
                }
                else
                {
                    int ss = Array.IndexOf<string>(AppSettings.AllSpreadSpectrumUnits.Ctns, datalogRecordSet.Ctn);
                    if (ss >= 0 && AppSettings.AllSpreadSpectrumUnits[ss].Comment.Length > 0)
                    {
                        UpdateDatalogUnit();
                    }
                }
            }
        }

        #region UpdateTpfCombo, etc.
        /// <summary>
        /// Shortens the chosen parameter file path to the combo width, leaving room for the
        /// load-date suffix, and replaces the text of the selected entry. It needs a valid
        /// SelectedIndex whenever datalogTpf is set.
        /// </summary>
        private void UpdateTpfComboText()
        {
            if (datalogTpf != null)
            {
                string tpfReport = ShellHelper.CompactPath(datalogTpf, tpfCombo, datalogLoadTimeString)
                    + datalogLoadTimeString;
                tpfCombo.Items[tpfCombo.SelectedIndex] = tpfReport;
            }
            return;
        }
        /// <summary>
        /// Rebuilds the combo in a fixed order: SELECT (unless AutoOnly), FROM_UNIT (unless
        /// ManualOnly), then, unless AutoOnly, the stored parameters for this CTN, the parameters
        /// found by search, and FIND_ADDITIONAL last. The index arithmetic below relies on this
        /// order.
        /// </summary>
        private void UpdateTpfComboItems()
        {
            // The previous selection text is kept so that the same entry can be selected again by
            // text after the rebuild.
            string prevItem = (string)tpfCombo.SelectedItem;
            tpfCombo.Items.Clear();

            if (datalogRecordSet.ConversionOption != DatalogConversionOption.AutoOnly)
                tpfCombo.Items.Add(TPFCOMBO_SELECT);
            if (datalogRecordSet.ConversionOption != DatalogConversionOption.ManualOnly)
                tpfCombo.Items.Add(TPFCOMBO_FROM_UNIT);
            if (datalogRecordSet.ConversionOption != DatalogConversionOption.AutoOnly)
            {
                PttParameters[] parms = AppSettings.SelectPttParameters(TxParametersType.Argos, "Ctn", datalogRecordSet.Ctn);
                string tpfReport;
                string from;
                for (int k = 0; k < parms.Length; k++)
                {
                    from = FormatParametersLoadedString(parms[k]);
                    tpfReport = ShellHelper.CompactPath(parms[k].TpfName, tpfCombo, from) + from;
                    tpfCombo.Items.Add(tpfReport);
                }
                foreach (PttParameters entry in datalogParameters)
                {
                    from = FormatParametersLoadedString(entry);
                    tpfReport = ShellHelper.CompactPath(entry.TpfName, tpfCombo, from) + from;
                    tpfCombo.Items.Add(tpfReport);
                }
                tpfCombo.Items.Add(TPFCOMBO_FIND_ADDITIONAL);

                if (datalogTpf != null)
                {
                    int k = 0;
                    for (k = 0; k < parms.Length; k++)
                    {
                        if (parms[k].TpfName == datalogTpf)
                            break;
                    }
                    if (k < parms.Length)
                    {
                        // The offset counts SELECT plus FROM_UNIT when the option is AutoOrManual
                        // (Convert.ToInt32 of a bool gives 1 or 0). Example: with AutoOrManual and
                        // a match at parms[2], the index is 2+1+1=4.
                        tpfCombo.SelectedIndex = k + 1 + Convert.ToInt32(datalogRecordSet.ConversionOption == DatalogConversionOption.AutoOrManual);
                        datalogLoadTimeString = FormatParametersLoadedString(parms[k]);
                    }
                    else
                    {
                        for (k = 0; k < datalogParameters.Count; k++)
                        {
                            if (datalogParameters[k].TpfName == datalogTpf)
                                break;
                        }
                        if (k < datalogParameters.Count)
                        {
                            // Searched entries follow the stored ones. Example: with ManualOnly, 3
                            // stored parameters and a match at datalogParameters[1], the index is
                            // 1+1+3+0=5.
                            tpfCombo.SelectedIndex = k + 1 + parms.Length + Convert.ToInt32(datalogRecordSet.ConversionOption == DatalogConversionOption.AutoOrManual);
                            datalogLoadTimeString = FormatParametersLoadedString(datalogParameters[k]);
                        }
                        else
                        {
                            // A chosen file that is no longer listed is dropped, the first entry
                            // is selected, and the Convert button is re-evaluated.
                            tpfCombo.SelectedIndex = 0;
                            datalogTpf = null;
                            EnableDisableConvertButton();
                        }
                    }
                }
                else
                {
                    // With no file chosen, the previous entry is selected again by its text. If it
                    // is a parameter entry, its position gives the list and index that datalogTpf
                    // and the load-date string are read from, reversing the offset used above.
                    if (prevItem != null && tpfCombo.Items.Contains(prevItem))
                    {
                        tpfCombo.SelectedItem = prevItem;
                        if (prevItem != TPFCOMBO_FIND_ADDITIONAL && prevItem != TPFCOMBO_SELECT
                            && prevItem != TPFCOMBO_FROM_UNIT)
                        {
                            int k = tpfCombo.SelectedIndex - 1 - Convert.ToInt32(datalogRecordSet.ConversionOption == DatalogConversionOption.AutoOrManual);
                            if (k < parms.Length)
                            {
                                datalogTpf = parms[k].TpfName;
                                datalogLoadTimeString = FormatParametersLoadedString(parms[k]);
                            }
                            else
                            {
                                datalogTpf = datalogParameters[k - parms.Length].TpfName;
                                datalogLoadTimeString = FormatParametersLoadedString(datalogParameters[k - parms.Length]);
                            }
                        }
                    }
                    else
                    {
                        // If the previous entry is gone, the first entry is selected and the
                        // method returns early.
                        tpfCombo.SelectedIndex = 0;
                        return;
                    }
                }
            }
            else
            {
                // For AutoOnly the single entry is FROM_UNIT at index 0, and no parameter file is
                // used.
                tpfCombo.SelectedIndex = 0;
                datalogTpf = null;
            }
        }
        /// <summary>
        /// Picks the default entry after the combo is built, then re-evaluates the Convert button.
        /// With a single entry or FROM_UNIT present, the automatic entry is chosen.
        /// </summary>
        private void SetDefaultTpfComboSelection()
        {
            if (DatalogFile.Length == 0)
            {
                tpfCombo.SelectedIndex = 0;
                datalogTpf = null;
            }
            else
            {
                if (tpfCombo.Items.Count == 1)
                {
                    tpfCombo.SelectedIndex = 0;
                    datalogTpf = null;
                }
                else if (tpfCombo.Items.Contains(TPFCOMBO_FROM_UNIT))
                {
                    // FROM_UNIT is present only when the option is not ManualOnly, and under
                    // AutoOrManual it sits at index 1 after SELECT.
                    tpfCombo.SelectedIndex = 1;
                    datalogTpf = null;
                }
                else if (tpfCombo.Items.Count == 2)
                {
                    // Two entries with no FROM_UNIT means SELECT and FIND_ADDITIONAL only, with no
                    // known parameters. FIND_ADDITIONAL is selected and the search is opened at
                    // once.
                    tpfCombo.SelectedIndex = 1;
                    datalogTpf = null;
                    findMoreTpf();
                }
                else if (tpfCombo.Items.Count == 3)
                {
                    // Three entries here means SELECT, exactly one parameter entry and
                    // FIND_ADDITIONAL. That single entry is taken from the searched list if it has
                    // anything, and from the stored parameters otherwise.
                    tpfCombo.SelectedIndex = 1;
                    if (datalogParameters.Count == 0)
                    {
                        PttParameters[] parms = AppSettings.SelectPttParameters(TxParametersType.Argos, "Ctn", datalogRecordSet.Ctn);   // Already settled to 1 item
                        datalogTpf = parms[0].TpfName;
                        datalogLoadTimeString = FormatParametersLoadedString(parms[0]);
                    }
                    else
                    {
                        datalogTpf = datalogParameters[0].TpfName;
                        datalogLoadTimeString = FormatParametersLoadedString(datalogParameters[0]);
                    }
                }
                else
                {
                    // More candidates than that leave SELECT chosen, so the user has to pick one.
                    tpfCombo.SelectedIndex = 0;
                    datalogTpf = null;
                }
            }
            EnableDisableConvertButton();
        }
        #endregion
        private void tpfCombo_SizeChanged(object sender, EventArgs e)
        {
            UpdateTpfComboText();
        }
        /// <summary>
        /// Builds the " (Parameters Loaded date)" suffix from the load timestamp, parsed with the
        /// invariant culture and shown as a local short date. A timestamp that is null or
        /// DateTime.MinValue, or that fails to parse, yields "???" instead of a date.
        /// </summary>
        private static string FormatParametersLoadedString(PttParameters p)
        {
            string from;
            try
            {
                DateTime dt = Convert.ToDateTime(p.LoadTimeStamp, CultureInfo.InvariantCulture);
                if (dt != DateTime.MinValue)
                    from = "  (Parameters Loaded " + dt.ToLocalTime().ToShortDateString() + ")";
                else
                    from = "  (Parameters Loaded ???)";
            }
            catch (Exception)
            {
                from = "  (Parameters Loaded ???)";
            }
            return from;
        }

        private void tpfCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Guards against an out-of-range selection before the index tests below.
            if (tpfCombo.SelectedIndex < 0 || tpfCombo.SelectedIndex >= tpfCombo.Items.Count)
                return;

            // Index 0, which is SELECT or the lone FROM_UNIT entry, and FROM_UNIT itself all mean
            // no parameter file. Because this test comes first, a single-entry combo never reaches
            // the last-entry branch.
            if (tpfCombo.SelectedIndex == 0 || (string)tpfCombo.SelectedItem == TPFCOMBO_FROM_UNIT)
            {
                datalogTpf = null;
            }
            else if (tpfCombo.SelectedIndex == tpfCombo.Items.Count - 1)
            {
                datalogTpf = null;
                findMoreTpf();
            }
            else
            {
                // datalogTpf is cleared so that UpdateTpfComboItems takes its reselect-by-text
                // path, which derives datalogTpf and the load-date string from the entry the user
                // just committed.
                datalogTpf = null;
                UpdateTpfComboItems();
                UpdateTpfComboText();
            }
            // Read after datalogTpf is set, as Convert depends on it.
            EnableDisableConvertButton();
        }

        /// <summary>
        /// The list is rebuilt each time it drops down, so it reflects the current stored and
        /// searched parameters.
        /// </summary>
        private void tpfCombo_DropDown(object sender, EventArgs e)
        {
            UpdateTpfComboItems();
        }

        /// <summary>
        /// Lets the user pick a folder and runs AddParameters in find-only mode for this CTN,
        /// skipping parameters already found. New files are added to datalogParameters, ignoring
        /// any whose TpfName is already there.
        /// </summary>
        private void findMoreTpf()
        {
            // If another modal is open, the selection goes back to the first entry instead of
            // opening a second dialog.
            if (waitingForModalResponse)
            {
                tpfCombo.SelectedIndex = 0;
                return;
            }
            waitingForModalResponse = true;
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            dlg.Description = "Select a folder where Zennetia Data Converter should search for the conversion parameters for this datalog file.";
            // The hint about the search file extension is added only on Windows NT platforms.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                dlg.Description += "  TDC will search files with names ending in \".TPF\"";
            dlg.SelectedPath = AppSettings.TpfSourceDir;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                AddParameters add = new AddParameters(TxParametersType.Argos, datalogRecordSet.Ctn);
                add.DirToSearch = dlg.SelectedPath;
                add.AutoAdd = AutoAddMode.Off;
                add.FindParametersOnly = true;
                add.SkipParameters = datalogParameters.ToArray();
                // The "no new parameters" message appears only when the user accepted the dialog
                // and nothing was found. A cancelled dialog is silent.
                if (add.ShowDialog(this) == DialogResult.OK && add.TargetParameters.Length == 0)
                {
                    string explanation = "There are no new parameters for this unit in \"" + add.DirToSearch + "\".";
                    MessageBox.Show(this, explanation, "Zennetia Data Converter - Find Parameters",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                foreach (PttParameters ep in add.TargetParameters)
                {
                    int k = 0;
                    for (k = 0; k < datalogParameters.Count; k++)
                    {
                        if (datalogParameters[k].TpfName == ep.TpfName)
                            break;
                    }
                    if (k == datalogParameters.Count)
                        datalogParameters.Add(ep);
                }
                add.Dispose();
            }
            dlg.Dispose();
            waitingForModalResponse = false;
            // Both callers clear datalogTpf first, so after the rebuild the first entry stays
            // selected and any new files appear as entries for the user to choose.
            tpfCombo.SelectedIndex = 0;
            UpdateTpfComboItems();
        }
        #endregion

        #region Choosing a new datalog to convert

        private void browseDatalogFileButton_Click(object sender, EventArgs e)
        {
            // Lets the user pick one datalog file. The chosen file becomes the datalog source, and
            // its folder is saved for the next browse.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.AddExtension = true;
            dlg.DefaultExt = "tdf";
            dlg.Filter = "Zennetia Datalog Files (*.tdf)|*.tdf|All Files (*.*)|*.*";

            String initialDir = string.Empty;
            // GetDirectoryName or Directory.Exists can fail on a malformed stored path. That
            // failure only drops back to the next starting folder.
            try
            {
                if (DatalogFile.Length > 0 && Directory.Exists(Path.GetDirectoryName(DatalogFile)))
                    initialDir = Path.GetDirectoryName(DatalogFile);
            }
            catch (ArgumentException) { }
            catch (IOException) { }

            // The starting folder is tried in order: the current datalog's folder, the saved
            // datalog folder, then the user's documents folder.
            if (initialDir.Length > 0)
                dlg.InitialDirectory = initialDir;
            else if (Directory.Exists(AppSettings.DatalogSourceDir))
                dlg.InitialDirectory = AppSettings.DatalogSourceDir;
            else
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.Multiselect = false;
            dlg.Title = "Zennetia Data Converter - Select Datalog File";

            // The result defaults to Cancel, so when another modal is open nothing changes and the
            // dialog is simply not shown.
            DialogResult result = DialogResult.Cancel;
            if (!waitingForModalResponse)
            {
                waitingForModalResponse = true;
                result = dlg.ShowDialog(this);
                waitingForModalResponse = false;
            }

            if (result == DialogResult.OK)
            {
                DatalogFile = dlg.FileName;
                AppSettings.DatalogSourceDir = Path.GetDirectoryName(dlg.FileName);
                OnSourceChanged(SourceDataType.DatalogFromFile, false);
                // datalogRecordSet is read after OnSourceChanged. If it is null, the results box
                // is left empty instead of showing "Not Started.".
                datalogResultsBox.Text = (datalogRecordSet == null) ? string.Empty : "Not Started.";
                datalogResultsBox.GeneratedFiles = null;
            }
            dlg.Dispose();
        }

        #endregion

        #region Download from Datalog!

        /// <summary>
        /// Called after a unit download finishes. It asks, in a box owned by the download window,
        /// whether to convert the new file, but only when no other modal is open and no conversion
        /// is running.
        /// </summary>
        private void OnSuccessfulDatalogDownload(DownloadFromUnit downloadWindow, string filename)
        {
            if (!waitingForModalResponse && !BusyConvertingData)
            {
                waitingForModalResponse = true;
                DialogResult result = MessageBox.Show(downloadWindow,
                    string.Format(CultureInfo.InvariantCulture,
                        "TDC has finished downloading the following datalog file:{0}"
                        + "\"{1}\"{0}{0}"
                        + "Would you like to convert this datalog now?",
                        Environment.NewLine, filename),
                    "Zennetia Data Converter - Convert Datalog?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                waitingForModalResponse = false;
                // BusyConvertingData is checked again after the question returns, because the
                // state can change while the modal is open.
                if (result == DialogResult.Yes && !BusyConvertingData)
                {
                    DatalogFile = filename;
                    datalogResultsBox.Text = "Not Started.";
                    datalogResultsBox.GeneratedFiles = null;
                    sourceTabControl.SelectedTab = datalogTab;
                    // Unlike the file browser, this passes the current sourceType rather than
                    // DatalogFromFile, after selecting the datalog tab.
                    OnSourceChanged(sourceType, false);
                    WindowHelper.ActivateForm(this);
                    convertButton.PerformClick();
                }
            }
        }

        //Called when you hit "Convert" on the DownloadDatalogForm
        private void ConvertDownloadedDatalog(DownloadFromUnit downloadWindow, string filename)
        {
            if (BusyConvertingData)
            {
                if (DatalogFile == filename && sourceType == SourceDataType.DatalogFromFile)
                {
                    WindowHelper.ActivateForm(this);
                }
                else
                {
                    if (!waitingForModalResponse)
                    {
                        waitingForModalResponse = true;
                        MessageBox.Show(
                            this,
                            string.Format(CultureInfo.InvariantCulture,
                                "TDC is in the middle of another data conversion{0}"
                                + "and cannot convert the following file at this time:{0}"
                                + "\"{1}\"{0}{0}"
                                + "Please wait until TDC finishes the current data{0}"
                                + "conversion and try again.",
                                Environment.NewLine, filename),
                            "Zennetia Data Converter - Busy Converting",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        waitingForModalResponse = false;
                    }
                }
            }
            else
            {
                // Results are kept only when the same file is requested and it already produced
                // files. Otherwise the file is set and the results are reset before converting.
                if (DatalogFile != filename || datalogResultsBox.GeneratedFiles.Length == 0)
                {
                    DatalogFile = filename;
                    datalogResultsBox.Text = "Not Started.";
                    datalogResultsBox.GeneratedFiles = null;
                }
                sourceTabControl.SelectedTab = datalogTab;
                OnSourceChanged(sourceType, false);
                WindowHelper.ActivateForm(this);
                convertButton.PerformClick();
            }

        }
        #endregion

        #region Service Tools

        /// <summary>
        /// Creates the magnet-check window as an owned form whose close handler clears the field.
        /// The method does not show the window.
        /// </summary>
        private void CreateCheckMagnetForm()
        {
            checkMagnetForm = new CheckMagnetOnUnitForm();
            checkMagnetForm.Icon = Icon;
            AddOwnedForm(checkMagnetForm);
            checkMagnetForm.FormClosed += checkMagnetForm_FormClosed;
        }

        private void checkMagnetForm_FormClosed(Object sender, FormClosedEventArgs e)
        {
            RemoveOwnedForm(checkMagnetForm);
            checkMagnetForm = null;
        }

        #endregion

        #region Check and Set Unit's Time

        /// <summary>
        /// Creates the time-check window in the same way: owned, cleared on close, and not shown
        /// here.
        /// </summary>
        private void CreateCheckTimeForm()
        {
            checkTimeForm = new CheckUnitTimeForm();
            checkTimeForm.Icon = Icon;
            AddOwnedForm(checkTimeForm);
            checkTimeForm.FormClosed += checkTimeForm_FormClosed;
        }

        private void checkTimeForm_FormClosed(Object sender, FormClosedEventArgs e)
        {
            RemoveOwnedForm(checkTimeForm);
            checkTimeForm = null;
        }

        #endregion

        #region Downloading from Unit: Erasing Datalog

        /// <summary>
        /// Creates the datalog-erase window in the same way: owned, cleared on close, and not shown
        /// here.
        /// </summary>
        private void CreateEraseDatalogForm()
        {
            eraseDatalogForm = new ErasingDatalogForm();
            eraseDatalogForm.Icon = Icon;
            AddOwnedForm(eraseDatalogForm);
            eraseDatalogForm.FormClosed += eraseDatalogForm_FormClosed;
        }

        private void eraseDatalogForm_FormClosed(Object sender, FormClosedEventArgs e)
        {
            RemoveOwnedForm(eraseDatalogForm);
            eraseDatalogForm = null;
        }

        #endregion

        /// <summary>
        /// Builds a datalog record set from the file indicated by DatalogFile.
        /// </summary>
        private IDatalog BuildDatalogRecordSet()
        {
            IDatalog ds;
            if (DatalogFile.Length > 0)
            {
                try
                {
                    ds = new DatalogRecordSet(DatalogFile);
                }
                catch (ArgumentException) // probably file format problem
                {
                    ds = new DatalogRecordSet();
                }
            }
            else
            {
                ds = new DatalogRecordSet();
            }

            return ds;
        }

        #region Datalog Decoding Event Handlers

        /// <summary>
        /// Each handler below shows a single modal warning owned by the main form for one decoder
        /// outcome and does nothing else.
        /// </summary>
        private void DatalogOnIdNotSupported(DatalogDecoder decoder)
        {
            string message =
                "The selected parameter file does not include conversion parameters for the unit that" + Environment.NewLine +
                "generated this datalog.  Please Select a new parameter file.";
            MessageBox.Show(this, message, "Zennetia Data Converter - Wrong Parameters", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void DatalogOnNoRecords(DatalogDecoder decoder)
        {
            string message = "The selected datalog contains no valid records.";
            MessageBox.Show(this, message, "Zennetia Data Converter - Datalog Empty", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// errorMsg is not shown. Only the parameter file name is appended to the message.
        /// </summary>
        private void DatalogOnTpfLoadFailure(object decoder, string tpfName, string errorMsg)
        {
            string message =
                "Zennetia Data Converter could not load the TPF File required to convert"
                    + Environment.NewLine + "this datalog.  This TPF may require a newer version of Zennetia Data Converter."
                    + Environment.NewLine + Environment.NewLine + tpfName;
            MessageBox.Show(this, message, "Zennetia Data Converter - Load Parameters Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void DatalogOnDecodeFailure(DatalogDecoder decoder, string errorMsg)
        {
            string message = "The datalog conversion failed unexpectedly." + Environment.NewLine + Environment.NewLine + errorMsg;
            MessageBox.Show(this, message, "Zennetia Data Converter - Datalog Decode Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void DatalogOnUnauthorizedModel(DatalogDecoder decoder, string model)
        {
            StringBuilder buf = new StringBuilder(1000);
            buf.AppendFormat(CultureInfo.InvariantCulture,
                "You do not have the proper authorization code to convert data from model \"{1}\".{0}Zennetia Data Converter did not convert the datalog.",
                Environment.NewLine, model);
            MessageBox.Show(this, buf.ToString(), "Zennetia Data Converter - Unauthorized Model",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            buf.Length = 0;
        }
        private void DatalogDecodeUpdateProgress(DatalogDecoder decoder, string progress, double percentageComplete)
        {
            datalogResultsBox.Text = progress;
            // The decoder's percentage is mapped onto the first 90 of 100 bar steps, and the cast
            // truncates. Example: 50% gives 45, and 33.3% gives 29.97, which becomes 29.
            UpdateProgressBar(datalogProgressBar, (int)(0.0 + 90.0 * percentageComplete / 100.0), 100);
        }

        #endregion

        #region ProgressBars

        private void UpdateProgressBar(ProgressBar bar, int stepsComplete, int totalSteps)
        {
            // Maximum is set before Value, because ProgressBar throws if Value falls outside the
            // Minimum to Maximum range at the moment it is set.
            bar.Maximum = (totalSteps);
            bar.Value = stepsComplete;
        }
        #endregion

    }
}
