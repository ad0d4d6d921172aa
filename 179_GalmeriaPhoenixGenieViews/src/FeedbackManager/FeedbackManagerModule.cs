/*
 * Base module for feedback manager screens, with the view model type supplied by the subclass.
 * Initialize registers the measuring condition, then registers one of two views under the same
 * view name and region. The choice depends on the GenieNewFrontEnd feature toggle.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    public abstract class FeedbackManagerModule<TViewModel> : Module
        where TViewModel : FeedbackManagerViewModel
    {
        private readonly Lazy<IIsFeedbackAnalyzerMeasuringCondition> isFeedbackAnalyzerMeasuringCondition;

        protected FeedbackManagerModule(IModuleSupport moduleSupport, Lazy<IIsFeedbackAnalyzerMeasuringCondition> isFeedbackAnalyzerMeasuringCondition)
                : base(moduleSupport)
        {
            this.isFeedbackAnalyzerMeasuringCondition = isFeedbackAnalyzerMeasuringCondition;
        }

        public override void Initialize()
        {
            // Reading Value creates the condition here if it does not exist yet, and it is
            // registered before any view factory.
            this.isFeedbackAnalyzerMeasuringCondition.Value.Register();

            if (this.IsFeatureEnabled(FeatureName.GenieNewFrontEnd))
            {
                this.RegisterViewFactory<FeedbackManagerView, TViewModel>(
                "FeedbackManagerView",
               "MainRegion");
            }
            else
            {
                // Only the old view is given a callback, which sets its view model's left and
                // right graph view names.
                this.RegisterViewFactory<FeedbackManagerOldView, TViewModel>(
                    "FeedbackManagerView",
                    "MainRegion",
                    vm => vm.GraphViewNames = this.BasicGraphViewNames);
            }
        }

        /// <summary>
        /// Returns a new instance on each read, so no view model shares one with another.
        /// </summary>
        private Sideable<string> BasicGraphViewNames
        {
            get
            {
                return new Sideable<string>
                        {
                            Left = "FeedbackManagerGraphLeftView",
                            Right = "FeedbackManagerGraphRightView"
                        };
            }
        }
    }
}
