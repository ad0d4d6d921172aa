/*
 * Storage contract for Counter records keyed by a device serial number, adding to the generic
 * IRepository<Counter> operations. Callers can subscribe to the full counter set through an
 * observable, or run async lookups by sampling type, by a point in time, by a long id, or by lists
 * of session incremental ids. The session lookups return the ISessionable view rather than
 * Counter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public interface ICounterRepository : IRepository<Counter>
{
    /// <summary>
    /// All stored counters: once on subscription and again after each write.
    /// </summary>
    IObservable<IEnumerable<Counter>> AllAsync { get; }

    Task<Counter> GetLastCounterFor(string serialNumber, SamplingType samplingType, CancellationToken token = default);

    Task<ISessionable> GetFirstSessionableAfter(
        string serialNumber,
        DateTimeOffset dateTimeOffset,
        CancellationToken token = default);

    Task<ISessionable> GetLastSessionableBefore(
        string serialNumber,
        DateTimeOffset dateTimeOffset,
        CancellationToken token = default);

    /// <summary>
    /// Overload of the timestamp version that locates the result by a long id instead of a
    /// DateTimeOffset.
    /// </summary>
    Task<ISessionable> GetLastSessionableBefore(
        string serialNumber,
        long id,
        CancellationToken token = default);

    /// <summary>
    /// ids is a params array placed after optional parameters, so a positional call must pass
    /// samplingType and token before the ids; otherwise the ids argument must be named.
    /// </summary>
    Task<IEnumerable<Counter>> GetCountersBySessionIncrementalIdAscending(
        string serialNumber,
        SamplingType samplingType = SamplingType.Daily,
        CancellationToken token = default,
        params long[] ids);

    /// <summary>
    /// Same params layout as the counter query: pass token before the ids or name the ids argument.
    /// </summary>
    Task<IEnumerable<ISessionable>> GetSessionableBySessionIncrementalIdAscending(
        string serialNumber,
        CancellationToken token = default,
        params long[] ids);
}
