/*
 * A form that streams messages from a unit over a serial port or a detected USB cable into a log
 * file and a live list. Start turns on Tx logging through the TPP session, then opens the matching
 * transport at 57600 baud. Each received chunk is appended raw to the file, then buffered in
 * partialMessage and split on CRLF into comma-separated records. Records that parse are posted to
 * the UI thread with BeginInvoke and shown newest-first. Five USB detectors rebuild the port list
 * whenever a cable appears or goes. Stop or closing the form disposes the transport and turns Tx
 * logging off again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Zennetia.Tdc {

  public class LogTx1PinForm : Form {

    /// <summary>
    /// Caps the rows kept in the list view only. OnMessageReceived inserts at the top and trims
    /// from this index, so the oldest rows drop off while the log file still receives every chunk.
    /// </summary>
    private const int MAX_MESSAGES_TO_DISPLAY = 1000;

    #region Fields

    /// <summary>
    /// Incremented on the port's receive thread in CheckForCompleteMessage and read on the UI
    /// thread by OnMessageReceived. It is not reset by Clear or Stop, so the status count keeps
    /// running across sessions.
    /// </summary>
    private int messageCount;
    /// <summary>
    /// Holds received text that does not yet end in CRLF. It starts null; string concatenation
    /// treats null as empty, so the first += simply stores the chunk.
    /// </summary>
    private string partialMessage;
    /// <summary>
    /// Created once per form and used to enable Tx logging before a transport opens and to disable
    /// it after one closes. It is disposed in OnFormClosing.
    /// </summary>
    private Zennetia.Tpp.TppSession tpp;
    /// <summary>
    /// While logging, at most one of sp and usbSession is non-null, depending on whether a serial
    /// name or a TSC cable entry was chosen. StopLogging disposes whichever one is set.
    /// </summary>
    private System.IO.Ports.SerialPort sp;
    private Zennetia.Usb.UsbSession usbSession;
    /// <summary>
    /// Each detector is tied to one cable model by its two strings; UpdatePortList labels detector9
    /// TSC-9A, detector7 TSC-7A, and A/B/C TSC-4A/4B/4C. All five share one change handler.
    /// </summary>
    private SiLabsUSB.UsbDeviceDetector detector9, detector7, detectorA, detectorB, detectorC;

    #endregion

    #region Designer-bound fields

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ComboBox portNumber;
    private System.Windows.Forms.TextBox resultsTB;
    private System.Windows.Forms.Label resultsLabel;
    private System.Windows.Forms.Label portLabel;
    private System.Windows.Forms.Button startButton;
    private System.Windows.Forms.Button stopButton;
    private System.Windows.Forms.Button helpButton;
    private System.Windows.Forms.Label outputFileLabel;
    private System.Windows.Forms.TextBox outputFileTB;
    private System.Windows.Forms.Button browseOutputButton;
    private System.Windows.Forms.Button closeButton;
    private System.Windows.Forms.ToolTip tt;
    private System.Windows.Forms.Label messagesLabel;
    private System.Windows.Forms.Button clearMessagesButton;
    private ListViewFillColumn messageListView;
    private System.Windows.Forms.ColumnHeader timeColumn;
    private System.Windows.Forms.ColumnHeader esnColumn;
    private System.Windows.Forms.ColumnHeader lengthColumn;
    private System.Windows.Forms.ColumnHeader messageColumn;
    private System.Windows.Forms.TextBox unitInfoTB;
    private System.Windows.Forms.ColumnHeader typeColumn;

    #endregion

    public LogTx1PinForm() {
      InitializeComponent();

      tpp = new Zennetia.Tpp.TppSession();
      Text = "Log Messages Over 1-Pin";
      
      messageCount = 0;

      // The detectors must exist before UpdatePortList runs, because it reads their
      // ConnectedDevices.
      detector9 = new SiLabsUSB.UsbDeviceDetector("1d97", "000e");
      detector9.DeviceChanged += new SiLabsUSB.DeviceChangedHandler(detector_DeviceChanged);
      detector7 = new SiLabsUSB.UsbDeviceDetector("1d97", "000d");
      detector7.DeviceChanged += new SiLabsUSB.DeviceChangedHandler(detector_DeviceChanged);
      detectorA = new SiLabsUSB.UsbDeviceDetector("1d97", "0002");
      detectorA.DeviceChanged += new SiLabsUSB.DeviceChangedHandler(detector_DeviceChanged);
      detectorB = new SiLabsUSB.UsbDeviceDetector("1d97", "0003");
      detectorB.DeviceChanged += new SiLabsUSB.DeviceChangedHandler(detector_DeviceChanged);
      detectorC = new SiLabsUSB.UsbDeviceDetector("1d97", "0004");
      detectorC.DeviceChanged += new SiLabsUSB.DeviceChangedHandler(detector_DeviceChanged);

      UpdatePortList();
      // Index 0 always exists: UpdatePortList adds either the placeholder entry or at least one
      // cable entry before the serial names.
      portNumber.SelectedIndex = 0;

      string storedPort = AppSettings.UnitPort;
      string[] portNames;
      // A stored USB port name is matched against every cable label, both generic and suffixed.
      // For example, a stored "USB1234" also accepts "TSC-4B USB Cable (1234)". The first combo
      // item, in list order, that equals any candidate is selected.
      if(storedPort.StartsWith("USB", StringComparison.Ordinal)) {
        portNames = new string[] { "TSC-4/7/9 USB Cable", "TSC-9A USB Cable", "TSC-7A USB Cable", "TSC-4A USB Cable", "TSC-4B USB Cable", "TSC-4C USB Cable"
          , "TSC-9A USB Cable (" + storedPort.Substring("USB".Length) + ")", "TSC-7A USB Cable (" + storedPort.Substring("USB".Length) + ")"
          , "TSC-4A USB Cable (" + storedPort.Substring("USB".Length) + ")", "TSC-4B USB Cable (" + storedPort.Substring("USB".Length) + ")"
          , "TSC-4C USB Cable (" + storedPort.Substring("USB".Length) + ")" };
      }
      else {
        portNames = new string[] { storedPort };
      }
      foreach(string item in portNumber.Items) {
        bool done = false;
        foreach(string portName in portNames) {
          if(item == portName) {
            portNumber.SelectedItem = item;
            done = true;
            break;
          }
        }
        if(done) {
          break;
        }
      }

      // The header briefly holds a sample timestamp so that auto-sizing by header width leaves
      // room for a full date and time; the real caption is then restored.
      timeColumn.Text = "2006.08.08 20:00:00";
      messageListView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.HeaderSize);
      timeColumn.Text = "Time";

      // The size limits are cleared so the stretch below is not clamped. OnLoad sets the real
      // MinimumSize afterwards.
      MaximumSize = new System.Drawing.Size(0, 0);
      MinimumSize = new System.Drawing.Size(0, 0);

      if(TDC.StetchMode) {
        // The width changes by the help-to-clear button offset minus the clear-to-start offset.
        // The height is reduced until the message list would be 3.5 horizontal-scrollbar heights
        // tall. OnLoad uses the same formula.
        System.Drawing.Size newSize = new System.Drawing.Size(this.Width + (this.clearMessagesButton.Right - this.helpButton.Right) - (this.startButton.Right - this.clearMessagesButton.Right),
            this.Height - (this.messageListView.Height - (int)(System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight * 3.5)));
        StretchHelper.Stretch(this, newSize, 100, 100);
      }
    }

    /// <summary>
    /// Rebuilds the port list in a fixed order: cable entries first, then sorted serial names. With
    /// no cable connected it adds only the placeholder, which Start rejects. With exactly one cable
    /// it uses the bare model label. Otherwise each device is listed with its detector string in
    /// parentheses, e.g. two TSC-4A devices "a" and "b" give "TSC-4A USB Cable (a)" and "TSC-4A USB
    /// Cable (b)". The previous text is then reselected. If that entry disappeared, selection falls
    /// to index 0 and the results box is cleared.
    /// </summary>
    private void UpdatePortList() {
      string selectedPort = portNumber.Text;

      portNumber.Items.Clear();

      int tscCount = detector9.ConnectedDevices.Length + detector7.ConnectedDevices.Length + detectorA.ConnectedDevices.Length + detectorB.ConnectedDevices.Length
        + detectorC.ConnectedDevices.Length;
      if(tscCount == 0) {
        portNumber.Items.Add("TSC-4/7/9 USB Cable");
      }
      else {
        if(tscCount == 1 && detector9.ConnectedDevices.Length == 1) {
          portNumber.Items.Add("TSC-9A USB Cable");
        }
        else {
          foreach(string item in detector9.ConnectedDevices) {
            portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-9A USB Cable ({0})", item));
          }
        }
        if(tscCount == 1 && detector7.ConnectedDevices.Length == 1) {
          portNumber.Items.Add("TSC-7A USB Cable");
        }
        else {
          foreach(string item in detector7.ConnectedDevices) {
            portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-7A USB Cable ({0})", item));
          }
        }
        if(tscCount == 1 && detectorA.ConnectedDevices.Length == 1) {
          portNumber.Items.Add("TSC-4A USB Cable");
        }
        else {
          foreach(string item in detectorA.ConnectedDevices) {
            portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4A USB Cable ({0})", item));
          }
        }
        if(tscCount == 1 && detectorB.ConnectedDevices.Length == 1) {
          portNumber.Items.Add("TSC-4B USB Cable");
        }
        else {
          foreach(string item in detectorB.ConnectedDevices) {
            portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4B USB Cable ({0})", item));
          }
        }
        if(tscCount == 1 && detectorC.ConnectedDevices.Length == 1) {
          portNumber.Items.Add("TSC-4C USB Cable");
        }
        else {
          foreach(string item in detectorC.ConnectedDevices) {
            portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4C USB Cable ({0})", item));
          }
        }
      }

      portNumber.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
      portNumber.SelectedIndex = 0;

      foreach(string item in portNumber.Items) {
        if(item == selectedPort) {
          portNumber.SelectedItem = item;
        }
      }
      if(selectedPort != portNumber.Text) {
        resultsTB.Text = string.Empty;
      }
    }

    private void detector_DeviceChanged(object sender) {
      // BeginInvoke queues the rebuild onto the form's UI thread, because the combo box is touched
      // from there only.
      BeginInvoke(new ThreadStart(UpdatePortList));
    }

    protected override void OnLoad(System.EventArgs e) {
      base.OnLoad(System.EventArgs.Empty);
      // Computed after base.OnLoad, so it reflects the layout after any stretch and scaling. It
      // stops the user from shrinking the list below about 3.5 scrollbar heights.
      MinimumSize = new System.Drawing.Size(this.Width + (this.clearMessagesButton.Right - this.helpButton.Right) - (this.startButton.Right - this.clearMessagesButton.Right),
            this.Height - (this.messageListView.Height - (int)(System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight * 3.5)));

      Rectangle storedRect = AppSettings.LogGlobalstarFormBounds;
      // Rectangle.Empty means no bounds were saved yet, so the designer size is kept.
      if(storedRect != Rectangle.Empty) {
        Zennetia.Windows.WindowHelper.RestoreStoredFormBounds(this, storedRect);
      }

    }

    /// <summary>
    /// Scales each list column by the horizontal factor, rounding up. For example, a width of 70 at
    /// factor 1.25 becomes 87.5 and then 88. Factor 1 and height-only scaling leave the columns
    /// untouched.
    /// </summary>
    protected override void ScaleControl(SizeF factor, System.Windows.Forms.BoundsSpecified specified) {
      base.ScaleControl(factor, specified);
      if((specified & BoundsSpecified.Width) == BoundsSpecified.Width) {
        if(factor.Width != 1f) {
          foreach(ColumnHeader column in messageListView.Columns) {
            column.Width = (int)Math.Ceiling(column.Width * factor.Width);
          }
        }
      }
    }

    /// <summary>
    /// Start and Stop sit at the same location, so toggling their visibility swaps one button for
    /// the other. Port and file inputs are locked while Open because OnStringRead reads the file
    /// path from outputFileTB on every chunk.
    /// </summary>
    private void SetState(State state) {
      switch(state) {
        case State.Closed:
          this.stopButton.Visible = false;
          this.stopButton.Enabled = false;
          this.startButton.Visible = true;
          this.startButton.Enabled = true;
          this.portNumber.Enabled = true;
          this.outputFileTB.Enabled = true;
          this.browseOutputButton.Enabled = true;
          break;
        case State.Open:
          this.stopButton.Visible = true;
          this.stopButton.Enabled = true;
          this.startButton.Visible = false;
          this.startButton.Enabled = false;
          this.portNumber.Enabled = false;
          this.outputFileTB.Enabled = false;
          this.browseOutputButton.Enabled = false;
          break;
      }
    }

    private enum State {
      Closed, Open
    }

    /// <summary>
    /// Closes the active transport, then maps the combo text back to the TPP port name the same way
    /// Start does. Take "TSC-4B USB Cable (abc)": it is 22 characters, the template is 19, so
    /// Substring(18, 3) yields "abc", which goes to GetSpecificTsc4Or7PortName. A label without a
    /// suffix maps to "USBTSC4", and serial names pass through unchanged. OnFormClosing also calls
    /// this when no session was started, so DisableTxLogging can run without a prior enable.
    /// </summary>
    private void StopLogging() {
      if(sp != null) {
        sp.Dispose();
        sp = null;
      }
      else if(usbSession != null) {
        usbSession.Dispose();
        usbSession = null;
      }
      string portNumberText = portNumber.Text;
      if(portNumberText.StartsWith("TSC-", StringComparison.Ordinal)) {
        if(portNumberText.Length > "TSC-4X USB Cable ()".Length) {
          portNumberText = UnitCommunication.GetSpecificTsc4Or7PortName(portNumberText.Substring("TSC-4X USB Cable (".Length,
                portNumberText.Length - "TSC-4X USB Cable ()".Length));
        }
        else {
          portNumberText = "USBTSC4";
        }
      }
      tpp.DisableTxLogging(portNumberText);
    }

    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e) {
      // Teardown runs only if the close was not cancelled, so a cancelled close leaves the session
      // and detectors intact.
      if(!e.Cancel) {
        StopLogging();
        tpp.Dispose();
        if(detector9 != null) {
          detector9.Dispose();
          detector9 = null;
        }
        if(detector7 != null) {
          detector7.Dispose();
          detector7 = null;
        }
        if(detectorA != null) {
          detectorA.Dispose();
          detectorA = null;
        }
        if(detectorB != null) {
          detectorB.Dispose();
          detectorB = null;
        }
        if(detectorC != null) {
          detectorC.Dispose();
          detectorC = null;
        }

        // Bounds are saved only in the Normal state, so maximized or minimized geometry is never
        // stored as the restore rectangle.
        if(WindowState == FormWindowState.Normal) {
          AppSettings.LogGlobalstarFormBounds = Bounds;
        }
      }
      base.OnFormClosing(e);
    }

    #region Logging

    /// <summary>
    /// The order is: validate any typed path, prompt when no file name is present, check that the
    /// file is writable, remember its folder, and resolve the port. Then the placeholder and TSC-9A
    /// are rejected, Tx logging is enabled on the unit, the transport is opened, and the form
    /// switches to Open. Any failure returns early with the state still Closed.
    /// </summary>
    private void logStartButton_Click(object sender, System.EventArgs e) {
      if(outputFileTB.Text.Length > 0) {
        string path = string.Empty;
        string defaultFolder = AppSettings.GlobalstarFolderSourceDir;
        string defaultExtension = ".log";
        // An empty result marks the typed path as invalid. A valid one is written back, normalized
        // with the .log default extension and folder.
        path = SaveFileHelper.DetermineValidPath(outputFileTB.Text, defaultFolder, defaultExtension);
        if(path.Length > 0) {
          outputFileTB.Text = path;
        }
        else {
          string caption = string.Format(CultureInfo.InvariantCulture,
              "The file path you have entered is invalid:{0}{1}{0}{0}Please verify that the directory exists and that the path does not{0}contain any invalid characters.  Please enter a different file or{0}press the browse button to select a file.",
              System.Environment.NewLine, outputFileTB.Text);
          MessageBox.Show(this, caption, "Zennetia Data Converter - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
      }
      // This also covers an empty text box. Cancelling the dialog aborts the start.
      if(!SaveFileHelper.PathContainsFilename(outputFileTB.Text)) {
        resultsTB.Text = "Selecting a log file...";
        if(!BrowseOutput()) {
          resultsTB.Text = "Logging canceled.";
          return;
        }
      }
      if(SaveFileHelper.FileIsAccessible(outputFileTB.Text)) {
        AppSettings.GlobalstarFolderSourceDir = SaveFileHelper.GetDirectoryName(outputFileTB.Text);
        bool isUsb = false;
        string port = portNumber.Text;
        string portHex = string.Empty;
        string vendorID = string.Empty;
        if(port.StartsWith("TSC-", StringComparison.Ordinal)) {
          if(port == "TSC-4/7/9 USB Cable") {
            resultsTB.Text = "Error: No TSC-4, TSC-7, or TSC-9 cable is connected.";
            resultsTB.BackColor = Color.Tomato;
            string caption = string.Format(CultureInfo.InvariantCulture, "TDC did not detect a TSC-4, TSC-7, or TSC-9 USB cable.", System.Environment.NewLine, outputFileTB.Text);
            System.Windows.Forms.MessageBox.Show(this, caption, "Zennetia Data Converter - TSC-4/7/9 cable not connected", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            return;
          }
          isUsb = true;
          // Characters 4 and 5 of the label pick the model: "TSC-7A…" gives '7','A' and the string
          // detector7 uses. Any label not matched earlier, such as TSC-4C, takes the last branch.
          if(portNumber.Text.Length > "TSC-4X USB Cable ()".Length) {
            portHex = port.Substring("TSC-4X USB Cable (".Length, port.Length - "TSC-4X USB Cable ()".Length);
            port = UnitCommunication.GetSpecificTsc4Or7PortName(portHex);
          }
          else {
            port = "USBTSC4";
          }
          if(portNumber.Text[4] == '9' && portNumber.Text[5] == 'A') {
            vendorID = "000e";
          }
          else if(portNumber.Text[4] == '7' && portNumber.Text[5] == 'A') {
            vendorID = "000d";
          }
          else if(portNumber.Text[4] == '4' && portNumber.Text[5] == 'A') {
            vendorID = "0002";
          }
          else if(portNumber.Text[4] == '4' && portNumber.Text[5] == 'B') {
            vendorID = "0003";
          }
          else {
            vendorID = "0004";
          }
        }
        // TSC-9A is refused before EnableTxLogging, so the unit is never switched into logging for
        // that cable.
        if(isUsb && vendorID.Equals("000e", StringComparison.OrdinalIgnoreCase)) {
          resultsTB.Text = "TSC-9A Cable is not supported";
          resultsTB.BackColor = Color.Tomato;
          string caption = string.Format(CultureInfo.InvariantCulture, tpp.GetLastError(), System.Environment.NewLine, outputFileTB.Text);
          System.Windows.Forms.MessageBox.Show(this, "The TSC-9A Cable is not currently supported.", "Zennetia Data Converter - Unable to start logging", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
          return;
        }
        Zennetia.Tpp.TppSession.TxLoggingInfo loggingInfo;
        // On failure nothing has been opened yet, so the early return needs no cleanup.
        if(Zennetia.Tpp.TppSession.TppError.OK != tpp.EnableTxLogging(port, out loggingInfo)) {
          resultsTB.Text = tpp.GetLastError();
          resultsTB.BackColor = Color.Tomato;
          string caption = string.Format(CultureInfo.InvariantCulture, tpp.GetLastError(), System.Environment.NewLine, outputFileTB.Text);
          System.Windows.Forms.MessageBox.Show(this, caption, "Zennetia Data Converter - Unable to start logging", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
          return;
        }

        if(isUsb) {
          // portHex is empty for the bare single-cable label. The baud rate matches the serial
          // path.
          usbSession = new Zennetia.Usb.UsbSession(vendorID, portHex, 57600, false);
          usbSession.BytesReceived += new SiLabsUSB.BytesReceivedHandler(usbSession_BytesReceived);
          usbSession.SetDtrActiveControl = true;
        }
        else {
          // For serial ports the combo text is already the port name, so it is used directly.
          sp = new System.IO.Ports.SerialPort(portNumber.Text, 57600);
          sp.DtrEnable = true; // needed for models capable of receiving 1-pin transmissions - 1-pin implementation depends on PC-only DTR as power to the Tx1Pin connector
          sp.RtsEnable = true; // needed for models that are set with Rts high - it is active lo
          sp.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(sp_DataReceived);
          sp.Open();
        }
        resultsTB.BackColor = this.BackColor;
        resultsTB.Text = "Waiting for messages ...";
        // An ESN of zero is left out of the unit line.
        if(loggingInfo.esn != 0) {
          unitInfoTB.Text = string.Format(CultureInfo.InvariantCulture, "Model: {0},   Ctn: {1},   Esn: {2}", loggingInfo.model, loggingInfo.ctn, DataFormat.FormatGlobalstarEsn(loggingInfo.esn));
        }
        else {
          unitInfoTB.Text = string.Format(CultureInfo.InvariantCulture, "Model: {0},   Ctn: {1}", loggingInfo.model, loggingInfo.ctn);
        }
        SetState(State.Open);
      }
      else {
        resultsTB.Text = "Error: unable to write file.";
        resultsTB.BackColor = Color.Tomato;
        string caption = string.Format(CultureInfo.InvariantCulture,
            "TDC is unable to write to file: {0}{1}{0}{0}You might not have sufficient permissions in this directory,{0}the directory might be read-only, or you might be trying to{0}overwrite a read-only file.{0}{0}Please select a different file and try again.",
            System.Environment.NewLine, outputFileTB.Text);
        MessageBox.Show(this, caption, "Zennetia Data Converter - Inaccessible File", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }

    /// <summary>
    /// The decoder throws on any byte above 0x7F. Such a chunk becomes an empty string, and
    /// OnStringRead ignores it, so the chunk reaches neither the file nor the parser.
    /// </summary>
    private void usbSession_BytesReceived(SiLabsUSB.BytesReceivedEventArgs args) {
      System.Text.Encoding latinEncoding = System.Text.Encoding.GetEncoding("us-ascii", new System.Text.EncoderExceptionFallback(), new System.Text.DecoderExceptionFallback());
      string readString = string.Empty;
      try {
        readString = latinEncoding.GetString(args.ReceivedBytes);
      }
      catch(System.Text.DecoderFallbackException) {
      }
      OnStringRead(readString);
    }

    /// <summary>
    /// Signature used to marshal one parsed record from the receive thread to OnMessageReceived
    /// through BeginInvoke.
    /// </summary>
    private delegate void MessageReceivedHandler(string messageTime, string id, string txType, int length, string data);

    /// <summary>
    /// Runs on the UI thread. The row is inserted at index 0 so the newest is on top, and rows
    /// beyond the cap are removed from the bottom.
    /// </summary>
    private void OnMessageReceived(string messageTime, string id, string txType, int length, string data) {
      messageListView.Items.Insert(0, new ListViewItem(new string[] { messageTime, id, txType, length.ToString(), data }));
      while(messageListView.Items.Count > MAX_MESSAGES_TO_DISPLAY) {
        messageListView.Items.RemoveAt(MAX_MESSAGES_TO_DISPLAY);
      }
      clearMessagesButton.Enabled = true;
      resultsTB.Text = string.Format(CultureInfo.InvariantCulture, "Logging messages ... {0} received", messageCount);
    }

    /// <summary>
    /// Consumes every CRLF-terminated record in the buffer and leaves any trailing fragment for the
    /// next chunk. Each record is trimmed and split on commas. Shapes are tried in order: six
    /// fields with an 8-character hex third field, five such fields, then a generic type-coded
    /// form. Records matching none are dropped from the view but remain in the file.
    /// </summary>
    private void CheckForCompleteMessage() {
      int messageEndIndex = partialMessage.IndexOf("\r\n");
      while(messageEndIndex != -1) {
        messageEndIndex += 2;
        string[] messageParts = partialMessage.Substring(0, messageEndIndex).Trim(new char[] { '\r', '\n', '\t', ' ' }).Split(new char[] { ',' });
        uint unit;
        int length;
        //format: 04/10/2009 09:21:23,1,A67085D6,56,62,28210000003F182C5001F48AAD36EDC03F001064036D0D004A7B4079E6A403F4201F027B10E41B2D001C91D03FD559B600795EC2BC0302004B7D4E5DD7E403F948235E2510849F449F6B40
        //				                #,#,esn,arg number,arg in dec,data
        //format: 26/10/2010 09:07:04,1,A8394B4C,56,22,023E44298A3C0403F8270B50090060931C40894DC53B4023502C0036101A00266DB90CDC00645D00A7
        //				                #,#,esn,arg number,data
        if(messageParts.Length == 6 && messageParts[2].Length == 8 && uint.TryParse(messageParts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out unit) &&
            int.TryParse(messageParts[4], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length)) {
          BeginInvoke(new MessageReceivedHandler(OnMessageReceived), new object[] { messageParts[0] + " " + messageParts[1], DataFormat.FormatGlobalstarEsn(unit), "GST",
            length, messageParts[5] });
          ++messageCount;
        }
        else if(messageParts.Length == 5 && messageParts[2].Length == 8 && uint.TryParse(messageParts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out unit) &&
            int.TryParse(messageParts[3], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length)) {
          BeginInvoke(new MessageReceivedHandler(OnMessageReceived), new object[] { messageParts[0] + " " + messageParts[1], DataFormat.FormatGlobalstarEsn(unit), "GST",
            length, messageParts[4] });
          ++messageCount;
        }
        else {
          int messageType;
          //format: 08/06/2012 18:12:34,1,2,1847FF03,2FD79338CE
          if(messageParts.Length > 3 && int.TryParse(messageParts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out messageType)) {
            string argument = string.Empty;
            if(messageParts.Length >= 4) {
              argument = messageParts[3];
            }
            string messageHexData = string.Empty;
            string type;
            if(messageParts.Length >= 5) {
              int argumentValue = 0;
              messageHexData = messageParts[messageParts.Length - 1];
              if(messageType == (int)TDC.MessageType.Argos && int.TryParse(argument, out argumentValue)) {
                // For Argos with a decimal argument, the first 18 characters are skipped, or 21
                // when the argument exceeds 32767. Math.Min turns data shorter than that into an
                // empty string instead of an exception.
                messageHexData = messageHexData.Substring(Math.Min(messageHexData.Length, argumentValue > 32767 ? 21 : 18));
              }
            }
            // Counts three-character groups rounding up past a trailing pair. For example, 10
            // characters give (10+1)/3 = 3, and empty data gives 0.
            length = (messageHexData.Length + 1) / 3;
            type = string.Empty;
            // Type codes outside these cases leave the Type column empty.
            switch((TDC.MessageType)messageType) {
              case TDC.MessageType.Argos:
                type = "Argos";
                break;
              case TDC.MessageType.Global:
                type = "GST";
                break;
              case TDC.MessageType.Iridium:
                type = "T22";
                break;
              case TDC.MessageType.Orbcomm0:
                type = "T102 Short";
                break;
              case TDC.MessageType.Orbcomm1and2:
                type = "T102 Long";
                break;
            }
            BeginInvoke(new MessageReceivedHandler(OnMessageReceived), new object[] { messageParts[0] + " " + messageParts[1], argument, type, length, messageHexData });
            ++messageCount;
          }
        }
        // Removing the consumed text lets one chunk that holds several records be handled in a
        // single call.
        partialMessage = partialMessage.Substring(messageEndIndex);
        messageEndIndex = partialMessage.IndexOf("\r\n");
      }
    }

    /// <summary>
    /// Runs on the receive thread. NUL characters are removed first, and the raw text is appended
    /// to the file before parsing, so the file gets every non-empty chunk.
    /// </summary>
    private void OnStringRead(string readString) {
      readString = readString.Replace("\0", string.Empty);
      if(readString.Length > 0) {
        File.AppendAllText(outputFileTB.Text, readString);
        partialMessage += readString;
        CheckForCompleteMessage();
      }
    }

    private void sp_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e) {
      string readString;
      try {
        // ReadExisting throws InvalidOperationException when the port is not open, which can
        // happen during Stop; that chunk is then skipped.
        readString = ((System.IO.Ports.SerialPort)sender).ReadExisting();
      }
      catch(InvalidOperationException) {
        return;
      }
      OnStringRead(readString);
    }

    private void stopButton_Click(object sender, System.EventArgs e) {
      StopLogging();
      SetState(State.Closed);
    }

    #endregion

    #region File Browsing

    /// <summary>
    /// Returns true only when the dialog yields a path. This prompt defaults to .glf, while Start's
    /// path check uses .log.
    /// </summary>
    private bool BrowseOutput() {
      bool isSelected = false;
      string savePath = SaveFileHelper.SaveFilePrompt(this, outputFileTB.Text, AppSettings.GlobalstarFolderSourceDir, ".glf", "Globalstar Log Files (*.glf)|*.glf|All Files (*.*)|*.*",
          "Zennetia Data Converter - Log Globalstar Messages", false);
      if(savePath.Length > 0) {
        outputFileTB.Text = savePath;
        isSelected = true;
      }
      return isSelected;
    }

    private void browseOutputButton_Click(object sender, System.EventArgs e) {
      BrowseOutput();
    }

    #endregion

    #region Buttons

    private void closeButton_Click(object sender, System.EventArgs e) {
      this.Close();
    }

    private void LogGlobalstarForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
      ShowHelp();
      // Marking the event handled stops the F1 request from also reaching parent controls.
      hlpevent.Handled = true;
    }

    private void helpButton_Click(object sender, System.EventArgs e) {
      ShowHelp();
    }

    /// <summary>
    /// Opens the help file's contents, then navigates to this window's topic.
    /// </summary>
    private void ShowHelp() {
      Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
      Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Log Globalstar Messages.htm");
    }

    #endregion

    private void clearMessagesButton_Click(object sender, System.EventArgs e) {
      // Only Yes clears the list; No and Cancel both leave it unchanged. messageCount is not
      // reset.
      if(MessageBox.Show(this, "Are you sure you want to clear" + System.Environment.NewLine + "messages from the window?", "Zennetia Data Converter - Clear messages?",
            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes) {
        this.messageListView.Items.Clear();
        this.clearMessagesButton.Enabled = false;
      }
    }

    /// <summary>
    /// components owns the tooltip. The detectors and the TPP session are disposed in OnFormClosing
    /// instead.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. Start and Stop share one location, which SetState relies on. The Close
    /// button carries DialogResult.Cancel, and the Length column starts at width 0.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogTx1PinForm));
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
      this.unitInfoTB = new System.Windows.Forms.TextBox();
      this.messageListView = new Zennetia.Tdc.ListViewFillColumn();
      this.timeColumn = new System.Windows.Forms.ColumnHeader();
      this.esnColumn = new System.Windows.Forms.ColumnHeader();
      this.typeColumn = new System.Windows.Forms.ColumnHeader();
      this.lengthColumn = new System.Windows.Forms.ColumnHeader();
      this.messageColumn = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();
      // 
      // portNumber
      // 
      this.portNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.portNumber.FormattingEnabled = true;
      this.portNumber.Location = new System.Drawing.Point(68, 15);
      this.portNumber.Name = "portNumber";
      this.portNumber.Size = new System.Drawing.Size(167, 21);
      this.portNumber.TabIndex = 1;
      // 
      // resultsTB
      // 
      this.resultsTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.resultsTB.Location = new System.Drawing.Point(68, 79);
      this.resultsTB.Name = "resultsTB";
      this.resultsTB.ReadOnly = true;
      this.resultsTB.Size = new System.Drawing.Size(566, 20);
      this.resultsTB.TabIndex = 7;
      this.resultsTB.TabStop = false;
      // 
      // resultsLabel
      // 
      this.resultsLabel.AutoSize = true;
      this.resultsLabel.Location = new System.Drawing.Point(17, 82);
      this.resultsLabel.Name = "resultsLabel";
      this.resultsLabel.Size = new System.Drawing.Size(45, 13);
      this.resultsLabel.TabIndex = 6;
      this.resultsLabel.Text = "Results:";
      // 
      // portLabel
      // 
      this.portLabel.AutoSize = true;
      this.portLabel.Location = new System.Drawing.Point(33, 18);
      this.portLabel.Name = "portLabel";
      this.portLabel.Size = new System.Drawing.Size(29, 13);
      this.portLabel.TabIndex = 0;
      this.portLabel.Text = "Port:";
      // 
      // startButton
      // 
      this.startButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.startButton.Location = new System.Drawing.Point(481, 255);
      this.startButton.Name = "startButton";
      this.startButton.Size = new System.Drawing.Size(72, 24);
      this.startButton.TabIndex = 10;
      this.startButton.Text = "&Start";
      this.startButton.Click += new System.EventHandler(this.logStartButton_Click);
      // 
      // stopButton
      // 
      this.stopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.stopButton.Location = new System.Drawing.Point(481, 255);
      this.stopButton.Name = "stopButton";
      this.stopButton.Size = new System.Drawing.Size(72, 24);
      this.stopButton.TabIndex = 10;
      this.stopButton.Text = "&Stop";
      this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
      // 
      // helpButton
      // 
      this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpButton.Location = new System.Drawing.Point(12, 255);
      this.helpButton.Name = "helpButton";
      this.helpButton.Size = new System.Drawing.Size(72, 24);
      this.helpButton.TabIndex = 12;
      this.helpButton.Text = "&Help";
      this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
      // 
      // outputFileLabel
      // 
      this.outputFileLabel.AutoSize = true;
      this.outputFileLabel.Location = new System.Drawing.Point(15, 50);
      this.outputFileLabel.Name = "outputFileLabel";
      this.outputFileLabel.Size = new System.Drawing.Size(47, 13);
      this.outputFileLabel.TabIndex = 3;
      this.outputFileLabel.Text = "Log File:";
      // 
      // outputFileTB
      // 
      this.outputFileTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.outputFileTB.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
      this.outputFileTB.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
      this.outputFileTB.Location = new System.Drawing.Point(68, 47);
      this.outputFileTB.Name = "outputFileTB";
      this.outputFileTB.Size = new System.Drawing.Size(485, 20);
      this.outputFileTB.TabIndex = 4;
      // 
      // browseOutputButton
      // 
      this.browseOutputButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.browseOutputButton.Location = new System.Drawing.Point(563, 44);
      this.browseOutputButton.Name = "browseOutputButton";
      this.browseOutputButton.Size = new System.Drawing.Size(72, 24);
      this.browseOutputButton.TabIndex = 5;
      this.browseOutputButton.Text = "&Browse...";
      this.browseOutputButton.Click += new System.EventHandler(this.browseOutputButton_Click);
      // 
      // closeButton
      // 
      this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.closeButton.Location = new System.Drawing.Point(562, 255);
      this.closeButton.Name = "closeButton";
      this.closeButton.Size = new System.Drawing.Size(72, 24);
      this.closeButton.TabIndex = 11;
      this.closeButton.Text = "&Close";
      this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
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
      this.messagesLabel.Location = new System.Drawing.Point(4, 114);
      this.messagesLabel.Name = "messagesLabel";
      this.messagesLabel.Size = new System.Drawing.Size(58, 13);
      this.messagesLabel.TabIndex = 8;
      this.messagesLabel.Text = "Messages:";
      // 
      // clearMessagesButton
      // 
      this.clearMessagesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.clearMessagesButton.Enabled = false;
      this.clearMessagesButton.Location = new System.Drawing.Point(92, 255);
      this.clearMessagesButton.Name = "clearMessagesButton";
      this.clearMessagesButton.Size = new System.Drawing.Size(72, 24);
      this.clearMessagesButton.TabIndex = 13;
      this.clearMessagesButton.Text = "C&lear";
      this.clearMessagesButton.Click += new System.EventHandler(this.clearMessagesButton_Click);
      // 
      // unitInfoTB
      // 
      this.unitInfoTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.unitInfoTB.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.unitInfoTB.Location = new System.Drawing.Point(241, 18);
      this.unitInfoTB.Name = "unitInfoTB";
      this.unitInfoTB.ReadOnly = true;
      this.unitInfoTB.Size = new System.Drawing.Size(394, 13);
      this.unitInfoTB.TabIndex = 15;
      this.unitInfoTB.TabStop = false;
      // 
      // messageListView
      // 
      this.messageListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.messageListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.timeColumn,
            this.esnColumn,
            this.typeColumn,
            this.lengthColumn,
            this.messageColumn});
      this.messageListView.FillColumnAfterColumnResize = false;
      this.messageListView.FillColumnIndex = 3;
      this.messageListView.FillColumnMinimumWidth = 0;
      this.messageListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
      this.messageListView.Location = new System.Drawing.Point(68, 111);
      this.messageListView.Name = "messageListView";
      this.messageListView.Size = new System.Drawing.Size(566, 134);
      this.messageListView.TabIndex = 14;
      this.messageListView.UseCompatibleStateImageBehavior = false;
      // 
      // timeColumn
      // 
      this.timeColumn.Text = "Time";
      // 
      // esnColumn
      // 
      this.esnColumn.Text = "ID";
      // 
      // typeColumn
      // 
      this.typeColumn.Text = "Type";
      this.typeColumn.Width = 70;
      // 
      // lengthColumn
      // 
      this.lengthColumn.Text = "Length";
      this.lengthColumn.Width = 0;
      // 
      // messageColumn
      // 
      this.messageColumn.Text = "Message";
      this.messageColumn.Width = 382;
      // 
      // LogTx1PinForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(642, 289);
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
      this.Name = "LogTx1PinForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Log Messages Over 1-Pin";
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LogGlobalstarForm_HelpRequested);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }

}
