namespace Zennetia.Tdc
{
    /// <summary>
    /// Which location data an SST unit sends on its next session.
    /// </summary>
    public enum DownloadDataType
    {
        None,
        Unreported,
        All,
        ByDateRange
    }
}
