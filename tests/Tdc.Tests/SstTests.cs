/*
 * Runs SST sessions with a simulated unit whose state lives in a temporary folder named by an
 * environment variable. Its parameter file, datalog, battery and GPS readings are plain files that
 * the tests write, and some are checked again after a session. Some tests go through the transfer
 * window, using the unit's session settings held in AppSettings. Others call SstCommunicator,
 * SstDiagnosticCommunicator and DatalogDecoder directly. The AppSettings collection keeps these
 * tests from running beside others that change the same static settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zennetia.Sst;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// SST sessions with the simulated unit of the engine stand-in, reached through its modem.
    /// </summary>
    [Collection("AppSettings")]
    public class SstTests : IDisposable
    {
        /// <summary>
        /// This is the CTN on the tpf's sstUnit line, so it is the unit that the window, the
        /// communicators and the settings all address.
        /// </summary>
        private const string Ctn = "246810";
        private readonly string unit = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SstTests()
        {
            Directory.CreateDirectory(unit);
            // The sstPassword line holds the same password that each session below connects with.
            File.WriteAllText(Path.Combine(unit, "unit.tpf"), "ZTPF 1\nmodel=TGW-4400\nfamily=GPS Argos\nproductType=2\nsstUnit=" + Ctn + ",165.20000,2\nsstPassword=secret1\n" +
                "datalog=gpsDatalogRecord,17,10,0,4,1\nfield=2,8,32,1,0\nfield=6,40,17,0.01,-90\nfield=7,57,18,0.01,-180\n");
            // Each line of the log file is one datalog entry in hex; tests rewrite this file to
            // change what the unit holds.
            File.WriteAllText(Path.Combine(unit, "log"), "186553F1001A640519C0\n");
            File.WriteAllText(Path.Combine(unit, "battery"), "3.61 3.30\n");
            // The variable is cleared in Dispose so it does not carry over to later tests in the
            // process.
            Environment.SetEnvironmentVariable("ZENNETIA_TPP_UNIT", unit);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ZENNETIA_TPP_UNIT", null);
        }

        /// <summary>
        /// Pumps window messages every 10 ms so the window's callbacks can run, and fails the test
        /// after ten seconds without an answer.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            Stopwatch time = Stopwatch.StartNew();
            while (!done() && time.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done(), "No answer in time.");
        }

        /// <summary>
        /// Runs a session with the unit from the transfer window; the SST file it hands on.
        /// </summary>
        private static string Transfer()
        {
            string downloaded = null;
            // Only the last of the four callbacks is used, to record the SST file the window hands
            // on; the others do nothing or answer true.
            using (SstTransferForm form = new SstTransferForm(u => { }, () => true, active => { }, (window, file) => downloaded = file))
            {
                form.Show();
                FormDriver.Find<ComboBox>(form, "unitCombo").SelectedItem = Ctn;
                FormDriver.Click(form, "startButton");
                // The wait ends at the first link-log entry; if no file has been handed on by
                // then, null is returned.
                WaitFor(() => FormDriver.Find<ListView>(form, "linkLogList").Items.Count > 0);
                form.Close();
            }
            return downloaded;
        }

        [Fact]
        public void Transfer_CarriesOutTheUnitsSessionSettings()
        {
            AppSettings.Init(false);
            File.WriteAllText(Path.Combine(unit, "gps"), "45.12345 -75.54321 120 8.5 1.9\n");
            File.AppendAllText(Path.Combine(unit, "unit.tpf"), "blackoutDuration=12 hours\n");
            // The unit is reused if the settings already hold it and added otherwise; the test
            // deletes it again after reading the results.
            SpreadSpectrumUnit sstUnit = AppSettings.AllSpreadSpectrumUnits[Ctn] ?? AppSettings.AllSpreadSpectrumUnits.Add(Ctn);
            sstUnit.Password = "secret1";
            sstUnit.DownloadData = DownloadDataType.Unreported;
            sstUnit.DownloadTestFile = DownloadTestFileType.Small;
            sstUnit.AcquireNewPosition = true;
            sstUnit.BlackoutPeriodEndTime = (uint)BlackoutPeriodType.Default;
            sstUnit.ParametersTranfer = ParameterTranferType.Download;
            AppSettings.SstDownloadFolder = unit;
            // Two sessions run back to back. With Unreported, the second is expected to bring no
            // datalog entries because the first already fetched them.
            string first = File.ReadAllText(Transfer()), second = File.ReadAllText(Transfer());
            // The results are taken before Delete removes the unit from the settings.
            SessionResults results = sstUnit.Results;
            sstUnit.Delete();

            Assert.Contains("packedDatalogRecord,4096,18 65 53 F1", first);
            Assert.DoesNotContain("packedDatalogRecord", second);
            // The small test file is expected to be 200 bytes and the fix to come from the gps
            // file. The blackout should span the 12 hours appended to the tpf, and the downloaded
            // tpf should equal the unit's.
            Assert.Equal(200, new FileInfo(results.TestFilePath).Length);
            Assert.Equal(CurrentLocationFixStatusType.Fix, results.CurrentFixStatus);
            Assert.Equal(45.12345, results.CurrentLatitude, 5);
            Assert.Equal(TimeSpan.FromHours(12).Ticks, results.BlackoutEndTime - results.BlackoutStartTime);
            Assert.Equal(File.ReadAllText(Path.Combine(unit, "unit.tpf")), File.ReadAllText(results.TransferTpfPath));
        }

        [Fact]
        public void DateRangeDownload_TakesOnlyTheEntriesOfTheRange_AndAnUploadedTpfBecomesTheUnits()
        {
            File.WriteAllText(Path.Combine(unit, "log"), "186553F1001A640519C0\n18655A00001A640519C0\n");
            string tsf = Path.Combine(unit, "range.tsf"), tpf = Path.Combine(unit, "new.tpf");
            File.WriteAllText(tpf, File.ReadAllText(Path.Combine(unit, "unit.tpf")) + "blackoutDuration=2 days\n");
            using (SstCommunicator communicator = new SstCommunicator(Ctn, "secret1"))
            {
                Assert.Equal(SstCommResult.Success, communicator.ConnectToUnit());
                // The range 1700000100 to 1800000000 is expected to keep only the second log line.
                // Passing true uploads new.tpf, which should then replace unit.tpf.
                Assert.Equal(SstCommResult.Success, communicator.DownloadOrAcquireData(tsf, "1700000100,1800000000", false));
                Assert.Equal(SstCommResult.Success, communicator.TransferParameters(tpf, true));
            }
            Assert.Contains("packedDatalogRecord,4096,18 65 5A 00 00 1A 64 05 19 C0 FF ", File.ReadAllText(tsf));
            Assert.Equal(File.ReadAllText(tpf), File.ReadAllText(Path.Combine(unit, "unit.tpf")));
        }

        [Fact]
        public void Transfer_WritesATsfTheRecordSetOpens_AndShowsTheLinkLog()
        {
            AppSettings.Init(false);
            SpreadSpectrumUnit sstUnit = AppSettings.AllSpreadSpectrumUnits[Ctn] ?? AppSettings.AllSpreadSpectrumUnits.Add(Ctn);
            sstUnit.Password = "secret1";
            sstUnit.DownloadData = DownloadDataType.All;
            AppSettings.SstDownloadFolder = unit;
            string downloaded = Transfer();

            Assert.Equal(unit, Path.GetDirectoryName(downloaded));
            // A file downloaded through the window is expected to open as a datalog set marked
            // AutoOnly and to be recorded as the unit's download path.
            Assert.Equal(DatalogConversionOption.AutoOnly, new DatalogRecordSet(downloaded).ConversionOption);
            Assert.Contains("packedDatalogRecord,4096,18 65 53 F1 00 1A 64 05 19 C0 FF ", File.ReadAllText(downloaded));
            Assert.Equal(downloaded, sstUnit.Results.DownloadDataPath);
        }

        [Fact]
        public void LogOfMoreThanAKilobyte_IsTransferredAndEachPageDecodesWhole()
        {
            // 120 entries of 10 bytes each make 1200 bytes, more than a kilobyte.
            File.WriteAllText(Path.Combine(unit, "log"), string.Concat(Enumerable.Repeat("186553F1001A640519C0\n", 120)));
            string tsf = Path.Combine(unit, "big.tsf");
            using (SstCommunicator communicator = new SstCommunicator(Ctn, "secret1"))
            {
                Assert.Equal(SstCommResult.Success, communicator.ConnectToUnit());
                Assert.Equal(SstCommResult.Success, communicator.DownloadOrAcquireData(tsf, string.Empty, false));
            }

            bool completed = false;
            // The decoder reports completion through the shown owner form, so messages are pumped
            // until the handler fires.
            using (Form owner = new Form())
            using (DatalogDecoder decoder = new DatalogDecoder(tsf, null, ProductModelType.GpsSob))
            {
                owner.Show();
                decoder.HandleDecodeCompletion = d => completed = true;
                decoder.Start(owner);
                WaitFor(() => completed);
                string[] records = File.ReadAllLines(decoder.GetDecodedFile());
                // All 120 entries must decode as gpsDatalogRecord lines and none as invalid, so no
                // entry may be broken where the data is split into pages.
                Assert.Equal(120, records.Count(line => line.StartsWith("gpsDatalogRecord,", StringComparison.Ordinal)));
                Assert.DoesNotContain(records, line => line.StartsWith("invalid", StringComparison.Ordinal));
            }
        }

        [Fact]
        public void Diagnostics_ReportTheUnitsBatteryVoltage()
        {
            double volts = 0;
            using (SstDiagnosticCommunicator communicator = new SstDiagnosticCommunicator(Ctn))
            {
                communicator.HandleBatteryVoltage = (c, v) => volts = v;
                Assert.True(communicator.Measure());
            }
            // 3.61 is the first value in the battery file, compared to three decimal places.
            Assert.Equal(3.61, volts, 3);
        }

        [Fact]
        public void LostUnit_IsReportedThroughTheCommunicationErrorHandler()
        {
            SstCommResult? reported = null;
            double battery;
            using (SstCommunicator communicator = new SstCommunicator(Ctn, "secret1"))
            {
                communicator.HandleCommunicationError = (c, result, message) => reported = result;
                Assert.Equal(SstCommResult.Success, communicator.ConnectToUnit());
                // Deleting the tpf after connecting is expected to make the unit stop answering,
                // so both the status call and the error handler should report NoResponse.
                File.Delete(Path.Combine(unit, "unit.tpf"));
                Assert.Equal(SstCommResult.NoResponse, communicator.GetSystemStatus(out battery));
            }
            Assert.Equal(SstCommResult.NoResponse, reported);
        }
    }
}
