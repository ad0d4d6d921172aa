namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast;

public interface IRefreshAuracastManager
{
    /// <summary>
    /// Refresh the current auracast information by providing the current information
    /// to these callbacks:
    /// - AuracastScanningStopped
    /// - AuracastSourceAvailable
    /// - AuracastSourceSyncStatus
    /// - AuracastStreamingInfo
    /// </summary>
    Task Refresh();
}
