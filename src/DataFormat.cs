using System;
using System.Globalization;
using System.Linq;
using Zennetia.Tdc.Reports;
using Zennetia.Utils;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Turns the values of decoded records into report text: times, flags, coordinates, UTM
    /// positions, satellite bitmaps, schedule sets and Globalstar ESNs; and knows the record types
    /// the engine writes with the definition line of each.
    /// </summary>
    public static class DataFormat
    {
        /// <summary>
        /// The kinds of timed event a timedEventRecord holds.
        /// </summary>
        public enum TimedEventTypes
        {
            None,
            TrapTriggerTime,
            ReleaseTime
        }

        /// <summary>
        /// The message record types, in the order of RecordDefinitions.
        /// </summary>
        public static readonly string[] RecordTypes =
        {
            "gpsRecord", "gpsRecentRecord", "temperatureRecord", "temperatureRecentRecord", "activityRecord", "activityRecentRecord",
            "statisticalUnderwaterRecord", "statisticalUnderwaterRecentRecord", "diveUnderwaterRecord", "diveUnderwaterRecentRecord",
            "remoteAnalogRecentRecord", "proximityRecord", "timedEventRecord", "unpackedMessageRecord", "qfpMessageRecord",
            "qfpProcessedMessageRecord", "unhandledMessageRecord"
        };

        private const string MessagePrefix = "receiveTime,argosId,,satellite,hitCount,esn,imei,";

        /// <summary>
        /// A "#type,field,..." line for each record type: the names of its fields.
        /// </summary>
        public static readonly string[] RecordDefinitions =
        {
            "#gpsRecord," + MessagePrefix + "scheduleSet,startTime,fixStatus,duration,fixTime,latitude,longitude,altitude,speed,heading,horizontalError,geofenceCount,geofenceList,predeployment,error",
            "#gpsRecentRecord," + MessagePrefix + "scheduleSet,startTime,fixStatus,duration,fixTime,latitude,longitude,altitude,speed,heading,horizontalError,geofenceCount,geofenceList,predeployment,error",
            "#temperatureRecord," + MessagePrefix + "scheduleSet,time,temperature,predeployment,error",
            "#temperatureRecentRecord," + MessagePrefix + "scheduleSet,time,temperature,predeployment,error",
            "#activityRecord," + MessagePrefix + "scheduleSet,startTime,duration,count,predeployment,error",
            "#activityRecentRecord," + MessagePrefix + "scheduleSet,startTime,duration,count,predeployment,error",
            "#statisticalUnderwaterRecord," + MessagePrefix + "scheduleSet,startTime,duration,percentage,dives,averageDuration,durationDeviation,maximumDuration,durationCounts,layerPercentages,layerCounts,maximumDepth,predeployment,error",
            "#statisticalUnderwaterRecentRecord," + MessagePrefix + "scheduleSet,startTime,duration,percentage,dives,averageDuration,durationDeviation,maximumDuration,durationCounts,layerPercentages,layerCounts,maximumDepth,predeployment,error",
            "#diveUnderwaterRecord," + MessagePrefix + "resetTime,startTime,diveNumber,duration,depth,profile,profileInterval,lunges,predeployment,error",
            "#diveUnderwaterRecentRecord," + MessagePrefix + "startTime,diveNumber,duration,depth,profile,profileInterval,lunges,predeployment,error",
            "#remoteAnalogRecentRecord," + MessagePrefix + "startTime,duration,values,predeployment,error",
            "#proximityRecord," + MessagePrefix + "scheduleSet,startTime,duration,unitCount,unitBitmap,,predeployment,error",
            "#timedEventRecord," + MessagePrefix + "time,eventType,predeployment,error",
            "#unpackedMessageRecord," + MessagePrefix + "signal",
            "#qfpMessageRecord," + MessagePrefix + ",scheduleSet,startTime,,,satelliteIds,,,predeployment,error",
            "#qfpProcessedMessageRecord," + MessagePrefix + "scheduleSet,startTime,fixTime,fixStatus,latitude,longitude,altitude,pdop,hdop,satelliteBitmap",
            "#unhandledMessageRecord," + MessagePrefix + "binary,bytes,,,error"
        };

        /// <summary>
        /// A Unix time as "yyyy.MM.dd HH:mm:ss" (UTC); "" for 0.
        /// </summary>
        public static string FormatTimeString(uint unixTime)
        {
            return unixTime == 0 ? string.Empty : UnixTime.ConvertUnixTimeEx(unixTime).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time value read by its date type: a date and time (DateTime, Absolute), a time of day
        /// (seconds since midnight, "HH:mm:ss"), or a time in the week (seconds since Sunday 00:00,
        /// "ddd HH:mm:ss").
        /// </summary>
        public static string FormatTimeString(uint time, DateType dateType)
        {
            switch (dateType)
            {
                case DateType.TimeOfDay:
                    return TimeSpan.FromSeconds(time).ToString(time >= 86400 ? @"d\.hh\:mm\:ss" : @"hh\:mm\:ss", CultureInfo.InvariantCulture);
                case DateType.DayOfWeek:
                    return new DateTime(2017, 1, 1).AddSeconds(time % (7 * 86400)).ToString("ddd HH:mm:ss", CultureInfo.InvariantCulture);
                default:
                    return FormatTimeString(time);
            }
        }

        /// <summary>
        /// The same for a time written as text; text that is no number comes back as it is.
        /// </summary>
        public static string FormatTimeString(string time, DateType dateType)
        {
            uint value;
            return uint.TryParse(time, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? FormatTimeString(value, dateType) : time;
        }

        /// <summary>
        /// The date type a resolution-and-range line gives its times: "absolute", "timeOfDay" or
        /// "dayOfWeek" in its hint field; without a hint a resolution of a day or more means a day
        /// of the week, a smaller one a date and time.
        /// </summary>
        public static DateType ResolutionAndRangeToDateType(string hint, string resolution)
        {
            switch (hint)
            {
                case "absolute":
                    return DateType.Absolute;
                case "timeOfDay":
                    return DateType.TimeOfDay;
                case "dayOfWeek":
                    return DateType.DayOfWeek;
            }
            uint value;
            return uint.TryParse(resolution, NumberStyles.None, CultureInfo.InvariantCulture, out value) && value >= 86400 ? DateType.DayOfWeek : DateType.DateTime;
        }

        /// <summary>
        /// Whether a "#type,field,..." line is the definition of a known record type.
        /// </summary>
        public static bool ProcessRecordDefinition(string definition)
        {
            return RecordDefinitions.Contains(definition.Trim());
        }

        /// <summary>
        /// "1" gives "Yes", "0" gives "No"; anything else comes back as it is.
        /// </summary>
        public static string FormatYesNoFlag(string flag)
        {
            return flag == "1" ? "Yes" : flag == "0" ? "No" : flag;
        }

        /// <summary>
        /// A signed decimal coordinate as the report shows it: signed, or without sign and with the
        /// positive or negative direction letter. Text that is no number comes back as it is when
        /// keepUnreadable is set, else as "".
        /// </summary>
        public static string FormatLatOrLon(string coordinate, string positiveSuffix, string negativeSuffix, GpsDirectionFormat format, bool keepUnreadable)
        {
            double value;
            if (!double.TryParse(coordinate, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return keepUnreadable ? coordinate : string.Empty;
            }
            if (format == GpsDirectionFormat.Signed)
            {
                return coordinate.Trim();
            }
            return coordinate.Trim().TrimStart('-', '+') + (value < 0 ? negativeSuffix : positiveSuffix);
        }

        /// <summary>
        /// The UTM zone, northing and easting of a decimal latitude and longitude on the datum;
        /// empty when either is no number. With emptyWhenOutOfRange, positions past the poles'
        /// UTM limits (84 N, 80 S) are left empty too.
        /// </summary>
        public static void ConvertLatLonToUtm(string latitude, string longitude, bool emptyWhenOutOfRange, GpsDatumClass.DatumTypes datumType,
            out string utmZone, out string utmNorthing, out string utmEasting)
        {
            utmZone = utmNorthing = utmEasting = string.Empty;
            double lat, lon;
            if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out lat) ||
                !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out lon) ||
                (emptyWhenOutOfRange && (lat > 84 || lat < -80)))
            {
                return;
            }
            int northing, easting;
            LatLonToUTMConverter.LLtoUTM(datumType, lat, lon, out northing, out easting, out utmZone);
            utmNorthing = northing.ToString(CultureInfo.InvariantCulture);
            utmEasting = easting.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A list of satellite IDs 1 to 32, separated by spaces, as a bitmap of 8 hex digits with
        /// bit ID-1 set for each; "" for an empty list. IDs out of range are left out.
        /// </summary>
        public static string ConvertSatelliteIdListToBitmap(string satelliteIds)
        {
            uint bitmap = 0;
            foreach (string id in satelliteIds.Split(new[] { ' ', '|', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int number;
                if (int.TryParse(id, NumberStyles.None, CultureInfo.InvariantCulture, out number) && number >= 1 && number <= 32)
                {
                    bitmap |= 1u << (number - 1);
                }
            }
            return satelliteIds.Trim().Length == 0 ? string.Empty : bitmap.ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The number of satellites a hex bitmap marks; 0 for one that is empty or unreadable.
        /// </summary>
        public static int CountSatellitesInBitmap(string bitmap)
        {
            uint value;
            if (!uint.TryParse(bitmap, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return 0;
            }
            int count = 0;
            for (; value != 0; value &= value - 1)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// The schedule set a record was taken under: 0 is "Primary"; with geofences the others
        /// are "Geofence n", without them "Secondary". Other text comes back as it is.
        /// </summary>
        public static string FormatIridiumScheduleSet(string scheduleSet, bool geofenceEnabled)
        {
            int set;
            if (!int.TryParse(scheduleSet, NumberStyles.None, CultureInfo.InvariantCulture, out set))
            {
                return scheduleSet;
            }
            if (set == 0)
            {
                return "Primary";
            }
            return geofenceEnabled ? "Geofence " + set.ToString(CultureInfo.InvariantCulture) : "Secondary";
        }

        /// <summary>
        /// The text with spaces added until, in the message box font, it is as wide as the
        /// reference: after it, or before it when padLeft is set. Lines of a message box then line
        /// up. Both are measured with a mark after them, so trailing spaces count also where
        /// MeasureText leaves them out (Mono).
        /// </summary>
        public static string AlignStringForMessageBox(string reference, string text, bool padLeft)
        {
            System.Drawing.Font font = System.Drawing.SystemFonts.MessageBoxFont;
            int width = System.Windows.Forms.TextRenderer.MeasureText(reference + "|", font).Width;
            while (System.Windows.Forms.TextRenderer.MeasureText(text + "|", font).Width < width)
            {
                text = padLeft ? " " + text : text + " ";
            }
            return text;
        }

        /// <summary>
        /// Whether a unit with the resolution and range sends QFP data (satellite pseudoranges to
        /// be resolved into positions): it has a "resolutionRecord,qfpMessageRecord" line.
        /// </summary>
        public static bool TransmitsQfpData(string resolutionAndRange)
        {
            return resolutionAndRange.Split('\n').Any(line => (line.Trim() + ",").StartsWith("resolutionRecord,qfpMessageRecord,", StringComparison.Ordinal));
        }

        /// <summary>
        /// Bytes as two upper-case hex digits each, one space between: "0A 1B 2C".
        /// </summary>
        public static string FormatArrayHex(byte[] bytes)
        {
            return string.Join(" ", bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// A transmitter's on period, UTC ticks, as "2024.01.02 10:00 to 2024.01.02 10:30 UTC", or
        /// "on until 2024.01.02 10:30 UTC" once it has started.
        /// </summary>
        public static string FormatTransmitterOnTimes(long now, long startOnTime, long endOnTime)
        {
            const string format = "yyyy.MM.dd HH:mm";
            string end = new DateTime(endOnTime).ToString(format, CultureInfo.InvariantCulture) + " UTC";
            return startOnTime <= now ? "on until " + end : new DateTime(startOnTime).ToString(format, CultureInfo.InvariantCulture) + " to " + end;
        }

        /// <summary>
        /// A Globalstar ESN as "m-nnnnnnn": the manufacturer code (the top 9 bits) and the serial
        /// number (the low 23 bits).
        /// </summary>
        public static string FormatGlobalstarEsn(uint esn)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1:D7}", esn >> 23, esn & 0x7FFFFF);
        }

        /// <summary>
        /// The ESN of its "m-nnnnnnn" text. ArgumentException when the text is not of that form
        /// or a part is out of range.
        /// </summary>
        public static uint ParseEsn(string esn)
        {
            string[] parts = (esn ?? string.Empty).Trim().Split('-');
            uint manufacturer, serial;
            if (parts.Length != 2 || !uint.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out manufacturer) ||
                !uint.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out serial) || manufacturer > 0x1FF || serial > 0x7FFFFF)
            {
                throw new ArgumentException("\"" + esn + "\" is not a Globalstar ESN (m-nnnnnnn).", "esn");
            }
            return (manufacturer << 23) | serial;
        }
    }
}
