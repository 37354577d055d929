namespace Zennetia.Tdc
{
    /// <summary>
    /// The frequency set of an SST unit.
    /// </summary>
    public enum FrequencySetType
    {
        Set1,
        Set2,
        Set3,
        Set4
    }
}
