/*
 * Applies a sound booster request from the watch by passing its flag to the sound booster manager.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public sealed class ChangeSoundBoosterWatchIntentHandler : WatchIntentHandlerBase<ChangeSoundBoosterRequest>
{
    private ISoundBoosterManager soundBoosterManager;

    public ChangeSoundBoosterWatchIntentHandler(ISoundBoosterManager soundBoosterManager)
    {
        this.soundBoosterManager = soundBoosterManager;
    }

    protected override Task Handle(ChangeSoundBoosterRequest requestData)
    {
        // The manager's task is returned unawaited, so its completion and any error reach whoever
        // awaits the dispatch.
        return this.soundBoosterManager.SetBoosterState(requestData.IsEnabled);
    }
}
