/*
 * Collects satellite transmitter messages from several text layouts into one per-ESN store and
 * writes them back out as packedMessageRecord lines or GDF rows. The layouts are XML stuMessages
 * blocks, three tab-separated layouts, comma-separated log lines and a header-driven GDF file.
 * Every parser adds to the shared esnToMessageList through a binary search with compareTimes, so
 * each list stays sorted by unix time. A message whose unix time already exists for that ESN is
 * dropped as a duplicate. The file overload of AddData tries GDF first and then hands the whole
 * text to the text overload, which tries XML, then TSV, then CSV log. MESSAGE_TIME_CORRECTION
 * shifts times in packed output, in query bounds and in CSV log parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Zennetia.Utils;


namespace Zennetia.Tdc
{
    public class GlobalstarDataSet : IMessageRecords
    {
		/// <summary>
		/// Seconds of correction. It is subtracted from unix time in packed records when the
		/// timestamp field is not used, added to GetRecords bounds, and added to the download time
		/// read from CSV log lines.
		/// </summary>
		public const uint MESSAGE_TIME_CORRECTION = 23;

		/// <summary>
		/// Groups: 1 is a yyyy/MM/dd HH:mm:ss time, 2 is a digit-dash-digits ESN, 3 is hex payload
		/// digits after 0x. Multiline lets ^ match at the start of every line.
		/// </summary>
		protected static readonly Regex rawTsvLine = new Regex(@"^(\d{4}/\d{2}/\d{2}\s\d{2}:\d{2}:\d{2})\t(\d-\d+)\t0x([0-9A-Fa-f]+)", RegexOptions.Multiline | RegexOptions.Compiled);
		/// <summary>
		/// Groups: 1 is the ESN, 2 is the hex payload, 3 is the time, which follows a Y/N flag
		/// column.
		/// </summary>
		protected static readonly Regex decodedTsvLine = new Regex(@"^(\d-\d+)\t0x([0-9A-Fa-f]+)\t[NnYy]\t(\d{4}/\d{2}/\d{2}\s\d{2}:\d{2}:\d{2})", RegexOptions.Multiline | RegexOptions.Compiled);
		/// <summary>
		/// Groups: 1 is the ESN, 2 is the unix time in decimal, 3 is the byte count (after a Y/N
		/// flag), 4 is the hex payload.
		/// </summary>
		protected static readonly Regex emailTsvLine = new Regex(@"^(\d-\d+)\t(\d+)\t[NnYy]\t(\d+)\t0x([0-9A-Fa-f]+)", RegexOptions.Multiline | RegexOptions.Compiled);

		/// <summary>
		/// Maps GDF header names to column positions, so the columns may come in any order and
		/// unrecognised columns are ignored.
		/// </summary>
		private class GdfColumnInfo
		{
			public const string GDF_HEADER_ROW = "EmailAddress,EmailUID,Esn,UnixTime,Timestamp,MessageLength,MessageBytes";

			public readonly int EsnIndex = -1;
			public readonly int UnixTimeIndex = -1;
			public readonly int TimestampIndex = -1;
			public readonly int MessageLengthIndex = -1;
			public readonly int MessageBytesIndex = -1;
			/// <summary>
			/// Highest position among the recognised columns. A data row must split into more parts
			/// than this before any of its indexes is read.
			/// </summary>
			public readonly int MaxIndexUsed = -1;

			public GdfColumnInfo(string headerLine)
			{
				// A null header, as ReadLine gives for an empty file, splits into one empty name,
				// so the missing-column check below throws.
				if (headerLine == null) headerLine = string.Empty;

				string[] headers = headerLine.Split(',');
				for (int i = 0; i < headers.Length; i++)
				{
					bool isValid = true;

					switch (headers[i])
					{
						case "Esn": this.EsnIndex = i; break;
						case "UnixTime": this.UnixTimeIndex = i; break;
						case "Timestamp": this.TimestampIndex = i; break;
						case "MessageLength": this.MessageLengthIndex = i; break;
						case "MessageBytes": this.MessageBytesIndex = i; break;
						default: isValid = false; break;
					}

					// For example "A,Esn,UnixTime,Timestamp,MessageLength,MessageBytes,B" gives
					// MaxIndexUsed 5, because B is unrecognised. A repeated name keeps its last
					// position.
					if (isValid && i > this.MaxIndexUsed) this.MaxIndexUsed = i;
				}

				// ProcessGdfData catches this exception and treats the file as not being GDF.
				if (this.EsnIndex == -1 || this.UnixTimeIndex == -1 || this.TimestampIndex == -1 ||
					this.MessageLengthIndex == -1 || this.MessageBytesIndex == -1)
				{
					throw new ArgumentException(@"A required column is missing from the file.");
				}
			}
		}

		public static string GdfHeaderRow
		{
			get { return GdfColumnInfo.GDF_HEADER_ROW; }
		}

		/// <summary>
		/// Accepts a name made of an ESN starting with "2-", one whitespace character, eight
		/// digits, an underscore, six digits and a .gdf extension in any letter case.
		/// </summary>
		private static readonly Regex tdcGdfNamingConvention = new Regex(@"^2\-\d+\s\d{8}_\d{6}\.[gG][dD][fF]$", RegexOptions.Compiled | RegexOptions.Singleline);
		/// <summary>
		/// Returns the ESN prefix of a matching name only when its 15-character time part parses
		/// with DateFormatInFilename and lies strictly between UnixTime.MinDateTime and
		/// MaxDateTimeEx; otherwise it returns an empty string.
		/// </summary>
		private static string GetEsnStringFromAutonamedFile(string filename)
		{
			string esn = string.Empty;

			string f = Path.GetFileName(filename);
			if (tdcGdfNamingConvention.IsMatch(f))
			{
				string[] parts = f.Split(' ');
				DateTime startTime;
				// If the separator is a tab rather than a space, Split(' ') gives one part and the
				// ESN stays empty. Substring(0, 15) drops the ".gdf" extension.
				if (parts.Length == 2 && 
					DateTime.TryParseExact(parts[1].Substring(0, 15), GlobalstarDataSet.DateFormatInFilename, CultureInfo.InvariantCulture, DateTimeStyles.None, out startTime) && 
					startTime.CompareTo(UnixTime.MinDateTime) > 0 && startTime.CompareTo(UnixTime.MaxDateTimeEx) < 0) esn = parts[0];
			}

			return esn;
		}

		/// <summary>
		/// Gives names in the shape GetEsnStringFromAutonamedFile recognises when the ESN string
		/// starts with "2-".
		/// </summary>
		public static string AutoNameGdfFile(string esnString, DateTime downloadTime)
		{
			return esnString + @" " + downloadTime.ToString(GlobalstarDataSet.DateFormatInFilename,CultureInfo.InvariantCulture) + @".gdf";
		}

        /// <summary>
        /// Writes the header and the ESN's messages in time order to a temporary file, then copies
        /// it over the target, replacing any existing file. The Dictionary indexer throws
        /// KeyNotFoundException for an ESN with no messages.
        /// </summary>
        public void WriteGdfRecordsToFile(uint esn, string filename)
        {
			string tempFilename = GetTempFileHelper.GetTempFileName();
			using (StreamWriter sw = new StreamWriter(tempFilename))
			{
				sw.WriteLine(GlobalstarDataSet.GdfColumnInfo.GDF_HEADER_ROW);
				foreach (StuMessage m in esnToMessageList[esn])
				{
					sw.WriteLine(m.ToGdfRecordString());
				}
			}
			File.Copy(tempFilename, filename, true);
			File.Delete(tempFilename);
		}
		/// <summary>
		/// Orders messages by Unixtime alone. A BinarySearch hit therefore means a message with the
		/// same time exists, whatever its payload.
		/// </summary>
		private class CompareStuMessageTimes : IComparer<StuMessage>
		{
			public int Compare(StuMessage message1, StuMessage message2)
			{
				return message1.Unixtime.CompareTo(message2.Unixtime);
			}
		}
		private readonly CompareStuMessageTimes compareTimes = new CompareStuMessageTimes();

		/// <summary>
		/// Each list is ascending by Unixtime with no equal times. Every parser keeps this by
		/// inserting at ~index only when BinarySearch misses.
		/// </summary>
		private Dictionary<uint, List<StuMessage>> esnToMessageList;

		/// <summary>
		/// Chooses whether packed records carry the Timestamp or the corrected Unixtime.
		/// </summary>
		private bool useTimestampField;

		public GlobalstarDataSet(bool useTimestampField)
			: base()
        {
			esnToMessageList = new Dictionary<uint, List<StuMessage>>();

			this.useTimestampField = useTimestampField;
		}
		
		/// <summary>
		/// The XML step counts parsed stuMessages blocks, not messages. A body holding a valid
		/// block whose messages all fail still returns true without trying TSV or CSV. An empty
		/// body returns true. A non-empty body returns false only when all three parsers add
		/// nothing.
		/// </summary>
		public bool AddData(string username, long uId, string bodyText)
		{
			int stuMessages, messageCount;
			ProcessXmlData(username, uId, bodyText, out stuMessages, out messageCount);
			if (stuMessages == 0)
			{
				int mc;
				ProcessTsvComtechData(username, uId, bodyText, out mc);
				if (mc == 0)
				{
					int lc;
					ProcessCsvLogData(username, uId, bodyText, out lc);
					if (lc == 0 && bodyText.Length > 0) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Falls back to text parsing whenever GDF adds no message. This includes a non-GDF header
		/// and a GDF file whose rows all duplicate stored times.
		/// </summary>
		public bool AddData(string filename)
		{
			int messageCount = 0;
			ProcessGdfData(filename, out messageCount);
			if (messageCount > 0) return true;

			return AddData(string.Empty,0,File.ReadAllText(filename));
		}

		private const string DateFormatInFilename = @"yyyyMMdd_HHmmss";
		/// <summary>
		/// Rows are skipped silently when they have too few parts, an unparseable ESN, a time not
		/// in yyyy.MM.dd HH:mm:ss or converting to 0, a bad length or bad hex. Email and uId are
		/// not read back and are stored as empty and 0.
		/// </summary>
		private void ProcessGdfData(string filename, out int messageCount)
		{
			messageCount = 0;
			GdfColumnInfo colInfo = null;
			using(StreamReader sr = new StreamReader(filename))
			{
				try
				{
					colInfo = new GdfColumnInfo(sr.ReadLine());				
				}
				catch (ArgumentException) { }
				
				if(colInfo != null)
				{
					while(!sr.EndOfStream)
					{
						// Plain comma split with no quote handling, so a quoted field that
						// contains a comma shifts every later column.
						string[] parts = sr.ReadLine().Split(',');
						if(parts.Length > colInfo.MaxIndexUsed)
						{
							// uint.MaxValue marks a failed ESN parse, since any exception from
							// ParseEsn is swallowed.
							uint esn = uint.MaxValue;
							try
							{
								esn = DataFormat.ParseEsn(parts[colInfo.EsnIndex].Trim('"'));
							}
							catch(Exception){ }

							DateTime t;

							if (esn != uint.MaxValue &&
								DateTime.TryParseExact(parts[colInfo.UnixTimeIndex].Trim('"'), @"yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
							{
								uint unixTime;
								if ((unixTime = UnixTime.ConvertDateTimeEx(t)) > 0 &&
									DateTime.TryParseExact(parts[colInfo.TimestampIndex].Trim('"'), @"yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
								{
									uint timestamp;
									if ((timestamp = UnixTime.ConvertDateTimeEx(t)) > 0)
									{
										int l;
										// Length must be a multiple of 9 from 9 to 144 bytes, for
										// example 18.
										if (int.TryParse(parts[colInfo.MessageLengthIndex], NumberStyles.Any, CultureInfo.InvariantCulture, out l) && l > 0 && l <= 144 && l % 9 == 0)
										{
											string data;
											// Each byte is two hex digits plus one separator, with
											// no separator after the last byte: 9 bytes gives
											// 9*3-1 = 26 characters. The separator characters
											// themselves are not checked.
											if ((data = parts[colInfo.MessageBytesIndex].Trim().Trim('"')).Length == l * 3 - 1)
											{
												byte[] dataBytes = new byte[l];
												bool isValid = true;
												for (int i = 0; i < l && isValid; i++)
												{
													if (!byte.TryParse(data.Substring(i * 3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out dataBytes[i]))
													{
														isValid = false;
													}
												}
												if (isValid)
												{
													if (!esnToMessageList.ContainsKey(esn))
													{
														esnToMessageList.Add(esn, new List<StuMessage>());
													}

													StuMessage m = new StuMessage(string.Empty,0,esn,unixTime,timestamp,dataBytes);

													// A negative result is the bitwise complement of the
													// insertion point, which keeps the list sorted. A
													// non-negative result means a duplicate time, and
													// the row is ignored.
													int i = esnToMessageList[esn].BinarySearch(m,compareTimes);
													if (i < 0)
													{
														esnToMessageList[esn].Insert(~i, m);
														++messageCount;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// One message: the ESN, unix time and timestamp as uint seconds, the raw payload bytes,
		/// and the source email address and uId.
		/// </summary>
		private class StuMessage
		{
			private uint esnValue;
			private uint unixTime;
			private uint timestamp;
			private byte[] payload;
			private string emailAddress;
			private long uId;

			public StuMessage (string emailAddress, long uId, uint esn, uint unixTime, uint timeStamp, byte[] payload)
            {
				this.emailAddress = emailAddress;
				this.uId = uId;

				this.esnValue = esn;
				this.unixTime = unixTime;
				this.timestamp = timeStamp;
				this.payload = payload;
			}

			/// <summary>
			/// Parses the XML string fields. Any exception from the ParseEsn call propagates to the
			/// caller.
			/// </summary>
			public StuMessage(string emailAddress, long uId, string esnString, string unixTime, string timestamp, string payload)
			{
				this.emailAddress = emailAddress;
				this.uId = uId;
				this.esnValue = DataFormat.ParseEsn(esnString);
				if (!uint.TryParse(unixTime, NumberStyles.Any, CultureInfo.InvariantCulture, out this.unixTime))
				{
					throw new ArgumentException(@"Invalid unixtime");
				}

				try
				{
					// Reads the first 19 characters as dd/MM/yyyy HH:mm:ss. On any failure,
					// including an empty string where Substring throws, the timestamp falls back
					// to the unix time.
					this.timestamp = UnixTime.ConvertDateTimeEx(DateTime.ParseExact(timestamp.Substring(0, @"dd/MM/yyyy HH:mm:ss".Length), @"dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
				}
				catch (Exception)
				{
					this.timestamp = this.unixTime;
				}			

				// Except for ESN "1-1", the text including "0x" must be 20 to 290 characters. For
				// example "0x" plus 36 hex digits is 38 characters, giving 18 bytes.
				if(!payload.StartsWith(@"0x") || ((esnString != @"1-1") && (payload.Length < 20 || payload.Length > 290)))
				{
					throw new ArgumentException(@"Invalid payload");
				}
				// With an odd number of hex digits, integer division drops the last digit.
				this.payload = new byte[(payload.Length - 2) / 2];
				for (int i = 0; i < this.payload.Length; i++)
				{
					if (!byte.TryParse(payload.Substring((2 + i * 2), 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out this.payload[i]))
					{
						throw new ArgumentException(@"Invalid payload");
					}
				}
			}

			public uint EsnValue
			{
				get { return this.esnValue; }
			}

			public uint Unixtime
			{
				get { return this.unixTime; }
			}

			public uint Timestamp
			{
				get { return this.timestamp; }
			}

			public byte[] Payload
			{
				get { return this.payload; }
			}

			public string EmailAddress
			{
				get { return this.emailAddress; }
			}

			public long UId
			{
				get { return this.uId; }
			}

			/// <summary>
			/// The correction is applied only when the time exceeds it, so the uint cannot wrap:
			/// 1000 becomes 977, while 20 stays 20.
			/// </summary>
			public string ToPackedMessageRecordString(bool useTimestampField)
			{
				uint time = 0;
				if (useTimestampField)
				{
					time = timestamp;
				}
				else
				{
					time = this.unixTime;
					if (time > GlobalstarDataSet.MESSAGE_TIME_CORRECTION)
					{
						time -= GlobalstarDataSet.MESSAGE_TIME_CORRECTION;
					}
				}
				return string.Format(CultureInfo.InvariantCulture, "packedMessageRecord,{0},,,,1,{1},,{2},,,", time.ToString(), this.esnValue.ToString(), DataFormat.FormatArrayHex(this.Payload));
			}

			/// <summary>
			/// Fields follow GDF_HEADER_ROW order, with both times written in the yyyy.MM.dd
			/// HH:mm:ss form that ProcessGdfData parses.
			/// </summary>
			public string ToGdfRecordString()
			{
				return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}",
					this.emailAddress,
					this.uId,
					DataFormat.FormatGlobalstarEsn(this.esnValue),
					UnixTime.ConvertUnixTimeEx(this.unixTime).ToString(@"yyyy.MM.dd HH:mm:ss",CultureInfo.InvariantCulture),
					UnixTime.ConvertUnixTimeEx(this.timestamp).ToString(@"yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture),
					this.payload.Length,
					DataFormat.FormatArrayHex(this.payload));
			}
		}

		protected void ResetData()
		{
			esnToMessageList.Clear();
		}

		/// <summary>
		/// ESN keys widened to long, in dictionary enumeration order rather than sorted.
		/// </summary>
		public long[] TransmittersLong
		{
			get
			{
				uint[] transmitters = new uint[esnToMessageList.Keys.Count];
				esnToMessageList.Keys.CopyTo(transmitters, 0);

				long[] transmittersLong = new long[transmitters.Length];
				for (int i = 0; i < transmittersLong.Length; i++)
				{
					transmittersLong[i] = transmitters[i];
				}

				return transmittersLong;
			}
		}

		/// <summary>
		/// Both bounds move forward by the correction, unless they are the MinValue/MaxValue
		/// sentinels; AddSeconds on MaxValue would throw. Filtering compares stored Unixtime and
		/// includes both ends. So a message stored at T+23, which a packed record prints as T,
		/// falls inside a window starting at T.
		/// </summary>
		public string GetRecords(long esn, DateTime startDate, DateTime endDate)
		{
			if (startDate != DateTime.MinValue && startDate != DateTime.MaxValue)
			{
				startDate = startDate.AddSeconds(GlobalstarDataSet.MESSAGE_TIME_CORRECTION);
			}
			if (endDate != DateTime.MinValue && endDate != DateTime.MaxValue)
			{
				endDate = endDate.AddSeconds(GlobalstarDataSet.MESSAGE_TIME_CORRECTION);
			}
			
			// Rejects values that the uint dictionary key cannot represent.
			if (esn < 0 || esn > uint.MaxValue)
			{
				throw new ArgumentOutOfRangeException();
			}
			uint e = (uint)esn;

			StringBuilder records = new StringBuilder();
			if (esnToMessageList.ContainsKey(e))
			{
				foreach(StuMessage m in esnToMessageList[e])
				{
					DateTime d = UnixTime.ConvertUnixTimeEx(m.Unixtime);
					if(d.CompareTo(startDate) >= 0 && d.CompareTo(endDate) <= 0)
					{	
						records.Append(m.ToPackedMessageRecordString(useTimestampField));
						records.Append('\n');
					}
				}
			}

			return records.ToString();
		}

		/// <summary>
		/// With no matching records, trimming leaves an empty string, so the result is a
		/// one-element array holding "".
		/// </summary>
		public string[] GetRecordsArray(long esn, DateTime startDate, DateTime endDate)
		{
			return GetRecords(esn, startDate, endDate).TrimEnd('\n').Split('\n');
		}

		public string[] Transmitters
		{
			get
			{
				long[] transmittersLong = TransmittersLong;
				string[] transmitters = new string[transmittersLong.Length];
				for (int i = 0; i < transmittersLong.Length; i++)
				{
					transmitters[i] = transmittersLong[i].ToString(CultureInfo.InvariantCulture);
				}
				return transmitters;
			}
		}

		/// <summary>
		/// The ESN must be a plain decimal uint; uint.Parse throws on dashed forms.
		/// </summary>
		public string GetRecords(string esn, DateTime startDate, DateTime endDate)
		{
			return GetRecords((long)uint.Parse(esn, CultureInfo.InvariantCulture), startDate, endDate);
		}

		public string[] GetRecordsArray(string esn, DateTime startDate, DateTime endDate)
		{
			return GetRecordsArray((long)uint.Parse(esn, CultureInfo.InvariantCulture), startDate, endDate);
		}

		/// <summary>
		/// Each &lt;stuMessages ...&lt;/stuMessages&gt; span is cut out and loaded as its own
		/// document. Setting XmlResolver to null stops external resources from being fetched.
		/// Scanning stops at the first span without a closing tag or that fails to load.
		/// </summary>
		private void ProcessXmlData(string username, long uId, string contents, out int stuMessagesElements, out int messageCount)
		{
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			stuMessagesElements = 0;
			messageCount = 0;

			int index = 0;
			while (true)
			{
				int stuMessagesStart = contents.IndexOf(@"<stuMessages", index);
				if (stuMessagesStart == -1) break;
				index = contents.IndexOf(@"</stuMessages>", stuMessagesStart);
				if (index == -1) break;
				index += @"</stuMessages>".Length;
				try
				{
					xml.LoadXml(contents.Substring(stuMessagesStart, index - stuMessagesStart));
				}
				catch (XmlException)
				{
					break; //for now we are stopping as soon as problem detected
				}
				// Counts loaded blocks even when none of their messages is accepted; AddData
				// relies on this count.
				++stuMessagesElements;

				XmlAttribute a = xml.DocumentElement.Attributes[@"timeStamp"];
				// The block's timeStamp attribute is shared by every message inside that block.
				string timestamp = a == null ? string.Empty : a.Value;

				foreach (XmlNode stuMessage in xml.DocumentElement.ChildNodes)
				{
					string esn = string.Empty;
					string unixTime = string.Empty;
					string payload = string.Empty;
					foreach (XmlNode n in stuMessage.ChildNodes)
					{
						switch (n.Name)
						{
							case "esn":
								esn = n.InnerText;
								break;
							case "unixTime":
								unixTime = n.InnerText;
								break;
							case "payload":
								payload = n.InnerText;
								break;
						}
					}
					// Children that lack an esn, unixTime or payload element, or have an empty
					// one, are skipped. Invalid values throw ArgumentException, which is caught so
					// only that message is dropped.
					if (esn.Length > 0 && unixTime.Length > 0 && payload.Length > 0)
					{
						try
						{
							StuMessage m = new StuMessage(username, uId, esn, unixTime, timestamp, payload);
							if (!esnToMessageList.ContainsKey(m.EsnValue))
							{
								esnToMessageList.Add(m.EsnValue, new List<StuMessage>());
							}
							int i = esnToMessageList[m.EsnValue].BinarySearch(m, compareTimes);
							if (i < 0)
							{
								this.esnToMessageList[m.EsnValue].Insert(~i, m);
								++messageCount;
							}
						}
						catch (ArgumentException) { }
					}
				}
			}
		}

		/// <summary>
		/// Runs three independent regex passes over the whole text. In each, the payload must be 18
		/// to 288 hex digits in steps of 18, which is 9 to 144 bytes. Any exception drops just that
		/// line. Timestamp is set equal to unix time.
		/// </summary>
		private void ProcessTsvComtechData(string username, long uId, string contents, out int messageCount)
		{
			messageCount = 0;

			Match m;
			for (m = rawTsvLine.Match(contents); m.Success; m = m.NextMatch())
			{
				// For example 36 hex digits is accepted as 18 bytes, while 20 is rejected.
				if (m.Groups[3].Length >= 18 && m.Groups[3].Length <= 288 && (m.Groups[3].Length % 18) == 0)
				{
					try
					{
						uint unixTime = UnixTime.ConvertDateTimeEx(DateTime.ParseExact(m.Groups[1].Value, @"yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
						uint esn = DataFormat.ParseEsn(m.Groups[2].Value);
						byte[] payload = new byte[m.Groups[3].Length / 2];
						for (int i = 0; i < payload.Length; i++)
						{
							payload[i] = byte.Parse(m.Groups[3].Value.Substring(i * 2, 2), NumberStyles.HexNumber);
						}
						if (!esnToMessageList.ContainsKey(esn))
						{
							esnToMessageList.Add(esn, new List<StuMessage>());
						}
						StuMessage s = new StuMessage(username, uId, esn, unixTime, unixTime, payload);
						int index = esnToMessageList[esn].BinarySearch(s, compareTimes);
						if (index < 0)
						{
							esnToMessageList[esn].Insert(~index, s);
							++messageCount;
						}
					}
					catch (Exception) { }
				}
			}

			for (m = decodedTsvLine.Match(contents); m.Success; m = m.NextMatch())
			{
				if (m.Groups[2].Length >= 18 && m.Groups[2].Length <= 288 && (m.Groups[2].Length % 18) == 0)
				{
					try
					{
						uint unixTime = UnixTime.ConvertDateTimeEx(DateTime.ParseExact(m.Groups[3].Value, @"yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
						uint esn = DataFormat.ParseEsn(m.Groups[1].Value);
						byte[] payload = new byte[m.Groups[2].Length / 2];
						for (int i = 0; i < payload.Length; i++)
						{
							payload[i] = byte.Parse(m.Groups[2].Value.Substring(i * 2, 2), NumberStyles.HexNumber);
						}
						if (!esnToMessageList.ContainsKey(esn))
						{
							esnToMessageList.Add(esn, new List<StuMessage>());
						}
						StuMessage s = new StuMessage(username, uId, esn, unixTime, unixTime, payload);
						int index = esnToMessageList[esn].BinarySearch(s, compareTimes);
						if (index < 0)
						{
							esnToMessageList[esn].Insert(~index, s);
							++messageCount;
						}
					}
					catch (Exception) { }
				}
			}

			for (m = emailTsvLine.Match(contents); m.Success; m = m.NextMatch())
			{
				if (m.Groups[4].Length >= 18 && m.Groups[4].Length <= 288 && (m.Groups[4].Length % 18) == 0)
				{
					try
					{
						int l = int.Parse(m.Groups[3].Value, NumberStyles.Any, CultureInfo.InvariantCulture);
						// The declared byte count must equal half the hex length; otherwise
						// continue skips the line.
						if (l * 2 != m.Groups[4].Length) continue;
						// This layout carries the unix time directly in decimal, so no date
						// parsing is needed.
						uint unixTime = uint.Parse(m.Groups[2].Value, NumberStyles.Any, CultureInfo.InvariantCulture);
						uint esn = DataFormat.ParseEsn(m.Groups[1].Value);
						byte[] payload = new byte[m.Groups[4].Length / 2];
						for (int i = 0; i < payload.Length; i++)
						{
							payload[i] = byte.Parse(m.Groups[4].Value.Substring(i * 2, 2), NumberStyles.HexNumber);
						}
						if (!esnToMessageList.ContainsKey(esn))
						{
							esnToMessageList.Add(esn, new List<StuMessage>());
						}
						StuMessage s = new StuMessage(username, uId, esn, unixTime, unixTime, payload);
						int index = esnToMessageList[esn].BinarySearch(s, compareTimes);
						if (index < 0)
						{
							esnToMessageList[esn].Insert(~index, s);
							++messageCount;
						}
					}
					catch (Exception) { }
				}
			}
		}

		/// <summary>
		/// Lines are split only on CRLF. A final line without a trailing CRLF is never read, and
		/// LF-only text yields nothing. Six-field rows are date, time, hex ESN, an unused field,
		/// hex length and bytes; five-field rows lack the unused field.
		/// </summary>
		private void ProcessCsvLogData(string username, long uId, string contents, out int messageCount)
		{
			messageCount = 0;

			int startIndex = 0;
			int endIndex = contents.IndexOf("\r\n");
			while (endIndex != -1)
			{
				string[] lineParts = contents.Substring(startIndex, endIndex - startIndex).Split(',');
				if (lineParts.Length == 6)
				{
					DateTime d;
					uint esn;
					int length;
					// The length is hex, so "12" means 18 bytes and needs 18*3-1 = 53 characters
					// of payload text.
					if (DateTime.TryParseExact(lineParts[0] + @" " + lineParts[1], @"yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) &&
						uint.TryParse(lineParts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out esn) &&
						int.TryParse(lineParts[4], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length) &&
						(length % 9) == 0 && length >= 9 && length <= 144 && lineParts[5].Length == (length * 3 - 1))
					{
						byte[] payload = new byte[length];
						int i;
						for (i = 0; i < length; i++)
						{
							if (!byte.TryParse(lineParts[5].Substring(i * 3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out payload[i]))
							{
								break;
							}
						}
						// i reaches length only when every byte parsed.
						if (i == length)
						{
							if (!esnToMessageList.ContainsKey(esn))
							{
								esnToMessageList.Add(esn, new List<StuMessage>());
							}
							uint unixTime = UnixTime.ConvertDateTimeEx(d); //time recorded in the file is the download time
							uint timestamp = unixTime + GlobalstarDataSet.MESSAGE_TIME_CORRECTION; //this is not the correct timestamp of the message (which is unrecoverable); instead it is the download time + MESSAGE_TIME_CORRECTION to match the TDC MessageLoggerForm
							// The arguments are swapped on purpose. The stored Unixtime is
							// download time d+23 and Timestamp is d, so a packed record without
							// the timestamp field prints d+23-23 = d.
							StuMessage m = new StuMessage(username, uId, esn, timestamp, unixTime, payload);
							int index = esnToMessageList[esn].BinarySearch(m, compareTimes);
							if (index < 0)
							{
								this.esnToMessageList[esn].Insert(~index, m);
								++messageCount;
							}
						}
					}
				}
				else if (lineParts.Length == 5)
				{
					DateTime d;
					uint esn;
					int length;
					if (DateTime.TryParseExact(lineParts[0] + @" " + lineParts[1], @"yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) &&
						uint.TryParse(lineParts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out esn) &&
						int.TryParse(lineParts[3], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length) &&
						(length % 9) == 0 && length >= 9 && length <= 144 && lineParts[4].Length == (length * 3 - 1))
					{
						byte[] payload = new byte[length];
						int i;
						for (i = 0; i < length; i++)
						{
							if (!byte.TryParse(lineParts[4].Substring(i * 3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out payload[i]))
							{
								break;
							}
						}
						if (i == length)
						{
							if (!esnToMessageList.ContainsKey(esn))
							{
								esnToMessageList.Add(esn, new List<StuMessage>());
							}
							uint unixTime = UnixTime.ConvertDateTimeEx(d); //time recorded in the file is the download time
							uint timestamp = unixTime + GlobalstarDataSet.MESSAGE_TIME_CORRECTION; //this is not the correct timestamp of the message (which is unrecoverable); instead it is the download time + MESSAGE_TIME_CORRECTION to match the TDC MessageLoggerForm
							StuMessage m = new StuMessage(username, uId, esn, timestamp, unixTime, payload);
							int index = esnToMessageList[esn].BinarySearch(m, compareTimes);
							if (index < 0)
							{
								this.esnToMessageList[esn].Insert(~index, m);
								++messageCount;
							}
						}
					}
				}

				// Skips the two CRLF characters so the next search starts at the following line.
				startIndex = endIndex + "\r\n".Length;

				endIndex = contents.IndexOf("\r\n", startIndex);
			}
		}
    }
}
