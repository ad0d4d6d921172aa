/*
 * Decides whether the microphone equaliser can be offered by combining a local feature toggle, the
 * support reported by the microphone equalizer manager, and properties of the currently selected
 * hearing aid program.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;
// using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.HearingInstrumentLocalStates;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone.ConditionController;

internal sealed class MicrophoneEqualiserAvailabilityController : IMicrophoneEqualiserAvailabilityController
{
    private readonly IProgramManager _programManager;
    private readonly IMicrophoneEqualizerManager _microphoneEqualizerManager;
    private readonly ILocalFeatureToggles _featureToggles;

    public MicrophoneEqualiserAvailabilityController(
        IProgramManager programManager,
        IMicrophoneEqualizerManager microphoneEqualizerManager,
        ILocalFeatureToggles featureToggles )
    {
        _programManager = programManager;
        _microphoneEqualizerManager = microphoneEqualizerManager;
        _featureToggles = featureToggles;
    }

    public bool IsSupported()
    {
        // The toggle and manager support are checked first, so the selected program is read only
        // when both allow it.
        if (!_featureToggles.IsMicEqualiserEnabled || !_microphoneEqualizerManager.IsSupported())
        {
            return false;
        }

        var program = _programManager.CurrentProgram.Selected;
        // Requires a selected program that is not a tinnitus program with microphone input off,
        // and whose IsMicInput is true; a null IsMicInput counts as false.
        return program is not null &&
               !IsTinnitusActiveWithMicInputDisabled(program) &&
               (program.IsMicInput ?? false);
    }

    private static bool IsTinnitusActiveWithMicInputDisabled(HearingAidProgram program)
    {
        return program is not null && program.IsTinnitus == true &&
               program.IsMicInput is not null && program.IsMicInput == false;
    }
}
