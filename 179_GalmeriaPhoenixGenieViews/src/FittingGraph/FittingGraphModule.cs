/*
 * Registers view factories for fitting graphs in "ReusablePartRegion", once per StrictSide, and
 * records the magnifiable ones with the enlarged-graph service. Initialize drives everything by
 * calling the Register* helpers. Each helper builds a GraphName or AutoFitGraphName and picks
 * FittingGraphView or FittingGraphViewOld from the RefreshThemeFreedom feature flag. It then
 * passes a lambda that fills the view model's side, configuration factory, aspect ratio provider,
 * header, style and print settings. The constructor only stores the injected Lazy services and
 * factories; the lambdas read them later, when they run. Derived classes supply the per-program
 * print configuration through CreatePrintGraphConfigurationFactory and can reuse the protected
 * Register overloads for their own graphs.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.GenieViews.EnlargedGraph;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Derived modules must implement CreatePrintGraphConfigurationFactory, which the base
    /// Initialize calls through RegisterPrintGraph once per listed program slot and side.
    /// </summary>
    public abstract class FittingGraphModule : Module
    {
        /// <summary>
        /// Kept lazy because SessionId is only read inside view-model lambdas (header, technical
        /// measurements and transfer target graphs), so the session is resolved when a view model
        /// is configured, not when the module is built.
        /// </summary>
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IAutoFitManager> autoFitManager;
        /// <summary>
        /// Unlike most Lazy fields here, Value is read directly during Initialize, so this service
        /// is resolved at registration time. Each magnifiable graph is registered with it using the
        /// same side and graph id as its views.
        /// </summary>
        private readonly Lazy<IEnlargedGraph> enlargedGraph;
        /// <summary>
        /// Passed unchanged as the configuration factory of both Acoustics graphs; it is the only
        /// configuration factory injected rather than built in this class.
        /// </summary>
        private readonly AcousticsGraphConfigurationFactory acousticsGraphConfigurationFactory;
        private readonly TechnicalSettingGraphHeaderProvider.Factory technicalSettingGraphHeaderProviderFactory;
        private readonly ActiveProgramNameGraphHeaderProvider.Factory activeProgramNameGraphHeaderProviderFactory;
        /// <summary>
        /// Not a constructor parameter: it is copied from moduleSupport.EventAggregator. It feeds
        /// the aspect ratio providers and the Verifit and AutoFit header providers.
        /// </summary>
        private readonly Lazy<IEventAggregator> eventAggregator;
        /// <summary>
        /// Invoked inside the Clfs print lambdas, so each print view model receives its own
        /// strategy instance.
        /// </summary>
        private readonly HasVerifitPrintReportStrategy.Factory hasVerifitPrintReportStrategyFactory;
        /// <summary>
        /// Invoked with the RemProcedure of each AutoFit print graph, so each print view model gets
        /// a strategy for its own procedure.
        /// </summary>
        private HasAutoFitPrintReportStrategy.Factory hasAutoFitPrintReportStrategyFactory;

        /// <summary>
        /// Shared by every configuration factory this class builds; it is protected so derived
        /// classes can build their own factories against the same manager.
        /// </summary>
        protected Lazy<IGraphSelectorManager> GraphSelectorManager { get; }

        protected FittingGraphModule(IModuleSupport moduleSupport,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ISelectionSupport> selectionSupport, Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProgramManager> programManager, Lazy<IGraphSelectorManager> graphSelectorManager,
            Lazy<IAutoFitManager> autoFitManager, Lazy<IEnlargedGraph> enlargedGraph,
            AcousticsGraphConfigurationFactory acousticsGraphConfigurationFactory,
            TechnicalSettingGraphHeaderProvider.Factory technicalSettingGraphHeaderProviderFactory,
            ActiveProgramNameGraphHeaderProvider.Factory activeProgramNameGraphHeaderProviderFactory,
            HasVerifitPrintReportStrategy.Factory hasVerifitPrintReportStrategyFactory,
            HasAutoFitPrintReportStrategy.Factory hasAutoFitPrintReportStrategyFactory)
            : base(moduleSupport)
        {
            this.provideFittingSession = provideFittingSession;
            this.selectionSupport = selectionSupport;
            this.preferenceManager = preferenceManager;
            this.programManager = programManager;
            this.autoFitManager = autoFitManager;
            this.enlargedGraph = enlargedGraph;
            this.GraphSelectorManager = graphSelectorManager;
            this.acousticsGraphConfigurationFactory = acousticsGraphConfigurationFactory;
            this.technicalSettingGraphHeaderProviderFactory = technicalSettingGraphHeaderProviderFactory;
            this.activeProgramNameGraphHeaderProviderFactory = activeProgramNameGraphHeaderProviderFactory;
            this.hasVerifitPrintReportStrategyFactory = hasVerifitPrintReportStrategyFactory;
            this.hasAutoFitPrintReportStrategyFactory = hasAutoFitPrintReportStrategyFactory;
            // The event aggregator comes from the module support rather than from a separate
            // injected Lazy, so it shares that object's lifetime.
            this.eventAggregator = moduleSupport.EventAggregator;
        }

        /// <summary>
        /// The order matters only for registration: every call runs while the flag is read, so the
        /// theme active at this moment decides the view types of all graphs. Counting the calls
        /// below, 14 graphs (Acoustics, Clfs and AutoFit, per side) are registered for magnify.
        /// </summary>
        public override void Initialize()
        {
            // Uses the overload taking an IGraphConfigurationFactory, so no
            // DefaultGraphConfigurationFactory is built, and reserve gain is requested for both
            // sides.
            RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Left, "AcousticsGraph", this.acousticsGraphConfigurationFactory, true);
            RegisterWithMagnify<FittingGraphViewModel>(StrictSide.Right, "AcousticsGraph", this.acousticsGraphConfigurationFactory, true);

            // Technical measurements, print and transfer-settings graphs go through helpers that
            // never register with the enlarged-graph service, so they have no magnify entry.
            RegisterTechnicalMeasurementsGraph(StrictSide.Left);
            RegisterTechnicalMeasurementsGraph(StrictSide.Right);

            // Each call registers four program-slot graphs, so these two calls create eight print
            // views. Each gets its own factory from
            // CreatePrintGraphConfigurationFactory("Standard", slot).
            RegisterPrintGraph(StrictSide.Left, "Standard", "PrintGraphs");
            RegisterPrintGraph(StrictSide.Right, "Standard", "PrintGraphs");
            // Source graphs pass an owner, so their view models are switched to the
            // transfer-source session. Target graphs below pass null and instead bind to the
            // current fitting session id and set IsTargetGraph.
            RegisterTranferSettingsGraph(StrictSide.Left, "TransferSettingsSourceGraph", TemporarySessionOwner.CommonOwners.TransferSettingsSource);
            RegisterTranferSettingsGraph(StrictSide.Right, "TransferSettingsSourceGraph", TemporarySessionOwner.CommonOwners.TransferSettingsSource);
            RegisterTranferSettingsGraph(StrictSide.Left, "TransferSettingsTargetGraph");
            RegisterTranferSettingsGraph(StrictSide.Right, "TransferSettingsTargetGraph");
            RegisterClfsGraphsWithMagnify(StrictSide.Left);
            RegisterClfsGraphsWithMagnify(StrictSide.Right);
            // Phases 1 and 2 pass no RemProcedure, so their configuration id stays null. Phase 3
            // is registered for two procedures and phase 4 for one, giving five steps times two
            // sides, ten magnifiable AutoFit graphs.
            RegisterAutoFitGraphs(AutoFitStep.AutoFitLearningPhase1Request);
            RegisterAutoFitGraphs(AutoFitStep.AutoFitLearningPhase2Request);
            RegisterAutoFitGraphs(AutoFitStep.AutoFitLearningPhase3Request, RemProcedure.RealEarAided);
            RegisterAutoFitGraphs(AutoFitStep.AutoFitLearningPhase3Request, RemProcedure.RealEarAidedNoSound);
            RegisterAutoFitGraphs(AutoFitStep.AutoFitLearningPhase4Request, RemProcedure.RealEarAided);

            // Print variants exist only for these six step, side and procedure combinations;
            // phases 1 and 4 get none, and no print graph is registered for magnify.
            RegisterAutoFitPrintGraph(AutoFitStep.AutoFitLearningPhase2Request, StrictSide.Left, RemProcedure.RealEarAided);
            RegisterAutoFitPrintGraph(AutoFitStep.AutoFitLearningPhase2Request, StrictSide.Right, RemProcedure.RealEarAided);
            RegisterAutoFitPrintGraph(AutoFitStep.AutoFitLearningPhase3Request, StrictSide.Left, RemProcedure.RealEarAided);
            RegisterAutoFitPrintGraph(AutoFitStep.AutoFitLearningPhase3Request, StrictSide.Right, RemProcedure.RealEarAided);
            RegisterAutoFitPrintGraph(AutoFitStep.AutoFitLearningPhase3Request, StrictSide.Left, RemProcedure.RealEarAidedNoSound);
            RegisterAutoFitPrintGraph(AutoFitStep.AutoFitLearningPhase3Request, StrictSide.Right, RemProcedure.RealEarAidedNoSound);

            // The dual view exists only when the flag is on; the flag-off branch registers nothing
            // in its place.
            if (IsFeatureEnabled(FeatureName.RefreshThemeFreedom))
            {
                // Dual fitting graph
                RegisterViewFactory<DualFittingGraphsView, DualFittingGraphsViewModel>("DualFittingGraphsView", "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.ShowHeader = true;
                        // The header factory is called inside the lambda, so each dual view model
                        // gets its own header provider.
                        viewModel.HeaderProvider = this.activeProgramNameGraphHeaderProviderFactory();
                    });
            }
        }

        /// <summary>
        /// Builds one configuration factory and one VerifitGraphHeaderProvider per side and shares
        /// them between the lambdas of this side. Print uses its own ClfsPrintConfigurationFactory,
        /// and aspect ratio providers are created anew per view model. Magnify registration runs
        /// after either branch.
        /// </summary>
        private void RegisterClfsGraphsWithMagnify(StrictSide side)
        {
            var configurationFactory = new ClfsConfigurationFactory(this.preferenceManager, this.GraphSelectorManager);

            GraphName graphName = new GraphName("ClfsGraph", side);
            // This single instance is captured by the docked view and the header view lambdas, so
            // both show the same provider state for this side.
            var headerProvider = new VerifitGraphHeaderProvider(this.eventAggregator, this.programManager, this.selectionSupport, this.preferenceManager);

            // The flag value at registration time chooses between the FittingGraphView and
            // FittingGraphViewOld factories for all Clfs graphs of this side.
            if (IsFeatureEnabled(FeatureName.RefreshThemeFreedom))
            {
                // Docked view: header on, preference-aware aspect ratio, and the Clfs style id
                // that the floating and print views also use.
                RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.HeaderProvider = headerProvider;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new PreferenceAwareAspectRatioProvider(this.preferenceManager, this.eventAggregator);
                        viewModel.GraphName = graphName;
                        viewModel.ShowHeader = true;
                        viewModel.GraphStyleId = "AudiologicalGraph.Clfs";
                    });
                // Floating variant: same configuration factory and GraphName as the docked view,
                // but no header and with UnifyHorizontalMargins set.
                RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(graphName.FloatingGraphView, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new PreferenceAwareAspectRatioProvider(this.preferenceManager, this.eventAggregator);
                        viewModel.GraphName = graphName;
                        viewModel.UnifyHorizontalMargins = true;
                        viewModel.ShowHeader = false;
                        viewModel.GraphStyleId = "AudiologicalGraph.Clfs";
                    });

                var printConfigurationFactory = new ClfsPrintConfigurationFactory(this.preferenceManager, this.GraphSelectorManager);
                var printGraph = new GraphName("ClfsPrintGraph", side);
                // The print graph uses a fixed aspect ratio and IsForPrinting, and its data
                // strategy comes from the Verifit factory on each view-model creation.
                RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(printGraph.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.GraphConfigurationFactory = printConfigurationFactory;
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                        viewModel.GraphName = printGraph;
                        viewModel.IsForPrinting = true;
                        viewModel.ShowHeader = false;
                        viewModel.GraphStyleId = "AudiologicalGraph.Clfs";
                        viewModel.CanGetGraphDataStrategy = this.hasVerifitPrintReportStrategyFactory();
                    });

                // A standalone header view exists only in this branch. ExplicitSessionId is read
                // from the Lazy session when the lambda runs, so the session must be available by
                // the time the header view model is configured.
                RegisterViewFactory<FittingGraphHeaderView, FittingGraphHeaderViewModel>(graphName.HeaderView, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.ExplicitSessionId = this.provideFittingSession.Value.SessionId;
                        viewModel.HeaderProvider = headerProvider;
                    });
            }
            else
            {
                // Flag-off branch: every Clfs view uses the fixed NO_MINIMIZED_TOOLBOX ratio and
                // no standalone header view is registered, so the header shows inside the docked
                // graph.
                RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.HeaderProvider = headerProvider;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                        viewModel.GraphName = graphName;
                        viewModel.ShowHeader = true;
                        viewModel.GraphStyleId = "AudiologicalGraph.Clfs";
                    });
                RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(graphName.FloatingGraphView, "ReusablePartRegion",
                                viewModel =>
                                {
                                    viewModel.Side = side;
                                    viewModel.GraphConfigurationFactory = configurationFactory;
                                    viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                                    viewModel.GraphName = graphName;
                                    viewModel.UnifyHorizontalMargins = true;
                                    viewModel.ShowHeader = false;
                                    viewModel.GraphStyleId = "AudiologicalGraph.Clfs";
                                });

                var printConfigurationFactory = new ClfsPrintConfigurationFactory(this.preferenceManager, this.GraphSelectorManager);
                var printGraph = new GraphName("ClfsPrintGraph", side);
                RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(printGraph.View, "ReusablePartRegion",
                                viewModel =>
                                {
                                    viewModel.Side = side;
                                    viewModel.GraphConfigurationFactory = printConfigurationFactory;
                                    viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                                    viewModel.GraphName = printGraph;
                                    viewModel.IsForPrinting = true;
                                    viewModel.ShowHeader = false;
                                    viewModel.GraphStyleId = "AudiologicalGraph.Clfs";
                                    viewModel.CanGetGraphDataStrategy = this.hasVerifitPrintReportStrategyFactory();
                                });
            }
            
            // Placed after the branch so magnify works under both themes. The name is rebuilt from
            // the same id and side used for graphName above.
            this.enlargedGraph.Value.Register(side, new GraphName("ClfsGraph", side));
        }
        /// <summary>
        /// Wraps configurationId in a DefaultGraphConfigurationFactory and delegates to the factory
        /// overload. For example, Register&lt;T&gt;(Left, "X", "Y", false) registers graph "Y" for
        /// the left side, configured by id "X", without reserve gain.
        /// </summary>
        protected void Register<T>(StrictSide side, string configurationId, string graphId, bool showReserveGain) where T : FittingGraphViewModel
        {
            this.Register<T>(side, graphId, new DefaultGraphConfigurationFactory(this.GraphSelectorManager, configurationId), showReserveGain);
        }

        /// <summary>
        /// Argument order here is configurationId then graphId, while the factory overload takes
        /// graphId first. Swapping the two strings would register under the wrong graph name.
        /// </summary>
        protected void RegisterWithMagnify<T>(StrictSide side, string configurationId, string graphId, bool showReserveGain) where T : FittingGraphViewModel
        {
            this.Register<T>(side, configurationId, graphId, showReserveGain);
            this.enlargedGraph.Value.Register(side, new GraphName(graphId, side));
        }

        /// <summary>
        /// Core registration for a generic graph: a docked view with an active-program-name header
        /// and a headerless floating view. Both share configurationFactory and graphName, so they
        /// display the same configuration.
        /// </summary>
        protected void Register<T>(StrictSide side, string graphId, IGraphConfigurationFactory configurationFactory, bool showReserveGain) where T : FittingGraphViewModel
        {
            GraphName graphName = new GraphName(graphId, side);

            if (IsFeatureEnabled(FeatureName.RefreshThemeFreedom))
            {
                // T lets derived modules register their own view-model type while keeping the
                // shared property setup below.
                RegisterViewFactory<FittingGraphView, T>(graphName.View, "ReusablePartRegion",
                              viewModel =>
                              {
                                  viewModel.Side = side;
                                  viewModel.GraphConfigurationFactory = configurationFactory;
                                  viewModel.ShowHeader = true;
                                  // The factory runs inside the lambda, so every docked view model
                                  // gets a separate header provider.
                                  viewModel.HeaderProvider = this.activeProgramNameGraphHeaderProviderFactory();
                                  viewModel.AspectRatioProvider = new PreferenceAwareAspectRatioProvider(this.preferenceManager, this.eventAggregator);
                                  viewModel.GraphName = graphName;
                                  // ShowReserveGain is set only in this branch; the
                                  // FittingGraphViewOld registrations below do not assign it.
                                  viewModel.ShowReserveGain = showReserveGain;
                              });

                RegisterViewFactory<FittingGraphView, T>(graphName.FloatingGraphView, "ReusablePartRegion",
                                viewModel =>
                                {
                                    viewModel.Side = side;
                                    viewModel.UnifyHorizontalMargins = true;
                                    viewModel.GraphConfigurationFactory = configurationFactory;
                                    viewModel.AspectRatioProvider = new PreferenceAwareAspectRatioProvider(this.preferenceManager, this.eventAggregator);
                                    viewModel.ShowHeader = false;
                                    viewModel.GraphName = graphName;
                                    viewModel.ShowReserveGain = showReserveGain;
                                });
            }
            else
            {
                // With the flag off, the docked view uses a fixed NO_MINIMIZED_TOOLBOX ratio
                // instead of a preference-aware one.
                RegisterViewFactory<FittingGraphViewOld, T>(graphName.View, "ReusablePartRegion",
                              viewModel =>
                              {
                                  viewModel.Side = side;
                                  viewModel.GraphConfigurationFactory = configurationFactory;
                                  viewModel.ShowHeader = true;
                                  viewModel.HeaderProvider = this.activeProgramNameGraphHeaderProviderFactory();
                                  viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                                  viewModel.GraphName = graphName;
                              });

                RegisterViewFactory<FittingGraphViewOld, T>(graphName.FloatingGraphView, "ReusablePartRegion",
                                viewModel =>
                                {
                                    viewModel.Side = side;
                                    viewModel.UnifyHorizontalMargins = true;
                                    viewModel.GraphConfigurationFactory = configurationFactory;
                                    // This floating view uses
                                    // FloatingFittingGraphAspectRatioProvider, unlike the fixed
                                    // ratio of the docked view in this branch and the
                                    // preference-aware one in the other branch.
                                    viewModel.AspectRatioProvider = new FloatingFittingGraphAspectRatioProvider(this.eventAggregator, this.preferenceManager);
                                    viewModel.ShowHeader = false;
                                    viewModel.GraphName = graphName;
                                });
            }
        }

        /// <summary>
        /// Same registration as the factory overload, plus the magnify entry built from graphId and
        /// side.
        /// </summary>
        protected void RegisterWithMagnify<T>(StrictSide side, string graphId, IGraphConfigurationFactory configurationFactory, bool showReserveGain) where T : FittingGraphViewModel
        {
            this.Register<T>(side, graphId, configurationFactory, showReserveGain);
            this.enlargedGraph.Value.Register(side, new GraphName(graphId, side));
        }

        /// <summary>
        /// configurationId is derived only for phases 3 and 4; any other step falls through the
        /// switch and keeps null. Only phase 3 docked views turn the header on. They use
        /// AutoFitGraphHeaderProvider for RealEarAidedNoSound and the active-program header
        /// otherwise. Phase 4 docked views get their header through the separate header view, which
        /// exists only when the flag is on.
        /// </summary>
        private void RegisterAutoFitGraph(AutoFitStep autoFitStep, StrictSide side, RemProcedure? remProcedure = null)
        {
            string configurationId = null;
            switch (autoFitStep)
            {
                case AutoFitStep.AutoFitLearningPhase3Request:
                case AutoFitStep.AutoFitLearningPhase4Request:
                    // remProcedure is nullable here, but every phase 3 and 4 call from Initialize
                    // supplies a procedure, so the id always comes from an actual procedure.
                    configurationId =
                        AutoFitGraphSelectorName.GetConfigurationId(remProcedure);
                    break;
            }

            // The trailing false differs from RegisterAutoFitPrintGraph, which passes true
            // together with a null configuration id.
            var configurationFactory = new AutoFitGraphConfigurationFactory(this.GraphSelectorManager, this.preferenceManager, configurationId,
                autoFitStep, remProcedure, false);
            // Built from step, side and procedure; RegisterAutoFitGraphWithMagnify builds a name
            // from the same three values for the magnify entry.
            AutoFitGraphName graphName = new AutoFitGraphName(autoFitStep, side, remProcedure);

            if (IsFeatureEnabled(FeatureName.RefreshThemeFreedom))
            {
                RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new PreferenceAwareAspectRatioProvider(this.preferenceManager, this.eventAggregator);
                        viewModel.GraphName = graphName;
                        viewModel.GraphStyleId = "AudiologicalGraph.AutoFit";

                        // Only phase 3 sets ShowHeader here; for other steps the docked view keeps
                        // the view model's own header setting.
                        if (autoFitStep == AutoFitStep.AutoFitLearningPhase3Request)
                        {
                            viewModel.ShowHeader = true;

                            if (remProcedure == RemProcedure.RealEarAidedNoSound)
                            {
                                // The flag is evaluated again when the lambda runs and passed into
                                // the provider; inside this branch it was true at registration.
                                viewModel.HeaderProvider = new AutoFitGraphHeaderProvider(this.eventAggregator, this.programManager, this.selectionSupport, this.autoFitManager, IsFeatureEnabled(FeatureName.RefreshThemeFreedom));
                            }
                            else
                            {
                                viewModel.HeaderProvider = this.activeProgramNameGraphHeaderProviderFactory();
                            }
                        }
                    });
                // The floating AutoFit view sets no header and no header provider, only margins,
                // configuration, aspect ratio and style.
                RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(graphName.FloatingGraphView, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.UnifyHorizontalMargins = true;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new PreferenceAwareAspectRatioProvider(this.preferenceManager, this.eventAggregator);
                        viewModel.GraphName = graphName;
                        viewModel.GraphStyleId = "AudiologicalGraph.AutoFit";
                    });
                // Header views are added for phases 3 and 4 only. This lets phase 4, whose docked
                // view never sets ShowHeader, still have a header next to the graph.
                if (autoFitStep == AutoFitStep.AutoFitLearningPhase3Request || autoFitStep == AutoFitStep.AutoFitLearningPhase4Request)
                {
                    RegisterViewFactory<FittingGraphHeaderView, FittingGraphHeaderViewModel>(graphName.HeaderView, "ReusablePartRegion",
                        viewModel =>
                        {
                            viewModel.Side = side;
                            // The session id is read when the header view model is configured, so
                            // it reflects the fitting session current at that time.
                            viewModel.ExplicitSessionId = this.provideFittingSession.Value.SessionId;
                            if (remProcedure == RemProcedure.RealEarAidedNoSound)
                            {
                                viewModel.HeaderProvider = new AutoFitGraphHeaderProvider(this.eventAggregator, this.programManager, this.selectionSupport, this.autoFitManager, IsFeatureEnabled(FeatureName.RefreshThemeFreedom));
                            }
                            else
                            {
                                viewModel.HeaderProvider = this.activeProgramNameGraphHeaderProviderFactory();
                            }
                        });
                }
            }
            else
            {
                // Flag-off branch: same header rules for phase 3, but fixed aspect ratios and no
                // standalone header view for any phase.
                RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                        viewModel.GraphName = graphName;
                        viewModel.GraphStyleId = "AudiologicalGraph.AutoFit";

                        if (autoFitStep == AutoFitStep.AutoFitLearningPhase3Request)
                        {
                            viewModel.ShowHeader = true;

                            if (remProcedure == RemProcedure.RealEarAidedNoSound)
                            {
                                viewModel.HeaderProvider = new AutoFitGraphHeaderProvider(this.eventAggregator, this.programManager, this.selectionSupport, this.autoFitManager, IsFeatureEnabled(FeatureName.RefreshThemeFreedom));
                            }
                            else
                            {
                                viewModel.HeaderProvider = this.activeProgramNameGraphHeaderProviderFactory();
                            }
                        }
                    });
                RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(graphName.FloatingGraphView, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.UnifyHorizontalMargins = true;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                        viewModel.GraphName = graphName;
                        viewModel.GraphStyleId = "AudiologicalGraph.AutoFit";
                    });
            }
        }

        /// <summary>
        /// Registers the step with magnify for both sides, in left-then-right order, using the same
        /// optional procedure.
        /// </summary>
        private void RegisterAutoFitGraphs(AutoFitStep autoFitStep, RemProcedure? remProcedure = null)
        {
            this.RegisterAutoFitGraphWithMagnify(autoFitStep, StrictSide.Left, remProcedure);
            this.RegisterAutoFitGraphWithMagnify(autoFitStep, StrictSide.Right, remProcedure);
        }

        /// <summary>
        /// Registers the views first, then the magnify entry, whose AutoFitGraphName is built from
        /// the same step, side and procedure.
        /// </summary>
        private void RegisterAutoFitGraphWithMagnify(AutoFitStep autoFitStep, StrictSide side, RemProcedure? remProcedure = null)
        {
            this.RegisterAutoFitGraph(autoFitStep, side, remProcedure);
            this.enlargedGraph.Value.Register(side, new AutoFitGraphName(autoFitStep, side, remProcedure));
        }

        /// <summary>
        /// The procedure is required here, unlike in the display helpers. The configuration gets a
        /// null id and the true flag, and the graph name is marked isPrint so it does not clash
        /// with the display name for the same step, side and procedure.
        /// </summary>
        private void RegisterAutoFitPrintGraph(AutoFitStep autoFitStep, StrictSide side, RemProcedure remProcedure)
        {
            var configurationFactory = new AutoFitGraphConfigurationFactory(this.GraphSelectorManager, this.preferenceManager, null, autoFitStep, remProcedure, true);
            AutoFitGraphName graphName = new AutoFitGraphName(autoFitStep, side, remProcedure, isPrint: true);

            if (IsFeatureEnabled(FeatureName.RefreshThemeFreedom))
            {
                RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        // Both branches set identical print settings and differ only in the
                        // registered view type.
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                        viewModel.GraphName = graphName;
                        viewModel.GraphStyleId = "AudiologicalGraph.AutoFit";
                        viewModel.IsForPrinting = true;
                        viewModel.ShowHeader = false;
                        // The strategy is built per view model from this graph's procedure, so
                        // RealEarAided and RealEarAidedNoSound print graphs get different
                        // strategies.
                        viewModel.CanGetGraphDataStrategy = this.hasAutoFitPrintReportStrategyFactory(remProcedure);
                    });
            }
            else
            {
                RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                        viewModel.GraphName = graphName;
                        viewModel.GraphStyleId = "AudiologicalGraph.AutoFit";
                        viewModel.IsForPrinting = true;
                        viewModel.ShowHeader = false;
                        viewModel.CanGetGraphDataStrategy = this.hasAutoFitPrintReportStrategyFactory(remProcedure);
                    });
            }
        }

        /// <summary>
        /// One view per side, configured with id "TechnicalMeasurements". With the flag on, the
        /// header is hidden and the SPECIAL ratio is used; with it off, the header is shown with
        /// the fixed NO_MINIMIZED_TOOLBOX ratio. In both cases the view model binds explicitly to
        /// the current fitting session id.
        /// </summary>
        private void RegisterTechnicalMeasurementsGraph(StrictSide side)
        {
            var configurationFactory = new TechnicalMeasurementsGraphConfigurationFactory(this.GraphSelectorManager, "TechnicalMeasurements");
            GraphName graphName = new GraphName("TechnicalMeasurementsGraph", side);

            if (IsFeatureEnabled(FeatureName.RefreshThemeFreedom))
            {
                RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                                              viewModel =>
                                              {
                                                  viewModel.Side = side;
                                                  viewModel.GraphConfigurationFactory = configurationFactory;
                                                  viewModel.ShowHeader = false;
                                                  viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.SPECIAL);
                                                  // The header provider is assigned even when
                                                  // ShowHeader is false, so the flag-on view model
                                                  // still has a provider.
                                                  viewModel.HeaderProvider = this.technicalSettingGraphHeaderProviderFactory();
                                                  viewModel.GraphName = graphName;
                                                  viewModel.ExplicitSessionId = this.provideFittingSession.Value.SessionId;
                                              });
            }
            else
            {
                RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                                              viewModel =>
                                              {
                                                  viewModel.Side = side;
                                                  viewModel.GraphConfigurationFactory = configurationFactory;
                                                  viewModel.ShowHeader = true;
                                                  viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                                                  viewModel.HeaderProvider = this.technicalSettingGraphHeaderProviderFactory();
                                                  viewModel.GraphName = graphName;
                                                  viewModel.ExplicitSessionId = this.provideFittingSession.Value.SessionId;
                                              });
            }
        }

        /// <summary>
        /// Registers one print view per listed slot. For example, side Left with graphId
        /// "PrintGraphs" yields four names: GraphName("PrintGraphs", Left, slot) for Program2 to
        /// Program5. Only these four slots are covered.
        /// </summary>
        private void RegisterPrintGraph(StrictSide side, string configurationId, string graphId)
        {
            foreach (var programSlot in new[] { ProgramSlot.Program2, ProgramSlot.Program3, ProgramSlot.Program4, ProgramSlot.Program5 })
            {
                // configurationFactory and graphName are declared inside the loop body, so each
                // lambda captures the values of its own slot rather than the last iteration's.
                var configurationFactory = this.CreatePrintGraphConfigurationFactory(configurationId, programSlot);
                var graphName = new GraphName(graphId, side, programSlot);

                // The flag is checked once per slot; it is read during the same Initialize call,
                // so all four slots use the same view type.
                if (IsFeatureEnabled(FeatureName.RefreshThemeFreedom))
                {
                    RegisterViewFactory<FittingGraphView, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                    viewModel =>
                    {
                        viewModel.Side = side;
                        viewModel.GraphConfigurationFactory = configurationFactory;
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                        viewModel.ShowHeader = false;
                        viewModel.GraphName = graphName;
                        viewModel.IsForPrinting = true;
                        viewModel.GraphStyleId = "AudiologicalGraph.ForPrint";
                    });
                }
                else
                {
                    RegisterViewFactory<FittingGraphViewOld, FittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                        viewModel =>
                        {
                            viewModel.Side = side;
                            viewModel.GraphConfigurationFactory = configurationFactory;
                            viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                            viewModel.ShowHeader = false;
                            viewModel.GraphName = graphName;
                            viewModel.IsForPrinting = true;
                            viewModel.GraphStyleId = "AudiologicalGraph.ForPrint";
                        });
                }
            }
        }

        /// <summary>
        /// Every transfer-settings graph uses a TransferSettingsGraphConfigurationFactory with id
        /// "Acoustics" and a TransferSettingsFittingGraphViewModel. sessionOwner decides whether
        /// the graph shows the current session (null) or the given owner's session.
        /// </summary>
        private void RegisterTranferSettingsGraph(StrictSide side, string name, TemporarySessionOwner sessionOwner = null)
        {
            var configurationFactory = new TransferSettingsGraphConfigurationFactory(this.GraphSelectorManager, "Acoustics");
            GraphName graphName = new GraphName(name, side);
            if (IsFeatureEnabled (FeatureName.RefreshThemeFreedom))
            {
                RegisterViewFactory<FittingGraphView, TransferSettingsFittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                                         viewModel =>
                                         {
                                             viewModel.Side = side;
                                             viewModel.GraphConfigurationFactory = configurationFactory;
                                             viewModel.ShowHeader = true;
                                             viewModel.AspectRatioProvider = new PreferenceAwareAspectRatioProvider(this.preferenceManager, this.eventAggregator);
                                             viewModel.HeaderProvider = this.technicalSettingGraphHeaderProviderFactory();
                                             viewModel.GraphName = graphName;
                                             // ShowTitle is set only in this branch; the
                                             // FittingGraphViewOld registration below leaves it
                                             // unset.
                                             viewModel.ShowTitle = true;
                                             // null marks a target graph: it is flagged as target
                                             // and pinned to the current fitting session id, read
                                             // when the lambda runs.
                                             if (sessionOwner == null)
                                             {
                                                 viewModel.IsTargetGraph = true;
                                                 viewModel.ExplicitSessionId = this.provideFittingSession.Value.SessionId;
                                             }
                                             else
                                             {
                                                 // Source graphs switch the view model's
                                                 // fitting-session owner instead of setting an
                                                 // explicit session id; this call runs after the
                                                 // other properties are assigned.
                                                 viewModel.ChangeFittingSessionOwner(sessionOwner);
                                             }
                                         });

            }
            else
            {
                RegisterViewFactory<FittingGraphViewOld, TransferSettingsFittingGraphViewModel>(graphName.View, "ReusablePartRegion",
                                         viewModel =>
                                         {
                                             viewModel.Side = side;
                                             viewModel.GraphConfigurationFactory = configurationFactory;
                                             viewModel.ShowHeader = true;
                                             // With the flag off, the fixed NO_MINIMIZED_TOOLBOX
                                             // ratio replaces the preference-aware one, and the
                                             // target and source rule stays the same.
                                             viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.NO_MINIMIZED_TOOLBOX);
                                             viewModel.HeaderProvider = this.technicalSettingGraphHeaderProviderFactory();
                                             viewModel.GraphName = graphName;
                                             if (sessionOwner == null)
                                             {
                                                 viewModel.IsTargetGraph = true;
                                                 viewModel.ExplicitSessionId = this.provideFittingSession.Value.SessionId;
                                             }
                                             else
                                             {
                                                 viewModel.ChangeFittingSessionOwner(sessionOwner);
                                             }
                                         });
            }
        }

        /// <summary>
        /// Called by RegisterPrintGraph during the base Initialize, eight times here (four slots
        /// times two sides) with configurationId "Standard". Each call should return a factory for
        /// that slot, because every slot's view models keep the instance returned for them.
        /// </summary>
        protected abstract IGraphConfigurationFactory CreatePrintGraphConfigurationFactory(string configurationId, ProgramSlot programSlot);
    }
}
