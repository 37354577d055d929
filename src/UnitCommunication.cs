using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Downloads a unit's datalog or its parameters (TPF) on a background thread, through the
    /// engine, and reports on the owner's thread. A model the authorization level does not cover
    /// is refused before anything is downloaded.
    /// </summary>
    public class UnitCommunication : IDisposable
    {
        public delegate void CompletionHandler(UnitCommunication comm, CommResult result);
        public delegate void UnauthorizedModelHandler(UnitCommunication comm, string modelName);
        public delegate void FailureHandler(UnitCommunication comm, CommResult result, string message);

        /// <summary>
        /// A step above 0 of a total above 0 counts bytes downloaded; otherwise the status is text.
        /// </summary>
        public delegate void StatusHandler(UnitCommunication comm, string status, int step, int totalSteps);

        /// <summary>
        /// Asked when manual addresses do not fit the log memory: true downloads the fixed range.
        /// </summary>
        public delegate bool AddressRepairHandler(UnitCommunication comm, string errors, int memoryStart, int memoryEnd, int pageSize,
            int startAddress, int endAddress, int fixedStartAddress, int fixedEndAddress);

        private readonly OwnerCallbacks callbacks;
        private readonly ProductModelType authorizationLevel;
        private TppProgressReporter progressReporter;

        public CompletionHandler HandleCommunicationCompletion;
        public UnauthorizedModelHandler HandleUnauthorizedModel;
        public FailureHandler HandleDownloadFailure;
        public StatusHandler ReportStatus;
        public AddressRepairHandler HandleAddressRepair;

        public UnitCommunication(Control owner, ProductModelType authorizationLevel)
        {
            callbacks = new OwnerCallbacks(owner);
            this.authorizationLevel = authorizationLevel;
        }

        /// <summary>
        /// The port the unit was reached on.
        /// </summary>
        public string PortName { get; private set; }

        /// <summary>
        /// The unit's and the PC's clocks when they were read, Unix seconds.
        /// </summary>
        public uint UnitTime { get; private set; }

        public uint PcTime { get; private set; }

        /// <summary>
        /// How much of the data region of log memory is still free, in percent.
        /// </summary>
        public double DatalogPercentageRemaining { get; private set; }

        /// <summary>
        /// The engine's port name for the TSC-4 or TSC-7 USB cable with the device id.
        /// </summary>
        public static string GetSpecificTsc4Or7PortName(string deviceId)
        {
            return "USBTSC4:" + deviceId;
        }

        public void Start(CommType commType, string portName, string fileName, DatalogSize size)
        {
            Start(commType, portName, fileName, 0, 0, size);
        }

        /// <summary>
        /// The addresses are used only for a manual datalog size.
        /// </summary>
        public void Start(CommType commType, string portName, string fileName, int startAddress, int endAddress, DatalogSize size)
        {
            PortName = portName;
            new Thread(() => Run(commType, fileName, startAddress, endAddress, size)) { IsBackground = true, Name = "Unit communication" }.Start();
        }

        public void Dispose()
        {
            callbacks.Dispose();
        }

        private void Run(CommType commType, string fileName, int startAddress, int endAddress, DatalogSize size)
        {
            using (TppSession tpp = new TppSession())
            {
                string model;
                Status("Connecting to the unit...");
                if (!tpp.SetPort(PortName) || !tpp.RetrieveModelName(out model))
                {
                    Fail(CommResult.OnePinCableNotDetected, tpp.GetLastError());
                    return;
                }
                Status("Reading the unit's parameters...");
                if (!tpp.RetrieveParameters(null))
                {
                    Fail(CommResult.Error, tpp.GetLastError());
                    return;
                }
                if ((authorizationLevel & tpp.ModelType) != tpp.ModelType)
                {
                    callbacks.Post(() => HandleUnauthorizedModel?.Invoke(this, model));
                    return;
                }
                uint pcTime, unitTime;
                if (tpp.RetrieveTime(out pcTime, out unitTime))
                {
                    PcTime = pcTime;
                    UnitTime = unitTime;
                }
                if (commType == CommType.DownloadParameters)
                {
                    Finish(tpp.WriteParameters(fileName), CommResult.Completed, tpp);
                    return;
                }
                int pageSize, dataStart, dataEnd, eventStart, eventEnd, dataPosition, eventPosition;
                if (!tpp.RetrieveLogMemoryInformation(out pageSize, out dataStart, out dataEnd, out eventStart, out eventEnd, out dataPosition, out eventPosition))
                {
                    Fail(CommResult.Error, tpp.GetLastError());
                    return;
                }
                DatalogPercentageRemaining = 100.0 * (dataEnd - dataPosition) / (dataEnd - dataStart);
                if (size == DatalogSize.Manual && !FitAddresses(dataStart, dataEnd, pageSize, ref startAddress, ref endAddress))
                {
                    Fail(CommResult.Error, "Download canceled: the address range does not fit the datalog.");
                    return;
                }
                bool empty = size == DatalogSize.EventLog ? eventPosition == eventStart : dataPosition == dataStart;
                Status("Downloading log memory & conversion parameters...");
                progressReporter = (state, step, totalSteps) => callbacks.Post(() => ReportStatus?.Invoke(this, string.Empty, step, totalSteps));
                bool completed;
                bool ok = tpp.RetrieveDatalog(fileName, size, startAddress, endAddress, out completed, progressReporter);
                Finish(ok, empty ? CommResult.CompletedButEmpty : completed ? CommResult.Completed : CommResult.CompletedWithWarnings, tpp);
            }
        }

        /// <summary>
        /// Checks manual addresses against the data region and its pages; when they do not fit,
        /// asks whether to download the nearest range that does.
        /// </summary>
        private bool FitAddresses(int dataStart, int dataEnd, int pageSize, ref int startAddress, ref int endAddress)
        {
            List<string> errors = new List<string>();
            if (startAddress < dataStart || startAddress >= dataEnd)
            {
                errors.Add("The start address is outside the datalog.");
            }
            if (endAddress < dataStart || endAddress >= dataEnd)
            {
                errors.Add("The end address is outside the datalog.");
            }
            if (startAddress % pageSize != 0)
            {
                errors.Add("The start address is not the first byte of a page.");
            }
            if ((endAddress + 1) % pageSize != 0)
            {
                errors.Add("The end address is not the last byte of a page.");
            }
            if (errors.Count == 0)
            {
                return true;
            }
            int start = startAddress, end = endAddress;
            int fixedStart = Math.Min(Math.Max(dataStart, start - start % pageSize), dataEnd - pageSize);
            int fixedEnd = Math.Max(Math.Min(dataEnd - 1, end - end % pageSize + pageSize - 1), fixedStart + pageSize - 1);
            if (!callbacks.Ask(() => HandleAddressRepair != null &&
                HandleAddressRepair(this, string.Join(Environment.NewLine, errors) + Environment.NewLine, dataStart, dataEnd - 1, pageSize, start, end, fixedStart, fixedEnd)))
            {
                return false;
            }
            startAddress = fixedStart;
            endAddress = fixedEnd;
            return true;
        }

        private void Status(string status)
        {
            callbacks.Post(() => ReportStatus?.Invoke(this, status, 0, 0));
        }

        private void Fail(CommResult result, string message)
        {
            callbacks.Post(() => HandleDownloadFailure?.Invoke(this, result, "Error: " + message));
        }

        private void Finish(bool ok, CommResult result, TppSession tpp)
        {
            if (ok)
            {
                callbacks.Post(() => HandleCommunicationCompletion?.Invoke(this, result));
            }
            else
            {
                Fail(CommResult.Error, tpp.GetLastError());
            }
        }
    }
}
