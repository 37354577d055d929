namespace Zennetia.Tdc
{
    /// <summary>
    /// The test file an SST unit sends, or receives (the Write kinds), on its next session.
    /// </summary>
    public enum DownloadTestFileType
    {
        None,
        Small,
        Medium,
        Large,
        SmallWrite,
        MediumWrite,
        LargeWrite
    }
}
