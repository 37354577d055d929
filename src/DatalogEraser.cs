/*
 * Erases a unit's log memory and then checks that it is empty. Start runs Run on a new background
 * thread. Run opens an engine session, connects on the port (asking RetryCommunication whether to
 * try again), reads the unit's parameters, checks the model against the authorization level,
 * erases the memory, and then checks both the connection and the erase result. Every status, error
 * and completion goes through the owner callbacks to the public handler fields, so those fields
 * must be set before Start. The first failure posts one HandleEraseError and ends the run.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Erases a unit's log memory on a background thread, through the engine, and checks that it
    /// is empty afterwards; reports on the owner's thread. A model the authorization level does
    /// not cover is refused.
    /// </summary>
    public class DatalogEraser : IDisposable
    {
        /// <summary>
        /// eraseLongerThanExpected covers the erase and the check after it, because the stopwatch
        /// is read only after CheckEraseResult.
        /// </summary>
        public delegate void EraseCompletedHandler(DatalogEraser eraser, bool eraseLongerThanExpected);
        /// <summary>
        /// Run reports step values 0 to 3, with totalSteps always set to Steps.
        /// </summary>
        public delegate void StatusHandler(DatalogEraser eraser, string status, int step, int totalSteps);
        /// <summary>
        /// Return true to try connecting again; false, or no handler at all, ends the run with
        /// OnePinCableNotDetected.
        /// </summary>
        public delegate bool RetryHandler(DatalogEraser eraser);
        public delegate void EraseErrorHandler(DatalogEraser eraser, CommResult result, string message);

        /// <summary>
        /// Longer than this, an erase is reported as taking longer than expected.
        /// </summary>
        private static readonly TimeSpan ExpectedEraseTime = TimeSpan.FromMinutes(1);

        /// <summary>
        /// The totalSteps passed with every status, for the four reported steps 0 to 3.
        /// </summary>
        private const int Steps = 4;

        private readonly OwnerCallbacks callbacks;
        private readonly string portName;
        private readonly LogMemoryType memoryType;
        private readonly ProductModelType authorizationLevel;
        /// <summary>
        /// The reporter ignores the engine's own state and step numbers and re-posts the step 2
        /// text on each progress call.
        /// </summary>
        private TppProgressReporter progressReporter;

        public EraseCompletedHandler HandleEraseCompleted;
        public StatusHandler ReportStatus;
        public RetryHandler RetryCommunication;
        public EraseErrorHandler HandleEraseError;

        public DatalogEraser(Control owner, string portName, LogMemoryType memoryType, ProductModelType authorizationLevel)
        {
            callbacks = new OwnerCallbacks(owner);
            this.portName = portName;
            this.memoryType = memoryType;
            this.authorizationLevel = authorizationLevel;
        }

        public void Start()
        {
            // Each Start makes a new thread, and IsBackground keeps that thread from holding the
            // process open.
            new Thread(Run) { IsBackground = true, Name = "Datalog eraser" }.Start();
        }

        public void Dispose()
        {
            // This only releases the owner callbacks; it does not stop a Run that is still
            // working.
            callbacks.Dispose();
        }

        private void Run()
        {
            // The using block disposes the session on every return path, including each Fail.
            using (TppSession tpp = new TppSession())
            {
                string model;
                Status("Connecting to the unit...", 0);
                // Because of short-circuiting, the model name is read only once the port is set; a
                // failure in either step asks whether to retry.
                while (!tpp.SetPort(portName) || !tpp.RetrieveModelName(out model))
                {
                    // The handler is called through Ask, and its answer decides the retry; with no
                    // handler the lambda returns false.
                    if (!callbacks.Ask(() => RetryCommunication != null && RetryCommunication(this)))
                    {
                        Fail(CommResult.OnePinCableNotDetected, tpp.GetLastError());
                        return;
                    }
                }
                Status("Reading the unit's parameters...", 1);
                if (!tpp.RetrieveParameters(null))
                {
                    Fail(CommResult.Error, tpp.GetLastError());
                    return;
                }
                // Every flag of the unit's model must be in the level. For example, a level of A|B
                // with a model of B gives B == B and passes, while a model of C gives 0 != C and
                // is refused.
                if ((authorizationLevel & tpp.ModelType) != tpp.ModelType)
                {
                    Fail(CommResult.Error, "You do not have the proper authorization code to erase the datalog of model \"" + model + "\".");
                    return;
                }
                Status("Erasing datalog...", 2);
                // Timing starts just before the erase and is read after the erase result is
                // checked.
                Stopwatch time = Stopwatch.StartNew();
                progressReporter = (state, step, totalSteps) => Status("Erasing datalog...", 2);
                // Progress reports during the erase go through progressReporter.
                if (!tpp.EraseDatalog(memoryType, progressReporter))
                {
                    Fail(CommResult.Error, tpp.GetLastError());
                    return;
                }
                Status("Checking the erased datalog...", 3);
                // Only the results 0 and 3 go on to the erase check; any other value is reported
                // as lost communication.
                int connection = tpp.CheckConnectionToUnit();
                if (connection != 0 && connection != 3)
                {
                    Fail(CommResult.LostCommunicationAfterErase, tpp.GetLastError());
                    return;
                }
                if (!tpp.CheckEraseResult(memoryType))
                {
                    Fail(CommResult.Error, tpp.GetLastError());
                    return;
                }
                // For example, 75 s elapsed is more than 60 s, so longer is true.
                bool longer = time.Elapsed > ExpectedEraseTime;
                // The flag is taken into a local first, so the posted lambda carries a fixed
                // value.
                callbacks.Post(() => HandleEraseCompleted?.Invoke(this, longer));
            }
        }

        private void Status(string status, int step)
        {
            // The status is posted rather than raised here, because Run is on the background
            // thread; with no handler set, nothing happens.
            callbacks.Post(() => ReportStatus?.Invoke(this, status, step, Steps));
        }

        private void Fail(CommResult result, string message)
        {
            // Failures reach HandleEraseError through the same post, with the result code and the
            // engine's or the code's own message.
            callbacks.Post(() => HandleEraseError?.Invoke(this, result, message));
        }
    }
}
