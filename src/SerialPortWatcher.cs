/*
 * Keeps the last sorted port list and, on each timer tick, compares a fresh one against it; only a
 * difference replaces the list and sets the caller's event.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Sets the event whenever a serial port comes or goes, as SerialPort.GetPortNames lists
    /// them, checked every second.
    /// </summary>
    public class SerialPortWatcher : IDisposable
    {
        private readonly AutoResetEvent changed;
        private readonly Timer timer;
        private string[] ports;

        public SerialPortWatcher(AutoResetEvent changed)
        {
            this.changed = changed;
            // Taken now so that ports already present when the watcher starts never signal.
            ports = SortedPortNames();
            timer = new Timer(Poll, null, 1000, 1000);
        }

        private static string[] SortedPortNames()
        {
            string[] names = SerialPort.GetPortNames();
            // Sorting makes a mere reordering of the same ports compare equal in Poll.
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        private void Poll(object state)
        {
            string[] now = SortedPortNames();
            if (!now.SequenceEqual(ports))
            {
                ports = now;
                // If the caller disposed its event first, Set throws ObjectDisposedException,
                // which is ignored.
                try
                {
                    changed.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        public void Dispose()
        {
            // The event belongs to the caller, so only the timer is disposed.
            timer.Dispose();
        }
    }
}
