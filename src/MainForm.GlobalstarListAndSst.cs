/*
 * Runs the Globalstar transmitter list and the SST datalog conversion on the main form.
 * RefreshGlobalstarInfo copies the data manager's state into the controls: it sorts the
 * transmitter summaries, then either rebuilds the list view or patches its rows in place. Clicks
 * on the list open a map link or a details dialog, and the link labels export fixed positions to a
 * KML file. SST conversion is a chain of callbacks: decode completion builds a report, loading its
 * records starts the disk write, and the write result ends the run. Decoding fills the progress
 * bar from 0 to 90 and the two report steps fill 90 to 100; OnSstConversionFinished then releases
 * the decoder and report and restores the controls.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tdc.Reports;

namespace Zennetia.Tdc
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region List controls

        private void newGsLV_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button acts. A click inside a row does one of two things, chosen by
            // which cell was hit.
            if (e.Button == MouseButtons.Left)
            {
                ListViewHitTestInfo info = newGsLV.HitTest(e.Location);
                if ((info != null) && (info.Item != null))
                {
                    // The click must fall inside the row's bounds and hit the location column's
                    // sub-item. The Count check guards the index lookup for rows with fewer
                    // sub-items than that column.
                    if ((info.Item.Bounds.Contains(e.Location)) && (info.SubItem != null) && (info.Item.SubItems.Count > headerLocation.Index)
                       && (info.Item.SubItems[headerLocation.Index] == info.SubItem))
                    {
                        GlobalstarDataManager.GlobalstarTxSummary tx = info.Item.Tag as GlobalstarDataManager.GlobalstarTxSummary;
                        // NewestFixTime equal to DateTime.MinValue marks a transmitter that has
                        // never had a fix, so there is no position to link to.
                        if ((tx == null) || (tx.NewestFixTime == DateTime.MinValue)) return;

                        // Invariant culture keeps a period as the decimal separator on any locale,
                        // so the URL stays parseable; for example 45.1234567 becomes "45.12346".
                        string lat = tx.Latitude.ToString("0.00000", CultureInfo.InvariantCulture);
                        string lon = tx.Longitude.ToString("0.00000", CultureInfo.InvariantCulture);
                        string url = @"https://maps.google.com/maps?t=k&q=" + lat + "," + lon;

                        // The link is posted through BeginInvoke, so displayLinkDelegate runs
                        // after this mouse handler has returned rather than inside it.
                        BeginInvoke(displayLinkDelegate, new object[] {url});
                    }
                    else if ((info.Item.Bounds.Contains(e.Location)) && (info.SubItem != null) && (info.Item.SubItems.Count > headerName.Index)
                            && (info.Item.SubItems[headerName.Index] == info.SubItem))
                    {
                        GlobalstarDataManager.GlobalstarTxSummary tx = info.Item.Tag as GlobalstarDataManager.GlobalstarTxSummary;
                        if (tx != null)
                        {
                            // The user-given name is kept in AppSettings.TransmitterComments under
                            // the transmitter's CTN. Both the old and the new value start as this
                            // name, so a cancelled dialog counts as no change.
                            string txIrName = AppSettings.TransmitterComments[tx.Ctn];
                            string newIrName = txIrName;
                            using (GlobalstarTransmitterDetails details = new GlobalstarTransmitterDetails(tx, txIrName, Authorization.IsFactoryUser))
                            {
                                // The dialog's UpdateTxDetails is passed to the data manager as
                                // the callback that receives this CTN's details.
                                gsDataManager.GetTxDetails(tx.Ctn, new WaitCallback(details.UpdateTxDetails));
                                details.Icon = Icon;
                                // Only an OK result takes the edited name.
                                if (details.ShowDialog(this) == DialogResult.OK) newIrName = details.TransmitterName;
                            }
                            // Only a real change is stored. It is written back to the settings
                            // under the CTN and into the cell under headerIrName, so the row
                            // matches without a full refresh.
                            if(txIrName != newIrName)
                            {
                                AppSettings.TransmitterComments[tx.Ctn] = newIrName;
                                info.Item.SubItems[headerIrName.Index].Text = newIrName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a KML document with one shared icon style and one placemark per row that has a
        /// fix, then writes it to the application data folder and opens it with the file's default
        /// handler. An empty array returns at once. Rows without a summary tag or without a fix are
        /// skipped. If no row qualifies, nothing is written or opened.
        /// </summary>
        private void GenerateGELocationReport(ListViewItem[] items)
        {
            if (items.Length == 0) return;

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(@"<?xml version=""1.0""?>");
            sb.AppendLine(@"<kml xmlns=""http://earth.google.com/kml/2.2"">");
            sb.AppendLine(@"  <Document>");
            sb.AppendLine(@"    <open>1</open>");
            sb.AppendLine(@"    <Style id=""GPS"">");
            sb.AppendLine(@"      <IconStyle>");
            sb.AppendLine(@"        <Icon>");
            sb.AppendLine(@"          <href>https://maps.google.com/mapfiles/kml/paddle/G.png</href>");
            sb.AppendLine(@"        </Icon>");
            sb.AppendLine(@"      </IconStyle>");
            sb.AppendLine(@"      <BalloonStyle>");
            // The balloon text uses $[field] placeholders, which KML fills from each placemark's
            // ExtendedData. Each placeholder name must match a Data name written in the placemark
            // format below, or that field shows blank.
            sb.AppendLine(@"        <text><![CDATA[<b>CTN:</b> $[ctn]<br><b>ESN:</b> $[esn]<br><b>Name:</b> $[name]<br><b>Time:</b> $[time]<br><b>Latitude:</b>: $[latitude]<br><b>Longitude:</b>: $[longitude]<br><b>Transmit:</b>: $[lastTx]<br><b>Mortality:</b>: $[mortality]<br><b>Low Voltage:</b>: $[voltage]<br>]]>$[description]</text>");
            sb.AppendLine(@"      </BalloonStyle>");
            sb.AppendLine(@"    </Style>");

            // Records whether any placemark was written, so that a document holding only the style
            // is never saved or opened.
            bool atLeastOne = false;
            foreach (ListViewItem item in items)
            {
                GlobalstarDataManager.GlobalstarTxSummary tx = item.Tag as GlobalstarDataManager.GlobalstarTxSummary;
                if ((tx == null) || (tx.NewestFixTime == DateTime.MinValue)) continue;
                atLeastOne = true;

                string lat = tx.Latitude.ToString("0.00000", CultureInfo.InvariantCulture);
                string lon = tx.Longitude.ToString("0.00000", CultureInfo.InvariantCulture);
                // The flags are tri-state: -1 means unknown and shows "?", 1 shows "Yes", and any
                // other value shows "No". For example, a MortalityFlag of 0 gives "No".
                string mort = "?";
                if (tx.MortalityFlag != -1)
                {
                    mort = "No";
                    if (tx.MortalityFlag == 1) mort = "Yes";
                }
                string lowV = "?";
                if (tx.LowVoltageFlag != -1)
                {
                    lowV = "No";
                    if (tx.LowVoltageFlag == 1) lowV = "Yes";
                }

                // Format arguments: {0} newline, {1} CTN (also used as the placemark name), {2}
                // ESN, {3} the XML-escaped user name, {4} fix time, {5} latitude, {6} longitude,
                // {7} newest message time, {8} mortality and {9} low voltage. The coordinates are
                // written as {6},{5} because KML expects longitude before latitude.
                sb.AppendFormat(@"    <Placemark>{0}" +
                                @"      <name>{1}</name>{0}" +
                                @"      <styleUrl>#GPS</styleUrl>{0}" +
                                @"      <Point>{0}" +
                                @"        <coordinates>{6},{5}</coordinates>{0}" +
                                @"      </Point>{0}" +
                                @"      <ExtendedData>{0}" +
                                @"        <Data name=""ctn"">{0}" +
                                @"          <value>{1}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""esn"">{0}" +
                                @"          <value>{2}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""name"">{0}" +
                                @"          <value>{3}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""time"">{0}" +
                                @"          <value>{4}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""latitude"">{0}" +
                                @"          <value>{5}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""longitude"">{0}" +
                                @"          <value>{6}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""lastTx"">{0}" +
                                @"          <value>{7}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""mortality"">{0}" +
                                @"          <value>{8}</value>{0}" +
                                @"        </Data>{0}" +
                                @"        <Data name=""voltage"">{0}" +
                                @"          <value>{9}</value>{0}" +
                                @"        </Data>{0}" +
                                @"      </ExtendedData>{0}" +
                                @"    </Placemark>{0}", Environment.NewLine,
                                tx.Ctn, tx.Esn, System.Security.SecurityElement.Escape(AppSettings.TransmitterComments[tx.Ctn]),
                                tx.NewestFixTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture),
                                lat, lon,
                                tx.NewestMessageTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture),
                                mort, lowV);
            }
            sb.AppendLine(@"  </Document>");
            sb.AppendLine(@"</kml>");

            if (atLeastOne)
            {
                // The file name is fixed, so each export overwrites the previous one.
                string fileName = Path.Combine(TDC.TDC_APPLICATION_DATA, "Unit Location.kml");
                File.WriteAllText(fileName, sb.ToString());
                // Process.Start with a file path opens the file in the application registered for
                // the .kml extension.
                System.Diagnostics.Process.Start(fileName);
            }
        }
        #endregion

        #region Building list view
        private void newGsCurrentLocationAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Exports every row in the list. Rows without a fix are filtered out inside
            // GenerateGELocationReport.
            ListViewItem[] items = new ListViewItem[newGsLV.Items.Count];
            newGsLV.Items.CopyTo(items, 0);
            GenerateGELocationReport(items);
        }

        private void newGsCurrentLocationSelected_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Exports only the rows whose checkbox is ticked.
            ListViewItem[] items = new ListViewItem[newGsLV.CheckedItems.Count];
            newGsLV.CheckedItems.CopyTo(items, 0);
            GenerateGELocationReport(items);
        }

        private void newGsDownloadAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The dialog is seeded with the data manager's stored accounts, the active user and
            // the show-password flag. Its results are applied only when the dialog returns OK.
            using (ZennetiaWebUserDetails details = new ZennetiaWebUserDetails(gsDataManager.AllUsers, gsDataManager.Username, gsDataManager.ShowPasswordFlag,
                                                                               "ZennetiaWeb Globalstar Accounts"))
            {
                details.Icon = Icon;
                if (details.ShowDialog(this) == DialogResult.OK)
                {
                    // An empty active user means no account is configured. Every sync and report
                    // control is disabled and the transmitter list is cleared.
                    if (details.ActiveUser.Length == 0)
                    {
                        newGsDownloadAccount.Text = "Click Here to Configure";
                        newGsReportLabel.Enabled = false;
                        newGsReportData.Enabled = false;
                        newGsSyncStatus.Text = string.Empty;
                        newGsSyncStatus.Enabled = false;
                        newGsSyncButton.Enabled = false;
                        newGsSyncAutoCheck.Enabled = false;
                        newGsLV.Items.Clear();
                        newGsLV.Enabled = false;
                    }
                    else
                    {
                        // With an account chosen, the link shows the user name and the sync and
                        // report controls are re-enabled. The status text is blanked so that
                        // RefreshGlobalstarInfo can write fresh text.
                        newGsDownloadAccount.Text = details.ActiveUser;
                        newGsReportLabel.Enabled = true;
                        newGsReportData.Enabled = true;
                        newGsSyncStatus.Text = string.Empty;
                        newGsSyncStatus.Enabled = true;
                        newGsSyncButton.Enabled = true;
                        newGsSyncAutoCheck.Enabled = true;
                    }
                    // The accounts are saved in either branch. RefreshGlobalstarInfo then reloads
                    // the list and status from the updated manager.
                    gsDataManager.UpdateGlobalstarAccounts(details.AllUsers, details.ActiveUser);
                    gsDataManager.ShowPasswordFlag = details.ShowPassword;
                    RefreshGlobalstarInfo();
                }
            }
        }

        private void newGsSyncButton_Click(object sender, System.EventArgs e)
        {
            // The refresh that follows shows whatever transmitters and status the manager holds
            // once SyncNow returns.
            gsDataManager.SyncNow();
            RefreshGlobalstarInfo();
        }

        private void newGsSyncAutoCheck_CheckedChanged(object sender, EventArgs e)
        {
            gsDataManager.AutoSyncFlag = newGsSyncAutoCheck.Checked;
        }

        private static string FormatGlobalstarTime(DateTime dateTime)
        {
            // DateTime.MinValue is the "no time" marker throughout this code, so it shows as an
            // empty cell. Any other value is written as year.month.day hour:minute in invariant
            // culture.
            if (dateTime == DateTime.MinValue) return string.Empty;
            return dateTime.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture);
        }

        private static string FormatGlobalstarLocation(DateTime fixTime, double latitude, double longitude)
        {
            // No fix gives an empty string. RefreshGlobalstarInfo relies on this: a non-empty
            // location cell marks a row that has a position.
            if (fixTime == DateTime.MinValue) return string.Empty;

            string latString;
            // The sign becomes a hemisphere letter, and zero counts as north or east. For example,
            // latitude -12.3456789 with longitude 130.5 gives "12.34568S, 130.50000E".
            if (latitude >= 0d) latString = latitude.ToString("0.00000", CultureInfo.InvariantCulture) + "N";
            else latString = (-latitude).ToString("0.00000", CultureInfo.InvariantCulture) + "S";

            string lonString;
            if (longitude >= 0d) lonString = longitude.ToString("0.00000", CultureInfo.InvariantCulture) + "E";
            else lonString = (-longitude).ToString("0.00000", CultureInfo.InvariantCulture) + "W";

            return latString + ", " + lonString;
        }

        /// <summary>
        /// Compares two summaries for the column in newGsLVSortColumn, in the direction given by
        /// newGsLVSortAscending. A column with no case here leaves the result at 0, so the CTN/ESN
        /// fallback decides the order.
        /// </summary>
        private int SortGlobalstarTxSummary(GlobalstarDataManager.GlobalstarTxSummary t1, GlobalstarDataManager.GlobalstarTxSummary t2)
        {
            int result = 0;
            if (newGsLVSortColumn == headerCheck.Index)
            {
                // Ascending order puts checked rows before unchecked ones. Descending order
                // reverses that.
                if (t1.CheckedFlag && !t2.CheckedFlag) result = (newGsLVSortAscending ? -1 : +1);
                else if (!t1.CheckedFlag && t2.CheckedFlag) result = (newGsLVSortAscending ? +1 : -1);
            }
            else if (newGsLVSortColumn == headerCtn.Index)
            {
                if (newGsLVSortAscending) result = t1.Ctn.CompareTo(t2.Ctn);
                else result = t2.Ctn.CompareTo(t1.Ctn);
            }
            else if (newGsLVSortColumn == headerVhf.Index)
            {
                if (newGsLVSortAscending) result = t1.Vhf.CompareTo(t2.Vhf);
                else result = t2.Vhf.CompareTo(t1.Vhf);
            }
            else if (newGsLVSortColumn == headerName.Index)
            {
                // The rows are ordered by the user-given names looked up by CTN, not by any field
                // of the summary. string.CompareTo compares using the current culture.
                if (newGsLVSortAscending) result = AppSettings.TransmitterComments[t1.Ctn].CompareTo(AppSettings.TransmitterComments[t2.Ctn]);
                else result = AppSettings.TransmitterComments[t2.Ctn].CompareTo(AppSettings.TransmitterComments[t1.Ctn]);
            }
            else if (newGsLVSortColumn == headerFlags.Index)
            {
                // The flags are ranked in priority order: mortality first, then trap triggered,
                // then low voltage. Only a value of 1 counts as set. In ascending order a set flag
                // sorts first; a later flag is checked only when both rows agree on the earlier
                // ones.
                if ((t1.MortalityFlag == 1) && (t2.MortalityFlag != 1)) result = (newGsLVSortAscending ? -1 : +1);
                else if ((t1.MortalityFlag != 1) && (t2.MortalityFlag == 1)) result = (newGsLVSortAscending ? +1 : -1);
                else if ((t1.TrapTriggeredFlag == 1) && (t2.TrapTriggeredFlag != 1)) result = (newGsLVSortAscending ? -1 : +1);
                else if ((t1.TrapTriggeredFlag != 1) && (t2.TrapTriggeredFlag == 1)) result = (newGsLVSortAscending ? +1 : -1);
                else if ((t1.LowVoltageFlag == 1) && (t2.LowVoltageFlag != 1)) result = (newGsLVSortAscending ? -1 : +1);
                else if ((t1.LowVoltageFlag != 1) && (t2.LowVoltageFlag == 1)) result = (newGsLVSortAscending ? +1 : -1);
            }
            else if (newGsLVSortColumn == headerLastTx.Index)
            {
                // A missing time (MinValue) always sorts after a real time, in both directions,
                // because these branches ignore the direction flag. The direction applies only
                // when both times are present or both are missing.
                if ((t1.NewestMessageTime == DateTime.MinValue) && (t2.NewestMessageTime != DateTime.MinValue)) result = +1;
                else if ((t1.NewestMessageTime != DateTime.MinValue) && (t2.NewestMessageTime == DateTime.MinValue)) result = -1;
                else if (newGsLVSortAscending) result = t1.NewestMessageTime.CompareTo(t2.NewestMessageTime);
                else result = t2.NewestMessageTime.CompareTo(t1.NewestMessageTime);
            }
            else if (newGsLVSortColumn == headerFixTime.Index)
            {
                // Uses the same rule for fix times: transmitters that have never had a fix stay at
                // the bottom whichever way the column is sorted.
                if ((t1.NewestFixTime == DateTime.MinValue) && (t2.NewestFixTime != DateTime.MinValue)) result = +1;
                else if ((t1.NewestFixTime != DateTime.MinValue) && (t2.NewestFixTime == DateTime.MinValue)) result = -1;
                else if (newGsLVSortAscending) result = t1.NewestFixTime.CompareTo(t2.NewestFixTime);
                else result = t2.NewestFixTime.CompareTo(t1.NewestFixTime);
            }
            // Ties are broken by CTN and then ESN, always ascending, so equal keys still give a
            // fixed order between refreshes. The in-place row patching below depends on that fixed
            // order.
            if (result == 0)
            {
                result = t1.Ctn.CompareTo(t2.Ctn);
                if (result == 0) result = t1.Esn.CompareTo(t2.Esn);
            }
            return result;
        }

        /// <summary>
        /// Copies the data manager's state into the list page. This covers the report settings, the
        /// rows, link and button visibility, and the sync status line. It is called after account
        /// changes and syncs.
        /// </summary>
        private void RefreshGlobalstarInfo()
        {
            // The manager may not exist yet, and every step below reads it.
            if (gsDataManager == null) return;

            EnableDisableConvertButton();

            newGsSyncAutoCheck.Checked = gsDataManager.AutoSyncFlag;

            // Maps the stored report type to the combo box order 0 to 3. An unrecognised type
            // falls back to index 0.
            switch (gsDataManager.LastReportType)
            {
                case ZennetiaWebReportType.All: newGsReportData.SelectedIndex = 0; break;
                case ZennetiaWebReportType.SinceLastReport: newGsReportData.SelectedIndex = 1; break;
                case ZennetiaWebReportType.LastNDays: newGsReportData.SelectedIndex = 2; break;
                case ZennetiaWebReportType.DateRange: newGsReportData.SelectedIndex = 3; break;
                default: newGsReportData.SelectedIndex = 0; break;
            }

            // The stored day count is clamped into the up-down control's range, because assigning
            // Value outside Minimum..Maximum throws ArgumentOutOfRangeException. For example, with
            // Minimum 1 a stored 0 shows as 1.
            if (newGsDayUpDown.Minimum > gsDataManager.LastReportNDays) newGsDayUpDown.Value = newGsDayUpDown.Minimum;
            else if (newGsDayUpDown.Maximum < gsDataManager.LastReportNDays) newGsDayUpDown.Value = newGsDayUpDown.Maximum;
            else newGsDayUpDown.Value = gsDataManager.LastReportNDays;
            // The stored range is used only when both ends are set. Otherwise the pickers default
            // to the first day of the current UTC month through the last day of the current UTC
            // year.
            if ((gsDataManager.LastReportRangeStart != DateTime.MinValue) && (gsDataManager.LastReportRangeEnd != DateTime.MinValue))
            {
                newGsStartDate.Value = gsDataManager.LastReportRangeStart;
                newGsEndDate.Value = gsDataManager.LastReportRangeEnd;
            }
            else
            {
                newGsStartDate.Value = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
                newGsEndDate.Value = new DateTime(DateTime.UtcNow.Year, 12, 31);
            }

            GlobalstarDataManager.GlobalstarTxSummary[] txs = gsDataManager.Transmitters;
            // The array is sorted in place with globalstarSorter, so that row i of the list
            // corresponds to txs[i].
            Array.Sort(txs, globalstarSorter);

            // A change in count forces a full rebuild. With the same count, rows are matched to
            // summaries by position, and only those whose Tag does not Equals the new summary are
            // rewritten.
            if (newGsLV.Items.Count != txs.Length)
            {
                newGsLV.Items.Clear();
                for (int i = 0; i < txs.Length; ++i)
                {
                    // The cell order is: 0 checkbox, 1 CTN, 2 VHF, 3 name, 4 left empty, 5 newest
                    // message, 6 fix time, 7 location and 8 convert status. The hard-coded indexes
                    // here and below must stay in step with the column headers.
                    ListViewItem item = new ListViewItem(new string[]
                    {
                        null, txs[i].Ctn, txs[i].Vhf, AppSettings.TransmitterComments[txs[i].Ctn], null,
                        FormatGlobalstarTime(txs[i].NewestMessageTime), FormatGlobalstarTime(txs[i].NewestFixTime),
                        FormatGlobalstarLocation(txs[i].NewestFixTime, txs[i].Latitude, txs[i].Longitude), txs[i].ConvertStatus
                    });
                    item.Tag = txs[i];
                    // The location cell is drawn in the hot-track colour, marking it as the
                    // clickable cell that newGsLV_MouseUp turns into a map link.
                    item.SubItems[7].ForeColor = System.Drawing.SystemColors.HotTrack;
                    // The transmitter's Reports are stored on the status cell's Tag, next to the
                    // summary stored on the row's Tag.
                    item.SubItems[8].Tag = txs[i].Reports;
                    item.Checked = txs[i].CheckedFlag;
                    newGsLV.Items.Add(item);
                }
            }
            else
            {
                for (int i = 0; i < txs.Length; ++i)
                {
                    if (!txs[i].Equals(newGsLV.Items[i].Tag))
                    {
                        newGsLV.Items[i].SubItems[1].Text = txs[i].Ctn;
                        newGsLV.Items[i].SubItems[2].Text = txs[i].Vhf;
                        newGsLV.Items[i].SubItems[3].Text = AppSettings.TransmitterComments[txs[i].Ctn];
                        newGsLV.Items[i].SubItems[5].Text = FormatGlobalstarTime(txs[i].NewestMessageTime);
                        newGsLV.Items[i].SubItems[6].Text = FormatGlobalstarTime(txs[i].NewestFixTime);
                        newGsLV.Items[i].SubItems[7].Text = FormatGlobalstarLocation(txs[i].NewestFixTime, txs[i].Latitude, txs[i].Longitude);
                        newGsLV.Items[i].SubItems[8].Text = txs[i].ConvertStatus;
                        newGsLV.Items[i].SubItems[8].Tag = txs[i].Reports;
                        newGsLV.Items[i].Tag = txs[i];
                        newGsLV.Items[i].Checked = txs[i].CheckedFlag;
                    }
                }
            }

            // A non-empty location cell means the row has a fix. Each loop stops at the first
            // match. atLeastOneChecked enables the export link for checked rows; atLeastOne
            // decides whether the export links are shown at all.
            bool atLeastOneChecked = false;
            for (int i = 0; (i < newGsLV.CheckedItems.Count) && !atLeastOneChecked; ++i)
                if (newGsLV.CheckedItems[i].SubItems[7].Text.Length > 0) atLeastOneChecked = true;

            bool atLeastOne = false;
            for (int i = 0; (i < newGsLV.Items.Count) && !atLeastOne; ++i)
                if (newGsLV.Items[i].SubItems[7].Text.Length > 0) atLeastOne = true;

            newGsLV.Enabled = newGsLV.Items.Count > 0;
            // The location links and the convert/stop swap apply only when the source is Recon.
            // For other sources both links are hidden.
            if (sourceType == SourceDataType.Recon)
            {
                newGsCurrentLocationAll.Visible = atLeastOne;
                newGsCurrentLocationSelected.Visible = atLeastOne;
                // This is captured before the buttons swap. If the stop button had focus and
                // conversion has just ended, focus moves to the convert button so it does not stay
                // on a control that is about to be hidden.
                bool stopVisible = (stopButton.Visible && stopButton.Focused && !gsDataManager.BusyConverting);
                stopButton.Visible = gsDataManager.BusyConverting;
                convertButton.Visible = !gsDataManager.BusyConverting;
                if (stopVisible) convertButton.Focus();
            }
            else
            {
                newGsCurrentLocationAll.Visible = false;
                newGsCurrentLocationSelected.Visible = false;
            }
            // The account cannot be changed while a conversion is running.
            newGsDownloadAccount.Enabled = !gsDataManager.BusyConverting;
            newGsCurrentLocationSelected.Enabled = atLeastOneChecked;

            // The status line uses an order of precedence. The manager's own status text comes
            // first. The line is blank if no sync was ever tried or no user is set. It reports
            // success when the last success equals the last attempt; otherwise it reports an error
            // built from the result code.
            string status = gsDataManager.Status;
            if (status.Length > 0) newGsSyncStatus.Text = status;
            else if (gsDataManager.LastSyncAttempt == DateTime.MinValue) newGsSyncStatus.Text = string.Empty;
            else if (gsDataManager.Username.Length == 0) newGsSyncStatus.Text = string.Empty;
            else if (gsDataManager.LastSyncSuccessful == gsDataManager.LastSyncAttempt)
                newGsSyncStatus.Text = "Last Sync @ " + FormatGlobalstarTime(gsDataManager.LastSyncSuccessful) + " UTC";
            else
            {
                string error = string.Empty;
                // Result codes 2, 3 and -2 have their own messages, and any other code reads
                // "Unknown error". Code -2 adds a note on Windows NT versions with a major version
                // below 6.
                if (gsDataManager.LastSyncResultCode == 2) error = "Invalid Username";
                else if (gsDataManager.LastSyncResultCode == 3) error = "Invalid Password";
                else if (gsDataManager.LastSyncResultCode == -2)
                {
                    error = "Could not connect to Zennetia Web";
                    if ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major < 6))
                        error += " (XP not supported)";
                }
                else error = "Unknown error";

                newGsSyncStatus.Text = error + " @ " + FormatGlobalstarTime(gsDataManager.LastSyncAttempt) + " UTC";
                // A failed attempt also shows the time of the last success, if there ever was one.
                if (gsDataManager.LastSyncSuccessful != DateTime.MinValue)
                    newGsSyncStatus.Text += ", Last Successful @ " + FormatGlobalstarTime(gsDataManager.LastSyncSuccessful);
            }

            newGsLastReportLabel.Text = string.Empty;
        }
        #endregion
        #region SST Handling

        string SstFile
        {
            get { return sstFile; }
            // Setting the path enables the CTN and results controls only for a non-null, non-empty
            // path, so the two always agree.
            set
            {
                sstFile = value;
                bool fileSelected = ((sstFile != null) && (sstFile.Length > 0));
                sstCtnLabel.Enabled = fileSelected;
                sstCtnBox.Enabled = fileSelected;
                sstResultsLabel.Enabled = fileSelected;
                sstResultsBox.Enabled = fileSelected;
            }
        }

        /// <summary>
        /// Opens the selected file as a record set. If the path is empty, or the constructor
        /// rejects the file with ArgumentException, it returns an empty record set instead of
        /// throwing.
        /// </summary>
        private IDatalog BuildSstRecordSet()
        {
            IDatalog recordSet;
            if (SstFile.Length > 0)
            {
                try { recordSet = new DatalogRecordSet(SstFile); }
                catch (ArgumentException) { recordSet = new DatalogRecordSet(); }
            }
            else recordSet = new DatalogRecordSet();
            return recordSet;
        }

        private void SstOnNoRecords(DatalogDecoder decoder)
        {
            string message = "The selected datalog contains no valid records.";
            MessageBox.Show(this, message, "Zennetia Data Converter - SST File Empty", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void SstOnDecodeFailure(DatalogDecoder decoder, string errorMsg)
        {
            string message = "The datalog conversion failed unexpectedly." + Environment.NewLine + Environment.NewLine + errorMsg;
            MessageBox.Show(this, message, "Zennetia Data Converter - SST Conversion Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void SstOnUnauthorizedModel(DatalogDecoder decoder, string model)
        {
            StringBuilder sb = new StringBuilder(1000);
            // {0} is a line break and {1} is the model name, which is quoted in the message.
            sb.AppendFormat(CultureInfo.InvariantCulture, @"You do not have the proper authorization code to convert data from model ""{1}"".{0}Zennetia Data Converter did not convert the datalog.", Environment.NewLine, model);
            MessageBox.Show(this, sb.ToString(), "Zennetia Data Converter - Unauthorized Model", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            sb.Length = 0;
        }

        private void SstDecodeUpdateProgress(DatalogDecoder decoder, string progress, double percentageComplete)
        {
            sstResultsBox.Text = progress;
            // Decoding progress fills only the first 90 percent of the bar; the last 10 are for
            // the report steps. For example, 50 percent decoded sets the bar to 45.
            UpdateProgressBar(datalogProgressBar, (int)(0 + 90d*percentageComplete/100d), 100);
        }

        /// <summary>
        /// Called when the decoder finishes. A non-empty decoded file starts report building, and
        /// the chain continues in OnSstReportAddRecordsCompleted and then OnSstReportsCompleted. An
        /// empty decoded file ends the run here with an error message.
        /// </summary>
        private void SstOnDecodeCompletion(DatalogDecoder decoder)
        {
            string decodedFile = String.Empty;
            if (sstDecoder != null) decodedFile = sstDecoder.GetDecodedFile();

            if (sstDecoder != null)
                if (decodedFile.Length != 0)
                {
                    // Report step 0 of 2 puts the bar at 90.
                    SstReportUpdateProgress("Creating report...", 0, 2, null);
                    // Cleared so that a factory report from an earlier run is not listed with this
                    // run's files.
                    sstSpyglassReport = String.Empty;

                    string factoryReportFile = String.Empty;

                    // For factory users, the decoded file is also copied to the report folder as
                    // "Factory Report - <CTN>.csv". An existing copy has its attributes reset to
                    // Normal first, so that the overwrite can replace a read-only file. The new
                    // copy is then stamped and set read-only again.
                    if (Authorization.IsFactoryUser)
                    {
                        string factoryReportName = "Factory Report" + " - " + sstDecoder.Ctn;
                        factoryReportFile = String.Empty;
                        // A path Path.Combine rejects leaves the name empty, and the copy is
                        // skipped.
                        try { factoryReportFile = Path.Combine(AppSettings.ReportDestDir, factoryReportName + ".csv"); }
                        catch (ArgumentException) { }
                        if (factoryReportFile.Length > 0) try
                            {
                                if (File.Exists(factoryReportFile)) File.SetAttributes(factoryReportFile, FileAttributes.Normal);
                                File.Copy(decodedFile, factoryReportFile, true);
                                File.SetCreationTime(factoryReportFile, DateTime.Now);
                                File.SetAttributes(factoryReportFile, FileAttributes.ReadOnly);
                                // The path is recorded only after every file step succeeds. A
                                // failure goes to HandleSpyglassError through Invoke and leaves
                                // the path empty, so no factory report is listed.
                                sstSpyglassReport = factoryReportFile;
                            }
                            catch (Exception) {
                                this.Invoke(new HandleSpyglassReportError(HandleSpyglassError), new Object[] { factoryReportFile });
                            }
                    }

                    string comment = String.Empty;
                    // The unit comment is looked up by the decoder's CTN in the spread-spectrum
                    // unit list. An unknown CTN gives index -1 and an empty comment.
                    int ssUnitPosition = Array.IndexOf(AppSettings.AllSpreadSpectrumUnits.Ctns, sstDecoder.Ctn);
                    if (ssUnitPosition >= 0) comment = AppSettings.AllSpreadSpectrumUnits[ssUnitPosition].Comment;

                    // The report is built from the current settings. Event columns appear only for
                    // factory users who also have ShowEventColumns turned on.
                    sstReport = Report.CreateSstReport(sstDecoder.Ctn, comment, sstFile,
                                                       AppSettings.GpsDirectionFormat, AppSettings.GpsUTMDatumType,
                                                       AppSettings.RepeatUnitId, AppSettings.ShowSeparateTimeColumns,
                                                       AppSettings.DiscardSensorData, AppSettings.LimitRows65K,
                                                       true, AppSettings.ShowGoogleEarthLocationNames,
                                                       ((Authorization.IsFactoryUser) && (AppSettings.ShowEventColumns)),
                                                       this);

                    // Append-error handlers are needed only when data is appended to an existing
                    // report file.
                    if (AppSettings.ReportFileMode == ReportFileMode.AppendDataToFile)
                    {
                        sstReport.HandleDifferentDataSource = new Report.AppendError(HandleWrongDataSourceAppendError);
                        sstReport.HandleIncompleteOrInvalidReport = new Report.AppendError(HandleGenericAppendError);
                        sstReport.HandleReadError = new Report.AppendError(HandleAppendReadError);
                    }

                    // The report also receives the decoder's resolution and range, before the
                    // decoded records are added.
                    sstReport.AddResolutionAndRange(decoder.ResolutionAndRange);

                    Report.ReportCallback callback = new Report.ReportCallback(OnSstReportAddRecordsCompleted);
                    // Loading runs asynchronously. OnSstReportAddRecordsCompleted receives the
                    // result and starts the disk write.
                    sstReport.BeginAddRecordSetFromFile(decodedFile, callback, this);
                }
                else
                {
                    // No decoded file means there is nothing to report, so the run is finished at
                    // once.
                    sstResultsBox.Text = "Error: Could not convert TSF file.";
                    OnSstConversionFinished();
                }
        }

        /// <summary>
        /// Maps report steps onto the last 10 percent of the bar; for example, step 1 of 2 gives 90
        /// + 10*1/2 = 95. Empty text keeps the previous message. Reaching the last step ends the
        /// conversion, and the callers here always pass 2 as the total.
        /// </summary>
        private void SstReportUpdateProgress(string resultText, int stepsComplete, int totalSteps, GeneratedFile[] reportList)
        {
            sstResultsBox.GeneratedFiles = reportList;
            if (resultText.Length > 0) sstResultsBox.Text = resultText;
            UpdateProgressBar(datalogProgressBar, 90 + 10*stepsComplete/totalSteps, 100);
            if (stepsComplete == totalSteps) OnSstConversionFinished();
        }

        /// <summary>
        /// Final stage of the chain, called when the disk write completes. It builds the result
        /// text and file list, moves the source file if that setting is on, and reports step 2 of
        /// 2, which ends the run.
        /// </summary>
        private void OnSstReportsCompleted(Report report, IAsyncResult asyncResult)
        {
            GeneratedFile[] reportList = null;
            try
            {
                string resultText;

                Report.WriteResult result = report.EndWriteToDisk(asyncResult);

                // Results from a report that is no longer the current one are ignored.
                // OnSstConversionFinished sets sstReport to null, so a run that was stopped
                // reports nothing further.
                if (report == sstReport)
                {
                    if (result == Report.WriteResult.Success)
                    {
                        string[] fileNames = report.GenericFileNames;
                        // The factory report is not produced by Report, so its name is appended to
                        // the report's own file names.
                        if (sstSpyglassReport.Length > 0)
                        {
                            Array.Resize(ref fileNames, fileNames.Length + 1);
                            fileNames[fileNames.Length - 1] = Path.GetFileName(sstSpyglassReport);
                        }

                        // The label takes a plural form for more than one file. For example, two
                        // files give "Reports: a.csv, b.csv".
                        resultText = string.Format(CultureInfo.InvariantCulture, "Report{0}: ", fileNames.Length == 1 ? string.Empty : "s");
                        resultText += Path.GetFileName(fileNames[0]);
                        for (int i = 1; i < fileNames.Length; ++i) resultText += ", " + Path.GetFileName(fileNames[i]);

                        // The same factory report is appended to the generated-file list as a CSV
                        // entry, so the results box lists it with the other outputs.
                        reportList = report.GeneratedFiles;
                        if (sstSpyglassReport.Length > 0)
                        {
                            Array.Resize(ref reportList, reportList.Length + 1);
                            reportList[reportList.Length - 1] = new GeneratedFile(Path.GetFileName(sstSpyglassReport), new string[] { sstSpyglassReport },
                                                                                 GeneratedFile.GeneratedFileType.Csv);
                        }

                        // The source file is moved only when the setting is on, the decoder still
                        // exists and processed data, and the destination folder exists. This must
                        // come before the final progress call, because that call ends the run and
                        // disposes and clears sstDecoder.
                        if ((AppSettings.MoveSourceFiles) && (sstDecoder != null) && (sstDecoder.DataProcessedFlag) && (Directory.Exists(AppSettings.MoveSourceFilesDest))) try
                            {
                                string newFileName = Path.Combine(AppSettings.MoveSourceFilesDest, Path.GetFileName(this.SstFile));
                                File.Move(this.SstFile, newFileName);
                            }
                            catch
                            {
                                MessageBox.Show(this, @"TDC failed to move the SST source file to the ""Old Source Data"" folder." +
                                    Environment.NewLine + Environment.NewLine + @"There may already be a file in that folder with the same name," +
                                    Environment.NewLine + @"or TDC might not have proper permissions to move the file from" +
                                    Environment.NewLine + @"its current location to the ""Old Source Data"" folder.", @"Zennetia Data Converter - Unable to Move File",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                    }
                    else
                    {
                        // An append error gets a short text only; the collected append errors are
                        // shown by DisplayAllAppendErrors when the run finishes. Any other failure
                        // is passed to HandleReportFailure.
                        if (result == Report.WriteResult.AppendError) resultText = "Append report failed";
                        else
                        {
                            HandleReportFailure(report, result);
                            resultText = "Report failed";
                        }
                    }
                    // Step 2 of 2 fills the bar and calls OnSstConversionFinished.
                    SstReportUpdateProgress(resultText, 2, 2, reportList);
                }
            }
            catch (InvalidOperationException) { }

            // Drops the reference only if this callback still belongs to the current report.
            if (report == sstReport) sstReport = null;
        }

        private void OnSstReportAddRecordsCompleted(Report report, IAsyncResult asyncResult)
        {
            // The async load is completed first, even for a report that is no longer current.
            report.EndAddRecordSetFromFile(asyncResult);

            // Only the current report continues to the write step; a stopped run does not.
            if (report == sstReport)
            {
                // Step 1 of 2 sets the bar to 95 before the asynchronous write to the report
                // folder starts. OnSstReportsCompleted receives its result.
                SstReportUpdateProgress("Writing report to disk...", 1, 2, null);
                Report.ReportCallback callback = new Report.ReportCallback(OnSstReportsCompleted);
                report.BeginWriteToDisk(AppSettings.ReportDestDir, AppSettings.ReportFileMode, callback, this);
            }
        }

        /// <summary>
        /// Ends an SST run, whether it completed, failed or was stopped. It shows any collected
        /// append errors, disposes the decoder, aborts any report still running, and restores the
        /// controls, cursor and progress bar.
        /// </summary>
        private void OnSstConversionFinished()
        {
            // Append errors are shown first, before the report that collected them is aborted and
            // released below.
            DisplayAllAppendErrors();
            if (sstDecoder != null)
            {
                sstDecoder.Dispose();
                sstDecoder = null;
            }
            if (sstReport != null)
            {
                // A report still set here has not reached its last step, so its pending
                // asynchronous work is aborted.
                sstReport.AbortAsync();
                sstReport = null;
            }

            optionsMenu.Enabled = true;
            downloadSstPictureBox.Enabled = true;
            downloadSstLinkLabel.Enabled = true;
            // The configure controls stay disabled while sstActiveFlag is set. The other controls
            // are re-enabled unconditionally.
            configureSstPictureBox.Enabled = !sstActiveFlag;
            configureSstLinkLabel.Enabled = !sstActiveFlag;
            browseSstFileButton.Enabled = true;
            convertButton.Show();
            stopButton.Hide();
            EnableDisableConvertButton();
            browseSstFileButton.Focus();

            Cursor = Cursors.Default;
            datalogProgressBar.Value = 0;
            datalogProgressBar.Visible = false;
        }

        private void SstUnits_Changed(object sender, SpreadSpectrumUnitEventArgs e)
        {
            // A change to the spread-spectrum units refreshes the unit display for the current
            // source type. Other source types ignore the event.
            if (sourceType == SourceDataType.DatalogFromFile) UpdateDatalogUnit();
            else if (sourceType == SourceDataType.SstFromFile) UpdateSstUnit();
        }
        #endregion
    }
}
