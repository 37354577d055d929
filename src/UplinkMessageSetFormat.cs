using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The line formats of uplink receivers that UplinkMessageSet reads. The values are flags so
    /// that the formats seen on one link can be collected; a single received line has exactly one
    /// of them, or none when it is no message line.
    /// </summary>
    [Flags]
    public enum UplinkMessageSetFormat
    {
        /// <summary>
        /// No message line.
        /// </summary>
        none = 0,

        /// <summary>
        /// TSUR400 normal output: "yyyy/MM/dd HH:mm:ss,&lt;hex id&gt;,&lt;payload hex&gt;".
        /// </summary>
        tsur400Normal = 1,

        /// <summary>
        /// TSUR400 diagnostic output: the normal line followed by
        /// ",&lt;signal strength&gt;,&lt;frequency&gt;".
        /// </summary>
        tsur400Diag = 2,

        /// <summary>
        /// TSUR-B normal output: "B,&lt;unix time&gt;,&lt;hex id&gt;,&lt;payload hex&gt;".
        /// </summary>
        tsurBNormal = 4
    }
}
