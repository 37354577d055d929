namespace Zennetia.Tdc
{
    /// <summary>
    /// Whether parameters go to or come from an SST unit on its next session.
    /// </summary>
    public enum ParameterTranferType
    {
        None,
        Download,
        Upload
    }
}
