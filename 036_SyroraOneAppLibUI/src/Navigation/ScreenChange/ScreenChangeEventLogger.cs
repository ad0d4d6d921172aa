/*
 * Counts every screen change reported by the tracker and sends a screen-entrance event for each
 * one once Start has subscribed. It works on pairs from PairWithPrevious, passing the pair's
 * second item then its first to the logger together with the running count; Dispose ends the
 * subscription.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI;

namespace Syrora.OneApp.Lib.UI.Navigation.ScreenChange;

internal sealed class ScreenChangeEventLogger : IAppStartService, IDisposable
{
    private IDisposable? _subscription;
    /// <summary>
    /// Runs from zero and grows by one on each pair, so the first event carries 1.
    /// </summary>
    private int _screenEntranceCounter = 0;
    private readonly IScreenChangeTracker _screenChangeTracker;
    private readonly IUIEventLogger _eventLogger;

    public ScreenChangeEventLogger(
        IScreenChangeTracker screenChangeTracker, 
        IUIEventLogger eventLogger)
    {
        _screenChangeTracker = screenChangeTracker;
        _eventLogger = eventLogger;
    }
    
    public void Start()
    {
        // The counter is increased in Do before Subscribe runs, so each event sees its own number;
        // a second Start call overwrites the stored subscription.
        _subscription = _screenChangeTracker.PairWithPrevious()
            .Do(_ => _screenEntranceCounter++)
            .Subscribe(x =>
            {
                _eventLogger.SendScreenEntranceEvent(x.Item2, x.Item1, _screenEntranceCounter);
            });
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }
}
