/*
 * Drives the main window's modal dialogs and checks what they leave behind. Each test starts from
 * default settings that are saved to the persistent store. The options test fills controls found
 * by name, confirms with OK and reloads the settings to see what was stored. The alert test first
 * checks alert XML against the schema embedded in the assembly, then hands the parsed message to
 * the alert dialog.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using Zennetia.Tdc.Reports;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The main window's own dialogs: options, and the alerts read from the alert file.
    /// </summary>
    [Collection("AppSettings")]
    public class MainWindowDialogsTests
    {
        /// <summary>
        /// The shared AppSettings collection keeps these tests from running beside others that
        /// change the same static settings; persisting, loading and resetting here gives each test
        /// a known default state.
        /// </summary>
        public MainWindowDialogsTests()
        {
            AppSettings.Persistent = true;
            AppSettings.Init(false);
            AppSettings.ResetToDefaults();
        }

        [Fact]
        public void Options_Ok_StoresWhatTheWindowShows()
        {
            // These are set before the dialog opens and are not on the data formats page, so the
            // reload must still show them.
            AppSettings.ReportDestDir = "/reports";
            AppSettings.ShowEventColumns = true;

            using (OptionsForm form = new OptionsForm())
            {
                FormDriver.WhenOpen<OptionsForm>(open =>
                {
                    FormDriver.Find<RadioButton>(open, "a1Radio").Checked = true;
                    FormDriver.Find<ComboBox>(open, "fileModeBox").SelectedIndex = (int)ReportFileMode.UniqueFileName;
                    FormDriver.Find<TextBox>(open, "smartKeyBox").Text = " key-1 ";
                    FormDriver.Click(open, "okButton");
                }, () => Assert.Equal(DialogResult.OK, form.ShowDialog(null, OptionsForm.Page.DataFormats)));
            }

            // Init reloads from the persistent store, so these checks see what OK wrote rather
            // than values left in memory; the spaces typed around the key are expected to be
            // trimmed, and ReportFormat to stay at Both.
            Assert.True(AppSettings.Init(false));
            Assert.True(AppSettings.DecimalA1Mode);
            Assert.Equal(ReportFileMode.UniqueFileName, AppSettings.ReportFileMode);
            Assert.Equal("key-1", AppSettings.SmartIntegrateApiKey);
            Assert.Equal("/reports", AppSettings.ReportDestDir);
            Assert.True(AppSettings.ShowEventColumns);
            Assert.Equal(ReportFormat.Both, AppSettings.ReportFormat);
        }

        [Fact]
        public void Alert_FileReadAgainstTheEmbeddedSchema_IsIgnoredOnceTheUserAsks()
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            using (Stream schema = TDC.Assembly.GetManifestResourceStream(typeof(TDC), "TdcAlerts.xsd"))
            {
                schemas.Add(XmlSchema.Read(schema, null));
            }
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = schemas };
            XmlDocument doc = new XmlDocument();
            doc.Load(XmlReader.Create(new StringReader("<TdcAlerts><Alert><AlertNumber>7</AlertNumber><MinVersion>4.0</MinVersion>" +
                "<Model>X</Model><CTN>1</CTN><CTN>2</CTN><Message>Recall</Message></Alert></TdcAlerts>"), settings));
            // A non-numeric AlertNumber has to fail validation, which shows that the reader
            // settings above really enforce the schema.
            Assert.Throws<XmlSchemaValidationException>(() => new XmlDocument().Load(XmlReader.Create(
                new StringReader("<TdcAlerts><Alert><AlertNumber>first</AlertNumber></Alert></TdcAlerts>"), settings)));

            bool neverAgain = false;
            FormDriver.WhenOpen<TdcAlertForm>(open =>
            {
                Assert.Equal("Recall", FormDriver.Find<TextBox>(open, "messageBox").Text);
                FormDriver.Find<CheckBox>(open, "doNotShowAgainCheckbox").Checked = true;
                FormDriver.Click(open, "okButton");
            }, () => neverAgain = TdcAlertForm.ShowTdcAlertMessage(null, doc.SelectSingleNode("//Message").InnerText));
            Assert.True(neverAgain);
        }
    }
}
