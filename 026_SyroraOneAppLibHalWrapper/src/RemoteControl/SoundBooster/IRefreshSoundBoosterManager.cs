namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster;

public interface IRefreshSoundBoosterManager
{
    /// <summary>
    /// Refresh the current sound booster state. Update callbacks:
    /// - SoundBoosterState
    /// </summary>
    Task Refresh();
}
