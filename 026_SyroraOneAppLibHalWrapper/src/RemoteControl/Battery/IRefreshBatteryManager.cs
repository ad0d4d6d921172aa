namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

public interface IRefreshBatteryManager
{
    /// <summary>
    /// Refresh the current battery state and timers. Update callbacks :
    /// - BatteryState
    /// - BatteryStateLeft
    /// - BatteryStateRight
    /// </summary>
    Task Refresh();
}
