using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// What the program knows of a product family, by the family name a parameter file gives.
    /// </summary>
    public static class ProductFamily
    {
        /// <summary>
        /// Whether live uplink messages of the family can be shown: every family the engine names.
        /// </summary>
        public static bool IsProductFamilySupported(string family)
        {
            return !string.IsNullOrEmpty(family);
        }

        /// <summary>
        /// Whether the family's GPS receiver is a u-blox one ("ublox" or "u-blox" in the name).
        /// </summary>
        public static bool IsUbloxGps(string family)
        {
            return family != null && (family.IndexOf("ublox", StringComparison.OrdinalIgnoreCase) >= 0 || family.IndexOf("u-blox", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
