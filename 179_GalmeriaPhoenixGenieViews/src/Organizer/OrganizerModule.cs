/*
 * Registers the organizer view factory under the name "OrganizerView" in "ReusablePartRegion",
 * picking the view class by the Genie22_SecondScreenV1 toggle; both views share
 * OrganizerViewModel.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Organizer
{
    [Export(typeof(Application.ApplicationCore.IPhoenixModule), IsSingleton = true)]
    public class OrganizerModule : Module
    {
        [ImportingConstructor]
        public OrganizerModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
            
        }

        public override void Initialize()
        {
 
            if (IsFeatureEnabled(FeatureName.Genie22_SecondScreenV1)) 
            { 
                RegisterViewFactory<OrganizerView, OrganizerViewModel>("OrganizerView", "ReusablePartRegion");
            }
            else
            { 
                // With the toggle off, the older view is registered under the same name, so the
                // "OrganizerView" name resolves whichever way the toggle is set.
                RegisterViewFactory<OrganizerOldView, OrganizerViewModel>("OrganizerView", "ReusablePartRegion");
            }
        }
    }
}
