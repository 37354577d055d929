using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Zennetia.Utils;

namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// One row of a report: the acquisition it describes (start and stop, Unix seconds, 0 when
    /// unknown) and a text value for each column it has. The acquisition times give the row's
    /// place in time and its first two cells.
    /// </summary>
    public abstract class ReportRow
    {
        private readonly uint acquisitionStart;
        private readonly uint acquisitionStop;

        /// <summary>
        /// The values of the flag columns (mortality, motion, saltwater, haul-out, predeployment):
        /// blank, the flag itself, a starred flag carried over from an earlier row, NA or Reset.
        /// </summary>
        public enum FlagValue
        {
            Blank,
            No,
            Yes,
            NoStar,
            YesStar,
            NA,
            Reset
        }

        private static readonly string[] FlagTexts = { string.Empty, "No", "Yes", "No*", "Yes*", "NA", "Reset" };

        protected ReportRow(uint acquisitionStart, uint acquisitionStop)
        {
            this.acquisitionStart = acquisitionStart;
            this.acquisitionStop = acquisitionStop;
        }

        public uint AcquisitionStart
        {
            get { return acquisitionStart; }
        }

        public uint AcquisitionStop
        {
            get { return acquisitionStop; }
        }

        /// <summary>
        /// True for a row read back from an earlier report.
        /// </summary>
        public bool ImportedRow { get; set; }

        /// <summary>
        /// The row's time: the acquisition stop, else its start; DateTime.MinValue when undated.
        /// </summary>
        public DateTime DateTimeKey
        {
            get
            {
                uint time = acquisitionStop != 0 ? acquisitionStop : acquisitionStart;
                return time != 0 ? UnixTime.ConvertUnixTimeEx(time) : DateTime.MinValue;
            }
        }

        /// <summary>
        /// The columns that hold a value.
        /// </summary>
        public abstract IEnumerable<DataColumn> ColumnsWithValues { get; }

        /// <summary>
        /// The column's value, "" when it has none.
        /// </summary>
        public abstract string GetField(DataColumn column);

        protected abstract void SetFieldValue(string value, DataColumn column);

        public FlagValue MortalityFlag
        {
            get { return GetFlag(DataColumn.Mortality); }
            set { SetFieldValue(FlagTexts[(int)value], DataColumn.Mortality); }
        }

        public FlagValue MotionDetectedFlag
        {
            get { return GetFlag(DataColumn.MotionDetected); }
            set { SetFieldValue(FlagTexts[(int)value], DataColumn.MotionDetected); }
        }

        public FlagValue SaltwaterFailsafeFlag
        {
            get { return GetFlag(DataColumn.SaltwaterFailsafe); }
            set { SetFieldValue(FlagTexts[(int)value], DataColumn.SaltwaterFailsafe); }
        }

        public FlagValue HauloutFlag
        {
            get { return GetFlag(DataColumn.HaulOut); }
            set { SetFieldValue(FlagTexts[(int)value], DataColumn.HaulOut); }
        }

        public FlagValue PredeploymentFlag
        {
            get { return GetFlag(DataColumn.PredeploymentFlag); }
        }

        /// <summary>
        /// Orders rows by time, undated rows first; rows of one time by their acquisition start.
        /// </summary>
        public static int ChronoCompare(ReportRow x, ReportRow y)
        {
            int result = x.DateTimeKey.CompareTo(y.DateTimeKey);
            return result != 0 ? result : x.acquisitionStart.CompareTo(y.acquisitionStart);
        }

        public string ToString(DataColumn[] columns)
        {
            return ToString(columns, string.Empty);
        }

        /// <summary>
        /// The row as a CSV line: the acquisition time and start time, then the columns' values.
        /// The CTN and the separate time columns come from the arguments and the acquisition times.
        /// </summary>
        public string ToString(DataColumn[] columns, string ctn)
        {
            StringBuilder line = new StringBuilder();
            uint time = acquisitionStop != 0 ? acquisitionStop : acquisitionStart;
            line.Append(time != 0 ? DataFormat.FormatTimeString(time) : string.Empty);
            line.Append(',');
            line.Append(acquisitionStart != 0 ? DataFormat.FormatTimeString(acquisitionStart) : string.Empty);
            foreach (DataColumn column in columns)
            {
                line.Append(',');
                line.Append(CsvCell(column == DataColumn.Ctn && GetField(column).Length == 0 ? ctn : DerivedField(column)));
            }
            return line.ToString();
        }

        /// <summary>
        /// A value ready for a CSV cell: quoted when it holds a comma, quote or line break.
        /// </summary>
        internal static string CsvCell(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private string DerivedField(DataColumn column)
        {
            string value = GetField(column);
            if (value.Length > 0)
            {
                return value;
            }
            if (column.Index >= DataColumn.StartUnixTime.Index && column.Index <= DataColumn.StartSecond.Index)
            {
                return TimePart(acquisitionStart, column.Index - DataColumn.StartUnixTime.Index);
            }
            if (column.Index >= DataColumn.StopUnixTime.Index && column.Index <= DataColumn.StopSecond.Index)
            {
                return TimePart(acquisitionStop, column.Index - DataColumn.StopUnixTime.Index);
            }
            return value;
        }

        /// <summary>
        /// Part 0 is the Unix time, then year, month, day, hour, minute and second.
        /// </summary>
        private static string TimePart(uint time, int part)
        {
            if (time == 0)
            {
                return string.Empty;
            }
            DateTime date = UnixTime.ConvertUnixTimeEx(time);
            int[] parts = { 0, date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second };
            return (part == 0 ? time : (uint)parts[part]).ToString(CultureInfo.InvariantCulture);
        }

        private FlagValue GetFlag(DataColumn column)
        {
            int index = Array.IndexOf(FlagTexts, GetField(column));
            return index < 0 ? FlagValue.Blank : (FlagValue)index;
        }
    }
}
