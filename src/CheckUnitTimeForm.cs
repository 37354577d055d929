/*
 * Compares the clock of a unit reached over a USB cable or a serial port with the PC's clock, and
 * can set the unit's clock to the PC's. The constructor fills the port list from the USB detectors
 * and the serial ports, rebuilds it whenever a detector reports a change, and restores the last
 * used port from AppSettings. CableId and EnginePort turn the selected entry into the engine's
 * port name. Check reads both times through a TppSession, shows them with their signed difference,
 * saves the port, and only then enables Set. Set sends the PC time and then runs Check again.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SiLabsUSB;
using Zennetia.Tpp;
using Zennetia.Utils;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Shows the clock of the unit on a port beside the PC's, and sets the unit's clock to the
    /// PC's on request. The ports are listed as the other unit windows list them: the detected
    /// cables, by device ID when there is more than one, then the serial ports.
    /// </summary>
    public class CheckUnitTimeForm : Form
    {
        private const string UsbCable = "TSC-4/7/9 USB Cable";

        /// <summary>
        /// The cable types' labels and their detectors (product IDs of vendor 1d97).
        /// </summary>
        private static readonly string[] CableLabels = { "TSC-9A USB Cable", "TSC-7A USB Cable", "TSC-4A USB Cable", "TSC-4B USB Cable", "TSC-4C USB Cable" };
        private readonly UsbDeviceDetector[] detectors = new[] { "000e", "000d", "0002", "0003", "0004" }.Select(id => new UsbDeviceDetector("1d97", id)).ToArray();

        private Label portLabel;
        private ComboBox portNumber;
        private Button checkButton;
        private Label unitTimeLabel;
        private TextBox unitTimeTB;
        private Label pcTimeLabel;
        private TextBox pcTimeTB;
        private Label differenceLabel;
        private TextBox differenceTB;
        private Button setTimeButton;
        private Button closeButton;

        public CheckUnitTimeForm()
        {
            InitializeComponent();
            foreach (UsbDeviceDetector detector in detectors)
            {
                // BeginInvoke runs the rebuild on the form's thread, so the combo box is only
                // changed there.
                detector.DeviceChanged += sender => BeginInvoke(new ThreadStart(UpdatePortList));
            }
            UpdatePortList();
            // "USB<id>" picks that cable, "USB" the first cable, any other name that serial port.
            string unitPort = AppSettings.UnitPort;
            portNumber.SelectedItem = unitPort.StartsWith("USB", StringComparison.Ordinal) ?
                portNumber.Items.Cast<string>().FirstOrDefault(p => p.EndsWith("(" + unitPort.Substring(3) + ")", StringComparison.Ordinal)) : unitPort;
            // No match, including a plain "USB" setting (it looks for "()"), falls back to the
            // first entry, which is a cable entry when any is listed.
            if (portNumber.SelectedIndex < 0)
            {
                portNumber.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The cables first, then the sorted serial ports; the selection is kept when it is still
        /// there.
        /// </summary>
        private void UpdatePortList()
        {
            string selected = portNumber.Text;
            portNumber.Items.Clear();
            int count = detectors.Sum(d => d.ConnectedDevices.Length);
            // With no cable detected, a generic cable entry is added, so index 0 is always a USB
            // entry.
            if (count == 0)
            {
                portNumber.Items.Add(UsbCable);
            }
            for (int i = 0; i < detectors.Length; i++)
            {
                foreach (string deviceId in detectors[i].ConnectedDevices)
                {
                    // A single cable gets a label without an ID, which makes CableId "" and
                    // EnginePort "USBTSC4". With two cables each label carries its ID, as in
                    // "TSC-7A USB Cable (A1)".
                    portNumber.Items.Add(count == 1 ? CableLabels[i] : string.Format(CultureInfo.InvariantCulture, "{0} ({1})", CableLabels[i], deviceId));
                }
            }
            portNumber.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
            // Keeps the user's choice across rebuilds when that port still exists.
            portNumber.SelectedItem = selected;
            if (portNumber.SelectedIndex < 0)
            {
                portNumber.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The device ID of a cable label "... (&lt;id&gt;)"; "" for a label without one; null for a
        /// serial port.
        /// </summary>
        private string CableId
        {
            get
            {
                string port = portNumber.Text;
                if (!port.StartsWith("TSC-", StringComparison.Ordinal)) return null;
                int open = port.IndexOf('(');
                // Drops the "(" and the closing ")": "TSC-7A USB Cable (A1)" gives "A1". The
                // generic entry has no "(" and gives "".
                return open < 0 ? string.Empty : port.Substring(open + 1, port.Length - open - 2);
            }
        }

        private string EnginePort
        {
            // null means a serial port name used as it is, "" means the generic USB name, and any
            // other ID means the port name for that device.
            get { return CableId == null ? portNumber.Text : CableId.Length == 0 ? "USBTSC4" : UnitCommunication.GetSpecificTsc4Or7PortName(CableId); }
        }

        protected override void Dispose(bool disposing)
        {
            foreach (UsbDeviceDetector detector in detectors)
            {
                detector.Dispose();
            }
            base.Dispose(disposing);
        }

        private void checkButton_Click(object sender, EventArgs e)
        {
            // Set stays off until a read on the current port succeeds.
            setTimeButton.Enabled = false;
            using (TppSession tpp = new TppSession())
            {
                uint pcTime, unitTime;
                if (!tpp.SetPort(EnginePort) || !tpp.RetrieveTime(out pcTime, out unitTime))
                {
                    unitTimeTB.Text = pcTimeTB.Text = string.Empty;
                    differenceTB.Text = "Error: " + tpp.GetLastError();
                    return;
                }
                unitTimeTB.Text = UnixTime.ConvertUnixTimeEx(unitTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                pcTimeTB.Text = UnixTime.ConvertUnixTimeEx(pcTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                // Both values are converted to double before subtracting, so a unit behind the PC
                // gives a negative number instead of a wrapped uint. Unit 100 and PC 160 give -60
                // s.
                TimeSpan difference = TimeSpan.FromSeconds((double)unitTime - pcTime);
                // The format has no sign, so the sign is added here before the absolute value: -60
                // s shows as "-0.00:01:00".
                differenceTB.Text = (difference < TimeSpan.Zero ? "-" : string.Empty) + difference.Duration().ToString(@"d\.hh\:mm\:ss", CultureInfo.InvariantCulture);
                setTimeButton.Enabled = true;
            }
            // Runs only after a successful read. "USB" + ID, or a plain "USB" for a label without
            // an ID, is the form the constructor parses.
            AppSettings.UnitPort = CableId == null ? portNumber.Text : "USB" + CableId;
        }

        private void setTimeButton_Click(object sender, EventArgs e)
        {
            using (TppSession tpp = new TppSession())
            {
                if (!tpp.SendTime(EnginePort))
                {
                    differenceTB.Text = "Error: " + tpp.GetLastError();
                    return;
                }
            }
            // After a successful set, this re-reads both clocks so the fields show the new
            // difference. After a failure the earlier times stay on screen.
            checkButton_Click(sender, e);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.portLabel = new System.Windows.Forms.Label();
            this.portNumber = new System.Windows.Forms.ComboBox();
            this.checkButton = new System.Windows.Forms.Button();
            this.unitTimeLabel = new System.Windows.Forms.Label();
            this.unitTimeTB = new System.Windows.Forms.TextBox();
            this.pcTimeLabel = new System.Windows.Forms.Label();
            this.pcTimeTB = new System.Windows.Forms.TextBox();
            this.differenceLabel = new System.Windows.Forms.Label();
            this.differenceTB = new System.Windows.Forms.TextBox();
            this.setTimeButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // portLabel
            //
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(12, 15);
            this.portLabel.Name = "portLabel";
            this.portLabel.TabIndex = 0;
            this.portLabel.Text = "Port:";
            //
            // portNumber
            //
            this.portNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.portNumber.Location = new System.Drawing.Point(110, 12);
            this.portNumber.Name = "portNumber";
            this.portNumber.Size = new System.Drawing.Size(160, 21);
            this.portNumber.TabIndex = 1;
            //
            // checkButton
            //
            this.checkButton.Location = new System.Drawing.Point(276, 11);
            this.checkButton.Name = "checkButton";
            this.checkButton.Size = new System.Drawing.Size(90, 23);
            this.checkButton.TabIndex = 2;
            this.checkButton.Text = "Check Time";
            this.checkButton.Click += new System.EventHandler(this.checkButton_Click);
            //
            // unitTimeLabel
            //
            this.unitTimeLabel.AutoSize = true;
            this.unitTimeLabel.Location = new System.Drawing.Point(12, 48);
            this.unitTimeLabel.Name = "unitTimeLabel";
            this.unitTimeLabel.TabIndex = 3;
            this.unitTimeLabel.Text = "Unit Time (UTC):";
            //
            // unitTimeTB
            //
            this.unitTimeTB.Location = new System.Drawing.Point(110, 45);
            this.unitTimeTB.Name = "unitTimeTB";
            this.unitTimeTB.ReadOnly = true;
            this.unitTimeTB.Size = new System.Drawing.Size(256, 20);
            this.unitTimeTB.TabIndex = 4;
            //
            // pcTimeLabel
            //
            this.pcTimeLabel.AutoSize = true;
            this.pcTimeLabel.Location = new System.Drawing.Point(12, 74);
            this.pcTimeLabel.Name = "pcTimeLabel";
            this.pcTimeLabel.TabIndex = 5;
            this.pcTimeLabel.Text = "PC Time (UTC):";
            //
            // pcTimeTB
            //
            this.pcTimeTB.Location = new System.Drawing.Point(110, 71);
            this.pcTimeTB.Name = "pcTimeTB";
            this.pcTimeTB.ReadOnly = true;
            this.pcTimeTB.Size = new System.Drawing.Size(256, 20);
            this.pcTimeTB.TabIndex = 6;
            //
            // differenceLabel
            //
            this.differenceLabel.AutoSize = true;
            this.differenceLabel.Location = new System.Drawing.Point(12, 100);
            this.differenceLabel.Name = "differenceLabel";
            this.differenceLabel.TabIndex = 7;
            this.differenceLabel.Text = "Unit - PC Time:";
            //
            // differenceTB
            //
            this.differenceTB.Location = new System.Drawing.Point(110, 97);
            this.differenceTB.Name = "differenceTB";
            this.differenceTB.ReadOnly = true;
            this.differenceTB.Size = new System.Drawing.Size(256, 20);
            this.differenceTB.TabIndex = 8;
            //
            // setTimeButton
            //
            this.setTimeButton.Enabled = false;
            this.setTimeButton.Location = new System.Drawing.Point(110, 130);
            this.setTimeButton.Name = "setTimeButton";
            this.setTimeButton.Size = new System.Drawing.Size(160, 23);
            this.setTimeButton.TabIndex = 9;
            this.setTimeButton.Text = "Set Unit Time to PC Time";
            this.setTimeButton.Click += new System.EventHandler(this.setTimeButton_Click);
            //
            // closeButton
            //
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(291, 130);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 10;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            //
            // CheckUnitTimeForm
            //
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(378, 165);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portNumber);
            this.Controls.Add(this.checkButton);
            this.Controls.Add(this.unitTimeLabel);
            this.Controls.Add(this.unitTimeTB);
            this.Controls.Add(this.pcTimeLabel);
            this.Controls.Add(this.pcTimeTB);
            this.Controls.Add(this.differenceLabel);
            this.Controls.Add(this.differenceTB);
            this.Controls.Add(this.setTimeButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "CheckUnitTimeForm";
            this.Text = "Zennetia Data Converter - Check Time on Unit";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
