/*
 * Estimates wear time of sessions within a date range as two bounds: a minimum that may be null
 * and a non-nullable maximum.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Core.Sessions;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics.Calculators;

public interface IWearTimeCalculator
{
    UnsignedDouble? CalculateMin(IReadOnlyList<SessionBase> sessions, Range<DateTimeOffset> range);
    UnsignedDouble CalculateMax(IReadOnlyList<SessionBase> sessions, Range<DateTimeOffset> range);
}
