/*
 * Registers the pediatric fitting mode preferences view and its view model under the view's name
 * for the region named "PreferencePanelRegion".
 */
namespace Galmeria.Phoenix.GenieViews.PediatricFittingModePreferences;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class PediatricFittingModePreferencesModule : Module
{
    [ImportingConstructor]
    public PediatricFittingModePreferencesModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    /// <summary>
    /// The constructor only passes moduleSupport to the base class, so the registration happens
    /// here.
    /// </summary>
    public override void Initialize()
    {
        RegisterViewFactory<PediatricFittingModePreferencesView, PediatricFittingModePreferencesViewModel>(nameof(PediatricFittingModePreferencesView), "PreferencePanelRegion");
    }
}
