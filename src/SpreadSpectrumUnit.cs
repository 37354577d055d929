/*
 * Keeps one unit's link settings and next-session settings. SstTransferForm copies the session
 * settings to locals on the UI thread when it starts a session, so later changes apply only to the
 * next session.
 */
namespace Zennetia.Tdc
{
    /// <summary>
    /// An SST unit the user keeps in My SST Units: how to reach it and what its next session does. Times are UTC ticks unless named otherwise.
    /// </summary>
    public abstract class SpreadSpectrumUnit
    {
        public abstract string Ctn { get; set; }

        public abstract string Comment { get; set; }

        /// <summary>
        /// Passed to the communicator together with the CTN when a session connects.
        /// </summary>
        public abstract string Password { get; set; }

        public abstract CodingType Coding { get; set; }

        public abstract string Vhf { get; set; }

        public abstract FrequencySetType FrequencySet { get; set; }

        public abstract string DefaultBlackoutDuration { get; set; }

        public abstract long OnTimeCalculationTimeStamp { get; set; }

        public abstract long OnTimeCalculationAttemptTimeStamp { get; set; }

        public abstract long SstStartOnTime { get; set; }

        public abstract long SstEndOnTime { get; set; }

        public abstract long VhfStartOnTime { get; set; }

        public abstract long VhfEndOnTime { get; set; }

        public abstract byte StartingChannel { get; set; }

        public abstract DownloadDataType DownloadData { get; set; }

        /// <summary>
        /// Only the date part is used, and the range runs to the last second of the To date.
        /// </summary>
        public abstract long DownloadFromDate { get; set; }

        public abstract long DownloadToDate { get; set; }

        public abstract DownloadTestFileType DownloadTestFile { get; set; }

        public abstract bool DownloadSystemEvents { get; set; }

        public abstract bool AcquireNewPosition { get; set; }

        /// <summary>
        /// Unix seconds, or one of the BlackoutPeriodType values Disabled, Default or Cancel.
        /// </summary>
        public abstract uint BlackoutPeriodEndTime { get; set; }

        public abstract ParameterTranferType ParametersTranfer { get; set; }

        /// <summary>
        /// Used only when ParametersTranfer is Upload.
        /// </summary>
        public abstract string UploadFilePath { get; set; }

        /// <summary>
        /// UTC ticks set as a session starts, whatever its outcome.
        /// </summary>
        public abstract long LastAttemptTime { get; set; }

        public abstract void Delete();

        public abstract SessionResults Results { get; }
    }
}
