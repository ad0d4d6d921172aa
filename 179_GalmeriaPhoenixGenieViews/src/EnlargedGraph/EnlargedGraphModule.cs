/*
 * Manages enlarged (floating) graph dialogs. Each registered graph gets a view factory in
 * "NonModalDialogRegion" and open/close commands. The module follows view activation and
 * deactivation events to keep a list of the floating hosts that are currently shown. That list
 * drives the commands' can-execute checks. Every activation, deactivation or selection change
 * refreshes all registered commands so they re-read the state. A size passed when opening is
 * remembered per graph view, and Configure later turns it into the dialog's minimum size. Until
 * Initialize subscribes to the events, the active list stays empty.
 */
namespace Galmeria.Phoenix.GenieViews.EnlargedGraph
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    [Export(typeof(IEnlargedGraph), typeof(IPhoenixModule), IsSingleton = true)]
    public class EnlargedGraphModule : Module, IEnlargedGraph
    {
        private readonly Lazy<IViewController> viewController;
        /// <summary>
        /// Holds every host view name registered through RegisterEnlargeGraphHost. Only these names
        /// are added to the active list when a view activates.
        /// </summary>
        private readonly List<string> allRegisteredEnlargedGraphHosts = new List<string>();

        /// <summary>
        /// Holds the last size passed to OpenEnlargedGraph, keyed by graphName.View. Entries are
        /// overwritten on each open and never removed.
        /// </summary>
        private readonly Dictionary<string, Size> graphSizes = new Dictionary<string, Size>();
        /// <summary>
        /// Collects the commands that pass through RegisterCommand so the event handlers can
        /// refresh their can-execute state.
        /// </summary>
        private readonly List<IUICommand> enlargeCommands = new List<IUICommand>();
        protected readonly Lazy<ISelectionSupport> SelectionSupport;
        /// <summary>
        /// Holds the host view names that are currently activated. Each name appears at most once
        /// because OnNewViewActivated checks before adding.
        /// </summary>
        protected List<string> ActiveEnlargedGraphHosts { get; } = new List<string>();

        [ImportingConstructor]
        public EnlargedGraphModule(Lazy<IViewController> viewController, IModuleSupport moduleSupport, Lazy<ISelectionSupport> selectionSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
            SelectionSupport = selectionSupport;
        }

        public override void Initialize()
        {
            SubscribeToEvent<BeforeNewViewActivatedEvent>(OnNewViewActivated);
            SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivated);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
        }

        protected override void RegisterCommand(IPhoenixCommand command)
        {
            base.RegisterCommand(command);
            enlargeCommands.Add(command as IUICommand);
        }

        /// <summary>
        /// Registers a graph tied to one ear side. The feature toggle picks the scale factor: 1.20
        /// with the new fitting experience, 1.50 otherwise. Both open and close commands check for
        /// an instrument on that side.
        /// </summary>
        public void Register(StrictSide side, GraphName graphName)
        {
            if (IsFeatureEnabled(FeatureName.GenieNoahFittingExperience))
            {
                RegisterEnlargeGraphHost(graphName, scaleFactor: 1.20);
            }
            else
            {
                RegisterEnlargeGraphHost(graphName, scaleFactor: 1.50);
            }

            RegisterCommand(EnlargedGraphCommand(side, graphName));
            RegisterCommand(CloseEnlargedGraphCommand(side, graphName));
        }

        /// <summary>
        /// Registers a graph not tied to a side. Its predicates ignore instrument selection, with
        /// the third argument only checking that the host is not already active. No close command
        /// is registered here.
        /// </summary>
        public void RegisterInstrumentIndependent(GraphName graphName, double enlargeScaleFactor = 2.0)
        {
            RegisterEnlargeGraphHost(graphName, enlargeScaleFactor);

            UICommand<Size?> command = new UICommand<Size?>(size =>
                OpenEnlargedGraph(graphName, size),
                c => true,
                () => !ActiveEnlargedGraphHosts.Contains(graphName.FloatingGraphHostView))
            {
                Id = graphName.OpenFloatingGraphCommandId,
                DescriptionKey = IsFeatureEnabled(FeatureName.GenieNoahFittingExperience)
                    ? "String.EnlargedGraph.ZENTATRA.Command.Description"
                    : "String.EnlargedGraph.Command.Description"
            };

            RegisterCommand(command);
        }

        private void OnNewViewActivated(BeforeNewViewActivatedEvent e)
        {
            // Unregistered views are ignored, and the Contains check keeps the active list free of
            // duplicates.
            if (allRegisteredEnlargedGraphHosts.Contains(e.ViewName) && (!ActiveEnlargedGraphHosts.Contains(e.ViewName)))
            {
                ActiveEnlargedGraphHosts.Add(e.ViewName);
            }

            // Commands are refreshed after the list update so their checks see the newly active
            // host.
            enlargeCommands.ForEach(command => command.Refresh());
        }

        private void OnViewDeactivated(ViewDeactivatedEvent e)
        {
            if (ActiveEnlargedGraphHosts.Contains(e.ViewName))
            {
                ActiveEnlargedGraphHosts.Remove(e.ViewName);
            }

            enlargeCommands.ForEach(command => command.Refresh());
        }

        /// <summary>
        /// A selection change can add or remove an instrument on a side, which changes the
        /// HasInstrument part of the can-execute checks.
        /// </summary>
        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            enlargeCommands.ForEach(command => command.Refresh());
        }

        /// <summary>
        /// The feature toggle chooses the view type only. Both branches share the view model,
        /// region and Configure call. The host name is recorded after the factory is registered.
        /// </summary>
        private void RegisterEnlargeGraphHost(GraphName graphName, double scaleFactor = 1.50)
        {
            if (IsFeatureEnabled(FeatureName.GenieNoahFittingExperience))
            {
                RegisterViewFactory<EnlargedGraphView, EnlargedGraphViewModel>(
                    graphName.FloatingGraphHostView,
                    "NonModalDialogRegion",
                    c => Configure(c, graphName, scaleFactor)
                );
            }
            else
            {
                RegisterViewFactory<EnlargedGraphOldView, EnlargedGraphViewModel>(
                    graphName.FloatingGraphHostView,
                    "NonModalDialogRegion",
                    c => Configure(c, graphName, scaleFactor)
                );
            }
            allRegisteredEnlargedGraphHosts.Add(graphName.FloatingGraphHostView);
        }

        /// <summary>
        /// The minimum size comes from a stored graph size when one exists. For example, a 400x300
        /// graph with scale 1.5 gives 400*1.5+110 = 710 by 300*1.5+110 = 560, each clamped to the
        /// current monitor's work area. With no stored size it falls back to 480 wide by 640 high.
        /// </summary>
        private void Configure(EnlargedGraphViewModel vm, GraphName graphName, double scaleFactor)
        {
            vm.GraphName = graphName.FloatingGraphView;

            Size minSize;
            if (graphSizes.ContainsKey(graphName.View))
            {
                const double ffGraphMargin = 110;
                Size graphSize = graphSizes[graphName.View];
                Size monitorSize = MonitorHelper.CurrentMonitorWorkAreaSize;
                minSize = new Size(
                    Math.Min(graphSize.Width * scaleFactor + ffGraphMargin, monitorSize.Width),
                    Math.Min(graphSize.Height * scaleFactor + ffGraphMargin, monitorSize.Height));
            }
            else
            {
                minSize = new Size(480, 640);
            }

            vm.MinimumSize = minSize;
        }

        private IPhoenixCommand EnlargedGraphCommand(StrictSide side, GraphName graphName)
        {
            // Both predicates use the same check: the host is not active and the side has an
            // instrument.
            return new UICommand<Size?>(size => OpenEnlargedGraph(graphName, size),
                s => CanExecuteEnlargedGraphCommand(graphName, side),
                () => CanExecuteEnlargedGraphCommand(graphName, side))
            {
                Id = graphName.OpenFloatingGraphCommandId,
                DescriptionKey = IsFeatureEnabled(FeatureName.GenieNoahFittingExperience)
                    ? "String.EnlargedGraph.ZENTATRA.Command.Description"
                    : "String.EnlargedGraph.Command.Description"
            };
        }

        protected IPhoenixCommand CloseEnlargedGraphCommand(StrictSide side, GraphName graphName)
        {
            // The command argument is ignored. Closing uses only the captured graph name.
            return new UICommand<GraphName>(size => CloseEnlargedGraph(graphName),
                s => CanCloseEnlargedGraph(graphName, side))
            {
                Id = graphName.CloseFloatingGraphCommandId
            };
        }

        /// <summary>
        /// Opening is allowed only while the host is not already active and the given side has an
        /// instrument. Subclasses may override this.
        /// </summary>
        protected virtual bool CanExecuteEnlargedGraphCommand(GraphName graphName, StrictSide side)
        {
            return !ActiveEnlargedGraphHosts.Contains(graphName.FloatingGraphHostView)
                && SelectionSupport.Value.HasInstrument(side);
        }

        protected void OpenEnlargedGraph(GraphName graphName, Size? size)
        {
            // The size is stored before ActivateView, so a view model configured during that
            // activation sees it. A null size leaves any earlier stored size in place.
            if (size.HasValue)
            {
                graphSizes[graphName.View] = size.Value;
            }

            viewController.Value.ActivateView(graphName.FloatingGraphHostView);
        }

        private void CloseEnlargedGraph(GraphName graphName)
        {
            viewController.Value.CloseView(graphName.FloatingGraphHostView);
        }

        protected virtual bool CanCloseEnlargedGraph(GraphName graphName, StrictSide side)
        {
            // This mirrors the open check: closing is allowed only while the host is active and
            // the side has an instrument.
            return ActiveEnlargedGraphHosts.Contains(graphName.FloatingGraphHostView)
                && SelectionSupport.Value.HasInstrument(side);
        }
    }
}
