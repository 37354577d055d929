namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// Which reports are written: complete, condensed or both for messages; datalog and SST reports.
    /// </summary>
    public enum ReportFormat
    {
        Complete,
        Condensed,
        Both,
        Datalog,
        Sst
    }
}
