using System;

namespace Zennetia.Tdc
{
    public delegate void SpreadSpectrumUnitChangedEventHandler(object sender, SpreadSpectrumUnitEventArgs e);

    /// <summary>
    /// The SST unit that was added, changed or deleted.
    /// </summary>
    public class SpreadSpectrumUnitEventArgs : EventArgs
    {
        public SpreadSpectrumUnitEventArgs(SpreadSpectrumUnit unit)
        {
            SpreadSpectrumUnit = unit;
        }

        public SpreadSpectrumUnit SpreadSpectrumUnit { get; private set; }
    }
}
