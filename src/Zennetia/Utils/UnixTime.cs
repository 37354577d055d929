using System;

namespace Zennetia.Utils
{
    /// <summary>
    /// Converts between DateTime (UTC) and Unix time, unsigned seconds since 1970-01-01 00:00:00.
    /// </summary>
    public static class UnixTime
    {
        /// <summary>
        /// Unix time 0.
        /// </summary>
        public static readonly DateTime MinDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The largest time an unsigned 32-bit Unix time holds (2106-02-07 06:28:15).
        /// </summary>
        public static readonly DateTime MaxDateTimeEx = MinDateTime.AddSeconds(uint.MaxValue);

        public static DateTime ConvertUnixTimeEx(uint unixTime)
        {
            return MinDateTime.AddSeconds(unixTime);
        }

        /// <summary>
        /// Whole seconds are kept, fractions dropped. A time outside MinDateTime to MaxDateTimeEx
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static uint ConvertDateTimeEx(DateTime time)
        {
            if (time < MinDateTime || time > MaxDateTimeEx)
            {
                throw new ArgumentOutOfRangeException("time", time, "The time cannot be held as a Unix time.");
            }
            return (uint)((time.Ticks - MinDateTime.Ticks) / TimeSpan.TicksPerSecond);
        }
    }
}
