/*
 * Shows the four program slots of the current fitting session as one list of left/right rows,
 * keeps one row checked as the current slot, and drives add, edit, copy, delete and
 * move-up/move-down through the program manager service. Each user operation first records an undo
 * snapshot, stores the slot to select afterwards in newSlotToSelect, and then calls the service. A
 * later ProgramManagerStateChangedEvent for the same session runs Update, which rebuilds the rows,
 * custom labels and accessory info, re-checks a slot and runs any deferred continueWithAction
 * once. Swaps add a temporary subscription that clears IsSwappingPrograms when the swap succeeds
 * or fails, keeping the move commands disabled in between. InitializeTool must run before any
 * rebuild, because it fills availablePrograms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.UploadState;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
// using Galmeria.Phoenix.BusinessLogic.ProgramManager.SlotNamesSelector;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.CommonUI.LoggingExtensions;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    [Export(new[] { typeof(ProgramManagerViewModelOld) }, IsSingleton = false)]
    public class ProgramManagerViewModelOld : PhoenixViewModelBase
    {
        // Resource keys for undo/redo action names, formatted by UndoRedoActionHelper with slot
        // display keys as parameters; the swap key takes two slot parameters, the others one.
        private const string UndoRedoFormatAdd = "String.UndoRedo.ProgramManager.Add.Format(ProgramSlot)";
        private const string UndoRedoFormatCopy = "String.UndoRedo.ProgramManager.Copy.Format(ProgramSlot)";
        private const string UndoRedoFormatDelete = "String.UndoRedo.ProgramManager.Delete.Format(ProgramSlot)";
        private const string UndoRedoFormatEdit = "String.UndoRedo.ProgramManager.Edit.Format(ProgramSlot)";
        private const string UndoRedoFormatChangeRationale = "String.UndoRedo.ProgramManager.EditRationale.Format(ProgramSlot)";
        private const string UndoRedoFormatSwap = "String.UndoRedo.ProgramManager.Swap.Format(ProgramSlot1.ProgramSlot2)";
        // Prefix that, combined with a slot's locator name, forms the parameter passed with the
        // undo/redo format keys.
        private const string ProgramSlotPrefix = "String.Common.ProgramSlot.";
        private const string InternalCommentHeaderKey = "String.ProgramManager.ProgramOptions.InternalComment.Header";
        private const string AccessoryInfoKey = "String.ProgramManager.AccessoryInfo";
        // Row i of ProgramList, entry i of CustomLabels and availableSlots[i] all refer to the
        // same slot, so every per-slot loop runs over these four entries; an index of 4 or more
        // would be out of range here.
        private static readonly ProgramSlot[] availableSlots = new[] { ProgramSlot.Program1, ProgramSlot.Program2, ProgramSlot.Program3, ProgramSlot.Program4 };

        // True from the start of SwapPrograms until a matching swap result event or any state
        // change for this session; while set, both move commands report that they cannot execute.
        private bool isSwappingPrograms;
        // Slot to check after the next list rebuild; set before each service call and cleared once
        // UpdateProgramList has used it.
        private ProgramSlot? newSlotToSelect;
        // Edit deferred by AddOrEditProgram; run once at the end of the next UpdateProgramList.
        private Action continueWithAction;
        // Larger MaxSlotCount of the two sides; copying is allowed only while numberOfPrograms is
        // below this.
        private int maxPrograms;
        // Larger program count of the two sides, e.g. 3 on the left and 2 on the right gives 3;
        // rows below this index hold programs, and the next add or copy goes to
        // availableSlots[numberOfPrograms].
        private int numberOfPrograms;
        // Per-side configuration re-read at the start of every Update and shared by the rows, the
        // custom labels and the accessory check.
        private Sideable<InstrumentPrograms> currentPrograms;

        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IRemoteAssistanceUploadState> remoteAssistanceUploadState;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IProgramChangeInfoSupport> programChangeInfoSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IReprescriptionModule> represcriptionModule;

        // Refreshed only in InitializeTool, not on each Update, so a state change reuses the list
        // read at the last initialization or requery.
        protected ProgramConfig[] availablePrograms;
        protected readonly Lazy<IUndoRedoManager> undoRedoManager;
        protected readonly Lazy<ISortingService> sortingService;
        protected readonly Lazy<ISelectionSupport> selectionSupport;
        protected readonly Lazy<ICustomLabels> customLabelsService;

        public IUICommand CopyCommand { get; private set; }

        public IUICommand DeleteCommand { get; private set; }

        public IUICommand MoveUpCommand { get; private set; }

        public IUICommand MoveDownCommand { get; private set; }

        [LanguageChangeAware]
        public string InternalCommentHeaderText => InternalCommentHeaderKey.GetString();

        public AutoPhoneData AutoPhone { get; }

        // Copy, delete and both move commands, so RefreshCommands can re-evaluate their
        // can-execute state together.
        private readonly List<IUICommand> allCommands = new List<IUICommand>();

        public UICollection<ProgramSlotDataOld> ProgramList { get; } = new UICollection<ProgramSlotDataOld>();

        public UICollection<CustomLabelData> CustomLabels { get; } = new UICollection<CustomLabelData>();

        public UIDataItem AccessoryInfo
        {
            get => GetBackingValue<UIDataItem>();
            private set => SetBackingValue(value);
        }

        // Cleared when either side of any row starts selecting a program; set back to true on
        // Initialize and on each state change for this session.
        public bool ProgramSettingNotInProgress
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        [ImportingConstructor]
        public ProgramManagerViewModelOld(
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISortingService> sortingService,
            Lazy<IRemoteAssistanceUploadState> remoteAssistanceUploadState,
            Lazy<ICustomLabels> customLabelsService,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IProgramChangeInfoSupport> programChangeInfoSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IReprescriptionModule> represcriptionModule,
            AutoPhoneData.Factory autoPhoneDataFactory)
            : base(viewModelSupport)
        {
            this.undoRedoManager = undoRedoManager;
            this.programManager = programManager;
            this.sortingService = sortingService;
            this.remoteAssistanceUploadState = remoteAssistanceUploadState;
            this.customLabelsService = customLabelsService;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.programChangeInfoSupport = programChangeInfoSupport;
            this.programInfoProvider = programInfoProvider;
            this.represcriptionModule = represcriptionModule;
            AutoPhone = autoPhoneDataFactory();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The first build starts from the program that is active on the device, and rebuilds
            // the custom labels from scratch.
            InitializeTool(resetToActiveProgram: true);
            ProgramSettingNotInProgress = true;
        }

        public override bool ConfirmClosing()
        {
            // Pending custom label edits are flushed only when the base class lets the view close.
            var result = base.ConfirmClosing();

            if (result)
            {
                foreach (var customLabelData in CustomLabels)
                {
                    customLabelData.Flush();
                }
            }

            return result;
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // A requery keeps the row that is currently checked instead of jumping back to the
            // active program.
            InitializeTool(resetToActiveProgram: false);
        }

        private void InitializeTool(bool resetToActiveProgram)
        {
            if (resetToActiveProgram)
            {
                newSlotToSelect = programManager.Value.GetActiveProgram(fittingSupport.Value.SessionId);
            }

            availablePrograms = programManager.Value.GetAvailablePrograms(fittingSupport.Value.SessionId);

            // On the first initialization labels are rebuilt from scratch, so UpdateCustomLabel adds
            // one new entry per slot in index order; a requery updates the existing entries in place.
            if (resetToActiveProgram)
            {
                CustomLabels.Clear();
            }
            AutoPhone.Initialize();

            // Update reads availablePrograms, so it has to come after the fetch above.
            Update();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // Can-execute delegates read the checked row and the program counts, so
            // RefreshCommands must run after each rebuild for the buttons to show the right state.
            CopyCommand = new UICommand(CopyProgram, CanCopyProgram)
            {
                Id = $"{nameof(CopyProgram)}",
                LabelKey = "String.ProgramManager.Command.CopyProgram.Label"
            };
            DeleteCommand = new UICommand(DeleteProgram, CanDeleteProgram)
            {
                Id = $"{nameof(DeleteProgram)}",
                LabelKey = "String.ProgramManager.Command.DeleteProgram.Label"
            };
            // Step -1 moves the checked slot one index toward Program1 and +1 one index away; both
            // use the same swap logic.
            MoveUpCommand = new UICommand(() => SwapPrograms(-1), () => CanSwapPrograms(-1))
                {Id = "MoveUpProgram"};
            MoveDownCommand = new UICommand(() => SwapPrograms(1), () => CanSwapPrograms(1))
                {Id = "MoveDownProgram"};
            allCommands.Add(CopyCommand);
            allCommands.Add(DeleteCommand);
            allCommands.Add(MoveDownCommand);
            allCommands.Add(MoveUpCommand);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramChangedEvent);
            this.SubscribeToEvent<ProgramLabelsUpdatedEvent>(ProgramLabelsUpdated);
            this.SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            this.SubscribeToEvent<RemoteAssistanceFlushStateComputedEvent>(OnRemoteAssistanceFlushStateComputed);
            this.SubscribeToEvent<RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChanged);

            SubscribeToReprescriptionModule();
            AutoPhone.SubscribeToEvents();
        }

        private void SubscribeToReprescriptionModule()
        {
            // Registers this view model with the represcription module for the two listed causes;
            // the registration is removed under the same subscriber value in
            // UnsubscribeFromEvents.
            Subscription subscription = new Subscription
            {
                Subscriber = Subscriber.ProgramManagerOld,
                ReprescriptionMethod = ReprescriptionMethod.SuggestedRotationOfCurrentProgram,
                KnownCauses = new[]
                {
                    ReprescriptionCause.LabelsChangedOnCurrentProgram,
                    ReprescriptionCause.ProgramChangedInvalidatingSuggestedProgram
                }
            };
            represcriptionModule.Value.Subscribe(subscription);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            base.UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramChangedEvent);
            base.UnsubscribeFromEvent<ProgramLabelsUpdatedEvent>(ProgramLabelsUpdated);
            base.UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            base.UnsubscribeFromEvent<RemoteAssistanceFlushStateComputedEvent>(OnRemoteAssistanceFlushStateComputed);
            base.UnsubscribeFromEvent<RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChanged);

            represcriptionModule.Value.Unsubscribe(Subscriber.ProgramManagerOld);
            AutoPhone.UnsubscribeFromEvents();
            // The rows hold references to this view model through their ProgramSelectionStarted
            // handlers, so the handlers are removed here as well as on every list reset.
            UnsubscribeFromProgramList();
        }

        private void UnsubscribeFromProgramList()
        {
            foreach (var program in ProgramList)
            {
                if (program.Left != null)
                {
                    program.Left.ProgramSelectionStarted -= OnProgramStartSelecting;
                }

                if (program.Right != null)
                {
                    program.Right.ProgramSelectionStarted -= OnProgramStartSelecting;
                }
            }
        }

        public override string HelpId => "Help.11_Selection_ProgramManager";

        [LanguageChangeAware]
        private void Update()
        {
            // Must come first: the program list, the custom labels and the accessory info all read
            // currentPrograms.
            currentPrograms = programManager.Value.GetCurrentConfiguration(fittingSupport.Value.SessionId);
            UpdateProgramList();
            UpdateCustomLabels();
            UpdateAccessoryInfo();
        }

        private void UpdateProgramList()
        {
            // Remembers the checked row before the list is replaced, so the same slot Id can be
            // checked again after the rebuild.
            ProgramSlotDataOld itemToChange = ProgramList.FirstOrDefault(p => p.ChangeCurrentProgramCommand.IsChecked);
            maxPrograms = Math.Max(currentPrograms.Left.MaxSlotCount, currentPrograms.Right.MaxSlotCount);
            var leftConfig = currentPrograms.Left.Programs;
            var rightConfig = currentPrograms.Right.Programs;
            numberOfPrograms = Math.Max(leftConfig.Length, rightConfig.Length);
            var programChangeAllowed = programChangeInfoSupport.Value.ProgramChangeEnabledBinaurally();
            var newProgramList = new List<ProgramSlotDataOld>();
            for (var i = 0; i < availableSlots.Length; i++)
            {
                var slot = availableSlots[i];
                var slotName = slot.ToLocatorName();
                // Candidates for a slot are the available programs whose PossibleSlots include it,
                // sorted by program name through the sorting service under the
                // "ProgramManager.Programs" key.
                var slotPrograms = availablePrograms.Where(program => program.PossibleSlots.Contains(slot)).ToList();

                var sortedPrograms =
                    sortingService.Value.Sort("ProgramManager.Programs", slotPrograms.ToList(), p => p.ProgramValue.Name, p => p.ProgramValue.Name, false).ToList();
                //If any of the sides has config: configure it as normal program setting which may still be invalid for some side
                //If both sides doesn't have the config: do nothing since it is not possible to add program for a slot that is not
                //available for both sides.
                if (leftConfig.Length > i || rightConfig.Length > i)
                {
                    newProgramList.Add(
                        new ProgramSlotDataOld(i, currentPrograms, sortedPrograms, AddOrEditProgram,
                            sortingService, programInfoProvider, programChangeAllowed)
                        {
                            ChangeCurrentProgramCommand =
                                new UICommand(() => SelectProgramSlot(slotName)) {Id = slotName, GraphicKey = slotName}
                        });
                }
                else
                {
                    // Selectable for change in absence of configuration
                    newProgramList.Add(
                        new ProgramSlotDataOld(i, currentPrograms, sortedPrograms, AddOrEditProgram,
                            sortingService, programInfoProvider, programChangeAllowed)
                        {
                            ChangeCurrentProgramCommand = new UICommand {Id = slotName, GraphicKey = slotName}
                        });
                }
            }

            // Replaces the rows and moves the ProgramSelectionStarted handlers from the old rows
            // to the new ones.
            ResetPrograms(newProgramList);

            // Choice order: a pending newSlotToSelect, else the previously checked Id, else the
            // first row; an empty name matches no row, so SelectProgramSlot falls back to the
            // first row.
            var newSlotName = string.Empty;

            if (newSlotToSelect.HasValue)
            {
                newSlotName = newSlotToSelect.Value.ToLocatorName();
                newSlotToSelect = null;
            }
            else if (itemToChange != null)
            {
                newSlotName = itemToChange.ChangeCurrentProgramCommand.Id;
            }
            else if (ProgramList.Any())
            {
                newSlotName = ProgramList.First().ChangeCurrentProgramCommand.Id;
            }

            SelectProgramSlot(newSlotName);

            // The field is cleared before the call, so if the action triggers another synchronous
            // Update it is not run a second time.
            var toInvoke = continueWithAction;
            continueWithAction = null;
            toInvoke?.Invoke();
        }

        private void UpdateCustomLabels()
        {
            // SingleOrDefault throws if two descriptions share a SlotId, and gives null to
            // UpdateCustomLabel when a slot has none.
            var customLabels = customLabelsService.Value.GetCustomLabelsForLocale(null);
            for (var i = 0; i < availableSlots.Length; ++i)
            {
                ProgramSlot slotId = ProgramManagerHelper.ToProgramSlot(i);
                var slotDescription = customLabels.SingleOrDefault(s => s.SlotId == slotId);
                UpdateCustomLabel(i, slotDescription);
            }
        }

        // Indexes below numberOfPrograms already hold a program and are edited. Otherwise a new
        // program is added, always in availableSlots[numberOfPrograms] whatever index was passed;
        // e.g. with 2 programs, index 1 edits Program2 and index 3 adds into Program3.
        private void AddOrEditProgram(ProgramChangeData data)
        {
            if (data.ProgramIndex < numberOfPrograms)
            {
                EditProgram(data);
                return;
            }

            // If an add into this slot is already pending, the change is kept as an edit that runs
            // after the rebuild caused by that add. A null newSlotToSelect never equals a slot
            // here.
            if (newSlotToSelect == availableSlots[data.ProgramIndex])
            {
                continueWithAction = () => { EditProgram(data); };
                return;
            }

            LoggingExtensions.PerformanceAreasLogging?.OnAddingProgram();
            // Recorded before the service call so the rebuild triggered by Add checks the new row.
            newSlotToSelect = availableSlots[numberOfPrograms];
            var fittingSessionId = fittingSupport.Value.SessionId;
            CreateUndoRedoSnapshot(fittingSessionId, UndoRedoFormatAdd, $"{ProgramSlotPrefix}{newSlotToSelect?.ToLocatorName()}");
            programManager.Value.Add(fittingSessionId, data.Configuration, programInfoProvider.Value.BaseProgram);
        }

        private void EditProgram(ProgramChangeData data)
        {
            LoggingExtensions.PerformanceAreasLogging?.OnEditingProgram();
            var slotId = availableSlots[data.ProgramIndex];
            newSlotToSelect = slotId;
            var fittingSessionId = fittingSupport.Value.SessionId;
            // Rationale changes get their own undo label; every other change kind is recorded as a
            // plain edit.
            var actionKey = data.Change == ProgramChangeKind.Rationale ? UndoRedoFormatChangeRationale : UndoRedoFormatEdit;
            CreateUndoRedoSnapshot(fittingSessionId, actionKey, ProgramSlotPrefix + slotId.ToLocatorName());
            programManager.Value.Edit(fittingSessionId, data.Configuration, slotId, programInfoProvider.Value.BaseProgram);
        }

        private void SelectProgramSlot(string slotName)
        {
            // Only rows with a selected program on at least one side are checked or unchecked
            // here; if none of them matches the name and at least one exists, the first row of the
            // list is checked.
            var selectableItems = ProgramList.Where(item => item.Left?.SelectedProgram != null || item.Right?.SelectedProgram != null).ToList();
            foreach (var program in selectableItems)
            {
                program.ChangeCurrentProgramCommand.IsChecked = program.ChangeCurrentProgramCommand.Id == slotName;
            }

            if (selectableItems.Any() && !selectableItems.Any(p => p.ChangeCurrentProgramCommand.IsChecked))
            {
                ProgramList.First().ChangeCurrentProgramCommand.IsChecked = true;
            }
        }

        private void ResetPrograms(List<ProgramSlotDataOld> ProgramsData)
        {
            // Handlers are detached from the old rows before the reset and attached to the new
            // rows after it, so each row has one handler and the replaced rows keep none.
            UnsubscribeFromProgramList();
            ProgramList.Reset(ProgramsData);
            SubscribeToProgramList();
        }

        private void SubscribeToProgramList()
        {
            foreach (var program in ProgramList)
            {
                if (program.Left != null)
                {
                    program.Left.ProgramSelectionStarted += OnProgramStartSelecting;
                }

                if (program.Right != null)
                {
                    program.Right.ProgramSelectionStarted += OnProgramStartSelecting;
                }
            }
        }

        private void OnProgramStartSelecting(object sender, EventArgs e)
        {
            ProgramSettingNotInProgress = false;
        }

        private void CopyProgram()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnCopyingProgram();
            // Single throws unless exactly one row is checked, which SelectProgramSlot keeps
            // whenever a row has a selected program.
            var current = ProgramList.Single(p => p.ChangeCurrentProgramCommand.IsChecked);
            var currentIndex = ProgramList.IndexOf(current);
            var currentProgramSlot = availableSlots[currentIndex];
            var currentId = $"{ProgramSlotPrefix}{currentProgramSlot.ToLocatorName()}";
            // The copy goes to the first free slot; CanCopyProgram keeps numberOfPrograms below
            // maxPrograms, and availableSlots bounds it to indexes 0 to 3.
            var newProgram = availableSlots[numberOfPrograms];
            newSlotToSelect = newProgram;
            var fittingSessionId = fittingSupport.Value.SessionId;
            CreateUndoRedoSnapshot(fittingSessionId, UndoRedoFormatCopy, currentId);
            programManager.Value.Copy(fittingSessionId, currentProgramSlot, newProgram);
        }

        private bool CanCopyProgram()
        {
            return maxPrograms > numberOfPrograms;
        }

        private void DeleteProgram()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnDeletingProgram();
            var itemToDelete = ProgramList.Single(p => p.ChangeCurrentProgramCommand.IsChecked);
            var index = ProgramList.IndexOf(itemToDelete);
            var slotToDelete = availableSlots[index];
            // After a delete the selection returns to Program1, which can never be deleted.
            newSlotToSelect = ProgramSlot.Program1;
            var fittingSessionId = fittingSupport.Value.SessionId;
            CreateUndoRedoSnapshot(fittingSessionId, UndoRedoFormatDelete, ProgramSlotPrefix + slotToDelete.ToLocatorName());

            programManager.Value.Delete(fittingSessionId, slotToDelete);
        }

        private bool CanDeleteProgram()
        {
            var firstIsSelected = ProgramList.Single(p => p.ChangeCurrentProgramCommand.IsChecked);
            // The first row cannot be deleted; any other checked row can.
            return ProgramList.IndexOf(firstIsSelected) > 0;
        }

        internal bool IsSwappingPrograms
        {
            get => isSwappingPrograms;
            set
            {
                isSwappingPrograms = value;
                // Setting the flag re-evaluates both move commands at once; the null checks cover
                // a set before AddCommands has created them.
                MoveDownCommand?.Refresh();
                MoveUpCommand?.Refresh();
            }
        }

        private void SwapPrograms(int step)
        {
            LoggingExtensions.PerformanceAreasLogging?.OnSwappingProgram();

            IsSwappingPrograms = true;
            var firstIsSelected = ProgramList.Single(p => p.ChangeCurrentProgramCommand.IsChecked);
            var firstIndex = ProgramList.IndexOf(firstIsSelected);
            var firstProgramSlot = availableSlots[firstIndex];

            var secondIndex = firstIndex + step;
            var secondProgramSlot = availableSlots[secondIndex];
            newSlotToSelect = secondProgramSlot;

            var firstId = $"{ProgramSlotPrefix}{firstProgramSlot.ToLocatorName()}";
            var secondId = $"{ProgramSlotPrefix}{secondProgramSlot.ToLocatorName()}";

            var fittingSessionId = fittingSupport.Value.SessionId;
            CreateUndoRedoSnapshot(fittingSessionId, UndoRedoFormatSwap, firstId, secondId);
            // Subscribing before calling Swap means a success or failure event raised during the
            // call is still caught.
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnSwapCompleted);
            this.SubscribeToEvent<ProgramManagerOperationFailedEvent>(OnSwapFailed);
            programManager.Value.Swap(fittingSessionId, firstProgramSlot, secondProgramSlot);
        }

        private void OnSwapCompleted(ProgramManagerStateChangedEvent e)
        {
            SwapCompleted(e.FittingSessionId, e.ProgramManagerOperation);
        }

        private void OnSwapFailed(ProgramManagerOperationFailedEvent e)
        {
            SwapCompleted(e.FittingSessionId, e.ProgramManagerOperation);
        }

        private void SwapCompleted(string fittingSessionId, ProgramManagerOperation? programManagerOperation)
        {
            // Events for another session or another operation leave the subscriptions and the flag
            // untouched; only a swap result for the active session ends the wait.
            if (fittingSessionId == ActiveFittingSessionId && programManagerOperation == ProgramManagerOperation.Swap)
            {
                UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnSwapCompleted);
                UnsubscribeFromEvent<ProgramManagerOperationFailedEvent>(OnSwapFailed);
                IsSwappingPrograms = false;
            }
        }

        private bool CanSwapPrograms(int step)
        {
            if (IsSwappingPrograms)
            {
                return false;
            }

            var isProgramSelected = ProgramList.Single(p => p.ChangeCurrentProgramCommand.IsChecked);
            var selectedIndex = ProgramList.IndexOf(isProgramSelected);
            var targetIndex = selectedIndex + step;
            // For example, with 2 programs and row 1 checked, step -1 targets row 0 and passes,
            // while step +1 targets row 2 and is rejected because row 2 holds no program.
            if (targetIndex < 0 || targetIndex >= numberOfPrograms)
            {
                return false;
            }

            // The swap must be allowed in both directions and remote assistance must allow program
            // changes; the three remote assistance handlers below refresh the move commands for
            // this last check.
            return CanAssignProgram(selectedIndex, targetIndex) &&
                CanAssignProgram(targetIndex, selectedIndex) && remoteAssistanceUploadState.Value.CanChangePrograms;
        }

        private bool CanAssignProgram(int sourceIndex, int destinationIndex)
        {
            var sourceProgramSlot = availableSlots[sourceIndex];
            var destinationSlot = availableSlots[destinationIndex];
            return programManager.Value.CanSwap(fittingSupport.Value.SessionId, sourceProgramSlot, destinationSlot);
        }

        private void OnProgramChangedEvent(ProgramManagerStateChangedEvent args)
        {
            // State changes from other fitting sessions are ignored.
            if (fittingSupport.Value.SessionId != args.FittingSessionId)
            {
                return;
            }

            Update();
            RefreshCommands();
            ProgramSettingNotInProgress = true;
            // Any state change for this session clears the swap flag, while the OnSwapCompleted
            // and OnSwapFailed subscriptions stay until a Swap result event arrives.
            IsSwappingPrograms = false;
        }

        private void RefreshCommands()
        {
            allCommands.ForEach((c) =>
            {
                c.Refresh();
            });

            // Row commands are rebuilt with each list reset; refreshing them updates their enabled
            // state as well.
            foreach (var program in ProgramList.Where(pl => pl.ChangeCurrentProgramCommand != null))
            {
                program.ChangeCurrentProgramCommand.Refresh();
            }
        }

        private void CreateUndoRedoSnapshot(string sessionId, string formatKey, params string[] parameters)
        {
            // All available sides are passed to the action name helper with the format key and
            // slot parameters.
            var sideArray = selectionSupport.Value.AvailableSides.ToArray();

            string operationName = UndoRedoActionHelper.GetUndoRedoActionName(null,
                formatKey, sideArray, parameters);
            undoRedoManager.Value.CreateUndoAction(sessionId, operationName);
        }

        private void ProgramLabelsUpdated(ProgramLabelsUpdatedEvent e)
        {
            if (fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            UpdateCustomLabels();
        }

        private void UpdateCustomLabel(int index, SlotDescription slotDescription)
        {
            // Existing entries are updated in place; otherwise a new entry is appended. The append
            // lands at position index only because UpdateCustomLabels passes indexes 0 to 3 in
            // order after a clear.
            if (CustomLabels.Count > index)
            {
                CustomLabels[index].Update(currentPrograms, slotDescription);
            }
            else
            {
                CustomLabels.Add(new CustomLabelData(index, currentPrograms, slotDescription, customLabelsService, programInfoProvider));
            }
        }

        private void OnRemoteAssistanceFlushStateComputed(RemoteAssistanceFlushStateComputedEvent obj)
        {
            MoveUpCommand?.Refresh();
            MoveDownCommand?.Refresh();
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            MoveUpCommand?.Refresh();
            MoveDownCommand?.Refresh();
        }

        private void OnRemoteAssistanceIsConnectionOkChanged(RemoteAssistanceIsConnectionOkChangedEvent e)
        {
            MoveUpCommand?.Refresh();
            MoveDownCommand?.Refresh();
        }

        private void UpdateAccessoryInfo()
        {
            const int expectedProgramManagerVersion = 2;
            var needAccessoryInfo = ProgramManagerHelper.NeedAccessoryToChangeProgram(selectionSupport, currentPrograms, expectedProgramManagerVersion);
            // The label key is set only when an accessory is needed to change programs; otherwise
            // the item carries a null label key with the Info graphic.
            AccessoryInfo = new UIDataItem { GraphicKey = "Info", LabelKey = needAccessoryInfo ? AccessoryInfoKey : null };
        }
    }
}
