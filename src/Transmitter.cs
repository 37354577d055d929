namespace Zennetia.Tdc
{
    /// <summary>
    /// A transmitter named in a forwarding rule, by CTN or IMEI.
    /// </summary>
    public abstract class Transmitter
    {
        /// <summary>
        /// The CTN, "" when the rule names the transmitter by IMEI.
        /// </summary>
        public abstract string Ctn { get; }

        /// <summary>
        /// The IMEI, 0 when the rule names the transmitter by CTN.
        /// </summary>
        public abstract long Imei { get; }
    }
}
