using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale; // the device's rationale (Key, LocalizedName) the Verifit configuration takes; 200 also has a Rationale

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

/// <summary>
/// An object that manages transitions between the various Verifit configuration screens.
/// </summary>
public interface IVerifitConfigurationFlow
{
    /// <summary>
    /// Event that will be raised when a <see cref="MeasurementMethod"/> has been
    /// selected in the configuration screen, and the config  flow can navigate
    /// to the next screen.
    /// </summary>
    event EventHandler ConfigurationFlowCompleted;

    /// <summary>
    /// Event that will be raised when a <see cref="MeasurementMethod"/> is newly selected.
    /// </summary>
    event EventHandler SelectedMeasurementModeChanged;

    /// <summary>
    /// Event that will be raised when a <see cref="Rationale"/> is newly selected.
    /// </summary>
    event EventHandler SelectedRationaleChanged;

    /// <summary>
    /// Event that will be raised when a <see cref="RECDSource"/> is newly selected.
    /// </summary>
    event EventHandler SelectedRECDSourceChanged;

    /// <summary>
    /// Event that will be raised when a <see cref="Stimulus"/> is newly selected.
    /// </summary>
    event EventHandler SelectedStimulusChanged;

    /// <summary>
    /// Holds the saved selection; the matching Selected…Changed event is raised when it changes.
    /// </summary>
    MeasurementMethod CurrentMode { get; }

    Rationale CurrentRationale { get; }

    RECDSource CurrentRECDSource { get; }

    Stimulus CurrentStimulus { get; }

    /// <summary>
    /// When true, the saved values need to be reloaded before they can be used again.
    /// </summary>
    bool IsCacheInvalid { get; }

    /// <summary>
    /// Check this before calling ConfigureVerifit.
    /// </summary>
    bool CanConfigureVerifit();

    /// <summary>
    /// Launches Verifit configuration flow according to the current saved configuration values.
    /// </summary>
    void ConfigureVerifit(string sessionId);

    /// <summary>
    /// Marks the cached values as stale, so that IsCacheInvalid reports true.
    /// </summary>
    void InvalidateCache();

    /// <summary>
    /// Validity is checked for one session, so the result can differ between sessions.
    /// </summary>
    bool IsSetupValid(string sessionId);

    /// <summary>
    /// Saving a new method raises SelectedMeasurementModeChanged.
    /// </summary>
    void SaveMeasurementMethod(MeasurementMethod measurementMethod);

    void SaveRationale(Rationale rationale);

    void SaveRECDSource(RECDSource source);

    void SaveStimulus(Stimulus stimulus);

    /// <summary>
    /// Call in pairs with UnsubscribeFromEvents so handlers are not added twice.
    /// </summary>
    void SubscribeToEvents();

    void UnsubscribeFromEvents();
}
