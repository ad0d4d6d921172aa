/*
 * Registers the batteries view under the name "BatteriesView" in "MainRegion" when the module
 * initializes, choosing the newer view if the BatteriesInfo feature toggle is on and the old view
 * otherwise; both use BatteriesViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Batteries
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class BatteriesModule : Module
	{
        [ImportingConstructor]
		public BatteriesModule(IModuleSupport moduleSupport)
			: base(moduleSupport)
		{ }

		public override void Initialize()
		{
		    if (IsFeatureEnabled(FeatureName.BatteriesInfo))
			{
				RegisterViewFactory<BatteriesView, BatteriesViewModel>("BatteriesView", "MainRegion");
			}
			else
			{
				RegisterViewFactory<BatteriesOldView, BatteriesViewModel>("BatteriesView", "MainRegion");
			}
		}
	}
}
