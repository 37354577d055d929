using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Zennetia.Tdc;
using Zennetia.Utils;

namespace Zennetia.Tpp
{
    /// <summary>
    /// Reads the SST units, their connection settings and their next on periods from a parameter
    /// file (TPF) on a background thread, and hands the result to the owner's thread.
    /// </summary>
    public class SstTpfReader : IDisposable
    {
        public delegate void TpfReadHandler(SstTpfReader reader, TpfDetails tpfDetails);

        public delegate void TpfProblemHandler(SstTpfReader reader, string tpf, string errorMessage);

        /// <summary>
        /// An SST unit the TPF programs.
        /// </summary>
        public class SstUnit
        {
            public string Ctn { get; internal set; }

            /// <summary>
            /// The VHF frequency in MHz, as the TPF writes it.
            /// </summary>
            public string Vhf { get; internal set; }

            public FrequencySetType FrequencySet { get; internal set; }
        }

        /// <summary>
        /// What a TPF says of its SST units. On times are UTC ticks, 0 when the TPF has no such
        /// schedule.
        /// </summary>
        public class TpfDetails
        {
            public string Tpf { get; internal set; }

            public SstUnit[] Units { get; internal set; }

            public string Password { get; internal set; }

            public CodingType Coding { get; internal set; }

            /// <summary>
            /// As shown to the user; "" when the TPF does not say.
            /// </summary>
            public string DefaultBlackoutDuration { get; internal set; }

            public long SstStartOnTime { get; internal set; }

            public long SstEndOnTime { get; internal set; }

            public long VhfStartOnTime { get; internal set; }

            public long VhfEndOnTime { get; internal set; }
        }

        private readonly OwnerCallbacks callbacks;

        public TpfReadHandler HandleTpfRead;
        public TpfProblemHandler HandleNoUnits;
        public TpfProblemHandler HandleTpfInaccessible;
        public TpfProblemHandler HandleTpfLoadFailure;

        public SstTpfReader(ISynchronizeInvoke sync)
        {
            callbacks = new OwnerCallbacks(sync);
        }

        public void SetTpf(string tpf)
        {
            SetTpf(tpf, 0);
        }

        /// <summary>
        /// The SST on period starts no earlier than the end of the blackout, Unix seconds (0 for
        /// none).
        /// </summary>
        public void SetTpf(string tpf, uint blackoutEndTime)
        {
            ThreadPool.QueueUserWorkItem(state => Read(tpf, blackoutEndTime));
        }

        public void Dispose()
        {
            callbacks.Dispose();
        }

        private void Read(string tpf, uint blackoutEndTime)
        {
            try
            {
                File.OpenRead(tpf).Dispose();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                callbacks.Post(() => HandleTpfInaccessible?.Invoke(this, tpf, ex.Message));
                return;
            }
            using (TppSession tpp = new TppSession())
            {
                if (!tpp.LoadParameterFile(tpf))
                {
                    string error = tpp.GetLastError();
                    callbacks.Post(() => HandleTpfLoadFailure?.Invoke(this, tpf, error));
                    return;
                }
                SstUnit[] units = tpp.GetObject("sstUnits").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(unit => unit.Split(','))
                    .Select(parts => new SstUnit { Ctn = parts[0], Vhf = parts[1], FrequencySet = (FrequencySetType)(int.Parse(parts[2], CultureInfo.InvariantCulture) - 1) })
                    .ToArray();
                if (units.Length == 0)
                {
                    callbacks.Post(() => HandleNoUnits?.Invoke(this, tpf, "The parameter file programs no SST units."));
                    return;
                }
                uint now = UnixTime.ConvertDateTimeEx(DateTime.UtcNow);
                TpfDetails details = new TpfDetails
                {
                    Tpf = tpf,
                    Units = units,
                    Password = tpp.GetObject("sstPassword"),
                    Coding = (CodingType)int.Parse(tpp.GetObject("sstCoding"), CultureInfo.InvariantCulture),
                    DefaultBlackoutDuration = tpp.GetObject("blackoutDuration")
                };
                long start, end;
                NextOnTime(tpp, "sst", Math.Max(now, blackoutEndTime), out start, out end);
                details.SstStartOnTime = start;
                details.SstEndOnTime = end;
                NextOnTime(tpp, "vhf", now, out start, out end);
                details.VhfStartOnTime = start;
                details.VhfEndOnTime = end;
                callbacks.Post(() => HandleTpfRead?.Invoke(this, details));
            }
        }

        private static void NextOnTime(TppSession tpp, string schedule, uint earliestTime, out long start, out long end)
        {
            uint startTime, endTime;
            bool found = tpp.GetNextOnTime(schedule, earliestTime, out startTime, out endTime);
            start = found ? UnixTime.ConvertUnixTimeEx(startTime).Ticks : 0;
            end = found ? UnixTime.ConvertUnixTimeEx(endTime).Ticks : 0;
        }
    }
}
