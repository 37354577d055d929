namespace Zennetia.Tdc
{
	partial class DownloadFromEmailForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadFromEmailForm));
			this.stopButton = new System.Windows.Forms.Button();
			this.downloadButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.browseFolderButton = new System.Windows.Forms.Button();
			this.downloadFolderLabel = new System.Windows.Forms.Label();
			this.downloadFolderTB = new System.Windows.Forms.TextBox();
			this.convertAllDataLink = new System.Windows.Forms.LinkLabel();
			this.usernameTB = new System.Windows.Forms.TextBox();
			this.usernameLabel = new System.Windows.Forms.Label();
			this.configureButton = new System.Windows.Forms.Button();
			this.downloadTimeTB = new System.Windows.Forms.TextBox();
			this.downloadTimeLabel = new System.Windows.Forms.Label();
			this.forwardingLabel = new System.Windows.Forms.Label();
			this.forwardingConfigureButton = new System.Windows.Forms.Button();
			this.forwardingTB = new System.Windows.Forms.TextBox();
			this.continuousResultsLogFileBox = new System.Windows.Forms.TextBox();
			this.continuousCombobox = new System.Windows.Forms.ComboBox();
			this.continuousRadio = new System.Windows.Forms.RadioButton();
			this.newDataRadio = new System.Windows.Forms.RadioButton();
			this.allDataRadio = new System.Windows.Forms.RadioButton();
			this.downloadTypeLabel = new System.Windows.Forms.Label();
			this.statusAndResultsSplitter = new System.Windows.Forms.SplitContainer();
			this.statusView = new ListViewFillColumn();
			this.statusColumn = new System.Windows.Forms.ColumnHeader();
			this.resultsView = new GeneratedReportsListView();
			this.resultsColumn = new System.Windows.Forms.ColumnHeader();
			this.continuousDownloadTimer = new System.Windows.Forms.Timer(this.components);
			this.downloadFolderAndEmailPanel = new System.Windows.Forms.Panel();
			this.lincAccountLabel = new System.Windows.Forms.Label();
			this.forwardingPanel = new System.Windows.Forms.Panel();
			this.resultsPanel = new System.Windows.Forms.Panel();
			this.tt = new System.Windows.Forms.ToolTip(this.components);
			this.zennetiaWebUsername = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.statusAndResultsSplitter)).BeginInit();
			this.statusAndResultsSplitter.Panel1.SuspendLayout();
			this.statusAndResultsSplitter.Panel2.SuspendLayout();
			this.statusAndResultsSplitter.SuspendLayout();
			this.downloadFolderAndEmailPanel.SuspendLayout();
			this.forwardingPanel.SuspendLayout();
			this.resultsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// stopButton
			// 
			this.stopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.stopButton.Location = new System.Drawing.Point(471, 224);
			this.stopButton.Name = "stopButton";
			this.stopButton.Size = new System.Drawing.Size(72, 24);
			this.stopButton.TabIndex = 14;
			this.stopButton.Text = "&Stop";
			this.tt.SetToolTip(this.stopButton, "Cancel the current download attempt (and don't schedule any more attempts if downloading data continuously).");
			this.stopButton.Visible = false;
			this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
			// 
			// downloadButton
			// 
			this.downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadButton.Enabled = false;
			this.downloadButton.Location = new System.Drawing.Point(471, 224);
			this.downloadButton.Name = "downloadButton";
			this.downloadButton.Size = new System.Drawing.Size(72, 24);
			this.downloadButton.TabIndex = 13;
			this.downloadButton.Text = "&Download";
			this.tt.SetToolTip(this.downloadButton, "Download data from your dedicated email account.");
			this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
			// 
			// helpButton
			// 
			this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.helpButton.Location = new System.Drawing.Point(12, 224);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(72, 24);
			this.helpButton.TabIndex = 11;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(549, 224);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(72, 24);
			this.closeButton.TabIndex = 15;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// browseFolderButton
			// 
			this.browseFolderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browseFolderButton.Location = new System.Drawing.Point(540, 21);
			this.browseFolderButton.Name = "browseFolderButton";
			this.browseFolderButton.Size = new System.Drawing.Size(81, 24);
			this.browseFolderButton.TabIndex = 2;
			this.browseFolderButton.Text = "&Browse...";
			this.tt.SetToolTip(this.browseFolderButton, "Browse to select the folder where TDC will store the unconverted email.  Converted reports are always stored in the Reports folder.");
			this.browseFolderButton.Click += new System.EventHandler(this.browseFolderButton_Click);
			// 
			// downloadFolderLabel
			// 
			this.downloadFolderLabel.AutoSize = true;
			this.downloadFolderLabel.Location = new System.Drawing.Point(24, 27);
			this.downloadFolderLabel.Name = "downloadFolderLabel";
			this.downloadFolderLabel.Size = new System.Drawing.Size(90, 13);
			this.downloadFolderLabel.TabIndex = 0;
			this.downloadFolderLabel.Text = "Download Folder:";
			this.tt.SetToolTip(this.downloadFolderLabel, "Specifies the folder where TDC will store the unconverted email.  Converted reports are always stored in the Reports folder.");
			// 
			// downloadFolderTB
			// 
			this.downloadFolderTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadFolderTB.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.downloadFolderTB.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.downloadFolderTB.Location = new System.Drawing.Point(135, 24);
			this.downloadFolderTB.Name = "downloadFolderTB";
			this.downloadFolderTB.Size = new System.Drawing.Size(399, 20);
			this.downloadFolderTB.TabIndex = 1;
			this.tt.SetToolTip(this.downloadFolderTB, "Specifies the folder where TDC will store the unconverted email.  Converted reports are always stored in the Reports folder.");
			// 
			// convertAllDataLink
			// 
			this.convertAllDataLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.convertAllDataLink.AutoSize = true;
			this.convertAllDataLink.Location = new System.Drawing.Point(228, 230);
			this.convertAllDataLink.Name = "convertAllDataLink";
			this.convertAllDataLink.Size = new System.Drawing.Size(142, 13);
			this.convertAllDataLink.TabIndex = 12;
			this.convertAllDataLink.TabStop = true;
			this.convertAllDataLink.Text = "Convert all downloaded data";
			this.tt.SetToolTip(this.convertAllDataLink, "Convert all downloaded data into CSV and Google Earth files (using the main TDC window).");
			this.convertAllDataLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.convertAllDataLink_LinkClicked);
			// 
			// usernameTB
			// 
			this.usernameTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.usernameTB.Location = new System.Drawing.Point(135, 59);
			this.usernameTB.Name = "usernameTB";
			this.usernameTB.ReadOnly = true;
			this.usernameTB.Size = new System.Drawing.Size(399, 20);
			this.usernameTB.TabIndex = 4;
			this.tt.SetToolTip(this.usernameTB, "Identifies the dedicated email account or the LiNC username for receiving data.  Press the Configure button to change this account.");
			// 
			// usernameLabel
			// 
			this.usernameLabel.AutoSize = true;
			this.usernameLabel.Location = new System.Drawing.Point(38, 62);
			this.usernameLabel.Name = "usernameLabel";
			this.usernameLabel.Size = new System.Drawing.Size(76, 13);
			this.usernameLabel.TabIndex = 3;
			this.usernameLabel.Text = "Email Address:";
			this.tt.SetToolTip(this.usernameLabel, "Identifies the dedicated email account for receiving data.  Press the Configure button to change this account.");
			// 
			// configureButton
			// 
			this.configureButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.configureButton.Location = new System.Drawing.Point(540, 56);
			this.configureButton.Name = "configureButton";
			this.configureButton.Size = new System.Drawing.Size(81, 24);
			this.configureButton.TabIndex = 5;
			this.configureButton.Text = "Con&figure...";
			this.tt.SetToolTip(this.configureButton, "Identifies the dedicated email account for receiving data.  Press the Configure button to change this account.");
			this.configureButton.Click += new System.EventHandler(this.configureButton_Click);
			// 
			// downloadTimeTB
			// 
			this.downloadTimeTB.Location = new System.Drawing.Point(132, 44);
			this.downloadTimeTB.Name = "downloadTimeTB";
			this.downloadTimeTB.ReadOnly = true;
			this.downloadTimeTB.Size = new System.Drawing.Size(143, 20);
			this.downloadTimeTB.TabIndex = 6;
			this.downloadTimeTB.Text = "2012.08.08 22:22:22";
			this.tt.SetToolTip(this.downloadTimeTB, "Starting time of the last download attempt.");
			// 
			// downloadTimeLabel
			// 
			this.downloadTimeLabel.AutoSize = true;
			this.downloadTimeLabel.Location = new System.Drawing.Point(9, 47);
			this.downloadTimeLabel.Name = "downloadTimeLabel";
			this.downloadTimeLabel.Size = new System.Drawing.Size(107, 13);
			this.downloadTimeLabel.TabIndex = 5;
			this.downloadTimeLabel.Text = "Last Download Time:";
			this.tt.SetToolTip(this.downloadTimeLabel, "Starting time of the last download attempt.");
			// 
			// forwardingLabel
			// 
			this.forwardingLabel.AutoSize = true;
			this.forwardingLabel.Location = new System.Drawing.Point(24, 12);
			this.forwardingLabel.Name = "forwardingLabel";
			this.forwardingLabel.Size = new System.Drawing.Size(90, 13);
			this.forwardingLabel.TabIndex = 0;
			this.forwardingLabel.Text = "Email Forwarding:";
			this.tt.SetToolTip(this.forwardingLabel, "Identifies whether TDC is configured to forward priority Iridium messages on to other email addresses.");
			// 
			// forwardingConfigureButton
			// 
			this.forwardingConfigureButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.forwardingConfigureButton.Location = new System.Drawing.Point(540, 6);
			this.forwardingConfigureButton.Name = "forwardingConfigureButton";
			this.forwardingConfigureButton.Size = new System.Drawing.Size(81, 24);
			this.forwardingConfigureButton.TabIndex = 2;
			this.forwardingConfigureButton.Text = "&Recipients...";
			this.tt.SetToolTip(this.forwardingConfigureButton, "Press this button to specify the types of messages to forward and where to send them.");
			this.forwardingConfigureButton.Click += new System.EventHandler(this.forwardingConfigureButton_Click);
			// 
			// forwardingTB
			// 
			this.forwardingTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.forwardingTB.Location = new System.Drawing.Point(135, 9);
			this.forwardingTB.Name = "forwardingTB";
			this.forwardingTB.ReadOnly = true;
			this.forwardingTB.Size = new System.Drawing.Size(399, 20);
			this.forwardingTB.TabIndex = 1;
			this.tt.SetToolTip(this.forwardingTB, "Identifies whether TDC is configured to forward priority Iridium messages on to other email addresses.");
			// 
			// continuousResultsLogFileBox
			// 
			this.continuousResultsLogFileBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.continuousResultsLogFileBox.BackColor = System.Drawing.SystemColors.Control;
			this.continuousResultsLogFileBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.continuousResultsLogFileBox.Location = new System.Drawing.Point(294, 47);
			this.continuousResultsLogFileBox.Name = "continuousResultsLogFileBox";
			this.continuousResultsLogFileBox.Size = new System.Drawing.Size(327, 13);
			this.continuousResultsLogFileBox.TabIndex = 7;
			this.continuousResultsLogFileBox.Text = "Logging results to file C:\\Test.log";
			this.tt.SetToolTip(this.continuousResultsLogFileBox, "Indicates the file where TDC is logging the results of each attempt when downloading continuously.");
			this.continuousResultsLogFileBox.SizeChanged += new System.EventHandler(this.continuousResultsLogFileBox_SizeChanged);
			// 
			// continuousCombobox
			// 
			this.continuousCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.continuousCombobox.FormattingEnabled = true;
			this.continuousCombobox.Location = new System.Drawing.Point(510, 9);
			this.continuousCombobox.Name = "continuousCombobox";
			this.continuousCombobox.Size = new System.Drawing.Size(80, 21);
			this.continuousCombobox.TabIndex = 4;
			this.tt.SetToolTip(this.continuousCombobox, "Indicates how long TDC should wait between attempts when downloading data continuously.");
			this.continuousCombobox.SelectedIndexChanged += new System.EventHandler(this.continuousCombobox_SelectedIndexChanged);
			// 
			// continuousRadio
			// 
			this.continuousRadio.AutoSize = true;
			this.continuousRadio.Location = new System.Drawing.Point(294, 10);
			this.continuousRadio.Name = "continuousRadio";
			this.continuousRadio.Size = new System.Drawing.Size(210, 17);
			this.continuousRadio.TabIndex = 3;
			this.continuousRadio.TabStop = true;
			this.continuousRadio.Text = "Continuously download new data every";
			this.tt.SetToolTip(this.continuousRadio, "Specifies whether to download all data, only new email since the last TDC download, or check for new email continuously until the Stop button is pressed.");
			this.continuousRadio.UseVisualStyleBackColor = true;
			this.continuousRadio.CheckedChanged += new System.EventHandler(this.downloadTypeRadio_CheckedChanged);
			// 
			// newDataRadio
			// 
			this.newDataRadio.AutoSize = true;
			this.newDataRadio.Location = new System.Drawing.Point(208, 10);
			this.newDataRadio.Name = "newDataRadio";
			this.newDataRadio.Size = new System.Drawing.Size(71, 17);
			this.newDataRadio.TabIndex = 2;
			this.newDataRadio.TabStop = true;
			this.newDataRadio.Text = "New data";
			this.tt.SetToolTip(this.newDataRadio, "Specifies whether to download all data, only new email since the last TDC download, or check for new email continuously until the Stop button is pressed.");
			this.newDataRadio.UseVisualStyleBackColor = true;
			this.newDataRadio.CheckedChanged += new System.EventHandler(this.downloadTypeRadio_CheckedChanged);
			// 
			// allDataRadio
			// 
			this.allDataRadio.AutoSize = true;
			this.allDataRadio.Location = new System.Drawing.Point(132, 10);
			this.allDataRadio.Name = "allDataRadio";
			this.allDataRadio.Size = new System.Drawing.Size(60, 17);
			this.allDataRadio.TabIndex = 1;
			this.allDataRadio.TabStop = true;
			this.allDataRadio.Text = "All data";
			this.tt.SetToolTip(this.allDataRadio, "Specifies whether to download all data, only new email since the last TDC download, or check for new email continuously until the Stop button is pressed.");
			this.allDataRadio.UseVisualStyleBackColor = true;
			this.allDataRadio.CheckedChanged += new System.EventHandler(this.downloadTypeRadio_CheckedChanged);
			// 
			// downloadTypeLabel
			// 
			this.downloadTypeLabel.AutoSize = true;
			this.downloadTypeLabel.Location = new System.Drawing.Point(29, 12);
			this.downloadTypeLabel.Name = "downloadTypeLabel";
			this.downloadTypeLabel.Size = new System.Drawing.Size(85, 13);
			this.downloadTypeLabel.TabIndex = 0;
			this.downloadTypeLabel.Text = "Download Type:";
			this.tt.SetToolTip(this.downloadTypeLabel, "Specifies whether to download all data, only new email since the last TDC download, or check for new email continuously until the Stop button is pressed.");
			// 
			// statusAndResultsSplitter
			// 
			this.statusAndResultsSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.statusAndResultsSplitter.Location = new System.Drawing.Point(10, 83);
			this.statusAndResultsSplitter.Name = "statusAndResultsSplitter";
			// 
			// statusAndResultsSplitter.Panel1
			// 
			this.statusAndResultsSplitter.Panel1.Controls.Add(this.statusView);
			// 
			// statusAndResultsSplitter.Panel2
			// 
			this.statusAndResultsSplitter.Panel2.Controls.Add(this.resultsView);
			this.statusAndResultsSplitter.Size = new System.Drawing.Size(613, 133);
			this.statusAndResultsSplitter.SplitterDistance = 203;
			this.statusAndResultsSplitter.TabIndex = 10;
			// 
			// statusView
			// 
			this.statusView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.statusView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.statusColumn});
			this.statusView.FillColumnAfterColumnResize = false;
			this.statusView.FillColumnIndex = 0;
			this.statusView.FillColumnMinimumWidth = 0;
			this.statusView.Location = new System.Drawing.Point(4, 0);
			this.statusView.Name = "statusView";
			this.statusView.Size = new System.Drawing.Size(195, 130);
			this.statusView.TabIndex = 0;
			this.tt.SetToolTip(this.statusView, "Status of the current download attempt.");
			this.statusView.UseCompatibleStateImageBehavior = false;
			// 
			// statusColumn
			// 
			this.statusColumn.Text = "Download Status";
			this.statusColumn.Width = 191;
			// 
			// resultsView
			// 
			this.resultsView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.resultsView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.resultsColumn});
			this.resultsView.FillColumnAfterColumnResize = true;
			this.resultsView.FillColumnIndex = 0;
			this.resultsView.FillColumnMinimumWidth = 40;
			this.resultsView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.resultsView.Location = new System.Drawing.Point(4, 0);
			this.resultsView.MultiSelect = false;
			this.resultsView.Name = "resultsView";
			this.resultsView.Size = new System.Drawing.Size(398, 130);
			this.resultsView.TabIndex = 0;
			this.tt.SetToolTip(this.resultsView, "Results of the download attempt.  Click on an individual file to convert it.");
			this.resultsView.UseCompatibleStateImageBehavior = false;
			this.resultsView.GeneratedFileClicked += new GeneratedFileClickedHandler(this.resultsView_GeneratedFileClicked);
			// 
			// resultsColumn
			// 
			this.resultsColumn.Text = "Download Results";
			this.resultsColumn.Width = 394;
			// 
			// continuousDownloadTimer
			// 
			this.continuousDownloadTimer.Interval = 1000;
			this.continuousDownloadTimer.Tick += new System.EventHandler(this.continuousDownloadTimer_Tick);
			// 
			// downloadFolderAndEmailPanel
			// 
			this.downloadFolderAndEmailPanel.BackColor = System.Drawing.Color.Transparent;
			this.downloadFolderAndEmailPanel.Controls.Add(this.zennetiaWebUsername);
			this.downloadFolderAndEmailPanel.Controls.Add(this.usernameTB);
			this.downloadFolderAndEmailPanel.Controls.Add(this.configureButton);
			this.downloadFolderAndEmailPanel.Controls.Add(this.downloadFolderLabel);
			this.downloadFolderAndEmailPanel.Controls.Add(this.downloadFolderTB);
			this.downloadFolderAndEmailPanel.Controls.Add(this.browseFolderButton);
			this.downloadFolderAndEmailPanel.Controls.Add(this.lincAccountLabel);
			this.downloadFolderAndEmailPanel.Controls.Add(this.usernameLabel);
			this.downloadFolderAndEmailPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.downloadFolderAndEmailPanel.Location = new System.Drawing.Point(0, 0);
			this.downloadFolderAndEmailPanel.Name = "downloadFolderAndEmailPanel";
			this.downloadFolderAndEmailPanel.Size = new System.Drawing.Size(633, 85);
			this.downloadFolderAndEmailPanel.TabIndex = 16;
			// 
			// lincAccountLabel
			// 
			this.lincAccountLabel.AutoSize = true;
			this.lincAccountLabel.Location = new System.Drawing.Point(30, 62);
			this.lincAccountLabel.Name = "lincAccountLabel";
			this.lincAccountLabel.Size = new System.Drawing.Size(84, 13);
			this.lincAccountLabel.TabIndex = 6;
			this.lincAccountLabel.Text = "LiNC Username:";
			// 
			// forwardingPanel
			// 
			this.forwardingPanel.BackColor = System.Drawing.Color.Transparent;
			this.forwardingPanel.Controls.Add(this.forwardingLabel);
			this.forwardingPanel.Controls.Add(this.forwardingTB);
			this.forwardingPanel.Controls.Add(this.forwardingConfigureButton);
			this.forwardingPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.forwardingPanel.Location = new System.Drawing.Point(0, 85);
			this.forwardingPanel.Name = "forwardingPanel";
			this.forwardingPanel.Size = new System.Drawing.Size(633, 35);
			this.forwardingPanel.TabIndex = 17;
			// 
			// resultsPanel
			// 
			this.resultsPanel.BackColor = System.Drawing.Color.Transparent;
			this.resultsPanel.Controls.Add(this.statusAndResultsSplitter);
			this.resultsPanel.Controls.Add(this.convertAllDataLink);
			this.resultsPanel.Controls.Add(this.closeButton);
			this.resultsPanel.Controls.Add(this.helpButton);
			this.resultsPanel.Controls.Add(this.continuousResultsLogFileBox);
			this.resultsPanel.Controls.Add(this.downloadTypeLabel);
			this.resultsPanel.Controls.Add(this.continuousCombobox);
			this.resultsPanel.Controls.Add(this.downloadTimeLabel);
			this.resultsPanel.Controls.Add(this.continuousRadio);
			this.resultsPanel.Controls.Add(this.downloadTimeTB);
			this.resultsPanel.Controls.Add(this.newDataRadio);
			this.resultsPanel.Controls.Add(this.allDataRadio);
			this.resultsPanel.Controls.Add(this.downloadButton);
			this.resultsPanel.Controls.Add(this.stopButton);
			this.resultsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.resultsPanel.Location = new System.Drawing.Point(0, 120);
			this.resultsPanel.Name = "resultsPanel";
			this.resultsPanel.Size = new System.Drawing.Size(633, 260);
			this.resultsPanel.TabIndex = 18;
			// 
			// zennetiaWebUsername
			// 
			this.zennetiaWebUsername.AutoSize = true;
			this.zennetiaWebUsername.Location = new System.Drawing.Point(56, 62);
			this.zennetiaWebUsername.Name = "zennetiaWebUsername";
			this.zennetiaWebUsername.Size = new System.Drawing.Size(58, 13);
			this.zennetiaWebUsername.TabIndex = 7;
			this.zennetiaWebUsername.Text = "Username:";
			// 
			// DownloadFromEmailForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(633, 380);
			this.Controls.Add(this.resultsPanel);
			this.Controls.Add(this.forwardingPanel);
			this.Controls.Add(this.downloadFolderAndEmailPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DownloadFromEmailForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Download Data Online";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DownloadFromEmail_HelpRequested);
			this.statusAndResultsSplitter.Panel1.ResumeLayout(false);
			this.statusAndResultsSplitter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusAndResultsSplitter)).EndInit();
			this.statusAndResultsSplitter.ResumeLayout(false);
			this.downloadFolderAndEmailPanel.ResumeLayout(false);
			this.downloadFolderAndEmailPanel.PerformLayout();
			this.forwardingPanel.ResumeLayout(false);
			this.forwardingPanel.PerformLayout();
			this.resultsPanel.ResumeLayout(false);
			this.resultsPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Button stopButton;
		private System.Windows.Forms.Button downloadButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.TextBox downloadFolderTB;
		private System.Windows.Forms.Label downloadFolderLabel;
		private System.Windows.Forms.Button browseFolderButton;
		private System.Windows.Forms.LinkLabel convertAllDataLink;
		private System.Windows.Forms.Button configureButton;
		private System.Windows.Forms.TextBox usernameTB;
		private System.Windows.Forms.Label usernameLabel;
		private System.Windows.Forms.ColumnHeader resultsColumn;
		private GeneratedReportsListView resultsView;
		private System.Windows.Forms.TextBox downloadTimeTB;
		private System.Windows.Forms.Label downloadTimeLabel;
		private System.Windows.Forms.Label forwardingLabel;
		private System.Windows.Forms.Button forwardingConfigureButton;
		private System.Windows.Forms.TextBox forwardingTB;
		private System.Windows.Forms.Label downloadTypeLabel;
		private System.Windows.Forms.RadioButton continuousRadio;
		private System.Windows.Forms.RadioButton newDataRadio;
		private System.Windows.Forms.RadioButton allDataRadio;
		private System.Windows.Forms.ComboBox continuousCombobox;
		private System.Windows.Forms.SplitContainer statusAndResultsSplitter;
		private ListViewFillColumn statusView;
		private System.Windows.Forms.ColumnHeader statusColumn;
		private System.Windows.Forms.Timer continuousDownloadTimer;
		private System.Windows.Forms.TextBox continuousResultsLogFileBox;
		private System.Windows.Forms.Panel downloadFolderAndEmailPanel;
		private System.Windows.Forms.Panel forwardingPanel;
		private System.Windows.Forms.Panel resultsPanel;
		private System.Windows.Forms.ToolTip tt;
		private System.Windows.Forms.Label lincAccountLabel;
		private System.Windows.Forms.Label zennetiaWebUsername;
	}
}
