/*
 * Reads back a report written earlier so that new rows can be appended to it. ImportReport picks
 * the files through SelectReportToAppend, parses each with ReadReportFile and SplitCsvLine, and
 * checks its header with IsSameDataSource before turning its cells into rows with
 * ImportedReportRow. It merges the file's known columns into the shared columnsToShow.
 * ReadStatsFromDisk uses the same parser to split a statistics report into periodic and cumulative
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Zennetia.Utils;

namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// Reading back an earlier report, so that a new one can be appended to it.
    /// </summary>
    public partial class Report
    {
        /// <summary>
        /// Reads the rows of the earlier report of the format in the folder into the list. A
        /// report from another data source, TPF, CTN, comment or ID, and one that is no report, is
        /// kept as a backup and removed, and the new report starts without it; those who listen
        /// are told. Returns false when a report cannot be read.
        /// </summary>
        private bool ImportReport(string directory, string formatName, List<ReportRow> into)
        {
            List<string> filesToAppend, filesToDelete;
            // The files to delete are backed up and removed before any file is read, so they are
            // gone even if reading later fails.
            SelectReportToAppend(directory, formatName, out filesToAppend, out filesToDelete);
            BackupAndDeleteFiles(filesToDelete);

            // Rows are collected here and only handed to the caller once every file has passed. If
            // a later file is rejected, the rows of earlier files are not appended.
            List<ReportRow> rows = new List<ReportRow>();
            List<DataColumn> columns = new List<DataColumn>(columnsToShow);
            foreach (string file in filesToAppend)
            {
                Dictionary<string, string[]> header;
                List<DataColumn> fileColumns;
                List<string[]> cells;
                try
                {
                    if (!ReadReportFile(file, out header, out fileColumns, out cells))
                    {
                        OnIncompleteOrInvalidReport(filesToAppend);
                        BackupAndDeleteFiles(filesToAppend);
                        // An unreadable or foreign report is not an error: the files are backed up
                        // and removed, and true lets the new report start empty.
                        return true;
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    OnReadError(filesToAppend);
                    // Only here is the result false. The files are left in place, and nothing has
                    // been added to the list or to columnsToShow.
                    return false;
                }
                if (!IsSameDataSource(header))
                {
                    OnDifferentDataSource(filesToAppend);
                    BackupAndDeleteFiles(filesToAppend);
                    return true;
                }
                rows.AddRange(cells.Select(row => ImportedReportRow(row, fileColumns)));
                // Titles that matched no known column come back as null and are skipped. Columns
                // already in the list are not added twice.
                columns.AddRange(fileColumns.Where(column => column != null && !columns.Contains(column)));
            }
            into.AddRange(rows);
            columns.Sort();
            columnsToShow = columns.ToArray();
            return true;
        }

        /// <summary>
        /// Reads back a statistics report: the periodic rows, an empty row, the cumulative rows.
        /// </summary>
        private WriteResult ReadStatsFromDisk(string fileName, List<ReportRow> periodicRows, List<ReportRow> cumulativeRows)
        {
            try
            {
                Dictionary<string, string[]> header;
                List<DataColumn> columns;
                List<string[]> cells;
                if (!ReadReportFile(fileName, out header, out columns, out cells))
                {
                    return WriteResult.UnknownError;
                }
                // Rows go to the periodic list until the first row whose cells are all empty. From
                // there on every row is cumulative; a further empty row only switches to the same
                // list again.
                List<ReportRow> into = periodicRows;
                foreach (string[] row in cells)
                {
                    if (row.All(cell => cell.Length == 0))
                    {
                        into = cumulativeRows;
                    }
                    else
                    {
                        into.Add(ImportedReportRow(row, columns));
                    }
                }
                return WriteResult.Ok;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // An IOException or UnauthorizedAccessException while opening or reading the file
                // is reported as the file being in use. A file that is no report is reported as
                // UnknownError instead.
                return WriteResult.FileInUse;
            }
        }

        /// <summary>
        /// Splits a report file into its header lines (by their first cell), the columns under its
        /// titles (null for a title no column has) and its rows. False when it is no report.
        /// </summary>
        private static bool ReadReportFile(string fileName, out Dictionary<string, string[]> header, out List<DataColumn> columns, out List<string[]> rows)
        {
            header = new Dictionary<string, string[]>();
            columns = new List<DataColumn>();
            rows = new List<string[]>();
            string[] lines = File.ReadAllLines(fileName);
            int titleRow;
            // The first line must be exactly this title, or the file is not treated as a report.
            if (lines.Length == 0 || lines[0] != "Zennetia Data Report")
            {
                return false;
            }
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = SplitCsvLine(lines[i]);
                // Only the first line with a given first cell is kept; later lines with the same
                // key are ignored.
                if (cells[0].Length > 0 && !header.ContainsKey(cells[0]))
                {
                    header.Add(cells[0], cells);
                }
                if (cells[0] == "Headers Row")
                {
                    break;
                }
            }
            // The second cell of the Headers Row line is the 1-based line number of the title
            // line. For example, "Headers Row,5" means the titles are in lines[4] and the rows
            // start at lines[5]. That title line must begin with the two time titles.
            if (!header.ContainsKey("Headers Row") || !int.TryParse(header["Headers Row"].ElementAtOrDefault(1), out titleRow) ||
                titleRow < 2 || titleRow > lines.Length || !lines[titleRow - 1].StartsWith("Acquisition Time,Acquisition Start Time", StringComparison.Ordinal))
            {
                return false;
            }
            // The first scan stopped at Headers Row. This scan also picks up header lines between
            // it and the title line; keys seen before are not replaced.
            for (int i = 1; i < titleRow - 1; i++)
            {
                string[] cells = SplitCsvLine(lines[i]);
                if (cells[0].Length > 0 && !header.ContainsKey(cells[0]))
                {
                    header.Add(cells[0], cells);
                }
            }
            // The first two titles are the time columns, so the column list lines up with the
            // cells from index 2 onwards.
            columns.AddRange(SplitCsvLine(lines[titleRow - 1]).Skip(2).Select(title => DataColumn.AllInOrder.FirstOrDefault(column => column.Title == title)));
            for (int i = titleRow; i < lines.Length; i++)
            {
                rows.Add(SplitCsvLine(lines[i]));
            }
            return true;
        }

        /// <summary>
        /// Whether the earlier report's data source, TPF, CTN, comment and IDs are those of this one.
        /// </summary>
        private bool IsSameDataSource(Dictionary<string, string[]> header)
        {
            // The helper returns an empty string when the key is missing or the line is too short,
            // so a missing header line simply does not match.
            Func<string, int, string> cell = (key, index) => header.ContainsKey(key) ? header[key].ElementAtOrDefault(index) ?? string.Empty : string.Empty;
            string idTitle = dataSourceName == "Globalstar" ? "Globalstar Esn" : dataSourceName == "Iridium" ? "Iridium IMEI" : "Argos ID";
            IEnumerable<string> ids = dataSourceName == "Globalstar" ? globalstarEsnFormattedStrings
                : dataSourceName == "Iridium" ? iridiumImeis.Select(imei => imei.ToString(CultureInfo.InvariantCulture)) : decimalIds;
            // Each ID of this report must appear after the first cell of the ID line, but the
            // earlier report may list more IDs. With no IDs, only the other values are compared.
            return cell("Data Source", 1) == dataSourceName && cell("CTN", 1) == ctn && cell("Comment", 1) == unitComment &&
                cell("Conversion Parameters", 2) == tpfPath &&
                ids.All(id => header.ContainsKey(idTitle) && header[idTitle].Skip(1).Contains(id));
        }

        private static ReportRow ImportedReportRow(string[] cells, List<DataColumn> columns)
        {
            // Cell 1 holds the acquisition start and cell 0 the acquisition time; the start is
            // passed first.
            ReportRowDetailed row = new ReportRowDetailed(ParseReportTime(cells.ElementAtOrDefault(1)), ParseReportTime(cells[0]));
            row.ImportedRow = true;
            // The loop stops at whichever runs out first, the columns or the cells after the two
            // times. A short row therefore leaves the remaining fields unset.
            for (int i = 0; i < columns.Count && i + 2 < cells.Length; i++)
            {
                if (columns[i] != null)
                {
                    row.SetField(cells[i + 2], columns[i]);
                }
            }
            return row;
        }

        private static uint ParseReportTime(string text)
        {
            DateTime time;
            // Only this exact invariant format is accepted. An empty, missing or malformed time
            // yields 0.
            return DateTime.TryParseExact(text, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                ? UnixTime.ConvertDateTimeEx(time) : 0;
        }

        /// <summary>
        /// The cells of a CSV line, a quoted cell unquoted.
        /// </summary>
        private static string[] SplitCsvLine(string line)
        {
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                // Inside quotes, a doubled quote stands for one literal quote. For example,
                // a,"b,""c""" splits into a and b,"c".
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                }
                else
                {
                    cell.Append(c);
                }
            }
            // The last cell is always added, so an empty line gives one empty cell and cells[0]
            // can be read safely.
            cells.Add(cell.ToString());
            return cells.ToArray();
        }
    }
}
