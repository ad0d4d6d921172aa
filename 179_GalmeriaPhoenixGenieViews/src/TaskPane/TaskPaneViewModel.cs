/*
 * Builds and maintains the task pane's items from task pane groups. Groups arrive either in a
 * TaskPaneChangedEvent or, at Initialize, from the navigation control's current state. Single-task
 * groups become top-level UICommands, and other groups become TaskPaneUIData holding commands or
 * embedded-control entries. Navigation events then mark the current task's command as checked and
 * preferred, set the step title, and select and expand the groups that contain it. Changes to a
 * command's CanExecuteChanged are forwarded into each group's IsEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Prism.Regions;

namespace Galmeria.Phoenix.GenieViews.TaskPane
{
    [Export(typeof(TaskPaneViewModel), IsSingleton = false)]
    public class TaskPaneViewModel : PhoenixViewModelBase, IRegionMemberLifetime, ICanBlockUserInteraction, ILoggable
    {
        /// <summary>
        /// Resolved on first use; the navigation control is read in Initialize and on every title
        /// refresh.
        /// </summary>
        private readonly Lazy<INavigationControl> navigationControl;
        private readonly Lazy<ITaskPaneStringResolver> taskPaneStringResolver;

        /// <summary>
        /// Label key of the current organizer step, kept so the title can be re-localized when the
        /// language changes.
        /// </summary>
        private string TitleKey;
        private readonly Lazy<ILogging<TaskPaneViewModel>> logging;

        /// <summary>
        /// Null when the optional logging import was not supplied.
        /// </summary>
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public TaskPaneViewModel(IViewModelSupport viewModelSupport,
            Lazy<INavigationControl> navigationControl,
            Lazy<ITaskPaneStringResolver> taskPaneStringResolver,
            [Instance(IsOptional = true)] Lazy<ILogging<TaskPaneViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.navigationControl = navigationControl;
            this.taskPaneStringResolver = taskPaneStringResolver;
            // Created once here; later rebuilds clear and refill this same collection rather than
            // replacing it.
            TaskPaneItems = new UICollection<UIDataItem>();
            IsInteractive = true;
        }

        public ControlFactoryData TaskPaneEmbeddedControl
        {
            get => GetBackingValue<ControlFactoryData>();
            private set => SetBackingValue(value);
        }

        public UICollection<UIDataItem> TaskPaneItems
        {
            get => GetBackingValue<UICollection<UIDataItem>>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Recomputed on each enumeration, yielding commands nested in groups first and then
        /// top-level ones; for example, items [group{A,B}, C] yield A, B, C.
        /// </summary>
        private IEnumerable<IUICommand> TaskPaneUICommands => TaskPaneItems
            .OfType<TaskPaneUIData>().SelectMany(x => x.Items)
            .OfType<IUICommand>()
            .Concat(TaskPaneItems.OfType<IUICommand>());

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<TaskPaneChangedEvent>(OnTaskPaneChanged);
            SubscribeToEvent<AfterNewViewActivated>(OnNewViewActivated);
            SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged);
            SubscribeToEvent<TaskPaneCommandsRefreshSuggestedEvent>(TaskPaneCommandsRefreshSuggested);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<TaskPaneChangedEvent>(OnTaskPaneChanged);
            UnsubscribeFromEvent<AfterNewViewActivated>(OnNewViewActivated);
            UnsubscribeFromEvent<NavigationChangedEvent>(OnNavigationChanged);
            UnsubscribeFromEvent<TaskPaneCommandsRefreshSuggestedEvent>(TaskPaneCommandsRefreshSuggested);
        }

        /// <summary>
        /// Replays the navigation control's current state as if the events had arrived, so a view
        /// model created after navigation shows the same pane. Items are built first so that the
        /// navigation replay finds commands to check.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var taskPaneControl = navigationControl.Value;

            if (taskPaneControl.TaskPaneGroups != null)
            {
                RefreshStepTitle(taskPaneControl.OrganizerStep);
                // The view name comes from the step whose Id matches the current organizer step,
                // or is null if no step matches.
                OnTaskPaneChanged(new TaskPaneChangedEvent
                {
                    TaskGroups = taskPaneControl.TaskPaneGroups,
                    EmbeddedControlViewName = taskPaneControl.OrganizerSteps.FirstOrDefault(x => x.Id == taskPaneControl.OrganizerStep)?.EmbeddedControlViewname
                });
            }

            // Navigation is replayed only when step, group and task are all set.
            if (taskPaneControl.OrganizerStep != null && taskPaneControl.TaskGroup != null && taskPaneControl.Task != null)
            {
                OnNavigationChanged(new NavigationChangedEvent
                {
                    OrganizerStep = taskPaneControl.OrganizerStep,
                    TaskGroup = taskPaneControl.TaskGroup,
                    Task = taskPaneControl.Task
                });
            }
        }

        private void OnNewViewActivated(AfterNewViewActivated obj)
        {
            foreach (var taskPaneUiCommand in TaskPaneUICommands)
            {
                taskPaneUiCommand.Refresh();
            }
        }

        private void OnTaskPaneChanged(TaskPaneChangedEvent obj)
        {
            // The embedded control is set before the items, because a group task of type
            // TaskPaneEmbeddedControl reassigns it during item creation, and the last such task
            // wins.
            using (this.Log().CreatePerformanceSensor("EventHandler", "TaskPaneChangedEvent+TaskPaneViewModel"))
            {
                CreateAndSetEmbeddedControl(obj.EmbeddedControlViewName);
                CreateTaskPaneItems(obj.TaskGroups);
            }
        }

        /// <summary>
        /// Returns the value it assigned, so callers can both set the pane's control and reuse it
        /// as an item; a null name clears it.
        /// </summary>
        private ControlFactoryData CreateAndSetEmbeddedControl(string embeddedControlViewName)
        {
            TaskPaneEmbeddedControl = embeddedControlViewName != null
                ? new ControlFactoryData() { ViewName = embeddedControlViewName }
                : null;

            return TaskPaneEmbeddedControl;
        }

        private UICommand GetUICommand(TaskPaneTask task)
        {
            // The wrapped command is looked up by the task's CommandKey; the UI keys are copied
            // from the task.
            IPhoenixCommand internalCommand = GetCommand(task.CommandKey);

            var item = new UICommand(internalCommand)
            {
                Id = task.Id,
                LabelKey = task.LabelKey,
                DescriptionKey = task.DescriptionKey,
                GraphicKey = task.GraphicKey
            };

            // With a resolver key, the label comes from the string resolver, and the description
            // is localized or empty when there is no DescriptionKey.
            if (!string.IsNullOrEmpty(task.LabelResolverKey))
            {
                item.SetResourceDelegates(() => taskPaneStringResolver.Value.GetLabel(task.LabelResolverKey),
                    () => string.IsNullOrEmpty(task.DescriptionKey) ? string.Empty : GetLocalizedString(task.DescriptionKey));
            }

            // Checked once, when the command is built; the extra action reports the Id of the
            // command currently marked preferred together with this task's CommandKey, gated by
            // the wrapped command's CanExecute.
            if (LoggingExtensions.PerformanceAreasLogging?.IsChangingToolSensorEnabled() ?? false)
            {
                item.RegisterAction(
                    () =>
                    {
                        var previouslyClickedTask = TaskPaneUICommands.FirstOrDefault(x => x.IsPreferred);
                        LoggingExtensions.PerformanceAreasLogging?.OnChangingTool(previouslyClickedTask?.Id, task.CommandKey);
                    },
                    () => internalCommand.CanExecute(null),
                    ExecutionOrder.AfterExecute);
            }

            // UI does not seems to update it's state properly.
            // If source command CanExecuteChanged is subscribed in the UI layer, then the UI seems to update
            // but we can not be sure if we did not work around just one of the problems and further issue may prevent the
            // UI from getting updated. To make sure this is not happening we do the forward manually
            item.CanExecuteChanged += TaskUICommand_CanExecuteChanged;

            return item;
        }

        /// <summary>
        /// Re-evaluates every group whatever the sender: a group is enabled when at least one of
        /// its commands can execute, so a group whose commands all return false becomes disabled.
        /// </summary>
        private void TaskUICommand_CanExecuteChanged(object sender, EventArgs e)
        {
            foreach (var taskPaneUIData in TaskPaneItems.OfType<TaskPaneUIData>())
            {
                taskPaneUIData.IsEnabled = taskPaneUIData.Items.OfType<IUICommand>().Any(x => x.CanExecute(null));
            }
        }

        private void CreateTaskPaneItems(IEnumerable<TaskPaneGroup> taskPaneGroups)
        {
            // Detaches the forwarding handler from the top-level commands before they are dropped.
            TaskPaneItems.OfType<IUICommand>().ForEach(x => x.CanExecuteChanged -= TaskUICommand_CanExecuteChanged);
            TaskPaneItems.Clear();

            // A null group list leaves the pane empty.
            if (taskPaneGroups == null)
            {
                return;
            }

            foreach (TaskPaneGroup group in taskPaneGroups)
            {
                // With the toggle off, the whole DataLoggingGroup is hidden; with it on, only a
                // single-task group whose task is DataLogging is hidden.
                if (!IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.GenieCDMerge) &&
                    group.Id == "DataLoggingGroup") continue;

                if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.GenieCDMerge) &&
                    group.SingleItemGroup && group.Tasks.First().Id == "DataLogging") continue;

                if (group.SingleItemGroup)
                {
                    // Only the first task of a single-item group is used.
                    TaskPaneTask groupTask = group.Tasks.First();
                    UICommand item = GetUICommand(groupTask);
                    TaskPaneItems.Add(item);
                }
                else
                {
                    var subGroup = new TaskPaneUIData()
                    {
                        Id = group.Id,
                        LabelKey = group.LabelKey,
                        IsExpandable = group.Collapsible
                    };

                    foreach (TaskPaneTask task in group.Tasks)
                    {
                        // An embedded-control task uses its Id as the view name and also replaces
                        // TaskPaneEmbeddedControl.
                        var uiDataItem = task is TaskPaneEmbeddedControl ? CreateAndSetEmbeddedControl(task.Id) : (UIDataItem)GetUICommand(task);
                        subGroup.Items.Add(uiDataItem);
                    }

                    TaskPaneItems.Add(subGroup);
                }
            }
        }

        /// <summary>
        /// Re-resolves the title from the stored key, for example after a language change.
        /// </summary>
        [LanguageChangeAware]
        private void RefreshStepTitle()
        {
            Title = GetLocalizedString(TitleKey);
        }

        private void RefreshStepTitle(string organizerStep)
        {
            var res = navigationControl.Value;

            // First throws if the step is not among OrganizerSteps, so the step must be one of
            // them.
            TitleKey = res.OrganizerSteps.First(x => x.Id == organizerStep).LabelKey;

            RefreshStepTitle();
        }

        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            RefreshStepTitle(e.OrganizerStep);

            foreach (var command in TaskPaneUICommands)
            {
                // Only a command whose Id equals the navigated task becomes checked and preferred;
                // all others are cleared.
                command.IsChecked = e.Task == command.Id;
                command.IsPreferred = command.IsChecked;
                command.Refresh();
            }

            //Select initially grouped item
            foreach (var taskPaneUiData in TaskPaneItems.OfType<TaskPaneUIData>())
            {
                // Groups holding the checked command get it as their selected item and start
                // expanded; with the toggle on, other groups are also collapsed.
                taskPaneUiData.SelectedItem = taskPaneUiData.Items.OfType<UICommand>().FirstOrDefault(i => i.IsChecked);
                taskPaneUiData.IsInitiallyExpanded = taskPaneUiData.SelectedItem != null;
                if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.GenieCDMerge))
                {
                    taskPaneUiData.IsExpanded = taskPaneUiData.SelectedItem != null;
                }
            }
        }

        private void TaskPaneCommandsRefreshSuggested(TaskPaneCommandsRefreshSuggestedEvent e)
        {
            foreach (var uiCommand in TaskPaneUICommands)
            {
                uiCommand.Refresh();
            }
        }

        /// <summary>
        /// Keeps this instance in the Prism region when it is deactivated instead of discarding it.
        /// </summary>
        public bool KeepAlive => true;

        /// <summary>
        /// Starts true in the constructor.
        /// </summary>
        public bool IsInteractive
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
    }
}
