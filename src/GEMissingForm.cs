/*
 * Shows a fixed modal notice that the KML viewer is not installed, with a link the user can click
 * to open its download page. ShowGEMissingMessage creates the form, shows it over the owner until
 * it is closed, and disposes it. The link label's own text is the target that gets opened, so
 * changing that text also changes where the click leads.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Tells the user that Google Earth, which opens the KML reports, is not installed, and where
    /// to get it.
    /// </summary>
    public class GEMissingForm : Form
    {
        #region LAYOUT
        #region Fields

        private Label messageLabel;
        private LinkLabel downloadLink;
        private Button okButton;
        #endregion
        #region Constructor

        public GEMissingForm()
        {
            InitializeComponent();
        }
        #endregion
        #endregion
        #region Public Methods

        /// <summary>
        /// Shows the notice until the user closes it.
        /// </summary>
        public static void ShowGEMissingMessage(IWin32Window owner)
        {
            using (GEMissingForm form = new GEMissingForm())
            {
                form.ShowDialog(owner);
            }
        }
        #endregion
        #region Private Methods

        private void downloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A failure to launch the link's text through the shell is caught here and reported in
            // a message box, so it does not leave the click handler.
            try
            {
                Process.Start(downloadLink.Text);
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Unable to open " + downloadLink.Text + ".", "Zennetia Data Converter - Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #endregion
        #region Layout

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.downloadLink = new System.Windows.Forms.LinkLabel();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(8, 8);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(376, 48);
            this.messageLabel.TabIndex = 0;
            this.messageLabel.Text = "Google Earth does not appear to be installed on this computer. The Google Earth (KML) " +
                "reports open in Google Earth, which you can download from:";
            // 
            // downloadLink
            // 
            this.downloadLink.Location = new System.Drawing.Point(8, 60);
            this.downloadLink.Name = "downloadLink";
            this.downloadLink.Size = new System.Drawing.Size(376, 20);
            this.downloadLink.TabIndex = 1;
            this.downloadLink.TabStop = true;
            this.downloadLink.Text = "https://www.google.com/earth/";
            this.downloadLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.downloadLink_LinkClicked);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(312, 88);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(72, 24);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            // 
            // GEMissingForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(392, 120);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.downloadLink);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GEMissingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zennetia Data Converter - Google Earth Not Found";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
