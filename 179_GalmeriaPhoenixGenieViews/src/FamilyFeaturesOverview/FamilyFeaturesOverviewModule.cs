/*
 * Registers the family features overview view and its view model under the name
 * FamilyFeaturesOverview for the ReusablePartRegion. Which view class is used depends on a feature
 * toggle checked once, when the module initializes. Both branches share the same view model, name
 * and region.
 */
namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    using Composition;
    using Application.ApplicationCore;
    using Configuration.FeatureToggles;
    using CommonUI;

    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class FamilyFeaturesOverviewModule : Module
    {
        [ImportingConstructor]
        public FamilyFeaturesOverviewModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }
        public override void Initialize()
        {
            // The toggle is read only here, so changing it later does not swap the registered view
            // until the module initializes again.
            if (this.IsFeatureEnabled(FeatureName.FittingAssGeniePresentationImprovements))
            {
                this.RegisterViewFactory<FamilyFeaturesOverviewView, FamilyFeaturesOverviewViewModel>("FamilyFeaturesOverview", "ReusablePartRegion");
            }
            else
            {
                this.RegisterViewFactory<FamilyFeaturesOverviewOldView, FamilyFeaturesOverviewViewModel>("FamilyFeaturesOverview", "ReusablePartRegion");
            }
        }
    }
}
