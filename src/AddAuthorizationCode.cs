/*
 * Collects a code in a single upper-casing text box and hands it to Authorization.AddCode. OK
 * stays disabled until the box holds a non-blank character. Enter presses OK and Escape closes
 * with Cancel.
 */
using System;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Asks for one authorization code and keeps it through Authorization.AddCode. OK closes the
    /// dialog only when the code is accepted.
    /// </summary>
    public class AddAuthorizationCode : Form
    {
        private Label codeLabel;
        private TextBox codeTextBox;
        private Button okButton;
        private Button cancelButton;

        public AddAuthorizationCode()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The text goes as typed: upper-cased by the box but not trimmed. AddCode alone
            // decides whether it is valid.
            if (Authorization.AddCode(codeTextBox.Text))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show(this, "The authorization code you entered is not valid." + Environment.NewLine +
                    "Please check the code and try again.", "Zennetia Data Converter - Invalid Authorization Code",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Focus and select-all let the user type straight over the rejected code.
                codeTextBox.Focus();
                codeTextBox.SelectAll();
            }
        }

        private void codeTextBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace alone keeps OK disabled, so an empty or blank code never reaches AddCode
            // through the button.
            okButton.Enabled = codeTextBox.Text.Trim().Length > 0;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.codeLabel = new System.Windows.Forms.Label();
            this.codeTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // codeLabel
            //
            this.codeLabel.AutoSize = true;
            this.codeLabel.Location = new System.Drawing.Point(12, 15);
            this.codeLabel.Name = "codeLabel";
            this.codeLabel.Size = new System.Drawing.Size(101, 13);
            this.codeLabel.TabIndex = 0;
            this.codeLabel.Text = "Authorization Code:";
            //
            // codeTextBox
            //
            this.codeTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.codeTextBox.Location = new System.Drawing.Point(119, 12);
            this.codeTextBox.Name = "codeTextBox";
            this.codeTextBox.Size = new System.Drawing.Size(213, 20);
            this.codeTextBox.TabIndex = 1;
            this.codeTextBox.TextChanged += new System.EventHandler(this.codeTextBox_TextChanged);
            //
            // okButton
            //
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(176, 44);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(257, 44);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            //
            // AddAuthorizationCode
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(344, 79);
            this.Controls.Add(this.codeLabel);
            this.Controls.Add(this.codeTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddAuthorizationCode";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Authorization Code";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
