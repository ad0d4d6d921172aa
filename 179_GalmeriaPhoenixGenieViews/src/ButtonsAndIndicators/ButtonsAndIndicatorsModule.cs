/*
 * Registers, as a single exported module, a factory pairing the buttons-and-indicators view with
 * its view model under the name "ButtonsAndIndicatorsView" in "MainRegion".
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class ButtonsAndIndicatorsModule : Module
{
    [ImportingConstructor]
    public ButtonsAndIndicatorsModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        RegisterViewFactory<ButtonsAndIndicatorsView, ButtonsAndIndicatorsViewModel>(
            "ButtonsAndIndicatorsView", "MainRegion");
    }
}
