using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    public delegate void DatalogDecoderHandler(DatalogDecoder decoder);

    public delegate void DatalogDecodeFailureHandler(DatalogDecoder decoder, string errorMessage);

    public delegate void DatalogUnauthorizedModelHandler(DatalogDecoder decoder, string model);

    public delegate void DatalogProgressHandler(DatalogDecoder decoder, string progress, double percentageComplete);

    /// <summary>
    /// Decodes a datalog (.tdf) or SST file (.tsf) into a file of record lines for the reports, on
    /// a background thread, with the unit's own parameters or a chosen parameter file (TPF);
    /// refuses a model the authorization level does not cover. Reports on the owner's thread and
    /// always ends with HandleDecodeCompletion.
    /// </summary>
    public class DatalogDecoder : IDisposable
    {
        private readonly string datalogFile;
        private readonly string tpfFile;
        private readonly ProductModelType authorizationLevel;
        private OwnerCallbacks callbacks;
        private volatile string decodedFile = string.Empty;

        public DatalogDecoderHandler HandleNoRecords;
        public DatalogDecoderHandler HandleIdNotSupported;
        public TpfLoadFailureHandler HandleTpfLoadFailure;
        public DatalogDecodeFailureHandler HandleDecodeFailure;
        public DatalogUnauthorizedModelHandler HandleUnauthorizedModel;
        public DatalogProgressHandler ReportProgress;
        public DatalogDecoderHandler HandleDecodeCompletion;

        /// <summary>
        /// tpfFile null or "" converts with the parameters the file holds.
        /// </summary>
        public DatalogDecoder(string datalogFile, string tpfFile, ProductModelType authorizationLevel)
        {
            this.datalogFile = datalogFile;
            this.tpfFile = tpfFile ?? string.Empty;
            this.authorizationLevel = authorizationLevel;
            try
            {
                Ctn = new DatalogRecordSet(datalogFile).Ctn;
            }
            catch (ArgumentException)
            {
                Ctn = string.Empty;
            }
            ResolutionAndRange = string.Empty;
        }

        public string Ctn { get; private set; }

        public string ResolutionAndRange { get; private set; }

        /// <summary>
        /// Whether records were decoded, so the source file may be moved away.
        /// </summary>
        public bool DataProcessedFlag { get; private set; }

        /// <summary>
        /// The decoded record lines; "" when decoding failed or found no records.
        /// </summary>
        public string GetDecodedFile()
        {
            return decodedFile;
        }

        public void Start(Control owner)
        {
            callbacks = new OwnerCallbacks(owner);
            new Thread(Run) { IsBackground = true, Name = "Datalog decoder " + Path.GetFileName(datalogFile) }.Start();
        }

        /// <summary>
        /// No callback comes after this, and the decoded file is deleted.
        /// </summary>
        public void Dispose()
        {
            callbacks?.Dispose();
            DeleteDecodedFile();
        }

        private void Run()
        {
            bool manual = tpfFile.Length > 0;
            using (TppSession tpp = new TppSession())
            {
                if (manual && !tpp.LoadParameterFile(tpfFile))
                {
                    string error = tpp.GetLastError();
                    callbacks.Post(() => HandleTpfLoadFailure?.Invoke(this, tpfFile, error));
                }
                else
                {
                    string resolution;
                    // Also loads the file's own parameters when no TPF is chosen.
                    tpp.GetDatalogResolutionAndRange(manual, datalogFile, out resolution);
                    if ((authorizationLevel & tpp.ModelType) != tpp.ModelType)
                    {
                        string model = tpp.Model;
                        callbacks.Post(() => HandleUnauthorizedModel?.Invoke(this, model));
                    }
                    else if (manual && Ctn.Length > 0 && Ctn != tpp.Ctn && !tpp.ArgosUnits.Contains(Ctn))
                    {
                        callbacks.Post(() => HandleIdNotSupported?.Invoke(this));
                    }
                    else
                    {
                        ResolutionAndRange = resolution ?? string.Empty;
                        Decode(tpp, manual);
                    }
                }
            }
            callbacks.Post(() => HandleDecodeCompletion?.Invoke(this));
        }

        private void Decode(TppSession tpp, bool manual)
        {
            string file = GetTempFileHelper.GetTempFileName();
            TppProgressReporter progress = (state, step, totalSteps) =>
                callbacks.Post(() => ReportProgress?.Invoke(this, "Converting...", 100.0 * step / Math.Max(totalSteps, 1)));
            if (!tpp.DecodeDatalog(manual, datalogFile, file, progress))
            {
                string error = tpp.GetLastError();
                File.Delete(file);
                callbacks.Post(() => HandleDecodeFailure?.Invoke(this, error));
            }
            else if (!File.ReadLines(file).Any(line => line.Length > 0 && !line.StartsWith("endOfFileRecord", StringComparison.Ordinal)))
            {
                File.Delete(file);
                callbacks.Post(() => HandleNoRecords?.Invoke(this));
            }
            else
            {
                if (Ctn.Length == 0)
                {
                    Ctn = tpp.Ctn;
                }
                DataProcessedFlag = true;
                decodedFile = file;
            }
            GC.KeepAlive(progress);
        }

        private void DeleteDecodedFile()
        {
            string file = decodedFile;
            decodedFile = string.Empty;
            if (file.Length > 0)
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                    // A report may still be reading it; the temp folder keeps it.
                }
            }
        }
    }
}
