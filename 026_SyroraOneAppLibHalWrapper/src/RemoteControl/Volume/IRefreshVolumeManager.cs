namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;

public interface IRefreshVolumeManager
{
    /// <summary>
    /// Refresh the current volume. Update callback:
    /// - VolumeLevel &lt;= VolumeUpdated
    /// This is sync, no need to wait.
    /// </summary>
    Task Refresh();
}
