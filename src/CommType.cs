namespace Zennetia.Tdc
{
    /// <summary>
    /// What is downloaded from a unit: its datalog or its parameters (TPF).
    /// </summary>
    public enum CommType
    {
        DownloadDatalog,
        DownloadParameters
    }
}
