/*
 * Pairs a period's start and end with the result measured for it, copying the bounds out of the
 * range.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics;

public class TimeInPeriod
{
    public DateTimeOffset From { get; }
    
    public DateTimeOffset To { get; }
    public IResult Time { get; }
    
    public TimeInPeriod(Range<DateTimeOffset> range, IResult time)
    {
        From = range.From;
        To = range.To;
        Time = time;
    }
}
