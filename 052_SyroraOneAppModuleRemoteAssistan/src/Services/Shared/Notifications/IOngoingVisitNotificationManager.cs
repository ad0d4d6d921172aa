/*
 * Declares showing an ongoing-visit notification fed by a boolean audio stream, and removing it.
 */
using System;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

public interface IOngoingVisitNotificationManager : IDisposable
{
    void DisplayNotification(IObservable<bool> euHasAudioObservable);
    void RemoveNotification();
}
