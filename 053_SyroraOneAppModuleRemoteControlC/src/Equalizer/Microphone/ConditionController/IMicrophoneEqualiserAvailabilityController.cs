/*
 * Answers synchronously whether the microphone equalizer is supported.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone.ConditionController;

public interface IMicrophoneEqualiserAvailabilityController
{
    bool IsSupported();
}
