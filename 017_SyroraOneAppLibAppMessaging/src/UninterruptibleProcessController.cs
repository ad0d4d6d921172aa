/*
 * Reports whether any injected uninterruptible process is running, both as a stream and as a
 * last-known flag.
 */
namespace Syrora.OneApp.Lib.AppMessaging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;

public sealed class UninterruptibleProcessController : IUninterruptibleProcessController
{
    public UninterruptibleProcessController(IEnumerable<IUninterruptibleProcess> allProcesses)
    {
        // Each process counts as stopped until it first emits. The stream emits only on change and
        // replays the latest value. AutoConnect(0) connects at once, so the flag updates even with
        // no subscribers.
        AnyProcessRunningStream = allProcesses.Select(
            p => p.IsRunning.StartWith(false))
            .CombineLatest()
            .Select(processesRunning => processesRunning.Any(p => p))
            .DistinctUntilChanged()
            .Do(anyRunning => this.AnyProcessRunning = anyRunning)
            .Replay(1)
            .AutoConnect(0);
    }

    public bool AnyProcessRunning { get; private set; }

    public IObservable<bool> AnyProcessRunningStream { get; }
}
