/*
 * Registers three speech activity views in the main region when the module initializes: a tabs
 * view, a per-environment view and a total view. The ExtendedNoticeFormat feature toggle decides
 * only which view classes are used, the newer ones or the Old ones. The view names and view model
 * types are the same in both branches. Each registration's callback passes the view model its own
 * view name through ConfigureUsageLoggingViewName.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.SpeechActivityLogging
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DataLoggingSpeechActivityModule : Module
    {
        [ImportingConstructor]
        public DataLoggingSpeechActivityModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The toggle is read once here, and its result holds for all three registrations
            // below.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.ExtendedNoticeFormat))
            {
                // This name is also one of the tab names the data logging screen loads. That
                // screen drops it when speech activity is not an available tool.
                var dataLoggingSpeechActivityViewName = "DataLoggingSpeechActivityTabsView";
                RegisterViewFactory<DataLogging.DataLoggingSpeechActivityTabsView, DataLoggingSpeechActivityTabsViewModel>(dataLoggingSpeechActivityViewName, "MainRegion", vm =>
                {
                    vm.ConfigureUsageLoggingViewName(dataLoggingSpeechActivityViewName);
                });

                var dataLoggingSpeechActivityPerEnvironmentViewName = "DataLoggingSpeechActivityPerEnvironmentView";
                // The per-environment and total registrations share one view class but differ in
                // view model and name.
                RegisterViewFactory<DataLoggingSpeechActivityView, DataLoggingSpeechActivityPerEnvironmentViewModel>(dataLoggingSpeechActivityPerEnvironmentViewName, "MainRegion", vm =>
                {
                    vm.ConfigureUsageLoggingViewName(dataLoggingSpeechActivityPerEnvironmentViewName);
                });

                var dataLoggingSpeechActivityTotalEnvironmentView = "DataLoggingSpeechActivityTotalEnvironmentView";
                RegisterViewFactory<DataLoggingSpeechActivityView, DataLoggingSpeechActivityTotalViewModel>(dataLoggingSpeechActivityTotalEnvironmentView, "MainRegion", vm =>
                {
                    vm.ConfigureUsageLoggingViewName(dataLoggingSpeechActivityTotalEnvironmentView);
                });
            }
            else
            {
                // Same names and view models as the branch above, only with the Old view classes.
                var dataLoggingSpeechActivityViewName = "DataLoggingSpeechActivityTabsView";
                RegisterViewFactory<DataLogging.DataLoggingSpeechActivityTabsOldView, DataLoggingSpeechActivityTabsViewModel>(dataLoggingSpeechActivityViewName, "MainRegion", vm =>
                {
                    vm.ConfigureUsageLoggingViewName(dataLoggingSpeechActivityViewName);
                });

                var dataLoggingSpeechActivityPerEnvironmentViewName = "DataLoggingSpeechActivityPerEnvironmentView";
                RegisterViewFactory<DataLoggingSpeechActivityOldView, DataLoggingSpeechActivityPerEnvironmentViewModel>(dataLoggingSpeechActivityPerEnvironmentViewName, "MainRegion", vm =>
                {
                    vm.ConfigureUsageLoggingViewName(dataLoggingSpeechActivityPerEnvironmentViewName);
                });

                var dataLoggingSpeechActivityTotalEnvironmentView = "DataLoggingSpeechActivityTotalEnvironmentView";
                RegisterViewFactory<DataLoggingSpeechActivityOldView, DataLoggingSpeechActivityTotalViewModel>(dataLoggingSpeechActivityTotalEnvironmentView, "MainRegion", vm =>
                {
                    vm.ConfigureUsageLoggingViewName(dataLoggingSpeechActivityTotalEnvironmentView);
                });
            }
        }
    }
}
