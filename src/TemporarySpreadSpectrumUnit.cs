/*
 * Holds a spread-spectrum unit's settings and its last session's results as plain in-memory
 * fields, with no validation. Each getter returns its field and each setter stores the value as
 * given. A new unit therefore reads type defaults: null strings, zero numbers and times, false
 * flags and each enum's zero value. A unit owns one TemporarySessionResults object, created with
 * it and reached only through Results, which callers fill in place. Hashing follows the CTN,
 * equality is left to the base class, and Delete does nothing.
 */
namespace Zennetia.Tdc
{
    public class TemporarySpreadSpectrumUnit : SpreadSpectrumUnit
    {
        /// <summary>
        /// Apart from sessionResults, these fields are assigned only in their own setters, so each
        /// reads its default until that setter runs.
        /// </summary>
        private string ctn;
        private string comment;
        private string password;
        private CodingType coding;        
        private string vhf;
        private FrequencySetType frequencySet;
        /// <summary>
        /// The duration is kept as text and never parsed here, so a non-numeric value is stored and
        /// returned unchanged.
        /// </summary>
        private string defaultBlackoutDuration;
        /// <summary>
        /// The success stamp and the attempt stamp are set separately, so nothing keeps the success
        /// time at or before the attempt time.
        /// </summary>
        private long onTimeCalculationTimestamp;
        private long onTimeCalculationAttemptTimeStamp;
        /// <summary>
        /// The SST and VHF on-time bounds are separate longs, and nothing checks that an end
        /// follows its start.
        /// </summary>
        private long sstStartOnTime;
        private long sstEndOnTime;
        private long vhfStartOnTime;
        private long vhfEndOnTime;
        /// <summary>
        /// A byte limits the channel to 0 to 255. An unchecked cast of 256 from an int yields 0
        /// before the value reaches the setter.
        /// </summary>
        private byte startingChannel;
        private DownloadDataType downloadData;
        /// <summary>
        /// The download from-date and to-date are never compared, so a from-date later than the
        /// to-date is kept as set.
        /// </summary>
        private long downloadFromDate;
        private long downloadToDate;
        private DownloadTestFileType downloadTestFile;
        private bool downloadSystemEvents;
        private bool acquireNewPosition;
        /// <summary>
        /// This is unsigned, unlike the long blackout times in the session results. A new unit
        /// reads 0, and no negative value can be stored.
        /// </summary>
        private uint blackoutPeriodEndTime;
        private ParameterTranferType parametersTransfer;
        /// <summary>
        /// Only the path string is kept; no file is opened or checked here.
        /// </summary>
        private string uploadFilePath;
        private long lastAttemptTime;


        /// <summary>
        /// CTN of transmitter.
        /// </summary>		
        public override string Ctn
        {
            get { return ctn; }
            // Changing the CTN changes GetHashCode. A unit already held in a hash-based set or
            // used as a dictionary key will no longer be found there after this setter runs.
            set { ctn = value; }				
        }

        /// <summary>
        /// Note/comment for transmitter.
        /// </summary>		
        public override string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        
        /// <summary>
        /// Password for unit, if any.
        /// </summary>
        public override string Password
        {
            // Returned exactly as stored, so it stays null until a password is set on this
            // instance.
            get { return password; }
            set { password = value; }
        }

        /// <summary>	
        /// Unit's coding.	
        /// </summary>
        public override CodingType Coding
        {
            get { return coding; }
            set { coding = value; }
        }


		/// <summary>
		/// VHF assigned to mortality switch, if and only if CTN is a VHF assignment.
		/// </summary>
        public override string Vhf
        {
            // Nothing ties this value to Ctn, so the pairing in the summary is kept only by
            // callers.
            get { return vhf; }
            set { vhf = value; }
        }


        /// <summary>
        /// Unit's frequency set.
        /// </summary>
        public override FrequencySetType FrequencySet
		{
			get { return frequencySet; }
			set { frequencySet = value; }
        }

        /// <summary>
        /// Default blackout duration, in hours, after which location fails may result in a blackout period
        /// of equal hours.
        /// </summary>
        public override string DefaultBlackoutDuration
        {
            get { return defaultBlackoutDuration; }
            set { defaultBlackoutDuration = value; }
        }


        /// <summary>
        /// Time on-time calc was attempted and returned OK (UNIX time).
        /// </summary>			
        public override long OnTimeCalculationTimeStamp
        {
            get { return onTimeCalculationTimestamp; }
            set { onTimeCalculationTimestamp = value; }
        }

        /// <summary>
        /// Time of last attempt to calculate On Time.
        /// </summary>
        public override long OnTimeCalculationAttemptTimeStamp
        {
            get { return onTimeCalculationAttemptTimeStamp; }
            set { onTimeCalculationAttemptTimeStamp = value; }
        }


        /// <summary>
        /// Transmitter's SST on-time start times.
        /// </summary>
        public override long SstStartOnTime
        {
            get { return sstStartOnTime; }
            set { sstStartOnTime = value; }
        }


        /// <summary>
        /// Transmitter's SST on-time end time.
        /// </summary>
        public override long SstEndOnTime
        {
            get { return sstEndOnTime; }
            set { sstEndOnTime = value; }
        }

		/// <summary>
		/// Transmitter's VHF on-time start time.
		/// </summary>		
		public override long VhfStartOnTime
        {
            get { return vhfStartOnTime; }
            set { vhfStartOnTime = value; }
        }

		/// <summary>
		/// Transmitter's VHF on-time end time.
		/// </summary>		
		public override long VhfEndOnTime
        {
            get { return vhfEndOnTime; }
            set { vhfEndOnTime = value; }
        }


        /// <summary>
        /// Unit's starting channel.
        /// </summary>       
        public override byte StartingChannel
        {
            get { return startingChannel; }
            set { startingChannel = value; }
        }


        /// <summary>
        /// Type and of data to download on next session.
        /// </summary>
        public override DownloadDataType DownloadData
        {
            get { return downloadData; }
            set { downloadData = value; }
        }

        /// <summary>
        /// Date to begin downloading location times.
        /// </summary>
        public override long DownloadFromDate
        {
            get { return downloadFromDate; }
            set { downloadFromDate = value; }
        }

        /// <summary>
        /// Date to end downloading location times.
        /// </summary>
        public override long DownloadToDate
        {
            get { return downloadToDate; }
            set { downloadToDate = value; }
        }

        /// <summary>
        /// Test file types to be downloaded on next session.
        /// </summary>
        public override DownloadTestFileType DownloadTestFile
        {
            get { return downloadTestFile; }
            set { downloadTestFile = value; }
        }

        /// <summary>
        /// Flag to download system events files on next session.
        /// </summary>
        public override bool DownloadSystemEvents
        {
            get { return downloadSystemEvents; }
            set { downloadSystemEvents = value; }
        }

        /// <summary>
        /// Indicates that the unit should acquire a new position on next session.
        /// </summary>
        public override bool AcquireNewPosition
        {
            get { return acquireNewPosition; }
            set { acquireNewPosition = value; }
        }

        /// <summary>
        /// Blackout end time, or 0 if none.
        /// </summary>
        public override uint BlackoutPeriodEndTime
        {
            get { return blackoutPeriodEndTime; }
            set { blackoutPeriodEndTime = value; }
        }

        /// <summary>
        /// Parameter transfer type.
        /// </summary>
        public override ParameterTranferType ParametersTranfer
        {
            get { return parametersTransfer; }
            set { parametersTransfer = value; }
        }

        /// <summary>
        /// Parameter extra file upload path 
        /// </summary>
        public override string UploadFilePath
        {
            get { return uploadFilePath; }
            set { uploadFilePath = value; }
        }

        /// <summary>
        /// Last attempt time.
        /// </summary>
        public override long LastAttemptTime
        {
            get { return lastAttemptTime; }
            set { lastAttemptTime = value; }
        }

        public override void Delete()
        {
            //quite intentionally does nothing at this time
        }

        /// <summary>
        /// Created once with the unit and never replaced. Every read of Results returns this same
        /// object, and writes made through it stay on this unit.
        /// </summary>
        private TemporarySessionResults sessionResults = new TemporarySessionResults();

        public override SessionResults Results
        {
            // Exposed as the base SessionResults type; the concrete class is private, so callers
            // reach it only through this property.
            get { return sessionResults; }
        }

        public override bool Equals(object obj)
        {
            // Equality is whatever the base class defines, while the hash below comes from the CTN
            // alone.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // A null CTN maps to 0, so all units without a CTN share one hash. Otherwise the
            // string's own hash is used, so units with the same CTN, such as "A1", always collide.
            return (ctn == null) ? 0 : ctn.GetHashCode();
        }

        /// <summary>
        /// A property bag for one session's outcome. Each member stores and returns its field
        /// unchanged, and the class is private, so only Results hands it out.
        /// </summary>
        private class TemporarySessionResults : SessionResults
        {
            /// <summary>
            /// The session time is a long and the duration an int; neither is checked or converted
            /// here.
            /// </summary>
            private long sessionTime;
            private int sessionDuration;
            private string downloadDataPath;
            /// <summary>
            /// The success and fail counts are independent ints, and nothing keeps them
            /// non-negative or in step with any total.
            /// </summary>
            private int successfulCount;
            private int failedCount;
            /// <summary>
            /// The size is an int, so the largest size it can hold is 2,147,483,647.
            /// </summary>
            private int downloadDataSize;
            /// <summary>
            /// These mirror the unit's DownloadData, DownloadFromDate and DownloadToDate but are
            /// separate fields; setting one side does not update the other.
            /// </summary>
            private DownloadDataType downloadType;
            private long downloadFromDate;
            private long downloadToDate;
            private string testFilePath;
            private DownloadTestFileType testFileType;
            /// <summary>
            /// Fix values start at latitude 0.0, longitude 0.0, altitude 0 and the status enum's
            /// zero value. No range check applies, so a latitude of 95.0 is kept as given.
            /// </summary>
            private long currentFixTime;
            private CurrentLocationFixStatusType currentFixStatus;
            private double currentLatitude;
            private double currentLongitude;
            private int currentAltitude;
            private double currentHorizontalError;
            private double currentPDOP;
            /// <summary>
            /// These blackout bounds are longs, while the unit's BlackoutPeriodEndTime is a uint.
            /// Copying between them needs a cast, and a long below 0 or above 4,294,967,295 does
            /// not fit.
            /// </summary>
            private long blackoutStartTime;
            private long blackoutEndTime;
            /// <summary>
            /// The transfer file type uses the same ParameterTranferType as the unit's
            /// ParametersTranfer setting, but the two are stored apart.
            /// </summary>
            private string transferTpfPath;
            private int transferTpfSize;
            private ParameterTranferType transferTpfType;
            private string statsPath;
            /// <summary>
            /// The link statistics are ints, so the byte counters top out at 2,147,483,647.
            /// </summary>
            private int averageSignalStrength;
            private int averageTxRate;
            private int bytesReceived;
            private int bytesSent;
            private string debugFilePath;
            
            /// <summary>
            /// Like the other path strings here, this stays null until set and is returned as
            /// given, with no file check.
            /// </summary>
            private string packetLogFilePath;

            public override long SessionTime
            {
                get { return sessionTime; }
                set { sessionTime = value; }
            }

            public override int SessionDuration
            {
                get { return sessionDuration; }
                set { sessionDuration = value; }
            }

            public override string DownloadDataPath
            {
                get { return downloadDataPath; }
                set { downloadDataPath = value; }
            }

            public override int SuccessfulCount
            {
                get { return successfulCount; }
                set { successfulCount = value; }
            }

            public override int FailedCount
            {
                get { return failedCount; }
                set { failedCount = value; }
            }

            public override int DownloadDataSize
            {
                get { return downloadDataSize; }
                set { downloadDataSize = value; }
            }

            public override DownloadDataType DownloadType
            {
                get { return downloadType; }
                set { downloadType = value; }
            }

            public override long DownloadFromDate
            {
                get { return downloadFromDate; }
                set { downloadFromDate = value; }
            }

            public override long DownloadToDate
            {
                get { return downloadToDate; }
                set { downloadToDate = value; }
            }

            public override string TestFilePath
            {
                get { return testFilePath; }
                set { testFilePath = value; }
            }

            public override DownloadTestFileType TestFileType
            {
                get { return testFileType; }
                set { testFileType = value; }
            }

            public override long CurrentFixTime
            {
                get { return currentFixTime; }
                set { currentFixTime = value; }
            }

            public override CurrentLocationFixStatusType CurrentFixStatus
            {
                get { return currentFixStatus; }
                set { currentFixStatus = value; }
            }

            public override double CurrentLatitude
            {
                get { return currentLatitude; }
                set { currentLatitude = value; }
            }

            public override double CurrentLongitude
            {
                get { return currentLongitude; }
                set { currentLongitude = value; }
            }

            public override int CurrentAltitude
            {
                get { return currentAltitude; }
                set { currentAltitude = value; }
            }

            public override double CurrentHorizontalError
            {
                get { return currentHorizontalError; }
                set { currentHorizontalError = value; }
            }

            public override double CurrentPDOP
            {
                get { return currentPDOP; }
                set { currentPDOP = value; }
            }

            public override long BlackoutStartTime
            {
                get { return blackoutStartTime; }
                set { blackoutStartTime = value; }
            }

            public override long BlackoutEndTime
            {
                get { return blackoutEndTime; }
                set { blackoutEndTime = value; }
            }

            public override string TransferTpfPath
            {
                get { return transferTpfPath; }
                set { transferTpfPath = value; }
            }

            public override int TransferTpfSize
            {
                get { return transferTpfSize; }
                set { transferTpfSize = value; }
            }

            public override ParameterTranferType TransferTpfType
            {
                get { return transferTpfType; }
                set { transferTpfType = value; }
            }

            public override string StatsPath
            {
                get { return statsPath; }
                set { statsPath = value; }
            }

            public override int AverageSignalStrength
            {
                get { return averageSignalStrength; }
                set { averageSignalStrength = value; }
            }

            public override int AverageTxRate
            {
                get { return averageTxRate; }
                set { averageTxRate = value; }
            }

            public override int BytesReceived
            {
                get { return bytesReceived; }
                set { bytesReceived = value; }
            }

            public override int BytesSent
            {
                get { return bytesSent; }
                set { bytesSent = value; }
            }

            public override string DebugFilePath
            {
                get { return debugFilePath; }
                set { debugFilePath = value; }
            }

            public override string PacketLogFilePath {
                get { return packetLogFilePath; }
                set { packetLogFilePath = value; }
            }
        }
    }
}
