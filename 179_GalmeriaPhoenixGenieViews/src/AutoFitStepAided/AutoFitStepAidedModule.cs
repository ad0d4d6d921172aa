/*
 * Registers one view with the shared AutoFitStepAidedViewModel under the key
 * "AutoFitStepAidedView" in "MainRegion". The ZENTATRA feature toggle, read once in Initialize,
 * picks the newer or the old view.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepAided
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class AutoFitStepAidedModule : Module
	{
		[ImportingConstructor]
		public AutoFitStepAidedModule(IModuleSupport moduleSupport) : base(moduleSupport)
		{
		}

		public override void Initialize()
		{
			if (IsFeatureEnabled(FeatureName.Zentatra))
			{
				RegisterViewFactory<AutoFitStepAidedView, AutoFitStepAidedViewModel>("AutoFitStepAidedView", "MainRegion");
			}
			else
			{
				// The key and region match the ZENTATRA branch, so callers navigate the same way
				// whichever view was registered.
				RegisterViewFactory<AutoFitStepAidedOldView, AutoFitStepAidedViewModel>("AutoFitStepAidedView", "MainRegion");
			}
		}
	}
}
