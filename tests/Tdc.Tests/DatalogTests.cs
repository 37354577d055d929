/*
 * Covers the datalog side of the main window. Parameter text goes into temporary .tdf and .tsf
 * files, which DatalogDecoder decodes on the message loop. The result is written out as a CSV
 * report, and its data rows are checked, while a model outside the product level is refused. The
 * remaining tests drive the MySstUnits window: importing a parameter file through its private
 * importer, showing a unit with a given coding, and typing new units on the add-new entry. Each
 * test gets its own temp folder and a shown owner form, WaitFor pumps messages while asynchronous
 * work finishes, and SST unit changes are cancelled or deleted afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zennetia.Sst;
using Zennetia.Tdc.Reports;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// Datalogs and SST files decoded and written as reports as the main window does it, and SST
    /// units imported from a TPF in My SST units.
    /// </summary>
    public class DatalogTests : IDisposable
    {
        // A GPS entry of ten bytes: type 1, fix status, fix time, latitude and longitude at 0.01 degrees.
        private const string Entry = "18 65 53 F1 00 1A 64 05 19 C0";
        /// <summary>
        /// Parameter text for one unit: model, family, product type, its ID pair, latitude and
        /// longitude resolutions, and one datalog record layout followed by its fields;
        /// OwnParameters turns it into a file's embedded parameter lines.
        /// </summary>
        private const string Parameters = "ZTPF 1\nmodel=TGW-4400\nfamily=GPS Argos\nproductType=2\nunit=654321,123456\n" +
            "resolution=latitudes,-90,90,0.01\nresolution=longitudes,-180,180,0.01\n" +
            "datalog=gpsDatalogRecord,17,10,0,4,1\nfield=2,8,32,1,0\nfield=4,4,1,1,0\nfield=5,8,32,1,0\nfield=6,40,17,0.01,-90\nfield=7,57,18,0.01,-180\n";

        /// <summary>
        /// Per-instance temp folder for the input files and the reports written from them.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Shown in the constructor and handed to DatalogDecoder.Start as the owner.
        /// </summary>
        private readonly Form owner = new Form();

        public DatalogTests()
        {
            Directory.CreateDirectory(folder);
            AppSettings.Init(false);
            owner.Show();
        }

        public void Dispose()
        {
            // Only the owner form is disposed; the temp folder stays on disk.
            owner.Dispose();
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static void WaitFor(Func<bool> done)
        {
            Stopwatch time = Stopwatch.StartNew();
            // Same polling as elsewhere, with a 10-second limit and a final check that fails the
            // test on timeout.
            while (!done() && time.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done(), "No answer in time.");
        }

        private static string OwnParameters()
        {
            // Prefixes each nonblank line with "P " so the parameter block can sit inside a .tdf
            // or .tsf file; the trailing newline of Parameters leaves an empty last piece, which
            // the Where drops. For example, "ZTPF 1" becomes "P ZTPF 1".
            return string.Concat(Parameters.Split('\n').Where(line => line.Length > 0).Select(line => "P " + line + "\n"));
        }

        /// <summary>
        /// Decodes the file and writes its report as the datalog or SST tab does; returns the
        /// report's data rows, or the refused model.
        /// </summary>
        private string[] Convert(string file, ProductModelType level, bool sst, out string unauthorized)
        {
            // Set by the unauthorized-model handler; stays null when the level covers the file's
            // model.
            string model = null;
            bool completed = false;
            // A record set read from the same file; the datalog report takes its unit number from
            // here, while the SST report takes it from the decoder.
            IDatalog datalog = new DatalogRecordSet(file);
            // The product level given here decides which models the decoder accepts.
            using (DatalogDecoder decoder = new DatalogDecoder(file, null, level))
            {
                decoder.HandleUnauthorizedModel = (d, m) => model = m;
                decoder.HandleDecodeCompletion = d => completed = true;
                // Start works asynchronously with the owner form; WaitFor pumps messages until the
                // completion handler fires, which the refusal test shows also happens when a model
                // is refused.
                decoder.Start(owner);
                WaitFor(() => completed);
                unauthorized = model;
                // An empty decoded file, as after a refusal, returns null before any report is
                // written.
                if (decoder.GetDecodedFile().Length == 0)
                {
                    return null;
                }
                // The two report factories take the same arguments after the unit number, except
                // that the datalog one takes one more empty string.
                Report report = sst
                    ? Report.CreateSstReport(decoder.Ctn, string.Empty, file, GpsDirectionFormat.Letter, GpsDatumClass.DatumTypes.WGS84, false, false, false, false, true, false, false, null)
                    : Report.CreateDatalogReport(datalog.Ctn, string.Empty, string.Empty, file, GpsDirectionFormat.Letter, GpsDatumClass.DatumTypes.WGS84, false, false, false, false, true, false, false, null);
                report.AddResolutionAndRange(decoder.ResolutionAndRange);
                report.AddRecordSetFromFile(decoder.GetDecodedFile());
                // Overwrite mode replaces a report of the same name; any result other than Ok
                // fails the test.
                Assert.Equal(Report.WriteResult.Ok, report.WriteToDisk(folder, ReportFileMode.Overwrite));
                // The report's file name starts with the unit number, and the first match is used.
                string csv = Directory.GetFiles(folder, decoder.Ctn + "*.csv").First();
                string[] lines = File.ReadAllLines(csv);
                return lines.Skip(int.Parse(lines[2].Split(',')[1])).ToArray();
            }
        }

        [Fact]
        public void Tdf_DecodesWithItsOwnParametersIntoDatalogRows()
        {
            // A .tdf body: the header line, the embedded parameters, and one L line with 4096 and
            // the entry's bytes as unspaced hex.
            string tdf = WriteFile("unit.tdf", "ZTDF 1\n" + OwnParameters() + "L 4096 " + Entry.Replace(" ", string.Empty) + "\n");
            // Tdf files allow automatic or manual conversion.
            Assert.Equal(DatalogConversionOption.AutoOrManual, new DatalogRecordSet(tdf).ConversionOption);

            string unauthorized;
            // The GpsSob level covers this model, so exactly one data row is expected.
            string row = Convert(tdf, ProductModelType.GpsSob, false, out unauthorized).Single();

            Assert.Null(unauthorized);
            // The row starts with two timestamps, then latitude and longitude with hemisphere
            // letters at two decimals.
            Assert.StartsWith("2023.11.14 22:13:20,2023.11.14 22:13:20,45.12N,75.54W,", row);
        }

        [Fact]
        public void Tsf_PagesDecodeIntoSstRows()
        {
            // Puts two extra bytes before the entry's ten, converts the hex pairs to bytes, and
            // splits the record into datalog pages whose text form becomes the .tsf body.
            byte[] record = new byte[] { 0x00, 0x10 }.Concat(Entry.Split(' ').Select(b => System.Convert.ToByte(b, 16))).ToArray();
            string pages = string.Join("\n", uGPSI20Page.BytesToPages(uGPSI20Page.uGPSI20PageType.Datalog, record).Select(page => page.ToString()));
            string tsf = WriteFile("unit.tsf", "ZTSF 1\n" + OwnParameters() + pages + "\n");
            // Tsf files only allow automatic conversion.
            Assert.Equal(DatalogConversionOption.AutoOnly, new DatalogRecordSet(tsf).ConversionOption);

            string unauthorized;
            // Passing true selects the SST report factory.
            string row = Convert(tsf, ProductModelType.GpsSob, true, out unauthorized).Single();

            Assert.Contains("45.12N,75.54W", row);
        }

        [Fact]
        public void DatalogOfAModelTheLevelDoesNotCover_IsRefusedAndCompletes()
        {
            string tdf = WriteFile("unit.tdf", "ZTDF 1\n" + OwnParameters() + "L 4096 " + Entry.Replace(" ", string.Empty) + "\n");

            string unauthorized;
            // The Argos level does not cover this GPS model, so the decoder refuses it and still
            // completes, and Convert returns null.
            Assert.Null(Convert(tdf, ProductModelType.Argos, false, out unauthorized));
            Assert.Equal("TGW-4400", unauthorized);
        }

        [Fact]
        public void NotADatalog_IsRefusedAsTheWindowExpects()
        {
            // Text without the expected header line makes the record set constructor throw.
            Assert.Throws<ArgumentException>(() => new DatalogRecordSet(WriteFile("notes.tdf", "hello\n")));
        }

        [Fact]
        public void ImportingATpf_AddsItsSstUnits()
        {
            // SST parameters: a unit line with unit number, VHF frequency and frequency set
            // number, a password, a coding value, and two schedule lines.
            string tpf = WriteFile("sst.tpf", "ZTPF 1\nmodel=SST-1\nproductType=2\nsstUnit=123456,165.15479,2\nsstPassword=abc1\nsstCoding=0\n" +
                "schedule=sst,3600,600,1700000000\nschedule=vhf,86400,43200,1700000000\n");
            using (MySstUnits form = new MySstUnits())
            {
                form.Show();
                ListBox list = FormDriver.Find<ListBox>(form, "unitsListBox");
                // Selects the last list entry, which the later check shows is the add-new item.
                list.SelectedIndex = list.Items.Count - 1;
                Type type = typeof(MySstUnits);
                // CurrentState is a nonpublic property, so it is set by reflection, with the enum
                // value parsed by name through the property's own type; the private tpfImporter
                // field is reached the same way.
                PropertyInfo state = type.GetProperty("CurrentState", BindingFlags.NonPublic | BindingFlags.Instance);
                // What importButton_Click does once the file is chosen.
                state.SetValue(form, Enum.Parse(state.PropertyType, "ImportNew"));
                ((Zennetia.Tpp.SstTpfReader)type.GetField("tpfImporter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).SetTpf(tpf);
                // The import runs asynchronously; waiting for the unit number to appear among all
                // SST units shows it has been added.
                WaitFor(() => Array.IndexOf(AppSettings.AllSpreadSpectrumUnits.Ctns, "123456") >= 0);

                SpreadSpectrumUnit unit = AppSettings.AllSpreadSpectrumUnits["123456"];
                Assert.Equal("165.15479", unit.Vhf);
                Assert.Equal(FrequencySetType.Set2, unit.FrequencySet);
                // The SST end time is kept in ticks and must lie after the current UTC time.
                Assert.True(unit.SstEndOnTime > DateTime.UtcNow.Ticks);
                // The import copies the parameter file, named by unit number, into the SST data
                // folder.
                Assert.True(File.Exists(Path.Combine(TDC.TDC_SST_DATA, "123456.tpf")));
                // After the import, the selection is back on the add-new entry.
                Assert.Equal("[Add new unit]", list.SelectedItem.ToString());
                // Cancels the pending unit changes so the imported unit does not remain in the
                // shared settings.
                AppSettings.AllSpreadSpectrumUnits.CancelChanges();
                form.Close();
            }
        }

        [Fact]
        public void UnitWithReedSolomonCoding_CanBeSelected()
        {
            // The unit is added to the settings before the form opens, so the form can select it.
            SpreadSpectrumUnit unit = AppSettings.AllSpreadSpectrumUnits.Add("333333");
            unit.Coding = CodingType.NRZReedSolomon;
            using (MySstUnits form = new MySstUnits())
            {
                form.Show();
                form.SelectUnit(unit);
                // The combo shows the display text for NRZReedSolomon, and showing it leaves the
                // unit's coding unchanged.
                Assert.Equal("Reed-Solomon", FormDriver.Find<ComboBox>(form, "bitCodingCB").Text);
                Assert.Equal(CodingType.NRZReedSolomon, unit.Coding);
                form.Close();
            }
            // Removes the unit this test added.
            unit.Delete();
        }

        [Fact]
        public void TypingACtnOnAddNewUnit_SelectsTheNewUnitForWhatIsTypedNext()
        {
            using (MySstUnits form = new MySstUnits())
            {
                form.Show();
                ListBox list = FormDriver.Find<ListBox>(form, "unitsListBox");
                // Each round selects the add-new entry and types a unit number, then a comment;
                // each comment ending up on its own unit shows that the typed number made the new
                // unit the target of what followed.
                foreach (string ctn in new[] { "111111", "222222" })
                {
                    list.SelectedIndex = list.Items.Count - 1;
                    FormDriver.Find<TextBox>(form, "ctnTB").Text = ctn;
                    FormDriver.Find<TextBox>(form, "commentTB").Text = "collar " + ctn;
                }
                Assert.Equal("collar 111111", AppSettings.AllSpreadSpectrumUnits["111111"].Comment);
                Assert.Equal("collar 222222", AppSettings.AllSpreadSpectrumUnits["222222"].Comment);
                // Drops the two typed units from the shared settings.
                AppSettings.AllSpreadSpectrumUnits.CancelChanges();
                form.Close();
            }
        }
    }
}
