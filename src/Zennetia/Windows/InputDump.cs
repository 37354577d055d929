using System.Windows.Forms;

namespace Zennetia.Windows
{
    /// <summary>
    /// A message filter that drops the user's keyboard and mouse input, so that nothing typed or
    /// clicked reaches a window while it closes.
    /// </summary>
    public class InputDump : IMessageFilter
    {
        private const int WM_KEYFIRST = 0x0100;
        private const int WM_KEYLAST = 0x0109;
        private const int WM_MOUSEFIRST = 0x0200;
        private const int WM_MOUSELAST = 0x020E;
        private const int WM_NCMOUSEFIRST = 0x00A0;
        private const int WM_NCMOUSELAST = 0x00AD;

        public void StartIgnoringUserInput()
        {
            Application.AddMessageFilter(this);
        }

        public void StopIgnoringUserInput()
        {
            Application.RemoveMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            return (m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST) || (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST) ||
                (m.Msg >= WM_NCMOUSEFIRST && m.Msg <= WM_NCMOUSELAST);
        }
    }
}
