namespace Zennetia.Tdc
{
    /// <summary>
    /// How a command to a unit ended.
    /// </summary>
    public enum CommResult
    {
        Completed,
        CompletedWithWarnings,
        CompletedButEmpty,
        Error,
        OnePinCableNotDetected,
        LostCommunicationAfterErase
    }
}
