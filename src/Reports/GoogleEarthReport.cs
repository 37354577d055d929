/*
 * Turns report rows into a Google Earth KML file. Each public entry point picks a title, the
 * detail columns for each placemark's description, and the latitude/longitude column pairs in
 * order of preference, then hands them to WriteKml. WriteKml walks the rows once and asks Position
 * for each row's location. It writes a placemark for each row that has a location, collects the
 * coordinates, and ends with a track line through them. Position relies on Coordinate to turn a
 * report's text coordinate into a signed number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// Writes the locations of report rows as a Google Earth (KML) file: one placemark a location,
    /// in row order, and a line through them. Placemarks are numbered in order when location names
    /// are shown, else named by their time.
    /// </summary>
    public static class GoogleEarthReport
    {
        /// <summary>
        /// The GPS position is tried first, and the Argos location is the fallback when the GPS
        /// pair does not parse; the diagnostic flag only adds NOPC, error radius and GDOP to each
        /// description.
        /// </summary>
        public static bool WriteKmlReportArgos(string ctn, string decimalId, bool showLocationNames, string fileName, bool showArgosDiagInfo, List<ReportRow> rows)
        {
            List<DataColumn> details = new List<DataColumn> { DataColumn.GpsFixTime, DataColumn.GpsAltitude, DataColumn.ArgosLocationClass };
            if (showArgosDiagInfo)
            {
                details.AddRange(new[] { DataColumn.ArgosNopc, DataColumn.ArgosErrorRadius, DataColumn.ArgosGdop });
            }
            return WriteKml(ctn + " (Argos ID " + decimalId + ")", showLocationNames, fileName, rows, details,
                new[] { DataColumn.GpsLatitude, DataColumn.GpsLongitude }, new[] { DataColumn.ArgosLatitude, DataColumn.ArgosLongitude });
        }

        /// <summary>
        /// Only the GPS columns are tried, so a row without a parsable GPS fix gets no placemark.
        /// </summary>
        public static bool WriteKmlReportGlobalstar(string ctn, string esn, bool showLocationNames, string fileName, List<ReportRow> rows)
        {
            return WriteKml(ctn + " (ESN" + esn + ")", showLocationNames, fileName, rows, new[] { DataColumn.GpsFixTime, DataColumn.GpsAltitude },
                new[] { DataColumn.GpsLatitude, DataColumn.GpsLongitude });
        }

        /// <summary>
        /// As with Argos, the GPS fix wins and the Iridium location is the fallback; the CEP detail
        /// is listed whichever one is used.
        /// </summary>
        public static bool WriteKmlReportIridium(string ctn, string imei, bool showLocationNames, string fileName, List<ReportRow> rows)
        {
            return WriteKml(ctn + " (IMEI " + imei + ")", showLocationNames, fileName, rows, new[] { DataColumn.GpsFixTime, DataColumn.GpsAltitude, DataColumn.IridiumLocationCep },
                new[] { DataColumn.GpsLatitude, DataColumn.GpsLongitude }, new[] { DataColumn.IridiumLatitude, DataColumn.IridiumLongitude });
        }

        public static bool WriteKmlReportDatalog(string ctn, bool showLocationNames, string fileName, List<ReportRow> rows)
        {
            return WriteKml(ctn, showLocationNames, fileName, rows, new[] { DataColumn.GpsFixTime, DataColumn.GpsAltitude },
                new[] { DataColumn.GpsLatitude, DataColumn.GpsLongitude });
        }

        /// <summary>
        /// A row's location comes from the first pair of latitude and longitude columns it has
        /// values for. Returns false when the file cannot be written.
        /// </summary>
        private static bool WriteKml(string title, bool showLocationNames, string fileName, List<ReportRow> rows, IList<DataColumn> details, params DataColumn[][] positionColumns)
        {
            // Only I/O and access failures become a false result; any other exception passes to
            // the caller.
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
                using (XmlWriter kml = XmlWriter.Create(fileName, settings))
                {
                    kml.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
                    kml.WriteStartElement("Document");
                    kml.WriteElementString("name", title);
                    // Holds each written placemark's coordinates in row order; its count also
                    // numbers the placemarks.
                    List<string> track = new List<string>();
                    foreach (ReportRow row in rows)
                    {
                        double latitude, longitude;
                        // A row with no usable position gets no placemark and no track point, and
                        // it uses up no number.
                        if (!Position(row, positionColumns, out latitude, out longitude))
                        {
                            continue;
                        }
                        // KML puts longitude before latitude, with altitude fixed at 0, and the
                        // invariant culture keeps a dot as the decimal mark: latitude -12.5 and
                        // longitude 45.2 give "45.2,-12.5,0".
                        string coordinates = string.Format(CultureInfo.InvariantCulture, "{0},{1},0", longitude, latitude);
                        track.Add(coordinates);
                        // DateTime.MinValue marks a row without a time; such a row gets an empty
                        // name when placemarks are not numbered, and no TimeStamp.
                        string time = row.DateTimeKey == DateTime.MinValue ? string.Empty : row.DateTimeKey.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                        kml.WriteStartElement("Placemark");
                        // The count is read after the Add, so numbering starts at 1 and counts
                        // only placed rows: if row two has no position, row three is named "2".
                        kml.WriteElementString("name", showLocationNames ? track.Count.ToString(CultureInfo.InvariantCulture) : time);
                        List<string> description = new List<string>();
                        foreach (DataColumn column in details)
                        {
                            // Empty fields are left out, so the description lists only the details
                            // this row has, one per line.
                            if (row.GetField(column).Length > 0)
                            {
                                description.Add(column.Title + ": " + row.GetField(column));
                            }
                        }
                        kml.WriteElementString("description", string.Join("\n", description));
                        if (time.Length > 0)
                        {
                            kml.WriteStartElement("TimeStamp");
                            kml.WriteElementString("when", row.DateTimeKey.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                            kml.WriteEndElement();
                        }
                        kml.WriteStartElement("Point");
                        kml.WriteElementString("coordinates", coordinates);
                        kml.WriteEndElement();
                        kml.WriteEndElement();
                    }
                    // A line needs two points, so zero or one placed row writes no track.
                    if (track.Count > 1)
                    {
                        kml.WriteStartElement("Placemark");
                        kml.WriteElementString("name", "Track");
                        kml.WriteStartElement("LineString");
                        kml.WriteElementString("coordinates", string.Join(" ", track));
                        kml.WriteEndElement();
                        kml.WriteEndElement();
                    }
                    kml.WriteEndElement();
                    kml.WriteEndElement();
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static bool Position(ReportRow row, DataColumn[][] positionColumns, out double latitude, out double longitude)
        {
            latitude = longitude = 0;
            foreach (DataColumn[] pair in positionColumns)
            {
                // The pairs are tried in the given order, and both halves must parse: a row with a
                // GPS latitude but an empty GPS longitude falls through to the next pair.
                if (Coordinate(row.GetField(pair[0]), "S", out latitude) && Coordinate(row.GetField(pair[1]), "W", out longitude))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A report coordinate, signed or with its direction letter, as a signed number.
        /// </summary>
        private static bool Coordinate(string text, string negativeSuffix, out double value)
        {
            text = text.Trim();
            // The suffix check is case-sensitive and runs on the trimmed text: "12.5S" gives
            // -12.5, while "45.2E" gives 45.2.
            bool negative = text.EndsWith(negativeSuffix, StringComparison.Ordinal);
            // Any one trailing letter is dropped, N and E as well as S and W, so only the suffix
            // match decides the sign.
            if (text.Length > 0 && char.IsLetter(text[text.Length - 1]))
            {
                text = text.Substring(0, text.Length - 1);
            }
            // The Float style accepts a leading sign, so "-3.1" parses as it stands; empty or
            // non-numeric text fails, and so does its pair.
            bool ok = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            value = negative ? -value : value;
            return ok;
        }
    }
}
