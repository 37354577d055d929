/*
 * Runs a receive test through a TppHelper session named for this window. The constructor creates
 * the session, Start sets the port and starts the test, a one-second timer polls the statistics
 * into the meter and a label, and Stop ends the test. Closing the form stops the test and destroys
 * the session. A static count tracks the open windows.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tdc;
using Zennetia.Tpp;

namespace Zennetia.Uplink.GlobalstarRxTest
{
    /// <summary>
    /// The TGS receive test: the unit on a port listens on a frequency, and its receiver's
    /// statistics (signal, carrier sense, AGC, AFC, bit errors) are shown once a second.
    /// </summary>
    public class TgsRxTestForm : Form
    {
        private static int openInstancesCount;
        private static int sessionCount;
        private readonly string sessionName;

        private Label portLabel;
        private ComboBox portCombo;
        private Label frequencyLabel;
        private TextBox frequencyTB;
        private Button startButton;
        private SignalStrengthMeter signalMeter;
        private Label statsLabel;
        private System.Windows.Forms.Timer statsTimer;

        public TgsRxTestForm()
        {
            InitializeComponent();
            portCombo.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
            portCombo.Text = AppSettings.UnitPort;
            // The name joins the process id to a counter that is incremented atomically, so each
            // window gets its own session; for example, the second window in process 1234 is
            // "TGSRX-1234-2".
            sessionName = string.Format(CultureInfo.InvariantCulture, "TGSRX-{0}-{1}", Process.GetCurrentProcess().Id, Interlocked.Increment(ref sessionCount));
            TppHelper.CreateSession(sessionName);
            openInstancesCount++;
        }

        /// <summary>
        /// The RX test windows open now.
        /// </summary>
        public static int OpenInstancesCount
        {
            get { return openInstancesCount; }
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // One button both starts and stops; a running timer means a test is on.
            if (statsTimer.Enabled)
            {
                Stop(string.Empty);
                return;
            }
            double megahertz;
            // The frequency is parsed with the invariant culture, so it takes a decimal point, not
            // a comma, and must be above 0 and at most 2000 MHz.
            if (!double.TryParse(frequencyTB.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out megahertz) || megahertz <= 0 || megahertz > 2000)
            {
                statsLabel.Text = "Enter the frequency in MHz.";
                return;
            }
            // Megahertz are rounded to hertz, so 401.65 becomes 401650000. The start is skipped if
            // setting the port fails, and a nonzero result from either call shows the session's
            // last error.
            if (TppHelper.SetPort(sessionName, portCombo.Text) != 0 || TppHelper.TgsRxTestStart(sessionName, (int)Math.Round(megahertz * 1000000)) != 0)
            {
                statsLabel.Text = "Error: " + TppHelper.GetLastError(sessionName);
                return;
            }
            startButton.Text = "Stop";
            portCombo.Enabled = frequencyTB.Enabled = false;
            statsLabel.Text = "Listening...";
            statsTimer.Start();
        }

        private void statsTimer_Tick(object sender, EventArgs e)
        {
            byte flags, bitErrorCount, byteCount;
            sbyte rssi, csThreshold, agc, afc;
            string raw;
            if (TppHelper.TgsRxTestStats(sessionName, out flags, out rssi, out csThreshold, out agc, out afc, out bitErrorCount, out byteCount, out raw) != 0)
            {
                Stop("Error: " + TppHelper.GetLastError(sessionName));
                return;
            }
            // The meter counts RSSI from 0 (-120 dBm) to 240 (0 dBm).
            signalMeter.Value = Math.Max(0, Math.Min(240, (rssi + 120) * 2));
            // Bit 0 of flags is shown as carrier sense. With an RSSI of -100 dBm the meter reads
            // (−100+120)·2 = 40; values below -120 are clamped to 0.
            statsLabel.Text = string.Format(CultureInfo.InvariantCulture, "RSSI: {0} dBm   Carrier: {1} (threshold {2} dBm){3}AGC: {4}   AFC: {5}   Bit errors: {6} in {7} bytes",
                rssi, (flags & 1) != 0 ? "yes" : "no", csThreshold, Environment.NewLine, agc, afc, bitErrorCount, byteCount);
        }

        private void Stop(string status)
        {
            // The timer stops first, so no tick polls a test that has been stopped.
            statsTimer.Stop();
            TppHelper.TgsRxTestStop(sessionName);
            startButton.Text = "Start";
            portCombo.Enabled = frequencyTB.Enabled = true;
            signalMeter.Value = 0;
            statsLabel.Text = status;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The test is stopped even if it never started, and the session is destroyed before
            // the count drops to match the constructor.
            statsTimer.Stop();
            TppHelper.TgsRxTestStop(sessionName);
            TppHelper.DestroySession(sessionName);
            openInstancesCount--;
            base.OnFormClosed(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.portLabel = new Label();
            this.portCombo = new ComboBox();
            this.frequencyLabel = new Label();
            this.frequencyTB = new TextBox();
            this.startButton = new Button();
            this.signalMeter = new SignalStrengthMeter();
            this.statsLabel = new Label();
            this.statsTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            //
            // portLabel
            //
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(12, 15);
            this.portLabel.Name = "portLabel";
            this.portLabel.Text = "Port:";
            //
            // portCombo
            //
            this.portCombo.Location = new System.Drawing.Point(110, 12);
            this.portCombo.Name = "portCombo";
            this.portCombo.Size = new System.Drawing.Size(120, 21);
            //
            // frequencyLabel
            //
            this.frequencyLabel.AutoSize = true;
            this.frequencyLabel.Location = new System.Drawing.Point(12, 44);
            this.frequencyLabel.Name = "frequencyLabel";
            this.frequencyLabel.Text = "Frequency (MHz):";
            //
            // frequencyTB
            //
            this.frequencyTB.Location = new System.Drawing.Point(110, 41);
            this.frequencyTB.Name = "frequencyTB";
            this.frequencyTB.Size = new System.Drawing.Size(120, 20);
            //
            // startButton
            //
            this.startButton.Location = new System.Drawing.Point(240, 10);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(75, 23);
            this.startButton.Text = "Start";
            this.startButton.Click += new EventHandler(this.startButton_Click);
            //
            // signalMeter
            //
            this.signalMeter.Location = new System.Drawing.Point(255, 40);
            this.signalMeter.Maximum = 240;
            this.signalMeter.Name = "signalMeter";
            this.signalMeter.Size = new System.Drawing.Size(60, 60);
            //
            // statsLabel
            //
            this.statsLabel.Location = new System.Drawing.Point(12, 105);
            this.statsLabel.Name = "statsLabel";
            this.statsLabel.Size = new System.Drawing.Size(303, 40);
            //
            // statsTimer
            //
            this.statsTimer.Interval = 1000;
            this.statsTimer.Tick += new EventHandler(this.statsTimer_Tick);
            //
            // TgsRxTestForm
            //
            this.ClientSize = new System.Drawing.Size(327, 155);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portCombo);
            this.Controls.Add(this.frequencyLabel);
            this.Controls.Add(this.frequencyTB);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.signalMeter);
            this.Controls.Add(this.statsLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "TgsRxTestForm";
            this.Text = "Zennetia Data Converter - TGS RX Test";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
