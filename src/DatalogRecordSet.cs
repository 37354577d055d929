using System;
using System.IO;
using System.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The header of a datalog (.tdf) or SST file (.tsf): which unit wrote it and whether the
    /// unit's own parameters came with it (the engine's file format, see stubs/tpp).
    /// </summary>
    public class DatalogRecordSet : IDatalog
    {
        /// <summary>
        /// No file: no CTN, and only a chosen parameter file could convert it.
        /// </summary>
        public DatalogRecordSet()
        {
            Ctn = string.Empty;
            ConversionOption = DatalogConversionOption.ManualOnly;
        }

        /// <summary>
        /// ArgumentException when the file cannot be read or is not a datalog.
        /// </summary>
        public DatalogRecordSet(string path)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException)
            {
                throw new ArgumentException(ex.Message, nameof(path), ex);
            }
            if (lines.Length == 0 || (lines[0] != "ZTDF 1" && lines[0] != "ZTSF 1"))
            {
                throw new ArgumentException("Not a datalog file.", nameof(path));
            }
            string[] parameters = lines.Where(line => line.StartsWith("P ", StringComparison.Ordinal)).Select(line => line.Substring(2)).ToArray();
            string unit = parameters.FirstOrDefault(line => line.StartsWith("ctn=", StringComparison.Ordinal))
                ?? parameters.FirstOrDefault(line => line.StartsWith("unit=", StringComparison.Ordinal) || line.StartsWith("sstUnit=", StringComparison.Ordinal));
            Ctn = unit == null ? string.Empty : unit.Substring(unit.IndexOf('=') + 1).Split(',')[0];
            ConversionOption = lines[0] == "ZTSF 1" ? DatalogConversionOption.AutoOnly
                : parameters.Length > 0 ? DatalogConversionOption.AutoOrManual : DatalogConversionOption.ManualOnly;
        }

        public string Ctn { get; private set; }

        public DatalogConversionOption ConversionOption { get; private set; }
    }
}
