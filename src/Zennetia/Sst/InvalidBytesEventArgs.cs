using System;

namespace Zennetia.Sst
{
    /// <summary>
    /// An answer from the modem that is not a packet.
    /// </summary>
    public class InvalidBytesEventArgs : EventArgs
    {
        public InvalidBytesEventArgs(string bytes)
        {
            Bytes = bytes;
        }

        public string Bytes { get; private set; }
    }
}
