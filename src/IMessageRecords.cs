using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Messages read from data files, by transmitter, as the packed message records the engine
    /// decodes: "packedMessageRecord,&lt;time&gt;,&lt;Argos ID&gt;,,&lt;satellite&gt;,&lt;count&gt;,&lt;ESN&gt;,&lt;IMEI&gt;,
    /// &lt;payload as hex bytes&gt;,,,", plus any location records the files carry.
    /// </summary>
    public interface IMessageRecords
    {
        /// <summary>
        /// The transmitters that have records: Argos decimal IDs, ESNs or IMEIs.
        /// </summary>
        string[] Transmitters { get; }

        /// <summary>
        /// The transmitter's records between the dates, one a line, each ending in '\n'.
        /// </summary>
        string GetRecords(string transmitter, DateTime startDate, DateTime endDate);

        string[] GetRecordsArray(string transmitter, DateTime startDate, DateTime endDate);
    }
}
