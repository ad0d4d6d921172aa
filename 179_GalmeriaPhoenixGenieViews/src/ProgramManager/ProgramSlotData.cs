/*
 * Acts as the view model for one program slot in the program manager. It is built from the left
 * and right instrument program lists and works out display strings, shadow-side hints, rationale
 * choices and the copy, edit, delete and add commands. Construction only stores its inputs.
 * Initialize then reads the slot and creates the commands. Update refreshes the derived state and
 * clears the cached copy, delete, swap and move checks. Mutating actions take an undo snapshot and
 * call the program manager. Swaps, moves and rationale edits that touch slot index 0 first ask for
 * confirmation through a modal dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    /// <summary>
    /// Initialize must run before the commands are used, because CreateCommands is called only
    /// there. Update must run before CanSwapWith or CanMoveTo, because their cache dictionaries are
    /// allocated only in Update.
    /// </summary>
    [Export(typeof(ProgramSlotData), IsSingleton = false)]
    public class ProgramSlotData : PhoenixLanguageAwareBase
    {
        #region Fields
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<ICustomLabels> customLabels;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IProgramChangeInfoSupport> programChangeInfoSupport;
        private readonly Lazy<ICROSSupport> crossSupport;
        /// <summary>
        /// Built once in the constructor from the left and right lists. Update's parameter does not
        /// replace it, so slot configurations are always read from the lists given at construction.
        /// </summary>
        private readonly Sideable<InstrumentPrograms> currentConfiguration;
        /// <summary>
        /// Searched by program name to find the BasedOn label and the rationales offered for this
        /// slot's program.
        /// </summary>
        private readonly ProgramConfig[] availablePrograms;

        private readonly IUiSynchronizationContext uiSynchronizationContext;

        /// <summary>
        /// Joined with a slot locator name to form the slot key passed as a parameter to the undo
        /// format keys below.
        /// </summary>
        private const string ProgramSlotPrefix = "String.Common.ProgramSlot.";
        /// <summary>
        /// The format keys take one slot key for delete, rationale edit and copy, and two for move
        /// and swap.
        /// </summary>
        private const string UndoRedoFormatDelete = "String.UndoRedo.ProgramManager.Delete.Format(ProgramSlot)";
        private const string UndoRedoFormatChangeRationale = "String.UndoRedo.ProgramManager.EditRationale.Format(ProgramSlot)";
        private const string UndoRedoFormatMove = "String.UndoRedo.ProgramManager.Move.Format(ProgramSlot1.ProgramSlot2)";
        private const string UndoRedoFormatSwap = "String.UndoRedo.ProgramManager.Swap.Format(ProgramSlot1.ProgramSlot2)";
        private const string UndoRedoFormatCopy = "String.UndoRedo.ProgramManager.Copy.Format(ProgramSlot)";

        /// <summary>
        /// Null when neither side has a non-shadow program at this index. IsEmptySlot treats that
        /// as an empty slot.
        /// </summary>
        private SlotConfiguration slotConfiguration;
        /// <summary>
        /// Reset by Initialize and Update. It gates copying and limits how far right FindTargetSlot
        /// may target.
        /// </summary>
        private bool hasEmptySlots;
        /// <summary>
        /// The copy target, and the right edge for moves in FindTargetSlot. Update may move it to
        /// the first free index.
        /// </summary>
        private ProgramSlot firstEmptySlot;
        /// <summary>
        /// Nullable caches: null means the check has not run since the last Update, which resets
        /// them.
        /// </summary>
        private bool? canDelete;
        private bool? canCopy;
        /// <summary>
        /// While set, the add and edit commands do nothing.
        /// </summary>
        public bool IsClosing;
        /// <summary>
        /// Per-target results of CanMoveTo and CanSwapWith, cached until Update replaces the
        /// dictionaries.
        /// </summary>
        private Dictionary<int, bool> canMoveTo;
        private Dictionary<ProgramSlotData, bool> canSwapWith;

        #endregion

        #region Properties

        private string SessionId => fittingSupport.Value.SessionId;

        private int MaxSlotCount
        {
            // Takes the larger MaxSlotCount of the two sides, for example 1 on the left and 4 on
            // the right gives 4.
            get { return SideableExtensions.AsEnumerable(currentConfiguration).Max(c => c.MaxSlotCount); }
        }

        [LanguageChangeAware]
        public string ProgramSlotDisplayString
        {
            get
            {
                return programInfoProvider.Value.GetProgramSlotDisplayString(ProgramSlot);
            }
        }

        [LanguageChangeAware]
        public string DisplayName
        {
            get { return programInfoProvider.Value.GetProgramName(currentConfiguration, SlotNumber); }
        }

        public string CustomDisplayName
        {
            get { return GetBackingValue<string>(nameof(CustomDisplayName)); }
            set { SetBackingValue(value, nameof(CustomDisplayName)); }
        }

        public string ProgramName
        {
            // Null for an empty slot, because GetSlotConfiguration skips missing and shadow
            // entries.
            get { return GetSlotConfiguration()?.ProgramValue?.Name; }
        }

        public string InternalNote
        {
            get { return GetBackingValue<string>("InternalNote"); }
            set { SetBackingValue(value, "InternalNote"); }
        }

        public string AdditionalExplanation
        {
            get { return GetBackingValue<string>("AdditionalExplanation"); }
            set { SetBackingValue(value, "AdditionalExplanation"); }
        }

        /// <summary>
        /// Set in Initialize and checked by InitializeRationales, which builds rationales only for
        /// general programs.
        /// </summary>
        public bool IsGeneralProgram { get; set; }

        public UIDataItem BasedOn
        {
            get { return GetBackingValue<UIDataItem>(nameof(BasedOn)); }
            set { SetBackingValue(value, nameof(BasedOn));}
        }
        
        public UIDataItem SelectedRationale
        {
            get { return GetBackingValue<UIDataItem>(nameof(SelectedRationale)); }
            set { SetBackingValue(value, nameof(SelectedRationale)); }
        }

        /// <summary>
        /// Stays null unless this is a general program and the sorting service returned a list.
        /// </summary>
        public HierarchicalUIData Rationales { get; private set; }

        public bool IsEnabled
        {
            get
            {
                // Enabled when either side has at least SlotNumber programs. With two programs,
                // indices 0 and 1 are occupied, index 2 (the first free slot) is enabled, and
                // index 3 is not.
                return currentConfiguration.Left.Programs.Length >= SlotNumber ||
                       currentConfiguration.Right.Programs.Length >= SlotNumber;
            }
        }

        public bool IsBinauralSession { get; private set; }

        public bool HasMoreThanOneSlot
        {
            get { return GetBackingValue<bool>(nameof(HasMoreThanOneSlot)); }
            private set { SetBackingValue(value, nameof(HasMoreThanOneSlot)); }
        }

        public bool IsReadyToAcceptDrop
        {
            get { return GetBackingValue<bool>(nameof(IsReadyToAcceptDrop)); }
            set { SetBackingValue(value, nameof(IsReadyToAcceptDrop)); }
        }

        public string NonShadowSide
        {
            get { return GetBackingValue<string>(nameof(NonShadowSide)); }
            set { SetBackingValue(value, nameof(NonShadowSide)); }
        }

        public bool IsNonShadowedSideNotReachable
        {
            get { return GetBackingValue<bool>(nameof(IsNonShadowedSideNotReachable)); }
            set { SetBackingValue(value, nameof(IsNonShadowedSideNotReachable)); }
        }

        public int SlotNumber { get; }

        public ProgramSlot ProgramSlot { get; }

        [LanguageChangeAware]
        public string ShadowSideTooltip
        {
            get { return GetBackingValue<string>(nameof(ShadowSideTooltip)); }
            private set { SetBackingValue(value, nameof(ShadowSideTooltip)); }
        }

        public IUICommand CopyProgramCommand { get; private set; }
        public IUICommand EditProgramCommand { get; private set; }
        public IUICommand DeleteProgramCommand { get; private set; }
        public IUICommand AddProgramCommand { get; private set; }

        /// <summary>
        /// CreateCommands does not create this command, and this class never assigns it.
        /// </summary>
        public IUICommand ChangeCurrentProgramCommand { get; set; }

        /// <summary>
        /// Both flags are computed once in Initialize, and Update does not recompute them.
        /// </summary>
        public bool IsTinnitusOn { get; private set; }

        public bool IsSpeechRescueOn { get; private set; }

        #endregion //Properties

        #region Constructors and Initializing

        [ImportingConstructor]
        public ProgramSlotData(ProgramSlot programSlot, ProgramConfig[] availablePrograms,
            ProgramSlot firstEmptySlot,
            InstrumentPrograms leftCurrentConfiguration, InstrumentPrograms rightCurrentConfiguration,
            IUiSynchronizationContext uiSynchronizationContext,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IProgramManager> programManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISortingService> sortingService,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<ICustomLabels> customLabels,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IProgramChangeInfoSupport> programChangeInfoSupport,
            Lazy<ICROSSupport> crossSupport,
            Lazy<IViewController> viewController
        )
        {
            this.uiSynchronizationContext = uiSynchronizationContext;
            ProgramSlot = programSlot;
            // Zero-based index used for the program arrays. Elsewhere ProgramSlot.Slot2 is paired
            // with index 0.
            SlotNumber = ProgramManagerHelper.ToProgramIndex(programSlot);
            this.firstEmptySlot = firstEmptySlot;
            this.availablePrograms = availablePrograms;
            currentConfiguration = new Sideable<InstrumentPrograms>
            {
                Left = leftCurrentConfiguration,
                Right = rightCurrentConfiguration,
            };
            this.programInfoProvider = programInfoProvider;
            this.programManager = programManager;
            this.confirmationService = confirmationService;
            this.fittingSupport = fittingSupport;
            this.sortingService = sortingService;
            this.selectionSupport = selectionSupport;
            this.undoRedoManager = undoRedoManager;
            this.customLabels = customLabels;
            this.tinnitusSupport = tinnitusSupport;
            this.trimmerManager = trimmerManager;
            this.programChangeInfoSupport = programChangeInfoSupport;
            this.crossSupport = crossSupport;
            this.viewController = viewController;
        }

        public void Initialize()
        {
            slotConfiguration = GetSlotConfiguration();
            // True if either side has room. For example, a maximum of 4 with 3 programs on the
            // left is enough.
            hasEmptySlots = currentConfiguration.Left.MaxSlotCount > currentConfiguration.Left.Programs.Length ||
                            currentConfiguration.Right.MaxSlotCount > currentConfiguration.Right.Programs.Length;
            HasMoreThanOneSlot = currentConfiguration.Left.MaxSlotCount > 1 ||
                                 currentConfiguration.Right.MaxSlotCount > 1;
            IsBinauralSession = selectionSupport.Value.IsBinaural;
            
            // Must come before InitializeRationales, which returns early when this is false.
            IsGeneralProgram = programInfoProvider.Value.IsGeneralProgram(ProgramName);

            if (slotConfiguration != null)
            {
                // FirstOrDefault yields null when no available program shares the slot's program
                // name, and that null is passed to the provider as is.
                var basedOnProgram = availablePrograms.FirstOrDefault(p => p.ProgramValue.Name == slotConfiguration.ProgramValue.Name);
                BasedOn = new UIDataItem()
                {
                    LabelKey = programInfoProvider.Value.GetProgramBasedOnLabelKey(basedOnProgram),
                };
            }

            // InitializeRationales relies on slotConfiguration and IsGeneralProgram set above.
            UpdateCustomLabels();
            CreateCommands();
            InitializeRationales();

            // Both checks return false for an empty slot, so they must follow the
            // slotConfiguration assignment.
            IsTinnitusOn = IsTinnitusTurnedOn();
            IsSpeechRescueOn = IsSpeechRescueTurnedOn();
        }

        public void UpdateCustomLabels()
        {
            // SingleOrDefault throws if more than one label has this slot id, and yields null if
            // none does.
            var customLabel = customLabels.Value.GetCustomLabelsForLocale(null).SingleOrDefault(x => x.SlotId == ProgramSlot);

            // A missing, default or whitespace-only label gives an empty custom name, so only
            // user-set names show.
            if (customLabel?.Label == null || customLabel.IsLabelDefault || string.IsNullOrWhiteSpace(customLabel.Label))
            {
                CustomDisplayName = string.Empty;
            }
            else
            {
                CustomDisplayName = customLabel.Label;
            }

            // Note and explanation are taken even from a default label, and become null only when
            // no label exists.
            InternalNote = customLabel?.Comment;
            AdditionalExplanation = customLabel?.AdditionalExplanationForClient;
        }

        private void CreateCommands()
        {
            // Copy has an availability delegate (more than one slot) and a separate can-execute
            // delegate (an empty target exists).
            CopyProgramCommand = new UICommand(ExecuteCopy, CanExecuteCopy, IsCopyAvailable)
            {
                Id = "ProgramManager.Copy",
                GraphicKey = "Copy.Icon",
                DescriptionKey = "String.ProgramManager.ProgramConfiguration.Command.CopyProgram.Tooltip",
            };

            // Edit and add have no can-execute delegate; only IsClosing blocks them.
            EditProgramCommand = new UICommand(ExecuteEdit)
            {
                Id = "ProgramManager.Edit",
                GraphicKey = "Edit.Icon",
                DescriptionKey = "String.ProgramManager.ProgramConfiguration.Command.EditProgram.Tooltip",
            };

            DeleteProgramCommand = new UICommand(ExecuteDeleteProgram, CanExecuteDeleteProgram, IsDeleteProgramAvailable)
            {
                Id = "ProgramManager.Delete",
                GraphicKey = "Delete.Icon",
                DescriptionKey = "String.ProgramManager.ProgramConfiguration.Command.DeleteProgram.Tooltip",
            };

            AddProgramCommand = new UICommand(ExecuteAdd)
            {
                Id = "ProgramManager.Add",
                GraphicKey = "Add.Icon",
            };
        }

        private void ExecuteAdd()
        {
            // Once the view is closing, the configuration dialog is not opened again.
            if (IsClosing)
            {
                return;
            }

            OpenProgramConfigurationDialog(addingProgram: true);
        }

        private void ExecuteEdit()
        {
            if (IsClosing)
            {
                return;
            }

            OpenProgramConfigurationDialog(addingProgram: false);
        }

        private bool IsCopyAvailable()
        {
            // Hidden entirely on devices with a single slot, whatever the copy check says.
            return HasMoreThanOneSlot;
        }

        private bool CanExecuteCopy()
        {
            if (!canCopy.HasValue)
            {
                // Copying needs a free slot, and the program manager must accept firstEmptySlot as
                // the target. The result is kept until Update clears it.
                canCopy = hasEmptySlots && programManager.Value.CanCopy(SessionId, ProgramSlot, firstEmptySlot);
            }
            return IsCopyAvailable() && canCopy.Value;
        }

        private void ExecuteCopy()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnCopyingProgram();
            // The undo entry is created before the copy, as on every mutating path here.
            CreateUndoRedoSnapshot(UndoRedoFormatCopy, ProgramSlotPrefix + ProgramSlot.ToLocatorName());
            programManager.Value.Copy(SessionId, ProgramSlot, firstEmptySlot);
        }

        private bool CanExecuteDeleteProgram()
        {
            return IsDeleteProgramAvailable();
        }

        private bool IsDeleteProgramAvailable()
        {
            if (!canDelete.HasValue)
            {
                // Index 0 can never be deleted, even if the program manager allows it.
                canDelete = programManager.Value.CanDelete(SessionId, ProgramSlot) && SlotNumber != 0;
            }
            return canDelete.Value;
        }

        private void ExecuteDeleteProgram()
        {
            // The delete runs only from the Ok action. Cancel maps to null, so it does nothing.
            confirmationService.Value.RequestConfirmation(
                new Dictionary<string, Action>
                {
                    ["Ok"] = () =>
                    {
                        LoggingExtensions.PerformanceAreasLogging?.OnDeletingProgram();
                        CreateUndoRedoSnapshot(UndoRedoFormatDelete, ProgramSlotPrefix + ProgramSlot.ToLocatorName());
                        programManager.Value.Delete(SessionId, ProgramSlot);
                    },
                    ["Cancel"] = null
                },
                "String.ProgramManager.ProgramConfiguration.Command.DeleteProgram.Header",
                "String.ProgramManager.ProgramConfiguration.Command.DeleteProgram.Message",
                Severity.Warning);
        }

        public bool CanSwapWith(ProgramSlotData targetData)
        {
            if (!canSwapWith.TryGetValue(targetData, out bool result))
            {
                // Computed once per target and cached until the next Update.
                canSwapWith[targetData] = result =
                    programManager.Value.CanSwap(SessionId, ProgramSlot, targetData.ProgramSlot);
            }
            return result;
        }

        public void SwapWith(ProgramSlotData targetData)
        {
            // Starts true, so a swap that does not involve index 0 or keeps the rationale proceeds
            // without asking. Only the Return command clears it.
            bool shouldSwap = true;

            if (SlotNumber == 0 || targetData.SlotNumber == 0)
            {
                // Slot 0 carries the rationale, so swapping it with a slot that has a different
                // rationale changes the prescription and needs confirmation. Only general programs
                // have SelectedRationale set; a slot without one counts as a different rationale.
                if (SelectedRationale?.Id != targetData.SelectedRationale?.Id)
                {
                    var slot0DisplayString = programInfoProvider.Value.GetProgramSlotDisplayString(ProgramSlot.Slot2) + " " + programInfoProvider.Value.GetProgramName(currentConfiguration, 0);
                    var contentQuestion = GetFormattedStringForSlot("String.ProgramManager.ProgramConfiguration.Command.EditRationale.Message.Format(Slot)", slot0DisplayString);
                    var description = GetFormattedStringForSlot("String.ProgramManager.Rationale.Continue.Description.P1.Format(Slot)", slot0DisplayString);
                    // The callbacks only set the flag, which is read after ConfirmNewRationale
                    // returns.
                    ConfirmNewRationale(contentQuestion, description, () => { shouldSwap = true; }, () => { shouldSwap = false; });
                }
            }

            if (shouldSwap)
            {
                LoggingExtensions.PerformanceAreasLogging?.OnSwappingProgram();
                // The undo description names both slots, in source then target order.
                CreateUndoRedoSnapshot(UndoRedoFormatSwap, ProgramSlotPrefix + ProgramSlot.ToLocatorName(), ProgramSlotPrefix + targetData.ProgramSlot.ToLocatorName());
                programManager.Value.Swap(SessionId, ProgramSlot, targetData.ProgramSlot);
            }
        }

        public bool CanMoveTo(int targetGapIndex)
        {
            if (!canMoveTo.TryGetValue(targetGapIndex, out bool result))
            {
                var target = FindTargetSlot(targetGapIndex);
                canMoveTo[targetGapIndex] = result =
                        (target != 0 && programManager.Value.CanMove(SessionId, ProgramSlot, target));
            }
            return result;
        }

        public void MoveTo(int targetGapIndex)
        {
            bool shouldMove = true;

            // Moving into gap 0 makes this slot the new index 0, so its rationale is compared with
            // slot 0's. Otherwise slot 0 is moving away and index 1 becomes the first slot, so
            // index 1 is compared.
            int slotToCheckAgainst = targetGapIndex == 0 ? SlotNumber : 1;

            if (SlotNumber == 0 || targetGapIndex == 0)
            {
                // Compares rationale names of the non-shadow configurations at the two indices. A
                // difference triggers the confirmation.
                if (GetSlotConfiguration(0).RationaleValue.Name != GetSlotConfiguration(slotToCheckAgainst).RationaleValue.Name)
                { 
                    var slot0DisplayString = programInfoProvider.Value.GetProgramSlotDisplayString(ProgramSlot.Slot2) + " " + programInfoProvider.Value.GetProgramName(currentConfiguration, 0);
                    var contentQuestion = GetFormattedStringForSlot("String.ProgramManager.ProgramConfiguration.Command.EditRationale.Message.Format(Slot)", slot0DisplayString);
                    var description = GetFormattedStringForSlot("String.ProgramManager.Rationale.Continue.Description.P1.Format(Slot)", slot0DisplayString);
                    ConfirmNewRationale(contentQuestion, description, () => { shouldMove = true; }, () => { shouldMove = false; });
                }
            }

            if (shouldMove)
            {
                LoggingExtensions.PerformanceAreasLogging?.OnMovingProgram();
                // The target is recomputed here rather than read from the CanMoveTo cache.
                var target = FindTargetSlot(targetGapIndex);
                CreateUndoRedoSnapshot(UndoRedoFormatMove, ProgramSlotPrefix + ProgramSlot.ToLocatorName(), ProgramSlotPrefix + target.ToLocatorName());
                programManager.Value.Move(SessionId, ProgramSlot, target);
            }
        }

        public void Update(Sideable<InstrumentPrograms> currentConfiguration)
        {
            // Re-read from the stored configuration, while the lines below use the passed-in
            // configuration.
            slotConfiguration = GetSlotConfiguration();
            // Only Update computes shadow information; Initialize does not.
            UpdateShadowInfo(currentConfiguration);

            hasEmptySlots = currentConfiguration.Left.MaxSlotCount > currentConfiguration.Left.Programs.Length ||
                            currentConfiguration.Right.MaxSlotCount > currentConfiguration.Right.Programs.Length;
            HasMoreThanOneSlot = currentConfiguration.Left.MaxSlotCount > 1 ||
                                 currentConfiguration.Right.MaxSlotCount > 1;
            // Left is checked first. If neither side has room, firstEmptySlot keeps its previous
            // value.
            if (currentConfiguration.Left.MaxSlotCount > currentConfiguration.Left.Programs.Length)
            {
                firstEmptySlot = ProgramManagerHelper.ToProgramSlot(currentConfiguration.Left.Programs.Length);
            }
            else if (currentConfiguration.Right.MaxSlotCount > currentConfiguration.Right.Programs.Length)
            {
                firstEmptySlot = ProgramManagerHelper.ToProgramSlot(currentConfiguration.Right.Programs.Length);
            }
            // Dropping the caches makes the next CanSwapWith, CanMoveTo, copy and delete checks
            // query the program manager again.
            canSwapWith = new Dictionary<ProgramSlotData, bool>();
            canMoveTo = new Dictionary<int, bool>();
            canCopy = default(bool?);
            canDelete = default(bool?);
            // Refresh makes the two cached commands re-evaluate against the new state.
            CopyProgramCommand.Refresh();
            DeleteProgramCommand.Refresh();
        }

        // Returns 0 if targetGapIndex is directly left or right of the slot
        private ProgramSlot FindTargetSlot(int targetGapIndex)
        {
            // Dictionary have stable order of keys, works as array
            var slotGaps = new Dictionary<ProgramSlot, int>
            {
                {ProgramSlot.Slot2, 0},
                {ProgramSlot.Slot3, 1},
                {ProgramSlot.Slot4, 2},
                {ProgramSlot.Slot5, 3},
            };

            // The indexer throws KeyNotFoundException unless ProgramSlot, and later
            // firstEmptySlot, is one of Slot2 to Slot5.
            int slotIndex = slotGaps[ProgramSlot];

            // A gap left of this slot maps to the slot at that gap. For example, Slot4 (index 2)
            // with gap 0 gives Slot2, and gap 1 gives Slot3.
            if (targetGapIndex < slotIndex)
            {
                return slotGaps.Keys.ElementAt(targetGapIndex);
            }
            // Gaps slotIndex and slotIndex + 1 border this slot, so they fall through to 0.
            if (targetGapIndex > slotIndex + 1)
            {
                // A gap right of this slot maps to the slot before it, up to the first free slot
                // or the end. For example, Slot2 with gap 3 gives Slot4, but if firstEmptySlot is
                // Slot4 (index 2) the largest allowed gap is 2, which gives Slot3.
                if (targetGapIndex <= (hasEmptySlots ? slotGaps[firstEmptySlot] : slotGaps.Count))
                {
                    return slotGaps.Keys.ElementAt(targetGapIndex - 1);
                }
            }

            // The zero value of ProgramSlot, which CanMoveTo rejects.
            return 0;
        }

        private void InitializeRationales()
        {
            // Only general programs offer a rationale choice, so others leave Rationales and
            // SelectedRationale unset.
            if (!IsGeneralProgram)
            {
                return;
            }

            // First throws if no available program matches the slot's program name. Rationales are
            // sorted by name under the "ProgramManager.Rationales" key.
            var sortedRationales = sortingService.Value.Sort("ProgramManager.Rationales", availablePrograms.First(x => x.ProgramValue.Name == slotConfiguration.ProgramValue.Name)?.Rationales, rationale => rationale.Name);

            // A null result leaves Rationales null, and SelectedRationale is then not assigned.
            if (sortedRationales == null)
            {
                return;
            }

            Rationales = new HierarchicalUIData();

            foreach (var rationale in sortedRationales)
            {
                // Each item calls SelectRationale with its name. It can execute only when the
                // rationale's IsSelectable value is present and true, and its tooltip key is set
                // only for the free-field 90 degree limitation.
                Rationales.Items.Add(new UICommand(() => SelectRationale(rationale.Name),
                                                   () => rationale == null || (rationale.IsSelectable?.Value ?? false))
                {
                    LabelKey = "String.Common.Rationale." + rationale.Name,
                    Id = rationale.Name,
                    DescriptionKey = GetToolTipKeyForRationale(rationale)
                });
            }
            // First throws if the slot's current rationale is not among the listed items.
            SelectedRationale = Rationales.Items.First(x => x.Id == slotConfiguration.RationaleValue.Name);
        }

        private void SelectRationale(string rationale)
        {
            // Choosing the already selected rationale does nothing and shows no dialog.
            if (rationale == SelectedRationale.Id)
            {
                return;
            }

            var previousValue = SelectedRationale;

            var slot0DisplayString = ProgramSlotDisplayString + " " + DisplayName;
            var contentQuestion = GetFormattedStringForSlot("String.ProgramManager.ProgramConfiguration.Command.EditRationale.Message.Format(Slot)", slot0DisplayString);
            // Picks the description text: the non-P1 text for any slot other than Slot2, the
            // single-slot text when Slot2 is on a device whose largest MaxSlotCount is 1, and
            // otherwise the P1 text.
            var description = GetFormattedStringForSlot(ProgramSlot != ProgramSlot.Slot2 ? "String.ProgramManager.Rationale.Continue.Description.NotP1.Format(Slot)" : MaxSlotCount == 1 ? "String.ProgramManager.Rationale.Continue.Description.P1.OneSlotOnly.Format(Slot)" : "String.ProgramManager.Rationale.Continue.Description.P1.Format(Slot)", slot0DisplayString);

            // Continue applies the new rationale. Return restores the item that was selected
            // before the dialog.
            ConfirmNewRationale(contentQuestion, description, () => ExecuteContinue(rationale), () => ExecuteReturn(previousValue));
        }

        private static string GetToolTipKeyForRationale(Rationale rationale)
        {
            // Only the free-field 90 degree reason has a tooltip; every other case gets null.
            if (rationale?.IsSelectable?.Reason == RationaleLimitation.NotSelectableBecauseOfFreeField90Deg)
            {
                return "String.ProgramManager.Program.NotSelectable.FreeField90Deg.Description";
            }

            return null;
        }

        private void ConfirmNewRationale(string messageContent, string continueDescription, Action actionForContinue, Action actionForReturn)
        {
            // A modal warning with two commands, and each command's can-execute always returns
            // true. The caller decides the effect through the two actions.
            confirmationService.Value.Builder()
                            .UseConfirmationView("ExtendedConfirmationDialog")
                            .WithTitleAndContent(() => "String.ProgramManager.ProgramConfiguration.Command.EditRationale.Header".GetString(), () => messageContent)
                            .WithSeverity(Severity.Warning)
                            .WithCommands(new List<IUICommand>
                            {
                                new UICommand(() => actionForContinue(), () => true)
                                {
                                    // Continue is marked preferred and shows the caller's
                                    // description; Return uses a fixed description key.
                                    Id = "Continue",
                                    IsPreferred = true,
                                    LabelKey = "String.ProgramManager.Rationale.Continue.Label",
                                    Description = continueDescription,
                                    GraphicKey = "CalculatePrescribedSettings",
                                },
                                new UICommand(() => actionForReturn(), () => true)
                                {
                                    Id = "Return",
                                    LabelKey = "String.ProgramManager.Rationale.Return.Label",
                                    DescriptionKey = "String.ProgramManager.Rationale.Return.Description"
                                }
                            }).ShowModal();
        }

        private string GetFormattedStringForSlot(string key, string slot)
        {
            // The key is resolved through GetString first, then the slot text fills placeholder
            // {0} with invariant culture.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, key.GetString(), slot);
        }

        private void ExecuteContinue(string rationale)
        {
            LoggingExtensions.PerformanceAreasLogging?.OnEditingProgram();
            CreateUndoRedoSnapshot(UndoRedoFormatChangeRationale, ProgramSlotPrefix + ProgramSlot.ToLocatorName());

            // Finds the named rationale within the slot's program definition. First throws if the
            // program or rationale is missing.
            var value = availablePrograms.First(x => x.ProgramValue.Name == slotConfiguration.ProgramValue.Name).Rationales.First(x => x.Name == rationale);

            // Mutates the shared slotConfiguration object in place before sending it.
            slotConfiguration.RationaleValue = value;

            // The same object goes to each side that has an instrument, and a side without one
            // gets null.
            programManager.Value.Edit(SessionId, new Sideable<SlotConfiguration>()
            {
                Left = selectionSupport.Value.HasLeftInstrument ? slotConfiguration : null,
                Right = selectionSupport.Value.HasRightInstrument ? slotConfiguration : null
            }, ProgramSlot, null);

            // Updates the selection only after the edit call has returned.
            SelectedRationale = Rationales.Items.First(x => x.Id == rationale);

            RaisePropertyChanged(nameof(SelectedRationale), nameof(ExecuteContinue));
        }

        private void ExecuteReturn(UIDataItem previousValue)
        {
            // Posted through the UI synchronization context at Normal priority, so the revert runs
            // in a later dispatch rather than inside the current call.
            InvokeAsync(() =>
            {
                SelectedRationale = Rationales.Items.First(x => x == previousValue);
                RaisePropertyChanged(nameof(SelectedRationale), nameof(ExecuteReturn));
            });
        }

        private SlotConfiguration GetSlotConfiguration()
        {
            // Reads this slot's own index.
            return GetSlotConfiguration(SlotNumber);
        }

        private SlotConfiguration GetSlotConfiguration(int slotNumber)
        {
            // Returns the left entry if it is a non-shadow program, otherwise the right one,
            // otherwise null. For example, with a shadow program on the left and a real one on the
            // right, it returns the right entry. Entries with a null ProgramValue are skipped
            // because null does not equal false.
            return new List<SlotConfiguration>
            {
                currentConfiguration.Left.Programs.Length > slotNumber
                    ? currentConfiguration.Left.Programs[slotNumber]
                    : null,
                currentConfiguration.Right.Programs.Length > slotNumber
                    ? currentConfiguration.Right.Programs[slotNumber]
                    : null
            }.FirstOrDefault(configuration => configuration?.ProgramValue?.IsShadow == false);
        }

        private void UpdateShadowInfo(Sideable<InstrumentPrograms> currentConfiguration)
        {
            // Clears the previous result so a slot that is no longer shadowed loses its hint.
            IsNonShadowedSideNotReachable = false;
            NonShadowSide = null;
            ShadowSideTooltip = null;
            // Per-side flags used below to decide whether the other side can be reached and which
            // side acts as the shadow.
            var pciEnabled = programChangeInfoSupport.Value.ProgramChangeEnabledBinaurally();

            // CROS takes precedence over shadow programs. A CROS selection on one side makes the
            // other side the non-shadow side.
            if (crossSupport.Value.IsCrosSelected(StrictSide.Left, SessionId))
            {
                var side = CommonUI.Support.Side.Right;
                NonShadowSide = side.ToString();
                ShadowSideTooltip = "String.ProgramAssignment.Cross.Left.Label".GetString();
            }
            else if (crossSupport.Value.IsCrosSelected(StrictSide.Right, SessionId))
            {
                var side = CommonUI.Support.Side.Left;
                NonShadowSide = side.ToString();
                ShadowSideTooltip = "String.ProgramAssignment.Cross.Right.Label".GetString();
            }
            else if (currentConfiguration.Left?.Programs?.Length > SlotNumber && currentConfiguration.Left.Programs[SlotNumber].ProgramValue.IsShadow)
            {
                // A shadow program on the left makes the right side the non-shadow side. It is
                // marked unreachable when program change is not enabled on the right.
                SetShadowSide(StrictSide.Left);
                if (!pciEnabled.Right)
                {
                    // Set only in the two shadow-program branches; all other branches leave it
                    // false.
                    IsNonShadowedSideNotReachable = true;
                }
            }
            else if (currentConfiguration.Right?.Programs?.Length > SlotNumber && currentConfiguration.Right.Programs[SlotNumber].ProgramValue.IsShadow)
            {
                SetShadowSide(StrictSide.Right);
                if (!pciEnabled.Left)
                {
                    IsNonShadowedSideNotReachable = true;
                }
            }
            else if (!pciEnabled.Left && pciEnabled.Right && currentConfiguration.Right?.Programs?.Length > SlotNumber && !currentConfiguration.Right.Programs[SlotNumber].ProgramValue.IsShadow)
            {
                // With no shadow program, a side where program change is disabled is treated as
                // shadow, as long as the other side holds a real program at this index.
                SetShadowSide(StrictSide.Left);
            }
            else if (pciEnabled.Left && !pciEnabled.Right && currentConfiguration.Left?.Programs?.Length > SlotNumber && !currentConfiguration.Left.Programs[SlotNumber].ProgramValue.IsShadow)
            {
                SetShadowSide(StrictSide.Right);
            }
        }

        private void SetShadowSide(StrictSide shadowSide)
        {
            // Maps the shadow side to the opposite non-shadow side name and a side-specific
            // tooltip.
            switch (shadowSide)
            {
                case StrictSide.Left:
                {
                    const CommonUI.Support.Side side = CommonUI.Support.Side.Right;
                    NonShadowSide = side.ToString();
                    ShadowSideTooltip = "String.ProgramAssignment.ListeningToP1.Left.Label".GetString();
                    break;
                }
                case StrictSide.Right:
                {
                    const CommonUI.Support.Side side = CommonUI.Support.Side.Left;
                    NonShadowSide = side.ToString();
                    ShadowSideTooltip = "String.ProgramAssignment.ListeningToP1.Right.Label".GetString();
                    break;
                }
            }
        }

        private void InvokeAsync(Action action)
        {
            // Used by ExecuteReturn to defer work to the UI thread queue.
            uiSynchronizationContext.Post(action, System.Windows.Threading.DispatcherPriority.Normal);
        }

        #endregion

        private void OpenProgramConfigurationDialog(bool addingProgram)
        {
            // The tinnitus and speech rescue flags passed here are the values captured in
            // Initialize.
            var intialData = new AddEditProgramData()
            {
                Slot = ProgramSlot,
                AddingNewProgram = addingProgram,
                IsTinnitusTurnedOn = IsTinnitusOn,
                IsSpeechRescueTurnedOn = IsSpeechRescueOn,
            };

            viewController.Value.ActivateView("ProgramConfigurationView", null, intialData);
        }

        private void CreateUndoRedoSnapshot(string formatKey, params string[] parameters)
        {
            // Passes every side the selection reports, so the undo entry's name covers all of
            // them.
            var availableSides = selectionSupport.Value.AvailableSides.ToArray();
            undoRedoManager.Value.CreateUndoAction(SessionId, UndoRedoActionHelper.GetUndoRedoActionName(null, formatKey, availableSides, parameters));
        }

        private bool IsTinnitusTurnedOn()
        {
            // An empty slot has no program to query.
            if (IsEmptySlot())
            {
                return false;
            }
            return tinnitusSupport.Value.IsTinnitusOn(SessionId, ProgramManagerHelper.ToProgramSlot(SlotNumber));
        }

        private bool IsSpeechRescueTurnedOn()
        {
            if (IsEmptySlot())
            {
                return false;
            }
            string id = "FrequencyLoweringEnable";
            string groupId = "FrequencyLowering";

            // Builds a program-level trimmer path for this slot in the FrequencyLowering group,
            // then expands it into concrete paths for this session.
            var trimmerPath = Application.BusinessTierFacade.TrimmerPath.Create(SystemPart.Program, null, ProgramManagerHelper.ToProgramSlot(SlotNumber), groupId, id);

            string[] paths = trimmerManager.Value.QueryTrimmerPaths(SessionId, trimmerPath);

            foreach (Trimmer value in trimmerManager.Value.GetTrimmers(SessionId, paths))
            {
                // Ordinal, case-sensitive match. Any one returned trimmer with the value "On" is
                // enough.
                if (value.Value == "On")
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsEmptySlot()
        {
            // Depends on slotConfiguration, which Initialize and Update refresh.
            return slotConfiguration == null;
        }

        /// <summary>
        /// Its parameters match the first six constructor parameters; the Lazy service parameters
        /// are absent from it.
        /// </summary>
        [ImportingFactory]
        public delegate ProgramSlotData Factory(ProgramSlot programSlot, ProgramConfig[] availablePrograms, ProgramSlot firstEmptySlot, InstrumentPrograms leftCurrentConfiguration, InstrumentPrograms rightCurrentConfiguration, IUiSynchronizationContext uiSynchronizationContext);
    }
}
