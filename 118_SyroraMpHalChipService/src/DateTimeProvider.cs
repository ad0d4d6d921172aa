using System;
using Syrora.MpHal.HearingInstrumentCore;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Implementation of an <see cref="IDateTimeProvider"/> using the system time and Randomizer
/// </summary>
internal class DateTimeProvider : IDateTimeProvider
{
    /// <summary>
    /// The default Private token validity timespan in Minutes
    /// </summary>
    public const int DefaultTokenValidityTimeSpanInMinutes = 10;

    public int TokenValidityTimeSpanInMinutes { get; private set; }

    /// <summary>
    /// The validity is taken in minutes as given, with a default of 10, and is not range checked.
    /// </summary>
    public DateTimeProvider(int tokenValidityTimeSpanInMinutes = DefaultTokenValidityTimeSpanInMinutes)
    {
        TokenValidityTimeSpanInMinutes = tokenValidityTimeSpanInMinutes;
    }
    /// <inheritdoc/>
    public DateTime GetCurrentDateTime()
    {
        // Local time, not UTC, so values shift with the machine's time zone.
        return DateTime.Now;
    }

    /// <inheritdoc/>
    public int GetNextPrivateToken()
    {
        return Randomizer.GenerateRandomNumber();
    }
}
