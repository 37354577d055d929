using System;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Lists the computer's serial ports.
    /// </summary>
    public static class SerialPortHelper
    {
        /// <summary>
        /// The port names sorted by their text and then by their number, so COM2 comes before
        /// COM10.
        /// </summary>
        public static string[] GetSortedSerialPortNames()
        {
            return SerialPort.GetPortNames().Distinct()
                .OrderBy(name => Regex.Replace(name, @"\d+$", string.Empty), StringComparer.OrdinalIgnoreCase)
                .ThenBy(name => Regex.IsMatch(name, @"\d+$") ? long.Parse(Regex.Match(name, @"\d+$").Value) : -1)
                .ToArray();
        }
    }
}
