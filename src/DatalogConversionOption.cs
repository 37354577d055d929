namespace Zennetia.Tdc
{
    /// <summary>
    /// Which parameters can convert a datalog: the unit's own, which the file holds, or a chosen
    /// parameter file (TPF).
    /// </summary>
    public enum DatalogConversionOption
    {
        AutoOnly,
        ManualOnly,
        AutoOrManual
    }
}
