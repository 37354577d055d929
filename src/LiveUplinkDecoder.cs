/*
 * Decodes live uplink messages on a dedicated worker thread and delivers each decoded message to
 * the owner through an ISynchronizeInvoke target. ProcessRawUplinkMessage runs on the caller's
 * thread: it converts a raw message, drops it unless its decimal ID was among the constructor's
 * parameters, and queues it. MainProc dequeues each item, finds or loads a TppSession for the
 * unit's parameter file, and decodes the record. For units whose resolution and range
 * DataFormat.TransmitsQfpData accepts, it passes the data through one shared QfpConverter. It then
 * turns the record into LiveUplinkMessage objects via a LiveUplinkReport. The queue lock, the
 * volatile aborted flag and the safeToAbort event coordinate the worker with AbortAsync, which
 * must be called for the foreground thread to end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    public class LiveUplinkDecoder : IDisposable
    {
        /// <summary>
        /// Queue entry pairing a converted record with the decimal ID used for lookups and the Ctn
        /// taken from that unit's parameters; it has no setters.
        /// </summary>
        private class PackedMessageItem
        {
            private string decimalId;
            private string ctn;
            private string packedMessageRecord;
            public PackedMessageItem(string decimalId, string ctn, string packedMessageRecord)
            {
                this.decimalId = decimalId;
                this.ctn = ctn;
                this.packedMessageRecord = packedMessageRecord;
            }
            public string DecimalId { get { return this.decimalId; } }
            public string PackedMessageRecord { get { return this.packedMessageRecord; } }
            public string Ctn { get { return this.ctn; } }
        }

        /// <summary>
        /// Written by AbortAsync and polled by the worker. It is also read inside the queue lock,
        /// so a wake-up from AbortAsync cannot be missed.
        /// </summary>
        private volatile bool aborted;
        /// <summary>
        /// Reset by the worker around QfpConverter creation and around each posted callback.
        /// AbortAsync waits on it before disposing the converter.
        /// </summary>
        private ManualResetEvent safeToAbort;
        private UplinkMessageSet messageSet;
        /// <summary>
        /// Keyed by DecimalId. A duplicate DecimalId in the constructor's array makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, PttParameters> decimalIdToPttParameters;
        private ProductModelType authorizationLevel;
        private GpsDirectionFormat gpsFormatChoice;
        private GpsDatumClass.DatumTypes gpsUtmDatumChoice;
        private Thread converterThread;
        /// <summary>
        /// Shared by the producer and the worker. Every access happens under a lock on the queue
        /// itself, which is also the Monitor object for Wait and Pulse.
        /// </summary>
        private Queue<PackedMessageItem> syncMessageQueue;
        private ISynchronizeInvoke sync;
        private string positionLogFolder;
        private string processedQfpsFolder;
        private string ephemerisFolder;
        private string leapSecondLogFile;
        private string qfpClockDriftLogFile;
        /// <summary>
        /// Created at most once, on the worker thread, when the first unit passing TransmitsQfpData
        /// loads. AbortAsync disposes it and sets it to null.
        /// </summary>
        private QfpConverter qfpConverter;
        /// <summary>
        /// Limits the ephemeris download failure callback to its first occurrence for this decoder.
        /// </summary>
        private bool reportedEphemerisDownloadIssue;

        /// <summary>
        /// Also registers each unit's hex-to-decimal ID mapping on the message set, so that
        /// conversion can resolve decimal IDs.
        /// </summary>
        public LiveUplinkDecoder(ISynchronizeInvoke sync, ProductModelType authorizationLevel, GpsDirectionFormat gpsFormatChoice, GpsDatumClass.DatumTypes gpsUtmDatumType, PttParameters[] myParameters, string positionLogFolder, string processedQfpsFolder, string ephemerisFolder, string leapSecondLogFile, string qfpClockDriftLogFile)
        {
            this.sync = sync;
            this.messageSet = new UplinkMessageSet();
            this.decimalIdToPttParameters = new Dictionary<string, PttParameters>(myParameters.Length);
            this.authorizationLevel = authorizationLevel;
            this.gpsFormatChoice = gpsFormatChoice;
            this.gpsUtmDatumChoice = gpsUtmDatumType;
            foreach (PttParameters tagParameters in myParameters)
            {
                this.decimalIdToPttParameters.Add(tagParameters.DecimalId, tagParameters);
                messageSet.AddHexIdToDecIdMapping(tagParameters.HexId, tagParameters.DecimalId);
            }
            this.syncMessageQueue = new Queue<PackedMessageItem>();
            this.safeToAbort = new ManualResetEvent(true);
            CreateThread();
            this.positionLogFolder = positionLogFolder;
            this.processedQfpsFolder = processedQfpsFolder;
            this.ephemerisFolder = ephemerisFolder;
            this.leapSecondLogFile = leapSecondLogFile;
            this.qfpClockDriftLogFile = qfpClockDriftLogFile;
            this.reportedEphemerisDownloadIssue = false;
        }

        #region Thread Control
        private void CreateThread()
        {
            converterThread = new Thread(MainProc);
            converterThread.Name = "Uplink-Receiver Conversion";
            // As a foreground thread it keeps the process alive until MainProc returns, so
            // AbortAsync or Dispose has to run before exit.
            converterThread.IsBackground = false;  // FB 3622
        }

        public void Start()
        {
            // Throws if the thread has ever been started, so the decoder can be started only once.
            if((converterThread.ThreadState & ThreadState.Unstarted) == 0)
                throw new InvalidOperationException();
            aborted = false;
            converterThread.Start();
        }
        #endregion

        #region Public Interface
        /// <summary>
        /// May be called on any thread. Messages that fail conversion, or that belong to units
        /// missing from the constructor's parameters, are dropped without notice.
        /// </summary>
        public void ProcessRawUplinkMessage(LiveUplinkCommunication uplinkCom, string rawUplinkMsg, UplinkMessageSetFormat format)
        {
            string decimalId;
            string singlePackedMessage;
            if (messageSet.ConvertSingleMessage(rawUplinkMsg, format, out decimalId, out singlePackedMessage))
            {
                if (decimalIdToPttParameters.ContainsKey(decimalId))
                {
                    PackedMessageItem packedMessageItem = new PackedMessageItem(decimalId, decimalIdToPttParameters[decimalId].Ctn, singlePackedMessage);
                    lock (syncMessageQueue)
                    {
                        syncMessageQueue.Enqueue(packedMessageItem);
                        // The worker waits only while the queue is empty, so a pulse is needed
                        // only when this item made the queue non-empty. If more items are already
                        // queued, the worker is awake.
                        if (syncMessageQueue.Count == 1)
                            Monitor.Pulse(syncMessageQueue);
                    }
                }
            }
        }
        #endregion

        #region Actual Thread
        private void MainProc()
        {
            // Per-unit caches map a decimal ID to the session and report of its parameter file.
            // listLoadedTPFs, listMyTppSessions and listLiveUplinkReports are appended together,
            // so one index addresses the same file in all three.
            Dictionary<string, TppSession> mapDecimalIdToTppSession = new Dictionary<string, TppSession>(25);
            Dictionary<string, LiveUplinkReport> mapDecimalIdToLiveUplinkReport = new Dictionary<string, LiveUplinkReport>(25);
            List<TppSession> listMyTppSessions = new List<TppSession>(25);
            List<LiveUplinkReport> listLiveUplinkReports = new List<LiveUplinkReport>(25);
            StringCollection listLoadedTPFs = new StringCollection();
            TppSession tppSession = null;
            LiveUplinkReport uplinkReport = null;
            PttParameters tagParameters;
            // Decimal IDs that failed once; later messages from them are skipped with no retry.
            StringCollection listOfUnsupportedUnits = new StringCollection();
            // Decimal IDs whose data passes through the QfpConverter.
            List<string> gpsProductDecimalIds = new List<string>(25);

            while (!aborted)
            {
                string unpackedMessageRecord;
                PackedMessageItem item = null;
                lock (syncMessageQueue)
                {
                    // aborted is checked under the lock, and AbortAsync sets it before taking the
                    // lock to pulse. Either the worker sees the flag here, or it is already
                    // waiting when the pulse arrives.
                    if (syncMessageQueue.Count == 0 && !aborted)
                        Monitor.Wait(syncMessageQueue);
                    // After an abort pulse the queue may be empty; item then stays null and the
                    // loop re-tests aborted.
                    if (syncMessageQueue.Count > 0)
                        item = syncMessageQueue.Dequeue();
                }
                if (item != null)
                {
                    bool okToTest = true;
                    if ( listOfUnsupportedUnits.Contains(item.DecimalId) )
                        okToTest = false;
                    else if (!mapDecimalIdToTppSession.ContainsKey(item.DecimalId))
                    {
                        // This lookup always succeeds, because only IDs present in the dictionary
                        // are queued.
                        tagParameters = decimalIdToPttParameters[item.DecimalId];
                        // A parameter file that has not been loaded gets a new session; otherwise
                        // the existing session for that file is reused.
                        if (!listLoadedTPFs.Contains(tagParameters.TpfName))
                        {
                            try
                            {
                                // A NotSupportedException here is treated as no session available
                                // and reported through OnTppSessionLimitExceeded.
                                tppSession = new TppSession();
                            }
                            catch (NotSupportedException)
                            {
                                tppSession = null;
                            }
                            if (aborted)
                                break;
                            if (tppSession == null)
                            {
                                okToTest = false;
                                listOfUnsupportedUnits.Add(tagParameters.DecimalId);   // Special case: No test performed, so classify as unsupported, no reason to try this TPF
                                OnTppSessionLimitExceeded(tagParameters);
                            }
                            else if (!File.Exists(tagParameters.TpfName))
                            {
                                okToTest = false;
                                listOfUnsupportedUnits.Add(tagParameters.DecimalId);   // Special case: No test performed, so classify as unsupported, no reason to try this TPF
                                tppSession.Dispose();
                                tppSession = null;
                                OnMissingTpf(tagParameters);
                            }
                            else
                            {
                                string resAndRange;
                                // The file must load and must yield its resolution and range. If
                                // either step fails, the session is disposed and the unit is
                                // marked unsupported.
                                if (!tppSession.LoadParameterFile(tagParameters.TpfName) || !tppSession.GetArgosResolutionAndRange(out resAndRange))
                                {
                                    okToTest = false;
                                    listOfUnsupportedUnits.Add(tagParameters.DecimalId);   // Special case: No test performed, so classify as unsupported, no reason to try this TPF
                                    tppSession.Dispose();
                                    tppSession = null;
                                    if (aborted)
                                        break;
                                    OnTpfLoadFailure(tagParameters);
                                }
                                else
                                {
                                    // The converter is created for the first such unit, and later
                                    // units reuse it.
                                    if (DataFormat.TransmitsQfpData(resAndRange))
                                    {
                                        gpsProductDecimalIds.Add(item.DecimalId);
                                        InitializeQfpConverter();
                                    }

                                    bool unitTestedSuccessfully = false;
                                    // The unit passes only if the session lists a unit whose Ctn
                                    // and DecimalId both equal the stored parameters; otherwise
                                    // OnRecentParameterChanges is raised.
                                    foreach (string ctn in tppSession.ArgosUnits)
                                    {
                                        if (ctn == tagParameters.Ctn && tppSession.GetArgosUnitAttributes(ctn).DecimalId == tagParameters.DecimalId)
                                        {
                                            unitTestedSuccessfully = true;
                                            break;
                                        }
                                    }
                                    // The product is supported only if its family is supported and
                                    // every bit of the model type is also set in
                                    // authorizationLevel. Example: authorization bits 1 and 4 with
                                    // model type 4 gives (5 & 4) == 4, true; model type 2 gives 0,
                                    // false.
                                    bool productSupported = ProductFamily.IsProductFamilySupported(tppSession.ProductFamily) &&
                                            (authorizationLevel & tppSession.ModelType) == tppSession.ModelType;
                                    if (unitTestedSuccessfully)
                                    {
                                        uplinkReport = new LiveUplinkReport(resAndRange, gpsFormatChoice, gpsUtmDatumChoice, productSupported, false);
                                        listLoadedTPFs.Add(tagParameters.TpfName);
                                        mapDecimalIdToTppSession.Add(tagParameters.DecimalId, tppSession);
                                        listMyTppSessions.Add(tppSession);
                                        listLiveUplinkReports.Add(uplinkReport);
                                        mapDecimalIdToLiveUplinkReport.Add(tagParameters.DecimalId, uplinkReport);
                                        // The caches are filled before this check, so breaking
                                        // here still leaves the session in listMyTppSessions to be
                                        // disposed at cleanup.
                                        if (aborted)
                                            break;
                                        OnNewUnitSupported(tagParameters, resAndRange, tppSession.ModelType);
                                    }
                                    else
                                    {
                                        okToTest = false;
                                        listOfUnsupportedUnits.Add(tagParameters.DecimalId);   // Special case: This TPF was already tested and determined unsupported, no reason to try it again
                                        tppSession.Dispose();
                                        tppSession = null;
                                        OnRecentParameterChanges(tagParameters);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The same index is valid in all three parallel lists because they
                            // were appended together.
                            int index = listLoadedTPFs.IndexOf(tagParameters.TpfName);
                            tppSession = listMyTppSessions[index];
                            uplinkReport = listLiveUplinkReports[index];
                            bool unitTestedSuccessfully = false;
                            foreach (string ctn in tppSession.ArgosUnits)
                            {
                                if (ctn == tagParameters.Ctn && tppSession.GetArgosUnitAttributes(ctn).DecimalId == tagParameters.DecimalId)
                                {
                                    unitTestedSuccessfully = true;
                                    break;
                                }
                            }
                            if (unitTestedSuccessfully)
                            {
                                mapDecimalIdToTppSession.Add(tagParameters.DecimalId, tppSession);
                                mapDecimalIdToLiveUplinkReport.Add(tagParameters.DecimalId, uplinkReport);
                                // The QFP decision is repeated from the stored resolution and
                                // range. The converter already exists if an earlier unit of this
                                // file needed it.
                                if (DataFormat.TransmitsQfpData(uplinkReport.ResoulutionAndRange))
                                    gpsProductDecimalIds.Add(tagParameters.DecimalId);
                                OnNewUnitSupported(tagParameters, uplinkReport.ResoulutionAndRange, tppSession.ModelType);
                            }
                            else
                            {
                                okToTest = false;
                                listOfUnsupportedUnits.Add(tagParameters.DecimalId);   // Special case: The TPF containing this unit was previously tested and determined unsupported, so this unit is also unsupported
                                OnRecentParameterChanges(tagParameters);
                            }
                        }
                    }
                    else
                    {
                        // A known unit reuses its cached session and report.
                        tppSession = mapDecimalIdToTppSession[item.DecimalId];
                        uplinkReport = mapDecimalIdToLiveUplinkReport[item.DecimalId];
                    }
                    // When okToTest is false the decode call is skipped, so a null tppSession is
                    // never used. A failed decode drops the message.
                    if (okToTest && tppSession.DecodeSingleMessage(item.PackedMessageRecord, item.DecimalId, out unpackedMessageRecord))
                    {
                        try
                        {
                            // ConvertData may rewrite unpackedMessageRecord in place through ref
                            // before it is turned into messages. The session's geofence test is
                            // passed in as a delegate.
                            if (this.qfpConverter != null && gpsProductDecimalIds.Contains(item.DecimalId))
                                this.qfpConverter.ConvertData(ref unpackedMessageRecord, item.Ctn, new GeofencePointTester(tppSession.TestGeofencePointIgnoreTimestamp), ProductFamily.IsUbloxGps(tppSession.ProductFamily));
                        }
                        catch (Exception)
                        {
                            // there should not be any exception, but if there is, it must not
                            // interrupt decoding of the live uplink message.
                        }
                        // One unpacked record can produce several LiveUplinkMessage objects.
                        IList<LiveUplinkMessage> liveUplinkMessages = uplinkReport.ConvertLiveUplinkMessage(item.DecimalId, item.Ctn, unpackedMessageRecord);
                        if (aborted)
                            break;
                        // Every message from this record gets the same payload text, and each one
                        // is posted separately.
                        for (int i = 0; i < liveUplinkMessages.Count; ++i)
                        {
                            // The bytes box shows the payload, field 8 of the packed record.
                            liveUplinkMessages[i].RawMessage = item.PackedMessageRecord.Split(',')[8];
                            OnMessageReceived(liveUplinkMessages[i]);
                        }
                    }
                }
            }
            // Cleanup
            listLiveUplinkReports.Clear();
            listLoadedTPFs.Clear();
            mapDecimalIdToLiveUplinkReport.Clear();
            mapDecimalIdToTppSession.Clear();
            // Each session appears once in listMyTppSessions even when several units share it, so
            // each is disposed once. A break out of the loop also reaches this cleanup.
            foreach (TppSession t in listMyTppSessions)
                t.Dispose();
            listMyTppSessions.Clear();
        }
        #endregion

        #region Qfp Conversion Init and Event
        /// <summary>
        /// Runs between Reset and Set, so AbortAsync cannot dispose the converter while it is being
        /// created. Once aborted is set, no converter is created.
        /// </summary>
        private void InitializeQfpConverter()
        {
            safeToAbort.Reset();
            if (!this.aborted)
                if (this.qfpConverter == null)
                    this.qfpConverter = new QfpConverter(this.positionLogFolder, this.processedQfpsFolder, this.ephemerisFolder, this.leapSecondLogFile, this.qfpClockDriftLogFile, true, Authorization.IsFactoryUser, null, new EphemerisDownloadFailure(OnDownloadEphemerisFailure));
            safeToAbort.Set();
        }

        /// <summary>
        /// Posts HandleEphemerisDownloadFailure with this decoder and the connectivity flag, at
        /// most once. The flag is set even when the post was skipped or threw. The method always
        /// returns true.
        /// </summary>
        private bool OnDownloadEphemerisFailure(QfpConverter qfpConverter, bool isConnectedToInternet, int recordsWithEphemeris, int recordsWithoutEphemeris)
        {
            if (this.HandleEphemerisDownloadFailure != null && !this.reportedEphemerisDownloadIssue)
            {
                safeToAbort.Reset();
                try
                {
                    if (!this.aborted)
                        this.sync.BeginInvoke(this.HandleEphemerisDownloadFailure, new object[] { this, isConnectedToInternet });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
                this.reportedEphemerisDownloadIssue = true;
            }
            return true;
        }
        #endregion

        #region Event Relays
        /// <summary>
        /// Like every relay here, it posts with BeginInvoke and does not wait for the handler,
        /// passing this decoder as the first argument. A null sync raises NullReferenceException,
        /// which is swallowed along with InvalidOperationException.
        /// </summary>
        private void OnMessageReceived(LiveUplinkMessage message)
        {
            if (HandleMessageReceived != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                        sync.BeginInvoke(HandleMessageReceived, new object[] { this, message });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }
        /// <summary>
        /// Receives the parameters, the resolution and range, and the model type of a unit that
        /// passed its check.
        /// </summary>
        private void OnNewUnitSupported(PttParameters p, string resAndRange, ProductModelType modelType)
        {
            if (HandleNewUnitSupported != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                            sync.BeginInvoke(HandleNewUnitSupported, new object[] { this, p, resAndRange, modelType});
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }
        /// <summary>
        /// Raised when creating a TppSession threw NotSupportedException.
        /// </summary>
        private void OnTppSessionLimitExceeded(PttParameters p)
        {
            if (HandleTppSessionLimitExceeded != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                        sync.BeginInvoke(HandleTppSessionLimitExceeded, new object[] { this, p });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }
        /// <summary>
        /// Raised when the parameter file failed to load or gave no resolution and range.
        /// </summary>
        private void OnTpfLoadFailure(PttParameters p)
        {
            if (HandleTpfLoadFailure != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                        sync.BeginInvoke(HandleTpfLoadFailure, new object[] { this, p });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }
        /// <summary>
        /// Raised when File.Exists returns false for the unit's parameter file.
        /// </summary>
        private void OnMissingTpf(PttParameters p)
        {
            if (HandleTpfMissing != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                        sync.BeginInvoke(HandleTpfMissing, new object[] { this, p });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }                
        }
        /// <summary>
        /// Raised when the unit is not listed in its parameter file with a matching Ctn and
        /// DecimalId.
        /// </summary>
        private void OnRecentParameterChanges(PttParameters p)
        {
            if (HandleRecentParameterChanges != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                        sync.BeginInvoke(HandleRecentParameterChanges, new object[] { this, p });
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }                
        }

        // Public Events
        public LiveUplinkMessageReceived HandleMessageReceived;
        /// <summary>
        /// These are delegate fields, not events. They are read on the worker thread, so assign
        /// them before Start.
        /// </summary>
        public LiveUplinkReceiverNewUnitSupported HandleNewUnitSupported;
        public LiveUplinkReceiverUnitStatus HandleTppSessionLimitExceeded;
        public LiveUplinkReceiverUnitStatus HandleTpfLoadFailure;
        public LiveUplinkReceiverUnitStatus HandleTpfMissing;
        public LiveUplinkReceiverRecentParameterChanges HandleRecentParameterChanges;
        public InternetDownloadFailureHandler HandleEphemerisDownloadFailure;
        #endregion

        #region Cleanup When Form (Owning) Closes
        /// <summary>
        /// Sets aborted, wakes the worker if it is waiting on an empty queue, then blocks until no
        /// guarded section is running. It does not join the thread; the worker finishes its current
        /// step, exits at its next aborted check and disposes its sessions.
        /// </summary>
        public void AbortAsync()
        {
            aborted = true;
            lock (syncMessageQueue)
            {
                if (syncMessageQueue.Count == 0 )
                    Monitor.Pulse(syncMessageQueue);
            }
            safeToAbort.WaitOne();
            // After the wait, the worker can no longer be creating the converter, and it will not
            // create one afterwards.
            if (this.qfpConverter != null)
            {
                try
                {
                    this.qfpConverter.Dispose();
                    this.qfpConverter = null;
                }
                catch (Exception) { }  // LiveUplinkDecoder and ProcessQfp managed code are in different libraries, so need to just catch all exceptions.
            }
        }
        /// <summary>
        /// There is no finalizer, so only an explicit Dispose reaches AbortAsync.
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
