/*
 * Decides whether the sound booster can be offered. The manager must support it, the current
 * program must be boostable, and the feature toggle must be enabled.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Module.RemoteControl.Core.Program;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

public class SoundBoosterAvailabilityController : ISoundBoosterAvailabilityController
{
    private readonly ISoundBoosterManager _soundBoosterManager;
    private readonly IAppProgramTracker _programTracker;
    private readonly IFeatureToggleService _featureToggleService;

    public SoundBoosterAvailabilityController(
        ISoundBoosterManager soundBoosterManager,
        IAppProgramTracker programTracker,
        IFeatureToggleService featureToggleService)
    {
        _soundBoosterManager = soundBoosterManager;
        _programTracker = programTracker;
        _featureToggleService = featureToggleService;
    }

    /// <inheritdoc />
    public async Task<bool> IsSupported()
    {
        // When there is no current program, the == true check is false, so the result is not
        // supported.
        var isSupported = _soundBoosterManager.IsSupported() && _programTracker.CurrentProgram?.IsBoostable == true;

        if (isSupported)
        {
            // The feature toggle is only awaited when both local checks pass.
            isSupported = await _featureToggleService.IsSoundBoosterFeatureEnabled();
        }

        return isSupported;
    }
}
