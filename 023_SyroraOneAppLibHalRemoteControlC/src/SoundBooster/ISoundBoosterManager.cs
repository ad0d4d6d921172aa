/*
 * Exposes the sound booster's on or off state as a stream and a snapshot, with a setter and a
 * support check.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;

public interface ISoundBoosterManager
{
    IObservable<bool> BoosterEnabledStream { get; }
    bool CurrentState { get; }
    Task<bool> SetBoosterState(bool isEnabled);
    bool IsSupported();
}
