using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

/// <summary>
/// Verifit state manager.
/// </summary>
public interface IVerifitStateManager
{
    IVerifitState State { get; }
    /// <summary>
    /// The integer overload accepts plain level values in place of Level objects.
    /// </summary>
    void SetInputLevels(IEnumerable<Level> newLevels);

    void SetInputLevels(IEnumerable<int> newLevels);

    /// <summary>
    /// Update Automatic and Manual input levels.
    /// </summary>
    /// <param name="automaticInputLevels">Automatic input levels.</param>
    /// <param name="manualInputLevels">Manual input levels.</param>
    void SetAvailableInputLevels(IEnumerable<Level> automaticInputLevels, IEnumerable<Level> manualInputLevels);

    void SetSidesToApply(IEnumerable<StrictSide> sidesToApply);
    void SetMeasurementMethod(MeasurementMethod measurementMethod);
    /// <summary>
    /// Only the given side is updated; ResetGainLimitedToFeedback clears that side again.
    /// </summary>
    void SetSidesWithGainLimitedToFeedback(Sideable<bool> limitedGainSides, Side side);
    void ResetGainLimitedToFeedback(Side side);
    void SetDeviceInfo(DeviceInfo deviceInfo);
}
