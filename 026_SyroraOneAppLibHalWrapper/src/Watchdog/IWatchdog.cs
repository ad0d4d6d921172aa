/*
 * Switches auto-reconnect on or off and reports whether its service is running.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Watchdog;

public interface IWatchdog
{
    void EnableAutoReconnect();

    void DisableAutoReconnect();

    bool IsServiceRunning { get; }
}
