/*
 * Tracks named processes that must not be interrupted, keeping each name at most once in a
 * DynamicData list and offering both an immediate check and an observable of whether any run.
 */
namespace Syrora.OneApp.Lib.AppMessaging;

using Contracts;

using DynamicData;

using System;
using System.Linq;
using System.Reactive.Linq;

internal sealed class UninterruptibleProcesses : IUninterruptibleProcesses
{
    private readonly SourceList<string> _processes = new();

    public UninterruptibleProcesses()
    {
        // Maps the item count to a flag, and DistinctUntilChanged passes on only changes, so
        // counts going 1 then 2 emit true once.
        IsAnyProcessRunning = _processes.CountChanged.Select(amount => amount > 0).DistinctUntilChanged();
    }

    /// <summary>
    /// True if any process is in progress
    /// </summary>
    public bool AnyProcessInProgress => _processes.Count != 0;

    public IObservable<bool> IsAnyProcessRunning { get; }

    public void NotifyProcessStarted(string processName)
    {
        // Skipping duplicates means a single end notification clears a name, however often it was
        // started.
        if (!_processes.Items.Contains(processName))
        {
            _processes.Add(processName);
        }
    }

    public void NotifyProcessEnded(string processName)
    {
        if (_processes.Items.Contains(processName))
        {
            _ = _processes.Remove(processName);
        }
    }
}
