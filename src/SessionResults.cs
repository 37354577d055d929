/*
 * Holds what the last session with one SST unit produced. SstTransferForm writes these properties
 * on the UI thread, partly as each step succeeds and the rest once the session ends. The two
 * counts add up over all sessions.
 */
namespace Zennetia.Tdc
{
    /// <summary>
    /// What an SST unit's last session brought: downloads, its current location, blackout and link figures.
    /// </summary>
    public abstract class SessionResults
    {
        /// <summary>
        /// UTC ticks of the session's start, stamped even when the session fails.
        /// </summary>
        public abstract long SessionTime { get; set; }

        /// <summary>
        /// Whole seconds, truncated.
        /// </summary>
        public abstract int SessionDuration { get; set; }

        public abstract string DownloadDataPath { get; set; }

        public abstract int SuccessfulCount { get; set; }

        public abstract int FailedCount { get; set; }

        /// <summary>
        /// Byte length of the .tsf file, cast to int.
        /// </summary>
        public abstract int DownloadDataSize { get; set; }

        public abstract DownloadDataType DownloadType { get; set; }

        public abstract long DownloadFromDate { get; set; }

        public abstract long DownloadToDate { get; set; }

        public abstract string TestFilePath { get; set; }

        public abstract DownloadTestFileType TestFileType { get; set; }

        /// <summary>
        /// Ticks converted from the unit's fix time in Unix seconds.
        /// </summary>
        public abstract long CurrentFixTime { get; set; }

        /// <summary>
        /// NoFix leaves the other Current values as an earlier fix set them.
        /// </summary>
        public abstract CurrentLocationFixStatusType CurrentFixStatus { get; set; }

        public abstract double CurrentLatitude { get; set; }

        public abstract double CurrentLongitude { get; set; }

        public abstract int CurrentAltitude { get; set; }

        public abstract double CurrentHorizontalError { get; set; }

        public abstract double CurrentPDOP { get; set; }

        public abstract long BlackoutStartTime { get; set; }

        public abstract long BlackoutEndTime { get; set; }

        public abstract string TransferTpfPath { get; set; }

        public abstract int TransferTpfSize { get; set; }

        public abstract ParameterTranferType TransferTpfType { get; set; }

        public abstract string StatsPath { get; set; }

        /// <summary>
        /// The transfer form stores the last signal value the modem reported, or 0 if none came.
        /// </summary>
        public abstract int AverageSignalStrength { get; set; }

        public abstract int AverageTxRate { get; set; }

        public abstract int BytesReceived { get; set; }

        public abstract int BytesSent { get; set; }

        public abstract string DebugFilePath { get; set; }

        public abstract string PacketLogFilePath { get; set; }
    }
}
