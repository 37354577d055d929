using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Reads data files or a folder of them into a message set on a background thread, asking
    /// about damaged files, and reports each file as it is scanned and the finished set with the
    /// files read, the files that could not be opened and those not of the format, on the owner's
    /// thread.
    /// </summary>
    public class IMessageRecordsCreator : IDisposable
    {
        public delegate void ScanningFileHandler(string fileName, int fileNumber, int fileCount);

        public delegate void RecordsCreatedHandler(IMessageRecords dataSet, string[] processedFiles, string[] inaccessibleFiles, string[] badFormatFiles);

        private static readonly string[] ArgosExtensions = { ".ds", ".txt", ".aws", ".xml" };

        private readonly OwnerCallbacks callbacks;

        /// <summary>
        /// Reads Argos files, keeping the messages of the decimal IDs.
        /// </summary>
        public IMessageRecordsCreator(ArgosDataSet dataSet, string[] files, string[] decimalIds, Control owner, ArgosDataSet.PermitRepair permitRepair,
            ScanningFileHandler scanningFile, RecordsCreatedHandler recordsCreated)
            : this(dataSet, files, owner, callbacks => file => dataSet.AddData(file, decimalIds,
                permitRepair == null ? null : new ArgosDataSet.PermitRepair((name, errors, sections) => callbacks.Ask(() => permitRepair(name, errors, sections)))),
                scanningFile, recordsCreated)
        {
        }

        /// <summary>
        /// Reads the Argos files (.ds, .txt, .aws, .xml) of a folder.
        /// </summary>
        public IMessageRecordsCreator(ArgosDataSet dataSet, string folder, string[] decimalIds, Control owner, ArgosDataSet.PermitRepair permitRepair,
            ScanningFileHandler scanningFile, RecordsCreatedHandler recordsCreated)
            : this(dataSet, FilesOf(folder, ArgosExtensions), decimalIds, owner, permitRepair, scanningFile, recordsCreated)
        {
        }

        /// <summary>
        /// Reads uplink-receiver capture files.
        /// </summary>
        public IMessageRecordsCreator(UplinkMessageSet dataSet, string[] files, Control owner, UplinkMessageSet.PermitRepair permitRepair,
            ScanningFileHandler scanningFile, RecordsCreatedHandler recordsCreated)
            : this(dataSet, files, owner, callbacks => file => dataSet.AddData(file,
                permitRepair == null ? null : new UplinkMessageSet.PermitRepair((name, errors, sections) => callbacks.Ask(() => permitRepair(name, errors, sections)))),
                scanningFile, recordsCreated)
        {
        }

        /// <summary>
        /// Reads Globalstar files (.gdf, .glf, .txt).
        /// </summary>
        public IMessageRecordsCreator(GlobalstarDataSet dataSet, string[] files, Control owner, ScanningFileHandler scanningFile, RecordsCreatedHandler recordsCreated)
            : this(dataSet, files, owner, callbacks => file => dataSet.AddData(file) ? DataFileStatus.Read : DataFileStatus.BadFormat, scanningFile, recordsCreated)
        {
        }

        /// <summary>
        /// Reads Iridium files (.idf, .msg).
        /// </summary>
        public IMessageRecordsCreator(IridiumDataSet dataSet, string[] files, Control owner, ScanningFileHandler scanningFile, RecordsCreatedHandler recordsCreated)
            : this(dataSet, files, owner, callbacks => dataSet.AddData, scanningFile, recordsCreated)
        {
        }

        /// <summary>
        /// readFile gives the reader of one file, which asks its repair questions through the
        /// callbacks.
        /// </summary>
        private IMessageRecordsCreator(IMessageRecords dataSet, string[] files, Control owner, Func<OwnerCallbacks, Func<string, DataFileStatus>> readFile,
            ScanningFileHandler scanningFile, RecordsCreatedHandler recordsCreated)
        {
            callbacks = new OwnerCallbacks(owner);
            Func<string, DataFileStatus> read = readFile(callbacks);
            new Thread(() => Run(dataSet, files, read, scanningFile, recordsCreated)) { IsBackground = true, Name = "Message records creator" }.Start();
        }

        public void Dispose()
        {
            callbacks.Dispose();
        }

        /// <summary>
        /// The files of a folder with one of the extensions, in name order; none when the folder
        /// cannot be read.
        /// </summary>
        public static string[] FilesOf(string folder, string[] extensions)
        {
            try
            {
                return Directory.GetFiles(folder).Where(file => extensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                    .OrderBy(file => file, StringComparer.OrdinalIgnoreCase).ToArray();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return new string[0];
            }
        }

        private void Run(IMessageRecords dataSet, string[] files, Func<string, DataFileStatus> readFile,
            ScanningFileHandler scanningFile, RecordsCreatedHandler recordsCreated)
        {
            List<string> processed = new List<string>(), inaccessible = new List<string>(), badFormat = new List<string>();
            for (int i = 0; i < files.Length && !callbacks.Disposed; i++)
            {
                string file = files[i];
                int number = i + 1;
                callbacks.Post(() => scanningFile?.Invoke(file, number, files.Length));
                try
                {
                    switch (readFile(file))
                    {
                        case DataFileStatus.Read:
                            processed.Add(file);
                            break;
                        case DataFileStatus.BadFormat:
                            badFormat.Add(file);
                            break;
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    inaccessible.Add(file);
                }
            }
            callbacks.Post(() => recordsCreated?.Invoke(dataSet, processed.ToArray(), inaccessible.ToArray(), badFormat.ToArray()));
        }
    }
}
