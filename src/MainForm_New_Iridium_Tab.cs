/*
 * Runs the Iridium tab of the main form and part of the live-uplink setup. RefreshIridiumInfo
 * copies the state of irDataManager into the tab's controls: account, sync status, report settings
 * and the sorted transmitter summaries. The event handlers call into the manager and then refresh
 * again. Each list row keeps its IridiumTxSummary in Tag, and the hover tooltip, the click
 * handlers and the KML export read it back from there, all using the same sub-item indices 0 to 8.
 * The uplink methods lend a LiveUplinkCommunication to the log uplink form and take it back,
 * reusing the form's own connection when the port matches.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Windows.Forms.VisualStyles;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Management;

namespace Zennetia.Tdc
{
	partial class MainForm
	{
		#region ***** events *****

		/// <summary>
		/// Polls the mouse to build a hover tooltip. If the pointer has stayed within the system
		/// hover rectangle since the last tick, the timer stops and one tooltip is shown. If it
		/// moved but is still inside the list, the new position is stored and the timer keeps
		/// running. Otherwise the timer stops.
		/// </summary>
		private void newIrLVToolTipTimer_Tick(object sender, System.EventArgs e)
		{
			Point ptMousePos = newIrLV.PointToClient(Control.MousePosition);
			if (Math.Abs(ptMousePos.X - newIrLVLastHoverPos.X) <= SystemInformation.MouseHoverSize.Width
			 && Math.Abs(ptMousePos.Y - newIrLVLastHoverPos.Y) <= SystemInformation.MouseHoverSize.Height
			 && sourceType == SourceDataType.IridiumNew)
			{
				// Stopping here means the tooltip is shown once per hover; the timer has to be
				// started again from outside for the next one.
				newIrLVToolTipTimer.Stop();

				string text = string.Empty;
				ListViewHitTestInfo info = newIrLV.HitTest(ptMousePos);
				if (info != null && info.Item != null)
				{
					// HitTest can report a row even when the point lies outside that row's bounds,
					// so only points inside the row get a row tooltip.
					if (info.Item.Bounds.Contains(ptMousePos))
					{
						IridiumDataManager.IridiumTxSummary its = info.Item.Tag as IridiumDataManager.IridiumTxSummary;
						if (its != null && info.SubItem != null)
						{
							// The sub-item index picks the column: 0 check box, 3 name, 4 status,
							// 5 last transmission, 6 last fix, 7 map link. Other columns give no
							// row tooltip.
							switch (info.Item.SubItems.IndexOf(info.SubItem))
							{
								case 0:
									text = "Check the unit to include in Reports.";
									break;

								case 3:
									text = "Click here to assign a name to CTN " + its.Ctn + ".";
									break;

								// Status parts are joined with ", ". For example, with
								// MortalityFlag 0, TrapTriggeredFlag -1, SwsFailsafeFlag 0 and
								// LowVoltageFlag 1 on CTN 123, the text is "CTN 123: Animal is
								// alive, Battery voltage is low".
								case 4:
									if (its.MortalityFlag != -1)
									{
										if (text.Length > 0) text += ", ";
										if (its.MortalityFlag == 1)
											text += "Mortality is detected";
										else
											text += "Animal is alive";
									}

									if (its.TrapTriggeredFlag != -1)
									{
										if (text.Length > 0) text += ", ";
										if (its.TrapTriggeredFlag == 1)
											text += "Trap is triggered";
										else
											text += "Trap is set";
									}

									// For the saltwater flag, the value that skips the part is 0,
									// not -1 as for the other flags.
									if (its.SwsFailsafeFlag != 0)
									{
										if (text.Length > 0) text += ", ";
										if (its.SwsFailsafeFlag == 1)
											text += "Saltwater sensor is malfunctioning";
										else
											text += "Saltwater sensor is OK";
									}

									if (its.LowVoltageFlag != -1)
									{
										if (text.Length > 0) text += ", ";
										if (its.LowVoltageFlag == 1)
											text += "Battery voltage is low";
										else
											text += "Battery voltage is OK";
									}

									if (text.Length > 0)
										text = "CTN " + its.Ctn + ": " + text;

									break;

								case 5:
									if (its.NewestMessageTime != DateTime.MinValue)
										text = "The last successful Iridium transmission for CTN " + its.Ctn + " was at "
											 + its.NewestMessageTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ".";
									break;

								case 6:
									if (its.NewestLocationTime != DateTime.MinValue)
										text = "The last successful GPS fix for CTN " + its.Ctn + " was at "
											 + its.NewestLocationTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + ".";
									break;

								case 7:
									if (its.NewestLocationTime != DateTime.MinValue)
										text = "Click here to view the current location of CTN " + its.Ctn + " in Google Maps.";
									break;
							}
						}
					}
				}

				// A pointer above the top item's upper edge is taken to be over the column header.
				// The header text overrides any row text chosen above.
				if (newIrLV.TopItem != null)
				{
					if (newIrLV.TopItem.Bounds.Top > ptMousePos.Y)
					{
						// Hit-testing at the same X on the top item's top edge finds the column
						// under the header point.
						info = newIrLV.HitTest(ptMousePos.X, newIrLV.TopItem.Bounds.Top);
						if (info != null && info.Item != null && info.SubItem != null)
						{
							int subItemIndex = info.Item.SubItems.IndexOf(info.SubItem);
							switch (subItemIndex)
							{
								case 0:
									text = "Click here to select or deselect all units for Reports.";
									break;
								case 1:
									text = "Click here to sort all units by CTN";
									break;
								case 2:
									text = "Click here to sort all units by VHF frequency";
									break;
								case 3:
									text = "Click here to sort all units by the assigned name";
									break;
								case 4:
									text = "Click here to sort all units by status";
									break;
								case 5:
									text = "Click here to sort all units by the time of the last successful Iridium transmission";
									break;
								case 6:
									text = "Click here to sort all units by the time of the last successful GPS fix";
									break;
								case 7:
									text = "This column displays links for mapping the newest location for each unit in Google Maps.";
									break;
								case 8:
									text = "After generating reports, this column displays the name (and a link) for each generated report.";
									break;
							}

							// Only the sortable columns 1 to 6 get a suffix. A column that is not
							// the current sort column gets a plain full stop; the current one
							// names the opposite of the present newIrLVSortAscending direction.
							if (subItemIndex >= 1 && subItemIndex <= 6)
							{
								if (subItemIndex != newIrLVSortColumn)
									text += ".";
								else if (newIrLVSortAscending)
									text += " in descending order.";
								else
									text += " in ascending order.";
							}
						}
					}
				}

				// An empty text clears any old tooltip. Otherwise the tooltip is shown for 4000
				// ms, half a font height above the pointer.
				if (text.Length <= 0)
					tt.SetToolTip(newIrLV, string.Empty);
				else
					tt.Show(text, newIrLV, ptMousePos.X, ptMousePos.Y - Font.Height / 2, 4000);
			}
			else
			{
				if (sourceType == SourceDataType.IridiumNew && newIrLV.ClientRectangle.Contains(ptMousePos))
				{
					newIrLVLastHoverPos = ptMousePos;
				}
				else
				{
					newIrLVToolTipTimer.Stop();
				}
			}
		}

		/// <summary>
		/// Handles left clicks on the two clickable cells: the location column opens a map link,
		/// and the name column opens the transmitter details dialog.
		/// </summary>
		private void newIrLV_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				ListViewHitTestInfo info = newIrLV.HitTest(e.Location);
				if (info != null && info.Item != null)
				{
					// Both branches first check that the sub-item exists at the column's index,
					// since a row built with fewer sub-items would make the indexer throw.
					if (info.Item.Bounds.Contains(e.Location)
					 && info.SubItem != null 
					 && info.Item.SubItems.Count > headerIrLocation.Index 
					 && info.Item.SubItems[headerIrLocation.Index] == info.SubItem)
					{
						// User clicked the location link
						IridiumDataManager.IridiumTxSummary its = info.Item.Tag as IridiumDataManager.IridiumTxSummary;
						if (its != null && its.NewestLocationTime != DateTime.MinValue)
						{
							string lat = its.Latitude.ToString("0.00000", CultureInfo.InvariantCulture);
							string lon = its.Longitude.ToString("0.00000", CultureInfo.InvariantCulture);
							// The coordinates are written in invariant culture with five decimals,
							// so the decimal separator is always a dot. For example, -12.5 and
							// 130.25 give "q=-12.50000,130.25000".
							string link = "https://maps.google.com/maps?t=k&q=" + lat + "," + lon;
							// BeginInvoke queues the link display on the UI thread, so it runs
							// after this mouse event has finished.
							this.BeginInvoke(displayLinkDelegate, link);
						}
					}
					else if (info.Item.Bounds.Contains(e.Location)
					 && info.SubItem != null 
					 && info.Item.SubItems.Count > headerIrName.Index 
					 && info.Item.SubItems[headerIrName.Index] == info.SubItem)
					{
						// User clicked the Name field
						IridiumDataManager.IridiumTxSummary its = info.Item.Tag as IridiumDataManager.IridiumTxSummary;
						if (its != null)
						{
							// The name is kept in AppSettings.TransmitterComments under the CTN,
							// not in the summary object.
							string orig = AppSettings.TransmitterComments[its.Ctn];
							string newName = orig;
							using (IridiumTransmitterDetails form = new IridiumTransmitterDetails(its, orig, Authorization.IsFactoryUser))
							{
								// GetTxDetails receives the form's UpdateTxDetails as a callback
								// to fill in details while the dialog is open.
								irDataManager.GetTxDetails(its.Ctn, form.UpdateTxDetails);
								form.Icon = this.Icon;
								if (form.ShowDialog(this) == DialogResult.OK)
									newName = form.TransmitterName;
							}
							// The setting and the visible cell are written only when the name
							// actually changed; Cancel leaves newName equal to orig.
							if (orig != newName)
							{
								AppSettings.TransmitterComments[its.Ctn] = newName;
								info.Item.SubItems[headerIrName.Index].Text = newName;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a KML document with one placemark per unit that has a GPS fix, writes it to the
		/// application data folder and opens it with the shell's handler for .kml files.
		/// </summary>
		private void GenerateGELocationReportIridium(ListViewItem[] items)
		{
			// Create the kml
			if (items.Length == 0)
				return;
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<?xml version=\"1.0\"?>");
			sb.AppendLine("<kml xmlns=\"http://earth.google.com/kml/2.2\">");
			sb.AppendLine("  <Document>");
			sb.AppendLine("    <open>1</open>");
			sb.AppendLine("    <Style id=\"GPS\">");
			sb.AppendLine("      <IconStyle>");
			sb.AppendLine("        <Icon>");
			sb.AppendLine("          <href>https://maps.google.com/mapfiles/kml/paddle/G.png</href>");
			sb.AppendLine("        </Icon>");
			sb.AppendLine("      </IconStyle>");
			sb.AppendLine("      <BalloonStyle>");
			// The balloon template fills $[name] placeholders from the ExtendedData entries
			// written for each placemark below.
			sb.AppendLine("        <text><![CDATA[<b>CTN:</b> $[ctn]<br><b>VHF:</b> $[vhf]<br><b>Name:</b> $[name]<br><b>Time:</b> $[time]<br><b>Latitude:</b>: $[latitude]<br><b>Longitude:</b>: $[longitude]<br><b>Transmit:</b>: $[lastTx]<br><b>Mortality:</b>: $[mortality]<br><b>Low Voltage:</b>: $[voltage]<br>]]>$[description]</text>");
			sb.AppendLine("      </BalloonStyle>");
			sb.AppendLine("    </Style>");
			// A second style that differs only in its icon; placemarks whose location is a QFP fix
			// refer to this one.
			sb.AppendLine("    <Style id=\"QFP\">");
			sb.AppendLine("      <IconStyle>");
			sb.AppendLine("        <Icon>");
			sb.AppendLine("          <href>https://maps.google.com/mapfiles/kml/paddle/Q.png</href>");
			sb.AppendLine("        </Icon>");
			sb.AppendLine("      </IconStyle>");
			sb.AppendLine("      <BalloonStyle>");
			sb.AppendLine("        <text><![CDATA[<b>CTN:</b> $[ctn]<br><b>VHF:</b> $[vhf]<br><b>Name:</b> $[name]<br><b>Time:</b> $[time]<br><b>Latitude:</b>: $[latitude]<br><b>Longitude:</b>: $[longitude]<br><b>Transmit:</b>: $[lastTx]<br><b>Mortality:</b>: $[mortality]<br><b>Low Voltage:</b>: $[voltage]<br>]]>$[description]</text>");
			sb.AppendLine("      </BalloonStyle>");
			sb.AppendLine("    </Style>");

			// Stays false when none of the items has a fix, and then no file is written or opened.
			bool generate = false;
			foreach (ListViewItem item in items)
			{
				IridiumDataManager.IridiumTxSummary its = item.Tag as IridiumDataManager.IridiumTxSummary;
				if (its != null && its.NewestLocationTime != DateTime.MinValue)
				{
					generate = true;

					string lat = its.Latitude.ToString("0.00000", CultureInfo.InvariantCulture);
					string lon = its.Longitude.ToString("0.00000", CultureInfo.InvariantCulture);

					// "?" means the flag is -1 (unknown), "Yes" means 1, and any other value means
					// "No".
					string mortality = "?";
					if (its.MortalityFlag != -1)
					{
						mortality = "No";
						if (its.MortalityFlag == 1)
							mortality = "Yes";
					}

					string voltage = "?";
					if (its.LowVoltageFlag != -1)
					{
						voltage = "No";
						if (its.LowVoltageFlag == 1)
							voltage = "Yes";
					}

					string style = its.LocationIsQfp ? "#QFP" : "#GPS";
					// Format argument 0 is the newline, and 1 to 10 fill the fields. The
					// coordinates element uses {6},{5} because KML expects longitude before
					// latitude. Only the user-entered name is XML-escaped.
					sb.AppendFormat("    <Placemark>{0}      <name>{1}</name>{0}      <styleUrl>{10}</styleUrl>{0}      <Point>{0}        <coordinates>{6},{5}</coordinates>{0}      </Point>{0}      <ExtendedData>{0}        <Data name=\"ctn\">{0}          <value>{1}</value>{0}        </Data>{0}        <Data name=\"vhf\">{0}          <value>{2}</value>{0}        </Data>{0}        <Data name=\"name\">{0}          <value>{3}</value>{0}        </Data>{0}        <Data name=\"time\">{0}          <value>{4}</value>{0}        </Data>{0}        <Data name=\"latitude\">{0}          <value>{5}</value>{0}        </Data>{0}        <Data name=\"longitude\">{0}          <value>{6}</value>{0}        </Data>{0}        <Data name=\"lastTx\">{0}          <value>{7}</value>{0}        </Data>{0}        <Data name=\"mortality\">{0}          <value>{8}</value>{0}        </Data>{0}        <Data name=\"voltage\">{0}          <value>{9}</value>{0}        </Data>{0}      </ExtendedData>{0}    </Placemark>{0}", Environment.NewLine, its.Ctn, its.Vhf, System.Security.SecurityElement.Escape(AppSettings.TransmitterComments[its.Ctn]), its.NewestLocationTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture), lat, lon, its.NewestMessageTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture), mortality, voltage, style);
				}
			}

			sb.AppendLine("  </Document>");
			sb.AppendLine("</kml>");

			if (generate)
			{
				string filename = Path.Combine(TDC.TDC_APPLICATION_DATA, "Unit Location.kml");
				// Each export overwrites the same file name.
				File.WriteAllText(filename, sb.ToString());
				Process.Start(filename);
			}
		}

		/// <summary>
		/// Exports every row in the list, whether checked or not.
		/// </summary>
		private void newIrCurrentLocationAll_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ListViewItem[] items = new ListViewItem[newIrLV.Items.Count];
			newIrLV.Items.CopyTo(items, 0);
			GenerateGELocationReportIridium(items);
		}

		/// <summary>
		/// Exports only the checked rows. When nothing is checked, the empty array makes the export
		/// return at once.
		/// </summary>
		private void newIrCurrentLocationSelected_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ListViewItem[] items = new ListViewItem[newIrLV.CheckedItems.Count];
			newIrLV.CheckedItems.CopyTo(items, 0);
			GenerateGELocationReportIridium(items);
		}

		/// <summary>
		/// Opens the account dialog. On OK it enables or disables the tab's controls, saves the
		/// accounts to the data manager and refreshes.
		/// </summary>
		private void newIrDownloadAccount_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			using (ZennetiaWebUserDetails form = new ZennetiaWebUserDetails(irDataManager.AllUsers, irDataManager.Username, irDataManager.ShowPasswordFlag, "ZennetiaWeb Iridium Accounts"))
			{
				form.Icon = this.Icon;
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					// An empty active user means no account is configured, so the list is cleared
					// and the sync and report controls are disabled.
					if (form.ActiveUser.Length == 0)
					{
						this.newIrDownloadAccount.Text = "Click Here to Configure";
						this.newIrReportLabel.Enabled = false;
						this.newIrReportData.Enabled = false;
						this.newIrSyncStatus.Text = string.Empty;
						this.newIrSyncStatus.Enabled = false;
						this.newIrSyncButton.Enabled = false;
						this.newIrSyncAutoCheck.Enabled = false;
						newIrLV.Items.Clear();
						newIrLV.Enabled = false;
					}
					else
					{
						this.newIrDownloadAccount.Text = form.ActiveUser;
						this.newIrReportLabel.Enabled = true;
						this.newIrReportData.Enabled = true;
						// This is placeholder text; the RefreshIridiumInfo call below replaces it
						// when the manager reports a status or a past sync attempt.
						this.newIrSyncStatus.Text = "Loading Data ...";
						this.newIrSyncStatus.Enabled = true;
						this.newIrSyncButton.Enabled = true;
						this.newIrSyncAutoCheck.Enabled = true;
					}

					// The accounts must be saved to the manager before RefreshIridiumInfo, which
					// reads Username and the sync state from it.
					irDataManager.UpdateIridiumAccounts(form.AllUsers, form.ActiveUser);
					irDataManager.ShowPasswordFlag = form.ShowPassword;

					RefreshIridiumInfo();
				}
			}
		}

		private void newIrSyncButton_Click(object sender, System.EventArgs e)
		{
			// Refreshing right after the sync request shows whatever Status the manager reports at
			// that moment.
			irDataManager.SyncNow();
			RefreshIridiumInfo();
		}

		private void newIrSyncAutoCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			this.irDataManager.AutoSyncFlag = this.newIrSyncAutoCheck.Checked;
		}

		#endregion


		#region ***** "processing" methods *****
		
		/// <summary>
		/// Formats to minute precision in invariant culture, for example "2020.03.07 14:05".
		/// DateTime.MinValue marks "never" and becomes an empty string.
		/// </summary>
		private static string FormatIridiumTime(DateTime dateTime)
		{
			if (dateTime == DateTime.MinValue)
				return string.Empty;

			return dateTime.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes hemisphere letters in place of signs. For example, -12.5 and 130.25 give
		/// "12.50000S, 130.25000E". Zero counts as N or E, and an empty string means there is no
		/// fix.
		/// </summary>
		private static string FormatIridiumLocation(DateTime fixTime, double latitude, double longitude)
		{
			if (fixTime == DateTime.MinValue)
				return string.Empty;

			string lat;
			if (latitude >= 0)
				lat = latitude.ToString("0.00000", CultureInfo.InvariantCulture) + "N";
			else
				lat = (-latitude).ToString("0.00000", CultureInfo.InvariantCulture) + "S";

			string lon;
			if (longitude >= 0)
				lon = longitude.ToString("0.00000", CultureInfo.InvariantCulture) + "E";
			else
				lon = (-longitude).ToString("0.00000", CultureInfo.InvariantCulture) + "W";

			return lat + ", " + lon;
		}
		
		/// <summary>
		/// Comparison used by iridiumSorter in RefreshIridiumInfo. The current sort column and
		/// direction select the key, and equal keys fall through to CTN and then IMEI, always
		/// ascending, so the order is stable between refreshes.
		/// </summary>
		private int SortIridiumTxSummary(IridiumDataManager.IridiumTxSummary t1, IridiumDataManager.IridiumTxSummary t2)
		{
			int iCmp = 0;

			// Checked units come first when ascending; two checked or two unchecked units tie and
			// go to the fallback.
			if (newIrLVSortColumn == headerIrCheck.Index)
			{
				// Sort by check
				if (t1.CheckedFlag && !t2.CheckedFlag)
					iCmp = this.newIrLVSortAscending ? -1 : 1;
				else if (!t1.CheckedFlag && t2.CheckedFlag)
					iCmp = this.newIrLVSortAscending ? 1 : -1;
			}
			else if (newIrLVSortColumn == headerIrCtn.Index)
			{
				// Sort by CTN
				if (this.newIrLVSortAscending)
					iCmp = t1.Ctn.CompareTo(t2.Ctn);
				else
					iCmp = t2.Ctn.CompareTo(t1.Ctn);
			}
			else if (newIrLVSortColumn == headerIrVhf.Index)
			{
				// Sort by VHF
				if (this.newIrLVSortAscending)
					iCmp = t1.Vhf.CompareTo(t2.Vhf);
				else
					iCmp = t2.Vhf.CompareTo(t1.Vhf);
			}
			else if (newIrLVSortColumn == headerIrName.Index)
			{
				// Sort by name
				if (this.newIrLVSortAscending)
					iCmp = AppSettings.TransmitterComments[t1.Ctn].CompareTo(AppSettings.TransmitterComments[t2.Ctn]);
				else
					iCmp = AppSettings.TransmitterComments[t2.Ctn].CompareTo(AppSettings.TransmitterComments[t1.Ctn]);
			}
			else if (newIrLVSortColumn == headerIrStatus.Index)
			{
				// Sort by status
				if (t1.MortalityFlag == 1 && t2.MortalityFlag != 1)
					iCmp = this.newIrLVSortAscending ? -1 : 1;
				else if (t1.MortalityFlag != 1 && t2.MortalityFlag == 1)
					iCmp = this.newIrLVSortAscending ? 1 : -1;
				else if (t1.TrapTriggeredFlag == 1 && t2.TrapTriggeredFlag != 1)
					iCmp = this.newIrLVSortAscending ? -1 : 1;
				else if (t1.TrapTriggeredFlag != 1 && t2.TrapTriggeredFlag == 1)
					iCmp = this.newIrLVSortAscending ? 1 : -1;
				else if (t1.SwsFailsafeFlag == 1 && t2.SwsFailsafeFlag != 1)
					iCmp = this.newIrLVSortAscending ? -1 : 1;
				else if (t1.SwsFailsafeFlag != 1 && t2.SwsFailsafeFlag == 1)
					iCmp = this.newIrLVSortAscending ? 1 : -1;
				else if (t1.LowVoltageFlag == 1 && t2.LowVoltageFlag != 1)
					iCmp = this.newIrLVSortAscending ? -1 : 1;
				else if (t1.LowVoltageFlag != 1 && t2.LowVoltageFlag == 1)
					iCmp = this.newIrLVSortAscending ? 1 : -1;
			}
			else if (newIrLVSortColumn == headerIrTxTime.Index)
			{
				// Sort by last transmit time
				if (t1.NewestMessageTime == DateTime.MinValue && t2.NewestMessageTime != DateTime.MinValue)
					iCmp = 1;
				else if (t1.NewestMessageTime != DateTime.MinValue && t2.NewestMessageTime == DateTime.MinValue)
					iCmp = -1;
				else if (this.newIrLVSortAscending)
					iCmp = t1.NewestMessageTime.CompareTo(t2.NewestMessageTime);
				else
					iCmp = t2.NewestMessageTime.CompareTo(t1.NewestMessageTime);
			}
			else if (newIrLVSortColumn == headerIrFixTime.Index)
			{
				// Sort by last fix time
				if (t1.NewestLocationTime == DateTime.MinValue && t2.NewestLocationTime != DateTime.MinValue)
					iCmp = 1;
				else if (t1.NewestLocationTime != DateTime.MinValue && t2.NewestLocationTime == DateTime.MinValue)
					iCmp = -1;
				else if (this.newIrLVSortAscending)
					iCmp = t1.NewestLocationTime.CompareTo(t2.NewestLocationTime);
				else
					iCmp = t2.NewestLocationTime.CompareTo(t1.NewestLocationTime);
			}

			// Fallback so that rows with equal keys, for example two unchecked units, still get a
			// fixed order.
			if (iCmp == 0)
			{
				iCmp = t1.Ctn.CompareTo(t2.Ctn);
				if (iCmp == 0)
					iCmp = t1.Imei.CompareTo(t2.Imei);
			}

			return iCmp;
		}

		// Updates the information after data conversion
		private void UpdateConvertStatus(string ctn, string status)
		{
			// Finds the first row whose CTN cell (column 1) matches and writes the status to the
			// report column (8). Nothing changes if no row matches.
			for (int i = 0; i < newIrLV.Items.Count; i++)
			{
				if (newIrLV.Items[i].SubItems[1].Text == ctn)
				{
					newIrLV.Items[i].SubItems[8].Text = status;
					break;
				}
			}
		}

		#endregion

		
		#region ***** IridiumDataManagerTDC methods *****

		/// <summary>
		/// Copies all Iridium state from irDataManager into the tab. It returns at once when there
		/// is no manager yet. Otherwise it rebuilds or patches the rows, sets which controls are
		/// visible or enabled and writes the sync status text.
		/// </summary>
		private void RefreshIridiumInfo()
		{
			if (irDataManager == null) return;

			EnableDisableConvertButton();

			newIrSyncAutoCheck.Checked = irDataManager.AutoSyncFlag;

			// The combo box indices 0 to 3 follow the order All, SinceLastReport, LastNDays,
			// DateRange; an unknown type falls back to 0.
			switch (irDataManager.LastReportType)
			{
				case ZennetiaWebReportType.All:
					this.newIrReportData.SelectedIndex = 0;
					break;

				case ZennetiaWebReportType.SinceLastReport:
					this.newIrReportData.SelectedIndex = 1;
					break;

				case ZennetiaWebReportType.LastNDays:
					this.newIrReportData.SelectedIndex = 2;
					break;

				case ZennetiaWebReportType.DateRange:
					this.newIrReportData.SelectedIndex = 3;
					break;

				default:
					this.newIrReportData.SelectedIndex = 0;
					break;
			}

			// Limits the stored day count to the control's range, because setting a NumericUpDown
			// value outside Minimum and Maximum throws. For example, with Minimum 1 a stored 0
			// shows as 1.
			if (newIrDayUpDown.Minimum > irDataManager.LastReportNDays)
				newIrDayUpDown.Value = newIrDayUpDown.Minimum;
			else if (newIrDayUpDown.Maximum < irDataManager.LastReportNDays)
				newIrDayUpDown.Value = newIrDayUpDown.Maximum;
			else
				newIrDayUpDown.Value = irDataManager.LastReportNDays;

			// A range is used only when both ends were stored. Otherwise it defaults to the first
			// day of the current UTC month through 31 December of the current year.
			if (irDataManager.LastReportRangeStart != DateTime.MinValue && irDataManager.LastReportRangeEnd != DateTime.MinValue)
			{
				newIrStartDate.Value = irDataManager.LastReportRangeStart;
				newIrEndDate.Value = irDataManager.LastReportRangeEnd;
			}
			else
			{
				newIrStartDate.Value = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
				newIrEndDate.Value = new DateTime(DateTime.UtcNow.Year, 12, 31);
			}

			IridiumDataManager.IridiumTxSummary[] txList = irDataManager.Transmitters;
			// Sorting before the rows are filled makes row i match txList[i], which the in-place
			// update below relies on.
			Array.Sort<IridiumDataManager.IridiumTxSummary>(txList, iridiumSorter);

			// A change in count rebuilds every row. With the same count, only rows whose stored
			// summary no longer equals the new one are rewritten, which keeps the list from being
			// fully rebuilt on each refresh.
			if (newIrLV.Items.Count != txList.Length)
			{
				newIrLV.Items.Clear();
				for (int i = 0; i < txList.Length; ++i)
				{
					// Columns: 0 check, 1 CTN, 2 VHF, 3 name, 4 status (filled elsewhere), 5 last
					// transmission, 6 last fix, 7 location link, 8 conversion status with the
					// report list in its Tag.
					ListViewItem lvItem = new ListViewItem(new[] {
						null,
						txList[i].Ctn,
						txList[i].Vhf,
						AppSettings.TransmitterComments[txList[i].Ctn],
						null,
						FormatIridiumTime(txList[i].NewestMessageTime),
						FormatIridiumTime(txList[i].NewestLocationTime),
						FormatIridiumLocation(txList[i].NewestLocationTime, txList[i].Latitude, txList[i].Longitude),
						txList[i].ConvertStatus});
					lvItem.Tag = txList[i];
					// The location cell is coloured like a link because clicking it opens a map
					// (see newIrLV_MouseUp).
					lvItem.SubItems[7].ForeColor = SystemColors.HotTrack;
					lvItem.SubItems[8].Tag = txList[i].Reports;
					lvItem.Checked = txList[i].CheckedFlag;
					newIrLV.Items.Add(lvItem);
				}
			}
			else
			{
				for (int i = 0; i < txList.Length; i++)
				{
					if (!txList[i].Equals(newIrLV.Items[i].Tag))
					{
						this.newIrLV.Items[i].SubItems[1].Text = txList[i].Ctn;
						this.newIrLV.Items[i].SubItems[2].Text = txList[i].Vhf;
						this.newIrLV.Items[i].SubItems[3].Text = AppSettings.TransmitterComments[txList[i].Ctn];
						this.newIrLV.Items[i].SubItems[5].Text = FormatIridiumTime(txList[i].NewestMessageTime);
						this.newIrLV.Items[i].SubItems[6].Text = FormatIridiumTime(txList[i].NewestLocationTime);
						this.newIrLV.Items[i].SubItems[7].Text = FormatIridiumLocation(txList[i].NewestLocationTime, txList[i].Latitude, txList[i].Longitude);
						this.newIrLV.Items[i].SubItems[8].Text = txList[i].ConvertStatus;
						this.newIrLV.Items[i].SubItems[8].Tag = txList[i].Reports;
						this.newIrLV.Items[i].Tag = txList[i];
						this.newIrLV.Items[i].Checked = txList[i].CheckedFlag;
					}
				}
			}

			// Check to see if there's anything for us to report on
			bool foundSelected = false;
			// The location cell (column 7) is empty exactly when a unit has no fix, so these loops
			// check whether any checked row, or any row, can be mapped.
			for (int i = 0; i < this.newIrLV.CheckedItems.Count && !foundSelected; i++)
			{
				if (this.newIrLV.CheckedItems[i].SubItems[7].Text.Length > 0)
					foundSelected = true;
			}
			bool foundAny = false;
			for (int i = 0; i < this.newIrLV.Items.Count && !foundAny; i++)
			{
				if (this.newIrLV.Items[i].SubItems[7].Text.Length > 0)
					foundAny = true;
			}

			newIrLV.Enabled = (newIrLV.Items.Count > 0);

			if (sourceType == SourceDataType.IridiumNew)
			{
				this.newIrCurrentLocationAll.Visible = foundAny;
				this.newIrCurrentLocationSelected.Visible = foundAny;

				// When conversion has just finished, the stop button is about to be hidden; if it
				// had focus, focus moves to the convert button that replaces it.
				bool shouldRefocusConvert = (stopButton.Visible && stopButton.Focused && !irDataManager.BusyConverting);
				stopButton.Visible = irDataManager.BusyConverting;
				convertButton.Visible = !irDataManager.BusyConverting;
				if (shouldRefocusConvert)
				{
					convertButton.Focus();
				}
			}
			else
			{
				this.newIrCurrentLocationAll.Visible = false;
				this.newIrCurrentLocationSelected.Visible = false;
			}

			newIrDownloadAccount.Enabled = (!irDataManager.BusyConverting);
			this.newIrCurrentLocationSelected.Enabled = foundSelected;
			
			// Priority of the status text: the manager's own Status, then nothing if no sync was
			// ever tried or there is no username, then the last success time, then an error for
			// the last failed attempt.
			string syncStatus = irDataManager.Status;
			if (syncStatus.Length > 0)
				this.newIrSyncStatus.Text = syncStatus;
			else if (irDataManager.LastSyncAttempt == DateTime.MinValue)
				this.newIrSyncStatus.Text = string.Empty;
			else
			{
				if (irDataManager.Username.Length == 0)
					this.newIrSyncStatus.Text = string.Empty;
				else if (irDataManager.LastSyncSuccessful == irDataManager.LastSyncAttempt)
					this.newIrSyncStatus.Text = "Last Sync @ " + FormatIridiumTime(irDataManager.LastSyncSuccessful) + " UTC";
				else
				{
					string status = string.Empty;
					// Result codes 2, 3 and -2 have their own messages and any other code shows
					// "Unknown error". On Windows NT versions below 6 a connection failure also
					// notes that XP is not supported.
					if (irDataManager.LastSyncResultCode == 2)
						status = "Invalid Username";
					else if (irDataManager.LastSyncResultCode == 3)
						status = "Invalid Password";
					else if (irDataManager.LastSyncResultCode == -2)
					{
						status = "Could not connect to Zennetia Web";
						if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major < 6)
							status += " (XP not supported)";
					}
					else
						status = "Unknown error";

					this.newIrSyncStatus.Text = status + " @ " + FormatIridiumTime(irDataManager.LastSyncAttempt) + " UTC";
					if (irDataManager.LastSyncSuccessful != DateTime.MinValue)
						this.newIrSyncStatus.Text += ", Last Successful @ " + FormatIridiumTime(irDataManager.LastSyncSuccessful);
				}
			}

			this.newIrLastReportLabel.Text = string.Empty;
		}

		#endregion

		
		#region ***** Uplink methods *****

		/// <summary>
		/// Creates the log uplink form with the check-out and check-in callbacks and tracks it in
		/// notOwnedForms until it closes.
		/// </summary>
		private void CreateLogUplinkForm()
		{
			logUplinkForm = new LogUplinkForm(this, CheckOutCommClass, CheckInCommClass);
			logUplinkForm.Icon = this.Icon;
			notOwnedForms.Add(logUplinkForm);
			logUplinkForm.FormClosed += logUplinkForm_Closed;
		}

		private void logUplinkChoice_Click(object sender, System.EventArgs e)
		{
			// The form is created lazily and reused until it closes; after that the field is null
			// and the next click creates a new one.
			if (logUplinkForm == null) CreateLogUplinkForm();
			Zennetia.Windows.WindowHelper.ActivateForm(logUplinkForm);
		}

		private void logUplinkForm_Closed(object sender, System.EventArgs e)
		{
			if (notOwnedForms.Contains(logUplinkForm))
				notOwnedForms.Remove(logUplinkForm);
			// Clearing the field makes logUplinkChoice_Click build a new form next time instead of
			// activating one that is closed.
			logUplinkForm = null;
		}

		/// <summary>
		/// Takes a connection back from the log uplink form. A connection created just for the loan
		/// is disposed. The shared liveUplinkComm is only made inactive, and only when no live
		/// decoder is using it.
		/// </summary>
		void CheckInCommClass(LiveUplinkCommunication loanedComm)
		{
			if (loanedComm != null)
			{
				// Don't dispose of the "regular" live uplink comm just yet, in case it is needed later
				if (loanedComm != liveUplinkComm)
					loanedComm.Dispose();
				else if (liveUplinkDecoder == null)
					loanedComm.SetActiveOrInactive(false);

				loanedUplinkComm = null;
			}
		}

		/// <summary>
		/// Lends a connection. If the requested port is the one selected in uplinkPortCB and
		/// liveUplinkComm exists, that connection is reused and activated. Otherwise a new
		/// connection on the port is created and started. The caller must return it through
		/// CheckInCommClass.
		/// </summary>
		LiveUplinkCommunication CheckOutCommClass(string port)
		{
			if (liveUplinkComm != null && uplinkPortCB.Text == port)
			{
				loanedUplinkComm = liveUplinkComm;
				loanedUplinkComm.SetActiveOrInactive(true);
			}
			else
			{
				loanedUplinkComm = new LiveUplinkCommunication(this, port);
				loanedUplinkComm.Start();
			}
			return loanedUplinkComm;
		}
	
		#endregion

		
		#region ***** Uplink "Initialize" methods *****

		private void InitializeLiveUplinkBeforeLoad()
		{
			// Subscribing to the static SystemEvents.PowerModeChanged event keeps a reference to
			// this form until the handler is removed.
			Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

			InitializeLiveUplinkColumns();
			InitializeLiveUplinkStatusIcons();
		}

		/// <summary>
		/// Restores the saved uplink settings and fills the port list. It then initializes the
		/// uplink members.
		/// </summary>
		private void InitializeLiveUplinkAfterLoad()
		{
			usePcTimeCheckbox.Checked = AppSettings.UplinkUsePcTime;

			// Populate the COM port cb's
			uplinkPortCB.Items.Add("TSC-5A USB Cable");
			// The fixed USB cable entry stays at index 0, ahead of the serial port names, so it is
			// the default when the saved port is not found.
			uplinkPortCB.Items.AddRange(SerialPortHelper.GetSortedSerialPortNames());
			// The handler is detached while the selection is set from code, so restoring the saved
			// port does not run the user-change logic; it is attached again afterwards.
			uplinkPortCB.SelectedIndexChanged -= uplinkPortCB_SelectedIndexChanged;
			uplinkPortCB.SelectedIndex = 0;
			// Selects the entry equal to the saved port. If several entries match, the last one
			// wins, and if none matches, index 0 stays selected.
			foreach (string item in (uplinkPortCB.Items))
				if (item == AppSettings.UplinkPort)
					uplinkPortCB.SelectedItem = item;
			uplinkPortCB.SelectedIndexChanged += uplinkPortCB_SelectedIndexChanged;

			InitializeUplinkMembers();
		}

		#endregion
	}
}
