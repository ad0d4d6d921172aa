/*
 * Keeps one side's status panel in step with the current fitting session. It provides the
 * indicator view names, the instrument name and style keys, the receiver and acoustic labels, a
 * tooltip and a connected flag. Session events are acted on only for sessions owned by the
 * Acoustics temporary session owner, and most of them end in UpdateAll. UpdateAll computes
 * acoustics at once and then posts the instrument work to an action block queue. That queued work
 * awaits a background feedback source lookup, builds the tooltip and refreshes the demo manager
 * command. The command's availability and its description both read fields that this work and the
 * trial period handler keep current.
 */
namespace Galmeria.Phoenix.GenieViews.StatusIndicatorWithInstrumentInfo
{
    using System;
    using System.Collections.Generic;

    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
    using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.DemoManager;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.GenieCustomControls;
    using AcousticType = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticType; // 191's, as the acoustics manager hands them out

#pragma warning disable 1591

    /// <summary>
    /// With IsSingleton set to false the container is not asked to share one instance, so several
    /// views can each hold their own Side.
    /// </summary>
    [Export(typeof(StatusIndicatorWithInstrumentInfoViewModel), IsSingleton = false)]
    public class StatusIndicatorWithInstrumentInfoViewModel : PhoenixViewModelBase, ILoggable
    {
        #region Fields

        /// <summary>
        /// Every service below is held as a Lazy and resolved through Value only when a method
        /// first uses it, so construction resolves nothing.
        /// </summary>
        private readonly System.Lazy<IFeedbackLimitManager> feedbackLimitManager;

        private readonly System.Lazy<IAcousticsManager> acousticsManager;

        private readonly System.Lazy<ITrimmerManager> trimmerManager;

        private readonly System.Lazy<IInstrumentSelectionManager> instrumentSelectionManager;

        private readonly System.Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;

        private readonly System.Lazy<IApplicationStatusController> applicationStatusController;

        private readonly System.Lazy<ITemporarySessionManager> temporarySessionManager;

        private readonly System.Lazy<ISelectionSupport> selectionSupport;

        private readonly System.Lazy<ITaskService> taskService;

        private readonly System.Lazy<IActionBlockTaskService> actionBlockTaskService;

        private readonly System.Lazy<IDemoFlexSupport> demoFlexSupport;

        private readonly System.Lazy<ICROSSupport> crosSupport;

        /// <summary>
        /// The sides from the last ConnectedSidesChangedEvent that differed from the stored set. It
        /// stays null until such an event arrives, and while it is null InstrumentIsConnected is
        /// false.
        /// </summary>
        private StrictSide[] connectedSides;

        private StrictSide side;

        /// <summary>
        /// Cached remaining trial time, read by the command's description delegate whenever the
        /// tooltip text is requested, so it must be refreshed before the command is refreshed.
        /// </summary>
        private int? localRemainingTrialPeriodSeconds;

        /// <summary>
        /// Half of the DemoManagerCommand availability check; it is written only when its value
        /// actually changes, so the command is refreshed only then.
        /// </summary>
        private bool isDemoFlexInstrument;

        /// <summary>
        /// The last derived status, also handed back to ConnectInfoToConnectStatus as the prior
        /// value when the next connection event arrives.
        /// </summary>
        private ConnectStatus connectStatus;

        /// <summary>
        /// Optional import, so this may be null when no logging is registered.
        /// </summary>
        private readonly System.Lazy<ILogging<StatusIndicatorWithInstrumentInfoViewModel>> logging;

        #endregion Fields

        /// <summary>
        /// Yields null when the optional logging import was not supplied.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        #region Properties

        /// <summary>
        /// Only sessions whose owner appears here are treated as this view's sessions; every
        /// session filter and GetFirstActiveSession call in this class uses this array.
        /// </summary>
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners = new[]
        {
            TemporarySessionOwner.CommonOwners.Acoustics,
        };

        /// <summary>
        /// When true, the queued tooltip work replaces the basic three-value tooltip with a variant
        /// that leads with the adaptation manager step.
        /// </summary>
        public bool ShowAdaptationManagerStep { get; set; } = true;

        /// <summary>
        /// Only stores the dependencies; event subscription and command creation happen later
        /// through the base class overrides below.
        /// </summary>
        [ImportingConstructor]
        public StatusIndicatorWithInstrumentInfoViewModel(
            System.Lazy<IFeedbackLimitManager> feedbackLimitManager,
            System.Lazy<IAcousticsManager> acousticsManager,
            System.Lazy<ITrimmerManager> trimmerManager,
            System.Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            System.Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            System.Lazy<IApplicationStatusController> applicationStatusController,
            System.Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            System.Lazy<ISelectionSupport> selectionSupport,
            System.Lazy<ITaskService> taskService,
            System.Lazy<IActionBlockTaskService> actionBlockTaskService,
            System.Lazy<IDemoFlexSupport> demoFlexSupport,
            System.Lazy<ICROSSupport> crosSupport,
            [Instance(IsOptional = true)] System.Lazy<ILogging<StatusIndicatorWithInstrumentInfoViewModel>> logging = null)
          : base(viewModelSupport)
        {
            this.logging = logging;
            this.feedbackLimitManager = feedbackLimitManager;
            this.acousticsManager = acousticsManager;
            this.trimmerManager = trimmerManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.instrumentSelectionSupport = instrumentSelectionSupport;
            this.applicationStatusController = applicationStatusController;
            this.temporarySessionManager = temporarySessionManager;

            this.selectionSupport = selectionSupport;
            this.taskService = taskService;
            this.actionBlockTaskService = actionBlockTaskService;

            this.demoFlexSupport = demoFlexSupport;

            this.crosSupport = crosSupport;
        }

        #region Properties Change on Set Based on Side

        /// <summary>
        /// Not backed by a notifying property, so binding to Side itself gets no change notice;
        /// only the four view names below raise changes.
        /// </summary>
        public StrictSide Side
        {
            get
            {
                return this.side;
            }

            set
            {
                // Setting a side does not refresh any data; labels and the tooltip keep their old
                // content until the next update runs for the new side.
                this.side = value;
                // The side's enum name is spliced between a fixed prefix and "View", giving one
                // view name per side for each indicator.
                this.FeedbackIndicatorViewName = "FeedbackIndicator" + value.ToString() + "View";
                this.BatteryIndicatorViewName = "BatteryIndicator" + value.ToString() + "View";
                this.ConnectIndicatorViewName = "ConnectStatusIndicator" + value.ToString() + "View";
                this.InstrumentImageViewName = "InstrumentImageThumbnail" + value.ToString() + "View";
            }
        }

        public string FeedbackIndicatorViewName
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        public string BatteryIndicatorViewName
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        public string ConnectIndicatorViewName
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        public string InstrumentImageViewName
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }
        #endregion

        #region Properties

        [LanguageChangeAware]
        public string Receiver
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        [LanguageChangeAware]
        public string Acoustics
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        [LanguageChangeAware]
        public string InstrumentToolTip
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        [LanguageChangeAware]
        public string InstrumentDisplayNameKey
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        [LanguageChangeAware]
        public string InstrumentDisplayStyleKey
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        /// <summary>
        /// Read by the DemoManagerCommand availability check; only this type or a derived type can
        /// set it.
        /// </summary>
        public virtual bool ShowInstrument
        {
            get
            {
                return this.GetBackingValue<bool>();
            }

            protected set
            {
                this.SetBackingValue(value);
            }
        }

        /// <summary>
        /// Set in Initialize and on CROS change events, always before UpdateAll, because
        /// UpdateDisplayName reads it to pick the CROS key when no instrument is present.
        /// </summary>
        public bool IsCrosSelected
        {
            get
            {
                return this.GetBackingValue<bool>();
            }

            protected set
            {
                this.SetBackingValue(value);
            }
        }

        public virtual bool ShowFittingLevel => true;

        /// <summary>
        /// Computed on every read rather than stored, so the handlers raise its change notice by
        /// hand after connection data changes.
        /// </summary>
        public bool InstrumentIsConnected => this.CheckIfInstrumentIsConnected();

        /// <summary>
        /// Stays null until AddCommands runs, which is why the refresh calls use the
        /// null-conditional operator.
        /// </summary>
        public IUICommand DemoManagerCommand
        {
            get { return this.GetBackingValue<IUICommand>(); }

            private set { this.SetBackingValue(value); }
        }

        #endregion

        #region Overridden PhoenixViewModelBase Methods

        public override void Initialize()
        {
            base.Initialize();
            // When the application is not running nothing is loaded here, and the properties wait
            // for the first matching event.
            if (this.applicationStatusController.Value.IsRunning)
            {
                // The view follows the first active owned session, not a session passed in from
                // outside.
                var sessionId = this.temporarySessionManager.Value.GetFirstActiveSession(this.friendlyTemporarySessionOwners);

                // The CROS flag is set before UpdateAll so the display name chosen inside it sees
                // the current value.
                this.IsCrosSelected = this.crosSupport.Value.IsCrosSelected(this.Side, sessionId);
                this.UpdateAll(sessionId);
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<AcousticsChangedEvent>(this.OnAcousticsChanged);
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
            this.SubscribeToEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
            this.SubscribeToEvent<SelectionChangedEvent>(this.OnSelectedInstrumentChanged);
            this.SubscribeToEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
            this.SubscribeToEvent<TemporarySessionEndedEvent>(this.OnTemporarySessionEnded);
            this.SubscribeToEvent<TemporarySessionStartedEvent>(this.OnTemporarySessionStarted);
            this.SubscribeToEvent<TrimmerChangedEvent>(this.OnTrimmerChanged);
            this.SubscribeToEvent<IsCrosSelectedChangedEvent>(this.OnIsCrosSelectedChanged);

            // TrialPeriodChanged is a plain event on the support object, so it is paired with a
            // matching removal in UnsubscribeFromEvents; otherwise the source would keep this
            // instance referenced.
            this.demoFlexSupport.Value.TrialPeriodChanged += this.OnTrialPeriodChanged;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<AcousticsChangedEvent>(this.OnAcousticsChanged);
            this.UnsubscribeFromEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
            this.UnsubscribeFromEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
            this.UnsubscribeFromEvent<SelectionChangedEvent>(this.OnSelectedInstrumentChanged);
            this.UnsubscribeFromEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
            this.UnsubscribeFromEvent<TemporarySessionEndedEvent>(this.OnTemporarySessionEnded);
            this.UnsubscribeFromEvent<TemporarySessionStartedEvent>(this.OnTemporarySessionStarted);
            this.UnsubscribeFromEvent<TrimmerChangedEvent>(this.OnTrimmerChanged);
            this.UnsubscribeFromEvent<IsCrosSelectedChangedEvent>(this.OnIsCrosSelectedChanged);

            this.demoFlexSupport.Value.TrialPeriodChanged -= this.OnTrialPeriodChanged;
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Requery events for sessions not owned by the listed owners are ignored.
            if (this.temporarySessionManager.Value.GetActiveSessionIds(this.friendlyTemporarySessionOwners).Contains(eventData.FittingSessionId))
            {
                this.UpdateAll(eventData.FittingSessionId);
            }
        }

        /// <summary>
        /// Only the instrument info is rebuilt, because the tooltip holds text that was already
        /// localized when it was built.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            var sessionId = this.temporarySessionManager.Value.GetFirstActiveSession(this.friendlyTemporarySessionOwners);

            Sideable<InstrumentKey> instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);

            this.UpdateInstrumentInfo(instruments);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // The command is looked up by name and wrapped so that availability and the
            // description can be supplied by this view model.
            ICommand demoManagerCommand = this.GetCommand("To_DemoManager");

            this.DemoManagerCommand = new UICommand(
                command: demoManagerCommand,
                isAvailable: () =>
                {
                    // Evaluated whenever the command is refreshed: the instrument must be shown
                    // and be a demo flex instrument.
                    return this.ShowInstrument && this.isDemoFlexInstrument;
                }
            );
            // Seeds the cached trial time so the first description shown has a value before any
            // refresh.
            this.localRemainingTrialPeriodSeconds = this.demoFlexSupport.Value.GetRemainingTrialPeriod(this.ActiveFittingSessionId);

            // The delegate reads the cached seconds at call time, so
            // RefreshDemoManagerCommandWithNewData updates the field before calling Refresh.
            this.DemoManagerCommand.SetResourceDescriptionDelegate(() =>
            {
                string header = this.demoFlexSupport.Value.GetRemainingTrialPeriodHeaderString(this.localRemainingTrialPeriodSeconds);
                string content = this.demoFlexSupport.Value.GetRemainingTrialPeriodContentString(this.localRemainingTrialPeriodSeconds);

                // The localized format takes the header as its first placeholder and the content
                // as its second.
                return string.Format(this.GetLocalizedString("String.DemoManager.TrialPeriodViewer.RemainingTime.Tooltip.Format(Header.Content)"), header, content);
            });
        }

        public override void CleanupAfterClosing()
        {
            // Completes the queue that UpdateInstrumentInfo posts to before the base cleanup runs.
            this.actionBlockTaskService.Value.Complete();

            base.CleanupAfterClosing();
        }
        #endregion

        #region Protected Virtual Methods

        /// <summary>
        /// Three cases without an instrument: if the feature is on and CROS is selected, the CROS
        /// name key is used; if the feature is on without CROS, the no-instrument key is used; if
        /// the feature is off, both keys become empty. The feature-on branches leave the style key
        /// untouched, and UpdateInstrumentInfo sets it to null first.
        /// </summary>
        protected virtual void UpdateDisplayName(Sideable<InstrumentKey> instruments)
        {
            if (instruments.Value(this.Side) == null)
            {
                if (this.IsFeatureEnabled(FeatureName.HIPC_NoHearingInstrument))
                {
                    if (this.IsCrosSelected == true)
                    {
                        this.InstrumentDisplayNameKey = "String.HIPC.Style.NONE.CROS";
                        return;
                    }

                    this.InstrumentDisplayNameKey = "String.Acoustics.InstrumentStatus.NoHearingInstrument";
                    return;
                }

                this.InstrumentDisplayNameKey = string.Empty;
                this.InstrumentDisplayStyleKey = string.Empty;
                return;
            }

            // Keys are built by prefixing "String.", so a family named Foo yields "String.Foo",
            // and the style comes from the instrument id.
            this.InstrumentDisplayNameKey = "String." + instruments.Value(this.Side).Family.Name;
            this.InstrumentDisplayStyleKey = "String." + BusinessLogic.HipcConfigurationExtensions.Style(instruments.Value(this.Side).InstrumentId);
        }

        private void UpdateIsDemoFlexInstrument(Sideable<InstrumentKey> instruments)
        {
            // A missing instrument counts as not demo flex.
            var isDemoFlexInstrument = instruments.Value(this.Side)?.IsDemoFlexInstrument ?? false;
            if (this.isDemoFlexInstrument != isDemoFlexInstrument)
            {
                this.isDemoFlexInstrument = isDemoFlexInstrument;

                this.DemoManagerCommand?.Refresh();
            }
        }

        protected virtual void UpdateAcousticsInformation(string sessionId)
        {
            // Only options tagged Standard for this side are considered; the first option of each
            // acoustic type wins.
            var tags = this.acousticsManager.Value.GetTaggedAcousticOptions(sessionId, this.Side, AcousticOptionTag.Standard);

            var receiver = (from p in tags where p.AcousticType == AcousticType.Receiver select p).FirstOrDefault();
            var instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            var selectedInstrument = instruments.HasSide(this.Side) ? instruments.Value(this.Side) : null;
            // Receiver takes the receiver option's value when one exists. Without one, an
            // instrument with no removable speaker shows its fitting level, or null when it has no
            // id; an instrument with a removable speaker shows null.
            this.Receiver = receiver != null ? receiver.Value : !selectedInstrument.HasRemovableSpeaker() ? (selectedInstrument?.InstrumentId == null ? null : BusinessLogic.HipcConfigurationExtensions.FittingLevel(selectedInstrument.InstrumentId)) : null;

            string shellAcousticsKey = null;

            var dome = (from p in tags where p.AcousticType == AcousticType.EarPiece select p).FirstOrDefault();
            // An earpiece that is not a dome does not stop the search, so control falls through to
            // the vent lookup.
            if (dome != null && dome.Value.IsDome())
            {
                // Dome text is returned directly
                shellAcousticsKey = dome.Value;
            }
            else
            {
                // if no Dome, try for vents.
                var vent = (from p in tags where p.AcousticType == AcousticType.Vent select p).FirstOrDefault();
                if (vent != null)
                {
                    // Vent text returned as is, except for micro mould and micro shell vents
                    if (vent.Value.IsMicroMouldVent() || vent.Value.IsMicroShellVent())
                    {
                        // For example, a micro mould vent value V becomes the key "V.ShortName".
                        shellAcousticsKey = vent.Value + ".ShortName";
                    }
                    else
                    {
                        shellAcousticsKey = vent.Value;
                    }
                }
            }

            // The key is null when neither a dome nor a vent was found; the selected instrument
            // picks the versioned key.
            this.Acoustics = AcousticStringProvider.GetVersionedAcousticOptionKey(selectedInstrument, shellAcousticsKey);
        }

        protected virtual void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // Loaded data for sessions outside the owned set is ignored.
            if (this.temporarySessionManager.Value.GetActiveSessionIds(this.friendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                this.UpdateAll(e.FittingSessionId);
            }
        }

        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            // The ended session's id is not used; the view moves to whichever owned session is now
            // first.
            var sessionId = this.temporarySessionManager.Value.GetFirstActiveSession(this.friendlyTemporarySessionOwners);

            this.UpdateAll(sessionId);
        }

        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            // Same rule as for an ended session: the view refreshes from the first owned session,
            // not necessarily the one that started.
            var sessionId = this.temporarySessionManager.Value.GetFirstActiveSession(this.friendlyTemporarySessionOwners);

            this.UpdateAll(sessionId);
        }

        private void OnSelectedInstrumentChanged(SelectionChangedEvent e)
        {
            // The whole handler is timed by a performance sensor that is disposed when the block
            // exits.
            using (this.Log().CreatePerformanceSensor("EventHandler", "SelectionChangedEvent+StatusIndicatorWithInstrumentInfoViewModel"))
            {
                if (this.temporarySessionManager.Value.GetActiveSessionIds(this.friendlyTemporarySessionOwners).Contains(e.FittingSessionId))
                {
                    this.UpdateAll(e.FittingSessionId);
                }
            }
        }

        private void OnIsCrosSelectedChanged(IsCrosSelectedChangedEvent e)
        {
            if (this.temporarySessionManager.Value.GetActiveSessionIds(this.friendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                // The CROS flag is re-read for this side before UpdateAll, for the same ordering
                // reason as in Initialize.
                this.IsCrosSelected = this.crosSupport.Value.IsCrosSelected(this.Side, e.FittingSessionId);
                this.UpdateAll(e.FittingSessionId);
            }
        }

        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            // Both the session and the side must match; a change on the other side leaves this
            // view untouched.
            if (this.temporarySessionManager.Value.GetActiveSessionIds(this.friendlyTemporarySessionOwners).Contains(e.FittingSessionId) && e.Side == this.Side)
            {
                // Unlike UpdateAll, no InstrumentIsConnected notice is raised here, because
                // connection data does not change with acoustics.
                this.UpdateAcousticsInformation(e.FittingSessionId);
                var instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(e.FittingSessionId);
                this.UpdateInstrumentInfo(instruments);
            }
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (this.temporarySessionManager.Value.GetActiveSessionIds(this.friendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                // Only two trimmers on this side matter here: the adaptation manager manual step
                // and the anti-feedback limit source.
                var changedTrimmerPaths = e.TrimmerPath
                                           .Where(t => TrimmerMatch(t, "AdaptationManager", "ManualStep", this.Side)
                                                    || TrimmerMatch(t, "AntiFeedback", "LimitSource", this.Side))
                                           .ToArray();

                // A change limited to other trimmers causes no tooltip rebuild.
                if (changedTrimmerPaths.Any())
                {
                    var instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(e.FittingSessionId);
                    // The matched paths are passed on so the adaptation step is read from the
                    // changed path instead of being queried again.
                    this.UpdateInstrumentInfo(instruments, changedTrimmerPaths);
                }
            }
        }

        protected virtual void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (this.temporarySessionManager.Value.GetActiveSessionIds(this.friendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                var sides = e.NewSides.ToArray();
                // An unchanged set of sides is ignored, so repeated events do not trigger updates.
                if (sides.AreSidesArrayNotEqual(this.connectedSides))
                {
                    this.connectedSides = sides;

                    // A full update runs only when the event expects this side and the new sides
                    // include it; otherwise only the stored sides change.
                    if (e.ExpectingSide(this.Side) && e.NewSides.Contains(this.Side))
                    {
                        this.UpdateAll(e.FittingSessionId);
                    }
                }
            }

            // These two calls run for every event, even one from a session outside the owned set.
            this.RefreshDemoManagerCommandWithNewData();
            this.RaisePropertyChanged(nameof(this.InstrumentIsConnected));
        }

        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            // The helper gets this side's connection info together with the session filter and the
            // current status, and returns the status to keep.
            this.connectStatus = e.ConnectionInfo.Value(this.Side).ConnectInfoToConnectStatus(e.FittingSessionId, this.friendlyTemporarySessionOwners, this.temporarySessionManager, this.connectStatus);
            this.RaisePropertyChanged(nameof(this.InstrumentIsConnected));
        }

        private void OnTrialPeriodChanged(object sender, TrialPeriodChangedEvent e)
        {
            // The cached trial seconds are refreshed so the command's description shows the new
            // remaining time.
            this.RefreshDemoManagerCommandWithNewData();
        }

        #endregion

        /// <summary>
        /// All three path parts must match exactly; the side is compared by its enum name.
        /// </summary>
        private static bool TrimmerMatch(string path, string unit, string name, StrictSide side)
            => path.GetPart(TrimmerPathKey.Unit) == unit && path.GetPart(TrimmerPathKey.Name) == name && path.GetPart(TrimmerPathKey.Side) == side.ToString();

        /// <summary>
        /// Acoustics are computed at once, but the instrument info only runs when the queue gets to
        /// it, so the connected notice can be raised before the tooltip is rebuilt.
        /// </summary>
        private void UpdateAll(string sessionId)
        {
            this.UpdateAcousticsInformation(sessionId);
            var instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            this.UpdateInstrumentInfo(instruments);
            this.RaisePropertyChanged(nameof(this.InstrumentIsConnected));
        }

        /// <summary>
        /// UpdateInstrumentInfo method gets serial number and software revision if available from the
        /// selected instruments and also updates the tool tip content together with the feedback
        /// measurement status.
        /// </summary>
        /// <param name="instruments">
        /// active instruments for this side.
        /// </param>
        private void UpdateInstrumentInfo(Sideable<InstrumentKey> instruments, IEnumerable<string> changedTrimmerPaths = null)
        {
            // Posting to the action block queues each rebuild behind the earlier ones, and each
            // run uses the snapshot and paths captured at post time.
            this.actionBlockTaskService.Value.Post(async () =>
            {
                // With no instrument on this side, the style key and tooltip are cleared, and the
                // display name and the demo flag are reset from the empty snapshot.
                if (instruments.Value(this.Side) == null)
                {
                    this.InstrumentDisplayStyleKey = null;
                    this.InstrumentToolTip = null;
                    this.UpdateIsDemoFlexInstrument(instruments);
                    this.UpdateDisplayName(instruments);
                    
                    return;
                }

                // The session id is read when the queued work runs, not taken from the caller, and
                // is used for the feedback and trimmer lookups.
                var sessionId = this.temporarySessionManager.Value.GetFirstActiveSession(this.friendlyTemporarySessionOwners);

                this.UpdateDisplayName(instruments);
                this.UpdateIsDemoFlexInstrument(instruments);

                var measurementStatus = string.Empty;
                // The feedback source is read on the task service and awaited. measurementStatus
                // is assigned inside the closure and read only after the await.
                await this.taskService.Value.Run(
                    () =>
                    {

                        var feedbackSource = this.feedbackLimitManager.Value.GetSource(sessionId, this.Side, ProgramSlot.Current);
                        measurementStatus = this.GetLocalizedString(
                            feedbackSource == FeedbackLimitSource.Measured
                                ? "String.Shell.InstrumentToolTip.FeedbackLimits.Measured"
                                : "String.Shell.InstrumentToolTip.FeedbackLimits.NotMeasured");
                    });

                // Handles display of serial numbers that are null or empty
                var serialNumber = this.selectionSupport.Value.SerialNumberForDisplay(instruments.Value(this.Side).SerialNumber);

                // An empty display serial falls back to the localized not-present text.
                var serialNumberDisplayText = !string.IsNullOrEmpty(serialNumber)
                                                  ? serialNumber
                                                  : this.GetLocalizedString("String.Common.SerialNumber.NotPresent");

                // Handles display of software revisions that are null or empty
                var softwareRevision = instruments.Value(this.Side).SoftwareRevision;

                // An empty or null firmware revision falls back to its localized not-present text.
                var softwareRevisionDisplayText = string.IsNullOrEmpty(softwareRevision)
                                                  ? this.GetLocalizedString("String.Common.FirmwareVersion.NotPresent")
                                                  : softwareRevision;

                 // Basic tooltip with three placeholders: measurement status, serial number and
                 // firmware.
                 var tooltipStringFormat = "String.Shell.InstrumentToolTip.Format(FeedbackMeasurement.SerialNumber.Firmware)";
                 var tooltipFormatString = this.GetLocalizedString(tooltipStringFormat);

                 // Formatting uses the invariant culture; only the format string itself is
                 // localized.
                 this.InstrumentToolTip = string.Format(CultureInfo.InvariantCulture, tooltipFormatString, measurementStatus, serialNumberDisplayText, softwareRevisionDisplayText);

                 // When the step is shown, the basic tooltip set above is replaced by one of the
                 // two step variants below.
                 if (this.ShowAdaptationManagerStep)
                 {
                     var currentStep = string.Empty;

                     // Doing this here - because in a the async task above - the result of a task could clash with the async task from onTrimmerChanged.
                     var changedTrimmerPath = changedTrimmerPaths?.SingleOrDefault(path => TrimmerMatch(path, "AdaptationManager", "ManualStep", this.Side));
                     // A changed path from OnTrimmerChanged is read directly; without one the
                     // trimmer is queried by path.
                     var adaptationmanagerTrimmer = this.GetAdaptationManagerTrimmer(sessionId, changedTrimmerPath);

                     if (adaptationmanagerTrimmer != null)
                     {
                         // The trimmer value picks the label key, so a value of 2 yields
                         // "String.AdaptationManager.Step.2.Label"; without a trimmer the step
                         // text stays empty.
                         var stepToolTipStringKey = string.Format(CultureInfo.InvariantCulture, "String.AdaptationManager.Step.{0}.Label", adaptationmanagerTrimmer.Value);
                         currentStep = this.GetLocalizedString(stepToolTipStringKey);
                     }

                     // An instrument with smart speaker module data gets a six-placeholder tooltip
                     // that adds the module serial number and wire length.
                     if (instruments.Value(this.Side).SmartSpeakerModuleData != null)
                     {
                         // Handles display of serial numbers that are null or empty for smart speaker module
                         var smartSpeakerSerialNumber = this.selectionSupport.Value.SerialNumberForDisplay(instruments.Value(this.Side).SmartSpeakerModuleData.SerialNumber);
                         // The module serial has its own localized not-present fallback.
                         var smartSpeakerSerialNumberDisplayText = !string.IsNullOrEmpty(smartSpeakerSerialNumber)
                                                                   ? smartSpeakerSerialNumber
                                                                   : this.GetLocalizedString("String.Common.SmartSpeakerModule.SerialNumber.NotPresent");

                         // Handles display of wire length values that are null or empty for smart speaker module
                         var smartSpeakerWireLengthDisplayText =
                             instruments.Value(this.Side).SmartSpeakerModuleData.WireLength.ToFriendlyString(
                                 this.GetLocalizedString("String.Common.SmartSpeakerModule.WireLength.NotPresent"));

                         tooltipStringFormat = "String.Shell.InstrumentToolTip.Format(AdaptationStep.FeedbackMeasurement.SerialNumber.Firmware.SmartSpeakerModuleSerialNumber.SmartSpeakerModuleWireLength)";
                         tooltipFormatString = this.GetLocalizedString(tooltipStringFormat);

                         this.InstrumentToolTip = string.Format(
                             CultureInfo.InvariantCulture,
                             tooltipFormatString,
                             currentStep,
                             measurementStatus,
                             serialNumberDisplayText,
                             softwareRevisionDisplayText,
                             smartSpeakerSerialNumberDisplayText,
                             smartSpeakerWireLengthDisplayText);
                     }
                     else
                     {
                         // Without module data the step variant uses four placeholders: step,
                         // measurement status, serial number and firmware.
                         tooltipStringFormat = "String.Shell.InstrumentToolTip.Format(AdaptationStep.FeedbackMeasurement.SerialNumber.Firmware)";
                         tooltipFormatString = this.GetLocalizedString(tooltipStringFormat);

                         this.InstrumentToolTip = string.Format(CultureInfo.InvariantCulture, tooltipFormatString, currentStep, measurementStatus, serialNumberDisplayText, softwareRevisionDisplayText);
                     }
                 }

                 // For development models the release package version is appended on a new line
                 // after whichever tooltip was chosen.
                 if (this.instrumentSelectionSupport.Value.IsDevelopmentModel(instruments.Value(this.Side).InstrumentId))
                 {
                     this.InstrumentToolTip += Environment.NewLine + "Release Package Version: " + BusinessLogic.HipcConfigurationExtensions.ReleasePackageVersionFull(instruments.Value(this.Side).InstrumentId).ToString(3);
                 }

                 // Runs only when an instrument is present; the empty branch returns before
                 // reaching this line.
                 this.RefreshDemoManagerCommandWithNewData();
            });
        }

        private Trimmer GetAdaptationManagerTrimmer(string sessionId, string changedTrimmerPath)
        {
            // With no changed path, all manual step paths for this side under the TP system part
            // are queried.
            var paths = changedTrimmerPath != null
                            ? new[] { changedTrimmerPath }
                            : this.trimmerManager.Value.QueryTrimmerPaths(sessionId, TrimmerPath.Create(SystemPart.TP, this.Side, "AdaptationManager", "ManualStep"));

            var trimmers = this.trimmerManager.Value.GetTrimmers(sessionId, paths);
            // A null or empty result yields null, which leaves the step text empty.
            if (trimmers == null || trimmers.Length == 0)
            {
                return null;
            }

            // When several trimmers come back, only the first is used.
            return trimmers[0];
        }

        private void RefreshDemoManagerCommandWithNewData()
        {
            // The cache must be updated before Refresh, because the description delegate reads
            // this field.
            this.localRemainingTrialPeriodSeconds = this.demoFlexSupport.Value.GetRemainingTrialPeriod(this.ActiveFittingSessionId);
            this.DemoManagerCommand?.Refresh();
        }

        private bool CheckIfInstrumentIsConnected()
        {
            // True only when this side is among the connected sides and the status is Connected,
            // UnWornInstrument, BatteryLow or Error. Null sides or any other status gives false.
            return this.connectedSides != null
                   && this.connectedSides.Contains(this.side)
                   && (this.connectStatus == ConnectStatus.Connected
                       || this.connectStatus == ConnectStatus.UnWornInstrument
                       || this.connectStatus == ConnectStatus.BatteryLow
                       || this.connectStatus == ConnectStatus.Error);
        }
        #endregion
    }
}
