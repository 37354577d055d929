/*
 * Keeps a local copy of one web account's Iridium transmitters, their programming records and
 * their message rows, and turns the stored rows into reports. A single foreground worker thread
 * owns settings, allTransmitters and convertResults. It wakes on one of four events (stop,
 * convert, details, sync) or on the auto-sync timeout. UI calls only write a request into the
 * lock-guarded lockedS and set an event. The worker publishes summaries and sync outcomes back
 * into lockedS and queues the refresh callback on the UI thread. A sync stores message rows
 * through GetIdwPath (one .idw file per IMEI), refreshes programming records when the server's
 * update time moves, and decodes each transmitter's newest message for its flags and location.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Zennetia.Utils;
using Zennetia.Tdc.Reports;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The Iridium counterpart of GlobalstarDataManager: syncs the Iridium transmitters, their
    /// programming records and their messages of a ZennetiaWeb account into local files, keeps
    /// their status and last location, and converts the stored messages into reports. Its
    /// requests follow the Globalstar ones: 11 pages the message rows (as 8), 12 lists the
    /// programming records (as 9) and 13 pages them (as 10), keyed by IMEI instead of ESN.
    /// </summary>
    public class IridiumDataManager : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Column layout of the .idw files. ConvertTransmitter skips their first line and uses
        /// columns 1 to 3 (IMEI, Unix time, hex payload) of each row that has at least four fields.
        /// </summary>
        private const string IDW_HEADER = "RowId,Imei,UnixTime,Payload";
        /// <summary>
        /// Column line that opens the CSV block of reply 12. ProcessTpfSummary reads only the rows
        /// after this line plus a newline, and only those with exactly these five fields.
        /// </summary>
        private const string TPF_SUMMARY_HEADER = "AccessId,Imei,TransmitterId,UpdateTime,TPPProgrammingTime";
        /// <summary>
        /// Rows asked for by each request 11. A page that returns exactly this many makes
        /// SyncFunction ask again at the next offset, so any shorter page ends the paging.
        /// </summary>
        private const int DATA_BATCH_LIMIT = 150000;
        /// <summary>
        /// Records asked for by each request 13, with the same rule: only a full page leads to
        /// another request.
        /// </summary>
        private const int TPF_BATCH_LIMIT = 1000;

        /// <summary>
        /// Started by the constructor as a foreground thread, so the process keeps running until
        /// Dispose lets the worker save its files and leave its loop.
        /// </summary>
        private readonly Thread t;
        private readonly ThreadStart refreshCallback;
        /// <summary>
        /// Marshals refresh and details callbacks to the UI thread. When it is null, OnRefresh
        /// calls the refresh callback directly on the worker and details requests are never
        /// answered.
        /// </summary>
        private readonly System.ComponentModel.ISynchronizeInvoke sync;
        /// <summary>
        /// Folder for every file this class writes: Data.xml for the current account, Accounts.xml,
        /// &lt;user&gt;.xml for accounts switched away from, and &lt;imei&gt;.idw message rows.
        /// </summary>
        private readonly string irDirectory;
        private readonly string irXmlPath;
        private readonly string irAccountsXmlPath;

        /// <summary>
        /// Set once by Dispose and never reset. As index 0 of the WaitAny array, it is reported
        /// ahead of any other event that is also signalled.
        /// </summary>
        private readonly ManualResetEvent abortedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Auto-reset events: each Set wakes the worker once, and several Sets made before the
        /// worker waits again collapse into a single pass.
        /// </summary>
        private readonly AutoResetEvent convertEvent = new AutoResetEvent(false);
        private readonly AutoResetEvent getDetailsEvent = new AutoResetEvent(false);
        private readonly AutoResetEvent syncEvent = new AutoResetEvent(false);

        /// <summary>
        /// Read by ConvertFunction before each transmitter. Set by StopConversion and Dispose, and
        /// cleared by each new convert request.
        /// </summary>
        private volatile bool cancelConvertFlag;
        /// <summary>
        /// Set by the calling thread in ConvertData and cleared by the worker when ConvertFunction
        /// ends. It is volatile because both threads touch it without the lock.
        /// </summary>
        private volatile bool busyConvertingFlag;

        /// <summary>
        /// What the UI hands to the worker and reads back, guarded by its own lock.
        /// </summary>
        private class SynchronizedSettings
        {
            /// <summary>
            /// Replaced as a whole array by PublishSettings; this class never changes a published
            /// array afterwards.
            /// </summary>
            public IridiumTxSummary[] transmitterSummary = new IridiumTxSummary[0];
            /// <summary>
            /// The request of the latest GetTxDetails call. A second call made before the worker
            /// wakes overwrites the first, so only one callback is answered.
            /// </summary>
            public string getDetailsCtn = string.Empty;
            public WaitCallback getDetailsCallback;
            /// <summary>
            /// Set when a sync or conversion starts and cleared by the worker after it publishes
            /// the outcome.
            /// </summary>
            public string status = string.Empty;
            /// <summary>
            /// Copies of the settings values, written by PublishSettings so the UI can read them
            /// under the lock.
            /// </summary>
            public DateTime LastSyncAttempt;
            public DateTime LastSyncSuccessful;
            public int LastSyncResultCode;
            /// <summary>
            /// What the UI has chosen. The worker copies these into settings only when a sync event
            /// or timeout reaches it, and once more when it ends.
            /// </summary>
            public string username;
            public string password;
            public bool autoSyncFlag;
            public int autoSyncInterval;
            /// <summary>
            /// The report choice of the latest convert request. ConvertFunction copies it into
            /// settings so that Data.xml keeps it.
            /// </summary>
            public ZennetiaWebReportType reportType;
            public int lastNDays;
            public DateTime reportRangeStart;
            public DateTime reportRangeEnd;
            public ConvertOptions convertOptions;
        }

        /// <summary>
        /// The report options of one conversion, as the convert calls pass them.
        /// </summary>
        private class ConvertOptions
        {
            public string reportFolder;
            /// <summary>
            /// The default enum value is treated as Overwrite when the reports are written.
            /// </summary>
            public ReportFileMode reportFileMode;
            public GpsDirectionFormat gpsFormat;
            public GpsDatumClass.DatumTypes datumType;
            public ReportFormat reportFormat;
            /// <summary>
            /// When includeDataBeforeRefurb is false, jobs whose CTN differs from the transmitter's
            /// current CTN are skipped in conversion.
            /// </summary>
            public bool repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, includeDataBeforeRefurb;
            public string smartIntegrateApiKey;
            /// <summary>
            /// Report comment by CTN. A missing dictionary, a missing key or a null value all give
            /// an empty comment.
            /// </summary>
            public Dictionary<string, string> commentDictionary;
        }

        /// <summary>
        /// Lock object for every field it holds. It is taken briefly and never held across a
        /// network request or a decode.
        /// </summary>
        private readonly SynchronizedSettings lockedS = new SynchronizedSettings();

        /// <summary>
        /// The saved account list. UpdateIridiumAccounts replaces its Users, and the worker writes
        /// it to Accounts.xml when it ends.
        /// </summary>
        private ZennetiaWebAccountsXml allAccounts;

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public class IridiumDataManagerXml
        {
            public string User;
            public string Password;
            public bool AutoSyncFlag;
            /// <summary>
            /// SwitchAccount and the worker's wait timeout both use this interval.
            /// </summary>
            public int AutoSyncInterval; //in seconds
            /// <summary>
            /// Request 11 asks for rows after this row id and access id, paging by offset. Both
            /// values advance only when a whole sync succeeds.
            /// </summary>
            public int DataRowId;
            public int AccessId;
            /// <summary>
            /// Server update time saved from the last successful sync. When a reply 11 carries a
            /// different time, requests 12 and 13 run; ProcessTpfSummary also starts its search
            /// from this time.
            /// </summary>
            public DateTime TransmitterUpdateTime;
            public DateTime LastSyncAttempt;
            public DateTime LastSyncSuccessful;
            public int LastSyncResultCode;
            /// <summary>
            /// A ZennetiaWebReportType stored as its int value, and cast back in PublishSettings.
            /// </summary>
            public int ReportType;
            public int LastNDays;
            public DateTime ReportRangeStart;
            public DateTime ReportRangeEnd;
            /// <summary>
            /// Written from allTransmitters only just before saving. After reading, the list is
            /// taken from here and sorted.
            /// </summary>
            public IridiumTransmitter[] Transmitters;
        }

        /// <summary>
        /// The current account's saved state. After construction, only the worker reads or writes
        /// it.
        /// </summary>
        private IridiumDataManagerXml settings;

        /// <summary>
        /// Sorted by IMEI; convertResults holds the status and reports of the transmitter with the
        /// same IMEI.
        /// </summary>
        private List<IridiumTransmitter> allTransmitters = new List<IridiumTransmitter>();
        /// <summary>
        /// Keyed by IMEI: the status text and the reports written by the last conversion, with null
        /// reports when none were written. Each read of a settings file clears it.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<string, GeneratedFile[]>> convertResults = new Dictionary<string, KeyValuePair<string, GeneratedFile[]>>();

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public class IridiumTransmitter
        {
            /// <summary>
            /// Kept as text because it keys files, lists and dictionaries; IridiumTxSummary parses
            /// it into a number.
            /// </summary>
            public string Imei;
            /// <summary>
            /// AddTransmitterAndProgrammingInfo copies these from the record with the newest
            /// ParameterTimestamp.
            /// </summary>
            public string Ctn;
            public string Vhf;
            /// <summary>
            /// -1 means unknown, otherwise 0 or 1 as decoded from the newest message. The same
            /// holds for the three flags below.
            /// </summary>
            public int MortalityFlag = -1;
            public int TrapTriggeredFlag = -1;
            public int SwsFailsafeFlag = -1;
            public int LowVoltageFlag = -1;
            /// <summary>
            /// Time of the newest message used for status. Messages not newer than this are
            /// ignored, and a SinceLastReport conversion stores it as the report mark.
            /// </summary>
            public DateTime NewestMessageTime;
            /// <summary>
            /// Along with the coordinates, this changes only when a decoded message yields a
            /// parseable position.
            /// </summary>
            public DateTime NewestLocationTime;
            public double Latitude;
            public double Longitude;
            public bool LocationIsQfp;
            /// <summary>
            /// Unix seconds up to which SinceLastReport reports have been written. The next such
            /// conversion starts one second later, so 0 means from the start.
            /// </summary>
            public uint LastReportUnixTime;
            /// <summary>
            /// Only checked transmitters are converted. Transmitters added by a sync start checked.
            /// </summary>
            public bool CheckedFlag;
            /// <summary>
            /// Sorted by ParameterTimestamp; the last element is the current job.
            /// </summary>
            public IridiumProgrammingInfo[] ProgrammingInfo;

            /// <summary>
            /// Copies the array so the caller can hold its own list, but the record objects inside
            /// are still the same instances as the original's.
            /// </summary>
            public IridiumTransmitter Clone()
            {
                IridiumTransmitter copy = (IridiumTransmitter)MemberwiseClone();
                copy.ProgrammingInfo = (IridiumProgrammingInfo[])ProgrammingInfo.Clone();
                return copy;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public class IridiumProgrammingInfo
        {
            /// <summary>
            /// The server's TransmitterId. Together with TpfUpdateTime it matches a row of the
            /// reply 12 list.
            /// </summary>
            public int RowId;
            public DateTime TpfUpdateTime;
            public string Model;
            public string Ctn;
            public string Imei;
            public string Vhf;
            public string IridiumFirmwareVersion;
            public string GpsFirmwareVersion;
            public string FirmwareVersion;
            /// <summary>
            /// Unix seconds from which this job's settings apply.
            /// </summary>
            public uint ParameterTimestamp;
            public ushort ProtocolVersion;
            /// <summary>
            /// 0 TSC cable, 1 over the Iridium link.
            /// </summary>
            public byte ProgrammingSource;
            /// <summary>
            /// Passed unchanged to the session's LoadIridiumInfo, as are the other text fields.
            /// </summary>
            public string ParameterBytesBase64;
            public string FactoryParameterBytesBase64;
        }

        /// <summary>
        /// What the list of the IridiumNew tab shows of one transmitter.
        /// </summary>
        public class IridiumTxSummary
        {
            /// <summary>
            /// TryParse with NumberStyles.None fails on signs, spaces, other characters or
            /// overflow, and then leaves Imei at 0.
            /// </summary>
            public IridiumTxSummary(IridiumTransmitter t, string convertStatus, GeneratedFile[] reports)
            {
                long imei;
                long.TryParse(t.Imei, NumberStyles.None, CultureInfo.InvariantCulture, out imei);
                Imei = imei;
                // A null CTN or VHF becomes empty, so the UI and the Equals below compare strings,
                // never null.
                Ctn = t.Ctn ?? string.Empty;
                Vhf = t.Vhf ?? string.Empty;
                MortalityFlag = t.MortalityFlag;
                TrapTriggeredFlag = t.TrapTriggeredFlag;
                SwsFailsafeFlag = t.SwsFailsafeFlag;
                LowVoltageFlag = t.LowVoltageFlag;
                NewestMessageTime = t.NewestMessageTime;
                NewestLocationTime = t.NewestLocationTime;
                Latitude = t.Latitude;
                Longitude = t.Longitude;
                LocationIsQfp = t.LocationIsQfp;
                CheckedFlag = t.CheckedFlag;
                ConvertStatus = convertStatus;
                Reports = reports;
            }

            public long Imei { get; private set; }
            public string Ctn { get; private set; }
            public string Vhf { get; private set; }
            public int MortalityFlag { get; private set; }
            public int TrapTriggeredFlag { get; private set; }
            public int SwsFailsafeFlag { get; private set; }
            public int LowVoltageFlag { get; private set; }
            public DateTime NewestMessageTime { get; private set; }
            public DateTime NewestLocationTime { get; private set; }
            public double Latitude { get; private set; }
            public double Longitude { get; private set; }
            public bool LocationIsQfp { get; private set; }
            /// <summary>
            /// Settable so the UI can toggle a row. The worker's own transmitter changes only
            /// through UpdateImeiCheck.
            /// </summary>
            public bool CheckedFlag { get; set; }
            public string ConvertStatus { get; private set; }
            public GeneratedFile[] Reports { get; private set; }

            /// <summary>
            /// Value compare; the reports are compared by reference.
            /// </summary>
            public override bool Equals(object obj)
            {
                var that = obj as IridiumTxSummary;
                return that != null && Imei == that.Imei && Ctn == that.Ctn && Vhf == that.Vhf && MortalityFlag == that.MortalityFlag &&
                    TrapTriggeredFlag == that.TrapTriggeredFlag && SwsFailsafeFlag == that.SwsFailsafeFlag && LowVoltageFlag == that.LowVoltageFlag &&
                    NewestMessageTime == that.NewestMessageTime && NewestLocationTime == that.NewestLocationTime && Latitude == that.Latitude &&
                    Longitude == that.Longitude && LocationIsQfp == that.LocationIsQfp && CheckedFlag == that.CheckedFlag &&
                    ConvertStatus == that.ConvertStatus && Reports == that.Reports;
            }

            public override int GetHashCode()
            {
                // Uses only fields that Equals also compares, so equal summaries hash alike. For
                // example, IMEI 300234010000001, CTN "A" and status "" hash the text
                // "300234010000001A" followed by the ticks.
                return (Imei.ToString(CultureInfo.InvariantCulture) + Ctn + NewestMessageTime.Ticks + ConvertStatus).GetHashCode();
            }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Reads the data of the last account under TDC_APPLICATION_DATA/Iridium and starts the
        /// worker, which runs until Dispose.
        /// </summary>
        public IridiumDataManager(System.ComponentModel.ISynchronizeInvoke sync, ThreadStart refreshCallback)
        {
            this.sync = sync;
            this.refreshCallback = refreshCallback;

            // Creates the Iridium folder under TDC_APPLICATION_DATA; CreateDirectory does nothing
            // when it already exists.
            irDirectory = System.IO.Path.Combine(TDC.TDC_APPLICATION_DATA, "Iridium");
            System.IO.Directory.CreateDirectory(irDirectory);
            irXmlPath = System.IO.Path.Combine(irDirectory, "Data.xml");
            irAccountsXmlPath = System.IO.Path.Combine(irDirectory, "Accounts.xml");

            // Sets settings and allTransmitters. A missing or unreadable Data.xml gives defaults:
            // no user, a 300-second interval and a result code of -1.
            ReadXmlSettings(irXmlPath);
            allAccounts = ReadXml<ZennetiaWebAccountsXml>(irAccountsXmlPath);
            // Without a readable Accounts.xml, the list is built from the single user in Data.xml,
            // or left empty when that user name is empty.
            if (allAccounts == null)
            {
                allAccounts = new ZennetiaWebAccountsXml();
                allAccounts.Users = settings.User.Length == 0 ? new ZennetiaWebUserXml[0] :
                    new[] { new ZennetiaWebUserXml { User = settings.User, Password = settings.Password, AutoSyncInterval = settings.AutoSyncInterval } };
            }

            // Seeds the UI-side copies before the worker starts, so the getters return the saved
            // values at once.
            lockedS.username = settings.User;
            lockedS.password = settings.Password;
            lockedS.autoSyncInterval = settings.AutoSyncInterval;
            lockedS.autoSyncFlag = settings.AutoSyncFlag;
            // Runs before the thread exists, so nothing else touches settings or allTransmitters
            // yet.
            PublishSettings();

            // Started last, once every field the worker reads has been set.
            t = new Thread(WorkerThread);
            t.Name = "Iridium Data Manager";
            t.IsBackground = false;
            t.Start();
        }

        public string Username
        {
            get { lock (lockedS) { return lockedS.username; } }
        }

        public bool ShowPasswordFlag
        {
            // Read and written without the lock. The value reaches disk with Accounts.xml when the
            // worker ends.
            get { return allAccounts.ShowPasswordFlag; }
            set { allAccounts.ShowPasswordFlag = value; }
        }

        /// <summary>
        /// Turning auto sync on wakes the worker for an immediate sync.
        /// </summary>
        public bool AutoSyncFlag
        {
            get { lock (lockedS) { return lockedS.autoSyncFlag; } }
            set
            {
                lock (lockedS)
                {
                    // Only a change counts: setting true while already on starts no extra sync.
                    if (lockedS.autoSyncFlag != value)
                    {
                        lockedS.autoSyncFlag = value;
                        if (value)
                        {
                            // Turning the flag off wakes nothing. The worker stops its timer at
                            // its next timeout or pass.
                            syncEvent.Set();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies of the accounts, so edits in the UI reach them only through UpdateIridiumAccounts.
        /// </summary>
        public ZennetiaWebUserXml[] AllUsers
        {
            get
            {
                lock (lockedS)
                {
                    // The lock keeps this read from overlapping UpdateIridiumAccounts, which
                    // replaces the array.
                    return CopyUsers(allAccounts.Users);
                }
            }
        }

        /// <summary>
        /// As UpdateGlobalstarAccounts: the worker switches to the active user and syncs when its
        /// data changed, and the file of each user dropped from the list is deleted.
        /// </summary>
        public void UpdateIridiumAccounts(ZennetiaWebUserXml[] allUsers, string activeUser)
        {
            // An active user missing from the list gets an empty password and a zero interval; an
            // empty name later makes the worker clear its transmitters.
            ZennetiaWebUserXml active = allUsers.FirstOrDefault(u => u.User == activeUser);
            string password = active == null ? string.Empty : active.Password;
            int autoSyncInterval = active == null ? 0 : active.AutoSyncInterval;

            lock (lockedS)
            {
                // Only a change of the active user's name, password or interval wakes the worker
                // to sync.
                if (lockedS.username != activeUser || lockedS.password != password || lockedS.autoSyncInterval != autoSyncInterval)
                {
                    lockedS.username = activeUser;
                    lockedS.password = password;
                    lockedS.autoSyncInterval = autoSyncInterval;
                    syncEvent.Set();
                }

                // Users in the old list whose names no longer appear in the new one.
                foreach (ZennetiaWebUserXml dropped in allAccounts.Users.Where(u => !allUsers.Any(n => n.User == u.User)))
                {
                    // A name that cannot form a file name gives null, and nothing is deleted.
                    string path = GetUserXmlPath(dropped.User);
                    if (path != null)
                    {
                        try
                        {
                            // A failed delete, for example of a file that was never written, is
                            // ignored.
                            System.IO.File.Delete(path);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Stores copies, so later edits to the caller's array do not reach the saved list.
                allAccounts.Users = CopyUsers(allUsers);
            }
        }

        public void SyncNow()
        {
            lock (lockedS)
            {
                // Set at once so the UI can show it before the worker wakes; the worker sets it
                // again when it starts the sync.
                lockedS.status = "Syncing Data ...";
            }
            syncEvent.Set();
        }

        /// <summary>
        /// Whether the transmitter is converted.
        /// </summary>
        public void UpdateImeiCheck(long imei, bool check)
        {
            string text = imei.ToString(CultureInfo.InvariantCulture);
            lock (lockedS)
            {
                // Changes the worker's transmitter; the summaries show the new state only after
                // the next PublishSettings.
                foreach (IridiumTransmitter t in allTransmitters.Where(x => x.Imei == text)) t.CheckedFlag = check;
            }
        }

        public ZennetiaWebReportType LastReportType
        {
            // Holds the choice of the latest convert request, or the saved one once the worker has
            // published.
            get { lock (lockedS) { return lockedS.reportType; } }
        }

        public int LastReportNDays
        {
            get { lock (lockedS) { return lockedS.lastNDays; } }
        }

        public DateTime LastReportRangeStart
        {
            get { lock (lockedS) { return lockedS.reportRangeStart; } }
        }

        public DateTime LastReportRangeEnd
        {
            get { lock (lockedS) { return lockedS.reportRangeEnd; } }
        }

        public void ConvertDataAll(string reportFolder, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            // All messages: ConvertFunction keeps the start at 0 and the end at uint.MaxValue.
            ConvertData(ZennetiaWebReportType.All, 0, DateTime.MinValue, DateTime.MaxValue, new ConvertOptions { reportFolder = reportFolder, reportFileMode = reportFileMode, gpsFormat = gpsFormat, datumType = datumType, reportFormat = reportFormat, repeatUnitId = repeatUnitId, showSeparateTimeColumns = showSeparateTimeColumns, discardCondensedErrors = discardCondensedErrors, limitRows65k = limitRows65k, generateGoogleEarth = generateGoogleEarth, showGoogleEarthLocationNames = showGoogleEarthLocationNames, includeDataBeforeRefurb = includeDataBeforeRefurb, smartIntegrateApiKey = smartIntegrateApiKey, commentDictionary = commentDictionary });
        }

        public void ConvertDataNew(string reportFolder, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            // Each transmitter starts one second after its own LastReportUnixTime.
            ConvertData(ZennetiaWebReportType.SinceLastReport, 0, DateTime.MinValue, DateTime.MaxValue, new ConvertOptions { reportFolder = reportFolder, reportFileMode = reportFileMode, gpsFormat = gpsFormat, datumType = datumType, reportFormat = reportFormat, repeatUnitId = repeatUnitId, showSeparateTimeColumns = showSeparateTimeColumns, discardCondensedErrors = discardCondensedErrors, limitRows65k = limitRows65k, generateGoogleEarth = generateGoogleEarth, showGoogleEarthLocationNames = showGoogleEarthLocationNames, includeDataBeforeRefurb = includeDataBeforeRefurb, smartIntegrateApiKey = smartIntegrateApiKey, commentDictionary = commentDictionary });
        }

        public void ConvertDataLastNDays(string reportFolder, int days, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            // Starts at UTC midnight of the day that is days days before the current UTC date.
            ConvertData(ZennetiaWebReportType.LastNDays, days, DateTime.MinValue, DateTime.MaxValue, new ConvertOptions { reportFolder = reportFolder, reportFileMode = reportFileMode, gpsFormat = gpsFormat, datumType = datumType, reportFormat = reportFormat, repeatUnitId = repeatUnitId, showSeparateTimeColumns = showSeparateTimeColumns, discardCondensedErrors = discardCondensedErrors, limitRows65k = limitRows65k, generateGoogleEarth = generateGoogleEarth, showGoogleEarthLocationNames = showGoogleEarthLocationNames, includeDataBeforeRefurb = includeDataBeforeRefurb, smartIntegrateApiKey = smartIntegrateApiKey, commentDictionary = commentDictionary });
        }

        public void ConvertDataDateRange(string reportFolder, DateTime startTime, DateTime endTime, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            // Both times become Unix seconds, and rows at either end are included.
            ConvertData(ZennetiaWebReportType.DateRange, 0, startTime, endTime, new ConvertOptions { reportFolder = reportFolder, reportFileMode = reportFileMode, gpsFormat = gpsFormat, datumType = datumType, reportFormat = reportFormat, repeatUnitId = repeatUnitId, showSeparateTimeColumns = showSeparateTimeColumns, discardCondensedErrors = discardCondensedErrors, limitRows65k = limitRows65k, generateGoogleEarth = generateGoogleEarth, showGoogleEarthLocationNames = showGoogleEarthLocationNames, includeDataBeforeRefurb = includeDataBeforeRefurb, smartIntegrateApiKey = smartIntegrateApiKey, commentDictionary = commentDictionary });
        }

        public void StopConversion()
        {
            // Takes effect before the next transmitter; the one being converted finishes first.
            cancelConvertFlag = true;
        }

        public bool BusyConverting
        {
            get { return busyConvertingFlag; }
        }

        /// <summary>
        /// The worker posts a copy of the transmitter with this CTN to callback on the UI thread.
        /// </summary>
        public void GetTxDetails(string ctn, WaitCallback callback)
        {
            lock (lockedS)
            {
                lockedS.getDetailsCtn = ctn;
                lockedS.getDetailsCallback = callback;
            }
            // The worker answers this event without publishing, clearing the status or refreshing.
            getDetailsEvent.Set();
        }

        public DateTime LastSyncAttempt
        {
            get { lock (lockedS) { return lockedS.LastSyncAttempt; } }
        }

        public DateTime LastSyncSuccessful
        {
            get { lock (lockedS) { return lockedS.LastSyncSuccessful; } }
        }

        /// <summary>
        /// As in GlobalstarDataManager: 0 success, -1 no result code, -2 the request failed,
        /// otherwise the server's code (2 invalid username, 3 invalid password).
        /// </summary>
        public int LastSyncResultCode
        {
            get { lock (lockedS) { return lockedS.LastSyncResultCode; } }
        }

        public string Status
        {
            get { lock (lockedS) { return lockedS.status; } }
        }

        /// <summary>
        /// The published summaries; the UI sorts this array in place.
        /// </summary>
        public IridiumTxSummary[] Transmitters
        {
            // Each publish creates a new array, so sorting the one returned affects only the UI's
            // copy.
            get { lock (lockedS) { return lockedS.transmitterSummary; } }
        }

        /// <summary>
        /// Signals the worker to stop; it saves its files before it ends.
        /// </summary>
        public void Dispose()
        {
            // Cancels first, so a running conversion stops at its next transmitter, then signals
            // the stop. The method returns without waiting for the worker to save.
            cancelConvertFlag = true;
            abortedEvent.Set();
        }
        #endregion

        #region Private Methods

        private static ZennetiaWebUserXml[] CopyUsers(ZennetiaWebUserXml[] users)
        {
            // Copies User, Password and AutoSyncInterval into new objects, so the caller and
            // allAccounts never share an instance.
            return users.Select(u => new ZennetiaWebUserXml { User = u.User, Password = u.Password, AutoSyncInterval = u.AutoSyncInterval }).ToArray();
        }

        private static T ReadXml<T>(string path) where T : class
        {
            // Any failure (a missing file, bad XML, the wrong root) returns null, and callers fall
            // back to defaults.
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void WriteXml<T>(string path, T value)
        {
            try
            {
                // FileMode.Create truncates an existing file. A failure is written to the console
                // and otherwise ignored, so the old data may be lost.
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create))
                {
                    new XmlSerializer(typeof(T)).Serialize(fs, value);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void ReadXmlSettings(string path)
        {
            // A null path, from a user name that cannot be a file name, gives the defaults.
            settings = path == null ? null : ReadXml<IridiumDataManagerXml>(path);
            if (settings == null)
            {
                settings = new IridiumDataManagerXml
                {
                    User = string.Empty,
                    Password = string.Empty,
                    AutoSyncInterval = 300,
                    TransmitterUpdateTime = new DateTime(2013, 1, 1),
                    LastSyncAttempt = DateTime.MinValue,
                    LastSyncSuccessful = DateTime.MinValue,
                    LastSyncResultCode = -1,
                    Transmitters = new IridiumTransmitter[0]
                };
            }
            // Sorted by IMEI as allTransmitters requires. convertResults belong to the previous
            // file's transmitters, so they are cleared.
            allTransmitters = settings.Transmitters.OrderBy(x => x.Imei, StringComparer.Ordinal).ToList();
            convertResults.Clear();
        }

        /// <summary>
        /// Saves the current account's data, to Data.xml or, on a switch, to &lt;user&gt;.xml.
        /// </summary>
        private void WriteXmlSettings(string path)
        {
            // Only the transmitter list is refreshed here; the other settings fields are already
            // current.
            settings.Transmitters = allTransmitters.ToArray();
            WriteXml(path, settings);
        }

        /// <summary>
        /// The file of a user's data, or null when the name does not make a file name.
        /// </summary>
        private string GetUserXmlPath(string user)
        {
            return GetFilePath(user + ".xml");
        }

        private string GetIdwPath(string imei)
        {
            return GetFilePath(imei + ".idw");
        }

        private string GetFilePath(string fileName)
        {
            // For example, an empty user name gives ".xml", which starts with '.', and a name
            // containing '/' or ':' gives null.
            if (fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || fileName.StartsWith(".", StringComparison.Ordinal))
            {
                return null;
            }
            return System.IO.Path.Combine(irDirectory, fileName);
        }

        private IridiumTxSummary CreateTxSummary(IridiumTransmitter t)
        {
            KeyValuePair<string, GeneratedFile[]> result;
            // A transmitter never converted has no entry, and the default pair gives an empty
            // status and null reports.
            convertResults.TryGetValue(t.Imei, out result);
            return new IridiumTxSummary(t, result.Key ?? string.Empty, result.Value);
        }

        /// <summary>
        /// Publishes the worker's state to the UI side.
        /// </summary>
        private void PublishSettings()
        {
            // Built outside the lock. Only the constructor and the worker call this, because it
            // reads allTransmitters and settings.
            IridiumTxSummary[] summaries = allTransmitters.Select(CreateTxSummary).ToArray();
            lock (lockedS)
            {
                lockedS.transmitterSummary = summaries;
                lockedS.LastSyncAttempt = settings.LastSyncAttempt;
                lockedS.LastSyncSuccessful = settings.LastSyncSuccessful;
                lockedS.LastSyncResultCode = settings.LastSyncResultCode;
                lockedS.reportType = (ZennetiaWebReportType)settings.ReportType;
                lockedS.lastNDays = settings.LastNDays;
                lockedS.reportRangeStart = settings.ReportRangeStart;
                lockedS.reportRangeEnd = settings.ReportRangeEnd;
            }
        }

        private void ConvertData(ZennetiaWebReportType type, int lastNDays, DateTime reportRangeStart, DateTime reportRangeEnd, ConvertOptions options)
        {
            // Set on the caller's thread before signalling, so BusyConverting is true as soon as
            // this returns.
            busyConvertingFlag = true;
            lock (lockedS)
            {
                lockedS.status = "Converting data ...";
                lockedS.convertOptions = options;
                lockedS.reportType = type;
                // The day count is kept only for LastNDays and the range only for DateRange; other
                // types leave the stored values as they were.
                if (type == ZennetiaWebReportType.LastNDays)
                {
                    lockedS.lastNDays = lastNDays;
                }
                else if (type == ZennetiaWebReportType.DateRange)
                {
                    lockedS.reportRangeStart = reportRangeStart;
                    lockedS.reportRangeEnd = reportRangeEnd;
                }
            }
            // Cleared here so a Stop aimed at an earlier conversion does not cancel this one.
            cancelConvertFlag = false;
            convertEvent.Set();
        }

        /// <summary>
        /// Posts one request to the sync service; an exception at the HTTP layer sets error.
        /// </summary>
        private string Post(WebClient wc, int requestType, string passwordHash, string fields, out bool error)
        {
            // The worker's current user and the password hash go into a fixed envelope; fields
            // carries the elements that belong to the request type.
            string request = string.Format(CultureInfo.InvariantCulture, "<?xml version = \"1.0\" encoding=\"UTF-8\" ?><DownloadRequestXml><Username>{0}</Username><Password>{1}</Password><RequestType>{2}</RequestType>{3}</DownloadRequestXml>", settings.User, passwordHash, requestType, fields);
            error = false;
            try
            {
                return wc.UploadString(AppSettings.ZennetiaWebSyncUrl, "POST", request);
            }
            catch (Exception)
            {
                // Any exception gives an empty reply with error set.
                error = true;
                return string.Empty;
            }
        }

        /// <summary>
        /// Fetches new message rows (request 11), and when the programming records changed on the
        /// server, their list (12) and the records this client lacks (13); then updates the status
        /// of the transmitters that sent messages. Returns the result code as GlobalstarDataManager
        /// does.
        /// </summary>
        private int SyncFunction(string passwordHash, WebClient wc, TppSession tppSession)
        {
            int count = 0;
            // Starts at the page size so the loop runs at least once.
            int rowsReceived = DATA_BATCH_LIMIT;
            int resultCode = 0;
            bool error;
            DateTime updateTime = DateTime.MinValue;
            // The ids move forward in locals and reach settings only if the whole sync succeeds,
            // so a failed sync starts again from the same point.
            int newestRowId = settings.DataRowId;
            int newestAccessId = settings.AccessId;
            // SaveDataPage fills this. Its values are later parsed by UpdateStatusFromMessage as
            // stored rows "rowId,imei,unixTime,payload".
            Dictionary<string, string> newestMessagesByImei = new Dictionary<string, string>();

            // Example: 320000 new rows come as pages of 150000, 150000 and 20000 at offsets 0,
            // 150000 and 300000, and the short third page ends the loop.
            while (resultCode == 0 && rowsReceived == DATA_BATCH_LIMIT)
            {
                string response = Post(wc, 11, passwordHash, string.Format(CultureInfo.InvariantCulture, "<RowId>{0}</RowId><AccessId>{1}</AccessId><LimitOffset>{2}</LimitOffset><LimitRows>{3}</LimitRows>", settings.DataRowId, settings.AccessId, count, DATA_BATCH_LIMIT), out error);
                // updateTime keeps the value from the last page, which is compared below.
                resultCode = GlobalstarDataManager.ExtractResultCode(response, error, out updateTime);
                // A failed page counts as zero rows, which also ends the loop.
                rowsReceived = resultCode == 0 ? GlobalstarDataManager.SaveDataPage(response, IDW_HEADER, GetIdwPath, count, ref newestRowId, ref newestAccessId, newestMessagesByImei) : 0;
                count += rowsReceived;
            }

            // Programming records are fetched only when the server's update time differs from the
            // saved one.
            if (resultCode == 0 && updateTime != settings.TransmitterUpdateTime)
            {
                string response = Post(wc, 12, passwordHash, string.Empty, out error);
                if (error)
                {
                    // Request 12 failed: the sync reports -1, and the ids and update time stay as
                    // they were.
                    resultCode = -1;
                }
                else
                {
                    // Also drops local transmitters and records the server no longer lists, before
                    // any new record is merged.
                    DateTime oldestTpfChangeDate = ProcessTpfSummary(response);
                    int offset = 0;
                    int limit = TPF_BATCH_LIMIT;
                    // The offset grows by the records accepted, so a page cut short by a bad
                    // record ends the paging.
                    while (resultCode == 0 && limit == TPF_BATCH_LIMIT)
                    {
                        response = Post(wc, 13, passwordHash, string.Format(CultureInfo.InvariantCulture, "<AccessId>{0}</AccessId><TransmitterUpdateTime>{1:yyyy-MM-dd HH:mm:ss}</TransmitterUpdateTime><LimitOffset>{2}</LimitOffset><LimitRows>{3}</LimitRows>", settings.AccessId, oldestTpfChangeDate, offset, limit), out error);
                        if (error)
                        {
                            resultCode = -1;
                        }
                        // After a failed request the empty reply parses to zero records, so limit
                        // falls below the page size and the loop ends.
                        limit = AddTransmitterAndProgrammingInfo(response);
                        offset += limit;
                    }
                }
            }

            if (resultCode == 0)
            {
                // Only transmitters still in the list after the record update get a status;
                // messages from other IMEIs are not decoded.
                foreach (IridiumTransmitter trans in allTransmitters)
                {
                    string newMessage;
                    if (newestMessagesByImei.TryGetValue(trans.Imei, out newMessage))
                    {
                        UpdateStatusFromMessage(tppSession, trans, newMessage);
                    }
                }
                // Reached only when every request succeeded, so the next sync starts after what
                // was just stored.
                settings.DataRowId = newestRowId;
                settings.AccessId = newestAccessId;
                settings.TransmitterUpdateTime = updateTime;
            }
            return resultCode;
        }

        /// <summary>
        /// Reads the list of programming records (reply 12): local transmitters and records the
        /// server no longer lists are dropped. Returns the earliest update time request 13 must
        /// ask from: that of a listed record this client lacks, or of a transmitter shared before
        /// the stored access id that this client does not hold.
        /// </summary>
        private DateTime ProcessTpfSummary(string response)
        {
            // With nothing missing, the result is the saved update time itself.
            DateTime oldest = settings.TransmitterUpdateTime;
            // The (record id, update time) pairs the server lists for each IMEI. accessIds keeps
            // the access id from the first row of each IMEI.
            var listed = new Dictionary<string, List<KeyValuePair<int, DateTime>>>();
            var accessIds = new Dictionary<string, int>();
            // The header must be followed by a newline. Without it no rows are read, and the step
            // below drops every local transmitter.
            int finger = response.IndexOf(TPF_SUMMARY_HEADER + "\n", StringComparison.Ordinal);
            if (finger >= 0)
            {
                finger += TPF_SUMMARY_HEADER.Length + 1;
                // The CSV block ends at the next '<', which starts the closing tag, or at the end
                // of the reply.
                int endIndex = response.IndexOf('<', finger);
                foreach (string line in response.Substring(finger, (endIndex < 0 ? response.Length : endIndex) - finger).Split('\n'))
                {
                    string[] c = line.Split(',');
                    int accessId, id;
                    DateTime time;
                    uint unixTime;
                    // Rows without five fields, or with a bad number, time or empty IMEI, are
                    // skipped; this also skips the empty line after a trailing newline.
                    if (c.Length == 5 && int.TryParse(c[0], out accessId) && c[1].Length > 0 && int.TryParse(c[2], out id) &&
                        DateTime.TryParse(c[3], CultureInfo.InvariantCulture, DateTimeStyles.None, out time) && uint.TryParse(c[4], out unixTime))
                    {
                        if (!listed.ContainsKey(c[1]))
                        {
                            listed.Add(c[1], new List<KeyValuePair<int, DateTime>>());
                            accessIds.Add(c[1], accessId);
                        }
                        listed[c[1]].Add(new KeyValuePair<int, DateTime>(id, time));
                    }
                }
            }

            // Transmitters the server no longer lists are forgotten, along with their status.
            allTransmitters.RemoveAll(x => !listed.ContainsKey(x.Imei));
            foreach (var entry in listed)
            {
                IridiumTransmitter trans = allTransmitters.FirstOrDefault(x => x.Imei == entry.Key);
                if (trans == null)
                {
                    // A transmitter not held here whose access id is below the saved one must have
                    // its records asked for from their own update times. Example: saved time T and
                    // record times T-5d and T-2d give T-5d.
                    if (accessIds[entry.Key] < settings.AccessId)
                    {
                        oldest = new[] { oldest }.Concat(entry.Value.Select(p => p.Value)).Min();
                    }
                    continue;
                }
                // Keeps only records whose id and update time both still appear in the list, so a
                // record the server changed is dropped and fetched again.
                trans.ProgrammingInfo = trans.ProgrammingInfo.Where(p => entry.Value.Contains(new KeyValuePair<int, DateTime>(p.RowId, p.TpfUpdateTime))).ToArray();
                foreach (var pair in entry.Value)
                {
                    // A listed record not held locally pulls the start back to its update time
                    // when that time is earlier.
                    if (!trans.ProgrammingInfo.Any(p => p.RowId == pair.Key && p.TpfUpdateTime == pair.Value) && pair.Value < oldest)
                    {
                        oldest = pair.Value;
                    }
                }
            }
            return oldest;
        }

        /// <summary>
        /// Merges one page of programming records (reply 13) and returns how many were accepted;
        /// a child other than Transmitter or a bad number ends the page.
        /// </summary>
        private int AddTransmitterAndProgrammingInfo(string response)
        {
            int retVal = 0;
            XmlDocument doc = new XmlDocument();
            // With no resolver, no external resources are fetched while the reply is parsed.
            doc.XmlResolver = null;
            try
            {
                // An empty or malformed reply throws and is caught below, returning the count so
                // far.
                doc.LoadXml(response);
                if (doc.DocumentElement.Name != "DownloadResponse")
                {
                    return 0;
                }
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    // Stops at the first other child; any records after it are not read.
                    if (node.Name != "Transmitter")
                    {
                        break;
                    }
                    // A missing child element reads as empty text.
                    Func<string, string> text = name => node[name] == null ? string.Empty : node[name].InnerText;
                    IridiumProgrammingInfo p = new IridiumProgrammingInfo
                    {
                        Model = text("Model"),
                        Ctn = text("Ctn"),
                        Imei = text("Imei"),
                        Vhf = string.Empty,
                        IridiumFirmwareVersion = text("IridiumFirmwareVersion"),
                        GpsFirmwareVersion = text("GpsFirmwareVersion"),
                        FirmwareVersion = text("FirmwareVersion"),
                        ParameterBytesBase64 = text("ParameterBytesBase64"),
                        FactoryParameterBytesBase64 = text("FactoryParameterBytesBase64")
                    };
                    // A bad id or time leaves 0 or DateTime.MinValue, and the record is still
                    // accepted.
                    int.TryParse(text("TransmitterId"), NumberStyles.Any, CultureInfo.InvariantCulture, out p.RowId);
                    DateTime.TryParse(text("UpdateTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out p.TpfUpdateTime);
                    int frequency;
                    // Only values from 100000000 to 999999999 are kept. Divided by a million, they
                    // show three to six decimals: 148123000 gives "148.123" and 148123450 gives
                    // "148.12345".
                    if (int.TryParse(text("VhfFrequency"), NumberStyles.Any, CultureInfo.InvariantCulture, out frequency) && frequency >= 100000000 && frequency < 1000000000)
                    {
                        p.Vhf = (frequency / 1000000.0).ToString("0.000###", CultureInfo.InvariantCulture);
                    }
                    // A record with no IMEI or any of the three numbers unreadable ends the page
                    // uncounted. The caller then sees a short page and stops paging.
                    if (p.Imei.Length == 0 ||
                        !uint.TryParse(text("TPPProgrammingTime"), NumberStyles.Any, CultureInfo.InvariantCulture, out p.ParameterTimestamp) ||
                        !ushort.TryParse(text("ProtocolVersion"), NumberStyles.Any, CultureInfo.InvariantCulture, out p.ProtocolVersion) ||
                        !byte.TryParse(text("ProgrammingSource"), NumberStyles.Any, CultureInfo.InvariantCulture, out p.ProgrammingSource))
                    {
                        break;
                    }
                    ++retVal;

                    IridiumTransmitter t = allTransmitters.FirstOrDefault(x => x.Imei == p.Imei);
                    if (t == null)
                    {
                        // A new IMEI makes a new, checked transmitter with no records. The list is
                        // re-sorted to keep it in IMEI order.
                        t = new IridiumTransmitter { Imei = p.Imei, CheckedFlag = true, ProgrammingInfo = new IridiumProgrammingInfo[0] };
                        allTransmitters.Add(t);
                        allTransmitters.Sort((a, b) => string.CompareOrdinal(a.Imei, b.Imei));
                    }
                    // A record with the same programming time replaces the old one; the newest
                    // record supplies the transmitter's CTN and VHF.
                    t.ProgrammingInfo = t.ProgrammingInfo.Where(x => x.ParameterTimestamp != p.ParameterTimestamp).Concat(new[] { p }).OrderBy(x => x.ParameterTimestamp).ToArray();
                    // The array was just ordered by ParameterTimestamp, so the last element is the
                    // newest job.
                    IridiumProgrammingInfo newest = t.ProgrammingInfo[t.ProgrammingInfo.Length - 1];
                    t.Ctn = newest.Ctn;
                    t.Vhf = newest.Vhf;
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// The packed record the session decodes for one stored row "rowId,imei,unixTime,payload".
        /// </summary>
        private static string BuildPackedMessageRecord(string[] row)
        {
            // An odd-length hex payload gets a leading '0': for example "ABC" becomes "0ABC" and
            // is sent as "0A BC".
            string payload = row[3].Length % 2 == 1 ? "0" + row[3] : row[3];
            string bytes = string.Join(" ", Enumerable.Range(0, payload.Length / 2).Select(i => payload.Substring(i * 2, 2)));
            // The Unix time goes in column 1 and the IMEI in column 7, with "Iridium" as satellite
            // and a count of 1, following the packed record layout.
            return string.Format(CultureInfo.InvariantCulture, "packedMessageRecord,{0},,,Iridium,1,,{1},{2},,,\n", row[2], row[1], bytes);
        }

        private bool LoadIridiumInfo(TppSession tppSession, IridiumProgrammingInfo p)
        {
            // Every decode in this class follows this call for the job whose settings apply to the
            // rows being decoded.
            return tppSession.LoadIridiumInfo(p.Model, p.Ctn, p.Imei, p.IridiumFirmwareVersion, p.GpsFirmwareVersion, p.FirmwareVersion, p.ProtocolVersion, p.ParameterBytesBase64, p.FactoryParameterBytesBase64);
        }

        /// <summary>
        /// Decodes the newest message with the job running when it was sent and takes its flags
        /// (unpackedMessageRecord columns 11 low voltage, 12 mortality, 13 saltwater failsafe, 22
        /// trap) and its location (gpsRecord columns 12-14, or a resolved qfpProcessedMessageRecord,
        /// columns 10 and 12-13).
        /// </summary>
        private void UpdateStatusFromMessage(TppSession tppSession, IridiumTransmitter trans, string message)
        {
            string[] row = message.Split(',');
            uint unixTime;
            // Rows with fewer than four fields or an unreadable time are ignored.
            if (row.Length < 4 || !uint.TryParse(row[2], NumberStyles.Any, CultureInfo.InvariantCulture, out unixTime))
            {
                return;
            }
            DateTime messageTime = UnixTime.ConvertUnixTimeEx(unixTime);
            // A message not newer than the last one used changes nothing.
            if (messageTime <= trans.NewestMessageTime)
            {
                return;
            }
            // The message time is taken even when decoding below fails.
            trans.NewestMessageTime = messageTime;

            // The latest job with a timestamp before the message, found with LastOrDefault because
            // the array is sorted. With jobs at 100 and 500, a message at 300 uses job 100; one at
            // 50 has no job and is not decoded.
            IridiumProgrammingInfo job = trans.ProgrammingInfo.LastOrDefault(p => p.ParameterTimestamp < unixTime);
            string decoded;
            if (job == null || !LoadIridiumInfo(tppSession, job) || !tppSession.DecodePackedMessageRecords(BuildPackedMessageRecord(row), out decoded))
            {
                return;
            }
            // "1" and "0" map to 1 and 0, and anything else gives -1 (unknown).
            Func<string, int> flag = value => value == "1" ? 1 : value == "0" ? 0 : -1;
            // Tracks the newest position time among the decoded lines, so an older position later
            // in the output does not replace a newer one.
            uint fixTime = 0;
            foreach (string line in decoded.Split('\n').Select(l => l.Trim()))
            {
                string[] c = line.Split(',');
                if (c[0] == "unpackedMessageRecord" && c.Length > 22)
                {
                    trans.LowVoltageFlag = flag(c[11]);
                    trans.MortalityFlag = flag(c[12]);
                    trans.SwsFailsafeFlag = flag(c[13]);
                    trans.TrapTriggeredFlag = flag(c[22]);
                }
                bool gps = (c[0] == "gpsRecord" || c[0] == "gpsRecentRecord") && c.Length > 14;
                bool qfp = c[0] == "qfpProcessedMessageRecord" && c.Length > 13 && (c[11] == "2" || c[11] == "3");
                uint tempFixTime;
                double lat, lon;
                // The time comes from column 12 for GPS lines and 10 for QFP lines. A line wins
                // only with a strictly newer time and both coordinates readable.
                if ((gps || qfp) && uint.TryParse(c[gps ? 12 : 10], NumberStyles.Any, CultureInfo.InvariantCulture, out tempFixTime) && tempFixTime > fixTime &&
                    double.TryParse(c[gps ? 13 : 12], NumberStyles.Any, CultureInfo.InvariantCulture, out lat) &&
                    double.TryParse(c[gps ? 14 : 13], NumberStyles.Any, CultureInfo.InvariantCulture, out lon))
                {
                    fixTime = tempFixTime;
                    trans.NewestLocationTime = UnixTime.ConvertUnixTimeEx(fixTime);
                    trans.Latitude = lat;
                    trans.Longitude = lon;
                    trans.LocationIsQfp = qfp;
                }
            }
        }

        /// <summary>
        /// Converts the stored messages of the checked transmitters, each programming job's
        /// messages with that job's settings, into one report per CTN. A job whose model the
        /// authorization level does not cover stops its transmitter.
        /// </summary>
        private void ConvertFunction(TppSession tppSession)
        {
            ConvertOptions o;
            ZennetiaWebReportType reportType;
            // Copies the request under the lock and saves the report choice in settings, so
            // Data.xml keeps it.
            lock (lockedS)
            {
                o = lockedS.convertOptions;
                reportType = lockedS.reportType;
                settings.ReportType = (int)reportType;
                settings.LastNDays = lockedS.lastNDays;
                settings.ReportRangeStart = lockedS.reportRangeStart;
                settings.ReportRangeEnd = lockedS.reportRangeEnd;
            }

            // All and SinceLastReport keep the full range here; the SinceLastReport start is set
            // for each transmitter below.
            uint startTime = 0;
            uint endTime = uint.MaxValue;
            if (reportType == ZennetiaWebReportType.LastNDays)
            {
                startTime = UnixTime.ConvertDateTimeEx(DateTime.UtcNow.Date.AddDays(-settings.LastNDays));
            }
            else if (reportType == ZennetiaWebReportType.DateRange)
            {
                startTime = UnixTime.ConvertDateTimeEx(settings.ReportRangeStart);
                endTime = UnixTime.ConvertDateTimeEx(settings.ReportRangeEnd);
            }

            // Checked transmitters in CTN order. All of them are marked as waiting before the
            // first one starts.
            IridiumTransmitter[] toConvert = allTransmitters.Where(x => x.CheckedFlag).OrderBy(x => x.Ctn, StringComparer.Ordinal).ToArray();
            foreach (IridiumTransmitter trans in toConvert)
            {
                convertResults[trans.Imei] = new KeyValuePair<string, GeneratedFile[]>("Waiting to convert...", null);
            }
            // Read once, so every transmitter of this run is checked against the same level.
            ProductModelType level = Authorization.AuthorizationLevel;

            foreach (IridiumTransmitter trans in toConvert)
            {
                string status = string.Empty;
                List<GeneratedFile> files = null;
                // After a stop, the remaining transmitters get an empty status and no reports.
                if (!cancelConvertFlag)
                {
                    // Example: LastReportUnixTime 1000 starts at 1001, and a transmitter never
                    // reported starts at 1.
                    uint from = reportType == ZennetiaWebReportType.SinceLastReport ? trans.LastReportUnixTime + 1 : startTime;
                    status = ConvertTransmitter(tppSession, trans, o, level, from, endTime, out files);
                    // The mark moves only when reports were written, and it moves to the newest
                    // message time from the last sync, not to the newest converted row.
                    if (files != null && reportType == ZennetiaWebReportType.SinceLastReport)
                    {
                        trans.LastReportUnixTime = UnixTime.ConvertDateTimeEx(trans.NewestMessageTime);
                    }
                }
                convertResults[trans.Imei] = new KeyValuePair<string, GeneratedFile[]>(status, files == null ? null : files.ToArray());
                // Published after each transmitter, so the UI shows progress row by row.
                PublishSettings();
                OnRefresh();
            }

            // Cleared before the final refresh, so the UI sees the conversion finished when it
            // redraws.
            busyConvertingFlag = false;
            OnRefresh();
        }

        /// <summary>
        /// Returns the status text of the transmitter; files is set when reports were written.
        /// </summary>
        private string ConvertTransmitter(TppSession tppSession, IridiumTransmitter trans, ConvertOptions o, ProductModelType level, uint startTime, uint endTime, out List<GeneratedFile> files)
        {
            files = null;
            string idwPath = GetIdwPath(trans.Imei);
            if (idwPath == null || !System.IO.File.Exists(idwPath))
            {
                return "No data.";
            }
            // Skips the header line and drops rows with fewer than four fields.
            string[][] rows = System.IO.File.ReadAllLines(idwPath).Skip(1).Select(l => l.Trim().Split(',')).Where(r => r.Length >= 4).ToArray();

            // Decoded records and resolution lines by CTN, in the order of the jobs.
            var reports = new List<string[]>();
            // Each job covers its own timestamp up to one second before the next job's, clipped to
            // the requested range. Jobs at 100 and 500 with range 0 to max give 100-499 and 500
            // onward.
            for (int j = 0; j < trans.ProgrammingInfo.Length; ++j)
            {
                IridiumProgrammingInfo p = trans.ProgrammingInfo[j];
                if (!o.includeDataBeforeRefurb && p.Ctn != trans.Ctn)
                {
                    continue;
                }
                uint jobStart = Math.Max(p.ParameterTimestamp, startTime);
                uint jobEnd = Math.Min(j + 1 < trans.ProgrammingInfo.Length ? trans.ProgrammingInfo[j + 1].ParameterTimestamp - 1 : uint.MaxValue, endTime);
                // Rows keep their order in the file, and each becomes one packed record line.
                string packed = string.Concat(rows.Where(r =>
                {
                    uint time;
                    return uint.TryParse(r[2], NumberStyles.Any, CultureInfo.InvariantCulture, out time) && time >= jobStart && time <= jobEnd;
                }).Select(BuildPackedMessageRecord));
                // jobStart exceeds jobEnd when the requested range lies wholly outside the job's
                // time span.
                if (jobStart > jobEnd || packed.Length == 0)
                {
                    continue;
                }

                string decoded, resolution;
                if (!LoadIridiumInfo(tppSession, p))
                {
                    return "Error: " + tppSession.GetLastError();
                }
                // Checked after loading, because the session's model type comes from the loaded
                // job. The authorization level must contain every bit of it.
                if ((level & tppSession.ModelType) != tppSession.ModelType)
                {
                    return "Authorization code needed!";
                }
                if (!tppSession.DecodePackedMessageRecords(packed, out decoded))
                {
                    return "Error: " + tppSession.GetLastError();
                }
                // A missing resolution gives an empty line instead of an error.
                if (!tppSession.GetIridiumResolutionAndRange(out resolution))
                {
                    resolution = string.Empty;
                }
                // Consecutive jobs with the same CTN are merged into one report; a CTN that comes
                // back after another one starts a new report.
                if (reports.Count > 0 && reports[reports.Count - 1][0] == p.Ctn)
                {
                    string[] last = reports[reports.Count - 1];
                    last[2] += decoded;
                    last[3] += "\n" + resolution;
                }
                else
                {
                    // Each entry holds the CTN, the VHF, the decoded records and the resolution
                    // lines.
                    reports.Add(new[] { p.Ctn, p.Vhf, decoded, resolution });
                }
            }
            if (reports.Count == 0)
            {
                return "No messages.";
            }

            files = new List<GeneratedFile>();
            long imei = long.Parse(trans.Imei, CultureInfo.InvariantCulture);
            // Reports are written newest CTN first.
            foreach (string[] info in Enumerable.Reverse(reports))
            {
                string comment;
                if (o.commentDictionary == null || !o.commentDictionary.TryGetValue(info[0], out comment) || comment == null)
                {
                    comment = string.Empty;
                }
                Report report = Report.CreateIridiumReport(info[0], info[1], imei, comment, string.Empty, DateTime.MinValue, DateTime.MinValue, o.gpsFormat, o.datumType, o.reportFormat, o.repeatUnitId, o.showSeparateTimeColumns, o.discardCondensedErrors, o.limitRows65k, o.generateGoogleEarth, o.showGoogleEarthLocationNames, null);
                report.SmartIntegrateApiKey = o.smartIntegrateApiKey;
                report.AddRecordSet(info[2]);
                report.AddResolutionAndRange(info[3]);
                // An unset file mode is written as Overwrite.
                Report.WriteResult writeResult = report.WriteToDisk(o.reportFolder, o.reportFileMode == default(ReportFileMode) ? ReportFileMode.Overwrite : o.reportFileMode);
                // The first failed write ends the transmitter with no reports listed, even when
                // reports for earlier CTNs were already written.
                if (writeResult != Report.WriteResult.Ok)
                {
                    files = null;
                    return "Error: " + writeResult;
                }
                // Files of type GoogleEarth are listed first; OrderBy is stable, so the others
                // keep their order.
                files.AddRange(report.GeneratedFiles.OrderBy(f => f.FileType == GeneratedFile.GeneratedFileType.GoogleEarth ? 0 : 1));
            }
            return string.Empty;
        }
        #endregion

        #region WorkerThread
        private void WorkerThread()
        {
            string passwordHash = GlobalstarDataManager.HashPassword(settings.Password);
            // With auto sync on, the first wait times out at once and a sync runs at start.
            int millisecondTimeOut = settings.AutoSyncFlag ? 0 : Timeout.Infinite;
            // WaitAny returns the lowest signalled index, so a stop wins over convert, details and
            // sync.
            WaitHandle[] threadControlSignals = new WaitHandle[] { abortedEvent, convertEvent, getDetailsEvent, syncEvent };
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

            using (WebClient wc = new WebClient())
            using (TppSession tppSession = new TppSession())
            {
                while (true)
                {
                    int waitHandleIndex = WaitHandle.WaitAny(threadControlSignals, millisecondTimeOut);
                    if (waitHandleIndex == 0)
                    {
                        break;
                    }
                    else if (waitHandleIndex == 1)
                    {
                        // Runs the whole conversion on this thread, so a sync request waits until
                        // it ends.
                        ConvertFunction(tppSession);
                    }
                    else if (waitHandleIndex == 2)
                    {
                        string ctn;
                        WaitCallback callback;
                        lock (lockedS)
                        {
                            ctn = lockedS.getDetailsCtn;
                            callback = lockedS.getDetailsCallback;
                        }
                        // The first transmitter with that CTN. If none exists, no callback is
                        // made.
                        IridiumTransmitter trans = allTransmitters.FirstOrDefault(x => x.Ctn == ctn);
                        if (trans != null && callback != null && sync != null)
                        {
                            try
                            {
                                // Posts a clone so the UI does not hold the worker's own
                                // transmitter object.
                                sync.BeginInvoke(callback, new object[] { trans.Clone() });
                            }
                            catch (ObjectDisposedException)
                            {
                            }
                            catch (InvalidOperationException)
                            {
                            }
                        }
                        // Skips the status reset and the refresh below, and leaves the auto-sync
                        // timeout unchanged.
                        continue;
                    }
                    else
                    {
                        // Both a sync event and an auto-sync timeout reach this branch.
                        string user, password;
                        lock (lockedS)
                        {
                            lockedS.status = "Syncing Data ...";
                            user = lockedS.username;
                            password = lockedS.password;
                            settings.AutoSyncFlag = lockedS.autoSyncFlag;
                            settings.AutoSyncInterval = lockedS.autoSyncInterval;
                        }
                        // A timeout after auto sync was turned off only stops the timer.
                        if (waitHandleIndex == WaitHandle.WaitTimeout && !settings.AutoSyncFlag)
                        {
                            millisecondTimeOut = Timeout.Infinite;
                            continue;
                        }
                        // On an account switch the old account's data goes to <user>.xml and the
                        // new account's file is loaded.
                        if (settings.User != user)
                        {
                            // Saves the old account's data to its own file and loads the new one's
                            // before any request.
                            SwitchAccount(user);
                        }
                        settings.Password = password;
                        passwordHash = GlobalstarDataManager.HashPassword(password);

                        // With no user, no request is sent: the result is -1 and the list is
                        // emptied.
                        if (settings.User.Length == 0)
                        {
                            settings.LastSyncResultCode = -1;
                            allTransmitters.Clear();
                        }
                        else
                        {
                            settings.LastSyncResultCode = SyncFunction(passwordHash, wc, tppSession);
                        }
                        settings.LastSyncAttempt = DateTime.UtcNow;
                        if (settings.LastSyncResultCode == 0)
                        {
                            settings.LastSyncSuccessful = settings.LastSyncAttempt;
                        }
                        // The auto-sync interval counts from the end of this sync.
                        sw.Restart();
                    }

                    PublishSettings();
                    lock (lockedS)
                    {
                        lockedS.status = string.Empty;
                        // Example: a 300 s interval and a conversion ending 40 s after the sync
                        // leave 260000 ms. Once the interval has passed, the wait is 0 and a sync
                        // runs at once.
                        millisecondTimeOut = lockedS.autoSyncFlag ? Math.Max(lockedS.autoSyncInterval * 1000 - (int)sw.ElapsedMilliseconds, 0) : Timeout.Infinite;
                    }
                    OnRefresh();
                }
            }

            // Under the lock, so the UI-side values are final: switch to the last chosen account,
            // then save Data.xml and Accounts.xml.
            lock (lockedS)
            {
                if (settings.User != lockedS.username)
                {
                    SwitchAccount(lockedS.username);
                }
                settings.Password = lockedS.password;
                settings.AutoSyncFlag = lockedS.autoSyncFlag;
                settings.AutoSyncInterval = lockedS.autoSyncInterval;
                WriteXmlSettings(irXmlPath);
                WriteXml(irAccountsXmlPath, allAccounts);
            }
        }

        private void SwitchAccount(string user)
        {
            string oldPath = GetUserXmlPath(settings.User);
            // The old account's data is saved only if it has a name, a usable file name and is
            // still in the account list, so a dropped account's file is not written again.
            if (settings.User.Length > 0 && oldPath != null && allAccounts.Users.Any(u => u.User == settings.User))
            {
                WriteXmlSettings(oldPath);
            }
            // Reads the new user's file, or defaults when it is absent. User is set afterwards
            // because the defaults carry an empty name.
            ReadXmlSettings(GetUserXmlPath(user));
            settings.User = user;
        }

        /// <summary>
        /// Queues the refresh callback onto the UI thread; errors from a closed form are ignored.
        /// </summary>
        private void OnRefresh()
        {
            if (refreshCallback == null)
            {
                return;
            }
            if (sync == null)
            {
                // Without a sync object, the callback runs on the worker thread.
                refreshCallback();
                return;
            }
            try
            {
                // Queued without waiting, so the worker never blocks on the UI thread.
                sync.BeginInvoke(refreshCallback, new object[] { });
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }
        #endregion
    }
}
