/*
 * Drives two tabs of the main form. On the live uplink tab it shows one selected message, taken
 * either from all units or from one CTN's list, in text boxes, ten status icons and two data list
 * views. From there it also builds the per-CTN lists for a CSV report and runs the generator,
 * while liveUplinkReportGenerator stays non-null and keeps the report button disabled until
 * HandleReportCompleted clears it. On the Globalstar tab it owner-draws the unit list, with a
 * tri-state check box in the header and flag icons in one column. It also keeps check state in
 * step with gsDataManager and turns header clicks into sort changes. MouseMove, header painting
 * and a timer share newGsLVLastHoverPos to show hover tooltips once the pointer settles.
 */
using System ;
using System.Collections.Generic ;
using System.Drawing ;
using System.Drawing.Imaging ;
using System.Globalization ;
using System.IO ;
using System.Text ;
using System.Windows.Forms ;
using System.Windows.Forms.VisualStyles ;

using Zennetia.Windows ;
using Zennetia.Tdc.Reports ;

namespace Zennetia.Tdc
{
   public partial class MainForm : Form
   {
      #region Live Uplink
      // Method to fill in a message's info in the grid view and details group box.
      // It changes all of the displayed info, including the transmitter statuses in the 'Details' group box and the page/recent listviews.
      private void UpdateDisplayedMessage() {
         // selectedMessage is 1-based, and a value of 0 means no message is selected; a value N
         // shows messages[N-1].
         int index = (int)selectedMessage.Value;
         // Both views are emptied of columns and rows before any rebuild, because the set of
         // columns differs from message to message.
         pageDataView.Clear();
         recentDataView.Clear();

         List<LiveUplinkMessage> messages;
         if (liveUplinkSelectedCtn == LIVEUPLINK_ALL_UNITS)
            messages = liveUplinkAllMessages;
         else
            messages = liveUplinkCtnToMessages[liveUplinkSelectedCtn];

         if (index == 0) {
            // The maximum was set to zero.  Clear the form.
            rawByteTB.Text = string.Empty;
            receiveTime.Text = string.Empty;
            // Passing null values makes UpdateStatusFields blank all ten icons and their tooltips.
            UpdateStatusFields(null, null, 0);
            powerLevelTB.Text = string.Empty;
            powerLevelTB.Visible = false;
            dataViewSplitter.Panel1Collapsed = true;
            // Resetting to None means the next message that carries data will differ from this
            // state, so the splitter layout is recomputed then.
            liveUplinkDisplayedDataType = LiveUplinkDisplayedDataType.None;
         }
         else {
            // Example: a selector value of 1 becomes index 0, the first message in the chosen
            // list.
            index--;  // The total message count is 1 more than the last index because the record selected value is indexed at 1 instead of 0.
            // The previous combination is kept so the splitter is only re-laid out when the kind
            // of data shown actually changes.
            LiveUplinkDisplayedDataType dataTypePrev = liveUplinkDisplayedDataType;

            LiveUplinkMessage msg = messages[index];
            // Raw message gets special processing that won't apply to any other fields.
            rawByteTB.Text = msg.RawMessage;
            ctnTB.Text = msg.Ctn;
            argosId.Text = msg.DecimalId;
            // The comment probably needs to be reformatted to fit on one line, so do that now.
            commentTB.Text = ShellHelper.CompactString(AppSettings.TransmitterComments[msg.Ctn], commentTB);
            receiveTime.Text = msg.ReceiveTime;
            UpdateStatusFields(msg.StatusTypes, msg.StatusValues, msg.StatusCount);
            powerLevelTB.Text = msg.PowerLevel;
            // An empty power level hides the box instead of showing a blank field.
            powerLevelTB.Visible = msg.PowerLevel.Length > 0;

            // We'll update the data grids in lieu of having a dedicated function for each listview.
            liveUplinkDisplayedDataType = LiveUplinkDisplayedDataType.None;
            // Each column enum is mapped to a prebuilt column header through the lookup table.
            // Each string array becomes one row: its first element is the item text and the rest
            // are subitems.
            if (msg.PageColHeaders.Count > 0) {
               liveUplinkDisplayedDataType |= LiveUplinkDisplayedDataType.Page;
               foreach (LiveUplinkDataColumns col in msg.PageColHeaders) {
                  pageDataView.Columns.Add(liveUplinkDataColumnEnumToPageColumn[col]);
               }
               foreach (string[] row in msg.PageRows) {
                  pageDataView.Items.Add(new ListViewItem(row));
               }
            }

            // Recent data is shown if it has headers and either has rows or there is no page data.
            // Example: page headers plus recent headers with zero rows shows only Page. No page
            // headers plus recent headers with zero rows still shows an empty Recent view.
            if (msg.RecentColHeaders.Count > 0 && (msg.RecentRows.Count > 0 || msg.PageColHeaders.Count == 0)) {
               liveUplinkDisplayedDataType |= LiveUplinkDisplayedDataType.Recent;
               foreach (LiveUplinkDataColumns col in msg.RecentColHeaders) {
                  recentDataView.Columns.Add(liveUplinkDataColumnEnumToRecentColumn[col]);
               }
               foreach (string[] row in msg.RecentRows) {
                  recentDataView.Items.Add(new ListViewItem(row));
               }
            }

            // Collapsing one panel of a SplitContainer uncollapses the other, so each single-kind
            // case only sets one flag. For Page and None the first panel is collapsed, and for
            // Recent the second.
            if (liveUplinkDisplayedDataType != dataTypePrev) {
               // The data changed panels, so we need to update the 'Page' and 'Recent' data display.
               switch (liveUplinkDisplayedDataType) {
                  // Any value without a case leaves the splitter as it was.
                  default:
                     break;
                  case LiveUplinkDisplayedDataType.None:
                  case LiveUplinkDisplayedDataType.Page:
                     dataViewSplitter.Panel1Collapsed = true;
                     break;
                  case LiveUplinkDisplayedDataType.Recent:
                     dataViewSplitter.Panel2Collapsed = true;
                     break;
                  case LiveUplinkDisplayedDataType.Both:
                     dataViewSplitter.Panel1Collapsed = false;
                     dataViewSplitter.Panel2Collapsed = false;
                     break;
               }
            }
         }
      }

      // This  method will update the status icons and tooltips based on a list of StatusTypes and StatusValues, and hide them if not needed.
      private void UpdateStatusFields(LiveUplinkStatusTypes[] statusTypes, string[] statusValues, int statusCount) {
         // The icons are the ten controls statusIcon0 to statusIcon9 in messageGroup. Slots below
         // statusCount are filled from the two arrays and the rest are blanked. statusCount must
         // not exceed 10 or the array lengths.
         PictureBoxWithText pbox;
         // Only statusValues is tested for null; statusTypes is not read in this branch.
         if (statusValues == null)  {
            // There is no current message to report.  Just clear out all the icons.
            for (int iStatus = 0; iStatus < 10; iStatus++) {
               // First get the applicable control from the 'Details' GroupBox.  We're assuming here that the PictureBoxWithText controls follow exactly
               // this same naming convention since there are 10 of them.
               pbox = messageGroup.Controls[string.Format(CultureInfo.InvariantCulture, "statusIcon{0}", iStatus)] as PictureBoxWithText;
               pbox.Text = string.Empty;
               tt.SetToolTip(pbox, string.Empty);
               pbox.Image = null;
            }
            return;
         }
         // Handle status's that should get icons.
         for (int iStatus = 0; iStatus < statusCount; iStatus++) {
            // First get the applicable control from the 'Details' GroupBox.
            pbox = messageGroup.Controls[string.Format(CultureInfo.InvariantCulture, "statusIcon{0}", iStatus)] as PictureBoxWithText;
            pbox.Text = string.Empty;

            // Error entries pick their image from the message text: "CRC Error" uses the type's
            // "1" bitmap and any other error text uses the "0" bitmap. The tooltip is the error
            // text itself, and continue skips the on/off handling below.
            if (statusTypes[iStatus] == LiveUplinkStatusTypes.Error) {
               // The message can be an error message
               if (statusValues[iStatus] == "CRC Error") {
                  pbox.Image = liveUplinkStatusTypeToBitmap1[statusTypes[iStatus]];
               }
               else {
                  pbox.Image = liveUplinkStatusTypeToBitmap0[statusTypes[iStatus]];
               }
               tt.SetToolTip(pbox, statusValues[iStatus]);
               continue;
            }

            // Only the exact string "1" counts as on; "0", an empty string or any other text
            // counts as off.
            bool statusOn = statusValues[iStatus] == "1";

            // A status type with no case here keeps whatever tooltip the icon had before; only its
            // image is updated below.
            switch (statusTypes[iStatus]) {
               case LiveUplinkStatusTypes.DigitalInput1:
                  tt.SetToolTip(pbox, statusOn ? "Digital Input #1 is high (switch is open)." : "Digital Input #1 is low (switch is closed/grounded).");
                  break;
               case LiveUplinkStatusTypes.DigitalInput2:
                  tt.SetToolTip(pbox, statusOn ? "Digital Input #2 is high (switch is open)." : "Digital Input #2 is low (switch is closed/grounded).");
                  break;
               case LiveUplinkStatusTypes.DigitalInput3:
                  tt.SetToolTip(pbox, statusOn ? "Digital Input #3 is high (switch is open)." : "Digital Input #3 is low (switch is closed/grounded).");
                  break;
               case LiveUplinkStatusTypes.DigitalInput4:
                  tt.SetToolTip(pbox, statusOn ? "Digital Input #4 is high (switch is open)." : "Digital Input #4 is low (switch is closed/grounded).");
                  break;
               case LiveUplinkStatusTypes.LowVoltage:
                  tt.SetToolTip(pbox, string.Format(CultureInfo.InvariantCulture, "Voltage is {0}.", statusOn ? "low" : "normal"));
                  break;
               case LiveUplinkStatusTypes.Mortality:
                  tt.SetToolTip(pbox, string.Format(CultureInfo.InvariantCulture, "Mortality is {0}detected.", statusOn ? string.Empty : "not "));
                  break;
               case LiveUplinkStatusTypes.MotionDetectedFlag:
                  tt.SetToolTip(pbox, string.Format(CultureInfo.InvariantCulture, "Motion is {0}detected.", statusOn ? string.Empty : "not "));
                  break;
               case LiveUplinkStatusTypes.DataloggerMessageFlag:
                  tt.SetToolTip(pbox, string.Format(CultureInfo.InvariantCulture, "Message is {0}a datalogger transmission.", statusOn ? string.Empty : "not "));
                  break;
               case LiveUplinkStatusTypes.SaltwaterFailsafe:
                  tt.SetToolTip(pbox, statusOn ? "Saltwater failsafe detected.  The saltwater sensor may be blocked." : "Saltwater sensor is functioning properly.");
                  break;
               case LiveUplinkStatusTypes.PredeploymentFlag:
                  // The predeployment tooltip is the same whether the flag is on or off; only the
                  // icon image differs.
                  tt.SetToolTip(pbox, "Predeployment mode.");
                  break;
            }
            // Both bitmap tables must hold an entry for every status type that can appear, keyed
            // by type.
            if (statusOn) {
               pbox.Image = liveUplinkStatusTypeToBitmap1[statusTypes[iStatus]];
            }
            else {
               pbox.Image = liveUplinkStatusTypeToBitmap0[statusTypes[iStatus]];
            }
         }
         // Hide unused ones.
         for (int iStatus = statusCount; iStatus < 10; iStatus++) {
            // First get the applicable control from the 'Details' GroupBox.
            pbox = messageGroup.Controls[string.Format(CultureInfo.InvariantCulture, "statusIcon{0}", iStatus)] as PictureBoxWithText;
            pbox.Text = string.Empty;
            tt.SetToolTip(pbox, string.Empty);
            pbox.Image = null;
         }
      }

      // Update the displayed message upon the index being changed.
      private void selectedMessage_ValueChanged(object sender, EventArgs e) {
         // This also runs when the value is set from code, for example when the selector's range
         // changes.
         UpdateDisplayedMessage();
      }

      private void OnLoadLiveUplink() {
         // We'll use the local DataView control to help size the raw messags data in the textbox.
         rawByteTB.MaximumSize = new Size(TextRenderer.MeasureText(rawOffset.Text, rawByteTB.Font, rawByteTB.Size, TextFormatFlags.TextBoxControl | TextFormatFlags.LeftAndRightPadding).Width, 32767);
         SetRawByteTBWidth();
         // We'll want to recalculated the DSC as well and trim it to fit the same requirements.
         commentTB.SizeChanged += new EventHandler(commentTB_SizeChanged);
      }

      private void commentTB_SizeChanged(object sender, EventArgs e) {
         SetRawByteTBWidth();
         // An empty CTN box means no message has filled the details yet, so there is no comment to
         // look up.
         if (ctnTB.Text.Length > 0) {
            // We need to redo the comment format.
            commentTB.Text = ShellHelper.CompactString(AppSettings.TransmitterComments[ctnTB.Text], commentTB);
         }
      }

      private void SetRawByteTBWidth() {
         // Shrinks or grows the raw box so its right edge lines up with the comment box. Example:
         // width 300, raw right edge 420 and comment right edge 400 give a width of 280; the
         // MaximumSize set on load still caps the result.
         rawByteTB.Width = rawByteTB.Width - (rawByteTB.Right - commentTB.Right);
      }

      private void messageCount_TextChanged(object sender, EventArgs e) {
         // Enable or disable the generate report button.
         EnableDisableGenerateReportButton();
      }

      private void EnableDisableGenerateReportButton() {
         // The button is usable only while no report is running, some messages exist, and either
         // all units are selected or the selected CTN has at least one message.
         generateReportButton.Enabled =
            liveUplinkReportGenerator == null &&
            liveUplinkTotalMessageCount > 0 &&
            (liveUplinkSelectedCtn == LIVEUPLINK_ALL_UNITS || liveUplinkCtnToMessageCount[liveUplinkSelectedCtn] > 0);
      }

      // This method will take all the information that was put into liveUplinkCtnToMessages, and produce a report.
      private void generateReportButton_Click(object sender, EventArgs e) {
         // Ignore the leftover event from disabling the button.
         if (liveUplinkReportGenerator != null || liveUplinkTotalMessageCount == 0)
            return;

         // A single selected CTN with no messages has nothing to report.
         if (liveUplinkSelectedCtn != LIVEUPLINK_ALL_UNITS && liveUplinkCtnToMessageCount[liveUplinkSelectedCtn] == 0)
            return;

         // Cancelling the folder prompt aborts the report before any generator is created.
         if (!ConfirmReportDestination())
            return;

         // The four selected* lists are handed to the constructor empty and filled afterwards,
         // before Start is called. They run in parallel: entry i of each belongs to the same CTN,
         // and an unauthorized CTN is added to none of them, so the lists stay aligned.
         List<string> modelsToCheck = new List<string>();
         List<LiveUplinkMessage[]> selectedMessagesForEachCtn = new List<LiveUplinkMessage[]>();
         List<string> selectedCommentsForEachCtn = new List<string>();
         List<string> selectedScalesForEachCtn = new List<string>();
         List<PttParameters> selectedPttParamsForEachCtn = new List<PttParameters>();

         // Create the CSV report generator.
         liveUplinkReportGenerator = new LiveUplinkCSVReportGenerator(
            selectedMessagesForEachCtn,
            selectedCommentsForEachCtn,
            selectedScalesForEachCtn,
            selectedPttParamsForEachCtn,
            AppSettings.ReportDestDir,
            AppSettings.GpsDirectionFormat,
            AppSettings.GpsUTMDatumType,
            AppSettings.ReportFormat,
            AppSettings.RepeatUnitId,
            AppSettings.ShowSeparateTimeColumns,
            AppSettings.ShowGoogleEarthLocationNames,
            AppSettings.DiscardCondensedErrors,
            AppSettings.LimitRows65K,
            AppSettings.ReportFileMode,
            Authorization.IsFactoryUser);
         // The generator is now non-null, so this disables the button and blocks a second report
         // until HandleReportCompleted runs.
         EnableDisableGenerateReportButton();

         if (liveUplinkSelectedCtn == LIVEUPLINK_ALL_UNITS) {
            // Get all CTN's parsed in this session.
            foreach (string ctn in liveUplinkCtnToMessages.Keys) {
               // CTNs seen this session but with no counted messages are skipped silently.
               if (liveUplinkCtnToMessageCount[ctn] == 0)
                  continue;

               // Authorization is checked against each CTN's product model; refused CTNs are only
               // collected for the notice shown after Start.
               if (!Authorization.IsAuthorized(liveUplinkCtnToProductModel[ctn])) {
                  modelsToCheck.Add(ctn);
                  continue;
               }

               // ToArray takes a snapshot of the CTN's messages as they stand at this moment.
               selectedMessagesForEachCtn.Add(liveUplinkCtnToMessages[ctn].ToArray());
               selectedCommentsForEachCtn.Add(AppSettings.TransmitterComments[ctn]);
               selectedScalesForEachCtn.Add(liveUplinkCtnToResolutionAndRange[ctn]);
               // The PttParameters came from the uplink message list.  Some of those parameters may cause it to be not found in the database, but we want to keep around the original ones anyway for just this session.
               selectedPttParamsForEachCtn.Add(AppSettings.AllPttParameters.RetrieveActive(TxParametersType.Argos, ctn));
            }
         }
         else {
            // Just load the one CTN.
            if (!Authorization.IsAuthorized(liveUplinkCtnToProductModel[liveUplinkSelectedCtn])) {
               modelsToCheck.Add(liveUplinkSelectedCtn);
            }
            else {
               selectedMessagesForEachCtn.Add(liveUplinkCtnToMessages[liveUplinkSelectedCtn].ToArray());
               selectedCommentsForEachCtn.Add(AppSettings.TransmitterComments[liveUplinkSelectedCtn]);
               selectedScalesForEachCtn.Add(liveUplinkCtnToResolutionAndRange[liveUplinkSelectedCtn]);
               // The PttParameters came from the uplink message list.  Some of those parameters may cause it to be not found in the database, but we want to keep around the original ones anyway for just this session.
               selectedPttParamsForEachCtn.Add(AppSettings.AllPttParameters.RetrieveActive(TxParametersType.Argos, liveUplinkSelectedCtn));
            }
         }

         // Start the report generation.
         if (AppSettings.ReportFileMode == 0) {
            liveUplinkReportGenerator.HandleWrongDataSourceAppendError = HandleWrongDataSourceAppendError;
            liveUplinkReportGenerator.HandleGenericAppendError = HandleGenericAppendError;
            liveUplinkReportGenerator.HandleAppendReadError = HandleAppendReadError;
         }
         liveUplinkReportGenerator.HandleSpyglassError = HandleSpyglassError;
         liveUplinkReportGenerator.ReportFailDelegate = HandleReportFailure;
         liveUplinkReportGenerator.ReportCompleted = HandleReportCompleted;
         // Start runs even when every CTN was refused and the lists are empty; the authorization
         // notice is shown after it has begun.
         liveUplinkReportGenerator.Start(this);
         if (modelsToCheck.Count > 0) {
            // There were some units in this batch that we cannot report on.
            StringBuilder sb = new StringBuilder(1000);
            // {0} inserts line breaks and {1} adds a plural "s". Example: two refused CTNs give
            // "...following units:" with each CTN on its own line.
            sb.AppendFormat(CultureInfo.InvariantCulture, "You do not have the proper authorization code{0}to generate reports for the following unit{1}:{0}", Environment.NewLine, modelsToCheck.Count > 1 ? "s" : "");
            foreach (string ctn in modelsToCheck) {
               sb.AppendLine();
               sb.Append(ctn);
            }
            MessageBox.Show(this, sb.ToString(), "Zennetia Data Converter - Unauthorized Model", MessageBoxButtons.OK, MessageBoxIcon.Information);
            sb.Length = 0;
         }
      }

      /// <summary>Makes sure there is a report folder before reports are written.</summary>
      private bool ConfirmReportDestination() {
         bool validReportDestination = true;

         // A stored path that is empty or no longer exists triggers the prompt, which opens at the
         // user's personal documents folder.
         if (AppSettings.ReportDestDir.Length == 0 || !Directory.Exists(AppSettings.ReportDestDir)) {
            // There is no stored destination directory, or it was not valid.  We'll ask the user if it is okay to set to the default location.
            const string folderPrompt = "Select the folder where TDC should store the report files that contain your converted data.";

            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog()) {
               folderDialog.ShowNewFolderButton = true;
               folderDialog.Description = folderPrompt;
               folderDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
               if (folderDialog.ShowDialog() == DialogResult.OK) {
                  // The chosen folder is saved in AppSettings.ReportDestDir, so later reports skip
                  // the prompt while the folder still exists.
                  AppSettings.ReportDestDir = folderDialog.SelectedPath;
               }
               else {
                  validReportDestination = false;
               }
            }
         }

         return validReportDestination;
      }

      //This method is called on the main thread and will take the files created by the report generator thread and add them to the ListView object.
      private void HandleReportCompleted(GeneratedFile[][] reportFilesForSelectedTransmitters) {

         // Append errors collected during generation are reported before the viewer opens.
         DisplayAllAppendErrors();

         // Open report viewer.
         if (reportFilesForSelectedTransmitters.Length != 0)
            ViewUplinkReportsForm.ShowDialog(this, reportFilesForSelectedTransmitters, OnGeneratedFileClicked);

         // Dispose of the Converter.
         liveUplinkReportGenerator.Dispose();
         // The field must be null before the next call, because EnableDisableGenerateReportButton
         // only re-enables the button when no generator exists.
         liveUplinkReportGenerator = null;

         // Enable/disable buttons.
         EnableDisableGenerateReportButton();
      }
      #endregion

      #region New Globalstar
      // For initializing the new Globalstar tab.
      private void InitGlobalstarDataManager() {
         // The sorter delegate is assigned before the data manager is created, and the manager is
         // given RefreshGlobalstarInfo as its callback.
         globalstarSorter = SortGlobalstarTxSummary;
         gsDataManager = new GlobalstarDataManager(this, RefreshGlobalstarInfo);
         // new gs tab initialization
         if (gsDataManager.Username.Length == 0) {
            newGsDownloadAccount.Text = "Click Here to Configure";
            newGsReportLabel.Enabled = false;
            newGsReportData.Enabled = false;
            newGsSyncStatus.Text = string.Empty;
            newGsSyncStatus.Enabled = false;
            newGsSyncButton.Enabled = false;
            newGsSyncAutoCheck.Enabled = false;
         }
         else {
            newGsDownloadAccount.Text = gsDataManager.Username;
            newGsReportLabel.Enabled = true;
            newGsReportData.Enabled = true;
            newGsSyncStatus.Text = string.Empty;
            newGsSyncStatus.Enabled = true;
            newGsSyncButton.Enabled = true;
            newGsSyncAutoCheck.Enabled = true;
         }
         // The list is refreshed once at start-up whether or not an account is configured.
         RefreshGlobalstarInfo();
      }

      private void newGsReportData_SelectedIndexChanged(object sender, EventArgs e) {
         // Index 1 shows the last-report label, 2 shows the day count, and 3 shows the start and
         // end dates. Index 0 or any other index hides all of them.
         newGsLastReportLabel.Visible = newGsReportData.SelectedIndex == 1;
         newGsDayLabel.Visible = newGsReportData.SelectedIndex == 2;
         newGsDayUpDown.Visible = newGsReportData.SelectedIndex == 2;
         newGsStartLabel.Visible = newGsReportData.SelectedIndex == 3;
         newGsStartDate.Visible = newGsReportData.SelectedIndex == 3;
         newGsEndLabel.Visible = newGsReportData.SelectedIndex == 3;
         newGsEndDate.Visible = newGsReportData.SelectedIndex == 3;
      }

      /// <summary>
      /// Column 0 shows a check box that reflects every item. Its bounds are stored so ItemChecked
      /// and ColumnClick can repaint just that area. Other columns use default drawing.
      /// </summary>
      private void newGsLV_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e) {
         if (e.ColumnIndex == 0) {
            // implements a control check box at header col 0, handles selection by clicking the header
            newGsLVCheckHeaderRect = e.Bounds;
            e.DrawBackground();
            CheckBoxState state = CheckBoxState.UncheckedDisabled;
            bool sawChecked = false, sawUnchecked = false;
            // The scan stops as soon as both states have been seen. Example: three items with one
            // checked gives Mixed. An empty list sees neither state and stays UncheckedDisabled.
            for (int i = 0; i < newGsLV.Items.Count && !(sawChecked && sawUnchecked); ++i) {
               if (newGsLV.Items[i].Checked) sawChecked = true;
               else sawUnchecked = true;
            }
            if (sawChecked && sawUnchecked) state = CheckBoxState.MixedNormal;
            else if (sawChecked) state = CheckBoxState.CheckedNormal;
            else if (sawUnchecked) state = CheckBoxState.UncheckedNormal;
            // The check box is drawn 4 pixels in from the header cell's top-left corner.
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.Bounds.Left + 4, e.Bounds.Top + 4), state);
         }
         else e.DrawDefault = true;
         // This puts the tooltip information with the header.  It can't be done with SubItemMouseMove (which is where the tooltip normally goes)
         // because the header doesn't count as one of the SubItems.  So we need to trick it into showing the tooltip for the nearest un-hidden SubItem.
         Point p = newGsLV.PointToClient(Control.MousePosition);
         // Movement within the system hover rectangle is ignored, so small jitter neither restarts
         // the timer nor clears the tooltip.
         if (Math.Abs(p.X - newGsLVLastHoverPos.X) > SystemInformation.MouseHoverSize.Width || Math.Abs(p.Y - newGsLVLastHoverPos.Y) > SystemInformation.MouseHoverSize.Height) {
            newGsLVLastHoverPos = p;
            newGsLVToolTipTimer.Stop();
            tt.SetToolTip(newGsLV, string.Empty);
            ListViewHitTestInfo hit = newGsLV.HitTest(p.X, p.Y);
            // Over a cell the timer starts; newGsLVToolTipTimer_Tick later decides the text.
            if (hit != null && hit.Item != null && hit.SubItem != null) {
               newGsLVToolTipTimer.Start();
            }
            else if (newGsLV.TopItem != null) {
               // A pointer above the first visible row is in the header. Hit-testing at the top
               // row's Y with the same X finds the column under it.
               if (newGsLV.TopItem.Bounds.Top > p.Y) {
                  hit = newGsLV.HitTest(p.X, newGsLV.TopItem.Bounds.Top);
                  if (hit != null && hit.Item != null && hit.SubItem != null) {
                     newGsLVToolTipTimer.Start();
                  }
               }
            }
         }
      }

      /// <summary>
      /// The whole row's background and focus rectangle are drawn here, and each cell's content is
      /// left to newGsLV_DrawSubItem.
      /// </summary>
      private void newGsLV_DrawItem(object sender, DrawListViewItemEventArgs e) {
         // We'll mess with the default DrawSubItem, so don't draw the background here
         e.DrawBackground();
         e.DrawFocusRectangle();
      }

      private void newGsLV_DrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
         // when called by the .DrawIem event, DrawBackground defaults to false, and also needs a full bounding box
         if (headerFlags == null || e.ColumnIndex != headerFlags.Index || liveUplinkStatusTypeToBitmap1 == null)
            e.DrawDefault = true;
         else {
            e.DrawBackground();

            int boundHeight = e.Bounds.Height;
            // The icon size comes from the low-voltage bitmap, shrunk to leave at least one pixel
            // above and below. Example: a 16-pixel icon in a 16-pixel row becomes 14 with a margin
            // of 1.
            int iconHeight = liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.LowVoltage].Height;
            if (iconHeight > (boundHeight - 2))
               iconHeight = boundHeight - 2;
            int margin = (boundHeight - iconHeight) / 2;
            Rectangle src = new Rectangle(e.Bounds.X + margin, e.Bounds.Y + margin, iconHeight, iconHeight);
            GlobalstarDataManager.GlobalstarTxSummary sm = e.Item.Tag as GlobalstarDataManager.GlobalstarTxSummary;
            // The first slot shows mortality in preference to a triggered trap. Only a flag value
            // of 1 draws an icon; 0 and -1 draw nothing.
            if (sm != null && sm.MortalityFlag == 1) e.Graphics.DrawImage(liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.Mortality], src);
            else if (sm != null && sm.TrapTriggeredFlag == 1) e.Graphics.DrawImage(liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.TrapTriggeredFlag], src);
            // The next slot starts one icon plus four margins to the right. Example: a 16-pixel
            // icon with margin 1 moves 20 pixels.
            src.Offset(iconHeight + margin * 4, 0);
            if (sm != null && sm.LowVoltageFlag == 1) e.Graphics.DrawImage(liveUplinkStatusTypeToBitmap1[LiveUplinkStatusTypes.LowVoltage], src);
            src.Offset(iconHeight + margin * 4, 0);
         }
      }

      private void newGsLV_ItemChecked(object sender, ItemCheckedEventArgs e) {
         if (e != null && e.Item != null) {
            GlobalstarDataManager.GlobalstarTxSummary sm = e.Item.Tag as GlobalstarDataManager.GlobalstarTxSummary;
            // The new check state is stored in the data manager, keyed by the unit's ESN.
            if (sm != null) gsDataManager.UpdateEsnCheck(sm.Esn, e.Item.Checked);
         }
         bool hasOne = false;
         if (newGsLV != null && headerLocation != null) {
            // The current-location option is enabled only if at least one checked unit has a
            // non-empty location cell.
            for (int i = 0; i < newGsLV.CheckedItems.Count && !hasOne; ++i) {
               if (newGsLV.CheckedItems[i].SubItems[headerLocation.Index].Text.Length > 0) hasOne = true;
            }
         }
         // Repainting the header box area lets the tri-state check box reflect the new mix of
         // checked items.
         newGsLV.Invalidate(newGsLVCheckHeaderRect, true);
         newGsCurrentLocationSelected.Enabled = hasOne;
         EnableDisableConvertButton();
      }

      private void newGsLV_ItemCheck(object sender, ItemCheckEventArgs e) {
         // ItemCheck fires before the change takes effect, so putting back the current value
         // freezes every check box while a conversion runs.
         if (gsDataManager.BusyConverting)
            e.NewValue = e.CurrentValue;
      }

      private void newGsLV_ColumnClick(object sender, ColumnClickEventArgs e) {
         // Header clicks are ignored while converting or before the check and fix-time columns
         // exist.
         if (gsDataManager == null || gsDataManager.BusyConverting || headerCheck == null || headerFixTime == null) {
            return;
         }
         if (e.Column == headerCheck.Index) {
            // at this threshold this click means select all (if some, or none, deselected all, else deselect all)
            bool allSelected = false;
            for (int i = 0; i < newGsLV.Items.Count && !allSelected; ++i) {
               if (!newGsLV.Items[i].Checked) allSelected = true;
            }
            for (int i = 0; i < newGsLV.Items.Count; ++i) {
               newGsLV.Items[i].Checked = allSelected;
            }
            gsDataManager.UpdateAllCheck(allSelected);
            newGsLV.Invalidate(newGsLVCheckHeaderRect, true);
            // The current-location option is enabled only when everything was just checked and the
            // all-units option is itself enabled.
            newGsCurrentLocationSelected.Enabled = allSelected && newGsCurrentLocationAll.Enabled;
            EnableDisableConvertButton();
         }
         else if (e.Column > headerCheck.Index && e.Column <= headerFixTime.Index) {
            // The old sort column loses its three-character arrow; both arrows have that length,
            // so either one is removed. The clicked column gains ▽ only if it was already sorted
            // ascending, otherwise △. Example: column 2 ascending, then clicking column 3, strips
            // column 2 and marks column 3 ascending.
            for (int i = 1; i < newGsLV.Columns.Count; ++i) {
               if (i == newGsLVSortColumn || i == e.Column) {
                  string s = newGsLV.Columns[i].Text;
                  if (i == newGsLVSortColumn) {
                     s = s.Substring(0, s.Length - "  △".Length);
                  }
                  if (i == e.Column) {
                     if (newGsLVSortAscending && i == newGsLVSortColumn) {
                        s += "  ▽";
                        newGsLVSortAscending = false;
                     }
                     else {
                        s += "  △";
                        newGsLVSortAscending = true;
                     }
                  }
                  newGsLV.Columns[i].Text = s;
               }
            }
            // RefreshGlobalstarInfo is called only after the sort column and direction are
            // updated.
            newGsLVSortColumn = e.Column;
            RefreshGlobalstarInfo();
         }
      }

      private void newGsLV_MouseMove(object sender, MouseEventArgs e) {
         // Same hover logic as in header painting, but for mouse moves over the rows themselves.
         if (Math.Abs(e.X - newGsLVLastHoverPos.X) > SystemInformation.MouseHoverSize.Width || Math.Abs(e.Y - newGsLVLastHoverPos.Y) > SystemInformation.MouseHoverSize.Height) {
            newGsLVLastHoverPos = e.Location;
            newGsLVToolTipTimer.Stop();
            tt.SetToolTip(newGsLV, string.Empty);
            ListViewHitTestInfo hit = newGsLV.HitTest(e.X, e.Y);
            if (hit != null && hit.Item != null && hit.SubItem != null) {
               newGsLVToolTipTimer.Start();
            }
            else if (newGsLV.TopItem != null) {
               if (newGsLV.TopItem.Bounds.Top > e.Y) {
                  hit = newGsLV.HitTest(e.X, newGsLV.TopItem.Bounds.Top);
                  if (hit != null && hit.Item != null && hit.SubItem != null) {
                     newGsLVToolTipTimer.Start();
                  }
               }
            }
         }
      }

      private void newGsLVToolTipTimer_Tick(object sender, EventArgs e) {
         Point p = newGsLV.PointToClient(Control.MousePosition);
         // A tooltip is shown only if the pointer has stayed within the hover rectangle since the
         // timer started and the source type is Recon.
         if (Math.Abs(p.X - newGsLVLastHoverPos.X) <= SystemInformation.MouseHoverSize.Width &&
            Math.Abs(p.Y - newGsLVLastHoverPos.Y) <= SystemInformation.MouseHoverSize.Height && sourceType == SourceDataType.Recon) {
            newGsLVToolTipTimer.Stop();
            string message = string.Empty;
            ListViewHitTestInfo info = newGsLV.HitTest(p);
            if (info != null && info.Item != null && info.Item.Bounds.Contains(p)) {
               GlobalstarDataManager.GlobalstarTxSummary sm = info.Item.Tag as GlobalstarDataManager.GlobalstarTxSummary;
               if (sm != null && info.SubItem != null) {
                  // The subitem's position is the column number, and only some columns have item
                  // tooltips.
                  switch (info.Item.SubItems.IndexOf(info.SubItem)) {  // the column number
                     case 0:
                        message = "Check the unit to include in Reports.";
                        break;
                     case 3:
                        message = "Click here to assign a name to CTN " + sm.Ctn + ".";
                        break;
                     case 4:
                        // Flags of -1 are left out and the others are joined with commas. Example:
                        // mortality 0, trap -1 and low voltage 1 give "CTN x: Animal is alive,
                        // Battery voltage is low".
                        if (sm.MortalityFlag != -1) {
                           if (message.Length > 0) message += ", ";
                           if (sm.MortalityFlag == 1) message += "Mortality is detected";
                           else message += "Animal is alive";
                        }
                        if (sm.TrapTriggeredFlag != -1) {
                           if (message.Length > 0) message += ", ";
                           if (sm.TrapTriggeredFlag == 1) message += "Trap is triggered";
                           else message += "Trap is set";
                        }
                        if (sm.LowVoltageFlag != -1) {
                           if (message.Length > 0) message += ", ";
                           if (sm.LowVoltageFlag == 1) message += "Battery voltage is low";
                           else message += "Battery voltage is OK";
                        }
                        if (message.Length > 0) message = "CTN " + sm.Ctn + ": " + message;
                        break;
                     case 5:
                        // DateTime.MinValue marks a time that is not known, and no tooltip is
                        // shown then.
                        if (sm.NewestMessageTime != DateTime.MinValue) {
                           message = "The last successful Globalstar transmission for CTN " + sm.Ctn + " was at " + sm.NewestMessageTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ".";
                        }
                        break;
                     case 6:
                        if (sm.NewestFixTime != DateTime.MinValue) {
                           message = "The last successful GPS fix for CTN " + sm.Ctn + " was at " + sm.NewestFixTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ".";
                        }
                        break;
                     case 7:
                        if (sm.NewestFixTime != DateTime.MinValue) {
                           message = "Click here to view the current location of CTN " + sm.Ctn + " in Google Maps.";
                        }
                        break;
                  }
               }
            }
            else if (newGsLV.TopItem != null) {
               // Above the first row the pointer is in the header, so the tooltip describes what a
               // header click does.
               if (newGsLV.TopItem.Bounds.Top > p.Y) {
                  info = newGsLV.HitTest(p.X, newGsLV.TopItem.Bounds.Top);
                  if (info != null && info.Item != null && info.SubItem != null) {
                     int col = info.Item.SubItems.IndexOf(info.SubItem);
                     switch (col) {
                        case 0:
                           message = "Click here to select or deselect all units for Reports.";
                           break;
                        case 1:
                           message = "Click here to sort all units by CTN";
                           break;
                        case 2:
                           message = "Click here to sort all units by ESN";
                           break;
                        case 3:
                           message = "Click here to sort all units by the assigned name";
                           break;
                        case 4:
                           message = "Click here to sort all units by status";
                           break;
                        case 5:
                           message = "Click here to sort all units by the time of the last successful Globalstar transmission";
                           break;
                        case 6:
                           message = "Click here to sort all units by the time of the last successful GPS fix";
                           break;
                        case 7:
                           message = "This column displays links for mapping the newest location for each unit in Google Maps.";
                           break;
                        case 8:
                           message = "After generating reports, this column displays the name (and a link) for each generated report.";
                           break;
                     }
                     // Sortable columns describe the order the next click would give. A column
                     // sorted ascending says descending because clicking it again reverses the
                     // order; an unsorted column gets just a period.
                     if (col >= 1 && col <= 6) {
                        if (col != newGsLVSortColumn)
                           message += ".";
                        else if (newGsLVSortAscending)
                           message += " in descending order.";
                        else
                           message += " in ascending order.";
                     }
                  }
               }
            }
            if (message.Length > 0) {
               // The tooltip appears at the pointer, raised by half a font height, and stays for 4
               // seconds.
               tt.Show(message, newGsLV, p.X, p.Y - this.Font.Height / 2, 4000);
            }
            else {
               tt.SetToolTip(newGsLV, string.Empty);
            }
         }
         else if (sourceType == SourceDataType.Recon && newGsLV.ClientRectangle.Contains(p)) {
            newGsLVLastHoverPos = p;
         }
         else {
            // Outside the list, or for other source types, the timer stops until the next
            // qualifying move.
            newGsLVToolTipTimer.Stop();
         }
      }
      #endregion
   }
}
