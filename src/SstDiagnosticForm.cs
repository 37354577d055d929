/*
 * Lets the user pick a stored unit's CTN and toggles a diagnostic link with it. Start hands the
 * work to a pool thread, which opens the communicator, wires its readings to the labels and meter
 * through OwnerCallbacks, and measures once a second. The volatile running flag is the only state
 * shared with that thread. Clearing it, by a second click or by closing the form, ends the loop,
 * and the thread then posts the reset of the controls. A static count tracks how many such windows
 * are open.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Sst;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Factory diagnostics of an SST unit: links the modem to it in diagnostic mode and shows its
    /// battery voltage, the link's signal strength and bit errors, once a second until stopped.
    /// </summary>
    public class SstDiagnosticForm : Form
    {
        private static int openInstancesCount;
        private readonly OwnerCallbacks callbacks;
        /// <summary>
        /// Set and read on different threads, so it is volatile; once cleared, the loop ends after
        /// its current measurement and wait.
        /// </summary>
        private volatile bool running;

        private Label unitLabel;
        private ComboBox unitCombo;
        private Button startButton;
        private Label batteryLabel;
        private Label signalLabel;
        private SignalStrengthMeter signalMeter;
        private Label bitErrorsLabel;
        private Label statusLabel;

        public SstDiagnosticForm()
        {
            InitializeComponent();
            callbacks = new OwnerCallbacks(this);
            unitCombo.Items.AddRange(AppSettings.AllSpreadSpectrumUnits.Ctns);
            openInstancesCount++;
        }

        /// <summary>
        /// The diagnostic windows open now.
        /// </summary>
        public static int OpenInstancesCount
        {
            get { return openInstancesCount; }
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // Stop only clears the flag, and the button reads Stop until the worker posts its
            // reset.
            if (running)
            {
                running = false;
                return;
            }
            running = true;
            startButton.Text = "Stop";
            unitCombo.Enabled = false;
            statusLabel.Text = "Linking to " + unitCombo.Text + "...";
            // Read before queuing so the worker never touches the combo.
            string ctn = unitCombo.Text;
            ThreadPool.QueueUserWorkItem(state =>
            {
                string error = null;
                try
                {
                    using (SstDiagnosticCommunicator communicator = new SstDiagnosticCommunicator(ctn))
                    {
                        // The message is only shown after the loop ends.
                        communicator.HandleError = c => error = "The unit does not answer.";
                        communicator.HandleBatteryVoltage = (c, volts) => callbacks.Post(() => batteryLabel.Text = string.Format(CultureInfo.InvariantCulture, "Battery: {0:0.00} V", volts));
                        communicator.HandleDiagnosticSignalStrength = (c, rssi, dbm) => callbacks.Post(() =>
                        {
                            signalMeter.Value = rssi;
                            signalLabel.Text = string.Format(CultureInfo.InvariantCulture, "Signal: {0:0.0} dBm (RSSI {1})", dbm, rssi);
                        });
                        communicator.HandleBitErrors = (c, count) => callbacks.Post(() => bitErrorsLabel.Text = "Bit errors: " + count);
                        while (running && communicator.Measure())
                        {
                            callbacks.Post(() => statusLabel.Text = "Linked to " + ctn + ".");
                            Thread.Sleep(1000);
                        }
                    }
                }
                catch (NotSupportedException ex)
                {
                    // Other exceptions are not caught here.
                    error = ex.Message;
                }
                callbacks.Post(() =>
                {
                    // Cleared here too, so a run that ended on its own lets the next click start
                    // again.
                    running = false;
                    startButton.Text = "Start";
                    unitCombo.Enabled = true;
                    statusLabel.Text = error ?? "Stopped.";
                });
            });
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Lets a running worker leave its loop.
            running = false;
            callbacks.Dispose();
            openInstancesCount--;
            base.OnFormClosed(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.unitLabel = new Label();
            this.unitCombo = new ComboBox();
            this.startButton = new Button();
            this.batteryLabel = new Label();
            this.signalLabel = new Label();
            this.signalMeter = new SignalStrengthMeter();
            this.bitErrorsLabel = new Label();
            this.statusLabel = new Label();
            this.SuspendLayout();
            //
            // unitLabel
            //
            this.unitLabel.AutoSize = true;
            this.unitLabel.Location = new System.Drawing.Point(12, 15);
            this.unitLabel.Name = "unitLabel";
            this.unitLabel.Text = "Unit CTN:";
            //
            // unitCombo
            //
            this.unitCombo.Location = new System.Drawing.Point(80, 12);
            this.unitCombo.Name = "unitCombo";
            this.unitCombo.Size = new System.Drawing.Size(150, 21);
            //
            // startButton
            //
            this.startButton.Location = new System.Drawing.Point(240, 10);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(75, 23);
            this.startButton.Text = "Start";
            this.startButton.Click += new EventHandler(this.startButton_Click);
            //
            // batteryLabel
            //
            this.batteryLabel.Location = new System.Drawing.Point(12, 45);
            this.batteryLabel.Name = "batteryLabel";
            this.batteryLabel.Size = new System.Drawing.Size(220, 20);
            this.batteryLabel.Text = "Battery:";
            //
            // signalLabel
            //
            this.signalLabel.Location = new System.Drawing.Point(12, 70);
            this.signalLabel.Name = "signalLabel";
            this.signalLabel.Size = new System.Drawing.Size(220, 20);
            this.signalLabel.Text = "Signal:";
            //
            // signalMeter
            //
            this.signalMeter.Location = new System.Drawing.Point(255, 45);
            this.signalMeter.Maximum = 240;
            this.signalMeter.Name = "signalMeter";
            this.signalMeter.Size = new System.Drawing.Size(60, 70);
            //
            // bitErrorsLabel
            //
            this.bitErrorsLabel.Location = new System.Drawing.Point(12, 95);
            this.bitErrorsLabel.Name = "bitErrorsLabel";
            this.bitErrorsLabel.Size = new System.Drawing.Size(220, 20);
            this.bitErrorsLabel.Text = "Bit errors:";
            //
            // statusLabel
            //
            this.statusLabel.Location = new System.Drawing.Point(12, 125);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(303, 20);
            //
            // SstDiagnosticForm
            //
            this.ClientSize = new System.Drawing.Size(327, 155);
            this.Controls.Add(this.unitLabel);
            this.Controls.Add(this.unitCombo);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.batteryLabel);
            this.Controls.Add(this.signalLabel);
            this.Controls.Add(this.signalMeter);
            this.Controls.Add(this.bitErrorsLabel);
            this.Controls.Add(this.statusLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SstDiagnosticForm";
            this.Text = "Zennetia Data Converter - SST Diagnostics";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
