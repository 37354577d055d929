using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Zennetia.Tdc;
using Zennetia.Utils;

namespace Zennetia.Tpp
{
    /// <summary>
    /// One session of the conversion engine (tpp.dll): a parameter file or programming info loaded
    /// into it, the decoding done with it, and the commands sent through it to a unit. Failed
    /// calls leave their reason in GetLastError.
    /// </summary>
    public class TppSession : IDisposable
    {
        private static int sessionCount;
        private readonly string sessionName;
        private bool disposed;

        /// <summary>
        /// Whether the engine did what was asked.
        /// </summary>
        public enum TppError
        {
            OK,
            Failed
        }

        public enum ResultCode
        {
            Success,
            Failure
        }

        /// <summary>
        /// The unit that answers when transmitter logging is switched on.
        /// </summary>
        public struct TxLoggingInfo
        {
            public string model;
            public string ctn;
            public uint esn;
        }

        public struct GlobalstarLoggingInfo
        {
            public string model;
            public string ctn;
            public uint esn;
        }

        /// <summary>
        /// An Argos transmitter that the loaded parameter file programs.
        /// </summary>
        public class ArgosUnitAttributes
        {
            public string Ctn { get; internal set; }

            public string DecimalId { get; internal set; }

            public string HexId { get; internal set; }

            public DateTime ParameterTimestamp { get; internal set; }
        }

        /// <summary>
        /// Opens an engine session. NotSupportedException when the engine has no room for another.
        /// </summary>
        public TppSession()
        {
            sessionName = string.Format(CultureInfo.InvariantCulture, "TDC-{0}-{1}", System.Diagnostics.Process.GetCurrentProcess().Id, Interlocked.Increment(ref sessionCount));
            if (TppHelper.CreateSession(sessionName) != 0)
            {
                throw new NotSupportedException("The conversion engine cannot open another session.");
            }
        }

        ~TppSession()
        {
            Dispose(false);
        }

        /// <summary>
        /// The engine's version number.
        /// </summary>
        public static int DllSecoVersion
        {
            get { return TppHelper.GetSecoNumber(); }
        }

        public static DateTime DllModifiedTime
        {
            get { return TppHelper.GetLastWriteTime(); }
        }

        /// <summary>
        /// The parameter file loaded last, or null.
        /// </summary>
        public FileInfo CurrentFileInfo { get; private set; }

        public string Model
        {
            get { return GetObject("model"); }
        }

        /// <summary>
        /// The CTN the loaded parameters program (Globalstar, Iridium).
        /// </summary>
        public string Ctn
        {
            get { return GetObject("ctn"); }
        }

        public string ProductFamily
        {
            get
            {
                string family;
                return TppHelper.GetFamilyName(sessionName, out family) == 0 ? family : string.Empty;
            }
        }

        public ProductModelType ModelType
        {
            get
            {
                uint typeCode;
                return TppHelper.GetModelType(sessionName, out typeCode) == 0 ? (ProductModelType)typeCode : ProductModelType.Unknown;
            }
        }

        /// <summary>
        /// The CTNs of the Argos transmitters the parameter file programs.
        /// </summary>
        public IEnumerable<string> ArgosUnits
        {
            get
            {
                foreach (ArgosUnitAttributes unit in AllArgosUnits())
                {
                    yield return unit.Ctn;
                }
            }
        }

        public string GetLastError()
        {
            return TppHelper.GetLastError(sessionName);
        }

        public bool LoadParameterFile(string fileName)
        {
            CurrentFileInfo = null;
            if (TppHelper.ReadParameterFile(sessionName, fileName) != 0)
            {
                return false;
            }
            CurrentFileInfo = new FileInfo(fileName);
            return true;
        }

        /// <summary>
        /// The Argos transmitter with the CTN, or null.
        /// </summary>
        public ArgosUnitAttributes GetArgosUnitAttributes(string ctn)
        {
            return AllArgosUnits().Find(unit => unit.Ctn == ctn);
        }

        /// <summary>
        /// The Argos transmitter with the decimal ID, or null.
        /// </summary>
        public ArgosUnitAttributes FindArgosUnitAttributes(string decimalId)
        {
            return AllArgosUnits().Find(unit => unit.DecimalId == decimalId);
        }

        public bool GetArgosResolutionAndRange(out string resolutionAndRange)
        {
            return TppHelper.GetArgosResolutionAndRange(sessionName, out resolutionAndRange) == 0;
        }

        public bool GetGlobalstarResolutionAndRange(out string resolutionAndRange)
        {
            return TppHelper.GetGlobalstarResolutionAndRange(sessionName, out resolutionAndRange) == 0;
        }

        public bool GetIridiumResolutionAndRange(out string resolutionAndRange)
        {
            return TppHelper.GetIridiumResolutionAndRange(sessionName, out resolutionAndRange) == 0;
        }

        /// <summary>
        /// The resolution and range of a datalog, from its own parameters or the loaded parameter
        /// file.
        /// </summary>
        public bool GetDatalogResolutionAndRange(bool useManuallyLoadedParameters, string datalogFile, out string resolutionAndRange)
        {
            return TppHelper.GetDatalogResolutionAndRange(sessionName, useManuallyLoadedParameters, datalogFile, out resolutionAndRange) == 0;
        }

        /// <summary>
        /// Decodes a datalog or SST file into a file of the record lines the reports read, with the
        /// file's own parameters, which the session then holds, or the loaded parameter file.
        /// </summary>
        public bool DecodeDatalog(bool useManuallyLoadedParameters, string datalogFile, string decodedFile, TppProgressReporter progressUpdater)
        {
            byte geofencesInDatalog;
            return TppHelper.DecodePackedDatalogFile(sessionName, useManuallyLoadedParameters, datalogFile, decodedFile, out geofencesInDatalog, progressUpdater) == 0;
        }

        /// <summary>
        /// The next on period, Unix seconds, of a transmitter schedule of the loaded parameters
        /// that ends after the earliest time.
        /// </summary>
        public bool GetNextOnTime(string scheduleName, uint earliestTime, out uint startTime, out uint endTime)
        {
            return TppHelper.GetNextOnTimeForTransmitter(sessionName, scheduleName, earliestTime, out startTime, out endTime) == 0;
        }

        /// <summary>
        /// Decodes one packed message record into the record lines the reports read.
        /// </summary>
        public bool DecodeSingleMessage(string packedMessageRecord, string decimalId, out string unpackedMessageRecord)
        {
            return DecodePackedMessageRecords(packedMessageRecord, out unpackedMessageRecord);
        }

        public bool DecodeGlobalstarData(string packedMessageRecords, out string decodedRecords)
        {
            return DecodePackedMessageRecords(packedMessageRecords, out decodedRecords);
        }

        /// <summary>
        /// Decodes packed message records, one a line, into the record lines the reports read;
        /// other lines pass as they are.
        /// </summary>
        public bool DecodePackedMessageRecords(string packedMessageRecords, out string decodedRecords)
        {
            decodedRecords = packedMessageRecords;
            if (TppHelper.DecodePackedMessageRecords(sessionName, ref decodedRecords, null) != 0)
            {
                decodedRecords = string.Empty;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The key, hex bytes, that decrypts the payloads decoded next; "" for none.
        /// </summary>
        public bool SetEncryptionKey(string key)
        {
            return TppHelper.SetObjectValue(sessionName, "encryptionKey", key) == 0;
        }

        public bool LoadGlobalstarInfo(string model, string ctn, string esn, string globalstarFirmwareVersion, string gpsFirmwareVersion, string firmwareVersion, ushort protocolVersion, string parameterBytesBase64, string factoryParameterBytesBase64)
        {
            return TppHelper.LoadGlobalstarProgrammingInfo(sessionName, model, ctn, esn, globalstarFirmwareVersion, gpsFirmwareVersion, firmwareVersion, protocolVersion, parameterBytesBase64, factoryParameterBytesBase64) == 0;
        }

        public bool LoadIridiumInfo(string model, string ctn, string imei, string iridiumFirmwareVersion, string gpsFirmwareVersion, string firmwareVersion, ushort protocolVersion, string parameterBytesBase64, string factoryParameterBytesBase64)
        {
            return TppHelper.LoadIridiumProgrammingInfo(sessionName, model, ctn, imei, iridiumFirmwareVersion, gpsFirmwareVersion, firmwareVersion, protocolVersion, parameterBytesBase64, factoryParameterBytesBase64) == 0;
        }

        /// <summary>
        /// Whether the model is one only the factory uses.
        /// </summary>
        public bool IsFactoryModel(string model)
        {
            string value;
            return TppHelper.GetParameterForModel(sessionName, model, "factoryModel", out value) == 0 && value == "1";
        }

        /// <summary>
        /// Which priority-message workaround the unit's firmware needs; negative when not known.
        /// </summary>
        public int GetIridiumMortalityType(string ctn)
        {
            return TppHelper.GetIridiumPriorityBugType(sessionName, ctn);
        }

        /// <summary>
        /// Writes the loaded parameters to a parameter file.
        /// </summary>
        public bool WriteParameters(string fileName)
        {
            return TppHelper.WriteParameterFile(sessionName, fileName) == 0;
        }

        /// <summary>
        /// Sets the clock of the unit on the port to the PC's.
        /// </summary>
        public bool SendTime(string port)
        {
            return SetPort(port) && TppHelper.SendTime(sessionName) == 0;
        }

        /// <summary>
        /// Chooses the port of the unit the next commands go to.
        /// </summary>
        public bool SetPort(string port)
        {
            return TppHelper.SetPort(sessionName, port) == 0;
        }

        /// <summary>
        /// Asks the unit its model.
        /// </summary>
        public bool RetrieveModelName(out string modelName)
        {
            return TppHelper.RetrieveModelName(sessionName, out modelName) == 0;
        }

        /// <summary>
        /// Loads the unit's parameters into the session, as a parameter file would be.
        /// </summary>
        public bool RetrieveParameters(TppProgressReporter progressUpdater)
        {
            CurrentFileInfo = null;
            return TppHelper.RetrieveParameters(sessionName, progressUpdater) == 0;
        }

        /// <summary>
        /// The PC's and the unit's clocks, Unix seconds.
        /// </summary>
        public bool RetrieveTime(out uint pcTime, out uint unitTime)
        {
            return TppHelper.RetrieveTime(sessionName, out pcTime, out unitTime) == 0;
        }

        /// <summary>
        /// The unit's log memory: page size, the data and event regions, and how far each is
        /// written.
        /// </summary>
        public bool RetrieveLogMemoryInformation(out int pageSize, out int startOfData, out int endOfData, out int startOfEventLog, out int endOfEventLog,
            out int dataPosition, out int eventPosition)
        {
            return TppHelper.RetrieveLogMemoryInformation(sessionName, out pageSize, out startOfData, out endOfData, out startOfEventLog, out endOfEventLog,
                out dataPosition, out eventPosition) == 0;
        }

        /// <summary>
        /// Downloads the unit's log memory into a datalog file; completed is false when some of it
        /// could not be read.
        /// </summary>
        public bool RetrieveDatalog(string fileName, DatalogSize size, int startAddress, int endAddress, out bool completed, TppProgressReporter progressUpdater)
        {
            byte completedFlag;
            bool ok = TppHelper.RetrieveDatalog(sessionName, fileName, (TppHelper.DatalogDownloadType)size, startAddress, endAddress, out completedFlag, progressUpdater) == 0;
            completed = completedFlag != 0;
            return ok;
        }

        public bool EraseDatalog(LogMemoryType memoryType, TppProgressReporter progressUpdater)
        {
            return TppHelper.EraseDatalog(sessionName, (TppHelper.DatalogEraseType)memoryType, progressUpdater) == 0;
        }

        /// <summary>
        /// Whether the erased log memory now holds nothing.
        /// </summary>
        public bool CheckEraseResult(LogMemoryType memoryType)
        {
            return TppHelper.CheckEraseResult(sessionName, (TppHelper.DatalogEraseType)memoryType) == 0;
        }

        /// <summary>
        /// 0 when the unit answers and senses a magnet, 3 when it answers without one; any other
        /// value when it does not answer.
        /// </summary>
        public int CheckConnectionToUnit()
        {
            return TppHelper.CheckConnectionToUnit(sessionName);
        }

        /// <summary>
        /// The geofences of the parameter file that hold the point, whatever their schedule.
        /// </summary>
        public bool TestGeofencePointIgnoreTimestamp(double latitude, double longitude, out int numberOfFences, out string fenceList)
        {
            numberOfFences = 0;
            fenceList = string.Empty;
            return TppHelper.InitializeGeofenceTester(sessionName) == 0 &&
                TppHelper.TestGeofencePoint(sessionName, latitude, longitude, out numberOfFences, out fenceList) == 0;
        }

        /// <summary>
        /// Switches on the logging of the unit on the port and says which unit it is.
        /// </summary>
        public TppError EnableTxLogging(string port, out TxLoggingInfo info)
        {
            info = new TxLoggingInfo();
            return SwitchLogging(port, "txLogging", true, out info.model, out info.ctn, out info.esn) ? TppError.OK : TppError.Failed;
        }

        public TppError DisableTxLogging(string port)
        {
            string model, ctn;
            uint esn;
            return SwitchLogging(port, "txLogging", false, out model, out ctn, out esn) ? TppError.OK : TppError.Failed;
        }

        public ResultCode EnableGlobalstarLogging(string port, out GlobalstarLoggingInfo info)
        {
            info = new GlobalstarLoggingInfo();
            return SwitchLogging(port, "globalstarLogging", true, out info.model, out info.ctn, out info.esn) ? ResultCode.Success : ResultCode.Failure;
        }

        public ResultCode DisableGlobalstarLogging(string port)
        {
            string model, ctn;
            uint esn;
            return SwitchLogging(port, "globalstarLogging", false, out model, out ctn, out esn) ? ResultCode.Success : ResultCode.Failure;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                TppHelper.DestroySession(sessionName);
                disposed = true;
            }
        }

        internal string GetObject(string objectName)
        {
            string value;
            return TppHelper.GetObjectValue(sessionName, objectName, out value) == 0 ? value : string.Empty;
        }

        private List<ArgosUnitAttributes> AllArgosUnits()
        {
            List<ArgosUnitAttributes> units = new List<ArgosUnitAttributes>();
            uint parameterTime;
            DateTime timestamp = uint.TryParse(GetObject("parameterTime"), NumberStyles.None, CultureInfo.InvariantCulture, out parameterTime)
                ? UnixTime.ConvertUnixTimeEx(parameterTime) : DateTime.MinValue;
            foreach (string unit in GetObject("argosUnits").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = unit.Split(',');
                int hexId;
                TppHelper.ConvertDecimalArgosIdToHex(int.Parse(parts[1], CultureInfo.InvariantCulture), out hexId);
                units.Add(new ArgosUnitAttributes { Ctn = parts[0], DecimalId = parts[1], HexId = hexId.ToString("X7", CultureInfo.InvariantCulture), ParameterTimestamp = timestamp });
            }
            return units;
        }

        /// <summary>
        /// Opens the port to the unit, sets the logging object on or off, and reads which unit it
        /// is; the port is left free for the logger.
        /// </summary>
        private bool SwitchLogging(string port, string loggingObject, bool on, out string model, out string ctn, out uint esn)
        {
            model = ctn = string.Empty;
            esn = 0;
            string esnText = string.Empty;
            bool ok = TppHelper.SetPort(sessionName, port) == 0 && TppHelper.PortOpenStart(sessionName) == 0 &&
                TppHelper.PortOpenSetObjectValue(sessionName, loggingObject, on ? "1" : "0", 1) == 0 &&
                TppHelper.PortOpenGetObjectValue(sessionName, "model", out model, 1) == 0 &&
                TppHelper.PortOpenGetObjectValue(sessionName, "ctn", out ctn, 1) == 0 &&
                TppHelper.PortOpenGetObjectValue(sessionName, "esn", out esnText, 0) == 0;
            TppHelper.PortOpenStop(sessionName);
            uint.TryParse(esnText, NumberStyles.None, CultureInfo.InvariantCulture, out esn);
            return ok;
        }
    }
}
