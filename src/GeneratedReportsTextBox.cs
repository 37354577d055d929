using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// A read-only box of result text in which the names of the generated files are links.
    /// Clicking one raises GeneratedFileClicked.
    /// </summary>
    public class GeneratedReportsTextBox : LinkLabel
    {
        private GeneratedFile[] generatedFiles = new GeneratedFile[0];

        public event GeneratedFileClickedHandler GeneratedFileClicked;

        public GeneratedReportsTextBox()
        {
            AutoSize = false;
            BorderStyle = BorderStyle.Fixed3D;
            BackColor = SystemColors.Window;
            Padding = new Padding(2);
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                SetLinks();
            }
        }

        /// <summary>
        /// The files whose names are links; setting null clears them, and an empty array reads
        /// back.
        /// </summary>
        public GeneratedFile[] GeneratedFiles
        {
            get { return generatedFiles; }
            set
            {
                generatedFiles = value ?? new GeneratedFile[0];
                SetLinks();
            }
        }

        /// <summary>
        /// Splits the text into parts that are plain (no file) and parts that name a generated
        /// file, taking the file name of each file's display name at its first place after the part
        /// before. Files whose names the text does not hold are left out.
        /// </summary>
        internal static List<KeyValuePair<string, GeneratedFile>> LinkParts(string text, GeneratedFile[] files)
        {
            List<KeyValuePair<string, GeneratedFile>> parts = new List<KeyValuePair<string, GeneratedFile>>();
            int position = 0;
            foreach (GeneratedFile file in files ?? new GeneratedFile[0])
            {
                string name = System.IO.Path.GetFileName(file.DisplayName);
                int start = name.Length == 0 ? -1 : text.IndexOf(name, position, StringComparison.Ordinal);
                if (start >= 0)
                {
                    parts.Add(new KeyValuePair<string, GeneratedFile>(text.Substring(position, start - position), null));
                    parts.Add(new KeyValuePair<string, GeneratedFile>(name, file));
                    position = start + name.Length;
                }
            }
            parts.Add(new KeyValuePair<string, GeneratedFile>(text.Substring(position), null));
            return parts;
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            GeneratedFileClicked?.Invoke(this, new GeneratedFileClickedEventArgs((GeneratedFile)e.Link.LinkData));
        }

        private void SetLinks()
        {
            Links.Clear();
            int start = 0;
            foreach (KeyValuePair<string, GeneratedFile> part in LinkParts(base.Text, generatedFiles))
            {
                if (part.Value != null)
                {
                    Links.Add(start, part.Key.Length, part.Value);
                }
                start += part.Key.Length;
            }
        }
    }
}
