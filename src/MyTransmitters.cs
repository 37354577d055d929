/*
 * Shows the stored transmitter parameters of one type in a list and lets the user add them through
 * the AddParameters dialog, delete them, save a comment per CTN and set their decoding state. Load
 * fills the list from AppSettings.AllPttParameters and subscribes to its added, changed and
 * deleted events and to AppSettings.Reloaded, and FormClosed removes those handlers. Each row
 * holds its PttParameters in Tag; FillItem writes the columns, and UpdateControls sets the
 * buttons, comment box and state box from the selection under the updatingControls flag. The add,
 * delete and state handlers change only the parameters, while rows change in LoadList, the event
 * handlers and after a saved comment. The static helpers build a transmitter's display name and
 * find or deactivate other active transmitters that share its CTN or Argos ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The "My Transmitters" window for one transmitter type: lists the stored transmitters of
    /// that type, adds them from parameter files, deletes them, and edits their comments and
    /// decoding states. While open it follows every change of AppSettings.AllPttParameters.
    /// </summary>
    public class MyTransmitters : Form
    {
        /// <summary>
        /// The transmitter type fixed for this window; it filters every row and picks the ID
        /// column.
        /// </summary>
        private readonly TxParametersType type;
        /// <summary>
        /// True while UpdateControls sets controls, so the text and state handlers ignore changes
        /// made by code.
        /// </summary>
        private bool updatingControls;

        private ListView transmittersView;
        private ColumnHeader ctnColumn;
        private ColumnHeader idColumn;
        private ColumnHeader commentColumn;
        private ColumnHeader modelColumn;
        private ColumnHeader tpfColumn;
        private ColumnHeader stateColumn;
        private Label commentLabel;
        private TextBox commentTextBox;
        private Button saveCommentButton;
        private Label stateLabel;
        private ComboBox stateComboBox;
        private Button addButton;
        private Button deleteButton;
        private Button closeButton;

        public MyTransmitters(TxParametersType type)
        {
            this.type = type;
            InitializeComponent();
            // Items are added in DecodingState order because UpdateControls and the state handler
            // convert directly between item index and enum value, so the three values must be 0, 1
            // and 2 in this order.
            stateComboBox.Items.AddRange(new object[] { StateText(DecodingState.ActiveAndDecode), StateText(DecodingState.ActiveNoDecode), StateText(DecodingState.Inactive) });
            // Argos and any other type share the default title and the Argos ID heading.
            switch (type)
            {
                case TxParametersType.Globalstar:
                    Text = "Zennetia Data Converter - My Globalstar Transmitters";
                    idColumn.Text = "ESN";
                    break;
                case TxParametersType.Iridium:
                    Text = "Zennetia Data Converter - My Iridium Transmitters";
                    idColumn.Text = "IMEI";
                    break;
                default:
                    Text = "Zennetia Data Converter - My Argos Transmitters";
                    idColumn.Text = "Argos ID";
                    break;
            }
        }

        /// <summary>
        /// The text that names a transmitter in messages: "comment (CTN, ID id)", or "CTN (ID id)"
        /// when it has no comment; Iridium transmitters show "IMEI imei" instead of "ID id".
        /// </summary>
        public static string BuildTxIdFromActiveParameters(PttParameters p)
        {
            // int.MaxValue keeps any comment whole.
            return BuildTxIdFromActiveParameters(p, int.MaxValue);
        }

        /// <summary>
        /// As BuildTxIdFromActiveParameters(p), with the comment shortened with "..." so the text
        /// is at most maxLength characters. Without a comment the text is not shortened.
        /// </summary>
        public static string BuildTxIdFromActiveParameters(PttParameters p, int maxLength)
        {
            if (p == null)
            {
                return string.Empty;
            }
            // Iridium units are named by IMEI and all others by decimal ID; an empty one is left
            // out, giving "A1" or "Seal (A1)".
            string id = p.TxType == TxParametersType.Iridium
                ? (p.Imei.Length > 0 ? "IMEI " + p.Imei : string.Empty)
                : (p.DecimalId.Length > 0 ? "ID " + p.DecimalId : string.Empty);
            string comment = AppSettings.TransmitterComments[p.Ctn].Trim();
            string plain = id.Length > 0 ? p.Ctn + " (" + id + ")" : p.Ctn;
            if (comment.Length == 0)
            {
                return plain;
            }
            string suffix = id.Length > 0 ? " (" + p.Ctn + ", " + id + ")" : " (" + p.Ctn + ")";
            // E.g. CTN A1, ID 7 and comment "Harbour seal" give the 11-character suffix " (A1, ID
            // 7)" and 23 characters in all; with maxLength 20, room is 20 - 11 - 3 = 6 and the
            // result is "Harbou... (A1, ID 7)".
            if (comment.Length + suffix.Length <= maxLength)
            {
                return comment + suffix;
            }
            int room = maxLength - suffix.Length - 3;
            // Room is always less than comment.Length here, since comment and suffix together
            // exceeded maxLength; with no room, e.g. maxLength 14 above, the plain "A1 (ID 7)" is
            // returned and not shortened further.
            return room > 0 ? comment.Substring(0, room).TrimEnd() + "..." + suffix : plain;
        }

        /// <summary>
        /// The other active transmitters of the type of p with its CTN or Argos ID.
        /// </summary>
        internal static PttParameters[] OtherActive(PttParameters p)
        {
            // p itself is excluded by reference; when p has no decimal ID, only the CTN matches,
            // so transmitters without an ID are not paired by their empty IDs.
            return AppSettings.AllPttParameters.Where(other => other != p && other.TxType == p.TxType && other.DecodingStatus != DecodingState.Inactive &&
                (other.Ctn == p.Ctn || (p.DecimalId.Length > 0 && other.DecimalId == p.DecimalId))).ToArray();
        }

        /// <summary>
        /// Makes the other active transmitters with the CTN or Argos ID of p inactive, so that only
        /// p is used for them.
        /// </summary>
        internal static void DeactivateOthers(PttParameters p)
        {
            // OtherActive returns an array, so statuses change after the matching is done and not
            // while the collection is being enumerated.
            foreach (PttParameters other in OtherActive(p))
            {
                other.DecodingStatus = DecodingState.Inactive;
            }
        }

        private static string StateText(DecodingState state)
        {
            switch (state)
            {
                case DecodingState.ActiveAndDecode:
                    return "Active, converted";
                case DecodingState.ActiveNoDecode:
                    return "Active, not converted";
                default:
                    return "Inactive";
            }
        }

        private IEnumerable<PttParameters> SelectedParameters
        {
            // ToList takes the selection at the time of the call, so callers can change
            // parameters, and with them rows, while iterating.
            get { return transmittersView.SelectedItems.Cast<ListViewItem>().Select(item => (PttParameters)item.Tag).ToList(); }
        }

        private void LoadList()
        {
            // BeginUpdate and EndUpdate hold off redrawing while every row is rebuilt; the new
            // rows start unselected, so UpdateControls(true) resets the controls for an empty
            // selection.
            transmittersView.BeginUpdate();
            transmittersView.Items.Clear();
            foreach (PttParameters p in AppSettings.AllPttParameters.Where(p => p.TxType == type))
            {
                AddItem(p);
            }
            transmittersView.EndUpdate();
            UpdateControls(true);
        }

        private ListViewItem AddItem(PttParameters p)
        {
            // One empty subitem per column lets FillItem index by column Index; filling before Add
            // lets the ascending sort place the row by its CTN, the first column's text.
            ListViewItem item = new ListViewItem(new string[transmittersView.Columns.Count]);
            item.Tag = p;
            FillItem(item);
            transmittersView.Items.Add(item);
            return item;
        }

        private void FillItem(ListViewItem item)
        {
            PttParameters p = (PttParameters)item.Tag;
            item.SubItems[ctnColumn.Index].Text = p.Ctn;
            // Types other than Iridium, Argos and Globalstar show no ID.
            item.SubItems[idColumn.Index].Text = type == TxParametersType.Iridium ? p.Imei : type == TxParametersType.Argos || type == TxParametersType.Globalstar ? p.DecimalId : string.Empty;
            item.SubItems[commentColumn.Index].Text = AppSettings.TransmitterComments[p.Ctn];
            item.SubItems[modelColumn.Index].Text = p.Model;
            item.SubItems[tpfColumn.Index].Text = p.TpfName;
            item.SubItems[stateColumn.Index].Text = StateText(p.DecodingStatus);
        }

        private ListViewItem FindItem(PttParameters p)
        {
            // Tag and p are compared as objects, by reference, so a row matches only the very
            // object it was built from.
            return transmittersView.Items.Cast<ListViewItem>().FirstOrDefault(item => item.Tag == p);
        }

        /// <summary>
        /// Enables the controls for the selection; with reloadComment the comment box shows the
        /// selected transmitter's comment.
        /// </summary>
        private void UpdateControls(bool reloadComment)
        {
            // Every control change below happens under the flag, so the TextChanged and
            // SelectedIndexChanged handlers return without acting.
            updatingControls = true;
            List<PttParameters> selected = SelectedParameters.ToList();
            deleteButton.Enabled = selected.Count > 0;
            commentTextBox.Enabled = selected.Count == 1;
            if (reloadComment)
            {
                commentTextBox.Text = selected.Count == 1 ? AppSettings.TransmitterComments[selected[0].Ctn] : string.Empty;
            }
            // The && stops before selected[0] when the count is not 1; saving is offered only when
            // the trimmed text differs from the stored comment.
            saveCommentButton.Enabled = selected.Count == 1 && commentTextBox.Text.Trim() != AppSettings.TransmitterComments[selected[0].Ctn];
            stateComboBox.Enabled = selected.Count > 0;
            List<DecodingState> states = selected.Select(p => p.DecodingStatus).Distinct().ToList();
            // One shared state shows its item; mixed states, e.g. one active and one inactive row,
            // show no item (-1).
            stateComboBox.SelectedIndex = states.Count == 1 ? (int)states[0] : -1;
            updatingControls = false;
        }

        private void AllPttParameters_PttParametersAdded(object sender, PttParameters parameters)
        {
            // Events raised off the UI thread are re-posted with BeginInvoke, so rows change only
            // on the thread that owns the list; the same holds in the handlers below.
            if (InvokeRequired)
            {
                BeginInvoke(new PttParametersChangedEventHandler(AllPttParameters_PttParametersAdded), sender, parameters);
                return;
            }
            // A row already shown for the object is not added twice.
            if (parameters.TxType == type && FindItem(parameters) == null)
            {
                AddItem(parameters);
            }
        }

        private void AllPttParameters_PttParametersChanged(object sender, PttParameters parameters)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new PttParametersChangedEventHandler(AllPttParameters_PttParametersChanged), sender, parameters);
                return;
            }
            // A changed type can move the object into or out of this window, so its row is
            // removed, refilled or added.
            ListViewItem item = FindItem(parameters);
            if (item != null && parameters.TxType != type)
            {
                transmittersView.Items.Remove(item);
            }
            else if (item != null)
            {
                FillItem(item);
            }
            else if (parameters.TxType == type)
            {
                AddItem(parameters);
            }
            // false keeps any comment the user is typing in the box.
            UpdateControls(false);
        }

        private void AllPttParameters_PttParametersDeleted(object sender, PttParameters parameters)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new PttParametersChangedEventHandler(AllPttParameters_PttParametersDeleted), sender, parameters);
                return;
            }
            ListViewItem item = FindItem(parameters);
            if (item != null)
            {
                transmittersView.Items.Remove(item);
                // The deleted row may have been selected, so the comment box is reloaded as well.
                UpdateControls(true);
            }
        }

        private void AppSettings_Reloaded(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(AppSettings_Reloaded), sender, e);
                return;
            }
            // A reload replaces the data, so the whole list is rebuilt.
            LoadList();
        }

        private void MyTransmitters_Load(object sender, EventArgs e)
        {
            // Each handler added here is removed in FormClosed; without that removal the
            // collection would keep calling this form after it closes.
            AppSettings.AllPttParameters.PttParametersAdded += AllPttParameters_PttParametersAdded;
            AppSettings.AllPttParameters.PttParametersChanged += AllPttParameters_PttParametersChanged;
            AppSettings.AllPttParameters.PttParametersDeleted += AllPttParameters_PttParametersDeleted;
            AppSettings.Reloaded += AppSettings_Reloaded;
            LoadList();
        }

        private void MyTransmitters_FormClosed(object sender, FormClosedEventArgs e)
        {
            AppSettings.AllPttParameters.PttParametersAdded -= AllPttParameters_PttParametersAdded;
            AppSettings.AllPttParameters.PttParametersChanged -= AllPttParameters_PttParametersChanged;
            AppSettings.AllPttParameters.PttParametersDeleted -= AllPttParameters_PttParametersDeleted;
            AppSettings.Reloaded -= AppSettings_Reloaded;
        }

        private void transmittersView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new selection reloads the comment box.
            UpdateControls(true);
        }

        private void commentTextBox_TextChanged(object sender, EventArgs e)
        {
            // Typing only re-evaluates the buttons; text set by UpdateControls itself is ignored.
            if (!updatingControls)
            {
                UpdateControls(false);
            }
        }

        private void saveCommentButton_Click(object sender, EventArgs e)
        {
            List<PttParameters> selected = SelectedParameters.ToList();
            if (selected.Count != 1)
            {
                return;
            }
            string ctn = selected[0].Ctn;
            // Stored trimmed and keyed by CTN.
            AppSettings.TransmitterComments[ctn] = commentTextBox.Text.Trim();
            // Comments are kept by CTN, so every row of the CTN shows the new one.
            foreach (ListViewItem item in transmittersView.Items)
            {
                if (((PttParameters)item.Tag).Ctn == ctn)
                {
                    FillItem(item);
                }
            }
            // Reloading shows the stored trimmed text, which also disables the save button.
            UpdateControls(true);
        }

        private void stateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes made by UpdateControls and the cleared index -1 shown for mixed states are
            // not applied.
            if (updatingControls || stateComboBox.SelectedIndex < 0)
            {
                return;
            }
            // The item index is the enum value, as arranged in the constructor.
            DecodingState state = (DecodingState)stateComboBox.SelectedIndex;
            foreach (PttParameters p in SelectedParameters)
            {
                p.DecodingStatus = state;
                // An active state deactivates others sharing the CTN or Argos ID; e.g. two
                // selected rows with one CTN, both set active, end with only the later one in the
                // selection active, because it deactivates the earlier.
                if (state != DecodingState.Inactive)
                {
                    DeactivateOthers(p);
                }
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            using (AddParameters add = new AddParameters(type, null))
            {
                // Transmitters of this type already stored are passed to the dialog as the ones to
                // skip.
                add.SkipParameters = AppSettings.AllPttParameters.Where(p => p.TxType == type).ToArray();
                if (add.ShowDialog(this) == DialogResult.OK && add.TargetParameters.Length > 0)
                {
                    // Rows whose parameters are in TargetParameters are selected and all others
                    // deselected; only rows already in the list when the dialog returns can be
                    // selected.
                    foreach (ListViewItem item in transmittersView.Items)
                    {
                        item.Selected = add.TargetParameters.Contains((PttParameters)item.Tag);
                    }
                }
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            List<PttParameters> selected = SelectedParameters.ToList();
            if (selected.Count == 0)
            {
                return;
            }
            // A single transmitter is named in full with its comment; more are only counted.
            string question = selected.Count == 1
                ? "Delete transmitter " + BuildTxIdFromActiveParameters(selected[0]) + " from My Transmitters?"
                : "Delete the " + selected.Count + " selected transmitters from My Transmitters?";
            if (MessageBox.Show(this, question, "Zennetia Data Converter - Delete Transmitters", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                foreach (PttParameters p in selected)
                {
                    // No row is removed here; the list changes only when PttParametersDeleted
                    // reaches this form.
                    p.Delete();
                }
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // closeButton is also the form's CancelButton, so Escape reaches this handler too.
            Close();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: the list anchors on all sides and sorts ascending by its first column,
        /// the editing controls anchor to the bottom, and delete, comment box, save and state start
        /// disabled until UpdateControls enables them.
        /// </summary>
        private void InitializeComponent()
        {
            this.transmittersView = new System.Windows.Forms.ListView();
            this.ctnColumn = new System.Windows.Forms.ColumnHeader();
            this.idColumn = new System.Windows.Forms.ColumnHeader();
            this.commentColumn = new System.Windows.Forms.ColumnHeader();
            this.modelColumn = new System.Windows.Forms.ColumnHeader();
            this.tpfColumn = new System.Windows.Forms.ColumnHeader();
            this.stateColumn = new System.Windows.Forms.ColumnHeader();
            this.commentLabel = new System.Windows.Forms.Label();
            this.commentTextBox = new System.Windows.Forms.TextBox();
            this.saveCommentButton = new System.Windows.Forms.Button();
            this.stateLabel = new System.Windows.Forms.Label();
            this.stateComboBox = new System.Windows.Forms.ComboBox();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // transmittersView
            //
            this.transmittersView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.transmittersView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.ctnColumn,
                this.idColumn,
                this.commentColumn,
                this.modelColumn,
                this.tpfColumn,
                this.stateColumn});
            this.transmittersView.FullRowSelect = true;
            this.transmittersView.HideSelection = false;
            this.transmittersView.Location = new System.Drawing.Point(12, 12);
            this.transmittersView.Name = "transmittersView";
            this.transmittersView.Size = new System.Drawing.Size(776, 330);
            this.transmittersView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.transmittersView.TabIndex = 0;
            this.transmittersView.UseCompatibleStateImageBehavior = false;
            this.transmittersView.View = System.Windows.Forms.View.Details;
            this.transmittersView.SelectedIndexChanged += new System.EventHandler(this.transmittersView_SelectedIndexChanged);
            //
            // ctnColumn
            //
            this.ctnColumn.Text = "CTN";
            this.ctnColumn.Width = 90;
            //
            // idColumn
            //
            this.idColumn.Text = "ID";
            this.idColumn.Width = 110;
            //
            // commentColumn
            //
            this.commentColumn.Text = "Comment";
            this.commentColumn.Width = 150;
            //
            // modelColumn
            //
            this.modelColumn.Text = "Model";
            this.modelColumn.Width = 90;
            //
            // tpfColumn
            //
            this.tpfColumn.Text = "TPF File";
            this.tpfColumn.Width = 200;
            //
            // stateColumn
            //
            this.stateColumn.Text = "State";
            this.stateColumn.Width = 120;
            //
            // commentLabel
            //
            this.commentLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.commentLabel.AutoSize = true;
            this.commentLabel.Location = new System.Drawing.Point(12, 355);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.TabIndex = 1;
            this.commentLabel.Text = "Comment:";
            //
            // commentTextBox
            //
            this.commentTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.commentTextBox.Enabled = false;
            this.commentTextBox.Location = new System.Drawing.Point(75, 352);
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.Size = new System.Drawing.Size(280, 20);
            this.commentTextBox.TabIndex = 2;
            this.commentTextBox.TextChanged += new System.EventHandler(this.commentTextBox_TextChanged);
            //
            // saveCommentButton
            //
            this.saveCommentButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveCommentButton.Enabled = false;
            this.saveCommentButton.Location = new System.Drawing.Point(361, 350);
            this.saveCommentButton.Name = "saveCommentButton";
            this.saveCommentButton.Size = new System.Drawing.Size(100, 23);
            this.saveCommentButton.TabIndex = 3;
            this.saveCommentButton.Text = "Save Comment";
            this.saveCommentButton.Click += new System.EventHandler(this.saveCommentButton_Click);
            //
            // stateLabel
            //
            this.stateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.stateLabel.AutoSize = true;
            this.stateLabel.Location = new System.Drawing.Point(570, 355);
            this.stateLabel.Name = "stateLabel";
            this.stateLabel.TabIndex = 4;
            this.stateLabel.Text = "State:";
            //
            // stateComboBox
            //
            this.stateComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.stateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stateComboBox.Enabled = false;
            this.stateComboBox.Location = new System.Drawing.Point(613, 352);
            this.stateComboBox.Name = "stateComboBox";
            this.stateComboBox.Size = new System.Drawing.Size(175, 21);
            this.stateComboBox.TabIndex = 5;
            this.stateComboBox.SelectedIndexChanged += new System.EventHandler(this.stateComboBox_SelectedIndexChanged);
            //
            // addButton
            //
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addButton.Location = new System.Drawing.Point(12, 387);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 6;
            this.addButton.Text = "Add...";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            //
            // deleteButton
            //
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteButton.Enabled = false;
            this.deleteButton.Location = new System.Drawing.Point(93, 387);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 7;
            this.deleteButton.Text = "Delete";
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            //
            // closeButton
            //
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(713, 387);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 8;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            //
            // MyTransmitters
            //
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(800, 422);
            this.Controls.Add(this.transmittersView);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.commentTextBox);
            this.Controls.Add(this.saveCommentButton);
            this.Controls.Add(this.stateLabel);
            this.Controls.Add(this.stateComboBox);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.closeButton);
            this.MinimumSize = new System.Drawing.Size(700, 300);
            this.Name = "MyTransmitters";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zennetia Data Converter - My Transmitters";
            this.Load += new System.EventHandler(this.MyTransmitters_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MyTransmitters_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
