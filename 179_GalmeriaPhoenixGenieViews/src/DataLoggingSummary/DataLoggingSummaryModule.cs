/*
 * Registers the data logging summary view for the main region when the module initializes. A
 * feature toggle chooses between two view classes, but the view model type and the view name stay
 * the same, so code that refers to the view by name works in either state.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSummary
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DataLoggingSummaryModule : Module
    {
        [ImportingConstructor]
        public DataLoggingSummaryModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                RegisterViewFactory<DataLoggingSummaryView, DataLoggingSummaryViewModel>("DataLoggingSummaryView", "MainRegion");
            }
            else
            {
                RegisterViewFactory<DataLoggingSummaryOldView, DataLoggingSummaryViewModel>("DataLoggingSummaryView", "MainRegion");
            }
        }
    }
}
