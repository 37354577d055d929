namespace Zennetia.Tdc
{
    /// <summary>
    /// The account priority messages are forwarded from. No and None both mean no forwarding.
    /// </summary>
    public enum EmailSenderType
    {
        None,
        No = None,
        ReceiveAccount,
        Gmail,
        Custom
    }
}
