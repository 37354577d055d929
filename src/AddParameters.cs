/*
 * Runs as a modal dialog whose work begins in Shown. Search reads every .tpf file of DirToSearch
 * through one TppSession and turns each matching unit into detached PttParameters. It then orders
 * them so a CTN's newest parameters come last, drops known ones and lists the rest checked. Accept
 * takes the checked rows in that order and either returns them as found or stores each through
 * Store, where the newest parameters of a CTN or ID decide which transmitter stays active. With
 * AutoAdd set, Shown calls Accept right after Search, so the dialog closes without input. Browse
 * changes the folder, saves it and searches again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Zennetia.Tpp;
using Zennetia.Utils;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Searches a folder for parameter files (.tpf) and offers the transmitters they program, of
    /// one CTN or of any, to be added to AppSettings.AllPttParameters. With AutoAdd the found
    /// parameters are taken without asking; with FindParametersOnly they are only returned, as
    /// parameters no collection keeps. TargetParameters holds what was added or found.
    /// </summary>
    public class AddParameters : Form
    {
        /// <summary>
        /// Fixed at construction; it picks the search branch, the ID column header and the type
        /// given to each stored transmitter.
        /// </summary>
        private readonly TxParametersType type;
        /// <summary>
        /// Trimmed and never null; empty means units of every CTN are offered.
        /// </summary>
        private readonly string ctn;
        /// <summary>
        /// Starts empty so TargetParameters is never null, also after Cancel; only Accept replaces
        /// it.
        /// </summary>
        private PttParameters[] targetParameters = new PttParameters[0];

        private Label folderLabel;
        private TextBox folderTextBox;
        private Button browseButton;
        private ListView parametersView;
        private ColumnHeader ctnColumn;
        private ColumnHeader idColumn;
        private ColumnHeader modelColumn;
        private ColumnHeader fileColumn;
        private Label statusLabel;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// A null or empty ctn finds the parameters of every CTN.
        /// </summary>
        public AddParameters(TxParametersType type, string ctn)
        {
            this.type = type;
            // A null ctn becomes empty and surrounding spaces are dropped, so " 123 " matches
            // units whose CTN is exactly "123".
            this.ctn = (ctn ?? string.Empty).Trim();
            InitializeComponent();
            // These defaults are set after InitializeComponent and may be changed by the caller
            // before the dialog is shown, since nothing reads them until Load and Shown.
            DirToSearch = AppSettings.TpfSourceDir;
            AutoAdd = AutoAddMode.Off;
            SkipParameters = new PttParameters[0];
        }

        /// <summary>
        /// The folder searched for parameter files; AppSettings.TpfSourceDir unless set.
        /// </summary>
        public string DirToSearch { get; set; }

        /// <summary>
        /// Off lets the user choose; PreferredFilesOnly takes only the newest parameters of each
        /// CTN, AllFiles all of them, without asking.
        /// </summary>
        public AutoAddMode AutoAdd { get; set; }

        /// <summary>
        /// True returns the found parameters without adding them to the settings.
        /// </summary>
        public bool FindParametersOnly { get; set; }

        /// <summary>
        /// Parameters already known: their parameter files are not offered again.
        /// </summary>
        public PttParameters[] SkipParameters { get; set; }

        /// <summary>
        /// The parameters added, or found with FindParametersOnly; empty when none.
        /// </summary>
        public PttParameters[] TargetParameters
        {
            get { return targetParameters; }
        }

        private bool IsKnown(PttParameters found)
        {
            // Two tests. The first catches a file already in SkipParameters, compared by TpfName
            // ignoring case, passing over a null array and null entries. The second, only when
            // results are to be stored, catches a transmitter of this type, CTN and file already
            // in the settings. FindParametersOnly skips the second test because nothing will be
            // stored.
            return (SkipParameters ?? new PttParameters[0]).Any(p => p != null && string.Equals(p.TpfName, found.TpfName, StringComparison.OrdinalIgnoreCase)) ||
                (!FindParametersOnly && AppSettings.AllPttParameters.Retrieve(type, found.Ctn, found.TpfName) != null);
        }

        /// <summary>
        /// Lists the transmitters of the parameter files in DirToSearch that are not known yet.
        /// </summary>
        private void Search()
        {
            // Cleared first so a search after Browse does not add to the rows of the last one;
            // every early return leaves the list empty.
            parametersView.Items.Clear();
            folderTextBox.Text = DirToSearch;
            if (string.IsNullOrEmpty(DirToSearch))
            {
                statusLabel.Text = "Choose the folder that holds the parameter files (.tpf) with Browse...";
                return;
            }
            if (!Directory.Exists(DirToSearch))
            {
                statusLabel.Text = "The folder \"" + DirToSearch + "\" cannot be found.";
                return;
            }
            List<PttParameters> found = new List<PttParameters>();
            int unreadable = 0;
            // The cursor is restored in finally, also on the error return below.
            Cursor = Cursors.WaitCursor;
            try
            {
                // GetFiles runs here, and the filter and ordering run inside the loop; all of it
                // is within the try, so IO errors from either reach the catch.
                IEnumerable<string> files = Directory.GetFiles(DirToSearch)
                    .Where(file => string.Equals(Path.GetExtension(file), ".tpf", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(file => file, StringComparer.OrdinalIgnoreCase);
                // One session loads each file in turn and is disposed after the last; its
                // properties describe only the file loaded most recently.
                using (TppSession tpp = new TppSession())
                {
                    foreach (string file in files)
                    {
                        // A file the session cannot load is counted for the status text and
                        // skipped, without naming it.
                        if (!tpp.LoadParameterFile(file))
                        {
                            unreadable++;
                            continue;
                        }
                        if (type == TxParametersType.Globalstar || type == TxParametersType.Iridium)
                        {
                            // A Globalstar or Iridium parameter file programs its own unit, named by
                            // its ESN or IMEI; a file without one is of another network.
                            string id = tpp.GetObject(type == TxParametersType.Globalstar ? "esn" : "imei");
                            // Files without the ESN or IMEI are left out, as are units of another
                            // CTN when one was given.
                            if (id.Length > 0 && (ctn.Length == 0 || tpp.Ctn == ctn))
                            {
                                // NumberStyles.None accepts digits only, so a sign, a space or an
                                // empty value fails and leaves DateTime.MinValue, which
                                // NewParameters turns into an empty LoadTimeStamp.
                                uint parameterTime;
                                PttParameters p = NewParameters(tpp, new TppSession.ArgosUnitAttributes
                                {
                                    Ctn = tpp.Ctn,
                                    DecimalId = type == TxParametersType.Globalstar ? id : string.Empty,
                                    HexId = string.Empty,
                                    ParameterTimestamp = uint.TryParse(tpp.GetObject("parameterTime"), NumberStyles.None, CultureInfo.InvariantCulture, out parameterTime)
                                        ? UnixTime.ConvertUnixTimeEx(parameterTime) : DateTime.MinValue
                                });
                                // Set after NewParameters, which copies only the Argos fields; for
                                // Iridium DecimalId stays empty and the ID lives in Imei.
                                p.Imei = type == TxParametersType.Iridium ? id : string.Empty;
                                found.Add(p);
                            }
                            // Globalstar and Iridium files never reach the Argos unit loop below.
                            continue;
                        }
                        // One Argos file may hold several units, each becoming its own entry with
                        // the same TpfName.
                        foreach (string unitCtn in tpp.ArgosUnits.ToList())
                        {
                            if (ctn.Length == 0 || unitCtn == ctn)
                            {
                                found.Add(NewParameters(tpp, tpp.GetArgosUnitAttributes(unitCtn)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException)
            {
                statusLabel.Text = "The folder cannot be searched: " + ex.Message;
                return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            // The newest parameters of a CTN come last, so they win when several are added.
            found = found.OrderBy(p => p.Ctn, StringComparer.Ordinal).ThenBy(p => p.LoadTimeStamp, StringComparer.Ordinal).ThenBy(p => p.FileTimeStamp).ToList();
            if (AutoAdd == AutoAddMode.PreferredFilesOnly)
            {
                // The sort compares LoadTimeStamp, a "yyyy.MM.dd HH:mm:ss" string or empty, so
                // ordinal order is time order and entries without a time come first. GroupBy keeps
                // source order inside each group, so Last is each CTN's newest entry. For example,
                // CTN 5 with equal stamps and file ticks 100 and 200 keeps the 200 entry.
                found = found.GroupBy(p => p.Ctn).Select(group => group.Last()).ToList();
            }
            // Known entries are removed after the newest are picked, so when a CTN's newest file
            // is already known, its older files are not offered either.
            found.RemoveAll(IsKnown);

            // BeginUpdate and EndUpdate hold off redrawing while the rows are added.
            parametersView.BeginUpdate();
            foreach (PttParameters p in found)
            {
                // The ID column shows the IMEI for Iridium and DecimalId otherwise, which holds
                // the ESN for Globalstar.
                ListViewItem item = new ListViewItem(new[] { p.Ctn, type == TxParametersType.Iridium ? p.Imei : p.DecimalId, p.Model, p.TpfName });
                item.Tag = p;
                // Every row starts checked, so Accept called by AutoAdd takes all of them.
                item.Checked = true;
                parametersView.Items.Add(item);
            }
            parametersView.EndUpdate();
            // For example, 3 rows and 1 unloadable file give "3 new transmitters were found. 1
            // file could not be read."
            statusLabel.Text = (found.Count == 0 ? "No new parameters were found in this folder." :
                found.Count == 1 ? "1 new transmitter was found." : found.Count + " new transmitters were found.") +
                (unreadable == 0 ? string.Empty : unreadable == 1 ? " 1 file could not be read." : " " + unreadable + " files could not be read.");
        }

        /// <summary>
        /// Parameters no collection keeps, for one unit of the loaded parameter file.
        /// </summary>
        private PttParameters NewParameters(TppSession tpp, TppSession.ArgosUnitAttributes unit)
        {
            // A fresh element and a null second argument leave these parameters outside
            // AppSettings; Store copies their fields into a stored transmitter.
            PttParameters p = new PttParameters(new XElement("Ptt"), null);
            p.TxType = type;
            p.Ctn = unit.Ctn;
            p.DecimalId = unit.DecimalId;
            p.HexId = unit.HexId;
            p.TpfName = tpp.CurrentFileInfo.FullName;
            p.Model = tpp.Model;
            p.Family = tpp.ProductFamily;
            p.ModelType = tpp.ModelType;
            // Invariant culture keeps the stamp in the fixed form that Search and IsNewer compare
            // as ordinal strings.
            p.LoadTimeStamp = unit.ParameterTimestamp == DateTime.MinValue ? string.Empty : unit.ParameterTimestamp.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
            // UTC write ticks break ties between files with equal or missing parameter times.
            p.FileTimeStamp = tpp.CurrentFileInfo.LastWriteTimeUtc.Ticks;
            return p;
        }

        /// <summary>
        /// Adds the checked parameters, or with FindParametersOnly only returns them, and closes
        /// with OK.
        /// </summary>
        private void Accept()
        {
            // Rows are read in list order, which is the sort order from Search, so with several
            // files for a CTN the newest is stored last.
            List<PttParameters> targets = new List<PttParameters>();
            foreach (ListViewItem item in parametersView.Items)
            {
                if (item.Checked)
                {
                    PttParameters found = (PttParameters)item.Tag;
                    targets.Add(FindParametersOnly ? found : Store(found));
                }
            }
            targetParameters = targets.ToArray();
            // Closes with OK even when nothing is checked or nothing was found; TargetParameters
            // is then empty.
            DialogResult = DialogResult.OK;
            Close();
        }

        private PttParameters Store(PttParameters found)
        {
            // Add receives the same type, CTN and file that IsKnown looked up.
            PttParameters p = AppSettings.AllPttParameters.Add(type, found.Ctn, found.TpfName);
            // The field copies and a possible status change happen between BeginUpdate and
            // EndUpdate, as one update of the stored transmitter.
            p.BeginUpdate();
            p.DecimalId = found.DecimalId;
            p.HexId = found.HexId;
            p.Imei = found.Imei;
            p.Model = found.Model;
            p.Family = found.Family;
            p.ModelType = found.ModelType;
            p.LoadTimeStamp = found.LoadTimeStamp;
            p.FileTimeStamp = found.FileTimeStamp;
            // Of the transmitters with the same CTN or ID, only the one with the newest
            // parameters stays active.
            bool newerActive = MyTransmitters.OtherActive(p).Any(other => IsNewer(other, p));
            // Example: files a and b of one CTN, with b newer, are stored in that order. a finds
            // no newer active transmitter and deactivates the others. b then finds a active but
            // not newer, keeps the status Add gave it and deactivates a.
            if (newerActive)
            {
                p.DecodingStatus = DecodingState.Inactive;
            }
            p.EndUpdate();
            if (!newerActive)
            {
                // Runs after EndUpdate, once this transmitter's fields are complete.
                MyTransmitters.DeactivateOthers(p);
            }
            return p;
        }

        private static bool IsNewer(PttParameters p, PttParameters than)
        {
            // An empty stamp sorts before any other, so parameters without a time lose to any with
            // one. With equal stamps the later file write wins, and a full tie returns false, so
            // the transmitter stored later stays active.
            int byParameterTime = string.CompareOrdinal(p.LoadTimeStamp, than.LoadTimeStamp);
            return byParameterTime > 0 || (byParameterTime == 0 && p.FileTimeStamp > than.FileTimeStamp);
        }

        private void AddParameters_Load(object sender, EventArgs e)
        {
            // Argos keeps the designer's "Argos ID" header.
            idColumn.Text = type == TxParametersType.Globalstar ? "ESN" : type == TxParametersType.Iridium ? "IMEI" : idColumn.Text;
            Text = "Zennetia Data Converter - " + (FindParametersOnly ? "Find Parameters" : "Add Transmitters") + (ctn.Length > 0 ? " for CTN " + ctn : string.Empty);
        }

        private void AddParameters_Shown(object sender, EventArgs e)
        {
            // Searching in Shown lets the dialog appear before files are read; with AutoAdd,
            // Accept follows at once and the dialog closes without user input.
            Search();
            if (AutoAdd != AutoAddMode.Off)
            {
                Accept();
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.ShowNewFolderButton = false;
                dlg.Description = "Select the folder that holds the parameter files (.tpf).";
                // The browser opens at the current folder, or with nothing selected when none is
                // set.
                dlg.SelectedPath = DirToSearch ?? string.Empty;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The choice is saved to the settings before the search, so it is kept even if
                    // the dialog is then cancelled.
                    DirToSearch = dlg.SelectedPath;
                    AppSettings.TpfSourceDir = DirToSearch;
                    Search();
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Accept();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.folderLabel = new System.Windows.Forms.Label();
            this.folderTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.parametersView = new System.Windows.Forms.ListView();
            this.ctnColumn = new System.Windows.Forms.ColumnHeader();
            this.idColumn = new System.Windows.Forms.ColumnHeader();
            this.modelColumn = new System.Windows.Forms.ColumnHeader();
            this.fileColumn = new System.Windows.Forms.ColumnHeader();
            this.statusLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // folderLabel
            //
            this.folderLabel.AutoSize = true;
            this.folderLabel.Location = new System.Drawing.Point(12, 15);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.TabIndex = 0;
            this.folderLabel.Text = "Folder:";
            //
            // folderTextBox
            //
            this.folderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.folderTextBox.Location = new System.Drawing.Point(60, 12);
            this.folderTextBox.Name = "folderTextBox";
            this.folderTextBox.ReadOnly = true;
            this.folderTextBox.Size = new System.Drawing.Size(467, 20);
            this.folderTextBox.TabIndex = 1;
            this.folderTextBox.TabStop = false;
            //
            // browseButton
            //
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Location = new System.Drawing.Point(533, 10);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            //
            // parametersView
            //
            this.parametersView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.parametersView.CheckBoxes = true;
            this.parametersView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.ctnColumn,
                this.idColumn,
                this.modelColumn,
                this.fileColumn});
            this.parametersView.FullRowSelect = true;
            this.parametersView.Location = new System.Drawing.Point(12, 42);
            this.parametersView.Name = "parametersView";
            this.parametersView.Size = new System.Drawing.Size(596, 240);
            this.parametersView.TabIndex = 3;
            this.parametersView.UseCompatibleStateImageBehavior = false;
            this.parametersView.View = System.Windows.Forms.View.Details;
            //
            // ctnColumn
            //
            this.ctnColumn.Text = "CTN";
            this.ctnColumn.Width = 100;
            //
            // idColumn
            //
            this.idColumn.Text = "Argos ID";
            this.idColumn.Width = 90;
            //
            // modelColumn
            //
            this.modelColumn.Text = "Model";
            this.modelColumn.Width = 100;
            //
            // fileColumn
            //
            this.fileColumn.Text = "TPF File";
            this.fileColumn.Width = 280;
            //
            // statusLabel
            //
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.Location = new System.Drawing.Point(12, 290);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(596, 20);
            this.statusLabel.TabIndex = 4;
            //
            // okButton
            //
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(452, 316);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(533, 316);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            //
            // AddParameters
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(620, 351);
            this.Controls.Add(this.folderLabel);
            this.Controls.Add(this.folderTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.parametersView);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 250);
            this.Name = "AddParameters";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zennetia Data Converter - Add Transmitters";
            this.Load += new System.EventHandler(this.AddParameters_Load);
            this.Shown += new System.EventHandler(this.AddParameters_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
