/*
 * Registers the print layouts preferences view with its view model under the view's name for the
 * region named "PreferencePanelRegion".
 */
namespace Galmeria.Phoenix.GenieViews.PrintLayoutsPreferences;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class PrintLayoutsModule : Module
{
    [ImportingConstructor]
    public PrintLayoutsModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        RegisterViewFactory<PrintLayoutsPreferencesView, PrintLayoutsPreferencesViewModel>(nameof(PrintLayoutsPreferencesView), "PreferencePanelRegion");
    }
}
