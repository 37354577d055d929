using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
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

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr window, int message, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Sends the filename to the main window of the other copy of the program that runs;
        /// false when none takes it.
        /// </summary>
        public static bool SendFilename(string filename)
        {
            using (Process current = Process.GetCurrentProcess())
            {
                foreach (Process other in Process.GetProcessesByName(current.ProcessName).Where(p => p.Id != current.Id && p.MainWindowHandle != IntPtr.Zero))
                {
                    IntPtr text = Marshal.StringToHGlobalUni(filename + "\0");
                    try
                    {
                        COPYDATASTRUCT data = new COPYDATASTRUCT { dwData = SendFilenameId, cbData = (filename.Length + 1) * 2, lpData = text };
                        return SendMessage(other.MainWindowHandle, WM_COPYDATA, IntPtr.Zero, ref data) != IntPtr.Zero;
                    }
                    catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
                    {
                        return false;
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(text);
                    }
                }
            }
            return false;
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
