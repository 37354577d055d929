using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The main window as the program starts it: the file it starts with, a dropped folder, and
    /// Convert.
    /// </summary>
    public class MainWindowTests
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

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

        private static void Pump(Func<bool> done)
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
        /// On a thread of its own, as the window names the thread it starts on.
        /// </summary>
        private static void Run(string file, Action<MainForm> act)
        {
            Exception failure = null;
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    using (new MessageBoxCloser())
                    using (MainForm form = new MainForm(file))
                    {
                        form.Show();
                        Application.DoEvents();
                        act(form);
                        form.Close();
                    }
                }
                catch (Exception ex)
                {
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
                AppSettings.AllPttParameters.Add(TxParametersType.Argos, "654321", tpf).DecimalId = "123456";
                MethodInfo drop = typeof(MainForm).GetMethod("MainForm_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance);
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { folder });
                drop.Invoke(form, new object[] { form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                Assert.Equal("argosAndUplinkTab", FormDriver.Find<TabControl>(form, "sourceTabControl").SelectedTab.Name);
                Assert.EndsWith(Path.GetFileName(folder), FormDriver.Find<TextBox>(form, "sourceBox").Text);

                FormDriver.Find<Button>(form, "convertButton").PerformClick();
                ListView ptts = FormDriver.Find<GeneratedReportsListView>(form, "pttsView");
                Pump(() => ptts.Items.Cast<ListViewItem>().Any(item => ((PttParameters)item.Tag).Ctn == "654321" && item.SubItems[1].Text == "Unauthorized model."));
                Pump(() => FormDriver.Find<Button>(form, "convertButton").Visible);
                AppSettings.AllPttParameters.RetrieveArgosDecoding("123456").Delete();
            });
        }

        [Fact]
        public void ConvertingAllDownloadedGlobalstarFiles_ChecksTheUnitsAndSkipsATransmitterWithoutEsn()
        {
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
                    convert.Invoke(form, new object[] { emailWindow, folder, new string[0], new[] { "0-1234567" } });
                }

                ListView view = FormDriver.Find<GeneratedReportsListView>(form, "gsListView");
                Func<PttParameters, string> result = p => view.Items.Cast<ListViewItem>().Single(item => item.Tag == p).SubItems[1].Text;
                Pump(() => result(unit) == "Unauthorized model." && result(old) == "No ESN in the parameter file.");
                Pump(() => FormDriver.Find<Button>(form, "convertButton").Visible);
                unit.Delete();
                old.Delete();
            });
        }
    }
}
