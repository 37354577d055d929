/*
 * Borrows a receiver link from the main window for the chosen port, subscribes to its log, port
 * and message events, activates it and starts logging to the chosen file. StopLogging undoes these
 * steps in reverse: it stops the log, removes each handler, hands the link back through checkIn
 * and re-enables the inputs. The field comm is non-null only while a link is borrowed. StopLogging
 * runs from the Stop button, a port error, a failed start and form closing, and does nothing to
 * the link when none is held.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Logs what an uplink receiver receives to a file: borrows the main window's receiver link
    /// for the chosen port, has it write every received line to the file, and shows how the log
    /// goes. The file converts again as an uplink file.
    /// </summary>
    public class LogUplinkForm : Form
    {
        private readonly Func<string, LiveUplinkCommunication> checkOut;
        private readonly Action<LiveUplinkCommunication> checkIn;
        /// <summary>
        /// The borrowed link, or null when none is held; StopLogging tests it so the link is handed
        /// back only once.
        /// </summary>
        private LiveUplinkCommunication comm;
        /// <summary>
        /// Messages received since the latest Start; reset there and shown by OnMessageReceived and
        /// OnLogClosed.
        /// </summary>
        private int lineCount;

        #region Designer-bound fields
        private ComboBox portCB;
        private TextBox fileTB;
        private Button browseButton;
        private Button startButton;
        private Button stopButton;
        private Label statusLabel;
        #endregion

        /// <summary>
        /// The main window lends its receiver link for a port through checkOut and takes it back
        /// through checkIn.
        /// </summary>
        public LogUplinkForm(Form mainForm, Func<string, LiveUplinkCommunication> checkOut, Action<LiveUplinkCommunication> checkIn)
        {
            this.checkOut = checkOut;
            this.checkIn = checkIn;
            InitializeComponent();
            // The receiver's own port name goes first, so the selection of index 0 below defaults
            // to it and the list is never empty.
            portCB.Items.Add(LiveUplinkCommunication.TSC5A_PORT_NAME);
            portCB.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
            portCB.SelectedIndex = 0;
        }

        #region Event handlers
        private void browseButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Uplink log files (*.log)|*.log|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    fileTB.Text = dialog.FileName;
                }
            }
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            if (fileTB.Text.Length == 0)
            {
                // With no file named, the save dialog opens; if it is cancelled the box stays
                // empty and Start does nothing.
                browseButton.PerformClick();
                if (fileTB.Text.Length == 0) return;
            }
            comm = checkOut(portCB.Text);
            // Handlers are attached before the link is activated, so the log-opened notice and
            // early port errors reach this form.
            comm.HandleLogOpened += OnLogOpened;
            comm.HandleLogClosed += OnLogClosed;
            comm.HandleLogError += OnLogError;
            comm.HandlePortOpenError += OnPortError;
            comm.HandlePortReadError += OnPortError;
            comm.HandleMessageReceivedSynchronized += OnMessageReceived;
            lineCount = 0;
            // Inputs are locked before starting; every failure path goes through StopLogging,
            // which unlocks them.
            SetLogging(true);
            // Short-circuit: StartLog is tried only if activation succeeded; either failure hands
            // the link straight back.
            if (!comm.SetActiveOrInactive(true) || !comm.StartLog(fileTB.Text, false))
            {
                StopLogging();
            }
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            StopLogging();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window also hands the link back when Stop was never pressed.
            StopLogging();
            base.OnFormClosing(e);
        }

        private void OnLogOpened(LiveUplinkCommunication sender)
        {
            statusLabel.Text = "Logging to " + fileTB.Text;
        }

        private void OnLogClosed(LiveUplinkCommunication sender)
        {
            statusLabel.Text = string.Format(CultureInfo.InvariantCulture, "Log closed, {0} messages logged.", lineCount);
        }

        private void OnLogError(LiveUplinkCommunication sender)
        {
            statusLabel.Text = "Could not write the log " + fileTB.Text;
        }

        /// <summary>
        /// Serves both open and read errors; the message set here stays, because StopLogging only
        /// toggles the buttons.
        /// </summary>
        private void OnPortError(LiveUplinkCommunication sender, string port)
        {
            statusLabel.Text = "Could not read the receiver on " + port;
            StopLogging();
        }

        private void OnMessageReceived(LiveUplinkCommunication sender, string message, UplinkMessageSetFormat format)
        {
            lineCount++;
            statusLabel.Text = string.Format(CultureInfo.InvariantCulture, "Logging to {0}, {1} messages received.", fileTB.Text, lineCount);
        }
        #endregion

        /// <summary>
        /// Closes the log and hands the link back.
        /// </summary>
        private void StopLogging()
        {
            if (comm != null)
            {
                LiveUplinkCommunication c = comm;
                // comm is cleared before any call, so a nested StopLogging from a handler raised
                // meanwhile sees null and does not return the link twice.
                comm = null;
                c.StopLog();
                c.HandleLogOpened -= OnLogOpened;
                c.HandleLogError -= OnLogError;
                c.HandlePortOpenError -= OnPortError;
                c.HandlePortReadError -= OnPortError;
                c.HandleMessageReceivedSynchronized -= OnMessageReceived;
                // Removed last, after StopLog, so a closed notice raised during StopLog still
                // updates the label.
                c.HandleLogClosed -= OnLogClosed;
                checkIn(c);
            }
            SetLogging(false);
        }

        private void SetLogging(bool logging)
        {
            startButton.Enabled = portCB.Enabled = fileTB.Enabled = browseButton.Enabled = !logging;
            stopButton.Enabled = logging;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.portCB = new System.Windows.Forms.ComboBox();
            this.fileTB = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.startButton = new System.Windows.Forms.Button();
            this.stopButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // portCB
            // 
            this.portCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.portCB.Location = new System.Drawing.Point(12, 12);
            this.portCB.Name = "portCB";
            this.portCB.Size = new System.Drawing.Size(200, 21);
            // 
            // fileTB
            // 
            this.fileTB.Location = new System.Drawing.Point(12, 42);
            this.fileTB.Name = "fileTB";
            this.fileTB.Size = new System.Drawing.Size(320, 20);
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(340, 40);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // startButton
            // 
            this.startButton.Location = new System.Drawing.Point(12, 72);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(75, 23);
            this.startButton.Text = "Start";
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.Enabled = false;
            this.stopButton.Location = new System.Drawing.Point(93, 72);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(75, 23);
            this.stopButton.Text = "Stop";
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(12, 104);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(403, 20);
            // 
            // LogUplinkForm
            // 
            this.ClientSize = new System.Drawing.Size(427, 134);
            this.Controls.Add(this.portCB);
            this.Controls.Add(this.fileTB);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.statusLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "LogUplinkForm";
            this.Text = "Log Uplink";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
