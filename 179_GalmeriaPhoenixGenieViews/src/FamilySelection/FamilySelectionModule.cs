/*
 * Registers the family selection view and its view model under the name FamilySelectionView for
 * the MainRegion. A feature toggle chooses between the current and the old view class, while the
 * view model stays the same.
 */
namespace Galmeria.Phoenix.GenieViews.FamilySelection
{
    using Composition;
    using Configuration.FeatureToggles;
    using CommonUI;
    using Application.ApplicationCore;

    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class FamilySelectionModule : Module
    {
        #region constructor
        [ImportingConstructor]
        public FamilySelectionModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }
        #endregion

        #region IPhoenixModule
        public override void Initialize()
        {
            // The toggle is checked once at initialization, so both branches register under the
            // same name and region and only the view type differs.
            if (this.IsFeatureEnabled(FeatureName.FittingAssGeniePresentationImprovements))
            {
                this.RegisterViewFactory<FamilySelectionView, FamilySelectionViewModel>("FamilySelectionView", "MainRegion");
            }
            else
            {
                this.RegisterViewFactory<FamilySelectionOldView, FamilySelectionViewModel>("FamilySelectionView", "MainRegion");
            }
        }
        #endregion
    }
}
