/*
 * Backs the acoustics tool: initializing starts a temporary fitting session, loads the instrument
 * selection and the per-side acoustic setup into AcousticsSideData objects, and writes each option
 * the user picks into that temporary session. An AcousticsChangedEvent for the temporary session
 * drives SetupAcoustics(side). It compares the new options with the initial ones, classifies the
 * change, and decides whether represcribing is offered or a recommendation icon with a tooltip is
 * shown. Represcribing while editing runs in a second, short-lived temporary session whose data is
 * copied back into the working one. Only ConfirmClosing writes the current options and the chosen
 * represcriptions to ActiveFittingSessionId, while instrument requeries and profile updates
 * rebuild all state through Reinitialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.ApplicationCore.Extensions; // no part holds it
using Galmeria.Phoenix.CommonUI.Preferences; // PreferenceChangedEvent (Path) is 172's
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.GenieViews.CrossCutting.TemporarySession;
using SessionSummary = Galmeria.Phoenix.BusinessLogic.SessionManager.SessionSummary;

namespace Galmeria.Phoenix.GenieViews.Acoustics
{ 
    /// <summary>
    /// IsSingleton = false gives each opened tool its own instance, so all of the per-session state
    /// below belongs to one tool lifetime.
    /// </summary>
    [Export(typeof(AcousticsViewModel), IsSingleton = false)]
    public class AcousticsViewModel: PhoenixViewModelBase
    {
        /// <summary>
        /// Every dependency is held as a Lazy and resolved at its first .Value access, so none of
        /// them is touched during construction.
        /// </summary>
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<BusinessLogic.SessionManager.ISessionManager> sessionManager;
        private readonly Lazy<BusinessLogic.ReprescribeManager.IReprescribeManager> represcribeManager;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IInSituAudiometrySupport> inSituAudiometrySupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler;
        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        private readonly AcousticsSideData.Factory acousticsSideDataFactory;
      
        /// <summary>
        /// A fixed token for this instance, so that CleanupAfterClosing closes exactly the in-situ
        /// audiometry warning raised by Initialize.
        /// </summary>
        private Guid changeWillClearISAToken = Guid.NewGuid();
        private Sideable<InstrumentKey> selectedInstrument;
        private Sideable<AcousticChangeTypes> acousticsChangeType;
        private Sideable<bool> represcriptionSuggested;
        /// <summary>
        /// The working copy of the fitting. Edits land here and reach ActiveFittingSessionId only
        /// in ApplyAcousticsToRealSession.
        /// </summary>
        private TemporarySessionId temporarySession;
        /// <summary>
        /// The options read when the session was set up. They are the baseline that
        /// DetermineChangeType compares against, so they are not updated on later edits.
        /// </summary>
        private Sideable<AcousticOption[]> initialAcoustics;
        /// <summary>
        /// The latest options per side. ApplyAcousticsToRealSession and
        /// GetCurrentAcousticsConfiguration write this value to other sessions.
        /// </summary>
        private Sideable<AcousticOption[]> currentAcoustics;        
        /// <summary>
        /// Set before the real session is written or the temporary one is closed, so that a requery
        /// arriving afterwards no longer rebuilds the tool.
        /// </summary>
        private bool closingTool;
        /// <summary>
        /// Read again from the session summary on every InitializeData, so a reinitialize can
        /// switch it.
        /// </summary>
        private bool isInPreFittingMode;

        [ImportingConstructor]
        public AcousticsViewModel(Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<BusinessLogic.SessionManager.ISessionManager> sessionManager,
            Lazy<BusinessLogic.ReprescribeManager.IReprescribeManager> represcribeManager,
            Lazy<INotificationService> notificationService,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IInSituAudiometrySupport> inSituAudiometrySupport,
            Lazy<IReprescriptionModule> represcriptionModule,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler,
            AcousticsSideData.Factory acousticsSideDataFactory) 
            : base(viewModelSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.selectionSupport = selectionSupport;
            this.acousticsManager = acousticsManager;
            this.sessionManager = sessionManager;
            this.represcribeManager = represcribeManager;
            this.notificationService = notificationService;
            this.temporarySessionManager = temporarySessionManager;
            this.tinnitusSupport = tinnitusSupport;
            this.acousticsSideDataFactory = acousticsSideDataFactory;
            this.usageLogger = usageLogger;
            this.inSituAudiometrySupport = inSituAudiometrySupport;
            this.represcriptionModule = represcriptionModule;
            this.fittingSupport = fittingSupport;
            this.nonMatchingInstrumentsConnectionConflictHandler = nonMatchingInstrumentsConnectionConflictHandler;
        }

        /// <summary>
        /// Replaced on every InitializeData and set to null by Reinitialize until InitializeData
        /// rebuilds it. Each side is true when the instrument snapshot has a key for it.
        /// </summary>
        public Sideable<bool> HasInstrument { get; private set; }
        
        /// <summary>
        /// Views bind to this value. Reinitialize sets it to null to make them reset before new
        /// side objects are assigned.
        /// </summary>
        public ObservableSideable<AcousticsSideData> SideData
        {
            get => GetBackingValue<ObservableSideable<AcousticsSideData>>();
            set => SetBackingValue(value);
        }

        public ICommand ShowFittingRangesCommand { get; private set; }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);            
            SubscribeToEvent<BasicPersonalProfileUpdatedEvent>(OnBasicPersonalProfileUpdated);
            SubscribeToEvent<MeasuredFeedbackLimitRemovedEvent>(OnMeasuredLimitRemovedEvent);
        }

        /// <summary>
        /// The known causes depend on isInPreFittingMode, so this runs at the end of
        /// InitializeData, after that flag is set. Suggestions come back through
        /// OnReprescriptionSuggested.
        /// </summary>
        private void SubscribeToReprescriptionModule()
        {
            var knownCauses = isInPreFittingMode
                ? new[] {ReprescriptionCause.PreFittingAcousticsModification}
                : new[] {ReprescriptionCause.AcousticsModification};

            var subscription = new Subscription
                              {
                                  Subscriber = Subscriber.AcousticsTool,
                                  ReprescriptionMethod = ReprescriptionMethod.UserQuery,
                                  KnownCauses = knownCauses,
                                  HandledBySubscriber = OnReprescriptionSuggested
                              };
            // Undone in UnsubscribeFromEvents by unsubscribing the AcousticsTool subscriber.
            represcriptionModule.Value.Subscribe(subscription);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            UnsubscribeFromEvent<BasicPersonalProfileUpdatedEvent>(OnBasicPersonalProfileUpdated);
            UnsubscribeFromEvent<MeasuredFeedbackLimitRemovedEvent>(OnMeasuredLimitRemovedEvent);
            represcriptionModule.Value.Unsubscribe(Subscriber.AcousticsTool);

        }

        public override void Initialize()
        {
            base.Initialize();
            // Starts the temporary session and builds all side data before any notification or
            // handler can refer to them.
            InitializeData();

            // Shown whenever in-situ audiometry data exists. Its only action, Cancel, runs
            // nothing, and changeWillClearISAToken lets CleanupAfterClosing remove it.
            if (inSituAudiometrySupport.Value.GetHasInSituAudiometryData())
            {
                notificationService.Value.RequestNotification(
                        new Dictionary<string, Action>
                        {
                            ["Cancel"] = () => { },
                        },
                        "String.Acoustics.ChangeWillClearInSituAudiometryData.Warning",
                        Severity.Warning,
                        changeWillClearISAToken);
            }

            nonMatchingInstrumentsConnectionConflictHandler.Value.Register();
        }

        public override void CleanupAfterClosing()
        {
            nonMatchingInstrumentsConnectionConflictHandler.Value.Unregister();

            notificationService.Value.CloseNotifications(changeWillClearISAToken);

            // Set before the temporary session closes, so a requery raised meanwhile does not
            // reinitialize.
            closingTool = true;
            temporarySessionManager.Value.CloseTemporarySession(temporarySession);
            base.CleanupAfterClosing();
        }

        public override bool ConfirmClosing()
        {
            // Nothing is applied unless the base class agrees to close. When it does, the edits
            // are copied to the real session and its acoustics are marked as verified.
            var result = base.ConfirmClosing();
            if (result)
            {
                closingTool = true;
                // Can throw InvalidOperationException when either session id is empty. In that
                // case SetAcousticsVerified is not reached.
                ApplyAcousticsToRealSession();
                acousticsManager.Value.SetAcousticsVerified(ActiveFittingSessionId, true);
            }

            return result;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            ShowFittingRangesCommand = GetCommand("ShowFittingRanges");
        }

        public override string HelpId => "Help.12_Selection_Acoustics";

        private void OnMeasuredLimitRemovedEvent(MeasuredFeedbackLimitRemovedEvent measuredFeedbackLimitRemovedEvent)
        {
            // The event's Sides hold one bool per side, and only the sides flagged true are passed
            // to the logger under the "Acoustics" context.
            var sides = measuredFeedbackLimitRemovedEvent.Sides.SidesWhere(s=>s).ToArray();
            usageLogger.Value.FeedbackMeasurementCleared(sides, "Acoustics");
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Only requeries for the real fitting session count, and none once closing has begun.
            if (eventData.FittingSessionId == ActiveFittingSessionId && !closingTool)
            {
                // When transfer settings are not active, the user's current options are carried
                // into the rebuilt session. Otherwise Reinitialize drops them and starts from the
                // freshly loaded setup.
                if (!EvaluateCondition("IsTransferSettingsActive"))
                {
                    ReinitializeKeepAcoustics();
                }
                else
                {
                    Reinitialize();
                }
            }
        }

        /// <summary>
        /// Passed as HandledBySubscriber. It returns false only when the event is for this tool's
        /// temporary session but carries no acoustics-modification case, and events for other
        /// sessions return true.
        /// </summary>
        private bool OnReprescriptionSuggested(ReprescriptionSuggestedEvent e)
        {
            if (e.FittingSessionId == temporarySession.SessionId)
            {
                // The list gets one entry per matching represcription and side, so a side can
                // appear more than once and is then processed again.
                var selectedSides = SidesWithAcousticsChanged(e.ReprescriptionCases);
                

                if (!selectedSides.Any())
                {
                    return false;
                }

                foreach (var side in selectedSides)
                {
                    // The suggestion flag must be set before ApplyReprescribeSettingsOption, which
                    // represcribes only when both this flag and IsReprescribeAvailable are true.
                    represcriptionSuggested.Assign(side, true);
                    ApplyReprescribeSettingsOption(e.FittingSessionId, side);
                    UpdateRecommendedReprescriptionInfoIcon(side);
                }
            }

            return true;
        }

        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            // Changes made in the real session or in the short-lived represcription session are
            // ignored here.
            if (e.FittingSessionId != temporarySession.SessionId)
            {
                return;
            }

            SetupAcoustics(e.Side);
        }

        private void OnPreferenceChanged(PreferenceChangedEvent theEvent)
        {
            // Only a DefaultTubing change matters. It refreshes the prescribed markers from the
            // real session and leaves the chosen options untouched.
            if (theEvent.Path.Element == "DefaultTubing")
            { 
                RefreshTaggedAcousticOptions();
            }
        }

        private void OnBasicPersonalProfileUpdated(BasicPersonalProfileUpdatedEvent changeEvent)
        {
            // Only care about changes in the actual fitting session.
            if (changeEvent.FittingSessionId == ActiveFittingSessionId)
            {
                ReinitializeKeepAcoustics();
            }
        }

        /// <summary>
        /// Reuses the existing side object when SideData has one, so bound views keep their
        /// instance, and calls Setup again with fresh data. A new object gets a callback that
        /// represcribes that side and updates its icon.
        /// </summary>
        private AcousticsSideData SetupSideData(string sessionId, Sideable<AcousticsSetup> acousticsSetup, StrictSide side)
        {
            var sideData = SideData?[side] ??
                             acousticsSideDataFactory(
                                 () =>
                                 {
                                     ReprescribeSettings(temporarySession.SessionId, side);
                                     UpdateRecommendedReprescriptionInfoIcon(side);
                                 });
            
            var setup = acousticsSetup.Value(side);
            // Each option picked in the view is written straight into sessionId, which callers
            // pass as the temporary session. A resulting AcousticsChangedEvent then comes back
            // through OnAcousticsChanged.
            sideData.Setup(option =>
                {
                    acousticsManager.Value.SetAcousticOption(sessionId, side, option);
                    UpdateRecommendedReprescriptionInfoIcon(side);
                },
                setup,
                side,
                false);
            return sideData;
        }


        /// <summary>
        /// Rebuilds sessionId from a second temporary session. The current options are set in it,
        /// only sides whose ReprescribeSettings is true are represcribed, and the result is copied
        /// back. The local temporarySession shadows the field, which is why the event below uses
        /// this.temporarySession.
        /// </summary>
        private void ReprescribeSettings(string sessionId,StrictSide side)
        {
            var currentAcoustics = GetCurrentAcousticsConfiguration();

            var opositeSide = side.Flip();

            var temporarySession = temporarySessionManager.Value.StartTemporarySession(GenieTemporarySessionOwner.AcousticsForReprescription, false, ActiveFittingSessionId);
            // Sides without an instrument carry a null configuration, as built by
            // GetCurrentAcousticsConfiguration(side).
            acousticsManager.Value.SetAcousticOptions(temporarySession.SessionId, currentAcoustics);

            // SideData is read here rather than the side argument, so every side flagged for
            // represcribing is represcribed, not just the one that triggered the call.
            var sidesToRepresribe = SideData.SidesWhere(x=> x != null && x.ReprescribeSettings).ToArray();

            if (sidesToRepresribe.Any())
            {
                var options = new ReprescriptionOptions
                {
                    ReprescribeTinnitus = ShouldReprescribeTinnitus(opositeSide)
                };
                represcribeManager.Value.Represcribe(temporarySession.SessionId, ReprescriptionCause.AcousticsModification, sidesToRepresribe, options);
            }

            // The data is copied even when no side was represcribed, and the helper session is
            // closed right after the copy.
            temporarySessionManager.Value.CopyData(temporarySession.SessionId, sessionId);
            temporarySessionManager.Value.CloseTemporarySession(temporarySession);

            var changeEvent = new SessionDataChangedEvent
            {
                SessionId = this.temporarySession.SessionId
            };
            // Announces that the tool's own temporary session changed, not the helper session that
            // was just closed.
            PublishEvent(changeEvent);
        }

        private Sideable<AcousticsConfiguration> GetCurrentAcousticsConfiguration()
        {
            var acoustics = new Sideable<AcousticsConfiguration>();
            acoustics.Assign(StrictSide.Left, GetCurrentAcousticsConfiguration(StrictSide.Left));
            acoustics.Assign(StrictSide.Right, GetCurrentAcousticsConfiguration(StrictSide.Right));

            return acoustics;
        }

        private AcousticsConfiguration GetCurrentAcousticsConfiguration(StrictSide side)
        {
            // Returns null for a side with no selected instrument, so no options are written for
            // that side.
            if (!HasInstrument.Value(side))
            {
                return null;
            }

            return new AcousticsConfiguration
            {
                Acoustics = currentAcoustics.Value(side)
            };
        }

        private void SetupAcoustics()
        {
            // Sets up both sides from one read of the temporary session. initialAcoustics and
            // currentAcoustics start equal, so no change type exists until an edit arrives.
            var sessionId = temporarySession.SessionId;

            var acousticsSetup = acousticsManager.Value.GetAcousticsSetup(sessionId);

            initialAcoustics = new Sideable<AcousticOption[]>();
            currentAcoustics = new Sideable<AcousticOption[]>();
            // Only sides with a selected instrument get a value, while SetupSideData still runs
            // for both Left and Right.
            foreach (var side in selectedInstrument.StrictSides())
            {
                initialAcoustics.Assign(side, acousticsSetup.Value(side).Acoustics.Acoustics);
                currentAcoustics.Assign(side, acousticsSetup.Value(side).Acoustics.Acoustics);
            }

            // Reached after Reinitialize has set SideData to null, so SetupSideData builds new
            // side objects there.
            SideData = new ObservableSideable<AcousticsSideData>
            {
                Left = SetupSideData(sessionId, acousticsSetup, StrictSide.Left),
                Right = SetupSideData(sessionId, acousticsSetup, StrictSide.Right)
            };
        }

        /// <summary>
        /// Handles one side after an AcousticsChangedEvent. If the options tagged Original differ
        /// from the cached current ones, it reloads that side, records how it differs from
        /// initialAcoustics, and updates the represcribe controls. The command state is refreshed
        /// in every case.
        /// </summary>
        private void SetupAcoustics(StrictSide side)
        {
            var sessionId = temporarySession.SessionId;

            var areAcousticsDifferent = AcousticsChangeHelper.AreAcousticsDifferent(
                acousticsManager.Value.GetTaggedAcousticOptions(sessionId, side, AcousticOptionTag.Original), 
                currentAcoustics.Value(side));

            if (areAcousticsDifferent)
            {

                var acousticsSetup = acousticsManager.Value.GetAcousticsSetup(sessionId);
                currentAcoustics.Assign(side, acousticsSetup.Value(side).Acoustics.Acoustics);

                SideData[side] = SetupSideData(sessionId, acousticsSetup, side);

                // Classified against initialAcoustics, not the previous edit, so undoing a change
                // step by step can end in ReturnedToInitialValues.
                var changeType = AcousticsChangeHelper.DetermineChangeType(acousticsSetup.Value(side).Acoustics.Acoustics, initialAcoustics.Value(side));
                acousticsChangeType.Assign(side, changeType);

                // Back at the initial options: outside pre-fitting, the side's flag is cleared
                // first and the temporary session is rebuilt, so this side is not represcribed.
                // The offer and the icon are then switched off.
                if (changeType.HasFlag(AcousticChangeTypes.ReturnedToInitialValues))
                {
                    if (!isInPreFittingMode)
                    {
                        SideData[side].ReprescribeSettings = false;
                        ReprescribeSettings(temporarySession.SessionId,side);
                    }
                   
                    represcriptionSuggested.Assign(side, false);
                    SideData[side].IsReprescribeAvailable = false;
                    SideData[side].ShowRecommendReprescriptionInfoIcon = false;
                }
                else
                {
                    // Any other change offers represcribing, except in pre-fitting mode. The icon
                    // stays hidden until UpdateRecommendedReprescriptionInfoIcon decides
                    // otherwise.
                    SideData[side].IsReprescribeAvailable = !isInPreFittingMode;
                    SideData[side].ShowRecommendReprescriptionInfoIcon = false;
                }


                // Update the marker on the opposite side; no need to refresh or test on the same side.
                if (acousticsSetup.HasBoth())
                {
                    var acousticOption = acousticsSetup.Value(side.Flip()).PrescribedAcoustics.Acoustics;
                    SideData[side.Flip()].UpdatePrescribedMarkers(acousticOption);
                }
            }

            SideData[side].RefreshCommandState();
        }

        /// <summary>
        /// The icon appears only when the side is not already set to represcribe, pre-fitting is
        /// off, and the change is non-zero, not a return to the initial options, and includes a
        /// hook/corda or dome/mould switch. For example, DomeSwitchedToMould alone shows the icon.
        /// </summary>
        private void UpdateRecommendedReprescriptionInfoIcon(StrictSide side)
        {
            var showReprescribeSettingMessage = false;
            AcousticChangeTypes acousticChangeType = acousticsChangeType.Value(side);

            if (SideData != null)
            {
                showReprescribeSettingMessage = 
                    !SideData[side].ReprescribeSettings
                    && !isInPreFittingMode 
                    && acousticChangeType != 0
                    && !acousticChangeType.HasFlag(AcousticChangeTypes.ReturnedToInitialValues)
                    && (   acousticChangeType.HasFlag(AcousticChangeTypes.HookSwitchedToCorda)
                        || acousticChangeType.HasFlag(AcousticChangeTypes.CordaSwitchedToHook)
                        || acousticChangeType.HasFlag(AcousticChangeTypes.DomeSwitchedToMould)
                        || acousticChangeType.HasFlag(AcousticChangeTypes.MouldSwitchedToDome));
                
                SideData[side].ShowRecommendReprescriptionInfoIcon = showReprescribeSettingMessage;
            }

            // Without the icon the tooltip key is left as it was.
            if (!showReprescribeSettingMessage)
            {
                return;
            }

            string toolTipKey = null;

            // Hook/corda switches take precedence over EarpieceChanged. If neither flag is set,
            // toolTipKey stays null and the side keeps its previous key.
            if (acousticChangeType.HasFlag(AcousticChangeTypes.HookSwitchedToCorda) 
                || acousticChangeType.HasFlag(AcousticChangeTypes.CordaSwitchedToHook))
            {
                toolTipKey = "String.Acoustics.ReprescribeSettings.InfoIconToolTip.HookCordaSwitched";
            }
            else if (acousticChangeType.HasFlag(AcousticChangeTypes.EarpieceChanged))
            {
                toolTipKey = "String.Acoustics.ReprescribeSettings.InfoIconToolTip.EarpieceChanged";
            }

            // The suffix is added only to a chosen key. For example, CordaSwitchedToHook on a BTE
            // with tinnitus on yields
            // "String.Acoustics.ReprescribeSettings.InfoIconToolTip.HookCordaSwitched.Tinnitus".
            var shouldAddTinnitusMessage = toolTipKey != null 
                                           && ShouldReprescribeTinnitus(side)
                                           && tinnitusSupport.Value.IsTinnitusOn(temporarySession.SessionId);

            if (shouldAddTinnitusMessage)
            {
                toolTipKey += ".Tinnitus";
            }
            
            if (!string.IsNullOrEmpty(toolTipKey))
            {
                SideData[side].RecommendReprescriptionToolTipKey = toolTipKey;
            }
        }

        private void ApplyAcousticsToRealSession()
        {
            var realSessionId = ActiveFittingSessionId;

            // Both ids must be set. The message names "Temporary" when the temporary id is empty,
            // and "Real" otherwise.
            if (string.IsNullOrEmpty(temporarySession.SessionId) || string.IsNullOrEmpty(realSessionId))
            {
                var sessionType = string.IsNullOrEmpty(temporarySession.SessionId) ? "Temporary" : "Real";
                throw new InvalidOperationException(
                    $"Failed to apply acoustic changes from temporary session to the real session. {sessionType} session Id is empty");
            }

            var acousticsConfig = new Sideable<AcousticsConfiguration>();
            // Only sides with a selected instrument are written. The options come from
            // currentAcoustics, not from a new read of the temporary session.
            foreach (var side in selectedInstrument.StrictSides())
            {
                acousticsConfig.Assign(side, new AcousticsConfiguration { Acoustics = currentAcoustics.Value(side)});
            }

            acousticsManager.Value.SetAcousticOptions(realSessionId, acousticsConfig);

            // Must follow SetAcousticOptions so the represcriptions run on the options just
            // written to the real session.
            ReprescribeSettingsOnChosenSides(realSessionId);

        }

        /// <summary>
        /// Runs the final represcriptions on the real session. Each side flagged in SideData is
        /// represcribed on its own, with its own tinnitus option. Sides that only need tinnitus
        /// represcription then get one TinnitusChanged call. For example, with Left flagged and
        /// only Right needing tinnitus, Left gets AcousticsModification and Right gets
        /// TinnitusChanged.
        /// </summary>
        private void ReprescribeSettingsOnChosenSides(string sessionId)
        {
            if (isInPreFittingMode)
            {
                return;
            }

            var sidesToRepresribe = new List<StrictSide>();
            if (SideData.Left.ReprescribeSettings)
            {
                sidesToRepresribe.Add(StrictSide.Left);
            }

            if (SideData.Right.ReprescribeSettings)
            {
                sidesToRepresribe.Add(StrictSide.Right);
            }

            var sidesToReprescribeTinnitus = ShouldReprescribeTinnitus();

            foreach (var side in sidesToRepresribe)
            {
                var options = new ReprescriptionOptions
                {
                    ReprescribeTinnitus = sidesToReprescribeTinnitus.Contains(side)
                };
                represcribeManager.Value.Represcribe(
                    sessionId,
                    ReprescriptionCause.AcousticsModification,
                    new[] { side },
                    options
                );
            }

            // Sides already represcribed above are excluded here, since their tinnitus option was
            // passed with their own call.
            var otherSidesToRepresribe = sidesToReprescribeTinnitus.Except(sidesToRepresribe).ToArray();

            if (otherSidesToRepresribe.Any())
            {
                represcribeManager.Value.Represcribe(
                    sessionId,
                    ReprescriptionCause.TinnitusChanged,
                    otherSidesToRepresribe,
                    new ReprescriptionOptions());
            }

            // Runs on every non-pre-fitting close, even when nothing was represcribed.
            tinnitusSupport.Value.PerformMandatoryTinnitusAdjustment(sessionId);
        }
        
        /// <summary>
        /// Collects the sides named by the programs of every AcousticsModification case. Other
        /// causes are ignored, and an empty result makes OnReprescriptionSuggested return false.
        /// </summary>
        private static List<StrictSide> SidesWithAcousticsChanged(ReprescriptionCases cases)
        {
            var sides = new List<StrictSide>();

            foreach (var represcription in cases.Represcriptions)
            {
                if (represcription.Cause == ReprescriptionCause.AcousticsModification)
                {
                    if (represcription.Programs.HasSide(StrictSide.Left))
                    {
                        sides.Add(StrictSide.Left);
                    }

                    if (represcription.Programs.HasSide(StrictSide.Right))
                    {
                        sides.Add(StrictSide.Right);
                    }
                }
            }

            return sides;
        }

        private void ApplyReprescribeSettingsOption(
            string sessionId,
            StrictSide side)
        {
            // In pre-fitting mode a suggestion never turns on represcribing.
            if (isInPreFittingMode)
            {
                return;
            }

            if (SideData[side].IsReprescribeAvailable && represcriptionSuggested.Value(side))
            {
                // The flag is set before ReprescribeSettings because that method picks the sides
                // to represcribe from these flags.
                SideData[side].ReprescribeSettings = true;

                ReprescribeSettings(sessionId, side);
                SideData[side].RefreshCommandState();
            }
        }

        /// <summary>
        /// Returns Left and/or Right in that order. An empty list means neither side needs a
        /// tinnitus represcription.
        /// </summary>
        private List<StrictSide> ShouldReprescribeTinnitus()
        {
            var sides = new List<StrictSide>();
            if (ShouldReprescribeTinnitus(StrictSide.Left))
            {
                sides.Add(StrictSide.Left);
            }

            if (ShouldReprescribeTinnitus(StrictSide.Right))
            {
                sides.Add(StrictSide.Right);
            }

            return sides;
        }

        /// <summary>
        /// Tinnitus is represcribed for a BTE after a hook/corda switch, or for a RITE after a
        /// dome/mould switch when the instrument has a power fitting level. A return to the initial
        /// options always gives false.
        /// </summary>
        private bool ShouldReprescribeTinnitus(StrictSide side)
        {
            var changeType = acousticsChangeType.Value(side);
            if (changeType.HasFlag(AcousticChangeTypes.ReturnedToInitialValues))
            {
                return false;
            }

            if (InstrumentFeatures.IsBTE(selectedInstrument.Value(side)))
            {
                if (changeType.HasFlag(AcousticChangeTypes.HookSwitchedToCorda) ||
                    changeType.HasFlag(AcousticChangeTypes.CordaSwitchedToHook))
                {
                    return true;
                }
            }

            if (selectedInstrument.Value(side)?.InstrumentId.IsRite() == true) // 202's IsRite (style category RITE); no part holds HIPCStyleCategory
            {
                if (changeType.HasFlag(AcousticChangeTypes.MouldSwitchedToDome) ||
                    changeType.HasFlag(AcousticChangeTypes.DomeSwitchedToMould))
                {
                    if (selectionSupport.Value.HasPowerFittingLevel(selectedInstrument.Value(side).InstrumentId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// The current options are captured before Reinitialize clears currentAcoustics and
        /// HasInstrument. They are then set again in the new temporary session.
        /// </summary>
        private void ReinitializeKeepAcoustics()
        {
            var acoustics = GetCurrentAcousticsConfiguration();
            Reinitialize();
            acousticsManager.Value.SetAcousticOptions(temporarySession.SessionId, acoustics);
        }

        /// <summary>
        /// The old temporary session must be closed first, because InitializeData throws while it
        /// is still active.
        /// </summary>
        private void Reinitialize()
        {
            if (temporarySession != null)
            {
                temporarySessionManager.Value.CloseTemporarySession(temporarySession);
            }

            // Signal to Views that things need re-setting
            SideData = null;

            initialAcoustics = null;
            currentAcoustics = null;
            HasInstrument = null;

            InitializeData();
        }

        /// <summary>
        /// Precondition: the previous temporary session is no longer active. Every per-side state
        /// is recreated, and the instrument snapshot is read from the new temporary session.
        /// </summary>
        private void InitializeData()
        {
            if (temporarySessionManager.Value.IsActiveSession(temporarySession))
            {
                throw new InvalidOperationException("Cannot initialize data if previous temporary session is still active");
            }

            represcriptionSuggested = new Sideable<bool>();
            selectedInstrument = new Sideable<InstrumentKey>();
            acousticsChangeType = new Sideable<AcousticChangeTypes>();
            temporarySession = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.Acoustics);

            var instrumentKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(temporarySession.SessionId);
            selectedInstrument.Left = instrumentKeys.Left;
            selectedInstrument.Right = instrumentKeys.Right;
            
            HasInstrument = new Sideable<bool>
            {
                Left = selectedInstrument.Left != null,
                Right = selectedInstrument.Right != null
            };

            // Pre-fitting mode has to be known before SetupAcoustics and the represcription
            // subscription, since both read it.
            var sessionSummary = sessionManager.Value.GetSessionSummary(ActiveFittingSessionId);

            isInPreFittingMode = sessionSummary.FittingMode == FittingMode.PreFitting;

            SetupAcoustics();
            SubscribeToReprescriptionModule();
        }

        /// <summary>
        /// Reads the markers from ActiveFittingSessionId, not the temporary session, for every side
        /// SideData holds.
        /// </summary>
        private void RefreshTaggedAcousticOptions()
        {
            foreach (var side in SideData.Sides)
            {
                var prescribedAcousticOption = acousticsManager.Value.GetTaggedAcousticOptions(ActiveFittingSessionId, side, AcousticOptionTag.Prescribed);
                SideData[side].UpdatePrescribedMarkers(prescribedAcousticOption);
            }
        }
    }
}
