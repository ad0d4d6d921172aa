/*
 * Drives a fine-tuning assistant panel for one active fitting session. An abstract view model base
 * tracks the selectable ear sides and whether the assistant is available: it is unavailable when
 * tinnitus support reports the microphone muted in program slot A. It rebuilds its Categories
 * whenever a relevant event for the active session arrives, unless the view is closing.
 * AddCommands builds the undo command and Categories and fills the side list through
 * UpdateAvailableSides. Solutions turns side-paired solutions into recommended and additional
 * display groups, clearing graph highlights through a callback first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant {
    /// <summary>
    /// Subclasses supply the closing flag, the name of the undo command to look up, and how a
    /// side's highlighted graph area is removed; the base calls that removal whenever availability
    /// or content changes.
    /// </summary>
    public abstract class FineTuningAssistantViewModelBase : PhoenixViewModelBase {
        public abstract bool IsClosing {
            get;
            set;
        }
        public abstract string UndoCommandName {
            get;
        }
        public abstract void RemoveHighlightedAreaOnGraph(StrictSide side);
        protected FineTuningAssistantViewModelBase(
            FineTuningAssistantSolutionFactory.Factory fineTuningAssistantSolutionFactory,
            IViewModelSupport viewModelSupport,
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IFineTuningAssistantUsageLogging> usageLogger)
            : base(viewModelSupport) {
            this.fineTuningAssistantSolutionFactory = fineTuningAssistantSolutionFactory;
            this.viewModelSupport = viewModelSupport;
            this.fineTuningAssistantManager = fineTuningAssistantManager;
            this.selectionSupport = selectionSupport;
            this.usageLogger = usageLogger;
            this.tinnitusSupport = tinnitusSupport;
            this.trimmerManager = trimmerManager;
        }

        public bool IsAvailable {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public HierarchicalUICommand UndoCommand { get; set; }
        public Categories Categories { get; set; }

        /// <summary>
        /// The performance sensor is disposed at the end of the using block, so it measures the
        /// whole initialization including the base call.
        /// </summary>
        public override void Initialize() {
            using (this.Logger<FineTuningAssistantViewModelBase>().CreatePerformanceSensor("FineTuningAssistantManager", "UI:Initialize")) {
                base.Initialize();
                IsClosing = false;

                // These are named predicates that other UI code can query; they evaluate the noise
                // management trimmers lazily each time they are asked.
                viewModelSupport.ConditionCatalog.Value.RegisterCondition(
                    HasNoiseManagementAvailableName, x => this.HasNoiseManagementAvailable());
                viewModelSupport.ConditionCatalog.Value.RegisterCondition(
                    IsNoiseManagementOffName, x => this.IsNoiseManagementOff());

                // Shows the selected-frequency-range curve for every side in availableSides, which
                // UpdateAvailableSides fills from the selection support.
                foreach (var side in availableSides) {
                    this.ToggleHighLightedGraph(side, true);
                }

                this.UpdateIsAvailable();
            }
        }

        /// <summary>
        /// Setting IsClosing first makes every event handler below ignore late events while the
        /// teardown runs.
        /// </summary>
        public override void CleanupAfterClosing() {
            using (this.Logger<FineTuningAssistantViewModelBase>().CreatePerformanceSensor("FineTuningAssistantManager", "UI:CleanupAfterClosing")) {
                base.CleanupAfterClosing();
                IsClosing = true;

                viewModelSupport.ConditionCatalog.Value.UnregisterCondition(HasNoiseManagementAvailableName);

                // For each side, the highlighted area is removed before the curve itself is
                // hidden.
                foreach (var side in availableSides) {
                    RemoveHighlightedAreaOnGraph(side);
                    ToggleHighLightedGraph(side, false);
                }
            }
        }

        protected override void AddCommands() {
            base.AddCommands();

            // The side list has to exist before Categories is initialized below, because
            // Categories receives the array.
            UpdateAvailableSides();
            var cmd = GetCommand(UndoCommandName);
            UndoCommand = new HierarchicalUICommand(cmd, viewModelSupport.EventAggregator) {
                Id = ((UIDataItem)cmd).Id,
                LabelKey = ((UIDataItem)cmd).LabelKey,
                DescriptionKey = ((UIDataItem)cmd).DescriptionKey,
                GraphicKey = "Action.Undo",
            };
            
            // Categories gets RemoveHighlightedAreaOnGraph as a callback, so it can clear
            // highlights itself; highlights are also cleared here before its first initialization.
            Categories = new Categories(this.RemoveHighlightedAreaOnGraph, fineTuningAssistantSolutionFactory, fineTuningAssistantManager, usageLogger);
            foreach (var side in availableSides) {
                this.RemoveHighlightedAreaOnGraph(side);
            }
            Categories.Initialize(this.ActiveFittingSessionId, availableSides);
        }

        protected override void SubscribeToEvents() {
            base.SubscribeToEvents();
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(this.OnProgramManagerStateChanged);
            this.SubscribeToEvent<ReprescriptionCompletedEvent>(this.OnReprescriptionCompletedEvent);
            this.SubscribeToEvent<UndoRedoActionsChangedEvent>(this.OnUndoRedoActionsChangedEvent);
            this.SubscribeToEvent<SelectionChangedEvent>(this.OnSelectionChangedEvent);
            this.SubscribeToEvent<MicrophoneMutedStateChangedEvent>(OnMicrophoneMutedStateChanged);
            this.SubscribeToEvent<TrimmerChangedEvent>(this.TrimmerChangedEvent);
        }

        protected override void UnsubscribeFromEvents() {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<ReprescriptionCompletedEvent>(OnReprescriptionCompletedEvent);
            UnsubscribeFromEvent<UndoRedoActionsChangedEvent>(OnUndoRedoActionsChangedEvent);
            UnsubscribeFromEvent<SelectionChangedEvent>(this.OnSelectionChangedEvent);
            UnsubscribeFromEvent<MicrophoneMutedStateChangedEvent>(OnMicrophoneMutedStateChanged);
            UnsubscribeFromEvent<TrimmerChangedEvent>(this.TrimmerChangedEvent);
        }

        /// <summary>
        /// The sides are refreshed before reinitializing, because a selection change can add or
        /// remove an ear.
        /// </summary>
        private void OnSelectionChangedEvent(SelectionChangedEvent e) {
            if (e.FittingSessionId == this.ActiveFittingSessionId &&
                !this.IsClosing) {
                UpdateAvailableSides();
                Categories.ReInitialize(availableSides);
            }
        }

        /// <summary>
        /// Categories is rebuilt only when a stack shrank. Example: undo 3 to 2 after an undo, or
        /// redo 1 to 0 after a new action, triggers it; undo 2 to 3 with redo staying 0 does not.
        /// </summary>
        private void OnUndoRedoActionsChangedEvent(UndoRedoActionsChangedEvent e) {
            if (e.FittingSessionId == ActiveFittingSessionId && !IsClosing) {
                var undoCount = e.UndoActionNames.Count();
                var redoCount = e.RedoActionNames.Count();

                // When both stacks are empty the stored counts are left unchanged rather than
                // reset to zero.
                if (redoCount == undoCount && undoCount == 0)
                    return;

                if (undoCount < undoStackCount || redoCount < redoStackCount) {
                    Categories.ReInitialize(availableSides);
                }

                undoStackCount = undoCount;
                redoStackCount = redoCount;
            }
            // Runs for every event, including those for other sessions or while closing, so WPF
            // re-evaluates command CanExecute states such as the undo button.
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnReprescriptionCompletedEvent(ReprescriptionCompletedEvent e) {
            if (e.FittingSessionId == ActiveFittingSessionId && !IsClosing) {
                Categories.ReInitialize(availableSides);
            }
        }

        private void TrimmerChangedEvent(TrimmerChangedEvent e) {
            if (e.FittingSessionId == ActiveFittingSessionId && !IsClosing) {
                Categories.ReInitialize(availableSides);
            }
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e) {
            // Only a change of the active program counts; other program manager state changes are
            // ignored.
            if (e.FittingSessionId == ActiveFittingSessionId && e.IsActiveProgramChanged && !IsClosing) {
                Categories.ReInitialize(availableSides);

                // If the assistant is unavailable, highlights that the reinitialization may have
                // left are removed again.
                if (!IsAvailable) {
                    foreach (var side in availableSides) {
                        RemoveHighlightedAreaOnGraph(side);
                    }
                }
            }
        }

        private void OnMicrophoneMutedStateChanged(MicrophoneMutedStateChangedEvent e) {
            if (e.FittingSessionId == ActiveFittingSessionId && !IsClosing) {
                UpdateIsAvailable();
            }
        }

        /// <summary>
        /// The order matters: sides first, then availability, then Categories, which is rebuilt
        /// with the fresh side array.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData) {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            if (eventData.FittingSessionId == ActiveFittingSessionId && !IsClosing) {
                UpdateAvailableSides();
                UpdateIsAvailable();
                Categories.ReInitialize(availableSides);
            }
        }

        /// <summary>
        /// ToArray takes a snapshot, so later changes in the selection support are only seen on the
        /// next call; each listed side's curve is shown again.
        /// </summary>
        private void UpdateAvailableSides() {
            availableSides = selectionSupport.Value.AvailableSides.ToArray();
            foreach (var side in availableSides) {
                ToggleHighLightedGraph(side, true);
            }
        }

        private void ToggleHighLightedGraph(StrictSide side, bool showCurve) {
            this.PublishEvent(new ToggleHighlightedCurveEvent() {
                FittingSessionId = ActiveFittingSessionId,
                CurveType = UiCurveType.SelectedFrequencyRange,
                Side = side,
                ShowCurve = showCurve
            });
        }

        /// <summary>
        /// Example: tinnitus not supported gives available; supported with the microphone muted in
        /// slot A gives unavailable and clears every side's highlight.
        /// </summary>
        private void UpdateIsAvailable() {
            var sessionId = ActiveFittingSessionId;
            if (!tinnitusSupport.Value.IsTinnitusSupported(sessionId))
                this.IsAvailable = true;
            else {
                // Program slot A is the only slot checked here.
                var activeSlot = ProgramSlot.A;

                bool isMuted = this.tinnitusSupport.Value.IsMicrophoneMuted(this.ActiveFittingSessionId, activeSlot);
                this.IsAvailable = !isMuted;
            }

            if (!IsAvailable) {
                foreach (var side in availableSides) {
                    this.RemoveHighlightedAreaOnGraph(side);
                }
            }
        }

        /// <summary>
        /// True if at least one noise management trimmer is writable; with no trimmers at all, All
        /// returns true and this returns false.
        /// </summary>
        private bool HasNoiseManagementAvailable() {
            return !GetNoiseManagementTrimmer().All(t => t.IsReadOnly);
        }

        /// <summary>
        /// With no trimmers found, All returns true, so noise management counts as off.
        /// </summary>
        private bool IsNoiseManagementOff() {
            return GetNoiseManagementTrimmer().All(t => t.Value == "Off");
        }

        private IEnumerable<Trimmer> GetNoiseManagementTrimmer() {
            // Queries the binaural NoiseSuppression/NoiseManagement trimmers of program slot A,
            // then reads their current values for the active session.
            var trimmerPath = TrimmerPath.CreateBinaural(SystemPart.Program, ProgramSlot.A, "NoiseSuppression", "NoiseManagement");
            var paths = trimmerManager.Value.QueryTrimmerPaths(ActiveFittingSessionId, trimmerPath);
            return trimmerManager.Value.GetTrimmers(ActiveFittingSessionId, paths);
        }

        private const string HasNoiseManagementAvailableName = "HasNoiseManagementAvailable";
        private const string IsNoiseManagementOffName = "IsNoiseManagementOff";
        protected readonly Lazy<IFineTuningAssistantManager> fineTuningAssistantManager;
        protected readonly Lazy<IFineTuningAssistantUsageLogging> usageLogger;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly FineTuningAssistantSolutionFactory.Factory fineTuningAssistantSolutionFactory;
        private readonly IViewModelSupport viewModelSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Refilled by UpdateAvailableSides and passed to Categories on every rebuild.
        /// </summary>
        private StrictSide[] availableSides;
        /// <summary>
        /// Last seen undo and redo stack sizes, compared with the next event to detect shrinking
        /// stacks.
        /// </summary>
        private int undoStackCount;
        private int redoStackCount;
    }

    /// <summary>
    /// Holds the observable solution groups bound by the UI and rebuilds them each time
    /// ReInitialize is called with a new selection.
    /// </summary>
    public class Solutions : NotifyPropertyChanged {
        public Solutions(Action<StrictSide> clearHighlightedGraphs, FineTuningAssistantSolutionFactory.Factory fineTuningAssistantSolutionFactory) {
            ClearHighlightedGraphs = clearHighlightedGraphs;
            this.fineTuningAssistantSolutionFactory = fineTuningAssistantSolutionFactory; 
            // Both group commands call the same handler; the bool? argument, not the command id,
            // decides whether the items are shown as expanded or collapsed.
            FineTuningAssistantSolutions = new FineTuningAssistantSolutions() {
                RecommendedSolutionItems = new ObservableCollection<FineTuningAssistantSolutionUIDataItems>(),
                AdditionalSolutionItems = new FineTuningAssistantSolutionGroupUiData() {
                    Id = "Additional",
                    LabelKey = "String.FineTuningAssistant.Suggestion.Header",
                    IsExpandable = true,
                    IsExpanded = false,
                    GroupExpandedCommand = new UICommand<bool?>(this.AdditionalItemsExpandedChanged) { Id = "additionalItemsExpanded" },
                    GroupCollapsedCommand = new UICommand<bool?>(this.AdditionalItemsExpandedChanged) { Id = "additionalItemsCollapsed" },
                },
            };
        }

        /// <summary>
        /// A null state is ignored. Recommended items get the opposite flag from additional items.
        /// </summary>
        private void AdditionalItemsExpandedChanged(bool? newExpandedState) {
            if (!newExpandedState.HasValue)
                return;

            void AdditionalItemsVisibilityChanged() {
                foreach (var item in this.FineTuningAssistantSolutions.AdditionalSolutionItems.Items) {
                    if (item == null || item.Items == null)
                        continue;

                    foreach (var data in item.Items) {
                        data.ItemVisibilityChanged(newExpandedState.Value);
                    }
                }
            }

            void RecommendedItemsVisibilityChanged() {
                foreach (var item in this.FineTuningAssistantSolutions.RecommendedSolutionItems) {
                    if (item == null || item.Items == null)
                        continue;

                    foreach (var data in item.Items) {
                        data.ItemVisibilityChanged(!newExpandedState.Value); // True when collapsed, false when expanded
                    }
                }
            }

            // In both branches the group receiving false is handled before the group receiving
            // true: on expand, recommended (false) then additional (true); on collapse, additional
            // (false) then recommended (true).
            if (newExpandedState.Value) {
                RecommendedItemsVisibilityChanged();
                AdditionalItemsVisibilityChanged();
            }
            else {
                AdditionalItemsVisibilityChanged();
                RecommendedItemsVisibilityChanged();
            }
        }

        public FineTuningAssistantSolutions FineTuningAssistantSolutions {
            get { return GetBackingValue<FineTuningAssistantSolutions>(); }
            set { SetBackingValue<FineTuningAssistantSolutions>(value); }
        }

        /// <summary>
        /// Stores the selection context so the factory can build items for the chosen category,
        /// topic and complaint.
        /// </summary>
        public void ReInitialize(string sessionId, StrictSide[] availableSides, Category selectedCategory, Topic selectedTopic, Complaint selectedComplaint, Sideable<Solution>[] solutions) {
            activeFittingSessionId = sessionId;
            this.availableSides = availableSides;
            this.selectedCategory = selectedCategory;
            this.selectedTopic = selectedTopic;
            this.selectedComplaint = selectedComplaint;

            // Highlights are cleared for every side before anything is rebuilt; a null callback is
            // skipped.
            foreach (var side in availableSides)
                ClearHighlightedGraphs?.Invoke(side);

            // Null solutions reset the groups and forget currentSolutions, so the next non-null
            // call is flagged as updated.
            if (solutions == null) {
                ClearSolutions();
                return;
            }

            var factory = fineTuningAssistantSolutionFactory(activeFittingSessionId, this.availableSides, this.selectedCategory, this.selectedTopic, this.selectedComplaint);

            // The left solution's priority decides when a left solution exists; otherwise the
            // right one's does.
            var recommendedSolutions = solutions.Where(x => (x.Left ?? x.Right).Priority == "Recommended");
            // Everything not recommended becomes additional; the deferred Where is re-run for each
            // Contains check.
            var additionalSolutions = solutions.Where(x => !recommendedSolutions.Contains(x));

            var recommendedSolutionDataItems = CreateSolutionItems(recommendedSolutions, factory);
            // A single empty placeholder keeps the recommended collection from being empty.
            if (!recommendedSolutionDataItems.Any())
                recommendedSolutionDataItems.Add(new FineTuningAssistantSolutionUIDataItems());

            // True if there were no earlier solutions or any earlier id pair is missing from the
            // new set. Example: old "a-" and "bb", new "bb" only gives true; adding a new pair
            // while keeping all old ones gives false.
            this.FineTuningAssistantSolutions.IsContentUpdated = currentSolutions == null || !currentSolutions.All(x => solutions.FirstOrDefault(y => (GetConcatenatedSolutionId(y)) == (GetConcatenatedSolutionId(x))) != null);
            currentSolutions = solutions;

            // Recommended items are replaced wholesale; the additional group is reset and
            // refreshed below.
            this.FineTuningAssistantSolutions.RecommendedSolutionItems.Clear();
            this.FineTuningAssistantSolutions.RecommendedSolutionItems.AddRange(recommendedSolutionDataItems);


            var additionalSolutionDataItems = CreateSolutionItems(additionalSolutions, factory);
            this.FineTuningAssistantSolutions.AdditionalSolutionItems.Items.Reset(additionalSolutionDataItems);
            this.FineTuningAssistantSolutions.AdditionalSolutionItems.Refresh();
            // Re-applies the current expanded state so the freshly created items get the right
            // visibility.
            this.FineTuningAssistantSolutions.AdditionalSolutionItems.GroupExpandedCommand.Execute(this.FineTuningAssistantSolutions.AdditionalSolutionItems.IsExpanded);
        }

        /// <summary>
        /// Produces one outer item per solution. It holds either one combined entry or separate
        /// right and left entries, the latter created with the factory flag set to true.
        /// </summary>
        private static List<FineTuningAssistantSolutionUIDataItems> CreateSolutionItems(IEnumerable<Sideable<Solution>> solutions, FineTuningAssistantSolutionFactory factory) {
            var dataItems = new List<FineTuningAssistantSolutionUIDataItems>();

            foreach (var solution in solutions) {
                var leftExists = solution.Left?.Id != null;
                var rightExists = solution.Right?.Id != null;

                // Example: left id 5 and right id 5 are linked, giving one entry. Only one side
                // present gives one entry. Both present with different ids but equal Type also
                // gives one entry. Different ids and different types are split into two.
                var solutionIsLinked = leftExists && rightExists && (solution.Left?.Id == solution.Right?.Id);
                var solutionIsDifferent = (leftExists && rightExists && solution.Left.Type == solution.Right.Type) || (!leftExists && rightExists) || (leftExists && !rightExists);

                var dataContainer = (solutionIsLinked || solutionIsDifferent) ? new[] { factory.CreateSolution(solution, false) } :
                       new[] { factory.CreateSolution(new Sideable<Solution>() { Right = solution.Right }, true),
                               factory.CreateSolution(new Sideable<Solution>() { Left = solution.Left }, true) };

                var outer = new FineTuningAssistantSolutionUIDataItems() {
                    Items = dataContainer
                };

                dataItems.Add(outer);
            }

            return dataItems;
        }

        /// <summary>
        /// Example: left id "x" and no right solution gives "x-"; both missing gives "--".
        /// </summary>
        private string GetConcatenatedSolutionId(Sideable<Solution> solution) {
            return $"{solution.Left?.Id??"-"}{solution.Right?.Id?? "-"}";
        }

        public Action<StrictSide> ClearHighlightedGraphs { get; set; }

        /// <summary>
        /// Also collapses the additional group so the next content starts collapsed.
        /// </summary>
        public void ClearSolutions() {
            this.FineTuningAssistantSolutions.RecommendedSolutionItems.Clear();
            this.FineTuningAssistantSolutions.AdditionalSolutionItems.Items.Clear();
            this.FineTuningAssistantSolutions.AdditionalSolutionItems.IsExpanded = false;
            currentSolutions = null;
        }

        private string activeFittingSessionId;
        private StrictSide[] availableSides;
        private Category selectedCategory;
        private Topic selectedTopic;
        private Complaint selectedComplaint;
        private readonly FineTuningAssistantSolutionFactory.Factory fineTuningAssistantSolutionFactory;
        /// <summary>
        /// Previous solution set, used only to compute IsContentUpdated on the next ReInitialize.
        /// </summary>
        private Sideable<Solution>[] currentSolutions;
    }
}
