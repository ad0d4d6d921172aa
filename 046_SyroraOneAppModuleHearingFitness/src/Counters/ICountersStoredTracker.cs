/*
 * Declares a stream of stored counter batches that is fed through its own OnNext.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters;

public interface ICountersStoredTracker : IObservable<IEnumerable<Counter>>
{
    void OnNext(IEnumerable<Counter> change);
}
