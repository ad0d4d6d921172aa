/*
 * Converts a uint to long, to a TimeSpan of seconds or minutes, or to a DateTimeOffset read as
 * Unix-epoch seconds.
 */
using System;

namespace System
{
    public static class UInt32Extensions
    {
        public static long ToInt64(this UInt32 value) => Convert.ToInt64(value);

        public static TimeSpan AsSeconds(this UInt32 value) => TimeSpan.FromSeconds(Convert.ToDouble(value));

        public static TimeSpan AsMinutes(this UInt32 value) => TimeSpan.FromMinutes(Convert.ToDouble(value));

        public static DateTimeOffset AsDateTimeOffset(this UInt32 value) => DateTimeOffset.FromUnixTimeSeconds(value);
    }
}
