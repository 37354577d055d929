namespace Zennetia.Tdc
{
    /// <summary>
    /// Where the data to convert comes from. LastSelectedType stands for the source chosen last.
    /// </summary>
    public enum SourceDataType
    {
        ArgosFromFolder,
        ArgosFolder = ArgosFromFolder,
        ArgosFromFiles,
        UplinkFromFiles,
        UplinkFromPort,
        DatalogFromFile,
        SstFromFile,
        GlobalstarFolder,
        GlobalstarFiles,
        IridiumFolder,
        IridiumFiles,
        Recon,
        IridiumNew,
        LastSelectedType
    }
}
