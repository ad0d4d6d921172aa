/*
 * Fetches, cancellably, the sessions of one serial number that impact a date range, as a read-only
 * list.
 */
using System.Collections.Concurrent;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public interface ISessionsProcessor
{
    Task<IReadOnlyList<SessionBase>> GetOrderedSessionsImpactingRangeAsync(string serialNumber, Range<DateTimeOffset> range, CancellationToken token = default);
}
