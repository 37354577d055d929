namespace Zennetia.Tdc
{
    /// <summary>
    /// A datalog or SST file as the main window shows it before converting it.
    /// </summary>
    public interface IDatalog
    {
        /// <summary>
        /// The CTN of the unit that wrote it; "" when not known.
        /// </summary>
        string Ctn { get; }

        DatalogConversionOption ConversionOption { get; }
    }
}
