/*
 * Shows a modal dialog listing generated report names, one text line per group, and routes clicks
 * on a name to the caller's handler. The static ShowDialog builds the form, shows it modally and
 * disposes it once it closes.
 */
using System.Linq;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Lists the live uplink reports just written, a line for each unit; clicking a report's name
    /// opens it through the handler.
    /// </summary>
    public class ViewUplinkReportsForm : Form
    {
        private GeneratedReportsTextBox reportsBox;
        private Button okButton;

        private ViewUplinkReportsForm(GeneratedFile[][] generatedFiles, GeneratedFileClickedHandler fileClicked)
        {
            InitializeComponent();
            // Each inner array becomes one line showing only the file names of DisplayName, three
            // spaces apart: groups [a, b] and [c] give "a   b\nc".
            reportsBox.Text = string.Join("\n", generatedFiles.Select(group => string.Join("   ", group.Select(f => System.IO.Path.GetFileName(f.DisplayName)))));
            // The flattened files keep the order in which their names appear in the text.
            reportsBox.GeneratedFiles = generatedFiles.SelectMany(group => group).ToArray();
            reportsBox.GeneratedFileClicked += fileClicked;
        }

        public static DialogResult ShowDialog(IWin32Window owner, GeneratedFile[][] generatedFiles, GeneratedFileClickedHandler fileClicked)
        {
            using (ViewUplinkReportsForm form = new ViewUplinkReportsForm(generatedFiles, fileClicked))
            {
                return form.ShowDialog(owner);
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.reportsBox = new Zennetia.Tdc.GeneratedReportsTextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // reportsBox
            // 
            this.reportsBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.reportsBox.Location = new System.Drawing.Point(12, 12);
            this.reportsBox.Name = "reportsBox";
            this.reportsBox.Size = new System.Drawing.Size(460, 200);
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(397, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            // 
            // ViewUplinkReportsForm
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(484, 257);
            this.Controls.Add(this.reportsBox);
            this.Controls.Add(this.okButton);
            this.Name = "ViewUplinkReportsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Uplink Reports";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
