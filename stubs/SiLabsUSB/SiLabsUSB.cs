// Stand-in for the SiLabs USB library that talks to the USB cables and receivers (TSC-4, TSC-5A,
// TSC-7, TSC-9), which cannot be had here. The connected devices are the lines of the text file
// named by the environment variable SILABS_USB_DEVICES, one device a line:
//     <vendor id> <product id> <device id> [<file of the bytes it receives>]
// e.g. "1d97 000d AB12 /tmp/cable.txt". The file is read again as it changes, so devices can come
// and go while the program runs. An opened device sends the bytes of its file, a line at a time,
// and then stays quiet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SiLabsUSB
{
    public delegate void DeviceChangedHandler(object sender);

    public delegate void BytesReceivedHandler(BytesReceivedEventArgs args);

    public class BytesReceivedEventArgs : EventArgs
    {
        public BytesReceivedEventArgs(byte[] receivedBytes)
        {
            ReceivedBytes = receivedBytes;
        }

        public byte[] ReceivedBytes { get; private set; }
    }

    /// <summary>
    /// Watches for devices of one vendor and product id; DeviceChanged is raised on a pool thread
    /// when one comes or goes.
    /// </summary>
    public class UsbDeviceDetector : IDisposable
    {
        private readonly string vendorId;
        private readonly string productId;
        private readonly Timer timer;
        private string[] devices;

        public event DeviceChangedHandler DeviceChanged;

        public UsbDeviceDetector(string vendorId, string productId)
        {
            this.vendorId = vendorId;
            this.productId = productId;
            devices = ConnectedDevices;
            timer = new Timer(Poll, null, 500, 500);
        }

        /// <summary>
        /// The device ids of the connected devices.
        /// </summary>
        public string[] ConnectedDevices
        {
            get { return Devices().Where(d => d.VendorId == vendorId && d.ProductId == productId).Select(d => d.DeviceId).ToArray(); }
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        private void Poll(object state)
        {
            string[] now = ConnectedDevices;
            if (!now.SequenceEqual(devices))
            {
                devices = now;
                DeviceChanged?.Invoke(this);
            }
        }

        internal static List<Device> Devices()
        {
            string list = Environment.GetEnvironmentVariable("SILABS_USB_DEVICES");
            List<Device> devices = new List<Device>();
            try
            {
                if (!string.IsNullOrEmpty(list) && File.Exists(list))
                {
                    foreach (string line in File.ReadAllLines(list))
                    {
                        string[] parts = line.Split(new[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length >= 3)
                        {
                            devices.Add(new Device { VendorId = parts[0], ProductId = parts[1], DeviceId = parts[2], DataFile = parts.Length > 3 ? parts[3] : null });
                        }
                    }
                }
            }
            catch (IOException)
            {
                // The list is being rewritten; it is read again at the next poll.
            }
            return devices;
        }

        internal class Device
        {
            public string VendorId;
            public string ProductId;
            public string DeviceId;
            public string DataFile;
        }
    }

    /// <summary>
    /// An opened device: the bytes it receives, its line settings, and its removal.
    /// </summary>
    public class UsbDevice : IDisposable
    {
        private readonly UsbDeviceDetector detector;
        private readonly string deviceId;
        private readonly Thread reader;
        private volatile bool closed;

        public event BytesReceivedHandler BytesReceived;

        /// <summary>
        /// Raised when the open device is unplugged.
        /// </summary>
        public event DeviceChangedHandler Removed;

        private UsbDevice(UsbDeviceDetector.Device device, string vendorId, string productId, int baudRate)
        {
            deviceId = device.DeviceId;
            BaudRate = baudRate;
            detector = new UsbDeviceDetector(vendorId, productId);
            detector.DeviceChanged += sender =>
            {
                if (!closed && !detector.ConnectedDevices.Contains(deviceId))
                {
                    Removed?.Invoke(this);
                }
            };
            reader = new Thread(() => Send(device.DataFile)) { IsBackground = true, Name = "SiLabsUSB " + deviceId };
            reader.Start();
        }

        /// <summary>
        /// Opens the connected device with the ids; an empty device id takes the first. IOException
        /// when there is none.
        /// </summary>
        public static UsbDevice Open(string vendorId, string productId, string deviceId, int baudRate)
        {
            UsbDeviceDetector.Device device = UsbDeviceDetector.Devices().FirstOrDefault(d => d.VendorId == vendorId && d.ProductId == productId &&
                (string.IsNullOrEmpty(deviceId) || d.DeviceId == deviceId));
            if (device == null)
            {
                throw new IOException("No USB device " + vendorId + ":" + productId + " " + deviceId + " is connected.");
            }
            return new UsbDevice(device, vendorId, productId, baudRate);
        }

        public int BaudRate { get; set; }

        public bool Dtr { get; set; }

        public void Dispose()
        {
            closed = true;
            detector.Dispose();
        }

        private void Send(string dataFile)
        {
            if (string.IsNullOrEmpty(dataFile) || !File.Exists(dataFile))
            {
                return;
            }
            using (StreamReader data = new StreamReader(dataFile, System.Text.Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while (!closed && (line = data.ReadLine()) != null)
                {
                    Thread.Sleep(100);
                    if (!closed)
                    {
                        BytesReceived?.Invoke(new BytesReceivedEventArgs(System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(line + "\r\n")));
                    }
                }
            }
        }
    }
}
