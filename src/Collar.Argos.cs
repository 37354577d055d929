using Newtonsoft.Json;

namespace Zennetia.Tdc
{
    public enum ArgosFormat { A1, A2, AutoDetect }

    /// <summary>
    /// Determines how the Deployment Cleanup should behave when dealing with newly added devices/files/downloads
    /// </summary>
    public enum AutoAddMode { Off, PreferredFilesOnly, AllFiles }

    /// <summary>
    /// Auto-chosen coding type for PTT data. Not saved.
    /// </summary>
    public enum CodingType { NRZHamming, NRZReedSolomon, BiphaseLReedSolomon }

    /// <summary>
    /// Blackout period types
    /// </summary>
    public enum BlackoutPeriodType : uint
    {
        /// <summary>
        /// Disabled is 0, so an unassigned value reads as Disabled. The uint base type fixes the
        /// stored size at four bytes.
        /// </summary>
        Disabled = 0,
        Default = 1,
        Cancel = 2,
    }

    /// <summary>
    /// Asks whether the SST units form may be closed.
    /// </summary>
    public delegate bool CloseMySstUnitsForm();
}
