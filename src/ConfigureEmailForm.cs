/*
 * Edits the email settings for one satellite network in a dialog. The constructor copies the
 * stored AppSettings values for Iridium or Globalstar into the controls. OnLoad then rebuilds the
 * account-type list and shows the panels that match the stored types. okButton_Click validates the
 * entries and writes them back. The txType field, fixed at construction, steers every branch;
 * Globalstar collapses the sending half of the split container, so only the Iridium path reads or
 * writes send settings. Change handlers keep the visible panels, the enabled text boxes and the
 * paired show-password checkboxes in step while the user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;


namespace Zennetia.Tdc
{
    /// <summary>
    /// DialogResult starts as Cancel and becomes OK only at the end of a successful okButton_Click,
    /// so an OK result means the receive settings (and for Iridium the send settings) were written.
    /// Closing by any other route writes only the window bounds.
    /// </summary>
    public class ConfigureEmailForm : Form
    {
        /// <summary>
        /// The network chosen at construction, assigned once and never changed. OnLoad,
        /// okButton_Click, ShowHelp and serverCombobox_SelectedIndexChanged read it to pick the
        /// settings keys, the order of the account-type list and the help page.
        /// </summary>
        private TxParametersType txType;


        /// <summary>
        /// Only copies stored values into the controls. The contents of the account-type list and
        /// most panel visibility are left to OnLoad, which runs later when the form is first shown
        /// and finds these values already in place.
        /// </summary>
        public ConfigureEmailForm(TxParametersType txType)
        {
            InitializeComponent();
            // Both pickers get their bounds before any Value is assigned, because a DateTimePicker
            // throws when its Value is set outside MinDate..MaxDate. The stored dates are clamped
            // into the same range below for the same reason.
            lincStartDate.MinDate = EmailDownloader.ConstantLiNCFirstDate;
            lincStartDate.MaxDate = EmailDownloader.ConstantLiNCEndDate;
            lincEndDate.MinDate = EmailDownloader.ConstantLiNCFirstDate;
            lincEndDate.MaxDate = EmailDownloader.ConstantLiNCEndDate;

            // Preset so that closing through the title bar or cancelButton reports Cancel;
            // okButton_Click is the only place that switches it to OK.
            DialogResult = DialogResult.Cancel;

            this.txType = txType;
            // Only Iridium gets the longer title, because LiNC Download is offered only in the
            // Iridium account list built in OnLoad.
            if (txType == TxParametersType.Iridium)
            {
                this.Text = "Configure Email or LiNC Account";
            }

            // Cleared up front because only the LiNC and Zennetia Web branches refill these boxes;
            // otherwise the designer text would remain.
            lincUsernameTextbox.Text = string.Empty;
            lincPasswordTextbox.Text = string.Empty;

            if (txType == TxParametersType.Iridium)
            {
                // Receive settings are loaded first, then the send settings, which exist only for
                // Iridium.
                serverTextBox.Text = AppSettings.IridiumEmailServer;
                // With the default port chosen, the custom box is emptied and disabled.
                // customPortRadioButton_CheckedChanged re-enables it if the user picks Custom
                // later.
                if (AppSettings.IridiumEmailUseDefaultPort)
                {
                    defaultPortButton.Checked = true;
                    portTextbox.Text = string.Empty;
                    portTextbox.Enabled = false;
                }
                else
                {
                    customPortRadioButton.Checked = true;
                    // A negative stored port shows as an empty box instead of a number. For
                    // example, -1 displays nothing, while 993 displays "993".
                    portTextbox.Text = AppSettings.IridiumEmailPort >= 0 ? AppSettings.IridiumEmailPort.ToString() : string.Empty;
                    portTextbox.Enabled = true;
                }

                // The setting holds DateTime ticks, as written from Value.Ticks in okButton_Click.
                // A stored value outside the picker range falls back to MinDate; for example, 0
                // ticks gives 1 January of year 1.
                DateTime lincStartDateTemp = new DateTime(AppSettings.IridiumLincStartDate);
                if (lincStartDateTemp < lincStartDate.MinDate || lincStartDateTemp > lincStartDate.MaxDate)
                {
                    lincStartDateTemp = lincStartDate.MinDate;
                }
                lincStartDate.Value = lincStartDateTemp;

                // The end date falls back to MaxDate when it lies beyond the range. Because this
                // test uses <=, it also falls back when the end equals MinDate exactly, so a
                // stored end on the first allowed date is replaced by the last allowed date.
                DateTime lincEndDateTemp = new DateTime(AppSettings.IridiumLincEndDate);
                if (lincEndDateTemp <= lincEndDate.MinDate || lincEndDateTemp > lincEndDate.MaxDate)
                {
                    lincEndDateTemp = lincEndDate.MaxDate;
                }
                lincEndDate.Value = lincEndDateTemp;

                // The date rows start hidden. OnLoad and serverCombobox_SelectedIndexChanged show
                // them only for the LiNC choice.
                lincStartDateLabel.Visible = false;
                lincStartDate.Visible = false;
                lincEndDateLabel.Visible = false;
                lincEndDate.Visible = false;

                // With Inbox chosen, the custom folder box is emptied and disabled. With Other
                // chosen, the stored folder name is shown and editable.
                if (AppSettings.IridiumEmailUseImapInbox)
                {
                    imapInboxRadioButton.Checked = true;
                    imapOtherTextbox.Text = String.Empty;
                    imapOtherTextbox.Enabled = false;
                }
                else
                {
                    imapOtherRadioButton.Checked = true;
                    imapOtherTextbox.Text = AppSettings.IridiumEmailCustomImapFolder;
                    imapOtherTextbox.Enabled = true;
                }

                // The stored address and password go into the panel that matches the account type.
                // The other panels' boxes are emptied so their designer text does not remain.
                if (AppSettings.IridiumEmailAccountType == EmailType.GmailImap)
                {
                    gmailAddressTextbox.Text = AppSettings.IridiumEmailAddress;
                    gmailPasswordTextbox.Text = AppSettings.IridiumEmailPassword;
                    emailTextbox.Text = string.Empty;
                    passwordTextbox.Text = string.Empty;
                }
                else if (AppSettings.IridiumEmailAccountType == EmailType.JouBehLiNC)
                {
                    lincUsernameTextbox.Text = AppSettings.IridiumEmailAddress;
                    lincPasswordTextbox.Text = AppSettings.IridiumEmailPassword;
                    gmailAddressTextbox.Text = string.Empty;
                    gmailPasswordTextbox.Text = string.Empty;
                    emailTextbox.Text = string.Empty;
                    passwordTextbox.Text = string.Empty;
                }
                else if (AppSettings.IridiumEmailAccountType == EmailType.ZennetiaWeb)
                {
                    lincUsernameTextbox.Text = AppSettings.IridiumEmailAddress;
                    lincPasswordTextbox.Text = AppSettings.IridiumEmailPassword;
                    gmailAddressTextbox.Text = string.Empty;
                    gmailPasswordTextbox.Text = string.Empty;
                    emailTextbox.Text = string.Empty;
                    passwordTextbox.Text = string.Empty;
                }
                else
                {
                    // Custom IMAP, custom POP and any other stored type fill the server-account
                    // boxes.
                    emailTextbox.Text = AppSettings.IridiumEmailAddress;
                    passwordTextbox.Text = AppSettings.IridiumEmailPassword;
                    gmailAddressTextbox.Text = string.Empty;
                    gmailPasswordTextbox.Text = string.Empty;
                }

                // One stored flag drives all three receive password boxes, because Gmail,
                // LiNC/Zennetia Web and server accounts share the same password setting.
                passwordTextbox.UseSystemPasswordChar = !AppSettings.IridiumEmailShowPasswordFlag;
                gmailPasswordTextbox.UseSystemPasswordChar = !AppSettings.IridiumEmailShowPasswordFlag;
                lincPasswordTextbox.UseSystemPasswordChar = !AppSettings.IridiumEmailShowPasswordFlag;
                showPasswordCheckbox.Checked = AppSettings.IridiumEmailShowPasswordFlag;
                gmailShowPasswordCheckbox.Checked = AppSettings.IridiumEmailShowPasswordFlag;
                lincShowPasswordCheckbox.Checked = AppSettings.IridiumEmailShowPasswordFlag;

                // While the address doubles as the username, the username box is disabled and
                // empty. The stored custom username is shown only when that flag is off.
                useEmailAddressForUsername.Checked = AppSettings.IridiumEmailUseAddressAsUsername;
                usernameTextbox.Enabled = !AppSettings.IridiumEmailUseAddressAsUsername;
                usernameTextbox.Text = AppSettings.IridiumEmailUseAddressAsUsername ? string.Empty : AppSettings.IridiumEmailCustomUsername;


                // Send settings are loaded into both the server and Gmail send controls whatever
                // the send type. OnLoad decides which of these panels is visible.
                sendServerTextbox.Text = AppSettings.IridiumSendEmailServer;
                if (AppSettings.IridiumSendEmailUseDefaultPort)
                {
                    // Same pattern as the receive port: Default empties and disables the box, and
                    // a negative stored custom port shows as empty.
                    sendPortDefaultRadio.Checked = true;
                    sendPortCustomTextbox.Text = string.Empty;
                    sendPortCustomTextbox.Enabled = false;
                }
                else
                {
                    sendPortCustomRadio.Checked = true;
                    sendPortCustomTextbox.Text = AppSettings.IridiumSendEmailPort >= 0 ? AppSettings.IridiumSendEmailPort.ToString() : string.Empty;
                    sendPortCustomTextbox.Enabled = true;
                }

                // Both radios are set explicitly, so the pair always starts with exactly one
                // checked; in the designer neither is checked.
                if (AppSettings.IridiumSendEmailSslFlag)
                {
                    sslEnabledRadio.Checked = true;
                    sslDisabledRadio.Checked = false;
                }
                else
                {
                    sslEnabledRadio.Checked = false;
                    sslDisabledRadio.Checked = true;
                }

                // Only a Gmail sender fills the Gmail send boxes. Every other sender type,
                // including None and ReceiveAccount, loads the address and password into the
                // server-account send boxes.
                if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.Gmail)
                {
                    sendGmailAddressTextbox.Text = AppSettings.IridiumSendEmailAddress;
                    sendGmailPasswordTextbox.Text = AppSettings.IridiumSendEmailPassword;
                    sendEmailTextbox.Text = string.Empty;
                    sendPasswordTextbox.Text = string.Empty;
                }
                else
                {
                    sendEmailTextbox.Text = AppSettings.IridiumSendEmailAddress;
                    sendPasswordTextbox.Text = AppSettings.IridiumSendEmailPassword;
                    sendGmailAddressTextbox.Text = string.Empty;
                    sendGmailPasswordTextbox.Text = string.Empty;
                }

                // sendGmailShowPasswordCheckbox is not assigned here. If sendShowPasswordCheckbox
                // changes from its designer value, its CheckedChanged handler copies the new state
                // across.
                sendPasswordTextbox.UseSystemPasswordChar = !AppSettings.IridiumSendEmailShowPasswordFlag;
                sendGmailPasswordTextbox.UseSystemPasswordChar = !AppSettings.IridiumSendEmailShowPasswordFlag;
                sendShowPasswordCheckbox.Checked = AppSettings.IridiumSendEmailShowPasswordFlag;

                // Same rule as the receive username: the custom send username appears only when
                // the address is not used as the username.
                sendUseEmailAddressForUsername.Checked = AppSettings.IridiumSendEmailUseAddressAsUsername;
                sendUsernameTextbox.Enabled = !AppSettings.IridiumSendEmailUseAddressAsUsername;
                sendUsernameTextbox.Text = AppSettings.IridiumSendEmailUseAddressAsUsername ? string.Empty : AppSettings.IridiumSendEmailCustomUsername;
            }
            else if (txType == TxParametersType.Globalstar)
            {
                // Globalstar has no sending account. The right-hand panel is collapsed, and
                // okButton_Click never reads the send controls for this network.
                splitContainer.Panel2Collapsed = true;
                serverTextBox.Text = AppSettings.GsEmailServer;
                if (AppSettings.GsEmailUseDefaultPort)
                {
                    defaultPortButton.Checked = true;
                    portTextbox.Text = string.Empty;
                    portTextbox.Enabled = false;
                }
                else
                {
                    customPortRadioButton.Checked = true;
                    portTextbox.Text = AppSettings.GsEmailPort >= 0 ? AppSettings.GsEmailPort.ToString() : string.Empty;
                    portTextbox.Enabled = true;
                }

                if (AppSettings.GsEmailUseImapInbox)
                {
                    imapInboxRadioButton.Checked = true;
                    imapOtherTextbox.Text = String.Empty;
                    imapOtherTextbox.Enabled = false;
                }
                else
                {
                    imapOtherRadioButton.Checked = true;
                    imapOtherTextbox.Text = AppSettings.GsEmailCustomImapFolder;
                    imapOtherTextbox.Enabled = true;
                }

                // Globalstar has no LiNC choice. Any stored type other than Gmail or Zennetia Web
                // loads into the server-account boxes.
                if (AppSettings.GsEmailAccountType == EmailType.GmailImap)
                {
                    gmailAddressTextbox.Text = AppSettings.GsEmailAddress;
                    gmailPasswordTextbox.Text = AppSettings.GsEmailPassword;
                    emailTextbox.Text = string.Empty;
                    passwordTextbox.Text = string.Empty;
                }
                else if (AppSettings.GsEmailAccountType == EmailType.ZennetiaWeb)
                {
                    lincUsernameTextbox.Text = AppSettings.GsEmailAddress;
                    lincPasswordTextbox.Text = AppSettings.GsEmailPassword;
                    gmailAddressTextbox.Text = string.Empty;
                    gmailPasswordTextbox.Text = string.Empty;
                    emailTextbox.Text = string.Empty;
                    passwordTextbox.Text = string.Empty;
                }
                else
                {
                    emailTextbox.Text = AppSettings.GsEmailAddress;
                    passwordTextbox.Text = AppSettings.GsEmailPassword;
                    gmailAddressTextbox.Text = string.Empty;
                    gmailPasswordTextbox.Text = string.Empty;
                }

                // gmailShowPasswordCheckbox is not assigned in this branch. When
                // showPasswordCheckbox or lincShowPasswordCheckbox changes from its designer value
                // (checked), the CheckedChanged handlers copy the state to it.
                passwordTextbox.UseSystemPasswordChar = !AppSettings.GsEmailShowPasswordFlag;
                gmailPasswordTextbox.UseSystemPasswordChar = !AppSettings.GsEmailShowPasswordFlag;
                lincPasswordTextbox.UseSystemPasswordChar = !AppSettings.GsEmailShowPasswordFlag;
                showPasswordCheckbox.Checked = AppSettings.GsEmailShowPasswordFlag;
                lincShowPasswordCheckbox.Checked = AppSettings.GsEmailShowPasswordFlag;

                useEmailAddressForUsername.Checked = AppSettings.GsEmailUseAddressAsUsername;
                usernameTextbox.Enabled = !AppSettings.GsEmailUseAddressAsUsername;
                usernameTextbox.Text = AppSettings.GsEmailUseAddressAsUsername ? string.Empty : AppSettings.GsEmailCustomUsername;
            }

            // The size limits are cleared so the stretch below can resize freely. OnLoad sets
            // MinimumSize again once the form has its final layout.
            MaximumSize = Size.Empty;
            MinimumSize = Size.Empty;
            if (TDC.StetchMode == true)
            {
                // The target size trims the extra width of the port box beyond the width of its
                // Custom radio, and the empty height below the last panel of the visible group box
                // (send for Iridium, receive for Globalstar). At designer sizes the width changes
                // by -(59 - 63) = +4.
                Size dialogSize = new Size(Width - (portTextbox.Width - customPortRadioButton.Width), Height - (txType == TxParametersType.Iridium ? sendGroupBox.DisplayRectangle.Bottom - sendUserInfoPanel.Bottom : receiveGroupBox.DisplayRectangle.Bottom - userInfoPanel.Bottom));
                StretchHelper.Stretch(this, dialogSize, 100d, 100d); // Set min size so window stretches correctly
            }
        }


        /// <summary>
        /// Runs when the form is first shown, after the constructor has filled the controls. It
        /// fixes the list order, panel visibility and window position.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Uses the same formula as the stretch target in the constructor, but is computed
            // after base.OnLoad so it measures the laid-out controls. The user can shrink the
            // window by the port box's surplus width and the empty space below the last panel, and
            // no further.
            MinimumSize = new Size(Width - (portTextbox.Width - customPortRadioButton.Width), Height - (txType == TxParametersType.Iridium ? sendGroupBox.DisplayRectangle.Bottom - sendUserInfoPanel.Bottom : receiveGroupBox.DisplayRectangle.Bottom - userInfoPanel.Bottom));

            // Stays Gmail when txType is neither network, so Gmail's panel is shown by default.
            EmailType accountType = EmailType.GmailImap;
            // The list is rebuilt per network, replacing the designer's four items. okButton_Click
            // and serverCombobox_SelectedIndexChanged map indices to account types by this order.
            // Iridium: 0 Gmail, 1 LiNC, 2 IMAP, 3 POP, 4 Zennetia Web. Globalstar: 0 Gmail, 1
            // Zennetia Web, 2 IMAP, 3 POP.
            serverCombobox.Items.Clear();
            // For Iridium the shared lincPanel starts with its LiNC labels; for Globalstar it
            // starts with its Zennetia Web labels.
            if (txType == TxParametersType.Iridium)
            {
                lincUsernameLabel.Visible = true;
                lincPasswordLabel.Visible = true;
                zennetiaWebUserLabel.Visible = false;
                zennetiaWebPasswordLabel.Visible = false;
                accountType = AppSettings.IridiumEmailAccountType;
                serverCombobox.Items.Add("Gmail (IMAP)");
                serverCombobox.Items.Add("LiNC Download");
                serverCombobox.Items.Add("IMAP Server");
                serverCombobox.Items.Add("POP Server");
                serverCombobox.Items.Add("Zennetia Web");
            }
            else if (txType == TxParametersType.Globalstar)
            {
                lincUsernameLabel.Visible = false;
                lincPasswordLabel.Visible = false;
                zennetiaWebUserLabel.Visible = true;
                zennetiaWebPasswordLabel.Visible = true;
                accountType = AppSettings.GsEmailAccountType;
                serverCombobox.Items.Add("Gmail (IMAP)");
                serverCombobox.Items.Add("Zennetia Web");
                serverCombobox.Items.Add("IMAP Server");
                serverCombobox.Items.Add("POP Server");
            }

            // The date rows are hidden for every type except LiNC, which turns them back on below.
            lincStartDateLabel.Visible = false;
            lincStartDate.Visible = false;
            lincEndDateLabel.Visible = false;
            lincEndDate.Visible = false;

            // Assigning SelectedIndex after the Clear changes it from -1, so
            // serverCombobox_SelectedIndexChanged also runs and sets these panels. The explicit
            // settings in each branch lead to the same visible layout.
            if (accountType == EmailType.GmailImap)
            {
                serverCombobox.SelectedIndex = 0; // Just in case...
                gmailPanel.Visible = true;
                userInfoPanel.Visible = false;
                imapFolderPanel.Visible = false;
                serverPanel.Visible = false;
            }
            else if (accountType == EmailType.JouBehLiNC)
            {
                serverCombobox.SelectedIndex = 1; // Just in case...
                lincUsernameLabel.Visible = true;
                lincPasswordLabel.Visible = true;
                lincStartDateLabel.Visible = true;
                lincStartDate.Visible = true;
                lincEndDateLabel.Visible = true;
                lincEndDate.Visible = true;
                zennetiaWebUserLabel.Visible = false;
                zennetiaWebPasswordLabel.Visible = false;
                lincPanel.Visible = true;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = false;
                imapFolderPanel.Visible = false;
                serverPanel.Visible = false;
            }
            else if (accountType == EmailType.ZennetiaWeb)
            {
                // Zennetia Web sits at index 1 in the Globalstar list and at index 4 in the Iridium
                // list.
                serverCombobox.SelectedIndex = txType == TxParametersType.Globalstar ? 1 : 4; // Just in case...
                lincUsernameLabel.Visible = false;
                lincPasswordLabel.Visible = false;
                zennetiaWebUserLabel.Visible = true;
                zennetiaWebPasswordLabel.Visible = true;
                lincPanel.Visible = true;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = false;
                imapFolderPanel.Visible = false;
                serverPanel.Visible = false;
            }
            else if (accountType == EmailType.CustomImap)
            {
                serverCombobox.SelectedIndex = 2; // Just in case...
                lincPanel.Visible = false;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = true;
                imapFolderPanel.Visible = true;
                imapServerLabel.Visible = true;
                pop3ServerLabel.Visible = false;
                serverPanel.Visible = true;
            }
            else if (accountType == EmailType.CustomPop)
            {
                serverCombobox.SelectedIndex = 3; // Just in case...
                lincPanel.Visible = false;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = true;
                imapFolderPanel.Visible = false;
                imapServerLabel.Visible = false;
                pop3ServerLabel.Visible = true;
                serverPanel.Visible = true;
            }
            else
            {
                serverCombobox.SelectedIndex = 0; // Just in case...
                lincPanel.Visible = false;
                gmailPanel.Visible = true;
                userInfoPanel.Visible = false;
                imapFolderPanel.Visible = false;
                serverPanel.Visible = false;
            }

            // Only Iridium has a sending account, so the send controls are set up here alone.
            if (txType == TxParametersType.Iridium)
            {
                // Credentials index 1 means Windows login credentials and index 0 means a username
                // and password. They are set before the send type because
                // sendTypeCombobox_SelectedIndexChanged reads credentialsCombobox.SelectedIndex
                // for the Custom case.
                if (AppSettings.IridiumSendEmailUseDefaultCredentials == true)
                {
                    credentialsCombobox.SelectedIndex = 1;
                }
                else
                {
                    credentialsCombobox.SelectedIndex = 0;
                }

                // Maps the stored sender type to sendTypeCombobox indices: None to 0,
                // ReceiveAccount to 1, Gmail to 2, and anything else to 3 (Custom).
                if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.None)
                {
                    sendTypeCombobox.SelectedIndex = 0;
                    sendGmailPanel.Visible = false;
                    sendUserInfoPanel.Visible = false;
                    credentialsPanel.Visible = false;
                    sendServerPanel.Visible = false;
                }
                else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.ReceiveAccount && serverCombobox.SelectedIndex == 0) // Gmail IMAP
                {
                    sendTypeCombobox.SelectedIndex = 1;
                    sendGmailPanel.Visible = false;
                    sendUserInfoPanel.Visible = false;
                    credentialsPanel.Visible = false;
                    sendServerPanel.Visible = false;
                }
                else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.ReceiveAccount)
                {
                    sendTypeCombobox.SelectedIndex = 1;
                    sendGmailPanel.Visible = false;
                    sendUserInfoPanel.Visible = false;
                    credentialsPanel.Visible = false;
                    sendServerPanel.Visible = true;
                }
                else if (AppSettings.IridiumSendEmailAccountType == EmailSenderType.Gmail)
                {
                    sendTypeCombobox.SelectedIndex = 2;
                    sendGmailPanel.Visible = true;
                    sendUserInfoPanel.Visible = false;
                    credentialsPanel.Visible = false;
                    sendServerPanel.Visible = false;
                }
                else // it should be EmailSenderType.Custom
                {
                    sendTypeCombobox.SelectedIndex = 3;
                    sendGmailPanel.Visible = false;
                    // A custom sender using Windows credentials hides the address and password
                    // panel but keeps the server and credentials panels.
                    if (AppSettings.IridiumSendEmailUseDefaultCredentials)
                    {
                        sendUserInfoPanel.Visible = false;
                    }
                    else
                    {
                        sendUserInfoPanel.Visible = true;
                    }
                    credentialsPanel.Visible = true;
                    sendServerPanel.Visible = true;
                }
            }

            // Rectangle.Empty means no bounds have been saved yet. OnFormClosing stores Bounds
            // whenever the dialog closes in the Normal window state.
            Rectangle restoreBounds = AppSettings.EmailConfigureFormBounds;
            if (restoreBounds != Rectangle.Empty)
            {
                Zennetia.Windows.WindowHelper.RestoreStoredFormBounds(this, restoreBounds);
            }
        }


        /// <summary>
        /// Validates first: the receive account, then for Iridium the send account. It stops at the
        /// first problem with a warning and leaves the dialog open. Only after every check passes
        /// does it write AppSettings, so a rejected entry changes nothing.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The type stored before this save. It is compared with the new type after writing, to
            // decide whether the download state must be reset.
            EmailType originalAccountType = EmailType.GmailImap;
            if (txType == TxParametersType.Iridium)
            {
                originalAccountType = AppSettings.IridiumEmailAccountType;
            }
            else if (txType == TxParametersType.Globalstar)
            {
                originalAccountType = AppSettings.GsEmailAccountType;
            }

            // Converts the list index back to an account type using the network-specific order
            // built in OnLoad. Index 1 means LiNC for Iridium but Zennetia Web for Globalstar, and
            // index 4 exists only for Iridium.
            EmailType accountType = EmailType.GmailImap;
            if (serverCombobox.SelectedIndex == 0)
            {
                accountType = EmailType.GmailImap;
            }
            else if (serverCombobox.SelectedIndex == 1 && txType == TxParametersType.Iridium)
            {
                accountType = EmailType.JouBehLiNC;
            }
            else if (serverCombobox.SelectedIndex == 1 && txType == TxParametersType.Globalstar)
            {
                accountType = EmailType.ZennetiaWeb;
            }
            else if (serverCombobox.SelectedIndex == 2)
            {
                accountType = EmailType.CustomImap;
            }
            else if (serverCombobox.SelectedIndex == 3)
            {
                accountType = EmailType.CustomPop;
            }
            else if (serverCombobox.SelectedIndex == 4 && txType == TxParametersType.Iridium)
            {
                accountType = EmailType.ZennetiaWeb;
            }

            // -1 means no custom port. It is replaced only by a successful parse while Custom is
            // checked, and it is saved only under that same condition.
            int customPort = -1;
            if (accountType == EmailType.CustomImap || accountType == EmailType.CustomPop)
            {
                if (customPortRadioButton.Checked)
                {
                    // NumberStyles.Any with InvariantCulture accepts surrounding spaces and
                    // thousands separators, so " 1,000 " parses to 1000. Text that does not parse
                    // is rejected, and so is a negative result such as "-5".
                    if (!int.TryParse(portTextbox.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out customPort) || customPort < 0)
                    {
                        MessageBox.Show(this, "The custom port number is invalid.", "Zennetia Data Converter - Invalid port number", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }

            // An empty folder name is refused only when Other is selected for a custom IMAP
            // account. Inbox needs no name.
            if (accountType == EmailType.CustomImap && imapOtherRadioButton.Checked && imapOtherTextbox.Text.Length == 0)
            {
                MessageBox.Show(this, "The custom IMAP folder is invalid.", "Zennetia Data Converter - Invalid IMAP folder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Each account type requires only the fields on its own panel; hidden panels are not
            // checked.
            if (accountType == EmailType.GmailImap)
            {
                if (gmailAddressTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the email address of your dedicated Gmail account.", "Zennetia Data Converter - Missing Gmail address", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (gmailPasswordTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the password of your dedicated Gmail account.", "Zennetia Data Converter - Missing Gmail password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else if (accountType == EmailType.JouBehLiNC)
            {
                if (lincUsernameTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the username for your JouBeh LiNC account.", "Zennetia Data Converter - Missing LiNC username", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (lincPasswordTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the password of your JouBeh LiNC account.", "Zennetia Data Converter - Missing LiNC password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The start must be strictly earlier than the end, so equal values are refused.
                if (lincStartDate.Value >= lincEndDate.Value)
                {
                    MessageBox.Show(this, "LiNC Start Date must be less than the LiNC End Date.", "Zennetia Data Converter - Invalid LiNC Date Range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else if (accountType == EmailType.ZennetiaWeb)
            {
                if (lincUsernameTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the username for your Zennetia Web account.", "Zennetia Data Converter - Missing Username", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (lincPasswordTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the password of your Zennetia Web account.", "Zennetia Data Converter - Missing Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else
            {
                // Custom IMAP and custom POP need an address and a password. A username is needed
                // only when the address is not used as the username.
                if (emailTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the address of your dedicated email account.", "Zennetia Data Converter - Missing email address", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (!useEmailAddressForUsername.Checked && usernameTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the username for your dedicated email account or check \"Use email address\".", "Zennetia Data Converter - Missing username", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (passwordTextbox.Text.Length == 0)
                {
                    MessageBox.Show(this, "Please enter the password of your dedicated email account.", "Zennetia Data Converter - Missing password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // Parsed only for Iridium sending through a server, and left at -1 otherwise.
            int sendCustomPort = -1;

            if (txType == TxParametersType.Iridium)
            {
                // LiNC cannot send. With LiNC receiving, "Use receiving account" (index 1) is
                // refused, and the user must pick another send type.
                if (accountType == EmailType.JouBehLiNC && sendTypeCombobox.SelectedIndex == 1)
                {
                    MessageBox.Show(this, "You cannot use LiNC to send email. You must select a different sending account.", "Zennetia Data Converter - Send not supported", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // A send port is parsed when sending through a non-Gmail receive account or
                // through a separate custom account. These are the two cases that show
                // sendServerPanel. A separate Gmail sender (index 2) needs no port.
                if (((sendTypeCombobox.SelectedIndex == 1 && accountType != EmailType.GmailImap) || sendTypeCombobox.SelectedIndex == 3))
                {
                    if (sendPortCustomRadio.Checked)
                    {
                        if (!int.TryParse(sendPortCustomTextbox.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out sendCustomPort) || sendCustomPort < 0)
                        {
                            MessageBox.Show(this, "The custom port number for sending email is invalid.", "Zennetia Data Converter - Invalid port number", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }

                if (sendTypeCombobox.SelectedIndex == 2)
                {
                    if (sendGmailAddressTextbox.Text.Length == 0)
                    {
                        MessageBox.Show(this, "Please enter the email address of the Gmail account that you will use to send email.", "Zennetia Data Converter - Missing Gmail address", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (sendGmailPasswordTextbox.Text.Length == 0)
                    {
                        MessageBox.Show(this, "Please enter the password of the Gmail account that you will use to send email.", "Zennetia Data Converter - Missing Gmail password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else if (sendTypeCombobox.SelectedIndex == 3 && credentialsCombobox.SelectedIndex == 0)
                {
                    if (sendEmailTextbox.Text.Length == 0)
                    {
                        MessageBox.Show(this, "Please enter the address of the account that you will use to send email.", "Zennetia Data Converter - Missing email address", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (!sendUseEmailAddressForUsername.Checked && sendUsernameTextbox.Text.Length == 0)
                    {
                        MessageBox.Show(this, "Please enter the username of the account that you will use to send email or check \"Use email address\".", "Zennetia Data Converter - Missing username", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (sendPasswordTextbox.Text.Length == 0)
                    {
                        MessageBox.Show(this, "Please enter the password of the account that you will use to send email.", "Zennetia Data Converter - Missing password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }

            // Saving starts only after every check has passed. The account type is written first,
            // then only the fields that belong to that type.
            if (txType == TxParametersType.Globalstar)
            {
                AppSettings.GsEmailAccountType = accountType;
                string accountAddress;
                // The address is held in accountAddress instead of being written here, so the
                // comparison below can still see the previously stored address.
                if (accountType == EmailType.GmailImap)
                {
                    accountAddress = gmailAddressTextbox.Text;
                    AppSettings.GsEmailPassword = gmailPasswordTextbox.Text;
                    AppSettings.GsEmailShowPasswordFlag = gmailShowPasswordCheckbox.Checked;
                }
                else if (accountType == EmailType.ZennetiaWeb)
                {
                    accountAddress = lincUsernameTextbox.Text;
                    AppSettings.GsEmailPassword = lincPasswordTextbox.Text;
                    AppSettings.GsEmailShowPasswordFlag = lincShowPasswordCheckbox.Checked;
                }
                else // IMPLIED: accountType == EmailType.CustomImap || accountType == EmailType.CustomPop
                {
                    accountAddress = emailTextbox.Text;
                    AppSettings.GsEmailUseAddressAsUsername = useEmailAddressForUsername.Checked;
                    // The custom username is overwritten only when it is in use. Ticking "Use
                    // email address" keeps the previously stored custom username in AppSettings.
                    if (!useEmailAddressForUsername.Checked)
                    {
                        AppSettings.GsEmailCustomUsername = usernameTextbox.Text;
                    }
                    AppSettings.GsEmailPassword = passwordTextbox.Text;
                    AppSettings.GsEmailShowPasswordFlag = showPasswordCheckbox.Checked;
                    if (accountType == EmailType.CustomImap)
                    {
                        AppSettings.GsEmailUseImapInbox = imapInboxRadioButton.Checked;
                        // The custom folder is written only when Other is selected, so choosing
                        // Inbox keeps the old folder name stored.
                        if (imapOtherRadioButton.Checked)
                        {
                            AppSettings.GsEmailCustomImapFolder = imapOtherTextbox.Text;
                        }
                    }
                    AppSettings.GsEmailServer = serverTextBox.Text;
                    AppSettings.GsEmailUseDefaultPort = defaultPortButton.Checked;
                    // A port is written only for Custom. Choosing Default keeps the previous
                    // custom port in AppSettings while UseDefaultPort is set to true.
                    if (customPortRadioButton.Checked)
                    {
                        AppSettings.GsEmailPort = customPort;
                    }
                }

                // A change of account type or address zeroes the stored last UID, last download
                // time, inbox message count and last message time, so values recorded for the
                // previous account are not used for the new one. For example, switching from Gmail
                // to POP with the same address still resets them, because the type differs.
                if (AppSettings.GsEmailAccountType != originalAccountType || AppSettings.GsEmailAddress != accountAddress)
                {
                    AppSettings.GsEmailLastUidDownloaded = 0;
                    AppSettings.GsEmailLastDownloadTime = 0;
                    AppSettings.GsEmailLastInboxMessageCount = 0;
                    AppSettings.GsEmailLastMessageTime = 0;
                    AppSettings.GsEmailAddress = accountAddress;
                }
            }
            else if (txType == TxParametersType.Iridium)
            {
                // Same saving sequence as the Globalstar branch, with the IridiumEmail keys and an
                // extra LiNC case.
                AppSettings.IridiumEmailAccountType = accountType;
                string accountAddress;
                if (accountType == EmailType.GmailImap)
                {
                    accountAddress = gmailAddressTextbox.Text;
                    AppSettings.IridiumEmailPassword = gmailPasswordTextbox.Text;
                    AppSettings.IridiumEmailShowPasswordFlag = gmailShowPasswordCheckbox.Checked;
                }
                else if (accountType == EmailType.JouBehLiNC)
                {
                    accountAddress = lincUsernameTextbox.Text;
                    AppSettings.IridiumEmailPassword = lincPasswordTextbox.Text;
                    AppSettings.IridiumEmailShowPasswordFlag = lincShowPasswordCheckbox.Checked;
                    // The dates are stored as ticks; the constructor reads them back with new
                    // DateTime(ticks) and clamps them to the picker range.
                    AppSettings.IridiumLincStartDate = lincStartDate.Value.Ticks;
                    AppSettings.IridiumLincEndDate = lincEndDate.Value.Ticks;
                }
                else if (accountType == EmailType.ZennetiaWeb)
                {
                    accountAddress = lincUsernameTextbox.Text;
                    AppSettings.IridiumEmailPassword = lincPasswordTextbox.Text;
                    AppSettings.IridiumEmailShowPasswordFlag = lincShowPasswordCheckbox.Checked;
                }
                else // IMPLIED: accountType == EmailType.CustomImap || accountType == EmailType.CustomPop
                {
                    accountAddress = emailTextbox.Text;
                    AppSettings.IridiumEmailUseAddressAsUsername = useEmailAddressForUsername.Checked;
                    if (!useEmailAddressForUsername.Checked)
                    {
                        AppSettings.IridiumEmailCustomUsername = usernameTextbox.Text;
                    }
                    AppSettings.IridiumEmailPassword = passwordTextbox.Text;
                    AppSettings.IridiumEmailShowPasswordFlag = showPasswordCheckbox.Checked;
                    if (accountType == EmailType.CustomImap)
                    {
                        AppSettings.IridiumEmailUseImapInbox = imapInboxRadioButton.Checked;
                        if (imapOtherRadioButton.Checked)
                        {
                            AppSettings.IridiumEmailCustomImapFolder = imapOtherTextbox.Text;
                        }
                    }
                    AppSettings.IridiumEmailServer = serverTextBox.Text;
                    AppSettings.IridiumEmailUseDefaultPort = defaultPortButton.Checked;
                    if (customPortRadioButton.Checked)
                    {
                        AppSettings.IridiumEmailPort = customPort;
                    }
                }

                // Same reset rule as for Globalstar: a new type or a new address clears the
                // Iridium download state before the address is written.
                if (AppSettings.IridiumEmailAccountType != originalAccountType || AppSettings.IridiumEmailAddress != accountAddress)
                {
                    AppSettings.IridiumEmailLastUidDownloaded = 0;
                    AppSettings.IridiumEmailLastDownloadTime = 0;
                    AppSettings.IridiumEmailLastInboxMessageCount = 0;
                    AppSettings.IridiumEmailLastMessageTime = 0;
                    AppSettings.IridiumEmailAddress = accountAddress;
                }

                // Saves the sender type from the list order 0 None, 1 ReceiveAccount, 2 Gmail, 3
                // Custom, the same order OnLoad uses to restore it.
                if (sendTypeCombobox.SelectedIndex == 0)
                {
                    AppSettings.IridiumSendEmailAccountType = EmailSenderType.None;
                }
                else if (sendTypeCombobox.SelectedIndex == 1)
                {
                    AppSettings.IridiumSendEmailAccountType = EmailSenderType.ReceiveAccount;
                    // With a Gmail receive account, only the sender type is saved. With any other
                    // receive account, the SMTP server, port and SSL setting come from
                    // sendServerPanel, and the address, username and password are copied from the
                    // send account boxes as they stand.
                    if (accountType != EmailType.GmailImap)
                    {
                        AppSettings.IridiumSendEmailServer = sendServerTextbox.Text;
                        AppSettings.IridiumSendEmailUseDefaultPort = sendPortDefaultRadio.Checked;
                        if (sendPortCustomRadio.Checked)
                        {
                            AppSettings.IridiumSendEmailPort = sendCustomPort;
                        }
                        AppSettings.IridiumSendEmailSslFlag = sslEnabledRadio.Checked;
                        AppSettings.IridiumSendEmailUseDefaultCredentials = false;
                        AppSettings.IridiumSendEmailAddress = sendEmailTextbox.Text;
                        AppSettings.IridiumSendEmailUseAddressAsUsername = sendUseEmailAddressForUsername.Checked;
                        if (!sendUseEmailAddressForUsername.Checked)
                        {
                            AppSettings.IridiumSendEmailCustomUsername = sendUsernameTextbox.Text;
                        }
                        AppSettings.IridiumSendEmailPassword = sendPasswordTextbox.Text;
                        AppSettings.IridiumSendEmailShowPasswordFlag = sendShowPasswordCheckbox.Checked;
                    }
                }
                else if (sendTypeCombobox.SelectedIndex == 2)
                {
                    // A separate Gmail sender saves only its address, password and show flag. The
                    // stored server, port and SSL values are left as they were.
                    AppSettings.IridiumSendEmailAccountType = EmailSenderType.Gmail;
                    AppSettings.IridiumSendEmailAddress = sendGmailAddressTextbox.Text;
                    AppSettings.IridiumSendEmailPassword = sendGmailPasswordTextbox.Text;
                    AppSettings.IridiumSendEmailShowPasswordFlag = sendGmailShowPasswordCheckbox.Checked;
                }
                else
                {
                    AppSettings.IridiumSendEmailAccountType = EmailSenderType.Custom;
                    // Index 0 means a username and password are specified, and these are saved
                    // with UseDefaultCredentials false. Index 1 sets only the flag and leaves the
                    // stored address and password untouched.
                    if (credentialsCombobox.SelectedIndex == 0)
                    {
                        AppSettings.IridiumSendEmailUseDefaultCredentials = false;
                        AppSettings.IridiumSendEmailAddress = sendEmailTextbox.Text;
                        AppSettings.IridiumSendEmailUseAddressAsUsername = sendUseEmailAddressForUsername.Checked;
                        if (!sendUseEmailAddressForUsername.Checked)
                        {
                            AppSettings.IridiumSendEmailCustomUsername = sendUsernameTextbox.Text;
                        }
                        AppSettings.IridiumSendEmailPassword = sendPasswordTextbox.Text;
                        AppSettings.IridiumSendEmailShowPasswordFlag = sendShowPasswordCheckbox.Checked;
                    }
                    else
                    {
                        AppSettings.IridiumSendEmailUseDefaultCredentials = true;
                    }

                    // The server, port and SSL setting are saved for a custom sender whichever
                    // credentials were chosen.
                    AppSettings.IridiumSendEmailServer = sendServerTextbox.Text;
                    AppSettings.IridiumSendEmailUseDefaultPort = sendPortDefaultRadio.Checked;
                    if (sendPortCustomRadio.Checked)
                    {
                        AppSettings.IridiumSendEmailPort = sendCustomPort;
                    }

                    AppSettings.IridiumSendEmailSslFlag = sslEnabledRadio.Checked;
                }
            }

            // The result is set before Close so a caller can see OK. OnFormClosing then runs and
            // saves the window bounds.
            DialogResult = DialogResult.OK;
            Close();
        }


        /// <summary>
        /// DialogResult is still Cancel from the constructor, so closing reports Cancel and no
        /// settings are saved.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Bounds are saved on every close, whether OK or Cancel, when the close is not cancelled
        /// and the window is in Normal state. The Bounds of a minimized or maximized window are not
        /// its normal size, which OnLoad would restore later.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!e.Cancel && WindowState == FormWindowState.Normal)
            {
                AppSettings.EmailConfigureFormBounds = Bounds;
            }
            base.OnFormClosing(e);
        }


        /// <summary>
        /// The button and the HelpRequested event (F1) share ShowHelp, so both open the same page.
        /// </summary>
        private void helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }


        private void ConfigureEmailForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }


        private void ShowHelp()
        {
            // Opens the help file at its table of contents, then moves to the page for the current
            // network. For any other txType only the contents are shown.
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
            if (txType == TxParametersType.Iridium)
            {
                Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Configure Iridium Email.htm");
            }
            else if (txType == TxParametersType.Globalstar)
            {
                Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Configure Globalstar Email.htm");
            }
        }


        /// <summary>
        /// Index 1 is LiNC for Iridium and Zennetia Web for Globalstar; index 4 exists only in the
        /// Iridium list. The date pickers sit inside lincPanel, so hiding that panel hides them
        /// too.
        /// </summary>
        private void serverCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, including the SelectedIndex assignments in OnLoad.
            // It reads the index using the network-specific list order set there.
            if (serverCombobox.SelectedIndex == 0) // Gmail
            {
                lincPanel.Visible = false;
                gmailPanel.Visible = true;
                userInfoPanel.Visible = false;
                imapFolderPanel.Visible = false;
                serverPanel.Visible = false;
            }
            else if (serverCombobox.SelectedIndex == 1) // LiNC/ZennetiaWeb
            {
                // Iridium's index 1 is LiNC, which shows the LiNC labels and date rows.
                // Globalstar's index 1 is Zennetia Web, which swaps in the Zennetia Web labels on
                // the same username and password boxes.
                if (txType != TxParametersType.Globalstar)
                {
                    lincUsernameLabel.Visible = true;
                    lincPasswordLabel.Visible = true;
                    lincStartDateLabel.Visible = true;
                    lincStartDate.Visible = true;
                    lincEndDateLabel.Visible = true;
                    lincEndDate.Visible = true;
                    zennetiaWebUserLabel.Visible = false;
                    zennetiaWebPasswordLabel.Visible = false;
                }
                else
                {
                    lincUsernameLabel.Visible = false;
                    lincPasswordLabel.Visible = false;
                    zennetiaWebUserLabel.Visible = true;
                    zennetiaWebPasswordLabel.Visible = true;
                }
                lincPanel.Visible = true;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = false;
                imapFolderPanel.Visible = false;
                serverPanel.Visible = false;
            }
            else if (serverCombobox.SelectedIndex == 2) // Custom IMAP
            {
                lincPanel.Visible = false;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = true;
                imapFolderPanel.Visible = true;
                imapServerLabel.Visible = true;
                pop3ServerLabel.Visible = false;
                serverPanel.Visible = true;
            }
            else if (serverCombobox.SelectedIndex == 3) // Custom POP
            {
                lincPanel.Visible = false;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = true;
                imapFolderPanel.Visible = false;
                imapServerLabel.Visible = false;
                pop3ServerLabel.Visible = true;
                serverPanel.Visible = true;
            }
            else if (serverCombobox.SelectedIndex == 4) // ZennetiaWeb
            {
                // Iridium's Zennetia Web uses lincPanel too, but without the LiNC date rows or
                // LiNC labels.
                lincUsernameLabel.Visible = false;
                lincPasswordLabel.Visible = false;
                lincStartDateLabel.Visible = false;
                lincStartDate.Visible = false;
                lincEndDateLabel.Visible = false;
                lincEndDate.Visible = false;
                zennetiaWebUserLabel.Visible = true;
                zennetiaWebPasswordLabel.Visible = true;
                lincPanel.Visible = true;
                gmailPanel.Visible = false;
                userInfoPanel.Visible = false;
                imapFolderPanel.Visible = false;
                serverPanel.Visible = false;
            }
            // With "Use receiving account", whether the SMTP server panel appears depends on the
            // receive type: it is hidden for Gmail and shown otherwise. That is why a receive
            // change must refresh it here. Other send types do not depend on the receive
            // selection.
            if (sendTypeCombobox.SelectedIndex == 1) // Use receiving account
            {
                if (serverCombobox.SelectedIndex == 0) // Gmail IMAP
                {
                    sendGmailPanel.Visible = false;
                    sendUserInfoPanel.Visible = false;
                    credentialsPanel.Visible = false;
                    sendServerPanel.Visible = false;
                }
                else
                {
                    sendGmailPanel.Visible = false;
                    sendUserInfoPanel.Visible = false;
                    credentialsPanel.Visible = false;
                    sendServerPanel.Visible = true;
                }
            }
        }


        private void customPortRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only the Enabled state follows the radio, and the typed text is kept. okButton_Click
            // reads the box only while Custom is checked. The radio raises this event when it is
            // unchecked too, so picking Default disables the box.
            portTextbox.Enabled = customPortRadioButton.Checked;
        }


        private void imapOtherRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Same pattern for the IMAP folder: the box is editable only while Other is selected.
            imapOtherTextbox.Enabled = imapOtherRadioButton.Checked;
        }


        private void useEmailAddressForUsername_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking clears the custom username, so unticking again shows an empty box instead of
            // the earlier name.
            if (useEmailAddressForUsername.Checked == true)
            {
                usernameTextbox.Text = string.Empty;
            }
            usernameTextbox.Enabled = (useEmailAddressForUsername.Checked == false);
        }


        /// <summary>
        /// The three receive show-password checkboxes mirror one another, and any of them sets all
        /// three password boxes. A state is copied only when it differs, which ends the chain. For
        /// example, unticking this box sets gmailShowPasswordCheckbox false; its handler sets
        /// lincShowPasswordCheckbox false; that handler finds both others already false and stops.
        /// </summary>
        private void showPasswordCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            passwordTextbox.UseSystemPasswordChar = !showPasswordCheckbox.Checked;
            gmailPasswordTextbox.UseSystemPasswordChar = !showPasswordCheckbox.Checked;
            lincPasswordTextbox.UseSystemPasswordChar = !showPasswordCheckbox.Checked;
            if (gmailShowPasswordCheckbox.Checked != showPasswordCheckbox.Checked)
            {
                gmailShowPasswordCheckbox.Checked = showPasswordCheckbox.Checked;
            }
            if (lincShowPasswordCheckbox.Checked != showPasswordCheckbox.Checked)
            {
                lincShowPasswordCheckbox.Checked = showPasswordCheckbox.Checked;
            }
        }


        /// <summary>
        /// Mirror of showPasswordCheckbox_CheckedChanged started from the Gmail checkbox. The
        /// inequality tests stop the chain of CheckedChanged calls.
        /// </summary>
        private void gmailShowPasswordCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            gmailPasswordTextbox.UseSystemPasswordChar = !gmailShowPasswordCheckbox.Checked;
            passwordTextbox.UseSystemPasswordChar = !gmailShowPasswordCheckbox.Checked;
            lincPasswordTextbox.UseSystemPasswordChar = !gmailShowPasswordCheckbox.Checked;
            if (showPasswordCheckbox.Checked != gmailShowPasswordCheckbox.Checked)
            {
                showPasswordCheckbox.Checked = gmailShowPasswordCheckbox.Checked;
            }
            if (lincShowPasswordCheckbox.Checked != gmailShowPasswordCheckbox.Checked)
            {
                lincShowPasswordCheckbox.Checked = gmailShowPasswordCheckbox.Checked;
            }
        }


        /// <summary>
        /// Mirror of showPasswordCheckbox_CheckedChanged started from the LiNC/Zennetia Web
        /// checkbox, with the same inequality tests to stop the chain.
        /// </summary>
        private void lincShowPasswordCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            gmailPasswordTextbox.UseSystemPasswordChar = !lincShowPasswordCheckbox.Checked;
            passwordTextbox.UseSystemPasswordChar = !lincShowPasswordCheckbox.Checked;
            lincPasswordTextbox.UseSystemPasswordChar = !lincShowPasswordCheckbox.Checked;
            if (gmailShowPasswordCheckbox.Checked != lincShowPasswordCheckbox.Checked)
            {
                gmailShowPasswordCheckbox.Checked = lincShowPasswordCheckbox.Checked;
            }
            if (showPasswordCheckbox.Checked != lincShowPasswordCheckbox.Checked)
            {
                showPasswordCheckbox.Checked = lincShowPasswordCheckbox.Checked;
            }
        }


        private void sendTypeCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows only the send panels that the chosen send type needs. It is also raised by the
            // SelectedIndex assignments in OnLoad.
            if (sendTypeCombobox.SelectedIndex == 0) // Do not forward email
            {
                sendGmailPanel.Visible = false;
                sendUserInfoPanel.Visible = false;
                credentialsPanel.Visible = false;
                sendServerPanel.Visible = false;
            }
            else if (sendTypeCombobox.SelectedIndex == 1 && serverCombobox.SelectedIndex == 0) // Use receiving account and Gmail IMAP
            {
                sendGmailPanel.Visible = false;
                sendUserInfoPanel.Visible = false;
                credentialsPanel.Visible = false;
                sendServerPanel.Visible = false;
            }
            else if (sendTypeCombobox.SelectedIndex == 1) // Use receiving account
            {
                sendGmailPanel.Visible = false;
                sendUserInfoPanel.Visible = false;
                credentialsPanel.Visible = false;
                sendServerPanel.Visible = true;
            }
            else if (sendTypeCombobox.SelectedIndex == 2) // Use separate Gmail account
            {
                sendGmailPanel.Visible = true;
                sendUserInfoPanel.Visible = false;
                credentialsPanel.Visible = false;
                sendServerPanel.Visible = false;
            }
            else // Use other separate account
            {
                sendGmailPanel.Visible = false;
                // A separate custom account shows the address and password panel only when the
                // user specifies credentials (index 0), not for Windows login credentials.
                sendUserInfoPanel.Visible = credentialsCombobox.SelectedIndex == 0;
                credentialsPanel.Visible = true;
                sendServerPanel.Visible = true;
            }
        }


        private void sendPortCustomRadio_CheckedChanged(object sender, EventArgs e)
        {
            sendPortCustomTextbox.Enabled = sendPortCustomRadio.Checked;
        }


        private void credentialsCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The address and password panel belongs only to a separate custom account that
            // specifies credentials. For every other send type it stays hidden whatever the
            // credentials choice.
            sendUserInfoPanel.Visible = (sendTypeCombobox.SelectedIndex == 3 && credentialsCombobox.SelectedIndex == 0);
        }


        private void sendUseEmailAddressForUsername_CheckedChanged(object sender, EventArgs e)
        {
            if (sendUseEmailAddressForUsername.Checked == true)
            {
                sendUsernameTextbox.Text = string.Empty;
            }
            sendUsernameTextbox.Enabled = (sendUseEmailAddressForUsername.Checked == false);
        }


        private void sendShowPasswordCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // The two send show-password checkboxes mirror each other the same way as the receive
            // ones. The inequality test stops the pair from re-triggering each other.
            sendPasswordTextbox.UseSystemPasswordChar = !sendShowPasswordCheckbox.Checked;
            sendGmailPasswordTextbox.UseSystemPasswordChar = !sendShowPasswordCheckbox.Checked;
            if (sendGmailShowPasswordCheckbox.Checked != sendShowPasswordCheckbox.Checked)
            {
                sendGmailShowPasswordCheckbox.Checked = sendShowPasswordCheckbox.Checked;
            }
        }


        private void sendGmailShowPasswordCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            sendGmailPasswordTextbox.UseSystemPasswordChar = !sendGmailShowPasswordCheckbox.Checked;
            sendPasswordTextbox.UseSystemPasswordChar = !sendGmailShowPasswordCheckbox.Checked;
            if (sendShowPasswordCheckbox.Checked != sendGmailShowPasswordCheckbox.Checked)
            {
                sendShowPasswordCheckbox.Checked = sendGmailShowPasswordCheckbox.Checked;
            }
        }


        /// <summary>
        /// Container for components that are not controls; here it holds the tooltip created in
        /// InitializeComponent.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Disposes the component container only when called with disposing true. The controls
        /// themselves are released by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.serverCombobox = new System.Windows.Forms.ComboBox();
            this.imapOtherRadioButton = new System.Windows.Forms.RadioButton();
            this.imapFolderPanel = new System.Windows.Forms.Panel();
            this.imapInboxRadioButton = new System.Windows.Forms.RadioButton();
            this.imapOtherTextbox = new System.Windows.Forms.TextBox();
            this.imapFolderLabel = new System.Windows.Forms.Label();
            this.userInfoPanel = new System.Windows.Forms.Panel();
            this.useEmailAddressForUsername = new System.Windows.Forms.CheckBox();
            this.usernameTextbox = new System.Windows.Forms.TextBox();
            this.usernameLabel = new System.Windows.Forms.Label();
            this.showPasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.emailTextbox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.emailLabel = new System.Windows.Forms.Label();
            this.passwordTextbox = new System.Windows.Forms.TextBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.serverPanel = new System.Windows.Forms.Panel();
            this.customPortRadioButton = new System.Windows.Forms.RadioButton();
            this.defaultPortButton = new System.Windows.Forms.RadioButton();
            this.portTextbox = new System.Windows.Forms.TextBox();
            this.portLabel = new System.Windows.Forms.Label();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.pop3ServerLabel = new System.Windows.Forms.Label();
            this.imapServerLabel = new System.Windows.Forms.Label();
            this.serverTypePanel = new System.Windows.Forms.Panel();
            this.serverTypeLabel = new System.Windows.Forms.Label();
            this.receiveGroupBox = new System.Windows.Forms.GroupBox();
            this.lincPanel = new System.Windows.Forms.Panel();
            this.zennetiaWebPasswordLabel = new System.Windows.Forms.Label();
            this.zennetiaWebUserLabel = new System.Windows.Forms.Label();
            this.lincShowPasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.lincUsernameTextbox = new System.Windows.Forms.TextBox();
            this.lincPasswordLabel = new System.Windows.Forms.Label();
            this.lincUsernameLabel = new System.Windows.Forms.Label();
            this.lincPasswordTextbox = new System.Windows.Forms.TextBox();
            this.gmailPanel = new System.Windows.Forms.Panel();
            this.gmailShowPasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.gmailAddressTextbox = new System.Windows.Forms.TextBox();
            this.gmailPasswordLabel = new System.Windows.Forms.Label();
            this.gmailAddressLabel = new System.Windows.Forms.Label();
            this.gmailPasswordTextbox = new System.Windows.Forms.TextBox();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.sendGroupBox = new System.Windows.Forms.GroupBox();
            this.sendGmailPanel = new System.Windows.Forms.Panel();
            this.sendGmailShowPasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.sendGmailAddressTextbox = new System.Windows.Forms.TextBox();
            this.sendGmailPasswordLabel = new System.Windows.Forms.Label();
            this.sendGmailAddressLabel = new System.Windows.Forms.Label();
            this.sendGmailPasswordTextbox = new System.Windows.Forms.TextBox();
            this.sendUserInfoPanel = new System.Windows.Forms.Panel();
            this.sendUseEmailAddressForUsername = new System.Windows.Forms.CheckBox();
            this.sendUsernameTextbox = new System.Windows.Forms.TextBox();
            this.sendUsernameLabel = new System.Windows.Forms.Label();
            this.sendShowPasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.sendEmailTextbox = new System.Windows.Forms.TextBox();
            this.sendPasswordLabel = new System.Windows.Forms.Label();
            this.sendEmailLabel = new System.Windows.Forms.Label();
            this.sendPasswordTextbox = new System.Windows.Forms.TextBox();
            this.credentialsPanel = new System.Windows.Forms.Panel();
            this.credentialsCombobox = new System.Windows.Forms.ComboBox();
            this.credentialsLabel = new System.Windows.Forms.Label();
            this.sendServerPanel = new System.Windows.Forms.Panel();
            this.sslLabel = new System.Windows.Forms.Label();
            this.sendPortCustomTextbox = new System.Windows.Forms.TextBox();
            this.sendPortLabel = new System.Windows.Forms.Label();
            this.sendServerLabel = new System.Windows.Forms.Label();
            this.sendServerTextbox = new System.Windows.Forms.TextBox();
            this.sendPortRadioPanel = new System.Windows.Forms.Panel();
            this.sendPortCustomRadio = new System.Windows.Forms.RadioButton();
            this.sendPortDefaultRadio = new System.Windows.Forms.RadioButton();
            this.sslRadioPanel = new System.Windows.Forms.Panel();
            this.sslDisabledRadio = new System.Windows.Forms.RadioButton();
            this.sslEnabledRadio = new System.Windows.Forms.RadioButton();
            this.sendEmailTypePanel = new System.Windows.Forms.Panel();
            this.sendTypeCombobox = new System.Windows.Forms.ComboBox();
            this.sendTypeLabel = new System.Windows.Forms.Label();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.helpButton = new System.Windows.Forms.Button();
            this.lincStartDate = new System.Windows.Forms.DateTimePicker();
            this.lincStartDateLabel = new System.Windows.Forms.Label();
            this.lincEndDateLabel = new System.Windows.Forms.Label();
            this.lincEndDate = new System.Windows.Forms.DateTimePicker();
            this.imapFolderPanel.SuspendLayout();
            this.userInfoPanel.SuspendLayout();
            this.serverPanel.SuspendLayout();
            this.serverTypePanel.SuspendLayout();
            this.receiveGroupBox.SuspendLayout();
            this.lincPanel.SuspendLayout();
            this.gmailPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.sendGroupBox.SuspendLayout();
            this.sendGmailPanel.SuspendLayout();
            this.sendUserInfoPanel.SuspendLayout();
            this.credentialsPanel.SuspendLayout();
            this.sendServerPanel.SuspendLayout();
            this.sendPortRadioPanel.SuspendLayout();
            this.sslRadioPanel.SuspendLayout();
            this.sendEmailTypePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // serverCombobox
            // 
            this.serverCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.serverCombobox.FormattingEnabled = true;
            this.serverCombobox.Items.AddRange(new object[] {
            "Gmail (IMAP)",
            "LiNC Download",
            "IMAP Server",
            "POP Server"});
            this.serverCombobox.Location = new System.Drawing.Point(97, 16);
            this.serverCombobox.Name = "serverCombobox";
            this.serverCombobox.Size = new System.Drawing.Size(193, 21);
            this.serverCombobox.TabIndex = 1;
            this.serverCombobox.SelectedIndexChanged += new System.EventHandler(this.serverCombobox_SelectedIndexChanged);
            // 
            // imapOtherRadioButton
            // 
            this.imapOtherRadioButton.AutoSize = true;
            this.imapOtherRadioButton.Location = new System.Drawing.Point(162, 4);
            this.imapOtherRadioButton.Name = "imapOtherRadioButton";
            this.imapOtherRadioButton.Size = new System.Drawing.Size(54, 17);
            this.imapOtherRadioButton.TabIndex = 2;
            this.imapOtherRadioButton.TabStop = true;
            this.imapOtherRadioButton.Text = "Other:";
            this.imapOtherRadioButton.UseVisualStyleBackColor = true;
            this.imapOtherRadioButton.CheckedChanged += new System.EventHandler(this.imapOtherRadioButton_CheckedChanged);
            // 
            // imapFolderPanel
            // 
            this.imapFolderPanel.Controls.Add(this.imapOtherRadioButton);
            this.imapFolderPanel.Controls.Add(this.imapInboxRadioButton);
            this.imapFolderPanel.Controls.Add(this.imapOtherTextbox);
            this.imapFolderPanel.Controls.Add(this.imapFolderLabel);
            this.imapFolderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.imapFolderPanel.Location = new System.Drawing.Point(3, 117);
            this.imapFolderPanel.Name = "imapFolderPanel";
            this.imapFolderPanel.Size = new System.Drawing.Size(303, 29);
            this.imapFolderPanel.TabIndex = 2;
            // 
            // imapInboxRadioButton
            // 
            this.imapInboxRadioButton.AutoSize = true;
            this.imapInboxRadioButton.Location = new System.Drawing.Point(97, 4);
            this.imapInboxRadioButton.Name = "imapInboxRadioButton";
            this.imapInboxRadioButton.Size = new System.Drawing.Size(51, 17);
            this.imapInboxRadioButton.TabIndex = 1;
            this.imapInboxRadioButton.TabStop = true;
            this.imapInboxRadioButton.Text = "Inbox";
            this.imapInboxRadioButton.UseVisualStyleBackColor = true;
            // 
            // imapOtherTextbox
            // 
            this.imapOtherTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imapOtherTextbox.Location = new System.Drawing.Point(231, 3);
            this.imapOtherTextbox.Name = "imapOtherTextbox";
            this.imapOtherTextbox.Size = new System.Drawing.Size(59, 20);
            this.imapOtherTextbox.TabIndex = 3;
            // 
            // imapFolderLabel
            // 
            this.imapFolderLabel.AutoSize = true;
            this.imapFolderLabel.Location = new System.Drawing.Point(12, 6);
            this.imapFolderLabel.Name = "imapFolderLabel";
            this.imapFolderLabel.Size = new System.Drawing.Size(68, 13);
            this.imapFolderLabel.TabIndex = 0;
            this.imapFolderLabel.Text = "IMAP Folder:";
            this.imapFolderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // userInfoPanel
            // 
            this.userInfoPanel.Controls.Add(this.useEmailAddressForUsername);
            this.userInfoPanel.Controls.Add(this.usernameTextbox);
            this.userInfoPanel.Controls.Add(this.usernameLabel);
            this.userInfoPanel.Controls.Add(this.showPasswordCheckbox);
            this.userInfoPanel.Controls.Add(this.emailTextbox);
            this.userInfoPanel.Controls.Add(this.passwordLabel);
            this.userInfoPanel.Controls.Add(this.emailLabel);
            this.userInfoPanel.Controls.Add(this.passwordTextbox);
            this.userInfoPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.userInfoPanel.Location = new System.Drawing.Point(3, 146);
            this.userInfoPanel.Name = "userInfoPanel";
            this.userInfoPanel.Size = new System.Drawing.Size(303, 110);
            this.userInfoPanel.TabIndex = 3;
            // 
            // useEmailAddressForUsername
            // 
            this.useEmailAddressForUsername.AutoSize = true;
            this.useEmailAddressForUsername.Checked = true;
            this.useEmailAddressForUsername.CheckState = System.Windows.Forms.CheckState.Checked;
            this.useEmailAddressForUsername.Location = new System.Drawing.Point(97, 34);
            this.useEmailAddressForUsername.Name = "useEmailAddressForUsername";
            this.useEmailAddressForUsername.Size = new System.Drawing.Size(113, 17);
            this.useEmailAddressForUsername.TabIndex = 3;
            this.useEmailAddressForUsername.Text = "Use Email address";
            this.useEmailAddressForUsername.UseVisualStyleBackColor = true;
            this.useEmailAddressForUsername.CheckedChanged += new System.EventHandler(this.useEmailAddressForUsername_CheckedChanged);
            // 
            // usernameTextbox
            // 
            this.usernameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.usernameTextbox.Location = new System.Drawing.Point(231, 32);
            this.usernameTextbox.Name = "usernameTextbox";
            this.usernameTextbox.Size = new System.Drawing.Size(59, 20);
            this.usernameTextbox.TabIndex = 4;
            // 
            // usernameLabel
            // 
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.Location = new System.Drawing.Point(13, 35);
            this.usernameLabel.Name = "usernameLabel";
            this.usernameLabel.Size = new System.Drawing.Size(58, 13);
            this.usernameLabel.TabIndex = 2;
            this.usernameLabel.Text = "Username:";
            this.usernameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // showPasswordCheckbox
            // 
            this.showPasswordCheckbox.AutoSize = true;
            this.showPasswordCheckbox.Checked = true;
            this.showPasswordCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showPasswordCheckbox.Location = new System.Drawing.Point(97, 87);
            this.showPasswordCheckbox.Name = "showPasswordCheckbox";
            this.showPasswordCheckbox.Size = new System.Drawing.Size(106, 17);
            this.showPasswordCheckbox.TabIndex = 7;
            this.showPasswordCheckbox.Text = "Show characters";
            this.showPasswordCheckbox.UseVisualStyleBackColor = true;
            this.showPasswordCheckbox.CheckedChanged += new System.EventHandler(this.showPasswordCheckbox_CheckedChanged);
            // 
            // emailTextbox
            // 
            this.emailTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailTextbox.Location = new System.Drawing.Point(97, 3);
            this.emailTextbox.Name = "emailTextbox";
            this.emailTextbox.Size = new System.Drawing.Size(193, 20);
            this.emailTextbox.TabIndex = 1;
            this.emailTextbox.Text = "tracking.data@mail.example";
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(12, 64);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 5;
            this.passwordLabel.Text = "Password:";
            this.passwordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.Location = new System.Drawing.Point(12, 6);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(76, 13);
            this.emailLabel.TabIndex = 0;
            this.emailLabel.Text = "Email Address:";
            this.emailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // passwordTextbox
            // 
            this.passwordTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.passwordTextbox.Location = new System.Drawing.Point(97, 61);
            this.passwordTextbox.Name = "passwordTextbox";
            this.passwordTextbox.Size = new System.Drawing.Size(193, 20);
            this.passwordTextbox.TabIndex = 6;
            this.passwordTextbox.Text = "PASSWORD_PLACEHOLDER";
            this.passwordTextbox.UseSystemPasswordChar = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(560, 537);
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
            this.okButton.Location = new System.Drawing.Point(480, 537);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // serverPanel
            // 
            this.serverPanel.Controls.Add(this.customPortRadioButton);
            this.serverPanel.Controls.Add(this.defaultPortButton);
            this.serverPanel.Controls.Add(this.portTextbox);
            this.serverPanel.Controls.Add(this.portLabel);
            this.serverPanel.Controls.Add(this.serverTextBox);
            this.serverPanel.Controls.Add(this.pop3ServerLabel);
            this.serverPanel.Controls.Add(this.imapServerLabel);
            this.serverPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.serverPanel.Location = new System.Drawing.Point(3, 59);
            this.serverPanel.Name = "serverPanel";
            this.serverPanel.Size = new System.Drawing.Size(303, 58);
            this.serverPanel.TabIndex = 1;
            // 
            // customPortRadioButton
            // 
            this.customPortRadioButton.AutoSize = true;
            this.customPortRadioButton.Location = new System.Drawing.Point(162, 33);
            this.customPortRadioButton.Name = "customPortRadioButton";
            this.customPortRadioButton.Size = new System.Drawing.Size(63, 17);
            this.customPortRadioButton.TabIndex = 4;
            this.customPortRadioButton.TabStop = true;
            this.customPortRadioButton.Text = "Custom:";
            this.customPortRadioButton.UseVisualStyleBackColor = true;
            this.customPortRadioButton.CheckedChanged += new System.EventHandler(this.customPortRadioButton_CheckedChanged);
            // 
            // defaultPortButton
            // 
            this.defaultPortButton.AutoSize = true;
            this.defaultPortButton.Location = new System.Drawing.Point(97, 33);
            this.defaultPortButton.Name = "defaultPortButton";
            this.defaultPortButton.Size = new System.Drawing.Size(59, 17);
            this.defaultPortButton.TabIndex = 3;
            this.defaultPortButton.TabStop = true;
            this.defaultPortButton.Text = "Default";
            this.defaultPortButton.UseVisualStyleBackColor = true;
            // 
            // portTextbox
            // 
            this.portTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.portTextbox.Location = new System.Drawing.Point(231, 32);
            this.portTextbox.Name = "portTextbox";
            this.portTextbox.Size = new System.Drawing.Size(59, 20);
            this.portTextbox.TabIndex = 5;
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(12, 35);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(29, 13);
            this.portLabel.TabIndex = 2;
            this.portLabel.Text = "Port:";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverTextBox.Location = new System.Drawing.Point(97, 3);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(193, 20);
            this.serverTextBox.TabIndex = 1;
            // 
            // pop3ServerLabel
            // 
            this.pop3ServerLabel.AutoSize = true;
            this.pop3ServerLabel.Location = new System.Drawing.Point(13, 6);
            this.pop3ServerLabel.Name = "pop3ServerLabel";
            this.pop3ServerLabel.Size = new System.Drawing.Size(72, 13);
            this.pop3ServerLabel.TabIndex = 6;
            this.pop3ServerLabel.Text = "POP3 Server:";
            this.pop3ServerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // imapServerLabel
            // 
            this.imapServerLabel.AutoSize = true;
            this.imapServerLabel.Location = new System.Drawing.Point(12, 6);
            this.imapServerLabel.Name = "imapServerLabel";
            this.imapServerLabel.Size = new System.Drawing.Size(70, 13);
            this.imapServerLabel.TabIndex = 0;
            this.imapServerLabel.Text = "IMAP Server:";
            this.imapServerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // serverTypePanel
            // 
            this.serverTypePanel.Controls.Add(this.serverCombobox);
            this.serverTypePanel.Controls.Add(this.serverTypeLabel);
            this.serverTypePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.serverTypePanel.Location = new System.Drawing.Point(3, 16);
            this.serverTypePanel.Name = "serverTypePanel";
            this.serverTypePanel.Size = new System.Drawing.Size(303, 43);
            this.serverTypePanel.TabIndex = 0;
            // 
            // serverTypeLabel
            // 
            this.serverTypeLabel.AutoSize = true;
            this.serverTypeLabel.Location = new System.Drawing.Point(12, 19);
            this.serverTypeLabel.Name = "serverTypeLabel";
            this.serverTypeLabel.Size = new System.Drawing.Size(73, 13);
            this.serverTypeLabel.TabIndex = 0;
            this.serverTypeLabel.Text = "Account type:";
            this.serverTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // receiveGroupBox
            // 
            this.receiveGroupBox.Controls.Add(this.lincPanel);
            this.receiveGroupBox.Controls.Add(this.gmailPanel);
            this.receiveGroupBox.Controls.Add(this.userInfoPanel);
            this.receiveGroupBox.Controls.Add(this.imapFolderPanel);
            this.receiveGroupBox.Controls.Add(this.serverPanel);
            this.receiveGroupBox.Controls.Add(this.serverTypePanel);
            this.receiveGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.receiveGroupBox.Location = new System.Drawing.Point(0, 0);
            this.receiveGroupBox.Name = "receiveGroupBox";
            this.receiveGroupBox.Size = new System.Drawing.Size(309, 519);
            this.receiveGroupBox.TabIndex = 0;
            this.receiveGroupBox.TabStop = false;
            this.receiveGroupBox.Text = "Dedicated Account for Receiving Data";
            // 
            // lincPanel
            // 
            this.lincPanel.Controls.Add(this.lincEndDateLabel);
            this.lincPanel.Controls.Add(this.lincEndDate);
            this.lincPanel.Controls.Add(this.lincStartDateLabel);
            this.lincPanel.Controls.Add(this.lincStartDate);
            this.lincPanel.Controls.Add(this.zennetiaWebPasswordLabel);
            this.lincPanel.Controls.Add(this.zennetiaWebUserLabel);
            this.lincPanel.Controls.Add(this.lincShowPasswordCheckbox);
            this.lincPanel.Controls.Add(this.lincUsernameTextbox);
            this.lincPanel.Controls.Add(this.lincPasswordLabel);
            this.lincPanel.Controls.Add(this.lincUsernameLabel);
            this.lincPanel.Controls.Add(this.lincPasswordTextbox);
            this.lincPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.lincPanel.Location = new System.Drawing.Point(3, 337);
            this.lincPanel.Name = "lincPanel";
            this.lincPanel.Size = new System.Drawing.Size(303, 150);
            this.lincPanel.TabIndex = 5;
            // 
            // zennetiaWebPasswordLabel
            // 
            this.zennetiaWebPasswordLabel.AutoSize = true;
            this.zennetiaWebPasswordLabel.Location = new System.Drawing.Point(13, 35);
            this.zennetiaWebPasswordLabel.Name = "zennetiaWebPasswordLabel";
            this.zennetiaWebPasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.zennetiaWebPasswordLabel.TabIndex = 6;
            this.zennetiaWebPasswordLabel.Text = "Password:";
            // 
            // zennetiaWebUserLabel
            // 
            this.zennetiaWebUserLabel.AutoSize = true;
            this.zennetiaWebUserLabel.Location = new System.Drawing.Point(13, 6);
            this.zennetiaWebUserLabel.Name = "zennetiaWebUserLabel";
            this.zennetiaWebUserLabel.Size = new System.Drawing.Size(58, 13);
            this.zennetiaWebUserLabel.TabIndex = 5;
            this.zennetiaWebUserLabel.Text = "Username:";
            // 
            // lincShowPasswordCheckbox
            // 
            this.lincShowPasswordCheckbox.AutoSize = true;
            this.lincShowPasswordCheckbox.Checked = true;
            this.lincShowPasswordCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.lincShowPasswordCheckbox.Location = new System.Drawing.Point(97, 58);
            this.lincShowPasswordCheckbox.Name = "lincShowPasswordCheckbox";
            this.lincShowPasswordCheckbox.Size = new System.Drawing.Size(106, 17);
            this.lincShowPasswordCheckbox.TabIndex = 4;
            this.lincShowPasswordCheckbox.Text = "Show characters";
            this.lincShowPasswordCheckbox.UseVisualStyleBackColor = true;
            this.lincShowPasswordCheckbox.CheckedChanged += new System.EventHandler(this.lincShowPasswordCheckbox_CheckedChanged);
            // 
            // lincUsernameTextbox
            // 
            this.lincUsernameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lincUsernameTextbox.Location = new System.Drawing.Point(97, 3);
            this.lincUsernameTextbox.Name = "lincUsernameTextbox";
            this.lincUsernameTextbox.Size = new System.Drawing.Size(193, 20);
            this.lincUsernameTextbox.TabIndex = 1;
            this.lincUsernameTextbox.Text = "tracking.data@mail.example";
            // 
            // lincPasswordLabel
            // 
            this.lincPasswordLabel.AutoSize = true;
            this.lincPasswordLabel.Location = new System.Drawing.Point(12, 35);
            this.lincPasswordLabel.Name = "lincPasswordLabel";
            this.lincPasswordLabel.Size = new System.Drawing.Size(82, 13);
            this.lincPasswordLabel.TabIndex = 2;
            this.lincPasswordLabel.Text = "LiNC Password:";
            this.lincPasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lincUsernameLabel
            // 
            this.lincUsernameLabel.AutoSize = true;
            this.lincUsernameLabel.Location = new System.Drawing.Point(12, 6);
            this.lincUsernameLabel.Name = "lincUsernameLabel";
            this.lincUsernameLabel.Size = new System.Drawing.Size(84, 13);
            this.lincUsernameLabel.TabIndex = 0;
            this.lincUsernameLabel.Text = "LiNC Username:";
            this.lincUsernameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lincPasswordTextbox
            // 
            this.lincPasswordTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lincPasswordTextbox.Location = new System.Drawing.Point(97, 32);
            this.lincPasswordTextbox.Name = "lincPasswordTextbox";
            this.lincPasswordTextbox.Size = new System.Drawing.Size(193, 20);
            this.lincPasswordTextbox.TabIndex = 3;
            this.lincPasswordTextbox.Text = "PASSWORD_PLACEHOLDER";
            this.lincPasswordTextbox.UseSystemPasswordChar = true;
            // 
            // gmailPanel
            // 
            this.gmailPanel.Controls.Add(this.gmailShowPasswordCheckbox);
            this.gmailPanel.Controls.Add(this.gmailAddressTextbox);
            this.gmailPanel.Controls.Add(this.gmailPasswordLabel);
            this.gmailPanel.Controls.Add(this.gmailAddressLabel);
            this.gmailPanel.Controls.Add(this.gmailPasswordTextbox);
            this.gmailPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.gmailPanel.Location = new System.Drawing.Point(3, 256);
            this.gmailPanel.Name = "gmailPanel";
            this.gmailPanel.Size = new System.Drawing.Size(303, 81);
            this.gmailPanel.TabIndex = 4;
            // 
            // gmailShowPasswordCheckbox
            // 
            this.gmailShowPasswordCheckbox.AutoSize = true;
            this.gmailShowPasswordCheckbox.Checked = true;
            this.gmailShowPasswordCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.gmailShowPasswordCheckbox.Location = new System.Drawing.Point(97, 58);
            this.gmailShowPasswordCheckbox.Name = "gmailShowPasswordCheckbox";
            this.gmailShowPasswordCheckbox.Size = new System.Drawing.Size(106, 17);
            this.gmailShowPasswordCheckbox.TabIndex = 4;
            this.gmailShowPasswordCheckbox.Text = "Show characters";
            this.gmailShowPasswordCheckbox.UseVisualStyleBackColor = true;
            this.gmailShowPasswordCheckbox.CheckedChanged += new System.EventHandler(this.gmailShowPasswordCheckbox_CheckedChanged);
            // 
            // gmailAddressTextbox
            // 
            this.gmailAddressTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gmailAddressTextbox.Location = new System.Drawing.Point(97, 3);
            this.gmailAddressTextbox.Name = "gmailAddressTextbox";
            this.gmailAddressTextbox.Size = new System.Drawing.Size(193, 20);
            this.gmailAddressTextbox.TabIndex = 1;
            this.gmailAddressTextbox.Text = "tracking.data@mail.example";
            // 
            // gmailPasswordLabel
            // 
            this.gmailPasswordLabel.AutoSize = true;
            this.gmailPasswordLabel.Location = new System.Drawing.Point(12, 35);
            this.gmailPasswordLabel.Name = "gmailPasswordLabel";
            this.gmailPasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.gmailPasswordLabel.TabIndex = 2;
            this.gmailPasswordLabel.Text = "Password:";
            this.gmailPasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gmailAddressLabel
            // 
            this.gmailAddressLabel.AutoSize = true;
            this.gmailAddressLabel.Location = new System.Drawing.Point(12, 6);
            this.gmailAddressLabel.Name = "gmailAddressLabel";
            this.gmailAddressLabel.Size = new System.Drawing.Size(77, 13);
            this.gmailAddressLabel.TabIndex = 0;
            this.gmailAddressLabel.Text = "Gmail Address:";
            this.gmailAddressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gmailPasswordTextbox
            // 
            this.gmailPasswordTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gmailPasswordTextbox.Location = new System.Drawing.Point(97, 32);
            this.gmailPasswordTextbox.Name = "gmailPasswordTextbox";
            this.gmailPasswordTextbox.Size = new System.Drawing.Size(193, 20);
            this.gmailPasswordTextbox.TabIndex = 3;
            this.gmailPasswordTextbox.Text = "PASSWORD_PLACEHOLDER";
            this.gmailPasswordTextbox.UseSystemPasswordChar = true;
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new System.Drawing.Point(12, 12);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.receiveGroupBox);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.sendGroupBox);
            this.splitContainer.Size = new System.Drawing.Size(623, 519);
            this.splitContainer.SplitterDistance = 309;
            this.splitContainer.SplitterWidth = 13;
            this.splitContainer.TabIndex = 0;
            // 
            // sendGroupBox
            // 
            this.sendGroupBox.Controls.Add(this.sendGmailPanel);
            this.sendGroupBox.Controls.Add(this.sendUserInfoPanel);
            this.sendGroupBox.Controls.Add(this.credentialsPanel);
            this.sendGroupBox.Controls.Add(this.sendServerPanel);
            this.sendGroupBox.Controls.Add(this.sendEmailTypePanel);
            this.sendGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sendGroupBox.Location = new System.Drawing.Point(0, 0);
            this.sendGroupBox.Name = "sendGroupBox";
            this.sendGroupBox.Size = new System.Drawing.Size(301, 519);
            this.sendGroupBox.TabIndex = 0;
            this.sendGroupBox.TabStop = false;
            this.sendGroupBox.Text = "Account for Sending/Forwarding Email";
            // 
            // sendGmailPanel
            // 
            this.sendGmailPanel.Controls.Add(this.sendGmailShowPasswordCheckbox);
            this.sendGmailPanel.Controls.Add(this.sendGmailAddressTextbox);
            this.sendGmailPanel.Controls.Add(this.sendGmailPasswordLabel);
            this.sendGmailPanel.Controls.Add(this.sendGmailAddressLabel);
            this.sendGmailPanel.Controls.Add(this.sendGmailPasswordTextbox);
            this.sendGmailPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.sendGmailPanel.Location = new System.Drawing.Point(3, 285);
            this.sendGmailPanel.Name = "sendGmailPanel";
            this.sendGmailPanel.Size = new System.Drawing.Size(295, 81);
            this.sendGmailPanel.TabIndex = 3;
            // 
            // sendGmailShowPasswordCheckbox
            // 
            this.sendGmailShowPasswordCheckbox.AutoSize = true;
            this.sendGmailShowPasswordCheckbox.Checked = true;
            this.sendGmailShowPasswordCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sendGmailShowPasswordCheckbox.Location = new System.Drawing.Point(97, 58);
            this.sendGmailShowPasswordCheckbox.Name = "sendGmailShowPasswordCheckbox";
            this.sendGmailShowPasswordCheckbox.Size = new System.Drawing.Size(106, 17);
            this.sendGmailShowPasswordCheckbox.TabIndex = 4;
            this.sendGmailShowPasswordCheckbox.Text = "Show characters";
            this.sendGmailShowPasswordCheckbox.UseVisualStyleBackColor = true;
            this.sendGmailShowPasswordCheckbox.CheckedChanged += new System.EventHandler(this.sendGmailShowPasswordCheckbox_CheckedChanged);
            // 
            // sendGmailAddressTextbox
            // 
            this.sendGmailAddressTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendGmailAddressTextbox.Location = new System.Drawing.Point(97, 3);
            this.sendGmailAddressTextbox.Name = "sendGmailAddressTextbox";
            this.sendGmailAddressTextbox.Size = new System.Drawing.Size(185, 20);
            this.sendGmailAddressTextbox.TabIndex = 1;
            this.sendGmailAddressTextbox.Text = "tracking.data@mail.example";
            // 
            // sendGmailPasswordLabel
            // 
            this.sendGmailPasswordLabel.AutoSize = true;
            this.sendGmailPasswordLabel.Location = new System.Drawing.Point(12, 35);
            this.sendGmailPasswordLabel.Name = "sendGmailPasswordLabel";
            this.sendGmailPasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.sendGmailPasswordLabel.TabIndex = 2;
            this.sendGmailPasswordLabel.Text = "Password:";
            this.sendGmailPasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sendGmailAddressLabel
            // 
            this.sendGmailAddressLabel.AutoSize = true;
            this.sendGmailAddressLabel.Location = new System.Drawing.Point(12, 6);
            this.sendGmailAddressLabel.Name = "sendGmailAddressLabel";
            this.sendGmailAddressLabel.Size = new System.Drawing.Size(77, 13);
            this.sendGmailAddressLabel.TabIndex = 0;
            this.sendGmailAddressLabel.Text = "Gmail Address:";
            this.sendGmailAddressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sendGmailPasswordTextbox
            // 
            this.sendGmailPasswordTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendGmailPasswordTextbox.Location = new System.Drawing.Point(97, 32);
            this.sendGmailPasswordTextbox.Name = "sendGmailPasswordTextbox";
            this.sendGmailPasswordTextbox.Size = new System.Drawing.Size(185, 20);
            this.sendGmailPasswordTextbox.TabIndex = 3;
            this.sendGmailPasswordTextbox.Text = "PASSWORD_PLACEHOLDER";
            this.sendGmailPasswordTextbox.UseSystemPasswordChar = true;
            // 
            // sendUserInfoPanel
            // 
            this.sendUserInfoPanel.Controls.Add(this.sendUseEmailAddressForUsername);
            this.sendUserInfoPanel.Controls.Add(this.sendUsernameTextbox);
            this.sendUserInfoPanel.Controls.Add(this.sendUsernameLabel);
            this.sendUserInfoPanel.Controls.Add(this.sendShowPasswordCheckbox);
            this.sendUserInfoPanel.Controls.Add(this.sendEmailTextbox);
            this.sendUserInfoPanel.Controls.Add(this.sendPasswordLabel);
            this.sendUserInfoPanel.Controls.Add(this.sendEmailLabel);
            this.sendUserInfoPanel.Controls.Add(this.sendPasswordTextbox);
            this.sendUserInfoPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.sendUserInfoPanel.Location = new System.Drawing.Point(3, 175);
            this.sendUserInfoPanel.Name = "sendUserInfoPanel";
            this.sendUserInfoPanel.Size = new System.Drawing.Size(295, 110);
            this.sendUserInfoPanel.TabIndex = 3;
            // 
            // sendUseEmailAddressForUsername
            // 
            this.sendUseEmailAddressForUsername.AutoSize = true;
            this.sendUseEmailAddressForUsername.Checked = true;
            this.sendUseEmailAddressForUsername.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sendUseEmailAddressForUsername.Location = new System.Drawing.Point(97, 34);
            this.sendUseEmailAddressForUsername.Name = "sendUseEmailAddressForUsername";
            this.sendUseEmailAddressForUsername.Size = new System.Drawing.Size(113, 17);
            this.sendUseEmailAddressForUsername.TabIndex = 3;
            this.sendUseEmailAddressForUsername.Text = "Use Email address";
            this.sendUseEmailAddressForUsername.UseVisualStyleBackColor = true;
            this.sendUseEmailAddressForUsername.CheckedChanged += new System.EventHandler(this.sendUseEmailAddressForUsername_CheckedChanged);
            // 
            // sendUsernameTextbox
            // 
            this.sendUsernameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendUsernameTextbox.Location = new System.Drawing.Point(231, 32);
            this.sendUsernameTextbox.Name = "sendUsernameTextbox";
            this.sendUsernameTextbox.Size = new System.Drawing.Size(52, 20);
            this.sendUsernameTextbox.TabIndex = 4;
            // 
            // sendUsernameLabel
            // 
            this.sendUsernameLabel.AutoSize = true;
            this.sendUsernameLabel.Location = new System.Drawing.Point(13, 35);
            this.sendUsernameLabel.Name = "sendUsernameLabel";
            this.sendUsernameLabel.Size = new System.Drawing.Size(58, 13);
            this.sendUsernameLabel.TabIndex = 2;
            this.sendUsernameLabel.Text = "Username:";
            this.sendUsernameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sendShowPasswordCheckbox
            // 
            this.sendShowPasswordCheckbox.AutoSize = true;
            this.sendShowPasswordCheckbox.Checked = true;
            this.sendShowPasswordCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sendShowPasswordCheckbox.Location = new System.Drawing.Point(97, 87);
            this.sendShowPasswordCheckbox.Name = "sendShowPasswordCheckbox";
            this.sendShowPasswordCheckbox.Size = new System.Drawing.Size(106, 17);
            this.sendShowPasswordCheckbox.TabIndex = 7;
            this.sendShowPasswordCheckbox.Text = "Show characters";
            this.sendShowPasswordCheckbox.UseVisualStyleBackColor = true;
            this.sendShowPasswordCheckbox.CheckedChanged += new System.EventHandler(this.sendShowPasswordCheckbox_CheckedChanged);
            // 
            // sendEmailTextbox
            // 
            this.sendEmailTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendEmailTextbox.Location = new System.Drawing.Point(97, 3);
            this.sendEmailTextbox.Name = "sendEmailTextbox";
            this.sendEmailTextbox.Size = new System.Drawing.Size(185, 20);
            this.sendEmailTextbox.TabIndex = 1;
            this.sendEmailTextbox.Text = "tracking.data@mail.example";
            // 
            // sendPasswordLabel
            // 
            this.sendPasswordLabel.AutoSize = true;
            this.sendPasswordLabel.Location = new System.Drawing.Point(12, 64);
            this.sendPasswordLabel.Name = "sendPasswordLabel";
            this.sendPasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.sendPasswordLabel.TabIndex = 5;
            this.sendPasswordLabel.Text = "Password:";
            this.sendPasswordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sendEmailLabel
            // 
            this.sendEmailLabel.AutoSize = true;
            this.sendEmailLabel.Location = new System.Drawing.Point(12, 6);
            this.sendEmailLabel.Name = "sendEmailLabel";
            this.sendEmailLabel.Size = new System.Drawing.Size(76, 13);
            this.sendEmailLabel.TabIndex = 0;
            this.sendEmailLabel.Text = "Email Address:";
            this.sendEmailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sendPasswordTextbox
            // 
            this.sendPasswordTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendPasswordTextbox.Location = new System.Drawing.Point(97, 61);
            this.sendPasswordTextbox.Name = "sendPasswordTextbox";
            this.sendPasswordTextbox.Size = new System.Drawing.Size(185, 20);
            this.sendPasswordTextbox.TabIndex = 6;
            this.sendPasswordTextbox.Text = "PASSWORD_PLACEHOLDER";
            this.sendPasswordTextbox.UseSystemPasswordChar = true;
            // 
            // credentialsPanel
            // 
            this.credentialsPanel.Controls.Add(this.credentialsCombobox);
            this.credentialsPanel.Controls.Add(this.credentialsLabel);
            this.credentialsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.credentialsPanel.Location = new System.Drawing.Point(3, 146);
            this.credentialsPanel.Name = "credentialsPanel";
            this.credentialsPanel.Size = new System.Drawing.Size(295, 29);
            this.credentialsPanel.TabIndex = 2;
            // 
            // credentialsCombobox
            // 
            this.credentialsCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.credentialsCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.credentialsCombobox.FormattingEnabled = true;
            this.credentialsCombobox.Items.AddRange(new object[] {
            "Specify a username and password",
            "Use Windows Login credentials"});
            this.credentialsCombobox.Location = new System.Drawing.Point(97, 2);
            this.credentialsCombobox.Name = "credentialsCombobox";
            this.credentialsCombobox.Size = new System.Drawing.Size(185, 21);
            this.credentialsCombobox.TabIndex = 1;
            this.credentialsCombobox.SelectedIndexChanged += new System.EventHandler(this.credentialsCombobox_SelectedIndexChanged);
            // 
            // credentialsLabel
            // 
            this.credentialsLabel.AutoSize = true;
            this.credentialsLabel.Location = new System.Drawing.Point(12, 6);
            this.credentialsLabel.Name = "credentialsLabel";
            this.credentialsLabel.Size = new System.Drawing.Size(62, 13);
            this.credentialsLabel.TabIndex = 0;
            this.credentialsLabel.Text = "Credentials:";
            // 
            // sendServerPanel
            // 
            this.sendServerPanel.Controls.Add(this.sslLabel);
            this.sendServerPanel.Controls.Add(this.sendPortCustomTextbox);
            this.sendServerPanel.Controls.Add(this.sendPortLabel);
            this.sendServerPanel.Controls.Add(this.sendServerLabel);
            this.sendServerPanel.Controls.Add(this.sendServerTextbox);
            this.sendServerPanel.Controls.Add(this.sendPortRadioPanel);
            this.sendServerPanel.Controls.Add(this.sslRadioPanel);
            this.sendServerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.sendServerPanel.Location = new System.Drawing.Point(3, 59);
            this.sendServerPanel.Name = "sendServerPanel";
            this.sendServerPanel.Size = new System.Drawing.Size(295, 87);
            this.sendServerPanel.TabIndex = 1;
            // 
            // sslLabel
            // 
            this.sslLabel.AutoSize = true;
            this.sslLabel.Location = new System.Drawing.Point(12, 64);
            this.sslLabel.Name = "sslLabel";
            this.sslLabel.Size = new System.Drawing.Size(30, 13);
            this.sslLabel.TabIndex = 5;
            this.sslLabel.Text = "SSL:";
            // 
            // sendPortCustomTextbox
            // 
            this.sendPortCustomTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendPortCustomTextbox.Location = new System.Drawing.Point(236, 32);
            this.sendPortCustomTextbox.Name = "sendPortCustomTextbox";
            this.sendPortCustomTextbox.Size = new System.Drawing.Size(46, 20);
            this.sendPortCustomTextbox.TabIndex = 4;
            // 
            // sendPortLabel
            // 
            this.sendPortLabel.AutoSize = true;
            this.sendPortLabel.Location = new System.Drawing.Point(12, 35);
            this.sendPortLabel.Name = "sendPortLabel";
            this.sendPortLabel.Size = new System.Drawing.Size(29, 13);
            this.sendPortLabel.TabIndex = 2;
            this.sendPortLabel.Text = "Port:";
            // 
            // sendServerLabel
            // 
            this.sendServerLabel.AutoSize = true;
            this.sendServerLabel.Location = new System.Drawing.Point(12, 6);
            this.sendServerLabel.Name = "sendServerLabel";
            this.sendServerLabel.Size = new System.Drawing.Size(74, 13);
            this.sendServerLabel.TabIndex = 0;
            this.sendServerLabel.Text = "SMTP Server:";
            this.sendServerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sendServerTextbox
            // 
            this.sendServerTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendServerTextbox.Location = new System.Drawing.Point(97, 3);
            this.sendServerTextbox.Name = "sendServerTextbox";
            this.sendServerTextbox.Size = new System.Drawing.Size(185, 20);
            this.sendServerTextbox.TabIndex = 1;
            // 
            // sendPortRadioPanel
            // 
            this.sendPortRadioPanel.Controls.Add(this.sendPortCustomRadio);
            this.sendPortRadioPanel.Controls.Add(this.sendPortDefaultRadio);
            this.sendPortRadioPanel.Location = new System.Drawing.Point(92, 25);
            this.sendPortRadioPanel.Name = "sendPortRadioPanel";
            this.sendPortRadioPanel.Size = new System.Drawing.Size(144, 31);
            this.sendPortRadioPanel.TabIndex = 3;
            // 
            // sendPortCustomRadio
            // 
            this.sendPortCustomRadio.AutoSize = true;
            this.sendPortCustomRadio.Location = new System.Drawing.Point(75, 8);
            this.sendPortCustomRadio.Name = "sendPortCustomRadio";
            this.sendPortCustomRadio.Size = new System.Drawing.Size(63, 17);
            this.sendPortCustomRadio.TabIndex = 1;
            this.sendPortCustomRadio.TabStop = true;
            this.sendPortCustomRadio.Text = "Custom:";
            this.sendPortCustomRadio.UseVisualStyleBackColor = true;
            this.sendPortCustomRadio.CheckedChanged += new System.EventHandler(this.sendPortCustomRadio_CheckedChanged);
            // 
            // sendPortDefaultRadio
            // 
            this.sendPortDefaultRadio.AutoSize = true;
            this.sendPortDefaultRadio.Location = new System.Drawing.Point(5, 8);
            this.sendPortDefaultRadio.Name = "sendPortDefaultRadio";
            this.sendPortDefaultRadio.Size = new System.Drawing.Size(59, 17);
            this.sendPortDefaultRadio.TabIndex = 0;
            this.sendPortDefaultRadio.TabStop = true;
            this.sendPortDefaultRadio.Text = "Default";
            this.sendPortDefaultRadio.UseVisualStyleBackColor = true;
            // 
            // sslRadioPanel
            // 
            this.sslRadioPanel.Controls.Add(this.sslDisabledRadio);
            this.sslRadioPanel.Controls.Add(this.sslEnabledRadio);
            this.sslRadioPanel.Location = new System.Drawing.Point(92, 58);
            this.sslRadioPanel.Name = "sslRadioPanel";
            this.sslRadioPanel.Size = new System.Drawing.Size(144, 28);
            this.sslRadioPanel.TabIndex = 6;
            // 
            // sslDisabledRadio
            // 
            this.sslDisabledRadio.AutoSize = true;
            this.sslDisabledRadio.Location = new System.Drawing.Point(75, 4);
            this.sslDisabledRadio.Name = "sslDisabledRadio";
            this.sslDisabledRadio.Size = new System.Drawing.Size(66, 17);
            this.sslDisabledRadio.TabIndex = 1;
            this.sslDisabledRadio.TabStop = true;
            this.sslDisabledRadio.Text = "Disabled";
            this.sslDisabledRadio.UseVisualStyleBackColor = true;
            // 
            // sslEnabledRadio
            // 
            this.sslEnabledRadio.AutoSize = true;
            this.sslEnabledRadio.Location = new System.Drawing.Point(5, 4);
            this.sslEnabledRadio.Name = "sslEnabledRadio";
            this.sslEnabledRadio.Size = new System.Drawing.Size(64, 17);
            this.sslEnabledRadio.TabIndex = 0;
            this.sslEnabledRadio.TabStop = true;
            this.sslEnabledRadio.Text = "Enabled";
            this.sslEnabledRadio.UseVisualStyleBackColor = true;
            // 
            // sendEmailTypePanel
            // 
            this.sendEmailTypePanel.Controls.Add(this.sendTypeCombobox);
            this.sendEmailTypePanel.Controls.Add(this.sendTypeLabel);
            this.sendEmailTypePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.sendEmailTypePanel.Location = new System.Drawing.Point(3, 16);
            this.sendEmailTypePanel.Name = "sendEmailTypePanel";
            this.sendEmailTypePanel.Size = new System.Drawing.Size(295, 43);
            this.sendEmailTypePanel.TabIndex = 0;
            // 
            // sendTypeCombobox
            // 
            this.sendTypeCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendTypeCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sendTypeCombobox.FormattingEnabled = true;
            this.sendTypeCombobox.Items.AddRange(new object[] {
            "Do not forward email",
            "Use receiving account",
            "Use separate Gmail account",
            "Use other separate account"});
            this.sendTypeCombobox.Location = new System.Drawing.Point(97, 16);
            this.sendTypeCombobox.Name = "sendTypeCombobox";
            this.sendTypeCombobox.Size = new System.Drawing.Size(185, 21);
            this.sendTypeCombobox.TabIndex = 1;
            this.sendTypeCombobox.SelectedIndexChanged += new System.EventHandler(this.sendTypeCombobox_SelectedIndexChanged);
            // 
            // sendTypeLabel
            // 
            this.sendTypeLabel.AutoSize = true;
            this.sendTypeLabel.Location = new System.Drawing.Point(12, 19);
            this.sendTypeLabel.Name = "sendTypeLabel";
            this.sendTypeLabel.Size = new System.Drawing.Size(58, 13);
            this.sendTypeLabel.TabIndex = 0;
            this.sendTypeLabel.Text = "Email type:";
            this.sendTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.helpButton.Location = new System.Drawing.Point(12, 537);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(75, 23);
            this.helpButton.TabIndex = 1;
            this.helpButton.Text = "&Help";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // lincStartDate
            // 
            this.lincStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.lincStartDate.Location = new System.Drawing.Point(97, 89);
            this.lincStartDate.Name = "lincStartDate";
            this.lincStartDate.Size = new System.Drawing.Size(83, 20);
            this.lincStartDate.TabIndex = 7;
            // 
            // lincStartDateLabel
            // 
            this.lincStartDateLabel.AutoSize = true;
            this.lincStartDateLabel.Location = new System.Drawing.Point(14, 95);
            this.lincStartDateLabel.Name = "lincStartDateLabel";
            this.lincStartDateLabel.Size = new System.Drawing.Size(58, 13);
            this.lincStartDateLabel.TabIndex = 8;
            this.lincStartDateLabel.Text = "Start Date:";
            // 
            // lincEndDateLabel
            // 
            this.lincEndDateLabel.AutoSize = true;
            this.lincEndDateLabel.Location = new System.Drawing.Point(14, 126);
            this.lincEndDateLabel.Name = "lincEndDateLabel";
            this.lincEndDateLabel.Size = new System.Drawing.Size(55, 13);
            this.lincEndDateLabel.TabIndex = 10;
            this.lincEndDateLabel.Text = "End Date:";
            // 
            // lincEndDate
            // 
            this.lincEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.lincEndDate.Location = new System.Drawing.Point(97, 120);
            this.lincEndDate.Name = "lincEndDate";
            this.lincEndDate.Size = new System.Drawing.Size(83, 20);
            this.lincEndDate.TabIndex = 9;
            // 
            // ConfigureEmailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(648, 572);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.splitContainer);
            this.Name = "ConfigureEmailForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Configure Email Account";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigureEmailForm_HelpRequested);
            this.imapFolderPanel.ResumeLayout(false);
            this.imapFolderPanel.PerformLayout();
            this.userInfoPanel.ResumeLayout(false);
            this.userInfoPanel.PerformLayout();
            this.serverPanel.ResumeLayout(false);
            this.serverPanel.PerformLayout();
            this.serverTypePanel.ResumeLayout(false);
            this.serverTypePanel.PerformLayout();
            this.receiveGroupBox.ResumeLayout(false);
            this.lincPanel.ResumeLayout(false);
            this.lincPanel.PerformLayout();
            this.gmailPanel.ResumeLayout(false);
            this.gmailPanel.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.sendGroupBox.ResumeLayout(false);
            this.sendGmailPanel.ResumeLayout(false);
            this.sendGmailPanel.PerformLayout();
            this.sendUserInfoPanel.ResumeLayout(false);
            this.sendUserInfoPanel.PerformLayout();
            this.credentialsPanel.ResumeLayout(false);
            this.credentialsPanel.PerformLayout();
            this.sendServerPanel.ResumeLayout(false);
            this.sendServerPanel.PerformLayout();
            this.sendPortRadioPanel.ResumeLayout(false);
            this.sendPortRadioPanel.PerformLayout();
            this.sslRadioPanel.ResumeLayout(false);
            this.sslRadioPanel.PerformLayout();
            this.sendEmailTypePanel.ResumeLayout(false);
            this.sendEmailTypePanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// List order is set per network in OnLoad, replacing the designer items; index meanings
        /// differ between Iridium and Globalstar.
        /// </summary>
        private ComboBox serverCombobox;
        private RadioButton imapOtherRadioButton;
        private Panel imapFolderPanel;
        private RadioButton imapInboxRadioButton;
        private TextBox imapOtherTextbox;
        private Label imapFolderLabel;
        private Panel userInfoPanel;
        private TextBox emailTextbox;
        private Label passwordLabel;
        private Label emailLabel;
        private TextBox passwordTextbox;
        private Button cancelButton;
        private Button okButton;
        private Panel serverPanel;
        private RadioButton customPortRadioButton;
        /// <summary>
        /// Paired with customPortRadioButton in serverPanel. Its Checked value is saved as the
        /// UseDefaultPort setting for custom IMAP and POP accounts.
        /// </summary>
        private RadioButton defaultPortButton;
        private TextBox portTextbox;
        private Label portLabel;
        private Label imapServerLabel;
        private TextBox serverTextBox;
        private Panel serverTypePanel;
        private Label serverTypeLabel;
        /// <summary>
        /// Read on save for custom IMAP and POP accounts; kept in step with the Gmail and LiNC
        /// show-password checkboxes.
        /// </summary>
        private CheckBox showPasswordCheckbox;
        private Panel gmailPanel;
        /// <summary>
        /// Read on save for Gmail receive accounts, and mirrored with the other two receive
        /// show-password checkboxes.
        /// </summary>
        private CheckBox gmailShowPasswordCheckbox;
        private TextBox gmailAddressTextbox;
        private Label gmailPasswordLabel;
        private Label gmailAddressLabel;
        private TextBox gmailPasswordTextbox;
        private TextBox usernameTextbox;
        private Label usernameLabel;
        private CheckBox useEmailAddressForUsername;
        private GroupBox receiveGroupBox;
        /// <summary>
        /// For Globalstar, Panel2, which holds the sending group box, is collapsed in the
        /// constructor.
        /// </summary>
        private SplitContainer splitContainer;
        private GroupBox sendGroupBox;
        private Panel sendEmailTypePanel;
        /// <summary>
        /// Indices 0 to 3 mean None, ReceiveAccount, Gmail and Custom, both when restoring in
        /// OnLoad and when saving in okButton_Click.
        /// </summary>
        private ComboBox sendTypeCombobox;
        private Label sendTypeLabel;
        private Panel sendServerPanel;
        /// <summary>
        /// Index 0 means a username and password are entered, and index 1 means Windows login
        /// credentials. It is saved as IridiumSendEmailUseDefaultCredentials.
        /// </summary>
        private ComboBox credentialsCombobox;
        private Label credentialsLabel;
        private Label sslLabel;
        private TextBox sendPortCustomTextbox;
        private Label sendPortLabel;
        private Label sendServerLabel;
        private TextBox sendServerTextbox;
        private Panel sendPortRadioPanel;
        private RadioButton sendPortCustomRadio;
        private RadioButton sendPortDefaultRadio;
        private Panel sslRadioPanel;
        private RadioButton sslDisabledRadio;
        private RadioButton sslEnabledRadio;
        private Panel sendUserInfoPanel;
        private CheckBox sendUseEmailAddressForUsername;
        private TextBox sendUsernameTextbox;
        private Label sendUsernameLabel;
        private CheckBox sendShowPasswordCheckbox;
        private TextBox sendEmailTextbox;
        private Label sendPasswordLabel;
        private Label sendEmailLabel;
        private TextBox sendPasswordTextbox;
        private Panel sendGmailPanel;
        private CheckBox sendGmailShowPasswordCheckbox;
        private TextBox sendGmailAddressTextbox;
        private Label sendGmailPasswordLabel;
        private Label sendGmailAddressLabel;
        private TextBox sendGmailPasswordTextbox;
        private Panel credentialsPanel;
        /// <summary>
        /// Sits at almost the same spot as imapServerLabel; the custom IMAP and custom POP branches
        /// make exactly one of the two visible.
        /// </summary>
        private Label pop3ServerLabel;
        /// <summary>
        /// Created with the components container, so Dispose releases it along with the container.
        /// </summary>
        private ToolTip tt;
        private Button helpButton;
        /// <summary>
        /// Shared by LiNC and Zennetia Web; the two sets of labels inside it are swapped to match
        /// the chosen account.
        /// </summary>
        private Panel lincPanel;
        /// <summary>
        /// Read on save for LiNC and Zennetia Web accounts, and mirrored with the other receive
        /// show-password checkboxes.
        /// </summary>
        private CheckBox lincShowPasswordCheckbox;
        private TextBox lincUsernameTextbox;
        private Label lincPasswordLabel;
        private Label lincUsernameLabel;
        private TextBox lincPasswordTextbox;
        private Label zennetiaWebPasswordLabel;
        private Label zennetiaWebUserLabel;
        private Label lincEndDateLabel;
        /// <summary>
        /// Bounded by the constructor to the LiNC date range; okButton_Click requires it to be
        /// later than lincStartDate.
        /// </summary>
        private DateTimePicker lincEndDate;
        private Label lincStartDateLabel;
        /// <summary>
        /// Bounded by the constructor to the LiNC date range. Its Value is saved as ticks only for
        /// LiNC accounts.
        /// </summary>
        private DateTimePicker lincStartDate;
    }
}
