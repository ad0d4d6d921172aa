using System;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Counts the volume operations running now: each start adds one, each end takes one away.
/// </summary>
internal sealed class VolumeOperationsExecutingCounter : IVolumeOperationsExecutingCounter
{
    private readonly BehaviorSubject<int> _count = new(0);
    private readonly object _gate = new();

    public void SetExecution(bool isExecuting)
    {
        lock (_gate)
        {
            _count.OnNext(Math.Max(0, _count.Value + (isExecuting ? 1 : -1)));
        }
    }

    public IDisposable Subscribe(IObserver<int> observer) => _count.Subscribe(observer);
}
