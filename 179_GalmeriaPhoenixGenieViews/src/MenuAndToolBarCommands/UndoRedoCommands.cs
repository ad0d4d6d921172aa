/*
 * Provides Undo and Redo menu and toolbar commands over the undo-redo manager for the current
 * fitting session. Initialize registers the two hierarchical commands and listens only for
 * user-flow readiness. Each ready event sets both capacities to 20 and subscribes to view
 * activation, action-list, context, requery and navigation-state events. Each action-list change
 * rebuilds both subcommand lists, one entry per stored action, where entry n undoes or redoes n
 * steps. The subcommand counts then decide whether the parent commands can execute, unless
 * navigation blocks the undo/redo button.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class UndoRedoCommands : MenuAndToolBarCommandModule
	{
        /// <summary>
        /// Capacity applied per session to both the undo and the redo stacks.
        /// </summary>
        private const int UndoRedoLimit = 20;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Set from NavigationManagerStateChangedEvent; while true, both commands are disabled
        /// regardless of other checks.
        /// </summary>
        private bool isUndoRedoBlocked;
        /// <summary>
        /// Preference read on view activation to decide whether history is cleared.
        /// </summary>
        private readonly PreferencePath customerPreferencePath = new PreferencePath
        {
            Category = "UndoRedo",
            Element = "AutoReset"

        };

		[ImportingConstructor]
        public UndoRedoCommands(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<UndoRedoCommands>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
		{
            this.undoRedoManager = undoRedoManager;
            this.preferenceManager = preferenceManager;
        }

        private HierarchicalUICommand UndoCommand { get; set; }

        private HierarchicalUICommand RedoCommand { get; set; }

        public override void Initialize()
        {
            var undoCommand = new UICommand(ExecuteUndo, CanExecuteUndo);
            UndoCommand = CreateHierarchicalUiCommand("MenuAndToolBar.Undo", undoCommand);
            RegisterCommand(UndoCommand);

            var redoCommand = new UICommand(ExecuteRedo, CanExecuteRedo);
            RedoCommand = CreateHierarchicalUiCommand("MenuAndToolBar.Redo", redoCommand);
            RegisterCommand(RedoCommand);

            SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady, EventThread.MainThread);
        }
        /// <summary>
        /// Applies the same limit to the session of the new fitting context.
        /// </summary>
        private void OnFittingContextChanged(FittingContextChangedEvent e)
        {
            undoRedoManager.Value.SetRedoActionsCapacity(e.Context.FittingSessionId, UndoRedoLimit);
            undoRedoManager.Value.SetUndoActionsCapacity(e.Context.FittingSessionId, UndoRedoLimit);
        }

        private void OnToolBarCommandsRequerySuggested(ToolBarCommandsRequerySuggestedEvent e)
        {
            UndoCommand.Refresh();
            RedoCommand.Refresh();
        }

        /// <summary>
        /// Not-ready events return early; every ready event sets capacities for the current session
        /// and subscribes the remaining handlers.
        /// </summary>
        private void OnUserFlowReady(UserFlowReadyEvent e)
        {
            if (!e.IsReady)
            {
                return; // only needed when user flow become ready
            }

            // The performance sensor times the capacity setup and the subscriptions as one block.
            using (this.Log().CreatePerformanceSensor("EventHandler", $"{typeof(UserFlowReadyEvent).Name}+{typeof(UndoRedoCommands).Name}"))
            {
                string sessionId = FittingSupport.Value.SessionId;
                undoRedoManager.Value.SetRedoActionsCapacity(sessionId, UndoRedoLimit);
                undoRedoManager.Value.SetUndoActionsCapacity(sessionId, UndoRedoLimit);

                SubscribeToEvent<BeforeNewViewActivatedEvent>(
                    OnBeforeNewViewActivated, EventThread.MainThread);
                SubscribeToEvent<UndoRedoActionsChangedEvent>(
                    OnUndoRedoActionsChanged, EventThread.MainThread);
                SubscribeToEvent<FittingContextChangedEvent>(
                    OnFittingContextChanged, EventThread.MainThread);
                SubscribeToEvent<ToolBarCommandsRequerySuggestedEvent>(
                    OnToolBarCommandsRequerySuggested, EventThread.MainThread);
                SubscribeToEvent<NavigationManagerStateChangedEvent>(
                    OnNavigationManagerStateChanged, EventThread.MainThread);
            }
        }

        private void OnBeforeNewViewActivated(BeforeNewViewActivatedEvent e)
        {
            // History is cleared only for MainRegion activations, when the preference equals
            // Disabled and at least one undo or redo subcommand exists; HasAnyActions reflects the
            // last rebuilt lists.
            if (e.TargetRegion == "MainRegion"
                && preferenceManager.Value.GetPreference<UndoRedoResetHistory>(customerPreferencePath) == UndoRedoResetHistory.Disabled
                && HasAnyActions)
            {
                undoRedoManager.Value.Clear(FittingSupport.Value.SessionId);
            }
        }
        
        private void OnUndoRedoActionsChanged(UndoRedoActionsChangedEvent e)
        {
            // The feature flag is read when the event arrives; the rebuild itself is queued on the
            // dispatcher at Normal priority.
            bool isZentatraEnabled = IsFeatureEnabled(FeatureName.Zentatra);
            BeginInvoke(() =>
            {
                FillActions(UndoCommand, e.UndoActionNames, "Undo.SubAction.", ExecuteUndo, isZentatraEnabled);
                FillActions(RedoCommand, e.RedoActionNames, "Redo.SubAction.", ExecuteRedo, isZentatraEnabled);
            }, DispatcherPriority.Normal);
        }

        private void OnNavigationManagerStateChanged(NavigationManagerStateChangedEvent e)
        {
            if (e.ElementNames.Contains("UndoRedoButton"))
            {
                isUndoRedoBlocked = e.IsBlocked;
                UndoCommand.Refresh();
                RedoCommand.Refresh();
            }
        }

        private static void FillActions(
            HierarchicalUICommand parent,
            string[] actions,
            string idPrefix,
            Action<int> executeAction,
            bool zentatraEnabled)
        {
            // A null or empty list clears the subcommands, which also makes the parent's
            // can-execute false.
            if (actions.IsNullOrEmpty())
            {
                parent.Subcommands.Clear();
                parent.Refresh();
                return;
            }

            var menuCommands = new System.Collections.Generic.List<UICommand>();

            // Counting from 1 makes each id and step count the action's position; steps is copied
            // per iteration so each lambda keeps its own value. Example: three actions give ids
            // "Undo.SubAction.1" to "Undo.SubAction.3", and the third calls executeAction(3).
            for (int i = 1; i <= actions.Length; i++)
            {
                int steps = i;
                UICommand command;
                string sideString = UndoRedoActionHelper.GetUndoRedoSidesString(actions[steps - 1]);
                
                if (zentatraEnabled)
                {
                    // An unparsable side string falls back to CommandSide.None instead of failing.
                    if (!Enum.TryParse(sideString, out CommandSide parsedSide))
                    {
                        parsedSide = CommandSide.None;
                    }

                    command = new SidedUICommand(() => executeAction(steps))
                    {
                        Id = idPrefix + steps,
                        Side = parsedSide
                    };
                }
                else
                {
                    command = new UICommand(() => executeAction(steps))
                    {
                        Id = idPrefix + steps
                    };
                }

                // The label is produced later by the delegate, from the captured actions array.
                command.SetResourceLabelDelegate(() => GetUndoRedoDescription(actions[steps - 1], zentatraEnabled));
                menuCommands.Add(command);
            }

            // Replaces the whole list, so entries from an earlier event never linger.
            parent.Subcommands.Reset(menuCommands);
            parent.Refresh();
        }

        private static string GetUndoRedoDescription(string undoRedoActionName, bool zentatraEnabled)
        {
            // The action number is removed from the label only when Zentatra is off.
            return UndoRedoActionHelper.GetLocalizedUndoRedoString(undoRedoActionName, removeActionNumber: !zentatraEnabled);
        }

        private bool CanExecuteRedo()
        {
            if (isUndoRedoBlocked)
            {
                return false;
            }
            // Requires the registered command to be executable, at least one redo entry and a view
            // that is not busy.
            return CanExecute("MenuAndToolBar.Redo") &&
                   RedoCommand.Subcommands.Count > 0 &&
                   !IsCurrentViewBusy;
        }

        private void ExecuteRedo()
        {
            // The plain Redo command steps back one action, the same as the first subcommand.
            ExecuteRedo(1);
        }

        private void ExecuteRedo(int steps)
        {
            undoRedoManager.Value.Redo(FittingSupport.Value.SessionId, steps);
        }

        private bool CanExecuteUndo()
        {
            if (isUndoRedoBlocked)
            {
                return false;
            }

            // Same conditions as redo, applied to the undo entries.
            return CanExecute("MenuAndToolBar.Undo") &&
                   UndoCommand.Subcommands.Count > 0 &&
                   !IsCurrentViewBusy;
        }

        private void ExecuteUndo()
        {
            ExecuteUndo(1);
        }

        private void ExecuteUndo(int steps)
        {
            undoRedoManager.Value.Undo(FittingSupport.Value.SessionId, steps);
        }

        /// <summary>
        /// Based on the subcommand lists, not a direct query of the manager.
        /// </summary>
        private bool HasAnyActions => UndoCommand.Subcommands.Count > 0 || RedoCommand.Subcommands.Count > 0;
    }
}
