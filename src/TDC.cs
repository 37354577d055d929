using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Program-wide constants: the assembly, the help file, and the folders and files the program
    /// keeps under the user's application-data folder.
    /// </summary>
    public static class TDC
    {
        /// <summary>
        /// Codes of the message types a unit writes in a decimal log field.
        /// </summary>
        public enum MessageType
        {
            Argos,
            Global,
            Iridium,
            Orbcomm0,
            Orbcomm1and2
        }

        /// <summary>
        /// The program's own assembly, for its name, version and embedded resources.
        /// </summary>
        public static readonly Assembly Assembly = typeof(TDC).Assembly;

        /// <summary>
        /// The compiled help file beside the program.
        /// </summary>
        public static readonly string HELP_FILENAME = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zennetia Data Converter.chm");

        /// <summary>
        /// When set, forms enlarge their fonts through StretchHelper.
        /// </summary>
        public static bool StetchMode;

        /// <summary>
        /// The program's folder under the user's application data. It is created on first use.
        /// </summary>
        public static string TDC_APPLICATION_DATA
        {
            get { return Folder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zennetia", "Zennetia Data Converter")); }
        }

        public static string TDC_SST_DATA
        {
            get { return Folder(Path.Combine(TDC_APPLICATION_DATA, "SST")); }
        }

        public static string TDC_EPHEMERIS_DATA
        {
            get { return Folder(Path.Combine(TDC_APPLICATION_DATA, "Ephemeris")); }
        }

        public static string TDC_POSITION_LOG_DATA
        {
            get { return Folder(Path.Combine(TDC_APPLICATION_DATA, "Position Log")); }
        }

        public static string TDC_PROCESSED_QFPS
        {
            get { return Folder(Path.Combine(TDC_APPLICATION_DATA, "Processed QFPs")); }
        }

        public static string TDC_LEAP_SECOND_LOG_FILE
        {
            get { return Path.Combine(TDC_APPLICATION_DATA, "Leap Seconds.log"); }
        }

        public static string TDC_QFP_CLOCK_DRIFT_LOG_FILE
        {
            get { return Path.Combine(TDC_APPLICATION_DATA, "QFP Clock Drift.log"); }
        }

        /// <summary>
        /// The single-instance mutex, held from the start of the program.
        /// </summary>
        private static Mutex instanceMutex;

        /// <summary>
        /// Takes the single-instance mutex; false when another copy of the program holds it.
        /// </summary>
        public static bool TakeMutex()
        {
            bool created;
            Mutex mutex = new Mutex(true, "Zennetia Data Converter", out created);
            if (created)
            {
                instanceMutex = mutex;
            }
            else
            {
                mutex.Close();
            }
            return created;
        }

        /// <summary>
        /// Releases the single-instance mutex when this process holds it.
        /// </summary>
        public static void ReleaseMutex()
        {
            if (instanceMutex != null)
            {
                instanceMutex.ReleaseMutex();
                instanceMutex.Close();
                instanceMutex = null;
            }
        }

        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
