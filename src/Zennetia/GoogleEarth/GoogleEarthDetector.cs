using System;
using System.IO;
using System.Linq;

namespace Zennetia.GoogleEarth
{
    /// <summary>
    /// Tells whether Google Earth, the program that opens the KML reports, is installed: its
    /// program is in a folder of the PATH or in Google Earth Pro's install folder.
    /// </summary>
    public static class GoogleEarthDetector
    {
        private static readonly string[] ProgramNames = { "googleearth.exe", "googleearth", "google-earth-pro" };

        public static bool Installed
        {
            get
            {
                string[] folders = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
                    .Concat(new[] {
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Google", "Google Earth Pro", "client"),
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Google", "Google Earth Pro", "client"),
                        "/opt/google/earth/pro" })
                    .ToArray();
                return folders.Any(folder => folder.Length > 0 && ProgramNames.Any(name => File.Exists(Path.Combine(folder, name))));
            }
        }
    }
}
