/*
 * Runs one session with a stored unit and records it. The Start handler builds file names from the
 * CTN and a local timestamp, copies the unit's session settings to locals and queues a pool
 * thread. That thread runs the communicator's steps in a fixed order, each only after the one
 * before succeeded: connect, status, test file, data download, GPS fix, blackout and parameter
 * transfer, then it dumps the packet log. Partial results are posted to the UI thread as steps
 * succeed. A final post to OnSessionCompleted writes the totals, shows the link report and tells
 * the owner of a new file. While sessionActive is set, Start and closing are refused.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Sst;
using Zennetia.Utils;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Runs an SST session with one of My SST units through the local modem: connects, reads its
    /// status, downloads what the unit's session settings ask for into an SST file (.tsf) in the
    /// download folder, keeps the session's results with the unit, and shows its link debug report.
    /// </summary>
    public class SstTransferForm : Form
    {
        /// <summary>
        /// May receive null when no unit is selected.
        /// </summary>
        public delegate void DisplayUnitSettingsHandler(SpreadSpectrumUnit unit);
        /// <summary>
        /// Called with true at Start and with false once the session's results are written.
        /// </summary>
        public delegate void SessionStatusHandler(bool isActive);
        /// <summary>
        /// Raised only after a successful session that asked for data or system events.
        /// </summary>
        public delegate void DownloadedFileHandler(SstTransferForm transferWindow, string fileName);

        /// <summary>
        /// The bytes of each DownloadTestFileType: none, then small, medium and large, read and written.
        /// </summary>
        private static readonly int[] TestFileSizes = { 0, 200, 1600, 32000, 200, 1600, 32000 };

        private readonly DisplayUnitSettingsHandler displayUnitSettings;
        /// <summary>
        /// A false return stops Start before anything changes.
        /// </summary>
        private readonly CloseMySstUnitsForm closeUnitSettings;
        private readonly SessionStatusHandler sessionStatusChanged;
        private readonly DownloadedFileHandler fileDownloaded;
        private readonly OwnerCallbacks callbacks;
        private readonly SstLinkLogReader linkLogReader;
        private bool sessionActive;

        private Label unitLabel;
        private ComboBox unitCombo;
        private LinkLabel settingsLink;
        private Button startButton;
        private Label statusLabel;
        private ProgressBar progressBar;
        private SignalStrengthMeter signalMeter;
        private ListView linkLogList;
        private Button closeButton;

        public SstTransferForm(DisplayUnitSettingsHandler displayUnitSettings, CloseMySstUnitsForm closeUnitSettings, SessionStatusHandler sessionStatusChanged, DownloadedFileHandler fileDownloaded)
        {
            InitializeComponent();
            this.displayUnitSettings = displayUnitSettings;
            this.closeUnitSettings = closeUnitSettings;
            this.sessionStatusChanged = sessionStatusChanged;
            this.fileDownloaded = fileDownloaded;
            callbacks = new OwnerCallbacks(this);
            linkLogReader = new SstLinkLogReader(this);
            linkLogReader.HandleLogRead = (reader, items) => linkLogList.Items.AddRange(items);
            // Either failure appends its reason to the status text rather than replacing it.
            linkLogReader.HandleFileInaccessible = linkLogReader.HandleLoadFailure = (reader, file, error) => statusLabel.Text += " (no link debug report: " + error + ")";
            foreach (SpreadSpectrumUnit unit in AppSettings.AllSpreadSpectrumUnits)
            {
                unitCombo.Items.Add(unit.Ctn);
            }
            if (unitCombo.Items.Count > 0)
            {
                // Preselecting the first unit means SelectedUnit is null only when no unit is
                // stored or the unit's CTN no longer matches.
                unitCombo.SelectedIndex = 0;
            }
        }

        private SpreadSpectrumUnit SelectedUnit
        {
            // Looked up by CTN each time, so it returns null if the unit was deleted or renamed
            // after the combo was filled.
            get { return unitCombo.SelectedIndex < 0 ? null : AppSettings.AllSpreadSpectrumUnits[(string)unitCombo.SelectedItem]; }
        }

        private void settingsLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            displayUnitSettings(SelectedUnit);
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            SpreadSpectrumUnit unit = SelectedUnit;
            if (unit == null)
            {
                MessageBox.Show(this, "Add a unit in My SST units first.", "Zennetia Data Converter - Download from SST", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The unit's settings must not change during its session.
            if (!closeUnitSettings()) return;

            // An empty download folder setting falls back to the user's documents folder.
            string folder = AppSettings.SstDownloadFolder.Length > 0 ? AppSettings.SstDownloadFolder : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Every file of one session shares the CTN and this local-time stamp. The link report
            // goes to TDC_SST_DATA and the other files go to the download folder.
            string stamp = DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss", CultureInfo.InvariantCulture);
            string tsfFile = Path.Combine(folder, unit.Ctn + " " + stamp + ".tsf");
            string linkLogFile = Path.Combine(TDC.TDC_SST_DATA, unit.Ctn + " " + stamp + " Link Debug Report.csv");
            string testFile = Path.Combine(folder, unit.Ctn + " " + stamp + " Test File.bin");
            // Upload sends the file chosen with the unit, while a download writes a new .tpf
            // beside the .tsf.
            string tpfFile = unit.ParametersTranfer == ParameterTranferType.Upload ? unit.UploadFilePath : Path.Combine(folder, unit.Ctn + " " + stamp + ".tpf");
            // null asks for no data and an empty string asks for all of it. Otherwise the value is
            // a range of Unix seconds from the start of the From date to the last second of the To
            // date: a From and To on the same day give that day's first second and the second
            // 86399 seconds later.
            string dataRange = unit.DownloadData == DownloadDataType.None ? null : unit.DownloadData == DownloadDataType.All ? string.Empty
                : unit.DownloadData == DownloadDataType.Unreported ? "unreported"
                : UnixTime.ConvertDateTimeEx(new DateTime(unit.DownloadFromDate).Date) + "," + (UnixTime.ConvertDateTimeEx(new DateTime(unit.DownloadToDate).Date.AddDays(1)) - 1);
            // Copied on the UI thread, so the worker uses the settings as they were at Start.
            bool systemEvents = unit.DownloadSystemEvents;
            // A .tsf is written and reported only when this is true.
            bool download = dataRange != null || systemEvents;
            DownloadTestFileType testFileType = unit.DownloadTestFile;
            bool acquireGps = unit.AcquireNewPosition;
            uint blackout = unit.BlackoutPeriodEndTime;
            ParameterTranferType tpfTransfer = unit.ParametersTranfer;
            string password = unit.Password;
            DateTime start = DateTime.UtcNow;

            SetSessionActive(true);
            linkLogList.Items.Clear();
            statusLabel.Text = "Connecting to " + unit.Ctn + "...";
            progressBar.Value = 0;
            // Stamped before connecting, so failed attempts are recorded too.
            unit.LastAttemptTime = start.Ticks;

            ThreadPool.QueueUserWorkItem(state =>
            {
                // Starts as NotConnected, so an exception before ConnectToUnit still ends as a
                // failure.
                SstCommResult result = SstCommResult.NotConnected;
                double battery = 0;
                int rssi = 0;
                string error = null;
                try
                {
                    using (SstCommunicator communicator = new SstCommunicator(unit.Ctn, password))
                    {
                        communicator.HandleCommunicationError = (c, r, message) => error = message;
                        // rssi keeps the last value for AverageSignalStrength, and the meter gets
                        // it through a post.
                        communicator.HandleSignalStrength = (c, dbm, value) => { rssi = (int)value; callbacks.Post(() => signalMeter.Value = (int)value); };
                        communicator.HandleProgress = (c, phase, all, bytes, total, kbps, percent, remaining, type) => callbacks.Post(() =>
                        {
                            statusLabel.Text = string.Format(CultureInfo.InvariantCulture, "{0}: {1} of {2} bytes, {3:0.0} kbps", phase, bytes, total, kbps);
                            progressBar.Value = percent;
                        });
                        // From here, the first failing step's result becomes the session's result
                        // and every later step is skipped.
                        result = communicator.ConnectToUnit();
                        if (result == SstCommResult.Success) result = communicator.GetSystemStatus(out battery);
                        if (result == SstCommResult.Success && testFileType != DownloadTestFileType.None)
                        {
                            // The enum value indexes TestFileSizes, and types from SmallWrite up
                            // pass true for the write direction.
                            result = communicator.StartFileTestPhase(TestFileSizes[(int)testFileType], testFileType >= DownloadTestFileType.SmallWrite, testFile);
                            if (result == SstCommResult.Success) callbacks.Post(() => { unit.Results.TestFilePath = testFile; unit.Results.TestFileType = testFileType; });
                        }
                        if (result == SstCommResult.Success && download) result = communicator.DownloadOrAcquireData(tsfFile, dataRange, systemEvents);
                        if (result == SstCommResult.Success && acquireGps)
                        {
                            double[] fix;
                            result = communicator.AcquireGpsFix(out fix);
                            if (result == SstCommResult.Success) callbacks.Post(() => SetCurrentLocation(unit.Results, fix));
                        }
                        if (result == SstCommResult.Success && blackout != (uint)BlackoutPeriodType.Disabled)
                        {
                            uint now = UnixTime.ConvertDateTimeEx(DateTime.UtcNow), blackoutStart, blackoutEnd;
                            // Default sends 0 and Cancel sends the current time as the end; any
                            // other value is sent as is, and the unit's start and end come back.
                            result = communicator.SetBlackoutPeriod(now, blackout == (uint)BlackoutPeriodType.Default ? 0 : blackout == (uint)BlackoutPeriodType.Cancel ? now : blackout, out blackoutStart, out blackoutEnd);
                            if (result == SstCommResult.Success) callbacks.Post(() =>
                            {
                                unit.Results.BlackoutStartTime = UnixTime.ConvertUnixTimeEx(blackoutStart).Ticks;
                                unit.Results.BlackoutEndTime = UnixTime.ConvertUnixTimeEx(blackoutEnd).Ticks;
                            });
                        }
                        if (result == SstCommResult.Success && tpfTransfer != ParameterTranferType.None)
                        {
                            result = communicator.TransferParameters(tpfFile, tpfTransfer == ParameterTranferType.Upload);
                            if (result == SstCommResult.Success) callbacks.Post(() =>
                            {
                                unit.Results.TransferTpfPath = tpfFile;
                                // For an upload this is the size of the user's file.
                                unit.Results.TransferTpfSize = (int)new FileInfo(tpfFile).Length;
                                unit.Results.TransferTpfType = tpfTransfer;
                            });
                        }
                        // Runs even after a failed step; a false return leaves no report to show.
                        if (!communicator.DumpPacketLog(linkLogFile)) linkLogFile = null;
                    }
                }
                catch (NotSupportedException e)
                {
                    error = e.Message;
                    // After this exception no report is shown.
                    linkLogFile = null;
                }
                // The .tsf path is passed only when the session asked for a download.
                callbacks.Post(() => OnSessionCompleted(unit, start, result, error, download ? tsfFile : null, linkLogFile, battery, rssi));
            });
        }

        private void OnSessionCompleted(SpreadSpectrumUnit unit, DateTime start, SstCommResult result, string error, string tsfFile, string linkLogFile, double battery, int rssi)
        {
            SessionResults results = unit.Results;
            results.SessionTime = start.Ticks;
            // Truncated: a session of 92.7 seconds stores 92.
            results.SessionDuration = (int)(DateTime.UtcNow - start).TotalSeconds;
            results.AverageSignalStrength = rssi;
            // Empty when no report was written.
            results.PacketLogFilePath = linkLogFile ?? string.Empty;
            if (result == SstCommResult.Success)
            {
                // Counts add up over all sessions with the unit.
                results.SuccessfulCount++;
                if (tsfFile != null)
                {
                    results.DownloadDataPath = tsfFile;
                    results.DownloadDataSize = (int)new FileInfo(tsfFile).Length;
                    // Read from the unit at the end, not from the copies taken at Start.
                    results.DownloadType = unit.DownloadData;
                    results.DownloadFromDate = unit.DownloadFromDate;
                    results.DownloadToDate = unit.DownloadToDate;
                }
                statusLabel.Text = string.Format(CultureInfo.InvariantCulture, "Session complete. Battery: {0:0.00} V.", battery);
                progressBar.Value = 100;
            }
            else
            {
                results.FailedCount++;
                statusLabel.Text = "Session failed: " + result + (error == null ? string.Empty : " (" + error + ")");
            }
            // The controls come back before the owner hears of the new file.
            SetSessionActive(false);
            // The reader's handlers then fill the list or note why they could not.
            if (linkLogFile != null) linkLogReader.LinkLogFile = linkLogFile;
            if (result == SstCommResult.Success && tsfFile != null) fileDownloaded(this, tsfFile);
        }

        /// <summary>
        /// The unit's fix: its time (Unix seconds), latitude, longitude, altitude, horizontal error
        /// and PDOP; null when it got none.
        /// </summary>
        private static void SetCurrentLocation(SessionResults results, double[] fix)
        {
            // Without a fix only the status changes, and earlier location values stay.
            results.CurrentFixStatus = fix == null ? CurrentLocationFixStatusType.NoFix : CurrentLocationFixStatusType.Fix;
            if (fix == null) return;
            // fix[0] is in Unix seconds and is turned into ticks.
            results.CurrentFixTime = UnixTime.ConvertUnixTimeEx((uint)fix[0]).Ticks;
            results.CurrentLatitude = fix[1];
            results.CurrentLongitude = fix[2];
            // Altitude is truncated to whole units.
            results.CurrentAltitude = (int)fix[3];
            results.CurrentHorizontalError = fix[4];
            results.CurrentPDOP = fix[5];
        }

        private void SetSessionActive(bool active)
        {
            sessionActive = active;
            // The close button stays enabled, but OnFormClosing refuses while this is set.
            startButton.Enabled = unitCombo.Enabled = settingsLink.Enabled = !active;
            sessionStatusChanged(active);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A session runs to its end: the unit's results are kept when it does.
            e.Cancel = sessionActive;
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Only reached with no session active, after the worker's final post has run.
            callbacks.Dispose();
            linkLogReader.Dispose();
            base.OnFormClosed(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.unitLabel = new Label();
            this.unitCombo = new ComboBox();
            this.settingsLink = new LinkLabel();
            this.startButton = new Button();
            this.statusLabel = new Label();
            this.progressBar = new ProgressBar();
            this.signalMeter = new SignalStrengthMeter();
            this.linkLogList = new ListView();
            this.closeButton = new Button();
            this.SuspendLayout();
            //
            // unitLabel
            //
            this.unitLabel.AutoSize = true;
            this.unitLabel.Location = new System.Drawing.Point(12, 15);
            this.unitLabel.Name = "unitLabel";
            this.unitLabel.Text = "Unit:";
            //
            // unitCombo
            //
            this.unitCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.unitCombo.Location = new System.Drawing.Point(60, 12);
            this.unitCombo.Name = "unitCombo";
            this.unitCombo.Size = new System.Drawing.Size(150, 21);
            //
            // settingsLink
            //
            this.settingsLink.AutoSize = true;
            this.settingsLink.Location = new System.Drawing.Point(220, 15);
            this.settingsLink.Name = "settingsLink";
            this.settingsLink.Text = "Unit and session settings";
            this.settingsLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.settingsLink_LinkClicked);
            //
            // startButton
            //
            this.startButton.Location = new System.Drawing.Point(385, 10);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(75, 23);
            this.startButton.Text = "Start";
            this.startButton.Click += new EventHandler(this.startButton_Click);
            //
            // statusLabel
            //
            this.statusLabel.Location = new System.Drawing.Point(12, 45);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(380, 30);
            //
            // progressBar
            //
            this.progressBar.Location = new System.Drawing.Point(12, 80);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(380, 20);
            //
            // signalMeter
            //
            this.signalMeter.Location = new System.Drawing.Point(400, 45);
            this.signalMeter.Maximum = 240;
            this.signalMeter.Name = "signalMeter";
            this.signalMeter.Size = new System.Drawing.Size(60, 55);
            //
            // linkLogList
            //
            this.linkLogList.Columns.Add("Time", 130);
            this.linkLogList.Columns.Add("Type", 70);
            this.linkLogList.Columns.Add("Description", 240);
            this.linkLogList.Location = new System.Drawing.Point(12, 110);
            this.linkLogList.Name = "linkLogList";
            this.linkLogList.Size = new System.Drawing.Size(448, 180);
            this.linkLogList.View = View.Details;
            //
            // closeButton
            //
            this.closeButton.Location = new System.Drawing.Point(385, 300);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.Text = "Close";
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            //
            // SstTransferForm
            //
            this.ClientSize = new System.Drawing.Size(472, 335);
            this.Controls.Add(this.unitLabel);
            this.Controls.Add(this.unitCombo);
            this.Controls.Add(this.settingsLink);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.signalMeter);
            this.Controls.Add(this.linkLogList);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SstTransferForm";
            this.Text = "Zennetia Data Converter - Download from SST";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
