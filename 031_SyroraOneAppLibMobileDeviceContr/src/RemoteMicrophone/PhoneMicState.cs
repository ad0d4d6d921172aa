/*
 * Phone microphone states, held by RemoteMicrophoneState, where only Active counts as active.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;

public enum PhoneMicState
{
    Inactive,
    Active,
    InProgress,
    Failed
}
