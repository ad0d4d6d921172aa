/*
 * Logs the keep-alive setting once, when the session first reaches activated status. It also
 * exposes the same logging call so other callers can pass their own trigger. Start subscribes and
 * keeps the subscription, so Dispose can cancel it if activation has not happened yet.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.MobileDevice.Contracts.KeepAppAlive;

namespace Syrora.OneApp.Module.HearingAids.Core.KeepAlive;

public sealed class KeepAliveLogger : IKeepAliveLogger, IAppReadyService
{
    public KeepAliveLogger(
        IHearingAidsEventLogger eventLogger,
        IKeepAppAliveManager keepAliveManager,
        ISessionStateTracker sessionStateTracker)
    {
        _eventLogger = eventLogger;
        _keepAliveManager = keepAliveManager;
        _sessionStateTracker = sessionStateTracker;
    }

    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IHearingAidsEventLogger _eventLogger;
    private readonly IKeepAppAliveManager _keepAliveManager;
    /// <summary>
    /// Null until Start runs; the null-conditional call in Dispose makes disposing before Start a
    /// no-op.
    /// </summary>
    private IDisposable? _initialization;

    public InitializationOrder Order => InitializationOrder.Medium;

    public void Start()
    {
        _initialization = SubscribeFirstActivatedAndLogAppLaunched();
    }

    public void Dispose()
    {
        _initialization?.Dispose();
    }

    private IDisposable SubscribeFirstActivatedAndLogAppLaunched()
    {
        // FirstAsync ends the subscription after the first activated status, so later
        // reactivations log nothing; Enabled is read at that moment, not when Start ran.
        return _sessionStateTracker.WhenStatusChangesTo<ActivatedStatus>()
            .FirstAsync()
            .Subscribe(_ =>
            {
                // Nothing user-driven caused this log, so the trigger is a state change.
                LogKeepAliveStateEvent(_keepAliveManager.Enabled, KeepAliveTriggeredBy.StateChanged);
            });
    }

    /// <summary>
    /// Called both from the activation subscription above and by other callers, which name their
    /// own trigger.
    /// </summary>
    public void LogKeepAliveStateEvent(bool keepAliveEnabled, KeepAliveTriggeredBy keepAliveTriggeredBy)
    {
        _eventLogger.LogKeepConnectionAliveStateEvent(keepAliveEnabled, keepAliveTriggeredBy);
    }
}
