/*
 * Starts a local Python web-service process on a free port with one account file, syncs the
 * Globalstar and Iridium data managers from it, and checks the transmitter summaries they build.
 * The constructor writes the account JSON from the Account and Job templates, waits until the port
 * accepts connections and points AppSettings.ZennetiaWebSyncUrl at it. Dispose kills the process.
 * Sync calls a manager's sync and waits for a newer attempt time with an empty status. Conversion
 * then runs without an authorization code and is expected to stop at the licence check. The last
 * test writes a parameter file from synced programming history and reloads it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Zennetia.Tdc.Reports;
using Zennetia.Tpp;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The Recon and IridiumNew tabs' data managers as the main window joins them, syncing from the
    /// web-services stand-in started on a free port.
    /// </summary>
    public class ZennetiaWebTests : IDisposable
    {
        // Globalstar: format 2 (mortality, fix) and format 3 (low voltage, trap) status messages.
        // Iridium: a GPS fix (type 1) and a status message (type 2) with mortality set.
        private const string Tpf = "ZTPF 1\nmodel=TIR-1\nproductType=2\nresolution=latitudes,-90,90,0.01\nresolution=longitudes,-180,180,0.01\n" +
            "message=gpsRecord,23,0,4,1\nfield=12,5,32,1,0\nfield=13,37,17,0.01,-90\nfield=14,54,18,0.01,-180\n" +
            "message=unpackedMessageRecord,23,0,4,2\nfield=11,4,1,1,0\nfield=12,5,1,1,0\nfield=13,6,1,1,0\nfield=22,7,1,1,0\n";
        /// <summary>
        /// Doubled braces stay literal braces after string.Format. {0} to {3} take the four job
        /// objects, two Globalstar and two Iridium. The passing tests use this password through
        /// Alice("secret").
        /// </summary>
        private const string Account = @"{{""password"": ""secret"",
 ""globalstar"": {{""messages"": [[1, ""0-1234567"", 1704067283, ""3816C1319999813980""], [2, ""0-7654321"", 1704067300, ""600000000000000000""]],
  ""transmitters"": [{0}, {1}]}},
 ""iridium"": {{""messages"": [[1, ""300234010000001"", 1715953509, ""1B2A9F89E0D32028CE""], [2, ""300234010000002"", 1715953600, ""2400""]],
  ""transmitters"": [{2}, {3}]}}}}";
        /// <summary>
        /// {3} and {4} give the identifier key and value, Esn for Globalstar and Imei for Iridium.
        /// {5} and {6} give a per-service key, Format or ProgrammingSource, with its value. {7} is
        /// the parameter file in Base64.
        /// </summary>
        private const string Job = @"{{""AccessId"": 1, ""TransmitterId"": {0}, ""UpdateTime"": ""2024-01-02 03:04:05"", ""Model"": ""{1}"", ""Ctn"": ""{2}"", ""{3}"": ""{4}"",
  ""VhfFrequency"": 150123000, ""TPPProgrammingTime"": 1700000000, ""ProtocolVersion"": 1, ""{5}"": {6}, ""ParameterBytesBase64"": ""{7}""}}";

        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Form owner = new Form();
        /// <summary>
        /// The web-service process, killed again in Dispose.
        /// </summary>
        private readonly Process server;

        public ZennetiaWebTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "zennetiaweb"));
            // Every job gets the same parameter text.
            string tpf = Convert.ToBase64String(Encoding.UTF8.GetBytes(Tpf));
            File.WriteAllText(Path.Combine(folder, "zennetiaweb", "alice.json"), string.Format(Account,
                string.Format(Job, 10, "RECON-1", "123456A", "Esn", "0-1234567", "Format", 2, tpf),
                string.Format(Job, 11, "RECON-1", "123457A", "Esn", "0-7654321", "Format", 3, tpf),
                string.Format(Job, 20, "TIR-1", "223456A", "Imei", "300234010000001", "ProgrammingSource", 0, tpf),
                string.Format(Job, 21, "TIR-1", "223457A", "Imei", "300234010000002", "ProgrammingSource", 1, tpf)));

            // Port 0 lets the system choose a free port; the listener is stopped at once so the
            // server process can bind that port.
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The script path climbs five folders up from the test output folder.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "WebServices", "server.py");
            // python3 must be on the path; the script receives the port and the data folder that
            // holds zennetiaweb/alice.json.
            server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --data \"{2}\"", script, port, folder)) { UseShellExecute = false });
            // Polls until a TCP connection succeeds, which shows the server is listening.
            WaitFor(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return true;
                }
                catch (SocketException)
                {
                    // A refused connection means the server is not up yet.
                    return false;
                }
            });
            // The managers read the sync address from settings, so it has to point at this port
            // before any manager syncs.
            AppSettings.ZennetiaWebSyncUrl = "http://127.0.0.1:" + port + "/get.php";
            owner.Show();
        }

        public void Dispose()
        {
            owner.Dispose();
            server.Kill();
            server.Dispose();
        }

        private static void WaitFor(Func<bool> done)
        {
            Stopwatch time = Stopwatch.StartNew();
            // Twenty seconds covers server start-up as well as the sync and conversion round
            // trips.
            while (!done() && time.Elapsed < TimeSpan.FromSeconds(20))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done(), "No answer in time.");
        }

        /// <summary>
        /// One account entry named alice; only the password changes between tests.
        /// </summary>
        private static ZennetiaWebUserXml[] Alice(string password)
        {
            return new[] { new ZennetiaWebUserXml { User = "alice", Password = password, AutoSyncInterval = 300 } };
        }

        private static void Sync(Func<DateTime> lastAttempt, Func<string> status, Action syncNow)
        {
            // Set one second back so that an attempt stamped in the same clock tick as the call
            // still counts as newer.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            syncNow();
            // A newer attempt time alone is not enough; the empty status shows the sync has
            // finished.
            WaitFor(() => lastAttempt() > before && status().Length == 0);
        }

        [Fact]
        public void GlobalstarSync_ListsTransmittersWithFlags_AndConversionStopsAtTheLicenceCheck()
        {
            using (GlobalstarDataManager manager = new GlobalstarDataManager(owner, () => { }))
            {
                manager.UpdateGlobalstarAccounts(Alice("secret"), "alice");
                Sync(() => manager.LastSyncAttempt, () => manager.Status, manager.SyncNow);

                // 0 is the success code here; a wrong password gives 3 in WrongPassword.
                Assert.Equal(0, manager.LastSyncResultCode);
                GlobalstarDataManager.GlobalstarTxSummary[] list = manager.Transmitters.OrderBy(t => t.Ctn).ToArray();
                Assert.Equal(new[] { "123456A", "123457A" }, list.Select(t => t.Ctn));
                // The job's VHF frequency 150123000, divided by 1,000,000, becomes 150.123.
                Assert.Equal("150.123", list[0].Vhf);
                // Ordered by CTN, the first transmitter is the format 2 one and the second the
                // format 3 one. Each reports 1 for the flag its format carries and -1 for the flag
                // it lacks.
                Assert.Equal(new[] { 1, -1 }, list.Select(t => t.MortalityFlag));
                Assert.Equal(new[] { -1, 1 }, list.Select(t => t.TrapTriggeredFlag));
                Assert.Equal(45.5, list[0].Latitude, 3);
                // Synced messages are stored per transmitter in a file named by its ESN.
                Assert.True(File.Exists(Path.Combine(TDC.TDC_APPLICATION_DATA, "Globalstar", "0-1234567.gdw")));

                // No authorization code passes here, as the program passes it: no report is written.
                manager.ConvertDataAll(folder, string.Empty, ReportFileMode.Overwrite, GpsDirectionFormat.Letter, GpsDatumClass.DatumTypes.WGS84, ReportFormat.Complete,
                    false, false, false, false, true, false, false, string.Empty, null);
                // Conversion runs in the background, so the wait is on the busy flag and an empty
                // status.
                WaitFor(() => !manager.BusyConverting && manager.Status.Length == 0);
                // Every transmitter stops at the licence check with this status.
                Assert.All(manager.Transmitters, t => Assert.Equal("Authorization code needed!", t.ConvertStatus));
            }
        }

        [Fact]
        public void IridiumSync_ThenConvert_StopsAtTheLicenceCheck()
        {
            using (IridiumDataManager manager = new IridiumDataManager(owner, () => { }))
            {
                manager.UpdateIridiumAccounts(Alice("secret"), "alice");
                Sync(() => manager.LastSyncAttempt, () => manager.Status, manager.SyncNow);

                Assert.Equal(0, manager.LastSyncResultCode);
                IridiumDataManager.IridiumTxSummary[] list = manager.Transmitters.OrderBy(t => t.Ctn).ToArray();
                // IMEIs come back as numbers, listed here in CTN order.
                Assert.Equal(new[] { 300234010000001L, 300234010000002L }, list.Select(t => t.Imei));
                // The type 1 fix message gives the first transmitter a location time.
                Assert.NotEqual(DateTime.MinValue, list[0].NewestLocationTime);
                // The second transmitter's status message sets mortality to 1 and low voltage to
                // 0. The first has only a fix, so its mortality is -1.
                Assert.Equal(new[] { -1, 1 }, list.Select(t => t.MortalityFlag));
                Assert.Equal(0, list[1].LowVoltageFlag);

                // This call takes no authorization code argument, unlike the Globalstar one, yet
                // the same licence status is expected.
                manager.ConvertDataAll(folder, ReportFileMode.Overwrite, GpsDirectionFormat.Letter, GpsDatumClass.DatumTypes.WGS84, ReportFormat.Complete,
                    false, false, false, false, false, false, false, string.Empty, null);
                WaitFor(() => !manager.BusyConverting && manager.Status.Length == 0);
                Assert.All(manager.Transmitters, t => Assert.Equal("Authorization code needed!", t.ConvertStatus));
            }
        }

        [Fact]
        public void WrongPassword_GivesTheServiceResultCode()
        {
            using (IridiumDataManager manager = new IridiumDataManager(owner, () => { }))
            {
                manager.UpdateIridiumAccounts(Alice("wrong"), "alice");
                Sync(() => manager.LastSyncAttempt, () => manager.Status, manager.SyncNow);
                // The service's answer to the wrong password reaches LastSyncResultCode as 3.
                Assert.Equal(3, manager.LastSyncResultCode);
            }
        }

        [Fact]
        public void ProgrammingHistory_ReachesTheDetailsWindow_AndItsJobWritesATpf()
        {
            using (IridiumDataManager manager = new IridiumDataManager(owner, () => { }))
            {
                manager.UpdateIridiumAccounts(Alice("secret"), "alice");
                Sync(() => manager.LastSyncAttempt, () => manager.Status, manager.SyncNow);
                IridiumDataManager.IridiumTxSummary tx = manager.Transmitters.First(t => t.Ctn == "223456A");
                IridiumDataManager.IridiumTransmitter received = null;
                // The details window is built from the summary before the full details arrive.
                using (IridiumTransmitterDetails details = new IridiumTransmitterDetails(tx, "Elk 1", false))
                {
                    // Details come back asynchronously to this callback, which fills the window
                    // and keeps the object for the programming-history checks.
                    manager.GetTxDetails(tx.Ctn, obj => { details.UpdateTxDetails(obj); received = (IridiumDataManager.IridiumTransmitter)obj; });
                    WaitFor(() => received != null);
                    Assert.Equal("TIR-1", FormDriver.Find<TextBox>(details, "modelTB").Text);
                    // The job gives one programming-history entry in the list.
                    Assert.Equal(1, FormDriver.Find<ListView>(details, "iridiumTpfLV").Items.Count);
                }

                IridiumDataManager.IridiumProgrammingInfo p = received.ProgrammingInfo[0];
                string tpf = Path.Combine(folder, "job.tpf");
                using (TppSession session = new TppSession())
                {
                    // The synced programming entry, with its Base64 parameter bytes, loads into a
                    // fresh session.
                    Assert.True(session.LoadIridiumInfo(p.Model, p.Ctn, p.Imei, p.IridiumFirmwareVersion, p.GpsFirmwareVersion, p.FirmwareVersion, p.ProtocolVersion, p.ParameterBytesBase64, p.FactoryParameterBytesBase64));
                    Assert.True(session.WriteParameters(tpf));
                }
                // A second session reads the written file, so the checks see only what was saved.
                using (TppSession session = new TppSession())
                {
                    Assert.True(session.LoadParameterFile(tpf));
                    Assert.Equal("TIR-1", session.Model);
                    Assert.Equal("223456A", session.Ctn);
                    // The IMEI read back from the saved file is compared as a string.
                    Assert.Equal("300234010000001", session.GetObject("imei"));
                }
            }
        }
    }
}
