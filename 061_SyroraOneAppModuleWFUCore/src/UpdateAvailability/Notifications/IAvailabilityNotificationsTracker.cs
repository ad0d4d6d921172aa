namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

/// <summary>
/// True while an update notification may be shown (update available, instruments activated, no
/// precondition failing); AvailabilityNotificationsTracker implements it.
/// </summary>
public interface IAvailabilityNotificationsTracker : IObservable<bool>
{
}
