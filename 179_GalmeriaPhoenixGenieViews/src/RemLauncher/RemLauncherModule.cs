// using Galmeria.Phoenix.ApplicationService.LoggingServiceInterface;
using Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.BusinessLogic.ProgramManagerInterface;
// using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManagerInterface;
// using Galmeria.Phoenix.BusinessLogic.SessionManagerInterface;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.RemLauncher
{
    /// <summary>
    /// Exported under the IPhoenixModule contract with IsSingleton set.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class RemLauncherModule : Module
    {
        /// <summary>
        /// The injected module support is passed unchanged to the Module base class.
        /// </summary>
        [ImportingConstructor]
        public RemLauncherModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Registers one view factory and picks the view class from a feature toggle; the view
        /// model is RemLauncherViewModel either way.
        /// </summary>
        public override void Initialize()
        {
            // The name and region are the same in both branches, so only the view class changes
            // with the toggle.
            if (IsFeatureEnabled(FeatureName.NewRemUiGneDrop1))
            {
                RegisterViewFactory<RemLauncherView, RemLauncherViewModel>("RemLauncherView", "ReusablePartRegion");
            }
            else
            {
                RegisterViewFactory<RemLauncherOldView, RemLauncherViewModel>("RemLauncherView", "ReusablePartRegion");
            }
        }
    }
}
