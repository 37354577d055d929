/*
 * Runs live uplink decoding for the main form. A communication object reads a port and passes raw
 * messages to a decoder, whose callbacks fill an all-units buffer and per-transmitter buffers,
 * each capped at LIVEUPLINK_MAX_MESSAGES. The unit combo box and message selector are kept in step
 * with those buffers. StartLiveUplinkDecoder wires the comm events, builds and starts the decoder,
 * subscribes it to raw messages and activates the port last; OnLiveUplinkStop undoes those
 * subscriptions and disposes the decoder. While the display is paused, messages for the buffer
 * being viewed go into a bounded queue, which is flushed on resume or when the selected unit
 * changes. Most handlers first check that the sender is the current comm or decoder instance, so
 * events from a replaced instance are ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Forms;
using Zennetia.Usb;
using Zennetia.Windows;

namespace Zennetia.Tdc
  {
  public partial class MainForm : Form
    {
    /// <summary>
    /// Deactivates the live comm only when a port conversion is running, judged by an enabled,
    /// visible stop button. It deactivates the loaned comm only when that is a separate object, so
    /// one shared instance is not toggled twice. Each flag records what HandleResume must
    /// reactivate.
    /// </summary>
    private void HandleSuspend()
      {
      // Clearing both flags first means a suspend that finds nothing running leaves nothing to
      // reactivate, even if an earlier suspend was never resumed.
      resumeLoggingPort = false;
      resumeUplinkPort = false;

      if (sourceType == SourceDataType.UplinkFromPort && stopButton.Visible && stopButton.Enabled)
        {
        liveUplinkComm.SetActiveOrInactive(false);
        resumeUplinkPort = true;
        }
      if (loanedUplinkComm != null && loanedUplinkComm != liveUplinkComm)
        {
        loanedUplinkComm.SetActiveOrInactive(false);
        resumeLoggingPort = true;
        }
      }

    /// <summary>
    /// Reactivates only what HandleSuspend deactivated and clears each flag, so a second resume
    /// without a suspend does nothing.
    /// </summary>
    private void HandleResume()
      {
      if (resumeUplinkPort)
        {
        liveUplinkComm.SetActiveOrInactive(true);
        resumeUplinkPort = false;
        }
      if (resumeLoggingPort)
        {
        loanedUplinkComm.SetActiveOrInactive(true);
        resumeLoggingPort = false;
        }
      }

    /// <summary>
    /// Transmitters cannot be edited during port conversion. Answering Yes clicks Stop and then
    /// opens the form; answering No returns without opening it.
    /// </summary>
    private void uplinkManagePttsButton_Click(object sender, EventArgs e)
      {
      if (sourceType == SourceDataType.UplinkFromPort && BusyConvertingData)
        {
        if (DialogResult.Yes == MessageBox.Show("You cannot add or edit transmitters while actively converting uplink messages." + Environment.NewLine + Environment.NewLine + "Would you like to stop converting live messages?",
            "Zennetia Data Converter - Stop Converting?", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
          {
          stopButton.PerformClick();
          }
        else
          {
          return;
          }
        }
      ShowMyPttsForm();
      }

    private void uplinkPortCB_SelectedIndexChanged(object sender, EventArgs e)
      {
      OnSourceChanged(SourceDataType.UplinkFromPort, false);
      }

    private void resetButton_Click(object sender, EventArgs e)
      {
      DialogResult result = DialogResult.No;

      // While a dialog is already open, result stays No, so a second click does not stack another
      // prompt and resets nothing. Button2 makes No the default answer.
      if (!waitingForModalResponse)
        {
        waitingForModalResponse = true;
        result = MessageBox.Show("Resetting live-uplink data erases all stored messages.  This action" + Environment.NewLine +
            "cannot be undone." + Environment.NewLine +
            Environment.NewLine +
            "Would you like TDC to reset your live-uplink data now?",
            "Zennetia Data Converter - Reset Data",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        waitingForModalResponse = false;
        }

      if (result == DialogResult.Yes)
        {
        // Rebuilds the uplink state, re-applies the current source and clicks Convert so that
        // decoding restarts on the emptied data.
        DisposeUplinkMembers();
        InitializeUplinkMembers();
        OnSourceChanged(sourceType, false);
        convertButton.PerformClick();
        }
      }

    #region liveuplink helper functions

    /// <summary>
    /// Detaches the comm events first so that no further connect or error callbacks reach the form.
    /// A comm that is also the loaned instance is left active.
    /// </summary>
    private void OnLiveUplinkStop()
      {
      if (liveUplinkComm != null)
        {
        liveUplinkComm.HandleUplinkConnected -= OnUplinkConnected;
        liveUplinkComm.HandlePortOpenError -= OnPortOpenError;
        liveUplinkComm.HandlePortReadError -= OnPortReadError;
        liveUplinkComm.HandleUsePcTimeChanged -= OnPcTimeChanged;

        if (liveUplinkComm != loanedUplinkComm)
          {
          liveUplinkComm.SetActiveOrInactive(false);
          }
        if (liveUplinkDecoder != null)
          {
          // The decoder is unsubscribed before it is disposed, so the comm cannot deliver a raw
          // message to a disposed decoder.
          liveUplinkComm.HandleMessageReceived -= liveUplinkDecoder.ProcessRawUplinkMessage;
          liveUplinkDecoder.Dispose();
          liveUplinkDecoder = null;
          }
        }
      // Resuming here flushes any queued messages into the buffers and restores the pause and
      // resume buttons. The decoder is already null at this point, so the OnUplinkConnected call
      // inside ResumeUplink only records the format and leaves the status text alone.
      if (liveUplinkPaused)
        {
        ResumeUplink();
        }
      // The status reads "stopped" only when it already showed text or a non-default colour, so a
      // form that never started decoding keeps a blank status.
      if (liveStatusTB.Text.Length > 0 || liveStatusTB.BackColor != BackColor)
        {
        liveStatusTB.Text = "Live decoding stopped.";
        liveStatusTB.BackColor = Color.Tomato;
        }

      pauseButton.Enabled = false;
      uplinkPortCB.Enabled = true;
      EnableDisableConvertButton();
      convertButton.Show();
      stopButton.Hide();
      convertButton.Focus();
      }

    /// <summary>
    /// The order matters. Comm handlers are attached first, and the decoder's callbacks are set
    /// before Start. The decoder is subscribed to raw messages only once it exists, and the port is
    /// activated last, so no message arrives before everything is wired.
    /// </summary>
    private void StartLiveUplinkDecoder(PttParameters[] allActiveParameters)
      {
      liveUplinkComm.UsePcTime = usePcTimeCheckbox.Checked;
      liveUplinkComm.HandleUplinkConnected += OnUplinkConnected;
      liveUplinkComm.HandlePortOpenError += OnPortOpenError;
      liveUplinkComm.HandlePortReadError += OnPortReadError;
      liveUplinkComm.HandleUsePcTimeChanged += OnPcTimeChanged;

      liveUplinkPaused = false;
      resumeButton.Visible = false;
      pauseButton.Visible = true;
      // Item 0 is skipped; every other item is refreshed with its current comment and a rebuilt
      // display string for the combo box's current open or closed width.
      for (int i = 1; i < selectedUnitCB.Items.Count; ++i)
        {
        ComboBoxItem cbItem = (ComboBoxItem)selectedUnitCB.Items[i];
        cbItem.Comment = AppSettings.TransmitterComments[cbItem.Ctn];
        cbItem.UnitString = BuildUnitString(cbItem, selectedUnitCB.DroppedDown);
        selectedUnitCB.Items[i] = cbItem;
        }
      UpdateDisplayedMessage();

      liveUplinkDecoder = new LiveUplinkDecoder(this, Authorization.AuthorizationLevel, AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType,
          allActiveParameters, TDC.TDC_POSITION_LOG_DATA, TDC.TDC_PROCESSED_QFPS, TDC.TDC_EPHEMERIS_DATA, TDC.TDC_LEAP_SECOND_LOG_FILE,
          TDC.TDC_QFP_CLOCK_DRIFT_LOG_FILE);
      liveUplinkDecoder.HandleMessageReceived = OnUplinkMessageReceived;
      liveUplinkDecoder.HandleNewUnitSupported = OnNewUnitSupported;
      liveUplinkDecoder.HandleTppSessionLimitExceeded = OnTppSessionLimitExceeded;
      liveUplinkDecoder.HandleTpfLoadFailure = OnLiveUplinkTpfLoadFailure;
      liveUplinkDecoder.HandleTpfMissing = OnTpfMissing;
      liveUplinkDecoder.HandleRecentParameterChanges = OnRecentlyModifiedUplinkParameters;
      liveUplinkDecoder.HandleEphemerisDownloadFailure = OnLiveUplinkEphemerisDownloadFailure;
      liveUplinkDecoder.Start();
      liveUplinkComm.HandleMessageReceived += liveUplinkDecoder.ProcessRawUplinkMessage;
      // Calling the handler directly sets the status for a format the comm has already detected,
      // since no new connect event may come for it.
      OnUplinkConnected(liveUplinkComm, liveUplinkComm.SelectedPort, liveUplinkComm.DetectedMessageFormat);
      liveStatusTB.BackColor = BackColor;

      pauseButton.Enabled = true;
      uplinkPortCB.Enabled = false;
      // Activation is the final step, after the port selector has been locked so the port cannot
      // change during decoding.
      liveUplinkComm.SetActiveOrInactive(true);
      }
    #endregion liveuplink helper functions

    #region handlers-live uplink
    /// <summary>
    /// Reacts only when the error comes from the current comm and names the selected port. For the
    /// USB cable, the message distinguishes an unplugged cable from one that cannot be accessed.
    /// Every matching case ends by stopping decoding.
    /// </summary>
    private void OnPortOpenError(LiveUplinkCommunication uplinkCom, String port)
      {
      if (liveUplinkComm == uplinkCom && port == uplinkPortCB.Text)
        {
        if (port == "TSC-5A USB Cable")
          {
          if (!LiveUplinkCommunication.IsTSC5AConnected)
            {
            MessageBox.Show(this, "The TSC-5A USB Cable is not connected to the PC.", "Zennetia Data Converter - TSC-5A not connected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
          else
            {
            MessageBox.Show(this, "TDC could not access the TSC-5A USB Cable." + Environment.NewLine + "Please verify that another application is not currently using the" + Environment.NewLine +
              "cable and try again.  If TDC still can't access this cable," + Environment.NewLine + "disconnect and then reconnect the cable to your PC and try again.",
              "Zennetia Data Converter - TSC-5A Cable Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
          }
        else
          {
          MessageBox.Show(this, "TDC could not open port " + port + "." + Environment.NewLine + "Please verify that another application is not currently using that port" + Environment.NewLine + "and try again.",
            "Zennetia Data Converter - Port Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        OnLiveUplinkStop();
        }
      }

    /// <summary>
    /// Same routing as the open-error handler, but the wording covers failures after the port was
    /// opened, such as a cable that was pulled out.
    /// </summary>
    private void OnPortReadError(LiveUplinkCommunication uplinkCom, String port)
      {
      if (liveUplinkComm == uplinkCom && port == uplinkPortCB.Text)
        {
        if (port == "TSC-5A USB Cable")
          {
          if (!LiveUplinkCommunication.IsTSC5AConnected)
            {
            MessageBox.Show(this, "The TSC-5A USB Cable was disconnected from the PC.", "Zennetia Data Converter - TSC-5A disconnected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
          else
            {
            MessageBox.Show(this, "TDC could not access the TSC-5A USB Cable." + Environment.NewLine + "Please verify that another application is not currently using the" + Environment.NewLine +
              "cable and try again.  If TDC still can't access this cable," + Environment.NewLine + "disconnect and then reconnect the cable to your PC and try again.",
              "Zennetia Data Converter - TSC-5A Cable Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
          }
        else
          {
          MessageBox.Show(this, "TDC experienced an error on port " + port + "." + Environment.NewLine + "Please verify that another application is not currently using that port" + Environment.NewLine + "and try again.",
            "Zennetia Data Converter - Port Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        OnLiveUplinkStop();
        }
      }

    /// <summary>
    /// Records the unit's resolution and range and its model per ctn. It then refreshes the unit's
    /// combo item, or inserts one in sorted order, while keeping the user's current selection.
    /// </summary>
    private void OnNewUnitSupported(LiveUplinkDecoder uplinkDecoder, PttParameters parms, String resolutionAndRange, ProductModelType modelType)
      {
      if (liveUplinkDecoder == uplinkDecoder)
        {
        liveUplinkCtnToResolutionAndRange[parms.Ctn] = resolutionAndRange;
        liveUplinkCtnToProductModel[parms.Ctn] = modelType;

        // The selection handler is detached for the whole edit and reattached only after
        // SelectedIndex is restored.
        selectedUnitCB.SelectionChangeCommitted -= selectedUnitCB_SelectionChangeCommitted;
        int selectedIndex = selectedUnitCB.SelectedIndex;
        int i = 1;
        if (liveUplinkCtnToMessages.ContainsKey(parms.Ctn))
          {
          // This search assumes every ctn with a message list also has a combo item at index 1 or
          // later. Without one, the loop would run past the end of Items.
          while (!selectedUnitCB.Items[i].Equals(parms.Ctn))
            {
            ++i;
            }
          ComboBoxItem newCbItem = (ComboBoxItem)selectedUnitCB.Items[i];
          newCbItem.DecimalId = parms.DecimalId;
          newCbItem.Comment = AppSettings.TransmitterComments[parms.Ctn];
          newCbItem.UnitString = BuildUnitString(newCbItem, selectedUnitCB.DroppedDown);
          selectedUnitCB.Items[i] = newCbItem;
          }
        else
          {
          // The capacity is MAX+1 because message handling adds before it removes the oldest
          // entry, so a full list briefly holds one extra item.
          liveUplinkCtnToMessages.Add(parms.Ctn, new List<LiveUplinkMessage>(LIVEUPLINK_MAX_MESSAGES + 1));
          liveUplinkCtnToMessageCount.Add(parms.Ctn, 0);

          String comment = AppSettings.TransmitterComments[parms.Ctn];
          ComboBoxItem newCbItem = new ComboBoxItem(parms.Ctn, parms.DecimalId, comment,
              BuildUnitString(parms.Ctn, parms.DecimalId, comment, selectedUnitCB.DroppedDown));

          // Walks from index 1 to the first item that does not compare lower. For example, with
          // items [all, A, C], inserting B stops at i=2, giving [all, A, B, C]. If C (index 2) was
          // selected, i <= selectedIndex moves the selection to 3, so it stays on C.
          while (i < selectedUnitCB.Items.Count && ((IComparable)selectedUnitCB.Items[i]).CompareTo(newCbItem) < 0)
            {
            ++i;
            }

          selectedUnitCB.Items.Insert(i, newCbItem);
          if (i <= selectedIndex)
            {
            ++selectedIndex;
            }
          }
        selectedUnitCB.SelectedIndex = selectedIndex;
        selectedUnitCB.SelectionChangeCommitted += selectedUnitCB_SelectionChangeCommitted;
        }
      }

    /// <summary>
    /// This handler and the three below only show a warning for the named unit. They take no other
    /// action, and decoding continues.
    /// </summary>
    private void OnTppSessionLimitExceeded(LiveUplinkDecoder uplinkDecoder, PttParameters parms)
      {
      if (liveUplinkDecoder == uplinkDecoder)
        {
        MessageBox.Show(String.Format(CultureInfo.InvariantCulture,
          "TDC is unable to decode messages for the following unit:{2}{0} ({1}){2}{2}TDC can convert live messages requiring up to 25 separate parameter files.{2}You may have exceed this limit.",
          parms.Ctn, parms.DecimalId, Environment.NewLine),
          "Zennetia Data Converter - Tpp Session Limit Exceeded", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

    private void OnLiveUplinkTpfLoadFailure(LiveUplinkDecoder uplinkDecoder, PttParameters parms)
      {
      if (liveUplinkDecoder == uplinkDecoder)
        {
        MessageBox.Show(String.Format(CultureInfo.InvariantCulture,
          "TDC is unable to convert messages for the following unit:{2}{0} ({1}){2}{2}TDC failed to load the required Tpp Parameter File.  This TPF may require{2}a newer version of Zennetia Data Converter.{2}{2}{3}",
          parms.Ctn, parms.DecimalId, Environment.NewLine, parms.TpfName),
          "Zennetia Data Converter - Missing Tpp Parameter File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

    private void OnTpfMissing(LiveUplinkDecoder uplinkDecoder, PttParameters parms)
      {
      if (liveUplinkDecoder == uplinkDecoder)
        {
        MessageBox.Show(String.Format(CultureInfo.InvariantCulture,
          "TDC is unable to convert messages for the following unit:{2}{0} ({1}){2}{2}This unit's required Tpp Parameter File is missing:{2}{3}",
          parms.Ctn, parms.DecimalId, Environment.NewLine, parms.TpfName),
          "Zennetia Data Converter - Missing Tpp Parameter File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

    private void OnRecentlyModifiedUplinkParameters(LiveUplinkDecoder uplinkDecoder, PttParameters parms)
      {
      if (liveUplinkDecoder == uplinkDecoder)
        {
        MessageBox.Show(String.Format(CultureInfo.InvariantCulture,
          "TDC is unable to convert messages for the following unit:{2}{0} ({1}){2}{2}You have recently changed the parameter file:{2}\"{3}\"{2}{2}If you would like to convert data for this unit, use the My{2}Transmitters window to update the active parameters.",
          parms.Ctn, parms.DecimalId, Environment.NewLine, parms.TpfName),
          "Zennetia Data Converter - Recently Changed Parameters", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

    /// <summary>
    /// The format is stored even while paused so that ResumeUplink can replay it. TSUR400 matches
    /// when either of its flags is set, while TSURB must match exactly. Once a known format is
    /// shown, the handler unsubscribes itself so later connect events cannot overwrite the status;
    /// an unknown format keeps it listening with "Detecting".
    /// </summary>
    private void OnUplinkConnected(LiveUplinkCommunication uplinkCom, String port, UplinkMessageSetFormat format)
      {
      if (liveUplinkComm == uplinkCom)
        {
        liveUplinkDetectedFormat = format;
        if (!liveUplinkPaused && liveUplinkDecoder != null)
          {
          if ((format & (UplinkMessageSetFormat.tsur400Normal | UplinkMessageSetFormat.tsur400Diag)) != 0)
            {
            liveStatusTB.Text = "Converting messages from TSUR400...";
            liveStatusTB.BackColor = Color.PaleGreen;
            liveUplinkComm.HandleUplinkConnected -= OnUplinkConnected;
            }
          else if (format == UplinkMessageSetFormat.tsurBNormal)
            {
            liveStatusTB.Text = "Converting messages from TSURB...";
            liveStatusTB.BackColor = Color.PaleGreen;
            liveUplinkComm.HandleUplinkConnected -= OnUplinkConnected;
            }
          else
            {
            liveStatusTB.Text = "Detecting Uplink Receiver Type...";
            liveStatusTB.BackColor = BackColor;
            }
          }
        }
      }

    /// <summary>
    /// Each message goes to two buffers, the all-units list and its own ctn list. While paused,
    /// whichever of those is being viewed receives nothing and the message goes to the pause queue
    /// instead. As a result, the displayed buffer does not change during a pause, and the queue
    /// holds only messages meant for it.
    /// </summary>
    private void OnUplinkMessageReceived(LiveUplinkDecoder uplinkDecoder, LiveUplinkMessage message)
      {
      if (liveUplinkDecoder == uplinkDecoder)
        {
        int messageCount = 0;
        if (!liveUplinkPaused || liveUplinkSelectedCtn != LIVEUPLINK_ALL_UNITS)
          {
          liveUplinkAllMessages.Add(message);
          if (liveUplinkTotalMessageCount < LIVEUPLINK_MAX_MESSAGES)
            {
            ++liveUplinkTotalMessageCount;
            }
          else
            {
            // At the cap, add-then-remove keeps the list length at LIVEUPLINK_MAX_MESSAGES by
            // dropping the oldest entry, while the count stays at the cap.
            liveUplinkAllMessages.RemoveAt(0);
            }
          messageCount = liveUplinkTotalMessageCount;
          }
        else
          {
          // The pause queue has the same cap. When it is full, the oldest queued message is
          // dropped before the new one is added.
          if (liveUplinkMessagesWhilePaused.Count == LIVEUPLINK_MAX_MESSAGES)
            {
            liveUplinkMessagesWhilePaused.Dequeue();
            }
          liveUplinkMessagesWhilePaused.Enqueue(message);
          UpdateStatusWhilePaused();
          }

        if (!liveUplinkPaused || liveUplinkSelectedCtn != message.Ctn)
          {
          // The indexer throws if no list exists for this ctn. Lists are created in
          // OnNewUnitSupported, so that callback must come before a unit's first message.
          List<LiveUplinkMessage> receivedMessages = liveUplinkCtnToMessages[message.Ctn];
          receivedMessages.Add(message);
          messageCount = liveUplinkCtnToMessageCount[message.Ctn];
          if (messageCount < LIVEUPLINK_MAX_MESSAGES)
            {
            ++messageCount;
            liveUplinkCtnToMessageCount[message.Ctn] = messageCount;
            }
          else
            {
            receivedMessages.RemoveAt(0);
            }
          }
        else
          {
          if (liveUplinkMessagesWhilePaused.Count == LIVEUPLINK_MAX_MESSAGES)
            {
            liveUplinkMessagesWhilePaused.Dequeue();
            }
          liveUplinkMessagesWhilePaused.Enqueue(message);
          UpdateStatusWhilePaused();
          }

        // The view jumps to the newest message only when not paused and the message belongs to the
        // buffer on screen.
        if (!liveUplinkPaused && (liveUplinkSelectedCtn == LIVEUPLINK_ALL_UNITS || liveUplinkSelectedCtn == message.Ctn))
          {
          SelectNewestMessage();
          UpdateDisplayedMessage();
          }
        }
      }

    /// <summary>
    /// Has no sender check. The two texts differ only by whether the PC has an Internet connection.
    /// </summary>
    private void OnLiveUplinkEphemerisDownloadFailure(object worker, Boolean isConnectedToInternet)
      {
      if (isConnectedToInternet)
        {
        MessageBox.Show(this, String.Format(CultureInfo.InvariantCulture,
          "TDC was unable to download ephemeris files from the Internet.  The{0}websites that provide ephemeris files may be temporarily unavailable.{0}TDC may not be able to resolve QFP locations at this time.{0}{0}You may want to log uplink messages and convert this data at a later time.{0}If this problem persists, please contact Zennetia for assistance.",
          Environment.NewLine), "Zennetia Data Converter - Unable to download ephemeris", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      else
        {
        MessageBox.Show(this, String.Format(CultureInfo.InvariantCulture,
          "TDC was unable to download ephemeris files from the Internet.{0}TDC may not be able to resolve QFP locations at this time.{0}{0}You may want to log uplink messages and convert this data{0}after you connect your computer to the Internet.",
          Environment.NewLine), "Zennetia Data Converter - Unable to download ephemeris", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

    private void OnPcTimeChanged(LiveUplinkCommunication uplinkCom)
      {
      // The inequality check stops a loop. Setting Checked raises CheckedChanged, which writes the
      // same value back to the comm, and a repeated change event then finds the values equal and
      // does nothing.
      if (liveUplinkComm == uplinkCom && usePcTimeCheckbox.Checked != uplinkCom.UsePcTime)
        {
        usePcTimeCheckbox.Checked = uplinkCom.UsePcTime;
        AppSettings.UplinkUsePcTime = uplinkCom.UsePcTime;
        }
      }

    private void usePcTimeCheckbox_CheckedChanged(object sender, EventArgs e)
      {
      // With no comm, the checkbox change is neither applied nor saved to settings.
      if (liveUplinkComm != null)
        {
        liveUplinkComm.UsePcTime = usePcTimeCheckbox.Checked;
        AppSettings.UplinkUsePcTime = usePcTimeCheckbox.Checked;
        }
      }

    #endregion handlers-live uplink

    #region handlers-live uplink pause/resume

    private void UpdateStatusWhilePaused()
      {
      // Pluralises the count: 1 gives "1 message", and 0 or 3 give "0 messages" and "3 messages".
      liveStatusTB.Text = String.Format(CultureInfo.InvariantCulture, "Display paused, {0} message{1} waiting...",
          liveUplinkMessagesWhilePaused.Count, liveUplinkMessagesWhilePaused.Count == 1 ? String.Empty : "s");
      liveStatusTB.BackColor = Color.Yellow;
      }

    /// <summary>
    /// Pausing only changes flags and the status text; the buffers and the message selector stay as
    /// they are.
    /// </summary>
    private void pauseButton_Click(object sender, EventArgs e)
      {
      pauseButton.Visible = false;
      resumeButton.Visible = true;
      liveUplinkPaused = true;
      UpdateStatusWhilePaused();
      }

    /// <summary>
    /// The stored format is replayed through OnUplinkConnected to replace the yellow paused status
    /// with the normal one. This works even after that handler has unsubscribed itself. Queued
    /// messages are then flushed and the newest one is shown.
    /// </summary>
    private void ResumeUplink()
      {
      pauseButton.Visible = true;
      resumeButton.Visible = false;
      liveUplinkPaused = false;
      OnUplinkConnected(liveUplinkComm, uplinkPortCB.Text, liveUplinkDetectedFormat);
      if (liveUplinkMessagesWhilePaused.Count > 0)
        {
        ProcessMessagesWhilePaused();
        SelectNewestMessage();
        UpdateDisplayedMessage();
        }
      }

    private void resumeButton_Click(object sender, EventArgs e)
      {
      ResumeUplink();
      }

    /// <summary>
    /// Drains the pause queue into the buffer for the current selection, which is the buffer the
    /// queue was filled for. That is why the queue must be flushed before liveUplinkSelectedCtn
    /// changes. It applies the same cap: with the count at MAX-1 and three messages queued, the
    /// first add brings the count to MAX and the next two each drop the oldest entry.
    /// </summary>
    private void ProcessMessagesWhilePaused()
      {
      List<LiveUplinkMessage> receivedMessages;
      int count;
      if (liveUplinkSelectedCtn == LIVEUPLINK_ALL_UNITS)
        {
        receivedMessages = liveUplinkAllMessages;
        count = liveUplinkTotalMessageCount;
        }
      else
        {
        receivedMessages = liveUplinkCtnToMessages[liveUplinkSelectedCtn];
        count = liveUplinkCtnToMessageCount[liveUplinkSelectedCtn];
        }
      while (liveUplinkMessagesWhilePaused.Count > 0)
        {
        receivedMessages.Add(liveUplinkMessagesWhilePaused.Dequeue());
        if (count < LIVEUPLINK_MAX_MESSAGES)
          {
          ++count;
          }
        else
          {
          receivedMessages.RemoveAt(0);
          }
        }
      // The local count is written back to the field it was read from, so the stored count matches
      // the list length.
      if (liveUplinkSelectedCtn == LIVEUPLINK_ALL_UNITS)
        {
        liveUplinkTotalMessageCount = count;
        }
      else
        {
        liveUplinkCtnToMessageCount[liveUplinkSelectedCtn] = count;
        }
      }

    #endregion handlers-live uplink pause/resume

    #region helper-live uplink selected unit

    /// <summary>
    /// These overloads lead to the five-argument version; the four-argument form treats the unit as
    /// having a single Argos ID.
    /// </summary>
    private String BuildUnitString(ComboBoxItem cbItem, Boolean droppedDown)
      {
      return BuildUnitString(cbItem.Ctn, cbItem.DecimalId, cbItem.Comment, cbItem.HasMultipleArgosIds, droppedDown);
      }

    private String BuildUnitString(String ctn, String decimalId, String comment, Boolean droppedDown)
      {
      return BuildUnitString(ctn, decimalId, comment, false, droppedDown);
      }

    /// <summary>
    /// Width depends on whether the list is open. Without a comment the result is, for example,
    /// "12345 (ID 678)", with "..." after the ID when a unit has several IDs. With a comment, the
    /// comment is compacted to fit the width next to the " (12345, ID 678)" suffix.
    /// </summary>
    private String BuildUnitString(String ctn, String decimalId, String comment, Boolean hasMultipleArgosIds, Boolean droppedDown)
      {
      int width;
      if (droppedDown)
        {
        width = selectedUnitCB.DropDownWidth;
        }
      else
        {
        width = selectedUnitCB.Width;
        }

      if (comment.Length > 0)
        {
        String id = String.Format(CultureInfo.InvariantCulture, " ({0}, ID {1}{2})",
            ctn, decimalId, hasMultipleArgosIds ? "..." : String.Empty);
        return comment.CompactString(selectedUnitCB, id, width) + id;
        }
      else
        {
        return String.Format(CultureInfo.InvariantCulture, "{0} (ID {1}{2})",
            ctn, decimalId, hasMultipleArgosIds ? "..." : String.Empty);
        }
      }

    // get the max size of the known CB items
    private void selectedUnitCB_DropDown(object sender, EventArgs e)
      {
      // DropDownWidth is first set to the cap so that each item string is compacted against the
      // widest allowed list. The cap is the group width less the gap to the report button and the
      // combo's left offset. The final width is the widest measured item plus scrollbar width, but
      // at least the combo's own width and at most the cap.
      selectedUnitCB.SelectionChangeCommitted -= selectedUnitCB_SelectionChangeCommitted;
      int maxMessageLen = selectedUnitCB.Width;
      int maxWidth = filterGroup.Width - (generateReportButton.Left - selectedUnitCB.Right) - selectedUnitCB.Left;
      selectedUnitCB.DropDownWidth = maxWidth;
      using (Graphics g = selectedUnitCB.CreateGraphics())
        {
        for (int i = 1; i < selectedUnitCB.Items.Count; ++i)
          {
          ComboBoxItem cbItem = (ComboBoxItem)selectedUnitCB.Items[i];
          cbItem.UnitString = BuildUnitString(cbItem, true);
          Size textSize = TextRenderer.MeasureText(g, cbItem.UnitString, selectedUnitCB.Font, selectedUnitCB.Size, TextFormatFlags.LeftAndRightPadding);
          int thisMessageLen = textSize.Width + SystemInformation.VerticalScrollBarWidth;
          maxMessageLen = Math.Max(maxMessageLen, thisMessageLen);
          selectedUnitCB.Items[i] = cbItem; // copy the local object back to the CB item
          }
        }
      selectedUnitCB.DropDownWidth = Math.Min(maxMessageLen, maxWidth);
      selectedUnitCB.SelectionChangeCommitted += selectedUnitCB_SelectionChangeCommitted;
      }

    // restore to compact form
    private void selectedUnitCB_DropDownClosed(object sender, EventArgs e)
      {
      // Rebuilds the selected unit's text for the closed width; the all-units entry is left as it
      // is.
      if (selectedUnitCB.SelectedItem.ToString() != LIVEUPLINK_ALL_UNITS)
        {
        ComboBoxItem newCbItem = (ComboBoxItem)selectedUnitCB.SelectedItem;
        newCbItem.UnitString = BuildUnitString(newCbItem, false);
        selectedUnitCB.Items[selectedUnitCB.SelectedIndex] = newCbItem;
        }
      }

    private void selectedUnitCB_SelectionChangeCommitted(object sender, EventArgs e)
      {
      // The all-units entry is identified by its ToString value; for other entries the ctn comes
      // from the item itself.
      String selectedCtn = selectedUnitCB.SelectedItem.ToString();
      if (selectedCtn != LIVEUPLINK_ALL_UNITS)
        {
        ComboBoxItem newCbItem = (ComboBoxItem)selectedUnitCB.SelectedItem;
        selectedCtn = newCbItem.Ctn;
        newCbItem.UnitString = BuildUnitString(newCbItem, selectedUnitCB.DroppedDown);
        selectedUnitCB.Items[selectedUnitCB.SelectedIndex] = newCbItem;
        }
      if (selectedCtn != liveUplinkSelectedCtn)
        {
        // When the unit changes during a pause, queued messages belong to the unit being left, so
        // they are flushed into its buffer first. The status is then refreshed to show zero
        // waiting.
        if (liveUplinkPaused)
          {
          ProcessMessagesWhilePaused();
          UpdateStatusWhilePaused();
          }
        liveUplinkSelectedCtn = selectedCtn;
        OnSelectedTransmitterChanged();
        }
      }

    /// <summary>
    /// Clears the detail fields of the previous unit before showing the newest message of the new
    /// selection.
    /// </summary>
    private void OnSelectedTransmitterChanged()
      {
      ctnTB.Text = String.Empty;
      commentTB.Text = String.Empty;
      argosId.Text = String.Empty;

      SelectNewestMessage();
      UpdateDisplayedMessage();
      }

    #endregion helper-live uplink unit



    /// <summary>
    /// Points the selector at the newest message of the selected buffer. With 5 messages the range
    /// is 1 to 5 and the value is 5; with none, minimum, value and maximum are all 0. A single-unit
    /// selection needs an entry in the per-ctn count map.
    /// </summary>
    private void SelectNewestMessage()
      {
      int liveMessageCount;
      if (liveUplinkSelectedCtn == LIVEUPLINK_ALL_UNITS)
        {
        liveMessageCount = liveUplinkTotalMessageCount;
        }
      else
        {
        liveMessageCount = liveUplinkCtnToMessageCount[liveUplinkSelectedCtn];
        }

      messageCount.Text = liveMessageCount.ToString(CultureInfo.InvariantCulture);

      if (liveMessageCount == 0)
        {
        selectedMessage.Minimum = 0;
        selectedMessage.Value = 0;
        selectedMessage.Maximum = 0;
        }
      else
        {
        selectedMessage.Minimum = 1;
        selectedMessage.Maximum = liveMessageCount;
        selectedMessage.Value = selectedMessage.Maximum;
        }
      }
    }
  }
