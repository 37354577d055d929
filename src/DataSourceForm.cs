/*
 * Shows a dialog where the user picks the data to convert: either a folder or an explicit list of
 * files, with the choices depending on the transmitter type passed to the constructor. The
 * constructor fills the source combo box and loads the remembered folders from AppSettings. OnLoad
 * restores the saved bounds and applies the layout for the current source type. Both a user pick
 * in the combo box and the SelectedType setter go through OnSourceTypeChanged, which swaps the
 * folder controls for the file-list controls and recomputes the size limits. The add, remove,
 * clear and undo handlers keep the lists, OK and Clear in step, and closing with OK writes the
 * remembered folders back to AppSettings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using Zennetia.Windows;

namespace Zennetia.Tdc
{
    public class DataSourceForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Display strings for the combo box. They also act as the keys that
        /// sourceTypeBox_SelectionChangeCommitted and the SelectedType setter match on, so each
        /// must stay distinct from the others.
        /// </summary>
        const string SOURCE_ARGOS_FOLDER = "Argos data (*.ds, *.txt, *.aws, or *.xml) in specific folder";
        const string SOURCE_ARGOS_FILES = "Argos data in specific files";
        const string SOURCE_UPLINK_FILES = "Uplink-receiver data in specific files";
        const string SOURCE_GLOBALSTAR_FOLDER = "Data (*.gdf, *.glf, or *.txt) in specific folder";
        const string SOURCE_GLOBALSTAR_FILES = "Data in specific files";
        const string SOURCE_IRIDIUM_FOLDER = "Data (*.idf or *.msg) in specific folder";
        const string SOURCE_IRIDIUM_FILES = "Data in specific files (*.idf or *.msg)";

        /// <summary>
        /// Kept from the constructor argument. After construction only the combo contents depend on
        /// it; the handlers branch on selectedDataType.
        /// </summary>
        TxParametersType transmitterType;
        /// <summary>
        /// Backing field for SelectedType. It is changed only by the SelectedType setter and by
        /// sourceTypeBox_SelectionChangeCommitted, and both then call OnSourceTypeChanged.
        /// </summary>
        SourceDataType selectedDataType;
        /// <summary>
        /// Form height to restore when switching back to a file-list layout. The folder layout
        /// locks the height, so this keeps the taller list height across switches.
        /// </summary>
        int listSizeHeight;
        /// <summary>
        /// Per-source remembered folders. They are loaded from AppSettings in the constructor,
        /// updated by Browse and Add, and written back only when the dialog closes with OK.
        /// </summary>
        string argosFolder, argosFilesFolder, uplinkFilesFolder;
        string globalstarFolder, globalstarFilesFolder;
        string iridiumFolder, iridiumFilesFolder;
        /// <summary>
        /// Snapshot taken by Clear and restored by Undo Clear. One array serves both lists, and it
        /// can only be restored while undoClearButton is visible.
        /// </summary>
        string[] undoClearFileList;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button browseFolderButton;
        private System.Windows.Forms.Button addFileButton;
        private System.Windows.Forms.Button removeFileButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox folderBox;
        private System.Windows.Forms.ListView filesView;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.ComboBox sourceTypeBox;
        private System.Windows.Forms.Label filesLabel;
        private System.Windows.Forms.Label folderLabel;
        private System.Windows.Forms.ColumnHeader fileNameColumn;
        private System.Windows.Forms.Label sourceLabel;
        private System.Windows.Forms.ListView uplinkFilesView;
        private System.Windows.Forms.ColumnHeader uplinkFileNameColumn;
        private System.Windows.Forms.ToolTip tt;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.Button undoClearButton;

        /// <summary>
        /// Fills the combo box with the entries for the given transmitter type and preloads the
        /// folder box. The Argos branch does not assign SelectedType, so selectedDataType keeps its
        /// current value until a caller or the combo box sets it.
        /// </summary>
        public DataSourceForm(TxParametersType transmitterType)
        {
            InitializeComponent();

            this.transmitterType = transmitterType;
            sourceTypeBox.Items.Clear();
            if (transmitterType == TxParametersType.Argos)
            {
                Text = "Select Data Source - Argos Transmitters";
                sourceTypeBox.Items.AddRange(new object[] {
                                                              SOURCE_ARGOS_FOLDER,
                                                              SOURCE_ARGOS_FILES,
                                                              SOURCE_UPLINK_FILES });
                SelectedFolder = AppSettings.ArgosFolderSourceDir;
            }
            else if (transmitterType == TxParametersType.Globalstar)
            {
                Text = "Select Data Source - Globalstar";
                sourceTypeBox.Items.AddRange(new object[] {
                                                              SOURCE_GLOBALSTAR_FOLDER,
                                                              SOURCE_GLOBALSTAR_FILES});
                // Assigning SelectedType here already runs OnSourceTypeChanged, which sets
                // MinimumSize and MaximumSize before the form is shown.
                SelectedType = SourceDataType.GlobalstarFolder;
                SelectedFolder = AppSettings.GlobalstarFolderSourceDir;
            }
            else    // (transmitterType == TxParametersType.Iridium)
            {
                Text = "Select Data Source - Iridium";
                sourceTypeBox.Items.AddRange(new object[] {
                                                              SOURCE_IRIDIUM_FOLDER,
                                                              SOURCE_IRIDIUM_FILES});
                SelectedType = SourceDataType.IridiumFolder;
                SelectedFolder = AppSettings.IridiumFolderSourceDir;
            }

            // Hides Undo Clear and sets Clear for whatever selectedDataType holds at this point.
            EnableDisableClearButton();

            // Loaded after the branches above, so these fields hold the stored settings even
            // though SelectedFolder was set from one of them earlier.
            argosFolder = AppSettings.ArgosFolderSourceDir;
            argosFilesFolder = AppSettings.ArgosFilesSourceDir;
            uplinkFilesFolder = AppSettings.UplinkFilesSourceDir;
            globalstarFolder = AppSettings.GlobalstarFolderSourceDir;
            globalstarFilesFolder = AppSettings.GlobalstarFilesSourceDir;
            iridiumFolder = AppSettings.IridiumFolderSourceDir;
            iridiumFilesFolder = AppSettings.IridiumFilesSourceDir;

            // Clears the limits that the SelectedType assignment above may have set, so the
            // stretch step and the bounds restore in OnLoad start unconstrained.
            MaximumSize = Size.Empty;
            MinimumSize = Size.Empty;

            if (TDC.StetchMode)
            {
                int stretchXShrinkageX = 0;
                // This uses the same minimum-size formula as the file-list layout in
                // OnSourceTypeChanged. With the designer positions, deltaX = 354 - 341 = 13,
                // stretchYShrinkageX = 80 - 72 = 8 and deltaY = 185 - 104 = 81, giving a minimum
                // of (Width - 13, Height - 73).
                int deltaX = folderBox.Right - sourceTypeBox.Right;
                int stretchYShrinkageX = removeFileButton.Top - addFileButton.Bottom;
                int deltaY = clearButton.Top - removeFileButton.Bottom;
                Size minimumSize = new Size(Size.Width + (stretchXShrinkageX - deltaX), Size.Height + (stretchYShrinkageX - deltaY));
                StretchHelper.Stretch(this, minimumSize, 60D, 60D);
            }
        }

        /// <summary>
        /// Restores the stored bounds before recording listSizeHeight, so the remembered list
        /// height is the restored one. It then applies the layout for the current type.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Rectangle bounds = AppSettings.DataSourceFormBounds;
            if (bounds != Rectangle.Empty)
                WindowHelper.RestoreStoredFormBounds(this, bounds);

            listSizeHeight = Size.Height;

            // Hooked here rather than in InitializeComponent. SelectionChangeCommitted fires only
            // for user picks, so setting SelectedItem in code never reaches this handler.
            sourceTypeBox.SelectionChangeCommitted +=
                new System.EventHandler(this.sourceTypeBox_SelectionChangeCommitted);

            // Passing the current type as the previous one makes OnSourceTypeChanged record the
            // height when a file-list type is active, and then apply the matching layout.
            OnSourceTypeChanged(selectedDataType);
        }

        /// <summary>
        /// Stores the bounds only in the Normal window state, so a minimized or maximized size is
        /// never saved. Folder settings are saved only on an uncancelled OK.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
                AppSettings.DataSourceFormBounds = Bounds;

            if (!e.Cancel && DialogResult == DialogResult.OK)
            {
                // The folder text box may have been typed into rather than browsed, so its final
                // text becomes the remembered folder for the active folder type.
                if (SelectedType == SourceDataType.ArgosFromFolder)
                {
                    argosFolder = SelectedFolder;
                }
                else if (SelectedType == SourceDataType.GlobalstarFolder)
                {
                    globalstarFolder = SelectedFolder;
                }
                else if (SelectedType == SourceDataType.IridiumFolder)
                {
                    iridiumFolder = SelectedFolder;
                }
                // All seven settings are written, including those for source types not shown for
                // this transmitter. Those fields still hold the values read in the constructor.
                AppSettings.ArgosFolderSourceDir = argosFolder;
                AppSettings.ArgosFilesSourceDir = argosFilesFolder;
                AppSettings.UplinkFilesSourceDir = uplinkFilesFolder;
                AppSettings.GlobalstarFolderSourceDir = globalstarFolder;
                AppSettings.GlobalstarFilesSourceDir = globalstarFilesFolder;
                AppSettings.IridiumFolderSourceDir = iridiumFolder;
                AppSettings.IridiumFilesSourceDir = iridiumFilesFolder;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// OK is enabled only while the text names an existing directory. An empty or partly typed
        /// path disables it.
        /// </summary>
        private void folderBox_TextChanged(object sender, System.EventArgs e)
        {
            okButton.Enabled = Directory.Exists(folderBox.Text);
        }

        /// <summary>
        /// Opens a folder picker for the active folder type. The start path is the text box if it
        /// names an existing directory, otherwise the remembered folder, and otherwise the user's
        /// Personal folder.
        /// </summary>
        private void browseFolderButton_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();

            dlg.ShowNewFolderButton = false;

            if (selectedDataType == SourceDataType.ArgosFromFolder)
            {
                dlg.Description = "Select a directory where Zennetia Data Converter can find Argos dataset files (*.ds, *.txt, *.aws, *.xml)";
                dlg.SelectedPath = argosFolder;
            }
            else if (selectedDataType == SourceDataType.GlobalstarFolder)
            {
                dlg.Description = "Select a directory where Zennetia Data Converter can find Globalstar files (*.gdf, *.glf, or *.txt)";
                dlg.SelectedPath = globalstarFolder;
            }
            else   // (selectedDataType == SourceDataType.IridiumFolder)
            {
                dlg.Description = "Select a directory where Zennetia Data Converter can find Iridium files (*.idf or *.msg)";
                dlg.SelectedPath = iridiumFolder;
            }
            if (Directory.Exists(folderBox.Text))
                dlg.SelectedPath = folderBox.Text;
            else if (!Directory.Exists(dlg.SelectedPath))
                dlg.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Setting the text raises folderBox_TextChanged, which re-enables OK for the
                // chosen directory.
                folderBox.Text = dlg.SelectedPath;
                if (selectedDataType == SourceDataType.ArgosFromFolder)
                {
                    argosFolder = dlg.SelectedPath;
                }
                else if (selectedDataType == SourceDataType.GlobalstarFolder)
                {
                    globalstarFolder = dlg.SelectedPath;
                }
                else   // (selectedDataType == SourceDataType.IridiumFolder)
                {
                    iridiumFolder = dlg.SelectedPath;
                }
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Lets the user pick several files of the active file-list type. It remembers the
        /// directory of the first chosen file for next time and appends the picks to the matching
        /// list without duplicates.
        /// </summary>
        private void addFileButton_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.AddExtension = true;
            dlg.Multiselect = true;
            if (selectedDataType == SourceDataType.ArgosFromFiles)
            {
                dlg.DefaultExt = "ds";
                dlg.InitialDirectory = argosFilesFolder;
                dlg.Title = "Zennetia Data Converter - Select Argos Data";
                dlg.Filter = "Argos Data Sets (*.ds, *.txt, *.aws, or *.xml)|*.ds;*.txt;*.aws;*.xml|All Files (*.*)|*.*";
            }
            else if (selectedDataType == SourceDataType.UplinkFromFiles)
            {
                dlg.DefaultExt = "log";
                dlg.InitialDirectory = uplinkFilesFolder;
                dlg.Title = "Zennetia Data Converter - Select Uplink Data";
                dlg.Filter = "Uplink Receiver Files (*.log, *.txt, *.upl)|*.log;*.txt;*.upl|All Files (*.*)|*.*";
            }
            else if (selectedDataType == SourceDataType.GlobalstarFiles)
            {
                dlg.DefaultExt = "xml";
                dlg.InitialDirectory = globalstarFilesFolder;
                dlg.Title = "Zennetia Data Converter - Select Globalstar Data";
                dlg.Filter = "Globalstar data (*.gdf, *.glf, or *.txt)|*.gdf;*.glf;*.txt|All Files (*.*)|*.*";
            }
            else  // (selectedDataType == SourceDataType.IridiumFiles)
            {
                dlg.DefaultExt = "idf";
                dlg.InitialDirectory = iridiumFilesFolder;
                dlg.Title = "Zennetia Data Converter - Select Iridium Data";
                dlg.Filter = "Iridium data (*.idf or *.msg)|*.idf;*.msg|All Files (*.*)|*.*";
            }
            // Falls back to the Personal folder when the remembered directory is empty or no
            // longer exists.
            if (!Directory.Exists(dlg.InitialDirectory))
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string[] fileNames = dlg.FileNames;
                // All files chosen in one dialog share a folder, so the first name is enough to
                // record the directory.
                if (fileNames.Length > 0)
                {
                    if (selectedDataType == SourceDataType.ArgosFromFiles)
                    {
                        argosFilesFolder = Path.GetDirectoryName(fileNames[0]);
                    }
                    else if (selectedDataType == SourceDataType.UplinkFromFiles)
                    {
                        uplinkFilesFolder = Path.GetDirectoryName(fileNames[0]);
                    }
                    else if (selectedDataType == SourceDataType.GlobalstarFiles)
                    {
                        globalstarFilesFolder = Path.GetDirectoryName(fileNames[0]);
                    }
                    else   // (selectedDataType == SourceDataType.IridiumFiles)
                    {
                        iridiumFilesFolder = Path.GetDirectoryName(fileNames[0]);
                    }
                }
                if (selectedDataType == SourceDataType.UplinkFromFiles)
                {
                    AddFilesToList(uplinkFilesView, fileNames);
                }
                else
                {
                    AddFilesToList(filesView, fileNames);
                }
                // A non-empty list now exists, so Clear becomes enabled. This also hides Undo
                // Clear, which ends the chance to restore an earlier cleared list.
                EnableDisableClearButton();
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Overload that removes the selected items without pausing any selection handler.
        /// </summary>
        void RemoveSelectedItems(ListView list)
        {
            RemoveSelectedItems(list, null);
        }

        /// <summary>
        /// Removes every selected item from the list. While removing, it detaches the given
        /// SelectedIndexChanged handler so it does not run once per removed item. Afterwards it
        /// reattaches the handler and calls it once, so dependent buttons see the final selection.
        /// Detaching works with a new delegate instance because delegates compare equal by target
        /// and method.
        /// </summary>
        void RemoveSelectedItems(ListView list, EventHandler selectedIndexChanged)
        {
            list.BeginUpdate();

            if (selectedIndexChanged != null)
                list.SelectedIndexChanged -= selectedIndexChanged;

            // Always removes the last selected item, so the remaining entries in SelectedItems
            // stay valid until the collection is empty.
            while (list.SelectedItems.Count > 0)
                list.Items.Remove(list.SelectedItems[list.SelectedItems.Count - 1]);

            if (selectedIndexChanged != null)
                list.SelectedIndexChanged += selectedIndexChanged;

            list.EndUpdate();

            if (selectedIndexChanged != null)
                selectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// After removing the selected items, it recomputes the OK state and the column width for
        /// whichever list is active.
        /// </summary>
        private void removeFileButton_Click(object sender, System.EventArgs e)
        {
            if (selectedDataType == SourceDataType.UplinkFromFiles)
            {
                RemoveSelectedItems(uplinkFilesView, new EventHandler(uplinkFilesView_SelectedIndexChanged));
                OnListViewContentsChanged(uplinkFilesView);
            }
            else
            {
                RemoveSelectedItems(filesView, new EventHandler(filesView_SelectedIndexChanged));
                OnListViewContentsChanged(filesView);
            }
        }

        /// <summary>
        /// Remove is enabled only while at least one row is selected. Both views share the single
        /// Remove button.
        /// </summary>
        private void filesView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            removeFileButton.Enabled = filesView.SelectedItems.Count > 0;
        }

        private void uplinkFilesView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            removeFileButton.Enabled = uplinkFilesView.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Maps the chosen display string back to a SourceDataType. A string that matches no case
        /// leaves the type unchanged, and no layout change happens unless the type actually
        /// differs.
        /// </summary>
        private void sourceTypeBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SourceDataType curType = selectedDataType;
            switch ((string)sourceTypeBox.SelectedItem)
            {
                case SOURCE_ARGOS_FOLDER:
                    selectedDataType = SourceDataType.ArgosFromFolder;
                    break;
                case SOURCE_ARGOS_FILES:
                    selectedDataType = SourceDataType.ArgosFromFiles;
                    break;
                case SOURCE_UPLINK_FILES:
                    selectedDataType = SourceDataType.UplinkFromFiles;
                    break;
                case SOURCE_GLOBALSTAR_FOLDER:
                    selectedDataType = SourceDataType.GlobalstarFolder;
                    break;
                case SOURCE_GLOBALSTAR_FILES:
                    selectedDataType = SourceDataType.GlobalstarFiles;
                    break;
                case SOURCE_IRIDIUM_FOLDER:
                    selectedDataType = SourceDataType.IridiumFolder;
                    break;
                case SOURCE_IRIDIUM_FILES:
                    selectedDataType = SourceDataType.IridiumFiles;
                    break;
            }

            if (curType != selectedDataType)
                OnSourceTypeChanged(curType);
        }

        /// <summary>
        /// Switches the form between the folder layout and the file-list layout for
        /// selectedDataType. prevType decides only whether the current height is saved into
        /// listSizeHeight before the switch.
        /// </summary>
        void OnSourceTypeChanged(SourceDataType prevType)
        {
            switch (prevType)
            {
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.UplinkFromFiles:
                case SourceDataType.GlobalstarFiles:
                case SourceDataType.IridiumFiles:
                    listSizeHeight = Size.Height;
                    break;
            }

            //source combo width + Width difference, folder box width difference, spacing between folder box and OK, OK button height + Height difference
            if (selectedDataType == SourceDataType.ArgosFromFolder || selectedDataType == SourceDataType.GlobalstarFolder || selectedDataType == SourceDataType.IridiumFolder)
            {
                // folderBox stretches right and sourceTypeBox does not, so deltaX grows by exactly
                // the extra width. The minimum width is therefore where the folder box ends level
                // with the combo box, 13 pixels narrower than the designer size.
                int stretchXShrinkageX = 0;
                int deltaX = folderBox.Right - sourceTypeBox.Right;
                //Y: spacing between folder box and ok, ok button height
                int stretchYShrinkageX = folderBox.Top - sourceTypeBox.Bottom;
                int deltaY = okButton.Top - folderBox.Bottom;
                MinimumSize = new Size(Size.Width + (stretchXShrinkageX - deltaX), Size.Height + (stretchYShrinkageX - deltaY));
                // A maximum height equal to the minimum fixes the folder layout at one height
                // while still allowing any width.
                MaximumSize = new Size(32767, MinimumSize.Height);
                folderLabel.Visible = true;
                folderBox.Visible = true;
                browseFolderButton.Visible = true;
                // Re-evaluates OK against the folder box, because the file-list layout may have
                // left OK enabled for a non-empty list.
                folderBox_TextChanged(this, EventArgs.Empty);
                filesLabel.Visible = false;
                filesView.Visible = false;
                uplinkFilesView.Visible = false;
                addFileButton.Visible = false;
                removeFileButton.Visible = false;
            }
            else if (selectedDataType == SourceDataType.ArgosFromFiles || selectedDataType == SourceDataType.UplinkFromFiles || selectedDataType == SourceDataType.GlobalstarFiles || selectedDataType == SourceDataType.IridiumFiles)
            {
                //source combo width + Width difference, folder box width difference, spacing between removeFileButton and clearButton, clearButton height + Height difference
                int stretchXShrinkageX = 0;
                int deltaX = folderBox.Right - sourceTypeBox.Right;
                // clearButton is bottom-anchored, so the minimum height is where the gap between
                // Remove and Clear shrinks to the 8-pixel gap between Add and Remove. With the
                // designer positions that is 73 pixels shorter than the current height.
                int stretchYShrinkageX = removeFileButton.Top - addFileButton.Bottom;
                int deltaY = clearButton.Top - removeFileButton.Bottom;
                MinimumSize = new Size(Size.Width + (stretchXShrinkageX - deltaX), Size.Height + (stretchYShrinkageX - deltaY));
                MaximumSize = Size.Empty;
                // Restores the height last used for a file list. The height cap was lifted just
                // above, so the form can grow again.
                Size = new Size(Size.Width, listSizeHeight);
                folderLabel.Visible = false;
                folderBox.Visible = false;
                browseFolderButton.Visible = false;
                filesLabel.Visible = true;
                // Both list views share the same spot. The uplink list is shown only for uplink
                // files, and the other file types share filesView.
                filesView.Visible = (selectedDataType != SourceDataType.UplinkFromFiles);
                uplinkFilesView.Visible = (selectedDataType == SourceDataType.UplinkFromFiles);
                addFileButton.Visible = true;
                removeFileButton.Visible = true;
                if (selectedDataType == SourceDataType.UplinkFromFiles)
                {
                    okButton.Enabled = (uplinkFilesView.Items.Count > 0);
                    removeFileButton.Enabled = (uplinkFilesView.SelectedItems.Count > 0);
                }
                else
                {
                    okButton.Enabled = (filesView.Items.Count > 0);
                    removeFileButton.Enabled = (filesView.SelectedItems.Count > 0);
                }
            }

            EnableDisableClearButton();
        }

        /// <summary>
        /// Enables OK only for a non-empty list. It then sizes the single hidden-header column to
        /// the widest file name measured with padding, so an empty list gets a column width of 0.
        /// </summary>
        protected void OnListViewContentsChanged(ListView list)
        {
            okButton.Enabled = (list.Items.Count > 0);

            Size sz;
            int width = 0;
            using (Graphics g = list.CreateGraphics())
            {
                foreach (ListViewItem item in list.Items)
                {
                    sz = TextRenderer.MeasureText(g, item.Text, list.Font, list.Size, TextFormatFlags.LeftAndRightPadding);
                    width = Math.Max(width, sz.Width);
                }
            }

            if (list.Columns.Count > 0)
                list.Columns[0].Width = width;
        }

        /// <summary>
        /// Returns the first item whose text equals fn by exact, case-sensitive comparison, or null
        /// if there is none. The scan is linear, so adding m files to n items costs about n times m
        /// comparisons.
        /// </summary>
        ListViewItem FindItemByFileName(ListView list, string fn)
        {
            ListViewItem foundItem = null;
            foreach (ListViewItem item in list.Items)
            {
                if (item.Text == fn)
                {
                    foundItem = item;
                    break;
                }
            }
            return foundItem;
        }

        /// <summary>
        /// Copies the item texts in display order. An empty list yields an empty array.
        /// </summary>
        static string[] ListViewToStringArray(ListView list)
        {
            string[] strs = new string[list.Items.Count];
            int i = 0;
            foreach (ListViewItem item in list.Items)
            {
                strs[i++] = item.Text;
            }
            return strs;
        }

        /// <summary>
        /// Replaces the whole contents with the given names, without removing duplicates, and then
        /// refreshes OK and the column width.
        /// </summary>
        void StringArrayToListView(ListView list, string[] items)
        {
            list.Items.Clear();

            foreach (string filename in items)
            {
                list.Items.Add(filename);
            }
            OnListViewContentsChanged(list);
        }

        /// <summary>
        /// Appends only names not already in the list, so adding the same file twice leaves a
        /// single entry.
        /// </summary>
        void AddFilesToList(ListView list, string[] files)
        {
            foreach (string filename in files)
            {
                if (FindItemByFileName(list, filename) == null)
                    list.Items.Add(filename);
            }
            OnListViewContentsChanged(list);
        }

        /// <summary>
        /// Setting this selects the matching combo entry and, only when the type changes, relayouts
        /// the form. Because SelectedFiles routes by this type, callers should set SelectedType
        /// before SelectedFiles.
        /// </summary>
        public SourceDataType SelectedType
        {
            get
            {
                return selectedDataType;
            }
            set
            {
                SourceDataType curType = selectedDataType;
                switch (value)
                {
                    case SourceDataType.ArgosFromFolder:
                        // Setting SelectedItem to a string not in the combo leaves the selection
                        // unchanged, yet selectedDataType below is still updated.
                        sourceTypeBox.SelectedItem = SOURCE_ARGOS_FOLDER;
                        break;
                    case SourceDataType.ArgosFromFiles:
                        sourceTypeBox.SelectedItem = SOURCE_ARGOS_FILES;
                        break;
                    case SourceDataType.UplinkFromFiles:
                        sourceTypeBox.SelectedItem = SOURCE_UPLINK_FILES;
                        break;
                    case SourceDataType.GlobalstarFolder:
                        sourceTypeBox.SelectedItem = SOURCE_GLOBALSTAR_FOLDER;
                        break;
                    case SourceDataType.GlobalstarFiles:
                        sourceTypeBox.SelectedItem = SOURCE_GLOBALSTAR_FILES;
                        break;
                    case SourceDataType.IridiumFolder:
                        sourceTypeBox.SelectedItem = SOURCE_IRIDIUM_FOLDER;
                        break;
                    case SourceDataType.IridiumFiles:
                        sourceTypeBox.SelectedItem = SOURCE_IRIDIUM_FILES;
                        break;
                }

                if (selectedDataType != value)
                {
                    selectedDataType = value;
                    OnSourceTypeChanged(curType);
                }
            }
        }

        /// <summary>
        /// Reads and writes the folder text box directly, so the value is whatever was typed or
        /// browsed, whether or not it exists.
        /// </summary>
        public string SelectedFolder
        {
            get
            {
                return folderBox.Text;
            }

            set
            {
                folderBox.Text = value;
            }
        }

        /// <summary>
        /// Returns the list that belongs to the active file-list type. For a folder type it returns
        /// an empty array.
        /// </summary>
        public string[] SelectedFiles
        {
            get
            {
                if (selectedDataType == SourceDataType.ArgosFromFiles || selectedDataType == SourceDataType.GlobalstarFiles || selectedDataType == SourceDataType.IridiumFiles)
                {
                    return ListViewToStringArray(filesView);
                }
                else if (selectedDataType == SourceDataType.UplinkFromFiles)
                    return ListViewToStringArray(uplinkFilesView);

                return new string[0];
            }

            // For a folder type the assigned array is ignored.
            set
            {
                if (selectedDataType == SourceDataType.ArgosFromFiles || selectedDataType == SourceDataType.GlobalstarFiles || selectedDataType == SourceDataType.IridiumFiles)
                {
                    StringArrayToListView(filesView, value);
                }
                else if (selectedDataType == SourceDataType.UplinkFromFiles)
                    StringArrayToListView(uplinkFilesView, value);
            }
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void DataSourceForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            hlpevent.Handled = true;
        }

        /// <summary>
        /// First opens the help file at its table of contents and then shows the Select Data Source
        /// topic.
        /// </summary>
        void ShowHelp()
        {
            Help.ShowHelp(this, TDC.HELP_FILENAME, HelpNavigator.TableOfContents);
            Help.ShowHelp(this, TDC.HELP_FILENAME, "Program Windows - Select Data Source.htm");
        }

        /// <summary>
        /// Saves the active list before clearing it. Undo Clear takes the place of Clear at the
        /// same position until the next call to EnableDisableClearButton hides it.
        /// </summary>
        private void clearButton_Click(object sender, EventArgs e)
        {
            if (selectedDataType == SourceDataType.ArgosFromFiles || selectedDataType == SourceDataType.GlobalstarFiles || selectedDataType == SourceDataType.IridiumFiles)
            {
                undoClearFileList = ListViewToStringArray(filesView);
                filesView.Items.Clear();
                OnListViewContentsChanged(filesView);
            }
            else if (selectedDataType == SourceDataType.UplinkFromFiles)
            {
                undoClearFileList = ListViewToStringArray(uplinkFilesView);
                uplinkFilesView.Items.Clear();
                OnListViewContentsChanged(uplinkFilesView);
            }
            clearButton.Visible = false;
            undoClearButton.Visible = true;
        }

        /// <summary>
        /// Always hides Undo Clear, so adding files, undoing or changing type ends any pending
        /// undo. It shows Clear only for the file-list types, enabled only when the active list has
        /// items.
        /// </summary>
        private void EnableDisableClearButton()
        {
            undoClearButton.Visible = false;
            switch (selectedDataType)
            {
                case SourceDataType.ArgosFromFiles:
                case SourceDataType.GlobalstarFiles:
                case SourceDataType.IridiumFiles:
                    clearButton.Visible = true;
                    clearButton.Enabled = (filesView.Items.Count > 0);
                    break;
                case SourceDataType.UplinkFromFiles:
                    clearButton.Visible = true;
                    clearButton.Enabled = (uplinkFilesView.Items.Count > 0);
                    break;
                case SourceDataType.ArgosFromFolder:
                case SourceDataType.GlobalstarFolder:
                case SourceDataType.IridiumFolder:
                    clearButton.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Puts the saved names back through StringArrayToListView, which refreshes OK and the
        /// column width. It then hides itself and shows Clear again.
        /// </summary>
        private void undoClearButton_Click(object sender, EventArgs e)
        {
            if (selectedDataType == SourceDataType.ArgosFromFiles || selectedDataType == SourceDataType.GlobalstarFiles || selectedDataType == SourceDataType.IridiumFiles)
            {
                StringArrayToListView(filesView, undoClearFileList);
            }
            else if (selectedDataType == SourceDataType.UplinkFromFiles)
            {
                StringArrayToListView(uplinkFilesView, undoClearFileList);
            }
            EnableDisableClearButton();
        }

        /// <summary>
        /// Disposes the container that owns the tooltip component, along with the form's own
        /// resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates and positions the controls. The folder controls and both list views overlap at
        /// the same location, as do Clear and Undo Clear, and OnSourceTypeChanged and the clear
        /// handlers decide which of each pair is visible. The anchors set here drive the
        /// minimum-size arithmetic in OnSourceTypeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSourceForm));
            this.folderBox = new System.Windows.Forms.TextBox();
            this.filesView = new System.Windows.Forms.ListView();
            this.fileNameColumn = new System.Windows.Forms.ColumnHeader();
            this.browseFolderButton = new System.Windows.Forms.Button();
            this.addFileButton = new System.Windows.Forms.Button();
            this.removeFileButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.sourceTypeBox = new System.Windows.Forms.ComboBox();
            this.sourceLabel = new System.Windows.Forms.Label();
            this.filesLabel = new System.Windows.Forms.Label();
            this.folderLabel = new System.Windows.Forms.Label();
            this.uplinkFilesView = new System.Windows.Forms.ListView();
            this.uplinkFileNameColumn = new System.Windows.Forms.ColumnHeader();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.clearButton = new System.Windows.Forms.Button();
            this.undoClearButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // folderBox
            // 
            this.folderBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.folderBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.folderBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
            this.folderBox.Location = new System.Drawing.Point(64, 48);
            this.folderBox.Name = "folderBox";
            this.folderBox.Size = new System.Drawing.Size(290, 20);
            this.folderBox.TabIndex = 7;
            this.folderBox.Text = "some directory";
            this.tt.SetToolTip(this.folderBox, "TDC will process all Argos dataset files (*.ds) in the folder you specify here");
            this.folderBox.TextChanged += new System.EventHandler(this.folderBox_TextChanged);
            // 
            // filesView
            // 
            this.filesView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filesView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileNameColumn});
            this.filesView.FullRowSelect = true;
            this.filesView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.filesView.HideSelection = false;
            this.filesView.Location = new System.Drawing.Point(64, 48);
            this.filesView.Name = "filesView";
            this.filesView.Size = new System.Drawing.Size(290, 161);
            this.filesView.TabIndex = 8;
            this.tt.SetToolTip(this.filesView, "TDC will process the data from the Argos dataset files in this list");
            this.filesView.UseCompatibleStateImageBehavior = false;
            this.filesView.View = System.Windows.Forms.View.Details;
            this.filesView.SelectedIndexChanged += new System.EventHandler(this.filesView_SelectedIndexChanged);
            // 
            // fileNameColumn
            // 
            this.fileNameColumn.Width = 30;
            // 
            // browseFolderButton
            // 
            this.browseFolderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseFolderButton.Location = new System.Drawing.Point(362, 44);
            this.browseFolderButton.Name = "browseFolderButton";
            this.browseFolderButton.Size = new System.Drawing.Size(72, 24);
            this.browseFolderButton.TabIndex = 12;
            this.browseFolderButton.Text = "&Browse...";
            this.tt.SetToolTip(this.browseFolderButton, "Browse for the folder containing Argos dataset files (*.ds) to process");
            this.browseFolderButton.Click += new System.EventHandler(this.browseFolderButton_Click);
            // 
            // addFileButton
            // 
            this.addFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.addFileButton.Location = new System.Drawing.Point(362, 48);
            this.addFileButton.Name = "addFileButton";
            this.addFileButton.Size = new System.Drawing.Size(72, 24);
            this.addFileButton.TabIndex = 13;
            this.addFileButton.Text = "&Add...";
            this.tt.SetToolTip(this.addFileButton, "Add Argos dataset file(s) to the list");
            this.addFileButton.Click += new System.EventHandler(this.addFileButton_Click);
            // 
            // removeFileButton
            // 
            this.removeFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.removeFileButton.Enabled = false;
            this.removeFileButton.Location = new System.Drawing.Point(362, 80);
            this.removeFileButton.Name = "removeFileButton";
            this.removeFileButton.Size = new System.Drawing.Size(72, 24);
            this.removeFileButton.TabIndex = 16;
            this.removeFileButton.Text = "&Remove";
            this.tt.SetToolTip(this.removeFileButton, "Remove the selected Argos dataset file(s) from the list");
            this.removeFileButton.Click += new System.EventHandler(this.removeFileButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(362, 217);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(72, 24);
            this.cancelButton.TabIndex = 20;
            this.cancelButton.Text = "&Cancel";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(282, 217);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(72, 24);
            this.okButton.TabIndex = 19;
            this.okButton.Text = "&OK";
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.helpButton.Location = new System.Drawing.Point(8, 217);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(72, 24);
            this.helpButton.TabIndex = 21;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // sourceTypeBox
            // 
            this.sourceTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sourceTypeBox.Location = new System.Drawing.Point(64, 16);
            this.sourceTypeBox.MaxDropDownItems = 6;
            this.sourceTypeBox.Name = "sourceTypeBox";
            this.sourceTypeBox.Size = new System.Drawing.Size(277, 21);
            this.sourceTypeBox.TabIndex = 1;
            this.tt.SetToolTip(this.sourceTypeBox, "Select the type of data you want to convert");
            // 
            // sourceLabel
            // 
            this.sourceLabel.Location = new System.Drawing.Point(8, 16);
            this.sourceLabel.Name = "sourceLabel";
            this.sourceLabel.Size = new System.Drawing.Size(48, 24);
            this.sourceLabel.TabIndex = 0;
            this.sourceLabel.Text = "&Source:";
            this.sourceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tt.SetToolTip(this.sourceLabel, "Select the type of data you want to convert");
            // 
            // filesLabel
            // 
            this.filesLabel.Location = new System.Drawing.Point(8, 48);
            this.filesLabel.Name = "filesLabel";
            this.filesLabel.Size = new System.Drawing.Size(48, 24);
            this.filesLabel.TabIndex = 3;
            this.filesLabel.Text = "&Files:";
            this.filesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tt.SetToolTip(this.filesLabel, "TDC will process data from the Argos dataset files in this list");
            // 
            // folderLabel
            // 
            this.folderLabel.Location = new System.Drawing.Point(8, 48);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Size = new System.Drawing.Size(48, 24);
            this.folderLabel.TabIndex = 2;
            this.folderLabel.Text = "&Folder:";
            this.folderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tt.SetToolTip(this.folderLabel, "TDC will process all Argos dataset files (*.ds) in the folder you specify here");
            // 
            // uplinkFilesView
            // 
            this.uplinkFilesView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uplinkFilesView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uplinkFileNameColumn});
            this.uplinkFilesView.FullRowSelect = true;
            this.uplinkFilesView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.uplinkFilesView.HideSelection = false;
            this.uplinkFilesView.Location = new System.Drawing.Point(64, 48);
            this.uplinkFilesView.Name = "uplinkFilesView";
            this.uplinkFilesView.Size = new System.Drawing.Size(290, 161);
            this.uplinkFilesView.TabIndex = 10;
            this.tt.SetToolTip(this.uplinkFilesView, "TDC will process data from the uplink log files in this list");
            this.uplinkFilesView.UseCompatibleStateImageBehavior = false;
            this.uplinkFilesView.View = System.Windows.Forms.View.Details;
            this.uplinkFilesView.SelectedIndexChanged += new System.EventHandler(this.uplinkFilesView_SelectedIndexChanged);
            // 
            // uplinkFileNameColumn
            // 
            this.uplinkFileNameColumn.Width = 30;
            // 
            // clearButton
            // 
            this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.clearButton.Enabled = false;
            this.clearButton.Location = new System.Drawing.Point(362, 185);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(72, 24);
            this.clearButton.TabIndex = 18;
            this.clearButton.Text = "Clear";
            this.tt.SetToolTip(this.clearButton, "Completely clear the list of files");
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // undoClearButton
            // 
            this.undoClearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.undoClearButton.Location = new System.Drawing.Point(362, 185);
            this.undoClearButton.Name = "undoClearButton";
            this.undoClearButton.Size = new System.Drawing.Size(72, 24);
            this.undoClearButton.TabIndex = 22;
            this.undoClearButton.Text = "Undo Clear";
            this.tt.SetToolTip(this.undoClearButton, "Restore the recently cleared list of files");
            this.undoClearButton.Click += new System.EventHandler(this.undoClearButton_Click);
            // 
            // DataSourceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 251);
            this.Controls.Add(this.undoClearButton);
            this.Controls.Add(this.sourceTypeBox);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sourceLabel);
            this.Controls.Add(this.addFileButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.browseFolderButton);
            this.Controls.Add(this.folderBox);
            this.Controls.Add(this.removeFileButton);
            this.Controls.Add(this.folderLabel);
            this.Controls.Add(this.filesLabel);
            this.Controls.Add(this.uplinkFilesView);
            this.Controls.Add(this.filesView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DataSourceForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Select Data Source";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DataSourceForm_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
