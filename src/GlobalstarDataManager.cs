/*
 * Keeps a local copy of Globalstar transmitter messages and programming records in step with a web
 * server over HTTP POST, and decodes the stored messages into report files. Public methods, called
 * from the UI or a batch job, mostly just write a request into the lock-guarded lockedS object and
 * set one of four events. A single foreground worker thread waits on those events, runs the sync,
 * conversion or details work, publishes new GlobalstarTxSummary arrays back through lockedS and
 * then calls the refresh callback. Raw messages live in one .gdw CSV file per ESN under the
 * Globalstar application-data folder, beside XML files for settings and accounts. allTransmitters
 * and allConvertResults are parallel lists kept in ESN order, and in batch mode SyncNow and
 * ConvertData block until the worker has finished their request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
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
    /// This class provides import capability for Globalstar transmitter data from remote servers via http connections
    /// It also has GET capability for programming and report TPF records and allows the user to perform a conversion
    /// on locally stored Globalstar CSV record files
    /// </summary>
    public class GlobalstarDataManager : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Worker thread running WorkerThread; the constructor starts it only after every field the
        /// worker reads has been set up.
        /// </summary>
        private Thread t;
        /// <summary>
        /// Invoked through OnRefresh after each worker pass and after each converted transmitter;
        /// the batch constructor passes null, so no refresh is raised in batch mode.
        /// </summary>
        private ThreadStart refreshCallback;
        /// <summary>
        /// Carries OnRefresh and GetTxDetails callbacks onto the caller's thread with BeginInvoke;
        /// when null, OnRefresh calls the callback directly on the worker thread and details
        /// requests are never answered.
        /// </summary>
        private readonly System.ComponentModel.ISynchronizeInvoke sync;
        /// <summary>
        /// Folder under the application data path holding the settings XML files and one .gdw
        /// message file per ESN; the constructor creates it on first use.
        /// </summary>
        private string gsDirectory;
        /// <summary>
        /// Main settings file, read at construction and written when the worker exits; batch runs
        /// use Batch-&lt;user&gt;.xml, so their row offsets and transmitter lists stay apart from
        /// Data.xml.
        /// </summary>
        private string gsXmlPath;
        /// <summary>
        /// True when a batch username was given; SyncNow and ConvertData then block on a wait
        /// handle until the worker finishes the request, and auto-sync is forced off.
        /// </summary>
        private bool batchModeFlag;
        /// <summary>
        /// Accounts.xml path, or empty in batch mode, where reading fails and ReadXmlAllAccounts
        /// falls back to a list built from the loaded settings.
        /// </summary>
        private string gsAccountsXmlPath;

        //thread synchonization events
        private ManualResetEvent abortedEvent;
        /// <summary>
        /// Unlike abortedEvent, which is manual-reset and stays set once raised, these three are
        /// auto-reset: several Set calls before the worker waits again collapse into one pass, and
        /// each wake-up consumes only the event WaitAny returned.
        /// </summary>
        private AutoResetEvent convertEvent;
        private AutoResetEvent getDetailsEvent;
        private AutoResetEvent syncEvent;

        /// <summary>
        /// Written by StopConversion, ConvertData and AbortAsync on other threads and read by
        /// ConvertFunction before each transmitter; volatile so the worker sees the change without
        /// taking the lock.
        /// </summary>
        private volatile bool cancelConvertFlag;
        /// <summary>
        /// Raised by ConvertData before the worker is signalled and lowered at the end of
        /// ConvertFunction, so BusyConverting reads true for the whole request.
        /// </summary>
        private volatile bool busyConvertingFlag;

        /// <summary>
        /// Authorization states seen by the last SetResultsIfAuthorizationChanges run; both start
        /// false, and any difference from the current states makes it reset every transmitter's
        /// convert status.
        /// </summary>
        private bool currentGlobalstarAuthorization;
        private bool currentReconAuthorization;

        /// <summary>
        /// Member to hold any data passed or returned to the UI levels of the application
        /// </summary>
        private class SynchronizedSettings
        {
            /// <summary>
            /// Summaries shown to the UI; the worker publishes a fresh array instead of editing
            /// this one, while the check methods flip CheckedFlag on its elements.
            /// </summary>
            public GlobalstarTxSummary[] transmitterSummary;
            /// <summary>
            /// A later GetTxDetails call made before the worker wakes overwrites the CTN and
            /// callback, so only the last request is served.
            /// </summary>
            public string getDetailsCtn;
            public WaitCallback getDetailsCallback;
            /// <summary>
            /// Progress text returned by Status; the worker empties it at the end of every pass.
            /// </summary>
            public string status;
            /// <summary>
            /// Copies of the sync fields in settings, refreshed by the worker at the end of every
            /// pass so the public getters can read them under the lock.
            /// </summary>
            public DateTime LastSyncAttempt;
            public DateTime LastSyncSuccessful;
            public int LastSyncResultCode;
            /// <summary>
            /// Requested credentials; on each sync pass the worker compares username with
            /// settings.User to detect an account switch and password with settings.Password to
            /// rehash.
            /// </summary>
            public string username;
            public string password;
            /// <summary>
            /// Requested auto-sync state; copied into settings at the end of each worker pass and
            /// used to compute the next wait timeout.
            /// </summary>
            public bool autoSyncFlag;
            public int autoSyncInterval;
            /// <summary>
            /// ESNs the user has checked, sorted and free of duplicates because every insert goes
            /// to ~BinarySearch; each membership test uses BinarySearch and depends on that order.
            /// </summary>
            public List<string> checkedEsns;

            /// <summary>
            /// Last report request; reportType is persisted through settings.ReportType, while
            /// lastNDays and the range are overwritten only when their matching type is requested.
            /// </summary>
            public ZennetiaWebReportType reportType;
            public int lastNDays;
            public DateTime reportRangeStart;   //in the range [reportRangeStart, reportRangeEnd]
            public DateTime reportRangeEnd;     //in the range [reportRangeStart, reportRangeEnd]
            /// <summary>
            /// These options are copied in by ConvertData and read as one snapshot by
            /// ConvertFunction, so a new request does not alter a conversion already under way.
            /// </summary>
            public string reportFolder;
            /// <summary>
            /// CSV file of ESN,key lines read by ConvertFunction; when it is missing every ESN is
            /// decoded with an empty key.
            /// </summary>
            public string keyFile;
            public ReportFileMode reportFileMode;
            public GpsDirectionFormat gpsFormat;
            public GpsDatumClass.DatumTypes datumType;
            public ReportFormat reportFormat;
            public bool repeatUnitId;
            public bool showSeparateTimeColumns;
            public bool discardCondensedErrors;
            public bool limitRows65k;
            public bool generateGoogleEarth;
            public bool showGoogleEarthLocationNames;
            public bool includeDataBeforeRefurb; //whether to include data collected before he most recent programming job when generating the report
            public string smartIntegrateToken;
            /// <summary>
            /// Maps a CTN to the comment text placed in that CTN's reports; null means no comments
            /// at all.
            /// </summary>
            public Dictionary<string, string> commentDictionary;

            /// <summary>
            /// Handle a blocking batch caller waits on; the worker takes it, clears this field and
            /// sets it once the pass serving that request has ended.
            /// </summary>
            public EventWaitHandle batchWaitHandle;
        }

        /// <summary>
        /// Header of every .gdw file and the marker where the CSV block of a data-page reply
        /// begins; rows carry row id, ESN, Unix time and hex payload.
        /// </summary>
        private const string GDW_HEADER = "RowId,Esn,UnixTime,Payload";
        /// <summary>
        /// Header that opens the five-column CSV block of the transmitter summary reply parsed by
        /// ProcessTpfSummary.
        /// </summary>
        private const string TPF_SUMMARY_HEADER = "AccessId,Esn,TransmitterId,UpdateTime,TPPProgrammingTime";

        /// <summary>
        /// Seconds taken off raw row timestamps wherever a message time is derived; a row time of
        /// 1000 becomes 977.
        /// </summary>
        private const uint MESSAGE_TIME_CORRECTION = 23u;

        /// <summary>
        /// Rows per data page requested by SyncFunction; a page holding exactly this many rows
        /// makes it ask for the next page.
        /// </summary>
        private const int DATA_BATCH_LIMIT = 150000;
        /// <summary>
        /// Records per page for transmitter requests; paging stops as soon as a page returns fewer.
        /// </summary>
        private const int TPF_BATCH_LIMIT = 1000;

        /// <summary>
        /// Turns the minute counts carried by status formats 1 and 2 into seconds.
        /// </summary>
        private const uint SECONDS_PER_MINUTE = 60u;
        /// <summary>
        /// Base Unix time that the fix times decoded from status formats 1, 2 and 1000 are counted
        /// from.
        /// </summary>
        private const uint ZENNETIA_EPOCH_TIME = 1325376000u; //2012-01-01 00:00:00 UTC

        /// <summary>
        /// Object for synchronizing most of the public members of this class
        /// </summary>
        private SynchronizedSettings lockedS;

        /// <summary>
        /// Account list from Accounts.xml; read through AllUsers, replaced by
        /// UpdateGlobalstarAccounts and written to disk when the worker exits.
        /// </summary>
        public ZennetiaWebAccountsXml allAccounts;

        /// <summary>
        /// Serialized shape of a settings file: the main file holds the active account and each
        /// &lt;user&gt;.xml holds an account that is not active.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public class GlobalstarDataManagerXml
        {
            /// <summary>
            /// The password is stored as entered; only its hash from HashPassword goes into server
            /// requests.
            /// </summary>
            public string User;
            public string Password;
            public bool ShowPasswordFlag;
            public bool AutoSyncFlag;
            public int AutoSyncInterval; //in seconds

            //Static data
            public int DataRowId;
            /// <summary>
            /// With DataRowId, sent in every data request; the value is taken from the first page
            /// of each fully successful sync.
            /// </summary>
            public int AccessId;
            /// <summary>
            /// Upgraded by ReadXmlSettings: 0 becomes 1 and resets DataRowId to zero, then 1
            /// becomes 2 and resets TransmitterUpdateTime, which the next sync compares with the
            /// server's transmitter time.
            /// </summary>
            public int CompatibilityCode;
            /// <summary>
            /// Server transmitter time saved by the last fully successful sync; a different value
            /// on a later sync starts the transmitter and programming record download.
            /// </summary>
            public DateTime TransmitterUpdateTime;

            //things to remember between sessions
            public DateTime LastSyncAttempt;
            public DateTime LastSyncSuccessful;
            public int LastSyncResultCode;
            public DateTime LastReportTime;
            public int ReportType;      //enum value saved here, not the enum itself, so the reports won't get mangled if we change the enum in the future
            public int LastNDays;
            public DateTime ReportRangeStart;
            public DateTime ReportRangeEnd;

            /// <summary>
            /// Snapshot of allTransmitters, filled only when the worker switches account or exits,
            /// with CheckedFlag taken from the checked ESN list.
            /// </summary>
            public GlobalstarTransmitter[] Transmitters;
        }

        /// <summary>
        /// Settings of the account the worker is serving; after construction only the worker thread
        /// reads or replaces this object.
        /// </summary>
        private GlobalstarDataManagerXml settings;

        /// <summary>
        /// Outcome of converting one transmitter, held in allConvertResults at the same index as
        /// its transmitter in allTransmitters.
        /// </summary>
        private class ConvertResultStruct
        {
            /// <summary>
            /// Empty when there is nothing to show; otherwise a waiting, authorization, no-data or
            /// error message.
            /// </summary>
            public string convertStatus;
            /// <summary>
            /// Files written for the transmitter by its last successful conversion; null until then
            /// and reset to null when it is queued again.
            /// </summary>
            public GeneratedFile[] files;

            public ConvertResultStruct()
            {
                convertStatus = string.Empty;
                files = null;
            }
        }

        /// <summary>
        /// Persisted state of one transmitter; its ESN ordering lets allTransmitters be sorted and
        /// searched with BinarySearch.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public class GlobalstarTransmitter : IComparable
        {
            public string Esn;
            public string Ctn;
            public string Vhf;

            /// <summary>
            /// -1 means unknown; 0 or 1 come from the newest decoded status message.
            /// </summary>
            public int MortalityFlag = -1;
            public int TrapTriggeredFlag = -1;
            public int LowVoltageFlag = -1;
            /// <summary>
            /// Corrected time of the newest downloaded row; since-last-report conversions compare
            /// it with LastReportUnixTime.
            /// </summary>
            public DateTime NewestMessageTime;
            public DateTime NewestFixTime;
            public double Latitude;
            public double Longitude;

            /// <summary>
            /// Unix time of the newest message covered by the last successful since-last-report
            /// conversion; zero before any such run.
            /// </summary>
            public uint LastReportUnixTime;
            /// <summary>
            /// Persisted check state, restored into the checked ESN list when the settings are
            /// loaded.
            /// </summary>
            public bool CheckedFlag;
            /// <summary>
            /// Programming records sorted by ESN, then ParameterTimestamp, so the last entry is
            /// always the newest job.
            /// </summary>
            public GlobalstarProgrammingInfo[] ProgrammingInfo;

            /// <summary>
            /// Culture-sensitive string order, the same order string.Compare gives in
            /// ProcessTpfSummary, which walks server rows and this list side by side.
            /// </summary>
            public int CompareTo(GlobalstarTransmitter t)
            {
                return Esn.CompareTo(t.Esn);
            }

            /// <summary>
            /// IComparable entry used by List.Sort and List.BinarySearch on allTransmitters; it
            /// forwards to the typed overload.
            /// </summary>
            public int CompareTo(object obj)
            {
                var o = obj as GlobalstarTransmitter;
                if (o == null)
                {
                    return CompareTo(obj);
                }
                return CompareTo(o);
            }

            /// <summary>
            /// Copy handed to the UI by GetTxDetails so the worker can keep changing the live
            /// object; the array is copied, but the programming records inside it are shared.
            /// </summary>
            public GlobalstarTransmitter Clone()
            {
                return new GlobalstarTransmitter
                {
                    Esn                 = this.Esn,
                    Ctn                 = this.Ctn,
                    Vhf                 = this.Vhf,
                    MortalityFlag       = this.MortalityFlag,
                    TrapTriggeredFlag   = this.TrapTriggeredFlag,
                    LowVoltageFlag      = this.LowVoltageFlag,
                    NewestMessageTime   = this.NewestMessageTime,
                    NewestFixTime       = this.NewestFixTime,
                    Latitude            = this.Latitude,
                    Longitude           = this.Longitude,
                    LastReportUnixTime  = this.LastReportUnixTime,
                    CheckedFlag         = this.CheckedFlag,
                    ProgrammingInfo     = (GlobalstarProgrammingInfo[])this.ProgrammingInfo.Clone()
                };
            }
        }

        private List<GlobalstarTransmitter> allTransmitters = new List<GlobalstarTransmitter>();
        private List<ConvertResultStruct> allConvertResults = new List<ConvertResultStruct>();

        /// <summary>
        /// All the metrics we know how to decode
        /// </summary>
        readonly private uint[] KnownStatusFormats = new uint[] { 1, 2, 3, 4, 1000 } ;

        /// <summary>
        /// One programming job as sent by the server; RowId together with TpfUpdateTime identifies
        /// one version of a server record.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public class GlobalstarProgrammingInfo : IComparable
        {
            public int RowId;
            public DateTime TpfUpdateTime;
            public string Model;
            public string Ctn;
            public string Esn;
            public string Vhf;
            public string GlobalstarFirmwareVersion;
            public string GpsFirmwareVersion;
            public string FirmwareVersion;
            /// <summary>
            /// Unix time the job was programmed; conversion uses it as the start of the job's
            /// message window and the next job's timestamp as its end.
            /// </summary>
            public uint ParameterTimestamp;
            public ushort ProtocolVersion;
            /// <summary>
            /// Layout of this job's status messages; ExtractStatusFromMessage decodes the values
            /// listed in KnownStatusFormats bit by bit and sends other formats through the TPP
            /// session.
            /// </summary>
            public uint StatusFormat;
            /// <summary>
            /// Base64 parameter blocks passed unchanged to TppSession.LoadGlobalstarInfo.
            /// </summary>
            public string ParameterBytesBase64;
            public string FactoryParameterBytesBase64;
            public string JobNumber;

            /// <summary>
            /// Orders by ESN, then programming time, so Array.BinarySearch finds the slot that
            /// keeps a transmitter's jobs in time order and finds an existing record with the same
            /// ESN and timestamp.
            /// </summary>
            public int CompareTo(GlobalstarProgrammingInfo p)
            {
                var ret = Esn.CompareTo(p.Esn);
                if (ret == 0)
                {
                    ret = ParameterTimestamp.CompareTo(p.ParameterTimestamp);
                }
                return ret;
            }

            /// <summary>
            /// Untyped entry used by Array.BinarySearch; it forwards to the typed overload.
            /// </summary>
            public int CompareTo(object obj)
            {
                var o = obj as GlobalstarProgrammingInfo;
                if (o == null)
                {
                    return CompareTo(obj);
                }
                return CompareTo(o);
            }
        }

        /// <summary>
        /// One report being assembled in ConvertFunction: the decoded text and resolution lines of
        /// a run of consecutive jobs that share a CTN.
        /// </summary>
        private class TempReportInfo
        {
            public string DecodedData;
            public string ResAndRange;
            public string Ctn;
            public string Esn;
            public string Vhf;

            public TempReportInfo()
            {
                Ctn = string.Empty;
                Esn = string.Empty;
                Vhf = string.Empty;
                DecodedData = string.Empty;
                ResAndRange = string.Empty;
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Batch constructor: a non-empty username selects batch mode, with no sync object and no
        /// refresh callback.
        /// </summary>
        public GlobalstarDataManager(string batchUsername, string batchPassword) :
            this(null, null, batchUsername, batchPassword)
        {
        }
        /// <summary>
        /// UI constructor: empty batch credentials select the shared Data.xml and Accounts.xml
        /// files.
        /// </summary>
        public GlobalstarDataManager(System.ComponentModel.ISynchronizeInvoke sync, ThreadStart refreshCallback) :
            this(sync, refreshCallback, string.Empty, string.Empty)
        {

        }

        /// <summary>
        /// Works in a fixed order: settings before accounts, because the accounts fallback copies
        /// from settings; batch overrides after loading, so stored credentials are replaced;
        /// lockedS and the summaries next; the worker thread last, so it never sees a half-built
        /// object.
        /// </summary>
        private GlobalstarDataManager(System.ComponentModel.ISynchronizeInvoke sync, ThreadStart refreshCallback, string batchUsername, string batchPassword)
        {
            this.sync = sync;
            this.refreshCallback = refreshCallback;

            abortedEvent = new ManualResetEvent(false);
            convertEvent = new AutoResetEvent(false);
            getDetailsEvent = new AutoResetEvent(false);
            syncEvent = new AutoResetEvent(false);

            gsDirectory = System.IO.Path.Combine(TDC.TDC_APPLICATION_DATA, "Globalstar");
            if (!System.IO.Directory.Exists(gsDirectory))
            {
                System.IO.Directory.CreateDirectory(gsDirectory);
            }

            if (batchUsername.Length > 0)
            {
                batchModeFlag = true;
                // Each batch user has a settings file of its own and no accounts file, so the
                // account list comes only from these settings.
                gsXmlPath = System.IO.Path.Combine(gsDirectory, "Batch-" + batchUsername + ".xml");
                gsAccountsXmlPath = string.Empty;
            }
            else
            {
                gsXmlPath = System.IO.Path.Combine(gsDirectory, "Data.xml");
                gsAccountsXmlPath = System.IO.Path.Combine(gsDirectory, "Accounts.xml");
            }

            ReadXmlSettings(gsXmlPath);
            ReadXmlAllAccounts(gsAccountsXmlPath);

            // Auto-sync is forced off so the worker's first wait is infinite instead of an
            // immediate timed sync; batch syncs run only through SyncNow.
            if (batchModeFlag)
            {
                this.settings.AutoSyncFlag = false;
                this.settings.User = batchUsername;
                this.settings.Password = batchPassword;
            }

            lockedS = new SynchronizedSettings();
            lockedS.status = string.Empty;
            lockedS.username = this.settings.User;
            lockedS.password = this.settings.Password;
            lockedS.autoSyncInterval = this.settings.AutoSyncInterval;
            lockedS.autoSyncFlag = this.settings.AutoSyncFlag;
            // Capacity only; entries are added below for each transmitter saved as checked.
            lockedS.checkedEsns = new List<string>(allTransmitters.Count);
            lockedS.transmitterSummary = new GlobalstarTxSummary[allTransmitters.Count];
            lockedS.LastSyncAttempt = this.settings.LastSyncAttempt;
            lockedS.LastSyncSuccessful = this.settings.LastSyncSuccessful;
            lockedS.LastSyncResultCode = this.settings.LastSyncResultCode;
            lockedS.reportType = (ZennetiaWebReportType)this.settings.ReportType;
            lockedS.lastNDays = this.settings.LastNDays;
            lockedS.reportRangeStart = this.settings.ReportRangeStart;
            lockedS.reportRangeEnd = this.settings.ReportRangeEnd;

            lockedS.commentDictionary = null;

            for (int i = 0; i < allTransmitters.Count; ++i)
            {
                // ReadXmlSettings adds one convert result per transmitter, so the same index is
                // valid in both lists.
                lockedS.transmitterSummary[i] = CreateTxSummary(allTransmitters[i], allConvertResults[i]);
                if (allTransmitters[i].CheckedFlag)
                {
                    // Sorted insert that skips duplicates, keeping the order every BinarySearch on
                    // checkedEsns relies on.
                    int index = lockedS.checkedEsns.BinarySearch(lockedS.transmitterSummary[i].Esn);
                    if (index < 0)
                    {
                        lockedS.checkedEsns.Insert(~index, lockedS.transmitterSummary[i].Esn);
                    }
                }
            }

            t = new Thread(WorkerThread);
            t.Name = "Globalstar Data Manager";
            // A foreground thread keeps the process alive until AbortAsync or Dispose signals
            // abortedEvent and the worker finishes its final save.
            t.IsBackground = false;
            t.Start();
        }

        /// <summary>
        /// Returns the requested account, which can differ from the account the worker is serving
        /// until its next sync pass; it is read without taking the lock.
        /// </summary>
        public string Username
        {
            get { return lockedS.username; }
        }

        /// <summary>
        /// Held in the account list rather than per-account settings, so it is shared by all
        /// accounts and saved with Accounts.xml.
        /// </summary>
        public bool ShowPasswordFlag
        {
            get { return allAccounts.ShowPasswordFlag; }
            set { allAccounts.ShowPasswordFlag = value; }
        }

        /// <summary>
        /// Seconds between automatic syncs, as last requested.
        /// </summary>
        public int AutoSyncInterval
        {
            get { return lockedS.autoSyncInterval; }
        }

        /// <summary>
        /// Setting true wakes the worker at once so it syncs and starts timing the interval;
        /// setting false does not wake it, and a timeout already armed still fires but is then
        /// ignored by the worker.
        /// </summary>
        public bool AutoSyncFlag
        {
            get
            {
                return lockedS.autoSyncFlag;
            }
            set
            {
                lock (lockedS)
                {
                    if (lockedS.autoSyncFlag != value)
                    {
                        lockedS.autoSyncFlag = value;
                        if (lockedS.autoSyncFlag)
                        {
                            syncEvent.Set();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns copies, so callers can edit the entries without touching the stored account
        /// list.
        /// </summary>
        public ZennetiaWebUserXml[] AllUsers
        {
            get
            {
                ZennetiaWebUserXml[] userList = new ZennetiaWebUserXml[allAccounts.Users.Length];

                for (int i = 0; i < allAccounts.Users.Length; ++i)
                {
                    userList[i] = new ZennetiaWebUserXml();
                    userList[i].User = allAccounts.Users[i].User;
                    userList[i].Password = allAccounts.Users[i].Password;
                    userList[i].AutoSyncInterval = allAccounts.Users[i].AutoSyncInterval;
                }
                return userList;
            }
        }

        /// <summary>
        /// Replaces the account list with allUsers and makes activeUser the account the worker
        /// should serve; the switch itself happens on the worker's next sync pass.
        /// </summary>
        public void UpdateGlobalstarAccounts(ZennetiaWebUserXml[] allUsers, string activeUser)
        {
            //save an entry for any updated usernames
            string password = string.Empty;
            int autoSyncInterval = 0;

            // The last entry matching activeUser supplies the password and interval; with no match
            // they stay empty and zero.
            for (int i = 0; i < allUsers.Length; ++i)
            {
                if (allUsers[i].User == activeUser)
                {
                    password = allUsers[i].Password;
                    autoSyncInterval = allUsers[i].AutoSyncInterval;
                }
            }

            lock (lockedS)
            {
                // Any change wakes the worker, which then switches account, rehashes the password
                // or adopts the new interval.
                if (lockedS.username != activeUser || lockedS.password != password || lockedS.autoSyncInterval != autoSyncInterval)
                {
                    lockedS.username = activeUser;
                    lockedS.password = password;
                    lockedS.autoSyncInterval = autoSyncInterval;
                    syncEvent.Set();
                }

                // Accounts missing from the new list lose their saved per-user settings file; a
                // failed delete is ignored.
                for (int i = 0; i < allAccounts.Users.Length; ++i)
                {
                    //didn't find in the new list
                    int j = 0;
                    for (; j < allUsers.Length; ++j)
                    {
                        if (allAccounts.Users[i].User == allUsers[j].User)
                        {
                            break;
                        }
                    }
                    if (j == allUsers.Length)
                    {
                        try
                        {
                            System.IO.File.Delete(System.IO.Path.Combine(gsDirectory, allAccounts.Users[i].User + ".xml"));
                        }
                        catch (Exception)
                        {
                            //oh well
                        }
                    }
                }

                // Resize keeps existing entries and leaves new slots null; every slot is then
                // overwritten by position from allUsers.
                Array.Resize(ref allAccounts.Users, allUsers.Length);

                for (int i = 0; i < allAccounts.Users.Length; ++i)
                {
                    if (allAccounts.Users[i] == null)
                    {
                        allAccounts.Users[i] = new ZennetiaWebUserXml();
                    }
                    allAccounts.Users[i].User = allUsers[i].User;
                    allAccounts.Users[i].Password = allUsers[i].Password;
                    allAccounts.Users[i].AutoSyncInterval = allUsers[i].AutoSyncInterval;
                }
            }
        }

        /// <summary>
        /// Queues a sync; in batch mode the call blocks until the worker has finished that pass and
        /// set the handle, otherwise it returns at once.
        /// </summary>
        public void SyncNow()
        {
            ManualResetEvent waitHandle = null;
            if (batchModeFlag)
            {
                waitHandle = new ManualResetEvent(false);
            }

            lock (lockedS)
            {
                lockedS.status = "Syncing Data ...";
                // In UI mode this stores null, so the worker has no handle to signal.
                lockedS.batchWaitHandle = waitHandle;
            }
            syncEvent.Set();

            if (batchModeFlag)
            {
                waitHandle.WaitOne();
                waitHandle.Dispose();
            }
        }

        /// <summary>
        /// Report choices last used, persisted through settings so the UI can offer them again;
        /// this and the next three getters copy their value under the lock.
        /// </summary>
        public ZennetiaWebReportType LastReportType
        {
            get
            {
                ZennetiaWebReportType type;
                lock (lockedS)
                {
                    type = lockedS.reportType;
                }
                return type;
            }
        }

        public int LastReportNDays
        {
            get
            {
                int ndays;
                lock (lockedS)
                {
                    ndays = lockedS.lastNDays;
                }
                return ndays;
            }
        }

        public DateTime LastReportRangeStart
        {
            get
            {
                DateTime d;
                lock (lockedS)
                {
                    d = lockedS.reportRangeStart;
                }
                return d;
            }
        }

        public DateTime LastReportRangeEnd
        {
            get
            {
                DateTime d;
                lock (lockedS)
                {
                    d = lockedS.reportRangeEnd;
                }
                return d;
            }
        }

        /// <summary>
        /// The five public convert methods differ only in report type; the day count and range they
        /// pass matter only for LastNDays and DateRange.
        /// </summary>
        public void ConvertDataAll(string reportFolder, string keyFile, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            ConvertData(reportFolder, keyFile, ZennetiaWebReportType.All, 0, DateTime.MinValue, DateTime.MaxValue, reportFileMode, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, includeDataBeforeRefurb, smartIntegrateApiKey, commentDictionary);
        }

        public void ConvertDataNew(string reportFolder, string keyFile, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            ConvertData(reportFolder, keyFile, ZennetiaWebReportType.SinceLastReport, 0, DateTime.MinValue, DateTime.MaxValue, reportFileMode, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, includeDataBeforeRefurb, smartIntegrateApiKey, commentDictionary);
        }

        public void ConvertDataNewAllData(string reportFolder, string keyFile, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            ConvertData(reportFolder, keyFile, ZennetiaWebReportType.SinceLastReportAllData, 0, DateTime.MinValue, DateTime.MaxValue, reportFileMode, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, includeDataBeforeRefurb, smartIntegrateApiKey, commentDictionary);
        }

        /// <summary>
        /// days counts back from today's UTC midnight: 7 means messages from midnight seven days
        /// ago onward.
        /// </summary>
        public void ConvertDataLastNDays(string reportFolder, string keyFile, int days, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            ConvertData(reportFolder, keyFile, ZennetiaWebReportType.LastNDays, days, DateTime.MinValue, DateTime.MaxValue, reportFileMode, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, includeDataBeforeRefurb, smartIntegrateApiKey, commentDictionary);
        }

        /// <summary>
        /// Both bounds are converted to Unix seconds and are included in the window.
        /// </summary>
        public void ConvertDataDateRange(string reportFolder, string keyFile, DateTime startTime, DateTime endTime, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            ConvertData(reportFolder, keyFile, ZennetiaWebReportType.DateRange, 0, startTime, endTime, reportFileMode, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, includeDataBeforeRefurb, smartIntegrateApiKey, commentDictionary);
        }

        /// <summary>
        /// Only raises the flag: checked transmitters not yet started get an empty status and are
        /// skipped, while the one being converted finishes.
        /// </summary>
        public void StopConversion()
        {
            cancelConvertFlag = true;
        }

        /// <summary>
        /// True from the ConvertData call until ConvertFunction has processed every checked
        /// transmitter.
        /// </summary>
        public bool BusyConverting
        {
            get
            {
                return busyConvertingFlag;
            }
        }

        /// <summary>
        /// Stores all options in lockedS, wakes the worker with convertEvent and, in batch mode,
        /// waits until ConvertFunction sets the handle.
        /// </summary>
        private void ConvertData(string reportFolder, string keyFile, ZennetiaWebReportType type, int lastNDays, DateTime reportRangeStart, DateTime reportRangeEnd, ReportFileMode reportFileMode, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, ReportFormat reportFormat, bool repeatUnitId, bool showSeparateTimeColumns, bool discardCondensedErrors, bool limitRows65k, bool generateGoogleEarth, bool showGoogleEarthLocationNames, bool includeDataBeforeRefurb, string smartIntegrateApiKey, Dictionary<string, string> commentDictionary)
        {
            // Raised before the worker is signalled so a caller polling BusyConverting right after
            // this call already sees true.
            busyConvertingFlag = true;

            ManualResetEvent waitHandle = null;
            if (batchModeFlag)
            {
                waitHandle = new ManualResetEvent(false);
            }

            //set up parameters for later
            lock (lockedS)
            {
                lockedS.status = "Converting data ...";
                lockedS.reportFolder = reportFolder;
                lockedS.keyFile = keyFile;
                lockedS.reportFileMode = reportFileMode;
                lockedS.gpsFormat = gpsFormat;
                lockedS.datumType = datumType;
                lockedS.reportFormat = reportFormat;
                lockedS.repeatUnitId = repeatUnitId;
                lockedS.showSeparateTimeColumns = showSeparateTimeColumns;
                lockedS.discardCondensedErrors = discardCondensedErrors;
                lockedS.limitRows65k = limitRows65k;
                lockedS.generateGoogleEarth = generateGoogleEarth;
                lockedS.showGoogleEarthLocationNames = showGoogleEarthLocationNames;
                lockedS.includeDataBeforeRefurb = includeDataBeforeRefurb;
                lockedS.smartIntegrateToken = smartIntegrateApiKey;
                lockedS.reportType = type;
                lockedS.commentDictionary = commentDictionary;
                // Only the fields of the chosen type are overwritten, so the remembered day count
                // and range survive requests of other types.
                if (type == ZennetiaWebReportType.LastNDays)
                {
                    lockedS.lastNDays = lastNDays;
                }
                else if (type == ZennetiaWebReportType.DateRange)
                {
                    lockedS.reportRangeStart = reportRangeStart;
                    lockedS.reportRangeEnd = reportRangeEnd;
                }
                lockedS.batchWaitHandle = waitHandle;
            }

            // Cleared right before signalling so an earlier StopConversion does not cancel this
            // new request.
            cancelConvertFlag = false;
            convertEvent.Set();

            if (batchModeFlag)
            {
                waitHandle.WaitOne();
                waitHandle.Dispose();
            }
        }

        /// <summary>
        /// The worker looks up the first transmitter with this CTN and posts a clone of it to
        /// callback through the sync object; nothing is posted when no transmitter matches or no
        /// sync object exists.
        /// </summary>
        public void GetTxDetails(string ctn, WaitCallback callback)
        {
            lock (lockedS)
            {
                lockedS.getDetailsCtn = ctn;
                lockedS.getDetailsCallback = callback;
            }
            getDetailsEvent.Set();
        }

        /// <summary>
        /// Checks or unchecks every listed transmitter, keeping checkedEsns and the summaries'
        /// flags in step.
        /// </summary>
        public void UpdateAllCheck(bool check)
        {
            lock(lockedS)
            {
                if (check)
                {
                    for (int i = 0; i < lockedS.transmitterSummary.Length; ++i)
                    {
                        int index = lockedS.checkedEsns.BinarySearch(lockedS.transmitterSummary[i].Esn);
                        if (index < 0)
                        {
                            lockedS.checkedEsns.Insert(~index, lockedS.transmitterSummary[i].Esn);
                        }
                    }
                }
                else
                {
                    // Unchecking clears the whole list, including ESNs no longer present in the
                    // summaries.
                    lockedS.checkedEsns.Clear();
                }

                for (int i = 0; i < lockedS.transmitterSummary.Length; ++i)
                {
                    lockedS.transmitterSummary[i].CheckedFlag = check;
                }
            }
        }

        /// <summary>
        /// Checks or unchecks the transmitter with this ESN in both the sorted list and the
        /// summaries.
        /// </summary>
        public void UpdateEsnCheck(string esn, bool check)
        {
            lock(lockedS)
            {
                if (check)
                {
                    int index = lockedS.checkedEsns.BinarySearch(esn);
                    if (index < 0)
                    {
                        lockedS.checkedEsns.Insert(~index, esn);
                    }
                }
                else
                {
                    // Remove is enough because checkedEsns never holds duplicates.
                    lockedS.checkedEsns.Remove(esn);
                }

                for (int i = 0; i < lockedS.transmitterSummary.Length; ++i)
                {
                    if (lockedS.transmitterSummary[i].Esn == esn)
                    {
                        lockedS.transmitterSummary[i].CheckedFlag = check;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the CTN to an ESN through the summaries; if several share the CTN, all get the
        /// flag, but only the ESN of the last one changes the list.
        /// </summary>
        public void UpdateCtnCheck(string ctn, bool check)
        {
            lock (lockedS)
            {
                string esn = string.Empty;
                for (int i = 0; i < lockedS.transmitterSummary.Length; ++i)
                {
                    if (lockedS.transmitterSummary[i].Ctn == ctn)
                    {
                        lockedS.transmitterSummary[i].CheckedFlag = check;
                        esn = lockedS.transmitterSummary[i].Esn;
                    }
                }
                if (check)
                {
                    int index = lockedS.checkedEsns.BinarySearch(esn);
                    if (index < 0)
                    {
                        lockedS.checkedEsns.Insert(~index, esn);
                    }
                }
                else
                {
                    lockedS.checkedEsns.Remove(esn);
                }
            }
        }

        public DateTime LastSyncAttempt
        {
            get
            {
                DateTime retVal;
                lock (lockedS)
                {
                    retVal = lockedS.LastSyncAttempt;
                }
                return retVal;
            }
        }

        public DateTime LastSyncSuccessful
        {
            get
            {
                DateTime retVal;
                lock (lockedS)
                {
                    retVal = lockedS.LastSyncSuccessful;
                }
                return retVal;
            }
        }

        /// <summary>
        /// -1: Successfully contacted server and didn't get a response code back
        /// -2: Request exception
        ///  0: Successful upload
        /// non-zero: Error code received from server
        /// </summary>
        public int LastSyncResultCode
        {
            // Besides the codes above, -1 is also stored when no username is set and when a
            // transmitter request fails.
            get
            {
                int retVal;
                lock (lockedS)
                {
                    retVal = lockedS.LastSyncResultCode;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Empty when the worker is idle; SyncNow, ConvertData and the worker set progress text
        /// here.
        /// </summary>
        public string Status
        {
            get
            {
                string retVal;
                lock (lockedS)
                {
                    retVal = lockedS.status;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Returns the published array itself, not a copy; the worker swaps in new arrays, so a
        /// caller holding an old one does not see later updates.
        /// </summary>
        public GlobalstarTxSummary[] Transmitters
        {
            get
            {
                GlobalstarTxSummary[] retVal = null;
                lock (lockedS)
                {
                    retVal = lockedS.transmitterSummary;
                }
                return retVal;
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Signals the worker without waiting for it: an ongoing conversion skips its remaining
        /// transmitters, and the loop exits at its next wait before the settings and account files
        /// are written.
        /// </summary>
        public void AbortAsync()
        {
            cancelConvertFlag = true;
            abortedEvent.Set();
        }

        /// <summary>
        /// Disposing asks the worker to stop through AbortAsync and returns without waiting for it
        /// to end.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                AbortAsync();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the UI view of a transmitter; the model comes from the newest programming record,
        /// or is empty when there is none.
        /// </summary>
        private static GlobalstarTxSummary CreateTxSummary(GlobalstarTransmitter t, ConvertResultStruct convertResults)
        {
            return new GlobalstarTxSummary(
                t.Esn,
                t.Ctn,
                t.Vhf,
                t.ProgrammingInfo.Length == 0 ? string.Empty : t.ProgrammingInfo[t.ProgrammingInfo.Length-1].Model,
                t.MortalityFlag,
                t.TrapTriggeredFlag,
                t.LowVoltageFlag,
                t.NewestMessageTime,
                t.NewestFixTime,
                t.Latitude,
                t.Longitude,
                t.CheckedFlag,
                convertResults.convertStatus,
                convertResults.files);
        }

        /// <summary>
        /// Snapshot of a transmitter for display; only CheckedFlag changes after construction, set
        /// by the check methods and by the worker.
        /// </summary>
        public class GlobalstarTxSummary
        {
            private string esn;
            private string ctn;
            private string vhf;
            private string model;
            private int mortalityFlag;
            private int trapTriggeredFlag;
            private int lowVoltageFlag;
            private DateTime newestMessageTime;
            private DateTime newestFixTime;
            private double latitude;
            private double longitude;
            private bool checkedFlag;
            private string convertStatus;
            private GeneratedFile[] reports;

            public GlobalstarTxSummary(string esn, string ctn, string vhf, string model, int mortalityFlag, int trapTriggeredFlag, int lowVoltageFlag, DateTime newestMessageTime, DateTime newestFixTime, double latitude, double longitude, bool checkedFlag, string convertStatus, GeneratedFile[] reports)
            {
                this.esn = esn;
                this.ctn = ctn;
                this.vhf = vhf;
                this.model = model;
                this.mortalityFlag = mortalityFlag;
                this.trapTriggeredFlag = trapTriggeredFlag;
                this.lowVoltageFlag = lowVoltageFlag;
                this.newestMessageTime = newestMessageTime;
                this.newestFixTime = newestFixTime;
                this.latitude = latitude;
                this.longitude = longitude;
                this.checkedFlag = checkedFlag;
                this.convertStatus = convertStatus;
                this.reports = reports;
            }

            public string Esn
            {
                get
                {
                    return esn;
                }
            }

            public string Ctn
            {
                get
                {
                    return ctn;
                }
            }

            public string Vhf
            {
                get
                {
                    return vhf;
                }
            }

            /// <summary>
            /// Case-insensitive prefix test on the model of the newest programming record.
            /// </summary>
            public bool IsRecon
            {
                get
                {
                    return model.StartsWith("RECON", StringComparison.OrdinalIgnoreCase);
                }
            }

            public int MortalityFlag
            {
                get
                {
                    return mortalityFlag;
                }
            }

            public int TrapTriggeredFlag
            {
                get
                {
                    return trapTriggeredFlag;
                }
            }

            public int LowVoltageFlag
            {
                get
                {
                    return lowVoltageFlag;
                }
            }

            public DateTime NewestMessageTime
            {
                get
                {
                    return newestMessageTime;
                }
            }

            public DateTime NewestFixTime
            {
                get
                {
                    return newestFixTime;
                }
            }

            public double Latitude
            {
                get
                {
                    return latitude;
                }
            }

            public double Longitude
            {
                get
                {
                    return longitude;
                }
            }

            /// <summary>
            /// Written under the lock by the check methods and by the worker before it publishes a
            /// new array.
            /// </summary>
            public bool CheckedFlag
            {
                get
                {
                    return checkedFlag;
                }
                set
                {
                    checkedFlag = value;
                }
            }

            public string ConvertStatus
            {
                get
                {
                    return convertStatus;
                }
            }

            public GeneratedFile[] Reports
            {
                get
                {
                    return reports;
                }
            }

            /// <summary>
            /// Good ol' fashioned value compare
            /// </summary>
            public override bool Equals(object obj)
            {
                var that = obj as GlobalstarTxSummary;

                if (that == null)
                {
                    return false;
                }

                // The same reference counts as equal before the field-by-field comparison.
                if (base.Equals(obj))
                {
                    return true;
                }

                // Report arrays are compared by reference, so two summaries holding separate
                // arrays with the same files are unequal.
                return
                    this.esn                == that.Esn &&
                    this.ctn                == that.Ctn &&
                    this.vhf                == that.Vhf &&
                    this.mortalityFlag      == that.MortalityFlag &&
                    this.lowVoltageFlag     == that.LowVoltageFlag &&
                    this.newestMessageTime  == that.NewestMessageTime &&
                    this.newestFixTime      == that.NewestFixTime &&
                    this.latitude           == that.Latitude &&
                    this.longitude          == that.Longitude &&
                    this.checkedFlag        == that.CheckedFlag &&
                    this.convertStatus      == that.convertStatus &&
                    this.reports            == that.reports;
            }

            /// <summary>
            /// Hashes the concatenated text of most fields; the reports part uses the array's
            /// reference hash.
            /// </summary>
            public override int GetHashCode()
            {
                return
                    (this.esn +
                    this.ctn +
                    this.mortalityFlag.ToString() +
                    this.lowVoltageFlag.ToString() +
                    this.newestMessageTime.ToString() +
                    this.newestFixTime.ToString() +
                    this.latitude.ToString() +
                    this.longitude.ToString() +
                    this.checkedFlag.ToString() +
                    this.convertStatus +
                    this.reports.GetHashCode().ToString()).GetHashCode();
            }
        }

        private void ReadXmlSettings(string path)
        {
            // Both parallel lists are cleared first, so a load that fails leaves an account with
            // no transmitters rather than the previous account's.
            settings = null;
            allTransmitters.Clear();
            allConvertResults.Clear();

            // Any read or parse failure, including a missing file, leaves settings null and
            // selects the defaults below.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GlobalstarDataManagerXml));
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    settings = (GlobalstarDataManagerXml)serializer.Deserialize(fs);
                }
            }
            catch (Exception)
            {
            }

            if (settings == null)
            {
                settings = new GlobalstarDataManagerXml();
                settings.User = string.Empty;
                settings.Password = string.Empty;
                settings.ShowPasswordFlag = false;
                settings.AutoSyncFlag = false;
                // Default auto-sync interval of 300 seconds, five minutes.
                settings.AutoSyncInterval = 300;
                settings.DataRowId = 0;
                settings.AccessId = 0;
                // Fresh settings start at 1, so the upgrade step below also runs for them and
                // moves them to 2.
                settings.CompatibilityCode = 1;
                settings.TransmitterUpdateTime = new DateTime(2013, 1, 1);
                settings.LastSyncAttempt = DateTime.MinValue;
                settings.LastSyncSuccessful = DateTime.MinValue;
                settings.LastSyncResultCode = -1;
                settings.Transmitters = new GlobalstarTransmitter[0];
            }
            else
            {
                // Files saved with code 0 have their row offset reset, so the next sync downloads
                // all rows again; SaveDataPage merges them by row id into existing .gdw files.
                if (settings.CompatibilityCode == 0)
                {
                    settings.DataRowId = 0;
                    settings.CompatibilityCode = 1;
                }

                // Sorted by ESN because the binary searches and the side-by-side walk in
                // ProcessTpfSummary depend on that order.
                allTransmitters.AddRange(settings.Transmitters);
                allTransmitters.Sort();
                for (int i = 0; i < allTransmitters.Count; ++i)
                {
                    allConvertResults.Add(new ConvertResultStruct());
                }
                // Fills the new convert statuses with the authorization message that applies, when
                // authorization differs from the last check or neither product is authorized.
                SetResultsIfAuthorizationChanges();
            }

            // Upgrade step from 1 to 2, applied both to older files and to fresh defaults.
            if (settings.CompatibilityCode == 1)
            {
                settings.TransmitterUpdateTime = new DateTime(2013, 1, 1);
                settings.CompatibilityCode = 2;
            }
        }

        /// <summary>
        /// Loads the account list; without a readable Accounts.xml it builds one from the current
        /// settings, holding that single user or no user at all.
        /// </summary>
        private void ReadXmlAllAccounts(string allAccountsPath)
        {
            allAccounts = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ZennetiaWebAccountsXml));
                using (System.IO.FileStream fs = new System.IO.FileStream(allAccountsPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    allAccounts = (ZennetiaWebAccountsXml)serializer.Deserialize(fs);
                }
            }
            catch (Exception)
            {
            }

            if (allAccounts == null)
            {
                allAccounts = new ZennetiaWebAccountsXml();
                allAccounts.ShowPasswordFlag = settings.ShowPasswordFlag;
                if (settings.User.Length > 0)
                {
                    allAccounts.Users = new ZennetiaWebUserXml[1];
                    allAccounts.Users[0] = new ZennetiaWebUserXml();
                    allAccounts.Users[0].User = settings.User;
                    allAccounts.Users[0].Password = settings.Password;
                    allAccounts.Users[0].AutoSyncInterval = settings.AutoSyncInterval;
                }
                else
                {
                    allAccounts.Users = new ZennetiaWebUserXml[0];
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file; any failure is printed to the console and
        /// the save is lost.
        /// </summary>
        private void WriteXmlSettings(string path)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GlobalstarDataManagerXml));
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create))
                {
                    serializer.Serialize(fs, settings);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Same pattern as WriteXmlSettings, for the account list.
        /// </summary>
        private void WriteXmlAllAcounts(string allAccountsPath)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ZennetiaWebAccountsXml));
                using (System.IO.FileStream fs = new System.IO.FileStream(allAccountsPath, System.IO.FileMode.Create))
                {
                    serializer.Serialize(fs, allAccounts);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Builds the packed message records for all messages of a GDW file within [startTime, endTime].
        /// index is moved forward past the messages that come before endTime
        /// </summary>
        private static string BuildPackedMessageRecords(string fileText, ref int index, uint startTime, uint endTime)
        {
            // Scans to the end of the file even after passing endTime, emitting only rows inside
            // the window; index is what lets the next job's call skip rows already covered.
            StringBuilder records = new StringBuilder();
            // finger walks line by line; index is moved forward only while no row beyond endTime
            // has been seen.
            int finger = index;
            bool pastEndFlag = false;

            while (finger < fileText.Length)
            {
                int lineEnd = fileText.IndexOf('\n', finger);
                if (lineEnd == -1)
                {
                    lineEnd = fileText.Length;
                }

                // Trim also strips the carriage return of CRLF lines and other surrounding
                // whitespace.
                string line = fileText.Substring(finger, lineEnd - finger).Trim();
                finger = lineEnd + 1;

                // When the header text appears after the start of a line, only the part before it
                // is kept.
                int headerIndex = line.IndexOf(GDW_HEADER);
                if (headerIndex > 0)
                {
                    line = line.Substring(0, headerIndex);
                }

                // Rows with fewer than four fields are skipped and do not move index.
                string[] commaSep = line.Split(',');
                if (commaSep.Length >= 4)
                {
                    uint messageTime = 0;
                    // An unparsable time leaves messageTime at 0.
                    uint.TryParse(commaSep[2], NumberStyles.Any, CultureInfo.InvariantCulture, out messageTime);
                    if (messageTime > MESSAGE_TIME_CORRECTION)
                    {
                        messageTime -= MESSAGE_TIME_CORRECTION;
                    }

                    // Once one row passes endTime, index stops advancing for the rest of the scan,
                    // even if later rows fall back inside the window.
                    if (messageTime > endTime)
                    {
                        pastEndFlag = true;
                    }
                    else
                    {
                        if (!pastEndFlag)
                        {
                            index = finger;
                        }

                        // Rows before startTime still advance index but produce no record.
                        if (messageTime >= startTime)
                        {
                            StringBuilder payload = new StringBuilder(commaSep[3]);
                            // An odd-length payload gets a leading zero so it splits into whole
                            // bytes: ABC becomes 0ABC.
                            if ((payload.Length & 1) == 1)
                            {
                                payload.Insert(0, '0');
                            }

                            // Add spaces: two hex chars, then a space, then repeat
                            for (int i = 2; i < payload.Length; i += 3)
                            {
                                // Each insert shifts the rest right, so steps of 3 land after
                                // every byte pair: 0A1B2C becomes 0A 1B 2C.
                                payload.Insert(i, ' ');
                            }

                            // One packed record per line, in the layout passed to
                            // TppSession.DecodeGlobalstarData, with the corrected time and the
                            // parsed ESN in their columns.
                            records.AppendFormat(CultureInfo.InvariantCulture, "packedMessageRecord,{0},,,,1,{1},,{2},,,\n", messageTime.ToString(CultureInfo.InvariantCulture), DataFormat.ParseEsn(commaSep[1]).ToString(), payload.ToString());
                        }
                    }
                }
            }

            return records.ToString();
        }

        /// <summary>
        /// Single-row form of BuildPackedMessageRecords, without time filtering or trailing
        /// newline, used for status decoding; a row with fewer than four fields gives an empty
        /// string.
        /// </summary>
        private static string BuildPackedMessageRecord(string message)
        {
            string[] commaSep = message.Split(',');
            if (commaSep.Length < 4)
            {
                return string.Empty;
            }

            uint messageTime = 0;
            uint.TryParse(commaSep[2], NumberStyles.Any, CultureInfo.InvariantCulture, out messageTime);
            if (messageTime > MESSAGE_TIME_CORRECTION)
            {
                messageTime -= MESSAGE_TIME_CORRECTION;
            }

            StringBuilder payload = new StringBuilder(commaSep[3]);
            if ((payload.Length & 1) == 1)
            {
                payload.Insert(0, '0');
            }

            // Add spaces: two hex chars, then a space, then repeat
            for (int i = 2; i < payload.Length; i += 3)
            {
                payload.Insert(i, ' ');
            }

            return string.Format(CultureInfo.InvariantCulture, "packedMessageRecord,{0},,,,1,{1},,{2},,,", messageTime.ToString(CultureInfo.InvariantCulture), DataFormat.ParseEsn(commaSep[1]).ToString(), payload.ToString());
        }

        /// <summary>
        /// Loads one job's model, identifiers, firmware versions and parameter blocks into the
        /// session before messages of that job are decoded.
        /// </summary>
        private bool LoadGlobalstarInfo(TppSession tppSession, GlobalstarProgrammingInfo p)
        {
            return tppSession.LoadGlobalstarInfo(p.Model, p.Ctn, p.Esn, p.GlobalstarFirmwareVersion, p.GpsFirmwareVersion, p.FirmwareVersion, p.ProtocolVersion, p.ParameterBytesBase64, p.FactoryParameterBytesBase64);
        }

        /// <summary>
        /// Sets the key listed for this ESN, or an empty key when it is absent, and reports success
        /// regardless, so the key step never ends the decode chain in ConvertFunction.
        /// </summary>
        private bool LoadEncryptionKeyIgnoreErrors(TppSession tppSession, string esn, Dictionary<string, string> keyList)
        {
            string key = string.Empty;
            if (keyList.ContainsKey(esn))
            {
                key = keyList[esn];
            }
            tppSession.SetEncryptionKey(key);
            return true;
        }

        /// <summary>
        /// Converts the locally stored messages of all checked transmitters into reports
        /// </summary>
        private void ConvertFunction(TppSession tppSession, ref bool transmitterUpdated)
        {
            // These locals hold a snapshot of the request taken under the lock, so the UI can
            // change lockedS while the conversion runs.
            ZennetiaWebReportType reportType;
            string reportFolder = string.Empty;
            string keyFile = string.Empty;
            ReportFileMode reportFileMode;
            GpsDirectionFormat gpsFormat;
            GpsDatumClass.DatumTypes datumType;
            ReportFormat reportFormat;
            bool repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, includeDataBeforeRefurb;
            string smartIntegrateToken;
            Dictionary<string, string> commentDictionary;
            EventWaitHandle waitHandle = null;
            // convertingCount counts transmitters actually started and checkedCount all checked
            // ones; both feed the progress text.
            int convertingCount = 0;
            int checkedCount = 0;

            lock (lockedS)
            {
                reportFolder = lockedS.reportFolder;
                reportFileMode = lockedS.reportFileMode;
                keyFile = lockedS.keyFile;
                gpsFormat = lockedS.gpsFormat;
                datumType = lockedS.datumType;
                reportFormat = lockedS.reportFormat;
                repeatUnitId = lockedS.repeatUnitId;
                showSeparateTimeColumns = lockedS.showSeparateTimeColumns;
                discardCondensedErrors = lockedS.discardCondensedErrors;
                limitRows65k = lockedS.limitRows65k;
                generateGoogleEarth = lockedS.generateGoogleEarth;
                showGoogleEarthLocationNames = lockedS.showGoogleEarthLocationNames;
                includeDataBeforeRefurb = lockedS.includeDataBeforeRefurb;
                smartIntegrateToken = lockedS.smartIntegrateToken;
                commentDictionary = lockedS.commentDictionary;
                reportType = lockedS.reportType;

                // The report choices go into settings so they are saved and offered again at the
                // next start.
                settings.ReportType = (int)reportType;
                settings.LastNDays = lockedS.lastNDays;
                settings.ReportRangeStart = lockedS.reportRangeStart;
                settings.ReportRangeEnd = lockedS.reportRangeEnd;

                // Marks each transmitter checked or not from the UI list and queues the checked
                // ones with a waiting status and no files.
                for (int i = 0; i < allTransmitters.Count; ++i)
                {
                    if (lockedS.checkedEsns.BinarySearch(allTransmitters[i].Esn) >= 0)
                    {
                        checkedCount++;
                        allTransmitters[i].CheckedFlag = true;
                        allConvertResults[i].convertStatus = "Waiting to convert...";
                        allConvertResults[i].files = null;
                    }
                    else
                    {
                        allTransmitters[i].CheckedFlag = false;
                    }
                }

                // Taking the handle here means only this conversion signals it when it ends.
                waitHandle = lockedS.batchWaitHandle;
                lockedS.batchWaitHandle = null;
            }

            // Summaries are built outside the lock and sorted by CTN, then ESN, which fixes the
            // order transmitters are converted and shown in.
            GlobalstarTxSummary[] summaries = new GlobalstarTxSummary[allTransmitters.Count];
            for (int i = 0; i < allTransmitters.Count; ++i)
            {
                summaries[i] = CreateTxSummary(allTransmitters[i], allConvertResults[i]);
            }
            Array.Sort(summaries, new Comparison<GlobalstarTxSummary>(SortGlobalstarTxSummaryByCtn));

            // The default window covers everything; All and SinceLastReportAllData keep it, and
            // SinceLastReport replaces startTime per transmitter below.
            uint startTime = 0;
            uint endTime = uint.MaxValue;
            switch (reportType)
            {
                case ZennetiaWebReportType.LastNDays:
                    // Example: 7 days starts the window at UTC midnight seven days before today.
                    startTime = Zennetia.Utils.UnixTime.ConvertDateTimeEx(DateTime.UtcNow.Date.AddDays(-settings.LastNDays));
                    break;
                case ZennetiaWebReportType.DateRange:
                    // BuildPackedMessageRecords includes both bounds.
                    startTime = Zennetia.Utils.UnixTime.ConvertDateTimeEx(settings.ReportRangeStart);
                    endTime = Zennetia.Utils.UnixTime.ConvertDateTimeEx(settings.ReportRangeEnd);
                    break;
            }

            //encryption keys by esn
            Dictionary<string, string> encryptionKeys = new Dictionary<string, string>();
            // A missing or unreadable key file leaves the dictionary empty, and conversion goes on
            // with empty keys.
            try
            {
                if (System.IO.File.Exists(keyFile))
                {
                    foreach (string keyLine in System.IO.File.ReadAllLines(keyFile))
                    {
                        string[] commaSep = keyLine.Split(',');
                        // Skips the Esn header, lines without exactly two fields and blank keys; a
                        // repeated ESN keeps the key from its last line.
                        if (commaSep.Length == 2 && commaSep[0] != "Esn" && commaSep[1].Trim().Length > 0)
                        {
                            string esn = commaSep[0].Trim();
                            string key = commaSep[1].Trim();
                            if (encryptionKeys.ContainsKey(esn))
                            {
                                encryptionKeys[esn] = key;
                            }
                            else
                            {
                                encryptionKeys.Add(esn, key);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Authorization is read once per run, so a change during a run applies from the next
            // one.
            bool globalstarAuthorized = Authorization.IsAuthorized(ProductModelType.Globalstar);
            bool reconAuthorized = Authorization.IsAuthorized(ProductModelType.Recon);

            // Walks the summaries in CTN order; unchecked entries are passed over without touching
            // their status.
            for (int i = 0; i < summaries.Length; ++i)
            {
                if (!summaries[i].CheckedFlag)
                {
                    continue;
                }

                // Maps the sorted summary back to its index in the ESN-ordered lists; every
                // summary here was built from allTransmitters, so a match exists.
                int txIndex = -1;
                for (int j = 0; j < allTransmitters.Count; ++j)
                {
                    if (allTransmitters[j].Esn == summaries[i].Esn)
                    {
                        txIndex = j;
                        break;
                    }
                }

                GlobalstarTransmitter trans = allTransmitters[txIndex];
                ConvertResultStruct result = allConvertResults[txIndex];

                // Without Globalstar authorization, only transmitters whose newest job model
                // starts with RECON are converted, and only when Recon authorization is held.
                if (!globalstarAuthorized)
                {
                    if (!reconAuthorized)
                    {
                        result.convertStatus = "Authorization code needed!";
                        continue;
                    }
                    if (trans.ProgrammingInfo == null || trans.ProgrammingInfo.Length == 0 || !trans.ProgrammingInfo[trans.ProgrammingInfo.Length - 1].Model.StartsWith("RECON"))
                    {
                        result.convertStatus = "GPS authorization code needed!";
                        continue;
                    }
                }

                // After a cancel, each remaining checked transmitter gets an empty status and is
                // skipped.
                if (cancelConvertFlag)
                {
                    result.convertStatus = string.Empty;
                    summaries[i] = CreateTxSummary(trans, result);
                    continue;
                }

                convertingCount++;

                // SinceLastReport starts one second after the last reported message;
                // SinceLastReportAllData keeps the full window but skips transmitters with no
                // message newer than the last report.
                if (reportType == ZennetiaWebReportType.SinceLastReport)
                {
                    startTime = trans.LastReportUnixTime + 1;
                }
                else if (reportType == ZennetiaWebReportType.SinceLastReportAllData &&
                    trans.NewestMessageTime.CompareTo(Zennetia.Utils.UnixTime.ConvertUnixTimeEx(trans.LastReportUnixTime)) <= 0)
                {
                    result.convertStatus = "No messages.";
                    summaries[i] = CreateTxSummary(trans, result);
                    continue;
                }

                // GetGdwPath returns null for an ESN that cannot form a file name in the
                // Globalstar folder, which is reported the same way as a missing file.
                string gdwPath = GetGdwPath(summaries[i].Esn);
                try
                {
                    if (gdwPath == null || !System.IO.File.Exists(gdwPath))
                    {
                        result.convertStatus = "No data.";
                        summaries[i] = CreateTxSummary(trans, result);
                        continue;
                    }

                    // Reads the whole file; its first line is the header, so scanning starts after
                    // the first newline.
                    string fileText = System.IO.File.ReadAllText(gdwPath);
                    //skip the header line
                    int fileIndex = fileText.IndexOf('\n') + 1;
                    Report report = null;
                    string reportTitle = string.Empty;
                    bool errorFlag = false;
                    StringBuilder resAndRange = new StringBuilder();
                    StringBuilder decodedData = new StringBuilder();
                    TempReportInfo currentInfo = new TempReportInfo();
                    // reportInfos collects one entry per run of consecutive jobs with the same
                    // CTN, while decodedData and resAndRange build the entry still open.
                    List<TempReportInfo> reportInfos = new List<TempReportInfo>();

                    //decode the messages of each programming job with that job's settings
                    for (int j = 0; j < trans.ProgrammingInfo.Length; ++j)
                    {
                        GlobalstarProgrammingInfo p = trans.ProgrammingInfo[j];
                        // Unless older data is wanted, only jobs programmed under the
                        // transmitter's current CTN are decoded.
                        if (!includeDataBeforeRefurb && p.Ctn != summaries[i].Ctn)
                        {
                            continue;
                        }

                        // Job window is from the later of job time and startTime to the earlier of
                        // next job time minus 1 and endTime: jobs at 1000 and 5000 with no range
                        // give 1000 to 4999 and 5000 onward.
                        uint jobStart = p.ParameterTimestamp;
                        if (jobStart < startTime)
                        {
                            jobStart = startTime;
                        }

                        uint jobEnd = uint.MaxValue;
                        if (j + 1 < trans.ProgrammingInfo.Length)
                        {
                            jobEnd = trans.ProgrammingInfo[j + 1].ParameterTimestamp - 1;
                        }
                        if (jobEnd > endTime)
                        {
                            jobEnd = endTime;
                        }

                        // Empty window, for example a job that ends before the report range
                        // starts.
                        if (jobStart > jobEnd)
                        {
                            continue;
                        }

                        // fileIndex carries over between jobs, whose windows rise in time, so each
                        // call starts where the previous job's rows ended.
                        string packedRecords = BuildPackedMessageRecords(fileText, ref fileIndex, jobStart, jobEnd);
                        if (packedRecords.Length == 0)
                        {
                            continue;
                        }

                        //a new ctn starts a new report
                        if (decodedData.Length > 0 && currentInfo.Ctn != p.Ctn)
                        {
                            // Closes the open report when the CTN changes: jobs with CTNs A, A, B
                            // give two reports.
                            currentInfo.DecodedData = decodedData.ToString();
                            decodedData.Clear();
                            currentInfo.ResAndRange = resAndRange.ToString();
                            resAndRange.Clear();
                            reportInfos.Add(currentInfo);
                            currentInfo = new TempReportInfo();
                        }

                        currentInfo.Ctn = p.Ctn;
                        currentInfo.Esn = p.Esn;
                        currentInfo.Vhf = p.Vhf;

                        string decoded = string.Empty;
                        // Short-circuits in order, loading the job, setting its key and then
                        // decoding; the first failure ends this transmitter with the session's
                        // last error.
                        if (!LoadGlobalstarInfo(tppSession, p) || !LoadEncryptionKeyIgnoreErrors(tppSession, p.Esn, encryptionKeys) || !tppSession.DecodeGlobalstarData(packedRecords, out decoded))
                        {
                            errorFlag = true;
                            result.convertStatus = "Error: " + tppSession.GetLastError();
                            summaries[i] = CreateTxSummary(trans, result);
                            break;
                        }
                        decodedData.Append(decoded);

                        string resolution = string.Empty;
                        // Resolution and range text for this job, joined to earlier jobs' text
                        // with newlines.
                        if (tppSession.GetGlobalstarResolutionAndRange(out resolution))
                        {
                            if (resAndRange.Length > 0)
                            {
                                resAndRange.Append('\n');
                            }
                            resAndRange.Append(resolution);
                        }
                    }

                    // Stores the last open run once every job has been handled.
                    if (!errorFlag && decodedData.Length > 0)
                    {
                        currentInfo.DecodedData = decodedData.ToString();
                        decodedData.Clear();
                        currentInfo.ResAndRange = resAndRange.ToString();
                        resAndRange.Clear();
                        reportInfos.Add(currentInfo);
                    }

                    if (!errorFlag)
                    {
                        if (reportInfos.Count > 0)
                        {
                            List<GeneratedFile> files = new List<GeneratedFile>();
                            // Walks the runs from newest to oldest, so the newest CTN's files come
                            // first in the list.
                            for (int j = reportInfos.Count - 1; j >= 0; --j)
                            {
                                string comment = string.Empty;
                                // A CTN mapped to a null comment is treated as having none.
                                if (commentDictionary != null && commentDictionary.ContainsKey(reportInfos[j].Ctn))
                                {
                                    comment = commentDictionary[reportInfos[j].Ctn];
                                    if (comment == null)
                                    {
                                        comment = string.Empty;
                                    }
                                }

                                report = Report.CreateGlobalstarReport(reportInfos[j].Ctn, reportInfos[j].Vhf, DataFormat.ParseEsn(summaries[i].Esn), comment, string.Empty, DateTime.MinValue, DateTime.MinValue, gpsFormat, datumType, reportFormat, repeatUnitId, showSeparateTimeColumns, discardCondensedErrors, limitRows65k, generateGoogleEarth, showGoogleEarthLocationNames, null);
                                report.SmartIntegrateApiKey = smartIntegrateToken;
                                report.AddRecordSet(reportInfos[j].DecodedData);
                                report.AddResolutionAndRange(reportInfos[j].ResAndRange);

                                // An unset file mode, the enum's default value, is written as
                                // Overwrite.
                                Report.WriteResult writeResult = report.WriteToDisk(reportFolder, reportFileMode == default(ReportFileMode) ? ReportFileMode.Overwrite : reportFileMode);
                                if (writeResult == Report.WriteResult.Success)
                                {
                                    //Google Earth files first
                                    for (int k = 0; k < report.GeneratedFiles.Length; ++k)
                                    {
                                        // Within each report, Google Earth files are listed before
                                        // the rest.
                                        if (report.GeneratedFiles[k].FileType == GeneratedFile.GeneratedFileType.GoogleEarth)
                                        {
                                            files.Add(report.GeneratedFiles[k]);
                                        }
                                    }
                                    for (int k = 0; k < report.GeneratedFiles.Length; ++k)
                                    {
                                        if (report.GeneratedFiles[k].FileType != GeneratedFile.GeneratedFileType.GoogleEarth)
                                        {
                                            files.Add(report.GeneratedFiles[k]);
                                        }
                                    }
                                }
                                else if (!errorFlag)
                                {
                                    // Only the first write failure sets the status; later reports
                                    // of this transmitter are still written, but its file list is
                                    // not stored.
                                    errorFlag = true;
                                    switch (writeResult)
                                    {
                                        case Report.WriteResult.BadPath:
                                            result.convertStatus = "Invalid report directory";
                                            break;
                                        case Report.WriteResult.FileInUse:
                                            result.convertStatus = "Destination report file in use";
                                            break;
                                        case Report.WriteResult.NoPermission:
                                            result.convertStatus = "Insufficient permissions in the file system";
                                            break;
                                        case Report.WriteResult.UnknownError:
                                            result.convertStatus = "Unknown error";
                                            break;
                                        case Report.WriteResult.DeleteError:
                                            result.convertStatus = "Unable to delete old report file";
                                            break;
                                        case Report.WriteResult.AppendError:
                                            result.convertStatus = "Append error";
                                            break;
                                    }
                                }
                            }

                            // On success the status is cleared, and since-last-report types move
                            // LastReportUnixTime to the newest message time, which the next such
                            // run starts after.
                            if (!errorFlag)
                            {
                                result.convertStatus = string.Empty;
                                result.files = files.ToArray();
                                if (reportType == ZennetiaWebReportType.SinceLastReport || reportType == ZennetiaWebReportType.SinceLastReportAllData)
                                {
                                    trans.LastReportUnixTime = Zennetia.Utils.UnixTime.ConvertDateTimeEx(trans.NewestMessageTime);
                                }
                            }

                            summaries[i] = CreateTxSummary(trans, result);

                            // Publishes progress after each converted transmitter; the count text
                            // appears only when more than one is checked, such as 2 of 5
                            // transmitters.
                            lock (lockedS)
                            {
                                if (checkedCount > 1)
                                {
                                    lockedS.status = string.Format(CultureInfo.InvariantCulture, "Converting data ... {0} of {1} transmitters", convertingCount, checkedCount);
                                }
                                // A copy is published, so later changes to the local array stay
                                // hidden until the next publish.
                                lockedS.transmitterSummary = (GlobalstarTxSummary[])summaries.Clone();
                            }
                            OnRefresh();
                        }
                        else
                        {
                            // Every job window was empty or had no rows in the file.
                            result.convertStatus = "No messages.";
                            summaries[i] = CreateTxSummary(trans, result);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Cleared before the refresh so the UI sees the run as finished.
            busyConvertingFlag = false;
            OnRefresh();

            // Releases a batch caller blocked in ConvertData.
            if (waitHandle != null)
            {
                waitHandle.Set();
            }
        }

        /// <summary>
        /// Returns the path of the raw message file of an esn inside the Globalstar directory, or null if the esn does not name a file there
        /// </summary>
        private string GetGdwPath(string esn)
        {
            // The file name is the ESN plus .gdw, placed directly in the Globalstar folder.
            string fileName = esn + ".gdw";
            // Characters not allowed in file names make the ESN unusable, so null is returned.
            if (fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }

            // Trailing separators are trimmed so the folder compares equal to GetDirectoryName of
            // the combined path.
            string baseFolder = System.IO.Path.GetFullPath(gsDirectory).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, fileName));
            // Null unless the resolved file lies directly in the Globalstar folder; names that
            // resolve anywhere else are refused.
            if (!string.Equals(System.IO.Path.GetDirectoryName(path), baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return path;
        }

        /// <summary>
        /// Comparison for Array.Sort: CTN first, then ESN to break ties, both culture-sensitive.
        /// </summary>
        private static int SortGlobalstarTxSummaryByCtn(GlobalstarTxSummary t1, GlobalstarTxSummary t2)
        {
            int ret = t1.Ctn.CompareTo(t2.Ctn);
            if (ret == 0)
            {
                ret = t1.Esn.CompareTo(t2.Esn);
            }
            return ret;
        }

        /// <summary>
        /// Main synchronization function, returns the server result code, -1 if the code could not be parsed but the server was contacted,
        /// or -2 if the request failed
        /// </summary>
        /// <param name="wc"></param>
        /// <param name="transmitterUpdated"></param>
        private int SyncFunction(string passwordHash, WebClient wc, TppSession tppSession, ref bool transmitterUpdated)
        {
            // count is the running row offset sent as LimitOffset; rowsReceived starts at the page
            // size so the paging loop runs at least once.
            int count = 0;
            int rowsReceived = DATA_BATCH_LIMIT;
            int resultCode = 0;
            DateTime updateTime = DateTime.MinValue;
            // Offsets are advanced locally and saved to settings only if every step succeeds, so a
            // failed sync starts again from the stored row next time.
            int newestRowId = settings.DataRowId;
            int newestAccessId = settings.AccessId;
            bool error = false;
            // Newest raw row per ESN across all pages, used afterwards to refresh status flags and
            // position.
            Dictionary<string, string> newestMessagesByEsn = new Dictionary<string, string>();

            // Example: with 320000 new rows the requests use offsets 0, 150000 and 300000, and the
            // 20000-row third page ends the loop.
            while (resultCode == 0 && rowsReceived == DATA_BATCH_LIMIT)
            {
                rowsReceived = 0;
                // Request type 8 pages data rows; DataRowId and AccessId stay fixed for the whole
                // run while LimitOffset advances.
                string request = string.Format("<?xml version = \"1.0\" encoding=\"UTF-8\" ?><DownloadRequestXml><Username>{0}</Username><Password>{1}</Password><RequestType>8</RequestType><RowId>{2}</RowId><AccessId>{3}</AccessId><LimitOffset>{4}</LimitOffset><LimitRows>{5}</LimitRows></DownloadRequestXml>", settings.User, passwordHash, settings.DataRowId, settings.AccessId, count, DATA_BATCH_LIMIT);
                string response = String.Empty;
                error = false;
                try
                {
                    response = wc.UploadString(AppSettings.ZennetiaWebSyncUrl, "POST", request);
                }
                catch (Exception)
                {
                    error = true;
                }
                // An exception from UploadString maps to -2; any non-zero code ends paging and
                // skips every later step.
                resultCode = ExtractResultCode(response, error, out updateTime);

                if (resultCode == 0)
                {
                    // SaveDataPage writes the page to the .gdw files, moves the newest row and
                    // access ids forward and returns the row count that decides paging.
                    rowsReceived = SaveDataPage(response, GDW_HEADER, GetGdwPath, count, ref newestRowId, ref newestAccessId, newestMessagesByEsn);
                }
                count += rowsReceived;
            }

            //transmitter updates
            if (resultCode == 0 && updateTime != settings.TransmitterUpdateTime)
            {
                // Request type 9 returns the summary of server-side programming records used to
                // work out what changed.
                string request = string.Format("<?xml version = \"1.0\" encoding=\"UTF-8\" ?><DownloadRequestXml><Username>{0}</Username><Password>{1}</Password><RequestType>9</RequestType></DownloadRequestXml>", settings.User, passwordHash);
                string response = string.Empty;

                try
                {
                    response = wc.UploadString(AppSettings.ZennetiaWebSyncUrl, "POST", request);
                }
                catch (Exception)
                {
                    // A failure of this request is recorded as -1.
                    resultCode = -1;
                }

                if (resultCode == 0)
                {
                    // Starts from the stored transmitter time and can only move earlier; the date
                    // it returns is sent as TransmitterUpdateTime in each type 10 request.
                    DateTime oldestTpfChangeDate = ProcessTpfSummary(response, settings.AccessId, settings.TransmitterUpdateTime, ref transmitterUpdated);

                    int offset = 0;
                    int limit = TPF_BATCH_LIMIT;

                    // Type 10 pages are read until one returns fewer than TPF_BATCH_LIMIT records;
                    // a failed request leaves an empty response, which parses as zero records and
                    // ends the loop.
                    while (resultCode == 0 && limit == TPF_BATCH_LIMIT)
                    {
                        string requestUpdatedTransmitters = string.Format("<?xml version = \"1.0\" encoding=\"UTF-8\" ?><DownloadRequestXml><Username>{0}</Username><Password>{1}</Password><RequestType>10</RequestType><AccessId>{2}</AccessId><TransmitterUpdateTime>{3}</TransmitterUpdateTime><LimitOffset>{4}</LimitOffset><LimitRows>{5}</LimitRows></DownloadRequestXml>", settings.User, passwordHash, settings.AccessId, oldestTpfChangeDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), offset, limit);
                        response = String.Empty;

                        try
                        {
                            response = wc.UploadString(AppSettings.ZennetiaWebSyncUrl, "POST", requestUpdatedTransmitters);
                        }
                        catch (Exception)
                        {
                            resultCode = -1;
                        }

                        limit = AddTransmitterAndProgrammingInfo(response, ref transmitterUpdated);
                        offset += limit;
                    }
                }
            }

            //refresh the status message info
            if (resultCode == 0 && newestMessagesByEsn.Count > 0)
            {
                // Only transmitters known after the updates above get their status refreshed; rows
                // of other ESNs stay in the .gdw files only.
                for (int i = 0; i < allTransmitters.Count; ++i)
                {
                    GlobalstarTransmitter trans = allTransmitters[i];
                    if (newestMessagesByEsn.ContainsKey(trans.Esn))
                    {
                        uint newUnixTime = 0;
                        string newMessage = newestMessagesByEsn[trans.Esn];
                        string[] rawMessage = newMessage.Split(',');
                        // Field 2 is the raw Unix time; it is corrected here but passed
                        // uncorrected to ExtractStatusFromMessage, which picks the job programmed
                        // before it.
                        if (rawMessage.Length >= 4 && uint.TryParse(rawMessage[2], NumberStyles.Any, CultureInfo.InvariantCulture, out newUnixTime))
                        {
                            //row timestamps are corrected by a few seconds to put them in the same time domain as GPS fixes
                            DateTime messageTime = Zennetia.Utils.UnixTime.ConvertUnixTimeEx(newUnixTime - MESSAGE_TIME_CORRECTION);
                            // Rows older than or equal to the stored newest message leave the
                            // status alone.
                            if (messageTime.CompareTo(trans.NewestMessageTime) > 0)
                            {
                                transmitterUpdated = true;
                                trans.NewestMessageTime = messageTime;

                                int lowVoltage, mortality, trapTriggered;
                                uint fixTime;
                                double latitude, longitude;
                                // Flags are replaced only when a status could be decoded, and
                                // position and fix time only when the message carried a fix.
                                if (ExtractStatusFromMessage(tppSession, newMessage, newUnixTime, trans, out lowVoltage, out mortality, out trapTriggered, out fixTime, out latitude, out longitude))
                                {
                                    trans.LowVoltageFlag = lowVoltage;
                                    trans.MortalityFlag = mortality;
                                    trans.TrapTriggeredFlag = trapTriggered;
                                    if (fixTime > 0)
                                    {
                                        trans.NewestFixTime = Zennetia.Utils.UnixTime.ConvertUnixTimeEx(fixTime);
                                        trans.Latitude = latitude;
                                        trans.Longitude = longitude;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every step succeeded: persist the new offsets and transmitter time so the next sync
            // continues from here.
            if (resultCode == 0)
            {
                //Save new row offset back into the Xml
                settings.DataRowId = newestRowId;
                settings.AccessId = newestAccessId;
                settings.TransmitterUpdateTime = updateTime;
            }
            return resultCode;
        }

        /// <summary>
        /// Saves the rows of one data page (reply 8, or its Iridium counterpart with its own
        /// header) to the transmitters' files and notes each transmitter's newest row. Returns the
        /// number of rows the page held.
        /// </summary>
        internal static int SaveDataPage(string response, string GDW_HEADER, Func<string, string> GetGdwPath, int count, ref int newestRowId, ref int newestAccessId, Dictionary<string, string> newestMessagesByEsn)
        {
            // Counts every row line in the page, including skipped ones, because the caller
            // compares this count with the page size.
            int rowsReceived = 0;
            //extract new data
            int index;
            int endIndex;

            // All three markers must be present; otherwise the page is ignored and zero is
            // returned.
            int finger = response.IndexOf("<RowId>");
            int finger2 = response.IndexOf("<AccessId>");
            int finger3 = response.IndexOf(GDW_HEADER + "\n");

            if (finger >= 0 && finger2 >= 0 && finger3 >= 0)
            {
                finger += "<RowId>".Length;
                endIndex = response.IndexOf('<', finger);
                // The page's RowId replaces newestRowId on every page.
                newestRowId = int.Parse(response.Substring(finger, endIndex - finger));
                
                finger2 += "<AccessId>".Length;
                endIndex = response.IndexOf('<', finger2);
                // AccessId is taken only from the first page of a sync, the one at offset 0.
                if (count == 0)
                {
                    newestAccessId = int.Parse(response.Substring(finger2, endIndex - finger2));
                }

                // Rows run from just after the header line up to the next '<'.
                finger3 += GDW_HEADER.Length + "\n".Length;
                endIndex = response.IndexOf('<', finger3);

                //messages grouped by esn, esns kept in sorted order
                List<string> esns = new List<string>();
                // Parallel lists indexed by the ESN's sorted position: first row id seen, newest
                // line, and all lines joined.
                List<int> firstRowIds = new List<int>();
                List<string> newestLines = new List<string>();
                List<StringBuilder> linesByEsn = new List<StringBuilder>();
                StringBuilder buff;

                // Each newline found before endIndex ends one row.
                while ((index = response.IndexOf('\n', finger3, endIndex - finger3)) != -1)
                {
                    string messageRecord = response.Substring(finger3, index - finger3);
                    string[] rawMsg = messageRecord.Split(',');

                    rowsReceived++;

                    // A culture-order binary search keeps esns sorted, and the parallel lists get
                    // their entries at the same position.
                    int esnIndex = esns.BinarySearch(rawMsg[1]);
                    if (esnIndex < 0)
                    {
                        esnIndex = ~esnIndex;
                        int rowId;
                        // A new ESN whose first row has no numeric row id is not registered; the
                        // row is still counted.
                        if (!int.TryParse(rawMsg[0], NumberStyles.Any, CultureInfo.InvariantCulture, out rowId))
                        {
                            finger3 = index + 1;
                            continue;
                        }
                        esns.Insert(esnIndex, rawMsg[1]);
                        firstRowIds.Insert(esnIndex, rowId);
                        newestLines.Insert(esnIndex, messageRecord);
                        buff = new StringBuilder();
                        linesByEsn.Insert(esnIndex, buff);
                    }
                    else
                    {
                        buff = linesByEsn[esnIndex];
                        newestLines[esnIndex] = messageRecord;
                    }
                    // Each row is preceded by a newline, so the buffer appends straight after a
                    // file's last line and, with the header put in front, forms a new file.
                    buff.Append('\n');
                    buff.Append(messageRecord);

                    finger3 = index + 1;
                }

                //save the raw messages to disk
                for (int i = 0; i < esns.Count; ++i)
                {
                    // ESNs that cannot map to a file in the Globalstar folder are not saved, but
                    // their rows still count as newest rows below.
                    string savePath = GetGdwPath(esns[i]);
                    if (savePath == null)
                    {
                        continue;
                    }
                    // Zero for a new file, so a first row id above zero takes the append path.
                    int lastFileRowId = 0;

                    if (System.IO.File.Exists(savePath))
                    {
                        string[] lastLine = ReadLastLine(savePath).Split(',');

                        // A last line that does not start with a row id, such as the header alone,
                        // forces the merge path through int.MaxValue.
                        if (lastLine.Length == 0 || !(int.TryParse(lastLine[0], NumberStyles.Any, CultureInfo.InvariantCulture, out lastFileRowId)))
                        {
                            lastFileRowId = int.MaxValue;
                        }
                    }
                    else
                    {
                        linesByEsn[i].Insert(0, GDW_HEADER);
                    }

                    // Append when the page's first row for this ESN comes after the file's last
                    // row, for example a file ending at row 120 and a page starting at 121.
                    if (firstRowIds[i] > lastFileRowId)
                    {
                        //all new messages come after the messages in the file
                        System.IO.File.AppendAllText(savePath, linesByEsn[i].ToString());
                    }
                    else
                    {
                        //merge the new messages into the file, ordered by row id
                        List<string> fileLines = new List<string>(System.IO.File.ReadAllLines(savePath));
                        // The leading newline makes the first element empty; it fails to parse and
                        // is skipped.
                        string[] tempLines = linesByEsn[i].ToString().Split('\n');

                        // fileIndex starts before the header; the header parses as row id 0, so
                        // the walk moves past it.
                        int fileRowId = 0;
                        int fileIndex = -1;

                        for (int j = 0; j < tempLines.Length; ++j)
                        {
                            int newId;
                            if (!int.TryParse(tempLines[j].Split(',')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out newId))
                            {
                                continue;
                            }
                            // Two-pointer merge by row id: file rows 1, 2, 5 and new rows 3, 5, 7
                            // give 1, 2, 3, 5 (replaced) and 7.
                            while (fileRowId < newId)
                            {
                                fileIndex++;

                                // Past the end, the int.MaxValue sentinel makes the insert below
                                // append.
                                if (fileIndex == fileLines.Count)
                                {
                                    fileRowId = int.MaxValue;
                                }
                                else
                                {
                                    int.TryParse(fileLines[fileIndex].Split(',')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out fileRowId);
                                }
                            }
                            // Same row id: the downloaded line replaces the stored one, so a
                            // repeated download adds no duplicate rows.
                            if (fileRowId == newId)
                            {
                                fileLines[fileIndex] = tempLines[j];
                            }
                            else
                            {
                                // Insert before the first larger row, then step fileIndex so it
                                // still points at that row.
                                fileLines.Insert(fileIndex, tempLines[j]);
                                fileIndex++;
                            }
                        }

                        buff = new StringBuilder();
                        buff.Append(GDW_HEADER);
                        // fileLines[0] is the old header, already replaced by the one appended
                        // above, so copying starts at index 1.
                        for (int j = 1; j < fileLines.Count; ++j)
                        {
                            buff.Append('\n');
                            buff.Append(fileLines[j]);
                        }

                        // The merged file is rewritten whole, header first and without a trailing
                        // newline.
                        System.IO.File.WriteAllText(savePath, buff.ToString());
                    }
                }

                //remember the newest message of each esn
                for (int i = 0; i < esns.Count; ++i)
                {
                    // Later pages replace an ESN's newest line, so the map ends up with the last
                    // row seen during the whole sync.
                    if (newestMessagesByEsn.ContainsKey(esns[i]))
                    {
                        newestMessagesByEsn[esns[i]] = newestLines[i];
                    }
                    else
                    {
                        newestMessagesByEsn.Add(esns[i], newestLines[i]);
                    }
                }
            }
            return rowsReceived;
        }

        /// <summary>
        /// Attempts to extract the server response code, returns -2 if there was an exception at the HTTP layer, or -1 on a parse error
        /// Returns the result code and the tpfUpdateTime
        /// </summary>
        /// <param name="response"></param>
        /// <param name="webException"></param>
        /// <returns></returns>
        internal static int ExtractResultCode(string response, bool webException, out DateTime tpfUpdateTime)
        {
            // Stays DateTime.MinValue when the TpfTime tag is missing.
            tpfUpdateTime = DateTime.MinValue;

            if (webException)
            {
                return -2;
            }

            // -1 remains when no ResultCode tag followed by a '<' is found.
            int resultCode = -1;

            const string resultCodeHead = "<ResultCode>";
            // Plain text search: the value is whatever lies between the tag and the next '<'.
            int index = response.IndexOf(resultCodeHead);
            if (index != -1)
            {
                index += resultCodeHead.Length;
                int endIndex = response.IndexOf('<', index);
                if (endIndex != -1)
                {
                    int.TryParse(response.Substring(index, endIndex - index), NumberStyles.Any, CultureInfo.InvariantCulture, out resultCode);
                }
            }

            const string updateTimeHead = "<TpfTime>";
            index = response.IndexOf(updateTimeHead);
            if (index != -1)
            {
                index += updateTimeHead.Length;
                int endIndex = response.IndexOf('<', index);
                if (endIndex != -1)
                {
                    // Parsed with the invariant culture; the caller compares it with the stored
                    // transmitter time.
                    DateTime.TryParse(response.Substring(index, endIndex - index), CultureInfo.InvariantCulture, DateTimeStyles.None, out tpfUpdateTime);
                }
            }

            return resultCode;
        }

        /// <summary>
        /// Fixes the transmitters' lists of programming records because the server update with new programming info
        /// and deletes the records that were overwritten by the new programming info. This function detects
        /// deleted programming jobs by comparing the ids and update times of all records currently downloaded for
        /// this esn (which must not be empty) and the list of tpf records for this esn sent by the server. It then
        /// deletes any info out of the programming info array that is not in the listings.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="tpfUpdateTimes"></param>
        /// <param name="tpfIds"></param>
        private void RemoveProgrammingInfoDeletedFromServer(GlobalstarTransmitter t, List<DateTime> tpfUpdateTimes, List<int> tpfIds)
        {
            // Keeps only local records whose id and update time pair appears in the server list:
            // local (5,T1),(6,T2) against server (5,T1),(6,T3) keeps only 5, and
            // UpdateOldestTpfChangeDate then treats 6 at T3 as missing.
            List<GlobalstarProgrammingInfo> newInfo = new List<GlobalstarProgrammingInfo>();
            for (int j = 0; j < t.ProgrammingInfo.Length; ++j)
            {
                for (int k = 0; k < tpfUpdateTimes.Count; ++k)
                {
                    if (t.ProgrammingInfo[j].RowId == tpfIds[k] &&
                        t.ProgrammingInfo[j].TpfUpdateTime == tpfUpdateTimes[k])
                    {
                        newInfo.Add(t.ProgrammingInfo[j]);
                        break;
                    }
                }
            }
            // The array is replaced only when something was dropped; kept records stay in order.
            if (newInfo.Count != t.ProgrammingInfo.Length)
            {
                t.ProgrammingInfo = newInfo.ToArray();
            }
            newInfo.Clear();
        }

        /// <summary>
        /// This function decides whether the client should ask the server for TPF records
        /// that have a date before the date of the last transmitter change date. If this client
        /// has each of these records in its cached list of ids and timestamps, it does not need them
        /// </summary>
        /// <param name="t"></param>
        /// <param name="tpfUpdateTimes"></param>
        /// <param name="tpfIds"></param>
        /// <param name="oldestTpfChangeDate"></param>
        private void UpdateOldestTpfChangeDate(GlobalstarTransmitter t, List<DateTime> tpfUpdateTimes, List<int> tpfIds, ref DateTime oldestTpfChangeDate)
        {
            // For each server pair this transmitter lacks, the date moves back to that record's
            // update time when that is earlier.
            for (int i = 0; i < tpfUpdateTimes.Count; ++i)
            {
                int j = 0;
                for (; j < t.ProgrammingInfo.Length; ++j)
                {
                    if (t.ProgrammingInfo[j].RowId == tpfIds[i] && 
                        t.ProgrammingInfo[j].TpfUpdateTime == tpfUpdateTimes[i])
                    {
                        break;
                    }
                }
                if (j == t.ProgrammingInfo.Length && oldestTpfChangeDate > tpfUpdateTimes[i])
                {
                    oldestTpfChangeDate = tpfUpdateTimes[i];
                }
            }
        }

        /// <summary>
        /// Walks the ESN-grouped, sorted summary rows beside the ESN-sorted allTransmitters: local
        /// transmitters absent from the server are removed with their convert results, matched ones
        /// lose server-deleted records, and the earliest update time of any record not held locally
        /// is returned.
        /// </summary>
        private DateTime ProcessTpfSummary(string response, int accessId, DateTime oldestTpfChangeDate, ref bool transmitterUpdated)
        {
            int index = 0;
            string currEsn = string.Empty;

            // Without the header the walk is skipped, and the loop at the end removes every local
            // transmitter.
            int finger = response.IndexOf(TPF_SUMMARY_HEADER);
            GlobalstarTransmitter currT = null;
            List<DateTime> tpfUpdateTimes = new List<DateTime>();
            List<int> tpfIds = new List<int>();

            if (finger >= 0)
            {
                finger += TPF_SUMMARY_HEADER.Length + "\n".Length;
                int endIndex = response.IndexOf('<', finger);

                int index2;
                //for each line
                while ((index2 = response.IndexOf('\n', finger, endIndex - finger)) != -1)
                {
                    string line = response.Substring(finger, index2 - finger);
                    string[] commaSep = line.Split(',');

                    //check the validity of the columns
                    int tempAccessId;
                    string tempEsn;
                    int tempTxId;
                    DateTime tempDateTime = DateTime.MinValue;
                    uint tempUnixTime;

                    // A row counts only with five columns, numeric access and record ids, an ESN
                    // over three characters with '-' second, a 19-character parsable date and a
                    // numeric programming time; other rows are ignored.
                    if (commaSep.Length == 5 && //if there are the correct number of columns...
                        int.TryParse(commaSep[0], out tempAccessId) &&
                        commaSep[1].Length > 3 && commaSep[1][1] == '-' &&
                        int.TryParse(commaSep[2], out tempTxId) &&
                        commaSep[3].Length == "yyyy-MM-dd HH:mm:ss".Length &&
                        DateTime.TryParse(commaSep[3], CultureInfo.InvariantCulture, DateTimeStyles.None, out tempDateTime) &&
                        uint.TryParse(commaSep[4], out tempUnixTime))
                    {
                        //esns must be grouped together and sorted in alphanumeric order
                        tempEsn = commaSep[1];
                        // First row of a new ESN: finish the previous transmitter, then advance
                        // index past local ESNs that sort before this one, removing them.
                        if (tempEsn != currEsn)
                        {
                            currEsn = tempEsn;
                            //detect transmitters which have been deleted from the server and remove them from this client
                            //Done here because the esn column has redundant information
                            if (currT != null)
                            {
                                RemoveProgrammingInfoDeletedFromServer(currT, tpfUpdateTimes, tpfIds);
                                UpdateOldestTpfChangeDate(currT, tpfUpdateTimes, tpfIds, ref oldestTpfChangeDate);
                                tpfUpdateTimes.Clear();
                                tpfIds.Clear();
                                currT = null;
                                // index moves past a matched transmitter only; when the previous
                                // ESN had no local match, index already points at the next
                                // candidate.
                                index++;
                            }

                            // Example: local A, B, D and server B, C, D remove A; C finds no
                            // match, and D then matches the entry after B.
                            while (index < allTransmitters.Count && string.Compare(allTransmitters[index].Esn, tempEsn) < 0)
                            {
                                allTransmitters.RemoveAt(index);
                                allConvertResults.RemoveAt(index);
                                transmitterUpdated = true;
                            }

                            if (index < allTransmitters.Count && allTransmitters[index].Esn == tempEsn)
                            {
                                currT = allTransmitters[index];
                            }
                        }

                        // Rows of a matched transmitter are collected for pruning and comparison
                        // when its ESN group ends.
                        if (currT != null)
                        {
                            //record the id and timestamp of the server-side tpf, we will
                            //ask the server for tpf records we don't have in the f/w
                            tpfIds.Add(tempTxId);
                            tpfUpdateTimes.Add(tempDateTime);
                        }
                        else if (tempAccessId < accessId && oldestTpfChangeDate > tempDateTime)
                        {
                            // Server ESNs unknown locally: rows with an access id below the stored
                            // one pull the date back to their update time.
                            oldestTpfChangeDate = tempDateTime;
                        }
                    }
                    finger = index2 + 1;
                }
            }

            //detect transmitters which have been deleted from the server and remove them from this client
            if (currT != null)
            {
                // Finishes the last matched transmitter, which the loop leaves open.
                RemoveProgrammingInfoDeletedFromServer(currT, tpfUpdateTimes, tpfIds);
                UpdateOldestTpfChangeDate(currT, tpfUpdateTimes, tpfIds, ref oldestTpfChangeDate);
                tpfUpdateTimes.Clear();
                tpfIds.Clear();
                currT = null;
                index++;
            }

            // Local transmitters sorting after the last server ESN are removed as well.
            while (index < allTransmitters.Count)
            {
                allTransmitters.RemoveAt(index);
                allConvertResults.RemoveAt(index);
                transmitterUpdated = true;
            }
            
            return oldestTpfChangeDate;
        }

        /// <summary>
        /// Parses a type 10 reply into programming records, creating transmitters as needed and
        /// keeping both lists sorted; returns how many records were accepted, which SyncFunction
        /// compares with the page size.
        /// </summary>
        private int AddTransmitterAndProgrammingInfo(string response, ref bool transmitterUpdated)
        {
            int retVal = 0;

            XmlDocument doc = new XmlDocument();
            // A null resolver stops LoadXml from fetching external resources named in the reply.
            doc.XmlResolver = null;
            try
            {
                // Malformed XML, including an empty response, throws into the catch below, and the
                // count reached so far is returned.
                doc.LoadXml(response);

                bool errorFlag = false;

                // Any other root element yields zero records.
                if (doc.DocumentElement.Name == "DownloadResponse")
                {
                    
                    for (int i = 0; i < doc.DocumentElement.ChildNodes.Count; ++i)
                    {
                        XmlNode node = doc.DocumentElement.ChildNodes[i];
                        // A child that is not a Transmitter stops parsing; records before it are
                        // kept.
                        if (node.Name != "Transmitter")
                        {
                            errorFlag = true;
                            break;
                        }
                        GlobalstarProgrammingInfo p = new GlobalstarProgrammingInfo();

                        foreach (XmlNode node1 in node.ChildNodes)
                        {
                            string key = node1.Name;
                            switch (key)
                            {
                                case "TransmitterId":
                                    int pRowId = 0;
                                    // An unparsable TransmitterId or UpdateTime leaves the default
                                    // value and is not fatal, unlike the three numeric fields
                                    // further down.
                                    if (!(int.TryParse(node1.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out pRowId)))
                                    {
                                        break;
                                    }
                                    p.RowId = pRowId;
                                    break;

                                case "UpdateTime":
                                    DateTime pTpfUpdateTime = DateTime.MinValue;
                                    if (!(DateTime.TryParse(node1.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.None, out pTpfUpdateTime)))
                                    {
                                        break;
                                    }
                                    p.TpfUpdateTime = pTpfUpdateTime;
                                    break;
                                case "Model":
                                    p.Model = node1.InnerText;
                                    break;
                                case "Ctn":
                                    p.Ctn = node1.InnerText;
                                    break;
                                case "Esn":
                                    p.Esn = node1.InnerText;
                                    break;
                                case "VhfFrequency":
                                    p.Vhf = string.Empty;
                                    int frequency = 0;
                                    // Hertz from 100000000 up to but not including 1000000000
                                    // become MHz text with 3 to 6 decimals: 150123000 gives
                                    // 150.123 and 150123456 gives 150.123456; any other value
                                    // leaves Vhf empty.
                                    if (!(int.TryParse(node1.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out frequency)) || frequency < 100000000 || frequency >= 1000000000)
                                    {
                                        break;
                                    }

                                    p.Vhf = (frequency / 1000000.0).ToString("0.000###", CultureInfo.InvariantCulture);
                                    break;

                                case "GlobalstarFirmwareVersion":
                                    p.GlobalstarFirmwareVersion = node1.InnerText;
                                    break;

                                case "GpsFirmwareVersion":
                                    p.GpsFirmwareVersion = node1.InnerText;
                                    break;

                                case "FirmwareVersion":
                                    p.FirmwareVersion = node1.InnerText;
                                    break;

                                case "TPPProgrammingTime":
                                    // A bad programming time, protocol version or format stops
                                    // parsing at this record, which is then not counted.
                                    if (!(uint.TryParse(node1.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out p.ParameterTimestamp)))
                                    {
                                        errorFlag = true;
                                    }
                                    break;

                                case "ProtocolVersion":
                                    if (!(ushort.TryParse(node1.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out p.ProtocolVersion)))
                                    {
                                        errorFlag = true;
                                    }
                                    break;

                                case "Format":
                                    if (!(uint.TryParse(node1.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out p.StatusFormat)))
                                    {
                                        errorFlag = true;
                                    }
                                    break;

                                case "ParameterBytesBase64":
                                    p.ParameterBytesBase64 = node1.InnerText;
                                    break;

                                case "FactoryParameterBytesBase64":
                                    p.FactoryParameterBytesBase64 = node1.InnerText;
                                    break;

                                case "JobNumber":
                                    p.JobNumber = node1.InnerText;
                                    break;
                            }
                        }

                        if (errorFlag)
                        {
                            break;
                        }
                        ++retVal;

                        GlobalstarTransmitter t = new GlobalstarTransmitter();
                        t.Esn = p.Esn;
                        t.Vhf = p.Vhf;
                        // New transmitters start checked, so the next conversion includes them.
                        t.CheckedFlag = true;
                        t.ProgrammingInfo = new GlobalstarProgrammingInfo[0];

                        // Finds the transmitter by ESN, or inserts it and a matching convert
                        // result at the same sorted position.
                        int transIndex = allTransmitters.BinarySearch(t);
                        if (transIndex >= 0)
                        {
                            t = allTransmitters[transIndex];
                        }
                        else
                        {
                            allTransmitters.Insert(~transIndex, t);
                            allConvertResults.Insert(~transIndex, new ConvertResultStruct());
                            transmitterUpdated = true;
                        }

                        // A record with the same ESN and programming time is replaced; otherwise
                        // the new one is shifted into place to keep the array in time order.
                        int index = Array.BinarySearch(t.ProgrammingInfo, p);
                        if (index >= 0)
                        {
                            t.ProgrammingInfo[index] = p;
                        }
                        else
                        {
                            index = ~index;
                            Array.Resize(ref t.ProgrammingInfo, t.ProgrammingInfo.Length + 1);
                            for (int j = t.ProgrammingInfo.Length - 1; j > index; --j)
                            {
                                t.ProgrammingInfo[j] = t.ProgrammingInfo[j - 1];
                            }
                            t.ProgrammingInfo[index] = p;
                        }

                        // Only the newest record updates the transmitter's CTN and VHF, so an
                        // older record arriving later cannot overwrite them.
                        if (index + 1 == t.ProgrammingInfo.Length)
                        {
                            if (t.Ctn != p.Ctn || t.Vhf != p.Vhf)
                            {
                                transmitterUpdated = true;
                                t.Ctn = p.Ctn;
                                t.Vhf = p.Vhf;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return retVal;
        }

        /// <summary>
        /// Returns the last non-blank line of a file, reading at most its final 500 bytes.
        /// </summary>
        private static string ReadLastLine(string filename)
        {
            string retVal = string.Empty;

            using (System.IO.StreamReader sr = new System.IO.StreamReader(filename))
            {
                // The seek happens before the first read, so the reader starts 500 bytes from the
                // end, possibly mid-line; only text after the last newline is returned.
                if (sr.BaseStream.Length > 500)
                {
                    sr.BaseStream.Seek(-500, System.IO.SeekOrigin.End);
                }

                retVal = sr.ReadToEnd();
            }

            // Drops trailing blank segments: for lines h, 1,a and 2,b followed by a newline, the
            // empty tail is removed and 2,b is returned.
            while (true)
            {
                int newLineIndex = retVal.LastIndexOf('\n');
                // With no newline left, the remaining text is returned as it stands.
                if (newLineIndex < 0)
                {
                    break;
                }

                string temp = retVal.Substring(newLineIndex).Trim();

                if (temp.Length > 0)
                {
                    retVal = temp;
                    break;
                }
                else
                {
                    retVal = retVal.Substring(0, newLineIndex);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads bitLength bits, most significant first, from bitOffset in a hex string, loading a
        /// byte from two hex digits at the start and at each byte boundary: hex 5A is 01011010, so
        /// offset 1 length 1 gives 1 and offset 0 length 4 gives 5.
        /// </summary>
        private uint ExtractUint(string hexAsciiString, byte bitOffset, byte bitLength)
        {
            uint retVal = 0;
            byte singleByte = 0;
            for (byte i = 0; i < bitLength; ++i)
            {
                if (i == 0 || ((bitOffset & 0x07) == 0))
                {
                    // (bitOffset >> 2) & 0xFE is twice the byte index, the position of that byte's
                    // first hex digit: bit 27 reads digits 6 and 7.
                    singleByte = Byte.Parse(hexAsciiString.Substring((bitOffset >> 2) & 0xFE, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                retVal <<= 1;

                if ((singleByte & (0x80 >> (bitOffset & 0x07))) != 0)
                {
                    retVal |= 0x01;
                }
                ++bitOffset;
            }
            return retVal;
        }

        /// <summary>
        /// Maps the value to the centre of its cell over -90 to 90 degrees: with 21 bits, 0 gives
        /// about -89.99996 and 1048576 about 0.00004.
        /// </summary>
        private double ExtractLat(string hexAsciiString, byte bitOffset, byte bitLength)
        {
            return (((double)(ExtractUint(hexAsciiString, bitOffset, bitLength)) + 0.5) * (180.0 / (1 << bitLength)) - 90.0);
        }

        /// <summary>
        /// Same mapping over -180 to 180 degrees: with 22 bits, 0 gives about -179.99996.
        /// </summary>
        private double ExtractLon(string hexAsciiString, byte bitOffset, byte bitLength)
        {
            return (((double)(ExtractUint(hexAsciiString, bitOffset, bitLength)) + 0.5) * (360.0 / (1 << bitLength)) - 180.0);
        }

        /// <summary>
        /// Decodes the low-voltage, mortality and trap flags and any GPS fix from a raw row, using
        /// the job in force at messageTime; returns false when nothing was decoded, and outputs not
        /// found stay at -1 or zero.
        /// </summary>
        private bool ExtractStatusFromMessage(TppSession tppSession, string message, uint messageTime, GlobalstarTransmitter t, out int lowVoltage, out int mortality, out int trapTriggeredFlag, out uint fixTime, out double latitude, out double longitude)
        {
            bool success = false;
            // Defaults mark every value unknown; a zero fixTime tells the caller no position was
            // found.
            lowVoltage = -1;
            mortality = -1;
            trapTriggeredFlag = -1;
            fixTime = 0;
            latitude = 0.0;
            longitude = 0.0;

            GlobalstarProgrammingInfo usefulTpf = null;

            if (t != null && t.ProgrammingInfo.Length > 0)
            {
                // Picks the newest job programmed strictly before the raw message time: jobs at
                // 1000 and 5000 and a message at 4000 choose the first.
                for (int i = t.ProgrammingInfo.Length - 1; i >= 0 && usefulTpf == null; --i)
                {
                    if (t.ProgrammingInfo[i].ParameterTimestamp < messageTime)
                    {
                        //there may be a more clever way of choosing which tpf to use than just this...
                        //but this should work in most cases
                        usefulTpf = t.ProgrammingInfo[i];
                    }
                }
            }

            //Check to see if this is a forced ping or wake-up message, which carries no status
            //80AAF0F0F0AAF0F0F0                                  Forced ping
            //0102030405060708090A0B0C0D0E0F10111213...           Forced wake-up
            string decompartmentalizedMessageDelimiterInversion = message;
            string[] commaSep = decompartmentalizedMessageDelimiterInversion.Split(',');

            // Field 3 of the row is the hex payload, padded to even length as in
            // BuildPackedMessageRecord.
            string hexAsciiString = string.Empty;
            if (commaSep.Length >= 4)
            {
                hexAsciiString = commaSep[3];
                if ((hexAsciiString.Length & 1) == 1)
                {
                    hexAsciiString = "0" + hexAsciiString;
                }
            }

            // A ping or wake-up counts as decoded but leaves every output unknown, so the caller
            // sets the three flags to -1 and keeps the stored position.
            if (string.Compare(hexAsciiString, "80AAF0F0F0AAF0F0F0", StringComparison.OrdinalIgnoreCase) == 0 || (hexAsciiString.Length >= 18 && "0102030405060708090A0B0C0D0E0F101112131415161718191A1B1C1D1E1F202122232425262728292A2B2C2D2E2F303132333435363738393A3B3C3D3E3F404142434445464748494A4B4C4D4E4F505152535455565758595A5B5C5D5E5F606162636465666768696A6B6C6D6E6F707172737475767778797A7B7C7D7E7F808182838485868788898A8B8C8D8E8F90".StartsWith(hexAsciiString, StringComparison.OrdinalIgnoreCase)))
            {
                success = true;
            }

            //byte 0 is the format byte. All formats need at least a mortality and low voltage flag. How much data we need beyond that depends on what kind of message was sent
            if (!success && usefulTpf != null && System.Array.IndexOf(KnownStatusFormats, usefulTpf.StatusFormat) != -1)
            {
                // Minimum payload length in hex digits for each format; shorter payloads fall
                // through to the session decode below.
                int expectedHexChars = 0;
                switch (usefulTpf.StatusFormat)
                {
                    //format, low voltage, mortality mode, 24-bit time (minutes), 21-bit lat, 22-bit lon
                    case 1:
                        expectedHexChars = 19;
                        break;
                    //format, low voltage, mortality mode, 21-bit lat, 22-bit lon, 24-bit time (minutes)
                    case 2:
                        expectedHexChars = 18;
                        break;
                    //format, low voltage, trap triggered flag
                    case 3:
                        expectedHexChars = 15;
                        break;
                    //format, low voltage, trap triggered bit + 21-bit lat + 22-bit lon (0,0 indicating no GPS data available) 
                    case 4:
                        expectedHexChars = 18;
                        break;
                    //format, low voltage, mortality mode, 21-bit lat, 22-bit lon, 30-bit fix time (seconds)
                    case 1000:
                        expectedHexChars = 20;
                        break;
                }

                if (hexAsciiString.Length >= expectedHexChars)
                {
                    success = true;
                    switch (usefulTpf.StatusFormat)
                    {
                        case 1:
                            // Format 1: bit 1 low voltage, bit 2 mortality, bits 3 to 26 fix
                            // minutes, then 21 bits of latitude and 22 of longitude; a zero time
                            // means no fix.
                            lowVoltage = (int)ExtractUint(hexAsciiString, 1, 1);
                            mortality = (int)ExtractUint(hexAsciiString, 2, 1);
                            // Minutes become seconds at mid-minute: a count of 10 gives 630
                            // seconds plus ZENNETIA_EPOCH_TIME.
                            fixTime = ExtractUint(hexAsciiString, 3, 24);
                            if (fixTime > 0)
                            {
                                //convert to seconds
                                fixTime = fixTime * SECONDS_PER_MINUTE + 30 + ZENNETIA_EPOCH_TIME;
                                latitude = ExtractLat(hexAsciiString, 3 + 24, 21);
                                longitude = ExtractLon(hexAsciiString, 3 + 24 + 21, 22);
                            }
                            break;
                        case 2:
                            lowVoltage = (int)ExtractUint(hexAsciiString, 1, 1);
                            mortality = (int)ExtractUint(hexAsciiString, 2, 1);
                            // Format 2 places latitude and longitude at bits 3 and 24 and the
                            // minute count after them at bit 46.
                            fixTime = ExtractUint(hexAsciiString, 3 + 21 + 22, 24);
                            if(fixTime > 0)
                            {
                                //convert to seconds
                                fixTime = fixTime * SECONDS_PER_MINUTE + 30 + ZENNETIA_EPOCH_TIME;
                                latitude = ExtractLat(hexAsciiString, 3, 21);
                                longitude = ExtractLon(hexAsciiString, 3 + 21, 22);
                            }
                            break;
                        case 3:
                            // Format 3 carries only the two flags and no position.
                            lowVoltage = (int)ExtractUint(hexAsciiString, 1, 1);
                            trapTriggeredFlag = (int)ExtractUint(hexAsciiString, 2, 1);
                            break;
                        case 4:
                            lowVoltage = (int)ExtractUint(hexAsciiString, 1, 1);
                            trapTriggeredFlag = (int)ExtractUint(hexAsciiString, 2, 1);
                            // Format 4 has no fix time, so the corrected message time stands in;
                            // all-zero coordinates mean no fix.
                            if (ExtractUint(hexAsciiString, 4, 21) != 0 || ExtractUint(hexAsciiString, 25, 22) != 0)
                            {
                                fixTime = messageTime - MESSAGE_TIME_CORRECTION;
                                latitude = ExtractLat(hexAsciiString, 4, 21);
                                longitude = ExtractLon(hexAsciiString, 25, 22);
                            }
                            break;
                        case 1000:
                            lowVoltage = (int)ExtractUint(hexAsciiString, 1, 1);
                            mortality = (int)ExtractUint(hexAsciiString, 2, 1);
                            // Format 1000 has a 30-bit second count at bit 46 added to
                            // ZENNETIA_EPOCH_TIME, with no minute rounding.
                            fixTime = ExtractUint(hexAsciiString, 46, 30);
                            if (fixTime > 0)
                            {
                                fixTime = fixTime + ZENNETIA_EPOCH_TIME;
                                latitude = ExtractLat(hexAsciiString, 3, 21);
                                longitude = ExtractLon(hexAsciiString, 24, 22);
                            }
                            break;
                    }
                }
            }

            // Unknown formats and payloads too short for their known format go to the TPP session;
            // without a job nothing is tried.
            if (!success && usefulTpf != null)
            {
                //the status format is unknown, try to decode the message with the tpp session
                if (!LoadGlobalstarInfo(tppSession, usefulTpf))
                {
                    // A job the session cannot load fails the whole call.
                    return false;
                }

                string decodedMessage;
                // Decodes the single packed record built from this row.
                if (tppSession.DecodeSingleMessage(BuildPackedMessageRecord(message), string.Empty, out decodedMessage))
                {
                    var lines = decodedMessage.Split('\n');
                    foreach (var l in lines)
                    {
                        var line = l.Trim();
                        if (line.Length == 0)
                        {
                            continue;
                        }

                        // Unpacked records with more than 22 fields give low voltage in field 11,
                        // mortality in 12 and trap in 22; values other than 0 or 1 are ignored.
                        if (line.StartsWith("unpackedMessageRecord"))
                        {
                            commaSep = line.Split(',');
                            if (commaSep.Length > 11)
                            {
                                if (commaSep.Length > 12)
                                {
                                    if (commaSep.Length > 22)
                                    {
                                        if (commaSep[11] == "0")
                                        {
                                            success = true;
                                            lowVoltage = 0;
                                        }
                                        else if (commaSep[11] == "1")
                                        {
                                            success = true;
                                            lowVoltage = 1;
                                        }

                                        if (commaSep[12] == "0")
                                        {
                                            success = true;
                                            mortality = 0;
                                        }
                                        else if (commaSep[12] == "1")
                                        {
                                            success = true;
                                            mortality = 1;
                                        }

                                        if (commaSep[22] == "0")
                                        {
                                            success = true;
                                            trapTriggeredFlag = 0;
                                        }
                                        else if (commaSep[22] == "1")
                                        {
                                            success = true;
                                            trapTriggeredFlag = 1;
                                        }
                                    }
                                }
                            }
                        }
                        else if (line.StartsWith("gpsRecord") || line.StartsWith("gpsRecentRecord"))
                        {
                            commaSep = line.Split(',');
                            if (commaSep.Length > 12)
                            {
                                if (commaSep.Length > 13)
                                {
                                    if (commaSep.Length > 14)
                                    {
                                        // GPS records keep the latest fix: time in field 12,
                                        // latitude 13, longitude 14, taken only when later than
                                        // the fix already held and both coordinates parse.
                                        UInt32 tempFixTime = 0;

                                        //observed empty gps fields in both regular and recent gps records
                                        //in this case, still save the status
                                        if (UInt32.TryParse(commaSep[12], NumberStyles.Any, CultureInfo.InvariantCulture, out tempFixTime) &&
                                         tempFixTime > fixTime)
                                        {
                                            double tempLat, tempLon;
                                        
                                            if (double.TryParse(commaSep[13], NumberStyles.Any, CultureInfo.InvariantCulture, out tempLat) &&
                                                double.TryParse(commaSep[14], NumberStyles.Any, CultureInfo.InvariantCulture, out tempLon))
                                            {
                                                success = true;
                                                fixTime = tempFixTime;
                                                latitude = tempLat;
                                                longitude = tempLon;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return success;
        }
        #endregion

        #region WorkerThread
        /// <summary>
        /// Worker loop: waits for a request or the auto-sync timeout, serves it, publishes results
        /// to lockedS and refreshes the UI; once aborted, saves settings and accounts.
        /// </summary>
        private void WorkerThread()
        {
            // Hashed once here and again only when the password changes.
            string passwordHash = HashPassword(settings.Password);
            // A zero timeout makes the first wait end at once, unless a request is already
            // pending, so an auto-sync account syncs right after start.
            int millisecondTimeOut = settings.AutoSyncFlag ? 0 : Timeout.Infinite;

            // WaitAny returns the lowest signalled index, so abort beats convert, convert beats
            // details and details beats sync; events not returned stay signalled for later passes.
            WaitHandle[] threadControlSignals = new WaitHandle[]
            {
                abortedEvent,
                convertEvent,
                getDetailsEvent,
                syncEvent
            };

            // Measures time since the last sync so the auto-sync interval counts from its end.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // An authorization change queues a sync, whose pass then resets convert statuses when
            // needed.
            Authorization.AuthorizationChanged += Authorization_AuthorizationChanged;

            // One web client and one TPP session serve every pass and are disposed when the loop
            // ends.
            using (WebClient wc = new WebClient())
            using (TppSession tppSession = new TppSession())
            {
                while (true)
                {
                    bool sendUpdateThroughCallback = false;
                    EventWaitHandle waitHandle = null;

                    // A timeout returns WaitHandle.WaitTimeout and falls into the sync branch.
                    int waitHandleIndex = WaitHandle.WaitAny(threadControlSignals, millisecondTimeOut);

                    // Abort leaves the loop at once; pending requests are dropped and the final
                    // save runs.
                    if (waitHandleIndex == 0) 
                    {
                        break;
                    }
                    else if (waitHandleIndex == 1)
                    {
                        ConvertFunction(tppSession, ref sendUpdateThroughCallback);
                        // Always republish after a conversion, since statuses and file lists
                        // changed.
                        sendUpdateThroughCallback = true;

                        lock (lockedS)
                        {
                            lockedS.status = string.Empty;
                        }
                    }
                    else if (waitHandleIndex == 2)
                    {
                        //Get tx details
                        string ctn = string.Empty;
                        WaitCallback callback = null;
                        lock (lockedS)
                        {
                            ctn = lockedS.getDetailsCtn;
                            callback = lockedS.getDetailsCallback;
                        }

                        //Get Transmitter
                        if (ctn.Length > 0 && callback != null && sync != null)
                        {
                            // First transmitter with the requested CTN.
                            int i = 0;
                            for (; i < allTransmitters.Count; ++i)
                            {
                                if (allTransmitters[i].Ctn == ctn)
                                {
                                    break;
                                }
                            }
                            if (i < allTransmitters.Count)
                            {
                                try
                                {
                                    // A clone is posted because the UI callback runs while this
                                    // thread may change the live transmitter; exceptions for a
                                    // disposed or unusable target are ignored.
                                    sync.BeginInvoke(callback, new object[] { allTransmitters[i].Clone() });
                                }
                                catch (ObjectDisposedException)
                                {
                                }
                                catch (System.InvalidOperationException)
                                { }
                            }
                        }
                    }
                    else
                    {
                        // Applies any account or credential change under the lock, then syncs
                        // outside it.
                        lock (lockedS)
                        {
                            lockedS.status = "Syncing Data ...";

                            // Account switch: save the old account's transmitters with their check
                            // state, load the new account's file and rebuild the UI state from it.
                            if (settings.User != lockedS.username)
                            {
                                //if the user changed accounts, write the current account credentials to the data file
                                settings.Transmitters = allTransmitters.ToArray();
                                for (int i = 0; i < settings.Transmitters.Length; ++i)
                                {
                                    settings.Transmitters[i].CheckedFlag = lockedS.checkedEsns.BinarySearch(settings.Transmitters[i].Esn) >= 0;
                                }
                                // The old account is written only if it is still listed, so an
                                // account removed by UpdateGlobalstarAccounts does not get its
                                // file back.
                                if (settings.User.Length > 0)
                                {
                                    for (int i = 0; i < allAccounts.Users.Length; ++i)
                                    {
                                        if (settings.User == allAccounts.Users[i].User)
                                        {
                                            WriteXmlSettings(System.IO.Path.Combine(gsDirectory, settings.User + ".xml"));
                                            break;
                                        }
                                    }
                                    
                                }
                                //then read new account credentials and backup credentials if they exist
                                ReadXmlSettings(System.IO.Path.Combine(gsDirectory, lockedS.username + ".xml"));
                                // The loaded file's credentials are replaced by the requested
                                // ones; a missing file gives defaults with no transmitters.
                                settings.User = lockedS.username;
                                settings.Password = lockedS.password;
                                passwordHash = HashPassword(lockedS.password);

                                //update callback
                                sendUpdateThroughCallback = true;
                                // The new account's saved auto-sync choice replaces the UI's.
                                lockedS.autoSyncFlag = settings.AutoSyncFlag;
                                lockedS.checkedEsns = new List<string>(allTransmitters.Count);
                                lockedS.transmitterSummary = new GlobalstarTxSummary[allTransmitters.Count];
                                for (int i = 0; i < allTransmitters.Count; ++i)
                                {
                                    lockedS.transmitterSummary[i] = CreateTxSummary(allTransmitters[i], allConvertResults[i]);
                                    if (allTransmitters[i].CheckedFlag)
                                    {
                                        int index = lockedS.checkedEsns.BinarySearch(lockedS.transmitterSummary[i].Esn);
                                        if (index < 0)
                                        {
                                            lockedS.checkedEsns.Insert(~index, lockedS.transmitterSummary[i].Esn);
                                        }
                                    }
                                }
                                lockedS.LastSyncAttempt = settings.LastSyncAttempt;
                                lockedS.LastSyncSuccessful = settings.LastSyncSuccessful;
                                lockedS.LastSyncResultCode = settings.LastSyncResultCode;
                                lockedS.reportType = (ZennetiaWebReportType)settings.ReportType;
                                lockedS.lastNDays = settings.LastNDays;
                                lockedS.reportRangeStart = settings.ReportRangeStart;
                                lockedS.reportRangeEnd = settings.ReportRangeEnd;
                            }
                            else if (settings.Password != lockedS.password)
                            {
                                //just save the password if we are considering the same account
                                settings.Password = lockedS.password;
                                passwordHash = HashPassword(lockedS.password);
                            }
                            // Interval and flag come from the UI in every case.
                            settings.AutoSyncInterval = lockedS.autoSyncInterval;
                            settings.AutoSyncFlag = lockedS.autoSyncFlag;

                            //this is most likely the ManualResetEvent constructed by the Batch Job at the beginning of the program
                            waitHandle = lockedS.batchWaitHandle;
                            // Clearing the field means this pass alone sets the handle.
                            lockedS.batchWaitHandle = null;
                        }

                        //timed out and autosync is turned off, ignore the timeout
                        if (waitHandleIndex == WaitHandle.WaitTimeout && !settings.AutoSyncFlag)
                        {
                            // A timeout armed while auto-sync was on but firing after it was
                            // turned off is dropped without syncing.
                            millisecondTimeOut = Timeout.Infinite;
                            continue;
                        }

                        // No account: nothing to sync, so the transmitters are cleared and -1 is
                        // recorded.
                        if (settings.User.Length == 0)
                        {
                            settings.LastSyncResultCode = -1;
                            allTransmitters.Clear();
                            allConvertResults.Clear();
                        }
                        else
                        {
                            settings.LastSyncResultCode = SyncFunction(passwordHash, wc, tppSession, ref sendUpdateThroughCallback);
                        }

                        // The attempt time is UTC and is copied to the successful time only for
                        // code 0.
                        settings.LastSyncAttempt = DateTime.UtcNow;

                        if (settings.LastSyncResultCode == 0)
                        {
                            settings.LastSyncSuccessful = settings.LastSyncAttempt;
                        }

                        //In case the authorization changed while the client was running, reset the
                        //conversion status of the transmitters and alert the client UI if anything changed
                        if(SetResultsIfAuthorizationChanges())
                        {
                            sendUpdateThroughCallback = true;
                        }

                        // Restarted after every sync, successful or not.
                        sw.Restart();                    
                    }

                    GlobalstarTxSummary[] txArr = null;

                    if (sendUpdateThroughCallback)
                    {
                        // Summaries are built outside the lock; their check flags are set inside
                        // it from checkedEsns, which the UI may have changed meanwhile.
                        txArr = new GlobalstarTxSummary[allTransmitters.Count];
                        for (int i = 0; i < allTransmitters.Count; ++i)
                        {
                            txArr[i] = CreateTxSummary(allTransmitters[i], allConvertResults[i]);
                        }
                    }
                    

                    lock (lockedS)
                    {
                        // Auto-sync settings flow from the UI into settings, and sync results flow
                        // back for the getters.
                        settings.AutoSyncInterval = lockedS.autoSyncInterval;
                        settings.AutoSyncFlag = lockedS.autoSyncFlag;
                        lockedS.LastSyncResultCode = settings.LastSyncResultCode;
                        lockedS.LastSyncAttempt = settings.LastSyncAttempt;
                        lockedS.LastSyncSuccessful = settings.LastSyncSuccessful;
                        if (sendUpdateThroughCallback)
                        {
                            for (int i = 0; i < txArr.Length; ++i)
                            {
                                txArr[i].CheckedFlag = lockedS.checkedEsns.BinarySearch(txArr[i].Esn) >= 0;
                            }
                            lockedS.transmitterSummary = txArr;
                        }
                        lockedS.status = string.Empty;
                    }
                    if (settings.AutoSyncFlag)
                    {
                        // Next wait is the interval minus time since the last sync, never
                        // negative: 300 seconds with 120000 ms elapsed waits 180000 ms.
                        millisecondTimeOut = Math.Max(settings.AutoSyncInterval * 1000 - (int)sw.ElapsedMilliseconds, 0);
                    }
                    else
                    {
                        millisecondTimeOut = Timeout.Infinite;
                    }

                    // Refreshes the UI after every pass, details-only passes included.
                    OnRefresh();

                    // Releases a batch caller blocked in SyncNow.
                    if (waitHandle != null)
                    {
                        waitHandle.Set();
                    }
                }
            }

            // Unsubscribed before the final save so no further sync requests are queued.
            Authorization.AuthorizationChanged -= Authorization_AuthorizationChanged;

            //final sync
            lock (lockedS)
            {
                // Final save: an account switch requested but never synced is completed here so
                // the main file names the requested account.
                if (settings.User != lockedS.username)
                {
                    // The old account's per-user file is written only if that account is still
                    // listed.
                    if (settings.User.Length > 0)
                    {
                        for (int i = 0; i < allAccounts.Users.Length; ++i)
                        {
                            if (settings.User == allAccounts.Users[i].User)
                            {
                                WriteXmlSettings(System.IO.Path.Combine(gsDirectory, settings.User + ".xml"));
                                break;
                            }
                        }
                    }
                    // Loads the requested account so its data, not the old account's, goes into
                    // the main file.
                    ReadXmlSettings(System.IO.Path.Combine(gsDirectory, lockedS.username + ".xml"));
                    settings.User = lockedS.username;
                    settings.Password = lockedS.password;
                    settings.AutoSyncInterval = lockedS.autoSyncInterval;
                }
                else
                {
                    // Same account: store the current credentials, auto-sync choice and
                    // transmitters with their check state.
                    settings.Password = lockedS.password;
                    settings.AutoSyncFlag = lockedS.autoSyncFlag;
                    settings.AutoSyncInterval = lockedS.autoSyncInterval;
                    settings.Transmitters = allTransmitters.ToArray();
                    for (int i = 0; i < settings.Transmitters.Length; ++i)
                    {
                        settings.Transmitters[i].CheckedFlag = lockedS.checkedEsns.BinarySearch(settings.Transmitters[i].Esn) >= 0;
                    }
                }
            }
            // The main file holds the active account, while other accounts keep their per-user
            // files.
            WriteXmlSettings(gsXmlPath);
            WriteXmlAllAcounts(gsAccountsXmlPath);
        }

        /// <summary>
        /// Queues a sync on authorization changes; in batch mode SyncNow blocks the thread raising
        /// the event until that pass ends.
        /// </summary>
        private void Authorization_AuthorizationChanged(object sender, EventArgs e)
        {
            SyncNow();
        }

        /// <summary>
        /// If this client didn't have authorization to decode GLOB data and the user changed their metrics,
        /// or vice versa, set back to the previous error state
        /// </summary>
        private bool SetResultsIfAuthorizationChanges()
        {
            // Reports whether any status changed, so the caller republishes only then.
            bool changedWasAlerted = false;
            bool checkGlob = Authorization.IsAuthorized(ProductModelType.Globalstar);
            bool checkGps = Authorization.IsAuthorized(ProductModelType.Recon);
            // Runs when neither product is authorized, or when either authorization differs from
            // the last run.
            if (!checkGlob && !checkGps || (currentGlobalstarAuthorization != checkGlob || currentReconAuthorization != checkGps))
            {
                currentGlobalstarAuthorization = checkGlob;
                currentReconAuthorization = checkGps;

                // Expected status: empty with Globalstar authorization, a code request with no
                // authorization, a GPS code request when only Recon is held but the newest job is
                // not RECON, otherwise empty; any other status is overwritten.
                for (int i = 0; i < allTransmitters.Count; ++i)
                {
                    string shouldBe;
                    if(currentGlobalstarAuthorization)
                    {
                        shouldBe = string.Empty;
                    }
                    else if(!currentReconAuthorization)
                    {
                        shouldBe = "Authorization code needed!";
                    }
                    else if(allTransmitters[i].ProgrammingInfo == null || allTransmitters[i].ProgrammingInfo.Length == 0 || !allTransmitters[i].ProgrammingInfo[allTransmitters[i].ProgrammingInfo.Length - 1].Model.StartsWith("RECON", StringComparison.Ordinal))
                    {
                        shouldBe = "GPS authorization code needed!";
                    }
                    else
                    {
                        shouldBe = string.Empty;
                    }

                    if (allConvertResults[i].convertStatus != shouldBe)
                    {
                        allConvertResults[i].convertStatus = shouldBe;
                        changedWasAlerted = true;
                    }
                }
            }
            return changedWasAlerted;
        }

        /// <remarks>
        /// Passwords are hashed with SHA-256 before they are sent to the web server.
        /// </remarks>
        internal static string HashPassword(string passwordText)
        {
            // SHA256Cng is the Windows CNG implementation of SHA-256.
            using (SHA256 sha256 = new SHA256Cng())
            {
                // ASCII bytes are hashed and Base64-encoded without padding: the 32-byte hash
                // gives 44 characters, 43 after the single '=' is trimmed.
                return Convert.ToBase64String(sha256.ComputeHash(Encoding.ASCII.GetBytes(passwordText))).TrimEnd('=');
            }
        }

        /// <summary>
        /// Used to poke the UI to refresh after a sync, conversion or settings change
        /// </summary>
        private void OnRefresh()
        {
            // Nothing happens without a callback, as in batch mode.
            if (refreshCallback != null)
            {
                if (sync != null)
                {
                    try
                    {
                        // Posted asynchronously so the worker does not wait for the UI; failures
                        // because the target is disposed or unusable are ignored.
                        sync.BeginInvoke(refreshCallback, new object[] { });
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    catch (System.InvalidOperationException)
                    {
                    }
                }
                else
                {
                    // Without a sync object the callback runs on the worker thread.
                    refreshCallback();
                }
            }
        }

        #endregion
    }
}
