/*
 * Runs a window that downloads either a datalog (.tdf) or a parameter file (.tpf) from a unit over
 * a USB cable or a serial port and saves it to a chosen file. Five USB detectors feed the port
 * list, which is rebuilt on the UI thread whenever one of them reports a change. Clicking Download
 * checks the output path, the optional manual address range and the overwrite question, then
 * creates a UnitCommunication whose callbacks report progress, completion, failure, unauthorized
 * models and address repairs back to the form. SetState swaps the controls between the ready and
 * in-progress layouts, while a one-second timer turns byte progress into a percentage and a
 * time-remaining estimate. A static counter, raised in OnLoad and lowered in OnFormClosing, limits
 * how many of these windows can be open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using SiLabsUSB;

using Zennetia.Tpp;
using Zennetia.Utils;
using Zennetia.Windows;

using DeviceChangedHandler = SiLabsUSB.DeviceChangedHandler;

namespace Zennetia.Tdc
{
   /// <summary>
   /// Form for one download session; several instances may be open at once, up to
   /// MAX_OPEN_INSTANCES, and each owns its own detectors and at most one UnitCommunication.
   /// </summary>
   [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's really because of InitializeComponent.")]
   public class DownloadFromUnit : Form
   {
      #region Private Fields

      /// <summary>
      /// Range mode sent to UnitCommunication.Start; it changes only through
      /// datalogSize_SelectionChangeCommitted and starts as AutoDetect to match the first combo
      /// item.
      /// </summary>
      private DatalogSize selectedDatalogSize;
      /// <summary>
      /// Last text from the From/To boxes that parsed as an Int32, or empty; the TextChanged
      /// handlers put this text back when new input fails to parse, and downloadButton_Click
      /// converts it to the range ends.
      /// </summary>
      private string datalogStartAddress, datalogEndAddress;

      /// <summary>
      /// Shared by every instance: incremented in OnLoad and decremented in OnFormClosing only when
      /// the close is not cancelled, so it counts windows that are actually open.
      /// </summary>
      private static int openInstancesCount;

      /// <summary>
      /// Step by which the time-remaining estimate is counted down on each timer tick between
      /// recalculations.
      /// </summary>
      private static readonly TimeSpan ONE_SECOND = TimeSpan.FromSeconds(1);

      /// <summary>
      /// The active download, or null when none is running; the callbacks compare their sender
      /// against it so that a finished or aborted session cannot clear a newer one.
      /// </summary>
      private UnitCommunication unitComm;
      /// <summary>
      /// Decides which file box, results box, default folder and extension every handler uses; it
      /// is kept in step with downloadTypeCB.
      /// </summary>
      private CommType selectedCommType;

      /// <summary>
      /// True only while the datalog path came from the save dialog in BrowseOutput; typing in the
      /// box resets it, and it turns off the overwrite question in downloadButton_Click.
      /// </summary>
      private bool datalogFileSelectedFromBrowser;
      /// <summary>
      /// Same rule as the datalog flag, for the TPF file box.
      /// </summary>
      private bool tpfFileSelectedFromBrowser;

      /// <summary>
      /// Progress-estimate state, reset by the first progress report of a download in
      /// OnCommunicationReportStatus and read by timeRemainingTimer_Tick.
      /// </summary>
      private DateTime timeFirstPageRead;
      private TimeSpan timeRemaining;
      /// <summary>
      /// Ticks left before the remaining time is recalculated from the real byte rate; between
      /// recalculations the estimate only counts down by one second per tick.
      /// </summary>
      private int secondsUntilRecalculation;
      /// <summary>
      /// Bytes read so far and bytes expected, taken from the step and totalSteps of progress
      /// reports; totalBytes is fixed by the first report of a download.
      /// </summary>
      private int totalBytesRead, totalBytes;

      /// <summary>
      /// With the one-second timer interval, the rate-based estimate is refreshed every ten ticks,
      /// that is every ten seconds.
      /// </summary>
      private const int SECONDS_BETWEEN_CALCULATIONS = 10;

      /// <summary>
      /// One detector per cable type; UpdatePortList lists the devices of detector9, detector7,
      /// detectorA, detectorB and detectorC as TSC-9A, TSC-7A, TSC-4A, TSC-4B and TSC-4C cables.
      /// </summary>
      private UsbDeviceDetector detector9, detector7, detectorA, detectorB, detectorC;

      /// <summary>
      /// Read once in the constructor; only factory users see the Factory Download group, and only
      /// for datalog downloads.
      /// </summary>
      private bool factoryMode;

      /// <summary>
      /// These texts are both the combo items and the switch cases in
      /// downloadTypeCB_SelectedIndexChanged, so the item text and the case must stay identical.
      /// </summary>
      private const string DOWNLOADTYPE_DATALOG = "Datalog (.tdf)";
      private const string DOWNLOADTYPE_PARAMETERS = "TPF File (.tpf)";

      /// <summary>
      /// Items of the datalogSize combo, matched by text in datalogSize_SelectionChangeCommitted
      /// and OnDatalogSizeSelectionChanged; changing one text without the other leaves that entry
      /// mapped to AutoDetect or hides the manual fields.
      /// </summary>
      private const string FACTORY_AUTODETECT = "Auto-Detect";
      private const string FACTORY_ENTIRELOG = "Entire Datalog";
      private const string FACTORY_MANUAL = "Manual Selection";
      private const string FACTORY_EVENTLOGONLY = "Event Log";

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.ComboBox portNumber;
      private System.Windows.Forms.TextBox datalogResultsTB;
      private System.Windows.Forms.Label resultsLabel;
      private System.Windows.Forms.Label portLabel;
      private System.Windows.Forms.Button downloadButton;
      private System.Windows.Forms.Button stopButton;
      private System.Windows.Forms.Label downloadTypeLabel;
      private System.Windows.Forms.ComboBox downloadTypeCB;
      private System.Windows.Forms.Button helpButton;
      private System.Windows.Forms.Label outputFileLabel;
      private System.Windows.Forms.TextBox datalogFileTB;
      private System.Windows.Forms.Button browseOutputButton;
      private System.Windows.Forms.Button closeButton;
      private System.Windows.Forms.Timer timeRemainingTimer;
      private System.Windows.Forms.ComboBox datalogSize;
      private System.Windows.Forms.Label datalogSizeLabel;
      private System.Windows.Forms.TextBox startOfDatalog;
      private System.Windows.Forms.Label fromLabel;
      private System.Windows.Forms.Label toLabel;
      private System.Windows.Forms.TextBox endOfDatalog;
      private System.Windows.Forms.GroupBox factoryGroup;
      private System.Windows.Forms.ToolTip tt;
      private System.Windows.Forms.Button convertButton;
      private System.Windows.Forms.TextBox tpfResultsTB;
      private System.Windows.Forms.TextBox tpfFileTB;

      #endregion Private Fields

      #region Public Fields

      /// <summary>
      /// Upper bound checked in OnLoad; loading a tenth window throws instead of showing it.
      /// </summary>
      public const int MAX_OPEN_INSTANCES = 9;

      /// <summary>
      /// Lets other windows read the shared count, for example before creating another instance.
      /// </summary>
      public static int OpenInstancesCount { get { return openInstancesCount; } }

      /// <summary>
      /// Callback signature used to hand the saved datalog path back to the owner of this window.
      /// </summary>
      public delegate void DownloadedFileHandler(DownloadFromUnit downloadWindow, String fileName);
      /// <summary>
      /// Called after a datalog download completes, with or without warnings;
      /// InvalidOperationException and NullReferenceException from it are swallowed in
      /// OnCommunicationCompletion.
      /// </summary>
      public DownloadedFileHandler HandleSuccessfulDatalogDownload;
      /// <summary>
      /// Called by the Convert button with the datalog path, which is enabled only after a
      /// successful datalog download and disabled again when the path text changes.
      /// </summary>
      public DownloadedFileHandler ConvertDownloadedFile;

      #endregion Public Fields

      #region Public Constructors

      /// <summary>
      /// Builds the window for the given download type, wires the USB detectors, fills the combos
      /// and selects the saved port. The detectors must exist before UpdatePortList runs, because
      /// it reads their device lists.
      /// </summary>
      public DownloadFromUnit(CommType commType)
      {
         InitializeComponent();
         Text = "Download from Unit";

         selectedCommType = commType;
         // Captured once, so a change in authorization while the window is open does not show or
         // hide the factory group.
         factoryMode = Authorization.IsFactoryUser;
         factoryGroup.Visible = factoryMode && selectedCommType == CommType.DownloadDatalog;

         datalogFileSelectedFromBrowser = false;
         tpfFileSelectedFromBrowser = false;
         convertButton.Enabled = false;

         detector9 = new UsbDeviceDetector("1d97", "000e");
         // All five detectors share one handler, which rebuilds the whole list rather than
         // tracking which cable changed.
         detector9.DeviceChanged += detector_DeviceChanged;
         detector7 = new UsbDeviceDetector("1d97", "000d");
         detector7.DeviceChanged += detector_DeviceChanged;
         detectorA = new UsbDeviceDetector("1d97", "0002");
         detectorA.DeviceChanged += detector_DeviceChanged;
         detectorB = new UsbDeviceDetector("1d97", "0003");
         detectorB.DeviceChanged += detector_DeviceChanged;
         detectorC = new UsbDeviceDetector("1d97", "0004");
         detectorC.DeviceChanged += detector_DeviceChanged;

         downloadTypeCB.Items.Add(DOWNLOADTYPE_DATALOG);
         downloadTypeCB.Items.Add(DOWNLOADTYPE_PARAMETERS);
         // Setting the index raises downloadTypeCB_SelectedIndexChanged, but the mapped type
         // equals selectedCommType already, so that handler changes nothing here.
         downloadTypeCB.SelectedIndex = selectedCommType == CommType.DownloadDatalog ? 0 : 1;

         // The datalog and TPF file boxes and results boxes sit at the same positions in the
         // designer layout, so only one pair is visible at a time.
         if (selectedCommType == CommType.DownloadDatalog)
         {
            datalogFileTB.Visible = true;
            datalogResultsTB.Visible = true;
            convertButton.Visible = true;
            tpfFileTB.Visible = false;
            tpfResultsTB.Visible = false;
         }
         else
         {
            tpfFileTB.Visible = true;
            tpfResultsTB.Visible = true;
            datalogFileTB.Visible = false;
            datalogResultsTB.Visible = false;
            convertButton.Visible = false;
         }

         datalogSize.Items.Add(FACTORY_AUTODETECT);
         datalogSize.Items.Add(FACTORY_ENTIRELOG);
         datalogSize.Items.Add(FACTORY_MANUAL);
         datalogSize.Items.Add(FACTORY_EVENTLOGONLY);
         // Auto-Detect is the starting selection, so OnDatalogSizeSelectionChanged below hides the
         // From/To boxes.
         datalogSize.SelectedIndex = 0;
         selectedDatalogSize = DatalogSize.AutoDetect;

         datalogStartAddress = string.Empty;
         datalogEndAddress = string.Empty;
         // Called directly because setting SelectedIndex in code does not raise
         // SelectionChangeCommitted.
         OnDatalogSizeSelectionChanged();

         UpdatePortList();
         // Index 0 is a fallback selection in case none of the preferred names below is in the
         // list.
         portNumber.SelectedIndex = 0;

         // This loop looks silly, but it's necessary for the initial port list load where older TPW files had USB as the preference
         string preferredPortName = AppSettings.UnitPort;
         // Names of port entries that count as the saved choice; the first list entry matching any
         // of them is selected.
         string[] preferredPortNames;
         // A saved value starting with USB was written by OnFormClosing from a cable entry; for
         // example "USBABC123" yields candidates such as "TSC-9A USB Cable (ABC123)", and a bare
         // "USB" yields candidates ending in " ()", which only the plain cable names can match.
         if (preferredPortName.StartsWith("USB", StringComparison.Ordinal))
         {
            preferredPortNames =
               new[]
               {
                  "TSC-4/7/9 USB Cable",
                  "TSC-9A USB Cable",
                  "TSC-7A USB Cable",
                  "TSC-4A USB Cable",
                  "TSC-4B USB Cable",
                  "TSC-4C USB Cable",
                  "TSC-9A USB Cable (" + preferredPortName.Substring("USB".Length) + ")",
                  "TSC-7A USB Cable (" + preferredPortName.Substring("USB".Length) + ")",
                  "TSC-4A USB Cable (" + preferredPortName.Substring("USB".Length) + ")",
                  "TSC-4B USB Cable (" + preferredPortName.Substring("USB".Length) + ")",
                  "TSC-4C USB Cable (" + preferredPortName.Substring("USB".Length) + ")",
               };
         }
         else
         {
            // A serial port name is stored as shown, so it needs only an exact match.
            preferredPortNames = new[] { preferredPortName };
         }

         // Walks the list in order and stops at the first entry found among the candidates, so the
         // order of portNumber.Items decides the pick when several match.
         foreach (string portNumberValue in portNumber.Items)
         {
            bool selectTheItem = false;
            foreach (string portNameToLookFor in preferredPortNames)
            {
               if (portNumberValue == portNameToLookFor)
               {
                  selectTheItem = true;
                  break;
               }
            }
            if (selectTheItem)
            {
               portNumber.SelectedItem = portNumberValue;
               break;
            }
         }

         datalogResultsTB.Text = string.Empty;
         tpfResultsTB.Text = string.Empty;
         // Starts with the stop button hidden and every input enabled.
         SetState(State.ReadyToDownload);

         // Clearing both limits lets the stretch code below resize freely; OnLoad sets real limits
         // afterwards.
         MaximumSize = Size.Empty;
         MinimumSize = Size.Empty;

         if (TDC.StetchMode)
         {
            // Target size is the width with the file box shrunk to the download type combo's right
            // edge and the height with the close button one row gap below the factory group, the
            // same figures OnLoad uses for its minimum size in factory mode.
            var newSize = new Size(Width - (datalogFileTB.Right - downloadTypeCB.Right), Height - (closeButton.Top - (factoryGroup.Bottom + (datalogResultsTB.Top - datalogFileTB.Bottom))));
            StretchHelper.Stretch(this, newSize, 60d, 60d);
         }
      }

      #endregion Public Constructors

      /// <summary>
      /// Makes a fresh session for each download and hooks all five callbacks before Start is
      /// called, so no report from the session is missed; the old unitComm must already be null or
      /// disposed.
      /// </summary>
      private void CreateUnitComm()
      {
         unitComm = new UnitCommunication(this, Authorization.AuthorizationLevel);
         unitComm.HandleCommunicationCompletion = OnCommunicationCompletion;
         unitComm.HandleUnauthorizedModel = OnUnauthorizedModel;
         unitComm.HandleDownloadFailure = OnCommunicationFailure;
         unitComm.ReportStatus = OnCommunicationReportStatus;
         unitComm.HandleAddressRepair = OnCommunicationRepairAddresses;
      }

      #region Private Methods

      #region Window UI Events

      /// <summary>
      /// Enforces the instance limit before the base class raises Load, then sets the size limits
      /// and restores the stored bounds.
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This protects the user from exceptions that are either unexpected or have been improperly dealt with.")]
      protected override void OnLoad(EventArgs e)
      {
         if (openInstancesCount >= MAX_OPEN_INSTANCES)
         {
            // Throws before the count is raised, so a rejected window does not take a slot.
            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Only {0} open instances allowed.", MAX_OPEN_INSTANCES));
         }

         // Count is decremented in OnFormClosing().
         openInstancesCount++;

         base.OnLoad(e);

         if (factoryMode)
         {
            // Designer values give an example: the file box ends at 347 and the type combo at 270,
            // so the minimum width is 77 less than the designed width; the row gap is 108 - 96 =
            // 12, and the close button top 257 less (group bottom 248 + 12) adds 3 to the minimum
            // height.
            MinimumSize = new Size(Width - (datalogFileTB.Right - downloadTypeCB.Right), Height - (closeButton.Top - (factoryGroup.Bottom + (datalogResultsTB.Top - datalogFileTB.Bottom))));
         }
         else
         {
            // Without the factory group the height is measured from the results box instead: 257 -
            // (128 + 12) = 117, so the window may shrink by 117 pixels to hide the empty group
            // area.
            MinimumSize = new Size(Width - (datalogFileTB.Right - downloadTypeCB.Right), Height - (closeButton.Top - (datalogResultsTB.Bottom + (datalogResultsTB.Top - datalogFileTB.Bottom))));
         }
         // Equal minimum and maximum heights let the window stretch only sideways, up to 32767
         // pixels wide.
         MaximumSize = new Size(32767, MinimumSize.Height);


         // An empty rectangle means no bounds were ever stored, so the designer size and default
         // placement are kept.
         var bounds = AppSettings.DownloadFormBounds;
         if (bounds != Rectangle.Empty)
         {
            // Only the first open window takes the stored location; later ones take the size but
            // keep their own position.
            if (openInstancesCount == 1)
            {
               WindowHelper.RestoreStoredFormBounds(this, bounds);
            }
            else
            {
               WindowHelper.RestoreStoredFormSizeNotLocation(this, bounds);
            }
         }
      }

      /// <summary>
      /// Asks before closing over a running download; when the close goes ahead it releases the
      /// detectors, lowers the instance count and saves the window bounds and port choice.
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of publicly visible methods")]
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This protects the user from exceptions that are either unexpected or have been improperly dealt with.")]
      protected override void OnFormClosing(FormClosingEventArgs e)
      {
         if (unitComm != null)
         {
            if (AbortDownloadPrompt() == DialogResult.Yes)
            {
               // Checked again after the modal prompt, since the communication handlers set
               // unitComm to null and may do so while the prompt is open.
               if (unitComm != null)
               {
                  unitComm.Dispose();
                  unitComm = null;
               }
            }
            else
            {
               // Declining the abort keeps the window and the running download; nothing below
               // runs.
               e.Cancel = true;
            }
         }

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

            openInstancesCount--;

            // Bounds of a minimized or maximized window are not stored, so the saved value stays a
            // normal-state size.
            if (WindowState == FormWindowState.Normal)
            {
               AppSettings.DownloadFormBounds = Bounds;
            }

            // Cable entries are saved as "USB" plus the device ID in brackets; every "TSC-xx USB
            // Cable (" prefix has the same 18 characters as the constant, so one length serves all
            // five cable types.
            if (portNumber.Text.StartsWith("TSC-", StringComparison.Ordinal))
            {
               const string prefix = "TSC-4X USB Cable (";
               // Example: "TSC-9A USB Cable (ABC123)" is 25 characters, over 19, so characters 18
               // to 23 give "USBABC123"; short names such as "TSC-9A USB Cable" or "TSC-4/7/9 USB
               // Cable" have no ID and save as plain "USB".
               if (portNumber.Text.Length > prefix.Length + 1)
               {
                  AppSettings.UnitPort = "USB" + portNumber.Text.Substring(prefix.Length, portNumber.Text.Length - prefix.Length - 1);
               }
               else
               {
                  AppSettings.UnitPort = "USB";
               }
            }
            else
            {
               AppSettings.UnitPort = portNumber.Text;
            }
         }
         base.OnFormClosing(e);
      }

      /// <summary>
      /// Rebuilds the port list from the detectors and serial ports and tries to keep the current
      /// selection. The list always has at least one entry, because the generic cable name is added
      /// when no USB device is present, so SelectedIndex = 0 cannot fail.
      /// </summary>
      private void UpdatePortList()
      {
         // Read before Clear, because clearing the items empties the combo's text.
         string selectedPortName = portNumber.Text;

         portNumber.Items.Clear();

         // Total devices across all five detectors; it decides whether cable names carry a device
         // ID.
         int count = detector9.ConnectedDevices.Length + detector7.ConnectedDevices.Length + detectorA.ConnectedDevices.Length + detectorB.ConnectedDevices.Length + detectorC.ConnectedDevices.Length;

         if (count == 0)
         {
            // Shown when no cable is plugged in, so a cable entry is still offered.
            portNumber.Items.Add("TSC-4/7/9 USB Cable");
         }
         else
         {
            // With exactly one device in total, its entry gets the short name with no ID; with two
            // or more, every device of every type is listed with its ID so the entries can be told
            // apart.
            if (count == 1 && detector9.ConnectedDevices.Length == 1)
            {
               portNumber.Items.Add("TSC-9A USB Cable");
            }
            else
            {
               foreach (string deviceId in detector9.ConnectedDevices)
               {
                  portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-9A USB Cable ({0})", deviceId));
               }
            }

            if (count == 1 && detector7.ConnectedDevices.Length == 1)
            {
               portNumber.Items.Add("TSC-7A USB Cable");
            }
            else
            {
               foreach (string deviceId in detector7.ConnectedDevices)
               {
                  portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-7A USB Cable ({0})", deviceId));
               }
            }

            if (count == 1 && detectorA.ConnectedDevices.Length == 1)
            {
               portNumber.Items.Add("TSC-4A USB Cable");
            }
            else
            {
               foreach (string deviceId in detectorA.ConnectedDevices)
               {
                  portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4A USB Cable ({0})", deviceId));
               }
            }

            if (count == 1 && detectorB.ConnectedDevices.Length == 1)
            {
               portNumber.Items.Add("TSC-4B USB Cable");
            }
            else
            {
               foreach (string deviceId in detectorB.ConnectedDevices)
               {
                  portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4B USB Cable ({0})", deviceId));
               }
            }

            if (count == 1 && detectorC.ConnectedDevices.Length == 1)
            {
               portNumber.Items.Add("TSC-4C USB Cable");
            }
            else
            {
               foreach (string deviceId in detectorC.ConnectedDevices)
               {
                  portNumber.Items.Add(string.Format(CultureInfo.InvariantCulture, "TSC-4C USB Cable ({0})", deviceId));
               }
            }
         }

         // Serial ports follow the USB entries, so a USB cable is the default selection when
         // present.
         portNumber.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
         portNumber.SelectedIndex = 0;
         // No break, so with duplicate texts the last match wins; the texts are compared as exact,
         // case-sensitive strings.
         foreach (string x in portNumber.Items)
         {
            if (x == selectedPortName)
            {
               portNumber.SelectedItem = x;
            }
         }

         // A different text after the rebuild means the previous choice is gone or was replaced,
         // so results from the earlier port are cleared.
         if (selectedPortName != portNumber.Text)
         {
            // They unplugged the cable, or they plugged it in without downloading.
            datalogResultsTB.Text = string.Empty;
            tpfResultsTB.Text = string.Empty;
         }
      }

      /// <summary>
      /// BeginInvoke queues UpdatePortList on the thread that owns the form, so the combo is
      /// changed only from the UI thread whichever thread raises the event.
      /// </summary>
      private void detector_DeviceChanged(object sender)
      {
         BeginInvoke(new ThreadStart(UpdatePortList));
      }

      /// <summary>
      /// Resolves the port, settles the output path (typed, corrected or chosen in a dialog), asks
      /// about overwriting, checks write access and the manual range, and only then switches to the
      /// in-progress state and starts the session.
      /// </summary>
      private void downloadButton_Click(object sender, EventArgs e)
      {
         string targetPortName = portNumber.Text;
         // Cable entries turn into a device-specific port name built from the bracketed ID, or
         // "USBTSC4" when the entry has no ID; serial port names pass through unchanged.
         if (targetPortName.StartsWith("TSC-", StringComparison.Ordinal))
         {
            const string prefix = "TSC-4X USB Cable (";
            if (portNumber.Text.Length > prefix.Length + 1)
            {
               targetPortName = UnitCommunication.GetSpecificTsc4Or7PortName(targetPortName.Substring(prefix.Length, targetPortName.Length - prefix.Length - 1));
            }
            else
            {
               targetPortName = "USBTSC4";
            }
         }

         string warningMsg;

         // Both values follow selectedCommType so the rest of the method works the same for
         // datalogs and TPF files.
         var outputFilePath = selectedCommType == CommType.DownloadDatalog ? datalogFileTB.Text : tpfFileTB.Text;
         var operationResult = selectedCommType == CommType.DownloadDatalog ? datalogResultsTB : tpfResultsTB;
         // Built now with the typed path; if the dialog below supplies a new path, the question
         // still shows this earlier text.
         warningMsg = string.Format(CultureInfo.InvariantCulture, "The output file already exists:{0}{1}{0}{0}Do you want to overwrite this file and continue downloading?", Environment.NewLine,
                                    outputFilePath);
         if (outputFilePath.Length > 0)
         {
            string possiblyNewPath = string.Empty;
            string defaultDir;
            string defaultExt;
            if (selectedCommType == CommType.DownloadDatalog)
            {
               defaultDir = AppSettings.DatalogSourceDir;
               defaultExt = ".tdf";
            }
            else
            {
               defaultDir = AppSettings.TpfSourceDir;
               defaultExt = ".tpf";
            }
            // An empty result means the typed path cannot be made valid; otherwise the possibly
            // corrected path is written back to the box, which also clears the browsed flag
            // through TextChanged.
            possiblyNewPath = SaveFileHelper.DetermineValidPath(outputFilePath, defaultDir, defaultExt);
            if (possiblyNewPath.Length > 0)
            {
               outputFilePath = possiblyNewPath;
               if (selectedCommType == CommType.DownloadDatalog)
               {
                  datalogFileTB.Text = outputFilePath;
               }
               else
               {
                  tpfFileTB.Text = outputFilePath;
               }
            }
            else
            {
               warningMsg = string.Format(CultureInfo.InvariantCulture, "The file path you have entered is invalid:{0}{1}{0}{0}Please verify that the directory exists and that the path does not{0}" +
                                          "contain any invalid characters.  Please enter a different file or{0}press the browse button to select a file.",
                                          Environment.NewLine, outputFilePath);
               MessageBox.Show(this, warningMsg, "Zennetia Data Converter - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
            }
         }

         // Prompt user for output file if it's blank
         if (!SaveFileHelper.PathContainsFilename(outputFilePath))
         {
            operationResult.Text = "Selecting an output file...";
            // A cancelled dialog stops here; a chosen file sets the browsed flag, so the overwrite
            // question below is skipped.
            if (!BrowseOutput())
            {
               operationResult.Text = "Download canceled.";
               return;
            }
            outputFilePath = selectedCommType == CommType.DownloadDatalog ? datalogFileTB.Text : tpfFileTB.Text;
         }

         // Prompt user for alternative if file already exists and overwrite option isn't selected
         if (!File.Exists(outputFilePath) ||
             (selectedCommType == CommType.DownloadDatalog && datalogFileSelectedFromBrowser) ||
             (selectedCommType == CommType.DownloadParameters && tpfFileSelectedFromBrowser) ||
             DialogResult.Yes == MessageBox.Show(this, warningMsg, "Zennetia Data Converter - Overwrite File", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
         {
            // Check for invalid characters
            bool fileIsAccessible = SaveFileHelper.FileIsAccessible(outputFilePath);

            if (fileIsAccessible)
            {
               // Saved before the download starts, so the next dialog opens in this folder even if
               // the download later fails.
               string lastSaveLocation = SaveFileHelper.GetDirectoryName(outputFilePath);
               if (selectedCommType == CommType.DownloadDatalog)
               {
                  AppSettings.DatalogSourceDir = lastSaveLocation;
               }
               else
               {
                  AppSettings.TpfSourceDir = lastSaveLocation;
               }
               // Manual ranges apply only to datalogs; a TPF download ignores the factory setting
               // even if it is Manual.
               if (selectedDatalogSize == DatalogSize.Manual && selectedCommType == CommType.DownloadDatalog)
               {
                  if (datalogStartAddress.Length == 0 || datalogEndAddress.Length == 0)
                  {
                     datalogResultsTB.Text = "Error: you must specify datalog size.";
                     return;
                  }

                  // Both strings already parsed as Int32 in their TextChanged handlers, so Convert
                  // cannot throw here; the checks below only reject negative values and reversed
                  // ranges, so start 100 and end 50 is refused, while 50 and 50 is allowed.
                  var start = Convert.ToInt32(datalogStartAddress, CultureInfo.InvariantCulture);
                  var end = Convert.ToInt32(datalogEndAddress, CultureInfo.InvariantCulture);
                  if (start < 0)
                  {
                     datalogResultsTB.Text = "Error: start address cannot be negative.";
                     return;
                  }
                  if (end < 0)
                  {
                     datalogResultsTB.Text = "Error: end address cannot be negative.";
                     return;
                  }
                  if (start > end)
                  {
                     datalogResultsTB.Text = "Error: start address must be less than or equal to end address.";
                     return;
                  }

                  datalogResultsTB.Text = "Working...";
                  SetState(State.DownloadInProgress);
                  CreateUnitComm();
                  // Returns at once after Start, so the normal Start call below is not made as
                  // well.
                  unitComm.Start(selectedCommType, targetPortName, outputFilePath, start, end, selectedDatalogSize);
                  return;
               }

               // Otherwise, download normally
               operationResult.Text = "Working...";
               SetState(State.DownloadInProgress);
               CreateUnitComm();
               // AutoDetect, EntireLog and EventLog all use this overload with no addresses.
               unitComm.Start(selectedCommType, targetPortName, outputFilePath, selectedDatalogSize);
            }
            else
            {
               // The results box shows a short error, and the dialog explains the likely causes.
               operationResult.Text = "Error: unable to write file.";
               warningMsg = string.Format(CultureInfo.InvariantCulture, "TDC is unable to write to file: {0}{1}{0}{0}You might not have sufficient permissions in this directory,{0}the directory might be read-only, or you might be trying to{0}overwrite a read-only file.{0}{0}Please select a different file and try downloading again.", Environment.NewLine,
                                          outputFilePath);
               MessageBox.Show(this, warningMsg, "Zennetia Data Converter - Inaccessible File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
         }
      }

      /// <summary>
      /// Passes the current datalog path to the owner; the button is enabled only after a
      /// successful datalog download and disabled again when the path text changes.
      /// </summary>
      private void convertButton_Click(object sender, EventArgs e)
      {
         if (ConvertDownloadedFile != null)
         {
            try
            {
               ConvertDownloadedFile(this, datalogFileTB.Text);
            }
            catch (InvalidOperationException) { }
            catch (NullReferenceException) { }
         }
      }

      /// <summary>
      /// Confirms and ends the running session; with no session running it still resets the form to
      /// the ready state.
      /// </summary>
      private void stopButton_Click(object sender, EventArgs e)
      {
         bool abortedDownload = true;
         if (unitComm != null)
         {
            if (AbortDownloadPrompt() == DialogResult.Yes)
            {
               // Checked again after the modal prompt, since the communication handlers clear
               // unitComm and may have done so while it was open.
               if (unitComm != null)
               {
                  unitComm.Dispose();
                  unitComm = null;
               }
            }
            else
            {
               abortedDownload = false;
            }
         }
         if (abortedDownload)
         {
            if (selectedCommType == CommType.DownloadDatalog)
            {
               datalogResultsTB.Text = "Download aborted.";
            }
            else
            {
               tpfResultsTB.Text = "Download aborted.";
            }
            SetState(State.ReadyToDownload);
         }
      }

      /// <summary>
      /// Shows the save dialog for the current download type, starting from the text already in the
      /// box and the last folder used. Returns true only when a file was chosen, and in that case
      /// sets the browsed flag after the box text, because setting the text clears that flag
      /// through TextChanged.
      /// </summary>
      private bool BrowseOutput()
      {
         bool fileSelected = false;

         string fileName;
         if (selectedCommType == CommType.DownloadDatalog)
         {
            fileName = SaveFileHelper.SaveFilePrompt(this, datalogFileTB.Text, AppSettings.DatalogSourceDir, ".tdf", "Zennetia Datalog File (*.tdf)|*.tdf",
                                                     "Zennetia Data Converter - Save Datalog from Unit");
         }
         else if (selectedCommType == CommType.DownloadParameters)
         {
            fileName = SaveFileHelper.SaveFilePrompt(this, tpfFileTB.Text, AppSettings.TpfSourceDir, ".tpf", "Zennetia Parameter File (*.tpf)|*.tpf",
                                                     "Zennetia Data Converter - Save TPF File from Unit");
         }
         else
         {
            // Any other download type gets no dialog and returns false.
            fileName = string.Empty;
         }

         if (fileName.Length > 0)
         {
            if (selectedCommType == CommType.DownloadDatalog)
            {
               datalogFileTB.Text = fileName;
               datalogFileSelectedFromBrowser = true;
            }
            else
            {
               tpfFileTB.Text = fileName;
               tpfFileSelectedFromBrowser = true;
            }
            fileSelected = true;
         }
         return fileSelected;
      }

      private void browseOutputButton_Click(object sender, EventArgs e)
      {
         BrowseOutput();
      }

      private void closeButton_Click(object sender, EventArgs e)
      {
         Close();
      }

      /// <summary>
      /// Maps the chosen text back to a CommType and, on a real change, swaps the visible file and
      /// results boxes and resets the buttons; an unknown text leaves the type as it was.
      /// </summary>
      private void downloadTypeCB_SelectedIndexChanged(object sender, EventArgs e)
      {
         var oldCommType = selectedCommType;
         switch ((string)downloadTypeCB.SelectedItem)
         {
            case DOWNLOADTYPE_DATALOG:
               selectedCommType = CommType.DownloadDatalog;
               break;
            case DOWNLOADTYPE_PARAMETERS:
               selectedCommType = CommType.DownloadParameters;
               break;
         }
         if (oldCommType != selectedCommType)
         {
            if (selectedCommType == CommType.DownloadDatalog)
            {
               datalogFileTB.Visible = true;
               datalogResultsTB.Visible = true;
               convertButton.Visible = true;
               tpfFileTB.Visible = false;
               tpfResultsTB.Visible = false;
            }
            else
            {
               tpfFileTB.Visible = true;
               tpfResultsTB.Visible = true;
               datalogFileTB.Visible = false;
               datalogResultsTB.Visible = false;
               convertButton.Visible = false;
            }
            // The factory group shows only when both conditions hold, the same rule as in the
            // constructor.
            factoryGroup.Visible = selectedCommType == CommType.DownloadDatalog && factoryMode;
            SetState(State.ReadyToDownload);
         }
      }

      /// <summary>
      /// Any edit, including code setting the text, means the path is no longer the chosen or
      /// downloaded one, so the overwrite check and Convert button are reset and old results are
      /// cleared.
      /// </summary>
      private void datalogFileTB_TextChanged(object sender, EventArgs e)
      {
         datalogFileSelectedFromBrowser = false;
         convertButton.Enabled = false;
         datalogResultsTB.Text = string.Empty;
      }

      private void tpfFileTB_TextChanged(object sender, EventArgs e)
      {
         tpfFileSelectedFromBrowser = false;
         tpfResultsTB.Text = string.Empty;
      }

      /// <summary>
      /// Runs once a second during a download, updating the title with the percentage and the
      /// results box with KB counts and, once the estimate is usable, the time left. For example,
      /// 40000 of 200000 bytes after 20 seconds gives 20.00% and 39 of 195 KB; at a recalculation
      /// 20 s / 40000 bytes x 160000 bytes left gives 80 seconds.
      /// </summary>
      private void timeRemainingTimer_Tick(object sender, EventArgs e)
      {
         if (timeRemainingTimer.Enabled)
         {
            // Counts down from SECONDS_BETWEEN_CALCULATIONS; at zero the counter is reset and the
            // estimate is taken from the real rate.
            secondsUntilRecalculation--;
            if (secondsUntilRecalculation == 0)
            {
               secondsUntilRecalculation = SECONDS_BETWEEN_CALCULATIONS;
               // Elapsed ticks divided by bytes read gives ticks per byte, multiplied by bytes
               // left; totalBytesRead is at least 1 because the timer starts only for reports with
               // step above zero.
               timeRemaining =
                  TimeSpan.FromTicks((long)Math.Round(((double)DateTime.UtcNow.Subtract(timeFirstPageRead).Ticks / totalBytesRead) * (totalBytes - totalBytesRead)));
            }
            else if (timeRemaining.CompareTo(ONE_SECOND) > 0)
            {
               // Between recalculations the estimate counts down and stops at one second rather
               // than reaching zero.
               timeRemaining = timeRemaining.Subtract(ONE_SECOND);
            }
            double percentageDownloaded = Math.Round(((double)totalBytesRead * 100.0) / totalBytes, 2);
            Text = percentageDownloaded.ToString("##0.00", CultureInfo.InvariantCulture) + "% downloaded";
            var operationResults = selectedCommType == CommType.DownloadDatalog ? datalogResultsTB : tpfResultsTB;

            // Display only the amount downloaded if the estimated remaining time is more than 1 day
            if (timeRemaining.Days > 1 || DateTime.UtcNow.Subtract(timeFirstPageRead).TotalMinutes < 1)
            {
               operationResults.Text = string.Format(CultureInfo.InvariantCulture, "{2}{0} of {1} KB{3}...",
                                                     (int)Math.Round(totalBytesRead / 1024.0), (int)Math.Round(totalBytes / 1024.0),
                                                     selectedCommType == CommType.DownloadDatalog ? "Downloading log memory & conversion parameters (" : string.Empty,
                                                     selectedCommType == CommType.DownloadDatalog ? ")" : " downloaded");
            }
            else
            {
               // Positions 5 and 6 wrap the KB counts in the datalog wording or add " downloaded"
               // for TPF files.
               operationResults.Text = string.Format(CultureInfo.InvariantCulture, "{5}{0} of {1} KB{6},  {2}:{3}:{4} remaining...",
                                                     (int)Math.Round(totalBytesRead / 1024.0), (int)Math.Round(totalBytes / 1024.0),
                                                     timeRemaining.Hours.ToString("00", CultureInfo.InvariantCulture),
                                                     timeRemaining.Minutes.ToString("00", CultureInfo.InvariantCulture),
                                                     timeRemaining.Seconds.ToString("00", CultureInfo.InvariantCulture),
                                                     selectedCommType == CommType.DownloadDatalog ? "Downloading log memory & conversion parameters (" : string.Empty,
                                                     selectedCommType == CommType.DownloadDatalog ? ")" : " downloaded");
            }

         }
      }

      /// <summary>
      /// Marking the event handled keeps F1 from being passed on after the help file is shown.
      /// </summary>
      private void DownloadFromUnit_HelpRequested(object sender, HelpEventArgs hlpevent)
      {
         ShowHelp();
         hlpevent.Handled = true;
      }

      private void helpButton_Click(object sender, EventArgs e)
      {
         ShowHelp();
      }

      /// <summary>
      /// Opens the contents of the help file and then the page for the current download type.
      /// </summary>
      private void ShowHelp()
      {
         Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
         if (selectedCommType == CommType.DownloadDatalog)
         {
            Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Download Datalog.htm");
         }
         else
         {
            Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Download TPF File.htm");
         }
      }

      /// <summary>
      /// The From/To boxes and their labels show only while the combo text is the Manual Selection
      /// item.
      /// </summary>
      private void OnDatalogSizeSelectionChanged()
      {
         var manual = datalogSize.Text == FACTORY_MANUAL;
         fromLabel.Visible = manual;
         startOfDatalog.Visible = manual;
         toLabel.Visible = manual;
         endOfDatalog.Visible = manual;
      }

      /// <summary>
      /// Uses SelectionChangeCommitted, which fires for user choices only; any text outside the
      /// four items maps to AutoDetect.
      /// </summary>
      private void datalogSize_SelectionChangeCommitted(object sender, EventArgs e)
      {
         DatalogSize sizeSetting;
         switch (datalogSize.Text)
         {
            case FACTORY_AUTODETECT:
               sizeSetting = DatalogSize.AutoDetect;
               break;
            case FACTORY_ENTIRELOG:
               sizeSetting = DatalogSize.EntireLog;
               break;
            case FACTORY_MANUAL:
               sizeSetting = DatalogSize.Manual;
               break;
            case FACTORY_EVENTLOGONLY:
               sizeSetting = DatalogSize.EventLog;
               break;
            default:
               sizeSetting = DatalogSize.AutoDetect;
               break;
         }
         // The From/To boxes are refreshed only on a real change of mode.
         if (sizeSetting != selectedDatalogSize)
         {
            selectedDatalogSize = sizeSetting;
            OnDatalogSizeSelectionChanged();
         }
      }

      /// <summary>
      /// Keeps the From box holding an Int32 or nothing: input that fails to parse is replaced by
      /// the last good text, with the caret moved to the end, since replacing the text would
      /// otherwise leave it at the start.
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of publicly visible methods")]
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This protects the user from exceptions that are either unexpected or have been improperly dealt with.")]
      private void startOfDatalog_TextChanged(object sender, EventArgs e)
      {
         // Clears the stored value for an empty box; Convert then throws FormatException on the
         // empty text and the catch writes the same empty text back.
         if (startOfDatalog.Text.Length == 0) { datalogStartAddress = string.Empty; }
         try
         {
            // Parsing is the only check here; negative numbers such as "-5" are accepted and are
            // refused later in downloadButton_Click.
            Convert.ToInt32(startOfDatalog.Text, CultureInfo.InvariantCulture);
            datalogStartAddress = startOfDatalog.Text;
         }
         catch (OverflowException)
         {
            startOfDatalog.Text = datalogStartAddress;
            startOfDatalog.SelectionStart = startOfDatalog.Text.Length;
         }
         catch (FormatException)
         {
            startOfDatalog.Text = datalogStartAddress;
            startOfDatalog.SelectionStart = startOfDatalog.Text.Length;
         }
      }

      /// <summary>
      /// Same validation and restore rule as the From box, applied to the To box and
      /// datalogEndAddress.
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of publicly visible methods")]
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This protects the user from exceptions that are either unexpected or have been improperly dealt with.")]
      private void endOfDatalog_TextChanged(object sender, EventArgs e)
      {
         if (endOfDatalog.Text.Length == 0) { datalogEndAddress = string.Empty; }
         try
         {
            Convert.ToInt32(endOfDatalog.Text, CultureInfo.InvariantCulture);
            datalogEndAddress = endOfDatalog.Text;
         }
         catch (OverflowException)
         {
            endOfDatalog.Text = datalogEndAddress;
            endOfDatalog.SelectionStart = endOfDatalog.Text.Length;
         }
         catch (FormatException)
         {
            endOfDatalog.Text = datalogEndAddress;
            endOfDatalog.SelectionStart = endOfDatalog.Text.Length;
         }
      }

      #endregion Window UI Events

      #region Communication Events

      /// <summary>
      /// Button and input layout chosen by SetState; InvalidOrMissingOutputFile matches the ready
      /// layout except that Download is disabled.
      /// </summary>
      enum State { ReadyToDownload, DownloadInProgress, InvalidOrMissingOutputFile }

      /// <summary>
      /// Handles a finished session: resets the controls, copies the port, clock and datalog-fill
      /// figures out of comm before disposing it, then reports the outcome. Error and
      /// OnePinCableNotDetected results get no message here; every other result offers the clock
      /// fix, and a datalog download then checks the fill level, enables Convert and notifies the
      /// owner.
      /// </summary>
      private void OnCommunicationCompletion(UnitCommunication comm, CommResult downloadResult)
      {
         SetState(State.ReadyToDownload);

         // Only the current session is cleared, so a stale session finishing late cannot drop a
         // newer one.
         if (unitComm == comm) { unitComm = null; }
         // Clearing the browsed flag means the next download to the same path asks before
         // overwriting the file just written.
         if (selectedCommType == CommType.DownloadDatalog)
         {
            datalogFileSelectedFromBrowser = false;
         }
         else
         {
            tpfFileSelectedFromBrowser = false;
         }

         // Extract the communication results in case comm is disposed. 
         // (comm doesn't exist if they close the window while the download is in progress)
         string downloadedPortName = comm.PortName;
         uint downloadedUnitTime = comm.UnitTime;
         uint downloadedPcTime = comm.PcTime;
         double percentageRemaining = comm.DatalogPercentageRemaining;

         // Everything used below has already been copied into locals, so comm is not read after
         // Dispose.
         comm.Dispose();

         if (downloadResult == CommResult.CompletedButEmpty)
         {
            datalogResultsTB.Text = "Empty datalog.";
            MessageBox.Show(this, "The datalog appears to be empty.  The battery may not have" + Environment.NewLine +
                                  "enough energy to allow the unit to read log memory reliably" + Environment.NewLine + "or the unit has not logged any data since you erased its datalog.",
                            "Zennetia Data Converter - Empty Datalog", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            UpdateTimeIfNecessary(downloadedPortName, downloadedUnitTime, downloadedPcTime);
         }
         else if (downloadResult != CommResult.Error && downloadResult != CommResult.OnePinCableNotDetected)
         {
            if (downloadResult == CommResult.Completed)
            {
               if (selectedCommType == CommType.DownloadDatalog)
               {
                  datalogResultsTB.Text = "Successfully downloaded the datalog from your unit.";
               }
               else
               {
                  tpfResultsTB.Text = "Successfully downloaded the TPF File from your unit.";
               }
            }
            else
            {
               datalogResultsTB.Text = "Successfully downloaded the datalog with warnings.";
               MessageBox.Show(this, "TDC successfully downloaded the datalog file; however, TDC" + Environment.NewLine +
                                     "detected invalid or missing data in log memory.  The battery" + Environment.NewLine +
                                     "may not have enough energy to allow the unit to read log" + Environment.NewLine +
                                     "memory reliably.", "Zennetia Data Converter - Invalid or Corrupt Log Memory", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            UpdateTimeIfNecessary(downloadedPortName, downloadedUnitTime, downloadedPcTime);

            if (selectedCommType == CommType.DownloadDatalog)
            {
               // Under 25 percent of space left triggers a reminder; for example 12.6 is shown as
               // 13 by the "0" format.
               if (percentageRemaining < 25)
               {
                  var text = string.Format(CultureInfo.InvariantCulture, "The datalog is almost full ({1}% remaining).{0}Be sure to erase the datalog before re-deploying.", Environment.NewLine, percentageRemaining.ToString("0", CultureInfo.InvariantCulture));
                  MessageBox.Show(this, text, "Zennetia Data Converter - Update Unit Time?", MessageBoxButtons.OK, MessageBoxIcon.Information);
               }
               convertButton.Enabled = true;
               if (HandleSuccessfulDatalogDownload != null)
               {
                  try
                  {
                     HandleSuccessfulDatalogDownload(this, datalogFileTB.Text);
                  }
                  catch (InvalidOperationException) { }
                  catch (NullReferenceException) { }
               }
            }
         }
      }

      /// <summary>
      /// Offers to set the unit's clock when it differs from the PC by more than 60 seconds, with
      /// both times and the difference shown in the prompt. The times are treated as seconds since
      /// the Unix epoch, so the subtraction is arranged to keep the uint result non-negative either
      /// way.
      /// </summary>
      private void UpdateTimeIfNecessary(string portName, uint unitTime, uint pcTime)
      {
         uint difference = unitTime < pcTime ? pcTime - unitTime : unitTime - pcTime;
         if (difference > 60)
         {
            const string HEADER1 = "Unit - PC Time";
            const string HEADER2 = "Unit Time";
            const string HEADER3 = "PC Time";
            var t = TextRenderer.MeasureText(HEADER1, SystemFonts.MessageBoxFont);
            // Pads the shorter headers so the values line up with those after the longest header
            // in the message box font.
            string hdr1 = DataFormat.AlignStringForMessageBox(HEADER1, HEADER2, false);
            string hdr2 = DataFormat.AlignStringForMessageBox(HEADER1, HEADER3, false);

            var dateUnit = UnixTime.ConvertUnixTimeEx(unitTime).ToString("yyyy.MM.dd", CultureInfo.InvariantCulture);
            var timeUnit = UnixTime.ConvertUnixTimeEx(unitTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
            var timePc = UnixTime.ConvertUnixTimeEx(pcTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);

            var t2 = TextRenderer.MeasureText(dateUnit + " ", SystemFonts.MessageBoxFont);
            string strDiff;
            // Example: a difference of 90061 seconds gives "1 day " and a remainder of 3661, shown
            // as 01:01:01; 172800 or more uses "days".
            if (difference >= 86400)  // One day or more
            {
               strDiff = (difference / 86400) + " day";
               if (difference >= 172800)  // Two days or more
                  strDiff += "s";
               strDiff += " ";

               // Remainder
               difference %= 86400;
            }
            else
               strDiff = string.Empty;

            // Pads the day part to the width of the date part of the unit time, so the clock parts
            // of all three lines line up.
            strDiff = DataFormat.AlignStringForMessageBox(dateUnit + " ", strDiff, false);

            // HH:mm:ss
            strDiff += string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}",
               (difference / 3600).ToString("00", CultureInfo.InvariantCulture),
               (difference / 60 % 60).ToString("00", CultureInfo.InvariantCulture),
               (difference % 60).ToString("00", CultureInfo.InvariantCulture));

            var text = string.Format(CultureInfo.InvariantCulture, "The time according to the unit is different {0}than the time according to the PC.{0}{0}{1}:  {2}{0}{3}:  {4}{0}Unit - PC Time:  {5}{0}{0}Would you like to update the unit's time{0}to match the PC's time?",
               Environment.NewLine, hdr1, timeUnit, hdr2, timePc, strDiff);
            if (DialogResult.Yes == MessageBox.Show(this, text,
               "Zennetia Data Converter - Update Unit Time?", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
               // The clock is set through a new TppSession on the port just used, separate from
               // the disposed download session.
               using (var c = new TppSession())
               {
                  c.SendTime(portName);
               }
            }
         }
      }

      /// <summary>
      /// Handles a unit whose model the current authorization does not allow: the results box shows
      /// the reason, the session is dropped and disposed, and a dialog explains what is needed;
      /// evaluation users get the authorization code hint instead of the model name.
      /// </summary>
      private void OnUnauthorizedModel(UnitCommunication comm, string modelName)
      {
         TextBox operationResult = selectedCommType == CommType.DownloadDatalog ? datalogResultsTB : tpfResultsTB;
         if (Authorization.IsEvaluationUser())
         {
            operationResult.Text = "Evaluation mode.";
         }
         else
         {
            operationResult.Text = "Unauthorized model.";
         }
         SetState(State.ReadyToDownload);

         if (unitComm == comm) { unitComm = null; }
         comm.Dispose();

         if (Authorization.IsEvaluationUser())
         {
            string str = string.Format(CultureInfo.InvariantCulture, "You cannot download the {0} from a unit until you enter{1}a valid authorization code in the Help->About window.", selectedCommType == CommType.DownloadDatalog ? "log memory" : "TPF File", Environment.NewLine);
            MessageBox.Show(this, str, "Zennetia Data Converter - Evaluation Mode", MessageBoxButtons.OK, MessageBoxIcon.Warning);
         }
         else
         {
            MessageBox.Show(this, "You do not have the proper authorization code to communicate" + Environment.NewLine + "with model \"" + modelName + "\".", "Zennetia Data Converter - Unauthorized Model", MessageBoxButtons.OK, MessageBoxIcon.Warning);
         }
      }

      /// <summary>
      /// Shows the session's error text, resets the form and disposes the session; a missing
      /// one-pin cable also gets a dialog chosen by the port type.
      /// </summary>
      private void OnCommunicationFailure(UnitCommunication comm, CommResult communicationResult, string errorMsg)
      {
         if (selectedCommType == CommType.DownloadDatalog)
         {
            datalogResultsTB.Text = errorMsg;
         }
         else
         {
            tpfResultsTB.Text = errorMsg;
         }
         SetState(State.ReadyToDownload);

         if (unitComm == comm) { unitComm = null; }
         comm.Dispose();

         if (communicationResult == CommResult.OnePinCableNotDetected)
         {
            // For cable entries the detector lists tell apart a connected cable that cannot reach
            // the unit from no cable at all; serial ports get the TSC-3 cable message.
            if (portNumber.Text.StartsWith("TSC-", StringComparison.Ordinal))
            {
               if (detector9.ConnectedDevices.Length != 0 || detector7.ConnectedDevices.Length != 0 || detectorA.ConnectedDevices.Length != 0 || detectorB.ConnectedDevices.Length != 0 || detectorC.ConnectedDevices.Length != 0)
               {
                  MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture,
                                                      "TDC could not communicate with the unit.{0}{0}One of the following conditions may have caused this problem:{0}1. The unit is not shut down with a magnet.{0}2. The unit has a dead battery.{0}3. The {1} is not connected to the unit properly.{0}4. The {1} is not functioning properly.", Environment.NewLine, portNumber.Text),
                                  "Zennetia Data Converter - Unable to communicate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               }
               else
               {
                  MessageBox.Show(this, "The TSC-4 or TSC-7 USB cable is not connected to the PC.",
                                  "Zennetia Data Converter - TSC-4/7 USB cable not detected",
                     MessageBoxButtons.OK, MessageBoxIcon.Warning);
               }
            }
            else
            {
               MessageBox.Show(this,
                  string.Format(CultureInfo.InvariantCulture, "TDC could not detect a TSC-3 cable.{0}{0}One of the following conditions may have caused this problem:{0}1. The TSC-3 cable is not connected to the selected port.{0}2. The TSC-3 cable is not functioning properly.{0}3. The TSC-3 cable is attached to a unit without a magnet.{0}4. The TSC-3 cable is attached to a unit with a dead battery.",
                     Environment.NewLine),
                  "Zennetia Data Converter - TSC-3 cable not detected",
                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
         }
      }

      /// <summary>
      /// Routes progress from the current session only. Reports with positive step and totalSteps
      /// are byte counts: the first one starts the timer and records the start time and total, and
      /// later ones only update the bytes read; other reports are status text for the results box.
      /// </summary>
      private void OnCommunicationReportStatus(UnitCommunication comm, string status, int step, int totalSteps)
      {
         if (comm == unitComm)
         {
            if (totalSteps > 0 && step > 0)
            {
               if (timeRemainingTimer.Enabled)
               {
                  totalBytesRead = step;
               }
               else
               {
                  // MaxValue keeps the timer showing KB counts alone until the first rate-based
                  // recalculation ten seconds later.
                  timeRemaining = TimeSpan.MaxValue;
                  timeFirstPageRead = DateTime.UtcNow;
                  secondsUntilRecalculation = SECONDS_BETWEEN_CALCULATIONS;
                  totalBytesRead = step;
                  totalBytes = totalSteps;
                  timeRemainingTimer.Enabled = true;
               }
            }
            else if (selectedCommType == CommType.DownloadDatalog)
            {
               datalogResultsTB.Text = status;
            }
            else
            {
               tpfResultsTB.Text = status;
            }
         }
      }

      /// <summary>
      /// Asked by the session when the manual range does not fit the unit's memory; returns true
      /// only when this is the current session and the user accepts the corrected range, which is
      /// then written into the From/To boxes so their TextChanged handlers store it as the manual
      /// addresses.
      /// </summary>
      private bool OnCommunicationRepairAddresses(UnitCommunication comm, string errorList, int memoryStart, int memoryEnd, int pageSize, int startAddress, int endAddress, int fixedStartAddress, int fixedEndAddress)
      {
         bool repairAddresses = false;
         string msg = string.Format(CultureInfo.InvariantCulture, "The attached unit has a datalog at addresses {2}-{3}{0}and a page size of {4} bytes.{0}{0}The address range you specified is incorrect due to the following errors:{0}{1}{0}Would you like TDC to change the specified range from ({5}-{6}){0}to ({7}-{8}) and continue downloading?", Environment.NewLine,
                                    errorList, memoryStart, memoryEnd, pageSize, startAddress, endAddress, fixedStartAddress, fixedEndAddress);
         if (unitComm == comm && DialogResult.Yes == MessageBox.Show(this, msg, "Zennetia Data Converter - Fix Datalog Address Range", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
         {
            repairAddresses = true;
            startOfDatalog.Text = fixedStartAddress.ToString(CultureInfo.InvariantCulture);
            endOfDatalog.Text = fixedEndAddress.ToString(CultureInfo.InvariantCulture);
         }
         return repairAddresses;
      }


      #endregion Communication Events

      #region TDC Window Events

      /// <summary>
      /// Shared by Stop and window closing; No is the default button, so pressing Enter keeps the
      /// download running.
      /// </summary>
      private DialogResult AbortDownloadPrompt()
      {
         string warningMsg = string.Format(CultureInfo.InvariantCulture,
                                           "Are you sure you want to stop downloading the {1} to {0}\"{2}\"?{0}{0}If you stop the download, data already downloaded will be lost.",
                                           Environment.NewLine, selectedCommType == CommType.DownloadDatalog ? "datalog" : "TPF File",
                                           selectedCommType == CommType.DownloadDatalog ? datalogFileTB.Text : tpfFileTB.Text);

         return MessageBox.Show(this, warningMsg, "Zennetia Data Converter - Abort Download", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
      }

      #endregion TDC Window Events

      #region User Interface Updates

      /// <summary>
      /// Applies one of three control layouts and resets the title, which the timer uses for the
      /// percentage. Download and Stop share a position in the designer, so only one is visible;
      /// Ready also stops the progress timer.
      /// </summary>
      private void SetState(State state)
      {
         Text = "Download from Unit";

         if (state == State.ReadyToDownload)
         {
            timeRemainingTimer.Enabled = false;

            stopButton.Visible = false;
            downloadButton.Visible = true;
            downloadButton.Enabled = true;
            downloadTypeCB.Enabled = true;
            portNumber.Enabled = true;
            datalogFileTB.Enabled = true;
            tpfFileTB.Enabled = true;
            browseOutputButton.Enabled = true;
            factoryGroup.Enabled = true;
         }
         else if (state == State.DownloadInProgress)
         {
            stopButton.Visible = true;
            downloadButton.Visible = false;
            downloadTypeCB.Enabled = false;
            portNumber.Enabled = false;
            datalogFileTB.Enabled = false;
            tpfFileTB.Enabled = false;
            browseOutputButton.Enabled = false;
            factoryGroup.Enabled = false;
         }
         else if (state == State.InvalidOrMissingOutputFile)
         {
            stopButton.Visible = false;
            downloadButton.Visible = true;
            downloadButton.Enabled = false;
            downloadTypeCB.Enabled = true;
            portNumber.Enabled = true;
            datalogFileTB.Enabled = true;
            tpfFileTB.Enabled = true;
            browseOutputButton.Enabled = true;
            factoryGroup.Enabled = true;
         }
      }

      #endregion User Interface Updates

      #endregion Private Methods

      #region Windows Form Designer generated code

      /// <summary>
      /// Disposes the container that owns the timer and tooltip; the detectors and unitComm are
      /// released in OnFormClosing instead.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Designer layout: the two file boxes share one position and the two results boxes another,
      /// Download and Stop overlap at the bottom right, the From/To fields sit inside the Factory
      /// Download group, and the timer ticks every 1000 ms, which the one-second countdown in
      /// timeRemainingTimer_Tick relies on.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadFromUnit));
         this.portNumber = new System.Windows.Forms.ComboBox();
         this.datalogResultsTB = new System.Windows.Forms.TextBox();
         this.resultsLabel = new System.Windows.Forms.Label();
         this.portLabel = new System.Windows.Forms.Label();
         this.downloadButton = new System.Windows.Forms.Button();
         this.stopButton = new System.Windows.Forms.Button();
         this.downloadTypeLabel = new System.Windows.Forms.Label();
         this.downloadTypeCB = new System.Windows.Forms.ComboBox();
         this.helpButton = new System.Windows.Forms.Button();
         this.outputFileLabel = new System.Windows.Forms.Label();
         this.datalogFileTB = new System.Windows.Forms.TextBox();
         this.browseOutputButton = new System.Windows.Forms.Button();
         this.closeButton = new System.Windows.Forms.Button();
         this.timeRemainingTimer = new System.Windows.Forms.Timer(this.components);
         this.datalogSize = new System.Windows.Forms.ComboBox();
         this.datalogSizeLabel = new System.Windows.Forms.Label();
         this.startOfDatalog = new System.Windows.Forms.TextBox();
         this.fromLabel = new System.Windows.Forms.Label();
         this.toLabel = new System.Windows.Forms.Label();
         this.endOfDatalog = new System.Windows.Forms.TextBox();
         this.factoryGroup = new System.Windows.Forms.GroupBox();
         this.tt = new System.Windows.Forms.ToolTip(this.components);
         this.tpfFileTB = new System.Windows.Forms.TextBox();
         this.convertButton = new System.Windows.Forms.Button();
         this.tpfResultsTB = new System.Windows.Forms.TextBox();
         this.factoryGroup.SuspendLayout();
         this.SuspendLayout();
         // 
         // portNumber
         // 
         this.portNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.portNumber.FormattingEnabled = true;
         this.portNumber.Location = new System.Drawing.Point(103, 44);
         this.portNumber.Name = "portNumber";
         this.portNumber.Size = new System.Drawing.Size(167, 21);
         this.portNumber.TabIndex = 3;
         // 
         // datalogResultsTB
         // 
         this.datalogResultsTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.datalogResultsTB.Location = new System.Drawing.Point(103, 108);
         this.datalogResultsTB.Name = "datalogResultsTB";
         this.datalogResultsTB.ReadOnly = true;
         this.datalogResultsTB.Size = new System.Drawing.Size(244, 20);
         this.datalogResultsTB.TabIndex = 8;
         this.datalogResultsTB.TabStop = false;
         // 
         // resultsLabel
         // 
         this.resultsLabel.AutoSize = true;
         this.resultsLabel.Location = new System.Drawing.Point(52, 111);
         this.resultsLabel.Name = "resultsLabel";
         this.resultsLabel.Size = new System.Drawing.Size(45, 13);
         this.resultsLabel.TabIndex = 7;
         this.resultsLabel.Text = "Results:";
         // 
         // portLabel
         // 
         this.portLabel.AutoSize = true;
         this.portLabel.Location = new System.Drawing.Point(68, 47);
         this.portLabel.Name = "portLabel";
         this.portLabel.Size = new System.Drawing.Size(29, 13);
         this.portLabel.TabIndex = 2;
         this.portLabel.Text = "Port:";
         // 
         // downloadButton
         // 
         this.downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.downloadButton.Location = new System.Drawing.Point(275, 257);
         this.downloadButton.Name = "downloadButton";
         this.downloadButton.Size = new System.Drawing.Size(72, 24);
         this.downloadButton.TabIndex = 10;
         this.downloadButton.Text = "&Download";
         this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
         // 
         // stopButton
         // 
         this.stopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.stopButton.Location = new System.Drawing.Point(275, 257);
         this.stopButton.Name = "stopButton";
         this.stopButton.Size = new System.Drawing.Size(72, 24);
         this.stopButton.TabIndex = 8;
         this.stopButton.Text = "&Stop";
         this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
         // 
         // downloadTypeLabel
         // 
         this.downloadTypeLabel.AutoSize = true;
         this.downloadTypeLabel.Location = new System.Drawing.Point(12, 15);
         this.downloadTypeLabel.Name = "downloadTypeLabel";
         this.downloadTypeLabel.Size = new System.Drawing.Size(85, 13);
         this.downloadTypeLabel.TabIndex = 0;
         this.downloadTypeLabel.Text = "Download Type:";
         // 
         // downloadTypeCB
         // 
         this.downloadTypeCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.downloadTypeCB.FormattingEnabled = true;
         this.downloadTypeCB.Location = new System.Drawing.Point(103, 12);
         this.downloadTypeCB.Name = "downloadTypeCB";
         this.downloadTypeCB.Size = new System.Drawing.Size(167, 21);
         this.downloadTypeCB.TabIndex = 1;
         this.downloadTypeCB.SelectedIndexChanged += new System.EventHandler(this.downloadTypeCB_SelectedIndexChanged);
         // 
         // helpButton
         // 
         this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.helpButton.Location = new System.Drawing.Point(12, 257);
         this.helpButton.Name = "helpButton";
         this.helpButton.Size = new System.Drawing.Size(72, 24);
         this.helpButton.TabIndex = 12;
         this.helpButton.Text = "&Help";
         this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
         // 
         // outputFileLabel
         // 
         this.outputFileLabel.AutoSize = true;
         this.outputFileLabel.Location = new System.Drawing.Point(28, 79);
         this.outputFileLabel.Name = "outputFileLabel";
         this.outputFileLabel.Size = new System.Drawing.Size(69, 13);
         this.outputFileLabel.TabIndex = 4;
         this.outputFileLabel.Text = "Save File As:";
         // 
         // datalogFileTB
         // 
         this.datalogFileTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.datalogFileTB.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
         this.datalogFileTB.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
         this.datalogFileTB.Location = new System.Drawing.Point(103, 76);
         this.datalogFileTB.Name = "datalogFileTB";
         this.datalogFileTB.Size = new System.Drawing.Size(244, 20);
         this.datalogFileTB.TabIndex = 5;
         this.tt.SetToolTip(this.datalogFileTB, "Specify the full file name (including the path) to save the downloaded file.");
         this.datalogFileTB.TextChanged += new System.EventHandler(this.datalogFileTB_TextChanged);
         // 
         // browseOutputButton
         // 
         this.browseOutputButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.browseOutputButton.Location = new System.Drawing.Point(353, 73);
         this.browseOutputButton.Name = "browseOutputButton";
         this.browseOutputButton.Size = new System.Drawing.Size(72, 24);
         this.browseOutputButton.TabIndex = 6;
         this.browseOutputButton.Text = "&Browse...";
         this.tt.SetToolTip(this.browseOutputButton, "Browse to select the file name and folder in which to save the downloaded file.");
         this.browseOutputButton.Click += new System.EventHandler(this.browseOutputButton_Click);
         // 
         // closeButton
         // 
         this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.closeButton.Location = new System.Drawing.Point(353, 257);
         this.closeButton.Name = "closeButton";
         this.closeButton.Size = new System.Drawing.Size(72, 24);
         this.closeButton.TabIndex = 11;
         this.closeButton.Text = "&Close";
         this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
         // 
         // timeRemainingTimer
         // 
         this.timeRemainingTimer.Interval = 1000;
         this.timeRemainingTimer.Tick += new System.EventHandler(this.timeRemainingTimer_Tick);
         // 
         // datalogSize
         // 
         this.datalogSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.datalogSize.FormattingEnabled = true;
         this.datalogSize.Location = new System.Drawing.Point(91, 19);
         this.datalogSize.Name = "datalogSize";
         this.datalogSize.Size = new System.Drawing.Size(111, 21);
         this.datalogSize.TabIndex = 1;
         this.datalogSize.SelectionChangeCommitted += new System.EventHandler(this.datalogSize_SelectionChangeCommitted);
         // 
         // datalogSizeLabel
         // 
         this.datalogSizeLabel.AutoSize = true;
         this.datalogSizeLabel.Location = new System.Drawing.Point(55, 22);
         this.datalogSizeLabel.Name = "datalogSizeLabel";
         this.datalogSizeLabel.Size = new System.Drawing.Size(30, 13);
         this.datalogSizeLabel.TabIndex = 0;
         this.datalogSizeLabel.Text = "Size:";
         // 
         // startOfDatalog
         // 
         this.startOfDatalog.Location = new System.Drawing.Point(91, 51);
         this.startOfDatalog.Name = "startOfDatalog";
         this.startOfDatalog.Size = new System.Drawing.Size(72, 20);
         this.startOfDatalog.TabIndex = 3;
         this.startOfDatalog.TextChanged += new System.EventHandler(this.startOfDatalog_TextChanged);
         // 
         // fromLabel
         // 
         this.fromLabel.AutoSize = true;
         this.fromLabel.Location = new System.Drawing.Point(52, 54);
         this.fromLabel.Name = "fromLabel";
         this.fromLabel.Size = new System.Drawing.Size(33, 13);
         this.fromLabel.TabIndex = 2;
         this.fromLabel.Text = "From:";
         // 
         // toLabel
         // 
         this.toLabel.AutoSize = true;
         this.toLabel.Location = new System.Drawing.Point(62, 85);
         this.toLabel.Name = "toLabel";
         this.toLabel.Size = new System.Drawing.Size(23, 13);
         this.toLabel.TabIndex = 4;
         this.toLabel.Text = "To:";
         // 
         // endOfDatalog
         // 
         this.endOfDatalog.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
         this.endOfDatalog.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
         this.endOfDatalog.Location = new System.Drawing.Point(91, 82);
         this.endOfDatalog.Name = "endOfDatalog";
         this.endOfDatalog.Size = new System.Drawing.Size(72, 20);
         this.endOfDatalog.TabIndex = 5;
         this.endOfDatalog.TextChanged += new System.EventHandler(this.endOfDatalog_TextChanged);
         // 
         // factoryGroup
         // 
         this.factoryGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.factoryGroup.Controls.Add(this.datalogSize);
         this.factoryGroup.Controls.Add(this.fromLabel);
         this.factoryGroup.Controls.Add(this.toLabel);
         this.factoryGroup.Controls.Add(this.datalogSizeLabel);
         this.factoryGroup.Controls.Add(this.endOfDatalog);
         this.factoryGroup.Controls.Add(this.startOfDatalog);
         this.factoryGroup.Location = new System.Drawing.Point(12, 136);
         this.factoryGroup.Name = "factoryGroup";
         this.factoryGroup.Size = new System.Drawing.Size(413, 112);
         this.factoryGroup.TabIndex = 9;
         this.factoryGroup.TabStop = false;
         this.factoryGroup.Text = "Factory Download";
         // 
         // tpfFileTB
         // 
         this.tpfFileTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.tpfFileTB.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
         this.tpfFileTB.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
         this.tpfFileTB.Location = new System.Drawing.Point(103, 76);
         this.tpfFileTB.Name = "tpfFileTB";
         this.tpfFileTB.Size = new System.Drawing.Size(244, 20);
         this.tpfFileTB.TabIndex = 15;
         this.tt.SetToolTip(this.tpfFileTB, "Specify the full file name (including the path) to save the downloaded file.");
         this.tpfFileTB.TextChanged += new System.EventHandler(this.tpfFileTB_TextChanged);
         // 
         // convertButton
         // 
         this.convertButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.convertButton.Location = new System.Drawing.Point(353, 106);
         this.convertButton.Name = "convertButton";
         this.convertButton.Size = new System.Drawing.Size(72, 24);
         this.convertButton.TabIndex = 13;
         this.convertButton.Text = "Convert";
         this.tt.SetToolTip(this.convertButton, "Convert the downloaded datalog file");
         this.convertButton.Click += new System.EventHandler(this.convertButton_Click);
         // 
         // tpfResultsTB
         // 
         this.tpfResultsTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.tpfResultsTB.Location = new System.Drawing.Point(103, 108);
         this.tpfResultsTB.Name = "tpfResultsTB";
         this.tpfResultsTB.ReadOnly = true;
         this.tpfResultsTB.Size = new System.Drawing.Size(322, 20);
         this.tpfResultsTB.TabIndex = 14;
         this.tpfResultsTB.TabStop = false;
         // 
         // DownloadFromUnit
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(437, 291);
         this.Controls.Add(this.tpfFileTB);
         this.Controls.Add(this.convertButton);
         this.Controls.Add(this.factoryGroup);
         this.Controls.Add(this.closeButton);
         this.Controls.Add(this.outputFileLabel);
         this.Controls.Add(this.datalogFileTB);
         this.Controls.Add(this.helpButton);
         this.Controls.Add(this.downloadTypeCB);
         this.Controls.Add(this.downloadTypeLabel);
         this.Controls.Add(this.portLabel);
         this.Controls.Add(this.resultsLabel);
         this.Controls.Add(this.portNumber);
         this.Controls.Add(this.downloadButton);
         this.Controls.Add(this.stopButton);
         this.Controls.Add(this.browseOutputButton);
         this.Controls.Add(this.datalogResultsTB);
         this.Controls.Add(this.tpfResultsTB);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.Name = "DownloadFromUnit";
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
         this.Text = "Download From Unit";
         this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DownloadFromUnit_HelpRequested);
         this.factoryGroup.ResumeLayout(false);
         this.factoryGroup.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion Windows Form Designer generated code
   }
}
