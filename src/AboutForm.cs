/*
 * Shows the program's version, contact details and which product families are enabled, and lets
 * the user add or delete authorization codes. The constructor builds the version text from the
 * assembly version and snapshots the current codes. It then fills the code list and family labels
 * through UpdateAuthorizationCodeView, which the add and delete handlers call again after each
 * change. Add and delete change the shared Authorization store at once, so OnFormClosed uses the
 * snapshot to try to restore the store when the dialog ends with Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Zennetia.Tdc
{
	/// <summary>
	/// This is the about box.
	/// </summary>
	public class AboutForm : Form
	{
		/// <summary>
		/// Codes present when the dialog opened; OnFormClosed compares the live codes against this
		/// to undo changes on Cancel.
		/// </summary>
		string[] previousAuthorizationCodes;

		#region Windows Form Stuff
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.LinkLabel webLink;
		private System.Windows.Forms.Label version;
		private System.Windows.Forms.LinkLabel emailLink;
		private System.Windows.Forms.Label TDCTitle;
		private System.Windows.Forms.Label emailLabel;
		private System.Windows.Forms.Label webLabel;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.ToolTip tt;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Label authorizationCodeLabel;
		private System.Windows.Forms.TextBox copyrightBox;
		private System.Windows.Forms.Label gpsLabel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label phoneLabel;
		private System.Windows.Forms.Label faxLabel;
		private System.Windows.Forms.TextBox faxTB;
		private System.Windows.Forms.TextBox phoneTB;
		private System.Windows.Forms.TextBox zennetiaAddressInfo;
		private System.Windows.Forms.ListView authorizationCodeListView;
        private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Label argosLabel;
        private PictureBox elkPicture;
        private Label vhfLabel;
        private Label spaLabel;
        private Label spcLabel;
        private Label idlLabel;
        #endregion
        #region Constructor

		/// <summary>
		/// Set up the about box.
		/// </summary>
		public AboutForm()
		{
			InitializeComponent();

		    // The build number picks one of three formats: 3 or higher, 1 or 2, and anything else.
		    var assemblyName = TDC.Assembly.GetName();
		    if (assemblyName.Version.Build >= 3)
		    {
                version.Text = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Version {0}.{1}, SECO{2}\nConversion Engine {3}",
					assemblyName.Version.Major,
					assemblyName.Version.Minor.ToString("00", System.Globalization.CultureInfo.InvariantCulture),
					assemblyName.Version.Build.ToString("0000", System.Globalization.CultureInfo.InvariantCulture),
                    Tpp.TppSession.DllSecoVersion);
            }
		    else if (assemblyName.Version.Build == 2 || assemblyName.Version.Build == 1)
			{
				version.Text = String.Format(System.Globalization.CultureInfo.InvariantCulture, 
					"Version {0}.{1} {2} Rev {3}\nTPP DLL {4}",
					assemblyName.Version.Major,
					assemblyName.Version.Minor.ToString("00", System.Globalization.CultureInfo.InvariantCulture),
					(assemblyName.Version.Build == 2) ? "Beta" : "Alpha",
					assemblyName.Version.Revision,
					Tpp.TppSession.DllModifiedTime.ToString("yyyy.MM.dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
			}
			else
			{
				// Also covers build 0 and -1, since Version.Build is -1 when the version has only
				// two parts.
				version.Text = String.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Engineering Version Rev {0}\nTPP DLL {1}",
					assemblyName.Version.Revision,
					Tpp.TppSession.DllModifiedTime.ToString("yyyy.MM.dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
			}
            // Taken before the user can add or delete anything, so it reflects the state to
            // restore on Cancel.
            previousAuthorizationCodes = Authorization.Codes;
            UpdateAuthorizationCodeView();
            InitToolTip();

            // Clearing both limits keeps the form's size from being clamped when it is stretched
            // below.
            MaximumSize = Size.Empty;
            MinimumSize = Size.Empty;

		    if (TDC.StetchMode)
                StretchHelper.Stretch(this, this.Size, 60D, 60D);
		}

        #endregion Constructor

        #region Event Handlers

        // need to override this to get the columns to resize when the window does.
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // ListView columns are not scaled with the form, so widths are multiplied here, and
            // only when the width factor is not 1. Ceiling rounds up: 210 × 1.25 = 262.5 becomes
            // 263.
            if (((specified & BoundsSpecified.Width) == BoundsSpecified.Width) && (factor.Width != 1))
            {
                foreach (ColumnHeader header in authorizationCodeListView.Columns)
                {
                    header.Width = (int)Math.Ceiling(header.Width * factor.Width);
                }
            }
        }

        private void InitToolTip()
        {
            string toolTip = "Close this dialog";
            tt.SetToolTip(okButton, toolTip);

            toolTip = "Display the help file for TDC";
            tt.SetToolTip(helpButton, toolTip);

            toolTip = "Add an Authorization Code";
            tt.SetToolTip(addButton, toolTip);

            toolTip = "Delete the selected authorization code";
            tt.SetToolTip(deleteButton, toolTip);

            toolTip = "Start your default email application with a message addressed to Zennetia";
            tt.SetToolTip(emailLabel, toolTip);
            tt.SetToolTip(emailLink, toolTip);

            toolTip = "Launch your default web-browser and navigate to the Zennetia website";
            tt.SetToolTip(webLabel, toolTip);
            tt.SetToolTip(webLink, toolTip);
        }

        /// <summary>
        /// Clears the list before refilling it, so the placeholder items set by the designer and
        /// any stale entries are removed; a null code array leaves the list empty.
        /// </summary>
        private void UpdateAuthorizationCodeView()
        {
            string[] codes = Authorization.Codes;
            authorizationCodeListView.Items.Clear();
            if (codes != null)
            {
                for (int i = 0; i < codes.Length; i++)
                {
                    authorizationCodeListView.Items.Add(codes[i]);
                }
            }

            // Each family label tests one flag of AuthorizationLevel with a bitwise AND; a
            // disabled label is drawn greyed, and its text states the same result.
            if ((Authorization.AuthorizationLevel & ProductModelType.GpsSob) != 0)
            {
                gpsLabel.Enabled = true;
                gpsLabel.Text = "GPS: Enabled";
            }
            else
            {
                gpsLabel.Enabled = false;
                gpsLabel.Text = "GPS: Disabled";
            }

            if ((Authorization.AuthorizationLevel & ProductModelType.Argos) != 0)
            {
                argosLabel.Enabled = true;
                argosLabel.Text = "Argos: Enabled";
            }
            else
            {
                argosLabel.Enabled = false;
                argosLabel.Text = "Argos: Disabled";
            }

            if ((Authorization.AuthorizationLevel & ProductModelType.VHF) != 0)
            {
                vhfLabel.Enabled = true;
                vhfLabel.Text = "VHF: Enabled";
            }
            else
            {
                vhfLabel.Enabled = false;
                vhfLabel.Text = "VHF: Disabled";
            }

            if ((Authorization.AuthorizationLevel & ProductModelType.IDL) != 0)
            {
                idlLabel.Enabled = true;
                idlLabel.Text = "IDL: Enabled";
            }
            else
            {
                idlLabel.Enabled = false;
                idlLabel.Text = "IDL: Disabled";
            }

            if ((Authorization.AuthorizationLevel & ProductModelType.SPA) != 0)
            {
                spaLabel.Enabled = true;
                spaLabel.Text = "SPA: Enabled";
            }
            else
            {
                spaLabel.Enabled = false;
                spaLabel.Text = "SPA: Disabled";
            }

            if ((Authorization.AuthorizationLevel & ProductModelType.SPC) != 0)
            {
                spcLabel.Enabled = true;
                spcLabel.Text = "SPC: Enabled";
            }
            else
            {
                spcLabel.Enabled = false;
                spcLabel.Text = "SPC: Disabled";
            }
        }

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Only a Cancel result rolls back the codes; any other result keeps the changes the
			// user made.
			if (DialogResult == DialogResult.Cancel)
			{
				bool showFailureMessage = false;
				// Authorization.Codes is read again on every pass, so the bound follows any change
				// made by RemoveCode.
				for (int i = 0; i < Authorization.Codes.Length; i++)
				{
					// A live code missing from the snapshot was added during this dialog.
					if (Array.IndexOf(previousAuthorizationCodes, Authorization.Codes[i]) < 0)
					{
						// this is a code we need to delete.
						if (Authorization.RemoveCode(Authorization.Codes[i]))
						{
							// Steps back so the same index is checked again, because a successful
							// removal can shift the next code into it.
							i--;
						}
						else
						{
							// The code stays, so the store cannot match the snapshot; this forces
							// the repair pass below.
							showFailureMessage = true;
						}
					}
				}

				// Example: the snapshot is {A, B} and the store is {A, C}. The loop removes C,
				// leaving {A}, and because the lengths differ (1 vs 2), B is added back.
				if (showFailureMessage || (Authorization.Codes.Length != previousAuthorizationCodes.Length))
				{
					// we must have encountered codes we couldn't remove, or they removed more codes than they should have.
					// check to see if we need to correct that situation by adding the codes back
					foreach (string previousCode in previousAuthorizationCodes)
					{
						if (Array.IndexOf(Authorization.Codes, previousCode) < 0)
						{
							// this code was removed so add it
							Authorization.AddCode(previousCode);
						}
					}
				}
			}

			// Runs after the restore, so FormClosed handlers see the corrected codes.
			base.OnFormClosed(e);
		}

		#region Event Handlers

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void webLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			// Passing a URL to Process.Start opens it in the system's default handler; focus then
			// returns to OK.
			System.Diagnostics.Process.Start("https://" + webLink.Text);
			ActiveControl = okButton;
        }

        private void emailLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			System.Diagnostics.Process.Start("mailto:" + emailLink.Text);
			ActiveControl = okButton;
		}

        private void AddButton_Click(object sender, EventArgs e)
        {
            // Five is the limit here; the same number appears in the warning text.
            if (Authorization.Codes.Length >= 5)
            {
                MessageBox.Show(this,
                    "You cannot add a new Authorization Code because you already have the maximum" + Environment.NewLine +
                    "number of codes allowed (" + 5 + ").  Try deleting any reduntant codes to make room.",
                    "Zennetia Data Converter - Too Many Authorization Codes", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                var addAuthorizationCode = new AddAuthorizationCode();
                // The view is refreshed only when the add dialog reports OK.
                if (addAuthorizationCode.ShowDialog(this) == DialogResult.OK)
                {
                    UpdateAuthorizationCodeView();
                    okButton.Focus();
                }
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here.
                addAuthorizationCode.Dispose();
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // With no selection, the button is disabled instead, matching the rule in the
            // SelectedIndexChanged handler.
            if (authorizationCodeListView.SelectedItems.Count > 0)
            {
                string message = "Are you sure you want to delete the following Authorization Code:" + Environment.NewLine +
                    Environment.NewLine + authorizationCodeListView.SelectedItems[0].Text + Environment.NewLine;
                if (MessageBox.Show(this, message, "Zennetia Data Converter - Delete Authorization Code",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The index is saved now because UpdateAuthorizationCodeView clears the list
                    // and its selection.
                    int selectedIndex = authorizationCodeListView.SelectedItems[0].Index;
                    if (Authorization.RemoveCode(authorizationCodeListView.SelectedItems[0].Text))
                    {
                        UpdateAuthorizationCodeView();
                        // The same position is reselected, clamped to the new last item. Example:
                        // deleting index 2 of 3 leaves 2 items, so index 1 is selected; an empty
                        // list gives -1 and nothing is selected.
                        selectedIndex = (selectedIndex >= authorizationCodeListView.Items.Count) ?
                            authorizationCodeListView.Items.Count - 1 : selectedIndex;
                        if (selectedIndex != -1)
                        {
                            authorizationCodeListView.Items[selectedIndex].Selected = true;
                        }
                    }
                    else
                    {
                        // A false result from RemoveCode is reported to the user as a permission
                        // refusal.
                        MessageBox.Show(this, "You don't have permission to delete this Authorization Code.",
                            "Zennetia Data Converter - Insufficient Permission", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    // Focus returns to the list after either outcome.
                    authorizationCodeListView.Focus();
                }
            }
            else
                deleteButton.Enabled = false;
        }

        private void AuthorizationCodeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps Delete usable only while an item is selected; MultiSelect is off, so at most
            // one item is selected.
            if (authorizationCodeListView.SelectedItems.Count > 0)
                deleteButton.Enabled = true;
            else
                deleteButton.Enabled = false;
        }
        #endregion

        private void AboutForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            // Marking the request handled stops it from also reaching the parent control.
            hlpevent.Handled = true;
        }
        #endregion

        private void helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }



        private void ShowHelp()
        {
            // The table of contents opens first, then the topic page for this dialog.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
            Help.ShowHelp(this, TDC.HELP_FILENAME, @"Program Windows - About Help.htm");
        }
        /// <summary>
        /// Clean up the resources being used.
        /// </summary>
        /// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components owns the tooltip created in InitializeComponent.
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Initialize the control and all the controls on it.
        /// This code was generated by the Visual Studio.Net designer.
        /// DO NOT MODIFY THIS CODE MANUALLY, because you will
        /// just have to protect against the designer.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("FAKE1-12345-123456789");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("TDCARGOSV8-88888-888888888");
            this.TDCTitle = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.webLink = new System.Windows.Forms.LinkLabel();
            this.version = new System.Windows.Forms.Label();
            this.phoneLabel = new System.Windows.Forms.Label();
            this.faxLabel = new System.Windows.Forms.Label();
            this.emailLabel = new System.Windows.Forms.Label();
            this.webLabel = new System.Windows.Forms.Label();
            this.faxTB = new System.Windows.Forms.TextBox();
            this.phoneTB = new System.Windows.Forms.TextBox();
            this.zennetiaAddressInfo = new System.Windows.Forms.TextBox();
            this.emailLink = new System.Windows.Forms.LinkLabel();
            this.elkPicture = new System.Windows.Forms.PictureBox();
            this.authorizationCodeListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.authorizationCodeLabel = new System.Windows.Forms.Label();
            this.copyrightBox = new System.Windows.Forms.TextBox();
            this.gpsLabel = new System.Windows.Forms.Label();
            this.argosLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.idlLabel = new System.Windows.Forms.Label();
            this.spaLabel = new System.Windows.Forms.Label();
            this.spcLabel = new System.Windows.Forms.Label();
            this.vhfLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.elkPicture)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TDCTitle
            // 
            this.TDCTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TDCTitle.Location = new System.Drawing.Point(272, 12);
            this.TDCTitle.Name = "TDCTitle";
            this.TDCTitle.Size = new System.Drawing.Size(216, 23);
            this.TDCTitle.TabIndex = 6;
            this.TDCTitle.Text = "Zennetia Data Converter";
            this.TDCTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(392, 281);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(72, 24);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "&OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // webLink
            // 
            this.webLink.Location = new System.Drawing.Point(48, 259);
            this.webLink.Name = "webLink";
            this.webLink.Size = new System.Drawing.Size(104, 15);
            this.webLink.TabIndex = 5;
            this.webLink.TabStop = true;
            this.webLink.Text = "www.dataconverter.example";
            this.webLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.webLink_LinkClicked);
            // 
            // version
            // 
            this.version.Location = new System.Drawing.Point(272, 33);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(216, 33);
            this.version.TabIndex = 7;
            this.version.Text = "version stuff";
            this.version.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // phoneLabel
            // 
            this.phoneLabel.Location = new System.Drawing.Point(8, 211);
            this.phoneLabel.Name = "phoneLabel";
            this.phoneLabel.Size = new System.Drawing.Size(40, 17);
            this.phoneLabel.TabIndex = 11;
            this.phoneLabel.Text = "Phone:";
            // 
            // faxLabel
            // 
            this.faxLabel.Location = new System.Drawing.Point(8, 227);
            this.faxLabel.Name = "faxLabel";
            this.faxLabel.Size = new System.Drawing.Size(40, 16);
            this.faxLabel.TabIndex = 13;
            this.faxLabel.Text = "Fax:";
            // 
            // emailLabel
            // 
            this.emailLabel.Location = new System.Drawing.Point(8, 243);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(40, 16);
            this.emailLabel.TabIndex = 15;
            this.emailLabel.Text = "Email:";
            // 
            // webLabel
            // 
            this.webLabel.Location = new System.Drawing.Point(8, 259);
            this.webLabel.Name = "webLabel";
            this.webLabel.Size = new System.Drawing.Size(40, 15);
            this.webLabel.TabIndex = 17;
            this.webLabel.Text = "Web:";
            // 
            // faxTB
            // 
            this.faxTB.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.faxTB.Location = new System.Drawing.Point(48, 227);
            this.faxTB.Name = "faxTB";
            this.faxTB.ReadOnly = true;
            this.faxTB.Size = new System.Drawing.Size(80, 13);
            this.faxTB.TabIndex = 14;
            this.faxTB.TabStop = false;
            this.faxTB.Text = "(555) 555-0101";
            // 
            // phoneTB
            // 
            this.phoneTB.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.phoneTB.Location = new System.Drawing.Point(48, 211);
            this.phoneTB.Name = "phoneTB";
            this.phoneTB.ReadOnly = true;
            this.phoneTB.Size = new System.Drawing.Size(80, 13);
            this.phoneTB.TabIndex = 12;
            this.phoneTB.TabStop = false;
            this.phoneTB.Text = "(555) 555-0100";
            // 
            // zennetiaAddressInfo
            // 
            this.zennetiaAddressInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.zennetiaAddressInfo.Location = new System.Drawing.Point(10, 141);
            this.zennetiaAddressInfo.Multiline = true;
            this.zennetiaAddressInfo.Name = "zennetiaAddressInfo";
            this.zennetiaAddressInfo.ReadOnly = true;
            this.zennetiaAddressInfo.Size = new System.Drawing.Size(176, 56);
            this.zennetiaAddressInfo.TabIndex = 10;
            this.zennetiaAddressInfo.TabStop = false;
            this.zennetiaAddressInfo.Text = "Zennetia, Inc.\r\nTelemetry-Electronics Consultants\r\n100 Example Street\r\nSpringfield ST 00000" +
    "-0000 U.S.A.";
            // 
            // emailLink
            // 
            this.emailLink.Location = new System.Drawing.Point(48, 243);
            this.emailLink.Name = "emailLink";
            this.emailLink.Size = new System.Drawing.Size(104, 16);
            this.emailLink.TabIndex = 6;
            this.emailLink.TabStop = true;
            this.emailLink.Text = "info@dataconverter.example";
            this.emailLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.emailLink_LinkClicked);
            // 
            // elkPicture
            // 
            this.elkPicture.Image = ((System.Drawing.Image)(resources.GetObject("elkPicture.Image")));
            this.elkPicture.Location = new System.Drawing.Point(8, 7);
            this.elkPicture.Name = "elkPicture";
            this.elkPicture.Size = new System.Drawing.Size(274, 123);
            this.elkPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.elkPicture.TabIndex = 17;
            this.elkPicture.TabStop = false;
            // 
            // authorizationCodeListView
            // 
            this.authorizationCodeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.authorizationCodeListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.authorizationCodeListView.HideSelection = false;
            listViewItem1.Checked = true;
            listViewItem1.StateImageIndex = 1;
            this.authorizationCodeListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this.authorizationCodeListView.Location = new System.Drawing.Point(232, 204);
            this.authorizationCodeListView.MultiSelect = false;
            this.authorizationCodeListView.Name = "authorizationCodeListView";
            this.authorizationCodeListView.Size = new System.Drawing.Size(232, 38);
            this.authorizationCodeListView.TabIndex = 1;
            this.authorizationCodeListView.UseCompatibleStateImageBehavior = false;
            this.authorizationCodeListView.View = System.Windows.Forms.View.Details;
            this.authorizationCodeListView.SelectedIndexChanged += new System.EventHandler(this.AuthorizationCodeListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 210;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(312, 249);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(72, 24);
            this.addButton.TabIndex = 2;
            this.addButton.Text = "&Add...";
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Enabled = false;
            this.deleteButton.Location = new System.Drawing.Point(392, 249);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(72, 24);
            this.deleteButton.TabIndex = 3;
            this.deleteButton.Text = "&Delete";
            this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // helpButton
            // 
            this.helpButton.Location = new System.Drawing.Point(9, 281);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(72, 24);
            this.helpButton.TabIndex = 4;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // tt
            // 
            this.tt.AutomaticDelay = 1000;
            this.tt.AutoPopDelay = 10000;
            this.tt.InitialDelay = 1500;
            this.tt.ReshowDelay = 1500;
            // 
            // authorizationCodeLabel
            // 
            this.authorizationCodeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.authorizationCodeLabel.Location = new System.Drawing.Point(232, 187);
            this.authorizationCodeLabel.Name = "authorizationCodeLabel";
            this.authorizationCodeLabel.Size = new System.Drawing.Size(168, 16);
            this.authorizationCodeLabel.TabIndex = 5;
            this.authorizationCodeLabel.Text = "Authorization Codes:";
            // 
            // copyrightBox
            // 
            this.copyrightBox.BackColor = System.Drawing.SystemColors.Control;
            this.copyrightBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.copyrightBox.Location = new System.Drawing.Point(288, 64);
            this.copyrightBox.Multiline = true;
            this.copyrightBox.Name = "copyrightBox";
            this.copyrightBox.ReadOnly = true;
            this.copyrightBox.Size = new System.Drawing.Size(184, 32);
            this.copyrightBox.TabIndex = 8;
            this.copyrightBox.TabStop = false;
            this.copyrightBox.Text = "Copyright © 2007 Zennetia, Inc.\r\nAll Rights Reserved.";
            this.copyrightBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // gpsLabel
            // 
            this.gpsLabel.Location = new System.Drawing.Point(18, 18);
            this.gpsLabel.Name = "gpsLabel";
            this.gpsLabel.Size = new System.Drawing.Size(96, 16);
            this.gpsLabel.TabIndex = 0;
            this.gpsLabel.Text = "GPS: Disabled";
            // 
            // argosLabel
            // 
            this.argosLabel.Enabled = false;
            this.argosLabel.Location = new System.Drawing.Point(120, 18);
            this.argosLabel.Name = "argosLabel";
            this.argosLabel.Size = new System.Drawing.Size(104, 16);
            this.argosLabel.TabIndex = 1;
            this.argosLabel.Text = "Argos: Disabled";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.idlLabel);
            this.groupBox1.Controls.Add(this.spaLabel);
            this.groupBox1.Controls.Add(this.spcLabel);
            this.groupBox1.Controls.Add(this.gpsLabel);
            this.groupBox1.Controls.Add(this.argosLabel);
            this.groupBox1.Controls.Add(this.vhfLabel);
            this.groupBox1.Location = new System.Drawing.Point(232, 96);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(232, 83);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Product Family Support";
            // 
            // idlLabel
            // 
            this.idlLabel.Enabled = false;
            this.idlLabel.Location = new System.Drawing.Point(120, 40);
            this.idlLabel.Name = "idlLabel";
            this.idlLabel.Size = new System.Drawing.Size(96, 16);
            this.idlLabel.TabIndex = 8;
            this.idlLabel.Text = "IDL: Disabled";
            // 
            // spaLabel
            // 
            this.spaLabel.Enabled = false;
            this.spaLabel.Location = new System.Drawing.Point(18, 62);
            this.spaLabel.Name = "spaLabel";
            this.spaLabel.Size = new System.Drawing.Size(96, 16);
            this.spaLabel.TabIndex = 6;
            this.spaLabel.Text = "SPA: Disabled";
            // 
            // spcLabel
            // 
            this.spcLabel.Enabled = false;
            this.spcLabel.Location = new System.Drawing.Point(120, 62);
            this.spcLabel.Name = "spcLabel";
            this.spcLabel.Size = new System.Drawing.Size(104, 16);
            this.spcLabel.TabIndex = 7;
            this.spcLabel.Text = "SPC: Disabled";
            // 
            // vhfLabel
            // 
            this.vhfLabel.Enabled = false;
            this.vhfLabel.Location = new System.Drawing.Point(18, 40);
            this.vhfLabel.Name = "vhfLabel";
            this.vhfLabel.Size = new System.Drawing.Size(96, 16);
            this.vhfLabel.TabIndex = 4;
            this.vhfLabel.Text = "VHF: Disabled";
            // 
            // AboutForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(474, 312);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.copyrightBox);
            this.Controls.Add(this.authorizationCodeLabel);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.zennetiaAddressInfo);
            this.Controls.Add(this.phoneTB);
            this.Controls.Add(this.faxTB);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.authorizationCodeListView);
            this.Controls.Add(this.elkPicture);
            this.Controls.Add(this.emailLink);
            this.Controls.Add(this.webLink);
            this.Controls.Add(this.webLabel);
            this.Controls.Add(this.emailLabel);
            this.Controls.Add(this.faxLabel);
            this.Controls.Add(this.phoneLabel);
            this.Controls.Add(this.version);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.TDCTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About Zennetia Data Converter";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AboutForm_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.elkPicture)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
