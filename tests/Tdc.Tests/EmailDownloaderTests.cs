/*
 * Drives EmailDownloader from an unshown owner form against a Python script. The script serves a
 * POP3 mailbox from one folder and saves each mail sent to its SMTP port as a file in another.
 * Each test instance gets three temp folders and two loopback ports, starts the script with them
 * and a user name and password, and waits for its first output line. Mails are files dropped into
 * the mailbox folder. Run starts a downloader, pumps messages until the complete or error callback
 * fires, and returns the error text along with the generated files. The tests cover Globalstar and
 * Iridium mail, resuming by count and time, forwarding a mortality message, and a rejected
 * password.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// EmailDownloader as the download window drives it, against the POP3 server and SMTP sink of
    /// MailServer.py.
    /// </summary>
    [Collection("AppSettings")]
    public class EmailDownloaderTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run for each test instance, so every test has its own mailbox, SMTP
        /// sink and output folder.
        /// </summary>
        private readonly string mailbox = NewFolder(), sink = NewFolder(), folder = NewFolder();
        /// <summary>
        /// Each port comes from binding port 0 and releasing it again before the script binds it.
        /// </summary>
        private readonly int pop = FreePort(), smtp = FreePort();
        private readonly Process server;

        public EmailDownloaderTests()
        {
            AppSettings.Persistent = true;
            AppSettings.Init(false);
            AppSettings.ResetToDefaults();
            // Arguments in order: the script beside the test binaries, the POP3 port, the SMTP
            // port, the mailbox folder, the sink folder, the user and the password, joined with
            // spaces.
            server = Process.Start(new ProcessStartInfo("python3", string.Join(" ", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MailServer.py"), pop, smtp, mailbox, sink, "field", "secret"))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Blocks until the script prints a line, so no test talks to it earlier.
            server.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            // Only the script is killed; the temp folders stay on disk.
            server.Kill();
        }

        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Mail(string name, string date, string body)
        {
            // Each file is one mail: From and Date headers, then the caller's body, which carries
            // its own Content-Type header.
            File.WriteAllText(Path.Combine(mailbox, name), "From: gateway@example.org\r\nDate: " + date + "\r\n" + body);
        }

        private static string Globalstar(string esn, long unixTime)
        {
            // One Globalstar message with an ESN, a Unix time and a fixed payload, as a plain-text
            // mail body.
            return "Content-Type: text/plain\r\n\r\n<stuMessages><stuMessage><esn>" + esn + "</esn><unixTime>" + unixTime + "</unixTime><payload>0x001122334455667788</payload></stuMessage></stuMessages>\r\n";
        }

        private EmailDownloader Pop(TxParametersType type, string password, int lastCount = 0, DateTime lastTime = default(DateTime))
        {
            // lastCount and lastTime carry a previous downloader's inbox count and newest message
            // time, so a later run can skip what it already fetched.
            return EmailDownloader.CreateCustomPopDownloader(type, folder, "127.0.0.1", pop, "field", password, true, lastCount, lastTime);
        }

        /// <summary>
        /// Starts the download from a window and pumps its messages until a callback ends it.
        /// </summary>
        private static string Run(EmailDownloader downloader, out GeneratedFile[] files)
        {
            GeneratedFile[] got = null;
            string error = null;
            // The owner is never shown; reading Handle forces its window to be created before
            // Start is given the form.
            using (Form owner = new Form())
            {
                IntPtr handle = owner.Handle;
                // Each callback only stores its result; the loop below ends as soon as either has
                // been set.
                downloader.DownloadComplete = (d, f, units) => got = f;
                downloader.DownloadError = (d, message) => error = message;
                downloader.Start(owner);
                // Up to 2000 rounds of 10 ms, about 20 seconds.
                for (int i = 0; i < 2000 && got == null && error == null; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            // Disposed after the wait; the tests still read LastInboxMessageCount and
            // LastMessageTime from a downloader Run has disposed.
            downloader.Dispose();
            // Stays null if the error callback fired or time ran out.
            files = got;
            return error;
        }

        [Fact]
        public void Globalstar_NewMessagesBecomeGdf_NewDataRunThenFindsNothing()
        {
            Mail("1.eml", "Tue, 1 Oct 2024 10:00:00 +0000", Globalstar("0-1234567", 1727776800));
            EmailDownloader first = Pop(TxParametersType.Globalstar, "secret");
            // Null means the run raised no DownloadError.
            Assert.Null(Run(first, out GeneratedFile[] files));

            // A single generated file whose name starts with the ESN and a space.
            Assert.Equal("0-1234567", Path.GetFileName(files.Single().Filenames[0]).Split(' ')[0]);
            Assert.Contains("2024.10.01 10:00:00", File.ReadAllText(files[0].Filenames[0]));
            // The second run resumes from the first run's count and time, so the same mail is not
            // fetched again and the file list is empty.
            Assert.Null(Run(Pop(TxParametersType.Globalstar, "secret", first.LastInboxMessageCount, first.LastMessageTime), out files));
            Assert.Empty(files);
        }

        [Fact]
        public void Pop_EarlierMessageDeleted_ResumesByTime()
        {
            Mail("1.eml", "Tue, 1 Oct 2024 10:00:00 +0000", Globalstar("0-1000001", 1727776800));
            Mail("2.eml", "Tue, 1 Oct 2024 11:00:00 +0000", Globalstar("0-1000002", 1727780400));
            EmailDownloader first = Pop(TxParametersType.Globalstar, "secret");
            Run(first, out GeneratedFile[] files);
            // With the first mail gone and a third added, the box again holds two mails against
            // the stored count of 2; by count alone nothing would look new, so only the stored
            // time picks out the third mail.
            File.Delete(Path.Combine(mailbox, "1.eml"));
            Mail("3.eml", "Tue, 1 Oct 2024 12:00:00 +0000", Globalstar("0-1000003", 1727784000));

            Assert.Null(Run(Pop(TxParametersType.Globalstar, "secret", first.LastInboxMessageCount, first.LastMessageTime), out files));

            Assert.StartsWith("0-1000003 ", Path.GetFileName(files.Single().Filenames[0]));
        }

        [Fact]
        public void Iridium_MortalityMessage_IsWrittenAndForwardedToTheMatchingRule()
        {
            string tpf = Path.Combine(folder, "unit.tpf");
            // An Iridium parameter file that defines a mortality message layout.
            File.WriteAllText(tpf, "ZTPF 1\nmodel=TIR-1\nproductType=2\nctn=123456A\nmessage=mortalityRecord,9,0,4,2\n");
            // The IMEI matches the prefix of the attachment's file name, which ties the incoming
            // message to unit 123456A.
            AppSettings.AllPttParameters.Add(TxParametersType.Iridium, "123456A", tpf).Imei = "300234010000001";
            // A forwarding rule limited to mortality messages from this one unit.
            ForwardEmailGroup rule = AppSettings.AllForwardEmailGroups.Add();
            rule.DestinationAddresses = new[] { "ops@example.org" };
            rule.MessageTypes = SpecialMessageType.Mortality;
            rule.AllUnitsFlag = false;
            rule.AddTransmitter("123456A");
            // Multipart mail: a text part with the session time, and an .sbd attachment in base64.
            Mail("1.eml", "Tue, 1 Oct 2024 10:00:00 +0000", "Content-Type: multipart/mixed; boundary=b\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\nTime of Session (UTC): Tue Oct  1 09:59:00 2024\r\n--b\r\n" +
                "Content-Type: application/octet-stream; name=300234010000001_000012.sbd\r\nContent-Disposition: attachment; filename=300234010000001_000012.sbd\r\nContent-Transfer-Encoding: base64\r\n\r\nIAE=\r\n--b--\r\n");
            AppSettings.IridiumSendEmailAddress = "collars@example.org";
            EmailDownloader downloader = Pop(TxParametersType.Iridium, "secret");
            downloader.SetSendEmailAccount("127.0.0.1", smtp, "field", "secret", false);
            downloader.SetForwardEmailGroups(AppSettings.AllForwardEmailGroups);

            Assert.Null(Run(downloader, out GeneratedFile[] files));

            // The second line of the written file holds the IMEI, the session time in Unix seconds
            // and the attachment bytes as spaced hex. The time is 60 seconds before the Globalstar
            // test's 1727776800, matching the session line rather than the Date header.
            Assert.Equal("300234010000001,1727776740,20 01", File.ReadAllLines(files.Single().Filenames[0])[1]);
            // ForwardError stays null when forwarding succeeded.
            Assert.Null(downloader.ForwardError);
            // The sink must hold exactly one mail.
            string sent = File.ReadAllText(Directory.GetFiles(sink).Single());
            Assert.StartsWith("To: ops@example.org", sent);
            Assert.Contains("Subject: Mortality: 123456A", sent);
            Assert.Contains("From: collars@example.org", sent);
        }

        [Fact]
        public void GmailSender_LeavesTheReceivingServer()
        {
            // The Gmail server setting is pointed at the local SMTP sink.
            AppSettings.GmailSmtpServer = "127.0.0.1:" + smtp;
            AppSettings.AllForwardEmailGroups.Add().DestinationAddresses = new[] { "ops@example.org" };
            EmailDownloader downloader = Pop(TxParametersType.Iridium, "secret");
            downloader.SetSendEmailAccountGmail("collars@example.org", "secret");
            downloader.SetForwardEmailGroups(AppSettings.AllForwardEmailGroups);

            // Only checks that a run with the Gmail sender set ends without a download error.
            Assert.Null(Run(downloader, out GeneratedFile[] files));
        }

        [Fact]
        public void WrongPassword_EndsInDownloadError()
        {
            // The error text reported for a rejected POP3 password.
            Assert.Equal("Authentication failed.", Run(Pop(TxParametersType.Globalstar, "guess"), out GeneratedFile[] files));
        }
    }
}
