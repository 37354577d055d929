using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.ComponentModel;
using System.Globalization;

namespace Zennetia.Tdc
{
    /// <summary>
    /// An asynchronous method that reads the contents of provided Link Debug Report, and fires an event with the <see cref="ListViewItem"/> read from the specified file.
    /// </summary>
    public class SstLinkLogReader : IDisposable
    {
        #region Events

        /// <summary>
        /// Events are raised through sync.BeginInvoke when a sync object is given, such as a Form.
        /// Otherwise they run directly on the worker thread.
        /// </summary>
        public delegate void LinkLogReadHandler(SstLinkLogReader reader, ListViewItem[] listViewItems);
        /// <summary>
        /// Fired for each <see cref="ListViewItem"/> read from the specified file.
        /// </summary>
        public LinkLogReadHandler HandleLogRead;

        public delegate void LinkLogInvalidHandler(SstLinkLogReader reader, string file, string error);
        /// <summary>
        /// Fired when the file is cannot be accessed.
        /// </summary>
        public LinkLogInvalidHandler HandleFileInaccessible;
        /// <summary>
        /// Fired when the Link Debug Report file is malformed.
        /// </summary>
        public LinkLogInvalidHandler HandleLoadFailure;
        private bool disposed;
        #endregion

        /// <summary>
        /// The active thread that does the work of reading the LDR in and sending the data.
        /// </summary>
        private Thread t;

        private ManualResetEvent abortedEvent;
        private volatile bool aborted;
        private ManualResetEvent safeToAbort;

        private AutoResetEvent fileSetEvent;

        private volatile string linkLogFile;

        private ISynchronizeInvoke sync;

        /// <summary>
        /// Create an instance and external thread that will read the contents of the specified LDR and return the data asynchronously.
        /// </summary>
        public SstLinkLogReader() : this(null) { }

        /// <summary>
        /// Create an instance and external thread that will read the contents of the specified LDR and return the data asynchronously.
        /// </summary>
        /// <param name="callbackSync">The synchronization control to use when firing the events (e.g. the Form instance)</param>
        public SstLinkLogReader(ISynchronizeInvoke callbackSync)
        {
            // safeToAbort starts signalled. It is reset only while an event is being dispatched,
            // so Dispose waits for any dispatch in progress.
            safeToAbort = new ManualResetEvent(true);
            abortedEvent = new ManualResetEvent(false);

            fileSetEvent = new AutoResetEvent(false);
            linkLogFile = String.Empty;

            sync = callbackSync;

            // Do not start the thread.
            t = new Thread(MainProc);
            // This is a foreground thread, so it keeps the process alive until Dispose sets
            // aborted and wakes or starts it.
            t.IsBackground = false;
        }

        /// <summary>
        /// Load and parse the specified Link Debug Report.
        /// </summary>
        public void MainProc()
        {
            if (!aborted)
            {
                string oldFile = String.Empty;
                DateTime oldFileDate = DateTime.MinValue;
                ListViewItem[] listViewItems = new ListViewItem[0];

                // WaitAny returns the lowest signalled index, so a pending file request is handled
                // before an abort. The loop condition then exits.
                WaitHandle[] handles = { fileSetEvent, abortedEvent };

                while (!aborted)
                {
                    switch (WaitHandle.WaitAny(handles))
                    {
                        case 0://fileSetEvent

                            // The volatile path is read once so that a concurrent set cannot
                            // change it mid-load.
                            string thisFile = linkLogFile;

                            DateTime newFileDate = DateTime.MinValue;

                            try
                            {
                                if (thisFile.Length > 0)
                                {
                                    newFileDate = File.GetLastWriteTimeUtc(thisFile);
                                    // The file is reparsed only when the path or its last write
                                    // time changed. Otherwise the cached items from the last load
                                    // are sent again.
                                    if (thisFile != oldFile || newFileDate != oldFileDate)
                                    {
                                        listViewItems = LoadFile(thisFile);

                                        // An empty result counts as a load failure, whether the
                                        // header checks failed or the report simply has no rows.
                                        if (listViewItems.Length == 0)
                                            OnUnableToLoadFile(thisFile, "Unable to load file.");
                                    }
                                } // end if (thisFile.Length > 0)

                                oldFile = thisFile;
                                oldFileDate = newFileDate;

                                // Right after loading, send up the listview items and request another file.
                                if (listViewItems.Length > 0)
                                    OnSuccessfulRead(listViewItems);

                            }
                            catch (IOException)
                            {
                                OnUnableToAccessFile(thisFile, "Unable to access file.");
                            }
                            catch (UnauthorizedAccessException)
                            {
                                OnUnableToAccessFile(thisFile, "Unable to access file.");
                            }
                            catch (ArgumentException)
                            {
                                OnUnableToAccessFile(thisFile, "Unable to access file.");
                            }

                            break; // end case
                        case 1: break;
                    }
                }
            } // end if (!aborted)

            // The worker closes the wait handles on exit. That is why the setter and Dispose catch
            // ObjectDisposedException.
            safeToAbort.Close();
            abortedEvent.Close();
            fileSetEvent.Close();
        }

        private ListViewItem[] LoadFile(string filename)
        {
            List<ListViewItem> listViewItems = new List<ListViewItem>();

            // FileShare.ReadWrite lets the report be read while another process still has it open
            // for writing.
            using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                
                // Ensure header equals "Zennetia Debug Report"
                if (!reader.EndOfStream && reader.ReadLine().StartsWith("Zennetia Debug Report"))
                {
                    // We want to ensure report format version is 1.
                    if (!reader.EndOfStream && reader.ReadLine().StartsWith("Report Format,1"))
                    {
                        if (!reader.EndOfStream)
                        {
                            // We want to advance to the start of statistics, namely the headers row.
                            string[] headersRow = reader.ReadLine().Split(',');
                            int headersRowIndex;
                            if (headersRow.Length >= 2 && headersRow[0] == "Headers Row" && int.TryParse(headersRow[1], NumberStyles.Any, CultureInfo.InvariantCulture, out headersRowIndex) && headersRowIndex > 3)
                            {
                                // Advance to (but not beyond) the headers row.
                                headersRowIndex -= 3;
                                for(; headersRowIndex > 1; --headersRowIndex)
                                {
                                    if (reader.EndOfStream)
                                        break;

                                    reader.ReadLine();
                                }

                                // Ensure headers match.
                                if (!reader.EndOfStream && reader.ReadLine().StartsWith("Time,Type,Description"))
                                {
                                    while (!reader.EndOfStream)
                                    {
                                        string[] lineItems = reader.ReadLine().Split(',');
                                        // Only lines with exactly three fields are kept. A
                                        // description containing a comma splits into more fields,
                                        // and that line is dropped.
                                        if (lineItems.Length == 3)
                                            listViewItems.Add(new ListViewItem(lineItems));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return listViewItems.ToArray();
        }

        /// <summary>
        /// Load the Link Debug Report at the specified path asynchronously.
        /// </summary>
        public string LinkLogFile
        {
            get { return linkLogFile; }
            set
            {
                // The double-checked lock starts the thread only once even when callers race,
                // because a second Thread.Start throws ThreadStateException.
                if ((t.ThreadState & ThreadState.Unstarted) == ThreadState.Unstarted)
                {
                    lock (t)
                    {
                        if ((t.ThreadState & ThreadState.Unstarted) == ThreadState.Unstarted)
                        {
                            t.Start();
                        }
                    }
                }

                // The path is stored before signalling so the worker sees the new value when it
                // wakes.
                linkLogFile = value;

                if (!aborted)
                {
                    try
                    {
                        fileSetEvent.Set();
                    }
                    catch (ObjectDisposedException) { }
                }
            }
        }

        /// <summary>
        /// Invoke the LinkLogRead event asynchronously.
        /// </summary>
        /// <param name="listViewItems">The items read from the report.</param>
        private void OnSuccessfulRead(ListViewItem[] listViewItems)
        {
            if (HandleLogRead != null)
            {
                safeToAbort.Reset();
                try
                {
                    // BeginInvoke returns without waiting for the handler. Exceptions from it are
                    // swallowed so that a closed or not-yet-created target does not end the worker
                    // thread.
                    if (!aborted)
                    {
                        if (sync != null)
                            sync.BeginInvoke(HandleLogRead, new object[] { this, listViewItems });
                        else
                            HandleLogRead(this, listViewItems);
                    }
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }

        private void OnUnableToAccessFile(string currentLog, string errorMessage)
        {
            if (HandleFileInaccessible != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                    {
                        if (sync != null)
                            sync.BeginInvoke(HandleFileInaccessible, new object[] { this, currentLog, errorMessage });
                        else
                            HandleFileInaccessible(this, currentLog, errorMessage);
                    }
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }

        private void OnUnableToLoadFile(string currentLog, string errorMessage)
        {
            if (HandleLoadFailure != null)
            {
                safeToAbort.Reset();
                try
                {
                    if (!aborted)
                    {
                        if (sync != null)
                            sync.BeginInvoke(HandleLoadFailure, new object[] { this, currentLog, errorMessage });
                        else
                            HandleLoadFailure(this, currentLog, errorMessage);
                    }
                }
                catch (InvalidOperationException) { }
                catch (NullReferenceException) { }
                safeToAbort.Set();
            }
        }

        private void Dispose(bool disposing)
        {
            if(disposing && !disposed)
            {
                // aborted is set before abortedEvent is signalled, so the woken worker loop sees
                // it and exits.
                aborted = true;
                try
                {
                    abortedEvent.Set();
                    safeToAbort.WaitOne();
                }
                catch (ObjectDisposedException) { }

                // An unstarted thread is started here so that MainProc runs, sees aborted, and
                // closes the wait handles.
                if ((t.ThreadState & ThreadState.Unstarted) == ThreadState.Unstarted)
                {
                    lock (t)
                    {
                        if ((t.ThreadState & ThreadState.Unstarted) == ThreadState.Unstarted)
                        {
                            t.Start();
                        }
                    }
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
