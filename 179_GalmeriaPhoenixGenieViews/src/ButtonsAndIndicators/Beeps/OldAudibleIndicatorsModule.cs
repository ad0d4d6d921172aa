/*
 * Base for modules that register the old audible indicators view in the main region, with each
 * subclass choosing the view model through TViewModel.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps;

public abstract class OldAudibleIndicatorsModule<TViewModel> : Module where TViewModel : IndicatorsViewModelBase
{
    [ImportingConstructor]
    protected OldAudibleIndicatorsModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        RegisterViewFactory<OldAudibleIndicatorsView, TViewModel>("OldAudibleIndicatorsView", "MainRegion");
    }
}
