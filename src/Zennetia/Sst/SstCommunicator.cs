using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Zennetia.Tpp;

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
        private static int sessionCount;
        protected readonly string sessionName;
        protected bool connected;
        private bool disposed;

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
        /// Downloads the unit's parameters, its datalog and, if asked, its event log, and writes them
        /// as an SST file (.tsf).
        /// </summary>
        public SstCommResult DownloadOrAcquireData(string tsfFile, bool downloadSystemEvents)
        {
            SstPhaseType allPhases = SstPhaseType.DownloadCurrentParameters | SstPhaseType.DownloadData | (downloadSystemEvents ? SstPhaseType.DownloadSystemEvents : SstPhaseType.None);
            byte[] parameters, datalog, events = new byte[0];
            SstCommResult result = ReadFile("parameters", SstPhaseType.DownloadCurrentParameters, allPhases, out parameters);
            if (result == SstCommResult.Success) result = ReadFile("datalog", SstPhaseType.DownloadData, allPhases, out datalog);
            else datalog = null;
            if (result == SstCommResult.Success && downloadSystemEvents) result = ReadFile("events", SstPhaseType.DownloadSystemEvents, allPhases, out events);
            if (result != SstCommResult.Success) return result;

            StringBuilder tsf = new StringBuilder("ZTSF 1\n");
            foreach (string line in Encoding.UTF8.GetString(parameters).Split('\n'))
            {
                if (line.Trim().Length > 0) tsf.Append("P ").Append(line.TrimEnd('\r')).Append('\n');
            }
            foreach (uGPSI20Page page in uGPSI20Page.BytesToPages(uGPSI20Page.uGPSI20PageType.Datalog, datalog)) tsf.Append(page).Append('\n');
            foreach (uGPSI20Page page in uGPSI20Page.BytesToPages(uGPSI20Page.uGPSI20PageType.Eventlog, events)) tsf.Append(page).Append('\n');
            try
            {
                File.WriteAllText(tsfFile, tsf.ToString());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                if (HandleFileIOError != null) HandleFileIOError(this, tsfFile);
                return SstCommResult.FileIOError;
            }
            return SstCommResult.Success;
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

        private SstCommResult ReadFile(string name, SstPhaseType phase, SstPhaseType allPhases, out byte[] data)
        {
            data = null;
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
                double seconds = Math.Max(time.Elapsed.TotalSeconds, 0.001);
                double kbps = bytes.Count * 8 / seconds / 1000;
                if (HandleProgress != null) HandleProgress(this, phase, allPhases, bytes.Count, total, kbps, bytes.Count * 100 / total, (int)((total - bytes.Count) * 8 / 1000 / kbps), SstTimeRemainingType.EqualTo);
            }
            data = bytes.ToArray();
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
