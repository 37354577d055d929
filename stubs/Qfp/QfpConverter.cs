// Stand-in for the maker's QFP converter, the GPS solver that turns the satellite pseudoranges a
// unit sends (qfpMessageRecord lines) into positions with ephemeris it downloads from the
// internet. Neither the solver nor its ephemeris source can be had here: this stand-in resolves
// nothing and leaves every record as it is, as the decoders calling it allow.
using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Tests a position against the parameter file's geofences: the number of fences holding it
    /// and their list.
    /// </summary>
    public delegate bool GeofencePointTester(double latitude, double longitude, out int numberOfFences, out string fenceList);

    /// <summary>
    /// The ephemeris for the records could not be downloaded: how many records had ephemeris and
    /// how many had none.
    /// </summary>
    public delegate bool EphemerisDownloadFailure(QfpConverter converter, bool isConnectedToInternet, int recordsWithEphemeris, int recordsWithoutEphemeris);

    /// <summary>
    /// Resolves the QFP records of decoded messages into positions (stand-in: leaves them as they
    /// are).
    /// </summary>
    public class QfpConverter : IDisposable
    {
        public QfpConverter(string positionLogFolder, string processedQfpsFolder, string ephemerisFolder, string leapSecondLogFile, string qfpClockDriftLogFile,
            bool downloadEphemeris, bool isFactoryUser, object progress, EphemerisDownloadFailure downloadFailure)
        {
        }

        /// <summary>
        /// Rewrites the unit's QFP records in record as resolved positions, testing them against
        /// the geofences; a record that cannot be resolved stays as it is.
        /// </summary>
        public void ConvertData(ref string record, string ctn, GeofencePointTester geofenceTester, bool isUbloxGps)
        {
        }

        public void Dispose()
        {
        }
    }
}
