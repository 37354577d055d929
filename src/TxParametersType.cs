namespace Zennetia.Tdc
{
    /// <summary>
    /// The kind of transmitter a set of parameters is for.
    /// </summary>
    public enum TxParametersType
    {
        Argos,
        Globalstar,
        Iridium,
        Vhf
    }
}
