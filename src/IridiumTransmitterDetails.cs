/*
 * Shows an Iridium transmitter's CTN, IMEI, VHF and editable name, plus its programming history.
 * The caller builds the form from a summary, then passes a full transmitter record to
 * UpdateTxDetails, which fills programmingInfo and the list in the same order. Double-clicking a
 * row loads that entry into a TppSession and offers to save it as a TPF file. The edited name is
 * read back through TransmitterName.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using Zennetia.Utils;
using Zennetia.Tpp;

namespace Zennetia.Tdc {
	public class IridiumTransmitterDetails : Form {
		#region Constructor

		/// <summary>
		/// When false, UpdateTxDetails drops history entries that the TppSession reports as factory
		/// models, except the newest entry.
		/// </summary>
		bool showFactoryModelTpfs;
		/// <summary>
		/// Backs the history list row for row, so a selected row index maps straight into it; it is
		/// empty until UpdateTxDetails runs.
		/// </summary>
		IridiumDataManager.IridiumProgrammingInfo[] programmingInfo;

		public IridiumTransmitterDetails(IridiumDataManager.IridiumTxSummary t, string name, bool showFactoryModelTpfs) {
			InitializeComponent();
			ctnTB.Text = t.Ctn;
			imeiTB.Text = t.Imei.ToString(CultureInfo.InvariantCulture);
			vhfTB.Text = t.Vhf;
			nameTB.Text = name;
			modelTB.Text = string.Empty;
			this.programmingInfo = new IridiumDataManager.IridiumProgrammingInfo[0];
			this.showFactoryModelTpfs = showFactoryModelTpfs;
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Maps the stored source code to a list label; for example, 1 gives "Iridium Link" and 7
		/// gives "Unknown (#7)".
		/// </summary>
		static string ProgrammingSourceToString(byte programmingSource) {
			switch (programmingSource) {
			case 0: return "TSC Cable";
			case 1: return "Iridium Link";
			default: return ("Unknown (#" + programmingSource + ")");
			}
		}

		#endregion

		/// <summary>
		/// Ignores anything that is not an IridiumTransmitter, or a transmitter whose CTN differs
		/// from the one shown, leaving the form unchanged.
		/// </summary>
		public void UpdateTxDetails(object obj) {
			var t = obj as IridiumDataManager.IridiumTransmitter;
			if (t != null) {
				if (ctnTB.Text == t.Ctn) {
					// The last history entry is treated as the current one, so its model fills the
					// Model box.
					if (t.ProgrammingInfo.Length > 0)
						modelTB.Text = t.ProgrammingInfo[t.ProgrammingInfo.Length - 1].Model;
					if (this.showFactoryModelTpfs)
						this.programmingInfo = t.ProgrammingInfo;
					else {
						var programmingList = new List<IridiumDataManager.IridiumProgrammingInfo>();
						using (var tppSession = new TppSession()) {
							// Stops one short of the end, so the newest entry is kept below even
							// if it is a factory model; with three entries where only the first is
							// factory, entries 2 and 3 remain.
							for (var i = 0; i < t.ProgrammingInfo.Length - 1; i++) {
								if (!tppSession.IsFactoryModel(t.ProgrammingInfo[i].Model)) {
									programmingList.Add(t.ProgrammingInfo[i]);
								}
							}
						}
						if (t.ProgrammingInfo.Length > 0) {
							programmingList.Add(t.ProgrammingInfo[t.ProgrammingInfo.Length - 1]);
						}
						this.programmingInfo = programmingList.ToArray();
					}
					// Rows are rebuilt in programmingInfo order, which the double-click handler
					// relies on.
					iridiumTpfLV.Items.Clear();
					for (var i = 0; i < this.programmingInfo.Length; i++) {
						iridiumTpfLV.Items.Add(new ListViewItem(new[] {
							DataFormat.FormatTimeString(this.programmingInfo[i].ParameterTimestamp),
							ProgrammingSourceToString(this.programmingInfo[i].ProgrammingSource),
							this.programmingInfo[i].Ctn,
							this.programmingInfo[i].Model,
							this.programmingInfo[i].Vhf
						}));
					}
				}
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Lets the form narrow until the right-anchored name box reaches the IMEI box's right
			// edge; at the designed sizes that is 503 − 308 = 195 pixels.
			MinimumSize = new Size(Width - (nameTB.Right - imeiTB.Right), Height);
		}

		public string TransmitterName {
			get { return nameTB.Text; }
		}

		void iridiumTpfLV_DoubleClick(object sender, EventArgs e) {
			// Acts only on a single selected row whose index lies inside programmingInfo.
			if ((iridiumTpfLV != null) && (iridiumTpfLV.SelectedIndices.Count == 1) && (iridiumTpfLV.SelectedIndices[0] >= 0) && (iridiumTpfLV.SelectedIndices[0] < programmingInfo.Length)) {
				// Saving happens only if LoadIridiumInfo accepts the entry; the session stays open
				// through the dialog because WriteParameters writes what was loaded.
				using (var tppSession = new TppSession())
					if (tppSession.LoadIridiumInfo(programmingInfo[iridiumTpfLV.SelectedIndices[0]].Model, programmingInfo[iridiumTpfLV.SelectedIndices[0]].Ctn, programmingInfo[iridiumTpfLV.SelectedIndices[0]].Imei, programmingInfo[iridiumTpfLV.SelectedIndices[0]].IridiumFirmwareVersion, programmingInfo[iridiumTpfLV.SelectedIndices[0]].GpsFirmwareVersion, programmingInfo[iridiumTpfLV.SelectedIndices[0]].FirmwareVersion, programmingInfo[iridiumTpfLV.SelectedIndices[0]].ProtocolVersion, programmingInfo[iridiumTpfLV.SelectedIndices[0]].ParameterBytesBase64, programmingInfo[iridiumTpfLV.SelectedIndices[0]].FactoryParameterBytesBase64))
						using (var openTpfFileDialog = new SaveFileDialog()) {
							openTpfFileDialog.AddExtension = true;
							openTpfFileDialog.DereferenceLinks = true;
							openTpfFileDialog.OverwritePrompt = true;
							openTpfFileDialog.DefaultExt = ".tpf";
							openTpfFileDialog.InitialDirectory = AppSettings.TpfSourceDir;
							openTpfFileDialog.Filter = "TPF Files (*.tpf)|*.tpf";
							openTpfFileDialog.Title = "Save TPF File";
							openTpfFileDialog.RestoreDirectory = true;
							// The suggested name is the CTN, a space, and the parameter timestamp
							// formatted as yyyyMMdd_HHmmss.
							openTpfFileDialog.FileName = (programmingInfo[iridiumTpfLV.SelectedIndices[0]].Ctn + " " + UnixTime.ConvertUnixTimeEx(programmingInfo[iridiumTpfLV.SelectedIndices[0]].ParameterTimestamp).ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".tpf");
							// After a successful write, the saved file is opened with its
							// associated program.
							if ((openTpfFileDialog.ShowDialog() == DialogResult.OK) && (openTpfFileDialog.FileNames.Length == 1) && tppSession.WriteParameters(openTpfFileDialog.FileName))
								Process.Start(openTpfFileDialog.FileName);
						}
			}
		}

		void IridiumTransmitterDetails_HelpRequested(object sender, HelpEventArgs hlpevent) {
			ShowHelp();
			// Marking the event handled stops the request from reaching parent controls.
			hlpevent.Handled = true;
		}

		void helpButton_Click(object sender, EventArgs e) {
			ShowHelp();
		}

		void ShowHelp() {
			System.Windows.Forms.Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
			// Opens the help file at its contents first, then goes to this window's topic.
			System.Windows.Forms.Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Iridium Transmitter Details.htm");
		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent() {
			this.ctnLabel = new System.Windows.Forms.Label();
			this.ctnTB = new System.Windows.Forms.TextBox();
			this.imeiTB = new System.Windows.Forms.TextBox();
			this.imeiLabel = new System.Windows.Forms.Label();
			this.nameTB = new System.Windows.Forms.TextBox();
			this.nameLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.vhfLabel = new System.Windows.Forms.Label();
			this.vhfTB = new System.Windows.Forms.TextBox();
			this.modelTB = new System.Windows.Forms.TextBox();
			this.modelLabel = new System.Windows.Forms.Label();
			this.iridiumTpfLV = new System.Windows.Forms.ListView();
			this.iridiumParameterTimeColumn = new System.Windows.Forms.ColumnHeader();
			this.iridiumProgrammingSourceColumn = new System.Windows.Forms.ColumnHeader();
			this.iridiumCtnColumn = new System.Windows.Forms.ColumnHeader();
			this.iridiumModelColumn = new System.Windows.Forms.ColumnHeader();
			this.iridiumVhfColumn = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.helpButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ctnLabel
			// 
			this.ctnLabel.AutoSize = true;
			this.ctnLabel.Location = new System.Drawing.Point(12, 15);
			this.ctnLabel.Name = "ctnLabel";
			this.ctnLabel.Size = new System.Drawing.Size(32, 13);
			this.ctnLabel.TabIndex = 0;
			this.ctnLabel.Text = "CTN:";
			// 
			// ctnTB
			// 
			this.ctnTB.Location = new System.Drawing.Point(56, 12);
			this.ctnTB.Name = "ctnTB";
			this.ctnTB.ReadOnly = true;
			this.ctnTB.Size = new System.Drawing.Size(64, 20);
			this.ctnTB.TabIndex = 1;
			this.ctnTB.TabStop = false;
			this.ctnTB.Text = "888888W";
			// 
			// imeiTB
			// 
			this.imeiTB.Location = new System.Drawing.Point(194, 12);
			this.imeiTB.Name = "imeiTB";
			this.imeiTB.ReadOnly = true;
			this.imeiTB.Size = new System.Drawing.Size(114, 20);
			this.imeiTB.TabIndex = 3;
			this.imeiTB.TabStop = false;
			this.imeiTB.Text = "123456789012345";
			// 
			// imeiLabel
			// 
			this.imeiLabel.AutoSize = true;
			this.imeiLabel.Location = new System.Drawing.Point(149, 15);
			this.imeiLabel.Name = "imeiLabel";
			this.imeiLabel.Size = new System.Drawing.Size(32, 13);
			this.imeiLabel.TabIndex = 2;
			this.imeiLabel.Text = "IMEI:";
			// 
			// nameTB
			// 
			this.nameTB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
            | System.Windows.Forms.AnchorStyles.Right)));
			this.nameTB.Location = new System.Drawing.Point(56, 82);
			this.nameTB.MaxLength = 230;
			this.nameTB.Name = "nameTB";
			this.nameTB.Size = new System.Drawing.Size(447, 20);
			this.nameTB.TabIndex = 5;
			// 
			// nameLabel
			// 
			this.nameLabel.AutoSize = true;
			this.nameLabel.Location = new System.Drawing.Point(12, 85);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(38, 13);
			this.nameLabel.TabIndex = 4;
			this.nameLabel.Text = "Name:";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(347, 254);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(428, 254);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// vhfLabel
			// 
			this.vhfLabel.AutoSize = true;
			this.vhfLabel.Location = new System.Drawing.Point(12, 50);
			this.vhfLabel.Name = "vhfLabel";
			this.vhfLabel.Size = new System.Drawing.Size(31, 13);
			this.vhfLabel.TabIndex = 8;
			this.vhfLabel.Text = "VHF:";
			// 
			// vhfTB
			// 
			this.vhfTB.Location = new System.Drawing.Point(56, 47);
			this.vhfTB.Name = "vhfTB";
			this.vhfTB.ReadOnly = true;
			this.vhfTB.Size = new System.Drawing.Size(64, 20);
			this.vhfTB.TabIndex = 9;
			this.vhfTB.TabStop = false;
			this.vhfTB.Text = "230.00000";
			// 
			// modelTB
			// 
			this.modelTB.Location = new System.Drawing.Point(194, 47);
			this.modelTB.Name = "modelTB";
			this.modelTB.ReadOnly = true;
			this.modelTB.Size = new System.Drawing.Size(114, 20);
			this.modelTB.TabIndex = 11;
			this.modelTB.TabStop = false;
			this.modelTB.Text = "TGW-4670-4";
			// 
			// modelLabel
			// 
			this.modelLabel.AutoSize = true;
			this.modelLabel.Location = new System.Drawing.Point(149, 50);
			this.modelLabel.Name = "modelLabel";
			this.modelLabel.Size = new System.Drawing.Size(39, 13);
			this.modelLabel.TabIndex = 10;
			this.modelLabel.Text = "Model:";
			// 
			// iridiumTpfLV
			// 
			this.iridiumTpfLV.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.iridiumTpfLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.iridiumParameterTimeColumn,
            this.iridiumProgrammingSourceColumn,
            this.iridiumCtnColumn,
            this.iridiumModelColumn,
            this.iridiumVhfColumn});
			this.iridiumTpfLV.FullRowSelect = true;
			this.iridiumTpfLV.HideSelection = false;
			this.iridiumTpfLV.Location = new System.Drawing.Point(15, 129);
			this.iridiumTpfLV.MultiSelect = false;
			this.iridiumTpfLV.Name = "iridiumTpfLV";
			this.iridiumTpfLV.Size = new System.Drawing.Size(488, 106);
			this.iridiumTpfLV.TabIndex = 12;
			this.iridiumTpfLV.UseCompatibleStateImageBehavior = false;
			this.iridiumTpfLV.View = System.Windows.Forms.View.Details;
			this.iridiumTpfLV.DoubleClick += new System.EventHandler(this.iridiumTpfLV_DoubleClick);
			// 
			// iridiumParameterTimeColumn
			// 
			this.iridiumParameterTimeColumn.Text = "TPP Programming Time";
			this.iridiumParameterTimeColumn.Width = 140;
			// 
			// iridiumProgrammingSourceColumn
			// 
			this.iridiumProgrammingSourceColumn.Text = "Method";
			this.iridiumProgrammingSourceColumn.Width = 80;
			// 
			// iridiumCtnColumn
			// 
			this.iridiumCtnColumn.Text = "CTN";
			this.iridiumCtnColumn.Width = 70;
			// 
			// iridiumModelColumn
			// 
			this.iridiumModelColumn.Text = "Model";
			this.iridiumModelColumn.Width = 100;
			// 
			// iridiumVhfColumn
			// 
			this.iridiumVhfColumn.Text = "VHF Freq";
			this.iridiumVhfColumn.Width = 70;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 113);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(106, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "Programming History:";
			// 
			// helpButton
			// 
			this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.helpButton.Location = new System.Drawing.Point(15, 254);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(75, 23);
			this.helpButton.TabIndex = 14;
			this.helpButton.Text = "&Help";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// IridiumTransmitterDetails
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(515, 289);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.iridiumTpfLV);
			this.Controls.Add(this.modelTB);
			this.Controls.Add(this.modelLabel);
			this.Controls.Add(this.vhfTB);
			this.Controls.Add(this.vhfLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.nameTB);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.imeiTB);
			this.Controls.Add(this.imeiLabel);
			this.Controls.Add(this.ctnTB);
			this.Controls.Add(this.ctnLabel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IridiumTransmitterDetails";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Transmitter Details";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.IridiumTransmitterDetails_HelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label ctnLabel;
		private System.Windows.Forms.TextBox ctnTB;
		private System.Windows.Forms.TextBox imeiTB;
		private System.Windows.Forms.Label imeiLabel;
		private System.Windows.Forms.TextBox nameTB;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label vhfLabel;
		private System.Windows.Forms.TextBox vhfTB;
		private System.Windows.Forms.TextBox modelTB;
		private System.Windows.Forms.Label modelLabel;
		private System.Windows.Forms.ListView iridiumTpfLV;
		private System.Windows.Forms.ColumnHeader iridiumParameterTimeColumn;
		private System.Windows.Forms.ColumnHeader iridiumProgrammingSourceColumn;
		private System.Windows.Forms.ColumnHeader iridiumCtnColumn;
		private System.Windows.Forms.ColumnHeader iridiumModelColumn;
		private System.Windows.Forms.ColumnHeader iridiumVhfColumn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button helpButton;
		#endregion
	}
}
