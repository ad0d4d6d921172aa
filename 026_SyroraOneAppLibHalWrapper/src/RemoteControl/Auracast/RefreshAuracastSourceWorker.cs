/*
 * Asks the refresh manager to refresh Auracast sources each time the Auracast state goes from not
 * connected to connected on at least one side. Start and Stop may be called again and again; at
 * most one subscription is live at a time.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast;

public sealed class RefreshAuracastSourceWorker : IRemoteControlWorker
{
    private readonly IAuracastManager auracastManager;
    private readonly IRefreshAuracastManager refreshAuracastManager;

    private IDisposable _subscription;

    public RefreshAuracastSourceWorker(IAuracastManager auracastManager, IRefreshAuracastManager refreshAuracastManager)
    {
        this.auracastManager = auracastManager;
        this.refreshAuracastManager = refreshAuracastManager;
    }

    public void Start()
    {
        if (_subscription == null)
        {
            // DistinctUntilChanged followed by the true filter fires only on each change to
            // connected, or on a first state that is already connected, not on every state update.
            _subscription = auracastManager.AuracastStateStream
                .Select(state => state.IsAuracastConnectedOnAnySide())
                .DistinctUntilChanged()
                .Where(connected => connected)
                .DoAsync(_ => refreshAuracastManager.Refresh())
                .Subscribe();
        }
    }

    public void Stop()
    {
        _subscription?.Dispose();
        // Clearing the field lets a later Start subscribe again.
        _subscription = null;
    }
}
