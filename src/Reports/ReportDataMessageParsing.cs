/*
 * Turns one split record of a received satellite message into report rows, filing them in the
 * shared row lists messageRows, gpsRows, activityRows and temperatureRows. Each import method
 * takes the fields of one record type, skips the record if it does not come from an expected unit,
 * and then parses timestamps field by field. A timestamp that is empty or fails to parse becomes
 * 0, and a 0 time suppresses the row that depends on it, so one record can yield anywhere from
 * zero to several rows. Every row gets its columns through SetField, using DataFormat helpers for
 * times and yes/no flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Zennetia.Utils;

namespace Zennetia.Tdc.Reports
{
    public partial class Report
    {
	    /// <summary>
	    /// Splits one Iridium text record into up to six rows: a receive row, a GPS fix row, an
	    /// activity row, a temperature row and two mortality rows. Each row depends only on its own
	    /// timestamp field being present and nonzero. Every row repeats the IMEI, a hit count of 1,
	    /// the predeployment flag and the error text from field 18, so each list can be read on its
	    /// own.
	    /// </summary>
	    private void	ImportIridiumTextMessageRecord(String[] fields)
	    {
            // 0=tag
            // 1=unix time stamp
            // 2=imei
            // 3=always 1
            // 4=unix timestamp of actual transmission (all fields below are 0 if unit is in predeployment, except time stamp)
            // 5=timestamp of when last uplink mortality status was determined. If mortality hit, this is translated to a unix stamp.
            // 6=timestamp of when last downlink mortality status was determined. If mortality hit, this is translated to a unix stamp. For texting this value should be greater than or equal to 5.
            // 7=time of when last fix was taken fix was taken
            // 8=timestamp of coordinates (and any other gps data) for the fix last taken. For example, if the last fix is taken at 15, but the unit couldn't send and is in predeployment, 15 will be sent as Unix time instead of 2.
            // 9=0 2d fix and 1 3d fix  which fix type
            // 10=42.1173182678223    lat
            // 11=-83.72881317138672    lon

		    string imei = fields[2];
		    // An empty IMEI skips the check and the record is imported anyway. A non-numeric IMEI,
		    // or one missing from iridiumImeis, drops the whole record before any row is added.
		    if (imei.Length > 0)
		    {
			    Int64 i64;
			    if (!Int64.TryParse(imei, NumberStyles.Any, CultureInfo.InvariantCulture, out i64) || iridiumImeis.IndexOf(i64) < 0)
			    {
				    Console.WriteLine("Unexpected Iridium IMEI {0}.", imei);
				    return;
			    }
		    }


		    // Parse failures are swallowed on purpose, so an unparsable receive time acts like a
		    // missing one: it stays 0 and the receive row below is skipped.
		    UInt32		receiveUnixTime = 0;
		    if (fields[1].Length > 0)
		    {
			    try 
			    {
				    receiveUnixTime = UInt32.Parse(fields[1], CultureInfo.InvariantCulture);
			    }
			    catch
			    {
			    }
		    }


		    if (receiveUnixTime > 0)
		    {
			    // The receive time is passed as both row times, so the row marks a single instant.
			    ReportRowDetailed row = new ReportRowDetailed(receiveUnixTime, receiveUnixTime);
                messageRows.Add(row);
			    row.SetField(imei,                                           DataColumn.IridiumImei);
			    row.SetField(DataFormat.FormatTimeString(receiveUnixTime),   DataColumn.ReceiveTime);
			    row.SetField("Hit",                                          DataColumn.SatelliteUplink);
			    row.SetField("1",                                            DataColumn.HitCount);
			    // A transmission time of exactly "0" means the unit is in predeployment, so the
			    // flag is inverted here: "0" gives Yes and any other text gives No.
			    row.SetField(DataFormat.FormatYesNoFlag(fields[4] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

                // A leading '#' is stripped from the error text. An error field of only '#'
                // characters becomes an empty string.
                row.SetField(fields[18].TrimStart('#'),                     DataColumn.Error);
		    }


		    // The fix timestamp (field 8) controls whether a GPS row exists. The fix-taken time
		    // (field 7) is read only when field 8 is non-empty; otherwise it stays 0 and becomes
		    // the row's first time.
		    UInt32		gpsFixTime        = 0;
		    UInt32		gpsStatusUnixTime = 0;
		    if (fields[8].Length > 0)
		    {
			    try 
			    {
				    gpsFixTime = UInt32.Parse(fields[8], CultureInfo.InvariantCulture);
			    }
			    catch
			    {
			    }
			    if (fields[7].Length > 0)
			    {
				    try 
				    {
					    gpsStatusUnixTime = UInt32.Parse(fields[7], CultureInfo.InvariantCulture);
				    }
				    catch
				    {
				    }
			    }
		    }


		    if (gpsFixTime > 0)
		    {
			    // The first argument is the time the fix was taken (field 7) and the second is the
			    // timestamp of the coordinates (field 8). When the unit could not send, these can
			    // differ.
			    ReportRowDetailed row = new ReportRowDetailed(gpsStatusUnixTime, gpsFixTime);
                gpsRows.Add(row);

			    row.SetField(imei,                                           DataColumn.IridiumImei);

                // The receive time is copied only when it parsed, so a GPS row from a record
                // without a receive time has a blank receive column.
                if (receiveUnixTime > 0)
                {
                    row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                }

                row.SetField("1",                                            DataColumn.HitCount);

			    // The 2D/3D detail is shown only when showSystemEvents is set. Otherwise, or when
			    // field 9 is neither "0" nor "1", the attempt is just "Succeeded".
			    if (showSystemEvents && fields[9] == "1")
			    {
				    row.SetField("Succeeded (3D)",                           DataColumn.GpsFixAttempt);
			    }
			    else if (showSystemEvents && fields[9] == "0")
			    {
				    row.SetField("Succeeded (2D)",                           DataColumn.GpsFixAttempt);
			    }
			    else
			    {
				    row.SetField("Succeeded",                                DataColumn.GpsFixAttempt);
			    }
			    row.SetField(DataFormat.FormatTimeString(gpsFixTime),        DataColumn.GpsFixTime);

			    // Latitude and longitude are formatted independently, but UTM needs both. With
			    // only one present, that coordinate is shown and the UTM columns stay unset.
			    if (fields[10].Length != 0)
			    {
				    String        lat    = FormatLatOrLon(fields[10], "N", "S");
				    row.SetField(lat,                                        DataColumn.GpsLatitude);
			    }
			    if (fields[11].Length != 0)
			    {
				    String        lon    = FormatLatOrLon(fields[11], "E", "W");
				    row.SetField(lon,                                        DataColumn.GpsLongitude);
			    }
			    if (fields[10].Length != 0 && fields[11].Length != 0)
			    {
				    String        zone, northing, easting;
				    ConvertLatLonToUtm(fields[10], fields[11], out zone, out northing, out easting);
				    row.SetField(zone,                                       DataColumn.GpsUtmZone);
				    row.SetField(northing,                                   DataColumn.GpsUtmNorthing);
				    row.SetField(easting,                                    DataColumn.GpsUtmEasting);
			    }

			    // Altitude and the fields below are copied without checking whether they are
			    // empty.
			    row.SetField(fields[12],                                     DataColumn.GpsAltitude);

			    row.SetField(DataFormat.FormatYesNoFlag(fields[4] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

                row.SetField(fields[18].TrimStart('#'),                      DataColumn.Error);
		    }

		    // Fields 13 and 14 give the activity start time and its length. Both must parse to
		    // nonzero values or no activity row is made.
		    UInt32 unixTime = 0;
		    if (fields[13].Length > 0)
		    {
			    try 
			    {
				    unixTime = UInt32.Parse(fields[13], CultureInfo.InvariantCulture);
			    }
			    catch
			    {
			    }
		    }


		    if (unixTime > 0)
		    {
			    UInt32      endTime = 0;
			    try 
			    {
				    endTime = UInt32.Parse(fields[14], CultureInfo.InvariantCulture);
			    }
			    catch
			    {
			    }
			    if (endTime > 0)
			    {
				    // The row runs from the start time to start plus duration: a start of 1000
				    // with a field 14 of 300 gives 1000 and 1300.
				    ReportRowDetailed row = new ReportRowDetailed(unixTime, unixTime + endTime);
				    activityRows.Add(row);

				    row.SetField(imei,                                           DataColumn.IridiumImei);

                    if (receiveUnixTime > 0)
                    {
                        row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                    }

                    row.SetField("1",                                            DataColumn.HitCount);
				    // The activity count in field 15 is copied as is, with no numeric check.
				    row.SetField(fields[15],                                     DataColumn.ActivityCount);

				    row.SetField(DataFormat.FormatYesNoFlag(fields[4] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

				    row.SetField(fields[18].TrimStart('#'),                      DataColumn.Error);
			    }
		    }


		    // The shared unixTime variable is reset before each section, so a value left over from
		    // the activity section cannot leak into the temperature row.
		    unixTime = 0;
		    if (fields[16].Length > 0)
		    {
			    try 
			    {
				    unixTime = UInt32.Parse(fields[16], CultureInfo.InvariantCulture);
			    }
			    catch
			    {
			    }
		    }


		    if (unixTime > 0)
		    {
			    // A temperature row is keyed only on the temperature timestamp in field 16. The
			    // reading in field 17 is copied even when it is empty.
			    ReportRowDetailed row = new ReportRowDetailed(unixTime, unixTime);
			    temperatureRows.Add(row);

			    row.SetField(imei,                                           DataColumn.IridiumImei);

                if (receiveUnixTime > 0)
                {
                    row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                }

                row.SetField("1",                                            DataColumn.HitCount);
			    row.SetField(fields[17],                                     DataColumn.Temperature);

			    row.SetField(DataFormat.FormatYesNoFlag(fields[4] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

			    row.SetField(fields[18].TrimStart('#'),                      DataColumn.Error);
		    }


		    // Field 5 holds the time the last uplink mortality status was found. A nonzero value
		    // produces a message row with Mortality set to Yes.
		    unixTime = 0;
		    if (fields[5].Length > 0)
		    {
			    try 
			    {
				    unixTime = UInt32.Parse(fields[5], CultureInfo.InvariantCulture);
			    }
			    catch
			    {
			    }
		    }


		    if (unixTime > 0)
		    {
			    ReportRowDetailed row = new ReportRowDetailed(unixTime, unixTime);
			    messageRows.Add(row);

			    row.SetField(imei,                                           DataColumn.IridiumImei);

                if (receiveUnixTime > 0)
                {
                    row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                }

                row.SetField("1",                                            DataColumn.HitCount);
			    row.SetField(DataFormat.FormatYesNoFlag("1"),                DataColumn.Mortality);

			    row.SetField(DataFormat.FormatYesNoFlag(fields[4] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

			    row.SetField(fields[18].TrimStart('#'),                      DataColumn.Error);
		    }


		    // Field 6 is handled the same way as field 5, but its row has Mortality set to No.
		    // Both rows are added when both timestamps are present.
		    unixTime = 0;
		    if (fields[6].Length > 0)
		    {
			    try 
			    {
				    unixTime = UInt32.Parse(fields[6], CultureInfo.InvariantCulture);
			    }
			    catch
			    {
			    }
		    }


		    if (unixTime > 0)
		    {
			    ReportRowDetailed row = new ReportRowDetailed(unixTime, unixTime);
			    messageRows.Add(row);

			    row.SetField(imei,                                           DataColumn.IridiumImei);

                if (receiveUnixTime > 0)
                {
                    row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                }

                row.SetField("1",                                            DataColumn.HitCount);
			    row.SetField(DataFormat.FormatYesNoFlag("0"),                DataColumn.Mortality);

			    row.SetField(DataFormat.FormatYesNoFlag(fields[4] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

			    row.SetField(fields[18].TrimStart('#'),                      DataColumn.Error);
		    }
	    }

        /// <summary>
        /// Imports the richer Iridium special record. It makes a receive row that also carries the
        /// temperature, trap trigger, low battery and TPF-timestamp checks, then a GPS row, an
        /// activity row and a temperature row. When the unit is out of predeployment, it also makes
        /// a mortality or command row. The error text is read once up front. The "42 31" command
        /// branch may replace it, and the changed text then appears only on the last row.
        /// </summary>
        private void ImportIridiumSpecialMessageRecord(String[] fields)
        {
            //#        0  = Tag
            //#        1  = reportReceivedDateTime  (Unix Timestamp)
            //#        2  = ImeiNumber
            //#        3  = Always(1)
            //#        4  = Calculated Transmission Time  (Unix Timestamp)
            //#        5  = Temperature Data
            //#        6  = Predeployment Flag
            //#        7  = Mortality Type
            //#        8  = Calculated Activity Time  (Unix Timestamp)
            //#        9  = Calculated GPS Fix Time (Unix Timestamp)
            //#        10  = GPS Fix Time (Unix Timestamp)
            //#        11  = GPS Latitude in Degrees
            //#        12  = GPS Longitude in Degrees
            //#        13  = Calculated Horizontal Error Estimate
            //#        14  = GeoFence Alert Count
            //#        15  = GeoFence Alert List
            //#        16  = Activity Session Duration (Seconds)
            //#        17  = Total Activity Count
            //#        29 = Unit Triggered (User/Preprogrammed) or Min Trap Delay Range Override TPF (Primary Mode) Or Update TPF UI
            //#        30 = Low Battery On
            //#        38 = Error String

            string errStr = fields[38].TrimStart('#');

            // The IMEI check works the same way as in the text record: an empty IMEI passes, and
            // an unknown or non-numeric one drops the whole record.
            string imei = fields[2];
            if (imei.Length > 0)
            {
                long i64;
                if (!Int64.TryParse(imei, NumberStyles.Any, CultureInfo.InvariantCulture, out i64) || iridiumImeis.IndexOf(i64) < 0)
                {
                    Console.WriteLine("Unexpected Iridium IMEI {0}.", imei);

                    return;
                }
            }


            UInt32 receiveUnixTime = 0;
            if (fields[1].Length > 0)
            {
                try
                {
                    receiveUnixTime = UInt32.Parse(fields[1], CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }


            if (receiveUnixTime > 0)
            {
                ReportRowDetailed row = new ReportRowDetailed(receiveUnixTime, receiveUnixTime);
                messageRows.Add(row);
                row.SetField(imei, DataColumn.IridiumImei);
                row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                row.SetField("Hit", DataColumn.SatelliteUplink);
                row.SetField("1", DataColumn.HitCount);
                // As in the text record, field 6 equal to "0" means predeployment and gives Yes.
                // Any other value, including empty, gives No.
                row.SetField(DataFormat.FormatYesNoFlag(fields[6] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

                // The temperature is shown on the receive row only outside predeployment. In
                // predeployment it gets its own temperature row further down instead.
                if (fields[6] != "0")
                {
                    if (fields[5].Length > 0)
                    {
                        row.SetField(fields[5], DataColumn.Temperature);
                    }
                }
                
                // Field 31 set to "1" forces the predeployment flag to Yes, even when field 6 says
                // otherwise.
                if (fields[31] == "1")
                {
                    row.SetField(DataFormat.FormatYesNoFlag("1"), DataColumn.PredeploymentFlag);
                }

                // Only "1" and "0" in field 29 set the triggered flag. Any other value leaves the
                // column unset.
                if (fields[29] == "1")
                {
                    row.SetField(DataFormat.FormatYesNoFlag("1"), DataColumn.TrapTriggeredFlag);

                    UInt32 triggerTime = 0;
                    // The trigger time comes from field 33. If that fails to parse, the
                    // transmission time in field 4 is tried instead. A failed TryParse sets
                    // triggerTime to 0, so the second attempt starts fresh.
                    if (UInt32.TryParse(fields[33], NumberStyles.Any, CultureInfo.InvariantCulture, out triggerTime) || UInt32.TryParse(fields[4], NumberStyles.Any, CultureInfo.InvariantCulture, out triggerTime))
                    {
                        row.SetField(DataFormat.FormatTimeString(triggerTime), DataColumn.TrapTriggerTime);
                    }
                }
                else if (fields[29] == "0")
                {
                    row.SetField(DataFormat.FormatYesNoFlag("0"), DataColumn.TrapTriggeredFlag);
                }

                if (fields[30].Length > 0)
                {
                    row.SetField(DataFormat.FormatYesNoFlag(fields[30]), DataColumn.LowVoltage);
                }

                String tpfTimeString = fields[23];
                UInt32 tpfTime = 0;
                // The TPF timestamp in field 23 is compared only when there is no unit error, the
                // field parses, and tpfProgrammingTime has been set. A mismatch replaces the error
                // column with a message that shows the unit's timestamp. In every other case the
                // unit's error text is used.
                if (errStr.Length == 0 && tpfTimeString.Length > 0 && tpfProgrammingTime > DateTime.MinValue && UInt32.TryParse(tpfTimeString, NumberStyles.Any, CultureInfo.InvariantCulture, out tpfTime))
                {
                    if (UnixTime.ConvertUnixTimeEx(tpfTime) != tpfProgrammingTime)
                    {
                        row.SetField("Active TPF File is Different (Unit Timestamp " + DataFormat.FormatTimeString(tpfTime) + ")", DataColumn.Error);
                    }
                    else
                    {
                        row.SetField(errStr,                        DataColumn.Error);
                    }
                }
                else
                {
                    row.SetField(errStr,                            DataColumn.Error);
                }
            }


            UInt32 gpsFixTime = 0;
            UInt32 gpsStatusUnixTime = 0;
            // The status time (field 9) is read only when the fix time (field 10) is present,
            // matching the text record. A missing field 9 leaves the row's first time at 0.
            if (fields[10].Length > 0)
            {
                try
                {
                    gpsFixTime = UInt32.Parse(fields[10], CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                if (fields[9].Length > 0)
                {
                    try
                    {
                        gpsStatusUnixTime = UInt32.Parse(fields[9], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }
            }


            if (gpsFixTime > 0)
            {
                ReportRowDetailed row = new ReportRowDetailed(gpsStatusUnixTime, gpsFixTime);
                gpsRows.Add(row);

                row.SetField(imei, DataColumn.IridiumImei);

                if (receiveUnixTime > 0)
                {
                    row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                }

                row.SetField("1", DataColumn.HitCount);
                row.SetField("Succeeded", DataColumn.GpsFixAttempt);
                row.SetField(DataFormat.FormatTimeString(gpsFixTime), DataColumn.GpsFixTime);

                if (fields[11].Length != 0)
                {
                    String lat = FormatLatOrLon(fields[11], "N", "S");
                    row.SetField(lat, DataColumn.GpsLatitude);
                }
                if (fields[12].Length != 0)
                {
                    String lon = FormatLatOrLon(fields[12], "E", "W");
                    row.SetField(lon, DataColumn.GpsLongitude);
                }
                if (fields[11].Length != 0 && fields[12].Length != 0)
                {
                    String zone, northing, easting;
                    ConvertLatLonToUtm(fields[11], fields[12], out zone, out northing, out easting);
                    row.SetField(zone, DataColumn.GpsUtmZone);
                    row.SetField(northing, DataColumn.GpsUtmNorthing);
                    row.SetField(easting, DataColumn.GpsUtmEasting);
                }

                // The geofence list in field 15 is copied only when the count in field 14 is
                // non-empty, even if the list itself is empty.
                if (fields[14].Length != 0)
                {
                    row.SetField(fields[14], DataColumn.GpsGeofenceCount);
                    row.SetField(fields[15], DataColumn.GpsGeofenceList);
                }

                if (fields[13].Length != 0)
                {
                    row.SetField(fields[13], DataColumn.GpsHorizontalErrorEstimate);
                }

                // Sets the predeployment flag from field 6, then lets field 31 force it to Yes,
                // the same two-step rule used on the receive row.
                row.SetField(DataFormat.FormatYesNoFlag(fields[6] == "0" ? "1" : "0"), DataColumn.PredeploymentFlag);

                if (fields[31] == "1")
                {
                    row.SetField(DataFormat.FormatYesNoFlag("1"), DataColumn.PredeploymentFlag);
                }

                row.SetField(errStr, DataColumn.Error);
            }

            // gpsStatusUnixTime is reused here to hold the transmission time from field 4. This
            // becomes the base time for the activity, temperature and mortality rows below.
            gpsStatusUnixTime = 0;
            if (fields[4].Length > 0)
            {
                try
                {
                    gpsStatusUnixTime = UInt32.Parse(fields[4], CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }


            // The activity row needs the transmission time, a count and a duration. A duration of
            // 0 or one that fails to parse skips the row even when a count is present.
            if (gpsStatusUnixTime > 0 && fields[17].Length > 0 && fields[16].Length > 0)
            {
                UInt32 unixDuration = 0;
                try
                {
                    unixDuration = UInt32.Parse(fields[16], CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                if (unixDuration > 0)
                {
                    // The duration in field 16 is in seconds and is added to the transmission
                    // time: 5000 plus 120 gives a row from 5000 to 5120.
                    ReportRowDetailed row = new ReportRowDetailed(gpsStatusUnixTime, gpsStatusUnixTime + unixDuration);
                    activityRows.Add(row);

                    row.SetField(imei, DataColumn.IridiumImei);

                    if (receiveUnixTime > 0)
                    {
                        row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                    }

                    row.SetField("1", DataColumn.HitCount);
                    row.SetField(fields[17], DataColumn.ActivityCount);

                    // Here the two predeployment rules are folded into one expression: Yes when
                    // field 6 is "0" or field 31 is "1".
                    row.SetField(DataFormat.FormatYesNoFlag(fields[6] == "0" || fields[31] == "1" ? "1" : "0"), DataColumn.PredeploymentFlag);

                    row.SetField(errStr, DataColumn.Error);
                }
            }


            // A separate temperature row exists only in predeployment (field 6 is "0"). That is
            // why its predeployment flag is fixed to Yes.
            if (gpsStatusUnixTime > 0 && fields[6] == "0" && fields[5].Length > 0)
            {
                ReportRowDetailed row = new ReportRowDetailed(gpsStatusUnixTime, gpsStatusUnixTime);
                temperatureRows.Add(row);

                row.SetField(imei, DataColumn.IridiumImei);

                if (receiveUnixTime > 0)
                {
                    row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                }

                row.SetField("1", DataColumn.HitCount);
                row.SetField(fields[5], DataColumn.Temperature);

                row.SetField(DataFormat.FormatYesNoFlag("1"), DataColumn.PredeploymentFlag);

                row.SetField(errStr, DataColumn.Error);
            }


            // The mortality/command row is made only when field 6 is exactly "1", and only for
            // mortality types "0", "1" and "5". Other types add no row.
            if (gpsStatusUnixTime > 0 && fields[6] == "1")
            {
                if (fields[7] == "0" || fields[7] == "1" || fields[7] == "5")
                {
                    ReportRowDetailed row = new ReportRowDetailed(gpsStatusUnixTime, gpsStatusUnixTime);
                    messageRows.Add(row);

                    row.SetField(imei, DataColumn.IridiumImei);

                    if (receiveUnixTime > 0)
                    {
                        row.SetField(DataFormat.FormatTimeString(receiveUnixTime), DataColumn.ReceiveTime);
                    }

                    row.SetField("1", DataColumn.HitCount);
                    switch (fields[7])
                    {
                        // Type "0" marks mortality as Yes and type "1" marks it as No, the reverse
                        // of how the text suggests.
                        case "0":
                            row.SetField(DataFormat.FormatYesNoFlag("1"), DataColumn.Mortality);
                            break;
                        case "1":
                            row.SetField(DataFormat.FormatYesNoFlag("0"), DataColumn.Mortality);
                            break;
                        case "5":
                            // Fields 26 and 27 are each padded to two hex digits and placed before
                            // field 25 with spaces between them. Each byte then takes three
                            // characters, so byte k starts at character 3k.
                            if (fields[25].Length > 0 && fields[26].Length > 0 && fields[27].Length > 0)
                            {
                                String hexBytes = fields[26].PadLeft(2, '0') + " " + fields[27].PadLeft(2, '0') + " " + fields[25];
                                // Byte 11 starts at character 33, so Substring(33, 5) reads bytes
                                // 11 and 12. A length of 38 is the least that makes this substring
                                // valid. Without a match, or when the check fails, hexBytes is
                                // stored with no label.
                                if (hexBytes.StartsWith("00 00", StringComparison.Ordinal) && hexBytes.Length >= 38)
                                {
                                    switch (hexBytes.Substring(33, 5))
                                    {
                                        case "53 30":
                                            {
                                                hexBytes = "Primary " + hexBytes;
                                                break;
                                            }
                                        case "53 31":
                                            {
                                                hexBytes = "Auxiliary 1 " + hexBytes;
                                                break;
                                            }
                                        case "53 32":
                                            {
                                                hexBytes = "Auxiliary 2 " + hexBytes;
                                                break;
                                            }
                                        case "53 33":
                                            {
                                                hexBytes = "Auxiliary 3 " + hexBytes;
                                                break;
                                            }
                                        case "44 00":
                                            {
                                                hexBytes = "Trigger Release " + hexBytes;
                                                break;
                                            }
                                        case "42 31":
                                            {
                                                String timestamp = "";
                                                // The loop reads bytes 14 through 21 (characters 42,
                                                // 45 up to 63). Length 65 is the least that covers
                                                // the last pair.
                                                if (hexBytes.Length >= 65)
                                                {
                                                    StringBuilder sb = new StringBuilder(8);
                                                    Byte b;
                                                    Boolean success = true;
                                                    // Each two-digit hex pair becomes one character with
                                                    // that code. The eight characters must then form a
                                                    // hex number themselves, which is parsed as a Unix
                                                    // time.
                                                    for (Int32 index = 42; index < 65; index += 3)
                                                    {
                                                        if (!Byte.TryParse(hexBytes.Substring(index, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                                                        {
                                                            success = false;
                                                            break;
                                                        }
                                                        // A zero byte or a pair that does not parse ends the
                                                        // loop with success false, so no timestamp is added
                                                        // and only the "Update TPF " label is prefixed.
                                                        if (b == 0)
                                                        {
                                                            success = false;
                                                            break;
                                                        }
                                                        sb.Append((Char)b);
                                                    }

                                                    UInt32 tpfTime = 0;
                                                    if (success && UInt32.TryParse(sb.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out tpfTime))
                                                    {
                                                        timestamp = DataFormat.FormatTimeString(tpfTime) + " ";
                                                        // The TPF mismatch replaces errStr only when the
                                                        // unit reported no error. Because errStr is shared,
                                                        // the new text is what this row's error column
                                                        // shows.
                                                        if (tpfTime > 0 && tpfProgrammingTime > DateTime.MinValue && UnixTime.ConvertUnixTimeEx(tpfTime) != tpfProgrammingTime && errStr.Length == 0)
                                                        {
                                                            errStr = "Active TPF File is different";
                                                        }
                                                    }
                                                }

                                                hexBytes = "Update TPF " + timestamp + hexBytes;
                                                break;
                                            }
                                    }
                                }

                                row.SetField(hexBytes, DataColumn.IridiumCommand);
                            }
                            break;
                    }

                    // This row is written only when field 6 is "1", which means the unit is not in
                    // predeployment, so the flag is fixed to No.
                    row.SetField(DataFormat.FormatYesNoFlag("0"), DataColumn.PredeploymentFlag);

                    row.SetField(errStr, DataColumn.Error);
                }
            }
        }

        /// <summary>
        /// Imports a record that has no specific decoder. If the transmitter check passes, it
        /// always adds a message row with the uplink hit, the receive information and any error
        /// text. It then checks the payload in field 9. On a bad kind flag or a bad hex byte it
        /// prints a message and returns, and the row already added stays in messageRows.
        /// </summary>
        private void	ImportUnhandledMessageRecord(String[] fields)
        {
            String msgValue;
            if (!MessageIsFromExpectedTransmitter(fields, out msgValue))
            {
                return;
            }

            UInt32 unixTime = 0;
            // A "?" time, or one that fails to parse, leaves the time at 0. The row is still
            // added, with 0 as both times.
            if (fields[1] != "?")
            {
                try
                {
                    unixTime = UInt32.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            ReportRowDetailed row = new ReportRowDetailed(unixTime, unixTime);
            messageRows.Add(row);

            row.SetField("Hit",                               DataColumn.SatelliteUplink);
            // msgValue comes from the transmitter check and is passed on to fill the shared
            // receive columns.
            ImportMessageReceiveInfo(fields, row, msgValue);
            if (fields[12].Length > 0)
            {
                row.SetField(fields[12].TrimStart('#'),      DataColumn.Error);
            }

            if (fields[9].Length > 0)
            {
                // Field 8 marks the payload kind: "1" is a binary message that could not be
                // converted, and anything other than "0" or "1" is invalid. These checks run only
                // when field 9 has a payload.
                if (fields[8] != "0" && fields[8] != "1")
                {
                    Console.WriteLine("Invalid unhandledMessageRecord.");
                    return;
                }
                else if (fields[8] == "1")
                {
                    Console.WriteLine("TDC encountered a binary message that it couldn't convert.");
                    return;
                }
            }

            if (fields[9].Length > 0)
            {
                // Field 9 is read as space-separated hex bytes. The first token that does not
                // parse as a byte stops the loop with a message.
                String[]      strBytes = fields[9].Split(' ');
                Byte[]        byteBytes = new Byte[strBytes.Length];
                for (Int32 index = 0; index < strBytes.Length; index++)
                {
                    if (!Byte.TryParse(strBytes[index], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out byteBytes[index]))
                    {
                        Console.WriteLine("Invalid text message.");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Imports an unpacked message record into one message row. Each column is set only when
        /// its field is non-empty, so blank fields leave that column unset and do not write an
        /// empty value. Position and trigger time are filled only when the trap-triggered field is
        /// present.
        /// </summary>
        private void	ImportUnpackedMessageRecord(String[] fields)
        {
            String msgValue;
            if (!MessageIsFromExpectedTransmitter(fields, out msgValue))
            {
                return;
            }

            UInt32 unixTime = 0;
            if (fields[1] != "?")
            {
                try 
                {
                    unixTime = UInt32.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            ReportRowDetailed row = new ReportRowDetailed(unixTime, unixTime);
            messageRows.Add(row);

            row.SetField("Hit",                               DataColumn.SatelliteUplink);
            ImportMessageReceiveInfo(fields, row, msgValue);
            if (fields[8].Length > 0)
            {
                // The one signal strength value fills both the Argos and the generic uplink signal
                // columns.
                row.SetField(fields[8],                      DataColumn.ArgosSignalStrength);
                row.SetField(fields[8],                      DataColumn.UplinkSignalStrength);
            }
            if (fields[11].Length > 0)
            {
                row.SetField(fields[11].Length > 0 ?
                             DataFormat.FormatYesNoFlag(fields[11]) : "",DataColumn.LowVoltage);
            }
            if (fields[12].Length > 0)
            {
                row.SetField(fields[12].Length > 0 ?
                             DataFormat.FormatYesNoFlag(fields[12]) : "",DataColumn.Mortality);
            }
            if (fields[13].Length > 0)
            {
                row.SetField(fields[13].Length > 0 ?
                             DataFormat.FormatYesNoFlag(fields[13]) : "",DataColumn.SaltwaterFailsafe);
            }
            if (fields[16].Length > 0)
            {
                row.SetField(fields[16],                      DataColumn.DigitalInput1);
            }
            if (fields[17].Length > 0)
            {
                row.SetField(fields[17],                      DataColumn.DigitalInput2);
            }
            if (fields[18].Length > 0)
            {
                row.SetField(fields[18],                      DataColumn.DigitalInput3);
            }
            if (fields[19].Length > 0)
            {
                row.SetField(fields[19],                      DataColumn.DigitalInput4);
            }
            if (fields[20].Length > 0)
            {
                row.SetField(fields[20].Length > 0 ?
                             DataFormat.FormatYesNoFlag(fields[20]) : "",DataColumn.MotionDetected);
            }
            if (fields[21].Length > 0)
            {
                row.SetField(fields[21].Length > 0 ?
                             DataFormat.FormatYesNoFlag(fields[21]) : "",DataColumn.SensorDataOldFlag);
            }
            if (fields[22].Length > 0)
            {
                row.SetField(fields[22].Length > 0 ?
                             DataFormat.FormatYesNoFlag(fields[22]) : "",DataColumn.TrapTriggeredFlag);

                // A position is read only when field 69 and both coordinates are present. A
                // latitude of -89.0 or below, or one that does not parse, is rejected, and the GPS
                // columns stay unset.
                if (fields[69].Length > 0 && fields[33].Length > 0 && fields[34].Length > 0)
                {
                    Double dLat;
                    if (Double.TryParse(fields[33], NumberStyles.Any, CultureInfo.InvariantCulture, out dLat) && dLat > -89.0)
                    {
                        row.SetField("Succeeded", DataColumn.GpsFixAttempt);
                        String lat = FormatLatOrLon(fields[33], "N", "S");
                        row.SetField(lat,         DataColumn.GpsLatitude);
                        String lon = FormatLatOrLon(fields[34], "E", "W");
                        row.SetField(lon,         DataColumn.GpsLongitude);

                        String zone, northing, easting;
                        ConvertLatLonToUtm(fields[33], fields[34], out zone, out northing, out easting);
                        row.SetField(zone,        DataColumn.GpsUtmZone);
                        row.SetField(northing,    DataColumn.GpsUtmNorthing);
                        row.SetField(easting,     DataColumn.GpsUtmEasting);
                    }
                }

                // The trigger time is the receive time minus field 69: a receive time of 5000 and
                // a field 69 of 1200 give 3800. It is set only when the trap flag is exactly "1"
                // and the result would be positive.
                if (fields[22] == "1" && fields[69].Length > 0)
                {
                    UInt32 ux1 = 0;
                    UInt32 ux2 = 0;
                    if (UInt32.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out ux1) && UInt32.TryParse(fields[69], NumberStyles.Any, CultureInfo.InvariantCulture, out ux2) && ux1 > ux2)
                    {
                        row.SetField(DataFormat.FormatTimeString(ux1 - ux2), DataColumn.TrapTriggerTime);
                    }
                }
            }
            if (fields[25].Length > 0)
            {
                row.SetField(fields[25],                      DataColumn.SensorData);
            }
            if (fields[60].Length > 0)
            {
                // Multi-value fields use '|' as a separator. It is swapped for a space for
                // display, and the values themselves are not parsed.
                row.SetField(fields[60].Replace('|', ' '),    DataColumn.Temperature);
            }
            if (fields[61].Length > 0)
            {
                row.SetField(fields[61].Replace('|', ' '),    DataColumn.TransmissionCount);
            }
            if (fields[62].Length > 0)
            {
                row.SetField(fields[62].Replace('|', ' '),    DataColumn.BatteryVoltageT1);
            }
            if (fields[63].Length > 0)
            {
                row.SetField(fields[63].Replace('|', ' '),    DataColumn.BatteryVoltageT2);
            }
            if (fields[64].Length > 0)
            {
                row.SetField(fields[64].Replace('|', ' '),    DataColumn.BatteryVoltageT3);
            }
            if (fields[65].Length > 0)
            {
                row.SetField(fields[65].Replace('|', ' '),    DataColumn.TransmissionEfficiencyIndicator);
            }
            if (fields[66].Length > 0)
            {
                row.SetField(fields[66].Replace('|', ' '),    DataColumn.LungeDetectionMean);
            }
            if (fields[67].Length > 0)
            {
                row.SetField(fields[67].Replace('|', ' '),    DataColumn.LungeDetectionStdev);
            }
            if (fields[71].Length > 0)
            {
                row.SetField(fields[71].Replace('|', ' '),    DataColumn.IridiumDiagnosticDiveData);
            }
            if (fields[112].Length > 0)
            {
                String        predeploymentFlag = DataFormat.FormatYesNoFlag(fields[112]);
                row.SetField(predeploymentFlag,               DataColumn.PredeploymentFlag);
            }
            // The error column is always set from field 113, even when it is empty, unlike the
            // optional columns above.
            row.SetField(fields[113].TrimStart('#'),          DataColumn.Error);
        }

        /// <summary>
        /// Imports a QFP record that could not be turned into a location. It adds a GPS row marked
        /// Failed, carrying the satellite bitmap and count, the schedule set, the predeployment
        /// flag and an error. The error has a default text when the unit reports none.
        /// </summary>
        private void	ImportQfpUnprocessedMessageRecord(String[] fields)
        {
            String msgValue;
            if (!MessageIsFromExpectedTransmitter(fields, out msgValue))
            {
                return;
            }

            UInt32 unixTime = 0;
            if (fields[10].Length > 0)
            {
                // A fix time that is missing or fails to parse leaves 0. The row's second time is
                // always 0, because no fix was resolved.
                UInt32.TryParse(fields[10], NumberStyles.Any, CultureInfo.InvariantCulture, out unixTime);
            }

            ReportRowDetailed row = new ReportRowDetailed(unixTime, 0);
            gpsRows.Add(row);

            ImportMessageReceiveInfo(fields, row, msgValue);
            row.SetField("Failed",                                DataColumn.GpsFixAttempt);
            // The list of satellite IDs in field 13 is turned into a bitmap first. The count is
            // then taken from the stored bitmap column, so the two stay consistent.
            row.SetField(DataFormat.ConvertSatelliteIdListToBitmap(fields[13]), DataColumn.GpsSatBitmap);
            row.SetField(DataFormat.CountSatellitesInBitmap(row.GetField(DataColumn.GpsSatBitmap)).ToString(), DataColumn.GpsSatCount);

            row.SetField(DataFormat.FormatIridiumScheduleSet(fields[9], geofenceEnabledFlag), DataColumn.ScheduleSet);

            if (fields[16].Length > 0)
            {
                String predeploymentFlag = DataFormat.FormatYesNoFlag(fields[16]);
                row.SetField(predeploymentFlag,                   DataColumn.PredeploymentFlag);
            }
            // Recomputes the count from the same bitmap column. The value equals the one set above
            // unless something in between changed the bitmap column.
            row.SetField(DataFormat.CountSatellitesInBitmap(row.GetField(DataColumn.GpsSatBitmap)).ToString(), DataColumn.GpsSatCount);

            String errStr = fields[17].TrimStart('#');
            if (errStr.Length == 0)
            {
                errStr        = "Unable to convert QFP location";
            }
            row.SetField(errStr,                                  DataColumn.Error);
        }

        /// <summary>
        /// Imports a QFP record that has been processed into a GPS row with position, dilution,
        /// satellite, geofence and schedule columns. A resolution status of "0" in field 11 drops
        /// the record, and this happens before the transmitter check, so such records never print a
        /// transmitter warning.
        /// </summary>
        private void	ImportQfpProcessedMessageRecord(String[] fields)
        {
            if (fields[11] == "0")
            {
                return;
            }

            String msgValue;
            if (!MessageIsFromExpectedTransmitter(fields, out msgValue))
            {
                return;
            }

            UInt32 stopTime = 0;
            UInt32 fixTime = 0;
            if (fields[9].Length > 0)
            {
                UInt32.TryParse(fields[9], NumberStyles.Any, CultureInfo.InvariantCulture, out stopTime);
            }
            if (fields[10].Length > 0)
            {
                UInt32.TryParse(fields[10], NumberStyles.Any, CultureInfo.InvariantCulture, out fixTime);
            }

            // Row times are the stop time (field 9) and the fix time (field 10). Either one is 0
            // when missing or unparsable.
            ReportRowDetailed row = new ReportRowDetailed(stopTime, fixTime);
            gpsRows.Add(row);

            ImportMessageReceiveInfo(fields, row, msgValue);

            // Status "3" is resolved and "2" is resolved but uncertain. Any other nonzero value,
            // including text, is labelled unresolved.
            if (fields[11] == "3")
            {
                row.SetField("Resolved QFP",                      DataColumn.GpsFixAttempt);
            }
            else if (fields[11] == "2")
            {
                row.SetField("Resolved QFP (Uncertain)",          DataColumn.GpsFixAttempt);
            }
            else
            {
                row.SetField("Unresolved QFP",                    DataColumn.GpsFixAttempt);
            }

            // The fix time is formatted even when it is 0, so a missing fix time still fills the
            // column with whatever FormatTimeString returns for 0.
            row.SetField(DataFormat.FormatTimeString(fixTime),    DataColumn.GpsFixTime);

            if (fields[12].Length != 0)
            {
                String        lat    = FormatLatOrLon(fields[12], "N", "S");
                row.SetField(lat,                                 DataColumn.GpsLatitude);
            }
            if (fields[13].Length != 0)
            {
                String        lon    = FormatLatOrLon(fields[13], "E", "W");
                row.SetField(lon,                                 DataColumn.GpsLongitude);
            }
            if (fields[12].Length != 0 && fields[13].Length != 0)
            {
                String        zone, northing, easting;
                ConvertLatLonToUtm(fields[12], fields[13], out zone, out northing, out easting);
                row.SetField(zone,                                DataColumn.GpsUtmZone);
                row.SetField(northing,                            DataColumn.GpsUtmNorthing);
                row.SetField(easting,                             DataColumn.GpsUtmEasting);
            }

            row.SetField(fields[14],                              DataColumn.GpsAltitude);
            row.SetField(fields[15],                              DataColumn.GpsPosDilution);
            row.SetField(fields[16],                              DataColumn.GpsHorizontalDilution);
            row.SetField(fields[17],                              DataColumn.GpsSatBitmap);
            // Unlike the unprocessed record, field 17 is already a bitmap, so it is stored
            // directly and counted without conversion.
            row.SetField(DataFormat.CountSatellitesInBitmap(fields[17]).ToString(), DataColumn.GpsSatCount);

            row.SetField(fields[31],                              DataColumn.GpsGeofenceCount);
            row.SetField(fields[32],                              DataColumn.GpsGeofenceList);

            row.SetField(DataFormat.FormatIridiumScheduleSet(fields[8], geofenceEnabledFlag), DataColumn.ScheduleSet);

            if (fields[33].Length > 0)
            {
                String predeploymentFlag = DataFormat.FormatYesNoFlag(fields[33]);
                row.SetField(predeploymentFlag,                   DataColumn.PredeploymentFlag);
            }
            row.SetField(fields[34].TrimStart('#'),               DataColumn.Error);
        }
    }
}
