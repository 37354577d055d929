/*
 * Polls a unit on a background thread: it opens a TppSession on the port, asks
 * CheckConnectionToUnit every 500 ms, and posts each change of the magnet flag and any error to
 * the owner's thread through OwnerCallbacks. The loop ends on the first error or once Dispose
 * marks the callbacks disposed. Handlers are read only when a posted callback runs.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    public delegate void MagnetCheckerError(MagnetChecker magnetChecker, CommResult result, string message);

    public delegate void MagnetStatusUpdate(MagnetChecker magnetChecker, bool magnetFlag);

    /// <summary>
    /// Asks a unit twice a second whether it senses a magnet, on a background thread, until
    /// disposed; reports each change on the owner's thread.
    /// </summary>
    public class MagnetChecker : IDisposable
    {
        private static readonly TimeSpan Interval = TimeSpan.FromMilliseconds(500);

        private readonly OwnerCallbacks callbacks;
        private readonly string portName;

        public MagnetCheckerError HandleCommunicationError;
        public MagnetStatusUpdate HandleStatusUpdate;

        public MagnetChecker(Control owner, string portName)
        {
            callbacks = new OwnerCallbacks(owner);
            this.portName = portName;
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true, Name = "Magnet checker" }.Start();
        }

        public void Dispose()
        {
            callbacks.Dispose();
        }

        private void Run()
        {
            using (TppSession tpp = new TppSession())
            {
                // Null so the first answer is always reported.
                bool? lastMagnet = null;
                if (!tpp.SetPort(portName))
                {
                    Fail(tpp.GetLastError());
                    return;
                }
                // Checked once per pass, so after Dispose the thread finishes its sleep, leaves
                // and disposes the session.
                while (!callbacks.Disposed)
                {
                    int answer = tpp.CheckConnectionToUnit();
                    // Only 0 and 3 are accepted; 0 sets the flag, 3 clears it, any other answer
                    // ends polling with an error.
                    if (answer != 0 && answer != 3)
                    {
                        Fail(tpp.GetLastError());
                        return;
                    }
                    bool magnet = answer == 0;
                    if (magnet != lastMagnet)
                    {
                        lastMagnet = magnet;
                        callbacks.Post(() => HandleStatusUpdate?.Invoke(this, magnet));
                    }
                    Thread.Sleep(Interval);
                }
            }
        }

        private void Fail(string message)
        {
            // Every error, including a failed SetPort, is reported as OnePinCableNotDetected with
            // the engine's last error text.
            callbacks.Post(() => HandleCommunicationError?.Invoke(this, CommResult.OnePinCableNotDetected, message));
        }
    }
}
