/*
 * Copies every option from AppSettings into the controls each time ShowDialog(owner, page) runs,
 * and copies them back only in the OK handler, so Cancel leaves the stored settings untouched.
 * Three combo boxes map their selected index straight to an enum's integer value, while the datum
 * list holds the enum values themselves. InitializeComponent builds the controls in code through
 * the Place helper. The constructor then fills the datum list, which must be done before
 * ShowDialog selects an item in it.
 */
using System;
using System.Windows.Forms;

using Zennetia.Tdc.Reports;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The Options window: report options, the data formats (Argos A1 or A2) and the external sites
    /// (the SMART key). The main window keeps one instance and opens it on the page of the menu item
    /// chosen; each opening shows the settings as they are, and OK stores what the window shows.
    /// </summary>
    public class OptionsForm : Form
    {
        /// <summary>
        /// The pages of the window, in tab order.
        /// </summary>
        public enum Page
        {
            /// <summary>
            /// Each value is also the index of its tab, because the pages are added to the
            /// TabControl in this order.
            /// </summary>
            Reports,
            DataFormats,
            ExternalSites
        }

        #region LAYOUT
        #region Fields

        private TabControl pages;
        private TabPage reportsPage;
        private TabPage dataFormatsPage;
        private TabPage externalSitesPage;
        private Label reportFolderLabel;
        private TextBox reportFolderBox;
        private Button browseReportFolderButton;
        private Label formatLabel;
        private ComboBox formatBox;
        private Label fileModeLabel;
        private ComboBox fileModeBox;
        private Label directionLabel;
        private ComboBox directionBox;
        private Label datumLabel;
        private ComboBox datumBox;
        private CheckBox repeatUnitIdCheckbox;
        private CheckBox separateTimeColumnsCheckbox;
        private CheckBox discardCondensedErrorsCheckbox;
        private CheckBox discardSensorDataCheckbox;
        private CheckBox limitRowsCheckbox;
        private CheckBox locationNamesCheckbox;
        private CheckBox argosDiagColumnsCheckbox;
        private CheckBox eventColumnsCheckbox;
        private CheckBox moveSourceFilesCheckbox;
        private TextBox moveSourceFilesBox;
        private Button browseMoveSourceFilesButton;
        private RadioButton a1Radio;
        private RadioButton a2Radio;
        private Label smartKeyLabel;
        private TextBox smartKeyBox;
        private Button okButton;
        private Button cancelButton;
        #endregion
        #region Constructor

        public OptionsForm()
        {
            InitializeComponent();
            // The items are the boxed enum values, so a stored datum is selected by equality and
            // read back with a cast rather than through an index.
            datumBox.Items.AddRange(Array.ConvertAll((GpsDatumClass.DatumTypes[])Enum.GetValues(typeof(GpsDatumClass.DatumTypes)), d => (object)d));
        }
        #endregion
        #endregion
        #region Public Methods

        /// <summary>
        /// Shows the settings as they are, on the page asked for, and waits for OK or Cancel.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, Page page)
        {
            // Every control is reloaded on each opening, which throws away edits that a previous
            // Cancel left in this reused window.
            reportFolderBox.Text = AppSettings.ReportDestDir;
            // The index is the enum's integer value, so the item order set in InitializeComponent
            // must follow the enum order; the same holds for the next two lists.
            formatBox.SelectedIndex = (int)AppSettings.ReportFormat;
            fileModeBox.SelectedIndex = (int)AppSettings.ReportFileMode;
            directionBox.SelectedIndex = (int)AppSettings.GpsDirectionFormat;
            datumBox.SelectedItem = AppSettings.GpsUTMDatumType;
            repeatUnitIdCheckbox.Checked = AppSettings.RepeatUnitId;
            separateTimeColumnsCheckbox.Checked = AppSettings.ShowSeparateTimeColumns;
            discardCondensedErrorsCheckbox.Checked = AppSettings.DiscardCondensedErrors;
            discardSensorDataCheckbox.Checked = AppSettings.DiscardSensorData;
            limitRowsCheckbox.Checked = AppSettings.LimitRows65K;
            locationNamesCheckbox.Checked = AppSettings.ShowGoogleEarthLocationNames;
            argosDiagColumnsCheckbox.Checked = AppSettings.ShowArgosDiagColumns;
            eventColumnsCheckbox.Checked = AppSettings.ShowEventColumns;
            moveSourceFilesCheckbox.Checked = AppSettings.MoveSourceFiles;
            moveSourceFilesBox.Text = AppSettings.MoveSourceFilesDest;
            // Setting Checked to the value it already has raises no CheckedChanged event, so the
            // handler is called directly to bring the folder box and its button into step.
            moveSourceFilesCheckbox_CheckedChanged(this, EventArgs.Empty);
            // Both radios are set so that exactly one is checked, whatever state the last opening
            // left.
            a1Radio.Checked = AppSettings.DecimalA1Mode;
            a2Radio.Checked = !AppSettings.DecimalA1Mode;
            smartKeyBox.Text = AppSettings.SmartIntegrateApiKey;
            pages.SelectedIndex = (int)page;
            // This is Form's own one-argument overload, not a recursive call.
            return ShowDialog(owner);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// The OK button has no DialogResult of its own, so the window closes only at the end of
        /// this handler, after every value has been stored; text fields are trimmed before they are
        /// kept.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The file is written once for all the options.
            AppSettings.DelayDiskWrites = true;
            AppSettings.ReportDestDir = reportFolderBox.Text.Trim();
            AppSettings.ReportFormat = (ReportFormat)formatBox.SelectedIndex;
            AppSettings.ReportFileMode = (ReportFileMode)fileModeBox.SelectedIndex;
            AppSettings.GpsDirectionFormat = (GpsDirectionFormat)directionBox.SelectedIndex;
            AppSettings.GpsUTMDatumType = (GpsDatumClass.DatumTypes)datumBox.SelectedItem;
            AppSettings.RepeatUnitId = repeatUnitIdCheckbox.Checked;
            AppSettings.ShowSeparateTimeColumns = separateTimeColumnsCheckbox.Checked;
            AppSettings.DiscardCondensedErrors = discardCondensedErrorsCheckbox.Checked;
            AppSettings.DiscardSensorData = discardSensorDataCheckbox.Checked;
            AppSettings.LimitRows65K = limitRowsCheckbox.Checked;
            AppSettings.ShowGoogleEarthLocationNames = locationNamesCheckbox.Checked;
            AppSettings.ShowArgosDiagColumns = argosDiagColumnsCheckbox.Checked;
            AppSettings.ShowEventColumns = eventColumnsCheckbox.Checked;
            AppSettings.MoveSourceFiles = moveSourceFilesCheckbox.Checked;
            // The destination is stored even when moving is switched off, so it is still there the
            // next time the option is turned on.
            AppSettings.MoveSourceFilesDest = moveSourceFilesBox.Text.Trim();
            AppSettings.DecimalA1Mode = a1Radio.Checked;
            AppSettings.SmartIntegrateApiKey = smartKeyBox.Text.Trim();
            AppSettings.DelayDiskWrites = false;
            DialogResult = DialogResult.OK;
        }

        private void browseReportFolderButton_Click(object sender, EventArgs e)
        {
            BrowseFolder(reportFolderBox);
        }

        private void browseMoveSourceFilesButton_Click(object sender, EventArgs e)
        {
            BrowseFolder(moveSourceFilesBox);
        }

        /// <summary>
        /// Opens the folder browser at the folder now typed; the box changes only if the user picks
        /// OK, and the dialog is disposed either way.
        /// </summary>
        private void BrowseFolder(TextBox folderBox)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = folderBox.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    folderBox.Text = dlg.SelectedPath;
                }
            }
        }

        private void moveSourceFilesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            moveSourceFilesBox.Enabled = moveSourceFilesCheckbox.Checked;
            browseMoveSourceFilesButton.Enabled = moveSourceFilesCheckbox.Checked;
        }
        #endregion
        #region Layout

        /// <summary>
        /// Sets name, text, position and size, and returns the same control with its own type, so
        /// each field is created and placed in one statement.
        /// </summary>
        private static T Place<T>(T control, string name, string text, int x, int y, int width, int height) where T : Control
        {
            control.Name = name;
            control.Text = text;
            control.Location = new System.Drawing.Point(x, y);
            control.Size = new System.Drawing.Size(width, height);
            return control;
        }

        /// <summary>
        /// Creates and places every control, then, with layout suspended, fills the fixed lists,
        /// wires the handlers and adds the controls to their pages; Enter runs the OK handler, and
        /// Esc or Cancel closes with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.pages = Place(new TabControl(), "pages", "", 8, 8, 426, 372);
            this.reportsPage = Place(new TabPage(), "reportsPage", "Reports", 0, 0, 418, 346);
            this.dataFormatsPage = Place(new TabPage(), "dataFormatsPage", "Data Formats", 0, 0, 418, 346);
            this.externalSitesPage = Place(new TabPage(), "externalSitesPage", "External Sites", 0, 0, 418, 346);
            this.reportFolderLabel = Place(new Label(), "reportFolderLabel", "Report &folder:", 8, 12, 96, 20);
            this.reportFolderBox = Place(new TextBox(), "reportFolderBox", "", 108, 12, 222, 20);
            this.browseReportFolderButton = Place(new Button(), "browseReportFolderButton", "&Browse...", 336, 10, 72, 24);
            this.formatLabel = Place(new Label(), "formatLabel", "Report f&ormat:", 8, 42, 96, 20);
            this.formatBox = Place(new ComboBox(), "formatBox", "", 108, 42, 180, 21);
            this.fileModeLabel = Place(new Label(), "fileModeLabel", "&Existing file:", 8, 70, 96, 20);
            this.fileModeBox = Place(new ComboBox(), "fileModeBox", "", 108, 70, 180, 21);
            this.directionLabel = Place(new Label(), "directionLabel", "&Lat/Lon format:", 8, 98, 96, 20);
            this.directionBox = Place(new ComboBox(), "directionBox", "", 108, 98, 180, 21);
            this.datumLabel = Place(new Label(), "datumLabel", "&UTM datum:", 8, 126, 96, 20);
            this.datumBox = Place(new ComboBox(), "datumBox", "", 108, 126, 180, 21);
            this.repeatUnitIdCheckbox = Place(new CheckBox(), "repeatUnitIdCheckbox", "Repeat unit ID on every row", 8, 156, 200, 20);
            this.separateTimeColumnsCheckbox = Place(new CheckBox(), "separateTimeColumnsCheckbox", "Separate date and time columns", 212, 156, 200, 20);
            this.discardCondensedErrorsCheckbox = Place(new CheckBox(), "discardCondensedErrorsCheckbox", "Discard errors in condensed report", 8, 180, 200, 20);
            this.discardSensorDataCheckbox = Place(new CheckBox(), "discardSensorDataCheckbox", "Discard sensor data", 212, 180, 200, 20);
            this.limitRowsCheckbox = Place(new CheckBox(), "limitRowsCheckbox", "Limit reports to 65,000 rows", 8, 204, 200, 20);
            this.locationNamesCheckbox = Place(new CheckBox(), "locationNamesCheckbox", "Google Earth location names", 212, 204, 200, 20);
            this.argosDiagColumnsCheckbox = Place(new CheckBox(), "argosDiagColumnsCheckbox", "Argos diagnostic columns", 8, 228, 200, 20);
            this.eventColumnsCheckbox = Place(new CheckBox(), "eventColumnsCheckbox", "Event columns", 212, 228, 200, 20);
            this.moveSourceFilesCheckbox = Place(new CheckBox(), "moveSourceFilesCheckbox", "&Move converted source files to:", 8, 264, 300, 20);
            this.moveSourceFilesBox = Place(new TextBox(), "moveSourceFilesBox", "", 24, 290, 306, 20);
            this.browseMoveSourceFilesButton = Place(new Button(), "browseMoveSourceFilesButton", "B&rowse...", 336, 288, 72, 24);
            this.a1Radio = Place(new RadioButton(), "a1Radio", "Argos \"A&1\" processing (raw, decimal)", 8, 12, 300, 20);
            this.a2Radio = Place(new RadioButton(), "a2Radio", "Argos \"A&2\" processing (raw, hexadecimal)", 8, 36, 300, 20);
            this.smartKeyLabel = Place(new Label(), "smartKeyLabel", "SMART &API key:", 8, 12, 96, 20);
            this.smartKeyBox = Place(new TextBox(), "smartKeyBox", "", 108, 12, 300, 20);
            this.okButton = Place(new Button(), "okButton", "&OK", 282, 388, 72, 24);
            this.cancelButton = Place(new Button(), "cancelButton", "&Cancel", 362, 388, 72, 24);
            this.pages.SuspendLayout();
            this.SuspendLayout();
            this.formatBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.formatBox.Items.AddRange(new object[] { "Complete", "Condensed", "Both" });
            this.fileModeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.fileModeBox.Items.AddRange(new object[] { "Append data to file", "Overwrite file", "Write a new file" });
            this.directionBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.directionBox.Items.AddRange(new object[] { "Signed (-45.12345)", "Letter (45.12345 S)" });
            this.datumBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.browseReportFolderButton.Click += new EventHandler(this.browseReportFolderButton_Click);
            this.browseMoveSourceFilesButton.Click += new EventHandler(this.browseMoveSourceFilesButton_Click);
            this.moveSourceFilesCheckbox.CheckedChanged += new EventHandler(this.moveSourceFilesCheckbox_CheckedChanged);
            this.reportsPage.Controls.AddRange(new Control[] { this.reportFolderLabel, this.reportFolderBox, this.browseReportFolderButton,
                this.formatLabel, this.formatBox, this.fileModeLabel, this.fileModeBox, this.directionLabel, this.directionBox,
                this.datumLabel, this.datumBox, this.repeatUnitIdCheckbox, this.separateTimeColumnsCheckbox,
                this.discardCondensedErrorsCheckbox, this.discardSensorDataCheckbox, this.limitRowsCheckbox, this.locationNamesCheckbox,
                this.argosDiagColumnsCheckbox, this.eventColumnsCheckbox, this.moveSourceFilesCheckbox, this.moveSourceFilesBox,
                this.browseMoveSourceFilesButton });
            this.dataFormatsPage.Controls.AddRange(new Control[] { this.a1Radio, this.a2Radio });
            this.externalSitesPage.Controls.AddRange(new Control[] { this.smartKeyLabel, this.smartKeyBox });
            this.pages.Controls.AddRange(new Control[] { this.reportsPage, this.dataFormatsPage, this.externalSitesPage });
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.DialogResult = DialogResult.Cancel;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 420);
            this.Controls.AddRange(new Control[] { this.pages, this.okButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
            this.pages.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
