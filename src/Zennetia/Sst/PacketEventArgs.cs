using System;

namespace Zennetia.Sst
{
    /// <summary>
    /// A packet the local modem received: its type byte first.
    /// </summary>
    public class PacketEventArgs : EventArgs
    {
        public PacketEventArgs(byte[] packet)
        {
            Packet = packet;
        }

        public byte[] Packet { get; private set; }
    }
}
