using Zennetia.Tdc.Reports;

namespace Zennetia.Tdc
{
    /// <summary>
    /// A report could not be written; the result says why.
    /// </summary>
    public delegate void HandleReportFailureDelegate(Report report, Report.WriteResult result);

    /// <summary>
    /// The reports of a conversion are written: the files each report generated.
    /// </summary>
    public delegate void HandleReportCompletedDelegate(GeneratedFile[][] generatedFiles);

    /// <summary>
    /// The factory report (the raw decoded CSV) could not be written to the file.
    /// </summary>
    public delegate void HandleSpyglassReportError(string fileName);
}
