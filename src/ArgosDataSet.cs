using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Zennetia.Utils;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Argos messages and locations read from DS listings and Argos web service XML files, kept by
    /// decimal ID as packedMessageRecord, argosPositionRecord and argosWebServiceLocationRecord
    /// lines. Files are told apart by their content, not by their extension.
    /// </summary>
    public class ArgosDataSet : IMessageRecords
    {
        /// <summary>
        /// Asked when a DS file has damaged sections: minErrorCount sections with errors out of
        /// totalSections. True keeps the good sections and skips the damaged ones; false rejects
        /// the file.
        /// </summary>
        public delegate bool PermitRepair(string filename, int minErrorCount, int totalSections);

        /// <summary>
        /// The location classes a DS pass header may carry.
        /// </summary>
        private const string LocationClasses = "3210ABZG";

        private const string DsDateFormat = @"yyyy-MM-dd";
        private const string DsTimeFormat = @"HH:mm:ss";

        /// <summary>
        /// One record line of a transmitter: a message, whose repetition count may still grow
        /// when the same message is read again, or a location, whose line is fixed.
        /// </summary>
        private class ArgosRecord
        {
            private readonly uint time;
            private readonly string key;
            private readonly string decimalId;
            private readonly string satellite;
            private readonly byte[] payload;
            private readonly string locationText;
            private int count;

            private ArgosRecord(uint time, string key, string decimalId, string satellite, int count, byte[] payload, string locationText)
            {
                this.time = time;
                this.key = key;
                this.decimalId = decimalId;
                this.satellite = satellite;
                this.count = count;
                this.payload = payload;
                this.locationText = locationText;
            }

            /// <summary>
            /// A message; messages of the same time and payload share a key, so only one is kept.
            /// </summary>
            public static ArgosRecord CreateMessage(uint time, string decimalId, string satellite, int count, byte[] payload)
            {
                string hex = DataFormat.FormatArrayHex(payload);
                string key = string.Format(CultureInfo.InvariantCulture, "M,{0},{1}", time, hex);
                return new ArgosRecord(time, key, decimalId, satellite, count, payload, null);
            }

            /// <summary>
            /// A location given as its whole record line; only an identical line is a duplicate.
            /// </summary>
            public static ArgosRecord CreateLocation(uint time, string recordText)
            {
                return new ArgosRecord(time, "L," + recordText, null, null, 0, null, recordText);
            }

            public uint Time
            {
                get { return this.time; }
            }

            public string Key
            {
                get { return this.key; }
            }

            /// <summary>
            /// Takes the larger repetition count when the same message is read twice.
            /// </summary>
            public void Merge(ArgosRecord other)
            {
                if (this.payload != null && other.count > this.count)
                {
                    this.count = other.count;
                }
            }

            public string ToRecordString()
            {
                if (this.locationText != null)
                {
                    return this.locationText;
                }
                return string.Format(CultureInfo.InvariantCulture, "packedMessageRecord,{0},{1},,{2},{3},,,{4},,,",
                    this.time, this.decimalId, this.satellite, this.count, DataFormat.FormatArrayHex(this.payload));
            }
        }

        /// <summary>
        /// One DS pass while it is read: its header and messages, and whether any line of it
        /// could not be read.
        /// </summary>
        private class DsSection
        {
            public bool HeaderRead;
            public bool Damaged;
            public string DecimalId;
            public string Satellite;
            public int SensorCount;
            public bool HasLocation;
            public uint LocationTime;
            public string Latitude;
            public string Longitude;
            public string Altitude;
            public string LocationClass;
            public readonly List<ArgosRecord> Messages = new List<ArgosRecord>();

            // The message whose sensor values are still being read.
            public uint PendingTime;
            public int PendingCount;
            public List<byte> PendingValues;
        }

        private readonly bool decimalA1Mode;

        /// <summary>
        /// Records by plain decimal ID, each keyed so that duplicates are held once.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, ArgosRecord>> idToRecords;

        /// <summary>
        /// decimalA1Mode true reads DS sensor values as decimal bytes (A1), false as two-digit hex
        /// bytes (A2).
        /// </summary>
        public ArgosDataSet(bool decimalA1Mode)
        {
            this.decimalA1Mode = decimalA1Mode;
            this.idToRecords = new Dictionary<string, Dictionary<string, ArgosRecord>>();
        }

        /// <summary>
        /// Reads one DS listing or web service XML file, keeping the messages and locations of
        /// the decimal IDs given. Read when the file holds records of those IDs, NoData when it is
        /// of a format but holds none, BadFormat when it is of neither format or its repair was
        /// refused. A DS file with damaged sections asks permitRepair first; with permitRepair
        /// null the damaged sections are skipped. IOException and UnauthorizedAccessException
        /// from reading the file are passed on.
        /// </summary>
        public DataFileStatus AddData(string filename, string[] decimalIds, PermitRepair permitRepair)
        {
            byte[] contents = File.ReadAllBytes(filename);

            HashSet<string> wantedIds = new HashSet<string>();
            if (decimalIds != null)
            {
                foreach (string id in decimalIds)
                {
                    string plainId = NormalizeDecimalId(id);
                    if (plainId != null)
                    {
                        wantedIds.Add(plainId);
                    }
                }
            }

            List<KeyValuePair<string, ArgosRecord>> found = new List<KeyValuePair<string, ArgosRecord>>();
            DataFileStatus status;
            if (StartsLikeXml(contents))
            {
                status = ReadWebServiceXml(contents, wantedIds, found);
            }
            else
            {
                status = ReadDsListing(filename, contents, wantedIds, permitRepair, found);
            }

            // Records are kept only once the whole file has been accepted.
            if (status != DataFileStatus.BadFormat)
            {
                foreach (KeyValuePair<string, ArgosRecord> r in found)
                {
                    AddRecord(r.Key, r.Value);
                }
                status = found.Count > 0 ? DataFileStatus.Read : DataFileStatus.NoData;
            }
            return status;
        }

        /// <summary>
        /// The decimal IDs that have records, in numeric order.
        /// </summary>
        public string[] Transmitters
        {
            get
            {
                List<string> ids = new List<string>(this.idToRecords.Keys);
                ids.Sort(CompareDecimalIds);
                return ids.ToArray();
            }
        }

        /// <summary>
        /// The records of the decimal ID whose time lies between the dates (both included), in
        /// time order, one a line, each ending in '\n'. An ID without records gives "".
        /// </summary>
        public string GetRecords(string transmitter, DateTime startDate, DateTime endDate)
        {
            string id = NormalizeDecimalId(transmitter);
            Dictionary<string, ArgosRecord> records;
            if (id == null || !this.idToRecords.TryGetValue(id, out records))
            {
                return string.Empty;
            }

            List<KeyValuePair<uint, string>> lines = new List<KeyValuePair<uint, string>>();
            foreach (ArgosRecord r in records.Values)
            {
                DateTime d = UnixTime.ConvertUnixTimeEx(r.Time);
                if (d.CompareTo(startDate) >= 0 && d.CompareTo(endDate) <= 0)
                {
                    lines.Add(new KeyValuePair<uint, string>(r.Time, r.ToRecordString()));
                }
            }
            // Records of the same second are put in the order of their text, so the output does
            // not depend on the order the files were read in.
            lines.Sort(delegate (KeyValuePair<uint, string> a, KeyValuePair<uint, string> b)
            {
                int c = a.Key.CompareTo(b.Key);
                return c != 0 ? c : string.CompareOrdinal(a.Value, b.Value);
            });

            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<uint, string> line in lines)
            {
                text.Append(line.Value);
                text.Append('\n');
            }
            return text.ToString();
        }

        /// <summary>
        /// GetRecords split into lines; no records give one empty line.
        /// </summary>
        public string[] GetRecordsArray(string transmitter, DateTime startDate, DateTime endDate)
        {
            return GetRecords(transmitter, startDate, endDate).TrimEnd('\n').Split('\n');
        }

        /// <summary>
        /// Adds a record to its ID, or merges it into the record already held with its key.
        /// </summary>
        private void AddRecord(string decimalId, ArgosRecord record)
        {
            Dictionary<string, ArgosRecord> records;
            if (!this.idToRecords.TryGetValue(decimalId, out records))
            {
                records = new Dictionary<string, ArgosRecord>();
                this.idToRecords.Add(decimalId, records);
            }

            ArgosRecord held;
            if (records.TryGetValue(record.Key, out held))
            {
                held.Merge(record);
            }
            else
            {
                records.Add(record.Key, record);
            }
        }

        /// <summary>
        /// A decimal ID without leading zeros ("012345" gives "12345", "000" gives "0"), or null
        /// when the text is not all decimal digits.
        /// </summary>
        private static string NormalizeDecimalId(string id)
        {
            if (id == null)
            {
                return null;
            }
            id = id.Trim();
            if (!IsDigits(id))
            {
                return null;
            }
            id = id.TrimStart('0');
            return id.Length == 0 ? "0" : id;
        }

        /// <summary>
        /// Orders plain decimal IDs by value: the shorter is smaller, equal lengths compare as text.
        /// </summary>
        private static int CompareDecimalIds(string a, string b)
        {
            int c = a.Length.CompareTo(b.Length);
            return c != 0 ? c : string.CompareOrdinal(a, b);
        }

        private static bool IsDigits(string text)
        {
            if (text.Length == 0)
            {
                return false;
            }
            foreach (char c in text)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the first character after any byte order mark and white space is '&lt;'.
        /// </summary>
        private static bool StartsLikeXml(byte[] contents)
        {
            int i = 0;
            if (contents.Length >= 3 && contents[0] == 0xEF && contents[1] == 0xBB && contents[2] == 0xBF)
            {
                i = 3;
            }
            else if (contents.Length >= 2 && ((contents[0] == 0xFF && contents[1] == 0xFE) || (contents[0] == 0xFE && contents[1] == 0xFF)))
            {
                // UTF-16 text is only ever XML here; the XML reader decides whether it is.
                return true;
            }
            while (i < contents.Length && (contents[i] == ' ' || contents[i] == '\t' || contents[i] == '\r' || contents[i] == '\n'))
            {
                i++;
            }
            return i < contents.Length && contents[i] == '<';
        }

        /// <summary>
        /// A coordinate or altitude as a signed decimal with the digits given, or null when the
        /// text is not a number in the range.
        /// </summary>
        private static string ParseDecimal(string text, decimal minimum, decimal maximum, out decimal value)
        {
            if (decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value) &&
                value >= minimum && value <= maximum)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }

        /// <summary>
        /// A longitude east positive in -180 to 180 with the digits given; 0 to 360 values above
        /// 180 are moved west. Null when the text is not a longitude.
        /// </summary>
        private static string ParseLongitude(string text)
        {
            decimal value;
            if (ParseDecimal(text, -180m, 360m, out value) == null)
            {
                return null;
            }
            if (value > 180m)
            {
                value -= 360m;
            }
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The Unix time of a UTC date and time, false when it lies outside the Unix time range.
        /// </summary>
        private static bool TryGetUnixTime(DateTime time, out uint unixTime)
        {
            unixTime = 0;
            if (time < UnixTime.MinDateTime || time > UnixTime.MaxDateTimeEx)
            {
                return false;
            }
            unixTime = UnixTime.ConvertDateTimeEx(time);
            return true;
        }

        private static bool TryParseDsTime(string date, string time, out uint unixTime)
        {
            unixTime = 0;
            DateTime d;
            return DateTime.TryParseExact(date + " " + time, DsDateFormat + " " + DsTimeFormat, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out d) && TryGetUnixTime(d, out unixTime);
        }

        /// <summary>
        /// One DS sensor value: decimal 0 to 255 in A1 mode, two hex digits in A2 mode.
        /// </summary>
        private bool TryParseSensorValue(string text, out byte value)
        {
            value = 0;
            if (this.decimalA1Mode)
            {
                return text.Length <= 3 && byte.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
            }
            return text.Length == 2 && byte.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Reads a DS listing: pass headers, each followed by its message lines. Damaged sections
        /// are skipped when permitRepair allows it (or is null); a file without one readable
        /// header, or whose repair is refused, is BadFormat.
        /// </summary>
        private DataFileStatus ReadDsListing(string filename, byte[] contents, HashSet<string> wantedIds, PermitRepair permitRepair, List<KeyValuePair<string, ArgosRecord>> found)
        {
            string text;
            using (StreamReader reader = new StreamReader(new MemoryStream(contents), Encoding.UTF8, true))
            {
                text = reader.ReadToEnd();
            }

            List<DsSection> sections = new List<DsSection>();
            DsSection section = null;
            foreach (string line in text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
            {
                string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0)
                {
                    continue;
                }

                DsSection header = ParseDsHeader(tokens);
                if (header != null)
                {
                    CloseDsSection(section);
                    section = header;
                    sections.Add(section);
                }
                else if (section != null && ReadDsMessageLine(section, tokens))
                {
                    // A message line, or the values that continue one.
                }
                else if (!char.IsWhiteSpace(line[0]) && IsDigits(tokens[0]))
                {
                    // A line in the place of a header that cannot be read starts a damaged
                    // section, so its messages are not given to the pass before it.
                    CloseDsSection(section);
                    section = new DsSection();
                    section.Damaged = true;
                    sections.Add(section);
                }
                else if (section != null)
                {
                    section.Damaged = true;
                }
                // Text before the first section (a capture's preamble, say) is passed over.
            }
            CloseDsSection(section);

            int readHeaders = 0;
            int damagedSections = 0;
            foreach (DsSection s in sections)
            {
                if (s.HeaderRead)
                {
                    readHeaders++;
                }
                if (s.Damaged)
                {
                    damagedSections++;
                }
            }
            if (readHeaders == 0)
            {
                return DataFileStatus.BadFormat;
            }
            if (damagedSections > 0 && permitRepair != null && !permitRepair(filename, damagedSections, sections.Count))
            {
                return DataFileStatus.BadFormat;
            }

            foreach (DsSection s in sections)
            {
                if (s.Damaged || !wantedIds.Contains(s.DecimalId))
                {
                    continue;
                }
                if (s.HasLocation)
                {
                    string record = string.Format(CultureInfo.InvariantCulture, "argosPositionRecord,{0},{1},,{2},{3},{4},{5},{6},{7},,",
                        s.LocationTime, s.DecimalId, s.Satellite, s.Messages.Count, s.Latitude, s.Longitude, s.Altitude, s.LocationClass);
                    found.Add(new KeyValuePair<string, ArgosRecord>(s.DecimalId, ArgosRecord.CreateLocation(s.LocationTime, record)));
                }
                foreach (ArgosRecord m in s.Messages)
                {
                    found.Add(new KeyValuePair<string, ArgosRecord>(s.DecimalId, m));
                }
            }
            return DataFileStatus.Read;
        }

        /// <summary>
        /// The section of a DS pass header ("program ID lines sensors satellite", optionally
        /// followed by "class date time latitude longitude [altitude [frequency]]"), or null when
        /// the tokens are not a readable header.
        /// </summary>
        private static DsSection ParseDsHeader(string[] tokens)
        {
            if (tokens.Length != 5 && (tokens.Length < 10 || tokens.Length > 12))
            {
                return null;
            }

            // Program numbers have at least 4 digits, more than any sensor value, so a line of
            // sensor values is never taken for a header.
            int lineCount, sensorCount;
            if (tokens[0].Length < 4 || tokens[0].Length > 9 || !IsDigits(tokens[0]) ||
                tokens[1].Length > 9 || !IsDigits(tokens[1]) ||
                !int.TryParse(tokens[2], NumberStyles.None, CultureInfo.InvariantCulture, out lineCount) ||
                !int.TryParse(tokens[3], NumberStyles.None, CultureInfo.InvariantCulture, out sensorCount) || sensorCount < 1)
            {
                return null;
            }
            string satellite = tokens[4];
            if (satellite.Length > 2)
            {
                return null;
            }
            foreach (char c in satellite)
            {
                if (!char.IsLetter(c) || c > 'z')
                {
                    return null;
                }
            }

            DsSection section = new DsSection();
            section.HeaderRead = true;
            section.DecimalId = NormalizeDecimalId(tokens[1]);
            section.Satellite = satellite;
            section.SensorCount = sensorCount;

            if (tokens.Length > 5)
            {
                decimal value;
                string locationClass = tokens[5].ToUpperInvariant();
                if (locationClass.Length != 1 || LocationClasses.IndexOf(locationClass[0]) < 0 ||
                    !TryParseDsTime(tokens[6], tokens[7], out section.LocationTime) ||
                    (section.Latitude = ParseDecimal(tokens[8], -90m, 90m, out value)) == null ||
                    (section.Longitude = ParseLongitude(tokens[9])) == null)
                {
                    return null;
                }
                section.Altitude = string.Empty;
                if (tokens.Length > 10 && (section.Altitude = ParseDecimal(tokens[10], decimal.MinValue, decimal.MaxValue, out value)) == null)
                {
                    return null;
                }
                if (tokens.Length > 11 && ParseDecimal(tokens[11], 0m, decimal.MaxValue, out value) == null)
                {
                    return null;
                }
                section.LocationClass = locationClass;
                section.HasLocation = true;
            }
            return section;
        }

        /// <summary>
        /// Reads a message line ("date time count values...") or a line of values that continues
        /// the message before it into the section. False when the line is neither; a line that is
        /// one but cannot be read damages the section and gives true.
        /// </summary>
        private bool ReadDsMessageLine(DsSection section, string[] tokens)
        {
            int first;
            DateTime date;
            byte value;
            if (DateTime.TryParseExact(tokens[0], DsDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                // A new message: the one before it must have all its values.
                if (section.PendingValues != null)
                {
                    section.Damaged = true;
                    section.PendingValues = null;
                }
                uint time;
                int count;
                if (tokens.Length < 3 || !TryParseDsTime(tokens[0], tokens[1], out time) ||
                    !int.TryParse(tokens[2], NumberStyles.None, CultureInfo.InvariantCulture, out count))
                {
                    section.Damaged = true;
                    return true;
                }
                section.PendingTime = time;
                section.PendingCount = count;
                section.PendingValues = new List<byte>();
                first = 3;
            }
            else
            {
                foreach (string t in tokens)
                {
                    if (!TryParseSensorValue(t, out value))
                    {
                        return false;
                    }
                }
                if (section.PendingValues == null)
                {
                    // Values with no message to continue.
                    section.Damaged = true;
                    return true;
                }
                first = 0;
            }

            for (int i = first; i < tokens.Length; i++)
            {
                if (!TryParseSensorValue(tokens[i], out value) || section.PendingValues.Count >= section.SensorCount)
                {
                    section.Damaged = true;
                    section.PendingValues = null;
                    return true;
                }
                section.PendingValues.Add(value);
            }
            if (section.PendingValues.Count == section.SensorCount)
            {
                section.Messages.Add(ArgosRecord.CreateMessage(section.PendingTime, section.DecimalId, section.Satellite, section.PendingCount, section.PendingValues.ToArray()));
                section.PendingValues = null;
            }
            return true;
        }

        /// <summary>
        /// Ends a section: a message still short of values damages it.
        /// </summary>
        private static void CloseDsSection(DsSection section)
        {
            if (section != null && section.PendingValues != null)
            {
                section.Damaged = true;
                section.PendingValues = null;
            }
        }

        /// <summary>
        /// Reads an Argos web service XML document: platform elements (platformId) holding
        /// satellitePass elements with their satellite, location and messages. BadFormat when the
        /// XML cannot be read or has neither platform elements nor a "data" root.
        /// </summary>
        private static DataFileStatus ReadWebServiceXml(byte[] contents, HashSet<string> wantedIds, List<KeyValuePair<string, ArgosRecord>> found)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            try
            {
                using (XmlReader reader = XmlReader.Create(new MemoryStream(contents), settings))
                {
                    xml.Load(reader);
                }
            }
            catch (XmlException)
            {
                return DataFileStatus.BadFormat;
            }

            XmlNodeList platforms = xml.SelectNodes("//*[local-name()='platform']");
            if (xml.DocumentElement == null || (platforms.Count == 0 && xml.DocumentElement.LocalName != "data"))
            {
                return DataFileStatus.BadFormat;
            }

            foreach (XmlElement platform in platforms)
            {
                string id = NormalizeDecimalId(ChildText(platform, "platformId"));
                if (id == null || !wantedIds.Contains(id))
                {
                    continue;
                }
                foreach (XmlElement pass in platform.SelectNodes(".//*[local-name()='satellitePass']"))
                {
                    ReadSatellitePass(id, pass, found);
                }
            }
            return DataFileStatus.Read;
        }

        /// <summary>
        /// Adds the messages and the location of one satellitePass element. Messages without a
        /// date or a readable payload are passed over.
        /// </summary>
        private static void ReadSatellitePass(string id, XmlElement pass, List<KeyValuePair<string, ArgosRecord>> found)
        {
            string satellite = ChildText(pass, "satellite");
            string passDate = ChildText(pass, "bestMsgDate");
            List<XmlElement> messages = ChildElements(pass, "message");

            foreach (XmlElement message in messages)
            {
                int count;
                string countText = ChildText(message, "compression");
                if (countText.Length == 0)
                {
                    countText = ChildText(message, "count");
                }
                if (!int.TryParse(countText, NumberStyles.None, CultureInfo.InvariantCulture, out count))
                {
                    count = 1;
                }

                string messageDate = ChildText(message, "bestMsgDate");
                if (messageDate.Length == 0)
                {
                    messageDate = ChildText(message, "bestDate");
                }

                string rawData = ChildText(message, "rawData");
                if (rawData.Length > 0)
                {
                    AddWebServiceMessage(id, satellite, count, rawData, messageDate.Length > 0 ? messageDate : passDate, found);
                }
                else
                {
                    // The payload is in the collect elements, each with its own date.
                    foreach (XmlElement collect in ChildElements(message, "collect"))
                    {
                        string date = messageDate.Length > 0 ? messageDate : ChildText(collect, "date");
                        AddWebServiceMessage(id, satellite, count, ChildText(collect, "rawData"), date.Length > 0 ? date : passDate, found);
                    }
                }
            }

            XmlElement location = ChildElement(pass, "location");
            if (location == null)
            {
                return;
            }
            string latitude = LocationValue(pass, location, "latitude");
            string longitude = LocationValue(pass, location, "longitude");
            if (latitude.Length == 0 && longitude.Length == 0)
            {
                return;
            }
            decimal value;
            latitude = ParseDecimal(latitude, -90m, 90m, out value) ?? string.Empty;
            longitude = ParseLongitude(longitude) ?? string.Empty;

            uint time;
            string locationDate = ChildText(location, "locationDate");
            if (!TryParseXmlDate(locationDate.Length > 0 ? locationDate : passDate, out time))
            {
                return;
            }
            string record = string.Format(CultureInfo.InvariantCulture,
                "argosWebServiceLocationRecord,{0},{1},,{2},{3},,,,{4},{5},{6},,,,{7},{8},{9},{10},{11},{12},{13},",
                time, id, CleanField(satellite), messages.Count, latitude, longitude,
                LocationValue(pass, location, "altitude"),
                LocationValue(pass, location, "locationClass"),
                LocationValue(pass, location, "nopc"),
                LocationValue(pass, location, "errorRadius"),
                LocationValue(pass, location, "semiMajor"),
                LocationValue(pass, location, "semiMinor"),
                LocationValue(pass, location, "orientation"),
                LocationValue(pass, location, "gdop"));
            found.Add(new KeyValuePair<string, ArgosRecord>(id, ArgosRecord.CreateLocation(time, record)));
        }

        /// <summary>
        /// Adds one web service message whose date and hex payload can be read.
        /// </summary>
        private static void AddWebServiceMessage(string id, string satellite, int count, string rawData, string date, List<KeyValuePair<string, ArgosRecord>> found)
        {
            uint time;
            byte[] payload = ParseHex(rawData);
            if (payload != null && TryParseXmlDate(date, out time))
            {
                found.Add(new KeyValuePair<string, ArgosRecord>(id, ArgosRecord.CreateMessage(time, id, CleanField(satellite), count, payload)));
            }
        }

        /// <summary>
        /// The bytes of hex text (white space between digits is allowed), or null when it is empty,
        /// has an odd number of digits or holds other characters.
        /// </summary>
        private static byte[] ParseHex(string text)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in text)
            {
                if (!char.IsWhiteSpace(c))
                {
                    digits.Append(c);
                }
            }
            if (digits.Length == 0 || digits.Length % 2 != 0)
            {
                return null;
            }
            byte[] bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(digits.ToString(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    return null;
                }
            }
            return bytes;
        }

        /// <summary>
        /// The Unix time of an ISO 8601 date; one without an offset is taken as UTC.
        /// </summary>
        private static bool TryParseXmlDate(string text, out uint unixTime)
        {
            unixTime = 0;
            DateTime d;
            return text.Length > 0 &&
                DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out d) &&
                TryGetUnixTime(d, out unixTime);
        }

        /// <summary>
        /// A location value from the location element, or, when it is not there, from another
        /// element of the pass that holds it (a diagnostic element, say); "" when neither has it.
        /// </summary>
        private static string LocationValue(XmlElement pass, XmlElement location, string localName)
        {
            string value = ChildText(location, localName);
            if (value.Length == 0)
            {
                foreach (XmlNode n in pass.ChildNodes)
                {
                    XmlElement e = n as XmlElement;
                    if (e != null && e != location && e.LocalName != "message")
                    {
                        value = ChildText(e, localName);
                        if (value.Length > 0)
                        {
                            break;
                        }
                    }
                }
            }
            return CleanField(value);
        }

        /// <summary>
        /// A value as a record field: "" when it holds a comma or a line break.
        /// </summary>
        private static string CleanField(string value)
        {
            return value.IndexOfAny(new char[] { ',', '\r', '\n' }) >= 0 ? string.Empty : value;
        }

        /// <summary>
        /// The first child element of the local name (any namespace), or null.
        /// </summary>
        private static XmlElement ChildElement(XmlElement parent, string localName)
        {
            foreach (XmlNode n in parent.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element && n.LocalName == localName)
                {
                    return (XmlElement)n;
                }
            }
            return null;
        }

        /// <summary>
        /// The child elements of the local name (any namespace), in document order.
        /// </summary>
        private static List<XmlElement> ChildElements(XmlElement parent, string localName)
        {
            List<XmlElement> elements = new List<XmlElement>();
            foreach (XmlNode n in parent.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element && n.LocalName == localName)
                {
                    elements.Add((XmlElement)n);
                }
            }
            return elements;
        }

        /// <summary>
        /// The trimmed text of the first child element of the local name, "" when there is none.
        /// </summary>
        private static string ChildText(XmlElement parent, string localName)
        {
            XmlElement e = ChildElement(parent, localName);
            return e == null ? string.Empty : e.InnerText.Trim();
        }
    }
}
