/*
 * Opens the e-mail download, account and forwarding dialogs and the convert-files choice the way
 * the program does, then checks what they return or store in AppSettings. The constructor resets
 * the shared settings before each test, and DownloadFolderWith builds throwaway download folders.
 * FormDriver, MessageBoxCloser and MainWindowTests.Pump supply the clicks, the dismissing of
 * message boxes and the message pumping that let a modal or background step finish inside a test.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The e-mail dialogs and the convert-downloaded-data choice, opened as the program opens them.
    /// </summary>
    [Collection("AppSettings")]
    public class EmailFormsTests
    {
        /// <summary>
        /// xunit builds a new instance for each test, so this runs before every test. Resetting to
        /// defaults keeps values written by one test, such as the Globalstar e-mail account, from
        /// reaching the next.
        /// </summary>
        public EmailFormsTests()
        {
            AppSettings.Persistent = true;
            AppSettings.Init(false);
            AppSettings.ResetToDefaults();
        }

        private static string[] DownloadFolderWith(params string[] names)
        {
            // Each call gets its own randomly named folder, so the folder holds only these files
            // plus any a test adds beside them.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            foreach (string name in names)
            {
                File.WriteAllText(Path.Combine(folder, name), string.Empty);
            }
            // Paths come back in the order the names were passed, so downloaded[0] is the first
            // name given.
            return names.Select(name => Path.Combine(folder, name)).ToArray();
        }

        [Fact]
        public void ConvertFiles_OneDownloadedFileAlone_ConvertsThatFileWithoutAsking()
        {
            string[] downloaded = DownloadFolderWith("0-1234567 20240101_100000.gdf");

            // No WhenOpen or MessageBoxCloser is set up, so a shown dialog would never return. The
            // test therefore needs SelectedFile for a lone .gdf without any window appearing.
            Assert.Equal(ConvertFilesForm.ConvertFilesSelection.SelectedFile, ConvertFilesForm.ShowDialog(null, downloaded, TxParametersType.Globalstar));
        }

        [Fact]
        public void ConvertFiles_OtherArgosDataInTheFolder_OffersEveryChoiceAndReturnsTheOneClicked()
        {
            string[] downloaded = DownloadFolderWith("a.aws", "b.aws");
            // A .ds file beside the two downloaded .aws files is the other Argos data in the
            // folder.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(downloaded[0]), "older.ds"), string.Empty);
            // Starts at Cancel, which the assertion rejects, so the test fails unless the dialog
            // returns the link's choice.
            ConvertFilesForm.ConvertFilesSelection result = ConvertFilesForm.ConvertFilesSelection.Cancel;

            // The second lambda makes the modal call. The first runs from a timer tick once the
            // dialog is visible: it checks that the link is shown and clicks it.
            FormDriver.WhenOpen<ConvertFilesForm>(form =>
            {
                Assert.True(FormDriver.Find<LinkLabel>(form, "convertDownloadedFilesLink").Visible);
                FormDriver.Click(FormDriver.Find<LinkLabel>(form, "convertDownloadedFilesLink"));
            }, () => result = ConvertFilesForm.ShowDialog(null, downloaded, TxParametersType.Argos));

            Assert.Equal(ConvertFilesForm.ConvertFilesSelection.AllNewDataInFolder, result);
        }

        [Fact]
        public void DownloadResultsList_PointerLeftOfIt_HoldsNoLink()
        {
            using (DownloadFromEmailForm form = new DownloadFromEmailForm(TxParametersType.Globalstar, null))
            {
                form.Show();
                GeneratedReportsListView results = FormDriver.Find<GeneratedReportsListView>(form, "resultsView");
                // What the list gets when the window collapses it under the resting pointer.
                typeof(GeneratedReportsListView).GetMethod("OnMouseMove", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(results, new object[] { new MouseEventArgs(MouseButtons.None, 0, -210, 5, 0) });
                Assert.Equal(Cursors.Default, results.Cursor);
            }
        }

        [Fact]
        public void ContinuousDownload_ErrorWithAFullResultsList_IsListedAtTheTop()
        {
            // Port 0 lets the system pick a free port. Stopping the listener right away leaves
            // nothing listening there, so the POP download attempted below fails.
            System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            AppSettings.GsEmailPort = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            AppSettings.GsEmailAccountType = EmailType.CustomPop;
            AppSettings.GsEmailAddress = "collars@example.org";
            AppSettings.GsEmailPassword = "secret";
            AppSettings.GsEmailServer = "127.0.0.1";
            AppSettings.GsEmailUseDefaultPort = false;

            using (DownloadFromEmailForm form = new DownloadFromEmailForm(TxParametersType.Globalstar, null))
            using (new MessageBoxCloser())
            {
                form.Show();
                // A download folder and continuous mode are set before Download is clicked. The
                // closer above dismisses any message box that appears.
                FormDriver.Find<TextBox>(form, "downloadFolderTB").Text = Path.GetTempPath();
                FormDriver.Find<RadioButton>(form, "continuousRadio").Checked = true;
                FormDriver.Click(form, "downloadButton");
                ListView results = FormDriver.Find<GeneratedReportsListView>(form, "resultsView");
                // What earlier attempts leave behind.
                for (int i = 0; i < 500; i++) results.Items.Add("earlier attempt");

                // Pumps messages until row 0 reports the error. With 500 rows already listed, the
                // test expects the count to stay at 500 rather than reach 501.
                MainWindowTests.Pump(() => results.Items[0].Text.StartsWith("An error occurred"));
                Assert.Equal(500, results.Items.Count);
                FormDriver.Click(form, "stopButton");
            }
        }

        [Fact]
        public void ConfigureEmailForwarding_Ok_StoresTheGridRules()
        {
            // The stored rule is created first, so the form shows it as row 0 of the grid.
            ForwardEmailGroup rule = AppSettings.AllForwardEmailGroups.Add();
            rule.DestinationAddresses = new[] { "field@example.org" };
            rule.MessageTypes = SpecialMessageType.Mortality | SpecialMessageType.Test;
            rule.AllUnitsFlag = false;
            rule.AddTransmitter(300234010000000L);
            rule.GoogleLinkFlag = false;

            using (ConfigureEmailForwarding form = new ConfigureEmailForwarding())
            {
                form.Show();
                DataGridView rules = FormDriver.Find<DataGridView>(form, "rulesDatagrid");
                // Column 0 holds the addresses, one per line. The test expects the blank line
                // between them to be dropped, leaving two addresses.
                rules[0, 0].Value = "office@example.org\r\n\r\nlab@example.org";
                FormDriver.Find<Button>(form, "okButton").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // Exactly one rule is stored. Its message types gain Resurrection beside the two set
            // above, both flags stay false, and the one transmitter keeps its IMEI with an empty
            // CTN.
            Assert.Equal(1, AppSettings.AllForwardEmailGroups.Count);
            ForwardEmailGroup stored = AppSettings.AllForwardEmailGroups[0];
            Assert.Equal(new[] { "office@example.org", "lab@example.org" }, stored.DestinationAddresses);
            Assert.Equal(SpecialMessageType.Mortality | SpecialMessageType.Resurrection | SpecialMessageType.Test, stored.MessageTypes);
            Assert.False(stored.GoogleLinkFlag);
            Assert.False(stored.AllUnitsFlag);
            Assert.Equal("", stored.Transmitters.Single().Ctn);
            Assert.Equal(300234010000000L, stored.Transmitters.Single().Imei);
        }

        [Fact]
        public void ConfigureEmailForwarding_FirstAddressTypedWithNoRules_StartsARule()
        {
            using (ConfigureEmailForwarding form = new ConfigureEmailForwarding())
            {
                form.Show();
                // The text is set twice, as typing would change it. The first change arrives while
                // no rule exists.
                FormDriver.Find<TextBox>(form, "recipientsListTextbox").Text = "o";
                FormDriver.Find<TextBox>(form, "recipientsListTextbox").Text = "ops@example.org";
                FormDriver.Find<Button>(form, "okButton").PerformClick();
            }

            Assert.Equal(new[] { "ops@example.org" }, AppSettings.AllForwardEmailGroups.Cast<ForwardEmailGroup>().Single().DestinationAddresses);
        }

        [Fact]
        public void ConfigureEmail_RefusesAMissingAddressAndStoresAValidAccount()
        {
            using (ConfigureEmailForm form = new ConfigureEmailForm(TxParametersType.Globalstar))
            {
                form.Show();
                // Index 3 is the entry the test expects to be stored as EmailType.CustomPop. The
                // address is left empty for now.
                FormDriver.Find<ComboBox>(form, "serverCombobox").SelectedIndex = 3;
                FormDriver.Find<TextBox>(form, "passwordTextbox").Text = "secret";
                FormDriver.Find<TextBox>(form, "serverTextBox").Text = "127.0.0.1";
                FormDriver.Find<RadioButton>(form, "customPortRadioButton").Checked = true;
                FormDriver.Find<TextBox>(form, "portTextbox").Text = "1110";

                using (MessageBoxCloser messageBoxes = new MessageBoxCloser())
                {
                    // With no address, OK raises one box and stores nothing.
                    FormDriver.Click(form, "okButton");
                    Assert.Equal(1, messageBoxes.Closed);
                    Assert.Equal("", AppSettings.GsEmailAddress);

                    FormDriver.Find<TextBox>(form, "emailTextbox").Text = "collars@example.org";
                    // Closed stays at 1, so this OK raises no further box and saves the account
                    // checked below.
                    FormDriver.Click(form, "okButton");
                    Assert.Equal(1, messageBoxes.Closed);
                }
            }

            Assert.Equal(EmailType.CustomPop, AppSettings.GsEmailAccountType);
            Assert.Equal("collars@example.org", AppSettings.GsEmailAddress);
            Assert.Equal("127.0.0.1", AppSettings.GsEmailServer);
            Assert.Equal(1110, AppSettings.GsEmailPort);
            Assert.False(AppSettings.GsEmailUseDefaultPort);
        }
    }
}
