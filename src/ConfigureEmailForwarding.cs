/*
 * Edits the email forwarding rules kept in AppSettings.AllForwardEmailGroups, using a rules grid
 * on top and an editor panel below it. The constructor turns each stored group into display
 * strings in the rules grid, and from then on those strings are the only working copy.
 * rulesDatagrid_SelectionChanged loads the editor controls from the selected row, and each
 * control's change handler rewrites that row's cell and its ErrorText. OK checks every rule row's
 * ErrorText, then parses the cell strings back into new groups, so the text formats written by the
 * constructor, the *Changed methods and okButton_Click must stay in step. The code treats the last
 * row of each grid as a placeholder, paints it as an "add" link and skips it in every loop over
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Zennetia.Windows;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Rules grid cells are addressed by index: 0 recipients, 1 format image, 2 map label, 3
    /// message types, 4 transmitters, 5 delete button; the transmitter grid uses 0 CTN, 1 IMEI, 2
    /// delete. Load, edit and save all rely on these positions, so reordering the columns in the
    /// designer changes what every path reads and writes.
    /// </summary>
    public class ConfigureEmailForwarding : Form
    {
        #region LAYOUT
        #region Fields

        /// <summary>
        /// Bounds of the "[Add new transmitter]" text, relative to its row's top-left corner, as
        /// last painted by transmitterDatagrid_RowPrePaint; the mouse-move and click handlers
        /// hit-test against it. Until that row has painted it is empty, so no hit succeeds.
        /// </summary>
        Rectangle addTransmitterLinkRectangle;
        private System.ComponentModel.IContainer components;
        private Button cancelButton;
        private Button okButton;
        private DataGridView rulesDatagrid;
        private Label rulesLabel;
        private SplitContainer windowSplitter;
        private TextBox recipientsListTextbox;
        private Label recipientsLabel;
        /// <summary>
        /// The Text of appleRadio and googleRadio is what the map column stores, and load and save
        /// compare against it, so the label text itself is the stored marker.
        /// </summary>
        private RadioButton appleRadio;
        private RadioButton googleRadio;
        private GroupBox typeGroupbox;
        /// <summary>
        /// The labels of these checkboxes are written into the message-type cell and found again
        /// with Contains, so no label may appear inside another or one type would be read as two.
        /// </summary>
        private CheckBox geofenceCheckbox;
        private CheckBox mortalityCheckbox;
        private RadioButton limitedTypesRadio;
        private RadioButton allTypesRadio;
        private CheckBox testCheckbox;
        private CheckBox predeploymentCheckbox;
        private GroupBox mapGroupbox;
        private DataGridView transmitterDatagrid;
        private RadioButton listedTransmittersRadio;
        private RadioButton allTransmittersRadio;
        private DataGridViewTextBoxColumn ctnColumn;
        private DataGridViewTextBoxColumn imeiColumn;
        private DataGridViewButtonColumn transmitterDeleteColumn;
        private ErrorProvider recipientsErrorProvider;
        private CheckBox smsFormat;
        /// <summary>
        /// smsPicture and emailPicture are hidden picture boxes whose Image objects are stored in
        /// the format column; the code compares cell values to these exact instances by reference,
        /// so a row's format is known only by which of the two objects it holds.
        /// </summary>
        private PictureBox smsPicture;
        private PictureBox emailPicture;
        private ToolTip tt;
        private Button helpButton;
        private CheckBox commandReceivedCheckbox;
        private CheckBox proximityCheckbox;
        private DataGridViewTextBoxColumn RecipientsColumn;
        private DataGridViewImageColumn SubjectColumn;
        private DataGridViewTextBoxColumn MapColumn;
        private DataGridViewTextBoxColumn MessageTypeColumn;
        private DataGridViewTextBoxColumn TransmittersColumn;
        private DataGridViewButtonColumn DeleteColumn;
        #endregion
        #region Constructor

        public ConfigureEmailForwarding()
        {

            InitializeComponent();
            
            // The form reports Cancel unless okButton_Click gets through its checks, so closing by
            // the title bar or cancelButton leaves the stored groups untouched.
            this.DialogResult = DialogResult.Cancel;

            // These label texts double as the marker strings that load, edit and save compare
            // against, so the non-breaking spaces must be in place before the loop below builds
            // any row; they also stop wrapping cells from splitting these labels across lines.
            this.MessageTypeColumn.HeaderText = this.MessageTypeColumn.HeaderText.Replace(' ', '\u00A0');
            this.allTransmittersRadio.Text = this.allTransmittersRadio.Text.Replace(' ', '\u00A0');
            this.allTypesRadio.Text = this.allTypesRadio.Text.Replace(' ', '\u00A0');
            this.geofenceCheckbox.Text = this.geofenceCheckbox.Text.Replace(' ', '\u00A0');
            this.testCheckbox.Text = this.testCheckbox.Text.Replace(' ', '\u00A0');
            
            ForwardEmailGroupCollection forwardEmailGroups = AppSettings.AllForwardEmailGroups;
            for (int i = 0; i < forwardEmailGroups.Count; i++)
            {
                // Rows.Add appends ahead of the placeholder row, so the row just added has index i
                // and the cells below are written by that index.
                this.rulesDatagrid.Rows.Add();

                // Addresses are joined one per line with no trailing line break, the same shape
                // the multiline recipients box holds, so on selection the cell can be copied
                // straight into that box.
                StringBuilder builder = new StringBuilder();
                for (int j = 0; j < forwardEmailGroups[i].DestinationAddresses.Length; j++)
                {
                    if (j > 0)
                        builder.AppendLine();

                    builder.Append(forwardEmailGroups[i].DestinationAddresses[j]);
                }
                this.rulesDatagrid.Rows[i].Cells[0].Value = builder.ToString();

                // SubjectFlag true shows the email image and false the SMS image; okButton_Click
                // maps it back by comparing the cell against emailPicture.Image.
                this.rulesDatagrid.Rows[i].Cells[1].Value = forwardEmailGroups[i].SubjectFlag ? this.emailPicture.Image : this.smsPicture.Image;

                this.rulesDatagrid.Rows[i].Cells[2].Value = forwardEmailGroups[i].GoogleLinkFlag ? this.googleRadio.Text : this.appleRadio.Text;

                builder.Length = 0;
                // Only the exact All value shows the "all" label; any other combination lists one
                // label per line, in the order MessageTypesChanged uses, and the Trim below drops
                // the final line break. A group with no flags set gets an empty cell.
                if (forwardEmailGroups[i].MessageTypes == SpecialMessageType.All)
                {
                    builder.Append(this.allTypesRadio.Text);
                }
                else
                {
                    // Mortality and Resurrection share one checkbox, so either flag shows it, and
                    // saving sets both; a group holding only one of them comes back with both
                    // after OK. The geofence pair below works the same way.
                    if ((forwardEmailGroups[i].MessageTypes & SpecialMessageType.Mortality) == SpecialMessageType.Mortality ||
                        (forwardEmailGroups[i].MessageTypes & SpecialMessageType.Resurrection) == SpecialMessageType.Resurrection)
                    {
                        builder.AppendLine(mortalityCheckbox.Text);
                    }
                    if ((forwardEmailGroups[i].MessageTypes & SpecialMessageType.GeofenceOutside) == SpecialMessageType.GeofenceOutside ||
                        (forwardEmailGroups[i].MessageTypes & SpecialMessageType.GeofenceInside) == SpecialMessageType.GeofenceInside)
                    {
                        builder.AppendLine(geofenceCheckbox.Text);
                    }
                    if ((forwardEmailGroups[i].MessageTypes & SpecialMessageType.Proximity) == SpecialMessageType.Proximity)
                    {
                        builder.AppendLine(proximityCheckbox.Text);
                    }
                    if ((forwardEmailGroups[i].MessageTypes & SpecialMessageType.CommandReceived) == SpecialMessageType.CommandReceived)
                    {
                        builder.AppendLine(commandReceivedCheckbox.Text);
                    }
                    if ((forwardEmailGroups[i].MessageTypes & SpecialMessageType.Predeployment) == SpecialMessageType.Predeployment)
                    {
                        builder.AppendLine(predeploymentCheckbox.Text);
                    }
                    if ((forwardEmailGroups[i].MessageTypes & SpecialMessageType.Test) == SpecialMessageType.Test)
                    {
                        builder.AppendLine(testCheckbox.Text);
                    }
                }
                this.rulesDatagrid.Rows[i].Cells[3].Value = builder.ToString().Trim();

                builder.Length = 0;
                // AllUnitsFlag shows the all-transmitters label and ignores the transmitter list.
                if (forwardEmailGroups[i].AllUnitsFlag)
                {
                    builder.Append(this.allTransmittersRadio.Text);
                }
                else
                {
                    // Each transmitter becomes one line in a form TransmittersChanged writes and
                    // okButton_Click parses: "CTN: 123456, IMEI: 351234567890123", "CTN: 123456"
                    // or "IMEI: 351234567890123". A transmitter with an empty CTN and an IMEI of
                    // zero or less produces no line.
                    for (int j = 0; j < forwardEmailGroups[i].Transmitters.Length; j++)
                    {
                        if (forwardEmailGroups[i].Transmitters[j].Ctn.Length > 0 &&
                            forwardEmailGroups[i].Transmitters[j].Imei > 0)
                        {
                            // InvariantCulture writes the IMEI digits the same way long.Parse with
                            // InvariantCulture reads them back on save.
                            builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "CTN: {0}, IMEI: {1}",
                                forwardEmailGroups[i].Transmitters[j].Ctn, 
                                forwardEmailGroups[i].Transmitters[j].Imei);
                            builder.AppendLine();
                        }
                        else if (forwardEmailGroups[i].Transmitters[j].Ctn.Length > 0)
                        {
                            builder.AppendLine("CTN: " + forwardEmailGroups[i].Transmitters[j].Ctn);
                        }
                        else if (forwardEmailGroups[i].Transmitters[j].Imei > 0)
                        {
                            builder.AppendLine("IMEI: " + forwardEmailGroups[i].Transmitters[j].Imei);
                        }
                    }
                }
                this.rulesDatagrid.Rows[i].Cells[4].Value = builder.ToString().Trim();

            }

            // The size limits are cleared here; OnLoad sets MinimumSize again from the laid-out
            // controls.
            this.MaximumSize = System.Drawing.Size.Empty;
            this.MinimumSize = System.Drawing.Size.Empty;

            // Under TDC.StetchMode the form goes to StretchHelper.Stretch with a minimum size
            // computed by the same formula that OnLoad uses for MinimumSize.
            if (TDC.StetchMode)
            {
                Size minSizeWhenTransmittersTypesShowing = new Size(
                this.Width - (transmitterDatagrid.Right - listedTransmittersRadio.Right),
                this.Height - (transmitterDatagrid.Bottom - typeGroupbox.Bottom) - (rulesDatagrid.Height - rulesDatagrid.Rows[rulesDatagrid.RowCount - 1].Height - rulesDatagrid.ColumnHeadersHeight));

                StretchHelper.Stretch(this, new System.Drawing.Size(minSizeWhenTransmittersTypesShowing.Width, minSizeWhenTransmittersTypesShowing.Height), 100, 100);
            }
        }

        #endregion
        #region Private Methods
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // Calling both radio handlers sets the enabled state of the type checkboxes and the
            // transmitter grid to match the radios before the form is first shown.
            limitedTypesRadio_CheckedChanged(this.limitedTypesRadio, EventArgs.Empty);
            listedTransmittersRadio_CheckedChanged(this.listedTransmittersRadio, EventArgs.Empty);

            // The placeholder row starts as the current cell, so a rule added by typing is added
            // ahead of it instead of becoming the current row with empty cells.
            this.rulesDatagrid.CurrentCell = this.rulesDatagrid.Rows[this.rulesDatagrid.RowCount - 1].Cells[0];

            // The width may shrink by the span of the transmitter grid past
            // listedTransmittersRadio's right edge; with the designed layout that is 699 - 644 =
            // 55. The height may shrink by the transmitter grid's depth below typeGroupbox, plus
            // everything of the rules grid beyond its header and one row.
            this.MinimumSize = new System.Drawing.Size(
                this.Width - (transmitterDatagrid.Right - listedTransmittersRadio.Right),
                this.Height - (transmitterDatagrid.Bottom - typeGroupbox.Bottom) - (rulesDatagrid.Height - rulesDatagrid.Rows[rulesDatagrid.RowCount - 1].Height - rulesDatagrid.ColumnHeadersHeight));

            // Panel1 may shrink until the rules grid shows only its header and the placeholder
            // row, and Panel2 until the transmitter grid's bottom meets the type group's bottom;
            // designed values give 258 - 231 = 27 pixels of slack there.
            this.windowSplitter.Panel1MinSize = windowSplitter.Panel1.Height - (rulesDatagrid.Height - rulesDatagrid.Rows[rulesDatagrid.RowCount - 1].Height - rulesDatagrid.ColumnHeadersHeight);
            this.windowSplitter.Panel2MinSize = windowSplitter.Panel2.Height - (transmitterDatagrid.Bottom - typeGroupbox.Bottom);

            // These limits are measured from the designed layout before any stored bounds are
            // restored, because restoring can resize the form and change the gaps measured above.
            // An empty rectangle means no bounds have been stored yet.
            Rectangle previousConfigureEmailFormBounds = AppSettings.EmailConfigureForwardingFormBounds;
            if (previousConfigureEmailFormBounds != Rectangle.Empty)
            {
                Zennetia.Windows.WindowHelper.RestoreStoredFormBounds(this, previousConfigureEmailFormBounds);
            }
        }

        /// <summary>
        /// Saving runs in two passes: every rule is checked first, and only if all pass are the
        /// stored groups rebuilt, so a failed check changes nothing.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Only rule rows are checked, not the placeholder. Per rule, recipients are checked
            // before types and types before transmitters; the first ErrorText found stops the save
            // with a message that names the rule by its 1-based position.
            for (int i = 0; i < this.rulesDatagrid.RowCount - 1; i++)
            {
                if (this.rulesDatagrid[0, i].ErrorText.Length > 0)
                {
                    MessageBox.Show(this, "The list of recipients for rule #" + (i + 1) + " is invalid.", "Invalid list of recipients", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (this.rulesDatagrid[3, i].ErrorText.Length > 0)
                {
                    MessageBox.Show(this, "Rule #" + (i + 1) + " does not have any message types selected.", "No message types selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (this.rulesDatagrid[4, i].ErrorText.Length > 0)
                {
                    MessageBox.Show(this, "Rule #" + (i + 1) + " does not have any transmitters selected.", "No transmitters selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // The stored groups are replaced wholesale: cleared, then one new group added per rule
            // row in grid order, so the current grid order, including one set by sorting a column,
            // becomes the stored order.
            AppSettings.AllForwardEmailGroups.Clear();
            for (int i = 0; i < this.rulesDatagrid.RowCount - 1; i++)
            {
                ForwardEmailGroup forwardEmail = AppSettings.AllForwardEmailGroups.Add();
                // The property writes for each group sit between BeginUpdate here and EndUpdate at
                // the end of the loop body.
                forwardEmail.BeginUpdate();
                string[] splitString = ((string)this.rulesDatagrid[0, i].Value).Split(new char[] { '\n' });
                List<string> nonEmptyStrings = new List<string>();
                for (int j = 0; j < splitString.Length; j++)
                {
                    splitString[j] = splitString[j].Trim();
                    if (splitString[j].Length > 0)
                        nonEmptyStrings.Add(splitString[j]);
                }
                forwardEmail.DestinationAddresses = nonEmptyStrings.ToArray();

                // This is a reference comparison: the cell holds one of the two shared Image
                // objects, and only the emailPicture instance makes SubjectFlag true.
                forwardEmail.SubjectFlag = (this.rulesDatagrid[1, i].Value == this.emailPicture.Image);

                forwardEmail.GoogleLinkFlag = ((string)this.rulesDatagrid[2, i].Value == this.googleRadio.Text);

                SpecialMessageType messageTypes = SpecialMessageType.None;
                string typeText = (string)this.rulesDatagrid[3, i].Value;
                // Types are read back by looking for each checkbox label in the cell text, the
                // inverse of MessageTypesChanged; text that contains no label leaves the value at
                // None.
                if (string.CompareOrdinal(typeText, this.allTypesRadio.Text) == 0)
                {
                    messageTypes = SpecialMessageType.All;
                }
                else
                {
                    if (typeText.Contains(mortalityCheckbox.Text))
                    {
                        messageTypes |= (SpecialMessageType.Mortality | SpecialMessageType.Resurrection);
                    }

                    if (typeText.Contains(geofenceCheckbox.Text))
                    {
                        messageTypes |= (SpecialMessageType.GeofenceInside | SpecialMessageType.GeofenceOutside);
                    }

                    if (typeText.Contains(proximityCheckbox.Text))
                    {
                        messageTypes |= SpecialMessageType.Proximity;
                    }

                    if (typeText.Contains(commandReceivedCheckbox.Text))
                    {
                        messageTypes |= SpecialMessageType.CommandReceived;
                    }

                    if (typeText.Contains(predeploymentCheckbox.Text))
                    {
                        messageTypes |= SpecialMessageType.Predeployment;
                    }

                    if (typeText.Contains(testCheckbox.Text))
                    {
                        messageTypes |= SpecialMessageType.Test;
                    }
                }
                forwardEmail.MessageTypes = messageTypes;

                string transmitterText = (string)this.rulesDatagrid[4, i].Value;
                // The all label clears any listed transmitters, so switching a rule to all
                // transmitters discards its list when saved.
                if (string.CompareOrdinal(transmitterText, this.allTransmittersRadio.Text) == 0)
                {
                    forwardEmail.AllUnitsFlag = true;
                    forwardEmail.ClearTransmitters();
                }
                else
                {
                    forwardEmail.AllUnitsFlag = false;
                    forwardEmail.ClearTransmitters();

                    // Each line is one transmitter in one of the three forms the transmitter grid
                    // writes; lines containing neither marker are skipped.
                    foreach (string transmitterLine in transmitterText.Split(new char[] { '\n' }))
                    {
                        transmitterText = transmitterLine.Trim();
                        int ctnStart = transmitterText.IndexOf("CTN: ");
                        int imeiStart = transmitterText.IndexOf("IMEI: ");

                        if (ctnStart >= 0 && imeiStart >= 0)
                        {
                            ctnStart += "CTN: ".Length;
                            int ctnEnd = transmitterText.IndexOf(',', ctnStart);
                            imeiStart += "IMEI: ".Length;
                            // Example "CTN: 123456A, IMEI: 351234567890123": ctnStart 0 becomes 5,
                            // the comma at 12 bounds the 7-character CTN, and "IMEI: " found at 14
                            // puts the digits at 20.
                            forwardEmail.AddTransmitter(transmitterText.Substring(ctnStart, ctnEnd - ctnStart), long.Parse(transmitterText.Substring(imeiStart), System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else if (ctnStart >= 0)
                        {
                            ctnStart += "CTN: ".Length;
                            forwardEmail.AddTransmitter(transmitterText.Substring(ctnStart));
                        }
                        else if (imeiStart >= 0)
                        {
                            imeiStart += "IMEI: ".Length;
                            forwardEmail.AddTransmitter(long.Parse(transmitterText.Substring(imeiStart), System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                forwardEmail.EndUpdate();
            }
            // Setting DialogResult before Close is what lets the caller see OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // DialogResult is still Cancel from the constructor.
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Bounds are saved only when the close goes ahead and the window is in the normal
            // state, so a maximized or minimized window doesn't overwrite the stored normal-size
            // bounds.
            if (!e.Cancel)
            {
                if (this.WindowState == FormWindowState.Normal)
                {
                    AppSettings.EmailConfigureForwardingFormBounds = this.Bounds;
                }
            }

            base.OnFormClosing(e);
        }
        private void helpButton_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }

        private void ConfigureEmailForwarding_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            // Opens the help file at its table of contents, then shows this window's topic page.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
            Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Email Forwarding.htm");
        }

        private void rulesDatagrid_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // The placeholder row is painted by hand as centered bold "[Add new forwarding rule]"
            // text in the hot-track color, and setting Handled stops the grid from painting its
            // empty cells over it.
            if (e.IsLastVisibleRow)
            {
                e.Handled = true;
                Brush backBrush;
                Brush foreBrush;
                if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    backBrush = SystemBrushes.Highlight;
                    foreBrush = SystemBrushes.HighlightText;
                }
                else
                {
                    backBrush = SystemBrushes.Window;
                    foreBrush = System.Drawing.SystemBrushes.HotTrack;
                }

                e.Graphics.FillRectangle(backBrush, e.RowBounds);

                if (this.rulesDatagrid.GridColor.IsSystemColor)
                    e.Graphics.DrawRectangle(System.Drawing.SystemPens.FromSystemColor(this.rulesDatagrid.GridColor), e.RowBounds);
                else
                {
                    using (Pen gridLinePen = new Pen(this.rulesDatagrid.GridColor))
                    {
                        e.Graphics.DrawRectangle(gridLinePen, e.RowBounds);
                    }
                }

                using (Font headerStyle = new Font(this.rulesDatagrid.Font, FontStyle.Bold))
                {
                    string cellText = "[Add new forwarding rule]";
                    SizeF actualSize = e.Graphics.MeasureString(cellText, headerStyle);

                    // Centering example: a row 600 wide and text 180 wide give x = X + 210; text
                    // wider than the row starts at the left edge instead of going negative.
                    float x = e.RowBounds.X;
                    if (e.RowBounds.Width > actualSize.Width)
                    {
                        x = e.RowBounds.X + (e.RowBounds.Width - actualSize.Width) / 2;
                    }

                    float y = e.RowBounds.Y;
                    if (e.RowBounds.Height > actualSize.Height)
                    {
                        y = e.RowBounds.Y + (e.RowBounds.Height - actualSize.Height) / 2;
                    }

                    e.Graphics.DrawString(cellText, headerStyle, foreBrush, new PointF(x, y));
                }
            }
        }

        private void rulesDatagrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks (row -1) and the placeholder row, which also has a Delete button cell,
            // are ignored.
            if (e.ColumnIndex == this.DeleteColumn.Index && e.RowIndex >= 0 && e.RowIndex < this.rulesDatagrid.RowCount - 1)
            {
                this.rulesDatagrid.Rows.RemoveAt(e.RowIndex);
            }
        }

        private void rulesDatagrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // Only the format column needs a custom comparison because its cells hold images with
            // no natural order; in ascending order email sorts before SMS, and other columns keep
            // the grid's default comparison.
            if (object.ReferenceEquals(e.Column, this.SubjectColumn))
            {
                e.Handled = true;

                if (e.CellValue1.Equals(e.CellValue2))
                {
                    e.SortResult = 0;
                }
                else
                {
                    if (e.CellValue1.Equals(this.emailPicture.Image))
                    {
                        e.SortResult = -1;
                    }
                    else
                    {
                        e.SortResult = 1;
                    }
                }
            }
        }

        /// <summary>
        /// The editor controls mirror whatever row is selected. Handlers are detached first so that
        /// loading values into the controls doesn't write back into the row. Removing a handler
        /// that isn't attached does nothing, so the += block at the end leaves exactly one
        /// subscription of each.
        /// </summary>
        private void rulesDatagrid_SelectionChanged(object sender, EventArgs e)
        {
            this.recipientsListTextbox.TextChanged -= new EventHandler(recipientsListTextbox_TextChanged);
            this.smsFormat.CheckedChanged -= new EventHandler(smsFormat_CheckedChanged);
            this.googleRadio.CheckedChanged -= new EventHandler(googleRadio_CheckedChanged);
            this.limitedTypesRadio.CheckedChanged -= new EventHandler(limitedTypesRadio_CheckedChanged);
            this.mortalityCheckbox.CheckedChanged -= new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.geofenceCheckbox.CheckedChanged -= new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.proximityCheckbox.CheckedChanged -= new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.commandReceivedCheckbox.CheckedChanged -= new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.predeploymentCheckbox.CheckedChanged -= new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.testCheckbox.CheckedChanged -= new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.listedTransmittersRadio.CheckedChanged -= new EventHandler(listedTransmittersRadio_CheckedChanged);

            // The checkboxes and the transmitter grid are cleared in every case, so values from
            // the previous rule can't carry over into one that doesn't set them.
            this.mortalityCheckbox.Checked = false;
            this.geofenceCheckbox.Checked = false;
            this.proximityCheckbox.Checked = false;
            this.commandReceivedCheckbox.Checked = false;
            this.predeploymentCheckbox.Checked = false;
            this.testCheckbox.Checked = false;
            this.transmitterDatagrid.Rows.Clear();

            // With no single selection or the placeholder selected, the controls show the defaults
            // a new rule gets: empty recipients, email format, Google link, all types and all
            // transmitters. Typing a recipient then creates a rule from them.
            if (this.rulesDatagrid.SelectedRows.Count != 1 || this.rulesDatagrid.SelectedRows[0].Index == this.rulesDatagrid.RowCount - 1)
            {
                this.recipientsListTextbox.Text = string.Empty;
                this.recipientsErrorProvider.SetError(this.recipientsLabel, string.Empty);
                this.smsFormat.Checked = false;
                this.googleRadio.Checked = true;

                this.allTypesRadio.Checked = true;
                this.allTransmittersRadio.Checked = true;
            }
            else
            {
                DataGridViewCellCollection cells = this.rulesDatagrid.SelectedRows[0].Cells;

                this.recipientsListTextbox.Text = (string)cells[0].Value;
                this.recipientsErrorProvider.SetError(this.recipientsLabel, cells[0].ErrorText);

                // A reference check against the SMS image, the mirror of okButton_Click's check
                // against the email image.
                if (cells[1].Value == this.smsPicture.Image)
                {
                    this.smsFormat.Checked = true;
                }
                else
                {
                    this.smsFormat.Checked = false;
                }

                if ((string)cells[2].Value == this.googleRadio.Text)
                {
                    this.googleRadio.Checked = true;
                }
                else
                {
                    this.appleRadio.Checked = true;
                }

                if (string.CompareOrdinal((string)cells[3].Value, this.allTypesRadio.Text) == 0)
                {
                    this.allTypesRadio.Checked = true;
                }
                else
                {
                    this.limitedTypesRadio.Checked = true;
                    string typeString = (string)cells[3].Value;
                    if (typeString.Contains(mortalityCheckbox.Text))
                    {
                        this.mortalityCheckbox.Checked = true;
                    }

                    if (typeString.Contains(geofenceCheckbox.Text))
                    {
                        this.geofenceCheckbox.Checked = true;
                    }

                    if (typeString.Contains(proximityCheckbox.Text))
                    {
                        this.proximityCheckbox.Checked = true;
                    }

                    if (typeString.Contains(commandReceivedCheckbox.Text))
                    {
                        this.commandReceivedCheckbox.Checked = true;
                    }

                    if (typeString.Contains(predeploymentCheckbox.Text))
                    {
                        this.predeploymentCheckbox.Checked = true;
                    }

                    if (typeString.Contains(testCheckbox.Text))
                    {
                        this.testCheckbox.Checked = true;
                    }
                }

                if (string.CompareOrdinal((string)cells[4].Value, this.allTransmittersRadio.Text) == 0)
                {
                    this.allTransmittersRadio.Checked = true;
                }
                else
                {
                    this.listedTransmittersRadio.Checked = true;

                    // Rebuilds the transmitter grid from the cell's lines; a CTN runs to the
                    // comma, or to the end of the line when there is no IMEI. "IMEI:
                    // 351234567890123" adds a row with an empty CTN. lineCount counts only lines
                    // that produced a row, so it is always the index of the row just added.
                    string[] lines = ((string)cells[4].Value).Split(new char[]{'\n'});
                    int lineCount = 0;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i].Trim();
                        int ctnStart = line.IndexOf("CTN: ");
                        int imeiStart = line.IndexOf("IMEI: ");

                        if (ctnStart >= 0 || imeiStart >= 0)
                        {
                            this.transmitterDatagrid.Rows.Add();

                            if (ctnStart >= 0)
                            {
                                ctnStart += "CTN: ".Length;
                                int ctnEnd = line.IndexOf(',', ctnStart);
                                if (ctnEnd == -1)
                                    ctnEnd = line.Length;

                                this.transmitterDatagrid.Rows[lineCount].Cells[0].Value = line.Substring(ctnStart, ctnEnd - ctnStart);
                            }

                            if (imeiStart >= 0)
                            {
                                imeiStart += "IMEI: ".Length;

                                this.transmitterDatagrid.Rows[lineCount].Cells[1].Value = line.Substring(imeiStart);
                            }

                            lineCount++;
                        }

                    }
                }
            }

            // Enabled states are set here directly because the limitedTypesRadio and
            // listedTransmittersRadio handlers are still detached at this point.
            this.mortalityCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.geofenceCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.proximityCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.commandReceivedCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.predeploymentCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.testCheckbox.Enabled = this.limitedTypesRadio.Checked;
            EnableTransmitterDatagrid(this.listedTransmittersRadio.Checked);

            this.recipientsListTextbox.TextChanged += new EventHandler(recipientsListTextbox_TextChanged);
            this.smsFormat.CheckedChanged += new EventHandler(smsFormat_CheckedChanged);
            this.googleRadio.CheckedChanged += new EventHandler(googleRadio_CheckedChanged);
            this.limitedTypesRadio.CheckedChanged += new EventHandler(limitedTypesRadio_CheckedChanged);
            this.mortalityCheckbox.CheckedChanged += new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.geofenceCheckbox.CheckedChanged += new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.proximityCheckbox.CheckedChanged += new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.commandReceivedCheckbox.CheckedChanged += new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.predeploymentCheckbox.CheckedChanged += new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.testCheckbox.CheckedChanged += new EventHandler(messageTypeCheckbox_CheckedChanged);
            this.listedTransmittersRadio.CheckedChanged += new EventHandler(listedTransmittersRadio_CheckedChanged);
        }

        /// <summary>
        /// Creates a rule from the current editor values. The new row lands just above the
        /// placeholder, at RowCount - 2. Its cells are filled by the same methods the editors use,
        /// so they get the same ErrorText. Selecting the row raises SelectionChanged, which then
        /// reloads the editors from the row just written.
        /// </summary>
        private void AddRulesRowAndSelect()
        {
            this.rulesDatagrid.Rows.Add();

            DataGridViewRow newRow = this.rulesDatagrid.Rows[this.rulesDatagrid.RowCount - 2];

            RecipientsListChanged(newRow);
            newRow.Cells[1].Value = this.smsFormat.Checked ? this.smsPicture.Image : this.emailPicture.Image;
            newRow.Cells[2].Value = this.googleRadio.Checked ? this.googleRadio.Text : this.appleRadio.Text;
            MessageTypesChanged(newRow);
            TransmittersChanged(newRow);
            
            newRow.Selected = true;


        }

        private void recipientsListTextbox_TextChanged(object sender, EventArgs e)
        {
            // With no rule selected, the first non-blank text creates a rule; whitespace alone
            // doesn't.
            if (this.rulesDatagrid.SelectedRows.Count != 1 || this.rulesDatagrid.SelectedRows[0].Index == this.rulesDatagrid.RowCount - 1)
            {
                if (recipientsListTextbox.Text.Trim().Length > 0)
                {
                    AddRulesRowAndSelect();
                }
            }
            else
            {
                RecipientsListChanged(this.rulesDatagrid.SelectedRows[0]);
            }
        }

        private void RecipientsListChanged(DataGridViewRow row)
        {
            string originalString;
            string errorString;

            // Blank or whitespace-only text stores an empty cell with an error; other text is kept
            // raw (it is trimmed on save) and validated. The same message goes to the cell's
            // ErrorText, which okButton_Click reads, and to the error icon beside recipientsLabel.
            if (this.recipientsListTextbox.Text.Trim().Length == 0)
            {
                originalString = string.Empty;
                errorString = "You must enter at least one email recipient.";
            }
            else
            {
                originalString = this.recipientsListTextbox.Text;
                errorString = ValidateEmailRows(this.recipientsListTextbox.Text, this.smsFormat.Checked);
            }

            row.Cells[0].Value = originalString;
            row.Cells[0].ErrorText = errorString;
            this.recipientsErrorProvider.SetError(this.recipientsLabel, errorString);
        }
        /// <summary>
        /// A case-insensitive match on one whole address: a quoted local part, or one that starts
        /// and ends with a letter or digit and has no doubled dot, then '@', then either a
        /// bracketed four-part numeric literal or dot-separated labels ending in 2 to 17 letters or
        /// digits.
        /// </summary>
        private static bool IsValidEmail(string emailString)
        {
            return Regex.IsMatch(emailString, @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
        }

        private static string ValidateEmailRows(string emailList, bool smsFormat)
        {
            string errorString = string.Empty;
            string[] lines = emailList.Split(new char[] { '\n' });
            for (int j = 0; errorString.Length == 0 && j < lines.Length; j++)
            {
                lines[j] = lines[j].Trim();
                if (lines[j].Length > 0 && !ConfigureEmailForwarding.IsValidEmail(lines[j]))
                {
                    errorString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "The email address listed on line {0} is invalid.", j + 1);
                    if (smsFormat)
                    {
                        errorString += Environment.NewLine + "To receive notifications via SMS, enter the carrier-specific email address for your phone number." +
                            Environment.NewLine + "See the help system of TDC for email addresses of common US carriers.";
                    }
                }
            }
            return errorString;
        }

        private void smsFormat_CheckedChanged(object sender, EventArgs e)
        {
            // Only a real rule row is updated; with the placeholder selected the checkbox just
            // sets the default that AddRulesRowAndSelect reads.
            if (this.rulesDatagrid.SelectedRows.Count == 1 && this.rulesDatagrid.SelectedRows[0].Index < this.rulesDatagrid.RowCount - 1)
            {
                if (this.smsFormat.Checked)
                {
                    this.rulesDatagrid.SelectedRows[0].Cells[1].Value = this.smsPicture.Image;
                }
                else
                {
                    this.rulesDatagrid.SelectedRows[0].Cells[1].Value = this.emailPicture.Image;
                }

                // The error text depends on smsFormat, so a non-blank list is revalidated to
                // refresh it; a blank list keeps its "at least one recipient" error.
                if (recipientsListTextbox.Text.Trim().Length > 0)
                {
                    string errorString = ValidateEmailRows(this.recipientsListTextbox.Text, this.smsFormat.Checked);
                    this.rulesDatagrid.SelectedRows[0].Cells[0].ErrorText = errorString;
                    this.recipientsErrorProvider.SetError(this.recipientsLabel, errorString);
                }
            }
        }

        /// <summary>
        /// One handler covers both radios: unchecking googleRadio also raises this event, so the
        /// else branch records the Apple choice.
        /// </summary>
        private void googleRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rulesDatagrid.SelectedRows.Count == 1 && this.rulesDatagrid.SelectedRows[0].Index < this.rulesDatagrid.RowCount - 1)
            {
                if (this.googleRadio.Checked)
                    this.rulesDatagrid.SelectedRows[0].Cells[2].Value = this.googleRadio.Text;
                else
                    this.rulesDatagrid.SelectedRows[0].Cells[2].Value = this.appleRadio.Text;
            }
        }

        /// <summary>
        /// This fires on both check and uncheck, so switching to all types also lands here and
        /// rewrites the cell as the all label.
        /// </summary>
        private void limitedTypesRadio_CheckedChanged(object sender, EventArgs e)
        {
            this.mortalityCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.geofenceCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.proximityCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.commandReceivedCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.predeploymentCheckbox.Enabled = this.limitedTypesRadio.Checked;
            this.testCheckbox.Enabled = this.limitedTypesRadio.Checked;
            MessageTypeChanged();
        }

        private void messageTypeCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            MessageTypeChanged();
        }

        private void MessageTypeChanged()
        {
            if (this.rulesDatagrid.SelectedRows.Count == 1 && this.rulesDatagrid.SelectedRows[0].Index < this.rulesDatagrid.RowCount - 1)
            {
                MessageTypesChanged(this.rulesDatagrid.SelectedRows[0]);
            }
        }

        /// <summary>
        /// Writes the all label, or one line per checked box in the fixed checkbox order with the
        /// final line break trimmed; mortality plus test gives two lines, mortality first. Limited
        /// mode with nothing checked gives an empty value and an error that blocks OK.
        /// </summary>
        private void MessageTypesChanged(DataGridViewRow row)
        {
            string valueString;
            string errorString = string.Empty;

            if (this.allTypesRadio.Checked == true)
            {
                valueString = this.allTypesRadio.Text;
            }
            else
            {
                StringBuilder typeString = new StringBuilder();
                if (this.mortalityCheckbox.Checked)
                {
                    typeString.AppendLine(mortalityCheckbox.Text);
                }
                if (this.geofenceCheckbox.Checked)
                {
                    typeString.AppendLine(geofenceCheckbox.Text);
                }
                if (this.proximityCheckbox.Checked)
                {
                    typeString.AppendLine(proximityCheckbox.Text);
                }
                if (this.commandReceivedCheckbox.Checked)
                {
                    typeString.AppendLine(commandReceivedCheckbox.Text);
                }
                if (this.predeploymentCheckbox.Checked)
                {
                    typeString.AppendLine(predeploymentCheckbox.Text);
                }
                if (this.testCheckbox.Checked)
                {
                    typeString.AppendLine(testCheckbox.Text);
                }
                valueString = typeString.ToString().Trim();

                if (valueString.Length == 0)
                {
                    errorString = "You must select at least one message type to forward.";
                }
            }

            row.Cells[3].Value = valueString;
            row.Cells[3].ErrorText = errorString;
        }

        private void transmitterDatagrid_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (e.IsLastVisibleRow)
            {
                // Painted the same way as the rules placeholder, with grey colors while the grid
                // is disabled and an underline so the text reads as a link.
                e.Handled = true;
                Brush backBrush;
                Brush foreBrush;
                if (!this.transmitterDatagrid.Enabled)
                {
                    backBrush = SystemBrushes.Control;
                    foreBrush = System.Drawing.SystemBrushes.GrayText;
                }
                else if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    backBrush = SystemBrushes.Highlight;
                    foreBrush = SystemBrushes.HighlightText;
                }
                else
                {
                    backBrush = SystemBrushes.Window;
                    foreBrush = System.Drawing.SystemBrushes.HotTrack;
                }

                e.Graphics.FillRectangle(backBrush, e.RowBounds);

                if (this.transmitterDatagrid.GridColor.IsSystemColor)
                    e.Graphics.DrawRectangle(System.Drawing.SystemPens.FromSystemColor(this.transmitterDatagrid.GridColor), e.RowBounds);
                else
                {
                    using (Pen gridLinePen = new Pen(this.transmitterDatagrid.GridColor))
                    {
                        e.Graphics.DrawRectangle(gridLinePen, e.RowBounds);
                    }
                }


                using (Font headerStyle = new Font(this.transmitterDatagrid.Font, FontStyle.Bold | FontStyle.Underline))
                {
                    string cellText = "[Add new transmitter]";
                    SizeF actualSize = e.Graphics.MeasureString(cellText, headerStyle);

                    float x = e.RowBounds.X;
                    if (e.RowBounds.Width > actualSize.Width)
                    {
                        x = e.RowBounds.X + (e.RowBounds.Width - actualSize.Width) / 2;
                    }

                    float y = e.RowBounds.Y;
                    if (e.RowBounds.Height > actualSize.Height)
                    {
                        y = e.RowBounds.Y + (e.RowBounds.Height - actualSize.Height) / 2;
                    }

                    // The rectangle is stored relative to the row's top-left corner, with position
                    // truncated and size rounded up to whole pixels, so the hit tests work
                    // wherever the row currently sits.
                    this.addTransmitterLinkRectangle = new Rectangle((int)x - e.RowBounds.X, (int)y - e.RowBounds.Y, (int)Math.Ceiling(actualSize.Width), (int)Math.Ceiling(actualSize.Height));
                    e.Graphics.DrawString(cellText, headerStyle, foreBrush, new PointF(x, y));

                    // Draws a focus rectangle around the link text when the keyboard has selected
                    // the placeholder cell, where space or Enter adds a row.
                    if (this.transmitterDatagrid.SelectedCells.Count == 1 && this.transmitterDatagrid.SelectedCells[0].RowIndex == e.RowIndex)
                    {
                        Rectangle r = addTransmitterLinkRectangle;
                        r.Offset(0, e.RowBounds.Y);
                        e.DrawFocus(r, false);
                    }
                }
            }
        }

        private void transmitterDatagrid_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            // e.Location is relative to the hovered cell, so adding the cell's left edge brings X
            // into the stored rectangle's frame; Y needs no shift because a cell's top is its
            // row's top. Example: a cell at 95 and a mouse X of 30 give 125, inside a link
            // starting at 80 that is 150 wide.
            if (e.RowIndex >= 0 && e.RowIndex == this.transmitterDatagrid.RowCount - 1 && this.transmitterDatagrid.Enabled)
            {
                Rectangle cellRectangle = this.transmitterDatagrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                if (e.RowIndex == this.transmitterDatagrid.RowCount - 1)
                {
                    if (this.addTransmitterLinkRectangle.Contains(e.Location.X + cellRectangle.X, e.Location.Y))
                    {
                        this.transmitterDatagrid.Cursor = System.Windows.Forms.Cursors.Hand;
                    }
                    else
                    {
                        this.transmitterDatagrid.Cursor = System.Windows.Forms.Cursors.Arrow;
                    }
                }
                else
                {
                    this.transmitterDatagrid.Cursor = System.Windows.Forms.Cursors.Arrow;
                }
            }
            else
            {
                // Outside the placeholder row the cursor is reset only if it is the hand this
                // handler set, so any other cursor is left alone.
                if (this.transmitterDatagrid.Cursor == System.Windows.Forms.Cursors.Hand)
                {
                    this.transmitterDatagrid.Cursor = System.Windows.Forms.Cursors.Arrow;
                }
            }
        }

        private void transmitterDatagrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Blocks editing on the placeholder and on anything outside the data rows, so
            // transmitter rows come only from the add link or its keys.
            if (e.RowIndex < 0 || e.RowIndex >= this.transmitterDatagrid.RowCount - 1 || this.transmitterDatagrid.Rows[e.RowIndex].IsNewRow)
                e.Cancel = true;
        }

        private void transmitterDatagrid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A hit needs the left button, an enabled grid, the placeholder row and a point inside
            // the link text.
            if (this.transmitterDatagrid.Enabled && e.Button == MouseButtons.Left && e.RowIndex >= 0 && e.RowIndex == this.transmitterDatagrid.RowCount - 1)
            {
                Rectangle cellRectangle = this.transmitterDatagrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                if (e.RowIndex == this.transmitterDatagrid.RowCount - 1)
                {
                    if (this.addTransmitterLinkRectangle.Contains(e.Location.X + cellRectangle.X, e.Location.Y))
                    {
                        AddTransmitterRow();
                    }
                }
            }
        }

        private void transmitterDatagrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.transmitterDatagrid.SelectedCells.Count == 1 && this.transmitterDatagrid.SelectedCells[0].RowIndex == this.transmitterDatagrid.RowCount - 1)
            {
                // Space or Enter on the selected placeholder cell acts as a click on the link.
                if (e.KeyChar == ' ' || e.KeyChar == '\r')
                    AddTransmitterRow();
            }
        }

        /// <summary>
        /// A transmitter needs a rule to belong to, so with no rule selected one is first created
        /// from the current editor values; that selection change clears the transmitter grid before
        /// the empty row is added. The empty row leaves the rule's cell unchanged until a value is
        /// committed.
        /// </summary>
        private void AddTransmitterRow()
        {
            if (this.rulesDatagrid.SelectedRows.Count != 1 || this.rulesDatagrid.SelectedRows[0].Index == this.rulesDatagrid.RowCount - 1)
            {
                AddRulesRowAndSelect();
            }
            this.transmitterDatagrid.Rows.Add();
        }

        private void transmitterDatagrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // After a transmitter row is removed, the rule's cell is recomputed from the remaining
            // rows.
            if (this.transmitterDatagrid.Enabled && e.ColumnIndex == this.transmitterDeleteColumn.Index && e.RowIndex >= 0 && e.RowIndex < this.transmitterDatagrid.RowCount - 1)
            {
                this.transmitterDatagrid.Rows.RemoveAt(e.RowIndex);
                TransmittersChanged();
            }
        }

        private void TransmittersChanged()
        {
            if (this.rulesDatagrid.SelectedRows.Count == 1 && this.rulesDatagrid.SelectedRows[0].Index < this.rulesDatagrid.RowCount - 1)
            {
                TransmittersChanged(this.rulesDatagrid.SelectedRows[0]);
            }
        }
        private void TransmittersChanged(DataGridViewRow row)
        {
            string valueString;
            string errorText = string.Empty;

            if (this.allTransmittersRadio.Checked == true)
            {
                valueString = this.allTransmittersRadio.Text;
            }
            else
            {
                StringBuilder transmittersString = new StringBuilder();

                // Every data row is revalidated on each call, with old errors cleared first. An
                // invalid value is flagged on its own cell and left out of the summary, while the
                // other value in the same row still counts; empty cells are never errors.
                for (int i = 0; i < this.transmitterDatagrid.RowCount - 1; i++)
                {
                    this.transmitterDatagrid.Rows[i].Cells[0].ErrorText = string.Empty;
                    string ctn = (string)this.transmitterDatagrid.Rows[i].Cells[0].Value;
                    if (ctn == null)
                        ctn = string.Empty;
                    // A valid CTN is 6 digits, optionally followed by one letter, so "12345" is
                    // flagged and dropped. The length test comes first so char.IsDigit never reads
                    // past the end; IsLetter also accepts lowercase, though CellValueChanged
                    // uppercases the cell.
                    if (!((ctn.Length == 6 || ctn.Length == 7) &&
                        char.IsDigit(ctn, 0) &&
                        char.IsDigit(ctn, 1) &&
                        char.IsDigit(ctn, 2) &&
                        char.IsDigit(ctn, 3) &&
                        char.IsDigit(ctn, 4) &&
                        char.IsDigit(ctn, 5) &&
                        (ctn.Length == 6 || char.IsLetter(ctn, 6))))
                    {
                        if (ctn.Length > 0)
                        {
                            this.transmitterDatagrid.Rows[i].Cells[0].ErrorText = "CTN must be 6 digits or 6 digits and a letter.";
                            ctn = string.Empty;
                        }
                    }

                    this.transmitterDatagrid.Rows[i].Cells[1].ErrorText = string.Empty;
                    string imei = (string)this.transmitterDatagrid.Rows[i].Cells[1].Value;
                    if (imei == null)
                        imei = string.Empty;
                    // Any length other than 15 sets the flag before the digit loop, so the loop
                    // runs only on 15-character values; an empty IMEI is not flagged because of
                    // the length test below.
                    bool errorFlag = imei.Length != 15;
                    for (int j = 0; errorFlag == false && j < 15; j++)
                    {
                        if (!char.IsDigit(imei, j))
                            errorFlag = true;
                    }
                    if (errorFlag == true && imei.Length > 0)
                    {
                        this.transmitterDatagrid.Rows[i].Cells[1].ErrorText = "IMEI must be 15 digits.";
                        imei = string.Empty;
                    }

                    if (ctn.Length > 0 || imei.Length > 0)
                    {
                        if (transmittersString.Length > 0)
                            transmittersString.AppendLine();
                        if (ctn.Length > 0 && imei.Length > 0)
                        {
                            transmittersString.AppendFormat("CTN: {0}, IMEI: {1}", ctn, imei);
                        }
                        else if (ctn.Length > 0)
                        {
                            transmittersString.AppendFormat("CTN: {0}", ctn);
                        }
                        else
                        {
                            transmittersString.AppendFormat("IMEI: {0}", imei);
                        }
                    }
                }

                // Line breaks go only between entries, so no trim is needed; if every row was
                // empty or invalid, the rule gets an error that blocks OK.
                valueString = transmittersString.ToString();

                if (valueString.Length == 0)
                {
                    errorText = "You must enter at least one transmitter.";
                }
            }

            row.Cells[4].Value = valueString;
            row.Cells[4].ErrorText = errorText;
        }

        private void listedTransmittersRadio_CheckedChanged(object sender, EventArgs e)
        {
            // Both transmitter radios sit in Panel2, so exactly one of them is checked; reading
            // allTransmittersRadio handles this event in both directions.
            EnableTransmitterDatagrid(!this.allTransmittersRadio.Checked);

            TransmittersChanged();
        }

        private void EnableTransmitterDatagrid(bool enabled)
        {
            this.transmitterDatagrid.Enabled = enabled;
            if (enabled)
            {
                this.transmitterDatagrid.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
                this.transmitterDatagrid.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
                this.transmitterDatagrid.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
                this.transmitterDatagrid.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
                this.transmitterDatagrid.BackgroundColor = System.Drawing.SystemColors.Window;
            }
            else
            {
                this.transmitterDatagrid.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
                this.transmitterDatagrid.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
                this.transmitterDatagrid.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
                this.transmitterDatagrid.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
                this.transmitterDatagrid.BackgroundColor = System.Drawing.SystemColors.Control;
            }
            // The placeholder row paints itself according to transmitterDatagrid.Enabled, so it
            // has to be repainted after the state changes.
            if (this.transmitterDatagrid.RowCount > 0)
                this.transmitterDatagrid.InvalidateRow(this.transmitterDatagrid.RowCount - 1);
        }

        private void transmitterDatagrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only listed mode updates the rule; in all mode the rule keeps the all label whatever
            // the grid holds.
            if (this.listedTransmittersRadio.Checked)
            {
                // The CTN is uppercased. Writing the cell again raises this event a second time,
                // and the ordinal comparison keeps that second pass from writing again.
                if (e.ColumnIndex == this.ctnColumn.Index)
                {
                    string originalText = (string)this.transmitterDatagrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                    if(originalText != null)
                    {
                        string newText = originalText.ToUpperInvariant();
                        if (string.Compare(newText, originalText, StringComparison.Ordinal) != 0)
                            this.transmitterDatagrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = newText;
                    }
                }

                // Every committed value change recomputes the selected rule's transmitter cell and
                // its errors.
                TransmittersChanged();
            }
        }

        #endregion
        #region Dispose

        /// <summary>
        /// components owns the error provider and tooltip created in InitializeComponent, so
        /// disposing it releases them with the form.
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
        /// Lays out the form. The rules grid is read-only with programmatic edit mode, so rules
        /// change only through the editor panel below it, while the transmitter grid edits on
        /// enter. MaxInputLength of 7 and 15 on the CTN and IMEI columns matches the lengths
        /// TransmittersChanged accepts.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle RecipientsColumnStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle MessageTypeColumnStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle TransmittersColumnStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle ctnColumnStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle imeiColumnStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureEmailForwarding));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.rulesDatagrid = new System.Windows.Forms.DataGridView();
            this.RecipientsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SubjectColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.MapColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MessageTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TransmittersColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DeleteColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.rulesLabel = new System.Windows.Forms.Label();
            this.windowSplitter = new System.Windows.Forms.SplitContainer();
            this.smsFormat = new System.Windows.Forms.CheckBox();
            this.transmitterDatagrid = new System.Windows.Forms.DataGridView();
            this.ctnColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.imeiColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.transmitterDeleteColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.listedTransmittersRadio = new System.Windows.Forms.RadioButton();
            this.allTransmittersRadio = new System.Windows.Forms.RadioButton();
            this.mapGroupbox = new System.Windows.Forms.GroupBox();
            this.googleRadio = new System.Windows.Forms.RadioButton();
            this.appleRadio = new System.Windows.Forms.RadioButton();
            this.typeGroupbox = new System.Windows.Forms.GroupBox();
            this.commandReceivedCheckbox = new System.Windows.Forms.CheckBox();
            this.proximityCheckbox = new System.Windows.Forms.CheckBox();
            this.limitedTypesRadio = new System.Windows.Forms.RadioButton();
            this.allTypesRadio = new System.Windows.Forms.RadioButton();
            this.testCheckbox = new System.Windows.Forms.CheckBox();
            this.predeploymentCheckbox = new System.Windows.Forms.CheckBox();
            this.geofenceCheckbox = new System.Windows.Forms.CheckBox();
            this.mortalityCheckbox = new System.Windows.Forms.CheckBox();
            this.recipientsListTextbox = new System.Windows.Forms.TextBox();
            this.recipientsLabel = new System.Windows.Forms.Label();
            this.recipientsErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.emailPicture = new System.Windows.Forms.PictureBox();
            this.smsPicture = new System.Windows.Forms.PictureBox();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.helpButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.rulesDatagrid)).BeginInit();
            this.windowSplitter.Panel1.SuspendLayout();
            this.windowSplitter.Panel2.SuspendLayout();
            this.windowSplitter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transmitterDatagrid)).BeginInit();
            this.mapGroupbox.SuspendLayout();
            this.typeGroupbox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.recipientsErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smsPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(629, 580);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(549, 580);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // rulesDatagrid
            // 
            this.rulesDatagrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rulesDatagrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.rulesDatagrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.rulesDatagrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.rulesDatagrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.rulesDatagrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RecipientsColumn,
            this.SubjectColumn,
            this.MapColumn,
            this.MessageTypeColumn,
            this.TransmittersColumn,
            this.DeleteColumn});
            this.rulesDatagrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.rulesDatagrid.Location = new System.Drawing.Point(12, 32);
            this.rulesDatagrid.MultiSelect = false;
            this.rulesDatagrid.Name = "rulesDatagrid";
            this.rulesDatagrid.ReadOnly = true;
            this.rulesDatagrid.RowHeadersVisible = false;
            this.rulesDatagrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.rulesDatagrid.Size = new System.Drawing.Size(685, 247);
            this.rulesDatagrid.StandardTab = true;
            this.rulesDatagrid.TabIndex = 1;
            this.tt.SetToolTip(this.rulesDatagrid, "Add a new forwarding rule, select a forwarding rule to edit, or delete a forwardi" +
                    "ng rule");
            this.rulesDatagrid.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.rulesDatagrid_SortCompare);
            this.rulesDatagrid.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.rulesDatagrid_RowPrePaint);
            this.rulesDatagrid.SelectionChanged += new System.EventHandler(this.rulesDatagrid_SelectionChanged);
            this.rulesDatagrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.rulesDatagrid_CellContentClick);
            // 
            // RecipientsColumn
            // 
            RecipientsColumnStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            RecipientsColumnStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.RecipientsColumn.DefaultCellStyle = RecipientsColumnStyle;
            this.RecipientsColumn.HeaderText = "Recipients";
            this.RecipientsColumn.Name = "RecipientsColumn";
            this.RecipientsColumn.ReadOnly = true;
            // 
            // SubjectColumn
            // 
            this.SubjectColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.SubjectColumn.HeaderText = "Format";
            this.SubjectColumn.Name = "SubjectColumn";
            this.SubjectColumn.ReadOnly = true;
            this.SubjectColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.SubjectColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.SubjectColumn.Width = 64;
            // 
            // MapColumn
            // 
            this.MapColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.MapColumn.HeaderText = "Map";
            this.MapColumn.Name = "MapColumn";
            this.MapColumn.ReadOnly = true;
            this.MapColumn.Width = 53;
            // 
            // MessageTypeColumn
            // 
            this.MessageTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            MessageTypeColumnStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.MessageTypeColumn.DefaultCellStyle = MessageTypeColumnStyle;
            this.MessageTypeColumn.HeaderText = "Message Types";
            this.MessageTypeColumn.Name = "MessageTypeColumn";
            this.MessageTypeColumn.ReadOnly = true;
            this.MessageTypeColumn.Width = 98;
            // 
            // TransmittersColumn
            // 
            TransmittersColumnStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.TransmittersColumn.DefaultCellStyle = TransmittersColumnStyle;
            this.TransmittersColumn.HeaderText = "Transmitters";
            this.TransmittersColumn.Name = "TransmittersColumn";
            this.TransmittersColumn.ReadOnly = true;
            // 
            // DeleteColumn
            // 
            this.DeleteColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.DeleteColumn.HeaderText = "Delete";
            this.DeleteColumn.Name = "DeleteColumn";
            this.DeleteColumn.ReadOnly = true;
            this.DeleteColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.DeleteColumn.Text = "Delete";
            this.DeleteColumn.UseColumnTextForButtonValue = true;
            this.DeleteColumn.Width = 44;
            // 
            // rulesLabel
            // 
            this.rulesLabel.AutoSize = true;
            this.rulesLabel.Location = new System.Drawing.Point(12, 16);
            this.rulesLabel.Name = "rulesLabel";
            this.rulesLabel.Size = new System.Drawing.Size(92, 13);
            this.rulesLabel.TabIndex = 0;
            this.rulesLabel.Text = "Forwarding Rules:";
            this.tt.SetToolTip(this.rulesLabel, "Add a new forwarding rule, select a forwarding rule to edit, or delete a forward" +
                    "ing rule");
            // 
            // windowSplitter
            // 
            this.windowSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.windowSplitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.windowSplitter.Location = new System.Drawing.Point(0, 0);
            this.windowSplitter.Name = "windowSplitter";
            this.windowSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // windowSplitter.Panel1
            // 
            this.windowSplitter.Panel1.Controls.Add(this.rulesLabel);
            this.windowSplitter.Panel1.Controls.Add(this.rulesDatagrid);
            // 
            // windowSplitter.Panel2
            // 
            this.windowSplitter.Panel2.Controls.Add(this.smsFormat);
            this.windowSplitter.Panel2.Controls.Add(this.transmitterDatagrid);
            this.windowSplitter.Panel2.Controls.Add(this.listedTransmittersRadio);
            this.windowSplitter.Panel2.Controls.Add(this.allTransmittersRadio);
            this.windowSplitter.Panel2.Controls.Add(this.mapGroupbox);
            this.windowSplitter.Panel2.Controls.Add(this.typeGroupbox);
            this.windowSplitter.Panel2.Controls.Add(this.recipientsListTextbox);
            this.windowSplitter.Panel2.Controls.Add(this.recipientsLabel);
            this.tt.SetToolTip(this.windowSplitter.Panel2, "Edit information about the selected forwarding rule.");
            this.windowSplitter.Size = new System.Drawing.Size(717, 574);
            this.windowSplitter.SplitterDistance = 299;
            this.windowSplitter.TabIndex = 0;
            this.windowSplitter.TabStop = false;
            // 
            // smsFormat
            // 
            this.smsFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.smsFormat.AutoSize = true;
            this.smsFormat.Location = new System.Drawing.Point(15, 188);
            this.smsFormat.Name = "smsFormat";
            this.smsFormat.Size = new System.Drawing.Size(149, 17);
            this.smsFormat.TabIndex = 2;
            this.smsFormat.Text = "Shorten message for SMS";
            this.smsFormat.UseVisualStyleBackColor = true;
            this.smsFormat.CheckedChanged += new System.EventHandler(this.smsFormat_CheckedChanged);
            // 
            // transmitterDatagrid
            // 
            this.transmitterDatagrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.transmitterDatagrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.transmitterDatagrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.transmitterDatagrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.transmitterDatagrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.transmitterDatagrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ctnColumn,
            this.imeiColumn,
            this.transmitterDeleteColumn});
            this.transmitterDatagrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.transmitterDatagrid.Location = new System.Drawing.Point(390, 47);
            this.transmitterDatagrid.MultiSelect = false;
            this.transmitterDatagrid.Name = "transmitterDatagrid";
            this.transmitterDatagrid.RowHeadersVisible = false;
            this.transmitterDatagrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.transmitterDatagrid.Size = new System.Drawing.Size(309, 211);
            this.transmitterDatagrid.TabIndex = 7;
            this.transmitterDatagrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.transmitterDatagrid_CellValueChanged);
            this.transmitterDatagrid.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.transmitterDatagrid_CellMouseClick);
            this.transmitterDatagrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.transmitterDatagrid_CellBeginEdit);
            this.transmitterDatagrid.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.transmitterDatagrid_RowPrePaint);
            this.transmitterDatagrid.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.transmitterDatagrid_CellMouseMove);
            this.transmitterDatagrid.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.transmitterDatagrid_KeyPress);
            this.transmitterDatagrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.transmitterDatagrid_CellContentClick);
            // 
            // ctnColumn
            // 
            ctnColumnStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            ctnColumnStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ctnColumn.DefaultCellStyle = ctnColumnStyle;
            this.ctnColumn.FillWeight = 30F;
            this.ctnColumn.HeaderText = "CTN";
            this.ctnColumn.MaxInputLength = 7;
            this.ctnColumn.Name = "ctnColumn";
            // 
            // imeiColumn
            // 
            imeiColumnStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.imeiColumn.DefaultCellStyle = imeiColumnStyle;
            this.imeiColumn.FillWeight = 45F;
            this.imeiColumn.HeaderText = "IMEI";
            this.imeiColumn.MaxInputLength = 15;
            this.imeiColumn.Name = "imeiColumn";
            // 
            // transmitterDeleteColumn
            // 
            this.transmitterDeleteColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.transmitterDeleteColumn.HeaderText = "Delete";
            this.transmitterDeleteColumn.Name = "transmitterDeleteColumn";
            this.transmitterDeleteColumn.ReadOnly = true;
            this.transmitterDeleteColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.transmitterDeleteColumn.Text = "Delete";
            this.transmitterDeleteColumn.UseColumnTextForButtonValue = true;
            this.transmitterDeleteColumn.Width = 44;
            // 
            // listedTransmittersRadio
            // 
            this.listedTransmittersRadio.AutoSize = true;
            this.listedTransmittersRadio.Location = new System.Drawing.Point(512, 24);
            this.listedTransmittersRadio.Name = "listedTransmittersRadio";
            this.listedTransmittersRadio.Size = new System.Drawing.Size(132, 17);
            this.listedTransmittersRadio.TabIndex = 6;
            this.listedTransmittersRadio.Text = "Only listed transmitters:";
            this.listedTransmittersRadio.UseVisualStyleBackColor = true;
            this.listedTransmittersRadio.CheckedChanged += new System.EventHandler(this.listedTransmittersRadio_CheckedChanged);
            // 
            // allTransmittersRadio
            // 
            this.allTransmittersRadio.AutoSize = true;
            this.allTransmittersRadio.Location = new System.Drawing.Point(390, 24);
            this.allTransmittersRadio.Name = "allTransmittersRadio";
            this.allTransmittersRadio.Size = new System.Drawing.Size(92, 17);
            this.allTransmittersRadio.TabIndex = 5;
            this.allTransmittersRadio.Text = "All transmitters";
            this.allTransmittersRadio.UseVisualStyleBackColor = true;
            // 
            // mapGroupbox
            // 
            this.mapGroupbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mapGroupbox.Controls.Add(this.googleRadio);
            this.mapGroupbox.Controls.Add(this.appleRadio);
            this.mapGroupbox.Location = new System.Drawing.Point(15, 211);
            this.mapGroupbox.Name = "mapGroupbox";
            this.mapGroupbox.Size = new System.Drawing.Size(183, 49);
            this.mapGroupbox.TabIndex = 3;
            this.mapGroupbox.TabStop = false;
            this.mapGroupbox.Text = "Map Link";
            // 
            // googleRadio
            // 
            this.googleRadio.AutoSize = true;
            this.googleRadio.Location = new System.Drawing.Point(17, 19);
            this.googleRadio.Name = "googleRadio";
            this.googleRadio.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.googleRadio.Size = new System.Drawing.Size(62, 17);
            this.googleRadio.TabIndex = 0;
            this.googleRadio.TabStop = true;
            this.googleRadio.Text = "Google";
            this.googleRadio.UseVisualStyleBackColor = true;
            this.googleRadio.CheckedChanged += new System.EventHandler(this.googleRadio_CheckedChanged);
            // 
            // appleRadio
            // 
            this.appleRadio.AutoSize = true;
            this.appleRadio.Location = new System.Drawing.Point(87, 19);
            this.appleRadio.Name = "appleRadio";
            this.appleRadio.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.appleRadio.Size = new System.Drawing.Size(55, 17);
            this.appleRadio.TabIndex = 1;
            this.appleRadio.TabStop = true;
            this.appleRadio.Text = "Apple";
            this.appleRadio.UseVisualStyleBackColor = true;
            // 
            // typeGroupbox
            // 
            this.typeGroupbox.Controls.Add(this.commandReceivedCheckbox);
            this.typeGroupbox.Controls.Add(this.proximityCheckbox);
            this.typeGroupbox.Controls.Add(this.limitedTypesRadio);
            this.typeGroupbox.Controls.Add(this.allTypesRadio);
            this.typeGroupbox.Controls.Add(this.testCheckbox);
            this.typeGroupbox.Controls.Add(this.predeploymentCheckbox);
            this.typeGroupbox.Controls.Add(this.geofenceCheckbox);
            this.typeGroupbox.Controls.Add(this.mortalityCheckbox);
            this.typeGroupbox.Location = new System.Drawing.Point(212, 18);
            this.typeGroupbox.Name = "typeGroupbox";
            this.typeGroupbox.Size = new System.Drawing.Size(163, 213);
            this.typeGroupbox.TabIndex = 4;
            this.typeGroupbox.TabStop = false;
            this.typeGroupbox.Text = "Message Types";
            // 
            // commandReceivedCheckbox
            // 
            this.commandReceivedCheckbox.AutoSize = true;
            this.commandReceivedCheckbox.Location = new System.Drawing.Point(30, 136);
            this.commandReceivedCheckbox.Name = "commandReceivedCheckbox";
            this.commandReceivedCheckbox.Size = new System.Drawing.Size(117, 17);
            this.commandReceivedCheckbox.TabIndex = 5;
            this.commandReceivedCheckbox.Text = "Command received";
            this.commandReceivedCheckbox.UseVisualStyleBackColor = true;
            // 
            // proximityCheckbox
            // 
            this.proximityCheckbox.AutoSize = true;
            this.proximityCheckbox.Location = new System.Drawing.Point(30, 113);
            this.proximityCheckbox.Name = "proximityCheckbox";
            this.proximityCheckbox.Size = new System.Drawing.Size(106, 17);
            this.proximityCheckbox.TabIndex = 4;
            this.proximityCheckbox.Text = "Proximity change";
            this.proximityCheckbox.UseVisualStyleBackColor = true;
            // 
            // limitedTypesRadio
            // 
            this.limitedTypesRadio.AutoSize = true;
            this.limitedTypesRadio.Location = new System.Drawing.Point(17, 42);
            this.limitedTypesRadio.Name = "limitedTypesRadio";
            this.limitedTypesRadio.Size = new System.Drawing.Size(111, 17);
            this.limitedTypesRadio.TabIndex = 1;
            this.limitedTypesRadio.Text = "Limited messages:";
            this.limitedTypesRadio.UseVisualStyleBackColor = true;
            this.limitedTypesRadio.CheckedChanged += new System.EventHandler(this.limitedTypesRadio_CheckedChanged);
            // 
            // allTypesRadio
            // 
            this.allTypesRadio.AutoSize = true;
            this.allTypesRadio.Location = new System.Drawing.Point(17, 19);
            this.allTypesRadio.Name = "allTypesRadio";
            this.allTypesRadio.Size = new System.Drawing.Size(119, 17);
            this.allTypesRadio.TabIndex = 0;
            this.allTypesRadio.Text = "All priority messages";
            this.allTypesRadio.UseVisualStyleBackColor = true;
            // 
            // testCheckbox
            // 
            this.testCheckbox.AutoSize = true;
            this.testCheckbox.Location = new System.Drawing.Point(30, 182);
            this.testCheckbox.Name = "testCheckbox";
            this.testCheckbox.Size = new System.Drawing.Size(92, 17);
            this.testCheckbox.TabIndex = 7;
            this.testCheckbox.Text = "Test message";
            this.testCheckbox.UseVisualStyleBackColor = true;
            this.testCheckbox.CheckedChanged += new System.EventHandler(this.messageTypeCheckbox_CheckedChanged);
            // 
            // predeploymentCheckbox
            // 
            this.predeploymentCheckbox.AutoSize = true;
            this.predeploymentCheckbox.Location = new System.Drawing.Point(30, 159);
            this.predeploymentCheckbox.Name = "predeploymentCheckbox";
            this.predeploymentCheckbox.Size = new System.Drawing.Size(96, 17);
            this.predeploymentCheckbox.TabIndex = 6;
            this.predeploymentCheckbox.Text = "Predeployment";
            this.predeploymentCheckbox.UseVisualStyleBackColor = true;
            this.predeploymentCheckbox.CheckedChanged += new System.EventHandler(this.messageTypeCheckbox_CheckedChanged);
            // 
            // geofenceCheckbox
            // 
            this.geofenceCheckbox.AutoSize = true;
            this.geofenceCheckbox.Location = new System.Drawing.Point(30, 90);
            this.geofenceCheckbox.Name = "geofenceCheckbox";
            this.geofenceCheckbox.Size = new System.Drawing.Size(112, 17);
            this.geofenceCheckbox.TabIndex = 3;
            this.geofenceCheckbox.Text = "Geofence change";
            this.geofenceCheckbox.UseVisualStyleBackColor = true;
            this.geofenceCheckbox.CheckedChanged += new System.EventHandler(this.messageTypeCheckbox_CheckedChanged);
            // 
            // mortalityCheckbox
            // 
            this.mortalityCheckbox.AutoSize = true;
            this.mortalityCheckbox.Location = new System.Drawing.Point(30, 67);
            this.mortalityCheckbox.Name = "mortalityCheckbox";
            this.mortalityCheckbox.Size = new System.Drawing.Size(130, 17);
            this.mortalityCheckbox.TabIndex = 2;
            this.mortalityCheckbox.Text = "Mortality/Resurrection";
            this.mortalityCheckbox.UseVisualStyleBackColor = true;
            this.mortalityCheckbox.CheckedChanged += new System.EventHandler(this.messageTypeCheckbox_CheckedChanged);
            // 
            // recipientsListTextbox
            // 
            this.recipientsListTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.recipientsListTextbox.Location = new System.Drawing.Point(15, 24);
            this.recipientsListTextbox.Multiline = true;
            this.recipientsListTextbox.Name = "recipientsListTextbox";
            this.recipientsListTextbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.recipientsListTextbox.Size = new System.Drawing.Size(183, 153);
            this.recipientsListTextbox.TabIndex = 1;
            this.tt.SetToolTip(this.recipientsListTextbox, "Specifies the destination email addresses (one per line) of where to send the ema" +
                    "il. ");
            this.recipientsListTextbox.WordWrap = false;
            this.recipientsListTextbox.TextChanged += new System.EventHandler(this.recipientsListTextbox_TextChanged);
            // 
            // recipientsLabel
            // 
            this.recipientsLabel.AutoSize = true;
            this.recipientsLabel.Location = new System.Drawing.Point(12, 8);
            this.recipientsLabel.Name = "recipientsLabel";
            this.recipientsLabel.Size = new System.Drawing.Size(122, 13);
            this.recipientsLabel.TabIndex = 0;
            this.recipientsLabel.Text = "Recipients (Destination):";
            this.tt.SetToolTip(this.recipientsLabel, "Specifies the destination email addresses (one per line) of where to send the ema" +
                    "il. ");
            // 
            // recipientsErrorProvider
            // 
            this.recipientsErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.recipientsErrorProvider.ContainerControl = this;
            // 
            // emailPicture
            // 
            this.emailPicture.Image = ((System.Drawing.Image)(resources.GetObject("emailPicture.Image")));
            this.emailPicture.Location = new System.Drawing.Point(98, 587);
            this.emailPicture.Name = "emailPicture";
            this.emailPicture.Size = new System.Drawing.Size(16, 16);
            this.emailPicture.TabIndex = 3;
            this.emailPicture.TabStop = false;
            this.emailPicture.Visible = false;
            // 
            // smsPicture
            // 
            this.smsPicture.Image = ((System.Drawing.Image)(resources.GetObject("smsPicture.Image")));
            this.smsPicture.Location = new System.Drawing.Point(120, 587);
            this.smsPicture.Name = "smsPicture";
            this.smsPicture.Size = new System.Drawing.Size(16, 16);
            this.smsPicture.TabIndex = 4;
            this.smsPicture.TabStop = false;
            this.smsPicture.Visible = false;
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.helpButton.Location = new System.Drawing.Point(14, 580);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(75, 23);
            this.helpButton.TabIndex = 1;
            this.helpButton.Text = "&Help";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // ConfigureEmailForwarding
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(717, 615);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.smsPicture);
            this.Controls.Add(this.emailPicture);
            this.Controls.Add(this.windowSplitter);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "ConfigureEmailForwarding";
            this.Text = "Recipients for Email Forwarding";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigureEmailForwarding_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.rulesDatagrid)).EndInit();
            this.windowSplitter.Panel1.ResumeLayout(false);
            this.windowSplitter.Panel1.PerformLayout();
            this.windowSplitter.Panel2.ResumeLayout(false);
            this.windowSplitter.Panel2.PerformLayout();
            this.windowSplitter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.transmitterDatagrid)).EndInit();
            this.mapGroupbox.ResumeLayout(false);
            this.mapGroupbox.PerformLayout();
            this.typeGroupbox.ResumeLayout(false);
            this.typeGroupbox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.recipientsErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smsPicture)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
