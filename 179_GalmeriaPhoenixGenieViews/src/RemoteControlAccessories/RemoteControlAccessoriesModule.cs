/*
 * Registers the remote control accessories screen in the main region and picks between two views
 * when the module initializes. Both choices share one view model and one registered name.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.RemoteControlAccessories
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteControlAccessoriesModule : Module
    {
        [ImportingConstructorAttribute]
        public RemoteControlAccessoriesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The feature toggle is read only once, here. Because both branches register the same
            // name, anything navigating to "RemoteControlAccessoriesView" gets whichever view was
            // chosen.
            if (IsFeatureEnabled(FeatureName.PhoneCaseAccessorieReport))
            {
                RegisterViewFactory<RemoteControlAccessoriesView, RemoteControlAccessoriesViewModel>("RemoteControlAccessoriesView", Region.MainRegion);
            }
            else
            {
                RegisterViewFactory<RemoteControlAccessoriesOldView, RemoteControlAccessoriesViewModel>("RemoteControlAccessoriesView", Region.MainRegion);
            }
        }
    }
}
