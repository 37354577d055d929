using System;
using System.Windows.Forms;

namespace Zennetia.Windows
{
    /// <summary>
    /// Shortens text with an ellipsis so that it fits a control, together with the other text
    /// shown beside it there.
    /// </summary>
    public static class ShellHelper
    {
        private const string Ellipsis = "...";

        /// <summary>
        /// Keeps the start of a path and as much of its end as fits: "/data/.../2024/file.ds".
        /// </summary>
        public static string CompactPath(string path, Control control)
        {
            return CompactPath(path, control, string.Empty);
        }

        public static string CompactPath(string path, Control control, string otherText)
        {
            int keepStart = path.IndexOfAny(new[] { '\\', '/' }, Math.Min(path.Length, 3)) + 1;
            return Compact(path, control, otherText, AvailableWidth(control), removed =>
                keepStart <= 0 || removed > path.Length - keepStart
                    ? Ellipsis + path.Substring(Math.Min(path.Length, removed))
                    : path.Substring(0, keepStart) + Ellipsis + path.Substring(keepStart + removed));
        }

        /// <summary>
        /// Keeps as much of the start of the text as fits: "Elk seven of the...".
        /// </summary>
        public static string CompactString(string text, Control control)
        {
            return CompactString(text, control, string.Empty);
        }

        public static string CompactString(string text, Control control, string otherText)
        {
            return text.CompactString(control, otherText, AvailableWidth(control));
        }

        public static string CompactString(this string text, Control control, string otherText, int width)
        {
            return Compact(text, control, otherText, width, removed => text.Substring(0, text.Length - removed) + Ellipsis);
        }

        private static int AvailableWidth(Control control)
        {
            return control.ClientSize.Width - SystemInformation.Border3DSize.Width * 2;
        }

        /// <summary>
        /// The text as it is when it fits; else the shortest cut of it, removing ever more
        /// characters, that fits with the other text.
        /// </summary>
        private static string Compact(string text, Control control, string otherText, int width, Func<int, string> cut)
        {
            Func<string, bool> fits = candidate => TextRenderer.MeasureText(candidate + otherText, control.Font).Width <= width;
            if (text.Length == 0 || fits(text))
            {
                return text;
            }
            int removed = 1;
            while (removed < text.Length && !fits(cut(removed)))
            {
                removed++;
            }
            return cut(removed);
        }
    }
}
