/*
 * Asks the user which downloaded data files to convert and returns the choice as a
 * ConvertFilesSelection; SpecialMessage, a read-only record of one message, sits beside it. The
 * static ShowDialog builds a ConvertFilesForm. Its constructor scans the folder of the first
 * downloaded file for other convertible files of the given transmitter type, decides which of
 * three option rows to show, closes up the gaps left by hidden rows and loads the row icons. If
 * only one row is left, the constructor presets the result and ShowDialog returns it without
 * showing the form. Otherwise the form is shown modally: each link or picture handler stores its
 * selection and closes, and closing any other way leaves Cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Management;
using System.Runtime.Serialization.Json;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The constructor sets each value once and the class exposes them only through getters, so an
    /// instance never changes after creation. The subject is shared, while the body is kept in two
    /// variants, MessageBodyGoogle and MessageBodyApple.
    /// </summary>
    public class SpecialMessage
    {
        long imei;
        string ctn;
        DateTime eventTime;
        SpecialMessageType messageType;
        string messageSubject;
        string messageBodyGoogle;
        string messageBodyApple;

        public SpecialMessage(long imei, string ctn, DateTime eventTime, SpecialMessageType messageType, string messageSubject, string messageBodyGoogle, string messageBodyApple)
        {
            this.imei = imei;
            this.ctn = ctn;
            this.eventTime = eventTime;
            this.messageType = messageType;
            this.messageSubject = messageSubject;
            this.messageBodyGoogle = messageBodyGoogle;
            this.messageBodyApple = messageBodyApple;
        }

        public long Imei
        {
            get { return imei; }
        }
        public string Ctn
        {
            get { return ctn; }
        }
        public DateTime EventTime
        {
            get { return eventTime; }
        }
        public SpecialMessageType MessageType
        {
            get { return messageType; }
        }
        public string MessageSubject
        {
            get { return messageSubject; }
        }
        public string MessageBodyGoogle
        {
            get { return messageBodyGoogle; }
        }
        public string MessageBodyApple
        {
            get { return messageBodyApple; }
        }
    }

    public class ConvertFilesForm : Form
    {
        /// <summary>
        /// The numeric values are fixed explicitly. Cancel is 0 and also means that nothing has
        /// been chosen yet, which ShowDialog tests to decide whether to show the form.
        /// </summary>
        public enum ConvertFilesSelection : int { Cancel = 0, SelectedFile = 1, AllDownloadedFiles = 2, AllNewDataInFolder = 3, };

        /// <summary>
        /// ShowDialog reads this after the form closes. The constructor sets it first, and a click
        /// handler overwrites it just before calling Close.
        /// </summary>
        ConvertFilesSelection convertResult = ConvertFilesSelection.Cancel;

        /// <summary>
        /// Requires a non-null selectedFile, where an empty string means none, and at least one
        /// entry in downloadedFiles, because the data folder comes from the first entry. Only that
        /// one folder is scanned.
        /// </summary>
        private ConvertFilesForm(string selectedFile, string[] downloadedFiles, TxParametersType txType)
        {
            InitializeComponent();

            string dataFolder = Path.GetDirectoryName(downloadedFiles[0]);
            // Set to true by the first check that finds a candidate file. Every later check tests
            // it first and is skipped, so scanning stops at the first match.
            bool otherNewerFiles = false;
            int buttonCount;
            int heightDiff;

            // If there are newly created, unconverted files in the data folder (other than those chosen), then offer the option for them to convert them all
            if ((!otherNewerFiles) && txType == TxParametersType.Argos && (Directory.GetFiles(dataFolder, "*.ds").Length > 0))
                otherNewerFiles = true;

            // A Directory.GetFiles pattern with a three-letter extension also matches longer
            // extensions, so the length test keeps exact ones only. For example, "a.txt" passes
            // because its extension has 4 characters, while "a.txtx" has 5 and is skipped. For
            // .txt and .msg files, any exact match counts, whether it was downloaded or not.
            if ((!otherNewerFiles) && (txType == TxParametersType.Argos || txType == TxParametersType.Globalstar))
                foreach (string path in Directory.GetFiles(dataFolder, "*.txt"))
                    if (Path.GetExtension(path).Length == ".txt".Length)
                    {
                        otherNewerFiles = true;
                        break;
                    }

            // For .aws, .gdf and .idf files, a match counts only if its path is absent from
            // downloadedFiles. The comparison is ordinal, so the case and form of both paths must
            // be identical for a file to count as downloaded.
            if ((!otherNewerFiles) && txType == TxParametersType.Argos)
                foreach (string path in Directory.GetFiles(dataFolder, "*.aws"))
                    if (Path.GetExtension(path).Length == ".aws".Length)
                    {
                        bool downloaded = false;

                        foreach (string downloadedPath in downloadedFiles)
                            if (String.CompareOrdinal(downloadedPath, path) == 0)
                            {
                                downloaded = true;
                                break;
                            }

                        if (!downloaded)
                        {
                            otherNewerFiles = true;
                            break;
                        }
                    }

            if ((!otherNewerFiles) && txType == TxParametersType.Globalstar)
                foreach (string path in Directory.GetFiles(dataFolder, "*.gdf"))
                    if (Path.GetExtension(path).Length == ".gdf".Length)
                    {
                        bool downloaded = false;

                        foreach (string downloadedPath in downloadedFiles)
                            if (String.CompareOrdinal(downloadedPath, path) == 0)
                            {
                                downloaded = true;
                                break;
                            }

                        if (!downloaded)
                        {
                            otherNewerFiles = true;
                            break;
                        }
                    }


            if ((!otherNewerFiles) && txType == TxParametersType.Iridium)
                foreach (string path in Directory.GetFiles(dataFolder, "*.msg"))
                    if (Path.GetExtension(path).Length == ".msg".Length)
                    {
                        otherNewerFiles = true;
                        break;
                    }

            if ((!otherNewerFiles) && txType == TxParametersType.Iridium)
                foreach (string path in Directory.GetFiles(dataFolder, "*.idf"))
                    if (Path.GetExtension(path).Length == ".idf".Length)
                    {
                        bool downloaded = false;

                        foreach (string downloadedPath in downloadedFiles)
                            if (String.CompareOrdinal(downloadedPath, path) == 0)
                            {
                                downloaded = true;
                                break;
                            }

                        if (!downloaded)
                        {
                            otherNewerFiles = true;
                            break;
                        }
                    }

            // Adjust the link positions and picture visibility appropriately
            buttonCount = 0;
            // This is the vertical spacing between option rows, 35 with the designer positions (53
            // - 18). Each hidden row moves the rows below it up by this amount and shrinks the
            // form by the same. For example, when only the single-file row stays visible, the
            // other two rows are hidden and Height drops by 70.
            heightDiff = convertDownloadedFilesLink.Top - convertSelectedFileLink.Top;

            // The single-file row appears when a file was selected or exactly one file was
            // downloaded. Otherwise the two rows below move up one step.
            if (selectedFile.Length > 0)
            {
                ++buttonCount;

                convertSelectedFileLink.Visible = true;
                filePicture.Visible = true;
                convertSelectedFileLink.Text = "Convert only file " + Path.GetFileName(selectedFile);
            }
            else if (downloadedFiles.Length == 1)
            {
                ++buttonCount;

                convertSelectedFileLink.Visible = true;
                filePicture.Visible = true;
                convertSelectedFileLink.Text = "Convert only file " + Path.GetFileName(downloadedFiles[0]);
            }
            else
            {
                convertSelectedFileLink.Visible = false;
                filePicture.Visible = false;

                convertDownloadedFilesLink.Top -= heightDiff;
                filesPicture.Top -= heightDiff;
                convertEntireFolderLink.Top -= heightDiff;
                folderPicture.Top -= heightDiff;

                Height -= heightDiff;
            }

            // This row needs both another candidate file and more than one download. Whenever it
            // shows, the folder row shows too, so this row is never the only option.
            if (otherNewerFiles && downloadedFiles.Length > 1)
            {
                ++buttonCount;

                convertDownloadedFilesLink.Visible = true;
                filesPicture.Visible = true;
            }
            else
            {
                convertDownloadedFilesLink.Visible = false;
                filesPicture.Visible = false;

                convertEntireFolderLink.Top -= heightDiff;
                folderPicture.Top -= heightDiff;

                Height -= heightDiff;
            }

            // The folder row shows whenever the second row does, or when more than one file was
            // downloaded. Given at least one download, either the first row or this row is
            // visible, so buttonCount ends as 1, 2 or 3.
            if (otherNewerFiles || downloadedFiles.Length > 1)
            {
                ++buttonCount;

                convertEntireFolderLink.Visible = true;
                folderPicture.Visible = true;
            }
            else
            {
                convertEntireFolderLink.Visible = false;
                folderPicture.Visible = false;

                // This is the last row, so hiding it moves no other control and only shrinks the
                // form.
                Height -= heightDiff;
            }

            // If we're showing multiple options, then initialize their icon images
            if (selectedFile.Length > 0 || downloadedFiles.Length == 1)
            {
                // Each icon is loaded from a resource embedded alongside the MainForm type. The
                // image it replaces is disposed so its GDI resources are released at once rather
                // than at finalization.
                Image oldImage = filePicture.Image; filePicture.Image = new Bitmap(typeof(MainForm), "icons.file.ico"); if (oldImage != null) { oldImage.Dispose(); oldImage = null; }
            }
            if (otherNewerFiles && downloadedFiles.Length > 1)
            {
                Image oldImage = filesPicture.Image; filesPicture.Image = new Bitmap(typeof(MainForm), "icons.files.ico"); if (oldImage != null) { oldImage.Dispose(); oldImage = null; }
            }
            if (otherNewerFiles || downloadedFiles.Length > 1)
            {
                Image oldImage = folderPicture.Image; folderPicture.Image = new Bitmap(typeof(MainForm), "icons.folder.ico"); if (oldImage != null) { oldImage.Dispose(); oldImage = null; }
            }

            // If the user only has one conversion option, then return it without displaying this dialog
            if (buttonCount == 1)
                convertResult = (selectedFile.Length > 0 || downloadedFiles.Length == 1) ? ConvertFilesSelection.SelectedFile : ConvertFilesSelection.AllDownloadedFiles;
            else
                convertResult = ConvertFilesSelection.Cancel;
        }

        /// <summary>
        /// Used when no file is selected. It passes an empty string, which the constructor treats
        /// as no selection.
        /// </summary>
        public static ConvertFilesSelection ShowDialog(IWin32Window owner, string[] downloadedFiles, TxParametersType txType)
        {
            return ShowDialog(owner, String.Empty, downloadedFiles, txType);
        }

        /// <summary>
        /// The form is created and disposed inside this call, so callers receive only the resulting
        /// selection.
        /// </summary>
        public static ConvertFilesSelection ShowDialog(IWin32Window owner, string selectedFile, string[] downloadedFiles, TxParametersType txType)
        {
            ConvertFilesSelection result = ConvertFilesSelection.Cancel;

            using (ConvertFilesForm dlg = new ConvertFilesForm(selectedFile, downloadedFiles, txType))
            {
                // A non-Cancel value here means the constructor found only one visible row, and
                // the form is disposed without being shown. That lone row is either the
                // single-file row, giving SelectedFile, or the folder row, giving
                // AllDownloadedFiles.
                if (dlg.convertResult == ConvertFilesSelection.Cancel)
                    dlg.ShowDialog(owner);
                result = dlg.convertResult;
            }

            return result;
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Leaves convertResult untouched. Whenever the form is shown, the constructor has left
        /// that value at Cancel.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void convertSelectedFileLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            convertResult = ConvertFilesSelection.SelectedFile;
            Close();
        }

        /// <summary>
        /// This link and filesPicture_Click both store AllNewDataInFolder, so the label and its
        /// icon act the same.
        /// </summary>
        private void convertDownloadedFilesLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            convertResult = ConvertFilesSelection.AllNewDataInFolder;
            Close();
        }

        /// <summary>
        /// The link and its picture both return AllDownloadedFiles, the same value the constructor
        /// presets when this is the only option shown.
        /// </summary>
        private void convertEntireFolderLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            convertResult = ConvertFilesSelection.AllDownloadedFiles;
            Close();
        }

        private void filePicture_Click(object sender, EventArgs e)
        {
            convertResult = ConvertFilesSelection.SelectedFile;
            Close();
        }

        private void filesPicture_Click(object sender, EventArgs e)
        {
            convertResult = ConvertFilesSelection.AllNewDataInFolder;
            Close();
        }

        private void folderPicture_Click(object sender, EventArgs e)
        {
            convertResult = ConvertFilesSelection.AllDownloadedFiles;
            Close();
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private Button cancelButton;
        private LinkLabel convertSelectedFileLink;
        private LinkLabel convertDownloadedFilesLink;
        private LinkLabel convertEntireFolderLink;
        private PictureBox filePicture;
        private PictureBox filesPicture;
        private PictureBox folderPicture;

        /// <summary>
        /// The constructor's collapse arithmetic depends on the three rows sitting 35 apart: the
        /// links at y 18, 53 and 88, and the pictures at 16, 51 and 86. Moving any of these
        /// controls changes how far the lower rows shift and how much the form shrinks.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConvertFilesForm));
            cancelButton = new Button();
            convertSelectedFileLink = new LinkLabel();
            convertDownloadedFilesLink = new LinkLabel();
            convertEntireFolderLink = new LinkLabel();
            folderPicture = new PictureBox();
            filesPicture = new PictureBox();
            filePicture = new PictureBox();
            ((ISupportInitialize)(folderPicture)).BeginInit();
            ((ISupportInitialize)(filesPicture)).BeginInit();
            ((ISupportInitialize)(filePicture)).BeginInit();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            cancelButton.Location = new Point(297, 123);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(72, 24);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            cancelButton.Click += cancelButton_Click;
            // 
            // convertSelectedFileLink
            // 
            convertSelectedFileLink.AutoSize = true;
            convertSelectedFileLink.Location = new Point(29, 18);
            convertSelectedFileLink.Name = "convertSelectedFileLink";
            convertSelectedFileLink.Size = new Size(82, 13);
            convertSelectedFileLink.TabIndex = 4;
            convertSelectedFileLink.TabStop = true;
            convertSelectedFileLink.Text = "Convert only file";
            convertSelectedFileLink.LinkClicked += convertSelectedFileLink_LinkClicked;
            // 
            // convertDownloadedFilesLink
            // 
            convertDownloadedFilesLink.AutoSize = true;
            convertDownloadedFilesLink.Location = new Point(29, 53);
            convertDownloadedFilesLink.Name = "convertDownloadedFilesLink";
            convertDownloadedFilesLink.Size = new Size(169, 13);
            convertDownloadedFilesLink.TabIndex = 5;
            convertDownloadedFilesLink.TabStop = true;
            convertDownloadedFilesLink.Text = "Convert all newly downloaded files";
            convertDownloadedFilesLink.LinkClicked += convertDownloadedFilesLink_LinkClicked;
            // 
            // convertEntireFolderLink
            // 
            convertEntireFolderLink.AutoSize = true;
            convertEntireFolderLink.Location = new Point(29, 88);
            convertEntireFolderLink.Name = "convertEntireFolderLink";
            convertEntireFolderLink.Size = new Size(185, 13);
            convertEntireFolderLink.TabIndex = 6;
            convertEntireFolderLink.TabStop = true;
            convertEntireFolderLink.Text = "Convert all files in the download folder";
            convertEntireFolderLink.LinkClicked += convertEntireFolderLink_LinkClicked;
            // 
            // folderPicture
            // 
            folderPicture.Cursor = Cursors.Hand;
            folderPicture.Location = new Point(10, 86);
            folderPicture.Name = "folderPicture";
            folderPicture.Size = new Size(16, 16);
            folderPicture.SizeMode = PictureBoxSizeMode.StretchImage;
            folderPicture.TabIndex = 11;
            folderPicture.TabStop = false;
            folderPicture.Click += folderPicture_Click;
            // 
            // filesPicture
            // 
            filesPicture.Cursor = Cursors.Hand;
            filesPicture.Location = new Point(10, 51);
            filesPicture.Name = "filesPicture";
            filesPicture.Size = new Size(16, 16);
            filesPicture.SizeMode = PictureBoxSizeMode.StretchImage;
            filesPicture.TabIndex = 10;
            filesPicture.TabStop = false;
            filesPicture.Click += filesPicture_Click;
            // 
            // filePicture
            // 
            filePicture.Cursor = Cursors.Hand;
            filePicture.Location = new Point(10, 16);
            filePicture.Name = "filePicture";
            filePicture.Size = new Size(16, 16);
            filePicture.SizeMode = PictureBoxSizeMode.StretchImage;
            filePicture.TabIndex = 9;
            filePicture.TabStop = false;
            filePicture.Click += filePicture_Click;
            // 
            // ConvertAwsForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(381, 159);
            Controls.Add(folderPicture);
            Controls.Add(filesPicture);
            Controls.Add(filePicture);
            Controls.Add(convertEntireFolderLink);
            Controls.Add(convertDownloadedFilesLink);
            Controls.Add(convertSelectedFileLink);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConvertAwsForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Convert Downloaded Data?";
            ((ISupportInitialize)(folderPicture)).EndInit();
            ((ISupportInitialize)(filesPicture)).EndInit();
            ((ISupportInitialize)(filePicture)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }

}
