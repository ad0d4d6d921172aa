/*
 * Produces a Notification for a widget state, using the builder the caller supplies.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Syrora.OneApp.Platforms.Android.Widget.AppState;

namespace Syrora.OneApp.Platforms.Android.Widget;

public interface IWidgetNotificationRefresher
{
    Notification Handle(WidgetState watchState, NotificationCompat.Builder notificationBuilder);
}
