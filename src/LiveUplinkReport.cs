/*
 * ConvertLiveUplinkMessage first keeps the lines that name a known record type. DataColumns turns
 * each kept line into column and value pairs, finding fields by name through the static fieldNames
 * table built from DataFormat.RecordDefinitions. A first pass gathers the columns of the page and
 * recent grids so the message can be created with them. A second pass fills the grid rows, source
 * rows, status fields and error. The instance only holds the display settings that DataColumns and
 * the conversion read, so calls do not change it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Turns the decoded record of a live uplink message (the record lines of DataFormat's record
    /// types) into the LiveUplinkMessage the main window shows: its status fields, its power
    /// level, a page row for each data record and a recent row for each recent record, and the
    /// record lines as source rows for the CSV report. One instance serves every unit of a
    /// parameter file.
    /// </summary>
    public class LiveUplinkReport
    {
        /// <summary>
        /// AddList splits on any of these and drops empty items, so "12 | 15" gives the two items
        /// "12" and "15".
        /// </summary>
        private static readonly char[] ListSeparators = { ' ', '|', ';' };

        /// <summary>
        /// The field names of each record type, by the type; index 0 is the type.
        /// </summary>
        private static readonly Dictionary<string, string[]> fieldNames =
            DataFormat.RecordDefinitions.Select(d => d.Split(',')).ToDictionary(f => f[0].TrimStart('#'), f => f, StringComparer.Ordinal);

        /// <summary>
        /// Returned only by ResoulutionAndRange; the conversion does not read it.
        /// </summary>
        private readonly string resolutionAndRange;
        /// <summary>
        /// Passed to FormatLatOrLon for the latitude and longitude columns.
        /// </summary>
        private readonly GpsDirectionFormat gpsFormat;
        /// <summary>
        /// The datum used to turn latitude and longitude into UTM zone, northing and easting.
        /// </summary>
        private readonly GpsDatumClass.DatumTypes datumType;
        /// <summary>
        /// When false, every row is empty, and no source rows or statuses are added, so the message
        /// holds only its time and the error.
        /// </summary>
        private readonly bool productSupported;

        /// <summary>
        /// A report for units with the resolution and range. For an unsupported product the
        /// messages carry only their time and an error, not the data. The last argument is false
        /// wherever the program creates a report; it changes nothing here.
        /// </summary>
        public LiveUplinkReport(string resolutionAndRange, GpsDirectionFormat gpsFormat, GpsDatumClass.DatumTypes datumType, bool productSupported, bool option)
        {
            this.resolutionAndRange = resolutionAndRange;
            this.gpsFormat = gpsFormat;
            this.datumType = datumType;
            this.productSupported = productSupported;
        }

        public string ResoulutionAndRange
        {
            get { return resolutionAndRange; }
        }

        /// <summary>
        /// The message of the decoded record of the unit; none when the record holds no record
        /// line.
        /// </summary>
        public IList<LiveUplinkMessage> ConvertLiveUplinkMessage(string decimalId, string ctn, string unpackedRecord)
        {
            List<LiveUplinkMessage> messages = new List<LiveUplinkMessage>();
            // Trims each line, drops blank and '#' lines, and keeps those whose first field is one
            // of DataFormat.RecordTypes and that have a second field; records[0][1] below relies
            // on that second field.
            List<string[]> records = unpackedRecord.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#')
                .Select(l => l.Split(',')).Where(f => Array.IndexOf(DataFormat.RecordTypes, f[0]) >= 0 && f.Length > 1).ToList();
            if (records.Count == 0)
            {
                return messages;
            }

            // The columns and values of each record, and the union of the columns of each grid.
            List<LiveUplinkDataColumns> pageColumns = new List<LiveUplinkDataColumns>();
            List<LiveUplinkDataColumns> recentColumns = new List<LiveUplinkDataColumns>();
            // rows[i] belongs to records[i]; the second loop pairs them by index.
            List<List<KeyValuePair<LiveUplinkDataColumns, string>>> rows = new List<List<KeyValuePair<LiveUplinkDataColumns, string>>>();
            foreach (string[] fields in records)
            {
                List<KeyValuePair<LiveUplinkDataColumns, string>> row = productSupported ? DataColumns(fields) : new List<KeyValuePair<LiveUplinkDataColumns, string>>();
                rows.Add(row);
                // Types ending in "RecentRecord" feed the recent grid's columns; all other types
                // feed the page grid's.
                List<LiveUplinkDataColumns> columns = IsRecent(fields) ? recentColumns : pageColumns;
                // Columns are appended in the order they are first seen, and one already listed
                // for that grid is not added again.
                columns.AddRange(row.Select(c => c.Key).Where(c => !columns.Contains(c)));
            }

            // The message time is the first record's second field; Time formats it when it is a
            // Unix time and passes other text through.
            LiveUplinkMessage message = new LiveUplinkMessage(ctn, decimalId, Time(records[0][1]), recentColumns);
            // Only an unpackedMessageRecord sets the power level, so it stays empty without one;
            // with several, the last one wins.
            message.PowerLevel = string.Empty;
            message.SetPageColumns(pageColumns);

            // A non-empty error here is never replaced, because the error field is read only while
            // error is empty.
            string error = productSupported ? string.Empty : "Product not supported";
            List<KeyValuePair<LiveUplinkStatusTypes, string>> statuses = new List<KeyValuePair<LiveUplinkStatusTypes, string>>();
            for (int i = 0; i < records.Count; i++)
            {
                string[] fields = records[i];
                // An empty row adds no grid row; that happens for unsupported products, for types
                // DataColumns does not handle, and for records without values.
                if (rows[i].Count > 0)
                {
                    if (IsRecent(fields))
                    {
                        message.InsertRecentRecord();
                        rows[i].ForEach(c => message.UpdateFieldForRecentRecord(c.Key, c.Value));
                    }
                    else
                    {
                        message.InsertPageRecord();
                        rows[i].ForEach(c => message.UpdateFieldForPageRecord(c.Key, c.Value));
                    }
                }
                // Unsupported products stop here, so no source rows, statuses or record errors are
                // added.
                if (!productSupported)
                {
                    continue;
                }
                // Rebuilds the trimmed line from its fields.
                message.AddSourceRow(string.Join(",", fields));

                // AddStatus keeps the first non-empty value of each status type, so the earliest
                // record with a predeployment field decides it.
                AddStatus(statuses, LiveUplinkStatusTypes.PredeploymentFlag, Field(fields, "predeployment"));
                if (error.Length == 0)
                {
                    // The first record with a non-empty error field sets it, with any leading '#'
                    // characters removed.
                    error = Field(fields, "error").TrimStart('#');
                }
                if (fields[0] == "unpackedMessageRecord")
                {
                    // The unit's status bits, where the reports read them.
                    message.PowerLevel = Field(fields, "signal");
                    // These read fixed positions, not named fields, so they do not follow changes
                    // to the record definition; At gives "" past the end of a short line, and
                    // AddStatus then skips that status.
                    AddStatus(statuses, LiveUplinkStatusTypes.LowVoltage, At(fields, 11));
                    AddStatus(statuses, LiveUplinkStatusTypes.Mortality, At(fields, 12));
                    AddStatus(statuses, LiveUplinkStatusTypes.SaltwaterFailsafe, At(fields, 13));
                    AddStatus(statuses, LiveUplinkStatusTypes.DigitalInput1, At(fields, 16));
                    AddStatus(statuses, LiveUplinkStatusTypes.DigitalInput2, At(fields, 17));
                    AddStatus(statuses, LiveUplinkStatusTypes.DigitalInput3, At(fields, 18));
                    AddStatus(statuses, LiveUplinkStatusTypes.DigitalInput4, At(fields, 19));
                    AddStatus(statuses, LiveUplinkStatusTypes.MotionDetectedFlag, At(fields, 20));
                    AddStatus(statuses, LiveUplinkStatusTypes.TrapTriggeredFlag, At(fields, 22));
                }
            }
            message.CompactSourceRow();

            // Ten status places, one of them kept for the error.
            foreach (KeyValuePair<LiveUplinkStatusTypes, string> status in statuses.Take(error.Length > 0 ? 9 : 10))
            {
                message.AddStatusField(status.Key, status.Value);
            }
            // Empty when the product is supported and no record has an error field.
            message.Error = error;

            messages.Add(message);
            return messages;
        }

        private static bool IsRecent(string[] fields)
        {
            // For example, "gpsRecentRecord" is recent and "gpsRecord" is not; the match is
            // ordinal, so case matters.
            return fields[0].EndsWith("RecentRecord", StringComparison.Ordinal);
        }

        /// <summary>
        /// The grid columns of a record with a value.
        /// </summary>
        private List<KeyValuePair<LiveUplinkDataColumns, string>> DataColumns(string[] f)
        {
            List<KeyValuePair<LiveUplinkDataColumns, string>> c = new List<KeyValuePair<LiveUplinkDataColumns, string>>();
            // Types not listed here give an empty list.
            switch (f[0])
            {
                case "gpsRecord":
                case "gpsRecentRecord":
                case "qfpMessageRecord":
                case "qfpProcessedMessageRecord":
                    string status = Field(f, "fixStatus");
                    Add(c, LiveUplinkDataColumns.GpsAcquisitionStartTime, Time(Field(f, "startTime")));
                    // qfpMessageRecord is always "Unresolved QFP". Otherwise an empty fixStatus
                    // gives "Undetermined" and any value but "1" gives "Failed". A "1" gives
                    // "Resolved QFP" for qfpProcessedMessageRecord and "Succeeded" for the GPS
                    // types, so this column is always filled for these four types.
                    Add(c, LiveUplinkDataColumns.GpsFixAttempt, f[0] == "qfpMessageRecord" ? "Unresolved QFP" : status.Length == 0 ? "Undetermined" :
                        status != "1" ? "Failed" : f[0] == "qfpProcessedMessageRecord" ? "Resolved QFP" : "Succeeded");
                    Add(c, LiveUplinkDataColumns.GpsFixTime, Time(Field(f, "fixTime")));
                    string latitude = Field(f, "latitude"), longitude = Field(f, "longitude");
                    Add(c, LiveUplinkDataColumns.GpsLatitude, DataFormat.FormatLatOrLon(latitude, "N", "S", gpsFormat, true));
                    Add(c, LiveUplinkDataColumns.GpsLongitude, DataFormat.FormatLatOrLon(longitude, "E", "W", gpsFormat, true));
                    string zone, northing, easting;
                    // Converts the raw field text with the report's datum; any part that comes
                    // back empty is left out by Add.
                    DataFormat.ConvertLatLonToUtm(latitude, longitude, true, datumType, out zone, out northing, out easting);
                    Add(c, LiveUplinkDataColumns.GpsUtmZone, zone);
                    Add(c, LiveUplinkDataColumns.GpsUtmNorthing, northing);
                    Add(c, LiveUplinkDataColumns.GpsUtmEasting, easting);
                    Add(c, LiveUplinkDataColumns.GpsAltitude, Field(f, "altitude"));
                    Add(c, LiveUplinkDataColumns.GpsSpeed, Field(f, "speed"));
                    Add(c, LiveUplinkDataColumns.GpsHeading, Field(f, "heading"));
                    Add(c, LiveUplinkDataColumns.GpsHorizontalError, Field(f, "horizontalError"));
                    Add(c, LiveUplinkDataColumns.GpsPosDilution, Field(f, "pdop"));
                    // The column holds the satelliteBitmap field followed by the bitmap built from
                    // satelliteIds; a missing satelliteBitmap field adds nothing.
                    Add(c, LiveUplinkDataColumns.GpsSatBitmap, Field(f, "satelliteBitmap") + DataFormat.ConvertSatelliteIdListToBitmap(Field(f, "satelliteIds")));
                    Add(c, LiveUplinkDataColumns.GpsGeofenceCount, Field(f, "geofenceCount"));
                    Add(c, LiveUplinkDataColumns.GpsGeofenceList, Field(f, "geofenceList"));
                    break;
                case "temperatureRecord":
                case "temperatureRecentRecord":
                    Add(c, LiveUplinkDataColumns.TemperatureAcquisitionTime, Time(Field(f, "time")));
                    Add(c, LiveUplinkDataColumns.Temperature, Field(f, "temperature"));
                    break;
                case "activityRecord":
                case "activityRecentRecord":
                    Add(c, LiveUplinkDataColumns.ActivityAcquisitionStartTime, Time(Field(f, "startTime")));
                    Add(c, LiveUplinkDataColumns.ActivityAcquisitionTime, EndTime(f));
                    Add(c, LiveUplinkDataColumns.ActivityCount, Field(f, "count"));
                    break;
                case "statisticalUnderwaterRecord":
                case "statisticalUnderwaterRecentRecord":
                    Add(c, LiveUplinkDataColumns.UnderwaterAcquisitionStartTime, Time(Field(f, "startTime")));
                    Add(c, LiveUplinkDataColumns.UnderwaterAcquisitionTime, EndTime(f));
                    Add(c, LiveUplinkDataColumns.UnderwaterPercentage, Field(f, "percentage"));
                    Add(c, LiveUplinkDataColumns.DiveCount, Field(f, "dives"));
                    Add(c, LiveUplinkDataColumns.AverageDiveDuration, Field(f, "averageDuration"));
                    Add(c, LiveUplinkDataColumns.StDevDiveDuration, Field(f, "durationDeviation"));
                    Add(c, LiveUplinkDataColumns.MaximumDiveDuration, Field(f, "maximumDuration"));
                    Add(c, LiveUplinkDataColumns.MaximumDiveDepth, Field(f, "maximumDepth"));
                    AddList(c, LiveUplinkDataColumns.DurationLimit1Count, 10, Field(f, "durationCounts"));
                    AddList(c, LiveUplinkDataColumns.Layer1, 32, Field(f, "layerPercentages"));
                    AddList(c, LiveUplinkDataColumns.Layer1DiveCount, 32, Field(f, "layerCounts"));
                    break;
                case "diveUnderwaterRecord":
                case "diveUnderwaterRecentRecord":
                    Add(c, LiveUplinkDataColumns.DiveReferenceTime, Time(Field(f, "resetTime")));
                    Add(c, LiveUplinkDataColumns.DiveNumber, Field(f, "diveNumber"));
                    Add(c, LiveUplinkDataColumns.DiveStartTime, Time(Field(f, "startTime")));
                    Add(c, LiveUplinkDataColumns.DiveEndTime, EndTime(f));
                    Add(c, LiveUplinkDataColumns.DiveDuration, Field(f, "duration"));
                    Add(c, LiveUplinkDataColumns.DiveDepth, Field(f, "depth"));
                    Add(c, LiveUplinkDataColumns.DiveLungeCounter, Field(f, "lunges"));
                    Add(c, LiveUplinkDataColumns.DiveProfilePointInterval, Field(f, "profileInterval"));
                    AddList(c, LiveUplinkDataColumns.DiveProfilePoint1, 32, Field(f, "profile"));
                    break;
                // Both types fill the same columns, but one is a recent record and the other a
                // page record, so they land in different grids.
                case "remoteAnalogRecentRecord":
                case "proximityRecord":
                    Add(c, LiveUplinkDataColumns.AcquisitionStartTime, Time(Field(f, "startTime")));
                    Add(c, LiveUplinkDataColumns.AcquisitionTime, EndTime(f));
                    AddList(c, LiveUplinkDataColumns.AnalogInput1, 8, Field(f, "values"));
                    break;
                case "timedEventRecord":
                    string eventType = Field(f, "eventType");
                    // The event type is compared as the decimal text of the enum value; any other
                    // event type adds no column, so the record gets no grid row.
                    if (eventType == ((int)DataFormat.TimedEventTypes.TrapTriggerTime).ToString(CultureInfo.InvariantCulture))
                    {
                        Add(c, LiveUplinkDataColumns.TrapTriggerTime, Time(Field(f, "time")));
                    }
                    else if (eventType == ((int)DataFormat.TimedEventTypes.ReleaseTime).ToString(CultureInfo.InvariantCulture))
                    {
                        Add(c, LiveUplinkDataColumns.ReleaseTime, Time(Field(f, "time")));
                    }
                    break;
            }
            return c;
        }

        private static void Add(List<KeyValuePair<LiveUplinkDataColumns, string>> columns, LiveUplinkDataColumns column, string value)
        {
            // Skipping empty values keeps fields that are missing (Field gives "") out of the row
            // and out of the grid's columns.
            if (value.Length > 0)
            {
                columns.Add(new KeyValuePair<LiveUplinkDataColumns, string>(column, value));
            }
        }

        /// <summary>
        /// A list value's items in the numbered columns from first on, at most count of them.
        /// </summary>
        private static void AddList(List<KeyValuePair<LiveUplinkDataColumns, string>> columns, LiveUplinkDataColumns first, int count, string list)
        {
            // Empty items are dropped before numbering, so "40||25" fills Layer1 with 40 and
            // Layer2 with 25.
            string[] items = list.Split(ListSeparators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < items.Length && i < count; i++)
            {
                // Enum arithmetic: for first Layer1 and items "40 35 25", this fills Layer1,
                // Layer2 and Layer3; items past count are ignored.
                Add(columns, first + i, items[i]);
            }
        }

        private static void AddStatus(List<KeyValuePair<LiveUplinkStatusTypes, string>> statuses, LiveUplinkStatusTypes type, string value)
        {
            // A later value for a type already held is ignored, even if it differs.
            if (value.Length > 0 && !statuses.Any(s => s.Key == type))
            {
                statuses.Add(new KeyValuePair<LiveUplinkStatusTypes, string>(type, value));
            }
        }

        /// <summary>
        /// The record's field of the name its type's definition gives; "" when it has none.
        /// </summary>
        private static string Field(string[] fields, string name)
        {
            string[] names;
            // Array.IndexOf gives -1 for a name the definition lacks, and At turns that into "".
            return fieldNames.TryGetValue(fields[0], out names) ? At(fields, Array.IndexOf(names, name)) : string.Empty;
        }

        private static string At(string[] fields, int index)
        {
            // Index 0, the record type, is never returned; values are trimmed.
            return index > 0 && index < fields.Length ? fields[index].Trim() : string.Empty;
        }

        /// <summary>
        /// A Unix time as the reports show it; other text as it is.
        /// </summary>
        private static string Time(string time)
        {
            uint value;
            // NumberStyles.None accepts digits only, so "1715953509" is formatted, while "" or
            // "-5" is returned unchanged.
            return uint.TryParse(time, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? DataFormat.FormatTimeString(value) : time;
        }

        /// <summary>
        /// The record's start time plus its duration; "" when either is missing.
        /// </summary>
        private static string EndTime(string[] fields)
        {
            uint start, duration;
            // Example: startTime 1000 and duration 60 give FormatTimeString(1060).
            return uint.TryParse(Field(fields, "startTime"), NumberStyles.None, CultureInfo.InvariantCulture, out start) &&
                uint.TryParse(Field(fields, "duration"), NumberStyles.None, CultureInfo.InvariantCulture, out duration) ? DataFormat.FormatTimeString(start + duration) : string.Empty;
        }
    }
}
