/*
 * Registers a single shared module that adds one detect-button view factory to ReusablePartRegion.
 * The UIFW feature toggle decides which view and view model pair is registered.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectButton
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DetectButtonModule : CommonUI.Module
    {
        [ImportingConstructor]
        public DetectButtonModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {

            // Both branches use the same region and a null initializer but different factory keys.
            // The view is registered as DetectConnectButtonView when the toggle is on and as
            // DetectButtonFamilySelectionView when it is off.
            if(IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.UIFW))
            {
                RegisterViewFactory<DetectConnectButtonView, DetectConnectButtonViewModel>("DetectConnectButtonView", "ReusablePartRegion", null);
            }
            else
            {
                RegisterViewFactory<DetectButtonFamilySelectionView, DetectButtonViewModelOld>("DetectButtonFamilySelectionView", "ReusablePartRegion", null);

            }

            
        }
    }
}
