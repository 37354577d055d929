using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    /// <summary>
    /// How much of a unit's log memory is downloaded: the engine's download types under the
    /// names the dialogs use.
    /// </summary>
    public enum DatalogSize
    {
        AutoDetect = TppHelper.DatalogDownloadType.AutoDetect,
        EntireLog = TppHelper.DatalogDownloadType.EntireLogMemory,
        Manual = TppHelper.DatalogDownloadType.ManualAddress,
        EventLog = TppHelper.DatalogDownloadType.EventLogOnly
    }
}
