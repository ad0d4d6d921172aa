/*
 * Declares an async lookup of the counter reset that applies to a raw counters dump.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters;

public interface ICounterResetProvider
{
    /// <summary>
    /// The result is nullable, so callers must handle getting no reset; the token may be omitted.
    /// </summary>
    Task<CounterReset?> GetResetFor(RawCountersDump rawDump, CancellationToken token = default);
}
