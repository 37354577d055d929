using System;
using System.Management;
using SiLabsUSB;

namespace Zennetia.Usb
{
    /// <summary>
    /// An open connection to one of the maker's USB cables or receivers (vendor id 1d97): the
    /// bytes it receives, its DTR line, and notice when it is unplugged.
    /// </summary>
    public class UsbSession : IDisposable
    {
        private const string VendorId = "1d97";
        private readonly UsbDevice device;

        public event BytesReceivedHandler BytesReceived;

        /// <summary>
        /// Raised when the device is unplugged while the session is open.
        /// </summary>
        public event DeviceChangedHandler SurpriseDisconnect;

        /// <summary>
        /// Opens the device of the product id and device id ("" for the first one). IOException
        /// when it is not connected.
        /// </summary>
        public UsbSession(string productId, string deviceId, int baudRate, bool hardwareFlowControl)
        {
            device = UsbDevice.Open(VendorId, productId, deviceId, baudRate);
            device.BytesReceived += args => BytesReceived?.Invoke(args);
            device.Removed += sender => SurpriseDisconnect?.Invoke(this);
        }

        public UsbSession(string productId, int baudRate)
            : this(productId, string.Empty, baudRate, false)
        {
        }

        /// <summary>
        /// Whether a TSC-5A receiver (product id 0005) is connected.
        /// </summary>
        public static bool IsTSC5AConnected
        {
            get
            {
                using (UsbDeviceDetector detector = new UsbDeviceDetector(VendorId, "0005"))
                {
                    return detector.ConnectedDevices.Length > 0;
                }
            }
        }

        /// <summary>
        /// Whether one of the maker's USB devices is plugged in without its driver installed, as
        /// Windows Management reports it; false where that cannot be asked.
        /// </summary>
        public static bool IsDeviceConnectedWithoutDriver
        {
            get
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                        "SELECT DeviceID FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 28 AND DeviceID LIKE 'USB\\\\VID_" + VendorId.ToUpperInvariant() + "%'"))
                    {
                        return searcher.Get().Count > 0;
                    }
                }
                catch (Exception ex) when (ex is ManagementException || ex is NotImplementedException || ex is PlatformNotSupportedException || ex is TypeInitializationException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Drives DTR active, which powers the units' 1-pin connector.
        /// </summary>
        public bool SetDtrActiveControl
        {
            set { device.Dtr = value; }
        }

        public void Dispose()
        {
            device.Dispose();
        }
    }
}
