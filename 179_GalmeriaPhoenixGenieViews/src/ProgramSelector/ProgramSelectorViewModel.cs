/*
 * Builds one selectable command per instrument program slot, plus a toggle command for program
 * linking, from the program configuration of the session that owns the medium connection.
 * AddCommands and Update load the configuration, the active tinnitus slots, the program count and
 * the active program into fields. FillPrograms then rebuilds Programs, and
 * UpdateProgramsProperties fills in labels, lazy tooltips and the checked entry. Event handlers
 * drop events for other sessions. Configuration events call Update, while navigation and
 * remote-assistance events call UpdateProgramSelectorState, which recomputes from the current task
 * and panel whether programs may be changed or linked. Choosing a program or toggling linking
 * writes the value to the active session and to each active temporary session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.UploadState;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieCustomControls;
using ApplicationCore = Galmeria.Phoenix.Application.ApplicationCore;
using FeedbackMeasurementManager = Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager; // the namespace the file names types by

namespace Galmeria.Phoenix.GenieViews.ProgramSelector
{
    /// <summary>
    /// All selector state lives in the fields below and is reloaded from the services on each
    /// Update, so the fields are a snapshot of one session at a time.
    /// </summary>
    [Export(typeof(ProgramSelectorViewModel), IsSingleton = false)]
    public class ProgramSelectorViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Recomputed from the navigation task by UpdateProgramChangeAllowed and read by
        /// CanSelectProgram; it stays false, blocking every selection, until
        /// UpdateProgramSelectorState first runs.
        /// </summary>
        private bool programChangedAllowed;
        /// <summary>
        /// True only when neither the task nor a panel prefix is in a no-linking list; gates
        /// CanLinkPrograms and picks the Enabled or Disabled linking tooltip.
        /// </summary>
        private bool programLinkingAllowed;
        /// <summary>
        /// Read only by the branch of UpdateProgramLinkingValue taken when the
        /// Cet5517GenieProgramSelectorUpdate feature is off, where it forces the linking toggle
        /// unchecked.
        /// </summary>
        private bool programLinkingUnlinked;
        /// <summary>
        /// Services are wrapped in Lazy and resolved on first access to Value.
        /// </summary>
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<INavigationControl> navigationControl;
        private readonly Lazy<IRemoteAssistanceUploadState> remoteAssistanceUploadState;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        /// <summary>
        /// Mirrors the toggle's IsChecked. While ProgramLinkingCommand is still null it reads as
        /// false and writes are dropped, so setting it before CreateProgramLinkingCommand has no
        /// effect.
        /// </summary>
        private bool ProgramLinkingValue
        {
            get => ProgramLinkingCommand?.IsChecked ?? false;
            set
            {
                UICommand programLinkingCommand = ProgramLinkingCommand;
                if (programLinkingCommand != null)
                {
                    programLinkingCommand.IsChecked = value;
                    // IsChecked is assigned before Refresh so that the refresh sees the new state.
                    programLinkingCommand.Refresh();
                }
            }
        }

        /// <summary>
        /// Entry i controls zero-based program index i, so entry 0 is program 1. FillPrograms
        /// replaces the whole collection on every load.
        /// </summary>
        public UICommandCollection Programs
        {
            get => GetBackingValue<UICommandCollection>("Programs");
            private set => SetBackingValue(value, "Programs");
        }

        public UICommand ProgramLinkingCommand
        {
            get => GetBackingValue<UICommand>("ProgramLinkingCommand");
            private set => SetBackingValue(value, "ProgramLinkingCommand");
        }

        /// <summary>
        /// Computed rather than stored, so UpdateProgramSelectorState raises its change
        /// notification by hand.
        /// </summary>
        public bool ProgramSelectorDisabled => !remoteAssistanceUploadState.Value.CanChangePrograms;

        /// <summary>
        /// Compared by exact match against the navigation task only; the panel is not consulted.
        /// </summary>
        private readonly string[] toolsWhereProgramChangeIsNotAllowed = new string[]
        {
            "DataLogging",
            "DataLoggingSummary",
            "UsageLogging",
            "VolumeControlLogging",
            "DataLoggingEnvironments",
            "DataLoggingSpeechActivityTabs",
            "SoundEqualizer",
            "FittingAcoustics",
            "InSituAudiometry",
            "InstrumentAcoustics"
        };

        /// <summary>
        /// Compared by exact match against the task. Panels are checked separately, by prefix,
        /// against toolsWhereProgramLinkingAppearsUnlinked.
        /// </summary>
        private readonly string[] toolsWhereProgramLinkingIsNotAllowed = new string[]
        {
            "AutomaticAdaptationManager",
            "Automatics",
            "Bimodal",
            "Cros",
            "DataLogging",
            "DataLoggingSummary",
            "UsageLogging",
            "VolumeControlLogging",
            "DataLoggingEnvironments",
            "DataLoggingSpeechActivityTabs",
            "SoundEqualizer",
            "FeedbackManager",
            "FeedbackManagerBee",
            "FittingAcoustics",
            "FrequencyLowering",
            "InSituAudiometry",
            "InstrumentAcoustics",
            "NoiseSuppressionAdvanced",
            "NoiseSuppressionAdvancedNext",
            "NoiseSuppressionAdvancedNextGen7",
            "NoiseSuppressionBasic",
            "TransientNoiseAttenuation"
        };

        /// <summary>
        /// Used twice: as exact task names and as panel prefixes. Each of its nine names also
        /// appears in toolsWhereProgramLinkingIsNotAllowed, so an entry here always disallows
        /// linking as well.
        /// </summary>
        private readonly string[] toolsWhereProgramLinkingAppearsUnlinked = new string[]
        {
            "Automatics",
            "Cros",
            "Bimodal",
            "FrequencyLowering",
            "NoiseSuppressionAdvanced",
            "NoiseSuppressionAdvancedNext",
            "NoiseSuppressionAdvancedNextGen7",
            "NoiseSuppressionBasic",
            "TransientNoiseAttenuation"
        };

        /// <summary>
        /// Stays -1 until AddCommands or Update reads the configuration.
        /// </summary>
        private int programCount = -1;
        /// <summary>
        /// Zero-based index of the active program, converted from the slot. SelectProgram compares
        /// against it to skip writing a program that is already active.
        /// </summary>
        private int currentSelectedProgram = -1;
        /// <summary>
        /// Cleared while a feedback measurement is running; it blocks both program selection and
        /// linking.
        /// </summary>
        private bool isNotMeasuringFeedback = true;
        /// <summary>
        /// Left and Right sides; either may be null, and the two sides may hold different numbers
        /// of programs.
        /// </summary>
        private Sideable<InstrumentPrograms> programConfiguration;
        /// <summary>
        /// May be null; lookups use ?. with == true, so a null set counts as no tinnitus.
        /// </summary>
        private IEnumerable<ProgramSlot> tinnitusProgramConfiguration;

        [ImportingConstructor]
        public ProgramSelectorViewModel(
            Lazy<IProgramManager> programManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<INavigationControl> navigationControl,
            Lazy<IRemoteAssistanceUploadState> remoteAssistanceUploadState,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IProgramInfoProvider> programInfoProvider,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.programManager = programManager;
            this.tinnitusSupport = tinnitusSupport;
            this.navigationControl = navigationControl;
            this.remoteAssistanceUploadState = remoteAssistanceUploadState;
            this.temporarySessionManager = temporarySessionManager;
            this.programInfoProvider = programInfoProvider;
            
            // Initialize UI command collection
            Programs = new UICommandCollection(); //No instantiated commands yet...
        }

        /// <summary>
        /// Every session-scoped handler compares the event's session id against this value.
        /// </summary>
        protected override string ActiveFittingSessionId => temporarySessionManager.Value.SessionThatOwnsMediumConnection;

        public override void Initialize()
        {
            base.Initialize();

            // Runs after base initialization so the allowed flags and the linking toggle match the
            // current navigation before the first user action.
            this.UpdateProgramSelectorState();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Read once so that all four queries below target the same session.
            string id = ActiveFittingSessionId;
            programConfiguration = programManager.Value.GetCurrentConfiguration(id);
            tinnitusProgramConfiguration = tinnitusSupport.Value.GetActiveTinnitusProgramSlots(id);
            programCount = GetProgramCount();
            currentSelectedProgram = ProgramManagerHelper.ToProgramIndex(programManager.Value.GetActiveProgram(id));
            
            // Must come before CreateProgramLinkingCommand, whose UpdateProgramLinkingState ends
            // in a highlight pass over Programs and reads currentSelectedProgram.
            FillPrograms();
            
            CreateProgramLinkingCommand();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents(); //Handle base class tasks first

            //Subscribe local methods to events, (Always necesary to also unsubscribe, normally in UnsubscribeEvents() below)
            SubscribeToEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            // Each subscription here has a matching unsubscribe in UnsubscribeFromEvents.
            SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded);
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            SubscribeToEvent<ProgramLinkingChangedEvent>(OnProgramLinkingChanged);
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            SubscribeToEvent<FeedbackMeasurementStateChangedEvent>(OnFeedbackMeasurementChanged);
            SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged);
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            SubscribeToEvent<RemoteAssistanceFlushStateComputedEvent>(OnRemoteAssistanceFlushStateComputed);
            SubscribeToEvent<RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChanged);
            SubscribeToEvent<SelectedPanelChangedEvent>(OnSelectedPanelChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents(); //Handle base class tasks first
            
            //Unsubscribe here...
            UnsubscribeFromEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            UnsubscribeFromEvent<SessionDataLoadedEvent>(OnSessionDataLoaded);
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<ProgramLinkingChangedEvent>(OnProgramLinkingChanged);
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<FeedbackMeasurementStateChangedEvent>(OnFeedbackMeasurementChanged);
            UnsubscribeFromEvent<NavigationChangedEvent>(OnNavigationChanged);
            UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            UnsubscribeFromEvent<RemoteAssistanceFlushStateComputedEvent>(OnRemoteAssistanceFlushStateComputed);
            UnsubscribeFromEvent<RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChanged);
            UnsubscribeFromEvent<SelectedPanelChangedEvent>(OnSelectedPanelChanged);
        }

        protected override void OnInstrumentSettingsRequerySuggested(Application.ApplicationCore.InstrumentSettingsRequerySuggestedEvent e)
        {
            base.OnInstrumentSettingsRequerySuggested(e);

            string fittingSessionId = this.ActiveFittingSessionId;
            // Requery events for any other session are ignored.
            if (e.FittingSessionId != fittingSessionId) { return; }

            Update(fittingSessionId);
        }

        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            // Only temporary sessions with a medium connection change the session this view shows;
            // the started session's own id is loaded.
            if (e.Id.HasMediumConnection)
            {
                this.Update(e.Id.SessionId);
            }
        }

        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            if (e.Id.HasMediumConnection)
            {
                // After the session ends, reloads whichever session ActiveFittingSessionId names
                // at that moment.
                this.Update(ActiveFittingSessionId);
            }
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            string fittingSessionId = this.ActiveFittingSessionId;
            if (e.FittingSessionId != fittingSessionId) { return; }

            Update(fittingSessionId);
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            string fittingSessionId = this.ActiveFittingSessionId;
            if (e.FittingSessionId != fittingSessionId) { return; }

            Update(fittingSessionId);
        }

        private void OnProgramLinkingChanged(ProgramLinkingChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId) { return; }

            // With the feature on, the toggle takes the event's new state directly. With it off,
            // the state is recomputed from navigation and the stored linking, which can override
            // e.NewState.
            if (IsFeatureEnabled(FeatureName.Cet5517GenieProgramSelectorUpdate))
            {
                // Program linking is always on for some tasks,
                // but this message may still be sent (usually off - so...)
                ProgramLinkingValue = e.NewState;
                UpdateProgramHighlight();
            }
            else
            {
                this.UpdateProgramLinkingState();
            }
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            string fittingSessionId = this.ActiveFittingSessionId;
            // Returns early unless some changed trimmer has the name TinnitusOnOff; All is true
            // for an empty path list, so an event with no paths is also ignored.
            if (e.FittingSessionId != fittingSessionId ||
                e.TrimmerPath.All(path => TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerName) != "TinnitusOnOff"))
            {
                return;
            }

            Update(fittingSessionId);
        }

        private void OnFeedbackMeasurementChanged(FeedbackMeasurementStateChangedEvent e)
        {
            string fittingSessionId = this.ActiveFittingSessionId;
            if (e.FittingSessionId != fittingSessionId) { return; }
            FeedbackMeasurementManager.MeasurementStatus[] measurementStatus = new[]
            {
                FeedbackMeasurementManager.MeasurementStatus.AwaitingIgnoreResult,
                FeedbackMeasurementManager.MeasurementStatus.Measuring
            };
            // Only AwaitingIgnoreResult and Measuring count as measuring; any other status enables
            // selection and linking again.
            isNotMeasuringFeedback = !measurementStatus.Contains(e.State.Status);

            // Reloads so that the program commands re-query CanSelectProgram with the new flag.
            Update(fittingSessionId);
        }

        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            // Navigation and remote-assistance handlers do not reload the configuration; they only
            // recompute the allowed flags and the linking toggle.
            UpdateProgramSelectorState(); 
        }

        private void OnRemoteAssistanceFlushStateComputed(RemoteAssistanceFlushStateComputedEvent e)
        {
            UpdateProgramSelectorState();
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            UpdateProgramSelectorState();
        }

        private void OnRemoteAssistanceIsConnectionOkChanged(RemoteAssistanceIsConnectionOkChangedEvent e)
        {
            UpdateProgramSelectorState();
        }

        private void OnSelectedPanelChanged(SelectedPanelChangedEvent e)
        {
            UpdateProgramSelectorState();
        }

        /// <summary>
        /// Repeats the loading done in AddCommands for the given session, rebuilding Programs.
        /// ProgramLinkingCommand is kept and only has its state updated.
        /// </summary>
        private void Update(string sid)
        {
            programConfiguration = programManager.Value.GetCurrentConfiguration(sid);
            tinnitusProgramConfiguration = tinnitusSupport.Value.GetActiveTinnitusProgramSlots(sid);
            programCount = GetProgramCount();
            currentSelectedProgram = ProgramManagerHelper.ToProgramIndex(programManager.Value.GetActiveProgram(sid));
            FillPrograms();

            // Needs to be called to update program selector's IsChecked property
            Programs.ForEach(c => c.Refresh());
            
            // Runs last because its highlight pass walks the newly built Programs collection.
            UpdateProgramLinkingState();
        }

        private void FillPrograms()
        {
            //Create commands
            List<UICommand> newList = new List<UICommand>();
            // Rationale is shown on an entry only when there is exactly one program.
            bool oneProgram = programCount == 1;
            for (int i = 0; i < programCount; i++)
            {
                int programIndex = i; // 'i' is passed by reference to lambda expression - make copy of 'i' to preserve value between calls
                // Each command closes over its own index: executing it calls SelectProgram, and
                // its availability comes from CanSelectProgram.
                newList.Add(new ProgramSelectorUICommand(() => SelectProgram(programIndex), () => CanSelectProgram(programIndex))
                {
                    Id = "ProgramSelector.SelectProgram." + programIndex,
                    GraphicKey = ProgramManagerHelper.ToProgramSlot(programIndex).ToLocatorName(),
                    ShowRationale = oneProgram
                });
            }
            // Assigned as a whole new collection rather than changed in place, so earlier command
            // instances are dropped.
            Programs = new UICommandCollection(newList);

            //Set descriptions, need to be refreshable on language change, so method is called as well during language change
            UpdateProgramsProperties();
        }

        /// <summary>
        /// Program 1 is filled separately because its slot's rationale is also passed into every
        /// other program's tooltip.
        /// </summary>
        [LanguageChangeAware]
        private void UpdateProgramsProperties()
        {
            // Without this guard, Programs[0] below would be out of range for an empty
            // configuration.
            if (programCount == 0) return;

            // Program 1 is always shown.
            bool hasP1Tinnitus = tinnitusProgramConfiguration?.Contains(ProgramManagerHelper.ToProgramSlot(0)) == true;
            SlotConfiguration p1Slot = GetSlotConfiguration(0);

            // Fill in Program 1 content
            ProgramSelectorUICommand p1 = Programs[0] as ProgramSelectorUICommand;
            p1.ProgramNumber = programInfoProvider.Value.GetProgramSlotDisplayString(ProgramManagerHelper.ToProgramSlot(0));
            p1.ProgramName = programInfoProvider.Value.GetProgramName(programConfiguration, 0);
            p1.Rationale = programInfoProvider.Value.GetRationaleDisplayString(p1Slot.RationaleValue);
            // The tooltip is a delegate, so checked and linking state are read when it is shown,
            // not when it is set.
            p1.SetResourceDescriptionDelegate(() => GetProgramToolTip(0, p1Slot.ProgramValue, p1Slot.RationaleValue, hasP1Tinnitus));

            // Only ever set to true here; this method never clears other entries.
            if (this.currentSelectedProgram == 0)
            {
                p1.IsChecked = true;
            }

            for (int i = 1; i < programCount; ++i)
            {
                // Copied so that each tooltip delegate captures its own index instead of the loop
                // variable.
                int index = i;
                bool hasTinnitus = tinnitusProgramConfiguration?.Contains(ProgramManagerHelper.ToProgramSlot(index)) == true;
                SlotConfiguration slot = GetSlotConfiguration(index);

                ProgramSelectorUICommand pCmd = Programs[index] as ProgramSelectorUICommand;
                pCmd.ProgramNumber = programInfoProvider.Value.GetProgramSlotDisplayString(ProgramManagerHelper.ToProgramSlot(index));
                pCmd.ProgramName = this.programInfoProvider.Value.GetProgramName(programConfiguration, index);
                pCmd.Rationale = programInfoProvider.Value.GetRationaleDisplayString(slot.RationaleValue);
                // Passes program 1's rationale so that non-P1 tooltips can name program 1.
                pCmd.SetResourceDescriptionDelegate(() => GetProgramToolTip(index, slot.ProgramValue, slot.RationaleValue, hasTinnitus, p1Slot.RationaleValue));

                if (currentSelectedProgram == index)
                {
                    pCmd.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// With the feature on, picks one of six localized formats by program count, linking state,
        /// whether this is P1 and whether it is checked. Example: three programs, linking off,
        /// index 2 unchecked uses the LinkingOff.OtherPrograms.Deselected format with this
        /// program's name and P1's name. With the feature off, the provider's display string is
        /// used.
        /// </summary>
        private string GetProgramToolTip(int index, ProgramTemplate programTemplate, Rationale rationale, bool hasTinnitus, Rationale p1Rationale = null)
        {
            if (IsFeatureEnabled(FeatureName.Cet5517GenieProgramSelectorUpdate))
            {
                object programName = GetProgramName(index, rationale, hasTinnitus);
                // Null for P1 itself, whose formats never use it; P1's name here always uses the
                // non-tinnitus format because hasTinnitus defaults to false.
                object p1Name = p1Rationale != null ? GetProgramName(0, p1Rationale) : null;
                bool oneProgram = programCount == 1;
                bool p1 = index == 0;
                bool selected = Programs[index].IsChecked;
                
                // The linking-off formats apply only with more than one program; a single program
                // falls through to OneProgram whatever the linking state.
                if (!oneProgram && !ProgramLinkingValue)
                {
                    if (!p1)
                    {
                        if (!selected)
                        {
                            //More than 1 program, Linking Off, not P1, program not selected
                            return string.Format(GetLocalizedString("String.ProgramSelector.Item.Description.MorePrograms.LinkingOff.OtherPrograms.Deselected.Format(ProgramName.P1Name)"), programName, p1Name);
                        }

                        //More than 1 program, Linking Off, not P1, program selected
                        return string.Format(GetLocalizedString("String.ProgramSelector.Item.Description.MorePrograms.LinkingOff.OtherPrograms.Selected.Format(ProgramName)"), programName);
                    }
                    
                    if (!selected)
                    {
                        //More than 1 program, Linking Off, P1, program not selected
                        return string.Format(GetLocalizedString("String.ProgramSelector.Item.Description.MorePrograms.LinkingOff.P1.Deselected.Format(ProgramName)"), programName);
                    }

                    //More than 1 program, Linking Off, P1, program selected
                    return string.Format(GetLocalizedString("String.ProgramSelector.Item.Description.MorePrograms.LinkingOff.P1.Selected.Format(ProgramName)"), programName);
                }

                // A single program always gets the same format, whether or not it is checked.
                if(oneProgram)
                {
                    //Only one program
                    return string.Format(GetLocalizedString("String.ProgramSelector.Item.Description.OneProgram.Format(ProgramName)"), programName);
                }

                // From here on there are several programs and linking is on, so the checked state
                // no longer affects the text.
                if (!p1)
                {
                    //More than 1 program, Linking On, not P1
                    return string.Format(GetLocalizedString("String.ProgramSelector.Item.Description.MorePrograms.LinkingOn.OtherPrograms.Format(ProgramName.P1Name)"), programName, p1Name);
                }
                
                //More than 1 program, Linking On, P1
                return string.Format(GetLocalizedString("String.ProgramSelector.Item.Description.MorePrograms.LinkingOn.P1.Format(ProgramName)"), programName);
            }

            // Used when the feature is off: the text depends only on the template, the rationale
            // and the tinnitus flag.
            return programInfoProvider.Value.GetProgramDisplayString(programTemplate, rationale, hasTinnitus);
        }

        /// <summary>
        /// Non-P1 names are formatted from number and name; P1 also includes its rationale. Either
        /// kind uses the tinnitus format variant when hasTinnitus is set.
        /// </summary>
        private object GetProgramName(int index, Rationale rationaleValue, bool hasTinnitus = false)
        {
            string programNumber = programInfoProvider.Value.GetProgramSlotDisplayString(ProgramManagerHelper.ToProgramSlot(index));
            string programName = programInfoProvider.Value.GetProgramName(programConfiguration, index);
            string rationale = programInfoProvider.Value.GetRationaleDisplayString(rationaleValue);
            if (index != 0)
            {
                if (hasTinnitus)
                {
                    return string.Format(GetLocalizedString("String.ProgramSelector.Item.ProgramName.Tinnitus.Format(ProgramNumber.ProgramName)"), programNumber, programName);
                }
                return string.Format(GetLocalizedString("String.ProgramSelector.Item.ProgramName.Format(ProgramNumber.ProgramName)"), programNumber, programName);
            }

            if (hasTinnitus)
            {
                return string.Format(GetLocalizedString("String.ProgramSelector.Item.ProgramName.P1.Tinnitus.Format(ProgramNumber.ProgramName.Rationale)"), programNumber, programName, rationale);
            }
            return string.Format(GetLocalizedString("String.ProgramSelector.Item.ProgramName.P1.Format(ProgramNumber.ProgramName.Rationale)"), programNumber, programName, rationale);
        }

        /// <summary>
        /// The program count is the larger side's length, so an index can be past the end of one
        /// side. That side then gives null and the other side's slot is used.
        /// </summary>
        private SlotConfiguration GetSlotConfiguration(int index)
        {
            if (programConfiguration.Left != null && programConfiguration.Right != null)
            {
                SlotConfiguration leftSlot = index < programConfiguration.Left.Programs.Length ? programConfiguration.Left.Programs[index] : null;
                SlotConfiguration rightSlot = index < programConfiguration.Right.Programs.Length ? programConfiguration.Right.Programs.GetValue(index) as SlotConfiguration : null;
                if (leftSlot == null && rightSlot == null)
                {
                    // Reached only when neither side has a slot at this index.
                    throw new InvalidOperationException("Invalid slot configuration. Not possible to get slot for given index:" + index);
                }

                //If Left or right has shadow program, prefer the non-shadow program
                SlotConfiguration shownSlot = rightSlot == null
                    ? leftSlot
                    : leftSlot == null
                        ? rightSlot
                        : leftSlot.ProgramValue.IsShadow
                            ? rightSlot
                            : leftSlot;
                ThrowIfNull(shownSlot);
                return shownSlot;
            }

            if (programConfiguration.Left != null)
            {
                SlotConfiguration slot = index < programConfiguration.Left.Programs.Length ? programConfiguration.Left.Programs[index] : null;
                ThrowIfNull(slot);
                return slot;
            }
            if (programConfiguration.Right != null)
            {
                SlotConfiguration slot = index < programConfiguration.Right.Programs.Length ? programConfiguration.Right.Programs[index] : null;
                ThrowIfNull(slot);
                return slot;
            }

            // Returned when neither side exists; both loading paths call GetProgramCount first,
            // which throws in that case.
            return null;
        }

        private static void ThrowIfNull(SlotConfiguration slot)
        {
            if (slot == null)
            {
                // The message carries no index, unlike the one thrown for the two-sided case.
                throw new InvalidOperationException("Invalid slot configuration. Not possible to get slot for given index:");
            }
        }

        /// <summary>
        /// All four conditions must hold. The count check keeps a command from an earlier, longer
        /// configuration from selecting a slot that is now out of range.
        /// </summary>
        private bool CanSelectProgram(int programNumber)
        {
            return programChangedAllowed &&
                    programNumber < programCount &&
                    remoteAssistanceUploadState.Value.CanChangePrograms &&
                    isNotMeasuringFeedback;
        }

        /// <summary>
        /// Updates the checked marks at once, then writes to the program manager only when the
        /// program actually changes; clicking the active program just re-checks it.
        /// </summary>
        private void SelectProgram(int programNumber)
        {
            LoggingExtensions.PerformanceAreasLogging?.OnChangingProgram();
            UICommand selected = Programs[programNumber];
            // Unchecks every other entry so that exactly one stays checked.
            Programs.Where(p => p != selected).ForEach(p => p.IsChecked = false);
            selected.IsChecked = true;

            if (currentSelectedProgram != programNumber)
            {
                // The same slot is written to the active session and to each active temporary
                // session.
                foreach (string sid in SessionsAffectedByProgramChange)
                {
                    programManager.Value.SetActiveProgram(sid, ProgramManagerHelper.ToProgramSlot(programNumber));
                }
            }
        }

        /// <summary>
        /// Example: left with 4 programs and right with 3 gives 4. Throws when neither side exists.
        /// </summary>
        private int GetProgramCount()
        {
            // Configuration count is max of configuration of left or/and right sides
            if (programConfiguration.Left != null && programConfiguration.Right != null)
            {
                int leftCount = programConfiguration.Left.Programs.Length;
                int rightCount = programConfiguration.Right.Programs.Length;

                return Math.Max(leftCount, rightCount);
            }
            if (programConfiguration.Left != null)
            {
                return programConfiguration.Left.Programs.Length;
            }
            if (programConfiguration.Right != null)
            {
                return programConfiguration.Right.Programs.Length;
            }

            throw new InvalidOperationException("Program configuration is invalid");
        }
        
        private void CreateProgramLinkingCommand()
        {
            // Arguments are the execute, can-execute and availability callbacks; the initial
            // checked state comes from UpdateProgramLinkingState just below.
            this.ProgramLinkingCommand = new UICommand<bool>(this.LinkPrograms, this.CanLinkPrograms, this.IsProgramLinkingAvailable)
            {
                Id = "ProgramLinking"
            };

            this.UpdateProgramLinkingState();

            // Reads IsChecked when the tooltip is shown; LinkPrograms later replaces this delegate
            // with one that captures the requested state.
            this.ProgramLinkingCommand.SetResourceDescriptionDelegate(() => GetProgramLinkingToolTip(this.ProgramLinkingCommand.IsChecked));
        }
        
        private string GetProgramLinkingToolTip(bool isLinked)
        {
            // With the feature on, the isLinked argument is ignored: the text is one of four
            // strings chosen by whether linking is allowed and by the toggle's current value.
            if (IsFeatureEnabled(FeatureName.Cet5517GenieProgramSelectorUpdate))
            {
                if (!programLinkingAllowed)
                {
                    if (!ProgramLinkingValue)
                    {
                        return GetLocalizedString("String.ProgramSelector.ProgramLinking.Description.Disabled.Off");
                    }
                    return GetLocalizedString("String.ProgramSelector.ProgramLinking.Description.Disabled.On");
                }

                if (!ProgramLinkingValue)
                {
                    return GetLocalizedString("String.ProgramSelector.ProgramLinking.Description.Enabled.Off");
                }
                return GetLocalizedString("String.ProgramSelector.ProgramLinking.Description.Enabled.On");
            }

            // With the feature off, the text is the plain On or Off string for isLinked.
            return PhoenixStringExtension.GetString("String.ProgramSelector.ProgramLinking." + (isLinked ? "On" : "Off"));
        }

        private bool IsProgramLinkingAvailable()
        {
            // The toggle is offered only when there are at least two programs.
            return this.programCount > 1;
        }

        private bool CanLinkPrograms(bool isLinked)
        {
            // Mirrors CanSelectProgram but uses programLinkingAllowed and requires more than one
            // program.
            return this.programCount > 1 && this.programLinkingAllowed &&
                this.remoteAssistanceUploadState.Value.CanChangePrograms &&
                this.isNotMeasuringFeedback;
        }
        
        private void LinkPrograms(bool isLinked)
        {
            // Rebinds the tooltip to the state just requested, which the legacy tooltip text uses.
            this.ProgramLinkingCommand.SetResourceDescriptionDelegate(() => GetProgramLinkingToolTip(isLinked));

            //Set program linking for the current fitting session and all affected temporary sessions
            foreach (string sid in this.SessionsAffectedByProgramChange)
            {
                this.programManager.Value.SetProgramLinking(sid, isLinked);
            }
        }

        /// <summary>
        /// Yields the active session first, then each temporary session. It is evaluated anew on
        /// every enumeration, so it reflects the temporary sessions at that moment.
        /// </summary>
        private IEnumerable<string> SessionsAffectedByProgramChange
        {
            get
            {
                yield return this.ActiveFittingSessionId;
                foreach (TemporarySessionId sessionId in this.temporarySessionManager.Value.ActiveTemporarySessions)
                {
                    yield return sessionId.SessionId;
                }
            }
        }

        private void UpdateProgramSelectorState()
        {
            // Both allowed flags are recomputed before the disabled notification is raised, so
            // listeners see consistent state.
            UpdateProgramChangeAllowed();
            UpdateProgramLinkingState();
            RaisePropertyChanged(nameof(ProgramSelectorDisabled), "UpdateProgramSelectorState");
        }
        
        /// <summary>
        /// Example: task Cros is disallowed and appears unlinked. Task DataLogging is disallowed
        /// but not unlinked. A panel starting with TransientNoiseAttenuation makes any task
        /// disallowed and unlinked. A null panel matches no prefix.
        /// </summary>
        private void UpdateProgramLinkingState()
        {
            string task = this.navigationControl.Value.Task;
            string panel = this.navigationControl.Value.Panel;
            this.programLinkingAllowed = !this.toolsWhereProgramLinkingIsNotAllowed.Contains(task) &&
                !this.toolsWhereProgramLinkingAppearsUnlinked.Any(x => panel != null && panel.StartsWith(x));
            this.programLinkingUnlinked = this.toolsWhereProgramLinkingAppearsUnlinked.Contains(task) ||
                this.toolsWhereProgramLinkingAppearsUnlinked.Any(x => panel != null && panel.StartsWith(x));
            this.UpdateProgramLinkingValue();
        }
        
        private void UpdateProgramLinkingValue()
        {
            if (IsFeatureEnabled(FeatureName.Cet5517GenieProgramSelectorUpdate))
            {
                // With the feature on, only the task is checked here, so a panel-prefix match is
                // handled by the disallowed branch and shows the stored linking instead of forcing
                // it off.
                if (this.toolsWhereProgramLinkingAppearsUnlinked.Contains(this.navigationControl.Value.Task))
                {
                    this.ProgramLinkingValue = false;
                }
                else if (!this.programLinkingAllowed)
                {
                    // Where linking cannot be changed, the toggle shows the linking stored for the
                    // active session.
                    this.ProgramLinkingValue = this.programManager.Value.GetProgramLinking(this.ActiveFittingSessionId);
                }
                else if (ProgramManagerHelper.ToProgramSlot(this.currentSelectedProgram) == ProgramSlot.ThreeOrGreater)
                {
                    // When the selected program maps to ProgramSlot.ThreeOrGreater, the stored
                    // linking is shown even though it can be changed.
                    this.ProgramLinkingValue = this.programManager.Value.GetProgramLinking(this.ActiveFittingSessionId);
                }
                else if (this.programLinkingAllowed)
                {
                    // Every other allowed case is shown unchecked.
                    this.ProgramLinkingValue = false;
                }
                UpdateProgramHighlight();
            }
            else
            {
                // Without the feature, the toggle is checked only when the tool does not appear
                // unlinked and the stored linking is on.
                this.ProgramLinkingValue = !this.programLinkingUnlinked && this.programManager.Value.GetProgramLinking(this.ActiveFittingSessionId);
            }
        }

        /// <summary>
        /// Sets each program entry's IsHighlighted to the linking toggle's checked state; this does
        /// nothing until the toggle exists.
        /// </summary>
        private void UpdateProgramHighlight()
        {
            UICommand plCmnd = this.ProgramLinkingCommand; //For thread safety
            if (plCmnd != null)
            {
                Programs.Cast<ProgramSelectorUICommand>().ForEach(p =>
                {
                    p.IsHighlighted = plCmnd.IsChecked;
                    p.Refresh();
                });
            }
        }

        private void UpdateProgramChangeAllowed()
        {
            // Only the task decides this; panels do not affect program changes. The refresh below
            // makes each command re-query CanSelectProgram.
            this.programChangedAllowed = !this.toolsWhereProgramChangeIsNotAllowed.Contains(this.navigationControl.Value.Task);

            // Needs to be called to update all program commands
            Programs.ForEach(p => p.Refresh());
        }
    }
}
