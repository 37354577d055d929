using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The Argos program whose data is being downloaded, with the Argos platform IDs it holds.
    /// </summary>
    public class ArgosDownloadUnitEventArgs : EventArgs
    {
        public ArgosDownloadUnitEventArgs(string programNumber, string[] argosIds)
        {
            ProgramNumber = programNumber;
            ArgosIds = argosIds;
        }

        /// <summary>
        /// The Argos program number.
        /// </summary>
        public string ProgramNumber { get; private set; }

        /// <summary>
        /// The Argos platform IDs of the program, as the web service gives them.
        /// </summary>
        public string[] ArgosIds { get; private set; }
    }
}
