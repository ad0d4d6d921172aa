/*
 * Adds change notification to the counter repository: each subscriber to AllAsync gets a GetAsync
 * result on subscribing and another after each insert passed through NotifyChanged that returns a
 * non-null counter.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

internal sealed partial class CounterRepository
{
    private readonly Subject<Unit> m_changed = new();

    public IObservable<IEnumerable<Contracts.Counter.Counter>> AllAsync =>
        m_changed.StartWith(Unit.Default).SelectMany(_ => GetAsync());

    private Contracts.Counter.Counter? NotifyChanged(Task<Contracts.Counter.Counter?> insert)
    {
        // Blocks until the insert task completes.
        var inserted = insert.GetAwaiter().GetResult();
        if (inserted != null)
        {
            m_changed.OnNext(Unit.Default);
        }

        return inserted;
    }
}
