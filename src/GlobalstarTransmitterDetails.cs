/*
 * Shows a transmitter's identifiers in read-only boxes and its name in an editable box, and lists
 * its programming history once UpdateTxDetails receives the full record for the same CTN. The
 * constructor fills the boxes from a summary. UpdateTxDetails filters the jobs, keeps them in
 * programmingInfo and fills the list in the same order, so a selected row's index is also an index
 * into that array. Double-clicking a row loads that job into a TppSession, asks where to save it,
 * writes the parameters as a TPF file and opens that file. TransmitterName hands the possibly
 * edited name back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

using Zennetia.Utils;
using Zennetia.Tpp;

namespace Zennetia.Tdc {
	/// <summary>
	/// A synced Globalstar transmitter's CTN, ESN, VHF, model and name, and its programming
	/// history; double-clicking a job saves its parameters as a TPF and opens it. The Globalstar
	/// twin of IridiumTransmitterDetails.
	/// </summary>
	public class GlobalstarTransmitterDetails : Form {
		bool showFactoryModelTpfs;
		/// <summary>
		/// Starts empty, so a double-click before any update finds no row in range.
		/// </summary>
		GlobalstarDataManager.GlobalstarProgrammingInfo[] programmingInfo = new GlobalstarDataManager.GlobalstarProgrammingInfo[0];

		public GlobalstarTransmitterDetails(GlobalstarDataManager.GlobalstarTxSummary t, string name, bool showFactoryModelTpfs) {
			InitializeComponent();
			ctnTB.Text = t.Ctn;
			esnTB.Text = t.Esn;
			vhfTB.Text = t.Vhf;
			nameTB.Text = name;
			this.showFactoryModelTpfs = showFactoryModelTpfs;
		}

		/// <summary>
		/// Receives a GlobalstarTransmitter; updates for another CTN are ignored. Factory-model
		/// jobs are listed only for a factory user, except the newest job.
		/// </summary>
		public void UpdateTxDetails(object obj) {
			var t = obj as GlobalstarDataManager.GlobalstarTransmitter;
			if (t == null || ctnTB.Text != t.Ctn)
				return;
			// The model shown is the newest job's model; with no jobs, the box keeps its earlier
			// text.
			if (t.ProgrammingInfo.Length > 0)
				modelTB.Text = t.ProgrammingInfo[t.ProgrammingInfo.Length - 1].Model;
			var programmingList = new List<GlobalstarDataManager.GlobalstarProgrammingInfo>();
			using (var tppSession = new TppSession()) {
				for (var i = 0; i < t.ProgrammingInfo.Length; i++) {
					// For example, with three jobs that all have factory models and a non-factory
					// user, only the third and newest job is listed.
					if (this.showFactoryModelTpfs || i == t.ProgrammingInfo.Length - 1 || !tppSession.IsFactoryModel(t.ProgrammingInfo[i].Model))
						programmingList.Add(t.ProgrammingInfo[i]);
				}
			}
			this.programmingInfo = programmingList.ToArray();
			globalstarTpfLV.Items.Clear();
			foreach (var p in this.programmingInfo)
				globalstarTpfLV.Items.Add(new ListViewItem(new[] { DataFormat.FormatTimeString(p.ParameterTimestamp), p.Ctn, p.Model, p.Vhf }));
		}

		public string TransmitterName {
			get { return nameTB.Text; }
		}

		void globalstarTpfLV_DoubleClick(object sender, EventArgs e) {
			// Goes on only when exactly one row is selected and its index lies inside
			// programmingInfo.
			if (globalstarTpfLV.SelectedIndices.Count != 1 || globalstarTpfLV.SelectedIndices[0] >= programmingInfo.Length)
				return;
			var p = programmingInfo[globalstarTpfLV.SelectedIndices[0]];
			using (var tppSession = new TppSession())
				if (tppSession.LoadGlobalstarInfo(p.Model, p.Ctn, p.Esn, p.GlobalstarFirmwareVersion, p.GpsFirmwareVersion, p.FirmwareVersion, p.ProtocolVersion, p.ParameterBytesBase64, p.FactoryParameterBytesBase64))
					using (var saveTpfFileDialog = new SaveFileDialog()) {
						saveTpfFileDialog.AddExtension = true;
						saveTpfFileDialog.OverwritePrompt = true;
						saveTpfFileDialog.DefaultExt = ".tpf";
						saveTpfFileDialog.InitialDirectory = AppSettings.TpfSourceDir;
						saveTpfFileDialog.Filter = "TPF Files (*.tpf)|*.tpf";
						saveTpfFileDialog.Title = "Save TPF File";
						saveTpfFileDialog.RestoreDirectory = true;
						// The suggested name is the CTN, a space, and the job's time formatted as
						// yyyyMMdd_HHmmss in the invariant culture.
						saveTpfFileDialog.FileName = p.Ctn + " " + UnixTime.ConvertUnixTimeEx(p.ParameterTimestamp).ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".tpf";
						// The file is opened only when the user confirms the dialog and the
						// session reports that the write succeeded.
						if (saveTpfFileDialog.ShowDialog() == DialogResult.OK && tppSession.WriteParameters(saveTpfFileDialog.FileName))
							Process.Start(saveTpfFileDialog.FileName);
					}
		}

		#region Windows Form Designer generated code

		void InitializeComponent() {
			this.ctnTB = new TextBox();
			this.esnTB = new TextBox();
			this.vhfTB = new TextBox();
			this.modelTB = new TextBox();
			this.nameTB = new TextBox();
			this.globalstarTpfLV = new ListView();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			AddField("CTN:", this.ctnTB, 12, 12);
			AddField("ESN:", this.esnTB, 149, 12);
			AddField("VHF:", this.vhfTB, 12, 47);
			AddField("Model:", this.modelTB, 149, 47);
			AddField("Name:", this.nameTB, 12, 82);
			this.nameTB.ReadOnly = false;
			this.nameTB.TabStop = true;
			this.nameTB.MaxLength = 230;
			this.nameTB.Size = new System.Drawing.Size(447, 20);
			this.nameTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// 
			// globalstarTpfLV
			// 
			this.globalstarTpfLV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.globalstarTpfLV.Columns.Add("TPP Programming Time", 140);
			this.globalstarTpfLV.Columns.Add("CTN", 70);
			this.globalstarTpfLV.Columns.Add("Model", 100);
			this.globalstarTpfLV.Columns.Add("VHF Freq", 70);
			this.globalstarTpfLV.FullRowSelect = true;
			this.globalstarTpfLV.HideSelection = false;
			this.globalstarTpfLV.MultiSelect = false;
			this.globalstarTpfLV.Location = new System.Drawing.Point(15, 129);
			this.globalstarTpfLV.Name = "globalstarTpfLV";
			this.globalstarTpfLV.Size = new System.Drawing.Size(488, 106);
			this.globalstarTpfLV.View = View.Details;
			this.globalstarTpfLV.DoubleClick += new EventHandler(this.globalstarTpfLV_DoubleClick);
			// 
			// okButton, cancelButton
			// 
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Location = new System.Drawing.Point(347, 254);
			this.okButton.Text = "OK";
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Location = new System.Drawing.Point(428, 254);
			this.cancelButton.Text = "Cancel";
			// 
			// GlobalstarTransmitterDetails
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(515, 289);
			this.Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(15, 113), Text = "Programming History:" });
			this.Controls.Add(this.globalstarTpfLV);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GlobalstarTransmitterDetails";
			this.Text = "Transmitter Details";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// A read-only text box with its label in front.
		/// </summary>
		void AddField(string label, TextBox textBox, int x, int y) {
			this.Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(x, y + 3), Text = label });
			// The control name is taken from the label, so "CTN:" gives "ctnTB".
			textBox.Name = label.ToLowerInvariant().TrimEnd(':') + "TB";
			textBox.Location = new System.Drawing.Point(x + 44, y);
			// Boxes in the left column, at x 12, are 64 wide and the others are 114; nameTB is
			// widened after this call.
			textBox.Size = new System.Drawing.Size(x == 12 ? 64 : 114, 20);
			textBox.ReadOnly = true;
			textBox.TabStop = false;
			this.Controls.Add(textBox);
		}

		private TextBox ctnTB;
		private TextBox esnTB;
		private TextBox vhfTB;
		private TextBox modelTB;
		private TextBox nameTB;
		private ListView globalstarTpfLV;
		private Button okButton;
		private Button cancelButton;
		#endregion
	}
}
