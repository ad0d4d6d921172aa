/*
 * Value-equality record of the mic state and a control-centre flag, which default to Inactive and
 * false.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;

public sealed record RemoteMicrophoneState(
    PhoneMicState State = PhoneMicState.Inactive,
    bool ChangeFromControlCentre = false)
{
    public bool IsActive => State == PhoneMicState.Active;
}
