namespace Zennetia.Tdc
{
    /// <summary>
    /// The kind of page a live uplink message carries; None until one is set.
    /// </summary>
    public enum LiveUplinkPageTypes
    {
        None
    }
}
