/*
 * Shows an alert text in a read-only, scrolling box as a modal dialog and reports whether the user
 * ticked the box not to see it again.
 */
using System;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Shows one alert downloaded from the alert file, with a choice not to see it again.
    /// </summary>
    public class TdcAlertForm : Form
    {
        #region LAYOUT
        #region Fields

        private TextBox messageBox;
        private CheckBox doNotShowAgainCheckbox;
        private Button okButton;
        #endregion
        #region Constructor

        public TdcAlertForm()
        {
            InitializeComponent();
        }
        #endregion
        #endregion
        #region Public Methods

        /// <summary>
        /// Shows the alert text and returns true when the user asks not to see it again.
        /// </summary>
        public static bool ShowTdcAlertMessage(IWin32Window owner, string text)
        {
            using (TdcAlertForm form = new TdcAlertForm())
            {
                form.messageBox.Text = text;
                form.ShowDialog(owner);
                // The check box is read inside the using block, before the form is disposed; it
                // alone decides the result.
                return form.doNotShowAgainCheckbox.Checked;
            }
        }
        #endregion
        #region Layout

        /// <summary>
        /// OK is both the accept and the cancel button, so Enter and Escape both close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.messageBox = new System.Windows.Forms.TextBox();
            this.doNotShowAgainCheckbox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageBox
            // 
            this.messageBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.messageBox.Location = new System.Drawing.Point(8, 8);
            this.messageBox.Multiline = true;
            this.messageBox.Name = "messageBox";
            this.messageBox.ReadOnly = true;
            this.messageBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.messageBox.Size = new System.Drawing.Size(376, 160);
            this.messageBox.TabIndex = 0;
            this.messageBox.TabStop = false;
            // 
            // doNotShowAgainCheckbox
            // 
            this.doNotShowAgainCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.doNotShowAgainCheckbox.Location = new System.Drawing.Point(8, 178);
            this.doNotShowAgainCheckbox.Name = "doNotShowAgainCheckbox";
            this.doNotShowAgainCheckbox.Size = new System.Drawing.Size(260, 20);
            this.doNotShowAgainCheckbox.TabIndex = 1;
            this.doNotShowAgainCheckbox.Text = "&Do not show this alert again";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(312, 176);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(72, 24);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            // 
            // TdcAlertForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(392, 208);
            this.Controls.Add(this.messageBox);
            this.Controls.Add(this.doNotShowAgainCheckbox);
            this.Controls.Add(this.okButton);
            this.MinimizeBox = false;
            this.Name = "TdcAlertForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zennetia Data Converter - Alert";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
