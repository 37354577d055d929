/*
 * Lets the user choose a USB cable or serial port and check whether the unit on it reports a
 * magnet, showing "Yes" or "No". Five USB device detectors feed UpdatePortList, which rebuilds the
 * port list when a device appears or disappears and keeps the user's choice if it is still listed.
 * Start creates a MagnetChecker for the chosen port and wires its status and error callbacks.
 * Stop, a communication error or closing the form disposes that checker. The chosen port is saved
 * in AppSettings.UnitPort: the constructor turns a stored "USB..." value back into a cable label,
 * and OnFormClosing turns the label back into that value.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.ComponentModel;
using SiLabsUSB;
using Zennetia.Windows;

namespace Zennetia.Tdc 
{
    public class CheckMagnetOnUnitForm : Form 
    {
        /// <summary>
        /// The checker that is running now, or null when none is. The callbacks compare their
        /// sender against this field, so a checker that was replaced or disposed can no longer
        /// change the form.
        /// </summary>
        private MagnetChecker magnetChecker;

        /// <summary>
        /// There is one detector for each cable family that UpdatePortList lists: 9 gives TSC-9A, 7
        /// gives TSC-7A, and A, B and C give TSC-4A, TSC-4B and TSC-4C. All of them share
        /// detector_DeviceChanged and are disposed only when the form really closes.
        /// </summary>
        private UsbDeviceDetector detector9 = null;
        private UsbDeviceDetector detector7 = null;
        private UsbDeviceDetector detectorA = null;
        private UsbDeviceDetector detectorB = null;
        private UsbDeviceDetector detectorC = null;

        /// <summary>
        /// The designer's container. It owns the tooltip and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox portNumber;
        private System.Windows.Forms.TextBox magnetStatusTB;
        private System.Windows.Forms.Label magnetStatusLabel;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.Button stopButton;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.ToolTip tt;


        public CheckMagnetOnUnitForm() 
        {
            InitializeComponent();

            // Each detector is built before UpdatePortList runs, because that method reads
            // ConnectedDevices on all five.
            detector9 = new UsbDeviceDetector("1d97", "000e");
            detector9.DeviceChanged += new DeviceChangedHandler(detector_DeviceChanged);
            detector7 = new UsbDeviceDetector("1d97", "000d");
            detector7.DeviceChanged += new DeviceChangedHandler(detector_DeviceChanged);
            detectorA = new UsbDeviceDetector("1d97", "0002");
            detectorA.DeviceChanged += new DeviceChangedHandler(detector_DeviceChanged);
            detectorB = new UsbDeviceDetector("1d97", "0003");
            detectorB.DeviceChanged += new DeviceChangedHandler(detector_DeviceChanged);
            detectorC = new UsbDeviceDetector("1d97", "0004");
            detectorC.DeviceChanged += new DeviceChangedHandler(detector_DeviceChanged);
            UpdatePortList();

            // Start by selecting the first entry, so the combo box has a selection even if the
            // saved port is not found below.
            portNumber.SelectedIndex = 0;

            string unitPort = AppSettings.UnitPort;

            string[] tscPortJunk;
            // A saved "USB" value stands for any cable label. The text after "USB" is the device
            // suffix, so the candidates cover both unsuffixed labels and labels with that suffix
            // in parentheses. Any other saved value is a serial port name and must match exactly.
            if (unitPort.StartsWith("USB", StringComparison.Ordinal)) {
                tscPortJunk = new string[] {"TSC-4/7/9 USB Cable",
                                      "TSC-9A USB Cable",
                                      "TSC-7A USB Cable",
                                      "TSC-4A USB Cable",
                                      "TSC-4B USB Cable",
                                      "TSC-4C USB Cable",
                                      "TSC-9A USB Cable (" + unitPort.Substring("USB".Length) + ")",
                                      "TSC-7A USB Cable (" + unitPort.Substring("USB".Length) + ")",
                                      "TSC-4A USB Cable (" + unitPort.Substring("USB".Length) + ")",
                                      "TSC-4B USB Cable (" + unitPort.Substring("USB".Length) + ")",
                                      "TSC-4C USB Cable (" + unitPort.Substring("USB".Length) + ")" };
            } else {
                tscPortJunk = new string[] {unitPort};
            }

            // The first port-list entry that matches any candidate wins, so the order of the port
            // list decides, not the order of the candidates.
            foreach (string portItem in this.portNumber.Items) {

                bool found = false;
                foreach (string junk in tscPortJunk) {
                    if (portItem == junk) {
                        found = true;
                        break;
                    }
                }

                if (found) {
                    this.portNumber.SelectedItem = portItem;
                    break;
                }
            }

            magnetStatusTB.Text = String.Empty;

            // The size limits are cleared so the stretch step below can resize freely. OnLoad sets
            // them again afterwards.
            MaximumSize = Size.Empty;
            MinimumSize = Size.Empty;

            if (TDC.StetchMode) {

                // Subtracting each gap between the close button and the status box gives a base
                // size with those gaps removed. StretchHelper receives that size together with 60
                // and 60.
                Size totalDelta = new Size(Width - (closeButton.Right - magnetStatusTB.Right),
                                           Height - (closeButton.Top - (magnetStatusTB.Bottom + magnetStatusTB.Top - portNumber.Bottom)));

                StretchHelper.Stretch(this, totalDelta, 60, 60);
            }
        }

        /// <summary>
        /// The checker is disposed even if another handler has cancelled the close. Detectors,
        /// bounds and the port setting are handled only when the close goes ahead.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) 
        {
            if (magnetChecker != null) {
                magnetChecker.Dispose();
                magnetChecker = null;
            }

            if (!e.Cancel) {

                if (detector9 != null) {
                    detector9.Dispose();
                    detector9 = null;
                }

                if (detector7 != null) {
                    detector7.Dispose();
                    detector7 = null;
                }

                if (detectorA != null) {
                    detectorA.Dispose();
                    detectorA = null;
                }

                if (detectorB != null) {
                    detectorB.Dispose();
                    detectorB = null;
                }

                if (detectorC != null) {
                    detectorC.Dispose();
                    detectorC = null;
                }

                // Bounds are saved only in the Normal state, so the size of a minimized window is
                // never saved.
                if (this.WindowState == FormWindowState.Normal) {
                    AppSettings.CheckMagnetOnUnitFormBounds = this.Bounds;
                }

                // This turns the label back into the stored value, in the opposite direction to
                // the constructor. "TSC-4X USB Cable (" is 18 characters long and the full pattern
                // with ")" is 19. So "TSC-9A USB Cable (AB12)" (23 characters) gives Substring(18,
                // 4) = "AB12" and is stored as "USBAB12". An unsuffixed label such as "TSC-9A USB
                // Cable" (16 characters) is stored as just "USB".
                if (portNumber.Text.StartsWith("TSC-", StringComparison.Ordinal)) {
                    if (portNumber.Text.Length > "TSC-4X USB Cable ()".Length) {

                        AppSettings.UnitPort = "USB" + portNumber.Text.Substring("TSC-4X USB Cable (".Length, portNumber.Text.Length - "TSC-4X USB Cable ()".Length);

                    } else {
                        AppSettings.UnitPort = "USB";
                    }
                } else {
                    AppSettings.UnitPort = portNumber.Text;
                }
            }

            base.OnFormClosing(e);
        }

        protected override void OnLoad(EventArgs e) 
        {
            base.OnLoad(e);

            // The size is measured after the form has loaded, and the minimum and maximum are set
            // to the same value, which fixes the window at that size. Stored bounds are then
            // restored through WindowHelper.
            MinimumSize = new Size(Width - (closeButton.Right - magnetStatusTB.Right),
                                      Height - (closeButton.Top - (magnetStatusTB.Bottom + magnetStatusTB.Top - portNumber.Bottom)));

            MaximumSize = new Size(MinimumSize.Width, MinimumSize.Height);

            Rectangle bounds = AppSettings.CheckMagnetOnUnitFormBounds;
            if (bounds != Rectangle.Empty) {
                WindowHelper.RestoreStoredFormBounds(this, bounds);
            }
        }

        /// <summary>
        /// This method rebuilds the list: cable entries first, then serial ports. The previous text
        /// is reselected if it is still present. It is called from the constructor and, through
        /// BeginInvoke, from detector events.
        /// </summary>
        private void UpdatePortList() {

            string selText = this.portNumber.Text;

            this.portNumber.Items.Clear();

            // When no cable is found, a single generic cable entry is shown, so the list always
            // has at least one item before serial ports are added.
            int count = detector9.ConnectedDevices.Length + detector7.ConnectedDevices.Length + detectorA.ConnectedDevices.Length + detectorB.ConnectedDevices.Length + detectorC.ConnectedDevices.Length;
            if (count == 0) {
                this.portNumber.Items.Add("TSC-4/7/9 USB Cable");
            } else {

                // When exactly one cable is attached in total, its label has no suffix. For
                // example, one TSC-9A alone shows "TSC-9A USB Cable", while two devices show
                // "TSC-9A USB Cable (x)" for each. The unsuffixed form is what the start and save
                // code map to "USBTSC4" and "USB".
                if (count == 1 && detector9.ConnectedDevices.Length == 1) {
                    this.portNumber.Items.Add("TSC-9A USB Cable");
                } else {
                    foreach (string d9 in detector9.ConnectedDevices) {
                        this.portNumber.Items.Add(String.Format(CultureInfo.InvariantCulture, "TSC-9A USB Cable ({0})", d9));
                    }
                }

                if (count == 1 && detector7.ConnectedDevices.Length == 1) {
                    this.portNumber.Items.Add("TSC-7A USB Cable");
                } else {
                    foreach (string d7 in detector7.ConnectedDevices) {
                        this.portNumber.Items.Add(String.Format(CultureInfo.InvariantCulture, "TSC-7A USB Cable ({0})", d7));
                    }
                }

                if (count == 1 && detectorA.ConnectedDevices.Length == 1) {
                    this.portNumber.Items.Add("TSC-4A USB Cable");
                } else {
                    foreach (string dA in detectorA.ConnectedDevices) {
                        this.portNumber.Items.Add(String.Format(CultureInfo.InvariantCulture, "TSC-4A USB Cable ({0})", dA));
                    }
                }

                if (count == 1 && detectorB.ConnectedDevices.Length == 1) {
                    this.portNumber.Items.Add("TSC-4B USB Cable");
                } else {
                    foreach (string dB in detectorB.ConnectedDevices) {
                        this.portNumber.Items.Add(String.Format(CultureInfo.InvariantCulture, "TSC-4B USB Cable ({0})", dB));
                    }
                }


                if (count == 1 && detectorC.ConnectedDevices.Length == 1) {
                    this.portNumber.Items.Add("TSC-4C USB Cable");
                } else {
                    foreach (string dC in detectorC.ConnectedDevices) {
                        this.portNumber.Items.Add(String.Format(CultureInfo.InvariantCulture, "TSC-4C USB Cable ({0})", dC));
                    }
                }
            }
            this.portNumber.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());

            // Index 0 is selected first. The loop then selects the entry equal to the previous
            // text, and the last equal entry wins.
            this.portNumber.SelectedIndex = 0;

            foreach (string portEntry in this.portNumber.Items) {
                if (portEntry == selText) {
                    this.portNumber.SelectedItem = portEntry;
                }
            }

            // When the selected port has changed, the old magnet result is cleared so it is not
            // shown against a different port.
            if (selText != this.portNumber.Text) {
                magnetStatusTB.Text = String.Empty;
            }
        }

        /// <summary>
        /// Device events are queued onto the form's UI thread with BeginInvoke, because
        /// UpdatePortList changes controls.
        /// </summary>
        private void detector_DeviceChanged(object sender)
        {
            this.BeginInvoke(new ThreadStart(UpdatePortList));
        }

        /// <summary>
        /// This maps the displayed label to the name MagnetChecker takes. A suffixed cable label
        /// goes through UnitCommunication.GetSpecificTsc4Or7PortName with the suffix, using the
        /// same 18/19-character arithmetic as OnFormClosing. An unsuffixed label becomes "USBTSC4".
        /// A serial port name is passed through unchanged.
        /// </summary>
        private void startButton_Click(object sender, System.EventArgs e) 
        {
            string portNumber = this.portNumber.Text;

            if (portNumber.StartsWith("TSC-", StringComparison.Ordinal)) {
                if (this.portNumber.Text.Length > "TSC-4X USB Cable ()".Length) {

                    portNumber = UnitCommunication.GetSpecificTsc4Or7PortName(portNumber.Substring("TSC-4X USB Cable (".Length, portNumber.Length - "TSC-4X USB Cable ()".Length));

                } else {
                    portNumber = "USBTSC4";
                }
            }

            // Start is swapped for Stop and the port list is locked while the checker runs. Stop
            // and OnCommunicationError undo this.
            this.startButton.Visible = false;
            this.stopButton.Visible = true;
            this.portNumber.Enabled = false;

            // The checker gets this form and the resolved port name. Both callbacks are set before
            // Start so that no update or error is missed.
            this.magnetChecker = new MagnetChecker(this, portNumber);
            this.magnetChecker.HandleCommunicationError = new MagnetCheckerError(OnCommunicationError);
            this.magnetChecker.HandleStatusUpdate = new MagnetStatusUpdate(OnMagnetStatusUpdate);
            this.magnetChecker.Start();
        }

        private void stopButton_Click(object sender, System.EventArgs e) 
        {
            if (magnetChecker != null) {
                magnetChecker.Dispose();
                magnetChecker = null;
            }
            this.startButton.Visible = true;
            this.stopButton.Visible = false;
            this.portNumber.Enabled = true;
        }

        private void closeButton_Click(object sender, System.EventArgs e) {
            Close();
        }

        /// <summary>
        /// This compares against the field, not the parameter, so a late update from a checker that
        /// was already replaced is ignored.
        /// </summary>
        private void OnMagnetStatusUpdate(MagnetChecker magnetChecker, bool magnetFlag) {
            if (this.magnetChecker == magnetChecker) {
                this.magnetStatusTB.Text = magnetFlag ? "Yes" : "No";
            }
        }

        /// <summary>
        /// This handles errors only from the current checker. It disposes the checker, restores the
        /// Start state of the controls, and then picks a message. If the one-pin cable is not
        /// detected on a cable label, the message depends on whether any detector still sees a
        /// device: if one does, the unit is not responding; if none does, no cable is plugged in.
        /// The same error on a serial port gives the TSC-3 message. Any other error shows the error
        /// text together with the port label.
        /// </summary>
        public void OnCommunicationError(MagnetChecker magnetChecker, CommResult commResult, string error) 
        {
            if (this.magnetChecker == magnetChecker) {
                magnetChecker.Dispose();
                this.magnetChecker = null;

                this.startButton.Visible = true;
                this.stopButton.Visible = false;
                this.portNumber.Enabled = true;

                if (commResult == CommResult.OnePinCableNotDetected) {
                    if (portNumber.Text.StartsWith("TSC-", StringComparison.Ordinal)) {
                        if (detector9.ConnectedDevices.Length != 0 ||
                            detector7.ConnectedDevices.Length != 0 ||
                            detectorA.ConnectedDevices.Length != 0 ||
                            detectorB.ConnectedDevices.Length != 0 ||
                            detectorC.ConnectedDevices.Length != 0) {

                            MessageBox.Show(this, String.Format(
                                CultureInfo.InvariantCulture,
                                "TDC could not communicate with the unit.{0}{0}" +
                                "One of the following conditions may have caused this problem:{0}" +
                                "1. The unit is not shut down with a magnet.{0}" +
                                "2. The unit has a dead battery.{0}" +
                                "3. The {1} is not connected to the unit properly.{0}" +
                                "4. The {1} is not functioning properly.",
                                Environment.NewLine, portNumber.Text
                                ), "Zennetia Data Converter - Unable to communicate",
                                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        } else {

                            MessageBox.Show(this, "The TSC-4 or TSC-7 USB cable is not connected to the PC.",
                                            "Zennetia Data Converter - TSC-4/7 USB cable not detected",
                                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    } else { // TSC-3
                        MessageBox.Show(this, String.Format(
                            CultureInfo.InvariantCulture,
                            "TDC could not detect a TSC-3 cable.{0}{0}" +
                            "One of the following conditions may have caused this problem:{0}" +
                            "1. The TSC-3 cable is not connected to the selected port.{0}" +
                            "2. The TSC-3 cable is not functioning properly.{0}" +
                            "3. The TSC-3 cable is attached to a unit without a magnet.{0}" +
                            "4. The TSC-3 cable is attached to a unit with a dead battery.",
                            Environment.NewLine
                            ), "Zennetia Data Converter - TSC-3 cable not detected",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                } else {
                    if (portNumber.Text.StartsWith("TSC-", StringComparison.Ordinal)) {
                        MessageBox.Show(this, String.Format(
                            CultureInfo.InvariantCulture,
                            "The following error occurred while attempting to check the magnet{0}on the unit connected to the {1}:{0}{0}{2}",
                            Environment.NewLine, portNumber.Text, error
                            ), "Zennetia Data Converter - Communication Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    } else {
                        MessageBox.Show(this, String.Format(
                            CultureInfo.InvariantCulture,
                            "The following error occurred while attempting to check the magnet{0}on the unit connected to port {1}:{0}{0}{2}",
                            Environment.NewLine, portNumber.Text, error
                            ), "Zennetia Data Converter - Communication Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Handled is set so the F1 help request stops here after this form shows help.
        /// </summary>
        private void CheckMagnetOnUnit_HelpRequested(object sender, HelpEventArgs hlpevent) {
            ShowHelp();
            hlpevent.Handled = true;
        }

        private void helpButton_Click(object sender, EventArgs e) {
            ShowHelp();
        }

        /// <summary>
        /// The help file is opened at its table of contents, and then this window's topic page is
        /// shown.
        /// </summary>
        private void ShowHelp() {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
            Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Check Magnet On Unit.htm");
        }

        /// <summary>
        /// Standard designer disposal. The components, including the tooltip, are released only
        /// when disposing is true.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if ( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckMagnetOnUnitForm));
            this.portNumber = new System.Windows.Forms.ComboBox();
            this.magnetStatusTB = new System.Windows.Forms.TextBox();
            this.magnetStatusLabel = new System.Windows.Forms.Label();
            this.portLabel = new System.Windows.Forms.Label();
            this.startButton = new System.Windows.Forms.Button();
            this.stopButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // portNumber
            // 
            this.portNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.portNumber.FormattingEnabled = true;
            this.portNumber.Location = new System.Drawing.Point(103, 12);
            this.portNumber.Name = "portNumber";
            this.portNumber.Size = new System.Drawing.Size(178, 21);
            this.portNumber.TabIndex = 3;
            // 
            // magnetStatusTB
            // 
            this.magnetStatusTB.Location = new System.Drawing.Point(103, 44);
            this.magnetStatusTB.Name = "magnetStatusTB";
            this.magnetStatusTB.ReadOnly = true;
            this.magnetStatusTB.Size = new System.Drawing.Size(178, 20);
            this.magnetStatusTB.TabIndex = 8;
            this.magnetStatusTB.TabStop = false;
            // 
            // magnetStatusLabel
            // 
            this.magnetStatusLabel.AutoSize = true;
            this.magnetStatusLabel.Location = new System.Drawing.Point(12, 47);
            this.magnetStatusLabel.Name = "magnetStatusLabel";
            this.magnetStatusLabel.Size = new System.Drawing.Size(85, 13);
            this.magnetStatusLabel.TabIndex = 7;
            this.magnetStatusLabel.Text = "Magnet Present:";
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(68, 15);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(29, 13);
            this.portLabel.TabIndex = 2;
            this.portLabel.Text = "Port:";
            // 
            // startButton
            // 
            this.startButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.startButton.Location = new System.Drawing.Point(132, 73);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(72, 24);
            this.startButton.TabIndex = 10;
            this.startButton.Text = "&Start";
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.stopButton.Location = new System.Drawing.Point(132, 73);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(72, 24);
            this.stopButton.TabIndex = 8;
            this.stopButton.Text = "&Stop";
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.helpButton.Location = new System.Drawing.Point(12, 73);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(72, 24);
            this.helpButton.TabIndex = 12;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(210, 73);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(72, 24);
            this.closeButton.TabIndex = 11;
            this.closeButton.Text = "&Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // CheckMagnetOnUnitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 107);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.magnetStatusLabel);
            this.Controls.Add(this.portNumber);
            this.Controls.Add(this.magnetStatusTB);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.stopButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "CheckMagnetOnUnitForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Check Magnet on Unit";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CheckMagnetOnUnit_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion
    }
}
