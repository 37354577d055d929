/*
 * Keeps the form's chosen data source in step with the source tabs and with files that arrive by
 * drag-and-drop or in a window message, and runs background checks for a newer version and for
 * downloaded alerts. The handlers that pick a source set sourceType, store it in
 * AppSettings.LastDataSource and call OnSourceChanged with the type it replaced.
 * BusyConvertingData blocks source changes: while it is true, tab switches are reverted and
 * dropped or sent files are refused. The update and alert downloads use WebClient's asynchronous
 * calls. Their completion handlers move results to the UI thread with BeginInvoke and dispose the
 * client.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Zennetia.GoogleEarth;
using Zennetia.Uplink.GlobalstarRxTest;
using Zennetia.Windows;
using System.Xml.Schema;
using System.Runtime.CompilerServices;
using System.Linq;

namespace Zennetia.Tdc {
    public partial class MainForm : Form {
        /// <summary>
        /// Vetoes tab changes during a conversion by reselecting the tab that matches the current
        /// sourceType rather than cancelling the event; for example, while a Globalstar folder is
        /// converting, clicking the datalog tab snaps back to globalstarTab.
        /// </summary>
        private void sourceTabControl_Selecting(object sender, TabControlCancelEventArgs e) {
            if (BusyConvertingData) {
                //cancel all tab switching attempts while busy
                TabPage tabPageToSelect = null;
                // Maps each source type to the tab that owns it; several file and folder variants
                // share one tab.
                switch (sourceType) {
                    case SourceDataType.ArgosFromFolder:
                    case SourceDataType.ArgosFromFiles:
                    case SourceDataType.UplinkFromFiles:
                        tabPageToSelect = argosAndUplinkTab;
                        break;
                    case SourceDataType.DatalogFromFile:
                        tabPageToSelect = datalogTab;
                        break;
                    case SourceDataType.GlobalstarFolder:
                    case SourceDataType.GlobalstarFiles:
                        tabPageToSelect = globalstarTab;
                        break;
                    case SourceDataType.IridiumFolder:
                    case SourceDataType.IridiumFiles:
                        tabPageToSelect = iridiumTab;
                        break;
                    case SourceDataType.SstFromFile:
                        tabPageToSelect = sstTab;
                        break;
                    case SourceDataType.UplinkFromPort:
                        tabPageToSelect = uplinkConnectedTab;
                        break;
                    case SourceDataType.Recon:
                        tabPageToSelect = reconTab;
                        break;
                    case SourceDataType.IridiumNew:
                        tabPageToSelect = iridiumNewTab;
                        break;
                }
                // Selecting the tab that is already current passes through untouched.
                if (e.TabPage != tabPageToSelect) {
                    // The handler detaches itself before setting SelectedTab in code, so the
                    // programmatic reselection does not re-enter this method; it is reattached
                    // after the prompts.
                    sourceTabControl.Selecting -= sourceTabControl_Selecting;
                    sourceTabControl.SelectedTab = tabPageToSelect;
                    if (sourceType == SourceDataType.UplinkFromPort) {
                        // Only the live uplink source offers a way out: any answer other than No
                        // moves to the tab the user asked for, and this handler is still detached,
                        // so that switch is not vetoed again.
                        if (MessageBox.Show(this, "You cannot change sources while actively converting uplink messages." + Environment.NewLine + Environment.NewLine + "Would you like to stop converting live messages?", "Zennetia Data Converter - Stop Converting?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.No) {
                            sourceTabControl.SelectedTab = e.TabPage;
                        }
                    } else {
                        // Every other busy source only reports the refusal, and the tab stays on
                        // the current source.
                        MessageBox.Show(this, "You cannot change sources while TDC is converting data.", "Zennetia Data Converter - Unable to change sources", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    sourceTabControl.Selecting += sourceTabControl_Selecting;
                }
            }
        }

        /// <summary>
        /// Derives the source type from the newly selected tab; a tab that covers more than one
        /// variant restores the one last used there from the matching lastXxxSourceType field.
        /// </summary>
        private void sourceTabControl_SelectedIndexChanged(object sender, EventArgs e) {
            SourceDataType oldSourceType = sourceType;
            // Fallback when the selected tab matches none of the known tabs.
            SourceDataType newSourceType = SourceDataType.ArgosFromFiles;
            if (sourceTabControl.SelectedTab == argosAndUplinkTab) {
                newSourceType = lastArgosSourceType;
            }
            else if (sourceTabControl.SelectedTab == uplinkConnectedTab) {
                newSourceType = SourceDataType.UplinkFromPort;
            }
            else if (sourceTabControl.SelectedTab == datalogTab) {
                newSourceType = SourceDataType.DatalogFromFile;
            }
            else if (sourceTabControl.SelectedTab == globalstarTab) {
                newSourceType = lastGlobalstarSourceType;
            }
            else if (sourceTabControl.SelectedTab == iridiumTab) {
                newSourceType = lastIridiumSourceType;
            }
            else if (sourceTabControl.SelectedTab == sstTab) {
                newSourceType = SourceDataType.SstFromFile;
            }
            else if (sourceTabControl.SelectedTab == reconTab) {
                newSourceType = SourceDataType.Recon;
            }
            else if (sourceTabControl.SelectedTab == iridiumNewTab) {
                newSourceType = SourceDataType.IridiumNew;
            }
            // OnSourceChanged runs only on a real change, so reselecting a tab whose type is
            // already current does nothing; here it is passed true, while the window-message and
            // drop paths pass false.
            if (oldSourceType != newSourceType) {
                sourceType = newSourceType;
                AppSettings.LastDataSource = sourceType;
                OnSourceChanged(oldSourceType, true);
            }
        }

        /// <summary>
        /// True from the moment a conversion is being prepared until every decoder reference is
        /// released and the decoders collection is empty; any one of these alone counts as busy.
        /// </summary>
        private bool BusyConvertingData {
            get { return preparingToConvertFlag || datalogDecoder != null || sstDecoder != null || liveUplinkDecoder != null || (decoders != null && decoders.Count > 0); }
        }

        /// <summary>
        /// Intercepts the message that WindowHelper recognizes as carrying a filename and loads
        /// that file as a source; every other message goes to the base window procedure.
        /// </summary>
        protected override void WndProc(ref Message m) {
            string filename;
            if (WindowHelper.IsSendFilenameMessage(ref m, out filename)) {
                // Refuses the file with a zero result while converting or while a modal prompt
                // awaits an answer, leaving the current source untouched.
                if (BusyConvertingData || waitingForModalResponse) {
                    m.Result = IntPtr.Zero;
                    return;
                }
                m.Result = (IntPtr)1; //return 1 to mean success

                SourceDataType oldSourceType = sourceType;
                TabPage newTab = null;
                // The extension picks the source, case-insensitively: .tdf is a datalog, .tsf an
                // SST file, and .ds or .aws an Argos file.
                if (filename.EndsWith(".tdf", StringComparison.OrdinalIgnoreCase)) {
                    DatalogFile = filename;
                    AppSettings.DatalogSourceDir = System.IO.Path.GetDirectoryName(filename);
                    sourceType = SourceDataType.DatalogFromFile;
                    AppSettings.LastDataSource = sourceType;
                    newTab = datalogTab;
                    // Resets the results box so results from an earlier file are not shown for the
                    // new one.
                    datalogResultsBox.Text = "Not Started.";
                    datalogResultsBox.GeneratedFiles = null;
                }
                else if (filename.EndsWith(".tsf", StringComparison.OrdinalIgnoreCase)) {
                    SstFile = filename;
                    sourceType = SourceDataType.SstFromFile;
                    AppSettings.LastDataSource = sourceType;
                    newTab = sstTab;
                    sstResultsBox.Text = "Not Started.";
                    sstResultsBox.GeneratedFiles = null;
                }
                else if (filename.EndsWith(".ds", StringComparison.OrdinalIgnoreCase) || filename.EndsWith(".aws", StringComparison.OrdinalIgnoreCase)) {
                    // Argos files accumulate across messages, so files sent one at a time build a
                    // single list until it is processed or the Argos tab was last used for another
                    // variant.
                    if (argosFileList == null) {
                        argosFileList = new List<string>();
                    }
                    else if (argosOrUplinkFilesProcessedFlag || lastArgosSourceType != SourceDataType.ArgosFromFiles) {
                        //clear list before adding new files if:
                        //  1. the current list was processed (either Files or Uplink) or
                        //  2. if the last source of files was from the Folder (Argos)
                        argosFileList.Clear();
                        // Clearing the flag marks the fresh list as unprocessed, so the next file
                        // sent is appended instead of starting over.
                        argosOrUplinkFilesProcessedFlag = false;
                    }
                    // A path already in the list is not added twice; the comparison is ordinal and
                    // case-sensitive, so paths that differ only in case are kept as separate
                    // entries.
                    bool inList = false;
                    foreach (string fn in argosFileList) {
                        if (fn == filename) {
                            inList = true;
                            break;
                        }
                    }
                    if (!inList) {
                        argosFileList.Add(filename);
                    }
                    sourceType = SourceDataType.ArgosFromFiles;
                    AppSettings.ArgosFilesSourceDir = System.IO.Path.GetDirectoryName(filename);
                    newTab = argosAndUplinkTab;
                    lastArgosSourceType = SourceDataType.ArgosFromFiles;
                }
                sourceTabControl.SelectedTab = newTab;
                AppSettings.LastDataSource = sourceType;
                OnSourceChanged(oldSourceType, false);
            }
            else {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Sets the drag cursor without opening any file: a single folder is accepted, a folder
        /// mixed with other items is refused, and a set of files is accepted when at least one has
        /// a recognized extension.
        /// </summary>
        private void MainForm_DragOver(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && !BusyConvertingData && !waitingForModalResponse) {
                var file = e.Data.GetData(DataFormats.FileDrop) as string[];
                int i;
                // Leaves i at the index of the first folder, or at file.Length when there is none.
                for (i = 0; i < file.Length; i++) {
                    if (Directory.Exists(file[i])) {
                        break;
                    }
                }
                // One item with i == 0 means that item is a folder, which the drop will treat as
                // an Argos folder.
                if (file.Length == 1 && i == 0) {
                    e.Effect = DragDropEffects.Link;
                }
                else if (i < file.Length) {
                    e.Effect = DragDropEffects.None;
                }
                else {
                    // Same index check: the loop stops at the first file with a known extension,
                    // so i == file.Length means none matched; ["a.csv","b.doc"] gives None while
                    // ["a.csv","b.ds"] gives Link.
                    for (i = 0; i < file.Length; i++) {
                        if (file[i].EndsWith(".aws", StringComparison.OrdinalIgnoreCase) ||
                          file[i].EndsWith(".ds", StringComparison.OrdinalIgnoreCase) ||
                          file[i].EndsWith(".tdf", StringComparison.OrdinalIgnoreCase) ||
                          file[i].EndsWith(".tsf", StringComparison.OrdinalIgnoreCase) ||
                          file[i].EndsWith(".log", StringComparison.OrdinalIgnoreCase) ||
                          file[i].EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ||
                          file[i].EndsWith(".upl", StringComparison.OrdinalIgnoreCase)) {
                            break;
                        }
                    }
                    if (i == file.Length) {
                        e.Effect = DragDropEffects.None;
                    }
                    else {
                        e.Effect = DragDropEffects.Link;
                    }
                }
            }
            else {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Applies a drop. A single folder becomes the Argos folder source; otherwise the files are
        /// sorted into one chosen source plus a list of rejected files, which is reported
        /// afterwards.
        /// </summary>
        private void MainForm_DragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && !BusyConvertingData && !waitingForModalResponse) {
                string[] file = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (file.Length == 1 && Directory.Exists(file[0])) {
                    argosDir = file[0];
                    SourceDataType oldSourceType = sourceType;
                    sourceType = SourceDataType.ArgosFromFolder;
                    lastArgosSourceType = SourceDataType.ArgosFromFolder;
                    sourceTabControl.SelectedTab = argosAndUplinkTab;
                    AppSettings.ArgosFolderSourceDir = argosDir;
                    AppSettings.LastDataSource = sourceType;
                    OnSourceChanged(oldSourceType, false);
                }
                else { //ok for 1 or more files to directly contain the case-insensitive extension
                    // badFiles are reported and ignored, argosFiles feed the Argos list, and
                    // unknownFormatFiles are uplink candidates that turn bad once an Argos file
                    // appears.
                    StringCollection badFiles = new StringCollection();
                    StringCollection argosFiles = new StringCollection();
                    string datalogFile = string.Empty;
                    string sstFile = string.Empty;
                    StringCollection unknownFormatFiles = new StringCollection();

                    int i;
                    // Trace for ["a.log","b.ds","c.upl"]: a.log waits in unknownFormatFiles, b.ds
                    // moves it to badFiles and joins argosFiles, and c.upl goes straight to
                    // badFiles because an Argos file is already known; the result is an Argos
                    // source with b.ds and a two-file error list.
                    for (i = 0; i < file.Length; i++) {
                        //check datalog, first
                        if (file[i].EndsWith(".tdf", StringComparison.OrdinalIgnoreCase)) {
                            argosFiles.Clear();
                            unknownFormatFiles.Clear();
                            datalogFile = file[i];
                            badFiles.Clear();
                            badFiles.AddRange(file);
                            badFiles.Remove(file[i]);
                            break;
                        }
                        //check sst file, second
                        if (file[i].EndsWith(".tsf", StringComparison.OrdinalIgnoreCase)) {
                            argosFiles.Clear();
                            unknownFormatFiles.Clear();
                            sstFile = file[i];
                            badFiles.Clear();
                            badFiles.AddRange(file);
                            badFiles.Remove(file[i]);
                            break;
                        }
                        //check Argos next
                        if (file[i].EndsWith(".ds", StringComparison.OrdinalIgnoreCase)) {
                            argosFiles.Add(file[i]);
                            foreach (string fn in unknownFormatFiles) {
                                badFiles.Add(fn);
                            }
                            unknownFormatFiles.Clear();
                        }
                        else if (file[i].EndsWith(".aws", StringComparison.OrdinalIgnoreCase)) {
                            argosFiles.Add(file[i]);
                            foreach (string fn in unknownFormatFiles) {
                                badFiles.Add(fn);
                            }
                            unknownFormatFiles.Clear();
                        }
                        else if (file[i].EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) {
                            argosFiles.Add(file[i]);
                            foreach (string fn in unknownFormatFiles) {
                                badFiles.Add(fn);
                            }
                            unknownFormatFiles.Clear();
                        }
                        else if (argosFiles.Count > 0) {
                            badFiles.Add(file[i]);
                        }
                        else {
                            // Files seen before the first Argos file wait here; if no Argos,
                            // datalog or SST file turns up, they are used as uplink files.
                            unknownFormatFiles.Add(file[i]);
                        }
                    }

                    // The branches follow the same priority as the scan: datalog, then SST, then
                    // Argos, then uplink files.
                    if (datalogFile.Length > 0) {
                        DatalogFile = datalogFile;
                        SourceDataType oldSourceType = sourceType;
                        sourceType = SourceDataType.DatalogFromFile;
                        AppSettings.DatalogSourceDir = System.IO.Path.GetDirectoryName(datalogFile);
                        sourceTabControl.SelectedTab = datalogTab;
                        AppSettings.LastDataSource = sourceType;
                        OnSourceChanged(oldSourceType, false);
                        // The results box reads "Not Started." only when datalogRecordSet is not
                        // null; otherwise it is left empty.
                        datalogResultsBox.Text = (datalogRecordSet == null ? string.Empty : "Not Started.");
                        datalogResultsBox.GeneratedFiles = null;
                    }
                    else if (sstFile.Length > 0) {
                        SstFile = sstFile;
                        SourceDataType oldSourceType = sourceType;
                        sourceType = SourceDataType.SstFromFile;
                        sourceTabControl.SelectedTab = sstTab;
                        AppSettings.LastDataSource = sourceType;
                        OnSourceChanged(oldSourceType, false);
                        sstResultsBox.Text = (sstRecordSet == null ? string.Empty : "Not Started.");
                        sstResultsBox.GeneratedFiles = null;
                    }
                    else if (argosFiles.Count > 0) {
                        // The shared folder is remembered only when every file sits in one
                        // directory; dir1\a.ds with dir1\b.aws stores dir1, while adding
                        // dir2\c.txt stores nothing.
                        string cdn = System.IO.Path.GetDirectoryName(argosFiles[0]);
                        for (i = 1; i < argosFiles.Count; i++) { //first file directory checked directly above, so skip it here
                            if (cdn != System.IO.Path.GetDirectoryName(argosFiles[i])) {
                                cdn = string.Empty;
                                break;
                            }
                        }
                        if (cdn.Length > 0) {
                            AppSettings.ArgosFilesSourceDir = cdn;
                        }
                        // The existing Argos list is kept and extended unless it was already
                        // processed or the Argos tab was last used for a folder or for uplink
                        // files.
                        if (argosFileList == null) {
                            argosFileList = new List<string>(argosFiles.Count);
                        }
                        else if (argosOrUplinkFilesProcessedFlag || lastArgosSourceType != SourceDataType.ArgosFromFiles) {
                            argosFileList.Clear();
                        }
                        foreach (string fn in argosFiles) {
                            // i ends equal to argosFileList.Count only when fn was not found,
                            // which is the signal to append it; the match is ordinal and
                            // case-sensitive.
                            for (i = 0; i < argosFileList.Count; i++) {
                                if (fn == argosFileList[i]) {
                                    break;
                                }
                            }
                            if (i == argosFileList.Count) {
                                argosFileList.Add(fn);
                            }
                        }
                        SourceDataType oldSourceType = sourceType;
                        sourceType = SourceDataType.ArgosFromFiles;
                        lastArgosSourceType = SourceDataType.ArgosFromFiles;
                        sourceTabControl.SelectedTab = argosAndUplinkTab;
                        AppSettings.LastDataSource = sourceType;
                        OnSourceChanged(oldSourceType, false);
                    }
                    else if (unknownFormatFiles.Count > 0) {
                        // The uplink branch mirrors the Argos one, with its own remembered
                        // directory and its own list.
                        string cdn = System.IO.Path.GetDirectoryName(unknownFormatFiles[0]);
                        for (i = 1; i < unknownFormatFiles.Count; i++) { //first file directory checked directly above, so skip it here
                            if (cdn != System.IO.Path.GetDirectoryName(unknownFormatFiles[i])) {
                                cdn = string.Empty;
                                break;
                            }
                        }
                        if (cdn.Length > 0) {
                            AppSettings.UplinkFilesSourceDir = cdn;
                        }
                        if (uplinkFileList == null) {
                            uplinkFileList = new List<string>(unknownFormatFiles.Count);
                        }
                        else if (argosOrUplinkFilesProcessedFlag || lastArgosSourceType != SourceDataType.UplinkFromFiles) {
                            uplinkFileList.Clear();
                        }
                        foreach (string fn in unknownFormatFiles) {
                            for (i = 0; i < uplinkFileList.Count; i++) {
                                if (fn == uplinkFileList[i]) {
                                    break;
                                }
                            }
                            if (i == uplinkFileList.Count) {
                                uplinkFileList.Add(fn);
                            }
                        }
                        SourceDataType oldSourceType = sourceType;
                        sourceType = SourceDataType.UplinkFromFiles;
                        lastArgosSourceType = SourceDataType.UplinkFromFiles;
                        sourceTabControl.SelectedTab = argosAndUplinkTab;
                        AppSettings.LastDataSource = sourceType;
                        OnSourceChanged(oldSourceType, false);
                    }

                    // Rejected files are reported after the chosen source is applied, so a partly
                    // valid drop still loads its valid part.
                    if (badFiles.Count > 0) {
                        StringBuilder message = new StringBuilder();
                        message.AppendFormat(CultureInfo.InvariantCulture, "TDC is unable to process the following file{0}:{1}{1}",
                            badFiles.Count == 1 ? "" : "s", Environment.NewLine);
                        for (i = 0; i < badFiles.Count; i++) {
                            message.AppendFormat(CultureInfo.InvariantCulture, "\"{0}\"{1}",
                                badFiles[i], Environment.NewLine);
                        }
                        message.AppendLine();
                        // The closing sentence follows the branch that was taken; for an SST drop
                        // no sentence is added.
                        if (datalogFile.Length > 0) {
                            message.Append("You cannot drag-and-drop any additional files with a datalog file.");
                        }
                        else if (argosFiles.Count > 0) {
                            message.Append("You cannot include files with different extensions when you drag-and-drop Argos .ds files.");
                        }
                        else if (uplinkFileList != null && uplinkFileList.Count > 0) {
                            message.Append("These files did not contain any uplink messages.");
                        }
                        MessageBox.Show(this, message.ToString(), string.Format(CultureInfo.InvariantCulture, "{0} - Unable to process file{1}",
                            "Zennetia Data Converter", (badFiles.Count == 1 ? "" : "s")), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Opens each file of a clicked report with the system's default handler and lists every
        /// file that could not be opened.
        /// </summary>
        private void OnGeneratedFileClicked(object sender, GeneratedFileClickedEventArgs eventArgs) {
            // For a GoogleEarth-type file with the detector reporting it missing, the notice
            // appears only the first time, since the flag is set before it is shown; later clicks
            // go straight to opening the files.
            if (!showGEMissingMessage && eventArgs.ClickedFile.FileType == GeneratedFile.GeneratedFileType.GoogleEarth && !GoogleEarthDetector.Installed) {
                showGEMissingMessage = true;
                GEMissingForm.ShowGEMissingMessage(this);
                return;
            }
            List<string> filesNotOpened = new List<string>(eventArgs.ClickedFile.Filenames.Length);
            foreach (string fn in eventArgs.ClickedFile.Filenames) {
                // Process.Start with a file path opens it in the application associated with that
                // file type; any exception only marks the file as not opened, so the remaining
                // files are still tried.
                try {
                    System.Diagnostics.Process.Start(fn);
                }
                catch (Exception) {
                    filesNotOpened.Add(fn);
                }
            }
            if (filesNotOpened.Count > 0) {
                StringBuilder message = new StringBuilder();
                message.AppendFormat(CultureInfo.InvariantCulture, "TDC was unable to open the following report{0}:{1}",
                    (filesNotOpened.Count == 1 ? string.Empty : "s"), Environment.NewLine);
                foreach (string fn in filesNotOpened) {
                    message.AppendLine();
                    // Only the file name, without its folder, appears in the message.
                    message.Append(System.IO.Path.GetFileName(fn));
                }
                MessageBox.Show(this, message.ToString(), string.Format(CultureInfo.InvariantCulture, "{0} - Unable to open report{1}",
                    "Zennetia Data Converter", (filesNotOpened.Count == 1 ? string.Empty : "s")), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Draws a grayed copy of a disabled PictureBox's image; for an enabled box nothing extra
        /// is drawn and the normal image stays.
        /// </summary>
        private void paintPictureBoxEnabledOrDisabled(object sender, PaintEventArgs e) {
            PictureBox pb = sender as PictureBox;
            if (!pb.Enabled) {
                // GetThumbnailImage scales the image to the client size; its abort callback must
                // be supplied, and returning false lets it run to completion.
                Image grayscaleImage = pb.Image.GetThumbnailImage(pb.ClientSize.Width, pb.ClientSize.Height, delegate { return false; }, IntPtr.Zero);
                try {
                    // Clearing with the back color first hides the normal image already painted
                    // underneath.
                    e.Graphics.Clear(pb.BackColor);
                    ControlPaint.DrawImageDisabled(e.Graphics, grayscaleImage, pb.ClientRectangle.X, pb.ClientRectangle.Y, pb.BackColor);
                }
                finally {
                    // The scaled copy is created on every paint, so it is disposed each time, even
                    // if drawing throws.
                    if (grayscaleImage != null) {
                        grayscaleImage.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// A manual check: startupFlag false makes every outcome visible to the user, including
        /// failures and "no update".
        /// </summary>
        private void updateNowToolStripMenuItem_Click(object sender, EventArgs e) {
            BeginDownloadingUpdateFile(false);
        }

        /// <summary>
        /// For factory users it reads the update text from the network share. When that gives no
        /// text, or for other users, it downloads the text from AppSettings.UpdateFileUrl
        /// asynchronously.
        /// </summary>
        private void BeginDownloadingUpdateFile(bool startupFlag) {
            string updateText = string.Empty;
            try {
                if (Authorization.IsFactoryUser && File.Exists(UPDATE_FILE_NETWORK_PATH)) {
                    using (FileStream fs = new FileStream(UPDATE_FILE_NETWORK_PATH, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                        using (StreamReader sr = new StreamReader(fs)) {
                            updateText = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception) { } //may be generated if user doesn't have permission for UPDATE_FILE_NETWORK_PATH
            // An empty or unreadable share file falls back to the web download.
            if (updateText.Length > 0) {
                UpdateDownloadSuccessful(updateText, startupFlag);
            }
            else {
                WebClient w = new WebClient();
                w.DownloadStringCompleted += DownloadStringCompleted;
                // startupFlag travels as the user state, so the completion handler knows whether
                // to stay quiet on failure.
                w.DownloadStringAsync(new Uri(AppSettings.UpdateFileUrl), startupFlag);
            }
        }

        /// <summary>
        /// Runs when the asynchronous download ends; BeginInvoke moves the result to the UI thread
        /// before any message box is shown.
        /// </summary>
        private void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e) {
            WebClient senderWebClient = sender as WebClient;
            try {
                // e.Result is read only when there is no error.
                if (e.Error == null) {
                    BeginInvoke(new UpdateDownloadSuccessfulHandler(UpdateDownloadSuccessful), e.Result, (bool)e.UserState);
                }
                else if (!((bool)e.UserState)) { //e.UserState = startupFlag
                    BeginInvoke(new UpdateDownloadFailedHandler(UpdateDownloadFailed), e.Error);
                }
            }
            catch (Exception) {
            }
            // Each check creates its own client, so it is disposed here whatever the outcome,
            // including when BeginInvoke throws.
            senderWebClient.Dispose();
        }

        /// <summary>
        /// Parses "version,link" from the update text and compares the offered version with the
        /// running assembly. When the offer is newer, it asks whether to open the link in the
        /// browser.
        /// </summary>
        private void UpdateDownloadSuccessful(string updateString, bool startupFlag) {
            AssemblyName assemblyName = TDC.Assembly.GetName();
            // currentVersion keeps three parts for the comparison; current is only the text shown
            // to the user.
            string currentVersion = assemblyName.Version.ToString(3);
            string current = assemblyName.Version.ToString();
            if (assemblyName.Version.Build >= 3) {
                current = string.Format(CultureInfo.InvariantCulture, "{0}.{1}, SECO{2}", assemblyName.Version.Major,
                  assemblyName.Version.Minor.ToString("00", CultureInfo.InvariantCulture), assemblyName.Version.Build);
            }
            string[] updateText = updateString.Split(',');
            string newVersion = string.Empty;
            if (updateText.Length >= 1) {
                newVersion = updateText[0];
                string[] vp = updateText[0].Split('.');
                // A three-part offered version is reformatted the same way but without zero
                // padding, so "3.1.4" shows as "3.1, SECO4".
                if (vp.Length == 3) {
                    newVersion = string.Format(CultureInfo.InvariantCulture, "{0}.{1}, SECO{2}", vp[0], vp[1], vp[2]);
                }
            }
            // Fewer than two comma-separated fields means there is no link, which is treated as a
            // failed check.
            if (updateText.Length < 2) {
                if (!startupFlag) {
                    MessageBox.Show(this, "Unable to check for updates at this time.", "Zennetia Data Converter - Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else if (Version.TryParse(updateText[0], out Version offered) && offered > Version.Parse(currentVersion)) {
                // A manual check always prompts. At startup the prompt is skipped when the offer
                // matches the declined version and that decline is less than a month old.
                if (!startupFlag || AppSettings.DeclinedUpdateVersionString != newVersion ||
                  new DateTime(AppSettings.DeclinedUpdateTime).AddMonths(1).CompareTo(DateTime.Now) < 0) {
                    if (MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture,
                      "A newer version of Zennetia Data Converter is available.{0}" +
                      "Your currently installed version is: {1}{0}The newest version of TDC is: {2}{0}{0}" +
                      "Would you like to download the newest version now?", Environment.NewLine, current, newVersion), "Zennetia Data Converter - New Version Available",
                      MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                        Uri downloadUri;
                        // The link is opened only if it is an absolute http or https address.
                        if (TryGetWebLink(updateText[1], out downloadUri)) {
                            System.Diagnostics.Process.Start(downloadUri.AbsoluteUri);
                        }
                        else {
                            MessageBox.Show(this, "Unable to check for updates at this time.", "Zennetia Data Converter - Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    else {
                        // Declining records the offered version and the current time, which drive
                        // the one-month quiet period above.
                        AppSettings.DeclinedUpdateVersionString = newVersion;
                        AppSettings.DeclinedUpdateTime = DateTime.Now.Ticks;
                    }
                }
            }
            else if (!startupFlag) {
                MessageBox.Show(this, "You are currently running the newest" + Environment.NewLine + "version of Zennetia Data Converter.", "Zennetia Data Converter - No Updates Available", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Accepts only an absolute URI with the http or https scheme, after trimming; null becomes
        /// an empty string and fails, and uri is set to null on any failure.
        /// </summary>
        private static bool TryGetWebLink(string text, out Uri uri) {
            if (Uri.TryCreate((text ?? string.Empty).Trim(), UriKind.Absolute, out uri) &&
              (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
                return true;
            }
            uri = null;
            return false;
        }

        private void UpdateDownloadFailed(Exception e) {
            MessageBox.Show(this, "Unable to check for updates.", "Zennetia Data Converter - Unable to Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Fetches the alerts file from AppSettings.AlertsFileUrl in the background; no state is
        /// passed, because failures are never shown.
        /// </summary>
        private void BeginDownloadingAlerts() {
            WebClient w = new WebClient();
            w.DownloadStringCompleted += DownloadAlertStringCompleted;
            w.DownloadStringAsync(new Uri(AppSettings.AlertsFileUrl));
        }

        /// <summary>
        /// Download errors are ignored and the client is disposed in every case.
        /// </summary>
        private void DownloadAlertStringCompleted(object sender, DownloadStringCompletedEventArgs e) {
            WebClient senderWebClient = sender as WebClient;
            try {
                if (e.Error == null) {
                    BeginInvoke(new AlertDownloadSuccessfulHandler(AlertDownloadSuccessful), e.Result);
                }
            }
            catch (Exception) {

            }
            senderWebClient.Dispose();
        }

        /// <summary>
        /// Reads the alert XML and shows each alert whose filters fit this installation and that is
        /// not on the ignore list; any exception ends the whole pass silently.
        /// </summary>
        private void AlertDownloadSuccessful(string alertFileText) {
            try {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the document from fetching any external resources while it
                // loads.
                doc.XmlResolver = null;
                var schemaSet = new XmlSchemaSet();
                // The schema is read from a resource embedded in the assembly under MainForm's
                // namespace.
                using (Stream schemaStream = TDC.Assembly.GetManifestResourceStream(typeof(MainForm), "TdcAlerts.xsd")) {
                    var schema = XmlSchema.Read(schemaStream, null);
                    AssemblyName assemblyName = TDC.Assembly.GetName();
                    schemaSet.Add(schema);
                    var readerSettings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = schemaSet };
                    doc.LoadXml(alertFileText);

                    // Each child of the root is one alert; its own children supply the number, the
                    // optional version and product filters, and the message.
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
                        // Filter state starts fresh for each alert: a filter kind with no tag
                        // passes, and one with tags needs at least one match.
                        int alertNumber = 0;
                        string message = string.Empty;
                        bool modelTag = false;
                        bool modelMatches = false;
                        bool prodFamilyTag = false;
                        bool prodFamilyMatches = false;
                        bool ctnTag = false;
                        bool ctnMatches = false;
                        foreach (XmlNode childNode in node.ChildNodes) {
                            if (childNode.Name == "AlertNumber") {
                                // XmlConvert.ToInt32 throws on non-numeric text, which lands in
                                // the outer catch and stops every remaining alert.
                                alertNumber = XmlConvert.ToInt32(childNode.InnerText);
                                // A non-positive number leaves the loop, and the alert is never
                                // shown because the final check needs a positive number.
                                if (alertNumber <= 0) {
                                    break;
                                }
                            }
                            // MinVersion is "major.minor", compared part by part as integers; with
                            // "2.5", versions 2.4 and 1.9 stop here while 2.5 and 3.0 go on, and
                            // "2.05" parses the same as "2.5".
                            if (childNode.Name == "MinVersion") {
                                int pi = childNode.InnerText.IndexOf('.');
                                if (pi >= 0) {
                                    string iPart = childNode.InnerText.Substring(0, pi);
                                    string fPart = childNode.InnerText.Substring(pi + 1, childNode.InnerText.Length - pi - 1);
                                    int iPartInt, fPartInt;
                                    if (int.TryParse(iPart, NumberStyles.Any, CultureInfo.InvariantCulture, out iPartInt) &&
                                      int.TryParse(fPart, NumberStyles.Any, CultureInfo.InvariantCulture, out fPartInt)) {
                                        if (assemblyName.Version.Major < iPartInt || (assemblyName.Version.Major == iPartInt && assemblyName.Version.Minor < fPartInt)) { //assembly version is less than the min version
                                            // Leaving the loop stops reading this alert's
                                            // remaining children; the final check then sees only
                                            // the values read before this point.
                                            break; //show no message
                                        }
                                    }
                                }
                            }
                            // MaxVersion mirrors MinVersion: with "2.5", versions 2.6 and 3.0 stop
                            // here.
                            if (childNode.Name == "MaxVersion") {
                                int pi = childNode.InnerText.IndexOf('.');
                                if (pi >= 0) {
                                    string iPart = childNode.InnerText.Substring(0, pi);
                                    string fPart = childNode.InnerText.Substring(pi + 1, childNode.InnerText.Length - pi - 1);
                                    int iPartInt, fPartInt;
                                    if (int.TryParse(iPart, NumberStyles.Any, CultureInfo.InvariantCulture, out iPartInt) &&
                                      int.TryParse(fPart, NumberStyles.Any, CultureInfo.InvariantCulture, out fPartInt)) {
                                        if (assemblyName.Version.Major > iPartInt || (assemblyName.Version.Major == iPartInt && assemblyName.Version.Minor > fPartInt)) { //assembly version is greater than the max version
                                            break; //show no message
                                        }
                                    }
                                }
                            }
                            // Once a Model tag has matched, further Model tags are skipped, so
                            // several Model tags act as alternatives; ProductFamily and CTN work
                            // the same way.
                            if (!modelMatches && childNode.Name == "Model") {
                                modelTag = true;
                                foreach (PttParameters ptt in AppSettings.AllPttParameters) {
                                    if (string.CompareOrdinal(ptt.Model, childNode.InnerText) == 0) {
                                        modelMatches = true;
                                        break;
                                    }
                                }
                            }
                            if (!prodFamilyMatches && childNode.Name == "ProductFamily") {
                                prodFamilyTag = true;
                                foreach (PttParameters ptt in AppSettings.AllPttParameters) {
                                    if (string.CompareOrdinal(ptt.Family, childNode.InnerText) == 0) {
                                        prodFamilyMatches = true;
                                        break;
                                    }
                                }
                            }
                            // A CTN can match either the PTT parameters or the spread spectrum
                            // units.
                            if (!ctnMatches && childNode.Name == "CTN") {
                                ctnTag = true;
                                foreach (PttParameters ptt in AppSettings.AllPttParameters) {
                                    if (string.CompareOrdinal(ptt.Ctn, childNode.InnerText) == 0) {
                                        ctnMatches = true;
                                        break;
                                    }
                                }
                                if (!ctnMatches) {
                                    foreach (SpreadSpectrumUnit ss in AppSettings.AllSpreadSpectrumUnits) {
                                        if (string.CompareOrdinal(ss.Ctn, childNode.InnerText) == 0) {
                                            ctnMatches = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (childNode.Name == "Message") {
                                message = childNode.InnerText;
                            }
                        }
                        // An alert shows only with a positive number, a non-empty message, every
                        // present filter kind matched and its number not yet on the ignore list.
                        if (alertNumber > 0 && message.Length > 0 &&
                          ((!modelTag || modelMatches) && (!prodFamilyTag || prodFamilyMatches) && (!ctnTag || ctnMatches)) &&
                          !AppSettings.CheckAlertToIgnore(alertNumber)) {
                            // When the alert form returns true, the number joins the ignore list,
                            // so later checks skip that alert.
                            if (TdcAlertForm.ShowTdcAlertMessage(this, message)) {
                                AppSettings.AddAlertToIgnore(alertNumber);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows factory-only and model-specific controls according to the current authorization,
        /// and runs again whenever the authorization changes.
        /// </summary>
        private void UpdateVisibilityOfFactoryOnlyFeatures() {
            UpdateVisibilityOfFactoryOnlyLiveUplink();
            sstFactoryDiagnosticsLink.Visible = Authorization.IsFactoryUser;
            sstFactoryPasswordRecoveryLink.Visible = Authorization.IsFactoryUser;

            // The RX test entry depends on SPA authorization rather than on factory status.
            tgsRxTestChoice.Visible = Authorization.IsAuthorized(ProductModelType.SPA);
            logGlobalstarChoice.Visible = Authorization.IsFactoryUser;
        }

        private void Authorization_AuthorizationChanged(object sender, EventArgs e) {
            UpdateVisibilityOfFactoryOnlyFeatures();
        }

        /// <summary>
        /// Opens a new RX test window unless three are already open, as counted by
        /// TgsRxTestForm.OpenInstancesCount.
        /// </summary>
        private void tgsRxTestChoice_Click(object sender, EventArgs e) {
            if (TgsRxTestForm.OpenInstancesCount < 3) {
                TgsRxTestForm rxTestForm = new TgsRxTestForm();
                rxTestForm.Icon = Icon;
                // The window gets no owner; it is held in notOwnedForms until its FormClosed
                // handler removes it.
                notOwnedForms.Add(rxTestForm);
                rxTestForm.FormClosed += tgsRxTestForm_Closed;
                WindowHelper.ActivateForm(rxTestForm);
            }
            else {
                MessageBox.Show("You already have the maximum number of RX Test windows open.", "Zennetia Data Converter - RX Test Windows", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void tgsRxTestForm_Closed(object sender, EventArgs e) {
            // Removes the closed window from notOwnedForms, so the list no longer holds it.
            if (notOwnedForms.Contains(sender as Form)) {
                notOwnedForms.Remove(sender as Form);
            }
        }

        /// <summary>
        /// Disposes the designer components when called through Dispose, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
