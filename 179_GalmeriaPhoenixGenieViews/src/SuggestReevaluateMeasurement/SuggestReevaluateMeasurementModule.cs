/*
 * Registers the suggest-reevaluate-measurement dialog in the modal dialog region, pairing its view
 * model with either the confirmation view or the older confirmation view depending on the
 * ModalFreezeAndSimulationStream feature toggle. It is exported as a single shared module.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Confirmation;

namespace Galmeria.Phoenix.GenieViews.SuggestReevaluateMeasurement
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SuggestReevaluateMeasurementModule : Module
    {
        [ImportingConstructor]
        public SuggestReevaluateMeasurementModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both choices use the same view name.
            if (IsFeatureEnabled(FeatureName.ModalFreezeAndSimulationStream))
                RegisterViewFactory<ConfirmationView, SuggestReevaluateMeasurementViewModel>("SuggestReevaluateMeasurementView", "ModalDialogRegion");
            else
                RegisterViewFactory<ConfirmationOldView, SuggestReevaluateMeasurementViewModel>("SuggestReevaluateMeasurementView", "ModalDialogRegion");
        }
    }
}
