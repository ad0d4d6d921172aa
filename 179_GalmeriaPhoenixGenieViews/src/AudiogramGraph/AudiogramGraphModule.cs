/*
 * Registers audiogram graph view factories for both ear sides, and each factory fills in an
 * AudiogramGraphViewModel when its view is created. Initialize always registers the audiometric
 * and in-situ graphs for left and right. The ACOUSTIC_PANEL feature toggle then picks either the
 * acoustic-panel preview graphs or the personal-profile graphs. Those two kinds each register a
 * compact mini view and a full floating view under one GraphName, and also register that name with
 * the enlarged-graph service. Every aspect ratio provider that follows preferences is built from
 * the same lazily held event aggregator and preference manager.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.EnlargedGraph;

namespace Galmeria.Phoenix.GenieViews.AudiogramGraph {
    /// <summary>
    /// Exported as a singleton, so the module and the view factories it registers are set up once
    /// for the composition container.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AudiogramGraphModule : Module {
        /// <summary>
        /// Comes from moduleSupport rather than the constructor parameters, and is handed on
        /// unresolved to every AudiogramAspectRatioProvider this module creates.
        /// </summary>
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Only resolved, through Value, when a preview or personal-profile graph registers with
        /// the enlarged-graph service; the audiometric and in-situ paths never touch it.
        /// </summary>
        private readonly Lazy<IEnlargedGraph> enlargedGraph;

        [ImportingConstructor]
        public AudiogramGraphModule(
                Lazy<IPreferenceManager> preferenceManager,
                IModuleSupport moduleSupport,
                Lazy<IEnlargedGraph> enlargedGraph)
            : base(moduleSupport) {
            // Must be set here because CreateAudiogramAspectRatioProvider reads it whenever a view
            // model is configured.
            this.eventAggregator = moduleSupport.EventAggregator;
            this.preferenceManager = preferenceManager;
            this.enlargedGraph = enlargedGraph;
        }

        public override void Initialize() {
            // The curve and side names are written as 174's AudiogramType/CorrectedAudiogramType and 289's StrictSide hold them
            // (were FIRST/SECOND/SUMMATED/INSITU, LEFT/RIGHT: Ac/Bc/Ucl are the session and corrected audiograms the graph's data provider
            // gives, InSitu the in-situ one; 174's in-situ graph shows Ac, Bc, InSitu); the fixed square ratio is GraphAspectRatio.Square (was QUADRATIC).
            RegisterAudiometricAudiogramGraph(StrictSide.Left);
            RegisterAudiometricAudiogramGraph(StrictSide.Right);
            RegisterInSituAudiogramGraph(StrictSide.Left);
            RegisterInSituAudiogramGraph(StrictSide.Right);

            // Exactly one of the two branches runs, so the set of registered view names depends on
            // the toggle state when Initialize is called.
            if (IsFeatureEnabled(FeatureName.ACOUSTIC_PANEL)) {
                RegisterAcousticPanelAudiogramGraph(StrictSide.Right);
                RegisterAcousticPanelAudiogramGraph(StrictSide.Left);
            } else {
                RegisterPersonalProfileAudiogramGraph(StrictSide.Left);
                RegisterPersonalProfileAudiogramGraph(StrictSide.Right);
            }
        }

        /// <summary>
        /// Registers the preview pair for one side, a mini view and a floating view, both keyed off
        /// the same graphName, then registers that name for enlarging.
        /// </summary>
        private void RegisterAcousticPanelAudiogramGraph(StrictSide side) {
            GraphName graphName = new GraphName("PreviewAudiogramGraph", side, ProgramSlot.Slot1);
            base.RegisterViewFactory<AudiogramMiniGraphView, AudiogramGraphViewModel>(
                    graphName.View,
                    "ReusablePartRegion",
                    viewModel => {
                        viewModel.Side = side;
                        viewModel.GraphName = graphName;
                        viewModel.SupportedAudiogramCurves = new AudiogramType[] { AudiogramType.Ac };
                        // The mini view keeps a fixed square ratio and does not follow the
                        // preference-driven provider that the floating view uses.
                        viewModel.AspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.Square);
                        viewModel.CanMagnify = true;
                        viewModel.ShowAxes = false;
                        viewModel.ReduceAxisRanges = true;
                        // Of the factories in this module, only this mini view sets
                        // ShouldShowNoData.
                        viewModel.ShouldShowNoData = true;
                    });

            base.RegisterViewFactory<AudiogramGraphView, AudiogramGraphViewModel>(
                graphName.FloatingGraphView,
                "ReusablePartRegion",
                viewModel => {
                    viewModel.Side = side;
                    viewModel.GraphName = graphName;
                    // Each time the factory runs, it gets a new provider instance, so view models
                    // never share one.
                    viewModel.AspectRatioProvider = CreateAudiogramAspectRatioProvider();
                    viewModel.SupportedAudiogramCurves = new AudiogramType[] {
                        AudiogramType.Ac, AudiogramType.Bc, AudiogramType.Ucl
                    };
                    viewModel.ShowAxes = true;
                    // Only the floating preview view sets UnifyHorizontalMargins; the
                    // personal-profile floating view leaves it unset.
                    viewModel.UnifyHorizontalMargins = true;
                });
            double HALF_INDICATOR_WIDTH = 4.9;
            // Runs after both view factories are registered and passes the same graphName they
            // use. The width is a local value, equal to the one in the personal-profile path.
            enlargedGraph.Value.RegisterInstrumentIndependent(graphName, HALF_INDICATOR_WIDTH);
        }

        [ZENTATRAObsolete]
        private void RegisterPersonalProfileAudiogramGraph(StrictSide side) {
            GraphName graphName = new GraphName("PersonalProfileAudiogramGraph", side, ProgramSlot.Slot1);
            base.RegisterViewFactory<AudiogramMiniGraphView, AudiogramGraphViewModel>(
                    graphName.View,
                    "ReusablePartRegion",
                    viewModel => {
                        viewModel.Side = side;
                        viewModel.GraphName = graphName;
                        viewModel.SupportedAudiogramCurves = new AudiogramType[] { AudiogramType.Ac };
                        viewModel.AspectRatioProvider = CreateAudiogramAspectRatioProvider();
                        viewModel.CanMagnify = true;
                        viewModel.ShowAxes = false;
                        viewModel.ReduceAxisRanges = true;
                    });
            base.RegisterViewFactory<AudiogramGraphView, AudiogramGraphViewModel>(
                graphName.FloatingGraphView,
                "ReusablePartRegion",
                viewModel => {
                    viewModel.Side = side;
                    viewModel.GraphName = graphName;
                    viewModel.AspectRatioProvider = CreateAudiogramAspectRatioProvider();
                    viewModel.SupportedAudiogramCurves = new AudiogramType[] {
                        AudiogramType.Ac, AudiogramType.Bc, AudiogramType.Ucl
                    };
                    viewModel.ShowAxes = true;
                });
            double HALF_INDICATOR_WIDTH = 4.9;
            enlargedGraph.Value.RegisterInstrumentIndependent(graphName, HALF_INDICATOR_WIDTH);
        }

        /// <summary>
        /// Registers one full view per side with no mini or floating variant and no enlarged-graph
        /// registration. It shows plain and corrected Ac, Bc and Ucl curves, with a legend and a
        /// title, and magnifying is off.
        /// </summary>
        private void RegisterAudiometricAudiogramGraph(StrictSide side) {
            GraphName graphName = new GraphName("AudiometricAudiogramGraph", side, ProgramSlot.Slot1);
            base.RegisterViewFactory<AudiogramGraphView, AudiogramGraphViewModel>(
                graphName.View,
                "ReusablePartRegion",
                viewModel => {
                    viewModel.Side = side;
                    viewModel.GraphName = graphName;
                    viewModel.AspectRatioProvider = CreateAudiogramAspectRatioProvider();
                    viewModel.SupportedAudiogramCurves = new AudiogramType[] {
                        AudiogramType.Ac, AudiogramType.Bc, AudiogramType.Ucl
                    };
                    viewModel.SupportedCorrectedAudiogramCurves = new CorrectedAudiogramType[] {
                        CorrectedAudiogramType.AcCorrected, CorrectedAudiogramType.BcCorrected, CorrectedAudiogramType.UclCorrected
                    };
                    viewModel.ShowGraphLegend = true;
                    viewModel.ShowGraphTitle = true;
                    viewModel.CanMagnify = false;
                    viewModel.ShowAxes = true;
                    // Only this graph sets IsAudiometricAudiogramGraph, which sets it apart from
                    // the in-situ graph, whose setup is otherwise alike.
                    viewModel.IsAudiometricAudiogramGraph = true;
                });
        }

        /// <summary>
        /// Matches the audiometric graph except that InSitu and InSituCorrected replace Ucl and
        /// UclCorrected, and IsAudiometricAudiogramGraph is left unset.
        /// </summary>
        private void RegisterInSituAudiogramGraph(StrictSide side) {
            GraphName graphName = new GraphName("InSituAudiogramGraph", side, ProgramSlot.Slot1);
            base.RegisterViewFactory<AudiogramGraphView, AudiogramGraphViewModel>(
                graphName.View,
                "ReusablePartRegion",
                viewModel => {
                    viewModel.Side = side;
                    viewModel.GraphName = graphName;
                    viewModel.AspectRatioProvider = CreateAudiogramAspectRatioProvider();
                    viewModel.SupportedAudiogramCurves = new AudiogramType[] {
                        AudiogramType.Ac, AudiogramType.Bc, AudiogramType.InSitu
                    };
                    viewModel.SupportedCorrectedAudiogramCurves = new CorrectedAudiogramType[] {
                        CorrectedAudiogramType.AcCorrected, CorrectedAudiogramType.BcCorrected, CorrectedAudiogramType.InSituCorrected
                    };
                    viewModel.ShowGraphLegend = true;
                    viewModel.ShowGraphTitle = true;
                    viewModel.CanMagnify = false;
                    viewModel.ShowAxes = true;
                });
        }

        /// <summary>
        /// Builds a new provider from the lazily held services, so resolving them is left to the
        /// provider.
        /// </summary>
        private AudiogramAspectRatioProvider CreateAudiogramAspectRatioProvider() {
            return new AudiogramAspectRatioProvider(eventAggregator, preferenceManager);
        }
    }
}
