/*
 * Seven optional counts, one for each duration band, ordered from LessThan05Hours up to
 * MoreThan20Hours. Every parameter is uint?, so passing the bands out of the constructor's order
 * still compiles; callers must keep that order.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class UsageDurations
{
    public UsageDurations(uint? lessThan05Hours, uint? from05To2Hours, uint? from2To4Hours, uint? from4To8Hours, uint? from8To12Hours, uint? from12To20Hours, uint? moreThan20Hours)
    {
        LessThan05Hours = lessThan05Hours;
        From05To2Hours = from05To2Hours;
        From2To4Hours = from2To4Hours;
        From4To8Hours = from4To8Hours;
        From8To12Hours = from8To12Hours;
        From12To20Hours = from12To20Hours;
        MoreThan20Hours = moreThan20Hours;
    }

    public uint? LessThan05Hours { get; }
    public uint? From05To2Hours { get; }
    public uint? From2To4Hours { get; }
    public uint? From4To8Hours { get; }
    public uint? From8To12Hours { get; }
    public uint? From12To20Hours { get; }
    public uint? MoreThan20Hours { get; }
}
