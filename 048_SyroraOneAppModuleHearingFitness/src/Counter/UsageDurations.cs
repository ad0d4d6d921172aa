/*
 * Immutable, sealed record of seven nullable long counts, one per hour band, named from
 * LessThan05Hours to MoreThan20Hours. The constructor assigns them once. Nothing here defines
 * whether a band boundary is inclusive.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;


public sealed class UsageDurations
{
    /// <summary>
    /// Parameters run from the lowest band to the highest, all of type long?. A positional mix-up
    /// compiles without error, so named arguments are the safer way to call this.
    /// </summary>
    public UsageDurations(
        long? lessThan05Hours,
        long? from05To2Hours,
        long? from2To4Hours,
        long? from4To8Hours,
        long? from8To12Hours,
        long? from12To20Hours,
        long? moreThan20Hours)
    {
        LessThan05Hours = lessThan05Hours;
        From05To2Hours = from05To2Hours;
        From2To4Hours = from2To4Hours;
        From4To8Hours = from4To8Hours;
        From8To12Hours = from8To12Hours;
        From12To20Hours = from12To20Hours;
        MoreThan20Hours = moreThan20Hours;
    }

    public long? LessThan05Hours { get; }

    public long? From05To2Hours { get; }

    public long? From2To4Hours { get; }

    public long? From4To8Hours { get; }

    public long? From8To12Hours { get; }

    public long? From12To20Hours { get; }

    public long? MoreThan20Hours { get; }
}
