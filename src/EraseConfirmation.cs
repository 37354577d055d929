/*
 * Shows a modal prompt before a datalog erase, through the static ShowDialog, which builds the
 * form, shows it over the owner and disposes it afterwards. For a non-factory user the check box
 * is visible and the Erase button starts disabled until the box is ticked. For a factory user the
 * box is hidden and Erase is enabled from the start.
 */
using System;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Asks before a unit's datalog is erased. Only factory users may erase without first
    /// confirming that the datalog has been downloaded.
    /// </summary>
    public class EraseConfirmation : Form
    {
        private Label messageLabel;
        private CheckBox downloadedCheckBox;
        private Button okButton;
        private Button cancelButton;

        private EraseConfirmation(bool factory)
        {
            InitializeComponent();
            downloadedCheckBox.Visible = !factory;
            okButton.Enabled = factory;
        }

        /// <summary>
        /// OK when the user confirms the erase.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, bool factory)
        {
            using (EraseConfirmation confirmation = new EraseConfirmation(factory))
            {
                return confirmation.ShowDialog(owner);
            }
        }

        private void downloadedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Unticking the box disables Erase again.
            okButton.Enabled = downloadedCheckBox.Checked;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.downloadedCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // messageLabel
            //
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(320, 44);
            this.messageLabel.TabIndex = 0;
            this.messageLabel.Text = "Erasing removes all logged data from the unit. This cannot be undone.\r\n\r\nErase the datalog?";
            //
            // downloadedCheckBox
            //
            this.downloadedCheckBox.AutoSize = true;
            this.downloadedCheckBox.Location = new System.Drawing.Point(12, 62);
            this.downloadedCheckBox.Name = "downloadedCheckBox";
            this.downloadedCheckBox.TabIndex = 1;
            this.downloadedCheckBox.Text = "I have downloaded the datalog from this unit.";
            this.downloadedCheckBox.CheckedChanged += new System.EventHandler(this.downloadedCheckBox_CheckedChanged);
            //
            // okButton
            //
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(176, 92);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "Erase";
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(257, 92);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            //
            // EraseConfirmation
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(344, 127);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.downloadedCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EraseConfirmation";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zennetia Data Converter - Erase Datalog?";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
