using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Zennetia.Tpp;
using Zennetia.Utils;

namespace Zennetia.Sst
{
    /// <summary>
    /// A session with an SST unit through the local modem, over the engine's pass-through calls:
    /// each request is one packet, its first byte a <see cref="PacketType"/>, and so is each answer.
    /// The calls block; the handlers run on the calling thread.
    /// </summary>
    public class SstCommunicator : IDisposable
    {
        private const int ResponseTimeout = 5000;
        private const int ChunkSize = 1032;
        private const int WriteChunkSize = 512;
        private static int sessionCount;
        protected readonly string sessionName;
        protected bool connected;
        private bool disposed;
        private SstPhaseType allPhases;

        public CommunicationErrorHandler HandleCommunicationError;
        public ProgressHandler HandleProgress;
        public FileIOErrorHandler HandleFileIOError;
        public SignalStrengthHandler HandleSignalStrength;
        public PacketReceivedHandler HandlePacketReceived;
        public InvalidBytesHandler HandleInvalidBytes;

        /// <summary>
        /// Starts the local modem. NotSupportedException when the engine has no room for another session.
        /// </summary>
        public SstCommunicator(string destination, string password)
        {
            Destination = destination;
            Password = password ?? string.Empty;
            sessionName = string.Format(CultureInfo.InvariantCulture, "SST-{0}-{1}", Process.GetCurrentProcess().Id, Interlocked.Increment(ref sessionCount));
            if (TppHelper.CreateSession(sessionName) != 0 || TppHelper.SstPassthroughStart(sessionName) != 0)
            {
                throw new NotSupportedException("The SST modem cannot be started.");
            }
        }

        /// <summary>
        /// The CTN of the unit to reach.
        /// </summary>
        public string Destination { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Reaches the unit and logs in with the password.
        /// </summary>
        public SstCommResult ConnectToUnit()
        {
            connected = false;
            byte[] answer;
            SstCommResult result = Send(PacketType.Connect, Encoding.ASCII.GetBytes(Destination + "," + Password), out answer);
            if (result == SstCommResult.NoResponse) return SstCommResult.ConnectFailedUnitNotFound;
            if (result != SstCommResult.Success) return result;
            if (answer[0] == (byte)PacketType.CommandRejected) return SstCommResult.ConnectFailedInvalidPassword;
            if (answer[0] != (byte)PacketType.LinkLevel1Status || answer.Length < 2) return SstCommResult.ConnectFailedParameterError;
            connected = true;
            ReportSignal(answer[1]);
            return SstCommResult.Success;
        }

        /// <summary>
        /// The unit's battery voltage and the link's signal strength.
        /// </summary>
        public SstCommResult GetSystemStatus(out double batteryVoltage)
        {
            batteryVoltage = 0;
            byte[] answer;
            SstCommResult result = Request(PacketType.ReadSystemInfo, new byte[0], PacketType.SystemInfoAvailable, 4, out answer);
            if (result != SstCommResult.Success) return result;
            batteryVoltage = SstDataConverter.BigEndian.ConvertBytesToUInt16(answer, 1) / 1000.0;
            ReportSignal(answer[3]);
            return SstCommResult.Success;
        }

        /// <summary>
        /// Reads a test file of the given size from the unit, or writes one to it, and keeps it as
        /// testFile.
        /// </summary>
        public SstCommResult StartFileTestPhase(int size, bool write, string testFile)
        {
            byte[] data = new byte[size];
            for (int i = 0; i < size; i++) data[i] = (byte)i;
            SstCommResult result = write ? WriteFile("test", data, SstPhaseType.TestFileWrite)
                                         : ReadFile("test," + size.ToString(CultureInfo.InvariantCulture), SstPhaseType.TestFile, out data);
            return result == SstCommResult.Success ? SaveFile(testFile, data) : result;
        }

        /// <summary>
        /// Downloads the unit's parameters, the datalog entries asked for and, if asked, its event
        /// log, and writes them as an SST file (.tsf).
        /// </summary>
        /// <param name="dataRange">the datalog entries: null for none, "" for all, "unreported" for
        /// those not yet reported, or "from,to" for those of that time range (Unix seconds).</param>
        public SstCommResult DownloadOrAcquireData(string tsfFile, string dataRange, bool downloadSystemEvents)
        {
            byte[] parameters, datalog = new byte[0], events = new byte[0];
            SstCommResult result = ReadFile("parameters", SstPhaseType.DownloadConversionParameters, out parameters);
            if (result == SstCommResult.Success && dataRange != null) result = ReadFile(dataRange.Length == 0 ? "datalog" : "datalog," + dataRange, SstPhaseType.DownloadData, out datalog);
            if (result == SstCommResult.Success && downloadSystemEvents) result = ReadFile("events", SstPhaseType.DownloadSystemEvents, out events);
            if (result != SstCommResult.Success) return result;

            StringBuilder tsf = new StringBuilder("ZTSF 1\n");
            foreach (string line in Encoding.UTF8.GetString(parameters).Split('\n'))
            {
                if (line.Trim().Length > 0) tsf.Append("P ").Append(line.TrimEnd('\r')).Append('\n');
            }
            foreach (uGPSI20Page page in uGPSI20Page.BytesToPages(uGPSI20Page.uGPSI20PageType.Datalog, datalog)) tsf.Append(page).Append('\n');
            foreach (uGPSI20Page page in uGPSI20Page.BytesToPages(uGPSI20Page.uGPSI20PageType.Eventlog, events)) tsf.Append(page).Append('\n');
            return SaveFile(tsfFile, Encoding.UTF8.GetBytes(tsf.ToString()));
        }

        /// <summary>
        /// Has the unit acquire a GPS fix now. The fix is its time (Unix seconds), latitude,
        /// longitude, altitude, horizontal error and PDOP, or null when the unit got none.
        /// </summary>
        public SstCommResult AcquireGpsFix(out double[] fix)
        {
            fix = null;
            string answer;
            SstCommResult result = ClientRequest(uGPSI20MessageType.AcquireNewGps, string.Empty, uGPSI20MessageType.CommandAccepted, SstPhaseType.AcquireGPSFix, out answer);
            if (result == SstCommResult.Success && answer != null) fix = Array.ConvertAll(answer.Split(','), value => double.Parse(value, CultureInfo.InvariantCulture));
            return result;
        }

        /// <summary>
        /// Sets the unit's blackout period (Unix seconds; an end of 0 takes the unit's default
        /// duration, an end equal to the start cancels it) and gives the period the unit set.
        /// </summary>
        public SstCommResult SetBlackoutPeriod(uint start, uint end, out uint setStart, out uint setEnd)
        {
            setStart = setEnd = 0;
            string answer;
            uint now = UnixTime.ConvertDateTimeEx(DateTime.UtcNow);
            SstCommResult result = ClientRequest(uGPSI20MessageType.SetBlackoutPeriod, string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", start, end, now), uGPSI20MessageType.BlackoutSetResults, SstPhaseType.None, out answer);
            if (result == SstCommResult.Success && answer == null) result = SstCommResult.InvalidResponse;
            if (result != SstCommResult.Success) return result;
            string[] period = answer.Split(',');
            setStart = uint.Parse(period[0], CultureInfo.InvariantCulture);
            setEnd = uint.Parse(period[1], CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Downloads the unit's current parameters into tpfFile, or uploads tpfFile to the unit.
        /// </summary>
        public SstCommResult TransferParameters(string tpfFile, bool upload)
        {
            byte[] data;
            if (!upload)
            {
                SstCommResult result = ReadFile("parameters", SstPhaseType.DownloadCurrentParameters, out data);
                return result == SstCommResult.Success ? SaveFile(tpfFile, data) : result;
            }
            try
            {
                data = File.ReadAllBytes(tpfFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                if (HandleFileIOError != null) HandleFileIOError(this, tpfFile);
                return SstCommResult.FileIOError;
            }
            return WriteFile("parameters", data, SstPhaseType.UploadParameters);
        }

        /// <summary>
        /// Writes the packets of the session as a Link Debug Report.
        /// </summary>
        public bool DumpPacketLog(string file)
        {
            return TppHelper.SstDump901PacketLog(sessionName, file) == 0;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            byte[] answer;
            if (connected) Send(PacketType.Disconnect, new byte[0], out answer);
            TppHelper.SstPassthroughStop(sessionName);
            TppHelper.DestroySession(sessionName);
        }

        private SstCommResult ReadFile(string name, SstPhaseType phase, out byte[] data)
        {
            data = null;
            allPhases |= phase;
            byte[] answer;
            SstCommResult result = Request(PacketType.ReadFile, Encoding.ASCII.GetBytes(name), PacketType.FileSizeAvailable, 5, out answer);
            if (result != SstCommResult.Success) return result;
            int total = (SstDataConverter.BigEndian.ConvertBytesToUInt16(answer, 1) << 16) | SstDataConverter.BigEndian.ConvertBytesToUInt16(answer, 3);
            List<byte> bytes = new List<byte>(total);
            Stopwatch time = Stopwatch.StartNew();
            while (bytes.Count < total)
            {
                int count = Math.Min(ChunkSize, total - bytes.Count);
                byte[] request = { (byte)(bytes.Count >> 24), (byte)(bytes.Count >> 16), (byte)(bytes.Count >> 8), (byte)bytes.Count, (byte)(count >> 8), (byte)count };
                result = Request(PacketType.ReadFileData, request, PacketType.FileDataAvailable, count + 1, out answer);
                if (result != SstCommResult.Success) return result;
                for (int i = 1; i <= count; i++) bytes.Add(answer[i]);
                ReportProgress(phase, bytes.Count, total, time);
            }
            data = bytes.ToArray();
            return SstCommResult.Success;
        }

        private SstCommResult WriteFile(string name, byte[] data, SstPhaseType phase)
        {
            allPhases |= phase;
            byte[] answer;
            SstCommResult result = Request(PacketType.WriteFile, Encoding.ASCII.GetBytes(name + "," + data.Length.ToString(CultureInfo.InvariantCulture)), PacketType.WriteBufferReady, 1, out answer);
            Stopwatch time = Stopwatch.StartNew();
            for (int sent = 0; result == SstCommResult.Success && sent < data.Length;)
            {
                int count = Math.Min(WriteChunkSize, data.Length - sent);
                byte[] request = new byte[4 + count];
                request[0] = (byte)(sent >> 24); request[1] = (byte)(sent >> 16); request[2] = (byte)(sent >> 8); request[3] = (byte)sent;
                Array.Copy(data, sent, request, 4, count);
                sent += count;
                result = Request(PacketType.WriteFileData, request, sent < data.Length ? PacketType.CommandAcknowledged : PacketType.FileTransferComplete, 1, out answer);
                if (result == SstCommResult.Success) ReportProgress(phase, sent, data.Length, time);
            }
            return result;
        }

        /// <summary>
        /// A message to the unit's application; the text of its answer, or null when the answer is
        /// not of the type expected (the unit refused).
        /// </summary>
        private SstCommResult ClientRequest(uGPSI20MessageType type, string text, uGPSI20MessageType expected, SstPhaseType phase, out string answerText)
        {
            answerText = null;
            allPhases |= phase;
            byte[] answer;
            byte[] request = Encoding.ASCII.GetBytes(" " + text);
            request[0] = (byte)type;
            SstCommResult result = Request(PacketType.ClientRequest, request, PacketType.ServerResponse, 2, out answer);
            if (result == SstCommResult.Success && answer[1] == (byte)expected) answerText = Encoding.ASCII.GetString(answer, 2, answer.Length - 2);
            return result;
        }

        private void ReportProgress(SstPhaseType phase, int bytes, int total, Stopwatch time)
        {
            double seconds = Math.Max(time.Elapsed.TotalSeconds, 0.001);
            double kbps = bytes * 8 / seconds / 1000;
            if (HandleProgress != null) HandleProgress(this, phase, allPhases, bytes, total, kbps, bytes * 100 / total, (int)((total - bytes) * 8 / 1000 / kbps), SstTimeRemainingType.EqualTo);
        }

        private SstCommResult SaveFile(string file, byte[] data)
        {
            try
            {
                File.WriteAllBytes(file, data);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                if (HandleFileIOError != null) HandleFileIOError(this, file);
                return SstCommResult.FileIOError;
            }
            return SstCommResult.Success;
        }

        /// <summary>
        /// Sends a request of an open session and checks the answer's type and length.
        /// </summary>
        protected SstCommResult Request(PacketType type, byte[] payload, PacketType expected, int length, out byte[] answer)
        {
            answer = null;
            if (!connected) return SstCommResult.NotConnected;
            SstCommResult result = Send(type, payload, out answer);
            if (result == SstCommResult.Success && (answer[0] != (byte)expected || answer.Length < length)) result = SstCommResult.InvalidResponse;
            if (result != SstCommResult.Success && HandleCommunicationError != null)
            {
                HandleCommunicationError(this, result, result == SstCommResult.NoResponse ? TppHelper.GetLastError(sessionName) : "The unit refused " + type + ".");
            }
            if (result == SstCommResult.NoResponse) connected = false;
            return result;
        }

        protected SstCommResult Send(PacketType type, byte[] payload, out byte[] answer)
        {
            answer = null;
            string response;
            string message = ((byte)type).ToString("X2", CultureInfo.InvariantCulture) + BitConverter.ToString(payload).Replace("-", string.Empty);
            if (TppHelper.SstPassthroughForward(sessionName, message, ResponseTimeout, out response) != 0) return SstCommResult.NoResponse;
            try
            {
                if (response.Length == 0 || response.Length % 2 != 0) throw new FormatException();
                answer = new byte[response.Length / 2];
                for (int i = 0; i < answer.Length; i++) answer[i] = Convert.ToByte(response.Substring(2 * i, 2), 16);
            }
            catch (FormatException)
            {
                answer = null;
                if (HandleInvalidBytes != null) HandleInvalidBytes(this, new InvalidBytesEventArgs(response));
                return SstCommResult.InvalidResponse;
            }
            if (HandlePacketReceived != null) HandlePacketReceived(this, new PacketEventArgs(answer));
            return SstCommResult.Success;
        }

        private void ReportSignal(byte rssi)
        {
            if (HandleSignalStrength != null) HandleSignalStrength(this, rssi / 2.0 - 120, rssi);
        }
    }
}
