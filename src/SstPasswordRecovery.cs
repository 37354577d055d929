/*
 * Reads back the password stored in a selected unit over the diagnostic link. The click handler
 * captures the CTN and disables the button. A pool thread then runs one RecoverPassword call and
 * posts the password and a status line to the form through OwnerCallbacks.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Sst;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Factory password recovery: reads the password an SST unit keeps, over the modem's
    /// diagnostic link.
    /// </summary>
    public class SstPasswordRecovery : Form
    {
        private readonly OwnerCallbacks callbacks;

        private Label unitLabel;
        private ComboBox unitCombo;
        private Button recoverButton;
        private Label passwordLabel;
        private TextBox passwordTB;
        private Label statusLabel;

        public SstPasswordRecovery()
        {
            InitializeComponent();
            callbacks = new OwnerCallbacks(this);
            unitCombo.Items.AddRange(AppSettings.AllSpreadSpectrumUnits.Ctns);
        }

        private void recoverButton_Click(object sender, EventArgs e)
        {
            string ctn = unitCombo.Text;
            // Stays off until the posted result arrives, so only one recovery runs at a time.
            recoverButton.Enabled = false;
            passwordTB.Text = string.Empty;
            statusLabel.Text = "Linking to " + ctn + "...";
            ThreadPool.QueueUserWorkItem(state =>
            {
                // password stays null unless RecoverPassword sets it, and status is assigned on
                // every path.
                string password = null, status;
                try
                {
                    using (SstDiagnosticCommunicator communicator = new SstDiagnosticCommunicator(ctn))
                    {
                        SstCommResult result = communicator.RecoverPassword(out password);
                        // Any other result shows its enum name, for example "Failed:
                        // NotConnected".
                        status = result == SstCommResult.Success ? "Password recovered." : "Failed: " + result;
                    }
                }
                catch (NotSupportedException ex)
                {
                    // A NotSupportedException from the communicator shows its message, and
                    // password then stays null.
                    status = ex.Message;
                }
                callbacks.Post(() =>
                {
                    // A null password shows as an empty box.
                    passwordTB.Text = password ?? string.Empty;
                    statusLabel.Text = status;
                    recoverButton.Enabled = true;
                });
            });
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            callbacks.Dispose();
            base.OnFormClosed(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.unitLabel = new Label();
            this.unitCombo = new ComboBox();
            this.recoverButton = new Button();
            this.passwordLabel = new Label();
            this.passwordTB = new TextBox();
            this.statusLabel = new Label();
            this.SuspendLayout();
            //
            // unitLabel
            //
            this.unitLabel.AutoSize = true;
            this.unitLabel.Location = new System.Drawing.Point(12, 15);
            this.unitLabel.Name = "unitLabel";
            this.unitLabel.Text = "Unit CTN:";
            //
            // unitCombo
            //
            this.unitCombo.Location = new System.Drawing.Point(80, 12);
            this.unitCombo.Name = "unitCombo";
            this.unitCombo.Size = new System.Drawing.Size(150, 21);
            //
            // recoverButton
            //
            this.recoverButton.Location = new System.Drawing.Point(240, 10);
            this.recoverButton.Name = "recoverButton";
            this.recoverButton.Size = new System.Drawing.Size(75, 23);
            this.recoverButton.Text = "Recover";
            this.recoverButton.Click += new EventHandler(this.recoverButton_Click);
            //
            // passwordLabel
            //
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(12, 48);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Text = "Password:";
            //
            // passwordTB
            //
            this.passwordTB.Location = new System.Drawing.Point(80, 45);
            this.passwordTB.Name = "passwordTB";
            this.passwordTB.ReadOnly = true;
            this.passwordTB.Size = new System.Drawing.Size(150, 20);
            //
            // statusLabel
            //
            this.statusLabel.Location = new System.Drawing.Point(12, 75);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(303, 20);
            //
            // SstPasswordRecovery
            //
            this.ClientSize = new System.Drawing.Size(327, 105);
            this.Controls.Add(this.unitLabel);
            this.Controls.Add(this.unitCombo);
            this.Controls.Add(this.recoverButton);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordTB);
            this.Controls.Add(this.statusLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SstPasswordRecovery";
            this.Text = "Zennetia Data Converter - SST Password Recovery";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
