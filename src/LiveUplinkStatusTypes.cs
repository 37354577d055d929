namespace Zennetia.Tdc
{
    /// <summary>
    /// The status fields a live uplink message shows as icons. Error carries the error text; the
    /// others are flags, "1" for on.
    /// </summary>
    public enum LiveUplinkStatusTypes
    {
        Error,
        DigitalInput1,
        DigitalInput2,
        DigitalInput3,
        DigitalInput4,
        MotionDetectedFlag,
        DataloggerMessageFlag,
        LowVoltage,
        Mortality,
        TrapTriggeredFlag,
        SaltwaterFailsafe,
        PredeploymentFlag
    }
}
