namespace Zennetia.Tdc
{
    /// <summary>
    /// The receiver on the port sent its first recognized message since the link was activated;
    /// format holds the formats seen so far.
    /// </summary>
    public delegate void LiveUplinkReceiverConnected(LiveUplinkCommunication sender, string port, UplinkMessageSetFormat format);

    /// <summary>
    /// The port could not be opened, or reading from it failed.
    /// </summary>
    public delegate void LiveUplinkReceiverPortError(LiveUplinkCommunication sender, string port);

    /// <summary>
    /// The uplink log was opened, closed, or could not be written.
    /// </summary>
    public delegate void LiveUplinkReceiverLogStatus(LiveUplinkCommunication sender);

    /// <summary>
    /// A receiver line of the format arrived.
    /// </summary>
    public delegate void LiveUplinkReceiverRawMessageReceived(LiveUplinkCommunication sender, string message, UplinkMessageSetFormat format);

    /// <summary>
    /// The link's UsePcTime changed.
    /// </summary>
    public delegate void LiveUplinkReceiverUsePcTimeChanged(LiveUplinkCommunication sender);

    /// <summary>
    /// A message of a unit was decoded.
    /// </summary>
    public delegate void LiveUplinkMessageReceived(LiveUplinkDecoder sender, LiveUplinkMessage message);

    /// <summary>
    /// The first message of a unit arrived and its parameter file lists it: its resolution and
    /// range and its model follow.
    /// </summary>
    public delegate void LiveUplinkReceiverNewUnitSupported(LiveUplinkDecoder sender, PttParameters parameters, string resolutionAndRange, ProductModelType modelType);

    /// <summary>
    /// The unit's messages cannot be decoded: no engine session was free, or its parameter file is
    /// missing or does not load.
    /// </summary>
    public delegate void LiveUplinkReceiverUnitStatus(LiveUplinkDecoder sender, PttParameters parameters);

    /// <summary>
    /// The unit's parameter file no longer lists it with its decimal ID.
    /// </summary>
    public delegate void LiveUplinkReceiverRecentParameterChanges(LiveUplinkDecoder sender, PttParameters parameters);
}
