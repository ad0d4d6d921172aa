/*
 * Registers the aided manual step's view in "MainRegion" under the view name "AidedManualView",
 * picking one of two view classes by a feature toggle; both branches pair the view with
 * AidedManualViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AidedManual
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class AidedManualModule : Module
	{
		[ImportingConstructor]
		public AidedManualModule(IModuleSupport moduleSupport)
			: base(moduleSupport)
		{
		}

		public override void Initialize()
		{
			if (IsFeatureEnabled(FeatureName.AutoFit_GenieNxStylingFeatures))
			{
				RegisterViewFactory<AidedManualView, AidedManualViewModel>(
                viewName: "AidedManualView",
                 regionId: "MainRegion"
				);
				// Returning here stops the older view from also being registered under the same
				// view name when the toggle is on.
				return;

			}

			RegisterViewFactory<AidedManualOldView, AidedManualViewModel>(
               viewName: "AidedManualView",
                regionId: "MainRegion"
			);

		}
	}
}
