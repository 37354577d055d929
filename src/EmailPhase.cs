namespace Zennetia.Tdc
{
    /// <summary>
    /// The steps of an e-mail or web download, one bit each, rising in the order they run.
    /// </summary>
    [System.Flags]
    public enum EmailPhase
    {
        None = 0,
        Connect = 0x1,
        LogIn = 0x2,
        SelectFolder = 0x4,
        SearchMessages = 0x8,
        DownloadMessages = 0x10,
        Disconnect = 0x20,
        AnalyzeMessages = 0x40,
        ForwardMessages = 0x80
    }
}
