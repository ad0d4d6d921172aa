using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

/// <summary>
/// The sound booster toolbox button: opens the sound booster sheet while the user keeps it enabled, else switches
/// the booster on the instruments directly.
/// </summary>
internal sealed class SoundBoosterToolboxHandler : ISoundBoosterToolboxHandler
{
    private readonly ISoundBoosterAccessingPreferences _preferences;
    private readonly ISoundBoosterManager _soundBoosterManager;
    private readonly BottomSheetFlow _bottomSheetFlow;

    public SoundBoosterToolboxHandler(ISoundBoosterAccessingPreferences preferences, ISoundBoosterManager soundBoosterManager,
        BottomSheetFlow bottomSheetFlow)
    {
        _preferences = preferences;
        _soundBoosterManager = soundBoosterManager;
        _bottomSheetFlow = bottomSheetFlow;
    }

    public async Task StartAsync()
    {
        if (_preferences.IsBottomSheetEnabled())
        {
            _preferences.SetWasBottomSheetShownBefore();
            await _bottomSheetFlow.OpenAsync<SoundBoosterViewModel>();
            return;
        }

        await _soundBoosterManager.SetBoosterState(!_soundBoosterManager.CurrentState);
    }
}
