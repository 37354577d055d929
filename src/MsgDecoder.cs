/*
 * Runs the conversion of one parameter file's transmitters on a background thread that Start
 * creates. Run loads the TPF into a TppSession, lends it to the owner, checks the model against
 * the authorization level, then calls Convert for each selected ID until aborted. Convert finds
 * the CTN, fetches all of the ID's records, has the session decode them, may write a raw factory
 * CSV, and builds a report through CreateReport, whose kind follows the class of the message set.
 * Results, failures and the finish notice go to the public handler fields through callbacks.Post,
 * and PostAppendError routes the report's append errors the same way. AbortAsync and Dispose share
 * the volatile aborted flag and currentReport with the worker, and the flag is checked only
 * between transmitters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tdc.Reports;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Gets the session's last error text when the engine cannot decode a transmitter's records;
    /// Convert then skips that transmitter and goes on with the next.
    /// </summary>
    public delegate void DecodeFailureHandler(MsgDecoder decoder, string transmitterId, string errorMessage);

    /// <summary>
    /// MsgDecoder passes itself as the loader and the TPF path as the file name, with the session's
    /// last error text.
    /// </summary>
    public delegate void TpfLoadFailureHandler(object loader, string fileName, string errorMessage);

    /// <summary>
    /// Lends the session with the loaded parameter file to the owner, which may change the
    /// transmitters the decoder converts.
    /// </summary>
    public delegate void TppSessionBorrower(object loaner, TppSession session);

    /// <summary>
    /// Raised when no CTN is found for the ID, in which case the transmitter is skipped before its
    /// records are read.
    /// </summary>
    public delegate void IdNotSupportedHandler(MsgDecoder decoder, string transmitterId);

    /// <summary>
    /// Raised when the ID's records are empty or only white space.
    /// </summary>
    public delegate void NoMessagesHandler(MsgDecoder decoder, string transmitterId);

    /// <summary>
    /// Gets the whole selected-ID array, since a refused model stops the conversion of all of them.
    /// </summary>
    public delegate void UnauthorizedModelHandler(MsgDecoder decoder, string[] transmitterIds, string model);

    /// <summary>
    /// Raised first with "Converting ..." and null reports before decoding, then, only if the write
    /// succeeds, with the report names and the generated files.
    /// </summary>
    public delegate void DecodeProgressHandler(MsgDecoder decoder, string transmitterId, string progress, GeneratedFile[] reports);

    public delegate void DecodeCompleteHandler(MsgDecoder decoder);

    public delegate void InternetDownloadFailureHandler(object worker, bool isConnectedToInternet);

    /// <summary>
    /// Converts the messages of the transmitters one parameter file (TPF) programs into reports,
    /// on a background thread: loads the TPF through the engine, refuses a model the
    /// authorization level does not cover, decodes each selected transmitter's records and writes
    /// its reports with the options given. Reports on the owner's thread.
    /// </summary>
    public class MsgDecoder : IDisposable
    {
        /// <summary>
        /// Source of the packed records; its concrete class (Globalstar, Iridium, uplink, or
        /// otherwise Argos) picks the resolution query, how the CTN is found and which report is
        /// built.
        /// </summary>
        private readonly IMessageRecords messages;
        private readonly string tpfName;
        private readonly string positionLogFolder;
        private readonly string processedQfpsFolder;
        private readonly string ephemerisFolder;
        private readonly string leapSecondLogFile;
        private readonly string qfpClockDriftLogFile;
        private readonly ProductModelType authorizationLevel;
        private readonly Dictionary<string, string> comments;
        private readonly string reportFolder;
        private readonly GpsDirectionFormat gpsFormat;
        private readonly GpsDatumClass.DatumTypes datumType;
        private readonly ReportFormat reportFormat;
        private readonly bool repeatUnitId;
        private readonly bool showSeparateTimeColumns;
        private readonly bool discardCondensedErrors;
        private readonly bool limitRows65k;
        private readonly ReportFileMode fileMode;
        private readonly bool factoryUser;
        private readonly bool generateGoogleEarth;
        private readonly bool showGoogleEarthLocationNames;
        private readonly bool showArgosDiagInfo;
        private readonly string smartIntegrateApiKey;
        /// <summary>
        /// Created in Start from the owner control; every notice from the worker passes through it,
        /// so Start must run before Run.
        /// </summary>
        private OwnerCallbacks callbacks;
        /// <summary>
        /// Set only while a report is written, so AbortAsync on another thread can stop it;
        /// volatile for that cross-thread read.
        /// </summary>
        private volatile Report currentReport;
        /// <summary>
        /// Set by AbortAsync or Dispose and read by the worker between transmitters.
        /// </summary>
        private volatile bool aborted;

        /// <summary>
        /// Plain public fields, read inside each posted call when it runs rather than when it is
        /// posted.
        /// </summary>
        public DecodeFailureHandler HandleDecodeFailure;
        public TpfLoadFailureHandler HandleTpfLoadFailure;
        public TppSessionBorrower LoanTppSession;
        public IdNotSupportedHandler HandleIdNotSupported;
        public NoMessagesHandler HandleNoMessages;
        public UnauthorizedModelHandler HandleUnauthorizedModel;
        public DecodeProgressHandler ReportProgress;
        public DecodeCompleteHandler HandleDecodeFinished;

        /// <summary>
        /// Raised when the ephemeris for GPS data cannot be downloaded.
        /// </summary>
        public InternetDownloadFailureHandler HandleEphemerisDownloadFailure;

        /// <summary>
        /// Captured by CreateReport when a report is built, so a change to these fields reaches
        /// only reports built later.
        /// </summary>
        public Report.AppendError HandleWrongDataSourceAppendError;
        public Report.AppendError HandleGenericAppendError;
        public Report.AppendError HandleAppendReadError;
        public HandleSpyglassReportError HandleSpyglassError;
        public HandleReportFailureDelegate ReportFailed;

        /// <summary>
        /// The folders of positions, processed QFPs and ephemeris, the leap-second and clock-drift
        /// logs serve GPS data the unit sends unresolved.
        /// </summary>
        public MsgDecoder(IMessageRecords messages, string tpfName, ProductModelType authorizationLevel, string positionLogFolder, string processedQfpsFolder,
            string ephemerisFolder, string leapSecondLogFile, string qfpClockDriftLogFile, Dictionary<string, string> comments, string reportFolder,
            GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns,
            bool discardCondensedErrors, bool limitRows65k, ReportFileMode fileMode, bool factoryUser, bool generateGoogleEarth,
            bool showGoogleEarthLocationNames, bool showArgosDiagInfo, string smartIntegrateApiKey)
        {
            this.messages = messages;
            this.tpfName = tpfName;
            this.authorizationLevel = authorizationLevel;
            this.positionLogFolder = positionLogFolder;
            this.processedQfpsFolder = processedQfpsFolder;
            this.ephemerisFolder = ephemerisFolder;
            this.leapSecondLogFile = leapSecondLogFile;
            this.qfpClockDriftLogFile = qfpClockDriftLogFile;
            this.comments = comments;
            this.reportFolder = reportFolder;
            this.gpsFormat = gpsFormat;
            this.datumType = datumType;
            this.reportFormat = reportFormat;
            this.repeatUnitId = repeatUnitId;
            this.showSeparateTimeColumns = showSeparateTimeColumns;
            this.discardCondensedErrors = discardCondensedErrors;
            this.limitRows65k = limitRows65k;
            this.fileMode = fileMode;
            this.factoryUser = factoryUser;
            this.generateGoogleEarth = generateGoogleEarth;
            this.showGoogleEarthLocationNames = showGoogleEarthLocationNames;
            this.showArgosDiagInfo = showArgosDiagInfo;
            this.smartIntegrateApiKey = smartIntegrateApiKey;
            // An empty selection still loads the TPF and lends the session, then converts nothing.
            SelectedIDs = new string[0];
        }

        public string TpfName
        {
            get { return tpfName; }
        }

        /// <summary>
        /// The transmitters to convert: Argos decimal IDs, ESNs or IMEIs, as the message set names
        /// them.
        /// </summary>
        public string[] SelectedIDs { get; set; }

        /// <summary>
        /// How many transmitters have their reports written.
        /// </summary>
        public int UnitsConverted { get; private set; }

        /// <summary>
        /// Whether messages were converted into reports.
        /// </summary>
        public bool DataProcessedFlag { get; private set; }

        public void Start(Control owner)
        {
            // Must precede the thread's start, since Run posts every notice through callbacks.
            callbacks = new OwnerCallbacks(owner);
            // A background thread does not keep the process alive; the name carries the TPF file
            // name to tell decoder threads apart.
            new Thread(Run) { IsBackground = true, Name = "Message decoder " + Path.GetFileName(tpfName) }.Start();
        }

        /// <summary>
        /// Stops converting; a report being written stops too. No callback comes after this.
        /// </summary>
        public void AbortAsync()
        {
            // The flag alone only ends the loop in Run between transmitters; the report being
            // written is stopped through currentReport.
            aborted = true;
            callbacks?.Dispose();
            currentReport?.AbortAsync();
        }

        /// <summary>
        /// Unlike AbortAsync, this does not stop a report being written; it only ends the loop and
        /// the callbacks.
        /// </summary>
        public void Dispose()
        {
            aborted = true;
            callbacks?.Dispose();
        }

        private void Run()
        {
            // The session lives for the whole run and is disposed when Run leaves this block,
            // before the finish notice is posted.
            using (TppSession tpp = new TppSession())
            {
                if (!tpp.LoadParameterFile(tpfName))
                {
                    // The error text is read here, on the worker, so the posted call never touches
                    // the session after it is disposed.
                    string error = tpp.GetLastError();
                    callbacks.Post(() => HandleTpfLoadFailure?.Invoke(this, tpfName, error));
                }
                else
                {
                    // The lambda returns true because Ask takes a function with a result; the
                    // model type and SelectedIDs are read only after this call.
                    callbacks.Ask(() =>
                    {
                        LoanTppSession?.Invoke(this, tpp);
                        return true;
                    });
                    // Bitwise test: every bit of the model type must also be set in
                    // authorizationLevel; with a level of 0b0110, a model of 0b0100 passes and
                    // 0b1000 is refused, and then no transmitter is converted.
                    if ((authorizationLevel & tpp.ModelType) != tpp.ModelType)
                    {
                        // Copied into locals so the posted call reads neither the session nor a
                        // later SelectedIDs.
                        string[] ids = SelectedIDs;
                        string model = tpp.Model;
                        callbacks.Post(() => HandleUnauthorizedModel?.Invoke(this, ids, model));
                    }
                    else
                    {
                        string resolution;
                        // The resolution query follows the class of the message set; when it
                        // fails, each Convert gets an empty string instead.
                        bool hasResolution = messages is GlobalstarDataSet ? tpp.GetGlobalstarResolutionAndRange(out resolution)
                            : messages is IridiumDataSet ? tpp.GetIridiumResolutionAndRange(out resolution) : tpp.GetArgosResolutionAndRange(out resolution);
                        // ToArray iterates a copy, so a new array or element written to
                        // SelectedIDs during the run does not change this loop.
                        foreach (string id in SelectedIDs.ToArray())
                        {
                            // Checked only between transmitters, so an abort lets the current
                            // Convert go on, apart from its report.
                            if (aborted)
                            {
                                break;
                            }
                            Convert(tpp, id, hasResolution ? resolution : string.Empty);
                        }
                    }
                }
            }
            // Posted on every path: after a load failure, a refused model, an abort or a full run.
            callbacks.Post(() => HandleDecodeFinished?.Invoke(this));
        }

        private void Convert(TppSession tpp, string id, string resolution)
        {
            // Globalstar and Iridium sets take the CTN from the session itself; other sets look up
            // unit attributes by ID, and a null unit gives an empty CTN.
            TppSession.ArgosUnitAttributes unit = messages is GlobalstarDataSet || messages is IridiumDataSet ? null : tpp.FindArgosUnitAttributes(id);
            string ctn = unit != null ? unit.Ctn : messages is GlobalstarDataSet || messages is IridiumDataSet ? tpp.Ctn : string.Empty;
            // An empty CTN means the TPF gives no CTN for this ID; the transmitter is skipped
            // before its records are read.
            if (ctn.Length == 0)
            {
                callbacks.Post(() => HandleIdNotSupported?.Invoke(this, id));
                return;
            }
            // MinValue to MaxValue asks for all of the ID's records, whatever their time.
            string records = messages.GetRecords(id, DateTime.MinValue, DateTime.MaxValue);
            // Trim makes records of only white space count as none.
            if (records.Trim().Length == 0)
            {
                callbacks.Post(() => HandleNoMessages?.Invoke(this, id));
                return;
            }
            callbacks.Post(() => ReportProgress?.Invoke(this, id, "Converting ...", null));
            string decoded;
            if (!tpp.DecodePackedMessageRecords(records, out decoded))
            {
                string error = tpp.GetLastError();
                callbacks.Post(() => HandleDecodeFailure?.Invoke(this, id, error));
                return;
            }
            // The factory CSV is written from the same decoded text before the normal report, and
            // a failure there does not stop that report.
            if (factoryUser)
            {
                WriteFactoryReport(ctn, decoded);
            }
            // Without Argos unit attributes, as in Globalstar and Iridium sets, DateTime.MinValue
            // is passed as the programming time.
            Report report = CreateReport(ctn, id, unit != null ? unit.ParameterTimestamp : DateTime.MinValue);
            // Published before the write and cleared after it, so AbortAsync can reach only a
            // report in progress.
            currentReport = report;
            report.AddResolutionAndRange(resolution);
            report.AddRecordSet(decoded);
            Report.WriteResult result = report.WriteToDisk(reportFolder, fileMode);
            currentReport = null;
            // A failed write is passed on with the report and its result, and the transmitter is
            // not counted.
            if (result != Report.WriteResult.Ok)
            {
                callbacks.Post(() => ReportFailed?.Invoke(report, result));
                return;
            }
            // Both counters are set on the worker thread.
            DataProcessedFlag = true;
            UnitsConverted++;
            GeneratedFile[] reports = report.GeneratedFiles;
            // E.g. one file a.csv gives "Report: a.csv", two files give "Reports: a.csv, b.csv",
            // and no file gives "Reports: ".
            string progress = string.Format(CultureInfo.InvariantCulture, "Report{0}: {1}", reports.Length == 1 ? string.Empty : "s",
                string.Join(", ", reports.Select(file => Path.GetFileName(file.DisplayName))));
            callbacks.Post(() => ReportProgress?.Invoke(this, id, progress, reports));
        }

        private Report CreateReport(string ctn, string id, DateTime programmingTime)
        {
            string comment;
            // Comments are keyed by CTN; a CTN without one gets an empty comment.
            if (!comments.TryGetValue(ctn, out comment))
            {
                comment = string.Empty;
            }
            // The TPF's last write time, in UTC, goes into the report along with its path.
            DateTime modified = File.GetLastWriteTimeUtc(tpfName);
            Report report;
            if (messages is GlobalstarDataSet)
            {
                // Globalstar IDs are parsed as uint and Iridium IDs as long with the invariant
                // culture; both parses throw on an ID that is not a number in range.
                report = Report.CreateGlobalstarReport(ctn, string.Empty, uint.Parse(id, CultureInfo.InvariantCulture), comment, tpfName, modified, programmingTime,
                    gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth,
                    showGoogleEarthLocationNames, null);
            }
            else if (messages is IridiumDataSet)
            {
                report = Report.CreateIridiumReport(ctn, string.Empty, long.Parse(id, CultureInfo.InvariantCulture), comment, tpfName, modified, programmingTime,
                    gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth,
                    showGoogleEarthLocationNames, null);
            }
            else if (messages is UplinkMessageSet)
            {
                // Uplink and Argos reports keep the ID as text; only the Argos report takes
                // showArgosDiagInfo.
                report = Report.CreateUplinkReport(ctn, id, comment, tpfName, modified, programmingTime, gpsFormat, datumType, reportFormat, repeatUnitId,
                    showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, null);
            }
            else
            {
                report = Report.CreateArgosReport(ctn, id, comment, tpfName, modified, programmingTime, gpsFormat, datumType, reportFormat, repeatUnitId,
                    showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, showArgosDiagInfo, null);
            }
            report.SmartIntegrateApiKey = smartIntegrateApiKey;
            // Each append-error field is wrapped to run through callbacks.
            report.HandleDifferentDataSource = PostAppendError(HandleWrongDataSourceAppendError);
            report.HandleIncompleteOrInvalidReport = PostAppendError(HandleGenericAppendError);
            report.HandleReadError = PostAppendError(HandleAppendReadError);
            return report;
        }

        /// <summary>
        /// The append-error handler, called on the owner's thread; null stays null.
        /// </summary>
        private Report.AppendError PostAppendError(Report.AppendError handler)
        {
            // The outer lambda runs where the report raises the error and only posts; the inner
            // one calls the handler captured here.
            return handler == null ? null : new Report.AppendError((report, files) => callbacks.Post(() => handler(report, files)));
        }

        /// <summary>
        /// The decoded records as they came from the engine, for the factory:
        /// "Factory Report - &lt;ctn&gt;.csv" in the report folder.
        /// </summary>
        private void WriteFactoryReport(string ctn, string decoded)
        {
            // The CTN goes into the file name as it is, and File.WriteAllText overwrites any
            // existing file of that name.
            string fileName = Path.Combine(reportFolder, "Factory Report - " + ctn + ".csv");
            try
            {
                // The lines of DataFormat.RecordDefinitions come first, one per line, then the
                // decoded records.
                File.WriteAllText(fileName, string.Join(Environment.NewLine, DataFormat.RecordDefinitions) + Environment.NewLine + decoded);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only I/O and access errors are reported, through HandleSpyglassError with the
                // file name; any other exception leaves this method.
                callbacks.Post(() => HandleSpyglassError?.Invoke(fileName));
            }
        }
    }
}
