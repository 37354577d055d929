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
    /// Iridium SBD messages read from data files, kept by IMEI.
    /// <para>
    /// An .idf file is text. Its first line is exactly "Imei,UnixTime,MessageBytes"; every
    /// further line is one message, "&lt;IMEI&gt;,&lt;unix time&gt;,&lt;payload&gt;": the IMEI as 15 decimal
    /// digits, the time as decimal seconds since 1970-01-01 00:00:00 UTC, and the payload as 1 to
    /// 1960 bytes, each two hex digits (either case), separated by single spaces, e.g.
    /// "300234010000000,1715953509,01 A2 FF 3C". Blank lines are ignored, and lines that are not
    /// of this form are skipped.
    /// </para>
    /// <para>
    /// An .msg file holds one raw binary SBD payload (up to 1960 bytes) and is named
    /// "&lt;IMEI&gt;_&lt;MOMSN&gt;.msg", e.g. "300234010000000_000123.msg", the MOMSN being decimal digits.
    /// The message's time is the file's last write time (UTC).
    /// </para>
    /// <para>
    /// Each message becomes the packed record "packedMessageRecord,&lt;unix time&gt;,,,Iridium,1,,
    /// &lt;IMEI&gt;,&lt;payload hex bytes&gt;,,,", the payload bytes upper-case hex separated by single
    /// spaces.
    /// </para>
    /// </summary>
    public class IridiumDataSet : IMessageRecords
    {
        /// <summary>
        /// The first line of an .idf file.
        /// </summary>
        private const string IDF_HEADER_ROW = "Imei,UnixTime,MessageBytes";

        /// <summary>
        /// The most payload bytes an SBD mobile-originated message carries.
        /// </summary>
        private const int MAX_PAYLOAD_LENGTH = 1960;

        private static readonly Regex idfLine = new Regex(@"^([0-9]{15}),([0-9]{1,10}),([0-9A-Fa-f]{2}(?: [0-9A-Fa-f]{2})*)\z", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex msgFilename = new Regex(@"^([0-9]{15})_([0-9]+)\.[mM][sS][gG]\z", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// One message and its packed record.
        /// </summary>
        private class SbdMessage
        {
            private readonly uint unixTime;
            private readonly string packedRecord;

            public SbdMessage(string imei, uint unixTime, byte[] payload)
            {
                this.unixTime = unixTime;
                this.packedRecord = string.Format(CultureInfo.InvariantCulture, "packedMessageRecord,{0},,,Iridium,1,,{1},{2},,,",
                    unixTime.ToString(CultureInfo.InvariantCulture), imei, DataFormat.FormatArrayHex(payload));
            }

            public uint Unixtime
            {
                get { return this.unixTime; }
            }

            public string PackedRecord
            {
                get { return this.packedRecord; }
            }
        }

        /// <summary>
        /// Orders messages by time, then by packed record, so that a message already held (same
        /// IMEI, time and payload) is found by BinarySearch.
        /// </summary>
        private class CompareSbdMessages : IComparer<SbdMessage>
        {
            public int Compare(SbdMessage message1, SbdMessage message2)
            {
                int c = message1.Unixtime.CompareTo(message2.Unixtime);
                if (c == 0)
                {
                    c = string.CompareOrdinal(message1.PackedRecord, message2.PackedRecord);
                }
                return c;
            }
        }
        private readonly CompareSbdMessages compareMessages = new CompareSbdMessages();

        private Dictionary<string, List<SbdMessage>> imeiToMessageList;

        /// <summary>
        /// An empty set.
        /// </summary>
        public IridiumDataSet()
            : base()
        {
            imeiToMessageList = new Dictionary<string, List<SbdMessage>>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Reads an .msg file (by its extension, any case) or an .idf file (any other name).
        /// Read when the file gave at least one message (duplicates of messages already held
        /// count, but are kept once); NoData for an .idf file with only its header line or an
        /// empty .msg file; BadFormat for an .idf file without the header line or whose message
        /// lines are all unreadable, and for an .msg file with a name not of the form or a
        /// payload too long. An IOException while reading propagates.
        /// </summary>
        public DataFileStatus AddData(string filename)
        {
            if (string.Equals(Path.GetExtension(filename), ".msg", StringComparison.OrdinalIgnoreCase))
            {
                return ProcessMsgFile(filename);
            }
            return ProcessIdfFile(filename);
        }

        /// <summary>
        /// The IMEIs that have records, in ordinal order.
        /// </summary>
        public string[] Transmitters
        {
            get
            {
                string[] transmitters = new string[imeiToMessageList.Keys.Count];
                imeiToMessageList.Keys.CopyTo(transmitters, 0);
                Array.Sort(transmitters, StringComparer.Ordinal);
                return transmitters;
            }
        }

        /// <summary>
        /// The IMEI's packed records with times from startDate to endDate inclusive, in time
        /// order, each ending in '\n'; empty for an IMEI without records.
        /// </summary>
        public string GetRecords(string transmitter, DateTime startDate, DateTime endDate)
        {
            StringBuilder records = new StringBuilder();
            List<SbdMessage> list;
            if (transmitter != null && imeiToMessageList.TryGetValue(transmitter, out list))
            {
                foreach (SbdMessage m in list)
                {
                    DateTime d = UnixTime.ConvertUnixTimeEx(m.Unixtime);
                    if (d.CompareTo(startDate) >= 0 && d.CompareTo(endDate) <= 0)
                    {
                        records.Append(m.PackedRecord);
                        records.Append('\n');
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
        /// Reads an .idf file: the header line, then one message a line.
        /// </summary>
        private DataFileStatus ProcessIdfFile(string filename)
        {
            int messageLines = 0;
            List<KeyValuePair<string, SbdMessage>> messages = new List<KeyValuePair<string, SbdMessage>>();

            using (StreamReader sr = new StreamReader(filename))
            {
                string header = sr.ReadLine();
                if (header == null || header.Trim() != IridiumDataSet.IDF_HEADER_ROW) return DataFileStatus.BadFormat;

                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    string s = line.Trim();
                    if (s.Length == 0) continue;

                    ++messageLines;

                    Match m = idfLine.Match(s);
                    uint unixTime;
                    // Bytes are "XX" plus " XX" for each further byte, so n bytes take 3n-1
                    // characters.
                    if (m.Success &&
                        uint.TryParse(m.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture, out unixTime) &&
                        (m.Groups[3].Length + 1) / 3 <= IridiumDataSet.MAX_PAYLOAD_LENGTH)
                    {
                        string hex = m.Groups[3].Value;
                        byte[] payload = new byte[(hex.Length + 1) / 3];
                        for (int i = 0; i < payload.Length; i++)
                        {
                            payload[i] = byte.Parse(hex.Substring(i * 3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        }
                        messages.Add(new KeyValuePair<string, SbdMessage>(m.Groups[1].Value, new SbdMessage(m.Groups[1].Value, unixTime, payload)));
                    }
                }
            }

            if (messageLines == 0) return DataFileStatus.NoData;
            if (messages.Count == 0) return DataFileStatus.BadFormat;

            foreach (KeyValuePair<string, SbdMessage> m in messages)
            {
                AddMessage(m.Key, m.Value);
            }
            return DataFileStatus.Read;
        }

        /// <summary>
        /// Reads an .msg file: the IMEI from its name, the payload from its bytes and the time
        /// from its last write time.
        /// </summary>
        private DataFileStatus ProcessMsgFile(string filename)
        {
            Match m = msgFilename.Match(Path.GetFileName(filename));
            if (!m.Success) return DataFileStatus.BadFormat;

            byte[] payload = File.ReadAllBytes(filename);
            if (payload.Length == 0) return DataFileStatus.NoData;
            if (payload.Length > IridiumDataSet.MAX_PAYLOAD_LENGTH) return DataFileStatus.BadFormat;

            DateTime t = File.GetLastWriteTimeUtc(filename);
            if (t.CompareTo(UnixTime.MinDateTime) < 0 || t.CompareTo(UnixTime.MaxDateTimeEx) > 0) return DataFileStatus.BadFormat;

            string imei = m.Groups[1].Value;
            AddMessage(imei, new SbdMessage(imei, UnixTime.ConvertDateTimeEx(t), payload));
            return DataFileStatus.Read;
        }

        /// <summary>
        /// Adds the message to the IMEI's list, sorted by time, unless it is already held.
        /// </summary>
        private void AddMessage(string imei, SbdMessage message)
        {
            List<SbdMessage> list;
            if (!imeiToMessageList.TryGetValue(imei, out list))
            {
                list = new List<SbdMessage>();
                imeiToMessageList.Add(imei, list);
            }

            int i = list.BinarySearch(message, compareMessages);
            if (i < 0)
            {
                list.Insert(~i, message);
            }
        }
    }
}
