using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zennetia.Windows
{
    /// <summary>
    /// Restores stored window bounds, brings windows forward, and reads the filename that another
    /// copy of the program sends to this one.
    /// </summary>
    public static class WindowHelper
    {
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Marks a WM_COPYDATA message that carries a filename.
        /// </summary>
        public static readonly IntPtr SendFilenameId = new IntPtr(0x5444_4346);

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Puts the form at the stored bounds, kept within the screen it falls on and no smaller
        /// than the form's minimum size.
        /// </summary>
        public static void RestoreStoredFormBounds(Form form, Rectangle bounds)
        {
            Rectangle area = Screen.GetWorkingArea(bounds);
            bounds.Width = Math.Min(Math.Max(bounds.Width, form.MinimumSize.Width), area.Width);
            bounds.Height = Math.Min(Math.Max(bounds.Height, form.MinimumSize.Height), area.Height);
            bounds.X = Math.Max(area.Left, Math.Min(bounds.X, area.Right - bounds.Width));
            bounds.Y = Math.Max(area.Top, Math.Min(bounds.Y, area.Bottom - bounds.Height));
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = bounds;
        }

        /// <summary>
        /// Gives the form the stored size and leaves its location alone.
        /// </summary>
        public static void RestoreStoredFormSizeNotLocation(Form form, Rectangle bounds)
        {
            form.Size = new Size(Math.Max(bounds.Width, form.MinimumSize.Width), Math.Max(bounds.Height, form.MinimumSize.Height));
        }

        /// <summary>
        /// Shows the form, restores it if minimized, and brings it to the front.
        /// </summary>
        public static void ActivateForm(Form form)
        {
            form.Show();
            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }
            form.BringToFront();
            form.Activate();
        }

        /// <summary>
        /// Whether the message carries a filename sent by another copy of the program; the
        /// filename is given back.
        /// </summary>
        public static bool IsSendFilenameMessage(ref Message m, out string filename)
        {
            filename = null;
            if (m.Msg != WM_COPYDATA || m.LParam == IntPtr.Zero)
            {
                return false;
            }
            COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
            if (data.dwData != SendFilenameId)
            {
                return false;
            }
            filename = Marshal.PtrToStringUni(data.lpData, data.cbData / 2).TrimEnd('\0');
            return true;
        }
    }
}
