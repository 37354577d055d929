/*
 * Runs the window that downloads Globalstar or Iridium data from an online mailbox or web account,
 * either once or on a repeating schedule. The constructor reads AppSettings for the chosen
 * transmitter type into the controls, and most control events write their changes straight back to
 * AppSettings. Download and the one-second timer both call StartDownload, which builds an
 * EmailDownloader from the saved account settings and hooks in OnProgressReport,
 * OnDownloadComplete and OnDownloadError. Those callbacks act only while the reporting downloader
 * is still the one held in emailDownloader. When a download completes, the resume markers are
 * saved and the downloaded file names are collected so they can be passed to ConvertLinkHandler
 * for conversion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
	public partial class DownloadFromEmailForm : Form
	{
		/// <summary>
		/// Signature of the callback that hands downloaded data to the main window for conversion.
		/// ConvertData passes either an empty folder with explicit file names, or a folder with an
		/// empty file array, plus a list of unit strings.
		/// </summary>
		public delegate void EmailDownloadConvertLinkHandler(DownloadFromEmailForm emailWindow, string folder, string[] fileList, string[] unitList);

		/// <summary>
		/// Chooses which AppSettings group every handler reads and writes. Code that tests only for
		/// Argos and Globalstar sends every other value down the Iridium path.
		/// </summary>
		TxParametersType txType;
		/// <summary>
		/// Called by ConvertData once the user has picked what to convert in ConvertFilesForm.
		/// </summary>
		EmailDownloadConvertLinkHandler ConvertLinkHandler;

		const string STATUS_WAITING_TO_START = "Waiting to download ...";
		/// <summary>
		/// Holds the downloader for the attempt in progress, and is null between attempts.
		/// Callbacks compare their sender with this field, so setting it to null makes any late
		/// report from a disposed downloader be ignored. The timer also uses null as its sign that
		/// no attempt is running.
		/// </summary>
		private EmailDownloader emailDownloader = null;
		/// <summary>
		/// The set of phases from the last progress report. When a report brings a different set,
		/// OnProgressReport rebuilds the status rows.
		/// </summary>
		EmailPhase allPhases = EmailPhase.None;
		/// <summary>
		/// The phase whose status row was last scrolled into view, used so EnsureVisible runs only
		/// when the phase changes.
		/// </summary>
		EmailPhase currentPhase = EmailPhase.None;
		/// <summary>
		/// Upper limit on rows kept in the results view in continuous mode. Newer rows go in at the
		/// top, so removing from index 500 onward drops the oldest.
		/// </summary>
		private const int MAX_CONTINUOUS_RESULTS = 500;
		/// <summary>
		/// Path of the continuous-mode results log. An empty string means no log is written.
		/// </summary>
		private string continuousDownloadLogFile = string.Empty;
		/// <summary>
		/// UTC time the timer waits for before it starts the next continuous attempt. MaxValue
		/// holds it off until the Download button sets a real time.
		/// </summary>
		private DateTime nextAutomaticDownloadTime = DateTime.MaxValue;
		/// <summary>
		/// Paths of the first file of every GeneratedFile downloaded since Download was last
		/// pressed. Continuous attempts keep adding to it, and ConvertData offers it for
		/// conversion.
		/// </summary>
		List<string> downloadedFileList = new List<string>();
		/// <summary>
		/// Every unit string reported by completed attempts, in arrival order and with duplicates
		/// kept.
		/// </summary>
		List<string> downloadedFileUnitList = new List<string>();
		/// <summary>
		/// The same unit strings, kept sorted and without duplicates by the BinarySearch insertion
		/// in OnDownloadComplete.
		/// </summary>
		List<string> downloadedUnitUniqueList = new List<string>();

		#region Initialization

		/// <summary>
		/// The settings are read for one transmitter type only. Argos sets just the folder and
		/// title, and the Globalstar and Iridium branches also fill the account, last-download
		/// time, download type and interval.
		/// </summary>
		public DownloadFromEmailForm(TxParametersType txType, EmailDownloadConvertLinkHandler ConvertLinkHandler)
		{
			// This must run first, because every line below sets properties on controls that
			// InitializeComponent creates.
			InitializeComponent();
			this.ConvertLinkHandler = ConvertLinkHandler;
			this.txType = txType;
			// Starts with the generic account caption showing. An account type that uses a
			// username swaps it below for the LiNC or web label, which sit at the same place on
			// the panel.
			usernameLabel.Visible = true;
			lincAccountLabel.Visible = false;
			zennetiaWebUsername.Visible = false;
			if (txType == TxParametersType.Argos)
			{
				downloadFolderTB.Text = AppSettings.ArgosFolderSourceDir;
				this.Text = "Download Argos Data from Email";
			}
			else if (txType == TxParametersType.Globalstar)
			{
				downloadFolderTB.Text = AppSettings.GlobalstarFolderSourceDir;
				this.Text = "Download Globalstar Data";

				// An empty saved address means no account is set up. Download stays disabled and
				// the box shows a prompt to configure one.
				if (AppSettings.GsEmailAddress.Length > 0)
				{
					usernameTB.Text = AppSettings.GsEmailAddress;
					if (AppSettings.GsEmailAccountType == EmailType.ZennetiaWeb)
					{
						usernameLabel.Visible = false;
						zennetiaWebUsername.Visible = true;
					}
					// A stored tick count of 0 means no download has been done yet, so the box is
					// left blank instead of showing DateTime's minimum date.
					if (AppSettings.GsEmailLastDownloadTime == 0)
						downloadTimeTB.Text = string.Empty;
					else
						downloadTimeTB.Text = new DateTime(AppSettings.GsEmailLastDownloadTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
					downloadButton.Enabled = true;
				}
				else
				{
					usernameTB.Text = "Press the Configure button to set up account.";
					downloadTimeTB.Text = string.Empty;
					downloadButton.Enabled = false;
				}

				// The two saved flags map to the three radio buttons. NewDataOnly false means All
				// data whatever the continuous flag holds, and continuous counts only when
				// NewDataOnly is true.
				if (AppSettings.GsEmailDownloadNewDataOnly == false)
				{
					allDataRadio.Checked = true;
					newDataRadio.Checked = false;
					continuousRadio.Checked = false;
					continuousCombobox.Enabled = false;
				}
				else if (AppSettings.GsEmailDownloadNewDataOnly == true && AppSettings.GsEmailDownloadContinuouslyFlag == false)
				{
					allDataRadio.Checked = false;
					newDataRadio.Checked = true;
					continuousRadio.Checked = false;
					continuousCombobox.Enabled = false;
				}
				else // AppSettings.GsEmailDownloadNewDataOnly == true && AppSettings.GsEmailDownloadContinuouslyFlag == true
				{
					allDataRadio.Checked = false;
					newDataRadio.Checked = false;
					continuousRadio.Checked = true;
					continuousCombobox.Enabled = true;
				}
				// The list holds 60 entries for 1 through 60 minutes, so item index i stands for
				// (i + 1) minutes.
				continuousCombobox.Items.Clear();
				continuousCombobox.Items.Add("1 minute");
				for (int i = 2; i <= 60; i++)
					continuousCombobox.Items.Add(i + " minutes");
				// Worked values: 60 s gives 30/60 = 0, which is 1 minute. 90 s gives 60/60 = 1,
				// which is 2 minutes. 89 s gives 59/60 = 0. Anything below 30 s gives a negative
				// numerator that C# division truncates toward zero, and the clamp below keeps the
				// index within 0..59.
				int index = (AppSettings.GsEmailDownloadContinuouslyInterval - (1 * 30)) / 60; // Round down, using half a minute as the interval unit
				if (index < 0)
					index = 0;
				else if (index > 59)
					index = 59;
				// Changing SelectedIndex from -1 raises SelectedIndexChanged, which writes the
				// interval back as whole minutes. For example, a stored 75 s becomes index 0 and
				// is saved as 60 s.
				continuousCombobox.SelectedIndex = index;

				// Forwarding applies only to Iridium, so the panel is hidden here and the docked
				// panels below it move up.
				forwardingPanel.Visible = false;
			}
			else // if (txType == TxParametersType.Iridium)
			{
				downloadFolderTB.Text = AppSettings.IridiumFolderSourceDir;
				this.Text = "Download Iridium Data";

				if (AppSettings.IridiumEmailAddress.Length > 0)
				{
					usernameTB.Text = AppSettings.IridiumEmailAddress;
					if (AppSettings.IridiumEmailAccountType == EmailType.JouBehLiNC)
					{
						usernameLabel.Visible = false;
						lincAccountLabel.Visible = true;
					}
					else if (AppSettings.IridiumEmailAccountType == EmailType.ZennetiaWeb)
					{
						usernameLabel.Visible = false;
						zennetiaWebUsername.Visible = true;
					}
					if (AppSettings.IridiumEmailLastDownloadTime == 0)
						downloadTimeTB.Text = string.Empty;
					else
						downloadTimeTB.Text = new DateTime(AppSettings.IridiumEmailLastDownloadTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
					downloadButton.Enabled = true;
				}
				else
				{
					usernameTB.Text = "Press the Configure button to set up account.";
					downloadTimeTB.Text = string.Empty;
					downloadButton.Enabled = false;
				}

				if (AppSettings.IridiumEmailDownloadNewDataOnly == false)
				{
					allDataRadio.Checked = true;
					newDataRadio.Checked = false;
					continuousRadio.Checked = false;
					continuousCombobox.Enabled = false;
				}
				else if (AppSettings.IridiumEmailDownloadNewDataOnly == true && AppSettings.IridiumEmailDownloadContinuouslyFlag == false)
				{
					allDataRadio.Checked = false;
					newDataRadio.Checked = true;
					continuousRadio.Checked = false;
					continuousCombobox.Enabled = false;
				}
				else // AppSettings.IridiumEmailDownloadNewDataOnly == true && AppSettings.IridiumEmailDownloadContinuouslyFlag == true
				{
					allDataRadio.Checked = false;
					newDataRadio.Checked = false;
					continuousRadio.Checked = true;
					continuousCombobox.Enabled = true;
				}
				// Same 1–60 minute list and index rounding as the Globalstar branch, using the
				// Iridium interval setting.
				continuousCombobox.Items.Clear();
				continuousCombobox.Items.Add("1 minute");
				for (int i = 2; i <= 60; i++)
					continuousCombobox.Items.Add(i + " minutes");
				int index = (AppSettings.IridiumEmailDownloadContinuouslyInterval - (1 * 30)) / 60; // Round down, using half a minute as the interval unit
				if (index < 0)
					index = 0;
				else if (index > 59)
					index = 59;
				continuousCombobox.SelectedIndex = index;

				forwardingPanel.Visible = true;
				// The forwarding status is checked in order: no receive account first, then no
				// sender account, then no recipient groups, and only when all three are present
				// does it show Enabled.
				if (AppSettings.IridiumEmailAddress.Length == 0)
				{
					forwardingTB.Text = "Press the Configure button to set up email.";
				}
				else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.No)
				{
					forwardingTB.Text = "Disabled. Press the Configure button to set up email forwarding.";
				}
				else if (AppSettings.AllForwardEmailGroups.Count == 0)
				{
					forwardingTB.Text = "Disabled. Press the Recipients button to add recipients.";
				}
				else
				{
					forwardingTB.Text = "Enabled.";
				}
			}

			// Collapsing Panel1 leaves only the results list visible while idle.
			// downloadButton_Click shows the status list again when an attempt starts.
			statusAndResultsSplitter.Panel2Collapsed = false;
			statusAndResultsSplitter.Panel1Collapsed = true;

			convertAllDataLink.Visible = false;
			continuousResultsLogFileBox.Visible = false;

			// Set a minimum size relative to the design scale
			MaximumSize = Size.Empty;
			// The limits are cleared before stretching, so the stretched size is not clipped by
			// any limit set at design time.
			MinimumSize = Size.Empty;
			if (TDC.StetchMode)
			{
				// The suggested width removes the empty space between the interval combobox and
				// the configure button's right edge. The suggested height leaves the results view
				// about four scrollbar heights tall.
				Size suggested = new Size(
						Width - (configureButton.Right - continuousCombobox.Right),
						Height + SystemInformation.HorizontalScrollBarHeight * 4 - resultsView.Height
						);
				StretchHelper.Stretch(this, suggested, 100d, 100d);
			}
		}

		#endregion

		/// <summary>
		/// The minimum size is set here and not in the constructor, because stretching and
		/// autoscaling have changed the control positions by the time the form loads.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Set the desired minimum size now that everything else has stretched
			MinimumSize = new Size(
					Width - (configureButton.Right - continuousCombobox.Right),
					Height + SystemInformation.HorizontalScrollBarHeight * 4 - resultsView.Height
					);

			// Retrieve the saved bounds
			Rectangle location = AppSettings.EmailDownloadFormBounds;
			// An empty rectangle means no bounds have been saved, so the designer size is kept.
			// OnFormClosing saves the bounds only while the window is in its normal state.
			if (location != Rectangle.Empty)
				Zennetia.Windows.WindowHelper.RestoreStoredFormBounds(this, location);
		}

		/// <summary>
		/// The ListView column widths are not scaled along with the controls, so they are scaled
		/// here to match. For example, a factor of 1.25 turns the 394-pixel results column into
		/// ceil(492.5) = 493.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);

			if ((specified & BoundsSpecified.Width) == BoundsSpecified.Width && factor.Width != 1)
			{
				foreach (ColumnHeader column in resultsView.Columns)
					column.Width = (int)Math.Ceiling(column.Width * factor.Width);
				foreach (ColumnHeader column in statusView.Columns)
					column.Width = (int)Math.Ceiling(column.Width * factor.Width);
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Centers the link in the gap between the Help and Download buttons. With Help's right
			// edge at 84, Download's left edge at 471 and a link 142 wide, (471 + 84 - 142) / 2 =
			// 206.
			convertAllDataLink.Left = (downloadButton.Left + helpButton.Right - convertAllDataLink.Width) / 2;
		}

		#region Form closing events

		private void closeButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// When the close goes ahead, the timer is stopped first so it cannot start a new attempt,
		/// and then the running downloader is disposed.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (!e.Cancel)
			{
				// Cancel anything in progress
				if (continuousDownloadTimer.Enabled == true)
				{
					continuousDownloadTimer.Enabled = false;
				}
				if (emailDownloader != null)
				{
					emailDownloader.Dispose();
					emailDownloader = null;
				}

				// Save the window position and size for next time
				if (WindowState == FormWindowState.Normal)
					AppSettings.EmailDownloadFormBounds = Bounds;
			}
			base.OnFormClosing(e);
		}

		#endregion

		#region Help

		private void DownloadFromEmail_HelpRequested(object sender, HelpEventArgs hlpevent)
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
			// The table of contents is always opened, and then a topic page is opened for
			// Globalstar and Iridium. Argos gets only the table of contents.
			Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);

			if (txType == TxParametersType.Argos)
			{
			}
			else if (txType == TxParametersType.Globalstar)
			{
				Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Download Globalstar Data.htm");
			}
			else // if (txType == TxParametersType.Iridium)
			{
				Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Download Iridium Data.htm");
			}
		}

		#endregion

		/// <summary>
		/// The dialog opens at the first folder that exists: the text box, then the saved folder
		/// for this transmitter type, then My Documents. Choosing OK updates the box and saves the
		/// folder for this type. Cancelling changes nothing.
		/// </summary>
		private void BrowseFolder()
		{
			using (FolderBrowserDialog fbd = new FolderBrowserDialog())
			{
				fbd.ShowNewFolderButton = true;
				if (txType == TxParametersType.Globalstar)
					fbd.Description = "Select a directory to store messages (*.gdf) from Globalstar transmitters";
				else if (txType == TxParametersType.Iridium)
					fbd.Description = "Select a directory to store messages (*.idf) from Iridium transmitters";

				if (System.IO.Directory.Exists(downloadFolderTB.Text))
					fbd.SelectedPath = downloadFolderTB.Text;
				else if (txType == TxParametersType.Argos && System.IO.Directory.Exists(AppSettings.ArgosFolderSourceDir))
					fbd.SelectedPath = AppSettings.ArgosFolderSourceDir;
				else if (txType == TxParametersType.Globalstar && System.IO.Directory.Exists(AppSettings.GlobalstarFolderSourceDir))
					fbd.SelectedPath = AppSettings.GlobalstarFolderSourceDir;
				else if (txType == TxParametersType.Iridium && System.IO.Directory.Exists(AppSettings.IridiumFolderSourceDir))
					fbd.SelectedPath = AppSettings.IridiumFolderSourceDir;
				else
					fbd.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					downloadFolderTB.Text = fbd.SelectedPath;
					if (txType == TxParametersType.Argos)
						AppSettings.ArgosFolderSourceDir = fbd.SelectedPath;
					else if (txType == TxParametersType.Globalstar)
						AppSettings.GlobalstarFolderSourceDir = fbd.SelectedPath;
					else // if (txType == TxParametersType.Iridium)
						AppSettings.IridiumFolderSourceDir = fbd.SelectedPath;
				}
			}
		}

		private void browseFolderButton_Click(object sender, EventArgs e)
		{
			BrowseFolder();
		}

		#region Configure email account button

		/// <summary>
		/// Both the labels and the buttons are refreshed from AppSettings after the dialog returns
		/// OK. Argos returns once the labels are reset and leaves the rest unchanged.
		/// </summary>
		private void configureButton_Click(object sender, EventArgs e)
		{
			using (ConfigureEmailForm cef = new ConfigureEmailForm(txType))
			{
				cef.Icon = this.Icon;
				if (cef.ShowDialog(this) == DialogResult.OK)
				{
					// Every caption is reset before the account type picks one, so a caption from
					// a previous account type does not stay visible.
					usernameLabel.Visible = true;
					lincAccountLabel.Visible = false;
					zennetiaWebUsername.Visible = false;

					if (txType == TxParametersType.Argos)
						return;
					else if (txType == TxParametersType.Globalstar)
					{
						usernameTB.Text = AppSettings.GsEmailAddress;
						if (AppSettings.GsEmailAccountType == EmailType.ZennetiaWeb)
						{
							usernameLabel.Visible = false;
							zennetiaWebUsername.Visible = true;
						}
						// Download is enabled whenever the dialog returns OK, because an OK result
						// is taken to mean an account now exists.
						downloadButton.Enabled = true;

						if (AppSettings.GsEmailLastDownloadTime == 0)
							downloadTimeTB.Text = string.Empty;
						else
							downloadTimeTB.Text = new DateTime(AppSettings.GsEmailLastDownloadTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
					}
					else // if (txType == TxParametersType.Iridium)
					{
						usernameTB.Text = AppSettings.IridiumEmailAddress;
						if (AppSettings.IridiumEmailAccountType == EmailType.JouBehLiNC)
						{
							usernameLabel.Visible = false;
							lincAccountLabel.Visible = true;
						}
						else if (AppSettings.IridiumEmailAccountType == EmailType.ZennetiaWeb)
						{
							usernameLabel.Visible = false;
							zennetiaWebUsername.Visible = true;
						}
						downloadButton.Enabled = true;

						if (AppSettings.IridiumEmailLastDownloadTime == 0)
							downloadTimeTB.Text = string.Empty;
						else
							downloadTimeTB.Text = new DateTime(AppSettings.IridiumEmailLastDownloadTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);

						if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.No)
						{
							forwardingTB.Text = "Disabled. Press the Configure button to set up email forwarding.";
						}
						else if (AppSettings.AllForwardEmailGroups.Count == 0)
						{
							forwardingTB.Text = "Disabled. Press the Recipients button to add recipients.";
						}
						else
						{
							forwardingTB.Text = "Enabled.";
						}
					}
				}
			}
		}

		/// <summary>
		/// This dialog edits the shared forwarding settings. Afterward the status text is
		/// recomputed with the same order of checks the constructor uses.
		/// </summary>
		private void forwardingConfigureButton_Click(object sender, EventArgs e)
		{
			using (ConfigureEmailForwarding cefw = new ConfigureEmailForwarding())
			{
				cefw.Icon = this.Icon;
				if (cefw.ShowDialog(this) == DialogResult.OK)
				{
					if (AppSettings.IridiumEmailAddress.Length == 0)
					{
						forwardingTB.Text = "Press the Configure button to set up email.";
					}
					else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.No)
					{
						forwardingTB.Text = "Disabled. Press the Configure button to set up email forwarding.";
					}
					else if (AppSettings.AllForwardEmailGroups.Count == 0)
					{
						forwardingTB.Text = "Disabled. Press the Recipients button to add recipients.";
					}
					else
					{
						forwardingTB.Text = "Enabled.";
					}
				}
			}
		}

		#endregion

		#region Download settings GUI

		/// <summary>
		/// Each of the three radio buttons uses this handler. It therefore runs for both the button
		/// being unchecked and the button being checked, and also when the constructor sets
		/// Checked. The flags it writes always match the final radio state: All data gives
		/// NewDataOnly false, and Continuous gives both flags true.
		/// </summary>
		private void downloadTypeRadio_CheckedChanged(object sender, EventArgs e)
		{
			if (txType == TxParametersType.Argos)
			{
			}
			else if (txType == TxParametersType.Globalstar)
			{
				AppSettings.GsEmailDownloadNewDataOnly = !allDataRadio.Checked;
				AppSettings.GsEmailDownloadContinuouslyFlag = continuousRadio.Checked;
			}
			else // if (txType == TxParametersType.Iridium
			{
				AppSettings.IridiumEmailDownloadNewDataOnly = !allDataRadio.Checked;
				AppSettings.IridiumEmailDownloadContinuouslyFlag = continuousRadio.Checked;
			}
			// The interval list is usable only while Continuous is selected.
			continuousCombobox.Enabled = continuousRadio.Checked;
		}

		#endregion

		#region Download

		/// <summary>
		/// It checks the folder, sets up the optional log in continuous mode, locks the settings
		/// controls, resets the lists for this session, and then starts the first attempt right
		/// away. In continuous mode, later attempts come from the timer.
		/// </summary>
		private void downloadButton_Click(object sender, EventArgs e)
		{
			// A missing folder opens the folder browser once. If the folder still does not exist
			// afterward, nothing is changed and no download starts.
			if (!System.IO.Directory.Exists(downloadFolderTB.Text))
			{
				BrowseFolder();
				if (!System.IO.Directory.Exists(downloadFolderTB.Text))
					return; // User didn't or couldn't select a valid directory to store email attachments
			}

			#region Select a file to store the download log

			if (continuousRadio.Checked == true)
			{
				// Offers the previous log path as the default. An empty result means no log is
				// kept for this session.
				continuousDownloadLogFile = SaveFileHelper.SaveFilePrompt(
						this,
						continuousDownloadLogFile,
						downloadFolderTB.Text,
						".log",
						"Log of download results (*.log)|*.log",
						"Store download results log to a file?",
						false
						);
				if (continuousDownloadLogFile.Length > 0)
				{
					try
					{
						// The opening line is written before any controls are locked. If the write
						// fails, the method returns with the window unchanged and no download
						// started.
						System.IO.File.AppendAllText(continuousDownloadLogFile, Environment.NewLine + "Starting download at " + DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ".");
					}
					catch (Exception exception)
					{
						MessageBox.Show(
							this,
							"TDC was unable to store the download results log in the file you selected.",
							"Zennetia Data Converter - Unable to store download results",
							MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation
							);
						return;
					}
				}
				// Shows the log path in the compact label. The label itself is made visible
				// further down, and only when a log file was chosen.
				SetContinuousResultsLogText();
			}

			#endregion

			#region Set up UI

			// The folder, account, forwarding and download type settings are locked for the whole
			// session. The Stop button takes the place of Download at the same spot.
			browseFolderButton.Enabled = false;
			downloadFolderTB.Enabled = false;
			configureButton.Enabled = false;
			forwardingConfigureButton.Enabled = false;
			allDataRadio.Enabled = false;
			newDataRadio.Enabled = false;
			continuousRadio.Enabled = false;
			continuousCombobox.Enabled = false;
			downloadButton.Visible = false;
			stopButton.Visible = true;
			// The status list is shown for the attempt. Single downloads collapse the results pane
			// to make room, and continuous mode keeps both panes so earlier results stay in view.
			statusAndResultsSplitter.Panel1Collapsed = false;
			if (continuousRadio.Checked == true)
			{
				// The next attempt is timed one interval from now, because StartDownload below
				// runs the first attempt straight away. For example, 300 s means the next attempt
				// about five minutes after this click.
				if (txType == TxParametersType.Iridium)
					nextAutomaticDownloadTime = DateTime.UtcNow.AddSeconds(AppSettings.IridiumEmailDownloadContinuouslyInterval);
				else // asumes TxParametersType.Globalstar
					nextAutomaticDownloadTime = DateTime.UtcNow.AddSeconds(AppSettings.GsEmailDownloadContinuouslyInterval);
				continuousDownloadTimer.Enabled = true;
			}
			else
			{
				statusAndResultsSplitter.Panel2Collapsed = true;
			}
			// All three lists restart empty for each session. In continuous mode they then grow
			// across every attempt until Download is pressed again.
			downloadedFileList.Clear();
			downloadedFileUnitList.Clear();
			downloadedUnitUniqueList.Clear();
			continuousResultsLogFileBox.Visible = continuousRadio.Checked && continuousDownloadLogFile.Length > 0;

			convertAllDataLink.Visible = false;
			resultsView.Items.Clear();

			#endregion

			StartDownload();
		}

		/// <summary>
		/// Shared by the Download button and the timer. The phase fields are reset so the first
		/// progress report from the new downloader rebuilds the status rows.
		/// </summary>
		private void StartDownload()
		{
			allPhases = EmailPhase.None;
			currentPhase = EmailPhase.None;

			#region Set up the download

			if (txType == TxParametersType.Argos)
			{
			}
			else if (txType == TxParametersType.Globalstar)
			{
				// Each account type has its own factory and its own resume data. IMAP types take
				// the last UID, and POP takes the inbox count and last message time.
				// OnDownloadComplete must save the same fields for the same type, or the next
				// new-data attempt starts from the wrong point.
				if (AppSettings.GsEmailAccountType == EmailType.Gmail)
				{
					emailDownloader = EmailDownloader.CreateGmailImapDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.GsEmailAddress,
							AppSettings.GsEmailPassword,
							AppSettings.GsEmailDownloadNewDataOnly,
							AppSettings.GsEmailLastUidDownloaded);
				}
				else if (AppSettings.GsEmailAccountType == EmailType.ZennetiaWeb)
				{
					// The ZennetiaWeb resume markers are read from the UID and inbox-count
					// settings. These are the same fields that OnDownloadComplete fills with the
					// row and access ids.
					emailDownloader = EmailDownloader.CreateZennetiaWebDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.GsEmailAddress,
							AppSettings.GsEmailPassword,
							AppSettings.GsEmailDownloadNewDataOnly,
							new DateTime(AppSettings.GsEmailLastMessageTime),
							(int)AppSettings.GsEmailLastUidDownloaded,
							AppSettings.GsEmailLastInboxMessageCount);
				}
				else if (AppSettings.GsEmailAccountType == EmailType.CustomImap)
				{
					// When the default port is chosen, 143 (the standard IMAP port) is used. When
					// the default folder is chosen, "Inbox" is used.
					emailDownloader = EmailDownloader.CreateCustomImapDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.GsEmailServer,
							AppSettings.GsEmailUseDefaultPort ? 143 : AppSettings.GsEmailPort,
							AppSettings.GsEmailUseImapInbox ? "Inbox" : AppSettings.GsEmailCustomImapFolder,
							AppSettings.GsEmailUseAddressAsUsername ? AppSettings.GsEmailAddress : AppSettings.GsEmailCustomUsername,
							AppSettings.GsEmailPassword,
							AppSettings.GsEmailDownloadNewDataOnly,
							AppSettings.GsEmailLastUidDownloaded);
				}
				else // if (AppSettings.GsEmailAccountType == EmailType.CustomPop)
				{
					// When the default port is chosen, 110 (the standard POP3 port) is used.
					emailDownloader = EmailDownloader.CreateCustomPopDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.GsEmailServer,
							AppSettings.GsEmailUseDefaultPort ? 110 : AppSettings.GsEmailPort,
							AppSettings.GsEmailUseAddressAsUsername ? AppSettings.GsEmailAddress : AppSettings.GsEmailCustomUsername,
							AppSettings.GsEmailPassword,
							AppSettings.GsEmailDownloadNewDataOnly,
							AppSettings.GsEmailLastInboxMessageCount,
							new DateTime(AppSettings.GsEmailLastMessageTime));
				}
			}
			else // if (txType == TxParametersType.Iridium)
			{
				if (AppSettings.IridiumEmailAccountType == EmailType.Gmail)
				{
					emailDownloader = EmailDownloader.CreateGmailImapDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.IridiumEmailAddress,
							AppSettings.IridiumEmailPassword,
							AppSettings.IridiumEmailDownloadNewDataOnly,
							AppSettings.IridiumEmailLastUidDownloaded);
				}
				else if (AppSettings.IridiumEmailAccountType == EmailType.JouBehLiNC)
				{
					// The LiNC downloader does not take txType. It resumes from the last message
					// time and the saved IMEI list, and its date range is set through properties
					// after creation.
					emailDownloader = EmailDownloader.CreateLiNCDownloader(
							downloadFolderTB.Text,
							AppSettings.IridiumEmailAddress,
							AppSettings.IridiumEmailPassword,
							AppSettings.IridiumEmailDownloadNewDataOnly,
							new DateTime(AppSettings.IridiumEmailLastMessageTime),
							AppSettings.IridiumLiNCLastImeiList);
					emailDownloader.LiNCFirstDate = new DateTime(AppSettings.IridiumLincStartDate);
					emailDownloader.LiNCEndDate = new DateTime(AppSettings.IridiumLincEndDate);
				}
				else if (AppSettings.IridiumEmailAccountType == EmailType.ZennetiaWeb)
				{
					emailDownloader = EmailDownloader.CreateZennetiaWebDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.IridiumEmailAddress,
							AppSettings.IridiumEmailPassword,
							AppSettings.IridiumEmailDownloadNewDataOnly,
							new DateTime(AppSettings.IridiumEmailLastMessageTime),
							(int)AppSettings.IridiumEmailLastUidDownloaded,
							AppSettings.IridiumEmailLastInboxMessageCount);
				}
				else if (AppSettings.IridiumEmailAccountType == EmailType.CustomImap)
				{
					emailDownloader = EmailDownloader.CreateCustomImapDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.IridiumEmailServer,
							AppSettings.IridiumEmailUseDefaultPort ? 143 : AppSettings.IridiumEmailPort,
							AppSettings.IridiumEmailUseImapInbox ? "Inbox" : AppSettings.IridiumEmailCustomImapFolder,
							AppSettings.IridiumEmailUseAddressAsUsername ? AppSettings.IridiumEmailAddress : AppSettings.IridiumEmailCustomUsername,
							AppSettings.IridiumEmailPassword,
							AppSettings.IridiumEmailDownloadNewDataOnly,
							AppSettings.IridiumEmailLastUidDownloaded);
				}
				else // if (AppSettings.IridiumEmailAccountType == EmailType.CustomPop)
				{
					emailDownloader = EmailDownloader.CreateCustomPopDownloader(
							txType,
							downloadFolderTB.Text,
							AppSettings.IridiumEmailServer,
							AppSettings.IridiumEmailUseDefaultPort ? 110 : AppSettings.IridiumEmailPort,
							AppSettings.IridiumEmailUseAddressAsUsername ? AppSettings.IridiumEmailAddress : AppSettings.IridiumEmailCustomUsername,
							AppSettings.IridiumEmailPassword,
							AppSettings.IridiumEmailDownloadNewDataOnly,
							AppSettings.IridiumEmailLastInboxMessageCount,
							new DateTime(AppSettings.IridiumEmailLastMessageTime));
				}

				// Forwarding is set up only when a sender is configured and at least one recipient
				// group exists. Otherwise the downloader gets no send account and no groups.
				if (AppSettings.IridiumSendEmailAccountType != EmailSenderType.No && AppSettings.AllForwardEmailGroups.Count > 0)
				{
					// Picks the send credentials. Gmail uses its own address. ReceiveAccount
					// reuses the receiving login, through Gmail when receiving is Gmail and
					// otherwise through the configured SMTP server. Custom uses Windows default
					// credentials or its own login. Port 25 is the standard SMTP port.
					if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.Gmail)
					{
						emailDownloader.SetSendEmailAccountGmail(
								AppSettings.IridiumSendEmailAddress,
								AppSettings.IridiumSendEmailPassword);
					}
					else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.ReceiveAccount && AppSettings.IridiumEmailAccountType == EmailType.Gmail)
					{
						emailDownloader.SetSendEmailAccountGmail(
								AppSettings.IridiumEmailAddress,
								AppSettings.IridiumEmailPassword);
					}
					else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.ReceiveAccount)
					{
						emailDownloader.SetSendEmailAccount(
								AppSettings.IridiumSendEmailServer,
								AppSettings.IridiumSendEmailUseDefaultPort ? 25 : AppSettings.IridiumSendEmailPort,
								AppSettings.IridiumEmailUseAddressAsUsername ? AppSettings.IridiumEmailAddress : AppSettings.IridiumEmailCustomUsername,
								AppSettings.IridiumEmailPassword,
								AppSettings.IridiumSendEmailSslFlag);
					}
					else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.Custom && AppSettings.IridiumSendEmailUseDefaultCredentials)
					{
						emailDownloader.SetSendEmailAccountWindowsDefaultCredentials(
								AppSettings.IridiumSendEmailServer,
								AppSettings.IridiumSendEmailUseDefaultPort ? 25 : AppSettings.IridiumSendEmailPort,
								AppSettings.IridiumSendEmailSslFlag);
					}
					else
					{
						emailDownloader.SetSendEmailAccount(
								AppSettings.IridiumSendEmailServer,
								AppSettings.IridiumSendEmailUseDefaultPort ? 25 : AppSettings.IridiumSendEmailPort,
								AppSettings.IridiumSendEmailUseAddressAsUsername ? AppSettings.IridiumSendEmailAddress : AppSettings.IridiumSendEmailCustomUsername,
								AppSettings.IridiumSendEmailPassword,
								AppSettings.IridiumSendEmailSslFlag);
					}
					emailDownloader.SetForwardEmailGroups(AppSettings.AllForwardEmailGroups);
					// Only runs when forwarding is on, so the mortality list is built only when
					// messages may be forwarded.
					LoadIridiumMortalityBugWorkaround(emailDownloader);
				}
			}

			#endregion

			#region Start the download

			// The callbacks are attached before Start, so no early report can arrive before a
			// handler is set. Start receives the form, which is presumably used to marshal
			// callbacks onto the UI thread.
			emailDownloader.ReportProgress = OnProgressReport;
			emailDownloader.DownloadComplete = OnDownloadComplete;
			emailDownloader.DownloadError = OnDownloadError;
			emailDownloader.Start(this);

			#endregion
		}

		/// <summary>
		/// Gathers the active Iridium transmitters, fills in any unknown mortality types from their
		/// parameter files, and passes the downloader those with types 1 to 3. Each entry is marked
		/// with whether its IMEI appeared in the mortalities saved from an earlier download.
		/// </summary>
		private static void LoadIridiumMortalityBugWorkaround(EmailDownloader emailDownloader)
		{
			#region Get a list of the TPFs

			Zennetia.Tdc.PttParameters[] listAllPtts = AppSettings.AllPttParameters.RetrieveAllActive(TxParametersType.Iridium);
			List<string> tpfNameList = new List<string>();
			for (int i = 0; i < listAllPtts.Length; i++)
			{
				// A negative type means not yet known. Each parameter file name is collected once,
				// even when several transmitters share it.
				if (listAllPtts[i].IridiumMortalityType < 0 && !tpfNameList.Contains(listAllPtts[i].TpfName))
					tpfNameList.Add(listAllPtts[i].TpfName);
			}

			#endregion

			#region Use TppSession to load the commands in the TPFs and get the mortality type for our transmitters

			if (tpfNameList.Count > 0)
			{
				using (Zennetia.Tpp.TppSession tppSession = new Zennetia.Tpp.TppSession())
				{
					for (int i = 0; i < tpfNameList.Count; i++)
					{
						// When a file fails to load, its transmitters keep their negative type and
						// are left out of the list below.
						if (tppSession.LoadParameterFile(tpfNameList[i]))
						{
							for (int j = 0; j < listAllPtts.Length; j++)
							{
								if (listAllPtts[j].TpfName == tpfNameList[i])
									listAllPtts[j].IridiumMortalityType = tppSession.GetIridiumMortalityType(listAllPtts[j].Ctn);
							}
						}
					}
				}
			}

			#endregion

			#region Make a list of the transmitters currently using the mortalities, and see which ones are really mortalities

			List<IridiumMortalityPriorityBugInfo> listIridiumMortalityPriorityBugInfo = new List<IridiumMortalityPriorityBugInfo>(listAllPtts.Length);
			for (int i = 0; i < listAllPtts.Length; i++)
			{
				// Only types 1 through 3 are passed on. Types 0, negative values and anything
				// above 3 are ignored.
				if (listAllPtts[i].IridiumMortalityType >= 1 && listAllPtts[i].IridiumMortalityType <= 3)
				{
					listIridiumMortalityPriorityBugInfo.Add(new IridiumMortalityPriorityBugInfo(
							listAllPtts[i].Imei,
							listAllPtts[i].Ctn,
							listAllPtts[i].IridiumMortalityType,
							Array.IndexOf(AppSettings.IridiumWorkaroundMortalities, listAllPtts[i].Imei) >= 0)); // Did we already see this transmitter in a previous download?
				}
			}
			emailDownloader.SetIridiumMortalityWorkaround(listIridiumMortalityPriorityBugInfo.ToArray());

			#endregion
		}

		#endregion

		#region Download complete, stop, progress report, error

		/// <summary>
		/// Stops the whole session, whether an attempt is running or the timer is only waiting, and
		/// then unlocks the settings controls again.
		/// </summary>
		private void stopButton_Click(object sender, EventArgs e)
		{
			// Cancel the timer
			continuousDownloadTimer.Enabled = false;

			// Cancel the download
			if (emailDownloader != null)
			{
				emailDownloader.Dispose();
				// Clearing the field also makes any later callback from the disposed downloader
				// fail the sender check and be ignored.
				emailDownloader = null;
			}

			// Update the display
			statusAndResultsSplitter.Panel2Collapsed = false;
			statusAndResultsSplitter.Panel1Collapsed = true;
			statusView.Items.Clear();
			if (continuousRadio.Checked == true)
			{
				string statusString = "Download stopped @ " + DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ".";
				// Continuous mode adds the stop line at the top with the newest results and
				// applies the 500-row trim. A single download adds the cancel line at the end of
				// the list.
				resultsView.Items.Insert(0, statusString);
				while (resultsView.Items.Count > MAX_CONTINUOUS_RESULTS)
					resultsView.Items.RemoveAt(MAX_CONTINUOUS_RESULTS);
				if (continuousDownloadLogFile.Length > 0)
				{
					try
					{
						// When writing the stop line to the log fails, the error is ignored and
						// the display still updates.
						System.IO.File.AppendAllText(continuousDownloadLogFile, Environment.NewLine + statusString);
					}
					catch (Exception exception)
					{
					}
				}
			}
			else
			{
				resultsView.Items.Add("Download canceled @ " + DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ".");
			}
			browseFolderButton.Enabled = true;
			downloadFolderTB.Enabled = true;
			configureButton.Enabled = true;
			forwardingConfigureButton.Enabled = true;
			allDataRadio.Enabled = true;
			newDataRadio.Enabled = true;
			continuousRadio.Enabled = true;
			continuousCombobox.Enabled = continuousRadio.Checked;
			stopButton.Visible = false;
			downloadButton.Visible = true;
			// The convert link offers every file downloaded this session, including files from
			// earlier continuous attempts.
			convertAllDataLink.Visible = (downloadedFileList.Count > 0);
			continuousResultsLogFileBox.Visible = false;
		}

		/// <summary>
		/// Shows one status row for each phase in allPhases, in enum order. The current phase shows
		/// a progress count, and phases with a lower enum value are marked Done. Reports from any
		/// downloader other than the current one are ignored.
		/// </summary>
		private void OnProgressReport(EmailDownloader emailDownloader, EmailPhase currentPhase, EmailPhase allPhases, int currentStep, int totalStep)
		{
			if (this.emailDownloader == emailDownloader)
			{
				if (this.allPhases != allPhases)
				{
					#region Fill in the emailports checklist box

					// Rows are rebuilt only when the phase set changes. Later reports just rewrite
					// the text of the existing rows, which is why both loops must pick phases in
					// the same order.
					this.allPhases = allPhases;
					statusView.Items.Clear();
					List<ListViewItem> items = new List<ListViewItem>();
					foreach (EmailPhase phase in Enum.GetValues(typeof(EmailPhase)))
					{
						// Picks each single flag contained in allPhases, skipping None.
						if (phase != EmailPhase.None && (phase & allPhases) == phase)
							items.Add(new ListViewItem());
					}
					statusView.Items.AddRange(items.ToArray());

					#endregion
				}

				#region Update the status text

				ListViewItem updatedItem = null;
				int ptsListIndex = 0;
				foreach (EmailPhase phase in Enum.GetValues(typeof(EmailPhase)))
				{
					if (phase != EmailPhase.None && (phase & allPhases) == phase)
					{
						string itemText = string.Empty;
						switch (phase)
						{
							case EmailPhase.Connect:
								itemText = "Connecting to server";
								break;
							case EmailPhase.LogIn:
								itemText = "Logging in";
								break;
							case EmailPhase.SelectFolder:
								itemText = "Selecting inbox";
								break;
							case EmailPhase.SearchMessages:
								itemText = "Searching messages";
								break;
							case EmailPhase.DownloadMessages:
								itemText = "Downloading messages";
								break;
							case EmailPhase.Disconnect:
								itemText = "Disconnecting from server";
								break;
							case EmailPhase.AnalyzeMessages:
								itemText = "Analyzing messages";
								break;
							case EmailPhase.ForwardMessages:
								itemText = "Forwarding messages";
								break;
						}
						if (phase == currentPhase)
						{
							// The count appears only for more than one step. For example, step 3
							// of 10 while downloading gives "Downloading messages ... 3 of 10
							// messages", and a single step shows just " ...".
							itemText += string.Format(CultureInfo.InvariantCulture, (totalStep > 1) ? " ... {0} of {1} messages" : " ...", currentStep, totalStep);
							updatedItem = statusView.Items[ptsListIndex];
						}
						else if (phase < currentPhase)
							itemText += " ... Done";
						// ptsListIndex moves forward only for phases in the set, so it lines up
						// with the rows made in the rebuild loop.
						statusView.Items[ptsListIndex].Text = itemText;
						ptsListIndex++;
					}
				}

				#endregion

				// Scrolls only when the phase changes. If the current phase is not in the set,
				// nothing is scrolled and the stored phase is left unchanged.
				if (this.currentPhase != currentPhase && updatedItem != null)
				{
					#region Scroll statusView as necessary

					this.currentPhase = currentPhase;
					if (updatedItem != null)
					{
						updatedItem.EnsureVisible();
					}

					#endregion
				}
			}
		}

		/// <summary>
		/// It saves the resume markers, records the files and units, and writes the results and any
		/// forwarding error at the top of the results view. A single download then ends and the
		/// controls unlock. In continuous mode the attempt is logged and trimmed, and the controls
		/// stay locked for the timer.
		/// </summary>
		private void OnDownloadComplete(EmailDownloader emailDownloader, GeneratedFile[] fileList, string[] unitList)
		{
			if (this.emailDownloader != null && this.emailDownloader == emailDownloader)
			{
				#region Save settings

				if (txType == TxParametersType.Argos)
				{
				}
				else if (txType == TxParametersType.Globalstar)
				{
					// The saved fields must be the ones StartDownload reads for the same account
					// type. Otherwise the next new-data-only attempt resumes from the wrong point.
					if (AppSettings.GsEmailAccountType == EmailType.CustomPop)
					{
						// Each account type resumes from a different marker, and these fields must
						// match what StartDownload passes back in. ZennetiaWeb stores its row id in
						// LastUidDownloaded and its access id in LastInboxMessageCount.
						AppSettings.GsEmailLastMessageTime = emailDownloader.LastMessageTime.Ticks;
						AppSettings.GsEmailLastInboxMessageCount = emailDownloader.LastInboxMessageCount;
					}
					else if (AppSettings.GsEmailAccountType == EmailType.ZennetiaWeb)
					{
						AppSettings.GsEmailLastMessageTime = emailDownloader.ZennetiaWebTransmitterUpdateTime.Ticks;
						AppSettings.GsEmailLastUidDownloaded = emailDownloader.ZennetiaWebLastRowId;
						AppSettings.GsEmailLastInboxMessageCount = (int)emailDownloader.ZennetiaWebLastAccessId;
					}
					else // if (AppSettings.GsEmailAccountType == EmailType.Gmail || AppSettings.GsEmailAccountType == EmailType.CustomImap)
					{
						AppSettings.GsEmailLastUidDownloaded = emailDownloader.LastUidDownloaded;
					}
					// The last download time is saved after every completed attempt. A value of 0
					// shows as blank, as in the constructor.
					AppSettings.GsEmailLastDownloadTime = emailDownloader.DownloadTime.Ticks;
					downloadTimeTB.Text = (AppSettings.GsEmailLastDownloadTime == 0) ? string.Empty : new DateTime(AppSettings.GsEmailLastDownloadTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
				}
				else // if (txType == TxParametersType.Iridium)
				{
					if (AppSettings.IridiumEmailAccountType == EmailType.CustomPop)
					{
						AppSettings.IridiumEmailLastMessageTime = emailDownloader.LastMessageTime.Ticks;
						AppSettings.IridiumEmailLastInboxMessageCount = emailDownloader.LastInboxMessageCount;
					}
					else if (AppSettings.IridiumEmailAccountType == EmailType.JouBehLiNC)
					{
						// LiNC saves the last message time and the IMEI list, which together make
						// up what CreateLiNCDownloader takes to resume.
						AppSettings.IridiumEmailLastMessageTime = emailDownloader.LastMessageTime.Ticks;
						AppSettings.IridiumLiNCLastImeiList = emailDownloader.LastImeiList;
					}
					else if (AppSettings.IridiumEmailAccountType == EmailType.ZennetiaWeb)
					{
						AppSettings.IridiumEmailLastMessageTime = emailDownloader.ZennetiaWebTransmitterUpdateTime.Ticks;
						AppSettings.IridiumEmailLastUidDownloaded = emailDownloader.ZennetiaWebLastRowId;
						AppSettings.IridiumEmailLastInboxMessageCount = (int)emailDownloader.ZennetiaWebLastAccessId;
					}
					else // if (AppSettings.IridiumEmailAccountType == EmailType.Gmail || AppSettings.IridiumEmailAccountType == EmailType.CustomImap)
					{
						AppSettings.IridiumEmailLastUidDownloaded = emailDownloader.LastUidDownloaded;
					}
					AppSettings.IridiumEmailLastDownloadTime = emailDownloader.DownloadTime.Ticks;
					downloadTimeTB.Text = (AppSettings.IridiumEmailLastDownloadTime == 0) ? string.Empty : new DateTime(AppSettings.IridiumEmailLastDownloadTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
					
					// Saves the mortalities the downloader now knows about.
					// LoadIridiumMortalityBugWorkaround uses them on the next attempt to mark
					// transmitters already seen.
					AppSettings.IridiumWorkaroundMortalities = emailDownloader.KnownMortalities;
				}

				#endregion

				// These values are read before Dispose, because the downloader is not used after
				// it is disposed.
				bool moreToDownload = emailDownloader.MoreToDownloadFlag;
				Exception forwardError = emailDownloader.ForwardError;
				this.emailDownloader.Dispose();
				this.emailDownloader = null;
				this.statusView.Items.Clear();

				downloadedFileUnitList.AddRange(unitList);
				foreach (string unit in unitList)
				{
					// The sorted, duplicate-free order is kept with BinarySearch. A miss returns
					// the bitwise complement of the insert point. For example, "B" searched in
					// ["A","C"] returns ~1, so it is inserted at 1.
					int index = downloadedUnitUniqueList.BinarySearch(unit);
					if (index < 0)
						downloadedUnitUniqueList.Insert(~index, unit);
				}

				// A single download returns to showing only results. Continuous mode keeps the
				// status pane for the countdown.
				if (continuousRadio.Checked == false)
				{
					this.statusAndResultsSplitter.Panel2Collapsed = false;
					this.statusAndResultsSplitter.Panel1Collapsed = true;
				}

				// This attempt's rows go in at the top in their own order, so the newest batch
				// sits above earlier batches in continuous mode. sb builds the same text, each
				// line starting with a new line, to add to the log.
				int resultsIndex = 0;
				StringBuilder sb = new StringBuilder();
				if (fileList.Length == 0)
				{
					string itemText = string.Format(CultureInfo.InvariantCulture, "No new data available @ {0}.", DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
					this.resultsView.Items.Insert(resultsIndex, itemText);
					resultsIndex++;
					sb.AppendLine();
					sb.Append(itemText);
				}
				else
				{
					// The heading shows how many files were downloaded and adds a notice when the
					// downloader reports more waiting. For example, 2 files give "2 files
					// downloaded @ ...:" and 1 file gives "1 file downloaded".
					string itemText = string.Format(CultureInfo.InvariantCulture, "{0}{1} file{2} downloaded @ {3}:", (moreToDownload == true) ? "More data to download!  " : string.Empty, fileList.Length, (fileList.Length == 1) ? string.Empty : "s", DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
					this.resultsView.Items.Insert(resultsIndex, itemText);
					resultsIndex++;
					sb.AppendLine();
					sb.Append(itemText);
					foreach (GeneratedFile file in fileList)
					{
						// Only each file's first name is recorded. Each row's sub-item tag holds
						// the GeneratedFile, which resultsView uses to raise GeneratedFileClicked.
						this.downloadedFileList.Add(file.Filenames[0]);
						ListViewItem item = new ListViewItem();
						item.SubItems[0].Tag = new GeneratedFile[] { file };
						this.resultsView.Items.Insert(resultsIndex, item);
						resultsIndex++;
						sb.AppendLine();
						sb.Append(file.Filenames[0]);
					}
				}
				if (forwardError != null)
				{
					string itemText = string.Format(CultureInfo.InvariantCulture, "An error occurred while forwarding email:");
					this.resultsView.Items.Insert(resultsIndex, itemText);
					resultsIndex++;
					// Splitting on '\n' and trimming removes any '\r' left at line ends. Blank
					// lines are skipped, so the list shows only lines with text.
					string[] lines = forwardError.ToString().Split('\n');
					for (int i = 0; i < lines.Length; i++)
					{
						lines[i] = lines[i].Trim();
						if (lines[i].Length > 0)
						{
							this.resultsView.Items.Insert(resultsIndex, lines[i]);
							resultsIndex++;
						}
					}
					sb.AppendLine();
					sb.Append(itemText);
					sb.AppendLine();
					sb.Append(forwardError.ToString());
				}

				if (continuousRadio.Checked == false)
				{
					this.browseFolderButton.Enabled = true;
					this.downloadFolderTB.Enabled = true;
					this.configureButton.Enabled = true;
					this.forwardingConfigureButton.Enabled = true;
					this.allDataRadio.Enabled = true;
					this.newDataRadio.Enabled = true;
					this.continuousRadio.Enabled = true;
					this.continuousCombobox.Enabled = false;
					this.stopButton.Visible = false;
					this.downloadButton.Visible = true;
					// The link depends on this attempt's files. That is the same as the session
					// list, since single mode cleared the list on Download.
					this.convertAllDataLink.Visible = (fileList.Length > 0);
				}
				else
				{
					if (continuousDownloadLogFile.Length > 0)
					{
						try
						{
							// A failed log write is ignored, so the continuous loop carries on and
							// the results view still updates.
							System.IO.File.AppendAllText(continuousDownloadLogFile, sb.ToString());
						}
						catch (Exception exception)
						{
						}
					}
					while (this.resultsView.Items.Count > MAX_CONTINUOUS_RESULTS)
						this.resultsView.Items.RemoveAt(MAX_CONTINUOUS_RESULTS);
				}
			}
		}

		/// <summary>
		/// Records the error in the results view and closes out the attempt. A single download
		/// unlocks the controls and shows a message box. Continuous mode leaves the timer running,
		/// and because the field is now null, the next tick can start a new attempt.
		/// </summary>
		private void OnDownloadError(EmailDownloader emailDownloader, string errorMessage)
		{
			if (this.emailDownloader != null && this.emailDownloader == emailDownloader)
			{
				#region Log the results

				// When the downloader has a mail log, it is saved to the application data folder
				// under a local-time name, so every failed attempt gets its own file.
				if (emailDownloader.MailLog.Length > 0)
				{
					try
					{
						System.IO.File.WriteAllText(System.IO.Path.Combine(TDC.TDC_APPLICATION_DATA, "Email Log " + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InstalledUICulture) + ".log"), emailDownloader.MailLog);
					}
					catch (Exception exception)
					{
					}
				}

				#endregion

				this.emailDownloader.Dispose();
				this.emailDownloader = null;
				this.statusView.Items.Clear();

				if (continuousRadio.Checked == false)
				{
					this.statusAndResultsSplitter.Panel2Collapsed = false;
					this.statusAndResultsSplitter.Panel1Collapsed = true;
				}

				// As with the other results, continuous mode lists the error at the top, where the
				// trim to 500 lines keeps it; a single download lists it at the end.
				int resultsIndex = (continuousRadio.Checked == true) ? 0 : this.resultsView.Items.Count;
				this.resultsView.Items.Insert(resultsIndex++, "An error occurred @ " + DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ":");
				// Each line of the error message becomes its own row, and empty lines are dropped.
				foreach (string line in errorMessage.Split(new string[]{ Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
					this.resultsView.Items.Insert(resultsIndex++, line);

				if (continuousRadio.Checked == false)
				{
					this.browseFolderButton.Enabled = true;
					this.downloadFolderTB.Enabled = true;
					this.configureButton.Enabled = true;
					this.forwardingConfigureButton.Enabled = true;
					this.allDataRadio.Enabled = true;
					this.newDataRadio.Enabled = true;
					this.continuousRadio.Enabled = true;
					this.continuousCombobox.Enabled = false;
					this.stopButton.Visible = false;
					this.downloadButton.Visible = true;

					MessageBox.Show(
							this,
							errorMessage,
							"Zennetia Data Converter - Download error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation
							);
				}
				else
				{
					while (this.resultsView.Items.Count > MAX_CONTINUOUS_RESULTS)
						this.resultsView.Items.RemoveAt(MAX_CONTINUOUS_RESULTS);
					if (continuousDownloadLogFile.Length > 0)
					{
						try
						{
							// The log entry gets a new line, a timestamped heading and the full
							// error message, and a failed write is ignored.
							System.IO.File.AppendAllText(continuousDownloadLogFile, string.Format(CultureInfo.InvariantCulture, "{0}An error occurred @ {1}:{0}{2}", Environment.NewLine, DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture), errorMessage));
						}
						catch (Exception exception)
						{
						}
					}
				}
			}
		}

		#endregion

		#region Open or convert generated files

		private void resultsView_GeneratedFileClicked(object sender, GeneratedFileClickedEventArgs eventArgs)
		{
			// Clicking a file row passes that file's first name to the shared convert dialog as
			// the preselected file.
			ConvertData(eventArgs.ClickedFile.Filenames[0]);
		}

		private void convertAllDataLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ConvertData(string.Empty);
		}

		/// <summary>
		/// An empty selectedFile means no single file was chosen, which is how the link calls it.
		/// The dialog's answer picks one file, the new files with the unique units, or the folder
		/// of the first file with the unique units.
		/// </summary>
		private void ConvertData(string selectedFile)
		{
			string folder = string.Empty;
			// Looks for selectedFile in the downloaded list and takes the unit entry at the same
			// index. If no name matches, folder stays empty.
			for (int i = 0; i < downloadedFileList.Count; i++)
			{
				if (selectedFile == downloadedFileList[i])
					folder = downloadedFileUnitList[i];
			}
			switch (ConvertFilesForm.ShowDialog(this, selectedFile, downloadedFileList.ToArray(), txType))
			{
				case ConvertFilesForm.ConvertFilesSelection.SelectedFile:
					// When no file was preselected, the single-file choice falls back to the first
					// downloaded file and its unit entry.
					if (selectedFile.Length == 0)
					{
						folder = downloadedFileUnitList[0];
						selectedFile = downloadedFileList[0];
					}
					ConvertLinkHandler(this, string.Empty, new string[] { selectedFile }, new string[] { folder });
					break;
				case ConvertFilesForm.ConvertFilesSelection.AllNewDataInFolder:
					ConvertLinkHandler(this, string.Empty, downloadedFileList.ToArray(), downloadedUnitUniqueList.ToArray());
					break;
				case ConvertFilesForm.ConvertFilesSelection.AllDownloadedFiles:
					// An empty file array together with a folder tells the handler to convert the
					// whole folder. The folder comes from the first downloaded file.
					ConvertLinkHandler(this, System.IO.Path.GetDirectoryName(downloadedFileList[0]), new string[] { }, downloadedUnitUniqueList.ToArray());
					break;
				case ConvertFilesForm.ConvertFilesSelection.Cancel:
					break;
			}
		}

		#endregion

		private void continuousCombobox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (txType == TxParametersType.Argos)
			{
			}
			else if (txType == TxParametersType.Globalstar)
			{
				// Index i is saved as (i + 1) minutes in seconds. For example, index 4 ("5
				// minutes") is saved as 300.
				AppSettings.GsEmailDownloadContinuouslyInterval = (continuousCombobox.SelectedIndex + 1) * 60;
			}
			else // if (txType == TxParametersType.Iridium)
			{
				AppSettings.IridiumEmailDownloadContinuouslyInterval = (continuousCombobox.SelectedIndex + 1) * 60;
			}
		}

		/// <summary>
		/// Runs every second (the designer sets Interval to 1000). Nothing happens while an attempt
		/// is running, so an attempt that overruns only postpones the next start.
		/// </summary>
		private void continuousDownloadTimer_Tick(object sender, EventArgs e)
		{
			if (this.emailDownloader == null && continuousDownloadTimer.Enabled == true && continuousRadio.Checked == true)
			{
				TimeSpan value = nextAutomaticDownloadTime.Subtract(DateTime.UtcNow);
				// When the due time has passed, whole intervals are added until it is in the
				// future again, which keeps attempts on the original schedule. For example, 130 s
				// late with a 60 s interval: -130 → -70 → -10 → 50, so the next attempt is in 50
				// s.
				if (value.TotalSeconds <= 0)
				{
					double seconds = value.TotalSeconds;
					while (seconds <= 0)
					{
						if (txType == TxParametersType.Iridium)
							seconds += AppSettings.IridiumEmailDownloadContinuouslyInterval;
						else // asumes TxParametersType.Globalstar
							seconds += AppSettings.GsEmailDownloadContinuouslyInterval;
					}
					nextAutomaticDownloadTime = DateTime.UtcNow.AddSeconds(seconds);
					StartDownload();
				}
				else // if (value.TotalSeconds > 0)
				{
					this.statusView.Items.Clear();
					// Shows the time left as minutes and seconds. For example, 125 s left shows
					// "02:05 ...".
					this.statusView.Items.Add(string.Format(CultureInfo.InvariantCulture, "Next download in {0}:{1} ...", ((int)value.TotalMinutes).ToString("00", CultureInfo.InvariantCulture), value.Seconds.ToString("00", CultureInfo.InvariantCulture)));
				}
			}
		}

		/// <summary>
		/// Shortens the log path so the prefix and path together fit the width of the borderless
		/// box.
		/// </summary>
		private void SetContinuousResultsLogText()
		{
			string prefix = "Logging results to file ";
			continuousResultsLogFileBox.Text = prefix + Zennetia.Windows.ShellHelper.CompactPath(continuousDownloadLogFile, continuousResultsLogFileBox, prefix);
		}

		private void continuousResultsLogFileBox_SizeChanged(object sender, EventArgs e)
		{
			// The text is recomputed only while the box is visible, because it is hidden when no
			// log is in use.
			if (continuousResultsLogFileBox.Visible)
				SetContinuousResultsLogText();
		}
	}
}
