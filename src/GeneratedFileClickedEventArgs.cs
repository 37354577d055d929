/*
 * Carries the file under a left-button release to GeneratedFileClicked handlers;
 * GeneratedReportsListView raises it only when a link was hit, so ClickedFile is non-null there.
 */
using System;

namespace Zennetia.Tdc
{
    public delegate void GeneratedFileClickedHandler(object sender, GeneratedFileClickedEventArgs eventArgs);

    /// <summary>
    /// The generated file whose link was clicked.
    /// </summary>
    public class GeneratedFileClickedEventArgs : EventArgs
    {
        public GeneratedFileClickedEventArgs(GeneratedFile clickedFile)
        {
            ClickedFile = clickedFile;
        }

        public GeneratedFile ClickedFile { get; private set; }
    }
}
