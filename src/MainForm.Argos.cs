/*
 * Lets the user pick an Argos folder, Argos files or Uplink files, shows the configured Argos
 * transmitters as a checkable list, and runs a conversion in two stages. StartBuildingArgosDataSet
 * or StartBuildingUplinkMessageSet hands the sources to an IMessageRecordsCreator, which calls
 * back through OnArgosScanningFile while scanning and OnArgosRecordsCreated when the records
 * exist. OnArgosRecordsCreated groups the selected transmitters into one MsgDecoder per TPF in the
 * shared decoders list, drops decoders whose TPF is missing, and starts the first decoder. If no
 * decoder is left, it moves the processed source files instead and restores the buttons. The
 * decoder callbacks further down write each transmitter's outcome into the results column through
 * FindPttItem, which matches rows on the PttParameters object stored in each row's Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Text;  
using System.Windows.Forms;
using Zennetia.Tdc.Reports;
using Zennetia.Tpp;
using Zennetia.Windows;

namespace Zennetia.Tdc
{

  //============================================================================
  public partial class MainForm : Form
  {
    //--------------------------------------------------------------------------
    private void sourceBox_SizeChanged(object sender, EventArgs e)
    {
      // A folder or a single file is shown as a path, several files by their names. It is
      // re-compacted to the new width with its prefix counted.
      if (sourceType == SourceDataType.ArgosFolder)
        sourceBox.Text = SOURCENAME_ARGOS_FOLDER + ShellHelper.CompactPath(argosDir, sourceBox, SOURCENAME_ARGOS_FOLDER);
      else if (sourceType == SourceDataType.ArgosFromFiles && argosFileList.Count == 1)
        sourceBox.Text = SOURCENAME_ARGOS_FILE + ShellHelper.CompactPath(argosFileList[0], sourceBox, SOURCENAME_ARGOS_FILE);
      else if (sourceType == SourceDataType.UplinkFromFiles && uplinkFileList.Count == 1)
        sourceBox.Text = SOURCENAME_UPLINK_FILE + ShellHelper.CompactPath(uplinkFileList[0], sourceBox, SOURCENAME_UPLINK_FILE);
      else if (sourceType == SourceDataType.ArgosFromFiles && argosFileList.Count > 1)
        sourceBox.Text = SourceFilesText(SOURCENAME_ARGOS_FILE, argosFileList, sourceBox);
      else if (sourceType == SourceDataType.UplinkFromFiles && uplinkFileList.Count > 1)
        sourceBox.Text = SourceFilesText(SOURCENAME_UPLINK_FILE, uplinkFileList, sourceBox);
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Several files are named after their count: "2 Argos files: a.ds, b.ds".
    /// </summary>
    private static string SourceFilesText(string sourceName, List<string> files, Control box)
    {
      // The trimmed source name is pluralised after the count; with a name of "Argos file" and two
      // files this gives "2 Argos files: ".
      string text = files.Count + " " + sourceName.Trim() + "s: ";
      // Only the file names, without folders, are joined with ", ". The prefix is passed to
      // CompactString so its width is taken from the room left for the joined names.
      return text + ShellHelper.CompactString(string.Join(", ", files.ConvertAll(Path.GetFileName)), box, text);
    }

    //--------------------------------------------------------------------------
    protected void LoadPttView()
    {
      // The list is cleared first so that reloading does not duplicate rows.
      pttsView.Items.Clear();

      ListViewItem newItem;
      // Transmitters set to decode are added first and checked. Those that are active but not
      // decoding follow unchecked, so the checked rows always sit at the top after a load.
      foreach (PttParameters ps in AppSettings.SelectPttParameters(TxParametersType.Argos, "DecodingStatus", DecodingState.ActiveAndDecode))
      {
        // One empty string per column creates every subitem up front, so any column's Index can be
        // used to reach its subitem.
        newItem = new ListViewItem(new string[pttsView.Columns.Count]);
        // Without this the row's own style would override the colors set on individual subitems
        // such as the results cell.
        newItem.UseItemStyleForSubItems = false;
        newItem.SubItems[this.idColumn.Index].Text = MyTransmitters.BuildTxIdFromActiveParameters(ps);
        // The Tag carries the PttParameters back to RecordCurrentPttSelections and FindPttItem.
        newItem.Tag = ps;
        pttsView.Items.Add(newItem);

        // The row is checked only after it is in the view, so the ItemChecked handler runs for it
        // and refreshes the select and deselect buttons.
        newItem.Checked = true;
      }

      // Rows in this second group stay unchecked; RecordCurrentPttSelections later maps unchecked
      // rows back to ActiveNoDecode.
      foreach (PttParameters ps in AppSettings.SelectPttParameters(TxParametersType.Argos, "DecodingStatus", DecodingState.ActiveNoDecode))
      {
        newItem = new ListViewItem(new string[pttsView.Columns.Count]);
        newItem.SubItems[this.idColumn.Index].Text = MyTransmitters.BuildTxIdFromActiveParameters(ps);
        newItem.Tag = ps;
        pttsView.Items.Add(newItem);
      }

      // Refreshes the buttons once after loading. This also covers a list with no checked rows,
      // where no ItemChecked event fires.
      this.OnPttsViewItemsChanged();
    }

    //--------------------------------------------------------------------------
    private void selectAllButton_Click(object sender, EventArgs e)
    {
      // Checks every row; each change raises ItemChecked, which keeps the buttons and the convert
      // button current.
      this.SetAllSelections(true);
    }

    //--------------------------------------------------------------------------
    private void deselectAllButton_Click(object sender, EventArgs e)
    {
      // Unchecks every row, with the same per-row event updates as selecting all.
      this.SetAllSelections(false);
    }

    //--------------------------------------------------------------------------
    private void SetAllSelections(bool setting)
    {
      // Each Checked change raises ItemChecked, so button state is re-evaluated once per row.
      foreach (ListViewItem item in pttsView.Items)
      {
        item.Checked = setting;
      }
    }

    //--------------------------------------------------------------------------
    private void OnPttsViewItemsChanged()
    {
      // Select all is offered only while some row is unchecked, and deselect all only while some
      // row is checked. With an empty list both are disabled, since 0 < 0 and 0 > 0 are false.
      this.selectAllButton.Enabled = pttsView.CheckedItems.Count < pttsView.Items.Count;
      this.deselectAllButton.Enabled = pttsView.CheckedItems.Count > 0;

      // Whether conversion may start also depends on the checked rows, so it is re-evaluated here.
      this.EnableDisableConvertButton();
    }

    //--------------------------------------------------------------------------
    private void pttsView_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
      // Uses the same button rules as OnPttsViewItemsChanged. A NullReferenceException raised
      // while updating is ignored, and the check change itself still stands.
      try
      {
        this.selectAllButton.Enabled = pttsView.CheckedItems.Count < pttsView.Items.Count;
        this.deselectAllButton.Enabled = pttsView.CheckedItems.Count > 0;

        this.EnableDisableConvertButton();
      }
      catch (NullReferenceException) { }
    }

    //--------------------------------------------------------------------------
    private void RecordCurrentPttSelections()
    {
      // Disk writes are delayed while every row's status is set, so the changes are written
      // together once the flag is cleared.
      AppSettings.DelayDiskWrites = true;
      // Checked rows become ActiveAndDecode and unchecked rows ActiveNoDecode, the two states that
      // LoadPttView reads back.
      foreach (ListViewItem item in pttsView.Items)
      {
        ((PttParameters)item.Tag).DecodingStatus = item.Checked ? DecodingState.ActiveAndDecode : DecodingState.ActiveNoDecode;
      }
      // Clearing the flag lets the delayed writes reach the disk.
      AppSettings.DelayDiskWrites = false;
    }

    //--------------------------------------------------------------------------
    private void InitPttResultsColumn()
    {
      // Checked rows show "Scanning..." and unchecked rows stay blank. The blank text matters
      // because OnArgosScanningFile and OnArgosRecordsCreated only rewrite results cells that are
      // non-empty.
      foreach (ListViewItem item in pttsView.Items)
      {
        item.SubItems[this.resultsColumn.Index].Text = item.Checked ? "Scanning..." : String.Empty;
        // The results cell's Tag and color are reset so nothing from an earlier run lingers.
        item.SubItems[this.resultsColumn.Index].Tag = null;
        item.SubItems[this.resultsColumn.Index].ForeColor = System.Drawing.SystemColors.WindowText;
      }
    }

    //--------------------------------------------------------------------------
    private void UpdatePttResults(PttParameters p, string results)
    {
      // Parameters with no row in the view are ignored, so callers may pass any record, including
      // one that is not listed.
      ListViewItem item = this.FindPttItem(p);
      if (item != null)
      {
        item.SubItems[this.resultsColumn.Index].Text = results;
        item.SubItems[this.resultsColumn.Index].Tag = null;
        item.SubItems[this.resultsColumn.Index].ForeColor = System.Drawing.SystemColors.WindowText;
      }
    }

    //--------------------------------------------------------------------------
    private ListViewItem FindPttItem(PttParameters p)
    {
      // Returns the first row whose Tag is this same PttParameters instance, or null when no row
      // matches.
      ListViewItem foundIt = null;

      // The loop stops as soon as a row is found.
      for (int i = 0; foundIt == null && i < pttsView.Items.Count; i++)
      {
        // The match is by reference on the Tag, so an equal but separate PttParameters object is
        // not found.
        if ((PttParameters)pttsView.Items[i].Tag == p)
          foundIt = pttsView.Items[i];
      }

      return foundIt;
    }

    //--------------------------------------------------------------------------
    private void changeDataSourceButton_Click(object sender, EventArgs e)
    {
      // The dialog opens on the current source type and its folder or file list.
      DataSourceForm f = new DataSourceForm(TxParametersType.Argos);
      f.SelectedType = sourceType;
      if (sourceType == SourceDataType.ArgosFolder)
        f.SelectedFolder = argosDir;
      else if (sourceType == SourceDataType.ArgosFromFiles)
      {
        // A list that was never created is simply not passed to the dialog.
        if (argosFileList != null)
          f.SelectedFiles = argosFileList.ToArray();
      }
      else if (sourceType == SourceDataType.UplinkFromFiles)
      {
        if (uplinkFileList != null)
          f.SelectedFiles = uplinkFileList.ToArray();
      }

      // Starting from Cancel means nothing changes if the dialog is not shown.
      DialogResult result = DialogResult.Cancel;
      // The flag keeps a second modal dialog from opening while one is already waiting for the
      // user.
      if (!this.waitingForModalResponse)
      {
        this.waitingForModalResponse = true;
        result = f.ShowDialog(this);
        this.waitingForModalResponse = false;
      }

      // On OK the dialog's type replaces the current one and is saved as the last data source.
      if (result == DialogResult.OK)
      {
        // The previous type is kept so OnSourceChanged can compare it with the new one.
        SourceDataType oldSourceType = this.sourceType;
        this.sourceType = f.SelectedType;
        AppSettings.LastDataSource = this.sourceType;
        if (this.sourceType == SourceDataType.ArgosFolder)
          argosDir = f.SelectedFolder;
        else if (sourceType == SourceDataType.UplinkFromFiles)
        {
          // The existing list is reused or created, then refilled with exactly the dialog's files.
          if (uplinkFileList == null)
            uplinkFileList = new List<string>();
          else
            uplinkFileList.Clear();
          uplinkFileList.AddRange(f.SelectedFiles);
        }
        else if (sourceType == SourceDataType.ArgosFromFiles)
        {
          // Same reuse-and-refill as the Uplink list, for Argos files.
          if (argosFileList == null)
            argosFileList = new List<string>();
          else
            argosFileList.Clear();
          argosFileList.AddRange(f.SelectedFiles);
        }

        // Called only after the new type and its folder or files are stored.
        OnSourceChanged(oldSourceType, false);
      }
      // The dialog is disposed whether or not it was accepted.
      f.Dispose();
    }

    //--------------------------------------------------------------------------
    private void StartBuildingUplinkMessageSet()
    {
      // The set is filled with ID mappings before parsing begins.
      UplinkMessageSet uplinkSet = new UplinkMessageSet();

      // Uplinks don't have a database, and thus don't have a product or model associated with them.
      // We first need to determine which PTT hex IDs are allowed be decoded.
      // Then we pass this list to UplinkMessageSet. 
      // Then UplinkMessageSet checks against this list when it's parsing messages.
      foreach (PttParameters p in AppSettings.SelectPttParameters(TxParametersType.Argos, "DecodingStatus", DecodingState.ActiveAndDecode))
      {
        // Only transmitters marked to decode are mapped, so hex IDs of other transmitters are not
        // matched by the set.
        uplinkSet.AddHexIdToDecIdMapping(p.HexId, p.DecimalId);
      }

      // The list of files to move is emptied at the start of each run, so it only ever names this
      // run's processed files.
      if (moveFileList == null)
        moveFileList = new List<string>();
      else
        moveFileList.Clear();

      // The records are built from the chosen Uplink files. ApproveUplinkRepair decides on damaged
      // files, and the two callbacks report progress and the finished records.
      iMessageRecordsCreator = new IMessageRecordsCreator(uplinkSet, uplinkFileList.ToArray(), this,
                                                              new UplinkMessageSet.PermitRepair(this.ApproveUplinkRepair),
                                                              this.OnArgosScanningFile,
                                                              this.OnArgosRecordsCreated
                                                              );
      // The field is kept so BorrowArgosTppSession can add mappings it finds later while decoding
      // Uplink data.
      uplinkMessageSet = uplinkSet;
    }

    //--------------------------------------------------------------------------
    private void StartBuildingArgosDataSet()
    {
      // 1. Figure out which files to process
      string[] fileList = new string[0];
      // A file source uses its list. Any other source leaves fileList empty, and the folder path
      // is used further down.
      if (this.sourceType == SourceDataType.ArgosFromFiles)
      {
        fileList = argosFileList.ToArray();
      }
      else
      {
        try
        {
          // A missing folder only produces a warning, and processing continues with the folder
          // path.
          if (!Directory.Exists(this.argosDir))
          {
            MessageBox.Show(this, "Folder " + this.argosDir + Environment.NewLine + "does not exist.", "Zennetia Data Converter - No input files", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        }
        catch (IOException)
        {
          // An IOException while checking the folder gets the same warning.
          MessageBox.Show(this, "Folder " + this.argosDir + Environment.NewLine + "does not exist.", "Zennetia Data Converter - No input files", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }//end folder or files

      // 2. If messages are parsed,  we will want to move the original source files to somewhere else,
      // so that once the conversion process is complete, technicians can look at a small number of remaining
      // uplink files to find bad/broken data that isn't able to be processed automatically by TDC.
      if (moveFileList == null)
        moveFileList = new List<string>();
      else
        moveFileList.Clear();

      // 3. Figure out which transmitters to include
      PttParameters[] activeParameters = AppSettings.AllPttParameters.RetrieveAllActive(TxParametersType.Argos);
      // Every active Argos transmitter is passed by decimal ID, whether or not it is marked to
      // decode. Below, a non-empty file list selects the file-based constructor; an empty list,
      // from a folder source or a file source with no files, makes the creator read argosDir.
      string[] convertIds = new string[activeParameters.Length];
      for (int i = 0; i < activeParameters.Length; i++)
      {
        // Each ID is copied from the matching position in activeParameters.
        convertIds[i] = activeParameters[i].DecimalId;
      }

      // 4. Begin constructing message records from the source files.
      if (fileList.Length > 0)
        this.iMessageRecordsCreator = new IMessageRecordsCreator(
                                                              new ArgosDataSet(AppSettings.DecimalA1Mode),
                                                              fileList,
                                                              convertIds,
                                                              this,
                                                              new ArgosDataSet.PermitRepair(this.ApproveArgosDsRepair),
                                                              this.OnArgosScanningFile,
                                                              this.OnArgosRecordsCreated
                                                              );
      else
        this.iMessageRecordsCreator = new IMessageRecordsCreator(
                                                              new ArgosDataSet(AppSettings.DecimalA1Mode),
                                                              this.argosDir,
                                                              convertIds,
                                                              this,
                                                              new ArgosDataSet.PermitRepair(this.ApproveArgosDsRepair),
                                                              this.OnArgosScanningFile,
                                                              this.OnArgosRecordsCreated
                                                              );
    }

    //--------------------------------------------------------------------------
    private void OnArgosScanningFile(string filename, int fileNumber, int fileCount)
    {
      try
      {
        // The status shows only the file name. If GetFileName throws ArgumentException, the full
        // string is shown instead.
        filename = Path.GetFileName(filename);
      }
      catch (ArgumentException) {}

      string scanningStr;
      // With several files both texts carry the position. For file 2 of 5 named a.ds the status
      // reads "Scanning file 2 of 5 ("a.ds") ..." and each active row reads "Scanning file 2 of 5
      // ...".
      if (fileCount > 1)
      {
        this.argosStatusTB.Text = string.Format(CultureInfo.InvariantCulture, "Scanning file {0} of {1} (\"{2}\") ...", fileNumber, fileCount, filename);
        scanningStr = string.Format(CultureInfo.InvariantCulture, "Scanning file {0} of {1} ...", fileNumber, fileCount);
      }
      else
      {
        this.argosStatusTB.Text = string.Format(CultureInfo.InvariantCulture, "Scanning file \"{0}\" ...", filename);
        scanningStr = "Scanning file ...";
      }

      // Only rows with text in their results cell are updated, which leaves unchecked rows blank.
      foreach (ListViewItem item in pttsView.Items)
      {
        if (item.SubItems[this.resultsColumn.Index].Text.Length != 0)
        {
          item.SubItems[this.resultsColumn.Index].Text = scanningStr;
          item.SubItems[this.resultsColumn.Index].Tag = null;
          item.SubItems[this.resultsColumn.Index].ForeColor = System.Drawing.SystemColors.WindowText;
        }
      }
    }

    //--------------------------------------------------------------------------
    private void OnArgosRecordsCreated(IMessageRecords dataset, string[] processedFiles, string[] inaccessibleFiles, string[] badFormatFiles)
    {
      // The scanning status is cleared once the records exist.
      this.argosStatusTB.Text = String.Empty;
      // The work runs only while a creator is registered. Disposing it and setting the field to
      // null keeps a second call from repeating it.
      if (this.iMessageRecordsCreator != null)
      {
        this.iMessageRecordsCreator.Dispose();
        this.iMessageRecordsCreator = null;
        // The records are made: from here the decoders keep the window busy.
        this.preparingToConvertFlag = false;
        
        // Note the status of each processed file for possible relocation when the 
        // current data converting process is complete.
        if (AppSettings.MoveSourceFiles)
          this.moveFileList.AddRange(processedFiles);

        // Tell the user which files weren't allowed to be scanned because of permissions,
        // locked usage, etc.
        if (inaccessibleFiles.Length > 0)
          OnInaccessibleSourceFiles(inaccessibleFiles);

        // Extract the bad format files that have extensions .aws and .xml
        // Do not report about badformat .ds or .txt type files, as users often throw Microsoft Access databases
        // and other file types in their Argos folder that might produce some error (false positive).
        List<string> badFilesToReport = new List<string>(badFormatFiles.Length);
        // Only .aws and .xml files are reported, matched case-insensitively, so "DATA.XML" is
        // listed while a bad "x.ds" is not.
        foreach (string pathname in badFormatFiles)
        {
          if (String.Compare(Path.GetExtension(pathname), ".aws", StringComparison.OrdinalIgnoreCase) == 0 ||
              String.Compare(Path.GetExtension(pathname), ".xml", StringComparison.OrdinalIgnoreCase) == 0)
          {
            badFilesToReport.Add(pathname);
          }
        }
        if (badFilesToReport.Count > 0)
        {
          // The wording follows the count. One file gives "The following source file was
          // invalid:", three give "The following source files were invalid:".
          string msg = string.Format(CultureInfo.InvariantCulture, "The following source file{0} invalid:{1}", badFilesToReport.Count == 1 ? " was" : "s were", Environment.NewLine);
          foreach (string s in badFilesToReport)
            msg += Environment.NewLine + s;

          // The title adds a plural "s" only when more than one file is listed.
          MessageBox.Show(this, msg, String.Format(CultureInfo.InvariantCulture, "{0} - Invalid File{1}", "Zennetia Data Converter", badFilesToReport.Count == 1 ? String.Empty : "s"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        // Tell the user which were the bad ones
        foreach (ListViewItem item in pttsView.Items)
        {
          // Every active row first gets the no-messages text. Rows whose transmitter has messages
          // are overwritten in the loop below.
          if (item.SubItems[this.resultsColumn.Index].Text.Length != 0)
          {
            item.SubItems[this.resultsColumn.Index].Text = MainForm.NO_MESSAGES_TO_CONVERT;
            item.SubItems[this.resultsColumn.Index].Tag = null;
            item.SubItems[this.resultsColumn.Index].ForeColor = System.Drawing.SystemColors.WindowText;
          }
        }

        // Create the decoders and tell the user that conversion is pending
        PttParameters ps;
        PttParameters[] matchedActiveNoDecodeParameters;
        // Only transmitters that actually appear in the records are visited.
        foreach (string id in dataset.Transmitters)
        {
          // A null result means this ID has no parameters set to decode.
          ps = AppSettings.AllPttParameters.RetrieveArgosDecoding(id);
          if (ps == null)
          {
            // User could have messages to decode for this ID, but not selected it for decoding
            matchedActiveNoDecodeParameters = AppSettings.AllPttParameters.RetrieveByArgosId(id);
            // A null or empty result leaves ps null, and then the row is not marked.
            if (matchedActiveNoDecodeParameters != null && matchedActiveNoDecodeParameters.Length > 0)
            {
              // Only a record that is active but not decoding is used for the warning.
              foreach (PttParameters p in matchedActiveNoDecodeParameters)
              {
                if (p.DecodingStatus == DecodingState.ActiveNoDecode)
                {
                  ps = p;
                  break; // Can break because any filter matching these parameters has same ID.
                }
              }
            }

            if (ps != null)
            {
              // The warning is written only if that transmitter is listed in the view.
              ListViewItem lvItem = this.FindPttItem(ps);
              if (lvItem != null)
              {
                // The dark red text tells the user that data exists for a transmitter they left
                // unchecked.
                lvItem.SubItems[this.resultsColumn.Index].Text = "Messages available, transmitter not selected";
                lvItem.SubItems[this.resultsColumn.Index].Tag = null;
                lvItem.SubItems[this.resultsColumn.Index].ForeColor = Color.DarkRed;
              }
            }
          }
          else
          {
            // The transmitter joins the decoder for its TPF, or a new decoder is created for it.
            ConnectParametersToArgosDecoder(ps, dataset);
            // The row now waits until its decoder runs.
            this.UpdatePttResults(ps, "Waiting to convert ...");
          }
        }

        // Get rid of decoders that involve missing TPFs
        for (int i = decoders.Count - 1; i >= 0; i--)
        {
          // The loop runs backwards so RemoveAt does not shift a decoder that has not been checked
          // yet.
          if (!File.Exists(decoders[i].TpfName))
          {
            // The user is told about every transmitter that relied on the missing TPF before its
            // decoder is removed.
            HandleMissingTpfForArgosDecoder(decoders[i]);
            decoders.RemoveAt(i);
          }
        }

        // Begin the decoding process ...
        if (decoders.Count == 0) // and we're done
        {
          // Move the processed source files (that apply to the conversion) to someplace else,
          // so that once the conversion process is complete, technicians can look at a small number of remaining
          // uplink files to find bad/broken data that isn't able to be processed automatically by TDC.
          if (AppSettings.MoveSourceFiles && Directory.Exists(AppSettings.MoveSourceFilesDest) && moveFileList != null)
          {
            // A move is attempted only when moving is enabled, the destination folder exists and
            // the list exists.
            string pathnameDest;
            // On success the entry is removed and fileI stays put; on failure the path is recorded
            // and fileI advances. For [a, b, c] where only b fails, the list ends as [b].
            int fileI = 0;
            StringBuilder badMoves = new StringBuilder();
            while (fileI < moveFileList.Count)
            {
              string pathnameSrc = moveFileList[fileI];
              // The file keeps its name in the destination folder, so a file already there with
              // that name makes the move fail.
              pathnameDest = Path.Combine(AppSettings.MoveSourceFilesDest, Path.GetFileName(pathnameSrc));
              try
              {
                // Note that File.Replace() should work, but what if the filenames differ only by some uppercase/lowercase letters?
                // Would it be considered a different filename hence causing an error
                // when trying to move the file because of already existing file by this name?
                // Furthermore, what would happen if its "copy original" behavior would replace the
                // destination file even for a file that didn't differ by only capitalization?
                // If it worked as expected, then what about the ReadOnly attribute of the file being overwritten?
                // So leaving this function to simple File.Move for now.
                File.Move(pathnameSrc, pathnameDest);
                // Removing the moved entry shifts the next file into the same index.
                moveFileList.RemoveAt(fileI);
              }
              catch
              {
                // Any exception counts as a failed move and leaves the file in the list.
                badMoves.AppendLine(pathnameSrc);
                // Advancing past the failed file ends the loop once every entry has been tried.
                fileI++;
              }
            }

            // Whatever is left in the list is exactly the set of files that could not be moved.
            if (moveFileList.Count > 0)
            {
              // Singular and plural wording in the message and its title depend on this count.
              bool single = moveFileList.Count == 1;
              // Placeholder {0} adds "s", {1} is a line break, {2} lists the failed paths, {3} is
              // "a " for one file, and {4} is "its" or "their".
              MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "TDC failed to move the following source file{0} to the \"Old Source Data\" folder:{1}{1}{2}{1}There may already be {3}file{0} in that folder with the same name{0},{1}or TDC might not have proper permissions to move the file{0} from{1}{4} current location to the \"Old Source Data\" folder.", single ? String.Empty : "s", Environment.NewLine, badMoves.ToString(), single ? "a " : String.Empty, single ? "its" : "their"), "Zennetia Data Converter - Unable to Move File" + (single ? String.Empty : "s"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
          }

          // Re-enable buttons that were disabled while decoding was in progress.
          this.EnableDisableConvertButton();
          // With nothing to decode, the controls disabled during conversion are enabled again and
          // the stop button gives way to the convert button.
          this.editPttsButton.Enabled = true;
          this.changeSourceButton.Enabled = true;
          this.downloadArgosWebServicesLink.Enabled = true;
          this.awsPicture.Enabled = true;
          this.optionsMenu.Enabled = true;
          this.stopButton.Hide();
          this.convertButton.Show();
          this.convertButton.Focus();
          // The status box is hidden once conversion has ended.
          this.argosStatusTB.Visible = false;
        }
        else // have some decoding to do ...
        {
          // Only the first decoder is started here. nextDecoderIndex names the decoder to run
          // after it.
          decoders[0].Start(this);
          // Index 1 points to the second decoder in the list.
          nextDecoderIndex = 1;
        }
      }
    }

    //--------------------------------------------------------------------------
    private bool ApproveUplinkRepair(string filename, int minErrorCount, int totalSections)
    {
      // Returns true only when the user agrees to skip the faulty sections.
      bool approve;
      string msg;
      // When the errors reach or exceed the number of sections, nothing usable remains, so the
      // file is refused without asking.
      if (minErrorCount >= totalSections)
      {
        approve = false;
        msg = "The following input file selected for conversion does not seem to contain any usable" + Environment.NewLine +
              "message data." + Environment.NewLine +
              Environment.NewLine + filename + Environment.NewLine +
              Environment.NewLine + "Please make sure that your Uplink data is in Normal (not Diagnostic) format.";
        MessageBox.Show(this, msg, "Zennetia Data Converter - Uplink Data Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      else
      {
        // The wording follows the count. Three errors read "at least 3 formatting errors ... skip
        // over these errors?", and one reads "error ... this error".
        msg = String.Format(CultureInfo.InvariantCulture, "The following Uplink data file has at least {0} formatting error{1}.  This file " + Environment.NewLine +
                                                     "could be corrupt, or it could contain extra text from the Uplink data capturing process." + Environment.NewLine +
                                                     Environment.NewLine + "{2}" + Environment.NewLine +
                                                     Environment.NewLine + "Do you still want TDC to attempt to process this file and skip over th{3} error{1}?", minErrorCount, minErrorCount == 1 ? "" : "s", filename, minErrorCount == 1 ? "is" : "ese");
        // Any answer other than Yes refuses the repair.
        approve = (MessageBox.Show(this, msg, "Zennetia Data Converter - Uplink Data Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
      }
      return approve;
    }

    //--------------------------------------------------------------------------
    private bool ApproveArgosDsRepair(string filename, int minErrorCount, int totalSections)
    {
      // Uses the same rules as ApproveUplinkRepair, but adds a reminder about the Argos data
      // format.
      bool approve;
      string msg, specificReminderMsg;
      // The reminder matches the decimal A1 mode setting used when the ArgosDataSet was built.
      if (AppSettings.DecimalA1Mode)
        specificReminderMsg = ARGOS_DATA_REMINDERA1;
      else
        specificReminderMsg = ARGOS_DATA_REMINDERA2;

      // A file whose errors cover all its sections is refused without asking.
      if (minErrorCount >= totalSections)
      {
        approve = false;
        msg = "The following input file selected for conversion does not seem to contain any usable" + Environment.NewLine +
              "message data." + Environment.NewLine +
              Environment.NewLine + filename + Environment.NewLine +
              Environment.NewLine + specificReminderMsg;
        MessageBox.Show(this, msg, "Zennetia Data Converter - Argos Data Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      else
      {
        // One error gives "this error" and "section"; more give "these errors" and "sections".
        msg = String.Format(CultureInfo.InvariantCulture, "The following Argos data file has at least {0} formatting error{1}.  This file from Argos" + Environment.NewLine +
                                                       "could be corrupt, or it could be in the wrong format." + Environment.NewLine +
                                                       Environment.NewLine + "{2}" + Environment.NewLine +
                                                       Environment.NewLine + "Do you still want TDC to attempt to process this file and skip the section{1}" + Environment.NewLine +
                                                       "that contain th{3} error{1}?", minErrorCount, minErrorCount == 1 ? "" : "s", filename, minErrorCount == 1 ? "is" : "ese");
        approve = (MessageBox.Show(this, msg, "Zennetia Data Converter - Argos Data Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
      }
      return approve;
    }

    //--------------------------------------------------------------------------
    private void HandleMissingTpfForArgosDecoder(MsgDecoder decoder)
    {
      // The header is worded in the plural when the decoder holds more than one transmitter.
      string errorDescrip = String.Format(CultureInfo.InvariantCulture, "The following TPF File is missing:{0}{0}{1}{0}{0}Zennetia Data Converter cannot convert Argos messages from{0}the following transmitter{2} without this file:{0}{0}", Environment.NewLine, decoder.TpfName, decoder.SelectedIDs.Length == 1 ? "" : "s");
      PttParameters ps;
      foreach (string id in decoder.SelectedIDs)
      {
        // Each transmitter on this decoder is listed in the message and has its row marked.
        ps = AppSettings.AllPttParameters.RetrieveArgosDecoding(id);
        errorDescrip += MyTransmitters.BuildTxIdFromActiveParameters(ps, 50) + Environment.NewLine;

        // The row is marked before the message box is shown.
        this.UpdatePttResults(ps, "Could not find or access TPF File");
      }

      MessageBox.Show(this, errorDescrip, "Zennetia Data Converter - Missing TPF", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    //--------------------------------------------------------------------------
    private void ConnectParametersToArgosDecoder(PttParameters p, IMessageRecords msgSet)
    {
      //find the decoder for this item's TPF
      int i = 0;
      // The decoders are searched in order for one whose TPF name matches, ignoring case.
      bool foundDecoder = false;
      while (i < decoders.Count && !foundDecoder)
      {
        // The comparison ignores case, so "A.TPF" and "a.tpf" share one decoder.
        foundDecoder = (String.Compare(decoders[i].TpfName, p.TpfName, StringComparison.OrdinalIgnoreCase) == 0);
        // i is incremented even after a match, so the matching decoder sits at i - 1.
        i++;
      }

      if (foundDecoder)
      {
        // Transmitters sharing a TPF are added to one decoder's ID list.
        MsgDecoder decoder = decoders[i - 1];
        // lengthen the transmitter ID array and add this transmitter to it
        string[] temp;
        // A new array one element longer takes the old IDs, with this transmitter placed last.
        temp = new string[decoder.SelectedIDs.Length + 1];
        decoder.SelectedIDs.CopyTo(temp, 0);
        temp[temp.Length - 1] = p.DecimalId;
        // The property is given the new array as a whole.
        decoder.SelectedIDs = temp;
      }
      else //decoder doesn't exist
      {
        // create a new decoder and set its starting up values
        MsgDecoder d = new MsgDecoder(msgSet,
                                      p.TpfName,
                                      Authorization.AuthorizationLevel,
                                      TDC.TDC_POSITION_LOG_DATA,
                                      TDC.TDC_PROCESSED_QFPS,
                                      TDC.TDC_EPHEMERIS_DATA,
                                      TDC.TDC_LEAP_SECOND_LOG_FILE,
                                      TDC.TDC_QFP_CLOCK_DRIFT_LOG_FILE,
                                      AppSettings.TransmitterComments.ToDictionary(),
                                      AppSettings.ReportDestDir,
                                      AppSettings.GpsDirectionFormat,
                                      AppSettings.GpsUTMDatumType,
                                      AppSettings.ReportFormat,
                                      AppSettings.RepeatUnitId,
                                      AppSettings.ShowSeparateTimeColumns,
                                      AppSettings.DiscardCondensedErrors,
                                      AppSettings.LimitRows65K,
                                      AppSettings.ReportFileMode,
                                      Authorization.IsFactoryUser,
                                      true,
                                      AppSettings.ShowGoogleEarthLocationNames,
                                      AppSettings.ShowArgosDiagColumns,
                                      AppSettings.SmartIntegrateApiKey);
        // The new decoder joins the shared list in the order transmitters were found, which is the
        // order it starts in.
        this.decoders.Add(d);

        // set up decoding parameters
        d.HandleDecodeFailure = new DecodeFailureHandler(this.ArgosDecodeFailed);
        // Each decoder event is routed to a handler on this form that updates the matching rows.
        d.HandleTpfLoadFailure = new TpfLoadFailureHandler(this.ArgosTpfLoadFailed);
        d.LoanTppSession = new TppSessionBorrower(this.BorrowArgosTppSession);
        d.HandleIdNotSupported = new IdNotSupportedHandler(this.ArgosIdNotSupported);
        d.HandleNoMessages = new NoMessagesHandler(this.NoArgosMessagesToDecode);
        d.HandleUnauthorizedModel = new UnauthorizedModelHandler(this.UnauthorizedArgosModel);
        d.ReportProgress = new DecodeProgressHandler(this.ReportArgosProgress);
        d.HandleDecodeFinished = new DecodeCompleteHandler(this.ArgosDecodeFinished);
        d.HandleEphemerisDownloadFailure = new InternetDownloadFailureHandler(this.OnEphemerisDownloadFailure);

        // The decoder starts with this one transmitter; later ones with the same TPF are appended
        // above.
        d.SelectedIDs = new string[] { p.DecimalId };
        // Handlers for append errors are set only when reports are appended to existing files.
        if (AppSettings.ReportFileMode == ReportFileMode.AppendDataToFile)
        {
          d.HandleWrongDataSourceAppendError = new Report.AppendError(this.HandleWrongDataSourceAppendError);
          d.HandleGenericAppendError = new Report.AppendError(this.HandleGenericAppendError);
          d.HandleAppendReadError = new Report.AppendError(this.HandleAppendReadError);
        }
        // Spyglass errors and report failures are handled whatever the file mode.
        d.HandleSpyglassError = new HandleSpyglassReportError(this.HandleSpyglassError);
        d.ReportFailed = HandleReportFailure;
      }
    }

    //--------------------------------------------------------------------------
    private void UnauthorizedArgosModel(MsgDecoder decoder, string[] decimalIds, string model)
    {
      // Builds one message that lists every transmitter the decoder refused.
      StringBuilder sb = new StringBuilder(1000);
      // {1} is the model, and {2} gives "transmitters" when more than one ID is listed.
      sb.AppendFormat(CultureInfo.InvariantCulture, "You do not have the proper authorization code to convert data from model \"{1}\".{0}Zennetia Data Converter did not convert data for the following transmitter{2}:{0}", Environment.NewLine, model, decimalIds.Length > 1 ? "s" : "");
      PttParameters ps;
      foreach (string s in decimalIds)
      {
        ps = AppSettings.AllPttParameters.RetrieveArgosDecoding(s);
        // Each row is marked before the message appears.
        this.UpdatePttResults(ps, MainForm.UNAUTHORIZED_MODEL_MSG);
        sb.AppendLine();
        sb.Append(MyTransmitters.BuildTxIdFromActiveParameters(ps, 50));
      }

      MessageBox.Show(this, sb.ToString(), "Zennetia Data Converter - Unauthorized Model", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      // Resetting the length clears the builder's text.
      sb.Length = 0;
    }
    //--------------------------------------------------------------------------
    private void NoArgosMessagesToDecode(MsgDecoder decoder, string decimalId)
    {
      // The transmitter's row gets the same no-messages text used when scanning finishes.
      PttParameters p = AppSettings.AllPttParameters.RetrieveArgosDecoding(decimalId);
      this.UpdatePttResults(p, MainForm.NO_MESSAGES_TO_CONVERT);
    }

    //--------------------------------------------------------------------------
    private void ArgosIdNotSupported(MsgDecoder decoder, string decimalId)
    {
      PttParameters p = AppSettings.AllPttParameters.RetrieveArgosDecoding(decimalId);
      // Without parameters for this ID there is no message to show and nothing to delete.
      if (p != null)
      {
        string msg = "Zennetia Data Converter cannot convert data from the following transmitter " + Environment.NewLine +
                     "because its associated TPF File no longer contains the transmitter's parameters." + Environment.NewLine +
                     Environment.NewLine + MyTransmitters.BuildTxIdFromActiveParameters(p) + Environment.NewLine +
                     Environment.NewLine + "The TPF is \"" + p.TpfName + "\"";
        MessageBox.Show(this, msg, "Zennetia Data Converter - Conversion Parameters Missing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        // After the warning, the parameter record is deleted because its TPF no longer holds this
        // transmitter.
        p.Delete();
      }
    }

    //--------------------------------------------------------------------------
    private void ArgosDecodeFailed(MsgDecoder decoder, string id, string errorMsg)
    {
      // The decoder's error text is shown after "Error: " in the transmitter's row.
      PttParameters p = AppSettings.AllPttParameters.RetrieveArgosDecoding(id);

      this.UpdatePttResults(p, "Error: " + errorMsg);
    }

    //--------------------------------------------------------------------------
    private void ArgosTpfLoadFailed(object loader, string fileName, string errorMsg)
    {
      // The incoming error text is replaced by a message that names only the TPF file name.
      errorMsg = String.Format(CultureInfo.InvariantCulture, "Zennetia Data Converter could not load parameter file \"{0}\"." + Environment.NewLine + Environment.NewLine + "This file may require a newer version of Zennetia Data Converter.", Path.GetFileName(fileName));
      MessageBox.Show(this, errorMsg, "Zennetia Data Converter - Load Parameters Failed", MessageBoxButtons.OK);

      // The rows are marked only when the loader is a MsgDecoder; otherwise just the message box
      // is shown.
      MsgDecoder d = loader as MsgDecoder;
      if (d != null)
      {
        PttParameters p;
        foreach (string id in d.SelectedIDs)
        {
          // I need to find the pant pttview item associated with this decoder
          p = AppSettings.AllPttParameters.RetrieveArgosDecoding(id);
          // Every transmitter on the failed decoder shows the load failure.
          this.UpdatePttResults(p, "Could not load TPF File.");
        }
      }
    }

    //--------------------------------------------------------------------------
    private void BorrowArgosTppSession(object loaner, TppSession tpp)
    {
      // Checks each transmitter on the decoder against the loaded TPF and brings its stored IDs,
      // model and timestamps up to date, adding or removing IDs on the decoder as needed.
      MsgDecoder d = loaner as MsgDecoder;
      if (d != null)
      {
        PttParameters ps;
        TppSession.ArgosUnitAttributes attr;
        // The loop walks a copy of the starting IDs, so SelectedIDs can be replaced with new
        // arrays during the loop.
        string[] origSelectedIds = (string[])d.SelectedIDs.Clone();
        foreach (string origId in origSelectedIds)
        {
          ps = AppSettings.AllPttParameters.RetrieveArgosDecoding(origId);
          // Units are first looked up by the stored Ctn.
          attr = tpp.GetArgosUnitAttributes(ps.Ctn);
          if (attr == null)
          {
            // When the Ctn is not found, the unit is searched by its decimal ID, which means the
            // TPF now lists that ID under a different Ctn.
            attr = tpp.FindArgosUnitAttributes(origId);
            if (attr != null)
            {
              ps.Delete(); // Delete the old record

              // The record for the new Ctn in this TPF, if one exists, takes over the IDs.
              PttParameters ps2 = AppSettings.AllPttParameters.Retrieve(TxParametersType.Argos, attr.Ctn, tpp.CurrentFileInfo.FullName);
              bool doRemoveId = true;
              if (ps2 != null)
              {
                ps2.DecimalId = attr.DecimalId;
                ps2.HexId = attr.HexId;
                // The ID stays on the decoder only when that record is set to decode.
                doRemoveId = (ps2.DecodingStatus != DecodingState.ActiveAndDecode);
              }

              if (doRemoveId)
              {
                // Remove the hex id from the list of 'join' items that
                // will be included in the UplinkMessageSet when its created. 
                // The hexA1 id will no longer be included here due to updated contents
                // in the tpf file detected by matching ctn numbers.
                List<string> listIds = new List<string>(d.SelectedIDs);
                // A transmitter with no decoding record for its new Ctn is dropped from this
                // decoder.
                listIds.Remove(origId);
                d.SelectedIDs = listIds.ToArray();
              }
            }
          }
          else
          {
            // I can write on ps because it will get written at the end
            // of this function before updating any attributes, so they'll end up saved cleanly.
            if (ps.FileTimeStamp != tpp.CurrentFileInfo.LastWriteTimeUtc.Ticks ||
                ps.HexId.Length == 0 ||
                ps.Model.Length == 0 ||
                ps.ModelType == ProductModelType.Unknown)
            {
              // BeginUpdate and EndUpdate wrap all the field changes into one update.
              ps.BeginUpdate();

              // update the DecodingStatus of the PttParameters
              if (ps.DecimalId != attr.DecimalId)
              {
                List<string> newSelectedIds = new List<string>(d.SelectedIDs);
                // If another decoding record already uses the new ID, this record is made
                // inactive, its old ID is dropped and the user is told.
                if (AppSettings.AllPttParameters.RetrieveArgosDecoding(attr.DecimalId) != null)
                {
                  ps.DecodingStatus = DecodingState.Inactive;
                  newSelectedIds.Remove(origId);
                  d.SelectedIDs = newSelectedIds.ToArray();
                  ReportChangedArgosIdTrouble(attr, ps.DecimalId, tpp.CurrentFileInfo);
                }
                else if (!newSelectedIds.Contains(attr.DecimalId))
                {
                  // Otherwise the new ID is added to the decoder once, skipping it if already
                  // present.
                  newSelectedIds.Add(attr.DecimalId);
                  d.SelectedIDs = newSelectedIds.ToArray();
                }
              }

              ps.DecimalId = attr.DecimalId;
              ps.HexId = attr.HexId;
              // The timestamp is stored as year.month.day hour:minute:second on a 24-hour clock,
              // with invariant culture.
              ps.LoadTimeStamp = attr.ParameterTimestamp.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
              // The TPF file's UTC write time in ticks is saved, so a later load with the same
              // ticks and complete fields skips this refresh.
              ps.FileTimeStamp = tpp.CurrentFileInfo.LastWriteTimeUtc.Ticks;

              ps.Model = tpp.Model;
              ps.Family = tpp.ProductFamily;
              // The model, family and model type come from the TPF session and replace the stored
              // values.
              ps.ModelType = tpp.ModelType;

              ps.EndUpdate();

              // Only an Uplink source has a message set that needs the new hex-to-decimal mapping.
              if (this.sourceType == SourceDataType.UplinkFromFiles)
              {
                this.uplinkMessageSet.AddHexIdToDecIdMapping(attr.HexId, attr.DecimalId); //In case tpp lost some ArgosIDs or HexIDs that uplink has
              }
            }
          }
        }
      }
    }

  }//end Mainform

}//end NameSpace
