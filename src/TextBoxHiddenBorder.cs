using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// A text box drawn without a border, for a value that reads like a label but can be selected
    /// and copied.
    /// </summary>
    public class TextBoxHiddenBorder : TextBox
    {
        public TextBoxHiddenBorder()
        {
            BorderStyle = BorderStyle.None;
        }
    }
}
