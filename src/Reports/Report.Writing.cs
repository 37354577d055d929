/*
 * Writes a report's rows to CSV files on disk, either directly through WriteToDisk or on a worker
 * through BeginWriteToDisk, whose completion handler passes control to a caller-supplied callback,
 * marshalled through an ISynchronizeInvoke when one was given. The public WriteToDisk picks output
 * names, reserving a numbered name in UniqueFileName mode or merging earlier files in
 * AppendDataToFile mode, and prepares the rows. It then calls the private WriteToDisk for each
 * report format, which splits rows into pages of at most MAX_ROWS_PER_PAGE, stages each page in a
 * temporary file and copies it into place as a read-only file. After the CSVs it may write a
 * Google Earth KML file, send rows to SmartIntegrateApi and write an Iridium statistics file,
 * reusing the same number suffix through the shared fileNumber. Files that are written are
 * recorded in generatedFiles, and SelectReportToAppend chooses earlier files to merge by their
 * creation times, which is why those times are set with care.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using System.Text;

namespace Zennetia.Tdc.Reports
{
  public partial class Report
  {
    /// <summary>
    /// Convenience overload with no callback and no synchronizing object: completion is seen only
    /// through the returned IAsyncResult, and the caller must pass it to EndWriteToDisk to collect
    /// the WriteResult.
    /// </summary>
    public IAsyncResult BeginWriteToDisk(string directory,
                                         ReportFileMode mode)
    {
      return BeginWriteToDisk(directory, mode, null, null);
    }

    /// <summary>
    /// Overload with a callback but no ISynchronizeInvoke; because a null sync does not clear the
    /// stored field, a sync object stored by an earlier call still marshals this callback.
    /// </summary>
    public IAsyncResult BeginWriteToDisk(string directory,
                                         ReportFileMode mode,
                                         ReportCallback callBack)
    {
      return BeginWriteToDisk(directory, mode, callBack, null);
    }

    /// <summary>
    /// Stores the callback and optional sync object in fields, then starts WriteToDiskDel
    /// asynchronously with EndWritingToDisk as its completion routine, which later hands the result
    /// to the callback.
    /// </summary>
    public IAsyncResult BeginWriteToDisk(string directory,
                                         ReportFileMode mode,
                                         ReportCallback callback,
                                         ISynchronizeInvoke sync)
    {
      // A null sync leaves the stored field unchanged instead of clearing it.
      if (sync != null)
      {
        this.sync = sync;
      }

      // EndWritingToDisk reads the callback from this field when the write completes, so only one
      // callback is held at a time and a later Begin call replaces it.
      EndWriteCallback = callback;

      // The state argument is null because the callback and sync object travel through fields
      // instead.
      return WriteToDiskDel.BeginInvoke(directory, mode, EndWritingToDisk, null);
    }

    /// <summary>
    /// Ends the asynchronous call and returns the WriteResult; a delegate's EndInvoke may be called
    /// only once per IAsyncResult, so either the user's callback calls this or EndWritingToDisk
    /// does, never both.
    /// </summary>
    public WriteResult EndWriteToDisk(IAsyncResult asyncResult)
    {
      return WriteToDiskDel.EndInvoke(asyncResult);
    }

    /// <summary>
    /// Completion routine that runs on the thread that finished the write; it either passes the
    /// result on to the user's callback or ends the call itself when no callback can take it.
    /// </summary>
    private void EndWritingToDisk(IAsyncResult asyncResult)
    {
      // safeToAbort stays cleared while the result is being handed off and is set again at the
      // end.
      safeToAbort.Reset();

      // When aborted, no callback runs; EndWriteToDisk is still called here so the asynchronous
      // call is ended.
      if (aborted)
      {
        EndWriteToDisk(asyncResult);
      }
      else
      {
        if (EndWriteCallback != null)
        {
          try
          {
            if (sync != null)
            {
              // BeginInvoke queues the callback onto the thread that owns sync, for example a
              // form's UI thread, and returns at once; the callback then owns the EndWriteToDisk
              // call.
              sync.BeginInvoke(
                EndWriteCallback, new object[] { this, asyncResult });
            }
            else
            {
              // Without sync the callback runs on this completion thread, so any UI work inside it
              // needs its own marshalling.
              EndWriteCallback(this, asyncResult);
            }
          }
          catch (InvalidOperationException)
          {
            // The form must have been closed.
            EndWriteToDisk(asyncResult);
          }
          catch (NullReferenceException)
          {
            // The form must have been closed/disposed
            EndWriteToDisk(asyncResult);
          }
        }
      }

      // Set again once the hand-off or the internal EndWriteToDisk call has finished.
      safeToAbort.Set();
    }

    /// <summary>
    /// Moves each existing file aside as a read-only .BAK with the same base name, e.g. "X
    /// Statistics.csv" becomes "X Statistics.BAK", replacing an older backup of that name. Any
    /// failure for one file is swallowed and the loop goes on with the next, so the caller gets no
    /// sign of which files were handled.
    /// </summary>
    private void BackupAndDeleteFiles(List<string> filesToDelete)
    {
      foreach (string filename in filesToDelete)
      {
        try
        {
          if (File.Exists(filename))
          {
            string backupName = Path.ChangeExtension(filename, ".BAK");

            if (File.Exists(backupName))
            {
              // Check read-only attribute because if it is set the file cannot be
              // overwritten or deleted.
              File.SetAttributes(
                backupName, File.GetAttributes(backupName) & ~FileAttributes.ReadOnly);
              File.Delete(backupName);
            }

            // The original's read-only flag is cleared first so the File.Delete at the end can
            // remove it.
            File.SetAttributes(
              filename, File.GetAttributes(filename) & ~FileAttributes.ReadOnly);
            File.Copy(filename, backupName);
            // The backup keeps the original's creation time instead of the time of the copy.
            File.SetCreationTime(backupName, File.GetCreationTime(filename));
            File.SetAttributes(
              backupName, File.GetAttributes(backupName) | FileAttributes.ReadOnly);
            File.Delete(filename);
          }
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Public entry point that produces every output for this report and returns the first relevant
    /// failure, or Ok. It checks the folder, then reserves a number or merges earlier files
    /// depending on mode, prepares rows, writes the CSV formats selected by reportFormat, and only
    /// when the CSVs succeeded goes on to the KML file, SmartIntegrate and the statistics file.
    /// </summary>
    public WriteResult WriteToDisk(string directory, ReportFileMode mode)
    {
      // Values below 1 tell MakeFilenameUnique to pick a new number; once it is set, every later
      // name built in this call reuses it, so CSVs, KML and statistics file share one suffix.
      int fileNumber = 0;  // Invalid/must figure out

      WriteResult result = WriteResult.Ok;

      // Checked before any work so a missing folder returns BadPath without touching rows or
      // files.
      if (!Directory.Exists(directory))
      {
        return WriteResult.BadPath;
      }

      string googleEarthFilePath = String.Empty;

      if (mode == ReportFileMode.UniqueFileName)
      {
        // Make sure this file name can be used before we spend a lot of time
        // getting the data ready to show.
        try
        {
          // Reserves ctn_N.csv, e.g. with "ctn_1.csv" and "ctn_2 Complete.csv" present, N becomes
          // 3 and an empty "ctn_3.csv" is created to hold that number until it is deleted near the
          // end. An IOException, including the one MakeFilenameUnique throws after ten failed
          // tries, ends the call with NoPermission.
          googleEarthFilePath = MakeFilenameUnique(Path.Combine(directory, ctn + ".csv"), ref fileNumber);
        }
        catch (IOException)
        {
          // Must be full or off.... whatever the reason, we can't generate the report.
          return WriteResult.NoPermission;
        }
      }
      else if (mode == ReportFileMode.AppendDataToFile)
      {
        // Earlier files for each format are imported before anything is written, because the
        // private WriteToDisk deletes those same files before writing the new ones.
        if ((reportFormat == ReportFormat.Both) || (reportFormat == ReportFormat.Condensed))
        {
          if (!ImportReport(directory, "Condensed", appendCondensedRows))
          {
            return WriteResult.AppendError;
          }
        }

        if ((reportFormat == ReportFormat.Both) || (reportFormat == ReportFormat.Complete))
        {
          if (!ImportReport(directory, "Complete", appendCompleteRows))
          {
            return WriteResult.AppendError;
          }

          // After the complete rows are imported they are ordered by ReportRow.ChronoCompare
          // before EliminateDuplicateAppendRows and CombineData run; the Datalog branch repeats
          // this sequence, while the SST branch goes straight to CombineData.
          appendCompleteRows.Sort(ReportRow.ChronoCompare);
          EliminateDuplicateAppendRows();

          // We have to maintain all of the data to combine FOCS readings properly.
          CombineData();
          // dataRows is re-sorted after CombineData so the pages are written, and the header's
          // start and stop times are found, in time order.
          dataRows.Sort(ReportRow.ChronoCompare);
        }

        if (reportFormat == ReportFormat.Datalog)
        {
          // The name part chosen here, "Factory-Datalog" with showSystemEvents or "Datalog"
          // without, is the same one passed when writing below, so import and output refer to the
          // same files.
          if (!ImportReport(directory, (showSystemEvents ? "Factory-Datalog" : "Datalog"), appendCompleteRows))
          {
            return WriteResult.AppendError;
          }

          appendCompleteRows.Sort(ReportRow.ChronoCompare);
          EliminateDuplicateAppendRows();

          // We have to maintain all of the data to combine FOCS readings properly.
          CombineData();
          dataRows.Sort(ReportRow.ChronoCompare);
        }

        if (reportFormat == ReportFormat.Sst)
        {
          if (!ImportReport(directory, (showSystemEvents ? "Factory-SST" : "SST"), appendCompleteRows))
          {
            return WriteResult.AppendError;
          }

          // We have to maintain all of the data to combine FOCS readings properly.
          CombineData();
          dataRows.Sort(ReportRow.ChronoCompare);
        }
      }

      // These steps run in every mode after any merge: Complete rows get their duplicate pass, and
      // condensedRows is built by CondenseRows whenever a condensed report is wanted.
      if ((reportFormat == ReportFormat.Both) || (reportFormat == ReportFormat.Complete))
      {
        EliminateDuplicateRowsCompleteReport();
      }
      
      if ((reportFormat == ReportFormat.Both) || (reportFormat == ReportFormat.Condensed))
      {
        CondenseRows();
      }

      if ((reportFormat == ReportFormat.Both) || (reportFormat == ReportFormat.Complete))
      {
        // Complete is written first; fileNumber is passed by reference so in UniqueFileName mode
        // every format reuses the number reserved above.
        result = WriteToDisk(directory, mode, dataRows,
          columnsToShow, "Complete", ref fileNumber);
      }

      // With Both, Condensed is written only after Complete succeeded, so a Complete failure stays
      // in result; with Condensed alone it is always attempted.
      if ((((reportFormat == ReportFormat.Both) && (result == WriteResult.Ok)) || (reportFormat == ReportFormat.Condensed)))
      {
        result = WriteToDisk(directory, mode, condensedRows,
          columnsToShow, "Condensed", ref fileNumber);
      }

      // Datalog and SST write dataRows under their own name part, chosen by showSystemEvents just
      // as during the import.
      if (reportFormat == ReportFormat.Datalog)
      {
        result = WriteToDisk(directory, mode, dataRows,
                             columnsToShow, (showSystemEvents ? "Factory-Datalog" : "Datalog"), ref fileNumber);
      }

      if (reportFormat == ReportFormat.Sst)
      {
        result = WriteToDisk(directory, mode, dataRows,
                             columnsToShow, (showSystemEvents ? "Factory-SST" : "SST"), ref fileNumber);
      }

      // Always do Google Earth in the end, so we can use the file that was just generated.
      if ((result == WriteResult.Ok) && generateGoogleEarth)
      {
        // Build up file name.
        List<ReportRow>   kmlRows = ((reportFormat == ReportFormat.Both) ||
                                    (reportFormat == ReportFormat.Condensed))
                                      ? condensedRows
                                      : dataRows;

        // The KML name follows the CSV naming: "ctn_N.kml" with the reserved number in
        // UniqueFileName mode, "ctn.kml" in the other modes.
        string googleEarthFileName;
        if (mode == ReportFileMode.UniqueFileName)
        {
          googleEarthFileName = Path.Combine(directory, ctn + "_" + fileNumber + ".kml");
        }
        else
        {
          googleEarthFileName = Path.Combine(directory, ctn + ".kml");
        }

        // The id lists are tried in a fixed order, Argos decimal ids, then Globalstar ESNs, then
        // Iridium IMEIs, and only the first id of the first non-empty list is passed on; a unit
        // with none of them gets the datalog KML writer.
        if (decimalIds.Count > 0)
        {
          GoogleEarthReport.WriteKmlReportArgos(
            ctn,
            decimalIds[0],
            showGoogleEarthLocationNames,
            googleEarthFileName,
            showArgosDiagInfo,
            kmlRows);
        }
        else
        {
          if (globalstarEsns.Count > 0)
          {
            GoogleEarthReport.WriteKmlReportGlobalstar(
              ctn,
              globalstarEsnFormattedStrings[0],
              showGoogleEarthLocationNames,
              googleEarthFileName,
              kmlRows);
          }
          else
          {
            if (iridiumImeis.Count > 0)
            {
              GoogleEarthReport.WriteKmlReportIridium(
                ctn,
                iridiumImeis[0].ToString(CultureInfo.InvariantCulture),
                showGoogleEarthLocationNames,
                googleEarthFileName,
                kmlRows);
            }
            else
            {
              GoogleEarthReport.WriteKmlReportDatalog(
                ctn,
                showGoogleEarthLocationNames,
                googleEarthFileName,
                kmlRows);
            }
          }
        }

        // Keep track of this file as being generated.
        generatedFiles.Add(new GeneratedFile(googleEarthFileName,
                                             new[] { googleEarthFileName },
                                             GeneratedFile.GeneratedFileType.GoogleEarth));
      }

      // FINALLY... if SMARTIntegrate is ON, send the data
      if ((result == WriteResult.Ok) && (smartIntegrateApiKey != null) && (smartIntegrateApiKey.Length > 0))
      {
        // ctn serves as both the location key and the third-party unit id.
        string locationKey = ctn;
        string thirdPartyUnitId = ctn;
        // Same row choice as for the KML file: condensed rows whenever a condensed report was
        // produced, otherwise dataRows.
        List<ReportRow> rows = ((reportFormat == ReportFormat.Both) || (reportFormat == ReportFormat.Condensed))
                                ? condensedRows
                                : dataRows;

        SmartIntegrateApi.ProcessLocations(smartIntegrateApiKey, locationKey, thirdPartyUnitId, vhfFrequency, rows);
      }
      
      // now work on the stats file
      if ((result == WriteResult.Ok) && (iridiumImeis.Count > 0))
      {
        // A statistics file is written only for units with an Iridium IMEI that have at least one
        // periodic or cumulative statistics row.
        if ((iridiumStatsCumulativeRows.Count > 0) || (iridiumStatsPeriodicRows.Count > 0))
        {
          string statsFileName;
          if (mode == ReportFileMode.UniqueFileName)
          {
            // Uses the same reserved number as the CSVs, e.g. "ctn_3 Statistics.csv"; in the other
            // modes the fixed name "ctn Statistics.csv" is used.
            statsFileName = Path.Combine(directory, ctn + "_" + fileNumber + " Statistics.csv");
          }
          else
          {
            statsFileName = Path.Combine(directory, ctn + " Statistics.csv");
          }

          // In append mode the existing statistics file is read into the two statistics lists;
          // when that read does not return Ok, the file is backed up as .BAK and removed so it is
          // not left in place.
          if ((mode == ReportFileMode.AppendDataToFile) && File.Exists(statsFileName))
          {
            if (ReadStatsFromDisk(statsFileName, iridiumStatsPeriodicRows, iridiumStatsCumulativeRows) != WriteResult.Ok)
            {
              BackupAndDeleteFiles(new List<string> { statsFileName });
            }
          }

          // Duplicates are removed after the merge so rows read from the old file and the new rows
          // are checked together.
          EliminateDuplicateRows(iridiumStatsPeriodicRows, iridiumStatsColumnsToShow);
          EliminateDuplicateRows(iridiumStatsCumulativeRows, iridiumStatsColumnsToShow);

          WriteStatisticsReport(statsFileName, iridiumStatsPeriodicRows, iridiumStatsCumulativeRows);
        }
      }

      try
      {
        // Deletes the empty placeholder created at the start in UniqueFileName mode; by now the
        // real files carry its number. In the other modes the path is empty and nothing happens,
        // and any failure here is ignored so it cannot change result.
        if ((googleEarthFilePath.Length > 0) && File.Exists(googleEarthFilePath))
        {
          File.Delete(googleEarthFilePath);
        }
      }
      catch
      {
      }

      return result;
    }

    /// <summary>
    /// Writes the Iridium statistics CSV as a header, the periodic rows, one separator line and
    /// then the cumulative rows, staged in a temporary file and copied over the destination, which
    /// ends up read-only.
    /// </summary>
    private WriteResult WriteStatisticsReport(string filename,
                                              List<ReportRow> periodicRows, List<ReportRow> cumulativeRows)
    {
      WriteResult       result = WriteResult.Ok;
      string            tempFileName = String.Empty;
      // StreamWriter.Null keeps the variable non-null if the temporary file cannot be opened;
      // result is then UnknownError and nothing is written.
      StreamWriter      outputFile = StreamWriter.Null;

      try
      {
        tempFileName = GetTempFileHelper.GetTempFileName();
        outputFile = new StreamWriter(tempFileName, false);
      }
      catch
      {
        result = WriteResult.UnknownError;
      }

      if (result == WriteResult.Ok)
      {
        try
        {
          // The five-argument header leaves out page coverage and the units block, so the "Headers
          // Row" count covers only the fixed lines and any id, TPF and source lines.
          outputFile.Write(GenerateReportHeader(
            ctn, unitComment, "Statistics", periodicRows, iridiumStatsColumnsToShow));

          foreach (ReportRow reportRow in periodicRows)
          {
            outputFile.WriteLine(
              reportRow.ToString(iridiumStatsColumnsToShow, ctn));
          }

          // A row built from zeros acts as the divider between the periodic and cumulative
          // sections; its ToString is called without ctn.
          ReportRow separatorRow = new ReportRowDetailed((uint)0, 0);
          outputFile.WriteLine(separatorRow.ToString(iridiumStatsColumnsToShow));

          foreach (ReportRow reportRow in cumulativeRows)
          {
            outputFile.WriteLine(
              reportRow.ToString(iridiumStatsColumnsToShow, ctn));
          }

          // The writer is closed before the copy so all buffered text is in the temporary file and
          // the file is no longer held open.
          outputFile.Close();

          // The old file is removed first because File.Copy without its overwrite flag fails when
          // the target exists; if the delete fails the method returns DeleteError at once.
          if (File.Exists(filename))
          {
            try
            {
              // Check read-only attribute because if it is set the file cannot be
              // overwritten or deleted.
              File.SetAttributes(filename, File.GetAttributes(filename) & ~FileAttributes.ReadOnly);
              File.Delete(filename);
            }
            catch (Exception)
            {
              return WriteResult.DeleteError;
            }
          }

          File.Copy(tempFileName, filename);
          File.Delete(tempFileName);

          // Set to the current time, but in UTC.
          File.SetCreationTimeUtc(filename, DateTime.UtcNow);

          // Setting ReadOnly alone replaces all other attributes; later writes clear the flag
          // again before deleting the file.
          File.SetAttributes(filename, FileAttributes.ReadOnly);
        }
        catch (IOException)
        {
          // IOException is caught before SystemException, its base type, so locked or busy files
          // report FileInUse while other system exceptions, such as access denied, report
          // NoPermission.
          result = WriteResult.FileInUse;
        }
        catch (SystemException)
        {
          result = WriteResult.NoPermission;
        }
        catch
        {
          result = WriteResult.UnknownError;
        }
      }

      // Only a fully written file is recorded in generatedFiles, as a single-file Csv entry.
      if (result == WriteResult.Ok)
      {
        // Keep track of this file as being generated.
        generatedFiles.Add(new GeneratedFile(filename,
                                             new[] { filename },
                                             GeneratedFile.GeneratedFileType.Csv));
      }

      return result;
    }

    /// <summary>
    /// Writes one report format as one or more page files, collecting their names in
    /// fileNamesForType and recording them as one GeneratedFile entry. In UniqueFileName mode names
    /// get the reserved number; otherwise earlier files for this format are deleted first.
    /// </summary>
    private WriteResult WriteToDisk(string directory,
                                    ReportFileMode mode,
                                    List<ReportRow> reportRows,
                                    DataColumn[] columnsToShow,
                                    string format,
                                    ref int fileNumber)
    {
      // fileNamesForType is a shared field reused for each format, so it is cleared on entry; its
      // contents become this format's GeneratedFile entry at the end.
      fileNamesForType.Clear();
      WriteResult result = WriteResult.Ok;

      // first figure out how many there will be
      if (mode != ReportFileMode.UniqueFileName)
      {
        // Outside UniqueFileName mode every earlier file for this ctn and format, single or paged,
        // is deleted before writing, so a report that used to have more pages leaves no old pages
        // behind.
        string[] prevFileNames = FindPossibleFiles(directory, format);

        for (int fileCtr = 0; fileCtr < prevFileNames.Length; fileCtr++)
        {
          if (File.Exists(prevFileNames[fileCtr]))
          {
            try
            {
              // Check read-only attribute because if it is set the file cannot be
              // overwritten or deleted.
              File.SetAttributes(prevFileNames[fileCtr],
                File.GetAttributes(prevFileNames[fileCtr]) & ~FileAttributes.ReadOnly);

              File.Delete(prevFileNames[fileCtr]);
            }
            catch (Exception)
            {
              // A file that cannot be deleted stops this format with DeleteError before any page
              // is written.
              return WriteResult.DeleteError;
            }
          }
        }
      }

      // The page count is the row count divided by MAX_ROWS_PER_PAGE rounded up, but at least 1:
      // zero rows still give one file holding only the header, and 2.5 times the limit gives 3
      // pages.
      int numPages = Math.Max(1,
        (int)Math.Ceiling((double)reportRows.Count / MAX_ROWS_PER_PAGE));

      string firstDestFileName = String.Empty;

      // The stamp is taken when page 1 is copied and reused for every later page, so all pages of
      // one report share a creation time; SelectReportToAppend compares a page set by the time of
      // whichever page it meets first.
      DateTime backDateTimeStamp;
      backDateTimeStamp = DateTime.UtcNow;

      for (int pageCtr = 1; pageCtr <= numPages; pageCtr++)
      {
        // A single page is named "ctn Format.csv", or "ctn_N Format.csv" after MakeFilenameUnique
        // in UniqueFileName mode.
        if (numPages == 1)
        {
          fileNamesForType.Add(Path.Combine(
            directory, ctn + " " + format + ".csv"));

          if (mode == ReportFileMode.UniqueFileName)
          {
            fileNamesForType[0] = MakeFilenameUnique(fileNamesForType[0], ref fileNumber);
          }

          firstDestFileName = fileNamesForType[0];
        }
        else
        {
          // Page 1 of three is named "ctn (1 of 3) Format.csv", or "ctn_N (1 of 3) Format.csv"
          // when made unique; later pages are derived from this name so they keep the same number.
          if (pageCtr == 1)
          {
            fileNamesForType.Add(Path.Combine(
              directory, String.Format(CultureInfo.InvariantCulture,
              "{0} (1 of {1}) {2}.csv", ctn, numPages, format)));

            if (mode == ReportFileMode.UniqueFileName)
            {
              fileNamesForType[0] = MakeFilenameUnique(fileNamesForType[0], ref fileNumber);
            }

            // Swapping "(1" for "(#" gives a name such as "ctn_5 (# of 3) Complete.csv" that
            // stands for the whole set in its GeneratedFile entry; no file on disk has that name.
            firstDestFileName = Path.Combine(
              Path.GetDirectoryName(fileNamesForType[0]),
              Path.GetFileName(fileNamesForType[0]).Replace("(1", "(#"));
          }
          else
          {
            string      firstName = Path.GetFileName(fileNamesForType[0].ToString());

            string      firstNameEnding = " (1 of " + numPages + ")";
            string      thisNameEnding = " (" + pageCtr + " of " + numPages + ")";

            // Replacing " (1 of 3)" with " (2 of 3)" in page 1's name keeps any _N suffix intact.
            string      thisName = firstName.Replace(firstNameEnding, thisNameEnding);

            fileNamesForType.Add(Path.Combine(directory, thisName));
          }
        }

        string tempFileName = String.Empty;
		    StreamWriter outputFile = StreamWriter.Null;

        try
        {
          // Each page is written to a fresh temporary file first, so a failed write does not leave
          // a half-written page under the final name.
          tempFileName = GetTempFileHelper.GetTempFileName();
          outputFile = new StreamWriter(tempFileName, false);
        }
        catch
        {
          result = WriteResult.UnknownError;
        }

        if (result == WriteResult.Ok)
        {
          try
          {
            outputFile.Write(GenerateReportHeader(
              ctn, unitComment, pageCtr, numPages, format, reportRows, columnsToShow));

            // Rows for page p start at (p-1) times the limit and the last page takes only what is
            // left, e.g. with 2.5 times the limit page 3 holds half a page of rows.
            int outStart = (pageCtr - 1) * MAX_ROWS_PER_PAGE;
            int outLength = Math.Min(MAX_ROWS_PER_PAGE, reportRows.Count - outStart);

            foreach (ReportRow reportRow in reportRows.GetRange(outStart, outLength))
            {
              outputFile.WriteLine(reportRow.ToString(columnsToShow, ctn));
            }

            outputFile.Close();

            File.Copy(tempFileName, CurrentFileName);
            File.Delete(tempFileName);

            if (pageCtr == 1)
            {
              backDateTimeStamp = DateTime.UtcNow;
            }

            // Set to the current time, but in UTC.
            File.SetCreationTimeUtc(CurrentFileName, backDateTimeStamp);

            File.SetAttributes(CurrentFileName, FileAttributes.ReadOnly);
          }
          catch (IOException)
          {
            result = WriteResult.FileInUse;
          }
          catch (SystemException)
          {
            result = WriteResult.NoPermission;
          }
          catch
          {
            result = WriteResult.UnknownError;
          }
        }

        // The first failing page stops the loop and its result is returned.
        if (result != WriteResult.Ok)
        {
          break;
        }
      }

      // Keep track of this file as being generated.
      generatedFiles.Add(new GeneratedFile(firstDestFileName,
                                           fileNamesForType.ToArray(),
                                           GeneratedFile.GeneratedFileType.Csv));

      return result;
    }

    /// <summary>
    /// Builds a numbered variant of fileName by inserting "_N" after the part before the first
    /// space. When fileNumber is below 1 it finds the highest N already used by matching files in
    /// the folder, claims the next one by creating an empty "base_N.csv", and stores N in
    /// fileNumber.
    /// </summary>
    private static string MakeFilenameUnique(string fileName, ref int fileNumber)
    {
      if (fileName == null)
      {
        return String.Empty;
      }

      // The name is split at the first space of its base part: "dir\ABC Complete.csv" gives
      // baseName "ABC" and extension " Complete.csv", and a name with no space gives extension
      // ".csv".
      string      dir = Path.GetDirectoryName(fileName);

      string      baseFileName = Path.GetFileNameWithoutExtension(fileName);
      int         sepLoc = baseFileName.IndexOf(' ');
      if (sepLoc == -1) sepLoc = baseFileName.Length;

      string      baseName = Path.GetFileName(fileName).Substring(0, sepLoc);
      string      extension = Path.GetFileName(fileName).Substring(sepLoc);
      int         maxNumber = 0;
      int         attemptCtr = 0;

      // A fileNumber of 1 or more means a number was already chosen; the loop is skipped and that
      // number is just formatted into the new name.
      while (fileNumber < 1)
      {
        // After ten failed tries an IOException is thrown, which the call at the start of
        // WriteToDisk turns into NoPermission.
        if (attemptCtr >= 10)
        {
          throw (new IOException(String.Format(
            CultureInfo.InvariantCulture,
            "Unable to create a file in the directory:{0}\"{1}\"",
            Environment.NewLine, Path.GetDirectoryName(fileName))));
        }

        // Find this type of files in the directory.
    		string[] filesInDir = Directory.GetFiles(dir, baseName + "_*");

        if (filesInDir != null)
        {
          foreach (string file in filesInDir)
          {
            // See if this is in the right form.
            string      tryName = Path.GetFileNameWithoutExtension(file);
            // Names whose text after the first underscore does not start with a digit keep -1 and
            // are ignored, as are digit runs too large for Int32, whose Convert exception is
            // swallowed; "ABC_12 Complete" yields 12, "ABC_x" yields nothing.
            int         thisNumber = -1;
            int         tryStart;
            int         tryLength;

            try
            {
              // Skip the '_'.
              tryStart = tryName.IndexOf('_') + 1;

              // Get the digit values.
              for (tryLength = 0; tryLength < 20; tryLength++)
              {
                // Reads at most 20 characters of digits.
                if (((tryStart + tryLength) >= tryName.Length) ||
                  ("0123456789".IndexOf(tryName[tryStart + tryLength]) < 0))
                {
                  break;
                }
              }

              if (tryLength > 0)
              {
                thisNumber = Convert.ToInt32(
                  tryName.Substring(tryStart, tryLength),
                  CultureInfo.InvariantCulture);
              }
            }
            catch
            {
            }

            if (thisNumber > maxNumber)
            {
              maxNumber = thisNumber;
            }
          }
        }

        // The candidate is one past the highest number found, e.g. 13 when "ABC_12 Complete.csv"
        // exists.
        string fileNamePart =
          String.Format(CultureInfo.InvariantCulture,
          "{0}_{1}", baseName, maxNumber + 1);

        FileStream uniqueStream = null;

        try
        {
          // Let's try this file name!
          string uniqueName = Path.Combine(dir, fileNamePart + ".csv");
		      // FileMode.CreateNew fails when the name already exists, so creating the file claims
		      // the number; the empty file stays on disk as the reservation.
		      uniqueStream = File.Open(Path.Combine(dir, fileNamePart + ".csv"),
            FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);

          // Did we have a collision? This is a potential
          // timing issue, but let's just worry about that
          // later.
          if (Directory.GetFiles(dir, String.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "{0}_{1}*",
                baseName, maxNumber + 1)).Length == 1)
          {
            // Exactly one match means only the file just created carries this number; the handle
            // is closed but the empty file is kept.
            fileNumber = maxNumber + 1;

            // Release our handle to the file.
            uniqueStream.Close();
          }
          else
          {
            // Another file shares the number, so the reservation is removed and the next try
            // starts one higher.
            maxNumber++;

            uniqueStream.Close();
            uniqueStream = null;

            File.Delete(uniqueName);
          }
        }
        catch (Exception)
        {
          // Any failure, including CreateNew finding the name taken, also moves on to the next
          // number.
          maxNumber++;

          if (uniqueStream != null)
          {
            uniqueStream.Close();
          }
        }

        // Counts every try; a successful one ends the loop by setting fileNumber to 1 or more.
        attemptCtr++;
      }

      // SUCCESS! Return the reported name.
      return Path.Combine(dir,
        baseName + "_" + fileNumber + extension);
    }

    /// <summary>
    /// Header for the statistics file: no page coverage and no units block; the -1 page numbers are
    /// never printed because coverage is off.
    /// </summary>
    private string GenerateReportHeader(string ctn,
                                        string comment,
                                        string format,
                                        List<ReportRow> reportRows,
                                        DataColumn[] columnsToShow)
    {
      return GenerateReportHeader(ctn, comment,
                                  false,
                                  -1,
                                  -1,
                                  format,
                                  false,
                                  reportRows,
                                  columnsToShow);
    }

    /// <summary>
    /// Header for paged CSV reports, with page coverage and the units block.
    /// </summary>
    private string GenerateReportHeader(string ctn, string comment,
                                        int currentPageNum, int totalPageNum,
                                        string format,
                                        List<ReportRow> reportRows,
                                        DataColumn[] columnsToShow)
    {
      return GenerateReportHeader(ctn, comment,
                                  true,
                                  currentPageNum,
                                  totalPageNum,
                                  format,
                                  true,
                                  reportRows,
                                  columnsToShow);
    }

    /// <summary>
    /// Builds the CSV preamble: a title line, comma-separated label and value lines, optional
    /// coverage and units blocks, and finally the column title row that starts with the two
    /// acquisition time columns.
    /// </summary>
    private string GenerateReportHeader(string         ctn,
                                        string         comment,
                                        bool           showReportCoverage,
                                        int            currentPageNum,
                                        int            totalPageNum,
                                        string         format,
                                        bool           showResolutionAndRange,
                                        List<ReportRow> reportRows,
                                        DataColumn[]    columnsToShow)
    {
      System.Reflection.AssemblyName asmName = TDC.Assembly.GetName();
      string version;
      // A build of 3 or more gives e.g. 2.5.1234 → "2.05 SECO1234"; build 2 gives "Beta", 1 gives
      // "Alpha" and 0 gives "Devel", each with the revision, e.g. "2.05 Beta (Rev 7)".
      if (asmName.Version.Build >= 3)
      {
        // Full release:  Use major.minor.build.
        version = String.Format(CultureInfo.InvariantCulture,
                                         "{0}.{1} SECO{2}",
                                         asmName.Version.Major,
                                         asmName.Version.Minor.ToString("00", CultureInfo.InvariantCulture),
                                         asmName.Version.Build.ToString("0000", CultureInfo.InvariantCulture));
      }
      else
      {
        if ((asmName.Version.Build == 2) || (asmName.Version.Build == 1))
        {
          // Beta or alpha:  Use date code.
          version = String.Format(CultureInfo.InvariantCulture,
                                           "{0}.{1} {2} (Rev {3})",
                                           asmName.Version.Major,
                                           asmName.Version.Minor.ToString("00", CultureInfo.InvariantCulture),
                                           ((asmName.Version.Build == 2) ? "Beta" : "Alpha"),
                                           asmName.Version.Revision);
        }
        else
        {
          version = String.Format(CultureInfo.InvariantCulture,
                                           "{0}.{1} Devel (Rev {2})",
                                           asmName.Version.Major,
                                           asmName.Version.Minor.ToString("00", CultureInfo.InvariantCulture),
                                           asmName.Version.Revision);
        }

        // If possible, add in the exe and tpp dll build times to the version
        // string.
        try
        {
          // Only non-release versions get the last write times of the executable and tpp.dll, in
          // UTC; the commas place them as extra cells on the TDC Version line.
          string tdcTimeWritten = System.IO.File.GetLastWriteTimeUtc(Application.ExecutablePath).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
          string tppTimeWritten = System.IO.File.GetLastWriteTimeUtc(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "tpp.dll")).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
          version += (",TDC Build Time," + tdcTimeWritten + ",TPP DLL Build Time," + tppTimeWritten);
        }
        catch (Exception)
        {
          // The build times are optional; leave them out if they cannot be read.
        }
      }

      string tppString = String.Empty;
      // The TPF line appears only when tpfPath is set; a programming time equal to
      // DateTime.MinValue prints "?".
      if (tpfPath.Length > 0)
      {
        tppString = String.Format(CultureInfo.InvariantCulture,
                                                "Conversion Parameters,TPF File,{0},Last Modified,{1},Programmed,{2}{3}",
                                                tpfPath, tpfModifiedTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture),
                                                ((tpfProgrammingTime != DateTime.MinValue) ? tpfProgrammingTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) : "?"),
                                                Environment.NewLine);
      }

      string sourceFileString = String.Empty;
      if (sourceFile.Length > 0)
      {
        sourceFileString = String.Format(CultureInfo.InvariantCulture,
                                                       "Source File,{0}{1}",
                                                       sourceFile, Environment.NewLine);
      }

      string idString = String.Empty;
      // The label of the id line follows dataSourceName; any other source gives no id line, and
      // the line's trailing newline plus the one added below makes a blank line after it.
      if (dataSourceName == "Argos" ||
          dataSourceName == "Uplink Receiver")
      {
        idString = "Argos ID";
        foreach (string id in decimalIds)
        {
          idString += ("," + id);
        }
        idString += Environment.NewLine;
      }
      else if (dataSourceName == "Globalstar")
      {
        idString = "Globalstar Esn";
        foreach (string esn in globalstarEsnFormattedStrings)
        {
          idString += ("," + esn);
        }
        idString += Environment.NewLine;
      }
      else if (dataSourceName == "Iridium")
      {
        idString = "Iridium IMEI";
        foreach (long imei in iridiumImeis)
        {
          idString += ("," + imei.ToString(CultureInfo.InvariantCulture));
        }
        idString += Environment.NewLine;
      }

      System.Text.StringBuilder report = new StringBuilder(
        "Zennetia Data Report" + Environment.NewLine);

      // "Headers Row" counts the preamble: nine fixed lines (title, format, headers row, source,
      // version, CTN, comment, the blank or id line, column titles) plus one for the blank line
      // after an id line, one each for TPF and source lines, 7 for the coverage block and 5 for
      // the units block, so the value is the line where data starts; if those blocks change their
      // line counts, these numbers must change too.
      report.AppendFormat(CultureInfo.InvariantCulture,
        "Report Format,{1},1{0}" +
        "Headers Row,{2}{0}" +
        "Data Source,{3}{0}" +
        "TDC Version,{4}{0}" +
        "{5}{0}{6}" +
        "CTN,{7}{0}" +
        "Comment,{8}{0}" +
        "{9}{0}",
        Environment.NewLine,
        format,
        (10 + (idString.Length > 0 ? 1 : 0) +
            (tppString.Length > 0 ? 1 : 0) +
            (sourceFileString.Length > 0 ? 1 : 0) +
            (showResolutionAndRange ? 5 : 0) +
            (showReportCoverage ? 7 : 0)),
        dataSourceName,
        version,
        tppString,
        sourceFileString,
        ctn,
        comment,
        idString
        );

      // "Report Period" uses every row of the report while "File Coverage" uses only this page's
      // rows.
      if (showReportCoverage)
      {
        report.AppendFormat(CultureInfo.InvariantCulture,
          "Report Period Begins,{1}{0}" +
          "Report Period Ends,{2}{0}" +
          "{0}" +
          "Report File Number,{3} of {4}{0}" +
          "File Coverage Begins,{5}{0}" +
          "File Coverage Ends,{6}{0}" +
          "{0}",
          Environment.NewLine,
          GetStartTimeString(reportRows),
          GetStopTimeString(reportRows),
          currentPageNum,
          totalPageNum,
          GetStartTimeString(currentPageNum, reportRows),
          GetStopTimeString(currentPageNum, reportRows));
      }

      // The label is followed by an extra empty cell so each unit lines up with its data column
      // after the two acquisition time columns, e.g. "Measurement Units,,V,C".
      if (showResolutionAndRange)
      {
        report.Append("Measurement Units,");

        foreach (DataColumn column in columnsToShow)
        {
          report.AppendFormat(CultureInfo.InvariantCulture,
            ",{0}", column.MeasurementUnits);
        }

        report.Append(Environment.NewLine);
        report.AppendFormat(CultureInfo.InvariantCulture,
          "{0}{1}", resAndRange.ToString(columnsToShow), Environment.NewLine);
      }

      report.Append("Acquisition Time,Acquisition Start Time");

      foreach (DataColumn column in columnsToShow)
      {
        report.AppendFormat(CultureInfo.InvariantCulture,
          ",{0}", column.Title);
      }

      report.Append(Environment.NewLine);

      return report.ToString();
    }

    /// <summary>
    /// Whole-report overload: page number 0 means all rows.
    /// </summary>
    private string GetStartTimeString(List<ReportRow> reportRows)
    {
      return GetStartTimeString(0, reportRows);
    }

    /// <summary>
    /// Returns the time of the first row in range whose DateTimeKey is set and whose Error field is
    /// empty, formatted "yyyy.MM.dd HH:mm:ss", or empty text when no row qualifies. Page 2 covers
    /// rows from the limit up to the smaller of twice the limit and the row count.
    /// </summary>
    private string GetStartTimeString(int pageNum, List<ReportRow> reportRows)
    {
      string result = String.Empty;
      bool done = false;

      // pageNum == 0 means "all pages"
      int minRow = 0;
      int maxRow = reportRows.Count;

      if (pageNum != 0)
      {
        minRow = (pageNum - 1) * MAX_ROWS_PER_PAGE;
        maxRow = Math.Min(MAX_ROWS_PER_PAGE * pageNum, reportRows.Count);
      }

      // Rows with DateTime.MinValue or an error text are skipped, so a page of only such rows
      // yields empty text.
      while (!done && (minRow < maxRow))
      {
        DateTime dt = reportRows[minRow].DateTimeKey;

        if ((dt != DateTime.MinValue) && (reportRows[minRow].GetField(DataColumn.Error).Length == 0))
        {
          done = true;
          result = dt.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        minRow++;
      }

      return result;
    }

    private string GetStopTimeString(List<ReportRow> reportRows)
    {
      return GetStopTimeString(0, reportRows);
    }

    /// <summary>
    /// Mirror of GetStartTimeString that scans backwards from the page's last row for the latest
    /// qualifying time.
    /// </summary>
    private string GetStopTimeString(int pageNum, List<ReportRow> reportRows)
    {
      string result = String.Empty;
      bool done = false;

      // pageNum == 0 means "all pages"
      int minRow = 0;
      int maxRow = reportRows.Count;

      if (pageNum != 0)
      {
        maxRow = Math.Min(MAX_ROWS_PER_PAGE * pageNum, reportRows.Count);
        minRow = (pageNum - 1) * MAX_ROWS_PER_PAGE;
      }

      // maxRow starts as an exclusive bound and is decremented before indexing, so the row at the
      // bound itself is never read.
      while (!done && (maxRow > minRow))
      {
        maxRow--;
        DateTime dt = reportRows[maxRow].DateTimeKey;

        if ((dt != DateTime.MinValue) && (reportRows[maxRow].GetField(DataColumn.Error).Length == 0))
        {
          done = true;
          result = dt.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
      }

      return result;
    }

    /// <summary>
    /// The pattern "ctn *Format.csv" matches both a single file such as "ctn Complete.csv" and
    /// pages such as "ctn (2 of 3) Complete.csv"; Directory.GetFiles returns full paths, which the
    /// name comparisons in SelectReportToAppend rely on.
    /// </summary>
    private string[] FindPossibleFiles(string directory, string formatName)
    {
      // Find files in the directory whose name contains the ctn and the given format.
      string fileName = ctn + " *" + formatName + ".csv";
      string[] fileNames = Directory.GetFiles(directory, fileName);

      // Sort the file names for consistency.
      Array.Sort(fileNames);

      return fileNames;
    }

    /// <summary>
    /// Splits earlier files for ctn and one format into filesToAppend, holding either the single
    /// "ctn Format.csv" or one complete page set, whichever was created most recently, and
    /// filesToDelete, holding every other candidate. When a newer choice is found, the previous
    /// choice moves to filesToDelete.
    /// </summary>
    private void SelectReportToAppend(string directory, string formatName,
      out List<string> filesToAppend, out List<string> filesToDelete)
    {
      // Assume that the files are not overlapping.  If they are, it's fairly confusing to tell
      // which file is most recent for a time, and we don't want to involve the data for a reading
      // from multiple files.  We can pretty easily tell when files are overlapping, but don't
      // want to worry about it too much.
      // We'll also assume that the files are written in such a way that they closely mimic
      // the actual interval over which they are recording data.

      string[] fileNames = FindPossibleFiles(directory, formatName);

      // Copy to a new list to make it easier to remove files as we search through them.
      List<string> filesHaveToCheck = new List<string>(fileNames.Length);
      filesHaveToCheck.AddRange(fileNames);

      filesToAppend = new List<string>(fileNames.Length);
      filesToDelete = new List<string>(fileNames.Length);

      DateTime         timeToCheck = DateTime.MinValue;
      DateTime         fileTime;
      string           fn;
      List<string>     fileList = new List<string>(fileNames.Length);
      // Each pass removes at least the candidate at index 0 from filesHaveToCheck, so the loop
      // always ends.
      while (filesHaveToCheck.Count > 0)
      {
        fn = filesHaveToCheck[0];
        fileTime = File.GetCreationTimeUtc(fn);

        // Because these files can be annoyingly renamed by the user, or get
        // certain metadata changed, we now select the files to use based
        // upon the creation time.  This caused lots of bugs.  So... now we'll
        // check whether the creation time is later before we worry about
        // anything else.
        if (fileTime.CompareTo(timeToCheck) > 0)
        {
          // This returns back the base file -- let's just use that one.
          string baseFileName = Path.Combine(directory,
                                         String.Format(
                                           CultureInfo.InvariantCulture,
                                           "{0} {1}.csv",
                                           ctn,
                                           formatName));
          // The single-file name wins outright when newer than the current choice, and whatever
          // was chosen before is marked for deletion.
          if (fn == baseFileName)
          {
            timeToCheck = fileTime;

            // Forget about all the other files we found, we'll use this one.
            filesToDelete.AddRange(filesToAppend);
            filesToAppend.Clear();
            filesToAppend.Add(fn);

            // We don't need to look at this one anymore.
            filesHaveToCheck.RemoveAt(0);
          }
          else
          {
            // Let's deal with the separated files. Note: this might
            // fail if for some reason we had both the above file,
            // and the files below -- then, the information in
            // 'fileList' will be missing.
            int         nameStart = fn.Length - Path.GetFileName(fn).Length;
            // For "ctn (2 of 3) Complete.csv" the text between " of " and ")" is "3"; searching
            // from nameStart keeps a " of " or ")" in the folder path from being picked up.
            int         ofLocation = fn.IndexOf(" of ", nameStart,
                            StringComparison.OrdinalIgnoreCase);
            int         closeLocation = fn.IndexOf(')', nameStart);

            if ((ofLocation >= 0) &&
              (closeLocation > (ofLocation + " of ".Length)))
            {
              // Start the scan for (where the number should be).
              ofLocation += " of ".Length;

              // Now let's get the number.
              fileList.Clear();
              int                 totalFiles = 0;

              // A total that is not a number leaves totalFiles at 0 and the file falls into the
              // branch that deletes it.
              try
              {
                totalFiles = Convert.ToInt32(fn.Substring(ofLocation, closeLocation - ofLocation),
                  CultureInfo.InvariantCulture);
              }
              catch (Exception )
              {
              }
              
              if (totalFiles > 0)
              {
                // Great, we have the total file count: let's see if we have
                // exactly the right number files that are linked with that count.
               for (int fileCtr = 1; fileCtr <= totalFiles; fileCtr++)
               {
                  // Build up the file name, to check if it is in our candidate file list.
                  string      pathAndFileName = ctn + String.Format(
                      CultureInfo.InvariantCulture,
                      " ({0} of {1}) {2}.csv",
                      fileCtr,
                      totalFiles,
                      formatName);
                  // Built with Path.Combine so the name matches FindPossibleFiles' full paths
                  // exactly.
                  pathAndFileName = Path.Combine(directory, pathAndFileName);

                  // See if our file name is in this list.
                  if (filesHaveToCheck.Contains(pathAndFileName))
                  {
                    fileList.Add(pathAndFileName);
                    filesHaveToCheck.Remove(pathAndFileName);
                  }
                }

                // A set holding all N pages becomes the new choice, with fn's creation time as its
                // time.
                if (fileList.Count == totalFiles)
                {
                  // WE have identified these're the right files.
                  timeToCheck = fileTime;
                  filesToDelete.AddRange(filesToAppend);
                  filesToAppend.Clear();
                  filesToAppend.AddRange(fileList);
                }
                else
                {
                  // This is a condition that implies a previously generated report that we
                  // can't append to... just remove the report, do a fresh one.
                  filesToDelete.AddRange(fileList);
                }
              }
              else  // <= 0; bogus total in the filename
              {
                // Remove the file.
                filesToDelete.Add(fn);
                filesHaveToCheck.RemoveAt(0);
              }
            }
            else // otherwise, this is not one of the recognized formats.
            {
              // This file doesn't qualify to be appended: just kill it.
              filesToDelete.Add(fn);
              filesHaveToCheck.RemoveAt(0);
            }
          }
        }

        // This is a no longer being used file: get rid of it.
        if (filesHaveToCheck.Contains(fn))
        {
          filesToDelete.Add(fn);
          filesHaveToCheck.Remove(fn);
        }
      }
    }
	 }
}
