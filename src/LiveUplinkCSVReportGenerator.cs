/*
 * Turns batches of live uplink messages into report files on a background thread. The constructor
 * keeps parallel lists, where entry i of the comments, resolution-and-range and parameter lists
 * belongs to message array i, and Start runs MainProc once. For each array, MainProc joins the
 * messages' source rows, inserts the matching record definitions, optionally writes a read-only
 * factory CSV, then builds a Report and writes it to disk, collecting the generated files per
 * array. Results and failures go to the owner through delegates posted on the sync object. The
 * aborted flag and the safeToAbort event are shared with AbortAsync: the worker resets the event
 * around report creation and each callback, so an abort waits for those steps to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.ComponentModel;
using Zennetia.Tdc.Reports;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    class LiveUplinkCSVReportGenerator : IDisposable
    {
        #region Private Data Members
        /// <summary>
        /// Set by AbortAsync and read by the worker between steps; volatile so the worker sees the
        /// change without a lock.
        /// </summary>
        private volatile bool aborted;
        /// <summary>
        /// Starts signalled. The worker resets it while creating the report or posting a callback,
        /// and AbortAsync blocks on it, so an abort never lands in the middle of those steps.
        /// </summary>
        private ManualResetEvent safeToAbort;
        private Thread t;
        /// <summary>
        /// Target for BeginInvoke of every callback. It is assigned in Start, and a null value
        /// makes each post throw NullReferenceException, which the relays swallow.
        /// </summary>
        private ISynchronizeInvoke sync;
        /// <summary>
        /// Indexed in step with unitComments, resolutionAndRanges and listOfPttParameters, so those
        /// lists need at least as many entries as this one. This is the caller's list object, and
        /// MainProc clears it when done.
        /// </summary>
        private List<LiveUplinkMessage[]> listOfMessageArrays;
        private List<string> unitComments;
        private List<string> resolutionAndRanges;
        private List<PttParameters> listOfPttParameters;
        private string reportDestDirectory;
        private GpsDirectionFormat gpsFormat;
        private GpsDatumClass.DatumTypes gpsUtmDatum;
        private ReportFormat reportFormat;
        private bool repeatUnitId;
        private bool showSeparateTimeColumns;
        private bool showGoogleEarthLocationNames;
        private bool discardCondensedErrors;
        private bool limitRows65k;
        private ReportFileMode fileMode;
        private bool factoryMode;
        private Report report;
        #endregion

        #region Public Event Handlers
        /// <summary>
        /// Posted through sync when WriteToDisk returns anything other than Success.
        /// </summary>
        public HandleReportFailureDelegate ReportFailDelegate;
        /// <summary>
        /// These three are handed to the Report only when fileMode is AppendDataToFile, and they
        /// are not posted through sync.
        /// </summary>
        public Report.AppendError HandleWrongDataSourceAppendError;
        public Report.AppendError HandleGenericAppendError;
        public Report.AppendError HandleAppendReadError;
        /// <summary>
        /// Receives one array of generated files for each message array that produced any, posted
        /// at the end of MainProc.
        /// </summary>
        public HandleReportCompletedDelegate ReportCompleted;
        /// <summary>
        /// Receives the path of a factory CSV whose write sequence threw.
        /// </summary>
        public HandleSpyglassReportError HandleSpyglassError;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores references to the lists rather than copies, then creates the unstarted worker
        /// thread and a signalled safeToAbort event.
        /// </summary>
        public LiveUplinkCSVReportGenerator(List<LiveUplinkMessage[]> listOfMessageArrays, List<string> unitComments, List<string> resolutionAndRanges, List<PttParameters> listOfPttParameters, string reportDestDirectory, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes gpsUtmDatum, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool showGoogleEarthLocationNames, bool discardCondensedErrors, bool limitRows65k, ReportFileMode fileMode, bool factoryMode)
        {
            this.listOfMessageArrays = listOfMessageArrays;
            this.unitComments = unitComments;
            this.resolutionAndRanges = resolutionAndRanges;
            this.listOfPttParameters = listOfPttParameters;
            this.reportDestDirectory = reportDestDirectory;
            this.gpsFormat = gpsFormat;
            this.gpsUtmDatum = gpsUtmDatum;
            this.reportFormat = reportFormat;
            this.repeatUnitId = repeatUnitId;
            this.showSeparateTimeColumns = showSeparateTimeColumns;
            this.showGoogleEarthLocationNames = showGoogleEarthLocationNames;
            this.discardCondensedErrors = discardCondensedErrors;
            this.limitRows65k = limitRows65k;
            this.fileMode = fileMode;
            this.factoryMode = factoryMode;
            CreateThread();
            safeToAbort = new ManualResetEvent(true);
        }
        #endregion

        #region Thread Control
        private void CreateThread()
        {
            t = new Thread(MainProc);
            t.Name = "Uplink-Report Generator";
            t.IsBackground = true;
        }

        public void Start(ISynchronizeInvoke callbackSync)
        {
            // Any state other than Unstarted throws. The thread is created only in the
            // constructor, so a generator can run only once.
            if ((t.ThreadState & ThreadState.Unstarted) == 0) 
                throw new InvalidOperationException();
            // sync is assigned before the thread starts, so the worker sees it set.
            sync = callbackSync;
            aborted = false;
            t.Start();
        }
        #endregion

        #region Acual Thread 
        private void MainProc()
        {
            // Holds one entry per message array that yielded at least one file, in the same order
            // as the message arrays.
            List<GeneratedFile[]> reportGroups = new List<GeneratedFile[]>();
            for (int index = 0; index < listOfMessageArrays.Count; ++index)
            {
                List<GeneratedFile> reportFiles = new List<GeneratedFile>();
                LiveUplinkMessage[] messages = listOfMessageArrays[index];
                StringBuilder rawMessages = new StringBuilder();
                rawMessages.Capacity = 50000;
                for (int i = 0; i < messages.Length; ++i)
                    rawMessages.Append(messages[i].SourceRows);
                // The literal endOfFileRecord is appended after the rows of every batch. It goes
                // to both the factory file and AddRecordSet.
                rawMessages.Append("endOfFileRecord");
                string data = rawMessages.ToString();
                // For each record type present, the definition line starting with '#' plus that
                // type is inserted before the first occurrence of the type followed by a comma.
                // Example: for rows 'X,1' then 'Y,2', the X definition lands before 'X,1' and the
                // Y definition before 'Y,2'.
                for (int i = 0; i < DataFormat.RecordTypes.Length; ++i)
                {
                    int index1 = data.IndexOf(DataFormat.RecordTypes[i] + ",", StringComparison.Ordinal);
                    if (index1 >= 0)
                    {
                        int j = 0;
                        for (; j < DataFormat.RecordDefinitions.Length; ++j)
                        {
                            if (DataFormat.RecordDefinitions[j].StartsWith("#" + DataFormat.RecordTypes[i], StringComparison.Ordinal))
                                break;
                        }
                        rawMessages.Insert(index1, DataFormat.RecordDefinitions[j] + Environment.NewLine);
                        // The text is rebuilt after each insert so that the next IndexOf returns
                        // offsets that include the definitions already added.
                        data = rawMessages.ToString();
                    }
                }
                // The last message supplies Ctn and DecimalId for the file name and the report, so
                // each array must hold at least one message.
                LiveUplinkMessage currMessage = messages[messages.Length - 1];
                if (factoryMode && !aborted)  // Write pure Factory CSV log, i.e. nothing but received data and raw messages
                {
                    string txFactoryDataFileName = "Factory Report - " + currMessage.Ctn + ".csv";
                    string txFactoryData = string.Empty;
                    // Path.Combine throws ArgumentException on invalid path characters. The path
                    // then stays empty and the factory write is skipped.
                    try
                    {
                        txFactoryData = Path.Combine(reportDestDirectory, txFactoryDataFileName);
                    }
                    catch (ArgumentException) { }
                    if (txFactoryData.Length > 0)
                    {
                        try
                        {
                            // An earlier factory file is left read-only, so its attributes are
                            // reset before overwriting. The new file is then stamped with the
                            // current time and made read-only again.
                            if (File.Exists(txFactoryData))
                                File.SetAttributes(txFactoryData, FileAttributes.Normal);
                            File.WriteAllText(txFactoryData, data);
                            File.SetCreationTime(txFactoryData, DateTime.Now);
                            File.SetAttributes(txFactoryData, FileAttributes.ReadOnly);
                            reportFiles.Add(new GeneratedFile(txFactoryDataFileName, new string[1] { txFactoryData }, GeneratedFile.GeneratedFileType.Csv));
                        }
                        catch (Exception)
                        {
                            // Any exception in this sequence reports the path and leaves the file
                            // out of reportFiles, even when WriteAllText had already succeeded.
                            OnSpyglassError(txFactoryData);
                            txFactoryData = string.Empty;
                        }
                    }
                }

                // Generate a report
                safeToAbort.Reset();
                // The event is reset before this check and set after the report is created.
                // AbortAsync therefore either finds report assigned and aborts it, or the worker
                // sees aborted and leaves report null.
                if (!aborted)
                {
                    string tpfFileName = string.Empty;
                    DateTime tpfFileTimeStamp = DateTime.MinValue;
                    DateTime tpfLoadTimeStamp = DateTime.MinValue;
                    // A null parameter entry leaves the file name empty and both timestamps at
                    // DateTime.MinValue.
                    if (listOfPttParameters[index] != null)
                    {
                        tpfFileName = listOfPttParameters[index].TpfName;
                        try
                        {
                            // FileTimeStamp is used as a tick count, with zero meaning none, and a
                            // LoadTimeStamp of '?' is not parsed. A parse exception is swallowed,
                            // so any timestamp not yet set keeps MinValue.
                            if (listOfPttParameters[index].FileTimeStamp != 0)
                                tpfFileTimeStamp = new DateTime(listOfPttParameters[index].FileTimeStamp);
                            if (listOfPttParameters[index].LoadTimeStamp != "?")
                                tpfLoadTimeStamp = Convert.ToDateTime(listOfPttParameters[index].LoadTimeStamp, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (Exception) { }
                    }
                    report = Report.CreateUplinkReport(currMessage.Ctn, currMessage.DecimalId, unitComments[index], tpfFileName, tpfFileTimeStamp, tpfLoadTimeStamp, gpsFormat, gpsUtmDatum,
                            reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, true, showGoogleEarthLocationNames, sync);
                }
                else
                    report = null;
                safeToAbort.Set();

                if (report != null)
                {
                    if (fileMode == ReportFileMode.AppendDataToFile)
                    {
                        report.HandleDifferentDataSource = HandleWrongDataSourceAppendError;
                        report.HandleIncompleteOrInvalidReport = HandleGenericAppendError;
                        report.HandleReadError = HandleAppendReadError;
                    }
                    // Both the resolution and range and the record set come from entries with the
                    // same index, and the resolution and range are added first.
                    report.AddResolutionAndRange(resolutionAndRanges[index]);
                    report.AddRecordSet(data);
                    // After an abort the report is still filled but never written, and none of its
                    // files are collected.
                    if (!aborted)
                    {
                        Report.WriteResult r = report.WriteToDisk(reportDestDirectory, fileMode);
                        if (r == Report.WriteResult.Success)
                            reportFiles.AddRange(report.GeneratedFiles);
                        else
                        {
                            // Any failed write discards every file collected so far, including
                            // those from earlier arrays, posts the failure and stops the loop.
                            // OnReportCompleted still runs afterwards, with an empty array.
                            reportFiles.Clear();
                            reportGroups.Clear();
                            OnReportFailed(report, r); // Tell user that it failed
                            break;  // Give up!!!
                        }
                    }
                }
                if (reportFiles.Count > 0)
                    reportGroups.Add(reportFiles.ToArray());
            }

            // This runs after the loop, including when the loop stopped early on a failure.
            OnReportCompleted(reportGroups.ToArray());
            listOfMessageArrays.Clear();
        }
        #endregion

        #region Event Relays
        /// <summary>
        /// Unlike the other relays, this one waits with EndInvoke for the handler to finish before
        /// the worker continues. The event is set before that wait, so an AbortAsync blocked on it
        /// is released.
        /// </summary>
        private void OnSpyglassError(string filePath)
        {
            if (HandleSpyglassError != null)
            {
                IAsyncResult result = null;
                safeToAbort.Reset();
                try
                {
                    // A null sync raises NullReferenceException, and the sync target may raise
                    // InvalidOperationException. Both are swallowed, so the callback is simply
                    // lost.
                    if (!aborted)
                        result = sync.BeginInvoke(HandleSpyglassError, new object[] { filePath });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
                try
                {
                    if (result != null)
                        sync.EndInvoke(result);
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
            }
        }
        /// <summary>
        /// Posts the file groups without waiting for the handler, and posts nothing once aborted is
        /// set.
        /// </summary>
        private void OnReportCompleted(GeneratedFile[][] reportFilesForSelectedTransmitters)
        {
            if (ReportCompleted != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)  // Only send message if user hasn't asked thread to abort!
                        sync.BeginInvoke(ReportCompleted, new object[] { reportFilesForSelectedTransmitters });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }
        /// <summary>
        /// Posts the report together with the WriteResult that was not Success, without waiting for
        /// the handler.
        /// </summary>
        private void OnReportFailed(Report report, Report.WriteResult result)
        {
            if (ReportFailDelegate != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                        sync.BeginInvoke(ReportFailDelegate, new object[] { report, result });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }
        #endregion

        #region Cleanup When Form (Owning) Closes
        /// <summary>
        /// Sets the flag first, then waits until the worker leaves any guarded section, so report
        /// is stable when it is read here. It does not wait for the thread to end; the worker stops
        /// at its next aborted check.
        /// </summary>
        public void AbortAsync()
        {
            aborted = true;
            safeToAbort.WaitOne();
            if (report != null)
            {
                // A NullReferenceException from the report's own abort is ignored.
                try { report.AbortAsync(); }
                catch (NullReferenceException) { }
            }
        }
        /// <summary>
        /// Only the disposing path does anything, and there is no finalizer, so Dispose must be
        /// called for the abort to happen.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
                AbortAsync();
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
