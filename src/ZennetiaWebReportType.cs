namespace Zennetia.Tdc
{
    /// <summary>
    /// Which synced messages a ZennetiaWeb conversion reports. Stored in the data managers' files
    /// as its number, so a fresh file reads All.
    /// </summary>
    public enum ZennetiaWebReportType
    {
        All,
        SinceLastReport,
        SinceLastReportAllData,
        LastNDays,
        DateRange
    }
}
