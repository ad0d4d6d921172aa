using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ControlsPreferences
{
  /// <summary>
  /// A module for the controls preferences panel
  /// </summary>
  public abstract class ControlsPreferencesModule : Module
  {
    /// <summary>
    /// Whether the Feedback Indicator is available on this software variant
    /// </summary>
    protected abstract bool IsFeedbackIndicatorAvailable { get; }

    [ImportingConstructor]
    protected ControlsPreferencesModule(IModuleSupport moduleSupport)
      : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
      // The callback copies this variant's flag onto each view model the factory creates, so the
      // panel sees the value the concrete module supplies.
      RegisterViewFactory<ControlsPreferencesView, ControlsPreferencesViewModel>(
        "ControlsPreferencesView",
        "PreferencePanelRegion",
        vm => vm.IsFeedbackIndicatorAvailable = IsFeedbackIndicatorAvailable);
    }
  }
}
