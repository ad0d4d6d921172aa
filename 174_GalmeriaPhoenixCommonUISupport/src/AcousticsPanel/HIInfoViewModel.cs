/*
 * Keeps an abstract per-side (left/right) acoustics panel view model in step with a fitting
 * session and stages the user's acoustic option picks in a separate temporary session. Each pick
 * made through a side's data is written to that session and recorded per side, and Reinitialize
 * rebuilds the panel by resetting the sides, closing the session, replaying recorded picks into a
 * fresh one, rereading the setup and letting the subclass refill conflicts. When closing is
 * confirmed, the staged acoustics are copied to the active session and marked verified.
 * Transfer-settings flags change which session is read or written: the source mode reads the
 * owner's first active session and never opens or closes one, and the target mode writes to the
 * transfer target session and drives a status display and navigation blocking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences; // PreferenceChangedEvent (Path) is 172's
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    public abstract class HIInfoViewModel : PhoenixViewModelBase, ILoggable
    {
        /// <summary>
        /// Passed to both BlockElements and ReleaseElements so that a release undoes the block
        /// taken under the same context.
        /// </summary>
        private readonly string navigationManagerContext = "TransferSettings";

        private readonly Lazy<INavigationManager> navigationManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IAcousticsChangeSupport> acousticsChangeSupport;
        private readonly AcousticsFunctionsSideData.Factory acousticsFunctionsSideDataFactory;
        private readonly Lazy<ICROSSupport> crosSupport;

        /// <summary>
        /// Acoustic options last read per side. They are compared with freshly read options to
        /// decide whether a side needs rebuilding, and they are what ApplyAcousticsToRealSession
        /// writes to the active session.
        /// </summary>
        private readonly Sideable<AcousticOption[]> currentAcoustics = new Sideable<AcousticOption[]>();
        /// <summary>
        /// Picks made since the side was last reinitialized, kept in order so they can be replayed
        /// into a new temporary session. Both lists start empty, so Value(side) is never null.
        /// </summary>
        private readonly Sideable<List<AcousticOption>> executedAcousticOptions = new Sideable<List<AcousticOption>>
        {
            Left = new List<AcousticOption>(),
            Right = new List<AcousticOption>(),
        };

        private ReprescriptionCase requestedReprescription;
        /// <summary>
        /// Null while nothing is staged. StartTemporarySession and CloseTemporarySession test it to
        /// open and close at most one session at a time.
        /// </summary>
        private TemporarySessionId temporarySession;
        /// <summary>
        /// Set once closing starts and only read by the requery handler, which then stops
        /// reinitializing.
        /// </summary>
        private bool closingTool;

        protected HIInfoViewModel(Lazy<IAcousticsManager> acousticsManager,
            Lazy<INavigationManager> navigationManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IAcousticsChangeSupport> acousticsChangeSupport,
            Lazy<ITransferSettingsTargetSessionManager> transferSettingsTargetSessionManager,
            AcousticsFunctionsSideData.Factory acousticsFunctionsSideDataFactory,
            Lazy<ICROSSupport> crosSupport,
            ILogging logging = null)
            : base(viewModelSupport)
        {
            // if needed, it is possible to add an appropriate attribute "attachAspect", and then later shut it down 
            // in function "CleanupAfterClosing" by calling "LoggingProvider.UnregisterLogSource"  
            Logging = logging;

            this.navigationManager = navigationManager;
            this.temporarySessionManager = temporarySessionManager;
            this.eventAggregator = viewModelSupport.EventAggregator;
            this.selectionSupport = selectionSupport;
            this.acousticsFunctionsSideDataFactory = acousticsFunctionsSideDataFactory;
            this.acousticsChangeSupport = acousticsChangeSupport;
            this.crosSupport = crosSupport;

            this.AcousticsManager = acousticsManager;
            this.TransferSettingsTargetSessionManager = transferSettingsTargetSessionManager;
            this.SideData = new ObservableSideable<IAcousticsFunctionsSideData>(viewModelSupport.EventAggregator);
        }

        public ILogging Logging { get; }

        public TemporarySessionOwner TempSessionOwner { get; set; }
        public bool IsTransferSettingsSourceControl { get; set; }
        public bool IsTransferSettingsTargetControl { get; set; }
        public bool IsTransferSettingsSummaryControl { get; set; }

        public string InstrumentViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string GraphViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string FittingRangesGraphViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string BatteryIndicatorViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public AcousticsType AcousticsType
        {
            get => GetBackingValue<AcousticsType>();
            set => SetBackingValue(value);
        }

        public WarningsSource WarningsSource
        {
            get => GetBackingValue<WarningsSource>();
            set => SetBackingValue(value);
        }

        public ObservableSideable<IAcousticsFunctionsSideData> SideData { get; }

        public bool ShowFittingRangeGraph
        {
            get => GetBackingValue<bool>();
            protected set => SetBackingValue(value);
        }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        protected Sideable<bool> HasSmartSpeakerModule { get; } = new Sideable<bool>();

        public string GraphSizeType { get => GetBackingValue<string>(); set => SetBackingValue(value); }

        public string Status { get => GetBackingValue<string>(); set => SetBackingValue(value); }

        public ObservableSideable<bool> ShowStatus { get => GetBackingValue<ObservableSideable<bool>>(); set => SetBackingValue(value); }

        protected Lazy<IAcousticsManager> AcousticsManager { get; }

        protected Lazy<ITransferSettingsTargetSessionManager> TransferSettingsTargetSessionManager { get; }

        public override void Initialize()
        {
            base.Initialize();

            // Both sides start hidden; TransferSettingsStatusUpdate turns a side on for any state
            // other than Completed.
            ShowStatus = new ObservableSideable<bool>(eventAggregator)
            {
                Right = false,
                Left = false,
            };

            // Reinitialize runs before the target-mode block below, so it cannot close the
            // transfer session that is stored in temporarySession there.
            Reinitialize(StrictSides.Both);
            IsEnabled = !navigationManager.Value.IsElementBlocked("AcousticsView");

            if (IsTransferSettingsTargetControl)
            {
                var sessionId = TransferSettingsTargetSessionManager.Value.GetSessionId();
                // In target mode temporarySession points at the transfer target session.
                // StartTemporarySession then leaves it alone, picks are written straight into it,
                // and ApplyChanges skips it.
                temporarySession = new TemporarySessionId(
                    TemporarySessionOwner.CommonOwners.TransferSettingsTargetControl,
                    sessionId,
                    hasMediumConnection: false); // the constructor's flag; the transfer session needs no instrument (medium) connection
                // Shows the transfer state current at start-up, because later changes only arrive
                // through the state-changed event.
                TransferSettingsStatusUpdate(TransferSettingsTargetSessionManager.Value.TransferState);
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded);
            SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
            SubscribeToEvent<IsCrosSelectedChangedEvent>(OnIsCrosSelectedChanged); 
            SubscribeToEvent<NavigationManagerStateChangedEvent>(OnNavigationManagerStateChanged);
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            SubscribeToEvent<InstrumentActivationEvent>(OnInstrumentActivation);
            SubscribeToEvent<TransferSettingsCompletedEvent>(OnTransferSettingsCompleted);
            // This handler is delivered on the publisher's thread rather than through the default
            // dispatch.
            SubscribeToEvent<AcousticsTemporarySessionCloseSuggestedEvent>(OnTemporarySessionCloseSuggested, EventThread.Publisher);

            if (IsTransferSettingsTargetControl)
            {
                // Subscribed only in target mode. The unsubscribe below tests the same flag, so
                // the flag must not change between subscribing and unsubscribing.
                SubscribeToEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<SessionDataLoadedEvent>(OnSessionDataLoaded);
            UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
            UnsubscribeFromEvent<IsCrosSelectedChangedEvent>(OnIsCrosSelectedChanged); 
            UnsubscribeFromEvent<NavigationManagerStateChangedEvent>(OnNavigationManagerStateChanged);
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            UnsubscribeFromEvent<InstrumentActivationEvent>(OnInstrumentActivation);
            UnsubscribeFromEvent<TransferSettingsCompletedEvent>(OnTransferSettingsCompleted);
            UnsubscribeFromEvent<AcousticsTemporarySessionCloseSuggestedEvent>(OnTemporarySessionCloseSuggested);
            if (IsTransferSettingsTargetControl)
            {
                UnsubscribeFromEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
            }
        }

        public override void CleanupAfterClosing()
        {
            // Ignore changes to selections while in the process of closing down...
            closingTool = true;

            base.CleanupAfterClosing();
        }

        public override bool ConfirmClosing()
        {
            // Staged changes are applied only when the base class allows closing. The apply runs
            // before the represcription, so the represcription sees the applied acoustics.
            var ok = base.ConfirmClosing();
            if (ok)
            {
                ApplyChanges();
                ExecuteRequestedReprescription();
            }

            return ok;
        }

        protected abstract void UpdateConflictList();
        protected abstract void ExecuteReprescription(ReprescriptionCases cases);

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Requeries for other sessions, and any requery after closing has begun, are ignored.
            if (eventData.FittingSessionId == ActiveFittingSessionId && !closingTool)
            {
                // Only re-initialize instrument UI if WE made changes and no one else
                // This prevents the other acoustics windows from doing nothing (assumes this view is on top)
                // This also prevents channel count auto pre-select from doing double work
                if (TempSessionOwner == TemporarySessionOwner.CommonOwners.Acoustics && temporarySession != null)
                {
                    // The acoustics owner with an open temporary session reloads but tries to keep
                    // the staged picks. Every other case does a plain reload.
                    ReinitializeAndTryPreserveChanges();
                }
                else
                {
                    Reinitialize(StrictSides.Both);
                }
            }
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // Data loaded for a different session makes this panel's data stale, so both sides are
            // reset to show no instrument and no CROS selection.
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                InvalidateData();
                return;
            }

            // Selection is refreshed first so that Reinitialize reads instrument presence from the
            // newly loaded data.
            selectionSupport.Value.Refresh();
            Reinitialize(StrictSides.Both);
        }

        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            // Only the sides named in the event are reset and lose their recorded picks. The other
            // sides' picks are replayed.
            Reinitialize(e.Sides);
        }

        private void OnIsCrosSelectedChanged(IsCrosSelectedChangedEvent e)
        {
            if(e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            foreach(var side in StrictSides.Both)
            {
                // A side may have no data yet, for example before the first setup, so it is
                // skipped.
                var sideData = SideData?[side];
                if(sideData == null)
                {
                    continue;
                }

                var isCrosSelected = crosSupport.Value.IsCrosSelected(side, ActiveFittingSessionId);
                // A side with CROS selected is reset as having no instrument, so the left side
                // with CROS selected gets Reset(false, true).
                sideData.Reset(!isCrosSelected && sideData.HasInstrument,  isCrosSelected);
            }
        }

        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            // Changes in the session this panel writes to update only the reported side. In target
            // mode temporarySession holds the transfer session id, so this first branch already
            // matches it.
            if (temporarySession != null && e.FittingSessionId == temporarySession.SessionId)
            {
                SetupAcoustics(e.Side, temporarySession.SessionId);
                return;
            }

            if (IsTransferSettingsTargetControl && e.FittingSessionId == TransferSettingsTargetSessionManager.Value.GetSessionId())
            {
                SetupAcoustics(e.Side, TransferSettingsTargetSessionManager.Value.GetSessionId());
            }
        }

        private void OnNavigationManagerStateChanged(NavigationManagerStateChangedEvent e)
        {
            // Only a change that names AcousticsView affects this panel, and the panel is enabled
            // exactly when that element is not blocked.
            if (e.ElementNames.Contains("AcousticsView"))
            {
                IsEnabled = !e.IsBlocked;
            }
        }

        protected virtual void OnPreferenceChanged(PreferenceChangedEvent theEvent)
        {
            // When the default tubing preference changes, the recommended-vent markers are
            // refreshed from the staged session if one is open, otherwise from the active session.
            if (theEvent.Path.Element == "DefaultTubing")
            {
                foreach (var side in SideData.Sides)
                {
                    var taggedAcousticOptions = AcousticsManager.Value.GetTaggedAcousticOptions(
                        temporarySession?.SessionId ?? ActiveFittingSessionId, 
                        side, 
                        AcousticOptionTag.RecommendedVent);
                    SideData[side].UpdatePrescribedMarkers(taggedAcousticOptions);
                }
            }
        }

        private void OnInstrumentActivation(InstrumentActivationEvent e)
        {
            Reinitialize(StrictSides.Both);
        }

        private void OnTemporarySessionCloseSuggested(AcousticsTemporarySessionCloseSuggestedEvent e)
        {
            // Only reloads when the suggested close targets the owner of this panel's open
            // temporary session.
            if (temporarySession?.Owner == e.SessionOwner)
            {
                Reinitialize(StrictSides.Both);
            }
        }

        private void Reinitialize(IEnumerable<StrictSide> sidesChanged)
        {
            // The performance sensor measures the whole reload and stops when the using block
            // ends.
            using (this.Log().CreatePerformanceSensor("HIInfoViewModelReinitialization"))
            {
                foreach (var side in sidesChanged)
                {
                    // The null check covers the first run, when SideData has not been filled yet.
                    SideData[side]?.Reset(selectionSupport.Value.HasInstrument(side), crosSupport.Value.IsCrosSelected(side, ActiveFittingSessionId));
                    executedAcousticOptions.Value(side).Clear();
                }

                // Closing before replaying means the replayed picks go into a brand-new session
                // rather than on top of earlier writes.
                CloseTemporarySession();
                ReexecuteAcousticOptions();
                // Setup comes after the replay so that it reads the acoustics with the replayed
                // picks included.
                SetupAcoustics();
                // Conflicts are rebuilt last, from the side data that SetupAcoustics has just
                // created.
                SetupShownConflicts();
            }
        }

        private void ReexecuteAcousticOptions()
        {
            // StartTemporarySession only opens a session when none exists, so every side with
            // recorded picks shares one session.
            foreach (var sideWithChanges in executedAcousticOptions.SidesWhere(x => x.Count != 0))
            {
                StartTemporarySession();
                foreach (var changes in executedAcousticOptions.Value(sideWithChanges))
                {
                    AcousticsManager.Value.SetAcousticOption(temporarySession.SessionId, sideWithChanges, changes);
                }
            }
        }

        private void SetupShownConflicts()
        {
            // New, empty conflict containers are created on each reload, and the subclass's
            // UpdateConflictList fills them.
            SideData.Right.Conflicts = new HierarchicalUIData(eventAggregator) { GraphicKey = "Indicator.Warning.Conflict" };
            SideData.Left.Conflicts = new HierarchicalUIData(eventAggregator) { GraphicKey = "Indicator.Warning.Conflict" };

            UpdateConflictList();
        }

        private static UIDataItem CreateTransferSettingsInformation(TransferSettingsInfoStatus warning)
        {
            // The status enum's name is inserted into the resource key, so each status needs its
            // own matching label key.
            var labelKey = String.Format(CultureInfo.InvariantCulture, "String.TransferSettings.Notification.{0}.Label", warning);

            return new UIDataItem
            {
                LabelKey = labelKey,
            };
        }

        protected void ApplyChanges()
        {
            // The target mode's session is the transfer session and is not copied into the active
            // session.
            if (temporarySession != null && !IsTransferSettingsTargetControl)
            {
                ApplyAcousticsToRealSession();
                CloseTemporarySession();
            }
        }

        private void StartTemporarySession()
        {
            // The source mode never opens a temporary session, and none is opened while one
            // already exists.
            if (!IsTransferSettingsSourceControl && temporarySession == null)
            {
                temporarySession = temporarySessionManager.Value.StartTemporarySession(TempSessionOwner);
            }
        }

        private void CloseTemporarySession()
        {
            // The source mode never closes one either. Clearing the field allows the next pick to
            // open a new session.
            if (!IsTransferSettingsSourceControl && temporarySession != null)
            {
                temporarySessionManager.Value.CloseTemporarySession(temporarySession);
                temporarySession = null;
            }
        }

        private void ApplyAcousticsToRealSession()
        {
            var sessionId = ActiveFittingSessionId;
            // Both ids must be non-empty. The exception message names which one is missing, the
            // temporary or the real one.
            if (string.IsNullOrEmpty(temporarySession.SessionId) || string.IsNullOrEmpty(sessionId))
            {
                var problem = string.IsNullOrEmpty(temporarySession.SessionId) ? "Temporary" : "Real";
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed to apply acoustic changes from temporary session to the real session. {0} session Id is empty", problem));
            }

            // Only sides that have an instrument get a configuration. A side without one stays
            // unset and is passed that way to SetAcousticOptions.
            var configurations = new Sideable<AcousticsConfiguration>();
            if (selectionSupport.Value.HasLeftInstrument)
            {
                configurations.Left = new AcousticsConfiguration
                {
                    Acoustics = currentAcoustics.Left,
                };
            }

            if (selectionSupport.Value.HasRightInstrument)
            {
                configurations.Right = new AcousticsConfiguration
                {
                    Acoustics = currentAcoustics.Right,
                };
            }

            AcousticsManager.Value.SetAcousticOptions(sessionId, configurations);
            // The active session is marked verified after the staged acoustics are written to it.
            AcousticsManager.Value.SetAcousticsVerified(sessionId, true);
        }

        private void ReinitializeAndTryPreserveChanges()
        {
            // A snapshot of the acoustics shown before reloading. It is compared with what
            // Reinitialize reads back, and only a difference opens a temporary session and writes
            // the snapshot into it, so the user's staged edits survive a requery.
            var configurations = currentAcoustics.Select(acoustics => new AcousticsConfiguration
            {
                Acoustics = acoustics
            });

            Reinitialize(StrictSides.Both);
            if (AreAcousticsDifferent(configurations))
            {
                StartTemporarySession();
                AcousticsManager.Value.SetAcousticOptions(temporarySession.SessionId, configurations);
            }
        }

        private bool AreAcousticsDifferent(Sideable<AcousticsConfiguration> configurations)
        {
            // True if any side present in currentAcoustics is missing from the configurations or
            // differs from them according to IAcousticsChangeSupport.
            return currentAcoustics.StrictSides().Any(side => !configurations.HasSide(side) ||
                acousticsChangeSupport.Value.AreAcousticsDifferent(configurations.Value(side).Acoustics, currentAcoustics.Value(side)));
        }

        private void InvalidateData()
        {
            SideData?.Left?.Reset(false, false);
            SideData?.Right?.Reset(false, false);
        }

        /// <summary>
        /// The pending case is wrapped in a one-element ReprescriptionCases and then cleared, so it
        /// runs only once.
        /// </summary>
        private void ExecuteRequestedReprescription()
        {
            if (requestedReprescription != null)
            {
                var cases = new ReprescriptionCases { Represcriptions = new[] { requestedReprescription } };
                ExecuteReprescription(cases);
                requestedReprescription = null;
            }
        }

        private void ExecuteSelectAcousticOption(AcousticOption acousticOption, StrictSide side)
        {
            if (IsTransferSettingsTargetControl)
            {
#pragma warning disable IDE0046 // Convert to conditional expression
                // In target mode, re-selecting an option already present (same type and same
                // value) does nothing, so it neither starts the in-progress state nor writes
                // anything.
                if (currentAcoustics.Value(side).Any(at => at.AcousticType == acousticOption.AcousticType && at.Value == acousticOption.Value))
#pragma warning restore IDE0046 // Convert to conditional expression
                {
                    return;
                }

                // Marks the transfer as in progress, which shows the status on every side and
                // blocks AcousticsView.
                TransferSettingsStatusUpdate(TransferSettingsState.InProgress);
            }

            // A session is opened lazily on the first pick. After this call, the pick is written
            // to the session and also recorded for replay.
            StartTemporarySession();
            AcousticsManager.Value.SetAcousticOption(temporarySession.SessionId, side, acousticOption);
            AddExecutedAcousticOption(side, acousticOption);
        }

        private void AddExecutedAcousticOption(StrictSide side, AcousticOption acousticOption)
        {
            // Recorded picks that the new pick overrides are removed before it is appended, so
            // replaying the list in order gives the same result. For example, [Vent, Filter]
            // followed by Tubing leaves [Tubing], and OutputLimiter clears the whole list.
            var acousticOptions = executedAcousticOptions.Value(side);
            foreach (var option in acousticOptions.ToList())
            {
                if (AcousticTypeOverrides(acousticOption.AcousticType, option.AcousticType))
                {
                    acousticOptions.Remove(option);
                }
            }
            acousticOptions.Add(acousticOption); 
        }

        private static bool AcousticTypeOverrides(AcousticType newType, AcousticType typeToCheck)
        {
            // A pick always replaces an earlier pick of the same type. Beyond that the types form
            // a chain, AcousticCoupler over Tubing over Filter over Vent over DamGain, where each
            // overrides the ones after it. OutputLimiter overrides every type, and any other type
            // overrides only its own.
            if (newType == typeToCheck)
            {
                return true;
            }

            switch (newType)
            {
                case AcousticType.OutputLimiter:
                    return true;
                case AcousticType.AcousticCoupler:
                    return typeToCheck == AcousticType.Tubing
                        || typeToCheck == AcousticType.Filter
                        || typeToCheck == AcousticType.Vent
                        || typeToCheck == AcousticType.DamGain;
                case AcousticType.Tubing:
                    return typeToCheck == AcousticType.Filter
                        || typeToCheck == AcousticType.Vent
                        || typeToCheck == AcousticType.DamGain;
                case AcousticType.Filter:
                    return typeToCheck == AcousticType.Vent
                        || typeToCheck == AcousticType.DamGain;
                case AcousticType.Vent:
                    return typeToCheck == AcousticType.DamGain;
                default:
                    return false;
            }
        }

        private void SetupAcoustics()
        {
            // The source mode reads the first active session of its owner, and every other mode
            // reads the active fitting session.
            var sessionId = IsTransferSettingsSourceControl
                ? temporarySessionManager.Value.GetFirstActiveSession(TempSessionOwner)
                : ActiveFittingSessionId;

            // An open temporary session takes precedence, so staged picks are what the panel
            // shows.
            var acousticsSetup = AcousticsManager.Value.GetAcousticsSetup(temporarySession?.SessionId ?? sessionId);
            foreach (var side in StrictSides.Both)
            {
                // A side with no setup stores null acoustics.
                currentAcoustics.Assign(side, acousticsSetup.Value(side)?.Acoustics.Acoustics);
                SideData[side] = SetupSideData(acousticsSetup.Value(side), side);
            }
        }

        private IAcousticsFunctionsSideData SetupSideData(AcousticsSetup acousticsSetup, StrictSide side)
        {
            // Existing side data is reused unless the setup for the side is null or the side has
            // no data yet. In those cases a new object is made from the factory and gets its view
            // names.
            var sideData = (acousticsSetup == null || SideData?[side] == null)
                ? acousticsFunctionsSideDataFactory()
                : SideData[side];

            if (acousticsSetup == null || SideData?[side] == null)
            {
                // View names follow the pattern base name, then side, then "View". For example, an
                // InstrumentViewName of "Foo" with the side Left gives "FooLeftView", assuming the
                // side formats as Left.
                sideData.InstrumentViewName = string.Format(CultureInfo.InvariantCulture, "{0}{1}View", InstrumentViewName, side);
                sideData.GraphViewName = string.Format(CultureInfo.InvariantCulture, "{0}{1}View", GraphViewName, side);
                sideData.FittingRangesGraphViewName = string.Format(CultureInfo.InvariantCulture, "{0}{1}View", FittingRangesGraphViewName, side);
                sideData.BatteryIndicatorViewName = string.Format(CultureInfo.InvariantCulture, "{0}{1}View", BatteryIndicatorViewName, side);
                sideData.IsInTransferSettingsTargetControl = IsTransferSettingsTargetControl;
            }

            // The callback captures this side, so a pick made in this side's UI is routed to
            // ExecuteSelectAcousticOption for the same side.
            sideData.Setup(option => ExecuteSelectAcousticOption(option, side), acousticsSetup, side);

            return sideData;
        }

        private void SetupAcoustics(StrictSide side, string sessionId)
        {
            // Only Normal-tagged options are compared. The debug log is built only when debug
            // logging is on and there is at least one option.
            var acousticOptions = AcousticsManager.Value.GetTaggedAcousticOptions(sessionId, side, AcousticOptionTag.Normal);
            if (this.Log().IsDebugEnabled && acousticOptions?.Length > 0)
            {
                var s = string.Join(",", acousticOptions.Select(so => $"{so.AcousticType}:{so.Value}"));
                this.Log().Debug($"Acoustics setup on {side} side, " + $"from temporary session: {s}. SessionId={sessionId}");
            }

            // The side is rebuilt only when the session's options differ from the ones shown,
            // which avoids recreating side data for changes that make no visible difference.
            if (acousticsChangeSupport.Value.AreAcousticsDifferent(acousticOptions, currentAcoustics.Value(side)))
            {
                var acousticsSetup = AcousticsManager.Value.GetAcousticsSetup(sessionId);
                currentAcoustics.Assign(side, acousticsSetup.Value(side).Acoustics.Acoustics);
                SideData[side] = SetupSideData(acousticsSetup.Value(side), side);
            }
        }

        private void OnTransferSettingsStateChanged(TransferSettingsStateChangedEvent e)
        {
            TransferSettingsStatusUpdate(e.State);
        }

        private void TransferSettingsStatusUpdate(TransferSettingsState transferSettingsState)
        {
            // The status is visible on every side for any state except Completed.
            foreach (var side in SideData.Sides)
            {
                ShowStatus[side] = transferSettingsState != TransferSettingsState.Completed;
            }

            // AcousticsView is blocked only while the transfer is in progress, and any other state
            // releases it under the same context.
            if (transferSettingsState == TransferSettingsState.InProgress)
            {
                navigationManager.Value.BlockElements(new[] { "AcousticsView" }, navigationManagerContext);
            }
            else
            {
                navigationManager.Value.ReleaseElements(new[] { "AcousticsView" }, navigationManagerContext);
            }
        }

        private void OnTransferSettingsCompleted(TransferSettingsCompletedEvent obj)
        {
            // Transfer results are shown only when this panel's warnings come from transfer
            // settings. They replace each available side's conflicts with one item per reported
            // status.
            if (WarningsSource == WarningsSource.TransferSettings)
            {
                var transferSettingsResults = obj.CompletedResult.InfoStatuses;

                foreach (var side in selectionSupport.Value.AvailableSides)
                {
                    SideData[side].Conflicts.Items.Clear();
                    foreach (var transferSettingsResult in transferSettingsResults.Value(side))
                    {
                        var infoToAdd = CreateTransferSettingsInformation(transferSettingsResult);
                        SideData[side].Conflicts.Items.Add(infoToAdd);
                    }
                }
            }
        }
    }
}
