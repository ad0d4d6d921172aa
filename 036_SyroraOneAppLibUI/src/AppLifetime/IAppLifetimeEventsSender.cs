/*
 * Write side of the lifetime events; AppLifetimeEventsSender implements it and publishes each call
 * on its streams.
 */
namespace Syrora.OneApp.Lib.UI.AppLifetime;

public interface IAppLifetimeEventsSender
{
    void RaiseSentToBackground();

    void RaiseSentToForeground();

    void RaiseTerminated();

    void RaiseFocusChanged(bool hasFocus);
}
