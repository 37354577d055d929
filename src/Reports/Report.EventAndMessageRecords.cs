/*
 * Turns pre-split record fields into ReportRowDetailed rows for the partial Report class. Event
 * log records become rows in eventlogRows and are numbered from the shared eventNumber counter.
 * Message records become rows in messageRows, but only after any Argos decimal ID, Globalstar ESN
 * or Iridium IMEI they carry is found among the transmitters the report expects (decimalIds,
 * globalstarEsnPackedStrings, iridiumImeis). Each row is keyed by a datalog offset parsed from a
 * field, which falls back to 0 when the field is empty or not a number. Fields are read by fixed
 * index with no length checks, so each caller must pass an array long enough for that record
 * type's layout.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Zennetia.Tdc.Reports
{
    public partial class Report
    {
        #region Event log records

        /// <summary>
        /// Builds one event log row from a record whose fields[0] is the record type name,
        /// fields[1] and fields[2] carry offset text, and fields[3] is the temperature. Fields from
        /// index 4 on depend on the type. The row is added to eventlogRows before its columns are
        /// filled, and every call uses up one event number, even when the type matches no case
        /// below.
        /// </summary>
        private void ImportEventlogRecord(string[] fields)
        {
            // Stays 0 when fields[2] is empty. UInt32.TryParse also writes 0 to its out value when
            // parsing fails, so a bad value such as "-3" gives offset 0 rather than an exception.
            uint datalogOffset = 0;
            if (fields[2].Length > 0)
            {
                UInt32.TryParse(fields[2], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out datalogOffset);
            }
            // The parsed offset is passed as both constructor arguments. The DatalogOffset column
            // is then filled from the text of fields[1], not from this parsed value.
            ReportRowDetailed row = new ReportRowDetailed(datalogOffset, datalogOffset);
            row.SetField(fields[1], DataColumn.DatalogOffset);
            this.eventlogRows.Add(row);
            // The current counter value is written before the increment. If eventNumber starts at
            // 1, three imported events are numbered 1, 2 and 3 in import order.
            row.SetField(this.eventNumber.ToString(), DataColumn.SystemEventNumber);
            this.eventNumber++;
            string eventName = fields[0];
            // Strips the "systemEvent" prefix and the "Record" suffix. For
            // "systemEventLowVoltageRecord" (27 characters), the substring starts at 11 and has
            // length 27 - 11 - 6 = 10, giving "LowVoltage". Names without both parts are kept as
            // they are.
            if (eventName.StartsWith("systemEvent") && eventName.EndsWith("Record"))
            {
                eventName = eventName.Substring("systemEvent".Length, eventName.Length - "systemEvent".Length - "Record".Length);
            }
            // "systemEventRecord" strips to an empty string, and in that case no event name is
            // written.
            if (eventName.Length > 0)
            {
                row.SetField(eventName, DataColumn.SystemEventName);
            }
            if (fields[3].Length > 0)
            {
                row.SetField(fields[3], DataColumn.Temperature);
            }
            string details;
            // Switches on the full original type name in fields[0], not on the stripped name. For
            // a type not listed here, the row keeps only the offset, number, name and temperature
            // columns.
            switch (fields[0])
            {
                // In the simple cases, fields[4] is the detail and fields[5] the error. TrimStart
                // removes every leading '#', so "##12" becomes "12".
                case "systemEventSetDebugStringRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventSystemResetRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventMagnetChangeRecord":
                    if (fields[4].Length > 0)
                    {
                        string magnetEvent = fields[4];
                        // Compared ordinally. "1" adds the user event "Magnet applied" and "0"
                        // adds "Magnet removed". Any other value sets no user event name, and in
                        // every case the raw value is still stored as the detail.
                        if (String.Compare(magnetEvent, "1", StringComparison.Ordinal) == 0)
                        {
                            row.SetField("Magnet applied", DataColumn.SystemUserEventName);
                        }
                        else if (String.Compare(magnetEvent, "0", StringComparison.Ordinal) == 0)
                        {
                            row.SetField("Magnet removed", DataColumn.SystemUserEventName);
                        }
                        row.SetField(magnetEvent, DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Joins up to three parts as "[4] [5]: [6]". A "?" stands in for a missing leading
                // part whenever a later part exists. For example, [4]="" with [5]="A" and [6]="B"
                // gives "? A: B", and [4]="x" with [5]="" and [6]="y" gives "x: y". The error is
                // read from fields[7], one place later than in the simple cases.
                case "systemEventTimeChangeRecord":
                    details = fields[4];
                    if (fields[5].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + " " + fields[5];
                    }
                    if (fields[6].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + ": " + fields[6];
                    }
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[7].Length > 0)
                    {
                        row.SetField(fields[7].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventLowVoltageRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventEraseLogRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventBootstrapRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventLowDivisorRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventVHFOnlyCompletedRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventBrownOutRecoveryRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventLostEventsRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventLoadedVoltageRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventMainBattVoltageRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventPredeploymentRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                case "systemEventStorageModeRecord":
                    if (fields[4].Length > 0)
                    {
                        row.SetField(fields[4], DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Built differently from the time change case. The "?" placeholder is only added
                // ahead of fields[5]. When fields[4] and fields[5] are both empty, fields[6] is
                // used alone without a separator, so [6]="B" gives "B". The error is at fields[7].
                case "systemEventFaultRecord":
                    details = fields[4];
                    if (fields[5].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + " " + fields[5];
                    }
                    if (fields[6].Length > 0)
                    {
                        // ": " is added only when something comes before fields[6], so the detail
                        // never starts with a separator.
                        if (details.Length > 0)
                        {
                            details += ": ";
                        }
                        details += fields[6];
                    }
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[7].Length > 0)
                    {
                        row.SetField(fields[7].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Two-part detail "[4] [5]", with "?" standing in for an empty fields[4] when
                // fields[5] is present. Because of this shorter layout, the error sits at
                // fields[6].
                case "systemEventSstTooManyRetriesRecord":
                    details = fields[4];
                    if (fields[5].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + " " + fields[5];
                    }
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[6].Length > 0)
                    {
                        row.SetField(fields[6].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Same two-part detail and fields[6] error layout as the retries case above.
                case "systemEventSstConfusedRecord":
                    details = fields[4];
                    if (fields[5].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + " " + fields[5];
                    }
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[6].Length > 0)
                    {
                        row.SetField(fields[6].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Same three-part joining as the fault case: "?" only ahead of fields[5], and ": "
                // only when text precedes fields[6]. The error is at fields[7].
                case "systemEventExceptionRecord":
                    details = fields[4];
                    if (fields[5].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + " " + fields[5];
                    }
                    if (fields[6].Length > 0)
                    {
                        if (details.Length > 0)
                        {
                            details += ": ";
                        }
                        details += fields[6];
                    }
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[7].Length > 0)
                    {
                        row.SetField(fields[7].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Two-part detail with the error at fields[6], as in the other two-part cases.
                case "systemEventDiagnosticRecord":
                    details = fields[4];
                    if (fields[5].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + " " + fields[5];
                    }
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[6].Length > 0)
                    {
                        row.SetField(fields[6].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Codes "0" to "3" overwrite the stripped name ("Water") with a readable label and
                // also set it as the user event name. These branches write no detail and no error
                // column. Any other code, including an empty one, falls back to the two-part
                // detail with the error at fields[6].
                case "systemEventWaterRecord":
                    if (String.Compare(fields[4], "0", StringComparison.Ordinal) == 0)
                    {
                        row.SetField("SWS failsafe started", DataColumn.SystemEventName);
                        row.SetField("SWS failsafe started", DataColumn.SystemUserEventName);
                    }
                    else if (String.Compare(fields[4], "1", StringComparison.Ordinal) == 0)
                    {
                        row.SetField("SWS failsafe ended", DataColumn.SystemEventName);
                        row.SetField("SWS failsafe ended", DataColumn.SystemUserEventName);
                    }
                    else if (String.Compare(fields[4], "2", StringComparison.Ordinal) == 0)
                    {
                        row.SetField("Haulout started", DataColumn.SystemEventName);
                        row.SetField("Haulout started", DataColumn.SystemUserEventName);
                    }
                    else if (String.Compare(fields[4], "3", StringComparison.Ordinal) == 0)
                    {
                        row.SetField("Haulout ended", DataColumn.SystemEventName);
                        row.SetField("Haulout ended", DataColumn.SystemUserEventName);
                    }
                    else
                    {
                        details = fields[4];
                        if (fields[5].Length > 0)
                        {
                            if (details.Length == 0)
                            {
                                details = "?";
                            }
                            details = details + " " + fields[5];
                        }
                        if (details.Length > 0)
                        {
                            row.SetField(details, DataColumn.SystemEventDetails);
                        }
                        if (fields[6].Length > 0)
                        {
                            row.SetField(fields[6].TrimStart('#'), DataColumn.Error);
                        }
                    }
                    break;
                // Codes "0" and "1" replace the stripped name ("Motion") and set the user event
                // name, writing no detail or error. Other codes use the two-part detail with the
                // error at fields[6].
                case "systemEventMotionRecord":
                    if (String.Compare(fields[4], "0", StringComparison.Ordinal) == 0)
                    {
                        row.SetField("Resurrection", DataColumn.SystemEventName);
                        row.SetField("Resurrection", DataColumn.SystemUserEventName);
                    }
                    else if (String.Compare(fields[4], "1", StringComparison.Ordinal) == 0)
                    {
                        row.SetField("Mortality", DataColumn.SystemEventName);
                        row.SetField("Mortality", DataColumn.SystemUserEventName);
                    }
                    else
                    {
                        details = fields[4];
                        if (fields[5].Length > 0)
                        {
                            if (details.Length == 0)
                            {
                                details = "?";
                            }
                            details = details + " " + fields[5];
                        }
                        if (details.Length > 0)
                        {
                            row.SetField(details, DataColumn.SystemEventDetails);
                        }
                        if (fields[6].Length > 0)
                        {
                            row.SetField(fields[6].TrimStart('#'), DataColumn.Error);
                        }
                    }
                    break;
                // Single-part detail taken straight from fields[4], with the error at fields[5].
                // No "?" placeholder is ever added here.
                case "systemEventProgrammedRecord":
                    details = fields[4];
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5].TrimStart('#'), DataColumn.Error);
                    }
                    break;
                // Two-part detail with the error at fields[6], the same layout as the diagnostic
                // case.
                case "systemEventUnknownRecord":
                    details = fields[4];
                    if (fields[5].Length > 0)
                    {
                        if (details.Length == 0)
                        {
                            details = "?";
                        }
                        details = details + " " + fields[5];
                    }
                    if (details.Length > 0)
                    {
                        row.SetField(details, DataColumn.SystemEventDetails);
                    }
                    if (fields[6].Length > 0)
                    {
                        row.SetField(fields[6].TrimStart('#'), DataColumn.Error);
                    }
                    break;
            }
        }

        #endregion

        #region Message records

        /// <summary>
        /// If an Argos transmitter is identified in the report, tests if it matches a transmitter that is expected in the report.
        /// </summary>
        private bool MessageIsFromExpectedArgosTransmitter(string[] fields)
        {
            // An empty ID field counts as a match, so records without an Argos ID pass. A
            // non-empty ID must be contained in decimalIds, and otherwise the record is reported
            // on the console and rejected.
            if (fields[2].Length > 0)
            {
                if (!this.decimalIds.Contains(fields[2]))
                {
                    Console.WriteLine("Unexpected Decimal ID {0}.", fields[2]);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// If an Argos, Globalstar or Iridium transmitter is identified in the report, tests if it matches a transmitter that is expected in the report.
        /// </summary>
        private bool MessageIsFromExpectedTransmitter(string[] fields, out string esn)
        {
            // fields[6] is the Globalstar ESN and fields[7] the Iridium IMEI. The Argos check runs
            // first. On a false result, esn still holds the raw field text, so callers should use
            // esn only when the method returns true.
            esn = fields[6];
            if (!this.MessageIsFromExpectedArgosTransmitter(fields))
            {
                return false;
            }
            if (esn.Length > 0)
            {
                // The packed and formatted ESN lists are read by the same index, so they must stay
                // in the same order and length. A packed ESN found at index 2 is returned as the
                // formatted string at index 2.
                int esnIndex = this.globalstarEsnPackedStrings.IndexOf(esn);
                if (esnIndex < 0)
                {
                    Console.WriteLine("Unexpected Globalstar Esn {0}.", esn);
                    return false;
                }
                esn = this.globalstarEsnFormattedStrings[esnIndex];
            }
            string imei = fields[7];
            if (imei.Length > 0)
            {
                long imeiValue;
                // The IMEI must parse as an Int64 and be present in iridiumImeis. The
                // short-circuit means IndexOf is only reached with a successfully parsed value. An
                // empty IMEI field skips this check entirely.
                if (!Int64.TryParse(imei, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out imeiValue) || this.iridiumImeis.IndexOf(imeiValue) < 0)
                {
                    Console.WriteLine("Unexpected Iridium IMEI {0}.", imei);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the columns shared by message layouts: Argos ID from fields[2], receive time from
        /// fields[1], satellite from fields[4], hit count from fields[5] and IMEI from fields[7].
        /// Callers pass string.Empty as esn to leave the Globalstar column unset.
        /// </summary>
        private void ImportMessageReceiveInfo(string[] fields, ReportRowDetailed row, string esn)
        {
            row.SetField(fields[2], DataColumn.ArgosId);
            uint receiveTime = 0;
            // When fields[1] does not parse as a uint, the ReceiveTime column is simply left unset
            // and no error is raised.
            if (UInt32.TryParse(fields[1], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out receiveTime))
            {
                row.SetField(DataFormat.FormatTimeString(receiveTime), DataColumn.ReceiveTime);
            }
            row.SetField(fields[4], DataColumn.SatelliteName);
            row.SetField(fields[5], DataColumn.HitCount);
            if (esn.Length > 0)
            {
                row.SetField(esn, DataColumn.GlobalstarEsn);
            }
            // Written unconditionally, even when fields[7] is empty. A caller can overwrite it
            // afterwards.
            row.SetField(fields[7], DataColumn.IridiumImei);
        }

        /// <summary>
        /// Imports an Argos position message. In this layout, latitude is fields[6], longitude
        /// fields[7], altitude fields[8], location class fields[9] and error fields[11]. Only the
        /// Argos ID is checked, because the ESN and IMEI positions hold coordinates here.
        /// </summary>
        private void ImportArgosPositionMessageRecord(string[] fields)
        {
            if (!this.MessageIsFromExpectedArgosTransmitter(fields))
            {
                return;
            }
            uint datalogOffset = 0;
            // "?" marks an unknown offset and is skipped without parsing. Any other non-numeric or
            // out-of-range text, such as "-1", makes UInt32.Parse throw, and the empty catch
            // leaves the offset at 0.
            if (fields[1] != "?")
            {
                try
                {
                    datalogOffset = UInt32.Parse(fields[1], CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Do nothing.
                }
            }
            ReportRowDetailed row = new ReportRowDetailed(datalogOffset, datalogOffset);
            // The row is added to messageRows before its columns are filled. A record that passed
            // the ID check therefore always produces a row, even when most of its fields are
            // empty.
            this.messageRows.Add(row);
            this.ImportMessageReceiveInfo(fields, row, string.Empty);
            // Field [7] holds the longitude in this layout, so the IMEI column is left empty.
            row.SetField(string.Empty, DataColumn.IridiumImei);
            if (fields[6].Length > 0)
            {
                // Coordinates are only formatted when present, and FormatLatOrLon is given the
                // hemisphere letters for the axis.
                row.SetField(FormatLatOrLon(fields[6], "N", "S"), DataColumn.ArgosLatitude);
            }
            if (fields[7].Length > 0)
            {
                row.SetField(FormatLatOrLon(fields[7], "E", "W"), DataColumn.ArgosLongitude);
            }
            if (fields[8].Length > 0)
            {
                row.SetField(fields[8], DataColumn.ArgosAltitude);
            }
            // The location class and error are written even when empty. TrimStart only strips
            // leading '#' characters.
            row.SetField(fields[9], DataColumn.ArgosLocationClass);
            row.SetField(fields[11].TrimStart('#'), DataColumn.Error);
        }

        /// <summary>
        /// Imports an Argos web service location record. Latitude is fields[9], longitude
        /// fields[10] and altitude fields[11]. The location class is fields[15] and NOPC
        /// fields[16]. The error radius, semi-major and semi-minor axes are fields[17] to [19],
        /// followed by orientation at [20], GDOP at [21] and the error at [22].
        /// </summary>
        private void ImportArgosWebServiceLocationRecord(string[] fields)
        {
            if (!this.MessageIsFromExpectedArgosTransmitter(fields))
            {
                return;
            }
            uint datalogOffset = 0;
            // Uses the same offset handling as the position record: "?" stays 0, and parse
            // exceptions are swallowed, leaving 0.
            if (fields[1] != "?")
            {
                try
                {
                    datalogOffset = UInt32.Parse(fields[1], CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Do nothing.
                }
            }
            ReportRowDetailed row = new ReportRowDetailed(datalogOffset, datalogOffset);
            this.messageRows.Add(row);
            // The shared helper also writes fields[7] to the IMEI column, because no later line in
            // this method clears it.
            this.ImportMessageReceiveInfo(fields, row, string.Empty);
            if (fields[9].Length > 0)
            {
                row.SetField(FormatLatOrLon(fields[9], "N", "S"), DataColumn.ArgosLatitude);
            }
            if (fields[10].Length > 0)
            {
                row.SetField(FormatLatOrLon(fields[10], "E", "W"), DataColumn.ArgosLongitude);
            }
            if (fields[11].Length > 0)
            {
                row.SetField(fields[11], DataColumn.ArgosAltitude);
            }
            string locationClass = fields[15];
            // When the location class is empty, neither the class nor the ellipse columns are
            // written, whatever fields[17] to [19] hold.
            if (locationClass.Length > 0)
            {
                row.SetField(locationClass, DataColumn.ArgosLocationClass);
                // The three error ellipse columns are written when the class is "0" to "3", or
                // when any of the three values differs from the literal text "0.0". For example,
                // class "A" with all three at "0.0" leaves them empty, while class "A" with a
                // radius of "250.0" writes all three. The test is textual, so "0" or "0.00" counts
                // as a non-zero value.
                if (locationClass == "0" || locationClass == "1" || locationClass == "2" || locationClass == "3"
                    || fields[17] != "0.0" || fields[18] != "0.0" || fields[19] != "0.0")
                {
                    row.SetField(fields[17], DataColumn.ArgosErrorRadius);
                    row.SetField(fields[18], DataColumn.ArgosErrorSemiMajor);
                    row.SetField(fields[19], DataColumn.ArgosErrorSemiMinor);
                }
            }
            row.SetField(fields[16], DataColumn.ArgosNopc);
            row.SetField(fields[20], DataColumn.ArgosErrorOrientation);
            row.SetField(fields[21], DataColumn.ArgosGdop);
            row.SetField(fields[22].TrimStart('#'), DataColumn.Error);
        }

        /// <summary>
        /// Imports an Iridium location record. The IMEI is fields[2], latitude fields[3], longitude
        /// fields[4], CEP fields[5] and error fields[6]. Only the IMEI is checked against the
        /// expected list: an empty IMEI passes, and an unknown or unparsable one is logged and
        /// skipped.
        /// </summary>
        private void ImportIridiumLocationRecord(string[] fields)
        {
            string imei = fields[2];
            if (imei.Length > 0)
            {
                long imeiValue;
                if (!Int64.TryParse(imei, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out imeiValue) || this.iridiumImeis.IndexOf(imeiValue) < 0)
                {
                    Console.WriteLine("Unexpected Iridium IMEI {0}.", imei);
                    return;
                }
            }
            uint datalogOffset = 0;
            // Same "?" handling and swallowed parse failures as the Argos imports, so the offset
            // falls back to 0.
            if (fields[1] != "?")
            {
                try
                {
                    datalogOffset = UInt32.Parse(fields[1], CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Do nothing.
                }
            }
            ReportRowDetailed row = new ReportRowDetailed(datalogOffset, datalogOffset);
            this.messageRows.Add(row);
            // fields[1] is parsed a second time here as the receive time. The shared receive
            // helper is not called, so the Argos ID, satellite, hit count and ESN columns stay
            // unset for these rows.
            uint receiveTime = 0;
            if (UInt32.TryParse(fields[1], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out receiveTime))
            {
                row.SetField(DataFormat.FormatTimeString(receiveTime), DataColumn.ReceiveTime);
            }
            row.SetField(imei, DataColumn.IridiumImei);
            if (fields[5].Length > 0)
            {
                row.SetField(fields[5], DataColumn.IridiumLocationCep);
            }
            if (fields[3].Length > 0)
            {
                row.SetField(FormatLatOrLon(fields[3], "N", "S"), DataColumn.IridiumLatitude);
            }
            if (fields[4].Length > 0)
            {
                row.SetField(FormatLatOrLon(fields[4], "E", "W"), DataColumn.IridiumLongitude);
            }
            // The error column is always written, and is empty when fields[6] is empty or consists
            // only of '#' characters.
            row.SetField(fields[6].TrimStart('#'), DataColumn.Error);
        }

        #endregion
    }
}
