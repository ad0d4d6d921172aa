/*
 * Registers the usage logging view for the main region when the module initializes, using a
 * feature toggle to pick either the new view or the old one. Both are registered under the same
 * view name and share one view model type.
 */
namespace Galmeria.Phoenix.GenieViews.UsageLogging
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Usage logging module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class UsageLoggingModule : Module
    {
        [ImportingConstructor]
        public UsageLoggingModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // The toggle is read here, during Initialize, and decides which view class is
            // registered.
            if (IsFeatureEnabled(FeatureName.NewGenieUsageLogging))
            {
                RegisterViewFactory<UsageLoggingView, UsageLoggingViewModel>("UsageLoggingView", "MainRegion");
            }
            else
            {
                // The name, region and view model match the new view, so only the visual class
                // differs.
                RegisterViewFactory<UsageLoggingOldView, UsageLoggingViewModel>("UsageLoggingView", "MainRegion");
            }
        }
    }
}
