using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// A list view in which a sub-item whose Tag holds a GeneratedFile[] shows the names of those
    /// files as links; clicking one raises GeneratedFileClicked. The file names the sub-item's
    /// text holds become links, and the names it lacks follow the text. Everything else is drawn
    /// as usual, or by the owner's Draw handlers when OwnerDraw is set.
    /// </summary>
    public class GeneratedReportsListView : ListViewFillColumn
    {
        private bool drawnByOwner;

        public event GeneratedFileClickedHandler GeneratedFileClicked;

        public GeneratedReportsListView()
        {
            base.OwnerDraw = true;
        }

        /// <summary>
        /// Set when the owner's Draw handlers draw the items; the links are drawn here all the
        /// same.
        /// </summary>
        public new bool OwnerDraw
        {
            get { return drawnByOwner; }
            set { drawnByOwner = value; }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = !drawnByOwner;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = !drawnByOwner && View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = !drawnByOwner;
            base.OnDrawSubItem(e);
            if (!(e.SubItem.Tag is GeneratedFile[]))
            {
                return;
            }
            e.DrawDefault = false;
            Rectangle bounds = TextBounds(e.Item, e.ColumnIndex, e.Bounds);
            if (e.Item.Selected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);
            }
            else
            {
                e.DrawBackground();
            }
            using (Font linkFont = new Font(Font, FontStyle.Underline))
            {
                foreach (KeyValuePair<Rectangle, KeyValuePair<string, GeneratedFile>> part in PartAreas(e.SubItem, bounds))
                {
                    Color color = e.Item.Selected ? SystemColors.HighlightText : part.Value.Value != null ? LinkColor : e.SubItem.ForeColor;
                    TextRenderer.DrawText(e.Graphics, part.Value.Key, part.Value.Value != null ? linkFont : Font, part.Key, color, TextFlags);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor = LinkAt(e.Location) != null ? Cursors.Hand : Cursors.Default;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            GeneratedFile file = e.Button == MouseButtons.Left ? LinkAt(e.Location) : null;
            if (file != null)
            {
                GeneratedFileClicked?.Invoke(this, new GeneratedFileClickedEventArgs(file));
            }
        }

        private static Color LinkColor
        {
            get { return Color.Blue; }
        }

        private const TextFormatFlags TextFlags = TextFormatFlags.NoPadding | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;

        private GeneratedFile LinkAt(Point location)
        {
            // A point outside the client area holds no link (Mono's HitTest throws for one).
            if (!ClientRectangle.Contains(location))
            {
                return null;
            }
            ListViewHitTestInfo hit = HitTest(location);
            if (hit.Item == null || hit.SubItem == null || !(hit.SubItem.Tag is GeneratedFile[]))
            {
                return null;
            }
            int column = hit.Item.SubItems.IndexOf(hit.SubItem);
            foreach (KeyValuePair<Rectangle, KeyValuePair<string, GeneratedFile>> part in PartAreas(hit.SubItem, TextBounds(hit.Item, column, hit.SubItem.Bounds)))
            {
                if (part.Value.Value != null && part.Key.Contains(location))
                {
                    return part.Value.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// The sub-item's area less a margin, and, in the first column, less the check box.
        /// </summary>
        private Rectangle TextBounds(ListViewItem item, int column, Rectangle bounds)
        {
            if (column == 0 && Columns.Count > 0)
            {
                bounds.Width = Columns[0].Width;
                if (CheckBoxes)
                {
                    bounds.X += 16;
                    bounds.Width -= 16;
                }
            }
            bounds.X += 3;
            bounds.Width -= 3;
            return bounds;
        }

        /// <summary>
        /// Where each part of the sub-item's text lies, side by side from the left.
        /// </summary>
        private IEnumerable<KeyValuePair<Rectangle, KeyValuePair<string, GeneratedFile>>> PartAreas(ListViewItem.ListViewSubItem subItem, Rectangle bounds)
        {
            GeneratedFile[] files = (GeneratedFile[])subItem.Tag;
            List<KeyValuePair<string, GeneratedFile>> parts = GeneratedReportsTextBox.LinkParts(subItem.Text, files);
            foreach (GeneratedFile file in files)
            {
                if (!parts.Exists(part => part.Value == file))
                {
                    parts.Add(new KeyValuePair<string, GeneratedFile>(parts.Count > 1 || subItem.Text.Length > 0 ? " " : string.Empty, null));
                    parts.Add(new KeyValuePair<string, GeneratedFile>(System.IO.Path.GetFileName(file.DisplayName), file));
                }
            }
            int x = bounds.X;
            foreach (KeyValuePair<string, GeneratedFile> part in parts)
            {
                // Measured with a closing mark, as a trailing space alone would not count.
                int width = TextRenderer.MeasureText(part.Key + "|", Font, bounds.Size, TextFlags).Width - TextRenderer.MeasureText("|", Font, bounds.Size, TextFlags).Width;
                yield return new KeyValuePair<Rectangle, KeyValuePair<string, GeneratedFile>>(new Rectangle(x, bounds.Y, width, bounds.Height), part);
                x += width;
            }
        }
    }
}
