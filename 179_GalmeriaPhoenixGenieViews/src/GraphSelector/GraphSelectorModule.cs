/*
 * Registers graph selector view factories in "ReusablePartRegion", picking the view type once per
 * Initialize call from a feature toggle: GraphSelectorView when FineTuningAssistant is enabled,
 * GraphSelectorOldView otherwise. Each registration binds a view name to a view type, a view model
 * type and a configure step that sets the model's ConfigurationId, plus MuteTinnitusAvailable for
 * one name. Both branches register the same eleven names with the same view models and
 * configurations, so only one branch runs and no name is registered twice here. Two names and
 * their configuration ids come from AutoFitGraphSelectorName rather than literal strings.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.GraphSelector
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class GraphSelectorModule : Module
    {
        /// <summary>
        /// The module support object goes straight to the base Module; this class holds no fields,
        /// so all of its behavior is in Initialize.
        /// </summary>
        [ImportingConstructor]
        public GraphSelectorModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <summary>
        /// Makes every registration in one pass; the toggle is read once at the start, so a later
        /// change to it does not swap views already registered by this call.
        /// </summary>
        public override void Initialize()
        {
            // Only the view type depends on the toggle; names, view models and configure steps are
            // identical in both branches.
            if (IsFeatureEnabled(FeatureName.FineTuningAssistant))
            {
                // The configure lambdas here are static, so they cannot capture locals, and each
                // sets a fixed ConfigurationId string.
                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "GraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Standard"; }
                );

                // Same "Standard" configuration as the entry above but under a different name;
                // only this name turns on MuteTinnitusAvailable, and every other registration
                // leaves it at the view model's own value.
                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "GraphSelectorWithMuteTinnitusView",
                regionId: "ReusablePartRegion",
                configure: static viewModel =>
                {
                    viewModel.ConfigurationId = "Standard";
                    viewModel.MuteTinnitusAvailable = true;
                }
                );

                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "REMGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "REM"; }
                );

                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "AcousticsGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Acoustics"; }
                );

                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "TechnicalMeasurementsGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "TechnicalMeasurements"; }
                );

                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "FeedbackGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Feedback"; }
                );

                // AutoFitGraphSelectorName supplies both the view name and the configuration id
                // for the InsertionGain procedure; this lambda is not static because it captures
                // the local, and it reads ConfigurationId each time configure runs.
                var insertionGainGraphSelector = new AutoFitGraphSelectorName(RemProcedure.InsertionGain);
                RegisterViewFactory<GraphSelectorView, AutoFitGraphSelectorViewModel>(
                viewName: insertionGainGraphSelector.View,
                regionId: "ReusablePartRegion",
                configure: viewModel => { viewModel.ConfigurationId = insertionGainGraphSelector.ConfigurationId; }
                );

                // A separate local keeps each AutoFit lambda bound to its own procedure's name
                // object, so the SpeechMapping view never picks up the InsertionGain
                // configuration.
                var speechmappingGraphSelector = new AutoFitGraphSelectorName(RemProcedure.SpeechMapping);
                RegisterViewFactory<GraphSelectorView, AutoFitGraphSelectorViewModel>(
                viewName: speechmappingGraphSelector.View,
                regionId: "ReusablePartRegion",
                configure: viewModel => { viewModel.ConfigurationId = speechmappingGraphSelector.ConfigurationId; }
                );

                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "TinnitusGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Tinnitus"; }
                );

                RegisterViewFactory<GraphSelectorView, GraphSelectorViewModel>(
                viewName: "FrequencyLoweringGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "FrequencyLowering"; }
                );

                // Clfs is the only entry using ClfsGraphSelectorViewModel; its configure step
                // still sets ConfigurationId, so that property must exist on this model type as
                // well.
                RegisterViewFactory<GraphSelectorView, ClfsGraphSelectorViewModel>(
                viewName: "ClfsGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Clfs"; }
                );
            }
            else
            {
                // Mirrors the enabled branch entry for entry with GraphSelectorOldView; a name
                // added or changed in one branch needs the same change here, or that view exists
                // only under one toggle state.
                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "GraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Standard"; }
                );

                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "GraphSelectorWithMuteTinnitusView",
                regionId: "ReusablePartRegion",
                configure: static viewModel =>
                {
                    viewModel.ConfigurationId = "Standard";
                    viewModel.MuteTinnitusAvailable = true;
                }
                );

                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "REMGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "REM"; }
                );

                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "AcousticsGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Acoustics"; }
                );

                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "TechnicalMeasurementsGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "TechnicalMeasurements"; }
                );

                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "FeedbackGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Feedback"; }
                );

                // These locals reuse the names from the other branch, which C# allows because each
                // lives in its own block.
                var insertionGainGraphSelector = new AutoFitGraphSelectorName(RemProcedure.InsertionGain);
                RegisterViewFactory<GraphSelectorOldView, AutoFitGraphSelectorViewModel>(
                viewName: insertionGainGraphSelector.View,
                regionId: "ReusablePartRegion",
                configure: viewModel => { viewModel.ConfigurationId = insertionGainGraphSelector.ConfigurationId; }
                );

                var speechmappingGraphSelector = new AutoFitGraphSelectorName(RemProcedure.SpeechMapping);
                RegisterViewFactory<GraphSelectorOldView, AutoFitGraphSelectorViewModel>(
                viewName: speechmappingGraphSelector.View,
                regionId: "ReusablePartRegion",
                configure: viewModel => { viewModel.ConfigurationId = speechmappingGraphSelector.ConfigurationId; }
                );

                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "TinnitusGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Tinnitus"; }
                );

                RegisterViewFactory<GraphSelectorOldView, GraphSelectorViewModel>(
                viewName: "FrequencyLoweringGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "FrequencyLowering"; }
                );

                // Final entry, matching the Clfs registration of the enabled branch with the older
                // view type.
                RegisterViewFactory<GraphSelectorOldView, ClfsGraphSelectorViewModel>(
                viewName: "ClfsGraphSelectorView",
                regionId: "ReusablePartRegion",
                configure: static viewModel => { viewModel.ConfigurationId = "Clfs"; }
                );
            }
        }
    }
}
