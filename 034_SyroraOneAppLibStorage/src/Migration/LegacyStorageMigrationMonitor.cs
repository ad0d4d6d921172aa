/*
 * Signals that legacy storage migration has finished, as an observable stream of Unit values.
 * MarkCompleted calls the logger and then pushes one value to every subscriber.
 */
using System;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;
 
namespace Syrora.OneApp.Lib.Storage.Migration;

internal sealed class LegacyStorageMigrationMonitor(IAppLogger<LegacyStorageMigrationMonitor> appLogger)
    : ILegacyStorageMigrationMonitor, IObservable<Unit>, ILegacyStorageMigrationFinalizer
{
    /// <summary>
    /// The replay buffer of one means a subscriber that arrives after MarkCompleted still gets the
    /// latest completion signal straight away.
    /// </summary>
    private readonly ReplaySubject<Unit> _migrationCompletionStream = new (1);

    public IDisposable Subscribe(IObserver<Unit> observer)
    {
        return _migrationCompletionStream.Subscribe(observer);
    }

    public void MarkCompleted()
    {
        appLogger.LogOperationStarted();
        _migrationCompletionStream.OnNext(Unit.Default);
    }
}
