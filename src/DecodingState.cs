namespace Zennetia.Tdc
{
    /// <summary>
    /// Whether a transmitter is active, and whether its messages are decoded.
    /// </summary>
    public enum DecodingState
    {
        ActiveAndDecode,
        ActiveNoDecode,
        Inactive
    }
}
