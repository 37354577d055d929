using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using Zennetia.Utils;


namespace Zennetia.Tdc
{
    /// <summary>
    /// Argos messages received by an uplink receiver (TSUR400 or TSUR-B), from capture files or
    /// one received line at a time, kept by the transmitter's Argos decimal ID. Only messages
    /// whose hex ID has a mapping (AddHexIdToDecIdMapping) are kept.
    /// <para>
    /// A received line holds one message. Fields are separated by single commas, without spaces;
    /// times are UTC; the hex ID is the transmitter's Argos ID as 5 to 8 hex digits; the payload
    /// is 1 to 32 bytes as 2 to 64 hex digits without spaces. Hex digits may be of either case.
    /// Leading and trailing white space is ignored.
    /// </para>
    /// <list type="bullet">
    /// <item><description>TSUR400 normal: "yyyy/MM/dd HH:mm:ss,&lt;hex id&gt;,&lt;payload hex&gt;",
    /// e.g. "2024/05/17 13:45:09,A1B2C3D,0123456789ABCDEF".</description></item>
    /// <item><description>TSUR400 diagnostic: the normal line plus ",&lt;signal strength&gt;,&lt;frequency&gt;",
    /// the signal strength in dBm as a signed decimal number and the frequency in MHz as an
    /// unsigned decimal number, e.g. "2024/05/17 13:45:09,A1B2C3D,0123456789ABCDEF,-112,401.6500".
    /// Both go into the packed record.</description></item>
    /// <item><description>TSUR-B normal: "B,&lt;unix time&gt;,&lt;hex id&gt;,&lt;payload hex&gt;", the time
    /// as decimal seconds since 1970-01-01 00:00:00 UTC, e.g. "B,1715953509,A1B2C3D,0123456789ABCDEF".</description></item>
    /// </list>
    /// <para>
    /// A capture file (.log, .upl, .txt) is such lines, one a line, ended by CR, LF or CR LF.
    /// Blank lines and lines starting with '#' are ignored; every other line is a message line,
    /// and a message line that is none of the formats above is a bad line.
    /// </para>
    /// <para>
    /// Each message becomes the packed record "packedMessageRecord,&lt;unix time&gt;,&lt;decimal id&gt;,,
    /// &lt;receiver name&gt;,1,,,&lt;payload hex bytes&gt;,&lt;signal strength&gt;,&lt;frequency&gt;,", the receiver
    /// name being "TSUR400" or "TSURB", the payload bytes upper-case hex separated by single spaces,
    /// and signal strength and frequency empty unless the line is a diagnostic one.
    /// </para>
    /// </summary>
    public class UplinkMessageSet : IMessageRecords
    {
        /// <summary>
        /// Asked when a file has message lines that cannot be read. minErrorCount is the number
        /// of such lines, totalSections the number of all message lines. True skips the bad lines
        /// and keeps the rest; false rejects the whole file.
        /// </summary>
        public delegate bool PermitRepair(string filename, int minErrorCount, int totalSections);

        /// <summary>
        /// The receive time of a TSUR400 line, UTC.
        /// </summary>
        private const string TimeFormat = @"yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// The receiver names written to packed records.
        /// </summary>
        private const string Tsur400ReceiverName = @"TSUR400";
        private const string TsurBReceiverName = @"TSURB";

        /// <summary>
        /// The line formats. Groups: 1 receive time, 2 hex ID, 3 payload; the diagnostic line adds
        /// 4 signal strength and 5 frequency.
        /// </summary>
        private static readonly Regex tsur400NormalLine = new Regex(@"^([0-9]{4}/[0-9]{2}/[0-9]{2} [0-9]{2}:[0-9]{2}:[0-9]{2}),([0-9A-Fa-f]{5,8}),((?:[0-9A-Fa-f]{2}){1,32})\z", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex tsur400DiagLine = new Regex(@"^([0-9]{4}/[0-9]{2}/[0-9]{2} [0-9]{2}:[0-9]{2}:[0-9]{2}),([0-9A-Fa-f]{5,8}),((?:[0-9A-Fa-f]{2}){1,32}),([-+]?[0-9]+(?:\.[0-9]+)?),([0-9]+(?:\.[0-9]+)?)\z", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex tsurBNormalLine = new Regex(@"^B,([0-9]{1,10}),([0-9A-Fa-f]{5,8}),((?:[0-9A-Fa-f]{2}){1,32})\z", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// One kept message and its packed record.
        /// </summary>
        private class UplinkMessage
        {
            private readonly uint unixTime;
            private readonly string decimalId;
            private readonly string packedRecord;

            public UplinkMessage(uint unixTime, string decimalId, string receiverName, byte[] payload, string diagnostics)
            {
                this.unixTime = unixTime;
                this.decimalId = decimalId;
                this.packedRecord = UplinkMessageSet.FormatPackedRecord(unixTime, decimalId, receiverName, payload, diagnostics);
            }

            public uint Unixtime
            {
                get { return this.unixTime; }
            }

            public string DecimalId
            {
                get { return this.decimalId; }
            }

            public string PackedRecord
            {
                get { return this.packedRecord; }
            }
        }

        /// <summary>
        /// Orders messages by time, then by packed record, so that a message already held
        /// (same transmitter, time, receiver and payload) is found by BinarySearch.
        /// </summary>
        private class CompareUplinkMessages : IComparer<UplinkMessage>
        {
            public int Compare(UplinkMessage message1, UplinkMessage message2)
            {
                int c = message1.Unixtime.CompareTo(message2.Unixtime);
                if (c == 0)
                {
                    c = string.CompareOrdinal(message1.PackedRecord, message2.PackedRecord);
                }
                return c;
            }
        }
        private readonly CompareUplinkMessages compareMessages = new CompareUplinkMessages();

        /// <summary>
        /// Hex IDs compare case-insensitively.
        /// </summary>
        private Dictionary<string, string> hexIdToDecimalId;

        private Dictionary<string, List<UplinkMessage>> decimalIdToMessageList;

        /// <summary>
        /// Guards both dictionaries: mappings may be added while files are read on another
        /// thread.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// An empty set without mappings; until a mapping is added no message is kept.
        /// </summary>
        public UplinkMessageSet()
            : base()
        {
            hexIdToDecimalId = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            decimalIdToMessageList = new Dictionary<string, List<UplinkMessage>>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Keeps messages from the hex ID (any case, leading zeros or not) under the decimal ID. A later mapping of the
        /// same hex ID replaces the earlier one for messages read afterwards. A null or empty ID
        /// is ignored.
        /// </summary>
        public void AddHexIdToDecIdMapping(string hexId, string decimalId)
        {
            if (hexId == null || decimalId == null) return;
            hexId = hexId.Trim();
            decimalId = decimalId.Trim();
            if (hexId.Length == 0 || decimalId.Length == 0) return;

            lock (syncRoot)
            {
                hexIdToDecimalId[hexId.TrimStart('0')] = decimalId;
            }
        }

        /// <summary>
        /// Reads a capture file. A file without message lines gives NoData. When some message
        /// lines are bad, permitRepair is asked (null skips them): false gives BadFormat and keeps
        /// nothing of the file, and a file whose message lines are all bad gives BadFormat
        /// anyway. Otherwise the readable messages of mapped hex IDs are kept, duplicates once,
        /// and the result is Read if there was at least one, NoData if none. An IOException while
        /// reading propagates.
        /// </summary>
        public DataFileStatus AddData(string filename, PermitRepair permitRepair)
        {
            int messageLines = 0;
            int badLines = 0;
            List<UplinkMessage> wanted = new List<UplinkMessage>();

            using (StreamReader sr = new StreamReader(filename))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    string s = line.Trim();
                    if (s.Length == 0 || s[0] == '#') continue;

                    ++messageLines;

                    UplinkMessageSetFormat format;
                    string hexId;
                    uint unixTime;
                    byte[] payload;
                    string diagnostics;
                    if (!TryParseLine(s, out format, out hexId, out unixTime, out payload, out diagnostics))
                    {
                        ++badLines;
                        continue;
                    }

                    string decimalId;
                    if (TryGetDecimalId(hexId, out decimalId))
                    {
                        wanted.Add(new UplinkMessage(unixTime, decimalId, ReceiverName(format), payload, diagnostics));
                    }
                }
            }

            if (messageLines == 0) return DataFileStatus.NoData;

            if (badLines > 0)
            {
                // Asked even when every line is bad, so the caller can tell the user the file
                // holds no usable data.
                if (permitRepair != null && !permitRepair(filename, badLines, messageLines)) return DataFileStatus.BadFormat;
                if (badLines == messageLines) return DataFileStatus.BadFormat;
            }

            if (wanted.Count == 0) return DataFileStatus.NoData;

            lock (syncRoot)
            {
                foreach (UplinkMessage m in wanted)
                {
                    List<UplinkMessage> list;
                    if (!decimalIdToMessageList.TryGetValue(m.DecimalId, out list))
                    {
                        list = new List<UplinkMessage>();
                        decimalIdToMessageList.Add(m.DecimalId, list);
                    }

                    int i = list.BinarySearch(m, compareMessages);
                    if (i < 0)
                    {
                        list.Insert(~i, m);
                    }
                }
            }

            return DataFileStatus.Read;
        }

        /// <summary>
        /// The format of one received line, or none when it is no message line (including a
        /// line that looks like one but cannot be read).
        /// </summary>
        public static UplinkMessageSetFormat DetermineFormat(string line)
        {
            UplinkMessageSetFormat format;
            string hexId;
            uint unixTime;
            byte[] payload;
            string diagnostics;
            if (!TryParseLine(line, out format, out hexId, out unixTime, out payload, out diagnostics))
            {
                format = UplinkMessageSetFormat.none;
            }
            return format;
        }

        /// <summary>
        /// The line with its receive time replaced by the PC's current UTC time, everything else
        /// (white space around it included) unchanged. A line that is not of the given TSUR400
        /// format, or any other format, is returned as it is.
        /// </summary>
        public static string ReplaceTsur400TimeWithPCTime(string line, UplinkMessageSetFormat format)
        {
            if ((format == UplinkMessageSetFormat.tsur400Normal || format == UplinkMessageSetFormat.tsur400Diag) &&
                DetermineFormat(line) == format)
            {
                // The time is the first field, right after any leading white space.
                int start = 0;
                while (start < line.Length && char.IsWhiteSpace(line[start])) ++start;

                return line.Substring(0, start) +
                    DateTime.UtcNow.ToString(UplinkMessageSet.TimeFormat, CultureInfo.InvariantCulture) +
                    line.Substring(start + UplinkMessageSet.TimeFormat.Length);
            }

            return line;
        }

        /// <summary>
        /// One received line as its transmitter's decimal ID and packed record (no '\n' at the
        /// end). False, with both empty, when the line is not a message of the given format or
        /// its hex ID has no mapping. The message is not kept in the set.
        /// </summary>
        public bool ConvertSingleMessage(string line, UplinkMessageSetFormat format, out string decimalId, out string packedRecord)
        {
            decimalId = string.Empty;
            packedRecord = string.Empty;

            UplinkMessageSetFormat lineFormat;
            string hexId;
            uint unixTime;
            byte[] payload;
            string diagnostics;
            if (format == UplinkMessageSetFormat.none ||
                !TryParseLine(line, out lineFormat, out hexId, out unixTime, out payload, out diagnostics) ||
                lineFormat != format)
            {
                return false;
            }

            string d;
            if (!TryGetDecimalId(hexId, out d)) return false;

            decimalId = d;
            packedRecord = FormatPackedRecord(unixTime, d, ReceiverName(lineFormat), payload, diagnostics);
            return true;
        }

        /// <summary>
        /// The decimal IDs that have records, in ordinal order.
        /// </summary>
        public string[] Transmitters
        {
            get
            {
                lock (syncRoot)
                {
                    string[] transmitters = new string[decimalIdToMessageList.Keys.Count];
                    decimalIdToMessageList.Keys.CopyTo(transmitters, 0);
                    Array.Sort(transmitters, StringComparer.Ordinal);
                    return transmitters;
                }
            }
        }

        /// <summary>
        /// The transmitter's packed records with times from startDate to endDate inclusive, in
        /// time order, each ending in '\n'; empty for a decimal ID without records.
        /// </summary>
        public string GetRecords(string transmitter, DateTime startDate, DateTime endDate)
        {
            StringBuilder records = new StringBuilder();
            lock (syncRoot)
            {
                List<UplinkMessage> list;
                if (transmitter != null && decimalIdToMessageList.TryGetValue(transmitter, out list))
                {
                    foreach (UplinkMessage m in list)
                    {
                        DateTime d = UnixTime.ConvertUnixTimeEx(m.Unixtime);
                        if (d.CompareTo(startDate) >= 0 && d.CompareTo(endDate) <= 0)
                        {
                            records.Append(m.PackedRecord);
                            records.Append('\n');
                        }
                    }
                }
            }

            return records.ToString();
        }

        /// <summary>
        /// GetRecords split into lines. As in GlobalstarDataSet, an empty result gives a
        /// one-element array holding an empty string.
        /// </summary>
        public string[] GetRecordsArray(string transmitter, DateTime startDate, DateTime endDate)
        {
            return GetRecords(transmitter, startDate, endDate).TrimEnd('\n').Split('\n');
        }

        /// <summary>
        /// Reads one line of any of the formats. The time must lie in the unsigned Unix time
        /// range. diagnostics: "&lt;signal strength&gt;,&lt;frequency&gt;" of a diagnostic line, else ",".
        /// </summary>
        private static bool TryParseLine(string line, out UplinkMessageSetFormat format, out string hexId, out uint unixTime, out byte[] payload, out string diagnostics)
        {
            format = UplinkMessageSetFormat.none;
            hexId = null;
            unixTime = 0;
            payload = null;
            diagnostics = null;

            if (line == null) return false;
            string s = line.Trim();

            Match m;
            UplinkMessageSetFormat f;
            if ((m = tsur400NormalLine.Match(s)).Success)
            {
                f = UplinkMessageSetFormat.tsur400Normal;
            }
            else if ((m = tsur400DiagLine.Match(s)).Success)
            {
                f = UplinkMessageSetFormat.tsur400Diag;
            }
            else if ((m = tsurBNormalLine.Match(s)).Success)
            {
                f = UplinkMessageSetFormat.tsurBNormal;
            }
            else
            {
                return false;
            }

            uint t;
            if (f == UplinkMessageSetFormat.tsurBNormal)
            {
                if (!uint.TryParse(m.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out t)) return false;
            }
            else
            {
                DateTime d;
                if (!DateTime.TryParseExact(m.Groups[1].Value, UplinkMessageSet.TimeFormat, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out d) ||
                    d.CompareTo(UnixTime.MinDateTime) < 0 || d.CompareTo(UnixTime.MaxDateTimeEx) > 0)
                {
                    return false;
                }
                t = UnixTime.ConvertDateTimeEx(d);
            }

            string hex = m.Groups[3].Value;
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            format = f;
            hexId = m.Groups[2].Value;
            unixTime = t;
            payload = bytes;
            diagnostics = m.Groups[4].Value + "," + m.Groups[5].Value;
            return true;
        }

        /// <summary>
        /// The decimal ID mapped to the hex ID, if any.
        /// </summary>
        private bool TryGetDecimalId(string hexId, out string decimalId)
        {
            lock (syncRoot)
            {
                return hexIdToDecimalId.TryGetValue(hexId.TrimStart('0'), out decimalId);
            }
        }

        /// <summary>
        /// The receiver name a packed record carries for a line of the format.
        /// </summary>
        private static string ReceiverName(UplinkMessageSetFormat format)
        {
            return format == UplinkMessageSetFormat.tsurBNormal ? UplinkMessageSet.TsurBReceiverName : UplinkMessageSet.Tsur400ReceiverName;
        }

        /// <summary>
        /// "packedMessageRecord,&lt;unix time&gt;,&lt;decimal id&gt;,,&lt;receiver name&gt;,1,,,&lt;payload hex bytes&gt;,&lt;diagnostics&gt;,".
        /// </summary>
        private static string FormatPackedRecord(uint unixTime, string decimalId, string receiverName, byte[] payload, string diagnostics)
        {
            return string.Format(CultureInfo.InvariantCulture, "packedMessageRecord,{0},{1},,{2},1,,,{3},{4},",
                unixTime.ToString(CultureInfo.InvariantCulture), decimalId, receiverName, DataFormat.FormatArrayHex(payload), diagnostics);
        }
    }
}
