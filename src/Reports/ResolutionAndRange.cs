using System.Collections.Generic;
using System.Text;

namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// The minimum, maximum, resolution and element description of each report column, as the
    /// parameter file gives them; shown in the report header above the column titles.
    /// </summary>
    public class ResolutionAndRange
    {
        private readonly Dictionary<DataColumn, string> minimums = new Dictionary<DataColumn, string>();
        private readonly Dictionary<DataColumn, string> maximums = new Dictionary<DataColumn, string>();
        private readonly Dictionary<DataColumn, string> resolutions = new Dictionary<DataColumn, string>();
        private readonly Dictionary<DataColumn, string> descriptions = new Dictionary<DataColumn, string>();

        public void SetMinimumField(string value, DataColumn column)
        {
            minimums[column] = value;
        }

        public void SetMaximumField(string value, DataColumn column)
        {
            maximums[column] = value;
        }

        public void SetResolutionField(string value, DataColumn column)
        {
            resolutions[column] = value;
        }

        public void SetElementDescriptionField(string value, DataColumn column)
        {
            descriptions[column] = value;
        }

        /// <summary>
        /// The column's resolution, "" when it has none.
        /// </summary>
        public string GetResolutionField(DataColumn column)
        {
            string value;
            return resolutions.TryGetValue(column, out value) ? value : string.Empty;
        }

        /// <summary>
        /// Four header lines, minimum, maximum, resolution and description, each with a cell for
        /// each column after the two time cells; no line break at the end.
        /// </summary>
        public string ToString(DataColumn[] columns)
        {
            StringBuilder text = new StringBuilder();
            AppendLine(text, "Minimum Value", minimums, columns);
            text.AppendLine();
            AppendLine(text, "Maximum Value", maximums, columns);
            text.AppendLine();
            AppendLine(text, "Resolution", resolutions, columns);
            text.AppendLine();
            AppendLine(text, "Element Description", descriptions, columns);
            return text.ToString();
        }

        private static void AppendLine(StringBuilder text, string title, Dictionary<DataColumn, string> values, DataColumn[] columns)
        {
            text.Append(title).Append(',');
            foreach (DataColumn column in columns)
            {
                string value;
                text.Append(',').Append(ReportRow.CsvCell(values.TryGetValue(column, out value) ? value : string.Empty));
            }
        }
    }
}
