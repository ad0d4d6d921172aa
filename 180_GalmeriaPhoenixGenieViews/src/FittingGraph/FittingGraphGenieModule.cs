/*
 * Extends FittingGraphModule with this product's graph views. The constructor forwards most
 * dependencies to the base and keeps two factories itself. Initialize first runs the base
 * initialization, then calls RegisterWithMagnify for the left and right sides of each of four
 * graph kinds: standard, feedback manager, tinnitus and frequency lowering. The feedback
 * configuration factory is injected, while the tinnitus and frequency-lowering ones are built here
 * from the base's GraphSelectorManager. Print graph configuration factories are created on request
 * through a stored delegate.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.GenieViews.EnlargedGraph;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FittingGraphGenieModule : FittingGraphModule
    {
        /// <summary>
        /// Injected feedback graph configuration factory, used only for the two
        /// "FeedbackManagerGraph" registrations. It is not passed to the base constructor.
        /// </summary>
        private readonly FeedbackManagerGraphConfigurationFactory feedbackManagerConfigurationFactory;
        /// <summary>
        /// Delegate that builds a PrintGraphConfigurationFactoryGenie from a configuration id and a
        /// program slot. It is used only by CreatePrintGraphConfigurationFactory.
        /// </summary>
        private readonly PrintGraphConfigurationFactoryGenie.Factory printGraphConfigurationFactoryFactory;

        /// <summary>
        /// Of the fifteen parameters, thirteen go to the base constructor in the order listed. The
        /// feedback configuration factory and the print factory delegate are kept in fields
        /// instead.
        /// </summary>
        [ImportingConstructor]
        public FittingGraphGenieModule(IModuleSupport moduleSupport,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProgramManager> programManager,
            Lazy<IGraphSelectorManager> graphSelectorManager,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IEnlargedGraph> enlargedGraph,
            FeedbackManagerGraphConfigurationFactory feedbackManagerConfigurationFactory, 
            AcousticsGraphConfigurationFactory acousticsGraphConfigurationFactory,
            TechnicalSettingGraphHeaderProvider.Factory technicalSettingGraphHeaderProviderFactory,
            ActiveProgramNameGraphHeaderProvider.Factory activeProgramNameGraphHeaderProviderFactory,
            PrintGraphConfigurationFactoryGenie.Factory printGraphConfigurationFactoryFactory,
            HasVerifitPrintReportStrategy.Factory hasVerifitPrintReportStrategyFactory,
            HasAutoFitPrintReportStrategy.Factory hasAutoFitPrintReportStrategyFactory)
        : base(moduleSupport, 
            provideFittingSession, 
            selectionSupport, 
            preferenceManager, 
            programManager, 
            graphSelectorManager, 
            autoFitManager, 
            enlargedGraph, 
            acousticsGraphConfigurationFactory, 
            technicalSettingGraphHeaderProviderFactory, 
            activeProgramNameGraphHeaderProviderFactory, 
            hasVerifitPrintReportStrategyFactory,
hasAutoFitPrintReportStrategyFactory)
        {
            this.feedbackManagerConfigurationFactory = feedbackManagerConfigurationFactory;
            this.printGraphConfigurationFactoryFactory = printGraphConfigurationFactoryFactory;
        }

        public override void Initialize()
        {
            // Base initialization runs before any of this module's registrations.
            base.Initialize();
            // The standard graph passes the string "FittingGraph" where the other three kinds pass
            // a configuration factory. The final argument is true for the standard, feedback and
            // frequency-lowering graphs, and false only for the tinnitus graph.
            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Left, "Standard", "FittingGraph", true);
            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Right, "Standard", "FittingGraph", true);

            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Left, "FeedbackManagerGraph", this.feedbackManagerConfigurationFactory, true);
            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Right, "FeedbackManagerGraph", this.feedbackManagerConfigurationFactory, true);

            // A new factory is constructed on each Initialize call and shared by the left and
            // right registrations. It is given the string "Tinnitus", much as the feedback factory
            // passes "Feedback" to its base.
            TinnitusGraphConfigurationFactory tinnitusGraphConfigurationFactory = new TinnitusGraphConfigurationFactory(this.GraphSelectorManager, "Tinnitus");
            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Left, "TinnitusGraph", tinnitusGraphConfigurationFactory, false);
            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Right, "TinnitusGraph", tinnitusGraphConfigurationFactory, false);

            // Built the same way as the tinnitus factory, with the string "FrequencyLowering", and
            // shared by both sides.
            FrequencyLoweringGraphConfigurationFactory frequencyLoweringGraphConfigurationFactory = new FrequencyLoweringGraphConfigurationFactory(this.GraphSelectorManager, "FrequencyLowering");
            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Left, "FrequencyLoweringGraph", frequencyLoweringGraphConfigurationFactory, true);
            this.RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Right, "FrequencyLoweringGraph", frequencyLoweringGraphConfigurationFactory, true);
        }

        /// <summary>
        /// Each call invokes the stored delegate with the given configuration id and program slot,
        /// and returns the resulting PrintGraphConfigurationFactoryGenie typed as
        /// IGraphConfigurationFactory.
        /// </summary>
        protected override IGraphConfigurationFactory CreatePrintGraphConfigurationFactory(string configurationId, ProgramSlot programSlot)
        {
            return this.printGraphConfigurationFactoryFactory(configurationId, programSlot);
        }
    }
}
