/*
 * Reads a block of text lines and decides which report columns to show, storing each column's
 * minimum, maximum and resolution strings in resAndRange along the way. Lines starting with "#" go
 * to DataFormat.ProcessRecordDefinition, lines starting with "resolutionRecord" are split on
 * commas, and field 1 selects a case that adds columns and copies fields 2, 3 and 4 as minimum,
 * maximum and resolution. Flags collected during the loop, together with report settings such as
 * dataSourceName, showSystemEvents and repeatUnitId, then add derived and source-specific columns.
 * The list is sorted and stored in columnsToShow. Line order matters, because some cases read
 * members that earlier lines set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zennetia.Tdc.Reports {
    public partial class Report {
        /// <summary>
        /// Builds columnsToShow from scratch on each call. It also sets members of this class:
        /// geofenceEnabledFlag, modelSupportsQfpLogging, compressedDiveStartDateType and
        /// recentDiveStartDateType. It reads discardSensorData, showSystemEvents,
        /// showArgosDiagInfo, showSeparateTimeColumns, repeatUnitId and dataSourceName. In a
        /// resolution record, fields[2] is the minimum, [3] the maximum and [4] the resolution.
        /// Some cases also read [5], the record count in [6], the element count in [7], and
        /// per-element values from [8] on. A line whose case reads one of these fields must contain
        /// it.
        /// </summary>
        public void AddResolutionAndRange(string resAndRangeString) {
            // Splitting only on '\n' leaves a trailing '\r' on lines with CRLF endings; the Trim
            // below removes it so that prefix and field matching still work.
            string[] lineArr = resAndRangeString.Split('\n');
            // The capacity is the number of known columns, which bounds the list as long as each
            // column is added at most once. The Contains checks in the cases below keep that rule,
            // because several record names map to the same column.
            List<DataColumn> columns = new List<DataColumn>(DataColumn.AllInOrder.Length);
            DataColumn column;
            // The recent flags and the other latitude/longitude flags are kept apart. UTM columns
            // are added only when a matching pair is found: both recent, or both compressed/plain.
            bool recentLatitudesFound = false;
            bool recentLongitudesFound = false;
            bool latitudesFound = false;
            bool longitudesFound = false;
            // Reused by every dive record case that reads fields[6].
            int recordCount;
            // Largest record count seen in any dive record. It starts at 0, so a count of 0 never
            // raises it.
            int maxRecordCount = 0;
            // Defaults to 1 when no recentDiveStartTimes record appears. With that default, any
            // dive record count of 2 or more later makes the DiveNumber column appear.
            int diveStartCount = 1;
            // Set when a dive record reports zero records. It is combined with
            // compressedDiveStartsFound after the loop.
            bool zeroRecordCountFound = false;
            bool compressedDiveStartsFound = false;
            // This line adds no column itself. It only lets the Datalog/SST branch after the loop
            // add the user event name column.
            bool userDataEventsFound = false;

            foreach (string lineArrElement in lineArr) {
                string line = lineArrElement.Trim();
                //Empty lines will be commonly encountered at the end of the file due to read-line-pause-write logic in legacy code.
                if (line.Length == 0) continue;

                // Definition lines are handed to DataFormat before any resolution record is
                // matched, so they are handled in the order they appear.
                if (line.StartsWith("#", StringComparison.Ordinal)) {
                    // A definition that is accepted moves on to the next line.
                    if (DataFormat.ProcessRecordDefinition(line)) continue;
                    // A rejected definition stops the loop, so the rest of the lines are never
                    // read. The column steps after the loop still run with what was gathered up to
                    // that point.
                    Console.WriteLine("Bad definition encountered!");
                    break;
                }

                //Can look like this: "resolutionRecord,electedDummySatellite,1,1257,1,0"
                if (!line.StartsWith("resolutionRecord", StringComparison.Ordinal)) continue;

                // Any line that starts with "resolutionRecord" must have at least two comma
                // fields, since fields[1] is read without a check. Names with no matching case
                // fall through the switch and add nothing.
                string[] fields = line.Split(',');
                // Most cases follow one pattern: add the column unless it is already present, then
                // pass fields[3], fields[2] and fields[4] to the maximum, minimum and resolution
                // setters. If several record variants name the same column, each matching line
                // calls the setters again.
                switch (fields[1]) {
                    case "compressedSuccessfulFixFlags":
                    case "recentSuccessfulFixFlags":
                    case "successfulFixFlags":
                        // Fix flags only make the fix-attempt column appear; no range or
                        // resolution is recorded for them.
                        if (!columns.Contains(DataColumn.GpsFixAttempt)) columns.Add(DataColumn.GpsFixAttempt);
                        break;

                    case "compressedLatitudes":
                    case "recentLatitudes":
                    case "latitudes":
                        if (!columns.Contains(DataColumn.GpsLatitude)) columns.Add(DataColumn.GpsLatitude);
                        // Compressed and plain latitudes both count as non-recent. For example,
                        // "compressedLatitudes" together with "recentLongitudes" sets one flag of
                        // each kind, which satisfies neither UTM condition.
                        if (fields[1] == "recentLatitudes") {
                            recentLatitudesFound = true;
                        } else {
                            latitudesFound = true;
                        }
                        // The latitude resolution stored here is later converted to meters for the
                        // UTM northing column.
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsLatitude);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsLatitude);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsLatitude);
                        break;

                    case "compressedLongitudes":
                    case "recentLongitudes":
                    case "longitudes":
                        if (!columns.Contains(DataColumn.GpsLongitude)) columns.Add(DataColumn.GpsLongitude);
                        // Same recent/non-recent split as for latitudes. It feeds the UTM easting
                        // resolution after the loop.
                        if (fields[1] == "recentLongitudes") {
                            recentLongitudesFound = true;
                        } else {
                            longitudesFound = true;
                        }
                        // The longitude resolution set here is the input for the UTM easting
                        // conversion.
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsLongitude);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsLongitude);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsLongitude);
                        break;

                    case "compressedAltitudes":
                    case "recentAltitudes":
                    case "altitudes":
                        // From here the cases follow the common pattern, with no extra flags.
                        if (!columns.Contains(DataColumn.GpsAltitude)) columns.Add(DataColumn.GpsAltitude);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsAltitude);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsAltitude);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsAltitude);
                        break;

                    case "compressedSpeeds":
                    case "recentSpeeds":
                    case "speeds":
                        if (!columns.Contains(DataColumn.GpsSpeed)) columns.Add(DataColumn.GpsSpeed);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsSpeed);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsSpeed);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsSpeed);
                        break;

                    case "compressedHeadings":
                    case "recentHeadings":
                    case "headings":
                        if (!columns.Contains(DataColumn.GpsHeading)) columns.Add(DataColumn.GpsHeading);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsHeading);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsHeading);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsHeading);
                        break;

                    case "compressedHorizontalErrors":
                    case "recentHorizontalErrors":
                    case "horizontalErrors":
                        if (!columns.Contains(DataColumn.GpsHorizontalErrorEstimate)) columns.Add(DataColumn.GpsHorizontalErrorEstimate);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsHorizontalErrorEstimate);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsHorizontalErrorEstimate);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsHorizontalErrorEstimate);
                        break;

                    // Position dilution has only a plain form; there are no compressed or recent
                    // variants in this switch.
                    case "pdop":
                        if (!columns.Contains(DataColumn.GpsPosDilution)) columns.Add(DataColumn.GpsPosDilution);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsPosDilution);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsPosDilution);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsPosDilution);
                        break;

                    case "hdop":
                        if (!columns.Contains(DataColumn.GpsHorizontalDilution)) columns.Add(DataColumn.GpsHorizontalDilution);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsHorizontalDilution);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsHorizontalDilution);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsHorizontalDilution);
                        break;

                    case "satelliteBitmap":
                        if (!columns.Contains(DataColumn.GpsSatBitmap)) columns.Add(DataColumn.GpsSatBitmap);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsSatBitmap);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsSatBitmap);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsSatBitmap);
                        break;

                    case "satelliteCount":
                        if (!columns.Contains(DataColumn.GpsSatCount)) columns.Add(DataColumn.GpsSatCount);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsSatCount);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsSatCount);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsSatCount);
                        break;

                    case "navigationTime":
                        if (!columns.Contains(DataColumn.GpsNavTime)) columns.Add(DataColumn.GpsNavTime);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsNavTime);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsNavTime);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsNavTime);
                        break;

                    case "fixReason":
                        if (!columns.Contains(DataColumn.GpsFixReason)) columns.Add(DataColumn.GpsFixReason);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsFixReason);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsFixReason);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsFixReason);
                        break;

                    // A geofence record yields two columns. The range and resolution are recorded
                    // only on the count column; the list column gets none here.
                    case "geofenceList":
                        if (!columns.Contains(DataColumn.GpsGeofenceCount)) columns.Add(DataColumn.GpsGeofenceCount);
                        if (!columns.Contains(DataColumn.GpsGeofenceList)) columns.Add(DataColumn.GpsGeofenceList);
                        resAndRange.SetMaximumField(fields[3], DataColumn.GpsGeofenceCount);
                        resAndRange.SetMinimumField(fields[2], DataColumn.GpsGeofenceCount);
                        resAndRange.SetResolutionField(fields[4], DataColumn.GpsGeofenceCount);
                        // geofenceEnabledFlag is a member and stays true once set. This method
                        // never resets it to false.
                        geofenceEnabledFlag = true;
                        break;

                    case "scheduleSet":
                        if (!columns.Contains(DataColumn.ScheduleSet)) columns.Add(DataColumn.ScheduleSet);
                        resAndRange.SetMaximumField(fields[3], DataColumn.ScheduleSet);
                        resAndRange.SetMinimumField(fields[2], DataColumn.ScheduleSet);
                        resAndRange.SetResolutionField(fields[4], DataColumn.ScheduleSet);
                        break;

                    // Fix time records also make the fix-attempt column appear.
                    case "compressedFixTimes":
                    case "recentFixTimes":
                    case "fixTimes":
                        if (!columns.Contains(DataColumn.GpsFixAttempt)) columns.Add(DataColumn.GpsFixAttempt);
                        if (!columns.Contains(DataColumn.GpsFixTime)) columns.Add(DataColumn.GpsFixTime);
                        // The bounds are formatted as full date-times, but the resolution uses
                        // TimeOfDay format because it is a time span rather than a point in time.
                        resAndRange.SetMaximumField(DataFormat.FormatTimeString(fields[3], DateType.DateTime), DataColumn.GpsFixTime);
                        resAndRange.SetMinimumField(DataFormat.FormatTimeString(fields[2], DateType.DateTime), DataColumn.GpsFixTime);
                        resAndRange.SetResolutionField(DataFormat.FormatTimeString(fields[4], DateType.TimeOfDay), DataColumn.GpsFixTime);
                        break;

                    // A QFP message record makes the whole set of basic GPS columns appear but
                    // records no range, resolution or description for any of them.
                    case "qfpMessageRecord":
                        if (!columns.Contains(DataColumn.GpsFixAttempt)) columns.Add(DataColumn.GpsFixAttempt);
                        if (!columns.Contains(DataColumn.GpsFixTime)) columns.Add(DataColumn.GpsFixTime);
                        if (!columns.Contains(DataColumn.GpsLatitude)) columns.Add(DataColumn.GpsLatitude);
                        if (!columns.Contains(DataColumn.GpsLongitude)) columns.Add(DataColumn.GpsLongitude);
                        if (!columns.Contains(DataColumn.GpsAltitude)) columns.Add(DataColumn.GpsAltitude);
                        if (!columns.Contains(DataColumn.GpsSatBitmap)) columns.Add(DataColumn.GpsSatBitmap);
                        if (!columns.Contains(DataColumn.GpsSatCount)) columns.Add(DataColumn.GpsSatCount);
                        // Setting both flags makes the UTM columns appear after the loop. Their
                        // resolutions then come from whatever latitude and longitude resolutions
                        // resAndRange holds, even if no latitude or longitude record was read.
                        latitudesFound = true;
                        longitudesFound = true;
                        modelSupportsQfpLogging = true;
                        break;

                    case "compressedUnderwaterPercentages":
                    case "recentUnderwaterPercentages":
                    case "underwaterPercentages":
                        // When discardSensorData is set, this and the other sensor cases add no
                        // column and record no range, so the sensor columns never appear.
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.UnderwaterPercent)) columns.Add(DataColumn.UnderwaterPercent);
                        resAndRange.SetMaximumField(fields[3], DataColumn.UnderwaterPercent);
                        resAndRange.SetMinimumField(fields[2], DataColumn.UnderwaterPercent);
                        resAndRange.SetResolutionField(fields[4], DataColumn.UnderwaterPercent);
                        break;

                    case "compressedDiveCounters":
                    case "recentDiveCounters":
                    case "diveCounters":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveCount)) columns.Add(DataColumn.DiveCount);
                        resAndRange.SetMaximumField(fields[3], DataColumn.DiveCount);
                        resAndRange.SetMinimumField(fields[2], DataColumn.DiveCount);
                        resAndRange.SetResolutionField(fields[4], DataColumn.DiveCount);
                        break;

                    case "compressedAverageDiveDurations":
                    case "recentAverageDiveDurations":
                    case "averageDiveDurations":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.AvgDiveDuration)) columns.Add(DataColumn.AvgDiveDuration);
                        resAndRange.SetMaximumField(fields[3], DataColumn.AvgDiveDuration);
                        resAndRange.SetMinimumField(fields[2], DataColumn.AvgDiveDuration);
                        resAndRange.SetResolutionField(fields[4], DataColumn.AvgDiveDuration);
                        break;

                    case "compressedDiveDurationStDevs":
                    case "recentDiveDurationStDevs":
                    case "diveDurationStDevs":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.StDevDiveDuration)) columns.Add(DataColumn.StDevDiveDuration);
                        resAndRange.SetMaximumField(fields[3], DataColumn.StDevDiveDuration);
                        resAndRange.SetMinimumField(fields[2], DataColumn.StDevDiveDuration);
                        resAndRange.SetResolutionField(fields[4], DataColumn.StDevDiveDuration);
                        break;

                    case "compressedMaximumDiveDurations":
                    case "recentMaximumDiveDurations":
                    case "maximumDiveDurations":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.MaxDiveDuration)) columns.Add(DataColumn.MaxDiveDuration);
                        resAndRange.SetMaximumField(fields[3], DataColumn.MaxDiveDuration);
                        resAndRange.SetMinimumField(fields[2], DataColumn.MaxDiveDuration);
                        resAndRange.SetResolutionField(fields[4], DataColumn.MaxDiveDuration);
                        break;

                    case "compressedMaximumDiveDepths":
                    case "recentMaximumDiveDepths":
                    case "maximumDiveDepths":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.MaxDiveDepth)) columns.Add(DataColumn.MaxDiveDepth);
                        resAndRange.SetMaximumField(fields[3], DataColumn.MaxDiveDepth);
                        resAndRange.SetMinimumField(fields[2], DataColumn.MaxDiveDepth);
                        resAndRange.SetResolutionField(fields[4], DataColumn.MaxDiveDepth);
                        break;

                    case "compressedDiveDurationCounters":
                    case "recentDiveDurationCounters":
                    case "diveDurationCounters":
                        if (discardSensorData) break;
                        // fields[7] gives the number of elements. Each element maps to a column at
                        // consecutive positions in DataColumn.AllInOrder, starting at
                        // DurationDiveCount1. For example, fields[7] = "3" adds DurationDiveCount1
                        // and the next two entries, with descriptions from fields[8], fields[9]
                        // and fields[10]. int.Parse runs on each pass and throws on text that is
                        // not a number.
                        for (int i = 0; i < int.Parse(fields[7], CultureInfo.InvariantCulture); i++) {
                            column = DataColumn.AllInOrder[DataColumn.DurationDiveCount1.Index + i];
                            if (!columns.Contains(column)) columns.Add(column);
                            // Every element column gets the same maximum, minimum and resolution;
                            // only the element description differs.
                            resAndRange.SetMaximumField(fields[3], column);
                            resAndRange.SetMinimumField(fields[2], column);
                            resAndRange.SetResolutionField(fields[4], column);
                            resAndRange.SetElementDescriptionField(fields[8 + i], column);
                        }
                        break;

                    case "compressedLayerPercentages":
                    case "recentLayerPercentages":
                    case "layerPercentages":
                        if (discardSensorData) break;
                        // The same element pattern as the duration counters, based at
                        // LayerPercentage1.
                        for (int i = 0; i < int.Parse(fields[7], CultureInfo.InvariantCulture); i++) {
                            column = DataColumn.AllInOrder[DataColumn.LayerPercentage1.Index + i];
                            if (!columns.Contains(column)) columns.Add(column);
                            resAndRange.SetMaximumField(fields[3], column);
                            resAndRange.SetMinimumField(fields[2], column);
                            resAndRange.SetResolutionField(fields[4], column);
                            resAndRange.SetElementDescriptionField(fields[8 + i], column);
                        }
                        break;

                    case "compressedLayerCounters":
                    case "recentLayerCounters":
                    case "layerCounters":
                        if (discardSensorData) break;
                        // The same element pattern again, based at LayerDiveCount1.
                        for (int i = 0; i < int.Parse(fields[7], CultureInfo.InvariantCulture); i++) {
                            column = DataColumn.AllInOrder[DataColumn.LayerDiveCount1.Index + i];
                            if (!columns.Contains(column)) columns.Add(column);
                            resAndRange.SetMaximumField(fields[3], column);
                            resAndRange.SetMinimumField(fields[2], column);
                            resAndRange.SetResolutionField(fields[4], column);
                            resAndRange.SetElementDescriptionField(fields[8 + i], column);
                        }
                        break;

                    case "compressedActivityCounters":
                    case "recentActivityCounters":
                    case "activityCounters":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.ActivityCount)) columns.Add(DataColumn.ActivityCount);
                        resAndRange.SetMaximumField(fields[3], DataColumn.ActivityCount);
                        resAndRange.SetMinimumField(fields[2], DataColumn.ActivityCount);
                        resAndRange.SetResolutionField(fields[4], DataColumn.ActivityCount);
                        break;

                    case "compressedTemperatures":
                    case "recentTemperatures":
                    // "currentTemperature" shares the temperature column with the three variant
                    // names.
                    case "currentTemperature":
                    case "temperatures":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.Temperature)) columns.Add(DataColumn.Temperature);
                        resAndRange.SetMaximumField(fields[3], DataColumn.Temperature);
                        resAndRange.SetMinimumField(fields[2], DataColumn.Temperature);
                        resAndRange.SetResolutionField(fields[4], DataColumn.Temperature);
                        break;

                    case "compressedDiveDurations":
                    case "recentDiveDurations":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveDuration)) columns.Add(DataColumn.DiveDuration);
                        // fields[6] holds this record's count. For example, counts of 5 and then 0
                        // leave maxRecordCount at 5 and set zeroRecordCountFound. Negative counts
                        // change neither value.
                        recordCount = int.Parse(fields[6], CultureInfo.InvariantCulture);
                        if (recordCount > maxRecordCount) {
                            maxRecordCount = recordCount;
                        } else if (recordCount == 0) {
                            zeroRecordCountFound = true;
                        }
                        // The profile point interval column needs both dive durations and profile
                        // points. Both this case and the dive profile case check for the other
                        // column, so the interval is added whichever record comes second. If a
                        // profile record had fields[7] = 0, DiveProfilePoint1 is never added and
                        // this check does not fire.
                        if (columns.Contains(DataColumn.DiveProfilePoint1) && !columns.Contains(DataColumn.DiveProfilePointInterval)) {
                            columns.Add(DataColumn.DiveProfilePointInterval);
                        }
                        resAndRange.SetMaximumField(fields[3], DataColumn.DiveDuration);
                        resAndRange.SetMinimumField(fields[2], DataColumn.DiveDuration);
                        resAndRange.SetResolutionField(fields[4], DataColumn.DiveDuration);
                        break;

                    case "compressedDiveDepths":
                    case "recentDiveDepths":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveDepth)) columns.Add(DataColumn.DiveDepth);
                        // Same record count tracking as for dive durations, but this case does not
                        // touch the profile interval column.
                        recordCount = int.Parse(fields[6], CultureInfo.InvariantCulture);
                        if (recordCount > maxRecordCount) {
                            maxRecordCount = recordCount;
                        } else if (recordCount == 0) {
                            zeroRecordCountFound = true;
                        }
                        resAndRange.SetMaximumField(fields[3], DataColumn.DiveDepth);
                        resAndRange.SetMinimumField(fields[2], DataColumn.DiveDepth);
                        resAndRange.SetResolutionField(fields[4], DataColumn.DiveDepth);
                        break;

                    case "compressedDiveLungeCounters":
                    case "recentDiveLungeCounters":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveLungeCounter)) columns.Add(DataColumn.DiveLungeCounter);
                        // Same record count tracking, applied to lunge counters.
                        recordCount = int.Parse(fields[6], CultureInfo.InvariantCulture);
                        if (recordCount > maxRecordCount) {
                            maxRecordCount = recordCount;
                        } else if (recordCount == 0) {
                            zeroRecordCountFound = true;
                        }
                        resAndRange.SetMaximumField(fields[3], DataColumn.DiveLungeCounter);
                        resAndRange.SetMinimumField(fields[2], DataColumn.DiveLungeCounter);
                        resAndRange.SetResolutionField(fields[4], DataColumn.DiveLungeCounter);
                        break;

                    case "recentDiveProfiles":
                    case "compressedDiveProfiles":
                        if (discardSensorData) break;
                        // Profile records feed the same record count tracking as the other dive
                        // records.
                        recordCount = int.Parse(fields[6], CultureInfo.InvariantCulture);
                        if (recordCount > maxRecordCount) {
                            maxRecordCount = recordCount;
                        } else if (recordCount == 0) {
                            zeroRecordCountFound = true;
                        }
                        // The mirror of the check in the dive duration case, for when the duration
                        // record came first.
                        if (columns.Contains(DataColumn.DiveDuration) && !columns.Contains(DataColumn.DiveProfilePointInterval)) {
                            columns.Add(DataColumn.DiveProfilePointInterval);
                        }
                        // One column per profile point, at consecutive entries starting from
                        // DiveProfilePoint1. All points share one range and resolution, and no
                        // element description is set for them.
                        for (int i = 0; i < int.Parse(fields[7], CultureInfo.InvariantCulture); i++) {
                            column = DataColumn.AllInOrder[DataColumn.DiveProfilePoint1.Index + i];
                            if (!columns.Contains(column)) columns.Add(column);
                            resAndRange.SetMaximumField(fields[3], column);
                            resAndRange.SetMinimumField(fields[2], column);
                            resAndRange.SetResolutionField(fields[4], column);
                        }
                        break;

                    // The plain dive depths record always makes the interval column and the single
                    // DiveProfilePoints column appear, without the pairing check the compressed
                    // and recent cases use.
                    case "diveDepths":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveDepth)) columns.Add(DataColumn.DiveDepth);
                        if (!columns.Contains(DataColumn.DiveProfilePointInterval)) columns.Add(DataColumn.DiveProfilePointInterval);
                        if (!columns.Contains(DataColumn.DiveProfilePoints)) columns.Add(DataColumn.DiveProfilePoints);
                        resAndRange.SetMaximumField(fields[3], DataColumn.DiveDepth);
                        resAndRange.SetMinimumField(fields[2], DataColumn.DiveDepth);
                        resAndRange.SetResolutionField(fields[4], DataColumn.DiveDepth);
                        // The combined profile points column takes the same range and resolution
                        // as the depth column.
                        resAndRange.SetMaximumField(fields[3], DataColumn.DiveProfilePoints);
                        resAndRange.SetMinimumField(fields[2], DataColumn.DiveProfilePoints);
                        resAndRange.SetResolutionField(fields[4], DataColumn.DiveProfilePoints);
                        break;

                    case "compressedDiveStartTimes":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveStartTime)) columns.Add(DataColumn.DiveStartTime);
                        // This flag stops a zero record count from adding the DiveNumber column
                        // after the loop.
                        compressedDiveStartsFound = true;
                        // The date type comes from fields[5] and fields[4]. It is stored in a
                        // member so code outside this method can read how compressed dive start
                        // times are formatted.
                        compressedDiveStartDateType = DataFormat.ResolutionAndRangeToDateType(fields[5], fields[4]);
                        resAndRange.SetMaximumField(DataFormat.FormatTimeString(fields[3], compressedDiveStartDateType), DataColumn.DiveStartTime);
                        resAndRange.SetMinimumField(DataFormat.FormatTimeString(fields[2], compressedDiveStartDateType), DataColumn.DiveStartTime);
                        // A day-of-week type gets an empty resolution instead of a formatted
                        // time-of-day span.
                        if (compressedDiveStartDateType != DateType.DayOfWeek) {
                            resAndRange.SetResolutionField(DataFormat.FormatTimeString(fields[4], DateType.TimeOfDay), DataColumn.DiveStartTime);
                        } else {
                            resAndRange.SetResolutionField(string.Empty, DataColumn.DiveStartTime);
                        }
                        break;

                    case "recentDiveStartTimes":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveStartTime)) columns.Add(DataColumn.DiveStartTime);
                        // If several recentDiveStartTimes lines appear, only the last one's
                        // fields[6] reaches the DiveNumber check after the loop.
                        diveStartCount = int.Parse(fields[6], CultureInfo.InvariantCulture);
                        // Stored in a member and also used by the diveTimes and factoryDiveTest
                        // cases. A recentDiveStartTimes line should therefore come before those
                        // lines; otherwise they use whatever value the member already held.
                        recentDiveStartDateType = DataFormat.ResolutionAndRangeToDateType(fields[5], fields[4]);
                        resAndRange.SetMaximumField(DataFormat.FormatTimeString(fields[3], recentDiveStartDateType), DataColumn.DiveStartTime);
                        resAndRange.SetMinimumField(DataFormat.FormatTimeString(fields[2], recentDiveStartDateType), DataColumn.DiveStartTime);
                        if (recentDiveStartDateType != DateType.DayOfWeek) {
                            resAndRange.SetResolutionField(DataFormat.FormatTimeString(fields[4], DateType.TimeOfDay), DataColumn.DiveStartTime);
                        } else {
                            resAndRange.SetResolutionField(string.Empty, DataColumn.DiveStartTime);
                        }
                        break;

                    case "diveTimes":
                        if (discardSensorData) break;
                        if (!columns.Contains(DataColumn.DiveStartTime)) columns.Add(DataColumn.DiveStartTime);
                        if (!columns.Contains(DataColumn.DiveDuration)) columns.Add(DataColumn.DiveDuration);
                        // This case formats its bounds with recentDiveStartDateType from an
                        // earlier line. Unlike the start time cases, it always formats the
                        // resolution as TimeOfDay, even when that type is DayOfWeek.
                        resAndRange.SetMaximumField(DataFormat.FormatTimeString(fields[3], recentDiveStartDateType), DataColumn.DiveStartTime);
                        resAndRange.SetMinimumField(DataFormat.FormatTimeString(fields[2], recentDiveStartDateType), DataColumn.DiveStartTime);
                        resAndRange.SetResolutionField(DataFormat.FormatTimeString(fields[4], DateType.TimeOfDay), DataColumn.DiveStartTime);
                        break;

                    case "factoryDiveTest":
                        // Factory dive tests are shown only when system events are shown as well
                        // as sensor data being kept. Otherwise it matches diveTimes.
                        if (discardSensorData || !showSystemEvents) break;
                        if (!columns.Contains(DataColumn.DiveStartTime)) columns.Add(DataColumn.DiveStartTime);
                        if (!columns.Contains(DataColumn.DiveDuration)) columns.Add(DataColumn.DiveDuration);
                        resAndRange.SetMaximumField(DataFormat.FormatTimeString(fields[3], recentDiveStartDateType), DataColumn.DiveStartTime);
                        resAndRange.SetMinimumField(DataFormat.FormatTimeString(fields[2], recentDiveStartDateType), DataColumn.DiveStartTime);
                        resAndRange.SetResolutionField(DataFormat.FormatTimeString(fields[4], DateType.TimeOfDay), DataColumn.DiveStartTime);
                        break;

                    case "recentRemoteAnalogValues":
                        // Unlike other element lists, fields[8 + i] holds a 1-based channel
                        // number, not a description. For example, fields[7] = "2", fields[8] = "1"
                        // and fields[9] = "3" select RemoteAnalog1 and the entry two positions
                        // after it. This case ignores discardSensorData.
                        for (int i = 0; i < int.Parse(fields[7], CultureInfo.InvariantCulture); i++) {
                            column = DataColumn.AllInOrder[DataColumn.RemoteAnalog1.Index + int.Parse(fields[8 + i], CultureInfo.InvariantCulture) - 1];
                            if (!columns.Contains(column)) columns.Add(column);
                            resAndRange.SetMaximumField(fields[3], column);
                            resAndRange.SetMinimumField(fields[2], column);
                            resAndRange.SetResolutionField(fields[4], column);
                        }
                        break;

                    // External input counters are not gated by discardSensorData.
                    case "externalInputCounters":
                        if (!columns.Contains(DataColumn.ExternalInputCount)) columns.Add(DataColumn.ExternalInputCount);
                        resAndRange.SetMaximumField(fields[3], DataColumn.ExternalInputCount);
                        resAndRange.SetMinimumField(fields[2], DataColumn.ExternalInputCount);
                        resAndRange.SetResolutionField(fields[4], DataColumn.ExternalInputCount);
                        break;

                    // The braces give proximityCount a scope limited to this case.
                    case "proximity": {
                        if (discardSensorData) break;
                        int proximityCount = 0;
                        // TryParse leaves proximityCount at 0 when fields[7] is not a number, so a
                        // bad count adds no proximity columns instead of throwing.
                        int.TryParse(fields[7], NumberStyles.Any, CultureInfo.InvariantCulture, out proximityCount);
                        if (proximityCount > 0) {
                            // The summary bitmap, unit count and list columns appear only when at
                            // least one unit is listed.
                            if (!columns.Contains(DataColumn.ProximityBitmap)) columns.Add(DataColumn.ProximityBitmap);
                            if (!columns.Contains(DataColumn.ProximityUnitCount)) columns.Add(DataColumn.ProximityUnitCount);
                            if (!columns.Contains(DataColumn.ProximityList)) columns.Add(DataColumn.ProximityList);
                        }
                        for (int i = 0; i < proximityCount; i++) {
                            column = DataColumn.AllInOrder[DataColumn.ProximityId1.Index + i];
                            // Only the first record that adds an ID column sets its description.
                            // This case records no range or resolution for the ID columns.
                            if (!columns.Contains(column)) {
                                columns.Add(column);
                                resAndRange.SetElementDescriptionField(fields[8 + i], column);
                            }
                        }
                        break;
                    }

                    case "vhfDetected":
                        if (discardSensorData) break;
                        // Unlike the proximity case, this uses int.Parse, so a count that is not a
                        // number throws. The period column is added only when system events are
                        // shown.
                        if (int.Parse(fields[7], CultureInfo.InvariantCulture) > 0) {
                            if (showSystemEvents) {
                                if (!columns.Contains(DataColumn.ProximityPeriod)) columns.Add(DataColumn.ProximityPeriod);
                            }
                            if (!columns.Contains(DataColumn.ProximityBitmap)) columns.Add(DataColumn.ProximityBitmap);
                            if (!columns.Contains(DataColumn.ProximityUnitCount)) columns.Add(DataColumn.ProximityUnitCount);
                            if (!columns.Contains(DataColumn.ProximityList)) columns.Add(DataColumn.ProximityList);
                        }
                        for (int i = 0; i < int.Parse(fields[7], CultureInfo.InvariantCulture); i++) {
                            column = DataColumn.AllInOrder[DataColumn.ProximityId1.Index + i];
                            // The range, resolution and description of each ID column come from
                            // the first record that adds it. Later vhfDetected or proximity
                            // records do not change them.
                            if (!columns.Contains(column)) {
                                columns.Add(column);
                                resAndRange.SetMaximumField(fields[3], column);
                                resAndRange.SetMinimumField(fields[2], column);
                                resAndRange.SetResolutionField(fields[4], column);
                                resAndRange.SetElementDescriptionField(fields[8 + i], column);
                            }
                        }
                        break;

                    // From here, most cases only make a column appear and record no range or
                    // resolution.
                    case "transmissionCount":
                        if (!columns.Contains(DataColumn.TransmissionCount)) columns.Add(DataColumn.TransmissionCount);
                        break;

                    case "batteryVoltageT1":
                        if (!columns.Contains(DataColumn.BatteryVoltageT1)) columns.Add(DataColumn.BatteryVoltageT1);
                        break;

                    case "batteryVoltageT2":
                        if (!columns.Contains(DataColumn.BatteryVoltageT2)) columns.Add(DataColumn.BatteryVoltageT2);
                        break;

                    case "batteryVoltageT3":
                        if (!columns.Contains(DataColumn.BatteryVoltageT3)) columns.Add(DataColumn.BatteryVoltageT3);
                        break;

                    case "transmissionEfficiencyIndicator":
                        if (!columns.Contains(DataColumn.TransmissionEfficiencyIndicator)) columns.Add(DataColumn.TransmissionEfficiencyIndicator);
                        break;

                    case "lungeDetectionMean":
                        if (!columns.Contains(DataColumn.LungeDetectionMean)) columns.Add(DataColumn.LungeDetectionMean);
                        break;

                    case "lungeDetectionStdev":
                        if (!columns.Contains(DataColumn.LungeDetectionStdev)) columns.Add(DataColumn.LungeDetectionStdev);
                        break;

                    case "iridiumDiagnosticDiveData":
                        if (!columns.Contains(DataColumn.IridiumDiagnosticDiveData)) columns.Add(DataColumn.IridiumDiagnosticDiveData);
                        break;

                    case "lowVoltageFlag":
                        if (!columns.Contains(DataColumn.LowVoltage)) columns.Add(DataColumn.LowVoltage);
                        break;

                    case "saltwaterFailsafeFlag":
                        if (!columns.Contains(DataColumn.SaltwaterFailsafe)) columns.Add(DataColumn.SaltwaterFailsafe);
                        break;

                    case "haulOutFlag":
                        if (!columns.Contains(DataColumn.HaulOut)) columns.Add(DataColumn.HaulOut);
                        break;

                    case "mortalityFlag":
                        if (!columns.Contains(DataColumn.Mortality)) columns.Add(DataColumn.Mortality);
                        break;

                    // No column is added here. The flag is used after the loop, and only for
                    // Datalog or SST sources.
                    case "userDataInEventLogRecord":
                        userDataEventsFound = true;
                        break;

                    case "digitalInput1Flag":
                        if (!columns.Contains(DataColumn.DigitalInput1)) columns.Add(DataColumn.DigitalInput1);
                        break;

                    case "digitalInput2Flag":
                        if (!columns.Contains(DataColumn.DigitalInput2)) columns.Add(DataColumn.DigitalInput2);
                        break;

                    case "digitalInput3Flag":
                        if (!columns.Contains(DataColumn.DigitalInput3)) columns.Add(DataColumn.DigitalInput3);
                        break;

                    case "digitalInput4Flag":
                        if (!columns.Contains(DataColumn.DigitalInput4)) columns.Add(DataColumn.DigitalInput4);
                        break;

                    case "motionDetectedFlag":
                        if (!columns.Contains(DataColumn.MotionDetected)) columns.Add(DataColumn.MotionDetected);
                        break;

                    case "trapTriggeredFlag":
                        if (!columns.Contains(DataColumn.TrapTriggeredFlag)) columns.Add(DataColumn.TrapTriggeredFlag);
                        break;

                    case "sensorData":
                        // A sensor data record adds both the old-data flag column and the data
                        // column. Unlike the named sensor cases above, it is not gated by
                        // discardSensorData.
                        if (!columns.Contains(DataColumn.SensorDataOldFlag)) columns.Add(DataColumn.SensorDataOldFlag);
                        if (!columns.Contains(DataColumn.SensorData)) columns.Add(DataColumn.SensorData);
                        break;

                    case "actuatorCommandDatalogRecord":
                        if (!columns.Contains(DataColumn.ActuatorCommand)) columns.Add(DataColumn.ActuatorCommand);
                        if (!columns.Contains(DataColumn.ActuatorStateChanged)) columns.Add(DataColumn.ActuatorStateChanged);
                        if (!columns.Contains(DataColumn.ActuatorLinkType)) columns.Add(DataColumn.ActuatorLinkType);
                        break;

                    case "waypointEventDatalogRecord":
                        if (!columns.Contains(DataColumn.WaypointEvent)) columns.Add(DataColumn.WaypointEvent);
                        break;

                    case "argosTxDatalogRecord":
                    // Argos and Elk transmit records produce the same three columns. Globalstar
                    // records below add only the type column.
                    case "elkTxDatalogRecord":
                        if (!columns.Contains(DataColumn.UhfTxType)) columns.Add(DataColumn.UhfTxType);
                        if (!columns.Contains(DataColumn.UhfTxPowerLevel)) columns.Add(DataColumn.UhfTxPowerLevel);
                        if (!columns.Contains(DataColumn.UhfTxEfficiencyIndicator)) columns.Add(DataColumn.UhfTxEfficiencyIndicator);
                        break;

                    case "globalstarTxDatalogRecord":
                        if (!columns.Contains(DataColumn.UhfTxType)) columns.Add(DataColumn.UhfTxType);
                        break;

                    case "iridiumCommandDatalogRecord":
                        if (!columns.Contains(DataColumn.IridiumCommand)) columns.Add(DataColumn.IridiumCommand);
                        // SatelliteUplink may be added here. That is why the source-metadata step
                        // after the loop checks for it before adding it.
                        if (!columns.Contains(DataColumn.SatelliteUplink)) columns.Add(DataColumn.SatelliteUplink);
                        break;

                    case "auxMagnetEventDatalogRecord":
                        // Aux magnet events are reported through the same trap-triggered column as
                        // trapTriggeredFlag records.
                        if (!columns.Contains(DataColumn.TrapTriggeredFlag)) columns.Add(DataColumn.TrapTriggeredFlag);
                        break;

                    case "motionDetectedEventDatalogRecord":
                        if (!columns.Contains(DataColumn.MotionDetected)) columns.Add(DataColumn.MotionDetected);
                        break;

                    case "trapTriggerTime":
                        // Only the first trapTriggerTime record sets the range. If a
                        // trapElapsedTime line already added this column, this case exits without
                        // setting any range or resolution.
                        if (columns.Contains(DataColumn.TrapTriggerTime)) break;
                        columns.Add(DataColumn.TrapTriggerTime);
                        resAndRange.SetMaximumField(DataFormat.FormatTimeString(fields[3], DateType.DateTime), DataColumn.TrapTriggerTime);
                        resAndRange.SetMinimumField(DataFormat.FormatTimeString(fields[2], DateType.DateTime), DataColumn.TrapTriggerTime);
                        resAndRange.SetResolutionField(DataFormat.FormatTimeString(fields[4], DateType.TimeOfDay), DataColumn.TrapTriggerTime);
                        break;

                    case "elapsedTime":
                        if (columns.Contains(DataColumn.ReleaseTime)) break;
                        columns.Add(DataColumn.ReleaseTime);
                        // Only the resolution is set for the release time column, and only by the
                        // first elapsedTime record.
                        resAndRange.SetResolutionField(DataFormat.FormatTimeString(fields[4], DateType.TimeOfDay), DataColumn.ReleaseTime);
                        break;

                    case "trapElapsedTime":
                        // Adds the column without any range. Its position relative to a
                        // trapTriggerTime line decides whether that range is recorded.
                        if (!columns.Contains(DataColumn.TrapTriggerTime)) columns.Add(DataColumn.TrapTriggerTime);
                        break;
                }
            }

            // The dive number column appears when a dive record reported zero records and no
            // compressed start times exist, or when start times are fewer than the largest record
            // count. For example, recentDiveStartTimes with fields[6] = 1 and recentDiveDepths
            // with fields[6] = 4 gives 1 < 4, so DiveNumber is added.
            if ((zeroRecordCountFound && !compressedDiveStartsFound) || diveStartCount < maxRecordCount) {
                if (!columns.Contains(DataColumn.DiveNumber)) columns.Add(DataColumn.DiveNumber);
            }

            // Argos location columns are added with no Contains check, since none of the parsing
            // cases add them.
            if (dataSourceName == "Argos") {
                columns.Add(DataColumn.ArgosLatitude);
                columns.Add(DataColumn.ArgosLongitude);
                columns.Add(DataColumn.ArgosAltitude);
                columns.Add(DataColumn.ArgosLocationClass);
                // The error-ellipse and GDOP columns are added only when Argos diagnostics are
                // requested.
                if (showArgosDiagInfo) {
                    columns.Add(DataColumn.ArgosNopc);
                    columns.Add(DataColumn.ArgosErrorRadius);
                    columns.Add(DataColumn.ArgosErrorSemiMajor);
                    columns.Add(DataColumn.ArgosErrorSemiMinor);
                    columns.Add(DataColumn.ArgosErrorOrientation);
                    columns.Add(DataColumn.ArgosGdop);
                }
            }

            if (dataSourceName == "Iridium") {
                columns.Add(DataColumn.IridiumLocationCep);
                columns.Add(DataColumn.IridiumLatitude);
                columns.Add(DataColumn.IridiumLongitude);
                // Iridium locations have no resolution record, so all three columns get the same
                // fixed text.
                string iridiumResolution = "a few km";
                resAndRange.SetResolutionField(iridiumResolution, DataColumn.IridiumLocationCep);
                resAndRange.SetResolutionField(iridiumResolution, DataColumn.IridiumLatitude);
                resAndRange.SetResolutionField(iridiumResolution, DataColumn.IridiumLongitude);
            }

            // Requires a matching pair of latitude and longitude flags. The UTM resolutions are
            // converted from the degree resolutions already stored for the GPS columns: northing
            // from latitude and easting from longitude.
            if ((recentLatitudesFound && recentLongitudesFound) || (latitudesFound && longitudesFound)) {
                columns.Add(DataColumn.GpsUtmZone);
                columns.Add(DataColumn.GpsUtmNorthing);
                columns.Add(DataColumn.GpsUtmEasting);
                resAndRange.SetResolutionField(ConvertDegreeResolutionToMeters(resAndRange.GetResolutionField(DataColumn.GpsLatitude)), DataColumn.GpsUtmNorthing);
                resAndRange.SetResolutionField(ConvertDegreeResolutionToMeters(resAndRange.GetResolutionField(DataColumn.GpsLongitude)), DataColumn.GpsUtmEasting);
            }

            // Any source other than Datalog and SST gets uplink metadata columns.
            if (dataSourceName != "Datalog" && dataSourceName != "SST") {
                // Checked because an iridiumCommandDatalogRecord line may already have added this
                // column.
                if (!columns.Contains(DataColumn.SatelliteUplink)) columns.Add(DataColumn.SatelliteUplink);
                columns.Add(DataColumn.ReceiveTime);
                if (dataSourceName == "Argos") {
                    columns.Add(DataColumn.SatelliteName);
                }
                columns.Add(DataColumn.HitCount);
                if (showArgosDiagInfo && dataSourceName == "Argos") {
                    columns.Add(DataColumn.ArgosSignalStrength);
                }
                if (dataSourceName == "Uplink Receiver") {
                    columns.Add(DataColumn.UplinkSignalStrength);
                }
                // Iridium sources always show the command column; the check avoids a duplicate
                // when a command record already added it.
                if (dataSourceName == "Iridium" && !columns.Contains(DataColumn.IridiumCommand)) {
                    columns.Add(DataColumn.IridiumCommand);
                }
            }

            // The unit ID column that is added depends on the source. Argos and Uplink Receiver
            // share the Argos ID, and any other source gets only Ctn.
            if (repeatUnitId) {
                columns.Add(DataColumn.Ctn);
                if (dataSourceName == "Argos" || dataSourceName == "Uplink Receiver") {
                    columns.Add(DataColumn.ArgosId);
                } else if (dataSourceName == "Globalstar") {
                    columns.Add(DataColumn.GlobalstarEsn);
                } else if (dataSourceName == "Iridium") {
                    columns.Add(DataColumn.IridiumImei);
                }
            }

            bool isDatalogSource = dataSourceName == "Datalog" || dataSourceName == "SST";
            // With system events shown, Datalog and SST sources get offset, factory info and event
            // columns.
            if (showSystemEvents && isDatalogSource) {
                columns.Add(DataColumn.DatalogOffset);
                columns.Add(DataColumn.DatalogExtraFactoryInfo);
                if (columns.Contains(DataColumn.GpsLatitude)) {
                    // The signal strength column is added only when GPS latitude is already in the
                    // list. This depends on this check coming after the parsing loop.
                    columns.Add(DataColumn.GpsSigStr);
                }
                columns.Add(DataColumn.SystemEventNumber);
                columns.Add(DataColumn.SystemEventName);
                columns.Add(DataColumn.SystemEventDetails);
                // Temperature is ensured for system events even if the sensor cases skipped it
                // because discardSensorData was set.
                if (!columns.Contains(DataColumn.Temperature)) columns.Add(DataColumn.Temperature);
            } else if (userDataEventsFound && !showSystemEvents && isDatalogSource) {
                if (!columns.Contains(DataColumn.Temperature)) columns.Add(DataColumn.Temperature);
                columns.Add(DataColumn.SystemUserEventName);
            }

            // Start and stop times are split into separate component columns only when that
            // setting is on.
            if (showSeparateTimeColumns) {
                columns.Add(DataColumn.StartUnixTime);
                columns.Add(DataColumn.StartYear);
                columns.Add(DataColumn.StartMonth);
                columns.Add(DataColumn.StartDay);
                columns.Add(DataColumn.StartHour);
                columns.Add(DataColumn.StartMinute);
                columns.Add(DataColumn.StartSecond);
                columns.Add(DataColumn.StopUnixTime);
                columns.Add(DataColumn.StopYear);
                columns.Add(DataColumn.StopMonth);
                columns.Add(DataColumn.StopDay);
                columns.Add(DataColumn.StopHour);
                columns.Add(DataColumn.StopMinute);
                columns.Add(DataColumn.StopSecond);
            }

            // The predeployment and error columns are added on every call, whatever the input.
            columns.Add(DataColumn.PredeploymentFlag);
            columns.Add(DataColumn.Error);
            // The list is sorted by DataColumn's default comparison, so the final column order
            // comes from that comparison and not from the order of the Add calls. Sorting does not
            // remove duplicates; only the Contains checks prevent them.
            columns.Sort();
            // The member is replaced with a new array built from the sorted list.
            columnsToShow = columns.ToArray();
        }
    }
}
