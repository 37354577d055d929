/*
 * Collects the Argos account, folder and period on the UI thread, then runs Download on a
 * background thread. Download asks the web service for the account's programs, then fetches each
 * program's XML for the period and writes one file per program that has a platform with a
 * satellite pass. Every UI change from the background thread goes through Post, which runs it on
 * the UI thread only while the form exists. On success, DownloadCompleted stores the next "new
 * data" start time and hands the files or the folder to the constructor's callback. On a listed
 * exception, it shows the error and re-enables Download. The saved account, folder and last
 * download time live in AppSettings and are shared with later downloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ServiceReference;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Called on the UI thread when a download from the Argos web service has saved its files,
    /// with what the user chose to convert: the download folder (and no files), or the files
    /// (one per program with data; the folder empty); and the Argos platform IDs that had data.
    /// </summary>
    public delegate void ArgosDataDownloadedHandler(DownloadFromArgosForm window, string folder, string[] files, string[] argosIds);

    /// <summary>
    /// Downloads the data of every program of an Argos account from the Argos web service into a
    /// folder, one "&lt;program&gt; &lt;yyyyMMdd_HHmmss&gt;.aws" file per program with data, and hands
    /// the files to the callback given. The download runs on a background thread; its progress,
    /// the saved files and any error (with the service's text) are listed in the results.
    /// </summary>
    public class DownloadFromArgosForm : Form
    {
        /// <summary>
        /// The longest period the Argos web service gives data for.
        /// </summary>
        private const int MaximumDays = 20;

        /// <summary>
        /// Called only from DownloadCompleted, and only when files were saved and the user chose
        /// one of the handled options.
        /// </summary>
        private readonly ArgosDataDownloadedHandler dataDownloaded;

        private Label usernameLabel;
        private TextBox usernameTextBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Label folderLabel;
        private TextBox folderTextBox;
        private Button browseButton;
        private GroupBox dataTypeGroupBox;
        private RadioButton allDataRadioButton;
        private RadioButton newDataRadioButton;
        private RadioButton dateRangeRadioButton;
        private DateTimePicker startDatePicker;
        private Label toLabel;
        private DateTimePicker endDatePicker;
        private Button downloadButton;
        private Label resultsLabel;
        private ListBox resultsListBox;
        private Button closeButton;

        /// <summary>
        /// Raised when the Argos web service accepts the account's username and password.
        /// </summary>
        public event ArgosLoginChangedEventHandler LoginChanged;

        /// <summary>
        /// Raised as the data of each program of the account starts to download.
        /// </summary>
        public event ArgosDownloadUnitChangedEventHandler DownloadUnitChanged;

        /// <summary>
        /// dataDownloaded is called when a download has saved files.
        /// </summary>
        public DownloadFromArgosForm(ArgosDataDownloadedHandler dataDownloaded)
        {
            this.dataDownloaded = dataDownloaded;
            InitializeComponent();
            // The account and folder saved by earlier successful downloads are filled in.
            usernameTextBox.Text = AppSettings.ArgosWebServiceUsername;
            passwordTextBox.Text = AppSettings.ArgosWebServicePassword;
            folderTextBox.Text = AppSettings.ArgosWebServiceDownloadFolder;
            // The date range defaults to the last MaximumDays days up to today, in UTC.
            startDatePicker.Value = DateTime.UtcNow.Date.AddDays(-MaximumDays);
            endDatePicker.Value = DateTime.UtcNow.Date;
            // A value above zero means a download has already stored its end time, so "new data
            // only" can start from it.
            if (AppSettings.ArgosWebServiceLastDownloadTime > 0)
            {
                newDataRadioButton.Checked = true;
            }
            else
            {
                allDataRadioButton.Checked = true;
            }
            // Setting the other radio buttons does not change dateRangeRadioButton, so its handler
            // is called directly to disable the pickers at start.
            dateRangeRadioButton_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The choice of data to download.
        /// </summary>
        private ArgosDownloadDataType DownloadDataType
        {
            get
            {
                if (newDataRadioButton.Checked)
                {
                    return ArgosDownloadDataType.NewDataOnly;
                }
                // When neither "new data" nor "date range" is checked, all available data is
                // downloaded.
                return dateRangeRadioButton.Checked ? ArgosDownloadDataType.DateRange : ArgosDownloadDataType.All;
            }
        }

        private void downloadButton_Click(object sender, EventArgs e)
        {
            // Each attempt starts with an empty results list.
            resultsListBox.Items.Clear();
            string username = usernameTextBox.Text.Trim();
            // The password is not trimmed, unlike the username and the folder.
            string password = passwordTextBox.Text;
            string folder = folderTextBox.Text.Trim();
            if (username.Length == 0 || password.Length == 0)
            {
                AddResult("Enter the username and password of your Argos account.");
                return;
            }
            if (folder.Length == 0)
            {
                AddResult("Choose the folder to save the data in.");
                return;
            }

            // Times are UTC, as the service's. A date range runs from the start of its first day
            // to the end of its last.
            DateTime now = DateTime.UtcNow;
            // The period is clamped to the last MaximumDays days. For example, a last download 5
            // days ago starts there, while one 30 days ago starts 20 days back.
            DateTime oldest = now.AddDays(-MaximumDays);
            DateTime startDate = oldest;
            DateTime endDate = now;
            ArgosDownloadDataType dataType = DownloadDataType;
            if (dataType == ArgosDownloadDataType.NewDataOnly && AppSettings.ArgosWebServiceLastDownloadTime > oldest.Ticks)
            {
                startDate = new DateTime(AppSettings.ArgosWebServiceLastDownloadTime, DateTimeKind.Utc);
            }
            else if (dataType == ArgosDownloadDataType.DateRange)
            {
                startDate = DateTime.SpecifyKind(startDatePicker.Value.Date, DateTimeKind.Utc);
                // The end date becomes the last second of the chosen day, so a range ending on the
                // 2nd ends at 23:59:59 on the 2nd.
                endDate = DateTime.SpecifyKind(endDatePicker.Value.Date.AddDays(1).AddSeconds(-1), DateTimeKind.Utc);
                // This check is made only for a date range; the other two choices always start
                // before now.
                if (startDate > endDate)
                {
                    AddResult("The start date is after the end date.");
                    return;
                }
            }

            try
            {
                // The folder is made absolute so that the saved setting and the file paths do not
                // depend on the current directory; CreateDirectory does nothing if the folder
                // already exists.
                folder = Path.GetFullPath(folder);
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                AddResult("The folder cannot be used: " + ex.Message);
                return;
            }
            // The folder is remembered even if the download then fails.
            AppSettings.ArgosWebServiceDownloadFolder = folder;

            // Disabled so that only one download runs at a time; DownloadCompleted or the error
            // path enables it again.
            downloadButton.Enabled = false;
            AddResult("Connecting to the Argos web service...");
            // The client is created here and used only on the background thread.
            DixServiceClient client = new DixServiceClient();
            // "All" and "new data" both set up the next "new data" start; a date range leaves the
            // stored time unchanged.
            bool newDataStart = dataType != ArgosDownloadDataType.DateRange;
            // The lambda captures the values as they are at the click, so later edits to the form
            // do not affect this download.
            Thread thread = new Thread(() => Download(client, username, password, folder, startDate, endDate, newDataStart));
            thread.IsBackground = true;
            thread.Name = "Argos web service download";
            thread.Start();
        }

        /// <summary>
        /// Runs on the background thread: gets the account's programs, then saves the data of
        /// each program for the period. newDataStart makes the end of the period where the next
        /// "new data only" download starts.
        /// </summary>
        private void Download(DixServiceClient client, string username, string password, string folder, DateTime startDate, DateTime endDate, bool newDataStart)
        {
            // One local-time stamp names every file of this download, so for example program 123
            // saves as "123 20240102_030405.aws".
            string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
            List<string> files = new List<string>();
            List<string> argosIds = new List<string>();
            try
            {
                XmlDocument platformList = LoadXml(client.GetPlatformList(username, password));
                // local-name() matches elements whatever namespace the answer uses.
                XmlNodeList programs = platformList.SelectNodes("//*[local-name()='program']");
                if (programs.Count == 0)
                {
                    // An answer with no programs throws its errors. If the only error is "no
                    // data", or there is none, the loop runs over nothing and the download ends
                    // with "No data was downloaded."
                    ThrowServiceError(platformList);
                }
                // This is posted only after the service has listed programs, so a rejected login
                // leaves the saved account unchanged.
                Post(delegate
                {
                    // The account is remembered once the service has accepted it.
                    AppSettings.ArgosWebServiceUsername = username;
                    AppSettings.ArgosWebServicePassword = password;
                    AddResult("Logged in as " + username + ".");
                    LoginChanged?.Invoke(this, new ArgosLoginEventArgs(username));
                });

                foreach (XmlElement program in programs)
                {
                    // The program number is taken from a child element, or from the attribute when
                    // that element is missing or empty.
                    string programNumber = ChildText(program, "programNumber");
                    if (programNumber.Length == 0)
                    {
                        programNumber = program.GetAttribute("programNumber");
                    }
                    // These ids count all of the program's platforms, with or without data, for
                    // the progress line and the event.
                    string[] platformIds = PlatformIds(program, false);
                    Post(delegate
                    {
                        AddResult(string.Format(CultureInfo.InvariantCulture, "Downloading program {0} ({1} platform{2})...",
                            programNumber, platformIds.Length, platformIds.Length == 1 ? string.Empty : "s"));
                        DownloadUnitChanged?.Invoke(this, new ArgosDownloadUnitEventArgs(programNumber, platformIds));
                    });

                    string xml = client.GetXml(username, password, programNumber, startDate, endDate);
                    XmlDocument data = LoadXml(xml);
                    // Only platforms holding a satellitePass count, so a program whose platforms
                    // have none saves no file.
                    string[] idsWithData = PlatformIds(data.DocumentElement, true);
                    if (idsWithData.Length == 0)
                    {
                        // A real error throws here and ends the whole download, although files
                        // already written stay on disk; a "no data" answer falls through to the
                        // note below.
                        ThrowServiceError(data);
                        Post(delegate { AddResult("Program " + programNumber + ": no data in the period."); });
                        continue;
                    }
                    string file = Path.Combine(folder, programNumber + " " + stamp + ".aws");
                    // The service's XML text is written as received, in UTF-8 without a byte order
                    // mark; an existing file with the same name is overwritten.
                    File.WriteAllText(file, xml, new UTF8Encoding(false));
                    files.Add(file);
                    foreach (string id in idsWithData)
                    {
                        // A platform that appears in several programs is listed once.
                        if (!argosIds.Contains(id))
                        {
                            argosIds.Add(id);
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is WebException || ex is FaultException || ex is XmlException || ex is InvalidDataException ||
                ex is IOException || ex is UnauthorizedAccessException || ex is UriFormatException || ex is NotSupportedException)
            {
                // The exception is captured for the UI thread. No files are handed on and the last
                // download time is not changed.
                Post(delegate
                {
                    AddResult("Error: " + ex.Message);
                    downloadButton.Enabled = true;
                });
                return;
            }
            // newDataStart ? endDate : MinValue passes the period's end (now) as the next "new
            // data" start, and MinValue for a date range.
            Post(delegate { DownloadCompleted(folder, files.ToArray(), argosIds.ToArray(), newDataStart ? endDate : DateTime.MinValue); });
        }

        /// <summary>
        /// Runs on the UI thread when every program's data is saved: lists the files and hands
        /// them, or their folder, to the callback as the user chooses; Cancel hands on nothing.
        /// </summary>
        private void DownloadCompleted(string folder, string[] files, string[] argosIds, DateTime newDataStart)
        {
            // MinValue marks a date range download, which leaves the stored time alone.
            if (newDataStart != DateTime.MinValue)
            {
                // The time is stored even when no program had data, so the next "new data"
                // download starts here.
                AppSettings.ArgosWebServiceLastDownloadTime = newDataStart.Ticks;
            }
            downloadButton.Enabled = true;
            // With no files, the converter is not offered and the callback is not called.
            if (files.Length == 0)
            {
                AddResult("No data was downloaded.");
                return;
            }
            AddResult(string.Format(CultureInfo.InvariantCulture, "Downloaded {0} file(s):", files.Length));
            foreach (string file in files)
            {
                AddResult(file);
            }
            // The user chooses what to convert, as the e-mail download does: the files, or the
            // whole download folder.
            switch (ConvertFilesForm.ShowDialog(this, files, TxParametersType.Argos))
            {
                // Both choices hand on the downloaded files themselves, with an empty folder.
                case ConvertFilesForm.ConvertFilesSelection.SelectedFile:
                case ConvertFilesForm.ConvertFilesSelection.AllNewDataInFolder:
                    dataDownloaded?.Invoke(this, string.Empty, files, argosIds);
                    break;
                // The callback gets the folder and no files, so the conversion works on the folder
                // rather than on this list.
                case ConvertFilesForm.ConvertFilesSelection.AllDownloadedFiles:
                    dataDownloaded?.Invoke(this, folder, new string[0], argosIds);
                    break;
            }
        }

        /// <summary>
        /// Throws the text of the "error" elements of an answer that holds no data, unless it only
        /// says there is no data.
        /// </summary>
        private static void ThrowServiceError(XmlDocument answer)
        {
            StringBuilder text = new StringBuilder();
            foreach (XmlNode error in answer.SelectNodes("//*[local-name()='error']"))
            {
                string message = error.InnerText.Trim();
                // "no data" errors are ignored in any letter case, and the others are joined with
                // "; ". For example, "no data" and "bad login" throw "bad login".
                if (!string.Equals(message, "no data", StringComparison.OrdinalIgnoreCase))
                {
                    text.Append(text.Length > 0 ? "; " : string.Empty).Append(message);
                }
            }
            if (text.Length > 0)
            {
                throw new InvalidDataException(text.ToString());
            }
        }

        /// <summary>
        /// The platformId of the "platform" elements under the node, each once; withData keeps
        /// only those holding a satellitePass.
        /// </summary>
        private static string[] PlatformIds(XmlNode node, bool withData)
        {
            List<string> ids = new List<string>();
            // A null node, such as a document with no root, gives no ids.
            if (node == null)
            {
                return ids.ToArray();
            }
            foreach (XmlElement platform in node.SelectNodes(".//*[local-name()='platform']"))
            {
                string id = ChildText(platform, "platformId");
                // Empty ids are skipped, and a repeated id keeps its first place in the order.
                if (id.Length > 0 && !ids.Contains(id) &&
                    (!withData || platform.SelectSingleNode(".//*[local-name()='satellitePass']") != null))
                {
                    ids.Add(id);
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// The trimmed text of the first child element of the local name, "" when there is none.
        /// </summary>
        private static string ChildText(XmlElement parent, string localName)
        {
            // Only direct children are searched, not deeper elements.
            foreach (XmlNode n in parent.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element && n.LocalName == localName)
                {
                    return n.InnerText.Trim();
                }
            }
            return string.Empty;
        }

        private static XmlDocument LoadXml(string text)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities in the service's answer are not
            // fetched.
            document.XmlResolver = null;
            document.LoadXml(text);
            return document;
        }

        /// <summary>
        /// Runs the action on the UI thread, unless the form has been closed.
        /// </summary>
        private void Post(MethodInvoker action)
        {
            try
            {
                // IsDisposed is checked first, but the handle can still go between the check and
                // BeginInvoke, which is why the exception below is caught.
                if (!IsDisposed)
                {
                    BeginInvoke(action);
                }
            }
            catch (InvalidOperationException)
            {
                // The form was closed during the download.
            }
        }

        private void AddResult(string text)
        {
            // Items.Add returns the new item's index, so setting TopIndex scrolls to the newest
            // line.
            resultsListBox.TopIndex = resultsListBox.Items.Add(text);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Select the folder to save the data downloaded from the Argos web service in";
                // The browser opens at the folder currently typed in.
                dialog.SelectedPath = folderTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    folderTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void dateRangeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The pickers are used only for a date range.
            startDatePicker.Enabled = endDatePicker.Enabled = dateRangeRadioButton.Checked;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Enter starts a download through AcceptButton, and Escape closes the form through
        /// CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.usernameLabel = new System.Windows.Forms.Label();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.folderLabel = new System.Windows.Forms.Label();
            this.folderTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.dataTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.allDataRadioButton = new System.Windows.Forms.RadioButton();
            this.newDataRadioButton = new System.Windows.Forms.RadioButton();
            this.dateRangeRadioButton = new System.Windows.Forms.RadioButton();
            this.startDatePicker = new System.Windows.Forms.DateTimePicker();
            this.toLabel = new System.Windows.Forms.Label();
            this.endDatePicker = new System.Windows.Forms.DateTimePicker();
            this.downloadButton = new System.Windows.Forms.Button();
            this.resultsLabel = new System.Windows.Forms.Label();
            this.resultsListBox = new System.Windows.Forms.ListBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.dataTypeGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // usernameLabel
            //
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.Location = new System.Drawing.Point(12, 15);
            this.usernameLabel.Name = "usernameLabel";
            this.usernameLabel.TabIndex = 0;
            this.usernameLabel.Text = "Username:";
            //
            // usernameTextBox
            //
            this.usernameTextBox.Location = new System.Drawing.Point(110, 12);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(200, 20);
            this.usernameTextBox.TabIndex = 1;
            //
            // passwordLabel
            //
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(12, 41);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 2;
            this.passwordLabel.Text = "Password:";
            //
            // passwordTextBox
            //
            this.passwordTextBox.Location = new System.Drawing.Point(110, 38);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(200, 20);
            this.passwordTextBox.TabIndex = 3;
            this.passwordTextBox.UseSystemPasswordChar = true;
            //
            // folderLabel
            //
            this.folderLabel.AutoSize = true;
            this.folderLabel.Location = new System.Drawing.Point(12, 67);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.TabIndex = 4;
            this.folderLabel.Text = "Download Folder:";
            //
            // folderTextBox
            //
            this.folderTextBox.Location = new System.Drawing.Point(110, 64);
            this.folderTextBox.Name = "folderTextBox";
            this.folderTextBox.Size = new System.Drawing.Size(261, 20);
            this.folderTextBox.TabIndex = 5;
            //
            // browseButton
            //
            this.browseButton.Location = new System.Drawing.Point(377, 62);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 6;
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            //
            // dataTypeGroupBox
            //
            this.dataTypeGroupBox.Controls.Add(this.allDataRadioButton);
            this.dataTypeGroupBox.Controls.Add(this.newDataRadioButton);
            this.dataTypeGroupBox.Controls.Add(this.dateRangeRadioButton);
            this.dataTypeGroupBox.Controls.Add(this.startDatePicker);
            this.dataTypeGroupBox.Controls.Add(this.toLabel);
            this.dataTypeGroupBox.Controls.Add(this.endDatePicker);
            this.dataTypeGroupBox.Location = new System.Drawing.Point(12, 94);
            this.dataTypeGroupBox.Name = "dataTypeGroupBox";
            this.dataTypeGroupBox.Size = new System.Drawing.Size(440, 98);
            this.dataTypeGroupBox.TabIndex = 7;
            this.dataTypeGroupBox.TabStop = false;
            this.dataTypeGroupBox.Text = "Data to Download";
            //
            // allDataRadioButton
            //
            this.allDataRadioButton.AutoSize = true;
            this.allDataRadioButton.Location = new System.Drawing.Point(10, 19);
            this.allDataRadioButton.Name = "allDataRadioButton";
            this.allDataRadioButton.TabIndex = 0;
            this.allDataRadioButton.Text = "All available data (the last 20 days)";
            //
            // newDataRadioButton
            //
            this.newDataRadioButton.AutoSize = true;
            this.newDataRadioButton.Location = new System.Drawing.Point(10, 43);
            this.newDataRadioButton.Name = "newDataRadioButton";
            this.newDataRadioButton.TabIndex = 1;
            this.newDataRadioButton.Text = "New data only (since the last download)";
            //
            // dateRangeRadioButton
            //
            this.dateRangeRadioButton.AutoSize = true;
            this.dateRangeRadioButton.Location = new System.Drawing.Point(10, 69);
            this.dateRangeRadioButton.Name = "dateRangeRadioButton";
            this.dateRangeRadioButton.TabIndex = 2;
            this.dateRangeRadioButton.Text = "From (UTC):";
            this.dateRangeRadioButton.CheckedChanged += new System.EventHandler(this.dateRangeRadioButton_CheckedChanged);
            //
            // startDatePicker
            //
            this.startDatePicker.CustomFormat = "yyyy.MM.dd";
            this.startDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDatePicker.Location = new System.Drawing.Point(110, 66);
            this.startDatePicker.Name = "startDatePicker";
            this.startDatePicker.Size = new System.Drawing.Size(110, 20);
            this.startDatePicker.TabIndex = 3;
            //
            // toLabel
            //
            this.toLabel.AutoSize = true;
            this.toLabel.Location = new System.Drawing.Point(230, 70);
            this.toLabel.Name = "toLabel";
            this.toLabel.TabIndex = 4;
            this.toLabel.Text = "To:";
            //
            // endDatePicker
            //
            this.endDatePicker.CustomFormat = "yyyy.MM.dd";
            this.endDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.endDatePicker.Location = new System.Drawing.Point(260, 66);
            this.endDatePicker.Name = "endDatePicker";
            this.endDatePicker.Size = new System.Drawing.Size(110, 20);
            this.endDatePicker.TabIndex = 5;
            //
            // downloadButton
            //
            this.downloadButton.Location = new System.Drawing.Point(377, 200);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new System.Drawing.Size(75, 23);
            this.downloadButton.TabIndex = 8;
            this.downloadButton.Text = "Download";
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
            //
            // resultsLabel
            //
            this.resultsLabel.AutoSize = true;
            this.resultsLabel.Location = new System.Drawing.Point(12, 210);
            this.resultsLabel.Name = "resultsLabel";
            this.resultsLabel.TabIndex = 9;
            this.resultsLabel.Text = "Results:";
            //
            // resultsListBox
            //
            this.resultsListBox.HorizontalScrollbar = true;
            this.resultsListBox.Location = new System.Drawing.Point(12, 229);
            this.resultsListBox.Name = "resultsListBox";
            this.resultsListBox.Size = new System.Drawing.Size(440, 147);
            this.resultsListBox.TabIndex = 10;
            //
            // closeButton
            //
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(377, 387);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 11;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            //
            // DownloadFromArgosForm
            //
            this.AcceptButton = this.downloadButton;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(464, 422);
            this.Controls.Add(this.usernameLabel);
            this.Controls.Add(this.usernameTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.folderLabel);
            this.Controls.Add(this.folderTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.dataTypeGroupBox);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.resultsLabel);
            this.Controls.Add(this.resultsListBox);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "DownloadFromArgosForm";
            this.Text = "Zennetia Data Converter - Download from Argos Web Service";
            this.dataTypeGroupBox.ResumeLayout(false);
            this.dataTypeGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
