/*
 * Builds and maintains the list of program-slot entries (AU1 to AU4) that the program manager view
 * shows for the active fitting session, and turns slot selection into active-program changes.
 * Initialize loads the selectable programs once and then calls UpdateProgramSlots, which rebuilds
 * the entries from the per-side configuration or, for a pure active-program switch, only moves the
 * checked mark. Program manager events, label updates, settings requery and represcription updates
 * all feed back into that rebuild. Remote-assistance state decides whether slot commands may run,
 * blocks or releases navigation elements, and can re-send the locally selected slot later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    /// <summary>
    /// View model for the program manager.
    /// </summary>
    [Export(typeof(ProgramManagerViewModel), IsSingleton = false)]
    public class ProgramManagerViewModel : ProgramManagerViewModelBase
    {
        /// <summary>
        /// Ordered slot list: a rebuild takes the first N of these, where N is the largest
        /// MaxSlotCount across sides. A count above four still yields only four entries.
        /// </summary>
        private static readonly ProgramSlot[] AvailableSlots = new[] { ProgramSlot.AU1, ProgramSlot.AU2, ProgramSlot.AU3, ProgramSlot.AU4 };

        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        private readonly Lazy<INavigationManager> navigationManager;
        private readonly ProgramSlotData.Factory programSlotDataFactory;

        /// <summary>
        /// Per-side configuration, replaced only by a full rebuild. GetFirstEmptySlot and
        /// UpdateMultipleProgramsSupported read it, so they must run after it is assigned.
        /// </summary>
        private Sideable<InstrumentPrograms> currentPrograms;
        private ProgramConfig[] availablePrograms;
        /// <summary>
        /// Taken from the program manager on every UpdateProgramSlots call and set locally by
        /// SelectProgramSlot. HandleRemoteAssistanceState re-sends it when SynchronizeActiveProgram
        /// is set.
        /// </summary>
        private ProgramSlot currentSelectedProgram;
        private const string NavigationManagerContext = "ProgramManagerViewModel";

        /// <summary>
        /// A new array on every access. Blocking and releasing both use NavigationManagerContext,
        /// so they act on the same registration.
        /// </summary>
        private IEnumerable<string> ElementsToBlock => new[] { "UndoRedoButton" };

        /// <summary>
        /// Indicates if the current instrument firmware supports multiple programs.
        /// </summary>
        public bool MultipleProgramsNotSupportedOneHI { get; set; }
        /// <summary>
        /// Set together with MultipleProgramsNotSupportedOneHI in UpdateMultipleProgramsSupported,
        /// which never leaves both true.
        /// </summary>
        public bool MultipleProgramsNotSupportedTwoHIs { get; set; }

        /// <summary>
        /// Gets the program slots.
        /// </summary>
        public UICollection<ProgramSlotData> ProgramSlots { get; } = new UICollection<ProgramSlotData>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramManagerViewModel"/> class.
        /// This is a MEF constructor and should not be called directly.
        /// </summary>
        [ImportingConstructor]
        public ProgramManagerViewModel(
            Lazy<IProgramManager> programManager,
            IViewModelSupport viewModelSupport,
            Lazy<IReprescriptionModule> represcriptionModule,
            Lazy<Application.RemoteAssistance.UploadState.IRemoteAssistanceUploadState> remoteAssistanceUploadState,
            Lazy<Application.RemoteAssistance.StateController.IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<INavigationManager> navigationManager,
            ProgramSlotData.Factory programSlotDataFactory)
            : base(viewModelSupport, programManager, remoteAssistanceUploadState, remoteAssistanceStatus)
        {
            this.represcriptionModule = represcriptionModule;
            this.navigationManager = navigationManager;
            this.programSlotDataFactory = programSlotDataFactory;
        }

        #region Methods

        public override void Initialize()
        {
            base.Initialize();

            // Fetched only here and handed to every slot entry on each rebuild, so it must be
            // loaded before UpdateProgramSlots runs.
            availablePrograms = ProgramManager.Value.GetAvailablePrograms(ActiveFittingSessionId);

            UpdateProgramSlots();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            SubscribeToEvent<ProgramLabelsUpdatedEvent>(OnProgramLabelsUpdated);
            SubscribeToEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished);

            SubscribeToReprescriptionModule();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<ProgramLabelsUpdatedEvent>(OnProgramLabelsUpdated);
            UnsubscribeFromEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished);
            // Uses the same Subscriber key that SubscribeToReprescriptionModule registered.
            represcriptionModule.Value.Unsubscribe(Subscriber.ProgramManagerViewModel);
        }

        public override bool ConfirmClosing()
        {
            bool result = base.ConfirmClosing();

            if (result)
            {
                // Slots are marked as closing only when the base agreed to close.
                // OnClosingSessionFinished clears the mark if the close is later canceled.
                foreach (ProgramSlotData data in ProgramSlots)
                {
                    data.IsClosing = true;
                }
            }

            return result;
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Releases the elements that HandleRemoteAssistanceState may have blocked, so they do
            // not stay blocked after the view closes.
            navigationManager.Value.ReleaseElements(ElementsToBlock, NavigationManagerContext);
        }

        public override string HelpId => "Help.11_Selection_ProgramManager";

        private void SubscribeToReprescriptionModule()
        {
            // Asks for a UI update for the two listed represcription causes.
            Subscription subscription = new Subscription()
            {
                Subscriber = Subscriber.ProgramManagerViewModel,
                ReprescriptionMethod = ReprescriptionMethod.UpdateUi,
                KnownCauses = new[] { ReprescriptionCause.ClosingFineTuningAssistantWAlternativeActionStoreNVM, ReprescriptionCause.ReloadNVMFromLocalPc }
            };

            represcriptionModule.Value.Subscribe(subscription);
        }

        /// <summary>
        /// Has two modes. With activeProgramChanged, only the checked marks move to the manager's
        /// active slot. Otherwise the configuration is reloaded, the entries are recreated and
        /// their names refreshed.
        /// </summary>
        private void UpdateProgramSlots(bool activeProgramChanged = false)
        {
            currentSelectedProgram = this.ProgramManager.Value.GetActiveProgram(this.ActiveFittingSessionId);

            if (activeProgramChanged)
            {
                // For the invoker of the command, 'IsChecked' is updated by the ui infrastructure.
                // But for all other slots we need to update it here (event might be fired by the invoker).
                foreach (ProgramSlotData programSlot in ProgramSlots)
                {
                    // Example: if the manager reports AU2 as active, AU2 becomes checked and AU1,
                    // AU3 and AU4 become unchecked.
                    programSlot.ChangeCurrentProgramCommand.IsChecked = programSlot.ProgramSlot == currentSelectedProgram;
                }
            }
            else
            {
                currentPrograms = ProgramManager.Value.GetCurrentConfiguration(ActiveFittingSessionId);

                // The number of configurable slots is determined by which devices are in fitting state.
                int configurableSlotCount = currentPrograms.AsEnumerable().Max(c => c.MaxSlotCount);

                // Computed from currentPrograms, so it must come after the assignment above.
                ProgramSlot firstEmptySlot = GetFirstEmptySlot();

                List<ProgramSlotData> newSlotData = new List<ProgramSlotData>();
                // Example: Left allows 2 slots and Right allows 4, so the maximum is 4 and entries
                // are made for AU1 to AU4. If both sides allow 0, no entries are made.
                foreach (ProgramSlot slot in AvailableSlots.Take(configurableSlotCount))
                {
                    var programSlotDataInstance = programSlotDataFactory.Invoke(
                        slot, availablePrograms, firstEmptySlot,
                        currentPrograms.Left, currentPrograms.Right, base.UiSynchronizationContext);
                    programSlotDataInstance.Initialize();

                    // Each lambda captures the current iteration's slot. CanExecute reads
                    // CanEditOrChangePrograms, which HandleRemoteAssistanceState re-queries
                    // through Refresh.
                    programSlotDataInstance.ChangeCurrentProgramCommand = new UICommand(
                        () => SelectProgramSlot(slot),
                        () => CanEditOrChangePrograms)
                    {
                        Id = slot.ToString(),
                        GraphicKey = slot.ToLocatorName(),
                        IsChecked = slot == currentSelectedProgram
                    };

                    newSlotData.Add(programSlotDataInstance);
                }

                UpdateMultipleProgramsSupported();
                // The flags are updated before the collection is replaced, so bindings that react
                // to the reset already see the new flag values.
                ProgramSlots.Reset(newSlotData);

                // In some scenarios the program names need a refresh even if no physical change has taken place, so pass currentPrograms regardless.
                ProgramSlots.ForEach(slotData => slotData.Update(currentPrograms));
            }
        }

        private void SelectProgramSlot(ProgramSlot slot)
        {
            // Returns early, so a repeated click on the active slot does not reach
            // SetActiveProgram.
            if (currentSelectedProgram == slot)
            {
                // If the slot is already selected, don't need to change.
                return;
            }

            LoggingExtensions.PerformanceAreasLogging?.OnChangingProgram();

            currentSelectedProgram = slot;
            List<ProgramSlotData> newSlotData = ProgramSlots.ToList();
            foreach (ProgramSlotData data in newSlotData)
            {
                // Matches by Id, which UpdateProgramSlots set to slot.ToString().
                data.ChangeCurrentProgramCommand.IsChecked = data.ChangeCurrentProgramCommand.Id == slot.ToString();
            }

            if (newSlotData.Any())
            {
                // If no one is checked, select the first one
                if (!newSlotData.Any(p => p.ChangeCurrentProgramCommand.IsChecked))
                {
                    // Fallback: if the requested slot has no entry, for example AU3 when only two
                    // slots are configurable, the first entry is checked. SetActiveProgram still
                    // receives the requested slot.
                    newSlotData.First().ChangeCurrentProgramCommand.IsChecked = true;
                }
            }
            ProgramManager.Value.SetActiveProgram(ActiveFittingSessionId, slot);
            // The list holds the same entries with updated marks. Resetting re-issues the whole
            // collection to bindings.
            ProgramSlots.Reset(newSlotData);
        }

        /// <summary>
        /// Sets the flags from the slot counts. Example: Left 1 and Right 0 sets OneHI. Left 1 and
        /// Right 1 sets TwoHIs. If either side reports 0, OneHI is set even when both do.
        /// </summary>
        private void UpdateMultipleProgramsSupported()
        {
            // With more than one configurable slot both flags are cleared; otherwise they are set
            // below.
            int maxConfigurableSlotCount = currentPrograms.AsEnumerable().Max(c => c.MaxSlotCount);

            if (maxConfigurableSlotCount > 1)
            {
                MultipleProgramsNotSupportedOneHI = false;
                MultipleProgramsNotSupportedTwoHIs = false;
                return;
            }

            if (currentPrograms.Left.MaxSlotCount == 0 || currentPrograms.Right.MaxSlotCount == 0)
            {
                MultipleProgramsNotSupportedOneHI = true;
                MultipleProgramsNotSupportedTwoHIs = false;
            }
            else
            {
                MultipleProgramsNotSupportedOneHI = false;
                MultipleProgramsNotSupportedTwoHIs = true;
            }
        }

        #endregion

        #region Event handlers

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Ignores events that belong to other fitting sessions.
            if (ActiveFittingSessionId != e.FittingSessionId)
            {
                return;
            }

            // Treated as a pure active-program switch only when no ProgramManagerOperation comes
            // with it. Any operation leads to a full rebuild.
            bool isActiveProgramChanged = e.IsActiveProgramChanged && !e.ProgramManagerOperation.HasValue;
            UpdateProgramSlots(isActiveProgramChanged);
        }

        private void OnProgramLabelsUpdated(ProgramLabelsUpdatedEvent e)
        {
            if (ActiveFittingSessionId != e.FittingSessionId)
            {
                return;
            }

            LoggingExtensions.PerformanceAreasLogging?.OnCustomLabelsUpdated();

            foreach (ProgramSlotData programSlot in ProgramSlots)
            {
                // Labels are refreshed in place, with no rebuild of the entries.
                programSlot.UpdateCustomLabels();
            }
        }

        /// <inheritdoc />
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            if (eventData.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Rebuilds fully, which also re-reads the active program from the manager.
            UpdateProgramSlots();

            if (!RemoteAssistanceStatus.Value.IsOff)
            {
                // While remote assistance is not off, the locally known slot is flagged so
                // HandleRemoteAssistanceState re-applies it once editing is allowed again.
                SynchronizeActiveProgram = true;
            }
        }

        private void OnClosingSessionFinished(ClosingSessionFinishedEvent obj)
        {
            // A canceled close undoes the IsClosing marks set in ConfirmClosing. Other results
            // leave them set.
            if (obj.Result == ClosingSessionFinishedResult.Canceled)
            {
                foreach (ProgramSlotData programSlot in ProgramSlots)
                {
                    programSlot.IsClosing = false;
                }
            }
        }

        /// <summary>
        /// Uses the longest Programs array across sides. Example: lengths 2 and 1 give 2, so AU3 is
        /// returned. A length of 0, or 4 and above, gives the enum's default value.
        /// </summary>
        private ProgramSlot GetFirstEmptySlot()
        {
            // See documentation for InstrumentPrograms.Programs about what "empty" means.
            switch (currentPrograms.AsEnumerable().Max(p => p.Programs.Length))
            {
                case 1:
                    return ProgramSlot.AU2;
                case 2:
                    return ProgramSlot.AU3;
                case 3:
                    return ProgramSlot.AU4;
                default:
                    return default(ProgramSlot);
            }
        }

        protected override void HandleRemoteAssistanceState()
        {
            // Re-queries CanEditOrChangePrograms for bindings before the checks below read it.
            RaisePropertyChanged(nameof(CanEditOrChangePrograms));

            // Refreshes every slot command so its CanExecute is evaluated again under the new
            // remote-assistance state.
            ProgramSlots.ForEach(slotData => ((IUIDataItem)slotData.ChangeCurrentProgramCommand).Refresh());

            if (CanEditOrChangePrograms)
            {
                navigationManager.Value.ReleaseElements(ElementsToBlock, NavigationManagerContext);

                if (SynchronizeActiveProgram)
                {
                    // Re-sends the selected slot once, then clears the flag so later state changes
                    // do not repeat it.
                    ProgramManager.Value.SetActiveProgram(ActiveFittingSessionId, currentSelectedProgram);
                    SynchronizeActiveProgram = false;
                }
            }
            else
            {
                // Blocks the undo/redo button element while programs cannot be edited or changed.
                navigationManager.Value.BlockElements(ElementsToBlock, NavigationManagerContext);
            }

            (GetCommand("MenuAndToolBar.Undo") as UICommand)?.Refresh();
            (GetCommand("MenuAndToolBar.Redo") as UICommand)?.Refresh();
        }

        #endregion
    }
}
