/*
 * Keeps a row's column values in a SortedDictionary, so ColumnsWithValues lists them in key order.
 * Setting null or "" removes the entry, so a stored value is never empty. SetField makes the
 * protected SetFieldValue public; the base class's flag setters also write through SetFieldValue.
 */
using System.Collections.Generic;

namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// A report row that keeps each column's value as it is set.
    /// </summary>
    public class ReportRowDetailed : ReportRow
    {
        private readonly SortedDictionary<DataColumn, string> fields = new SortedDictionary<DataColumn, string>();

        public ReportRowDetailed(uint acquisitionStart, uint acquisitionStop)
            : base(acquisitionStart, acquisitionStop)
        {
        }

        public override IEnumerable<DataColumn> ColumnsWithValues
        {
            // Returns a copy of the keys, so the caller can set or clear fields while looping over
            // it.
            get { return new List<DataColumn>(fields.Keys); }
        }

        public override string GetField(DataColumn column)
        {
            string value;
            return fields.TryGetValue(column, out value) ? value : string.Empty;
        }

        /// <summary>
        /// Sets the column's value; null or "" clears it.
        /// </summary>
        public void SetField(string value, DataColumn column)
        {
            SetFieldValue(value, column);
        }

        protected override void SetFieldValue(string value, DataColumn column)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Removing rather than storing "" keeps an empty column out of ColumnsWithValues.
                fields.Remove(column);
            }
            else
            {
                fields[column] = value;
            }
        }
    }
}
