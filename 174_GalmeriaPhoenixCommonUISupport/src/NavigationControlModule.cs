/*
 * Tracks where the user is in the navigation layout: organizer step, task group, task, open
 * overlays and selected panel. It reacts to published events and republishes the position as
 * events of its own. Initialize loads the Standard layout and subscribes the handlers. View
 * activation moves the step, group and task. The first flow state transition that names a step
 * sets the starting step and group. Pediatric mode changes swap the layout between Standard and
 * Pediatric. Every position property is written only by these handlers.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(INavigationControl), typeof(IPhoenixModule), IsSingleton = true)]
    public class NavigationControlModule : Module, INavigationControl, ILoggable
    {
        private readonly Lazy<IActiveViewProvider> activeViewProvider;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private NavigationLayout navigationLayout;
        /// <summary>
        /// Cleared only once a flow state transition has matched an organizer step. Until then
        /// every transition is evaluated, and after that all of them are ignored.
        /// </summary>
        private bool isFirstRun = true;

        private const string ClientStepId = "ClientStep";
        private const string AudiogramTaskId = "ClientAudiogram";

        private readonly Lazy<ILogging<NavigationControlModule>> logging;

        /// <summary>
        /// Null when no logger was supplied to the optional constructor argument.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        [ImportingConstructor]
        public NavigationControlModule(
            Lazy<IActiveViewProvider> activeViewProvider,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<IFittingSupport> fittingSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<NavigationControlModule>> logging = null) : base(moduleSupport)
        {
            this.logging = logging;
            this.activeViewProvider = activeViewProvider;
            this.clinicalDataManager = clinicalDataManager;
            this.configurationManagerSupport = configurationManagerSupport;
            this.fittingSupport = fittingSupport;
        }

        /// <summary>
        /// The Standard layout is loaded before any subscription, so every handler finds a layout.
        /// Loading also publishes an OrganizerChangedEvent.
        /// </summary>
        public override void Initialize()
        {
            this.LoadOrganizerLayout("Standard");
            this.SubscribeToEvent<AfterNewViewActivated>(this.OnNewViewActivated);
            this.SubscribeToEvent<ViewDeactivatedEvent>(this.OnViewDeactivated);
            this.SubscribeToEvent<UserFlowStateTransitionEvent>(this.OnStateTransition);
            // Entering and leaving pediatric mode share one handler, which ignores the event and
            // re-reads the client's pediatric status.
            this.SubscribeToEvent<PediatricFittingModeEnterEvent>(this.UpdateOrganizerLayoutUponAge);
            this.SubscribeToEvent<PediatricFittingModeLeftEvent>(this.UpdateOrganizerLayoutUponAge);
            this.SubscribeToEvent<ViewCollectionItemSelectionChangedEvent>(this.OnViewCollectionItemSelectionChanged);
        }

        private void OnViewDeactivated(ViewDeactivatedEvent viewDeactivatedEvent)
        {
            this.UpdateOverlays();
        }

        private void OnViewCollectionItemSelectionChanged(
            ViewCollectionItemSelectionChangedEvent viewCollectionItemSelectionChangedEvent)
        {
            // The panel is only recorded and announced when the collection's parent view maps to
            // the task that is currently selected.
            if (this.Task == this.GetNavigationTaskFromViewName(viewCollectionItemSelectionChangedEvent.ParentViewName))
            {
                this.Panel = viewCollectionItemSelectionChangedEvent.ToolName;
                this.FireSelectedPanelChanged();
            }
        }

        /// <summary>
        /// Recomputes Overlays and ActiveOverlay from the view regions. An active view in the
        /// exclusive region wins outright: it becomes both the only overlay and the active one, and
        /// the normal overlay region is not read. Otherwise all active overlay views are listed,
        /// and the active one is the region's single active view, or an empty string if there is
        /// none.
        /// </summary>
        private void UpdateOverlays()
        {
            var activeExclusiveOverlay = this.activeViewProvider.Value.GetActiveViewByRegion("ExclusiveOverlayRegion");
            if (activeExclusiveOverlay != null)
            {
                this.Overlays = new[] { activeExclusiveOverlay.Name };
                this.ActiveOverlay = activeExclusiveOverlay.Name;
                return;
            }

            var overlays = this.activeViewProvider.Value.GetActiveViewsByRegion("OverlayRegion");

            this.Overlays = overlays.Select(c => c.Name).ToArray();

            var activeOverlay = this.activeViewProvider.Value.GetActiveViewByRegion("OverlayRegion");
            this.ActiveOverlay = activeOverlay == null ? string.Empty : activeOverlay.Name;
        }

        /// <summary>
        /// Gives an empty list rather than null if no layout has been loaded.
        /// </summary>
        public IList<OrganizerStep> OrganizerSteps => this.navigationLayout?.Steps ?? Enumerable.Empty<OrganizerStep>().ToList();

        public IList<TaskPaneGroup> TaskPaneGroups { get; private set; }

        public string OrganizerStep { get; private set; }

        public string TaskGroup { get; private set; }

        public string Task { get; private set; }

        public string[] Overlays { get; private set; }

        public string ActiveOverlay { get; private set; }

        public string Panel { get; private set; }

        private void LoadOrganizerLayout(string layoutId)
        {
            // The configuration name is built from the id, so "Pediatric" loads
            // "NavigationLayout.Pediatric" from the CommonUI configuration.
            this.navigationLayout = this.configurationManagerSupport.Value
                .LoadConfigurationDocument<NavigationLayout>("NavigationLayout." + layoutId, "CommonUI");

            this.PublishNewOrganizerLayout();
        }

        private void UpdateOrganizerLayoutUponAge(object o)
        {
            // Without a client there is nothing to judge the age by, so the current layout stays.
            if (this.fittingSupport.Value.ClientId == null)
            {
                return;
            }

            // Any non-null result counts as pediatric.
            var isPediatric = this.clinicalDataManager.Value.GetPediatricClient(this.fittingSupport.Value.SessionId);

            var layoutId = "Standard";
            if (isPediatric != null)
            {
                layoutId = "Pediatric";
            }

            // This compares against the Id attribute read from the loaded document, so a reload is
            // skipped only when that attribute equals the chosen id.
            if (this.navigationLayout?.Id == layoutId)
            {
                return;
            }

            // While the client step's audiogram task is open the layout is left unchanged, so it
            // is not swapped underneath that task.
            if ((this.OrganizerStep != null) && (this.OrganizerStep == ClientStepId) &&
                (this.Task == AudiogramTaskId))
            {
                return;
            }

            this.LoadOrganizerLayout(layoutId);

            // After reloading, a position outside the client step is looked up by the same step id
            // in the new layout, and its task groups are republished. If the id is missing, only
            // the navigation event fires and TaskPaneGroups keeps the old groups.
            if ((this.OrganizerStep != null) && (this.OrganizerStep != ClientStepId))
            {
                var newOrganizerStep = this.navigationLayout?.Steps.FirstOrDefault(s => s.Id == this.OrganizerStep);
                if (newOrganizerStep != null)
                {
                    this.PublishTasksForThisStep(newOrganizerStep);
                }

                this.FireNavigationChanged();
            }
        }

        private void OnStateTransition(UserFlowStateTransitionEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", $"{nameof(UserFlowStateTransitionEvent)}+{nameof(NavigationControlModule)}"))
            {
                if (!this.isFirstRun)
                {
                    return;
                }

                // The first layout step, in layout order, whose id the flow state contains is
                // taken.
                var organizerStep = this.navigationLayout?.Steps.FirstOrDefault(s => e.UserFlowState.Contains(s.Id));
                if (organizerStep == null)
                {
                    return;
                }

                //OrganizerStep
                if (organizerStep.Id != this.OrganizerStep)
                {
                    this.OrganizerStep = organizerStep.Id;
                    this.PublishTasksForThisStep(organizerStep);
                }

                //TaskGroup
                var taskGroup = organizerStep.TaskGroups.FirstOrDefault(s => e.UserFlowState.Contains(s.Id));
                if (taskGroup != null && taskGroup.Id != this.TaskGroup)
                {
                    this.TaskGroup = taskGroup.Id;
                    this.PublishTaskGroupForThisStep(taskGroup);
                }

                this.isFirstRun = false;
            }
        }

        private void PublishNewOrganizerLayout()
        {
            var evnt = new OrganizerChangedEvent
            {
                Steps = this.OrganizerSteps
            };

            this.PublishEvent(evnt);
        }

        private void OnNewViewActivated(AfterNewViewActivated e)
        {
            // Overlays are refreshed for every activation, even when the event carries no
            // application state.
            this.UpdateOverlays();

            if (e.ApplicationState == null)
            {
                return;
            }

            // Steps are tried in layout order, and the first one named by the application state
            // wins, even if a later step would also match.
            var organizerStep = this.navigationLayout?.Steps.FirstOrDefault(s => e.ApplicationState.Contains(s.Id));
            if (organizerStep == null)
            {
                return;
            }

            // Check if this view is part of a navigation framework used on TaskPanes and Tasks
            if (organizerStep.TaskGroups.Any())
            {
                foreach (var taskPaneGroup in organizerStep.TaskGroups)
                {
                    var task = taskPaneGroup.Tasks.FirstOrDefault(t => e.ApplicationState.Contains(t.Id));
                    if (task != null)
                    {
                        var isOrganizerStepChanged = organizerStep.Id != this.OrganizerStep;
                        var isTaskGroupChanged = taskPaneGroup.Id != this.TaskGroup;
                        var isTaskChanged = task.Id != this.Task;

                        // All three ids are written together, but each publish fires only for the
                        // level that changed. For example, a new task in the same group publishes
                        // only NavigationChangedEvent.
                        if (isOrganizerStepChanged || isTaskGroupChanged || isTaskChanged)
                        {
                            this.OrganizerStep = organizerStep.Id;
                            this.TaskGroup = taskPaneGroup.Id;
                            this.Task = task.Id;

                            if (isOrganizerStepChanged)
                            {
                                this.PublishTasksForThisStep(organizerStep);
                            }

                            if (isTaskGroupChanged)
                            {
                                this.PublishTaskGroupForThisStep(taskPaneGroup);
                            }

                            this.FireNavigationChanged();
                        }

                        // The search stops at the first matching task, whether or not the position
                        // changed.
                        return;
                    }
                }
            }
            else if (organizerStep.Id != this.OrganizerStep)
            {
                this.OrganizerStep = organizerStep.Id;
                this.TaskGroup = null;
                this.Task = null;
                this.FireNavigationChanged();
            }
        }

        private void FireNavigationChanged()
        {
            var evnt = new NavigationChangedEvent
            {
                OrganizerStep = this.OrganizerStep,
                TaskGroup = this.TaskGroup,
                Task = this.Task
            };

            this.PublishEvent(evnt);
        }

        private void PublishTasksForThisStep(OrganizerStep step)
        {
            // TaskPaneGroups is updated before the event is published, so handlers reading the
            // property see the new groups.
            this.TaskPaneGroups = step.TaskGroups;

            var evnt = new TaskPaneChangedEvent
            {
                TaskGroups = step.TaskGroups,
                EmbeddedControlViewName = step.EmbeddedControlViewname
            };

            this.PublishEvent(evnt);
        }

        private void PublishTaskGroupForThisStep(TaskPaneGroup group)
        {
            var taskPaneGroupChangedEvent = new TaskPaneGroupChangedEvent
            {
                TaskGroup = group
            };

            this.PublishEvent(taskPaneGroupChangedEvent);
        }

        private void FireSelectedPanelChanged()
        {
            var evnt = new SelectedPanelChangedEvent
            {
                Panel = this.Panel
            };

            this.PublishEvent(evnt);
        }
    }
}
