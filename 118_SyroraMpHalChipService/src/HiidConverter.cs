using System;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syrora.MpHal.ChipService.Test")]
namespace Syrora.MpHal.ChipService;

internal static class HiidConverter
{
    private static readonly DateTime smallDateTimeEpoch = new(1900, 1, 1, 0, 0, 0);

    /// <summary>
    /// Converts a datetime into data of size 4 bytes. 2 bytes for number of elapsed dates from 1900-01-01 and two bytes for number of minutes elapsed since midnight (00:00:00).
    /// </summary>
    internal static byte[] DateTimeToSmallDateTime(DateTime dateTime)
    {
        // Dates before the epoch give a negative span, and the casts below then wrap rather than
        // throw.
        var span = dateTime - smallDateTimeEpoch;
        var daysElapsed = (int)span.TotalDays;
        span = span.Subtract(new TimeSpan(daysElapsed, 0, 0, 0));
        // Rounding can yield 1440 when the time is within half a minute of midnight; it is not
        // carried into the day count.
        var minutes = (uint)Math.Round(span.TotalMinutes);
        // Big-endian: for 1900-01-03 01:30 this gives days 2 and minutes 90, so bytes 00 02 00 5A.
        return [(byte)(daysElapsed >> 8), (byte)daysElapsed, (byte)(minutes >> 8), (byte)minutes];
    }

    /// <summary>
    /// Converts a version to data of size 4 bytes. 6 bits reserved. 10 bits for build. 10 bits for minor. 6 bits for major number.
    /// </summary>
    internal static byte[] VersionToPrimList(Version version)
    {
        if (version.Build == -1)
        {
            throw new ArgumentOutOfRangeException(nameof(version), "Build number is mandatory and cannot be -1");
        }
        // Major is not masked, so a major above 63 spills past bit 25 into the reserved bits;
        // minor and build above 1023 overlap their neighbours. Version 1.2.3 packs to 0x00100803.
        uint data = (uint)version.Major << 20;
        data |= (uint)version.Minor << 10;
        data |= (uint)version.Build;
        return ConvertUintToBytes(data);
    }

    internal static uint ConvertBytesToUint(byte[] data)
    {
        // Big-endian fold; more than four bytes drops the leading ones, and an empty array gives
        // 0.
        return data.Aggregate<byte, uint>(0, (current, digit) => (current << 8) + digit);
    }

    private static byte[] ConvertUintToBytes(uint data)
    {
        return [(byte)(data >> 24), (byte)(data >> 16), (byte)(data >> 8), (byte)data];
    }
}
