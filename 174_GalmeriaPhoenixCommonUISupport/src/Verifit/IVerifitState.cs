/*
 * Read-only view of Verifit session state; IVerifitStateManager exposes it as State and holds the
 * setters that change it.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

public interface IVerifitState
{
    DeviceInfo? DeviceInfo { get; }
    IEnumerable<Level> SelectedInputLevels { get; }
    IEnumerable<StrictSide> SidesToApply { get; }
    Sideable<bool>? SidesWithGainLimitedToFeedback { get; }
    MeasurementMethod MeasurementMethod { get; }
    IEnumerable<Level> GetInputLevels(MeasurementType measurementType);

    /// <summary>
    /// A property despite its verb-style name, so it is read without parentheses.
    /// </summary>
    IEnumerable<Level> GetAllInputLevels { get; }
}
