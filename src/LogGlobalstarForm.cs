/*
 * Lets the user pick a USB cable or serial port and a log file, asks the unit to turn on
 * Globalstar logging through a TppSession, and then listens on that port at 57600 baud. Received
 * text goes to either the serial DataReceived handler or the USB BytesReceived handler, and both
 * hand it to OnStringRead. OnStringRead appends the raw text to the log file and buffers it in
 * partialMessage. Complete CRLF-ended lines are parsed and posted to the UI thread, which adds
 * them to the list view. StopLogging closes the port and asks the unit to disable logging; it runs
 * on Stop and again when the form closes. Four USB detectors keep the port list current as cables
 * come and go.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tpp;
using Zennetia.Usb;
using Zennetia.Windows;
using Timer = System.Threading.Timer;

namespace Zennetia.Tdc
{
	/// <summary>Log Globalstar Messages dialog</summary>
	public class LogGlobalstarForm : Form
	{
		private IContainer components;
		#pragma warning disable 0169
		/// <summary>
		/// Caps the list view; the oldest rows beyond this count are dropped, but the log file
		/// still gets every byte.
		/// </summary>
		private const int MAX_MESSAGES_TO_DISPLAY = 1000;
		private ComboBox portNumber;
		private TextBox resultsTB;
		private Label resultsLabel;
		private Label portLabel;
		private Button startButton;
		private Button stopButton;
		private Button helpButton;
		private Label outputFileLabel;
		private TextBox outputFileTB;
		private Button browseOutputButton;
		private Button closeButton;
		private ToolTip tt;
		private Label messagesLabel;
		private Button clearMessagesButton;
		private ListViewFillColumn messageListView;
		private ColumnHeader timeColumn;
		private ColumnHeader esnColumn;
		private ColumnHeader lengthColumn;
		private ColumnHeader messageColumn;
		private TextBox unitInfoTB;

		/// <summary>
		/// Counts parsed messages since the form opened; it is incremented on the receive thread
		/// and is not reset by Clear.
		/// </summary>
		private int messageCount;
		/// <summary>
		/// Holds received text that has not yet ended in CRLF, carried between reads until
		/// CheckForCompleteMessage can split it.
		/// </summary>
		private string partialMessage;
		private TppSession tpp;
		/// <summary>
		/// At most one of sp and usbSession is open at a time; StopLogging disposes whichever is
		/// set.
		/// </summary>
		private SerialPort sp;
		private UsbSession usbSession;
		private SiLabsUSB.UsbDeviceDetector detector7;
		private SiLabsUSB.UsbDeviceDetector detectorA;
		private SiLabsUSB.UsbDeviceDetector detectorB;
		private SiLabsUSB.UsbDeviceDetector detectorC;

		private enum State { Closed, Open };
		private delegate void MessageReceivedHandler(string messageTime, uint esn, int length, string data);

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				// Unhooks the detectors so a device change after disposal cannot BeginInvoke onto
				// a disposed form.
				this.detector7.DeviceChanged -= detector_DeviceChanged;
				this.detectorA.DeviceChanged -= detector_DeviceChanged;
				this.detectorB.DeviceChanged -= detector_DeviceChanged;
				this.detectorC.DeviceChanged -= detector_DeviceChanged;
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogGlobalstarForm));
			this.portNumber = new System.Windows.Forms.ComboBox();
			this.resultsTB = new System.Windows.Forms.TextBox();
			this.resultsLabel = new System.Windows.Forms.Label();
			this.portLabel = new System.Windows.Forms.Label();
			this.startButton = new System.Windows.Forms.Button();
			this.stopButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.outputFileLabel = new System.Windows.Forms.Label();
			this.outputFileTB = new System.Windows.Forms.TextBox();
			this.browseOutputButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.tt = new System.Windows.Forms.ToolTip(this.components);
			this.messagesLabel = new System.Windows.Forms.Label();
			this.clearMessagesButton = new System.Windows.Forms.Button();
			this.messageListView = new Zennetia.Tdc.ListViewFillColumn();
			this.timeColumn = new System.Windows.Forms.ColumnHeader();
			this.esnColumn = new System.Windows.Forms.ColumnHeader();
			this.lengthColumn = new System.Windows.Forms.ColumnHeader();
			this.messageColumn = new System.Windows.Forms.ColumnHeader();
			this.unitInfoTB = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// portNumber
			// 
			this.portNumber.DropDownStyle = ComboBoxStyle.DropDownList;
			this.portNumber.FormattingEnabled = true;
			this.portNumber.Location = new Point(68, 15);
			this.portNumber.Name = "portNumber";
			this.portNumber.Size = new Size(144, 21);
			this.portNumber.TabIndex = 1;
			// 
			// resultsTB
			// 
			this.resultsTB.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
			| AnchorStyles.Right);
			this.resultsTB.Location = new Point(68, 79);
			this.resultsTB.Name = "resultsTB";
			this.resultsTB.ReadOnly = true;
			this.resultsTB.Size = new Size(566, 20);
			this.resultsTB.TabIndex = 7;
			this.resultsTB.TabStop = false;
			// 
			// resultsLabel
			// 
			this.resultsLabel.AutoSize = true;
			this.resultsLabel.Location = new Point(17, 82);
			this.resultsLabel.Name = "resultsLabel";
			this.resultsLabel.Size = new Size(45, 13);
			this.resultsLabel.TabIndex = 6;
			this.resultsLabel.Text = "Results:";
			// 
			// portLabel
			// 
			this.portLabel.AutoSize = true;
			this.portLabel.Location = new Point(33, 18);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new Size(29, 13);
			this.portLabel.TabIndex = 0;
			this.portLabel.Text = "Port:";
			// 
			// startButton
			// 
			this.startButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.startButton.Location = new Point(481, 255);
			this.startButton.Name = "startButton";
			this.startButton.Size = new Size(72, 24);
			this.startButton.TabIndex = 10;
			this.startButton.Text = "&Start";
			this.startButton.Click += new EventHandler(this.logStartButton_Click);
			// 
			// stopButton
			// 
			this.stopButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.stopButton.Location = new Point(481, 255);
			this.stopButton.Name = "stopButton";
			this.stopButton.Size = new Size(72, 24);
			this.stopButton.TabIndex = 10;
			this.stopButton.Text = "&Stop";
			this.stopButton.Click += new EventHandler(this.stopButton_Click);
			// 
			// helpButton
			// 
			this.helpButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.helpButton.Location = new Point(12, 255);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new Size(72, 24);
			this.helpButton.TabIndex = 12;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new EventHandler(this.helpButton_Click);
			// 
			// outputFileLabel
			// 
			this.outputFileLabel.AutoSize = true;
			this.outputFileLabel.Location = new Point(15, 50);
			this.outputFileLabel.Name = "outputFileLabel";
			this.outputFileLabel.Size = new Size(47, 13);
			this.outputFileLabel.TabIndex = 3;
			this.outputFileLabel.Text = "Log File:";
			// 
			// outputFileTB
			// 
			this.outputFileTB.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
			| AnchorStyles.Right);
			this.outputFileTB.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.outputFileTB.AutoCompleteSource = AutoCompleteSource.FileSystem;
			this.outputFileTB.Location = new Point(68, 47);
			this.outputFileTB.Name = "outputFileTB";
			this.outputFileTB.Size = new Size(485, 20);
			this.outputFileTB.TabIndex = 4;
			// 
			// browseOutputButton
			// 
            this.browseOutputButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.browseOutputButton.Location = new Point(563, 44);
			this.browseOutputButton.Name = "browseOutputButton";
			this.browseOutputButton.Size = new Size(72, 24);
			this.browseOutputButton.TabIndex = 5;
			this.browseOutputButton.Text = "&Browse...";
			this.browseOutputButton.Click += new EventHandler(this.browseOutputButton_Click);
			//
			// closeButton
			// 
			this.closeButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(562, 255);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(72, 24);
			this.closeButton.TabIndex = 11;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new EventHandler(this.closeButton_Click);
			// 
			// tt
			// 
			this.tt.AutomaticDelay = 0;
			this.tt.AutoPopDelay = 10000;
			this.tt.InitialDelay = 500;
			this.tt.ReshowDelay = 100;
			// 
			// messagesLabel
			// 
			this.messagesLabel.AutoSize = true;
			this.messagesLabel.Location = new Point(4, 114);
			this.messagesLabel.Name = "messagesLabel";
			this.messagesLabel.Size = new Size(58, 13);
			this.messagesLabel.TabIndex = 8;
			this.messagesLabel.Text = "Messages:";
			// 
			// clearMessagesButton
			// 
			this.clearMessagesButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.clearMessagesButton.Enabled = false;
			this.clearMessagesButton.Location = new Point(92, 255);
			this.clearMessagesButton.Name = "clearMessagesButton";
			this.clearMessagesButton.Size = new Size(72, 24);
			this.clearMessagesButton.TabIndex = 13;
			this.clearMessagesButton.Text = "C&lear";
			this.clearMessagesButton.Click += new EventHandler(this.clearMessagesButton_Click);
			// 
			// messageListView
			// 
			this.messageListView.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom) 
			| AnchorStyles.Left) 
			| AnchorStyles.Right));
			this.messageListView.Columns.AddRange(new ColumnHeader[] {
            this.timeColumn,
            this.esnColumn,
            this.lengthColumn,
            this.messageColumn});
			this.messageListView.FillColumnAfterColumnResize = false;
			this.messageListView.FillColumnIndex = 3;
			this.messageListView.FillColumnMinimumWidth = 0;
			this.messageListView.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.messageListView.Location = new Point(68, 111);
			this.messageListView.Name = "messageListView";
			this.messageListView.Size = new Size(566, 134);
			this.messageListView.TabIndex = 14;
			this.messageListView.UseCompatibleStateImageBehavior = false;
			// 
			// timeColumn
			// 
			this.timeColumn.Text = "Time";
			// 
			// esnColumn
			// 
			this.esnColumn.Text = "ESN";
			// 
			// lengthColumn
			// 
			this.lengthColumn.Text = "Length";
			// 
			// messageColumn
			// 
			this.messageColumn.Text = "Message";
			this.messageColumn.Width = 382;
			// 
			// unitInfoTB
			// 
			this.unitInfoTB.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
			| AnchorStyles.Right);
			this.unitInfoTB.BorderStyle = BorderStyle.None;
			this.unitInfoTB.Location = new Point(229, 18);
			this.unitInfoTB.Name = "unitInfoTB";
			this.unitInfoTB.ReadOnly = true;
			this.unitInfoTB.Size = new Size(406, 13);
			this.unitInfoTB.TabIndex = 15;
			this.unitInfoTB.TabStop = false;
			// 
			// LogGlobalstarForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(642, 289);
			this.Controls.Add(this.unitInfoTB);
			this.Controls.Add(this.clearMessagesButton);
			this.Controls.Add(this.messagesLabel);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.browseOutputButton);
			this.Controls.Add(this.outputFileLabel);
			this.Controls.Add(this.outputFileTB);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.portLabel);
			this.Controls.Add(this.resultsLabel);
			this.Controls.Add(this.resultsTB);
			this.Controls.Add(this.portNumber);
			this.Controls.Add(this.startButton);
			this.Controls.Add(this.stopButton);
			this.Controls.Add(this.messageListView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "LogGlobalstarForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Log Globalstar Messages";
			this.HelpRequested += new HelpEventHandler(this.LogGlobalstarForm_HelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>Constructor</summary>
		public LogGlobalstarForm()
		{
			InitializeComponent();
			this.tpp = new TppSession();
			this.Text = "Log Globalstar Messages";
			this.messageCount = 0;

			// Each detector watches one product id under the same vendor id; the same four ids
			// become the pid values chosen in logStartButton_Click.
			this.detector7 = new SiLabsUSB.UsbDeviceDetector("1d97", "000d");
			this.detector7.DeviceChanged += detector_DeviceChanged;
			this.detectorA = new SiLabsUSB.UsbDeviceDetector("1d97", "0002");
			this.detectorA.DeviceChanged += detector_DeviceChanged;
			this.detectorB = new SiLabsUSB.UsbDeviceDetector("1d97", "0003");
			this.detectorB.DeviceChanged += detector_DeviceChanged;
			this.detectorC = new SiLabsUSB.UsbDeviceDetector("1d97", "0004");
			this.detectorC.DeviceChanged += detector_DeviceChanged;

			this.UpdatePortList();
			// Selects the first entry as a fallback in case the saved port matches none of the
			// entries.
			this.portNumber.SelectedIndex = 0;
			string unitPort = AppSettings.UnitPort;
			string[] lookForPorts;
			// A saved port beginning with "USB" matches any cable entry, either the bare name or
			// one whose parenthesised serial equals the rest of the setting; any other saved value
			// must match an entry exactly.
			if (unitPort.StartsWith("USB", StringComparison.Ordinal))
				lookForPorts = new[] {"TSC-4/7 USB Cable", "TSC-7A USB Cable", "TSC-4A USB Cable", "TSC-4B USB Cable", "TSC-4C USB Cable", "TSC-7A USB Cable (" + unitPort.Substring("USB".Length) + ")", "TSC-4A USB Cable (" + unitPort.Substring("USB".Length) + ")", "TSC-4B USB Cable (" + unitPort.Substring("USB".Length) + ")", "TSC-4C USB Cable (" + unitPort.Substring("USB".Length) + ")"};
			else
				lookForPorts = new[] {unitPort};

			// Picks the first list entry that matches any candidate, so list order decides between
			// several matches.
			foreach (string item in this.portNumber.Items)
			{
				bool found = false;
				foreach (string lookFor in lookForPorts)
					if (item == lookFor)
						{ found = true; break; }
				if (found)
					{ this.portNumber.SelectedItem = item; break; }
			}

			// Sizes the time column to fit a full timestamp by briefly using a sample one as
			// header text, then puts the real header back.
			this.timeColumn.Text = "2006.08.08 20:00:00";
			this.messageListView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.HeaderSize);
			this.timeColumn.Text = "Time";

			this.MaximumSize = Size.Empty;
			this.MinimumSize = Size.Empty;
			if (TDC.StetchMode)
			{
				// Widens the form by the gap between the Help and Clear buttons less the gap
				// between Clear and Start, and shrinks the list to about 3.5 scrollbar heights.
				// This is the same size OnLoad uses as the minimum.
				Size size = new Size(this.Width + (this.clearMessagesButton.Right - this.helpButton.Right) - (this.startButton.Right - this.clearMessagesButton.Right), this.Height - (this.messageListView.Height - (int)(SystemInformation.HorizontalScrollBarHeight * 3.5)));
				StretchHelper.Stretch(this, size, 100d, 100d);
			}
		}

		/// <summary>
		/// Rebuilds the port list from the connected cables plus serial port names, then tries to
		/// keep the user's current choice.
		/// </summary>
		private void UpdatePortList()
		{
			string selectText = this.portNumber.Text;
			this.portNumber.Items.Clear();

			int totalTscCablesConnected = this.detector7.ConnectedDevices.Length + this.detectorA.ConnectedDevices.Length + this.detectorB.ConnectedDevices.Length + this.detectorC.ConnectedDevices.Length;
			// With no cables connected, a placeholder entry is shown; logStartButton_Click refuses
			// to start on it.
			if (totalTscCablesConnected == 0)
				this.portNumber.Items.Add("TSC-4/7 USB Cable");
			else
			{
				// A lone cable gets a bare name with no serial. With two or more, each cable is
				// listed with its serial in parentheses so StopLogging and the start handler can
				// extract it.
				if (totalTscCablesConnected == 1 && this.detector7.ConnectedDevices.Length == 1)
					this.portNumber.Items.Add("TSC-7A USB Cable");
				else
					foreach (string reader in this.detector7.ConnectedDevices)
						this.portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, @"TSC-7A USB Cable ({0})", reader));

				if (totalTscCablesConnected == 1 && this.detectorA.ConnectedDevices.Length == 1)
					this.portNumber.Items.Add("TSC-4A USB Cable");
				else
					foreach (string reader in this.detectorA.ConnectedDevices)
						this.portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, @"TSC-4A USB Cable ({0})", reader));

				if (totalTscCablesConnected == 1 && this.detectorB.ConnectedDevices.Length == 1)
					this.portNumber.Items.Add("TSC-4B USB Cable");
				else
					foreach (string reader in this.detectorB.ConnectedDevices)
						this.portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, @"TSC-4B USB Cable ({0})", reader));

				if (totalTscCablesConnected == 1 && this.detectorC.ConnectedDevices.Length == 1)
					this.portNumber.Items.Add("TSC-4C USB Cable");
				else
					foreach (string reader in this.detectorC.ConnectedDevices)
						this.portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, @"TSC-4C USB Cable ({0})", reader));
			}
			this.portNumber.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
			this.portNumber.SelectedIndex = 0;

			// Reselects the previous entry by its text. If it has gone, the first entry stays
			// selected and the stale result text is cleared.
			foreach (object item in this.portNumber.Items)
				if (((string)item) == selectText)
					this.portNumber.SelectedItem = item;

			if (selectText != this.portNumber.Text)
				this.resultsTB.Text = string.Empty;
		}

		private void detector_DeviceChanged(object sender)
		{
			// Device-change events may arrive off the UI thread, so the rebuild is queued onto it.
			this.BeginInvoke(new ThreadStart(this.UpdatePortList));
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(EventArgs.Empty);

			// Stops the user from shrinking the form below roughly the size the stretch step in
			// the constructor uses.
			this.MinimumSize = new Size(this.Width + (this.clearMessagesButton.Right - this.helpButton.Right) - (this.startButton.Right - this.clearMessagesButton.Right), this.Height - (this.messageListView.Height - (int)(SystemInformation.HorizontalScrollBarHeight * 3.5)));
			Rectangle formBounds = AppSettings.LogGlobalstarFormBounds;
			if (formBounds != Rectangle.Empty)
				WindowHelper.RestoreStoredFormBounds(this, formBounds);
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);

			// Scales the list view columns with the form. For example, a factor of 1.25 turns the
			// 382-pixel message column into ceil(477.5) = 478.
			if ((specified & BoundsSpecified.Width) == BoundsSpecified.Width && factor.Width != 1)
				foreach (ColumnHeader column in this.messageListView.Columns)
					column.Width = (int)Math.Ceiling(column.Width * factor.Width);
		}

		private void SetState(State state)
		{
			// Start and Stop sit at the same location, so only one is visible at a time. Port and
			// file inputs are locked while logging so they match the open session.
			if (state == State.Closed)
			{
				this.stopButton.Visible = false;
				this.stopButton.Enabled = false;
				this.startButton.Visible = true;
				this.startButton.Enabled = true;
				this.portNumber.Enabled = true;
				this.outputFileTB.Enabled = true;
				this.browseOutputButton.Enabled = true;
			}
			else if (state == State.Open)
			{
				this.stopButton.Visible = true;
				this.stopButton.Enabled = true;
				this.startButton.Visible = false;
				this.startButton.Enabled = false;
				this.portNumber.Enabled = false;
				this.outputFileTB.Enabled = false;
				this.browseOutputButton.Enabled = false;
			}
		}

		/// <summary>
		/// Closes the receive channel before telling the unit to stop, so no further data events
		/// are handled. It also runs on close even if logging never started.
		/// </summary>
		private void StopLogging()
		{
			if (this.sp != null)
			{
				this.sp.Dispose();
				this.sp = null;
			}
			else if (this.usbSession != null)
			{
				this.usbSession.Dispose();
				this.usbSession = null;
			}

			string port = this.portNumber.Text;
			if (port.StartsWith("TSC-", StringComparison.Ordinal))
			{
				// Entries longer than the bare name carry a serial. For "TSC-4A USB Cable
				// (ABC123)", Substring(18, 25 - 19) gives "ABC123".
				if (port.Length > "TSC-4X USB Cable ()".Length)
				{
					string serialNo = port.Substring("TSC-4X USB Cable (".Length, port.Length - "TSC-4X USB Cable ()".Length);
					port = UnitCommunication.GetSpecificTsc4Or7PortName(serialNo);
				}
				else
					port = "USBTSC4";
			}
			this.tpp.DisableGlobalstarLogging(port);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a close that has not been cancelled releases the port and session and saves the
			// bounds.
			if (!e.Cancel)
			{
				this.StopLogging();
				this.tpp.Dispose();
				// Saves bounds only in the normal window state, so maximized or minimized sizes
				// are not restored next time.
				if (this.WindowState == FormWindowState.Normal)
					AppSettings.LogGlobalstarFormBounds = this.Bounds;
			}
			base.OnFormClosing(e);
		}

		private void logStartButton_Click(object sender, EventArgs e)
		{
			string message;
			// A typed path is normalised against the last folder with a default extension. An
			// invalid path aborts with a warning before anything is opened.
			if (this.outputFileTB.Text.Length > 0)
			{
				string setFilename = string.Empty;
				string sourceDir = AppSettings.GlobalstarFolderSourceDir;
				string filterExtension = ".log";
				setFilename = SaveFileHelper.DetermineValidPath(this.outputFileTB.Text, sourceDir, filterExtension);

				if (setFilename.Length > 0)
					this.outputFileTB.Text = setFilename;
				else
				{
					message = string.Format(CultureInfo.InvariantCulture, @"The file path you have entered is invalid:{0}{1}{0}{0}Please verify that the directory exists and that the path does not{0}contain any invalid characters.  Please enter a different file or{0}press the browse button to select a file.", Environment.NewLine, this.outputFileTB.Text);
					MessageBox.Show(this, message, @"Zennetia Data Converter - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}

			// When the box names no file, the save dialog is shown; cancelling it ends the attempt
			// without starting.
			if (!SaveFileHelper.PathContainsFilename(this.outputFileTB.Text))
			{
				this.resultsTB.Text = @"Selecting a log file...";
				if (!this.BrowseOutput())
				{
					this.resultsTB.Text = @"Logging canceled.";
					return;
				}
			}

			if (SaveFileHelper.FileIsAccessible(this.outputFileTB.Text))
			{
				// Remembers the folder for the next browse or path check, even if enabling logging
				// then fails.
				AppSettings.GlobalstarFolderSourceDir = SaveFileHelper.GetDirectoryName(this.outputFileTB.Text);
				bool usb = false;
				string port = this.portNumber.Text;
				string serialNo = string.Empty;
				string pid = string.Empty;
				if (port.StartsWith("TSC-", StringComparison.Ordinal))
				{
					if (port == "TSC-4/7 USB Cable")
					{
						this.resultsTB.Text = @"Error: No TSC-4 or TSC-7 cable is connected.";
						this.resultsTB.BackColor = Color.Tomato;
						message = string.Format(CultureInfo.InvariantCulture, @"TDC did not detect a TSC-4 or TSC-7 USB cable.", Environment.NewLine, this.outputFileTB.Text);
						MessageBox.Show(this, message, @"Zennetia Data Converter - TSC-4/7 cable not connected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					usb = true;
					// Extracts the serial in the same way as StopLogging; bare names map to the
					// generic port name.
					if (this.portNumber.Text.Length > "TSC-4X USB Cable ()".Length)
					{
						serialNo = port.Substring("TSC-4X USB Cable (".Length, port.Length - "TSC-4X USB Cable ()".Length);
						port = UnitCommunication.GetSpecificTsc4Or7PortName(serialNo);
					}
					else
						port = "USBTSC4";
					// Character 4 is the model digit and character 5 the variant letter. For
					// example, "TSC-4B USB Cable" has 'B' at index 5 and gives "0003", while any
					// name with '7' at index 4 gives "000d".
					if (this.portNumber.Text[4] == '7')
						pid = "000d";
					else if (this.portNumber.Text[5] == 'A')
						pid = "0002";
					else
					 	if (this.portNumber.Text[5] == 'B')
						pid = "0003";
					else
						pid = "0004";
				}

				TppSession.GlobalstarLoggingInfo globalstarLoggingInfo;
				// The unit must accept the enable request before any port is opened; on failure
				// the session's error text is shown and the form stays closed.
				if (this.tpp.EnableGlobalstarLogging(port, out globalstarLoggingInfo) != TppSession.ResultCode.Success)
				{
					this.resultsTB.Text = this.tpp.GetLastError();
					this.resultsTB.BackColor = Color.Tomato;
					message = string.Format(CultureInfo.InvariantCulture, this.tpp.GetLastError(), Environment.NewLine, this.outputFileTB.Text);
					MessageBox.Show(this, message, @"Zennetia Data Converter - Unable to start logging", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					if (usb)
					{
						// The USB session is created by product id and serial. An empty serial is
						// used for bare names.
						this.usbSession = new UsbSession(pid, serialNo, 57600, false);
						this.usbSession.BytesReceived += this.usbSession_BytesReceived;
						this.usbSession.SetDtrActiveControl = true;
					}
					else
					{
						// Serial ports are opened under the list entry's own name at the same
						// 57600 baud as USB.
						this.sp = new SerialPort(this.portNumber.Text, 57600);
						this.sp.DtrEnable = true;
						this.sp.RtsEnable = true;
						this.sp.DataReceived += this.sp_DataReceived;
						this.sp.Open();
					}
					this.resultsTB.BackColor = this.BackColor;
					this.resultsTB.Text = @"Waiting for messages ...";
					this.unitInfoTB.Text = string.Format(CultureInfo.InvariantCulture, @"Model: {0},   Ctn: {1},   Esn: {2}", globalstarLoggingInfo.model, globalstarLoggingInfo.ctn, DataFormat.FormatGlobalstarEsn(globalstarLoggingInfo.esn));

					// Enters the open state only after the port is set up, so Stop is never
					// offered for a session that failed.
					this.SetState(State.Open);
				}
			}
			else
			{
				this.resultsTB.Text = @"Error: unable to write file.";
				this.resultsTB.BackColor = Color.Tomato;
				message = string.Format(CultureInfo.InvariantCulture, @"TDC is unable to write to file: {0}{1}{0}{0}You might not have sufficient permissions in this directory,{0}the directory might be read-only, or you might be trying to{0}overwrite a read-only file.{0}{0}Please select a different file and try again.", Environment.NewLine, this.outputFileTB.Text);
				MessageBox.Show(this, message, @"Zennetia Data Converter - Inaccessible File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		}

		private void usbSession_BytesReceived(SiLabsUSB.BytesReceivedEventArgs args)
		{
			// Strict ASCII decoding throws on any byte above 0x7F. The whole chunk is then
			// discarded as an empty string, which OnStringRead ignores.
			Encoding enc = Encoding.GetEncoding("us-ascii", EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
			string readString = string.Empty;
			try
			{
				readString = enc.GetString(args.ReceivedBytes);
			}
			catch (DecoderFallbackException) { }

			this.OnStringRead(readString);
		}

		private void OnMessageReceived(string messageTime, uint esn, int length, string data)
		{
			// Inserts the newest message at the top. Removing index 1000 repeatedly then drops the
			// oldest rows until 1000 remain.
			this.messageListView.Items.Insert(0, new ListViewItem(new[] {messageTime, DataFormat.FormatGlobalstarEsn(esn), length.ToString(), data}));

			while (this.messageListView.Items.Count > MAX_MESSAGES_TO_DISPLAY)
				this.messageListView.Items.RemoveAt(MAX_MESSAGES_TO_DISPLAY);

			this.clearMessagesButton.Enabled = true;
			// Shows the counter as it stands when this queued call runs, which may already include
			// later messages.
			this.resultsTB.Text = string.Format(CultureInfo.InvariantCulture, @"Logging messages ... {0} received", this.messageCount);
		}

		/// <summary>
		/// Runs on the receive thread and consumes every CRLF-terminated line in the buffer,
		/// leaving any unterminated tail for the next read.
		/// </summary>
		private void CheckForCompleteMessage()
		{
			int crlfPosition = this.partialMessage.IndexOf("\r\n");
			while (crlfPosition != -1)
			{
				crlfPosition += 2;
				string msg = this.partialMessage.Substring(0, crlfPosition);
				msg = msg.Trim('\r', '\n', '\t', ' ');
				// Accepts comma-separated lines of six or five fields: date, time, hex ESN, then
				// hex length and data. A six-field line has an extra field before the length. For
				// example, "d,t,1F,x,0C,payload" gives ESN 31 and length 12.
				string[] fields = msg.Split(new[] { ',' });
				uint esn;
				int length;
				if (fields.Length == 6 && uint.TryParse(fields[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out esn) && int.TryParse(fields[4], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length))
				{
					// Posts to the UI thread because this code runs on the port's event thread.
					// Lines that fail to parse are skipped but stay in the log file.
					this.BeginInvoke(new MessageReceivedHandler(this.OnMessageReceived), new object[] {fields[0] + " " + fields[1], esn, length, fields[5]});
					this.messageCount++;
				}
				else if (fields.Length == 5 && uint.TryParse(fields[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out esn) && int.TryParse(fields[3], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length))
				{
					this.BeginInvoke(new MessageReceivedHandler(this.OnMessageReceived), new object[] {fields[0] + " " + fields[1], esn, length, fields[4]});
					this.messageCount++;
				}

				// Removes the consumed line, including its CRLF, whether or not it parsed, so bad
				// lines cannot block later ones.
				this.partialMessage = this.partialMessage.Substring(crlfPosition);
				crlfPosition = this.partialMessage.IndexOf("\r\n");
			}
		}

		private void OnStringRead(string readString)
		{
			// Strips NUL characters first, so a read made up only of NULs writes nothing and
			// parses nothing.
			readString = readString.Replace("\0", string.Empty);
            if (readString.Length > 0)
            {
                // Writes the raw text to the log file before parsing, so the file keeps lines that
                // never reach the list.
                File.AppendAllText(this.outputFileTB.Text, readString);
                this.partialMessage += readString;
                this.CheckForCompleteMessage();
            }
        }

		private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			string readString;
			try
			{
				// ReadExisting throws InvalidOperationException when the port is no longer open,
				// such as after StopLogging. That read is then dropped.
				readString = ((SerialPort)sender).ReadExisting();
			}
			catch (InvalidOperationException)
			{
				return;
			}
			this.OnStringRead(readString);
		}

		private void stopButton_Click(object sender, EventArgs e)
		{
			this.StopLogging();
			this.SetState(State.Closed);
		}

		private bool BrowseOutput()
		{
			bool result = false;
			// Returns true only when the dialog yields a non-empty path, which the start handler
			// treats as permission to continue.
			string path = SaveFileHelper.SaveFilePrompt(this, this.outputFileTB.Text, AppSettings.GlobalstarFolderSourceDir, ".glf", @"Globalstar Log Files (*.glf)|*.glf|All Files (*.*)|*.*", @"Zennetia Data Converter - Log Globalstar Messages", false);
			if (path.Length > 0)
			{
				this.outputFileTB.Text = path;
				result = true;
			}
			return result;
		}
		private void browseOutputButton_Click(object sender, EventArgs e)
		{
			this.BrowseOutput();
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void LogGlobalstarForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			this.ShowHelp();
			hlpevent.Handled = true;
		}

		private void helpButton_Click(object sender, EventArgs e)
		{
			this.ShowHelp();
		}

		private void ShowHelp()
		{
			// Opens the help contents first, then navigates to this window's topic.
			Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
			Help.ShowHelp(this, TDC.HELP_FILENAME, @"Program Windows - Log Globalstar Messages.htm");
		}

		private void clearMessagesButton_Click(object sender, EventArgs e)
		{
			// Only Yes clears the list; No and Cancel leave it, and the message counter is not
			// reset either way.
			if (MessageBox.Show(this, @"Are you sure you want to clear" + Environment.NewLine + @"messages from the window?", @"Zennetia Data Converter - Clear messages?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				this.messageListView.Items.Clear();
				this.clearMessagesButton.Enabled = false;
			}
		}
	}
}
