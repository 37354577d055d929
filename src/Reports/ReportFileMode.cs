namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// What happens to a report file that exists already. Appending is value 0.
    /// </summary>
    public enum ReportFileMode
    {
        AppendDataToFile,
        Overwrite,
        UniqueFileName
    }
}
