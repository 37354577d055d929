using Zennetia.Tpp;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Which of a unit's log memory is erased: the engine's erase types under the names the
    /// dialogs use.
    /// </summary>
    public enum LogMemoryType
    {
        Both = TppHelper.DatalogEraseType.Both,
        DataOnly = TppHelper.DatalogEraseType.DatalogOnly,
        EventsOnly = TppHelper.DatalogEraseType.EventlogOnly
    }
}
