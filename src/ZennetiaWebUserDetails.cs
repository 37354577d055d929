/*
 * Shows a dialog that edits copies of the given accounts, so the caller's array is untouched until
 * AllUsers is read after OK. Selecting an account in the list runs UpdateFields, which loads it
 * into the text boxes and the interval box. Each edit then runs FieldChanged, which writes it back
 * into the selected copy.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Zennetia.Tdc {
	/// <summary>
	/// The ZennetiaWeb accounts dialog of the Recon and IridiumNew tabs: edits the accounts (user,
	/// password, auto-sync interval in seconds) and picks the active one, the account selected in
	/// the list when OK is pressed ("" when none is).
	/// </summary>
	public class ZennetiaWebUserDetails : Form {
		bool loading;

		public ZennetiaWebUserDetails(ZennetiaWebUserXml[] users, string activeUser, bool showPassword, string title) {
			InitializeComponent();
			Text = title;
			foreach (ZennetiaWebUserXml user in users)
				usersLB.Items.Add(new ZennetiaWebUserXml { User = user.User, Password = user.Password, AutoSyncInterval = user.AutoSyncInterval });
			// FindIndex gives -1 when activeUser matches no account, which leaves nothing
			// selected; UpdateFields is then called anyway, because no selection change fires.
			usersLB.SelectedIndex = users.ToList().FindIndex(u => u.User == activeUser);
			showPasswordCB.Checked = showPassword;
			UpdateFields();
		}

		public string ActiveUser {
			get { return usersLB.SelectedItem == null ? string.Empty : ((ZennetiaWebUserXml)usersLB.SelectedItem).User; }
		}

		public ZennetiaWebUserXml[] AllUsers {
			// An account left with an empty user name, such as one added but never named, is
			// dropped.
			get { return usersLB.Items.Cast<ZennetiaWebUserXml>().Where(u => u.User.Length > 0).ToArray(); }
		}

		public bool ShowPassword {
			get { return showPasswordCB.Checked; }
		}

		void UpdateFields() {
			var user = usersLB.SelectedItem as ZennetiaWebUserXml;
			// Setting the boxes raises FieldChanged, which would otherwise write the previous
			// account's password into this one.
			loading = true;
			userTB.Text = user == null ? string.Empty : user.User;
			passwordTB.Text = user == null ? string.Empty : user.Password;
			// Value outside 60 to 86400 throws, so a stored 30 shows as 60.
			intervalUD.Value = user == null ? 300 : Math.Max(intervalUD.Minimum, Math.Min(intervalUD.Maximum, user.AutoSyncInterval));
			userTB.Enabled = passwordTB.Enabled = intervalUD.Enabled = removeButton.Enabled = user != null;
			passwordTB.UseSystemPasswordChar = !showPasswordCB.Checked;
			loading = false;
		}

		void FieldChanged(object sender, EventArgs e) {
			var user = usersLB.SelectedItem as ZennetiaWebUserXml;
			if (loading || user == null)
				return;
			user.User = userTB.Text.Trim();
			user.Password = passwordTB.Text;
			user.AutoSyncInterval = (int)intervalUD.Value;
			// Storing the item again makes the list redraw its changed name.
			usersLB.Items[usersLB.SelectedIndex] = user;
		}

		void addButton_Click(object sender, EventArgs e) {
			usersLB.SelectedIndex = usersLB.Items.Add(new ZennetiaWebUserXml { User = string.Empty, Password = string.Empty, AutoSyncInterval = 300 });
			userTB.Focus();
		}

		void removeButton_Click(object sender, EventArgs e) {
			if (usersLB.SelectedIndex >= 0)
				usersLB.Items.RemoveAt(usersLB.SelectedIndex);
			// With the selection removed, this clears and disables the fields.
			UpdateFields();
		}

		#region Windows Form Designer generated code

		void InitializeComponent() {
			this.usersLB = new ListBox();
			this.userTB = new TextBox();
			this.passwordTB = new TextBox();
			this.intervalUD = new NumericUpDown();
			this.showPasswordCB = new CheckBox();
			this.addButton = new Button();
			this.removeButton = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// usersLB
			// 
			this.usersLB.FormattingEnabled = true;
			this.usersLB.Format += (s, e) => e.Value = ((ZennetiaWebUserXml)e.ListItem).User;
			this.usersLB.Location = new System.Drawing.Point(12, 12);
			this.usersLB.Name = "usersLB";
			this.usersLB.Size = new System.Drawing.Size(160, 134);
			this.usersLB.SelectedIndexChanged += (s, e) => UpdateFields();
			// 
			// userTB, passwordTB, intervalUD
			// 
			this.Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(184, 15), Text = "User:" });
			this.userTB.Location = new System.Drawing.Point(290, 12);
			this.userTB.Name = "userTB";
			this.userTB.Size = new System.Drawing.Size(160, 20);
			this.userTB.TextChanged += new EventHandler(this.FieldChanged);
			this.Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(184, 41), Text = "Password:" });
			this.passwordTB.Location = new System.Drawing.Point(290, 38);
			this.passwordTB.Name = "passwordTB";
			this.passwordTB.Size = new System.Drawing.Size(160, 20);
			this.passwordTB.TextChanged += new EventHandler(this.FieldChanged);
			this.Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(184, 67), Text = "Auto sync (s):" });
			this.intervalUD.Location = new System.Drawing.Point(290, 64);
			this.intervalUD.Minimum = 60;
			this.intervalUD.Maximum = 86400;
			this.intervalUD.Name = "intervalUD";
			this.intervalUD.Size = new System.Drawing.Size(80, 20);
			this.intervalUD.ValueChanged += new EventHandler(this.FieldChanged);
			// 
			// showPasswordCB
			// 
			this.showPasswordCB.AutoSize = true;
			this.showPasswordCB.Location = new System.Drawing.Point(290, 90);
			this.showPasswordCB.Name = "showPasswordCB";
			this.showPasswordCB.Text = "Show password";
			this.showPasswordCB.CheckedChanged += (s, e) => passwordTB.UseSystemPasswordChar = !showPasswordCB.Checked;
			// 
			// addButton, removeButton, okButton, cancelButton
			// 
			this.addButton.Name = "addButton";
			this.addButton.Location = new System.Drawing.Point(12, 152);
			this.addButton.Text = "&Add";
			this.addButton.Click += new EventHandler(this.addButton_Click);
			this.removeButton.Name = "removeButton";
			this.removeButton.Location = new System.Drawing.Point(97, 152);
			this.removeButton.Text = "&Remove";
			this.removeButton.Click += new EventHandler(this.removeButton_Click);
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Location = new System.Drawing.Point(294, 152);
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Location = new System.Drawing.Point(375, 152);
			this.cancelButton.Text = "Cancel";
			// 
			// ZennetiaWebUserDetails
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(462, 187);
			this.Controls.AddRange(new Control[] { this.usersLB, this.userTB, this.passwordTB, this.intervalUD, this.showPasswordCB, this.addButton, this.removeButton, this.okButton, this.cancelButton });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ZennetiaWebUserDetails";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private ListBox usersLB;
		private TextBox userTB;
		private TextBox passwordTB;
		private NumericUpDown intervalUD;
		private CheckBox showPasswordCB;
		private Button addButton;
		private Button removeButton;
		private Button okButton;
		private Button cancelButton;
		#endregion
	}
}
