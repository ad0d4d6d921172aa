/*
 * Relays each batch of counters passed to OnNext to every current observer through one Rx Subject,
 * so observers that subscribe later receive only batches pushed after they subscribed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters
{
    internal class CountersStoredTracker : ICountersStoredTracker
    {
        private readonly Subject<IEnumerable<Counter>> _subject = new Subject<IEnumerable<Counter>>();

        public void OnNext(IEnumerable<Counter> change) => _subject.OnNext(change);

        public IDisposable Subscribe(IObserver<IEnumerable<Counter>> observer) => _subject.Subscribe(observer);
    }
}
