/*
 * Runs message files through two stages. An IMessageRecordsCreator reads Argos, uplink capture,
 * Globalstar or Iridium files into a message set and reports it through a callback. An MsgDecoder
 * then uses a parameter file to write CSV reports for the selected transmitters into a temporary
 * folder. Both stages answer through a shown owner form, so the tests pump window messages until
 * their callback fires. Every parameter file shares one message layout and every file carries the
 * same payload, so each report is expected to show the same fix.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zennetia.Tdc.Reports;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// Message files converted as the main window joins the classes: the files read into a
    /// message set by the records creator, then one decoder per parameter file writing the
    /// reports of the transmitters selected.
    /// </summary>
    public class MessageConversionTests : IDisposable
    {
        // A GPS fix in nine bytes: type 1, status, fix time, latitude and longitude at 0.01 degrees.
        private const string Payload = "1B 2A 9F 89 E0 D3 20 28 CE";
        /// <summary>
        /// This is appended to every parameter file written below, so all three satellite families
        /// decode the payload with the same resolutions and field layout.
        /// </summary>
        private const string Layout = "resolution=successfulFixFlags,0,1,1\nresolution=latitudes,-90,90,0.01\nresolution=longitudes,-180,180,0.01\n" +
            "message=gpsRecord,23,0,4,1\nfield=10,4,1,1,0\nfield=12,5,32,1,0\nfield=13,37,17,0.01,-90\nfield=14,54,18,0.01,-180\n";

        /// <summary>
        /// A new random folder for each test instance; it receives the input files and every report
        /// the decoder writes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Form owner = new Form();

        public MessageConversionTests()
        {
            Directory.CreateDirectory(folder);
            // Showing the owner gives it a window handle for the callbacks; the damaged-file test
            // checks that its callback runs on this form's thread.
            owner.Show();
        }

        public void Dispose()
        {
            owner.Dispose();
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Pumps window messages every 10 ms so that callbacks posted to the owner's thread can
        /// run. After ten seconds it gives up, and the final assert fails the test with a message
        /// instead of letting it hang.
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
        /// The handler keeps only the message set and ignores the lists of processed, inaccessible
        /// and badly formatted files. The creator is disposed once the set has arrived.
        /// </summary>
        private IMessageRecords Create(Func<IMessageRecordsCreator.RecordsCreatedHandler, IMessageRecordsCreator> create)
        {
            IMessageRecords records = null;
            using (create((set, processed, inaccessible, bad) => records = set))
            {
                WaitFor(() => records != null);
            }
            return records;
        }

        /// <summary>
        /// Converts the transmitters with the parameter file; returns the unauthorized model, if
        /// any.
        /// </summary>
        private string Decode(IMessageRecords records, string tpf, ProductModelType level)
        {
            string unauthorized = null;
            bool finished = false;
            // Every folder argument is the test folder, and the report format is Complete with
            // Overwrite, so each report lands as '<CTN> Complete.csv' there.
            MsgDecoder decoder = new MsgDecoder(records, tpf, level, folder, folder, folder, "leap.log", "drift.log", new System.Collections.Generic.Dictionary<string, string>(),
                folder, GpsDirectionFormat.Letter, GpsDatumClass.DatumTypes.WGS84, ReportFormat.Complete, false, false, false, false, ReportFileMode.Overwrite,
                false, true, true, false, string.Empty);
            // Every transmitter in the set is selected. A decode failure fails the test at once
            // with the decoder's message, and the finished callback ends the wait below.
            decoder.SelectedIDs = records.Transmitters;
            decoder.HandleUnauthorizedModel = (d, ids, model) => unauthorized = model;
            decoder.HandleDecodeFailure = (d, id, message) => Assert.True(false, message);
            decoder.HandleDecodeFinished = d => finished = true;
            decoder.Start(owner);
            WaitFor(() => finished);
            return unauthorized;
        }

        /// <summary>
        /// The second field of the third line holds the row number of the column titles, which as a
        /// zero-based index is the first data row. If that field is 14, the titles are at index 13
        /// and rows from index 14 on are returned.
        /// </summary>
        private string[] ReportRows(string ctn)
        {
            string[] lines = File.ReadAllLines(Path.Combine(folder, ctn + " Complete.csv"));
            return lines.Skip(int.Parse(lines[2].Split(',')[1])).ToArray();
        }

        private string ArgosTpf()
        {
            // The unit line pairs CTN 654321, which names the report, with Argos ID 123456 from
            // the message files.
            return WriteFile("argos.tpf", "ZTPF 1\nmodel=TGW-4400\nfamily=GPS Argos\nproductType=3\nparameterTime=1700000000\nunit=654321,123456\n" + Layout);
        }

        [Fact]
        public void ArgosDsFile_BecomesTheReportOfItsId()
        {
            string ds = WriteFile("pass.ds", "01234 123456   2  9 A 2 2023-11-14 22:13:20  45.123  284.567  0.123 401650123\n" +
                "      2023-11-14 22:14:25  1  " + Payload + "\n");
            IMessageRecords records = Create(created => new IMessageRecordsCreator(new ArgosDataSet(false), new[] { ds }, new[] { "123456" }, owner, null, null, created));

            Assert.Null(Decode(records, ArgosTpf(), ProductModelType.Argos | ProductModelType.GpsSob));

            // Exactly one row is expected to read Succeeded. At 0.01-degree resolution the fix
            // prints with two decimals and hemisphere letters, and the Argos ID is expected among
            // the first twelve header lines.
            string fix = ReportRows("654321").Single(row => row.Contains("Succeeded"));
            Assert.Contains(",45.12N,75.54W,", fix);
            Assert.Contains(",123456,", string.Join(",", File.ReadAllLines(Path.Combine(folder, "654321 Complete.csv")).Take(12)));
        }

        [Fact]
        public void UplinkCapture_BecomesAnUplinkReport()
        {
            // A capture line holds a timestamp, the hex ID and the payload with its spaces
            // removed. The hex ID reaches Argos ID 123456, and through it the tpf's unit, only by
            // the mapping added next.
            string capture = WriteFile("capture.log", "2023/11/14 22:14:25,001E240," + Payload.Replace(" ", string.Empty) + "\n");
            UplinkMessageSet uplink = new UplinkMessageSet();
            uplink.AddHexIdToDecIdMapping("001E240", "123456");
            IMessageRecords records = Create(created => new IMessageRecordsCreator(uplink, new[] { capture }, owner, null, null, created));

            Decode(records, ArgosTpf(), ProductModelType.Argos | ProductModelType.GpsSob);

            // The header is expected to name the uplink receiver as the data source, while the
            // single row matches the Argos fix.
            Assert.Contains("Data Source,Uplink Receiver", File.ReadAllLines(Path.Combine(folder, "654321 Complete.csv")));
            Assert.Contains(",45.12N,75.54W,", ReportRows("654321").Single());
        }

        [Fact]
        public void GlobalstarAndIridiumFiles_EachBecomeAReport()
        {
            // Globalstar rows follow the data set's own header row, and Iridium rows follow an
            // Imei, UnixTime, MessageBytes header. Both tpfs give a CTN directly instead of a unit
            // line, so the reports are named 700001 and 800001.
            string gdf = WriteFile("unit.gdf", GlobalstarDataSet.GdfHeaderRow + "\na@example.org,1,0-1234567,2023.11.14 22:15:00,2023.11.14 22:15:00,9," + Payload + "\n");
            IMessageRecords globalstar = Create(created => new IMessageRecordsCreator(new GlobalstarDataSet(false), new[] { gdf }, owner, null, created));
            string idf = WriteFile("unit.idf", "Imei,UnixTime,MessageBytes\n300234010000000,1700000100," + Payload + "\n");
            IMessageRecords iridium = Create(created => new IMessageRecordsCreator(new IridiumDataSet(), new[] { idf }, owner, null, created));

            // Each set is decoded under its own level. Neither return value is checked, so a
            // refused model would only show up as a missing report below.
            Decode(globalstar, WriteFile("gs.tpf", "ZTPF 1\nmodel=GS-1\nfamily=GPS Globalstar\nproductType=64\nctn=700001\n" + Layout), ProductModelType.Globalstar);
            Decode(iridium, WriteFile("ir.tpf", "ZTPF 1\nmodel=IR-1\nfamily=GPS Iridium\nproductType=2\nctn=800001\n" + Layout), ProductModelType.GpsSob);

            Assert.Contains(",45.12N,75.54W,", ReportRows("700001").Single());
            Assert.Contains(",45.12N,75.54W,", ReportRows("800001").Single());
        }

        [Fact]
        public void ModelOutsideTheLevel_IsRefusedAndWritesNothing()
        {
            string ds = WriteFile("pass.ds", "01234 123456   2  9 A\n      2023-11-14 22:14:25  1  " + Payload + "\n");
            IMessageRecords records = Create(created => new IMessageRecordsCreator(new ArgosDataSet(false), new[] { ds }, new[] { "123456" }, owner, null, null, created));

            // With only Argos in the level, TGW-4400 is expected to reach the unauthorized-model
            // callback and no report file to be written.
            Assert.Equal("TGW-4400", Decode(records, ArgosTpf(), ProductModelType.Argos));
            Assert.False(File.Exists(Path.Combine(folder, "654321 Complete.csv")));
        }

        [Fact]
        public void DamagedFile_IsOfferedToPermitRepair()
        {
            // The second pass carries only two payload bytes, giving one error across the file's
            // two sections; these are the numbers the permit callback is expected to receive.
            string ds = WriteFile("damaged.ds", "01234 123456   2  9 A\n      2023-11-14 22:14:25  1  " + Payload + "\n" +
                "01234 123456   2  9 A\n      2023-11-14 22:20:00  1  1B 2A\n");
            int[] asked = null;
            bool onOwnerThread = false;
            ArgosDataSet.PermitRepair permit = (file, errors, sections) =>
            {
                asked = new[] { errors, sections };
                onOwnerThread = !owner.InvokeRequired;
                // Declining the repair is expected to put the file on the bad-format list, and the
                // arrival of that list ends the wait below.
                return false;
            };
            string[] bad = null;
            using (new IMessageRecordsCreator(new ArgosDataSet(false), new[] { ds }, new[] { "123456" }, owner, permit, null, (set, processed, inaccessible, badFormat) => bad = badFormat))
            {
                WaitFor(() => bad != null);
            }

            Assert.Equal(new[] { 1, 2 }, asked);
            Assert.True(onOwnerThread);
            Assert.Equal(new[] { ds }, bad);
        }
    }
}
