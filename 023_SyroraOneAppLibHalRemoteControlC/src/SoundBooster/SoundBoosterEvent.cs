/*
 * Event reporting whether the sound booster is enabled on one side.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;

public sealed class SoundBoosterEvent(Side side, bool isEnabled) : HiEvent(side)
{
    public bool IsEnabled { get; } = isEnabled;
}
