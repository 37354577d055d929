/*
 * Runs the Argos download window end to end against a Python web service started for each test on
 * a loopback port. The service reads a temporary folder holding an accounts file and one XML data
 * file per program. The constructor writes those files, reserves a port, starts the server, waits
 * until it accepts connections, and then points the persistent settings at it. Download fills in
 * the form and clicks it, and each test then pumps messages through WaitFor until the form's
 * asynchronous work reports back. Dispose kills the server and resets the settings, and the
 * AppSettings collection keeps this class from running alongside the others in that collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The download from the Argos web service, against the web services stand-in started on a
    /// free loopback port with an account of two programs.
    /// </summary>
    [Collection("AppSettings")]
    public class ArgosWebServiceTests : IDisposable
    {
        /// <summary>
        /// A random folder name under the temp path, so each test instance gets its own data and
        /// download folders.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The folder typed into the form; both tests inspect it afterwards.
        /// </summary>
        private readonly string downloads;
        /// <summary>
        /// Kept so Dispose can kill the server once the test ends.
        /// </summary>
        private readonly Process server;

        public ArgosWebServiceTests()
        {
            string argos = Path.Combine(data, "argos");
            downloads = Path.Combine(data, "downloads");
            Directory.CreateDirectory(argos);
            // One account that can see both programs, so a single download should yield two files;
            // its password is the one the success test types.
            File.WriteAllText(Path.Combine(argos, "accounts.json"), "{\"fieldteam\": {\"password\": \"s3cret\", \"programs\": [\"1234\", \"5678\"]}}");
            // Each program file holds one platform; these platform IDs are what the callback's ID
            // list and the DownloadUnitChanged events are checked against.
            File.WriteAllText(Path.Combine(argos, "1234.xml"), ProgramXml("1234", "12345", "0A1B2C3D4E5F"));
            File.WriteAllText(Path.Combine(argos, "5678.xml"), ProgramXml("5678", "67890", "112233445566"));

            // Binding port 0 lets the OS pick a free loopback port, which is read back and
            // released so the server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Walks up five levels from the test assembly's folder to reach the server script, so
            // it depends on the depth of the build output.
            string script = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ArgosWebServiceTests).Assembly.Location),
                "..", "..", "..", "..", "..", "stubs", "WebServices", "server.py"));
            // The script path and data folder are quoted so paths with spaces reach the server as
            // single arguments.
            server = Process.Start(new ProcessStartInfo("python3", string.Format(CultureInfo.InvariantCulture, "\"{0}\" --port {1} --data \"{2}\"", script, port, data))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            // Starts asynchronous reading of the redirected error stream so the server cannot
            // stall on a full pipe; with no handler attached, the lines are discarded.
            server.BeginErrorReadLine();
            // Polls until the server accepts a TCP connection, for up to WaitFor's 20 seconds; a
            // refused connection throws SocketException and counts as not ready yet.
            WaitFor(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            });

            // Persistent settings are initialised and reset so the password and last download time
            // that the form stores can be read back by the tests.
            AppSettings.Persistent = true;
            AppSettings.Init(false);
            AppSettings.ResetToDefaults();
            // The service endpoint path is appended to the loopback address and port the server
            // was given.
            AppSettings.ArgosWebServiceUrl = "http://127.0.0.1:" + port + "/argosDws/services/DixService";
        }

        public void Dispose()
        {
            // Waiting for exit after Kill makes sure the process is gone before the next
            // constructor starts another; the reset then drops the URL and any stored password.
            server.Kill();
            server.WaitForExit();
            AppSettings.ResetToDefaults();
        }

        /// <summary>
        /// A program's data in the Argos XML shape: one pass of one platform a day ago.
        /// </summary>
        private static string ProgramXml(string program, string platform, string rawData)
        {
            // A time one day before now, in UTC with a Z suffix and milliseconds fixed at .000,
            // used alike for the pass, location and message dates.
            string date = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd'T'HH:mm:ss.000'Z'", CultureInfo.InvariantCulture);
            // Built by concatenation; rawData is the hex payload that the success test later
            // finds, split into spaced byte pairs, in the data set's records.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><data version=\"1.0\"><program><programNumber>" + program + "</programNumber>" +
                "<platform><platformId>" + platform + "</platformId><satellitePass><satellite>NP</satellite><bestMsgDate>" + date + "</bestMsgDate>" +
                "<location><locationDate>" + date + "</locationDate><latitude>-1.2345</latitude><longitude>36.789</longitude><locationClass>2</locationClass></location>" +
                "<message><bestDate>" + date + "</bestDate><compression>2</compression><rawData>" + rawData + "</rawData></message>" +
                "</satellitePass></platform></program></data>";
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls every 10 ms for up to 20 seconds, pumping Windows messages between polls so
            // form callbacks and timers run on this thread; the final check turns a timeout into a
            // failed test.
            Stopwatch time = Stopwatch.StartNew();
            while (!done() && time.Elapsed < TimeSpan.FromSeconds(20))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done(), "The download did not end in time.");
        }

        /// <summary>
        /// Fills in the form as a user would and clicks Download; returns the results list.
        /// </summary>
        private ListBox Download(DownloadFromArgosForm form, string password)
        {
            // The form is shown first because a button's PerformClick does nothing while the
            // button cannot be selected.
            form.Show();
            FormDriver.Find<TextBox>(form, "usernameTextBox").Text = "fieldteam";
            FormDriver.Find<TextBox>(form, "passwordTextBox").Text = password;
            FormDriver.Find<TextBox>(form, "folderTextBox").Text = downloads;
            FormDriver.Find<RadioButton>(form, "allDataRadioButton").Checked = true;
            // The click starts the download and returns; the results list fills in later, so
            // callers wait before reading it.
            FormDriver.Click(form, "downloadButton");
            return FormDriver.Find<ListBox>(form, "resultsListBox");
        }

        [Fact]
        public void Download_SavesEachProgramsDataAndHandsTheFilesChosenToTheCallback()
        {
            // These stay null until the form hands the files over, which is what the WaitFor below
            // watches.
            string folder = null;
            string[] files = null;
            string[] ids = null;
            List<string> events = new List<string>();
            Directory.CreateDirectory(downloads);
            // A file already in the folder before the download; the convert answer chosen below
            // must keep it out of the files handed over.
            File.WriteAllText(Path.Combine(downloads, "older.ds"), string.Empty);
            using (DownloadFromArgosForm form = new DownloadFromArgosForm((window, f, fl, il) => { folder = f; files = fl; ids = il; }))
            {
                form.LoginChanged += (sender, e) => events.Add("login " + e.Login);
                form.DownloadUnitChanged += (sender, e) => events.Add("program " + e.ProgramNumber + " " + string.Join(",", e.ArgosIds));
                ListBox results = null;
                // Asked what to convert: the downloaded files, not the whole folder.
                FormDriver.WhenOpen<ConvertFilesForm>(open => FormDriver.Click(FormDriver.Find<LinkLabel>(open, "convertDownloadedFilesLink")), () =>
                {
                    // Runs inside WhenOpen so the driver's timer can click the link once
                    // ConvertFilesForm opens during the download.
                    results = Download(form, "s3cret");
                    WaitFor(() => files != null);
                });

                Assert.Equal(string.Empty, folder);
                // Each file name starts with its program number and a space, in the account's
                // program order.
                Assert.Equal(new[] { "1234", "5678" }, files.Select(file => Path.GetFileName(file).Split(' ')[0]).ToArray());
                // Name pattern: a four-digit program, a space, an eight-digit and a six-digit
                // group joined by an underscore, and the .aws extension.
                Assert.All(files, file => Assert.Matches(@"^\d{4} \d{8}_\d{6}\.aws$", Path.GetFileName(file)));
                Assert.Equal(new[] { "12345", "67890" }, ids);
                // Event order: a single login event, then one unit event per program carrying its
                // platform IDs.
                Assert.Equal(new[] { "login fieldteam", "program 1234 12345", "program 5678 67890" }, events);
                // The results list may hold other lines as well, so the check only requires every
                // handed-over path to appear in it.
                Assert.Subset(new HashSet<string>(results.Items.Cast<string>()), new HashSet<string>(files));
            }

            // Reading the saved files back through the data set shows they parse as Argos data,
            // with the callback's IDs as the transmitters.
            ArgosDataSet dataSet = new ArgosDataSet(false);
            Assert.Equal(DataFileStatus.Read, dataSet.AddData(files[0], ids, null));
            Assert.Equal(DataFileStatus.Read, dataSet.AddData(files[1], ids, null));
            Assert.Equal(ids, dataSet.Transmitters);
            // The program's raw hex reappears in a record as space-separated byte pairs between
            // commas.
            Assert.Contains(",0A 1B 2C 3D 4E 5F,", dataSet.GetRecords("12345", DateTime.MinValue, DateTime.MaxValue));
            // A successful download leaves a nonzero last download time and the typed password in
            // the settings.
            Assert.NotEqual(0L, AppSettings.ArgosWebServiceLastDownloadTime);
            Assert.Equal("s3cret", AppSettings.ArgosWebServicePassword);
        }

        [Fact]
        public void WrongPassword_IsReportedWithTheServicesTextAndNothingIsHandedOver()
        {
            bool called = false;
            // The callback only records that it ran; the test expects it never to.
            using (DownloadFromArgosForm form = new DownloadFromArgosForm((window, f, fl, il) => called = true))
            {
                ListBox results = Download(form, "wrong");
                Button download = FormDriver.Find<Button>(form, "downloadButton");
                // The download button is enabled again once the failed request has finished, so
                // the results can be read.
                WaitFor(() => download.Enabled);

                // The last results line carries the service's error text after an "Error: "
                // prefix.
                Assert.Equal("Error: Authentication error", results.Items[results.Items.Count - 1]);
            }
            Assert.False(called);
            // A rejected password is not stored; the settings keep the empty value left by
            // ResetToDefaults.
            Assert.Equal("", AppSettings.ArgosWebServicePassword);
            // No file is written for a failed login.
            Assert.Empty(Directory.GetFiles(downloads));
        }
    }
}
