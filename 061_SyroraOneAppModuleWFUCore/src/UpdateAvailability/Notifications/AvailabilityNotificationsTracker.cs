/*
 * Emits whether an update-available notification should be shown. When availability turns true, it
 * waits for the first session state with all instruments activated, then the first preconditions
 * update with none failed, and emits true; false emits false at once, and Switch drops any pending
 * wait. Repeated values are suppressed, and one shared upstream subscription starts with the first
 * subscriber and replays the latest value to later ones.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Module.WFU.Core.Preconditions;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

public class AvailabilityNotificationsTracker : IAvailabilityNotificationsTracker, IObservable<bool>
{
    private readonly IUpdateAvailabilityTracker _availabilityTracker;
    private readonly IPreconditionController _preconditionController;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IObservable<bool> _notificationAvailable;

    public AvailabilityNotificationsTracker(
        IUpdateAvailabilityTracker availabilityTracker,
        IPreconditionController preconditionController,
        ISessionStateTracker sessionStateTracker)
    {
        _availabilityTracker = availabilityTracker;
        _preconditionController = preconditionController;
        _sessionStateTracker = sessionStateTracker;

        // Built once here, so every subscriber shares the same pipeline.
        _notificationAvailable = GetNotificationAvailableObservable();
    }

    public IDisposable Subscribe(IObserver<bool> observer) =>
        _notificationAvailable.Subscribe(observer);

    private IObservable<bool> GetNotificationAvailableObservable()
    {
        IObservable<ISessionState?> hiSessionConnected = _sessionStateTracker
            .FirstAsync(state => state.AllInstrumentsActivated());
        IObservable<bool> preconditionsMet = _preconditionController
            .Select(preconditions => !preconditions.AnyFailed)
            .FirstAsync(preconditionsMet => preconditionsMet);

        // The preconditions wait is subscribed only after the session condition is met.
        IObservable<bool> waitToShowNotification = hiSessionConnected
            .SelectMany(preconditionsMet);

        return _availabilityTracker
            .Select(isAvailable => isAvailable ? waitToShowNotification : Observable.Return(false))
            .Switch()
            .DistinctUntilChanged()
            .Replay(1)
            .AutoConnect(1);
    }
}
