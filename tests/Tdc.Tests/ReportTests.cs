/*
 * Builds Argos reports directly rather than through a decoder. Each test creates a report for CTN
 * 654321 and Argos ID 123456, gives it the resolution records, adds gpsRecord lines and writes it
 * to a new temporary folder. The files are then read back, with the data rows found through the
 * title-row number on the third line. The tests check the Complete, Condensed and KML output, the
 * append, paging and unique-name file modes, and the result for a folder that does not exist.
 */
using System;
using System.IO;
using System.Linq;
using Zennetia.Tdc.Reports;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// Reports written as the converters write them: created for a unit, given the parameter
    /// file's resolution and range and a decoded record set, then written to a folder.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Resolution records for the fields the gpsRecord lines fill; at 0.00001 the positions
        /// keep five decimals in the reports.
        /// </summary>
        private const string Resolution = "resolutionRecord,successfulFixFlags,0,1,1\nresolutionRecord,fixTimes,0,4294967295,1\n" +
            "resolutionRecord,latitudes,-90,90,0.00001\nresolutionRecord,longitudes,-180,180,0.00001\nresolutionRecord,altitudes,-500,9000,1";

        /// <summary>
        /// The fields go in this order: received time, ID 123456, start time, fix time minus start,
        /// fix time, latitude and longitude. Gps(1700000000, 1700000060, ...) writes 60 for the
        /// difference.
        /// </summary>
        private static string Gps(uint start, uint fix, string latitude, string longitude, uint received = 1700007000)
        {
            return string.Format("gpsRecord,{0},123456,,A,1,,,0,{1},1,{2},{3},{4},{5},512,,,,,,0,", received, start, fix - start, fix, latitude, longitude);
        }

        private static Report NewReport(ReportFormat format, bool limitRows65k = false)
        {
            // Dates, datum and flags are the same in every test, so only the format and the 65k
            // row limit vary.
            Report report = Report.CreateArgosReport("654321", "123456", "Elk 7", "/tpf/elk.tpf", new DateTime(2023, 11, 1), new DateTime(2023, 10, 30),
                GpsDirectionFormat.Letter, GpsDatumClass.DatumTypes.WGS84, format, false, false, false, limitRows65k, true, true, false, null);
            report.AddResolutionAndRange(Resolution);
            return report;
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string[] DataLines(string file)
        {
            string[] lines = File.ReadAllLines(file);
            // The second field of the third line is the one-based number of the title row, which
            // as a zero-based index is the first data line.
            int titleRow = int.Parse(lines[2].Split(',')[1]);
            return lines.Skip(titleRow).ToArray();
        }

        [Fact]
        public void GpsRecordSet_GivesCompleteAndCondensedReportsAndKml()
        {
            string folder = NewFolder();
            Report report = NewReport(ReportFormat.Both);
            // Three lines: a fix, a second fix, and a copy of the second fix with a later received
            // time, followed by the end-of-file record.
            report.AddRecordSet(Gps(1700000000, 1700000060, "45.12345", "-75.54321") + "\n" + Gps(1700003600, 1700003650, "45.22345", "-75.64321") +
                "\n" + Gps(1700003600, 1700003650, "45.22345", "-75.64321", 1700007300) + "\nendOfFileRecord\n");

            Assert.Equal(Report.WriteResult.Ok, report.WriteToDisk(folder, ReportFileMode.Overwrite));

            string[] complete = File.ReadAllLines(Path.Combine(folder, "654321 Complete.csv"));
            Assert.Equal("Zennetia Data Report", complete[0]);
            Assert.Equal("Report Format,Complete,1", complete[1]);
            Assert.Equal("Data Source,Argos", complete[3]);
            Assert.Contains("CTN,654321", complete);
            Assert.Contains("Argos ID,123456", complete);
            // The title row sits just above the first data row.
            string titles = complete[int.Parse(complete[2].Split(',')[1]) - 1];
            Assert.StartsWith("Acquisition Time,Acquisition Start Time,Argos Location Class,", titles);
            Assert.Contains(",GPS Fix Time,GPS Fix Attempt,GPS Latitude,GPS Longitude,GPS UTM Zone,", titles);
            Assert.Equal(3, DataLines(Path.Combine(folder, "654321 Complete.csv")).Length);
            // Start time 1700000000 is 2023.11.14 22:13:20 UTC, and the fix 60 seconds later is
            // 22:14:20. The position prints with hemisphere letters, followed by UTM zone 18T and
            // its two coordinates.
            Assert.StartsWith("2023.11.14 22:14:20,2023.11.14 22:13:20,,,,,2023.11.14 22:14:20,Succeeded,45.12345N,75.54321W,18T,4996808,457279,512,",
                DataLines(Path.Combine(folder, "654321 Complete.csv"))[0]);

            string[] condensed = DataLines(Path.Combine(folder, "654321 Condensed.csv"));
            // The complete report keeps all three rows. The condensed one is expected to fold the
            // repeated fix into one row carrying a 2.
            Assert.Equal(2, condensed.Length);
            Assert.Contains(",2,", condensed[1]);

            string kml = File.ReadAllText(Path.Combine(folder, "654321.kml"));
            Assert.Contains("<coordinates>-75.54321,45.12345,0</coordinates>", kml);
            // The three generated files are the complete CSV, the condensed CSV and the KML.
            Assert.Equal(3, report.GeneratedFiles.Length);
        }

        [Fact]
        public void AppendMode_KeepsTheFirstRunsRowsOnce()
        {
            string folder = NewFolder();
            Report first = NewReport(ReportFormat.Complete);
            first.AddRecordSet(Gps(1700000000, 1700000060, "45.12345", "-75.54321"));
            Assert.Equal(Report.WriteResult.Ok, first.WriteToDisk(folder, ReportFileMode.AppendDataToFile));

            Report second = NewReport(ReportFormat.Complete);
            // The second run repeats the first run's fix and adds a new one. Appending is expected
            // to skip the repeat, leaving 2 rows.
            second.AddRecordSet(Gps(1700000000, 1700000060, "45.12345", "-75.54321") + "\n" + Gps(1700090000, 1700090030, "46.00000", "-76.00000"));
            Assert.Equal(Report.WriteResult.Ok, second.WriteToDisk(folder, ReportFileMode.AppendDataToFile));

            string[] rows = DataLines(Path.Combine(folder, "654321 Complete.csv"));
            Assert.Equal(2, rows.Length);
            Assert.Contains("45.12345N", rows[0]);
            Assert.Contains("46.00000N", rows[1]);
        }

        [Fact]
        public void AppendMode_PagesInAFolderNamedWithParentheses_AreAppendedTo()
        {
            // The parentheses in the folder name sit next to the '(n of m)' page names, and the
            // append run must still find and extend those pages.
            string folder = Path.Combine(NewFolder(), "Reports (2023)");
            Directory.CreateDirectory(folder);
            Report first = NewReport(ReportFormat.Complete, true);
            // 65001 rows, one minute apart, exceed the 65k row limit and are expected to split
            // into two pages.
            first.AddRecordSet(string.Join("\n", Enumerable.Range(0, 65001).Select(i => Gps(1600000000 + (uint)i * 60, 1600000030 + (uint)i * 60, "45.12345", "-75.54321"))));
            Assert.Equal(Report.WriteResult.Ok, first.WriteToDisk(folder, ReportFileMode.AppendDataToFile));

            Report second = NewReport(ReportFormat.Complete, true);
            second.AddRecordSet(Gps(1700090000, 1700090030, "46.00000", "-76.00000"));
            Assert.Equal(Report.WriteResult.Ok, second.WriteToDisk(folder, ReportFileMode.AppendDataToFile));

            // The pattern matches every page of two: 65001 rows from the first run plus the 1
            // appended make 65002.
            Assert.Equal(65002, Directory.GetFiles(folder, "654321 (* of 2) Complete.csv").Sum(file => DataLines(file).Length));
        }

        [Fact]
        public void UniqueFileNameMode_WritesANewNameEachRun()
        {
            string folder = NewFolder();
            for (int run = 0; run < 2; run++)
            {
                Report report = NewReport(ReportFormat.Complete);
                report.AddRecordSet(Gps(1700000000, 1700000060, "45.12345", "-75.54321"));
                Assert.Equal(Report.WriteResult.Ok, report.WriteToDisk(folder, ReportFileMode.UniqueFileName));
            }

            // Each unique-name run adds a numeric suffix after the CTN, _1 and then _2, to the
            // CSVs and the KML alike.
            Assert.True(File.Exists(Path.Combine(folder, "654321_1 Complete.csv")));
            Assert.True(File.Exists(Path.Combine(folder, "654321_2 Complete.csv")));
            Assert.True(File.Exists(Path.Combine(folder, "654321_2.kml")));
        }

        [Fact]
        public void WriteToAFolderThatIsNotThere_ReportsFailure()
        {
            Report report = NewReport(ReportFormat.Complete);
            report.AddRecordSet(Gps(1700000000, 1700000060, "45.12345", "-75.54321"));

            // NewFolder creates the parent folder but never 'gone' beneath it, so writing there is
            // expected to return BadPath.
            Assert.Equal(Report.WriteResult.BadPath, report.WriteToDisk(Path.Combine(NewFolder(), "gone"), ReportFileMode.Overwrite));
        }
    }
}
