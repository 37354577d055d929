/*
 * Downloads satellite unit messages from a mail account (IMAP or POP) or a web service, turns them
 * into one data file per unit, and optionally forwards priority Iridium messages by SMTP. A
 * factory picks the account kind and seeds the resume state; the setters add sending and
 * forwarding settings; Start then records the owner thread and the start time and runs Run on a
 * background thread. Run passes each downloaded message into a shared Globalstar data set or SBD
 * list, writes the files, forwards, and posts DownloadComplete or DownloadError to the owner. The
 * resume properties advance as messages are taken, so a caller can read them afterwards and pass
 * them to the next instance's factory. Every Progress call checks the cancellation token, and all
 * protocol and POST logs go into one MemoryStream guarded by a lock on that stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using Newtonsoft.Json.Linq;
using Zennetia.Tpp;
using Zennetia.Utils;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Downloads Globalstar and Iridium data from e-mail and web accounts into .gdf and .idf files
    /// on a worker thread, forwards priority Iridium messages by SMTP, and reports on the thread of
    /// the window that started it. One instance makes one attempt; Dispose cancels it.
    /// <para>
    /// Globalstar: the text parts of each message go to GlobalstarDataSet.AddData. Iridium: each
    /// attachment named "&lt;IMEI&gt;_&lt;MOMSN&gt;.sbd" is one SBD payload, its time the body's
    /// "Time of Session (UTC): ..." line, else the message's date.
    /// </para>
    /// <para>
    /// Web accounts take a JSON POST. ZennetiaWeb (AppSettings.ZennetiaWebDownloadUrl):
    /// {user, password, type: "globalstar"|"iridium", rowId, accessId, updateTime} answered by
    /// {result, rows: [{rowId, unit, time, payload}], accessId, updateTime, more}. LiNC
    /// (AppSettings.LiNCServiceUrl): {user, password, start, end, since} answered by
    /// {messages: [{imei, time, payload}], more}. Times are Unix seconds, payloads hex.
    /// </para>
    /// </summary>
    public class EmailDownloader : IDisposable
    {
        /// <summary>
        /// The first and the last day a LiNC download can cover.
        /// </summary>
        public static readonly DateTime ConstantLiNCFirstDate = new DateTime(2000, 1, 1);

        /// <summary>
        /// These two dates are the defaults of LiNCFirstDate and LiNCEndDate, which DownloadWeb
        /// sends as "start" and "end" in yyyy-MM-dd form.
        /// </summary>
        public static readonly DateTime ConstantLiNCEndDate = new DateTime(2099, 12, 31);

        /// <summary>
        /// The most messages one attempt downloads; the rest wait for the next with MoreToDownloadFlag set.
        /// </summary>
        private const int MAX_MESSAGES = 1000;

        /// <summary>
        /// Set once by the factory: Imap and Pop read mail through MailKit and AddMessage, while
        /// the two web kinds go through DownloadWeb; Run also uses it to choose which phases
        /// allPhases announces.
        /// </summary>
        private enum AccountKind { Imap, Pop, ZennetiaWeb, LiNC }

        /// <summary>
        /// One forwarding rule, copied on the window's thread.
        /// </summary>
        private class Rule
        {
            /// <summary>
            /// A bit set of types: Forward pairs a rule with a message when the AND of this and the
            /// message's type is nonzero.
            /// </summary>
            public SpecialMessageType Types;
            public string[] Addresses;
            /// <summary>
            /// SubjectFlag decides whether the mail gets a subject plus a full body or only the
            /// subject as its body; AllUnits skips the Transmitters match altogether.
            /// </summary>
            public bool SubjectFlag, GoogleLinkFlag, AllUnits;
            public Transmitter[] Transmitters;
        }

        /// <summary>
        /// One payload of one unit, filled in by both the mail path and the web path; Time is in
        /// Unix seconds and is used to order rows in the .idf file and in forwarding.
        /// </summary>
        private class SbdMessage
        {
            public string Imei;
            public uint Time;
            public byte[] Payload;
        }

        /// <summary>
        /// Group 1 holds the 15-digit IMEI; the number after the underscore is matched but not
        /// kept, and case is ignored, so "123456789012345_42.SBD" gives the IMEI "123456789012345".
        /// </summary>
        private static readonly Regex sbdAttachment = new Regex(@"^([0-9]{15})_[0-9]+\.sbd$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// The weekday is matched but not captured; the groups are the month name, a one- or
        /// two-digit day, the time and the year, which AddMessage joins with spaces and parses with
        /// "MMM d HH:mm:ss yyyy".
        /// </summary>
        private static readonly Regex sessionTime = new Regex(@"Time of Session \(UTC\):\s*\w{3}\s+(\w{3})\s+(\d{1,2})\s+(\d{2}:\d{2}:\d{2})\s+(\d{4})", RegexOptions.Compiled);

        /// <summary>
        /// The arguments are the sender, the current phase, every phase of this attempt, the step
        /// and the total; the total is 0 for phases that are not counted.
        /// </summary>
        public Action<EmailDownloader, EmailPhase, EmailPhase, int, int> ReportProgress;
        /// <summary>
        /// The file array and the unit array are built together in Run, so the entries at the same
        /// index belong to the same unit.
        /// </summary>
        public Action<EmailDownloader, GeneratedFile[], string[]> DownloadComplete;
        /// <summary>
        /// Gets only the exception's message, and is not posted when the attempt was cancelled.
        /// </summary>
        public Action<EmailDownloader, string> DownloadError;

        private readonly TxParametersType txType;
        private readonly AccountKind kind;
        private readonly string folder, user, password;
        private readonly bool newDataOnly;
        /// <summary>
        /// Only the mail kinds set server and port; the web kinds post to URLs from AppSettings.
        /// DownloadImap compares imapFolder with "Inbox" without regard to case.
        /// </summary>
        private string server, imapFolder = "Inbox";
        private int port;

        /// <summary>
        /// A null smtpServer turns forwarding off: both Start and Run check it along with the rule
        /// count.
        /// </summary>
        private string smtpServer, smtpUser, smtpPassword, smtpFrom;
        private int smtpPort;
        private bool smtpSsl, smtpDefaultCredentials;
        /// <summary>
        /// An empty list also turns forwarding off; SetForwardEmailGroups replaces it as a whole.
        /// </summary>
        private List<Rule> rules = new List<Rule>();
        /// <summary>
        /// The array is stored as given, so the PreviousMortalityFlag changes that MortalityIsNew
        /// makes are made on the caller's own objects.
        /// </summary>
        private IridiumMortalityPriorityBugInfo[] mortalityWorkaround = new IridiumMortalityPriorityBugInfo[0];
        /// <summary>
        /// Seeded only for Iridium in the constructor, updated by MortalityIsNew, and handed out as
        /// a copy through KnownMortalities.
        /// </summary>
        private List<string> knownMortalities = new List<string>();
        /// <summary>
        /// Filled only in Start and only when forwarding is set up; Forward skips any message whose
        /// IMEI is not in it.
        /// </summary>
        private PttParameters[] iridiumUnits = new PttParameters[0];

        private OwnerCallbacks callbacks;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly MemoryStream mailLog = new MemoryStream();
        /// <summary>
        /// Set at the top of Run before the first Progress call, because every progress report
        /// carries it.
        /// </summary>
        private EmailPhase allPhases;

        private EmailDownloader(TxParametersType txType, AccountKind kind, string folder, string user, string password, bool newDataOnly)
        {
            this.txType = txType;
            this.kind = kind;
            this.folder = folder;
            this.user = user;
            this.password = password;
            this.newDataOnly = newDataOnly;
            if (txType == TxParametersType.Iridium)
                knownMortalities.AddRange(AppSettings.IridiumWorkaroundMortalities);
        }

        #region Factories

        /// <summary>
        /// The server setting may carry its own port; otherwise 993 is used. lastUid becomes the
        /// floor that DownloadImap applies when newDataOnly is set.
        /// </summary>
        public static EmailDownloader CreateGmailImapDownloader(TxParametersType txType, string folder, string address, string password, bool newDataOnly, long lastUid)
        {
            EmailDownloader d = new EmailDownloader(txType, AccountKind.Imap, folder, address, password, newDataOnly);
            SplitServer(AppSettings.GmailImapServer, 993, out d.server, out d.port);
            d.LastUidDownloaded = lastUid;
            return d;
        }

        /// <summary>
        /// Unlike the Gmail factory, this one also takes a folder name, which DownloadImap opens
        /// instead of the inbox.
        /// </summary>
        public static EmailDownloader CreateCustomImapDownloader(TxParametersType txType, string folder, string server, int port, string imapFolder, string user, string password, bool newDataOnly, long lastUid)
        {
            EmailDownloader d = new EmailDownloader(txType, AccountKind.Imap, folder, user, password, newDataOnly);
            d.server = server;
            d.port = port;
            d.imapFolder = imapFolder;
            d.LastUidDownloaded = lastUid;
            return d;
        }

        /// <summary>
        /// The count and the time together let DownloadPop check whether the inbox still lines up
        /// with the previous attempt.
        /// </summary>
        public static EmailDownloader CreateCustomPopDownloader(TxParametersType txType, string folder, string server, int port, string user, string password, bool newDataOnly, int lastInboxMessageCount, DateTime lastMessageTime)
        {
            EmailDownloader d = new EmailDownloader(txType, AccountKind.Pop, folder, user, password, newDataOnly);
            d.server = server;
            d.port = port;
            d.LastInboxMessageCount = lastInboxMessageCount;
            d.LastMessageTime = lastMessageTime;
            return d;
        }

        /// <summary>
        /// These three values are sent back to the row-based web service; the service's reply
        /// replaces the access id and update time, and the row id advances with the rows received.
        /// </summary>
        public static EmailDownloader CreateZennetiaWebDownloader(TxParametersType txType, string folder, string user, string password, bool newDataOnly, DateTime lastTransmitterUpdateTime, int lastRowId, int lastAccessId)
        {
            EmailDownloader d = new EmailDownloader(txType, AccountKind.ZennetiaWeb, folder, user, password, newDataOnly);
            d.ZennetiaWebTransmitterUpdateTime = lastTransmitterUpdateTime;
            d.ZennetiaWebLastRowId = lastRowId;
            d.ZennetiaWebLastAccessId = lastAccessId;
            return d;
        }

        /// <summary>
        /// This kind always downloads Iridium data, so no type is taken.
        /// </summary>
        public static EmailDownloader CreateLiNCDownloader(string folder, string user, string password, bool newDataOnly, DateTime lastMessageTime, string lastImeiList)
        {
            EmailDownloader d = new EmailDownloader(TxParametersType.Iridium, AccountKind.LiNC, folder, user, password, newDataOnly);
            d.LastMessageTime = lastMessageTime;
            d.LastImeiList = lastImeiList;
            return d;
        }

        #endregion

        #region Results and settings

        /// <summary>
        /// Read only by DownloadWeb, so they must be set before Start to take effect.
        /// </summary>
        public DateTime LiNCFirstDate { get; set; } = ConstantLiNCFirstDate;
        public DateTime LiNCEndDate { get; set; } = ConstantLiNCEndDate;

        /// <summary>
        /// POP and LiNC: the time of the newest message seen (UTC).
        /// </summary>
        public DateTime LastMessageTime { get; private set; }
        /// <summary>
        /// When this attempt started (UTC); also the time in the names of its files.
        /// </summary>
        public DateTime DownloadTime { get; private set; }
        /// <summary>
        /// POP: the number of messages read up to, used as the zero-based index at which the next
        /// attempt starts.
        /// </summary>
        public int LastInboxMessageCount { get; private set; }
        /// <summary>
        /// IMAP: the highest UID passed to AddMessage; it is updated after each message, so it
        /// stays correct if the loop stops midway.
        /// </summary>
        public long LastUidDownloaded { get; private set; }
        public DateTime ZennetiaWebTransmitterUpdateTime { get; private set; }
        public long ZennetiaWebLastRowId { get; private set; }
        public long ZennetiaWebLastAccessId { get; private set; }
        /// <summary>
        /// LiNC: the IMEIs whose messages at LastMessageTime are already downloaded, comma separated.
        /// </summary>
        public string LastImeiList { get; private set; } = string.Empty;
        public string[] KnownMortalities
        {
            // Returns a copy, so callers cannot change the list that the worker updates.
            get { return knownMortalities.ToArray(); }
        }
        /// <summary>
        /// Mail kinds set it when more than MAX_MESSAGES were waiting; web kinds copy the reply's
        /// "more" value.
        /// </summary>
        public bool MoreToDownloadFlag { get; private set; }
        /// <summary>
        /// A forwarding failure is kept here instead of failing the attempt, so the files are still
        /// reported through DownloadComplete.
        /// </summary>
        public Exception ForwardError { get; private set; }
        public string MailLog
        {
            // Takes the same lock as LockedStream and Post, so a read never sees half a write.
            get { lock (mailLog) return Encoding.UTF8.GetString(mailLog.ToArray()); }
        }

        /// <summary>
        /// Port 587 with SSL unless the setting names another port; smtpFrom is set after
        /// SetSendEmailAccount because that call resets it to the configured Iridium sender
        /// address.
        /// </summary>
        public void SetSendEmailAccountGmail(string address, string password)
        {
            string gmailServer;
            int gmailPort;
            SplitServer(AppSettings.GmailSmtpServer, 587, out gmailServer, out gmailPort);
            SetSendEmailAccount(gmailServer, gmailPort, address, password, true);
            smtpFrom = address;
        }

        /// <summary>
        /// With ssl set, Forward uses SSL on connect for port 465 and STARTTLS for any other port.
        /// </summary>
        public void SetSendEmailAccount(string server, int port, string user, string password, bool ssl)
        {
            smtpServer = server;
            smtpPort = port;
            smtpUser = user;
            smtpPassword = password;
            smtpSsl = ssl;
            smtpFrom = AppSettings.IridiumSendEmailAddress;
        }

        /// <summary>
        /// User and password are left empty, and Forward logs in with the process's default network
        /// credentials only when the server advertises authentication.
        /// </summary>
        public void SetSendEmailAccountWindowsDefaultCredentials(string server, int port, bool ssl)
        {
            SetSendEmailAccount(server, port, string.Empty, string.Empty, ssl);
            smtpDefaultCredentials = true;
        }

        public void SetForwardEmailGroups(ForwardEmailGroupCollection groups)
        {
            // Each group is copied into a Rule, so the worker thread never reads the group
            // collection itself.
            rules = groups.Cast<ForwardEmailGroup>().Select(g => new Rule
            {
                Types = g.MessageTypes,
                Addresses = g.DestinationAddresses,
                SubjectFlag = g.SubjectFlag,
                GoogleLinkFlag = g.GoogleLinkFlag,
                AllUnits = g.AllUnitsFlag,
                Transmitters = g.Transmitters
            }).ToList();
        }

        public void SetIridiumMortalityWorkaround(IridiumMortalityPriorityBugInfo[] workaround)
        {
            mortalityWorkaround = workaround;
        }

        #endregion

        /// <summary>
        /// Starts the attempt; the callbacks run on the owner's thread.
        /// </summary>
        public void Start(ISynchronizeInvoke owner)
        {
            // Must exist before the thread starts, because Progress and the final result are
            // posted through it.
            callbacks = new OwnerCallbacks(owner);
            // The same condition as in Run: the active Iridium units are read only when forwarding
            // will run.
            if (txType == TxParametersType.Iridium && smtpServer != null && rules.Count > 0)
                iridiumUnits = AppSettings.AllPttParameters.RetrieveAllActive(TxParametersType.Iridium);
            // Set before the thread starts, so every file of the attempt carries the same time in
            // its name.
            DownloadTime = DateTime.UtcNow;
            // A background thread does not keep the process alive after the window closes.
            new Thread(Run) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Cancels the attempt and drops its callbacks; safe from inside a callback.
        /// </summary>
        public void Dispose()
        {
            // callbacks is null when Dispose comes before Start. Dropping them first means nothing
            // more reaches the owner; the cancel then makes the next Progress call throw.
            if (callbacks != null)
                callbacks.Dispose();
            cancel.Cancel();
        }

        private void Progress(EmailPhase phase, int step, int total)
        {
            // This is the only cancellation point between network calls; the throw reaches Run's
            // catch, which stays silent once cancellation has been requested.
            cancel.Token.ThrowIfCancellationRequested();
            // Copied into a local so the posted closure carries the value as it stood at this
            // call.
            EmailPhase all = allPhases;
            callbacks.Post(() => ReportProgress?.Invoke(this, phase, all, step, total));
        }

        private void Run()
        {
            try
            {
                GlobalstarDataSet globalstar = new GlobalstarDataSet(false);
                List<SbdMessage> sbd = new List<SbdMessage>();
                // The same condition that made Start load iridiumUnits, so Forward never runs
                // without them.
                bool forward = txType == TxParametersType.Iridium && smtpServer != null && rules.Count > 0;
                // For example, IMAP with forwarding announces Connect, LogIn, SelectFolder,
                // SearchMessages, DownloadMessages, Disconnect, AnalyzeMessages and
                // ForwardMessages; a web kind without forwarding announces only Connect,
                // DownloadMessages and AnalyzeMessages.
                allPhases = (kind == AccountKind.Imap ? EmailPhase.Connect | EmailPhase.LogIn | EmailPhase.SelectFolder | EmailPhase.SearchMessages | EmailPhase.DownloadMessages | EmailPhase.Disconnect
                    : kind == AccountKind.Pop ? EmailPhase.Connect | EmailPhase.LogIn | EmailPhase.SearchMessages | EmailPhase.DownloadMessages | EmailPhase.Disconnect
                    : EmailPhase.Connect | EmailPhase.DownloadMessages) | EmailPhase.AnalyzeMessages | (forward ? EmailPhase.ForwardMessages : EmailPhase.None);

                // Binds both collections, so the mail methods only pass a message and its id, and
                // AddMessage chooses the target by txType.
                Action<MimeMessage, long> add = (message, uid) => AddMessage(message, uid, globalstar, sbd);
                if (kind == AccountKind.Imap)
                    DownloadImap(add);
                else if (kind == AccountKind.Pop)
                    DownloadPop(add);
                else
                    DownloadWeb(globalstar, sbd);

                // Also a cancellation check before any file is written.
                Progress(EmailPhase.AnalyzeMessages, 0, 0);
                List<GeneratedFile> files = new List<GeneratedFile>();
                List<string> units = new List<string>();
                if (txType == TxParametersType.Globalstar)
                {
                    // One .gdf per Globalstar ESN, named from the formatted ESN and DownloadTime.
                    foreach (long esn in globalstar.TransmittersLong)
                    {
                        string unit = DataFormat.FormatGlobalstarEsn((uint)esn);
                        string path = Path.Combine(folder, GlobalstarDataSet.AutoNameGdfFile(unit, DownloadTime));
                        globalstar.WriteGdfRecordsToFile((uint)esn, path);
                        files.Add(new GeneratedFile(Path.GetFileName(path), new string[] { path }, GeneratedFile.GeneratedFileType.Gdf));
                        units.Add(unit);
                    }
                }
                else
                {
                    // One .idf per IMEI, named "<IMEI> <DownloadTime as yyyyMMdd_HHmmss>.idf".
                    foreach (IGrouping<string, SbdMessage> unit in sbd.GroupBy(m => m.Imei))
                    {
                        string path = Path.Combine(folder, unit.Key + " " + DownloadTime.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".idf");
                        StringBuilder text = new StringBuilder("Imei,UnixTime,MessageBytes\r\n");
                        // Rows are in time order; the payload becomes spaced hex pairs, so bytes
                        // 0x0A, 0xFF give "0A FF".
                        foreach (SbdMessage m in unit.OrderBy(m => m.Time))
                            text.Append(unit.Key + "," + m.Time.ToString(CultureInfo.InvariantCulture) + "," + BitConverter.ToString(m.Payload).Replace('-', ' ') + "\r\n");
                        File.WriteAllText(path, text.ToString());
                        files.Add(new GeneratedFile(Path.GetFileName(path), new string[] { path }, GeneratedFile.GeneratedFileType.Idf));
                        units.Add(unit.Key);
                    }
                    // Runs after all files are written; SMTP errors are caught inside Forward, so
                    // they cannot stop the completion report.
                    if (forward)
                        Forward(sbd);
                }
                callbacks.Post(() => DownloadComplete?.Invoke(this, files.ToArray(), units.ToArray()));
            }
            catch (Exception e)
            {
                // Any failure, including a bad reply or a file error, ends the attempt with only
                // the exception's message reported.
                if (!cancel.IsCancellationRequested)
                    callbacks.Post(() => DownloadError?.Invoke(this, e.Message));
            }
        }

        #region Mail accounts

        /// <summary>
        /// Splits at the last colon: "host:1143" gives "host" and 1143, while a value with no
        /// colon, or only a leading one, keeps the whole string and defaultPort. A port that is not
        /// numeric throws from int.Parse inside the factory.
        /// </summary>
        private static void SplitServer(string hostAndPort, int defaultPort, out string server, out int port)
        {
            // A setting may name the port after the host, e.g. "127.0.0.1:1143".
            int colon = hostAndPort.LastIndexOf(':');
            server = colon > 0 ? hostAndPort.Substring(0, colon) : hostAndPort;
            port = colon > 0 ? int.Parse(hostAndPort.Substring(colon + 1), CultureInfo.InvariantCulture) : defaultPort;
        }

        private ProtocolLogger NewLogger()
        {
            // Each client gets its own logger over the shared mailLog; the true argument keeps the
            // underlying stream open when the logger is disposed.
            return new ProtocolLogger(new LockedStream(mailLog), true);
        }

        private void DownloadImap(Action<MimeMessage, long> add)
        {
            using (ImapClient client = new ImapClient(NewLogger()))
            {
                Progress(EmailPhase.Connect, 0, 0);
                client.Connect(server, port, SecureSocketOptions.Auto, cancel.Token);
                Progress(EmailPhase.LogIn, 0, 0);
                client.Authenticate(user, password, cancel.Token);
                Progress(EmailPhase.SelectFolder, 0, 0);
                // The inbox is taken from its special accessor; any other name is looked up by
                // GetFolder.
                IMailFolder inbox = string.Equals(imapFolder, "Inbox", StringComparison.OrdinalIgnoreCase) ? client.Inbox : client.GetFolder(imapFolder, cancel.Token);
                inbox.Open(FolderAccess.ReadOnly, cancel.Token);
                Progress(EmailPhase.SearchMessages, 0, 0);
                // Zero means every message is taken when newDataOnly is off.
                long lastUid = newDataOnly ? LastUidDownloaded : 0;
                // Example: with a floor of 120 and UIDs 100 to 130 in the folder, UIDs 121 to 130
                // are taken in ascending order.
                List<UniqueId> uids = inbox.Search(SearchQuery.All, cancel.Token).Where(u => u.Id > lastUid).OrderBy(u => u.Id).ToList();
                // Checked before the cut: with 1500 new UIDs the flag is set, the first 1000 are
                // read, and the next attempt resumes after the 1000th.
                MoreToDownloadFlag = uids.Count > MAX_MESSAGES;
                uids = uids.Take(MAX_MESSAGES).ToList();
                for (int i = 0; i < uids.Count; i++)
                {
                    Progress(EmailPhase.DownloadMessages, i + 1, uids.Count);
                    add(inbox.GetMessage(uids[i], cancel.Token), uids[i].Id);
                    // Without newDataOnly the seeded value is ignored, so the result is the
                    // highest UID read in this attempt.
                    LastUidDownloaded = Math.Max(newDataOnly ? LastUidDownloaded : 0, uids[i].Id);
                }
                Progress(EmailPhase.Disconnect, 0, 0);
                client.Disconnect(true, cancel.Token);
            }
        }

        private void DownloadPop(Action<MimeMessage, long> add)
        {
            using (Pop3Client client = new Pop3Client(NewLogger()))
            {
                Progress(EmailPhase.Connect, 0, 0);
                client.Connect(server, port, SecureSocketOptions.Auto, cancel.Token);
                Progress(EmailPhase.LogIn, 0, 0);
                client.Authenticate(user, password, cancel.Token);
                Progress(EmailPhase.SearchMessages, 0, 0);
                int count = client.Count;
                // New data resumes after the last count when the message there still has the
                // last time; when messages were deleted, it takes every message newer than that time.
                int first = 0;
                // The time filter applies only when new data is wanted and an earlier time is
                // known.
                bool byTime = newDataOnly && LastMessageTime.Ticks > 0;
                // Fast path: if the message at zero-based index LastInboxMessageCount-1 still has
                // the stored Date, nothing before it was deleted. For example, with a stored count
                // of 50 and an inbox of 60, index 49 is checked and reading starts at index 50
                // with no time filter.
                if (byTime && LastInboxMessageCount > 0 && LastInboxMessageCount <= count &&
                    MessageTime(client.GetMessageHeaders(LastInboxMessageCount - 1, cancel.Token)) == LastMessageTime.Ticks)
                {
                    first = LastInboxMessageCount;
                    byTime = false;
                }
                // Example: first 50 and count 1200 give last 1050, so MoreToDownloadFlag is set.
                int last = Math.Min(count, first + MAX_MESSAGES);
                MoreToDownloadFlag = last < count;
                // Captured before the loop, because LastMessageTime is overwritten by the last
                // message read.
                long since = LastMessageTime.Ticks;
                for (int i = first; i < last; i++)
                {
                    Progress(EmailPhase.DownloadMessages, i - first + 1, last - first);
                    MimeMessage message = client.GetMessage(i, cancel.Token);
                    // The 1-based message number stands in for a UID.
                    if (!byTime || message.Date.UtcDateTime.Ticks > since)
                        add(message, i + 1);
                    // Taken from the last message read even if the time filter dropped it, so the
                    // next attempt's check compares against that same index.
                    if (i == last - 1)
                        LastMessageTime = message.Date.UtcDateTime;
                }
                LastInboxMessageCount = last;
                Progress(EmailPhase.Disconnect, 0, 0);
                client.Disconnect(true, cancel.Token);
            }
        }

        /// <summary>
        /// Reads only the Date header; it returns 0 when the header is missing or cannot be parsed,
        /// which never equals a stored time that passed the Ticks &gt; 0 test.
        /// </summary>
        private static long MessageTime(HeaderList headers)
        {
            DateTimeOffset date;
            return MimeKit.Utils.DateUtils.TryParse(headers[HeaderId.Date] ?? string.Empty, out date) ? date.UtcDateTime.Ticks : 0;
        }

        private void AddMessage(MimeMessage message, long uid, GlobalstarDataSet globalstar, List<SbdMessage> sbd)
        {
            if (txType == TxParametersType.Globalstar)
            {
                // Every text part, plain or HTML, is passed to the data set with the account user
                // and the message id.
                foreach (TextPart part in message.BodyParts.OfType<TextPart>())
                    globalstar.AddData(user, uid, part.Text);
                return;
            }
            // The message's Date is the default; when the body holds the session line, the parsed
            // value is used instead, read as UTC. Every attachment of the message gets this same
            // time.
            DateTime time = message.Date.UtcDateTime;
            Match m = sessionTime.Match(message.TextBody ?? string.Empty);
            if (m.Success)
                DateTime.TryParseExact(string.Join(" ", m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value), "MMM d HH:mm:ss yyyy",
                    CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
            foreach (MimePart part in message.Attachments.OfType<MimePart>())
            {
                Match name = sbdAttachment.Match(part.FileName ?? string.Empty);
                // Attachments with other names are ignored.
                if (!name.Success)
                    continue;
                using (MemoryStream bytes = new MemoryStream())
                {
                    // Removes the transfer encoding, such as base64, so the payload holds the raw
                    // bytes; empty attachments add nothing.
                    part.Content.DecodeTo(bytes);
                    if (bytes.Length > 0)
                        sbd.Add(new SbdMessage { Imei = name.Groups[1].Value, Time = UnixTime.ConvertDateTimeEx(time), Payload = bytes.ToArray() });
                }
            }
        }

        #endregion

        #region Web accounts

        /// <summary>
        /// Only the URL and the reply go into the log, not the request body. An HTTP error status
        /// from WebClient or a reply that is not JSON throws into Run's catch.
        /// </summary>
        private JObject Post(string url, JObject request)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string reply = client.UploadString(url, "POST", request.ToString());
                lock (mailLog)
                {
                    byte[] log = Encoding.UTF8.GetBytes("POST " + url + "\r\n" + reply + "\r\n");
                    mailLog.Write(log, 0, log.Length);
                }
                return JObject.Parse(reply);
            }
        }

        private static byte[] Hex(string hex)
        {
            // Two characters make one byte, so "0AFF" gives 0x0A, 0xFF; an odd last character is
            // dropped by the integer division.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private void DownloadWeb(GlobalstarDataSet globalstar, List<SbdMessage> sbd)
        {
            // A single POST makes up the whole exchange, so Connect is the only phase before the
            // rows.
            Progress(EmailPhase.Connect, 0, 0);
            JObject reply;
            if (kind == AccountKind.ZennetiaWeb)
            {
                // rowId 0 asks for every row when newDataOnly is off; accessId and updateTime are
                // always sent.
                reply = Post(AppSettings.ZennetiaWebDownloadUrl, new JObject(
                    new JProperty("user", user), new JProperty("password", password),
                    new JProperty("type", txType == TxParametersType.Globalstar ? "globalstar" : "iridium"),
                    new JProperty("rowId", newDataOnly ? ZennetiaWebLastRowId : 0), new JProperty("accessId", ZennetiaWebLastAccessId),
                    new JProperty("updateTime", ZennetiaWebTransmitterUpdateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture))));
                // A nonzero result throws, and the service's error text then reaches
                // DownloadError.
                if ((int)reply["result"] != 0)
                    throw new InvalidOperationException("The Zennetia Web service refused the download: " + (string)reply["error"]);
                // Replaced before the rows are read, so they hold the reply's values even when no
                // rows follow.
                ZennetiaWebLastAccessId = (long)reply["accessId"];
                ZennetiaWebTransmitterUpdateTime = DateTime.ParseExact((string)reply["updateTime"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            else
            {
                // since is the Unix time of the last message, or 0 to get everything.
                reply = Post(AppSettings.LiNCServiceUrl, new JObject(
                    new JProperty("user", user), new JProperty("password", password),
                    new JProperty("start", LiNCFirstDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    new JProperty("end", LiNCEndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    new JProperty("since", newDataOnly && LastMessageTime.Ticks > 0 ? UnixTime.ConvertDateTimeEx(LastMessageTime) : 0)));
            }
            // A reply without "more" counts as nothing more to download.
            MoreToDownloadFlag = (bool?)reply["more"] ?? false;
            // The row-based service answers with "rows" and the time-based service with
            // "messages".
            JArray rows = (JArray)(reply["rows"] ?? reply["messages"]);
            // The IMEIs already taken at LastMessageTime; without newDataOnly none are skipped.
            List<string> seen = newDataOnly ? LastImeiList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();
            for (int i = 0; i < rows.Count; i++)
            {
                Progress(EmailPhase.DownloadMessages, i + 1, rows.Count);
                // "unit" comes from the row-based service and "imei" from the time-based one.
                string unit = (string)(rows[i]["unit"] ?? rows[i]["imei"]), payload = (string)rows[i]["payload"];
                uint time = (uint)rows[i]["time"];
                if (kind == AccountKind.ZennetiaWeb)
                    ZennetiaWebLastRowId = Math.Max(ZennetiaWebLastRowId, (long)rows[i]["rowId"]);
                else
                {
                    // LiNC answers from the last time on: messages of that second already had are skipped.
                    DateTime t = UnixTime.ConvertUnixTimeEx(time);
                    // Example: with last time T and seen {A}, a row from A at T is skipped and B
                    // at T is added, giving {A, B}; C at T+1 clears the list, making T+1 the last
                    // time and seen {C}. Rows older than T are kept but change neither value.
                    if (newDataOnly && t == LastMessageTime && seen.Contains(unit))
                        continue;
                    if (t > LastMessageTime)
                        seen.Clear();
                    if (t >= LastMessageTime)
                    {
                        LastMessageTime = t;
                        seen.Add(unit);
                    }
                }
                if (txType == TxParametersType.Globalstar)
                    globalstar.AddData(user, (long)rows[i]["rowId"], string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\tN\t{2}\t0x{3}", unit, time, payload.Length / 2, payload));
                else
                    sbd.Add(new SbdMessage { Imei = unit, Time = time, Payload = Hex(payload) });
            }
            // Distinct drops repeated IMEIs before the list is stored for the next attempt.
            LastImeiList = string.Join(",", seen.Distinct());
        }

        #endregion

        #region Forwarding

        /// <summary>
        /// Decodes each message with its unit's parameter file; a record named after a priority
        /// type (e.g. "mortalityRecord") is sent to the rules that take that type and unit.
        /// </summary>
        private void Forward(List<SbdMessage> sbd)
        {
            List<SpecialMessage> special = new List<SpecialMessage>();
            // One decoding session is shared by every message, loading each unit's parameter file
            // in turn.
            using (TppSession tpp = new TppSession())
            {
                // Oldest first, so MortalityIsNew sees mortalities and resurrections in the order
                // they happened.
                foreach (SbdMessage m in sbd.OrderBy(m => m.Time))
                {
                    // Messages from units that are not active, or whose parameter file fails to
                    // load or to decode, are skipped.
                    PttParameters unit = iridiumUnits.FirstOrDefault(p => p.Imei == m.Imei);
                    string decoded;
                    if (unit == null || !tpp.LoadParameterFile(unit.TpfName) ||
                        !tpp.DecodePackedMessageRecords(string.Format(CultureInfo.InvariantCulture, "packedMessageRecord,{0},,,Iridium,1,,{1},{2},,,", m.Time, m.Imei, BitConverter.ToString(m.Payload).Replace('-', ' ')), out decoded))
                        continue;
                    // The decoded record is the first non-empty line that does not start with
                    // "packed".
                    string record = decoded.Split('\n').FirstOrDefault(l => l.StartsWith("packed") == false && l.Trim().Length > 0) ?? string.Empty;
                    // The first enum value other than None and All whose name begins the record,
                    // ignoring case, becomes the type; so when one name begins another, enum order
                    // decides.
                    SpecialMessageType type = Enum.GetValues(typeof(SpecialMessageType)).Cast<SpecialMessageType>().FirstOrDefault(
                        t => t != SpecialMessageType.None && t != SpecialMessageType.All && record.StartsWith(t.ToString(), StringComparison.OrdinalIgnoreCase));
                    // MortalityIsNew updates the workaround state here even if no rule later takes
                    // the message.
                    if (type == SpecialMessageType.None || !MortalityIsNew(m.Imei, type))
                        continue;
                    DateTime time = UnixTime.ConvertUnixTimeEx(m.Time);
                    // For example: "Mortality message from CTN X (IMEI Y) at yyyy.MM.dd HH:mm:ss
                    // UTC."
                    string text = string.Format(CultureInfo.InvariantCulture, "{0} message from CTN {1} (IMEI {2}) at {3:yyyy.MM.dd HH:mm:ss} UTC.", type, unit.Ctn, m.Imei, time);
                    // The subject is the type and the CTN, such as "Mortality: X"; the same text
                    // plus the trimmed record is passed for both body arguments.
                    special.Add(new SpecialMessage(long.Parse(m.Imei, CultureInfo.InvariantCulture), unit.Ctn, time, type, type + ": " + unit.Ctn, text + "\r\n" + record.Trim(), text + "\r\n" + record.Trim()));
                }
            }
            try
            {
                // Pairs each message with each matching rule: the type bits must overlap, and
                // either the rule covers all units or one of its transmitters matches by a
                // non-empty CTN or a positive IMEI. A message matched by two rules is sent twice.
                List<Tuple<Rule, SpecialMessage>> sends = special.SelectMany(s => rules.Where(r => (r.Types & s.MessageType) != 0 &&
                    (r.AllUnits || r.Transmitters.Any(t => (t.Ctn.Length > 0 && t.Ctn == s.Ctn) || (t.Imei > 0 && t.Imei == s.Imei)))).Select(r => Tuple.Create(r, s))).ToList();
                // Returns before connecting when nothing matches, so no SMTP connection is made.
                if (sends.Count == 0)
                    return;
                using (SmtpClient client = new SmtpClient(NewLogger()))
                {
                    Progress(EmailPhase.ForwardMessages, 0, sends.Count);
                    // Without SSL the connection is plain; with SSL, port 465 uses SSL on connect
                    // and any other port uses STARTTLS.
                    client.Connect(smtpServer, smtpPort, !smtpSsl ? SecureSocketOptions.None : smtpPort == 465 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTls, cancel.Token);
                    // Default credentials are used only if the server offers authentication;
                    // otherwise a login is tried only when a user name is set.
                    if (smtpDefaultCredentials && client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                        client.Authenticate(CredentialCache.DefaultNetworkCredentials, cancel.Token);
                    else if (!smtpDefaultCredentials && smtpUser.Length > 0)
                        client.Authenticate(smtpUser, smtpPassword, cancel.Token);
                    for (int i = 0; i < sends.Count; i++)
                    {
                        Progress(EmailPhase.ForwardMessages, i + 1, sends.Count);
                        Rule rule = sends[i].Item1;
                        SpecialMessage s = sends[i].Item2;
                        MimeMessage mail = new MimeMessage();
                        // The sender address of the e-mail configuration; without one, the user's.
                        mail.From.Add(MailboxAddress.Parse(smtpFrom.Trim().Length > 0 ? smtpFrom.Trim() : smtpUser.Contains("@") ? smtpUser : "tdc@" + smtpServer));
                        // An address that cannot be parsed throws into the catch below, which also
                        // stops the sends that remain.
                        mail.To.AddRange(rule.Addresses.Select(MailboxAddress.Parse));
                        // An SMS rule gets the subject line alone as its text.
                        mail.Subject = rule.SubjectFlag ? s.MessageSubject : string.Empty;
                        // Without SubjectFlag the body is the subject line alone and the subject
                        // is empty; with it, GoogleLinkFlag chooses between the two body variants.
                        mail.Body = new TextPart("plain") { Text = !rule.SubjectFlag ? s.MessageSubject : rule.GoogleLinkFlag ? s.MessageBodyGoogle : s.MessageBodyApple };
                        client.Send(mail, cancel.Token);
                    }
                    client.Disconnect(true, cancel.Token);
                }
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                // Cancellation is let through to Run; any other error ends the sending and is kept
                // here.
                ForwardError = e;
            }
        }

        /// <summary>
        /// Units with the priority bug repeat their mortality message: it is forwarded only the
        /// first time, until a resurrection. Other messages always count.
        /// </summary>
        private bool MortalityIsNew(string imei, SpecialMessageType type)
        {
            // Units not listed in the workaround always count. For a listed unit the sequence
            // Mortality, Mortality, Resurrection, Mortality gives true, false, true, true.
            IridiumMortalityPriorityBugInfo bug = mortalityWorkaround.FirstOrDefault(b => b.Imei == imei);
            if (bug == null)
                return true;
            if (type == SpecialMessageType.Resurrection)
            {
                bug.PreviousMortalityFlag = false;
                knownMortalities.Remove(imei);
            }
            else if (type == SpecialMessageType.Mortality)
            {
                if (bug.PreviousMortalityFlag)
                    return false;
                bug.PreviousMortalityFlag = true;
                knownMortalities.Add(imei);
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Lets several protocol loggers write to one log.
        /// </summary>
        private class LockedStream : Stream
        {
            /// <summary>
            /// Write locks the wrapped MemoryStream, the same object that Post and MailLog lock, so
            /// log writes from different clients never interleave. Setting Position does nothing,
            /// and reading or seeking throws.
            /// </summary>
            private readonly MemoryStream inner;
            public LockedStream(MemoryStream inner) { this.inner = inner; }
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => inner.Length;
            public override long Position { get => inner.Position; set { } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { lock (inner) inner.Write(buffer, offset, count); }
        }
    }
}
