/*
 * Reduces imported report rows to a compact set and fills in datalog event flags across rows.
 * ImportDataRecord is fed one comma-separated record at a time and sends each to a type-specific
 * importer, skipping sensor or system-event kinds the user has switched off. When the end-of-file
 * record arrives, CombineData joins every contributor's rows into dataRows. CondenseReportRows
 * merges rows that agree on acquisition times into one combined row, weighting each value by hit
 * count. RepeatDatalogEventInEveryRow then carries the motion, mortality, saltwater failsafe and
 * haul-out flags forward into the unflagged rows of dataRows.
 */
using System;

namespace Zennetia.Tdc.Reports
{
    public partial class Report
    {
        /// <summary>
        /// Rewrites the rows list in place: rows are grouped by their Error text, and each group is
        /// merged into one combined row plus whichever rows it could not cover. Merging is
        /// vote-based: every row votes for its acquisition start, acquisition stop and shown column
        /// values, weighted by its HitCount. A column value, or a start or stop time, is used only
        /// when it wins at least twice the weight of the runner-up. messageTimes is passed through
        /// to the helpers and is only used to spot rewritten rows.
        /// </summary>
        private void CondenseReportRows(System.Collections.Generic.List<ReportRow> rows, System.Collections.Generic.List<uint> messageTimes)
        {
            // Combine objectively identical rows for efficiency.
            CombineIdenticalCondensedRows(rows, messageTimes);

            // Only the first row's times are tested: if both are zero, it is taken that no row has
            // usable time stamps, and the list is left as CombineIdenticalCondensedRows produced
            // it.
            if (rows.Count <= 1 || (rows[0].AcquisitionStart == 0 && rows[0].AcquisitionStop == 0))
                // Either nothing to condense, or no way to determine time stamps for any of the rows.
                return;

            // See if this is an inReach/Globalstar export and remove hitting times that didn't get a fix.
            // The times (hence no fix) will get mixed in with the legit ones, which screws up fix time determination (since there are no entries at those times to provide info).
            bool inReach = false;
            // A single row whose fix attempt text contains "QFP" marks the whole list as
            // inReach/Globalstar. That also enables the coordinate-averaging fallback further
            // down.
            foreach (ReportRow r in rows)
            {
                if (r.GetField(DataColumn.GpsFixAttempt).Contains("QFP"))
                {
                    inReach = true;
                    break;
                }
            }
            if (inReach)
            {
                // Walking backwards lets RemoveAt drop a row without shifting the rows still to be
                // checked.
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    if (rows[i].GetField(DataColumn.GpsFixAttempt) == "Failed")
                        rows.RemoveAt(i);
                }
            }

            // Divide rows into groups based on the error flag.
            // Combine as much as possible in each group, and add NoFix rows back later.
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ReportRow>> errorFlags = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ReportRow>>();
            // Every distinct Error string, including an empty one, becomes its own group, so rows
            // with different errors are never merged together.
            foreach (ReportRow row in rows)
            {
                string errorFlag = row.GetField(DataColumn.Error);
                if (errorFlags.ContainsKey(errorFlag))
                {
                    System.Collections.Generic.List<ReportRow> list = errorFlags[errorFlag];
                    list.Add(row);
                }
                else
                {
                    System.Collections.Generic.List<ReportRow> list = new System.Collections.Generic.List<ReportRow>();
                    list.Add(row);
                    errorFlags.Add(errorFlag, list);
                }
            }
            // rows is emptied here and refilled group by group below, with each group's combined
            // row placed ahead of that group's leftover rows.
            rows.Clear();
            foreach (System.Collections.Generic.List<ReportRow> list in errorFlags.Values)
            {
                int count, maxCount, maxKeyVal;
                // Kept so that, after fully covered rows are removed from list, a shorter list
                // shows that the combined row absorbed something and is worth adding.
                int listOriginalCount = list.Count;

                // Determine column frequency.
                System.Collections.Generic.Dictionary<DataColumn, System.Collections.Generic.SortedList<string, int>> frequency = new System.Collections.Generic.Dictionary<DataColumn, System.Collections.Generic.SortedList<string, int>>(DataColumn.AllInOrder.Length);
                System.Collections.Generic.SortedList<string, int> freqList;
                // Start and stop times are tallied apart from the columns because they form the
                // key of the combined row. Ascending key order means that, in a tie, the earliest
                // time is found first and keeps the lead.
                System.Collections.Generic.SortedList<uint, int> acqStartFrequency = new System.Collections.Generic.SortedList<uint, int>();
                System.Collections.Generic.SortedList<uint, int> acqStopFrequency = new System.Collections.Generic.SortedList<uint, int>();

                // Also record the order that the columns are first found (same as the column order needed for output).
                System.Collections.Generic.List<DataColumn> order = new System.Collections.Generic.List<DataColumn>();

                foreach (ReportRow row in list)
                {
                    // Look for rewritten rows (usually original GPS point messages combined with additional messages after session ends).
                    bool rewritten = !row.ImportedRow && ContainsMessageRow(row, messageTimes);
                    maxKeyVal = 1;
                    // The row's weight comes from its HitCount text. For example, "3" gives 3,
                    // while an empty, unparsable, zero or negative value gives 1, so every row
                    // weighs at least 1.
                    if (!int.TryParse(row.GetField(DataColumn.HitCount), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out maxKeyVal) || maxKeyVal <= 0)
                        maxKeyVal = 1;

                    if (acqStartFrequency.ContainsKey(row.AcquisitionStart))
                    {   // If this is a rewritten record, take the maximum hit count of the rows with the same start time, otherwise increase by the hitcount.  Handles both GPS log and transformed GpsPoint record cases.
                        if (rewritten)
                            acqStartFrequency[row.AcquisitionStart] = Math.Max(acqStartFrequency[row.AcquisitionStart], maxKeyVal);
                        else
                            acqStartFrequency[row.AcquisitionStart] += maxKeyVal;
                    }
                    else
                        acqStartFrequency.Add(row.AcquisitionStart, maxKeyVal);
                    if (acqStopFrequency.ContainsKey(row.AcquisitionStop))
                    {   // If this is a rewritten record, take the maximum hit count of the rows with the same stop time, otherwise increase by the hitcount.  Handles both GPS log and transformed GpsPoint record cases.
                        if (rewritten)
                            acqStopFrequency[row.AcquisitionStop] = Math.Max(acqStopFrequency[row.AcquisitionStop], maxKeyVal);
                        else
                            acqStopFrequency[row.AcquisitionStop] += maxKeyVal;
                    }
                    else
                        acqStopFrequency.Add(row.AcquisitionStop, maxKeyVal);

                    // Now count the rest.
                    foreach (DataColumn column in row.ColumnsWithValues)
                    {
                        // Columns outside columnsToShow are not tallied at all. They never enter
                        // order, so they never reach the combined row.
                        if (System.Array.IndexOf(columnsToShow, column) >= 0)
                        {   // Only if user wants to see it.
                            string value = row.GetField(column);
                            if (!frequency.ContainsKey(column))
                            {
                                // order fills in the sequence in which columns are first met
                                // across the group, and the combined row's fields are set in that
                                // same sequence.
                                order.Add(column);
                                freqList = new System.Collections.Generic.SortedList<string, int>();
                                freqList.Add(value, maxKeyVal);
                                frequency.Add(column, freqList);
                            }
                            else
                            {
                                freqList = frequency[column];
                                if (!freqList.ContainsKey(value))
                                    freqList.Add(value, maxKeyVal);
                                else
                                {   // If this is a rewritten record, take the maximum hit count of the rows with the same key value, otherwise increase by the hitcount.  Handles both GPS log and transformed GpsPoint record cases.
                                    if (rewritten)
                                        freqList[value] = Math.Max(freqList[value], maxKeyVal);
                                    else
                                        freqList[value] += maxKeyVal;
                                }
                            }
                        }
                    }
                }

                {
                    // Find most common keytype for this column (probably the best overall value).
                    uint bestAcqStart = list[0].AcquisitionStart;
                    // Single pass that finds the top weight and the second-highest weight. For
                    // example, start weights {100:5, 200:2} give bestAcqStart 100, maxCount 5 and
                    // count 2. Because only a strictly greater value replaces the leader, a tie
                    // leaves the earlier key as best and sets count equal to maxCount.
                    maxCount = count = 0;
                    for (int i = 0; i < acqStartFrequency.Count; i++)
                    {
                        if (acqStartFrequency.Values[i] > maxCount)
                        {
                            bestAcqStart = acqStartFrequency.Keys[i];
                            count = maxCount;
                            maxCount = acqStartFrequency.Values[i];
                        }
                        else if (acqStartFrequency.Values[i] > count)
                            count = acqStartFrequency.Values[i];
                    }

                    // See if the key can be trusted enough to match all the blank columns of this report row with like columns of other report rows with the same key.
                    bool canTrust = maxCount >= count * 2;
                    // Stop times are checked only if the start time was trusted. Both must pass
                    // before any rows are merged.
                    uint bestAcqStop = list[0].AcquisitionStop;

                    if (canTrust)
                    {
                        // Find most common keytype for this column (probably the best overall value).
                        maxCount = count = 0;
                        for (int i = 0; i < acqStopFrequency.Count; i++)
                        {
                            if (acqStopFrequency.Values[i] > maxCount)
                            {
                                bestAcqStop = acqStopFrequency.Keys[i];
                                count = maxCount;
                                maxCount = acqStopFrequency.Values[i];
                            }
                            else if (acqStopFrequency.Values[i] > count)
                                count = acqStopFrequency.Values[i];
                        }

                        // See if the key can be trusted enough to match all the blank columns of this report row with like columns of other report rows with the same key.
                        canTrust &= maxCount >= count * 2;
                    }

                    // When the times are not trusted, nothing in this group is merged, and every
                    // row of the group goes back unchanged through the AddRange below.
                    if (canTrust)
                    {
                        // Record keeping for dissimilar values.
                        int dissimilarCount = int.MaxValue;

                        // Create a report row with the high confidence column representatives.
                        ReportRowDetailed combinedRow = new ReportRowDetailed(bestAcqStart, bestAcqStop);
                        foreach (DataColumn column in order)
                        {
                            // These three columns describe where a row came from, not its content.
                            // ReceiveTime and SatelliteName are taken from the earliest absorbed
                            // row, and HitCount comes from dissimilarCount.
                            if (column == DataColumn.ReceiveTime || column == DataColumn.SatelliteName || column == DataColumn.HitCount)
                                continue;

                            int bestIndex = -1;
                            maxCount = count = 0;
                            freqList = frequency[column];

                            for (int i = 0; i < freqList.Count; i++)
                            {
                                // "Undetermined" is left out of the vote whenever the fix attempt
                                // column has other values, so a real result wins even if it has
                                // less weight.
                                if (column == DataColumn.GpsFixAttempt && freqList.Count > 1 && freqList.Keys[i] == "Undetermined")
                                    continue;       // Don't use the undetermined value until all others have been used up.
                                if (freqList.Values[i] > maxCount)
                                {
                                    bestIndex = i;
                                    count = maxCount;
                                    maxCount = freqList.Values[i];
                                }
                                else if (freqList.Values[i] > count) count = freqList.Values[i];
                            }

                            // The same two-to-one rule as for the times. For example, values
                            // {"A":4, "B":1} set "A", while {"A":2, "B":2} leave the column blank
                            // unless the coordinate fallback below applies.
                            bool mostlySimilar = maxCount >= count * 2;

                            if (mostlySimilar)
                            {
                                combinedRow.SetField(freqList.Keys[bestIndex], column);
                                dissimilarCount = Math.Min(maxCount, dissimilarCount);
                            }
                            // Special case (GPS lat/lon & UTMNoth/Easth & alt)
                            else if (inReach && (
                                column == DataColumn.GpsLatitude || column == DataColumn.GpsLongitude ||
                                column == DataColumn.GpsUtmNorthing || column == DataColumn.GpsUtmEasting ||
                                column == DataColumn.GpsAltitude ||
                                column == DataColumn.GpsPosDilution || column == DataColumn.GpsHorizontalDilution))
                            {
                                // The suffix letter is taken from the first key in sorted order.
                                // Every other value must end with the same letter, or the column
                                // is left unset. A value with no trailing letter gives an empty
                                // suffix.
                                string val = freqList.Keys[0];
                                string letter = string.Empty;
                                if (val.Length > 0)
                                {
                                    letter = val.Substring(val.Length - 1);
                                    if (!char.IsLetter(letter, 0))
                                        letter = string.Empty;
                                }
                                mostlySimilar = true;
                                double avgValue = 0;
                                count = 0;
                                // Determine if all the values are within a set distance of each other.  If so, use their weighted average.
                                for (int i = 0; i < freqList.Count; i++)
                                {
                                    val = freqList.Keys[i];
                                    double doubleVal;
                                    // EndsWith with an empty suffix is true for any value, so in
                                    // that case only the numeric parse decides whether averaging
                                    // can continue.
                                    if (val.EndsWith(letter, StringComparison.Ordinal) && double.TryParse(val.Substring(0, val.Length - letter.Length), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out doubleVal))
                                    {
                                        avgValue += doubleVal * freqList.Values[i];
                                        count += freqList.Values[i];
                                    }
                                    else
                                    {
                                        mostlySimilar = false;
                                        break;
                                    }
                                }
                                // Despite its name, this is the largest distance from the weighted
                                // average that any value may have: 0.001 for latitude and
                                // longitude, 100 for UTM and altitude, and 10 for the dilution
                                // columns.
                                double conversionFactor;
                                if (column == DataColumn.GpsLatitude || column == DataColumn.GpsLongitude)
                                    conversionFactor = 0.001;
                                else if (column == DataColumn.GpsUtmNorthing || column == DataColumn.GpsUtmEasting)
                                    conversionFactor = 100;
                                else if (column == DataColumn.GpsAltitude)
                                    conversionFactor = 100;
                                else
                                    conversionFactor = 10;
                                if (mostlySimilar)
                                {
                                    // Weighted mean of all the values. For example, latitudes
                                    // 45.1000 with weight 3 and 45.1010 with weight 1 give (135.3
                                    // + 45.101) / 4 = 45.10025. Both values lie within 0.001 of
                                    // that mean, so it is accepted.
                                    avgValue /= count;
                                    for (int i = 0; i < freqList.Count; i++)
                                    {
                                        double doubleVal;
                                        // This parse repeats one that already succeeded in the
                                        // loop above, because mostlySimilar is still true only
                                        // when every key passed that parse.
                                        doubleVal = double.Parse(freqList.Keys[i].Substring(0, freqList.Keys[i].Length - letter.Length), System.Globalization.CultureInfo.InvariantCulture);
                                        if (doubleVal > avgValue + conversionFactor || doubleVal < avgValue - conversionFactor)
                                        {
                                            // Too much variation in the gps locations.  Not impossible, just statistically different.  Anticipated for long 
                                            // datalog rows, but can only guess what the lat and lon were.  Which row to add to the other data columns?
                                            mostlySimilar = false;
                                            break;
                                        }
                                    }

                                    if (mostlySimilar)
                                    {
                                        dissimilarCount = Math.Min(count, dissimilarCount);
                                        // The average is printed with the column's
                                        // FloatingPointDigits decimals and the shared suffix
                                        // letter appended. The total weight of all the values
                                        // feeds dissimilarCount.
                                        combinedRow.SetField((avgValue).ToString("0." + new string('0', column.FloatingPointDigits) + letter, System.Globalization.CultureInfo.InvariantCulture), column);
                                    }
                                }
                            }
                        }

                        // Now complete the row - remove all rows whose shown columns are all known.
                        for (int i = 0; i < list.Count; i++)
                        {
                            ReportRow row = list[i];
                            bool hasUnknownColumns = false;
                            foreach (DataColumn column in row.ColumnsWithValues)
                            {
                                if (combinedRow.GetField(column).Length == 0 && column != DataColumn.ReceiveTime && column != DataColumn.SatelliteName && column != DataColumn.HitCount && System.Array.IndexOf(columnsToShow, column) >= 0)
                                {   // Only count unknown columns if the user wants to see them.
                                    hasUnknownColumns = true;
                                    break;
                                }
                            }
                            if (!hasUnknownColumns)
                            {
                                // Before removing, add in the time of the earliest row.
                                foreach (DataColumn column in combinedRow.ColumnsWithValues)
                                {
                                    if (combinedRow.GetField(column).Length == 0 && column != DataColumn.ReceiveTime && column != DataColumn.SatelliteName && column != DataColumn.HitCount)
                                    {
                                        hasUnknownColumns = true;
                                        break;
                                    }
                                }
                                // Keeps the smallest ReceiveTime by ordinal string order among the
                                // absorbed rows, together with that row's SatelliteName, so the
                                // combined row shows the earliest arrival.
                                if (combinedRow.GetField(DataColumn.ReceiveTime).Length == 0 || string.Compare(combinedRow.GetField(DataColumn.ReceiveTime), row.GetField(DataColumn.ReceiveTime), StringComparison.Ordinal) > 0)
                                {
                                    combinedRow.SetField(row.GetField(DataColumn.ReceiveTime), DataColumn.ReceiveTime);
                                    combinedRow.SetField(row.GetField(DataColumn.SatelliteName), DataColumn.SatelliteName);
                                }
                                // Stepping i back after RemoveAt makes the next pass check the row
                                // that has just moved into slot i.
                                list.RemoveAt(i);
                                i--;
                            }
                        }
                        // Left unset if no column was filled in the combined row.
                        if (dissimilarCount != int.MaxValue)
                        {
                            combinedRow.SetField(dissimilarCount.ToString(System.Globalization.CultureInfo.InvariantCulture), DataColumn.HitCount);
                        }
                        // A combined row that covered no source row would only duplicate the rows
                        // that follow, so it is dropped.
                        if (list.Count < listOriginalCount)
                            rows.Add(combinedRow);
                    }
                    rows.AddRange(list);
                }
            }
        }
        /// <summary>
        /// Handles one record line: the text before the first comma names the record type and picks
        /// the importer, which receives every field including that type name. A type name not
        /// listed here, including an empty line, is ignored.
        /// </summary>
        private void ImportDataRecord(string record)
        {
            // Break up values by comma.
            string[] fields = record.Split(',');
            switch (fields[0])
            {
                case "unpackedMessageRecord":
                    ImportUnpackedMessageRecord(fields);
                    break;
                case "qfpMessageRecord":
                    ImportQfpUnprocessedMessageRecord(fields);
                    break;
                case "qfpProcessedMessageRecord":
                    ImportQfpProcessedMessageRecord(fields);
                    break;
                case "qfpDatalogRecord":
                    ImportQfpUnprocessedDatalogRecord(fields);
                    break;
                case "qfpProcessedDatalogRecord":
                    ImportQfpProcessedDatalogRecord(fields);
                    break;
                case "iridiumLocationRecord":
                    ImportIridiumLocationRecord(fields);
                    break;
                case "argosPositionRecord":
                    ImportArgosPositionMessageRecord(fields);
                    break;
                case "argosWebServiceLocationRecord":
                    ImportArgosWebServiceLocationRecord(fields);
                    break;
                case "iridiumStatsMessageRecord":
                    ImportIridiumStatsMessageRecord(fields);
                    break;
                case "iridiumTextMessageRecord":
                    ImportIridiumTextMessageRecord(fields);
                    break;
                case "iridiumSpecialMessageRecord":
                    ImportIridiumSpecialMessageRecord(fields);
                    break;
                case "endOfFileRecord":
                    // Marks the end of the input, at which point all contributor rows are gathered
                    // into dataRows.
                    CombineData();
                    break;
                case "unhandledMessageRecord":
                    ImportUnhandledMessageRecord(fields);
                    break;
                case "gpsRecord":
                case "gpsRecentRecord":
                    ImportGpsRecord(fields);
                    break;
                case "temperatureRecord":
                case "temperatureRecentRecord":
                    // Sensor record kinds are dropped before import when discardSensorData is set.
                    // GPS, transmit and event records are still imported.
                    if (discardSensorData) return;
                    ImportTemperatureRecord(fields);
                    break;
                case "activityRecord":
                case "activityRecentRecord":
                    if (discardSensorData) return;
                    ImportActivityRecord(fields);
                    break;
                case "statisticalUnderwaterRecord":
                case "statisticalUnderwaterRecentRecord":
                    if (discardSensorData) return;
                    ImportStatUnderwaterRecord(fields);
                    break;
                case "diveUnderwaterRecord":
                    if (discardSensorData) return;
                    ImportDiveUnderwaterCompressedRecord(fields);
                    break;
                case "diveUnderwaterRecentRecord":
                    if (discardSensorData) return;
                    ImportDiveUnderwaterRecentRecord(fields);
                    break;
                case "remoteAnalogRecentRecord":
                    ImportRemoteAnalogRecord(fields);
                    break;
                case "proximityRecord":
                    ImportProximityRecord(fields);
                    break;
                case "timedEventRecord":
                    ImportTimedEventRecord(fields);
                    break;
                case "gpsDatalogRecord":
                    ImportGpsDatalogRecord(fields);
                    break;
                case "diveDatalogRecord":
                    if (discardSensorData) return;
                    ImportDiveDatalogRecord(fields);
                    break;
                case "statisticalUnderwaterDatalogRecord":
                    if (discardSensorData) return;
                    ImportStatUnderwaterDatalogRecord(fields);
                    break;
                case "activityDatalogRecord":
                    if (discardSensorData) return;
                    ImportActivityDatalogRecord(fields);
                    break;
                case "externalInputDatalogRecord":
                    ImportExternalInputDatalogRecord(fields);
                    break;
                case "temperatureDatalogRecord":
                    if (discardSensorData) return;
                    ImportTemperatureDatalogRecord(fields);
                    break;
                case "inputChangedDatalogRecord":
                    ImportDigitalInputChangedDatalogRecord(fields);
                    break;
                case "actuatorCommandDatalogRecord":
                    ImportActuatorCommandDatalogRecord(fields);
                    break;
                case "globalstarTxDatalogRecord":
                    ImportGlobalstarTxDatalogRecord(fields);
                    break;
                case "argosTxDatalogRecord":
                    ImportArgosTxDatalogRecord(fields);
                    break;
                case "elkTxDatalogRecord":
                    ImportElkTxDatalogRecord(fields);
                    break;
                case "mortalityDatalogRecord":
                    ImportMortalityDatalogRecord(fields);
                    break;
                case "swsEventDatalogRecord":
                    ImportSwsEventDatalogRecord(fields);
                    break;
                case "waypointEventDatalogRecord":
                    ImportWaypointEventDatalogRecord(fields);
                    break;
                case "auxMagnetEventDatalogRecord":
                    ImportAuxMagnetEventDatalogRecord(fields);
                    break;
                case "motionDetectedEventDatalogRecord":
                    ImportMotionDetectedDatalogRecord(fields);
                    break;
                case "collarReleaseEventDatalogRecord":
                    ImportCollarReleaseDatalogRecord(fields);
                    break;
                case "iridiumCommandDatalogRecord":
                    ImportIridiumCommandDatalogRecord(fields);
                    break;
                case "iridiumSessionDatalogRecord":
                    ImportIridiumSessionDatalogRecord(fields);
                    break;
                case "vhfDetectedDatalogRecord":
                    if (discardSensorData) return;
                    ImportVhfDetectedDatalogRecord(fields);
                    break;
                case "idleVoltageDatalogRecord":
                    ImportIdleVoltageEventDatalogRecord(fields);
                    break;
                case "gpsVoltageDatalogRecord":
                    ImportGpsVoltageEventDatalogRecord(fields);
                    break;
                case "invalidDatalogRecord":
                    // Invalid datalog records are imported only when system events are shown.
                    if (!showSystemEvents)
                        // No way to tell what kind of an invalid record it is.  If the user wants to see system events, give them the choice so that invalidDatalogRecord records that are important are seen (like a corrupted log being written, memory card being removed, etc).
                        return;
                    ImportInvalidDatalogRecord(fields);
                    break;
                case "systemEventSetDebugStringRecord":
                case "systemEventSystemResetRecord":
                case "systemEventMagnetChangeRecord":
                case "systemEventTimeChangeRecord":
                case "systemEventLowVoltageRecord":
                case "systemEventEraseLogRecord":
                case "systemEventBootstrapRecord":
                case "systemEventLowDivisorRecord":
                case "systemEventVHFOnlyCompletedRecord":
                case "systemEventBrownOutRecoveryRecord":
                case "systemEventLostEventsRecord":
                case "systemEventLoadedVoltageRecord":
                case "systemEventMainBattVoltageRecord":
                case "systemEventPredeploymentRecord":
                case "systemEventStorageModeRecord":
                case "systemEventFaultRecord":
                case "systemEventSstTooManyRetriesRecord":
                case "systemEventSstConfusedRecord":
                case "systemEventExceptionRecord":
                case "systemEventDiagnosticRecord":
                case "systemEventWaterRecord":
                case "systemEventMotionRecord":
                case "systemEventProgrammedRecord":
                case "systemEventUnknownRecord":
                    // A system event is kept when system events are shown, or when the user event
                    // name column is shown and IsSystemUserEvent accepts these fields. Otherwise
                    // it is skipped.
                    if (!showSystemEvents && (System.Array.IndexOf(columnsToShow, DataColumn.SystemUserEventName) < 0 || !IsSystemUserEvent(fields))) return;
                    ImportEventlogRecord(fields);
                    break;
            }
        }
        /// <summary>
        /// Rebuilds dataRows as the contributor lists joined in the order of contributors. Calling
        /// it again replaces the earlier result instead of appending to it.
        /// </summary>
        private void CombineData()
        {
            dataRows.Clear();
            foreach (System.Collections.Generic.List<ReportRow> contributor in contributors)
                dataRows.AddRange(contributor);
        }
        /// <summary>
        /// For each of the four flag columns the user shows, fills in the dataRows that have no
        /// flag of their own, based on the flagged rows around them. A blank row takes a starred
        /// copy of the last flag seen, but only when the next flag differs, or when no later flag
        /// exists. For example, flags [Blank, Yes, Blank, Blank, No, Blank] become [NoStar, Yes,
        /// YesStar, YesStar, No, NoStar].
        /// </summary>
        private void RepeatDatalogEventInEveryRow()
        {
            // These names map each pass number to the flag it handles, so the inner switches match
            // the column picked for that pass.
            const int inMortality = 1, inMotionDetected = 0, inSaltwaterFailsafe = 2, inHaulOut = 3;
            int state;
            DataColumn column = null;
            for (state = 0; state < 4; state++)
            {
                switch (state)
                {
                    case 0:
                        column = DataColumn.MotionDetected;
                        break;
                    case 1:
                        column = DataColumn.Mortality;
                        break;
                    case 2:
                        column = DataColumn.SaltwaterFailsafe;
                        break;
                    case 3:
                        column = DataColumn.HaulOut;
                        break;
                }
                if (System.Array.IndexOf(columnsToShow, column) >= 0)
                {
                    // Before the first flagged row, the flag is taken to be No. If no row carries
                    // a flag at all, nextValue stays Blank, and every eligible row therefore gets
                    // NoStar.
                    ReportRow.FlagValue lastValue = ReportRow.FlagValue.No, nextValue = ReportRow.FlagValue.Blank;
                    int i;
                    {
                        // Determine value of first and primary datalog.
                        for (i = 0; i < dataRows.Count; i++)
                        {
                            switch (state)
                            {
                                case inMortality:
                                    nextValue = dataRows[i].MortalityFlag;
                                    break;
                                case inMotionDetected:
                                    nextValue = dataRows[i].MotionDetectedFlag;
                                    break;
                                case inSaltwaterFailsafe:
                                    nextValue = dataRows[i].SaltwaterFailsafeFlag;
                                    break;
                                case inHaulOut:
                                    nextValue = dataRows[i].HauloutFlag;
                                    break;
                            }
                            if (nextValue != ReportRow.FlagValue.Blank) break;
                        }

                        // j walks every row, while i always points to the next flagged row ahead
                        // of it, so rows between two flagged rows are judged by the flag behind
                        // them and the flag ahead of them.
                        for (int j = 0; j < dataRows.Count; j++)
                        {
                            ReportRow.FlagValue value = ReportRow.FlagValue.Blank;
                            // A flagged row is never changed here. It becomes the new last value,
                            // and the search moves on to the next flagged row after it.
                            if (j == i)
                            {   // This is the key to changing states.
                                lastValue = nextValue;
                                // Get the next, primary datalog.
                                nextValue = ReportRow.FlagValue.Blank;
                                i++;
                                for (; i < dataRows.Count; i++)
                                {
                                    switch (state)
                                    {
                                        case inMortality:
                                            nextValue = dataRows[i].MortalityFlag;
                                            break;
                                        case inMotionDetected:
                                            nextValue = dataRows[i].MotionDetectedFlag;
                                            break;
                                        case inSaltwaterFailsafe:
                                            nextValue = dataRows[i].SaltwaterFailsafeFlag;
                                            break;
                                        case inHaulOut:
                                            nextValue = dataRows[i].HauloutFlag;
                                            break;
                                    }
                                    if (nextValue != ReportRow.FlagValue.Blank) break;
                                }
                            }
                            else if (dataRows[j].PredeploymentFlag == ReportRow.FlagValue.Yes || dataRows[j].GetField(DataColumn.SystemEventNumber).Length > 0 || dataRows[j].GetField(DataColumn.SystemEventName).Length > 0)
                                // Don't do anything on this row.
                                continue;
                            else if (lastValue == ReportRow.FlagValue.NA)
                                continue;
                            else if (lastValue == ReportRow.FlagValue.Reset)
                                value = ReportRow.FlagValue.NoStar;
                            else if (lastValue != nextValue)
                            {
                                switch (lastValue)
                                {
                                    case ReportRow.FlagValue.Yes:
                                        value = ReportRow.FlagValue.YesStar;
                                        break;
                                    case ReportRow.FlagValue.No:
                                        value = ReportRow.FlagValue.NoStar;
                                        break;
                                }
                            }
                            // Only rows that received a starred value are written, so the blank
                            // rows skipped above keep their current flag.
                            if (value != ReportRow.FlagValue.Blank)
                            {
                                switch (state)
                                {
                                    case inMortality:
                                        dataRows[j].MortalityFlag = value;
                                        break;
                                    case inMotionDetected:
                                        dataRows[j].MotionDetectedFlag = value;
                                        break;
                                    case inSaltwaterFailsafe:
                                        dataRows[j].SaltwaterFailsafeFlag = value;
                                        break;
                                    case inHaulOut:
                                        dataRows[j].HauloutFlag = value;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
