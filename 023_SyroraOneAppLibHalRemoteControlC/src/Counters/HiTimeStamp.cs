/*
 * Wraps a DateTimeOffset and converts between Unix seconds and instrument seconds, which count
 * from the fixed UTC epoch built in OffsetSeconds. The implicit operators let it pass as a
 * DateTimeOffset, with a null stamp becoming a null DateTimeOffset?.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed record HiTimeStamp(DateTimeOffset DateTimeOffset)
{
    private static long OffsetSeconds => new DateTimeOffset(2015, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();

    public static HiTimeStamp FromUnixTimeSeconds(long seconds)
        => new(DateTimeOffset.FromUnixTimeSeconds(seconds));

    /// <summary>
    /// Adds the epoch offset, so instrument time 100 maps to Unix time OffsetSeconds + 100;
    /// ToHearingInstrumentTimeSeconds subtracts it back.
    /// </summary>
    public static HiTimeStamp FromHearingInstrumentTimeSeconds(long seconds)
        => FromUnixTimeSeconds(seconds + OffsetSeconds);

    public long ToUnixTimeSeconds()
        => DateTimeOffset.ToUnixTimeSeconds();

    public long ToHearingInstrumentTimeSeconds()
        => DateTimeOffset.ToUnixTimeSeconds() - OffsetSeconds;

    public static implicit operator DateTimeOffset(HiTimeStamp ts)
        => ts.DateTimeOffset;

    public static implicit operator DateTimeOffset?(HiTimeStamp? ts)
        => ts?.DateTimeOffset;
}
