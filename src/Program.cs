using System;
using System.Windows.Forms;
using Zennetia.Windows;

namespace Zennetia.Tdc
{
    internal static class Program
    {
        /// <summary>
        /// One copy of the program runs at a time: a second one hands its file to the first and
        /// ends.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : string.Empty;
            if (!TDC.TakeMutex())
            {
                if (file.Length > 0)
                {
                    WindowHelper.SendFilename(file);
                }
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(file));
        }
    }
}
