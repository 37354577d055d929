using System;
using System.IO;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Checks a path the user typed for a file the program writes, and asks for one.
    /// </summary>
    public static class SaveFileHelper
    {
        /// <summary>
        /// The typed path made whole: a relative path is placed in the default folder and a
        /// filename without extension gets the default extension. Returns "" when the path holds
        /// invalid characters or its folder does not exist.
        /// </summary>
        public static string DetermineValidPath(string path, string defaultFolder, string defaultExtension)
        {
            try
            {
                if (!Path.IsPathRooted(path))
                {
                    path = Path.Combine(defaultFolder, path);
                }
                path = Path.GetFullPath(path);
                if (PathContainsFilename(path) && !Path.HasExtension(path))
                {
                    path += defaultExtension;
                }
                return Directory.Exists(GetDirectoryName(path)) ? path : string.Empty;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Whether the path names a file rather than only a folder.
        /// </summary>
        public static bool PathContainsFilename(string path)
        {
            return path.Length > 0 && Path.GetFileName(path).Length > 0 && !Directory.Exists(path);
        }

        /// <summary>
        /// Whether the file can be written: an existing file is opened for writing, a new one is
        /// created and removed again.
        /// </summary>
        public static bool FileIsAccessible(string path)
        {
            bool existed = File.Exists(path);
            try
            {
                using (new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                }
                if (!existed)
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return false;
            }
        }

        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(Path.GetFullPath(path));
        }

        /// <summary>
        /// Asks for a file to save, starting from the current file or else the folder. Returns ""
        /// when the user cancels.
        /// </summary>
        public static string SaveFilePrompt(IWin32Window owner, string currentFile, string folder, string extension, string filter, string title, bool overwritePrompt = true)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = title;
                dialog.Filter = filter;
                dialog.DefaultExt = extension;
                dialog.OverwritePrompt = overwritePrompt;
                dialog.InitialDirectory = PathContainsFilename(currentFile) && Directory.Exists(Path.GetDirectoryName(currentFile))
                    ? Path.GetDirectoryName(currentFile) : folder;
                dialog.FileName = PathContainsFilename(currentFile) ? Path.GetFileName(currentFile) : string.Empty;
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }
    }
}
