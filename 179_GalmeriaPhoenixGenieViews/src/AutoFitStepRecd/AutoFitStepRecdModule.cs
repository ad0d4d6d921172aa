/*
 * Registers the RECD step's view and view model as a factory named AutoFitStepRecdView in
 * MainRegion when the module initializes, with no feature toggle involved.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepRecd;
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class AutoFitStepRecdModule : Module
{
    [ImportingConstructor]
    public AutoFitStepRecdModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        RegisterViewFactory<AutoFitStepRecdView, AutoFitStepRecdViewModel>("AutoFitStepRecdView", "MainRegion");
    }
}
