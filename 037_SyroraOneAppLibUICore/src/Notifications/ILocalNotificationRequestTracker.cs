namespace Syrora.OneApp.Lib.UI.Core.Notifications;

/// <summary>
/// Emits the log-point identifier of each system notification the app requests.
/// </summary>
public interface ILocalNotificationRequestTracker : IObservable<string>
{
}
