/*
 * Runs the main window on its own STA thread and drives it through dropped paths, the convert
 * button, private handlers reached by reflection and the update check. It also checks the built
 * help file and verifies tabs, source boxes, per-unit result rows and message-box titles. Run owns
 * the window and a MessageBoxCloser for each test and rethrows any failure on the test thread.
 * Pump lets background conversion finish by processing messages until a condition holds. Tests
 * that add transmitters to the shared AppSettings delete them again before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The main window as the program starts it: the file it starts with, dropped files and
    /// folders, Convert, the update check and the help file.
    /// </summary>
    public class MainWindowTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// xunit creates a new instance per test, so each test writes to a fresh random temp
        /// folder, which Run also makes the report destination.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Set inside Run so a test can read how many boxes were closed and their titles, and can
        /// choose which button the closer presses.
        /// </summary>
        private MessageBoxCloser messageBoxes;

        public MainWindowTests()
        {
            Directory.CreateDirectory(folder);
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Processes window messages every 10 ms until done holds or 10 seconds pass, so timers,
        /// callbacks and updates from a background conversion reach the controls. The final assert
        /// fails the test on a timeout. It is internal so the e-mail tests can use it too.
        /// </summary>
        internal static void Pump(Func<bool> done)
        {
            Stopwatch time = Stopwatch.StartNew();
            while (!done() && time.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done(), "No answer in time.");
        }

        private static void Drop(MainForm form, params string[] paths)
        {
            // The private handler is called directly with a FileDrop DataObject holding the given
            // paths, as a drag of files or folders would deliver them.
            DataObject data = new DataObject(DataFormats.FileDrop, paths);
            typeof(MainForm).GetMethod("MainForm_DragDrop", Private)
                .Invoke(form, new object[] { form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
        }

        /// <summary>
        /// On a thread of its own, as the window names the thread it starts on.
        /// </summary>
        private void Run(string file, Action<MainForm> act)
        {
            Exception failure = null;
            // Windows Forms controls and modal dialogs need a single-threaded apartment, which is
            // set below before the thread starts.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    // The closer is created before the window, so boxes raised while it is built
                    // or shown are dismissed. Because of the using order, the closer is disposed
                    // after the window.
                    using (MessageBoxCloser closer = new MessageBoxCloser())
                    using (MainForm form = new MainForm(file))
                    {
                        messageBoxes = closer;
                        // Reports go to the test's folder unless a test clears this setting, as
                        // the report-folder test does.
                        AppSettings.ReportDestDir = folder;
                        form.Show();
                        // Processes the messages queued by showing the window before the test acts
                        // on it.
                        Application.DoEvents();
                        act(form);
                        form.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Caught so the failure is not left on the worker thread. After Join it is
                    // rethrown on the test thread, with the original as the inner exception.
                    failure = ex;
                }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }

        [Fact]
        public void StartingWithADatalog_SelectsItsTabAndUnit()
        {
            string tdf = WriteFile("unit.tdf", "ZTDF 1\nP ZTPF 1\nP model=TGW-4400\nP productType=2\nP unit=654321,123456\n");
            Run(tdf, form =>
            {
                Assert.Equal("datalogTab", FormDriver.Find<TabControl>(form, "sourceTabControl").SelectedTab.Name);
                Assert.Equal("CTN: 654321", FormDriver.Find<TextBox>(form, "ctnBox").Text);
                Assert.Equal("Not Started.", FormDriver.Find<GeneratedReportsTextBox>(form, "datalogResultsBox").Text);
            });
        }

        [Fact]
        public void ConvertingAnArgosFolder_WithoutAuthorizationCode_EndsInUnauthorizedModel()
        {
            string tpf = WriteFile("argos.tpf", "ZTPF 1\nmodel=TGW-4400\nfamily=GPS Argos\nproductType=3\nunit=654321,123456\n");
            WriteFile("pass.ds", "01234 123456   2  9 A 2 2023-11-14 22:13:20  45.123  284.567  0.123 401650123\n" +
                "      2023-11-14 22:14:25  1  1B 2A 9F 89 E0 D3 20 28 CE\n");
            Run(string.Empty, form =>
            {
                // The parameters are registered under CTN 654321 with decimal ID 123456, the
                // second value of the unit line, before the folder is dropped.
                AppSettings.AllPttParameters.Add(TxParametersType.Argos, "654321", tpf).DecimalId = "123456";
                // Dropping the whole folder, which holds the .tpf and the .ds pass, selects the
                // Argos tab and makes the folder the source.
                Drop(form, folder);
                TabControl tabs = FormDriver.Find<TabControl>(form, "sourceTabControl");
                Assert.Equal("argosAndUplinkTab", tabs.SelectedTab.Name);
                Assert.EndsWith(Path.GetFileName(folder), FormDriver.Find<TextBox>(form, "sourceBox").Text);

                FormDriver.Find<Button>(form, "convertButton").PerformClick();
                ListView ptts = FormDriver.Find<GeneratedReportsListView>(form, "pttsView");
                // Waits for the row tagged with CTN 654321 to read "Unauthorized model.", then for
                // the convert button, hidden during the run, to return.
                Pump(() => ptts.Items.Cast<ListViewItem>().Any(item => ((PttParameters)item.Tag).Ctn == "654321" && item.SubItems[1].Text == "Unauthorized model."));
                Pump(() => FormDriver.Find<Button>(form, "convertButton").Visible);

                // Once it has ended, Convert runs again and the source can change.
                FormDriver.Find<Button>(form, "convertButton").PerformClick();
                // A second click hides the button at once, showing that a new run started. After
                // it ends, the source tab can still be changed.
                Assert.False(FormDriver.Find<Button>(form, "convertButton").Visible);
                Pump(() => FormDriver.Find<Button>(form, "convertButton").Visible);
                tabs.SelectedTab = FormDriver.Find<TabPage>(form, "datalogTab");
                Assert.Equal("datalogTab", tabs.SelectedTab.Name);
                // Removes the entry added above from the shared settings.
                AppSettings.AllPttParameters.RetrieveArgosDecoding("123456").Delete();
            });
        }

        [Fact]
        public void ConvertingAllDownloadedGlobalstarFiles_ChecksTheUnitsAndSkipsATransmitterWithoutEsn()
        {
            // One parameter file has ESN 1234567, matching device 0-1234567 in the .gdf row. The
            // other file has no esn line.
            string tpf = WriteFile("gs.tpf", "ZTPF 1\nmodel=GS-1\nproductType=64\nctn=700001\nesn=1234567\n");
            string noEsn = WriteFile("old.tpf", "ZTPF 1\nmodel=GS-1\nproductType=64\nctn=700002\n");
            WriteFile("0-1234567 20231114_221500.gdf", GlobalstarDataSet.GdfHeaderRow + "\na@example.org,1,0-1234567,2023.11.14 22:15:00,2023.11.14 22:15:00,9,1B 2A 9F 89 E0 D3 20 28 CE\n");
            Run(string.Empty, form =>
            {
                PttParameters unit = AppSettings.AllPttParameters.Add(TxParametersType.Globalstar, "700001", tpf);
                unit.DecodingStatus = DecodingState.ActiveNoDecode;
                PttParameters old = AppSettings.AllPttParameters.Add(TxParametersType.Globalstar, "700002", noEsn);
                MethodInfo convert = typeof(MainForm).GetMethod("ConvertDownloadedEmailData", BindingFlags.NonPublic | BindingFlags.Instance);
                using (DownloadFromEmailForm emailWindow = new DownloadFromEmailForm(TxParametersType.Globalstar, null))
                {
                    // The arguments are the e-mail window, the folder to convert in full, no
                    // single files, and the device list holding 0-1234567.
                    convert.Invoke(form, new object[] { emailWindow, folder, new string[0], new[] { "0-1234567" } });
                }

                ListView view = FormDriver.Find<GeneratedReportsListView>(form, "gsListView");
                // Finds a unit's row by its tag and reads the second column, so each unit's own
                // outcome is checked.
                Func<PttParameters, string> result = p => view.Items.Cast<ListViewItem>().Single(item => item.Tag == p).SubItems[1].Text;
                Pump(() => result(unit) == "Unauthorized model." && result(old) == "No ESN in the parameter file.");
                Pump(() => FormDriver.Find<Button>(form, "convertButton").Visible);
                unit.Delete();
                old.Delete();
            });
        }

        [Fact]
        public void ConvertingOnlyTheDownloadedGlobalstarFiles_MakesThemTheSource()
        {
            string gdf = WriteFile("0-1234567 20231114_221500.gdf", GlobalstarDataSet.GdfHeaderRow + "\na@example.org,1,0-1234567,2023.11.14 22:15:00,2023.11.14 22:15:00,9,1B 2A 9F 89 E0 D3 20 28 CE\n");
            Run(string.Empty, form =>
            {
                using (DownloadFromEmailForm emailWindow = new DownloadFromEmailForm(TxParametersType.Globalstar, null))
                {
                    // An empty folder with one .gdf path converts just that file, which the test
                    // expects to become the Globalstar source.
                    typeof(MainForm).GetMethod("ConvertDownloadedEmailData", Private).Invoke(form, new object[] { emailWindow, string.Empty, new[] { gdf }, new[] { "0-1234567" } });
                }

                Assert.EndsWith(Path.GetFileName(gdf), FormDriver.Find<TextBox>(form, "gsSourceTB").Text);
                Pump(() => FormDriver.Find<Button>(form, "convertButton").Visible);
            });
        }

        [Fact]
        public void DroppingTwoArgosFiles_NamesThemInTheSourceBox()
        {
            string first = WriteFile("a.ds", string.Empty);
            string second = WriteFile("b.ds", string.Empty);
            Run(string.Empty, form =>
            {
                Drop(form, first, second);
                // Two dropped .ds files give a count followed by the file names, separated by
                // commas.
                Assert.Equal("2 Argos files: a.ds, b.ds", FormDriver.Find<TextBox>(form, "sourceBox").Text);
            });
        }

        [Fact]
        public void DatalogWithoutItsParameters_ConvertsWithTheChosenTpf()
        {
            string tpf = WriteFile("argos.tpf", "ZTPF 1\nmodel=TGW-4400\nfamily=GPS Argos\nproductType=2\nunit=654321,123456\n");
            string tdf = WriteFile("unit.tdf", "ZTDF 1\nL 4096 186553F1001A640519C0\n");
            Run(tdf, form =>
            {
                // What "Find additional TPFs for this unit..." adds once the TPF is found.
                ((List<PttParameters>)typeof(MainForm).GetField("datalogParameters", Private).GetValue(form)).Add(new PttParameters(new XElement("Ptt"), null) { TpfName = tpf });
                ComboBox tpfs = FormDriver.Find<ComboBox>(form, "tpfCombo");
                // The drop-down handler runs first, as opening the list would, so the entry at
                // index 1 is present when it is selected and committed.
                typeof(MainForm).GetMethod("tpfCombo_DropDown", Private).Invoke(form, new object[] { tpfs, EventArgs.Empty });
                tpfs.SelectedIndex = 1;
                typeof(MainForm).GetMethod("tpfCombo_SelectionChangeCommitted", Private).Invoke(form, new object[] { tpfs, EventArgs.Empty });

                Button convert = FormDriver.Find<Button>(form, "convertButton");
                Assert.True(convert.Enabled);
                convert.PerformClick();
                Pump(() => convert.Visible);
                // The chosen TPF's model is refused: no authorization code.
                Assert.Contains("Zennetia Data Converter - Unauthorized Model", messageBoxes.Titles);

                // A TPF that gives no product type fails to load instead of passing the licence check.
                File.WriteAllText(tpf, "ZTPF 1\nmodel=TGW-4400\nunit=654321,123456\n");
                convert.PerformClick();
                Pump(() => convert.Visible);
                Assert.Contains("Zennetia Data Converter - Load Parameters Failed", messageBoxes.Titles);
            });
        }

        [Fact]
        public void ConvertWithoutAReportFolder_AsksForOne_AndCancelStartsNothing()
        {
            string tdf = WriteFile("unit.tdf", "ZTDF 1\nP ZTPF 1\nP model=TGW-4400\nP productType=2\nP unit=654321,123456\nL 4096 186553F1001A640519C0\n");
            Run(tdf, form =>
            {
                // With no report folder, Convert asks for one. The closer has no button set, so it
                // closes the prompt: the button stays visible and the results box still reads "Not
                // Started.".
                AppSettings.ReportDestDir = string.Empty;
                Button convert = FormDriver.Find<Button>(form, "convertButton");
                convert.PerformClick();
                Assert.Equal(1, messageBoxes.Closed);
                Assert.True(convert.Visible);
                Assert.Equal("Not Started.", FormDriver.Find<GeneratedReportsTextBox>(form, "datalogResultsBox").Text);

                // OK is now pressed on the prompt. The folder becomes the user's documents folder,
                // and the run reaches the licence check.
                messageBoxes.Button = "OK";
                convert.PerformClick();
                Pump(() => convert.Visible);
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), AppSettings.ReportDestDir);
                Assert.Contains("Zennetia Data Converter - Unauthorized Model", messageBoxes.Titles);
            });
        }

        [Fact]
        public void UpdateCheck_OffersOnlyANewerVersion()
        {
            Version running = TDC.Assembly.GetName().Version;
            Run(string.Empty, form =>
            {
                MethodInfo check = typeof(MainForm).GetMethod("UpdateDownloadSuccessful", Private);
                int before = messageBoxes.Titles.Count;
                // Each offer is major, two-digit minor and build, then a URL. With version
                // 3.5.120, "3.05.120,..." equals the running version and "3.05.121,..." is newer,
                // giving No Updates and then New Version.
                foreach (int build in new[] { running.Build, running.Build + 1 })
                {
                    check.Invoke(form, new object[] { string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}.{2},http://127.0.0.1/TdcSetup.exe",
                        running.Major, running.Minor, build), false });
                }
                // Titles recorded before the check are skipped, so only the two answers are
                // compared, in order.
                Assert.Equal(new[] { "Zennetia Data Converter - No Updates Available", "Zennetia Data Converter - New Version Available" },
                    messageBoxes.Titles.Skip(before));
            });
        }

        [Fact]
        public void HelpFile_HoldsAPageForEachTopicAndItsContentsAndIndex()
        {
            // Goes up five levels from the test assembly's folder, then down to the program's
            // Debug build output, where the help file is expected.
            string chm = Path.Combine(Path.GetDirectoryName(typeof(MainWindowTests).Assembly.Location),
                "..", "..", "..", "..", "..", "src", "bin", "Debug", "net48", Path.GetFileName(TDC.HELP_FILENAME));
            // The help file is read as text only to search for the names it holds. Each topic
            // page, the contents (.hhc) and the index (.hhk) must appear as a path with a leading
            // slash.
            string names = Encoding.UTF8.GetString(File.ReadAllBytes(chm));
            foreach (string topic in new[] { "TSC Connection.htm", "License.htm", "USB Driver Installation.htm", "Program Windows - Download Datalog.htm",
                "Zennetia Data Converter.hhc", "Zennetia Data Converter.hhk" })
            {
                Assert.Contains("/" + topic, names);
            }
        }
    }
}
