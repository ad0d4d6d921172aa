/*
 * Runs the tinnitus volume control step of the buttons and indicators area. Initialize builds the
 * range view model, the overview and the commands, reads the tinnitus on, supported and
 * warning-shown flags, then refreshes through the base class's session Update. The trimmer
 * overload of Update decides whether the max wearing timetable is shown, sets IsEnabled and may
 * queue a one-time safety warning. That warning can only appear while canShowWarning is briefly
 * raised in OnStepEnter or OnTrimmerChanged. Trimmer, connected-sides and remote assistance events
 * drive later refreshes, and a newly gained connection either rebuilds everything or navigates to
 * another step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl
{
    /// <summary>
    ///     Tinnitus volume control view model.
    /// </summary>
    [Export(typeof(TinnitusVolumeControlViewModel), IsSingleton = false)]
    public class TinnitusVolumeControlViewModel : PushButtonsViewModelBase, IStepNavigationAware
    {
        /// <summary>
        /// Navigation command ids tried in this order when a connection is gained with tinnitus
        /// off; the first one that can execute is run.
        /// </summary>
        private readonly string[] controlsNavigationCommandIds = new[] { "To_ButtonsAndTaps", "To_AudibleIndicators", "To_VisualIndicators" };
        private readonly Lazy<ITinnitusManager> tinnitusManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly TinnitusVolumeControlRange.Factory tinnitusVolumeControlRangeFactory;
        private readonly TinnitusVolumeControlCommands.Factory tinnitusVolumeControlCommandsFactory;
        private readonly TinnitusVolumeControlOverview.Factory tinnitusVolumeControlOverviewFactory;
        /// <summary>
        /// Preference key that persists whether the safety level warning was already shown.
        /// Initialize reads it, so once it is set, later instances do not show the warning again.
        /// </summary>
        private readonly PreferencePath wasSafetyLevelShownPath = new PreferencePath { Category = "Tinnitus", Element = "WasTinnitusVCSafetyLevelWarningAlreadyShown" };
        /// <summary>
        /// In-memory copy of the preference above, set to true as soon as the warning is queued.
        /// </summary>
        private bool wasLevelExeededAlready;
        /// <summary>
        /// Gate for the warning dialog. It is raised only for the duration of OnStepEnter and
        /// OnTrimmerChanged, so refreshes from Initialize or a settings requery never pop the
        /// dialog.
        /// </summary>
        private bool canShowWarning;
        private bool isTinnitusSupported;
        private bool isTinnitusOn;
        /// <summary>
        /// Trimmers last passed to Update, replayed on step entry so the warning can be evaluated
        /// without a new trimmer change.
        /// </summary>
        private Trimmer[] recentTrimmers;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TinnitusVolumeControlViewModel"/> class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        /// <param name="tinnitusManager">The tinnitus manager.</param> 
        /// <param name="confirmationService">The confirmation service.</param> 
        /// <param name="preferenceManager">The preference manager.</param> 
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="tinnitusSupport">The tinnitus support.</param>
        /// <param name="remoteAssistanceStatus">The remote assistance status.</param>
        /// <param name="selectionSupport">Selection support.</param>
        /// <param name="crosSupport">The CROS support.</param>
        /// <param name="tinnitusVolumeControlRangeFactory">Factory object for <see cref="TinnitusVolumeControlRange"/></param>
        /// <param name="tinnitusVolumeControlCommandsFactory">Factory object for <see cref="TinnitusVolumeControlCommands"/></param>
        /// <param name="tinnitusVolumeControlOverviewFactory">Factory object for <see cref="TinnitusVolumeControlOverview"/></param>
        [ImportingConstructor]
        public TinnitusVolumeControlViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ITinnitusManager> tinnitusManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ICROSSupport> crosSupport,
            TinnitusVolumeControlRange.Factory tinnitusVolumeControlRangeFactory,
            TinnitusVolumeControlCommands.Factory tinnitusVolumeControlCommandsFactory,
            TinnitusVolumeControlOverview.Factory tinnitusVolumeControlOverviewFactory)
            : base(viewModelSupport, trimmerManager, fittingSupport, selectionSupport, crosSupport)
        {
            this.tinnitusManager = tinnitusManager;
            this.confirmationService = confirmationService;
            this.preferenceManager = preferenceManager;
            this.tinnitusSupport = tinnitusSupport;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.tinnitusVolumeControlRangeFactory = tinnitusVolumeControlRangeFactory;
            this.tinnitusVolumeControlCommandsFactory = tinnitusVolumeControlCommandsFactory;
            this.tinnitusVolumeControlOverviewFactory = tinnitusVolumeControlOverviewFactory;
        }

        /// <inheritdoc />
        public override bool HasContentToShow => EvaluateCondition("IsTinnitusVolumeControlAvailable");

        private bool IsRemoteFittingEnabled()
        {
            // Remote fitting counts as active when a visit has started or the assistance status is
            // anything but off; RefreshIsEnabledState disables the view in that case.
            return remoteAssistanceStatus.Value.IsVisitStarted || !remoteAssistanceStatus.Value.IsOff;
        }

        /// <summary>
        ///     Gets the collection of trimmers that may change the view sidewise.
        /// </summary>
        protected override IEnumerable<string> SwitchUnitTrimmerNames => new[]
        {
            TrimmerPath.Names.LocalControlPath.TinnitusVolumeControlOnOff,
            TrimmerPath.Names.BinauralLocalControlPath.TinnitusControlDirectionOnOff,
        };

        /// <summary>
        ///     Gets the collection of trimmers that should be monitored for changes.
        /// </summary>
        protected override IEnumerable<string> BinauralUnitTrimmerNames => new[]
        {
            TrimmerPath.Names.BinauralLocalControlPath.BinauralTinnitusVolumeControlOnOff,
        };

        /// <summary>
        ///     Gets the volume control range view model.
        /// </summary>
        public TinnitusVolumeControlRange VolumeControlRange { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether to show "max wearing timetable" or not.
        /// </summary>
        public bool ShowMaxWearingTimetable
        {
            get => GetBackingValue<bool>(nameof(ShowMaxWearingTimetable));
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Called when the step is entered.
        /// </summary>
        public void OnStepEnter(string previousStepName)
        {
            // If Update has not run yet, recentTrimmers is null, the comparison is false and
            // nothing happens; an empty array is skipped the same way.
            if (recentTrimmers?.Length > 0)
            {
                canShowWarning = true;
                ShowWarningIfNeeded(recentTrimmers);
                canShowWarning = false;
            }
        }

        /// <summary>
        /// Called when the step is exited.
        /// </summary>
        public void OnStepExit(string targetStepName)
        {
            canShowWarning = false;
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // Reinitialize does not clear the range, so the existing instance is kept and only the
            // first Initialize calls the factory.
            VolumeControlRange = VolumeControlRange ?? tinnitusVolumeControlRangeFactory();
            // A new overview is added on every Initialize; Reinitialize clears ButtonsOverviews
            // first so entries do not pile up.
            ButtonsOverviews.Add(tinnitusVolumeControlOverviewFactory());

            base.Initialize();

            foreach (var buttonsOverview in ButtonsOverviews)
            {
                buttonsOverview.Initialize();
            }

            foreach (var buttons in ButtonsControls)
            {
                buttons.ForEach(bc => bc.Initialize());
            }

            // The flags are read before Update because RefreshIsEnabledState and the timetable
            // logic depend on them.
            var sessionId = FittingSupport.Value.SessionId;
            isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(sessionId);
            isTinnitusSupported = tinnitusManager.Value.IsTinnitusSupported(sessionId);
            // Missing preference handling is up to the preference manager; a true value suppresses
            // the warning for this instance.
            wasLevelExeededAlready = preferenceManager.Value.GetPreference<bool>(wasSafetyLevelShownPath);

            Update(sessionId);

            // The range is initialized after Update has refreshed the view state.
            VolumeControlRange.Initialize();
        }

        /// <inheritdoc />
        protected override void AddCommands()
        {
            base.AddCommands();

            AddButtonsCommand(tinnitusVolumeControlCommandsFactory());
        }

        /// <inheritdoc />
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Each subscription here has a matching unsubscription in UnsubscribeFromEvents, which
            // Reinitialize calls before Initialize; the two lists must stay in step.
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStatusChanged);

            VolumeControlRange.SubscribeToEvents();
        }

        /// <inheritdoc />
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStatusChanged);

            VolumeControlRange.UnsubscribeFromEvents();
        }

        /// <inheritdoc />
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Events for other fitting sessions are ignored.
            if (eventData.FittingSessionId == FittingSupport.Value.SessionId)
            {
                // Only the on state is re-read here; isTinnitusSupported keeps the value from
                // Initialize.
                isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSupport.Value.SessionId);

                VolumeControlRange.Initialize();
                Update(FittingSupport.Value.SessionId);
            }
        }

        /// <inheritdoc />
        public override string HelpId => "Help.50_EndFitting_ButtonsIndicators_TinnitusVolumeControl";

        /// <inheritdoc />
        protected override void Update(Trimmer[] trimmers)
        {
            base.Update(trimmers);

            // ShowMaxWearingTimetable is true only when tinnitus is on, the safety level is
            // exceeded on some side, and that same side has its TinnitusVolumeControlOnOff trimmer
            // set to Enable.
            if (isTinnitusOn)
            {
                var sideableSafetyExceeded = tinnitusSupport.Value.IsSafetyLevelExceededOnAnyProgramSideable(FittingSupport.Value.SessionId);
                if (sideableSafetyExceeded.Left || sideableSafetyExceeded.Right)
                {
                    // check that there exists at least one trimmer that is set to Enable
                    var anyTinnitusOn = trimmers
                        .Where(x => TrimmerPath.GetPart(x.Path, TrimmerPathKey.Unit) == TrimmerPath.Names.UnitPath.LocalControl &&
                                    TrimmerPath.GetPart(x.Path, TrimmerPathKey.Trimmer) == TrimmerPath.Names.LocalControlPath.TinnitusVolumeControlOnOff)
                        .Where(trimmer => trimmer.Value == TrimmerValues.TinnitusVolumeControlEnableDisable.Enable)
                        .Select(trimmer => TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.InstrumentSide))
                        .Select(sideString => (StrictSide)Enum.Parse(typeof(StrictSide), sideString))
                        .Any(side => sideableSafetyExceeded.Value(side));

                    ShowMaxWearingTimetable = anyTinnitusOn;
                }
                else
                {
                    ShowMaxWearingTimetable = false;
                }
            }
            else
            {
                ShowMaxWearingTimetable = false;
            }

            // Must follow the timetable assignment, because ShowWarningIfNeeded reads
            // ShowMaxWearingTimetable.
            RefreshIsEnabledState();

            ShowWarningIfNeeded(trimmers);

            // Stored last so OnStepEnter replays exactly what this update saw.
            recentTrimmers = trimmers;
        }

        /// <summary>
        /// Tears the view down and rebuilds it. Events are unsubscribed first so the handlers are
        /// not left attached, commands, conditions and button collections are then cleared, and
        /// Initialize repopulates them.
        /// </summary>
        private void Reinitialize()
        {
            UnsubscribeFromEvents();
            CleanupCommands();
            UnregisterAllCommands();
            UnregisterAllConditions();
            ButtonsOverviews.Clear();
            ButtonsControls.Clear();
            Initialize();
        }

        private void ShowWarningIfNeeded(Trimmer[] trimmers)
        {
            // Three conditions must all hold: the warning was not shown before, a caller opened
            // the gate, and the timetable is visible.
            if (!wasLevelExeededAlready && canShowWarning && ShowMaxWearingTimetable)
            {
                var trimmersLeft = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, StrictSide.Left, TrimmerPath.Names.LocalControlPath.TinnitusVolumeControlOnOff);
                var trimmersRight = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, StrictSide.Right, TrimmerPath.Names.LocalControlPath.TinnitusVolumeControlOnOff);

                // A side with no matching trimmer yields null, which never equals Enable, so that
                // side is treated as disabled.
                if (trimmersLeft?.Value == TrimmerValues.TinnitusVolumeControlEnableDisable.Enable
                        || trimmersRight?.Value == TrimmerValues.TinnitusVolumeControlEnableDisable.Enable)
                {
                    // The check covers any program on either side, unlike the per-side check used
                    // in Update.
                    if (tinnitusSupport.Value.IsSafetyLevelExceededOnAnyProgram(FittingSupport.Value.SessionId))
                    {
                        // The flag and the preference are set before the dialog is queued, so
                        // later updates cannot queue a second warning.
                        wasLevelExeededAlready = true;

                        preferenceManager.Value.SetPreference(wasSafetyLevelShownPath, true);
                        // The dialog is queued with BeginInvoke rather than shown inline; its only
                        // button, Ok, does nothing beyond closing it.
                        BeginInvoke(() =>
                        {
                            confirmationService.Value.RequestConfirmation(
                                new Dictionary<string, Action>
                                {
                                    { "Ok", () => { } }
                                },
                                "String.TinnitusVolumeControl.SafetyLevelExceeded.Title",
                                "String.TinnitusVolumeControl.SafetyLevelExceeded.Description",
                                Severity.Warning);
                        });
                    }
                }
            }
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            // Only changes in this session to trimmers the view watches trigger a refresh, and
            // only these refreshes may show the warning.
            if (e.FittingSessionId == FittingSupport.Value.SessionId && AreTrimmersAffected(e.TrimmerPath))
            {
                canShowWarning = true;
                Update(FittingSupport.Value.SessionId);
                canShowWarning = false;
            }
        }

        private void RefreshIsEnabledState()
        {
            // The conditions are checked in order, and any one of them disables the view: tinnitus
            // off, tinnitus unsupported, or remote fitting active.
            if (!isTinnitusOn)
            {
                IsEnabled = false;
            }
            else if (!isTinnitusSupported)
            {
                IsEnabled = false;
            }
            else if (IsRemoteFittingEnabled())
            {
                IsEnabled = false;
            }
            else
            {
                IsEnabled = true;
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // With the feature toggle off, connection changes are ignored entirely.
            if (IsFeatureEnabled(FeatureName.TinnitusVolumeControl))
            {
                // Losing a connection does nothing; only a gained connection re-reads the tinnitus
                // state.
                if (!e.GainedConnection())
                {
                    return;
                }

                isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSupport.Value.SessionId);

                if (!isTinnitusOn)
                {
                    // With tinnitus off the view leaves this step via the first navigation command
                    // that can execute; if none can, nothing happens.
                    controlsNavigationCommandIds.Select(GetCommand).FirstOrDefault(cmd => cmd.CanExecute(null))?.Execute(null);
                }
                else
                {
                    // With tinnitus on, the view is rebuilt so commands and overviews match the
                    // newly connected sides.
                    Reinitialize();
                }
            }
        }

        private void OnRemoteAssistanceStatusChanged(RemoteAssistanceStateChangedEvent e)
        {
            // The assistance state only feeds IsEnabled, so no trimmer update is needed.
            RefreshIsEnabledState();
        }
    }
}
