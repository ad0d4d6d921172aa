/*
 * AndroidForegroundService calls Start after promotion, Refresh on foreground returns, Stop on
 * destroy, and SendLastAppState on configuration change.
 */
using Syrora.OneApp.Platforms.Android.Widget.AppState;

namespace Syrora.OneApp.Platforms.Android.Widget;

public interface IWidgetAppStateDispatcher
{
    void Start();
    void Refresh();
    void Stop();
    public void SendLastAppState(WidgetState widgetState);
}
