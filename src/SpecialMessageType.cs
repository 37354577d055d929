namespace Zennetia.Tdc
{
    /// <summary>
    /// Kinds of priority Iridium messages a forwarding rule sends on.
    /// </summary>
    [System.Flags]
    public enum SpecialMessageType
    {
        None = 0,
        Mortality = 0x1,
        Resurrection = 0x2,
        GeofenceInside = 0x4,
        GeofenceOutside = 0x8,
        Proximity = 0x10,
        CommandReceived = 0x20,
        Predeployment = 0x40,
        Test = 0x80,
        All = Mortality | Resurrection | GeofenceInside | GeofenceOutside | Proximity | CommandReceived | Predeployment | Test
    }
}
