/*
 * Runs the live uplink pipeline with a receiver whose USB device list comes from a file named in
 * the SILABS_USB_DEVICES variable, which makes the TSC-5A port deliver the lines of a capture
 * file. Two units sharing one parameter file are registered in the settings. Receive wires
 * LiveUplinkCommunication's raw lines into LiveUplinkDecoder and waits for a given number of
 * messages. Those messages feed the CSV report generator, and LogUplinkForm writes the raw lines
 * to a log. Dispose restores the environment variable and disposes the owner form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zennetia.Tdc.Reports;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The live uplink as the main window joins it: a receiver on the TSC-5A cable (the USB
    /// stand-in sending a capture), its link, the decoder, the CSV report and the uplink log.
    /// </summary>
    public class LiveUplinkTests : IDisposable
    {
        /// <summary>
        /// Per-instance temp folder for the parameter file, capture, device list and outputs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Form owner = new Form();
        /// <summary>
        /// Units passed to the decoder and the report generator, filled in the constructor.
        /// </summary>
        private readonly List<PttParameters> units = new List<PttParameters>();
        /// <summary>
        /// Resolution and range text by unit number, stored when the decoder first supports a unit
        /// and later given to the report generator.
        /// </summary>
        private readonly Dictionary<string, string> resolutionAndRanges = new Dictionary<string, string>();
        /// <summary>
        /// The variable's value before the test, put back in Dispose.
        /// </summary>
        private readonly string previousDevices = Environment.GetEnvironmentVariable("SILABS_USB_DEVICES");
        private readonly string capture;

        public LiveUplinkTests()
        {
            // Clears earlier settings before the two units are added to them.
            AppSettings.ResetToDefaults();
            Directory.CreateDirectory(folder);
            owner.Show();
            // GPS fixes as in MessageConversionTests, and status messages, for two units of one
            // parameter file.
            string tpf = Write("units.tpf", "ZTPF 1\nmodel=TGW-4400\nfamily=GPS Argos\nproductType=3\nunit=654321,123456\nunit=654322,123457\n" +
                "resolution=latitudes,-90,90,0.01\nresolution=longitudes,-180,180,0.01\n" +
                "message=gpsRecord,23,0,4,1\nfield=10,4,1,1,0\nfield=12,5,32,1,0\nfield=13,37,17,0.01,-90\nfield=14,54,18,0.01,-180\n" +
                "message=unpackedMessageRecord,114,0,4,2\nfield=11,4,1,1,0\n");
            // Unit number, decimal ID and hex ID; the capture lines identify units by the hex ID.
            units.Add(Unit("654321", "123456", "001E240", tpf));
            units.Add(Unit("654322", "123457", "001E241", tpf));
            // A receiver banner, a message of each unit and one of a unit not kept between them.
            capture = Write("capture.txt", "TSUR400 v1.2\n2023/11/14 22:14:25,001E240,1B2A9F89E0D32028CE\n" +
                "2023/11/14 22:15:00,00ABCDE,1B2A9F89E0D32028CE\nB,1700000200,001E241,1B2A9F89E0D32028CE\n");
            // A device line that names the capture file, written to a file whose path goes into
            // the variable for this process.
            Environment.SetEnvironmentVariable("SILABS_USB_DEVICES", Write("devices.txt", "1d97 0005 RX1 " + capture + "\n"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SILABS_USB_DEVICES", previousDevices);
            owner.Dispose();
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static PttParameters Unit(string ctn, string decimalId, string hexId, string tpf)
        {
            PttParameters unit = AppSettings.AllPttParameters.Add(TxParametersType.Argos, ctn, tpf);
            unit.DecimalId = decimalId;
            unit.HexId = hexId;
            return unit;
        }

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
        /// Converts what the receiver sends until count messages are decoded.
        /// </summary>
        private List<LiveUplinkMessage> Receive(int count)
        {
            List<LiveUplinkMessage> messages = new List<LiveUplinkMessage>();
            // Both objects are disposed at the end of the using blocks, after the wait.
            using (LiveUplinkCommunication comm = new LiveUplinkCommunication(owner, LiveUplinkCommunication.TSC5A_PORT_NAME))
            using (LiveUplinkDecoder decoder = new LiveUplinkDecoder(owner, ProductModelType.Argos | ProductModelType.GpsSob, GpsDirectionFormat.Letter,
                GpsDatumClass.DatumTypes.WGS84, units.ToArray(), folder, folder, folder, "leap.log", "drift.log"))
            {
                comm.Start();
                // Records each unit's resolution and range when the decoder first supports it, for
                // the report test.
                decoder.HandleNewUnitSupported = (d, unit, resolutionAndRange, model) => resolutionAndRanges[unit.Ctn] = resolutionAndRange;
                decoder.HandleMessageReceived = (d, message) => messages.Add(message);
                // The decoder is started before the port is subscribed and activated, so its
                // handlers are in place when the first line arrives.
                decoder.Start();
                // Raw lines from the port go straight to the decoder.
                comm.HandleMessageReceived += decoder.ProcessRawUplinkMessage;
                // Activating the port must report success.
                Assert.True(comm.SetActiveOrInactive(true));
                // Returns as soon as exactly count messages have been decoded.
                WaitFor(() => messages.Count == count);
            }
            return messages;
        }

        [Fact]
        public void ReceiverLines_BecomeMessagesOfTheKnownUnits()
        {
            List<LiveUplinkMessage> messages = Receive(2);

            // Only the two registered units come out, in capture order.
            Assert.Equal(new[] { "654321", "654322" }, messages.Select(m => m.Ctn));
            Assert.Equal("2023.11.14 22:14:25", messages[0].ReceiveTime);
            // The second unit's line carries no signal level, so PowerLevel is empty.
            Assert.Equal(string.Empty, messages[1].PowerLevel);
            // The single decoded GPS page shows the latitude with its hemisphere letter.
            Assert.Contains("45.12N", messages[1].PageRows.Single());
            // The raw payload comes back as spaced hex pairs.
            Assert.Equal("1B 2A 9F 89 E0 D3 20 28 CE", messages[1].RawMessage);
        }

        [Fact]
        public void DiagnosticLine_ShowsTheSignalStrength()
        {
            // Replaces the capture with one line of the longer layout, whose fourth field is the
            // signal level.
            File.WriteAllText(capture, "2023/11/14 22:14:25,001E240,2B,-112,401.6500\n");

            Assert.Equal("-112", Receive(1).Single().PowerLevel);
        }

        [Fact]
        public void ReceivedMessages_WriteTheUnitsReport()
        {
            // Keeps only the first unit's messages for its report.
            LiveUplinkMessage[] messages = Receive(2).Where(m => m.Ctn == "654321").ToArray();
            GeneratedFile[][] written = null;
            // The lists are parallel, one entry per unit: its messages, an empty string, its
            // resolution text and the unit itself.
            using (LiveUplinkCSVReportGenerator generator = new LiveUplinkCSVReportGenerator(new List<LiveUplinkMessage[]> { messages }, new List<string> { string.Empty },
                new List<string> { resolutionAndRanges["654321"] }, new List<PttParameters> { units[0] }, folder, GpsDirectionFormat.Letter,
                GpsDatumClass.DatumTypes.WGS84, ReportFormat.Complete, false, false, false, false, false, ReportFileMode.Overwrite, false))
            {
                // Stores the written files; the WaitFor below ends once it has run.
                generator.ReportCompleted = files => written = files;
                generator.Start(owner);
                WaitFor(() => written != null);
            }

            // The report is named by the unit number followed by " Complete.csv", in line with the
            // Complete format.
            string report = Path.Combine(folder, "654321 Complete.csv");
            Assert.Contains(report, written.Single().SelectMany(file => file.Filenames));
            // One line of the report must read exactly "Data Source,Uplink Receiver".
            Assert.Contains("Data Source,Uplink Receiver", File.ReadAllLines(report));
            Assert.Contains(",45.12N,75.54W,", File.ReadAllText(report));
        }

        [Fact]
        public void UplinkLog_HoldsWhatTheReceiverSent()
        {
            string log = Path.Combine(folder, "uplink.log");
            bool returned = false;
            // The form is given two functions: one opens and starts communication on the chosen
            // port, the other disposes it and records that it was handed back.
            using (LogUplinkForm form = new LogUplinkForm(owner, port =>
                {
                    LiveUplinkCommunication comm = new LiveUplinkCommunication(owner, port);
                    comm.Start();
                    return comm;
                }, comm =>
                {
                    comm.Dispose();
                    returned = true;
                }))
            {
                form.Show();
                FormDriver.Find<TextBox>(form, "fileTB").Text = log;
                FormDriver.Click(form, "startButton");
                // Waits until the status reports 3 messages; the log is then compared with all
                // four capture lines.
                WaitFor(() => FormDriver.Find<Label>(form, "statusLabel").Text.Contains(", 3 messages"));
                FormDriver.Click(form, "stopButton");
            }

            // Stopping hands the communication back through the second function.
            Assert.True(returned);
            Assert.Equal(File.ReadAllLines(capture), File.ReadAllLines(log));
        }

        [Fact]
        public void UplinkLogThatCannotBeWritten_KeepsItsError()
        {
            // An empty capture, so only the log error can change the status text.
            File.WriteAllText(capture, string.Empty);
            using (LogUplinkForm form = new LogUplinkForm(owner, port =>
                {
                    LiveUplinkCommunication comm = new LiveUplinkCommunication(owner, port);
                    comm.Start();
                    return comm;
                }, comm => comm.Dispose()))
            {
                form.Show();
                // The folder does not exist, so the log file cannot be created.
                FormDriver.Find<TextBox>(form, "fileTB").Text = Path.Combine(folder, "missing", "uplink.log");
                FormDriver.Click(form, "startButton");
                Label status = FormDriver.Find<Label>(form, "statusLabel");
                WaitFor(() => status.Text.Length > 0);
                // Pumps 20 more rounds after the first status text, so a later status update would
                // show up before the check.
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                // The status keeps the write error rather than being replaced.
                Assert.StartsWith("Could not write the log", status.Text);
            }
        }
    }
}
