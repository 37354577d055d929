/*
 * Handles the spread-spectrum (SST) side of the main window. It defines a combo box item that
 * sorts units by comment and then CTN, progress step constants, and the handlers that open and
 * close the transfer, unit settings, diagnostic and password recovery windows. The transfer, unit
 * settings and password recovery windows are created on first use and added to notOwnedForms;
 * their FormClosed handlers null the field, so the next request builds a fresh window. The
 * transfer window gets SelectSstFile as a callback, which switches the source to an SST file and
 * may start a conversion through convertButton. The waitingForModalResponse flag stops a second
 * modal dialog from opening while one is already up.
 */
using System;
using System.IO.Ports;
using System.Media;
using System.Net.Mail;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using Newtonsoft.Json;
using Zennetia.Windows;
using Timer = System.Windows.Forms.Timer;
using TextBox = System.Windows.Forms.TextBox;
using ComboBox = System.Windows.Forms.ComboBox;

namespace Zennetia.Tdc
{
	public partial class MainForm: Form
	{
		/// <summary>
		/// Identity is the CTN alone: Equals and GetHashCode use only Ctn. Equals also accepts a
		/// plain string, so an item with Ctn "123" equals "123". ToString returns unitString, which
		/// is the text a ComboBox displays.
		/// </summary>
		private class ComboBoxItem: IComparable
		{
			private string ctn;
			private string decimalId;
			private string comment;
			private string unitString;
			private bool hasMultipleArgosIds;

			public ComboBoxItem(string ctn, string decimalId, string comment, string unitString)
			{
				this.ctn      = ctn;
				this.decimalId = decimalId;
				this.comment  = comment;
				this.unitString = unitString;

				hasMultipleArgosIds = false;
			}

			/// <summary>
			/// Sorts by comment and then by CTN, both ordinal. Comments "A" and "B" put the "A"
			/// item first whatever the CTNs are. Items with the same CTN compare as 0 even when
			/// their comments differ. A null or non-ComboBoxItem argument throws ArgumentException.
			/// </summary>
			public int CompareTo(object obj)
			{
				ComboBoxItem cbItem = obj as ComboBoxItem;
				if (cbItem == null) throw new ArgumentException();  //wrong object given.

				if (Equals(cbItem)) return 0;

				if (comment != cbItem.Comment) return String.CompareOrdinal(comment, cbItem.Comment);
				return String.CompareOrdinal(Ctn, cbItem.Ctn);
			}

			public override string ToString()
			{
				return unitString;
			}

			public override int GetHashCode()
			{
				return Ctn.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				if (obj is string) return Ctn.Equals((string)obj);

				return obj is ComboBoxItem && Ctn.Equals(((ComboBoxItem)obj).Ctn);
			}


			public string Ctn { get { return ctn; } }
			public string DecimalId
			{
				get
				{
					return decimalId;
				}
				set
				{
					// The flag is only ever set, never cleared. Assigning "10" over "10" leaves it
					// false. Assigning "11" over "10" sets it to true, and it stays true even if
					// "10" is assigned again later.
					if (decimalId != value) hasMultipleArgosIds = true;
					decimalId = value;
				}
			}

			public string Comment
			{
				get
				{
					return comment;
				}
				set
				{
					comment = value;
				}
			}


			public bool HasMultipleArgosIds
			{
				get
				{
					return hasMultipleArgosIds;
				}
			}

			public string UnitString
			{
				get
				{
					return unitString;
				}
				set
				{
					unitString = value;
				}
			}
		}

		#region fields

		/// <summary>
		/// Both is Recent | Page (1 | 2 = 3), so it can be tested with HasFlag for either part.
		/// </summary>
		[Flags]
		private enum LiveUplinkDisplayedDataType
		{
			None   = 0,
			Recent = 1,
			Page   = 2,
			Both   = 3,
		}


		/// <summary>
		/// Members can reference later members because C# resolves constant dependencies.
		/// REPORT_NUM_STEPS is 10, DECODE_NUM_STEPS is 100 - 0 - 10 = 90, and REPORT_START is 0 +
		/// 90 = 90. Decoding therefore covers progress 0 to 90 and the report covers 90 to 100.
		/// </summary>
		private enum ProgressConstants
		{
			DATALOG_TOTAL_STEPS    = 100,
			DATALOG_DECODE_START   = 0,
			DATALOG_DECODE_NUM_STEPS = DATALOG_TOTAL_STEPS - DATALOG_DECODE_START - DATALOG_REPORT_NUM_STEPS,
			DATALOG_REPORT_START   = DATALOG_DECODE_START + DATALOG_DECODE_NUM_STEPS,
			DATALOG_REPORT_NUM_STEPS = 10,
		}


		private delegate void UpdateDownloadSuccessfulHandler(string updateString, bool startupFlag);
		private delegate void UpdateDownloadFailedHandler(Exception e);
		private delegate void AlertDownloadSuccessfulHandler(string alertFileText);
		private delegate Process DisplayLinkDelegate(string link);

		#endregion fields


		#region spread-spectrum fields

		private void sstUnitBox_SizeChanged(object sender, EventArgs e)
		{
			// Only rebuilds the text when the current unit has a non-empty comment, because the
			// plain "CTN: x" form is not compacted to the box width.
			if (sstRecordSet != null && Array.IndexOf(AppSettings.AllSpreadSpectrumUnits.Ctns, sstRecordSet.Ctn) is int c && c >= 0 && AppSettings.AllSpreadSpectrumUnits[c].Comment.Length > 0) UpdateSstUnit();
		}

		/// <summary>
		/// Empty text when there is no record set or its CTN is empty. With no comment the text is
		/// "CTN: 123". With a comment, the suffix " (CTN: 123)" is built first. The comment is then
		/// passed to ShellHelper.CompactString together with sstCtnBox and that suffix, and the
		/// suffix is appended afterwards. Only the comment part goes through compacting.
		/// </summary>
		private void UpdateSstUnit()
		{
			string unitName = string.Empty;
			if (sstRecordSet != null && sstRecordSet.Ctn.Length > 0)
			{
				string comment = string.Empty;
				if (Array.IndexOf(AppSettings.AllSpreadSpectrumUnits.Ctns, sstRecordSet.Ctn) is int c && c >= 0) comment = AppSettings.AllSpreadSpectrumUnits[c].Comment;

				if (comment.Length == 0)
				{
					unitName = string.Format(CultureInfo.InvariantCulture, "CTN: {0}", sstRecordSet.Ctn);
				}
				else
				{
					unitName  = string.Format(CultureInfo.InvariantCulture, " (CTN: {0})", sstRecordSet.Ctn);
					unitName  = ShellHelper.CompactString(comment, sstCtnBox, unitName) + unitName;
				}
			}

			sstCtnBox.Text = unitName;
		}

		private void sstSourceTB_SizeChanged(object sender, EventArgs e)
		{
			// Runs only while the source is a file and a path is set. The path is then recompacted
			// to the new text box width.
			if (sourceType == SourceDataType.SstFromFile && SstFile.Length > 0) sstSourceTB.Text = ShellHelper.CompactPath(SstFile, sstSourceTB);
		}

		private void transferChoice_Click(object sender, EventArgs e)
		{
			DisplaySstTransferForm();
		}

		private void downloadSstPictureBox_Click(object sender, EventArgs e)
		{
			DisplaySstTransferForm();
		}

		private void downloadSstLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DisplaySstTransferForm();
		}

		private void transferForm_Closed(object sender, EventArgs e)
		{
			notOwnedForms.Remove(transferForm);
			RemoveOwnedForm(transferForm);

			// Nulling the field lets DisplaySstTransferForm create a new window next time. The
			// session ends with the window, so the configure controls go back to following the
			// download link, undoing any disabling done by OnSstSessionStatusChange.
			transferForm           = null;
			sstActiveFlag          = false;

			configureSstLinkLabel.Enabled  = downloadSstLinkLabel.Enabled;
			configureSstPictureBox.Enabled = downloadSstLinkLabel.Enabled;
		}

		private void DisplaySstTransferForm()
		{
			if (transferForm == null)
			{
				// These callbacks let the transfer window open and close the units window, report
				// session start and stop, and hand a downloaded file back to this form.
				transferForm           = new SstTransferForm(DisplayMySstUnitsForm, CloseMySstUnitsForm, OnSstSessionStatusChange, SelectSstFile);
				transferForm.Icon      = Icon;

				notOwnedForms.Add(transferForm);

				transferForm.FormClosed += transferForm_Closed;
			}

			WindowHelper.ActivateForm(transferForm);
		}

		private void unitSessionSettingsChoice_Click(object sender, EventArgs e)
		{
			DisplayMySstUnitsForm();
		}

		private void configureSstPictureBox_Click(object sender, EventArgs e)
		{
			DisplayMySstUnitsForm();
		}

		private void configureSstLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DisplayMySstUnitsForm();
		}

		private void sstFactoryDiagnosticsLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Diagnostic windows are capped at three using a static count. They are not kept in a
			// field and are tracked only through notOwnedForms.
			if (SstDiagnosticForm.OpenInstancesCount < 3)
			{
				SstDiagnosticForm sd = new SstDiagnosticForm();
				sd.Icon = Icon;

				notOwnedForms.Add(sd);

				sd.FormClosed += sstDiagnosticForm_Closed;

				WindowHelper.ActivateForm(sd);
			}
			else
			{
				MessageBox.Show("You already have the maximum number of diagnostic windows open.", "Zennetia Data Converter - Diagnostic Windows", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void sstFactoryPasswordRecoveryLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (passwordRecoveryForm == null)
			{
				passwordRecoveryForm           = new SstPasswordRecovery();
				passwordRecoveryForm.Icon      = Icon;

				notOwnedForms.Add(passwordRecoveryForm);

				passwordRecoveryForm.FormClosed += passwordRecoveryForm_Closed;
			}

			WindowHelper.ActivateForm(passwordRecoveryForm);
		}

		private void OnSstSessionStatusChange(bool isActive)
		{
			sstActiveFlag = isActive;

			// Configuring is blocked while a transfer session is active, and also whenever the
			// download link itself is disabled.
			configureSstLinkLabel.Enabled  = !isActive && downloadSstLinkLabel.Enabled;
			configureSstPictureBox.Enabled = !isActive && downloadSstLinkLabel.Enabled;
		}

		private void DisplayMySstUnitsForm()
		{
			DisplayMySstUnitsForm(null);
		}

		private void DisplayMySstUnitsForm(SpreadSpectrumUnit unit)
		{
			if (mySstForm == null)
			{
				mySstForm = new MySstUnits();
				mySstForm.Icon = Icon;

				notOwnedForms.Add(mySstForm);

				mySstForm.FormClosed += mySstForm_Closed;
			}

			WindowHelper.ActivateForm(mySstForm);

			// The unit is selected after activation. The parameterless overload passes null and
			// only shows the window.
			if (unit != null) mySstForm.SelectUnit(unit);
		}

		private bool CloseMySstUnitsForm()
		{
			// Close on an open modeless form raises FormClosed synchronously, and mySstForm_Closed
			// then nulls the field. A true result therefore means the window is gone or was never
			// open. If the close is cancelled, the field stays set and the result is false.
			if (mySstForm != null) mySstForm.Close();
			return mySstForm == null;
		}

		private void browseSstFileButton_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.AddExtension = true;
				ofd.DefaultExt   = "tsf";
				ofd.Filter       = "Zennetia Spread-Spectrum Files (*.tsf)|*.tsf|All Files (*.*)|*.*";

				string dirName = string.Empty;

				// Path.GetDirectoryName can throw on malformed paths. The error is swallowed, so
				// the dialog falls back to the download folder and then to the Personal folder.
				try
				{
					if (SstFile.Length > 0 && Directory.Exists(Path.GetDirectoryName(SstFile))) dirName = Path.GetDirectoryName(SstFile);
				}
				catch (ArgumentException) { }
				catch (IOException) { }

				if (dirName.Length > 0)
				{
					ofd.InitialDirectory = dirName;
				}
				else if (Directory.Exists(AppSettings.SstDownloadFolder))
				{
					ofd.InitialDirectory = AppSettings.SstDownloadFolder;
				}
				else
				{
					ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}

				ofd.Multiselect = false;
				ofd.Title       = "Zennetia Data Converter - Select SST File";

				DialogResult result = DialogResult.Cancel;
				// If another modal dialog is already open, this one is skipped and result stays
				// Cancel, so nothing changes.
				if (!waitingForModalResponse)
				{
					waitingForModalResponse = true;
					result = ofd.ShowDialog(this);
					waitingForModalResponse = false;
				}

				if (result == DialogResult.OK)
				{
					SstFile          = ofd.FileName;

					OnSourceChanged(SourceDataType.SstFromFile, false);

					// The text is chosen from sstRecordSet as it stands after OnSourceChanged has
					// run.
					sstResultsBox.Text = sstRecordSet == null ? string.Empty : "Not Started.";
					sstResultsBox.GeneratedFiles = null;
				}
			}
		}

		private void SelectSstFile(SstTransferForm transferWindow, string filename)
		{
			if (BusyConvertingData)
			{
				// The file being picked is already the active source, so the main window is just
				// brought forward. Otherwise a busy warning is shown, unless another modal dialog
				// is open.
				if (SstFile == filename && sourceType == SourceDataType.SstFromFile)
				{
					WindowHelper.ActivateForm(this);
				}
				else if (!waitingForModalResponse)
				{
					waitingForModalResponse = true;
					MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "TDC is in the middle of another data conversion{0}and cannot select the following file at this time:{0}\"{1}\"{0}{0}Please wait until TDC finishes the current data{0}conversion and try again.", Environment.NewLine, Path.GetFileName(filename)), "Zennetia Data Converter - Busy Converting", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					waitingForModalResponse = false;
				}
			}
			else
			{
				bool convertFileNow;

				// A new file, or the same file with no generated output yet, resets the results
				// and leads to a prompt. The same file with existing output converts at once
				// without asking.
				if (SstFile != filename || sstResultsBox.GeneratedFiles.Length == 0)
				{
					SstFile          = filename;
					sstResultsBox.Text = "Not Started.";
					sstResultsBox.GeneratedFiles = null;

					convertFileNow   = false;
				}
				else
				{
					convertFileNow   = true;
				}

				sourceTabControl.SelectedTab = sstTab;
				// Refreshes the display using the sourceType already in place. It is not forced to
				// SstFromFile here.
				OnSourceChanged(sourceType, false);

				// Restore focus to this form
				WindowHelper.ActivateForm(this);

				if (!convertFileNow && !waitingForModalResponse)
				{
					waitingForModalResponse = true;
					convertFileNow = MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "Would you like to convert file:{0}{0}\"{1}\"", Environment.NewLine, Path.GetFileName(filename)), "Zennetia Data Converter - Convert File?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
					waitingForModalResponse = false;
				}

				// PerformClick runs the convert button's Click handler as if the user had clicked
				// it.
				if (convertFileNow) convertButton.PerformClick();
			}
		}

		private void mySstForm_Closed(object sender, EventArgs e)
		{
			notOwnedForms.Remove(mySstForm);

			mySstForm = null;
		}

		private void sstDiagnosticForm_Closed(object sender, EventArgs e)
		{
			// The sender identifies the window, because diagnostic windows have no field of their
			// own.
			if (notOwnedForms.Contains((Form)sender)) notOwnedForms.Remove((Form)sender);
		}

		private void passwordRecoveryForm_Closed(object sender, EventArgs e)
		{
			// Nulling the field makes the next link click create a new recovery window.
			notOwnedForms.Remove(passwordRecoveryForm);

			passwordRecoveryForm = null;
		}

		#endregion spread-spectrum fields
	}
}
