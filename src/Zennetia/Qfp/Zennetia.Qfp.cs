namespace Zennetia.Qfp
{
    /// <summary>Defines the degree of precision of Quick Fit Package position solutions.</summary>
    /// <remarks>Additional enum values may be added in future releases of the QFP library without
    /// incrementing the library MajorVersion number.
    /// </remarks>
    public enum DopIndex
    {
        /// <summary>Geometric Dilution of Precision</summary>
        GDOP = 0,
        /// <summary>Position Dilution of Precision</summary>
        PDOP = 1,
        /// <summary>Horizontal Dilution of Precision</summary>
        HDOP = 2,
        /// <summary>Vertical Dilution of Precision</summary>
        VDOP = 3,
        /// <summary>Time Dilution of Precision</summary>
        TDOP = 4
    }
    /// <summary>A QFP configuration type may be MARINE or TERRESTRIAL.</summary>
    public enum QfpConfigurationType : byte
    {
        /// <summary>Used for controlled environments, without trees or man-made structures.</summary>
        Marine = 0,
        /// <summary>Terrestrial mode is appropriate when fewer than four satellites
        /// are above 30 degrees elevation.</summary>
        Terrestrial = 1
    }
    /// <summary>Defines the possible outcomes of a QFP conversion.</summary>
    public enum QfpConversionResult
    {
        /// <summary>Success</summary>
        Success = 0,
        /// <summary>
        /// An invalid input argument, such as a satellite ID not between 1 and 32,
        /// was attempted.
        /// </summary>
        ErrorInputParameterOutOfRange = 1,
        /// <summary>
        /// A convergence error was encountered that would likely be corrected by
        /// increasing the (non-public) QFP NiterMax parameter in the QFP assembly.
        /// </summary>
        ErrorNeedToIncreaseNiterMax = 2,
        /// <summary>
        /// A convergence error was encountered, and there is insufficient data to credibly
        /// estimate the position that was used as an initial guess. This is the most
        /// common convergence error, and can be mitigated by obtaining an external
        /// estimate of the position with a error radius of a few tens of kilometers or less,
        /// and passing that estimate to the QFP methods.
        /// </summary>
        ErrorTooFewReliablePseudorangesOrBadGuess = 3,
        /// <summary>
        /// A convergence error was encountered that would not be corrected by increasing
        /// the (non-public) QFP NiterMax parameter. This should happen only for highly
        /// faulty stored data, or perhaps such data as might be encountered deep inside
        /// a mine.
        /// </summary>
        ErrorUnreliableConvergence = 4,
        /// <summary>
        /// Catch-all outcome for a failure that none of values 1 to 4 describes. Because Success is
        /// 0, default(QfpConversionResult) and any field never assigned read as Success, so code
        /// must set a result explicitly before reporting it. The documented QfpReturnCode values
        /// tie to these numbers: ErrorInputParameterOutOfRange (1) is reported as
        /// ConvergenceErrorGuessOutOfRange (-7), ErrorNeedToIncreaseNiterMax (2) as
        /// ConvergenceErrorIncreaseNiterMax (-8), and ErrorTooFewReliablePseudorangesOrBadGuess (3)
        /// as ConvergenceBadGuessOrNotEnoughData (-9). Renumbering any of these members would break
        /// that correspondence. Keep existing values fixed and add any new outcome after this one.
        /// </summary>
        UnknownError = 5,
    }
    /// <summary>Defines the return code from QFP methods.</summary>
    public enum QfpReturnCode
    {
        /// <summary>Success</summary>
        Success = 0,
        /// <summary>
        /// An unknown error was encountered.
        /// </summary>
        UnknownError = -1,
        /// <summary>
        /// The session handle passed to a MethodName was invalid. QFP methods must be
        /// called in the sequence specified in the documentation.
        /// </summary>
        InvalidSessionHandle = -2,
        /// <summary>
        /// The ZIP file containing ephemeris and clock bias vector tables was not
        /// successfully accessed (e.g. because the file was not present on the path).
        /// </summary>
        InvalidEphemerisDirectory = -3,
        /// <summary>
        /// A satellite's HealthyFlag had a value greater than 1 in one of the supplied
        /// SatelliteEphemeris.Eph_K structures. This value should simply be 0 for
        /// unhealthy and 1 for healthy.
        /// </summary>
        InvalidSvHealthyFlag = -4,
        /// <summary>
        /// A data converter session tried to set its internal configuration
        /// to MARINE or TERRESTRIAL, but something else had already set the internal
        /// configuration to the other type. QFP supports concurrent conversions, but
        /// these must all be configured to the same QfpConfigurationType.
        /// </summary>
        InvalidConfigurationType = -5,
        /// <summary>
        /// The conversion converged to a position, but encountered one or
        /// more recoverable problematic conditions during the conversion. This
        /// warning does not require any user action.
        /// </summary>
        ConvergenceUncertainSolution = -6,
        /// <summary>
        /// The QfpConversionResult as retrieved by QCOMGetLastFixResult was
        /// ErrorInputParameterOutOfRange.
        /// </summary>
        ConvergenceErrorGuessOutOfRange = -7,
        /// <summary>
        /// The QfpConversionResult as retrieved by QCOMGetLastFixResult was
        /// ErrorNeedToIncreaseNiterMax.
        /// </summary>
        ConvergenceErrorIncreaseNiterMax = -8,
        /// <summary>
        /// The QfpConversionResult as retrieved by QCOMGetLastFixResult was
        /// ErrorTooFewReliablePseudorangesOrBadGuess.
        /// </summary>
        ConvergenceBadGuessOrNotEnoughData = -9,
    }
}
