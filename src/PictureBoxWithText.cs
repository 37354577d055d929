/*
 * Paints its Text, centered and without padding, over whatever the base picture box draws.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// A picture box that shows its Text centered over its image.
    /// </summary>
    public class PictureBoxWithText : PictureBox
    {
        /// <summary>
        /// These attributes show the Text property in the designer and in code completion.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Repaints so the new text appears.
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // Drawn after the base paint so the text lies on top of the image.
            TextRenderer.DrawText(pe.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }
}
