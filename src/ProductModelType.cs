namespace Zennetia.Tdc
{
    /// <summary>
    /// Product models a unit can be. Authorization levels are sets of them.
    /// </summary>
    [System.Flags]
    public enum ProductModelType
    {
        Unknown = 0,
        Argos = 0x1,
        GpsSob = 0x2,
        VHF = 0x4,
        IDL = 0x8,
        SPA = 0x10,
        SPC = 0x20,
        Globalstar = 0x40,
        Recon = 0x80
    }
}
