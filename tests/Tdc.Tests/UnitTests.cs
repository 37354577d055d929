/*
 * Drives the unit-communication classes and unit dialogs against a unit folder that the
 * constructor fills and points ZENNETIA_TPP_UNIT at. Each command starts asynchronously and
 * reports back through handler delegates. WaitFor pumps the Windows message loop until a handler
 * has fired and fails after ten seconds. Handlers for outcomes a test does not expect fail that
 * test directly. Environment variables and AppSettings are process-wide, so Dispose clears the
 * variables, and the AppSettings collection keeps xUnit from running these tests alongside others
 * in that collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// Commands to the simulated unit of the engine stand-in (a folder holding its parameter file,
    /// log memory and clock), given the authorization level as the unit dialogs pass it.
    /// </summary>
    [Collection("AppSettings")]
    public class UnitTests : IDisposable
    {
        /// <summary>
        /// Each test gets a new folder, since xUnit constructs the class once per test.
        /// </summary>
        private readonly string unit = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// A shown owner window for the communication objects and dialogs to use.
        /// </summary>
        private readonly Form owner = new Form();

        public UnitTests()
        {
            Directory.CreateDirectory(unit);
            // The unit's parameter file; the authorization test expects this model to be refused.
            File.WriteAllText(Path.Combine(unit, "unit.tpf"), "ZTPF 1\nmodel=TGW-4400\nfamily=GPS Argos\nproductType=2\nctn=654321\n");
            // Three log entries of two, four and five bytes, which the download test expects at
            // consecutive addresses.
            File.WriteAllText(Path.Combine(unit, "log"), "1655\n16553FF1\nA0B1C2D3E4\n");
            File.WriteAllText(Path.Combine(unit, "events"), "0102\n");
            // Points the unit code at this folder; Dispose clears it again.
            Environment.SetEnvironmentVariable("ZENNETIA_TPP_UNIT", unit);
            owner.Show();
        }

        public void Dispose()
        {
            owner.Dispose();
            Environment.SetEnvironmentVariable("ZENNETIA_TPP_UNIT", null);
            // Only the cable tests set this variable; it is cleared here so later tests see no
            // device list.
            Environment.SetEnvironmentVariable("SILABS_USB_DEVICES", null);
        }

        private static void WaitFor(Func<bool> done)
        {
            Stopwatch time = Stopwatch.StartNew();
            while (!done() && time.Elapsed < TimeSpan.FromSeconds(10))
            {
                // Completion handlers run through the message loop, so the loop is pumped while
                // waiting rather than the thread only sleeping.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // The condition is checked once more after the loop so that a timeout fails with this
            // message.
            Assert.True(done(), "The unit did not answer in time.");
        }

        [Fact]
        public void DatalogDownload_WritesTheTdfAndCompletes()
        {
            string tdf = Path.Combine(unit, "download.tdf");
            CommResult? result = null;
            UnitCommunication comm = new UnitCommunication(owner, ProductModelType.GpsSob | ProductModelType.Argos);
            comm.HandleCommunicationCompletion = (c, r) => result = r;
            // Any failure report fails the test with the unit's own message.
            comm.HandleDownloadFailure = (c, r, message) => Assert.True(false, message);

            // AutoDetect leaves the log size to be found from the unit.
            comm.Start(CommType.DownloadDatalog, "COM1", tdf, DatalogSize.AutoDetect);
            WaitFor(() => result.HasValue);

            Assert.Equal(CommResult.Completed, result);
            string[] lines = File.ReadAllLines(tdf);
            Assert.Equal("ZTDF 1", lines[0]);
            Assert.Contains("P model=TGW-4400", lines);
            // The header and P lines are dropped. The L lines start at 4096, and each address
            // moves on by the previous entry's byte count: 4096 + 2 = 4098, then 4098 + 4 = 4102.
            // The event line follows them.
            Assert.Equal(new[] { "L 4096 1655", "L 4098 16553FF1", "L 4102 A0B1C2D3E4", "E 266240 0102" }, lines.Where(line => !line.StartsWith("P")).Skip(1).ToArray());
            // With only ten bytes of log read, the figure is expected to stay between 99.9 and
            // 100.
            Assert.InRange(comm.DatalogPercentageRemaining, 99.9, 100);
        }

        [Fact]
        public void Erase_EmptiesTheLogMemory()
        {
            bool? completed = null;
            // Both memories are named, so the test expects both the log file and the events file
            // to end up empty.
            DatalogEraser eraser = new DatalogEraser(owner, "COM1", LogMemoryType.Both, ProductModelType.GpsSob);
            eraser.HandleEraseCompleted = (e, longer) => completed = true;
            eraser.HandleEraseError = (e, r, message) => Assert.True(false, message);

            eraser.Start();
            WaitFor(() => completed.HasValue);

            Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(unit, "log")));
            Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(unit, "events")));
        }

        [Fact]
        public void ModelOutsideTheLevel_IsRefused()
        {
            string model = null;
            // The communication object is allowed only Argos, while the unit's parameter file
            // gives the TGW-4400 model that is expected to be refused.
            UnitCommunication comm = new UnitCommunication(owner, ProductModelType.Argos);
            comm.HandleUnauthorizedModel = (c, m) => model = m;
            // A completion call here would mean the refusal was skipped.
            comm.HandleCommunicationCompletion = (c, r) => Assert.True(false, "The download went ahead.");

            comm.Start(CommType.DownloadParameters, "COM1", Path.Combine(unit, "unit copy.tpf"), DatalogSize.AutoDetect);
            WaitFor(() => model != null);

            Assert.Equal("TGW-4400", model);
            // The refusal comes before any parameters are written.
            Assert.False(File.Exists(Path.Combine(unit, "unit copy.tpf")));
        }

        [Fact]
        public void EvaluationUser_IsRefusedADownloadWithTheFormsMessage()
        {
            // The settings are reset with Init(false), and the download is expected to be refused.
            AppSettings.Init(false);
            AppSettings.DatalogSourceDir = unit;
            using (DownloadFromUnit form = new DownloadFromUnit(CommType.DownloadDatalog))
            {
                form.Show();
                // A known entry is added to the port list so that a port can be selected without
                // hardware.
                FormDriver.Find<ComboBox>(form, "portNumber").Items.Add("COM7");
                FormDriver.Find<ComboBox>(form, "portNumber").SelectedItem = "COM7";
                FormDriver.Find<TextBox>(form, "datalogFileTB").Text = Path.Combine(unit, "evaluation.tdf");
                TextBox results = FormDriver.Find<TextBox>(form, "datalogResultsTB");

                // The refusal shows one message box; the closer dismisses it so the click does not
                // block, and the wait counts it.
                using (MessageBoxCloser messageBoxes = new MessageBoxCloser())
                {
                    FormDriver.Click(form, "downloadButton");
                    WaitFor(() => messageBoxes.Closed == 1);
                }
                Assert.Equal("Evaluation mode.", results.Text);
            }
            // The refused download writes no file.
            Assert.False(File.Exists(Path.Combine(unit, "evaluation.tdf")));
        }

        [Fact]
        public void UnitTimeQuestion_PadsAnEmptyDayCountToTheDateColumn()
        {
            // The question after a download comes behind the licence check; under a day apart, its
            // empty day count is padded with spaces to the width of the date above it.
            string padded = DataFormat.AlignStringForMessageBox("2024.01.02 ", string.Empty, false);
            // Padding gives a non-empty result made only of spaces.
            Assert.NotEqual(string.Empty, padded);
            Assert.Equal(string.Empty, padded.Trim());
        }

        [Fact]
        public void CheckTime_ListsTheDetectedCablesByDeviceId()
        {
            // Two device lines. The expected cable names below follow the second column, with the
            // last column shown in brackets.
            File.WriteAllText(Path.Combine(unit, "devices.txt"), "1d97 000d AB12\n1d97 0002 CD34\n");
            Environment.SetEnvironmentVariable("SILABS_USB_DEVICES", Path.Combine(unit, "devices.txt"));
            AppSettings.Init(false);
            // The saved port names the CD34 cable, so that entry is expected to start selected.
            AppSettings.UnitPort = "USBCD34";
            using (CheckUnitTimeForm form = new CheckUnitTimeForm())
            {
                form.Show();
                ComboBox ports = FormDriver.Find<ComboBox>(form, "portNumber");
                Assert.Equal(new[] { "TSC-7A USB Cable (AB12)", "TSC-4A USB Cable (CD34)" }, ports.Items.Cast<string>().Take(2));
                Assert.Equal("TSC-4A USB Cable (CD34)", ports.Text);

                FormDriver.Click(form, "checkButton");
                // Any time text counts here; the value itself is not checked.
                Assert.NotEqual(string.Empty, FormDriver.Find<TextBox>(form, "unitTimeTB").Text);
            }
        }

        [Fact]
        public void TxLog_ListsAnArgosMessageShorterThanItsPrefix()
        {
            File.WriteAllText(Path.Combine(unit, "received"), "08/06/2012 18:12:34,1,0,123456,2FD79338CE\n");
            // This device line adds a fourth column, the path of the received-messages file the
            // form reads.
            File.WriteAllText(Path.Combine(unit, "devices.txt"), "1d97 000d AB12 " + Path.Combine(unit, "received") + "\n");
            Environment.SetEnvironmentVariable("SILABS_USB_DEVICES", Path.Combine(unit, "devices.txt"));
            using (LogTx1PinForm form = new LogTx1PinForm())
            {
                form.Show();
                // Here the port text is expected without the bracketed last column.
                Assert.Equal("TSC-7A USB Cable", FormDriver.Find<ComboBox>(form, "portNumber").Text);
                FormDriver.Find<TextBox>(form, "outputFileTB").Text = Path.Combine(unit, "tx.log");
                FormDriver.Click(form, "startButton");
                ListView messages = FormDriver.Find<ListView>(form, "messageListView");
                WaitFor(() => messages.Items.Count == 1);
                // Logging is stopped before the row is checked and the form is closed.
                FormDriver.Click(form, "stopButton");

                // The row joins the first two columns of the received line into one time column,
                // followed by the ID, the service name, "0" and an empty last column.
                Assert.Equal(new[] { "08/06/2012 18:12:34 1", "123456", "Argos", "0", "" }, messages.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(item => item.Text));
                form.Close();
            }
        }
    }
}
