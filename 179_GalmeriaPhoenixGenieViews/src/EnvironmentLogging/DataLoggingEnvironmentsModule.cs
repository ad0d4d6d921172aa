/*
 * Registers the environments data-logging screen in the main region under one fixed view name. It
 * picks the newer or the older view class by the feature toggle, and both share one view model,
 * which receives the view name for usage logging when it is created.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.EnvironmentLogging
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DataLoggingEnvironmentsModule : Module
    {
        [ImportingConstructor]
        public DataLoggingEnvironmentsModule(IModuleSupport moduleSupport) : base(moduleSupport) { }

        public override void Initialize()
        {
            var viewName = "DataLoggingEnvironmentsView";

            // Only the view type differs between the branches: name, region and view-model setup
            // are identical, so callers resolve the same name either way.
            if (IsFeatureEnabled(FeatureName.GenieNativeForEveryone))
            {
                RegisterViewFactory<DataLoggingEnvironmentsView, DataLoggingEnvironmentsViewModel>(viewName, "MainRegion",
                    vm => vm.ConfigureUsageLoggingViewName(viewName));
            }
            else
            {
                RegisterViewFactory<DataLoggingEnvironmentsOldView, DataLoggingEnvironmentsViewModel>(viewName, "MainRegion",
                    vm => vm.ConfigureUsageLoggingViewName(viewName));
            }
        }
    }
}
