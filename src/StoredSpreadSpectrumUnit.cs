/*
 * Exposes one unit's settings as typed properties over its XML element through SettingsValues, and
 * each getter passes its own fallback value. The constructor makes sure that a "Results" child
 * element exists, creating and appending it when it is missing. The nested results object then
 * gets its own SettingsValues over that child. Both value sets report changes through
 * owner.OnChanged with this unit, so the collection learns which unit changed whether a setting or
 * a result was edited. Delete passes the removal on to the owning collection.
 */
using System;
using System.Xml.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// An SST unit stored with the settings. Each change is saved and raises the collection's
    /// SpreadSpectrumUnitChanged event; a value never set reads as empty text, zero or the first
    /// choice.
    /// </summary>
    public class StoredSpreadSpectrumUnit : SpreadSpectrumUnit
    {
        /// <summary>
        /// Value access over the unit's own element; the results use a separate instance over the
        /// Results child.
        /// </summary>
        private readonly SettingsValues values;
        private readonly SpreadSpectrumUnitCollection owner;
        private readonly StoredSessionResults results;

        internal StoredSpreadSpectrumUnit(XElement element, SpreadSpectrumUnitCollection owner)
        {
            this.owner = owner;
            // The lambda captures this unit, so each change reaches the collection together with
            // the unit that made it.
            values = new SettingsValues(element, () => owner.OnChanged(this));
            XElement resultsElement = element.Element("Results");
            // Reusing an existing Results child keeps stored session results across loads; only a
            // missing one is created, directly on the element rather than through values.
            if (resultsElement == null)
            {
                resultsElement = new XElement("Results");
                element.Add(resultsElement);
            }
            // Same change callback as the unit's own values, so an edited result is reported as a
            // change to this unit.
            results = new StoredSessionResults(new SettingsValues(resultsElement, () => owner.OnChanged(this)));
        }

        internal XElement Element
        {
            // The same element that values reads and writes.
            get { return values.Element; }
        }

        public override string Ctn
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public override string Comment
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public override string Password
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public override CodingType Coding
        {
            // With no stored value, the coding reads as NRZHamming.
            get { return values.Get(CodingType.NRZHamming); }
            set { values.Set(value); }
        }

        public override string Vhf
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public override FrequencySetType FrequencySet
        {
            // With no stored value, the frequency set reads as Set1.
            get { return values.Get(FrequencySetType.Set1); }
            set { values.Set(value); }
        }

        public override string DefaultBlackoutDuration
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public override long OnTimeCalculationTimeStamp
        {
            // The 0L literal makes the fallback a long, matching the property's type; the other
            // long properties use the same form.
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override long OnTimeCalculationAttemptTimeStamp
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override long SstStartOnTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override long SstEndOnTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override long VhfStartOnTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override long VhfEndOnTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override byte StartingChannel
        {
            // The cast makes the fallback a byte rather than an int literal, matching the
            // property's type.
            get { return values.Get((byte)0); }
            set { values.Set(value); }
        }

        public override DownloadDataType DownloadData
        {
            // Reads as None when nothing is stored; the unit's DownloadData is separate from the
            // results' DownloadType, which is kept under the Results child.
            get { return values.Get(DownloadDataType.None); }
            set { values.Set(value); }
        }

        public override long DownloadFromDate
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override long DownloadToDate
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public override DownloadTestFileType DownloadTestFile
        {
            get { return values.Get(DownloadTestFileType.None); }
            set { values.Set(value); }
        }

        public override bool DownloadSystemEvents
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public override bool AcquireNewPosition
        {
            get { return values.Get(false); }
            set { values.Set(value); }
        }

        public override uint BlackoutPeriodEndTime
        {
            // The 0u literal makes the fallback a uint, matching the property's type.
            get { return values.Get(0u); }
            set { values.Set(value); }
        }

        public override ParameterTranferType ParametersTranfer
        {
            // With no stored value, the parameter transfer reads as None.
            get { return values.Get(ParameterTranferType.None); }
            set { values.Set(value); }
        }

        public override string UploadFilePath
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public override long LastAttemptTime
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Removes the unit from the settings.
        /// </summary>
        public override void Delete()
        {
            // The collection does the removal; the unit does not touch its element itself.
            owner.Remove(this);
        }

        public override SessionResults Results
        {
            // Returns the same object on every read, created once in the constructor.
            get { return results; }
        }

        /// <summary>
        /// The results of the unit's last session, stored with the unit.
        /// </summary>
        private class StoredSessionResults : SessionResults
        {
            /// <summary>
            /// Value access over the unit's Results child element, with changes reported through
            /// the owning unit's callback.
            /// </summary>
            private readonly SettingsValues values;

            public StoredSessionResults(SettingsValues values)
            {
                this.values = values;
            }

            public override long SessionTime
            {
                // Each results property reads and writes through these values, so it is kept under
                // the Results child rather than on the unit's element.
                get { return values.Get(0L); }
                set { values.Set(value); }
            }

            public override int SessionDuration
            {
                // The plain 0 literal makes the fallback an int, matching the property's type.
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override string DownloadDataPath
            {
                get { return values.Get(""); }
                set { values.Set(value); }
            }

            public override int SuccessfulCount
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override int FailedCount
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override int DownloadDataSize
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override DownloadDataType DownloadType
            {
                get { return values.Get(DownloadDataType.None); }
                set { values.Set(value); }
            }

            public override long DownloadFromDate
            {
                // Separate from the unit's own DownloadFromDate, because it goes through the
                // results' values over the Results child; writing one leaves the other unchanged.
                get { return values.Get(0L); }
                set { values.Set(value); }
            }

            public override long DownloadToDate
            {
                get { return values.Get(0L); }
                set { values.Set(value); }
            }

            public override string TestFilePath
            {
                get { return values.Get(""); }
                set { values.Set(value); }
            }

            public override DownloadTestFileType TestFileType
            {
                get { return values.Get(DownloadTestFileType.None); }
                set { values.Set(value); }
            }

            public override long CurrentFixTime
            {
                get { return values.Get(0L); }
                set { values.Set(value); }
            }

            public override CurrentLocationFixStatusType CurrentFixStatus
            {
                // With no stored value, the fix status reads as NoFix.
                get { return values.Get(CurrentLocationFixStatusType.NoFix); }
                set { values.Set(value); }
            }

            public override double CurrentLatitude
            {
                // The 0.0 literal makes the fallback a double, matching the property's type; the
                // longitude, horizontal error and PDOP use the same form.
                get { return values.Get(0.0); }
                set { values.Set(value); }
            }

            public override double CurrentLongitude
            {
                get { return values.Get(0.0); }
                set { values.Set(value); }
            }

            public override int CurrentAltitude
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override double CurrentHorizontalError
            {
                get { return values.Get(0.0); }
                set { values.Set(value); }
            }

            public override double CurrentPDOP
            {
                get { return values.Get(0.0); }
                set { values.Set(value); }
            }

            public override long BlackoutStartTime
            {
                get { return values.Get(0L); }
                set { values.Set(value); }
            }

            public override long BlackoutEndTime
            {
                get { return values.Get(0L); }
                set { values.Set(value); }
            }

            public override string TransferTpfPath
            {
                get { return values.Get(""); }
                set { values.Set(value); }
            }

            public override int TransferTpfSize
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override ParameterTranferType TransferTpfType
            {
                // Uses the same ParameterTranferType as the unit's ParametersTranfer, but is
                // stored on its own under Results.
                get { return values.Get(ParameterTranferType.None); }
                set { values.Set(value); }
            }

            public override string StatsPath
            {
                get { return values.Get(""); }
                set { values.Set(value); }
            }

            public override int AverageSignalStrength
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override int AverageTxRate
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override int BytesReceived
            {
                // Stored as an int like the other counts here, so a value above int.MaxValue
                // cannot be held.
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override int BytesSent
            {
                get { return values.Get(0); }
                set { values.Set(value); }
            }

            public override string DebugFilePath
            {
                get { return values.Get(""); }
                set { values.Set(value); }
            }

            public override string PacketLogFilePath
            {
                // Reads as empty text when no path is stored, like the other path properties of
                // the results.
                get { return values.Get(""); }
                set { values.Set(value); }
            }
        }
    }
}
