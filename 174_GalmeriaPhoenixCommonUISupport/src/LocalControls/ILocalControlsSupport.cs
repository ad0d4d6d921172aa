/*
 * Queries an instrument's local controls: per ear side, which push-button kinds, control wheel and
 * volume control exist, whether wireless RF is present, and whether a given control is enabled.
 * The enabled checks read their answer from the trimmer array passed in, such as one built by
 * GetTrimmers for a session from the switch-unit, binaural-unit and end-user-unit trimmer names.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
  public interface ILocalControlsSupport
  {
    public bool HasAnyPushButton(StrictSide side);
    public bool BinauralPbCompatibleInstruments { get; }
    public bool HasSinglePushButton(StrictSide side);
    public bool HasDoublePushButton(StrictSide side);
    public bool HasSingleAndDoublePushButton(StrictSide side);
    public bool HasControlWheel(StrictSide side);
    public bool HasVolumeControl(StrictSide side);
    public bool HasAnyWirelessRF { get; }
    public bool IsLocalControlEnabled(string trimmerName, string unitName, StrictSide side, Trimmer[] trimmers);
    public bool IsProgramSwitchEnabled(StrictSide side, Trimmer[] trimmers);
    public bool IsMuteEnabled(StrictSide side, Trimmer[] trimmers);
    public bool IsVolumeControlEnabled(StrictSide side, Trimmer[] trimmers);
    public bool IsTinnitusVolumeControlEnabled(StrictSide side, Trimmer[] trimmers);
    public bool IsAnyVolumeControlEnabled(StrictSide side, Trimmer[] trimmers);
    /// <summary>
    /// The binaural check takes no side; it names the binaural trimmer directly.
    /// </summary>
    public bool IsBinauralLocalControlEnabled(string binauralTrimmerName, Trimmer[] trimmers);
    Trimmer[] GetTrimmers(string sessionId, IEnumerable<string> switchUnitTrimmersNames, IEnumerable<string> binauralUnitTrimmerNames, IEnumerable<string> endUserUnitTrimmerNames);
    bool HasCallControlAvailable(string sessionId, StrictSide side);
    /// <summary>
    /// Unlike HasCallControlAvailable, the side here is nullable.
    /// </summary>
    bool HasTapCallControlAvailable(string sessionId, StrictSide? side);
  }
}
