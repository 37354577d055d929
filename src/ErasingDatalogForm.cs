/*
 * Lets the user pick a connection and a memory selection, then runs a datalog erase on the
 * connected unit and reports its progress. The constructor builds five USB detectors whose
 * device-change events rebuild the port list on the UI thread. The Erase button starts a
 * DatalogEraser and wires four callbacks to it: status, retry prompt, completion and error.
 * Completion and error both go through OnErasingStopped, which re-enables the controls and
 * disposes the eraser. Closing the form asks for confirmation while an erase is running, disposes
 * the detectors and saves the window bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using SiLabsUSB;
using Zennetia.Windows;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Dialog that drives one DatalogEraser at a time; the eraser field is the shared state between
    /// the click handler, the callbacks and closing.
    /// </summary>
    public class ErasingDatalogForm : Form
    {
        /// <summary>
        /// Non-null only while an erase is running: set in the click handler, and cleared in
        /// OnErasingStopped or when the user confirms closing.
        /// </summary>
        private DatalogEraser eraser;
        /// <summary>
        /// Each detector watches one identifier pair given in the constructor; UpdatePortList and
        /// OnEraseError read their ConnectedDevices, and all five are disposed in OnFormClosing.
        /// </summary>
        private UsbDeviceDetector detector9;
        private UsbDeviceDetector detector7;
        private UsbDeviceDetector detectorA;
        private UsbDeviceDetector detectorB;
        private UsbDeviceDetector detectorC;

        /// <summary>
        /// These display strings are also the keys the click handler compares against to choose the
        /// LogMemoryType, so the list entries and the mapping must use the same constants.
        /// </summary>
        private const string MEMORY_TYPE_ALL = "Data & Events";
        private const string MEMORY_TYPE_DATA = "Data Only";
        private const string MEMORY_TYPE_EVENTS = "Events Only";

        private IContainer components;
        private ProgressBar eraseProgress;
        private Button eraseDatalogButton;
        private TextBox statusTB;
        private Button closeButton;
        private Button helpButton;
        private Label portLabel;
        private ComboBox portNumber;
        private Label statusLabel;
        private Label warningLabel;
        private TextBox eraseDisclaimer;
        private Label memoryTypeLabel;
        private ComboBox memoryTypeCB;

        /// <summary>
        /// Initializes a new instance of the ErasingDatalogForm.
        /// </summary>
        public ErasingDatalogForm()
        {
            // Must run first, because every later step reads or changes the designer-created
            // controls.
            InitializeComponent();

            Text = "Erase Datalog";

            // All five detectors share one handler, so a change on any of them triggers a full
            // rebuild of the port list.
            detector9 = new UsbDeviceDetector("1d97", "000e");
            detector9.DeviceChanged += detector_DeviceChanged;
            detector7 = new UsbDeviceDetector("1d97", "000d");
            detector7.DeviceChanged += detector_DeviceChanged;
            detectorA = new UsbDeviceDetector("1d97", "0002");
            detectorA.DeviceChanged += detector_DeviceChanged;
            detectorB = new UsbDeviceDetector("1d97", "0003");
            detectorB.DeviceChanged += detector_DeviceChanged;
            detectorC = new UsbDeviceDetector("1d97", "0004");
            detectorC.DeviceChanged += detector_DeviceChanged;

            // Runs only after all five detectors exist, because it sums their ConnectedDevices
            // counts.
            UpdatePortList();
            portNumber.SelectedIndex = 0;

            // A saved port beginning with "USB" keeps its suffix as a device id; for example
            // "USBABC" produces candidates such as "TSC-9A USB Cable (ABC)", and the plain labels
            // are candidates too.
            string selectedPort = AppSettings.UnitPort;
            string[] selectedPortItems;

            if (selectedPort.StartsWith("USB", StringComparison.Ordinal))
            {
                selectedPortItems = new string[] { "TSC-4/7/9 USB Cable", "TSC-9A USB Cable", "TSC-7A USB Cable", "TSC-4A USB Cable", "TSC-4B USB Cable", "TSC-4C USB Cable", "TSC-9A USB Cable (" + selectedPort.Substring("USB".Length) + ")", "TSC-7A USB Cable (" + selectedPort.Substring("USB".Length) + ")", "TSC-4A USB Cable (" + selectedPort.Substring("USB".Length) + ")", "TSC-4B USB Cable (" + selectedPort.Substring("USB".Length) + ")", "TSC-4C USB Cable (" + selectedPort.Substring("USB".Length) + ")" };
            }
            else
            {
                selectedPortItems = new string[] { selectedPort };
            }

            // Selects the first list entry, in list order, that matches any candidate; if none
            // matches, the index 0 chosen above stays selected.
            foreach (string item in portNumber.Items)
            {
                bool found = false;
                foreach (string potentialSelectedPortItem in selectedPortItems)
                {
                    if (item == potentialSelectedPortItem)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    portNumber.SelectedItem = item;
                    break;
                }
            }

            memoryTypeCB.Items.Add(MEMORY_TYPE_ALL);
            memoryTypeCB.Items.Add(MEMORY_TYPE_DATA);
            memoryTypeCB.Items.Add(MEMORY_TYPE_EVENTS);
            // Data Only is the default selection even when the memory controls are hidden below,
            // so non-factory users always erase data only.
            memoryTypeCB.SelectedItem = MEMORY_TYPE_DATA;

            if (!Authorization.IsFactoryUser)
            {
                // Hide memory selection controls from non-factory users.
                memoryTypeLabel.Visible = false;
                memoryTypeCB.Visible = false;
                // Shrinks the form by the gap between the memory row and the status row (182 - 152
                // = 30 at design size), then moves the status label and box up into the memory
                // row; the bottom-anchored progress bar and buttons follow the shrink.
                Height -= (statusTB.Top - memoryTypeCB.Top);
                statusLabel.Top = memoryTypeLabel.Top;
                statusTB.Top = memoryTypeCB.Top;
            }

            if (portNumber.Items.Count > 0)
            {
                if (portNumber.SelectedIndex < 0) portNumber.SelectedIndex = 0;

                string savedPort = AppSettings.UnitPort;
                // An exact match on the saved port name overrides the candidate match above; if
                // several items match, the last one is selected.
                foreach (string port in portNumber.Items)
                {
                    if (port == savedPort)
                    {
                        portNumber.SelectedItem = port;
                    }
                }

                portNumber.Enabled = true;
                memoryTypeCB.Enabled = true;
                eraseDatalogButton.Enabled = true;
            }
            else
            {
                statusTB.Text = "No ports detected.";
                portNumber.Enabled = false;
                memoryTypeCB.Enabled = false;
                eraseDatalogButton.Enabled = false;
            }

            // Clears any size limits before the optional stretch, so StretchHelper.Stretch is free
            // to resize the form.
            MaximumSize = Size.Empty;
            MinimumSize = Size.Empty;

            if (TDC.StetchMode)
            {
                StretchHelper.Stretch(this, Size, 60, 60);
            }
        }

        /// <summary>
        /// Rebuilds the port list from the detectors and the serial port names while keeping the
        /// user's choice where possible. With exactly one USB device in total, that device gets a
        /// bare label; otherwise each device gets a label with its id in parentheses. For example,
        /// one device on detector9 and one on detector7 gives two labels with ids.
        /// </summary>
        private void UpdatePortList()
        {
            // Captured before Clear, because clearing the items also resets the combo box text.
            string selectedText = portNumber.Text;
            portNumber.Items.Clear();

            int connectedDevicesCount = detector9.ConnectedDevices.Length + detector7.ConnectedDevices.Length + detectorA.ConnectedDevices.Length + detectorB.ConnectedDevices.Length + detectorC.ConnectedDevices.Length;
            if (connectedDevicesCount == 0)
            {
                // With no USB devices present, a generic cable label is still listed, so the list
                // is never empty.
                portNumber.Items.Add("TSC-4/7 USB Cable");
            }
            else
            {
                if (connectedDevicesCount == 1 && detector9.ConnectedDevices.Length == 1)
                {
                    portNumber.Items.Add("TSC-9A USB Cable");
                }
                else
                {
                    foreach (string usbConnectedDevice in detector9.ConnectedDevices)
                    {
                        portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-9A USB Cable ({0})", usbConnectedDevice));
                    }
                }

                if (connectedDevicesCount == 1 && detector7.ConnectedDevices.Length == 1)
                {
                    portNumber.Items.Add("TSC-7A USB Cable");
                }
                else
                {
                    foreach (string usbConnectedDevice in detector7.ConnectedDevices)
                    {
                        portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-7A USB Cable ({0})", usbConnectedDevice));
                    }
                }

                if (connectedDevicesCount == 1 && detectorA.ConnectedDevices.Length == 1)
                {
                    portNumber.Items.Add("TSC-4A USB Cable");
                }
                else
                {
                    foreach (string usbConnectedDevice in detectorA.ConnectedDevices)
                    {
                        portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4A USB Cable ({0})", usbConnectedDevice));
                    }
                }

                if (connectedDevicesCount == 1 && detectorB.ConnectedDevices.Length == 1)
                {
                    portNumber.Items.Add("TSC-4B USB Cable");
                }
                else
                {
                    foreach (string usbConnectedDevice in detectorB.ConnectedDevices)
                    {
                        portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4B USB Cable ({0})", usbConnectedDevice));
                    }
                }

                if (connectedDevicesCount == 1 && detectorC.ConnectedDevices.Length == 1)
                {
                    portNumber.Items.Add("TSC-4C USB Cable");
                }
                else
                {
                    foreach (string usbConnectedDevice in detectorC.ConnectedDevices)
                    {
                        portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4C USB Cable ({0})", usbConnectedDevice));
                    }
                }
            }

            // Serial port names follow the USB labels; the first entry is selected, and then the
            // previous text is reselected if it is still in the list.
            portNumber.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
            portNumber.SelectedIndex = 0;
            foreach (string item in portNumber.Items)
            {
                if (item == selectedText)
                {
                    portNumber.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Detector events can arrive off the UI thread; BeginInvoke queues the rebuild on the
        /// form's thread, where touching the combo box is allowed.
        /// </summary>
        private void detector_DeviceChanged(object sender)
        {
            BeginInvoke(new ThreadStart(UpdatePortList));
        }

        /// <summary>
        /// Asks for confirmation, locks the inputs so the selection cannot change during the erase,
        /// maps the selections to erase parameters and starts a new DatalogEraser.
        /// </summary>
        private void eraseDatalogButton_Click(object sender, EventArgs e)
        {
            statusTB.Text = "Confirm erase...";
            if (EraseConfirmation.ShowDialog(this, Authorization.IsFactoryUser) == DialogResult.OK)
            {
                eraseDatalogButton.Enabled = false;
                portNumber.Enabled = false;
                memoryTypeCB.Enabled = false;
                statusTB.Text = "Working...";

                LogMemoryType memoryType = LogMemoryType.DataOnly;
                // Any selection other than the two named strings falls through to EventsOnly.
                if (memoryTypeCB.SelectedItem.ToString() == MEMORY_TYPE_ALL)
                {
                    memoryType = LogMemoryType.Both;
                }
                else if (memoryTypeCB.SelectedItem.ToString() == MEMORY_TYPE_DATA)
                {
                    memoryType = LogMemoryType.DataOnly;
                }
                else
                {
                    memoryType = LogMemoryType.EventsOnly;
                }

                string selectedPort = portNumber.Text;

                // USB labels are turned into a port name: a label longer than 19 characters
                // carries an id in parentheses. For example, "TSC-9A USB Cable (ABC)" has length
                // 22, so the id is Substring(18, 3) = "ABC". Every label's prefix is 18 characters
                // long, so one template length serves all cable kinds. Shorter labels map to
                // "USBTSC4".
                if (selectedPort.StartsWith("TSC-", StringComparison.Ordinal))
                {
                  if (portNumber.Text.Length > ("TSC-4X USB Cable ()").Length)
                  {
                    selectedPort = UnitCommunication.GetSpecificTsc4Or7PortName(selectedPort.Substring("TSC-4X USB Cable (".Length, selectedPort.Length - ("TSC-4X USB Cable ()").Length));
                  }
                  else
                  {
                    selectedPort = "USBTSC4";
                  }
                }

                eraser = new DatalogEraser(this, selectedPort, memoryType, Authorization.AuthorizationLevel);
                // All callbacks are assigned before Start, so no report from the eraser can arrive
                // without a handler.
                eraser.HandleEraseCompleted = OnEraseCompleted;
                eraser.ReportStatus = OnUpdateStatus;
                eraser.RetryCommunication = RetryCommunication;
                eraser.HandleEraseError = OnEraseError;
                eraser.Start();
            }
            else
            {
                statusTB.Text = "Erase canceled.";
            }
        }

        /// <summary>
        /// Unlocks the form and disposes the eraser first, then reports success and shows an extra
        /// warning if the eraser flagged a slow erase.
        /// </summary>
        private void OnEraseCompleted(DatalogEraser eraser, bool eraseLongerThanExpected)
        {
            OnErasingStopped();

            statusTB.Text = "Datalog successfully erased.";

            if (eraseLongerThanExpected)
            {
                MessageBox.Show(this, "The unit took longer than expected to erase its datalog." + Environment.NewLine + "Please contact Zennetia for assistance.", "Zennetia Data Converter - Long Time to Erase", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Only the eraser currently held by the form can raise the prompt; a stale or disposed
        /// eraser gets false, which means no retry.
        /// </summary>
        private bool RetryCommunication(DatalogEraser eraser)
        {
            bool retry = false;
            if (this.eraser == eraser)
            {
                retry = MessageBox.Show(this, "TDC cannot currently communicate with the unit." + Environment.NewLine + "Please double check the connection." + Environment.NewLine + "Would you like to retry communication with the unit?", "Zennetia Data Converter - Retry communication?", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Retry;
            }

            return retry;
        }

        private void OnUpdateStatus(DatalogEraser eraser, string status, int currentStep, int totalSteps)
        {
            // Update our UI controls.
            statusTB.Text = status;
            // Maximum is set before Value because ProgressBar throws when Value falls outside
            // Minimum..Maximum; with totalSteps of 10, a currentStep of 7 would fail against an
            // older, smaller Maximum.
            eraseProgress.Minimum = 0;
            eraseProgress.Maximum = totalSteps;
            eraseProgress.Value = currentStep;
            eraseProgress.Visible = true;
        }

        /// <summary>
        /// Chooses the message from the failure kind and the selected port. For a missing cable on
        /// a USB label, it separates "some device is attached but not answering" from "no device
        /// attached at all". A lost connection after erase only updates the status text, and every
        /// other result shows errorMsg along with the port label.
        /// </summary>
        private void OnEraseError(DatalogEraser eraser, CommResult commResult, string errorMsg)
        {
            OnErasingStopped();

            statusTB.Text = "Erase error.";

            if (commResult == CommResult.OnePinCableNotDetected)
            {
                if (portNumber.Text.StartsWith("TSC-", StringComparison.Ordinal))
                {
                    if (detector9.ConnectedDevices.Length > 0 || detector7.ConnectedDevices.Length > 0 || detectorA.ConnectedDevices.Length > 0 || detectorB.ConnectedDevices.Length > 0 || detectorC.ConnectedDevices.Length > 0)
                    {
                        MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "TDC could not communicate with the unit.{0}{0}One of the following conditions may have caused this problem:{0}1. The unit is not shut down with a magnet.{0}2. The unit has a dead battery.{0}3. The {1} is not connected to the unit properly.{0}4. The {1} is not functioning properly.", Environment.NewLine, portNumber.Text), "Zennetia Data Converter - Unable to communicate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(this, "The TSC-4 or TSC-7 USB cable is not connected to the PC.", "Zennetia Data Converter - TSC-4/7 USB cable not detected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "TDC could not detect a TSC-3 cable.{0}{0}One of the following conditions may have caused this problem:{0}1. The TSC-3 cable is not connected to the selected port.{0}2. The TSC-3 cable is not functioning properly.{0}3. The TSC-3 cable is attached to a unit without a magnet.{0}4. The TSC-3 cable is attached to a unit with a dead battery.", Environment.NewLine), "Zennetia Data Converter - TSC-3 cable not detected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else if (commResult == CommResult.LostCommunicationAfterErase)
            {
                statusTB.Text = "TDC lost communication with the unit.";
            }
            else
            {
                if (portNumber.Text.StartsWith("TSC-", StringComparison.Ordinal))
                {
                    MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "The following error occurred while attempting to erase the datalog{0}on the unit connected to the {1}:{0}{0}{2}", Environment.NewLine, portNumber.Text, errorMsg), "Zennetia Data Converter - Erase Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "The following error occurred while attempting to erase the datalog{0}on the unit connected to port {1}:{0}{0}{2}", Environment.NewLine, portNumber.Text, errorMsg), "Zennetia Data Converter - Erase Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Shared cleanup for completion and error: restores the inputs, hides the progress bar and
        /// releases the eraser, so the next click starts fresh.
        /// </summary>
        private void OnErasingStopped()
        {
            eraseDatalogButton.Enabled = true;
            portNumber.Enabled = true;
            memoryTypeCB.Enabled = true;
            eraseProgress.Visible = false;
            Text = "Erase Datalog";

            if (eraser != null)
            {
                eraser.Dispose();
                eraser = null;
            }
        }

        /// <summary>
        /// Restores only the saved location: the saved rectangle's size is replaced with the
        /// current size before it is applied, so the fixed-border form keeps its own dimensions.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var savedSize = AppSettings.EraseDatalogFormBounds;
            // attempt to resize to our minimum to prevent wonkiness when restoring the size and location. 
            if (savedSize != Rectangle.Empty)
            {
                savedSize.Size = this.Size;
                WindowHelper.RestoreStoredFormBounds(this, savedSize);
            }
        }

        /// <summary>
        /// While an erase is running, closing needs a Yes answer; No cancels the close and leaves
        /// the eraser and detectors untouched. A confirmed close disposes the eraser without
        /// waiting for it to finish.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (eraser != null)
            {
                if (MessageBox.Show(this, "The unit is currently erasing its datalog.  You cannot communicate with this unit " + Environment.NewLine + "until it finishes erasing the datalog." + Environment.NewLine + Environment.NewLine + "Are you sure you wish to close this window?", "Zennetia Data Converter - Datalog erase in progress", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    if (eraser != null)
                    {
                        eraser.Dispose();
                        eraser = null;
                    }
                }
                else
                { 
                    e.Cancel = true;
                }
            }

            // Detectors are released and the bounds saved only when the close actually goes ahead.
            if (!e.Cancel)
            {
                if (detector9 != null)
                {
                    detector9.Dispose();
                    detector9 = null;
                }

                if (detector7 != null)
                {
                    detector7.Dispose();
                    detector7 = null;
                }

                if (detectorA != null)
                {
                    detectorA.Dispose();
                    detectorA = null;
                }

                if (detectorB != null)
                {
                    detectorB.Dispose();
                    detectorB = null;
                }

                if (detectorC != null)
                {
                    detectorC.Dispose();
                    detectorC = null;
                }
                
                // Only normal-state bounds are stored, so minimized or maximized geometry never
                // becomes the saved position.
                if (WindowState == FormWindowState.Normal)
                {
                    AppSettings.EraseDatalogFormBounds = Bounds;
                }
            }

            base.OnFormClosing(e);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Marking the event handled stops the F1 request from being passed on after the help
        /// window opens.
        /// </summary>
        private void ErasingDatalogForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            hlpevent.Handled = true;
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
            Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Erase Datalog.htm");
        }

        /// <summary>
        /// Releases only the designer components; the detectors and the eraser are released in
        /// OnFormClosing and OnErasingStopped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The memory row sits at y 152 and the status row at y 182, which gives
        /// the 30-pixel gap the constructor removes for non-factory users. The progress bar starts
        /// hidden until the first status report, and the Close button carries DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ErasingDatalogForm));
            this.eraseProgress = new ProgressBar();
            this.eraseDatalogButton = new Button();
            this.statusTB = new TextBox();
            this.closeButton = new Button();
            this.helpButton = new Button();
            this.portLabel = new Label();
            this.portNumber = new ComboBox();
            this.statusLabel = new Label();
            this.warningLabel = new Label();
            this.eraseDisclaimer = new TextBox();
            this.memoryTypeLabel = new Label();
            this.memoryTypeCB = new ComboBox();
            this.SuspendLayout();
            // 
            // eraseProgress
            // 
            this.eraseProgress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.eraseProgress.Location = new Point(13, 213);
            this.eraseProgress.Name = "eraseProgress";
            this.eraseProgress.Size = new Size(292, 19);
            this.eraseProgress.TabIndex = 9;
            this.eraseProgress.Visible = false;
            // 
            // eraseDatalogButton
            // 
            this.eraseDatalogButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.eraseDatalogButton.Location = new Point(155, 240);
            this.eraseDatalogButton.Name = "eraseDatalogButton";
            this.eraseDatalogButton.Size = new Size(72, 24);
            this.eraseDatalogButton.TabIndex = 11;
            this.eraseDatalogButton.Text = "Erase...";
            this.eraseDatalogButton.UseVisualStyleBackColor = true;
            this.eraseDatalogButton.Click += new EventHandler(this.eraseDatalogButton_Click);
            // 
            // statusTB
            // 
            this.statusTB.Location = new Point(62, 182);
            this.statusTB.Name = "statusTB";
            this.statusTB.ReadOnly = true;
            this.statusTB.Size = new Size(243, 20);
            this.statusTB.TabIndex = 8;
            this.statusTB.TabStop = false;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new Point(233, 240);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(72, 24);
            this.closeButton.TabIndex = 0;
            this.closeButton.Text = "&Close";
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            // 
            // helpButton
            // 
            this.helpButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.helpButton.Location = new Point(13, 240);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new Size(72, 24);
            this.helpButton.TabIndex = 10;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new EventHandler(this.helpButton_Click);
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new Point(23, 125);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new Size(29, 13);
            this.portLabel.TabIndex = 3;
            this.portLabel.Text = "Port:";
            // 
            // portNumber
            // 
            this.portNumber.DropDownStyle = ComboBoxStyle.DropDownList;
            this.portNumber.FormattingEnabled = true;
            this.portNumber.Location = new Point(62, 122);
            this.portNumber.Name = "portNumber";
            this.portNumber.Size = new Size(242, 21);
            this.portNumber.TabIndex = 4;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new Point(13, 185);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new Size(40, 13);
            this.statusLabel.TabIndex = 7;
            this.statusLabel.Text = "Status:";
            // 
            // warningLabel
            // 
            this.warningLabel.AutoSize = true;
            this.warningLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.warningLabel.Location = new Point(117, 9);
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.Size = new Size(75, 20);
            this.warningLabel.TabIndex = 1;
            this.warningLabel.Text = "Warning";
            // 
            // eraseDisclaimer
            // 
            this.eraseDisclaimer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.eraseDisclaimer.BorderStyle = BorderStyle.None;
            this.eraseDisclaimer.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.eraseDisclaimer.Location = new Point(15, 40);
            this.eraseDisclaimer.Multiline = true;
            this.eraseDisclaimer.Name = "eraseDisclaimer";
            this.eraseDisclaimer.ReadOnly = true;
            this.eraseDisclaimer.Size = new Size(289, 74);
            this.eraseDisclaimer.TabIndex = 2;
            this.eraseDisclaimer.TabStop = false;
            this.eraseDisclaimer.Text = "Datalog erasing CANNOT BE UNDONE\r\n(even if you ship the unit back to Zennetia).\r\n\r\nDo not erase this datalog unless you have ALREADY downloaded the datalog from this unit.";
            // 
            // memoryTypeLabel
            // 
            this.memoryTypeLabel.AutoSize = true;
            this.memoryTypeLabel.Location = new Point(5, 155);
            this.memoryTypeLabel.Name = "memoryTypeLabel";
            this.memoryTypeLabel.Size = new Size(47, 13);
            this.memoryTypeLabel.TabIndex = 5;
            this.memoryTypeLabel.Text = "Memory:";
            // 
            // memoryTypeCB
            // 
            this.memoryTypeCB.DropDownStyle = ComboBoxStyle.DropDownList;
            this.memoryTypeCB.FormattingEnabled = true;
            this.memoryTypeCB.Location = new Point(62, 152);
            this.memoryTypeCB.Name = "memoryTypeCB";
            this.memoryTypeCB.Size = new Size(242, 21);
            this.memoryTypeCB.TabIndex = 6;
            // 
            // ErasingDatalogForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(317, 274);
            this.Controls.Add(this.memoryTypeLabel);
            this.Controls.Add(this.memoryTypeCB);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.eraseDisclaimer);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portNumber);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.statusTB);
            this.Controls.Add(this.eraseProgress);
            this.Controls.Add(this.eraseDatalogButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ErasingDatalogForm";
            this.Text = "Erase Datalog";
            this.HelpRequested += new HelpEventHandler(this.ErasingDatalogForm_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
