namespace Zennetia.Tdc
{
    /// <summary>
    /// What reading one data file into a message set gave: messages, a readable file without
    /// messages wanted, or a file that is not of the format (or whose repair was refused).
    /// </summary>
    public enum DataFileStatus
    {
        Read,
        NoData,
        BadFormat
    }
}
