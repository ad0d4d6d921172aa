/*
 * Drives the add-or-edit dialog for one program slot of the current fitting session. Initialize
 * reads the slot and mode from its state object and loads the session's current per-side
 * configuration. It then builds three grouped, sorted lists of selectable programs and preselects
 * whatever already occupies the slot, recording those values as the initial state. Picking a list
 * item, or editing the selected item, feeds a one-way dirty flag and a notice banner. Save adds,
 * edits, or only stores custom labels; a matching ProgramManagerStateChangedEvent then saves
 * labels and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

// ReSharper disable ExplicitCallerInfoArgument

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    [Export(typeof(ProgramConfigurationViewModel), IsSingleton = false)]
    public class ProgramConfigurationViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Joined with programSlot.ToLocatorName() to form the parameter passed into the undo/redo
        /// action name.
        /// </summary>
        private const string ProgramSlotPrefix = "String.Common.ProgramSlot.";

        /// <summary>
        /// Undo/redo name format keys, chosen in ExecuteSave by whether a program is being added or
        /// edited.
        /// </summary>
        private const string UndoRedoFormatAdd = "String.UndoRedo.ProgramManager.Add.Format(ProgramSlot)";
        private const string UndoRedoFormatEdit = "String.UndoRedo.ProgramManager.Edit.Format(ProgramSlot)";

        /// <summary>
        /// Template names for the Basic group, matched against each available program's
        /// ProgramValue.Name. When the instruments allow only one slot, InitializePrograms uses
        /// just the General template instead.
        /// </summary>
        private readonly string[] basicProgramsIds =
        {
            "PTM.Template.General",
            "PTM.Template.MusicExperience"
        };

        /// <summary>
        /// Dependencies are Lazy, so each service is resolved only on its first .Value access.
        /// </summary>
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<ICustomLabels> customLabels;

        /// <summary>
        /// Union of the three group lists, in Basic, Situational, Telecoil order. Used to find the
        /// single checked item and to locate the slot's existing program.
        /// </summary>
        private readonly UICollection<ProgramConfiguration> allPrograms = new UICollection<ProgramConfiguration>();

        /// <summary>
        /// Situational group template names; replaced by an empty list for single-slot instruments.
        /// </summary>
        private readonly string[] situationalProgramsIds =
        {
            "PTM.Template.SpeechInNoise",
            "PTM.Template.Comfort",
            "PTM.Template.AuditoriumMic",
            "PTM.Template.Music",
            "PTM.Template.PhoneMic"
        };

        /// <summary>
        /// Telecoil group template names; replaced by an empty list for single-slot instruments.
        /// </summary>
        private readonly string[] telecoilProgramsIds =
        {
            "PTM.Template.AuditoriumCoil",
            "PTM.Template.AuditoriumMicCoil",
            "PTM.Template.PhoneCoil",
            "PTM.Template.PhoneMicCoil"
        };

        /// <summary>
        /// Per-side instrument programs loaded once in Initialize. Used for the slot lookup, the
        /// slot-count checks and the accessory check.
        /// </summary>
        private Sideable<InstrumentPrograms> currentConfiguration;
        /// <summary>
        /// The slot being added or edited. The first slot accepts only general programs and gets
        /// its own banner text.
        /// </summary>
        private ProgramSlot programSlot;
        /// <summary>
        /// Set when Save starts and never cleared here, so CanExecuteSave keeps Save disabled after
        /// the first click.
        /// </summary>
        private bool savingData;

        // The data required to determine whether the form has ended up matching the initial state.
        private bool AddingProgram { get; set; }
        /// <summary>
        /// False when the selection comes from preloading the slot's program, true when the user
        /// picks an item. Gates ResetProgramSettingsIfInitialProgramWasSelectedBack.
        /// </summary>
        private bool SelectionChanged { get; set; }

        // Initial properties
        private string InitialProgram { get; set; }
        /// <summary>
        /// Captured by SetInitialValues. Blank or Uninitialized values stand in when the slot was
        /// empty.
        /// </summary>
        private Side InitialSideAssignment { get; set; }
        private string InitialRationale { get; set; }
        private string InitialProgramName { get; set; }
        private string InitialAdditionalInfo { get; set; }
        private string InitialInternalNote { get; set; }

        /// <summary>
        /// Each Initial...Changed property compares the captured value with the current selection.
        /// Each reports a change when nothing is selected but the captured value is non-null.
        /// </summary>
        private bool InitialProgramChanged => InitialProgram != SelectedConfiguration?.ProgramTemplate?.Name;
        private bool InitialRationaleChanged => InitialRationale != SelectedConfiguration?.SelectedRationale?.Id;
        private bool InitialSideAssignmentChanged => InitialSideAssignment != SelectedConfiguration?.SideAssignment;
        private bool InitialProgramNameChanged => InitialProgramName != SelectedConfiguration?.ProgramName;
        /// <summary>
        /// Null, empty and whitespace-only values count as equal. For example, an initial ""
        /// against the single space set in SelectProgramConfiguration fails the first test but
        /// passes neither whitespace test, so this is false.
        /// </summary>
        private bool InitialAdditionalInfoChanged => (InitialAdditionalInfo != SelectedConfiguration?.AdditionalInformation) && ((!string.IsNullOrWhiteSpace(InitialAdditionalInfo)) || (!string.IsNullOrWhiteSpace(SelectedConfiguration?.AdditionalInformation)));
        private bool InitialInternalNoteChanged => InitialInternalNote != SelectedConfiguration?.InternalNote;

        public ProgramConfiguration SelectedConfiguration
        {
            get => GetBackingValue<ProgramConfiguration>();
            set => SetBackingValue(value);
        }

        private bool IsFirstSlot => programSlot == ProgramSlot.First;

        /// <summary>
        /// Largest MaxSlotCount over both sides; a value of 1 marks single-slot instruments.
        /// </summary>
        private int MaxSlotCount => currentConfiguration.AsEnumerable().Max(c => c.MaxSlotCount);
        /// <summary>
        /// Decides whether custom labels must be saved. A template change counts only when editing;
        /// side and rationale are not label changes.
        /// </summary>
        private bool LabelsChanged => (!AddingProgram && InitialProgramChanged) || InitialProgramNameChanged || InitialInternalNoteChanged || InitialAdditionalInfoChanged;
        public override string Title => PhoenixStringExtension.GetString(AddingProgram ? "String.ProgramManager.ProgramConfiguration.Title.AddProgram" : "String.ProgramManager.ProgramConfiguration.Title.EditProgram");

        public bool IsTinnitusOn { get; private set; }
        public bool IsSpeechRescueOn { get; private set; }

        // Used to reset additional data field when it was empty - bug 72969
        public IUICommand ElementFocusedCommand { get; private set; }

        /// <summary>
        /// Each group list is filled once by InitializePrograms in the order returned by the
        /// sorting service.
        /// </summary>
        public UICollection<ProgramConfiguration> BasicPrograms { get; } = new UICollection<ProgramConfiguration>();
        public UICollection<ProgramConfiguration> SituationalPrograms { get; } = new UICollection<ProgramConfiguration>();
        public UICollection<ProgramConfiguration> TelecoilPrograms { get; } = new UICollection<ProgramConfiguration>();

        [ImportingConstructor]
        public ProgramConfigurationViewModel(Lazy<IFittingSupport> fittingSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IProgramManager> programManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<ICustomLabels> customLabels,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.fittingSupport = fittingSupport;
            this.programInfoProvider = programInfoProvider;
            this.programManager = programManager;
            this.selectionSupport = selectionSupport;
            this.sortingService = sortingService;
            this.undoRedoManager = undoRedoManager;
            this.customLabels = customLabels;
        }

        public override void Initialize(object state)
        {
            // The state must be an AddEditProgramData, or the cast throws. Order matters here. The
            // configuration is loaded before InitializePrograms reads slot counts. The lists exist
            // before SelectCurrentProgram searches them. The accessory banner is set before
            // selection, so UpdateNotifications finds InlineBanner non-null and keeps it.
            base.Initialize(state);

            var data = (AddEditProgramData)state;
            programSlot = data.Slot;
            AddingProgram = data.AddingNewProgram;
            IsTinnitusOn = data.IsTinnitusTurnedOn;
            IsSpeechRescueOn = data.IsSpeechRescueTurnedOn;

            currentConfiguration = programManager.Value.GetCurrentConfiguration(fittingSupport.Value.SessionId);

            ElementFocusedCommand = new UICommand(ElementFocusedExecute);

            InitializePrograms();
            InitializeExternalAccessoryNotification();
            SelectCurrentProgram();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        private void InitializeExternalAccessoryNotification()
        {
            // Only a new program can trigger this notice; the helper is asked about one additional
            // program.
            if (AddingProgram && ProgramManagerHelper.NeedAccessoryToChangeProgram(selectionSupport, currentConfiguration, 1))
            {
                var label = "String.ProgramManager.ProgramConfiguration.Notification.ExternalAccessoryNeeded";

                InlineBanner = new InlineBanner
                {
                    Id = label,
                    LabelKey = label,
                    Severity = Severity.Notice
                };
            }
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Save is preferred and enabled only while CanExecuteSave holds.
            Commands.Add(new UICommand(ExecuteSave, CanExecuteSave)
            {
                Id = "Save",
                LabelKey = "String.ProgramManager.ProgramConfiguration.Command.SaveProgram",
                IsPreferred = true
            });

            Commands.Add(new UICommand(ExecuteCancel)
            {
                Id = "Cancel",
                LabelKey = "String.Common.Command.ZENTATRA.Cancel.Label"
            });
        }

        private void InitializePrograms()
        {
            var availablePrograms = programManager.Value.GetAvailablePrograms(fittingSupport.Value.SessionId);
            // Same measure as MaxSlotCount. Single-slot instruments offer only the General
            // template, and the Situational and Telecoil groups stay empty.
            var isMono = currentConfiguration.AsEnumerable().Max(c => c.MaxSlotCount) == 1;

            InitializeProgramsList(BasicPrograms, isMono ? new[] { "PTM.Template.General" } : basicProgramsIds, "ProgramManager.Programs.Basic", availablePrograms);
            InitializeProgramsList(SituationalPrograms, isMono ? Array.Empty<string>() : situationalProgramsIds, "ProgramManager.Programs.Situational", availablePrograms);
            InitializeProgramsList(TelecoilPrograms, isMono ? Array.Empty<string>() : telecoilProgramsIds, "ProgramManager.Programs.Telecoil", availablePrograms);

            allPrograms.AddRange(BasicPrograms);
            allPrograms.AddRange(SituationalPrograms);
            allPrograms.AddRange(TelecoilPrograms);
        }

        private void InitializeProgramsList(UICollection<ProgramConfiguration> programsList, string[] programsIds, string sortingContext, IEnumerable<ProgramConfig> availablePrograms)
        {
            // Keeps available programs whose template name is in the group's list. Final order
            // comes from the sorting service keyed by Name, not from the id array.
            var matchingPrograms = availablePrograms
                .Where(x => programsIds.Contains(x.ProgramValue.Name))
                .Select(CreateProgramConfiguration)
                .ToList();
            var sortedMatchingPrograms = sortingService.Value.Sort(sortingContext, matchingPrograms, p => p.Name, p => p.Name);
            programsList.AddRange(sortedMatchingPrograms);
        }

        private ProgramConfiguration CreateProgramConfiguration(ProgramConfig programConfig)
        {
            // Replaces the rationale array on the ProgramConfig with a name-sorted copy before it
            // is wrapped.
            if (programConfig.Rationales != null)
            {
                programConfig.Rationales = sortingService.Value.Sort("ProgramManager.Rationales", programConfig.Rationales, rationale => rationale.Name).ToArray();
            }

            var feature = new ProgramConfiguration(programConfig, selectionSupport.Value, programInfoProvider.Value);
            // The execute action ignores which item fired it. SelectProgramConfiguration instead
            // looks for the one item whose command is checked.
            feature.Command = new UICommand(() => SelectProgramConfiguration(), () => CanSelectProgramConfiguration(programConfig));
            return feature;
        }

        private bool CanSelectProgramConfiguration(ProgramConfig programConfig)
        {
            // On the first slot only general programs can be chosen; on any other slot every
            // program can.
            return !(IsFirstSlot && !programInfoProvider.Value.IsGeneralProgram(programConfig.ProgramValue));
        }

        private void SelectProgramConfiguration(bool selectionChanged = true)
        {
            if (SelectedConfiguration != null)
            {
                // Detaches the handler from the previous selection, so edits to an item that is no
                // longer selected stop updating dirty state.
                SelectedConfiguration.PropertyChanged -= OnSelectedConfigurationPropertyChanged;
            }

            // Single throws unless exactly one item's command is checked.
            SelectedConfiguration = allPrograms.Single(p => p.Command.IsChecked);
            SelectedConfiguration.PropertyChanged += OnSelectedConfigurationPropertyChanged;
            SelectionChanged = selectionChanged;

            // UpdateDirtyStatus runs first because UpdateNotifications reads IsDirty.
            UpdateDirtyStatus();
            UpdateNotifications();
            ResetProgramSettingsIfInitialProgramWasSelectedBack();

            // The placeholder space is turned back into an empty string by ElementFocusedExecute.
            // InitialAdditionalInfoChanged treats whitespace as empty, so the space never counts
            // as a label change.
            if(string.IsNullOrWhiteSpace(SelectedConfiguration.AdditionalInformation))
            {
                // bckg 72969
                // The GenieNxt UI expects just a space. Everything else compiles as empty and won't add the watermark again.
                SelectedConfiguration.AdditionalInformation = " ";
                RaisePropertyChanged(nameof(SelectedConfiguration));
            }
        }

        /// <summary>
        /// Invoked through ElementFocusedCommand; clears a whitespace-only AdditionalInformation to
        /// empty.
        /// </summary>
        private void ElementFocusedExecute()
        {
            // bckg 72969
            // Reset spaces in case of additional file
            if (SelectedConfiguration != null && string.IsNullOrWhiteSpace(SelectedConfiguration.AdditionalInformation))
            {
                SelectedConfiguration.AdditionalInformation = string.Empty;
            }
        }

        private void OnSelectedConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateDirtyStatus();
            UpdateNotifications();
        }

        /// <summary>
        /// Sticky: once true it stays true for the dialog, even if the user restores every initial
        /// value.
        /// </summary>
        private bool IsDirty { get; set; }

        private void UpdateDirtyStatus()
        {
            if (IsDirty)
            {
                return;
            }

            // Only program, rationale or side changes make the edit dirty. Label fields are
            // tracked separately through LabelsChanged.
            if (InitialProgramChanged || InitialRationaleChanged || InitialSideAssignmentChanged)
            {
                IsDirty = true;
            }
        }

        private void UpdateNotifications()
        {
            // The banner appears only when editing a dirty slot with no banner yet shown, so an
            // existing banner is never replaced.
            if (!IsDirty || AddingProgram || InlineBanner != null)
            {
                return;
            }

            // A first slot on single-slot instruments gets the OneSlotOnly P1 text, any other
            // first slot gets the P1 text, and every other slot gets the PX text.
            var label = IsFirstSlot ? MaxSlotCount == 1 ? "String.ProgramManager.ProgramConfiguration.Notification.ChangingP1Type.OneSlotOnly" : "String.ProgramManager.ProgramConfiguration.Notification.ChangingP1Type" : "String.ProgramManager.ProgramConfiguration.Notification.ChangingPXType";
            InlineBanner = new InlineBanner
            {
                Id = label,
                LabelKey = label,
                Severity = Severity.Notice
            };
        }

        /// <summary>
        ///     This workaround makes program settings behave as they did prior to changes known as OTOS-7503.
        /// </summary>
        private void ResetProgramSettingsIfInitialProgramWasSelectedBack()
        {
            // Acts only when a user selection on a non-first slot, while editing, lands back on
            // the initially saved template. That item's rationale, side and labels then return to
            // defaults.
            if (AddingProgram || IsFirstSlot || SelectedConfiguration == null || !SelectionChanged || InitialProgramChanged)
            {
                return;
            }

            SelectedConfiguration.SetDefaultRationale();
            SelectedConfiguration.SetDefaultSide();
            SelectedConfiguration.ClearLabels();
        }

        private void ExecuteSave()
        {
            savingData = true;

            var programsConfiguration = new Sideable<SlotConfiguration>();
            // Expands the assignment into concrete sides. Sides without an instrument are skipped
            // and stay unassigned in the result.
            foreach (var achievableSide in SelectedConfiguration.SideAssignment.ToStrictSides())
            {
                if (selectionSupport.Value.HasInstrument(achievableSide))
                {
                    var slotConfiguration = new SlotConfiguration
                    {
                        ProgramValue = SelectedConfiguration.ProgramTemplate,
                        RationaleValue = SelectedConfiguration.IsGeneralProgram
                            ? SelectedConfiguration.ProgramRationales?.First(x => x.Name == SelectedConfiguration.SelectedRationale.Id)
                            : null
                    };
                    programsConfiguration.Assign(achievableSide, slotConfiguration.Copy());
                }
            }

            var sessionId = fittingSupport.Value.SessionId;
            // Adding takes an undo snapshot and calls Add. The dialog stays open until the
            // state-changed event closes it.
            if (AddingProgram)
            {
                LoggingExtensions.PerformanceAreasLogging?.OnAddingProgram();
                CreateUndoRedoSnapshot(sessionId, UndoRedoFormatAdd, ProgramSlotPrefix + programSlot.ToLocatorName());
                programManager.Value.Add(sessionId, programsConfiguration, programInfoProvider.Value.BaseProgram);
                return;
            }

            // An edit with no program, rationale or side change skips Edit and the undo snapshot.
            // It only saves changed labels and closes.
            if (!IsDirty)
            {
                SaveLabelsIfNeeded();
                DialogResult = true;
                return;
            }
            LoggingExtensions.PerformanceAreasLogging?.OnEditingProgram();
            CreateUndoRedoSnapshot(sessionId, UndoRedoFormatEdit, ProgramSlotPrefix + programSlot.ToLocatorName());
            programManager.Value.Edit(sessionId, programsConfiguration, programSlot, programInfoProvider.Value.BaseProgram);
        }

        private bool CanExecuteSave()
        {
            // Save is enabled when no save is under way, an item is selected, and either sides
            // cannot be assigned or a side has been chosen.
            return !savingData && SelectedConfiguration != null && (!SelectedConfiguration.CanSideBeAssigned || SelectedConfiguration.SideAssignment != Side.Uninitialized);
        }

        private void ExecuteCancel()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Writes the slot's name, internal note and additional information only when LabelsChanged
        /// reports a difference.
        /// </summary>
        private void SaveLabelsIfNeeded()
        {
            if (LabelsChanged)
            {
                LoggingExtensions.PerformanceAreasLogging?.OnSavingCustomLabels();

                customLabels.Value.SetCustomLabel(programSlot, SelectedConfiguration.ProgramName, SelectedConfiguration.InternalNote, SelectedConfiguration.AdditionalInformation);
            }
        }

        private void SelectCurrentProgram()
        {
            var slotConfig = GetSlotConfiguration(currentConfiguration);
            // An empty slot on both sides leaves nothing preselected and records blank initial
            // values.
            if (!slotConfig
                .AsEnumerable()
                .Any())
            {
                SetInitialValues();
                return;
            }

            // Returns null when no labels exist for this slot, and throws if more than one entry
            // exists.
            var savedLabels = customLabels.Value.GetCustomLabelsForLocale(null).SingleOrDefault(x => x.SlotId == programSlot);

            // Matches the template name on either side. Single throws if the slot's program is in
            // none of the lists or matches more than one item.
            var config = allPrograms.Single(x => x.ProgramTemplate.Name == slotConfig.Left?.ProgramValue?.Name || x.ProgramTemplate.Name == slotConfig.Right?.ProgramValue?.Name);
            config.SetSideAssignment(slotConfig);
            config.SetCustomLabels(savedLabels);
            if (programInfoProvider.Value.IsGeneralProgram(config.ProgramTemplate))
            {
                // Uses the Right side's rationale when Left is missing or a shadow, otherwise
                // Left's. For example, Left null gives Right's rationale name.
                var rationaleName = slotConfig.Left?.ProgramValue.IsShadow ?? true
                    ? slotConfig.Right.RationaleValue.Name
                    : slotConfig.Left.RationaleValue.Name;
                config.ConfigureRationale(rationaleName);
            }

            // Checks the item so the following Single lookup finds it. Initial values are captured
            // before selection, so InitialProgramChanged starts false.
            config.Command.IsChecked = true;
            SetInitialValues(config);
            SelectProgramConfiguration(false);
        }

        private void SetInitialValues(ProgramConfiguration programConfiguration = null)
        {
            // With no configuration, the initial program and labels are empty strings, the side is
            // Uninitialized and the rationale is null.
            InitialProgram = programConfiguration != null ? programConfiguration.ProgramTemplate.Name : string.Empty;
            InitialRationale = (programConfiguration != null && programConfiguration.IsGeneralProgram) ? programConfiguration.SelectedRationale.Id : null;
            InitialSideAssignment = programConfiguration != null ? programConfiguration.SideAssignment : Side.Uninitialized;
            InitialInternalNote = programConfiguration != null ? programConfiguration.InternalNote : string.Empty;
            InitialProgramName = programConfiguration != null ? programConfiguration.ProgramName : string.Empty;
            InitialAdditionalInfo = programConfiguration != null ? programConfiguration.AdditionalInformation : string.Empty;
        }

        private Sideable<SlotConfiguration> GetSlotConfiguration(Sideable<InstrumentPrograms> currentConfiguration)
        {
            // A slot index beyond a side's program array length yields null for that side.
            return new Sideable<SlotConfiguration>
            {
                Left = currentConfiguration.Left.Programs.Length > programSlot.ToProgramIndex() ? currentConfiguration.Left.Programs[programSlot.ToProgramIndex()] : null,
                Right = currentConfiguration.Right.Programs.Length > programSlot.ToProgramIndex() ? currentConfiguration.Right.Programs[programSlot.ToProgramIndex()] : null,
            };
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Ignores events from other sessions, operations other than Add or Edit, and events
            // that arrive before anything is selected.
            if (fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            if (e.ProgramManagerOperation is not (ProgramManagerOperation.Edit or ProgramManagerOperation.Add))
            {
                return;
            }

            if (SelectedConfiguration == null)
            {
                return;
            }

            // Runs after the Add or Edit started by ExecuteSave completes; labels are saved last,
            // then the dialog closes.
            SaveLabelsIfNeeded();
            DialogResult = true;
        }

        private void CreateUndoRedoSnapshot(string sessionId, string formatKey, params string[] parameters)
        {
            // The available sides feed the undo/redo action name built from the format key and
            // slot parameter.
            var availableSides = selectionSupport.Value.AvailableSides.ToArray();
            var undoRedoActionName = UndoRedoActionHelper.GetUndoRedoActionName(null, formatKey, availableSides, parameters);
            undoRedoManager.Value.CreateUndoAction(sessionId, undoRedoActionName);
        }
    }
}
