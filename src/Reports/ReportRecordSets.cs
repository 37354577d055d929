using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// Feeding decoded record sets into the report, and the duplicate removal and condensing done
    /// before the rows are written.
    /// </summary>
    public partial class Report
    {
        /// <summary>
        /// Adds a decoded record set: one record a line, "#" lines being definitions. Without an
        /// endOfFileRecord the rows are gathered as if one had come. The rows end in time order.
        /// </summary>
        public void AddRecordSet(string recordSet)
        {
            AddRecords(recordSet.Split('\n'));
        }

        /// <summary>
        /// The same for a record set in a file, read line by line until the report is aborted.
        /// </summary>
        public void AddRecordSetFromFile(string fileName)
        {
            aborted = false;
            AddRecords(File.ReadLines(fileName).TakeWhile(line => !aborted));
        }

        public IAsyncResult BeginAddRecordSetFromFile(string fileName, ReportCallback callback, ISynchronizeInvoke sync)
        {
            if (sync != null)
            {
                this.sync = sync;
            }
            EndAddCallback = callback;
            return AddRecordSetFromFileDel.BeginInvoke(fileName, EndAddingRecordSet, null);
        }

        /// <summary>
        /// Completes BeginAddRecordSetFromFile; an exception of the reading surfaces here.
        /// </summary>
        public void EndAddRecordSetFromFile(IAsyncResult asyncResult)
        {
            AddRecordSetFromFileDel.EndInvoke(asyncResult);
        }

        private void EndAddingRecordSet(IAsyncResult asyncResult)
        {
            safeToAbort.Reset();
            try
            {
                if (aborted || EndAddCallback == null)
                {
                    EndAddRecordSetFromFile(asyncResult);
                }
                else if (sync != null)
                {
                    sync.BeginInvoke(EndAddCallback, new object[] { this, asyncResult });
                }
                else
                {
                    EndAddCallback(this, asyncResult);
                }
            }
            catch (InvalidOperationException)
            {
                // The form that would take the result is gone.
            }
            safeToAbort.Set();
        }

        private void AddRecords(IEnumerable<string> lines)
        {
            bool endOfFile = false;
            foreach (string line in lines)
            {
                string record = line.Trim();
                if (record.Length == 0 || record.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                endOfFile |= record.StartsWith("endOfFileRecord", StringComparison.Ordinal);
                try
                {
                    ImportDataRecord(record);
                }
                catch (IndexOutOfRangeException)
                {
                    // A record with fewer fields than its type has is skipped.
                }
            }
            if (!endOfFile)
            {
                CombineData();
            }
            dataRows.Sort(ReportRow.ChronoCompare);
            if (reportFormat == ReportFormat.Datalog || reportFormat == ReportFormat.Sst)
            {
                RepeatDatalogEventInEveryRow();
            }
        }

        /// <summary>
        /// Drops the rows read back from the earlier report that the new data holds again, and
        /// repeats among them.
        /// </summary>
        private void EliminateDuplicateAppendRows()
        {
            HashSet<string> rows = new HashSet<string>(contributors.Where(list => list != appendCompleteRows).SelectMany(list => list).Select(RowText));
            appendCompleteRows.RemoveAll(row => !rows.Add(RowText(row)));
        }

        /// <summary>
        /// Drops repeated rows from the complete report, keeping the first of each.
        /// </summary>
        private void EliminateDuplicateRowsCompleteReport()
        {
            EliminateDuplicateRows(dataRows, columnsToShow);
        }

        private static void EliminateDuplicateRows(List<ReportRow> rows, DataColumn[] columns)
        {
            HashSet<string> seen = new HashSet<string>();
            rows.RemoveAll(row => !seen.Add(row.ToString(columns)));
        }

        /// <summary>
        /// Builds the condensed report: the rows of one acquisition (one acquisition start) are
        /// merged where they agree, added to the condensed rows read back from an earlier report
        /// that the new ones do not repeat, in time order. Rows with an error are left out when
        /// discardCondensedErrors is set.
        /// </summary>
        private void CondenseRows()
        {
            List<uint> messageTimes = messageRows.Select(row => row.AcquisitionStop).Where(time => time != 0).ToList();
            condensedRows.Clear();
            foreach (IGrouping<uint, ReportRow> acquisition in dataRows.Where(row => !row.ImportedRow).GroupBy(row => row.AcquisitionStart))
            {
                if (acquisition.Key == 0)
                {
                    condensedRows.AddRange(acquisition);
                    continue;
                }
                List<ReportRow> group = acquisition.ToList();
                CondenseReportRows(group, messageTimes);
                condensedRows.AddRange(group);
            }
            HashSet<string> newRows = new HashSet<string>(condensedRows.Select(RowText));
            condensedRows.AddRange(appendCondensedRows.Where(row => newRows.Add(RowText(row))));
            if (discardCondensedErrors)
            {
                condensedRows.RemoveAll(row => row.GetField(DataColumn.Error).Length > 0);
            }
            condensedRows.Sort(ReportRow.ChronoCompare);
        }

        /// <summary>
        /// Merges rows that agree in every shown column but the repetition count into one, whose
        /// count is the sum of theirs; a rewritten row (see ContainsMessageRow) counts as the larger
        /// of the two instead.
        /// </summary>
        private void CombineIdenticalCondensedRows(List<ReportRow> rows, List<uint> messageTimes)
        {
            DataColumn[] columns = columnsToShow.Where(column => column != DataColumn.HitCount).ToArray();
            Dictionary<string, int> firstIndex = new Dictionary<string, int>();
            for (int i = 0; i < rows.Count; i++)
            {
                string key = rows[i].ToString(columns);
                int index;
                if (!firstIndex.TryGetValue(key, out index))
                {
                    firstIndex.Add(key, i);
                    continue;
                }
                int kept = HitCount(rows[index]), added = HitCount(rows[i]);
                int total = !rows[i].ImportedRow && ContainsMessageRow(rows[i], messageTimes) ? Math.Max(kept, added) : kept + added;
                ReportRowDetailed combined = rows[index] as ReportRowDetailed;
                if (combined != null)
                {
                    combined.SetField(total.ToString(System.Globalization.CultureInfo.InvariantCulture), DataColumn.HitCount);
                }
                rows.RemoveAt(i--);
            }
        }

        /// <summary>
        /// Whether the row's acquisition time is the time of a decoded message: the row rewrites
        /// what that message already reported.
        /// </summary>
        private bool ContainsMessageRow(ReportRow row, List<uint> messageTimes)
        {
            return (row.AcquisitionStop != 0 && messageTimes.Contains(row.AcquisitionStop)) ||
                (row.AcquisitionStart != 0 && messageTimes.Contains(row.AcquisitionStart));
        }

        /// <summary>
        /// Whether a system event is one the user sees without system events: a magnet put on or
        /// taken off, a water state from 0 to 3, or motion starting or stopping.
        /// </summary>
        private bool IsSystemUserEvent(string[] fields)
        {
            switch (fields[0])
            {
                case "systemEventMagnetChangeRecord":
                case "systemEventMotionRecord":
                    return fields[4] == "0" || fields[4] == "1";
                case "systemEventWaterRecord":
                    return fields[4] == "0" || fields[4] == "1" || fields[4] == "2" || fields[4] == "3";
                default:
                    return false;
            }
        }

        private string RowText(ReportRow row)
        {
            return row.ToString(columnsToShow);
        }

        private static int HitCount(ReportRow row)
        {
            int count;
            return int.TryParse(row.GetField(DataColumn.HitCount), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out count) && count > 0 ? count : 1;
        }
    }
}
