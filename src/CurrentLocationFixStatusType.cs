namespace Zennetia.Tdc
{
    /// <summary>
    /// Whether an SST unit's current location is a fix.
    /// </summary>
    public enum CurrentLocationFixStatusType
    {
        NoFix,
        Fix
    }
}
